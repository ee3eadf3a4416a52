using System;

namespace SBEdMath
{
public partial class __Global
{
#region Global constants in sbedmath.consts.inc
internal const string SEDIncorrectParamLength = "Incorrect parameter length";
internal const string SEDAbortAllZeroResult = "All-zero result should be aborted";

/// <summary>
/// Shifting the 32-bit minimum left by 32 leaves only bit 63 of the long set.
/// </summary>
internal const long SignMaskInt64 = unchecked((long)-2147483648 << 32);
internal const int SignMaskInt = unchecked((int)-2147483648);
internal const long Top39Bits = -33554432L;
internal const long Top38Bits = -67108864L;
internal const int Bottom25Bits = 0x1ffffff;
internal const int Bottom26Bits = 0x3ffffff;
internal const uint POINT448_MASK   = 0x0fffffff;
internal const uint POINT448_MASK2  = 0x1ffffffe;
internal const int SCALAR448_BITS   = 446;
internal const int SCALAR448_WORDS  = 14;
#endregion

#region Global constants in sbedmath.const.inc
internal static readonly TSBFieldElement25519 FE25519_D;
internal static readonly TSBFieldElement25519 FE25519_D2;
internal static readonly TSBFieldElement25519 FE25519_SQRTM1;
internal static readonly TSBFieldElement448 BASE_POINT448_X;
internal static readonly TSBFieldElement448 BASE_POINT448_Y;
internal static readonly TSBFieldElement448 BASE_POINT448_GOLDILOCKS_X;
internal static readonly TSBFieldElement448 FE448_D_SQRTM1;
internal static readonly uint[] SCALARMUL448_FIXED_WINDOW_ADJUSTMENT;
internal static readonly uint[] CURVE448_PRIME_ORDER_LOW;
internal static readonly int[] GE25519_PRECOMP_TABLE_RAW;
internal static readonly TSBGroupElement25519_Precomp[] GE25519_PRECOMP_TABLE2;
/// <summary>
/// Not readonly because it is filled on demand: each SC448 public wrapper calls
/// InitializeCurve448Order whenever its PrimeLow is null or empty.
/// </summary>
internal static TSBBarrettPrime G_Curve448_PrimeOrder;
internal static TElFixedBaseTable448 G_FixedBaseTable448;
internal static TElFixedBaseTable448 G_FixedBaseTable448_Goldilocks;
#endregion

public static void CryptoScalarMult25519(byte[] N, byte[] P, byte[] Q)
{
	TSBGroupElement25519_P3 ge;
	TSBFieldElement25519 t, invz;
	byte[] bp = null;
	int i;
	byte b;
	bool limitExceeded;
	{var _r = new TSBGroupElement25519_P3(); ge = _r;}
	{var _r = new TSBFieldElement25519(); t = _r;}
	{var _r = new TSBFieldElement25519(); invz = _r;}
	bp = null;

	// All three buffers must be exactly 32 bytes; a null array counts as length 0 and fails the
	// same check.
	if ((N == null ? 0 : ((Array)N).Length) != 32 || (P == null ? 0 : ((Array)P).Length) != 32 || (Q == null ? 0 : ((Array)Q).Length) != 32)
		throw new SBBaseClasses.EElBasicCryptoError(__Global.SEDIncorrectParamLength);

	// The fixed-base path is taken only when P is the byte 9 followed by 31 zero bytes; any other
	// P goes to the generic routine, including one that starts with 9 but has a non-zero later
	// byte.
	limitExceeded = true;
	if (P[0] == 9)
	{
		b = 0;
		for (i = 3 - 2; i <= 32 - 1; i++)
			b |= P[i];
		if (b != 0)
			limitExceeded = false;
	}
	else
	{
		limitExceeded = false;
	}
	if (limitExceeded)
	{
		// Clamping is applied to bp, which is filled from N, so N itself is not modified.
		SBUtils.__Global.SetLength(ref bp, 32);
		SBUtils.__Global.SBMove(N, 0, bp, 0, (bp == null ? 0 : ((Array)bp).Length));
		
		// clamp the private key (little-endian specific)
		bp[0] = (byte)(bp[0] & ~7);
		// Together with the low three bits cleared above, this clears bit 255 and sets bit 254,
		// making the scalar a multiple of 8 with bit 254 set.
		bp[32 - 1] = (byte)((bp[32 - 1] & ~0x80) | 0x40);
		
		GE25519_ScalarMultFixedBase(ref ge, bp);
		// Maps the Edwards result to the Montgomery u-coordinate as (Z+Y)/(Z−Y), which is
		// (1+y)/(1−y) in affine terms; the single inversion is the only division.
		FE25519_Add(ref t, ge.Z, ge.Y);
		FE25519_Sub(ref invz, ge.Z, ge.Y);
		{FE25519_Invert(ref invz, invz);}
		FE25519_Mul(ref t, t, invz);
		FE25519_ToBytes(Q, t);
	}
	else
	{
		CryptoScalarMultGeneric25519(N, P, Q);
	}
}

/// <summary>
/// Decodes 32 bytes into extended coordinates with Z = 1 and T = X·Y, and returns false when no x
/// exists for the decoded y. The sign test at the end keeps the x whose sign differs from bit 7 of
/// s[31], so the point returned is the negation of the encoded one. The method branches on the
/// input, so its timing depends on it.
/// </summary>
public static bool GE25519_FromBytes_Negative_Vartime(ref TSBGroupElement25519_P3 h, byte[] s)
{
	TSBFieldElement25519 u, v, v3, vxx, check;
	{var _r = new TSBFieldElement25519(); u = _r;}
	{var _r = new TSBFieldElement25519(); v = _r;}
	{var _r = new TSBFieldElement25519(); v3 = _r;}
	{var _r = new TSBFieldElement25519(); vxx = _r;}
	{var _r = new TSBFieldElement25519(); check = _r;}
	bool __result = false;

	{FE25519_FromBytes(ref h.Y, s);}
	{FE25519_One(ref h.Z);}
	FE25519_Sq(ref u, h.Y);                      /* u = y^2 */
	FE25519_Mul(ref v, u, __Global.FE25519_D);	 /* v = d*y^2*/
	FE25519_Sub(ref u, u, h.Z);                  /* u = y^2-1 */
	FE25519_Add(ref v, v, h.Z);                  /* v = d*y^2+1 */

	FE25519_Sq(ref v3, v);
	FE25519_Mul(ref v3, v3, v); /* v3 = v^3 */
	FE25519_Sq(ref h.X, v3);
	FE25519_Mul(ref h.X, h.X, v);
	FE25519_Mul(ref h.X, h.X, u); /* x = uv^7 */

	// begin pow22523
	{FE25519_Pow22523(ref h.X, h.X);}
	// end pow22523

	FE25519_Mul(ref h.X, h.X, v3);
	FE25519_Mul(ref h.X, h.X, u);    /* x = uv^3(uv^7)^((q-5)/8) */
	FE25519_Sq(ref vxx, h.X);
	FE25519_Mul(ref vxx, vxx, v);
	FE25519_Sub(ref check, vxx, u);	/* vx^2-u */
	// If v·x² equals u, x is already a root. If it equals −u, multiplying by FE25519_SQRTM1 turns
	// x into a root. Any other outcome means y has no matching x, and the method returns false.
	if (FE25519_IsNonZero(check)) {
		FE25519_Add(ref check, vxx, u);	/* vx^2 + u */
		if (FE25519_IsNonZero(check)) {
			__result = false;
			return __result;
		}
		FE25519_Mul(ref h.X, h.X, __Global.FE25519_SQRTM1);
	}

	if (FE25519_IsNegative(h.X) == (s[31] >> 7))
	{
		FE25519_Neg(ref h.X, h.X);
	}

	FE25519_Mul(ref h.T, h.X, h.Y);
	__result = true;
	return __result;
}

/// <summary>
/// Computes R = a·A + b·B over one shared chain of doublings, where a and b are the 32-byte scalars
/// BufA and BufB and B is the point whose multiples fill GE25519_PRECOMP_TABLE2. Timing depends on
/// the scalar digits.
/// </summary>
public static void GE25519_Double_ScalarMult_Vartime(ref TSBGroupElement25519_P2 R, byte[] BufA, TSBGroupElement25519_P3 A, byte[] BufB)
{
	sbyte[] aslide = new sbyte[256];
	sbyte[] bslide = new sbyte[256];
	TSBGroupElement25519_Cached[] Ai = new TSBGroupElement25519_Cached[8];
	TSBGroupElement25519_P1P1 t;
	TSBGroupElement25519_P3 u, t2;
	int i;
	{var _r = new TSBGroupElement25519_P1P1(); t = _r;}
	for(int sbci = 0; sbci < Ai.Length; sbci++)
	{
		var _r = new TSBGroupElement25519_Cached();
		Ai[sbci] = _r;
	}
	{var _r = new TSBGroupElement25519_P3(); u = _r;}
	{var _r = new TSBGroupElement25519_P3(); t2 = _r;}
	// Slide recodes each scalar into 256 signed digits. Because Ai has only 8 entries, the
	// indexing below requires every non-zero digit to be odd and at most 15 in magnitude.
	Slide(ref aslide, BufA);
	Slide(ref bslide, BufB);

	// Ai = A^(2i + 1) for i = 0...7
	
	GE25519_P3_to_Cached(ref Ai[0], A);	// A' = A
	GE25519_P3_Double(ref t, A);
	GE25519_P1P1_to_P3(ref t2, t);			// t2 = A2
	
	GE25519_Add(ref t, t2, Ai[0]);		// A3' = A2 + A' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[1], u);
	
	GE25519_Add(ref t, t2, Ai[1]);		// A5' = A2 + A3' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[2], u);
	
	GE25519_Add(ref t, t2, Ai[2]);		// A7' = A2 + A5' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[3], u);
	
	GE25519_Add(ref t, t2, Ai[3]);		// A9' = A2 + A7' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[4], u);
	
	GE25519_Add(ref t, t2, Ai[4]);		// A11' = A2 + A9' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[5], u);
	
	GE25519_Add(ref t, t2, Ai[5]);		// A13' = A2 + A11' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[6], u);
	
	GE25519_Add(ref t, t2, Ai[6]);		// A15' = A2 + A13' ..
	GE25519_P1P1_to_P3(ref u, t);
	GE25519_P3_to_Cached(ref Ai[7], u);
	
	GE25519_P2_Zero(ref R);

	// Skips the leading zero digits of both recodings so that doubling starts at the highest
	// non-zero position; if both scalars are zero, i ends at −1 and R stays the identity.
	for (i = 255; i >= 0; --i) {
		if (aslide[i] != 0 || bslide[i] != 0) break;
	}

	for (; i >= 0; --i) {
		GE25519_P2_Double(ref t, R);

		if (aslide[i] > 0) {
			GE25519_P1P1_to_P3(ref u, t);
			// A digit d selects Ai[d >> 1]: d = 7 gives Ai[3] = 7A, and d = −7 subtracts that same
			// entry.
			GE25519_Add(ref t, u, Ai[aslide[i] >> 1]);
		} else if (aslide[i] < 0) {
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_Sub(ref t, u, Ai[-aslide[i] >> 1]);
		}

		if (bslide[i] > 0) {
			GE25519_P1P1_to_P3(ref u, t);
			// The base-point table is indexed by d/2 in the same way (d = 5 selects entry 2); MAdd
			// and MSub take the precomputed form directly.
			GE25519_MAdd(ref t,u, GE25519_PRECOMP_TABLE2[bslide[i]/2]);
		} else if (bslide[i] < 0) {
			GE25519_P1P1_to_P3(ref u, t);
			GE25519_MSub(ref t, u, GE25519_PRECOMP_TABLE2[-bslide[i]/2]);
		}

		// Converting to P2 drops T, which the next doubling does not need; additions go through P3
		// because they do need it.
		GE25519_P1P1_to_P2(ref R, t);
	}
}

public static void CryptoScalarMult448(byte[] N, byte[] P, byte[] Q)
{
	TSBGroupElement448_Extensible ge;
	TSBFieldElement448 t, x, z;
	uint[] np = null;
	byte[] bp = null;
	int i;
	byte b;
	bool limitExceeded;
	{var _r = new TSBGroupElement448_Extensible(); ge = _r;}
	{var _r = new TSBFieldElement448(); t = _r;}
	{var _r = new TSBFieldElement448(); x = _r;}
	{var _r = new TSBFieldElement448(); z = _r;}
	np = null;
	bp = null;

	// All three buffers must be exactly 56 bytes, with null counted as length 0.
	if ((N == null ? 0 : ((Array)N).Length) != 56 || (P == null ? 0 : ((Array)P).Length) != 56 || (Q == null ? 0 : ((Array)Q).Length) != 56)
		throw new SBBaseClasses.EElBasicCryptoError(__Global.SEDIncorrectParamLength);

	limitExceeded = true;
	// Fixed-base path only when P is the byte 5 followed by 55 zero bytes.
	if (P[0] == 5)
	{
		b = 0;
		for (i = 3 - 2; i <= 56 - 1; i++)
			b |= P[i];
		if (b != 0)
			limitExceeded = false;
	}
	else
	{
		limitExceeded = false;
	}
	if (limitExceeded)
	{
		SBUtils.__Global.SetLength(ref bp, 56);
		SBUtils.__Global.SBMove(N, 0, bp, 0, (bp == null ? 0 : ((Array)bp).Length));
		
		// clamp the private key (little-endian specific)
		bp[0] = (byte)(bp[0] & ~3);
		// Together with the low two bits cleared above, this makes the scalar a multiple of 4 with
		// bit 447 set.
		bp[56 - 1] |= 0x80;
		
		// The clamped bytes become SCALAR448_WORDS (14) 32-bit words for the fixed-base table
		// walk.
		SBUtils.__Global.SetLength(ref np, (int)__Global.SCALAR448_WORDS);
		SC448_BarrettDeserialize(ref np, bp);
		GE448_ScalarMultFixedBase(ref ge, np, TElFixedBaseTable448.GetInstance());
		// The output u is Y²/X² of the result point, computed with a single inversion of X².
		FE448_Sq(ref t, ge.Y);
		FE448_Sq(ref x, ge.X);
		FE448_Invert(ref z, x);
		FE448_Mul(ref x, t, z);
		FE448_ToBytes(Q, x);
	}
	else
	{
		CryptoScalarMultGeneric448(N, P, Q);
	}
}

/// <summary>
/// Returns FE448_IsZero of the difference after both values are fully reduced, so two different
/// representations of the same value compare equal. The reduction runs on x and y, which are filled
/// from a and b, rather than on a and b.
/// </summary>
public static uint FE448_Equal(TSBFieldElement448 a, TSBFieldElement448 b)
{
	TSBFieldElement448 x, y, d;
	{var _r = new TSBFieldElement448(); x = _r;}
	{var _r = new TSBFieldElement448(); y = _r;}
	{var _r = new TSBFieldElement448(); d = _r;}
	FE448_Copy(ref x, a);
	FE448_Copy(ref y, b);
	{FE448_Reduce(ref x);}
	FE448_Reduce(ref y);
	FE448_Sub(ref d, x, y);
	return FE448_IsZero(d);
}

/// <summary>
/// Doubles a in place. From the incoming X, Y, Z it ends with T = 2XY, U = X²+Y², Z =
/// (Y²−X²)(2Z²−Y²+X²), X = (2Z²−Y²+X²)·2XY and Y = (Y²−X²)(X²+Y²). X holds Z² for a moment before
/// it is recomputed, so each coordinate must be read before the step that overwrites it.
/// </summary>
public static void GE448_DoubleTwistedExtensible(ref TSBGroupElement448_TwistedExtensible a)
{
	TSBFieldElement448 b, c, d, e;
	{var _r = new TSBFieldElement448(); b = _r;}
	{var _r = new TSBFieldElement448(); c = _r;}
	{var _r = new TSBFieldElement448(); d = _r;}
	{var _r = new TSBFieldElement448(); e = _r;}
	
	FE448_Sq(ref d, a.X);
	FE448_Sq(ref b, a.Y);
	FE448_Add(ref a.U, d, b);
	FE448_Add(ref a.T, a.Y, a.X);
	FE448_Sq(ref c, a.T);
	FE448_Sub(ref a.T, c, a.U);
	FE448_Sub(ref c, b, d);
	FE448_Sq(ref a.X, a.Z);
	FE448_Add(ref a.Z, a.X, a.X);
	FE448_Sub(ref b, a.Z, c);
	FE448_Mul(ref a.Z, c, b);
	FE448_Mul(ref a.X, b, a.T);
	FE448_Mul(ref a.Y, c, a.U);
}

/// <summary>
/// The same doubling pattern for the untwisted form. Here c = X²+Y² and U = Y²−X², so b =
/// 2Z²−X²−Y², Z = c·b, X = b·2XY and Y = c·U, with T left as 2XY.
/// </summary>
public static void GE448_DoubleExtensible(ref TSBGroupElement448_Extensible a)
{
	TSBFieldElement448 b, c, d, e;
	{var _r = new TSBFieldElement448(); b = _r;}
	{var _r = new TSBFieldElement448(); c = _r;}
	{var _r = new TSBFieldElement448(); d = _r;}
	{var _r = new TSBFieldElement448(); e = _r;}
	
	FE448_Sq(ref d, a.X);
	FE448_Sq(ref b, a.Y);
	FE448_Add(ref c, d, b);
	FE448_Add(ref a.T, a.Y, a.X);
	FE448_Sq(ref a.U, a.T);
	FE448_Sub(ref a.T, a.U, c);
	FE448_Sub(ref a.U, b, d);
	FE448_Sq(ref a.X, a.Z);
	FE448_Add(ref a.Z, a.X, a.X);
	FE448_Sub(ref b, a.Z, c);
	FE448_Mul(ref a.Z, c, b);
	FE448_Mul(ref a.X, b, a.T);
	FE448_Mul(ref a.Y, c, a.U);
}

/// <summary>
/// Builds the Niels form A = Y−X, B = X+Y, C = −78164·U·T and Z = 2Z. b.Z holds the scaled product
/// as scratch before it receives 2Z, so the last line must stay last.
/// </summary>
public static void GE448_TwistedExtensibleToTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels b, TSBGroupElement448_TwistedExtensible a)
{
	FE448_Sub(ref b.N.A, a.Y, a.X);
	FE448_Add(ref b.N.B, a.X, a.Y);
	FE448_Mul(ref b.N.C, a.U, a.T);
	FE448_MulW(ref b.Z, b.N.C, 78164);
	FE448_Neg(ref b.N.C, b.Z);
	FE448_Add(ref b.Z, a.Z, a.Z);
}

public static void GE448_AddTwistedPNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible e, TSBGroupElement448_TwistedProjectiveNiels a)
{
	TSBFieldElement448 zz, f;
	{var _r = new TSBFieldElement448(); zz = _r;}
	{var _r = new TSBFieldElement448(); f = _r;}
	// The Niels point's Z is folded into e.Z first, because the addition below receives only a.N.
	FE448_Mul(ref zz, e.Z, a.Z);
	FE448_Copy(ref e.Z, zz);
	{GE448_AddTwistedNielsToTwistedExtensible(ref e, a.N);}
}

