/*
 * Two OpenPGP stream stages that are driven by a packet processor running in async mode. Each
 * stage feeds incoming bytes to the processor through OnProcessorRead, reacts to packet headers in
 * OnProcessorPacket, and gets the packet bodies through OnProcessorWrite. TElPGPDecryptingStream
 * collects session key packets and then buffers ciphertext until it can choose a key. It decrypts
 * the rest and holds back a 22-byte trailer that NFinalize checks when integrity protection is on.
 * TElPGPUnenvelopingStream reads the first literal data packet, reports its file name and
 * timestamp, and copies its body to the output and to any hashing pools that are set.
 */
using System;
using System.IO;
using SBTypes;
using SBLists;
using SBPGPConstants;
using SBSymmetricCrypto;
using SBHashFunction;
using SBPGPEntities;
using SBPGPKeys;
using SBPGPMD;
using SBPGPExceptions;
using static SBUtils.__Global;
using static SBPGPUtils.__Global;
using static SBPGPMD.__Global;

namespace SBPGPStreams {

    /// <summary>
    /// Unwraps a literal data packet: its body goes to FOutputFunc and to up to three hashing
    /// pools, and processing stops once the literal packet has been handled.
    /// </summary>
    public class TElPGPUnenvelopingStream : TElPGPStream
    {
        /// <summary>
        /// File name from the literal packet header; it is filled in only once
        /// OnEntityHeaderProcessed has run.
        /// </summary>
        protected internal string FFilename;
        protected internal DateTime FTimestamp;
        /// <summary>
        /// The literal entity being parsed; it is created in OnProcessorPacket and freed in
        /// Initialize, NFinalize and Destroy.
        /// </summary>
        protected internal TElPGPLiteral FLiteral;
        protected internal TElPGPStreamProcessor FProcessor;
        /// <summary>
        /// Type of the most recent packet header, which OnProcessorPacketProcessed reads to decide
        /// whether to go on.
        /// </summary>
        protected internal byte FLastPacket;
        protected internal TNotifyEvent FOnInfo;
        /// <summary>
        /// Hashing pools are optional; any that is non-null gets every body byte the processor
        /// writes, in the same order as the output.
        /// </summary>
        protected internal TElPGPHashingPool FHashingPool;
        protected internal TElPGPHashingPool FTextHashingPool;
        protected internal TElPGPHashingPool FBuggyTextHashingPool;
        /// <summary>
        /// Frees any literal from an earlier run and connects the processor callbacks before
        /// calling Process. The processor is in async mode and may call back at once, so the
        /// handlers must already be set.
        /// </summary>
        protected internal override void Initialize()
        {
            {
                object TempObj0 = FLiteral;
                FreeAndNil(ref TempObj0);
                FLiteral = (TElPGPLiteral)TempObj0;
            }
            FProcessor.FOnRead = OnProcessorRead;
            FProcessor.FOnWrite = OnProcessorWrite;
            FProcessor.FOnPacket = OnProcessorPacket;
            FProcessor.FOnFinish = OnProcessorFinish;
            FProcessor.FOnPacketProcessed = OnProcessorPacketProcessed;
            FProcessor.AsyncMode = true;
            FProcessor.Process(null, null);
            FLastPacket = 0;
            FProcessedLength = 0;
        }
        
        /// <summary>
        /// Incoming bytes are only queued in the base class's internal buffer; the processor reads
        /// them later.
        /// </summary>
        protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
        {
            WriteToInternalBuffer(Buffer, Index, Size);
        }
        
        /// <summary>
        /// Frees the literal before FOnFinish is raised, so handlers of that event must use
        /// Filename and Timestamp, which have already been copied out, and not the entity.
        /// </summary>
        protected internal override void NFinalize()
        {
            {
                object TempObj1 = FLiteral;
                FreeAndNil(ref TempObj1);
                FLiteral = (TElPGPLiteral)TempObj1;
            }
            if (FOnFinish != null)
            {
                FOnFinish(this);
            }
        }
        
        /// <summary>
        /// Pulls up to MaxSize bytes from FInputFunc for the processor. When no input function is
        /// set, Written keeps whatever value it had on entry. FProcessedLength counts every byte
        /// read.
        /// </summary>
        protected internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            if (FInputFunc != null)
            {
                Written = FInputFunc(ref Buffer, MaxSize, ref Last);
            }
            FProcessedLength += Written;
        }
        
