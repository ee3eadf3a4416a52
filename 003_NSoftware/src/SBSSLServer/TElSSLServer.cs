/*
 * Builds and sends the server's SSL 3.0 handshake messages, protects outgoing records with a MAC
 * and optional encryption, and derives the SSL 3.0 master secret and key-block pieces. Each sender
 * lays out a message body in the shared FOutBuffer and hands it, with its handshake or content
 * type, to SSL3SendOnHandshakeLayer or SSL3SendOnRecordLayer. Session state lives in
 * FSSL3SecureParams: the randoms, session ID, chosen cipher suite and master secret.
 * SSL3SendServerHello generates the server random, so it must run before
 * SSL3SendServerKeyExchange, SSL3CalculateMasterSecret and SSL3CalculateSingleKeyBlock, which hash
 * it. FOutBuffer is reused by each message, and FDecBuffer by combined sends, so each body must be
 * sent before the next is built.
 */
using System;
using System.Collections;

using SBUtils;
using SBHashFunction;
using SBConstants;
using SBRSA;
using SBDSA;
using SBPublicKeyCrypto;
using SBRandom;
using SBSHA;
using SBCustomCrypto;
using SBCertificateValidation;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBSSLCommon;
using SBCustomCertStorage;
using SBCertVerifProviderReq;
using SBEncoding;
using SBSessionPool;
using SBError;
using SBSimpleSemaphore;
using SBDumper;
using SBBaseClasses;
using SBStrUtils;
using SBPrincipalBrowser;
using SBSSLSymmetricCrypto;
using SBAlerts;
using SBClientServer;
using SBPKINotifier;

namespace SBSSLServer
{
    public partial class TElSSLServer : SBSSLCommon.TElSSLClass
    {
        /// <summary>
        /// Sends one record of the given content type. A 20-byte MAC is computed over the plaintext
        /// for the server end point; the data plus MAC is then either encrypted into FOutBuffer or,
        /// for a NULL cipher, sent as plaintext followed by the MAC.
        /// </summary>
        protected internal  void SSL3SendEncrypted(byte ContentType, byte[] Buffer, int StartIndex, int Size)
        {
            TElSSLServer instance = this;
            byte[] MAC = null;
            int MACLength;
            int DestSize = 0;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendEncrypted", "[1], CT=" + SBStrUtils.__Global.IntToStr((int) ContentType));
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendEncrypted", Buffer, 0, Buffer != null ? Buffer.Length : 0);

            SBSSLCommon.TSBEncryptAlgorithm encryptAlgorithm;
            // While FSecureHandshake is set, the cipher is taken from PrevCipherSuite instead of
            // the suite being negotiated.
            if (FSecureHandshake)
            {
                encryptAlgorithm = FSSL3SecureParams.PrevCipherSuite.EncryptAlgorithm;
            }
            else
            {
                encryptAlgorithm = FSSL3SecureParams.CipherSuite.EncryptAlgorithm;
            }

            // MACLength enters as the 20-byte capacity of MAC, and SSL3CalculateMAC may lower it
            // to the real MAC size, which both send paths use.
            MACLength = 20;
            SBUtils.__Global.SetLength(ref MAC, 20);
            instance.SSL3CalculateMAC(Buffer, StartIndex, Size, ContentType, TSBEndPoint.epServer, ref MAC, 0, ref MACLength);

            if (encryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaNULL)
            {
                // DestSize receives the encrypted length, so only that many bytes of FOutBuffer
                // are sent. Any message body still held in FOutBuffer is overwritten here.
                instance.SSL3Encrypt(Buffer, StartIndex, Size, MAC, 0, MACLength, ref FOutBuffer, 0, ref DestSize);
                instance.SSL3SendOnRecordLayer((int)ContentType, FOutBuffer, 0, DestSize);
            }
            else
            {
                // With a NULL cipher the payload and MAC are sent as two spans of one record, with
                // no copy into FOutBuffer.
                instance.SSL3SendOnRecordLayer((int)ContentType, Buffer, StartIndex, Size, MAC, 0, MACLength);
            }

            SBUtils.__Global.ReleaseArray(ref MAC);
        }

