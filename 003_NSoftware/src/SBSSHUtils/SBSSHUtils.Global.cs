using System;
using SBBaseClasses;

namespace SBSSHUtils
{
	/// <summary>
	/// SSH wire-format primitives: big-endian integers, uint32-length-prefixed strings, mpints.
	/// Readers take the buffer, the index to read at and the size of the buffer's valid part;
	/// reading past that size throws.
	/// </summary>
	public class __Global
	{
		static void Need(byte[] Buffer, int Index, int Count, int Size)
		{
			int len = Buffer != null ? Buffer.Length : 0;
			if (Index < 0 || Count < 0 || (long)Index + Count > Math.Min(Size, len))
				throw new ESecureBlackboxError("SSH data is shorter than its declared length");
		}

		public static uint ReadLength(byte[] Buffer, int Index, int Size)
		{
			Need(Buffer, Index, 4, Size);
			return ((uint)Buffer[Index] << 24) | ((uint)Buffer[Index + 1] << 16) | ((uint)Buffer[Index + 2] << 8) | Buffer[Index + 3];
		}

		public static ushort ReadUINT16(byte[] Buffer, int Index, int Size)
		{
			Need(Buffer, Index, 2, Size);
			return (ushort)((Buffer[Index] << 8) | Buffer[Index + 1]);
		}

		public static long ReadUINT64(byte[] Buffer, int Index, int Size)
		{
			Need(Buffer, Index, 8, Size);
			long result = 0;
			for (int i = 0; i < 8; i++)
				result = (result << 8) | Buffer[Index + i];
			return result;
		}

		public static bool ReadBoolean(byte[] Buffer, int Index, int Size)
		{
			Need(Buffer, Index, 1, Size);
			return Buffer[Index] != 0;
		}

		/// <summary>The body of the SSH string at Index (the caller skips 4 + its length).</summary>
		public static byte[] ReadBuffer(byte[] Buffer, int Index, int Size)
		{
			uint len = ReadLength(Buffer, Index, Size);
			if (len > int.MaxValue)
				throw new ESecureBlackboxError("SSH data is shorter than its declared length");
			Need(Buffer, Index + 4, (int)len, Size);
			return SBUtils.__Global.CloneArray(Buffer, Index + 4, (int)len);
		}

		public static string ReadString(byte[] Buffer, int Index, int Size)
		{
			return SBUtils.__Global.StringOfBytes(ReadBuffer(Buffer, Index, Size));
		}

		/// <summary>
		/// SSH2 mpint at Index without its leading zero bytes; LenRead is what the caller skips
		/// besides the returned bytes (the 4-byte length and any zero bytes dropped).
		/// </summary>
		public static byte[] ReadSSH2MPInt(byte[] Buffer, int Index, int Size, ref int LenRead)
		{
			byte[] body = ReadBuffer(Buffer, Index, Size);
			int skip = 0;
			while (skip < body.Length && body[skip] == 0)
				skip++;
			LenRead = 4 + skip;
			return SBUtils.__Global.CloneArray(body, skip, body.Length - skip);
		}

		/// <summary>SSH1 mpint body: a 16-bit bit count, then (bits + 7) / 8 bytes; the caller skips 2 + its length.</summary>
		public static byte[] ReadSSH1MPInt(byte[] Buffer, int Index, int Size)
		{
			int bits = ReadUINT16(Buffer, Index, Size);
			int count = (bits + 7) / 8;
			Need(Buffer, Index + 2, count, Size);
			return SBUtils.__Global.CloneArray(Buffer, Index + 2, count);
		}

		/// <summary>SSH string: uint32 length, then the bytes. Every caller passes false for the second argument.</summary>
		public static byte[] WriteString(byte[] S, bool Flag)
		{
			int len = S != null ? S.Length : 0;
			byte[] result = new byte[4 + len];
			SBUtils.__Global.GetBytes32((uint)len, ref result, 0);
			if (len > 0)
				Array.Copy(S, 0, result, 4, len);
			return result;
		}

		public static byte[] WriteBoolean(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}

		/// <summary>SSH2 mpint of the unsigned big-endian value Buf[0..Len): leading zeros dropped, a zero byte added when the top bit is set.</summary>
		public static byte[] WriteSSH2MPInt(byte[] Buf, int Len)
		{
			int start = 0;
			while (start < Len && Buf[start] == 0)
				start++;
			int n = Len - start;
			bool pad = n > 0 && (Buf[start] & 0x80) != 0;
			byte[] body = new byte[n + (pad ? 1 : 0)];
			if (n > 0)
				Array.Copy(Buf, start, body, pad ? 1 : 0, n);
			return WriteString(body, false);
		}
	}
}
