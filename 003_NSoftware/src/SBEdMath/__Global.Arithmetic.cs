/*
 * Implements arithmetic for the 2^255-19 field, the edwards25519 group and the 448-bit field.
 * FE25519_Invert and FE25519_Pow22523 raise an element to a fixed exponent through a fixed
 * sequence of squarings and multiplications. CryptoScalarMultGeneric25519 clamps a 32-byte scalar
 * and runs a Montgomery ladder on an x-coordinate, swapping with branch-free conditional swaps,
 * then uses FE25519_Invert to get the affine result. Group additions, subtractions and doublings
 * all return the P1P1 form, which must be converted to P2 or P3 before the next operation; Cached
 * and Precomp forms hold precomputed sums for the second operand. The FE448 routines work on
 * sixteen limbs and rely on FE448_Reduce to carry between limbs and fold the overflow back in.
 */
using System.Security;
using SBUtils;
using SBProgress;
using SBSSHKeyStorage;
using SBConstants;
using SBX509;
using SBPKCS8;
using SBPEM;
using SBSSHCommon;
using SBSSHConstants;
using SBSymbolDefs;
using SBASN1Tree;
using SBBaseClasses;

namespace SBEdMath
{
public partial class __Global
{

/*
**  --- Field arithmetics ---
*/

internal static void FE25519_Invert(ref TSBFieldElement25519 outV, TSBFieldElement25519 z) {
	/* t0 = z^2 */
	/* t1 = t0^(2^2) = z^8 */
	/* t1 = z * t1 = z^9 */
	/* t0 = t0 * t1 = z^11 -- stash t0 away for the end. */
	/* t2 = t0^2 = z^22 */
	/* t1 = t1 * t2 = z^(2^5 - 2^0) */
	/* t2 = t1^(2^5) */
	/* t1 = t2 * t1 = z^(2^10 - 2^0) */
	/* t2 = t1^(2^10) */
	/* t2 = t2 * t1 = z^(2^20 - 2^0) */
	/* t3 = t2^(2^20) */
	/* t2 = t3 * t2 = z^(2^40 - 2^0) */
	/* t2 = t2^(2^10) */
	/* t1 = t2 * t1 = z^(2^50 - 2^0) */
	/* t2 = t1^(2^50) */
	/* t2 = t2 * t1 = z^(2^100 - 2^0) */
	/* t3 = t2^(2^100) */
	/* t2 = t3 * t2 = z^(2^200 - 2^0) */
	/* t2 = t2^(2^50) */
	/* t1 = t2 * t1 = z^(2^250 - 2^0) */
	/* t1 = t1^(2^5) */
	/* outV = t1 * t0 = z^(2^255 - 21) */

	TSBFieldElement25519 t0;
	TSBFieldElement25519 t1;
	TSBFieldElement25519 t2;
	TSBFieldElement25519 t3;
	int i;

	t0 = new TSBFieldElement25519();
	t1 = new TSBFieldElement25519();
	t2 = new TSBFieldElement25519();
	t3 = new TSBFieldElement25519();

	// Reaches z^(2^255-21), which is z^(p-2) for p = 2^255-19, so by Fermat the result is 1/z for
	// nonzero z and 0 for z = 0.
	FE25519_Sq(ref t0, z);
	FE25519_Sq(ref t1, t0);
	FE25519_Sq(ref t1, t1);
	FE25519_Mul(ref t1, z, t1);
	FE25519_Mul(ref t0, t0, t1);
	FE25519_Sq(ref t2, t0);
	FE25519_Mul(ref t1, t1, t2);
	// This squaring plus the loop's four (i runs 0..3) give t1^(2^5); each later loop likewise
	// runs t5+1 times, so t5 = 8 gives 9 squarings, 10 with the one before it.
	FE25519_Sq(ref t2, t1); {
		// loop 2
		int t5 = 3;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t2, t1);
	FE25519_Sq(ref t2, t1); {
		// loop 3
		int t5 = 8;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t2, t2, t1);
	FE25519_Sq(ref t3, t2); {
		// loop 4
		int t5 = 18;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t3, t3);
				i = i + 1;
			} while (i != j);
		}
	}
	// No squaring precedes this loop, so t5 = 9 alone yields the 10 squarings for t2^(2^10).
	FE25519_Mul(ref t2, t3, t2); {
		// loop 5
		int t5 = 9;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t2, t1);
	FE25519_Sq(ref t2, t1); {
		// loop 6
		int t5 = 48;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t2, t2, t1);
	// t3 gets 1 + 99 = 100 squarings while t2 keeps z^(2^100-1) for the multiply that follows.
	FE25519_Sq(ref t3, t2); {
		// loop 7
		int t5 = 98;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t3, t3);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t2, t3, t2); {
		// loop 8
		int t5 = 49;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	// Five squarings (t5 = 4) turn z^(2^250-1) into z^(2^255-32), and the multiply by t0 = z^11
	// adds 11 to give 2^255-21.
	FE25519_Mul(ref t1, t2, t1); {
		// loop 9
		int t5 = 4;
		i = 0;
		if (i <= t5) {
			int j = t5 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref outV, t1, t0);
}


/* See FE25519_Invert above for the algorithm description */
internal static void FE25519_Pow22523(ref TSBFieldElement25519 h, TSBFieldElement25519 z) {

	/* t0 = z^2 */
	/* t1 = t0^(2^2) = z^8 */
	/* t1 = z * t1 = z^9 */
	/* t0 = t0 * t1 = z^11 */
	/* t0 = t0^2 = z^22 */
	/* t0 = t1 * t0 = z^(2^5 - 2^0) */
	/* t1 = t0^(2^5) */
	/* t0 = t1 * t0 = z^(2^10 - 2^0) */
	/* t1 = t0^(2^10) */
	/* t1 = t1 * t0 = z^(2^20 - 2^0) */
	/* t2 = t1^(2^20) */
	/* t1 = t2 * t1 = z^(2^40 - 2^0) */
	/* t1 = t1^(2^10) */
	/* t0 = t1 * t0 = z^(2^50 - 2^0) */
	/* t1 = t0^(2^50) */
	/* t1 = t1 * t0 = z^(2^100 - 2^0) */
	/* t2 = t1^(2^100) */
	/* t1 = t2 * t1 = z^(2^200 - 2^0) */
	/* t1 = t1^(2^50) */
	/* t0 = t1 * t0 = z^(2^250 - 2^0) */
	/* t0 = t0^(2^2) = z^(2^252 - 2^2) */
	/* h = t0 * z = z^(2^252 - 3) */

	TSBFieldElement25519 t0;
	TSBFieldElement25519 t1;
	TSBFieldElement25519 t2;
	int i;

	t0 = new TSBFieldElement25519();
	t1 = new TSBFieldElement25519();
	t2 = new TSBFieldElement25519();
	
	// Same chain as FE25519_Invert up to z^(2^250-1), with one fewer temporary; 2^252-3 equals
	// (p-5)/8 for p = 2^255-19.
	FE25519_Sq(ref t0, z);
	FE25519_Sq(ref t1, t0);
	FE25519_Sq(ref t1, t1);
	FE25519_Mul(ref t1, z, t1);
	FE25519_Mul(ref t0, t0, t1);
	FE25519_Sq(ref t0, t0);
	FE25519_Mul(ref t0, t1, t0);
	FE25519_Sq(ref t1, t0); {
		// loop 2
		int t3 = 3;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t0, t1, t0);
	FE25519_Sq(ref t1, t0); {
		// loop 3
		int t3 = 8;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t1, t0);
	FE25519_Sq(ref t2, t1); {
		// loop 4
		int t3 = 18;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t2, t1); {
		// loop 5
		int t3 = 9;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t0, t1, t0);
	FE25519_Sq(ref t1, t0); {
		// loop 6
		int t3 = 48;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t1, t0);
	FE25519_Sq(ref t2, t1); {
		// loop 7
		int t3 = 98;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t2, t2);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t1, t2, t1); {
		// loop 8
		int t3 = 49;
		i = 0;
		if (i <= t3) {
			int j = t3 + 1;
			do {
				FE25519_Sq(ref t1, t1);
				i = i + 1;
			} while (i != j);
		}
	}
	FE25519_Mul(ref t0, t1, t0);
	// Two squarings give z^(2^252-4), and the multiply by z adds 1 to reach 2^252-3.
	FE25519_Sq(ref t0, t0);
	FE25519_Sq(ref t0, t0);
	FE25519_Mul(ref h, t0, z);
}

