global using sbx200va = global::TSBXmlFormatting;

/// <summary>
/// The glue's XML formatting object `sbx200va` (the "XMLFormatting" setting of the XML encryptor and SOAP signer cores) is
/// TSBXmlFormatting (moved out of SBEsyaLB.cs); these are the short names its callers use.
/// </summary>
public partial class TSBXmlFormatting
{
	/// <summary>The "XMLFormatting" setting read from its text ("none", "auto" or "name:value;..." entries).</summary>
	public void a(string value)
	{
		Parse(value);
	}

	/// <summary>The "XMLFormatting" setting as text.</summary>
	public string a()
	{
		return ToString();
	}

	/// <summary>Indent text for a nesting level.</summary>
	public string a(int level)
	{
		return GetIndentPadding(level);
	}

	/// <summary>Whether whitespace goes before the main element (true: the caller's "auto" case applies).</summary>
	public bool a(bool value)
	{
		return UseIndentBeforeMain(value);
	}

	/// <summary>Parent node (and node before which) the formatted element is placed.</summary>
	public void a(SBXMLCore.TElXMLDOMNode parentNode, SBXMLCore.TElXMLDOMNode refNode)
	{
		SetIndents(parentNode, refNode);
	}

	/// <summary>Whitespace before an element's start and end tags (the formatter's FormatElement hook).</summary>
	public void a(SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startText, ref string endText)
	{
		StartIndent(element, level, path, ref startText, ref endText);
	}

	/// <summary>Text node value formatting (long base64 values split into indented lines; the FormatText hook).</summary>
	public void a(ref string text, short textType, int level, string path)
	{
		FormatNodeValue(ref text, textType, level, path);
	}
}
