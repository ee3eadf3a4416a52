/*
 * Base for chained PGP processing streams. Input is pulled through FInputFunc and output pushed
 * through FOutputFunc, and Process points both at the OnRead and OnWrite events. When PassTo is
 * set, output is instead appended to FPassToBuffer, and the next stream is pumped until it has
 * read everything through OnPassToRead. ProcessStream drives a stream synchronously over .NET
 * streams: it temporarily swaps in its own read, write and finish handlers and calls DataAvailable
 * until finish is reported. The base Initialize, ProcessBlock, NFinalize and DataAvailable do
 * nothing.
 */
using System.IO;
using System;
namespace SBPGPStreams
{
    public class TElPGPStream : SBBaseClasses.TSBDisposableBase
    {
        internal TSBInputFunc FInputFunc;
        internal TSBOutputFunc FOutputFunc;
        internal SBPGPEntities.TSBPGPReadEvent FOnRead;
        internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;
        internal SBTypes.TNotifyEvent FOnFinish;
        internal SBPGPEntities.TSBPGPTemporaryStreamEvent FOnTemporaryStream;
        internal object FReadUserData;
        internal object FWriteUserData;
        /// <summary>
        /// Growable buffer that WriteToInternalBuffer appends to; Process empties it.
        /// </summary>
        internal byte[] FBuffer;
        internal bool FLastChunk;
        internal TElPGPStream FPassTo;
        /// <summary>
        /// Output waiting for the PassTo stream; OnPassToRead consumes it from the front.
        /// </summary>
        internal byte[] FPassToBuffer;
        /// <summary>
        /// ProcessStream resets this to 0 and OnSelfFinish sets it to 255. The value 255 both ends
        /// ProcessStream's loop and makes OnPassToRead report Last downstream.
        /// </summary>
        internal int FState;
        /// <summary>
        /// Input bytes that OnSelfRead may still take during ProcessStream.
        /// </summary>
        internal int FBytesLeft;
        internal bool FUseOldPackets;
        /// <summary>
        /// Scratch buffer allocated at 131072 bytes in the constructor, with FTempBufferSize
        /// holding the same length.
        /// </summary>
        internal byte[] FTempBuffer;
        internal uint FTempBufferSize;
        internal long FProcessedLength;
        internal bool FIgnoreDataPacketLengthTag;

        internal void WriteOutputToEvent(byte[] Buffer, int Index, int Size)
        {
            if (FOnWrite != null)
            {
                FOnWrite(this, FWriteUserData, Buffer, Index, Size);
            }
        }

        /// <summary>
        /// With no OnRead handler, the stream reads nothing and is told the input has ended, so an
        /// unwired stream stops rather than waiting.
        /// </summary>
        internal int ReadInputFromEvent(ref byte[] Buffer, int MaxSize, ref bool Last)
        {
            int result = 0;
            if (FOnRead != null)
            {
                FOnRead(this, FReadUserData, ref Buffer, MaxSize, ref result, ref Last);
            }
            else
            {
                result = 0;
                Last = true;
            }
            return result;
        }

        /// <summary>
        /// Read handler given to the PassTo stream. It takes up to MaxSize bytes from the front of
        /// FPassToBuffer and shrinks the buffer; for example, 10 pending bytes with MaxSize 4 yield
        /// 4 and leave 6. Last tells the downstream stream whether this upstream stream has
        /// finished.
        /// </summary>
        internal void OnPassToRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            Written = (int)(SBUtils.__Global.Min((System.Int64)(FPassToBuffer != null ? FPassToBuffer.Length : 0), (System.Int64)(MaxSize)));

            SBUtils.__Global.SBMove(FPassToBuffer, 0, Buffer, 0, Written);
            SBUtils.__Global.SBMove(FPassToBuffer, Written, FPassToBuffer, 0, (FPassToBuffer != null ? FPassToBuffer.Length : 0) - Written);
            SBUtils.__Global.SetLength(ref FPassToBuffer, (FPassToBuffer != null ? FPassToBuffer.Length : 0) - Written);

            Last = false;
            Last = (FState == 255);
        }

