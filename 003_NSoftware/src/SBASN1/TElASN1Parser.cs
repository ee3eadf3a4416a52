/*
 * Reads an ASN.1 byte stream it does not own: every byte comes in through the OnRead handler and
 * skipped spans go through OnSkip, while decoded tags are reported through OnTag and the other
 * events. The read helpers wrap DoRead, throw EElASN1ReadError with code 513 when the handler
 * returns a different count than asked, and add each accepted count to FReadSize. Parse drives
 * decoding by calling DecodeField repeatedly from depth zero. Reset clears the counters and most
 * options and detaches every handler, so handlers must be attached again after it and before
 * Parse.
 */
using System;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBTypes;
using SBBaseClasses;
using SBCustomCertStorage;
using SBUtilsCore;
using SBAttrCert;

namespace SBASN1
{
    // ElASN1Parser
    public partial class TElASN1Parser : TSBDisposableBase
    {
	    /// <summary>
	    /// Every read helper gets its bytes through this handler, which receives the buffer and the
	    /// requested count by reference and must set the count to the number of bytes it wrote.
	    /// </summary>
	    protected internal TSBASN1ReadEvent FOnRead;
	    protected internal TSBASN1TagEvent FOnTag;
	    protected internal TSBASN1TagHeaderEvent FOnTagHeader;
	    protected internal TSBASN1SkipEvent FOnSkip;
	    protected internal TSBASN1DataAvailableEvent FOnDataAvailable;
	    protected internal TSBASN1DataEvent FOnData;
	    protected internal TSBASN1DataCompletedEvent FOnDataCompleted;
	    /// <summary>
	    /// Running total of consumed bytes; asn1Read, asn1ReadByte and asn1Skip raise it only after
	    /// their count checks pass, and Reset sets it back to zero.
	    /// </summary>
	    protected internal long FReadSize;
	    protected internal bool FRaiseOnEOC;
	    protected internal long FMaxDataLength;
	    protected internal int FMaxSimpleTagLength;
	    /// <summary>
	    /// Parse sets this to 0 before decoding, and in SingleLoad mode it stops as soon as the
	    /// depth is back at 0 after a field.
	    /// </summary>
	    protected internal int FCurrDepth;
	    protected internal byte[] FIntBufLongTag;
	    protected internal bool FAsyncDataMode;
	    protected internal bool FBusy;
	    /// <summary>
	    /// One-byte scratch buffer shared by asn1ReadByte and DoReadByte, so each call overwrites
	    /// the byte the previous call left there.
	    /// </summary>
	    protected internal byte[] FIntBufByte;
	    protected internal byte[] FIntBufLen;
	    /// <summary>
	    /// Starts empty and is resized to FDataBlockSize by AdjustDataBufferIfNeeded.
	    /// </summary>
	    protected internal byte[] FIntBufData;
	    protected internal int FDataBlockSize;
	    protected internal bool FSingleLoad;

	    // Read - reads specified amount of bytes from within the parser. Raises an exception if fewer bytes than requested are available.
	    protected void asn1Read(ref byte[] Data, int Size, int FromIndex = 0)
	    {
		    // ReadCount goes by reference so the handler can report a short read; any count other
		    // than Size, lower or higher, throws before FReadSize changes.
		    int ReadCount = Size;
		    this.DoRead(ref Data, ref ReadCount);
		    if (ReadCount != Size)
			    throw new EElASN1ReadError(513, "Invalid ASN1 sequence");
		    FReadSize += ReadCount;
	    }

	    // ReadByte - reads one byte from within the parser. Raises an exception if zero bytes were read.
	    protected byte asn1ReadByte()
	    {
		    int ReadCount = 1;
            DoRead(ref FIntBufByte, ref ReadCount);
		    if (ReadCount != 1)
			    throw new EElASN1ReadError(513, "Invalid ASN1 sequence");
		    byte Result = FIntBufByte[0];
		    FReadSize += ReadCount;
		    return Result;
	    }

	    /// <summary>
	    /// Fills Data from its end backwards, so the first byte read lands at Data[Size-1]; for
	    /// Size 3 and input A B C, Data becomes C B A. Size 0 or less reads nothing, and Data must
	    /// already hold at least Size bytes.
	    /// </summary>
	    protected void ReadRevertBytes(ref byte[] Data, int Size)
	    {
		    int i = Size - 1;
		    while (Size > 0)
		    {
			    Data[i] = this.asn1ReadByte();
			    Size--;
			    i--;
		    }
	    }

