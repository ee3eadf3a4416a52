using System;
using System.Collections.Generic;
using System.Text;
using SBTypes;

namespace SBEncoding
{
	/// <summary>Results of the decoding functions.</summary>
	public static class TSBEncodingResult
	{
		public const int erSuccess = 0;
		public const int erInvalidCharacter = 1;
		public const int erWrongDataSize = 2;
		public const int erNotEnoughSpace = 3;
	}

	/// <summary>Base64 (RFC 4648, with the URL-safe alphabet of section 5 where asked) and URL encoding of the unit.</summary>
	public partial class __Global
	{
		const string B64Std = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		const string B64Url = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";

		static byte[] EolBytes(TSBEOLMarker M)
		{
			switch (M)
			{
				case TSBEOLMarker.emCRLF: return new byte[] { 13, 10 };
				case TSBEOLMarker.emCR: return new byte[] { 13 };
				case TSBEOLMarker.emLF: return new byte[] { 10 };
				default: return new byte[0];
			}
		}

		#region streaming base64
		/// <summary>Starts an encoding: lines of LineSize characters (0: one line) ended by EOL; TrailingEol ends the output with EOL too.</summary>
		public static void B64InitializeEncoding(ref TSBBase64Context Ctx, int LineSize, TSBEOLMarker EOL, bool TrailingEol)
		{
			Ctx.Initialize();
			Ctx.TailBytes = 0;
			Ctx.LineWritten = 0;
			Ctx.LineSize = LineSize;
			Ctx.TrailingEol = TrailingEol;
			Ctx.PutFirstEol = false;
			byte[] e = EolBytes(EOL);
			Array.Copy(e, Ctx.EOL, e.Length);
			Ctx.EOLSize = e.Length;
			Ctx.EQUCount = 0;
		}

		/// <summary>The most characters encoding InSize more bytes can give, final padding and line ends included.</summary>
		public static int B64EstimateEncodedSize(TSBBase64Context Ctx, int InSize)
		{
			int chars = ((InSize + Ctx.TailBytes + 2) / 3) * 4;
			int lines = Ctx.LineSize > 0 ? chars / Ctx.LineSize + 1 : 0;
			return chars + lines * Ctx.EOLSize + (Ctx.TrailingEol ? Ctx.EOLSize : 0);
		}

		static void PutChar(ref TSBBase64Context Ctx, List<byte> Out, char C)
		{
			if (Ctx.LineSize > 0 && Ctx.LineWritten == Ctx.LineSize)
			{
				for (int i = 0; i < Ctx.EOLSize; i++) Out.Add(Ctx.EOL[i]);
				Ctx.LineWritten = 0;
			}
			Out.Add((byte)C);
			Ctx.LineWritten++;
		}

		static void EncodeGroup(ref TSBBase64Context Ctx, List<byte> Out, byte[] G, int N)
		{
			string alpha = Ctx.UseUrlAlphabet ? B64Url : B64Std;
			int v = (G[0] << 16) | ((N > 1 ? G[1] : 0) << 8) | (N > 2 ? G[2] : 0);
			PutChar(ref Ctx, Out, alpha[(v >> 18) & 63]);
			PutChar(ref Ctx, Out, alpha[(v >> 12) & 63]);
			if (N > 1) PutChar(ref Ctx, Out, alpha[(v >> 6) & 63]);
			else if (!Ctx.UseUrlAlphabet) PutChar(ref Ctx, Out, '=');
			if (N > 2) PutChar(ref Ctx, Out, alpha[v & 63]);
			else if (!Ctx.UseUrlAlphabet) PutChar(ref Ctx, Out, '=');
		}

		static void Emit(List<byte> Src, ref byte[] Out, int OutStart, ref int OutSize)
		{
			if (Out == null || Out.Length < OutStart + Src.Count) SBUtils.__Global.SetLength(ref Out, OutStart + Src.Count);
			Src.CopyTo(Out, OutStart);
			OutSize = Src.Count;
		}

		/// <summary>Encodes InSize bytes from InStart; OutSize gets the characters written at OutStart.</summary>
		public static void B64Encode(ref TSBBase64Context Ctx, byte[] In, int InStart, int InSize, ref byte[] Out, int OutStart, ref int OutSize)
		{
			Ctx.Initialize();
			List<byte> o = new List<byte>();
			for (int i = 0; i < InSize; i++)
			{
				Ctx.Tail[Ctx.TailBytes++] = In[InStart + i];
				if (Ctx.TailBytes == 3)
				{
					EncodeGroup(ref Ctx, o, Ctx.Tail, 3);
					Ctx.TailBytes = 0;
				}
			}
			Emit(o, ref Out, OutStart, ref OutSize);
		}

