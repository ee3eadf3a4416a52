using System;
using System.IO;
using SBDataStorageUtils;
using SBASN1Tree;
using SBDataStorage;
using SBUtils;
using SBX509;
using SBCustomCertStorage;
using SBLDAPUtils;
using SBHashFunction;
using SBSymmetricCrypto;
using SBRSA;
using SBRDN;
using SBPKCS7;
using SBPKCS7Utils;
using SBCryptoProv;
using SBEncStream;
using SBCRC;
using SBAuthDataStream;
using SBMessageTypes;
using SBMessages;
using SBDSE;
using SBLists;
using SBError;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBRandom;

namespace SBDataStorage {
    public partial class TElDefaultDataStorageSecurityHandler : TElCustomDataStorageSecurityHandler {
        /// <summary>
        /// Owned list of key protection handlers, each of which may be able to recover the wrapped
        /// key blob. It is filled by ProcessKeyInfo on load or by PrepareKeyEncryption on write,
        /// and its items are freed one by one in ClearKeyProtectionHandlers and Reset before the
        /// list is cleared.
        /// </summary>
        protected internal ArrayList FKeyProtectionHandlers;
        /// <summary>
        /// Plaintext length of the object in bytes. WriteObject sets it from the source stream and
        /// ProcessDataInfo from stored info; ReadBlock clamps read sizes with it, the
        /// appended-digest math places the digests after it, and PrepareReadStream uses it to allow
        /// an unaligned last block.
        /// </summary>
        protected internal long FDataSize;
        protected internal TElRelativeDistinguishedName FDataProps;
        protected internal TElCustomCertStorage FEncryptionCertificates;
        protected internal TElCustomCertStorage FSigningCertificates;
        /// <summary>
        /// DER OCTET STRING wrapping the IV, saved as the parameters of the data cipher
        /// AlgorithmIdentifier. PrepareKeyEncryption writes it and PrepareDecryption unwraps the IV
        /// from it, so the IV travels in the clear next to the wrapped key.
        /// </summary>
        protected internal byte[] FDataEncryptionAlgorithmParams;
        protected internal int FDataEncryptionAlgorithmInt;
        /// <summary>
        /// The constructor and Reset put 32767 here, and PrepareKeyEncryption rejects that value
        /// with "Key encryption algorithm is not set". During decryption PrepareDecryption
        /// overwrites it with the algorithm of each handler it tries.
        /// </summary>
        protected internal int FKeyEncryptionAlgorithm;
        /// <summary>
        /// Caller-supplied symmetric keys. Each one gets its own encrypted-data key protection
        /// handler on write, and before decryption all of them are copied into every such handler
        /// loaded from the security info.
        /// </summary>
        protected internal TElByteArrayList FGenericEncryptionKeys;
        protected internal TSBDSDataAuthInfoType FAuthInfoType;
        protected internal byte[] FAuthDigestAlgOID;
        protected internal byte[] FAuthDigestAlgParams;
        protected internal int FAuthDigestAlgInt;
        /// <summary>
        /// Whole-object digest for basic authentication. PrepareWriteStream empties it, the
        /// encrypting stream's hash callback or WriteObject fills it after the data has streamed,
        /// and ProcessAuthInfo or InternalLoadTrailer set it on load.
        /// </summary>
        protected internal byte[] FAuthDigestValue;
        /// <summary>
        /// Plaintext bytes covered by one per-block digest in extended mode; FAuthHashSize is the
        /// number of bytes stored for each digest. The constructor sets 1024 and 16, Reset sets
        /// both to 0.
        /// </summary>
        protected internal long FAuthBlockSize;
        protected internal int FAuthHashSize;
        protected internal TSBDSDigestLocation FAuthDigestLocation;
        /// <summary>
        /// TElDSDataBlockHash entries for the local digest location, with offsets 0,
        /// FAuthBlockSize, 2×FAuthBlockSize and so on, one per data block in order.
        /// </summary>
        protected internal ArrayList FAuthDigests;
        protected internal int FAuthKeyLen;
        /// <summary>
        /// Cached key, IV and MAC key. GenerateKeyAndIV uses them whenever any of the three is
        /// non-empty, SetDataEncryptionKey fills them, and FCacheEncryptionKey decides whether they
        /// survive one use and whether freshly generated keys are stored here.
        /// </summary>
        protected internal byte[] FCachedEncryptionKey;
        protected internal byte[] FCachedIV;
        protected internal byte[] FCachedMACKey;
        protected internal bool FCacheEncryptionKey;
        /// <summary>
        /// Format version of the security info, 1 or 2. PrepareWriteStream forces 2 when an
        /// encoding handler or user data is in play, because SaveDataInfo writes the encoding and
        /// user data fields only for version 2 and above.
        /// </summary>
        protected internal int FVersion;
        protected internal TElCustomDataStorageEncodingHandler FEncodingHandler;
        /// <summary>
        /// True only when FEncodingHandler was created here by ProcessDataInfo and is owned by this
        /// object; ReleaseEncodingHandler frees the handler only in that case.
        /// </summary>
        protected internal bool FReleaseEncodingHandler;
        /// <summary>
        /// Protected user data is held in both forms: the encrypted bytes are what SaveDataInfo
        /// writes and ProcessDataInfo reads, the decrypted bytes are what ProtectedUserData
        /// returns. FUnprotectedUserData is stored as given, without encryption.
        /// </summary>
        protected internal byte[] FEncryptedProtectedUserData;
        protected internal byte[] FDecryptedProtectedUserData;
        protected internal byte[] FUnprotectedUserData;
        /// <summary>
        /// Exact bytes last produced by InternalSave or handed to InternalLoad.
        /// CalculateMetadataHash digests them, so the trailer's metadata digest always refers to
        /// the most recent save or load.
        /// </summary>
        protected internal byte[] FSerializedMetadata;
        protected internal int FSignatureHashAlgorithm;
        protected internal int FExtraTrailerSpace;
        /// <summary>
        /// Raised for every verification attempt in VerifyAndExtractContent; FOnSigningPrepared is
        /// raised in SignContent just before signing, with the configured signer.
        /// </summary>
        protected internal TSBDataStorageSecHandlerSignatureFoundEvent FOnSignatureFound;
        protected internal TSBDataStorageSecHandlerSigningPreparedEvent FOnSigningPrepared;
        /// <summary>
        /// Results of the last InternalLoadTrailer: whether a signed trailer was seen and the
        /// verifier's result code, with -1 meaning no verification ran.
        /// </summary>
        protected internal bool FSignatureFound;
        protected internal TElMessageVerifier FSignatureVerifier;
        protected internal int FSignatureVerificationResult;
        /// <summary>
        /// Set by InternalLoadTrailer only when the trailer carried an accepted data digest, or a
        /// metadata digest record, respectively.
        /// </summary>
        protected internal bool FObjectIntegrityRecordAvailable;
        protected internal bool FMetadataIntegrityRecordAvailable;
        /// <summary>
        /// Decrypting stream of the ReadObject or ReadBlock call in progress. GetProcessingStream
        /// hands it out instead of building a new one, and ReleaseProcessingStream leaves it for
        /// the owning read to free.
        /// </summary>
        protected internal Stream FCurrDecStream;
        /// <summary>
        /// Frees the encoding handler only when this object owns it; a handler assigned from
        /// outside is merely dropped. In both cases the field ends as null and the ownership flag
        /// as false.
        /// </summary>
        protected internal void ReleaseEncodingHandler() {
            if (FEncodingHandler != null && FReleaseEncodingHandler) {
                object o = FEncodingHandler;
                SBUtils.__Global.FreeAndNil(ref o);
                FEncodingHandler = (TElCustomDataStorageEncodingHandler) o;
            }
            else {
                FEncodingHandler = null;
            }
            FReleaseEncodingHandler = false;
        }
        
        /// <summary>
        /// Factory hook for the base class: returns a fresh handler with constructor defaults, not
        /// a copy of this one's settings.
        /// </summary>
        protected internal override TElCustomDataStorageSecurityHandler CreateInstance() {
            TElCustomDataStorageSecurityHandler Result = new TElDefaultDataStorageSecurityHandler();
            return Result;
        }

        protected internal override void WriteBlock(TElCustomDataStorage Storage, Stream Stream, long Count, long Offset, ref long Written, TElCustomDataStorageObject Obj, object Data) {
            
        }

