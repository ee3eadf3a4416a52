/*
 * Decodes LZMA-compressed data with a range decoder that reads one modeled bit at a time against a
 * flat array of 11-bit probability counters. TElLzmaDec carries all state between calls: the
 * model, the circular output dictionary and its write position, the four repeat distances, and any
 * match bytes still owed to the output. Callers construct the decoder, allocate it from the
 * encoded property bytes, initialize it, and then decode. LzmaDecode decodes straight into a
 * caller buffer, while LzmaDec_DecodeToBuf decodes through the dictionary and copies the result
 * out. LzmaDec_DecodeReal2 splits the work so that, until checkDicSize is set, no pass runs past
 * the point where dicSize bytes have been produced.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBX509;
using SBAlgorithm;
using SBLzmaCommon;
using System.Runtime.CompilerServices;
namespace SBLzmaDec
{
using TSBBoolean = System.Boolean;
using TSBByte = System.Byte;
using TSBChar = System.Char;
using TSBInt16 = System.Int16;
using TSBUInt16 = System.UInt16;
using TSBInt32 = System.Int32;
using TSBUInt32 = System.UInt32;
using TSBInt64 = System.Int64;
using TSBUInt64 = System.UInt64;
using TSBString = System.String;
using TDateTime = System.DateTime;
using TSBError = System.Int32;
using TSBDynamicArray = System.Array;
using TSBEnum = System.Int32;
using TSBSize = System.Int32;
using TSBCryptoProviderType = System.Int32;
using TSBMessageHandle = System.IntPtr;
using TSBMessageIndex = System.Int32;
using TSBHandle = System.IntPtr;
using TSBDynamicByteArray = System.Byte[];
using TSBDynamicInt32Array = System.Int32[];
using TSBDynamicInt64Array = System.Int64[];
using TSBDynamicStringArray = System.String[];
using TSBDynamicPointerArray = System.IntPtr[];
using TSBDynamicCharArray = System.Char[];
/// <summary>
/// LzmaDec_DecodeToBuf drops to LZMA_FINISH_ANY for any pass that cannot reach the caller's
/// requested output end, and passes the caller's mode only for the pass that can.
/// </summary>
public enum TSBLzmaFinishMode
{
    LZMA_FINISH_ANY,
    LZMA_FINISH_END
}

/// <summary>
/// lc + lp sets the literal table size in LzmaProps_GetNumProbs, and dicSize drives dictionary
/// allocation and the checkDicSize switch.
/// </summary>
public class TElLzmaProps
{
    public uint lc;
    public uint lp;
    public uint pb;
    public uint dicSize;
}

/// <summary>
/// Selects the extra step GetBitWithProcs runs after a decoded bit: noproc does nothing, proc10 and
/// proc11 change offs using bit, and proc12 and proc13 OR mask or distance2 into distance.
/// </summary>
public enum TSBLocalProc
{
    noproc,
    proc10,
    proc11,
    proc12,
    proc13
}

/// <summary>
/// Reported through the ref status argument; LzmaDecode turns a successful return that ends in
/// LZMA_STATUS_NEEDS_MORE_INPUT into error 6.
/// </summary>
public enum TSBLzmaStatus
{
    LZMA_STATUS_NOT_SPECIFIED,
    LZMA_STATUS_FINISHED_WITH_MARK,
    LZMA_STATUS_NOT_FINISHED,
    LZMA_STATUS_NEEDS_MORE_INPUT,
    LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK

}

public enum ELzmaDummy
{
    DUMMY_ERROR,
    DUMMY_LIT,
    DUMMY_MATCH,
    DUMMY_REP
}

/// <summary>
/// Holds decoder state that persists from call to call, so one instance serves one stream, and its
/// calls must come in stream order.
/// </summary>
public class TElLzmaDec
{
    public TElLzmaProps prop;
    /// <summary>
    /// Flat model array whose regions start at the offsets declared in __Global (IsMatch through
    /// Literal); each entry is a probability on a 0..2048 scale.
    /// </summary>
    public uint[] probs;
    /// <summary>
    /// Circular output window; dicPos is the next write index and wraps to 0 in LzmaDec_DecodeToBuf
    /// when it reaches dicBufSize.
    /// </summary>
    public byte[] dic;
    public byte[] bufBase;
    /// <summary>
    /// Input position compared against bufLimit in LzmaDec_DecodeReal2 to decide whether more
    /// passes can run.
    /// </summary>
    public int buf;
    public uint range;
    public uint code;
    public uint dicPos;
    public uint dicBufSize;
    /// <summary>
    /// Count of bytes produced, advanced in LzmaDec_WriteRem; compared with prop.dicSize while
    /// checkDicSize is still zero.
    /// </summary>
    public uint processedPos;
    /// <summary>
    /// Stays zero until processedPos reaches prop.dicSize, then equals prop.dicSize; while it is
    /// zero, LzmaDec_DecodeReal2 caps each pass at the bytes left before dicSize.
    /// </summary>
    public uint checkDicSize;
    public uint state;

    /// <summary>
    /// Four repeat distances, all reset to 1 by LzmaDec_InitStateReal; reps[0] is the distance that
    /// LzmaDec_WriteRem copies from.
    /// </summary>
    public uint[] reps;
    /// <summary>
    /// Match bytes still owed to the output; a value of kMatchSpecLenStart (274) or more is not a
    /// copy length and ends the loop in LzmaDec_DecodeReal2.
    /// </summary>
    public uint remainLen;
    public int needFlush;
    /// <summary>
    /// Set by LzmaDec_InitDicAndState and cleared by LzmaDec_InitStateReal once the model has been
    /// reset.
    /// </summary>
    public int needInitState;
    /// <summary>
    /// Size of probs at its last allocation, so LzmaDec_AllocateProbs2 can skip reallocation when
    /// new properties need the same count.
    /// </summary>
    public uint numProbs;
    public uint tempBufSize;

    public byte[] tempBuf;

    /// <summary>
    /// Preallocates the four repeat slots and a 20-byte (LZMA_REQUIRED_INPUT_MAX) temporary input
    /// buffer; probs and dic are set later by LzmaDec_Construct and the allocate calls.
    /// </summary>
    public TElLzmaDec()
    {
        SBUtils.Unit.SetLength(ref this.reps, 4);
        SBUtils.Unit.SetLength(ref this.tempBuf, SBLzmaDec.__Global.LZMA_REQUIRED_INPUT_MAX);
    }
}

public partial class __Global
{
    public const TSBLzmaFinishMode LZMA_FINISH_ANY = TSBLzmaFinishMode.LZMA_FINISH_ANY;
    public const TSBLzmaFinishMode LZMA_FINISH_END = TSBLzmaFinishMode.LZMA_FINISH_END;
    public const TSBLzmaStatus LZMA_STATUS_NOT_SPECIFIED = TSBLzmaStatus.LZMA_STATUS_NOT_SPECIFIED;
    public const TSBLzmaStatus LZMA_STATUS_FINISHED_WITH_MARK = TSBLzmaStatus.LZMA_STATUS_FINISHED_WITH_MARK;
    public const TSBLzmaStatus LZMA_STATUS_NOT_FINISHED = TSBLzmaStatus.LZMA_STATUS_NOT_FINISHED;
    public const TSBLzmaStatus LZMA_STATUS_NEEDS_MORE_INPUT = TSBLzmaStatus.LZMA_STATUS_NEEDS_MORE_INPUT;
    public const TSBLzmaStatus LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK = TSBLzmaStatus.LZMA_STATUS_MAYBE_FINISHED_WITHOUT_MARK;
    public const TSBLocalProc noproc = TSBLocalProc.noproc;
    public const TSBLocalProc proc10 = TSBLocalProc.proc10;
    public const TSBLocalProc proc11 = TSBLocalProc.proc11;
    public const TSBLocalProc proc12 = TSBLocalProc.proc12;
    public const TSBLocalProc proc13 = TSBLocalProc.proc13;
    public const ELzmaDummy DUMMY_ERROR = ELzmaDummy.DUMMY_ERROR;
    public const ELzmaDummy DUMMY_LIT = ELzmaDummy.DUMMY_LIT;
    public const ELzmaDummy DUMMY_MATCH = ELzmaDummy.DUMMY_MATCH;
    public const ELzmaDummy DUMMY_REP = ELzmaDummy.DUMMY_REP;
    /// <summary>
    /// LzmaDecode rejects inputs shorter than these 5 bytes with error 6.
    /// </summary>
    public const int LZMA_PROPS_SIZE = 5;
    public const int LZMA_REQUIRED_INPUT_MAX = 20;
    internal const int kNumTopBits = 24;
    /// <summary>
    /// 1 &lt;&lt; 24 = 16777216.
    /// </summary>
    internal const uint kTopValue = 1u << kNumTopBits;
    internal const int kNumBitModelTotalBits = 11;
    /// <summary>
    /// Probabilities are 11-bit (total 2048) and start at 1024, which is even odds; each update
    /// moves a probability by 1/32 of its gap (kNumMoveBits 5).
    /// </summary>
    internal const int kBitModelTotal = 1 << kNumBitModelTotalBits;
    internal const int kNumMoveBits = 5;
    internal const int RC_INIT_SIZE = 5;
    internal const int kNumPosBitsMax = 4;
    internal const int kNumPosStatesMax = 1 << kNumPosBitsMax;
    internal const int kLenNumLowBits = 3;
    internal const int kLenNumLowSymbols = 1 << kLenNumLowBits;
    internal const int kLenNumMidBits = 3;
    internal const int kLenNumMidSymbols = 1 << kLenNumMidBits;
    internal const int kLenNumHighBits = 8;
    internal const int kLenNumHighSymbols = 1 << kLenNumHighBits;
    /// <summary>
    /// A length coder is laid out as two choice bits, then 16 position states x 8 low symbols
    /// (LenLow 2), then 16 x 8 mid symbols (LenMid 130), then 256 high symbols (LenHigh 258), which
    /// gives kNumLenProbs 514.
    /// </summary>
    internal const int LenChoice = 0;
    internal const int LenChoice2 = LenChoice + 1;
    internal const int LenLow = LenChoice2 + 1;
    internal const int LenMid = LenLow + (kNumPosStatesMax << kLenNumLowBits);
    internal const int LenHigh = LenMid + (kNumPosStatesMax << kLenNumMidBits);
    internal const int kNumLenProbs = LenHigh + kLenNumHighSymbols;
    internal const int kNumStates = 12;
    internal const int kNumLitStates = 7;
    internal const int kStartPosModelIndex = 4;
    internal const int kEndPosModelIndex = 14;
    internal const int kNumFullDistances = 1 << (kEndPosModelIndex >> 1);
    internal const int kNumPosSlotBits = 6;
    internal const int kNumLenToPosStates = 4;
    internal const int kNumAlignBits = 4;
    internal const int kAlignTableSize = 1 << kNumAlignBits;
    internal const int kMatchMinLen = 2;
    /// <summary>
    /// 2 + 8 + 8 + 256 = 274, one past the longest encodable match length of 273.
    /// </summary>
    internal const int kMatchSpecLenStart = kMatchMinLen + kLenNumLowSymbols + kLenNumMidSymbols + kLenNumHighSymbols;
    /// <summary>
    /// Each model region starts at the previous region's offset plus its size: IsRep 192, IsRepG0
    /// 204, IsRepG1 216, IsRepG2 228, IsRep0Long 240, PosSlot 432, SpecPos 688, Align 802, LenCoder
    /// 818, RepLenCoder 1332, Literal 1846.
    /// </summary>
    internal const int IsMatch = 0;
    internal const int IsRep = IsMatch + (kNumStates << kNumPosBitsMax);
    internal const int IsRepG0 = IsRep + kNumStates;
    internal const int IsRepG1 = IsRepG0 + kNumStates;
    internal const int IsRepG2 = IsRepG1 + kNumStates;
    internal const int IsRep0Long = IsRepG2 + kNumStates;
    internal const int PosSlot = IsRep0Long + (kNumStates << kNumPosBitsMax);
    internal const int SpecPos = PosSlot + (kNumLenToPosStates << kNumPosSlotBits);
    internal const int Align = SpecPos + kNumFullDistances - kEndPosModelIndex;
    internal const int LenCoder = Align + kAlignTableSize;
    internal const int RepLenCoder = LenCoder + kNumLenProbs;
    internal const int Literal = RepLenCoder + kNumLenProbs;
    internal const int LZMA_BASE_SIZE = Literal;
    /// <summary>
    /// 0x300 = 768 probabilities per literal context.
    /// </summary>
    internal const int LZMA_LIT_SIZE = 0x300;
    internal const int LZMA_DIC_MIN = 1 << 12;

    /// <summary>
    /// Total model size is 1846 fixed entries plus 768 per literal context, with 2^(lc+lp)
    /// contexts; for lc 3 and lp 0 that is 1846 + 6144 = 7990.
    /// </summary>
    internal static uint LzmaProps_GetNumProbs(ref TElLzmaProps p)
    {
        uint __Result = (uint)(SBLzmaDec.__Global.LZMA_BASE_SIZE + (SBLzmaDec.__Global.LZMA_LIT_SIZE << (int)(p.lc + p.lp)));
        return __Result;
    }

    /// <summary>
    /// Flushes up to limit - dicPos bytes of a pending match by copying from reps[0] bytes back,
    /// wrapping to the dictionary end when the source would go below zero; for example, dicBufSize
    /// 4096, dicPos 10 and rep0 20 read index 4086. Copying one byte at a time lets an overlapping
    /// match repeat itself, so rep0 1 repeats the last byte. Bytes not yet written stay in
    /// remainLen for the next call.
    /// </summary>
    internal static void LzmaDec_WriteRem(ref TElLzmaDec p, uint limit)
    {
        // Only a real copy length is flushed; zero means nothing is owed, and 274 or more is a
        // marker.
        if ((p.remainLen != 0) && (p.remainLen < SBLzmaDec.__Global.kMatchSpecLenStart))
        {
            byte[] dic = p.dic;
            uint dicPos = p.dicPos;
            uint dicBufSize = p.dicBufSize;
            uint rep0, rem;
            uint len = p.remainLen;
            rep0 = p.reps[0];
            rem = limit - dicPos;

            if (rem < len)
            {
                len = rem;
            }
            // If these bytes carry processedPos up to prop.dicSize, checkDicSize is switched on
            // here, just as LzmaDec_DecodeReal2 does after a pass.
            if ((p.checkDicSize == 0) && (p.prop.dicSize - p.processedPos <= len))
            {
                p.checkDicSize = p.prop.dicSize;
            }
            p.processedPos += len;
            p.remainLen -= len;
            while (len-- != 0)
            {
                if (dicPos < rep0)
                {
                    dic[dicPos] = dic[dicPos - rep0 + dicBufSize];
                }
                else
                {
                    dic[dicPos] = dic[dicPos - rep0];
                }
                dicPos++;
            }
            p.dicPos = dicPos;
        }
    }

    /// <summary>
    /// Repeats LzmaDec_DecodeReal passes and flushes pending match bytes after each one, until the
    /// output limit or the input bufLimit is reached or remainLen holds a marker of 274 or more. A
    /// nonzero result from a pass is returned at once; otherwise it returns 0 with remainLen
    /// clamped to at most 274.
    /// </summary>
    internal static int LzmaDec_DecodeReal2(ref TElLzmaDec p, uint limit, int bufLimit)
    {
        uint limit2;
        int res;
        bool finished;
        do
        {
            limit2 = limit;
            // While checkDicSize is zero, a pass stops where processedPos would reach dicSize; for
            // example, dicSize 4096, processedPos 4000, dicPos 0 and limit 200 give limit2 96.
            if (p.checkDicSize == 0)
            {
                uint rem = p.prop.dicSize - p.processedPos;
                if (limit - p.dicPos > rem)
                {
                    limit2 = p.dicPos + rem;
                }
            }
            res = LzmaDec_DecodeReal(ref p, limit2, bufLimit);
            if (res != 0)
            {
                return res;
            }
            if ((p.checkDicSize == 0) && (p.processedPos >= p.prop.dicSize))
            {
                p.checkDicSize = p.prop.dicSize;
            }
            // Flushes against the full limit, not limit2, so pending bytes can fill all remaining
            // output.
            LzmaDec_WriteRem(ref p, limit);

            // Loops again only while there is output room and input left and no marker has been
            // set.
            finished = ((p.dicPos < limit) && (p.buf < bufLimit)) ? (p.remainLen >= SBLzmaDec.__Global.kMatchSpecLenStart) : true;
        } while (!finished);
        if (p.remainLen > SBLzmaDec.__Global.kMatchSpecLenStart)
        {
            p.remainLen = SBLzmaDec.__Global.kMatchSpecLenStart;
        }
        res = 0;
        return res;
    }

    /// <summary>
    /// Always drops pending match bytes and buffered temp input and sets needFlush. initDic also
    /// restarts the dicSize counting, and either flag requests a model reset through needInitState.
    /// </summary>
    internal static void LzmaDec_InitDicAndState(ref TElLzmaDec p, bool initDic, bool initState)
    {
        p.needFlush = 1;
        p.remainLen = 0;
        p.tempBufSize = 0;
        if (initDic)
        {
            p.processedPos = 0;
            p.checkDicSize = 0;
            p.needInitState = 1;
        }
        if (initState)
        {
            p.needInitState = 1;
        }
    }

    /// <summary>
    /// Resets every probability to 1024, all four repeat distances to 1 and state to 0, then clears
    /// needInitState; probs must hold at least LzmaProps_GetNumProbs(prop) entries.
    /// </summary>
    internal static void LzmaDec_InitStateReal(ref TElLzmaDec p)
    {
        uint numProbs = SBLzmaDec.__Global.LzmaProps_GetNumProbs(ref p.prop);
        uint i;
        uint[] probs = p.probs;
        for (i = 0; i < numProbs; i++)
        {
            probs[i] = SBLzmaDec.__Global.kBitModelTotal >> 1;
        }
        p.reps[0] = 1;
        p.reps[1] = 1;
        p.reps[2] = 1;
        p.reps[3] = 1;
        p.state = 0;
        p.needInitState = 0;
    }

    /// <summary>
    /// Hands the dictionary to the allocator; the p.dic field itself is not changed here.
    /// </summary>
    internal static void LzmaDec_FreeDict(ref TElLzmaDec p, ref ISzAlloc alloc)
    {
        alloc.Free((byte[])p.dic);
    }

    /// <summary>
    /// Reallocates probs only when it is null or the new properties need a different count. Returns
    /// 2 when the allocation yields null and 0 otherwise, and never touches p.prop.
    /// </summary>
    internal static int LzmaDec_AllocateProbs2(ref TElLzmaDec p, ref TElLzmaProps propNew, ref ISzAlloc alloc)
    {
        uint numProbs = SBLzmaDec.__Global.LzmaProps_GetNumProbs(ref propNew);
        int __result;
        if ((p.probs == null) || (numProbs != p.numProbs))
        {
            SBLzmaDec.__Global.LzmaDec_FreeProbs(p, alloc);
            p.probs = alloc.Alloc(p.probs == null ? null : p.probs.GetType(), numProbs) as uint[];
            p.numProbs = numProbs;
            if (p.probs == null)
            {
                __result = 2;
                return __result;
            }
        }
        __result = 0;
        return __result;
    }

    /// <summary>
    /// Working registers and scratch space for bit decoding, passed by ref through the helpers
    /// below so they all share one range/code pair. Because p refers to the decoder, probability
    /// updates land in its model.
    /// </summary>
    private struct TDecodeState
    {
        internal uint range;
        internal uint code;
        internal TElLzmaDec p;
        internal int buf;
        internal uint ttt;
        internal uint bound;
        internal uint offs;
        internal uint bit;
        internal uint distance;
        internal uint mask;
        internal uint distance2;
        internal int prob;

        internal uint symbol;

        internal uint matchByte;
        internal int probLit;
    }
    /// <summary>
    /// Loads the probability into ttt, which the update helpers reuse, and splits range in
    /// proportion to it: bound = (range &gt;&gt; 11) * prob, and the bit is 0 when code &lt; bound.
    /// For example, range 0x80000000 with prob 1024 gives bound 0x40000000.
    /// </summary>
    private static bool IsBitZero(ref SBLzmaDec.__Global.TDecodeState a, int pp)
    {
        a.ttt = a.p.probs[pp];
        SBLzmaDec.__Global.ikb(ref a);
        a.bound = (a.range >> kNumBitModelTotalBits) * a.ttt;
        bool __result = (a.code < a.bound);
        return __result;
    }

    /// <summary>
    /// Keeps the lower part of the interval and moves the probability 1/32 of the way toward 2048;
    /// for example, 1024 becomes 1056.
    /// </summary>
    private static void UpdateBit0(ref SBLzmaDec.__Global.TDecodeState a, int pp)
    {
        a.range = a.bound;
        a.p.probs[pp] = (uint)(a.ttt + ((kBitModelTotal - a.ttt) >> kNumMoveBits));
    }

    /// <summary>
    /// Takes the upper part of the interval by removing bound from both range and code, and lowers
    /// the probability by 1/32 of itself; for example, 1024 becomes 992.
    /// </summary>
    private static void UpdateBit1(ref SBLzmaDec.__Global.TDecodeState a, int pp)
    {
        a.range = a.range - a.bound;
        a.code = a.code - a.bound;
        a.p.probs[pp] = a.ttt - (a.ttt >> kNumMoveBits);
    }

    private static void ClearOffsBit(ref SBLzmaDec.__Global.TDecodeState a)
    {
        a.offs &= ~a.bit;
    }

    private static void MaskOffsBit(ref SBLzmaDec.__Global.TDecodeState a)
    {
        a.offs &= a.bit;
    }

    private static void OrDistanceMask(ref SBLzmaDec.__Global.TDecodeState a)
    {
        a.distance |= a.mask;
    }

    private static void OrDistance2(ref SBLzmaDec.__Global.TDecodeState a)
    {
        a.distance |= a.distance2;
    }

    /// <summary>
    /// Decodes one bit with the model entry at index p and appends it to i (i becomes 2i or 2i +
    /// 1). It then runs the step that A0 selects for a 0 bit or that A1 selects for a 1 bit.
    /// </summary>
    private static void GetBitWithProcs(ref SBLzmaDec.__Global.TDecodeState a, int p, ref uint i, TSBLocalProc A0, TSBLocalProc A1)
    {
        if (SBLzmaDec.__Global.IsBitZero(ref a, p))
        {
            SBLzmaDec.__Global.UpdateBit0(ref a, p);
            i += i;
            if (A0 == TSBLocalProc.noproc)
            {
                return;
            }
            if (A0 == TSBLocalProc.proc10)
            {
                SBLzmaDec.__Global.ClearOffsBit(ref a);
            }
            else if (A0 == TSBLocalProc.proc11)
            {
                SBLzmaDec.__Global.MaskOffsBit(ref a);
            }
            else if (A0 == TSBLocalProc.proc12)
            {
                SBLzmaDec.__Global.OrDistanceMask(ref a);
            }
            else if (A0 == TSBLocalProc.proc13)
            {
                SBLzmaDec.__Global.OrDistance2(ref a);
            }
        }
        else
        {
            SBLzmaDec.__Global.UpdateBit1(ref a, p);
            i += i + 1;
            if (A1 == TSBLocalProc.noproc)
            {
                return;
            }
            if (A1 == TSBLocalProc.proc10)
            {
                SBLzmaDec.__Global.ClearOffsBit(ref a);
            }
            else if (A1 == TSBLocalProc.proc11)
            {
                SBLzmaDec.__Global.MaskOffsBit(ref a);
            }
            else if (A1 == TSBLocalProc.proc12)
            {
                SBLzmaDec.__Global.OrDistanceMask(ref a);
            }
            else if (A1 == TSBLocalProc.proc13)
            {
                SBLzmaDec.__Global.OrDistance2(ref a);
            }
        }
    }

    private static void GetBit(ref SBLzmaDec.__Global.TDecodeState a, int p, ref uint i)
    {
        SBLzmaDec.__Global.GetBitWithProcs(ref a, p, ref i, TSBLocalProc.noproc, TSBLocalProc.noproc);
    }

    /// <summary>
    /// Indexes the bit-tree node by adding the current prefix i to the tree base.
    /// </summary>
    private static void TreeGetBit(ref SBLzmaDec.__Global.TDecodeState a, int probs, ref uint i)
    {
        probs += (int)i;
        SBLzmaDec.__Global.GetBit(ref a, probs, ref i);
    }

    /// <summary>
    /// Walks a bit tree from node 1 until i reaches limit, then strips the leading 1; for limit 8,
    /// three bits take i from 1 to a value in 8..15, and the result is 0..7.
    /// </summary>
    private static void TreeDecode(ref SBLzmaDec.__Global.TDecodeState a, int probs, uint limit, ref uint i)
    {
        i = 1;
        do
        {
            SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        } while (i < limit);
        i -= limit;
    }

    /// <summary>
    /// After six bits i lies in 64..127, and subtracting 0x40 yields 0..63.
    /// </summary>
    private static void TreeDecodeSixBits(ref SBLzmaDec.__Global.TDecodeState a, int probs, ref uint i)
    {
        i = 1;
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);
        SBLzmaDec.__Global.TreeGetBit(ref a, probs, ref i);

        i -= 0x40;
    }

    /// <summary>
    /// Decodes one literal bit at node prob + symbol, growing symbol the same way a tree walk grows
    /// its prefix.
    /// </summary>
    private static void LiteralBit(ref SBLzmaDec.__Global.TDecodeState a)
    {
        int p = a.prob;
        p += (int)a.symbol;
        SBLzmaDec.__Global.GetBit(ref a, p, ref a.symbol);
    }

    /// <summary>
    /// Reads bits the same way as TDecodeState, but over its own buf using bufPos and bufLimit. Its
    /// update helpers change only range and code, so decoding through it leaves probs unchanged.
    /// </summary>
    private struct TDummyState
    {
        public uint range;
        public int bufPos;
        public int bufLimit;
        public ELzmaDummy res;
        public uint code;

        public byte[] buf;

        public uint ttt;
        public TElLzmaDec p;
        public uint bound;
        public uint offs;
        public uint bit;
    }
    private static bool DummyIsBitZero(ref SBLzmaDec.__Global.TDummyState a, int pp)
    {
        a.ttt = a.p.probs[pp];
        SBLzmaDec.__Global.ikq(ref a);
        a.bound = (a.range >> kNumBitModelTotalBits) * a.ttt;
        bool __result = (a.code < a.bound);
        return __result;
    }

    private static void DummyUpdateBit0(ref SBLzmaDec.__Global.TDummyState a)
    {
        a.range = a.bound;
    }

    private static void DummyUpdateBit1(ref SBLzmaDec.__Global.TDummyState a)
    {
        a.range = a.range - a.bound;
        a.code = a.code - a.bound;
    }

    private static void DummyClearOffsBit(ref SBLzmaDec.__Global.TDummyState a)
    {
        a.offs &= ~a.bit;
    }

    private static void DummyMaskOffsBit(ref SBLzmaDec.__Global.TDummyState a)
    {
        a.offs &= a.bit;
    }

    /// <summary>
    /// Handles only noproc, proc10 and proc11; any other value takes no extra step.
    /// </summary>
    private static void DummyGetBitWithProcs(ref SBLzmaDec.__Global.TDummyState a, int p, ref uint i, TSBLocalProc A0, TSBLocalProc A1)
    {
        if (SBLzmaDec.__Global.DummyIsBitZero(ref a, p))
        {
            SBLzmaDec.__Global.DummyUpdateBit0(ref a);
            i += i;
            if (A0 == TSBLocalProc.noproc)
            {
                return;
            }
            if (A0 == TSBLocalProc.proc10)
            {
                SBLzmaDec.__Global.DummyClearOffsBit(ref a);
            }
            else if (A0 == TSBLocalProc.proc11)
            {
                SBLzmaDec.__Global.DummyMaskOffsBit(ref a);
            }
        }
        else
        {
            SBLzmaDec.__Global.DummyUpdateBit1(ref a);
            i += i + 1;
            if (A1 == TSBLocalProc.noproc)
            {
                return;
            }
            if (A1 == TSBLocalProc.proc10)
            {
                SBLzmaDec.__Global.DummyClearOffsBit(ref a);
            }
            else if (A1 == TSBLocalProc.proc11)
            {
                SBLzmaDec.__Global.DummyMaskOffsBit(ref a);
            }
        }
    }

    private static void DummyGetBit(ref SBLzmaDec.__Global.TDummyState a, int p, ref uint i)
    {
        SBLzmaDec.__Global.DummyGetBitWithProcs(ref a, p, ref i, TSBLocalProc.noproc, TSBLocalProc.noproc);
    }

    /// <summary>
    /// Performs the same tree walk as TreeDecode, but computes the node index inline.
    /// </summary>
    private static void DummyTreeDecode(ref SBLzmaDec.__Global.TDummyState a, int probs, uint limit, ref uint i)
    {
        i = 1;
        do
        {
            int prob = probs;
            prob += (int)i;
            SBLzmaDec.__Global.DummyGetBit(ref a, prob, ref i);
        } while (i < limit);
        i -= limit;
    }

    /// <summary>
    /// Uses empty arrays instead of null. The allocate calls still allocate, because numProbs
    /// starts at 0 while every property set needs at least 1846 entries.
    /// </summary>
    public static void LzmaDec_Construct(TElLzmaDec p)
    {
        p.dic = new byte[0];
        p.probs = new uint[0];
    }

    /// <summary>
    /// Rewinds the write position and performs a full reset of the dictionary counters and the
    /// model.
    /// </summary>
    public static void LzmaDec_Init(TElLzmaDec p)
    {
        p.dicPos = 0;
        LzmaDec_InitDicAndState(ref p, true, true);
    }

    /// <summary>
    /// Decodes the property bytes into a fresh object and installs it in p.prop only after the
    /// model array is ready, so a failure leaves the previous properties in place.
    /// </summary>
    public static int LzmaDec_AllocateProbs(TElLzmaDec p, byte[] props, uint propsSize, ISzAlloc alloc)
    {
        TElLzmaProps propNew = new TElLzmaProps();
        int __result;
        int res;
        res = LzmaProps_Decode(ref propNew, props, propsSize);
        __result = res;
        if (res != 0)
        {

            return __result;
        }

        res = LzmaDec_AllocateProbs2(ref p, ref propNew, ref alloc);
        __result = res;
        if (res != 0)
        {

            return __result;

        }

        p.prop = propNew;
        __result = 0;
        return __result;

    }

    public static void LzmaDec_FreeProbs(TElLzmaDec p, ISzAlloc alloc)
    {
        alloc.Free(p.probs);
    }

    /// <summary>
    /// Works like LzmaDec_AllocateProbs but also allocates a dictionary. Its size is dicSize
    /// rounded up to a multiple of 4 KiB, or of 1 MiB from 4 MiB up, or of 4 MiB from 1 GiB up; for
    /// example, 5000000 becomes 5242880.
    /// </summary>
    public static int LzmaDec_Allocate(TElLzmaDec p, byte[] props, uint propsSize, ISzAlloc alloc)
    {
        TElLzmaProps propNew = new TElLzmaProps();
        uint dictSize;
        uint mask;
        uint newDicSize;
        int __result;
        int res;
        res = LzmaProps_Decode(ref propNew, props, propsSize);
        __result = res;
        if (res != 0)
        {

            return __result;
        }

        res = LzmaDec_AllocateProbs2(ref p, ref propNew, ref alloc);
        __result = res;
        if (res != 0)
        {

            return __result;

        }

        dictSize = propNew.dicSize;
        mask = (1 << 12) - 1;
        if (dictSize >= ((uint)(1) << 30))
        {
            mask = ((1 << 22) - 1);
        }
        else if (dictSize >= ((uint)(1) << 22))
        {
            mask = (1 << 20) - 1;
        }
        newDicSize = (dictSize + mask) & ~mask;
        // If rounding overflowed uint, the unrounded size is kept; for example, 0xFFFFFFFF with
        // mask 0x3FFFFF wraps to 0.
        if (newDicSize < dictSize)
        {
            newDicSize = dictSize;
        }
        // An existing dictionary of matching size is kept. If allocation fails, the model is freed
        // as well and 2 is returned.
        if ((p.dic == null) || (newDicSize != p.dicBufSize))
        {
            SBLzmaDec.__Global.LzmaDec_FreeDict(ref p, ref alloc);
            p.dic = alloc.Alloc(p.dic == null ? null : p.dic.GetType(), newDicSize) as byte[];
            if (p.dic == null)
            {
                SBLzmaDec.__Global.LzmaDec_FreeProbs(p, alloc);
                __result = 2;
                return __result;
            }
        }
        p.dicBufSize = newDicSize;
        p.prop = propNew;
        __result = 0;
        return __result;

    }

    /// <summary>
    /// Releases both arrays through the allocator passed in.
    /// </summary>
    public static void LzmaDec_Free(TElLzmaDec p, ISzAlloc alloc)
    {
        SBLzmaDec.__Global.LzmaDec_FreeProbs(p, alloc);
        SBLzmaDec.__Global.LzmaDec_FreeDict(ref p, ref alloc);
    }

    /// <summary>
    /// Decodes through the circular dictionary and copies each pass's new bytes to dest starting at
    /// destPos. On entry srcLen and destLen give the available input and output; on return they
    /// hold the bytes consumed and produced. It stops on an error, when a pass yields no output, or
    /// when the output is full.
    /// </summary>
    public static int LzmaDec_DecodeToBuf(TElLzmaDec p, byte[] dest, uint destPos, ref uint destLen, byte[] src, uint srcPos, ref uint srcLen, TSBLzmaFinishMode finishMode, ref TSBLzmaStatus status)
    {
        uint size = srcLen;
        uint outSize = destLen;
        srcLen = 0;
        destLen = 0;
        {
            uint inSize, cur, dicPos;
            TSBLzmaFinishMode curFinishMode;
            int res;
            for (;;)
            {
                inSize = size;
                // Wraps the write position once the dictionary end is reached, so the next pass
                // writes from index 0.
                if (p.dicPos == p.dicBufSize)
                {
                    p.dicPos = 0;
                }
                dicPos = p.dicPos;
                // If the request does not fit before the dictionary end, this pass decodes only to
                // the end, with LZMA_FINISH_ANY. For example, with dicBufSize 4096, dicPos 4000
                // and outSize 500, it decodes 96 bytes; the next loop then wraps and asks for 404
                // bytes in the caller's mode.
                if (outSize > p.dicBufSize - dicPos)
                {
                    cur = p.dicBufSize;
                    curFinishMode = TSBLzmaFinishMode.LZMA_FINISH_ANY;
                }
                else
                {
                    cur = dicPos + outSize;
                    curFinishMode = finishMode;
                }
                res = SBLzmaDec.__Global.LzmaDec_DecodeToDic(ref p, cur, src, srcPos, ref inSize, curFinishMode, ref status);
                srcPos += inSize;
                size -= inSize;
                srcLen += inSize;
                // cur now holds this pass's byte count; it is copied out even when res is nonzero,
                // so destLen matches what was decoded.
                cur = p.dicPos - dicPos;
                SBUtils.Unit.SBMove(p.dic, (int)dicPos, dest, (int)destPos, (int)cur);
                destPos += cur;
                outSize -= cur;
                destLen += cur;
                if (res != 0)
                {
                    return res;
                }
                if ((cur == 0) || (outSize == 0))
                {
                    res = 0;
                    return res;
                }
            }
        }
    }


    /// <summary>
    /// One-shot decode that uses dest itself as the dictionary, sized by destLen, so the output is
    /// never copied and destLen ends as the final dicPos. srcLen returns the bytes consumed. Only
    /// the model is freed at the end, because the dictionary is the caller's buffer.
    /// </summary>
    public static int LzmaDecode(byte[] dest, ref uint destLen, byte[] src, ref uint srcLen, byte[] propData, uint propSize, TSBLzmaFinishMode finishMode, ref TSBLzmaStatus status, ref ISzAlloc alloc)
    {
        TElLzmaDec p;
        uint inSize = srcLen;
        uint outSize = destLen;
        destLen = 0;
        srcLen = 0;
        status = TSBLzmaStatus.LZMA_STATUS_NOT_SPECIFIED;
        // Inputs shorter than LZMA_PROPS_SIZE fail with 6 before anything is allocated.
        if (inSize < LZMA_PROPS_SIZE)
        {
            int __result = 6;
            return __result;
        }
        p = new TElLzmaDec();
        SBLzmaDec.__Global.LzmaDec_Construct(p);
        int res = SBLzmaDec.__Global.LzmaDec_AllocateProbs(p, propData, propSize, alloc);
        if (res != 0)
        {
            return res;
        }
        p.dic = dest;
        p.dicBufSize = outSize;
        SBLzmaDec.__Global.LzmaDec_Init(p);
        srcLen = inSize;
        res = SBLzmaDec.__Global.LzmaDec_DecodeToDic(ref p, outSize, src, 0, ref srcLen, finishMode, ref status);
        destLen = (p.dicPos);
        // A successful decode that still needed more input is reported as error 6.
        if ((res == 0) && (status == TSBLzmaStatus.LZMA_STATUS_NEEDS_MORE_INPUT))
            res = 6;
        SBLzmaDec.__Global.LzmaDec_FreeProbs(p, alloc);
        return res;
    }

    /// <summary>
    /// Calls LzmaDecode with LZMA_FINISH_ANY and the shared SBLzmaCommon g_Alloc allocator; the
    /// final status is not passed back.
    /// </summary>
    public static int LzmaUncompress(byte[] dest, ref uint destLen, byte[] src, ref uint srcLen, byte[] props, uint propsSize)
    {
        TSBLzmaStatus initialStatus = default(TSBLzmaStatus);
        TSBLzmaStatus status = initialStatus;
        int __result = SBLzmaDec.__Global.LzmaDecode(dest, ref destLen, src, ref srcLen, props, propsSize, TSBLzmaFinishMode.LZMA_FINISH_ANY, ref status, ref SBLzmaCommon.__Global.g_Alloc);
        return __result;

    }

}

/// <summary>
/// Exposes the __Global members under the name Unit and adds nothing of its own.
/// </summary>
public class Unit : __Global
{
}
}