		public static void B64FinalizeEncoding(ref TSBBase64Context Ctx, ref byte[] Out, int OutStart, ref int OutSize)
		{
			Ctx.Initialize();
			TSBBase64Context Before = Ctx;
			List<byte> o = new List<byte>();
			if (Ctx.TailBytes > 0) EncodeGroup(ref Ctx, o, Ctx.Tail, Ctx.TailBytes);
			if (Ctx.TrailingEol)
				for (int i = 0; i < Ctx.EOLSize; i++) o.Add(Ctx.EOL[i]);
			// a given buffer with less room than the tail is a size query: the tail stays for the next call
			if (Out != null && OutSize < o.Count)
			{
				Ctx = Before;
				OutSize = o.Count;
				return;
			}
			Ctx.TailBytes = 0;
			Emit(o, ref Out, OutStart, ref OutSize);
		}

		public static void B64InitializeDecoding(ref TSBBase64Context Ctx)
		{
			Ctx.Initialize();
			Ctx.TailBytes = 0;
			Ctx.EQUCount = 0;
		}

		static int DecodeChar(byte C)
		{
			if (C >= 'A' && C <= 'Z') return C - 'A';
			if (C >= 'a' && C <= 'z') return C - 'a' + 26;
			if (C >= '0' && C <= '9') return C - '0' + 52;
			if (C == '+' || C == '-') return 62;
			if (C == '/' || C == '_') return 63;
			return -1;
		}

		/// <summary>Decodes InSize characters (line breaks and spaces skipped); false on a character outside the alphabet or data after padding.</summary>
		public static bool B64Decode(ref TSBBase64Context Ctx, byte[] In, int InStart, int InSize, ref byte[] Out, int OutStart, ref int OutSize)
		{
			Ctx.Initialize();
			List<byte> o = new List<byte>();
			bool ok = true;
			for (int i = 0; i < InSize; i++)
			{
				byte c = In[InStart + i];
				if (c == 13 || c == 10 || c == 32 || c == 9) continue;
				if (c == '=') { Ctx.EQUCount++; continue; }
				int v = DecodeChar(c);
				if (v < 0 || Ctx.EQUCount > 0)
				{
					if (Ctx.LiberalMode) continue;
					ok = false;
					break;
				}
				Ctx.Tail[Ctx.TailBytes++] = (byte)v;
				if (Ctx.TailBytes == 4)
				{
					int w = (Ctx.Tail[0] << 18) | (Ctx.Tail[1] << 12) | (Ctx.Tail[2] << 6) | Ctx.Tail[3];
					o.Add((byte)(w >> 16)); o.Add((byte)(w >> 8)); o.Add((byte)w);
					Ctx.TailBytes = 0;
				}
			}
			Emit(o, ref Out, OutStart, ref OutSize);
			return ok;
		}

		/// <summary>Writes the bytes of the last, unpadded group; false when its size cannot be base64.</summary>
		public static bool B64FinalizeDecoding(ref TSBBase64Context Ctx, ref byte[] Out, int OutStart, ref int OutSize)
		{
			Ctx.Initialize();
			List<byte> o = new List<byte>();
			bool ok = true;
			if (Ctx.TailBytes == 1) ok = false;
			else if (Ctx.TailBytes > 1)
			{
				int w = (Ctx.Tail[0] << 18) | (Ctx.Tail[1] << 12) | (Ctx.TailBytes > 2 ? Ctx.Tail[2] << 6 : 0);
				o.Add((byte)(w >> 16));
				if (Ctx.TailBytes > 2) o.Add((byte)(w >> 8));
			}
			Ctx.TailBytes = 0;
			Emit(o, ref Out, OutStart, ref OutSize);
			return ok;
		}
		#endregion

		#region whole-buffer base64
		/// <summary>
		/// Encodes In into Out (lines of 64 characters with CRLF when WrapLines). When Out is too short, OutSize gets
		/// the size needed and the result is false.
		/// </summary>
		public static bool Base64Encode(byte[] In, ref byte[] Out, ref int OutSize, bool WrapLines)
		{
			string s = Base64EncodeArray(In, WrapLines);
			if (Out == null || Out.Length < s.Length)
			{
				OutSize = s.Length;
				return false;
			}
			for (int i = 0; i < s.Length; i++) Out[i] = (byte)s[i];
			OutSize = s.Length;
			return true;
		}

