/*
 * Precomputes tables of multiples of Curve448 group points for scalar multiplication, and adds a
 * few helpers for 25519 field elements and precomputed points. TElFixedBaseTable448 wraps one base
 * point, kept in affine, extensible and twisted extensible forms. It builds three tables only when
 * asked, each under the global lock: a signed comb table with two scalar adjustment values, a
 * table of odd multiples for wNAF, and 448 successive doublings. SC448_ScheduleScalarForCombs
 * checks a scalar against the comb geometry stored in a table and converts it to signed window
 * form. SC448_RecodeWnaf and SC448_PrepareWnafTable produce the digit schedule and odd-multiple
 * table for variable-time multiplication. Two process-wide table objects, one per base point, are
 * created lazily and registered for destruction.
 */
using System;

using SBUtils;
using SBConstants;
namespace SBEdMath
{
	public partial class __Global
	{

		internal static void GE448_ConstantTimeLookupTwistedNiels(ref TSBGroupElement448_TwistedNiels OutP, TSBGroupElement448_TwistedNiels[] InP, int inidx, int nin, int idx)
		{
			// A selector at or past nin yields the zero element rather than reading outside the
			// nin entries; every entry is read and conditionally swapped in, so access timing does
			// not depend on idx.
			TSBGroupElement448_TwistedNiels tmp = new TSBGroupElement448_TwistedNiels();
			uint d, swap;
			GE448_TwistedNiels_Zero(ref OutP);
			for (int i = 0; i < nin; i++)
			{
				// tmp is a copy, so the swap below changes only OutP and this scratch value, never
				// the table entry.
				GE448_TwistedNiels_Copy(ref tmp, InP[inidx + i]);
				d = (uint)(i ^ idx);
				// swap is 1 only when i equals idx. For d = 0, d | (0 - d) is 0, its top bit is 0,
				// and the XOR gives 1. For any nonzero d, one of d and 0 - d has the top bit set,
				// giving 0. Example: i = 3, idx = 3 gives swap 1; i = 2, idx = 3 gives d = 1, and
				// 1 | 0xFFFFFFFF has top bit 1, so swap is 0.
				swap = ((d | (0u - d)) >> 31) ^ 1u;
				FE448_CondSwap(ref OutP.A, ref tmp.A, swap);
				FE448_CondSwap(ref OutP.B, ref tmp.B, swap);
				FE448_CondSwap(ref OutP.C, ref tmp.C, swap);
			}
		}

		/// <summary>
		/// Returns 0xFFFFFFFF after writing scalar2. It returns 0 without touching scalar2 when FN,
		/// FT and FS are not all at least 1, or when their product is smaller than nbits. The input
		/// is copied before masking, so the caller's array stays unchanged; it must hold at least
		/// ceil(nbits / 32) words.
		/// </summary>
		internal static uint SC448_ScheduleScalarForCombs(ref uint[] scalar2, uint[] scalar, int nbits, TElFixedBaseTable448 table)
		{
			int ii, nWords, totalWords, ndig;
			uint[] scalarReduced = null;
			nWords = table.FN;
			ndig = table.FT;
			totalWords = table.FS;
			uint result;
			// FN, FT and FS are still 0 until PrecomputeTwistedFixedBase accepts its arguments, so
			// a table whose comb data was never built is refused here as well.
			if (nWords * ndig * totalWords < nbits || nWords < 1 || ndig < 1 || totalWords < 1)
			{
				result = 0;
				return result;
			}
			// ndig and totalWords are reused here as word counts. For nbits = 446, ndig = (446 +
			// 31) / 32 = 14. totalWords is raised to SCALAR448_WORDS if that is larger, and the
			// extra words are zero-filled below.
			ndig = (nbits + 32 - 1) / 32;
			totalWords = ndig;
			if (totalWords < SCALAR448_WORDS)
			{
				totalWords = SCALAR448_WORDS;
			}
			SBUtils.__Global.SetLength(ref scalarReduced, totalWords);
			for (ii = 0; ii < ndig; ii++)
			{
				scalarReduced[ii] = scalar[ii];
			}
			if (ii > 0 && nbits % 32 > 0)
			{
				// Clears the bits at and above nbits in the top word. For nbits = 446, 446 % 32 =
				// 30 and the mask is (1 << 30) - 1, keeping bits 0 to 29.
				scalarReduced[ii - 1] &= (uint)((1 << (nbits % 32)) - 1); // Do not mutate input
			}
			for (; ii < totalWords; ii++)
			{
				scalarReduced[ii] = 0;
			}
			// FScalarAdjustments is filled by PrecomputeTwistedFixedBase together with FN, FT and
			// FS.
			SC448_ConvertToSignedWindowForm(ref scalar2, scalarReduced, totalWords, table.FScalarAdjustments, SCALAR448_WORDS);
			result = 0xFFFFFFFF;
			return result;
		}

