using System;
using SBXMLSAMLCore;

/// <summary>
/// One SAML identifier of the glue (the subject, issuer or name ID a SAML item carries): its format,
/// qualifiers, provided ID and value, and IDType (set only through the text form or the property: the ID
/// element itself carries no such field; callers choose the element kind from which fields are set). Its text form is the
/// "key=value;key=value" form that sbx200fa.ot.a parses back (only the keys with a value are written).
/// </summary>
public class sbx200s5 : sbx200hl
{
	protected internal string fFormat;
	protected internal string fNameQualifier;
	protected internal string fIDType;
	protected internal string fSPNameQualifier;
	protected internal string fSPProvidedID;
	protected internal string fValue;

	public sbx200s5()
	{
		c();
	}

	public override sbx200hl i()
	{
		return new sbx200s5();
	}

	public override void j(sbx200hl A_0)
	{
		if (!(A_0 is sbx200s5))
		{
			sbx200jo.c();
		}
		sbx200s5 src = (sbx200s5)A_0;
		fFormat = src.fFormat;
		fNameQualifier = src.fNameQualifier;
		fIDType = src.fIDType;
		fSPNameQualifier = src.fSPNameQualifier;
		fSPProvidedID = src.fSPProvidedID;
		fValue = src.fValue;
	}

	/// <summary>Clears every field.</summary>
	public void c()
	{
		fFormat = "";
		fNameQualifier = "";
		fIDType = "";
		fSPNameQualifier = "";
		fSPProvidedID = "";
		fValue = "";
	}

	/// <summary>True when no field is set (callers then write no ID element).</summary>
	public bool m()
	{
		return sbx200jo.y(fFormat) && sbx200jo.y(fNameQualifier) && sbx200jo.y(fIDType)
			&& sbx200jo.y(fSPNameQualifier) && sbx200jo.y(fSPProvidedID) && sbx200jo.y(fValue);
	}

	/// <summary>Same ID: every field equal (ordinal).</summary>
	public bool a(object A_0)
	{
		sbx200s5 other = A_0 as sbx200s5;
		if (other == null)
		{
			return false;
		}
		return string.Equals(fFormat, other.fFormat) && string.Equals(fNameQualifier, other.fNameQualifier)
			&& string.Equals(fIDType, other.fIDType) && string.Equals(fSPNameQualifier, other.fSPNameQualifier)
			&& string.Equals(fSPProvidedID, other.fSPProvidedID) && string.Equals(fValue, other.fValue);
	}

	/// <summary>
	/// Reads an ID element. An encrypted ID is decrypted first with the given handler (when it is
	/// still encrypted and a handler is given); its inner ID gives the fields. An element of another
	/// kind leaves the fields empty.
	/// </summary>
	public void a(TElSAMLID A_0, TElSAMLSecurityHandler A_1)
	{
		c();
		if (A_0 == null)
		{
			return;
		}
		TElSAMLID id = A_0;
		if (A_0 is TElSAMLEncryptedIDElement)
		{
			TElSAMLEncryptedIDElement enc = (TElSAMLEncryptedIDElement)A_0;
			if (enc.EncryptedElement != null && !enc.EncryptedElement.Decrypted && A_1 != null)
			{
				enc.EncryptedElement.Handler = A_1;
				enc.Decrypt();
			}
			id = enc.ID;
		}
		if (id is TElSAMLNameIDElement)
		{
			TElSAMLNameIDElement nameID = (TElSAMLNameIDElement)id;
			fFormat = nameID.Format;
			fNameQualifier = nameID.NameQualifier;
			fSPNameQualifier = nameID.SPNameQualifier;
			fSPProvidedID = nameID.SPProvidedID;
			fValue = nameID.Value;
		}
		else if (id is TElSAMLBaseIDElement)
		{
			TElSAMLBaseIDElement baseID = (TElSAMLBaseIDElement)id;
			fNameQualifier = baseID.NameQualifier;
			fSPNameQualifier = baseID.SPNameQualifier;
		}
	}

	/// <summary>
	/// Writes the fields into the ID element the caller made. An encrypted ID gets a name ID inside it
	/// and the handler that is to encrypt it on save.
	/// </summary>
	public void b(TElSAMLID A_0, TElSAMLSecurityHandler A_1)
	{
		if (A_0 == null)
		{
			return;
		}
		TElSAMLID id = A_0;
		if (A_0 is TElSAMLEncryptedIDElement)
		{
			TElSAMLEncryptedIDElement enc = (TElSAMLEncryptedIDElement)A_0;
			if (enc.EncryptedElement == null)
			{
				enc.EncryptedElement = new TElSAMLEncryptedElement();
				enc.EncryptedElement.ElementName = "EncryptedID";
			}
			if (A_1 != null)
			{
				enc.EncryptedElement.Handler = A_1;
			}
			if (enc.ID == null)
			{
				enc.ID = new TElSAMLNameIDElement();
			}
			id = enc.ID;
		}
		if (id is TElSAMLNameIDElement)
		{
			TElSAMLNameIDElement nameID = (TElSAMLNameIDElement)id;
			if (!sbx200jo.y(fFormat))
			{
				nameID.Format = fFormat;
			}
			nameID.NameQualifier = fNameQualifier;
			nameID.SPNameQualifier = fSPNameQualifier;
			nameID.SPProvidedID = fSPProvidedID;
			nameID.Value = fValue;
		}
		else if (id is TElSAMLBaseIDElement)
		{
			TElSAMLBaseIDElement baseID = (TElSAMLBaseIDElement)id;
			baseID.NameQualifier = fNameQualifier;
			baseID.SPNameQualifier = fSPNameQualifier;
		}
	}

	/// <summary>"Format=..;NameQualifier=..;IDType=..;SPNameQualifier=..;SPProvidedID=..;Value=.." with the empty keys left out.</summary>
	public override string ToString()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Append(sb, "Format", fFormat);
		Append(sb, "NameQualifier", fNameQualifier);
		Append(sb, "IDType", fIDType);
		Append(sb, "SPNameQualifier", fSPNameQualifier);
		Append(sb, "SPProvidedID", fSPProvidedID);
		Append(sb, "Value", fValue);
		return sb.ToString();
	}

	private static void Append(System.Text.StringBuilder sb, string key, string value)
	{
		if (sbx200jo.y(value))
		{
			return;
		}
		if (sb.Length > 0)
		{
			sb.Append(';');
		}
		sb.Append(key).Append('=').Append(value);
	}

	public string Format
	{
		get { return fFormat; }
		set { fFormat = value ?? ""; }
	}

	public string NameQualifier
	{
		get { return fNameQualifier; }
		set { fNameQualifier = value ?? ""; }
	}

	public string IDType
	{
		get { return fIDType; }
		set { fIDType = value ?? ""; }
	}

	public string SPNameQualifier
	{
		get { return fSPNameQualifier; }
		set { fSPNameQualifier = value ?? ""; }
	}

	public string SPProvidedID
	{
		get { return fSPProvidedID; }
		set { fSPProvidedID = value ?? ""; }
	}

	public string Value
	{
		get { return fValue; }
		set { fValue = value ?? ""; }
	}
}
