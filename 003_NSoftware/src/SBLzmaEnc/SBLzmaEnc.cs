/*
 * Defines the data shapes of an LZMA encoder: its settings, its main state object, and helper
 * records for output buffering, range coding, length coding and pricing, parse steps, and a saved
 * copy of the model. Only constructors contain logic; they create sub-objects and size the fixed
 * arrays, so each array exists at full length once the object is built. Array sizes follow the
 * decoder's model layout; for example, isMatch has 12 states by 16 position states, and
 * posEncoders has 114 entries. TElSaveState mirrors the model fields of TElLzmaEnc, and
 * TElLenPriceEnc pairs a TElLenEnc with a price table.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBX509;
using SBAlgorithm;
using SBLzmaDec;
using SBLzmaCommon;
using SBMIMEStream;
using System.Runtime.CompilerServices;
namespace SBLzmaEnc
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
/// Encoder settings. Every field is a value type, so the copy constructor yields a fully
/// independent copy.
/// </summary>
public class TElLzmaEncProps
{
    public int level;
    public uint dictSize;
    public ulong reduceSize;
    public int lc;
    public int lp;
    public int pb;
    public int algo;
    public int fb;
    public int btMode;
    public int numHashBytes;
    public uint mc;
    public bool writeEndMark;
    public int numThreads;

    /// <summary>
    /// Copies the 13 fields one by one; a field added to the class must also be added here, or
    /// copies will keep its default.
    /// </summary>
    public TElLzmaEncProps(TElLzmaEncProps v)
    {
        this.level = v.level;
        this.dictSize = v.dictSize;
        this.reduceSize = v.reduceSize;
        this.lc = v.lc;
        this.lp = v.lp;
        this.pb = v.pb;
        this.algo = v.algo;
        this.fb = v.fb;
        this.btMode = v.btMode;
        this.numHashBytes = v.numHashBytes;
        this.mc = v.mc;
        this.writeEndMark = v.writeEndMark;
        this.numThreads = v.numThreads;
    }

    /// <summary>
    /// Leaves every field at its zero default.
    /// </summary>
    public TElLzmaEncProps()
    {
    }
}
}

namespace SBLzmaEnc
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

internal partial class TElLzmaEnc
{
    public object matchFinderObj;
    public IMatchFinder matchFinder;
    public uint optimumEndIndex;
    public uint optimumCurrentIndex;
    public uint longestMatchLength;
    public uint numPairs;
    public uint numAvail;
    public uint numFastBytes;
    public uint additionalOffset;
    public uint state;
    public uint lc;
    public uint lp;
    public uint pb;
    public uint lpMask;
    public uint pbMask;
    public uint lclp;
    public uint[] litProbs;
    public bool fastMode;
    public bool writeEndMark;
    public bool finished;
    public bool multiThread;
    public bool needInit;
    public ulong nowPos64;
    public uint matchPriceCount;
    public uint alignPriceCount;
    public uint distTableSize;
    public uint dictSize;
    /// <summary>
    /// Four repeat distances, matching the four in TElSaveState.reps and TElOptimal.backs.
    /// </summary>
    public uint[] reps = new uint[4];
    public byte[] pad = new byte[128];

    /// <summary>
    /// 4096 parse steps; the initializer leaves them null until the constructor gives each slot its
    /// own TElOptimal.
    /// </summary>
    public TElOptimal[] opt = new TElOptimal[4096];

    /// <summary>
    /// Price tables shaped like their models: 4 x 64 like posSlotEncoder, 4 x 128 over the 128 full
    /// distances, and 16 like posAlignEncoder.
    /// </summary>
    public uint[,] posSlotPrices = new uint[4, 64];
    public uint[,] distancesPrices = new uint[4, 128];
    public uint[] alignPrices = new uint[16];
    public int res;
    public TElRangeEnc rc;
    public bool mtMode;
    public TElMatchFinderMt matchFinderMt;
    public TElMatchFinder matchFinderBase;
    public byte[] g_FastPos;
    public uint[] ProbPrices;
    public uint[] matches;
    /// <summary>
    /// Jagged 12 x 16 arrays here, whereas TElSaveState uses rectangular [12, 16] arrays, so data
    /// moves between them element by element.
    /// </summary>
    public uint[][] isMatch;
    public uint[] isRep;
    public uint[] isRepG0;
    public uint[] isRepG1;
    public uint[] isRepG2;
    public uint[][] isRep0Long;
    public uint[][] posSlotEncoder;
    /// <summary>
    /// 114 = 128 full distances minus kEndPosModelIndex 14, the same size as the decoder's region
    /// between SpecPos and Align.
    /// </summary>
    public uint[] posEncoders;
    public uint[] posAlignEncoder;
    public byte[] pad2 = new byte[128];
    public TElLenPriceEnc lenEnc;
    public TElLenPriceEnc repLenEnc;
    public TElSaveState saveState;

    /// <summary>
    /// Creates every sub-object and sizes the fixed model arrays; litProbs is left null here.
    /// </summary>
    public TElLzmaEnc()
    {
        this.matchFinder = new IMatchFinder();
        this.rc = new TElRangeEnc();
        this.matchFinderMt = new TElMatchFinderMt();
        this.matchFinderBase = new TElMatchFinder();
        this.lenEnc = new TElLenPriceEnc();
        this.repLenEnc = new TElLenPriceEnc();
        this.saveState = new TElSaveState();

        SBUtils.Unit.SetLength(ref this.ProbPrices, 128);
        SBUtils.Unit.SetLength(ref this.matches, 548);
        SBUtils.Unit.SetLength(ref this.isRep, 12);
        SBUtils.Unit.SetLength(ref this.isRepG0, 12);
        SBUtils.Unit.SetLength(ref this.isRepG1, 12);
        SBUtils.Unit.SetLength(ref this.isRepG2, 12);
        SBUtils.Unit.SetLength(ref this.posAlignEncoder, 16);
        SBUtils.Unit.SetLength(ref this.posEncoders, 114);
        SBUtils.Unit.SetLength(ref this.g_FastPos, 2048);
        // isMatch and isRep0Long get 12 rows of 16, one per state and position state;
        // posSlotEncoder gets 4 rows of 64.
        this.isMatch = new uint[12][];
        for (int i = 0; i < this.isMatch.Length; i++)
        {
            this.isMatch[i] = new uint[16];
        }
        this.isRep0Long = new uint[12][];
        for (int i = 0; i < this.isRep0Long.Length; i++)
        {
            this.isRep0Long[i] = new uint[16];
        }
        this.posSlotEncoder = new uint[4][];
        for (int i = 0; i < this.posSlotEncoder.Length; i++)
        {
            this.posSlotEncoder[i] = new uint[64];
        }
        for (int i = 0; i < this.opt.Length; i++)
        {
            this.opt[i] = new TElOptimal();
        }
    }
}
}

namespace SBLzmaEnc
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
/// Output sink record holding the stream, a target array with a write index, a remaining count and
/// an overflow flag; no behavior is defined here.
/// </summary>
internal class TElSeqOutStreamBuf
{
    public ISeqOutStream funcTable;
    public byte[] data;
    public int dataPos;
    public uint rem;
    public bool overflow;
}
}

namespace SBLzmaEnc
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
/// Range encoder state: a 32-bit range and a 64-bit low, cache and cacheSize, an output buffer
/// bufBase with int positions buf and bufLim, the target stream, a processed count and a result
/// code.
/// </summary>
internal class TElRangeEnc
{
    internal uint range;
    internal byte cache;
    internal ulong low;
    internal ulong cacheSize;
    internal int buf;
    internal int bufLim;
    internal byte[] bufBase;
    internal ISeqOutStream outStream;
    internal ulong processed;
    internal int res;
}
}

namespace SBLzmaEnc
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
/// Snapshot layout that matches the encoder's adaptive fields: reps, state, the probability tables,
/// litProbs and both length encoders. Its arrays are rectangular where TElLzmaEnc's are jagged, so
/// copies between them go element by element.
/// </summary>
internal class TElSaveState
{
    public uint[] reps = new uint[4];

    public uint[,] isMatch = new uint[12, 16];

    public uint[] isRep = new uint[12];

    public uint[] isRepG0 = new uint[12];

    public uint[] isRepG1 = new uint[12];

    public uint[] isRepG2 = new uint[12];

    public uint[,] isRep0Long = new uint[12, 16];

    public uint[,] posSlotEncoder = new uint[4, 64];

    public uint[] posEncoders = new uint[114];

    public uint[] posAlignEncoder = new uint[16];
    public uint[] litProbs;
    public TElLenPriceEnc lenEnc;
    public TElLenPriceEnc repLenEnc;
    public uint state;

    /// <summary>
    /// Creates only the two length encoders; litProbs stays null until it is assigned.
    /// </summary>
    public TElSaveState()
    {
        this.lenEnc = new TElLenPriceEnc();
        this.repLenEnc = new TElLenPriceEnc();
    }
}
}

namespace SBLzmaEnc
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
/// A length model p plus a price table for each position state: 16 rows of 272, one entry per
/// length symbol (8 low + 8 mid + 256 high). counters holds one value per row.
/// </summary>
internal class TElLenPriceEnc
{
    public TElLenEnc p;
    public uint tableSize;
    public uint[] counters = new uint[16];
    public uint[][] prices;

    public TElLenPriceEnc()
    {
        this.p = new TElLenEnc();

        this.prices = new uint[16][];
        for (int i = 0; i < this.prices.Length; i++)
        {
            this.prices[i] = new uint[272];
        }
    }
}
}

namespace SBLzmaEnc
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
/// Laid out like the decoder's length coder: one choice and one choice2 probability, 16 x 8 low, 16
/// x 8 mid and 256 high, which is 514 entries in all.
/// </summary>
internal class TElLenEnc
{
    internal uint[] choice;
    internal uint[] choice2;
    internal uint[] low;
    internal uint[] mid;
    internal uint[] high;

    internal TElLenEnc()
    {
        SBUtils.Unit.SetLength(ref this.choice, 1);
        SBUtils.Unit.SetLength(ref this.choice2, 1);
        SBUtils.Unit.SetLength(ref this.low, 128);
        SBUtils.Unit.SetLength(ref this.mid, 128);
        SBUtils.Unit.SetLength(ref this.high, 256);
    }
}
}

namespace SBLzmaEnc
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
/// One step of the parse: its price and state, the posPrev/backPrev pair and a second pair with
/// prev2, and four backs sized like reps.
/// </summary>
internal class TElOptimal
{
    public uint price;
    public uint state;
    public bool prev1IsChar;
    public int prev2;
    public uint posPrev2;
    public uint backPrev2;
    public uint posPrev;
    public uint backPrev;

    public uint[] backs = new uint[4];
}
}