	    /// <summary>
	    /// Unpacks a base-128 number: each input byte gives its low 7 bits, and a set high bit
	    /// means another byte follows. The value goes into Tag least significant byte first, and
	    /// TagSize becomes its count of significant bytes; input 0x81 0x00 gives Tag[0] = 0x80 and
	    /// TagSize 1. More groups than MaxTagSize bytes can hold throw error 514. Both Revert
	    /// settings give the same byte order; with Revert false the bytes are built in a separate
	    /// array and copied into Tag.
	    /// </summary>
	    protected void ReadRepackedBits(byte[] Tag, ref int TagSize, int MaxTagSize, bool Revert = true)
	    {
		    byte[] TagStorage = new byte[MaxTagSize];
		    int j = 0;
		    int i = 1;
		    byte BitRest = 8;
		    byte[] B = null;
		    do
		    {
			    B = new byte[1];
			    this.asn1Read(ref B, 1);
			    byte B1 = B[0];
			    // TagStorage is filled from index 0 with the 7-bit groups packed most significant
			    // first. BitRest counts the unused low bits left in TagStorage[j], and when fewer
			    // than 7 remain, the group's top bits close the current byte and its remaining
			    // bits start the next one.
			    if (BitRest < 7)
			    {
				    TagStorage[j] = (byte)(TagStorage[j] | ((B1 & 0x7f) >> (7 - BitRest)));
				    i++;
				    j++;
				    if (i > MaxTagSize)
					    throw new EElASN1Error(514, "Tag size too large");
				    BitRest++;
			    }
			    else
				    BitRest -= 7;
			    TagStorage[j] = (byte)((B1 & 0x7f) << BitRest);
		    }
		    while ((B[0] & 0x80) != 0);
		    byte[] Tgt = null;
		    if (!Revert)
			    Tgt = new byte[MaxTagSize];
		    else
			    Tgt = Tag;
		    int k = 0;
		    TagSize = 1;
		    // Walks TagStorage from its last byte back to the first, shifting out the BitRest
		    // padding bits and borrowing the low bits of the byte before. This is what turns the
		    // packed groups into a little-endian byte sequence in Tgt.
		    for (int n = 1, b__1 = i; n <= b__1; n++)
		    {
			    if (TagSize > MaxTagSize)
				    throw new EElASN1Error(514, "Tag size too large");
			    Tgt[k] = (byte)((int)TagStorage[j] >> BitRest);
			    if (n < i)
			    {
				    j--;
				    Tgt[k] = (byte)(Tgt[k] | ((int)TagStorage[j] << (8 - BitRest)));
			    }
			    TagSize++;
			    k++;
		    }
		    // Drops zero bytes from the high end, so TagSize counts only significant bytes.
		    while (Tgt[k] == 0)
		    {
			    k--;
			    TagSize--;
		    }
		    if (!Revert)
			    SBUtils.__Global.SBMove(Tgt, 0, Tag, 0, TagSize);
            SBUtils.__Global.ReleaseArray(ref TagStorage);
            SBUtils.__Global.ReleaseArray(ref B);
	    }

	    // DoRead - low-level Read method.
	    protected void DoRead(ref byte[] Buffer, ref int Size)
	    {
		    // Delegates straight to the handler; with none attached, Buffer and Size are left as
		    // they were.
		    if (FOnRead != null)
			    FOnRead(this, Buffer, ref Size);
	    }

	    /// <summary>
	    /// Unlike asn1ReadByte, reports a short read through its return value instead of throwing,
	    /// leaves FReadSize unchanged, and does not touch B when nothing was read.
	    /// </summary>
	    protected int DoReadByte(ref byte B)
	    {
		    int ReadCount = 1;
		    if (FOnRead != null)
			    FOnRead(this, FIntBufByte, ref ReadCount);
		    if (ReadCount > 0)
			    B = FIntBufByte[0];
		    return ReadCount;
	    }

	    protected void DoTag(short TagType, bool TagConstrained, uint Tag, long Size, byte[] Data, int BitRest, ref bool Valid)
	    {
		    if (FOnTag != null)
			    FOnTag(this, TagType, TagConstrained, Tag, Size, Data, BitRest, ref Valid);
	    }

	    // Skip - skips data from within the parser. Raises an exception if not the whole requested portion can be skipped.
	    protected void asn1Skip(ref long Count)
	    {
		    // The handler may lower Count to the number of bytes it actually skipped; any change
		    // from the requested amount throws 513, and FReadSize grows by the requested count
		    // only on success.
		    long SkipCount = Count;
		    if (FOnSkip != null)
			    FOnSkip(this, ref Count);
		    if (SkipCount != Count)
			    throw new EElASN1ReadError(513, "Invalid ASN1 sequence");
		    FReadSize += SkipCount;
	    }

	    /// <summary>
	    /// Reallocates only when the length differs from FDataBlockSize (a null buffer counts as
	    /// length 0), so a new DataBlockSize takes effect at the next call.
	    /// </summary>
	    protected void AdjustDataBufferIfNeeded()
	    {
		    int len = 0;
		    if (FIntBufData != null)
			    len = FIntBufData.Length;
		    if (len != FDataBlockSize)
			    SBUtils.__Global.SetLength(ref FIntBufData, FDataBlockSize);
	    }

	    public TElASN1Parser() : base()
	    {
		    SBUtils.__Global.SetLength(ref FIntBufLongTag, 4);
		    SBUtils.__Global.SetLength(ref FIntBufByte, 1);
		    SBUtils.__Global.SetLength(ref FIntBufLen, 8);
		    FAsyncDataMode = false;
		    FIntBufData = SBUtils.__Global.EmptyArray();
		    // Default block size of 64 KiB for FIntBufData.
		    FDataBlockSize = 65536;
		    FBusy = false;
		    FSingleLoad = false;
	    }

