/*
 * Walks an ASN.1 encoding held in a byte range or a stream and reports its tag structure through
 * begin, end and data events. TElASN1StreamProcessor borrows a parser from a pool, pushes a
 * virtual root TElASN1TagInfo, and registers handlers that feed the parser bytes, skip content and
 * report where the current position is. FCurrOffset counts the bytes consumed and becomes the
 * return value. FStack holds the chain of open tags, and each record is taken from and returned to
 * a tag-info factory. In single-tag mode, closing the first top-level tag sets FDataProcessed and
 * zeroes FSizeLeft, and from then on the read and skip handlers return nothing.
 */
namespace SBASN1Tree
{
	using System;
	using SBUtils;
	using SBASN1;
	using System.IO;
	using SBStrUtils;
	using SBBaseClasses;
	using SBLists;

	#pragma warning disable CS1591

	/// <summary>
	/// Adds no members to EElASN1Error, so it exists only so that callers can catch this failure by
	/// its type.
	/// </summary>
	public class EElASN1RestrictionViolationError : EElASN1Error
	{
		public EElASN1RestrictionViolationError(string AMessage) : base(AMessage)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1RestrictionViolationError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Like the restriction-violation error, this passes every argument straight through and is
	/// told apart only by its type.
	/// </summary>
	public class EElASN1PathError : EElASN1Error
	{
		public EElASN1PathError(string AMessage) : base(AMessage)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElASN1PathError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElASN1PathError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Holds one tag's position, sizes, place in the tree and processing flags. Instances are
	/// recycled through TElASN1TagInfoFactory, and a reused instance is cleared by Reset.
	/// </summary>
	public class TElASN1TagInfo : TSBDisposableBase
	{
		protected internal int FTagID;
		protected internal bool FConstrained;
		protected internal long FOffset;
		protected internal long FSize;
		protected internal bool FUndefSize;
		/// <summary>
		/// Header length in bytes. ContentOffset is FOffset plus this value, so a tag at offset 10
		/// with a 2-byte header has its content at 12.
		/// </summary>
		protected internal int FHeaderSize;
		protected internal long FContentSize;
		protected internal TElASN1TagInfo FParent;
		protected internal int FDepth;
		protected internal int FIndex;
		/// <summary>
		/// Slot for callers' own data. Reset clears it, and so does OpenChildTag for each new tag.
		/// </summary>
		protected internal object FData;
		/// <summary>
		/// Reset leaves this flag alone; only the constructor clears it.
		/// </summary>
		protected internal bool FBusy;
		/// <summary>
		/// When set, children of this tag raise neither OnTagBegin nor OnTagEnd, and each child
		/// inherits the flag.
		/// </summary>
		protected internal bool FSkipContent;
		/// <summary>
		/// Marks the placeholder that Process* pushes at the bottom of the stack; SaveToString
		/// prints it as "&lt;ROOT&gt;".
		/// </summary>
		protected internal bool FVirtualRoot;
		/// <summary>
		/// Index to give the next child. OpenChildTag reads it and then increments it, so a
		/// parent's third child gets index 2.
		/// </summary>
		protected internal int FNextChildIndex;

		protected internal long GetContentOffset()
		{
			long result;
			result = FOffset + FHeaderSize;
			return result;
		}

		public TElASN1TagInfo()
		{
			Reset();
			FBusy = false;
		}

		public override void Destroy()
		{
			Reset();
			base.Destroy();
		}

		public void Reset()
		{
			FTagID = 0;
			FConstrained = false;
			FOffset = 0;
			FSize = 0;
			FHeaderSize = 0;
			FContentSize = 0;
			FUndefSize = false;
			FParent = null;
			FDepth = 0;
			FIndex = 0;
			FData = null;
			FSkipContent = false;
			FVirtualRoot = false;
			FNextChildIndex = 0;
		}

