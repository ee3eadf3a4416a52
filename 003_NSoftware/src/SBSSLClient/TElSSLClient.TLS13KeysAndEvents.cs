namespace SBSSLClient
{
    using System;
    using SBCertValidator;
    using SBConstants;
    using SBCustomCertStorage;
    using SBCustomCrypto;
    using SBCryptoProv;
    using SBHashFunction;
    using SBPublicKeyCrypto;
    using SBStrUtils;
    using SBSymmetricCrypto;
    using SBX509;
    using SBSSLCommon;
    using SBSSLConstants;
    using SBUtils;
    public partial class TElSSLClient : TElSSLClass
    {
        /// <summary>
        /// Derives the server write key and IV from ServerSecret and rebuilds the inbound decryptor
        /// around them. TLS13UpdateInboundKeys calls it after each inbound key update. The "key"
        /// and "iv" labels with an empty context give outputs of KeySize and IVSize bytes, both
        /// taken from the current cipher suite. If the factory cannot create a cipher, the method
        /// reports an illegal-parameter error, closes the connection and returns with the old
        /// decryptor already freed.
        /// </summary>
        protected internal void TLS13DeriveApplyServerEncryptionKeys(int HashAlg, byte[] ServerSecret)
        {
            TElSSLClient client = this;
            int algorithm;
            int macAlgorithm;
            TElSymmetricCryptoFactory factory;
            TSBSymmetricCryptoMode mode;
            int tagSize = 0;
            byte[] nonce = null;
            FTLS1ServerWriteKey = client.HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("key"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.KeySize);
            FTLS1ServerWriteIV = client.HKDFExpandLabel(HashAlg, ServerSecret, SBStrUtils.__Global.StrToUTF8("iv"), SBUtils.__Global.EmptyArray(), FTLS1CurrentCipherSuite.IVSize);
            // Holds the MAC code for the AEAD cipher; only the ChaCha20-Poly1305 branch overrides
            // it, and it is passed to the factory only in that case.
            macAlgorithm = 32767;
            if ((int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 11)
            {
                algorithm = 28677;
                mode = TSBSymmetricCryptoMode.cmGCM;
            }
            else if ((int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 16 || (int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 17)
            {
                algorithm = 28677;
                mode = TSBSymmetricCryptoMode.cmCCM;
                // Suite code 17 selects the short 8-byte CCM tag and code 16 the full 16-byte tag;
                // both use the same cipher code.
                if ((int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 17)
                    tagSize = 8;
                else
                    tagSize = 16;
                // CCM takes its nonce from the crypto object, so a buffer of IVSize bytes is
                // allocated here and assigned after creation.
                SBUtils.__Global.SetLength(ref nonce, (int)FTLS1CurrentCipherSuite.IVSize);
            }
            else if ((int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 12)
            {
                algorithm = 28679;
                mode = TSBSymmetricCryptoMode.cmGCM;
            }
            else if ((int)(FTLS1CurrentCipherSuite.EncryptAlgorithm) == 15)
            {
                algorithm = 28708;
                macAlgorithm = 29462;
                mode = TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
            }
            else
            {
                // Unknown suite codes fall through to a placeholder cipher with the default mode,
                // which the factory may refuse; a null result is handled below.
                algorithm = 32767;
                mode = TSBSymmetricCryptoMode.cmDefault;
            }
            object inputCryptoObj;
            object inputKeyMaterialObj;
            // The previous decryptor and key material are released before new ones are built.
            // FreeAndNil works on an object reference, so each field is boxed, freed and cast
            // back, which leaves it null.
            if (FInputCrypto != null)
            {
                inputCryptoObj = FInputCrypto;
                SBUtils.__Global.FreeAndNil(ref inputCryptoObj);
                FInputCrypto = (TElSymmetricCrypto) inputCryptoObj;
            }

            if (FInputKeyMaterial != null)
            {
                inputKeyMaterialObj = FInputKeyMaterial;
                SBUtils.__Global.FreeAndNil(ref inputKeyMaterialObj);
                FInputKeyMaterial = (TElSymmetricKeyMaterial) inputKeyMaterialObj;
            }

            object factoryObj;
            factory = new TElSymmetricCryptoFactory();
            try
            {
                // Key material is created first and attached to the cipher before the key bytes
                // are set, so the decryptor reads the new key when InitializeDecryption runs.
                FInputKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
                if (mode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
                    FInputCrypto = factory.CreateInstance(algorithm, macAlgorithm, TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305);
                else
                    FInputCrypto = factory.CreateInstance(algorithm, mode);
                if (FInputCrypto == null)
                {
                    client.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
                    DoCloseConnection(TSBCloseReason.crError);
                    return;
                }

                FInputCrypto.KeyMaterial = FInputKeyMaterial;
                FInputKeyMaterial.Key = FTLS1ServerWriteKey;
                // AEAD record protection carries its own framing, so block padding is turned off.
                FInputCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
                if (mode == TSBSymmetricCryptoMode.cmCCM)
                {
                    FInputCrypto.TagSize = tagSize;
                    FInputCrypto.Nonce = nonce;
                }

                FInputCrypto.InitializeDecryption();
                // Record sequence numbers restart at zero under each new TLS 1.3 key. Without this
                // reset, the first record under the new key would be decrypted with a stale
                // sequence number.
                FTLS1ServerSeqNum = 0;
            }
            finally
            {
                factoryObj = factory;
                SBUtils.__Global.FreeAndNil(ref factoryObj);
                factory = (TElSymmetricCryptoFactory) factoryObj;
            }
        }

        /// <summary>
        /// Handles an inbound TLS 1.3 key update. The next server traffic secret is
        /// HKDF-Expand-Label of the current one with label "traffic upd" and an empty context. Its
        /// length equals the digest size, so a 384-bit digest gives 384 &gt;&gt; 3 = 48 bytes. The
        /// stored secret is replaced before the new keys are applied, so later updates chain from
        /// it.
        /// </summary>
        protected internal void TLS13UpdateInboundKeys()
        {
            TElSSLClient client = this;
            int hashAlgorithm = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(client.FTLS1CurrentCipherSuite.DigestAlgorithm);
            FTLS13ServerTrafficSecret = client.HKDFExpandLabel(hashAlgorithm, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8("traffic upd"), SBUtils.__Global.EmptyArray(), TElHashFunction.GetDigestSizeBits(hashAlgorithm, null) >> 3);
            client.TLS13DeriveApplyServerEncryptionKeys(hashAlgorithm, FTLS13ServerTrafficSecret);
        }

        /// <summary>
        /// Outbound counterpart of TLS13UpdateInboundKeys: rolls the client traffic secret forward
        /// with the same label and length rule, then rebuilds the client-side keys from the new
        /// secret.
        /// </summary>
        protected internal void TLS13UpdateOutboundKeys()
        {
            TElSSLClient client = this;
            int hashAlgorithm = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(client.FTLS1CurrentCipherSuite.DigestAlgorithm);
            FTLS13ClientTrafficSecret = client.HKDFExpandLabel(hashAlgorithm, FTLS13ClientTrafficSecret, SBStrUtils.__Global.StrToUTF8("traffic upd"), SBUtils.__Global.EmptyArray(), TElHashFunction.GetDigestSizeBits(hashAlgorithm, null) >> 3);
            client.TLS13DeriveApplyClientEncryptionKeys(hashAlgorithm, FTLS13ClientTrafficSecret);
        }

        /// <summary>
        /// Parses a peer certificate from Buffer and copies its public key into the parameter
        /// object for its key family; later key exchange or signature checks read from there. A
        /// parse failure sends a fatal bad-certificate alert and reports an error, unless the
        /// default exception handler chooses to rethrow. When Validate is set, a failing validation
        /// result sends the matching fatal alert and closes the connection. The certificate object
        /// is freed on every exit path.
        /// </summary>
        protected internal void GetKeyFromCertificate(byte[] Buffer, bool Validate)
        {
            TElSSLClient client = this;
            TElX509Certificate certificate = new TElX509Certificate(null);
            TSBCertificateValidity validity;
            int reason;
            TSBAlertDescription alert;
            int keySize;
            object chainObj;
            object certificateObj;
            try
            {
                try
                {
                    certificate.LoadFromBuffer(Buffer);
                }
                catch (Exception ex)
                {
                    // Gives the global exception handler the first choice; a true result
                    // propagates the original exception instead of converting it into an alert.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, client.InternalObjectID))
                        throw;
                    client.SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadCertificate);
                    client.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadCertificate), true, false);
                    return;
                }

                // The hash is taken from the certificate's signature algorithm before validation,
                // so it is set even when validation later fails.
                FCertHashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(certificate.SignatureAlgorithm);
                if (Validate)
                {
                    if (FChain != null)
                    {
                        chainObj = FChain;
                        SBUtils.__Global.FreeAndNil(ref chainObj);
                        FChain = (TElX509CertificateChain) chainObj;
                    }

                    // Any earlier chain is freed and replaced with a one-element chain holding
                    // this certificate, which is what the validation handler can inspect through
                    // Chain.
                    FChain = new TElX509CertificateChain(null);
                    FChain.Add(certificate);
                    // The result starts as invalid with reason 0, so a handler that leaves them
                    // untouched causes rejection.
                    validity = TSBCertificateValidity.cvInvalid;
                    reason = 0;
                    DoCertificateValidate(certificate, ref validity, ref reason);
                    if (validity != TSBCertificateValidity.cvOk)
                    {
                        // The handler's reason code is turned into a specific TLS alert. The same
                        // alert is both sent to the peer and reported locally.
                        alert = SBSSLCommon.__Global.GetAlertDescriptionFromValidityReason(reason);
                        client.SSLSendAlert(TSBAlertLevel.alFatal, alert);
                        client.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(alert), true, false);
                        DoCloseConnection(SBUtils.TSBCloseReason.crError);
                        return;
                    }
                }

                if (SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 15
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 16
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 17
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 18
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 17
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 19
                        || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 20
                        || SBX509.__Global.CertAlgorithmId(certificate.PublicKeyAlgorithm) == 21)
                {
                    FECParams.Assign(certificate.KeyMaterial);
                    // The first SavePublic call starts from a size of 0 to learn the encoded
                    // length. The buffer is then resized and a second call writes the key into it.
                    keySize = 0;
                    FECParams.SavePublic(ref FECKey, 0, ref keySize);
                    SBUtils.__Global.SetLength(ref FECKey, keySize);
                    FECParams.SavePublic(ref FECKey, 0, ref keySize);
                    FECCurve = FECParams.Curve;
                    FKeyAvailable = true;
                }
                else if (SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 1
                                       || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 2
                                       || SBX509.__Global.CertAlgorithmId(certificate.SignatureAlgorithm) == 3
                                       || SBX509.__Global.CertAlgorithmId(certificate.PublicKeyAlgorithm) == 0)
                {
                    // An RSA key is stored only if no key was taken earlier, so the first RSA
                    // certificate processed on the connection provides the key.
                    if (!FKeyAvailable)
                    {
                        FRSAParams.Assign(certificate.KeyMaterial);
                        FKeyAvailable = true;
                    }
                }
                else if (SBX509.__Global.CertAlgorithmId(certificate.PublicKeyAlgorithm) == 4)
                {
                    FDSSParams.Assign(certificate.KeyMaterial);
                }
                else if (SBX509.__Global.CertAlgorithmId(certificate.PublicKeyAlgorithm) == 6)
                {
                    FDHParams.Assign(certificate.KeyMaterial);
                }
            }
            finally
            {
                certificateObj = certificate;
                SBUtils.__Global.FreeAndNil(ref certificateObj);
                certificate = (TElX509Certificate) certificateObj;
            }
        }

        /// <summary>
        /// Walks the signature algorithms in FExtensions in list order and returns true with the
        /// first code usable with Cert's key type. SigScheme stays -1 and the result is false when
        /// the list is empty, when nothing matches, or when the key type is none of the three
        /// handled kinds.
        /// </summary>
        protected internal bool GetSigSchemeFromCert(TElX509Certificate Cert, bool EnforceExtendedReqs, ref int SigScheme)
        {
            int index;
            bool found = false;
            SigScheme = -1;
            // The count is one less than the list size, then incremented inside the guard, so the
            // do-while visits indexes 0 through Count-1. An empty list makes the guard fail and
            // skips the loop.
            int count = FExtensions.SignatureAlgorithms.Count - 1;
            index = 0;
            if (index <= count)
            {
                count++;
                do
                {
                    if (Cert.KeyMaterial is TElRSAKeyMaterial)
                    {
                        if (Cert.PublicKeyAlgorithm != 11)
                        {
                            // For RSA keys whose public-key algorithm code is not 11,
                            // EnforceExtendedReqs narrows the accepted codes from seven to the
                            // three 2052–2054 values.
                            if (EnforceExtendedReqs)
                                found = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2052 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2053 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2054;
                            else
                                found = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 513 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 1025 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 1281 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 1537 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2052 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2053 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2054;
                        }
                        else
                        {
                            found = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2057 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2064 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2065;
                        }
                    }
                    else if (Cert.KeyMaterial is TElECKeyMaterial)
                    {
                        // Matching EC schemes depends on the key's curve details, so the check is
                        // delegated to SigSchemeMatchesKey.
                        found = SigSchemeMatchesKey(FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index), Cert.KeyMaterial, EnforceExtendedReqs);
                    }
                    else if (Cert.KeyMaterial is TElEdDSAKeyMaterial)
                    {
                        // Each EdDSA scheme code pairs with one public-key algorithm code, 2055
                        // with 88 and 2056 with 89, so a scheme is accepted only for its own key
                        // kind.
                        found = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2055 && Cert.PublicKeyAlgorithm == 88 || FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index) == 2056 && Cert.PublicKeyAlgorithm == 89;
                    }
                    if (found)
                    {
                        SigScheme = FExtensions.SignatureAlgorithms.get_TLS13Algorithms(index);
                        break;
                    }

                    index += 1;
                }
                while (index != count);
            }

            return found;
        }

        /// <summary>
        /// Starts (Value true) or shuts down (Value false) the secure session, and does nothing if
        /// the session is already in the requested state. Before starting, the enabled-version
        /// flags are checked for combinations the handshake code cannot negotiate, and each
        /// rejected combination throws with its own message. Shutdown calls the de-initializer for
        /// the negotiated version.
        /// </summary>
        protected internal void SSLNegotiate(bool Value)
        {
            TElSSLClient client = this;
            if (Value == FActive)
                return;
            if (client.FVersions == 0)
                throw new EElSecureClientError("Invalid SSL version");
            if (FUsedCertificateTypeExtension == TSBCertificateTypeExtension.cteOld && FExtensions.ServerCertificateType.CheckCertType(TElSSLCertificateType.ctRawKey))
                throw new EElSecureClientError("Old style certificate type extension does not support raw public keys");
            if (Value)
            {
                // The flags are 1 = SSL 2.0, 2 = SSL 3.0, 4 = TLS 1.0, 8 = TLS 1.1, 32 = TLS 1.3,
                // going by the messages. Enabling SSL 2.0 together with any TLS flag requires SSL
                // 3.0 as well.
                if (client.VersionEnabled(1) && (client.VersionEnabled(4) || client.VersionEnabled(8) || client.VersionEnabled(16) || client.VersionEnabled(32)) && !client.VersionEnabled(2))
                    throw new EElSecureClientError(0x12008, "Cannot support SSL 2.0 and TLS 1.0 and not support SSL 3.0");
                if (client.VersionEnabled(2) && client.VersionEnabled(8) && !client.VersionEnabled(4))
                    throw new EElSecureClientError(0x12008, "Cannot support SSL 3.0 and TLS 1.1 and not support TLS 1.0");
                if (client.VersionEnabled(32) && (client.VersionEnabled(1) || client.VersionEnabled(2)))
                    throw new EElSecureClientError(0x12008, "Cannot support TLS 1.3 and SSL 2.0 or SSL 3.0 at the same time");
                // Only -1 (off) and 0 (on) are accepted; any other non-negative index throws.
                if (FRemoteSigningParams.CertificateIndex >= 0 && FRemoteSigningParams.CertificateIndex != 0)
                    throw new EElSecureClientError(0x1200D, "Certificate index in remote signing params can only be set to -1 (remote signing off) or 0 (remote signing on)");
                if (!FUseDTLS)
                {
                    // Without DTLS, the lowest enabled version picks the handshake engine. For
                    // example, flags 2 | 4 run the SSL 3.0 engine even though TLS 1.0 is also
                    // enabled.
                    if (client.VersionEnabled(1))
                    {
                        client.SSL2Initialize();
                        client.SSL2Negotiate();
                    }
                    else if (client.VersionEnabled(2))
                    {
                        client.SSL3Init();
                        client.SSL3Negotiate();
                    }
                    else if (client.VersionEnabled(4) || client.VersionEnabled(8) || client.VersionEnabled(16) || client.VersionEnabled(32))
                    {
                        client.TLS1Init();
                        client.TLS1Negotiate();
                    }
                }
                else
                {
                    // DTLS always goes through the TLS 1.x path, whatever version flags are set.
                    client.TLS1Init();
                    client.TLS1Negotiate();
                }
            }
            else
            {
                // FIsShuttingDown marks the de-initialization window. It is cleared in the finally
                // block, so an exception during de-initialization does not leave it set.
                FIsShuttingDown = true;
                try
                {
                    switch (client.FVersion)
                    {
                        case 1:
                            client.SSL2Finalize();
                            break;
                        case 2:
                            client.SSL3DeInit();
                            break;
                        case 4:
                        case 8:
                        case 16:
                        case 32:
                            client.TLS1DeInit();
                            break;
                    }
                }
                finally
                {
                    FIsShuttingDown = false;
                    // The session is marked inactive only when bit 0 of Options is clear;
                    // otherwise FActive stays as it was after shutdown.
                    if ((1 & client.Options) == 0)
                        FActive = false;
                }
            }
        }

        /// <summary>
        /// Asks the OnReceive handler for up to MaxSize bytes. Written is 0 when there is no
        /// handler, and only positive counts are added to the received-bytes total.
        /// </summary>
        protected internal virtual void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
        {
            Written = 0;
            if (FOnReceive != null)
            {
                FOnReceive(this, ref Buffer, MaxSize, out Written);
                if (Written > 0)
                    FTotalBytesReceived += Written;
            }
        }

        /// <summary>
        /// Passes a whole buffer to OnSend. A null or empty buffer is not delivered, but the
        /// sent-bytes total still counts the buffer length, including when no handler is assigned.
        /// </summary>
        protected internal virtual void DoSend(byte[] Buffer)
        {
            bool shouldSend;
            if (FOnSend != null)
                shouldSend = 0 < (Buffer != null ? Buffer.Length : 0);
            else
                shouldSend = false;
            if (shouldSend)
                FOnSend(this, Buffer);
            TElSSLClient client = this;
            client.FTotalBytesSent += (Buffer != null ? Buffer.Length : 0);
        }

        /// <summary>
        /// Sends a slice of Buffer. OnSendEx is preferred because it takes the slice as is. For
        /// example, StartIndex 5 and Count 10 on a 40-byte buffer reach OnSend as a new 10-byte
        /// copy, while a slice covering the whole buffer is passed without copying.
        /// </summary>
        protected internal virtual void DoSend(byte[] Buffer, int StartIndex, int Count)
        {
            if (Count > 0)
            {
                if (FOnSendEx != null)
                    FOnSendEx(this, Buffer, StartIndex, Count);
                else if (FOnSend != null)
                {
                    if (StartIndex == 0 && (Buffer != null ? Buffer.Length : 0) == Count)
                        FOnSend(this, Buffer);
                    else
                        FOnSend(this, SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
                }
            }

            // The sent-bytes total is updated even when no handler took the data.
            FTotalBytesSent += Count;
        }

        /// <summary>
        /// Passes decrypted application data to OnData. A debug line is written first whenever a
        /// dumper with a non-default level is installed.
        /// </summary>
        protected internal virtual void DoData(byte[] Buffer)
        {
            TElSSLClient client = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDefault)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "DoData", "Raw application layer data output:");
            if (FOnData != null)
                FOnData(this, Buffer);
        }

        /// <summary>
        /// Same slice rules as the ranged DoSend: OnDataEx gets the range directly, and OnData gets
        /// the original array only when the slice covers all of it. A non-positive Count delivers
        /// nothing.
        /// </summary>
        protected internal virtual void DoData(byte[] Buffer, int StartIndex, int Count)
        {
            if (Count > 0)
            {
                if (FOnDataEx != null)
                    FOnDataEx(this, Buffer, StartIndex, Count);
                else if (FOnData != null)
                {
                    if (StartIndex == 0 && (Buffer != null ? Buffer.Length : 0) == Count)
                        FOnData(this, Buffer);
                    else
                        FOnData(this, SBUtils.__Global.CloneArray(Buffer, StartIndex, Count));
                }
            }
        }

        /// <summary>
        /// The DTLS retransmission timer is stopped and FActive cleared before the handler runs, so
        /// the handler already sees the client as inactive.
        /// </summary>
        protected internal virtual void DoCloseConnection(TSBCloseReason CloseReason)
        {
            TElSSLClient client = this;
            client.DTLSStopRetransmissionTimer();
            FActive = false;
            if (FOnCloseConnection != null)
                FOnCloseConnection(this, CloseReason);
        }

        /// <summary>
        /// Resets FByteBufferIndex, then fires OnCiphersNegotiated when FSecureHandshake is set and
        /// OnOpenConnection otherwise.
        /// </summary>
        protected internal virtual void DoOpenConnection()
        {
            FByteBufferIndex = 0;
            if (!FSecureHandshake)
            {
                if (FOnOpenConnection != null)
                    FOnOpenConnection(this);
            }
            else
            {
                if (FOnCiphersNegotiated != null)
                    FOnCiphersNegotiated(this);
            }
        }

        protected internal void DoOpenConnectionInternal()
        {
            FConnectionOpened = true;
        }

        /// <summary>
        /// Validity and Reason start as invalid and 0. Without a validation handler this throws
        /// instead of accepting the certificate, so a client that never assigns the event cannot
        /// complete certificate checks.
        /// </summary>
        protected internal virtual void DoCertificateValidate(TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
        {
            Validity = TSBCertificateValidity.cvInvalid;
            Reason = 0;
            if (FOnCertificateValidate != null)
                FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
            else
                throw new EElSecureClientError(0x1200C, "Certificate validation handler is not assigned. Please handle the OnCertificateValidateEx or OnCertificateValidate event and implement proper certificate validation code there.");
        }

        /// <summary>
        /// Same rule as certificate validation: the key starts as rejected and a missing handler
        /// throws.
        /// </summary>
        protected internal virtual void DoRawPublicKeyValidate(TElPublicKeyMaterial PublicKey, out bool Validate)
        {
            Validate = false;
            if (FOnRawPublicKeyValidate != null)
                FOnRawPublicKeyValidate(this, PublicKey, ref Validate);
            else
                throw new EElSecureClientError("Raw Public Key validation handler is not assigned. Please handle the OnRawPublicKeyValidate event and implement proper certificate validation code there.");
        }

        /// <summary>
        /// -1 means no certificate was chosen; that value remains when no handler is assigned.
        /// </summary>
        protected internal virtual void DoCertificateChoose(TElX509Certificate[] Certificates, ref int CertificateIndex)
        {
            CertificateIndex = -1;
            if (FOnCertificateChoose != null)
                FOnCertificateChoose(this, Certificates, ref CertificateIndex);
        }

        /// <summary>
        /// Without a handler, both buffers are emptied and both sizes set to 0, which callers see
        /// as no client certificate supplied.
        /// </summary>
        protected internal virtual void DoCertificateNeeded(ref byte[] CertificateBuffer, ref int CertificateSize, ref byte[] PrivateKeyBuffer, ref int PrivateKeySize, TClientCertificateType CertificateType)
        {
            if (FOnCertificateNeeded != null)
                FOnCertificateNeeded(this, ref CertificateBuffer, ref CertificateSize, ref PrivateKeyBuffer, ref PrivateKeySize, CertificateType);
            else
            {
                CertificateSize = 0;
                PrivateKeySize = 0;
                SBUtils.__Global.SetLength(ref CertificateBuffer, 0);
                SBUtils.__Global.SetLength(ref PrivateKeyBuffer, 0);
            }
        }

        protected internal virtual void DoCertificateNeededEx(ref TElX509Certificate Certificate)
        {
            if (FOnCertificateNeededEx != null)
                FOnCertificateNeededEx(this, ref Certificate);
        }

        protected internal virtual void DoRawPublicKeyNeeded(ref TElPublicKeyMaterial RawPublicKey)
        {
            if (FOnRawPublicKeyNeeded != null)
                FOnRawPublicKeyNeeded(this, ref RawPublicKey);
        }

        /// <summary>
        /// Lets the handler adjust or replace the validator prepared for Cert. If the handler
        /// returns a different object, the original is freed, the replacement is stored in
        /// CertValidator and ReleaseObject becomes false. Otherwise ReleaseObject stays true.
        /// </summary>
        protected internal void DoCertValidatorPrepared(ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref bool ReleaseObject)
        {
            TElX509CertificateValidator localCertValidator;
            ReleaseObject = true;
            localCertValidator = CertValidator;
            if (FOnCertValidatorPrepared != null)
            {
                FOnCertValidatorPrepared(this, ref localCertValidator, Cert);
                if ((object)localCertValidator != (object)CertValidator)
                {
                    object validatorObj = CertValidator;
                    SBUtils.__Global.FreeAndNil(ref validatorObj);
                    CertValidator = (TElX509CertificateValidator) validatorObj;
                    CertValidator = localCertValidator;
                    ReleaseObject = false;
                }
            }
        }

        protected internal void DoCertValidatorFinished(TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref TSBCertificateValidity Validity, ref int Reason)
        {
            if (FOnCertValidatorFinished != null)
                FOnCertValidatorFinished(this, CertValidator, Cert, ref Validity, ref Reason);
        }

        protected internal void DoError(int ErrorCode, bool Fatal, bool Remote)
        {
            TElSSLClient client = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlDefault)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "DoError", "Error: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            if (FOnError != null)
                FOnError(this, ErrorCode, Fatal, Remote);
        }

        /// <summary>
        /// Asks OnKeyNeeded for a pre-shared key, passing Hint as a UTF-8 decoded string; the
        /// handler can also change Identity and CipherSuite. The key is copied into a fresh array
        /// before the handler's buffer is released in the finally block. An empty or absent key
        /// gives an empty array.
        /// </summary>
        protected internal byte[] RequestKey(byte[] Hint, ref byte[] Identity, ref int CipherSuite)
        {
            byte[] key = null;
            byte[] result = default(byte[]);
            try
            {
                SBUtils.__Global.SetLength(ref key, 0);
                if (FOnKeyNeeded != null)
                    FOnKeyNeeded(this, SBStrUtils.__Global.UTF8ToStr(Hint), ref Identity, ref key, ref CipherSuite);
                if ((key != null ? key.Length : 0) > 0)
                {
                    SBUtils.__Global.SetLength(ref result, key.Length);
                    SBUtils.__Global.SBMove(key, 0, result, 0, (result != null ? result.Length : 0));
                }
                else
                    result = SBUtils.__Global.EmptyArray();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref key);
            }

            return result;
        }

        protected internal bool DoRenegotiationRequest()
        {
            // Renegotiation is accepted unless a handler sets the result to false.
            bool result = true;
            if (FOnRenegotiationRequest != null)
                FOnRenegotiationRequest(this, ref result);
            return result;
        }

        /// <summary>
        /// Rebuilds the client certificate list from the first chain in the client certificate
        /// storage, then frees the temporary chain. The list is cleared again if its first
        /// certificate has no private key and remote signing is off, meaning CertificateIndex is
        /// negative.
        /// </summary>
        protected internal void CopyClientCertificates()
        {
            FClientCertificates.Clear();
            if (FClientCertStorage.ChainCount > 0)
            {
                TElX509CertificateChain chain;
                chain = FClientCertStorage.BuildChain(0);
                FClientCertificates.ImportFrom(chain);
                object chainObj = chain;
                SBUtils.__Global.FreeAndNil(ref chainObj);
                chain = (TElX509CertificateChain) chainObj;
            }

            // With remote signing on, the private key lives elsewhere, so a certificate without a
            // local key is kept.
            if (FClientCertificates.Count > 0)
            {
                if (!FClientCertificates[0].PrivateKeyExists && FRemoteSigningParams.CertificateIndex < 0)
                    FClientCertificates.Clear();
            }
        }

        /// <summary>
        /// Replaces the client raw-key list with the contents of the raw-key storage. An empty
        /// storage leaves the list empty.
        /// </summary>
        protected internal void CopyClientRawKeys()
        {
            FClientRawKeys.Clear();
            if (FClientRawKeyStorage.Count > 0)
                FClientRawKeys.ImportFrom(FClientRawKeyStorage);
        }

        /// <summary>
        /// Builds the client certificate list from OnCertificateNeededEx and returns how many
        /// certificates it holds. If the first returned certificate carries a Chain, the whole
        /// chain is imported and no more certificates are requested. Otherwise the handler is asked
        /// again after each added certificate until it returns null.
        /// </summary>
        protected internal int RequestCertificateChain()
        {
            int result;
            TElX509Certificate certificate = null;
            FClientCertificates.Clear();
            DoCertificateNeededEx(ref certificate);
            if (certificate != null && certificate.Chain != null)
            {
                FClientCertificates.ImportFrom(certificate.Chain);
                certificate = null;
            }

            while (certificate != null)
            {
                FClientCertificates.Add(certificate, true);
                certificate = null;
                DoCertificateNeededEx(ref certificate);
            }

            // Same private-key rule as CopyClientCertificates, so a count of 0 is returned when
            // the first certificate cannot sign locally and remote signing is off.
            if (FClientCertificates.Count > 0)
            {
                if (!FClientCertificates[0].PrivateKeyExists && FRemoteSigningParams.CertificateIndex < 0)
                    FClientCertificates.Clear();
            }

            result = FClientCertificates.Count;
            return result;
        }

        /// <summary>
        /// Fills the client raw-key list from OnRawPublicKeyNeeded and returns its count, which is
        /// 0 when the handler supplies nothing.
        /// </summary>
        protected internal int RequestRawKeyStorage()
        {
            int result;
            TElPublicKeyMaterial rawKey = null;
            FClientRawKeys.Clear();
            DoRawPublicKeyNeeded(ref rawKey);
            if (rawKey != null)
            {
                FClientRawKeys.Add(rawKey);
                rawKey = null;
            }

            while (rawKey != null)
            {
                FClientRawKeys.Add(rawKey);
                rawKey = null;
                DoRawPublicKeyNeeded(ref rawKey);
            }

            result = FClientRawKeys.Count;
            return result;
        }

        protected internal TElX509CertificateChain Chain
        {
            get
            {
                return FChain;
            }

            // Replaces the stored chain reference without freeing the previous chain.
            set
            {
                FChain = value;
            }
        }

        protected internal void SetSRPUsername(string UserName)
        {
            FSRPUsername = UserName;
        }

        protected internal void SetCertStorage(TElCustomCertStorage Storage)
        {
            FCertStorage = Storage;
        }

        protected internal void SetClientCertStorage(TElCustomCertStorage Storage)
        {
            FClientCertStorage = Storage;
        }

        protected internal void SetClientRawKeyStorage(TElKeyMaterialStorage Storage)
        {
            FClientRawKeyStorage = Storage;
        }

        /// <summary>
        /// Returns the index of the cipher suite for the negotiated version. 60 is the mask 4 + 8 +
        /// 16 + 32, so every TLS flag reads the TLS 1.x suite. A version that is not yet set gives
        /// 0.
        /// </summary>
        protected internal short GetActiveCipherSuite()
        {
            TElSSLClient client = this;
            short result;
            if (client.FVersion == 1)
                result = FSSL2CurrentCipherSuite.Index;
            else if (client.FVersion == 2)
                result = FSSL3CurrentCipherSuite.Index;
            else if ((client.FVersion & 60) != 0)
                result = FTLS1CurrentCipherSuite.Index;
            else
                result = 0;
            return result;
        }

        /// <summary>
        /// For TLS 1.3 (flag 32), resumption depends on having at least one stored session ticket.
        /// For earlier versions it depends on FSessionClosed.
        /// </summary>
        protected internal bool GetCanResume()
        {
            TElSSLClient client = this;
            bool result;
            if (client.FVersion == 32)
                result = FTLS13SessionTickets.Count > 0;
            else
                result = FSessionClosed;
            return result;
        }

        protected internal override TSSLVersion GetSSLVersion()
        {
            TSSLVersion result = base.GetSSLVersion();
            return result;
        }

        /// <summary>
        /// SSL 2.0 has no state in this enumeration and reports stUnknown; SSL 3.0 has its own
        /// state field, and every other version reads the TLS 1.x state.
        /// </summary>
        protected internal TSSL3State GetClientState()
        {
            TElSSLClient client = this;
            TSSL3State result;
            if (client.FVersion == 1)
                result = TSSL3State.stUnknown;
            else if (client.FVersion == 2)
                result = FSSL3State;
            else
                result = FTLS1State;
            return result;
        }
    }
}
