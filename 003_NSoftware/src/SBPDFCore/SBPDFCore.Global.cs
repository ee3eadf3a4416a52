using System;
using System.IO;
using System.Text;

namespace SBPDFCore
{
	/// <summary>
	/// Unit functions of the PDF core: byte-buffer helpers of the object classes, the character
	/// classes of the PDF lexer (ISO 32000-1, 7.2), name escaping, dictionary and array entry
	/// helpers, text strings (7.9.2) and dates (7.9.4), new and compressed streams.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Bit 1: white space (NUL, HT, LF, FF, CR, SP); bit 2: delimiter ( ) &lt; &gt; [ ] { } / %.
		/// </summary>
		public static readonly byte[] PDFCharProps = MakeCharProps();

		static byte[] MakeCharProps()
		{
			byte[] r = new byte[256];
			foreach (byte b in new byte[] { 0, 9, 10, 12, 13, 32 })
				r[b] = 1;
			foreach (char c in "()<>[]{}/%")
				r[c] = 2;
			return r;
		}

		public static bool cndSps(byte c)
		{
			return (PDFCharProps[c] & 1) != 0;
		}

		public static bool isdigit(byte c)
		{
			return c >= 48 && c <= 57;
		}

		public static bool IsDelimiter(byte c)
		{
			return (PDFCharProps[c] & 2) != 0;
		}

		public static int HexValue(byte c)
		{
			if (c >= 48 && c <= 57) return c - 48;
			if (c >= 65 && c <= 70) return c - 55;
			if (c >= 97 && c <= 102) return c - 87;
			return -1;
		}

		/// <summary>
		/// Three octal digits of b, as a literal string escape writes them (after its backslash).
		/// </summary>
		public static byte[] tooct(byte b)
		{
			return new byte[] { (byte)(48 + (b >> 6)), (byte)(48 + ((b >> 3) & 7)), (byte)(48 + (b & 7)) };
		}

