/// <summary>
/// Converts a SAML condition element to and from three fields: a condition kind in eer, a proxy
/// restriction count in ees and audience text in eet. a(condition) resets ees and eet, records the
/// kind (0 audience restriction, 1 one-time use, 2 proxy restriction) and appends each audience
/// value followed by a CRLF. c() builds a new element of the recorded kind, turning eet into
/// audience entries through sbx200ss.b. j copies the three fields from another instance through its
/// properties.
/// </summary>
public class sbx200iq : sbx200hl
{
	protected internal int eer;

	protected internal int ees;

	protected internal string eet;

	public override sbx200hl i()
	{
		sbx200hl result = new sbx200iq();
		return result;
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200iq))
		{
			sbx200jo.c();
		}
		eer = (A_0 as sbx200iq).ConditionType;
		ees = (A_0 as sbx200iq).ProxyRestrictionCount;
		eet = (A_0 as sbx200iq).AudienceList;
	}

	public void a(SBXMLSAMLCore.TElSAMLConditionAbstractType A_0)
	{
		int index;
		SBXMLSAMLCore.TElSAMLAudienceElement audience;
		int last;
		if (!(A_0 is SBXMLSAMLCore.TElSAMLConditionAbstractType))
		{
			sbx200jo.c();
		}
		// Resetting first makes the audience text below start empty instead of growing on from an
		// earlier load; eer is not reset, so it keeps its old value if the condition matches none
		// of the three kinds.
		e();
		if (A_0 is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)
		{
			eer = 0;
			last = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)A_0).AudienceCount - 1;
			index = 0;
			if (index <= last)
			{
				// The bound is raised by one so the do-while stops after the last index: with
				// AudienceCount 3, last becomes 3 and indices 0, 1 and 2 are read, while a count
				// of 0 skips the loop entirely.
				last++;
				do
				{
					audience = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)A_0)[index];
					eet = string.Concat(eet, audience.Value, "\r\n");
					index++;
				}
				while (index != last);
				return;
			}
		}
		else
		{
			if (A_0 is SBXMLSAMLCore.TElSAMLOneTimeUseElement)
			{
				eer = 1;
				return;
			}
			if (A_0 is SBXMLSAMLCore.TElSAMLProxyRestrictionElement)
			{
				eer = 2;
				ees = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)A_0).Count;
				last = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)A_0).AudienceCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						audience = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)A_0)[index];
						eet = string.Concat(eet, audience.Value, "\r\n");
						index++;
					}
					while (index != last);
				}
			}
		}
	}

	public SBXMLSAMLCore.TElSAMLConditionAbstractType c()
	{
		string[] audiences;
		SBXMLSAMLCore.TElSAMLConditionAbstractType result = null;
		// Any eer other than 0, 1 or 2 leaves result null.
		if (eer == 0)
		{
			result = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
			audiences = sbx200ss.b(eet);
			if (audiences != null)
			{
				int length = audiences.Length - 1;
				int index = 0;
				while (index <= length)
				{
					int position = ((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)result).AddAudience();
					((SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)result)[position].Value = audiences[index];
					index++;
				}
			}
		}
		else if (eer == 1)
		{
			result = new SBXMLSAMLCore.TElSAMLOneTimeUseElement();
		}
		else if (eer == 2)
		{
			result = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
			((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)result).Count = ees;
			audiences = sbx200ss.b(eet);
			if (audiences != null)
			{
				int length2 = audiences.Length - 1;
				int index = 0;
				while (index <= length2)
				{
					int position2 = ((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)result).AddAudience();
					((SBXMLSAMLCore.TElSAMLProxyRestrictionElement)result)[position2].Value = audiences[index];
					index++;
				}
			}
		}
		return result;
	}

	public void e()
	{
		ees = 0;
		eet = "";
	}

	public int f()
	{
		int result = eer;
		return result;
	}

	public void a(int A_0)
	{
		eer = A_0;
	}

	public int g()
	{
		int result = ees;
		return result;
	}

	public void b(int A_0)
	{
		ees = A_0;
	}

	public string h()
	{
		string result = eet;
		return result;
	}

	public void a(string A_0)
	{
		eet = A_0;
	}

	public sbx200iq()
	{
		e();
	}

	public override void cj()
	{
		base.cj();
	}

	public int ConditionType
	{
		get { return f(); }
		set { a(value); }
	}

	public int ProxyRestrictionCount
	{
		get { return g(); }
		set { b(value); }
	}

	public string AudienceList
	{
		get { return h(); }
		set { a(value); }
	}
}
