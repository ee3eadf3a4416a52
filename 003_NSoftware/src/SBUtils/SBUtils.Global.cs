using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SBConstants;
using SBMath;
using SBStringList;
using SBTypes;

namespace SBUtils
{
	/// <summary>
	/// Array, byte-order, digest, time and global-object helpers of the unit, as the library's files call them.
	/// </summary>
	public partial class __Global
	{
		#region arrays and strings
		// How ReleaseArray treats what it releases.
		public static bool DisposeArraysOnRelease = false;
		public static bool NullizeArraysOnRelease = true;
		public static bool UseArrayResize = true;

		/// <summary>Resizes A to Length elements, keeping what fits (new elements are default).</summary>
		public static void SetLength<T>(ref T[] A, int Length)
		{
			if (Length < 0) Length = 0;
			if (A == null)
				A = new T[Length];
			else if (A.Length != Length)
				Array.Resize(ref A, Length);
		}

		public static void ReleaseArray<T>(ref T[] A)
		{
			ReleaseArray(ref A, false);
		}

		/// <summary>Drops A; with Zeroize the old content is overwritten first.</summary>
		public static void ReleaseArray<T>(ref T[] A, bool Zeroize)
		{
			if (A != null && (Zeroize || DisposeArraysOnRelease))
				Array.Clear(A, 0, A.Length);
			A = NullizeArraysOnRelease ? null : new T[0];
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2)
		{
			ReleaseArray(ref A1); ReleaseArray(ref A2);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, bool Zeroize)
		{
			ReleaseArray(ref A1, Zeroize); ReleaseArray(ref A2, Zeroize);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3)
		{
			ReleaseArrays(ref A1, ref A2); ReleaseArray(ref A3);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, bool Zeroize)
		{
			ReleaseArrays(ref A1, ref A2, Zeroize); ReleaseArray(ref A3, Zeroize);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4)
		{
			ReleaseArrays(ref A1, ref A2, ref A3); ReleaseArray(ref A4);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, bool Zeroize)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, Zeroize); ReleaseArray(ref A4, Zeroize);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4); ReleaseArray(ref A5);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, bool Zeroize)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, Zeroize); ReleaseArray(ref A5, Zeroize);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5); ReleaseArray(ref A6);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6); ReleaseArray(ref A7);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7); ReleaseArray(ref A8);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8, ref byte[] A9)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7, ref A8); ReleaseArray(ref A9);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8, ref byte[] A9, ref byte[] A10)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5, ref A6, ref A7, ref A8, ref A9); ReleaseArray(ref A10);
		}

		public static void ReleaseString(ref string S)
		{
			S = "";
		}

		/// <summary>Drops S; the string itself is immutable, so Zeroize has nothing to overwrite.</summary>
		public static void ReleaseString(ref string S, bool Zeroize)
		{
			S = "";
		}

		public static void ReleaseString(ref byte[] S)
		{
			ReleaseArray(ref S);
		}

		public static void ReleaseString(ref byte[] S, bool Zeroize)
		{
			ReleaseArray(ref S, Zeroize);
		}

		public static int Length(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int Length(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static int Length<T>(T[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int GetLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int GetLength(ref byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int GetArrayLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int ArrayLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static int ConstLength(TByteArrayConst A)
		{
			return A.Data == null ? 0 : A.Data.Length;
		}

		public static int ConstLength(byte[] A)
		{
			return A == null ? 0 : A.Length;
		}

		public static byte[] CloneByteArray(byte[] A)
		{
			return A == null ? new byte[0] : (byte[])A.Clone();
		}

		public static bool IsEmpty(string S)
		{
			return S == null || S.Length == 0;
		}

		public static bool IsEmptyStr(string S)
		{
			return S == null || S.Length == 0;
		}

		public static bool SameStr(string S1, string S2)
		{
			return string.Equals(S1 ?? "", S2 ?? "", StringComparison.Ordinal);
		}

		public static bool Assigned(object Obj)
		{
			return Obj != null;
		}

		public static string StringOfChar(char C, int Count)
		{
			return Count > 0 ? new string(C, Count) : "";
		}

		/// <summary>Decimal text of a 16-bit value (the int, long and unsigned forms stand in SBStrUtils).</summary>
		public static string IntToStr(short Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		public static bool[] BooleanArr(bool Value)
		{
			return new bool[] { Value };
		}

		public static bool BooleanFromArr(bool[] Value)
		{
			return Value != null && Value.Length > 0 && Value[0];
		}

		/// <summary>True when Count bytes of A1 from Start equal all of A2.</summary>
		public static bool CompareContent(byte[] A1, byte[] A2)
		{
			int l1 = A1 == null ? 0 : A1.Length, l2 = A2 == null ? 0 : A2.Length;
			if (l1 != l2) return false;
			for (int i = 0; i < l1; i++)
				if (A1[i] != A2[i]) return false;
			return true;
		}

		public static bool CompareContent(byte[] A1, TByteArrayConst A2)
		{
			return CompareContent(A1, A2.Data);
		}

		public static bool CompareContent(byte[] A1, int Start1, int Count1, byte[] A2)
		{
			return CompareContent(A1, Start1, Count1, A2, 0, A2 == null ? 0 : A2.Length);
		}

		public static bool CompareContent(byte[] A1, int Start1, int Count1, TByteArrayConst A2)
		{
			return CompareContent(A1, Start1, Count1, A2.Data);
		}

		/// <summary>True when the Count1 bytes of A1 from Start1 equal the Count2 bytes of A2 from Start2 (both must lie inside their arrays).</summary>
		public static bool CompareContent(byte[] A1, int Start1, int Count1, byte[] A2, int Start2, int Count2)
		{
			if (Count1 != Count2) return false;
			int l1 = A1 == null ? 0 : A1.Length, l2 = A2 == null ? 0 : A2.Length;
			if (Start1 < 0 || Start2 < 0 || Start1 + Count1 > l1 || Start2 + Count2 > l2) return false;
			for (int i = 0; i < Count1; i++)
				if (A1[Start1 + i] != A2[Start2 + i]) return false;
			return true;
		}

		/// <summary>Upper-case hex of the bytes (two digits each).</summary>
		public static string BinaryToString(byte[] Buffer)
		{
			return BinaryToString(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		public static string BinaryToString(byte[] Buffer, int Start, int Count)
		{
			if (Buffer == null || Count <= 0) return "";
			StringBuilder sb = new StringBuilder(Count * 2);
			for (int i = Start; i < Start + Count && i < Buffer.Length; i++)
				sb.Append(Buffer[i].ToString("X2"));
			return sb.ToString();
		}

		/// <summary>Reads hex digits of S (others are skipped) into Buffer; Size gets the byte count (0 when the digits are odd in number).</summary>
		public static void StringToBinary(string S, ref byte[] Buffer, ref int Size)
		{
			string hex = HexDigitsOf(S ?? "");
			if (hex.Length % 2 != 0)
			{
				Size = 0;
				return;
			}
			int n = hex.Length / 2;
			if (Buffer == null || Buffer.Length < n) Buffer = new byte[n];
			for (int i = 0; i < n; i++)
				Buffer[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			Size = n;
		}

		static string HexDigitsOf(string S)
		{
			StringBuilder sb = new StringBuilder(S.Length);
			foreach (char c in S)
				if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')) sb.Append(c);
			return sb.ToString();
		}

		/// <summary>Hex text split in groups: every byte's two digits followed by Separator, the last one without.</summary>
		public static string BeautifyBinaryString(string S, char Separator)
		{
			S = S ?? "";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < S.Length; i += 2)
			{
				if (i > 0) sb.Append(Separator);
				sb.Append(S, i, Math.Min(2, S.Length - i));
			}
			return sb.ToString();
		}

		/// <summary>Bit length of the big-endian number in Count bytes of Buffer from Start (leading zero bits are not counted).</summary>
		public static int BufferBitCount(byte[] Buffer, int Start, int Count)
		{
			if (Buffer == null) return 0;
			int i = Start;
			int end = Math.Min(Buffer.Length, Start + Count);
			while (i < end && Buffer[i] == 0) i++;
			if (i >= end) return 0;
			int bits = (end - i - 1) * 8;
			byte b = Buffer[i];
			while (b != 0) { bits++; b >>= 1; }
			return bits;
		}

		/// <summary>Writes V big-endian at Index of Buffer, growing Buffer when needed.</summary>
		public static void PlaceIntToByteArray(ref byte[] Buffer, int Index, uint V)
		{
			if (Buffer == null || Buffer.Length < Index + 4) SetLength(ref Buffer, Index + 4);
			Buffer[Index] = (byte)(V >> 24);
			Buffer[Index + 1] = (byte)(V >> 16);
			Buffer[Index + 2] = (byte)(V >> 8);
			Buffer[Index + 3] = (byte)V;
		}

		public static int GetWordBEFromByteArray(byte[] Buffer, int Index)
		{
			return (Buffer[Index] << 8) | Buffer[Index + 1];
		}

		public static uint GetDWordLEFromByteArray(byte[] Buffer, int Index)
		{
			return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8) | (Buffer[Index + 2] << 16) | (Buffer[Index + 3] << 24));
		}

		public static uint GetDWordBEFromByteArray(byte[] Buffer, int Index)
		{
			return (uint)((Buffer[Index] << 24) | (Buffer[Index + 1] << 16) | (Buffer[Index + 2] << 8) | Buffer[Index + 3]);
		}

		public static long GetInt64LEFromByteArray(byte[] Buffer, int Index)
		{
			return (long)GetDWordLEFromByteArray(Buffer, Index) | ((long)GetDWordLEFromByteArray(Buffer, Index + 4) << 32);
		}

		public static long GetInt64BEFromByteArray(byte[] Buffer, int Index)
		{
			return ((long)GetDWordBEFromByteArray(Buffer, Index) << 32) | (long)GetDWordBEFromByteArray(Buffer, Index + 4);
		}

		public static int SwapInt32(int V)
		{
			return System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(V);
		}

		public static long SwapInt64(long V)
		{
			return System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(V);
		}

		/// <summary>Swaps the two bytes of every 16-bit word of Buffer.</summary>
		public static void SwapBigEndianWords(ref byte[] Buffer)
		{
			if (Buffer == null) return;
			for (int i = 0; i + 1 < Buffer.Length; i += 2)
			{
				byte t = Buffer[i];
				Buffer[i] = Buffer[i + 1];
				Buffer[i + 1] = t;
			}
		}

		/// <summary>Magnitude of A as big-endian bytes: right-aligned in the caller's Size bytes when it fits there,
		/// else with leading zero bytes removed and Size set to the count.</summary>
		public static void LIntToPointerTrunc(TLInt A, ref byte[] Buffer, ref int Size)
		{
			List<byte> r = new List<byte>();
			for (int i = A.Length - 1; i >= 0; i--)
			{
				uint d = A.Digits[i];
				r.Add((byte)(d >> 24)); r.Add((byte)(d >> 16)); r.Add((byte)(d >> 8)); r.Add((byte)d);
			}
			int k = 0;
			while (k < r.Count - 1 && r[k] == 0) k++;
			if (r.Count == 0) { r.Add(0); }
			int n = r.Count - k;
			// a caller that sized the buffer to its field width gets the value right-aligned in it
			if (Buffer != null && Size >= n && Buffer.Length >= Size)
			{
				Array.Clear(Buffer, 0, Size - n);
				for (int i = 0; i < n; i++) Buffer[Size - n + i] = r[k + i];
				return;
			}
			if (Buffer == null || Buffer.Length < n) Buffer = new byte[n];
			for (int i = 0; i < n; i++) Buffer[i] = r[k + i];
			Size = n;
		}
		#endregion

		#region digests
		static void PutLE(byte[] B, int I, uint V)
		{
			B[I] = (byte)V; B[I + 1] = (byte)(V >> 8); B[I + 2] = (byte)(V >> 16); B[I + 3] = (byte)(V >> 24);
		}

		static void PutLE64(byte[] B, int I, long V)
		{
			PutLE(B, I, (uint)V); PutLE(B, I + 4, (uint)(V >> 32));
		}

		// Digest words are kept in the byte order of the digest's own bytes read little-endian,
		// as ByteArrayToDigest320/384/512 read them; the conversions below are their inverses.
		public static byte[] DigestToByteArray128(TMessageDigest128 D)
		{
			byte[] r = new byte[16];
			PutLE(r, 0, D.A); PutLE(r, 4, D.B); PutLE(r, 8, D.C); PutLE(r, 12, D.D);
			return r;
		}

		public static byte[] DigestToByteArray160(TMessageDigest160 D)
		{
			byte[] r = new byte[20];
			PutLE(r, 0, D.A); PutLE(r, 4, D.B); PutLE(r, 8, D.C); PutLE(r, 12, D.D); PutLE(r, 16, D.E);
			return r;
		}

		public static byte[] DigestToByteArray224(TMessageDigest224 D)
		{
			byte[] r = new byte[28];
			PutLE(r, 0, D.A1); PutLE(r, 4, D.B1); PutLE(r, 8, D.C1); PutLE(r, 12, D.D1);
			PutLE(r, 16, D.A2); PutLE(r, 20, D.B2); PutLE(r, 24, D.C2);
			return r;
		}

		public static byte[] DigestToByteArray256(TMessageDigest256 D)
		{
			byte[] r = new byte[32];
			PutLE(r, 0, D.A1); PutLE(r, 4, D.B1); PutLE(r, 8, D.C1); PutLE(r, 12, D.D1);
			PutLE(r, 16, D.A2); PutLE(r, 20, D.B2); PutLE(r, 24, D.C2); PutLE(r, 28, D.D2);
			return r;
		}

		public static byte[] DigestToByteArray384(TMessageDigest384 D)
		{
			byte[] r = new byte[48];
			PutLE64(r, 0, D.A); PutLE64(r, 8, D.B); PutLE64(r, 16, D.C); PutLE64(r, 24, D.D); PutLE64(r, 32, D.E); PutLE64(r, 40, D.F);
			return r;
		}

		public static byte[] DigestToByteArray512(TMessageDigest512 D)
		{
			byte[] r = new byte[64];
			PutLE64(r, 0, D.A1); PutLE64(r, 8, D.B1); PutLE64(r, 16, D.C1); PutLE64(r, 24, D.D1);
			PutLE64(r, 32, D.A2); PutLE64(r, 40, D.B2); PutLE64(r, 48, D.C2); PutLE64(r, 56, D.D2);
			return r;
		}

		public static byte[] DigestToBinary128(TMessageDigest128 D)
		{
			return DigestToByteArray128(D);
		}

		public static byte[] DigestToBinary160(TMessageDigest160 D)
		{
			return DigestToByteArray160(D);
		}

		/// <summary>Hex text of the digest, lower-case when LowerCase.</summary>
		public static string DigestToStr128(TMessageDigest128 D, bool LowerCase)
		{
			string s = BinaryToString(DigestToByteArray128(D));
			return LowerCase ? s.ToLowerInvariant() : s;
		}

		public static string DigestToStr128(TMessageDigest128 D)
		{
			return DigestToStr128(D, false);
		}

		public static string DigestToStr160(TMessageDigest160 D, bool LowerCase)
		{
			string s = BinaryToString(DigestToByteArray160(D));
			return LowerCase ? s.ToLowerInvariant() : s;
		}

		public static string DigestToStr160(TMessageDigest160 D)
		{
			return DigestToStr160(D, false);
		}

		public static string DigestToStr256(TMessageDigest256 D, bool LowerCase)
		{
			string s = BinaryToString(DigestToByteArray256(D));
			return LowerCase ? s.ToLowerInvariant() : s;
		}

		public static string DigestToStr256(TMessageDigest256 D)
		{
			return DigestToStr256(D, false);
		}

		public static bool ByteArrayToDigest128(byte[] Binary, int Position, ref TMessageDigest128 Digest)
		{
			if (Position < 0 || (Binary == null ? 0 : Binary.Length) - Position < 16) return false;
			Digest.A = GetDWordLEFromByteArray(Binary, Position);
			Digest.B = GetDWordLEFromByteArray(Binary, Position + 4);
			Digest.C = GetDWordLEFromByteArray(Binary, Position + 8);
			Digest.D = GetDWordLEFromByteArray(Binary, Position + 12);
			return true;
		}

		public static bool ByteArrayToDigest160(byte[] Binary, int Position, ref TMessageDigest160 Digest)
		{
			if (Position < 0 || (Binary == null ? 0 : Binary.Length) - Position < 20) return false;
			Digest.A = GetDWordLEFromByteArray(Binary, Position);
			Digest.B = GetDWordLEFromByteArray(Binary, Position + 4);
			Digest.C = GetDWordLEFromByteArray(Binary, Position + 8);
			Digest.D = GetDWordLEFromByteArray(Binary, Position + 12);
			Digest.E = GetDWordLEFromByteArray(Binary, Position + 16);
			return true;
		}

		public static bool ByteArrayToDigest256(byte[] Binary, int Position, ref TMessageDigest256 Digest)
		{
			if (Position < 0 || (Binary == null ? 0 : Binary.Length) - Position < 32) return false;
			Digest.A1 = GetDWordLEFromByteArray(Binary, Position);
			Digest.B1 = GetDWordLEFromByteArray(Binary, Position + 4);
			Digest.C1 = GetDWordLEFromByteArray(Binary, Position + 8);
			Digest.D1 = GetDWordLEFromByteArray(Binary, Position + 12);
			Digest.A2 = GetDWordLEFromByteArray(Binary, Position + 16);
			Digest.B2 = GetDWordLEFromByteArray(Binary, Position + 20);
			Digest.C2 = GetDWordLEFromByteArray(Binary, Position + 24);
			Digest.D2 = GetDWordLEFromByteArray(Binary, Position + 28);
			return true;
		}

		/// <summary>Reads a digest from its hex text; false when the text is not 40 hex digits.</summary>
		public static bool StrToDigest160(string S, ref TMessageDigest160 Digest)
		{
			string hex = HexDigitsOf(S ?? "");
			if (hex.Length != 40) return false;
			byte[] b = null; int n = 0;
			StringToBinary(hex, ref b, ref n);
			return ByteArrayToDigest160(b, 0, ref Digest);
		}

		/// <summary>SHA-512 of Data (64 bytes), the digest the licence exchange chains over.</summary>
		public static byte[] EatAndDigest(byte[] Data)
		{
			return System.Security.Cryptography.SHA512.HashData(Data ?? new byte[0]);
		}
		#endregion

		#region time
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Milliseconds since system start, wrapping at 2^32.</summary>
		public static uint GetTickCount()
		{
			return (uint)Environment.TickCount;
		}

		/// <summary>Milliseconds from Previous to Current tick counts, across one wrap of the counter.</summary>
		public static uint TickDiff(uint Previous, uint Current)
		{
			return unchecked(Current - Previous);
		}

		public static long GetCurrentThreadID()
		{
			return Environment.CurrentManagedThreadId;
		}

		public static DateTime UTCNow()
		{
			return DateTime.UtcNow;
		}

		public static DateTime DateTimeFromOADate(double D)
		{
			return DateTime.FromOADate(D);
		}

		public static double DateTimeToOADate(DateTime D)
		{
			return D.ToOADate();
		}

		/// <summary>Seconds since 1970-01-01 (the time taken as UTC).</summary>
		public static long DateTimeToUnixTime(DateTime D)
		{
			return (long)Math.Floor((DateTime.SpecifyKind(D, DateTimeKind.Utc) - UnixEpoch).TotalSeconds);
		}

		public static DateTime UnixTimeToDateTime(long T)
		{
			return UnixEpoch.AddSeconds(T);
		}

		public static DateTime UTCTimeToLocalTime(DateTime D)
		{
			return DateTime.SpecifyKind(D, DateTimeKind.Utc).ToLocalTime();
		}

		public static DateTime LocalTimeToUTCTime(DateTime D)
		{
			return DateTime.SpecifyKind(D, DateTimeKind.Local).ToUniversalTime();
		}

		public static DateTime SBEncodeDateTime(int Year, int Month, int Day, int Hour, int Minute, int Second, int MSec)
		{
			return new DateTime(Year, Month, Day, Hour, Minute, Second, MSec);
		}

		/// <summary>
		/// ASN.1 UTCTime (X.680 46): YYMMDDhhmm[ss](Z|+hhmm|-hhmm); a year below 50 is 20YY (RFC 5280 4.1.2.5.1).
		/// An offset is applied to give UTC. With LocalTime the result is turned into local time.
		/// </summary>
		public static DateTime UTCTimeToDateTime(string S, bool LocalTime)
		{
			S = (S ?? "").Trim();
			int yy = int.Parse(S.Substring(0, 2), CultureInfo.InvariantCulture);
			int year = yy < 50 ? 2000 + yy : 1900 + yy;
			DateTime r = ParseTimeTail(year, S.Substring(2));
			return LocalTime ? UTCTimeToLocalTime(r) : r;
		}

		/// <summary>ASN.1 GeneralizedTime (X.680 46): YYYYMMDDhh[mm[ss[.fff]]](Z|+hhmm|-hhmm|nothing), given as UTC.</summary>
		public static DateTime GeneralizedTimeToDateTime(string S)
		{
			S = (S ?? "").Trim();
			int year = int.Parse(S.Substring(0, 4), CultureInfo.InvariantCulture);
			return ParseTimeTail(year, S.Substring(4));
		}

		static DateTime ParseTimeTail(int Year, string S)
		{
			int month = int.Parse(S.Substring(0, 2), CultureInfo.InvariantCulture);
			int day = int.Parse(S.Substring(2, 2), CultureInfo.InvariantCulture);
			int p = 4;
			int[] hms = new int[3];
			for (int k = 0; k < 3; k++)
			{
				if (p + 2 <= S.Length && char.IsDigit(S[p]) && char.IsDigit(S[p + 1]))
				{
					hms[k] = int.Parse(S.Substring(p, 2), CultureInfo.InvariantCulture);
					p += 2;
				}
				else break;
			}
			double frac = 0;
			if (p < S.Length && (S[p] == '.' || S[p] == ','))
			{
				int q = p + 1;
				while (q < S.Length && char.IsDigit(S[q])) q++;
				if (q > p + 1) frac = double.Parse("0." + S.Substring(p + 1, q - p - 1), CultureInfo.InvariantCulture);
				p = q;
			}
			DateTime r = new DateTime(Year, month, day, hms[0], hms[1], hms[2], DateTimeKind.Utc).AddMilliseconds(Math.Round(frac * 1000));
			if (p < S.Length && (S[p] == '+' || S[p] == '-'))
			{
				int oh = int.Parse(S.Substring(p + 1, 2), CultureInfo.InvariantCulture);
				int om = S.Length >= p + 5 ? int.Parse(S.Substring(p + 3, 2), CultureInfo.InvariantCulture) : 0;
				TimeSpan off = new TimeSpan(oh, om, 0);
				r = S[p] == '+' ? r - off : r + off;
			}
			return r;
		}

		/// <summary>UTCTime text YYMMDDhhmmssZ of D (with FromLocal the local time D is turned into UTC first).</summary>
		public static string DateTimeToUTCTime(DateTime D, bool FromLocal)
		{
			if (FromLocal) D = LocalTimeToUTCTime(D);
			return D.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
		}

		public static string DateTimeToUTCTime(DateTime D)
		{
			return DateTimeToUTCTime(D, false);
		}

		/// <summary>GeneralizedTime text YYYYMMDDhhmmssZ of D (no fraction, as DER asks for whole seconds when there are none).</summary>
		public static string DateTimeToGeneralizedTime(DateTime D)
		{
			string s = D.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			if (D.Millisecond != 0)
				s += "." + D.Millisecond.ToString("000", CultureInfo.InvariantCulture).TrimEnd('0');
			return s + "Z";
		}

		/// <summary>ISO 8601 text yyyy-MM-ddTHH:mm:ss[.fff]Z of D; with FromLocal the local time D is turned into UTC first.</summary>
		public static string DateTimeToISO8601Time(DateTime D, bool FromLocal)
		{
			if (FromLocal) D = LocalTimeToUTCTime(D);
			string s = D.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
			if (D.Millisecond != 0) s += "." + D.Millisecond.ToString("000", CultureInfo.InvariantCulture);
			return s + "Z";
		}

		/// <summary>RFC 3339 date-time of D, yyyy-MM-ddTHH:mm:ss[.fff]Z; with FromLocal the local time D is turned into UTC first.</summary>
		public static string DateTimeToRFC3339(DateTime D, bool FromLocal)
		{
			return DateTimeToISO8601Time(D, FromLocal);
		}

		/// <summary>Reads ISO 8601 date-times (with or without separators, fraction and zone); a zone turns the time into UTC.</summary>
		public static DateTime ISO8601TimeToDateTime(string S)
		{
			S = (S ?? "").Trim();
			string[] formats = { "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK", "yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd'T'HH:mmK", "yyyyMMdd'T'HHmmss.FFFFFFFK", "yyyyMMdd'T'HHmmssK", "yyyy-MM-dd", "yyyyMMdd" };
			DateTime r;
			if (DateTime.TryParseExact(S, formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out r))
				return r;
			return DateTime.Parse(S, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}

		static readonly string[] RFC822Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
		static readonly string[] RFC822Days = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

		/// <summary>RFC 5322 date-time of a UTC time: "Tue, 01 Jan 2019 10:00:00 +0000".</summary>
		public static string UniversalDateTimeToRFC822DateTimeString(DateTime D)
		{
			return RFC822Days[(int)D.DayOfWeek] + ", " + D.Day.ToString("00") + " " + RFC822Months[D.Month - 1] + " " + D.Year.ToString("0000") + " " + D.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " +0000";
		}

		/// <summary>RFC 5322 date-time of a local time, with the local zone offset.</summary>
		public static string LocalDateTimeToRFC822DateTimeString(DateTime D)
		{
			TimeSpan off = TimeZoneInfo.Local.GetUtcOffset(D);
			string sign = off < TimeSpan.Zero ? "-" : "+";
			off = off.Duration();
			return RFC822Days[(int)D.DayOfWeek] + ", " + D.Day.ToString("00") + " " + RFC822Months[D.Month - 1] + " " + D.Year.ToString("0000") + " " + D.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " + sign + off.Hours.ToString("00") + off.Minutes.ToString("00");
		}

		/// <summary>Reads an RFC 5322 date-time into UTC; false when S is not one.</summary>
		public static bool RFC822TimeStringToUniversalTime(string S, ref DateTime D)
		{
			string s = (S ?? "").Trim();
			int c = s.IndexOf('(');
			if (c > 0) s = s.Substring(0, c).Trim();
			DateTimeOffset r;
			string[] formats = { "ddd, d MMM yyyy H:m:s zzz", "d MMM yyyy H:m:s zzz", "ddd, d MMM yyyy H:m zzz", "d MMM yyyy H:m zzz" };
			s = System.Text.RegularExpressions.Regex.Replace(s, @"([+-]\d\d)(\d\d)$", "$1:$2");
			s = System.Text.RegularExpressions.Regex.Replace(s, @"\s(GMT|UT|UTC|Z)$", " +00:00");
			if (DateTimeOffset.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out r))
			{
				D = r.UtcDateTime;
				return true;
			}
			return false;
		}

		public static string GenerateGUID()
		{
			return Guid.NewGuid().ToString("B").ToUpperInvariant();
		}
		#endregion

		#region global objects, locks, errors
		static readonly object GlobalLock = new object();
		static readonly List<TSBGlobalObjectListElement> GlobalObjects = new List<TSBGlobalObjectListElement>();

		public static void AcquireGlobalLock()
		{
			System.Threading.Monitor.Enter(GlobalLock);
		}

		public static void ReleaseGlobalLock()
		{
			System.Threading.Monitor.Exit(GlobalLock);
		}

		/// <summary>Keeps Obj alive for the process (a library-wide singleton); DisposeOrder orders their disposal at exit.</summary>
		public static void RegisterGlobalObject(object Obj)
		{
			RegisterGlobalObject(Obj, 100, null);
		}

		public static void RegisterGlobalObject(object Obj, int DisposeOrder, TSBRegisterObjectNotifyFunc NotifyFunc)
		{
			lock (GlobalObjects)
			{
				TSBGlobalObjectListElement e = new TSBGlobalObjectListElement();
				e.FObject = Obj;
				e.FDisposeOrder = DisposeOrder;
				e.FNotifyFunc = NotifyFunc;
				GlobalObjects.Add(e);
				if (NotifyFunc != null) NotifyFunc(0, Obj);
			}
		}

		public static void UnregisterGlobalObject(object Obj)
		{
			lock (GlobalObjects)
			{
				for (int i = GlobalObjects.Count - 1; i >= 0; i--)
					if (ReferenceEquals(GlobalObjects[i].FObject, Obj))
					{
						if (GlobalObjects[i].FNotifyFunc != null) GlobalObjects[i].FNotifyFunc(1, Obj);
						GlobalObjects.RemoveAt(i);
					}
			}
		}

		[ThreadStatic] static int FLastErrorCode;
		[ThreadStatic] static string FLastErrorMessage;

		public static void SetLastError(int Code, string Message)
		{
			FLastErrorCode = Code;
			FLastErrorMessage = Message ?? "";
		}

		/// <summary>Records the error and raises it.</summary>
		public static void SBRaiseLastError(int Code, string Message)
		{
			SetLastError(Code, Message);
			throw new SBBaseClasses.ESecureBlackboxError(Code, Message);
		}

		public static void SBRaiseLastErrorFmt(int Code, string Format, object[] Args)
		{
			SBRaiseLastError(Code, string.Format(UnifyFormatString(Format), Args ?? new object[0]));
		}

		public static void SetErrorAndRaise(string Message)
		{
			SBRaiseLastError(-1, Message);
		}

		public static void Exception(string Message)
		{
			throw new SBBaseClasses.ESecureBlackboxError(Message);
		}

		/// <summary>Turns Delphi-style "%s"/"%d" placeholders into .NET "{0}", "{1}" ones, escaping braces that are not .NET placeholders.</summary>
		public static string UnifyFormatString(string Format)
		{
			Format = System.Text.RegularExpressions.Regex.Replace(Format ?? "", @"\{\d+(?:[,:][^{}]*)?\}|[{}]", m => m.Length > 1 ? m.Value : m.Value + m.Value);
			StringBuilder sb = new StringBuilder();
			int n = 0;
			for (int i = 0; i < Format.Length; i++)
			{
				if (Format[i] == '%' && i + 1 < Format.Length)
				{
					char c = Format[i + 1];
					if (c == '%') { sb.Append('%'); i++; continue; }
					if ("sdxXu".IndexOf(c) >= 0) { sb.Append('{').Append(n++).Append('}'); i++; continue; }
				}
				sb.Append(Format[i]);
			}
			return sb.ToString();
		}

		/// <summary>Doubles braces so S passes through string.Format as literal text.</summary>
		public static string EscapeForFormatString(string S)
		{
			return (S ?? "").Replace("{", "{{").Replace("}", "}}");
		}

		public static bool FileExists(string FileName)
		{
			return System.IO.File.Exists(FileName);
		}

		public static void DeleteFile(string FileName)
		{
			System.IO.File.Delete(FileName);
		}

		public static bool IsWindowsOS()
		{
			return OperatingSystem.IsWindows();
		}

		public static bool IsMacOS()
		{
			return OperatingSystem.IsMacOS();
		}

		/// <summary>Log file of the dumper: SBB_DUMP_FILE from the environment, or sbdump.log in the temp folder.</summary>
		public static string GetDumperFilename()
		{
			string f = Environment.GetEnvironmentVariable("SBB_DUMP_FILE");
			return string.IsNullOrEmpty(f) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sbdump.log") : f;
		}
		#endregion

		#region config paths ("Name[index].Sub")
		/// <summary>True when the first part of Path carries an index: "Name[3]...".</summary>
		public static bool IsArrayedConfigPath(string Path)
		{
			string first = FirstConfigPart(Path);
			return first.EndsWith("]") && first.IndexOf('[') > 0;
		}

		public static string GetBaseConfigPath(string Path)
		{
			string first = FirstConfigPart(Path);
			int i = first.IndexOf('[');
			return i > 0 ? first.Substring(0, i) : first;
		}

		/// <summary>The index of "Name[index]", or -1.</summary>
		public static int GetConfigPathIndex(string Path)
		{
			string first = FirstConfigPart(Path);
			int i = first.IndexOf('['), j = first.IndexOf(']');
			int r;
			if (i > 0 && j > i && int.TryParse(first.Substring(i + 1, j - i - 1), out r)) return r;
			return -1;
		}

		static string FirstConfigPart(string Path)
		{
			Path = Path ?? "";
			int i = Path.IndexOf('.');
			return i >= 0 ? Path.Substring(0, i) : Path;
		}
		#endregion
	}

	/// <summary>Marks a published event by name.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBEventAttribute : Attribute
	{
		public string Name;
		public SBEventAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>Marks a published method by name.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBMethodAttribute : Attribute
	{
		public string Name;
		public SBMethodAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>Names the enumeration an int property or parameter takes its values from.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBEnumTypeAttribute : Attribute
	{
		public string Name;
		public SBEnumTypeAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>Names a published component class, with its code and parent.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBComponentAttribute : Attribute
	{
		public string Name;
		public int ID;
		public string Parent;
		public SBComponentAttribute(string Name, int ID, string Parent) { this.Name = Name; this.ID = ID; this.Parent = Parent; }
	}

	/// <summary>Marks a property published as a configuration setting.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBConfigPropertyAttribute : Attribute
	{
	}

	/// <summary>Names the enumeration a published property takes its values from.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBEnumPropertyAttribute : Attribute
	{
		public string Name;
		public SBEnumPropertyAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>Names a method that must be called for the marked member to work.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBRequiredMethodAttribute : Attribute
	{
		public string Name;
		public SBRequiredMethodAttribute(string Name) { this.Name = Name; }
	}

	/// <summary>Names the type group (name, id, parent) a class belongs to.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBOwnTypeAttribute : Attribute
	{
		public string Name;
		public int ID;
		public string Parent;
		public SBOwnTypeAttribute(string Name, int ID, string Parent) { this.Name = Name; this.ID = ID; this.Parent = Parent; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class SBGroupAttribute : Attribute
	{
		public string Name;
		public int ID;
		public string Parent;
		public SBGroupAttribute(string Name, int ID, string Parent) { this.Name = Name; this.ID = ID; this.Parent = Parent; }
	}
}
