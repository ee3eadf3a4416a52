using System;
using System.IO;
using System.Runtime;
using System.Security.Cryptography;
using SBASN1;
using SBBaseClasses;
using SBCustomCertStorage;
using SBConstants;
using SBLists;
using SBUtils;

namespace SBASN1Tree
{
    public partial class TElASN1ConstrainedTag : TElASN1CustomTag
    {
        /// <summary>
        /// Child tags in document order; this tag owns them, since ClearList, RemoveField and
        /// Destroy free each one as it is taken out.
        /// </summary>
        protected internal ArrayList FList;
        /// <summary>
        /// Stack of constrained tags used while building the tree, created lazily by StackAddEntry;
        /// index 0 is the bottom and the last index the top.
        /// </summary>
        protected internal ArrayList FStack;
        /// <summary>
        /// Private copy of the input made by the buffer loads; it outlives the parse only when
        /// ReadOnly is true, and LoadFromRootBuffer later reads child content from the root tag's
        /// copy.
        /// </summary>
        protected internal byte[] FBuffer;
        /// <summary>
        /// Read cursor shared by the read and skip handlers: an index into FBuffer for buffer
        /// loads, an offset past FRootBufferOffset for root-buffer loads, and an absolute stream
        /// position for stream loads.
        /// </summary>
        protected internal long FCurrBufferIndex;
        /// <summary>
        /// When set together with FDataProcessed, the read and skip handlers count FSizeLeft down
        /// and return zero once it runs out, so a single-element load can stop before the input
        /// ends.
        /// </summary>
        protected internal bool FSingleLoad;
        protected internal bool FDataProcessed;
        protected internal long FSizeLeft;
        /// <summary>
        /// Header length and indefinite-length flag of the most recent header, recorded by
        /// HandleASN1TagHeader.
        /// </summary>
        protected internal int FLastHeaderLen;
        protected internal bool FLastUndefLen;
        /// <summary>
        /// Set only during stream loads and null for buffer loads; Destroy drops the reference
        /// without closing the stream.
        /// </summary>
        protected internal Stream FInputStream;
        /// <summary>
        /// Absolute stream position past which the stream handlers never read or skip, e.g. start
        /// position 100 with Count 50 gives 150.
        /// </summary>
        protected internal long FMaxStreamPos;
        protected internal int FMaxSimpleTagLength;
        /// <summary>
        /// Defaults to saStoreStream in the constructor; in this class it is otherwise only read
        /// and written through the StreamAccess property.
        /// </summary>
        protected internal TSBASN1StreamAccess FStreamAccess;
        protected internal long FRootBufferOffset;
        /// <summary>
        /// Picks which buffer HandleASN1Skip bounds a skip against: the root tag's buffer when
        /// false, this tag's own FBuffer when true.
        /// </summary>
        protected internal bool FCopyBuffers;

        protected internal void ClearList()
        {
            TElASN1CustomTag Tag = null;

            // Each child is removed from the list before it is freed, so the list never holds a
            // freed tag, even part way through.
            while (FList.Count > 0)
            {
                Tag = (FList[0] as TElASN1CustomTag);
                FList.RemoveAt(0);

                {
                    object tempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    Tag = (TElASN1CustomTag)tempObj;
                }
            }
        }

        protected internal int GetCount()
        {
            int Result = FList.Count;

            return Result;
        }

        /// <summary>
        /// Writes the indefinite-length form: tag byte, 0x80, each child's encoding, then the two
        /// zero bytes of the end-of-contents mark. Follows the size-query convention: when Size is
        /// too small it returns false with Size set to the bytes needed and writes nothing.
        /// </summary>
        protected internal bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool Result = false;
            int ContentSize = 0, I = 0, LengthForTag = 0;
            byte[] TempBuffer = null;

            try
            {
                // First pass only measures: each child is asked with no room (LengthForTag 0) so
                // that it reports its encoded length, which is summed into ContentSize.
                ContentSize = 0;
                {
                    int stopVar_I = FList.Count - 1;
                    for (I = 0; I <= stopVar_I; I++)
                    {
                        LengthForTag = 0;
                        (FList[I] as TElASN1CustomTag).SaveToBuffer(ref TempBuffer, 0, ref LengthForTag);
                        ContentSize += LengthForTag;
                    }
                }

                // 2 bytes for tag + 2 bytes for ending
                if (ContentSize + 4 > Size)
                {
                    Size = ContentSize + 4;
                    return Result;
                }
                // E.g. two children of 5 and 7 bytes give ContentSize 12 and Size 16.
                Size = ContentSize + 4;

                Buffer[StartIndex] = FTagId;
                Buffer[StartIndex + 1] = 0x80;
                // Children are written after the two header bytes, offset from StartIndex;
                // StartIndexV tracks bytes written so far relative to StartIndex.
                int StartIndexV = 2;
                {
                    int stopVar_I2 = FList.Count - 1;
                    for (I = 0; I <= stopVar_I2; I++)
                    {
                        // Each child gets all remaining room from Size and reports back how much
                        // it used, which moves StartIndexV forward.
                        LengthForTag = Size - StartIndexV;
                        (FList[I] as TElASN1CustomTag).SaveToBuffer(ref Buffer, StartIndex + StartIndexV, ref LengthForTag);
                        StartIndexV += LengthForTag;
                    }
                }

                // End-of-contents mark, then Size reports the total bytes written, header and mark
                // included.
                Buffer[StartIndex + StartIndexV] = 0;
                Buffer[StartIndex + StartIndexV + 1] = 0;
                Size = StartIndexV + 2;
                
                Result = true;
            }
            finally
            {
                // TempBuffer is released in finally, so it is freed even when a child's save
                // throws.
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }

