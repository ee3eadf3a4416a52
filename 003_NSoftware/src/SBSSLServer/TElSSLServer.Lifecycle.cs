/*
 * Implements the lifecycle of one TLS, SSL or DTLS server connection, plus small helpers the
 * handshake code calls. The constructor allocates buffers, key-material holders and defaults, and
 * finishes with Configure. Open resets every per-connection field under the object's critical
 * section. DataAvailable then feeds received bytes into AnalyzeBuffer, SendData splits outgoing
 * data into records, and Close sends a closing alert before reporting the close. Several helpers
 * forward work to application events: key lookup, renegotiation approval, remote signing and
 * remote decryption. Destroy frees what the constructor and the handshake allocated.
 */
namespace SBSSLServer
{
	using SBBaseClasses;
	using SBCustomCertStorage;
	using SBCryptoProv;
	using SBCustomCrypto;
	using SBDumper;
	using SBX509;
	using SBStrUtils;
	using SBPublicKeyCrypto;
	using System;
	using SBUtils;
	using SBHashFunction;
	using SBRandom;
	using SBSessionPool;
	using SBSSLCommon;
	using SBSSLConstants;

    public partial class TElSSLServer : TElSSLClass
    {
        /// <summary>
        /// Signs a hash with a key material.
        /// </summary>
        /// <param name="CertKeyMaterial">The key material.</param>
        /// <param name="Buffer">The hash to be signed.</param>
        /// <param name="StartIndex">Start index for <paramref name="Buffer"/>.</param>
        /// <param name="Size">Size to sign.</param>
        /// <param name="OutBuffer">The signature.</param>
        /// <param name="OutStartIndex">Start index for <paramref name="OutBuffer"/>.</param>
        /// <param name="OutSize">Size to write.</param>
        /// <returns>True if operation succeeds, false otherwise.</returns>
        protected internal bool SignRSAKey(TElKeyMaterial CertKeyMaterial, byte[] Buffer, int StartIndex, int Size, 
            ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            // Captured so the catch block can report the object ID to the shared exception
            // handler.
            TElSSLServer currThis = this;

            bool Result = default(bool);

            TElRSAKeyMaterial KeyMaterial ;
            TElRSAPublicKeyCrypto RSACrypto ;

            try
            {
                // The certificate's key material is copied into a fresh RSA holder, so the
                // caller's object is never attached to the crypto object.
                KeyMaterial = new TElRSAKeyMaterial();
            try
            {
                KeyMaterial.Assign(CertKeyMaterial);

                RSACrypto = new TElRSAPublicKeyCrypto();

                try
                {
                    RSACrypto.KeyMaterial = KeyMaterial;

                    // Buffer already holds the digest, so SignDetached signs those bytes as they
                    // are instead of hashing them again.
                    RSACrypto.InputIsHash = true;

                    // Use custom hash algorithm

                    RSACrypto.HashAlgorithm = FCertHashAlgorithm;
                    // Before TLS 1.2 the signature uses the SSL3-style RSA form with no algorithm
                    // prefix. TLS 1.2 uses PKCS#1 with the prefix, so the encoded hash algorithm
                    // must match FCertHashAlgorithm.
                    if (FVersion != 16 /* sbfTLS12 */)
                    {
                        RSACrypto.UseAlgorithmPrefix = false;

                        RSACrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktSSL3;
                    }
                    else
                    {
                        RSACrypto.UseAlgorithmPrefix = true;

                        RSACrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;

                        // Use custom hash algorithm

                        RSACrypto.HashAlgorithm = FCertHashAlgorithm;
                    }
                    RSACrypto.SignDetached(Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
                    // Reached only when SignDetached returns without throwing. OutSize then holds
                    // the signature length it wrote.
                    Result = true;
                }
                finally
                {
                // Runs before the outer finally, so the crypto object is released before the key
                // material it refers to.
                object TempObj = RSACrypto;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    RSACrypto = (TElRSAPublicKeyCrypto)TempObj;
                }
            }
            finally
            {
            object TempObj = KeyMaterial;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                KeyMaterial = (TElRSAKeyMaterial)TempObj;
            }

                return Result;
            }
            catch (Exception E)
            {
                // The global handler decides whether to rethrow. If it does not, the failure is
                // reported as a false result.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, currThis.InternalObjectID))
                {
                    throw;
                }

                return default(bool);
            }
        }

        /// <summary>
        /// Maps a cipher suite code to a digest ID by a linear scan of entries 0 to 237 of
        /// TLS1Suites, which needs TLS1SuitesDigests to be at least as long. The first match wins.
        /// </summary>
        protected internal int TLS1GetHashAlgorithmFromCipherSuite(short CS)
        {
            int Result = 0;
            int i ;
            int Count ;

            // Returned when CS is not in the table. Open also uses this value as the initial
            // FCertHashAlgorithm.
            Result = 32767;

            for (i = 0, Count = 237; i <= Count; i++)
            {
                if (__Global.TLS1Suites[i] == CS)
                {
                    Result = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(__Global.TLS1SuitesDigests[i]);

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Keeps the existing group parameters and generates only a new key pair in that group,
        /// sized by BitsHint.
        /// </summary>
        protected internal void GenerateDHPrivateAndPublicValues(TElDHKeyMaterial KeyMaterial, int BitsHint)
        {
            KeyMaterial.PreserveGroupParameters = true;
            KeyMaterial.Generate(BitsHint);
        }

        /// <summary>
        /// Asks the OnKeyNeeded handler for the key that matches Identity. The handler may also
        /// change CipherSuite through the ref parameter.
        /// </summary>
        protected internal byte[] RequestKey(byte[] Identity, ref int CipherSuite)
        {
            byte[] KeyBlob = new byte[0] ;

            if (FOnKeyNeeded != default)
            {
                FOnKeyNeeded(this, Identity, ref KeyBlob, ref CipherSuite);
            }

            byte[] Result = new byte[0] ;
            // Treats a null blob the same as an empty one. Either way the result is a zero-length
            // array, never null.
            if ((KeyBlob != default ? KeyBlob.Length : 0) > 0)
            {
                // The result is a fresh copy, so the caller never holds the array the handler
                // supplied.
                Result = new byte[KeyBlob.Length] ;
                SBUtils.__Global.SBMove(KeyBlob, 0, Result, 0, Result.Length);
            }
            else
            {
                Result = new byte[0] ;
            }

            KeyBlob = ((byte[])(null));
            return Result;
        }

        /// <summary>
        /// Renegotiation is allowed by default. The OnRenegotiationStart handler can refuse it by
        /// setting the ref flag to false, and Safe is passed through to it.
        /// </summary>
        protected internal bool DoRenegotiationStart(bool Safe)
        {
            bool Result = true;
            if (FOnRenegotiationStart != default)
            {
                FOnRenegotiationStart(this, Safe, ref Result);
            }

            return Result;
        }

        protected internal override void DTLSIncHandshakeMessageSeq()
        {
            base.DTLSIncHandshakeMessageSeq();
        }

        protected internal TElX509CertificateChain Chain
        {
            get
            {
                return FChain;
            }
        }

        protected internal void SetCertStorage(TElCustomCertStorage Storage)
        {
            FCertStorage = Storage;
        }

        protected internal void SetKeyStorage(TElKeyMaterialStorage Storage)
        {
            FKeyStorage = Storage;
        }

        protected internal void SetSessionPool(TElSessionPool SessionPool)
        {
            FSessionPool = SessionPool;
        }

        protected internal void SetClientCertStorage(TElCustomCertStorage Storage)
        {
            FClientCertStorage = Storage;
        }

        /// <summary>
        /// Returns the cipher suite code by using the stored suite index to look up the table for
        /// the current protocol family. For example, FVersion 16 (TLS 1.2) reads TLS1Suites at
        /// FTLS1SecureParams.CipherSuite.Index. Any other version returns 0.
        /// </summary>
        protected internal short GetActiveCipherSuite()
        {
            if (FVersion == 1)
            {
                return __Global.SSL2Suites[FSSL2SecureParams.CipherSuite.Index];
            }
            else if (FVersion == 2 /* sbfSSL30 */)
            {
                return __Global.SSL3Suites[FSSL3SecureParams.CipherSuite.Index];
            }
            else if ((FVersion == 4 /* sbfTLS10 */) || (FVersion == 8 /* sbfTLS11 */) || (FVersion == 16 /* sbfTLS12 */) || (FVersion == 32 /* sbfTLS13 */))
            {
                return __Global.TLS1Suites[FTLS1SecureParams.CipherSuite.Index];
            }
            else
            {
                return (short)(0);
            }
        }

        /// <summary>
        /// Switches between secure and plain mode. Nothing happens when the value is unchanged, and
        /// a connection that is not active only records the flag.
        /// </summary>
        protected internal void SetEnabled(bool Value)
        {
            if (Value != FEnabled)
            {
                FEnabled = Value;
                if (FActive)
                {
                    if (Value)
                    {
                        // Re-enabling a live connection runs Open again, which resets all
                        // handshake state.
                        Open();
                    }
                    else if (!Value)
                    {
                        // The send and close handlers are cleared during Close, so the application
                        // gets neither outgoing bytes nor a close event. They are put back right
                        // after.
                        TSBSendEvent OldOnSend = FOnSend;
                        TSBCloseConnectionEvent OldOnCloseConnection = FOnCloseConnection;
                        FOnSend = default;
                        FOnCloseConnection = default;
                        // FEnabled is already false at this point, so Close sends no alert and
                        // only runs its close step.
                        Close(false);
                        FOnSend = OldOnSend;
                        FOnCloseConnection = OldOnCloseConnection;
                    }
                }
            }
        }

        protected internal override void SetOnReceive(TSBReceiveEvent Handler)
        {
            base.SetOnReceive(Handler);
        }

        protected internal override TSBReceiveEvent GetOnReceive()
        {
            TSBReceiveEvent Result = base.GetOnReceive();
            return Result;
        }

        /// <summary>
        /// Delegates signing to the OnRemoteSign handler. A missing handler and an empty result
        /// both raise the same "Remote signing failed" error.
        /// </summary>
        protected internal byte[] SignRemote(TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Hash)
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            if (FOnRemoteSign != default)
            {
                FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref result);
            }

            if ((result != default ? result.Length : 0) == 0)
            {
                throw new EElSSLServerError(73742, "Remote signing failed");
            }

            return result;
        }

        /// <summary>
        /// Same contract as SignRemote, for decryption: an empty or absent result from
        /// OnRemoteDecrypt always throws.
        /// </summary>
        protected internal byte[] DecryptRemote(TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Data)
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            if (FOnRemoteDecrypt != default)
            {
                FOnRemoteDecrypt(this, KeyMaterial, Crypto, Data, ref result);
            }

            if ((result != default ? result.Length : 0) == 0)
            {
                throw new EElSSLServerError(73745, "Remote decryption failed");
            }

            return result;
        }

        protected internal void RaiseInternalException()
        {
            throw new EElSSLServerError(75797, "Internal error");
        }

        /// <summary>
        /// The base server returns an empty cookie. Derived classes may override this to supply
        /// one.
        /// </summary>
        protected internal virtual byte[] GenerateCookie()
        {
            return SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Picks the session ID from the parameter set that matches FVersion: 1 for SSL2, 2 for
        /// SSL3, and 4, 8, 16 or 32 for the TLS family. Any other value gives an empty array.
        /// </summary>
        protected internal byte[] GetSessionID()
        {
            byte[] result = default(byte[]);
            switch (FVersion)
            {
                case 1:
                    result = FSSL2SecureParams.SessionID;
                    break;
                case 2:
                    result = FSSL3SecureParams.SessionID;
                    break;
                case 4:
                case 8:
                case 16:
                case 32:
                    result = FTLS1SecureParams.SessionID;
                    break;
                default:
                    SBUtils.__Global.SetLength(ref result, 0);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Stored in FDTLSUseVerificationRequests, which the constructor sets to true.
        /// </summary>
        public virtual bool UseClientVerification
        {
            get
            {
                return FDTLSUseVerificationRequests;
            }
            set
            {
                FDTLSUseVerificationRequests = value;
            }
        }

        protected internal override TElSSLConnectionInfo CreateConnectionInfo()
        {
            // Supplies the server-specific connection info object that the base class works with.
            TElSSLConnectionInfo Result = new TElServerSSLConnectionInfo(this);

            return Result;
        }

        public TElSSLServer(Component Owner)
        {
            int i ;
            int Count ;
            TElSSLServer currThis = this;

            FError = false;
            // The input and output buffers start at 16384 bytes each.
            SBUtils.__Global.SetLength(ref FOutBuffer, 16384);
            // 32-byte client and server randoms and a 48-byte master secret are the fixed sizes in
            // the SSL3 and TLS handshakes.
            FSSL3SecureParams.ClientRandom = new byte[32] ;
            FSSL3SecureParams.ServerRandom = new byte[32] ;
            FSSL3SecureParams.MasterSecret = new byte[48] ;
            FTLS1SecureParams.ClientRandom = new byte[32] ;
            FTLS1SecureParams.ServerRandom = new byte[32] ;
            FTLS1SecureParams.MasterSecret = new byte[48] ;

            FHandshakeMD5 = new TElHashFunction(28930, default(TElCustomCryptoProvider));
            FHandshakeSHA1 = new TElHashFunction(28929, default(TElCustomCryptoProvider));

            SBUtils.__Global.SetLength(ref FInBuffer, 16384);
            FCertStorage = default(TElCustomCertStorage);
            FKeyStorage = default(TElKeyMaterialStorage);
            // -1 means no server certificate has been chosen yet. Open resets it to this value
            // too.
            FCertificateIndex = -1;
            FForceCertificateChain = false;
            FForceFullAuthWithPSK = false;
            FSessionTicketLifetime = (uint)(600);
            FEnabled = true;
            FAuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
            FClientCertReceived = false;
            FZlibInitialized = false;
            FExtensions = new TElServerSSLExtensions();
            FExtensions.StrictCertRequest = false;
            FPeerExtensions = new TElClientSSLExtensions();
            FMaxFragmentLength = 12000;
            FClientRSAParams = new TElRSAKeyMaterial();
            FClientDSSParams = new TElDSAKeyMaterial();
            FClientECParams = new TElECKeyMaterial();
            FDSSParams = new TElDSAKeyMaterial();
            FDHParams = new TElDHKeyMaterial();
            FECParams = new TElECKeyMaterial();
            FKeyExchangeDHParams = new TElDHKeyMaterial();
            FSRPParams = new TElSRPKeyMaterial();
            FCertDHParams = new TElDHKeyMaterial();
            FDTLSUseVerificationRequests = true;
            FClientCerts = new TElMemoryCertStorage(default(Component));
            FChain = default;
            // Sets indexed flags 1 through 30 to true through this class's indexer.
            for (i = 1, Count = 30; i <= Count; i++)
            {
                currThis[i] = true;
            }

            // Sets EC point flags 0 through 2 to true.
            for (i = 0, Count = 2; i <= Count; i++)
            {
                currThis.set_ECPoints(i, true);
            }

            FECCurveType = 3;
            FECParams.Curve = 25101;
            // The EC curve and point extensions start disabled.
            FExtensions.ECCurves.Enabled = false;
            FExtensions.ECPoints.Enabled = false;

            // The version set starts at TLS 1.2 plus TLS 1.3, following the flag values noted in
            // Open.
            FVersions = 48; /* sbfTLS12 | sbfTLS13 */

            FLastChain = new TElMemoryCertStorage(default(Component));
            FUseNewCertificateTypeExtension = false;

            FOnlyWithExtendedMasterSecret = false;
            FMinDHKeyLength = 0;
            FUseUniqueDHKeys = false;

            FTLS13ClientKeyShare = new TElSSLKeyShare();
            FTLS13ServerKeyShare = new TElSSLKeyShareInfo();

            SBUtils.__Global.SetLength(ref FTLS13PSKSecret, 0);
            SBUtils.__Global.SetLength(ref FTLS13DHESecret, 0);
            SBUtils.__Global.SetLength(ref FTLS13ClientTrafficSecret, 0);
            SBUtils.__Global.SetLength(ref FTLS13ServerTrafficSecret, 0);
            SBUtils.__Global.SetLength(ref FTLS13ResMasterSecret, 0);
            SBUtils.__Global.SetLength(ref FTLS13ExporterMasterSecret, 0);

            FAllowPSKOnly = true;
            FAllowEarlyData = false;

            FTLS1BatchActive = false;
            SBUtils.__Global.SetLength(ref FTLS1BatchCache, 0);

            // These receive buffers come from the SSL environment's memory manager, and Destroy
            // returns them through TElSSLEnvironment.ReleaseArray, not SBUtils.
            FDecBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
            FRecvBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(32768);

            // Runs after every field is initialised, so whatever the predefined configuration sets
            // replaces the defaults assigned above.
            Configure(TSBSSLPredefinedConfiguration.spcDefault);
        }

        public TElSSLServer() : this(default(Component))
        {
        }

        /// <summary>
        /// Each owned object is released through FreeAndNil, which leaves the field null.
        /// </summary>
        public override void Destroy()
        {
            object TempObj ;
            TElSSLServer currThis = this;

            TempObj = FTLS13ClientKeyShare;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FTLS13ClientKeyShare = (TElSSLKeyShare)TempObj;

            TempObj = FTLS13ServerKeyShare;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FTLS13ServerKeyShare = (TElSSLKeyShareInfo)TempObj;

            TempObj = FClientCerts;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FClientCerts = (TElCustomCertStorage)TempObj;

            TempObj = FClientRSAParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FClientRSAParams = (TElRSAKeyMaterial)TempObj;

            TempObj = FClientECParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FClientECParams = (TElECKeyMaterial)TempObj;

            TempObj = FDSSParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FDSSParams = (TElDSAKeyMaterial)TempObj;

            TempObj = FClientDSSParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FClientDSSParams = (TElDSAKeyMaterial)TempObj;

            TempObj = FDHParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FDHParams = (TElDHKeyMaterial)TempObj;

            TempObj = FKeyExchangeDHParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FKeyExchangeDHParams = (TElDHKeyMaterial)TempObj;

            TempObj = FHandshakeSHA1;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FHandshakeSHA1 = (TElHashFunction)TempObj;

            TempObj = FHandshakeMD5;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FHandshakeMD5 = (TElHashFunction)TempObj;

            TempObj = FECParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FECParams = (TElECKeyMaterial)TempObj;

            TempObj = FSRPParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSRPParams = (TElSRPKeyMaterial)TempObj;

            TempObj = FCertDHParams;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCertDHParams = (TElDHKeyMaterial)TempObj;

            TempObj = FChain;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FChain = (TElX509CertificateChain)TempObj;

            // The session pool is detached through its property here, not freed through
            // FreeAndNil.
            currThis.SessionPool = default;

            TempObj = FExtensions;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FExtensions = (TElServerSSLExtensions)TempObj;

            TempObj = FPeerExtensions;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FPeerExtensions = (TElClientSSLExtensions)TempObj;

            TempObj = FLastChain;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FLastChain = (TElMemoryCertStorage)TempObj;

            // Cipher objects, compression state and pooled buffers are released after the objects
            // above, and secure-parameter cleanup runs just before base.Destroy.
            currThis.ResetCryptos();
            currThis.ResetPrevCryptos();

            currThis.FinalizeZlib();

            TElSSLEnvironment.ReleaseArray(ref FDecBuffer);
            TElSSLEnvironment.ReleaseArray(ref FRecvBuffer);
            SBUtils.__Global.ReleaseArray(ref FInBuffer);
            SBUtils.__Global.ReleaseArray(ref FOutBuffer);
            SBUtils.__Global.ReleaseArray(ref FHandshakeBuffer);
            SBUtils.__Global.ReleaseArray(ref FHandshakeBufferToSecret);
            SBUtils.__Global.ReleaseArray(ref FHandshakeBufferMK);
            SBUtils.__Global.ReleaseArray(ref FHandshakeBufferCHSH);
            SBUtils.__Global.ReleaseArray(ref FHandshakeBufferRes);
            SBUtils.__Global.ReleaseArray(ref FHandshakeSpool);
            SBUtils.__Global.ReleaseArray(ref FClientHelloCache);
            SBUtils.__Global.ReleaseArray(ref FDTLSHandshakeCache);
            SBUtils.__Global.ReleaseArray(ref FSessionTicket);
            SBUtils.__Global.ReleaseArray(ref FLastClientVerify);
            SBUtils.__Global.ReleaseArray(ref FLastServerVerify);
            SBUtils.__Global.ReleaseArray(ref FDTLSCookie);

            FSSL2SecureParams.Cleanup();
            FSSL3SecureParams.Cleanup();
            FTLS1SecureParams.Cleanup();

            base.Destroy();
        }

        public override void Configure(TSBSSLPredefinedConfiguration Configuration)
        {
            // gim runs before the base configuration. gin runs after it only for the highly secure
            // preset.
            gim();
            base.Configure(Configuration);
            if (Configuration == TSBSSLPredefinedConfiguration.spcHighlySecure)
            {
                gin();
            }
        }

        public override void Open()
        {
            TElSSLServer currThis = this;

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, currThis.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "Open", "Start");
            }

            // Checking for the license key
            SBUtils.__Global.CheckLicenseKey();
            // Open refuses to start when a license key is set but does not include the required
            // package.
            if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(8)))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if ((SBUtils.__Global.GetTimeLen() != 1) && (FEnabled))
            {
                __Global.TickCounter();
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

            // Every per-connection reset below happens inside the critical section, so it does not
            // interleave with locked send and receive work.
            currThis.EnterCS();
            try
            {
                FTotalBytesSent = 0;
                FTotalBytesReceived = 0;
                object TempObj = FChain;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FChain = (TElX509CertificateChain)TempObj;
                FInBufferIndex = 0;
                // The first read waits for 2 bytes, in the record-header state, before
                // AnalyzeBuffer is called.
                FInBufferNeeded = 2;
                FServerState = TSBServerState.ssBeforeNegotiation;
                FReceiveState = TSBReceiveState.rsRecordHeaderWanted;

                FCertHashAlgorithm = 32767;

                if (!FUseDTLS)
                {
                    // For stream TLS the record version stays 0.0 until the handshake fixes it.
                    FSSLVersion.Major = (byte)(0);
                    FSSLVersion.Minor = (byte)(0);
                }
                else
                {
                    // DTLS starts at version 8, resets the outgoing handshake sequence to 0, and
                    // sets the incoming one to -1, so the first expected message is 0.
                    FVersion = 8;/*sbfDTLS10*/
                    FDTLSHandshakeMessageSeq = 0;
                    FDTLSIncomingHandshakeMessageSeq = -1;

                    // When bit 2 of Options is set, the record version is 1.0. Otherwise 254.253,
                    // the DTLS 1.2 wire version, is used if TLS 1.2 is in Versions, and 254.255,
                    // the DTLS 1.0 wire version, if it is not.
                    if ((2 & currThis.Options) == 2)
                    {
                        FSSLVersion.Major = (byte)(1);
                        FSSLVersion.Minor = (byte)(0);
                    }
                    else if ((FVersions & 16) == 16)
                    {
                        FVersion = 16;/*sbfDTLS12*/
                        FSSLVersion.Major = (byte)(254);
                        FSSLVersion.Minor = (byte)(253);
                    }
                    else
                    {
                        FSSLVersion.Major = (byte)(254);
                        FSSLVersion.Minor = (byte)(255);
                    }
                }

                // The running handshake hashes and the handshake buffer are cleared, so Finished
                // computation starts fresh for the new handshake.
                FHandshakeSHA1.Reset();
                FHandshakeMD5.Reset();

                currThis.InitHandshakeBuffer();

                FServerSeqNum = 0;
                FClientSeqNum = 0;
                FPrevServerSeqNum = 0;

                FRenegotiating = false;
                FTLS13SessionReused = false;
                FStatelessRenegotiating = false;
                FClientCertReceived = false;
                FCompressionAlgorithm = 0;
                FCertificateIndex = -1;

                SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);

                FLastClientVerify = SBUtils.__Global.EmptyArray();
                FLastServerVerify = SBUtils.__Global.EmptyArray();

                currThis.ResetCryptos();
                if (FZlibInitialized)
                {
                    currThis.FinalizeZlib();
                }

                FError = false;
                FTLS1ServerEpoch = 0;
                FTLS1ClientEpoch = 0;
                FClientHelloReceived = false;

                FClientCerts.Clear();
                FLastChain.Clear();

                if (FUseDTLS)
                {
                    SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
                    currThis.DTLSResetPacketWindow();
                    currThis.DTLSResetPrevPacketWindow();
                }

                FTLS13ClientKeyShare.Reset();
                FTLS13ServerKeyShare.Reset();

                SBUtils.__Global.SetLength(ref FTLS13PSKSecret, 0);
                SBUtils.__Global.SetLength(ref FTLS13DHESecret, 0);
                SBUtils.__Global.SetLength(ref FTLS13ClientTrafficSecret, 0);
                SBUtils.__Global.SetLength(ref FTLS13ServerTrafficSecret, 0);
                SBUtils.__Global.SetLength(ref FTLS13ResMasterSecret, 0);
                SBUtils.__Global.SetLength(ref FTLS13ExporterMasterSecret, 0);

                FCertReqSent = false;
                FCertReqCtx = SBUtils.__Global.EmptyArray();
                FCertReqResult = TSBSSLCertReqResult.crrCertNotReceived;

                // Rejects a version set that has SSL2 and a TLS version but no SSL3. For example,
                // FVersions = 1|4 throws here.
                if (((FVersions & 1 /* sbfSSL20 */) == 1)
                    && (((FVersions & 4 /* sbfTLS10 */) == 4)
                        || ((FVersions & 8 /* sbfTLS11 */) == 8)
                        || ((FVersions & 16 /* sbfTLS12 */) == 16))
                    && ((FVersions & 2 /* sbfSSL30 */) == 0))
                {
                    throw new EElSecureServerError("Invalid SSL version. Please check Versions property.");
                }

                // Rejects SSL3 with TLS 1.1 but without TLS 1.0. The enabled range cannot skip TLS
                // 1.0 between them.
                if (((FVersions & 2 /* sbfSSL30 */) == 2)
                    && ((FVersions & 8 /* sbfTLS11 */) == 8)
                    && ((FVersions & 4 /* sbfTLS10 */) == 0))
                {
                    throw new EElSecureServerError("Invalid SSL version. Please check Versions property.");
                }

                FSecureHandshake = false;
                FSelectedServerCertificateType = TElSSLCertificateType.ctX509;
                FSelectedClientCertificateType = TElSSLCertificateType.ctX509;
                FPeerExtensions.Clear();
                FPeerExtensions.DisableAll();
                FMaxFragmentLength = 12000;

                FTLS1BatchActive = false;
                SBUtils.__Global.SetLength(ref FTLS1BatchCache, 0);

                // In plain mode no handshake takes place, so the connection is reported open at
                // once with non-secure info.
                if (!FEnabled)
                {
                    FConnectionInfo.InitializeNonSecure();
                    currThis.DoOpenConnection();
                }
            }
            finally
            {
                currThis.LeaveCS();
            }

        }

