using System;
using System.Text;
using SBMath;

namespace SBUtils
{
	/// <summary>Constants, messages and helpers the unit's own files use and do not define.</summary>
	public partial class __Global
	{
		// Numeric constants named as the files name them; the values are the ones the surrounding code states
		// (shift amounts 56/48/40 of 64-bit conversions, digest sizes, hex digit offsets).
		internal const int SB_SWS_C_6DE9C978 = 56;
		internal const int SB_SWS_C_7977C858 = 48;
		internal const int SB_SWS_C_6732027F = 40;
		internal const int SB_SWS_C_BD8DC442 = 36;
		internal const int SB_SWS_C_BDC27D7D = 55;
		internal const int SB_SWS_VF_BAD_EXECUTABLES = 128;
		internal const int ERROR_FACILITY_CRYPTO_BASE = 512;

		public const string SB_BOOL_TRUE = "true";
		public const string SB_BOOL_FALSE = "false";

		internal const string SArrayIndexOutOfBounds = "Array index out of bounds";
		internal const string SArrayIndexOutOfBoundsExt = "Array index %d out of bounds (0..%d)";
		internal const string SArrayStartOutOfBounds = "Array start index %d out of bounds (0..%d)";
		internal const string SArrayRangeOutOfBounds = "Array range of %d bytes out of bounds (%d available)";
		internal const string SBufferCannotBeNull = "Buffer cannot be null";

		/// <summary>Sets the string's length: cut, or padded with #0 characters.</summary>
		public static void SetLength(ref string S, int Length)
		{
			S = S ?? "";
			if (Length < 0) Length = 0;
			S = S.Length >= Length ? S.Substring(0, Length) : S.PadRight(Length, (char)0);
		}

		/// <summary>Resizes the array held in A (keeping its element type); a null A becomes a byte array.</summary>
		public static void SetLength(ref object A, int Length)
		{
			if (Length < 0) Length = 0;
			Array old = A as Array;
			Type et = old != null ? old.GetType().GetElementType() : typeof(byte);
			Array r = Array.CreateInstance(et, Length);
			if (old != null) Array.Copy(old, r, Math.Min(old.Length, Length));
			A = r;
		}

		public static void ReleaseArray(ref Array A)
		{
			if (A != null && DisposeArraysOnRelease) Array.Clear(A, 0, A.Length);
			A = null;
		}

		public static T[] CloneArray<T>(T[] A)
		{
			return A == null ? new T[0] : (T[])A.Clone();
		}

		public static T[] EmptyArray<T>()
		{
			return new T[0];
		}

		/// <summary>Compares two ranges in time independent of where they differ.</summary>
		static bool IntCompareHashes(byte[] Hash1, int StartIndex1, int Count1, byte[] Hash2, int StartIndex2, int Count2)
		{
			if (Count1 != Count2) return false;
			if (Count1 < 0 || StartIndex1 < 0 || StartIndex2 < 0 || StartIndex1 + Count1 > (Hash1 == null ? 0 : Hash1.Length) || StartIndex2 + Count2 > (Hash2 == null ? 0 : Hash2.Length))
				return false;
			int diff = 0;
			for (int i = 0; i < Count1; i++)
				diff |= Hash1[StartIndex1 + i] ^ Hash2[StartIndex2 + i];
			return diff == 0;
		}

		/// <summary>Offset of local time from UTC at the given local time, as a time span held in a DateTime-compatible form.</summary>
		static TimeSpan GetUTCOffsetDateTime(DateTime ADateTime)
		{
			return TimeZoneInfo.Local.GetUtcOffset(ADateTime);
		}

		/// <summary>Reads an RFC 5322 date-time into UTC; the zero OLE date (1899-12-30) when the text is none.</summary>
		static DateTime RFC822TimeToDateTime(string S)
		{
			DateTime d = DateTime.FromOADate(0);
			return RFC822TimeStringToUniversalTime(S, ref d) ? d : DateTime.FromOADate(0);
		}

		/// <summary>Sets B from Count big-endian bytes of ByteBuf.</summary>
		public static void PointerToLInt(ref TLInt B, byte[] ByteBuf, int Count)
		{
			if (B == null) B = new TLInt();
			Array.Clear(B.Digits, 0, B.Digits.Length);
			int n = Math.Min(Count, ByteBuf == null ? 0 : ByteBuf.Length);
			int digits = 0;
			for (int i = 0; i < n; i++)
			{
				int bytePos = n - 1 - i;
				B.Digits[i / 4] |= (uint)ByteBuf[bytePos] << (8 * (i % 4));
				digits = i / 4 + 1;
			}
			B.Length = Math.Max(1, digits);
			while (B.Length > 1 && B.Digits[B.Length - 1] == 0) B.Length--;
			B.Sign = false;
		}

		/// <summary>Big-endian bytes of B's magnitude without leading zero bytes (one zero byte for 0).</summary>
		public static void LIntToPointer(TLInt B, ref byte[] Buf)
		{
			int size = 0;
			LIntToPointerTrunc(B, ref Buf, ref size);
			if (Buf.Length != size) Array.Resize(ref Buf, size);
		}

