using System;

namespace SBAES
{
	/// <summary>
	/// AES (FIPS-197) block functions over four big-endian 32-bit words (B0 holds bytes 0..3 of the
	/// block). ExpandKeyForEncryption* builds the round keys, ExpandKeyForDecryption* turns them
	/// into the schedule of the equivalent inverse cipher that Decrypt* runs.
	/// </summary>
	public class __Global
	{
		static readonly byte[] SBox = new byte[256];
		static readonly byte[] InvSBox = new byte[256];

		static __Global()
		{
			byte p = 1, q = 1;
			do
			{
				p = (byte)(p ^ (p << 1) ^ ((p & 0x80) != 0 ? 0x1B : 0));
				q ^= (byte)(q << 1);
				q ^= (byte)(q << 2);
				q ^= (byte)(q << 4);
				if ((q & 0x80) != 0) q ^= 0x09;
				byte x = (byte)(q ^ Rotl8(q, 1) ^ Rotl8(q, 2) ^ Rotl8(q, 3) ^ Rotl8(q, 4) ^ 0x63);
				SBox[p] = x;
			} while (p != 1);
			SBox[0] = 0x63;
			for (int i = 0; i < 256; i++)
				InvSBox[SBox[i]] = (byte)i;
		}

		static byte Rotl8(byte x, int s)
		{
			return (byte)((x << s) | (x >> (8 - s)));
		}

		static byte XTime(byte x)
		{
			return (byte)((x << 1) ^ ((x & 0x80) != 0 ? 0x1B : 0));
		}

		static byte Mul(byte a, byte b)
		{
			byte r = 0;
			while (b != 0)
			{
				if ((b & 1) != 0) r ^= a;
				a = XTime(a);
				b >>= 1;
			}
			return r;
		}

		static uint SubWord(uint w)
		{
			return ((uint)SBox[w >> 24] << 24) | ((uint)SBox[(w >> 16) & 0xFF] << 16) | ((uint)SBox[(w >> 8) & 0xFF] << 8) | SBox[w & 0xFF];
		}

		static uint MixWord(uint w, bool Inverse)
		{
			byte a0 = (byte)(w >> 24), a1 = (byte)(w >> 16), a2 = (byte)(w >> 8), a3 = (byte)w;
			byte r0, r1, r2, r3;
			if (!Inverse)
			{
				r0 = (byte)(Mul(a0, 2) ^ Mul(a1, 3) ^ a2 ^ a3);
				r1 = (byte)(a0 ^ Mul(a1, 2) ^ Mul(a2, 3) ^ a3);
				r2 = (byte)(a0 ^ a1 ^ Mul(a2, 2) ^ Mul(a3, 3));
				r3 = (byte)(Mul(a0, 3) ^ a1 ^ a2 ^ Mul(a3, 2));
			}
			else
			{
				r0 = (byte)(Mul(a0, 14) ^ Mul(a1, 11) ^ Mul(a2, 13) ^ Mul(a3, 9));
				r1 = (byte)(Mul(a0, 9) ^ Mul(a1, 14) ^ Mul(a2, 11) ^ Mul(a3, 13));
				r2 = (byte)(Mul(a0, 13) ^ Mul(a1, 9) ^ Mul(a2, 14) ^ Mul(a3, 11));
				r3 = (byte)(Mul(a0, 11) ^ Mul(a1, 13) ^ Mul(a2, 9) ^ Mul(a3, 14));
			}
			return ((uint)r0 << 24) | ((uint)r1 << 16) | ((uint)r2 << 8) | r3;
		}

		static void ExpandKey(byte[] Key, int Nk, out uint[] ExpandedKey)
		{
			int rounds = Nk + 6;
			uint[] w = new uint[4 * (rounds + 1)];
			for (int i = 0; i < Nk; i++)
				w[i] = ((uint)Key[4 * i] << 24) | ((uint)Key[4 * i + 1] << 16) | ((uint)Key[4 * i + 2] << 8) | Key[4 * i + 3];
			byte rcon = 1;
			for (int i = Nk; i < w.Length; i++)
			{
				uint t = w[i - 1];
				if (i % Nk == 0)
				{
					t = SubWord((t << 8) | (t >> 24)) ^ ((uint)rcon << 24);
					rcon = XTime(rcon);
				}
				else if (Nk > 6 && i % Nk == 4)
					t = SubWord(t);
				w[i] = w[i - Nk] ^ t;
			}
			ExpandedKey = w;
		}

		static void InvertKey(ref uint[] ExpandedKey)
		{
			uint[] w = ExpandedKey;
			int rounds = w.Length / 4 - 1;
			uint[] d = new uint[w.Length];
			for (int r = 0; r <= rounds; r++)
				for (int c = 0; c < 4; c++)
				{
					uint k = w[4 * (rounds - r) + c];
					d[4 * r + c] = (r == 0 || r == rounds) ? k : MixWord(k, true);
				}
			ExpandedKey = d;
		}

		static void Crypt(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key, bool Inverse)
		{
			int rounds = Key.Length / 4 - 1;
			byte[] s = new byte[16];
			uint[] st = { B0 ^ Key[0], B1 ^ Key[1], B2 ^ Key[2], B3 ^ Key[3] };
			for (int r = 1; r <= rounds; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					s[4 * c] = (byte)(st[c] >> 24);
					s[4 * c + 1] = (byte)(st[c] >> 16);
					s[4 * c + 2] = (byte)(st[c] >> 8);
					s[4 * c + 3] = (byte)st[c];
				}
				byte[] box = Inverse ? InvSBox : SBox;
				for (int c = 0; c < 4; c++)
				{
					// Row i of column c comes from column c + i (forward) or c - i (inverse).
					uint w = 0;
					for (int i = 0; i < 4; i++)
					{
						int src = Inverse ? (c - i + 4) % 4 : (c + i) % 4;
						w |= (uint)box[s[4 * src + i]] << (24 - 8 * i);
					}
					if (r != rounds)
						w = MixWord(w, Inverse);
					st[c] = w ^ Key[4 * r + c];
				}
			}
			B0 = st[0];
			B1 = st[1];
			B2 = st[2];
			B3 = st[3];
		}

		public static void ExpandKeyForEncryption128(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandKey(Key, 4, out ExpandedKey);
		}

		public static void ExpandKeyForEncryption192(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandKey(Key, 6, out ExpandedKey);
		}

		public static void ExpandKeyForEncryption256(byte[] Key, out uint[] ExpandedKey)
		{
			ExpandKey(Key, 8, out ExpandedKey);
		}

		public static void ExpandKeyForDecryption128(ref uint[] ExpandedKey)
		{
			InvertKey(ref ExpandedKey);
		}

		public static void ExpandKeyForDecryption192(ref uint[] ExpandedKey)
		{
			InvertKey(ref ExpandedKey);
		}

		public static void ExpandKeyForDecryption256(ref uint[] ExpandedKey)
		{
			InvertKey(ref ExpandedKey);
		}

		public static void Encrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		public static void Encrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		public static void Encrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, false);
		}

		public static void Decrypt128(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, true);
		}

		public static void Decrypt192(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, true);
		}

		public static void Decrypt256(ref uint B0, ref uint B1, ref uint B2, ref uint B3, uint[] Key)
		{
			Crypt(ref B0, ref B1, ref B2, ref B3, Key, true);
		}
	}
}