/// <summary>
/// Produces one field element in b from a. Because b also serves as scratch throughout, only its
/// final value is meaningful.
/// </summary>
public static void GE448_UntwistAndDoubleAndSerialize(ref TSBFieldElement448 b, TSBGroupElement448_TwistedExtensible a)
{
	TSBFieldElement448 aa, bb, bba, t2;
	{var _r = new TSBFieldElement448(); aa = _r;}
	{var _r = new TSBFieldElement448(); bb = _r;}
	{var _r = new TSBFieldElement448(); bba = _r;}
	{var _r = new TSBFieldElement448(); t2 = _r;}

	FE448_Mul(ref aa, a.Y, a.X); // XY
	FE448_Add(ref b, a.Y, a.X); // Y + X
	FE448_Sq(ref bb, b); // YY + 2XY + XX
	FE448_Add(ref t2, aa, aa); // 2XY
	FE448_Sub(ref b, bb, t2); // YY + XX
	FE448_Sq(ref t2, a.Z); FE448_Sq(ref bb, t2); // bb = ZZZZ
	FE448_Add(ref t2, b, b); // 2YY + 2XX
	// After the two multiply-and-negate rounds, b = 39082²·s and t2 = −39082·s, where s = 2YY +
	// 2XX.
	FE448_MulW(ref b, t2, 39082);
	FE448_Neg(ref t2, b);
	FE448_MulW(ref bba, t2, 39082);
	FE448_Neg(ref b, bba);

	// t2 becomes b·t2·Z⁴, the single value passed to the inverse square root.
	FE448_Mul(ref bba, t2, bb);
	FE448_Mul(ref t2, b, bba);

	// With r = Isr(t2), the final b is 39082²·s·r·XY; bba is left holding t2·r².
	FE448_Isr(ref bba, t2);
	FE448_Mul(ref bb, b, bba);
	FE448_Sq(ref b, bba);
	FE448_Mul(ref bba, t2, b);
	FE448_Mul(ref b, bb, aa);
}