        /// <summary>
        /// With Silent false and secure mode on, a warning-level close_notify alert (level 1,
        /// description 0) is sent for SSL3 and the TLS versions. SSL2 and unknown versions send no
        /// alert.
        /// </summary>
        public override void Close(bool Silent = false)
        {
            TElSSLServer currThis = this;

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, currThis.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "Close", "Start");
            }

            currThis.EnterCS();
            try
            {
                try
                {
                    if (FEnabled && (!Silent))
                    {
                        if (FVersion == 2 /* sbfSSL30 */)
                        {
                            currThis.SSL3SendServerAlert(1, 0);
                        }
                        else if (FVersion == 4 /* sbfTLS10 */ || FVersion == 8 /* sbfTLS11 */ || FVersion == 16 /* sbfTLS12 */ || FVersion == 32 /* sbfTLS13 */)
                        {
                            currThis.TLS1SendServerAlert(1, 0);
                        }
                    }
                }
                finally
                {
                    // In a finally block, so the close is always reported with reason crClose,
                    // even if sending the alert throws.
                    currThis.DoCloseConnection(TSBCloseReason.crClose);
                }
            }
            finally
            {
                currThis.LeaveCS();
            }
        }

        public void SendData(byte[] Buffer) {
            // A null buffer becomes a zero-length send, which transmits nothing.
            SendData(Buffer, 0, Buffer != default ? Buffer.Length : 0);
        }

        public void SendData(byte[] Buffer, int StartIndex, int Size)
        {
            TElSSLServer currThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, currThis.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SendData", "Size: " + SBStrUtils.__Global.IntToStr(Size));
            }

            currThis.EnterCS();
            try
            {
                int maxDataSize;
                if (FUseDTLS)
                {
                    // Under DTLS each block must fit in one datagram. Oversized data throws unless
                    // SplitLongData allows splitting at MaxDataSize.
                    if (!SplitLongData && Size > MaxDataSize)
                    {
                        throw new EElSSLError("Data too long");
                    }
                    maxDataSize = MaxDataSize;
                }
                else
                {
                    // Stream TLS always splits data into blocks of at most 12000 bytes.
                    maxDataSize = 12000;
                }

                int currOfs = 0;

                // Example: 30000 bytes over TLS go out as 12000, 12000 and 6000. The loop stops
                // early if the connection becomes inactive, and the remaining bytes are not sent.
                while (currThis.Active && (Size > 0))
                {
                    long blockSize = SBUtils.__Global.Min((long)maxDataSize, (long)Size);
                    currThis.SendBlock(Buffer, StartIndex + currOfs, (int)(blockSize));

                    currOfs += (int)(blockSize);
                    Size -= (int)(blockSize);
                }
            }
            finally
            {
                currThis.LeaveCS();
            }
        }

        /// <summary>
        /// Returns false and sends nothing when heartbeat requests are not allowed. Otherwise it
        /// returns true after sending one request.
        /// </summary>
        public bool SendKeepAlive()
        {
            TElSSLServer currThis = this;
            bool Result = FHeartbeatAllowRequest;
            if (!FHeartbeatAllowRequest)
            {
                return Result;
            }

            currThis.EnterCS();
            try
            {
                byte[] heartbeat = currThis.CreateHeartbeatRequest();

                // Content type 24 is the heartbeat record type. It is encrypted under the current
                // server epoch.
                currThis.TLS1SendEncrypted(24, heartbeat, 0, heartbeat != default ? heartbeat.Length : 0, FTLS1ServerEpoch);

                SBUtils.__Global.ReleaseArray(ref heartbeat);
            }
            finally
            {
                currThis.LeaveCS();
            }

            return Result;
        }

        public override void DataAvailable()
        {
            TElSSLServer currThis = this;
            // In plain mode the buffer position is reset on every call, and reads are not tied to
            // the record length.
            if (!FEnabled)
            {
                FInBufferIndex = 0;
                FInBufferNeeded = 12000;
            }

            int Rcvd;

            // Stream TLS reads at most what the current record step still needs, capped at 32768.
            // For example, with FInBufferNeeded 2 and only 1 byte received, the index becomes 1,
            // the need becomes 1, and AnalyzeBuffer waits for the next call.
            int RequestedSize = (int)(SBUtils.__Global.Min(32768L, (long)FInBufferNeeded));

            if (!FUseDTLS)
            {
                currThis.DoReceive(ref FRecvBuffer, RequestedSize, out Rcvd);
                if (Rcvd > 0)
                {
                    SBUtils.__Global.SBMove(FRecvBuffer, 0, FInBuffer, FInBufferIndex, Rcvd);
                }

                // Zero or a negative value from DoReceive ends the call with the buffer state
                // unchanged.
                if (Rcvd <= 0)
                {
                    return;
                }

                if (!FEnabled)
                {
                    // Plain-mode bytes go straight to the application through DoData and never
                    // enter the record parser.
                    currThis.DoData(FRecvBuffer, 0, Rcvd);
                    return;
                }

                FInBufferIndex = FInBufferIndex + Rcvd;
                FInBufferNeeded = FInBufferNeeded - Rcvd;
                if (FInBufferNeeded <= 0)
                {
                    // AnalyzeBuffer is called only when the full amount requested for the current
                    // step has arrived.
                    currThis.AnalyzeBuffer();
                }
            }
            else
            {
                currThis.EnterCS();
                try
                {
                    // DTLS reads one datagram of up to 12000 bytes and always places it at the
                    // start of FInBuffer, so each datagram is parsed on its own.
                    FInBufferNeeded = 12000;
                    currThis.DoReceive(ref FRecvBuffer, FInBufferNeeded, out Rcvd);
                    if (Rcvd > 0)
                    {
                        SBUtils.__Global.SBMove(FRecvBuffer, 0, FInBuffer, 0, Rcvd);
                    }

                    if (Rcvd <= 0)
                    {
                        return;
                    }

                    if (!FEnabled)
                    {
                        currThis.DoData(FRecvBuffer, 0, Rcvd);
                        return;
                    }

                    // The whole datagram is parsed at once, with no need counter.
                    FInBufferIndex = Rcvd;
                    currThis.AnalyzeBuffer();
                }
                finally
                {
                    currThis.LeaveCS();
                }
            }
        }

        /// <summary>
        /// Validates the client chain received in the handshake. Without a client storage, or with
        /// no chain or an empty one, the result is cvStorageError and Reason is left unchanged.
        /// </summary>
        public void InternalValidate(ref TSBCertificateValidity Validity, ref int Reason)
        {
            TElSSLServer currThis = this;
            currThis.EnterCS();
            try
            {
                if (FClientCertStorage != default && FChain != default && FChain.Count > 0)
                {
                    // The chain itself is checked first. Only if that returns cvOk is its last
                    // certificate checked against the client certificate storage.
                    Validity = FChain.Validate(ref Reason, SBUtils.__Global.DateTimeFromOADate(0));
                    if (Validity == TSBCertificateValidity.cvOk)
                    {
                        Validity = FClientCertStorage.Validate(FChain[FChain.Count - 1], ref Reason, SBUtils.__Global.DateTimeFromOADate(0));
                    }
                }
                else
                {
                    Validity = TSBCertificateValidity.cvStorageError;
                }
            }
            finally
            {
                currThis.LeaveCS();
            }
        }
    }
}