		/// <summary>
		/// Produces "name,constrained,offset,size,depth,index", with the size written as "inf" when
		/// the length is undefined.
		/// </summary>
		public string SaveToString()
		{
			string result;
			string S;
			if (!FVirtualRoot)
			{
				if (FUndefSize)
					S = "inf";
				else
					S = SBStrUtils.__Global.IntToStr(FSize);
				result = __Global.GetTagDisplayName(FTagID) + "," + SBUtils.__Global.SBBoolToStr(FConstrained) + "," + SBStrUtils.__Global.IntToStr(FOffset) + "," + S + "," + SBStrUtils.__Global.IntToStr(FDepth) + "," + SBStrUtils.__Global.IntToStr(FIndex);
			}
			else
			{
				result = "<ROOT>";
			}
			return result;
		}

		/// <summary>
		/// Walks up through Parent and prepends each level, joined by colons. For root, A, B: "B",
		/// then ":B", then "A:B", then ":A:B", then "&lt;ROOT&gt;:A:B". The root has no parent, so
		/// no leading colon is added.
		/// </summary>
		public string SaveToStringFullPath()
		{
			string result;
			TElASN1TagInfo TI;
			result = "";
			TI = this;
			while (TI != null)
			{
				result = TI.SaveToString() + result;
				if (TI.Parent != null)
					result = ":" + result;
				TI = TI.Parent;
			}
			return result;
		}

		public int TagID
		{
			get
			{
				return FTagID;
			}
		}

		public bool Constrained
		{
			get
			{
				return FConstrained;
			}
		}

		public long Offset
		{
			get
			{
				return FOffset;
			}
		}

		public long Size
		{
			get
			{
				return FSize;
			}
		}

		public bool UndefSize
		{
			get
			{
				return FUndefSize;
			}
		}

		public int HeaderSize
		{
			get
			{
				return FHeaderSize;
			}
		}

		public long ContentOffset
		{
			get
			{
				return GetContentOffset();
			}
		}

		public long ContentSize
		{
			get
			{
				return FContentSize;
			}
		}

		public TElASN1TagInfo Parent
		{
			get
			{
				return FParent;
			}
		}

		public int Depth
		{
			get
			{
				return FDepth;
			}
		}

		public int Index
		{
			get
			{
				return FIndex;
			}
		}

		public object Data
		{
			get
			{
				return FData;
			}
			set
			{
				FData = value;
			}
		}
	}

	public partial class TElASN1StreamProcessor : TSBDisposableBase
	{
		/// <summary>
		/// Set only for the duration of ProcessStream and null in buffer mode.
		/// </summary>
		protected Stream FInputStream;

		/// <summary>
		/// Bytes the stream may still supply; -1 means read until the stream ends.
		/// </summary>
		protected long FInputStreamCount;

		/// <summary>
		/// When true the stream is never seeked: skips read and discard the bytes, and
		/// ReturnStreamData refuses to run.
		/// </summary>
		protected bool FOnePassMode;

		protected byte[] FBuffer;

		/// <summary>
		/// Start index inside FBuffer, or the stream position at which a non-one-pass run started.
		/// Offsets are measured from this point.
		/// </summary>
		protected long FInputOffset;

		protected long FBufferLength;

		/// <summary>
		/// Bytes consumed since FInputOffset; Process* returns this value.
		/// </summary>
		protected long FCurrOffset;

		/// <summary>
		/// Scratch buffer of 16384 bytes, allocated on first need and used for chunked stream reads
		/// and skips.
		/// </summary>
		protected byte[] FTmpBuffer;

		protected bool FSingleLoad;

		protected bool FDataProcessed;

		/// <summary>
		/// Once FDataProcessed is set in single-tag mode, this stays zero, so every later read and
		/// skip reports zero bytes.
		/// </summary>
		protected long FSizeLeft;

		/// <summary>
		/// Records the most recent header reported by the parser's OnTagHeader event.
		/// </summary>
		protected int FLastHeaderLen;

