using System;
using SBMIME;

/// <summary>
/// Parser of one mail address ("Alias &lt;address&gt;", a bare address, ...) with the library's address-list grammar:
/// a(text) is true when the text parses (result 0 or 1, as the simple message takes address lists) to exactly one
/// address; its display name and address are then in Alias and Address.
/// </summary>
public class sbx200pr
{
	protected string alias;
	protected string address;

	public sbx200pr()
	{
		alias = "";
		address = "";
	}

	public bool a(string text)
	{
		alias = "";
		address = "";
		TElMailAddressList list = new TElMailAddressList();
		try
		{
			int parseResult = list.Parse(text);
			if ((parseResult != 0 && parseResult != 1) || list.TotalCount != 1)
			{
				return false;
			}
			TElMailAddress parsed = list.GetAddressFromAll(0);
			alias = parsed.Alias;
			address = parsed.Address;
			return true;
		}
		finally
		{
			object temp = list;
			sbx200jo.a(ref temp);
		}
	}

	public string Alias
	{
		get { return alias; }
	}

	public string Address
	{
		get { return address; }
	}
}
