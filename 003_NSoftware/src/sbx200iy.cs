/// <summary>
/// Converts a SAML subject confirmation to and from flat fields: the method, the confirmation data
/// strings, and an sbx200s5 in efu that holds the subject identifier. a(element, handler) reads the
/// method, passes any ID to efu.a, and copies the confirmation data, turning timestamps into text
/// with sbx200jo.d. b(element, handler) writes these into a caller-supplied element, converting
/// times back with sbx200jo.w. The constructor creates efu, which j, a, b and the ID property all
/// rely on, and cj passes efu to sbx200jo.a by reference before the base cleanup.
/// </summary>
public class sbx200iy : sbx200hl
{
	protected internal string efn;

	protected internal string efo;

	protected internal string efp;

	protected internal string efq;

	protected internal string efr;

	protected internal string efs;

	protected internal string eft;

	protected internal sbx200s5 efu;

	public override sbx200hl i()
	{
		sbx200hl result = new sbx200iy();
		return result;
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200iy))
		{
			sbx200jo.c();
		}
		// The identifier is copied through efu.j into this instance's own efu, so the other
		// object's efu is not shared.
		efu.j((A_0 as sbx200iy).efu);
		efn = (A_0 as sbx200iy).DataNotOnOrAfter;
		efo = (A_0 as sbx200iy).DataInResponseTo;
		efp = (A_0 as sbx200iy).DataNotBefore;
		efq = (A_0 as sbx200iy).DataRecipient;
		efr = (A_0 as sbx200iy).Method;
		efs = (A_0 as sbx200iy).DataType;
		eft = (A_0 as sbx200iy).DataAddress;
	}

	public void a(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1)
	{
		if (!(A_0 is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement))
		{
			sbx200jo.c();
		}
		efr = A_0._Method;
		if (A_0.ID != null)
		{
			efu.a(A_0.ID, A_1);
		}
		if (A_0.SubjectConfirmationData != null)
		{
			efq = A_0.SubjectConfirmationData.Recipient;
			efo = A_0.SubjectConfirmationData.InResponseTo;
			efs = A_0.SubjectConfirmationData.AType;
			eft = A_0.SubjectConfirmationData.Address;
			efp = sbx200jo.d(A_0.SubjectConfirmationData.NotBefore);
			efn = sbx200jo.d(A_0.SubjectConfirmationData.NotOnOrAfter);
		}
	}

	public void b(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1)
	{
		if (!string.IsNullOrEmpty(efr))
		{
			A_0._Method = efr;
		}
		else
		{
			// A method is required on output: a null or empty Method throws sbx200n with code
			// 1048580 before anything is written to the element.
			throw new sbx200n(1048580, "Invalid value : SubjectConfirmation.Method");
		}
		// The identifier is written only when efu.m() is false. Which element class gets created
		// depends on the sbx200jo.y results for efu's fields, and efu.b then fills it.
		if (!efu.m())
		{
			if (!sbx200jo.y(efu.SPNameQualifier) && !sbx200jo.y(efu.NameQualifier) && sbx200jo.y(efu.SPProvidedID) && sbx200jo.y(efu.NameQualifier) && sbx200jo.y(efu.Value) && sbx200jo.y(efu.IDType) && sbx200jo.y(efu.Format))
			{
				A_0.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement();
			}
			else
			{
				A_0.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			}
			efu.b(A_0.ID, A_1);
		}
		// SubjectConfirmationData is created only when sbx200jo.y fails for at least one of the
		// six data fields; inside it, each time is set only when its text is non-empty.
		if (!sbx200jo.y(efq) || !sbx200jo.y(efo) || !sbx200jo.y(efs) || !sbx200jo.y(eft) || !sbx200jo.y(efp) || !sbx200jo.y(efn))
		{
			A_0.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
			A_0.SubjectConfirmationData.Recipient = efq;
			A_0.SubjectConfirmationData.InResponseTo = efo;
			A_0.SubjectConfirmationData.AType = efs;
			A_0.SubjectConfirmationData.Address = eft;
			if (!string.IsNullOrEmpty(efp))
			{
				A_0.SubjectConfirmationData.NotBefore = sbx200jo.w(efp);
			}
			if (!string.IsNullOrEmpty(efn))
			{
				A_0.SubjectConfirmationData.NotOnOrAfter = sbx200jo.w(efn);
			}
		}
	}

	public string c()
	{
		// The ID is read as efu's string form; setting it hands the text and efu to
		// sbx200fa.ot.cwu.a.
		string result = efu.ToString();
		return result;
	}

	public void a(string A_0)
	{
		sbx200fa.ot.cwu.a(A_0, efu);
	}

	public string e()
	{
		string result = efn;
		return result;
	}

	public void b(string A_0)
	{
		efn = A_0;
	}

	public string f()
	{
		string result = efo;
		return result;
	}

	public void c(string A_0)
	{
		efo = A_0;
	}

	public string g()
	{
		string result = efp;
		return result;
	}

	public void d(string A_0)
	{
		efp = A_0;
	}

	public string h()
	{
		string result = efq;
		return result;
	}

	public void e(string A_0)
	{
		efq = A_0;
	}

	public string j()
	{
		string result = efr;
		return result;
	}

	public void f(string A_0)
	{
		efr = A_0;
	}

	public string k()
	{
		string result = efs;
		return result;
	}

	public void g(string A_0)
	{
		efs = A_0;
	}

	public string m()
	{
		string result = eft;
		return result;
	}

	public void h(string A_0)
	{
		eft = A_0;
	}

	public sbx200iy()
	{
		efn = "";
		efo = "";
		efp = "";
		efq = "";
		efr = "";
		efs = "";
		eft = "";
		efu = new sbx200s5();
	}

	public override void cj()
	{
		object obj = efu;
		sbx200jo.a(ref obj);
		efu = (sbx200s5)obj;
		base.cj();
	}

	public string ID
	{
		get { return c(); }
		set { a(value); }
	}

	public string DataNotOnOrAfter
	{
		get { return e(); }
		set { b(value); }
	}

	public string DataInResponseTo
	{
		get { return f(); }
		set { c(value); }
	}

	public string DataNotBefore
	{
		get { return g(); }
		set { d(value); }
	}

	public string DataRecipient
	{
		get { return h(); }
		set { e(value); }
	}

	public string Method
	{
		get { return j(); }
		set { f(value); }
	}

	public string DataType
	{
		get { return k(); }
		set { g(value); }
	}

	public string DataAddress
	{
		get { return m(); }
		set { h(value); }
	}
}