/// <summary>
/// Public overload that supplies FE448_D_SQRTM1 as the sdm1 factor.
/// </summary>
public static uint GE448_DeserializeAndTwistApprox(ref TSBGroupElement448_TwistedExtensible a, TSBFieldElement448 sz)
{
	uint res = GE448_DeserializeAndTwistApprox(ref a, __Global.FE448_D_SQRTM1, sz);
	return res;
}

/// <summary>
/// Decodes the field element sz into a in place and ends with Z = 1, T = X and U = Y. It returns
/// FE448_IsZero(T − 1) taken from the last computed T, so a non-zero return means that T equalled
/// 1.
/// </summary>
internal static uint GE448_DeserializeAndTwistApprox(ref TSBGroupElement448_TwistedExtensible a, TSBFieldElement448 sdm1, TSBFieldElement448 sz)
{
	TSBFieldElement448 b, sgnz;
	{var _r = new TSBFieldElement448(); b = _r;}
	{var _r = new TSBFieldElement448(); sgnz = _r;}

	FE448_Sq(ref a.Z, sz);
	FE448_Copy(ref a.Y, a.Z);
	FE448_AddW(ref a.Y, 1);
	FE448_Sq(ref a.X, a.Y);
	FE448_MulW(ref a.Y, a.X, 39082);
	FE448_Neg(ref a.X, a.Y);
	FE448_Add(ref a.Y, a.Z, a.Z);
	FE448_Add(ref a.U, a.Y, a.Y);
	FE448_Add(ref a.Y, a.U, a.X);
	FE448_Sq(ref a.X, a.Z);
	FE448_SubW(ref a.X, 1);
	FE448_Neg(ref a.U, a.X);
	FE448_Mul(ref a.X, sdm1, a.U);
	FE448_Mul(ref b, a.X, a.Y);
	FE448_Mul(ref a.T, b, a.Y);
	FE448_Mul(ref a.U, a.X, a.T);
	FE448_Mul(ref a.T, a.U, b);
	FE448_Mul(ref a.Y, a.X, a.T);
	// The single Isr call gives b; b² is then reused as its squared factor in the products that
	// follow.
	FE448_Isr(ref b, a.Y);
	FE448_Mul(ref a.Y, a.U, b);
	FE448_Sq(ref sgnz, b);
	FE448_Mul(ref a.U, a.T, sgnz);
	FE448_Mul(ref a.T, a.X, a.U);
	FE448_Add(ref a.X, sz, sz);
	FE448_Mul(ref b, a.U, a.X);
	FE448_Copy(ref a.X, a.Z);
	FE448_SubW(ref a.X, 1);
	FE448_Neg(ref sgnz, a.X);
	FE448_Mul(ref a.X, sgnz, b);
	FE448_Mul(ref b, a.U, a.Y);
	FE448_AddW(ref a.Z, 1);
	FE448_Mul(ref a.Y, a.Z, b);
	// T is tested against 1 before Z, T and U are overwritten with the normalized values.
	FE448_SubW(ref a.T, 1);
	uint output = FE448_IsZero(a.T);
	FE448_One(ref a.Z);
	FE448_Copy(ref a.T, a.X);
	FE448_Copy(ref a.U, a.Y);
	return output;
}
/// <summary>
/// Needs at least 57 bytes: Y is read by FE448_FromBytes, and the sign of X comes from bit 7 of
/// s[56]. Returns false if Y does not decode or if the candidate x² has no square root.
/// </summary>
public static bool GE448_Extensible_FromBytes(ref TSBGroupElement448_Extensible h, byte[] s)
{
	bool __result = false;
	TSBFieldElement448 inv1, t, t2;
	{var _r = new TSBFieldElement448(); inv1 = _r;}
	{var _r = new TSBFieldElement448(); t = _r;}
	{var _r = new TSBFieldElement448(); t2 = _r;}

	if ((s == null ? 0 : ((Array)s).Length) < 57)
		throw new SBBaseClasses.EElBasicCryptoError(__Global.SEDIncorrectParamLength);

	if (!FE448_FromBytes(ref h.Y, s))
	{
		return __result;
	}
	// Computes Z = (Y²−1)/(−(39081·Y²+1)), the candidate x², with one inversion.
	FE448_Sq(ref h.T, h.Y);
	FE448_MulW(ref h.U, h.T, 39081);
	FE448_AddW(ref h.U, 1);
	FE448_Neg(ref h.U, h.U);
	FE448_SubW(ref h.T, 1);
	{FE448_Invert(ref h.U, h.U);}
	FE448_Mul(ref h.Z, h.T, h.U);

	// Isr(z)*z gives sqrt(z). A non-square z, meaning an invalid point, is rejected here.
	FE448_Isr(ref h.T, h.Z);
	FE448_Mul(ref h.X, h.Z, h.T);
	FE448_Sq(ref t, h.X);
	if (FE448_Equal(t, h.Z) == 0)
	{
		return __result;
	}

	// Negates when the sign of X differs from the stored bit, so the sign of the result matches
	// bit 7 of s[56].
	if (FE448_IsNegative(h.X) != (s[56] >> 7))
	{
		FE448_Neg(ref h.X, h.X);
	}

	// Normalizes to Z = 1 with T = X and U = Y, so T·U equals X·Y.
	FE448_One(ref h.Z);
	FE448_Copy(ref h.T, h.X);
	FE448_Copy(ref h.U, h.Y);
	__result = true;
	return __result;
}
/// <summary>
/// Adds b into a in place. Only X, Y and Z of each input are read; a's incoming T and U are
/// overwritten without being used. a.X, a.Y and a.Z are read before the lines that replace them, so
/// that order must be kept.
/// </summary>
public static void GE448_AddExtensible(ref TSBGroupElement448_Extensible a, TSBGroupElement448_Extensible b)
{
	TSBFieldElement448 x, y, z, u, v, t, ee, f, g;
	{var _r = new TSBFieldElement448(); x = _r;}
	{var _r = new TSBFieldElement448(); y = _r;}
	{var _r = new TSBFieldElement448(); z = _r;}
	{var _r = new TSBFieldElement448(); u = _r;}
	{var _r = new TSBFieldElement448(); v = _r;}
	{var _r = new TSBFieldElement448(); t = _r;}
	{var _r = new TSBFieldElement448(); ee = _r;}
	{var _r = new TSBFieldElement448(); f = _r;}
	{var _r = new TSBFieldElement448(); g = _r;}

	FE448_Mul(ref x, a.X, b.X);
	FE448_Mul(ref y, a.Y, b.Y);
	FE448_Mul(ref z, a.Z, b.Z);
	FE448_Mul(ref ee, x, y);
	FE448_MulW(ref f, ee, 39081);
	FE448_Sq(ref ee, z);
	FE448_Add(ref g, ee, f);
	FE448_Sub(ref u, ee, f);
	FE448_Mul(ref a.T, z, g);
	FE448_Mul(ref a.U, z, u);
	FE448_Mul(ref a.Z, g, u);
	FE448_Sub(ref f, y, x);
	FE448_Add(ref g, a.X, a.Y);
	FE448_Mul(ref a.Y, a.U, f);
	FE448_Add(ref f, b.X, b.Y);
	FE448_Mul(ref ee, g, f);
	FE448_Sub(ref v, ee, x);
	FE448_Sub(ref ee, v, y);
	FE448_Mul(ref a.X, a.T, ee);
}

