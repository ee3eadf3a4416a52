/*
 * Derives SSL 3 key material and sets up the inbound cipher. It also chooses and orders the SSL 3
 * cipher suite list, builds a Diffie-Hellman pre-master secret, and initialises and frames
 * TLS/DTLS records for the client. The SSL 3 steps share state through fields:
 * SSL3CopyHandshakeParameters copies the TLS randoms and sequence numbers into the SSL3 fields
 * that SSL3PreCalculateKeys reads, and SSL3GetCipherSuite fills FSSL3CurrentCipherSuite, whose key
 * exchange, hash size and encryption algorithm steer the key and cipher steps. TLS1Init sets
 * FSSLVersion, FVersion, the cipher suites and the counters. The TLS1SendOnRecordLayer overloads
 * then use those to write record headers into FOutBuffer and advance the client sequence counter
 * for each record.
 */
using System;
using SBSSLCommon;
using SBSSLClient;
using SBSymmetricCrypto;
using SBUtils;
using System.Runtime.CompilerServices;
using System.Collections;
namespace SBSSLClient
{
    public partial class TElSSLClient : TElSSLClass
    {
        /// <summary>
        /// Builds the 48-byte FSSL3MasterSecret in three rounds. Each round hashes a prefix (1, 2,
        /// then 3 bytes taken from SingleKeys3 entries 0, 1, 2), the pre-master secret and the
        /// 32-byte client and server randoms with SHA1Hash. It then feeds the pre-master secret and
        /// that digest into MD5Hash, and the first 16 bytes of the result fill bytes 0-15, 16-31
        /// and 32-47 in turn. FSSL3ClientRandom, FSSL3ServerRandom and FSSL3CurrentCipherSuite must
        /// already be set, and FSSL3MasterSecret must hold at least 48 bytes.
        /// </summary>
        protected internal void SSL3PreCalculateKeys()
        {
            byte[] PreMasterSecret = default;
            int PreMasterSecretLength = 0; byte[] tempVar = null;
            byte[] hash1 = null;
            byte[] hash2 = null;
            try
            {
                // tempVar holds the round prefix; three bytes fit the longest (third round)
                // prefix, and each round copies only as many bytes as it hashes.
                SBUtils.__Global.SetLength(ref tempVar, 3);

                PreMasterSecretLength = 0;

                // RSA uses FSSL3PreMasterSecret at a fixed 48 bytes; the Diffie-Hellman variants
                // use FSSL3DHPreMasterSecret at whatever length it has, with a null array counting
                // as length 0.
                if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaRSA)
                {
                    PreMasterSecret = FSSL3PreMasterSecret;
                    PreMasterSecretLength = 48;
                }
                else if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE || FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHanon || FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDH)
                {
                    PreMasterSecret = FSSL3DHPreMasterSecret;
                    PreMasterSecretLength = (FSSL3DHPreMasterSecret != null) ? FSSL3DHPreMasterSecret.Length : 0;
                }
                else
                {
                    PreMasterSecret = FSSL3PreMasterSecret;
                }
                // The two hash objects are reused across rounds, which is why each is Reset before
                // the next round's first Update.
                SBHashFunction.TElHashFunction SHA1Hash = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
                SBHashFunction.TElHashFunction MD5Hash = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);

