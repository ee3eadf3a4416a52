/*
 * Static helpers for fixed-width values and byte arrays, plus thin wrappers over System.DateTime.
 * They read digests from byte arrays, write integers into byte buffers, and trim, pad, fill, slice
 * and compare byte arrays. The integer writers here put the most significant byte first, while the
 * digest readers use the little-endian dword and int64 readers of this class. Bounds checks
 * usually measure a null array as length zero, then either return false or an empty result, or
 * throw EElOutOfBoundsError or EZalreNoError. The methods keep no shared state and need no call
 * order; most copies go through SBMove.
 */
using System;
using SBBaseClasses;
using SBMath;
using SBTypes;

namespace SBUtils {
	public partial class __Global {
		#region Methods
		/// <summary>
		/// Reads ten little-endian 32-bit words from Position onward into the caller's digest. It
		/// returns false and leaves Digest unchanged when Position is negative or fewer than
		/// SB_SWS_C_6732027F bytes remain, and a null Binary counts as length zero.
		/// </summary>
		public static bool ByteArrayToDigest320(byte[] Binary, int Position, ref TMessageDigest320 Digest) {
            bool retval;
            if ((Position >= 0) && (((Binary == null) ? 0 : Binary.Length) - Position >= SB_SWS_C_6732027F)) {
				Digest.A1 = GetDWordLEFromByteArray(Binary, Position + 0);
				Digest.B1 = GetDWordLEFromByteArray(Binary, Position + 4);
				Digest.C1 = GetDWordLEFromByteArray(Binary, Position + 8);
				Digest.D1 = GetDWordLEFromByteArray(Binary, Position + 12);
				Digest.E1 = GetDWordLEFromByteArray(Binary, Position + 16);
				Digest.A2 = GetDWordLEFromByteArray(Binary, Position + 20);
				Digest.B2 = GetDWordLEFromByteArray(Binary, Position + 24);
				Digest.C2 = GetDWordLEFromByteArray(Binary, Position + 28);
				Digest.D2 = GetDWordLEFromByteArray(Binary, Position + 32);
				Digest.E2 = GetDWordLEFromByteArray(Binary, Position + SB_SWS_C_BD8DC442);
				retval = true;
			} else {
                retval = false;
            }
            return retval;
        }
		/// <summary>
		/// Same scheme as the 320-bit reader, with six little-endian 64-bit values at 8-byte steps,
		/// guarded by SB_SWS_C_7977C858 remaining bytes.
		/// </summary>
		public static bool ByteArrayToDigest384(byte[] Binary, int Position, ref TMessageDigest384 Digest) {
            bool retval;
            if ((Position >= 0) && (((Binary == null) ? 0 : Binary.Length) - Position >= SB_SWS_C_7977C858)) {
				Digest.A = GetInt64LEFromByteArray(Binary, Position + 0);
				Digest.B = GetInt64LEFromByteArray(Binary, Position + 8);
				Digest.C = GetInt64LEFromByteArray(Binary, Position + 16);
				Digest.D = GetInt64LEFromByteArray(Binary, Position + 24);
				Digest.E = GetInt64LEFromByteArray(Binary, Position + 32);
				Digest.F = GetInt64LEFromByteArray(Binary, Position + SB_SWS_C_6732027F);
				retval = true;
			} else {
                retval = false;
            }
            return retval;
        }
		/// <summary>
		/// Needs 4 * 16 = 64 bytes from Position for eight 64-bit values. For example, a 70-byte
		/// array passes at Position 6 (64 remain) and fails at Position 7 (63 remain).
		/// </summary>
		public static bool ByteArrayToDigest512(byte[] Binary, int Position, ref TMessageDigest512 Digest) {
            bool retval;
            if ((Position >= 0) && (((Binary == null) ? 0 : Binary.Length) - Position >= (4 * 16))) {
				Digest.A1 = GetInt64LEFromByteArray(Binary, Position + 0);
				Digest.B1 = GetInt64LEFromByteArray(Binary, Position + 8);
				Digest.C1 = GetInt64LEFromByteArray(Binary, Position + 16);
				Digest.D1 = GetInt64LEFromByteArray(Binary, Position + 24);
				Digest.A2 = GetInt64LEFromByteArray(Binary, Position + 32);
				Digest.B2 = GetInt64LEFromByteArray(Binary, Position + SB_SWS_C_6732027F);
				Digest.C2 = GetInt64LEFromByteArray(Binary, Position + SB_SWS_C_7977C858);
				Digest.D2 = GetInt64LEFromByteArray(Binary, Position + SB_SWS_C_6DE9C978);
				retval = true;
			} else {
                retval = false;
			}
			return retval;
		}
		/// <summary>
		/// Converts the whole buffer; a null buffer is passed on with Count 0.
		/// </summary>
		public static void PointerToLInt(ref TLInt B, byte[] ByteBuf) {
			PointerToLInt(ref B, ByteBuf, 0, (ByteBuf == null) ? 0 : ByteBuf.Length);
		}
		/// <summary>
		/// Copies the Count bytes at StartIndex into a fresh array, then passes that copy and its
		/// length to the three-argument overload. With Count 0 the copy is empty and SBMove does
		/// nothing.
		/// </summary>
		public static void PointerToLInt(ref TLInt B, byte[] ByteBuf, int StartIndex, int Count) {
			byte[] sbByteBuf = new byte[Count];
			SBMove(ByteBuf, StartIndex, sbByteBuf, 0, Count);
			PointerToLInt(ref B, sbByteBuf, ((sbByteBuf == null) ? 0 : sbByteBuf.Length));
		}
		/// <summary>
		/// Count is in-out: on entry it is the room available at StartIndex, on exit the size of
		/// B's encoding. If the encoding is larger (say 12 bytes with Count 10), Count becomes 12,
		/// Buf is untouched and the result is false, so a caller can retry with a large enough
		/// buffer.
		/// </summary>
		public static bool LIntToPointer(TLInt B, ref byte[] Buf, int StartIndex, ref int Count) {
            byte[] bufTemp = null;
            LIntToPointer(B, ref bufTemp);
			if (((bufTemp == null) ? 0 : bufTemp.Length) > Count) {
				Count = (bufTemp == null) ? 0 : bufTemp.Length;
				return false;
			} else {
				Count = (bufTemp == null) ? 0 : bufTemp.Length;
				SBMove(bufTemp, 0, Buf, StartIndex, Count);
			}
			return true;
		}
		/// <summary>
		/// Writes Value big-endian, so 0x1234 becomes {0x12, 0x34}. A Buffer that is null or not
		/// exactly 2 long is replaced by a new array, so a longer caller array is never written
		/// into.
		/// </summary>
		public static void SwapUInt16(ushort Value, ref byte[] Buffer) {
			if ((Buffer == null) || (Buffer.Length != 2)) {
				Buffer = new byte[2];
			}
			Buffer[0] = (byte)(Value >> 8);
			Buffer[1] = (byte)Value;
		}
		/// <summary>
		/// Writes two big-endian bytes at Index and advances Index by 2, so repeated calls append
		/// one after another. It throws EZalreNoError when Index is negative or fewer than 2 bytes
		/// remain.
		/// </summary>
		public static void SwapUInt16(ushort Value, ref byte[] Buffer, ref int Index) {
			if ((Index < 0) || (((Buffer == null) ? 0 : Buffer.Length) < (Index + 2))) {
				throw new EZalreNoError(SArrayIndexOutOfBounds);
			}
			Buffer[Index] = (byte)(Value >> 8);
			Buffer[Index + 1] = (byte)Value;
			Index += 2;
		}
		/// <summary>
		/// 4-byte form of the replacing overload; any Buffer whose length is not exactly 4 is
		/// swapped for a new array.
		/// </summary>
		public static void SwapUInt32(uint Value, ref byte[] Buffer) {
			if ((Buffer == null) || (Buffer.Length != 4)) {
				Buffer = new byte[4];
			}
			Buffer[0] = (byte)(Value >> 24);
			Buffer[1] = (byte)(Value >> 16);
			Buffer[2] = (byte)(Value >> 8);
			Buffer[3] = (byte)Value;
		}
		/// <summary>
		/// Throws EElOutOfBoundsError with the requested range Index..Index+3 and the last valid
		/// index, otherwise writes big-endian and advances Index by 4.
		/// </summary>
		public static void SwapUInt32(uint Value, ref byte[] Buffer, ref int Index) {
			if ((Index < 0) || (((Buffer == null) ? 0 : Buffer.Length) < (Index + 4))) {
				throw new EElOutOfBoundsError(0, SArrayRangeOutOfBounds, Index, Index + 3, (((Buffer == null) ? 0 : Buffer.Length) - 1));
			}
			Buffer[Index] = (byte)(Value >> 24);
			Buffer[Index + 1] = (byte)(Value >> 16);
			Buffer[Index + 2] = (byte)(Value >> 8);
			Buffer[Index + 3] = (byte)Value;
			Index += 4;
		}
		//Swap least significant bytes of Integer, a decreasing quantity of bytes
		//depending on magnitude of Int
		public static byte[] SwapSomeInt(int Value) {
			// Uses the fewest big-endian bytes the magnitude needs, picked by the thresholds
			// below. For example, 70000 (0x011170) is above 65535 and gives {0x01, 0x11, 0x70}. A
			// negative value falls through to the last branch and keeps only its low byte, so -1
			// gives {0xFF}.
			byte[] retval = new byte[0];
			if (Value > 16777215) {
				retval = new byte[4];
				retval[0] = (byte)((Value >> 24) & 255);
				retval[1] = (byte)((Value >> 16) & 255);
				retval[2] = (byte)((Value >> 8) & 255);
				retval[3] = (byte)(Value & 255);
			} else if (Value > 65535) {
				retval = new byte[3];
				retval[0] = (byte)((Value >> 16) & 255);
				retval[1] = (byte)((Value >> 8) & 255);
				retval[2] = (byte)(Value & 255);
			} else if (Value > 255) {
				Array.Resize(ref retval, 2);
				retval[0] = (byte)((Value >> 8) & 255);
				retval[1] = (byte)(Value & 255);
			} else {
				Array.Resize(ref retval, 1);
				retval[0] = (byte)(Value & 255);
			}
			return retval;
		}