/// <summary>
/// Projective comparison without inversion: both X_a·Z_b = X_b·Z_a and Y_a·Z_b = Y_b·Z_a must hold.
/// Example: (2,4,1) and (4,8,2) match because 2·2 = 4·1 and 4·2 = 8·1.
/// </summary>
public static bool GE448_EqualExtensible(TSBGroupElement448_Extensible a, TSBGroupElement448_Extensible b)
{
	TSBFieldElement448 x, t;
	uint r, l;
	{var _r = new TSBFieldElement448(); x = _r;}
	{var _r = new TSBFieldElement448(); t = _r;}
	FE448_Mul(ref t, b.Z, a.X);
	FE448_Mul(ref x, a.Z, b.X);
	FE448_Sub(ref t, t, x);
	l = FE448_IsZero(t);
	FE448_Mul(ref t, b.Z, a.Y);
	FE448_Mul(ref x, a.Z, b.Y);
	FE448_Sub(ref t, t, x);
	r = FE448_IsZero(t);
	return (((l) & (r)) != 0);
}

/// <summary>
/// The same cross-multiplied test for twisted points; T and U are not compared.
/// </summary>
public static bool GE448_EqualTwistedExtensible(TSBGroupElement448_TwistedExtensible a, TSBGroupElement448_TwistedExtensible b)
{
	TSBFieldElement448 x, t;
	uint r, l;
	{var _r = new TSBFieldElement448(); x = _r;}
	{var _r = new TSBFieldElement448(); t = _r;}
	FE448_Mul(ref t, b.Z, a.X);
	FE448_Mul(ref x, a.Z, b.X);
	FE448_Sub(ref t, t, x);
	l = FE448_IsZero(t);
	FE448_Mul(ref t, b.Z, a.Y);
	FE448_Mul(ref x, a.Z, b.Y);
	FE448_Sub(ref t, t, x);
	r = FE448_IsZero(t);
	return (((l) & (r)) != 0);
}