		/// <summary>Big-endian bytes of B into Buf; Size is the room on entry and the byte count on return (false when too small).</summary>
		public static bool LIntToPointer(TLInt B, ref byte[] Buf, ref int Size)
		{
			byte[] tmp = null;
			LIntToPointer(B, ref tmp);
			if (tmp.Length > Size)
			{
				Size = tmp.Length;
				return false;
			}
			if (Buf == null || Buf.Length < tmp.Length) Buf = new byte[tmp.Length];
			Array.Copy(tmp, Buf, tmp.Length);
			Size = tmp.Length;
			return true;
		}

		/// <summary>Appends the strings of Source (with their objects) to Dest.</summary>
		public static void CopyStringListTo(SBStringList.TElStringList Source, SBStringList.TElStringList Dest)
		{
			if (Source == null || Dest == null) return;
			for (int i = 0; i < Source.Count; i++)
				Dest.AddObject(Source[i] as string, Source.GetObject(i));
		}

		/// <summary>Bytes of hexadecimal text (other characters skipped).</summary>
		public static byte[] HexBufferToBuffer(string S)
		{
			byte[] b = null;
			int n = 0;
			StringToBinary(S ?? "", ref b, ref n);
			if (b == null) return new byte[0];
			if (b.Length != n) Array.Resize(ref b, n);
			return b;
		}

		// Build flags (ExtractLicenseTypes): a 16-bit checksum over the nine flag bytes, and per licence type one
		// flag bit that must be set.
		static void Checksum(byte F0, byte F1, byte F2, byte F3, byte F4, byte F5, byte F6, byte F7, byte F8, ref byte C0, ref byte C1)
		{
			int s = 0;
			byte[] f = { F0, F1, F2, F3, F4, F5, F6, F7, F8 };
			for (int i = 0; i < f.Length; i++) s = ((s << 1) | (s >> 15)) & 0xFFFF ^ f[i];
			C0 = (byte)(s >> 8);
			C1 = (byte)s;
		}

		static bool FlagsEnabled(byte F0, byte F1, byte F2, byte F3, byte F4, byte F5, byte F6, byte F7, byte F8, byte[] Mask)
		{
			byte[] f = { F0, F1, F2, F3, F4, F5, F6, F7, F8 };
			for (int i = 0; i < f.Length && i < Mask.Length; i++)
				if ((f[i] & Mask[i]) != Mask[i]) return false;
			return true;
		}

		static byte[] FlagBit(int N)
		{
			byte[] m = new byte[9];
			m[N / 8] = (byte)(1 << (N % 8));
			return m;
		}

		static readonly byte[] DotNetFlags = FlagBit(0);
		static readonly byte[] PKIBBoxFlags = FlagBit(1);
		static readonly byte[] SSLBBoxCFlags = FlagBit(2);
		static readonly byte[] SSLBBoxSFlags = FlagBit(3);
		static readonly byte[] SSHBBoxCFlags = FlagBit(4);
		static readonly byte[] SSHBBoxSFlags = FlagBit(5);
		static readonly byte[] SFTPBBoxFlags = FlagBit(6);
		static readonly byte[] PGPBBoxFlags = FlagBit(7);
		static readonly byte[] MIMEBBoxFlags = FlagBit(8);
		static readonly byte[] TrialFlags = FlagBit(9);
		static readonly byte[] SFTPBBoxSFlags = FlagBit(10);
		static readonly byte[] PDFBBoxFlags = FlagBit(11);
		static readonly byte[] XMLBBoxFlags = FlagBit(12);
		static readonly byte[] FTPSBBoxFlags = FlagBit(13);
		static readonly byte[] HTTPSBBoxFlags = FlagBit(14);
		static readonly byte[] BizTalkFlags = FlagBit(15);
	}

	/// <summary>Length of a byte array called as a method of the array (null gives 0).</summary>
	public static class ByteArrayLengthExtension
	{
		public static int GetLength(this byte[] A)
		{
			return A == null ? 0 : A.Length;
		}
	}

	/// <summary>Single-byte text encoding of the unit (ISO-8859-1: each char below 256 is one byte).</summary>
	public static class AnsiEncoding
	{
		public static byte[] GetBytes(string S)
		{
			return Encoding.Latin1.GetBytes(S ?? "");
		}

		public static string GetString(byte[] B)
		{
			return B == null ? "" : Encoding.Latin1.GetString(B);
		}

		public static string GetString(byte[] B, int Index, int Count)
		{
			return B == null ? "" : Encoding.Latin1.GetString(B, Index, Count);
		}
	}
}

namespace SBUtils
{
	/// <summary>What an encoding handler can do.</summary>
	public enum TSBEncodingHandlerFeature
	{
		ehfObjectEncoding,
		ehfObjectDecoding,
		ehfRandomAccessEncoding,
		ehfRandomAccessDecoding
	}
}
