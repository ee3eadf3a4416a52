/*
 * Multiplies and deserializes scalars modulo a Barrett prime, and multiplies points of the 448-bit
 * curve group by scalars. Scalars are little-endian arrays of 32-bit words. The point routines are
 * a plain double-and-add, a per-bit fixed-base table sum, a signed 5-bit window over 16 odd
 * multiples, a comb over a prepared table, and a variable-time wNAF walk that combines two
 * scalars. Each fixed-base method calls the table's matching Require method before reading it. The
 * group and field steps are shared static helpers of __Global.
 */
using SBConstants;
using SBBaseEC;
using SBHashFunction;
using SBRandom;
using SBUtils;
using SBSHA2;
using SBXMLEC;
using SBCustomCertStorage;
using SBMessages;
using SBECUtils;
using SBASN1Tree;
using SBX509;
using SBSecretSharing;
using SBPasswordBasedEncryption;
using SBBaseClasses;
using SBConstantTime;
using SBERInteger;
using SBERMetaElement;
using SBConverter;
using SBBits;
using SBMD5;
using SBEIAMessageDigest;
using SBHMAC;
using SBHKDF;
using SBKDFUtils;
using SBXMLDSig;
using SBB64Encoding;
using SBCryptoProvider;
using SBXMLDefs;
using SBDecMath;
using SBStrUtils;
using SBAlgAgilityCrypto;
using SBCrypto;
using SBB58Encoding;
namespace SBEdMath
{
	/// <summary>
	/// Common declarations and methods.
	/// </summary>
	public partial class __Global
	{
		//Barrett reduction internal method. Multiply the two numbers a and b,
		//reduce the result modulo the prime, and add (doMac=1) or discard (doMac=0) the
		//existing value of the result.
		//Any additional high words of a or prime will be assumed to be zero:
		//however if doMac is true, then nwords_accum words of the accum will
		//be taken into account when doing the addition.
		//"accum" might point to the same place as "a" or "b", but "accum" must point
		//to nwords_accum words and "a" must to max(nwords_a, prime->words), etc.
		//Assumes that b <= prime.
		internal static void SC448_BarrettMulOrMac(ref uint[] accum, int nwords_accum, uint[] a, int nwords_a, uint[] b, int nwords_b, TSBBarrettPrime prime, uint doMac)
		{
			uint[] tmp = null;
			int i = 0;
			int j = 0;
			int nwords_tmp = 0;
			uint hi = 0;
			uint carry = 0;
			{
				// The buffer is the larger of a's length and the prime's, plus one word; when
				// accumulating it grows to nwords_accum if that is longer, so every word of accum
				// can be added. For example, a 14-word a and prime give 15 words.
				if (nwords_a > prime.WordsCount)
				{
					nwords_tmp = nwords_a;
				}
				else
				{
					nwords_tmp = prime.WordsCount;
				}
			}
			nwords_tmp = nwords_tmp + 1;
			if (nwords_tmp < nwords_accum && doMac != 0) 
			{
				nwords_tmp = nwords_accum;
			}
			SBUtils.__Global.SetLength(ref tmp, nwords_tmp);
			// Zeroing is needed because the first round shifts and accumulates into whatever the
			// buffer holds.
			for (j = 0; j < nwords_tmp; j++)
			{
				tmp[j] = 0;
			}
			/* Long multiply. Work from the MSW of b down to the LSW */
			for (i = nwords_b - 1; i >= 0; i--)
			{
				/* After each round, shift the accumulator down one word */
				for (j = nwords_tmp - 2; j >= 0; j--)
				{
					// Moving each word to the next higher index multiplies the partial result by
					// 2^32 before the next lower word of b is multiplied in, as in Horner's rule.
					tmp[j + 1] = tmp[j];
				}
				tmp[0] = 0;
				// The word that spills past the buffer comes back as hi and is handed to the
				// reduction, which folds it back modulo the prime.
				hi = SC448_WideMac(ref tmp, 0, nwords_tmp, a, nwords_a, b[i], 0);
				SC448_BarrettReduce(ref tmp, nwords_tmp, hi, prime);
			}
			// add existing if doMac != 0
			if (doMac != 0)
			{
				// The carry out of adding accum is reduced the same way as a multiply's overflow
				// word.
				carry = SC448_AddNrPacked(ref tmp, accum, nwords_accum);
				// carry propagation
				SC448_BarrettReduce(ref tmp, nwords_tmp, carry, prime);
			}
			//write back result
			for (i = 0; i < nwords_tmp && i < nwords_accum; i++)
			{
				// Reading of a, b and accum is finished before anything is written, which is why
				// accum may share an array with a or b; extra accum words are zeroed below.
				accum[i] = tmp[i];
			}
			for (; i < nwords_tmp; i++)
			{
			}
			for (; i < nwords_accum; i++)
			{
				accum[i] = 0;
			}
		}
		//public static functions

