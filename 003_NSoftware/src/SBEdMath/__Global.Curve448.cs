/*
 * Field and group arithmetic for the 448-bit curve, built from FE448_* field operations.
 * CryptoScalarMultGeneric448 runs a Montgomery ladder over 56-byte inputs. The GE448_* routines
 * convert points between affine, extensible, twisted extensible, Niels and projective Niels forms,
 * add and double them, and check them. Extensible forms keep X·Y = Z·T·U, with T and U held as
 * separate factors; the validate routines check this relation together with the curve equation.
 * Conversions that would need a division or a square root use a single inverse square root
 * (FE448_Isr) instead. The SC448_* helpers do multiword add, subtract and multiply-accumulate on
 * 32-bit words, and the ladder and the table lookup choose values with conditional swaps and masks
 * rather than branches.
 */
using SBUtils;

using SBConstants;

using SBBaseClasses;

namespace SBEdMath
{
    public partial class __Global
    {

        /// <summary>
        /// Sets Q to the clamped scalar N times the point whose u-coordinate is P, using a 448-step
        /// Montgomery ladder. All three arrays must hold exactly 56 bytes, and a null array counts
        /// as length 0 and throws. Clamping works on the copy eN, so the caller's N is not changed.
        /// Q is written before the all-zero check, so when that error is thrown Q already holds
        /// zeros.
        /// </summary>
        internal static void CryptoScalarMultGeneric448(byte[] N, byte[] P, byte[] Q)
        {
            int t;
            uint swap;
            uint bit;
            byte[] eN = new byte[56];
            TSBFieldElement448 x1 = new TSBFieldElement448();
            TSBFieldElement448 x2 = new TSBFieldElement448();
            TSBFieldElement448 x3 = new TSBFieldElement448();
            TSBFieldElement448 z2 = new TSBFieldElement448();
            TSBFieldElement448 z3 = new TSBFieldElement448();
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            byte nz;
            int i;
            if ((N == null ? 0 : N.Length) != 56 || (P == null ? 0 : P.Length) != 56 || (Q == null ? 0 : Q.Length) != 56)
            {
                throw new ESecureBlackboxError(SEDIncorrectParamLength);
            }
            for (i = 0; i <= 55; i++)
            {
                eN[i] = N[i];
            }
            // Clearing the two low bits makes the scalar a multiple of 4, and setting bit 447
            // makes the first bit the ladder reads always 1. Example: N[0] = 0x07 becomes 0x04 and
            // N[55] = 0x01 becomes 0x81 in eN.
            eN[0] &= 252;
            eN[55] |= 128;
            // (x2:z2) starts as the identity (1:0) and (x3:z3) as the input (u:1). Each step keeps
            // the two points apart by the input point, which is why x1 feeds the differential
            // addition.
            FE448_FromBytes(ref x1, P);
            FE448_One(ref x2);
            FE448_Zero(ref z2);
            FE448_Copy(ref x3, x1);
            FE448_One(ref z3);
            swap = 0;
            for (t = 447; t >= 0; t--)
            {
                // Bits are read least significant byte first. t = 447 reads eN[55] >> 7, the bit
                // forced to 1 above.
                bit = ((uint)eN[t / 8] >> (t & 7)) & 1u;
                // This is a deferred swap. swap holds the previous bit, so the XOR is 1 only when
                // consecutive bits differ, and the pair is exchanged only then. Example: for bits
                // 1,1 the first step gives swap = 0^1 = 1 and the second gives 1^1 = 0, so the
                // pair stays swapped without a second exchange.
                swap ^= bit;
                FE448_CondSwap(ref x2, ref x3, swap);
                FE448_CondSwap(ref z2, ref z3, swap);
                swap = bit;
                // One ladder step, with A = x2+z2, B = x2−z2, C = x3+z3, D = x3−z3 and E = AA−BB.
                // The new (x3:z3) is ((DA+CB)², x1·(DA−CB)²) and the new (x2:z2) is (AA·BB,
                // E·(AA+39081·E)). The temporaries are reused in exactly this order, so moving any
                // line changes which value is read.
                FE448_Add(ref t0, x2, z2);
                FE448_Sub(ref t1, x2, z2);
                FE448_Sub(ref z2, x3, z3);
                FE448_Mul(ref x2, t0, z2);
                FE448_Add(ref z2, z3, x3);
                FE448_Mul(ref x3, t1, z2);
                FE448_Sub(ref z3, x2, x3);
                FE448_Sq(ref z2, z3);
                FE448_Mul(ref z3, x1, z2);
                FE448_Add(ref z2, x2, x3);
                FE448_Sq(ref x3, z2);
                FE448_Sq(ref z2, t0);
                FE448_Sq(ref t0, t1);
                FE448_Mul(ref x2, z2, t0);
                FE448_Sub(ref t1, z2, t0);
                FE448_MulW(ref t0, t1, 39081ul);
                FE448_Add(ref t0, t0, z2);
                FE448_Mul(ref z2, t1, t0);
            }
            // Applies the swap still pending from the last bit, so that (x2:z2) holds the result.
            FE448_CondSwap(ref x2, ref x3, swap);
            FE448_CondSwap(ref z2, ref z3, swap);
            // The affine u is x2/z2, found with one inversion. If z2 is zero the result is u = 0,
            // which the check below turns into an error.
            FE448_Invert(ref z2, z2);
            FE448_Mul(ref x1, x2, z2);
            FE448_ToBytes(Q, x1);
            // The OR of all 56 bytes is zero only when every byte is zero. The loop never exits
            // early.
            nz = 0;
            for (i = 0; i <= 55; i++)
            {
                nz |= Q[i];
            }
            if (nz == 0)
            {
                throw new ESecureBlackboxError(SEDAbortAllZeroResult);
            }
        }