		/// <summary>
		/// A name's characters as written after its slash (7.3.5): bytes outside 33..126, '#'
		/// and delimiters as #xx.
		/// </summary>
		public static string FormatName(string Name)
		{
			StringBuilder sb = new StringBuilder();
			byte[] b = SBUtils.__Global.BytesOfString(Name);
			for (int i = 0; i < (b == null ? 0 : b.Length); i++)
			{
				byte c = b[i];
				if (c < 33 || c > 126 || c == 35 || PDFCharProps[c] != 0)
					sb.Append('#').Append(SBConstants.__Global.HexChars[c >> 4]).Append(SBConstants.__Global.HexChars[c & 15]);
				else
					sb.Append((char)c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rounds half away from zero (2.5 gives 3, -2.5 gives -3).
		/// </summary>
		public static long CorrectRound(double Value)
		{
			return (long)Math.Round(Value, MidpointRounding.AwayFromZero);
		}

		public static void WriteArr(Stream s, byte[] a)
		{
			if (a != null && a.Length > 0)
				s.Write(a, 0, a.Length);
		}

		/// <summary>
		/// Reads until a is full or the stream ends; returns the count read.
		/// </summary>
		public static long ReadArr(Stream s, byte[] a)
		{
			int total = 0;
			int n = a == null ? 0 : a.Length;
			while (total < n)
			{
				int r = s.Read(a, total, n - total);
				if (r <= 0)
					break;
				total += r;
			}
			return total;
		}

		public static void AddB(ref byte[] Buf, ref int Len, byte b)
		{
			if (Buf == null)
				Buf = new byte[16];
			if (Len >= Buf.Length)
				Array.Resize(ref Buf, Math.Max(16, Buf.Length * 2));
			Buf[Len++] = b;
		}

		public static void AddB(ref byte[] Buf, ref int Len, byte[] b)
		{
			int n = b == null ? 0 : b.Length;
			if (n == 0)
				return;
			if (Buf == null)
				Buf = new byte[Math.Max(16, n)];
			if (Len + n > Buf.Length)
				Array.Resize(ref Buf, Math.Max(Len + n, Buf.Length * 2));
			Buffer.BlockCopy(b, 0, Buf, Len, n);
			Len += n;
		}

		/// <summary>
		/// The first Len bytes of Buf, as a new array.
		/// </summary>
		public static byte[] NormB(ref byte[] Buf, int Len)
		{
			byte[] r = new byte[Len];
			if (Len > 0)
				Buffer.BlockCopy(Buf, 0, r, 0, Len);
			return r;
		}

		public static void ArrCpy(byte[] Src, int SrcIndex, byte[] Dst, int DstIndex, int Count)
		{
			if (Count > 0)
				Buffer.BlockCopy(Src, SrcIndex, Dst, DstIndex, Count);
		}

		public static bool ArrCmp(byte[] A, byte[] B)
		{
			int la = A == null ? 0 : A.Length, lb = B == null ? 0 : B.Length;
			if (la != lb)
				return false;
			for (int i = 0; i < la; i++)
				if (A[i] != B[i])
					return false;
			return true;
		}

		static TElPDFObject Resolve(TElPDFObject o)
		{
			if ((o is TElPDFRef) && ((o as TElPDFRef).Obj != null))
				return (o as TElPDFRef).Obj.Obj;
			return o;
		}

		static void Missing(string Name)
		{
			throw new EElPDFError(720899, "Required entry {0} not found", Name);
		}

		/// <summary>
		/// The value of entry Name (an indirect reference followed); Default when it is missing
		/// or of another type, an error then when Required.
		/// </summary>
		public static int GetIntObjectFromDictionary(TElPDFDictionary Dict, string Name, int Default, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if ((o is TElPDFReal) && !o.ftypeerr)
				return (int)(o as TElPDFReal).IntValue;
			if (Required)
				Missing(Name);
			return Default;
		}

		public static double GetRealObjectFromDictionary(TElPDFDictionary Dict, string Name, double Default, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if ((o is TElPDFReal) && !o.ftypeerr)
				return (o as TElPDFReal).RealValue;
			if (Required)
				Missing(Name);
			return Default;
		}

		public static bool GetBooleanObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Default, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if (o is TElPDFBoolean)
				return (o as TElPDFBoolean).Bool;
			if (Required)
				Missing(Name);
			return Default;
		}

		public static string GetNameObjectFromDictionary(TElPDFDictionary Dict, string Name, string Default, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if (o is TElPDFName)
			{
				string r = (o as TElPDFName).Name;
				if (!o.ftypeerr)
					return r;
			}
			if (Required)
				Missing(Name);
			return Default;
		}

		/// <summary>
		/// The bytes of string entry Name; empty when missing (an error when Required).
		/// </summary>
		public static byte[] GetStringObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if (o is TElPDFString)
				return (o as TElPDFString).BinaryValue;
			if (Required)
				Missing(Name);
			return SBUtils.__Global.EmptyArray();
		}

		public static TElPDFArray GetArrayObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if (o is TElPDFArray)
				return o as TElPDFArray;
			if (Required)
				Missing(Name);
			return null;
		}

		public static TElPDFDictionary GetDictionaryObjectFromDictionary(TElPDFDictionary Dict, string Name, bool Required = false)
		{
			TElPDFObject o = Dict == null ? null : Resolve(Dict.GetItemByName(Name));
			if (o is TElPDFDictionary)
				return o as TElPDFDictionary;
			if (Required)
				Missing(Name);
			return null;
		}

		public static TElPDFName AddNameObjectToDictionary(TElPDFDictionary Dict, string Name, string Value, bool RemoveExisting = false)
		{
			if (RemoveExisting)
				Dict.RemoveItemByName(Name);
			TElPDFName o = new TElPDFName(Dict.FFile);
			o.Name = Value;
			Dict.SetItemByName(Name, o);
			return o;
		}

