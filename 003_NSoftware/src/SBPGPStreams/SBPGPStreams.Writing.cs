/*
 * Encrypts and ASCII-armors OpenPGP data as two stream stages fed by DataAvailable calls. The
 * encrypting stream's Initialize first writes the session-key packets: one per passphrase and one
 * per usable public key or subkey in the keyring. It then sets up the symmetric cipher, encrypts a
 * random prefix into the internal buffer and starts an asynchronous symmetrically encrypted
 * entity. Each later DataAvailable reads up to 65536 bytes, encrypts them into that buffer and
 * pumps the entity, which pulls bytes back through OnEntityRead and emits packet bytes through
 * OnEntityWrite. The armoring stream writes a header block, base64-encodes each block while
 * chaining a CRC, and on the last chunk writes the checksum line and footer.
 */
using System;
using System.Collections.Generic;
using static SBRandom.__Global;
using static SBUtils.__Global;
using static SBPGPUtils.__Global;
using static SBPGPMD.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBPGPConstants.__Global;
using static SBEncoding.__Global;
using SBPGPEntities;
using SBPGPKeys;
using SBLists;
using System.Security.Cryptography;
using System.Collections;
using SBBlowfish;
using SBCrypto;
using SBDH;
using SBDSA;
using SBIDEACipher;
using SBMD;
using SBMDC2;
using SBPBES;
using SBPGPCRC;
using SBPGPCommunityTrust;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPGlobals;
using SBPGPKDFs;
using SBPGPMD;
using SBPGPTrustLists;
using SBPGPUtils;
using SBRC2;
using SBPGPFileEntityUtils;
using SBRSA;
using SBRandom;
using SBRijndael;
using SBSHA;
using SBStringUtils;
using SBX509;
using SBStringList;
using SBUtils;
using SBHashFunction;
using SBSymmetricCrypto;
using SBPGPCustomKeyUtils;
using SBHuffman;
using SBGOST;
using SBTigerHash;
using SBECDSA;
using SBPGPS2K;
using SBEncoding;
using SBStreams;
using SBConstants;
using SBStrUtils;

namespace SBPGPStreams 
{
    using TElPGPCustomPublicKey = SBPGPKeys.TElPGPCustomPublicKey;
    using TElPGPPublicKeyEncryptedSessionKeyEntity = SBPGPEntities.TElPGPPublicKeyEncryptedSessionKeyEntity;
    using TElPGPSymmetricallyEncrypted = SBPGPEntities.TElPGPSymmetricallyEncrypted;
    using TSBPGPReadEvent = SBPGPEntities.TSBPGPReadEvent;
    using TSBPGPWriteEvent = SBPGPEntities.TSBPGPWriteEvent;
    using TElPGPSymmetricKeyEncryptedSessionKeyEntity = SBPGPEntities.TElPGPSymmetricKeyEncryptedSessionKeyEntity;
    using TElPGPPublicKey = SBPGPKeys.TElPGPPublicKey;
    using TElHashFunction = SBHashFunction.TElHashFunction;
    using TElPGPKeyring = SBPGPKeys.TElPGPKeyring;
    using TElSymmetricCrypto = SBSymmetricCrypto.TElSymmetricCrypto;
    using TSBPGPEncryptedSymmetricKey = SBPGPUtils.TSBPGPEncryptedSymmetricKey;
    using TSBPGPProtectionType = SBPGPConstants.TSBPGPProtectionType;
    using TElStringList = SBStringList.TElStringList;
    using TSBPGPTemporaryStreamEvent = SBPGPEntities.TSBPGPTemporaryStreamEvent;
    using TElPGPStreamingEntity = SBPGPEntities.TElPGPStreamingEntity;

    using TSBEOLMarker = SBTypes.TSBEOLMarker;
    public class TElPGPEncryptingStream : TElPGPStream
    {
        
        /// <summary>
        /// Recipient source; when null, only passphrases can protect the session key.
        /// </summary>
        protected internal TElPGPKeyring FKeyring;
        
        /// <summary>
        /// Passphrases, each producing its own symmetric-key session-key packet during Initialize.
        /// </summary>
        protected internal TElStringList FPassphrases;
        
        /// <summary>
        /// Asynchronous entity that wraps the ciphertext into a packet; created in Initialize and
        /// freed in NFinalize, which sets it to null.
        /// </summary>
        protected internal TElPGPSymmetricallyEncrypted FSymEnc;
        
        /// <summary>
        /// Input chunk buffer, sized 65536 to match the read size DataAvailable requests.
        /// </summary>
        protected internal byte[] FReadBuffer;
        
        protected internal bool FIntegrityProtected;
        
        /// <summary>
        /// Cipher for the bulk data and the session key; the passphrase path stores it as the first
        /// byte of the encrypted key.
        /// </summary>
        protected internal int FAlgorithm;
        
        protected internal int FPassphraseAlgorithm;
        
        protected internal TSBPGPProtectionType FProtection;
        
        /// <summary>
        /// Bulk-data cipher, created in Initialize with the session key and then advanced by every
        /// EncryptUpdate call.
        /// </summary>
        protected internal TElSymmetricCrypto FEncryptionCrypto;
        
