using System;
using SBLzmaCommon;

namespace SBLzmaEnc
{
	internal partial class TElLzmaEnc
	{
		/// <summary>Hash-chain steps tried per position (from the level).</summary>
		internal int chainDepth;
		/// <summary>All adaptive models, laid out as the decoder's probs array.</summary>
		internal ushort[] probsAll;
		internal byte[] outBuf;
		internal int outPos;
		internal ISeqOutStream outStream;
		internal ulong outTotal;
	}

	/// <summary>
	/// The encoder entry points the LZMA wrapper calls, per the LZMA format: properties
	/// (defaults and their normalisation by level), the 5-byte properties header, and a
	/// range-coded stream of literals, matched literals, matches and rep0 repeats. Matches are
	/// found greedily on a hash chain over the input (3-byte hash, window = dictionary size).
	/// The input is read whole before it is coded; the stream ends with the end marker only when
	/// writeEndMark is set (the wrapper passes the unpacked size instead).
	/// </summary>
	public partial class __Global
	{
		private const int kNumStates = 12;
		private const int kNumLitStates = 7;
		private const int kMatchMinLen = 2;
		private const int kMatchMaxLen = 273;
		private const uint kTopValue = 1u << 24;
		private const int kOutBufSize = 1 << 16;

		public static void LzmaEncProps_Init(TElLzmaEncProps p)
		{
			p.level = 5;
			p.dictSize = 0;
			p.mc = 0;
			p.reduceSize = ulong.MaxValue;
			p.lc = -1;
			p.lp = -1;
			p.pb = -1;
			p.algo = -1;
			p.fb = -1;
			p.btMode = -1;
			p.numHashBytes = -1;
			p.numThreads = -1;
			p.writeEndMark = false;
		}

		public static object LzmaEnc_Create(ISzAlloc alloc)
		{
			TElLzmaEnc p = new TElLzmaEnc();
			TElLzmaEncProps props = new TElLzmaEncProps();
			LzmaEncProps_Init(props);
			LzmaEnc_SetProps(p, props);
			return p;
		}

		public static void LzmaEnc_Destroy(object p, ISzAlloc alloc, ISzAlloc allocBig)
		{
			TElLzmaEnc enc = p as TElLzmaEnc;
			if (enc != null)
			{
				enc.probsAll = null;
				enc.outBuf = null;
				enc.outStream = null;
			}
		}

		/// <summary>
		/// Fills unset properties from the level (dictionary 2^(2*level+14) up to level 5, 32 MiB at
		/// 6, 64 MiB above; lc 3, lp 0, pb 2; 32 fast bytes below level 7, 64 from there) and
		/// refuses values outside the format (lc &gt; 8, lp &gt; 4, pb &gt; 4, dictionary &gt; 1 GiB).
		/// </summary>
		public static int LzmaEnc_SetProps(object pp, TElLzmaEncProps props2)
		{
			TElLzmaEnc p = pp as TElLzmaEnc;
			if (p == null || props2 == null)
			{
				return SBLzmaCommon.__Global.SZ_ERROR_PARAM;
			}
			TElLzmaEncProps props = new TElLzmaEncProps(props2);
			int level = props.level;
			if (level < 0)
			{
				level = 5;
			}
			if (level > 9)
			{
				level = 9;
			}
			if (props.dictSize == 0)
			{
				props.dictSize = level <= 5 ? (1u << (level * 2 + 14)) : (level == 6 ? (1u << 25) : (1u << 26));
			}
			if (props.reduceSize != ulong.MaxValue)
			{
				// no larger a dictionary than the data needs
				for (int i = 11; i <= 30; i++)
				{
					if (props.reduceSize <= (2ul << i)) { if (props.dictSize > (2u << i)) props.dictSize = 2u << i; break; }
					if (props.reduceSize <= (3ul << i)) { if (props.dictSize > (3u << i)) props.dictSize = 3u << i; break; }
				}
			}
			if (props.lc < 0) props.lc = 3;
			if (props.lp < 0) props.lp = 0;
			if (props.pb < 0) props.pb = 2;
			if (props.fb < 0) props.fb = level < 7 ? 32 : 64;
			if (props.lc > 8 || props.lp > 4 || props.pb > 4 || props.dictSize > (1u << 30))
			{
				return SBLzmaCommon.__Global.SZ_ERROR_PARAM;
			}
			if (props.dictSize < (1u << 12))
			{
				props.dictSize = 1u << 12;
			}
			int fb = props.fb;
			if (fb < 5) fb = 5;
			if (fb > kMatchMaxLen) fb = kMatchMaxLen;
			p.lc = (uint)props.lc;
			p.lp = (uint)props.lp;
			p.pb = (uint)props.pb;
			p.dictSize = props.dictSize;
			p.numFastBytes = (uint)fb;
			p.writeEndMark = props.writeEndMark;
			p.fastMode = level < 5;
			p.chainDepth = props.mc != 0 ? (int)props.mc : 4 << level;
			return SBLzmaCommon.__Global.SZ_OK;
		}