        /// <summary>
        /// Each pool is updated before the output callback, so a pool has seen a chunk by the time
        /// the consumer receives it.
        /// </summary>
        protected internal void OnProcessorWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
        {
            if (FHashingPool != null)
            {
                FHashingPool.Update(Buffer, Index, Size);
            }
            if (FTextHashingPool != null)
            {
                FTextHashingPool.Update(Buffer, Index, Size);
            }
            if (FBuggyTextHashingPool != null)
            {
                FBuggyTextHashingPool.Update(Buffer, Index, Size);
            }
            if (FOutputFunc != null)
            {
                FOutputFunc(Buffer, Index, Size);
            }
        }
        
        /// <summary>
        /// Packet 10 (marker) is accepted with no entity. Packet 11 (literal data) gets a new
        /// TElPGPLiteral that is handed back to the processor for parsing. Any other type sets
        /// Stop, which halts processing at that header.
        /// </summary>
        protected internal void OnProcessorPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
        {
            FLastPacket = PacketType;
            switch (PacketType)
            {
                case 10:
                    break;
                
                case 11:
                    FLiteral = new TElPGPLiteral();
                    // Passes the base stream's flag through, so the literal body can be read
                    // without relying on its length tag.
                    FLiteral.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
                    FLiteral.OnHeaderProcessed += OnEntityHeaderProcessed;
                    Entity = FLiteral;
                    break;
                
                default:
                    Stop = true;
                    break;
            }
        }
        
        protected internal void OnProcessorFinish(object Sender)
        {
            NFinalize();
        }
        
        /// <summary>
        /// Processing goes on after a marker packet but ends after the literal packet, so at most
        /// one literal body is written out.
        /// </summary>
        protected internal void OnProcessorPacketProcessed(object Sender, TElPGPEntity Entity, ref bool Continue)
        {
            Continue = !(FLastPacket == 11);
        }
        
        /// <summary>
        /// Raised by the literal once its header has been parsed, which is before any body bytes
        /// are written. OnInfo handlers can therefore read Filename and Timestamp before data
        /// arrives.
        /// </summary>
        protected internal void OnEntityHeaderProcessed(object Sender)
        {
            FFilename = FLiteral.Filename;
            FTimestamp = FLiteral.Timestamp;
            if (FOnInfo != null)
            {
                FOnInfo(this);
            }
        }

        public TElPGPUnenvelopingStream() : base()
        {
            FLiteral = null;
            FProcessor = new TElPGPStreamProcessor();
        }
        
        /// <summary>
        /// Frees the processor before the literal, then releases the file name string and tears
        /// down the base class.
        /// </summary>
        public override void Destroy()
        {
            {
                object TempObj2 = FProcessor;
                FreeAndNil(ref TempObj2);
                FProcessor = (TElPGPStreamProcessor)TempObj2;
            }
            {
                object TempObj3 = FLiteral;
                FreeAndNil(ref TempObj3);
                FLiteral = (TElPGPLiteral)TempObj3;
            }
            ReleaseString(ref FFilename);
            base.Destroy();
        }
        
        /// <summary>
        /// Tells the processor that more input is queued so it can go on reading through
        /// OnProcessorRead.
        /// </summary>
        public override void DataAvailable()
        {
            FProcessor.DataAvailable();
        }
        
        /// <summary>
        /// True when there is no processor, no current entity, or the current entity has no bytes
        /// left. It is false only while an entity still expects more data.
        /// </summary>
        public bool DataCompleted()
        {
            bool result = !(FProcessor != null && FProcessor.CurrentEntity != null && FProcessor.CurrentEntity.BytesLeft != 0);
            return result;
        }

        #region Properities 

        public string Filename
        {
            get {
                return FFilename;
            }
        }
        
        /// <summary>
        /// Has a setter, but OnEntityHeaderProcessed overwrites the value when the next literal
        /// header is parsed.
        /// </summary>
        public DateTime Timestamp
        {
            get {
                return FTimestamp;
            }
            set {
                FTimestamp = value;
            }
        }
        
        public TElPGPHashingPool HashingPool
        {
            get {
                return FHashingPool;
            }
            set {
                FHashingPool = value;
            }
        }
        
        public TElPGPHashingPool TextHashingPool
        {
            get {
                return FTextHashingPool;
            }
            set {
                FTextHashingPool = value;
            }
        }
        
        /// <summary>
        /// Handled exactly like the other two pools: when assigned, it receives the same body
        /// bytes.
        /// </summary>
        public TElPGPHashingPool BuggyTextHashingPool
        {
            get {
                return FBuggyTextHashingPool;
            }
            set {
                FBuggyTextHashingPool = value;
            }
        }
        
        #endregion
        
        #region OnXXX events
        
