using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using SBMath;

namespace SBSRP
{
	/// <summary>
	/// SRP-6a as TLS uses it (RFC 5054, SHA-1): verifier generation, the server's B and the shared
	/// secret S, and the groups of RFC 5054 appendix A. Values are held in the context as TLInt.
	/// </summary>
	public class __Global
	{
		public static readonly byte[] TSRPPrimes_1024 = Convert.FromHexString(
			"EEAF0AB9ADB38DD69C33F80AFA8FC5E86072618775FF3C0B9EA2314C9C256576D674DF7496EA81D3383B4813D692C6E0E0D5D8E250B98BE48E495C1D6089DAD1" +
			"5DC7D7B46154D6B6CE8EF4AD69B15D4982559B297BCF1885C529F566660E57EC68EDBC3C05726CC02FD4CBF4976EAA9AFD5138FE8376435B9FC61D2FC0EB06E3");
		public static readonly byte[] TSRPPrimes_1536 = Convert.FromHexString(
			"9DEF3CAFB939277AB1F12A8617A47BBBDBA51DF499AC4C80BEEEA9614B19CC4D5F4F5F556E27CBDE51C6A94BE4607A291558903BA0D0F84380B655BB9A22E8DC" +
			"DF028A7CEC67F0D08134B1C8B97989149B609E0BE3BAB63D47548381DBC5B1FC764E3F4B53DD9DA1158BFD3E2B9C8CF56EDF019539349627DB2FD53D24B7C486" +
			"65772E437D6C7F8CE442734AF7CCB7AE837C264AE3A9BEB87F8A2FE9B8B5292E5A021FFF5E91479E8CE7A28C2442C6F315180F93499A234DCF76E3FED135F9BB");
		public static readonly byte[] TSRPPrimes_2048 = Convert.FromHexString(
			"AC6BDB41324A9A9BF166DE5E1389582FAF72B6651987EE07FC3192943DB56050A37329CBB4A099ED8193E0757767A13DD52312AB4B03310DCD7F48A9DA04FD50" +
			"E8083969EDB767B0CF6095179A163AB3661A05FBD5FAAAE82918A9962F0B93B855F97993EC975EEAA80D740ADBF4FF747359D041D5C33EA71D281E446B14773B" +
			"CA97B43A23FB801676BD207A436C6481F1D2B9078717461A5B9D32E688F87748544523B524B0D57D5EA77A2775D2ECFA032CFBDBF52FB3786160279004E57AE6" +
			"AF874E7303CE53299CCC041C7BC308D82A5698F3A8D0C38271AE35F8E9DBFBB694B5C803D89F7AE435DE236D525F54759B65E372FCD68EF20FA7111F9E4AFF73");
		// The larger groups are the MODP groups of RFC 3526:
		// p = 2^n - 2^(n-64) - 1 + 2^64 * (floor(2^(n-130) * pi) + k).
		public static readonly byte[] TSRPPrimes_3072 = ModpPrime(3072, 1690314);
		public static readonly byte[] TSRPPrimes_4096 = ModpPrime(4096, 240904);
		public static readonly byte[] TSRPPrimes_6144 = ModpPrime(6144, 929484);
		public static readonly byte[] TSRPPrimes_8192 = ModpPrime(8192, 4743158);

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

		internal static byte[] ModpPrime(int N, int K)
		{
			int bits = N + 64;
			BigInteger one = BigInteger.One << bits;
			BigInteger pi = 16 * ArcTanInv(5, one) - 4 * ArcTanInv(239, one);
			BigInteger p = (BigInteger.One << N) - (BigInteger.One << (N - 64)) - 1 + (BigInteger.One << 64) * ((pi >> (bits - (N - 130))) + K);
			return p.ToByteArray(true, true);
		}

		static BigInteger ToBig(TLInt A)
		{
			if (A == null || A.Length <= 0)
				return BigInteger.Zero;
			byte[] b = new byte[A.Length * 4];
			Buffer.BlockCopy(A.Digits, 0, b, 0, b.Length);
			return new BigInteger(b, true, false);
		}

		static void FromBig(BigInteger V, TLInt A)
		{
			byte[] b = V.ToByteArray(true, false);
			int words = Math.Max(1, (b.Length + 3) / 4);
			Array.Clear(A.Digits, 0, A.Digits.Length);
			Buffer.BlockCopy(b, 0, A.Digits, 0, b.Length);
			A.Length = words;
		}

		static BigInteger FromBytes(byte[] B)
		{
			return B == null || B.Length == 0 ? BigInteger.Zero : new BigInteger(B, true, true);
		}

		static byte[] Pad(BigInteger V, int Length)
		{
			byte[] b = V.ToByteArray(true, true);
			if (b.Length >= Length)
				return b;
			byte[] r = new byte[Length];
			Array.Copy(b, 0, r, Length - b.Length, b.Length);
			return r;
		}

