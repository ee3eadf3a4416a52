using System;

namespace SBCamellia
{
	/// <summary>
	/// Camellia (RFC 3713) on four big-endian 32-bit words (B0 holds bytes 0..3). The schedule
	/// keeps each 64-bit subkey as two words {high, low}: K the round keys, KW the whitening keys,
	/// KE the FL/FL^-1 keys. ExpandKeyForDecryption gives the same schedule in decryption order, so
	/// one EncryptBlock serves both directions; Long selects the 24-round form of 192/256-bit keys.
	/// </summary>
	public class __Global
	{
		static readonly byte[] SBOX1 = {
			112, 130, 44, 236, 179, 39, 192, 229, 228, 133, 87, 53, 234, 12, 174, 65,
			35, 239, 107, 147, 69, 25, 165, 33, 237, 14, 79, 78, 29, 101, 146, 189,
			134, 184, 175, 143, 124, 235, 31, 206, 62, 48, 220, 95, 94, 197, 11, 26,
			166, 225, 57, 202, 213, 71, 93, 61, 217, 1, 90, 214, 81, 86, 108, 77,
			139, 13, 154, 102, 251, 204, 176, 45, 116, 18, 43, 32, 240, 177, 132, 153,
			223, 76, 203, 194, 52, 126, 118, 5, 109, 183, 169, 49, 209, 23, 4, 215,
			20, 88, 58, 97, 222, 27, 17, 28, 50, 15, 156, 22, 83, 24, 242, 34,
			254, 68, 207, 178, 195, 181, 122, 145, 36, 8, 232, 168, 96, 252, 105, 80,
			170, 208, 160, 125, 161, 137, 98, 151, 84, 91, 30, 149, 224, 255, 100, 210,
			16, 196, 0, 72, 163, 247, 117, 219, 138, 3, 230, 218, 9, 63, 221, 148,
			135, 92, 131, 2, 205, 74, 144, 51, 115, 103, 246, 243, 157, 127, 191, 226,
			82, 155, 216, 38, 200, 55, 198, 59, 129, 150, 111, 75, 19, 190, 99, 46,
			233, 121, 167, 140, 159, 110, 188, 142, 41, 245, 249, 182, 47, 253, 180, 89,
			120, 152, 6, 106, 231, 70, 113, 186, 212, 37, 171, 66, 136, 162, 141, 250,
			114, 7, 185, 85, 248, 238, 172, 10, 54, 73, 42, 104, 60, 56, 241, 164,
			64, 40, 211, 123, 187, 201, 67, 193, 21, 227, 173, 244, 119, 199, 128, 158,
		};

		static byte S1(int X) { return SBOX1[X]; }
		static byte S2(int X) { int v = SBOX1[X]; return (byte)((v << 1) | (v >> 7)); }
		static byte S3(int X) { int v = SBOX1[X]; return (byte)((v << 7) | (v >> 1)); }
		static byte S4(int X) { return SBOX1[(byte)((X << 1) | (X >> 7))]; }

		const ulong Sigma1 = 0xA09E667F3BCC908BUL, Sigma2 = 0xB67AE8584CAA73B2UL, Sigma3 = 0xC6EF372FE94F82BEUL;
		const ulong Sigma4 = 0x54FF53A5F1D36F1CUL, Sigma5 = 0x10E527FADE682D1DUL, Sigma6 = 0xB05688C2B3E6C1FDUL;

		static ulong F(ulong In, ulong Ke)
		{
			ulong x = In ^ Ke;
			int t1 = S1((int)(x >> 56) & 0xFF), t2 = S2((int)(x >> 48) & 0xFF), t3 = S3((int)(x >> 40) & 0xFF), t4 = S4((int)(x >> 32) & 0xFF);
			int t5 = S2((int)(x >> 24) & 0xFF), t6 = S3((int)(x >> 16) & 0xFF), t7 = S4((int)(x >> 8) & 0xFF), t8 = S1((int)x & 0xFF);
			ulong y1 = (ulong)(t1 ^ t3 ^ t4 ^ t6 ^ t7 ^ t8), y2 = (ulong)(t1 ^ t2 ^ t4 ^ t5 ^ t7 ^ t8);
			ulong y3 = (ulong)(t1 ^ t2 ^ t3 ^ t5 ^ t6 ^ t8), y4 = (ulong)(t2 ^ t3 ^ t4 ^ t5 ^ t6 ^ t7);
			ulong y5 = (ulong)(t1 ^ t2 ^ t6 ^ t7 ^ t8), y6 = (ulong)(t2 ^ t3 ^ t5 ^ t7 ^ t8);
			ulong y7 = (ulong)(t3 ^ t4 ^ t5 ^ t6 ^ t8), y8 = (ulong)(t1 ^ t4 ^ t5 ^ t6 ^ t7);
			return (y1 << 56) | (y2 << 48) | (y3 << 40) | (y4 << 32) | (y5 << 24) | (y6 << 16) | (y7 << 8) | y8;
		}

