using System;
using System.Formats.Asn1;
using System.Numerics;

namespace SBDSA
{
	public partial class __Global
	{
		// DSA (FIPS 186-4) pieces the key and crypto classes call: domain and key generation for
		// any (L, N), signing with the hash cut to the bit length of Q, verification, and the
		// PKCS#8 form keystores (JKS) keep keys in. Values are unsigned big-endian byte arrays.

		static BigInteger Num(byte[] V, int Size)
		{
			if (V == null || Size <= 0)
				return BigInteger.Zero;
			return new BigInteger(new ReadOnlySpan<byte>(V, 0, Math.Min(Size, V.Length)), true, true);
		}

		static BigInteger Num(byte[] V)
		{
			return Num(V, V != null ? V.Length : 0);
		}

		static byte[] Bytes(BigInteger V)
		{
			return V.IsZero ? new byte[] { 0 } : V.ToByteArray(true, true);
		}

		static bool Store(BigInteger V, ref byte[] Buf, ref int Size)
		{
			byte[] b = Bytes(V);
			if (Buf == null || Buf.Length < b.Length)
				Buf = new byte[b.Length];
			Array.Copy(b, 0, Buf, 0, b.Length);
			Size = b.Length;
			return true;
		}

		static BigInteger RandomBelow(BigInteger Bound)
		{
			byte[] buf = new byte[Bound.GetByteCount(true) + 8];
			SBRandom.__Global.SBRndGenerate(buf, 0, buf.Length);
			return new BigInteger(buf, true, true) % Bound;
		}

		static bool ProbablePrime(BigInteger N, int Rounds)
		{
			if (N < 2) return false;
			foreach (int sp in new[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47 })
			{
				if (N == sp) return true;
				if (N % sp == 0) return false;
			}
			BigInteger d = N - 1;
			int r = 0;
			while (d.IsEven) { d >>= 1; r++; }
			for (int i = 0; i < Rounds; i++)
			{
				BigInteger a = RandomBelow(N - 3) + 2;
				BigInteger y = BigInteger.ModPow(a, d, N);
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

		static BigInteger RandomOddWithTopBit(int Bits)
		{
			BigInteger v = RandomBelow(BigInteger.One << Bits);
			return v | (BigInteger.One << (Bits - 1)) | BigInteger.One;
		}

		static bool Cancelled(SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			return ProgressFunc != null && !ProgressFunc(Data);
		}

		/// <summary>
		/// New domain parameters with a PBits-bit P and QBits-bit Q, and a key pair on them.
		/// With any buffer too small the needed sizes are written back and false is returned; a
		/// progress callback that answers false cancels with false.
		/// </summary>
		public static bool GenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, SBMath.TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			int pl = (PBits + 7) >> 3, ql = (QBits + 7) >> 3;
			if (PSize < pl || GSize < pl || YSize < pl || QSize < ql || XSize < ql)
			{
				PSize = pl; GSize = pl; YSize = pl; QSize = ql; XSize = ql;
				return false;
			}
			if (PBits < 512 || QBits < 160 || QBits >= PBits)
				return false;
			BigInteger q, p;
			do
			{
				if (Cancelled(ProgressFunc, Data)) return false;
				q = RandomOddWithTopBit(QBits);
			}
			while (!ProbablePrime(q, 40));
			BigInteger twoQ = 2 * q;
			while (true)
			{
				if (Cancelled(ProgressFunc, Data)) return false;
				// p = 1 mod 2q, with its top bit set.
				BigInteger c = RandomOddWithTopBit(PBits);
				p = c - (c % twoQ) + 1;
				if (p.GetBitLength() == PBits && ProbablePrime(p, 40))
					break;
			}
			BigInteger e = (p - 1) / q, g = BigInteger.One;
			for (BigInteger h = 2; g.IsOne; h++)
				g = BigInteger.ModPow(h, e, p);
			BigInteger x = RandomBelow(q - 1) + 1;
			BigInteger y = BigInteger.ModPow(g, x, p);
			return Store(p, ref P, ref PSize) & Store(q, ref Q, ref QSize) & Store(g, ref G, ref GSize)
				& Store(y, ref Y, ref YSize) & Store(x, ref X, ref XSize);
		}

		/// <summary>
		/// Key generation for a Bits-bit P with the Q size FIPS 186-4 pairs with it (160 bits up to
		/// 1024, 256 above).
		/// </summary>
		public static bool Generate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			return GenerateEx(Bits, Bits > 1024 ? 256 : 160, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
		}

		/// <summary>
		/// As above, and also the private key blob (EncodePrivateKey form).
		/// </summary>
		public static bool Generate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize,
			SBMath.TSBMathProgressFunc ProgressFunc, object Data)
		{
			int pl = (Bits + 7) >> 3, ql = Bits > 1024 ? 32 : 20, bl = pl * 3 + ql + 64;
			if (PSize < pl || GSize < pl || YSize < pl || QSize < ql || XSize < ql || PrivateKeyBlobSize < bl)
			{
				PSize = pl; GSize = pl; YSize = pl; QSize = ql; XSize = ql; PrivateKeyBlobSize = bl;
				return false;
			}
			if (!GenerateEx(Bits, ql * 8, ref P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize, ProgressFunc, Data))
				return false;
			byte[] p = SBUtils.__Global.CloneArray(P, 0, PSize), q = SBUtils.__Global.CloneArray(Q, 0, QSize), g = SBUtils.__Global.CloneArray(G, 0, GSize);
			byte[] y = SBUtils.__Global.CloneArray(Y, 0, YSize), x = SBUtils.__Global.CloneArray(X, 0, XSize);
			return EncodePrivateKey(p, q, g, y, x, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
		}

		static BigInteger HashValue(byte[] Hash, int HashSize, BigInteger Q)
		{
			BigInteger z = Num(Hash, HashSize);
			int excess = Math.Min(HashSize, Hash != null ? Hash.Length : 0) * 8 - (int)Q.GetBitLength();
			return excess > 0 ? z >> excess : z;
		}

		/// <summary>
		/// Signs a hash of any length (cut to the bit length of Q). With R or S smaller than Q
		/// the needed sizes are written back and false is returned.
		/// </summary>
		public static bool SignEx(byte[] Hash, int HashSize, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, int XSize,
			ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			BigInteger p = Num(P, PSize), q = Num(Q, QSize), g = Num(G, GSize), x = Num(X, XSize);
			if (p < 3 || q < 3 || g < 2 || x.IsZero || x >= q)
				return false;
			int ql = q.GetByteCount(true);
			if (R == null || S == null || RSize < ql || SSize < ql || R.Length < ql || S.Length < ql)
			{
				RSize = ql;
				SSize = ql;
				return false;
			}
			BigInteger z = HashValue(Hash, HashSize, q);
			while (true)
			{
				BigInteger k = RandomBelow(q - 1) + 1;
				BigInteger r = BigInteger.ModPow(g, k, p) % q;
				if (r.IsZero) continue;
				BigInteger s = BigInteger.ModPow(k, q - 2, q) * (z + x * r) % q;
				if (s.IsZero) continue;
				return Store(r, ref R, ref RSize) & Store(s, ref S, ref SSize);
			}
		}

		/// <summary>
		/// True when (R, S) is a valid signature of Hash under the public key Y.
		/// </summary>
		public static bool ValidateSignature(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] R, byte[] S)
		{
			BigInteger p = Num(P), q = Num(Q), g = Num(G), y = Num(Y), r = Num(R), s = Num(S);
			if (p < 3 || q < 3 || g < 2 || y < 2 || y >= p)
				return false;
			if (r.IsZero || s.IsZero || r >= q || s >= q)
				return false;
			BigInteger w = BigInteger.ModPow(s, q - 2, q);
			BigInteger u1 = HashValue(Hash, Hash != null ? Hash.Length : 0, q) * w % q, u2 = r * w % q;
			BigInteger v = BigInteger.ModPow(g, u1, p) * BigInteger.ModPow(y, u2, p) % p % q;
			return v == r;
		}

