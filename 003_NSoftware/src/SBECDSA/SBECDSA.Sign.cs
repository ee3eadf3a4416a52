using System.Numerics;
using SBMath;

namespace SBECDSA
{
	public partial class __Global
	{
		// ECDSA signing and verification (ANSI X9.62 / SEC 1) on the curve given by A, B, base
		// point (X, Y), order N and field P, as GenerateEx takes it: prime fields (24577) with the
		// Fp routines of SBECMath, binary fields (24578) with its F2m ones. The hash is cut to the
		// bit length of N. Plain (BSI TR-03111 form) changes only how callers pad R and S, not
		// the values, so it is accepted and not used here.

		static TLInt ToL(byte[] V)
		{
			TLInt r;
			SBMath.__Global.LCreate(out r);
			SBUtils.__Global.PointerToLInt(ref r, V, 0, V != null ? V.Length : 0);
			return r;
		}

		static BigInteger ToBig(byte[] V)
		{
			return V == null || V.Length == 0 ? BigInteger.Zero : new BigInteger(V, true, true);
		}

		static BigInteger ToBig(TLInt V)
		{
			byte[] b = null;
			SBUtils.__Global.LIntToPointer(V, ref b);
			return ToBig(b);
		}

		static BigInteger HashToInt(byte[] Hash, BigInteger N)
		{
			BigInteger e = ToBig(Hash);
			int excess = (Hash != null ? Hash.Length * 8 : 0) - (int)N.GetBitLength();
			if (excess > 0)
				e >>= excess;
			return e;
		}

		static void Mul(int FldType, int Fld, TLInt X, TLInt Y, TLInt A, TLInt B, TLInt P, BigInteger K, ref TLInt RX, ref TLInt RY)
		{
			TLInt k = ToL(K.ToByteArray(true, true));
			try
			{
				if (FldType == 24577)
					SBECMath.__Global.ECPFpExpJA(X, Y, P, A, k, ref RX, ref RY, Fld);
				else if (FldType == 24578)
					SBECMath.__Global.ECPF2mPExpLDA(X, Y, A, B, P, k, ref RX, ref RY, Fld);
				else
					throw new SBECMath.EElECError(SUnsupportedField);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref k);
			}
		}

		static bool Put(BigInteger V, ref byte[] Buf, ref int Size)
		{
			byte[] b = V.IsZero ? new byte[] { 0 } : V.ToByteArray(true, true);
			if (Buf == null || Size < b.Length || Buf.Length < b.Length)
			{
				Size = b.Length;
				return false;
			}
			System.Array.Copy(b, 0, Buf, 0, b.Length);
			Size = b.Length;
			return true;
		}

		/// <summary>
		/// Signs Hash with the private scalar D. With R or S too small (a size query) the needed
		/// sizes (the byte length of N) are written back and false is returned.
		/// </summary>
		public static bool SignEx(byte[] Hash, byte[] D, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, int Plain,
			ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			BigInteger n = ToBig(N), d = ToBig(D);
			if (n <= 1 || d.IsZero || d >= n)
				throw new SBECMath.EElECError(SInvalidECParameter);
			int ol = (int)((n.GetBitLength() + 7) / 8);
			if (R == null || S == null || RSize < ol || SSize < ol || R.Length < ol || S.Length < ol)
			{
				RSize = ol;
				SSize = ol;
				return false;
			}
			TLInt lp = ToL(P), la = ToL(A), lb = ToL(B), lx, ly, kx, ky;
			SBMath.__Global.LCreate(out lx);
			SBMath.__Global.LCreate(out ly);
			SBMath.__Global.LCreate(out kx);
			SBMath.__Global.LCreate(out ky);
			try
			{
				SBECCommon.__Global.BufferToFieldElement(X, ref lx, lp);
				SBECCommon.__Global.BufferToFieldElement(Y, ref ly, lp);
				SBECCommon.__Global.BufferToFieldElement(A, ref la, lp);
				SBECCommon.__Global.BufferToFieldElement(B, ref lb, lp);
				BigInteger e = HashToInt(Hash, n);
				byte[] rnd = new byte[ol + 8];
				while (true)
				{
					SBRandom.__Global.SBRndGenerate(rnd, 0, rnd.Length);
					BigInteger k = ToBig(rnd) % (n - 1) + 1;
					Mul(FldType, Fld, lx, ly, la, lb, lp, k, ref kx, ref ky);
					if (kx.Length == 0)
						continue;
					BigInteger r = ToBig(kx) % n;
					if (r.IsZero)
						continue;
					BigInteger s = BigInteger.ModPow(k, n - 2, n) * (e + d * r) % n;
					if (s.IsZero)
						continue;
					return Put(r, ref R, ref RSize) & Put(s, ref S, ref SSize);
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref lp);
				SBMath.__Global.LDestroy(ref la);
				SBMath.__Global.LDestroy(ref lb);
				SBMath.__Global.LDestroy(ref lx);
				SBMath.__Global.LDestroy(ref ly);
				SBMath.__Global.LDestroy(ref kx);
				SBMath.__Global.LDestroy(ref ky);
			}
		}