/// <summary>
/// Converts a to twisted form, using a single FE448_Isr in place of a separate inversion, and ends
/// with Z = 1, T = X and U = Y.
/// </summary>
public static void GE448_TwistEven(ref TSBGroupElement448_TwistedExtensible b, TSBGroupElement448_Extensible a)
{
	TSBFieldElement448 ee, z2, f, x;
	uint no_rot;

	{var _r = new TSBFieldElement448(); ee = _r;}
	{var _r = new TSBFieldElement448(); z2 = _r;}
	{var _r = new TSBFieldElement448(); f = _r;}
	{var _r = new TSBFieldElement448(); x = _r;}
	FE448_Sq(ref ee, a.Z);
	FE448_Sq(ref z2, a.X);
	FE448_Sub(ref b.U, ee, z2);
	FE448_Sub(ref z2, a.Z, a.X);
	FE448_Mul(ref ee, z2, a.Y);
	FE448_Sub(ref z2, a.Z, a.Y);
	FE448_Mul(ref x, z2, ee);
	FE448_Mul(ref b.T, x, b.U);
	FE448_Mul(ref ee, x, b.T);
	{FE448_Isr(ref b.T, ee);}
	FE448_Mul(ref b.U, x, b.T);
	FE448_Sq(ref b.X, b.T);
	FE448_Mul(ref b.T, ee, b.X);
	FE448_Mul(ref b.X, a.X, b.U);
	FE448_Mul(ref b.Y, a.Y, b.U);
	// z2 still holds Z−Y, so no_rot is non-zero only when that difference is zero; when it is not,
	// adding 0 − no_rot (wrapping as uint) leaves Y unchanged.
	no_rot = FE448_IsZero(z2);
	FE448_AddW(ref b.Y, (uint) (0u - no_rot));
	FE448_One(ref b.Z);
	FE448_Copy(ref b.T, b.X);
	FE448_Copy(ref b.U, b.Y);
}