		/// <summary>
		/// Scalar multiplication - simple binary algorithm
		/// </summary>
		public static void GE448_ScalarMult(ref TSBGroupElement448_Extensible working, uint[] scalar)
		{
			// Right-to-left double-and-add: tmp runs through P, 2P, 4P and so on, and working
			// collects tmp for each set bit, starting from word 0's lowest bit. For example,
			// scalar 6 (binary 110) adds 2P and 4P.
			TSBGroupElement448_Extensible tmp = default(TSBGroupElement448_Extensible);
			uint mask;
			int i = 0, j = 0;
			// A null scalar counts as length zero and is rejected here.
			if ((scalar == null ? 0 : scalar.Length) != SCALAR448_WORDS)
			{
				throw new EElBasicCryptoError(SEDIncorrectParamLength);
			}
			// The point is copied before working is reset, since working is both the base and the
			// result.
			GE448_Extensible_Copy(ref tmp, working);
			GE448_Extensible_Identity(ref working);
			if (scalar != null)
			{
				for (i = 0; i < scalar.Length; i++)
				{
					mask = scalar[i];
					for (j = 0; j <= 31; j++)
					{
						if ((mask & 1) > 0)
						{
							GE448_AddExtensible(ref working, tmp);
						}
						GE448_DoubleExtensible(ref tmp);
						mask >>= 1;
					}
				}
			}
		}