        /// <summary>
        /// Running hash over the plaintext, used only when integrity protection is on, and finished
        /// by FlushMDC.
        /// </summary>
        protected internal TElHashFunction FHashFunction;
        
        /// <summary>
        /// Writes every session-key packet, then prepares the cipher and the encrypted prefix, and
        /// starts FSymEnc; it must run before any ProcessBlock call, which depends on
        /// FEncryptionCrypto. The counter num tallies the packets written, and an exception is
        /// raised if it stays zero.
        /// </summary>
        protected internal override void Initialize()
        {
            var self = this;
            var num = new int();
            var SessionKey = new byte[]{};
            byte[] PassphraseKey = null, tmpDWORD = null;
            object obj;
            int outSize;
            try
            {
                num = 0;
                // With no keyring and no passphrases there is nothing to protect the session key,
                // so the stream fails before writing anything.
                if ((FKeyring == null) && (FPassphrases.Count == 0))
                {
                    throw new EElPGPEncryptionStreamException("No suitable OpenPGP public key for encryption found");
                }
                
                // secret key encryption
                var reallySecret = (FPassphrases.Count == 1) && (FKeyring == null);
                SBRndSeedTime();
                // A zero protection value is replaced by ptLow, so the switch below always meets a
                // known case.
                if (FProtection == 0)
                {
                    FProtection = TSBPGPProtectionType.ptLow;
                }
                // With a single passphrase and no keyring, the key derived from that passphrase
                // becomes the session key, so no random key is generated here.
                if (!reallySecret)
                {
                    var keySize = SKGetKeySize(FAlgorithm);
                    SetLength(ref SessionKey /* out */, keySize);
                    SBRndGenerate(ref SessionKey, keySize);
                }

                FState = TSBPGPStreamState.stsInProgress;
                {
                    // Handles passphrases in list order, one packet each; with an empty list the
                    // guard below skips the loop.
                    var lastPassphrase = FPassphrases.Count - 1;
                    var passIndex = 0;
                    if (passIndex <= lastPassphrase)
                    {
                        do
                        {
                            var SKESKEntity = new TElPGPSymmetricKeyEncryptedSessionKeyEntity();
                            try
                            {
                                SKESKEntity.OldPacket = FUseOldPackets;
                                // In the single-passphrase case the packet names the data cipher,
                                // because the derived key is used for the data directly; otherwise
                                // it names the cipher that wraps the session key.
                                SKESKEntity.SymmetricAlgorithm = reallySecret ? FAlgorithm : FPassphraseAlgorithm;
                                // ptNormal and ptHigh draw a fresh random 8-byte salt for each
                                // packet, so two identical passphrases still yield different
                                // derived keys; ptHigh also sets an iteration count.
                                switch (FProtection)
                                {
                                    case TSBPGPProtectionType.ptLow:
                                        {
                                            SKESKEntity.S2K.S2KType = 0;
                                            SKESKEntity.S2K.HashAlgorithm = 2;
                                            break;
                                        }
                                    case TSBPGPProtectionType.ptNormal:
                                        {
                                            SKESKEntity.S2K.S2KType = 1;
                                            SetLength(ref tmpDWORD /* out */, 8);
                                            SBRndGenerate(tmpDWORD /* out */, 0, 8);
                                            SKESKEntity.S2K.Salt = CloneArray(tmpDWORD);
                                            break;
                                        }
                                    case TSBPGPProtectionType.ptHigh:
                                        {
                                            SKESKEntity.S2K.S2KType = 3;
                                            SetLength(ref tmpDWORD /* out */, 8);
                                            SBRndGenerate(tmpDWORD /* out */, 0, 8);
                                            SKESKEntity.S2K.Salt = CloneArray(tmpDWORD);
                                            SKESKEntity.S2K.Count = 96;
                                            break;
                                        }
                                }
                                // Set after the switch, so every protection level ends up with the
                                // same hash algorithm value, including ptLow.
                                SKESKEntity.S2K.HashAlgorithm = 2;

                                if (reallySecret)
                                {
                                    // No encrypted key is stored in this case; the reader
                                    // re-derives the session key from the passphrase and the S2K
                                    // parameters.
                                    SKESKEntity.EncryptedKey = EmptyArray();
                                    SessionKey = SKESKEntity.S2K.GetSymmetricKey(FPassphrases[0], SKGetKeySize(FAlgorithm));
                                }
                                else
                                {
                                    PassphraseKey = SKESKEntity.S2K.GetSymmetricKey(
                                        FPassphrases[passIndex], SKGetKeySize(FPassphraseAlgorithm));
                                    SKESKEntity.EncryptedKey = EncryptSessionKeyWithPassphrase(SessionKey, PassphraseKey);
                                    // Zeroes the derived wrapping key as soon as it has been used,
                                    // so it is not left in memory for later iterations.
                                    FillChar(PassphraseKey /* out */, ConstLength(PassphraseKey), (byte)0, 0);
                                }

                                SKESKEntity.OnWrite += OnEntityWrite;
                                SKESKEntity.AsyncMode = false;
                                // Synchronous save: the packet bytes go out immediately through
                                // OnEntityWrite, ahead of the encrypted data.
                                SKESKEntity.Save(null, null);
                            }
                            finally
                            {
                                obj = SKESKEntity;
                                FreeAndNil(ref obj);
                            }

                            // Counts each written packet so that the check after both loops can
                            // tell whether any recipient was served.
                            num++;
                        }
                        while (++passIndex != lastPassphrase + 1);
                    }
                } // for
                // secret key encryption

                // encrypt the session key with public key, if needed
                if (!reallySecret && FKeyring != null)
                {
                    // Builds algorithm byte, session key and a 2-byte checksum; a 16-byte key
                    // gives 19 bytes in total, and this one buffer is shared by every public-key
                    // packet.
                    SetLength(ref tmpDWORD /* out */, ConstLength(SessionKey) + 3);
                    tmpDWORD[0] = (byte)FAlgorithm;
                    SBMove(SessionKey, 0, tmpDWORD, 1, ConstLength(SessionKey));

                    // The sum of the key bytes wraps at 65536 and is stored big-endian; for
                    // example, key bytes FF 02 sum to 0x0101 and give the trailer bytes 01 01.
                    ushort checksum = 0;
                    if (SessionKey != null)
                        for (int i = 0; i < SessionKey.Length; i++)
                            checksum += SessionKey[i];
                    
                    tmpDWORD[ConstLength(tmpDWORD) - 2] = (byte)(checksum >> 8);
                    tmpDWORD[ConstLength(tmpDWORD) - 1] = (byte)(checksum & 0xff);

                    var pubKeys = new SBLists.ArrayList();
                    try
                    {
                        {
                            var lastKey = FKeyring.PublicCount - 1;
                            var keyIndex = 0;
                            if (keyIndex <= lastKey)
                            {
                                do
                                {
                                    // Clears pubKeys and refills it with this key's usable primary
                                    // and subkeys, so one keyring entry can produce several
                                    // packets or none.
                                    GetUsefulPGPPublicKeys(FKeyring[keyIndex], pubKeys);

                                    {
                                        var lastUseful = pubKeys.Count - 1;
                                        var k = 0;
                                        if (k <= lastUseful)
                                        {
                                            do
                                            {
                                                // The list holds only keys added by
                                                // GetUsefulPGPPublicKeys, all of which are
                                                // TElPGPCustomPublicKey descendants, so this cast
                                                // yields a key.
                                                var crPubKey = pubKeys[k] as TElPGPCustomPublicKey;
                                                TElPGPPublicKeyEncryptedSessionKeyEntity PKESKEntity;
                                                PKESKEntity = new TElPGPPublicKeyEncryptedSessionKeyEntity();
                                                try
                                                {
                                                    PKESKEntity.OldPacket = FUseOldPackets;
                                                    PKESKEntity.KeyID = crPubKey.KeyID();
                                                    PKESKEntity.PublicKeyAlgorithm = crPubKey.PublicKeyAlgorithm;
                                                    PKESKEntity.EncryptedKey = EncryptSessionKeyWithPublicKey(tmpDWORD, crPubKey);

                                                    PKESKEntity.OnWrite += OnEntityWrite;
                                                    PKESKEntity.AsyncMode = false;
                                                    PKESKEntity.Save(null, null);
                                                }
                                                finally
                                                {
                                                    obj = PKESKEntity;
                                                    FreeAndNil(ref obj);
                                                }

                                                num++;
                                            }
                                            while (++k != lastUseful + 1);
                                        }
                                    } // for
                                }
                                while (++keyIndex != lastKey + 1);
                            }
                        } // for
                    }
                    finally
                    {
                        obj = pubKeys;
                        FreeAndNil(ref obj);
                    }
                } // if (!reallySecret && (FKeyring != null))

                // Reached when passphrases were absent and no keyring key or subkey passed the
                // algorithm and Enabled checks.
                if (num == 0)
                {
                    throw new EElPGPEncryptionStreamException("No suitable OpenPGP public key for encryption found");
                }

                // From here num is the cipher block size and no longer the packet count.
                num = SKGetBlockSize(FAlgorithm);
                SetLength(ref tmpDWORD /* out */, num);
                FillChar(tmpDWORD /* out */, ConstLength(tmpDWORD), (byte)0, 0);
                if (FEncryptionCrypto != null)
                {
                    SymmetricFinalize(ref FEncryptionCrypto);
                }
                // Starts the cipher with the session key and an all-zero IV; the random prefix
                // encrypted next provides the randomness.
                SymmetricInitialize(FAlgorithm, ref FEncryptionCrypto, SessionKey, tmpDWORD);
                // The session key is already inside the cipher, so the key bytes are wiped; the
                // array is then reused as the prefix output buffer.
                FillChar(SessionKey /* out */, ConstLength(SessionKey), (byte)0, 0);
                // Fills one block of random bytes that form the start of the prefix.
                SBRndGenerate(ref tmpDWORD, num); /* initial IV */
                SetLength(ref tmpDWORD /* out */, num + 2);
                // Repeats the last two random bytes after the block; with a 16-byte block, bytes
                // 14 and 15 are copied to 16 and 17, giving 18 prefix bytes.
                tmpDWORD[num] = tmpDWORD[num - 2];
                tmpDWORD[num + 1] = tmpDWORD[num - 1];
                
                // Without integrity protection, the prefix is encrypted in one call, and then the
                // IV is reset from the ciphertext before the data follows.
                if (!FIntegrityProtected)
                {
                    /* encrypt the initial IV */
                    outSize = num + 2;
                    SetLength(ref SessionKey /* out */, outSize);
                    FEncryptionCrypto.Encrypt(tmpDWORD, 0, num + 2, ref SessionKey, 0, ref outSize);
                    // The new IV is the num ciphertext bytes starting at offset 2, and
                    // reinitialising makes the data encryption continue from that point.
                    FEncryptionCrypto.KeyMaterial.IV = SBCopy(SessionKey, 2, num);
                    FEncryptionCrypto.InitializeEncryption();
                }
                else
                {
                    /* get and encrypt the initial IV */
                    FEncryptionCrypto.InitializeEncryption();
                    outSize = num + 2;
                    SetLength(ref SessionKey /* out */, outSize);
                    // With integrity protection, the prefix and the data form one continuous
                    // cipher stream, so EncryptUpdate is used without any resync.
                    FEncryptionCrypto.EncryptUpdate(tmpDWORD, 0, num + 2, ref SessionKey, 0, ref outSize);
                    if (FHashFunction != null)
                    {
                        MDFinalize(ref FHashFunction);
                    }
                    // A fresh hash is started and fed the plaintext prefix, so the trailer digest
                    // covers the prefix followed by all the data.
                    MDInitialize(ref FHashFunction, 2);
                    FHashFunction.Update(tmpDWORD, 0, num + 2);
                }

                // The encrypted prefix is queued first in the internal buffer, so FSymEnc reads it
                // before any data bytes.
                WriteToInternalBuffer(SessionKey, 0, outSize);
                // Frees any entity left from an earlier Initialize before creating a new one.
                obj = FSymEnc;
                FreeAndNil(ref obj);
                FSymEnc = (TElPGPSymmetricallyEncrypted)obj;
                FSymEnc = new TElPGPSymmetricallyEncrypted();
                FSymEnc.OldPacket = FUseOldPackets;
                FSymEnc.OnRead += OnEntityRead;
                FSymEnc.OnWrite += OnEntityWrite;
                FSymEnc.OnFinish += OnEntityFinish;
                FSymEnc.OnTemporaryStream += OnEntityTempStream;
                FSymEnc.IntegrityProtected = FIntegrityProtected;
                // In async mode, Save does not consume everything at once; the entity pulls
                // ciphertext through OnEntityRead each time ProcessBlock calls DataAvailable on
                // it.
                FSymEnc.AsyncMode = true;
                FSymEnc.OldPacket = UseOldPackets;
                // Fixed-length writing follows the old-packet setting, the same flag that sets
                // OldPacket on the line above.
                FSymEnc.WriteFixedLength = UseOldPackets;
                FSymEnc.Save(null, null);
                FState = TSBPGPStreamState.stsProcessing;
            }
            finally
            {
                ReleaseArrays(ref SessionKey, ref tmpDWORD);
            }
        }
        