		protected bool FLastHeaderUndefLen;

		protected long FMaxStreamPos;

		protected int FMaxSimpleTagLength;

		/// <summary>
		/// Open tags, innermost last. Index 0 holds the virtual root during processing, so real
		/// top-level tags get depth 1.
		/// </summary>
		protected ArrayList FStack;

		protected TSBASN1StreamProcessorTagBeginEvent FOnTagBegin;

		protected TSBASN1StreamProcessorTagEndEvent FOnTagEnd;

		protected TSBASN1StreamProcessorTagDataEvent FOnTagData;

		/// <summary>
		/// Per-instance pool used when the global tag cache is turned off; otherwise null.
		/// </summary>
		protected TElASN1TagInfoFactory FLocalTagFactory;

		protected void HandleASN1Read(object Sender, byte[] Buffer, ref int Size)
		{
			// After the single tag has closed, a zero Size tells the parser there is no more
			// input.
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft <= 0))
			{
				Size = 0;
				return;
			}
			// Serves at most the bytes left in the range. With length 100 and 95 already consumed,
			// a request for 10 is cut to 5.
			if (Size < (FBufferLength - FCurrOffset))
			{
				SBUtils.__Global.SBMove(FBuffer, (int)(FInputOffset + FCurrOffset), Buffer, 0, Size);
				FCurrOffset = FCurrOffset + Size;
			}
			else
			{
				Size = (int)(FBufferLength - FCurrOffset);
				SBUtils.__Global.SBMove(FBuffer, (int)(FInputOffset + FCurrOffset), Buffer, 0, Size);
				FCurrOffset = FCurrOffset + Size;
			}
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft > 0))
				FSizeLeft -= Size;
		}

		protected void HandleASN1ReadStream(object Sender, byte[] Buffer, ref int Size)
		{
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft <= 0))
			{
				Size = 0;
				return;
			}
			// Caps the request by the remaining allowance. Stream.Read may return fewer bytes, and
			// FCurrOffset advances only by the amount actually read.
			if (FInputStreamCount >= 0)
				Size = (int)Math.Min(FInputStreamCount, Size);
			Size = FInputStream.Read(Buffer, 0, Size);
			FCurrOffset = FCurrOffset + Size;
			if (FInputStreamCount >= 0)
				FInputStreamCount -= Size;
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft > 0))
				FSizeLeft -= Size;
		}

		protected void HandleASN1TagHeader(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen)
		{
			FLastHeaderLen = HeaderLen;
			FLastHeaderUndefLen = UndefLen;
		}

		/// <summary>
		/// Data is delivered against the innermost open tag, or null when no tag is open. The
		/// handler's SkipRest value is passed back to the parser.
		/// </summary>
		protected void HandleASN1Data(object Sender, object UserData, byte[] Buffer, int StartIndex, int Count, ref bool SkipRest)
		{
			TElASN1TagInfo TI;
			if (FOnTagData != null)
			{
				if (FStack.Count > 0)
					TI = FStack[FStack.Count - 1] as TElASN1TagInfo;
				else
					TI = null;
				FOnTagData(this, TI, Buffer, StartIndex, Count, ref SkipRest);
			}
		}

		protected void HandleASN1Skip(object Sender, ref long Count)
		{
			if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
			{
				Count = 0;
				return;
			}
			// Never skips past the end of the range, and tells the parser through Count how many
			// bytes were actually skipped.
			Count = Math.Min(FBufferLength - FCurrOffset, Count);
			FCurrOffset = FCurrOffset + Count;
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft > 0))
				FSizeLeft -= Count;
		}

		protected void HandleASN1SkipStream(object Sender, ref long Count)
		{
			long I;
			long ReadLen;
			TElASN1StreamProcessor Self = this;
			if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
			{
				Count = 0;
				return;
			}
			if (FInputStreamCount >= 0)
				Count = Math.Min(Count, FInputStreamCount);
			if (Count > 0)
			{
				// A one-pass stream can only move forward by reading, so the skip is done in
				// chunks the size of FTmpBuffer and ends early if the stream runs out.
				if (FOnePassMode)
				{
					Self.AllocateTmpBufferIfNeeded();
					I = Count;
					while (I > 0)
					{
						ReadLen = Math.Min(I, (FTmpBuffer != null)?FTmpBuffer.Length:0);
						ReadLen = FInputStream.Read(FTmpBuffer, 0, (int)(ReadLen));
						if (ReadLen <= 0)
							break;
						I -= ReadLen;
						FCurrOffset = FCurrOffset + ReadLen;
						if (FInputStreamCount >= 0)
							FInputStreamCount -= ReadLen;
					}
				}
				else
				{
					// Seekable mode skips by moving Position directly, without reading.
					FInputStream.Position = FInputStream.Position + Count;
					FCurrOffset = FCurrOffset + Count;
					if (FInputStreamCount >= 0)
						FInputStreamCount -= Count;
				}
			}
			if ((FSingleLoad && FDataProcessed) && (FSizeLeft > 0))
				FSizeLeft -= Count;
		}

		protected void HandleASN1DataAvailableBuffer(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData)
		{
			// In buffer mode no content is pushed, so the parser only reports tag positions.
			ReturnData = false;
		}

		protected void HandleASN1DataAvailableStream(object Sender, byte TagID, long DataLen, ref bool ReturnData, ref object UserData)
		{
			// Stream mode asks for content. UserData is this processor, and HandleASN1Data uses
			// the stack rather than UserData.
			UserData = this;
			ReturnData = true;
		}

		protected void HandleASN1DataCompleted(object Sender, object UserData)
		{
		}

		protected void AllocateTmpBufferIfNeeded()
		{
			if (((FTmpBuffer != null)?FTmpBuffer.Length:0) == 0)
				SBUtils.__Global.SetLength(ref FTmpBuffer, 16383 + 1);
		}

		/// <summary>
		/// Reads Count bytes starting at FInputOffset plus Offset in chunks and hands them to
		/// OnTagData. It stops when the handler sets its flag or the stream ends. Position is
		/// restored in finally, so the parser's own reading carries on where it was.
		/// </summary>
		protected void ReturnStreamData(TElASN1TagInfo TagInfo, long Offset, long Count)
		{
			int Len;
			bool B;
			long SavedPos;
			TElASN1StreamProcessor Self = this;
			if (FOnTagData == null)
				return;
			if (Count == 0)
				return;
			// Going back to earlier bytes needs seeking, which one-pass mode does not allow.
			if (FOnePassMode)
				throw new EElASN1Error(519, "Cannot return data asynchronously in one-pass mode");
			SavedPos = FInputStream.Position;
			try
			{
				FInputStream.Position = FInputOffset + Offset;
				Self.AllocateTmpBufferIfNeeded();
				while (Count > 0)
				{
					Len = (int)(Math.Min(Count, (FTmpBuffer != null)?FTmpBuffer.Length:0));
					Len = FInputStream.Read(FTmpBuffer, 0, Len);
					B = false;
					if (Len > 0)
						FOnTagData(this, TagInfo, FTmpBuffer, 0, Len, ref B);
					if (B || (Len <= 0))
						break;
					Count -= Len;
				}
			}
			finally
			{
				FInputStream.Position = SavedPos;
			}
		}

		protected void OpenChildTag(int Tag, bool Constrained, long Offset, long Size, bool UndefSize, int HeaderSize)
		{
			bool B;
			int ChildIndex;
			TElASN1TagInfo TI;
			TElASN1StreamProcessor Self = this;
			// Depth is set to the stack size before the push, so a child of the root gets depth 1.
			TI = Self.ActiveASN1TagInfoFactory().GetTagInfo();
			TI.FTagID = Tag;
			TI.FConstrained = Constrained;
			TI.FOffset = Offset;
			TI.FUndefSize = UndefSize;
			TI.FHeaderSize = HeaderSize;
			if (UndefSize)
			{
				TI.FSize = 0;
				TI.FContentSize = 0;
			}
			else
			{
				TI.FSize = Size;
				TI.FContentSize = Size - HeaderSize;
			}
			TI.FContentSize = Size - HeaderSize;
			TI.FDepth = FStack.Count;
			TI.FData = null;
			B = false;
			ChildIndex = 0;
			if (FStack.Count == 0)
			{
				TI.FParent = null;
			}
			else
			{
				TI.FParent = FStack[FStack.Count - 1] as TElASN1TagInfo;
				// A parent that is skipping makes its child skip too, and the child's OnTagBegin
				// is never raised. Otherwise the handler may set B to skip this tag's contents.
				B = TI.FParent.FSkipContent;
				ChildIndex = TI.FParent.FNextChildIndex;
				TI.FParent.FNextChildIndex = TI.FParent.FNextChildIndex + 1;
			}
			TI.FIndex = ChildIndex;
			// The tag is pushed before OnTagBegin runs, so the handler sees it as the top of the
			// stack.
			FStack.Add(TI);
			if (!B)
			{
				if (FOnTagBegin != null)
				{
					FOnTagBegin(this, TI, ref B);
				}
			}
			TI.FSkipContent = B;
		}

		protected void CloseCurrentTag()
		{
			TElASN1TagInfo TI;
			TElASN1StreamProcessor Self = this;
			if (FStack.Count > 0)
			{
				TI = FStack[FStack.Count - 1] as TElASN1TagInfo;
				// A tag gets OnTagEnd exactly when it got OnTagBegin, that is when its parent was
				// not skipping, even if the tag itself chose to skip.
				if ((TI.FParent == null || !TI.FParent.FSkipContent) && FOnTagEnd != null)
					FOnTagEnd(this, TI);
				FStack.RemoveAt(FStack.Count - 1);
				Self.ActiveASN1TagInfoFactory().ReleaseTagInfo(ref TI);
				// In single-tag mode, being back at the root after the pop means the first
				// top-level tag is finished.
				if ((FStack.Count <= 1) && FSingleLoad)
				{
					FDataProcessed = true;
					FSizeLeft = 0;
				}
			}
			else
				throw new EElASN1Error(513, "Inconsistent ASN.1 structure");
		}

		protected TElASN1TagInfoFactory ActiveASN1TagInfoFactory()
		{
			TElASN1TagInfoFactory result;
			if (FLocalTagFactory != null)
				result = FLocalTagFactory;
			else
				result = __Global.ASN1TagInfoFactory();
			return result;
		}

		public TElASN1StreamProcessor()
		{
			FStack = new ArrayList();
			FTmpBuffer = null;
			// A local factory is owned by this instance alone, so its thread-safety is turned off.
			if (!__Global.G_ASN1UseGlobalTagCache)
			{
				FLocalTagFactory = new TElASN1TagInfoFactory();
				FLocalTagFactory.ThreadSafe = false;
			}
		}

		public override void Destroy()
		{
			TElASN1StreamProcessor Self = this;
			if (FStack != null)
				FStack.Clear();
			Self.Reset();
			object StackObj;
			StackObj = FStack;
			SBUtils.__Global.FreeAndNil(ref StackObj);
			FStack = (ArrayList)StackObj;
			if (FLocalTagFactory != null)
			{
				object FactoryObj;
				FactoryObj = FLocalTagFactory;
				SBUtils.__Global.FreeAndNil(ref FactoryObj);
				FLocalTagFactory = (TElASN1TagInfoFactory)FactoryObj;
			}
			SBUtils.__Global.ReleaseArray(ref FTmpBuffer);
			base.Destroy();
		}

		public void Reset()
		{
			int I;
			TElASN1TagInfo TI;
			TElASN1StreamProcessor Self = this;
			// Returns every stacked record to the factory before clearing, so pooled objects are
			// not lost.
			for (I = 0; I <= FStack.Count - 1; I++)
			{
				TI = FStack[I] as TElASN1TagInfo;
				Self.ActiveASN1TagInfoFactory().ReleaseTagInfo(ref TI);
			}
			FStack.Clear();
			FOnePassMode = false;
		}

		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int result;
			TElASN1StreamProcessor Self = this;
			result = Self.ProcessBuffer(Buffer, StartIndex, Count, false);
			return result;
		}

		/// <summary>
		/// Returns the number of bytes consumed, or -1 when parsing raised an exception that
		/// DefaultExceptionHandler did not ask to rethrow.
		/// </summary>
		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
		{
			int result;
			TElASN1TagInfo TI;
			TElASN1Parser Parser;
			TElASN1StreamProcessor Self = this;
			FSingleLoad = SingleTag;
			Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();
			try
			{
				FInputStream = null;
				TI = Self.ActiveASN1TagInfoFactory().GetTagInfo();
				try
				{
					TI.FVirtualRoot = true;
					FStack.Add(TI);
					Parser.OnRead += new TSBASN1ReadEvent(HandleASN1Read);
					Parser.OnTag += new TSBASN1TagEvent(HandleASN1Tag);
					Parser.OnTagHeader += new TSBASN1TagHeaderEvent(HandleASN1TagHeader);
					Parser.OnSkip += new TSBASN1SkipEvent(HandleASN1Skip);
					Parser.OnDataAvailable += new TSBASN1DataAvailableEvent(HandleASN1DataAvailableBuffer);
					Parser.RaiseOnEOC = true;
					Parser.MaxSimpleTagLength = 0;
					FBuffer = Buffer;
					FInputOffset = StartIndex;
					FBufferLength = Count;
					FOnePassMode = false;
					Parser.MaxDataLength = FBufferLength;
					Parser.AsyncDataMode = true;
					Parser.SingleLoad = FSingleLoad;

					FCurrOffset = 0;
					result = -1;
					try
					{
						Parser.Parse();
						result = (int)FCurrOffset;
					}
					catch(Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
						{
							throw;
						}
						result = -1;
					}
					if (result >= 0)
					{
						// After a successful parse, tags still open are closed so that OnTagEnd
						// fires for each of them; the root stays in place.
						while (FStack.Count > 1)
							Self.CloseCurrentTag();
					}
					FBuffer = null;
				}
				finally
				{
					// Runs even on failure, so the next call starts with an empty stack and the
					// root record goes back to the pool.
					FStack.Clear();
					Self.ActiveASN1TagInfoFactory().ReleaseTagInfo(ref TI);
				}
			}
			finally
			{
				// Handlers are detached before the parser goes back to the pool, so a reused
				// parser does not call into this instance.
				Parser.OnRead -= new TSBASN1ReadEvent(HandleASN1Read);
				Parser.OnTag -= new TSBASN1TagEvent(HandleASN1Tag);
				Parser.OnTagHeader -= new TSBASN1TagHeaderEvent(HandleASN1TagHeader);
				Parser.OnSkip -= new TSBASN1SkipEvent(HandleASN1Skip);
				Parser.OnDataAvailable -= new TSBASN1DataAvailableEvent(HandleASN1DataAvailableBuffer);
				SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
			}
			return result;
		}

		public long ProcessStream(Stream Stream, long Count, bool OnePass)
		{
			long result;
			TElASN1StreamProcessor Self = this;
			result = Self.ProcessStream(Stream, Count, OnePass, false);
			return result;
		}

		/// <summary>
		/// A Count of zero or less means read until the stream ends. OnePass forbids seeking, which
		/// changes how skips and ReturnStreamData behave.
		/// </summary>
		public long ProcessStream(Stream Stream, long Count, bool OnePass, bool SingleTag)
		{
			long result;
			TElASN1TagInfo TI;
			TElASN1Parser Parser;
			TElASN1StreamProcessor Self = this;
			FSingleLoad = SingleTag;
			Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();
			try
			{
				TI = Self.ActiveASN1TagInfoFactory().GetTagInfo();
				try
				{
					TI.FVirtualRoot = true;
					FStack.Add(TI);
					Parser.OnRead += new TSBASN1ReadEvent(HandleASN1ReadStream);
					Parser.OnTag += new TSBASN1TagEvent(HandleASN1Tag);
					Parser.OnTagHeader += new TSBASN1TagHeaderEvent(HandleASN1TagHeader);
					Parser.OnSkip += new TSBASN1SkipEvent(HandleASN1SkipStream);
					Parser.OnDataAvailable += new TSBASN1DataAvailableEvent(HandleASN1DataAvailableStream);
					// Only stream mode subscribes to OnData, because only
					// HandleASN1DataAvailableStream asks for content.
					Parser.OnData += new TSBASN1DataEvent(HandleASN1Data);
					Parser.OnDataCompleted += new TSBASN1DataCompletedEvent(HandleASN1DataCompleted);
					Parser.RaiseOnEOC = true;
					Parser.MaxSimpleTagLength = 0;
					FInputStream = Stream;
					if (Count > 0)
						FInputStreamCount = Count;
					else
						FInputStreamCount = -1;
					FOnePassMode = OnePass;
					FBuffer = null;
					if (FInputStreamCount != -1)
						Parser.MaxDataLength = FInputStreamCount;
					else
						Parser.MaxDataLength = long.MaxValue;
					Parser.AsyncDataMode = true;
					Parser.SingleLoad = FSingleLoad;
					if (!OnePass)
						FInputOffset = Stream.Position;
					FCurrOffset = 0;
					result = -1;
					try
					{
						Parser.Parse();
						result = FCurrOffset;
					}
					catch(Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
						{
							throw;
						}
						result = -1;
					}
					if (result >= 0)
					{
						while (FStack.Count > 1)
							Self.CloseCurrentTag();
					}
					FInputStream = null;
				}
				finally
				{
					FStack.Clear();
					Self.ActiveASN1TagInfoFactory().ReleaseTagInfo(ref TI);
				}
			}
			finally
			{
				Parser.OnRead -= new TSBASN1ReadEvent(HandleASN1ReadStream);
				Parser.OnTag -= new TSBASN1TagEvent(HandleASN1Tag);
				Parser.OnTagHeader -= new TSBASN1TagHeaderEvent(HandleASN1TagHeader);
				Parser.OnSkip -= new TSBASN1SkipEvent(HandleASN1SkipStream);
				Parser.OnDataAvailable -= new TSBASN1DataAvailableEvent(HandleASN1DataAvailableStream);
				Parser.OnData -= new TSBASN1DataEvent(HandleASN1Data);
				Parser.OnDataCompleted -= new TSBASN1DataCompletedEvent(HandleASN1DataCompleted);
				SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
			}
			return result;
		}

		public event TSBASN1StreamProcessorTagBeginEvent OnTagBegin
		{
			add
			{
				FOnTagBegin += value;
			}
			remove
			{
				FOnTagBegin -= value;
			}		
		}

		public event TSBASN1StreamProcessorTagEndEvent OnTagEnd
		{
			add
			{
				FOnTagEnd += value;
			}
			remove
			{
				FOnTagEnd -= value;
			}		
		}

		public event TSBASN1StreamProcessorTagDataEvent OnTagData
		{
			add
			{
				FOnTagData += value;
			}
			remove
			{
				FOnTagData -= value;
			}		
		}
	}

	#pragma warning restore CS1591
}