		public static TElPDFReal AddIntObjectToDictionary(TElPDFDictionary Dict, string Name, long Value, bool RemoveExisting = false)
		{
			if (RemoveExisting)
				Dict.RemoveItemByName(Name);
			TElPDFReal o = new TElPDFReal(Dict.FFile);
			o.IntValue = Value;
			Dict.SetItemByName(Name, o);
			return o;
		}

		public static TElPDFReal AddRealObjectToDictionary(TElPDFDictionary Dict, string Name, double Value)
		{
			TElPDFReal o = new TElPDFReal(Dict.FFile);
			o.RealValue = Value;
			Dict.SetItemByName(Name, o);
			return o;
		}

		public static TElPDFBoolean AddBooleanObjectToDictionary(TElPDFDictionary Dict, string Name, bool Value)
		{
			TElPDFBoolean o = new TElPDFBoolean(Dict.FFile);
			o.Bool = Value;
			Dict.SetItemByName(Name, o);
			return o;
		}

		/// <summary>
		/// Sets string entry Name. With RemoveExisting an entry of that key is taken out first,
		/// so the new one stands last; otherwise it takes the old entry's place.
		/// </summary>
		public static TElPDFString AddStringObjectToDictionary(TElPDFDictionary Dict, string Name, byte[] Value, TPDFStringEncoding Encoding, bool RemoveExisting = false)
		{
			TElPDFString o = new TElPDFString(Dict.FFile);
			o.Encoding = Encoding;
			o.BinaryValue = Value;
			if (RemoveExisting)
				Dict.RemoveItemByName(Name);
			Dict.SetItemByName(Name, o);
			return o;
		}

		public static TElPDFRef AddReferenceToDictionary(TElPDFDictionary Dict, string Name, TElPDFRef Value, bool RemoveExisting = false)
		{
			if (RemoveExisting)
				Dict.RemoveItemByName(Name);
			Dict.SetItemByName(Name, Value);
			return Value;
		}

		static TElPDFArray AddRect(TElPDFDictionary Dict, string Name, double[] v, bool Int)
		{
			TElPDFArray a = new TElPDFArray(Dict.FFile);
			for (int i = 0; i < v.Length; i++)
			{
				TElPDFReal r = new TElPDFReal(Dict.FFile);
				if (Int)
					r.IntValue = (long)v[i];
				else
					r.RealValue = v[i];
				a.Add(r);
			}
			Dict.SetItemByName(Name, a);
			return a;
		}

		public static TElPDFArray AddRectangleObjectToDictionary(TElPDFDictionary Dict, string Name, int X1, int Y1, int X2, int Y2)
		{
			return AddRect(Dict, Name, new double[] { X1, Y1, X2, Y2 }, true);
		}

		public static TElPDFArray AddRealRectangleObjectToDictionary(TElPDFDictionary Dict, string Name, double X1, double Y1, double X2, double Y2)
		{
			return AddRect(Dict, Name, new double[] { X1, Y1, X2, Y2 }, false);
		}

		public static TElPDFReal AddIntObjectToArray(TElPDFArray Arr, long Value)
		{
			TElPDFReal o = new TElPDFReal(Arr.FFile);
			o.IntValue = Value;
			Arr.Add(o);
			return o;
		}

		public static TElPDFReal AddRealObjectToArray(TElPDFArray Arr, double Value)
		{
			TElPDFReal o = new TElPDFReal(Arr.FFile);
			o.RealValue = Value;
			Arr.Add(o);
			return o;
		}

		public static TElPDFName AddNameObjectToArray(TElPDFArray Arr, string Value)
		{
			TElPDFName o = new TElPDFName(Arr.FFile);
			o.Name = Value;
			Arr.Add(o);
			return o;
		}

		public static TElPDFString AddStringObjectToArray(TElPDFArray Arr, byte[] Value, TPDFStringEncoding Encoding)
		{
			TElPDFString o = new TElPDFString(Arr.FFile);
			o.Encoding = Encoding;
			o.BinaryValue = Value;
			Arr.Add(o);
			return o;
		}

