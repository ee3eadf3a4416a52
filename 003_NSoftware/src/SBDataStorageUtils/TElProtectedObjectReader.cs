/*
 * Parses a framed object made of a 38-byte header, a prefix section, a body window and a postfix
 * section, and passes the body bytes to an output stream and to the OnObjectBodyBlock handler.
 * With the stream constructor, callers push bytes through Write, which feeds them to ProcessChunk.
 * ProcessChunk is a state machine whose FSyncState moves through states 1, 2, 3, 4, 5 and 6, or
 * from 1 to 7 when no header is recognised and all input passes through unchanged. FSyncSpool
 * holds a partly gathered section across Write calls, FProcessed counts input consumed and
 * FWritten counts output produced. ReadBlock instead pulls data by offset from the OnReadBlock
 * handler. FlushCachedData releases header bytes still held in state 1.
 */
#pragma warning disable 1591

using System;
using System.IO;

using SBUtils;
using SBTypes;

namespace SBDataStorageUtils
{
    public partial class TElProtectedObjectReader
    {
        /// <summary>
        /// True only when the object is built with the stream constructor; Write throws while it is
        /// false.
        /// </summary>
        protected bool FSyncMode;
        /// <summary>
        /// The ProcessChunk state: 1 header, 2 prefix, 3 body, 4 rest of the body window, 5
        /// postfix, 6 finished, 7 raw pass-through. Reset leaves it alone.
        /// </summary>
        protected int FSyncState;
        /// <summary>
        /// The output target, which may stay null; body bytes then reach only the OnObjectBodyBlock
        /// handler. RequestOutputStream fills it when it is needed.
        /// </summary>
        protected System.IO.Stream FDestStream;

        protected TSBProtectedObjectMetadataLocation FMetadataLocation;
        protected byte[] FMetadata;
        protected byte[] FTrailer;
        /// <summary>
        /// ProcessChunk reads these sizes, along with FObjectSize and FMaxObjectSize, as the byte
        /// counts of states 2 to 5. Reset sets them to -1 and AdjustProps assigns them.
        /// </summary>
        protected int FPrefixSize;
        protected int FPostfixSize;
        protected int FMaxMetadataSize;
        protected long FMaxObjectSize;
        protected long FObjectSize;
        protected int FMaxTrailerSize;
        protected string FExternalMetadataObjectName;

        protected bool FHeaderProcessed;

        protected bool FMetadataProcessed;

        protected byte[] FHeader;
        protected TSBProtectedObjectReadStrategy FReadStrategy;
        protected int FObjectInfoBlockSize;

        protected TSBProtectedObjectBlockReadEvent FOnReadBlock;
        protected TSBProtectedObjectStreamReadEvent FOnReadStream;
        protected TNotifyEvent FOnHeaderProcessed;
        protected TNotifyEvent FOnMetadataReceived;
        protected TNotifyEvent FOnMetadataObjectNameReceived;
        protected TNotifyEvent FOnTrailerReceived;
        protected TNotifyEvent FOnObjectBodyBegin;
        protected TNotifyEvent FOnObjectBodyEnd;
        protected TSBProtectedObjectBodyBlockEvent FOnObjectBodyBlock;
        protected TSBProtectedObjectOutputStreamNeededEvent FOnOutputStreamNeeded;

        protected byte[] FCachedObjectPart;

        protected int FMetadataLengthThreshold;

        /// <summary>
        /// Returns the parse results and counters to their starting values; the sizes stay -1 until
        /// they are set again, for example by AdjustProps. FSyncState, FSyncMode, FDestStream and
        /// FMetadataLengthThreshold are left alone, so the constructors set those around this call.
        /// </summary>
        protected void Reset()
        {
            FMetadataLocation = TSBProtectedObjectMetadataLocation.omlUnprotectedObject;
            FMetadata = SBUtils.__Global.EmptyArray();
            FMaxMetadataSize = -1;
            FMaxObjectSize = -1;
            FMaxTrailerSize = -1;
            FObjectSize = -1;
            FPrefixSize = -1;
            FPostfixSize = -1;
            FExternalMetadataObjectName = "";
            FHeaderProcessed = false;
            SBUtils.__Global.SetLength(ref FHeader, 0);
            FReadStrategy = TSBProtectedObjectReadStrategy.orsMinimizeBlockReads;
            FObjectInfoBlockSize = 2048;
            FMetadataProcessed = false;
            SBUtils.__Global.SetLength(ref FSyncSpool, 0);
            FWritten = 0;
            FProcessed = 0;
            SBUtils.__Global.SetLength(ref FMetadata, 0);
            SBUtils.__Global.SetLength(ref FTrailer, 0);
        }

