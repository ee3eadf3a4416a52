using System;

namespace SBWhirlpool
{
	/// <summary>
	/// Whirlpool (ISO/IEC 10118-3). State holds the 8x8 byte matrix as eight big-endian rows;
	/// BitsHashed is the 256-bit big-endian message length.
	/// </summary>
	public class __Global
	{
		static readonly byte[] SBox = new byte[256];
		static readonly byte[] C = { 1, 1, 4, 1, 8, 5, 2, 9 };

		static __Global()
		{
			byte[] e = { 0x1, 0xB, 0x9, 0xC, 0xD, 0x6, 0xF, 0x3, 0xE, 0x8, 0x7, 0x4, 0xA, 0x2, 0x5, 0x0 };
			byte[] r = { 0x7, 0xC, 0xB, 0xD, 0xE, 0x4, 0x9, 0xF, 0x6, 0x3, 0x8, 0xA, 0x2, 0x5, 0x1, 0x0 };
			byte[] ei = new byte[16];
			for (int i = 0; i < 16; i++)
				ei[e[i]] = (byte)i;
			for (int u = 0; u < 256; u++)
			{
				int a = e[u >> 4], b = ei[u & 15];
				int t = r[a ^ b];
				SBox[u] = (byte)((e[a ^ t] << 4) | ei[b ^ t]);
			}
		}

		static byte Mul(byte A, byte B)
		{
			int r = 0, a = A;
			while (B != 0)
			{
				if ((B & 1) != 0) r ^= a;
				a <<= 1;
				if ((a & 0x100) != 0) a ^= 0x11D;
				B >>= 1;
			}
			return (byte)r;
		}

		static byte[] Round(byte[] A, byte[] K)
		{
			byte[] g = new byte[64];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 8; j++)
					g[8 * i + j] = SBox[A[8 * ((i - j + 8) % 8) + j]];
			byte[] res = new byte[64];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 8; j++)
				{
					byte v = 0;
					for (int k = 0; k < 8; k++)
						v ^= Mul(g[8 * i + k], C[(j - k + 8) % 8]);
					res[8 * i + j] = (byte)(v ^ K[8 * i + j]);
				}
			return res;
		}

		static byte[] StateBytes(long[] State)
		{
			byte[] b = new byte[64];
			for (int i = 0; i < 8; i++)
				for (int j = 0; j < 8; j++)
					b[8 * i + j] = (byte)((ulong)State[i] >> (56 - 8 * j));
			return b;
		}

		static void Block(ref TWhirlpoolContext Context, byte[] Chunk, int Index)
		{
			byte[] h = StateBytes(Context.State);
			byte[] m = new byte[64];
			Array.Copy(Chunk, Index, m, 0, 64);
			byte[] k = (byte[])h.Clone();
			byte[] s = new byte[64];
			for (int i = 0; i < 64; i++)
				s[i] = (byte)(m[i] ^ k[i]);
			for (int r = 1; r <= 10; r++)
			{
				byte[] rc = new byte[64];
				for (int j = 0; j < 8; j++)
					rc[j] = SBox[8 * (r - 1) + j];
				k = Round(k, rc);
				s = Round(s, k);
			}
			for (int i = 0; i < 8; i++)
			{
				ulong v = 0;
				for (int j = 0; j < 8; j++)
					v = (v << 8) | (byte)(s[8 * i + j] ^ h[8 * i + j] ^ m[8 * i + j]);
				Context.State[i] = (long)v;
			}
		}

		public static void InitializeWhirlpool(ref TWhirlpoolContext Context)
		{
			Context.BitsHashed = new byte[32];
			Context.Buffer = new byte[64];
			Context.BufferSize = 0;
			Context.State = new long[8];
		}

		static void AddBits(byte[] Counter, ulong Bits)
		{
			int carry = 0;
			for (int i = 31; i >= 0; i--)
			{
				int v = Counter[i] + (int)(Bits & 0xFF) + carry;
				Counter[i] = (byte)v;
				carry = v >> 8;
				Bits >>= 8;
				if (Bits == 0 && carry == 0)
					break;
			}
		}

		public static void HashWhirlpool(ref TWhirlpoolContext Context, byte[] Chunk, uint Index, uint Size)
		{
			AddBits(Context.BitsHashed, (ulong)Size * 8);
			int pos = (int)Index;
			while (Size > 0)
			{
				uint take = Math.Min(64 - Context.BufferSize, Size);
				Array.Copy(Chunk, pos, Context.Buffer, (int)Context.BufferSize, (int)take);
				Context.BufferSize += take;
				pos += (int)take;
				Size -= take;
				if (Context.BufferSize == 64)
				{
					Block(ref Context, Context.Buffer, 0);
					Context.BufferSize = 0;
				}
			}
		}

		public static SBTypes.TMessageDigest512 FinalizeWhirlpool(ref TWhirlpoolContext Context)
		{
			byte[] tail = new byte[Context.BufferSize < 32 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufferSize);
			tail[Context.BufferSize] = 0x80;
			Array.Copy(Context.BitsHashed, 0, tail, tail.Length - 32, 32);
			for (int off = 0; off < tail.Length; off += 64)
				Block(ref Context, tail, off);
			ulong[] w = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				ulong v = (ulong)Context.State[i], sw = 0;
				for (int j = 0; j < 8; j++)
				{
					sw = (sw << 8) | (v & 0xFF);
					v >>= 8;
				}
				w[i] = sw;
			}
			SBTypes.TMessageDigest512 result;
			result.A1 = (long)w[0];
			result.B1 = (long)w[1];
			result.C1 = (long)w[2];
			result.D1 = (long)w[3];
			result.A2 = (long)w[4];
			result.B2 = (long)w[5];
			result.C2 = (long)w[6];
			result.D2 = (long)w[7];
			return result;
		}
	}
}
