/*
 * Arithmetic on elements of the field modulo 2^255 − 19. Each element is held as ten signed int
 * limbs V0..V9 that alternate 26 and 25 bits, so limb i starts at bit ceil(25.5·i). Add, Sub and
 * Neg work limb by limb with no carry and give unreduced results. Mul, Sq, Sq2 and Mul121666 build
 * 64-bit sums in a TSBFieldElement25519_Ex, fold every part past bit 255 back in times 19, then
 * run a rounding carry chain before narrowing to int. CondSwap and CondMov choose through masks
 * built from a 0/1 flag, with no branch on it. Outputs go through ref and inputs arrive by value,
 * so the same variable may be passed as both.
 */
using SBUtils;

namespace SBEdMath {
	/* 
	 * Internal implementation
	 */
	public partial class __Global {

		/// <summary>
		/// Sets h to the element 1: only the lowest limb is set, and the other limbs must be zero
		/// so no higher power of two adds in.
		/// </summary>
		internal static void FE25519_One(ref TSBFieldElement25519 h) {
			h.V0 = 1;
			h.V1 = 0;
			h.V2 = 0;
			h.V3 = 0;
			h.V4 = 0;
			h.V5 = 0;
			h.V6 = 0;
			h.V7 = 0;
			h.V8 = 0;
			h.V9 = 0;
		}

		/// <summary>
		/// Clears every limb; any representation whose limbs are all zero stands for 0.
		/// </summary>
		internal static void FE25519_Zero(ref TSBFieldElement25519 h) {
			h.V0 = 0;
			h.V1 = 0;
			h.V2 = 0;
			h.V3 = 0;
			h.V4 = 0;
			h.V5 = 0;
			h.V6 = 0;
			h.V7 = 0;
			h.V8 = 0;
			h.V9 = 0;
		}

		/// <summary>
		/// Limb-by-limb copy. h1 is a by-value copy, so passing the same variable as h and h1
		/// leaves it unchanged.
		/// </summary>
		internal static void FE25519_Copy(ref TSBFieldElement25519 h, TSBFieldElement25519 h1) {
			h.V0 = h1.V0;
			h.V1 = h1.V1;
			h.V2 = h1.V2;
			h.V3 = h1.V3;
			h.V4 = h1.V4;
			h.V5 = h1.V5;
			h.V6 = h1.V6;
			h.V7 = h1.V7;
			h.V8 = h1.V8;
			h.V9 = h1.V9;
		}

		/// <summary>
		/// Returns 0 or 1, the low bit of the first byte that FE25519_ToBytes writes for f. It
		/// tests the encoded bytes, not the limbs, because limbs may be negative or unreduced.
		/// </summary>
		internal static int FE25519_IsNegative(TSBFieldElement25519 f) {
			byte[] s = null;
			int result;

			// A 32-byte buffer is needed because FE25519_ToBytes writes 255 bits plus one spare
			// bit.
			SBUtils.__Global.SetLength(ref s, 32);
			FE25519_ToBytes(s, f);
			result = (s[0] & 1);
			SBUtils.__Global.ReleaseArray(ref s);
			return result;
		}

		/// <summary>
		/// Gives true as soon as any encoded byte is nonzero, so an element held with non-zero
		/// limbs whose encoding is all zero counts as zero.
		/// </summary>
		internal static bool FE25519_IsNonZero(TSBFieldElement25519 f) {
			byte[] s = null;
			int i;
			bool result = false;

			SBUtils.__Global.SetLength(ref s, 32);
			FE25519_ToBytes(s, f);
			if (s != null) {
				for (i = 0; i < s.Length; i++) {
					if (s[i] != 0) {
						result = true;
						break;
					}
				}
			}

			SBUtils.__Global.ReleaseArray(ref s);
			return result;
		}