        /// <summary>
        /// Holds the section being gathered in states 1, 2 and 5. It is emptied at each state
        /// change, so the next section starts at length zero.
        /// </summary>
        protected byte[] FSyncSpool;
        protected byte[] FPrefix;
        protected byte[] FPostfix;
        /// <summary>
        /// Counts the total input bytes consumed by Write. State 4 measures the end of the body
        /// window against it.
        /// </summary>
        protected long FProcessed;
        /// <summary>
        /// Counts the bytes handed to WriteToOutput. State 3 compares it with FObjectSize to find
        /// where the body ends.
        /// </summary>
        protected long FWritten;
        protected object FTag;

        /// <summary>
        /// Calls the OnReadBlock handler once. With no handler it returns 0 with Last false, which
        /// makes ReadBlock stop at once.
        /// </summary>
        protected int DoReadBlock(long Offset, ref byte[] Buffer, int StartIndex, int MaxSize, ref bool Last)
        {
            int result = 0;
            Last = false;
            if (FOnReadBlock != null)
            {
                FOnReadBlock(this, Offset, Buffer, StartIndex, MaxSize, ref result, ref Last);
            }
            return result;
        }

        /// <summary>
        /// Reads into Buffer from StartIndex and returns the number of bytes gathered. With ReadAll
        /// false it stops after the first handler call, even a short one. With ReadAll true it
        /// keeps calling until MaxSize bytes are gathered, the handler sets Last or a call
        /// returns no bytes.
        /// </summary>
        protected int ReadBlock(long Offset, ref byte[] Buffer, int StartIndex, int MaxSize, bool ReadAll)
        {
            long C;
            int I;
            int N;
            bool L;
            int result = 0;
            C = Offset;
            I = StartIndex;
            while (result < MaxSize)
            {
                L = false;
                N = DoReadBlock(C, ref Buffer, I, MaxSize - result, ref L);
                if (N > 0)
                {
                    I = I + N;
                    result = result + N;
                    C = C + N;
                }

                // A short read ends the loop only when the caller did not ask for all of MaxSize,
                // or when the call returned no bytes at all.
                if ((N <= 0) || (ReadAll ? L : true))
                    break;

            }
            return result;
        }

        /// <summary>
        /// Records the object layout and derives the size limits from it. For omlBeginning and
        /// omlExternalObject the metadata limit comes from the prefix and the trailer limit from
        /// the postfix. For omlEnd the metadata limit comes from the postfix and FMaxTrailerSize
        /// keeps its old value. Any other location changes neither limit.
        /// </summary>
        protected void AdjustProps(TSBProtectedObjectMetadataLocation MetadataLocation, byte[] Metadata, int PrefixSize, long MaxObjectSize, long ObjectSize, int PostfixSize, string ExternalMetadataObjectName)
        {
            FMetadataLocation = MetadataLocation;
            FPrefixSize = PrefixSize;
            FPostfixSize = PostfixSize;
            FMetadata = SBUtils.__Global.CloneArray(Metadata);
            if ((FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning) || (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject))
            {
                FMaxMetadataSize = PrefixSize;
                FMaxTrailerSize = PostfixSize;
            }
            else if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
            {
                FMaxMetadataSize = PostfixSize;
            }
            FMaxObjectSize = MaxObjectSize;
            FObjectSize = ObjectSize;
            FExternalMetadataObjectName = ExternalMetadataObjectName;
        }