		//Swap places for bytes of given array
		public static byte[] RotateInteger(byte[] Value) {
			// Returns a reversed copy, so {1, 2, 3} gives {3, 2, 1}; the input is not changed.
			// With null or empty input, loopTo is -1, the loop never runs and the result is empty.
			int length = (Value == null) ? 0 : Value.Length;
			int i;
			int loopTo;
			int indexFor;
			byte[] retval = new byte[0];
			Array.Resize(ref retval, length);
			indexFor = length - 1;
			loopTo = indexFor;
			for (i = 0; i <= loopTo; i++) {
				retval[i] = Value[length - i - 1];
			}
			return retval;
		}

		//Removes non-informative zero-bytes from given array 
		public static byte[] TrimZeros(byte[] Value) {
			// Skips leading zero bytes only; {0, 0, 5, 0} gives {5, 0}. For all-zero input, i
			// reaches Length and the clone length is 0.
			int i = 0;
			int Length = (Value == null) ? 0 : Value.Length;
			while ((i < Length) && (Value[i] == 0)) {
				i++;
			}
			byte[] retval = CloneArray(Value, i, Length - i);
			return retval;
		}

		/// <summary>
		/// Builds a Size-byte array and fills it with zero through the byte FillChar overload.
		/// </summary>
		public static byte[] ZeroArray(int Size) {
			byte[] retval = new byte[0];
			Array.Resize(ref retval, Size);
			FillChar(retval, Size, 0);
			return retval;
		}

