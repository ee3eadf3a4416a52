using System.Numerics;
using SBMath;

namespace SBElgamal
{
	public partial class __Global
	{
		// ElGamal key generation and encryption over Z_p*. The group is the MODP group of the
		// requested size (RFC 2409 group 2, RFC 3526) or, for other sizes, a searched safe prime,
		// with generator 2 in both cases.

		static BigInteger Big(TLInt V)
		{
			byte[] b = null;
			SBUtils.__Global.LIntToPointer(V, ref b);
			return b == null || b.Length == 0 ? BigInteger.Zero : new BigInteger(b, true, true);
		}

		static void Put(BigInteger V, TLInt Dest)
		{
			TLInt d = Dest;
			SBUtils.__Global.PointerToLInt(ref d, V.IsZero ? new byte[] { 0 } : V.ToByteArray(true, true));
		}

		static BigInteger RandomBelow(BigInteger Bound)
		{
			byte[] buf = new byte[Bound.GetByteCount(true) + 8];
			SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length);
			return new BigInteger(buf, true, true) % Bound;
		}

		static bool ProbablePrime(BigInteger N)
		{
			if (N < 2) return false;
			foreach (int sp in new[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 })
			{
				if (N == sp) return true;
				if (N % sp == 0) return false;
			}
			BigInteger d = N - 1;
			int r = 0;
			while (d.IsEven) { d >>= 1; r++; }
			for (int i = 0; i < 40; i++)
			{
				BigInteger y = BigInteger.ModPow(RandomBelow(N - 3) + 2, d, N);
				if (y.IsOne || y == N - 1) continue;
				bool composite = true;
				for (int j = 1; j < r && composite; j++)
				{
					y = BigInteger.ModPow(y, 2, N);
					if (y == N - 1) composite = false;
				}
				if (composite) return false;
			}
			return true;
		}

		static BigInteger GroupPrime(int Bits, TSBMathProgressFunc ProgressFunc, object Data)
		{
			int k;
			switch (Bits)
			{
				case 1024: k = 129093; break;
				case 1536: k = 741804; break;
				case 2048: k = 124476; break;
				case 3072: k = 1690314; break;
				case 4096: k = 240904; break;
				case 6144: k = 929484; break;
				case 8192: k = 4743158; break;
				default: k = -1; break;
			}
			if (k >= 0)
				return new BigInteger(SBSRP.__Global.ModpPrime(Bits, k), true, true);
			// p = 2q + 1 with p = 23 mod 24, so 2 generates the subgroup of order q.
			while (true)
			{
				if (ProgressFunc != null && !ProgressFunc(Data))
					return BigInteger.Zero;
				BigInteger q = RandomBelow(BigInteger.One << (Bits - 1)) | (BigInteger.One << (Bits - 2)) | 1;
				q += (11 - q % 12 + 12) % 12;
				for (int i = 0; i < 4096 && q.GetBitLength() <= Bits - 1; i++, q += 12)
				{
					if (ProbablePrime(q) && ProbablePrime(2 * q + 1))
						return 2 * q + 1;
				}
			}
		}

		/// <summary>
		/// A new key: P, G = 2, secret X in [2, P-2] and Y = G^X mod P. False when Bits is below
		/// 256 or the progress callback cancels.
		/// </summary>
		public static bool Generate(int Bits, TLInt P, TLInt G, TLInt X, TLInt Y, TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			if (Bits < 256)
				return false;
			BigInteger p = GroupPrime(Bits, ProgressFunc, Data);
			if (p.IsZero)
				return false;
			BigInteger g = 2, x = RandomBelow(p - 3) + 2;
			Put(p, P);
			Put(g, G);
			Put(x, X);
			Put(BigInteger.ModPow(g, x, p), Y);
			return true;
		}

		/// <summary>
		/// Encrypts Src (below P) to the pair A = G^k, B = Y^k * Src mod P with a fresh random k.
		/// </summary>
		public static bool Encrypt(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
		{
			BigInteger p = Big(P), g = Big(G), y = Big(Y), m = Big(Src);
			if (p < 5 || m >= p || g >= p || y >= p)
				return false;
			BigInteger k = RandomBelow(p - 2) + 1;
			Put(BigInteger.ModPow(g, k, p), A);
			Put(BigInteger.ModPow(y, k, p) * m % p, B);
			return true;
		}
	}
}
