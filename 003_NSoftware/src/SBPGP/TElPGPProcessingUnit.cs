/*
 * Drives one stage of reading a PGP message. Input bytes are spooled into FInputSpool, and
 * CreateProcessingStream inspects them to choose, wire and start a matching TElPGPStream. That
 * stream pulls input through StreamRead and reports completion through StreamFinish. StreamFinish
 * runs a small state machine that collects one-pass signature and signature entities around the
 * data stream, reports hash algorithms and signatures through events, and marks the unit finished
 * through OnFinish. NFinalize completes processing from what is already buffered. Callers drain
 * produced output from FOutputSpool through Read.
 */
namespace SBPGP
{
    public partial class TElPGPProcessingUnit : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Signature entities gathered after the data and matched by count against FOnePassPackets.
        /// The list owns its entries, and ClearSignaturePackets frees them.
        /// </summary>
        protected internal SBLists.TSBDisposableObjectList FSigPackets;
        /// <summary>
        /// Stream currently consuming the spooled input. StreamFinish frees and nils it in several
        /// states, so code that pumps it must check for null after every call.
        /// </summary>
        protected internal SBPGPStreams.TElPGPStream FStream;

        /// <summary>
        /// Only the first FInputSpoolLen bytes are valid, and the array may be longer. StreamRead
        /// and CreateProcessingStream consume from the front by shifting the remainder down.
        /// </summary>
        protected internal byte[] FInputSpool;
        /// <summary>
        /// Pending output, valid in its first FOutputSpoolLen bytes; Read hands it out from the
        /// front.
        /// </summary>
        protected internal byte[] FOutputSpool;
        protected internal int FInputSpoolLen;
        protected internal int FOutputSpoolLen;

        /// <summary>
        /// The values 0 and 100 (the constructor's value) make CreateProcessingStream run encoding
        /// detection first. The value 1 selects direct packet-tag parsing, and any other value goes
        /// to the cleartext check.
        /// </summary>
        protected internal int FInputEncoding;

        protected internal bool FFinished;
        protected internal bool FAtomic;

        /// <summary>
        /// Counts input bytes discarded without processing: the prefix dropped by encoding
        /// detection and every 5-byte tag-10 packet skipped.
        /// </summary>
        protected internal long FSkippedLength;
        /// <summary>
        /// Sum of ProcessedLength from every stream that finished through StreamFinish.
        /// </summary>
        protected internal long FProcessedLength;

        protected internal TSBPGPNewStreamEvent FOnNewStream;
        protected internal SBTypes.TNotifyEvent FOnFinish;
        protected internal TSBPGPSignatureEntityEvent FOnSignature;
        protected internal TSBPGPHashAlgorithmEvent FOnHashAlgorithm;

        /// <summary>
        /// Selects how StreamFinish treats a finished stream: packets before the data, the data
        /// itself, or packets after it.
        /// </summary>
        protected internal TSBPGPProcessingUnitState FState;

        /// <summary>
        /// Read only through Prev here; Destroy drops the reference without freeing it.
        /// </summary>
        protected internal TElPGPProcessingUnit FPrev;

        protected internal TSBPGPMemoryConsumptionStrategy FMemoryConsumptionStrategy;

        protected internal bool FIgnoreDataPacketLengths;

        /// <summary>
        /// Lets FreeAndNil, which takes an object by reference, act on typed fields. The value
        /// passes through an object temporary, and whatever FreeAndNil leaves there is cast back to
        /// T and written to the caller's variable.
        /// </summary>
        private static void FreeAndNilObject<T>(ref T Obj) where T : class
        {
            object freed = Obj;
            SBUtils.__Global.FreeAndNil(ref freed);
            Obj = freed as T;
        }