		/// <summary>
		/// b must be 0 or 1. With b = 1, x = f^g, and f^x gives g while g^x gives f, so the two
		/// swap. With b = 0 the mask is 0, x is 0 and nothing changes. Any other b builds a mask
		/// that mixes bits of both values.
		/// </summary>
		internal static void FE25519_CondSwap(ref TSBFieldElement25519 f, ref TSBFieldElement25519 g, int b) {
			int x = 0;

			// Negating 0 gives mask 0, and negating 1 gives -1, which has all bits set.
			b = -b;
			x = (f.V0 ^ g.V0) & b;
			f.V0 = f.V0 ^ x;
			g.V0 = g.V0 ^ x;
			x = (f.V1 ^ g.V1) & b;
			f.V1 = f.V1 ^ x;
			g.V1 = g.V1 ^ x;
			x = (f.V2 ^ g.V2) & b;
			f.V2 = f.V2 ^ x;
			g.V2 = g.V2 ^ x;
			x = (f.V3 ^ g.V3) & b;
			f.V3 = f.V3 ^ x;
			g.V3 = g.V3 ^ x;
			x = (f.V4 ^ g.V4) & b;
			f.V4 = f.V4 ^ x;
			g.V4 = g.V4 ^ x;
			x = (f.V5 ^ g.V5) & b;
			f.V5 = f.V5 ^ x;
			g.V5 = g.V5 ^ x;
			x = (f.V6 ^ g.V6) & b;
			f.V6 = f.V6 ^ x;
			g.V6 = g.V6 ^ x;
			x = (f.V7 ^ g.V7) & b;
			f.V7 = f.V7 ^ x;
			g.V7 = g.V7 ^ x;
			x = (f.V8 ^ g.V8) & b;
			f.V8 = f.V8 ^ x;
			g.V8 = g.V8 ^ x;
			x = (f.V9 ^ g.V9) & b;
			f.V9 = f.V9 ^ x;
			g.V9 = g.V9 ^ x;
		}

		/// <summary>
		/// Limbs are subtracted with no borrow, so each may grow by about one bit and can go
		/// negative. The result should pass through Mul, Sq or another carrying step before it is
		/// combined further.
		/// </summary>
		internal static void FE25519_Sub(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g) {
			h.V0 = f.V0 - g.V0;
			h.V1 = f.V1 - g.V1;
			h.V2 = f.V2 - g.V2;
			h.V3 = f.V3 - g.V3;
			h.V4 = f.V4 - g.V4;
			h.V5 = f.V5 - g.V5;
			h.V6 = f.V6 - g.V6;
			h.V7 = f.V7 - g.V7;
			h.V8 = f.V8 - g.V8;
			h.V9 = f.V9 - g.V9;
		}

		/// <summary>
		/// No carry between limbs. Sums of two carried elements stay far inside int, but long
		/// chains of Add without a multiply between them keep growing the limbs.
		/// </summary>
		internal static void FE25519_Add(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g) {
			h.V0 = f.V0 + g.V0;
			h.V1 = f.V1 + g.V1;
			h.V2 = f.V2 + g.V2;
			h.V3 = f.V3 + g.V3;
			h.V4 = f.V4 + g.V4;
			h.V5 = f.V5 + g.V5;
			h.V6 = f.V6 + g.V6;
			h.V7 = f.V7 + g.V7;
			h.V8 = f.V8 + g.V8;
			h.V9 = f.V9 + g.V9;
		}

		/// <summary>
		/// Replaces f with g when b is 1 and leaves f as is when b is 0, using the same
		/// xor-and-mask trick as CondSwap, but g is not written back.
		/// </summary>
		internal static void FE25519_CondMov(ref TSBFieldElement25519 f, TSBFieldElement25519 g, int b) {
			TSBFieldElement25519 x;

			x.V0 = f.V0 ^ g.V0;
			x.V1 = f.V1 ^ g.V1;
			x.V2 = f.V2 ^ g.V2;
			x.V3 = f.V3 ^ g.V3;
			x.V4 = f.V4 ^ g.V4;
			x.V5 = f.V5 ^ g.V5;
			x.V6 = f.V6 ^ g.V6;
			x.V7 = f.V7 ^ g.V7;
			x.V8 = f.V8 ^ g.V8;
			x.V9 = f.V9 ^ g.V9;

			// Turns the 0/1 flag into an all-zero or all-ones mask, so x becomes 0 or f^g.
			b = -b;
			x.V0 = x.V0 & b;
			x.V1 = x.V1 & b;
			x.V2 = x.V2 & b;
			x.V3 = x.V3 & b;
			x.V4 = x.V4 & b;
			x.V5 = x.V5 & b;
			x.V6 = x.V6 & b;
			x.V7 = x.V7 & b;
			x.V8 = x.V8 & b;
			x.V9 = x.V9 & b;

			f.V0 = f.V0 ^ x.V0;
			f.V1 = f.V1 ^ x.V1;
			f.V2 = f.V2 ^ x.V2;
			f.V3 = f.V3 ^ x.V3;
			f.V4 = f.V4 ^ x.V4;
			f.V5 = f.V5 ^ x.V5;
			f.V6 = f.V6 ^ x.V6;
			f.V7 = f.V7 ^ x.V7;
			f.V8 = f.V8 ^ x.V8;
			f.V9 = f.V9 ^ x.V9;
		}

