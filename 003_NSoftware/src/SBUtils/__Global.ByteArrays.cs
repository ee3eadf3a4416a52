/*
 * Converts integers, strings and booleans to and from byte arrays, and builds, joins, copies and
 * compares byte arrays. Each integer encoder has two forms: one allocates a new array of the exact
 * width, and the other writes into a caller's array at a position, throwing EElOutOfBoundsError
 * when the value would not fit. Narrow text conversion goes through AnsiEncoding and wide text
 * through Encoding.Unicode (UTF-16 little-endian); for these, null or empty input gives an empty
 * result rather than null. The date helpers try several parsers in turn and treat a result whose
 * DateTimeToOADate is zero as a failed parse.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

using static SBStrUtils.__Global;

namespace SBUtils
{
	
    public partial class __Global
    {
        /// <summary>
        /// Formats as uppercase hexadecimal with Digits as the minimum width, padded with leading
        /// zeros; 0 means no padding. For example, Value 255 with Digits 4 takes the case 4 branch
        /// and gives "00FF", while Digits 3 falls to the default branch, builds the format "X3" and
        /// gives "0FF". Wider values are not truncated (0x12345 with Digits 2 gives "12345"), and
        /// negative values print as 32-bit two's complement, so -1 gives "FFFFFFFF".
        /// </summary>
        public static string IntToHex(int Value, int Digits)
        {
			string Result;
			int V6 = Digits;
			switch (V6)
			{
				case 0:
					Result = Value.ToString("X");
					break;
				case 2:
					Result = Value.ToString("X2");
					break;
				case 4:
					Result = Value.ToString("X4");
					break;
				case 8:
					Result = Value.ToString("X8");
					break;
				default:
					Result = Value.ToString("X" + Digits.ToString());
					break;
			}
			return Result;
		}
		
		/// <summary>
		/// This method and AnsiStringOfString both delegate to BytesOfString, so the two give the
		/// same bytes for the same input.
		/// </summary>
		public static byte[] CreateByteArrayConst(string Src)
        {
			byte[] Result;
			Result = BytesOfString(Src);
			return Result;
		}
		
		public static byte[] AnsiStringOfString(string Source)
        {
			byte[] Result;
			Result = BytesOfString(Source);
			return Result;
		}
		
		/// <summary>
		/// Reverses AnsiStringOfString by delegating to StringOfBytes.
		/// </summary>
		public static string StringOfAnsiString(byte[] Source)
        {
			string Result;
			Result = StringOfBytes(Source);
			return Result;
		}
		
		/// <summary>
		/// Returns a new array with the same contents as Str, so changes to the result do not reach
		/// the input; a null Str gives a zero-length array and a zero-byte move.
		/// </summary>
		public static byte[] BytesOfAnsiString(byte[] Str)
        {
			int L;
			if (Str != null)
				L = Str.Length;
			else
				L = 0;
			byte[] Result = default(byte[]);
			SetLength(ref Result, L);
			SBMove(Str, 0, Result, 0, (Str != null ? Str.Length : 0));
			return Result;
		}
		
		public static byte[] GetByteArrayFromByte(byte Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 1);
			Result[0] = Value;
			return Result;
		}
		
		/// <summary>
		/// Position must lie in 0..Length-1. A null Dest counts as length 0, so it always throws;
		/// the exception's last argument is the highest valid position.
		/// </summary>
		public static void GetByteArrayFromByte(byte Value, byte[] Dest, int Position)
        {
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0))
				Dest[Position] = Value;
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 1);
		}
		
		public static byte[] GetByteArrayFromBytes(byte Value1, byte Value2)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 2);
			Result[0] = Value1;
			Result[1] = Value2;
			return Result;
		}
		
		public static void GetByteArrayFromBytes(byte Value1, byte Value2, byte[] Dest, int Position)
        {
			// Both bytes must fit, so Position may be at most Length - 2. For example, a 4-byte
			// Dest accepts positions 0 to 2 and rejects 3, and the exception reports 2 as the
			// upper limit.
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 1)
            {
				Dest[Position] = Value1;
				Dest[Position + 1] = Value2;
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 2);
		}
		
		public static byte[] GetByteArrayFromBytes(byte Value1, byte Value2, byte Value3)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 3);
			Result[0] = Value1;
			Result[1] = Value2;
			Result[2] = Value3;
			return Result;
		}
		
		public static void GetByteArrayFromBytes(byte Value1, byte Value2, byte Value3, byte[] Dest, int Position)
        {
			// All three bytes must fit, so Position may be at most Length - 3, which is the limit
			// the exception reports.
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 2)
            {
				Dest[Position] = Value1;
				Dest[Position + 1] = Value2;
				Dest[Position + 2] = Value3;
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 3);
		}
		
		/// <summary>
		/// Little-endian puts the low byte first, so 0x1234 becomes [0x34, 0x12].
		/// </summary>
		public static byte[] GetByteArrayFromWordLE(ushort Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 2);
			Result[0] = (byte)(Value & 0xFF);
			Result[1] = (byte)(Value >> 8);
			return Result;
		}
		
		public static void GetByteArrayFromWordLE(ushort Value, byte[] Dest, int Position)
        {
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 1)
            {
				Dest[Position + 0] = (byte)(Value & 0xFF);
				Dest[Position + 1] = (byte)(Value >> 8);
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 2);
		}
		
		/// <summary>
		/// Big-endian puts the high byte first, so 0x1234 becomes [0x12, 0x34].
		/// </summary>
		public static byte[] GetByteArrayFromWordBE(ushort Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 2);
			Result[0] = (byte)(Value >> 8);
			Result[1] = (byte)(Value & 0xFF);
			return Result;
		}
		
		public static void GetByteArrayFromWordBE(ushort Value, byte[] Dest, int Position)
        {
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 1)
            {
				Dest[Position + 0] = (byte)(Value >> 8);
				Dest[Position + 1] = (byte)(Value & 0xFF);
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 2);
		}
		
		/// <summary>
		/// Byte i holds bits 8*i to 8*i+7, so 0x11223344 becomes [0x44, 0x33, 0x22, 0x11]. The
		/// high-to-low order of the assignments has no effect on the result.
		/// </summary>
		public static byte[] GetByteArrayFromDWordLE(uint Value)
        {
			byte[] Result = default(byte[]);

			SetLength(ref Result, 4);
			Result[3] = (byte)((Value >> 24) & 0xFF);
			Result[2] = (byte)((Value >> 16) & 0xFF);
			Result[1] = (byte)((Value >> 8) & 0xFF);
			Result[0] = (byte)((Value & 0xFF));
			return Result;
		}
		
		public static void GetByteArrayFromDWordLE(uint Value, byte[] Dest, int Position)
        {
			// Four bytes must fit, so Position may be at most Length - 4; an 8-byte Dest accepts 0
			// to 4.
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 3)
            {
				Dest[Position + 3] = (byte)((Value >> 24) & 0xFF);
				Dest[Position + 2] = (byte)((Value >> 16) & 0xFF);
				Dest[Position + 1] = (byte)((Value >> 8) & 0xFF);
				Dest[Position + 0] = (byte)((Value & 0xFF));
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 4);
		}
		
		/// <summary>
		/// The reverse of the LE layout: 0x11223344 becomes [0x11, 0x22, 0x33, 0x44].
		/// </summary>
		public static byte[] GetByteArrayFromDWordBE(uint Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 4);
			Result[0] = (byte)((Value >> 24) & 0xFF);
			Result[1] = (byte)((Value >> 16) & 0xFF);
			Result[2] = (byte)((Value >> 8) & 0xFF);
			Result[3] = (byte)((Value & 0xFF)); 
			return Result;
		}
		
		public static void GetByteArrayFromDWordBE(uint Value, byte[] Dest, int Position)
        {
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 3)
            {
				Dest[Position + 0] = (byte)((Value >> 24) & 0xFF);
				Dest[Position + 1] = (byte)((Value >> 16) & 0xFF);
				Dest[Position + 2] = (byte)((Value >> 8) & 0xFF);
				Dest[Position + 3] = (byte)((Value & 0xFF));
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 4);
		}
		
		/// <summary>
		/// Bytes 0 to 4 come from shifts of 0, 8, 16, 24 and 32 bits, and the top three bytes use
		/// the shift amounts held in the SB_SWS_C_ constants. Because Value is a signed long,
		/// &gt;&gt; sign-extends, but the &amp; 0xFF mask keeps only the eight bits of each byte.
		/// </summary>
		public static byte[] GetByteArrayFromInt64LE(long Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 8);
			Result[7] = (byte)((Value >> SB_SWS_C_6DE9C978) & 0xFF);
			Result[6] = (byte)((Value >> SB_SWS_C_7977C858) & 0xFF);
			Result[5] = (byte)((Value >> SB_SWS_C_6732027F) & 0xFF);
			Result[4] = (byte)((Value >> 32) & 0xFF);
			Result[3] = (byte)((Value >> 24) & 0xFF);
			Result[2] = (byte)((Value >> 16) & 0xFF);
			Result[1] = (byte)((Value >> 8) & 0xFF);
			Result[0] = (byte)((Value & 0xFF));
			return Result;
		}
		
		public static void GetByteArrayFromInt64LE(long Value, byte[] Dest, int Position)
        {
			// All eight bytes must fit, so Position may be at most Length - 8.
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 7)
            {
				Dest[Position + 7] = (byte)((Value >> SB_SWS_C_6DE9C978) & 0xFF);
				Dest[Position + 6] = (byte)((Value >> SB_SWS_C_7977C858) & 0xFF);
				Dest[Position + 5] = (byte)((Value >> SB_SWS_C_6732027F) & 0xFF);
				Dest[Position + 4] = (byte)((Value >> 32) & 0xFF);
				Dest[Position + 3] = (byte)((Value >> 24) & 0xFF);
				Dest[Position + 2] = (byte)((Value >> 16) & 0xFF);
				Dest[Position + 1] = (byte)((Value >> 8) & 0xFF);
				Dest[Position + 0] = (byte)((Value & 0xFF));
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 8);
		}
		
		/// <summary>
		/// Mirrors the LE form: Result[0] takes the byte that the LE form stores in Result[7], and
		/// so on down to Result[7], which takes the low byte.
		/// </summary>
		public static byte[] GetByteArrayFromInt64BE(long Value)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 8);
			Result[0] = (byte)((Value >> SB_SWS_C_6DE9C978) & 0xFF);
			Result[1] = (byte)((Value >> SB_SWS_C_7977C858) & 0xFF);
			Result[2] = (byte)((Value >> SB_SWS_C_6732027F) & 0xFF);
			Result[3] = (byte)((Value >> 32) & 0xFF);
			Result[4] = (byte)((Value >> 24) & 0xFF);
			Result[5] = (byte)((Value >> 16) & 0xFF);
			Result[6] = (byte)((Value >> 8) & 0xFF);
			Result[7] = (byte)((Value & 0xFF));
			return Result;
		}
		
		public static void GetByteArrayFromInt64BE(long Value, byte[] Dest, int Position)
        {
			if (Position >= 0 && Position < (Dest != null ? Dest.Length : 0) - 7)
            {
				Dest[Position + 0] = (byte)((Value >> SB_SWS_C_6DE9C978) & 0xFF);
				Dest[Position + 1] = (byte)((Value >> SB_SWS_C_7977C858) & 0xFF);
				Dest[Position + 2] = (byte)((Value >> SB_SWS_C_6732027F) & 0xFF);
				Dest[Position + 3] = (byte)((Value >> 32) & 0xFF);
				Dest[Position + 4] = (byte)((Value >> 24) & 0xFF);
				Dest[Position + 5] = (byte)((Value >> 16) & 0xFF);
				Dest[Position + 6] = (byte)((Value >> 8) & 0xFF);
				Dest[Position + 7] = (byte)((Value & 0xFF));
			}
			else
				throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Position, (Dest != null ? Dest.Length : 0) - 8);
		}
		
		/// <summary>
		/// SBStrToBool reverses this mapping. It gives true only for a string that StringEquals
		/// matches to SB_BOOL_TRUE, so SB_BOOL_FALSE and any other text give false.
		/// </summary>
		public static string SBBoolToStr(bool B)
		{
			string Result;
			if (B)
				Result = SB_BOOL_TRUE;
			else
				Result = SB_BOOL_FALSE;
			
			return Result;
		}
		
		public static bool SBStrToBool(String S)
		{
			bool Result;
			if (StringEquals(S, SB_BOOL_TRUE))
				Result = true;
			else
				Result = false;
			
			return Result;
		}

        /// <summary>
        /// Null or empty input returns a new zero-length array, not null, and skips the encoder.
        /// </summary>
        public static byte[] BytesOf(String Value)
        {
            byte[] Result;

            if (Value?.Length > 0)
                Result = AnsiEncoding.GetBytes(Value);
            else
            {
                Result = EmptyArray();
            }

            return Result;
        }

        /// <summary>
        /// Returns a copy, so the caller can change the result without affecting Value. Null gives
        /// an empty array through CloneArray.
        /// </summary>
        public static byte[] BytesOf(byte[] Value)
        {
            return CloneArray(Value);
        }

        /// <summary>
        /// Goes through the string overload, so the number of bytes depends on how AnsiEncoding
        /// encodes that character.
        /// </summary>
        public static byte[] BytesOf(char Value)
        {
            return BytesOf(new string(Value, 1));
        }

        public static byte[] BytesOf(byte Value)
        {
            return new byte[] { Value };
        }

        /// <summary>
        /// Reverses BytesOf(String) using the same AnsiEncoding; null or empty input gives "".
        /// </summary>
        public static String StringOf(byte[] Bytes)
        {
            String Result;

            if (Bytes?.Length > 0)
                Result = AnsiEncoding.GetString(Bytes, 0, Bytes.Length);
            else
                Result = "";

            return Result;
        }

        /// <summary>
        /// Decodes UTF-16 little-endian, two bytes per code unit; null or empty input gives "".
        /// </summary>
        public static string WideStringOf(byte[] Value)
        {
            string Result;

            if (Value?.Length > 0)
                Result = System.Text.Encoding.Unicode.GetString(Value, 0, Value.Length);
            else
                Result = "";

            return Result;
        }

        /// <summary>
        /// Reverses WideStringOf; null or empty input gives a new empty array.
        /// </summary>
        public static byte[] WideBytesOf(String Value)
        {
            if (Value?.Length > 0)
                return System.Text.Encoding.Unicode.GetBytes(Value);
            else
                return EmptyArray();
        }		
		
		/// <summary>
		/// Returns the whole stream from offset 0 whatever the current position is. The size comes
		/// from Stream.Length cast to int.
		/// </summary>
		public static byte[] GetMemoryStreamBuffer(MemoryStream Stream)
		{
			long OldPosition;
			
			byte[] Result = default(byte[]);
			
			SetLength(ref Result, (int)Stream.Length);
			OldPosition = Stream.Position;
			
			try
			{
				Stream.Position = 0;
				Stream.Read(Result, 0, Result?.Length ?? 0);
			}
			finally
			{
				// Restoring the position in finally leaves the caller's stream position unchanged
				// even if Read throws.
				Stream.Position = OldPosition;
			}
			return Result;
		}
		
		public static byte[] EmptyAnsiString()
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, 0);
			return Result;
		}
		
		/// <summary>
		/// This and the other Empty* factories allocate a new zero-length array on each call.
		/// </summary>
		public static byte[] EmptyArray()
        {
			return new byte[0];
		}
		
		public static sbyte[] EmptyShortIntArray()
        {
			return new sbyte[0];
		}
		
		public static byte[] EmptyByteArray()
        {
			return new byte[0];
		}
		
		public static short[] EmptySmallIntArray()
        {
			return new short[0];
		}
		
		public static ushort[] EmptyWordArray()
        {
			return new ushort[0];
		}
		
		public static int[] EmptyIntegerArray()
        {
			return new int[0];
		}
		
		public static uint[] EmptyUInt32Array()
        {
			return new uint[0];
		}
		
		public static long[] EmptyInt64Array()
        {
			return new long[0];
		}
		
		public static ulong[] EmptyUInt64Array()
        {
			return new ulong[0];
		}
		
		public static IntPtr[] EmptyIntPtrArray()
        {
			return new IntPtr[0];
		}
		
		public static char[] EmptyCharArray()
        {
			return new char[0];
		}
		
		public static bool[] EmptyBooleanArray()
        {
			return new bool[0];
		}
		
		public static byte[][] EmptyArrayOfByteArray()
        {
			return new byte[0][];
		}
		
		public static string[] EmptyStringArray()
        {
			return new string[0];
		}
		
		public static object[] EmptyObjectArray()
        {
			return new object[0];
		}
		
		/// <summary>
		/// A null input counts as empty, and the result is always a new array. For example, [1,2]
		/// and [3] give a length-3 array; Buf1 is copied to offset 0 and Buf2 to offset Len1 = 2,
		/// giving [1,2,3].
		/// </summary>
		public static byte[] SBConcatArrays(byte[] Buf1, byte[] Buf2)
		{
			int Len1 = Buf1?.Length ?? 0;
			int Len2 = Buf2?.Length ?? 0;

			var Result = new byte[Len1 + Len2];

			if (Len1 > 0)
				SBMove(Buf1, 0, Result, 0, Len1);

			if (Len2 > 0)
				SBMove(Buf2, 0, Result, Len1, Len2);

			return Result;
		}
		
		/// <summary>
		/// The parts are copied to offsets 0, Len1 and Len1+Len2 in turn; null parts add nothing.
		/// </summary>
		public static byte[] SBConcatArrays(byte[] Buf1, byte[] Buf2, byte[] Buf3)
		{
			int Len1 = Buf1?.Length ?? 0;
			int Len2 = Buf2?.Length ?? 0;
			int Len3 = Buf3?.Length ?? 0;

			var Result = new byte[Len1 + Len2 + Len3];

			if (Len1 > 0)
				SBMove(Buf1, 0, Result, 0, Len1);
			if (Len2 > 0)
				SBMove(Buf2, 0, Result, Len1, Len2);
			if (Len3 > 0)
				SBMove(Buf3, 0, Result, Len1 + Len2, Len3);

			return Result;
		}
		
		/// <summary>
		/// The single byte goes at index Len1, so a null or empty Buf1 gives the one-element array
		/// [Buf2].
		/// </summary>
		public static byte[] SBConcatArrays(byte[] Buf1, byte Buf2)
		{
			int Len1 = Buf1?.Length ?? 0;
			var Result = new byte[Len1 + 1];

			if (Len1 > 0)
				System.Buffer.BlockCopy(Buf1, 0, Result, 0, Len1);

			Result[Len1] = Buf2;
			return Result;
		}
		
		/// <summary>
		/// Buf1 goes at index 0 and Buf2, if not empty, starts at offset 1.
		/// </summary>
		public static byte[] SBConcatArrays(byte Buf1, byte[] Buf2)
		{
			int Len2 = Buf2?.Length ?? 0;
			var Result = new byte[1 + Len2];

			Result[0] = Buf1;

			if (Len2 > 0)
				System.Buffer.BlockCopy(Buf2, 0, Result, 1, Len2);

			return Result;
		}

		/// <summary>
		/// The two bytes take indices 0 and 1, and Buf3 starts at offset 2.
		/// </summary>
		public static byte[] SBConcatArrays(byte Buf1, byte Buf2, byte[] Buf3)
		{
			int Len3 = Buf3?.Length ?? 0;
			var Result = new byte[2 + Len3];

			Result[0] = Buf1;
			Result[1] = Buf2;

			if (Len3 > 0)
				SBMove(Buf3, 0, Result, 2, Len3);
			return Result;
		}
		
		/// <summary>
		/// Len1 is fixed at 1 because the first part is a single byte, so Buf2 starts at 1 and Buf3
		/// at 1 + Len2.
		/// </summary>
		public static byte[] SBConcatArrays(byte Buf1, byte[] Buf2, byte[] Buf3)
		{
			int Len1 = 1;
			int Len2 = Buf2?.Length ?? 0;
			int Len3 = Buf3?.Length ?? 0;

			var Result = new byte[Len1 + Len2 + Len3];
			Result[0] = Buf1;

			if (Len2 > 0)
				SBMove(Buf2, 0, Result, 0 + Len1, Len2);

			if (Len3 > 0)
				SBMove(Buf3, 0, Result, 0 + Len1 + Len2, Len3);

			return Result;
		}

		/// <summary>
		/// The two trailing bytes go at Len1 and Len1+1 after the copied Buf1.
		/// </summary>
		public static byte[] SBConcatArrays(byte[] Buf1, byte Buf2, byte Buf3)
		{
			int Len1 = Buf1?.Length ?? 0;
			var Result = new byte[Len1 + 2];

			if (Len1 > 0)
				SBMove(Buf1, 0, Result, 0, Len1);

			Result[Len1] = Buf2;
			Result[Len1+1] = Buf3;

			return Result;
		}

		/// <summary>
		/// Works in two passes. The first sums all lengths so the result is allocated once, and the
		/// second copies each array at the running offset j. For example, [[1,2], null, [3]] gives
		/// total 3; the null entry has length 0 and leaves j at 2, so [3] lands at offset 2. A null
		/// Arrays gives an empty array.
		/// </summary>
		public static byte[] SBConcatMultipleArrays(byte[][] Arrays)
        {
			int i, j;
			int Len = 0;
			
			if (Arrays != null)
            {
				for (i = 0; i < Arrays.Length; i++)
                {
					Len = Len + (Arrays[i]?.Length ?? 0);
				}
			}
			
			var Result = new byte[Len];
			j = 0;
			
			if (Arrays != null)
            {
				for (i = 0; i < Arrays.Length; i++)
                {
					// Len is reused here as the current array's length, after holding the total in
					// the first pass.
					Len = Arrays[i]?.Length ?? 0;
					SBMove(Arrays[i], 0, Result, j, Len);
					j = j + Len;
				}
			}
			
			return Result;
		}

		/// <summary>
		/// Null and empty both give a new zero-length array; otherwise all elements are copied into
		/// a new array.
		/// </summary>
		public static byte[] CloneArray(byte[] Arr)
        {
			byte[] Result = default(byte[]);
			
			if (Arr == null || Arr.Length == 0)
				SetLength(ref Result, 0);
			else
            {
				SetLength(ref Result, Arr.Length);
				if (Arr.Length > 0)
					SBMove(Arr, 0, Result, 0, Arr.Length);
			}
			
			return Result;
		}
		
		public static byte[] CloneArray(byte[] Arr, int StartIndex, int Count)
        {
			byte[] Result = default(byte[]);
			
			// A null Arr or Count 0 returns empty before StartIndex is checked, so a bad
			// StartIndex does not throw in that case.
			if (Arr == null || Count == 0)
				SetLength(ref Result, 0);
            else
            {
				// StartIndex equal to Arr.Length passes this check and then gives Count 0 and an
				// empty result. The exception still reports Length - 1 as the bound.
				if (StartIndex < 0 || StartIndex > (Arr != null ? Arr.Length : 0))
					throw new SBBaseClasses.EElOutOfBoundsError(0, SArrayStartOutOfBounds, StartIndex, (Arr != null ? Arr.Length : 0) - 1);

				// Count is clipped to the bytes left after StartIndex. For example, Arr length 10,
				// StartIndex 7 and Count 5 give Count 3, which copies indices 7 to 9.
				if (Count > (Arr?.Length ?? 0) - StartIndex)
					Count = (Arr?.Length ?? 0) - StartIndex;

				SetLength(ref Result, Count);

				if (Count > 0)
					SBMove(Arr, StartIndex, Result, 0, Count);
			}

			return Result;
		}

        /// <summary>
        /// Element-by-element copy sized from Arr, so a null Arr gives an empty array and the loop
        /// does not run.
        /// </summary>
        public static int[] CloneArray(int[] Arr)
        {
			int i;
			int[] Result = default(int[]);
			SetLength(ref Result, Arr?.Length ?? 0);
			
			for (i = 0; i <= (Result?.Length ?? 0) - 1; i++)
            {
				Result[i] = Arr[i];
			}
			
			return Result;
		}
		
		public static uint[] CloneArray(uint[] Arr)
        {
			int i;
			uint[] Result = default(uint[]);
			SetLength(ref Result, Arr?.Length ?? 0);
			
			for (i = 0; i <= (Result?.Length ?? 0) - 1; i++)
            {
				Result[i] = Arr[i];
			}
			
			return Result;
		}
		
		/// <summary>
		/// Copies the references; strings are immutable, so sharing them between the arrays has no
		/// visible effect.
		/// </summary>
		public static string[] CloneArray(string[] Arr)
        {
			int i;
			string[] Result = default(string[]);
			SetLength(ref Result, Arr?.Length ?? 0);
			
			for (i = 0; i <= (Result?.Length ?? 0) - 1; i++)
            {
				Result[i] = Arr[i];
			}
			
			return Result;
		}
		
		/// <summary>
		/// Copies Size bytes from unmanaged memory at Arr into a new managed array; when Size is 0,
		/// Marshal.Copy is skipped and Arr is not read.
		/// </summary>
		internal static byte[] CloneArray(IntPtr Arr, int Size)
        {
			byte[] Result = default(byte[]);
			SetLength(ref Result, Size);

			if (Size > 0)
				Marshal.Copy(Arr, Result, 0, Size);

			return Result;
		}

		/// <summary>
		/// An empty or null Substr matches any Buffer, including null, and a Substr longer than
		/// Buffer never matches. For example, with Buffer length 5 and Substr length 2, CompareMem
		/// compares from Buffer offset 3.
		/// </summary>
		public static bool ArrayEndsWith(byte[] Buffer, byte[] Substr)
        {
			int BufferLen = Buffer?.Length ?? 0;
			int SubstrLen = Substr?.Length ?? 0;
			bool Result;
			
			if (SubstrLen <= BufferLen)
            {
				if (SubstrLen > 0)
					Result = CompareMem(Buffer, BufferLen - SubstrLen, Substr, 0, SubstrLen);
				else
					Result = true;
			}
			else
				Result = false;
			
			return Result;
		}

		/// <summary>
		/// Tries four parsers in a fixed order: UTCTimeToDateTime with true, then with false, then
		/// GeneralizedTimeToDateTime, then RFC822. The first result whose DateTimeToOADate is
		/// nonzero is returned with true. If all four fail, the method returns false and ADateTime
		/// holds the RFC822 parser's result.
		/// </summary>
		public static bool DateStrToDate(string Time, ref DateTime ADateTime)
		{
			bool Result;
			ADateTime = UTCTimeToDateTime(Time, true);
			Result = (DateTimeToOADate(ADateTime) != 0);

			if (Result)
				return Result;

			ADateTime = UTCTimeToDateTime(Time, false);
			Result = (DateTimeToOADate(ADateTime) != 0);

			if (Result)
				return Result;

			ADateTime = GeneralizedTimeToDateTime(Time);
			Result = (DateTimeToOADate(ADateTime) != 0);

			if (Result)
				return Result;

			Result = ParseRFC822TimeString(Time, ref ADateTime);

			if (Result)
				return Result;

			return Result;
		}
		
		/// <summary>
		/// Uses the same convention as DateStrToDate: a parsed value whose DateTimeToOADate is zero
		/// counts as failure.
		/// </summary>
		public static bool ParseRFC822TimeString(string RFC822TimeString, ref DateTime ADateTime)
		{
			bool Result;
			ADateTime = RFC822TimeToDateTime(RFC822TimeString);
			Result = !(DateTimeToOADate(ADateTime) == 0);
			return Result;
		}
    }
}