        /// <summary>
        /// Asks the input stream for the smaller of MaxSize and FBytesLeft; for example, FBytesLeft
        /// 1000 with MaxSize 4096 requests 1000. Last is set once the byte budget is used up or the
        /// stream is at its end.
        /// </summary>
        internal void OnSelfRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            System.IO.Stream inputStream = UserData as System.IO.Stream;

            Written = inputStream.Read(Buffer, 0, (int)SBUtils.__Global.Min((System.Int64)(MaxSize), (System.Int64)(FBytesLeft)));

            FBytesLeft -= Written;
            Last = (FBytesLeft == 0) || (SBStreams.__Global.StreamPosition(inputStream) >= SBStreams.__Global.StreamSize(inputStream));
        }

        internal void OnSelfWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
        {
            System.IO.Stream target = UserData as System.IO.Stream;

            target.Write(Buffer, Index, Size);
        }

        internal void OnSelfFinish(object Sender)
        {
            FState = 255;
        }

        /// <summary>
        /// Lets the owner supply a temporary stream; with no handler, the request gets null.
        /// </summary>
        internal void OnEntityTempStream(object Sender, ref System.IO.Stream Stream, ref bool FreeOnExit)
        {
            if (FOnTemporaryStream != null)
            {
                FOnTemporaryStream(this, ref Stream, ref FreeOnExit);
            }
            else
            {
                Stream = null;
            }
        }

        protected internal virtual void Initialize()
        {
        }

        protected internal virtual void ProcessBlock(byte[] Buffer, int Index, int Size)
        {
        }

        protected internal virtual void NFinalize()
        {
        }

        protected internal int ReadFromInput(ref byte[] Buffer, int MaxSize, ref bool Last)
        {
            int result;

            if (FInputFunc != null)
            {
                result = FInputFunc.Invoke(ref Buffer, MaxSize, ref Last);
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// With PassTo set, data goes to the downstream buffer, and the downstream stream is pumped
        /// until that buffer is empty. The loop therefore ends only when that stream reads
        /// everything through OnPassToRead. Without PassTo, data goes to FOutputFunc and is dropped
        /// if none is set.
        /// </summary>
        protected internal void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            TElPGPStream Self = this;
            if (FPassTo != null)
            {
                Self.WriteToPassToBuffer(Buffer, Index, Size);
                while ((FPassToBuffer != null ? FPassToBuffer.Length : 0) > 0)
                {
                    FPassTo.DataAvailable();
                }
            }
            else if (FOutputFunc != null)
            {
                FOutputFunc.Invoke(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Grows FBuffer by Size and copies into the new tail. For example, 10 existing bytes plus
        /// 5 give length 15, with the copy starting at offset 10.
        /// </summary>
        protected internal void WriteToInternalBuffer(byte[] Buffer, int Index, int Size)
        {
            SBUtils.__Global.SetLength(ref FBuffer, (FBuffer != null ? FBuffer.Length : 0) + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FBuffer, (FBuffer != null ? FBuffer.Length : 0) - Size, Size);
        }

        protected internal void WriteToPassToBuffer(byte[] Buffer, int Index, int Size)
        {
            SBUtils.__Global.SetLength(ref FPassToBuffer, (FPassToBuffer != null ? FPassToBuffer.Length : 0) + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FPassToBuffer, (FPassToBuffer != null ? FPassToBuffer.Length : 0) - Size, Size);
        }

        protected internal void SetPassTo(TElPGPStream Value)
        {
            FPassTo = Value;
        }

        public TElPGPStream() : base()
        {
            FOutputFunc = null;
            FUseOldPackets = false;
            SBUtils.__Global.SetLength(ref FTempBuffer, 131072);
            FTempBufferSize = 131072;
            FProcessedLength = 0;
            FIgnoreDataPacketLengthTag = false;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseArray(ref FPassToBuffer);
            SBUtils.__Global.ReleaseArray(ref FTempBuffer);
            FReadUserData = null;
            FWriteUserData = null;
            FPassTo = null;
            base.Destroy();
        }

        public virtual void DataAvailable()
        {
        }

        /// <summary>
        /// Must run before data flows. It binds input and output to the events with the given user
        /// data, empties both buffers and resets the counters. A PassTo stream is started first,
        /// with its read handler replaced by OnPassToRead so that it reads this stream's output
        /// while keeping the same write user data. Initialize runs last.
        /// </summary>
        public void Process(object AReadUserData, object AWriteUserData)
        {
            FWriteUserData = AWriteUserData;
            FReadUserData = AReadUserData;
            FInputFunc = ReadInputFromEvent;
            FOutputFunc = WriteOutputToEvent;

            SBUtils.__Global.SetLength(ref FBuffer, 0);
            SBUtils.__Global.SetLength(ref FPassToBuffer, 0);

            FProcessedLength = 0;
            FLastChunk = false;

            if (FPassTo != null)
            {
                FPassTo.FOnRead = OnPassToRead;
                FPassTo.Process(AReadUserData, AWriteUserData);
            }

            Initialize();
        }

        public void ProcessStream(System.IO.Stream AInputStream, System.IO.Stream AOutputStream, int Count = 0)
        {
            TElPGPStream Self = this;

            SBPGPEntities.TSBPGPReadEvent saveReadEvent = FOnRead;
            SBPGPEntities.TSBPGPWriteEvent saveWriteEvent = FOnWrite;
            SBTypes.TNotifyEvent saveFinishEvent = FOnFinish;

            FState = 0;
            // A Count of 0 means everything from the current position to the end. Otherwise the
            // smaller of Count and the remaining length is used; for example, 500 bytes left with
            // Count 200 gives 200.
            if (Count == 0)
            {
                FBytesLeft = (int)(SBStreams.__Global.StreamSize(AInputStream) - SBStreams.__Global.StreamPosition(AInputStream));
            }
            else
            {
                FBytesLeft = (int)SBUtils.__Global.Min(SBStreams.__Global.StreamSize(AInputStream) - SBStreams.__Global.StreamPosition(AInputStream), Count);
            }
            // The self handlers route reads and writes to the streams passed as user data. The
            // previous handlers are restored in the finally block, even if processing throws.
            FOnRead = OnSelfRead;
            FOnWrite = OnSelfWrite;
            FOnFinish = OnSelfFinish;
            Self.Process(AInputStream, AOutputStream);
            try
            {
                // Loops until OnSelfFinish sets FState to 255, so the subclass's DataAvailable
                // must eventually raise OnFinish for the loop to end.
                while (FState != 255)
                {
                    DataAvailable();
                }
            }
            finally
            {
                FOnRead = saveReadEvent;
                FOnWrite = saveWriteEvent;
                FOnFinish = saveFinishEvent;
            }
        }

        public TElPGPStream PassTo
        {
            get
            {
                return FPassTo;
            }
            set
            {
                TElPGPStream Self = this;
                Self.SetPassTo(value);
            }
        }

        public bool UseOldPackets
        {
            get
            {
                return FUseOldPackets;
            }
            set
            {
                FUseOldPackets = value;
            }
        }

        public long ProcessedLength
        {
            get
            {
                return FProcessedLength;
            }
        }

        public bool IgnoreDataPacketLengthTag
        {
            get
            {
                return FIgnoreDataPacketLengthTag;
            }
            set
            {
                FIgnoreDataPacketLengthTag = value;
            }
        }

        public event SBPGPEntities.TSBPGPReadEvent OnRead
        {
            add
            {
                FOnRead += value;
            }
            remove
            {
                FOnRead -= value;
            }
        }

        public event SBPGPEntities.TSBPGPWriteEvent OnWrite
        {
            add
            {
                FOnWrite += value;
            }
            remove
            {
                FOnWrite -= value;
            }
        }

        public event SBTypes.TNotifyEvent OnFinish
        {
            add
            {
                FOnFinish += value;
            }
            remove
            {
                FOnFinish -= value;
            }
        }

        public event SBPGPEntities.TSBPGPTemporaryStreamEvent OnTemporaryStream
        {
            add
            {
                FOnTemporaryStream += value;
            }
            remove
            {
                FOnTemporaryStream -= value;
            }
        }

        public virtual TElPGPStream.MetaClass GetMetaClass()
        {
            return TElPGPStream.MetaClass.Instance;
        }

        public class MetaClass
        {
            /// <summary>
            /// Single shared instance, created by the static constructor.
            /// </summary>
            public static readonly TElPGPStream.MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElPGPStream.MetaClass();
            }

            public virtual Type ActualType()
            {
                return typeof(TElPGPStream);
            }

            public object @new() => new TElPGPStream();
        }
    }
}
