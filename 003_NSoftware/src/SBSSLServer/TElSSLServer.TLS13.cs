/*
 * Builds and sends the server's TLS 1.3 handshake messages (CertificateRequest, Certificate,
 * CertificateVerify, Finished, NewSessionTicket, KeyUpdate), and protects and unprotects records
 * with AEAD ciphers. Most senders lay out their message body in the shared FOutBuffer and pass it
 * to TLS1SendOnHandshakeLayer with the handshake type number. CertificateVerify and Finished both
 * hash FHandshakeBuffer as the transcript. Certificate must run before CertificateVerify, because
 * the latter signs with FLastChain[0], which the former fills. Record encryption and decryption
 * build per-record nonces from FServerSeqNum and FClientSeqNum, which only advance when a record
 * is processed, and the key-update methods ratchet the traffic secrets those ciphers are keyed
 * from.
 */
using System;
using System.Collections;
using System.Linq;

namespace SBSSLServer // SBSSLServer
{


    public partial class TElSSLServer : SBSSLCommon.TElSSLClass
        {
            /// <summary>
            /// Sends a CertificateRequest body made of a one-byte certificate_request_context
            /// length (always zero here) followed by the extension block from TLS13WriteExtensions.
            /// When no extension is enabled, that call returns an empty array, so the body is the
            /// single zero byte.
            /// </summary>
            protected internal void TLS13SendCertificateRequest()
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13SendCertificateRequest", "Start");
                }
                // The signature_algorithms extension is switched on with every supported algorithm
                // before the extensions are written, so the request always carries it.
                FExtensions.SignatureAlgorithms.EnableAllSupported(true);
                FExtensions.SignatureAlgorithms.Enabled = true;
                // The stored request context is emptied so that it matches the zero-length context
                // byte written into FOutBuffer[0].
                FCertReqCtx  = SBUtils.__Global.EmptyArray();

                FOutBuffer[0] = 0;

                // Extension hooks run before encoding, so any changes made in DoExtensionsPrepared
                // reach the encoded bytes.
                DoExtensionsPrepared(SBSSLCommon.TSBSSLExtensionDisposition.tedCertificateRequest);
                byte[] ext = TLS13WriteExtensions(SBSSLCommon.TSBSSLExtensionDisposition.tedCertificateRequest);
                int extLen = (ext != null) ? ext.Length : 0;
                // The extension block is copied after the context byte, so the total sent length
                // is extLen+1.
                SBUtils.__Global.SBMove(ext, 0, FOutBuffer, 1, extLen);

                // The flag is set before sending, so it is already true even if the send itself
                // fails.
                FCertReqSent = true;