		/// <summary>
		/// PDFDocEncoding (Annex D) where it differs from ISO Latin-1: 0x18..0x1F and
		/// 0x80..0xA0 (0x9F has no character).
		/// </summary>
		static readonly char[] DocEnc18 = { '\u02D8', '\u02C7', '\u02C6', '\u02D9', '\u02DD', '\u02DB', '\u02DA', '\u02DC' };
		static readonly char[] DocEnc80 = {
			'\u2022', '\u2020', '\u2021', '\u2026', '\u2014', '\u2013', '\u0192', '\u2044',
			'\u2039', '\u203A', '\u2212', '\u2030', '\u201E', '\u201C', '\u201D', '\u2018',
			'\u2019', '\u201A', '\u2122', '\uFB01', '\uFB02', '\u0141', '\u0152', '\u0160',
			'\u0178', '\u017D', '\u0131', '\u0142', '\u0153', '\u0161', '\u017E', '\uFFFD',
			'\u20AC' };

		static char DocEncChar(byte b)
		{
			if (b >= 0x18 && b <= 0x1F)
				return DocEnc18[b - 0x18];
			if (b >= 0x80 && b <= 0xA0)
				return DocEnc80[b - 0x80];
			return (char)b;
		}

		static int DocEncByte(char c)
		{
			for (int b = 0; b < 256; b++)
				if (DocEncChar((byte)b) == c && c != '\uFFFD')
					return b;
			return -1;
		}

		/// <summary>
		/// A text string (7.9.2.2): PDFDocEncoding when every character has a code there,
		/// otherwise UTF-16BE after the byte order mark FE FF.
		/// </summary>
		public static byte[] EncodeTextString(string S)
		{
			if (S == null)
				return SBUtils.__Global.EmptyArray();
			byte[] r = new byte[S.Length];
			for (int i = 0; i < S.Length; i++)
			{
				int b = (S[i] < 0x18 || (S[i] >= 0x20 && S[i] < 0x7F) || (S[i] >= 0xA1 && S[i] <= 0xFF)) ? S[i] : DocEncByte(S[i]);
				if (b < 0)
				{
					byte[] u = Encoding.BigEndianUnicode.GetBytes(S);
					byte[] res = new byte[u.Length + 2];
					res[0] = 0xFE;
					res[1] = 0xFF;
					Buffer.BlockCopy(u, 0, res, 2, u.Length);
					return res;
				}
				r[i] = (byte)b;
			}
			return r;
		}

		/// <summary>
		/// Reads a text string: UTF-16BE after FE FF, UTF-8 after EF BB BF, PDFDocEncoding
		/// otherwise.
		/// </summary>
		public static string DecodeTextString(byte[] S)
		{
			int n = S == null ? 0 : S.Length;
			if (n >= 2 && S[0] == 0xFE && S[1] == 0xFF)
				return Encoding.BigEndianUnicode.GetString(S, 2, (n - 2) & ~1);
			if (n >= 3 && S[0] == 0xEF && S[1] == 0xBB && S[2] == 0xBF)
				return Encoding.UTF8.GetString(S, 3, n - 3);
			StringBuilder sb = new StringBuilder(n);
			for (int i = 0; i < n; i++)
				sb.Append(DocEncChar(S[i]));
			return sb.ToString();
		}

		/// <summary>
		/// "D:YYYYMMDDHHmmSS" and the zone (7.9.4) of a UTC time: "Z" when ZuluSuffix, else
		/// "+00'00'".
		/// </summary>
		public static string EncodePDFDate(DateTime Value, bool ZuluSuffix)
		{
			string s = "D:" + Value.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
			return s + (ZuluSuffix ? "Z" : "+00'00'");
		}