		/// <summary>
		/// Scans the scalar from bit nbits - 1 down to bit 0, keeping a running signed value. Once
		/// its magnitude reaches 2 &lt;&lt; tableBits, an odd addend is emitted with the bit
		/// position where it applies, meaning "add AddEnd times 2^Power". Example with tableBits =
		/// 0, scalar 3 and nbits = 2: bit 1 gives val = 1; bit 0 gives val = 3, which is at least
		/// 2. So sval = 2, val = -1, one trailing zero is stripped, and Power 2, AddEnd 1 is
		/// emitted. The leftover -1 gives Power 0, AddEnd -1, and 4 - 1 = 3.
		/// </summary>
		internal static int SC448_RecodeWnaf(TSBScalarMultVarTimeControl448[] control, uint[] scalar, int nbits, int tableBits)
		{
			int ii, hi;
			int val = 0;
			int bit, sval;
			int outidx = 0, ni, windex;

			hi = nbits - 1;
			windex = 0;
			if (hi >= windex)
			{
				// windex becomes -1, so the do-while stops after processing bit 0. When nbits is 0
				// the loop is skipped and only the terminator is written.
				windex--;
				do
				{
					bit = (int)((scalar[hi / 32] >> (hi % 32)) & 1);
					val = 2 * val + bit;
					if (val >= (2 << tableBits) || val <= (-1 - (2 << tableBits)))
					{
						// sval = (val + 1) >> 1 rounds val / 2 upward, and val keeps the remainder
						// as 0 or -1, so 2 * sval + val equals the old val. Example: val = -5
						// gives sval = -2 and val = -1.
						sval = (val + 1) >> 1;
						val = -(val & 1);
						// Trailing zero bits of sval are moved into the position, so AddEnd is
						// always odd. Power = ii + 1 accounts for the factor 2 taken out above.
						for (ii = hi; (sval & 1) == 0; ii++)
						{
							sval >>= 1;
						}
						control[outidx].Power = ii + 1;
						control[outidx].AddEnd = sval;
						outidx++;
					}
					hi--;
				}
				while (hi != windex);
			}
			/* Consume the leftover bits */
			if (val != 0)
			{
				// Any nonzero remainder, including a -1 left by the last emission, becomes a final
				// entry at bit 0 after its trailing zeros are stripped.
				for (ii = 0; (val & 1) == 0; ii++)
				{
					val >>= 1;
				}
				control[outidx].Power = ii;
				control[outidx].AddEnd = val;
				outidx++;
			}
			// A Power of -1 marks the end of the list. The returned count is the terminator's
			// index, so control needs one slot more than the number of entries.
			control[outidx].Power = -1;
			control[outidx].AddEnd = 0;
			/* Return top initialized index */
			ni = outidx;
			return ni;
		}