internal static void CryptoScalarMultGeneric25519(byte[] N, byte[] P, byte[] Q) {
	int i;
	int j;
	int c;
	int r;
	byte[] e;
	TSBFieldElement25519 x1;
	TSBFieldElement25519 x2;
	TSBFieldElement25519 x3;
	TSBFieldElement25519 z2;
	TSBFieldElement25519 z3;
	TSBFieldElement25519 tmp0;
	TSBFieldElement25519 tmp1;
	byte acc;
	// All three arrays must be exactly 32 bytes; a null array counts as length 0 and also raises
	// EElBasicCryptoError.
	if (((N == null ? 0 : N.Length) != 32) || ((P == null ? 0 : P.Length) != 32) || ((Q == null ? 0 : Q.Length) != 32))
		throw new EElBasicCryptoError(SEDIncorrectParamLength);
	// The scalar is copied so clamping never changes the caller's N.
	e = new byte[32];
	for (i = 0; i <= 31; i++)
		e[i] = N[i];
	// Clamping clears the low three bits and bit 255 and sets bit 254, which is the first bit the
	// ladder reads.
	e[0] = (byte)(e[0] & 248);
	e[31] = (byte)(e[31] & 127);
	e[31] = (byte)(e[31] | 64);
	x1 = new TSBFieldElement25519();
	x2 = new TSBFieldElement25519();
	x3 = new TSBFieldElement25519();
	z2 = new TSBFieldElement25519();
	z3 = new TSBFieldElement25519();
	tmp0 = new TSBFieldElement25519();
	tmp1 = new TSBFieldElement25519();
	// Ladder state: (x2:z2) starts as the point at infinity (1:0) and (x3:z3) as the input point
	// (x1:1).
	FE25519_FromBytes( ref x1, P);
	FE25519_One( ref x2);
	FE25519_Zero( ref z2);
	FE25519_Copy( ref x3, x1);
	FE25519_One( ref z3);
	c = 0;
	{
		//loop 1
		int j2 = 0;
		j = 254;
		if (j >= j2) {
			int j3 = j2 - 1;
			do {
				// Bit j sits in byte j/8 at position j&7; for j = 254 that is byte 31 bit 6,
				// always 1 after clamping. The loop runs j = 254 down to 0, 255 steps, stopping
				// when j reaches -1.
				r = (e[j / 8] >> (j & 7));

				r = r & 1;
				// c becomes previous bit XOR this bit, so the pair is swapped only when the bit
				// changes; c is then set to r because the swap for the last bit is made after the
				// loop.
				c = c ^ r;
				FE25519_CondSwap(ref x2, ref x3, c);
				FE25519_CondSwap(ref z2, ref z3, c);
				c = r;
				// Combined doubling and differential addition: afterwards (x2:z2) is double the
				// lower point and (x3:z3) their sum, with x1 as the fixed difference. Temporaries
				// are reused, so reordering these lines changes the result.
				FE25519_Sub(ref tmp0, x3, z3);
				FE25519_Sub(ref tmp1, x2, z2);
				FE25519_Add(ref x2, x2, z2);
				FE25519_Add(ref z2, x3, z3);
				FE25519_Mul(ref z3, tmp0, x2);
				FE25519_Mul(ref z2, z2, tmp1);
				FE25519_Sq(ref tmp0, tmp1);
				FE25519_Sq(ref tmp1, x2);
				FE25519_Add(ref x3, z3, z2);
				FE25519_Sub(ref z2, z3, z2);
				FE25519_Mul(ref x2, tmp1, tmp0);
				FE25519_Sub(ref tmp1, tmp1, tmp0);
				FE25519_Sq(ref z2, z2);
				// 121666 is (A+2)/4 for the curve25519 coefficient A = 486662.
				FE25519_Mul121666(ref z3, tmp1);
				FE25519_Sq(ref x3, x3);
				FE25519_Add(ref tmp0, tmp0, z3);
				FE25519_Mul(ref z3, x1, z2);
				FE25519_Mul(ref z2, tmp1, tmp0);
				j = j - 1;
			} while (j != j3);
		}
	}
	FE25519_CondSwap(ref x2, ref x3, c);
	FE25519_CondSwap(ref z2, ref z3, c);
	// Converts to affine x = x2/z2; if z2 is zero the inversion yields zero and so does the
	// output.
	FE25519_Invert(ref z2, z2);
	FE25519_Mul(ref x2, x2, z2);
	FE25519_ToBytes( Q, x2);
	// ORs all 32 output bytes into acc rather than stopping early, so the loop length does not
	// depend on the data; an all-zero result throws after Q has already been written.
	acc = (byte)0;
	{
		// loop 2
		int j2 = 31;
		i = 0;
		if (i <= j2) {
			int j3 = j2 + 1;
			do {
				acc = (byte)(acc | Q[i]);
				i = i + 1;
			} while (i != j3);
		}
	}
	if (acc == 0)
		throw new EElBasicCryptoError(SEDAbortAllZeroResult);
}