		static uint Rol32(uint X, int N) { return (X << N) | (X >> (32 - N)); }

		static ulong FL(ulong In, ulong Ke)
		{
			uint x1 = (uint)(In >> 32), x2 = (uint)In, k1 = (uint)(Ke >> 32), k2 = (uint)Ke;
			x2 ^= Rol32(x1 & k1, 1);
			x1 ^= x2 | k2;
			return ((ulong)x1 << 32) | x2;
		}

		static ulong FLInv(ulong In, ulong Ke)
		{
			uint y1 = (uint)(In >> 32), y2 = (uint)In, k1 = (uint)(Ke >> 32), k2 = (uint)Ke;
			y1 ^= y2 | k2;
			y2 ^= Rol32(y1 & k1, 1);
			return ((ulong)y1 << 32) | y2;
		}

		// 128-bit rotation of (Hi, Lo) left by N, giving the high or low half.
		static ulong RotHi(ulong Hi, ulong Lo, int N)
		{
			N %= 128;
			if (N >= 64) { ulong t = Hi; Hi = Lo; Lo = t; N -= 64; }
			return N == 0 ? Hi : (Hi << N) | (Lo >> (64 - N));
		}

		static ulong RotLo(ulong Hi, ulong Lo, int N)
		{
			N %= 128;
			if (N >= 64) { ulong t = Hi; Hi = Lo; Lo = t; N -= 64; }
			return N == 0 ? Lo : (Lo << N) | (Hi >> (64 - N));
		}

		static ulong Be64(byte[] B, int I)
		{
			ulong r = 0;
			for (int j = 0; j < 8; j++)
				r = (r << 8) | B[I + j];
			return r;
		}

		static uint[] Pair(ulong V)
		{
			return new uint[] { (uint)(V >> 32), (uint)V };
		}

		static ulong Join(uint[] P)
		{
			return ((ulong)P[0] << 32) | P[1];
		}