        internal static void GE448_Affine_Copy(ref TSBGroupElement448_Affine Dest, TSBGroupElement448_Affine Src)
        {
            FE448_Copy(ref Dest.X, Src.X);
            FE448_Copy(ref Dest.Y, Src.Y);
        }

        internal static void GE448_Extensible_Copy(ref TSBGroupElement448_Extensible Dest, TSBGroupElement448_Extensible Src)
        {
            FE448_Copy(ref Dest.X, Src.X);
            FE448_Copy(ref Dest.Y, Src.Y);
            FE448_Copy(ref Dest.Z, Src.Z);
            FE448_Copy(ref Dest.T, Src.T);
            FE448_Copy(ref Dest.U, Src.U);
        }

        internal static void GE448_TwistedExtensible_Copy(ref TSBGroupElement448_TwistedExtensible Dest, TSBGroupElement448_TwistedExtensible Src)
        {
            FE448_Copy(ref Dest.X, Src.X);
            FE448_Copy(ref Dest.Y, Src.Y);
            FE448_Copy(ref Dest.Z, Src.Z);
            FE448_Copy(ref Dest.T, Src.T);
            FE448_Copy(ref Dest.U, Src.U);
        }

        internal static void GE448_TwistedNiels_Copy(ref TSBGroupElement448_TwistedNiels Dest, TSBGroupElement448_TwistedNiels Src)
        {
            FE448_Copy(ref Dest.A, Src.A);
            FE448_Copy(ref Dest.B, Src.B);
            FE448_Copy(ref Dest.C, Src.C);
        }

        /// <summary>
        /// A projective Niels point is a Niels triple plus one extra Z factor, and both parts are
        /// copied.
        /// </summary>
        internal static void GE448_TwistedProjectiveNiels_Copy(ref TSBGroupElement448_TwistedProjectiveNiels Dest, TSBGroupElement448_TwistedProjectiveNiels Src)
        {
            GE448_TwistedNiels_Copy(ref Dest.N, Src.N);
            FE448_Copy(ref Dest.Z, Src.Z);
        }

        /// <summary>
        /// The identity (0, 1) satisfies the curve check in GE448_ValidateAffine: 0² + 1² = 1 −
        /// 39081·0²·1².
        /// </summary>
        internal static void GE448_Affine_Identity(ref TSBGroupElement448_Affine P)
        {
            FE448_Zero(ref P.X);
            FE448_One(ref P.Y);
        }

        /// <summary>
        /// The extensible identity keeps X·Y = Z·T·U, since 0·1 = 1·0·0.
        /// </summary>
        internal static void GE448_Extensible_Identity(ref TSBGroupElement448_Extensible P)
        {
            FE448_Zero(ref P.X);
            FE448_One(ref P.Y);
            FE448_One(ref P.Z);
            FE448_Zero(ref P.T);
            FE448_Zero(ref P.U);
        }

        internal static void GE448_TwistedExtensible_Identity(ref TSBGroupElement448_TwistedExtensible P)
        {
            FE448_Zero(ref P.X);
            FE448_One(ref P.Y);
            FE448_One(ref P.Z);
            FE448_Zero(ref P.T);
            FE448_Zero(ref P.U);
        }

        internal static void GE448_TwistedNiels_Zero(ref TSBGroupElement448_TwistedNiels n)
        {
            FE448_Zero(ref n.A);
            FE448_Zero(ref n.B);
            FE448_Zero(ref n.C);
        }

        /// <summary>
        /// This all-zero value is not a point. GE448_TwistedAffineToTwistedPNiels would turn the
        /// identity (0, 1) into A = B = 1, C = 0, Z = 2. The zero value is what
        /// GE448_ConstantTimeLookupTwistedPNiels returns when no entry matches.
        /// </summary>
        internal static void GE448_TwistedProjectiveNiels_Zero(ref TSBGroupElement448_TwistedProjectiveNiels p)
        {
            GE448_TwistedNiels_Zero(ref p.N);
            FE448_Zero(ref p.Z);
        }

        /// <summary>
        /// Lifting with Z = 1, T = X and U = Y satisfies X·Y = Z·T·U directly.
        /// </summary>
        internal static void GE448_AffineToExtensible(ref TSBGroupElement448_Extensible R, TSBGroupElement448_Affine P)
        {
            FE448_Copy(ref R.X, P.X);
            FE448_Copy(ref R.Y, P.Y);
            FE448_One(ref R.Z);
            FE448_Copy(ref R.T, P.X);
            FE448_Copy(ref R.U, P.Y);
        }

        internal static void GE448_TwistedAffineToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible R, TSBGroupElement448_TwistedAffine P)
        {
            FE448_Copy(ref R.X, P.X);
            FE448_Copy(ref R.Y, P.Y);
            FE448_One(ref R.Z);
            FE448_Copy(ref R.T, P.X);
            FE448_Copy(ref R.U, P.Y);
        }