/*
*  --- Group arithmetics ---
*/

internal static void GE25519_P2_Zero(ref TSBGroupElement25519_P2 h) {
	// Neutral element: X = 0 and Y = Z = 1, the affine point (0, 1).
	FE25519_Zero(ref h.X);
	FE25519_One(ref h.Y);
	FE25519_One(ref h.Z);
}

internal static void GE25519_P3_Zero(ref TSBGroupElement25519_P3 h) {
	// Same neutral element with T = 0, which keeps T*Z = X*Y.
	FE25519_Zero(ref h.X);
	FE25519_One(ref h.Y);
	FE25519_One(ref h.Z);
	FE25519_Zero(ref h.T);
}

internal static void GE25519_Precomp_Zero(ref TSBGroupElement25519_Precomp h) {
	// For (0, 1) both Y+X and Y-X equal 1 and the product term is 0.
	FE25519_One(ref h.YplusX);
	FE25519_One(ref h.YminusX);
	FE25519_Zero(ref h.xy2d);
}

internal static void GE25519_P3_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P3 p) {
	FE25519_Copy(ref r.X, p.X);
	FE25519_Copy(ref r.Y, p.Y);
	FE25519_Copy(ref r.Z, p.Z);
}

internal static void GE25519_P3_to_Cached(ref TSBGroupElement25519_Cached r, TSBGroupElement25519_P3 p) {
	// Precomputes Y+X, Y-X and T times FE25519_D2 once, so repeated additions with this point skip
	// that work.
	FE25519_Add(ref r.YplusX, p.Y, p.X);
	FE25519_Sub(ref r.YminusX, p.Y, p.X);
	FE25519_Copy(ref r.Z, p.Z);
	FE25519_Mul(ref r.T2d, p.T, FE25519_D2);
}