        /// <summary>
        /// Returns null whenever the spool holds too few bytes to decide, so the same call can be
        /// retried after more input arrives. Otherwise it creates, wires and starts the stream for
        /// the detected content and stores the resulting atomic flag. Throws on a byte that cannot
        /// start a packet or on a packet tag it has no stream for.
        /// </summary>
        protected internal SBPGPStreams.TElPGPStream CreateProcessingStream()
        {
            SBPGPStreams.TElPGPStream result = null;

            int pl = 0;
            byte tag;

            bool atomic = false;

            if ((FInputEncoding == 0) || (FInputEncoding == 100))
            {
                // Detection needs at least 8 buffered bytes; with fewer, nothing is consumed and
                // the encoding stays undetected.
                if (FInputSpoolLen < 8)
                {
                    return result;
                }
                // Detection scans only the FInputSpoolLen buffered bytes. pl receives the count
                // of leading bytes to discard before the message proper.
                FInputEncoding = SBPGPUtils.__Global.DetectMessageEncoding(FInputSpool, 0, FInputSpoolLen, ref pl);
                // Drops the leading pl bytes by shifting the rest down. For example, 20 buffered
                // bytes with pl = 3 leave 17 bytes starting at index 0, and 3 is added to
                // FSkippedLength.
                if (pl > 0)
                {
                    SBUtils.__Global.SBMove(FInputSpool, pl, FInputSpool, 0, FInputSpoolLen - pl);
                    FInputSpoolLen -= pl;
                    FSkippedLength += pl;
                }
            }

            if (FInputEncoding != 1)
            {
                // A negative result means there is not yet enough data to tell. A result of 0
                // selects the dearmoring stream and any positive value the cleartext verifying
                // stream; either stream is given the encoding.
                pl = SBPGPUtils.__Global.IsCleartextMessage(FInputEncoding, FInputSpool, 0, FInputSpoolLen);
                if (pl < 0)
                {
                    return result;
                }
                switch (pl)
                {
                    case 0:
                        {
                            result = new SBPGPStreams.TElPGPDearmoringStream();
                            ((result as SBPGPStreams.TElPGPDearmoringStream)).InputEncoding = FInputEncoding;
                            break;
                        }

                    default:
                        {
                            result = new SBPGPStreams.TElPGPClearTextVerifyingStream();
                            ((result as SBPGPStreams.TElPGPClearTextVerifyingStream)).InputEncoding = FInputEncoding;
                            break;
                        }

                }
            }
            else
            {
                // Each pass reads the header byte of the first buffered packet. Tag-10 packets are
                // skipped whole, and the loop then reads the next header.
                do
                {
                    if (FInputSpoolLen < 1)
                    {
                        return result;
                    }
                    tag = FInputSpool[0];
                    // Bit 7 must be set in an OpenPGP packet header byte, so anything else is
                    // rejected as invalid data.
                    if ((tag & 128) != 128)
                    {
                        throw new SBPGPExceptions.EElPGPInvalidDataException("Invalid data");
                    }
                    // Bit 6 selects the new header format, with the tag in the low 6 bits; for
                    // example, 0xCB gives 11. Otherwise the old format keeps the tag in bits 2 to
                    // 5; for example, 0xA3 gives (163 >> 2) & 15 = 8.
                    if ((tag & 64) == 64)
                    {
                        tag &= 63;
                    }
                    else
                    {
                        tag = (byte)(((tag >> 2)) & 15);
                    }
                    if (tag == 10)
                    {
                        // Skips exactly 5 bytes. With fewer buffered it returns null and keeps the
                        // bytes, so the skip is redone once more data arrives.
                        if (FInputSpoolLen >= 5)
                        {
                            SBUtils.__Global.SBMove(FInputSpool, 5, FInputSpool, 0, FInputSpoolLen - 5);
                            FInputSpoolLen -= 5;
                            FSkippedLength += 5;
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
                while (tag == 10);

                switch (tag)
                {
                    // Tag 11 always makes the unit atomic, and tags 2 and 4 inherit the current
                    // FAtomic. The decrypting and decompressing streams start with atomic false,
                    // which only the OnNewStream handler can change.
                    case 11:
                        {
                            result = new SBPGPStreams.TElPGPUnenvelopingStream();
                            atomic = true;
                            break;
                        }

                    case 3:
                    case 1:
                    case 9:
                        {
                            result = new SBPGPStreams.TElPGPDecryptingStream();
                            // Only the decrypting and decompressing streams receive the
                            // data-packet-length setting.
                            result.IgnoreDataPacketLengthTag = FIgnoreDataPacketLengths;
                            break;
                        }

                    case 8:
                        {
                            result = new SBPGPStreams.TElPGPDecompressingStream();
                            result.IgnoreDataPacketLengthTag = FIgnoreDataPacketLengths;
                            break;
                        }

                    case 2:
                        {
                            result = new SBPGPStreams.TElPGPEntityStream(2);
                            atomic = FAtomic;
                            break;
                        }

                    case 4:
                        {
                            result = new SBPGPStreams.TElPGPEntityStream(4);
                            atomic = FAtomic;
                            break;
                        }

                    default:
                        {
                            throw new SBPGPExceptions.EElPGPInvalidDataException("Unexpected packet");
                        }

                }
            }

            // Entity streams carry signature packets and raise no OnNewStream. For any other
            // stream, the unit moves into the data state and the handler may override atomic
            // before it is stored. Both of these happen only when a handler is assigned.
            if ((FOnNewStream != null) && !(result is SBPGPStreams.TElPGPEntityStream))
            {
                FState = TSBPGPProcessingUnitState.usData;
                FOnNewStream(this, result, ref atomic);
            }

            FAtomic = atomic;
            // Handlers are attached before Process so the stream's first reads already pull from
            // the spool. Process gets no user data because StreamRead works on the unit's own
            // fields.
            result.OnRead += new SBPGPEntities.TSBPGPReadEvent(StreamRead);
            result.OnWrite += new SBPGPEntities.TSBPGPWriteEvent(StreamWrite);
            result.OnFinish += new SBTypes.TNotifyEvent(StreamFinish);
            result.Process(null, null);

            return result;
        }

        /// <summary>
        /// Hands the stream up to MaxSize bytes from the front of the spool and shifts the rest
        /// down. For example, 100 buffered bytes with MaxSize 64 give Written 64 and leave 36. Last
        /// mirrors FFinished, so the stream sees end of input only once the unit is marked
        /// finished.
        /// </summary>
        protected internal void StreamRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, ref int Written, ref bool Last)
        {
            Written = (int)SBUtils.__Global.Min((System.Int64)MaxSize, (System.Int64)(FInputSpoolLen));
            SBUtils.__Global.SBMove(FInputSpool, 0, Buffer, 0, Written);
            SBUtils.__Global.SBMove(FInputSpool, Written, FInputSpool, 0, FInputSpoolLen - Written);
            FInputSpoolLen -= Written;

            Last = FFinished;
        }

        protected internal void StreamFinish(object Sender)
        {
            TElPGPProcessingUnit Self = this;
            SBPGPEntities.TElPGPEntity entity;
            int i;

            // The finished stream's byte count is recorded first, before the state decides what
            // that stream meant.
            FProcessedLength += FStream.ProcessedLength;

            switch (FState)
            {
                // Before the data, only one-pass signatures and complete signatures may appear.
                // The entity is cloned because the stream holding it is freed below. One-pass
                // entries are kept for matching later, while a complete signature is reported at
                // once and its clone freed.
                case TSBPGPProcessingUnitState.usPreSignaturePackets:
                    {
                        if (!(Sender is SBPGPStreams.TElPGPEntityStream))
                        {
                            throw new SBPGPExceptions.EElPGPInternalException(string.Format("Internal exception {0}", 2));
                        }

                        try
                        {
                            entity = SBPGPEntities.__Global.CloneEntity((Sender as SBPGPStreams.TElPGPEntityStream).Entity);
                        }
                        catch (System.Exception E)
                        {
                            // DefaultExceptionHandler decides whether the original cloning error
                            // is rethrown; otherwise it becomes a numbered internal exception.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                            {
                                throw;
                            }
                            
                            throw new SBPGPExceptions.EElPGPInternalException(string.Format("Internal exception {0}", 3));
                        }

                        if (entity is SBPGPEntities.TElPGPOnePassSignatureEntity)
                        {
                            FOnePassPackets.Add(entity);
                            if (FOnHashAlgorithm != null)
                            {
                                FOnHashAlgorithm(this, (entity as SBPGPEntities.TElPGPOnePassSignatureEntity).HashAlgorithm, (entity as SBPGPEntities.TElPGPOnePassSignatureEntity).SignatureClass);
                            }
                        }
                        else if (entity is SBPGPEntities.TElPGPSignatureEntity)
                        {
                            if (FOnHashAlgorithm != null)
                            {
                                FOnHashAlgorithm(this, (entity as SBPGPEntities.TElPGPSignatureEntity).HashAlgorithm, (entity as SBPGPEntities.TElPGPSignatureEntity).SignatureClass);
                            }
                            if (FOnSignature != null)
                            {
                                FOnSignature(this, entity as SBPGPEntities.TElPGPSignatureEntity);
                            }
                            FreeAndNilObject(ref entity);
                        }
                        else
                        {
                            FreeAndNilObject(ref entity);
                            throw new SBPGPExceptions.EElPGPStreamException("Unexpected packet");
                        }
                        FreeAndNilObject(ref FStream);
                        break;
                    }

                // After the data, every entity must be a signature. Once as many signatures as
                // one-pass entries have arrived, all are reported in arrival order, both lists are
                // freed, and the unit finishes.
                case TSBPGPProcessingUnitState.usPostSignaturePackets:
                    {
                        if (!(Sender is SBPGPStreams.TElPGPEntityStream))
                        {
                            throw new SBPGPExceptions.EElPGPInternalException(string.Format("Internal exception {0}", 4));
                        }

                        try
                        {
                            entity = SBPGPEntities.__Global.CloneEntity((Sender as SBPGPStreams.TElPGPEntityStream).Entity);
                        }
                        catch (System.Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                            {
                                throw;
                            }

                            throw new SBPGPExceptions.EElPGPInternalException(string.Format("Internal exception {0}", 5));
                        }

                        if (entity is SBPGPEntities.TElPGPSignatureEntity)
                        {
                            FSigPackets.Add(entity);
                        }
                        else
                        {
                            FreeAndNilObject(ref entity);
                            throw new SBPGPExceptions.EElPGPStreamException("Unexpected packet");
                        }
                        if (FOnePassPackets.Count == FSigPackets.Count)
                        {
                            if (FOnSignature != null)
                            {
                                for (i = 0; i <= (FSigPackets.Count - 1); i++)
                                {
                                    FOnSignature(this, FSigPackets[i] as SBPGPEntities.TElPGPSignatureEntity);
                                }
                            }
                            Self.ClearSignaturePackets();
                            FinishProcessing();
                        }
                        FreeAndNilObject(ref FStream);
                        break;
                    }

                case TSBPGPProcessingUnitState.usData:
                    {
                        // When the data ends with no one-pass entries, no trailing signatures are
                        // expected, so the unit finishes now and keeps its stream. Otherwise the
                        // stream is freed and the following packets are read as post-signature
                        // packets.
                        if (FOnePassPackets.Count == 0)
                        {
                            FFinished = true;
                            if (FOnFinish != null)
                            {
                                FOnFinish(this);
                            }
                        }
                        else
                        {
                            FreeAndNilObject(ref FStream);
                            FState = TSBPGPProcessingUnitState.usPostSignaturePackets;
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Frees every entity in both lists before clearing them, because the lists own their
        /// entries. On empty lists it does nothing.
        /// </summary>
        protected internal void ClearSignaturePackets()
        {
            int i;

            for (i = 0; i <= (FOnePassPackets.Count - 1); i++)
            {
                (FOnePassPackets[i] as SBPGPEntities.TElPGPEntity).Free();
            }
            FOnePassPackets.Clear();

            for (i = 0; i <= (FSigPackets.Count - 1); i++)
            {
                (FSigPackets[i] as SBPGPEntities.TElPGPEntity).Free();
            }
            FSigPackets.Clear();
        }

        /// <summary>
        /// Starts in the pre-signature state with empty lists and spools. FInputEncoding 100 makes
        /// the first CreateProcessingStream detect the encoding.
        /// </summary>
        public TElPGPProcessingUnit() : base()
        {
            FStream = null;

            FFinished = false;
            FAtomic = false;

            FState = TSBPGPProcessingUnitState.usPreSignaturePackets;

            FOnePassPackets = new SBLists.TSBDisposableObjectList();
            FSigPackets = new SBLists.TSBDisposableObjectList();

            FInputSpoolLen = 0;
            FOutputSpoolLen = 0;

            FSkippedLength = 0;
            FProcessedLength = 0;

            FInputEncoding = 100;

            FMemoryConsumptionStrategy = TSBPGPMemoryConsumptionStrategy.mcsGreedy;
        }

        public override void Destroy()
        {
            TElPGPProcessingUnit Self = this;

            if (FStream != null)
            {
                FreeAndNilObject(ref FStream);
            }

            // Entities are freed while their lists still exist; only then are the lists themselves
            // freed.
            Self.ClearSignaturePackets();

            FreeAndNilObject(ref FOnePassPackets);
            FreeAndNilObject(ref FSigPackets);

            SBUtils.__Global.ReleaseArray(ref FInputSpool);
            SBUtils.__Global.ReleaseArray(ref FOutputSpool);

            FPrev = null;

            base.Destroy();
        }

        /// <summary>
        /// Copies up to Size bytes from the front of the output spool and shifts the rest down.
        /// Returns the count, which is 0 when nothing is pending; Buffer must hold at least Size
        /// bytes.
        /// </summary>
        public int Read(ref byte[] Buffer, int Size)
        {
            int toCopy = (int)SBUtils.__Global.Min((System.Int64)(Size), (System.Int64)(FOutputSpoolLen));
            SBUtils.__Global.SBMove(FOutputSpool, 0, Buffer, 0, toCopy);
            SBUtils.__Global.SBMove(FOutputSpool, toCopy, FOutputSpool, 0, FOutputSpoolLen - toCopy);
            FOutputSpoolLen -= toCopy;
            return toCopy;
        }

        /// <summary>
        /// Completes processing from what is already buffered. It first recovers trailing
        /// signatures still in the spool, reports and frees all collected signatures, then pumps
        /// the current stream until it stops producing output.
        /// </summary>
        public void NFinalize()
        {
            TElPGPProcessingUnit Self = this;

            SBPGPEntities.TElPGPSignatureEntity sigPkt, clone;
            System.IO.MemoryStream unparsed;

            int i;
            int prevSpoolSize;

            // In the post-signature state, leftover spool bytes are parsed directly as signature
            // packets, one per missing signature, until the signature count equals the one-pass
            // count. One entity is reused for loading, and each result is cloned into FSigPackets.
            if ((FInputSpoolLen > 0) && (FState == TSBPGPProcessingUnitState.usPostSignaturePackets))
            {
                unparsed = new System.IO.MemoryStream();
                unparsed.Write(FInputSpool, 0, FInputSpoolLen);
                unparsed.Position = 0;
                sigPkt = new SBPGPEntities.TElPGPSignatureEntity();
                try
                {
                    try
                    {
                        while (FSigPackets.Count < FOnePassPackets.Count)
                        {
                            sigPkt.LoadFromStream(unparsed);
                            clone = SBPGPEntities.__Global.CloneEntity(sigPkt) as SBPGPEntities.TElPGPSignatureEntity;
                            FSigPackets.Add(clone);
                        }
                    }
                    finally
                    {
                        FreeAndNilObject(ref sigPkt);
                        FreeAndNilObject(ref unparsed);
                    }
                }
                catch (System.Exception E)
                {
                    // Parse errors go through DefaultExceptionHandler; unless it asks for a
                    // rethrow, they surface as an invalid-signature error.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    {
                        throw;
                    }

                    throw new SBPGPExceptions.EElPGPVerifyingStreamException("Invalid signature");
                }
            }
            // Every collected signature is reported, whether or not the counts matched, and then
            // both lists are freed.
            if (FOnSignature != null)
            {
                for (i = 0; i <= (FSigPackets.Count - 1); i++)
                {
                    FOnSignature(this, FSigPackets[i] as SBPGPEntities.TElPGPSignatureEntity);
                }
            }
            Self.ClearSignaturePackets();

            // Pumps the stream until a DataAvailable call adds no output, which counts as the end.
            // The unit then finishes, and an unenveloping stream that has not completed its data
            // raises an error. The loop also stops when the output spool is empty or StreamFinish
            // has freed the stream.
            if (!FFinished && (FStream != null))
            {
                while (true)
                {
                    prevSpoolSize = FOutputSpoolLen;

                    // StreamFinish may free FStream during DataAvailable, hence the check on every
                    // pass.
                    if (FStream != null)
                    {
                        FStream.DataAvailable();
                    }

                    if (prevSpoolSize == FOutputSpoolLen)
                    {
                        FFinished = true;
                        if (FOnFinish != null)
                        {
                            FOnFinish(this);
                        }
                        if ((FStream is SBPGPStreams.TElPGPUnenvelopingStream) && !((Self.Stream as SBPGPStreams.TElPGPUnenvelopingStream)).DataCompleted())
                        {
                            throw new SBPGPExceptions.EElPGPReaderException("Unexpected end of data");
                        }
                        break;
                    }

                    if ((FOutputSpoolLen == 0) || (FStream == null))
                    {
                        break;
                    }
                }
            }
        }

        public bool Atomic
        {
            get
            {
                return FAtomic;
            }
        }

        public bool Finished
        {
            get
            {
                return FFinished;
            }
        }

        public SBPGPStreams.TElPGPStream Stream
        {
            get
            {
                return FStream;
            }
        }

        public TElPGPProcessingUnit Prev

        {
            get
            {
                return FPrev;
            }
        }

        public long SkippedLength
        {
            get
            {
                return FSkippedLength;
            }
        }

        public long ProcessedLength
        {
            get
            {
                return FProcessedLength;
            }
        }

        public int InputEncoding
        {
            get
            {
                return FInputEncoding;
            }
            set
            {
                FInputEncoding = value;
            }
        }

        public bool IgnoreDataPacketLengths
        {
            get
            {
                return FIgnoreDataPacketLengths;
            }
            set
            {
                FIgnoreDataPacketLengths = value;
            }
        }

        public event TSBPGPNewStreamEvent OnNewStream
        {
            add
            {
                FOnNewStream += value;
            }
            remove
            {
                FOnNewStream -= value;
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

        public event TSBPGPSignatureEntityEvent OnSignature
        {
            add
            {
                FOnSignature += value;
            }
            remove
            {
                FOnSignature -= value;
            }
        }

        public event TSBPGPHashAlgorithmEvent OnHashAlgorithm
        {
            add
            {
                FOnHashAlgorithm += value;
            }
            remove
            {
                FOnHashAlgorithm -= value;
            }
        }
        /// <summary>
        /// Marks the unit finished, so StreamRead starts reporting Last, and raises OnFinish.
        /// </summary>
        public void FinishProcessing()
        {
            FFinished = true;
            if (FOnFinish != null)
            {
                FOnFinish(this);
            }
        }
    }
}