		public static int Base64Decode(byte[] In, ref byte[] Out, ref int OutSize)
		{
			return Base64Decode(In, ref Out, ref OutSize, false);
		}

		/// <summary>
		/// Decodes In into Out; OutSize gets the byte count. Returns a TSBEncodingResult code (0 on success); when Out
		/// is too short OutSize gets the size needed. LiberalMode skips characters outside the alphabet.
		/// </summary>
		public static int Base64Decode(byte[] In, ref byte[] Out, ref int OutSize, bool LiberalMode)
		{
			return Base64Decode(In, 0, In == null ? 0 : In.Length, ref Out, 0, ref OutSize, LiberalMode);
		}

		public static int Base64Decode(byte[] In, int InStart, int InSize, ref byte[] Out, int OutStart, ref int OutSize)
		{
			return Base64Decode(In, InStart, InSize, ref Out, OutStart, ref OutSize, false);
		}

		static int Base64Decode(byte[] In, int InStart, int InSize, ref byte[] Out, int OutStart, ref int OutSize, bool LiberalMode)
		{
			TSBBase64Context ctx = new TSBBase64Context();
			B64InitializeDecoding(ref ctx);
			ctx.LiberalMode = LiberalMode;
			byte[] tmp = null; int n1 = 0, n2 = 0;
			if (!B64Decode(ref ctx, In ?? new byte[0], InStart, InSize, ref tmp, 0, ref n1))
				return TSBEncodingResult.erInvalidCharacter;
			byte[] tail = null;
			if (!B64FinalizeDecoding(ref ctx, ref tail, 0, ref n2))
				return TSBEncodingResult.erWrongDataSize;
			int total = n1 + n2;
			if (Out == null || Out.Length - OutStart < total)
			{
				OutSize = total;
				return TSBEncodingResult.erNotEnoughSpace;
			}
			if (n1 > 0) Array.Copy(tmp, 0, Out, OutStart, n1);
			if (n2 > 0) Array.Copy(tail, 0, Out, OutStart + n1, n2);
			OutSize = total;
			return TSBEncodingResult.erSuccess;
		}

		/// <summary>Decodes base64 made of UTF-16LE characters (two bytes each).</summary>
		public static void Base64UnicodeDecode(byte[] In, ref byte[] Out, ref int OutSize)
		{
			Base64UnicodeDecode(In, 0, In == null ? 0 : In.Length, ref Out, 0, ref OutSize);
		}

		public static void Base64UnicodeDecode(byte[] In, int InStart, int InSize, ref byte[] Out, int OutStart, ref int OutSize)
		{
			byte[] narrow = new byte[InSize / 2];
			for (int i = 0; i < narrow.Length; i++) narrow[i] = In[InStart + 2 * i];
			Base64Decode(narrow, 0, narrow.Length, ref Out, OutStart, ref OutSize);
		}

		/// <summary>Base64 text of In on one line.</summary>
		public static string Base64Encode(byte[] In)
		{
			return Base64EncodeArray(In, false);
		}

		/// <summary>Bytes of the base64 text S; empty when S is no base64.</summary>
		public static byte[] Base64Decode(string S)
		{
			return Base64DecodeArray(S);
		}

		public static string Base64EncodeArray(byte[] In, bool WrapLines)
		{
			return Encoding.ASCII.GetString(Base64EncodeBinary(In, WrapLines));
		}

		public static byte[] Base64EncodeBinary(byte[] In, bool WrapLines)
		{
			TSBBase64Context ctx = new TSBBase64Context();
			B64InitializeEncoding(ref ctx, WrapLines ? 64 : 0, WrapLines ? TSBEOLMarker.emCRLF : TSBEOLMarker.emNone, false);
			byte[] a = null, b = null; int n1 = 0, n2 = 0;
			B64Encode(ref ctx, In ?? new byte[0], 0, In == null ? 0 : In.Length, ref a, 0, ref n1);
			B64FinalizeEncoding(ref ctx, ref b, 0, ref n2);
			byte[] r = new byte[n1 + n2];
			if (n1 > 0) Array.Copy(a, r, n1);
			if (n2 > 0) Array.Copy(b, 0, r, n1, n2);
			return r;
		}