internal static void GE25519_P1P1_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P1P1 p) {
	// P1P1 stands for the fractions X/Z and Y/T; cross-multiplying gives X*T/(Z*T) and Y*Z/(Z*T),
	// a projective point from three multiplications.
	FE25519_Mul(ref r.X, p.X, p.T);
	FE25519_Mul(ref r.Y, p.Y, p.Z);
	FE25519_Mul(ref r.Z, p.Z, p.T);
}

internal static void GE25519_P1P1_to_P3(ref TSBGroupElement25519_P3 r, TSBGroupElement25519_P1P1 p) {
	// The fourth multiplication T = X*Y keeps T*Z = X*Y: both sides equal X*T*Y*Z of the P1P1
	// input.
	FE25519_Mul(ref r.X, p.X, p.T);
	FE25519_Mul(ref r.Y, p.Y, p.Z);
	FE25519_Mul(ref r.Z, p.Z, p.T);
	FE25519_Mul(ref r.T, p.X, p.Y);
}

internal static void GE25519_P2_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P2 p) {
	TSBFieldElement25519 t0;

	t0 = new TSBFieldElement25519();
	// Doubling reads only X, Y and Z; FE25519_Sq2 yields 2*Z^2. r.Y briefly holds X+Y, so t0 must
	// be squared from it before r.Y is overwritten.
	FE25519_Sq(ref r.X, p.X);
	FE25519_Sq(ref r.Z, p.Y);
	FE25519_Sq2(ref r.T, p.Z);
	FE25519_Add(ref r.Y, p.X, p.Y);
	FE25519_Sq(ref t0, r.Y);
	FE25519_Add(ref r.Y, r.Z, r.X);
	FE25519_Sub(ref r.Z, r.Z, r.X);
	FE25519_Sub(ref r.X, t0, r.Y);
	FE25519_Sub(ref r.T, r.T, r.Z);
}

internal static void GE25519_P3_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p) {
	TSBGroupElement25519_P2 q;
	q = new TSBGroupElement25519_P2();
	GE25519_P3_to_P2(ref q, p);
	// T of p is dropped because doubling needs only X, Y and Z.
	GE25519_P2_Double(ref r, q);
}

internal static void GE25519_Add(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q) {
	TSBFieldElement25519 t0;

	t0 = new TSBFieldElement25519();
	// r.X and r.Y first hold Y+X and Y-X of p, and r.X is later reused for Z1*Z2; each field is
	// read before it is overwritten, so line order matters.
	FE25519_Add(ref r.X, p.Y, p.X);
	FE25519_Sub(ref r.Y, p.Y, p.X);
	FE25519_Mul(ref r.Z, r.X, q.YplusX);
	FE25519_Mul(ref r.Y, r.Y, q.YminusX);
	FE25519_Mul(ref r.T, q.T2d, p.T);
	FE25519_Mul(ref r.X, p.Z, q.Z);
	FE25519_Add(ref t0, r.X, r.X);
	FE25519_Sub(ref r.X, r.Z, r.Y);
	FE25519_Add(ref r.Y, r.Z, r.Y);
	FE25519_Add(ref r.Z, t0, r.T);
	FE25519_Sub(ref r.T, t0, r.T);
}

internal static void GE25519_MAdd(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q) {
	TSBFieldElement25519 t0;

	t0 = new TSBFieldElement25519();
	FE25519_Add(ref r.X, p.Y, p.X);
	FE25519_Sub(ref r.Y, p.Y, p.X);
	FE25519_Mul(ref r.Z, r.X, q.YplusX);
	FE25519_Mul(ref r.Y, r.Y, q.YminusX);
	FE25519_Mul(ref r.T, q.xy2d, p.T);
	// Precomp entries have no Z, so Z2 counts as 1 and t0 is just 2*Z1, saving one multiplication
	// against GE25519_Add.
	FE25519_Add(ref t0, p.Z, p.Z);
	FE25519_Sub(ref r.X, r.Z, r.Y);
	FE25519_Add(ref r.Y, r.Z, r.Y);
	FE25519_Add(ref r.Z, t0, r.T);
	FE25519_Sub(ref r.T, t0, r.T);
}

