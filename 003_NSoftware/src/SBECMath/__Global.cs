/*
 * Elliptic-curve arithmetic over prime fields and binary polynomial fields, built on SBMath.TLInt
 * multiword integers. Field elements are kept at a fixed width of P.Length words, and a point
 * whose x value has Length 0 stands for the point at infinity. Field routines (Fp* for prime
 * fields, F2mP* for binary fields) take an int Field code that picks a dedicated reduction routine
 * or a generic one. Point addition and doubling are built on these field routines in affine,
 * Jacobian (prime) and López–Dahab style projective (binary) coordinates. Scalar multiplication
 * walks the scalar's bits from the top down, and projective results are converted back to affine.
 * Decompression recovers y from x through field square roots or a quadratic solve.
 */
using System;

namespace SBECMath {
	public partial class __Global {

		/// <summary>
		/// Both outputs get fixed values whatever P holds; P itself is never read.
		/// </summary>
		public static void GetFieldByP(ref SBMath.TLInt P, ref int Field, ref int FldType) {
			Field = 24832;
			FldType = 24576;
		}

		/// <summary>
		/// Reads the degree and up to three middle exponents out of a reduction polynomial P. M is
		/// the degree, and K1 &lt; K2 &lt; K3 are the set bits found strictly between bit 0 and bit
		/// M, in ascending order. For x^163 + x^7 + x^6 + x^3 + 1 this gives M = 163, K1 = 3, K2 =
		/// 6 and K3 = 7. An output whose bit is not found keeps whatever the caller passed in.
		/// </summary>
		public static void GetBinaryFieldK(SBMath.TLInt P, ref int M, ref int K1, ref int K2, ref int K3) {
			int i, Z;

			// The bit length minus one is the index of the top set bit, which is the polynomial's
			// degree.
			M = (int) (SBMath.__Global.LBitCount(P) - 1);

			Z = 0;
			// The scan starts at bit 1 so the constant term is never taken as a middle exponent.
			for (i = 1; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K1 = i;
					Z = i + 1;
					break;
				}
			}

			// Z is still 0 when no K1 was found, so this scan then starts at bit 0.
			for (i = Z; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K2 = i;
					Z = i + 1;
					break;
				}
			}