        /// <summary>
        /// Writes a whole object: sizes the data, prepares keys and streams, saves the security
        /// info with the data, then re-saves it when values known only after streaming (digests)
        /// must be recorded.
        /// </summary>
        protected internal override void WriteObject(TElCustomDataStorage Storage, Stream Stream, long Count, TElCustomDataStorageObject Obj, object Data) {
            Stream WriteStream;
            byte[] Raw = null;
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            // Count 0 means everything from the current position to the end; otherwise the smaller
            // of Count and what remains. Example: Length 10000, Position 2000 gives 8000 for Count
            // 0, 5000 for Count 5000 and 8000 for Count 9000.
            if (Count == 0) {
                FDataSize = Stream.Length - Stream.Position;
            }
            else {
                FDataSize = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
            }
            // The order matters: PrepareSigning may drop extended authentication before
            // PrepareWriteStream picks its layers, and PrepareEncryption produces the key, IV and
            // MAC key that EncryptProtectedUserData and the stream both need.
            PrepareSigning();
            PrepareEncryption(ref Key, ref IV, ref MACKey);
            EncryptProtectedUserData(Key, IV);
            WriteStream = PrepareWriteStream(Key, IV, MACKey, Stream, 0, Count);
            try {
                // PrepareKeyEncryption runs before Save because it rebuilds the key protection
                // handlers and sets FDataEncryptionAlgorithmParams, and Save serializes both.
                PrepareKeyEncryption(Key, IV, MACKey);
                // This first serialization goes out with the object. In basic mode
                // FAuthDigestValue is still empty here, since PrepareWriteStream cleared it and
                // the digest exists only after the stream has been consumed.
                Raw = Save();
                Storage.DSSafeRawWriteObject(WriteStream, 0, Raw, Obj, this, Data, new TSBDataStorageProgressFunc(Storage.DSDefaultProgressFunc));
                // Only outside embedded-metadata mode is the security info stored a second time
                // through DSSetSecMetadata with the values produced while streaming.
                if (!Storage.EmbeddedMetadataMode) {
                    if (FAuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                        // In basic mode the digest is read from the finished encrypting stream and
                        // the info is serialized again so that the stored record carries it.
                        if (WriteStream is TElChunkedEncryptingStream)
                            FAuthDigestValue = (WriteStream as TElChunkedEncryptingStream).HashResult;
                        Raw = Save();
                        Storage.DSSetSecMetadata(Raw, Obj, Data);
                    }
                    else if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && 
                        FAuthDigestLocation == TSBDSDigestLocation.dlLocal && 
                        WriteStream is TElChunkedEncryptingStream && 
                        (WriteStream as TElChunkedEncryptingStream).SourceStream is TElAuthenticatedDataWriteStream) {
                        // In local extended mode the per-block digests cached by the
                        // authentication stream become FAuthDigests entries. Example: block size
                        // 1024 and three cached digests give offsets 0, 1024 and 2048.
                        TElAuthenticatedDataWriteStream authStream = (WriteStream as TElChunkedEncryptingStream).SourceStream as TElAuthenticatedDataWriteStream;
                        long curOffs = 0;
                        for (int i = 0; i <= authStream.CachedDigests.Count - 1; i ++) {
                            FAuthDigests.Add(new TElDSDataBlockHash(curOffs, authStream.CachedDigests[i]));
                            curOffs += FAuthBlockSize;
                        }
                        Raw = Save();
                        Storage.DSSetSecMetadata(Raw, Obj, Data);
                    }
                }
            }
            finally {
                // The stream chain is freed and all key arrays released even when writing throws.
                object o = WriteStream;
                SBUtils.__Global.FreeAndNil(ref o);
                WriteStream = (Stream) o;
                SBUtils.__Global.ReleaseArray(ref Raw);
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref IV);
                SBUtils.__Global.ReleaseArray(ref MACKey);
            }
        }

        /// <summary>
        /// Reads Size plaintext bytes starting at Offset into Dest, mapping positions to the raw
        /// layout when digests are embedded and checking per-block digests for each extended
        /// location.
        /// </summary>
        protected internal override void ReadBlock(TElCustomDataStorage Storage, long Offset, long Size, Stream Dest, ref long Read, TElCustomDataStorageObject Obj, object Data) {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            byte[] chkDigest = null;
            Stream ReadStream;
            // An encoding handler that cannot decode from the middle of an object makes block
            // reads impossible, so they are refused up front.
            if (FEncodingHandler != null && !FEncodingHandler.IsFeatureSupported(TSBEncodingHandlerFeature.ehfRandomAccessDecoding)) {
                throw new EElDataStorageSecurityHandlerError("Random access to encoded objects is not supported");
            }
            // Clamps the request to the end of the data. Example: FDataSize 5000, Offset 4096,
            // Size 2048 gives Size 904.
            if (Size > FDataSize - Offset) {
                Size = FDataSize - Offset;
            }
            // The stream is built with plaintext Offset and Size; PrepareReadStream performs its
            // own embedded-mode scaling for the decrypting stream's range.
            PrepareDecryption(ref Key, ref IV, ref MACKey);
            ReadStream = PrepareReadStream(Key, IV, MACKey, Dest, Offset, Size);
            try {
                FCurrDecStream = ReadStream;
                if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded) {
                    // With embedded digests each block is stored followed by its digest, so
                    // plaintext positions are scaled to raw ones. Example: block 1024, hash 16,
                    // Offset 2048, Size 3000 gives 3 blocks, raw Size 3×1040 = 3120 and raw Offset
                    // 2×1040 = 2080.
                    Size = ((Size - 1) / FAuthBlockSize + 1) * (FAuthBlockSize + FAuthHashSize);
                    Offset = Offset / FAuthBlockSize * (FAuthBlockSize + FAuthHashSize);
                }
                Storage.DSSafeRawReadBlock(Offset, Size, ReadStream, ref Read, Obj, this, Data, new TSBDataStorageProgressFunc(Storage.DSDefaultProgressFunc));
                if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded && Read != 0) {
                    // Fewer raw bytes than requested means the read ended in a partial last block,
                    // so the decrypting layer and then the authentication layer are flushed to
                    // process it.
                    if (Read < Size && ReadStream is TElChunkedDecryptingStream) {
                        (ReadStream as TElChunkedDecryptingStream).FinalizeOutput();
                        if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                            TElAuthenticatedDataReadStream authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                            authStream.FinalizeOutput();
                        }
                    }
                    // Converts raw bytes read back into plaintext bytes by removing one digest per
                    // block, a partial block counting as one. Example: Read 3120 with block 1024
                    // and hash 16 gives nr 3 and Read 3120 − 48 = 3072.
                    long nr = (Read - 1) / (FAuthBlockSize + FAuthHashSize) + 1;
                    Read = Read - nr * FAuthHashSize;
                }
                else if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FAuthDigestLocation == TSBDSDigestLocation.dlAppended && Read != 0) {
                    // Both layers are flushed before the stored digests are fetched, so the
                    // authentication stream's CachedDigests list is complete for the comparison
                    // below.
                    if (ReadStream is TElChunkedDecryptingStream) {
                        (ReadStream as TElChunkedDecryptingStream).FinalizeOutput();
                        if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                            TElAuthenticatedDataReadStream authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                            authStream.FinalizeOutput();
                        }
                    }
                    // With appended digests the encrypted digests follow the FDataSize data bytes,
                    // FAuthHashSize per block. Example: FDataSize 10000, Offset 2048, Size 3000,
                    // block 1024, hash 16 give secinfoOffs 10032 and secinfoSize 48.
                    long secinfoOffs = FDataSize + Offset / FAuthBlockSize * FAuthHashSize;
                    long secinfoSize = ((Size - 1) / FAuthBlockSize + 1) * FAuthHashSize;
                    long r2 = 0;
                    MemoryStream hashes = new MemoryStream();
                    try {
                        // Using the same key and IV at offset secinfoOffs continues the CTR
                        // keystream at that position, so the appended digests decrypt
                        // independently of the data just read.
                        Stream secStream = new TElChunkedDecryptingStream(hashes, FDataEncryptionAlgorithmInt, TSBSymmetricCryptoMode.cmCTR, Key, IV, secinfoOffs, secinfoSize, null, false);
                        try {
                            Storage.DSSafeRawReadBlock(secinfoOffs, secinfoSize, secStream, ref r2, Obj, this, Data, null);
                        }
                        finally {
                            object o = secStream;
                            SBUtils.__Global.FreeAndNil(ref o);
                            secStream = (Stream)o;
                        }
                        if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                            TElAuthenticatedDataReadStream authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                            // The decrypted stored digests must cover exactly the blocks whose
                            // digests the authentication stream computed; each is then read and
                            // compared in order, and any short read or mismatch fails the same
                            // way.
                            if (hashes.Length != authStream.CachedDigests.Count * FAuthHashSize) {
                                throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                            }
                            hashes.Position = 0;
                            SBUtils.__Global.SetLength(ref chkDigest, FAuthHashSize);
                            for (int i = 0; i <= authStream.CachedDigests.Count - 1; i ++) {
                                if (hashes.Read(chkDigest, 0, chkDigest != null ? chkDigest.Length : 0) != FAuthHashSize) {
                                    throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                                }
                                if (!(SBUtils.__Global.CompareContent(chkDigest, authStream.CachedDigests[i]))) {
                                    throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                                }
                            }
                        }
                    }
                    finally {
                        object o = hashes;
                        SBUtils.__Global.FreeAndNil(ref o);
                        hashes = (MemoryStream) o;
                    }
                }
                else if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FAuthDigestLocation == TSBDSDigestLocation.dlLocal && Read != 0) {
                    if (ReadStream is TElChunkedDecryptingStream) {
                        (ReadStream as TElChunkedDecryptingStream).FinalizeOutput();
                        if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                            TElAuthenticatedDataReadStream authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                            authStream.FinalizeOutput();
                        }
                    }
                    // In local mode the digests stored in the security info are compared with the
                    // computed ones. firstBlkIndx is the first block index and lastBlkIndx holds
                    // the block count. Example: Offset 2048, Size 3000, block 1024 give 2 and 3,
                    // so FAuthDigests[2] to [4] are compared.
                    if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                        TElAuthenticatedDataReadStream authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                        long firstBlkIndx = Offset / FAuthBlockSize;
                        long lastBlkIndx = (Size - 1) / FAuthBlockSize + 1;
                        if (lastBlkIndx != authStream.CachedDigests.Count || firstBlkIndx + lastBlkIndx > FAuthDigests.Count) {
                            throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                        }
                        for (int i = 0; i <= lastBlkIndx - 1; i ++) {
                            if (!(SBUtils.__Global.CompareContent((FAuthDigests[(int) (firstBlkIndx + i)] as TElDSDataBlockHash).Hash, authStream.CachedDigests[i]))) {
                                throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                            }
                        }
                    }
                }
            }
            finally {
                // Clears the shared stream reference first so no later GetProcessingStream call
                // can return the freed stream.
                FCurrDecStream = null;
                object o = ReadStream;
                SBUtils.__Global.FreeAndNil(ref o);
                ReadStream = (Stream) o;
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref IV);
                SBUtils.__Global.ReleaseArray(ref MACKey);
            }
        }

        /// <summary>
        /// Reads the whole object into Dest, then checks the whole-object digest (basic) or every
        /// local per-block digest (extended, local).
        /// </summary>
        protected internal override void ReadObject(TElCustomDataStorage Storage, Stream Dest, TElCustomDataStorageObject Obj, object Data) {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            Stream ReadStream;
            TElAuthenticatedDataReadStream authStream;
            int i;
            byte[] chkDigest = SBUtils.__Global.EmptyArray();
            PrepareDecryption(ref Key, ref IV, ref MACKey);
            ReadStream = PrepareReadStream(Key, IV, MACKey, Dest, 0, 0);
            try {
                // FCurrDecStream is set only during the raw read, so a GetProcessingStream call
                // made from inside the storage reuses this stream; the inner finally clears it
                // even when reading throws.
                FCurrDecStream = ReadStream;
                try {
                    Storage.DSSafeRawReadObject(ReadStream, Obj, this, Data, new TSBDataStorageProgressFunc(Storage.DSDefaultProgressFunc));
                }
                finally {
                    FCurrDecStream = null;
                }
                // PrepareReadStream always returns a decrypting stream; flushing it first and the
                // authentication layer second completes all output before any digest is compared.
                if (ReadStream is TElChunkedDecryptingStream) {
                    (ReadStream as TElChunkedDecryptingStream).FinalizeOutput();
                    if ((ReadStream as TElChunkedDecryptingStream).DestStream is TElAuthenticatedDataReadStream) {
                        authStream = (ReadStream as TElChunkedDecryptingStream).DestStream as TElAuthenticatedDataReadStream;
                        authStream.FinalizeOutput();
                        // For the whole object the computed and stored digest counts must match
                        // exactly and every digest is compared by index. For embedded and appended
                        // locations no comparison is made here; only FinalizeOutput runs on the
                        // authentication stream.
                        if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FAuthDigestLocation == TSBDSDigestLocation.dlLocal) {
                            if (authStream.CachedDigests.Count != FAuthDigests.Count) {
                                throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                            }
                            for (i = 0; i <= authStream.CachedDigests.Count - 1; i ++) {
                                if (!(SBUtils.__Global.CompareContent(authStream.CachedDigests[i], (FAuthDigests[i] as TElDSDataBlockHash).Hash))) {
                                    throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                                }
                            }
                        }
                    }
                    else if (FAuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                        chkDigest = (ReadStream as TElChunkedDecryptingStream).HashResult;
                        if (!(SBUtils.__Global.CompareContent(chkDigest, FAuthDigestValue))) {
                            throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                        }
                    }
                }
            }
            finally {
                object o = ReadStream;
                SBUtils.__Global.FreeAndNil(ref o);
                ReadStream = (Stream) o;
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref IV);
                SBUtils.__Global.ReleaseArray(ref MACKey);
            }
        }

        /// <summary>
        /// Prepares a fresh security info record as WriteObject does, without building a data
        /// stream, and passes it with the source object to DSRawCopyObject. Key, IV and MAC key
        /// come from GenerateKeyAndIV, so cached key material set through SetDataEncryptionKey is
        /// used when present.
        /// </summary>
        protected internal override TElCustomDataStorageObject CopyObject(TElCustomDataStorage Storage, TElCustomDataStorageObject Obj, object Data) {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            PrepareSigning();
            PrepareEncryption(ref Key, ref IV, ref MACKey);
            try {
                PrepareKeyEncryption(Key, IV, MACKey);
                byte[] Raw = Save();
                try {
                    return Storage.DSRawCopyObject(Obj, Data, Raw, false, new TSBDataStorageProgressFunc(Storage.DSDefaultProgressFunc));
                }
                finally {
                    SBUtils.__Global.ReleaseArray(ref Raw);
                }
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref IV);
                SBUtils.__Global.ReleaseArray(ref MACKey);
            }
        }

        /// <summary>
        /// Returns the decrypting stream of a read in progress; otherwise builds a new whole-object
        /// decrypting stream over Dest, which the caller hands back through
        /// ReleaseProcessingStream.
        /// </summary>
        protected internal override Stream GetProcessingStream(TElCustomDataStorage Storage, Stream Dest, TElCustomDataStorageObject Obj, object Data) {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            Stream Result;
            if (FCurrDecStream != null)
                Result = FCurrDecStream;
            else {
                PrepareDecryption(ref Key, ref IV, ref MACKey);
                Result = PrepareReadStream(Key, IV, MACKey, Dest, 0, 0);
            }
            return Result;
        }

        /// <summary>
        /// Streams owned by a running ReadObject or ReadBlock are left untouched. Any other
        /// decrypting stream is flushed, checked against the basic digest, and freed even when that
        /// check throws.
        /// </summary>
        protected internal override void ReleaseProcessingStream(Stream Stream) {
            if (FCurrDecStream != Stream) {
                if (Stream is TElChunkedDecryptingStream) {
                    try {
                        (Stream as TElChunkedDecryptingStream).FinalizeOutput();
                        if (FAuthInfoType == TSBDSDataAuthInfoType.aitBasic)
                            if (!(SBUtils.__Global.CompareContent((Stream as TElChunkedDecryptingStream).HashResult, FAuthDigestValue)))
                                throw new EElDataStorageSecurityHandlerError("Data authentication failed");
                    }
                    finally {
                        object o = Stream;
                        SBUtils.__Global.FreeAndNil(ref o);
                        Stream = (Stream) o;
                    }
                }
            }
        }

        /// <summary>
        /// Parses SEQUENCE { INTEGER version, SEQUENCE data info, AlgorithmIdentifier data cipher,
        /// SEQUENCE of key info records, SEQUENCE auth info }. Fields past the fifth are ignored;
        /// any other deviation throws "Bad security info".
        /// </summary>
        protected internal override void InternalLoad(byte[] Data) {
            TElASN1ConstrainedTag Secinfo;
            TElASN1ConstrainedTag SrcInfoTag;
            TElASN1ConstrainedTag KeyInfoTag;
            int i;
            byte[] OID = null;
            byte[] Params = null;
            Secinfo = new TElASN1ConstrainedTag();
            try {
                if (Secinfo.LoadFromBuffer(Data, 0, Data != null ? Data.Length : 0)) {
                    // Tag 48 is a constructed DER SEQUENCE and tag 2 an INTEGER; the buffer must
                    // hold exactly one top-level SEQUENCE.
                    if (Secinfo.Count != 1 || !Secinfo.GetField(0).CheckType(48, true)) {
                        throw new EElDataStorageError("Bad security info");
                    }
                    else {
                        SrcInfoTag = ((TElASN1ConstrainedTag)Secinfo.GetField(0));
                        if (SrcInfoTag.Count < 5) {
                            throw new EElDataStorageError("Bad security info");
                        }
                        if (!SrcInfoTag.GetField(0).CheckType(2, false)) {
                            throw new EElDataStorageError("Bad security info");
                        }
                        else {
                            // The version is read first because ProcessDataInfo chooses its layout
                            // by FVersion; only 1 and 2 are accepted.
                            FVersion = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)SrcInfoTag.GetField(0)));
                            switch (FVersion) {
                                case 1:
                                case 2:
                                    break;
                                default:
                                    throw new EElDataStorageError("Bad security info");
                            }
                            if (!SrcInfoTag.GetField(1).CheckType(48, true)) {
                                throw new EElDataStorageError("Bad security info");
                            }
                            // ProcessDataInfo runs before this record's data cipher and key
                            // handlers are read, so its attempt to decrypt protected user data
                            // uses values already held; GetProtectedUserData tries again on
                            // demand.
                            ProcessDataInfo(((TElASN1ConstrainedTag)SrcInfoTag.GetField(1)));
                            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(SrcInfoTag.GetField(2), ref OID, ref Params, false) != 0) {
                                throw new EElDataStorageError("Bad security info");
                            }
                            // These parameters carry the IV wrapper that PrepareDecryption later
                            // unwraps.
                            FDataEncryptionAlgorithmParams = Params;
                            SBUtils.__Global.ReleaseArray(ref Params);
                            FDataEncryptionAlgorithmInt = SBConstants.__Global.GetAlgorithmByOID(OID, false);
                            SBUtils.__Global.ReleaseArray(ref OID);
                            if (!SrcInfoTag.GetField(3).CheckType(48, true)) {
                                throw new EElDataStorageError("Bad security info");
                            }
                            else {
                                KeyInfoTag = ((TElASN1ConstrainedTag)SrcInfoTag.GetField(3));
                                // Loop idiom used throughout: i becomes the field count and the
                                // do-while runs only when there is at least one field. Each key
                                // info must be a SEQUENCE, and the handlers are appended to
                                // FKeyProtectionHandlers without clearing earlier entries.
                                i = KeyInfoTag.Count - 1;
                                int i_forvar = 0;
                                if (i_forvar <= i) {
                                    i = i + 1;
                                    do {
                                        if (KeyInfoTag.GetField(i_forvar).CheckType(48, true)) {
                                            ProcessKeyInfo(((TElASN1ConstrainedTag)KeyInfoTag.GetField(i_forvar)));
                                        }
                                        else {
                                            throw new EElDataStorageError("Bad security info");
                                        }
                                        i_forvar++;
                                    } while (!(i_forvar == i));
                                }
                            }
                            if (!SrcInfoTag.GetField(4).CheckType(48, true)) {
                                throw new EElDataStorageError("Bad security info");
                            }
                            ProcessAuthInfo(((TElASN1ConstrainedTag)SrcInfoTag.GetField(4)));
                        }
                    }
                }
                else {
                    throw new EElDataStorageError("Bad security info");
                }
                // A copy of the exact input bytes is kept so InternalLoadTrailer can recompute the
                // metadata digest.
                FSerializedMetadata = SBUtils.__Global.CloneArray(Data);
            }
            finally {
                object o = Secinfo;
                SBUtils.__Global.FreeAndNil(ref o);
                Secinfo = (TElASN1ConstrainedTag) o;
            }
        }

        /// <summary>
        /// Builds the same five-field layout that InternalLoad expects, in the same order, and
        /// records the resulting bytes for the metadata digest.
        /// </summary>
        protected internal override byte[] InternalSave() {
            TElASN1ConstrainedTag Secinfo = new TElASN1ConstrainedTag();
            int Temp;
            TElASN1ConstrainedTag Tag;
            TElASN1SimpleTag simpleTag_Injected;
            int I;
            byte[] Result = default(byte[]);
            try {
                Secinfo.TagId = 48;
                simpleTag_Injected = ((TElASN1SimpleTag)Secinfo.GetField(Secinfo.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteInteger(simpleTag_Injected, FVersion);
                Tag = ((TElASN1ConstrainedTag)Secinfo.GetField(Secinfo.AddField(true)));
                SaveDataInfo(Tag);
                Tag = ((TElASN1ConstrainedTag)Secinfo.GetField(Secinfo.AddField(true)));
                // The data cipher AlgorithmIdentifier carries FDataEncryptionAlgorithmParams, the
                // IV wrapper set by PrepareKeyEncryption.
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag, SBConstants.__Global.GetOIDByAlgorithm(FDataEncryptionAlgorithmInt), FDataEncryptionAlgorithmParams, 0, true);
                Tag = ((TElASN1ConstrainedTag)Secinfo.GetField(Secinfo.AddField(true)));
                Tag.TagId = 48;
                // One key info record per handler, in list order; with no handlers the key info
                // SEQUENCE is written empty.
                int I_forvar = FKeyProtectionHandlers.Count - 1;
                I = 0;
                if (I <= I_forvar) {
                    I_forvar = I_forvar + 1;
                    do {
                        TElASN1ConstrainedTag Tag2 = ((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)));
                        SaveKeyInfo(FKeyProtectionHandlers[I] as TElDSCustomKeyProtectionHandler, Tag2);
                        I++;
                    }
                    while (I != I_forvar);
                }
                Tag = ((TElASN1ConstrainedTag)Secinfo.GetField(Secinfo.AddField(true)));
                SaveAuthInfo(Tag);
                Temp = 0;
                // Two-pass encoding: the first SaveToBuffer with Temp 0 reports the needed size,
                // the buffer is sized to it, and the second call writes. The same pattern appears
                // wherever ASN.1 trees are saved here.
                Secinfo.SaveToBuffer(ref Result, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Result, Temp);
                Secinfo.SaveToBuffer(ref Result, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Result, Temp);
                FSerializedMetadata = SBUtils.__Global.CloneArray(Result);
            }
            finally {
                object o = Secinfo;
                SBUtils.__Global.FreeAndNil(ref o);
                Secinfo = (TElASN1ConstrainedTag) o;
            }
            return Result;
        }

        /// <summary>
        /// Parses SEQUENCE { INTEGER 1, SEQUENCE { OID, content } }, where the OID selects plain
        /// properties or a signed message wrapping them. Structural mismatches return quietly with
        /// the availability flags false; a signature failure or a metadata digest mismatch throws.
        /// </summary>
        protected internal override void InternalLoadTrailer(byte[] Data) {
            TElASN1ConstrainedTag Trailer;
            TElASN1ConstrainedTag Body;
            TElASN1ConstrainedTag Properties;
            TElASN1ConstrainedTag Property;
            TElASN1ConstrainedTag SignedData;
            byte[] SigContent;
            int J;
            byte[] HashAlgOID = null;
            byte[] HashValue = null;
            byte[] SigCheckedDataLocalHash = null;
            // Placeholder only: overwritten when a metadata digest record is found, and used only
            // in that case.
            int SigCheckedDataHashAlg = 28932;
            byte[] SigCheckedDataCalculatedHash = null;

            // Results from any earlier trailer are reset so these fields reflect only this
            // trailer.
            FSignatureFound = false;
            FSignatureVerificationResult = -1;

            FObjectIntegrityRecordAvailable = false;
            FMetadataIntegrityRecordAvailable = false;
            SBUtils.__Global.SetLength(ref FAuthDigestValue, 0);
            SBUtils.__Global.SetLength(ref SigCheckedDataLocalHash, 0);
            SignedData = null;
            Trailer = new TElASN1ConstrainedTag();
            try {
                if (!Trailer.LoadFromBuffer(Data, 0, Data != null ? Data.Length : 0)) {
                    return;
                }
                if (Trailer.Count != 1 || !Trailer.GetField(0).CheckType(48, true)) {
                    return;
                }
                Body = ((TElASN1ConstrainedTag)Trailer.GetField(0));
                // The version element must be an INTEGER whose content is exactly the single byte
                // 1.
                if (Body.Count != 2 || !Body.GetField(0).CheckType(2, false) || !SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Body.GetField(0)).Content, SBUtils.__Global.GetByteArrayFromByte((byte) 1)) ||
                    !Body.GetField(1).CheckType(48, true)) {
                    return;
                }
                Body = ((TElASN1ConstrainedTag)Body.GetField(1));
                if (Body.Count != 2 || !Body.GetField(0).CheckType(6, false) || !Body.GetField(1).CheckType(48, true)) {
                    return;
                }
                else if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Body.GetField(0)).Content, SBPKCS7.__Global.SB_OID_PKCS7_DATA)) {
                    Properties = ((TElASN1ConstrainedTag)Body.GetField(1));
                }
                else if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Body.GetField(0)).Content, SBPKCS7.__Global.SB_OID_PKCS7_SIGNED_DATA)) {
                    // VerifyAndExtractContent throws when verification fails, so a bad signature
                    // stops loading instead of returning quietly; the signed content is then
                    // parsed as the property SEQUENCE.
                    SigContent = VerifyAndExtractContent(((TElASN1ConstrainedTag)Body.GetField(1)));
                    SignedData = new TElASN1ConstrainedTag();
                    if (!SignedData.LoadFromBuffer(SigContent, 0, SigContent != null ? SigContent.Length : 0) || SignedData.Count != 1 || !SignedData.GetField(0).CheckType(48, true)) {
                        return;
                    }
                    else {
                        Properties = ((TElASN1ConstrainedTag)SignedData.GetField(0));
                    }
                }
                else {
                    return;
                }
                // Each property is SEQUENCE { OID, value }; unknown OIDs and malformed entries are
                // skipped.
                int i_forvar = Properties.Count - 1;
                J = 0;
                if (J <= i_forvar) {
                    i_forvar = i_forvar + 1;
                    do {
                        if (Properties.GetField(J).CheckType(48, true)) {
                            Property = ((TElASN1ConstrainedTag)Properties.GetField(J));
                            if (Property.Count == 2 && Property.GetField(0).CheckType(6, false)) {
                                if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Property.GetField(0)).Content, __Global.SB_OID_MIVAZO_TRAILER_PROPERTY_DATA_HASH)) {
                                    // A data digest is accepted only when its algorithm equals the
                                    // auth digest algorithm and the handler is in basic mode;
                                    // otherwise it is ignored and FObjectIntegrityRecordAvailable
                                    // stays false.
                                    if (CheckAlgAndHashValue(Property.GetField(1), ref HashAlgOID, ref HashValue) && SBConstants.__Global.GetAlgorithmByOID(HashAlgOID, false) == FAuthDigestAlgInt && FAuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                                        FAuthDigestValue = SBUtils.__Global.CloneArray(HashValue);
                                        FObjectIntegrityRecordAvailable = true;
                                    }
                                }
                                else if (SBUtils.__Global.CompareContent(((TElASN1SimpleTag)Property.GetField(0)).Content, __Global.SB_OID_MIVAZO_TRAILER_PROPERTY_METADATA_HASH) && CheckAlgAndHashValue(Property.GetField(1), ref HashAlgOID, ref HashValue)) {
                                    // The record's own algorithm is kept so the recomputation
                                    // below uses the algorithm the writer used.
                                    SigCheckedDataHashAlg = SBConstants.__Global.GetAlgorithmByOID(HashAlgOID, false);
                                    SigCheckedDataLocalHash = SBUtils.__Global.CloneArray(HashValue);
                                    FMetadataIntegrityRecordAvailable = true;
                                }
                            }
                        }
                        J++;
                    } while (!(J == i_forvar));
                }
            }
            finally {
                object o = Trailer;
                SBUtils.__Global.FreeAndNil(ref o);
                Trailer = (TElASN1ConstrainedTag) o;
                if (SignedData != null) {
                    object o_3 = SignedData;
                    SBUtils.__Global.FreeAndNil(ref o_3);
                    SignedData = (TElASN1ConstrainedTag) o_3;
                }
            }
            // Compared against a digest of FSerializedMetadata, so the security info must be
            // loaded before the trailer. Without a metadata digest record nothing is checked.
            if (SigCheckedDataLocalHash != null && SigCheckedDataLocalHash.Length > 0) {
                SigCheckedDataCalculatedHash = CalculateMetadataHash(SigCheckedDataHashAlg);
                if (!(SBUtils.__Global.CompareContent(SigCheckedDataCalculatedHash, SigCheckedDataLocalHash))) {
                    throw new EElDataStorageSecurityHandlerError("Metadata digest mismatch");
                }
            }
        }

        /// <summary>
        /// Builds the trailer that InternalLoadTrailer parses, signing the property content when
        /// signing certificates are configured.
        /// </summary>
        protected internal override byte[] InternalSaveTrailer() {
            TElASN1ConstrainedTag Trailer;
            TElASN1ConstrainedTag Tag;
            TElASN1SimpleTag simpleTag_Injected;
            bool UseSignature;
            int I;
            byte[] Content = default(byte[]);
            byte[] Raw = default(byte[]);
            // With signing certificates set, at least one must have a private key or writing
            // stops; with none set, the trailer is unsigned.
            if (FSigningCertificates != null) {
                UseSignature = false;
                int i_forvar = FSigningCertificates.Count - 1;
                I = 0;
                if (I <= i_forvar) {
                    i_forvar = i_forvar + 1;
                    do {
                        if (FSigningCertificates[I].PrivateKeyExists) {
                            UseSignature = true;
                            break;
                        }
                        I++;
                    }
                    while (I != i_forvar);
                }
                if (!UseSignature) {
                    throw new EElDataStorageSecurityHandlerError("No signing-capable certificate found");
                }
            }
            else {
                UseSignature = false;
            }
            Trailer = new TElASN1ConstrainedTag();
            try {
                Trailer.TagId = 48;
                simpleTag_Injected = ((TElASN1SimpleTag)Trailer.GetField(Trailer.AddField(false)));
                simpleTag_Injected.TagId = 2;
                simpleTag_Injected.Content = SBUtils.__Global.GetByteArrayFromByte((byte) 1);
                Tag = ((TElASN1ConstrainedTag)Trailer.GetField(Trailer.AddField(true)));
                Tag.TagId = 48;
                simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
                simpleTag_Injected.TagId = 6;
                if (UseSignature) {
                    simpleTag_Injected.Content = SBPKCS7.__Global.SB_OID_PKCS7_SIGNED_DATA;
                }
                else {
                    simpleTag_Injected.Content = SBPKCS7.__Global.SB_OID_PKCS7_DATA;
                }
                // The property content is built first; signing replaces it with a signed message
                // that contains it.
                Content = SaveUnsignedTrailerContent();
                if (UseSignature) {
                    Content = SignContent(Content);
                }
                simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
                // WriteHeader false makes the tag write Content verbatim, so the already encoded
                // SEQUENCE or signed message becomes the second element itself.
                simpleTag_Injected.WriteHeader = false;
                simpleTag_Injected.Content = Content;
                int Temp = 0;
                Trailer.SaveToBuffer(ref Raw, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Raw, Temp);
                Trailer.SaveToBuffer(ref Raw, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Raw, Temp);
            }
            finally {
                object o = Trailer;
                SBUtils.__Global.FreeAndNil(ref o);
                Trailer = (TElASN1ConstrainedTag) o;
            }
            return Raw;
        }

        /// <summary>
        /// Size estimate: two digests plus 64 bytes each, then per signing certificate its size
        /// plus 16, plus a flat 1024 when signing, plus FExtraTrailerSpace. Example: a 32-byte
        /// digest with no signing gives 192; one 1200-byte certificate adds 1216 + 1024 for 2432.
        /// </summary>
        protected internal override int GetMaxTrailerSize() {
            int result = 0;
            result = 2 * (TElHashFunction.GetDigestSizeBits(FAuthDigestAlgInt, (TElCustomCryptoProvider) null) / 8 + 64);
            if (FSigningCertificates != null) {
                int i_forvar = FSigningCertificates.Count - 1;
                for (int i = 0; i <= i_forvar; i++) {
                    result = result + FSigningCertificates[i].CertificateSize + 16;
                }
                result = result + 1024;
            }
            result = result + FExtraTrailerSpace;
            return result;
        }

        /// <summary>
        /// Recovers the key set through PrepareDecryption and exports it as SEQUENCE { OCTET key,
        /// OCTET IV, OCTET MAC key }, the order SetDataEncryptionKey reads.
        /// </summary>
        protected internal override byte[] GetDataEncryptionKey() {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            PrepareDecryption(ref Key, ref IV, ref MACKey);
            TElASN1ConstrainedTag AllKeys = new TElASN1ConstrainedTag();
            TElASN1SimpleTag simpleTag_Injected;
            int Temp;
            byte[] Result = default(byte[]);
            try {
                AllKeys.TagId = 48;
                simpleTag_Injected = ((TElASN1SimpleTag)AllKeys.GetField(AllKeys.AddField(false)));
                simpleTag_Injected.TagId = 4;
                simpleTag_Injected.Content = Key;
                simpleTag_Injected = ((TElASN1SimpleTag)AllKeys.GetField(AllKeys.AddField(false)));
                simpleTag_Injected.TagId = 4;
                simpleTag_Injected.Content = IV;
                simpleTag_Injected = ((TElASN1SimpleTag)AllKeys.GetField(AllKeys.AddField(false)));
                simpleTag_Injected.TagId = 4;
                simpleTag_Injected.Content = MACKey;
                Temp = 0;
                AllKeys.SaveToBuffer(ref Result, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Result, Temp);
                AllKeys.SaveToBuffer(ref Result, 0, ref Temp);
                SBUtils.__Global.SetLength(ref Result, Temp);
            }
            finally {
                object o = AllKeys;
                SBUtils.__Global.FreeAndNil(ref o);
                AllKeys = (TElASN1ConstrainedTag) o;
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref IV);
                SBUtils.__Global.ReleaseArray(ref MACKey);
            }
            return Result;
        }

        /// <summary>
        /// Imports key material into the cache fields, where the next GenerateKeyAndIV picks it up.
        /// Input of the wrong shape throws "Bad key material" and leaves the cache unchanged.
        /// </summary>
        protected internal override void SetDataEncryptionKey(byte[] Value) {
            TElASN1ConstrainedTag AllKeys = new TElASN1ConstrainedTag();
            try {
                if (AllKeys.LoadFromBuffer(Value)) {
                    if (AllKeys.Count == 1 && AllKeys.GetField(0).CheckType(48, true)) {
                        TElASN1ConstrainedTag KeyStruct = ((TElASN1ConstrainedTag)AllKeys.GetField(0));
                        if (KeyStruct.Count == 3 && KeyStruct.GetField(0).CheckType(4, false) && KeyStruct.GetField(1).CheckType(4, false) && KeyStruct.GetField(2).CheckType(4, false)) {
                            FCachedEncryptionKey = ((TElASN1SimpleTag)KeyStruct.GetField(0)).Content;
                            FCachedIV = ((TElASN1SimpleTag)KeyStruct.GetField(1)).Content;
                            FCachedMACKey = ((TElASN1SimpleTag)KeyStruct.GetField(2)).Content;
                        }
                        else {
                            throw new EElDataStorageSecurityHandlerError("Bad key material");
                        }
                    }
                    else {
                        throw new EElDataStorageSecurityHandlerError("Bad key material");
                    }
                }
                else {
                    throw new EElDataStorageSecurityHandlerError("Bad key material");
                }
            }
            finally {
                object o = AllKeys;
                SBUtils.__Global.FreeAndNil(ref o);
                AllKeys = (TElASN1ConstrainedTag) o;
            }
        }

        /// <summary>
        /// Copies version, data info and auth info by serializing the source and parsing the result
        /// here, so data size, properties, encoding handler and user data travel too. The version
        /// comes first because ProcessDataInfo depends on it; local digests are appended to
        /// FAuthDigests.
        /// </summary>
        protected internal override void AssignAuthSettings(TElCustomDataStorageSecurityHandler Source) {
            if (!(Source is TElDefaultDataStorageSecurityHandler)) {
                throw new EElDataStorageSecurityHandlerError("Unsupported security handler type");
            }
            FVersion = (Source as TElDefaultDataStorageSecurityHandler).FVersion;
            TElASN1ConstrainedTag AuthInfo = new TElASN1ConstrainedTag();
            TElASN1ConstrainedTag DataInfo = new TElASN1ConstrainedTag();
            try {
                (Source as TElDefaultDataStorageSecurityHandler).SaveAuthInfo(AuthInfo);
                (Source as TElDefaultDataStorageSecurityHandler).SaveDataInfo(DataInfo);
                ProcessDataInfo(DataInfo);
                ProcessAuthInfo(AuthInfo);
            }
            finally {
                object o = AuthInfo;
                SBUtils.__Global.FreeAndNil(ref o);
                AuthInfo = (TElASN1ConstrainedTag) o;
                o = DataInfo;
                SBUtils.__Global.FreeAndNil(ref o);
                DataInfo = (TElASN1ConstrainedTag) o;
            }
        }

        /// <summary>
        /// Copying is allowed only between handlers of this type that use the same data encryption
        /// algorithm.
        /// </summary>
        protected internal override bool CanCopyWith(TElCustomDataStorageSecurityHandler Handler) {
            bool result;
            if (!(Handler is TElDefaultDataStorageSecurityHandler)) {
                result = false;
            }
            else {
                result = (Handler as TElDefaultDataStorageSecurityHandler).FDataEncryptionAlgorithmInt == FDataEncryptionAlgorithmInt;
            }
            return result;
        }

        /// <summary>
        /// When signing certificates are set, only basic or no authentication survives; extended
        /// mode is switched to none. Without certificates nothing changes.
        /// </summary>
        protected internal void PrepareSigning() {
            if (FSigningCertificates == null) {
                return;
            }
            if (FAuthInfoType != TSBDSDataAuthInfoType.aitBasic && FAuthInfoType != TSBDSDataAuthInfoType.aitNone) {
                FAuthInfoType = TSBDSDataAuthInfoType.aitNone;
            }
        }

        /// <summary>
        /// Validates settings before generating keys: unless the data algorithm is 28682, a
        /// certificate or a generic key is required; the data algorithm must map to an OID, and the
        /// key algorithm is checked here only when generic keys exist.
        /// </summary>
        protected internal void PrepareEncryption(ref byte[] Key, ref byte[] IV, ref byte[] MACKey) {
            byte[] OID;
            if (FDataEncryptionAlgorithmInt != 28682 && (FEncryptionCertificates == null || FEncryptionCertificates.Count == 0) && FGenericEncryptionKeys.Count == 0) {
                throw new EElDataStorageSecurityHandlerError("No encryption key material found");
            }
            OID = SBConstants.__Global.GetOIDByAlgorithm(FDataEncryptionAlgorithmInt);
            if (OID == null || OID.Length == 0) {
                throw new EElDataStorageSecurityHandlerError("Unsupported data encryption algorithm");
            }
            if (FGenericEncryptionKeys.Count > 0) {
                OID = SBConstants.__Global.GetOIDByAlgorithm(FKeyEncryptionAlgorithm);
                if (OID == null || OID.Length == 0) {
                    throw new EElDataStorageSecurityHandlerError("Unsupported key encryption algorithm");
                }
            }
            GenerateKeyAndIV(ref Key, ref IV, ref MACKey);
        }

        /// <summary>
        /// Wraps the key and MAC key for each recipient. The blob is SEQUENCE { OCTET Key, OCTET
        /// MACKey } plus a 4-byte checksum; with 16-byte keys that is 18 + 18 + 2 + 4 = 42 bytes.
        /// The IV goes into the algorithm parameters, not into the blob.
        /// </summary>
        protected internal void PrepareKeyEncryption(byte[] Key, byte[] IV, byte[] MACKey) {
            byte[] TmpKey = default(byte[]);
            if (FDataEncryptionAlgorithmInt != 28682 && (FEncryptionCertificates == null || FEncryptionCertificates.Count == 0) && FGenericEncryptionKeys.Count == 0) {
                throw new EElDataStorageSecurityHandlerError("No encryption key material found");
            }
            byte[] ConJunc = SBUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.FormatAttributeValue(4, Key), SBASN1Tree.__Global.FormatAttributeValue(4, MACKey));
            TmpKey = AddChecksumToKey(SBASN1Tree.__Global.FormatAttributeValue(48, ConJunc));
            SBUtils.__Global.ReleaseArray(ref ConJunc);
            try {
                FDataEncryptionAlgorithmParams = SBASN1Tree.__Global.FormatAttributeValue(4, IV);
                // Existing handlers are freed first, so the saved info lists only handlers for the
                // current settings.
                ClearKeyProtectionHandlers();
                if (FEncryptionCertificates != null && FEncryptionCertificates.Count > 0) {
                    if (FKeyEncryptionAlgorithm == 32767) {
                        throw new EElDataStorageSecurityHandlerError("Key encryption algorithm is not set");
                    }
                    TElDSEnvelopedDataKeyProtectionHandler keyPair;
                    keyPair = new TElDSEnvelopedDataKeyProtectionHandler();
                    keyPair.CertStorage = FEncryptionCertificates;
                    keyPair.Algorithm = FKeyEncryptionAlgorithm;
                    // Algorithm 28676 gets BitsInKey 128, set the same way for the enveloped
                    // handler and each generic-key handler.
                    if (FKeyEncryptionAlgorithm == 28676) {
                        keyPair.BitsInKey = 128;
                    }
                    keyPair.SetKey(TmpKey);
                    AddKeyProtectionHandler(keyPair);
                }
                // One encrypted-data handler per generic key, all sharing the same key encryption
                // algorithm.
                int i_forvar = FGenericEncryptionKeys.Count - 1;
                for (int i = 0; i <= i_forvar; i++) {
                    if (FKeyEncryptionAlgorithm == 32767) {
                        throw new EElDataStorageSecurityHandlerError("Key encryption algorithm is not set");
                    }
                    TElDSEncryptedDataKeyProtectionHandler tp;
                    tp = new TElDSEncryptedDataKeyProtectionHandler();
                    tp.EncryptionKey = FGenericEncryptionKeys[i];
                    tp.Algorithm = FKeyEncryptionAlgorithm;
                    if (FKeyEncryptionAlgorithm == 28676) {
                        tp.BitsInKey = 128;
                    }
                    tp.SetKey(TmpKey);
                    AddKeyProtectionHandler(tp);
                }
                // For algorithm 28682 a plain handler carries the blob, so PrepareDecryption still
                // finds a handler to read it from.
                if (FDataEncryptionAlgorithmInt == 28682) {
                    TElDSPlainKeyProtectionHandler PlainHandler = new TElDSPlainKeyProtectionHandler();
                    PlainHandler.SetKey(TmpKey);
                    AddKeyProtectionHandler(PlainHandler);
                }
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref TmpKey);
            }
        }

        /// <summary>
        /// Recovers key, IV and MAC key: asks each handler in turn for the wrapped blob, parses it,
        /// and unwraps the IV from the algorithm parameters.
        /// </summary>
        protected internal void PrepareDecryption(ref byte[] Key, ref byte[] IV, ref byte[] MACKey) {
            int I;
            byte[] SymAlg;
            byte[] KD;
            TElASN1ConstrainedTag KDTag;
            TElASN1ConstrainedTag KDMain;
            int J;
            SymAlg = null;
            SBUtils.__Global.SetLength(ref SymAlg, 0);
            int i_forvar = KeyProtectionHandlerCount - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    // Loaded handlers carry no recipient material, so the current certificate
                    // storage or generic keys are pushed into each before it is asked; the
                    // handler's algorithm is recorded in FKeyEncryptionAlgorithm.
                    if (this[I] is TElDSEnvelopedDataKeyProtectionHandler) {
                        (this[I] as TElDSEnvelopedDataKeyProtectionHandler).CertStorage = FEncryptionCertificates;
                        FKeyEncryptionAlgorithm = (this[I] as TElDSEnvelopedDataKeyProtectionHandler).Algorithm;
                    }
                    else if (this[I] is TElDSEncryptedDataKeyProtectionHandler) {
                        (this[I] as TElDSEncryptedDataKeyProtectionHandler).GenericKeys.Clear();
                        int i_forvar1 = FGenericEncryptionKeys.Count - 1;
                        J = 0;
                        if (J <= i_forvar1) {
                            i_forvar1 = i_forvar1 + 1;
                            do {
                                (this[I] as TElDSEncryptedDataKeyProtectionHandler).GenericKeys.Add(FGenericEncryptionKeys[J]);
                                J++;
                            }while (!(J == i_forvar1));
                        }
                        FKeyEncryptionAlgorithm = (this[I] as TElDSEncryptedDataKeyProtectionHandler).Algorithm;
                    }
                    // The first handler that yields a key wins. Exceptions go to
                    // DefaultExceptionHandler and are rethrown only when it returns true;
                    // otherwise the next handler is tried.
                    try {
                        if (this[I].KeyAvailable()) {
                            SymAlg = this[I].GetKey();
                            break;
                        }
                    }
                    catch (Exception E) {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            throw;
                    }
                    I ++;
                }while (!(I == i_forvar));
            }
            // An empty result is allowed only for data algorithm 28682.
            if ((SymAlg == null ? 0 : SymAlg.Length) == 0 && FDataEncryptionAlgorithmInt != 28682) {
                throw new EElDataStorageSecurityHandlerError("Failed to extract key material");
            }
            // Mirror of PrepareKeyEncryption: the extracted blob must be SEQUENCE { OCTET key,
            // OCTET MAC key }, anything else fails with "Failed to extract key material".
            KD = ExtractKey(SymAlg);
            try {
                KDTag = new TElASN1ConstrainedTag();
                try {
                    if (!KDTag.LoadFromBuffer(KD, 0, KD != null ? KD.Length : 0)) {
                        throw new EElDataStorageSecurityHandlerError("Failed to extract key material");
                    }
                    else {
                        if (KDTag.Count != 1 || !KDTag.GetField(0).CheckType(48, true)) {
                            throw new EElDataStorageSecurityHandlerError("Failed to extract key material");
                        }
                        else {
                            KDMain = ((TElASN1ConstrainedTag)KDTag.GetField(0));
                            if (KDMain.Count != 2 || !KDMain.GetField(0).CheckType(4, false) || !KDMain.GetField(1).CheckType(4, false)) {
                                throw new EElDataStorageSecurityHandlerError("Failed to extract key material");
                            }
                            else {
                                Key = ((TElASN1SimpleTag)KDMain.GetField(0)).Content;
                                MACKey = ((TElASN1SimpleTag)KDMain.GetField(1)).Content ;
                            }
                        }
                    }
                }
                finally {
                    object o = KDTag;
                    SBUtils.__Global.FreeAndNil(ref o);
                    KDTag = (TElASN1ConstrainedTag) o;
                }
                IV = SBASN1Tree.__Global.UnformatAttributeValue(FDataEncryptionAlgorithmParams, out J);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref SymAlg);
                SBUtils.__Global.ReleaseArray(ref KD);
            }
        }

        /// <summary>
        /// Returns an encrypting stream (CTR, starting at Offset, limited to Count) over an
        /// authentication stream, an encoding stream or the source itself. Extended authentication
        /// takes precedence: with it the encoding handler is only checked for random-access support
        /// and is not added to the chain.
        /// </summary>
        protected internal Stream PrepareWriteStream(byte[] Key, byte[] IV, byte[] MACKey, Stream SrcStream, long Offset, long  Count) {
            Stream destStream = default(Stream);
            TElAuthenticatedDataWriteStream authStream;
            TSBAuthenticatedDataDigestsLocation authLoc;
            Stream result;
            bool hashMode;
            if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended && FEncodingHandler != null && !FEncodingHandler.IsFeatureSupported(TSBEncodingHandlerFeature.ehfRandomAccessEncoding)) {
                throw new EElDataStorageSecurityHandlerError("Extended authentication information is not supported by the selected encoding handler");
            }
            if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended) {
                // Block size must be non-zero and Offset aligned to it. Example: block 1024
                // accepts Offset 2048 and rejects 1000.
                if (FAuthBlockSize == 0) {
                    throw new EElDataStorageSecurityHandlerError("Bad block size");
                }
                if (Offset % FAuthBlockSize != 0) {
                    throw new EElDataStorageSecurityHandlerError("Offset should be a multiple of block size");
                }
                // The local location maps to external: digests stay out of the stream and
                // WriteObject later copies them from CachedDigests.
                if (FAuthDigestLocation == TSBDSDigestLocation.dlAppended) {
                    authLoc = TSBAuthenticatedDataDigestsLocation.addlAppended;
                }
                else if (FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded) {
                    authLoc = TSBAuthenticatedDataDigestsLocation.addlEmbedded;
                }
                else {
                    authLoc = TSBAuthenticatedDataDigestsLocation.addlExternal;
                }
                // The starting block index Offset / FAuthBlockSize lets the stream number blocks
                // from the right position.
                authStream = new TElAuthenticatedDataWriteStream(SrcStream, FAuthDigestAlgInt, FAuthBlockSize, FAuthHashSize, authLoc, MACKey, Offset / FAuthBlockSize, Count, null);
                destStream = authStream;
                hashMode = true;
            }
            else if (FEncodingHandler != null) {
                // Encoding streams cannot start mid-object, so only whole writes from offset 0 are
                // accepted.
                if (Offset != 0) {
                    throw new EElDataStorageEncodingHandlerError("Random access to encoded objects is not supported");
                }
                Stream encStream;
                encStream = FEncodingHandler.CreateEncodingStream(SrcStream, Count, false);
                destStream = encStream;
                hashMode = true;
                // Encoding handler cannot know the final size, so the encryption stream is ought to be processed
                // till the end of the stream.
                Count = -1;
                FVersion = 2;
            }
            else {
                destStream = SrcStream;
                hashMode = false;
            }
            // Any user data requires version 2, because only that layout has a field for it.
            if ((FDecryptedProtectedUserData != null ? FDecryptedProtectedUserData.Length : 0) > 0 || (FUnprotectedUserData != null ? FUnprotectedUserData.Length : 0) > 0) {
                FVersion = 2;
            }
            // hashMode is true whenever an authentication or encoding layer sits between the
            // encrypting stream and the source.
            result = new TElChunkedEncryptingStream(destStream, FDataEncryptionAlgorithmInt, TSBSymmetricCryptoMode.cmCTR, Key, IV, Offset, Count, null, hashMode);
            // In basic mode the encrypting stream computes the whole-object digest, and the
            // callback copies it into FAuthDigestValue once it is ready.
            if (FAuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                (result as TElChunkedEncryptingStream).HashAlgorithm = FAuthDigestAlgInt;
                (result as TElChunkedEncryptingStream).OnHashResultAvailable += new TNotifyEvent(HandleEncStreamHashResultAvailable);
            }
            // Cleared so a digest from an earlier write cannot be saved before the new one exists.
            SBUtils.__Global.SetLength(ref FAuthDigestValue, 0);
            return result;
        }

        /// <summary>
        /// Returns a decrypting stream (CTR) that writes into an authentication stream, a decoding
        /// stream or DestStream, the read-side mirror of PrepareWriteStream.
        /// </summary>
        protected internal Stream PrepareReadStream(byte[] Key, byte[] IV, byte[] MACKey, Stream DestStream, long Offset, long Count) {
            Stream destStream = default(Stream);
            bool hashMode;
            TElAuthenticatedDataReadStream authStream;
            TSBAuthenticatedDataDigestsLocation authLoc;
            Stream result;
            // The decoding layer is used only outside extended mode, matching the write side,
            // which never encodes with extended authentication.
            if (FEncodingHandler != null && FAuthInfoType != TSBDSDataAuthInfoType.aitExtended) {
                destStream = FEncodingHandler.CreateDecodingStream(DestStream, false);
                hashMode = true;
            }
            else if (FAuthInfoType == TSBDSDataAuthInfoType.aitExtended) {
                if (FAuthBlockSize == 0) {
                    throw new EElDataStorageSecurityHandlerError("Bad block size");
                }
                if (Offset % FAuthBlockSize != 0) {
                    throw new EElDataStorageSecurityHandlerError("Offset should be a multiple of block size");
                }
                // Count must be block-aligned unless the range reaches the end of the data.
                // Example: FDataSize 5000, block 1024: Offset 4096 with Count 904 passes, Offset 0
                // with Count 1000 fails.
                if (Count % FAuthBlockSize != 0 && Offset + Count < FDataSize) {
                    throw new EElDataStorageSecurityHandlerError("Size should be a multiple of block size");
                }
                if (FAuthDigestLocation == TSBDSDigestLocation.dlAppended) {
                    // A whole-object read finds appended digests in the same stream after the
                    // data; partial reads treat them as external, and ReadBlock fetches and checks
                    // them itself.
                    if (Offset == 0 && Count == 0) {
                        authLoc = TSBAuthenticatedDataDigestsLocation.addlAppended;
                    }
                    else {
                        authLoc = TSBAuthenticatedDataDigestsLocation.addlExternal;
                    }
                }
                else if (FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded) {
                    authLoc = TSBAuthenticatedDataDigestsLocation.addlEmbedded;
                }
                else {
                    authLoc = TSBAuthenticatedDataDigestsLocation.addlExternal;
                }
                authStream = new TElAuthenticatedDataReadStream(DestStream, FAuthDigestAlgInt, FAuthBlockSize, FAuthHashSize, authLoc, MACKey, Offset / FAuthBlockSize, null);
                destStream = authStream;
                hashMode = true;
                // Same scaling as in ReadBlock, applied here to the decrypting stream's own range.
                if (FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded) {
                    Count = ((Count - 1) / FAuthBlockSize + 1) * (FAuthBlockSize + FAuthHashSize);
                    Offset = Offset / FAuthBlockSize * (FAuthBlockSize + FAuthHashSize);
                }
            }
            else {
                destStream = DestStream;
                hashMode = false;
            }
            result = new TElChunkedDecryptingStream(destStream, FDataEncryptionAlgorithmInt, TSBSymmetricCryptoMode.cmCTR, Key, IV, Offset, Count, null, hashMode);
            if (FAuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                (result as TElChunkedDecryptingStream).HashAlgorithm = FAuthDigestAlgInt;
            }
            return result;
        }

        /// <summary>
        /// Supplies key, IV and MAC key for a write: cached material if present, otherwise freshly
        /// generated random values.
        /// </summary>
        protected internal void GenerateKeyAndIV(ref byte[] Key, ref byte[] IV, ref byte[] MACKey) {
            // Any single non-empty cached array triggers cache use, and all three are cloned.
            if ((FCachedEncryptionKey != null ? FCachedEncryptionKey.Length : 0) > 0 || (FCachedIV != null ? FCachedIV.Length : 0) > 0 || (FCachedMACKey != null ? FCachedMACKey.Length : 0) > 0) {
                Key = SBUtils.__Global.CloneArray(FCachedEncryptionKey);
                IV = SBUtils.__Global.CloneArray(FCachedIV);
                MACKey = SBUtils.__Global.CloneArray(FCachedMACKey);
                // Without caching, the imported material serves one write only.
                if (!FCacheEncryptionKey) {
                    FCachedEncryptionKey = SBUtils.__Global.EmptyArray();
                    FCachedIV = SBUtils.__Global.EmptyArray();
                    FCachedMACKey = SBUtils.__Global.EmptyArray();
                }
            }
            else {
                // The MAC key is always random with FAuthKeyLen bytes, 16 by default, even when
                // extended authentication is not used.
                SBUtils.__Global.SetLength(ref MACKey, FAuthKeyLen);
                SBRandom.__Global.SBRndGenerate(MACKey, 0, MACKey != null ? MACKey.Length : 0);
                if (FDataEncryptionAlgorithmInt != 28682) {
                    TElSymmetricCryptoFactory crF = new TElSymmetricCryptoFactory();
                    try {
                        int KeyLen = 0;
                        int BlkLen = 0;
                        // Key and IV lengths are the cipher's default key and block lengths from
                        // the factory.
                        crF.GetDefaultKeyAndBlockLengths(FDataEncryptionAlgorithmInt, ref KeyLen, ref BlkLen);
                        SBUtils.__Global.SetLength(ref Key, KeyLen);
                        SBRandom.__Global.SBRndGenerate(Key, 0, Key != null ? Key.Length : 0);
                        SBUtils.__Global.SetLength(ref IV, BlkLen);
                        SBRandom.__Global.SBRndGenerate(IV, 0, IV != null ? IV.Length : 0);
                        if (FCacheEncryptionKey) {
                            FCachedEncryptionKey = SBUtils.__Global.CloneArray(Key);
                            FCachedIV = SBUtils.__Global.CloneArray(IV);
                            FCachedMACKey = SBUtils.__Global.CloneArray(MACKey);
                        }
                    }
                    finally {
                        object o = crF;
                        SBUtils.__Global.FreeAndNil(ref o);
                        crF = (TElSymmetricCryptoFactory) o;
                    }
                }
                else {
                    // Algorithm 28682 gets an empty key and IV.
                    Key = SBUtils.__Global.EmptyArray();
                    IV = SBUtils.__Global.EmptyArray();
                    if (FCacheEncryptionKey) {
                        FCachedEncryptionKey = SBUtils.__Global.CloneArray(Key);
                        FCachedIV = SBUtils.__Global.CloneArray(IV);
                        FCachedMACKey = SBUtils.__Global.CloneArray(MACKey);
                    }
                }
            }
        }

        /// <summary>
        /// Appends 4 bytes from a seeded CRC32 of the key blob. Example: a 38-byte blob becomes 42
        /// bytes.
        /// </summary>
        protected internal byte[] AddChecksumToKey(byte[] Key) {
            uint CRC;
            byte[] RawCRC;
            int KeyLen = Key != null ? Key.Length : 0;

            CRC = SBCRC.__Global.CRC32(Key, 0, KeyLen, 0xFEFF0123u);

            RawCRC = SBUtils.__Global.GetBytes32(CRC);
            byte[] Result = default(byte[]);

            SBUtils.__Global.SetLength(ref Result, KeyLen + 4);
            SBUtils.__Global.SBMove(Key, 0, Result, 0, KeyLen);
            SBUtils.__Global.SBMove(RawCRC, 0, Result, KeyLen, 4);

            SBUtils.__Global.ReleaseArray(ref RawCRC);
            return Result;
        }

        /// <summary>
        /// Only checks that the storage holds security metadata for the object; the returned bytes
        /// are released without being parsed.
        /// </summary>
        protected internal void ReadSecurityInfo(TElCustomDataStorage Storage, TElCustomDataStorageObject Obj, object Data) {
            byte[] Raw = null;
            if (!(Storage.DSGetSecMetadata(Obj, Data, ref Raw))) {
                throw new EElDataStorageError("Object does not exist");
            }
            SBUtils.__Global.ReleaseArray(ref Raw);
        }

        /// <summary>
        /// Version 1 holds exactly { INTEGER size, SEQUENCE properties }. Version 2 holds at least
        /// three fields: size, properties, an encoding AlgorithmIdentifier or NULL, and an optional
        /// user data SEQUENCE.
        /// </summary>
        protected internal void ProcessDataInfo(TElASN1ConstrainedTag Tag) {
            byte[] OID = null;
            byte[] Params = null;
            if (FVersion == 1) {
                if (Tag.Count != 2 || !Tag.GetField(0).CheckType(2, false) || !Tag.GetField(1).CheckType(48, true)) {
                    throw new EElDataStorageError("Bad security info");
                }
                FDataSize = SBASN1Tree.__Global.ASN1ReadInteger64(((TElASN1SimpleTag)Tag.GetField(0)));
                FDataProps.LoadFromTag(((TElASN1ConstrainedTag)Tag.GetField(1)), false);
            }
            else if (FVersion == 2) {
                if (Tag.Count < 3 || !Tag.GetField(0).CheckType(2, false) || !Tag.GetField(1).CheckType(48, true)) {
                    throw new EElDataStorageError("Bad security info");
                }
                FDataSize = SBASN1Tree.__Global.ASN1ReadInteger64(((TElASN1SimpleTag)Tag.GetField(0)));
                FDataProps.LoadFromTag(((TElASN1ConstrainedTag)Tag.GetField(1)), false);
                // A SEQUENCE here names the encoding handler, created through the factory and
                // owned by this object; otherwise the field must be NULL (tag 5).
                if (Tag.GetField(2).CheckType(48, true)) {
                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(2), ref OID, ref Params, false) == 0) {
                        ReleaseEncodingHandler();
                        FEncodingHandler = __Global.DataStorageEncodingHandlersFactory().CreateInstance(OID, Params);
                        FReleaseEncodingHandler = true;
                        SBUtils.__Global.ReleaseArray(ref OID);
                        SBUtils.__Global.ReleaseArray(ref Params);
                    }
                    else {
                        throw new EElDataStorageError("Bad security info");
                    }
                }
                else if (!Tag.GetField(2).CheckType(5, false)) {
                    throw new EElDataStorageError("Bad security info");
                }
                // The user data SEQUENCE may hold [0] unprotected data and then [1] encrypted
                // protected data, as context tags 128 and 129. A NULL placeholder fails the
                // SEQUENCE test and is skipped.
                if (Tag.Count >= 4 && Tag.GetField(3).CheckType(48, true)) {
                    TElASN1ConstrainedTag SafeTag = ((TElASN1ConstrainedTag)Tag.GetField(3));
                    int i = 0;
                    if (i < SafeTag.Count && SafeTag.GetField(i).CheckType(128, false)) {
                        FUnprotectedUserData = ((TElASN1SimpleTag)SafeTag.GetField(i)).Content;
                        i ++;
                    }
                    if (i < SafeTag.Count && SafeTag.GetField(i).CheckType(129, false)) {
                        FEncryptedProtectedUserData = ((TElASN1SimpleTag)SafeTag.GetField(i)).Content;
                    }
                }
            }
            // Runs for both versions; with no encrypted data it empties the decrypted copy.
            TryDecryptProtectedUserData();
        }

        /// <summary>
        /// Parses SEQUENCE { OID, OCTET serialized handler }, creates the handler the factory maps
        /// to that OID and loads it. A failed load frees the handler and rethrows; a loaded handler
        /// becomes owned by FKeyProtectionHandlers.
        /// </summary>
        protected internal void ProcessKeyInfo(TElASN1ConstrainedTag Tag) {
            if (Tag.Count != 2 || !Tag.GetField(0).CheckType(6, false) || !Tag.GetField(1).CheckType(4, false)) {
                throw new EElDataStorageError("Bad key info record");
            }
            byte[] OID = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
            byte[] Serialized = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
            try {
                TElDSCustomKeyProtectionHandler H = __Global.KeyProtectionHandlersFactory().CreateInstance(OID);
                try {
                    H.Load(Serialized);
                }
                catch (Exception) {
                    object o = H;
                    SBUtils.__Global.FreeAndNil(ref o);
                    H = (TElDSCustomKeyProtectionHandler) o;
                    throw;
                }
                FKeyProtectionHandlers.Add(H);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref OID);
                SBUtils.__Global.ReleaseArray(ref Serialized);
            }
        }

        /// <summary>
        /// Reads SEQUENCE { OID, OCTET value }, where the OID selects none, basic or extended mode
        /// and the octet string holds that mode's DER settings.
        /// </summary>
        protected internal void ProcessAuthInfo(TElASN1ConstrainedTag Tag) {
            byte[] OID;
            byte[] ValBytes;
            TElASN1ConstrainedTag Temp;
            TElASN1ConstrainedTag Temp2;
            byte[] HashAlgID = null;
            byte[] HashAlgParams = null;
            if (Tag.Count != 2 || !Tag.GetField(0).CheckType(6, false) || !Tag.GetField(1).CheckType(4, false)) {
                throw new EElAuthInfoError("Bad data authentication info");
            }
            OID = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
            ValBytes = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
            try {
                if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_MIVAZO_AUTHINFO_NONE)) {
                    FAuthInfoType = TSBDSDataAuthInfoType.aitNone;
                }
                else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_MIVAZO_AUTHINFO_BASIC)) {
                    FAuthInfoType = TSBDSDataAuthInfoType.aitBasic;
                    Temp = new TElASN1ConstrainedTag();
                    try {
                        if (Temp.LoadFromBuffer(ValBytes, 0, ValBytes != null ? ValBytes.Length : 0)) {
                            if (Temp.Count == 1 && Temp.GetField(0).CheckType(48, true)) {
                                Temp2 = ((TElASN1ConstrainedTag)Temp.GetField(0));
                                // Basic settings: SEQUENCE { AlgorithmIdentifier digest algorithm,
                                // OCTET digest value }.
                                if (Temp2.Count == 2 && Temp2.GetField(0).CheckType(48, true) && Temp2.GetField(1).CheckType(4, false)) {
                                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Temp2.GetField(0), ref HashAlgID, ref HashAlgParams, false) != 0) {
                                        throw new EElAuthInfoError("Bad data authentication info");
                                    }
                                    FAuthDigestAlgOID = HashAlgID;
                                    FAuthDigestAlgParams = HashAlgParams;
                                    FAuthDigestValue = ((TElASN1SimpleTag)Temp2.GetField(1)).Content;
                                    FAuthDigestAlgInt = SBConstants.__Global.GetAlgorithmByOID(HashAlgID, false);
                                }
                                else {
                                    throw new EElAuthInfoError("Bad data authentication info");
                                }
                            }
                            else {
                                throw new EElAuthInfoError("Bad data authentication info");
                            }
                        }
                        else {
                            throw new EElAuthInfoError("Bad data authentication info");
                        }
                    }
                    finally {
                        object o = Temp;
                        SBUtils.__Global.FreeAndNil(ref o);
                        Temp = (TElASN1ConstrainedTag) o;
                    }
                }
                else if (SBUtils.__Global.CompareContent(OID, __Global.SB_OID_MIVAZO_AUTHINFO_EXTENDED)) {
                    FAuthInfoType = TSBDSDataAuthInfoType.aitExtended;
                    Temp = new TElASN1ConstrainedTag();
                    try {
                        if (Temp.LoadFromBuffer(ValBytes, 0, ValBytes != null ? ValBytes.Length : 0)) {
                            if (Temp.Count == 1 && Temp.GetField(0).CheckType(48, true)) {
                                Temp2 = ((TElASN1ConstrainedTag)Temp.GetField(0));
                                // Extended settings: SEQUENCE { AlgorithmIdentifier, INTEGER block
                                // size, INTEGER hash size, ENUMERATED location (tag 10), and for
                                // local digests a SEQUENCE of OCTET digests }.
                                if (Temp2.Count < 4 || !Temp2.GetField(0).CheckType(48, true) || !Temp2.GetField(1).CheckType(2, false) || !Temp2.GetField(2).CheckType(2, false) || !Temp2.GetField(3).CheckType(10, false)) {
                                    throw new EElAuthInfoError("Bad data authentication info");
                                }
                                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Temp2.GetField(0), ref HashAlgID, ref HashAlgParams, false) != 0) {
                                    throw new EElAuthInfoError("Bad data authentication info");
                                }
                                FAuthDigestAlgOID = HashAlgID;
                                FAuthDigestAlgInt = SBConstants.__Global.GetAlgorithmByOID(HashAlgID, false);
                                SBUtils.__Global.ReleaseArray(ref HashAlgID);
                                FAuthDigestAlgParams = HashAlgParams;
                                SBUtils.__Global.ReleaseArray(ref HashAlgParams);
                                FAuthBlockSize = SBASN1Tree.__Global.ASN1ReadInteger64(((TElASN1SimpleTag)Temp2.GetField(1)));
                                // A block size of zero or less is rejected here because the offset
                                // and size math divides by it.
                                if (FAuthBlockSize <= 0) {
                                    throw new EElAuthInfoError("Bad data authentication info");
                                }
                                FAuthHashSize = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)Temp2.GetField(2)));
                                int Num = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)Temp2.GetField(3)));
                                if (Num == __Global.SB_DIGEST_LOCATION_LOCAL) {
                                    FAuthDigestLocation = TSBDSDigestLocation.dlLocal;
                                }
                                else if (Num == __Global.SB_DIGEST_LOCATION_APPENDED_TO_DATA) {
                                    FAuthDigestLocation = TSBDSDigestLocation.dlAppended;
                                }
                                else if (Num == __Global.SB_DIGEST_LOCATION_EMBEDDED_TO_DATA) {
                                    FAuthDigestLocation = TSBDSDigestLocation.dlEmbedded;
                                }
                                else {
                                    throw new EElAuthInfoError("Bad data authentication info");
                                }
                                // Local digests are numbered by offset 0, block size, 2×block size
                                // and so on, in stored order.
                                if (FAuthDigestLocation == TSBDSDigestLocation.dlLocal) {
                                    if (Temp2.Count < 5 || !Temp2.GetField(4).CheckType(48, true)) {
                                        throw new EElAuthInfoError("Bad data authentication info");
                                    }
                                    Temp2 = ((TElASN1ConstrainedTag)Temp2.GetField(4));
                                    long offset = 0;
                                    int i_forvar = Temp2.Count - 1;
                                    int i = 0;
                                    if (i <= i_forvar) {
                                        i_forvar = i_forvar + 1;
                                        do {
                                            if (Temp2.GetField(i).CheckType(4, false)) {
                                                FAuthDigests.Add(new TElDSDataBlockHash(offset, ((TElASN1SimpleTag)Temp2.GetField(i)).Content));
                                                offset += FAuthBlockSize;
                                            }
                                            else {
                                                throw new EElAuthInfoError("Bad data authentication info");
                                            }
                                            i++;
                                        } while (!(i == i_forvar));
                                    }
                                }
                            }
                            else {
                                throw new EElAuthInfoError("Bad data authentication info");
                            }
                        }
                        else {
                            throw new EElAuthInfoError("Bad data authentication info");
                        }
                    }
                    finally {
                        object o = Temp;
                        SBUtils.__Global.FreeAndNil(ref o);
                        Temp = (TElASN1ConstrainedTag) o;
                    }
                }
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref OID);
                SBUtils.__Global.ReleaseArray(ref ValBytes);
            }
        }

        /// <summary>
        /// Writes { size, properties } for version 1. Version 2 always writes four fields, using
        /// NULL placeholders so ProcessDataInfo finds every field at a fixed position.
        /// </summary>
        protected internal void SaveDataInfo(TElASN1ConstrainedTag Tag) {
            TElASN1SimpleTag simpleTag_Injected;
            TElASN1ConstrainedTag tmpTag;
            Tag.TagId = 48;
            simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
            SBASN1Tree.__Global.ASN1WriteInteger64(simpleTag_Injected, FDataSize);
            tmpTag = ((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)));
            FDataProps.SaveToTag(tmpTag);
            if (FVersion >= 2) {
                if (FEncodingHandler != null) {
                    byte[] OID;
                    byte[] Params;
                    OID = FEncodingHandler.GetOID();
                    Params = FEncodingHandler.InternalSave();
                    tmpTag = ((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)));
                    SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tmpTag, OID, Params, 0, true);
                    SBUtils.__Global.ReleaseArray(ref OID);
                    SBUtils.__Global.ReleaseArray(ref Params);
                }
                else {
                    simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
                    simpleTag_Injected.TagId = 5;
                }
                if ((FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0) > 0 || (FUnprotectedUserData != null ? FUnprotectedUserData.Length : 0) > 0) {
                    tmpTag = ((TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true)));
                    tmpTag.TagId = 48;
                    // [0] is written before [1], the order ProcessDataInfo reads them in.
                    if ((FUnprotectedUserData != null ? FUnprotectedUserData.Length : 0) > 0) {
                        simpleTag_Injected = ((TElASN1SimpleTag)tmpTag.GetField(tmpTag.AddField(false)));
                        simpleTag_Injected.TagId = 128;
                        simpleTag_Injected.Content = SBUtils.__Global.CloneArray(FUnprotectedUserData);
                    }
                    if ((FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0) > 0) {
                        simpleTag_Injected = ((TElASN1SimpleTag)tmpTag.GetField(tmpTag.AddField(false)));
                        simpleTag_Injected.TagId = 129;
                        simpleTag_Injected.Content = SBUtils.__Global.CloneArray(FEncryptedProtectedUserData);
                    }
                }
                else {
                    simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
                    simpleTag_Injected.TagId = 5;
                }
            }
        }

        /// <summary>
        /// Writes SEQUENCE { handler OID, OCTET handler data }, the form ProcessKeyInfo reads.
        /// </summary>
        protected internal void SaveKeyInfo(TElDSCustomKeyProtectionHandler Handler, TElASN1ConstrainedTag Tag) {
            TElASN1SimpleTag simpleTag_Injected;
            Tag.TagId = 48;
            simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
            simpleTag_Injected.TagId = 6;
            simpleTag_Injected.Content = Handler.GetOID();
            simpleTag_Injected = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
            simpleTag_Injected.TagId = 4;
            simpleTag_Injected.Content = Handler.Save();
        }

        /// <summary>
        /// Writes SEQUENCE { mode OID, OCTET value }; for none the value is empty, otherwise it
        /// holds the DER settings ProcessAuthInfo expects.
        /// </summary>
        protected internal void SaveAuthInfo(TElASN1ConstrainedTag Tag) {
            TElASN1SimpleTag OIDTag;
            TElASN1SimpleTag ValueTag;
            TElASN1SimpleTag simpleTag_Injected;
            TElASN1ConstrainedTag Temp;
            TElASN1ConstrainedTag Temp2;
            int ErrorStrType;
            byte[] TempValue = null;
            Tag.TagId = 48;
            OIDTag = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
            OIDTag.TagId = 6;
            ValueTag = ((TElASN1SimpleTag)Tag.GetField(Tag.AddField(false)));
            ValueTag.TagId = 4;
            if (FAuthInfoType == TSBDSDataAuthInfoType.aitNone) {
                OIDTag.Content = __Global.SB_OID_MIVAZO_AUTHINFO_NONE;
                ValueTag.Content = SBUtils.__Global.EmptyArray();
            }
            else if (AuthInfoType == TSBDSDataAuthInfoType.aitBasic) {
                OIDTag.Content = __Global.SB_OID_MIVAZO_AUTHINFO_BASIC;
                Temp = new TElASN1ConstrainedTag();
                try {
                    Temp.TagId = 48;
                    Temp2 = ((TElASN1ConstrainedTag)Temp.GetField(Temp.AddField(true)));
                    // The OID is refreshed from FAuthDigestAlgInt so a changed AuthDigestAlgorithm
                    // is saved correctly.
                    FAuthDigestAlgOID = SBConstants.__Global.GetOIDByAlgorithm(FAuthDigestAlgInt);
                    SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Temp2, FAuthDigestAlgOID, FAuthDigestAlgParams, 0, true);
                    simpleTag_Injected = ((TElASN1SimpleTag)Temp.GetField(Temp.AddField(false)));
                    simpleTag_Injected.TagId = 4;
                    simpleTag_Injected.Content = FAuthDigestValue;
                    int StreamSize = 0;
                    Temp.SaveToBuffer(ref TempValue, 0, ref StreamSize);
                    SBUtils.__Global.SetLength(ref TempValue, StreamSize);
                    Temp.SaveToBuffer(ref TempValue, 0, ref StreamSize);
                    SBUtils.__Global.SetLength(ref TempValue, StreamSize);
                    ValueTag.Content = SBUtils.__Global.CloneArray(TempValue);
                    SBUtils.__Global.ReleaseArray(ref TempValue);
                }
                finally {
                    object o = Temp;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Temp = (TElASN1ConstrainedTag) o;
                }
            }
            else if (AuthInfoType == TSBDSDataAuthInfoType.aitExtended) {
                OIDTag.Content = __Global.SB_OID_MIVAZO_AUTHINFO_EXTENDED;
                Temp = new TElASN1ConstrainedTag();
                try {
                    Temp.TagId = 48;
                    Temp2 = ((TElASN1ConstrainedTag)Temp.GetField(Temp.AddField(true)));
                    FAuthDigestAlgOID = SBConstants.__Global.GetOIDByAlgorithm(FAuthDigestAlgInt);
                    SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Temp2, FAuthDigestAlgOID, FAuthDigestAlgParams, 0, true);
                    simpleTag_Injected = ((TElASN1SimpleTag)Temp.GetField(Temp.AddField(false)));
                    SBASN1Tree.__Global.ASN1WriteInteger64(simpleTag_Injected, FAuthBlockSize);
                    simpleTag_Injected = ((TElASN1SimpleTag)Temp.GetField(Temp.AddField(false)));
                    SBASN1Tree.__Global.ASN1WriteInteger(simpleTag_Injected, FAuthHashSize);
                    simpleTag_Injected = ((TElASN1SimpleTag)Temp.GetField(Temp.AddField(false)));
                    if (FAuthDigestLocation == TSBDSDigestLocation.dlLocal) {
                        ErrorStrType = __Global.SB_DIGEST_LOCATION_LOCAL;
                    }
                    else if (FAuthDigestLocation == TSBDSDigestLocation.dlAppended) {
                        ErrorStrType = __Global.SB_DIGEST_LOCATION_APPENDED_TO_DATA;
                    }
                    else if (FAuthDigestLocation == TSBDSDigestLocation.dlEmbedded) {
                        ErrorStrType = __Global.SB_DIGEST_LOCATION_EMBEDDED_TO_DATA;
                    }
                    else {
                        throw new EElAuthInfoError("Internal error");
                    }
                    // The location code is written as an integer and then retagged as ENUMERATED
                    // (10), the type ProcessAuthInfo checks.
                    SBASN1Tree.__Global.ASN1WriteInteger(simpleTag_Injected, ErrorStrType);
                    simpleTag_Injected.TagId = 10;
                    if (FAuthDigestLocation == TSBDSDigestLocation.dlLocal) {
                        Temp2 = ((TElASN1ConstrainedTag)Temp.GetField(Temp.AddField(true)));
                        Temp2.TagId = 48;
                        int i_forvar = FAuthDigests.Count - 1;
                        int i = 0;
                        if (i <= i_forvar) {
                            i_forvar = i_forvar + 1;
                            do {
                                simpleTag_Injected = ((TElASN1SimpleTag)Temp2.GetField(Temp2.AddField(false)));
                                simpleTag_Injected.TagId = 4;
                                simpleTag_Injected.Content = (FAuthDigests[i] as TElDSDataBlockHash).Hash;
                                i++;
                            } while (!(i == i_forvar));
                        }
                    }
                    int StreamSize = 0;
                    Temp.SaveToBuffer(ref TempValue, 0, ref StreamSize);
                    SBUtils.__Global.SetLength(ref TempValue, StreamSize);
                    Temp.SaveToBuffer(ref TempValue, 0, ref StreamSize);
                    SBUtils.__Global.SetLength(ref TempValue, StreamSize);
                    ValueTag.Content = SBUtils.__Global.CloneArray(TempValue);
                    SBUtils.__Global.ReleaseArray(ref TempValue);
                }
                finally {
                    object o = Temp;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Temp = (TElASN1ConstrainedTag) o;
                }
            }
        }

        /// <summary>
        /// Adds a handler to the owned list and returns its index.
        /// </summary>
        protected internal int AddKeyProtectionHandler(TElDSCustomKeyProtectionHandler Value) {
            int result;
            result = FKeyProtectionHandlers.Add(Value);
            return result;
        }

        /// <summary>
        /// Returns the handler at Index; out-of-range indexes fail in ArrayList.
        /// </summary>
        protected internal TElDSCustomKeyProtectionHandler GetKeyProtectionHandler(int Index) {
            TElDSCustomKeyProtectionHandler result;
            result = FKeyProtectionHandlers[Index] as TElDSCustomKeyProtectionHandler;
            return result;
        }

        protected internal int GetKeyProtectionHandlerCount() {
            int result;
            result = FKeyProtectionHandlers.Count;
            return result;
        }

        /// <summary>
        /// Frees every handler and then empties the list, so nothing outside may keep using a
        /// handler after this call.
        /// </summary>
        protected internal void ClearKeyProtectionHandlers() {
            int I;
            int i_forvar = FKeyProtectionHandlers.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    (FKeyProtectionHandlers[I] as TElDSCustomKeyProtectionHandler).Free();
                    I++;
                }
                while (I != i_forvar);
            }
            FKeyProtectionHandlers.Clear();
        }

        /// <summary>
        /// Decrypts the stored protected user data with a key and IV derived from the data key,
        /// using PKCS#5 padding, and strips its checksum. It does nothing when no handler can
        /// supply the key; for algorithm 28682 the stored bytes are copied as they are.
        /// </summary>
        protected internal void TryDecryptProtectedUserData() {
            byte[] Key = null;
            byte[] IV = null;
            byte[] MACKey = null;
            TElSymmetricCryptoFactory Factory;
            TElSymmetricCrypto Encryptor;
            TElSymmetricKeyMaterial SKM;
            byte[] EncKey = default(byte[]);
            byte[] EncIV = default(byte[]);
            byte[] TmpBuf = default(byte[]);
            int TmpBufLen;
            if ((FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0) > 0) {
                if (this.DataEncryptionAlgorithm != 28682) {
                    if (CanDecrypt()) {
                        PrepareDecryption(ref Key, ref IV, ref MACKey);
                        GenerateProtectedUserDataParams(Key, IV, ref EncKey, ref EncIV);
                        try {
                            Factory = new TElSymmetricCryptoFactory();
                            try {
                                Encryptor = Factory.CreateInstance(this.DataEncryptionAlgorithm, TSBSymmetricCryptoMode.cmDefault);
                            }
                            finally {
                                object o = Factory;
                                SBUtils.__Global.FreeAndNil(ref o);
                                Factory = (TElSymmetricCryptoFactory) o;
                            }
                            try {
                                SKM = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
                                try {
                                    Encryptor.Padding = TSBSymmetricCipherPadding.cpPKCS5;
                                    SKM.Key = EncKey;
                                    SKM.IV = EncIV;
                                    // 32 spare bytes of output room; Decrypt updates TmpBufLen to
                                    // the real output length.
                                    TmpBufLen = (FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0) + 32;
                                    SBUtils.__Global.SetLength(ref TmpBuf, TmpBufLen);
                                    Encryptor.KeyMaterial = SKM;
                                    Encryptor.Decrypt(FEncryptedProtectedUserData, 0, FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0, ref TmpBuf, 0, ref TmpBufLen);
                                    try {
                                        // A failed checksum check goes to DefaultExceptionHandler,
                                        // which decides whether to rethrow; otherwise the
                                        // decrypted copy is emptied.
                                        FDecryptedProtectedUserData = CheckAndTrimChecksumFromProtUserData(SBUtils.__Global.CloneArray(TmpBuf, 0, TmpBufLen));
                                    }
                                    catch (Exception E) {
                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                            throw;
                                        SBUtils.__Global.SetLength(ref FDecryptedProtectedUserData, 0);
                                    }
                                    SBUtils.__Global.ReleaseArray(ref TmpBuf);
                                }
                                finally {
                                    object o = SKM;
                                    SBUtils.__Global.FreeAndNil(ref o);
                                    SKM = (TElSymmetricKeyMaterial) o;
                                }
                            }
                            finally {
                                object o = Encryptor;
                                SBUtils.__Global.FreeAndNil(ref o);
                                Encryptor = (TElSymmetricCrypto) o;
                            }
                        }
                        finally {
                            SBUtils.__Global.ReleaseArray(ref Key);
                            SBUtils.__Global.ReleaseArray(ref IV);
                            SBUtils.__Global.ReleaseArray(ref MACKey);
                            SBUtils.__Global.ReleaseArray(ref EncKey);
                            SBUtils.__Global.ReleaseArray(ref EncIV);
                        }
                    }
                }
                else {
                    FDecryptedProtectedUserData = SBUtils.__Global.CloneArray(FEncryptedProtectedUserData);
                }
            }
            else {
                SBUtils.__Global.SetLength(ref FDecryptedProtectedUserData, 0);
            }
        }

        /// <summary>
        /// Encrypts the protected user data for saving with a key and IV derived from the data key,
        /// after appending a CRC32; empty data clears the encrypted copy, and algorithm 28682
        /// stores a plain copy.
        /// </summary>
        protected internal void EncryptProtectedUserData(byte[] Key, byte[] IV) {
            TElSymmetricCryptoFactory Factory;
            TElSymmetricCrypto Encryptor;
            TElSymmetricKeyMaterial SKM;
            byte[] EncKey = null;
            byte[] EncIV = null;
            byte[] TmpBuf = null;
            int TmpBufLen;
            byte[] BufToEnc = SBUtils.__Global.EmptyArray();
            if ((FDecryptedProtectedUserData != null ? FDecryptedProtectedUserData.Length : 0) > 0) {
                if (this.DataEncryptionAlgorithm != 28682) {
                    GenerateProtectedUserDataParams(Key, IV, ref EncKey, ref EncIV);
                    try {
                        Factory = new TElSymmetricCryptoFactory();
                        try {
                            Encryptor = Factory.CreateInstance(this.DataEncryptionAlgorithm, TSBSymmetricCryptoMode.cmDefault);
                        }
                        finally {
                            object o = Factory;
                            SBUtils.__Global.FreeAndNil(ref o);
                            Factory = (TElSymmetricCryptoFactory) o;
                        }
                        try {
                            SKM = new TElSymmetricKeyMaterial((TElCustomCryptoProvider) null);
                            try {
                                Encryptor.Padding = TSBSymmetricCipherPadding.cpPKCS5;
                                SKM.Key = EncKey;
                                SKM.IV = EncIV;
                                // The CRC32 is appended before encryption and checked after
                                // decryption. Example: 10 bytes of data become 14 before padding.
                                BufToEnc = AddChecksumToProtUserData(FDecryptedProtectedUserData);
                                // 64 spare bytes leave room for padding; Encrypt updates TmpBufLen
                                // to the real output length.
                                TmpBufLen = (BufToEnc != null ? BufToEnc.Length : 0) + 64;
                                SBUtils.__Global.SetLength(ref TmpBuf, TmpBufLen);
                                Encryptor.KeyMaterial = SKM;
                                Encryptor.Encrypt(BufToEnc, 0, BufToEnc != null ? BufToEnc.Length : 0, ref TmpBuf, 0, ref TmpBufLen);
                                FEncryptedProtectedUserData = SBUtils.__Global.CloneArray(TmpBuf, 0, TmpBufLen);
                                SBUtils.__Global.ReleaseArray(ref TmpBuf);
                            }
                            finally {
                                object o = SKM;
                                SBUtils.__Global.FreeAndNil(ref o);
                                SKM = (TElSymmetricKeyMaterial) o;
                            }
                        }
                        finally {
                            object o = Encryptor;
                            SBUtils.__Global.FreeAndNil(ref o);
                            Encryptor = (TElSymmetricCrypto) o;
                        }
                    }
                    finally {
                        SBUtils.__Global.ReleaseArray(ref EncKey);
                        SBUtils.__Global.ReleaseArray(ref EncIV);
                    }
                }
                else {
                    FEncryptedProtectedUserData = SBUtils.__Global.CloneArray(FDecryptedProtectedUserData);
                }
            }
            else {
                SBUtils.__Global.SetLength(ref FEncryptedProtectedUserData, 0);
            }
        }

        /// <summary>
        /// Derives a separate key and IV from the data key and IV with the labels "key" and "iv",
        /// each as long as its base, so user data is not encrypted under the data key itself.
        /// </summary>
        protected internal void GenerateProtectedUserDataParams(byte[] BaseKey, byte[] BaseIV, ref byte[] Key, ref byte[] IV) {
            Key = DeriveKey(28932, BaseKey, SBUtils.__Global.BytesOfString("key"), BaseKey != null ? BaseKey.Length : 0);
            IV = DeriveKey(28932, BaseIV, SBUtils.__Global.BytesOfString("iv"), BaseIV != null ? BaseIV.Length : 0);
        }

        /// <summary>
        /// Appends an unseeded CRC32 of Value, unlike AddChecksumToKey, which seeds its CRC.
        /// </summary>
        protected internal byte[] AddChecksumToProtUserData(byte[] Value) {
            uint Chk = SBCRC.__Global.CRC32(Value, 0, Value != null ? Value.Length : 0);
            byte[] ChkBytes = SBUtils.__Global.GetBytes32(Chk);
            byte[] Result = SBUtils.__Global.SBConcatArrays(Value, ChkBytes);
            SBUtils.__Global.ReleaseArray(ref ChkBytes);
            return Result;
        }

        /// <summary>
        /// Copies the digest once the encrypting stream reports it; any other sender clears the
        /// stored digest.
        /// </summary>
        protected internal void HandleEncStreamHashResultAvailable(object Sender) {
            if (Sender is TElChunkedEncryptingStream) {
                FAuthDigestValue = SBUtils.__Global.CloneArray((Sender as TElChunkedEncryptingStream).HashResult);
            }
            else {
                SBUtils.__Global.SetLength(ref FAuthDigestValue, 0);
            }
        }

        /// <summary>
        /// Builds the property SEQUENCE for the trailer: a data digest record in basic mode when a
        /// digest exists, and a metadata digest record every time.
        /// </summary>
        protected internal byte[] SaveUnsignedTrailerContent() {
            TElASN1ConstrainedTag Properties;
            SizeHolder Sizes = default(SizeHolder);
            int StreamSize;
            Properties = new TElASN1ConstrainedTag();
            byte[] Result = default(byte[]);
            try {
                Properties.TagId = 48;
                if (this.AuthInfoType == TSBDSDataAuthInfoType.aitBasic && FAuthDigestValue != null && FAuthDigestValue.Length > 0) {
                    SaveUnsignedTrailerProperty(ref Sizes, Properties, __Global.SB_OID_MIVAZO_TRAILER_PROPERTY_DATA_HASH, SaveAlgAndHashValue(ref Sizes, FAuthDigestAlgInt, FAuthDigestValue));
                }
                // The metadata digest covers FSerializedMetadata from the last save or load, so
                // the security info must be serialized before the trailer is built.
                SaveUnsignedTrailerProperty(ref Sizes, Properties, __Global.SB_OID_MIVAZO_TRAILER_PROPERTY_METADATA_HASH, SaveAlgAndHashValue(ref Sizes, FAuthDigestAlgInt, CalculateMetadataHash(FAuthDigestAlgInt)));
                StreamSize = 0;
                Properties.SaveToBuffer(ref Result, 0, ref StreamSize);
                SBUtils.__Global.SetLength(ref Result, StreamSize);
                Properties.SaveToBuffer(ref Result, 0, ref StreamSize);
                SBUtils.__Global.SetLength(ref Result, StreamSize);
            }
            finally {
                object o = Properties;
                SBUtils.__Global.FreeAndNil(ref o);
                Properties = (TElASN1ConstrainedTag) o;
            }
            return Result;
        }

        /// <summary>
        /// Digest of FSerializedMetadata with the given algorithm; empty metadata is hashed as zero
        /// bytes.
        /// </summary>
        protected internal byte[] CalculateMetadataHash(int Alg) {
            TElHashFunction Hash = new TElHashFunction(Alg, (TElCustomCryptoProvider) null);
            try {
                Hash.Update(FSerializedMetadata, 0, FSerializedMetadata != null ? FSerializedMetadata.Length : 0);
                return Hash.Finish();
            }
            finally {
                Hash.Free();
            }
        }

        /// <summary>
        /// Produces a signed message over Data with the signing certificates, including them and
        /// stamping the current UTC time. OnSigningPrepared lets the caller adjust the signer
        /// before the two-pass Sign call.
        /// </summary>
        protected internal byte[] SignContent(byte[] Data) {
            int Result;
            TElMessageSigner Signer = new TElMessageSigner((SBBaseClasses.Component) null);
            byte[] SigData = default(byte[]);
            try {
                Signer.HashAlgorithm = FSignatureHashAlgorithm;
                Signer.SigningTime = SBUtils.__Global.UTCNow();
                Signer.CertStorage = FSigningCertificates;
                Signer.IncludeCertificates = true;
                Signer.SigningOptions = 49;
                if (FOnSigningPrepared != null) {
                    FOnSigningPrepared(this, Signer);
                }
                Result = 0;
                Signer.Sign(Data, ref SigData, ref Result, false);
                SBUtils.__Global.SetLength(ref SigData, Result);
                Signer.Sign(Data, ref SigData, ref Result, false);
                SBUtils.__Global.SetLength(ref SigData, Result);
            }
            finally {
                object o = Signer;
                SBUtils.__Global.FreeAndNil(ref o);
                Signer = (TElMessageSigner) o;
            }
            return SigData;
        }

        /// <summary>
        /// Re-encodes the signed-data element into bytes, verifies it against SigningCertificates
        /// and returns the signed content. A failure throws with the verifier's result code.
        /// </summary>
        protected internal byte[] VerifyAndExtractContent(TElASN1ConstrainedTag Tag) {
            byte[] SigBuf = null;
            int Len;
            int Res = -1;
            Len = 0;
            Tag.SaveToBuffer(ref SigBuf, 0, ref Len);
            SBUtils.__Global.SetLength(ref SigBuf, Len);
            Tag.SaveToBuffer(ref SigBuf, 0, ref Len);
            SBUtils.__Global.SetLength(ref SigBuf, Len);
            FSignatureVerifier.CertStorage = this.SigningCertificates;
            byte[] Content = default(byte[]);
            bool IgnoreAndContinue;
            for (;;) {
                Len = 0;
                // Two-pass verify: the first call reports the content length, the second fills the
                // sized buffer and returns the result code.
                FSignatureVerifier.Verify(SigBuf, 0, SigBuf != null ? SigBuf.Length : 0, Content, 0, ref Len);
                SBUtils.__Global.SetLength(ref Content, Len);
                Res = FSignatureVerifier.Verify(SigBuf, 0, SigBuf != null ? SigBuf.Length : 0, Content, 0, ref Len);
                SBUtils.__Global.SetLength(ref Content, Len);
                IgnoreAndContinue = false;
                FSignatureFound = true;
                FSignatureVerificationResult = Res;
                if (FOnSignatureFound != null) {
                    FOnSignatureFound(this, Res == 0, Res, FSignatureVerifier, ref IgnoreAndContinue);
                }
                // The event handler may set IgnoreAndContinue on a failed result; the loop then
                // runs Verify again and raises the event again.
                if (Res != 0 && IgnoreAndContinue) {
                    continue;
                }
                break;
            }
            FSignatureVerificationResult = Res;
            if (Res != 0) {
                throw new EElDataStorageSecurityHandlerError(string.Format("Signature validation failed ({0})", Res));
            }
            return Content;
        }

        /// <summary>
        /// Read-only indexer over the key protection handlers, used by the loops in
        /// PrepareDecryption, CanDecrypt and ClearCache.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("KeyProtectionHandlers")]
        protected internal TElDSCustomKeyProtectionHandler this[int Index] {
            get {
                return GetKeyProtectionHandler(Index);
            }
        }

        protected internal int KeyProtectionHandlerCount {
            get {
                return GetKeyProtectionHandlerCount();
            }
        }

        protected internal void SetEncryptionCertificates(TElCustomCertStorage Value) {
            FEncryptionCertificates = Value;
        }

        protected internal void SetSigningCertificates(TElCustomCertStorage Value) {
            FSigningCertificates = Value;
        }

        /// <summary>
        /// Reading adds an empty entry when the list is empty, so afterwards Count is 1 and
        /// PrepareKeyEncryption builds an encrypted-data handler for that entry.
        /// </summary>
        protected internal byte[] GetGenericEncryptionKey() {
            if (FGenericEncryptionKeys.Count == 0) {
                FGenericEncryptionKeys.Add(SBUtils.__Global.EmptyArray());
            }
            byte[] Result;
            Result = FGenericEncryptionKeys[0];
            return Result;
        }

        /// <summary>
        /// Replaces the first generic key, creating the slot when the list is empty; other entries
        /// are kept.
        /// </summary>
        protected internal void SetGenericEncryptionKey(byte[] Value) {
            if (FGenericEncryptionKeys.Count == 0) {
                FGenericEncryptionKeys.Add(SBUtils.__Global.EmptyArray());
            }
            FGenericEncryptionKeys[0] = Value;
        }

        /// <summary>
        /// True when any loaded or built handler is of the encrypted-data kind, meaning a generic
        /// key can unlock the object.
        /// </summary>
        protected internal bool GetGenericEncryptionKeyUsed() {
            int I;
            bool Result = false;
            int i_forvar = FKeyProtectionHandlers.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    if (this[I] is TElDSEncryptedDataKeyProtectionHandler) {
                        Result = true;
                        return Result;
                    }
                    I++;
                } while (!(I == i_forvar));
            }
            return Result;
        }

        /// <summary>
        /// A different handler releases the old one, and the new one is not owned, because
        /// ReleaseEncodingHandler clears the ownership flag. Assigning the current handler keeps
        /// its ownership.
        /// </summary>
        protected internal void SetEncodingHandler(TElCustomDataStorageEncodingHandler Value) {
            if (Value != FEncodingHandler) {
                ReleaseEncodingHandler();
            }
            FEncodingHandler = Value;
        }

        /// <summary>
        /// Decrypts on demand when only the encrypted form is held; returns null when both forms
        /// are empty.
        /// </summary>
        protected internal byte[] GetProtectedUserData() {
            byte[] result;
            if ((FDecryptedProtectedUserData != null ? FDecryptedProtectedUserData.Length : 0) > 0) {
                result = FDecryptedProtectedUserData;
            }
            else if ((FEncryptedProtectedUserData != null ? FEncryptedProtectedUserData.Length : 0) > 0) {
                TryDecryptProtectedUserData();
                result = FDecryptedProtectedUserData;
            }
            else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Clears the encrypted copy so stale ciphertext cannot be saved; EncryptProtectedUserData
        /// rebuilds it on the next write.
        /// </summary>
        protected internal void SetProtectedUserData(byte[] Value) {
            SBUtils.__Global.SetLength(ref FEncryptedProtectedUserData, 0);
            FDecryptedProtectedUserData = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Flattens the certificate IDs of all enveloped handlers into one index space. Example:
        /// handlers with 2 and 3 IDs, Index 3 gives the second handler's ID 1; an index past the
        /// end returns null.
        /// </summary>
        protected internal TElPKCS7Issuer GetCertID(int Index) {
            int I;
            int J;
            int Offset;
            TElPKCS7Issuer Result = null;
            TElDSEnvelopedDataKeyProtectionHandler EnvHandler;
            Offset = 0;
            int i_forvar = FKeyProtectionHandlers.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    if (this[I] is TElDSEnvelopedDataKeyProtectionHandler) {
                        EnvHandler = this[I] as TElDSEnvelopedDataKeyProtectionHandler;

                        int i_forvar1 = EnvHandler.CertIDCount - 1;
                        J = 0;
                        if (J <= i_forvar1) {
                            i_forvar1 = i_forvar1 + 1;
                            do {
                                if (Offset == Index) {
                                    Result = EnvHandler[J];
                                    break;
                                }
                                Offset++;
                                J++;
                            } while (!(J == i_forvar1));
                        }

                        if (Result != null) {
                            break;
                        }
                    }
                    I++;
                } while (!(I == i_forvar));
            }
            return Result;
        }

        /// <summary>
        /// Total certificate IDs across enveloped handlers, the bound for GetCertID.
        /// </summary>
        protected internal int GetCertIDCount() {
            int I;
            int Result = 0;
            int i_forvar = FKeyProtectionHandlers.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    if (this[I] is TElDSEnvelopedDataKeyProtectionHandler) {
                        Result += (this[I] as TElDSEnvelopedDataKeyProtectionHandler).CertIDCount;
                    }
                    I++;
                } while (!(I == i_forvar));
            }
            return Result;
        }

        /// <summary>
        /// Defaults: data algorithm 28677, key algorithm unset (32767), no authentication, local
        /// digests, 1024-byte blocks, 16-byte hashes and MAC key, version 1, no cache.
        /// </summary>
        public TElDefaultDataStorageSecurityHandler() {
            FDataEncryptionAlgorithmInt = 28677;
            FKeyEncryptionAlgorithm = 32767;
            FKeyProtectionHandlers = new ArrayList();
            FDataProps = new TElRelativeDistinguishedName();
            FDataSize = 0;
            FDataProps.Clear();
            FAuthInfoType = TSBDSDataAuthInfoType.aitNone;
            FAuthDigestLocation = TSBDSDigestLocation.dlLocal;
            FAuthDigestAlgInt = 28932;
            FAuthBlockSize = 1024;
            FAuthHashSize = 16;
            FAuthKeyLen = 16;
            FAuthDigests = new ArrayList();
            FCacheEncryptionKey = false;
            FCachedEncryptionKey = SBUtils.__Global.EmptyArray();
            FCachedIV = SBUtils.__Global.EmptyArray();
            FGenericEncryptionKeys = new TElByteArrayList();
            FVersion = 1;
            FEncodingHandler = null;
            FReleaseEncodingHandler = false;
            FEncryptedProtectedUserData = SBUtils.__Global.EmptyArray();
            FDecryptedProtectedUserData = SBUtils.__Global.EmptyArray();
            FUnprotectedUserData = SBUtils.__Global.EmptyArray();
            FSerializedMetadata = SBUtils.__Global.EmptyArray();
            FSignatureHashAlgorithm = 28932;
            FExtraTrailerSpace = 0;
            FSignatureFound = false;
            FSignatureVerifier = new TElMessageVerifier((SBBaseClasses.Component) null);
            FSignatureVerificationResult = -1;
            FObjectIntegrityRecordAvailable = false;
            FMetadataIntegrityRecordAvailable = false;
            FCurrDecStream = null;
        }

        /// <summary>
        /// Reset frees the digests and handlers first, then the lists and helper objects themselves
        /// are freed and the byte arrays released.
        /// </summary>
        public override void Destroy() {
            object o;
            Reset();
            o = FAuthDigests;
            SBUtils.__Global.FreeAndNil(ref o);
            FAuthDigests = (ArrayList) o;
            o = FKeyProtectionHandlers;
            SBUtils.__Global.FreeAndNil(ref o);
            FKeyProtectionHandlers = (ArrayList) o;
            o = FGenericEncryptionKeys;
            SBUtils.__Global.FreeAndNil(ref o);
            FGenericEncryptionKeys = (TElByteArrayList) o;
            o = FDataProps;
            SBUtils.__Global.FreeAndNil(ref o);
            FDataProps = (TElRelativeDistinguishedName) o;
            o = FSignatureVerifier;
            SBUtils.__Global.FreeAndNil(ref o);
            FSignatureVerifier = (TElMessageVerifier) o;
            SBUtils.__Global.ReleaseArray(ref FCachedEncryptionKey);
            SBUtils.__Global.ReleaseArray(ref FCachedIV);
            SBUtils.__Global.ReleaseArray(ref FEncryptedProtectedUserData);
            SBUtils.__Global.ReleaseArray(ref FDecryptedProtectedUserData);
            SBUtils.__Global.ReleaseArray(ref FUnprotectedUserData);
            SBUtils.__Global.ReleaseArray(ref FSerializedMetadata);
            base.Destroy();
        }

        /// <summary>
        /// Always reports true; the real checks run at write time in PrepareEncryption.
        /// </summary>
        public override bool CanEncrypt() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Same preparation of the handlers as PrepareDecryption, but it only asks KeyAvailable and
        /// does not catch exceptions. Algorithm 28682 needs no key.
        /// </summary>
        public override bool CanDecrypt() {
            int I;
            bool result;
            if (this.DataEncryptionAlgorithm == 28682) {
                result = true;
            }
            else {
                result = false;
                int i_forvar = this.KeyProtectionHandlerCount - 1;
                I = 0;
                if (I <= i_forvar) {
                    i_forvar = i_forvar + 1;
                    do {
                        if (this[I] is TElDSEnvelopedDataKeyProtectionHandler) {
                            (this[I] as TElDSEnvelopedDataKeyProtectionHandler).CertStorage = FEncryptionCertificates;
                        }
                        else if (this[I] is TElDSEncryptedDataKeyProtectionHandler) {
                            (this[I] as TElDSEncryptedDataKeyProtectionHandler).GenericKeys.Clear();
                            int i_forvar1 = FGenericEncryptionKeys.Count - 1;
                            int J = 0;
                            if (J <= i_forvar1) {
                                i_forvar1 = i_forvar1 + 1;
                                do {
                                    (this[I] as TElDSEncryptedDataKeyProtectionHandler).GenericKeys.Add(FGenericEncryptionKeys[J]);
                                    J++;
                                } while (!(J == i_forvar1));
                            }
                        }
                        if (this[I].KeyAvailable()) {
                            result = true;
                            break;
                        }
                        I++;
                    } while (!(I == i_forvar));
                }
            }
            return result;
        }

        /// <summary>
        /// Clears each handler's cache and the cached key set, so the next write generates fresh
        /// keys.
        /// </summary>
        public override void ClearCache() {
            int I;
            int i_forvar = this.KeyProtectionHandlerCount - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    this[I].ClearCache();
                    I++;
                }
                while (I != i_forvar);
            }
            FCachedEncryptionKey = SBUtils.__Global.EmptyArray();
            FCachedIV = SBUtils.__Global.EmptyArray();
            FCachedMACKey = SBUtils.__Global.EmptyArray();
        }

        public override string GetDescription() {
            string result = "Default data storage security handler (MivaZo Corp.)";
            return result;
        }

        /// <summary>
        /// OID that identifies this handler type in stored data.
        /// </summary>
        public override byte[] GetOID() {
            byte[] result = __Global.SB_OID_MIVAZO_SECINFO_DEFAULT;
            return result;
        }

        /// <summary>
        /// Returns to empty settings; unlike the constructor it sets block and hash sizes to 0 and
        /// the signature hash to 28929, so extended mode needs AuthBlockSize again or
        /// PrepareWriteStream throws "Bad block size".
        /// </summary>
        public override void Reset() {
            int I;
            base.Reset();
            int i_forvar = FAuthDigests.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    (FAuthDigests[I] as TElDSDataBlockHash).Free();
                    I++;
                }
                while (I != i_forvar);
            }
            FAuthDigests.Clear();
            i_forvar = FKeyProtectionHandlers.Count - 1;
            I = 0;
            if (I <= i_forvar) {
                i_forvar = i_forvar + 1;
                do {
                    (FKeyProtectionHandlers[I] as TElDSCustomKeyProtectionHandler).Free();
                    I++;
                }
                while (I != i_forvar);
            }
            FKeyProtectionHandlers.Clear();
            FGenericEncryptionKeys.Clear();
            FDataProps.Clear();
            FDataSize = 0;
            FAuthInfoType = TSBDSDataAuthInfoType.aitNone;
            FAuthDigestLocation = TSBDSDigestLocation.dlLocal;
            FAuthDigestAlgInt = 28932;
            FAuthBlockSize = 0;
            FAuthHashSize = 0;
            FVersion = 1;
            FSerializedMetadata = SBUtils.__Global.EmptyArray();
            ReleaseEncodingHandler();
            FKeyEncryptionAlgorithm = 32767;
            FSignatureHashAlgorithm = 28929;
            FSignatureFound = false;
            FSignatureVerificationResult = -1;
            FObjectIntegrityRecordAvailable = false;
            FMetadataIntegrityRecordAvailable = false;
            FCurrDecStream = null;
        }
        /// <summary>
        /// Indexed accessor exposed as a method; see GetCertID.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElPKCS7Issuer get_CertIDs(int Index) {
            TElPKCS7Issuer result;
            result = this.GetCertID(Index);
            return result;
        }
        
        public int CertIDCount {
            get {
                return GetCertIDCount();
            }
        }
        
        /// <summary>
        /// Plaintext size from the last write or loaded security info.
        /// </summary>
        public long DataSize {
            get {
                return FDataSize;
            }
        }
        
        /// <summary>
        /// First generic key; the getter may add an empty entry, see GetGenericEncryptionKey.
        /// </summary>
        public byte[] GenericEncryptionKey {
            get {
                return GetGenericEncryptionKey();
            }
            set {
                SetGenericEncryptionKey(value);
            }
        }
        
        /// <summary>
        /// The live list, not a copy; edits affect the next write and decryption.
        /// </summary>
        public TElByteArrayList GenericEncryptionKeys {
            get {
                return FGenericEncryptionKeys;
            }
        }
        
        public bool GenericEncryptionKeyUsed {
            get {
                return GetGenericEncryptionKeyUsed();
            }
        }
        
        /// <summary>
        /// Decrypted protected user data; set values are encrypted with the data key at the next
        /// write.
        /// </summary>
        public byte[] ProtectedUserData {
            get {
                return GetProtectedUserData();
            }
            set {
                SetProtectedUserData(value);
            }
        }
        
        /// <summary>
        /// Stored as given and written in the clear; any non-empty value forces format version 2.
        /// </summary>
        public byte[] UnprotectedUserData {
            get {
                return FUnprotectedUserData;
            }
            set {
                FUnprotectedUserData = value;
            }
        }
        
        public bool SignatureFound {
            get {
                return FSignatureFound;
            }
        }
        
        public TElMessageVerifier SignatureVerifier {
            get {
                return FSignatureVerifier;
            }
        }
        
        public int SignatureVerificationResult {
            get {
                return FSignatureVerificationResult;
            }
        }
        
        public bool ObjectIntegrityRecordAvailable {
            get {
                return FObjectIntegrityRecordAvailable;
            }
        }
        
        public bool MetadataIntegrityRecordAvailable {
            get {
                return FMetadataIntegrityRecordAvailable;
            }
        }
        
        /// <summary>
        /// Plaintext bytes per digest in extended mode; must be non-zero and divide write and read
        /// offsets.
        /// </summary>
        public long AuthBlockSize {
            get {
                return FAuthBlockSize;
            }
            set {
                FAuthBlockSize =  value;
            }
        }
        
        /// <summary>
        /// Digest algorithm for basic and extended authentication and for the trailer's metadata
        /// digest.
        /// </summary>
        public int AuthDigestAlgorithm {
            get {
                return FAuthDigestAlgInt;
            }
            set {
                FAuthDigestAlgInt = value;
            }
        }
        
        public TSBDSDigestLocation AuthDigestLocation {
            get {
                return FAuthDigestLocation;
            }
            set {
                FAuthDigestLocation = value;
            }
        }
        
        /// <summary>
        /// Bytes kept per block digest; it sets the raw layout of embedded and appended digests.
        /// </summary>
        public int AuthHashSize {
            get {
                return FAuthHashSize;
            }
            set {
                FAuthHashSize = value;
            }
        }
        
        public TSBDSDataAuthInfoType AuthInfoType {
            get {
                return FAuthInfoType;
            }
            set {
                FAuthInfoType = value;
            }
        }
        
        /// <summary>
        /// Length of the random MAC key made by GenerateKeyAndIV.
        /// </summary>
        public int AuthKeyLen {
            get {
                return FAuthKeyLen;
            }
            set {
                FAuthKeyLen = value;
            }
        }
        
        /// <summary>
        /// When true, generated or imported key material is kept for later writes instead of being
        /// used once.
        /// </summary>
        public bool CacheEncryptionKey {
            get {
                return FCacheEncryptionKey;
            }
            set {
                FCacheEncryptionKey = value;
            }
        }
        
        /// <summary>
        /// Cipher for the data, used in CTR mode; 28682 is the value for which no key material is
        /// needed.
        /// </summary>
        public int DataEncryptionAlgorithm {
            get {
                return FDataEncryptionAlgorithmInt;
            }
            set {
                FDataEncryptionAlgorithmInt = value;
            }
        }
        
        /// <summary>
        /// Assigning releases a previously owned handler; see SetEncodingHandler.
        /// </summary>
        public TElCustomDataStorageEncodingHandler EncodingHandler {
            get {
                return FEncodingHandler;
            }
            set {
                SetEncodingHandler(value);
            }
        }
        
        /// <summary>
        /// Recipients for the enveloped key handler on write, and the certificates pushed into
        /// handlers on read.
        /// </summary>
        public TElCustomCertStorage EncryptionCertificates {
            get {
                return FEncryptionCertificates;
            }
            set {
                SetEncryptionCertificates(value);
            }
        }
        
        /// <summary>
        /// Must be set before a write with certificates or generic keys; it is overwritten during
        /// decryption.
        /// </summary>
        public int KeyEncryptionAlgorithm {
            get {
                return FKeyEncryptionAlgorithm;
            }
            set {
                FKeyEncryptionAlgorithm = value;
            }
        }
        
        /// <summary>
        /// When set, the trailer is signed and must find a private key; on load, also the storage
        /// given to the verifier.
        /// </summary>
        public TElCustomCertStorage SigningCertificates {
            get {
                return FSigningCertificates;
            }
            set {
                SetSigningCertificates(value);
            }
        }
        
        public int SignatureHashAlgorithm {
            get {
                return FSignatureHashAlgorithm;
            }
            set {
                FSignatureHashAlgorithm = value;
            }
        }
        
        /// <summary>
        /// Added to GetMaxTrailerSize for callers that need more room.
        /// </summary>
        public int ExtraTrailerSpace {
            get {
                return FExtraTrailerSpace;
            }
            set {
                FExtraTrailerSpace = value;
            }
        }
        
        /// <summary>
        /// Raised for every verification attempt; the handler can set IgnoreAndContinue to verify
        /// again after a failure.
        /// </summary>
        public event TSBDataStorageSecHandlerSignatureFoundEvent OnSignatureFound {
            add {
                FOnSignatureFound += value;
            }
            remove {
                FOnSignatureFound -= value;
            }
        }
        
        /// <summary>
        /// Raised with the configured signer just before signing, so the caller can adjust it.
        /// </summary>
        public event TSBDataStorageSecHandlerSigningPreparedEvent OnSigningPrepared {
            add {
                FOnSigningPrepared += value;
            }
            remove {
                FOnSigningPrepared -= value;
            }
        }
        
        public class MetaClass : TElCustomDataStorageSecurityHandler.MetaClass {
            public static readonly TElDefaultDataStorageSecurityHandler.MetaClass Instance = new TElDefaultDataStorageSecurityHandler.MetaClass();
            protected  MetaClass() {
            }
            public override Type ActualType() {
                return typeof(TElDefaultDataStorageSecurityHandler);
            }
            public override object @new() {
                return new TElDefaultDataStorageSecurityHandler();
            }
        }
        public override TElCustomDataStorageSecurityHandler.MetaClass GetMetaClass() {
            return TElDefaultDataStorageSecurityHandler.MetaClass.Instance;
        }
        /// <summary>
        /// Reads SEQUENCE { AlgorithmIdentifier, OCTET hash }. Outputs are emptied first; the
        /// result is true only when the algorithm parses, though HashValue is set whenever the
        /// shape fits.
        /// </summary>
        private static bool CheckAlgAndHashValue(TElASN1CustomTag Tag, ref byte[] AlgID, ref byte[] HashValue) {
            TElASN1ConstrainedTag Tag2;
            byte[] Junk = null;
            bool result = false;
            AlgID = SBUtils.__Global.EmptyArray();
            HashValue = SBUtils.__Global.EmptyArray();
            if (!Tag.CheckType(48, true)) {
                return result;
            }
            Tag2 = ((TElASN1ConstrainedTag)Tag);
            if (Tag2.Count == 2 && Tag2.GetField(0).CheckType(48, true) && Tag2.GetField(1).CheckType(4, false)) {
                result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag2.GetField(0), ref AlgID, ref Junk, false) == 0;
                HashValue = ((TElASN1SimpleTag)Tag2.GetField(1)).Content;
            }
            return result;
        }
        
        /// <summary>
        /// Expands Secret into Bytes bytes: A = HMAC(Seed), then each round outputs HMAC(A || Seed)
        /// and sets A = HMAC(A), all keyed by Secret. The output is truncated to Bytes.
        /// </summary>
        private static byte[] DeriveKey(int Alg, byte[] Secret, byte[] Seed, int Bytes) {
            byte[] Result = default(byte[]);
            int SL;
            int NCS;
            int I;
            TElHMACKeyMaterial HMACKey;
            TElHashFunction HMAC;
            byte[] HMACResult;
            byte[] ResultPart;
            object h = null;

            HMACKey = null;
            HMAC = null;
            int k = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Alg);
            if (k == 32767) {
                throw new EElDataStorageSecurityHandlerError("Unsupported HMAC algorithm");
            }
            SL = TElHashFunction.GetDigestSizeBits(Alg, (TElCustomCryptoProvider) null) / 8;
            // Number of rounds, rounded up. Example: a 32-byte digest with Bytes 16 gives 1 round
            // and a 32-byte result cut to 16; Bytes 40 gives 2 rounds cut to 40.
            NCS = (Bytes - 1) / SL + 1;
            SBUtils.__Global.SetLength(ref Result, SL * NCS);
            HMACKey = new TElHMACKeyMaterial((TElCustomCryptoProvider) null);
            HMACKey.Key = Secret;
            HMAC = new TElHashFunction(k, HMACKey);
            HMAC.Update(Seed);
            HMACResult = HMAC.Finish();
            try {
                int i_forvar = NCS - 1;
                I = 0;
                if (I <= i_forvar) {
                    i_forvar = i_forvar + 1;
                    do {
                        HMAC.Reset();
                        HMAC.Update(HMACResult);
                        HMAC.Update(Seed);
                        ResultPart = HMAC.Finish();
                        SBUtils.__Global.SBMove(ResultPart, 0, Result, I * SL, SL);
                        SBUtils.__Global.ReleaseArray(ref ResultPart);
                        HMAC.Reset();
                        HMAC.Update(HMACResult);
                        HMACResult = HMAC.Finish();
                        I++;
                    }
                    while (I != i_forvar);
                }
                h = HMAC;
                SBUtils.__Global.FreeAndNil(ref h);
                HMAC = (TElHashFunction) h;
                h = HMACKey;
                SBUtils.__Global.FreeAndNil(ref h);
                HMACKey = (TElHMACKeyMaterial) h;
                SBUtils.__Global.SetLength(ref Result, Bytes);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref HMACResult);
            }
            return Result;
        }
        /// <summary>
        /// Adds SEQUENCE { OID, Value } to Parent; Value is already DER, so it is written without a
        /// new header. Sizes is not used here.
        /// </summary>
        private static void SaveUnsignedTrailerProperty(ref SizeHolder Sizes, TElASN1ConstrainedTag Parent, byte[] OID, byte[] Value) {
            TElASN1ConstrainedTag Property;
            TElASN1SimpleTag simpleTag_Injected;
            Property = ((TElASN1ConstrainedTag)Parent.GetField(Parent.AddField(true)));
            Property.TagId = 48;
            simpleTag_Injected = ((TElASN1SimpleTag)Property.GetField(Property.AddField(false)));
            simpleTag_Injected.TagId = 6;
            simpleTag_Injected.Content = OID;
            simpleTag_Injected = ((TElASN1SimpleTag)Property.GetField(Property.AddField(false)));
            simpleTag_Injected.WriteHeader = false;
            simpleTag_Injected.Content = Value;
        }
        
        /// <summary>
        /// Encodes SEQUENCE { AlgorithmIdentifier with empty parameters, OCTET hash }, the form
        /// CheckAlgAndHashValue reads; Sizes.Size serves as the two-pass length scratch.
        /// </summary>
        private static byte[] SaveAlgAndHashValue(ref SizeHolder Sizes, int DigestAlg, byte[] HashValue) {
            TElASN1ConstrainedTag AlgAndHashStruct = new TElASN1ConstrainedTag();
            TElASN1ConstrainedTag Tag;
            TElASN1SimpleTag simpleTag_Injected;
            byte[] Result = default(byte[]);
            try {
                AlgAndHashStruct.TagId = 48;
                Tag = ((TElASN1ConstrainedTag)AlgAndHashStruct.GetField(AlgAndHashStruct.AddField(true)));
                Tag.TagId = 48;
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Tag, SBConstants.__Global.GetOIDByAlgorithm(DigestAlg), SBUtils.__Global.EmptyArray(), 0, true);
                simpleTag_Injected = ((TElASN1SimpleTag)AlgAndHashStruct.GetField(AlgAndHashStruct.AddField(false)));
                simpleTag_Injected.TagId = 4;
                simpleTag_Injected.Content = SBUtils.__Global.CloneArray(HashValue);
                Sizes.Size = 0;
                AlgAndHashStruct.SaveToBuffer(ref Result, 0, ref Sizes.Size);
                SBUtils.__Global.SetLength(ref Result, Sizes.Size);
                AlgAndHashStruct.SaveToBuffer(ref Result, 0, ref Sizes.Size);
                SBUtils.__Global.SetLength(ref Result, Sizes.Size);
            }
            finally {
                object o = AlgAndHashStruct;
                SBUtils.__Global.FreeAndNil(ref o);
                AlgAndHashStruct = (TElASN1ConstrainedTag) o;
            }
            return Result;
        }
        /// <summary>
        /// Holds a length by reference for the two-pass encoding in SaveAlgAndHashValue.
        /// </summary>
        private struct SizeHolder {
             public int Size;
        }
    }
}
