using System;

namespace SBLzmaDec
{
	/// <summary>
	/// The decoder core the unit calls but does not hold, per the LZMA format: the properties
	/// byte (lc/lp/pb) and dictionary size, range-decoder normalisation, the symbol loop
	/// (literals, matched literals, matches, the four repeat distances, the end marker) and the
	/// buffered driver that keeps partial symbols in <c>tempBuf</c> between calls.
	/// </summary>
	public partial class __Global
	{
		internal static int LzmaProps_Decode(ref TElLzmaProps p, byte[] data, uint size)
		{
			if (data == null || size < LZMA_PROPS_SIZE || data.Length < LZMA_PROPS_SIZE)
			{
				return SBLzmaCommon.__Global.SZ_ERROR_UNSUPPORTED;
			}
			uint dicSize = data[1] | ((uint)data[2] << 8) | ((uint)data[3] << 16) | ((uint)data[4] << 24);
			if (dicSize < LZMA_DIC_MIN)
			{
				dicSize = LZMA_DIC_MIN;
			}
			uint d = data[0];
			if (d >= 9 * 5 * 5)
			{
				return SBLzmaCommon.__Global.SZ_ERROR_UNSUPPORTED;
			}
			p.dicSize = dicSize;
			p.lc = d % 9;
			d /= 9;
			p.pb = d / 5;
			p.lp = d % 5;
			return SBLzmaCommon.__Global.SZ_OK;
		}

		/// <summary>Range normalisation: shifts in the next input byte once range drops below 2^24.</summary>
		private static void ikb(ref TDecodeState a)
		{
			if (a.range < kTopValue)
			{
				a.range <<= 8;
				a.code = (a.code << 8) | a.p.bufBase[a.buf++];
			}
		}

		/// <summary>Normalisation of the look-ahead decoder; running out of input marks DUMMY_ERROR.</summary>
		private static void ikq(ref TDummyState a)
		{
			if (a.range < kTopValue)
			{
				a.range <<= 8;
				if (a.bufPos >= a.bufLimit)
				{
					a.res = ELzmaDummy.DUMMY_ERROR;
					a.code <<= 8;
					return;
				}
				a.code = (a.code << 8) | a.buf[a.bufPos++];
			}
		}