		/// <summary>
		/// Reads a PDF date (the "D:" prefix, all fields after the year and the zone are
		/// optional) and returns it in UTC; an empty or unreadable value gives the empty date.
		/// </summary>
		public static DateTime DecodePDFDate(string Value)
		{
			if (Value == null)
				return SBUtils.__Global.EmptyDateTime();
			string s = Value.Trim();
			if (s.StartsWith("D:"))
				s = s.Substring(2);
			int p = 0;
			int[] f = { 0, 1, 1, 0, 0, 0 };
			int[] w = { 4, 2, 2, 2, 2, 2 };
			for (int i = 0; i < 6; i++)
			{
				if (p + w[i] > s.Length || !IsDigits(s, p, w[i]))
				{
					if (i == 0)
						return SBUtils.__Global.EmptyDateTime();
					break;
				}
				f[i] = int.Parse(s.Substring(p, w[i]), System.Globalization.CultureInfo.InvariantCulture);
				p += w[i];
			}
			DateTime dt;
			try
			{
				dt = new DateTime(f[0], Math.Max(1, f[1]), Math.Max(1, f[2]), f[3], f[4], f[5], DateTimeKind.Utc);
			}
			catch (ArgumentOutOfRangeException)
			{
				return SBUtils.__Global.EmptyDateTime();
			}
			if (p < s.Length && (s[p] == '+' || s[p] == '-'))
			{
				int sign = s[p] == '+' ? 1 : -1;
				int hh = 0, mm = 0;
				p++;
				if (p + 2 <= s.Length && IsDigits(s, p, 2))
				{
					hh = int.Parse(s.Substring(p, 2), System.Globalization.CultureInfo.InvariantCulture);
					p += 2;
				}
				if (p < s.Length && s[p] == '\'')
					p++;
				if (p + 2 <= s.Length && IsDigits(s, p, 2))
					mm = int.Parse(s.Substring(p, 2), System.Globalization.CultureInfo.InvariantCulture);
				dt = dt.AddMinutes(-sign * (hh * 60 + mm));
			}
			return dt;
		}

		static bool IsDigits(string s, int p, int n)
		{
			for (int i = p; i < p + n; i++)
				if (s[i] < '0' || s[i] > '9')
					return false;
			return true;
		}

		/// <summary>
		/// A new stream object with an empty data part and a dictionary holding its Length.
		/// </summary>
		public static TElPDFStream CreateStream(TElPDFFile Owner)
		{
			TElPDFStream s = new TElPDFStream(Owner);
			TElPDFDictionary d = new TElPDFDictionary(Owner);
			d.After = Owner.pdf_eol();
			s.Dict = d;
			s.CR2 = Owner.pdf_eol();
			s.Stream = SBUtils.__Global.EmptyArray();
			return s;
		}

		/// <summary>
		/// Compresses the stream's data with FlateDecode (zlib format, 7.4.4) and names the
		/// filter in its dictionary. A stream that already has a filter is left as it is unless
		/// Force, in which case FlateDecode goes in front of the filters it has.
		/// </summary>
		public static void CompressStream(TElPDFStream Stream, bool Force)
		{
			TElPDFObject filter = Stream.Dict.GetItemByName("Filter");
			if (filter != null && !Force)
				return;
			byte[] data = Stream.Stream;
			MemoryStream ms = new MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Optimal, true))
				z.Write(data, 0, data == null ? 0 : data.Length);
			Stream.Stream = ms.ToArray();
			TElPDFName flate = new TElPDFName(Stream.FFile);
			flate.Name = "FlateDecode";
			if (filter == null)
				Stream.Dict.SetItemByName("Filter", flate);
			else
			{
				TElPDFArray arr = new TElPDFArray(Stream.FFile);
				arr.Add(flate);
				TElPDFObject old = filter;
				if ((old is TElPDFRef) && ((old as TElPDFRef).Obj != null))
					old = (old as TElPDFRef).Obj.Obj;
				if (old is TElPDFArray)
					for (int i = 0; i < (old as TElPDFArray).Count; i++)
						arr.Add((old as TElPDFArray)[i].CreateCopy());
				else
					arr.Add(old.CreateCopy());
				Stream.Dict.SetItemByName("Filter", arr);
			}
			Stream.FDecompressed = SBUtils.__Global.EmptyArray();
		}
	}
}