        /// <summary>
        /// Raised from OnEntityHeaderProcessed once the literal header is known.
        /// </summary>
        public event TNotifyEvent OnInfo
        {
            add {
                FOnInfo = (TNotifyEvent)Delegate.Combine(FOnInfo, value);
            }
            remove {
                FOnInfo = (TNotifyEvent)Delegate.Remove(FOnInfo, value);
            }
        }
        
        #endregion
        
        public override TElPGPStream.MetaClass GetMetaClass()
        {
            return TElPGPUnenvelopingStream.MetaClass.Instance;
        }
        
        public class MetaClass : TElPGPStream.MetaClass
        {
            
            public static readonly MetaClass Instance; 
            
            protected MetaClass() : base()
            {
            }
            
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
            public override Type ActualType()
            {
                return typeof(TElPGPUnenvelopingStream);
            }
            
            public object @new()
            {
                return new TElPGPUnenvelopingStream();
            }
        }
    }

    public partial class TElPGPDecryptingStream : TElPGPStream
    {
        /// <summary>
        /// Decrypts an OpenPGP encrypted data packet after its session key packets. FState is 0
        /// before start, 1 while reading session key packets, 3 while collecting the cipher prefix,
        /// 2 while decrypting, and 0xFF when finished.
        /// </summary>
        protected internal TElPGPKeyring FKeyring;
        protected internal TElPGPSymmetricallyEncrypted FSymEnc;
        protected internal bool FIntegrityProtected;
        protected internal int FAlgorithm;
        protected internal TSBPGPProtectionType FProtection;
        protected internal TElPGPStreamProcessor FStreamProcessor;
        protected internal TSBPGPPassphraseEvent FOnPassphrase;
        protected internal TSBPGPKeyPassphraseEvent FOnKeyPassphrase;
        protected internal TSBPGPKeyIDsEvent FOnKeyIDs;
        protected internal TNotifyEvent FOnDecryptionStart;
        /// <summary>
        /// Ciphertext collected in state 3 until a session key can be tested against its leading
        /// block size plus 2 bytes. After a key is chosen it is emptied.
        /// </summary>
        protected internal byte[] FCFBPrefix;
        /// <summary>
        /// Cipher used for the data packet body; SetupDecryption replaces it each time it is
        /// called.
        /// </summary>
        protected internal TElSymmetricCrypto FDecryptionCrypto;
        /// <summary>
        /// Integrity hash over the decrypted plaintext. It is created only for packet 18 and is
        /// finished in NFinalize.
        /// </summary>
        protected internal TElHashFunction FHashFunction;
        /// <summary>
        /// Holds the last up to 22 decrypted bytes, which are held back from the output because
        /// they may be the integrity trailer.
        /// </summary>
        protected internal byte[] FProtCache;
        protected internal bool FSymmetricallyEncrypted;
        protected internal byte FLastPacket;
        /// <summary>
        /// Set once the encrypted data packet header has been processed. From then on DataAvailable
        /// no longer wakes the processor, and key selection may run on a short prefix.
        /// </summary>
        protected internal bool FNoMoreData;
        /// <summary>
        /// Frees every session key entity in both lists, then empties the lists so that they can be
        /// reused.
        /// </summary>
        protected internal void ClearESK()
        {
            int i;
            {
                int stop19 = FSKESKEntities.Count - 1;
                for (i = 0; i <= stop19; i++)
                {
                    (FSKESKEntities[i] as TElPGPEntity).Free();
                }
            }
            FSKESKEntities.Clear();
            {
                int stop20 = FPKESKEntities.Count - 1;
                for (i = 0; i <= stop20; i++)
                {
                    (FPKESKEntities[i] as TElPGPEntity).Free();
                }
            }
            FPKESKEntities.Clear();
        }
        
        /// <summary>
        /// Resets the state to 0 and drops any session key entities and buffered prefix or trailer
        /// bytes left from an earlier message.
        /// </summary>
        protected internal override void Initialize()
        {
            FState = 0;
            FNoMoreData = false;
            ClearESK();
            SetLength(ref FCFBPrefix, 0);
            SetLength(ref FProtCache, 0);
            FProcessedLength = 0;
        }
        
        /// <summary>
        /// In state 3, the bytes are added to FCFBPrefix. Key selection runs once 18 bytes are held
        /// or no more data will come. On success the leftover prefix bytes, which are already past
        /// the quick check, are decrypted and passed on, and state 2 follows. In state 2, each
        /// block is decrypted straight into FTempBuffer. Other states drop the bytes.
        /// </summary>
        protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
        {
            int l;
            if (FState == 3)
            {
                int i;
                l = FCFBPrefix == null ? 0 : FCFBPrefix.Length;
                SetLength(ref FCFBPrefix, l + Size);
                SBMove(Buffer, Index, FCFBPrefix, l, Size);
                // Waits for a full prefix unless the input has ended. A zero-length call from
                // OnProcessorPacketProcessed forces this test.
                if (!IsPrefixComplete() ? FNoMoreData : true)
                {
                    if (SelectSessionKey())
                    {
                        FState = 2;
                        i = FCFBPrefix == null ? 0 : FCFBPrefix.Length;
                        // FTempBuffer only grows, so it is reused across calls whenever it is
                        // already large enough.
                        if (FTempBufferSize < i)
                        {
                            SetLength(ref FTempBuffer, i);
                            FTempBufferSize = (uint)i;
                        }
                        FDecryptionCrypto.DecryptUpdate(FCFBPrefix, 0, i, ref FTempBuffer, 0, ref i);
                        WriteDecryptedData(FTempBuffer, 0, i);
                        SetLength(ref FCFBPrefix, 0);
                    }
                    else
                    {
                        // No key passed the prefix check, so decryption cannot start.
                        throw new EElPGPDecryptionStreamException("No appropriate OpenPGP secret key for decryption found");
                    }
                }
            }
            else
            {
                if (FState == 2)
                {
                    l = Size;
                    if (FTempBufferSize < l)
                    {
                        SetLength(ref FTempBuffer, l);
                        FTempBufferSize = (uint)l;
                    }
                    FDecryptionCrypto.DecryptUpdate(Buffer, Index, l, ref FTempBuffer, 0, ref l);
                    WriteDecryptedData(FTempBuffer, 0, l);
                }
            }
        }
        
        /// <summary>
        /// When integrity protection is on, the held-back 22 bytes must start with 0xD3 followed by
        /// 20. The hash over all plaintext plus those two bytes must equal the next 20 bytes. A
        /// missing, short or mismatched trailer raises the same integrity exception. FSymEnc is
        /// freed afterwards either way.
        /// </summary>
        protected internal override void NFinalize()
        {
            byte[] CalculatedHash = null;
            try
            {
                if (FIntegrityProtected)
                {
                    SetLength(ref CalculatedHash, 0);
                    if ((FProtCache == null ? 0 : FProtCache.Length) != 22)
                    {
                        throw new EElPGPIntegrityViolationException("Message was tampered");
                    }
                    if ((FProtCache[0] != 0xD3 || FProtCache[1] != 20))
                    {
                        throw new EElPGPIntegrityViolationException("Message was tampered");
                    }
                    FHashFunction.Update(FProtCache, 0, 2);
                    CalculatedHash = MDFinalize(ref FHashFunction);
                    // A hash result that is not 20 bytes long is treated as a mismatch as well.
                    if ((CalculatedHash == null ? 0 : CalculatedHash.Length) == 20 ? !CompareMem(CalculatedHash, 0, FProtCache, 2, 20) : true)
                    {
                        throw new EElPGPIntegrityViolationException("Message was tampered");
                    }
                }
            }
            finally
            {
                ReleaseArray(ref CalculatedHash);
            }
            {
                object TempObj38 = FSymEnc;
                FreeAndNil(ref TempObj38);
                FSymEnc = (TElPGPSymmetricallyEncrypted)TempObj38;
            }
        }
        
        /// <summary>
        /// Same input pull as in the unenveloping stream, and it counts every byte read into
        /// FProcessedLength.
        /// </summary>
        protected internal void OnProcessorRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            if (FInputFunc != null)
            {
                Written = FInputFunc(ref Buffer, MaxSize, ref Last);
            }
            FProcessedLength += Written;
        }
        
        /// <summary>
        /// The processor hands over the raw encrypted packet body, and ProcessBlock then decides by
        /// FState whether to buffer or decrypt it.
        /// </summary>
        protected internal void OnProcessorWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
        {
            ProcessBlock(Buffer, Index, Size);
        }
        
        /// <summary>
        /// Packets 1 and 3 add public-key and symmetric-key session key entities to their lists.
        /// Packets 9 and 18 begin the encrypted data: a SymmetricallyEncrypted entity is created,
        /// state 3 begins, and OnKeyIDs receives the key IDs of every public-key session key
        /// entity. Marker packet 10 is skipped, and any other type raises an exception.
        /// </summary>
        protected internal void OnProcessorPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
        {
            int i;
            byte[][] KeyIDArr;
            MemoryStream TempStream;
            byte[] TempArray = null;
            try
            {
                FLastPacket = PacketType;
                switch (PacketType)
                {
                    case 9:
                    case 18:
                        
                        // When the data packet comes with no session key packet at all, a fixed
                        // six-byte packet is parsed into a symmetric session key entity. The
                        // stream then still has one symmetric candidate to try.
                        if (FPKESKEntities.Count == 0 && FSKESKEntities.Count == 0)
                        {
                            /* no session key packets - add a default symmetric one */
                            Entity = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
                            TempStream = new MemoryStream();
                            try
                            {
                                SetLength(ref TempArray, 6);
                                TempArray[0] = 0x8C;
                                TempArray[1] = 4;
                                TempArray[2] = 4;
                                TempArray[3] = 1;
                                TempArray[4] = 0;
                                TempArray[5] = 1;
                                TempStream.Write(TempArray, 0, 6);
                                TempStream.Position = 0;
                                (Entity as TElPGPSymmetricKeyEncryptedSessionKeyEntity).LoadFromStream(TempStream);
                            }
                            finally
                            {
                                {
                                    object TempObj39 = TempStream;
                                    FreeAndNil(ref TempObj39);
                                    TempStream = (MemoryStream)TempObj39;
                                }
                            }
                            FSKESKEntities.Add(Entity);
                        }
                        FSymEnc = new TElPGPSymmetricallyEncrypted();
                        FSymEnc.ForceUndefLenProcessing = FIgnoreDataPacketLengthTag;
                        Entity = FSymEnc;
                        FState = 3;
                        // Only packet 18 turns on trailer buffering and the final hash check.
                        FIntegrityProtected = PacketType == 18;
                        // True whenever any symmetric session key entity exists, and that includes
                        // the default one added above.
                        FSymmetricallyEncrypted = FSKESKEntities.Count > 0;
                        // Each slot holds the KeyID of the matching public-key entity, in the
                        // order the packets arrived; the array is empty if there were none.
                        KeyIDArr = new byte[FPKESKEntities.Count][];
                        {
                            int stop21 = FPKESKEntities.Count - 1;
                            for (i = 0; i <= stop21; i++)
                            {
                                KeyIDArr[i] = (FPKESKEntities[i] as TElPGPPublicKeyEncryptedSessionKeyEntity).KeyID;
                            }
                        }
                        if (FOnKeyIDs != null)
                        {
                            FOnKeyIDs(this, KeyIDArr);
                        }
                        break;
                    
                    case 1:
                        Entity = new TElPGPPublicKeyEncryptedSessionKeyEntity();
                        FPKESKEntities.Add(Entity);
                        break;
                    
                    case 3:
                        Entity = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
                        FSKESKEntities.Add(Entity);
                        break;
                    
                    case 10:
                        
                        break;
                    
                    default:
                        throw new EElPGPDecryptionStreamException("Unexpected packet");
                }
            }
            finally
            {
                ReleaseArray(ref TempArray);
            }
        }
        
        /// <summary>
        /// Processing ends after the data packet header. If a key is still being sought at that
        /// point, an empty ProcessBlock call runs the selection on whatever prefix bytes are held.
        /// </summary>
        protected internal void OnProcessorPacketProcessed(object Sender, TElPGPEntity Entity, ref bool Continue)
        {
            Continue = !(FLastPacket == 9 || FLastPacket == 18);
            FNoMoreData = FLastPacket == 9 || FLastPacket == 18;
            if (!FNoMoreData ? false : FState == 3)
            {
                ProcessBlock(EmptyArray(), 0, 0);
            }
        }
        
        /// <summary>
        /// Checks integrity through NFinalize before marking the stream finished. If the check
        /// throws, FState stays unchanged and FOnFinish is not raised.
        /// </summary>
        protected internal void OnProcessorFinish(object Sender)
        {
            NFinalize();
            FState = 0xFF;
            if (FOnFinish != null)
            {
                FOnFinish(this);
            }
        }
        
        /// <summary>
        /// Without integrity protection, data goes straight to the output. With it, the last 22
        /// bytes seen are always kept in FProtCache, and only older bytes are written and hashed.
        /// </summary>
        protected internal void WriteDecryptedData(byte[] Buffer, int Index, int Size)
        {
            int l;
            int k;
            if (FIntegrityProtected)
            {
                l = FProtCache == null ? 0 : FProtCache.Length;
                // The cache is not full yet, so everything is kept and nothing is output.
                if (l + Size < 22)
                {
                    SetLength(ref FProtCache, l + Size);
                    SBMove(Buffer, Index, FProtCache, l, Size);
                }
                else
                {
                    k = Index;
                    // First the cache is topped up to 22 bytes from the buffer, and Size drops by
                    // the amount taken. For example, with 10 cached and Size 30, 12 bytes are
                    // taken and Size becomes 18.
                    if (l < 22)
                    {
                        SetLength(ref FProtCache, 22);
                        SBMove(Buffer, k, FProtCache, l, 22 - l);
                        k += 22 - l;
                        Size -= 22 - l;
                    }
                    // l is how many old cache bytes stay held back. Continuing the example, l = 4:
                    // cache bytes 0 to 17 are written and hashed, bytes 18 to 21 move to the
                    // front, none of the buffer is written, and the last 18 buffer bytes fill
                    // cache positions 4 to 21. That makes 18 bytes out of 40, with 22 still held.
                    l = (int)Max(22 - Size, 0);
                    WriteToOutput(FProtCache, 0, 22 - l);
                    FHashFunction.Update(FProtCache, 0, 22 - l);
                    SBMove(FProtCache, 22 - l, FProtCache, 0, l);
                    WriteToOutput(Buffer, k, Size - 22 + l);
                    FHashFunction.Update(Buffer, k, Size - 22 + l);
                    k += Size - 22 + l;
                    SBMove(Buffer, k, FProtCache, l, 22 - l);
                }
            }
            else
            {
                WriteToOutput(Buffer, Index, Size);
            }
        }
        
        /// <summary>
        /// Only stores the keyring reference; the stream does not take ownership of it.
        /// </summary>
        protected internal void SetKeyring(TElPGPKeyring Value)
        {
            FKeyring = Value;
        }

        /// <summary>
        /// The processor is created in async mode, but its callbacks are set only on the first
        /// DataAvailable call. Both session key lists are created here and used until Destroy.
        /// </summary>
        public TElPGPDecryptingStream() : base()
        {
            FStreamProcessor = new TElPGPStreamProcessor();
            FStreamProcessor.AsyncMode = true;
            FPKESKEntities = new TSBDisposableObjectList();
            FSKESKEntities = new TSBDisposableObjectList();
            {
                FHashFunction = null;
                FDecryptionCrypto = null;
            }
        }
        
        /// <summary>
        /// Finishes any live cipher and hash, frees the session key entities, their lists and the
        /// processor, and releases the prefix and trailer buffers. FSymEnc is only cleared here
        /// because NFinalize frees it.
        /// </summary>
        public override void Destroy()
        {
            ClearESK();
            if (FDecryptionCrypto != null)
            {
                SymmetricFinalize(ref FDecryptionCrypto);
            }
            if (FHashFunction != null)
            {
                MDFinalize(ref FHashFunction);
            }
            {
                object TempObj56 = FPKESKEntities;
                FreeAndNil(ref TempObj56);
                FPKESKEntities = (TSBDisposableObjectList)TempObj56;
            }
            {
                object TempObj57 = FSKESKEntities;
                FreeAndNil(ref TempObj57);
                FSKESKEntities = (TSBDisposableObjectList)TempObj57;
            }
            {
                object TempObj58 = FStreamProcessor;
                FreeAndNil(ref TempObj58);
                FStreamProcessor = (TElPGPStreamProcessor)TempObj58;
            }
            ReleaseArray(ref FCFBPrefix);
            ReleaseArray(ref FProtCache);
            FKeyring = null;
            FSymEnc = null;
            base.Destroy();
        }
        
        /// <summary>
        /// The first call wires the callbacks and starts the processor, which pulls input through
        /// OnProcessorRead. Later calls only wake the processor, and not after the data packet
        /// header has been seen.
        /// </summary>
        public override void DataAvailable()
        {
            if (FState == 0)
            {
                FStreamProcessor.FOnRead = OnProcessorRead;
                FStreamProcessor.FOnPacket = OnProcessorPacket;
                FStreamProcessor.FOnWrite = OnProcessorWrite;
                FStreamProcessor.FOnFinish = OnProcessorFinish;
                FStreamProcessor.FOnPacketProcessed = OnProcessorPacketProcessed;
                FState = 1;
                FStreamProcessor.Process(null, null);
            }
            else
            {
                if (!FNoMoreData)
                {
                    FStreamProcessor.DataAvailable();
                }
            }
        }
        
        #region Public routines 

        /// <summary>
        /// Tests a candidate key against the prefix and leaves the stream's own cipher untouched.
        /// With zero IV and block size 16, the first 18 prefix bytes are decrypted, and the key
        /// passes when bytes 14 and 15 equal bytes 16 and 17.
        /// </summary>
        public bool CheckSessionKey(int Alg, byte[] Key)
        {
            TElSymmetricCrypto Crypto = null;
            byte[] IV = null;
            byte[] Tmp = null;
            int i, j;
            bool result = false;
            try
            {
                i = SKGetBlockSize(Alg);
                // The prefix must already hold at least block size plus 2 bytes.
                if ((FCFBPrefix == null ? 0 : FCFBPrefix.Length) < i + 2)
                {
                    throw new EElPGPInternalException(string.Format("Internal exception {0}", 6));
                }
                SetLength(ref IV, i);
                FillChar(IV, i, (byte)0, 0);
                SymmetricInitialize(Alg, ref Crypto, Key, IV);
                if (Crypto != null)
                {
                    SetLength(ref Tmp, i + 2);
                    SetLength(ref IV, i + 2);
                    SBMove(FCFBPrefix, 0, Tmp, 0, i + 2);
                    j = i + 2;
                    // The IV array is reused as the output buffer for the decrypted prefix.
                    Crypto.Decrypt(Tmp, 0, i + 2, ref IV, 0, ref j);
                    SymmetricFinalize(ref Crypto);
                    result = IV[i - 2] == IV[i] && IV[i - 1] == IV[i + 1];
                }
                else
                {
                    result = false;
                }
            }
            finally
            {
                ReleaseArrays(ref IV, ref Tmp);
            }
            return result;
        }
        
        /// <summary>
        /// Sets up FDecryptionCrypto with Alg and Key and checks the quick check bytes by
        /// decrypting the first block size plus 2 prefix bytes. On success, those bytes are removed
        /// from FCFBPrefix and true is returned. On failure the cipher is finalized and false is
        /// returned.
        /// </summary>
        public bool SetupDecryption(int Alg, byte[] Key)
        {
            byte[] IV = null;
            int i, j;
            bool result;
            try
            {
                result = false;
                i = SKGetBlockSize(Alg);
                SetLength(ref IV, i);
                FillChar(IV, i, (byte)0, 0);
                if (FDecryptionCrypto != null)
                {
                    SymmetricFinalize(ref FDecryptionCrypto);
                }
                SymmetricInitialize(Alg, ref FDecryptionCrypto, Key, IV);
                // Decryption must be initialized before DecryptUpdate, and that call advances the
                // cipher state past the prefix.
                FDecryptionCrypto.InitializeDecryption();
                /* Checking quick check bytes */
                SetLength(ref IV, i + 2);
                j = i + 2;
                FDecryptionCrypto.DecryptUpdate(FCFBPrefix, 0, i + 2, ref IV, 0, ref j);
                if (IV[i - 2] == IV[i] && IV[i - 1] == IV[i + 1])
                {
                    result = true;
                    /* OK, Alg and Key match */
                    if (!FIntegrityProtected)
                    {
                        /* Resume decryption after IV setup */
                        FDecryptionCrypto.KeyMaterial.IV = SBStrUtils.__Global.SBCopy(FCFBPrefix, 2, i);
                        FDecryptionCrypto.InitializeDecryption();
                    }
                    else
                    {
                        /* Initialize integrity hashing with the decrypted prefix */
                        if (FSymEnc.Version != 1)
                        {
                            throw new EElPGPDecryptionStreamException("Unsupported version");
                        }
                        if (FHashFunction != null)
                        {
                            MDFinalize(ref FHashFunction);
                        }
                        // The hash is started with algorithm identifier 2 and fed the decrypted
                        // prefix. NFinalize later compares the result with a 20-byte value.
                        MDInitialize(ref FHashFunction, 2);
                        FHashFunction.Update(IV, 0, i + 2);
                    }
                    byte[] TempArray1 = FCFBPrefix;
                    int SourcePos = i + 2;
                    byte[] TempArray2 = FCFBPrefix;
                    int DestPos = 0;
                    // The consumed block size plus 2 bytes are dropped by moving the rest of the
                    // prefix down and then shortening the array.
                    SBMove(TempArray1, SourcePos, TempArray2, DestPos, (FCFBPrefix == null ? 0 : FCFBPrefix.Length) - i - 2);
                    SetLength(ref FCFBPrefix, (FCFBPrefix == null ? 0 : FCFBPrefix.Length) - i - 2);
                }
                else
                {
                    SymmetricFinalize(ref FDecryptionCrypto);
                }
            }
            finally
            {
                ReleaseArray(ref IV);
            }
            return result;
        }
        
        /// <summary>
        /// Decrypts EncryptedKey with Key under an all-zero IV in a temporary cipher. The output
        /// has the same length as the input. An empty array is returned when no cipher could be
        /// created for Alg.
        /// </summary>
        public byte[] DecryptSessionKey(int Alg, byte[] EncryptedKey, byte[] Key)
        {
            TElSymmetricCrypto TempCrypto = null;
            byte[] IV = null;
            int i;

            byte[] Result = null;
            try
            {
                SetLength(ref IV, SKGetBlockSize(Alg));
                FillByteArray(IV, (byte)0);
                SymmetricInitialize(Alg, ref TempCrypto, Key, IV);
                if (TempCrypto != null)
                {
                    i = EncryptedKey == null ? 0 : EncryptedKey.Length;
                    SetLength(ref Result, i);
                    TempCrypto.Decrypt(EncryptedKey, 0, i, ref Result, 0, ref i);
                    SymmetricFinalize(ref TempCrypto);
                }
                else
                {
                    Result = EmptyArray();
                }
            }
            finally
            {
                ReleaseArray(ref IV);
            }
            return Result;
        }
        
        /// <summary>
        /// Returns true when the first eight bytes of KeyID are all zero, so KeyID must have at
        /// least eight bytes.
        /// </summary>
        public bool IsZeroKeyID(byte[] KeyID)
        {
            int i;
            bool result = true;
            {
                int stop22 = 7;
                for (i = 0; i <= stop22; i++)
                {
                    if (KeyID[i] != 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 18 bytes is enough for a 16-byte block plus the two check bytes.
        /// </summary>
        public bool IsPrefixComplete()
        {
            bool result = (FCFBPrefix == null ? 0 : FCFBPrefix.Length) >= 18;
            return result;
        }

        #endregion

        #region Properties 

        /// <summary>
        /// The setter goes through SetKeyring, which only stores the reference.
        /// </summary>
        public TElPGPKeyring Keyring
        {
            get {
                return FKeyring;
            }
            set {
                SetKeyring(value);
            }
        }
        
        /// <summary>
        /// Set from the packet type when the data packet header arrives, so it is reliable only
        /// after that point.
        /// </summary>
        public bool IntegrityProtected
        {
            get {
                return FIntegrityProtected;
            }
        }
        
        public int Algorithm
        {
            get {
                return FAlgorithm;
            }
        }
        
        /// <summary>
        /// Returns FProtection, which none of the code here assigns.
        /// </summary>
        public TSBPGPProtectionType Protection
        {
            get {
                return FProtection;
            }
        }
        
        /// <summary>
        /// Also true when the only symmetric candidate is the default entity added for a message
        /// with no session key packet.
        /// </summary>
        public bool SymmetricallyEncrypted
        {
            get {
                return FSymmetricallyEncrypted;
            }
        }
        
        #endregion
        
        #region OnXXX events
        
        public event TSBPGPPassphraseEvent OnPassphrase
        {
            add {
                FOnPassphrase = (TSBPGPPassphraseEvent)Delegate.Combine(FOnPassphrase, value);
            }
            remove {
                FOnPassphrase = (TSBPGPPassphraseEvent)Delegate.Remove(FOnPassphrase, value);
            }
        }
        
        public event TSBPGPKeyPassphraseEvent OnKeyPassphrase
        {
            add {
                FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent)Delegate.Combine(FOnKeyPassphrase, value);
            }
            remove {
                FOnKeyPassphrase = (TSBPGPKeyPassphraseEvent)Delegate.Remove(FOnKeyPassphrase, value);
            }
        }
        
        /// <summary>
        /// Raised once per data packet, with the key IDs taken from the public-key session key
        /// packets.
        /// </summary>
        public event TSBPGPKeyIDsEvent OnKeyIDs
        {
            add {
                FOnKeyIDs = (TSBPGPKeyIDsEvent)Delegate.Combine(FOnKeyIDs, value);
            }
            remove {
                FOnKeyIDs = (TSBPGPKeyIDsEvent)Delegate.Remove(FOnKeyIDs, value);
            }
        }
        
        public event TNotifyEvent OnDecryptionStart
        {
            add {
                FOnDecryptionStart = (TNotifyEvent)Delegate.Combine(FOnDecryptionStart, value);
            }
            remove {
                FOnDecryptionStart = (TNotifyEvent)Delegate.Remove(FOnDecryptionStart, value);
            }
        }
        
        #endregion
        
        public override TElPGPStream.MetaClass GetMetaClass()
        {
            return TElPGPDecryptingStream.MetaClass.Instance;
        }
        
        /// <summary>
        /// Singleton type descriptor, just like the unenveloping one, but it creates and reports
        /// TElPGPDecryptingStream.
        /// </summary>
        public class MetaClass : TElPGPStream.MetaClass
        {
            
            public static readonly MetaClass Instance; 
            
            protected MetaClass() : base()
            {
            }
            
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
            public override Type ActualType()
            {
                return typeof(TElPGPDecryptingStream);
            }
            
            public object @new()
            {
                return new TElPGPDecryptingStream();
            }
        }
    }

}