		/// <summary>
		/// The 5 header bytes: (pb * 5 + lp) * 9 + lc, then the dictionary size little-endian.
		/// <paramref name="size"/> is the room in <paramref name="props"/> on entry and the bytes
		/// written on return.
		/// </summary>
		public static int LzmaEnc_WriteProperties(object pp, byte[] props, ref uint size)
		{
			TElLzmaEnc p = pp as TElLzmaEnc;
			if (p == null || props == null || size < SBLzmaDec.__Global.LZMA_PROPS_SIZE || props.Length < SBLzmaDec.__Global.LZMA_PROPS_SIZE)
			{
				return SBLzmaCommon.__Global.SZ_ERROR_PARAM;
			}
			size = SBLzmaDec.__Global.LZMA_PROPS_SIZE;
			props[0] = (byte)((p.pb * 5 + p.lp) * 9 + p.lc);
			for (int i = 0; i < 4; i++)
			{
				props[1 + i] = (byte)(p.dictSize >> (8 * i));
			}
			return SBLzmaCommon.__Global.SZ_OK;
		}

		/// <summary>
		/// Reads <paramref name="inStream"/> to its end and writes the coded stream to
		/// <paramref name="outStream"/>; a progress callback returning non-zero stops with
		/// SZ_ERROR_PROGRESS.
		/// </summary>
		public static int LzmaEnc_Encode(object pp, ISeqOutStream outStream, ISeqInStream inStream, ICompressProgress progress, ISzAlloc alloc, ISzAlloc allocBig)
		{
			TElLzmaEnc p = pp as TElLzmaEnc;
			if (p == null || outStream == null || inStream == null)
			{
				return SBLzmaCommon.__Global.SZ_ERROR_PARAM;
			}
			byte[] data;
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				byte[] chunk = new byte[1 << 16];
				for (;;)
				{
					uint size = (uint)chunk.Length;
					int r = inStream.Read(inStream, chunk, 0, ref size);
					if (r != SBLzmaCommon.__Global.SZ_OK)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_READ;
					}
					if (size == 0)
					{
						break;
					}
					ms.Write(chunk, 0, (int)size);
				}
				data = ms.ToArray();
			}
			p.outStream = outStream;
			p.outBuf = new byte[kOutBufSize];
			p.outPos = 0;
			p.outTotal = 0;
			p.res = SBLzmaCommon.__Global.SZ_OK;
			int res = EncodeData(p, data, progress);
			p.outStream = null;
			return res;
		}

		// ---- range encoder ----------------------------------------------------------------

		private static void RcWriteByte(TElLzmaEnc p, byte b)
		{
			p.outBuf[p.outPos++] = b;
			if (p.outPos == p.outBuf.Length)
			{
				RcFlushBuf(p);
			}
		}

		private static void RcFlushBuf(TElLzmaEnc p)
		{
			if (p.outPos == 0)
			{
				return;
			}
			byte[] block = p.outBuf;
			if (p.outPos != block.Length)
			{
				block = new byte[p.outPos];
				Array.Copy(p.outBuf, block, p.outPos);
			}
			if (p.outStream.Write(p.outStream, block, (uint)p.outPos) != (uint)p.outPos)
			{
				p.res = SBLzmaCommon.__Global.SZ_ERROR_WRITE;
			}
			p.outTotal += (uint)p.outPos;
			p.outPos = 0;
		}

		private static void RcShiftLow(TElLzmaEnc p)
		{
			TElRangeEnc rc = p.rc;
			if ((uint)rc.low < 0xFF000000u || (rc.low >> 32) != 0)
			{
				byte temp = rc.cache;
				do
				{
					RcWriteByte(p, (byte)(temp + (byte)(rc.low >> 32)));
					temp = 0xFF;
				} while (--rc.cacheSize != 0);
				rc.cache = (byte)((uint)rc.low >> 24);
			}
			rc.cacheSize++;
			rc.low = (uint)rc.low << 8;
		}

		private static void RcEncodeBit(TElLzmaEnc p, int index, uint bit)
		{
			TElRangeEnc rc = p.rc;
			uint prob = p.probsAll[index];
			uint bound = (rc.range >> 11) * prob;
			if (bit == 0)
			{
				rc.range = bound;
				p.probsAll[index] = (ushort)(prob + ((2048u - prob) >> 5));
			}
			else
			{
				rc.low += bound;
				rc.range -= bound;
				p.probsAll[index] = (ushort)(prob - (prob >> 5));
			}
			while (rc.range < kTopValue)
			{
				rc.range <<= 8;
				RcShiftLow(p);
			}
		}

		private static void RcEncodeDirectBits(TElLzmaEnc p, uint value, int numBits)
		{
			TElRangeEnc rc = p.rc;
			do
			{
				rc.range >>= 1;
				numBits--;
				rc.low += rc.range & (0u - ((value >> numBits) & 1u));
				if (rc.range < kTopValue)
				{
					rc.range <<= 8;
					RcShiftLow(p);
				}
			} while (numBits != 0);
		}

		private static void BitTreeEncode(TElLzmaEnc p, int probs, int numBits, uint symbol)
		{
			uint m = 1;
			for (int i = numBits - 1; i >= 0; i--)
			{
				uint bit = (symbol >> i) & 1u;
				RcEncodeBit(p, probs + (int)m, bit);
				m = (m << 1) | bit;
			}
		}

		private static void BitTreeReverseEncode(TElLzmaEnc p, int probs, int numBits, uint symbol)
		{
			uint m = 1;
			for (int i = 0; i < numBits; i++)
			{
				uint bit = symbol & 1u;
				RcEncodeBit(p, probs + (int)m, bit);
				m = (m << 1) | bit;
				symbol >>= 1;
			}
		}

		// ---- symbols ----------------------------------------------------------------------

		private static void EncodeLen(TElLzmaEnc p, int baseIndex, uint len, uint posState)
		{
			// len is the match length minus kMatchMinLen
			if (len < 8)
			{
				RcEncodeBit(p, baseIndex + SBLzmaDec.__Global.LenChoice, 0);
				BitTreeEncode(p, baseIndex + SBLzmaDec.__Global.LenLow + (int)(posState << 3), 3, len);
			}
			else
			{
				RcEncodeBit(p, baseIndex + SBLzmaDec.__Global.LenChoice, 1);
				if (len < 16)
				{
					RcEncodeBit(p, baseIndex + SBLzmaDec.__Global.LenChoice2, 0);
					BitTreeEncode(p, baseIndex + SBLzmaDec.__Global.LenMid + (int)(posState << 3), 3, len - 8);
				}
				else
				{
					RcEncodeBit(p, baseIndex + SBLzmaDec.__Global.LenChoice2, 1);
					BitTreeEncode(p, baseIndex + SBLzmaDec.__Global.LenHigh, 8, len - 16);
				}
			}
		}

		private static uint GetPosSlot(uint dist)
		{
			if (dist < 4)
			{
				return dist;
			}
			int n = System.Numerics.BitOperations.Log2(dist);
			return (uint)((n << 1) | (int)((dist >> (n - 1)) & 1u));
		}

		/// <summary>A match at a new distance (<paramref name="dist"/> is distance - 1).</summary>
		private static void EncodeMatch(TElLzmaEnc p, uint dist, uint len, uint posState)
		{
			RcEncodeBit(p, SBLzmaDec.__Global.IsMatch + (int)((p.state << 4) + posState), 1);
			RcEncodeBit(p, SBLzmaDec.__Global.IsRep + (int)p.state, 0);
			EncodeLen(p, SBLzmaDec.__Global.LenCoder, len - kMatchMinLen, posState);
			uint lenToPosState = len - kMatchMinLen < 3 ? len - kMatchMinLen : 3;
			uint posSlot = GetPosSlot(dist);
			BitTreeEncode(p, SBLzmaDec.__Global.PosSlot + (int)(lenToPosState << 6), 6, posSlot);
			if (posSlot >= 4)
			{
				int footerBits = (int)(posSlot >> 1) - 1;
				uint baseVal = (2u | (posSlot & 1u)) << footerBits;
				uint posReduced = dist - baseVal;
				if (posSlot < 14)
				{
					BitTreeReverseEncode(p, SBLzmaDec.__Global.SpecPos + (int)baseVal - (int)posSlot - 1, footerBits, posReduced);
				}
				else
				{
					RcEncodeDirectBits(p, posReduced >> 4, footerBits - 4);
					BitTreeReverseEncode(p, SBLzmaDec.__Global.Align, 4, posReduced & 15u);
				}
			}
			p.reps[3] = p.reps[2];
			p.reps[2] = p.reps[1];
			p.reps[1] = p.reps[0];
			p.reps[0] = dist + 1u;
			p.state = p.state < kNumLitStates ? 7u : 10u;
		}

		private static void EncodeRep0(TElLzmaEnc p, uint len, uint posState)
		{
			RcEncodeBit(p, SBLzmaDec.__Global.IsMatch + (int)((p.state << 4) + posState), 1);
			RcEncodeBit(p, SBLzmaDec.__Global.IsRep + (int)p.state, 1);
			RcEncodeBit(p, SBLzmaDec.__Global.IsRepG0 + (int)p.state, 0);
			RcEncodeBit(p, SBLzmaDec.__Global.IsRep0Long + (int)((p.state << 4) + posState), 1);
			EncodeLen(p, SBLzmaDec.__Global.RepLenCoder, len - kMatchMinLen, posState);
			p.state = p.state < kNumLitStates ? 8u : 11u;
		}

		private static void EncodeLiteral(TElLzmaEnc p, byte[] data, int pos, uint posState)
		{
			RcEncodeBit(p, SBLzmaDec.__Global.IsMatch + (int)((p.state << 4) + posState), 0);
			uint prevByte = pos > 0 ? data[pos - 1] : 0u;
			int probs = SBLzmaDec.__Global.Literal + (int)(0x300 * ((((uint)pos & p.lpMask) << (int)p.lc) + (prevByte >> (8 - (int)p.lc))));
			uint symbol = data[pos] | 0x100u;
			if (p.state < kNumLitStates)
			{
				do
				{
					RcEncodeBit(p, probs + (int)(symbol >> 8), (symbol >> 7) & 1u);
					symbol <<= 1;
				} while (symbol < 0x10000);
			}
			else
			{
				uint matchByte = data[pos - (int)p.reps[0]];
				uint offs = 0x100;
				do
				{
					matchByte <<= 1;
					RcEncodeBit(p, probs + (int)(offs + (matchByte & offs) + (symbol >> 8)), (symbol >> 7) & 1u);
					symbol <<= 1;
					offs &= ~(matchByte ^ symbol);
				} while (symbol < 0x10000);
			}
			p.state = p.state < 4 ? 0u : (p.state < 10 ? p.state - 3u : p.state - 6u);
		}

		private static int EncodeData(TElLzmaEnc p, byte[] data, ICompressProgress progress)
		{
			int numProbs = SBLzmaDec.__Global.Literal + (0x300 << (int)(p.lc + p.lp));
			p.probsAll = new ushort[numProbs];
			for (int i = 0; i < numProbs; i++)
			{
				p.probsAll[i] = 1024;
			}
			p.rc.low = 0;
			p.rc.range = 0xFFFFFFFFu;
			p.rc.cache = 0;
			p.rc.cacheSize = 1;
			p.state = 0;
			p.reps[0] = p.reps[1] = p.reps[2] = p.reps[3] = 1;
			p.lpMask = (1u << (int)p.lp) - 1u;
			p.pbMask = (1u << (int)p.pb) - 1u;

			const int hashBits = 16;
			int[] head = new int[1 << hashBits];
			for (int i = 0; i < head.Length; i++)
			{
				head[i] = -1;
			}
			int[] prev = new int[data.Length];
			int window = (int)Math.Min(p.dictSize, (uint)int.MaxValue);
			int pos = 0;
			int lastProgress = 0;
			while (pos < data.Length)
			{
				uint posState = (uint)pos & p.pbMask;
				int avail = data.Length - pos;
				int maxLen = avail < kMatchMaxLen ? avail : kMatchMaxLen;
				int bestLen = 0, bestDist = 0;
				if (maxLen >= 3)
				{
					int h = Hash3(data, pos, hashBits);
					int cand = head[h];
					int depth = p.chainDepth;
					while (cand >= 0 && pos - cand <= window && depth-- > 0)
					{
						if (data[cand + bestLen] == data[pos + bestLen])
						{
							int len = 0;
							while (len < maxLen && data[cand + len] == data[pos + len])
							{
								len++;
							}
							if (len > bestLen)
							{
								bestLen = len;
								bestDist = pos - cand;
								if (len >= p.numFastBytes || len == maxLen)
								{
									break;
								}
							}
						}
						cand = prev[cand];
					}
				}
				int rep0Len = 0;
				int rep0 = (int)p.reps[0];
				if (pos >= rep0 && maxLen >= 2)
				{
					while (rep0Len < maxLen && data[pos - rep0 + rep0Len] == data[pos + rep0Len])
					{
						rep0Len++;
					}
				}
				int step;
				if (rep0Len >= 2 && rep0Len + 1 >= bestLen)
				{
					EncodeRep0(p, (uint)rep0Len, posState);
					step = rep0Len;
				}
				else if (bestLen >= 3 && !(bestLen == 3 && bestDist >= (1 << 14)))
				{
					EncodeMatch(p, (uint)(bestDist - 1), (uint)bestLen, posState);
					step = bestLen;
				}
				else
				{
					EncodeLiteral(p, data, pos, posState);
					step = 1;
				}
				for (int k = 0; k < step; k++, pos++)
				{
					if (data.Length - pos >= 3)
					{
						int h = Hash3(data, pos, hashBits);
						prev[pos] = head[h];
						head[h] = pos;
					}
				}
				if (p.res != SBLzmaCommon.__Global.SZ_OK)
				{
					return p.res;
				}
				if (progress != null && progress.Progress != null && pos - lastProgress >= (1 << 16))
				{
					lastProgress = pos;
					if (progress.Progress(progress, (ulong)pos, p.outTotal + (ulong)p.outPos) != SBLzmaCommon.__Global.SZ_OK)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_PROGRESS;
					}
				}
			}
			if (p.writeEndMark)
			{
				uint posState = (uint)pos & p.pbMask;
				EncodeMatch(p, 0xFFFFFFFFu, kMatchMinLen, posState);
			}
			for (int i = 0; i < 5; i++)
			{
				RcShiftLow(p);
			}
			RcFlushBuf(p);
			if (p.res == SBLzmaCommon.__Global.SZ_OK && progress != null && progress.Progress != null)
			{
				if (progress.Progress(progress, (ulong)data.Length, p.outTotal) != SBLzmaCommon.__Global.SZ_OK)
				{
					return SBLzmaCommon.__Global.SZ_ERROR_PROGRESS;
				}
			}
			return p.res;
		}

		private static int Hash3(byte[] data, int pos, int bits)
		{
			uint v = data[pos] | ((uint)data[pos + 1] << 8) | ((uint)data[pos + 2] << 16);
			return (int)((v * 2654435761u) >> (32 - bits));
		}
	}
}