internal static void GE25519_Sub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q) {
	TSBFieldElement25519 t0;

	t0 = new TSBFieldElement25519();
	FE25519_Add(ref r.X, p.Y, p.X);
	FE25519_Sub(ref r.Y, p.Y, p.X);
	// Adds the negated point: compared with GE25519_Add, YplusX and YminusX trade places and the
	// last two lines swap the sign of the T term.
	FE25519_Mul(ref r.Z, r.X, q.YminusX);
	FE25519_Mul(ref r.Y, r.Y, q.YplusX);
	FE25519_Mul(ref r.T, q.T2d, p.T);
	FE25519_Mul(ref r.X, p.Z, q.Z);
	FE25519_Add(ref t0, r.X, r.X);
	FE25519_Sub(ref r.X, r.Z, r.Y);
	FE25519_Add(ref r.Y, r.Z, r.Y);
	FE25519_Sub(ref r.Z, t0, r.T);
	FE25519_Add(ref r.T, t0, r.T);
}

internal static void GE25519_MSub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q) {
	TSBFieldElement25519 t0;

	t0 = new TSBFieldElement25519();
	FE25519_Add(ref r.X, p.Y, p.X);
	FE25519_Sub(ref r.Y, p.Y, p.X);
	// Mixed counterpart of GE25519_Sub, with the same swaps and 2*Z1 in place of the Z product.
	FE25519_Mul(ref r.Z, r.X, q.YminusX);
	FE25519_Mul(ref r.Y, r.Y, q.YplusX);
	FE25519_Mul(ref r.T, q.xy2d, p.T);
	FE25519_Add(ref t0, p.Z, p.Z);
	FE25519_Sub(ref r.X, r.Z, r.Y);
	FE25519_Add(ref r.Y, r.Z, r.Y);
	FE25519_Sub(ref r.Z, t0, r.T);
	FE25519_Add(ref r.T, t0, r.T);
}

internal static void FE25519_CondMovPrecomp(ref TSBFieldElement25519 f, int gPos, int b) {
	TSBFieldElement25519 tmp;
	tmp = new TSBFieldElement25519();
	// The table entry starts at gPos and supplies ten limbs in order; f XOR entry is the
	// difference to apply.
	tmp.V0 = f.V0 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 0];
	tmp.V1 = f.V1 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 1];
	tmp.V2 = f.V2 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 2];
	tmp.V3 = f.V3 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 3];
	tmp.V4 = f.V4 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 4];
	tmp.V5 = f.V5 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 5];
	tmp.V6 = f.V6 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 6];
	tmp.V7 = f.V7 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 7];
	tmp.V8 = f.V8 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 8];
	tmp.V9 = f.V9 ^ GE25519_PRECOMP_TABLE_RAW[gPos + 9];
	// b must be 0 or 1: -b is then 0 or all bits set, so f is kept or replaced by the table entry
	// without branching on b. Any other b would mix bits of both.
	b = -b;
	tmp.V0 = tmp.V0 & b;
	tmp.V1 = tmp.V1 & b;
	tmp.V2 = tmp.V2 & b;
	tmp.V3 = tmp.V3 & b;
	tmp.V4 = tmp.V4 & b;
	tmp.V5 = tmp.V5 & b;
	tmp.V6 = tmp.V6 & b;
	tmp.V7 = tmp.V7 & b;
	tmp.V8 = tmp.V8 & b;
	tmp.V9 = tmp.V9 & b;
	f.V0 = f.V0 ^ tmp.V0;
	f.V1 = f.V1 ^ tmp.V1;
	f.V2 = f.V2 ^ tmp.V2;
	f.V3 = f.V3 ^ tmp.V3;
	f.V4 = f.V4 ^ tmp.V4;
	f.V5 = f.V5 ^ tmp.V5;
	f.V6 = f.V6 ^ tmp.V6;
	f.V7 = f.V7 ^ tmp.V7;
	f.V8 = f.V8 ^ tmp.V8;
	f.V9 = f.V9 ^ tmp.V9;
}


/*
**  --- Field arithmetics ---
*/

internal static void FE448_Zero(ref TSBFieldElement448 h) {
	// Sixteen limbs of 28 bits, L0 least significant: 16 * 28 = 448 bits.
	h.L0 = 0;
	h.L1 = 0;
	h.L2 = 0;
	h.L3 = 0;
	h.L4 = 0;
	h.L5 = 0;
	h.L6 = 0;
	h.L7 = 0;
	h.L8 = 0;
	h.L9 = 0;
	h.L10 = 0;
	h.L11 = 0;
	h.L12 = 0;
	h.L13 = 0;
	h.L14 = 0;
	h.L15 = 0;
}

internal static void FE448_One(ref TSBFieldElement448 h) {
	h.L0 = 1;
	h.L1 = 0;
	h.L2 = 0;
	h.L3 = 0;
	h.L4 = 0;
	h.L5 = 0;
	h.L6 = 0;
	h.L7 = 0;
	h.L8 = 0;
	h.L9 = 0;
	h.L10 = 0;
	h.L11 = 0;
	h.L12 = 0;
	h.L13 = 0;
	h.L14 = 0;
	h.L15 = 0;
}