		/// <summary>
		/// Reads a DSA key in PKCS#8 PrivateKeyInfo form (as JKS and PKCS#12 keep it):
		/// AlgorithmIdentifier { id-dsa, Dss-Parms { p, q, g } } and the private value x; Y is
		/// computed. P is filled in place; the sizes follow DecodePrivateKey.
		/// </summary>
		public static bool DecodePrivateKeyJKS(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, ref int GSize,
			ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
		{
			BigInteger p, q, g, x;
			try
			{
				AsnReader seq = new AsnReader(Buffer, AsnEncodingRules.BER).ReadSequence();
				seq.ReadInteger();
				AsnReader alg = seq.ReadSequence();
				if (alg.ReadObjectIdentifier() != "1.2.840.10040.4.1")
					return false;
				AsnReader parms = alg.ReadSequence();
				p = parms.ReadInteger();
				q = parms.ReadInteger();
				g = parms.ReadInteger();
				x = new AsnReader(seq.ReadOctetString(), AsnEncodingRules.BER).ReadInteger();
			}
			catch (Exception)
			{
				return false;
			}
			if (p.Sign <= 0 || q.Sign <= 0 || g.Sign <= 0 || x.Sign <= 0)
				return false;
			BigInteger y = BigInteger.ModPow(g, x, p);
			byte[] bp = Bytes(p), bq = Bytes(q), bg = Bytes(g), by = Bytes(y), bx = Bytes(x);
			if (P == null || PSize < bp.Length || P.Length < bp.Length || QSize < bq.Length || GSize < bg.Length || YSize < by.Length || XSize < bx.Length)
			{
				PSize = bp.Length; QSize = bq.Length; GSize = bg.Length; YSize = by.Length; XSize = bx.Length;
				return false;
			}
			Array.Copy(bp, 0, P, 0, bp.Length);
			PSize = bp.Length;
			return Store(q, ref Q, ref QSize) & Store(g, ref G, ref GSize) & Store(y, ref Y, ref YSize) & Store(x, ref X, ref XSize);
		}
	}
}