		/// <summary>
		/// True when (R, S) is a valid signature of Hash by the public point (Qx, Qy).
		/// </summary>
		public static bool VerifyEx(byte[] Hash, byte[] Qx, byte[] Qy, byte[] R, byte[] S, byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P,
			int FldType, int Fld, int Plain)
		{
			BigInteger n = ToBig(N), r = ToBig(R), s = ToBig(S);
			if (n <= 1 || r.IsZero || s.IsZero || r >= n || s >= n)
				return false;
			if (FldType != 24577 && FldType != 24578)
				return false;
			TLInt lp = ToL(P), la = ToL(A), lb = ToL(B), lx, ly, qx, qy, x1, y1, x2, y2, x3, y3;
			SBMath.__Global.LCreate(out lx); SBMath.__Global.LCreate(out ly);
			SBMath.__Global.LCreate(out qx); SBMath.__Global.LCreate(out qy);
			SBMath.__Global.LCreate(out x1); SBMath.__Global.LCreate(out y1);
			SBMath.__Global.LCreate(out x2); SBMath.__Global.LCreate(out y2);
			SBMath.__Global.LCreate(out x3); SBMath.__Global.LCreate(out y3);
			try
			{
				SBECCommon.__Global.BufferToFieldElement(X, ref lx, lp);
				SBECCommon.__Global.BufferToFieldElement(Y, ref ly, lp);
				SBECCommon.__Global.BufferToFieldElement(A, ref la, lp);
				SBECCommon.__Global.BufferToFieldElement(B, ref lb, lp);
				SBECCommon.__Global.BufferToFieldElement(Qx, ref qx, lp);
				SBECCommon.__Global.BufferToFieldElement(Qy, ref qy, lp);
				bool onCurve = FldType == 24577 ? SBECMath.__Global.ECPFpPointOnCurve(qx, qy, la, lb, lp, Fld)
					: SBECMath.__Global.ECPF2mPPointOnCurve(qx, qy, la, lb, lp, Fld);
				if (!onCurve)
					return false;
				BigInteger w = BigInteger.ModPow(s, n - 2, n);
				BigInteger u1 = HashToInt(Hash, n) * w % n, u2 = r * w % n;
				Mul(FldType, Fld, lx, ly, la, lb, lp, u1, ref x1, ref y1);
				Mul(FldType, Fld, qx, qy, la, lb, lp, u2, ref x2, ref y2);
				if (x1.Length != 0 && x2.Length != 0 && ToBig(x1) == ToBig(x2))
				{
					// Equal x: the points are equal (then double) or opposite (sum at infinity).
					if (ToBig(y1) != ToBig(y2))
						return false;
					if (FldType == 24577)
						SBECMath.__Global.ECPFpDouble(x1, y1, lp, la, ref x3, ref y3, Fld);
					else
						SBECMath.__Global.ECPF2mPDouble(x1, y1, la, lb, lp, ref x3, ref y3, Fld);
				}
				else if (FldType == 24577)
					SBECMath.__Global.ECPFpAdd(x1, y1, x2, y2, lp, la, ref x3, ref y3, Fld);
				else
					SBECMath.__Global.ECPF2mPAdd(x1, y1, x2, y2, la, lb, lp, ref x3, ref y3, Fld);
				if (x3.Length == 0)
					return false;
				return ToBig(x3) % n == r;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref lp); SBMath.__Global.LDestroy(ref la); SBMath.__Global.LDestroy(ref lb);
				SBMath.__Global.LDestroy(ref lx); SBMath.__Global.LDestroy(ref ly);
				SBMath.__Global.LDestroy(ref qx); SBMath.__Global.LDestroy(ref qy);
				SBMath.__Global.LDestroy(ref x1); SBMath.__Global.LDestroy(ref y1);
				SBMath.__Global.LDestroy(ref x2); SBMath.__Global.LDestroy(ref y2);
				SBMath.__Global.LDestroy(ref x3); SBMath.__Global.LDestroy(ref y3);
			}
		}
	}
}
