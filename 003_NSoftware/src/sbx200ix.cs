/*
 * Converts SAML statements to and from flat text fields. Loading with a(statement, handler) clears
 * the strings, sets the kind in efk and copies values across, turning timestamps into text and
 * lists into CRLF-terminated lines. a(handler) goes the other way: it creates a new statement of
 * kind efk and parses those texts back. Authentication statements carry instant, session, locality
 * and context data, and authorization decision statements carry resource, decision, evidence text
 * and actions. Attribute statements carry nothing. j copies every field from another instance, and
 * each public property passes straight through to its paired get and set methods.
 */
using System;

public class sbx200ix : sbx200hl
{
	protected internal string eex;

	protected internal string eey;

	protected internal string eez;

	protected internal string efa;

	protected internal string efb;

	protected internal string efc;

	protected internal string efd;

	protected internal string efe;

	protected internal string eff;

	protected internal string efg;

	/// <summary>
	/// Decision code produced by sbx200ss.a from the statement's decision, then mapped back by the
	/// other sbx200ss.a overload when the statement is built.
	/// </summary>
	protected internal int efh;

	protected internal string efi;

	protected internal string efj;

	/// <summary>
	/// Statement kind, where 0 is authentication, 1 attribute and 2 authorization decision; both
	/// the loader and the builder branch on it.
	/// </summary>
	protected internal int efk;

	protected internal string efl;

	protected internal string efm;

	public override sbx200hl i()
	{
		sbx200hl result = new sbx200ix();
		return result;
	}