/// <summary>
/// Adds a (nwords_a words) to the nwords_c words of c starting at idx_c, each ANDed with mask,
/// writes the sum to outRes and returns the final carry. Requires nwords_c ≤ nwords_a. A mask of 0
/// adds nothing from c. outRes may be a itself, because each word is read before it is written.
/// Example: a = {0xFFFFFFFF, 0}, c = {1} and an all-ones mask give {0, 1} with carry 0.
/// </summary>
public static uint SC448_AddNrExtPacked(ref uint[] outRes, uint[] a, int nwords_a, uint[] c, int idx_c, int nwords_c, uint mask)
{
	uint res;
	int i;
	ulong carry = 0;

	for (i = 0; i < nwords_c; ++i) {
		carry = carry + a[i] + (c[i + idx_c] & mask);
		outRes[i] = (uint)carry;
		carry >>= 32;
	}
	for (; i < nwords_a; ++i) {
		carry = carry + a[i];
		outRes[i] = (uint)carry;
		carry >>= 32;
	}
	res = (uint)carry;
	return res;
}

/// <summary>
/// Writes nserial/4 whole words of x as little-endian bytes; any remaining nserial mod 4 bytes are
/// not written. Example: nserial 56 writes 14 words.
/// </summary>
public static void SC448_BarrettSerialize(ref byte[] serial, uint[] x, int nserial)
{
	int i, j;
	for (i = 0; i <= nserial/4 - 1; i++) {
		for (j = 0; j <= 3; j++) {
			serial[4*i + j] = (byte) (x[i] >> 8*j);
		}
	}
}