		/// <summary>
		/// Negating every limb negates the whole sum, so h ≡ −f. Limbs keep their size but flip
		/// sign.
		/// </summary>
		internal static void FE25519_Neg(ref TSBFieldElement25519 h, TSBFieldElement25519 f) {
			h.V0 = -f.V0;
			h.V1 = -f.V1;
			h.V2 = -f.V2;
			h.V3 = -f.V3;
			h.V4 = -f.V4;
			h.V5 = -f.V5;
			h.V6 = -f.V6;
			h.V7 = -f.V7;
			h.V8 = -f.V8;
			h.V9 = -f.V9;
		}

		/// <summary>
		/// Schoolbook 10×10 product. Term f_i·g_j lands at bit pos(i)+pos(j). When i+j ≥ 10 it
		/// passes 2^255 and is folded in times 19. When i and j are both odd, the positions add up
		/// to one bit more than the target limb's start, so the term is doubled. 38 is both effects
		/// together.
		/// </summary>
		internal static void FE25519_Mul(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g) {
			TSBFieldElement25519_Ex t, u = default, q;

			// Column 0 collects the pairs with i+j = 0 or 10.
			q.V0 = (long)f.V0 * (long)g.V0;
			// f1·g9 sits at bit 26+230 = 256 = 255+1, so it is worth 2·19 = 38 units of limb 0.
			q.V1 = 38L * f.V1 * g.V9;
			// f2·g8 sits at bit 51+204 = 255 exactly, so only the factor 19 applies.
			q.V2 = 19L * f.V2 * g.V8;
			q.V3 = 38L * f.V3 * g.V7;
			q.V4 = 19L * f.V4 * g.V6;
			q.V5 = 38L * f.V5 * g.V5;
			q.V6 = 19L * f.V6 * g.V4;
			q.V7 = 38L * f.V7 * g.V3;
			q.V8 = 19L * f.V8 * g.V2;
			q.V9 = 38L * f.V9 * g.V1;
			t.V0 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			// Column 1 starts at bit 26. Its pairs have one odd and one even index, so none needs
			// the doubling, and the terms past limb 9 take only 19.
			q.V0 = (long)f.V0 * (long)g.V1;
			q.V1 = (long)f.V1 * (long)g.V0;
			q.V2 = 19L * f.V2 * g.V9;
			q.V3 = 19L * f.V3 * g.V8;
			q.V4 = 19L * f.V4 * g.V7;
			q.V5 = 19L * f.V5 * g.V6;
			q.V6 = 19L * f.V6 * g.V5;
			q.V7 = 19L * f.V7 * g.V4;
			q.V8 = 19L * f.V8 * g.V3;
			q.V9 = 19L * f.V9 * g.V2;
			t.V1 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V2;
			q.V1 = 2L * f.V1 * g.V1;
			q.V2 = (long)f.V2 * (long)g.V0;
			q.V3 = 38L * f.V3 * g.V9;
			q.V4 = 19L * f.V4 * g.V8;
			q.V5 = 38L * f.V5 * g.V7;
			q.V6 = 19L * f.V6 * g.V6;
			q.V7 = 38L * f.V7 * g.V5;
			q.V8 = 19L * f.V8 * g.V4;
			q.V9 = 38L * f.V9 * g.V3;
			t.V2 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V3;
			q.V1 = (long)f.V1 * (long)g.V2;
			q.V2 = (long)f.V2 * (long)g.V1;
			q.V3 = (long)f.V3 * (long)g.V0;
			q.V4 = 19L * f.V4 * g.V9;
			q.V5 = 19L * f.V5 * g.V8;
			q.V6 = 19L * f.V6 * g.V7;
			q.V7 = 19L * f.V7 * g.V6;
			q.V8 = 19L * f.V8 * g.V5;
			q.V9 = 19L * f.V9 * g.V4;
			t.V3 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V4;
			q.V1 = 2L * f.V1 * g.V3;
			q.V2 = (long)f.V2 * (long)g.V2;
			q.V3 = 2L * f.V3 * g.V1;
			q.V4 = (long)f.V4 * (long)g.V0;
			q.V5 = 38L * f.V5 * g.V9;
			q.V6 = 19L * f.V6 * g.V8;
			q.V7 = 38L * f.V7 * g.V7;
			q.V8 = 19L * f.V8 * g.V6;
			q.V9 = 38L * f.V9 * g.V5;
			t.V4 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V5;
			q.V1 = (long)f.V1 * (long)g.V4;
			q.V2 = (long)f.V2 * (long)g.V3;
			q.V3 = (long)f.V3 * (long)g.V2;
			q.V4 = (long)f.V4 * (long)g.V1;
			q.V5 = (long)f.V5 * (long)g.V0;
			q.V6 = 19L * f.V6 * g.V9;
			q.V7 = 19L * f.V7 * g.V8;
			q.V8 = 19L * f.V8 * g.V7;
			q.V9 = 19L * f.V9 * g.V6;
			t.V5 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V6;
			q.V1 = 2L * f.V1 * g.V5;
			q.V2 = (long)f.V2 * (long)g.V4;
			q.V3 = 2L * f.V3 * g.V3;
			q.V4 = (long)f.V4 * (long)g.V2;
			q.V5 = 2L * f.V5 * g.V1;
			q.V6 = (long)f.V6 * (long)g.V0;
			q.V7 = 38L * f.V7 * g.V9;
			q.V8 = 19L * f.V8 * g.V8;
			q.V9 = 38L * f.V9 * g.V7;
			t.V6 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V7;
			q.V1 = (long)f.V1 * (long)g.V6;
			q.V2 = (long)f.V2 * (long)g.V5;
			q.V3 = (long)f.V3 * (long)g.V4;
			q.V4 = (long)f.V4 * (long)g.V3;
			q.V5 = (long)f.V5 * (long)g.V2;
			q.V6 = (long)f.V6 * (long)g.V1;
			q.V7 = (long)f.V7 * (long)g.V0;
			q.V8 = 19L * f.V8 * g.V9;
			q.V9 = 19L * f.V9 * g.V8;
			t.V7 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V8;
			q.V1 = 2L * f.V1 * g.V7;
			q.V2 = (long)f.V2 * (long)g.V6;
			q.V3 = 2L * f.V3 * g.V5;
			q.V4 = (long)f.V4 * (long)g.V4;
			q.V5 = 2L * f.V5 * g.V3;
			q.V6 = (long)f.V6 * (long)g.V2;
			q.V7 = 2L * f.V7 * g.V1;
			q.V8 = (long)f.V8 * (long)g.V0;
			q.V9 = 38L * f.V9 * g.V9;
			t.V8 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			q.V0 = (long)f.V0 * (long)g.V9;
			q.V1 = (long)f.V1 * (long)g.V8;
			q.V2 = (long)f.V2 * (long)g.V7;
			q.V3 = (long)f.V3 * (long)g.V6;
			q.V4 = (long)f.V4 * (long)g.V5;
			q.V5 = (long)f.V5 * (long)g.V4;
			q.V6 = (long)f.V6 * (long)g.V3;
			q.V7 = (long)f.V7 * (long)g.V2;
			q.V8 = (long)f.V8 * (long)g.V1;
			q.V9 = (long)f.V9 * (long)g.V0;
			t.V9 = q.V0 + q.V1 + q.V2 + q.V3 + q.V4 + q.V5 + q.V6 + q.V7 + q.V8 + q.V9;

			// Carry chain. Adding 2^25 (or 2^24 for 25-bit limbs) before the arithmetic shift
			// rounds to the nearest multiple, so each limb ends up centred on zero. Example: t0 =
			// 3·2^24 gives u = 5·2^24 and u>>26 = 1, so 1 moves to t1 and t0 keeps −2^24. Two
			// chains (0→1→2→3→4 and 4→5→…→9) run interleaved.
			u.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (u.V0 >> 26);
			// The masked subtraction takes out of the limb exactly the part that was just carried
			// up, so the value is unchanged.
			t.V0 = t.V0 - (u.V0 & Top38Bits);
			u.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (u.V4 >> 26);
			t.V4 = t.V4 - (u.V4 & Top38Bits);
			u.V1 = t.V1 + 0x1000000L;
			t.V2 = t.V2 + (u.V1 >> 25);
			t.V1 = t.V1 - (u.V1 & Top39Bits);
			u.V5 = t.V5 + 0x1000000L;
			t.V6 = t.V6 + (u.V5 >> 25);
			t.V5 = t.V5 - (u.V5 & Top39Bits);
			u.V2 = t.V2 + 0x2000000L;
			t.V3 = t.V3 + (u.V2 >> 26);
			t.V2 = t.V2 - (u.V2 & Top38Bits);
			u.V6 = t.V6 + 0x2000000L;
			t.V7 = t.V7 + (u.V6 >> 26);
			t.V6 = t.V6 - (u.V6 & Top38Bits);
			u.V3 = t.V3 + 0x1000000L;
			t.V4 = t.V4 + (u.V3 >> 25);
			t.V3 = t.V3 - (u.V3 & Top39Bits);
			u.V7 = t.V7 + 0x1000000L;
			t.V8 = t.V8 + (u.V7 >> 25);
			t.V7 = t.V7 - (u.V7 & Top39Bits);
			// Limb 4 is carried a second time because the carry from limb 3 has just been added to
			// it.
			u.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (u.V4 >> 26);
			t.V4 = t.V4 - (u.V4 & Top38Bits);
			u.V8 = t.V8 + 0x2000000L;
			t.V9 = t.V9 + (u.V8 >> 26);
			t.V8 = t.V8 - (u.V8 & Top38Bits);
			// Carry out of limb 9 stands for multiples of 2^255, so it re-enters at limb 0 times
			// 19.
			u.V9 = t.V9 + 0x1000000L;
			t.V0 = t.V0 + (u.V9 >> 25) * 19L;
			t.V9 = t.V9 - (u.V9 & Top39Bits);
			// The ×19 carry can push limb 0 past its range again, so a final 0→1 step is needed.
			// Limb 1 may end slightly above 25 bits.
			u.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (u.V0 >> 26);
			t.V0 = t.V0 - (u.V0 & Top38Bits);

			// After the chain every limb fits in int, so narrowing drops no bits.
			h.V0 = (int)t.V0;
			h.V1 = (int)t.V1;
			h.V2 = (int)t.V2;
			h.V3 = (int)t.V3;
			h.V4 = (int)t.V4;
			h.V5 = (int)t.V5;
			h.V6 = (int)t.V6;
			h.V7 = (int)t.V7;
			h.V8 = (int)t.V8;
			h.V9 = (int)t.V9;
		}