		/// <summary>
		/// Only a negative Index throws. Size is clipped to the bytes left after Index, so with a
		/// 10-byte Arr, Index 8 and Size 5 the result has 2 bytes. If nothing is left, the result
		/// is empty instead of an error.
		/// </summary>
		public static byte[] SubArray(byte[] Arr, int Index, int Size) {
			if (Index < 0) {
				throw new EElOutOfBoundsError(0, SArrayRangeOutOfBounds, Index, Index + Size - 1, (((Arr == null) ? 0 : Arr.Length) - 1));
			}
			// The long overload of Min lets Length - Index be compared without the caller casting,
			// and the result is cast back to int.
			Size = (int)Min((long)Size, (long)((Arr == null) ? 0 : Arr.Length) - Index);
			byte[] retval = new byte[0];
			if (Size > 0) {
				Array.Resize(ref retval, Size);
				SBMove(Arr, Index, retval, 0, Size);
			} else {
				Array.Resize(ref retval, 0);
			}
			return retval;
		}
		public static void SwapObjectReferences(ref object O1, ref object O2) {
			object tmp = O1;
			O1 = O2;
			O2 = tmp;
		}

		public static uint Min(uint A, uint B) {
			uint retval;
			if (A < B) {
				retval = A;
			} else {
				retval = B;
			}
			return retval;
		}
		public static long Min(long A, long B) {
			long retval;
			if (A < B) {
				retval = A;
			} else {
				retval = B;
			}
			return retval;
		}
		public static uint Max(uint A, uint B) {
			uint retval;
			if (A > B) {
				retval = A;
			} else {
				retval = B;
			}
			return retval;
		}
		public static long Max(long A, long B) {
			long retval;
			if (A > B) {
				retval = A;
			} else {
				retval = B;
			}
			return retval;
		}