                try
                {
                    byte[] TempStr = SBSSLCommon.__Global.SingleKeys3[0];
                    SBUtils.__Global.SBMove(TempStr, 0, tempVar, 0, 1);
                    SHA1Hash.Update(tempVar, 0, 1);
                    SHA1Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    SHA1Hash.Update(FSSL3ClientRandom, 0, 32);
                    SHA1Hash.Update(FSSL3ServerRandom, 0, 32);

                    // MD5Hash gets the pre-master secret before hash1 exists; hash1 is appended
                    // once SHA1Hash finishes, so the inner digest follows the secret inside the
                    // outer hash.
                    MD5Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    hash1 = SHA1Hash.Finish();
                    // Exactly 20 bytes of hash1 are passed on, so the SHA1Hash digest must be at
                    // least 20 bytes long.
                    MD5Hash.Update(hash1, 0, 20);

                    hash2 = MD5Hash.Finish();
                    // Only the first 16 bytes of each outer digest are kept; three rounds give 3 ×
                    // 16 = 48 bytes.
                    SBUtils.__Global.SBMove(hash2, 0, FSSL3MasterSecret, 0, 16);

                    SHA1Hash.Reset();
                    TempStr = SBSSLCommon.__Global.SingleKeys3[1];
                    SBUtils.__Global.SBMove(TempStr, 0, tempVar, 0, 2);
                    SHA1Hash.Update(tempVar, 0, 2);
                    SHA1Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    SHA1Hash.Update(FSSL3ClientRandom, 0, 32);
                    SHA1Hash.Update(FSSL3ServerRandom, 0, 32);

                    MD5Hash.Reset();
                    MD5Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    hash1 = SHA1Hash.Finish();
                    MD5Hash.Update(hash1, 0, 20);
                    hash2 = MD5Hash.Finish();
                    SBUtils.__Global.SBMove(hash2, 0, FSSL3MasterSecret, 16, 16);

                    SHA1Hash.Reset();
                    TempStr = SBSSLCommon.__Global.SingleKeys3[2];
                    SBUtils.__Global.SBMove(TempStr, 0, tempVar, 0, 3);
                    SHA1Hash.Update(tempVar, 0, 3);
                    SHA1Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    SHA1Hash.Update(FSSL3ClientRandom, 0, 32);
                    SHA1Hash.Update(FSSL3ServerRandom, 0, 32);

                    MD5Hash.Reset();
                    MD5Hash.Update(PreMasterSecret, 0, PreMasterSecretLength);
                    hash1 = SHA1Hash.Finish();
                    MD5Hash.Update(hash1, 0, 20);
                    hash2 = MD5Hash.Finish();
                    SBUtils.__Global.SBMove(hash2, 0, FSSL3MasterSecret, 32, 16);
                }
                finally
                {
                    // FreeAndNil takes an object by ref, hence the round trip through a local of
                    // type object; the same pattern recurs for each object freed in this file.
                    object tempRef_SHA1Hash = SHA1Hash;
                    SBUtils.__Global.FreeAndNil(ref tempRef_SHA1Hash);
                    SHA1Hash = (SBHashFunction.TElHashFunction)tempRef_SHA1Hash;
                    object tempRef_MD5Hash = MD5Hash;
                    SBUtils.__Global.FreeAndNil(ref tempRef_MD5Hash);
                    MD5Hash = (SBHashFunction.TElHashFunction)tempRef_MD5Hash;
                }
            }
            finally
            {
                // Intermediate digests and the prefix buffer are released even if hashing throws.
                SBUtils.__Global.ReleaseArray(ref hash1);
                SBUtils.__Global.ReleaseArray(ref hash2);
                SBUtils.__Global.ReleaseArray(ref tempVar);
            }
        }
        /// <summary>
        /// Prepares the inbound (server-to-client) side. It sizes FSSL3ServerWriteMACSecret to the
        /// suite's HashSize and fills it. Then, only when FSecureHandshake is set, it replaces the
        /// decrypting cipher with a fresh one keyed from FSSL3ServerWriteKey and
        /// FSSL3ServerWriteIV. FSSL3PrevCipherSuite is updated only when the cipher is actually
        /// rebuilt.
        /// </summary>
        protected internal void SSL3SetInputKeys()
        {
            SBUtils.__Global.SetLength(ref FSSL3ServerWriteMACSecret, FSSL3CurrentCipherSuite.HashSize);

            // The temporary MAC secret is copied only when it holds at least HashSize bytes; any
            // extra bytes are ignored.
            if (((FSSL3TempServerWriteMACSecret != null) ? FSSL3TempServerWriteMACSecret.Length : 0) >= FSSL3CurrentCipherSuite.HashSize)
            {
                SBUtils.__Global.SBMove(FSSL3TempServerWriteMACSecret, 0, FSSL3ServerWriteMACSecret, 0, FSSL3CurrentCipherSuite.HashSize);
            }
            else
            {
                SBRandom.__Global.SBRndGenerate(FSSL3ServerWriteMACSecret, 0, FSSL3CurrentCipherSuite.HashSize);
            }

            // Without a secure handshake the MAC secret is set, but no cipher is created and
            // FSSL3PrevCipherSuite stays unchanged.
            if (!FSecureHandshake)
            {
                return;
            }

            // Maps the suite's encryption algorithm to the numeric identifier passed to the
            // symmetric crypto factory; any algorithm not listed falls to the final else value.
            int Cipher = 0;
            if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.ea3DES)
            {
                Cipher = 28675;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaIDEA)
            {
                Cipher = 28692;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaRC4)
            {
                Cipher = 28706;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaDES)
            {
                Cipher = 28674;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaRC2)
            {
                Cipher = 28676;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES128)
            {
                Cipher = 28677;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaAES256)
            {
                Cipher = 28679;
            }
            else if (FSSL3CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaSeed)
            {
                Cipher = 28704;
            }
            else
            {
                Cipher = 28682;
            }

            // The previous cipher and key material are freed first, leaving both fields null via
            // FreeAndNil before the new objects are assigned.
            object tempRef;
            if (FInputCrypto != null)
            {
                tempRef = FInputCrypto;
                SBUtils.__Global.FreeAndNil(ref tempRef);
                FInputCrypto = (TElSymmetricCrypto)tempRef;
            }
            if (FInputKeyMaterial != null)
            {
                tempRef = FInputKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref tempRef);
                FInputKeyMaterial = (TElSymmetricKeyMaterial)tempRef;
            }

            TElSymmetricCryptoFactory fact = new TElSymmetricCryptoFactory();
            try
            {
                fact.CryptoProviderManager = FCryptoProviderManager;
                FInputCrypto = fact.CreateInstance(Cipher, TSBSymmetricCryptoMode.cmDefault);

                // A null instance means the factory could not build this cipher. The connection is
                // failed with an illegal-parameter alert, and the finally block still frees the
                // factory.
                if (FInputCrypto == null)
                {
                    DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
                    DoCloseConnection(TSBCloseReason.crError);
                    return;
                }

                FInputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                FInputKeyMaterial.Key = FSSL3ServerWriteKey;
                // Stream ciphers get no IV; block ciphers take FSSL3ServerWriteIV.
                if (!FInputCrypto.IsStreamCipher)
                    FInputKeyMaterial.IV = FSSL3ServerWriteIV;
                FInputCrypto.KeyMaterial = FInputKeyMaterial;

                // With padding set to none, the cipher neither adds nor removes padding bytes
                // itself.
                FInputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
                FInputCrypto.InitializeDecryption();
            }
            finally
            {
                tempRef = fact;
                SBUtils.__Global.FreeAndNil(ref tempRef);
                fact = (TElSymmetricCryptoFactory)tempRef;
            }

            FSSL3PrevCipherSuite = FSSL3CurrentCipherSuite;
        }

        /// <summary>
        /// Looks up a suite by its two wire bytes with a linear scan of the parallel SSL3Suites
        /// tables and takes the first match. On a match, each listed field of
        /// FSSL3CurrentCipherSuite is overwritten from the tables at that index and the suite is
        /// returned. With no match, the connection is failed with an illegal-parameter alert and a
        /// default value is returned, leaving FSSL3CurrentCipherSuite untouched.
        /// </summary>
        protected internal TSSL3CipherSuite SSL3GetCipherSuite(byte Byte1, byte Byte2)
        {
            int i = -1;
            for (int j = 0; j < __Global.SSL3Suites.Length; j++)
            {
                if ((__Global.SSL3SuitesFirsts[j] == Byte1) && (__Global.SSL3SuitesSeconds[j] == Byte2))
                {
                    i = j;
                    break;
                }
            }

            TSSL3CipherSuite result = default(TSSL3CipherSuite);
            if (i < 0)
            {
                DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
                DoCloseConnection(TSBCloseReason.crError);
                return result;
            }

            FSSL3CurrentCipherSuite.First = __Global.SSL3SuitesFirsts[i];
            FSSL3CurrentCipherSuite.Second = __Global.SSL3SuitesSeconds[i];
            FSSL3CurrentCipherSuite.EncryptAlgorithm = __Global.SSL3SuitesEncryptions[i];
            FSSL3CurrentCipherSuite.DigestAlgorithm = __Global.SSL3SuitesDigests[i];
            FSSL3CurrentCipherSuite.KeyExchangeAlgorithm = __Global.SSL3SuitesExchanges[i];
            FSSL3CurrentCipherSuite.Exportable = __Global.SSL3SuitesExportables[i];
            FSSL3CurrentCipherSuite.HashSize = (byte)(__Global.SSL3SuitesHashSizes[i]);
            FSSL3CurrentCipherSuite.KeySize = (byte)(__Global.SSL3SuitesKeySizes[i]);
            FSSL3CurrentCipherSuite.IVSize = (byte)(__Global.SSL3SuitesIVSizes[i]);
            FSSL3CurrentCipherSuite.Index = __Global.SSL3Suites[i];
            FSSL3CurrentCipherSuite.SignatureAlgorithm = __Global.SSL3SuitesSignatures[i];

            // These three values do not come from the tables; zeroing them stops figures from a
            // previously selected suite carrying over.
            FSSL3CurrentCipherSuite.KeyExchangeGroup = 0;
            FSSL3CurrentCipherSuite.KeyExchangeBits = 0;
            FSSL3CurrentCipherSuite.PublicKeyBits = 0;

            result = FSSL3CurrentCipherSuite;
            return result;
        }

        /// <summary>
        /// Rebuilds FSSL3CipherSuites as the ordered list of suites to offer. A first pass counts
        /// the suites enabled through GetCipherSuite to size the array. A second pass keeps those
        /// the crypto provider also supports, sorts them with TCipherSuiteSortFuncClass, writes
        /// only their First and Second bytes, and trims the array to the kept count. Example: 10
        /// enabled suites of which 7 pass the provider check give an array of 10 shrunk to 7.
        /// </summary>
        protected internal void SSL3GetCipherSuites()
        {
            int i = 0;

            int ExtCTS = 0;
            for (i = 0; i < __Global.SSL3Suites.Length; i++)
            {
                if (GetCipherSuite(__Global.SSL3Suites[i]))
                    ExtCTS++;
            }

            FSSL3CipherSuites = new TSSL3CipherSuite[ExtCTS];
            // With no enabled suite the array stays empty and no list is built.
            if (ExtCTS > 0)
            {
                SBLists.ArrayList TempList = new SBLists.ArrayList();

                try
                {
                    for (i = 0; i < __Global.SSL3Suites.Length; i++)
                    {
                        if (GetCipherSuite(__Global.SSL3Suites[i]) && this.IsCipherSuiteSupportedByCryptoProvider(__Global.SSL3SuitesEncryptions[i], __Global.SSL3SuitesDigests[i], __Global.SSL3SuitesExchanges[i], __Global.SSL3SuitesSignatures[i]))
                        {
                            // The helper keeps the table position i (FPrivateIndex), so after
                            // sorting the suite's wire bytes can be read back from the parallel
                            // tables.
                            TElCipherSuiteSortHelper Item = new TElCipherSuiteSortHelper(__Global.SSL3Suites[i], i, this);
                            TempList.Add(Item);
                        }
                    }

                    TempList.Sort(new TCipherSuiteSortFuncClass());
                    for (i = 0; i <= TempList.Count - 1; i++)
                    {
                        FSSL3CipherSuites[i].First = __Global.SSL3SuitesFirsts[(TempList[i] as TElCipherSuiteSortHelper).FPrivateIndex];
                        FSSL3CipherSuites[i].Second = __Global.SSL3SuitesSeconds[(TempList[i] as TElCipherSuiteSortHelper).FPrivateIndex];
                    }
                    // The provider check in the second pass can drop suites, so the array sized by
                    // the first pass is cut down to the number actually kept.
                    object tempRef_FSSL3CipherSuites = FSSL3CipherSuites;
                    SBUtils.__Global.SetLength(ref tempRef_FSSL3CipherSuites, TempList.Count);
                    FSSL3CipherSuites = (TSSL3CipherSuite[])tempRef_FSSL3CipherSuites;
                }
                finally
                {
                    object tempRef_TempList = TempList;
                    SBUtils.__Global.FreeAndNil(ref tempRef_TempList);
                    TempList = (SBLists.ArrayList)tempRef_TempList;
                }
            }
        }

        /// <summary>
        /// Acts only for DH, DHE and anonymous DH key exchange; other key exchanges change no
        /// field. It fills the 48-byte FSSL3PreMasterSecret with the two version bytes followed by
        /// 46 random bytes. It then runs that through a raw-mode DH public key crypto object over
        /// FDHParams and stores the output in FSSL3EncryptedPreMasterSecret.
        /// </summary>
        protected internal void SSL3CalculatePreMasterSecret()
        {
            byte[] EncryptedPreMasterSecret = null;
            int i = 0, ST_RAND = 0;
            int EncryptedMasterSecretLength = 0;

            try
            {
                if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE || FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDH || FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHanon)
                {
                    FSSL3PreMasterSecret[0] = (byte)(FSSLVersion.Major);
                    FSSL3PreMasterSecret[1] = (byte)(FSSLVersion.Minor);

                    for (i = 2; i <= 47; i++)
                    {
                        ST_RAND = (byte)((1) + SBRandom.__Global.SBRndGenerate(255));
                        FSSL3PreMasterSecret[i] = (byte)(ST_RAND);
                    }
                    try
                    {

                        SBPublicKeyCrypto.TElDHPublicKeyCrypto PKC = new SBPublicKeyCrypto.TElDHPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
                        try
                        {
                            PKC.KeyMaterial = FDHParams;
                            PKC.CryptoType = SBPublicKeyCrypto.TSBDHPublicKeyCryptoType.dhpktRaw;

                            // The first Encrypt call passes an empty output and zero length so the
                            // object reports the size it needs; the buffer is then sized to that
                            // length and the second call produces the data.
                            EncryptedMasterSecretLength = 0;
                            PKC.Encrypt(
                                        FSSL3PreMasterSecret,
                                        0, 48,
                                        ref EncryptedPreMasterSecret,
                                        0,
                                        ref EncryptedMasterSecretLength);

                            SBUtils.__Global.SetLength(ref EncryptedPreMasterSecret, EncryptedMasterSecretLength);

                            PKC.Encrypt(
                                FSSL3PreMasterSecret,
                                0, 48,
                                ref EncryptedPreMasterSecret,
                                0,
                                ref EncryptedMasterSecretLength);
                            // The result is copied into the field at exactly the reported length.
                            SBUtils.__Global.SetLength(ref FSSL3EncryptedPreMasterSecret, EncryptedMasterSecretLength);
                            SBUtils.__Global.SBMove(EncryptedPreMasterSecret, 0, FSSL3EncryptedPreMasterSecret, 0, EncryptedMasterSecretLength);
                        }
                        finally
                        {
                            object tempRef_PKC = PKC;
                            SBUtils.__Global.FreeAndNil(ref tempRef_PKC);
                            PKC = (SBPublicKeyCrypto.TElDHPublicKeyCrypto)tempRef_PKC;
                        }
                    }
                    catch (Exception E)
                    {
                        // DefaultExceptionHandler decides whether the error propagates; when it
                        // does not, FSSL3EncryptedPreMasterSecret is set to zero length rather
                        // than keeping older bytes.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            throw;
                        SBUtils.__Global.SetLength(ref FSSL3EncryptedPreMasterSecret, 0);
                    }
                }
            }
            finally
            {
                // The temporary output buffer is released on every path, including when the
                // exception is rethrown.
                SBUtils.__Global.ReleaseArray(ref EncryptedPreMasterSecret);
            }
        }

        /// <summary>
        /// Copies the 32-byte client and server randoms and both sequence numbers from the TLS1
        /// fields into the SSL3 fields. SSL3 routines such as SSL3PreCalculateKeys, which read
        /// FSSL3ClientRandom and FSSL3ServerRandom, then work on the values gathered through the
        /// TLS fields.
        /// </summary>
        protected internal void SSL3CopyHandshakeParameters()
        {
            SBUtils.__Global.SBMove(FTLS1ClientRandom, 0, FSSL3ClientRandom, 0, 32);
            SBUtils.__Global.SBMove(FTLS1ServerRandom, 0, FSSL3ServerRandom, 0, 32);
            FSSL3ClientSeqNum = FTLS1ClientSeqNum;
            FSSL3ServerSeqNum = FTLS1ServerSeqNum;
        }

        /// <summary>
        /// Sends the ClientHello; under DTLS a flight is started before the send and flushed after
        /// it, so the hello goes out as part of that flight.
        /// </summary>
        protected internal void TLS1Negotiate()
        {

            if (FUseDTLS)
            {
                DTLSInitFlight();
            }

            TLS1SendClientHello(false);

            if (FUseDTLS)
            {
                DTLSFlushFlight();
            }

        }

        /// <summary>
        /// Resets the client for a new TLS or DTLS handshake. It picks the record version and the
        /// FVersion bit and rebuilds the TLS cipher suite list. It also clears states, sequence
        /// numbers, epochs, buffer indexes, the DTLS cookie and the key share information. The
        /// record-sending methods below read FSSLVersion and the sequence and epoch counters set
        /// here.
        /// </summary>
        protected internal void TLS1Init()
        {
            SBSSLConstants.TSSLVersion ver;

            if (!FUseDTLS)
            {
                // FVersions is a bit set; the highest enabled bit among 32, 16 and 8 wins, and
                // otherwise 3.1 with FVersion 4 is used even when bit 4 is clear. Example:
                // FVersions = 4 | 16 = 20 fails the 32 test and passes the 16 test, giving 3.3 and
                // FVersion 16.
                if ((FVersions & 32) == 32)
                {
                    ver.Major = 3;
                    ver.Minor = 4;
                    FSSLVersion = ver;
                    FVersion = 32;
                }
                else if ((FVersions & 16) == 16)
                {
                    ver.Major = 3;
                    ver.Minor = 3;
                    FSSLVersion = ver;
                    FVersion = 16;
                }
                else if ((FVersions & 8) == 8)
                {
                    ver.Major = 3;
                    ver.Minor = 2;
                    FSSLVersion = ver;
                    FVersion = 8;
                }
                else
                {
                    ver.Major = 3;
                    ver.Minor = 1;
                    FSSLVersion = ver;
                    FVersion = 4;
                }
            }
            else
            {
                // Under DTLS, bit 2 of Options selects version 1.0 and otherwise 254.255 is used;
                // FVersion is 8 either way, and the chosen pair is also kept in FDTLSVersionID.
                if ((Options & 2) == 2)
                {
                    ver.Major = 1;
                    ver.Minor = 0;
                    FSSLVersion = ver;
                }
                else
                {
                    ver.Major = 254;
                    ver.Minor = 255;
                    FSSLVersion = ver;
                }
                FDTLSVersionID = this.FSSLVersion;
                FVersion = 8;
                FDTLSHelloVerifyRequestReceived = false;
            }

            TLS1GetCipherSuites();

            // Both the TLS and SSL3 state machines restart from st3Alone.
            FTLS1State = TSSL3State.st3Alone;
            FSSL3State = TSSL3State.st3Alone;
            FTLS1ClientSeqNum = 0;
            FTLS1ServerSeqNum = 0;
            FTLS1PrevClientSeqNum = 0;
            FByteHandshakeBufferIndex = 0;
            FHandshakeBufferToSecretIndex = 0;
            FHandshakeBufferCHSHIndex = 0;
            FByteBufferIndex = 0;
            // The first read waits for 5 bytes, the size of the non-DTLS record header that the
            // send methods below write.
            FByteBufferNeeded = 5;
            FKeyAvailable = false;
            SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
            FTLS1ClientEpoch = 0;
            FTLS1ServerEpoch = 0;
            FTLS1ReceiveState = TSBReceiveState.rsRecordHeaderWanted;
            FDTLSHandshakeMessageSeq = 0;
            // Starts one below zero, unlike the outgoing handshake counter set to 0 just above.
            FDTLSIncomingHandshakeMessageSeq = -1;

            ClearKeyShareInfos();
        }

        /// <summary>
        /// Marks the session closed, then sends a warning-level close-notify alert.
        /// </summary>
        protected internal void TLS1DeInit()
        {

            FSessionClosed = true;
            TLS1SendAlert(TSBAlertLevel.alWarning, TSBAlertDescription.adCloseNotify);
        }

        /// <summary>
        /// Chooses the minor version byte for non-DTLS record headers. It differs from
        /// FSSLVersion.Minor only for a non-renegotiating handshake with FVersion 32 and version 32
        /// enabled. In that case it returns the minor of the lowest other enabled version: 1 for 4,
        /// 2 for 8, 3 for 16, or 3 if none is enabled. Example: 8 and 32 enabled with FVersion 32
        /// gives 2, so the header reads 3.2 while FSSLVersion is 3.4.
        /// </summary>
        protected internal int PickMinorVersionNumberForTLS13()
        {
            int NewMinorVer = 0;

            if (!FUseDTLS && VersionEnabled(32))
            {
                if (!FRenegotiating && FVersion == 32)
                {
                    if (VersionEnabled(4))
                    {
                        NewMinorVer = 1;
                    }
                    else if (VersionEnabled(8))
                    {
                        NewMinorVer = 2;
                    }
                    else if (VersionEnabled(16))
                    {
                        NewMinorVer = 3;
                    }
                    else
                    {
                        NewMinorVer = 3;
                    }
                }
                else
                {
                    NewMinorVer = this.FSSLVersion.Minor;
                }
            }
            else
            {
                NewMinorVer = this.FSSLVersion.Minor;
            }

            return NewMinorVer;
        }


        /// <summary>
        /// Sends one record: logs the length when a dumper is active, then hands the bytes to
        /// TLS1SendEncrypted or, when Encrypted is false, to the plaintext TLS1SendOnRecordLayer
        /// with the same epoch.
        /// </summary>
        protected internal override void TLS1SendDataOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len, int Epoch, bool Encrypted)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendDataOnRecordLayer", SBStrUtils.__Global.IntToStr(Len));
            }
            if (Encrypted)
                TLS1SendEncrypted(ContentType, Buffer, StartIndex, Len, Epoch);
            else
                TLS1SendOnRecordLayer(ContentType, Buffer, StartIndex, Len, Epoch);
        }

        /// <summary>
        /// Writes one plaintext record for Len bytes of Buffer into FOutBuffer and sends it. The
        /// payload is copied first to offset 5 (TLS) or 13 (DTLS) and the header is written in
        /// front of it, so FOutBuffer must hold Len plus the header size. After sending, the client
        /// sequence counter for the record's epoch is advanced by one.
        /// </summary>
        protected internal void TLS1SendOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer,
            int StartIndex, int Len, int Epoch = 0)
        {
            long SeqNum = 0;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendDataOnRecordLayer", SBStrUtils.__Global.IntToStr(((Buffer is object) ? Buffer.Length : 0)));
            }
            // Oversized payloads are split by TLS1SendFragmented only before encrypted transfer or
            // a sent ChangeCipherSpec, and only with FSecureHandshake off; otherwise one record is
            // written whatever its length.
            if (((FTLS1State != TSSL3State.st3EncryptedDataTransfer) && (FTLS1State != TSSL3State.st3ClientChangeCipherSpecSent)) && (Len > FMaxFragmentLength) && !FSecureHandshake)
            {
                TLS1SendFragmented(ContentType, Buffer, StartIndex, Len, SBUtils.__Global.EmptyArray(), 0, 0, SBUtils.__Global.EmptyArray(), 0, 0, false, 0);
                return;
            }

            if (!FUseDTLS)
            {
                SBUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 5, Len);
                // TLS header: content type byte from SSL3ContentTypes, the major version, the
                // minor from PickMinorVersionNumberForTLS13, then the length big-endian in two
                // bytes. Example: Len = 300 (0x012C) gives 0x01 in byte 3 and 0x2C in byte 4.
                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(PickMinorVersionNumberForTLS13());
                FOutBuffer[3] = (byte)(Len >> 8);
                FOutBuffer[4] = (byte)(Len & 255);

                DoSend(FOutBuffer, 0, Len + 5);
            }
            else
            {
                // A record in the current epoch takes FTLS1ClientSeqNum; any other epoch takes
                // FTLS1PrevClientSeqNum, so the two epochs keep separate numbering.
                if (Epoch == FTLS1ClientEpoch)
                    SeqNum = FTLS1ClientSeqNum;
                else
                    SeqNum = FTLS1PrevClientSeqNum;

                SBUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 13, Len);
                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(FSSLVersion.Minor);
                // DTLS header: type, major and minor, a two-byte epoch at 3-4, the low 48 bits of
                // the sequence number at 5-10 most significant first, and a two-byte length at
                // 11-12. Example: SeqNum 258 puts 0x01 at index 9 and 0x02 at index 10, with zeros
                // before.
                FOutBuffer[3] = (byte)((Epoch >> 8) & 255);
                FOutBuffer[13 - 9] = (byte)(Epoch & 255);
                FOutBuffer[13 - 8] = (byte)((SeqNum >> 40) & 255);
                FOutBuffer[13 - 7] = (byte)((SeqNum >> 32) & 255);
                FOutBuffer[13 - 6] = (byte)((SeqNum >> 24) & 255);
                FOutBuffer[13 - 5] = (byte)((SeqNum >> 16) & 255);
                FOutBuffer[13 - 4] = (byte)((SeqNum >> 8) & 255);
                FOutBuffer[13 - 3] = (byte)(SeqNum & 255);
                FOutBuffer[13 - 2] = (byte)(Len >> 8);
                FOutBuffer[13 - 1] = (byte)(Len & 255);

                DoSend(FOutBuffer, 0, Len + 13);
            }

            // Advances the same counter that supplied SeqNum; for TLS only FTLS1ClientSeqNum is
            // counted, once per record, even though the TLS header does not carry it.
            if (!FUseDTLS)
                FTLS1ClientSeqNum++;
            else if (Epoch == FTLS1ClientEpoch)
                FTLS1ClientSeqNum++;
            else
                FTLS1PrevClientSeqNum++;
        }

        /// <summary>
        /// Same framing as the single-buffer version, for a payload made of Buffer1 followed by
        /// Buffer2 in one record. Fragmentation is judged on Len1 + Len2 and passes Epoch on, and
        /// here the sequence counter is advanced before DoSend rather than after.
        /// </summary>
        protected internal void TLS1SendOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer1,
            int StartIndex1, int Len1, byte[] Buffer2,
            int StartIndex2, int Len2, int Epoch = 0)
        {
            long SeqNum = 0;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendOnRecordLayer", SBStrUtils.__Global.IntToStr(Len1) + ", " + SBStrUtils.__Global.IntToStr(Len2));
            }
            int i = 0;

            if (((FTLS1State != TSSL3State.st3EncryptedDataTransfer) && (FTLS1State != TSSL3State.st3ClientChangeCipherSpecSent)) && (Len1 + Len2 > FMaxFragmentLength) && !FSecureHandshake)
            {
                TLS1SendFragmented(ContentType, Buffer1, StartIndex1, Len1, Buffer2, StartIndex2, Len2, SBUtils.__Global.EmptyArray(), 0, 0, false, Epoch);
                return;
            }

            // i is the header size, 5 for TLS and 13 for DTLS; payload pieces follow from i in
            // buffer order, with Buffer2 at i + Len1.
            if (!FUseDTLS)
                i = 5;
            else
                i = 13;
            SBUtils.__Global.SBMove(Buffer2, StartIndex2, FOutBuffer, i + Len1, Len2);
            SBUtils.__Global.SBMove(Buffer1, StartIndex1, FOutBuffer, i, Len1);
            if (!FUseDTLS)
            {
                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(PickMinorVersionNumberForTLS13());
                FOutBuffer[3] = (byte)((Len1 + Len2) >> 8);
                FOutBuffer[4] = (byte)((Len1 + Len2) & 255);
            }
            else
            {
                if (Epoch == FTLS1ClientEpoch)
                    SeqNum = FTLS1ClientSeqNum;
                else
                    SeqNum = FTLS1PrevClientSeqNum;

                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(FSSLVersion.Minor);
                FOutBuffer[3] = (byte)((Epoch >> 8) & 255);
                FOutBuffer[13 - 9] = (byte)(Epoch & 255);
                FOutBuffer[13 - 8] = (byte)((SeqNum >> 40) & 255);
                FOutBuffer[13 - 7] = (byte)((SeqNum >> 32) & 255);
                FOutBuffer[13 - 6] = (byte)((SeqNum >> 24) & 255);
                FOutBuffer[13 - 5] = (byte)((SeqNum >> 16) & 255);
                FOutBuffer[13 - 4] = (byte)((SeqNum >> 8) & 255);
                FOutBuffer[13 - 3] = (byte)(SeqNum & 255);
                FOutBuffer[13 - 2] = (byte)((Len1 + Len2) >> 8);
                FOutBuffer[13 - 1] = (byte)((Len1 + Len2) & 255);
            }

            if (!FUseDTLS)
                FTLS1ClientSeqNum++;
            else if (Epoch == FTLS1ClientEpoch)
                FTLS1ClientSeqNum++;
            else
                FTLS1PrevClientSeqNum++;

            // The sent size is the header plus both pieces; example: TLS with Len1 = 4 and Len2 =
            // 100 sends 109 bytes.
            DoSend(FOutBuffer, 0, Len1 + i + Len2);
        }

        /// <summary>
        /// Three-buffer form of the same framing: Buffer1, Buffer2 and Buffer3 lie back to back
        /// after the header, the length field carries Len1 + Len2 + Len3, and the counter is
        /// advanced before DoSend.
        /// </summary>
        protected internal void TLS1SendOnRecordLayer(TSSL3ContentType ContentType, byte[] Buffer1,
            int StartIndex1, int Len1, byte[] Buffer2,
            int StartIndex2, int Len2, byte[] Buffer3,
            int StartIndex3, int Len3, int Epoch = 0)
        {
            long SeqNum = 0;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendOnRecordLayer", SBStrUtils.__Global.IntToStr(Len1) + ", " + SBStrUtils.__Global.IntToStr(Len2) + ", " + SBStrUtils.__Global.IntToStr(Len3));
            }
            int i = 0;

            if (((FTLS1State != TSSL3State.st3EncryptedDataTransfer) && (FTLS1State != TSSL3State.st3ClientChangeCipherSpecSent)) && (Len1 + Len2 + Len3 > FMaxFragmentLength) && !FSecureHandshake)
            {
                TLS1SendFragmented(ContentType, Buffer1, StartIndex1, Len1, Buffer2, StartIndex2, Len2, Buffer3, StartIndex3, Len3, false, Epoch);
                return;
            }

            if (!FUseDTLS)
                i = 5;
            else
                i = 13;
            // Buffer3 starts at i + Len1 + Len2, directly after the other two pieces.
            SBUtils.__Global.SBMove(Buffer2, StartIndex2, FOutBuffer, i + Len1, Len2);
            SBUtils.__Global.SBMove(Buffer3, StartIndex3, FOutBuffer, i + Len1 + Len2, Len3);
            SBUtils.__Global.SBMove(Buffer1, StartIndex1, FOutBuffer, i, Len1);
            if (!FUseDTLS)
            {
                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(PickMinorVersionNumberForTLS13());
                FOutBuffer[3] = (byte)((Len1 + Len2 + Len3) >> 8);
                FOutBuffer[4] = (byte)((Len1 + Len2 + Len3) & 255);
            }
            else
            {
                if (Epoch == FTLS1ClientEpoch)
                    SeqNum = FTLS1ClientSeqNum;
                else
                    SeqNum = FTLS1PrevClientSeqNum;

                FOutBuffer[0] = __Global.SSL3ContentTypes[(int)ContentType];
                FOutBuffer[1] = (byte)(FSSLVersion.Major);
                FOutBuffer[2] = (byte)(FSSLVersion.Minor);
                FOutBuffer[3] = (byte)((Epoch >> 8) & 255);
                FOutBuffer[13 - 9] = (byte)(Epoch & 255);
                FOutBuffer[13 - 8] = (byte)((SeqNum >> 40) & 255);
                FOutBuffer[13 - 7] = (byte)((SeqNum >> 32) & 255);
                FOutBuffer[13 - 6] = (byte)((SeqNum >> 24) & 255);
                FOutBuffer[13 - 5] = (byte)((SeqNum >> 16) & 255);
                FOutBuffer[13 - 4] = (byte)((SeqNum >> 8) & 255);
                FOutBuffer[13 - 3] = (byte)(SeqNum & 255);
                FOutBuffer[13 - 2] = (byte)((Len1 + Len2 + Len3) >> 8);
                FOutBuffer[13 - 1] = (byte)((Len1 + Len2 + Len3) & 255);
            }

            if (!FUseDTLS)
                FTLS1ClientSeqNum++;
            else if (Epoch == FTLS1ClientEpoch)
                FTLS1ClientSeqNum++;
            else
                FTLS1PrevClientSeqNum++;

            // Example: DTLS with lengths 4, 10 and 20 sends 13 + 34 = 47 bytes.
            DoSend(FOutBuffer, 0, Len1 + i + Len2 + Len3);
        }

    }
}
