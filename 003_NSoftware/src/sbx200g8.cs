/// <summary>Events of Xmlsigner (and Xadessigner) the XML signer core raises.</summary>
public partial interface sbx200g8
{
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
	void FireFormatText(string[] text, int textType, int level, string path);
	void FireResolveReference(string URI, int referenceIndex);
}