internal static void FE448_Set(ref TSBFieldElement448 h, ulong x) {
	// L0 keeps the bits under POINT448_MASK and L1 gets x >> 28 cut to 32 bits, so bits 60 and
	// above of x are lost.
	h.L0 = (uint)(x & POINT448_MASK);
	h.L1 = (uint)(x >> 28);
	h.L2 = 0;
	h.L3 = 0;
	h.L4 = 0;
	h.L5 = 0;
	h.L6 = 0;
	h.L7 = 0;
	h.L8 = 0;
	h.L9 = 0;
	h.L10 = 0;
	h.L11 = 0;
	h.L12 = 0;
	h.L13 = 0;
	h.L14 = 0;
	h.L15 = 0;
}

internal static void FE448_Copy(ref TSBFieldElement448 h, TSBFieldElement448 f) {
	h = f;
}

internal static void FE448_Bias(ref TSBFieldElement448 h, uint Amt) {
	uint t;
	// Every limb grows by POINT448_MASK*Amt and limb 8 loses Amt, a pattern like the one FE448_Sub
	// and FE448_Neg use with POINT448_MASK2 and 2, so limbwise subtraction around it does not drop
	// below zero. Nothing is reduced here.
	t = POINT448_MASK * Amt;
	h.L0 = h.L0 + t;
	h.L1 = h.L1 + t;
	h.L2 = h.L2 + t;
	h.L3 = h.L3 + t;
	h.L4 = h.L4 + t;
	h.L5 = h.L5 + t;
	h.L6 = h.L6 + t;
	h.L7 = h.L7 + t;
	h.L8 = h.L8 + t;
	h.L8 = h.L8 - Amt;
	h.L9 = h.L9 + t;
	h.L10 = h.L10 + t;
	h.L11 = h.L11 + t;
	h.L12 = h.L12 + t;
	h.L13 = h.L13 + t;
	h.L14 = h.L14 + t;
	h.L15 = h.L15 + t;
}

internal static void FE448_Reduce(ref TSBFieldElement448 h) {
	uint t;
	// The carry out of limb 15 stands for 2^448; it is added to limb 8 (weight 2^224) and to limb
	// 0, since 2^448 = 2^224 + 1 modulo 2^448 - 2^224 - 1.
	t = h.L15 >> 28;
	h.L8 = h.L8 + t;
	// Limbs are handled top-down so each limb's high bits are read before the limb below adds its
	// carry. A single pass can leave a limb slightly over 28 bits and does not bring the value
	// below the prime.
	h.L15 = (h.L15 & POINT448_MASK) + (h.L14 >> 28);
	h.L14 = (h.L14 & POINT448_MASK) + (h.L13 >> 28);
	h.L13 = (h.L13 & POINT448_MASK) + (h.L12 >> 28);
	h.L12 = (h.L12 & POINT448_MASK) + (h.L11 >> 28);
	h.L11 = (h.L11 & POINT448_MASK) + (h.L10 >> 28);
	h.L10 = (h.L10 & POINT448_MASK) + (h.L9 >> 28);
	h.L9 = (h.L9 & POINT448_MASK) + (h.L8 >> 28);
	h.L8 = (h.L8 & POINT448_MASK) + (h.L7 >> 28);
	h.L7 = (h.L7 & POINT448_MASK) + (h.L6 >> 28);
	h.L6 = (h.L6 & POINT448_MASK) + (h.L5 >> 28);
	h.L5 = (h.L5 & POINT448_MASK) + (h.L4 >> 28);
	h.L4 = (h.L4 & POINT448_MASK) + (h.L3 >> 28);
	h.L3 = (h.L3 & POINT448_MASK) + (h.L2 >> 28);
	h.L2 = (h.L2 & POINT448_MASK) + (h.L1 >> 28);
	h.L1 = (h.L1 & POINT448_MASK) + (h.L0 >> 28);
	h.L0 = (h.L0 & POINT448_MASK) + t;
}

internal static void FE448_Mask(ref TSBFieldElement448 h, TSBFieldElement448 f, ulong Mask) {
	uint MaskHi, MaskLo;
	// The 64-bit mask splits into halves applied to even and odd limbs in turn; when Mask is 0 or
	// all ones, both halves agree and h becomes zero or a copy of f.
	MaskHi = (uint)(Mask >> 32);
	MaskLo = (uint)(Mask);
	h.L0 = f.L0 & MaskLo;
	h.L1 = f.L1 & MaskHi;
	h.L2 = f.L2 & MaskLo;
	h.L3 = f.L3 & MaskHi;
	h.L4 = f.L4 & MaskLo;
	h.L5 = f.L5 & MaskHi;
	h.L6 = f.L6 & MaskLo;
	h.L7 = f.L7 & MaskHi;
	h.L8 = f.L8 & MaskLo;
	h.L9 = f.L9 & MaskHi;
	h.L10 = f.L10 & MaskLo;
	h.L11 = f.L11 & MaskHi;
	h.L12 = f.L12 & MaskLo;
	h.L13 = f.L13 & MaskHi;
	h.L14 = f.L14 & MaskLo;
	h.L15 = f.L15 & MaskHi;
}