        /// <summary>
        /// Encrypts one input chunk, queues the ciphertext, adds the integrity trailer on the last
        /// chunk, and then drives FSymEnc until the queue is empty.
        /// </summary>
        protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
        {
            var self = this;
            var BufferSize = Size;
            // The temp buffer only grows, and it is reused across calls; BufferSize also serves as
            // the capacity passed to EncryptUpdate.
            if (FTempBufferSize < BufferSize)
            {
                SetLength(ref FTempBuffer, BufferSize);
                FTempBufferSize = (uint)BufferSize;
            }
            if (FIntegrityProtected)
            {
                // The plaintext is hashed before it is encrypted, so the digest covers what the
                // reader will see after decrypting.
                FHashFunction.Update(Buffer, 0, Size);
            }
            FEncryptionCrypto.EncryptUpdate(Buffer, 0, Size, ref FTempBuffer, 0, ref BufferSize);
            WriteToInternalBuffer(FTempBuffer, 0, BufferSize);
            // The trailer is added only after the last chunk's ciphertext is queued, so it lands
            // after all the data in the same cipher stream.
            if (FLastChunk && FIntegrityProtected)
            {
                self.FlushMDC();
            }
            // Keeps the entity reading until the queue is drained, or until OnEntityFinish has
            // freed FSymEnc through NFinalize.
            if (FSymEnc != null)
            {
                bool done;
                do
                {
                    FSymEnc.DataAvailable();
                    done = (ConstLength(FBuffer) == 0) || (FSymEnc == null);
                }
                while (!done);
            }
        }
        
