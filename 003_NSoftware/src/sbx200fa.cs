using System;

/// <summary>
/// Core base of the SAML components (the SAML reader core sbx200e9 stands on it): a component core
/// (sbx200kg) whose class reference <c>ot</c> parses the "key=value;key=value" text of a SAML ID into
/// an sbx200s5 (<c>sbx200fa.ot.cwu.a(text, id)</c>, as the SAML items' ID setters call it). The keys
/// are Format, NameQualifier, IDType, SPNameQualifier, SPProvidedID and Value, in any case; a segment
/// with no '=' is the Value; only the first '=' splits; an unknown key is refused. An empty text leaves
/// the ID as it is, any other text clears it first. NSoftware/async/ZalreNo/SBSAML.cs holds the same rule
/// under the name SAMLNameIDConverter.
/// </summary>
public partial class sbx200fa : sbx200kg
{
	public sbx200fa(object A_0, object A_1) : base(A_0, A_1)
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override sbx200t.lj cd()
	{
		return sbx200fa.ot.cwu;
	}

	public static void b(sbx200t.lj A_0)
	{
		sbx200kg.b(A_0);
	}

	public static void a(sbx200t.lj A_0)
	{
		sbx200kg.a(A_0);
	}

	/// <summary>Parses an ID text into the given ID object.</summary>
	public static void a(sbx200fa.ot A_0, string A_1, sbx200s5 A_2)
	{
		string[] pairs = sbx200jo.a(A_1, ';', true);
		if ((pairs != null ? pairs.Length : 0) == 0)
		{
			return;
		}
		A_2.c();
		for (int i = 0; i < pairs.Length; i++)
		{
			string name;
			string value;
			int sep = sbx200jo.a(pairs[i], "=");
			if (sep >= sbx200jo.k())
			{
				name = sbx200jo.a(pairs[i], sbx200jo.k(), sep - sbx200jo.k());
				value = sbx200jo.a(pairs[i], sep + 1);
			}
			else
			{
				name = "Value";
				value = pairs[i];
			}
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Format"))
			{
				A_2.Format = value;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NameQualifier"))
			{
				A_2.NameQualifier = value;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IDType"))
			{
				A_2.IDType = value;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPNameQualifier"))
			{
				A_2.SPNameQualifier = value;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPProvidedID"))
			{
				A_2.SPProvidedID = value;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value"))
			{
				A_2.Value = value;
			}
			else
			{
				throw new sbx200n(1048580, "Invalid SAML ID format");
			}
		}
	}

	public class ot : sbx200kg.li
	{
		public static readonly sbx200fa.ot cwu;

		protected ot()
		{
		}

		static ot()
		{
			cwu = new sbx200fa.ot();
		}

		public override System.Type ce()
		{
			return typeof(sbx200fa);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200fa(A_0, A_1);
		}

		public override void cg()
		{
			sbx200fa.b(this);
		}

		public override void ch()
		{
			sbx200fa.a(this);
		}

		public virtual void a(string A_0, sbx200s5 A_1)
		{
			sbx200fa.a(this, A_0, A_1);
		}
	}
}