internal static void FE448_Sub(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g) {
	// Each limb adds POINT448_MASK2 before subtracting g, and limb 8 gives back 2, so no limb goes
	// negative while g's limbs stay below POINT448_MASK2; uint wraparound makes the order of add
	// and subtract irrelevant.
	h.L0 = POINT448_MASK2 + f.L0 - g.L0;
	h.L1 = POINT448_MASK2 + f.L1 - g.L1;
	h.L2 = POINT448_MASK2 + f.L2 - g.L2;
	h.L3 = POINT448_MASK2 + f.L3 - g.L3;
	h.L4 = POINT448_MASK2 + f.L4 - g.L4;
	h.L5 = POINT448_MASK2 + f.L5 - g.L5;
	h.L6 = POINT448_MASK2 + f.L6 - g.L6;
	h.L7 = POINT448_MASK2 + f.L7 - g.L7;
	h.L8 = POINT448_MASK2 + f.L8 - g.L8;
	h.L9 = POINT448_MASK2 + f.L9 - g.L9;
	h.L10 = POINT448_MASK2 + f.L10 - g.L10;
	h.L11 = POINT448_MASK2 + f.L11 - g.L11;
	h.L12 = POINT448_MASK2 + f.L12 - g.L12;
	h.L13 = POINT448_MASK2 + f.L13 - g.L13;
	h.L14 = POINT448_MASK2 + f.L14 - g.L14;
	h.L15 = POINT448_MASK2 + f.L15 - g.L15;
	h.L8 = h.L8 - 2;
	FE448_Reduce(ref h);
}

internal static void FE448_Add(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g) {
	// Limbwise sum with no bias; each limb sum must fit in 32 bits before FE448_Reduce carries it.
	h.L0 = f.L0 + g.L0;
	h.L1 = f.L1 + g.L1;
	h.L2 = f.L2 + g.L2;
	h.L3 = f.L3 + g.L3;
	h.L4 = f.L4 + g.L4;
	h.L5 = f.L5 + g.L5;
	h.L6 = f.L6 + g.L6;
	h.L7 = f.L7 + g.L7;
	h.L8 = f.L8 + g.L8;
	h.L9 = f.L9 + g.L9;
	h.L10 = f.L10 + g.L10;
	h.L11 = f.L11 + g.L11;
	h.L12 = f.L12 + g.L12;
	h.L13 = f.L13 + g.L13;
	h.L14 = f.L14 + g.L14;
	h.L15 = f.L15 + g.L15;
	FE448_Reduce(ref h);
}

internal static void FE448_AddW(ref TSBFieldElement448 h, uint x) {
	// Only limb 0's carry moves into L1, and L1 is not masked, so a large x can leave L1 above 28
	// bits until a later FE448_Reduce.
	h.L0 = h.L0 + x;
	h.L1 = h.L1 + (h.L0 >> 28);
	h.L0 = h.L0 & POINT448_MASK;
}

internal static void FE448_SubW(ref TSBFieldElement448 h, uint x) {
	// L0 may wrap below zero here; the bias added next restores it, since uint addition and
	// subtraction wrap modulo 2^32.
	h.L0 = h.L0 - x;
	FE448_Bias(ref h, 1);
	FE448_Reduce(ref h);
}

internal static void FE448_Neg(ref TSBFieldElement448 h, TSBFieldElement448 g) {
	// Works like FE448_Sub with f = 0, including the 2 taken from limb 8 and the final reduction.
	h.L0 = POINT448_MASK2 - g.L0;
	h.L1 = POINT448_MASK2 - g.L1;
	h.L2 = POINT448_MASK2 - g.L2;
	h.L3 = POINT448_MASK2 - g.L3;
	h.L4 = POINT448_MASK2 - g.L4;
	h.L5 = POINT448_MASK2 - g.L5;
	h.L6 = POINT448_MASK2 - g.L6;
	h.L7 = POINT448_MASK2 - g.L7;
	h.L8 = POINT448_MASK2 - g.L8;
	h.L9 = POINT448_MASK2 - g.L9;
	h.L10 = POINT448_MASK2 - g.L10;
	h.L11 = POINT448_MASK2 - g.L11;
	h.L12 = POINT448_MASK2 - g.L12;
	h.L13 = POINT448_MASK2 - g.L13;
	h.L14 = POINT448_MASK2 - g.L14;
	h.L15 = POINT448_MASK2 - g.L15;
	h.L8 = h.L8 - 2;
	FE448_Reduce(ref h);
}