        /// <summary>
        /// Frees the entity and sets FSymEnc to null, which ends the pumping loop in ProcessBlock.
        /// </summary>
        protected internal override void NFinalize()
        {
            object obj = FSymEnc;
            FreeAndNil(ref obj);
            FSymEnc = (TElPGPSymmetricallyEncrypted)obj;
        }
        
        /// <summary>
        /// Builds the 22-byte integrity trailer (2 header bytes plus a 20-byte digest), encrypts it
        /// with the ongoing cipher, and pumps the entity until everything is consumed.
        /// </summary>
        protected internal void FlushMDC()
        {
            var self = this;

            byte[] tmp = new byte[]{};
            byte[] outBuffer = new byte[]{};
            byte[] mdcBuffer = new byte[]{};

            try
            {
                // The trailer is 22 bytes: two header bytes followed by up to 20 digest bytes.
                SetLength(ref tmp /* out */, 22);
                SetLength(ref outBuffer /* out */, 22);
                SetLength(ref mdcBuffer /* out */, 0);
                tmp[0] = 0xd3;
                tmp[1] = 0x14;
                // The two header bytes are fed into the hash before the digest is taken, so the
                // digest covers them too.
                FHashFunction.Update(tmp, 0, 2);
                TElHashFunction LHash;
                // The digest is finished on a clone, which leaves FHashFunction itself unfinished,
                // so Destroy can still finalize it.
                LHash = FHashFunction.Clone();
                mdcBuffer = MDFinalize(ref LHash);
                // Copies at most 20 digest bytes into offset 2; a shorter digest leaves the
                // remaining bytes zero.
                SBMove(mdcBuffer,
                    0, tmp, 2, (int)Min(20, ConstLength(mdcBuffer)));
                FHashFunction.Update(tmp, 0, 2);
                // now enqueue the 16#D3# 16#14# tag and the resulting hash to the entity
                var outSize = ConstLength(outBuffer);
                // Continues the same cipher stream as the data, so the trailer decrypts only in
                // sequence after it.
                FEncryptionCrypto.EncryptUpdate(tmp, 0, ConstLength(tmp), ref outBuffer, 0, ref outSize);
                // first copy the header to the internal buffer
                self.WriteToInternalBuffer(outBuffer, 0, outSize);
                // and then keep writing until all is on its place
                while (ConstLength(FBuffer) > 0)
                {
                    // FLastChunk is already set, so OnEntityRead reports Last once the queue
                    // empties, letting the entity finish.
                    FSymEnc.DataAvailable();
                }
            }
            finally
            {
                ReleaseArrays(ref tmp, ref outBuffer, ref mdcBuffer);
            }
        }
        