		/// <summary>
		/// When either argument is NaN the comparison is false, so B is returned.
		/// </summary>
		public static double Max(double A, double B)
        {
            return (A > B) ? A : B;
		}
		/// <summary>
		/// A DateTime counts as empty when its OLE Automation date is 0, which is the value
		/// EmptyDateTime builds.
		/// </summary>
		public static bool IsEmptyDateTime(System.DateTime DT) {
			bool retval;
			retval = DateTimeToOADate(DT) == 0;
			return retval;
		}
		public static System.DateTime EmptyDateTime() {
			System.DateTime retval;
			retval = DateTimeFromOADate(0);
			return retval;
		}
		/// <summary>
		/// A zero or negative Size returns at once. Otherwise Buffer.BlockCopy copies bytes and
		/// throws its own exceptions for null arrays or ranges out of bounds. byte[] arguments bind
		/// to this overload rather than the System.Array one.
		/// </summary>
		public static void SBMove(byte[] Src, int SrcOffset, byte[] Dst, int DstOffset, int Size) {
			if (Size <= 0) {
				return;
			}
			System.Buffer.BlockCopy(Src, SrcOffset, Dst, DstOffset, Size);
		}
		/// <summary>
		/// Only a Size of exactly 0 skips the copy. Null arrays raise EZalreNoError before
		/// BlockCopy runs, and a negative Size reaches BlockCopy, which throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static void SBMove(System.Array Src, int SrcOffset, System.Array Dst, int DstOffset, int Size) {
			if (Size == 0) return;
			if ((Src == null) || (Dst == null)) {
				throw new SBBaseClasses.EZalreNoError(SBufferCannotBeNull);
			}
			System.Buffer.BlockCopy(Src, SrcOffset, Dst, DstOffset, Size);
		}
		/// <summary>
		/// Copies the bytes after the leading zeros into a new array; null or all-zero input gives
		/// an empty array.
		/// </summary>
		public static byte[] TrimLeadingZeros(byte[] V) {
			int i;
			int Size = (V == null) ? 0 : V.Length;
			i = 0;
			while ((i < Size) && (V[i] == 0)) {
				i++;
			}
			byte[] Result = new byte[Size - i];
			SBMove(V, i, Result, 0, (Result == null) ? 0 : Result.Length);
			return Result;
		}
		/// <summary>
		/// The backward scan stops at index 0, so the first byte is kept even when it is zero: {0,
		/// 0} gives {0} and {5, 0, 0} gives {5}. A null or empty input starts at Index -1 and gives
		/// an empty array.
		/// </summary>
		public static byte[] TrimTrailingZeros(byte[] V) {
			int Index;
			int Size = (V == null) ? 0 : V.Length;
			Index = Size - 1;
			while ((Index > 0) && (V[Index] == 0)) {
				Index--;
			}
			byte[] Result = new byte[Index + 1];
			SBMove(V, 0, Result, 0, (Result == null) ? 0 : Result.Length);
			return Result;
		}
		/// <summary>
		/// A negative Count is treated as 0. The result is Count copies of Value followed by
		/// Buffer, so {1, 2} with Count 2 and 0xFF gives {0xFF, 0xFF, 1, 2}, and a null Buffer
		/// gives the prefix alone.
		/// </summary>
		public static byte[] PrefixByteArray(byte[] Buffer, int Count, byte Value) {
			int i;
			if (Count < 0) {
				Count = 0;
			}
			int Length = (Buffer == null) ? 0 : Buffer.Length;
			byte[] Result = new byte[Length + Count];
			if (Count > 0) {
				int loopTo = Count - 1;
				for (i = 0; i <= loopTo; i++) {
					Result[i] = Value;
				}
			}
			SBMove(Buffer, 0, Result, Count, (Buffer == null) ? 0 : Buffer.Length);
			return Result;
		}
		/// <summary>
		/// Mirror of PrefixByteArray: Buffer first, then Count copies of Value. A null Buffer gives
		/// the padding alone.
		/// </summary>
		public static byte[] SuffixByteArray(byte[] Buffer, int Count, byte Value) {
			int i;
			if (Count < 0) {
				Count = 0;
			}
			int Length = (Buffer == null) ? 0 : Buffer.Length;
			byte[] Result = new byte[Length + Count];
			SBMove(Buffer, 0, Result, 0, (Buffer == null) ? 0 : Buffer.Length);
			int loopTo = Count - 1;
			for (i = 0; i <= loopTo; i++) {
				Result[((Buffer == null) ? 0 : Buffer.Length) + i] = Value;
			}
			return Result;
		}
		/// <summary>
		/// Returns quietly when Count is not positive or SrcOffset is past the end, so a null
		/// Buffer only throws when SrcOffset is 0 or less and Count is positive. Count is clipped
		/// to the end; with 8 bytes, offset 6 and Count 5, only indexes 6 and 7 are filled.
		/// </summary>
		public static void FillByteArray(byte[] Buffer, int SrcOffset, int Count, byte Value) {
			int i;
			if ((Count <= 0) || (SrcOffset > ((Buffer == null) ? 0 : Buffer.Length))) {
				return;
			}
			if (Buffer == null) {
				throw new EZalreNoError(SBufferCannotBeNull);
			}
			if (SrcOffset < 0) {
				throw new EZalreNoError(SArrayIndexOutOfBounds);
			}
			if (Count > (((Buffer == null) ? 0 : Buffer.Length) - SrcOffset)) {
				Count = ((Buffer == null) ? 0 : Buffer.Length) - SrcOffset;
			}
			int loopTo = SrcOffset + Count - 1;
			for (i = SrcOffset; i <= loopTo; i++) {
				Buffer[i] = Value;
			}
		}
		public static void FillByteArray(byte[] Buffer, byte Value) {
			FillByteArray(Buffer, 0, (Buffer == null) ? 0 : Buffer.Length, Value);
		}
		/// <summary>
		/// A Count of 0 returns before Array.Clear, so a null X is allowed in that case. Otherwise
		/// elements reset to their type's default value.
		/// </summary>
		public static void ZeroMemory(System.Array X, int StartIndex, int Count) {
			if (Count == 0) return;
			Array.Clear(X, StartIndex, Count);
		}
		