public static void SC448_BarrettDeserializeAndReduce(ref uint[] x, byte[] serial, int nserial)
{
	if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
		InitializeCurve448Order();
	SC448_BarrettDeserializeAndReduce(ref x, serial, nserial, G_Curve448_PrimeOrder);
}

internal static void SC448_BarrettDeserializeAndReduce(ref uint[] x, byte[] serial, int nserial, TSBBarrettPrime prime)
{
	uint[] t = null;
	int i, j;
	uint word;
	// The word count is nserial rounded up to whole words but never below prime.WordsCount; for
	// example, 57 bytes need 15 words, and the missing bytes of the last word are read as zero.
	int word_idx = (nserial + 4 - 1) / 4;
	if (word_idx < prime.WordsCount)
		word_idx = prime.WordsCount;
	SBUtils.__Global.SetLength(ref t, word_idx);

	for (i = 0; i <= word_idx - 1; i++) {
		word = 0;
		for (j = 0; j < 4 && (4*i + j < nserial); j++) {
			word |= (uint)serial[4*i + j] << 8 * j;
		}
		t[i] = word;
	}

	SC448_BarrettReduce(ref t, word_idx, 0, prime);

	// Only the low prime.WordsCount words are copied, so x must hold at least that many.
	for (i = 0; i < prime.WordsCount; i++) x[i] = t[i];
}