        /// <summary>
        /// Pull callback for FSymEnc that hands over the front of the internal buffer and shifts
        /// the remaining bytes down.
        /// </summary>
        protected internal void OnEntityRead(object Sender, object UserData, ref byte[] Buffer, int MaxSize, 
            ref int Written, ref bool Last)
        {
            // For example, with 100 bytes queued and MaxSize 64, 64 bytes are handed over and 36
            // stay queued.
            Written = (int)Min(ConstLength(FBuffer), MaxSize);
            SBMove(FBuffer, 0, Buffer, 0, Written);
            SBMove(FBuffer, Written, FBuffer, 0, ConstLength(FBuffer) - Written);
            SetLength(ref FBuffer /* out */, ConstLength(FBuffer) - Written);
            // Reports the end only when the queue is empty and the input chunk was the last one;
            // partial drains always report false.
            if (ConstLength(FBuffer) == 0)
            {
                Last = FLastChunk;
            }
            else
            {
                Last = false;
            }
        }
        
        /// <summary>
        /// Every packet byte produced by the entities goes straight to this stream's output.
        /// </summary>
        protected internal void OnEntityWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
        {
            var self = this;
            self.WriteToOutput(Buffer, Index, Size);
        }
        
        /// <summary>
        /// Called when the entity completes: the stream is marked finished, the entity is released,
        /// and the next stage is notified to read.
        /// </summary>
        protected internal void OnEntityFinish(object Sender)
        {
            FState = TSBPGPStreamState.stsFinished;
            NFinalize();
            if (FOnFinish != null)
            {
                FOnFinish(this);
            }
            if (FPassTo != null)
            {
                FPassTo.DataAvailable();
            }
        }
        
        #region Properties
        protected internal void SetKeyring(TElPGPKeyring Value)
        {
            FKeyring = Value;
        }
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Defaults: no integrity protection, ptNormal protection, the same cipher value for data
        /// and passphrase wrapping, and a 64 KiB read buffer.
        /// </summary>
        public TElPGPEncryptingStream() : base()
        {
            FPassphrases = new TElStringList();
            FSymEnc = null;
            FIntegrityProtected = false;
            FAlgorithm = 3;
            FPassphraseAlgorithm = 3;

            FProtection = TSBPGPProtectionType.ptNormal;
            FHashFunction = null;
            FEncryptionCrypto = null;
            SetLength(ref FReadBuffer, 65536);
        }

