using System;
using SBUserStorage;

/// <summary>
/// The glue's list of name/value pairs ("StringNameValuePairList" of sbx200h4): HTTP request/response headers, other
/// mail headers, custom parameters. Pairs keep their order (the first may be a start line stored as a name with an
/// empty value); lookup by name is case-insensitive and gives the first match.
/// </summary>
[sbx200jf("StringNameValuePairList", "StringNameValuePair")]
public class sbx200b6 : sbx200jp, System.Collections.IList
{
	public sbx200b6()
	{
	}

	public override sbx200jp a()
	{
		sbx200jp list = new sbx200b6();
		return list;
	}

	public override sbx200hl b()
	{
		sbx200hl item = new sbx200h4();
		return item;
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200b6))
		{
			sbx200jo.c();
		}
		base.c(source);
	}

	public sbx200h4 a(int index)
	{
		sbx200h4 pair = (sbx200h4) j(index);
		return pair;
	}

	/// <summary>Value of the first pair with this name (case-insensitive), "" if none.</summary>
	public string a(string name)
	{
		int last = akn.Count - 1;
		for (int index = 0; index <= last; index++)
		{
			if (SBStrUtils.__Global.StringEquals(a(index).Name, name, true))
			{
				return a(index).Value;
			}
		}
		return "";
	}

	/// <summary>Appends a new pair; returns its index.</summary>
	public int a(string name, string value)
	{
		int index = d(new sbx200h4(name, value));
		return index;
	}

	[System.Runtime.CompilerServices.IndexerName("Pairs")]
	public sbx200h4 this[int index]
	{
		get
		{
			return a(index);
		}
	}
}
