using System;

namespace SBTwofish
{
	/// <summary>
	/// Twofish block functions. Blocks arrive as four big-endian words and are processed as the
	/// cipher's little-endian words; SBox0..3 hold the key-dependent byte boxes, SBoxKey the S
	/// words and ExpandedKey the 40 round subkeys.
	/// </summary>
	public class __Global
	{
		static readonly byte[] Q0 = MakeQ(new byte[][] {
			new byte[] { 0x8, 0x1, 0x7, 0xD, 0x6, 0xF, 0x3, 0x2, 0x0, 0xB, 0x5, 0x9, 0xE, 0xC, 0xA, 0x4 },
			new byte[] { 0xE, 0xC, 0xB, 0x8, 0x1, 0x2, 0x3, 0x5, 0xF, 0x4, 0xA, 0x6, 0x7, 0x0, 0x9, 0xD },
			new byte[] { 0xB, 0xA, 0x5, 0xE, 0x6, 0xD, 0x9, 0x0, 0xC, 0x8, 0xF, 0x3, 0x2, 0x4, 0x7, 0x1 },
			new byte[] { 0xD, 0x7, 0xF, 0x4, 0x1, 0x2, 0x6, 0xE, 0x9, 0xB, 0x3, 0x0, 0x8, 0x5, 0xC, 0xA } });
		static readonly byte[] Q1 = MakeQ(new byte[][] {
			new byte[] { 0x2, 0x8, 0xB, 0xD, 0xF, 0x7, 0x6, 0xE, 0x3, 0x1, 0x9, 0x4, 0x0, 0xA, 0xC, 0x5 },
			new byte[] { 0x1, 0xE, 0x2, 0xB, 0x4, 0xC, 0x3, 0x7, 0x6, 0xD, 0xA, 0x5, 0xF, 0x9, 0x0, 0x8 },
			new byte[] { 0x4, 0xC, 0x7, 0x5, 0x1, 0x6, 0x9, 0xA, 0x0, 0xE, 0xD, 0x8, 0x2, 0xB, 0x3, 0xF },
			new byte[] { 0xB, 0x9, 0x5, 0x1, 0xC, 0x3, 0xD, 0xE, 0x6, 0x4, 0x7, 0xF, 0x2, 0x0, 0x8, 0xA } });
		static readonly byte[,] MDS = { { 0x01, 0xEF, 0x5B, 0x5B }, { 0x5B, 0xEF, 0xEF, 0x01 }, { 0xEF, 0x5B, 0x01, 0xEF }, { 0xEF, 0x01, 0xEF, 0x5B } };
		static readonly byte[,] RS = { { 0x01, 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E }, { 0xA4, 0x56, 0x82, 0xF3, 0x1E, 0xC6, 0x68, 0xE5 },
			{ 0x02, 0xA1, 0xFC, 0xC1, 0x47, 0xAE, 0x3D, 0x19 }, { 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E, 0x03 } };

		static byte Ror4(int X, int N)
		{
			return (byte)(((X >> N) | (X << (4 - N))) & 15);
		}

		static byte[] MakeQ(byte[][] T)
		{
			byte[] q = new byte[256];
			for (int x = 0; x < 256; x++)
			{
				int a0 = x >> 4, b0 = x & 15;
				int a1 = a0 ^ b0, b1 = (a0 ^ Ror4(b0, 1) ^ (8 * a0)) & 15;
				int a2 = T[0][a1], b2 = T[1][b1];
				int a3 = a2 ^ b2, b3 = (a2 ^ Ror4(b2, 1) ^ (8 * a2)) & 15;
				int a4 = T[2][a3], b4 = T[3][b3];
				q[x] = (byte)((b4 << 4) | a4);
			}
			return q;
		}

		static byte GfMul(byte A, byte B, int Poly)
		{
			int r = 0, a = A;
			while (B != 0)
			{
				if ((B & 1) != 0) r ^= a;
				a <<= 1;
				if ((a & 0x100) != 0) a ^= Poly;
				B >>= 1;
			}
			return (byte)r;
		}

		static uint Mds(byte Y0, byte Y1, byte Y2, byte Y3)
		{
			byte[] y = { Y0, Y1, Y2, Y3 };
			uint r = 0;
			for (int i = 0; i < 4; i++)
			{
				byte z = 0;
				for (int j = 0; j < 4; j++)
					z ^= GfMul(MDS[i, j], y[j], 0x169);
				r |= (uint)z << (8 * i);
			}
			return r;
		}

		static byte B(uint W, int I)
		{
			return (byte)(W >> (8 * I));
		}

		static uint H(uint X, uint[] L, int K)
		{
			byte y0 = B(X, 0), y1 = B(X, 1), y2 = B(X, 2), y3 = B(X, 3);
			if (K == 4)
			{
				y0 = (byte)(Q1[y0] ^ B(L[3], 0)); y1 = (byte)(Q0[y1] ^ B(L[3], 1));
				y2 = (byte)(Q0[y2] ^ B(L[3], 2)); y3 = (byte)(Q1[y3] ^ B(L[3], 3));
			}
			if (K >= 3)
			{
				y0 = (byte)(Q1[y0] ^ B(L[2], 0)); y1 = (byte)(Q1[y1] ^ B(L[2], 1));
				y2 = (byte)(Q0[y2] ^ B(L[2], 2)); y3 = (byte)(Q0[y3] ^ B(L[2], 3));
			}
			y0 = Q1[Q0[Q0[y0] ^ B(L[1], 0)] ^ B(L[0], 0)];
			y1 = Q0[Q0[Q1[y1] ^ B(L[1], 1)] ^ B(L[0], 1)];
			y2 = Q1[Q1[Q0[y2] ^ B(L[1], 2)] ^ B(L[0], 2)];
			y3 = Q0[Q1[Q1[y3] ^ B(L[1], 3)] ^ B(L[0], 3)];
			return Mds(y0, y1, y2, y3);
		}

