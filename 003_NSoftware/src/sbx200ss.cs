using System;
using System.Collections.Generic;

/// <summary>
/// Value helpers of the SAML glue classes: multi-valued fields are kept as CRLF-terminated lines, and the SAML
/// enumerations are kept as the component's integer constants (same order as the library's enumerations).
/// </summary>
public static partial class sbx200ss
{
	/// <summary>The lines of a CRLF-separated list; empty lines (the one after the last CRLF) are dropped.</summary>
	public static string[] b(string A_0)
	{
		if (string.IsNullOrEmpty(A_0)) return new string[0];
		List<string> items = new List<string>();
		foreach (string line in A_0.Split(new string[] { "\r\n" }, StringSplitOptions.None))
		{
			if (line.Length > 0) items.Add(line);
		}
		return items.ToArray();
	}

	public static int a(SBXMLSAMLCore.TSBSAMLDecision A_0)
	{
		return (int)A_0;
	}

	public static SBXMLSAMLCore.TSBSAMLDecision a(int A_0)
	{
		return (SBXMLSAMLCore.TSBSAMLDecision)A_0;
	}
}