        /// <summary>
        /// Releases the cipher, the hash, the entity and the passphrase list before the base
        /// cleanup; the keyring is only unreferenced, not freed.
        /// </summary>
        public override void Destroy()
        {
            if (FEncryptionCrypto != null)
                SymmetricFinalize(ref FEncryptionCrypto);
            if (FHashFunction != null)
                MDFinalize(ref FHashFunction);
            object obj = FSymEnc;
            FreeAndNil(ref obj);
            FSymEnc = (TElPGPSymmetricallyEncrypted)obj;
            obj = FPassphrases;
            FreeAndNil(ref obj);
            FPassphrases = (TElStringList)obj;
            ReleaseArray(ref FReadBuffer);
            FKeyring = null;
            base.Destroy();
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Once the stream is finished, further calls do nothing; otherwise it reads up to 65536
        /// bytes and processes them.
        /// </summary>
        public override void DataAvailable()
        {
            var self = this;
            var Last = false;
            if (FState != TSBPGPStreamState.stsFinished)
            {
                var Written = self.ReadFromInput(ref FReadBuffer, 65536, ref Last);
                // The flag must be set before ProcessBlock, which reads it to decide whether to
                // append the trailer and signal the end.
                FLastChunk = Last;
                ProcessBlock(FReadBuffer, 0, Written);
            }
        }
        #endregion
        
        #region Properties
        public TElPGPKeyring Keyring
        {
            get
            {
                return FKeyring;
            }
            set
            {
                var self = this;
                self.SetKeyring(value);
            }
        }

        /// <summary>
        /// Passphrases must be added before Initialize runs, because it reads the count and the
        /// entries only once.
        /// </summary>
        public TElStringList Passphrases => FPassphrases;

        public bool IntegrityProtected
        {
            get
            {
                return FIntegrityProtected;
            }
            set
            {
                FIntegrityProtected = value;
            }
        }

        public int Algorithm
        {
            get
            {
                return FAlgorithm;
            }
            set
            {
                FAlgorithm = value;
            }
        }

        public int PassphraseAlgorithm
        {
            get
            {
                return FPassphraseAlgorithm;
            }
            set
            {
                FPassphraseAlgorithm = value;
            }
        }

        public TSBPGPProtectionType Protection
        {
            get
            {
                return FProtection;
            }
            set
            {
                FProtection = value;
            }
        }
        #endregion
        
        /// <summary>
        /// Singleton class descriptor, created in the static constructor, that reports the stream
        /// type and constructs new instances.
        /// </summary>
        public new class MetaClass : TElPGPStream.MetaClass
        {
            public new static readonly MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                
                Instance = new MetaClass();
            }
            public override System.Type ActualType() => typeof(TElPGPEncryptingStream);
            public object @new() => new TElPGPEncryptingStream();
        }
        
        public override TElPGPStream.MetaClass GetMetaClass() => TElPGPEncryptingStream.MetaClass.Instance;
        
        /// <summary>
        /// Returns the algorithm byte followed by the session key, encrypted with the
        /// passphrase-derived key and a zero IV; a 16-byte key gives 17 output bytes.
        /// </summary>
        public byte[] EncryptSessionKeyWithPassphrase(byte[] SessionKey, byte[] PassphraseKey)
        {
            var OutBuffer = new byte[]{};
            TElSymmetricCrypto encrypt_crypto = null;
            byte[] SBTmpEncIV__enc = null;
            byte[] ret = null;
            int Size;
            try
            {
                // The zero IV is one block long for the passphrase cipher, which may differ in
                // block size from the data cipher.
                SetLength(ref SBTmpEncIV__enc /* out */, SKGetBlockSize(FPassphraseAlgorithm));
                FillChar(SBTmpEncIV__enc /* out */, ConstLength(SBTmpEncIV__enc), (byte)0, 0);
                SymmetricInitialize(FPassphraseAlgorithm, ref encrypt_crypto, PassphraseKey, SBTmpEncIV__enc);
                // If no cipher object was created, ret stays null, and that null becomes the
                // stored encrypted key.
                if (encrypt_crypto != null)
                {
                    SetLength(ref OutBuffer /* out */, ConstLength(SessionKey) + 1);
                    OutBuffer[0] = (byte)FAlgorithm;
                    SBMove(SessionKey, 0, OutBuffer, 1, ConstLength(OutBuffer) - 1);
                    Size = ConstLength(OutBuffer);
                    SetLength(ref ret /* out */, Size);
                    encrypt_crypto.Encrypt(OutBuffer, 0, Size, ref ret, 0, ref Size);
                    SymmetricFinalize(ref encrypt_crypto);
                }
                else
                    Size = 0;
            }
            finally
            {
                ReleaseArrays(ref OutBuffer, ref SBTmpEncIV__enc);
            }
            return ret;
        }
        
        /// <summary>
        /// Delegates entirely to the key; the caller passes the prepared buffer of algorithm byte,
        /// key and checksum.
        /// </summary>
        public TSBPGPEncryptedSymmetricKey EncryptSessionKeyWithPublicKey(byte[] SessionKey, TElPGPCustomPublicKey Key)
        {
            var ret = Key.Encrypt(SessionKey);
            return ret;
        }
        