		/// <summary>
		/// Reads X.Length directly, so a null X throws NullReferenceException here.
		/// </summary>
		public static void ZeroMemory(System.Array X) {
			ZeroMemory(X, 0, X.Length);
		}

		/// <summary>
		/// Assigns element by element through SetValue, without clipping. Indexes past the end
		/// throw, and a Value that cannot be stored in X's element type makes SetValue throw.
		/// </summary>
		public static void FillChar(System.Array X, int Count, object Value, int FirstIndex = 0) {
			int i;
			int loopTo;
			loopTo = FirstIndex + Count - 1;
			for (i = FirstIndex; i <= loopTo; i++) {
				X.SetValue(Value, i);
			}
		}
		/// <summary>
		/// Count is clipped to the bytes left after FirstIndex before the loop, so an oversized
		/// Count fills only to the end.
		/// </summary>
		public static void FillChar(byte[] X, int Count, byte Value, int FirstIndex = 0) {
			int i;
			int loopTo;
			if (Count > ((X == null) ? 0 : X.Length) - FirstIndex) {
				Count = ((X == null) ? 0 : X.Length) - FirstIndex;
			}
			loopTo = FirstIndex + Count - 1;
			for (i = FirstIndex; i <= loopTo; i++) {
				X[i] = Value;
			}
		}
		/// <summary>
		/// Same clipping as the byte overload, for uint arrays.
		/// </summary>
		public static void FillChar(uint[] X, int Count, uint Value, int FirstIndex = 0) {
			int i;
			int loopTo;
			if (Count > ((X == null) ? 0 : X.Length) - FirstIndex) {
				Count = ((X == null) ? 0 : X.Length) - FirstIndex;
			}
			loopTo = FirstIndex + Count - 1;
			for (i = FirstIndex; i <= loopTo; i++) {
				X[i] = Value;
			}
		}
		/// <summary>
		/// Writes X into 8 bytes, most significant first; index 3 holds bits 32 to 39 and index 7
		/// the lowest byte. The byte cast on index 0 drops any higher bits, so no mask is needed
		/// there.
		/// </summary>
		public static byte[] GetBytes64(long X) {
			byte[] Result = new byte[0];
			Array.Resize(ref Result, 8);
			Result[0] = (byte)(X >> SB_SWS_C_6DE9C978);
			Result[1] = (byte)((X >> SB_SWS_C_7977C858) & 255);
			Result[2] = (byte)((X >> SB_SWS_C_6732027F) & 255);
			Result[3] = (byte)((X >> 32) & 255);
			Result[4] = (byte)((X >> 24) & 255);
			Result[5] = (byte)((X >> 16) & 255);
			Result[6] = (byte)((X >> 8) & 255);
			Result[7] = (byte)(X & 255);
			return Result;
		}
		/// <summary>
		/// In-place form: it writes the same 8 bytes at Index when the buffer is long enough.
		/// Otherwise it throws EElOutOfBoundsError with the range Index..Index+7 and the last valid
		/// index.
		/// </summary>
		public static void GetBytes64(long X, ref byte[] Buffer, int Index) {
			if (((Buffer == null) ? 0 : Buffer.Length) >= (Index + 8)) {
				Buffer[Index + 0] = (byte)(X >> SB_SWS_C_6DE9C978);
				Buffer[Index + 1] = (byte)((X >> SB_SWS_C_7977C858) & 255);
				Buffer[Index + 2] = (byte)((X >> SB_SWS_C_6732027F) & 255);
				Buffer[Index + 3] = (byte)((X >> 32) & 255);
				Buffer[Index + 4] = (byte)((X >> 24) & 255);
				Buffer[Index + 5] = (byte)((X >> 16) & 255);
				Buffer[Index + 6] = (byte)((X >> 8) & 255);
				Buffer[Index + 7] = (byte)(X & 255);
			} else {
				throw new EElOutOfBoundsError(0, SArrayRangeOutOfBounds, Index, Index + 7, (((Buffer == null) ? 0 : Buffer.Length) - 1));
			}
		}
		/// <summary>
		/// Big-endian layout: 0x0A0B0C0D gives {0x0A, 0x0B, 0x0C, 0x0D}.
		/// </summary>
		public static byte[] GetBytes32(uint X) {
			byte[] Result = new byte[0];
			Array.Resize(ref Result, 4);
			Result[0] = (byte)(X >> 24);
			Result[1] = (byte)((X >> 16) & 255);
			Result[2] = (byte)((X >> 8) & 255);
			Result[3] = (byte)(X & 255);
			return Result;
		}
		/// <summary>
		/// Checks that Index + 4 fits in Buffer, then writes the same four bytes in place.
		/// Otherwise it reports the range Index..Index+3.
		/// </summary>
		public static void GetBytes32(uint X, ref byte[] Buffer, int Index) {
			if (((Buffer == null) ? 0 : Buffer.Length) >= (Index + 4)) {
				Buffer[Index + 0] = (byte)(X >> 24);
				Buffer[Index + 1] = (byte)((X >> 16) & 255);
				Buffer[Index + 2] = (byte)((X >> 8) & 255);
				Buffer[Index + 3] = (byte)(X & 255);
			} else {
				throw new EElOutOfBoundsError(0, SArrayRangeOutOfBounds, Index, Index + 3, (((Buffer == null) ? 0 : Buffer.Length) - 1));
			}
		}
		/// <summary>
		/// Two bytes, high byte first; 0x1234 gives {0x12, 0x34}.
		/// </summary>
		public static byte[] GetBytes16(ushort X) {
			byte[] Result = new byte[0];
			Array.Resize(ref Result, 2);
			Result[0] = (byte)(X >> 8);
			Result[1] = (byte)(X & 255);
			return Result;
		}
		public static void GetBytes16(ushort X, ref byte[] Buffer, int Index) {
			if (((Buffer == null) ? 0 : Buffer.Length) >= (Index + 2)) {
				Buffer[Index + 0] = (byte)(X >> 8);
				Buffer[Index + 1] = (byte)(X & 255);
			} else {
				throw new EElOutOfBoundsError(0, SArrayRangeOutOfBounds, Index, Index + 1, (((Buffer == null) ? 0 : Buffer.Length) - 1));
			}
		}
		public static byte[] GetBytes8(byte X) {
			byte[] Result = new byte[0];
			Array.Resize(ref Result, 1);
			Result[0] = X;
			return Result;
		}
		/// <summary>
		/// Reports a single index through SArrayIndexOutOfBoundsExt instead of a range, since only
		/// one byte is written.
		/// </summary>
		public static void GetBytes8(byte X, ref byte[] Buffer, int Index) {
			if (((Buffer == null) ? 0 : Buffer.Length) >= (Index + 1)) {
				Buffer[Index] = X;
			} else {
				throw new EElOutOfBoundsError(0, SArrayIndexOutOfBoundsExt, Index, ((Buffer == null) ? 0 : Buffer.Length) - 1);
			}
		}