		internal static int LzmaDec_DecodeReal(ref TElLzmaDec p, uint limit, int bufLimit)
		{
			TDecodeState a = default(TDecodeState);
			a.p = p;
			a.range = p.range;
			a.code = p.code;
			a.buf = p.buf;
			uint state = p.state;
			uint rep0 = p.reps[0], rep1 = p.reps[1], rep2 = p.reps[2], rep3 = p.reps[3];
			uint pbMask = (1u << (int)p.prop.pb) - 1u;
			uint lpMask = (1u << (int)p.prop.lp) - 1u;
			int lc = (int)p.prop.lc;
			byte[] dic = p.dic;
			uint dicBufSize = p.dicBufSize;
			uint dicPos = p.dicPos;
			uint processedPos = p.processedPos;
			uint checkDicSize = p.checkDicSize;
			uint len = 0;
			do
			{
				uint posState = processedPos & pbMask;
				int prob = (int)(IsMatch + (state << kNumPosBitsMax) + posState);
				if (IsBitZero(ref a, prob))
				{
					UpdateBit0(ref a, prob);
					prob = Literal;
					if (checkDicSize != 0 || processedPos != 0)
					{
						prob += (int)(LZMA_LIT_SIZE * (((processedPos & lpMask) << lc) + ((uint)dic[(dicPos == 0 ? dicBufSize : dicPos) - 1] >> (8 - lc))));
					}
					a.symbol = 1;
					if (state < kNumLitStates)
					{
						state -= (state < 4) ? state : 3;
						a.prob = prob;
						do
						{
							LiteralBit(ref a);
						} while (a.symbol < 0x100);
					}
					else
					{
						uint matchByte = dic[dicPos - rep0 + (dicPos < rep0 ? dicBufSize : 0)];
						a.offs = 0x100;
						state -= (state < 10) ? 3u : 6u;
						do
						{
							matchByte <<= 1;
							a.bit = a.offs & matchByte;
							int probLit = (int)(prob + a.offs + a.bit + a.symbol);
							GetBitWithProcs(ref a, probLit, ref a.symbol, TSBLocalProc.proc10, TSBLocalProc.proc11);
						} while (a.symbol < 0x100);
					}
					dic[dicPos++] = (byte)a.symbol;
					processedPos++;
					continue;
				}
				UpdateBit1(ref a, prob);
				prob = (int)(IsRep + state);
				if (IsBitZero(ref a, prob))
				{
					UpdateBit0(ref a, prob);
					state += kNumStates;
					prob = LenCoder;
				}
				else
				{
					UpdateBit1(ref a, prob);
					if (checkDicSize == 0 && processedPos == 0)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					prob = (int)(IsRepG0 + state);
					if (IsBitZero(ref a, prob))
					{
						UpdateBit0(ref a, prob);
						prob = (int)(IsRep0Long + (state << kNumPosBitsMax) + posState);
						if (IsBitZero(ref a, prob))
						{
							UpdateBit0(ref a, prob);
							dic[dicPos] = dic[dicPos - rep0 + (dicPos < rep0 ? dicBufSize : 0)];
							dicPos++;
							processedPos++;
							state = state < kNumLitStates ? 9u : 11u;
							continue;
						}
						UpdateBit1(ref a, prob);
					}
					else
					{
						uint distance;
						UpdateBit1(ref a, prob);
						prob = (int)(IsRepG1 + state);
						if (IsBitZero(ref a, prob))
						{
							UpdateBit0(ref a, prob);
							distance = rep1;
						}
						else
						{
							UpdateBit1(ref a, prob);
							prob = (int)(IsRepG2 + state);
							if (IsBitZero(ref a, prob))
							{
								UpdateBit0(ref a, prob);
								distance = rep2;
							}
							else
							{
								UpdateBit1(ref a, prob);
								distance = rep3;
								rep3 = rep2;
							}
							rep2 = rep1;
						}
						rep1 = rep0;
						rep0 = distance;
					}
					state = state < kNumLitStates ? 8u : 11u;
					prob = RepLenCoder;
				}
				{
					uint lenLimit, offset;
					int probLen = prob + LenChoice;
					if (IsBitZero(ref a, probLen))
					{
						UpdateBit0(ref a, probLen);
						probLen = (int)(prob + LenLow + (posState << kLenNumLowBits));
						offset = 0;
						lenLimit = 1u << kLenNumLowBits;
					}
					else
					{
						UpdateBit1(ref a, probLen);
						probLen = prob + LenChoice2;
						if (IsBitZero(ref a, probLen))
						{
							UpdateBit0(ref a, probLen);
							probLen = (int)(prob + LenMid + (posState << kLenNumMidBits));
							offset = kLenNumLowSymbols;
							lenLimit = 1u << kLenNumMidBits;
						}
						else
						{
							UpdateBit1(ref a, probLen);
							probLen = prob + LenHigh;
							offset = kLenNumLowSymbols + kLenNumMidSymbols;
							lenLimit = 1u << kLenNumHighBits;
						}
					}
					TreeDecode(ref a, probLen, lenLimit, ref len);
					len += offset;
				}
				if (state >= kNumStates)
				{
					prob = (int)(PosSlot + ((len < kNumLenToPosStates ? len : kNumLenToPosStates - 1) << kNumPosSlotBits));
					uint slot = 0;
					TreeDecodeSixBits(ref a, prob, ref slot);
					a.distance = slot;
					if (slot >= kStartPosModelIndex)
					{
						uint posSlot = slot;
						int numDirectBits = (int)(slot >> 1) - 1;
						a.distance = 2u | (slot & 1u);
						if (posSlot < kEndPosModelIndex)
						{
							a.distance <<= numDirectBits;
							prob = (int)(SpecPos + a.distance - posSlot - 1);
							a.mask = 1;
							uint i = 1;
							do
							{
								GetBitWithProcs(ref a, (int)(prob + i), ref i, TSBLocalProc.noproc, TSBLocalProc.proc12);
								a.mask <<= 1;
							} while (--numDirectBits != 0);
						}
						else
						{
							numDirectBits -= kNumAlignBits;
							do
							{
								ikb(ref a);
								a.range >>= 1;
								a.code -= a.range;
								uint t = 0u - (a.code >> 31);
								a.distance = (a.distance << 1) + (t + 1u);
								a.code += a.range & t;
							} while (--numDirectBits != 0);
							prob = Align;
							a.distance <<= kNumAlignBits;
							uint i = 1;
							for (uint bitValue = 1; bitValue <= 8; bitValue <<= 1)
							{
								a.distance2 = bitValue;
								GetBitWithProcs(ref a, (int)(prob + i), ref i, TSBLocalProc.noproc, TSBLocalProc.proc13);
							}
							if (a.distance == 0xFFFFFFFFu)
							{
								// end marker
								len += kMatchSpecLenStart;
								state -= kNumStates;
								break;
							}
						}
					}
					rep3 = rep2;
					rep2 = rep1;
					rep1 = rep0;
					rep0 = a.distance + 1u;
					if (checkDicSize == 0)
					{
						if (a.distance >= processedPos)
						{
							return SBLzmaCommon.__Global.SZ_ERROR_DATA;
						}
					}
					else if (a.distance >= checkDicSize)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					state = (state < kNumStates + kNumLitStates) ? (uint)kNumLitStates : (uint)kNumLitStates + 3u;
				}
				len += kMatchMinLen;
				if (limit == dicPos)
				{
					return SBLzmaCommon.__Global.SZ_ERROR_DATA;
				}
				{
					uint rem = limit - dicPos;
					uint curLen = rem < len ? rem : len;
					uint pos = dicPos - rep0 + (dicPos < rep0 ? dicBufSize : 0);
					processedPos += curLen;
					len -= curLen;
					do
					{
						dic[dicPos++] = dic[pos];
						if (++pos == dicBufSize)
						{
							pos = 0;
						}
					} while (--curLen != 0);
				}
			} while (dicPos < limit && a.buf < bufLimit);
			ikb(ref a);
			p.buf = a.buf;
			p.range = a.range;
			p.code = a.code;
			p.remainLen = len;
			p.dicPos = dicPos;
			p.processedPos = processedPos;
			p.reps[0] = rep0;
			p.reps[1] = rep1;
			p.reps[2] = rep2;
			p.reps[3] = rep3;
			p.state = state;
			return SBLzmaCommon.__Global.SZ_OK;
		}