                TLS1SendOnHandshakeLayer(13, FOutBuffer, 0, extLen+1); // CertificateRequest
            }

            /// <summary>
            /// Keeps the required order: TLS13SendCertificate fills FLastChain, and
            /// TLS13SendCertificateVerify then signs with its first entry.
            /// </summary>
            protected internal void TLS13SendCertificateAndVerify()
            {

                TLS13SendCertificate();
                TLS13SendCertificateVerify();
            }

            /// <summary>
            /// Sends a TLS 1.3 Certificate message with this layout: a one-byte request context
            /// length of zero at offset 0, a three-byte certificate_list length at offsets 1–3, and
            /// then, for each certificate, a three-byte length, its DER bytes and a two-byte empty
            /// extensions field.
            /// </summary>
            protected internal void TLS13SendCertificate()
            {
                int I;
                int buflen;
                int i;
                SBLists.ArrayList certList;

                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13SendCertificateAndVerify", "Start");
                }
                // Without FForceCertificateChain only the certificate at FCertificateIndex is
                // saved. Otherwise the full chain is gathered into a temporary list. In both cases
                // the message below is built from FLastChain, not from certList.
                if (!FForceCertificateChain) {
                    SaveCertificate(FCertStorage[FCertificateIndex]);
                }
                else {
                    certList = new SBLists.ArrayList();
                    try {
                        GetCertificateChain(certList);
                        SaveCertificateChain(certList);
                    }
                    finally {
                        object listObj = certList;
                        SBUtils.__Global.FreeAndNil(ref listObj);
                        certList = (SBLists.ArrayList)listObj;
                    }
                }

                FOutBuffer[0] = 0;
                // Entries start at offset 4, after the context byte and the three list-length
                // bytes.
                buflen = 4;
                // i counts only certificate_list bytes. buflen tracks the write position, which is
                // always i+4.
                i = 0;
                int last = FLastChain.Count - 1;
                for (I = 0; I <= last; I++)
                {
                    int len = FLastChain[I].CertificateSize;
                    FOutBuffer[(buflen)] = (byte)((len >> 16) & 0xFF);
                    FOutBuffer[(buflen)+1] = (byte)((len >> 8) & 0xFF);
                    FOutBuffer[(buflen)+2] = (byte)(len & 0xFF);
                    SBUtils.__Global.SBMove(FLastChain[I].CertificateBinary, 0, FOutBuffer, buflen + 3, len);
                    // Each entry adds len+3 bytes for the certificate and its length, plus 2 more
                    // for the empty extensions below. Example: two certificates of 1000 and 800
                    // bytes give i = 1005 + 805 = 1810 and a message length of 1814.
                    buflen += len + 3;
                    i += len + 3;

                    // extensions - not supported
                    FOutBuffer[(buflen)] = 0;
                    FOutBuffer[(buflen)+1] = 0;
                    buflen += 2;
                    i += 2;
                }

                // The list length is written only after the loop, because it is not known until
                // every entry has been added.
                FOutBuffer[(1)] = (byte)((i >> 16) & 0xFF);
                FOutBuffer[(2)] = (byte)((i >> 8) & 0xFF);
                FOutBuffer[3] = (byte)(i & 0xFF);

                TLS1SendOnHandshakeLayer(11, FOutBuffer, 0, (int)i+4); // Certificate
            }

            /// <summary>
            /// Sends CertificateVerify: the signature scheme (2 bytes), the signature length (2
            /// bytes) and the signature over the TLS 1.3 server signing input built from the
            /// transcript hash. It returns without sending anything when FLastChain is empty.
            /// </summary>
            protected internal void TLS13SendCertificateVerify()
            {
                Byte[] data = new byte[0];
                Byte[] SigValue;
                Byte[] hash;
                int i = 0;

                int HashSize;

                bool Legacy = false;

                int dataAlg;

                CertificateVerifyContext ctx = default(CertificateVerifyContext);
                ctx.Server = this;

                if (FLastChain.Count == 0) {
                    return;
                }

                ctx.Cert = FLastChain[0];

                // SelectCertificateVerifyScheme fills the key and hash algorithms, the legacy flag
                // and the extra value i in ctx. It returns the two-byte scheme code, or a negative
                // number when no usable scheme exists, which leads to a fatal
                // unsupported_certificate alert.
                dataAlg = SelectCertificateVerifyScheme(ref ctx, ref ctx.SigPKAlg, ref ctx.SigHashAlg, ref Legacy, ref i);

                if (dataAlg < 0) {
                    SSLSendAlertAndClose(SBSSLConstants.__Global.alrtFATAL, SBSSLConstants.__Global.alrtUnsupportedCertificate, true, false, true);
                    return;
                }
                // The transcript hash uses the cipher suite's digest, so a SHA-384 suite produces
                // a 48-byte hash here.
                HashSize = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
                hash = SBHashFunction.TElHashFunction.Hash(HashSize, FHandshakeBuffer,0, (FHandshakeBuffer != null) ? FHandshakeBuffer.Length : 0);

                // The signed data is 64 bytes of 0x20, then the context string, then one zero
                // separator byte, then the transcript hash. With a 32-byte hash that is 64 + 33 +
                // 1 + 32 = 130 bytes.
                SBUtils.__Global.SetLength(ref data, 64);
                SBUtils.__Global.FillChar(data, (data != null) ? data.Length : 0, 0x20, 0);
                data = SBUtils.__Global.SBConcatArrays(data, SBStrUtils.__Global.StrToUTF8("TLS 1.3, server CertificateVerify"));
                data = SBUtils.__Global.SBConcatArrays(data, new byte[] { 0});
                data = SBUtils.__Global.SBConcatArrays(data, hash);

                SigValue = SignCertificateVerifyData(ref ctx, data, ctx.SigPKAlg, ctx.SigHashAlg, i, Legacy);

                // A null or empty signature, or one longer than the upper bound 65024, is treated
                // as a signing failure and closes the connection with a fatal alert instead of
                // sending.
                if ((SigValue == null) || (SigValue.Length == 0) || (SigValue.Length > 65024)) {
                    SSLSendAlertAndClose(SBSSLConstants.__Global.alrtFATAL, SBSSLConstants.__Global.alrtUnsupportedCertificate, true, false, true);
                    return;
                }

                // The scheme code is written big-endian into the first two bytes, and the two-byte
                // signature length follows, so the message length is SigValue.Length+4.
                FOutBuffer[(0)] = (byte)((dataAlg >> 8) & 0xFF);
                FOutBuffer[(1)] = (byte)(dataAlg & 0xFF);

                FOutBuffer[(2)] = (byte)((SigValue.Length >> 8) & 0xFF);
                FOutBuffer[(3)] = (byte)(SigValue.Length & 0xFF);

                SBUtils.__Global.SBMove(SigValue, 0, FOutBuffer, 4, (SigValue != null) ? SigValue.Length : 0);
                TLS1SendOnHandshakeLayer(15, FOutBuffer, 0, ((SigValue != null) ? SigValue.Length : 0) + 4); // CertificateVerify;
            }

            /// <summary>
            /// Computes the server Finished value as an HMAC of the current transcript hash. The
            /// HMAC key is derived from FTLS13ServerTrafficSecret with the "finished" label, and
            /// the raw HMAC bytes are sent as handshake type 20.
            /// </summary>
            protected internal void TLS13SendFinished()
            {
                Byte[] hash;
                Byte[] key;
                Byte[] HMAC;

                int HashSize;
                int rHashSize;

                SBHashFunction.TElHMACKeyMaterial Key;
                SBHashFunction.TElHashFunction Hash;

                HashSize = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);

                hash = SBHashFunction.TElHashFunction.Hash(HashSize, FHandshakeBuffer, 0, (FHandshakeBuffer != null) ? FHandshakeBuffer.Length : 0);

                // GetDigestSizeBits returns bits, so >>3 converts to bytes. For example, 256 bits
                // gives a 32-byte finished key.
                rHashSize = (SBHashFunction.TElHashFunction.GetDigestSizeBits(HashSize, null) >> 3);
                key = HKDFExpandLabel(HashSize, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8("finished"), SBUtils.__Global.EmptyArray(), rHashSize);


                // Both the key material and the HMAC object are freed in nested finally blocks, so
                // neither leaks if Finish throws.
                Key = new SBHashFunction.TElHMACKeyMaterial(null);
                try {
                    Key.Key = key;
                    Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashSize), Key);
                    try {
                        Hash.Update(hash, 0, (hash != null) ? hash.Length : 0);
                        HMAC = Hash.Finish();
                    }
                    finally {
                        object hashObj = Hash;
                        SBUtils.__Global.FreeAndNil(ref hashObj);
                        Hash = (SBHashFunction.TElHashFunction)hashObj;
                    }
                }
                finally {
                    object keyObj = Key;
                    SBUtils.__Global.FreeAndNil(ref keyObj);
                    Key = (SBHashFunction.TElHMACKeyMaterial)keyObj;
                }

                TLS1SendOnHandshakeLayer(20, HMAC, 0, (HMAC != null) ? HMAC.Length : 0); // TLSFinished
            }

            /// <summary>
            /// Sends NewSessionTicket with this layout: lifetime (4 bytes, big-endian), age_add (4
            /// bytes), nonce length (1 byte) and nonce, ticket length (2 bytes) and ticket, and an
            /// empty two-byte extensions field.
            /// </summary>
            protected internal void TLS13SendNewSessionTicket(uint TicketLifetime, uint TicketAgeAdd, byte[] Nonce, byte[] Ticket)
            {
                Byte[] data = null;
                int NonceLen;
                int TicketLen;

                NonceLen = (Nonce != null) ? Nonce.Length : 0;
                TicketLen = (Ticket != null) ? Ticket.Length : 0;
                // Both lengths are capped at 255. The nonce length fits in one byte, and the
                // ticket length's high byte can stay a constant zero. Longer inputs raise an
                // internal error instead of producing a malformed message.
                if ((TicketLen > 255) || (NonceLen > 255))
                {
                    throw new EElSSLServerError(75797, "Internal error");
                }

                // Buffer size is 4 + 4 + 1 + 2 + 2 = 13 fixed bytes plus the nonce and ticket.
                // With a 32-byte nonce and ticket that is 77 bytes.
                SBUtils.__Global.SetLength(ref data, 13 + TicketLen + NonceLen);
                SBUtils.__Global.FillChar(data, (data != null) ? data.Length : 0, 0, 0);

                data[0] = (byte)((TicketLifetime >> 24) & 0xFF);
                data[1] = (byte)((TicketLifetime >> 16) & 0xFF);
                data[2] = (byte)((TicketLifetime >> 8) & 0xFF);
                data[3] = (byte)(TicketLifetime & 0xFF);

                data[4] = (byte)((TicketAgeAdd >> 24) & 0xFF);
                data[5] = (byte)((TicketAgeAdd >> 16) & 0xFF);
                data[6] = (byte)((TicketAgeAdd >> 8) & 0xFF);
                data[7] = (byte)(TicketAgeAdd & 0xFF);

                data[8] = (byte)(NonceLen);
                SBUtils.__Global.SBMove(Nonce, 0, data, 9, NonceLen);

                // The high byte of the ticket length is always zero, which the 255 cap above
                // guarantees is correct.
                data[9+NonceLen] = 0;
                data[10+NonceLen] = (byte)TicketLen;
                SBUtils.__Global.SBMove(Ticket, 0, data, 11+NonceLen, TicketLen);

                // Two zero bytes form the empty extensions length that closes the message.
                // FillChar already zeroed them, and they are written again here.
                data[11 + NonceLen + TicketLen] = 0;
                data[12 + NonceLen + TicketLen] = 0;

                TLS1SendOnHandshakeLayer(4, data, 0, (data != null) ? data.Length : 0); // NewSessionTicket
            }

            /// <summary>
            /// Sends a one-byte KeyUpdate (type 24). 1 asks the peer to update its own sending keys
            /// as well, and 0 does not. The local outbound keys are not changed here.
            /// </summary>
            protected internal void TLS13SendKeyUpdateRequest(bool RequestUpdateFromRemote)
            {
                if (RequestUpdateFromRemote) {
                    FOutBuffer[0] = 1;
                }
                else {
                    FOutBuffer[0] = 0;
                }
                TLS1SendOnHandshakeLayer(24, FOutBuffer, 0, 1); // KeyUpdate
            }

            /// <summary>
            /// Splits Len bytes into records of at most FMaxFragmentLength bytes each. Each
            /// fragment gets the real content type appended as one trailing byte and is encrypted
            /// into FOutBuffer after a 5-byte outer header. Example: 20000 bytes with a 16384 limit
            /// give records carrying 16384 and 3616 bytes of data.
            /// </summary>
            protected internal void TLS13SendEncrypted(int ContentType, byte[] Buffer, int StartIndex, int Len)
            {
                Byte[] MessageBuf = null;
                int i = 0, j;
                int EncLen;

                while (Len > 0) {
                    j = (int)SBUtils.__Global.Min(FMaxFragmentLength, Len);
                    // The extra 256 bytes leave room for the content type byte. Only j+1 bytes are
                    // passed to encryption.
                    SBUtils.__Global.SetLength(ref MessageBuf, j + 256); // 256 is more than enough for suffix
                    SBUtils.__Global.SBMove(Buffer, StartIndex + i, MessageBuf, 0, j);
                    MessageBuf[j] = (byte)ContentType;

                    EncLen = 0;
                    // The ciphertext is written at offset 5 so that the record header can be
                    // filled in front of it afterwards, once EncLen is known.
                    TLS13EncryptRecord(MessageBuf, 0, j + 1, ref FOutBuffer, 5, ref EncLen);

                    // The outer record always shows application_data and version 0x0303. The real
                    // content type is only inside the encrypted payload.
                    FOutBuffer[0] = 23; // application_data
                    FOutBuffer[1] = 0x03;
                    FOutBuffer[2] = 0x03;
                    FOutBuffer[3] = (byte)((EncLen >> 8) & 0xFF);
                    FOutBuffer[4] = (byte)(EncLen & 0xFF);
                    DoSend(FOutBuffer, 0, EncLen + 5);
                    i += j;
                    Len -= j;
                }
            }

            /// <summary>
            /// Encrypts one TLS 1.3 inner plaintext with the current server write cipher, using a
            /// nonce derived from FServerSeqNum. The ciphertext and tag are written at
            /// OutStartIndex, and their combined length is returned in OutLen. The sequence number
            /// advances after every encrypted record, but not when no cipher is set.
            /// </summary>
            protected internal void TLS13EncryptRecord(byte[] Buffer, int StartIndex, int Len, ref byte[] OutBuffer, int OutStartIndex, ref int OutLen)
            {
                SBSymmetricCrypto.TElSymmetricCrypto Enc;
                byte[] Nonce = null;
                byte[] Header = null;
                int i;

                //////////////////////////////////
                //  calculate record header
                SBUtils.__Global.SetLength(ref Nonce, 0);

                // This 5-byte header serves as the AEAD additional data. Its length field must
                // equal the final ciphertext-plus-tag length, so it is filled in per cipher below.
                SBUtils.__Global.SetLength(ref Header, 5);
                Header[0] = 23; // application_data
                Header[1] = 0x03;
                Header[2] = 0x03;
                Header[3] = 0;
                Header[4] = 0;
                /////////////////////////////////



                Enc = FOutputCrypto;
                // With no output cipher configured, the connection is closed with error 73734 and
                // OutLen stays unchanged.
                if (Enc == null) {
                    DoError(73734, true, false);
                    DoCloseConnection(SBUtils.TSBCloseReason.crError);
                    return;
                }

                if (Enc.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmChaCha20Poly1305) {
                    // ChachaPoly mode

                    // calcuate record length
                    i = Len + 16;
                    Header[3] = (byte)((i >> 8) & 0xFF);
                    Header[4] = (byte)(i & 0xFF);

                    Nonce = TLS13PrepareAEADNonce(FServerSeqNum, FTLS1SecureParams.ServerWriteIV);
                    Enc.TagSize = 16;
                    Enc.Nonce = Nonce;
                    (Enc as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).AAD = Header;
                    (Enc as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;

                    // EncryptUpdate writes only the ciphertext. The tag is read from the cipher
                    // object afterwards and appended right after it, and OutLen is then increased
                    // by TagSize.
                    OutLen = Len;
                    Enc.EncryptUpdate(Buffer, StartIndex, Len, ref OutBuffer, OutStartIndex, ref OutLen);
                    int last = Enc.TagSize - 1;
                    for (i = 0; i <= last; i++)
                    {
                        OutBuffer[OutStartIndex + OutLen + i] = (Enc as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag[i];
                    }
                    OutLen = OutLen + Enc.TagSize;

                }
                else {
                    // AEAD mode

                    Nonce = TLS13PrepareAEADNonce(FServerSeqNum, FTLS1SecureParams.ServerWriteIV);
                    // AES-128-CCM-8 uses an 8-byte tag, and every other AEAD suite here uses 16
                    // bytes. The header length depends on this choice, so it must be set first.
                    if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8) {
                        Enc.TagSize = 16;
                    }
                    else {
                        Enc.TagSize = 8;
                    }

                    // calculate record length
                    i = Len + Enc.TagSize;
                    Header[3] = (byte)((i >> 8) & 0xFF);
                    Header[4] = (byte)(i & 0xFF);


                    Enc.Nonce = Nonce;
                    OutLen = 0;
                    Enc.EncryptAEAD(Header, 0, (Header != null) ? Header.Length : 0, Buffer, StartIndex, Len, ref OutBuffer, 0, ref OutLen);
                    Enc.EncryptAEAD(Header, 0, (Header != null) ? Header.Length : 0, Buffer, StartIndex, Len, ref OutBuffer, OutStartIndex, ref OutLen);
                }

                // Each record consumes one sequence number, and the next nonce differs because
                // TLS13PrepareAEADNonce mixes this counter into the IV.
                FServerSeqNum++;

            }

            /// <summary>
            /// Decrypts one TLS 1.3 record body of Len bytes (ciphertext plus tag) in place. It
            /// strips zero padding, returns the inner content type and writes the plaintext length
            /// to RealLen. FClientSeqNum advances only when the result is true.
            /// </summary>
            protected internal bool TLS13DecryptRecord(ref byte[] Buffer, int StartIndex, int Len, ref int ContentType, ref int RealLen)
            {
                int ResLen = 0;
                byte[] Header = null;
                byte[] Nonce = null;
                SBSymmetricCrypto.TElSymmetricCrypto Dec;
                int EncLen;
                byte[] PoolTag = null;

                long dSeqNum;
                byte[] dIV;

                bool Result = true;

                RealLen = 0;

                SBUtils.__Global.SetLength(ref Nonce, 0);
                SBUtils.__Global.SetLength(ref Header, 5);
                Header[0] = 23; // application_data
                Header[1] = 0x03;
                Header[2] = 0x03;
                // The additional data is rebuilt from Len, so Len must be the exact length from
                // the received record header or authentication fails.
                Header[3] = (byte)((Len >> 8) & 0xFF);
                Header[4] = (byte)(Len & 0xFF);


                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13DecryptRecord", "Len: " + SBStrUtils.__Global.IntToStr(Len));
                }

                Dec = FInputCrypto;
                // The sequence number and IV are taken once here, so the nonce matches the
                // sender's counter for this record.
                dSeqNum = FClientSeqNum;
                dIV = FTLS1SecureParams.ClientWriteIV;

                if (Dec == null) {
                    DoError(73734, true, false);
                    DoCloseConnection(SBUtils.TSBCloseReason.crError);
                    return Result;
                }

                try
                {
                    if (Dec.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmChaCha20Poly1305) {
                        if (Len < 16) {
                            return Result;
                        }
                        // The last 16 bytes are the Poly1305 tag. It is copied out and given to
                        // the cipher before DecryptUpdate, which reports a failed check as a
                        // negative ResLen.
                        EncLen = Len - 16;
                        Nonce = TLS13PrepareAEADNonce(dSeqNum, dIV);
                        Dec.TagSize = 16;
                        Dec.Nonce = Nonce;
                        (Dec as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).AAD = Header;

                        SBUtils.__Global.SetLength(ref PoolTag, 16);
                        SBUtils.__Global.SBMove(Buffer, StartIndex + EncLen, PoolTag, 0, (PoolTag != null) ? PoolTag.Length : 0);
                        (Dec as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag = PoolTag;
                        (Dec as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
                        ResLen = EncLen;
                        Dec.DecryptUpdate(Buffer, StartIndex, EncLen, ref FDecBuffer, 0, ref ResLen);
                        if (ResLen < 0) {
                            Result = false;
                        }
                    }
                    else {
                        // Tag length is 8 for AES-128-CCM-8 and 16 otherwise. A record shorter
                        // than the tag returns early with RealLen still zero.
                        if (((FTLS1SecureParams.CipherSuite.EncryptAlgorithm == SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8) && (Len < 8)) || ((FTLS1SecureParams.CipherSuite.EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8) && (Len < 16))) {
                            return Result;
                        }

                        Nonce = TLS13PrepareAEADNonce(dSeqNum, dIV);
                        if (FTLS1SecureParams.CipherSuite.EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8) {
                            Dec.TagSize = 16;
                        }
                        else {
                            Dec.TagSize = 8;
                        }
                        Dec.Nonce = Nonce;
                        ResLen = 0;
                        Dec.DecryptAEAD(Header, 0, (Header != null) ? Header.Length : 0, Buffer, StartIndex, Len, ref FDecBuffer, 0, ref ResLen);
                        Dec.DecryptAEAD(Header, 0, (Header != null) ? Header.Length : 0, Buffer, StartIndex, Len, ref FDecBuffer, 0, ref ResLen);
                        if (ResLen < 0) {
                            Result = false;
                        }
                    }
                }
                catch(Exception E) {
                    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                        SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS13DecryptRecord", E);
                    }
                    Result = false;
                }

                if (Result && (ResLen >= 0)) {
                    // skip any padding
                    while((ResLen > 0) && (FDecBuffer[ResLen-1] == 0)) {
                        ResLen--;
                    }

                    // A plaintext that was entirely zeros has no content type byte, so it is
                    // rejected.
                    if (ResLen < 1) {
                        Result = false;
                    }
                    else {
                        ContentType = FDecBuffer[ResLen-1];
                        ResLen--;

                        // The plaintext overwrites the ciphertext in the caller's Buffer at
                        // StartIndex. FDecBuffer is only a scratch area.
                        SBUtils.__Global.SBMove(FDecBuffer, 0, Buffer, StartIndex, ResLen);
                        RealLen = ResLen;
                    }
                }

                if (Result) {
                    FClientSeqNum++;
                }
                return Result;
            }

            /// <summary>
            /// Builds a per-record AEAD nonce by writing SeqNum big-endian into the last 8 bytes of
            /// a zeroed IVSize-byte array and XOR-ing the whole array with IV. It returns an empty
            /// array when IVSize is below 8 or IV has a different length.
            /// </summary>
            protected internal byte[] TLS13PrepareAEADNonce(long SeqNum, byte[] IV)
            {
                Byte[] Result = null;
                int c;

                if ((FTLS1SecureParams.CipherSuite.IVSize < 8) || ((IV != null) ? IV.Length : 0) != FTLS1SecureParams.CipherSuite.IVSize) {
                    Result = SBUtils.__Global.EmptyArray();
                } else {
                    SBUtils.__Global.SetLength(ref Result, (int)FTLS1SecureParams.CipherSuite.IVSize);
                    SBUtils.__Global.FillChar(Result, (Result != null) ? Result.Length : 0, 0, 0);

                    // Example with IVSize 12 and SeqNum 1: bytes 0–10 stay zero and byte 11
                    // becomes 1, so after the XOR the nonce equals IV with the lowest bit of its
                    // last byte flipped.
                    Result[FTLS1SecureParams.CipherSuite.IVSize-1] = (byte)(SeqNum & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-2] = (byte)((SeqNum >> 8) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-3] = (byte)((SeqNum >> 16) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-4] = (byte)((SeqNum >> 24) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-5] = (byte)((SeqNum >> 32) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-6] = (byte)((SeqNum >> 40) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-7] = (byte)((SeqNum >> 48) & 0xFF);
                    Result[FTLS1SecureParams.CipherSuite.IVSize-8] = (byte)((SeqNum >> 56) & 0xFF);

                    int last = (int)FTLS1SecureParams.CipherSuite.IVSize - 1;
                    for (c = 0; c <= last; c++)
                    {
                        Result[c] = (byte)(Result[c] ^ IV[c]);
                    }
                }
                return Result;
            }

            /// <summary>
            /// Ratchets the client (inbound) traffic secret with HKDF-Expand-Label("traffic upd")
            /// at the digest length and rederives the receive keys from it. Only the inbound slot
            /// is passed, with flags true,false, as opposed to the outbound method's false,true.
            /// </summary>
            protected internal void TLS13UpdateInboundKeys()
            {
                int HashSize;
                HashSize = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
                // The new secret replaces the old one, so each call moves one step further along
                // the chain of client secrets.
                FTLS13ClientTrafficSecret = HKDFExpandLabel(HashSize, FTLS13ClientTrafficSecret, SBStrUtils.__Global.StrToUTF8("traffic upd"), SBUtils.__Global.EmptyArray(), (SBHashFunction.TElHashFunction.GetDigestSizeBits(HashSize, null) >> 3));

                TLS13DeriveApplyEncryptionKeys(HashSize, FTLS13ClientTrafficSecret, SBUtils.__Global.EmptyArray(), true, false);
            }

            /// <summary>
            /// Same ratchet as the inbound method but applied to FTLS13ServerTrafficSecret. It is
            /// the counterpart of sending a KeyUpdate, after which the server encrypts with the new
            /// keys.
            /// </summary>
            protected internal void TLS13UpdateOutboundKeys()
            {
                int HashSize;
                HashSize = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
                FTLS13ServerTrafficSecret = HKDFExpandLabel(HashSize, FTLS13ServerTrafficSecret, SBStrUtils.__Global.StrToUTF8("traffic upd"), SBUtils.__Global.EmptyArray(), (SBHashFunction.TElHashFunction.GetDigestSizeBits(HashSize, null) >> 3));

                TLS13DeriveApplyEncryptionKeys(HashSize, SBUtils.__Global.EmptyArray(), FTLS13ServerTrafficSecret, false, true);
            }

            /// <summary>
            /// Encodes the extensions for one TLS 1.3 message type as a two-byte total length
            /// followed by the extensions. The built-in ones for that message come first, in a
            /// fixed order, and then any enabled custom ones whose TLS13Disposition matches. It
            /// returns an empty array, not a zero length field, when nothing was added.
            /// </summary>
            protected internal byte[] TLS13WriteExtensions(SBSSLCommon.TSBSSLExtensionDisposition Disp)
            {
                ExtensionsWriteContext ctx = default(ExtensionsWriteContext);
                int i;
                // The first two bytes are a placeholder for the total length, which is only known
                // after every extension has been appended.
                SBUtils.__Global.SetLength(ref ctx.Extensions, 2);
                if (Disp == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello) {
                    if (FExtensions.SupportedVersions.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.SupportedVersions));

                    }

                    if (FExtensions.KeyShare.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.KeyShare));

                    }
                    if (FExtensions.PreSharedKey.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.PreSharedKey));
                    }
                }
                else if (Disp == SBSSLCommon.TSBSSLExtensionDisposition.tedCertificateRequest) {
                    if (FExtensions.ClientAuthStatusRequest.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.ClientAuthStatusRequest));

                    }

                    if (FExtensions.SignatureAlgorithms.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.SignatureAlgorithms));

                    }


                    if (FExtensions.OIDFilters.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.OIDFilters));

                    }


                    if (FExtensions.CertificateAuthorities.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.CertificateAuthorities));
                    }
                }
                else if (Disp == SBSSLCommon.TSBSSLExtensionDisposition.tedEncryptedExtensions) {
                    if (FExtensions.EarlyData) {
                        // early_data in EncryptedExtensions has an empty body, so only its type
                        // number 42 and a zero length are encoded.
                        AppendExtension(ref ctx, EncodeEmptyExtension(ref ctx, 42)); // early_data

                    }

                    if (FExtensions.AppLayerProtocolNegotiation.Enabled) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.AppLayerProtocolNegotiation));
                    }
                }


                // Custom extensions are written after the built-in ones and are filtered by
                // message type, so an extension meant for one message does not leak into another.
                int last = FExtensions.OtherCount - 1;
                for (i = 0; i <= last; i++)
                {
                    if (((FExtensions.GetOtherExtension(i).Enabled) && (FExtensions.GetOtherExtension(i).TLS13Disposition == Disp))) {
                        AppendExtension(ref ctx, EncodeExtension(ref ctx, FExtensions.GetOtherExtension(i)));
                    }

                }

                // The length excludes the two placeholder bytes. For example, a 2-byte prefix plus
                // 40 bytes of extensions gives i = 40, which is stored as 0x00 0x28.
                i = (ctx.Extensions != null ? ctx.Extensions.Length : 0) - 2;
                if (i > 0) {
                    ctx.Extensions[0] = (byte)((i >> 8) & 0xFF);
                    ctx.Extensions[1] = (byte)(i & 0xFF);
                    return ctx.Extensions;
                } else {
                    return SBUtils.__Global.EmptyArray();
                }
            }

            /// <summary>
            /// Creates a resumable TLS 1.3 session. It generates a random 32-byte ticket nonce and
            /// ticket, and derives the per-ticket resumption secret from FTLS13ResMasterSecret and
            /// that nonce. It records the ticket as the session ID and, when a session pool exists,
            /// stores the session and sends a NewSessionTicket.
            /// </summary>
            protected internal void TLS13RegisterNewSession()
            {
                object SessionContext;
                bool SessionContextPresent;
                byte[] ResumeMaster;
                byte[] TicketNonce = null;
                int Len;
                int HashSize;
                String Name;
                byte[] ATicket = null;
                SessionContext = null;
                SessionContextPresent = false;

                HashSize = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
                Len = SBHashFunction.TElHashFunction.GetDigestSizeBits(HashSize, null) >> 3;

                SBUtils.__Global.SetLength(ref TicketNonce, 32);
                SBRandom.__Global.SBRndGenerate(TicketNonce, 0, (TicketNonce != null) ? TicketNonce.Length : 0);
                SBUtils.__Global.SetLength(ref ATicket, 32);
                SBRandom.__Global.SBRndGenerate(ATicket, 0, (ATicket != null) ? ATicket.Length : 0);
                // The resumption secret depends on the ticket nonce, so each ticket issued from
                // the same master secret gets its own secret. Its length equals the digest size,
                // for example 32 bytes for SHA-256.
                ResumeMaster = HKDFExpandLabel(HashSize, FTLS13ResMasterSecret, SBStrUtils.__Global.StrToUTF8("resumption"), TicketNonce, Len);

                // The first server_name sent by the client is stored with the session. Without
                // one, an empty name is used.
                if (FPeerExtensions.ServerName.Count > 0) {
                    Name = FPeerExtensions.ServerName[0].Name;
                }
                else {
                    Name = "";
                }

                FTLS1SecureParams.SessionID = SBUtils.__Global.CloneArray(ATicket);
                // The handler can supply an application context for the session. Supplying one
                // while no session pool exists raises an error, because the context would have
                // nowhere to be stored.
                if (FOnSessionCreated != null) {
                    FOnSessionCreated(this, ATicket, ref SessionContext, ref SessionContextPresent);

                    if (SessionContextPresent && (FSessionPool == null)) {
                        throw new SBSSLCommon.EElSecureServerError("Session pool is not available, can't store session information");
                    }
                }

                // Without a session pool no ticket is sent at all, even though a session ID was
                // set above.
                if (FSessionPool != null) {
                    // A fresh random age_add is stored with the session and sent in the ticket, so
                    // the same value is available when the ticket age is later checked.
                    uint TicketAgeAdd = SBRandom.__Global.SBRndGenerate((uint)0);
                    // TLS1.3 session
                    FSessionPool.AddTLS13Session(this, FSessionTicketLifetime, TicketAgeAdd, TicketNonce, ATicket, ResumeMaster, HashSize, FTLS1SecureParams.CipherSuite.Index, Name, SessionContext, SessionContextPresent);
                    TLS13SendNewSessionTicket(FSessionTicketLifetime, TicketAgeAdd, TicketNonce, ATicket);
                }
            }

        }

}
