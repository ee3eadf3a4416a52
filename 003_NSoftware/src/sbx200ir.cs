/// <summary>
/// Holds the provider ID, location and name of a SAML IdP entry as three strings, all empty after
/// construction. a(element) copies them out of a TElSAMLIDPEntryElement, b(element) writes them
/// into a caller-supplied one, and j copies them from another instance through its properties. Each
/// property passes straight through to its paired get and set methods.
/// </summary>
public class sbx200ir : sbx200hl
{
	protected internal string eeu;

	protected internal string eev;

	protected internal string eew;

	public override sbx200hl i()
	{
		sbx200hl result = new sbx200ir();
		return result;
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200ir))
		{
			sbx200jo.c();
		}
		eeu = (A_0 as sbx200ir).ProviderID;
		eev = (A_0 as sbx200ir).Loc;
		eew = (A_0 as sbx200ir).Name;
	}

	public void a(SBXMLSAMLProtocol.TElSAMLIDPEntryElement A_0)
	{
		if (!(A_0 is SBXMLSAMLProtocol.TElSAMLIDPEntryElement))
		{
			sbx200jo.c();
		}
		eeu = A_0.ProviderID;
		eev = A_0.Loc;
		eew = A_0.Name;
	}

	public void b(SBXMLSAMLProtocol.TElSAMLIDPEntryElement A_0)
	{
		A_0.ProviderID = eeu;
		A_0.Loc = eev;
		A_0.Name = eew;
	}

	public string c()
	{
		string result = eeu;
		return result;
	}

	public void a(string A_0)
	{
		eeu = A_0;
	}

	public string e()
	{
		string result = eev;
		return result;
	}

	public void b(string A_0)
	{
		eev = A_0;
	}

	public string f()
	{
		string result = eew;
		return result;
	}

	public void c(string A_0)
	{
		eew = A_0;
	}

	public sbx200ir()
	{
		eeu = "";
		eev = "";
		eew = "";
	}

	public override void cj()
	{
		base.cj();
	}

	public string ProviderID
	{
		get { return c(); }
		set { a(value); }
	}

	public string Loc
	{
		get { return e(); }
		set { b(value); }
	}

	public string Name
	{
		get { return f(); }
		set { c(value); }
	}
}