		/// <summary>
		/// An empty value (OLE Automation date 0) is first replaced by the current local time. Then
		/// the offset from GetUTCOffsetDateTime for that instant is subtracted.
		/// </summary>
		public static System.DateTime LocalDateTimeToSystemDateTime(System.DateTime ADateTime) {
			if (DateTimeToOADate(ADateTime) == 0) {
				ADateTime = System.DateTime.Now;
			}
			System.DateTime Result = ADateTime;
			Result = Result.Subtract(GetUTCOffsetDateTime(ADateTime));
			return Result;
		}
		/// <summary>
		/// Adds the offset that LocalDateTimeToSystemDateTime subtracts, so the two undo each other
		/// when GetUTCOffsetDateTime returns the same offset for both instants.
		/// </summary>
		public static System.DateTime SystemDateTimeToLocalDateTime(System.DateTime ADateTime) {
			System.DateTime Result = ADateTime;
			Result = Result.Add(GetUTCOffsetDateTime(ADateTime));
			return Result;
		}
		public static System.DateTime DateTimeAddMillis(System.DateTime DateTime, int Millis) {
			System.DateTime retval;
			retval = DateTime.AddMilliseconds(Millis);
			return retval;
		}
		public static System.DateTime DateTimeAddDays(System.DateTime DateTime, int Days) {
			System.DateTime retval;
			retval = DateTime.AddDays(Days);
			return retval;
		}
		public static System.DateTime DateTimeAddHours(System.DateTime DateTime, int Hours) {
			System.DateTime retval;
			retval = DateTime.AddHours(Hours);
			return retval;
		}
		public static System.DateTime DateTimeAddMinutes(System.DateTime DateTime, int Minutes) {
			System.DateTime retval;
			retval = DateTime.AddMinutes(Minutes);
			return retval;
		}
		public static System.DateTime DateTimeAddSeconds(System.DateTime DateTime, int Seconds) {
			System.DateTime retval;
			retval = DateTime.AddSeconds(Seconds);
			return retval;
		}
		public static System.DateTime DateTimeAddYears(System.DateTime DateTime, int Years) {
			System.DateTime retval;
			retval = DateTime.AddYears(Years);
			return retval;
		}
		public static bool DateTimeAfter(System.DateTime DT1, System.DateTime DT2) {
			bool retval;
			retval = DT1 > DT2;
			return retval;
		}
		public static bool DateTimeBefore(System.DateTime DT1, System.DateTime DT2) {
			bool retval;
			retval = DT1 < DT2;
			return retval;
		}
		/// <summary>
		/// DateTime is a value type, so the assignment already yields an independent copy.
		/// </summary>
		public static System.DateTime DateTimeClone(System.DateTime DateTime) {
			System.DateTime retval;
			retval = DateTime;
			return retval;
		}
		/// <summary>
		/// Returns a negative number, zero or a positive number as DT1 is earlier than, equal to or
		/// later than DT2.
		/// </summary>
		public static int DateTimeCompare(System.DateTime DT1, System.DateTime DT2) {
			int retval;
			retval = System.DateTime.Compare(DT1, DT2);
			return retval;
		}
		/// <summary>
		/// DateTime.Equals compares Ticks only, so values that differ only in Kind are equal.
		/// </summary>
		public static bool DateTimeEquals(System.DateTime DT1, System.DateTime DT2) {
			bool retval;
			retval = System.DateTime.Equals(DT1, DT2);
			return retval;
		}
		public static int DateTimeGetMonth(System.DateTime DT) {
			int retval;
			retval = DT.Month;
			return retval;
		}