			for (i = Z; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K3 = i;
					break;
				}
			}
		}

		/// <summary>
		/// Same scan as the four-output overload, extended to a fourth middle exponent for
		/// pentanomial-style polynomials.
		/// </summary>
		public static void GetBinaryFieldK(SBMath.TLInt P, ref int M, ref int K1, ref int K2, ref int K3, ref int K4) {
			int i, Z;

			M = (int) (SBMath.__Global.LBitCount(P) - 1);

			Z = 0;
			for (i = 1; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K1 = i;
					Z = i + 1;
					break;
				}
			}

			for (i = Z; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K2 = i;
					Z = i + 1;
					break;
				}
			}

			for (i = Z; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K3 = i;
					Z = i + 1;
					break;
				}
			}

			for (i = Z; i <= M - 1; i++) {
				if (SBMath.__Global.LBitSet(P, i)) {
					K4 = i;
					break;
				}
			}
		}

		/// <summary>
		/// Builds the polynomial with bits M and 0 set plus each K that is greater than zero. This
		/// is the inverse of GetBinaryFieldK.
		/// </summary>
		public static void SetBinaryFieldK(ref SBMath.TLInt P, int M, int K1, int K2, int K3) {
			int i;

			// Sizes P to the words needed for bits 0..M. For example, M = 163 gives (163 + 32) >>
			// 5 = 6 words, which is 192 bits.
			P.Length = (M + 32) >> 5;
			// Clears every word first, because LSetBit only turns bits on and stale digits would
			// add unwanted terms.
			for (i = 1; i <= P.Length; i++) {
				P.Digits[i - 1] = 0;
			}

			SBMath.__Global.LSetBit(ref P, M, true);
			SBMath.__Global.LSetBit(ref P, 0, true);
			// A zero K means the term is absent, so a trinomial passes K2 = K3 = 0.
			if (K1 > 0) {
				SBMath.__Global.LSetBit(ref P, K1, true);
			}

			if (K2 > 0) {
				SBMath.__Global.LSetBit(ref P, K2, true);
			}

			if (K3 > 0) {
				SBMath.__Global.LSetBit(ref P, K3, true);
			}
		}

		/// <summary>
		/// Pentanomial form of SetBinaryFieldK, with one more optional middle exponent.
		/// </summary>
		public static void SetBinaryFieldK(ref SBMath.TLInt P, int M, int K1, int K2, int K3, int K4) {
			int i;

			P.Length = (M + 32) >> 5;
			for (i = 1; i <= P.Length; i++) {
				P.Digits[i - 1] = 0;
			}

			SBMath.__Global.LSetBit(ref P, M, true);
			SBMath.__Global.LSetBit(ref P, 0, true);
			if (K1 > 0) {
				SBMath.__Global.LSetBit(ref P, K1, true);
			}

			if (K2 > 0) {
				SBMath.__Global.LSetBit(ref P, K2, true);
			}

			if (K3 > 0) {
				SBMath.__Global.LSetBit(ref P, K3, true);
			}

			if (K4 > 0) {
				SBMath.__Global.LSetBit(ref P, K4, true);
			}
		}

		/// <summary>
		/// Recovers Y for a prime-field point from X and the parity bit yp. It returns false when
		/// the right-hand side has no square root. Temporaries b and c serve only as reduction
		/// scratch for FpMul.
		/// </summary>
		public static bool ECPFpDecompress(int yp, SBMath.TLInt X, SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt Y, int Field) {
			SBMath.TLInt a, b, c, d, t;
			bool Result;

			SBMath.__Global.LCreate(out a);
			SBMath.__Global.LCreate(out b);
			SBMath.__Global.LCreate(out c);
			SBMath.__Global.LCreate(out d);
			SBMath.__Global.LCreate(out t);
			// Builds t = X^3 + A·X + B step by step. The variable a is reused, first for X^2 and
			// then for A·X.
			FpMul(X, X, P, b, c, ref a, Field);
			FpMul(a, X, P, b, c, ref t, Field);
			FpMul(A, X, P, b, c, ref a, Field);
			FpAdd(t, a, P, ref t);
			FpAdd(t, B, P, ref t);
			// The square root is written into a. When no root exists, Y is left untouched and
			// false is returned.
			Result = FpSqrt(t, P, ref a, Field);
			if (Result) {
				// The two roots are a and P − a, and they differ in parity because P is odd. The
				// root whose low bit matches yp is kept.
				if ((int) (a.Digits[0] & 1) != yp) {
					FpSub(P, a, P, ref Y);
				}
				else {
					SBMath.__Global.LCopy(ref Y, a);
				}
			}

			SBMath.__Global.LDestroy(ref t);
			SBMath.__Global.LDestroy(ref d);
			SBMath.__Global.LDestroy(ref c);
			SBMath.__Global.LDestroy(ref b);
			SBMath.__Global.LDestroy(ref a);
			return Result;
		}
	
		/// <summary>
		/// Recovers Y for a binary-field point y^2 + xy = x^3 + A·x^2 + B from X and the bit yp. It
		/// substitutes y = z·X, so z^2 + z = X + A + B/X^2, and solves that quadratic.
		/// </summary>
		public static bool ECPF2mPDecompress(int yp, SBMath.TLInt X, SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt Y, int Field) {
			SBMath.TLInt a, b, c, d;
			bool Result;

			// With X = 0 the curve equation reduces to y^2 = B. Raising B to the power 2^(m−1)
			// gives its square root, because squaring m times is the identity on GF(2^m).
			if (F2mPIsZero(X, P)) {
				SBMath.__Global.LCreate(out a);
				try {
					// a starts as 1, so the shift gives the exponent 2^(m-1).
					a.Digits[0] = 1;
					SBMath.__Global.LShlEx(ref a, (int) (SBMath.__Global.LBitCount(P) - 2));
					F2mPExp(B, a, P, ref Y, Field);
					Result = true;
				} finally {
					SBMath.__Global.LDestroy(ref a);
				}
			}
			else {
				SBMath.__Global.LCreate(out a);
				SBMath.__Global.LCreate(out b);
				SBMath.__Global.LCreate(out c);
				SBMath.__Global.LCreate(out d);
				try {
					// a = X^-1, then b = X^-2, then a = B·X^-2 + A + X, which is the right-hand
					// side of z^2 + z = a.
					F2mPInv(X, P, ref a);
					F2mPSqr(a, P, ref b, Field);
					F2mPMul(b, B, P, ref c, ref a, Field);
					F2mPAdd(a, A, P, ref a);
					F2mPAdd(a, X, P, ref a);
					// b receives a z with z^2 + z = a when one exists. When none exists, Result is
					// false and Y is not written.
					Result = F2mPSolveQE(a, P, ref b, Field);
					if (Result) {
						// F2mPMul's fourth argument is scratch and the product goes into its
						// fifth. The other root of the quadratic is z + 1, and the parity bit
						// decides which of the two multiplies X.
						if ((int) (b.Digits[0] & 1) == yp) {
							F2mPMul(b, X, P, ref c, ref Y, Field);
						}
						else {
							// Adding one flips only the low bit of z, which switches to the second
							// root.
							F2mPOne(ref a, P);
							F2mPAdd(b, a, P, ref b);
							F2mPMul(b, X, P, ref c, ref Y, Field);
						}
					}
				} finally {
					SBMath.__Global.LDestroy(ref a);
					SBMath.__Global.LDestroy(ref b);
					SBMath.__Global.LDestroy(ref c);
					SBMath.__Global.LDestroy(ref d);
				}
			}

			return Result;
		}
	
		/// <summary>
		/// Returns the compression bit, the low bit of Y/X. When X is zero it returns 0 without
		/// computing anything.
		/// </summary>
		public static int ECPF2mPGetYpBit(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt P, int Field) {
			SBMath.TLInt a, b, c;

			SBMath.__Global.LCreate(out a);
			SBMath.__Global.LCreate(out b);
			SBMath.__Global.LCreate(out c);
			int Result;

			if (F2mPIsZero(X, P)) {
				Result = 0;
				return Result;
			} //{ZERO}

			F2mPInv(X, P, ref a);
			F2mPMul(Y, a, P, ref b, ref c, Field);
			// c holds Y·X^-1, and its lowest polynomial coefficient is the bit that
			// ECPF2mPDecompress compares against yp.
			Result = (int) c.Digits[0] & 1;
			SBMath.__Global.LDestroy(ref c);
			SBMath.__Global.LDestroy(ref b);
			SBMath.__Global.LDestroy(ref a);
			return Result;
		}

		// ---------------------------------------------------------------------------
		// Prime Fields
		// ---------------------------------------------------------------------------
		public static void FpZero(ref SBMath.TLInt A, SBMath.TLInt P) {
			int i;

			// Each prime-field value is padded to P.Length words, so later comparisons can read a
			// fixed number of words.
			A.Length = P.Length;
			for (i = 1; i <= A.Length; i++) {
				A.Digits[i - 1] = 0;
			}
		}

		/// <summary>
		/// Sets A to 1 at the width of P.
		/// </summary>
		public static void FpOne(ref SBMath.TLInt A, SBMath.TLInt P) {
			int i;

			A.Length = P.Length;
			for (i = 2; i <= A.Length; i++) {
				A.Digits[i - 1] = 0;
			}

			A.Digits[0] = 1;
		}

		/// <summary>
		/// Sets A to the single-word constant C at the width of P. C must already be below P for
		/// the value to count as reduced.
		/// </summary>
		public static void FpInt(ref SBMath.TLInt A, SBMath.TLInt P, uint C) {
			int i;

			A.Length = P.Length;
			for (i = 2; i <= A.Length; i++) {
				A.Digits[i - 1] = 0;
			}

			A.Digits[0] = C;
		}

		/// <summary>
		/// Compares as unsigned numbers from the top word down, reading exactly P.Length words of
		/// each operand whatever their own Length. Both values must therefore be padded to that
		/// width.
		/// </summary>
		public static int FpCmp(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P) {
			int i;
			int Result;

			for (i = P.Length; i >= 1; i--) {
				if (A.Digits[i - 1] < B.Digits[i - 1]) {
					Result = -1;
					return Result;
				}
				else {
					if (A.Digits[i - 1] > B.Digits[i - 1]) {
						Result = 1;
						return Result;
					}
				}
			}

			Result = 0;
			return Result;
		}

		/// <summary>
		/// Tests for the value 1 across P.Length words, so a stale digit above A's own Length would
		/// make it fail.
		/// </summary>
		public static bool FpIsOne(SBMath.TLInt A, SBMath.TLInt P) {
			int i;
			bool Result;

			Result = false;
			if (A.Digits[0] != 1) {
				return Result;
			}

			for (i = 2; i <= P.Length; i++) {
				if (A.Digits[i - 1] != 0) {
					return Result;
				}
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Zero test over P.Length words, ignoring A.Length.
		/// </summary>
		public static bool FpIsZero(SBMath.TLInt A, SBMath.TLInt P) {
			int i;
			bool Result;

			Result = false;
			for (i = 1; i <= P.Length; i++) {
				if (A.Digits[i - 1] != 0) {
					return Result;
				}
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Reduces A modulo P using the routine chosen by Field, then pads A to P.Length words. T1
		/// and T2 are caller-owned scratch and are overwritten.
		/// </summary>
		public static void FpReduce(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt T1, SBMath.TLInt T2, int Field) {
			int i;

			// Each listed Field code routes to its own word-shuffling reduction. Those routines
			// only give a correct result for the single modulus they are written for.
			switch (Field) {
				case 24833:
					NISTP192MOD(ref A, P, T1, T2);
					break;
				case 24834:
					NISTP224MOD(ref A, P, T1, T2);
					break;
				case 24835:
					NISTP256MOD(ref A, P, T1, T2);
					break;
				case 24836:
					NISTP384MOD(ref A, P, T1, T2);
					break;
				case 24837:
					NISTP521MOD(ref A, P, T1, T2);
					break;
				// Any other code uses general long division. The remainder goes to T1 and is
				// copied back into A.
				default:
					SBMath.__Global.LModEx(A, P, ref T1);
					SBMath.__Global.LCopy(ref A, T1);
					break;
			}

			// A reduced value can be shorter than P. The upper words are zeroed so that FpCmp and
			// FpIsZero, which read P.Length words, see a clean value.
			for (i = A.Length + 1; i <= P.Length; i++) {
				A.Digits[i - 1] = 0;
			}

			A.Length = P.Length;
		}

		/// <summary>
		/// Forms the full double-width product in C, then reduces it. C must have room for twice
		/// P's words before reduction.
		/// </summary>
		public static void FpMul(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, SBMath.TLInt T1, SBMath.TLInt T2, ref SBMath.TLInt C, int Field) {
			SBMath.__Global.LMult(A, B, ref C);
			FpReduce(ref C, P, T1, T2, Field);
		}

		/// <summary>
		/// Squares by multiplying A by itself; the square has no routine of its own.
		/// </summary>
		public static void FpSqr(SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt T1, SBMath.TLInt T2, ref SBMath.TLInt C, int Field) {
			FpMul(A, A, P, T1, T2, ref C, Field);
		}

		/// <summary>
		/// Modular inverse by a binary extended Euclid loop. It keeps Gc·A ≡ Gu and Gd·A ≡ Gv (mod
		/// P), starting from Gu = A and Gv = P. For P = 7 and A = 3, Gv goes 7 → 4 → 2 → 1 while Gd
		/// goes 0 → 6 → 3 → 5, and the result is 5, since 3·5 = 15 ≡ 1. A must be nonzero mod P, or
		/// the loop has no value 1 to reach.
		/// </summary>
		public static void FpInv(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			SBMath.TLInt Gc, Gu, Gv, Gd;

			SBMath.__Global.LCreate(out Gc);
			SBMath.__Global.LCreate(out Gu);
			SBMath.__Global.LCreate(out Gv);
			SBMath.__Global.LCreate(out Gd);
			try {
				SBMath.__Global.LCopy(ref Gu, A);
				SBMath.__Global.LCopy(ref Gv, P);
				FpOne(ref Gc, P);
				FpZero(ref Gd, P);
				// The loop stops as soon as either Gu or Gv reaches 1, because the matching
				// coefficient is then the inverse.
				while ((!FpIsOne(Gu, P)) && (!FpIsOne(Gv, P))) {
					while ((Gu.Digits[0] & 1) == 0) {
						FpDiv2(Gu, P, ref Gu);
						FpDiv2(Gc, P, ref Gc);
					}

					while ((Gv.Digits[0] & 1) == 0) {
						FpDiv2(Gv, P, ref Gv);
						FpDiv2(Gd, P, ref Gd);
					}

					// The larger of Gu and Gv drops by the smaller one, and its coefficient drops
					// the same way, so both invariants hold. The difference is even, so the next
					// pass halves it again.
					if (FpCmp(Gu, Gv, P) >= 0) {
						FpSub(Gu, Gv, P, ref Gu);
						FpSub(Gc, Gd, P, ref Gc);
					}
					else {
						FpSub(Gv, Gu, P, ref Gv);
						FpSub(Gd, Gc, P, ref Gd);
					}
				}

				// The coefficient paired with whichever value reached 1 is the answer.
				if (FpIsOne(Gu, P)) {
					SBMath.__Global.LCopy(ref C, Gc);
				}
				else {
					SBMath.__Global.LCopy(ref C, Gd);
				}
				// The copy may be shorter than P, so the length is restored to field width.
				C.Length = P.Length;
			} finally {
				SBMath.__Global.LDestroy(ref Gu);
				SBMath.__Global.LDestroy(ref Gv);
				SBMath.__Global.LDestroy(ref Gc);
				SBMath.__Global.LDestroy(ref Gd);
			}
		}

		/// <summary>
		/// Computes A/B mod P with the same loop as FpInv.
		/// </summary>
		public static void FpDiv(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			SBMath.TLInt Gc, Gu, Gv, Gd;

			SBMath.__Global.LCreate(out Gc);
			SBMath.__Global.LCreate(out Gu);
			SBMath.__Global.LCreate(out Gv);
			SBMath.__Global.LCreate(out Gd);
			try {
				SBMath.__Global.LCopy(ref Gu, B);
				SBMath.__Global.LCopy(ref Gv, P);
				// Starting Gc at A instead of 1 keeps Gc·B ≡ A·Gu. When Gu reaches 1, Gc is A·B^-1
				// with no separate multiplication.
				SBMath.__Global.LCopy(ref Gc, A);
				FpZero(ref Gd, P);
				while ((!FpIsOne(Gu, P)) && (!FpIsOne(Gv, P))) {
					while ((Gu.Digits[0] & 1) == 0) {
						FpDiv2(Gu, P, ref Gu);
						FpDiv2(Gc, P, ref Gc);
					}

					while ((Gv.Digits[0] & 1) == 0) {
						FpDiv2(Gv, P, ref Gv);
						FpDiv2(Gd, P, ref Gd);
					}

					if (FpCmp(Gu, Gv, P) >= 0) {
						FpSub(Gu, Gv, P, ref Gu);
						FpSub(Gc, Gd, P, ref Gc);
					}
					else {
						FpSub(Gv, Gu, P, ref Gv);
						FpSub(Gd, Gc, P, ref Gd);
					}
				}

				if (FpIsOne(Gu, P)) {
					SBMath.__Global.LCopy(ref C, Gc);
				}
				else {
					SBMath.__Global.LCopy(ref C, Gd);
				}
				C.Length = P.Length;
			} finally {
				SBMath.__Global.LDestroy(ref Gu);
				SBMath.__Global.LDestroy(ref Gv);
				SBMath.__Global.LDestroy(ref Gc);
				SBMath.__Global.LDestroy(ref Gd);
			}
		}

		// ---------------------------------------------------------------------------
		// Binary Fields
		// ---------------------------------------------------------------------------
		public static void F2mPZero(ref SBMath.TLInt A, SBMath.TLInt P) {
			int i;

			// Binary-field elements use the same fixed P.Length width as prime-field ones.
			A.Length = P.Length;
			for (i = 1; i <= A.Length; i++) {
				A.Digits[i - 1] = 0;
			}
		}

		public static void F2mPOne(ref SBMath.TLInt A, SBMath.TLInt P) {
			int i;

			A.Length = P.Length;
			A.Digits[0] = 1;
			for (i = 2; i <= A.Length; i++) {
				A.Digits[i - 1] = 0;
			}
		}

		public static bool F2mPIsZero(SBMath.TLInt A, SBMath.TLInt P) {
			int i;
			bool Result;

			Result = false;
			for (i = 1; i <= P.Length; i++) {
				if (A.Digits[i - 1] != 0) {
					return Result;
				}
			}

			Result = true;
			return Result;
		}

		public static bool F2mPIsOne(SBMath.TLInt A, SBMath.TLInt P) {
			int i;
			bool Result;

			Result = false;
			if (A.Digits[0] != 1) {
				return Result;
			}

			for (i = 2; i <= P.Length; i++) {
				if (A.Digits[i - 1] != 0) {
					return Result;
				}
			}

			Result = true;
			return Result;
		}

		/// <summary>
		/// Compares polynomials as unsigned words from the top down. The field's inverse loops use
		/// it to pick which operand to reduce.
		/// </summary>
		public static int F2mPCmp(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P) {
			int i;
			int Result;

			for (i = P.Length; i >= 1; i--) {
				if (A.Digits[i - 1] < B.Digits[i - 1]) {
					Result = -1;
					return Result;
				}
				else {
					if (A.Digits[i - 1] > B.Digits[i - 1]) {
						Result = 1;
						return Result;
					}
				}
			}

			Result = 0;
			return Result;
		}

		/// <summary>
		/// Addition in GF(2^m) is a word-wise XOR with no carries. The result is already reduced
		/// whenever both inputs are.
		/// </summary>
		public static void F2mPAdd(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt C) {
			int i;

			C.Length = P.Length;
			for (i = 1; i <= C.Length; i++) {
				C.Digits[i - 1] = A.Digits[i - 1] ^ B.Digits[i - 1];
			}
		}

		/// <summary>
		/// Picks a dedicated reduction for the listed Field codes. Other codes fall back to
		/// bit-by-bit division by P in F2mPReduceCustom.
		/// </summary>
		public static void F2mPReduce(ref SBMath.TLInt A, SBMath.TLInt P, int Field) {
			switch (Field) {
				case 24838:
					NISTB163Reduce(ref A);
					break;
				case 24839:
					NISTB233Reduce(ref A);
					break;
				case 24840:
					NISTB283Reduce(ref A);
					break;
				case 24841:
					NISTB409Reduce(ref A);
					break;
				case 24842:
					NISTB571Reduce(ref A);
					break;
				default:
					F2mPReduceCustom(ref A, P);
					break;
			}
		}

		/// <summary>
		/// Polynomial division A/B modulo P, the binary counterpart of FpDiv. XOR replaces
		/// subtraction, and F2mPDivX is applied where FpDiv halves.
		/// </summary>
		public static void F2mPDiv(SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, ref SBMath.TLInt C) {
			SBMath.TLInt Gc, Gu, Gv, Gd;

			SBMath.__Global.LCreate(out Gc);
			SBMath.__Global.LCreate(out Gu);
			SBMath.__Global.LCreate(out Gv);
			SBMath.__Global.LCreate(out Gd);
			try {
				SBMath.__Global.LCopy(ref Gu, B);
				SBMath.__Global.LCopy(ref Gv, P);
				SBMath.__Global.LCopy(ref Gc, A);
				// LCopy may give Gc a shorter length than P. The width is forced so that later
				// XORs cover every word.
				Gc.Length = P.Length;
				F2mPZero(ref Gd, P);
				while ((!F2mPIsOne(Gu, P)) && (!F2mPIsOne(Gv, P))) {
					while ((Gu.Digits[0] & 1) == 0) {
						F2mPDivX(Gu, P, ref Gu);
						F2mPDivX(Gc, P, ref Gc);
					}

					while ((Gv.Digits[0] & 1) == 0) {
						F2mPDivX(Gv, P, ref Gv);
						F2mPDivX(Gd, P, ref Gd);
					}

					// Only a strictly greater Gu is reduced by Gv. On a tie, the else branch
					// reduces Gv instead.
					if (F2mPCmp(Gu, Gv, P) == 1) {
						F2mPAdd(Gu, Gv, P, ref Gu);
						F2mPAdd(Gc, Gd, P, ref Gc);
					}
					else {
						F2mPAdd(Gv, Gu, P, ref Gv);
						F2mPAdd(Gd, Gc, P, ref Gd);
					}
				}

				if (F2mPIsOne(Gu, P)) {
					SBMath.__Global.LCopy(ref C, Gc);
				}
				else {
					SBMath.__Global.LCopy(ref C, Gd);
				}
			} finally {
				SBMath.__Global.LDestroy(ref Gu);
				SBMath.__Global.LDestroy(ref Gv);
				SBMath.__Global.LDestroy(ref Gc);
				SBMath.__Global.LDestroy(ref Gd);
			}
		}

		/// <summary>
		/// Inverse of A modulo P, using the same loop as F2mPDiv with Gc starting at 1.
		/// </summary>
		public static void F2mPInv(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C) {
			SBMath.TLInt Gc, Gu, Gv, Gd;

			SBMath.__Global.LCreate(out Gc);
			SBMath.__Global.LCreate(out Gu);
			SBMath.__Global.LCreate(out Gv);
			SBMath.__Global.LCreate(out Gd);
			try {
				SBMath.__Global.LCopy(ref Gu, A);
				SBMath.__Global.LCopy(ref Gv, P);
				F2mPOne(ref Gc, P);
				F2mPZero(ref Gd, P);
				while ((!F2mPIsOne(Gu, P)) && (!F2mPIsOne(Gv, P))) {
					while ((Gu.Digits[0] & 1) == 0) {
						F2mPDivX(Gu, P, ref Gu);
						F2mPDivX(Gc, P, ref Gc);
					}

					while ((Gv.Digits[0] & 1) == 0) {
						F2mPDivX(Gv, P, ref Gv);
						F2mPDivX(Gd, P, ref Gd);
					}

					if (F2mPCmp(Gu, Gv, P) == 1) {
						F2mPAdd(Gu, Gv, P, ref Gu);
						F2mPAdd(Gc, Gd, P, ref Gc);
					}
					else {
						F2mPAdd(Gv, Gu, P, ref Gv);
						F2mPAdd(Gd, Gc, P, ref Gd);
					}
				}

				if (F2mPIsOne(Gu, P)) {
					SBMath.__Global.LCopy(ref C, Gc);
				}
				else {
					SBMath.__Global.LCopy(ref C, Gd);
				}
			} finally {
				SBMath.__Global.LDestroy(ref Gu);
				SBMath.__Global.LDestroy(ref Gv);
				SBMath.__Global.LDestroy(ref Gc);
				SBMath.__Global.LDestroy(ref Gd);
			}
		}

		// ---------------------------------------------------------------------------
		// Elliptic Curves (Over Field) Routines
		// ---------------------------------------------------------------------------
		public static void ECPFpDouble(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt P, SBMath.TLInt A, ref SBMath.TLInt x3, ref SBMath.TLInt y3, int Field) {
			// Affine doubling on y^2 = x^3 + A·x + B, using λ = (3x^2 + A)/(2y), x3 = λ^2 − 2x and
			// y3 = λ(x − x3) − y.
			SBMath.TLInt t, u, v;
			SBMath.TLInt Fa, Fb, Fc, Fd;

			// Infinity doubles to infinity, and so does a point with y = 0, which is its own
			// negative. Only x3.Length is cleared; y3 is left as it was.
			if ((x1.Length > 0) ? (FpIsZero(y1, P)) : true) {
				x3.Length = 0;
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out Fa);
			SBMath.__Global.LCreate(out Fb);
			SBMath.__Global.LCreate(out Fc);
			SBMath.__Global.LCreate(out Fd);
			try {
				// u = 3x^2 + A is built from additions of t = x^2 rather than a multiplication by
				// 3.
				FpSqr(x1, P, Fa, Fb, ref t, Field);
				FpAdd(t, t, P, ref u);
				FpAdd(u, t, P, ref v);
				FpAdd(v, A, P, ref u);
				FpAdd(y1, y1, P, ref t);
				// The slope is found with one FpDiv, which avoids a separate inversion and
				// multiply.
				FpDiv(u, t, P, ref v, Field);
				FpSqr(v, P, Fa, Fb, ref t, Field);
				FpAdd(x1, x1, P, ref u);
				// x3 = λ^2 − 2x; x3 must be finished before y3 is computed, because y3 uses it.
				FpSub(t, u, P, ref x3);
				FpSub(x1, x3, P, ref t);
				FpMul(v, t, P, Fa, Fb, ref u, Field);
				FpSub(u, y1, P, ref y3);
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref Fa);
				SBMath.__Global.LDestroy(ref Fb);
				SBMath.__Global.LDestroy(ref Fc);
				SBMath.__Global.LDestroy(ref Fd);
			}
		}

		/// <summary>
		/// Affine point addition with λ = (y2 − y1)/(x2 − x1). Either input at infinity returns the
		/// other one.
		/// </summary>
		public static void ECPFpAdd(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt x2, SBMath.TLInt y2, SBMath.TLInt P, SBMath.TLInt A, ref SBMath.TLInt x3, ref SBMath.TLInt y3, int Field) {
			SBMath.TLInt t, u, v, w;
			SBMath.TLInt Fa, Fb, Fc;

			if (x1.Length == 0) {
				SBMath.__Global.LCopy(ref x3, x2);
				SBMath.__Global.LCopy(ref y3, y2);
				return;
			} //{ZERO}

			if (x2.Length == 0) {
				SBMath.__Global.LCopy(ref x3, x1);
				SBMath.__Global.LCopy(ref y3, y1);
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w);
			SBMath.__Global.LCreate(out Fa);
			SBMath.__Global.LCreate(out Fb);
			SBMath.__Global.LCreate(out Fc);
			try {
				FpSub(x2, x1, P, ref u);
				FpSub(y2, y1, P, ref v);
				// Equal x with equal y means the two points are the same, so the doubling formula
				// is used. Equal x with different y means the points are negatives of each other,
				// and the sum is infinity.
				if (FpIsZero(u, P)) {
					if (FpIsZero(v, P)) {
						ECPFpDouble(x1, y1, P, A, ref x3, ref y3, Field);
					}
					else {
						x3.Length = 0;
					}
				}
				else {
					// w is the slope. x3 = w^2 − x1 − x2, then y3 = w(x1 − x3) − y1.
					FpDiv(v, u, P, ref w, Field);
					FpSqr(w, P, Fa, Fb, ref u, Field);
					FpSub(u, x1, P, ref t);
					FpSub(t, x2, P, ref x3);
					FpSub(x1, x3, P, ref u);
					FpMul(w, u, P, Fa, Fb, ref t, Field);
					FpSub(t, y1, P, ref y3);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w);
				SBMath.__Global.LDestroy(ref Fa);
				SBMath.__Global.LDestroy(ref Fb);
				SBMath.__Global.LDestroy(ref Fc);
			}
		}

		// Doubles a Point On The Curve Y^2 = X^3 + aX + b (a = -3), Modulo A prime
		// P. using the jacobian coordinates described in
		// "Efficient elliptic curve exponentiation using mixed coordinates".
		// Invariant: X1.Length = 0 if and only if Point at Infinity
		public static void ECPFpJDouble(SBMath.TLInt X1, SBMath.TLInt Y1, SBMath.TLInt Z1, SBMath.TLInt P, ref SBMath.TLInt X3, ref SBMath.TLInt Y3, ref SBMath.TLInt Z3, int Field) {
			// X1:Y1:Z1 stands for the affine point (X1/Z1^2, Y1/Z1^3). Temporaries f1 and f2 are
			// mostly reduction scratch, but f1 also briefly holds a value.
			SBMath.TLInt t1, t2, t3, t4;
			SBMath.TLInt f1, f2;

			if (X1.Length == 0) {
				X3.Length = 0;
				return;
			} //{ZERO}
			 
			SBMath.__Global.LCreate(out t1);
			SBMath.__Global.LCreate(out t2);
			SBMath.__Global.LCreate(out t3);
			SBMath.__Global.LCreate(out t4);
			SBMath.__Global.LCreate(out f1);
			SBMath.__Global.LCreate(out f2);
			try {
				// With A = −3, the slope numerator 3X^2 − 3Z^4 factors as 3(X − Z^2)(X + Z^2).
				// This saves the squaring of Z^2.
				FpSqr(Z1, P, f1, f2, ref t1, Field);
				FpSub(X1, t1, P, ref t3);
				FpAdd(X1, t1, P, ref t2);
				FpMul(t2, t3, P, f1, f2, ref t1, Field);
				// f1 holds 2·t1 only until t3 = 3·t1 is formed on the next line. The FpMul after
				// that uses f1 as scratch and overwrites it, so these two lines must stay in this
				// order.
				FpAdd(t1, t1, P, ref f1);
				FpAdd(f1, t1, P, ref t3);
				// t1 = 2Y feeds both Z3 = 2Y·Z and the powers of 2Y below.
				FpAdd(Y1, Y1, P, ref t1);
				FpMul(t1, Z1, P, f1, f2, ref Z3, Field);
				FpSqr(t1, P, f1, f2, ref Y3, Field);
				FpMul(Y3, X1, P, f1, f2, ref t4, Field);
				FpSqr(Y3, P, f1, f2, ref t1, Field);
				// Y3 is used here as a temporary: after 4Y^2 and S = 4X·Y^2, it holds (2Y)^4 / 2 =
				// 8Y^4.
				FpDiv2(t1, P, ref Y3);
				FpSqr(t3, P, f1, f2, ref t1, Field);
				FpAdd(t4, t4, P, ref t2);
				// X3 = M^2 − 2S, with M in t3 and S in t4.
				FpSub(t1, t2, P, ref X3);
				FpSub(t4, X3, P, ref t1);
				FpMul(t1, t3, P, f1, f2, ref t2, Field);
				FpSub(t2, Y3, P, ref t1);
				// The final Y3 = M(S − X3) − 8Y^4 is built in t1 first, because 8Y^4 still sits in
				// Y3.
				SBMath.__Global.LCopy(ref Y3, t1);
			} finally {
				SBMath.__Global.LDestroy(ref t4);
				SBMath.__Global.LDestroy(ref t3);
				SBMath.__Global.LDestroy(ref t2);
				SBMath.__Global.LDestroy(ref t1);
				SBMath.__Global.LDestroy(ref f2);
				SBMath.__Global.LDestroy(ref f1);
			}
		}

		// Same as above, but also uses A:
		public static void ECPFpJDouble(SBMath.TLInt X1, SBMath.TLInt Y1, SBMath.TLInt Z1, SBMath.TLInt P, SBMath.TLInt A, ref SBMath.TLInt X3, ref SBMath.TLInt Y3, ref SBMath.TLInt Z3, int Field) {
			SBMath.TLInt t1, t2, t3, t4;
			SBMath.TLInt f1, f2;

			if (X1.Length == 0) {
				X3.Length = 0;
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t1);
			SBMath.__Global.LCreate(out t2);
			SBMath.__Global.LCreate(out t3);
			SBMath.__Global.LCreate(out t4);
			SBMath.__Global.LCreate(out f1);
			SBMath.__Global.LCreate(out f2);
			try {
				// When A is zero, the term A·Z^4 vanishes, which saves two squarings and a
				// multiplication.
				if (!FpIsZero(A, P)) {
					FpSqr(Z1, P, f1, f2, ref t1, Field);
					FpSqr(t1, P, f1, f2, ref t3, Field);
					FpMul(A, t3, P, f1, f2, ref t1, Field);
				}
				else {
					FpZero(ref t1, P);
				}

				// t3 becomes 3X^2 + A·Z^4. After this point the algorithm is identical to the
				// overload without A.
				FpSqr(X1, P, f1, f2, ref t2, Field);
				FpAdd(t2, t2, P, ref t3);
				FpAdd(t3, t2, P, ref t2);
				FpAdd(t1, t2, P, ref t3);
				FpAdd(Y1, Y1, P, ref t1);
				FpMul(t1, Z1, P, f1, f2, ref Z3, Field);
				FpSqr(t1, P, f1, f2, ref Y3, Field);
				FpMul(Y3, X1, P, f1, f2, ref t4, Field);
				FpSqr(Y3, P, f1, f2, ref t1, Field);
				FpDiv2(t1, P, ref Y3);
				FpSqr(t3, P, f1, f2, ref t1, Field);
				FpAdd(t4, t4, P, ref t2);
				FpSub(t1, t2, P, ref X3);
				FpSub(t4, X3, P, ref t1);
				FpMul(t1, t3, P, f1, f2, ref t2, Field);
				FpSub(t2, Y3, P, ref t1);
				SBMath.__Global.LCopy(ref Y3, t1);
			} finally {
				SBMath.__Global.LDestroy(ref t4);
				SBMath.__Global.LDestroy(ref t3);
				SBMath.__Global.LDestroy(ref t2);
				SBMath.__Global.LDestroy(ref t1);
				SBMath.__Global.LDestroy(ref f2);
				SBMath.__Global.LDestroy(ref f1);
			}
		}

		// Adds Point X1:Y1:Z1 to Affine Point(x2, y2). Modulo P, using
		// Jacobi:
		// Usually this function is used for adding a very small
		// Point (x2,y2) to a huge one [X1:Y1:Z1].
		public static void ECPFpJAAdd(SBMath.TLInt X1, SBMath.TLInt Y1, SBMath.TLInt Z1, SBMath.TLInt x2, SBMath.TLInt y2, SBMath.TLInt P, ref SBMath.TLInt X3, ref SBMath.TLInt Y3, ref SBMath.TLInt Z3, int Field) {
			// Mixed addition of a Jacobian point and an affine point, which avoids an inversion.
			// Here f2 and f3 are the reduction scratch, so f1 can safely hold H^3 across the
			// multiplications.
			SBMath.TLInt t1, t2, t3, t4;
			SBMath.TLInt f1, f2, f3;

			if (x2.Length == 0) {
				SBMath.__Global.LCopy(ref X3, X1);
				SBMath.__Global.LCopy(ref Y3, Y1);
				SBMath.__Global.LCopy(ref Z3, Z1);
				return;
			} //{ZERO}

			if (X1.Length == 0) {
				SBMath.__Global.LCopy(ref X3, x2);
				SBMath.__Global.LCopy(ref Y3, y2);
				FpOne(ref Z3, P);
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t1);
			SBMath.__Global.LCreate(out t2);
			SBMath.__Global.LCreate(out t3);
			SBMath.__Global.LCreate(out t4);
			SBMath.__Global.LCreate(out f1);
			SBMath.__Global.LCreate(out f2);
			SBMath.__Global.LCreate(out f3);
			try {
				// Brings the affine point to X1's scale. H = x2·Z^2 − X1 ends up in t2, and R =
				// y2·Z^3 − Y1 ends up in t3.
				FpSqr(Z1, P, f2, f3, ref t2, Field);
				FpMul(t2, Z1, P, f2, f3, ref t3, Field);
				FpMul(t2, x2, P, f2, f3, ref t1, Field);
				FpSub(t1, X1, P, ref t2);
				FpMul(t3, y2, P, f2, f3, ref t1, Field);
				FpSub(t1, Y1, P, ref t3);
				// H = 0 means the x values agree. If R is also 0 the points are equal and the
				// affine point is doubled; otherwise they are negatives and the sum is infinity.
				if (FpIsZero(t2, P)) {
					if (FpIsZero(t3, P)) {
						FpOne(ref t1, P);
						// The affine point is doubled as a Jacobian point with Z = 1. This path
						// calls the overload without A, whose formula is the one for A = −3.
						ECPFpJDouble(x2, y2, t1, P, ref X3, ref Y3, ref Z3, Field);
					}
					else {
						X3.Length = 0;
					}
				}
				else {
					// Z3 = Z1·H, t4 = H^2, f1 = H^3 and t4 = X1·H^2. The copy is there so that t1
					// can be reused.
					FpMul(Z1, t2, P, f2, f3, ref Z3, Field);
					FpSqr(t2, P, f2, f3, ref t4, Field);
					FpMul(t4, t2, P, f2, f3, ref f1, Field);
					FpMul(t4, X1, P, f2, f3, ref t1, Field);
					SBMath.__Global.LCopy(ref t4, t1);
					FpAdd(t4, t4, P, ref t2);
					// X3 = R^2 − 2·X1·H^2 − H^3.
					FpSqr(t3, P, f2, f3, ref X3, Field);
					FpSub(X3, t2, P, ref t1);
					FpSub(t1, f1, P, ref X3);
					FpSub(t4, X3, P, ref t1);
					FpMul(t1, t3, P, f2, f3, ref t4, Field);
					FpMul(f1, Y1, P, f2, f3, ref t1, Field);
					// Y3 = R(X1·H^2 − X3) − H^3·Y1.
					FpSub(t4, t1, P, ref Y3);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t4);
				SBMath.__Global.LDestroy(ref t3);
				SBMath.__Global.LDestroy(ref t2);
				SBMath.__Global.LDestroy(ref t1);
				SBMath.__Global.LDestroy(ref f3);
				SBMath.__Global.LDestroy(ref f2);
				SBMath.__Global.LDestroy(ref f1);
			}
		}

		/// <summary>
		/// Computes n times the affine point (x1, y1) in Jacobian coordinates and converts the
		/// result back to affine only once, at the end. For each bit of n from the top down to bit
		/// 1, the base is added if the bit is set and then the sum is doubled. Bit 0 gets only the
		/// final add.
		/// </summary>
		public static void ECPFpExpJA(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt P, SBMath.TLInt A, SBMath.TLInt n, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt t, u, v;
			SBMath.TLInt w1, w2, w3;
			int j;
			bool AIs3;

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w1);
			SBMath.__Global.LCreate(out w2);
			SBMath.__Global.LCreate(out w3);
			try {
				// Tests A ≡ −3 by checking whether A + 3 reduces to zero. A true result selects
				// the cheaper doubling formula.
				FpInt(ref t, P, 3);
				FpAdd(A, t, P, ref t);
				AIs3 = FpIsZero(t, P);
				// The accumulator starts at infinity. Its Y and Z are not read until the first
				// addition sets them from the base point.
				t.Length = 0;
				// For n = 6 (binary 110), bit 2 gives P then 2P, and bit 1 gives 3P then 6P. Bit 0
				// is clear, so the result is 6P.
				for (j = (int) (SBMath.__Global.LBitCount(n) - 1); j >= 1; j--) {
					if (SBMath.__Global.LBitSet(n, j)) {
						ECPFpJAAdd(t, u, v, x1, y1, P, ref w1, ref w2, ref w3, Field);
					}
					else {
						SBMath.__Global.LCopy(ref w1, t);
						SBMath.__Global.LCopy(ref w2, u);
						SBMath.__Global.LCopy(ref w3, v);
					}

					if (AIs3) {
						ECPFpJDouble(w1, w2, w3, P, ref t, ref u, ref v, Field);
					}
					else {
						ECPFpJDouble(w1, w2, w3, P, A, ref t, ref u, ref v, Field);
					}
				}

				// The lowest bit is added without a following double, which keeps the result at n
				// times the point rather than 2n.
				if (SBMath.__Global.LBitSet(n, 0)) {
					ECPFpJAAdd(t, u, v, x1, y1, P, ref w1, ref w2, ref w3, Field);
					SBMath.__Global.LCopy(ref t, w1);
					SBMath.__Global.LCopy(ref u, w2);
					SBMath.__Global.LCopy(ref v, w3);
				}

				// A result at infinity, or one with Z = 0, is returned as xr.Length = 0 with yr
				// zero. This also avoids inverting zero in the conversion.
				if ((t.Length > 0) ? (FpIsZero(v, P)) : true) {
					xr.Length = 0;
					FpZero(ref yr, P);
				}
				else {
					ECPFpJ2A(t, u, v, P, ref xr, ref yr, Field);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w1);
				SBMath.__Global.LDestroy(ref w2);
				SBMath.__Global.LDestroy(ref w3);
			}
		}

		/// <summary>
		/// Affine version of ECPFpExpJA with the same add-then-double order. Every step does a
		/// field division, and infinity comes back as xr.Length = 0.
		/// </summary>
		public static void ECPFpExp(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt P, SBMath.TLInt A, SBMath.TLInt n, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt t, u, v;
			SBMath.TLInt w1;
			int j;

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w1);
			try {
				t.Length = 0;
				for (j = (int) (SBMath.__Global.LBitCount(n) - 1); j >= 1; j--) {
					if (SBMath.__Global.LBitSet(n, j)) {
						ECPFpAdd(t, u, x1, y1, P, A, ref v, ref w1, Field);
					}
					else {
						SBMath.__Global.LCopy(ref v, t);
						SBMath.__Global.LCopy(ref w1, u);
					}

					ECPFpDouble(v, w1, P, A, ref t, ref u, Field);
				}

				if (SBMath.__Global.LBitSet(n, 0)) {
					ECPFpAdd(t, u, x1, y1, P, A, ref v, ref w1, Field);
					SBMath.__Global.LCopy(ref t, v);
					SBMath.__Global.LCopy(ref u, w1);
				}

				// The result already is affine, so it is copied out unchanged, infinity included.
				SBMath.__Global.LCopy(ref xr, t);
				SBMath.__Global.LCopy(ref yr, u);
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w1);
			}
		}

		/// <summary>
		/// Converts Jacobian X:Y:Z to affine (X/Z^2, Y/Z^3). Z must be nonzero mod P.
		/// </summary>
		public static void ECPFpJ2A(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt Z, SBMath.TLInt P, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt z1, t;
			SBMath.TLInt f1, f2;

			SBMath.__Global.LCreate(out z1);
			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out f1);
			SBMath.__Global.LCreate(out f2);
			try {
				// One inversion gives z1 = Z^-1. From it, t = Z^-2 and Z^-3 are formed.
				FpInv(Z, P, ref z1, Field);
				FpSqr(z1, P, f1, f2, ref t, Field);
				FpMul(z1, t, P, f1, f2, ref xr, Field);
				// xr briefly holds Z^-3 so that yr = Y·Z^-3 can be formed. Only then is xr
				// overwritten with X·Z^-2.
				FpMul(Y, xr, P, f1, f2, ref yr, Field);
				FpMul(X, t, P, f1, f2, ref xr, Field);
			} finally {
				SBMath.__Global.LDestroy(ref z1);
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref f1);
				SBMath.__Global.LDestroy(ref f2);
			}
		}

		/// <summary>
		/// Tests y^2 ≡ x^3 + A·x + B (mod P) on reduced, field-width values.
		/// </summary>
		public static bool ECPFpPointOnCurve(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, int Field) {
			SBMath.TLInt u, d;
			SBMath.TLInt in1, in2;
			bool Result;

			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out in1);
			SBMath.__Global.LCreate(out in2);
			SBMath.__Global.LCreate(out d);
			try {
				FpSqr(X, P, in1, in2, ref u, Field);
				FpMul(u, X, P, in1, in2, ref d, Field);
				FpMul(X, A, P, in1, in2, ref u, Field);
				FpAdd(u, d, P, ref u);
				FpAdd(u, B, P, ref u);
				FpSqr(Y, P, in1, in2, ref d, Field);
				// The test is a word compare, so both sides must be reduced to the same width,
				// which FpMul and FpSqr ensure.
				Result = FpCmp(u, d, P) == 0;
			} finally {
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref in1);
				SBMath.__Global.LDestroy(ref in2);
				SBMath.__Global.LDestroy(ref d);
			}

			return Result;
		}

		/// <summary>
		/// Affine doubling on y^2 + xy = x^3 + a·x^2 + b, using λ = x + y/x, x3 = λ^2 + λ + a and
		/// y3 = x^2 + λ·x3 + x3. b is not used.
		/// </summary>
		public static void ECPF2mPDouble(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, ref SBMath.TLInt x3, ref SBMath.TLInt y3, int Field) {
			SBMath.TLInt t, u, v;

			// A point with x = 0 is its own negative on this curve, so doubling it, like doubling
			// infinity, gives infinity.
			if ((x1.Length > 0) ? (F2mPIsZero(x1, P)) : true) {
				x3.Length = 0;
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			try {
				// t becomes λ = x1 + y1/x1, and u = λ^2 then sets up x3.
				F2mPDiv(y1, x1, P, ref t);
				F2mPAdd(x1, t, P, ref t);
				F2mPSqr(t, P, ref u, Field);
				F2mPAdd(t, u, P, ref x3);
				F2mPAdd(x3, a, P, ref x3);
				F2mPSqr(x1, P, ref y3, Field);
				F2mPMul(t, x3, P, ref v, ref u, Field);
				F2mPAdd(y3, u, P, ref y3);
				F2mPAdd(y3, x3, P, ref y3);
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
			}
		}

		/// <summary>
		/// Affine addition on the binary curve with λ = (y1 + y2)/(x1 + x2). Either input at
		/// infinity returns the other one.
		/// </summary>
		public static void ECPF2mPAdd(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt x2, SBMath.TLInt y2, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, ref SBMath.TLInt x3, ref SBMath.TLInt y3, int Field) {
			SBMath.TLInt t, u, v, w;

			if (x2.Length == 0) {
				SBMath.__Global.LCopy(ref x3, x1);
				SBMath.__Global.LCopy(ref y3, y1);
				return;
			} //{ZERO}

			if (x1.Length == 0) {
				SBMath.__Global.LCopy(ref x3, x2);
				SBMath.__Global.LCopy(ref y3, y2);
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w);
			try {
				// Equal x values mean the points are either equal, in which case they are doubled,
				// or negatives of each other, in which case the sum is infinity.
				if (F2mPCmp(x1, x2, P) == 0) {
					if (F2mPCmp(y1, y2, P) == 0) {
						ECPF2mPDouble(x1, y1, a, b, P, ref x3, ref y3, Field);
					}
					else {
						x3.Length = 0;
					}
				}
				else {
					// x3 = λ^2 + λ + x1 + x2 + a, then y3 = λ(x1 + x3) + x3 + y1. Subtraction is
					// the same as addition here.
					F2mPAdd(x1, x2, P, ref t);
					F2mPAdd(y1, y2, P, ref u);
					F2mPDiv(u, t, P, ref v);
					F2mPSqr(v, P, ref x3, Field);
					F2mPAdd(x3, v, P, ref x3);
					F2mPAdd(x3, t, P, ref x3);
					F2mPAdd(x3, a, P, ref x3);
					F2mPAdd(x1, x3, P, ref t);
					F2mPMul(v, t, P, ref w, ref y3, Field);
					F2mPAdd(y3, x3, P, ref y3);
					F2mPAdd(y3, y1, P, ref y3);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w);
			}
		}

		// See comments to ECPFpJDouble
		public static void ECPF2mPLDDouble(SBMath.TLInt X1, SBMath.TLInt Y1, SBMath.TLInt Z1, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, ref SBMath.TLInt X3, ref SBMath.TLInt Y3, ref SBMath.TLInt Z3, int Field) {
			// Doubles a point X:Y:Z that stands for the affine point (X/Z, Y/Z^2), with no
			// division. It computes Z3 = X^2·Z^2 and X3 = X^4 + b·Z^4, then Y3 = b·Z^4·Z3 +
			// X3·(Y^2 + a·Z3 + b·Z^4).
			SBMath.TLInt t1, t2, t3, t4;

			if (X1.Length == 0) {
				X3.Length = 0;
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t1);
			SBMath.__Global.LCreate(out t2);
			SBMath.__Global.LCreate(out t3);
			SBMath.__Global.LCreate(out t4);
			try {
				// t2 = Z^2, t3 = X^2, Z3 = t2·t3. Then X3 = X^4, and t3 = b·Z^4 is added into X3.
				F2mPSqr(Z1, P, ref t2, Field);
				F2mPSqr(X1, P, ref t3, Field);
				F2mPMul(t2, t3, P, ref t4, ref Z3, Field);
				F2mPSqr(t3, P, ref X3, Field);
				F2mPSqr(t2, P, ref t1, Field);
				F2mPMul(b, t1, P, ref t4, ref t3, Field);
				F2mPAdd(X3, t3, P, ref X3);
				F2mPSqr(Y1, P, ref t2, Field);
				// a = 1 adds Z3 directly and a = 0 adds nothing, so the multiplication is needed
				// only for any other a.
				if (F2mPIsOne(a, P)) {
					F2mPAdd(t2, Z3, P, ref t2);
				}
				else {
					if (!F2mPIsZero(a, P)) {
						F2mPMul(a, Z3, P, ref t4, ref t1, Field);
						F2mPAdd(t2, t1, P, ref t2);
					}
				}

				// After this line t2 = Y^2 + a·Z3 + b·Z^4. Y3 then takes X3·t2 plus t3·Z3, where
				// t3 still holds b·Z^4.
				F2mPAdd(t2, t3, P, ref t2);
				F2mPMul(X3, t2, P, ref t4, ref Y3, Field);
				F2mPMul(t3, Z3, P, ref t4, ref t2, Field);
				F2mPAdd(Y3, t2, P, ref Y3);
			} finally {
				SBMath.__Global.LDestroy(ref t4);
				SBMath.__Global.LDestroy(ref t3);
				SBMath.__Global.LDestroy(ref t2);
				SBMath.__Global.LDestroy(ref t1);
			}
		}

		/// <summary>
		/// Mixed addition of an X:Y:Z point and an affine point (x2, y2) in the same coordinates as
		/// ECPF2mPLDDouble. It needs no inversion.
		/// </summary>
		public static void ECPF2mPLDAAdd(SBMath.TLInt X1, SBMath.TLInt Y1, SBMath.TLInt Z1, SBMath.TLInt x2, SBMath.TLInt y2, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, ref SBMath.TLInt X3, ref SBMath.TLInt Y3, ref SBMath.TLInt Z3, int Field) {
			SBMath.TLInt t1, t2, t3, t4, t5;

			if (x2.Length == 0) {
				SBMath.__Global.LCopy(ref X3, X1);
				SBMath.__Global.LCopy(ref Y3, Y1);
				SBMath.__Global.LCopy(ref Z3, Z1);
				return;
			} //{ZERO}

			if (X1.Length == 0) {
				SBMath.__Global.LCopy(ref X3, x2);
				SBMath.__Global.LCopy(ref Y3, y2);
				F2mPOne(ref Z3, P);
				return;
			} //{ZERO}

			SBMath.__Global.LCreate(out t1);
			SBMath.__Global.LCreate(out t2);
			SBMath.__Global.LCreate(out t3);
			SBMath.__Global.LCreate(out t4);
			SBMath.__Global.LCreate(out t5);
			try {
				// X3 first holds B = x2·Z1 + X1, t1 holds C = Z1·B, and Y3 holds A = Y1 + y2·Z1^2.
				// Both B and A are zero exactly when the points match.
				F2mPMul(x2, Z1, P, ref t5, ref t1, Field);
				F2mPSqr(Z1, P, ref t2, Field);
				F2mPAdd(t1, X1, P, ref X3);
				F2mPMul(Z1, X3, P, ref t5, ref t1, Field);
				F2mPMul(t2, y2, P, ref t5, ref t3, Field);
				F2mPAdd(Y1, t3, P, ref Y3);
				// B = 0 and A = 0 mean equal points, and the affine point is doubled with Z = 1. B
				// = 0 alone means the points are negatives of each other, and the sum is infinity.
				if (F2mPIsZero(X3, P)) {
					if (F2mPIsZero(Y3, P)) {
						F2mPOne(ref t1, P);
						ECPF2mPLDDouble(x2, y2, t1, a, b, P, ref X3, ref Y3, ref Z3, Field);
					}
					else {
						X3.Length = 0;
					}
				}
				else {
					// Z3 = C^2 and t3 = E = C·A. t1 becomes C + a·Z1^2, with the same shortcuts
					// for a = 1 and a = 0 as in doubling.
					F2mPSqr(t1, P, ref Z3, Field);
					F2mPMul(t1, Y3, P, ref t5, ref t3, Field);
					if (F2mPIsOne(a, P)) {
						F2mPAdd(t1, t2, P, ref t1);
					}
					else {
						if (!F2mPIsZero(a, P)) {
							F2mPMul(t2, a, P, ref t5, ref t4, Field);
							F2mPAdd(t1, t4, P, ref t1);
						}
					}

					F2mPSqr(X3, P, ref t2, Field);
					F2mPMul(t1, t2, P, ref t5, ref X3, Field);
					F2mPSqr(Y3, P, ref t2, Field);
					F2mPAdd(X3, t2, P, ref X3);
					F2mPAdd(X3, t3, P, ref X3);
					// t2 = x2·Z3 + X3, t1 = Z3^2 and t3 = E + Z3. Y3 is then t2·t3 + Z3^2·(x2 +
					// y2).
					F2mPMul(x2, Z3, P, ref t5, ref t2, Field);
					F2mPAdd(t2, X3, P, ref t2);
					F2mPSqr(Z3, P, ref t1, Field);
					F2mPAdd(t3, Z3, P, ref t3);
					F2mPMul(t2, t3, P, ref t5, ref Y3, Field);
					F2mPAdd(x2, y2, P, ref t2);
					F2mPMul(t1, t2, P, ref t5, ref t3, Field);
					F2mPAdd(Y3, t3, P, ref Y3);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t5);
				SBMath.__Global.LDestroy(ref t4);
				SBMath.__Global.LDestroy(ref t3);
				SBMath.__Global.LDestroy(ref t2);
				SBMath.__Global.LDestroy(ref t1);
			}
		}

		/// <summary>
		/// Scalar multiplication for binary curves in projective coordinates, with the same
		/// add-then-double bit order as ECPFpExpJA and a single inversion at the end.
		/// </summary>
		public static void ECPF2mPExpLDA(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, SBMath.TLInt n, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt t, u, v;
			SBMath.TLInt w1, w2, w3;
			int j;

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w1);
			SBMath.__Global.LCreate(out w2);
			SBMath.__Global.LCreate(out w3);
			try {
				t.Length = 0;
				for (j = (int) (SBMath.__Global.LBitCount(n) - 1); j >= 1; j--) {
					if (SBMath.__Global.LBitSet(n, j)) {
						ECPF2mPLDAAdd(t, u, v, x1, y1, a, b, P, ref w1, ref w2, ref w3, Field);
					}
					else {
						SBMath.__Global.LCopy(ref w1, t);
						SBMath.__Global.LCopy(ref w2, u);
						SBMath.__Global.LCopy(ref w3, v);
					}

					ECPF2mPLDDouble(w1, w2, w3, a, b, P, ref t, ref u, ref v, Field);
				}

				if (SBMath.__Global.LBitSet(n, 0)) {
					ECPF2mPLDAAdd(t, u, v, x1, y1, a, b, P, ref w1, ref w2, ref w3, Field);
					SBMath.__Global.LCopy(ref t, w1);
					SBMath.__Global.LCopy(ref u, w2);
					SBMath.__Global.LCopy(ref v, w3);
				}

				// FpIsZero here checks Z across P.Length words, exactly as F2mPIsZero does, so the
				// prime-field name gives the same result.
				if ((t.Length > 0) ? (FpIsZero(v, P)) : true) {
					xr.Length = 0;
					F2mPZero(ref yr, P);
				}
				else {
					ECPF2mPLD2A(t, u, v, P, ref xr, ref yr, Field);
				}
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w1);
				SBMath.__Global.LDestroy(ref w2);
				SBMath.__Global.LDestroy(ref w3);
			}
		}

		/// <summary>
		/// Affine binary-curve scalar multiplication with the same bit order. Each add or double
		/// costs one field division.
		/// </summary>
		public static void ECPF2mPExp(SBMath.TLInt x1, SBMath.TLInt y1, SBMath.TLInt a, SBMath.TLInt b, SBMath.TLInt P, SBMath.TLInt n, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt t, u, v;
			SBMath.TLInt w1;
			int j;

			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out w1);
			try {
				t.Length = 0;
				for (j = (int) (SBMath.__Global.LBitCount(n) - 1); j >= 1; j--) {
					if (SBMath.__Global.LBitSet(n, j)) {
						ECPF2mPAdd(t, u, x1, y1, a, b, P, ref v, ref w1, Field);
					}
					else {
						SBMath.__Global.LCopy(ref v, t);
						SBMath.__Global.LCopy(ref w1, u);
					}

					ECPF2mPDouble(v, w1, a, b, P, ref t, ref u, Field);
				}

				if (SBMath.__Global.LBitSet(n, 0)) {
					ECPF2mPAdd(t, u, x1, y1, a, b, P, ref v, ref w1, Field);
					SBMath.__Global.LCopy(ref t, v);
					SBMath.__Global.LCopy(ref u, w1);
				}

				SBMath.__Global.LCopy(ref xr, t);
				SBMath.__Global.LCopy(ref yr, u);
			} finally {
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref w1);
			}
		}

		/// <summary>
		/// Converts X:Y:Z to affine (X/Z, Y/Z^2) with one inversion. Z must be nonzero.
		/// </summary>
		public static void ECPF2mPLD2A(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt Z, SBMath.TLInt P, ref SBMath.TLInt xr, ref SBMath.TLInt yr, int Field) {
			SBMath.TLInt z1, t, f1;

			SBMath.__Global.LCreate(out z1);
			SBMath.__Global.LCreate(out t);
			SBMath.__Global.LCreate(out f1);
			try {
				F2mPInv(Z, P, ref z1);
				F2mPSqr(z1, P, ref t, Field);
				F2mPMul(X, z1, P, ref f1, ref xr, Field);
				F2mPMul(Y, t, P, ref f1, ref yr, Field);
			} finally {
				SBMath.__Global.LDestroy(ref z1);
				SBMath.__Global.LDestroy(ref t);
				SBMath.__Global.LDestroy(ref f1);
			}
		}

		/// <summary>
		/// Tests y^2 + x·y = x^3 + A·x^2 + B in GF(2^m).
		/// </summary>
		public static bool ECPF2mPPointOnCurve(SBMath.TLInt X, SBMath.TLInt Y, SBMath.TLInt A, SBMath.TLInt B, SBMath.TLInt P, int Field) {
			SBMath.TLInt u, v, d;
			SBMath.TLInt in1;
			bool Result;

			SBMath.__Global.LCreate(out u);
			SBMath.__Global.LCreate(out v);
			SBMath.__Global.LCreate(out d);
			SBMath.__Global.LCreate(out in1);
			try {
				// u = x^2, then d = A·x^2 and in1 = x^3, so u becomes x^3 + A·x^2 + B.
				F2mPSqr(X, P, ref u, Field);
				F2mPMul(u, A, P, ref v, ref d, Field);
				F2mPMul(u, X, P, ref v, ref in1, Field);
				F2mPAdd(d, in1, P, ref u);
				F2mPAdd(u, B, P, ref u);
				// in1 is reused: it becomes y^2 and then y^2 + x·y before the final compare.
				F2mPSqr(Y, P, ref in1, Field);
				F2mPMul(Y, X, P, ref v, ref d, Field);
				F2mPAdd(d, in1, P, ref in1);
				Result = F2mPCmp(u, in1, P) == 0;
			} finally {
				SBMath.__Global.LDestroy(ref u);
				SBMath.__Global.LDestroy(ref v);
				SBMath.__Global.LDestroy(ref d);
				SBMath.__Global.LDestroy(ref in1);
			}

			return Result;
		}

		// ---------------------------------------------------------------------------
		// Routines for some NIST Fields
		// ---------------------------------------------------------------------------
		internal static readonly uint[] F2M_SQR_TABLE = new uint[]{0, 1, 4, 5, 16, 17, 20, 21, 64, 65, 68, 69, 80, 81, 84, 85, 256, 257, 260, 261, 272, 273, 276, 277, 320, 321, 324, 325, 336, 337, 340, 341, 1024, 1025, 1028, 1029, 1040, 1041, 1044, 1045, 1088, 1089, 1092, 1093, 1104, 1105, 1108, 1109, 1280, 1281, 1284, 1285, 1296, 1297, 1300, 1301, 1344, 1345, 1348, 1349, 1360, 1361, 1364, 1365, 4096, 4097, 4100, 4101, 4112, 4113, 4116, 4117, 4160, 4161, 4164, 4165, 4176, 4177, 4180, 4181, 4352, 4353, 4356, 4357, 4368, 4369, 4372, 4373, 4416, 4417, 4420, 4421, 4432, 4433, 4436, 4437, 5120, 5121, 5124, 5125, 5136, 5137, 5140, 5141, 5184, 5185, 5188, 5189, 5200, 5201, 5204, 5205, 5376, 5377, 5380, 5381, 5392, 5393, 5396, 5397, 5440, 5441, 5444, 5445, 5456, 5457, 5460, 5461, 16384, 16385, 16388, 16389, 16400, 16401, 16404, 16405, 16448, 16449, 16452, 16453, 16464, 16465, 16468, 16469, 16640, 16641, 16644, 16645, 16656, 16657, 16660, 16661, 16704, 16705, 16708, 16709, 16720, 16721, 16724, 16725, 17408, 17409, 17412, 17413, 17424, 17425, 17428, 17429, 17472, 17473, 17476, 17477, 17488, 17489, 17492, 17493, 17664, 17665, 17668, 17669, 17680, 17681, 17684, 17685, 17728, 17729, 17732, 17733, 17744, 17745, 17748, 17749, 20480, 20481, 20484, 20485, 20496, 20497, 20500, 20501, 20544, 20545, 20548, 20549, 20560, 20561, 20564, 20565, 20736, 20737, 20740, 20741, 20752, 20753, 20756, 20757, 20800, 20801, 20804, 20805, 20816, 20817, 20820, 20821, 21504, 21505, 21508, 21509, 21520, 21521, 21524, 21525, 21568, 21569, 21572, 21573, 21584, 21585, 21588, 21589, 21760, 21761, 21764, 21765, 21776, 21777, 21780, 21781, 21824, 21825, 21828, 21829, 21840, 21841, 21844, 21845};

	
		/// <summary>
		/// Fast reduction of a product of up to 12 words. It folds the upper words back in with the
		/// rule 2^192 ≡ 2^64 + 1, so it is correct only for the modulus that obeys that rule. Tmp1
		/// and Tmp2 are caller scratch.
		/// </summary>
		internal static void NISTP192MOD(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt Tmp1, SBMath.TLInt Tmp2) {
			int i;

			// Product words above A.Length may hold stale data, so they are zeroed up to word 12.
			for (i = A.Length + 1; i <= 12; i++) {
				A.Digits[i - 1] = 0;
			}

			// The low six words start the sum, and each later term places an upper word pair at
			// the offsets the folding rule gives.
			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Length = 6;
			// Words 6–7 go into positions 0–1 and 2–3. Tmp2.Length = 4 keeps any stale upper words
			// of Tmp2 out of the sum.
			Tmp2.Digits[0] = A.Digits[6];
			Tmp2.Digits[1] = A.Digits[7];
			Tmp2.Digits[2] = A.Digits[6];
			Tmp2.Digits[3] = A.Digits[7];
			Tmp2.Length = 4;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Words 8–9 go into positions 2–3 and 4–5.
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = A.Digits[8];
			Tmp2.Digits[3] = A.Digits[9];
			Tmp2.Digits[4] = A.Digits[8];
			Tmp2.Digits[5] = A.Digits[9];
			Tmp2.Length = 6;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Words 10–11 go into positions 0–1, 2–3 and 4–5.
			Tmp2.Digits[0] = A.Digits[10];
			Tmp2.Digits[1] = A.Digits[11];
			Tmp2.Digits[2] = A.Digits[10];
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[10];
			Tmp2.Digits[5] = A.Digits[11];
			Tmp2.Length = 6;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);

			// Important!
			i = Tmp1.Length;
			// The sum of four 192-bit terms can carry into a seventh word or leave zero top words.
			// Trimming gives LGreater an exact length to compare with.
			while ((i > 0) && (Tmp1.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp1.Length = i;
			// The sum is less than 4·2^192, so only a few subtractions of P are needed.
			while (SBMath.__Global.LGreater(Tmp1, P)) {
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Same folding approach for 14-word inputs. It uses two added terms and two subtracted
		/// ones, matching a modulus with 2^224 ≡ 2^96 − 1.
		/// </summary>
		internal static void NISTP224MOD(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt Tmp1, SBMath.TLInt Tmp2) {
			int i;

			for (i = A.Length + 1; i <= 14; i++) {
				A.Digits[i - 1] = 0;
			}

			Tmp1.Length = 7;
			Tmp2.Length = 7;
			// Tmp1 starts as the low seven words. The first added term puts words 7–10 at
			// positions 3–6, and the second puts words 11–13 at positions 3–5.
			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[7];
			Tmp2.Digits[4] = A.Digits[8];
			Tmp2.Digits[5] = A.Digits[9];
			Tmp2.Digits[6] = A.Digits[10];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = 0;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// The first subtracted term is words 7–13 in place.
			Tmp2.Digits[0] = A.Digits[7];
			Tmp2.Digits[1] = A.Digits[8];
			Tmp2.Digits[2] = A.Digits[9];
			Tmp2.Digits[3] = A.Digits[10];
			Tmp2.Digits[4] = A.Digits[11];
			Tmp2.Digits[5] = A.Digits[12];
			Tmp2.Digits[6] = A.Digits[13];

			// Important!
			i = Tmp2.Length;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			// LSub works on unsigned values, so P is added first whenever the subtrahend is
			// larger. This keeps the running sum nonnegative without changing it mod P.
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[11];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = 0;

			// Important!
			i = 3;
			// The second subtracted term, words 11–13, sits in the low three positions, so the
			// trim can start at word 3.
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			// Important!
			i = Tmp1.Length;
			while ((i > 0) && (Tmp1.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp1.Length = i;
			// After the additions and guarded subtractions, a few subtractions of P finish the
			// reduction.
			while (SBMath.__Global.LGreater(Tmp1, P)) {
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Folding reduction for 16-word inputs. It adds s1 + 2·s2 + 2·s3 + s4 + s5 and then
		/// subtracts four more word-shuffled terms, each with the same guard that adds P before an
		/// unsigned subtraction.
		/// </summary>
		internal static void NISTP256MOD(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt Tmp1, SBMath.TLInt Tmp2) {
			int i;

			for (i = A.Length + 1; i <= 16; i++) {
				A.Digits[i - 1] = 0;
			}

			Tmp1.Length = 8;
			Tmp2.Length = 8;
			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];
			Tmp1.Digits[7] = A.Digits[7];
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[11];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];
			// Each doubled term is added twice in a row instead of being shifted.
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[3] = A.Digits[12];
			Tmp2.Digits[4] = A.Digits[13];
			Tmp2.Digits[5] = A.Digits[14];
			Tmp2.Digits[6] = A.Digits[15];
			Tmp2.Digits[7] = 0;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Positions 3–5 of Tmp2 must be cleared here, because the previous term left data in
			// them.
			Tmp2.Digits[0] = A.Digits[8];
			Tmp2.Digits[1] = A.Digits[9];
			Tmp2.Digits[2] = A.Digits[10];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[9];
			Tmp2.Digits[1] = A.Digits[10];
			Tmp2.Digits[2] = A.Digits[11];
			Tmp2.Digits[3] = A.Digits[13];
			Tmp2.Digits[4] = A.Digits[14];
			Tmp2.Digits[5] = A.Digits[15];
			Tmp2.Digits[6] = A.Digits[13];
			Tmp2.Digits[7] = A.Digits[8];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// From here on each term is subtracted. Every word of Tmp2 is set each time, so no
			// stale value carries over between these terms.
			Tmp2.Digits[0] = A.Digits[11];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[8];
			Tmp2.Digits[7] = A.Digits[10];

			// Important!
			i = 8;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			// If the subtrahend exceeds the running sum, adding P once keeps LSub from going
			// negative.
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[12];
			Tmp2.Digits[1] = A.Digits[13];
			Tmp2.Digits[2] = A.Digits[14];
			Tmp2.Digits[3] = A.Digits[15];
			Tmp2.Digits[4] = 0;
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = A.Digits[9];
			Tmp2.Digits[7] = A.Digits[11];

			// Important!
			i = 8;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[13];
			Tmp2.Digits[1] = A.Digits[14];
			Tmp2.Digits[2] = A.Digits[15];
			Tmp2.Digits[3] = A.Digits[8];
			Tmp2.Digits[4] = A.Digits[9];
			Tmp2.Digits[5] = A.Digits[10];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = A.Digits[12];

			// Important!
			i = 8;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[14];
			Tmp2.Digits[1] = A.Digits[15];
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[9];
			Tmp2.Digits[4] = A.Digits[10];
			Tmp2.Digits[5] = A.Digits[11];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = A.Digits[13];

			// Important!
			i = 8;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			// Important!
			i = Tmp1.Length;
			while ((i > 0) && (Tmp1.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp1.Length = i;
			// The terms add to only a few multiples of P, so this loop runs a bounded number of
			// times.
			while (SBMath.__Global.LGreater(Tmp1, P)) {
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		/// <summary>
		/// Folding reduction for 24-word inputs. It adds a doubled term and five single terms, then
		/// subtracts three terms, matching a modulus with 2^384 ≡ 2^128 + 2^96 − 2^32 + 1.
		/// </summary>
		internal static void NISTP384MOD(ref SBMath.TLInt A, SBMath.TLInt P, SBMath.TLInt Tmp1, SBMath.TLInt Tmp2) {
			int i;

			for (i = A.Length + 1; i <= 24; i++) {
				A.Digits[i - 1] = 0;
			}

			Tmp1.Length = 12;
			Tmp2.Length = 12;
			Tmp1.Digits[0] = A.Digits[0];
			Tmp1.Digits[1] = A.Digits[1];
			Tmp1.Digits[2] = A.Digits[2];
			Tmp1.Digits[3] = A.Digits[3];
			Tmp1.Digits[4] = A.Digits[4];
			Tmp1.Digits[5] = A.Digits[5];
			Tmp1.Digits[6] = A.Digits[6];
			Tmp1.Digits[7] = A.Digits[7];
			Tmp1.Digits[8] = A.Digits[8];
			Tmp1.Digits[9] = A.Digits[9];
			Tmp1.Digits[10] = A.Digits[10];
			Tmp1.Digits[11] = A.Digits[11];
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = A.Digits[21];
			Tmp2.Digits[5] = A.Digits[22];
			Tmp2.Digits[6] = A.Digits[23];
			Tmp2.Digits[7] = 0;
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;
			// The term with words 21–23 at positions 4–6 counts twice, so it is added twice.
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Words 12–23 in place make the next term. The one after it is the same words rotated
			// so that 21–23 lead.
			Tmp2.Digits[0] = A.Digits[12];
			Tmp2.Digits[1] = A.Digits[13];
			Tmp2.Digits[2] = A.Digits[14];
			Tmp2.Digits[3] = A.Digits[15];
			Tmp2.Digits[4] = A.Digits[16];
			Tmp2.Digits[5] = A.Digits[17];
			Tmp2.Digits[6] = A.Digits[18];
			Tmp2.Digits[7] = A.Digits[19];
			Tmp2.Digits[8] = A.Digits[20];
			Tmp2.Digits[9] = A.Digits[21];
			Tmp2.Digits[10] = A.Digits[22];
			Tmp2.Digits[11] = A.Digits[23];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[21];
			Tmp2.Digits[1] = A.Digits[22];
			Tmp2.Digits[2] = A.Digits[23];
			Tmp2.Digits[3] = A.Digits[12];
			Tmp2.Digits[4] = A.Digits[13];
			Tmp2.Digits[5] = A.Digits[14];
			Tmp2.Digits[6] = A.Digits[15];
			Tmp2.Digits[7] = A.Digits[16];
			Tmp2.Digits[8] = A.Digits[17];
			Tmp2.Digits[9] = A.Digits[18];
			Tmp2.Digits[10] = A.Digits[19];
			Tmp2.Digits[11] = A.Digits[20];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = A.Digits[23];
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[20];
			Tmp2.Digits[4] = A.Digits[12];
			Tmp2.Digits[5] = A.Digits[13];
			Tmp2.Digits[6] = A.Digits[14];
			Tmp2.Digits[7] = A.Digits[15];
			Tmp2.Digits[8] = A.Digits[16];
			Tmp2.Digits[9] = A.Digits[17];
			Tmp2.Digits[10] = A.Digits[18];
			Tmp2.Digits[11] = A.Digits[19];
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Only some positions are rewritten for this term. Positions 0 and 2 are still zero
			// from the previous term, so the order of these blocks matters.
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[3] = 0;
			Tmp2.Digits[4] = A.Digits[20];
			Tmp2.Digits[5] = A.Digits[21];
			Tmp2.Digits[6] = A.Digits[22];
			Tmp2.Digits[7] = A.Digits[23];
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			// Positions 1, 2 and 8–11 keep the zeros set just above, so this term is words 20–23
			// at positions 0 and 3–5.
			Tmp2.Digits[0] = A.Digits[20];
			Tmp2.Digits[3] = A.Digits[21];
			Tmp2.Digits[4] = A.Digits[22];
			Tmp2.Digits[5] = A.Digits[23];
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = 0;
			SBMath.__Global.LAdd(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = A.Digits[23];
			Tmp2.Digits[1] = A.Digits[12];
			Tmp2.Digits[2] = A.Digits[13];
			Tmp2.Digits[3] = A.Digits[14];
			Tmp2.Digits[4] = A.Digits[15];
			Tmp2.Digits[5] = A.Digits[16];
			Tmp2.Digits[6] = A.Digits[17];
			Tmp2.Digits[7] = A.Digits[18];
			Tmp2.Digits[8] = A.Digits[19];
			Tmp2.Digits[9] = A.Digits[20];
			Tmp2.Digits[10] = A.Digits[21];
			Tmp2.Digits[11] = A.Digits[22];

			// Important!
			i = 12;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			// Subtraction starts here, each step behind the same guard that adds P first.
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			Tmp2.Digits[0] = 0;
			Tmp2.Digits[1] = A.Digits[20];
			Tmp2.Digits[2] = A.Digits[21];
			Tmp2.Digits[3] = A.Digits[22];
			Tmp2.Digits[4] = A.Digits[23];
			Tmp2.Digits[5] = 0;
			Tmp2.Digits[6] = 0;
			Tmp2.Digits[7] = 0;
			Tmp2.Digits[8] = 0;
			Tmp2.Digits[9] = 0;
			Tmp2.Digits[10] = 0;
			Tmp2.Digits[11] = 0;

			// Important!
			i = 12;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);
			// Only positions 1–3 change. Position 0 stays zero and position 4 still holds word 23,
			// so this term is word 23 at positions 3 and 4.
			Tmp2.Digits[1] = 0;
			Tmp2.Digits[2] = 0;
			Tmp2.Digits[3] = A.Digits[23];

			// Important!
			i = 12;
			while ((i > 0) && (Tmp2.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp2.Length = i;
			if (SBMath.__Global.LGreater(Tmp2, Tmp1)) {
				SBMath.__Global.LAdd(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LSub(Tmp1, Tmp2, ref Tmp1);

			// Important!
			i = Tmp1.Length;
			while ((i > 0) && (Tmp1.Digits[i - 1] == 0)) {
				i--;
			}

			Tmp1.Length = i;
			while (SBMath.__Global.LGreater(Tmp1, P)) {
				SBMath.__Global.LSub(Tmp1, P, ref Tmp1);
			}

			SBMath.__Global.LCopy(ref A, Tmp1);
		}

		// ---------------------------------------------------------------------------
		// Internal Slow Routines
		// ---------------------------------------------------------------------------
		internal static void FpExp(SBMath.TLInt A, SBMath.TLInt E, SBMath.TLInt P, ref SBMath.TLInt C) {
			// Modular power A^E mod P, padded to field width.
			int i;

			// The three trailing arguments are passed through to LMModPower unchanged.
			SBMath.__Global.LMModPower(A, E, P, ref C, null, null, false);

			// Pads the result so that FpCmp and FpIsZero, which read P.Length words, can use it.
			for (i = C.Length + 1; i <= P.Length; i++) {
				C.Digits[i - 1] = 0;
			}

			C.Length = P.Length;
		}

		// Same as FpLucasSequence but inefficient
		internal static void FpSlowLucasSequence(SBMath.TLInt K, SBMath.TLInt SP, SBMath.TLInt SQ, SBMath.TLInt P, ref SBMath.TLInt U, ref SBMath.TLInt V, int Field) {
			// Computes the Lucas pair by stepping the recurrence U_n = SP·U_{n−1} − SQ·U_{n−2},
			// and V_n the same way, from index 1 up to K. Only K's lowest word sets the count.
			int i;
			SBMath.TLInt Un, Unm1, Unm2;
			SBMath.TLInt Vn, Vnm1, Vnm2;
			SBMath.TLInt F1, F2, F3;

			SBMath.__Global.LCreate(out Unm2);
			SBMath.__Global.LCreate(out Unm1);
			SBMath.__Global.LCreate(out Un);
			SBMath.__Global.LCreate(out Vnm2);
			SBMath.__Global.LCreate(out Vnm1);
			SBMath.__Global.LCreate(out Vn);
			SBMath.__Global.LCreate(out F1);
			SBMath.__Global.LCreate(out F2);
			SBMath.__Global.LCreate(out F3);
			// These are the seeds U_0 = 0, U_1 = 1, V_0 = 2 and V_1 = SP. For K = 3 the loop gives
			// U_2 = SP, then U_3 = SP^2 − SQ.
			FpZero(ref Unm2, P); // Unm2 = 0
			FpOne(ref Unm1, P); // Unm1 = 1
			FpOne(ref Vnm2, P);
			FpAdd(Vnm2, Vnm2, P, ref Vnm2); // Vnm2 = 2
			SBMath.__Global.LCopy(ref Vnm1, SP);
			try {
				// When K.Digits[0] is less than 2 the loop does not run, and U and V get the
				// index-1 values, 1 and SP.
				for (i = 2; i <= (int) K.Digits[0]; i++) {
					FpMul(SP, Unm1, P, F2, F3, ref Un, Field);
					FpMul(SQ, Unm2, P, F2, F3, ref F1, Field);
					FpSub(Un, F1, P, ref Un);
					FpMul(SP, Vnm1, P, F2, F3, ref Vn, Field);
					FpMul(SQ, Vnm2, P, F2, F3, ref F1, Field);
					FpSub(Vn, F1, P, ref Vn);
					SBMath.__Global.LCopy(ref Unm2, Unm1);
					SBMath.__Global.LCopy(ref Unm1, Un);
					SBMath.__Global.LCopy(ref Vnm2, Vnm1);
					SBMath.__Global.LCopy(ref Vnm1, Vn);
				}

				SBMath.__Global.LCopy(ref U, Unm1);
				SBMath.__Global.LCopy(ref V, Vnm1);
			} finally {
				SBMath.__Global.LDestroy(ref Unm2);
				SBMath.__Global.LDestroy(ref Unm1);
				SBMath.__Global.LDestroy(ref Un);
				SBMath.__Global.LDestroy(ref Vnm2);
				SBMath.__Global.LDestroy(ref Vnm1);
				SBMath.__Global.LDestroy(ref Vn);
				SBMath.__Global.LDestroy(ref F1);
				SBMath.__Global.LDestroy(ref F2);
				SBMath.__Global.LDestroy(ref F3);
			}
		}

		// Calculates The Un and Vn Portions Of Lucas Sequence Modulo P
		//    where P is odd, K = (P + 1) / 2, SP and SQ are numbers `S' and
		//    `T' For Lucas Sequence as described in Crandall/Pomerance.
		//    Function returns boolean result - which is really an error code
		//    (True if success).
		internal static bool FpLucasSequence(SBMath.TLInt K, SBMath.TLInt SP, SBMath.TLInt SQ, SBMath.TLInt P, ref SBMath.TLInt U, ref SBMath.TLInt V, int Field) {
			// Computes U_K and V_K in O(log K) steps, working on the bits of K from the top. It
			// doubles the index with U_2n = U·V and V_2n = (V^2 + D·U^2)/2, and steps the index by
			// one with U' = (SP·U + V)/2 and V' = (D·U + SP·V)/2, where D = SP^2 − 4·SQ.
			int i;
			SBMath.TLInt Dg, U2, V2;
			SBMath.TLInt F3, F4;
			bool Result = false;

			SBMath.__Global.LCreate(out Dg);
			SBMath.__Global.LCreate(out U2);
			SBMath.__Global.LCreate(out F3);
			SBMath.__Global.LCreate(out F4);
			SBMath.__Global.LCreate(out V2);
			try {
				FpOne(ref U, P);
				SBMath.__Global.LCopy(ref V, SP);
				// Dg = SP^2 − 4·SQ, the discriminant used by the halving formulas.
				FpSqr(SP, P, F3, F4, ref Dg, Field);
				FpAdd(SQ, SQ, P, ref F3);
				FpAdd(F3, F3, P, ref F3);
				FpSub(Dg, F3, P, ref Dg);

				// Dg = 0?
				if (FpIsZero(Dg, P)) {
					// A zero discriminant returns false with U = 1 and V = SP already written.
					// FpSqrt treats this as a reason to try another SP.
					return Result;
				} //{ZERO}

				// The top bit is covered by the starting index 1. For K = 2, one doubling gives U
				// = SP and V = SP^2 − 2·SQ, which matches the slow recurrence.
				for (i = (int) (SBMath.__Global.LBitCount(K) - 2); i >= 0; i--) {
					FpSqr(U, P, F3, F4, ref U2, Field);
					FpMul(U2, Dg, P, F3, F4, ref V2, Field);
					FpSqr(V, P, F3, F4, ref U2, Field);
					// F3 holds a sum here and is halved on the next line. The FpMul after that
					// uses F3 as scratch, so the halving must come first.
					FpAdd(U2, V2, P, ref F3);
					FpDiv2(F3, P, ref U2);

					// U2 = (V^2 + Dg * U^2) / 2
					FpMul(U, V, P, F3, F4, ref V2, Field);

					// V2 = (U * V) mod P
					SBMath.__Global.LCopy(ref U, V2);
					SBMath.__Global.LCopy(ref V, U2);

					// Is bit K set?
					if (SBMath.__Global.LBitSet(K, i)) {
						// Each set bit moves the index from 2n to 2n + 1. The new V is built in V2
						// and the new U in U2, so both formulas read the old U and V.
						FpMul(Dg, U, P, F3, F4, ref U2, Field);
						FpMul(SP, V, P, F3, F4, ref V2, Field);
						FpAdd(V2, U2, P, ref F3);
						FpDiv2(F3, P, ref V2);
						FpMul(SP, U, P, F3, F4, ref U2, Field);
						FpAdd(U2, V, P, ref F3);
						FpDiv2(F3, P, ref U2);
						SBMath.__Global.LCopy(ref U, U2);
						SBMath.__Global.LCopy(ref V, V2);
					}
				}

				Result = true;
			} finally {
				SBMath.__Global.LDestroy(ref Dg);
				SBMath.__Global.LDestroy(ref U2);
				SBMath.__Global.LDestroy(ref F3);
				SBMath.__Global.LDestroy(ref F4);
				SBMath.__Global.LDestroy(ref V2);
			}

			return Result;
		}

		/// <summary>
		/// Square root mod an odd prime P, chosen by P mod 4 or 8. Each branch checks its candidate
		/// by squaring it, so C is written only when a root is found. When P is even, none of the
		/// branches runs and false is returned.
		/// </summary>
		internal static bool FpSqrt(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			SBMath.TLInt E, T, U1, U2, TmpSP, D, D1, F1, F2, F3, F4;
			bool Result;

			Result = false;

			// P = 3 mod 4
			if ((P.Digits[0] & 3) == 3) {
				// P ≡ 3 (mod 4): the root candidate is A^((P+1)/4). For P = 7 and A = 2, the
				// exponent is 2, giving 4, and 4^2 = 16 ≡ 2.
				SBMath.__Global.LCreate(out T);
				SBMath.__Global.LCreate(out F2);
				SBMath.__Global.LCreate(out F3);
				SBMath.__Global.LCreate(out F4);
				SBMath.__Global.LCreate(out E);
				try {
					// (P >> 2) + 1 equals (P + 1)/4 for P ≡ 3 (mod 4).
					SBMath.__Global.LCopy(ref E, P);
					SBMath.__Global.LShrEx(ref E, 2);
					SBMath.__Global.LInc(ref E);
					FpExp(A, E, P, ref T);

					// Verify solution:
					FpSqr(T, P, F2, F3, ref F4, Field);
					// A non-residue yields a T whose square is not A, and that is reported as
					// false.
					Result = FpCmp(A, F4, P) == 0;
					if (Result) {
						SBMath.__Global.LCopy(ref C, T);
					}
				} finally {
					SBMath.__Global.LDestroy(ref E);
					SBMath.__Global.LDestroy(ref F4);
					SBMath.__Global.LDestroy(ref F3);
					SBMath.__Global.LDestroy(ref F2);
					SBMath.__Global.LDestroy(ref T);
				}
			}
			else if ((P.Digits[0] & 7) == 5) {
				// P ≡ 5 (mod 8): with γ = (2A)^((P−5)/8) and i = 2A·γ^2, the root is A·γ·(i − 1).
				// For P = 13 and A = 10, γ = 7 and i = 5, so the root is 7, and 7^2 = 49 ≡ 10.
				SBMath.__Global.LCreate(out D);
				SBMath.__Global.LCreate(out F2);
				SBMath.__Global.LCreate(out F3);
				SBMath.__Global.LCreate(out U1);
				SBMath.__Global.LCreate(out E);
				SBMath.__Global.LCreate(out TmpSP);
				SBMath.__Global.LCreate(out F4);
				try {
					// P >> 3 equals (P − 5)/8 for P ≡ 5 (mod 8). E is reused as a temporary after
					// the exponentiation.
					SBMath.__Global.LCopy(ref E, P);
					SBMath.__Global.LShrEx(ref E, 3);
					FpAdd(A, A, P, ref TmpSP);
					FpExp(TmpSP, E, P, ref U1);
					FpSqr(U1, P, F2, F3, ref E, Field);
					FpMul(TmpSP, E, P, F2, F3, ref F4, Field);
					FpOne(ref F2, P);
					FpSub(F4, F2, P, ref F4);
					FpMul(F4, U1, P, F2, F3, ref E, Field);
					FpMul(E, A, P, F2, F3, ref U1, Field);
					FpSqr(U1, P, F2, F3, ref E, Field);

					// Verify solution:
					Result = FpCmp(E, A, P) == 0;
					if (Result) {
						SBMath.__Global.LCopy(ref C, U1);
					}
				} finally {
					SBMath.__Global.LDestroy(ref F4);
					SBMath.__Global.LDestroy(ref TmpSP);
					SBMath.__Global.LDestroy(ref E);
					SBMath.__Global.LDestroy(ref U1);
					SBMath.__Global.LDestroy(ref F3);
					SBMath.__Global.LDestroy(ref F2);
					SBMath.__Global.LDestroy(ref D);
				}
			}
			else {
				// if P = 1 mod 4
				if ((P.Digits[0] & 3) == 1) {
					// Any P ≡ 1 (mod 4) that reaches here is 1 mod 8. The root is found with the
					// Lucas sequence, trying random SP values with SQ = A and K = (P + 1)/2.
					SBMath.__Global.LCreate(out TmpSP);
					SBMath.__Global.LCreate(out U2);
					SBMath.__Global.LCreate(out F1);
					SBMath.__Global.LCreate(out F2);
					SBMath.__Global.LCreate(out F3);
					SBMath.__Global.LCreate(out E);
					SBMath.__Global.LCreate(out U1);
					SBMath.__Global.LCreate(out D1);
					SBMath.__Global.LCreate(out D);
					SBMath.__Global.LCreate(out T);
					try {
						do {
							// Draws P.Length random words and reduces them to get the trial SP.
							SBMath.__Global.LGenerate(ref TmpSP, P.Length);
							FpReduce(ref TmpSP, P, F2, F3, Field);
							SBMath.__Global.LCopy(ref U2, A);
							// T = (P >> 1) + 1, which is (P + 1)/2 for odd P.
							SBMath.__Global.LCopy(ref T, P);
							SBMath.__Global.LShr(ref T);
							SBMath.__Global.LInc(ref T);
							// A zero discriminant gives no usable sequence, so a new SP is drawn.
							if (!FpLucasSequence(T, TmpSP, U2, P, ref U1, ref D1, Field)) {
								continue;
							}

							// Verify solution:
							FpSqr(D1, P, F2, F3, ref F1, Field);
							// If V^2 ≡ 4·A, then V/2 is a square root of A, and it is returned at
							// once.
							FpAdd(U2, U2, P, ref E);
							FpAdd(E, E, P, ref E);
							if (FpCmp(F1, E, P) == 0) {
								Result = true;
								FpDiv2(D1, P, ref C);
								return Result;
							} //OK

							// U = 1 or U = −1 means this SP gave no answer, and the loop retries.
							// Any other U makes the method return false, meaning A has no square
							// root.
							if (FpIsOne(U1, P)) {
								continue;
							}

							FpOne(ref F2, P);
							FpAdd(U1, F2, P, ref E);

							// U + 1 = 0?
							if (!FpIsZero(E, P)) {
								Result = false;
								return Result;
							}
						} while (true);
					} finally {
						SBMath.__Global.LDestroy(ref T);
						SBMath.__Global.LDestroy(ref D);
						SBMath.__Global.LDestroy(ref D1);
						SBMath.__Global.LDestroy(ref U1);
						SBMath.__Global.LDestroy(ref E);
						SBMath.__Global.LDestroy(ref F3);
						SBMath.__Global.LDestroy(ref F2);
						SBMath.__Global.LDestroy(ref F1);
						SBMath.__Global.LDestroy(ref U2);
						SBMath.__Global.LDestroy(ref TmpSP);
					}
				}
			}

			return Result;
		}

		// ---------------------------------------------------------------------------
		// Binary Field Specific Routines
		// ---------------------------------------------------------------------------
		internal static void F2mPReduceCustom(ref SBMath.TLInt A, SBMath.TLInt P) {
			// Reduces a polynomial A modulo P by long division over GF(2). Each time a bit at or
			// above P's degree is set, a shifted copy of P is XORed in. The routine works in place
			// and sets A's length to P's width.
			int i, j, k, m;
			SBMath.TLInt T;

			SBMath.__Global.LCreate(out T);
			// m is P's bit length, which is its degree plus one. k is how many bit positions A
			// extends beyond that.
			m = (int) SBMath.__Global.LBitCount(P);
			k = (int) (SBMath.__Global.LBitCount(A) - m);
			if (k < 0) {
				A.Length = P.Length;
				return;
			}

			// T starts as P shifted left by k so that its top bit lines up with A's top bit. It
			// moves right one bit per step.
			SBMath.__Global.LShlNum(P, T, k);
			for (i = k; i >= 1; i--) {
				if (SBMath.__Global.LBitSet(A, i + m - 1)) {
					for (j = 1; j <= T.Length; j++) {
						A.Digits[j - 1] = A.Digits[j - 1] ^ T.Digits[j - 1];
					}
				}

				SBMath.__Global.LShrEx(ref T, 1);
			}

			// The last step uses T at P's own alignment to clear bit m − 1. For P = 1011 and A =
			// 10000, the first step gives 00110, and bit 3 is clear, so the result is x^2 + x.
			if (SBMath.__Global.LBitSet(A, m - 1)) {
				for (j = 1; j <= T.Length; j++) {
					A.Digits[j - 1] = A.Digits[j - 1] ^ T.Digits[j - 1];
				}
			}

			// Every bit from position m − 1 up has now been cleared, so the remainder fits in P's
			// width.
			A.Length = P.Length;
			SBMath.__Global.LDestroy(ref T);
		}

		// Computes the half-trace of A
		internal static void F2mPHalfTrace(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			// Half-trace by Horner's rule. Starting from C = A, each pass applies C = C^4 + A,
			// which adds the next term A^(4^i). The result is meaningful for odd degree.
			int i, m;
			SBMath.TLInt T;

			m = (int) SBMath.__Global.LBitCount(P);
			SBMath.__Global.LCreate(out T);
			SBMath.__Global.LCopy(ref C, A);

			// m here is the degree plus one, so (m − 1) >> 1 is half the degree. For degree 3 this
			// is one pass, giving A^4 + A.
			for (i = 1; i <= (m - 1) >> 1; i++) {
				F2mPSqr(C, P, ref T, Field);
				F2mPSqr(T, P, ref C, Field);
				F2mPAdd(C, A, P, ref C);
			}

			SBMath.__Global.LDestroy(ref T);
		}

		/// <summary>
		/// Left-to-right square-and-multiply. C starts at A for the top bit of E, then each lower
		/// bit squares C and, if the bit is set, multiplies by A.
		/// </summary>
		internal static void F2mPExp(SBMath.TLInt A, SBMath.TLInt E, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			int i;
			SBMath.TLInt V, T;

			SBMath.__Global.LCreate(out V);
			SBMath.__Global.LCreate(out T);
			try {
				SBMath.__Global.LCopy(ref C, A);

				// An exponent of 2^(m−1), as used by decompression, has only its top bit set, so
				// this does m − 1 squarings and no multiplications.
				for (i = (int) (SBMath.__Global.LBitCount(E) - 2); i >= 0; i--) {
					F2mPSqr(C, P, ref V, Field);
					if (SBMath.__Global.LBitSet(E, i)) {
						F2mPMul(V, A, P, ref T, ref C, Field);
					}
					else {
						SBMath.__Global.LCopy(ref C, V);
					}
				}
			} finally {
				SBMath.__Global.LDestroy(ref T);
				SBMath.__Global.LDestroy(ref V);
			}
		}

		// Solve The Quadratic Equation In GF(2^m):
		//       Beta^2 + Beta = A
		// Result is True and Beta is placed to C if such value exists. If value
		// Returned is False, Beta Is undefined.
		internal static bool F2mPSolveQE(SBMath.TLInt A, SBMath.TLInt P, ref SBMath.TLInt C, int Field) {
			// Solves β^2 + β = A in GF(2^m). Odd degree uses the half-trace directly, and even
			// degree uses a randomized search.
			int mm, i;
			SBMath.TLInt v, T, beta, TMP, B0, S;
			bool Result = false;

			// mm is the field degree, and its parity selects the method.
			mm = (int) (SBMath.__Global.LBitCount(P) - 1);
			if ((mm & 1) == 1) {
				SBMath.__Global.LCreate(out beta);
				SBMath.__Global.LCreate(out TMP);
				try {
					// For odd degree the half-trace is a solution whenever one exists. The check
					// that β^2 + β equals A catches the case where none does.
					F2mPHalfTrace(A, P, ref beta, Field);
					F2mPSqr(beta, P, ref TMP, Field);
					F2mPAdd(TMP, beta, P, ref TMP);
					if (F2mPCmp(A, TMP, P) == 0) {
						SBMath.__Global.LCopy(ref C, beta);
						Result = true;
					}
				} finally {
					SBMath.__Global.LDestroy(ref TMP);
					SBMath.__Global.LDestroy(ref beta);
				}
			}
			else {
				SBMath.__Global.LCreate(out v);
				SBMath.__Global.LCreate(out T);
				SBMath.__Global.LCreate(out TMP);
				SBMath.__Global.LCreate(out B0);
				SBMath.__Global.LCreate(out beta);
				SBMath.__Global.LCreate(out S);
				try {
					// Repeat Until Beta Is Valid
					while (true) {
						// Generate Random [v]
						SBMath.__Global.LGenerate(ref v, P.Length);
						F2mPReduce(ref v, P, Field);
						F2mPZero(ref beta, P);
						SBMath.__Global.LCopy(ref S, A);

						// In each pass, β becomes β^2 + v·S^2 and S becomes S^2 + A. After mm − 1
						// passes, S holds A's trace.
						for (i = 1; i <= mm - 1; i++) {
							F2mPSqr(S, P, ref TMP, Field);
							F2mPMul(v, TMP, P, ref T, ref B0, Field);
							F2mPSqr(beta, P, ref T, Field);
							F2mPAdd(B0, T, P, ref beta);
							F2mPAdd(TMP, A, P, ref S);
						}

						// Trace(S) = 0?
						if (!F2mPIsZero(S, P)) {
							// A nonzero trace means the equation has no solution, so the method
							// returns false at once without retrying.
							return Result;
						}

						// The code accepts β when β^2 + β is nonzero. When it is zero, the loop
						// draws another v.
						F2mPSqr(beta, P, ref T, Field);
						F2mPAdd(T, beta, P, ref T);
						if (!F2mPIsZero(T, P)) {
							SBMath.__Global.LCopy(ref C, beta);
							Result = true;
							break;
						}
					}
				} finally {
					SBMath.__Global.LDestroy(ref S);
					SBMath.__Global.LDestroy(ref beta);
					SBMath.__Global.LDestroy(ref B0);
					SBMath.__Global.LDestroy(ref TMP);
					SBMath.__Global.LDestroy(ref T);
					SBMath.__Global.LDestroy(ref v);
				}
			}

			return Result;
		}

	}
}