		static uint Rol(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		static uint Swap(uint X)
		{
			return (X >> 24) | ((X >> 8) & 0xFF00) | ((X << 8) & 0xFF0000) | (X << 24);
		}

		public static void ExpandKey(byte[] Key, ref TTwofishExpandedKey ExpandedKey)
		{
			int len = Key != null ? Key.Length : 0;
			int n = len <= 16 ? 16 : len <= 24 ? 24 : 32;
			byte[] key = new byte[n];
			if (len > 0) Array.Copy(Key, key, Math.Min(len, 32));
			int k = n / 8;
			uint[] me = new uint[k], mo = new uint[k], s = new uint[k];
			for (int i = 0; i < k; i++)
			{
				me[i] = BitConverter.ToUInt32(key, 8 * i);
				mo[i] = BitConverter.ToUInt32(key, 8 * i + 4);
				uint w = 0;
				for (int r = 0; r < 4; r++)
				{
					byte v = 0;
					for (int c = 0; c < 8; c++)
						v ^= GfMul(RS[r, c], key[8 * i + c], 0x14D);
					w |= (uint)v << (8 * r);
				}
				s[k - 1 - i] = w;
			}
			ExpandedKey.Initialize();
			ExpandedKey.KeyLen = k;
			for (int i = 0; i < 4; i++)
				ExpandedKey.SBoxKey[i] = i < k ? s[i] : 0;
			const uint rho = 0x01010101;
			for (int i = 0; i < 20; i++)
			{
				uint a = H((uint)(2 * i) * rho, me, k);
				uint b = Rol(H((uint)(2 * i + 1) * rho, mo, k), 8);
				ExpandedKey.ExpandedKey[2 * i] = a + b;
				ExpandedKey.ExpandedKey[2 * i + 1] = Rol(a + 2 * b, 9);
			}
			for (int x = 0; x < 256; x++)
			{
				// The per-key byte boxes: what h gives for a byte x in each position before the MDS.
				ExpandedKey.SBox0[x] = SBoxByte(x, s, k, 0);
				ExpandedKey.SBox1[x] = SBoxByte(x, s, k, 1);
				ExpandedKey.SBox2[x] = SBoxByte(x, s, k, 2);
				ExpandedKey.SBox3[x] = SBoxByte(x, s, k, 3);
			}
		}

		static byte SBoxByte(int X, uint[] L, int K, int Pos)
		{
			byte y = (byte)X;
			if (K == 4) y = (byte)((Pos == 0 || Pos == 3 ? Q1[y] : Q0[y]) ^ B(L[3], Pos));
			if (K >= 3) y = (byte)((Pos <= 1 ? Q1[y] : Q0[y]) ^ B(L[2], Pos));
			switch (Pos)
			{
				case 0: return Q1[Q0[Q0[y] ^ B(L[1], 0)] ^ B(L[0], 0)];
				case 1: return Q0[Q0[Q1[y] ^ B(L[1], 1)] ^ B(L[0], 1)];
				case 2: return Q1[Q1[Q0[y] ^ B(L[1], 2)] ^ B(L[0], 2)];
				default: return Q0[Q1[Q1[y] ^ B(L[1], 3)] ^ B(L[0], 3)];
			}
		}

		static uint G(TTwofishExpandedKey K, uint X)
		{
			return Mds(K.SBox0[B(X, 0)], K.SBox1[B(X, 1)], K.SBox2[B(X, 2)], K.SBox3[B(X, 3)]);
		}

		public static void EncryptBlock(TTwofishExpandedKey Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			uint[] k = Key.ExpandedKey;
			uint r0 = Swap(B0) ^ k[0], r1 = Swap(B1) ^ k[1], r2 = Swap(B2) ^ k[2], r3 = Swap(B3) ^ k[3];
			for (int r = 0; r < 16; r++)
			{
				uint t0 = G(Key, r0), t1 = G(Key, Rol(r1, 8));
				uint f0 = t0 + t1 + k[2 * r + 8], f1 = t0 + 2 * t1 + k[2 * r + 9];
				r2 = Rol(r2 ^ f0, 31);
				r3 = Rol(r3, 1) ^ f1;
				uint a = r0, b = r1;
				r0 = r2; r1 = r3; r2 = a; r3 = b;
			}
			B0 = Swap(r2 ^ k[4]);
			B1 = Swap(r3 ^ k[5]);
			B2 = Swap(r0 ^ k[6]);
			B3 = Swap(r1 ^ k[7]);
		}

		public static void DecryptBlock(TTwofishExpandedKey Key, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			uint[] k = Key.ExpandedKey;
			uint r2 = Swap(B0) ^ k[4], r3 = Swap(B1) ^ k[5], r0 = Swap(B2) ^ k[6], r1 = Swap(B3) ^ k[7];
			for (int r = 15; r >= 0; r--)
			{
				uint a = r0, b = r1;
				r0 = r2; r1 = r3; r2 = a; r3 = b;
				uint t0 = G(Key, r0), t1 = G(Key, Rol(r1, 8));
				uint f0 = t0 + t1 + k[2 * r + 8], f1 = t0 + 2 * t1 + k[2 * r + 9];
				r2 = Rol(r2, 1) ^ f0;
				r3 = Rol(r3 ^ f1, 31);
			}
			B0 = Swap(r0 ^ k[0]);
			B1 = Swap(r1 ^ k[1]);
			B2 = Swap(r2 ^ k[2]);
			B3 = Swap(r3 ^ k[3]);
		}
	}
}