		/// <summary>
		/// Squaring uses the same column layout as Mul but merges each cross pair f_i·f_j with
		/// f_j·f_i into one term. So 2 and 4 replace 1 and 2, and 76 replaces 38, which cuts the
		/// products from 100 to 55.
		/// </summary>
		internal static void FE25519_Sq(ref TSBFieldElement25519 h, TSBFieldElement25519 f) {
			TSBFieldElement25519_Ex t;

			// Example: f1·f9 appears twice, and each copy is worth 38, so 76. f5·f5 sits at
			// 128+128 = 256, giving 38.
			t.V0 = (long)f.V0 * (long)f.V0 + (long)f.V1 * (long)f.V9 * 76L + (long)f.V2 * (long)f.V8 * 38L + (long)f.V3 * (long)f.V7 * 76L + (long)f.V4 * (long)f.V6 * 38L + (long)f.V5 * (long)f.V5 * 38L;
			t.V1 = (long)f.V0 * (long)f.V1 * 2L + (long)f.V2 * (long)f.V9 * 38L + (long)f.V3 * (long)f.V8 * 38L + (long)f.V4 * (long)f.V7 * 38L + (long)f.V5 * (long)f.V6 * 38L;
			// f6·f6 sits at 153+153 = 306 = 255+51, which is limb 2's start, so it needs only 19.
			t.V2 = (long)f.V0 * (long)f.V2 * 2L + (long)f.V1 * (long)f.V1 * 2L + (long)f.V3 * (long)f.V9 * 76L + (long)f.V4 * (long)f.V8 * 38L + (long)f.V5 * (long)f.V7 * 76L + (long)f.V6 * (long)f.V6 * 19L;
			t.V3 = (long)f.V0 * (long)f.V3 * 2L + (long)f.V1 * (long)f.V2 * 2L + (long)f.V4 * (long)f.V9 * 38L + (long)f.V5 * (long)f.V8 * 38L + (long)f.V6 * (long)f.V7 * 38L;
			t.V4 = (long)f.V0 * (long)f.V4 * 2L + (long)f.V1 * (long)f.V3 * 4L + (long)f.V2 * (long)f.V2 + (long)f.V5 * (long)f.V9 * 76L + (long)f.V6 * (long)f.V8 * 38L + (long)f.V7 * (long)f.V7 * 38L;
			t.V5 = (long)f.V0 * (long)f.V5 * 2L + (long)f.V1 * (long)f.V4 * 2L + (long)f.V2 * (long)f.V3 * 2L + (long)f.V6 * (long)f.V9 * 38L + (long)f.V7 * (long)f.V8 * 38L;
			t.V6 = (long)f.V0 * (long)f.V6 * 2L + (long)f.V1 * (long)f.V5 * 4L + (long)f.V2 * (long)f.V4 * 2L + (long)f.V3 * (long)f.V3 * 2L + (long)f.V7 * (long)f.V9 * 76L + (long)f.V8 * (long)f.V8 * 19L;
			t.V7 = (long)f.V0 * (long)f.V7 * 2L + (long)f.V1 * (long)f.V6 * 2L + (long)f.V2 * (long)f.V5 * 2L + (long)f.V3 * (long)f.V4 * 2L + (long)f.V8 * (long)f.V9 * 38L;
			t.V8 = (long)f.V0 * (long)f.V8 * 2L + (long)f.V1 * (long)f.V7 * 4L + (long)f.V2 * (long)f.V6 * 2L + (long)f.V3 * (long)f.V5 * 4L + (long)f.V4 * (long)f.V4 + (long)f.V9 * (long)f.V9 * 38L;
			t.V9 = (long)f.V0 * (long)f.V9 * 2L + (long)f.V1 * (long)f.V8 * 2L + (long)f.V2 * (long)f.V7 * 2L + (long)f.V3 * (long)f.V6 * 2L + (long)f.V4 * (long)f.V5 * 2L;

			TSBFieldElement25519_Ex y = default;

			// Same rounding carry chain as in FE25519_Mul, in the same order and with the same
			// final fold of limb 9 into limb 0.
			y.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (y.V0 >> 26);
			t.V0 = t.V0 - (y.V0 & Top38Bits);
			y.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (y.V4 >> 26);
			t.V4 = t.V4 - (y.V4 & Top38Bits);
			y.V1 = t.V1 + 0x1000000L;
			t.V2 = t.V2 + (y.V1 >> 25);
			t.V1 = t.V1 - (y.V1 & Top39Bits);
			y.V5 = t.V5 + 0x1000000L;
			t.V6 = t.V6 + (y.V5 >> 25);
			t.V5 = t.V5 - (y.V5 & Top39Bits);
			y.V2 = t.V2 + 0x2000000L;
			t.V3 = t.V3 + (y.V2 >> 26);
			t.V2 = t.V2 - (y.V2 & Top38Bits);
			y.V6 = t.V6 + 0x2000000L;
			t.V7 = t.V7 + (y.V6 >> 26);
			t.V6 = t.V6 - (y.V6 & Top38Bits);
			y.V3 = t.V3 + 0x1000000L;
			t.V4 = t.V4 + (y.V3 >> 25);
			t.V3 = t.V3 - (y.V3 & Top39Bits);
			y.V7 = t.V7 + 0x1000000L;
			t.V8 = t.V8 + (y.V7 >> 25);
			t.V7 = t.V7 - (y.V7 & Top39Bits);
			y.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (y.V4 >> 26);
			t.V4 = t.V4 - (y.V4 & Top38Bits);
			y.V8 = t.V8 + 0x2000000L;
			t.V9 = t.V9 + (y.V8 >> 26);
			t.V8 = t.V8 - (y.V8 & Top38Bits);
			y.V9 = t.V9 + 0x1000000L;
			t.V0 = t.V0 + (y.V9 >> 25) * 19L;
			t.V9 = t.V9 - (y.V9 & Top39Bits);
			y.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (y.V0 >> 26);
			t.V0 = t.V0 - (y.V0 & Top38Bits);

			h.V0 = (int)t.V0;
			h.V1 = (int)t.V1;
			h.V2 = (int)t.V2;
			h.V3 = (int)t.V3;
			h.V4 = (int)t.V4;
			h.V5 = (int)t.V5;
			h.V6 = (int)t.V6;
			h.V7 = (int)t.V7;
			h.V8 = (int)t.V8;
			h.V9 = (int)t.V9;
		}

