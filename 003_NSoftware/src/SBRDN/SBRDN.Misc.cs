using System;
using System.Text;
using SBASN1Tree;

namespace SBRDN
{
	public partial class TElRDNConverter
	{
		/// <summary>
		/// Reads a distinguished name written as SaveToDNString writes it ("/C=US/O=Org/CN=Name" with the default
		/// separator) into RDN, after clearing it. A prefix is a known one (any case) or a dotted OID; a value is text
		/// with backslash escapes (a character or two hex digits) or '#' and the hex of a whole DER tag. Text values
		/// are UTF8String (IA5String for e-mail and domain components, PrintableString where all characters allow it).
		/// With LiberalMode, spaces around names and values are dropped and entries with unknown prefixes are skipped.
		/// </summary>
		public void LoadFromDNString(TElRelativeDistinguishedName RDN, string S, bool LiberalMode)
		{
			RDN.Clear();
			string sep = string.IsNullOrEmpty(FSeparator) ? "/" : FSeparator;
			string s = S ?? "";
			if (LiberalMode) s = s.Trim();
			if (s.StartsWith(sep)) s = s.Substring(sep.Length);
			foreach (string entry in SplitUnescaped(s, sep))
			{
				if (entry.Length == 0 || (LiberalMode && entry.Trim().Length == 0)) continue;
				int eq = IndexOfUnescaped(entry, "=");
				if (eq <= 0)
				{
					if (LiberalMode) continue;
					throw new EElRelativeDistinguishedNameError("Invalid distinguished name entry: " + entry);
				}
				string prefix = entry.Substring(0, eq);
				string value = entry.Substring(eq + 1);
				if (LiberalMode) { prefix = prefix.Trim(); value = value.Trim(); }
				byte[] oid = null;
				for (int i = 0; i < FPrefixes.Count; i++)
					if (string.Equals(FPrefixes[i], prefix, StringComparison.OrdinalIgnoreCase)) { oid = FOIDs[i]; break; }
				if (oid == null)
				{
					string p = prefix.StartsWith("OID.", StringComparison.OrdinalIgnoreCase) ? prefix.Substring(4) : prefix;
					byte[] o = SBStrUtils.__Global.StrToOID(p);
					if (o.Length > 0) oid = o;
				}
				if (oid == null)
				{
					if (LiberalMode) continue;
					throw new EElRelativeDistinguishedNameError("Unknown distinguished name prefix: " + prefix);
				}
				if (value.StartsWith("#"))
				{
					byte[] der = null;
					int n = 0;
					SBUtils.__Global.StringToBinary(value.Substring(1), ref der, ref n);
					if (n < 2) throw new EElRelativeDistinguishedNameError("Invalid hex value: " + value);
					int len = der[1], off = 2;
					if ((len & 0x80) != 0)
					{
						int k = len & 0x7F;
						len = 0;
						for (int i = 0; i < k; i++) len = (len << 8) | der[off++];
					}
					if (off + len > n) throw new EElRelativeDistinguishedNameError("Invalid hex value: " + value);
					byte[] content = new byte[len];
					Array.Copy(der, off, content, 0, len);
					RDN.Add(oid, content, der[0]);
				}
				else
				{
					string text = Unescape(value);
					byte tag;
					if (SBUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_CERT_OID_EMAIL) || SBUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_CERT_OID_DOMAIN_COMPONENT))
						tag = 0x16;
					else if (IsPrintable(text))
						tag = 0x13;
					else
						tag = 0x0C;
					RDN.Add(oid, Encoding.UTF8.GetBytes(text), tag);
				}
			}
		}

		static bool IsPrintable(string S)
		{
			foreach (char c in S)
				if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || " '()+,-./:=?".IndexOf(c) >= 0))
					return false;
			return true;
		}

		static int IndexOfUnescaped(string S, string What)
		{
			for (int i = 0; i < S.Length; i++)
			{
				if (S[i] == '\\') { i++; continue; }
				if (string.CompareOrdinal(S, i, What, 0, What.Length) == 0) return i;
			}
			return -1;
		}

		static System.Collections.Generic.List<string> SplitUnescaped(string S, string Sep)
		{
			System.Collections.Generic.List<string> r = new System.Collections.Generic.List<string>();
			int start = 0;
			for (int i = 0; i < S.Length; i++)
			{
				if (S[i] == '\\') { i++; continue; }
				if (string.CompareOrdinal(S, i, Sep, 0, Sep.Length) == 0)
				{
					r.Add(S.Substring(start, i - start));
					i += Sep.Length - 1;
					start = i + 1;
				}
			}
			r.Add(S.Substring(start));
			return r;
		}

		static string Unescape(string S)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < S.Length; i++)
			{
				char c = S[i];
				if (c == '\\' && i + 1 < S.Length)
				{
					int code;
					if (i + 2 < S.Length && int.TryParse(S.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out code))
					{
						sb.Append((char)code);
						i += 2;
					}
					else
					{
						sb.Append(S[i + 1]);
						i++;
					}
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}

namespace SBPunycode
{
	public partial class __Global
	{
		/// <summary>Digit value 0..35 as a Punycode character (RFC 3492 5): a..z then 0..9; upper case when Flag.</summary>
		internal static char EncodeDigit(int D, bool Flag)
		{
			int c = D < 26 ? 'a' + D : '0' + (D - 26);
			if (Flag && D < 26) c -= 32;
			return (char)c;
		}

		/// <summary>A basic code point with its case forced by Flag (upper when true), as RFC 3492 encode_basic.</summary>
		internal static char EncodeBasic(int C, bool Flag)
		{
			if (C >= 'a' && C <= 'z' && Flag) return (char)(C - 32);
			if (C >= 'A' && C <= 'Z' && !Flag) return (char)(C + 32);
			return (char)C;
		}
	}
}

namespace SBDynStruct
{
	public partial class TElDynStruct
	{
		/// <summary>A 4-byte little-endian integer (aligned to 4 in ANSI C padding mode), as WriteInt writes it.</summary>
		protected internal int ReadInt()
		{
			byte[] b;
			if (FAnsiCPaddingMode)
			{
				ReadSlop(4);
				b = ReadBuf(4);
			}
			else
				b = ReadBuf(GetReadLen(4));
			return b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24);
		}

		/// <summary>An 8-byte little-endian integer, as WriteInt64 writes it.</summary>
		protected internal long ReadInt64()
		{
			byte[] b;
			if (FAnsiCPaddingMode)
			{
				ReadSlop(8);
				b = ReadBuf(8);
			}
			else
				b = ReadBuf(GetReadLen(8));
			long r = 0;
			for (int i = 7; i >= 0; i--) r = (r << 8) | b[i];
			return r;
		}
	}
}

namespace SBStringList
{
	public partial class TElStringList
	{
		/// <summary>Drops the strings and their objects.</summary>
		public void Dispose()
		{
			Clear();
		}
	}

	public partial class TElStringTokenizer
	{
		public void Dispose()
		{
		}
	}
}

namespace SBChSUnicode
{
	public static class __Global
	{
		/// <summary>Lower case of S (culture-independent Unicode mapping).</summary>
		public static string WideLowerCase(string S)
		{
			return (S ?? "").ToLowerInvariant();
		}
	}
}

namespace SBArrayUtils
{
	public static class __Global
	{
		public static int Length(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}
	}
}

namespace SBRDN
{
	/// <summary>String types of RDN values, as their ASN.1 tags.</summary>
	public enum TSBRDNValueType
	{
		vtPrintableString = 0x13
	}
}