		static BigInteger H(params byte[][] Parts)
		{
			using (IncrementalHash h = IncrementalHash.CreateHash(HashAlgorithmName.SHA1))
			{
				foreach (byte[] p in Parts)
					h.AppendData(p);
				return new BigInteger(h.GetHashAndReset(), true, true);
			}
		}

		public static void LInitBytes(TLInt A, byte[] Value)
		{
			FromBig(FromBytes(Value), A);
		}

		public static byte[] LIntToBytes(TLInt A)
		{
			BigInteger v = ToBig(A);
			return v.IsZero ? new byte[0] : v.ToByteArray(true, true);
		}

		/// <summary>
		/// The shared secret as TLS takes it for the premaster secret: big-endian without leading
		/// zero bytes.
		/// </summary>
		public static byte[] SrpLIntToBytesImplicit(TLInt A)
		{
			return LIntToBytes(A);
		}

		public static void SrpInitContext(ref TSRPContext Ctx)
		{
			SBMath.__Global.LCreate(out Ctx.A);
			SBMath.__Global.LCreate(out Ctx.A_Small);
			SBMath.__Global.LCreate(out Ctx.B);
			SBMath.__Global.LCreate(out Ctx.B_Small);
			SBMath.__Global.LCreate(out Ctx.V);
			SBMath.__Global.LCreate(out Ctx.U);
			SBMath.__Global.LCreate(out Ctx.N);
			SBMath.__Global.LCreate(out Ctx.K);
			SBMath.__Global.LCreate(out Ctx.G);
			SBMath.__Global.LCreate(out Ctx.X);
			SBMath.__Global.LCreate(out Ctx.S);
			Ctx.Salt = new byte[0];
			Ctx.Initialized = false;
		}

		public static void SrpDestroyContext(ref TSRPContext Ctx)
		{
			SBMath.__Global.LDestroy(ref Ctx.A);
			SBMath.__Global.LDestroy(ref Ctx.A_Small);
			SBMath.__Global.LDestroy(ref Ctx.B);
			SBMath.__Global.LDestroy(ref Ctx.B_Small);
			SBMath.__Global.LDestroy(ref Ctx.V);
			SBMath.__Global.LDestroy(ref Ctx.U);
			SBMath.__Global.LDestroy(ref Ctx.N);
			SBMath.__Global.LDestroy(ref Ctx.K);
			SBMath.__Global.LDestroy(ref Ctx.G);
			SBMath.__Global.LDestroy(ref Ctx.X);
			SBMath.__Global.LDestroy(ref Ctx.S);
			Ctx.Initialized = false;
		}

		/// <summary>
		/// Server start: a random b and B = k*v + g^b mod N with k = H(N | PAD(g)).
		/// </summary>
		public static void SrpServerInit(ref TSRPContext Ctx)
		{
			BigInteger n = ToBig(Ctx.N), g = ToBig(Ctx.G), v = ToBig(Ctx.V);
			int len = (int)((n.GetBitLength() + 7) / 8);
			BigInteger k = H(Pad(n, len), Pad(g, len));
			BigInteger b = new BigInteger(RandomNumberGenerator.GetBytes(32), true, true);
			BigInteger B = (k * v + BigInteger.ModPow(g, b, n)) % n;
			FromBig(k, Ctx.K);
			FromBig(b, Ctx.B_Small);
			FromBig(B, Ctx.B);
			Ctx.Initialized = true;
		}

		/// <summary>
		/// With the client's A in place: u = H(PAD(A) | PAD(B)) and S = (A * v^u)^b mod N.
		/// </summary>
		public static void SrpPrepareServerPreKeyTLS(ref TSRPContext Ctx)
		{
			BigInteger n = ToBig(Ctx.N), v = ToBig(Ctx.V), A = ToBig(Ctx.A), B = ToBig(Ctx.B), b = ToBig(Ctx.B_Small);
			if (n.IsZero || (A % n).IsZero)
				throw new CryptographicException("Invalid SRP client value");
			int len = (int)((n.GetBitLength() + 7) / 8);
			BigInteger u = H(Pad(A, len), Pad(B, len));
			BigInteger S = BigInteger.ModPow(A * BigInteger.ModPow(v, u, n) % n, b, n);
			FromBig(u, Ctx.U);
			FromBig(S, Ctx.S);
		}

		/// <summary>
		/// v = g^x mod N with x = H(s | H(I | ":" | P)).
		/// </summary>
		public static byte[] SrpGenerateVerifier(string Username, string Password, byte[] Prime, byte[] Generator, byte[] Salt)
		{
			byte[] inner = SHA1.HashData(Encoding.UTF8.GetBytes((Username ?? "") + ":" + (Password ?? "")));
			BigInteger x = H(Salt ?? new byte[0], inner);
			return BigInteger.ModPow(FromBytes(Generator), x, FromBytes(Prime)).ToByteArray(true, true);
		}
	}
}