		static void Schedule(byte[] Key, out ulong[] k, out ulong[] kw, out ulong[] ke)
		{
			int len = Key == null ? 0 : Key.Length;
			if (len != 16 && len != 24 && len != 32)
				throw new ArgumentException("Camellia key must be 16, 24 or 32 bytes");
			ulong klh = Be64(Key, 0), kll = Be64(Key, 8), krh = 0, krl = 0;
			if (len == 24)
			{
				krh = Be64(Key, 16);
				krl = ~krh;
			}
			else if (len == 32)
			{
				krh = Be64(Key, 16);
				krl = Be64(Key, 24);
			}
			ulong d1 = klh ^ krh, d2 = kll ^ krl;
			d2 ^= F(d1, Sigma1);
			d1 ^= F(d2, Sigma2);
			d1 ^= klh;
			d2 ^= kll;
			d2 ^= F(d1, Sigma3);
			d1 ^= F(d2, Sigma4);
			ulong kah = d1, kal = d2;
			d1 = kah ^ krh;
			d2 = kal ^ krl;
			d2 ^= F(d1, Sigma5);
			d1 ^= F(d2, Sigma6);
			ulong kbh = d1, kbl = d2;
			if (len == 16)
			{
				kw = new ulong[] { klh, kll, RotHi(kah, kal, 111), RotLo(kah, kal, 111) };
				k = new ulong[] {
					kah, kal, RotHi(klh, kll, 15), RotLo(klh, kll, 15), RotHi(kah, kal, 15), RotLo(kah, kal, 15),
					RotHi(klh, kll, 45), RotLo(klh, kll, 45), RotHi(kah, kal, 45), RotLo(klh, kll, 60), RotHi(kah, kal, 60), RotLo(kah, kal, 60),
					RotHi(klh, kll, 94), RotLo(klh, kll, 94), RotHi(kah, kal, 94), RotLo(kah, kal, 94), RotHi(klh, kll, 111), RotLo(klh, kll, 111) };
				ke = new ulong[] { RotHi(kah, kal, 30), RotLo(kah, kal, 30), RotHi(klh, kll, 77), RotLo(klh, kll, 77) };
			}
			else
			{
				kw = new ulong[] { klh, kll, RotHi(kbh, kbl, 111), RotLo(kbh, kbl, 111) };
				k = new ulong[] {
					kbh, kbl, RotHi(krh, krl, 15), RotLo(krh, krl, 15), RotHi(kah, kal, 15), RotLo(kah, kal, 15),
					RotHi(kbh, kbl, 30), RotLo(kbh, kbl, 30), RotHi(klh, kll, 45), RotLo(klh, kll, 45), RotHi(kah, kal, 45), RotLo(kah, kal, 45),
					RotHi(krh, krl, 60), RotLo(krh, krl, 60), RotHi(kbh, kbl, 60), RotLo(kbh, kbl, 60), RotHi(klh, kll, 77), RotLo(klh, kll, 77),
					RotHi(krh, krl, 94), RotLo(krh, krl, 94), RotHi(kah, kal, 94), RotLo(kah, kal, 94), RotHi(klh, kll, 111), RotLo(klh, kll, 111) };
				ke = new ulong[] { RotHi(krh, krl, 30), RotLo(krh, krl, 30), RotHi(klh, kll, 60), RotLo(klh, kll, 60), RotHi(kah, kal, 77), RotLo(kah, kal, 77) };
			}
		}

		static TSBCamelliaExpandedKey Store(ulong[] k, ulong[] kw, ulong[] ke)
		{
			TSBCamelliaExpandedKey r;
			r.K = new uint[k.Length][];
			for (int i = 0; i < k.Length; i++) r.K[i] = Pair(k[i]);
			r.KW = new uint[kw.Length][];
			for (int i = 0; i < kw.Length; i++) r.KW[i] = Pair(kw[i]);
			r.KE = new uint[ke.Length][];
			for (int i = 0; i < ke.Length; i++) r.KE[i] = Pair(ke[i]);
			return r;
		}

		public static void ExpandKeyForEncryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ulong[] k, kw, ke;
			Schedule(Key, out k, out kw, out ke);
			ExpandedKey = Store(k, kw, ke);
		}

		/// <summary>The encryption schedule in reverse order (RFC 3713 section 2.3.3).</summary>
		public static void ExpandKeyForDecryption(byte[] Key, out TSBCamelliaExpandedKey ExpandedKey)
		{
			ulong[] k, kw, ke;
			Schedule(Key, out k, out kw, out ke);
			Array.Reverse(k);
			Array.Reverse(ke);
			kw = new ulong[] { kw[2], kw[3], kw[0], kw[1] };
			ExpandedKey = Store(k, kw, ke);
		}

		public static void EncryptBlock(ref uint B0, ref uint B1, ref uint B2, ref uint B3, TSBCamelliaExpandedKey Key, bool Long)
		{
			ulong d1 = ((ulong)B0 << 32) | B1, d2 = ((ulong)B2 << 32) | B3;
			d1 ^= Join(Key.KW[0]);
			d2 ^= Join(Key.KW[1]);
			int rounds = Long ? 24 : 18;
			for (int i = 0; i < rounds; i += 2)
			{
				if (i > 0 && i % 6 == 0)
				{
					d1 = FL(d1, Join(Key.KE[i / 3 - 2]));
					d2 = FLInv(d2, Join(Key.KE[i / 3 - 1]));
				}
				d2 ^= F(d1, Join(Key.K[i]));
				d1 ^= F(d2, Join(Key.K[i + 1]));
			}
			d2 ^= Join(Key.KW[2]);
			d1 ^= Join(Key.KW[3]);
			B0 = (uint)(d2 >> 32);
			B1 = (uint)d2;
			B2 = (uint)(d1 >> 32);
			B3 = (uint)d1;
		}
	}
}