		public static int DateTimeGetYear(System.DateTime DT) {
			int retval;
			retval = DT.Year;
			return retval;
		}
		/// <summary>
		/// Gregorian rule: divisible by 4, except century years that are not divisible by 400. So
		/// 2024 and 2000 are leap years and 1900 is not.
		/// </summary>
		public static bool DateTimeIsLeapYear(int Year) {
			bool retval;
			retval = ((Year % 4 == 0) && ((Year % 100 == 0) ? Year % 400 == 0 : true));
			return retval;
		}
		public static bool DateTimeIsLeapYear(System.DateTime DT) {
			bool retval;
			retval = DateTimeIsLeapYear(DateTimeGetYear(DT));
			return retval;
		}
		public static System.DateTime DateTimeNow() {
			System.DateTime retval;
			retval = System.DateTime.Now;
			return retval;
		}
		/// <summary>
		/// Uses the current culture's default format, so the text varies by machine settings.
		/// </summary>
		public static string DateTimeToString(System.DateTime DateTime) {
			string retval;
			retval = DateTime.ToString();
			return retval;
		}

		public static string DateToString(System.DateTime DateTime) {
			string retval;
			retval = DateTime.ToShortDateString();
			return retval;
		}

		public static System.DateTime DateTimeUtcNow() {
			System.DateTime retval;
			retval = System.DateTime.UtcNow;
			return retval;
		}
		