        /// <summary>
        /// Sends two spans as a single record when they fit, otherwise as two separate records,
        /// each with its own MAC.
        /// </summary>
        protected internal  void SSL3SendEncrypted(byte ContentType, byte[] Buffer1, int StartIndex1, int Size1, byte[] Buffer2, int StartIndex2, int Size2)
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendEncrypted", "[2], CT=" + SBStrUtils.__Global.IntToStr((int) ContentType));
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendEncrypted", Buffer1, 0, Size1);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendEncrypted", Buffer2, 0, Size2);

            // The join goes through FDecBuffer, so the total must fit both that buffer and
            // FMaxFragmentLength. For example, Size1 = 5 and Size2 = 100 with a 16384 limit give
            // one 105-byte record, while a total above either bound gives two records.
            if (Size1 + Size2 > FMaxFragmentLength || Size1 + Size2 > (FDecBuffer != null ? FDecBuffer.Length : 0))
            {
                instance.SSL3SendEncrypted(ContentType, Buffer1, StartIndex1, Size1);
                instance.SSL3SendEncrypted(ContentType, Buffer2, StartIndex2, Size2);
            }
            else
            {
                // FDecBuffer is used as scratch space here, and its earlier contents are
                // overwritten.
                SBUtils.__Global.SBMove(Buffer1, StartIndex1, FDecBuffer, 0, Size1);
                SBUtils.__Global.SBMove(Buffer2, StartIndex2, FDecBuffer, Size1, Size2);
                instance.SSL3SendEncrypted(ContentType, FDecBuffer, 0, Size1 + Size2);
            }
        }

        /// <summary>
        /// Builds ServerHello (handshake type 2): version 3.0 in bytes 0–1, the 32-byte server
        /// random in bytes 2–33, the session ID length in byte 34, then the session ID, the two
        /// cipher suite bytes and a zero compression byte. With a 32-byte session ID the body is 70
        /// bytes.
        /// </summary>
        protected internal  void SSL3SendServerHello()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerHello", "Start");

            int I;
            int SessionIDLength;
            FVersion = 2;

            FOutBuffer[0] = 3;
            FOutBuffer[1] = 0;
            // Each server random byte comes from SBRndGenerate(256) and is stored in
            // FSSL3SecureParams, where the key exchange and key derivation later read it.
            for (I = 0; I <= 31; ++I)
            {
                FSSL3SecureParams.ServerRandom[I] = (byte)(SBRandom.__Global.SBRndGenerate(256u));
                FOutBuffer[2 + I] = FSSL3SecureParams.ServerRandom[I];
            }

            // A fresh handshake gets a new random 32-byte session ID. A renegotiation keeps the
            // existing ID, whose length may be zero when it is null.
            if (!FRenegotiating)
            {
                SBUtils.__Global.SetLength(ref FSSL3SecureParams.SessionID, 32);
                SessionIDLength = 32;
                FOutBuffer[34] = (byte)SessionIDLength;
                for (I = 0; I <= 31; ++I)
                {
                    FSSL3SecureParams.SessionID[I] = (byte)(SBRandom.__Global.SBRndGenerate(256u));
                }
            }
            else
            {
                SessionIDLength = (FSSL3SecureParams.SessionID != null) ? FSSL3SecureParams.SessionID.Length : 0;
                FOutBuffer[34] = (byte)SessionIDLength;
            }

            // The session ID starts at offset 35, so every later field is placed relative to 35 +
            // SessionIDLength.
            SBUtils.__Global.SBMove(FSSL3SecureParams.SessionID, 0, FOutBuffer, 35, SessionIDLength);

            FOutBuffer[35 + SessionIDLength] = FSSL3SecureParams.CipherSuite.first;
            FOutBuffer[36 + SessionIDLength] = FSSL3SecureParams.CipherSuite.second;
            FOutBuffer[37 + SessionIDLength] = 0;
            instance.SSL3SendOnHandshakeLayer(2, FOutBuffer, 0, 38 + SessionIDLength);

            // For DH and RSA key exchange the shared server environment is prepared now, before
            // SSL3SendServerKeyExchange reads its DH parameters.
            if (FSSL3SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH ||
                FSSL3SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA)
            {
                SBSSLServer.__Global.PrepareSSLServerEnvironment();
            }
        }

        /// <summary>
        /// Sends the Certificate message (type 11). The body is a 3-byte total list length followed
        /// by entries, each a 3-byte certificate length plus the DER bytes. It holds either the
        /// single selected certificate or the full chain.
        /// </summary>
        protected internal  void SSL3SendServerCertificate()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerCertificate", "Start");

            if (!FForceCertificateChain)
            {
                // SaveCertificate runs first so that CertificateSize and CertificateBinary are
                // filled in before they are read.
                instance.SaveCertificate(FCertStorage[FCertificateIndex]);
                int i = FCertStorage[FCertificateIndex].CertificateSize;
                // The outer list length counts the 3-byte entry header as well. For a 1000-byte
                // certificate the bytes are 00 03 EB (1003), then 00 03 E8 (1000), and 1006 bytes
                // are sent.
                FOutBuffer[0] = (byte)(((i + 3) >> 16) & 255);
                FOutBuffer[1] = (byte)(((i + 3) >> 8) & 255);
                FOutBuffer[2] = (byte)((i + 3) & 255);
                FOutBuffer[3] = (byte)((i >> 16) & 255);
                FOutBuffer[4] = (byte)((i >> 8) & 255);
                FOutBuffer[5] = (byte)((i) & 255);
                SBUtils.__Global.SBMove(FCertStorage[FCertificateIndex].CertificateBinary, 0, FOutBuffer, 6, i);
                instance.SSL3SendOnHandshakeLayer(11, FOutBuffer, 0, i + 6);
            }
            else
            {
                // The chain list is built, measured and serialised inside try, and freed in
                // finally. If anything throws, the exception propagates and no message is sent.
                var ChainList = new SBLists.ArrayList();
                int Size, I;
                int CertificateLength;

                try
                {
                    instance.GetCertificateChain(ChainList);
                    instance.SaveCertificateChain(ChainList);

                    // Size sums each certificate plus its 3-byte header, which gives the list
                    // length. The message sent is Size + 3 bytes, adding the outer length field.
                    Size = 0;
                    for (I = 0; I <= ChainList.Count - 1; I++)
                    {
                        Size = Size + (ChainList[I] as SBX509.TElX509Certificate).CertificateSize + 3;
                    }

                    FOutBuffer[0] = (byte)((Size >> 16) & 255);
                    FOutBuffer[1] = (byte)((Size >> 8) & 255);
                    FOutBuffer[2] = (byte)(Size & 255);
                    int Index = 3;

                    for (I = 0; I <= ChainList.Count - 1; I++)
                    {
                        CertificateLength = (ChainList[I] as SBX509.TElX509Certificate).CertificateSize;
                        FOutBuffer[Index] = (byte)((CertificateLength >> 16) & 255); Index++;
                        FOutBuffer[Index] = (byte)((CertificateLength >> 8) & 255); Index++;
                        FOutBuffer[Index] = (byte)((CertificateLength) & 255); Index++;
                        SBUtils.__Global.SBMove((ChainList[I] as SBX509.TElX509Certificate).CertificateBinary, 0,
                                FOutBuffer, Index, CertificateLength);
                        Index += CertificateLength;
                    }
                }
                finally
                {
                    Object tempObject = ChainList;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    ChainList = (SBLists.ArrayList)tempObject;
                }


                instance.SSL3SendOnHandshakeLayer(11, FOutBuffer, 0, Size + 3);
            }
        }

        /// <summary>
        /// Sends ServerKeyExchange (type 12) with the DH parameters p, g and Ys, each behind a
        /// 2-byte length, followed by a signature behind a 2-byte length. The signature is made
        /// with RSA or DSA over the client random, the server random and the parameter bytes. On a
        /// signing failure it sends a fatal internal-error alert, reports error 73735, closes the
        /// connection and returns without sending.
        /// </summary>
        protected internal  void SSL3SendServerKeyExchange()
        {
            TElSSLServer instance = this;
            int KeySizeP, KeySizeG, KeySizeY;
            int I;
            SBHashFunction.TElHashFunction MD5, SHA;
            byte[] Hash;
            byte[] SEParams = null;
            byte[] Signature = null;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerKeyExchange", "Start");
            SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSS;
            SBPublicKeyCrypto.TElDHKeyMaterial PrivDH;
            byte[] PB;
            byte[] GB;
            byte[] YB;
            try
            {
                PrivDH = new TElDHKeyMaterial(null);
                bool UseUniqueDHKeys;
                try
                {
                    var ServerEnvironment = SBSSLServer.__Global.SSLServerEnvironment();
                    // The shared server environment is accessed under its write lock. Its DH parameters
                    // can be regenerated here when they are shorter than FMinDHKeyLength.
                    ServerEnvironment.FSharedResource.WaitToWrite();
                    try
                    {
                        if (FMinDHKeyLength != 0 && SBSSLServer.__Global.SSLServerEnvironment().FBits < FMinDHKeyLength)
                        {
                            SBSSLServer.__Global.SSLServerEnvironment().RegenerateDH(FMinDHKeyLength);
                        }

                        PrivDH.Assign(SBSSLServer.__Global.SSLServerEnvironment().FDHParams);
                        // Fresh per-connection DH values are used when either the shared
                        // environment or this server's FUseUniqueDHKeys asks for them.
                        UseUniqueDHKeys = !SBSSLServer.__Global.SSLServerEnvironment().UseUniqueDHKeys ? FUseUniqueDHKeys : true;
                    }
                    finally
                    {
                        ServerEnvironment.FSharedResource.Done();
                    }

                    // The P, G and Y arrays are kept by reference after PrivDH is freed. Their
                    // bytes are copied into FOutBuffer inside the same try block.
                    PB = PrivDH.P;
                    GB = PrivDH.G;
                    KeySizeP = PB != null ? PB.Length : 0;
                    KeySizeG = GB != null ? GB.Length : 0;
                    if (UseUniqueDHKeys)
                    {
                        instance.GenerateDHPrivateAndPublicValues(PrivDH, SBSSLServer.__Global.SSLServerEnvironment().Bits);
                    }

                    YB = PrivDH.Y;
                    KeySizeY = YB != null ? YB.Length : 0;

                    // The DH key material is kept in FKeyExchangeDHParams so that it is still
                    // available after the local PrivDH is freed.
                    FKeyExchangeDHParams.Assign(PrivDH);

                    // The values go at offsets 2, 2+P+2 and 2+P+2+G+2, leaving 2-byte gaps that
                    // the length prefixes fill in below. For example, P = 128, G = 1 and Y = 128
                    // give length fields at 0, 130 and 133, and the parameters end at byte 263
                    // (P+G+Y+6).
                    SBUtils.__Global.SBMove(PB, 0, FOutBuffer, 2, KeySizeP);
                    SBUtils.__Global.SBMove(GB, 0, FOutBuffer, 2 + KeySizeP + 2, KeySizeG);
                    SBUtils.__Global.SBMove(YB, 0, FOutBuffer, 2 + KeySizeP + 2 + KeySizeG + 2, KeySizeY);
                }
                finally
                {
                    Object Temp2 = PrivDH;
                    SBUtils.__Global.FreeAndNil(ref Temp2);
                    PrivDH = (TElDHKeyMaterial)Temp2;
                }

                FOutBuffer[0] = (byte)((KeySizeP >> 8) & 255);
                FOutBuffer[1] = (byte)((KeySizeP) & 255);
                FOutBuffer[2 + KeySizeP] = (byte)((KeySizeG >> 8) & 255);
                FOutBuffer[2 + KeySizeP + 1] = (byte)((KeySizeG) & 255);
                FOutBuffer[2 + KeySizeP + 2 + KeySizeG] = (byte)((KeySizeY >> 8) & 255);
                FOutBuffer[2 + KeySizeP + 2 + KeySizeG + 1] = (byte)((KeySizeY) & 255);

                // Left at -2 when the suite uses neither RSA nor DSA signing. The final length
                // P+G+Y+ki_size_request+8 then reduces to P+G+Y+6, so only the parameters are
                // sent, with no signature field.
                int ki_size_request = -2;

                if (FSSL3SecureParams.CipherSuite.SignatureAlgorithm == SBSSLCommon.TSBSignatureAlgorithm.saRSA)
                {
                    // The RSA input is 36 bytes: a 16-byte MD5 digest followed by a 20-byte SHA-1
                    // digest. Both are taken over client random, server random and the serialised
                    // parameters.
                    SBUtils.__Global.SetLength(ref SEParams, 16 + 20);
                    MD5 = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        MD5.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                        MD5.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                        MD5.Update(FOutBuffer, 0, KeySizeP + KeySizeG + KeySizeY + 6);
                        Hash = MD5.Finish();
                        SBUtils.__Global.SBMove(Hash, 0, SEParams, 0, 16);
                        SBUtils.__Global.ReleaseArray(ref Hash);
                    }
                    finally
                    {
                        Object Temp3 = MD5;
                        SBUtils.__Global.FreeAndNil(ref Temp3);
                        MD5 = (TElHashFunction)Temp3;
                    }

                    SHA = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        SHA.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                        SHA.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                        SHA.Update(FOutBuffer, 0, KeySizeP + KeySizeG + KeySizeY + 6);
                        Hash = SHA.Finish();
                        SBUtils.__Global.SBMove(Hash, 0, SEParams, 16, 20);
                        SBUtils.__Global.ReleaseArray(ref Hash);
                    }
                    finally
                    {
                        Object Temp4 = SHA;
                        SBUtils.__Global.FreeAndNil(ref Temp4);
                        SHA = (TElHashFunction)Temp4;
                    }

                    // The key size in bytes plus 2 is passed as the output capacity. SignRSA
                    // writes the signature at offset P+G+Y+8, after a 2-byte length slot, and
                    // returns the real length in ki_size_request.
                    ki_size_request = FCertStorage[FCertificateIndex].GetPublicKeySize() >> 3;
                    ki_size_request += 2;

                    if (!instance.SignRSA(FCertStorage[FCertificateIndex],
                                            SEParams, 0, (SEParams != null) ? SEParams.Length : 0, ref FOutBuffer,
                                            KeySizeP + KeySizeG + KeySizeY + 8, ref ki_size_request
                                          )
                       )
                    {
                        FError = true;
                        instance.SSL3SendServerAlert(2, SBSSLCommon.__Global.ConvertAlertDescriptionToSSLError(TSBAlertDescription.adInternalError));

                        instance.DoError(73735, true, false);

                        instance.DoCloseConnection(SBUtils.TSBCloseReason.crError);
                        return;
                    }

                    // The signature length goes into the slot just before the signature, at offset
                    // P+G+Y+6.
                    FOutBuffer[KeySizeP + KeySizeG + KeySizeY + 6] = (byte)((ki_size_request >> 8) & 255);
                    FOutBuffer[KeySizeP + KeySizeG + KeySizeY + 7] = (byte)(ki_size_request & 255);
                }
                else if (FSSL3SecureParams.CipherSuite.SignatureAlgorithm == SBSSLCommon.TSBSignatureAlgorithm.saDSA)
                {
                    // DSA signs only the 20-byte SHA-1 digest of the same input. InputIsHash tells
                    // the signer not to hash it again.
                    SHA = new TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
                    try
                    {
                        SHA.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                        SHA.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                        SHA.Update(FOutBuffer, 0, KeySizeP + KeySizeG + KeySizeY + 6);
                        Hash = SHA.Finish();
                    }
                    finally
                    {
                        Object Temp5 = SHA;
                        SBUtils.__Global.FreeAndNil(ref Temp5);
                        SHA = (TElHashFunction)Temp5;
                    }

                    try
                    {
                        DSS = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(null);
                        try
                        {
                            DSS.KeyMaterial = FDSSParams;
                            DSS.InputIsHash = true;

                            // Signing is done locally unless remote signing is configured for the
                            // current certificate index and an FOnRemoteSign handler is assigned.
                            if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
                            {
                                // The first SignDetached call with size 0 reports the needed
                                // length. The array is then sized to it and the second call writes
                                // the signature.
                                ki_size_request = 0;
                                DSS.SignDetached(Hash, 0, 20, ref Signature, 0, ref ki_size_request);
                                SBUtils.__Global.SetLength(ref Signature, ki_size_request);
                                DSS.SignDetached(Hash, 0, 20, ref Signature, 0, ref ki_size_request);
                            }
                            else
                            {
                                Signature = instance.SignRemote(FDSSParams, DSS, Hash);
                                // A remote signature is rejected if it is empty or if it would
                                // leave fewer than 512 bytes below the 65536 limit once the DH
                                // parameters are counted.
                                if (Signature == null || Signature.Length == 0 || Signature.Length > 65536 - KeySizeP - KeySizeG - KeySizeY - 512)
                                    instance.RaiseInternalException();
                                ki_size_request = Signature != null ? Signature.Length : 0;
                            }
                        }
                        finally
                        {
                            Object Temp6 = DSS;
                            SBUtils.__Global.FreeAndNil(ref Temp6);
                            DSS = (SBPublicKeyCrypto.TElDSAPublicKeyCrypto)Temp6;
                        }
                    }
                    catch (Exception E)
                    {
                        // Exceptions the default handler claims are rethrown. Any other exception
                        // ends the handshake with a fatal internal-error alert, as in the RSA
                        // failure path.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, instance.InternalObjectID))
                            throw;
                        FError = true;
                        instance.SSL3SendServerAlert(2, SBSSLCommon.__Global.ConvertAlertDescriptionToSSLError(TSBAlertDescription.adInternalError));

                        instance.DoError(73735, true, false);

                        instance.DoCloseConnection(SBUtils.TSBCloseReason.crError);
                        return;
                    }

                    I = KeySizeP + KeySizeG + KeySizeY + 6;
                    FOutBuffer[I] = (byte)((ki_size_request >> 8) & 255);
                    FOutBuffer[I + 1] = (byte)((ki_size_request) & 255);
                    SBUtils.__Global.SBMove(Signature, 0, FOutBuffer, I + 2, ki_size_request);
                }

                // The total is parameters (P+G+Y+6), the 2-byte signature length and the signature
                // itself.
                instance.SSL3SendOnHandshakeLayer(12, FOutBuffer, 0, KeySizeP + KeySizeG + KeySizeY + ki_size_request + 8);
            }
            finally
            {
                // The temporary hash input and the signature are released on every exit path,
                // including the early returns after an alert.
                SBUtils.__Global.ReleaseArray(ref SEParams);
                SBUtils.__Global.ReleaseArray(ref Signature);
                PB = null;
                GB = null;
                YB = null;
            }
        }

        /// <summary>
        /// ServerHelloDone (handshake type 14) has an empty body.
        /// </summary>
        protected internal  void SSL3SendServerHelloDone()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerHelloDone", "Start");

            instance.SSL3SendOnHandshakeLayer(14, SBUtils.__Global.EmptyArray(), 0, 0);
        }

        /// <summary>
        /// Sends ChangeCipherSpec as content type 20 with the single byte 1.
        /// </summary>
        protected internal  void SSL3SendServerChangeCipherSpec()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerChangeCipherSpec", "Start");

            // On a first handshake the record goes out in plaintext and the server sequence number
            // is set to -1. Under FSecureHandshake it is protected with the current keys, and both
            // sequence numbers are then reset to 0 for the new keys.
            if (!FSecureHandshake)
            {
                FServerSeqNum = -1;

                instance.SSL3SendOnRecordLayer(20, SBUtils.__Global.GetByteArrayFromByte(1), 0, 1);
            }
            else
            {
                instance.SSL3SendEncrypted(20, SBUtils.__Global.GetByteArrayFromByte(1), 0, 1);

                FClientSeqNum = 0;
                FServerSeqNum = 0;
            }
        }

        /// <summary>
        /// Sends CertificateRequest (type 13): a one-byte count of 6, six certificate type codes,
        /// then a 2-byte-length list of acceptable CA names.
        /// </summary>
        protected internal  void SSL3SendServerCertificateRequest()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerCertificateRequest", "Start");

            FOutBuffer[0] = 6;
            FOutBuffer[1] = 3;
            FOutBuffer[2] = 4;
            FOutBuffer[3] = 5;
            FOutBuffer[4] = 6;
            FOutBuffer[5] = 1;
            FOutBuffer[6] = 2;

            int DNameListSize;

            if (FExtensions.StrictCertRequest)
            {
                // DNameListSize enters as the space offered to SaveCANames and comes back as the
                // number of bytes it wrote at offset 7.
                DNameListSize = 16128;
                instance.SaveCANames(ref FOutBuffer, 7, ref DNameListSize);
            }
            else
            {
                // empty CA names list
                FOutBuffer[7] = 0;
                FOutBuffer[8] = 0;
                DNameListSize = 2;
            }

            // The message length is the 7-byte type list plus the CA name list, which is 9 bytes
            // when the list is empty.
            instance.SSL3SendOnHandshakeLayer(13, FOutBuffer, 0, 7 + DNameListSize);
        }

        /// <summary>
        /// Sends the Finished message (handshake type 20), whose 36-byte digest is computed for the
        /// server end point. On a first handshake it then enforces required client authentication,
        /// records the session and reports the connection as open.
        /// </summary>
        protected internal  void SSL3SendServerFinished()
        {
            TElSSLServer instance = this;
            byte[] Hash = null;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerFinished", "Start");
            SBUtils.__Global.SetLength(ref Hash, 36);
            instance.SSL3CalculateFinishedDigest(TSBEndPoint.epServer, ref Hash);
            instance.SSL3SendOnHandshakeLayer(20, Hash, 0, Hash != null ? Hash.Length : 0);
            SBUtils.__Global.ReleaseArray(ref Hash);

            // A renegotiation stops after the Finished message and skips the session and
            // connection setup below.
            if (!FRenegotiating)
            {
                // The Finished message has already been sent at this point. When a client
                // certificate is required but none was received, the connection is closed with a
                // handshake-failure error instead of opening.
                if (instance.ClientAuthentication && AuthenticationLevel == TSBAuthenticationLevel.alRequireCert && !FClientCertReceived)
                {
                    instance.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adHandshakeFailure), true, false);
                    instance.DoCloseConnection(SBUtils.TSBCloseReason.crError);
                    FError = true;
                    return;
                }

                object SessionParam = null;
                bool UseSpecfiedSessionID = false;
                // The FOnSessionCreated handler may attach a session parameter and ask for the
                // session ID to be used as given. That request throws when no session pool exists
                // to store it.
                if (FOnSessionCreated != null)
                {
                    FOnSessionCreated(this, FSSL3SecureParams.SessionID, ref SessionParam, ref UseSpecfiedSessionID);
                    if (UseSpecfiedSessionID && (FSessionPool == null))
                        throw new SBSSLCommon.EElSecureServerError("Session pool is not available, can't store session information");
                }

                // The master secret, session ID and client-certificate flag are stored in the pool
                // so that a later handshake can resume the session.
                if (FSessionPool != null)
                {
                    FSessionPool.Add(this, SBSessionPool.__Global.SB_SP_VERSION_SSL3, FSSL3SecureParams.MasterSecret,
                        FSSL3SecureParams.SessionID, FClientCertReceived, SessionParam, UseSpecfiedSessionID);
                }

                if (!FSecureHandshake)
                    FClientSeqNum = 0;

                // The connection info is filled from the negotiated suite, certificate chains and
                // session ID before DoOpenConnection reports the open connection.
                FConnectionInfo.Initialize(2, SBSSLServer.__Global.SSL3Suites[FSSL3SecureParams.CipherSuite.Index], FLastChain, FClientCerts, instance.GetSessionID(), FRenegotiating);
                instance.DoOpenConnection();
            }
        }

        /// <summary>
        /// HelloRequest (handshake type 0) has an empty body.
        /// </summary>
        protected internal  void SSL3SendServerHelloRequest()
        {
            TElSSLServer instance = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerHelloRequest", "Start");

            instance.SSL3SendOnHandshakeLayer(0, SBUtils.__Global.EmptyArray(), 0, 0);
        }

        /// <summary>
        /// Sends a two-byte alert record (content type 21) holding the level and then the
        /// description, each truncated to a byte.
        /// </summary>
        protected internal  void SSL3SendServerAlert(int AlertLevel, int AlertDescription)
        {
            TElSSLServer instance = this;
            byte[] Alert = null;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, instance.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3SendServerAlert", "Input: " + SBStrUtils.__Global.IntToStr(AlertLevel) + ", " + SBStrUtils.__Global.IntToStr(AlertDescription) + ")");

            SBUtils.__Global.SetLength(ref Alert, 2);
            Alert[0] = (byte)AlertLevel;
            Alert[1] = (byte)AlertDescription;

            // Alerts are MAC-protected and encrypted once application data is flowing or during
            // FSecureHandshake. Otherwise they go out in plaintext.
            if (FServerState == TSBServerState.ssApplicationDataTransfer || FSecureHandshake)
            {
                instance.SSL3SendEncrypted(21, Alert, 0, 2);
            }
            else
            {
                instance.SSL3SendOnRecordLayer(21, Alert, 0, 2);
            }

            SBUtils.__Global.ReleaseArray(ref Alert);
        }

        /// <summary>
        /// Fills the 48-byte master secret in three 16-byte parts. Each part is MD5(pre-master
        /// secret + SHA1(entry of SingleKeys3 + pre-master secret + client random + server
        /// random)), written at offsets 0, 16 and 32.
        /// </summary>
        protected internal  void SSL3CalculateMasterSecret(byte[] PreMasterSecret)
        {
            TElSSLServer instance = this;
            // A null pre-master secret, or one shorter than 8 bytes, leaves the master secret
            // filled with random bytes instead of derived ones.
            if (PreMasterSecret == null || PreMasterSecret.Length < 8)
            {
                SBRandom.__Global.SBRndGenerate(FSSL3SecureParams.MasterSecret, 0,
                       FSSL3SecureParams.MasterSecret == null ? 0 : FSSL3SecureParams.MasterSecret.Length);
                return;
            }

            var MD5 = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
            var SHA = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                // The SHA-1 prefix is 1, 2 and then 3 bytes taken from the matching SingleKeys3
                // entry for the three rounds.
                SHA.Update(SBSSLCommon.__Global.SingleKeys3[0], 0, 1);
                SHA.Update(PreMasterSecret, 0, PreMasterSecret != null ? PreMasterSecret.Length : 0);
                SHA.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                SHA.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                var Tmp = SHA.Finish();

                MD5.Update(PreMasterSecret);
                MD5.Update(Tmp);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Tmp = MD5.Finish();
                SBUtils.__Global.SBMove(Tmp, 0, FSSL3SecureParams.MasterSecret, 0, (Tmp != null) ? Tmp.Length : 0);
                SBUtils.__Global.ReleaseArray(ref Tmp);

                // Both digests are reset so that the next round starts from a fresh state instead
                // of continuing the previous input.
                MD5.Reset();
                SHA.Reset();

                SHA.Update(SBSSLCommon.__Global.SingleKeys3[1], 0, 2);
                SHA.Update(PreMasterSecret, 0, PreMasterSecret != null ? PreMasterSecret.Length : 0);
                SHA.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                SHA.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                Tmp = SHA.Finish();

                MD5.Update(PreMasterSecret);
                MD5.Update(Tmp);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Tmp = MD5.Finish();
                SBUtils.__Global.SBMove(Tmp, 0, FSSL3SecureParams.MasterSecret, 16, (Tmp != null) ? Tmp.Length : 0);
                SBUtils.__Global.ReleaseArray(ref Tmp);

                MD5.Reset();
                SHA.Reset();

                SHA.Update(SBSSLCommon.__Global.SingleKeys3[2], 0, 3);
                SHA.Update(PreMasterSecret, 0, PreMasterSecret != null ? PreMasterSecret.Length : 0);
                SHA.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                SHA.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                Tmp = SHA.Finish();

                MD5.Update(PreMasterSecret);
                MD5.Update(Tmp);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Tmp = MD5.Finish();
                SBUtils.__Global.SBMove(Tmp, 0, FSSL3SecureParams.MasterSecret, 32, (Tmp != null) ? Tmp.Length : 0);
                SBUtils.__Global.ReleaseArray(ref Tmp);
            }
            finally
            {
                Object tempObject = MD5;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                MD5 = (SBHashFunction.TElHashFunction)tempObject;
                tempObject = SHA;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                SHA = (SBHashFunction.TElHashFunction)tempObject;
            }
        }

        /// <summary>
        /// Produces one 16-byte key-block piece. The piece is MD5(master secret + SHA1(Prefix +
        /// master secret + server random + client random)) and replaces P.
        /// </summary>
        protected internal  void SSL3CalculateSingleKeyBlock(byte[] Prefix, ref byte[] P)
        {
            var Digest = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, (SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] Tmp;
            object tempObject;
            try
            {
                Digest.Update(Prefix, 0, Prefix != null ? Prefix.Length : 0);
                Digest.Update(FSSL3SecureParams.MasterSecret, 0, 48);
                // Unlike the master secret derivation, the server random comes before the client
                // random here.
                Digest.Update(FSSL3SecureParams.ServerRandom, 0, 32);
                Digest.Update(FSSL3SecureParams.ClientRandom, 0, 32);
                Tmp = Digest.Finish();
            }
            finally
            {
                tempObject = Digest;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                Digest = (SBHashFunction.TElHashFunction)tempObject;
            }

            // Each hash object is freed in its own finally block before the next is created, so a
            // failure in either step does not leak it.
            Digest = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                Digest.Update(FSSL3SecureParams.MasterSecret, 0, 48);
                Digest.Update(Tmp);
                SBUtils.__Global.ReleaseArray(ref Tmp);
                Tmp = Digest.Finish();
            }
            finally
            {
                tempObject = Digest;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                Digest = (SBHashFunction.TElHashFunction)tempObject;
            }

            P = Tmp;
        }

    }
}