            return Result;
        }

        /// <summary>
        /// Parses a child's content directly out of the root tag's buffer without copying it.
        /// Offset is where the content starts in ((TElASN1ConstrainedTag)FRootTag).FBuffer and Size caps how much the parser
        /// may consume.
        /// </summary>
        protected internal bool LoadFromRootBuffer(long Offset, long Size)
        {
            // Unlike LoadFromBuffer, this does not set FRootTag, FReadOnly or FCopyBuffers; they
            // must already hold the root's values, and HandleASN1ReadFromRoot raises error 519
            // when FRootTag is null.
            bool Result = false;

            if (Size > __Global.G_MaxASN1BufferLength)
            {
                throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
            }

            FSingleLoad = false;
            FDataProcessed = false;

            TElASN1Parser Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

            try
            {
                FInputStream = null;

                // Handlers are attached before Parse; the parser pulls bytes through OnRead and
                // OnSkip and reports structure through OnTagHeader and OnTag.
                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadFromRoot);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                // End-of-contents marks are reported as events so indefinite-length tags can be
                // closed.
                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;
                Parser.MaxDataLength = Size;
                Parser.AsyncDataMode = FReadOnly;

                FCurrBufferIndex = 0;
                // FCurrBufferIndex counts from Offset, so reads come from ((TElASN1ConstrainedTag)FRootTag).FBuffer at
                // FRootBufferOffset + FCurrBufferIndex.
                FRootBufferOffset = Offset;

                // Result starts true and drops to false only when Parse throws and the default
                // handler swallows the exception; when the handler returns true the exception is
                // rethrown instead.
                Result = true;
                try
                {
                    Parser.Parse();
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBuffer"))
                        throw;}
                    Result = false;
                }
            }
            finally
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method; this runs in finally so the parser returned to the factory keeps no
                // handlers on this tag.
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadFromRoot);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }

            return Result;
        }

        protected internal override bool GetConstrained()
        {
            // This class always reports itself as constrained.
            bool Result = true;
            return Result;
        }

        /// <summary>
        /// Reads one byte at an absolute Offset and restores the stream's original position in
        /// finally, so callers see the position unchanged whether the read succeeds or throws error
        /// 517 at end of stream.
        /// </summary>
        protected internal byte GetByteFromStream(Stream Stream, long Offset)
        {
            byte Result = 0;

            long Pos = 0, Count = 0;
            byte[] B = null;

            Pos = Stream.Position;
            try
            {
                Stream.Position = Offset;
                SBUtils.__Global.SetLength(ref B, 1);
                Count = Stream.Read(B, 0, 1);
                if (Count == 0)
                    throw new EElASN1Error(517, "End of stream reached");

                Result = B[0];
            }
            finally
            {
                Stream.Position = Pos;
                SBUtils.__Global.ReleaseArray(ref B);
            }

            return Result;
        }

        /// <summary>
        /// True when any child reports an unknown size; constrained children answer by checking
        /// their own children in turn. An empty tag returns false.
        /// </summary>
        protected internal override bool UnknownSize()
        {
            TElASN1ConstrainedTag tempThis = this;
            int i = 0;
            bool Result = false;
            {
                int stopVar_i = tempThis.Count - 1;
                for (i = 0; i <= stopVar_i; i++)
                {
                    if (tempThis.GetField(i).UnknownSize())
                    {
                        Result = true;
                        return Result;
                    }
                }
            }

            Result = false;
            return Result;
        }

        /// <summary>
        /// Creates a constrained or simple child, appends it, and returns its index from
        /// ArrayList.Add. It does not check read-only; AddField does that before calling it.
        /// </summary>
        protected internal int InternalAddField(bool Constrained)
        {
            int Result = 0;
            TElASN1CustomTag Tag = null;

            if (Constrained)
            {
                Tag = TElASN1ConstrainedTag.CreateInstance();
            }
            else
            {
                Tag = TElASN1SimpleTag.CreateInstance();
            }

            Result = FList.Add(Tag);

            return Result;
        }

        /// <summary>
        /// Serves parser reads from FBuffer: it copies Size bytes, or fewer when fewer remain, and
        /// moves FCurrBufferIndex on. E.g. a 10-byte buffer at index 7 asked for 5 bytes sets Size
        /// to 3; at index 10 it returns Size 0, which ends input.
        /// </summary>
        protected internal void HandleASN1Read(System.Object Sender, byte[] Buffer, ref int Size)
        {
            // In single-load mode, once FDataProcessed is set and FSizeLeft is used up, the parser
            // gets no more data.
            if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
            {
                Size = 0;
                return;
            }


            // Strict less-than: when the request equals the remaining count, the else branch
            // copies the same amount.
            if (Size < (FBuffer!=null?((Array)FBuffer).LongLength:0) - FCurrBufferIndex)
            {
                SBUtils.__Global.SBMove(FBuffer, (int)(FCurrBufferIndex), Buffer, 0, Size);
                FCurrBufferIndex += Size;
            }
            else
            {
                Size = (int)((FBuffer!=null?((Array)FBuffer).LongLength:0) - FCurrBufferIndex);
                SBUtils.__Global.SBMove(FBuffer, (int)(FCurrBufferIndex), Buffer, 0, Size);
                FCurrBufferIndex += Size;
            }

            // Only reads made after FDataProcessed is set count against FSizeLeft.
            if ((FSingleLoad && FDataProcessed) && FSizeLeft > 0)
                FSizeLeft -= Size;
        }

        /// <summary>
        /// Serves reads from the root tag's buffer at FRootBufferOffset + FCurrBufferIndex, so a
        /// child parses its content in place without its own copy.
        /// </summary>
        protected internal void HandleASN1ReadFromRoot(System.Object Sender, byte[] Buffer, ref int Size)
        {
            if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
            {
                Size = 0;
                return;
            }

            if (FRootTag == null)
                throw new EElASN1Error(519, "Internal error");

            int MaxRead = 0;
            // Caps each read at the content bytes left, e.g. FTagSize 20, FTagHeaderSize 2 and 10
            // bytes consumed give MaxRead 8.
            MaxRead = (int)(FTagSize - FTagHeaderSize - FCurrBufferIndex);
            if (Size > MaxRead)
                Size = MaxRead;

            SBUtils.__Global.SBMove(((TElASN1ConstrainedTag)FRootTag).FBuffer, (int)(FRootBufferOffset + FCurrBufferIndex), Buffer, 0, Size);
            FCurrBufferIndex += Size;

            if ((FSingleLoad && FDataProcessed) && FSizeLeft > 0)
                FSizeLeft -= Size;
        }

        /// <summary>
        /// FCurrBufferIndex is an absolute stream position, so the stream is re-seeked before every
        /// read; reads stay in step even if the stream was moved between calls.
        /// </summary>
        protected internal void HandleASN1ReadStream(System.Object Sender, byte[] Buffer, ref int Size)
        {
            if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
            {
                Size = 0;
                return;
            }

            FInputStream.Position = FCurrBufferIndex;
            // Never reads past FMaxStreamPos, and Stream.Read may return fewer bytes than asked,
            // so Size is taken from its return value.
            Size = (int)SBUtils.__Global.Min(FMaxStreamPos - FCurrBufferIndex, Size);
            Size = FInputStream.Read(Buffer, 0, Size);
            FCurrBufferIndex += Size;
            if ((FSingleLoad && FDataProcessed) && FSizeLeft > 0)
                FSizeLeft -= Size;
        }

        /// <summary>
        /// Only records the latest header's length and indefinite-length flag in FLastHeaderLen and
        /// FLastUndefLen.
        /// </summary>
        protected internal void HandleASN1TagHeader(System.Object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen)
        {
            FLastHeaderLen = HeaderLen;
            FLastUndefLen = UndefLen;
        }

        /// <summary>
        /// Skips bytes by moving the cursor without copying, clamping Count to what is left so the
        /// parser learns how far it really moved.
        /// </summary>
        protected internal void HandleASN1Skip(System.Object Sender, ref long Count)
        {
            if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
            {
                Count = 0;
                return;
            }

            if (!FCopyBuffers)
            {
                // With buffers not copied, the cursor is relative to FRootBufferOffset in the
                // root's buffer, so the bytes left are the root buffer length minus both.
                Count = SBUtils.__Global.Min(((((TElASN1ConstrainedTag)FRootTag).FBuffer!=null?((Array)((TElASN1ConstrainedTag)FRootTag).FBuffer).LongLength:0)) - FCurrBufferIndex - FRootBufferOffset, Count);
            }
            else
            {
                Count = SBUtils.__Global.Min((FBuffer!=null?((Array)FBuffer).LongLength:0) - FCurrBufferIndex, Count);
            }

            FCurrBufferIndex += Count;

            if ((FSingleLoad && FDataProcessed) && FSizeLeft > 0)
                FSizeLeft -= Count;
        }

        /// <summary>
        /// Skips in a stream by clamping to FMaxStreamPos and seeking forward; nothing is read.
        /// </summary>
        protected internal void HandleASN1SkipStream(System.Object Sender, ref long Count)
        {
            if ((FSingleLoad && FDataProcessed) && FSizeLeft <= 0)
            {
                Count = 0;
                return;
            }

            Count = SBUtils.__Global.Min(FMaxStreamPos - FCurrBufferIndex, Count);
            this.FInputStream.Position = FCurrBufferIndex + Count;
            FCurrBufferIndex += Count;

            if ((FSingleLoad && FDataProcessed) && FSizeLeft > 0)
                FSizeLeft -= Count;
        }

        /// <summary>
        /// A null stack counts as empty here and in StackIsEmpty, so callers need not care whether
        /// StackAddEntry has run yet.
        /// </summary>
        protected internal bool StackIsNotEmpty()
        {
            bool Result = FStack != null && FStack.Count > 0;
            return Result;
        }

        protected internal bool StackIsEmpty()
        {
            bool Result = (FStack == null || FStack.Count == 0);
            return Result;
        }

        /// <summary>
        /// Pops the top entry; error 521 is raised on an empty or never-created stack, as in both
        /// getters below.
        /// </summary>
        protected internal void StackRemoveLastEntry()
        {
            if (FStack == null || FStack.Count == 0)
                throw new EElASN1Error(521, "Undefined length tag stack is empty");

            FStack.RemoveAt(FStack.Count - 1);
        }

        /// <summary>
        /// Returns the bottom entry, the first one pushed, without removing it.
        /// </summary>
        protected internal TElASN1ConstrainedTag StackGetFirstEntry()
        {
            if (FStack == null || FStack.Count == 0)
                throw new EElASN1Error(521, "Undefined length tag stack is empty");

            TElASN1ConstrainedTag Result = FStack[0] as TElASN1ConstrainedTag;
            return Result;
        }

        /// <summary>
        /// Returns the top entry, the last one pushed, without removing it.
        /// </summary>
        protected internal TElASN1ConstrainedTag StackGetLastEntry()
        {
            if (FStack == null || FStack.Count == 0)
                throw new EElASN1Error(521, "Undefined length tag stack is empty");

            TElASN1ConstrainedTag Result = FStack[FStack.Count - 1] as TElASN1ConstrainedTag;
            return Result;
        }
        /// <summary>
        /// Creates the stack on first use and returns the new entry's index.
        /// </summary>
        protected internal int StackAddEntry(TElASN1ConstrainedTag Tag)
        {
            int Result = 0;

            if (FStack == null)
                FStack = new ArrayList();

            Result = FStack.Add(Tag);
            return Result;
        }

        protected internal void StackClear()
        {
            if (FStack != null)
                FStack.Clear();
        }

        /// <summary>
        /// Full encoded size of this tag: children's encoded sizes summed, plus tag byte and length
        /// bytes when FWriteHeader is set.
        /// </summary>
        protected internal override long GetEncodedLen()
        {
            long Result = 0;

            long ContentSize = 0, HeaderSize = 0, Temp = 0;
            int I = 0;

            ContentSize = 0;
            {
                int stopVar_I = FList.Count - 1;
                for (I = 0; I <= stopVar_I; I++)
                {
                    ContentSize += (FList[I] as TElASN1CustomTag).GetEncodedLen();
                }
            }

            // Without a header only the children's bytes are counted.
            if (!FWriteHeader)
            {
                Result = ContentSize;
                return Result;
            }

            if (FUndefSize)
            {
                // If unknown size is used, we take 4 bytes into account (2 bytes tag ID + EOC mark)
                Result = ContentSize + 4;
                return Result;
            }

            // Short form: one length byte for up to 127 content bytes, e.g. 100 content bytes give
            // 100 + 1 + 1 = 102.
            if (ContentSize <= 127)
                HeaderSize = 1;
            else
            {
                // Long form: one 0x8n byte plus one byte per significant byte of the length, e.g.
                // 300 shifts to 1 then 0, so HeaderSize is 3 and the result is 300 + 3 + 1 = 304.
                Temp = ContentSize;
                HeaderSize = 1;
                while (Temp > 0)
                {
                    Temp = Temp >> 8;
                    HeaderSize++;
                }
            }

            // 1 byte for tag ID
            Result = ContentSize + HeaderSize + 1;
            return Result;
        }


        /// <summary>
        /// FRootTag stays null until a load sets it; FCopyBuffers starts from the global default,
        /// which each buffer load reads again.
        /// </summary>
        public TElASN1ConstrainedTag()
            : base()
        {
            FList = new ArrayList();
            FStreamAccess = TSBASN1StreamAccess.saStoreStream;

            FRootTag = null;
            FRootBufferOffset = 0;
            FCopyBuffers = __Global.G_ASN1CopyBuffers;
        }

		/// <summary>
		/// Frees every child, then the child list and the stack, and releases FBuffer before the
		/// base class tears down its own state.
		/// </summary>
		public override void Destroy()
		{
			TElASN1CustomTag Tag = null;

            int stopVar_i = FList.Count - 1;
            for (int i = 0; i <= stopVar_i; i++)
            {
                Tag = FList[i] as TElASN1CustomTag;
                {
                    object tempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref tempObj);
                    Tag = (TElASN1CustomTag)tempObj;
                }
            }

            {
                System.Object tempObj = FList;
                SBUtils.__Global.FreeAndNil(ref tempObj);
                FList = (ArrayList)tempObj;
            }
            {
                System.Object tempObj2 = FStack;
                SBUtils.__Global.FreeAndNil(ref tempObj2);
                FStack = (ArrayList)tempObj2;
            }

            SBUtils.__Global.ReleaseArray(ref FBuffer);
            FInputStream = null;

            base.Destroy();
		}

        public static new TElASN1ConstrainedTag CreateInstance()
        {
            TElASN1ConstrainedTag Result = new TElASN1ConstrainedTag();
            return Result;
        }

        /// <summary>
        /// Copies the whole buffer into FBuffer, makes this tag the root, and parses it into
        /// children. Returns false when parsing fails and the default handler swallows the
        /// exception; throws error 518 when the buffer exceeds G_MaxASN1BufferLength.
        /// </summary>
        public override bool LoadFromBuffer(byte[] Buffer, bool ReadOnly)
        {
            bool Result = false;

            if ((Buffer!=null?((Array)Buffer).Length:0) > __Global.G_MaxASN1BufferLength)
            {
                throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
            }

            FSingleLoad = false;
            FDataProcessed = false;
            FReadOnly = ReadOnly;
            FCopyBuffers = __Global.G_ASN1CopyBuffers;
            FRootTag = this;

            TElASN1Parser Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

            try
            {
                FInputStream = null;

                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;

                // The copy means the caller's array may change after the call without affecting
                // this tag.
                SBUtils.__Global.SetLength(ref FBuffer, (Buffer!=null?((Array)Buffer).Length:0));
                SBUtils.__Global.SBMove(Buffer, 0, FBuffer, 0, (FBuffer!=null?((Array)FBuffer).Length:0));
                Parser.MaxDataLength = (FBuffer!=null?((Array)FBuffer).Length:0);
                Parser.AsyncDataMode = ReadOnly;

                FCurrBufferIndex = 0;

                Result = true;
                try
                {
                    Parser.Parse();
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBuffer"))
                        throw;}
                    Result = false;
                }

                // FBuffer is kept only in read-only mode, where AsyncDataMode is on and children
                // may read from the root buffer later through LoadFromRootBuffer.
                if (!FReadOnly)
                {
                    SBUtils.__Global.ReleaseArray(ref FBuffer);
                }

            }
            finally
            {
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }

            return Result;
        }

        /// <summary>
        /// Same as the whole-buffer overload but copies only Count bytes from StartIndex; the
        /// length limit is checked against Count.
        /// </summary>
        public override bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, bool ReadOnly)
        {
            bool Result = false;

            if (Count > __Global.G_MaxASN1BufferLength)
            {
                throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
            }

            FSingleLoad = false;
            FDataProcessed = false;
            FReadOnly = ReadOnly;
            FCopyBuffers = __Global.G_ASN1CopyBuffers;
            FRootTag = this;

            TElASN1Parser Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

            try
            {
                FInputStream = null;

                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;

                // After the copy FBuffer indexes from zero, so FCurrBufferIndex starts at 0
                // whatever StartIndex was.
                SBUtils.__Global.SetLength(ref FBuffer, Count);
                SBUtils.__Global.SBMove(Buffer, StartIndex, FBuffer, 0, Count);
                Parser.MaxDataLength = Count;
                Parser.AsyncDataMode = ReadOnly;

                FCurrBufferIndex = 0;

                Result = true;
                try
                {
                    Parser.Parse();
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBuffer"))
                        throw;}
                    Result = false;
                }

                if (!FReadOnly)
                {
                    SBUtils.__Global.ReleaseArray(ref FBuffer);
                }
            }
            finally
            {
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }

            return Result;
        }

        /// <summary>Loads tag from buffer using single read approach.</summary>
        public int LoadFromBufferSingle(byte[] Buffer, bool ReadOnly)
        {
            int Result = -1;

            TElASN1Parser Parser;

            if ((Buffer!=null?((Array)Buffer).Length:0) > __Global.G_MaxASN1BufferLength)
            {
                throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
            }

            FSingleLoad = true;
            FDataProcessed = false;
            FReadOnly = ReadOnly;
            FCopyBuffers = __Global.G_ASN1CopyBuffers;
            FRootTag = this;

            FInputStream = null;

            Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();
            try
            {
                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1Read);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;

                SBUtils.__Global.SetLength(ref FBuffer, (Buffer!=null?((Array)Buffer).Length:0));
                SBUtils.__Global.SBMove(Buffer, 0, FBuffer, 0, (FBuffer!=null?((Array)FBuffer).Length:0));
                Parser.MaxDataLength = (FBuffer!=null?((Array)FBuffer).Length:0);
                Parser.AsyncDataMode = ReadOnly;

                FCurrBufferIndex = 0;

                try
                {
                    Parser.Parse();
                    // The cursor is read only after a successful parse; on failure the catch
                    // replaces it with -1.
                    Result = (int)FCurrBufferIndex;
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBufferSingle"))
                        throw;}
                    Result = -1;
                }

                if (!FReadOnly)
                {
                    SBUtils.__Global.ReleaseArray(ref FBuffer);
                }
            }
            finally
            {
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1Read);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1Skip);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }

            return Result;
        }

        /// <summary>
        /// Copies the slice into a temporary array, so the returned count is relative to
        /// StartIndex, e.g. StartIndex 10 and a result of 25 means bytes 10 through 34 were used.
        /// </summary>
        public int LoadFromBufferSingle(byte[] Buffer, int StartIndex, int Count, bool ReadOnly)
        {
            TElASN1ConstrainedTag tempThis = this;
            int Result = -1;

            byte[] TempBuffer = null;
            if (Count > __Global.G_MaxASN1BufferLength)
            {
                throw new EElASN1RestrictionViolationError(518, "Max ASN.1 buffer length exceeded");
            }

            try
            {
                SBUtils.__Global.SetLength(ref TempBuffer, Count);
                SBUtils.__Global.SBMove(Buffer, StartIndex, TempBuffer, 0, Count);
                Result = tempThis.LoadFromBufferSingle(TempBuffer, ReadOnly);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref TempBuffer);
            }

            return Result;
        }

        /// <summary>
        /// Shortcut overloads that load with ReadOnly false, so FBuffer is released once parsing
        /// ends.
        /// </summary>
        public int LoadFromBufferSingle(byte[] Buffer)
        {
            TElASN1ConstrainedTag tempThis = this;
            int Result = tempThis.LoadFromBufferSingle(Buffer, false);
            return Result;
        }

        public int LoadFromBufferSingle(byte[] Buffer, int StartIndex, int Count)
        {
            TElASN1ConstrainedTag tempThis = this;
            int Result = tempThis.LoadFromBufferSingle(Buffer, StartIndex, Count, false);
            return Result;
        }

        /// <summary>
        /// Joins the raw content of all children into Buffer, e.g. contents of 3 and 5 bytes give 8
        /// bytes. Returns false with Size unchanged if any child is constrained, and false with
        /// Size set to the needed total if Buffer is too small.
        /// </summary>
        public bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
        {
            TElASN1ConstrainedTag tempThis = this;
            int I = 0;
            int TotalSize = 0;
            int CurrentSize = 0, Index = 0;
            bool Result = false;
            {
                int stopVar_I = tempThis.Count - 1;
                for (I = 0; I <= stopVar_I; I++)
                {
                    if (tempThis.GetField(I).IsConstrained)
                        return Result;

                    TotalSize = TotalSize + (tempThis.GetField(I).Content!=null?((Array)tempThis.GetField(I).Content).Length:0);
                }
            }

            if (TotalSize > Size)
            {
                Size = TotalSize;
                return Result;
            }

            Index = 0;
            {
                int stopVar_I2 = tempThis.Count - 1;
                for (I = 0; I <= stopVar_I2; I++)
                {
                    CurrentSize = (tempThis.GetField(I).Content!=null?((Array)tempThis.GetField(I).Content).Length:0);
                    // Buffer is never resized; the caller must pass an array of at least Size
                    // bytes, because the check above trusts Size.
                    SBUtils.__Global.SBMove(tempThis.GetField(I).Content, 0, Buffer, Index, CurrentSize);

                    Index = Index + CurrentSize;
                }
            }

            Result = true;
            Size = TotalSize;
            return Result;
        }

        /// <summary>
        /// Parses from the stream's current position. Count 0 means up to the stream's length;
        /// otherwise parsing stops after Count bytes, e.g. position 100 with Count 50 reads no
        /// further than 150. The stream is left where the last read or skip put it.
        /// </summary>
        public override bool LoadFromStream(Stream Stream, bool ReadOnly, long Count = 0)
        {
            bool Result = false;
            TElASN1Parser Parser;

            FSingleLoad = false;
            FDataProcessed = false;
            FReadOnly = ReadOnly;

            Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();

            try
            {
                FInputStream = Stream;

                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);

                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;
                Parser.AsyncDataMode = ReadOnly;

                // The cursor starts at the absolute position, since the stream handlers seek to
                // FCurrBufferIndex before each read or skip.
                FCurrBufferIndex = FInputStream.Position;

                if (Count == 0)
                {
                    FMaxStreamPos = FInputStream.Length;
                    Parser.MaxDataLength = FMaxStreamPos;
                }
                else
                {
                    FMaxStreamPos = FCurrBufferIndex + Count;
                    Parser.MaxDataLength = Count;
                }

                Result = true;
                try
                {
                    Parser.Parse();
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBuffer"))
                        throw;}
                    Result = false;
                }

            }
            finally
            {
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }

            return Result;
        }

        /// <summary>Loads tag from stream using single read approach.</summary>
        public bool LoadFromStreamSingle(Stream Stream, bool ReadOnly, long Count = 0)
        {
            bool Result = false;
            TElASN1Parser Parser;

            FSingleLoad = true;
            FDataProcessed = false;
            FReadOnly = ReadOnly;

            Parser = SBASN1.__Global.ASN1ParserFactory().GetASN1Parser();
            try
            {
                FInputStream = Stream;

                Parser.OnRead += new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);

                Parser.OnTag += new SBASN1.TSBASN1TagEvent(HandleASN1Tag);

                Parser.OnTagHeader += new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);

                Parser.OnSkip += new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);

                Parser.RaiseOnEOC = true;
                Parser.MaxSimpleTagLength = FMaxSimpleTagLength;
                Parser.AsyncDataMode = ReadOnly;

                FCurrBufferIndex = FInputStream.Position;

                if (Count == 0)
                {
                    FMaxStreamPos = FInputStream.Length;
                    Parser.MaxDataLength = FMaxStreamPos;
                }
                else
                {
                    FMaxStreamPos = FCurrBufferIndex + Count;
                    Parser.MaxDataLength = Count;
                }

                Result = true;
                try
                {
                    Parser.Parse();
                }
                catch (Exception E)
                {{
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SecureBlackbox.SBASN1Tree_deps." + "TElASN1ConstrainedTag.LoadFromBufferSingle"))
                        throw;}
                    Result = false;
                }
            }
            finally
            {
                Parser.OnRead -= new SBASN1.TSBASN1ReadEvent(HandleASN1ReadStream);
                Parser.OnTag -= new SBASN1.TSBASN1TagEvent(HandleASN1Tag);
                Parser.OnTagHeader -= new SBASN1.TSBASN1TagHeaderEvent(HandleASN1TagHeader);
                Parser.OnSkip -= new SBASN1.TSBASN1SkipEvent(HandleASN1SkipStream);

                SBASN1.__Global.ASN1ParserFactory().ReleaseASN1Parser(ref Parser);
            }


            return Result;
        }

        /// <summary>
        /// Shortcut that loads with ReadOnly false.
        /// </summary>
        public bool LoadFromStreamSingle(Stream Stream, long Count = 0)
        {
            TElASN1ConstrainedTag tempThis = this;
            bool Result = tempThis.LoadFromStreamSingle(Stream, false, Count);
            return Result;
        }

        /// <summary>
        /// Writes the header, each child, and for indefinite length a closing end-of-contents mark.
        /// Any child of unknown size forces the indefinite form, because a definite length cannot
        /// be computed.
        /// </summary>
        public override void SaveToStream(Stream Stream)
        {
            TElASN1ConstrainedTag tempThis = this;
            int i = 0;
            long FHeaderSize = 0;
            byte[] Buf = null;
            bool UndefSize = false;

            try
            {
                UndefSize = FUndefSize;
                // FHeaderSize holds the content length handed to ComposeHeader, the sum of the
                // children's encoded sizes.
                if (!tempThis.UnknownSize())
                {
                    FHeaderSize = 0;
                    {
                        int stopVar_i = tempThis.FList.Count - 1;
                        for (i = 0; i <= stopVar_i; i++)
                        {
                            FHeaderSize += (tempThis.FList[i] as TElASN1CustomTag).GetEncodedLen();
                        }
                    }
                }
                else
                {
                    UndefSize = true;
                    FHeaderSize = 0;
                }

                if (FWriteHeader)
                {
                    // Indefinite form: tag byte and 0x80, with no length bytes.
                    if (UndefSize)
                    {
                        SBUtils.__Global.SetLength(ref Buf, 2);
                        Buf[0] = tempThis.TagId;
                        Buf[1] = 0x80;
                    }
                    else
                    {
                        Buf = tempThis.ComposeHeader(FHeaderSize);
                    }
                    Stream.Write(Buf, 0, (Buf!=null?((Array)Buf).Length:0));
                }

                {
                    int stopVar_i2 = tempThis.FList.Count - 1;
                    for (i = 0; i <= stopVar_i2; i++)
                    {
                        (tempThis.FList[i] as TElASN1CustomTag).SaveToStream(Stream);
                    }
                }

                // The two zero bytes close the indefinite form opened above; without a header none
                // are written.
                if (FWriteHeader && UndefSize)
                {
                    SBUtils.__Global.SetLength(ref Buf, 2);
                    Buf[0] = 0;
                    Buf[1] = 0;

                    Stream.Write(Buf, 0, 2);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// Adds an empty child and returns its index; throws through CheckNotReadOnly on a
        /// read-only tag.
        /// </summary>
        public int AddField(bool Constrained)
        {
            TElASN1ConstrainedTag tempThis = this;
            tempThis.CheckNotReadOnly();
            int Result = tempThis.InternalAddField(Constrained);
            return Result;
        }

        /// <summary>
        /// Adds a simple child with the given tag and content; TagID is cast to byte, so only its
        /// low 8 bits are kept, e.g. 0x130 becomes 0x30.
        /// </summary>
        public int AddSimpleField(int TagID, byte[] Value)
        {
            TElASN1ConstrainedTag tempThis = this;
            int Index = tempThis.AddField(false);
            (tempThis.GetField(Index) as TElASN1CustomTag).TagId = (byte)TagID;
            (tempThis.GetField(Index) as TElASN1CustomTag).Content = Value;
            return Index;
        }

        /// <summary>
        /// Same, but the content is a CloneArray copy of Count bytes from StartIndex.
        /// </summary>
        public int AddSimpleField(int TagID, byte[] Value, int StartIndex, int Count)
        {
            TElASN1ConstrainedTag tempThis = this;
            int Index = tempThis.AddField(false);
            (tempThis.GetField(Index) as TElASN1CustomTag).TagId = (byte)TagID;
            (tempThis.GetField(Index) as TElASN1CustomTag).Content = SBUtils.__Global.CloneArray(Value, StartIndex, Count);
            return Index;
        }

        /// <summary>
        /// Removes and frees the child at Index; returns false, changing nothing, for an
        /// out-of-range index. The read-only check runs first, even when Index is out of range.
        /// </summary>
        public bool RemoveField(int Index)
        {
            TElASN1ConstrainedTag tempThis = this;
            tempThis.CheckNotReadOnly();
            bool Result = false;
            TElASN1CustomTag Tag = null;

            if (Index < tempThis.FList.Count && Index >= 0)
            {
                Tag = tempThis.FList[Index] as TElASN1CustomTag;
                tempThis.FList.RemoveAt(Index);

                {
                    object TempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Tag = (TElASN1CustomTag)TempObj;
                }

                Result = true;
            }
            else
                Result = false;

            return Result;
        }

        /// <summary>
        /// Returns null instead of throwing for an out-of-range index; no read-only check, so it
        /// also works on read-only tags.
        /// </summary>
        public TElASN1CustomTag GetField(int Index)
        {
            TElASN1ConstrainedTag tempThis = this;
            TElASN1CustomTag Result = null;

            if (Index < FList.Count && Index >= 0)
            {
                Result = tempThis.FList[Index] as TElASN1CustomTag;
            }
            else
                Result = null;

            return Result;
        }

        /// <summary>
        /// Frees all children and empties the stack; no read-only check is made.
        /// </summary>
        public void Clear()
        {
            TElASN1ConstrainedTag tempThis = this;
            tempThis.ClearList();
            tempThis.StackClear();
        }

        /// <summary>
        /// This tag's own text line ends with CRLF, followed by each child's SaveToString output in
        /// order, so nested constrained children appear after their parent.
        /// </summary>
        public string SaveToString(TSBASN1DisplayFormat DisplayFormat)
        {
            string result;

            TElASN1ConstrainedTag tempThis = this;
            int I = 0;
            result = tempThis.InternalToString(DisplayFormat) + "\r\n";
            {
                int stopVar_I = tempThis.Count - 1;
                for (I = 0; I <= stopVar_I; I++)
                {
                    if (tempThis.GetField(I) as TElASN1CustomTag != null)
                        result = result + (tempThis.GetField(I) as TElASN1CustomTag).SaveToString(DisplayFormat);
                    else
                        result = result + tempThis.GetField(I).InternalToString(DisplayFormat) + "\r\n";
                }
            }

            return result;
        }

        /// <summary>
        /// Number of direct children only, not the whole subtree.
        /// </summary>
        public int Count
        {
            get
            {
                TElASN1ConstrainedTag tempThis = this;
                return tempThis.GetCount();
            }
        }

        /// <summary>
        /// Copied into the parser's MaxSimpleTagLength at the start of each load, so changes take
        /// effect at the next load.
        /// </summary>
        public int MaxSimpleTagLength
        {
            get { return FMaxSimpleTagLength; }
            set { FMaxSimpleTagLength = value; }
        }

        public TSBASN1StreamAccess StreamAccess
        {
            get { return FStreamAccess; }
            set { FStreamAccess = value; }
        }
    }

}