		/// <summary>
		/// Computes 2·f², with the same columns as FE25519_Sq.
		/// </summary>
		internal static void FE25519_Sq2(ref TSBFieldElement25519 h, TSBFieldElement25519 f) {
			TSBFieldElement25519_Ex t;

			t.V0 = (long)f.V0 * (long)f.V0 + (long)f.V1 * (long)f.V9 * 76L + (long)f.V2 * (long)f.V8 * 38L + (long)f.V3 * (long)f.V7 * 76L + (long)f.V4 * (long)f.V6 * 38L + (long)f.V5 * (long)f.V5 * 38L;
			t.V1 = (long)f.V0 * (long)f.V1 * 2L + (long)f.V2 * (long)f.V9 * 38L + (long)f.V3 * (long)f.V8 * 38L + (long)f.V4 * (long)f.V7 * 38L + (long)f.V5 * (long)f.V6 * 38L;
			t.V2 = (long)f.V0 * (long)f.V2 * 2L + (long)f.V1 * (long)f.V1 * 2L + (long)f.V3 * (long)f.V9 * 76L + (long)f.V4 * (long)f.V8 * 38L + (long)f.V5 * (long)f.V7 * 76L + (long)f.V6 * (long)f.V6 * 19L;
			t.V3 = (long)f.V0 * (long)f.V3 * 2L + (long)f.V1 * (long)f.V2 * 2L + (long)f.V4 * (long)f.V9 * 38L + (long)f.V5 * (long)f.V8 * 38L + (long)f.V6 * (long)f.V7 * 38L;
			t.V4 = (long)f.V0 * (long)f.V4 * 2L + (long)f.V1 * (long)f.V3 * 4L + (long)f.V2 * (long)f.V2 + (long)f.V5 * (long)f.V9 * 76L + (long)f.V6 * (long)f.V8 * 38L + (long)f.V7 * (long)f.V7 * 38L;
			t.V5 = (long)f.V0 * (long)f.V5 * 2L + (long)f.V1 * (long)f.V4 * 2L + (long)f.V2 * (long)f.V3 * 2L + (long)f.V6 * (long)f.V9 * 38L + (long)f.V7 * (long)f.V8 * 38L;
			t.V6 = (long)f.V0 * (long)f.V6 * 2L + (long)f.V1 * (long)f.V5 * 4L + (long)f.V2 * (long)f.V4 * 2L + (long)f.V3 * (long)f.V3 * 2L + (long)f.V7 * (long)f.V9 * 76L + (long)f.V8 * (long)f.V8 * 19L;
			t.V7 = (long)f.V0 * (long)f.V7 * 2L + (long)f.V1 * (long)f.V6 * 2L + (long)f.V2 * (long)f.V5 * 2L + (long)f.V3 * (long)f.V4 * 2L + (long)f.V8 * (long)f.V9 * 38L;
			t.V8 = (long)f.V0 * (long)f.V8 * 2L + (long)f.V1 * (long)f.V7 * 4L + (long)f.V2 * (long)f.V6 * 2L + (long)f.V3 * (long)f.V5 * 4L + (long)f.V4 * (long)f.V4 + (long)f.V9 * (long)f.V9 * 38L;
			t.V9 = (long)f.V0 * (long)f.V9 * 2L + (long)f.V1 * (long)f.V8 * 2L + (long)f.V2 * (long)f.V7 * 2L + (long)f.V3 * (long)f.V6 * 2L + (long)f.V4 * (long)f.V5 * 2L;

			// Doubling happens on the 64-bit sums before any carry, so one carry pass brings back
			// limbs that are one bit larger. Doubling after narrowing would need extra headroom.
			t.V0 += t.V0;
			t.V1 += t.V1;
			t.V2 += t.V2;
			t.V3 += t.V3;
			t.V4 += t.V4;
			t.V5 += t.V5;
			t.V6 += t.V6;
			t.V7 += t.V7;
			t.V8 += t.V8;
			t.V9 += t.V9;

			TSBFieldElement25519_Ex y = default;

			y.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (y.V0 >> 26);
			t.V0 = t.V0 - (y.V0 & Top38Bits);
			y.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (y.V4 >> 26);
			t.V4 = t.V4 - (y.V4 & Top38Bits);
			y.V1 = t.V1 + 0x1000000L;
			t.V2 = t.V2 + (y.V1 >> 25);
			t.V1 = t.V1 - (y.V1 & Top39Bits);
			y.V5 = t.V5 + 0x1000000L;
			t.V6 = t.V6 + (y.V5 >> 25);
			t.V5 = t.V5 - (y.V5 & Top39Bits);
			y.V2 = t.V2 + 0x2000000L;
			t.V3 = t.V3 + (y.V2 >> 26);
			t.V2 = t.V2 - (y.V2 & Top38Bits);
			y.V6 = t.V6 + 0x2000000L;
			t.V7 = t.V7 + (y.V6 >> 26);
			t.V6 = t.V6 - (y.V6 & Top38Bits);
			y.V3 = t.V3 + 0x1000000L;
			t.V4 = t.V4 + (y.V3 >> 25);
			t.V3 = t.V3 - (y.V3 & Top39Bits);
			y.V7 = t.V7 + 0x1000000L;
			t.V8 = t.V8 + (y.V7 >> 25);
			t.V7 = t.V7 - (y.V7 & Top39Bits);
			y.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (y.V4 >> 26);
			t.V4 = t.V4 - (y.V4 & Top38Bits);
			y.V8 = t.V8 + 0x2000000L;
			t.V9 = t.V9 + (y.V8 >> 26);
			t.V8 = t.V8 - (y.V8 & Top38Bits);
			y.V9 = t.V9 + 0x1000000L;
			t.V0 = t.V0 + (y.V9 >> 25) * 19L;
			t.V9 = t.V9 - (y.V9 & Top39Bits);
			y.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (y.V0 >> 26);
			t.V0 = t.V0 - (y.V0 & Top38Bits);

			h.V0 = (int)t.V0;
			h.V1 = (int)t.V1;
			h.V2 = (int)t.V2;
			h.V3 = (int)t.V3;
			h.V4 = (int)t.V4;
			h.V5 = (int)t.V5;
			h.V6 = (int)t.V6;
			h.V7 = (int)t.V7;
			h.V8 = (int)t.V8;
			h.V9 = (int)t.V9;
		}