	/// <summary>
	/// Copies all sixteen fields, including the two integers, from another instance by reading its
	/// public properties.
	/// </summary>
	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200ix))
		{
			sbx200jo.c();
		}
		eex = (A_0 as sbx200ix).AuthnSessionNotOnOrAfter;
		eey = (A_0 as sbx200ix).AuthnContextAuthenticatingAuthorities;
		eez = (A_0 as sbx200ix).AuthnInstant;
		efa = (A_0 as sbx200ix).AuthnContextClassRef;
		efb = (A_0 as sbx200ix).Attributes;
		efc = (A_0 as sbx200ix).AuthnSessionIndex;
		efd = (A_0 as sbx200ix).AuthnSubjectLocalityDNSName;
		efe = (A_0 as sbx200ix).AuthzDecisionResource;
		eff = (A_0 as sbx200ix).AuthzDecisionEvidence;
		efg = (A_0 as sbx200ix).AuthnContextDecl;
		efh = (A_0 as sbx200ix).AuthzDecision;
		efi = (A_0 as sbx200ix).AuthnSubjectLocalityAddress;
		efj = (A_0 as sbx200ix).AuthzActions;
		efk = (A_0 as sbx200ix).StatementType;
		efl = (A_0 as sbx200ix).AuthnContextChoice;
		efm = (A_0 as sbx200ix).AuthnContextDeclRef;
	}

	public void a(SBXMLSAMLCore.TElSAMLStatementAbstractType A_0, SBXMLSAMLCore.TElSAMLSecurityHandler A_1)
	{
		if (!(A_0 is SBXMLSAMLCore.TElSAMLStatementAbstractType))
		{
			sbx200jo.c();
		}
		// Clears every string field so that values from an earlier statement cannot leak in. efh
		// and efk are integers that c leaves alone, so efk is set explicitly in each branch below,
		// and it keeps its previous value for a statement of any other kind.
		c();
		if (A_0 is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
		{
			efk = 0;
			SBXMLSAMLCore.TElSAMLAuthnStatementElement tElSAMLAuthnStatementElement = (SBXMLSAMLCore.TElSAMLAuthnStatementElement)A_0;
			// Timestamps are stored as text through sbx200jo.d and read back through sbx200jo.w
			// when the statement is rebuilt.
			eez = sbx200jo.d(tElSAMLAuthnStatementElement.AuthnInstant);
			efc = tElSAMLAuthnStatementElement.SessionIndex;
			eex = sbx200jo.d(tElSAMLAuthnStatementElement.SessionNotOnOrAfter);
			// SubjectLocality is optional, so the address and DNS name stay empty when it is
			// absent.
			if (tElSAMLAuthnStatementElement.SubjectLocality != null)
			{
				efi = tElSAMLAuthnStatementElement.SubjectLocality.Address;
				efd = tElSAMLAuthnStatementElement.SubjectLocality.DNSName;
			}
			// Only sacV1 is recorded as v1; every other choice becomes v2, and the builder maps
			// only v2 text back to sacV2.
			if (tElSAMLAuthnStatementElement.AuthnContext.Choice == SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1)
			{
				efl = "v1";
			}
			else
			{
				efl = "v2";
			}
			efa = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextClassRef;
			efm = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDeclRef;
			eey = "";
			if (tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl != null)
			{
				efg = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl.TextValue;
			}
			// Each authority is followed by a CRLF, so authorities A and B give A, CRLF, B, CRLF,
			// and an empty list leaves the text empty.
			int num = tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Count - 1;
			int i = 0;
			while (i <= num)
			{
				eey = eey + tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities[i] + "\r\n";
				i++;
			}
		}
		else
		{
			if (A_0 is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
			{
				efk = 1;
				// Attribute contents are not captured; the attribute text is only cleared.
				efb = "";
			}
			else if (A_0 is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)
			{
				efk = 2;
				SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement tElSAMLAuthzDecisionStatementElement = (SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)A_0;
				efe = tElSAMLAuthzDecisionStatementElement.Resource;
				efh = sbx200ss.a(tElSAMLAuthzDecisionStatementElement.Decision);
				if (tElSAMLAuthzDecisionStatementElement.Evidence != null)
				{
					eff = tElSAMLAuthzDecisionStatementElement.Evidence.TextValue;
				}
				efj = "";
				int num2 = tElSAMLAuthzDecisionStatementElement.ActionCount - 1;
				int i = 0;
				while (i <= num2)
				{
					SBXMLSAMLCore.TElSAMLActionElement tElSAMLActionElement = tElSAMLAuthzDecisionStatementElement[i];
					// Each action becomes one CRLF-terminated line shaped Namespace=N;Value=V,
					// which is the shape the builder parses back.
					efj = efj + "Namespace=" + tElSAMLActionElement._Namespace + ";Value=" + tElSAMLActionElement.Value + "\r\n";
					i++;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when efk is not 0, 1 or 2; the statement it returns is newly created each call.
	/// </summary>
	public SBXMLSAMLCore.TElSAMLStatementAbstractType a(SBXMLSAMLCore.TElSAMLSecurityHandler A_0)
	{
		SBXMLSAMLCore.TElSAMLStatementAbstractType result = null;
		if (efk == 0)
		{
			SBXMLSAMLCore.TElSAMLAuthnStatementElement tElSAMLAuthnStatementElement = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
			result = tElSAMLAuthnStatementElement;
			// When sbx200jo.y holds for the stored instant, the current UTC time is used instead
			// of parsing the text.
			if (sbx200jo.y(eez))
			{
				tElSAMLAuthnStatementElement.AuthnInstant = SBUtils.__Global.UTCNow();
			}
			else
			{
				tElSAMLAuthnStatementElement.AuthnInstant = sbx200jo.w(eez);
			}
			// The session end likewise falls back to one hour after the current UTC time, so a
			// build at 10:00 UTC gives 11:00 UTC.
			if (sbx200jo.y(eex))
			{
				tElSAMLAuthnStatementElement.SessionNotOnOrAfter = SBUtils.__Global.DateTimeAddHours(SBUtils.__Global.UTCNow(), 1);
			}
			else
			{
				tElSAMLAuthnStatementElement.SessionNotOnOrAfter = sbx200jo.w(eex);
			}
			tElSAMLAuthnStatementElement.SessionIndex = efc;
			// A SubjectLocality element is added only when sbx200jo.y fails for at least one of
			// the address and the DNS name.
			if (!sbx200jo.y(efi) || !sbx200jo.y(efd))
			{
				tElSAMLAuthnStatementElement.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
				tElSAMLAuthnStatementElement.SubjectLocality.Address = efi;
				tElSAMLAuthnStatementElement.SubjectLocality.DNSName = efd;
			}
			// Only text matching v2 selects sacV2; empty text or any other value, v1 included,
			// selects sacV1.
			if (SBStrUtils.__Global.StringEquals(efl, "v2", true))
			{
				tElSAMLAuthnStatementElement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
			}
			else
			{
				tElSAMLAuthnStatementElement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
			}
			tElSAMLAuthnStatementElement.AuthnContext.AuthnContextClassRef = efa;
			tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDeclRef = efm;
			if (!sbx200jo.y(efg))
			{
				tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
				tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl.TextValue = efg;
			}
			// The list is cleared before filling so that it holds only the entries derived from
			// eey.
			tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Clear();
			string[] authorities = sbx200ss.b(eey);
			if (authorities != null)
			{
				int length = authorities.Length - 1;
				int i = 0;
				while (i <= length)
				{
					tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Add(authorities[i]);
					i++;
				}
			}
		}
		else if (efk == 1)
		{
			// The result is an empty attribute statement; nothing from the stored attribute text
			// is put into it.
			result = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
		}
		else if (efk == 2)
		{
			SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement tElSAMLAuthzDecisionStatementElement = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
			result = tElSAMLAuthzDecisionStatementElement;
			tElSAMLAuthzDecisionStatementElement.Resource = efe;
			tElSAMLAuthzDecisionStatementElement.Decision = sbx200ss.a(efh);
			// Evidence is attached only for non-empty text, so both null and an empty string leave
			// it absent.
			if (!string.IsNullOrEmpty(eff))
			{
				tElSAMLAuthzDecisionStatementElement.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
				tElSAMLAuthzDecisionStatementElement.Evidence.TextValue = eff;
			}
			string[] actions = sbx200ss.b(efj);
			if (actions != null)
			{
				int length2 = actions.Length - 1;
				int i = 0;
				while (i <= length2)
				{
					// The action slot is added before parsing so its index num can be filled. If
					// parsing throws, the catch removes that slot again and rethrows, while
					// actions added for earlier entries remain.
					int num = tElSAMLAuthzDecisionStatementElement.AddAction();
					try
					{
						// Each entry must give exactly two pieces from sbx200jo.a with ';', and
						// each piece exactly two from sbx200jo.a with '='; otherwise sbx200n is
						// thrown with code 1048580.
						string[] parts = sbx200jo.a(actions[i], ';', true);
						if (parts == null || parts.Length != 2)
						{
							throw new sbx200n(1048580, "Invalid value");
						}
						string[] pair = sbx200jo.a(parts[0], '=', true);
						if (pair == null || pair.Length != 2)
						{
							throw new sbx200n(1048580, "Invalid value");
						}
						// Keys are lowercased before comparison, so Namespace and namespace both
						// set the namespace. The two keys may come in either order, and if both
						// pieces use the same key, the second overwrites the first and the other
						// field stays unset.
						if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							tElSAMLAuthzDecisionStatementElement[num]._Namespace = pair[1];
						}
						else
						{
							if (!SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							{
								throw new sbx200n(1048580, "Invalid value");
							}
							tElSAMLAuthzDecisionStatementElement[num].Value = pair[1];
						}
						// The second piece goes through the same key check as the first.
						pair = sbx200jo.a(parts[1], '=', true);
						if (pair == null || pair.Length != 2)
						{
							throw new sbx200n(1048580, "Invalid value");
						}
						if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
						{
							tElSAMLAuthzDecisionStatementElement[num]._Namespace = pair[1];
						}
						else
						{
							if (!SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							{
								throw new sbx200n(1048580, "Invalid value");
							}
							tElSAMLAuthzDecisionStatementElement[num].Value = pair[1];
						}
					}
					catch (Exception)
					{
						tElSAMLAuthzDecisionStatementElement.RemoveAction(num);
						throw;
					}
					i++;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Called by the constructor and at the start of each load, so a fresh instance has every
	/// string empty and efh and efk at zero, which means authentication kind.
	/// </summary>
	public void c()
	{
		eex = "";
		eey = "";
		eez = "";
		efa = "";
		efb = "";
		efc = "";
		efd = "";
		efe = "";
		eff = "";
		efg = "";
		efi = "";
		efj = "";
		efl = "";
		efm = "";
	}

	public string e()
	{
		string result = eex;
		return result;
	}

	public void a(string A_0)
	{
		eex = A_0;
	}

	public string f()
	{
		string result = eey;
		return result;
	}

	public void b(string A_0)
	{
		eey = A_0;
	}

	public string g()
	{
		string result = eez;
		return result;
	}

	public void c(string A_0)
	{
		eez = A_0;
	}

	public string h()
	{
		string result = efa;
		return result;
	}

	public void d(string A_0)
	{
		efa = A_0;
	}

	public string j()
	{
		string result = efb;
		return result;
	}

	public void e(string A_0)
	{
		efb = A_0;
	}

	public string k()
	{
		string result = efc;
		return result;
	}

	public void f(string A_0)
	{
		efc = A_0;
	}

	public string m()
	{
		string result = efd;
		return result;
	}

	public void g(string A_0)
	{
		efd = A_0;
	}

	public string n()
	{
		string result = efe;
		return result;
	}

	public void h(string A_0)
	{
		efe = A_0;
	}

	public string o()
	{
		string result = eff;
		return result;
	}

	public void i(string A_0)
	{
		eff = A_0;
	}

	public string p()
	{
		string result = efg;
		return result;
	}

	public void j(string A_0)
	{
		efg = A_0;
	}

	public int r()
	{
		int result = efh;
		return result;
	}

	public void a(int A_0)
	{
		efh = A_0;
	}

	public string s()
	{
		string result = efi;
		return result;
	}

	public void k(string A_0)
	{
		efi = A_0;
	}

	public string t()
	{
		string result = efj;
		return result;
	}

	public void l(string A_0)
	{
		efj = A_0;
	}

	public int u()
	{
		int result = efk;
		return result;
	}

	public void b(int A_0)
	{
		efk = A_0;
	}

	public string v()
	{
		string result = efl;
		return result;
	}

	public void m(string A_0)
	{
		efl = A_0;
	}

	public string w()
	{
		string result = efm;
		return result;
	}

	public void n(string A_0)
	{
		efm = A_0;
	}

	public sbx200ix()
	{
		c();
	}

	public override void cj()
	{
		base.cj();
	}

	public string AuthnSessionNotOnOrAfter
	{
		get { return e(); }
		set { a(value); }
	}

	public string AuthnContextAuthenticatingAuthorities
	{
		get { return f(); }
		set { b(value); }
	}

	public string AuthnInstant
	{
		get { return g(); }
		set { c(value); }
	}

	public string AuthnContextClassRef
	{
		get { return h(); }
		set { d(value); }
	}

	public string Attributes
	{
		get { return j(); }
		set { e(value); }
	}

	public string AuthnSessionIndex
	{
		get { return k(); }
		set { f(value); }
	}

	public string AuthnSubjectLocalityDNSName
	{
		get { return m(); }
		set { g(value); }
	}

	public string AuthzDecisionResource
	{
		get { return n(); }
		set { h(value); }
	}

	public string AuthzDecisionEvidence
	{
		get { return o(); }
		set { i(value); }
	}

	public string AuthnContextDecl
	{
		get { return p(); }
		set { j(value); }
	}

	public int AuthzDecision
	{
		get { return r(); }
		set { a(value); }
	}

	public string AuthnSubjectLocalityAddress
	{
		get { return s(); }
		set { k(value); }
	}

	public string AuthzActions
	{
		get { return t(); }
		set { l(value); }
	}

	public int StatementType
	{
		get { return u(); }
		set { b(value); }
	}

	public string AuthnContextChoice
	{
		get { return v(); }
		set { m(value); }
	}

	public string AuthnContextDeclRef
	{
		get { return w(); }
		set { n(value); }
	}
}