	    public override void Destroy()
	    {
		    SBUtils.__Global.ReleaseArray(ref FIntBufLongTag);
		    SBUtils.__Global.ReleaseArray(ref FIntBufByte);
		    SBUtils.__Global.ReleaseArray(ref FIntBufLen);
		    SBUtils.__Global.ReleaseArray(ref FIntBufData);
		    base.Destroy();
	    }

	    /// <summary>
	    /// MaxDataLength and DataBlockSize survive a reset; all event handlers are detached.
	    /// </summary>
	    public void Reset()
	    {
		    FReadSize = 0;
		    FRaiseOnEOC = false;
		    FMaxSimpleTagLength = 0;
		    FAsyncDataMode = false;
		    FSingleLoad = false;
		    FOnRead = null;
		    FOnTag = null;
		    FOnTagHeader = null;
		    FOnSkip = null;
		    FOnDataAvailable = null;
		    FOnData = null;
		    FOnDataCompleted = null;
		    FMaxSimpleTagLength = 0;
		    FCurrDepth = 0;
	    }

	    public void Parse()
	    {
		    this.FCurrDepth = 0;
		    // SingleLoad ends after one top-level element; otherwise fields are decoded until
		    // DecodeField returns a negative value.
		    if (FSingleLoad)
			    while (true)
			    {
				    if (DecodeField(true) < 0)
					    break;
				    if (FCurrDepth == 0)
					    break;
			    }
		    else
		    {
			    while (DecodeField(true) >= 0)
			    {
			    }
		    }
	    }

	    public bool RaiseOnEOC { get { return FRaiseOnEOC; } set { FRaiseOnEOC = value; } }
	    public long MaxDataLength { get { return FMaxDataLength; } set { FMaxDataLength = value; } }
	    public int MaxSimpleTagLength { get { return FMaxSimpleTagLength; } set { FMaxSimpleTagLength = value; } }
	    public bool AsyncDataMode { get { return FAsyncDataMode; } set { FAsyncDataMode = value; } }
	    public int CurrDepth { get { return FCurrDepth; } }

        /// <summary>
        /// Handlers are combined into a multicast delegate, so several can be attached; for OnRead
        /// each handler in turn gets the same buffer and the same Size reference.
        /// </summary>
        public event TSBASN1ReadEvent OnRead { add {FOnRead = (TSBASN1ReadEvent)Delegate.Combine(FOnRead, value); } remove {FOnRead = (TSBASN1ReadEvent)Delegate.Remove(FOnRead, value); } }
        public event TSBASN1TagEvent OnTag { add {FOnTag = (TSBASN1TagEvent)Delegate.Combine(FOnTag, value); } remove {FOnTag = (TSBASN1TagEvent)Delegate.Remove(FOnTag, value); } }
        public event TSBASN1TagHeaderEvent OnTagHeader { add {FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Combine(FOnTagHeader, value); } remove {FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Remove(FOnTagHeader, value); } }
        public event TSBASN1SkipEvent OnSkip { add {FOnSkip = (TSBASN1SkipEvent)Delegate.Combine(FOnSkip, value); } remove {FOnSkip = (TSBASN1SkipEvent)Delegate.Remove(FOnSkip, value); } }
        public event TSBASN1DataAvailableEvent OnDataAvailable { add {FOnDataAvailable = (TSBASN1DataAvailableEvent)Delegate.Combine(FOnDataAvailable, value); } remove {FOnDataAvailable = (TSBASN1DataAvailableEvent)Delegate.Remove(FOnDataAvailable, value); } }
        public event TSBASN1DataEvent OnData { add {FOnData = (TSBASN1DataEvent)Delegate.Combine(FOnData, value); } remove {FOnData = (TSBASN1DataEvent)Delegate.Remove(FOnData, value); } }
        public event TSBASN1DataCompletedEvent OnDataCompleted { add {FOnDataCompleted = (TSBASN1DataCompletedEvent)Delegate.Combine(FOnDataCompleted, value); } remove {FOnDataCompleted = (TSBASN1DataCompletedEvent)Delegate.Remove(FOnDataCompleted, value); } }

	    public int DataBlockSize { get { return FDataBlockSize; } set { FDataBlockSize = value; } }
	    public bool SingleLoad { get { return FSingleLoad; } set { FSingleLoad = value; } }

	    public virtual TElASN1Parser.MetaClass GetMetaClass()
	    {
		    return TElASN1Parser.MetaClass.Instance;
	    }

	    public class MetaClass
	    {
		    public static readonly TElASN1Parser.MetaClass Instance = new TElASN1Parser.MetaClass();

		    protected MetaClass()
		    {
		    }

		    public virtual Type ActualType()
		    {
			    return typeof(TElASN1Parser);
		    }

		    public object @new()
		    {
			    return new TElASN1Parser();
		    }
	    }
    }

    internal static class asn1TagType
    {
	    public static short Value;
    }

    internal static class TElASN1ParserClass
    {
	    public static TElASN1Parser.MetaClass Value;
    }
}