		/// <summary>
		/// Fills output[0] to output[2^tbits - 1] with the odd multiples P, 3P, 5P and so on of the
		/// point in working, in projective Niels form; for tbits = 2 that is P, 3P, 5P, 7P. working
		/// is changed: it ends as the last multiple, or stays P when tbits is 0.
		/// </summary>
		internal static void SC448_PrepareWnafTable(TSBGroupElement448_TwistedProjectiveNiels[] output, ref TSBGroupElement448_TwistedExtensible working, int tbits)
		{
			TSBGroupElement448_TwistedProjectiveNiels twice_working = default(TSBGroupElement448_TwistedProjectiveNiels);
			int ii, buflen;

			GE448_TwistedExtensibleToTwistedPNiels(ref output[0], working);
			if (tbits == 0)
			{
				return;
			}
			GE448_DoubleTwistedExtensible(ref working); // .Z is used as scratch
			// 2P is kept so that each later step adds it once, moving from one odd multiple to the
			// next.
			GE448_TwistedExtensibleToTwistedPNiels(ref twice_working, working);
			GE448_AddTwistedPNielsToTwistedExtensible(ref working, output[0]);
			GE448_TwistedExtensibleToTwistedPNiels(ref output[1], working);
			buflen = (1 << tbits) - 1;
			ii = 2;
			if (ii <= buflen)
			{
				buflen += 1;
				do
				{
					GE448_AddTwistedPNielsToTwistedExtensible(ref working, twice_working);
					GE448_TwistedExtensibleToTwistedPNiels(ref output[ii], working);
					ii++;
				}
				while (ii != buflen);
			}
		}

		/// <summary>
		/// Recodes the 256-bit little-endian scalar in a (32 bytes) into 256 signed digits in r.
		/// The sum of r[i] * 2^i equals the scalar as long as no carry runs past r[255]. First
		/// every bit becomes a digit of 0 or 1. Then each nonzero digit absorbs later nonzero
		/// digits up to 6 places away while staying within -15 to 15, which leaves isolated odd
		/// digits. r must already have 256 entries.
		/// </summary>
		private static void Slide(ref sbyte[] r, byte[] a)
		{
			int i;
			int j;
			int k;
			int rEnd = 256 - 1;
			i = 0;
			if (i <= rEnd)
			{
				rEnd += 1;
				do
				{
					r[i] = (sbyte)(1 & (a[i >> 3] >> (i & 7)));
					i++;
				}
				while (i != rEnd);
			}
			rEnd = 256 - 1;
			i = 0;
			if (i <= rEnd)
			{
				rEnd += 1;
				do
				{

					if (r[i] != 0)
					{
						j = 1;
						while (j <= 6 && i + j < 256)
						{
							if (r[i + j] != 0)
							{
								// Example: r[0] = 1 and r[1] = 1 merge into r[0] = 3. With r[0] =
								// 1 and r[4] = 1, 1 + 16 exceeds 15, so the next branch sets r[0]
								// = -15 and carries into position 4, making its 1 a 2 at position
								// 5: -15 + 32 = 17.
								if (r[i] + (r[i + j] << j) <= 15)
								{
									r[i] = (sbyte)(r[i] + (sbyte)(r[i + j] << j));
									r[i + j] = 0;
								}
								else if (r[i] - (r[i + j] << j) >= -15)
								{
									r[i] = (sbyte)(r[i] - (sbyte)(r[i + j] << j));
									int rIIntoX = 256 - 1;
									k = i + j;
									if (k <= rIIntoX)
									{
										rIIntoX += 1;
										do
										{
											// Binary carry: ones turn to zero up to the first zero
											// digit, which becomes 1. A carry beyond index 255 is
											// dropped.
											if (r[k] == 0)
											{
												r[k] = 1;
												break;
											}
											r[k] = 0;
											k++;
										}
										while (k != rIIntoX);
									}
								}
								else
								{
									// Neither merging nor subtracting stays within -15 to 15, so
									// the scan for this digit stops; later digits get their own
									// turn.
									break;
								}
							}
							j++;
						}
					}
					i++;
				}
				while (i != rEnd);
			}
		}

		private struct TLimbBytes
		{
			public Byte[] s;
		}

		/// <summary>
		/// Writes the low 7 bytes of Limb into a.s[Pos] to a.s[Pos + 6], least significant first.
		/// The eighth byte is discarded, so values of 2^56 or more lose their top byte. Example:
		/// Limb = 0x0102 writes 0x02, 0x01, then five zeros.
		/// </summary>
		private static void WriteLimb(ref TLimbBytes a, ulong Limb, int Pos)
		{
			int i;
			int limbEnd = 7 - 1;
			i = 0;
			if (i <= limbEnd)
			{
				limbEnd += 1;
				do
				{
					a.s[Pos + i] = (byte)Limb;
					Limb >>= 8;
					i++;
				}
				while (i != limbEnd);
			}
		}