		/// <summary>
		/// Multiplies f by the small constant 121666. Each limb product stays below about 2^43, so
		/// one carry pass over all limbs is enough, where Mul needs a second pass on some limbs.
		/// </summary>
		internal static void FE25519_Mul121666(ref TSBFieldElement25519 h, TSBFieldElement25519 f) {
			TSBFieldElement25519_Ex t, u = default;

			// The int limb is widened when multiplied by the long literal, so the product cannot
			// overflow 32 bits.
			t.V0 = f.V0 * 121666L;
			t.V1 = f.V1 * 121666L;
			t.V2 = f.V2 * 121666L;
			t.V3 = f.V3 * 121666L;
			t.V4 = f.V4 * 121666L;
			t.V5 = f.V5 * 121666L;
			t.V6 = f.V6 * 121666L;
			t.V7 = f.V7 * 121666L;
			t.V8 = f.V8 * 121666L;
			t.V9 = f.V9 * 121666L;

			// Odd limbs carry first, starting with limb 9 folded into limb 0 times 19, so the even
			// limbs receive those carries before they carry in turn.
			u.V9 = t.V9 + 0x1000000L;
			t.V0 = t.V0 + (u.V9 >> 25) * 19L;
			t.V9 = t.V9 - (u.V9 & Top39Bits);
			u.V1 = t.V1 + 0x1000000L;
			t.V2 = t.V2 + (u.V1 >> 25);
			t.V1 = t.V1 - (u.V1 & Top39Bits);
			u.V3 = t.V3 + 0x1000000L;
			t.V4 = t.V4 + (u.V3 >> 25);
			t.V3 = t.V3 - (u.V3 & Top39Bits);
			u.V5 = t.V5 + 0x1000000L;
			t.V6 = t.V6 + (u.V5 >> 25);
			t.V5 = t.V5 - (u.V5 & Top39Bits);
			u.V7 = t.V7 + 0x1000000L;
			t.V8 = t.V8 + (u.V7 >> 25);
			t.V7 = t.V7 - (u.V7 & Top39Bits);
			// Even limbs carry next. Limb 8 carries last into limb 9, and no second fold back into
			// limb 0 is done.
			u.V0 = t.V0 + 0x2000000L;
			t.V1 = t.V1 + (u.V0 >> 26);
			t.V0 = t.V0 - (u.V0 & Top38Bits);
			u.V2 = t.V2 + 0x2000000L;
			t.V3 = t.V3 + (u.V2 >> 26);
			t.V2 = t.V2 - (u.V2 & Top38Bits);
			u.V4 = t.V4 + 0x2000000L;
			t.V5 = t.V5 + (u.V4 >> 26);
			t.V4 = t.V4 - (u.V4 & Top38Bits);
			u.V6 = t.V6 + 0x2000000L;
			t.V7 = t.V7 + (u.V6 >> 26);
			t.V6 = t.V6 - (u.V6 & Top38Bits);
			u.V8 = t.V8 + 0x2000000L;
			t.V9 = t.V9 + (u.V8 >> 26);
			t.V8 = t.V8 - (u.V8 & Top38Bits);

			// Limbs now hold about 26 bits each and fit in int.
			h.V0 = (int)t.V0;
			h.V1 = (int)t.V1;
			h.V2 = (int)t.V2;
			h.V3 = (int)t.V3;
			h.V4 = (int)t.V4;
			h.V5 = (int)t.V5;
			h.V6 = (int)t.V6;
			h.V7 = (int)t.V7;
			h.V8 = (int)t.V8;
			h.V9 = (int)t.V9;
		}

	}

}