		/// <summary>
		/// Decodes one symbol on a copy of the coder state without touching the models, to learn
		/// whether <paramref name="inSize"/> bytes hold it whole (DUMMY_ERROR when not).
		/// </summary>
		private static ELzmaDummy LzmaDec_TryDummy(TElLzmaDec p, byte[] buf, int bufPos, uint inSize)
		{
			TDummyState a = default(TDummyState);
			a.p = p;
			a.range = p.range;
			a.code = p.code;
			a.buf = buf;
			a.bufPos = bufPos;
			a.bufLimit = bufPos + (int)inSize;
			a.res = ELzmaDummy.DUMMY_LIT;
			ELzmaDummy res;
			uint state = p.state;
			uint posState = p.processedPos & ((1u << (int)p.prop.pb) - 1u);
			int prob = (int)(IsMatch + (state << kNumPosBitsMax) + posState);
			if (DummyIsBitZero(ref a, prob))
			{
				DummyUpdateBit0(ref a);
				prob = Literal;
				if (p.checkDicSize != 0 || p.processedPos != 0)
				{
					prob += (int)(LZMA_LIT_SIZE * (((p.processedPos & ((1u << (int)p.prop.lp) - 1u)) << (int)p.prop.lc) + ((uint)p.dic[(p.dicPos == 0 ? p.dicBufSize : p.dicPos) - 1] >> (8 - (int)p.prop.lc))));
				}
				uint symbol = 1;
				if (state < kNumLitStates)
				{
					do
					{
						DummyGetBit(ref a, (int)(prob + symbol), ref symbol);
					} while (symbol < 0x100);
				}
				else
				{
					uint rep0 = p.reps[0];
					uint matchByte = p.dic[p.dicPos - rep0 + (p.dicPos < rep0 ? p.dicBufSize : 0)];
					a.offs = 0x100;
					do
					{
						matchByte <<= 1;
						a.bit = a.offs & matchByte;
						int probLit = (int)(prob + a.offs + a.bit + symbol);
						DummyGetBitWithProcs(ref a, probLit, ref symbol, TSBLocalProc.proc10, TSBLocalProc.proc11);
					} while (symbol < 0x100);
				}
				res = ELzmaDummy.DUMMY_LIT;
			}
			else
			{
				DummyUpdateBit1(ref a);
				prob = (int)(IsRep + state);
				if (DummyIsBitZero(ref a, prob))
				{
					DummyUpdateBit0(ref a);
					state = 0;
					prob = LenCoder;
					res = ELzmaDummy.DUMMY_MATCH;
				}
				else
				{
					DummyUpdateBit1(ref a);
					res = ELzmaDummy.DUMMY_REP;
					prob = (int)(IsRepG0 + state);
					if (DummyIsBitZero(ref a, prob))
					{
						DummyUpdateBit0(ref a);
						prob = (int)(IsRep0Long + (state << kNumPosBitsMax) + posState);
						if (DummyIsBitZero(ref a, prob))
						{
							DummyUpdateBit0(ref a);
							ikq(ref a);
							return a.res == ELzmaDummy.DUMMY_ERROR ? ELzmaDummy.DUMMY_ERROR : ELzmaDummy.DUMMY_REP;
						}
						DummyUpdateBit1(ref a);
					}
					else
					{
						DummyUpdateBit1(ref a);
						prob = (int)(IsRepG1 + state);
						if (DummyIsBitZero(ref a, prob))
						{
							DummyUpdateBit0(ref a);
						}
						else
						{
							DummyUpdateBit1(ref a);
							prob = (int)(IsRepG2 + state);
							if (DummyIsBitZero(ref a, prob))
							{
								DummyUpdateBit0(ref a);
							}
							else
							{
								DummyUpdateBit1(ref a);
							}
						}
					}
					state = kNumStates;
					prob = RepLenCoder;
				}
				uint len = 0, lenLimit, offset;
				int probLen = prob + LenChoice;
				if (DummyIsBitZero(ref a, probLen))
				{
					DummyUpdateBit0(ref a);
					probLen = (int)(prob + LenLow + (posState << kLenNumLowBits));
					offset = 0;
					lenLimit = 1u << kLenNumLowBits;
				}
				else
				{
					DummyUpdateBit1(ref a);
					probLen = prob + LenChoice2;
					if (DummyIsBitZero(ref a, probLen))
					{
						DummyUpdateBit0(ref a);
						probLen = (int)(prob + LenMid + (posState << kLenNumMidBits));
						offset = kLenNumLowSymbols;
						lenLimit = 1u << kLenNumMidBits;
					}
					else
					{
						DummyUpdateBit1(ref a);
						probLen = prob + LenHigh;
						offset = kLenNumLowSymbols + kLenNumMidSymbols;
						lenLimit = 1u << kLenNumHighBits;
					}
				}
				DummyTreeDecode(ref a, probLen, lenLimit, ref len);
				len += offset;
				if (state < 4)
				{
					uint posSlot = 0;
					prob = (int)(PosSlot + ((len < kNumLenToPosStates ? len : kNumLenToPosStates - 1) << kNumPosSlotBits));
					DummyTreeDecode(ref a, prob, 1u << kNumPosSlotBits, ref posSlot);
					if (posSlot >= kStartPosModelIndex)
					{
						int numDirectBits = (int)(posSlot >> 1) - 1;
						if (posSlot < kEndPosModelIndex)
						{
							prob = (int)(SpecPos + ((2u | (posSlot & 1u)) << numDirectBits) - posSlot - 1);
						}
						else
						{
							numDirectBits -= kNumAlignBits;
							do
							{
								ikq(ref a);
								a.range >>= 1;
								a.code -= a.range & (((a.code - a.range) >> 31) - 1u);
							} while (--numDirectBits != 0);
							prob = Align;
							numDirectBits = kNumAlignBits;
						}
						uint i = 1;
						do
						{
							DummyGetBit(ref a, (int)(prob + i), ref i);
						} while (--numDirectBits != 0);
					}
				}
			}
			ikq(ref a);
			return a.res == ELzmaDummy.DUMMY_ERROR ? ELzmaDummy.DUMMY_ERROR : res;
		}