		/// <summary>
		/// Applies FE25519_CondMov with the same flag b to all three coordinates, so they all
		/// follow one decision.
		/// </summary>
		private static void Precomp_CondMov(ref TSBGroupElement25519_Precomp t, TSBGroupElement25519_Precomp u, int b)
		{
			FE25519_CondMov(ref t.YplusX, u.YplusX, b);
			FE25519_CondMov(ref t.YminusX, u.YminusX, b);
			FE25519_CondMov(ref t.xy2d, u.xy2d, b);
		}

		/// <summary>
		/// uPos counts table entries. Each entry spans 3 * 10 = 30 positions, with YplusX at offset
		/// 0, YminusX at 10 and xy2d at 20; entry 2, for instance, starts at 60.
		/// </summary>
		private static void Precomp_CondMovFromTable(ref TSBGroupElement25519_Precomp t, int uPos, int b)
		{
			uPos *= 3 * 10;
			FE25519_CondMovPrecomp(ref t.YplusX, uPos, b);
			FE25519_CondMovPrecomp(ref t.YminusX, uPos + 10, b);
			FE25519_CondMovPrecomp(ref t.xy2d, uPos + 20, b);
		}

	}

	/// <summary>
	/// Holds one base point and its lazily built tables. Each table field is filled only by its
	/// Precompute method, and the Require methods build each table at most once across threads.
	/// Code that reads a table should call the matching Require method first.
	/// </summary>
	public class TElFixedBaseTable448 : SBBaseClasses.TSBDisposableBase
	{
		protected internal TSBGroupElement448_Affine FBasePoint;
		protected internal TSBGroupElement448_Extensible FExtBasePoint;
		protected internal TSBGroupElement448_TwistedExtensible FTwExtBasePoint;
		protected internal TSBGroupElement448_TwistedNiels[] FTwistedNielsTable;
		/// <summary>
		/// Two 14-word values, at offsets 0 and 14; PrecomputeTwistedFixedBase decides which slot
		/// gets which.
		/// </summary>
		protected internal uint[] FScalarAdjustments;
		protected internal TSBGroupElement448_TwistedNiels[] FWnaf;
		/// <summary>
		/// The window width FWnaf was built with; that table has 1 &lt;&lt; FWnafBitsPre entries.
		/// </summary>
		protected internal int FWnafBitsPre;
		protected internal int FN;
		protected internal int FT;
		protected internal int FS;
		/// <summary>
		/// Entry i is the base point doubled i times, in extensible form.
		/// </summary>
		protected internal TSBGroupElement448_Extensible[] FDoubleExtensibleTable;

		private static int Length(Array A)
		{
			return (A == null) ? 0 : A.Length;
		}