        protected int ProcessChunk(byte[] Buffer, int StartIndex, int Size, ref int Written)
        {
            long N;
            long Q;
            long I;
            long V;
            int result = 0;
            Written = 0;
            // State 1 gathers exactly 38 header bytes, possibly over several calls. It returns
            // only the bytes it took, so Write feeds the rest to the next state.
            if (FSyncState == 1)
            {

                N = 38;
                Q = SBUtils.__Global.GetLength(FSyncSpool);
                I = SBUtils.__Global.Min(N - Q, Size);
                SBUtils.__Global.SetLength(ref FSyncSpool, (int)(Q + I));
                SBUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)Q, (int)I);
                result = (int)(I);
                if (Q + I == N)
                {
                    ProcessHeader(FSyncSpool, 0, 38);
                    // If FHeader is still empty after ProcessHeader, the input is not framed. The
                    // spooled 38 bytes and the rest of this buffer go out unchanged, and state 7
                    // passes all later input through.
                    if (SBUtils.__Global.GetLength(FHeader) == 0)
                    {
                        RequestOutputStream();
                        WriteToOutput(FSyncSpool, 0, 38);
                        WriteToOutput(Buffer, (int)(StartIndex + I), (int)(Size - I));
                        Written = (int)(38 + Size - I);
                        result = Size;
                        FSyncState = 7;
                    }
                    else
                    {
                        FSyncState = 2;
                    }
                    SBUtils.__Global.SetLength(ref FSyncSpool, 0);
                }
            }
            else if (FSyncState == 2)
            {

                // State 2 gathers FPrefixSize bytes the same way. A zero size completes at once
                // with an empty prefix, and ProcessPrefix is skipped.
                N = FPrefixSize;
                Q = SBUtils.__Global.GetLength(FSyncSpool);
                I = SBUtils.__Global.Min(N - Q, Size);
                SBUtils.__Global.SetLength(ref FSyncSpool, (int)(Q + I));
                SBUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)Q, (int)I);
                result = (int)(I);
                if (Q + I == N)
                {
                    if (SBUtils.__Global.GetLength(FSyncSpool) > 0)
                        ProcessPrefix(FSyncSpool, 0, SBUtils.__Global.GetLength(FSyncSpool));
                    FPrefix = SBUtils.__Global.CloneArray(FSyncSpool);
                    SBUtils.__Global.SetLength(ref FSyncSpool, 0);
                    FSyncState = 3;
                    // The output stream is requested only once the prefix is complete, just before
                    // body bytes start to flow.
                    RequestOutputStream();
                    if (FOnObjectBodyBegin != null)
                    {
                        FOnObjectBodyBegin(this);
                    }
                }
            }
            else if (FSyncState == 3)
            {
                // State 3 copies body bytes until FWritten reaches FObjectSize. On the framed path
                // FWritten is still zero here, because states 1 and 2 write nothing.
                V = FObjectSize - FWritten;
                Written = (int)SBUtils.__Global.Min(V, Size);
                result = Written;
                WriteToOutput(Buffer, StartIndex, Written);
                if (V == Written)
                {
                    if (FOnObjectBodyEnd != null)
                    {
                        FOnObjectBodyEnd(this);
                    }
                    FSyncState = 4;
                }
            }
            else if (FSyncState == 4)
            {
                // State 4 drops the bytes between the body and the end of the window. Example:
                // prefix 100, window 1000 and body 600 give FProcessed 738 here, so V = 38 + 100 +
                // 1000 - 738 = 400 bytes are skipped.
                V = 38 + FPrefixSize + FMaxObjectSize - FProcessed;
                result = (int)SBUtils.__Global.Min(V, Size);
                if (V == result)
                {
                    FSyncState = 5;
                }

            }
            else if (FSyncState == 5)
            {
                // State 5 gathers FPostfixSize bytes for ProcessPostfix. Reaching state 6 ends the
                // object; after that ProcessChunk takes nothing and Write stops.
                N = FPostfixSize;
                Q = SBUtils.__Global.GetLength(FSyncSpool);
                I = SBUtils.__Global.Min(N - Q, Size);
                SBUtils.__Global.SetLength(ref FSyncSpool, (int)(Q + I));
                SBUtils.__Global.SBMove(Buffer, StartIndex, FSyncSpool, (int)Q, (int)I);
                result = (int)(I);
                if (Q + I == N)
                {
                    if (SBUtils.__Global.GetLength(FSyncSpool) > 0)
                        ProcessPostfix(FSyncSpool, 0, SBUtils.__Global.GetLength(FSyncSpool));
                    FPostfix = SBUtils.__Global.CloneArray(FSyncSpool);
                    SBUtils.__Global.SetLength(ref FSyncSpool, 0);
                    FSyncState = 6;
                }

            }
            else if (FSyncState == 7)
            {
                // State 7 is raw pass-through: every byte is written out and counted.
                WriteToOutput(Buffer, StartIndex, Size);
                Written = Size;
                result = Size;
            }
            return result;
        }

        /// <summary>
        /// Sends the block to the stream and to the OnObjectBodyBlock handler, either of which may
        /// be absent. FWritten grows by Size even when neither is present.
        /// </summary>
        protected void WriteToOutput(byte[] Buffer, int StartIndex, int Size)
        {
            if (FDestStream != null)
            {
                FDestStream.Write(Buffer, StartIndex, Size);
            }
            if (FOnObjectBodyBlock != null)
            {
                FOnObjectBodyBlock(this, Buffer, StartIndex, Size);
            }
            FWritten = FWritten + Size;
        }

        /// <summary>
        /// Asks the handler only while no stream is set, so a stream given to the constructor or
        /// returned earlier is never replaced.
        /// </summary>
        protected void RequestOutputStream()
        {
            if ((FDestStream == null) && (FOnOutputStreamNeeded != null))
            {
                FOnOutputStreamNeeded(this, ref FDestStream);
            }
        }

        /// <summary>
        /// FSyncMode stays false here, so Write throws. The threshold is set before Reset, which
        /// does not touch it.
        /// </summary>
        public TElProtectedObjectReader()
        {
            FMetadataLengthThreshold = 2097152;
            Reset();
            FSyncMode = false;
            FDestStream = null;
            FTag = null;
        }

        /// <summary>
        /// Starts the push path in state 1. DestStream may be null and filled later through
        /// OnOutputStreamNeeded.
        /// </summary>
        public TElProtectedObjectReader(System.IO.Stream DestStream)
        {
            FMetadataLengthThreshold = 2097152;
            Reset();
            FSyncMode = true;
            FSyncState = 1;
            FDestStream = DestStream;
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Feeds the range through ProcessChunk, one section at a time, until it is used up or the
        /// object is finished, and returns the number of bytes consumed. FProcessed is updated
        /// after each step because state 4 depends on it.
        /// </summary>
        public int Write(byte[] Buffer, int StartIndex, int Size)
        {
            int I;
            int J;
            int N;
            int result = 0;
            if (!FSyncMode)
            {
                throw new EElProtectedObjectReaderError("Bad mode of operation");
            }
            I = StartIndex;
            while (Size > 0)
            {
                N = 0;
                J = ProcessChunk(Buffer, I, Size, ref N);
                // Taking nothing in state 6 means the object is complete. Any leftover bytes stay
                // unconsumed, and the return value tells the caller how many bytes were used.
                if ((J == 0) && (FSyncState == 6))
                    break;
                I = I + J;
                Size = Size - J;
                FProcessed = FProcessed + J;
                result = result + J;
            }
            return result;
        }

        /// <summary>
        /// Acts only in state 1. If input ended before 38 bytes arrived, the spooled bytes are
        /// written out as unframed data; the state itself does not change.
        /// </summary>
        public void FlushCachedData()
        {
            if ((FSyncState == 1) && (SBUtils.__Global.GetLength(FSyncSpool) > 0))
            {
                if (FDestStream == null)
                {
                    RequestOutputStream();
                }
                WriteToOutput(FSyncSpool, 0, SBUtils.__Global.GetLength(FSyncSpool));
                SBUtils.__Global.SetLength(ref FSyncSpool, 0);
            }
        }

        public TSBProtectedObjectMetadataLocation MetadataLocation
        {
            get
            {
                return FMetadataLocation;
            }
        }

        public byte[] Metadata
        {
            get
            {
                return FMetadata;
            }
        }

        public byte[] Trailer
        {
            get
            {
                return FTrailer;
            }
        }

        public int MaxMetadataSize
        {
            get
            {
                return FMaxMetadataSize;
            }
        }

        public long MaxObjectSize
        {
            get
            {
                return FMaxObjectSize;
            }
        }

        public long ObjectSize
        {
            get
            {
                return FObjectSize;
            }
        }

        public int MaxTrailerSize
        {
            get
            {
                return FMaxTrailerSize;
            }
        }

        public string ExternalMetadataObjectName
        {
            get
            {
                return FExternalMetadataObjectName;
            }
        }
        public int MetadataLengthThreshold
        {
            get
            {
                return FMetadataLengthThreshold;
            }
            set
            {
                FMetadataLengthThreshold = value;
            }
        }

        public object Tag
        {
            get
            {
                return FTag;
            }
            set
            {
                FTag = value;
            }
        }

        public System.IO.Stream DestStream
        {
            get
            {
                return FDestStream;
            }
        }

        /// <summary>
        /// Reset puts this back to 2048.
        /// </summary>
        public int ObjectInfoBlockSize
        {
            get
            {
                return FObjectInfoBlockSize;
            }
            set
            {
                FObjectInfoBlockSize = value;
            }
        }

        /// <summary>
        /// These are multicast events. For handlers with ref results, such as OnReadBlock, the
        /// value DoReadBlock receives is the one left by the last handler to run.
        /// </summary>
        public event TSBProtectedObjectBlockReadEvent OnReadBlock
        {
            add
            {
                FOnReadBlock = (TSBProtectedObjectBlockReadEvent)System.Delegate.Combine(FOnReadBlock, value);
            }
            remove
            {
                FOnReadBlock = (TSBProtectedObjectBlockReadEvent)System.Delegate.Remove(FOnReadBlock, value);
            }
        }

        public event TSBProtectedObjectStreamReadEvent OnReadStream
        {
            add
            {
                FOnReadStream = (TSBProtectedObjectStreamReadEvent)System.Delegate.Combine(FOnReadStream, value);
            }
            remove
            {
                FOnReadStream = (TSBProtectedObjectStreamReadEvent)System.Delegate.Remove(FOnReadStream, value);
            }
        }

        public event TNotifyEvent OnHeaderProcessed
        {
            add
            {
                FOnHeaderProcessed = (TNotifyEvent)System.Delegate.Combine(FOnHeaderProcessed, value);
            }
            remove
            {
                FOnHeaderProcessed = (TNotifyEvent)System.Delegate.Remove(FOnHeaderProcessed, value);
            }
        }

        public event TNotifyEvent OnMetadataReceived
        {
            add
            {
                FOnMetadataReceived = (TNotifyEvent)System.Delegate.Combine(FOnMetadataReceived, value);
            }
            remove
            {
                FOnMetadataReceived = (TNotifyEvent)System.Delegate.Remove(FOnMetadataReceived, value);
            }
        }

        public event TNotifyEvent OnMetadataObjectNameReceived
        {
            add
            {
                FOnMetadataObjectNameReceived = (TNotifyEvent)System.Delegate.Combine(FOnMetadataObjectNameReceived, value);
            }
            remove
            {
                FOnMetadataObjectNameReceived = (TNotifyEvent)System.Delegate.Remove(FOnMetadataObjectNameReceived, value);
            }
        }

        public event TNotifyEvent OnTrailerReceived
        {
            add
            {
                FOnTrailerReceived = (TNotifyEvent)System.Delegate.Combine(FOnTrailerReceived, value);
            }
            remove
            {
                FOnTrailerReceived = (TNotifyEvent)System.Delegate.Remove(FOnTrailerReceived, value);
            }
        }

        public event TNotifyEvent OnObjectBodyBegin
        {
            add
            {
                FOnObjectBodyBegin = (TNotifyEvent)System.Delegate.Combine(FOnObjectBodyBegin, value);
            }
            remove
            {
                FOnObjectBodyBegin = (TNotifyEvent)System.Delegate.Remove(FOnObjectBodyBegin, value);
            }
        }

        public event TNotifyEvent OnObjectBodyEnd
        {
            add
            {
                FOnObjectBodyEnd = (TNotifyEvent)System.Delegate.Combine(FOnObjectBodyEnd, value);
            }
            remove
            {
                FOnObjectBodyEnd = (TNotifyEvent)System.Delegate.Remove(FOnObjectBodyEnd, value);
            }
        }

        public event TSBProtectedObjectBodyBlockEvent OnObjectBodyBlock
        {
            add
            {
                FOnObjectBodyBlock = (TSBProtectedObjectBodyBlockEvent)System.Delegate.Combine(FOnObjectBodyBlock, value);
            }
            remove
            {
                FOnObjectBodyBlock = (TSBProtectedObjectBodyBlockEvent)System.Delegate.Remove(FOnObjectBodyBlock, value);
            }
        }

        public event TSBProtectedObjectOutputStreamNeededEvent OnOutputStreamNeeded
        {
            add
            {
                FOnOutputStreamNeeded = (TSBProtectedObjectOutputStreamNeededEvent)System.Delegate.Combine(FOnOutputStreamNeeded, value);
            }
            remove
            {
                FOnOutputStreamNeeded = (TSBProtectedObjectOutputStreamNeededEvent)System.Delegate.Remove(FOnOutputStreamNeeded, value);
            }
        }

    } // class TElProtectedObjectReader

} // namespace SBDataStorageUtils