        /// <summary>
        /// Adds an affine Niels point N to P in place. A·(Y−X) and B·(X+Y) are summed and
        /// differenced to form the new U and T, and P.X is used as scratch for C·T·U. The result is
        /// X = (Z−CTU)·T', Y = (Z+CTU)·U' and Z = (Z+CTU)(Z−CTU), so X·Y = Z·T'·U' still holds.
        /// </summary>
        internal static void GE448_AddTwistedNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible P, TSBGroupElement448_TwistedNiels N)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            FE448_Sub(ref t1, P.Y, P.X);
            FE448_Mul(ref t0, N.A, t1);
            FE448_Add(ref t1, P.X, P.Y);
            FE448_Mul(ref P.Y, N.B, t1);
            FE448_Mul(ref t1, P.U, P.T);
            FE448_Mul(ref P.X, N.C, t1);
            FE448_Add(ref P.U, t0, P.Y);
            FE448_Sub(ref P.T, P.Y, t0);
            FE448_Sub(ref P.Y, P.Z, P.X);
            FE448_Add(ref t0, P.X, P.Z);
            FE448_Mul(ref P.Z, t0, P.Y);
            FE448_Mul(ref P.X, P.Y, P.T);
            FE448_Mul(ref P.Y, t0, P.U);
        }

        /// <summary>
        /// Works like the add routine applied to −N: A and B trade places, and so do Z+C·T·U and
        /// Z−C·T·U. This matches what GE448_CondNegateTwistedNiels does to a Niels point by
        /// swapping A with B and negating C.
        /// </summary>
        internal static void GE448_SubTwistedNielsFromTwistedExtensible(ref TSBGroupElement448_TwistedExtensible P, TSBGroupElement448_TwistedNiels N)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            FE448_Sub(ref t1, P.Y, P.X);
            FE448_Mul(ref t0, N.B, t1);
            FE448_Add(ref t1, P.X, P.Y);
            FE448_Mul(ref P.Y, N.A, t1);
            FE448_Mul(ref t1, P.U, P.T);
            FE448_Mul(ref P.X, N.C, t1);
            FE448_Add(ref P.U, t0, P.Y);
            FE448_Sub(ref P.T, P.Y, t0);
            FE448_Add(ref P.Y, P.X, P.Z);
            FE448_Sub(ref t0, P.Z, P.X);
            FE448_Mul(ref P.Z, t0, P.Y);
            FE448_Mul(ref P.X, P.Y, P.T);
            FE448_Mul(ref P.Y, t0, P.U);
        }

        /// <summary>
        /// Multiplies P.Z by N.Z first so that N's projective factor is carried in P.Z. The affine
        /// Niels subtraction then runs on N.N unchanged.
        /// </summary>
        internal static void GE448_SubTwistedPNielsFromTwistedExtensible(ref TSBGroupElement448_TwistedExtensible P, TSBGroupElement448_TwistedProjectiveNiels N)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            FE448_Mul(ref t0, P.Z, N.Z);
            FE448_Copy(ref P.Z, t0);
            GE448_SubTwistedNielsFromTwistedExtensible(ref P, N.N);
        }

        /// <summary>
        /// Doubles P and gives a twisted extensible result: T = 2XY (as (X+Y)² − X² − Y²), U =
        /// X²+Y², Z = (Y²−X²)(2Z²−X²−Y²), X = (2Z²−X²−Y²)·T and Y = (Y²−X²)·U. R and P have
        /// different types, so R can be written before P has been fully read.
        /// </summary>
        internal static void GE448_TwistAndDouble(ref TSBGroupElement448_TwistedExtensible R, TSBGroupElement448_Extensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            FE448_Sq(ref R.X, P.X);
            FE448_Sq(ref R.Z, P.Y);
            FE448_Add(ref R.U, R.X, R.Z);
            FE448_Add(ref R.T, P.Y, P.X);
            FE448_Sq(ref t0, R.T);
            FE448_Sub(ref R.T, t0, R.U);
            FE448_Sub(ref t0, R.Z, R.X);
            FE448_Sq(ref R.X, P.Z);
            FE448_Add(ref R.Z, R.X, R.X);
            FE448_Sub(ref R.Y, R.Z, R.U);
            FE448_Mul(ref R.Z, t0, R.Y);
            FE448_Mul(ref R.X, R.Y, R.T);
            FE448_Mul(ref R.Y, t0, R.U);
        }

        /// <summary>
        /// Has the same shape as GE448_TwistAndDouble, but X²+Y² and Y²−X² trade roles: T = 2XY, U
        /// = Y²−X², and Z = (X²+Y²)(2Z²−Y²+X²).
        /// </summary>
        internal static void GE448_UntwistAndDouble(ref TSBGroupElement448_Extensible R, TSBGroupElement448_TwistedExtensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            FE448_Sq(ref R.X, P.X);
            FE448_Sq(ref R.Z, P.Y);
            FE448_Add(ref t0, R.X, R.Z);
            FE448_Add(ref R.T, P.Y, P.X);
            FE448_Sq(ref R.U, R.T);
            FE448_Sub(ref R.T, R.U, t0);
            FE448_Sub(ref R.U, R.Z, R.X);
            FE448_Sq(ref R.X, P.Z);
            FE448_Add(ref R.Z, R.X, R.X);
            FE448_Sub(ref R.Y, R.Z, R.U);
            FE448_Mul(ref R.Z, t0, R.Y);
            FE448_Mul(ref R.X, R.Y, R.T);
            FE448_Mul(ref R.Y, t0, R.U);
        }

        /// <summary>
        /// Produces A = Y−X, B = X+Y, C = −78164·X·Y and Z = 2. R.Z briefly holds 78164·X·Y as
        /// scratch before it is set to 2.
        /// </summary>
        internal static void GE448_TwistedAffineToTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels R, TSBGroupElement448_TwistedAffine P)
        {
            FE448_Sub(ref R.N.A, P.Y, P.X);
            FE448_Add(ref R.N.B, P.X, P.Y);
            FE448_Mul(ref R.N.C, P.Y, P.X);
            FE448_MulW(ref R.Z, R.N.C, 78164ul);
            FE448_Neg(ref R.N.C, R.Z);
            FE448_Set(ref R.Z, 2ul);
        }

        /// <summary>
        /// Recovers T = B−A and U = B+A, then sets X = Z_N·T, Y = Z_N·U and Z = Z_N², so X·Y =
        /// Z·T·U holds. Example: for output of GE448_TwistedAffineToTwistedPNiels, B−A = 2X, B+A =
        /// 2Y and Z_N = 2, which gives (4X, 4Y, 4), the original point.
        /// </summary>
        internal static void GE448_TwistedPNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible R, TSBGroupElement448_TwistedProjectiveNiels N)
        {
            FE448_Add(ref R.U, N.N.B, N.N.A);
            FE448_Sub(ref R.T, N.N.B, N.N.A);
            FE448_Mul(ref R.X, N.Z, R.T);
            FE448_Mul(ref R.Y, N.Z, R.U);
            FE448_Sq(ref R.Z, N.Z);
        }

        /// <summary>
        /// Treats N as affine with Z = 1, taking X = B−A and Y = B+A; T = X and U = Y then satisfy
        /// the invariant.
        /// </summary>
        internal static void GE448_TwistedNielsToTwistedExtensible(ref TSBGroupElement448_TwistedExtensible R, TSBGroupElement448_TwistedNiels N)
        {
            FE448_Add(ref R.Y, N.B, N.A);
            FE448_Sub(ref R.X, N.B, N.A);
            FE448_One(ref R.Z);
            FE448_Copy(ref R.T, R.X);
            FE448_Copy(ref R.U, R.Y);
        }

        /// <summary>
        /// Computes R = t1·Isr(t2), with t1 = (Y−Z)²·Z·X and t2 = (Y−Z)³·Z²·X²·(Y+Z). When t2 is a
        /// nonzero square, R² = t1²/t2 = (Y−Z)/(Y+Z), so one inverse square root does the work of
        /// both a division and a square root.
        /// </summary>
        internal static void GE448_SerializeExtensible(ref TSBFieldElement448 R, TSBGroupElement448_Extensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            FE448_Sub(ref t0, P.Y, P.Z);
            FE448_Add(ref R, P.Z, P.Y);
            FE448_Mul(ref t1, P.Z, P.X);
            FE448_Mul(ref t2, t0, t1);
            FE448_Mul(ref t1, t2, t0);
            FE448_Mul(ref t0, t2, R);
            FE448_Mul(ref t2, t1, t0);
            FE448_Isr(ref t0, t2);
            FE448_Mul(ref R, t1, t0);
            FE448_Sq(ref t1, t0);
            FE448_Mul(ref t0, t2, t1);
        }

        /// <summary>
        /// Untwists P to Z = 1. It forms W = (Z−Y)(Z+X)·Y and s = Isr(W²·(Z²+X²)), then multiplies
        /// both P.X and P.Y by the single factor W·s. T and U are set to the new X and Y so the
        /// invariant holds with Z = 1.
        /// </summary>
        internal static void GE448_Untwist(ref TSBGroupElement448_Extensible R, TSBGroupElement448_TwistedExtensible P)
        {
            uint mask;
            uint zero;
            FE448_Sq(ref R.Y, P.Z);
            FE448_Sq(ref R.Z, P.X);
            FE448_Add(ref R.U, R.Y, R.Z);
            FE448_Add(ref R.Z, P.Z, P.X);
            FE448_Mul(ref R.Y, R.Z, P.Y);
            FE448_Sub(ref R.Z, P.Z, P.Y);
            FE448_Mul(ref R.X, R.Z, R.Y);
            FE448_Mul(ref R.T, R.X, R.U);
            FE448_Mul(ref R.Y, R.X, R.T);
            FE448_Isr(ref R.T, R.Y);
            FE448_Mul(ref R.U, R.X, R.T);
            FE448_Sq(ref R.X, R.T);
            FE448_Mul(ref R.T, R.Y, R.X);
            FE448_Mul(ref R.X, P.X, R.U);
            FE448_Mul(ref R.Y, P.Y, R.U);
            // At this point R.Z still holds P.Z − P.Y. Its zero test adjusts Y through a
            // mask-derived addition instead of a branch, before Z is reset to 1.
            zero = FE448_IsZero(R.Z);
            mask = 0u - zero;
            FE448_AddW(ref R.Y, mask);
            FE448_One(ref R.Z);
            FE448_Copy(ref R.T, R.X);
            FE448_Copy(ref R.U, R.Y);
        }

        /// <summary>
        /// Converts an extensible point to twisted form using one Isr of a product built from
        /// Z²−X², Z−X, Z−Y and P.Y. Three zero tests (on Z−X, on Z−Y and on P.Y) adjust X, Y and
        /// the final Z without branching, and T and U copy the new X and Y.
        /// </summary>
        internal static void GE448_TestOnlyTwist(ref TSBGroupElement448_TwistedExtensible R, TSBGroupElement448_Extensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            uint zero;
            uint mask;
            FE448_Sq(ref R.U, P.Z);
            FE448_Sq(ref R.Y, P.X);
            FE448_Sub(ref R.Z, R.U, R.Y);
            FE448_Add(ref R.Y, R.Z, R.Z);
            FE448_Add(ref R.U, R.Y, R.Y);
            FE448_Sub(ref R.Y, P.Z, P.X);
            FE448_Mul(ref R.X, R.Y, P.Y);
            FE448_Sub(ref R.Z, P.Z, P.Y);
            FE448_Mul(ref R.T, R.Z, R.X);
            FE448_Mul(ref t1, R.T, R.U);
            FE448_Mul(ref R.X, R.T, t1);
            FE448_Isr(ref t0, R.X);
            FE448_Mul(ref R.U, R.T, t0);
            FE448_Sq(ref t1, t0);
            FE448_Mul(ref R.T, R.X, t1);
            FE448_Add(ref t1, P.Y, P.X);
            FE448_Sub(ref t0, P.X, P.Y);
            FE448_Mul(ref R.X, R.T, t0);
            FE448_Add(ref t0, R.X, t1);
            FE448_Sub(ref R.T, t1, R.X);
            FE448_Mul(ref R.X, t0, R.U);
            zero = FE448_IsZero(R.Y);
            mask = 0u - zero;
            FE448_AddW(ref R.X, mask);
            FE448_Mul(ref R.Y, R.T, R.U);
            zero = FE448_IsZero(R.Z);
            mask = 0u - zero;
            FE448_AddW(ref R.Y, mask);
            zero = FE448_IsZero(P.Y);
            FE448_Set(ref R.Z, zero + 1u);
            FE448_Copy(ref R.T, R.X);
            FE448_Copy(ref R.U, R.Y);
        }

        /// <summary>
        /// Returns nonzero if x·Isr(x)² equals 1 or if x is zero. The two tests are combined with
        /// OR so that neither result causes a branch.
        /// </summary>
        internal static uint GE448_IsSquare(TSBFieldElement448 x)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            uint isOne;
            uint isZero;
            FE448_Isr(ref t0, x);
            FE448_Sq(ref t1, t0);
            FE448_Mul(ref t0, x, t1);
            FE448_SubW(ref t0, 1u);
            isOne = FE448_IsZero(t0);
            isZero = FE448_IsZero(x);
            return isOne | isZero;
        }

        /// <summary>
        /// Applies the square test to Z² − X²; GE448_IsEvenTwisted below does the same with Z² +
        /// X².
        /// </summary>
        internal static uint GE448_IsEvenPt(TSBGroupElement448_Extensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            FE448_Sq(ref t2, P.Z);
            FE448_Sq(ref t1, P.X);
            FE448_Sub(ref t0, t2, t1);
            return GE448_IsSquare(t0);
        }

        internal static uint GE448_IsEvenTwisted(TSBGroupElement448_TwistedExtensible P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            FE448_Sq(ref t2, P.Z);
            FE448_Sq(ref t1, P.X);
            FE448_Add(ref t0, t1, t2);
            return GE448_IsSquare(t0);
        }

        /// <summary>
        /// Decodes sz = s into an affine point using one Isr of v = (1−s²)⁴·(4s² − 39082·(1+s²)²).
        /// X becomes 2s·(1−s²)²·Isr(v). The return value is the zero test of v·Isr(v)² − 1, so it
        /// signals success only when that product is 1. P is written even on failure, and for s =
        /// ±1 the value v is 0, so decoding fails.
        /// </summary>
        internal static uint GE448_DeserializeAffine(ref TSBGroupElement448_Affine P, TSBFieldElement448 sz)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            TSBFieldElement448 t3 = new TSBFieldElement448();
            FE448_Sq(ref t1, sz);
            FE448_Copy(ref t3, t1);
            FE448_AddW(ref t3, 1u);
            FE448_Sq(ref P.X, t3);
            FE448_MulW(ref t3, P.X, 39082ul);
            FE448_Neg(ref P.X, t3);
            FE448_Add(ref t3, t1, t1);
            FE448_Add(ref P.Y, t3, t3);
            FE448_Add(ref t3, P.Y, P.X);
            FE448_Copy(ref P.Y, t1);
            FE448_SubW(ref P.Y, 1u);
            FE448_Neg(ref P.X, P.Y);
            FE448_Mul(ref P.Y, P.X, t3);
            FE448_Sq(ref t2, P.X);
            FE448_Mul(ref t0, t2, P.Y);
            FE448_Mul(ref P.Y, P.X, t0);
            FE448_Isr(ref t3, P.Y);
            FE448_Mul(ref P.Y, t2, t3);
            FE448_Sq(ref t2, t3);
            FE448_Mul(ref t3, t0, t2);
            FE448_Mul(ref t0, P.X, t3);
            FE448_Add(ref t2, P.Y, P.Y);
            FE448_Mul(ref P.X, sz, t2);
            FE448_AddW(ref t1, 1u);
            FE448_Mul(ref P.Y, t1, t3);
            FE448_SubW(ref t0, 1u);
            return FE448_IsZero(t0);
        }

        /// <summary>
        /// Both points are affine, so a plain subtraction and zero test per coordinate is enough.
        /// Both coordinates are always tested before the results are combined.
        /// </summary>
        internal static bool GE448_EqualAffine(TSBGroupElement448_Affine P1, TSBGroupElement448_Affine P2)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            uint eqX;
            uint eqY;
            FE448_Sub(ref t0, P1.X, P2.X);
            eqX = FE448_IsZero(t0);
            FE448_Sub(ref t0, P1.Y, P2.Y);
            eqY = FE448_IsZero(t0);
            return (eqX & eqY) != 0u;
        }

        /// <summary>
        /// Maps r to an affine point. Only r² is ever used, so r and −r give the same point. One
        /// Isr covers the divisions and the square root, and when the intermediate t6 is zero, Y is
        /// adjusted by a mask-derived addition rather than a branch.
        /// </summary>
        internal static void GE448_Elligator2sInject(ref TSBGroupElement448_Affine P, TSBFieldElement448 r)
        {
            uint mask;
            uint zero;
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            TSBFieldElement448 t3 = new TSBFieldElement448();
            TSBFieldElement448 t4 = new TSBFieldElement448();
            TSBFieldElement448 t5 = new TSBFieldElement448();
            TSBFieldElement448 t6 = new TSBFieldElement448();
            FE448_Sq(ref P.X, r);
            FE448_Sq(ref t1, P.X);
            FE448_Copy(ref P.Y, t1);
            FE448_SubW(ref P.Y, 1u);
            FE448_Neg(ref t2, P.Y);
            FE448_Sq(ref t0, t2);
            FE448_MulW(ref t5, t0, 1527402724ul);
            FE448_MulW(ref t6, t1, 6108985600ul);
            FE448_Add(ref P.Y, t6, t5);
            FE448_Reduce(ref P.Y);
            FE448_MulW(ref t6, t0, 6109454568ul);
            FE448_Sub(ref t5, P.Y, t6);
            FE448_MulW(ref t4, P.Y, 78160ul);
            FE448_Mul(ref t3, t5, t4);
            FE448_Mul(ref t6, t3, t2);
            FE448_Mul(ref t2, t3, t4);
            FE448_Mul(ref t3, t5, t6);
            FE448_Mul(ref t6, t3, t2);
            FE448_Mul(ref t2, t5, t6);
            FE448_Isr(ref t4, t2);
            FE448_Mul(ref t2, t3, t4);
            FE448_Sq(ref t3, t4);
            FE448_Mul(ref t4, t6, t3);
            FE448_Mul(ref t6, t5, t4);
            FE448_Mul(ref t5, t6, t4);
            FE448_Copy(ref t4, P.X);
            FE448_SubW(ref t4, 1u);
            FE448_AddW(ref P.X, 1u);
            FE448_Mul(ref t3, P.X, t6);
            FE448_Sub(ref P.X, t4, t3);
            FE448_Mul(ref t3, t2, P.X);
            FE448_MulW(ref t2, t3, 78160ul);
            FE448_Neg(ref P.X, t2);
            FE448_Add(ref t2, t1, t1);
            FE448_Add(ref t1, t2, t0);
            FE448_SubW(ref t1, 2u);
            FE448_Mul(ref t0, t1, t6);
            FE448_MulW(ref t1, t0, 3054649120ul);
            FE448_Add(ref t0, t1, P.Y);
            FE448_Mul(ref P.Y, t5, t0);
            zero = FE448_IsZero(t6);
            mask = 0u - zero;
            FE448_AddW(ref P.Y, mask);
        }

        /// <summary>
        /// Computes X² + Y² − 1 + 39081·X²·Y² and tests it for zero. This checks the curve equation
        /// X² + Y² = 1 − 39081·X²·Y².
        /// </summary>
        internal static uint GE448_ValidateAffine(TSBGroupElement448_Affine P)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            TSBFieldElement448 t3 = new TSBFieldElement448();
            FE448_Sq(ref t0, P.Y);
            FE448_Sq(ref t2, P.X);
            FE448_Add(ref t3, t2, t0);
            FE448_SubW(ref t3, 1u);
            FE448_MulW(ref t1, t2, 39081ul);
            FE448_Neg(ref t2, t1);
            FE448_Mul(ref t1, t0, t2);
            FE448_Sub(ref t0, t3, t1);
            return FE448_IsZero(t0);
        }

        /// <summary>
        /// Checks Z·T·U = X·Y and Y² − X² = Z² − 39082·T²·U². The 39082 comes from adding
        /// −39081·T²U² and then −T²U². The result is the AND of the two zero tests.
        /// </summary>
        internal static uint GE448_ValidateTwistedExtensible(TSBGroupElement448_TwistedExtensible ext)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            TSBFieldElement448 t3 = new TSBFieldElement448();
            uint curveOk;
            uint coordsOk;
            FE448_Mul(ref t1, ext.T, ext.U);
            FE448_Mul(ref t2, ext.Z, t1);
            FE448_AddW(ref t2, 0u);
            FE448_Mul(ref t0, ext.X, ext.Y);
            FE448_Neg(ref t1, t0);
            FE448_Add(ref t0, t1, t2);
            coordsOk = FE448_IsZero(t0);
            FE448_Sq(ref t2, ext.Y);
            FE448_Neg(ref t1, t2);
            FE448_AddW(ref t1, 0u);
            FE448_Sq(ref t0, ext.X);
            FE448_Add(ref t2, t0, t1);
            FE448_Sq(ref t3, ext.U);
            FE448_Sq(ref t0, ext.T);
            FE448_Mul(ref t1, t0, t3);
            FE448_MulW(ref t0, t1, 39081ul);
            FE448_Neg(ref t3, t0);
            FE448_Add(ref t0, t3, t2);
            FE448_Neg(ref t3, t1);
            FE448_Add(ref t2, t3, t0);
            FE448_Sq(ref t1, ext.Z);
            FE448_Add(ref t0, t1, t2);
            curveOk = FE448_IsZero(t0);
            return coordsOk & curveOk;
        }

        /// <summary>
        /// Checks X·Y = Z·T·U and X² + Y² = Z² − 39081·T²·U². Dividing by Z² and using T·U = X·Y/Z
        /// gives the same equation as GE448_ValidateAffine.
        /// </summary>
        internal static uint GE448_ValidateExtensible(TSBGroupElement448_Extensible ext)
        {
            TSBFieldElement448 t0 = new TSBFieldElement448();
            TSBFieldElement448 t1 = new TSBFieldElement448();
            TSBFieldElement448 t2 = new TSBFieldElement448();
            TSBFieldElement448 t3 = new TSBFieldElement448();
            uint curveOk;
            uint coordsOk;
            FE448_Sq(ref t2, ext.Y);
            FE448_Neg(ref t1, t2);
            FE448_AddW(ref t1, 0u);
            FE448_Sq(ref t0, ext.Z);
            FE448_Add(ref t2, t0, t1);
            FE448_Sq(ref t3, ext.U);
            FE448_Sq(ref t0, ext.T);
            FE448_Mul(ref t1, t0, t3);
            FE448_MulW(ref t3, t1, 39081ul);
            FE448_Neg(ref t0, t3);
            FE448_Add(ref t1, t0, t2);
            FE448_Sq(ref t0, ext.X);
            FE448_Neg(ref t2, t0);
            FE448_Add(ref t0, t2, t1);
            curveOk = FE448_IsZero(t0);
            FE448_Mul(ref t1, ext.T, ext.U);
            FE448_Mul(ref t2, ext.Z, t1);
            FE448_AddW(ref t2, 0u);
            FE448_Mul(ref t0, ext.X, ext.Y);
            FE448_Neg(ref t1, t0);
            FE448_Add(ref t0, t1, t2);
            coordsOk = FE448_IsZero(t0);
            return curveOk & coordsOk;
        }

        internal static void GE448_BasePoint(ref TSBGroupElement448_Affine BasePoint)
        {
            FE448_Copy(ref BasePoint.X, BASE_POINT448_X);
            FE448_Copy(ref BasePoint.Y, BASE_POINT448_Y);
        }

        /// <summary>
        /// X comes from a stored constant, while Y is set directly to the small integer 19.
        /// </summary>
        internal static void GE448_BasePoint_Goldilocks(ref TSBGroupElement448_Affine BasePoint)
        {
            FE448_Copy(ref BasePoint.X, BASE_POINT448_GOLDILOCKS_X);
            FE448_Set(ref BasePoint.Y, 19ul);
        }

        /// <summary>
        /// Adds Addend into the first nwords words of Accum, least significant word first, and
        /// returns the final carry of 0 or 1. Example: Accum = [0xFFFFFFFF, 0] plus Addend = [1, 0]
        /// gives [0, 1] with carry 0. Both arrays need at least nwords entries, and nwords ≤ 0
        /// returns 0 with nothing changed.
        /// </summary>
        internal static uint SC448_AddNrPacked(ref uint[] Accum, uint[] Addend, int nwords)
        {
            int i;
            ulong carry = 0;
            for (i = 0; i < nwords; i++)
            {
                carry = carry + Accum[i] + Addend[i];
                Accum[i] = (uint)carry;
                carry >>= 32;
            }
            return (uint)carry;
        }

        /// <summary>
        /// Writes a − (c &amp; mask) into outRes from outIdx onward, over nwords_a words. A mask of
        /// all ones subtracts c and a mask of 0 copies a, so the choice needs no branch. The borrow
        /// is a signed long, and the arithmetic shift keeps it at −1. Example: a = [0], c = [1],
        /// mask all ones gives 0xFFFFFFFF, and the return is 0xFFFFFFFF when a &lt; c (otherwise
        /// 0). The second loop assumes nwords_c ≤ nwords_a.
        /// </summary>
        internal static uint SC448_SubNrExtPacked(ref uint[] outRes, int outIdx, uint[] a, int nwords_a, uint[] c, int nwords_c, uint mask)
        {
            int i;
            long borrow = 0;
            for (i = 0; i < nwords_c; i++)
            {
                borrow = borrow + (long)a[i] - (long)(c[i] & mask);
                outRes[outIdx + i] = (uint)borrow;
                borrow >>= 32;
            }
            for (; i < nwords_a; i++)
            {
                borrow += (long)a[i];
                outRes[outIdx + i] = (uint)borrow;
                borrow >>= 32;
            }
            return (uint)borrow;
        }

        /// <summary>
        /// Adds mand·mier, plus carry, into accum starting at pos_accum, then ripples the carry
        /// through the remaining words up to nwords_accum; returns the carry out. A ulong cannot
        /// overflow here: (2^32−1)² + 2·(2^32−1) = 2^64−1 exactly.
        /// </summary>
        internal static uint SC448_WideMac(ref uint[] accum, int pos_accum, int nwords_accum, uint[] mier, int nwords_mier, uint mand, uint carry)
        {
            ulong prod;
            int i = 0;
            for (; i < nwords_mier; i++)
            {
                prod = (ulong)mand * mier[i];
                prod += accum[i + pos_accum];
                prod += carry;
                accum[i + pos_accum] = (uint)prod;
                carry = (uint)(prod >> 32);
            }
            for (; i < nwords_accum; i++)
            {
                prod = (ulong)carry + accum[i + pos_accum];
                accum[i + pos_accum] = (uint)prod;
                carry = (uint)(prod >> 32);
            }
            return carry;
        }

        /// <summary>
        /// Double-checked lazy initialization. The unlocked test skips the lock once PrimeLow is
        /// filled, and the test repeated under the lock stops two threads from both filling it.
        /// PrimeLow is assigned last because it is the field both tests read.
        /// </summary>
        internal static void InitializeCurve448Order()
        {
            if ((G_Curve448_PrimeOrder.PrimeLow == null ? 0 : G_Curve448_PrimeOrder.PrimeLow.Length) == 0)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if ((G_Curve448_PrimeOrder.PrimeLow == null ? 0 : G_Curve448_PrimeOrder.PrimeLow.Length) == 0)
                    {
                        G_Curve448_PrimeOrder.WordsCount = SCALAR448_WORDS;
                        G_Curve448_PrimeOrder.PrimeShift = 30;
                        G_Curve448_PrimeOrder.LowWordsCount = (CURVE448_PRIME_ORDER_LOW == null ? 0 : CURVE448_PRIME_ORDER_LOW.Length);
                        G_Curve448_PrimeOrder.PrimeLow = CURVE448_PRIME_ORDER_LOW;
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
        }

        /// <summary>
        /// Negating a Niels point swaps A with B and negates C; the two steps match the add and
        /// subtract routines above.
        /// </summary>
        internal static void GE448_CondNegateTwistedNiels(ref TSBGroupElement448_TwistedNiels n, uint doNegate)
        {
            FE448_CondSwap(ref n.A, ref n.B, 0u - doNegate);
            FE448_CondNeg(ref n.C, doNegate);
        }

        /// <summary>
        /// Only the Niels part changes, because negating the point does not touch the projective Z
        /// factor.
        /// </summary>
        internal static void GE448_CondNegateTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels n, uint doNegate)
        {
            GE448_CondNegateTwistedNiels(ref n.N, doNegate);
        }

        /// <summary>
        /// An idx at or past nin yields a zeroed point instead of reading beyond the table; every
        /// entry is read and conditionally swapped in, so access timing does not depend on idx.
        /// </summary>
        internal static void GE448_ConstantTimeLookupTwistedPNiels(ref TSBGroupElement448_TwistedProjectiveNiels OutP, TSBGroupElement448_TwistedProjectiveNiels[] InP, int nin, int idx)
        {
            TSBGroupElement448_TwistedProjectiveNiels tmp = new TSBGroupElement448_TwistedProjectiveNiels();
            int i;
            uint d;
            uint swap;
            GE448_TwistedProjectiveNiels_Zero(ref OutP);
            for (i = 0; i < nin; i++)
            {
                // The entry is copied to tmp because CondSwap exchanges both of its arguments.
                // Only tmp is changed, never the table entry, and the old OutP that lands in tmp
                // is discarded.
                GE448_TwistedProjectiveNiels_Copy(ref tmp, InP[i]);
                // d is zero only when i == idx, and a negative idx never matches. Example: d = 0
                // gives (0|0)>>31 = 0, so swap = 1. d = 5 gives 5|(2^32−5), whose top bit is set,
                // so swap = 0.
                d = (uint)(i ^ idx);
                // FE448_CondSwap takes 0 or 1: 1 only for the entry at idx.
                swap = ((d | (0u - d)) >> 31) ^ 1u;
                FE448_CondSwap(ref OutP.N.A, ref tmp.N.A, swap);
                FE448_CondSwap(ref OutP.N.B, ref tmp.N.B, swap);
                FE448_CondSwap(ref OutP.N.C, ref tmp.N.C, swap);
                FE448_CondSwap(ref OutP.Z, ref tmp.Z, swap);
            }
        }
    }
}