		/// <summary>
		/// Double-checked: the first test skips the lock once the table exists. The second test,
		/// inside the lock, stops a thread that waited from building the table again.
		/// </summary>
		protected internal void RequireTwistedFixedBase()
		{
			TElFixedBaseTable448 inst = this;
			if (Length(inst.FTwistedNielsTable) == 0)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (Length(inst.FTwistedNielsTable) == 0)
					{
						// 8 * 4 * 14 = 448, which covers the 446-bit minimum checked in
						// PrecomputeTwistedFixedBase. The result is not checked.
						uint dummy = inst.PrecomputeTwistedFixedBase(8/*N*/, 4/*T*/, 14/*S*/);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		protected internal void RequireTwistedFixedBaseWnaf()
		{
			TElFixedBaseTable448 inst = this;
			if (Length(inst.FWnaf) == 0)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (Length(inst.FWnaf) == 0)
					{
						// A width of 5 gives 32 entries, the odd multiples B through 63B.
						bool dummy= inst.PrecomputeTwistedFixedBaseWnaf(5);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		protected internal void RequireDoubleExtensibleTable()
		{
			TElFixedBaseTable448 inst = this;
			if (Length(inst.FDoubleExtensibleTable) == 0)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (Length(inst.FDoubleExtensibleTable) == 0)
					{
						inst.PrecomputeDoubleExtensibleTable();
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		/// <summary>
		/// Builds the signed comb table: n combs of t teeth each, with the teeth s doublings apart,
		/// so tooth j of comb i stands for 2^(s * (j + t * i)) times the base point. For each comb,
		/// all 2^(t-1) sign choices for teeth 0 to t-2 are enumerated in Gray-code order; the last
		/// tooth is always positive. Each step adds or subtracts twice one tooth. The Z coordinates
		/// are then inverted together and every entry is normalized. Returns 0 when the arguments
		/// are rejected.
		/// </summary>
		protected internal uint PrecomputeTwistedFixedBase(int n, int t, int s)
		{
			uint result = 0;
			TSBGroupElement448_TwistedExtensible cur = default(TSBGroupElement448_TwistedExtensible);
			TSBGroupElement448_TwistedExtensible working = default(TSBGroupElement448_TwistedExtensible);
			TSBGroupElement448_TwistedProjectiveNiels twopow = default(TSBGroupElement448_TwistedProjectiveNiels);
			TSBGroupElement448_TwistedProjectiveNiels[] twopows = null; //[T-1];
			TSBFieldElement448[] zs = null; //[N<<(T-1)];
			TSBFieldElement448[] invzs = null; //[N<<(T-1)];
			TSBGroupElement448_TwistedNiels[] multiples = null; //[N<<(T-1)];
			uint[] zero = null;
			TSBFieldElement448 output = default(TSBFieldElement448);
			int i, j, uptri, b, k, TN;
			int adjustmentIndex, adjustmentPosition;
			// n * t * s is the number of scalar bits the combs span, and it must be at least 446.
			if (n < 1 || t < 1 || s < 1 || (n * t * s < 446))
			{
				result = 0;
				return result;
			}
			if (Length(__Global.G_Curve448_PrimeOrder.PrimeLow) == 0)
			{ // Need to avoid locking once we know it is initialized
				__Global.InitializeCurve448Order();
			}

			FN = n;
			FT = t; FS = s;

			__Global.GE448_TwistedExtensible_Copy(ref cur, FTwExtBasePoint);

			twopows = new TSBGroupElement448_TwistedProjectiveNiels[t - 1];
			zs = new TSBFieldElement448[n << (t - 1)];
			invzs = new TSBFieldElement448[n << (t - 1)];
			multiples = new TSBGroupElement448_TwistedNiels[n << (t - 1)];

			SBUtils.__Global.SetLength(ref FScalarAdjustments, 14 * 2); // 2 possibilities
			// zero gets (n * t * s) / 32 + 1 words, all set to ones; for 8, 4, 14 that is 15
			// words.
			zero = new uint[(n * t * s) / 32 + 1];
			{
				TN = (n * t * s) / 32;
				i = 0;
				if (i <= TN)
				{
					TN += 1;
					do
					{
						zero[i] = 0xFFFFFFFF;
						i++;
					} while (i != TN);
				}
			}
			// For n * t * s = 448, 448 % 32 = 0, so the top word gains 1 and wraps to 0, leaving
			// 2^448 - 1 in the words below. This value is then reduced against the curve order.
			zero[(n * t * s) / 32] += (uint)(1 << ((n * t * s) % 32));
			__Global.SC448_BarrettReduce(ref zero, (n * t * s) / 32 + 1, 0, __Global.G_Curve448_PrimeOrder);
			// The low bit of the reduced value picks the slots. If it is odd, the value goes to
			// offset 14 and the derived value to offset 0; if it is even, the other way round.
			adjustmentIndex = 14 * ((int)zero[0] & 1);
			adjustmentPosition = 14 * ((int)~zero[0] & 1);
			// TN ends at 14, so all 14 words of the reduced value are copied.
			TN = 14 - 1;
			i = 0;
			if (i < TN)
			{
				TN += 1;
				do
				{
					FScalarAdjustments[adjustmentIndex + i] = zero[i];
					i++;
				} while (i != TN);
			}
			// The other slot receives the result of SC448_SubNrExtPacked on the reduced value and
			// the order's low words. When PrimeShift is positive, 2^PrimeShift is then added to
			// word WordsCount - 1.
			__Global.SC448_SubNrExtPacked(ref FScalarAdjustments, adjustmentPosition, zero, 14, __Global.G_Curve448_PrimeOrder.PrimeLow, __Global.G_Curve448_PrimeOrder.LowWordsCount, 0xFFFFFFFF);
			if (__Global.G_Curve448_PrimeOrder.PrimeShift > 0)
			{
				FScalarAdjustments[adjustmentPosition + __Global.G_Curve448_PrimeOrder.WordsCount - 1] += 1u << (int)__Global.G_Curve448_PrimeOrder.PrimeShift;
			}
			TN = n - 1;
			i = 0;
			if (i <= TN)
			{
				TN += 1;
				do
				{
					// Makes working the sum of comb i's t teeth, advancing cur by s doublings
					// after each tooth. twopows[j] saves tooth j doubled once, which is the amount
					// that flips that tooth's sign.
					int multiplesEnd = t - 1;
					j = 0;
					if (j <= multiplesEnd)
					{
						multiplesEnd += 1;
						do
						{
							if (j > 0)
							{
								__Global.GE448_TwistedExtensibleToTwistedPNiels(ref twopow, cur);
								__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref working, twopow);
							}
							else
							{
								__Global.GE448_TwistedExtensible_Copy(ref working, cur);
							}
							// No doublings are needed after the very last tooth, so the loop stops
							// before doubling cur.
							if (j == (t - 1) && i == (n - 1))
							{
								break;
							}
							__Global.GE448_DoubleTwistedExtensible(ref cur);
							if (j < (t - 1))
							{
								__Global.GE448_TwistedExtensibleToTwistedPNiels(ref twopows[j], cur);
							}
							// One doubling was done above, so s - 1 more make s in all. After comb
							// i's last tooth, cur is already the first tooth of comb i + 1.
							int sIIntoX = s - 2;
							k = 0;
							if (k <= sIIntoX)
							{
								sIIntoX += 1;
								do
								{
									__Global.GE448_DoubleTwistedExtensible(ref cur);
									k++;
								}
								while (k != sIIntoX);
							}
							j++;
						}
						while (j != multiplesEnd);
					}
					j = 0;
					while (true)
					{
						// uptri is the Gray code of j; a set bit b means tooth b is currently
						// negative. The entry index is comb i's top index XOR uptri. Block i
						// therefore holds indices i * 2^(t-1) through (i + 1) * 2^(t-1) - 1, with
						// the all-positive sum at the top.
						uptri = j ^ (j >> 1);
						b = ((i + 1) << (t - 1)) - 1 ^ (uptri);

						__Global.GE448_TwistedExtensibleToTwistedPNiels(ref twopow, working);
						__Global.GE448_TwistedNiels_Copy(ref multiples[b], twopow.N);
						__Global.FE448_Copy(ref zs[b], twopow.Z);
						if (j >= (1 << (t - 1)) - 1)
						{
							break;
						}
						// Gray codes of j and j + 1 differ in one bit, and this loop finds its
						// position b. Example: j = 1 gives codes 1 and 3, XOR 2, so b = 1.
						int bTriUptri = j + 1 ^ (j + 1) >> 1 ^ uptri;
						b = 0;
						while (bTriUptri > 1)
						{
							bTriUptri >>= 1;
							b++;
						}
						// If bit b is set in the old code, tooth b was negative, so adding twice
						// the tooth makes it positive. Otherwise subtracting twice the tooth makes
						// it negative.
						if ((uptri & (1 << (b))) > 0)
						{
							__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref working, twopows[b]);
						}
						else
						{
							__Global.GE448_SubTwistedPNielsFromTwistedExtensible(ref working, twopows[b]);
						}
						j++;
					}
					i++;
				}
				while (i != TN);
			}
			// One batched inversion gives every 1/Z. Multiplying A, B and C by it and fully
			// reducing stores each entry normalized.
			__Global.FE448_SimultaneousInvert(ref invzs, zs, n << (t - 1));
			TN = (n << (t - 1)) - 1;
			i = 0;
			if (i <= TN)
			{
				TN += 1;
				do
				{
					__Global.FE448_Mul(ref output, multiples[i].A, invzs[i]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref multiples[i].A, output);
					__Global.FE448_Mul(ref output, multiples[i].B, invzs[i]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref multiples[i].B, output);
					__Global.FE448_Mul(ref output, multiples[i].C, invzs[i]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref multiples[i].C, output);
					i++;
				}
				while (i != TN);
			}
			// Assigned only after every entry is normalized, which the outer Length check in
			// RequireTwistedFixedBase depends on.
			FTwistedNielsTable = multiples;

			// The result is the bitwise complement of FE448_IsZero on the first inverse.
			result = ~__Global.FE448_IsZero(invzs[0]);
			return result;
		}

		/// <summary>
		/// Builds 1 &lt;&lt; tbits odd multiples of the base point (B, 3B, 5B and so on), as
		/// SC448_PrepareWnafTable does. It then normalizes them with one batched inversion of their
		/// Z coordinates before publishing the array in FWnaf. Always returns true.
		/// </summary>
		protected internal bool PrecomputeTwistedFixedBaseWnaf(int tbits)
		{
			bool result = false;
			TSBFieldElement448[] zs = null;//[1<<tbits]
				TSBFieldElement448[] invzs = null;//[1<<tbits]
				TSBGroupElement448_TwistedExtensible cur = default(TSBGroupElement448_TwistedExtensible);
				TSBGroupElement448_TwistedProjectiveNiels twice_working = default(TSBGroupElement448_TwistedProjectiveNiels);
			TSBGroupElement448_TwistedProjectiveNiels working = default(TSBGroupElement448_TwistedProjectiveNiels);
			TSBFieldElement448 output = default(TSBFieldElement448);
			int ii, buflen;

			FWnafBitsPre = tbits;
			TSBGroupElement448_TwistedNiels[] wnaf = new TSBGroupElement448_TwistedNiels[1 << tbits];
			zs = new TSBFieldElement448[1 << tbits];
			invzs = new TSBFieldElement448[1 << tbits];
			__Global.GE448_TwistedExtensible_Copy(ref cur, FTwExtBasePoint);
			__Global.GE448_TwistedExtensibleToTwistedPNiels(ref working, cur);
			__Global.FE448_Copy(ref zs[0], working.Z);
			__Global.GE448_TwistedNiels_Copy(ref wnaf[0], working.N);

			if (tbits > 0)
			{
				// cur becomes 2B, which is kept as twice_working, and adding B gives 3B for entry
				// 1. Each loop pass then adds 2B to reach the next odd multiple.
				__Global.GE448_DoubleTwistedExtensible(ref cur); // cur.Z used as scratch
				__Global.GE448_TwistedExtensibleToTwistedPNiels(ref twice_working, cur);
				__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref cur, working);
				__Global.GE448_TwistedExtensibleToTwistedPNiels(ref working, cur);
				__Global.FE448_Copy(ref zs[1], working.Z);
				__Global.GE448_TwistedNiels_Copy(ref wnaf[1], working.N);

				buflen = (1 << tbits) - 1;
				ii = 2;
				if (ii <= buflen)
				{
					buflen++;
					do
					{
						__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref cur, twice_working);
						__Global.GE448_TwistedExtensibleToTwistedPNiels(ref working, cur);
						__Global.FE448_Copy(ref zs[ii], working.Z);
						__Global.GE448_TwistedNiels_Copy(ref wnaf[ii], working.N);
						ii++;
					}
					while (ii != buflen);
				}
			}

			__Global.FE448_SimultaneousInvert(ref invzs, zs, 1 << tbits);
			buflen = (1 << tbits) - 1;
			ii = 0;
			if (ii <= buflen)
			{
				buflen++;
				do
				{
					__Global.FE448_Mul(ref output, wnaf[ii].A, invzs[ii]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref wnaf[ii].A, output);
					__Global.FE448_Mul(ref output, wnaf[ii].B, invzs[ii]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref wnaf[ii].B, output);
					__Global.FE448_Mul(ref output, wnaf[ii].C, invzs[ii]);
					__Global.FE448_StrongReduce(ref output);
					__Global.FE448_Copy(ref wnaf[ii].C, output);
					ii++;
				}
				while (ii != buflen);
			}
			// Published only after normalization, which the Length check in
			// RequireTwistedFixedBaseWnaf relies on.
			FWnaf = wnaf;
			result = true;
			return result;
		}

		/// <summary>
		/// Entry i holds the base point doubled i times, for i from 0 to 447. Returns at once if
		/// the table is already present.
		/// </summary>
		protected internal void PrecomputeDoubleExtensibleTable()
		{
			TSBGroupElement448_Extensible cur = default(TSBGroupElement448_Extensible);
			int i;

			if (Length(FDoubleExtensibleTable) != 0)
			{
				return;
			}
			__Global.GE448_Extensible_Copy(ref cur, FExtBasePoint);
			TSBGroupElement448_Extensible[] doubles = new TSBGroupElement448_Extensible[448];
			__Global.GE448_Extensible_Copy(ref doubles[0], cur);
			int arLastRIntoL = Length(doubles) - 1;
			i = 1;
			if (i <= arLastRIntoL)
			{
				arLastRIntoL++;
				do
				{
					__Global.GE448_DoubleExtensible(ref cur);
					__Global.GE448_Extensible_Copy(ref doubles[i], cur);
					i++;
				}
				while (i != arLastRIntoL);
			}
			FDoubleExtensibleTable = doubles;
		}

		/// <summary>
		/// No table is built here; each waits for its Require method.
		/// </summary>
		public TElFixedBaseTable448(TSBGroupElement448_Affine BasePoint)
		{
			__Global.GE448_Affine_Copy(ref FBasePoint, BasePoint);
			__Global.GE448_AffineToExtensible(ref FExtBasePoint, BasePoint);
			__Global.GE448_TwistEven(ref FTwExtBasePoint, FExtBasePoint);
		}
		/// <summary>
		/// Dropping the references lets the tables be collected; only FScalarAdjustments is passed
		/// to ReleaseArray.
		/// </summary>
		public override void Destroy()
		{
			FTwistedNielsTable = null;
			FWnaf = null;
			FDoubleExtensibleTable = null;
			SBUtils.__Global.ReleaseArray(ref FScalarAdjustments);
			base.Destroy();
		}
		/// <summary>
		/// Returns the shared table object for the point GE448_BasePoint gives, creating it once
		/// under the global lock. Its tables are still built lazily by the Require methods.
		/// </summary>
		public static TElFixedBaseTable448 GetInstance()
		{
			TSBGroupElement448_Affine basepoint = default(TSBGroupElement448_Affine);
			if (__Global.G_FixedBaseTable448 == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (__Global.G_FixedBaseTable448 == null)
					{
						__Global.GE448_BasePoint(ref basepoint);
						__Global.G_FixedBaseTable448 = new TElFixedBaseTable448(basepoint);
						SBUtils.__Global.RegisterGlobalObject(__Global.G_FixedBaseTable448); // registers destructor
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElFixedBaseTable448 result = __Global.G_FixedBaseTable448;
			return result;
		}
		/// <summary>
		/// Same pattern as GetInstance, with a separate shared object for the point from
		/// GE448_BasePoint_Goldilocks.
		/// </summary>
		public static TElFixedBaseTable448 GetGoldilocksInstance()
		{
			TSBGroupElement448_Affine basepoint = default(TSBGroupElement448_Affine);
			if (__Global.G_FixedBaseTable448_Goldilocks == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (__Global.G_FixedBaseTable448_Goldilocks == null)
					{
						__Global.GE448_BasePoint_Goldilocks(ref basepoint);
						__Global.G_FixedBaseTable448_Goldilocks = new TElFixedBaseTable448(basepoint);
						SBUtils.__Global.RegisterGlobalObject(__Global.G_FixedBaseTable448_Goldilocks); // registers destructor
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElFixedBaseTable448 result = __Global.G_FixedBaseTable448_Goldilocks;
			return result;
		}
	}

	public class Unit : __Global
	{
		public Unit()
		{
			;
		}
	}
}
namespace SBEdMath
{
	using SBUtils;
	using SBStrUtils;
	using SBConstants;

	/// <summary>
	/// Exception type for this unit; every constructor passes its arguments unchanged to
	/// ESecureBlackboxError.
	/// </summary>
	public class EElEdError : SBBaseClasses.ESecureBlackboxError
	{
		public EElEdError(string AMessage) : base(AMessage)
		{
		}

		public EElEdError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElEdError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElEdError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElEdError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElEdError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
