using System;
using System.Globalization;
using System.Text;
using SBConstants;
using SBStringList;

namespace SBStrUtils
{
	/// <summary>
	/// String, path and conversion helpers of the unit, as the library's files call them.
	/// Positions are zero-based; a search that finds nothing gives -1.
	/// </summary>
	public partial class __Global
	{
		public const string EmptyString = "";

		static TElStringConverter GlobalStringConverter;

		public static void SetGlobalStringConverter(TElStringConverter Converter)
		{
			GlobalStringConverter = Converter;
		}

		static TElStringConverter Converter
		{
			get
			{
				if (GlobalStringConverter == null)
					GlobalStringConverter = new TElPlatformStringConverter();
				return GlobalStringConverter;
			}
		}

		#region comparisons
		public static bool StringEquals(string S1, string S2)
		{
			return string.Equals(S1 ?? "", S2 ?? "", StringComparison.Ordinal);
		}

		public static bool StringEquals(string S1, string S2, bool IgnoreCase)
		{
			return string.Equals(S1 ?? "", S2 ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool StringEquals(string S1, int Index1, string S2, int Index2, int Length)
		{
			S1 = S1 ?? ""; S2 = S2 ?? "";
			if (Index1 < 0 || Index2 < 0 || Index1 + Length > S1.Length || Index2 + Length > S2.Length)
				return false;
			return string.CompareOrdinal(S1, Index1, S2, Index2, Length) == 0;
		}

		public static bool StringEqualsIgnoreCase(string S1, string S2)
		{
			return StringEquals(S1, S2, true);
		}

		public static bool SameText(string S1, string S2)
		{
			return StringEquals(S1, S2, true);
		}

		public static int CompareText(string S1, string S2)
		{
			return string.Compare(S1 ?? "", S2 ?? "", StringComparison.OrdinalIgnoreCase);
		}

		public static int StringCompareIgnoreCase(string S1, string S2)
		{
			return CompareText(S1, S2);
		}

		public static bool StringIsEmpty(string S)
		{
			return (S == null) || (S.Length == 0);
		}

		public static bool StringStartsWith(string S, string Prefix)
		{
			return StringStartsWith(S, Prefix, false);
		}

		public static bool StringStartsWith(string S, string Prefix, bool IgnoreCase)
		{
			return (S ?? "").StartsWith(Prefix ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}

		public static bool StringEndsWith(string S, string Suffix)
		{
			return StringEndsWith(S, Suffix, false);
		}

		public static bool StringEndsWith(string S, string Suffix, bool IgnoreCase)
		{
			return (S ?? "").EndsWith(Suffix ?? "", IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}
		#endregion

		#region lengths, substrings, searching
		public static int Length(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static int GetLength(string S)
		{
			return Length(S);
		}

		public static int SBLength(string S)
		{
			return Length(S);
		}

		public static string StringSubstring(string S, int Start)
		{
			S = S ?? "";
			if (Start < 0) Start = 0;
			if (Start >= S.Length) return "";
			return S.Substring(Start);
		}

		public static string StringSubstring(string S, int Start, int Count)
		{
			S = S ?? "";
			if (Start < 0) { Count += Start; Start = 0; }
			if (Start >= S.Length || Count <= 0) return "";
			if (Start + Count > S.Length) Count = S.Length - Start;
			return S.Substring(Start, Count);
		}

		public static int StringIndexOf(string S, string Sub)
		{
			return StringIndexOf(S, Sub, 0);
		}

		public static int StringIndexOf(string S, string Sub, int StartIndex)
		{
			S = S ?? "";
			if (StartIndex < 0) StartIndex = 0;
			if (StartIndex > S.Length || string.IsNullOrEmpty(Sub)) return -1;
			return S.IndexOf(Sub, StartIndex, StringComparison.Ordinal);
		}

		public static int StringIndexOf(string S, char C)
		{
			return StringIndexOf(S, C, 0);
		}

		public static int StringIndexOf(string S, char C, int StartIndex)
		{
			S = S ?? "";
			if (StartIndex < 0) StartIndex = 0;
			if (StartIndex >= S.Length) return -1;
			return S.IndexOf(C, StartIndex);
		}

		public static int StringIndexOfU(string S, char C)
		{
			return StringIndexOf(S, C, 0);
		}

		public static int StringLastIndexOf(string S, char C)
		{
			return (S ?? "").LastIndexOf(C);
		}

		/// <summary>Zero-based position of the last occurrence of SubStr in S, or -1.</summary>
		public static int WidePosLast(string SubStr, string S)
		{
			if (string.IsNullOrEmpty(SubStr) || S == null) return -1;
			return S.LastIndexOf(SubStr, StringComparison.Ordinal);
		}

		public static int SBRightPos(string SubStr, string S)
		{
			return WidePosLast(SubStr, S);
		}

		/// <summary>Searches SubStr in S between StartPos and EndPos (-1: to the end).</summary>
		public static int WidePosEx(string SubStr, string S, int StartPos, int EndPos)
		{
			if (string.IsNullOrEmpty(SubStr) || S == null) return -1;
			if (StartPos < 0) StartPos = 0;
			if (EndPos < 0 || EndPos >= S.Length) EndPos = S.Length - 1;
			if (StartPos > EndPos) return -1;
			int r = S.IndexOf(SubStr, StartPos, EndPos - StartPos + 1, StringComparison.Ordinal);
			return r;
		}

		public static string StringRemove(string S, int StartIndex)
		{
			S = S ?? "";
			if (StartIndex >= S.Length) return S;
			return S.Remove(Math.Max(0, StartIndex));
		}

		public static string StringRemove(string S, int StartIndex, int Count)
		{
			S = S ?? "";
			if (StartIndex < 0) { Count += StartIndex; StartIndex = 0; }
			if (StartIndex >= S.Length || Count <= 0) return S;
			if (StartIndex + Count > S.Length) Count = S.Length - StartIndex;
			return S.Remove(StartIndex, Count);
		}

		public static string StringInsert(string S, int Index, string Value)
		{
			S = S ?? "";
			if (Index < 0) Index = 0;
			if (Index > S.Length) Index = S.Length;
			return S.Insert(Index, Value ?? "");
		}

		public static string StringInsert(string S, int Index, char Value)
		{
			return StringInsert(S, Index, Value.ToString());
		}

		public static string StringReplace(string S, string OldValue, string NewValue)
		{
			if (string.IsNullOrEmpty(S) || string.IsNullOrEmpty(OldValue)) return S ?? "";
			return S.Replace(OldValue, NewValue ?? "");
		}

		public static string StringTrim(string S)
		{
			return (S ?? "").Trim();
		}

		public static string StringTrimStart(string S)
		{
			return (S ?? "").TrimStart();
		}

		public static string StringTrimEnd(string S)
		{
			return (S ?? "").TrimEnd();
		}

		public static string WideTrimRight(string S)
		{
			return (S ?? "").TrimEnd();
		}

		public static string StringToLower(string S)
		{
			return (S ?? "").ToLower();
		}

		public static string StringToUpper(string S)
		{
			return (S ?? "").ToUpper();
		}

		public static string StringToLowerInvariant(string S)
		{
			return (S ?? "").ToLowerInvariant();
		}

		public static string StringToUpperInvariant(string S)
		{
			return (S ?? "").ToUpperInvariant();
		}

		public static string LowerCase(string S)
		{
			return (S ?? "").ToLowerInvariant();
		}

		/// <summary>Left-pads S with C up to TotalWidth characters.</summary>
		public static string StringPadLeft(string S, char C, int TotalWidth)
		{
			return (S ?? "").PadLeft(TotalWidth, C);
		}

		/// <summary>Puts Count copies of C in front of S (none when Count is not positive).</summary>
		public static string PrefixString(string S, int Count, char C)
		{
			return Count > 0 ? new string(C, Count) + (S ?? "") : (S ?? "");
		}

		/// <summary>Appends Count copies of C to S (none when Count is not positive).</summary>
		public static string SuffixString(string S, int Count, char C)
		{
			return Count > 0 ? (S ?? "") + new string(C, Count) : (S ?? "");
		}

		public static string[] StringSplit(string S, char Separator)
		{
			return StringSplit(S, Separator, false);
		}

		public static string[] StringSplit(string S, char Separator, bool RemoveEmptyEntries)
		{
			return (S ?? "").Split(new char[] { Separator }, RemoveEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		public static string[] WideStringSplit(string S, char Separator)
		{
			return StringSplit(S, Separator, false);
		}

		/// <summary>Splits "name=value" (or name, Separator, value) at the first separator; false if there is none.</summary>
		public static bool StringSplitPV(string S, out string Name, out string Value)
		{
			return StringSplitPV(S, out Name, out Value, '=');
		}

		public static bool StringSplitPV(string S, out string Name, out string Value, char Separator)
		{
			S = S ?? "";
			int i = S.IndexOf(Separator);
			if (i < 0)
			{
				Name = S.Trim();
				Value = "";
				return false;
			}
			Name = S.Substring(0, i).Trim();
			Value = S.Substring(i + 1).Trim();
			return true;
		}
		#endregion

		#region numbers
		public static string IntToStr(int Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToStr(long Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToStr(uint Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToStr(ulong Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static string IntToStrPadLeft(int Value, int Width, char PadChar)
		{
			return IntToStr(Value).PadLeft(Width, PadChar);
		}

		public static int StrToInt(string S)
		{
			S = (S ?? "").Trim();
			if (S.StartsWith("$"))
				return int.Parse(S.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			return int.Parse(S, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static long StrToInt64(string S)
		{
			return long.Parse((S ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static int StrToIntDef(string S, int Default)
		{
			int r;
			return TryStrToInt(S, out r) ? r : Default;
		}

		public static long StrToInt64Def(string S, long Default)
		{
			long r;
			return TryStrToInt64(S, out r) ? r : Default;
		}

		public static bool TryStrToInt(string S, out int Value)
		{
			S = (S ?? "").Trim();
			if (S.StartsWith("$") || S.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return int.TryParse(S.Substring(S[0] == '$' ? 1 : 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Value);
			return int.TryParse(S, NumberStyles.Integer, CultureInfo.InvariantCulture, out Value);
		}

		public static bool TryStrToInt64(string S, out long Value)
		{
			S = (S ?? "").Trim();
			if (S.StartsWith("$") || S.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return long.TryParse(S.Substring(S[0] == '$' ? 1 : 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out Value);
			return long.TryParse(S, NumberStyles.Integer, CultureInfo.InvariantCulture, out Value);
		}

		/// <summary>Reads the leading decimal digits of a mixed string ("123abc" gives 123); 0 when there are none.</summary>
		public static long StrMixToInt64(string S)
		{
			S = (S ?? "").Trim();
			long r = 0;
			int i = 0;
			while (i < S.Length && S[i] >= '0' && S[i] <= '9')
			{
				r = r * 10 + (S[i] - '0');
				i++;
			}
			return r;
		}
		#endregion

		#region byte strings
		public static byte[] StrToUTF8(string S)
		{
			return Converter.StrToUtf8(S);
		}

		public static string UTF8ToStr(byte[] Value)
		{
			return Converter.Utf8ToStr(Value);
		}

		/// <summary>Bytes of S in the system default (here: UTF-8) encoding.</summary>
		public static byte[] StrToDefEncoding(string S)
		{
			return StrToUTF8(S);
		}

		public static string DefEncodingToStr(byte[] Value)
		{
			return UTF8ToStr(Value);
		}

		public static byte[] EncodeString(string S, string Charset)
		{
			TElPlatformStringConverter c = Converter as TElPlatformStringConverter ?? new TElPlatformStringConverter();
			return c.EncodeStr(S ?? "", Charset ?? "");
		}

		public static string DecodeString(byte[] Value, string Charset)
		{
			TElPlatformStringConverter c = Converter as TElPlatformStringConverter ?? new TElPlatformStringConverter();
			return c.DecodeStr(Value, Charset ?? "");
		}

		/// <summary>Each byte becomes one char of the same code.</summary>
		public static string AnsiStringToByteWideString(byte[] Value)
		{
			if (Value == null) return "";
			StringBuilder sb = new StringBuilder(Value.Length);
			for (int i = 0; i < Value.Length; i++) sb.Append((char)Value[i]);
			return sb.ToString();
		}

		public static byte[] SBCopy(byte[] Source)
		{
			return SBCopy(Source, 0, Source == null ? 0 : Source.Length);
		}

		/// <summary>Copy of Count bytes of Source from Index, clipped to what Source holds.</summary>
		public static byte[] SBCopy(byte[] Source, int Index, int Count)
		{
			int len = Source == null ? 0 : Source.Length;
			if (Index < 0) Index = 0;
			if (Count > len - Index) Count = len - Index;
			if (Count <= 0) return new byte[0];
			byte[] r = new byte[Count];
			Buffer.BlockCopy(Source, Index, r, 0, Count);
			return r;
		}

		public static byte[] Copy(byte[] Source)
		{
			return SBCopy(Source);
		}

		public static byte[] Copy(byte[] Source, int Index, int Count)
		{
			return SBCopy(Source, Index, Count);
		}

		public static byte[] BytesOfEx(byte[] Source, long Index, long Count)
		{
			return SBCopy(Source, (int)Index, (int)Count);
		}

		/// <summary>Bytes of Source from StartIndex to EndIndex inclusive.</summary>
		public static byte[] StringOfEx(byte[] Source, int StartIndex, long EndIndex)
		{
			return SBCopy(Source, StartIndex, (int)(EndIndex - StartIndex + 1));
		}

		/// <summary>The UTF-16LE text in the bytes of Source from StartIndex to EndIndex inclusive (an odd last byte is dropped).</summary>
		public static string WideStringOfEx(byte[] Source, int StartIndex, long EndIndex)
		{
			int count = (int)(EndIndex - StartIndex + 1);
			if (Source == null || count < 2)
				return "";
			return System.Text.Encoding.Unicode.GetString(Source, StartIndex, count & ~1);
		}

		/// <summary>Copies Count bytes of Source from Index into Dest (a new array, or Source itself when it is all of it).</summary>
		public static void CopyOrCloneArray(byte[] Source, int Index, int Count, ref byte[] Dest)
		{
			Dest = SBCopy(Source, Index, Count);
		}

		public static byte[] SBConcatAnsiStrings(byte[] S1, byte[] S2)
		{
			int l1 = S1 == null ? 0 : S1.Length, l2 = S2 == null ? 0 : S2.Length;
			byte[] r = new byte[l1 + l2];
			if (l1 > 0) Buffer.BlockCopy(S1, 0, r, 0, l1);
			if (l2 > 0) Buffer.BlockCopy(S2, 0, r, l1, l2);
			return r;
		}

		public static byte[] SBConcatAnsiStrings(byte[] S1, byte S2)
		{
			return SBConcatAnsiStrings(S1, new byte[] { S2 });
		}

		public static byte[] SBConcatAnsiStrings(byte[][] Parts)
		{
			byte[] r = new byte[0];
			if (Parts != null)
				foreach (byte[] p in Parts) r = SBConcatAnsiStrings(r, p);
			return r;
		}

		/// <summary>ASCII upper-case copy of a byte string.</summary>
		public static byte[] SBUppercase(byte[] Value)
		{
			if (Value == null) return new byte[0];
			byte[] r = (byte[])Value.Clone();
			for (int i = 0; i < r.Length; i++)
				if (r[i] >= (byte)'a' && r[i] <= (byte)'z') r[i] = (byte)(r[i] - 32);
			return r;
		}

		static int IndexOfBytes(byte[] Sub, int SubStart, int SubLen, byte[] Where, int From, int To)
		{
			if (Sub == null || Where == null || SubLen <= 0) return -1;
			if (From < 0) From = 0;
			if (To < 0 || To > Where.Length) To = Where.Length;
			for (int i = From; i + SubLen <= To; i++)
			{
				int j = 0;
				while (j < SubLen && Where[i + j] == Sub[SubStart + j]) j++;
				if (j == SubLen) return i;
			}
			return -1;
		}

		public static int SBPos(byte[] SubStr, byte[] Str, int StartIndex)
		{
			return IndexOfBytes(SubStr, 0, SubStr == null ? 0 : SubStr.Length, Str, StartIndex, -1);
		}

		public static int SBPos(TByteArrayConst SubStr, byte[] Str, int StartIndex)
		{
			return SBPos(SubStr.Data, Str, StartIndex);
		}

		public static int SBPos(byte SubStr, byte[] Str)
		{
			return SBPos(new byte[] { SubStr }, Str, 0);
		}

		public static int SBPos(byte[] SubStr, byte[] Str)
		{
			return SBPos(SubStr, Str, 0);
		}

		public static int SBPos(char SubStr, string Str)
		{
			return (Str ?? "").IndexOf(SubStr);
		}

		public static int SBPos(string SubStr, string Str)
		{
			return string.IsNullOrEmpty(SubStr) ? -1 : (Str ?? "").IndexOf(SubStr, StringComparison.Ordinal);
		}

		/// <summary>Searches SubStr (Between from SubStart, SubLen bytes) in Str from StartIndex to EndIndex (-1: the end).</summary>
		public static int PosExSafe(byte[] SubStr, byte[] Str, int StartIndex, int EndIndex)
		{
			return IndexOfBytes(SubStr, 0, SubStr == null ? 0 : SubStr.Length, Str, StartIndex, EndIndex < 0 ? -1 : EndIndex + 1);
		}

		public static int PosLast(byte[] SubStr, byte[] Str)
		{
			int last = -1, p = -1;
			while ((p = SBPos(SubStr, Str, p + 1)) >= 0) last = p;
			return last;
		}

		public static int PosLast(TByteArrayConst SubStr, byte[] Str)
		{
			return PosLast(SubStr.Data, Str);
		}

		/// <summary>Position of the first SubLen bytes of SubStr within the first StrLen bytes of Str, or -1.</summary>
		public static int MemPos(byte[] SubStr, int SubLen, byte[] Str, int StrLen)
		{
			return IndexOfBytes(SubStr, 0, SubLen, Str, 0, StrLen);
		}

		public static int MemPos(TByteArrayConst SubStr, int SubLen, byte[] Str, int StrLen)
		{
			return MemPos(SubStr.Data, SubLen, Str, StrLen);
		}

		public static int MemPos(byte[] SubStr, int SubStart, int SubLen, byte[] Str, int StrStart, int StrLen)
		{
			int r = IndexOfBytes(SubStr, SubStart, SubLen, Str, StrStart, StrStart + StrLen);
			return r;
		}

		public static int MemPos(TByteArrayConst SubStr, int SubStart, int SubLen, byte[] Str, int StrStart, int StrLen)
		{
			return MemPos(SubStr.Data, SubStart, SubLen, Str, StrStart, StrLen);
		}
		#endregion

		#region OIDs
		/// <summary>Dotted text of a DER-encoded OBJECT IDENTIFIER body (X.690 8.19).</summary>
		public static string OIDToStr(byte[] OID)
		{
			if (OID == null || OID.Length == 0) return "";
			StringBuilder sb = new StringBuilder();
			System.Numerics.BigInteger v = 0;
			bool first = true;
			for (int i = 0; i < OID.Length; i++)
			{
				v = (v << 7) | (OID[i] & 0x7F);
				if ((OID[i] & 0x80) != 0) continue;
				if (first)
				{
					if (v < 40) sb.Append("0.").Append(v.ToString());
					else if (v < 80) sb.Append("1.").Append((v - 40).ToString());
					else sb.Append("2.").Append((v - 80).ToString());
					first = false;
				}
				else
					sb.Append('.').Append(v.ToString());
				v = 0;
			}
			return sb.ToString();
		}

		/// <summary>DER body of the OID given in dotted text; an empty array when the text is no OID.</summary>
		public static byte[] StrToOID(string Str)
		{
			string[] parts = (Str ?? "").Trim().Split('.');
			if (parts.Length < 2) return new byte[0];
			System.Numerics.BigInteger[] arcs = new System.Numerics.BigInteger[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!System.Numerics.BigInteger.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out arcs[i]))
					return new byte[0];
			}
			if (arcs[0] > 2 || (arcs[0] < 2 && arcs[1] >= 40)) return new byte[0];
			System.Collections.Generic.List<byte> r = new System.Collections.Generic.List<byte>();
			for (int i = 1; i < arcs.Length; i++)
			{
				System.Numerics.BigInteger v = (i == 1) ? arcs[0] * 40 + arcs[1] : arcs[i];
				System.Collections.Generic.List<byte> tmp = new System.Collections.Generic.List<byte>();
				tmp.Add((byte)(int)(v & 0x7F));
				v >>= 7;
				while (v > 0)
				{
					tmp.Add((byte)((int)(v & 0x7F) | 0x80));
					v >>= 7;
				}
				tmp.Reverse();
				r.AddRange(tmp);
			}
			return r.ToArray();
		}
		#endregion

		#region URLs and dates
		/// <summary>
		/// Splits URL into protocol://user:password@host:port/path?parameters#anchor. With SingleNameIsPage a URL with
		/// no "//" part is taken as a path, otherwise as a host. A missing port is the protocol's default (0 if unknown).
		/// </summary>
		public static void ParseURL(string URL, bool SingleNameIsPage, ref string Protocol, ref string Username, ref string Password, ref string Host, ref ushort Port, ref string Path, ref string Anchor, ref string Parameters)
		{
			ParseURL(URL, SingleNameIsPage, ref Protocol, ref Username, ref Password, ref Host, ref Port, ref Path, ref Anchor, ref Parameters, "");
		}

		public static void ParseURL(string URL, bool SingleNameIsPage, ref string Protocol, ref string Username, ref string Password, ref string Host, ref ushort Port, ref string Path, ref string Anchor, ref string Parameters, string DefaultProtocol)
		{
			string s = (URL ?? "").Trim();
			Protocol = ""; Username = ""; Password = ""; Host = ""; Port = 0; Path = ""; Anchor = ""; Parameters = "";
			int i = s.IndexOf("://", StringComparison.Ordinal);
			bool hasAuthority = true;
			if (i >= 0)
			{
				Protocol = s.Substring(0, i);
				s = s.Substring(i + 3);
			}
			else if (s.StartsWith("//"))
				s = s.Substring(2);
			else
			{
				Protocol = DefaultProtocol ?? "";
				if (SingleNameIsPage && s.IndexOf('/') != 0 && s.IndexOf('.') < 0 && s.IndexOf(':') < 0)
					hasAuthority = false;
			}
			i = s.IndexOf('#');
			if (i >= 0) { Anchor = s.Substring(i + 1); s = s.Substring(0, i); }
			i = s.IndexOf('?');
			if (i >= 0) { Parameters = s.Substring(i + 1); s = s.Substring(0, i); }
			string authority = s;
			if (hasAuthority)
			{
				i = s.IndexOf('/');
				if (i >= 0) { authority = s.Substring(0, i); Path = s.Substring(i); }
				else Path = "";
			}
			else
			{
				authority = "";
				Path = s;
			}
			i = authority.LastIndexOf('@');
			if (i >= 0)
			{
				string cred = authority.Substring(0, i);
				authority = authority.Substring(i + 1);
				int j = cred.IndexOf(':');
				if (j >= 0) { Username = cred.Substring(0, j); Password = cred.Substring(j + 1); }
				else Username = cred;
			}
			if (authority.StartsWith("["))
			{
				int e = authority.IndexOf(']');
				if (e > 0)
				{
					Host = authority.Substring(1, e - 1);
					string rest = authority.Substring(e + 1);
					if (rest.StartsWith(":")) { ushort p; if (ushort.TryParse(rest.Substring(1), out p)) Port = p; }
				}
				else Host = authority;
			}
			else
			{
				i = authority.LastIndexOf(':');
				if (i >= 0)
				{
					Host = authority.Substring(0, i);
					ushort p;
					if (ushort.TryParse(authority.Substring(i + 1), out p)) Port = p;
				}
				else Host = authority;
			}
			if (Port == 0) Port = DefaultPort(Protocol);
		}

		static ushort DefaultPort(string Protocol)
		{
			switch ((Protocol ?? "").ToLowerInvariant())
			{
				case "http": case "ws": return 80;
				case "https": case "wss": return 443;
				case "ftp": return 21;
				case "ftps": return 990;
				case "sftp": case "ssh": return 22;
				case "ldap": return 389;
				case "ldaps": return 636;
				case "smtp": return 25;
				case "smtps": return 465;
				case "pop3": return 110;
				case "pop3s": return 995;
				case "imap": return 143;
				case "imaps": return 993;
				default: return 0;
			}
		}

		/// <summary>Builds protocol://user:password@host:port/path?parameters#anchor from its parts; the port is left out when 0 or the protocol's default.</summary>
		public static string ComposeURL(string Protocol, string Username, string Password, string Host, ushort Port, string Path, string Anchor, string Parameters)
		{
			StringBuilder sb = new StringBuilder();
			if (!string.IsNullOrEmpty(Protocol)) sb.Append(Protocol).Append("://");
			if (!string.IsNullOrEmpty(Username))
			{
				sb.Append(Username);
				if (!string.IsNullOrEmpty(Password)) sb.Append(':').Append(Password);
				sb.Append('@');
			}
			sb.Append(Host ?? "");
			if (Port != 0 && Port != DefaultPort(Protocol)) sb.Append(':').Append(Port);
			if (!string.IsNullOrEmpty(Path))
			{
				if (!Path.StartsWith("/")) sb.Append('/');
				sb.Append(Path);
			}
			if (!string.IsNullOrEmpty(Parameters)) sb.Append('?').Append(Parameters);
			if (!string.IsNullOrEmpty(Anchor)) sb.Append('#').Append(Anchor);
			return sb.ToString();
		}

		public static void DecodeDateTime(DateTime Value, out ushort Year, out ushort Month, out ushort Day, out ushort Hour, out ushort Minute, out ushort Second, out ushort MSec)
		{
			Year = (ushort)Value.Year; Month = (ushort)Value.Month; Day = (ushort)Value.Day;
			Hour = (ushort)Value.Hour; Minute = (ushort)Value.Minute; Second = (ushort)Value.Second; MSec = (ushort)Value.Millisecond;
		}

		/// <summary>
		/// True when DomainName is matched by the certificate name CertName: equal ignoring case, or CertName is a
		/// "*." wildcard covering exactly one label of DomainName; a wildcard over a name in AllowedNestedSubdomainRoots
		/// also covers deeper subdomains.
		/// </summary>
		public static bool DomainNameMatchesCertSN(string DomainName, string CertName, TElStringList AllowedNestedSubdomainRoots)
		{
			string d = (DomainName ?? "").Trim().TrimEnd('.').ToLowerInvariant();
			string c = (CertName ?? "").Trim().TrimEnd('.').ToLowerInvariant();
			if (d.Length == 0 || c.Length == 0) return false;
			if (d == c) return true;
			if (!c.StartsWith("*.")) return false;
			string root = c.Substring(2);
			if (!d.EndsWith("." + root)) return false;
			string prefix = d.Substring(0, d.Length - root.Length - 1);
			if (prefix.IndexOf('.') < 0) return prefix.Length > 0;
			if (AllowedNestedSubdomainRoots != null)
				for (int i = 0; i < AllowedNestedSubdomainRoots.Count; i++)
					if (StringEquals(AllowedNestedSubdomainRoots[i], root, true)) return true;
			return false;
		}
		#endregion

		#region paths
		public static char GetPathSeparator()
		{
			return System.IO.Path.DirectorySeparatorChar;
		}

		static bool IsSlash(char c)
		{
			return c == '/' || c == '\\';
		}

		/// <summary>Joins two path parts with the platform separator, with exactly one separator between them.</summary>
		public static string PathConcatenate(string Path1, string Path2)
		{
			return ConcatWith(Path1, Path2, GetPathSeparator());
		}

		static string ConcatWith(string Path1, string Path2, char Sep)
		{
			Path1 = Path1 ?? ""; Path2 = Path2 ?? "";
			if (Path1.Length == 0) return Path2;
			if (Path2.Length == 0) return Path1;
			return Path1.TrimEnd('/', '\\') + Sep + Path2.TrimStart('/', '\\');
		}

		public static string PathNormalizeSlashes(string Path)
		{
			return (Path ?? "").Replace('\\', '/').Replace('/', GetPathSeparator());
		}

		public static string PathEnforceForwardSlashes(string Path)
		{
			return (Path ?? "").Replace('\\', '/');
		}

		public static string PathReverseSlashes(string Path)
		{
			return (Path ?? "").Replace('/', '\\');
		}

		public static string PathTrim(string Path)
		{
			return (Path ?? "").Trim().TrimEnd('/', '\\');
		}

		public static bool PathIsDirectory(string Path)
		{
			return !string.IsNullOrEmpty(Path) && IsSlash(Path[Path.Length - 1]);
		}

		public static string PathLastComponent(string Path)
		{
			string p = (Path ?? "").TrimEnd('/', '\\');
			int i = p.LastIndexOfAny(new char[] { '/', '\\' });
			return i >= 0 ? p.Substring(i + 1) : p;
		}

		public static string PathCutLastComponent(string Path)
		{
			string p = (Path ?? "").TrimEnd('/', '\\');
			int i = p.LastIndexOfAny(new char[] { '/', '\\' });
			return i >= 0 ? p.Substring(0, i) : "";
		}

		public static string PathFirstComponent(string Path)
		{
			string p = (Path ?? "").TrimStart('/', '\\');
			int i = p.IndexOfAny(new char[] { '/', '\\' });
			return i >= 0 ? p.Substring(0, i) : p;
		}

		public static string PathCutFirstComponent(string Path)
		{
			string p = (Path ?? "").TrimStart('/', '\\');
			int i = p.IndexOfAny(new char[] { '/', '\\' });
			return i >= 0 ? p.Substring(i + 1) : "";
		}

		public static int CountFoldersInPath(string Path)
		{
			int n = 0;
			foreach (string part in (Path ?? "").Split('/', '\\'))
				if (part.Length > 0) n++;
			return n;
		}

		public static string SBExtractFileName(string FileName)
		{
			string f = FileName ?? "";
			int i = f.LastIndexOfAny(new char[] { '/', '\\', ':' });
			return i >= 0 ? f.Substring(i + 1) : f;
		}

		public static string SBExtractFilePath(string FileName)
		{
			string f = FileName ?? "";
			int i = f.LastIndexOfAny(new char[] { '/', '\\', ':' });
			return i >= 0 ? f.Substring(0, i + 1) : "";
		}

		public static string SBExtractFileExt(string FileName)
		{
			return SBExtractFileExt(FileName, true);
		}

		/// <summary>Extension of the file name, with its dot when IncludeDot.</summary>
		public static string SBExtractFileExt(string FileName, bool IncludeDot)
		{
			string f = SBExtractFileName(FileName);
			int i = f.LastIndexOf('.');
			if (i < 0) return "";
			return IncludeDot ? f.Substring(i) : f.Substring(i + 1);
		}

		/// <summary>File name with its extension replaced by NewExt (given without the dot).</summary>
		public static string ReplaceExt(string FileName, string NewExt)
		{
			string f = FileName ?? "";
			string name = SBExtractFileName(f);
			int i = name.LastIndexOf('.');
			string baseName = i >= 0 ? f.Substring(0, f.Length - name.Length + i) : f;
			NewExt = NewExt ?? "";
			return NewExt.Length == 0 ? baseName : baseName + (NewExt.StartsWith(".") ? NewExt : "." + NewExt);
		}

		public static bool IsFileMask(string Path)
		{
			return (Path ?? "").IndexOfAny(new char[] { '*', '?' }) >= 0;
		}

		public static string ExtractPathFromMask(string Mask)
		{
			return IsFileMask(PathLastComponent(Mask)) ? PathCutLastComponent(Mask) : (Mask ?? "");
		}

		/// <summary>Wildcard match: '*' any run of characters, '?' one character.</summary>
		public static bool FilenameMatchesMask(string Name, string Mask, bool CaseSensitive)
		{
			return WildMatch(Name ?? "", 0, Mask ?? "", 0, CaseSensitive);
		}

		static bool WildMatch(string s, int si, string m, int mi, bool cs)
		{
			while (mi < m.Length)
			{
				char mc = m[mi];
				if (mc == '*')
				{
					while (mi < m.Length && m[mi] == '*') mi++;
					if (mi == m.Length) return true;
					for (int k = si; k <= s.Length; k++)
						if (WildMatch(s, k, m, mi, cs)) return true;
					return false;
				}
				if (si >= s.Length) return false;
				if (mc != '?')
				{
					char a = s[si], b = mc;
					if (!cs) { a = char.ToLowerInvariant(a); b = char.ToLowerInvariant(b); }
					if (a != b) return false;
				}
				si++; mi++;
			}
			return si == s.Length;
		}

		public static bool PathMatchesMask(string Path, string Mask, bool CaseSensitive)
		{
			return FilenameMatchesMask(PathEnforceForwardSlashes(Path), PathEnforceForwardSlashes(Mask), CaseSensitive);
		}

		// Zip-style paths: forward slashes, no leading slash.
		public static string ZipPathNormalizeSlashes(string Path)
		{
			return PathEnforceForwardSlashes(Path);
		}

		public static string ZipPathReverseSlashes(string Path)
		{
			return PathEnforceForwardSlashes(Path);
		}

		public static string ZipPathConcatenate(string Path1, string Path2)
		{
			return ConcatWith(Path1, Path2, '/');
		}

		public static string ZipPathLastComponent(string Path)
		{
			return PathLastComponent(Path);
		}

		public static string ZipPathCutLastComponent(string Path)
		{
			return PathCutLastComponent(PathEnforceForwardSlashes(Path));
		}

		public static string ZipPathFirstComponent(string Path)
		{
			return PathFirstComponent(PathEnforceForwardSlashes(Path));
		}

		public static string ZipPathTrim(string Path)
		{
			return PathEnforceForwardSlashes(Path).Trim().TrimEnd('/');
		}

		public static string ZipTrimLeadingSlash(string Path)
		{
			return PathEnforceForwardSlashes(Path).TrimStart('/');
		}

		public static bool ZipPathMatchesMask(string Path, string Mask, bool CaseSensitive)
		{
			return PathMatchesMask(Path, Mask, CaseSensitive);
		}
		#endregion
	}
}

namespace SBStrUtils
{
	/// <summary>Index of the first character of a string (zero-based strings).</summary>
	public static class Const
	{
		public const int FirstIndex = 0;
	}

	/// <summary>String helpers grouped under this name by their callers (zero-based positions, -1 when not found).</summary>
	public static class Str
	{
		public static string Copy(string S, int Index)
		{
			return __Global.StringSubstring(S, Index);
		}

		public static string Copy(string S, int Index, int Count)
		{
			return __Global.StringSubstring(S, Index, Count);
		}

		public static int Pos(string S, string Sub)
		{
			return __Global.StringIndexOf(S, Sub);
		}

		public static string IntToStr(long Value)
		{
			return __Global.IntToStr(Value);
		}

		/// <summary>ISO 8601 text of the time, to the second.</summary>
		public static string DateTimeToStr(DateTime Value)
		{
			return Value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}

	public static class Unicode
	{
		public static string Trim(string S)
		{
			return __Global.StringTrim(S);
		}

		public static bool IsEmpty(string S)
		{
			return __Global.StringIsEmpty(S);
		}

		public static int StringToIntDef(string S, int Default)
		{
			return __Global.StrToIntDef(S, Default);
		}
	}
}