public static void SC448_BarrettReduce(ref uint[] a, int nwords_a, uint a_carry)
{
	if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
		InitializeCurve448Order();
	SC448_BarrettReduce(ref a, nwords_a, a_carry, G_Curve448_PrimeOrder);
}

/// <summary>
/// Works in place on a, which needs at least nwords_a words. It folds each word from the top down
/// to prime.WordsCount into the lower words in two passes per word, then brings the result into
/// range. a_carry supplies the bits above the top word.
/// </summary>
internal static void SC448_BarrettReduce(ref uint[] a, int nwords_a, uint a_carry, TSBBarrettPrime prime)
{
	int i, j;
	uint reduce_mul, ripple, added, mask;
	for (i = nwords_a; i >= prime.WordsCount; i--) {
		for (j = 1; j >= 0; j--) {
			// The bits of the current top word at and above PrimeShift become reduce_mul, which
			// SC448_WideMac combines with PrimeLow at offset i − WordsCount.
			reduce_mul = a[i-1] >> (int) prime.PrimeShift;
			a[i-1] = a[i-1] & ((1u << (int)prime.PrimeShift) - 1u);
			if (prime.PrimeShift > 0 && j > 0) {
				// On the first pass the word above is pulled in and cleared; for the topmost word,
				// a_carry is used instead.
				if (i < nwords_a) {
					reduce_mul |= a[i] << (int)(32u - prime.PrimeShift);
					a[i] = 0;
				} else {
					reduce_mul |= a_carry << (int)(32u - prime.PrimeShift);
				}
			}
			ripple = SC448_WideMac(ref a, i - prime.WordsCount, prime.WordsCount, prime.PrimeLow, prime.LowWordsCount, reduce_mul, 0);
		}
	}
	/*
		* At this point, we've eliminated the high bits, but we may need to subtract p to
		* set a in [0,p).  This could require up to LOG(prime.sp_radix/2) subtractions.
		* We do this in constant time by adding prime.p - 2^prime.sp_shift, so long as
		* the result of that is still more than prime.sp_radix/2 it could not possibly wrap
		* over 0.  Then we subtract 2^prime.sp_shift with ripple carry, and do a
		* conditional add to fix it up if it turns out our a was supposed to be negative.
		*/
	added = SC448_AddNrExtPacked(ref a, a, prime.WordsCount, prime.PrimeLow, 0, prime.LowWordsCount, uint.MaxValue);
	if (prime.PrimeShift > 0) {
		// added combines the carry out of the addition with the bits above PrimeShift in the top
		// word, and those bits are then cleared.
		added = (added << (int) (32u - prime.PrimeShift)) + (a[prime.WordsCount - 1] >> (int) prime.PrimeShift);
		a[prime.WordsCount - 1] = a[prime.WordsCount - 1] & (1u << (int)prime.PrimeShift) - 1;
	}

	// added − 1 is passed as the mask: added = 1 gives 0 and added = 0 gives all ones.
	SC448_SubNrExtPacked(ref a, 0, a, prime.WordsCount, prime.PrimeLow, prime.LowWordsCount, added - 1);
}

public static void SC448_BarrettNegate(ref uint[] a, int nwords_a)
{
	if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
		InitializeCurve448Order();
	SC448_BarrettNegate(ref a, nwords_a, G_Curve448_PrimeOrder);
}

internal static void SC448_BarrettNegate(ref uint[] a, int nwords_a, TSBBarrettPrime prime)
{
	int i;
	long carry = 0;
	// Reduces a first, then computes 2^(32·(WordsCount−1)+PrimeShift) − PrimeLow − a over
	// WordsCount words with a running signed borrow.
	SC448_BarrettReduce(ref a, nwords_a, 0, prime);
	for (i = 0; i < prime.LowWordsCount; i++) {
		carry = carry - prime.PrimeLow[i] - a[i];
		a[i] = (uint)carry;
		carry >>= 32;
	}
	for (; i < prime.WordsCount; i++) {
		carry -= a[i];
		a[i] = (uint)carry;
		// The top word keeps its borrow unshifted, so adding 2^PrimeShift below combines with it
		// directly.
		if (i < prime.WordsCount - 1) carry >>= 32;
	}
	carry += (uint)(1 << (int) prime.PrimeShift);
	a[prime.WordsCount - 1] = (uint)carry;
}

/// <summary>
/// Wrapper that initializes the shared prime if needed and passes doMac through to the overload
/// that takes the prime.
/// </summary>
public static void SC448_BarrettMulOrMac(ref uint[] accum, int nwords_accum, uint[] a, int nwords_a, uint[] b, int nwords_b, uint doMac)
{
	if (G_Curve448_PrimeOrder.PrimeLow == null || G_Curve448_PrimeOrder.PrimeLow.Length == 0)
		InitializeCurve448Order();
	SC448_BarrettMulOrMac(ref accum, nwords_accum, a, nwords_a, b, nwords_b, G_Curve448_PrimeOrder, doMac);
}
}
}