		public static int DateTimeGetHour(System.DateTime DT) {
			int retval;
			retval = DT.Hour;
			return retval;
		}

		public static int DateTimeGetMinute(System.DateTime DT) {
			int retval;
			retval = DT.Minute;
			return retval;
		}

		/// <summary>
		/// Arrays of different lengths are unequal. A null array equals an empty one, because both
		/// measure as length zero and the loop is skipped.
		/// </summary>
		public static bool CompareMem(byte[] Mem1, byte[] Mem2) {
            int i;
			bool retval = false;
			if (((Mem1 == null) ? 0 : Mem1.Length) != ((Mem2 == null) ? 0 : Mem2.Length))
			{return retval;}
			if (Mem1 != null)
			{
				for (i = 0; i < Mem1.Length; i++)
				{
					if (Mem1[i] != Mem2[i])
					{
						return retval;
					}
				}
			}
			retval = true;
			return retval;
		}

		/// <summary>
		/// Compares the tail of Mem1 from Offset1 with the tail of Mem2 from Offset2; the tails
		/// must be the same length and both offsets non-negative. For example, {9, 1, 2} at offset
		/// 1 and {1, 2} at offset 0 both have 2-byte tails that match, so the result is true.
		/// </summary>
		public static bool CompareMem(byte[] Mem1, int Offset1, byte[] Mem2, int Offset2) {
			bool retval = false;
			if (((((Mem1 == null) ? 0 : Mem1.Length) - Offset1 != ((Mem2 == null) ? 0 : Mem2.Length) - Offset2)) || (Offset1 < 0) || (Offset2 < 0))
			{return retval;}
			// Equal empty tails are equal.
			if (((Mem1 == null) ? 0 : Mem1.Length) - Offset1 == 0)
			{return true;}
			// An offset past the length is pulled back to the last
			// index. Because both tails have equal length, both offsets move together.
			if ((((Mem1 == null) ? 0 : Mem1.Length) > 0) && (Offset1 > (((Mem1 == null) ? 0 : Mem1.Length) - 1)))
			{
				Offset1 = ((Mem1 == null) ? 0 : Mem1.Length) - 1;
			}
			if ((((Mem2 == null) ? 0 : Mem2.Length) > 0) && (Offset2 > (((Mem2 == null) ? 0 : Mem2.Length) - 1)))
			{
				Offset2 = ((Mem2 == null) ? 0 : Mem2.Length) - 1;
			}
			int i;
			int loopTo;
			loopTo = (((Mem1 == null) ? 0 : Mem1.Length) - 1);
			// i walks Mem1's tail, and i - Offset1 + Offset2 maps each step onto the same position
			// in Mem2's tail; the first mismatch returns false.
			for (i=Offset1; i <= loopTo; i++) {
			    if (Mem1[i] != Mem2[i - Offset1 + Offset2]) {
			        return retval;
			    }
			}
			retval = true;
			
			
			return retval;
		}
		#endregion
	}

}