internal static void FE448_CondSwap(ref TSBFieldElement448 f, ref TSBFieldElement448 g, uint DoSwap) {
	uint tx;
	// DoSwap must be 0 or 1; negation turns it into 0 or all bits set, so each difference tx is
	// kept or zeroed and the swap happens without a branch.
	DoSwap = (uint)(-((int)DoSwap));
	tx = (f.L0 ^ g.L0) & DoSwap;
	f.L0 = f.L0 ^ tx;
	g.L0 = g.L0 ^ tx;
	tx = (f.L1 ^ g.L1) & DoSwap;
	f.L1 = f.L1 ^ tx;
	g.L1 = g.L1 ^ tx;
	tx = (f.L2 ^ g.L2) & DoSwap;
	f.L2 = f.L2 ^ tx;
	g.L2 = g.L2 ^ tx;
	tx = (f.L3 ^ g.L3) & DoSwap;
	f.L3 = f.L3 ^ tx;
	g.L3 = g.L3 ^ tx;
	tx = (f.L4 ^ g.L4) & DoSwap;
	f.L4 = f.L4 ^ tx;
	g.L4 = g.L4 ^ tx;
	tx = (f.L5 ^ g.L5) & DoSwap;
	f.L5 = f.L5 ^ tx;
	g.L5 = g.L5 ^ tx;
	tx = (f.L6 ^ g.L6) & DoSwap;
	f.L6 = f.L6 ^ tx;
	g.L6 = g.L6 ^ tx;
	tx = (f.L7 ^ g.L7) & DoSwap;
	f.L7 = f.L7 ^ tx;
	g.L7 = g.L7 ^ tx;
	tx = (f.L8 ^ g.L8) & DoSwap;
	f.L8 = f.L8 ^ tx;
	g.L8 = g.L8 ^ tx;
	tx = (f.L9 ^ g.L9) & DoSwap;
	f.L9 = f.L9 ^ tx;
	g.L9 = g.L9 ^ tx;
	tx = (f.L10 ^ g.L10) & DoSwap;
	f.L10 = f.L10 ^ tx;
	g.L10 = g.L10 ^ tx;
	tx = (f.L11 ^ g.L11) & DoSwap;
	f.L11 = f.L11 ^ tx;
	g.L11 = g.L11 ^ tx;
	tx = (f.L12 ^ g.L12) & DoSwap;
	f.L12 = f.L12 ^ tx;
	g.L12 = g.L12 ^ tx;
	tx = (f.L13 ^ g.L13) & DoSwap;
	f.L13 = f.L13 ^ tx;
	g.L13 = g.L13 ^ tx;
	tx = (f.L14 ^ g.L14) & DoSwap;
	f.L14 = f.L14 ^ tx;
	g.L14 = g.L14 ^ tx;
	tx = (f.L15 ^ g.L15) & DoSwap;
	f.L15 = f.L15 ^ tx;
	g.L15 = g.L15 ^ tx;
}

internal static void FE448_CondNeg(ref TSBFieldElement448 a, uint doNegate) {
	TSBFieldElement448 t;
	t = new TSBFieldElement448();
	// t gets the negation of a plus a further bias of 2, and the lines below choose t or a limb by
	// limb.
	FE448_Neg(ref t, a);
	FE448_Bias(ref t, 2);
	// Unlike FE448_CondSwap, doNegate is used as a mask directly, so it must be 0 or 0xFFFFFFFF; a
	// value of 1 would take only the lowest bit of each limb from t.
	a.L0 = (a.L0 & ~doNegate) | (t.L0 & doNegate);
	a.L1 = (a.L1 & ~doNegate) | (t.L1 & doNegate);
	a.L2 = (a.L2 & ~doNegate) | (t.L2 & doNegate);
	a.L3 = (a.L3 & ~doNegate) | (t.L3 & doNegate);
	a.L4 = (a.L4 & ~doNegate) | (t.L4 & doNegate);
	a.L5 = (a.L5 & ~doNegate) | (t.L5 & doNegate);
	a.L6 = (a.L6 & ~doNegate) | (t.L6 & doNegate);
	a.L7 = (a.L7 & ~doNegate) | (t.L7 & doNegate);
	a.L8 = (a.L8 & ~doNegate) | (t.L8 & doNegate);
	a.L9 = (a.L9 & ~doNegate) | (t.L9 & doNegate);
	a.L10 = (a.L10 & ~doNegate) | (t.L10 & doNegate);
	a.L11 = (a.L11 & ~doNegate) | (t.L11 & doNegate);
	a.L12 = (a.L12 & ~doNegate) | (t.L12 & doNegate);
	a.L13 = (a.L13 & ~doNegate) | (t.L13 & doNegate);
	a.L14 = (a.L14 & ~doNegate) | (t.L14 & doNegate);
	a.L15 = (a.L15 & ~doNegate) | (t.L15 & doNegate);
}

}

} // namespace SBEdMath