        /// <summary>
        /// Returns the primary key if its algorithm can encrypt and it is enabled, otherwise the
        /// first such subkey in index order, or null.
        /// </summary>
        public TElPGPCustomPublicKey GetEncryptionKey(TElPGPPublicKey Key)
        {
            int i;
            TElPGPCustomPublicKey ret;
            if (IsPublicKeyEncryptionAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
            {
                ret = Key;
            }
            else
            {
                /* need to look for subkeys then */
                ret = null;
                {
                    var lastSubkey = Key.SubkeyCount - 1;
                    i = 0;
                    if (i <= lastSubkey)
                    {
                        do {
                            if (IsPublicKeyEncryptionAlgorithm(Key[i].PublicKeyAlgorithm) && Key[i].Enabled)
                            {
                                ret = Key[i];
                                break;
                            }
                        }
                        while (++i != lastSubkey + 1);
                    }
                } // for
            }
            return ret;
        }
        
        /// <summary>
        /// Unlike GetEncryptionKey, this collects every qualifying key: the primary and then each
        /// qualifying subkey in index order; the list is cleared first, so an unusable key leaves
        /// it empty.
        /// </summary>
        public void GetUsefulPGPPublicKeys(TElPGPPublicKey Key, SBLists.ArrayList List)
        {
            int i;
            List.Clear();
            if (IsPublicKeyEncryptionAlgorithm(Key.PublicKeyAlgorithm) && Key.Enabled)
            {
                List.Add(Key);
            }
            {
                var lastSubkey = Key.SubkeyCount - 1;
                i = 0;
                if (i <= lastSubkey)
                {
                    do {
                        if (IsPublicKeyEncryptionAlgorithm(Key[i].PublicKeyAlgorithm) && Key[i].Enabled)
                        {
                            List.Add(Key[i]);
                        }
                    }
                    while (++i != lastSubkey + 1);
                }
            } // for
        }
    } // class TElPGPEncryptingStream

    /// <summary>
    /// Wraps input in armor: a header line plus optional header lines, then base64 body lines, then
    /// a checksum line and a footer line.
    /// </summary>
    public class TElPGPArmoringStream : TElPGPStream
    {
        protected internal TSBBase64Context FContext;
        
        /// <summary>
        /// Characters per base64 line; Initialize rounds it up to a multiple of 4.
        /// </summary>
        protected internal int FLineLength;
        
        protected internal string FHeader;

        protected internal byte[] FSpool;

        /// <summary>
        /// CRC chained across every ProcessBlock call over the raw, unencoded bytes.
        /// </summary>
        protected internal uint FCRC;
        
        protected internal TElStringList FHeaders;
        
        /// <summary>
        /// Writes the header block and the header lines, then resets the CRC and the encoder; it
        /// must run before the first ProcessBlock.
        /// </summary>
        protected internal override void Initialize()
        {
            var self = this;

            var i = new int();
            byte[] tmpDW = null;

            try
            {
                SetLength(ref FSpool /* out */, 0);

                // Rounds up so that each line holds whole 4-character groups; for example, 65
                // becomes 68, while 64 stays 64.
                while ((FLineLength & 3) != 0)
                    FLineLength++;

                // Header line: five dashes, the begin text, the Boundary string and five dashes
                // again.
                self.WriteToOutput(FiveDashesByteArray, 0, ConstLength(FiveDashesByteArray));
                self.WriteToOutput(BEGIN_LINE, 0, ConstLength(BEGIN_LINE));
                tmpDW = StrToUTF8(FHeader);
                {
                    var stream = this;
                    stream.WriteToOutput(tmpDW, 0, ConstLength(tmpDW));
                };
                self.WriteToOutput(FiveDashesByteArray, 0, ConstLength(FiveDashesByteArray));
                self.WriteToOutput(CRLFByteArray, 0, ConstLength(CRLFByteArray));

                // If the library is demonstration
                if (GetTimeLen() != 1)
                    FHeaders.Add(@"Generator: SecureBlackbox. This is a TIME-LIMITED version that will expire in " +
                        $"{GetRemainingDays()} days.");

                // Puts headers if any in the stream.
                {
                    // Each header string is written as UTF-8 on its own CRLF-terminated line.
                    var lastHeader = FHeaders.Count - 1;
                    i = 0;
                    if (i <= lastHeader)
                    {
                        do
                        {
                            tmpDW = StrToUTF8(FHeaders[i]);
                            {
                                var stream = this;
                                stream.WriteToOutput(tmpDW, 0, ConstLength(tmpDW));
                            };
                            self.WriteToOutput(CRLFByteArray, 0, ConstLength(CRLFByteArray));
                        }
                        while (++i != lastHeader + 1);
                    }
                } // for
                // A blank line separates the headers from the base64 body.
                self.WriteToOutput(CRLFByteArray, 0, ConstLength(CRLFByteArray));

                FState = TSBPGPStreamState.stsInProgress;
                // Starting value for the CRC24 chain; each ProcessBlock passes the previous result
                // back in.
                FCRC = 0xb704ce;
                // The encoder is set up with the adjusted line length and CRLF line ends, so line
                // breaking happens inside the encoder.
                B64InitializeEncoding(ref FContext, FLineLength, TSBEOLMarker.emCRLF, true);
            }
            finally
            {
                ReleaseArray(ref tmpDW);
            }
        }
        
        /// <summary>
        /// Updates the CRC with the raw bytes and writes whatever base64 text the encoder has
        /// produced; leftover bytes stay in the encoder context.
        /// </summary>
        protected internal override void ProcessBlock(byte[] Buffer, int Index, int Size)
        {
            var self = this;
            int t;
            byte[] buff = new byte[]{};
            try
            {
                // The checksum covers the original bytes, not the base64 text.
                FCRC = CRC24(Buffer, Index, Size, FCRC);
                t = 0;
                B64Encode(ref FContext, Buffer, Index, Size, ref buff, 0, ref t);
                if (t > 0) /* there is some data encoded */
                {
                    self.WriteToOutput(buff, 0, t);
                }
            }
            finally
            {
                ReleaseArray(ref buff);
            }
        }
        
