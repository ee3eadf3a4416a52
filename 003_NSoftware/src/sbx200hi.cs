/// <summary>Events of the XML encryptor component that its core (DevClr.sbx200hj) raises through its owner.</summary>
public interface sbx200hi
{
	void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements);
	void FireFormatText(string[] text, int textType, int level, string path);
}
