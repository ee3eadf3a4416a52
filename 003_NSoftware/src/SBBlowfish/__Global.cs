using System;
using System.Numerics;

namespace SBBlowfish
{
	/// <summary>
	/// Blowfish and the expensive key schedules built on it (bcrypt's EksBlowfishSetup and the
	/// expand-state steps of bcrypt-pbkdf). The initial P-array and S-boxes are the hexadecimal
	/// digits of pi, computed once with Machin's formula.
	/// </summary>
	public class __Global
	{
		static readonly uint[] PiWords = ComputePiWords(18 + 4 * 256);

		static BigInteger ArcTanInv(int X, BigInteger One)
		{
			BigInteger x2 = X * X, term = One / X, sum = term;
			for (int n = 1; !term.IsZero; n++)
			{
				term /= x2;
				if ((n & 1) == 1) sum -= term / (2 * n + 1); else sum += term / (2 * n + 1);
			}
			return sum;
		}

		static uint[] ComputePiWords(int Count)
		{
			int bits = Count * 32 + 64;
			BigInteger one = BigInteger.One << bits;
			BigInteger pi = 16 * ArcTanInv(5, one) - 4 * ArcTanInv(239, one);
			BigInteger frac = pi - 3 * one;
			uint[] w = new uint[Count];
			for (int i = 0; i < Count; i++)
				w[i] = (uint)((frac >> (bits - 32 * (i + 1))) & 0xFFFFFFFF);
			return w;
		}

		static uint GetP(ref TSBBlowfishContext C, int I)
		{
			switch (I)
			{
				case 0: return C.P0; case 1: return C.P1; case 2: return C.P2; case 3: return C.P3; case 4: return C.P4; case 5: return C.P5;
				case 6: return C.P6; case 7: return C.P7; case 8: return C.P8; case 9: return C.P9; case 10: return C.P10; case 11: return C.P11;
				case 12: return C.P12; case 13: return C.P13; case 14: return C.P14; case 15: return C.P15; case 16: return C.P16; default: return C.P17;
			}
		}

		static void SetP(ref TSBBlowfishContext C, int I, uint V)
		{
			switch (I)
			{
				case 0: C.P0 = V; break; case 1: C.P1 = V; break; case 2: C.P2 = V; break; case 3: C.P3 = V; break; case 4: C.P4 = V; break;
				case 5: C.P5 = V; break; case 6: C.P6 = V; break; case 7: C.P7 = V; break; case 8: C.P8 = V; break; case 9: C.P9 = V; break;
				case 10: C.P10 = V; break; case 11: C.P11 = V; break; case 12: C.P12 = V; break; case 13: C.P13 = V; break; case 14: C.P14 = V; break;
				case 15: C.P15 = V; break; case 16: C.P16 = V; break; default: C.P17 = V; break;
			}
		}

		static uint F(ref TSBBlowfishContext C, uint X)
		{
			return ((C.S0[X >> 24] + C.S1[(X >> 16) & 0xFF]) ^ C.S2[(X >> 8) & 0xFF]) + C.S3[X & 0xFF];
		}

		public static void EncryptBlock(ref TSBBlowfishContext Context, ref uint L, ref uint R)
		{
			uint l = L, r = R;
			for (int i = 0; i < 16; i += 2)
			{
				l ^= GetP(ref Context, i);
				r ^= F(ref Context, l);
				r ^= GetP(ref Context, i + 1);
				l ^= F(ref Context, r);
			}
			l ^= Context.P16;
			r ^= Context.P17;
			L = r;
			R = l;
		}

		public static void DecryptBlock(ref TSBBlowfishContext Context, ref uint L, ref uint R)
		{
			uint l = L, r = R;
			for (int i = 17; i > 1; i -= 2)
			{
				l ^= GetP(ref Context, i);
				r ^= F(ref Context, l);
				r ^= GetP(ref Context, i - 1);
				l ^= F(ref Context, r);
			}
			l ^= Context.P1;
			r ^= Context.P0;
			L = r;
			R = l;
		}

		static void InitState(ref TSBBlowfishContext Context)
		{
			Context.Initialize();
			for (int i = 0; i < 18; i++)
				SetP(ref Context, i, PiWords[i]);
			Array.Copy(PiWords, 18, Context.S0, 0, 256);
			Array.Copy(PiWords, 18 + 256, Context.S1, 0, 256);
			Array.Copy(PiWords, 18 + 512, Context.S2, 0, 256);
			Array.Copy(PiWords, 18 + 768, Context.S3, 0, 256);
		}

		static uint StreamWord(byte[] Data, ref int Pos)
		{
			uint w = 0;
			int len = Data != null ? Data.Length : 0;
			for (int i = 0; i < 4; i++)
			{
				if (len == 0) { w <<= 8; continue; }
				if (Pos >= len) Pos = 0;
				w = (w << 8) | Data[Pos++];
			}
			return w;
		}

		static void FillTables(ref TSBBlowfishContext Context, byte[] Salt)
		{
			uint l = 0, r = 0;
			int sp = 0;
			bool salted = Salt != null && Salt.Length > 0;
			for (int i = 0; i < 18; i += 2)
			{
				if (salted) { l ^= StreamWord(Salt, ref sp); r ^= StreamWord(Salt, ref sp); }
				EncryptBlock(ref Context, ref l, ref r);
				SetP(ref Context, i, l);
				SetP(ref Context, i + 1, r);
			}
			uint[][] boxes = { Context.S0, Context.S1, Context.S2, Context.S3 };
			foreach (uint[] box in boxes)
				for (int i = 0; i < 256; i += 2)
				{
					if (salted) { l ^= StreamWord(Salt, ref sp); r ^= StreamWord(Salt, ref sp); }
					EncryptBlock(ref Context, ref l, ref r);
					box[i] = l;
					box[i + 1] = r;
				}
		}

		static void XorKey(ref TSBBlowfishContext Context, byte[] Key)
		{
			int kp = 0;
			for (int i = 0; i < 18; i++)
				SetP(ref Context, i, GetP(ref Context, i) ^ StreamWord(Key, ref kp));
		}

		/// <summary>
		/// The standard key schedule for a key of 4 to 56 bytes.
		/// </summary>
		public static void Initialize(ref TSBBlowfishContext Context, byte[] Key)
		{
			InitState(ref Context);
			XorKey(ref Context, Key);
			FillTables(ref Context, null);
		}

		/// <summary>
		/// Mixes Key into the current state with no salt (expand0state).
		/// </summary>
		public static void EksInitializeEx0(ref TSBBlowfishContext Context, byte[] Key)
		{
			XorKey(ref Context, Key);
			FillTables(ref Context, null);
		}

		/// <summary>
		/// Starts from the initial state and mixes Password with Salt (expandstate).
		/// </summary>
		public static void EksInitializeEx(ref TSBBlowfishContext Context, byte[] Salt, byte[] Password)
		{
			InitState(ref Context);
			XorKey(ref Context, Password);
			FillTables(ref Context, Salt);
		}

		/// <summary>
		/// bcrypt's EksBlowfishSetup with 2^Rounds iterations.
		/// </summary>
		public static void EksInitialize(ref TSBBlowfishContext Context, int Rounds, byte[] Salt, byte[] Password)
		{
			EksInitializeEx(ref Context, Salt, Password);
			long n = 1L << Rounds;
			for (long i = 0; i < n; i++)
			{
				EksInitializeEx0(ref Context, Password);
				EksInitializeEx0(ref Context, Salt);
			}
		}
	}
}
