using System.Numerics;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		/// <summary>
		/// PKCS#1 RSAPrivateKey from modulus, public and private exponent alone: the primes are
		/// recovered from N, E and D (e*d - 1 = 2^s * t; for a base g, some g^(t*2^i) is a
		/// nontrivial square root of 1 mod N, whose gcd with N gives P), then the CRT values are
		/// computed. With OutSize too small only the needed size is set. False when N, E, D are
		/// not a matching key.
		/// </summary>
		public bool EncodePrivateKey(byte[] PublicModulus, byte[] PublicExponent, byte[] PrivateExponent, ref byte[] OutBuffer, ref int OutSize)
		{
			int nSize = PublicModulus == null ? 0 : PublicModulus.Length;
			int eSize = PublicExponent == null ? 0 : PublicExponent.Length;
			int dSize = PrivateExponent == null ? 0 : PrivateExponent.Length;
			if (nSize == 0 || eSize == 0 || dSize == 0)
				return false;
			BigInteger n = Num(PublicModulus, 0, nSize), e = Num(PublicExponent, 0, eSize), d = Num(PrivateExponent, 0, dSize);
			BigInteger p = RecoverPrime(n, e, d);
			if (p.IsZero)
				return false;
			byte[] pb = Bytes(p), qb = Bytes(n / p);
			return EncodePrivateKey(PublicModulus, 0, nSize, PublicExponent, 0, eSize, PrivateExponent, 0, dSize,
				pb, 0, pb.Length, qb, 0, qb.Length, ref OutBuffer, 0, ref OutSize);
		}

		static BigInteger RecoverPrime(BigInteger N, BigInteger E, BigInteger D)
		{
			BigInteger k = E * D - 1;
			if (k.Sign <= 0 || !k.IsEven || N < 15)
				return BigInteger.Zero;
			BigInteger t = k;
			int s = 0;
			while (t.IsEven)
			{
				t >>= 1;
				s++;
			}
			for (int g = 2; g < 200; g++)
			{
				BigInteger x = BigInteger.ModPow(g, t, N);
				for (int i = 0; i < s; i++)
				{
					if (x.IsOne || x == N - 1)
						break;
					BigInteger y = BigInteger.ModPow(x, 2, N);
					if (y.IsOne)
					{
						BigInteger p = BigInteger.GreatestCommonDivisor(x - 1, N);
						if (p > 1 && p < N)
							return p;
						break;
					}
					x = y;
				}
			}
			return BigInteger.Zero;
		}
	}
}