		/// <summary>Base64 of the UTF-8 bytes of S.</summary>
		public static string Base64EncodeString(string S, bool WrapLines)
		{
			return Base64EncodeArray(Encoding.UTF8.GetBytes(S ?? ""), WrapLines);
		}

		/// <summary>Bytes of the base64 text S (standard or URL alphabet, padding optional); empty when S is no base64.</summary>
		public static byte[] Base64DecodeArray(string S)
		{
			return Base64DecodeBinary(Encoding.ASCII.GetBytes(S ?? ""));
		}

		public static byte[] Base64DecodeBinary(byte[] In)
		{
			byte[] o = null; int n = 0;
			int r = Base64Decode(In, ref o, ref n);
			if (r == TSBEncodingResult.erNotEnoughSpace)
			{
				o = new byte[n];
				r = Base64Decode(In, ref o, ref n);
			}
			if (r != TSBEncodingResult.erSuccess) return new byte[0];
			byte[] res = new byte[n];
			Array.Copy(o, res, n);
			return res;
		}

		/// <summary>UTF-8 text of the base64 S.</summary>
		public static string Base64DecodeString(string S)
		{
			return Encoding.UTF8.GetString(Base64DecodeArray(S));
		}

		/// <summary>base64 to base64url (RFC 4648 section 5) without padding.</summary>
		public static string Base64ToBase64Url(string S)
		{
			return (S ?? "").Replace("\r", "").Replace("\n", "").TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>base64url to padded base64.</summary>
		public static string Base64UrlToBase64(string S)
		{
			string r = (S ?? "").Replace('-', '+').Replace('_', '/');
			while (r.Length % 4 != 0) r += "=";
			return r;
		}

		/// <summary>Bytes of the hexadecimal text S; empty when S holds other characters or an odd count of digits.</summary>
		public static byte[] Base16DecodeString(string S)
		{
			S = (S ?? "").Trim();
			if (S.Length % 2 != 0) return new byte[0];
			try
			{
				return Convert.FromHexString(S);
			}
			catch (FormatException)
			{
				return new byte[0];
			}
		}
		#endregion

		#region URL encoding (RFC 3986)
		/// <summary>Percent-encodes the UTF-8 bytes of S; unreserved characters (RFC 3986 2.3) stay.</summary>
		public static string URLEncode(string S)
		{
			return URLEncode(S, "");
		}

		/// <summary>As URLEncode, leaving the characters of SafeChars unencoded too.</summary>
		public static string URLEncode(string S, string SafeChars)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(S ?? ""))
			{
				char c = (char)b;
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~' || (b < 128 && (SafeChars ?? "").IndexOf(c) >= 0))
					sb.Append(c);
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>Decodes %XX escapes (as UTF-8); with PlusAsSpace '+' becomes a space.</summary>
		public static string URLDecode(string S, bool PlusAsSpace)
		{
			List<byte> o = new List<byte>();
			S = S ?? "";
			for (int i = 0; i < S.Length; i++)
			{
				char c = S[i];
				if (c == '%' && i + 2 < S.Length && IsHex(S[i + 1]) && IsHex(S[i + 2]))
				{
					o.Add(Convert.ToByte(S.Substring(i + 1, 2), 16));
					i += 2;
				}
				else if (c == '+' && PlusAsSpace)
					o.Add(32);
				else
					o.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
			}
			return Encoding.UTF8.GetString(o.ToArray());
		}

		/// <summary>As URLDecode, the escapes read in the named charset (UTF-8 when empty).</summary>
		public static string URLDecode(string S, string Charset, bool PlusAsSpace)
		{
			if (string.IsNullOrEmpty(Charset)) return URLDecode(S, PlusAsSpace);
			Encoding enc = Encoding.GetEncoding(Charset);
			List<byte> o = new List<byte>();
			S = S ?? "";
			for (int i = 0; i < S.Length; i++)
			{
				char c = S[i];
				if (c == '%' && i + 2 < S.Length && IsHex(S[i + 1]) && IsHex(S[i + 2]))
				{
					o.Add(Convert.ToByte(S.Substring(i + 1, 2), 16));
					i += 2;
				}
				else if (c == '+' && PlusAsSpace)
					o.Add(32);
				else
					o.AddRange(enc.GetBytes(c.ToString()));
			}
			return enc.GetString(o.ToArray());
		}

		static bool IsHex(char c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}
		#endregion
	}
}
