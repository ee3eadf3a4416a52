/*
 * Turns a TElRelativeDistinguishedName into one text string of prefix=value pairs joined by a
 * configurable separator. Two parallel lists act as a table from attribute OIDs to short prefixes:
 * the constructor fills it with built-in entries, and AddKnownPair can extend it. SaveToDNString
 * walks the RDN's attributes in order. For an OID in the table it writes the decoded, escaped
 * string value; for any other OID it writes the OID's text form and the DER-encoded value after
 * '#'. Destroy frees both lists, and the file also defines the error type for this area.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBLists;
using SBASN1Tree;

namespace SBRDN {
public partial class TElRDNConverter : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Index k here pairs with index k in FOIDs, so every insert must touch both lists; prefix
	/// lookup goes through FOIDs.IndexOf, so when an OID occurs more than once, the first entry's
	/// prefix is the one written.
	/// </summary>
	protected internal SBStringList.TElStringList FPrefixes;
	protected internal SBLists.TElByteArrayList FOIDs;
	/// <summary>
	/// Placed between pairs, and also at the very start when FInsertSeparatorPrefix is true.
	/// </summary>
	protected internal string FSeparator;
	protected internal bool FInsertSeparatorPrefix;

	/// <summary>
	/// Appends to both lists in the same call so their indexes stay aligned.
	/// </summary>
	protected internal void AddPair(string Prefix, byte[] OID)
	{
		FPrefixes.Add(Prefix);
		FOIDs.Add(OID);
	}

	protected internal void SetupKnownOIDs()
	{
		// Order matters because lookup returns the first match: the email OID appears three times
		// and always prints as "E", and the serial number OID always prints as "SN".
		AddKnownPair("C", SBConstants.__Global.SB_CERT_OID_COUNTRY);
		AddKnownPair("ST", SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE);
		AddKnownPair("L", SBConstants.__Global.SB_CERT_OID_LOCALITY);
		AddKnownPair("O", SBConstants.__Global.SB_CERT_OID_ORGANIZATION);
		AddKnownPair("OU", SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT);
		AddKnownPair("CN", SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
		AddKnownPair("N", SBConstants.__Global.SB_CERT_OID_NAME);
		AddKnownPair("G", SBConstants.__Global.SB_CERT_OID_GIVEN_NAME);
		AddKnownPair("S", SBConstants.__Global.SB_CERT_OID_SURNAME);
		AddKnownPair("I", SBConstants.__Global.SB_CERT_OID_INITIALS);
		AddKnownPair("T", SBConstants.__Global.SB_CERT_OID_TITLE);
		AddKnownPair("E", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddKnownPair("Email", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddKnownPair("emailAddress", SBConstants.__Global.SB_CERT_OID_EMAIL);
		AddKnownPair("SN", SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER);
		AddKnownPair("serialNumber", SBConstants.__Global.SB_CERT_OID_SERIAL_NUMBER);
		AddKnownPair("DC", SBConstants.__Global.SB_CERT_OID_DOMAIN_COMPONENT);
	}

	public TElRDNConverter() : base()
	{
		FPrefixes = new SBStringList.TElStringList();
		FOIDs = new SBLists.TElByteArrayList();
		// With these defaults, an RDN of country "US" and common name "Bob" becomes
		// "/C=US/CN=Bob".
		FSeparator = "/";
		FInsertSeparatorPrefix = true;
		SetupKnownOIDs();
	}

	/// <summary>
	/// Frees both lists and leaves the fields null, so the converter cannot be used after this.
	/// </summary>
	public override void Destroy()
	{
		object tempObject;
		tempObject = FPrefixes;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FPrefixes = (SBStringList.TElStringList)(tempObject);
		tempObject = FOIDs;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FOIDs = (SBLists.TElByteArrayList)(tempObject);
		base.Destroy();
	}

	/// <summary>
	/// Saves a RDN in a Distinguished Form Of a Name format.
	/// </summary>
	/// <param name="RDN">The RDN to be saved.</param>
	/// <returns>
	/// A new string containing a string representation for the RDN in a specified format.
	/// </returns>
	public string SaveToDNString(TElRelativeDistinguishedName RDN)
	{
		int i;
		int count;
		int j;
		int prefdex;
		int len;
		string Prefix = null;
		string StrValue;
		string RawValue = null;
		string Value = null;
		byte[] V = null;
		byte[] Buffer = null;
		int v1 = 0;
		string Result;
		SBASN1Tree.TElASN1SimpleTag Tag;
		// An empty RDN skips the loop, so the result is only this starting value: the separator or
		// "".
		if (FInsertSeparatorPrefix)
			Result = FSeparator;
		else
			Result = "";

		int Index2 = RDN.Count - 1;
		for (i = 0; i <= Index2; i++)
		{
			// A match selects the readable path below; no match falls back to the OID text and the
			// encoded form.
			prefdex = FOIDs.IndexOf(RDN.get_OIDs(i));
			if (prefdex >= 0)
				Prefix = FPrefixes[prefdex];
			else
				Prefix = SBStrUtils.__Global.OIDToStr(RDN.get_OIDs(i));
			V = RDN[i];
			if (prefdex >= 0)
			{
				// Decodes the raw value bytes as a string according to the attribute's ASN.1 tag.
				RawValue = SBASN1Tree.__Global.ASN1ReadString(V, RDN.get_Tags(i));
				// A null decode counts as length 0, which gives an empty value.
				len = (RawValue != null) ? RawValue.Length : 0;
				// Counts leading characters with code 32 or less, meaning spaces and control
				// characters.
				count = 0;
				int Index3 = len - 1;
				for (j = 0; j <= Index3; j++)
				{
					if (RawValue[j] > 32)
						break;
					count++;
				}
				// Counts such characters at the end of the string in the same way.
				v1 = 0;
				int Index6 = 0;
				for (j = len - 1; j >= Index6; j--)
				{
					if (RawValue[j] > 32)
						break;
					v1++;
				}
				Value = "";
				int Index9 = len - 1;
				for (j = 0; j <= Index9; j++)
				{
					// Leading or trailing whitespace and any control character are written as a
					// backslash plus two hex digits, so " a" becomes "\20a". If the whole string
					// is whitespace, every character is escaped.
					if ((j - 0 < count) || ((len - 1 - j) < v1) || (RawValue[j] < 32))
						Value = Value + "\\" + ((ushort)RawValue[j]).ToString("X2");
					else
					{
						// A leading '#' is escaped so the value cannot be read as the encoded form
						// produced by the other branch.
						if ((j == 0) && (RawValue[j] == '#'))
							Value = Value + "\\" + RawValue[j].ToString();
						else
						{
							// Escapes , = + < > \ ; " and / with a backslash, so "a,b" becomes
							// "a\,b".
							if ((RawValue[j] == 0x2C) || (RawValue[j] == 0x3D) || (RawValue[j] == 0x2B) || (RawValue[j] == 0x3C) || (RawValue[j] == 0x3E) || (RawValue[j] == 0x5C) || (RawValue[j] == 0x3B) || (RawValue[j] == 0x22) || (RawValue[j] == 0x2F))
								Value = Value + "\\" + RawValue[j].ToString();
							else
								Value = Value + RawValue[j].ToString();
						}
					}
				}
			}
			else
			{
				// Rebuilds a simple tag from the attribute's tag id and raw content so it can be
				// written back out whole.
				Tag = new SBASN1Tree.TElASN1SimpleTag();
				try
				{
					Tag.TagId = RDN.get_Tags(i);
					Tag.Content = V;
					v1 = 0;
					// The first SaveToBuffer call uses an empty buffer to learn the needed size in
					// v1; the buffer is then resized and the call repeated to write the bytes,
					// then trimmed to the final length.
					SBUtils.__Global.SetLength(ref Buffer, 0);
					Tag.SaveToBuffer(ref Buffer, 0, ref v1);
					SBUtils.__Global.SetLength(ref Buffer, v1);
					Tag.SaveToBuffer(ref Buffer, 0, ref v1);
					SBUtils.__Global.SetLength(ref Buffer, v1);
					// The '#' marks this value as encoded bytes rather than plain text.
					Value = "#" + SBUtils.__Global.BinaryToString(Buffer);
				}
				finally
				{
					// Runs in finally so the tag is freed even when encoding throws.
					object tempObject = Tag;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Tag = (SBASN1Tree.TElASN1SimpleTag)(tempObject);
				}
			}
			StrValue = Prefix + "=" + Value;
			SBUtils.__Global.ReleaseString(ref RawValue);
			SBUtils.__Global.ReleaseString(ref Value);
			// Adds the separator after every pair except the last, so there is no trailing
			// separator.
			if (i != (RDN.Count - 1))
				StrValue = StrValue + FSeparator;
			Result = Result + StrValue;
		}
		return Result;
	}

	/// <summary>
	/// Distinguished Name separator.
	/// </summary>
	/// <seealso cref="SBRDN.TElRDNConverter.InsertSeparatorPrefix"></seealso>
	public string Separator
	{
		get
		{
			return FSeparator;
		}
		set
		{
			FSeparator = value;
		}
	}

	/// <summary>
	/// Whether the Distinguished Name starts with the separator.
	/// </summary>
	/// <seealso cref="SBRDN.TElRDNConverter.Separator"></seealso>
	public bool InsertSeparatorPrefix
	{
		get
		{
			return FInsertSeparatorPrefix;
		}
		set
		{
			FInsertSeparatorPrefix = value;
		}
	}

	/// <summary>
	/// New entries go after the built-in ones, so supplying a new prefix for an OID already in the
	/// table has no effect on output.
	/// </summary>
	public void AddKnownPair(string Prefix, byte[] OID)
	{
		FPrefixes.Add(Prefix);
		FOIDs.Add(OID);
	}

}

	/// <summary>
	/// Compatibility class.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Relative DN error.
	/// </summary>
	public class EElRelativeDistinguishedNameError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor passes its arguments unchanged to the matching ESecureBlackboxError
		/// constructor.
		/// </summary>
		public EElRelativeDistinguishedNameError(string AMessage) : base(AMessage)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElRelativeDistinguishedNameError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
