using System;

namespace SBMIMEEnc
{
	public partial class __Global
	{
		private static readonly byte[] HexDigitsUpper = new byte[] { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70 };

		/// <summary>The two upper-case hex digits of B, as ASCII bytes (quoted-printable "=XX").</summary>
		public static byte[] ToHex2A(byte B)
		{
			return new byte[] { HexDigitsUpper[B >> 4], HexDigitsUpper[B & 15] };
		}

		/// <summary>The byte two ASCII hex digits (Hex[0], Hex[1]) stand for; a non-hex digit counts as 0.</summary>
		public static byte StrToAnsiChar(byte[] Hex)
		{
			int hi = ToHexDigit(Hex[0]);
			int lo = ToHexDigit(Hex[1]);
			return (byte)(((hi < 0 ? 0 : hi) << 4) | (lo < 0 ? 0 : lo));
		}

		/// <summary>StrToAnsiChar as a one-byte string.</summary>
		public static byte[] StrToByte(byte[] Hex)
		{
			return new byte[] { StrToAnsiChar(Hex) };
		}

		private static int Base64Value(byte C)
		{
			if (C >= 65 && C <= 90) return C - 65;
			if (C >= 97 && C <= 122) return C - 97 + 26;
			if (C >= 48 && C <= 57) return C - 48 + 52;
			if (C == 43) return 62;
			if (C == 47) return 63;
			return -1;
		}

		/// <summary>
		/// Decodes one Base64 quantum (Inp[0..3], InpLen 4) into Out; OutLen gets 3, or 2 / 1
		/// when the quantum ends in one / two '=' pads.
		/// </summary>
		public static void Base64ToBytes(ref byte[] Inp, int InpLen, ref byte[] Out, ref int OutLen)
		{
			OutLen = 0;
			if (InpLen < 4)
				return;
			int a = Base64Value(Inp[0]), b = Base64Value(Inp[1]);
			if (a < 0 || b < 0)
				return;
			if (Out == null || Out.Length < 3)
				SBUtils.__Global.SetLength(ref Out, 3);
			Out[0] = (byte)((a << 2) | (b >> 4));
			OutLen = 1;
			int c = Base64Value(Inp[2]);
			if (c < 0)
				return;
			Out[1] = (byte)(((b & 15) << 4) | (c >> 2));
			OutLen = 2;
			int d = Base64Value(Inp[3]);
			if (d < 0)
				return;
			Out[2] = (byte)(((c & 3) << 6) | d);
			OutLen = 3;
		}

		/// <summary>One full Base64 quantum: three bytes to four characters in OutCh[0..3].</summary>
		public static void ToBase64(byte B1, byte B2, byte B3, ref byte[] OutCh)
		{
			if (OutCh == null || OutCh.Length < 4)
				SBUtils.__Global.SetLength(ref OutCh, 4);
			OutCh[0] = Base64Digit((byte)(B1 >> 2));
			OutCh[1] = Base64Digit((byte)(((B1 & 3) << 4) | (B2 >> 4)));
			OutCh[2] = Base64Digit((byte)(((B2 & 15) << 2) | (B3 >> 6)));
			OutCh[3] = Base64Digit((byte)(B3 & 63));
		}

		/// <summary>A two-byte tail: three characters and one '=' pad.</summary>
		public static void ToBase64(byte B1, byte B2, ref byte[] OutCh)
		{
			ToBase64(B1, B2, 0, ref OutCh);
			OutCh[3] = 61;
		}

		/// <summary>A one-byte tail: two characters and two '=' pads.</summary>
		public static void ToBase64(byte B1, ref byte[] OutCh)
		{
			ToBase64(B1, 0, 0, ref OutCh);
			OutCh[2] = 61;
			OutCh[3] = 61;
		}
	}
}