        /// <summary>
        /// Flushes the encoder, writes the checksum line and the footer, and marks the stream
        /// finished.
        /// </summary>
        protected internal override void NFinalize()
        {
            var self = this;

            byte[] outp = null, crc4Buff = null;

            try
            {
                // The state check keeps a second call from writing another checksum and footer.
                if (FState != TSBPGPStreamState.stsFinished)
                {
                    int i = 0;

                    // Flushes any partial group held by the encoder.
                    B64FinalizeEncoding(ref FContext, ref outp, 0, ref i);
                    // Writes the final partial group and line end from the encoder.
                    if (i > 0) /* we've got some encoded data here */
                    {
                        self.WriteToOutput(outp, 0, i);
                    }

                    // The low 24 bits of the CRC are written as 3 bytes, most significant first; 3
                    // bytes encode to exactly 4 base64 characters.
                    SetLength(ref crc4Buff /* out */, 3);
                    crc4Buff[0] = (byte)(FCRC >> 16);
                    crc4Buff[1] = (byte)(FCRC >> 8);
                    crc4Buff[2] = (byte)(FCRC);
                    SetLength(ref outp /* out */, 4);
                    i = 4;
                    // The encoder is reset with no line length and no line end, so the checksum
                    // comes out as exactly 4 characters.
                    B64InitializeEncoding(ref FContext, 0, TSBEOLMarker.emNone, false);

                    B64Encode(ref FContext, crc4Buff, 0, 3, ref outp, 0, ref i);

                    // Checksum line: an equals sign, the 4 characters, and CRLF.
                    self.WriteToOutput(EqualCharByteArray, 0, ConstLength(EqualCharByteArray));
                    self.WriteToOutput(outp, 0, 4);
                    self.WriteToOutput(CRLFByteArray, 0, ConstLength(CRLFByteArray));
                    self.WriteToOutput(FiveDashesByteArray, 0, ConstLength(FiveDashesByteArray));
                    self.WriteToOutput(END_LINE, 0, ConstLength(END_LINE));
                    // The footer repeats the Boundary string used in the header line.
                    outp = StrToUTF8(FHeader);
                    {
                        var stream = this;
                        stream.WriteToOutput(outp, 0, ConstLength(outp));
                    };
                    self.WriteToOutput(FiveDashesByteArray, 0, ConstLength(FiveDashesByteArray));
                    FState = TSBPGPStreamState.stsFinished;
                }
            }
            finally
            {
                ReleaseArray(ref outp);
                ReleaseArray(ref crc4Buff);
            }
        }
        
        /// <summary>
        /// The default line length is 64, already a multiple of 4; the header list starts empty.
        /// </summary>
        public TElPGPArmoringStream() : base()
        {
            FLineLength = 64;
            FHeaders = new TElStringList();
        }

        public override void Destroy()
        {
            object obj = FHeaders;
            FreeAndNil(ref obj);
            FHeaders = (TElStringList)obj;
            ReleaseArray(ref FSpool);
            ReleaseString(ref FHeader);
            base.Destroy();
        }
        
        /// <summary>
        /// Reads up to 65536 bytes and encodes them; when the input reports the last chunk, it
        /// writes the trailer and raises the finish event.
        /// </summary>
        public override void DataAvailable()
        {
            var self = this;
            byte[] buff = new byte[] { };
            var Last = false;
            if (FState != TSBPGPStreamState.stsFinished)
            {
                try
                {
                    int toSize;
                    SetLength(ref buff /* out */, 65536);
                    toSize = self.ReadFromInput(ref buff, 65536, ref Last);
                    /* always invoke processing block, since the header is already written */
                    ProcessBlock(buff, 0, toSize);
                    // Finalization happens right after the last block is encoded, so no more data
                    // can follow the footer.
                    if (Last)
                    {
                        NFinalize();
                        if (FOnFinish != null)
                        {
                            FOnFinish(this);
                        }
                    }
                }
                finally
                {
                    ReleaseArray(ref buff);
                }
            }
        }
        
        #region Properties
        /// <summary>
        /// Changes take effect at the next Initialize, which rounds the value up to a multiple of
        /// 4.
        /// </summary>
        public int LineLength
        {
            get
            {
                return FLineLength;
            }
            set
            {
                FLineLength = value;
            }
        }

        /// <summary>
        /// This text is placed in both the header line and the footer line.
        /// </summary>
        public string Boundary
        {
            get
            {
                return FHeader;
            }
            set
            {
                FHeader = value;
            }
        }

        public TElStringList Headers => FHeaders;
        #endregion

        /// <summary>
        /// Singleton class descriptor that reports the armoring stream type and constructs new
        /// instances.
        /// </summary>
        public new class MetaClass : TElPGPStream.MetaClass
        {
            public new static readonly MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                
                Instance = new MetaClass();
            }
            public override System.Type ActualType() => typeof(TElPGPArmoringStream);
            public object @new() => new TElPGPArmoringStream();
        }
        
        public override TElPGPStream.MetaClass GetMetaClass() => TElPGPArmoringStream.MetaClass.Instance;
    } // class TElPGPArmoringStream
} // namespace SBPGPStreams