		/// <summary>
		/// Scalar multiplication.
		/// </summary>
		public static void GE448_ScalarMultTwisted(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar)
		{
			uint[] s = null;
			uint[] pass1_table = null;
			TSBGroupElement448_TwistedExtensible tmp = default(TSBGroupElement448_TwistedExtensible);
			TSBGroupElement448_TwistedProjectiveNiels lookup = default(TSBGroupElement448_TwistedProjectiveNiels);
			TSBGroupElement448_TwistedProjectiveNiels[] precomputed = null;
			int power = 0;
			int serial = 0;
			int i = 0;
			int sign = 0;
			SBUtils.__Global.SetLength(ref s, SCALAR448_WORDS);
			SBUtils.__Global.SetLength(ref pass1_table, 28);
			SBUtils.__Global.SBMove(SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 0, pass1_table, 0, 14 * 8);
			// Recodes the scalar with the fixed-window adjustment so each 5-bit window reads as a
			// signed odd digit.
			SC448_ConvertToSignedWindowForm(ref s, scalar, SCALAR448_WORDS, pass1_table, SCALAR448_WORDS);
			GE448_TwistedExtensible_Copy(ref tmp, working);
			// precomputed[0] is P and each step adds 2P, so precomputed[i] is (2i+1)P, from P up
			// to 31P. working serves as scratch here and is overwritten by the first window.
			GE448_DoubleTwistedExtensible(ref tmp);
			precomputed = new TSBGroupElement448_TwistedProjectiveNiels[16];
			GE448_TwistedExtensibleToTwistedPNiels(ref lookup, tmp);
			GE448_TwistedExtensibleToTwistedPNiels(ref precomputed[0], working);
			for (i = 1; i < 16; ++i)
			{
				{
					GE448_AddTwistedPNielsToTwistedExtensible(ref working, lookup);
					GE448_TwistedExtensibleToTwistedPNiels(ref precomputed[i], working);
				}
			}
			/* Fixed-time lookup */
			/* Invert it if needed */
			power = 445;
			// The top window starts at bit 445 of word 13, the last word, so at most three bits
			// are present.
			serial = (int)((s[power / 32] >> (power % 32)) & 31);
			// A window value v stands for the odd digit 2v-31. With bit 4 set, sign is 0 and the
			// index is v-16; otherwise sign is all ones, the low bits are inverted and the entry
			// is negated. So v=16 gives +P, v=15 gives -P and v=0 gives -31P.
			sign = (int)(serial >> 4) - 1;
			serial = serial ^ sign;
			GE448_ConstantTimeLookupTwistedPNiels(ref lookup, precomputed, 16, serial & 15);
			GE448_CondNegateTwistedPNiels(ref lookup, (uint)(sign));
			GE448_TwistedPNielsToTwistedExtensible(ref working, lookup);
			// Stepping by 5 from 445 ends exactly at bit 0, giving 90 windows.
			power -= 5;
			while (power >= 0)
			{
				{
					// Five doublings shift the result by one window before the next digit is
					// added.
					for (i = 0; i <= 4; ++i)
					{
						{
							GE448_DoubleTwistedExtensible(ref working);
						}
					}
					serial = (int)(s[power / 32] >> (power % 32));
					// A window starting at bit 27 or above runs into the next word. At power 30,
					// for example, bits 30-31 come from this word and bits 32-34 from the next. No
					// bits are fetched past word 13.
					if ((power / 32 < 13) && (power % 32 >= 27))
					{
						serial = serial ^ (int)(s[power / 32 + 1] << (32 - power % 32));
					}
					serial &= 31;
					sign = (int)(serial >> 4) - 1;
					serial = serial ^ sign;
					GE448_ConstantTimeLookupTwistedPNiels(ref lookup, precomputed, 16, serial & 15);
					GE448_CondNegateTwistedPNiels(ref lookup, (uint)(sign));
					GE448_AddTwistedPNielsToTwistedExtensible(ref working, lookup);
					power -= 5;
				}
			}
		}
		/// <summary>
		/// Comb multiplication of the table's base: FN combs of FT teeth each, with teeth FS bits
		/// apart, reading one bit column per outer round.
		/// </summary>
		public static uint GE448_ScalarMultTwistedFixedBase(ref TSBGroupElement448_TwistedExtensible OutV, uint[] scalar, int nbits, TElFixedBaseTable448 table)
		{
			int i = 0, j = 0, k_1 = 0, k_2 = 0, tab = 0, bits = 0, sign = 0;
			uint[] scalar2 = null;
			TSBGroupElement448_TwistedNiels Niels = default(TSBGroupElement448_TwistedNiels);
			uint k = 0, i2 = 0, success = 0;
			table.RequireTwistedFixedBase();
			tab = table.FN;
			bits = table.FT;
			i = table.FS;
			// Scratch length is nbits rounded up to whole words but never below SCALAR448_WORDS;
			// for example, nbits 446 gives 14 words.
			k_1 = ((nbits + 32) - 1) / 32;
			if (k_1 < SCALAR448_WORDS)
			{
				k_1 = SCALAR448_WORDS;
			}
			SBUtils.__Global.SetLength(ref scalar2, k_1);
			success = SC448_ScheduleScalarForCombs(ref scalar2, scalar, nbits, table);
			// A zero result from scheduling is returned at once and OutV is left as it was; a
			// completed run returns all ones, as scheduling does on success.
			if (success == 0)
			{
				return success;
			}
			for (i--; i >= 0; i--)
			{
				{
					// Every round but the first doubles, so a bit read at column i ends up doubled
					// i times.
					if (i != table.FS - 1)
					{
						GE448_DoubleTwistedExtensible(ref OutV);
					}
					for (j = 0; j < tab; j++)
					{
						{
							i2 = 0;
							for (k_2 = 0; k_2 < bits; k_2++)
							{
								// Tooth k_2 of comb j reads bit i + k_2*FS + j*FT*FS. With spacing
								// 18 and 5 teeth, tooth 2 of comb 1 at column 3 reads bit 3+36+90
								// = 129. Bits past the scratch length count as zero.
								k = (uint)(i + k_2 * (table.FS) + j * bits * (table.FS));
								if (k < k_1 * 32)
								{
									i2 |= ((scalar2[k / 32] >> (int)(k % 32)) & 1) << k_2;
								}
							}
							/* Compute constant time abs(table[i]) and sign bitmask */
							 sign = (int)((i2 >> (bits - 1)) - 1);
							// The top tooth sets the sign; when it is clear, the lower teeth are
							// inverted and the entry is negated. With 5 teeth, 10110 selects entry
							// 6 as is, and 00110 selects entry 9 negated.
							i2 ^= (uint)sign;
							i2 &= (uint)((1 << ((int)(bits - 1))) - 1);
							// Comb j's block of 2^(FT-1) entries starts at j*2^(FT-1).
							GE448_ConstantTimeLookupTwistedNiels(ref Niels, table.FTwistedNielsTable, j*(1 << ((int)(bits - 1))),  (1 << ((int)(bits - 1))), (int)(i2));
							GE448_CondNegateTwistedNiels(ref Niels, (uint)(sign));
							// The first digit is converted into OutV rather than added, so OutV's
							// incoming value never enters the result.
							if (i != table.FS - 1 || j > 0)
							{
								GE448_AddTwistedNielsToTwistedExtensible(ref OutV, Niels);
							}
							else
							{
								GE448_TwistedNielsToTwistedExtensible(ref OutV, Niels);
							}
						}
					}
				}
			}
			success = 0xFFFFFFFF;
			return success;
		}
		/// <summary>
		/// Computes scalar_var times the incoming point plus scalar_pre times the table's base in
		/// variable time. Both recoded digit lists are walked from the highest power down with one
		/// shared chain of doublings.
		/// </summary>
		public static void GE448_LinearComboVarFixedVartime(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar_var, int nbits_var, uint[] scalar_pre, int nbits_pre, TElFixedBaseTable448 table)
		{
			TSBScalarMultVarTimeControl448[] contigious_var = null;
			TSBScalarMultVarTimeControl448[] contigious_pre = null;
			TSBGroupElement448_TwistedProjectiveNiels[] precomputed = null;
			int sdigits_var = 0,
				sdigits_pre = 0,
				i = 0,
				c1 = 0,
				c2 = 0;
			int fixedbits_from_table = 0;
			table.RequireTwistedFixedBaseWnaf();
			fixedbits_from_table = table.FWnafBitsPre;
			contigious_var = new TSBScalarMultVarTimeControl448[nbits_var / 5 + 3];
			contigious_pre = new TSBScalarMultVarTimeControl448[(nbits_pre / (fixedbits_from_table + 1 )) + 3];
			// Each entry pairs a bit position Power with a signed digit AddEnd. The variable
			// scalar uses width 4 to match the 16-entry table built below; the fixed one uses the
			// table's own width.
			sdigits_var = SC448_RecodeWnaf(contigious_var, scalar_var, nbits_var, 4);
			sdigits_pre = SC448_RecodeWnaf(contigious_pre, scalar_pre, nbits_pre, fixedbits_from_table);
			//Precompute
			precomputed = new TSBGroupElement448_TwistedProjectiveNiels[16];
			// working holds the variable base on entry and is rewritten by the first digit below.
			SC448_PrepareWnafTable(precomputed, ref working, 4);
			c1 = 0;
			c2 = 0;
			i = contigious_var[0].Power;
			// The chain starts at the higher leading power, taking the first digit of whichever
			// list has it, or of both when they tie.
			if (i > contigious_pre[0].Power )
			{
				// Digit d uses entry d>>1, so d=7 uses entry 3.
				GE448_TwistedPNielsToTwistedExtensible(ref working, precomputed[contigious_var[0].AddEnd >> 1]);
				c1++;
			}
			else if (i == contigious_pre[0].Power && i >= 0)
			{
				GE448_TwistedPNielsToTwistedExtensible(ref working, precomputed[contigious_var[0].AddEnd >> 1]);
				GE448_AddTwistedNielsToTwistedExtensible(ref working, table.FWnaf[contigious_pre[0].AddEnd >> 1]);
				c1++;
				c2++;
			}
			else
			{
				i = contigious_pre[0].Power;
				GE448_TwistedNielsToTwistedExtensible(ref working, table.FWnaf[contigious_pre[0].AddEnd >> 1]);
				c2++;
			}
			// A negative starting power ends with the identity.
			if (i < 0)
			{
				GE448_TwistedExtensible_Identity(ref working);
				return;
			}
			for (i--; i >= 0; i--)
			{
				GE448_DoubleTwistedExtensible(ref working);
				// c1 and c2 advance only when their digit is used, so each list must run in
				// descending Power order.
				if (i == contigious_var[c1].Power)
				{
					if (contigious_var[c1].AddEnd > 0)
					{
						GE448_AddTwistedPNielsToTwistedExtensible(ref working, precomputed[contigious_var[c1].AddEnd >> 1]);
					}
					else
					{
						// Unary minus binds before the shift, so AddEnd -5 gives index 2 and that
						// entry is subtracted.
						GE448_SubTwistedPNielsFromTwistedExtensible(ref working, precomputed[-contigious_var[c1].AddEnd >> 1]);
					}
					c1++;
				}
				if (i == contigious_pre[c2].Power)
				{
					if (contigious_pre[c2].AddEnd > 0)
					{
						GE448_AddTwistedNielsToTwistedExtensible(ref working, table.FWnaf[contigious_pre[c2].AddEnd >> 1]);
					}
					else
					{
						GE448_SubTwistedNielsFromTwistedExtensible(ref working, table.FWnaf[-contigious_pre[c2].AddEnd >> 1]);
					}
					c2++;
				}
			}
		}
		public static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial)
		{
			// The curve order is set up on first use, detected by an empty PrimeLow.
			uint[] dummy = G_Curve448_PrimeOrder.PrimeLow;
			if ((dummy == null ? 0 : dummy.Length) == 0)
			{
				InitializeCurve448Order();
			}
			uint functionReturnValue = SC448_BarrettDeserialize(ref x, serial, G_Curve448_PrimeOrder);
			return functionReturnValue;
		}
		internal static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial, TSBBarrettPrime prime)
		{
			ulong accum = 0;
			long tweak = 0;
			uint hi = 0;
			// The byte count is the prime's words times four, less whole unused top bytes when
			// PrimeShift is set. For example, PrimeShift 30 removes (32-30)/8 = 0 bytes.
			int words = prime.WordsCount * 4;
			int i = 0;
			int j = 0;
			if (prime.PrimeShift != 0)
			{
				words = words - (int)((32 - prime.PrimeShift) / 8);
			}
			accum = 0;
			for (i = 0; i < words >> 2; i++)
			{
				accum = accum >> 32;
				hi = 0;
				for (j = 0; j < 4 && 4 * i + j < words; j++)
				{
					// Bytes are read little-endian, four per word.
					hi |= (uint)(serial[4 * i + j] << (8 * j));
				}
				x[i] = hi;
				// accum adds x and PrimeLow word by word, with the >>32 at each step's start
				// passing the carry on. The final shift leaves only the carry out at the prime's
				// top bit.
				accum += hi;
				if (i < prime.LowWordsCount)
				{
					accum += prime.PrimeLow[i];
				}
			}
			if (prime.PrimeShift != 0)
			{
				accum = accum >> (int)(prime.PrimeShift);
			}
			else
			{
				accum = accum >> 32;
			}
			// C# masks a long's shift count to six bits, so >>64 would do nothing; the two 32-bit
			// shifts instead spread the sign. A carry of 0 returns 0xFFFFFFFF, and any carry of 1
			// or more returns 0.
			tweak = (long)(accum);
			tweak = -tweak;
			tweak = tweak >> 32;
			tweak = tweak >> 32;
			return (uint)(~tweak);
		}
		/// <summary>
		/// Scalar multiplication with a fixed base, using the table of its precomputed doublings.
		/// </summary>
		public static void GE448_ScalarMultFixedBase(ref TSBGroupElement448_Extensible working, uint[] scalar, TElFixedBaseTable448 FixedBase)
		{
			// Adds entry k for each set bit k, counting from word 0's lowest bit, so the table
			// needs at least 32*SCALAR448_WORDS entries. For example, scalar 5 adds entries 0 and
			// 2.
			uint mask = 0;
			int i = 0, j = 0, serial_bit = 0;
			if ((scalar == null ? 0 : scalar.Length) != SCALAR448_WORDS)
			{
				throw new EElBasicCryptoError(SEDIncorrectParamLength);
			}
			FixedBase.RequireDoubleExtensibleTable();
			GE448_Extensible_Identity(ref working);
			serial_bit = 0;
			if (scalar != null)
			{
				for (i = 0; i < scalar.Length; i++)
				{
					mask = scalar[i];
					for (j = 0; j <= 31; j++)
					{
						{
							if ((mask & 1) > 0)
							{
								GE448_AddExtensible(ref working, FixedBase.FDoubleExtensibleTable[serial_bit]);
							}
							mask >>= 1;
							serial_bit++;
						}
					}
				}
			}
		}
	}
}
