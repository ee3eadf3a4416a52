/// <summary>Events of Officequicksigner/Officesigner the quick-signer core (sbx200ds) raises.</summary>
public partial interface sbx200dr
{
	void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	void FireNotification(string eventID, string eventParam);
}

/// <summary>Officesigner's events are the quick signer's and more (SBXMLAdES.OfficeSigner keeps such an owner as the quick signer's).</summary>
public partial interface sbx200dt : sbx200dr
{
}