		/// <summary>
		/// Decodes from <paramref name="src"/> into the dictionary up to <paramref name="dicLimit"/>;
		/// <paramref name="srcLen"/> comes back as the bytes consumed (bytes of an incomplete
		/// symbol are kept in tempBuf and count as consumed).
		/// </summary>
		public static int LzmaDec_DecodeToDic(ref TElLzmaDec p, uint dicLimit, byte[] src, uint srcPos, ref uint srcLen, TSBLzmaFinishMode finishMode, ref TSBLzmaStatus status)
		{
			uint inSize = srcLen;
			srcLen = 0;
			LzmaDec_WriteRem(ref p, dicLimit);
			status = TSBLzmaStatus.LZMA_STATUS_NOT_SPECIFIED;
			while (p.remainLen != kMatchSpecLenStart)
			{
				if (p.needFlush != 0)
				{
					for (; inSize > 0 && p.tempBufSize < RC_INIT_SIZE; srcLen++, inSize--)
					{
						p.tempBuf[p.tempBufSize++] = src[srcPos++];
					}
					if (p.tempBufSize < RC_INIT_SIZE)
					{
						status = TSBLzmaStatus.LZMA_STATUS_NEEDS_MORE_INPUT;
						return SBLzmaCommon.__Global.SZ_OK;
					}
					if (p.tempBuf[0] != 0)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					p.code = ((uint)p.tempBuf[1] << 24) | ((uint)p.tempBuf[2] << 16) | ((uint)p.tempBuf[3] << 8) | p.tempBuf[4];
					p.range = 0xFFFFFFFFu;
					p.needFlush = 0;
					p.tempBufSize = 0;
				}
				bool checkEndMarkNow = false;
				if (p.dicPos >= dicLimit)
				{
					if (p.remainLen == 0 && p.code == 0)
					{
						status = TSBLzmaStatus.LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK;
						return SBLzmaCommon.__Global.SZ_OK;
					}
					if (finishMode == TSBLzmaFinishMode.LZMA_FINISH_ANY)
					{
						status = TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
						return SBLzmaCommon.__Global.SZ_OK;
					}
					if (p.remainLen != 0)
					{
						status = TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					checkEndMarkNow = true;
				}
				if (p.needInitState != 0)
				{
					LzmaDec_InitStateReal(ref p);
				}
				if (p.tempBufSize == 0)
				{
					int bufLimit;
					if (inSize < LZMA_REQUIRED_INPUT_MAX || checkEndMarkNow)
					{
						ELzmaDummy dummyRes = LzmaDec_TryDummy(p, src, (int)srcPos, inSize);
						if (dummyRes == ELzmaDummy.DUMMY_ERROR)
						{
							Array.Copy(src, (int)srcPos, p.tempBuf, 0, (int)inSize);
							p.tempBufSize = inSize;
							srcLen += inSize;
							status = TSBLzmaStatus.LZMA_STATUS_NEEDS_MORE_INPUT;
							return SBLzmaCommon.__Global.SZ_OK;
						}
						if (checkEndMarkNow && dummyRes != ELzmaDummy.DUMMY_MATCH)
						{
							status = TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
							return SBLzmaCommon.__Global.SZ_ERROR_DATA;
						}
						bufLimit = (int)srcPos;
					}
					else
					{
						bufLimit = (int)(srcPos + inSize - LZMA_REQUIRED_INPUT_MAX);
					}
					p.bufBase = src;
					p.buf = (int)srcPos;
					if (LzmaDec_DecodeReal2(ref p, dicLimit, bufLimit) != 0)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					uint processed = (uint)(p.buf - (int)srcPos);
					srcLen += processed;
					srcPos += processed;
					inSize -= processed;
				}
				else
				{
					uint rem = p.tempBufSize, lookAhead = 0;
					while (rem < LZMA_REQUIRED_INPUT_MAX && lookAhead < inSize)
					{
						p.tempBuf[rem++] = src[srcPos + lookAhead++];
					}
					p.tempBufSize = rem;
					if (rem < LZMA_REQUIRED_INPUT_MAX || checkEndMarkNow)
					{
						ELzmaDummy dummyRes = LzmaDec_TryDummy(p, p.tempBuf, 0, rem);
						if (dummyRes == ELzmaDummy.DUMMY_ERROR)
						{
							srcLen += lookAhead;
							status = TSBLzmaStatus.LZMA_STATUS_NEEDS_MORE_INPUT;
							return SBLzmaCommon.__Global.SZ_OK;
						}
						if (checkEndMarkNow && dummyRes != ELzmaDummy.DUMMY_MATCH)
						{
							status = TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
							return SBLzmaCommon.__Global.SZ_ERROR_DATA;
						}
					}
					p.bufBase = p.tempBuf;
					p.buf = 0;
					if (LzmaDec_DecodeReal2(ref p, dicLimit, 0) != 0)
					{
						return SBLzmaCommon.__Global.SZ_ERROR_DATA;
					}
					lookAhead -= rem - (uint)p.buf;
					srcLen += lookAhead;
					srcPos += lookAhead;
					inSize -= lookAhead;
					p.tempBufSize = 0;
				}
			}
			if (p.code == 0)
			{
				status = TSBLzmaStatus.LZMA_STATUS_FINISHED_WITH_MARK;
			}
			return (p.code == 0) ? SBLzmaCommon.__Global.SZ_OK : SBLzmaCommon.__Global.SZ_ERROR_DATA;
		}
	}
}
