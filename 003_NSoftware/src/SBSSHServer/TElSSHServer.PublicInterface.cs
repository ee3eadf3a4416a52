using System;
using System.Collections;
using SBConstants;
using SBMath;
using ZalreNo.Base;
using SBBaseClasses;
using SBUtils;
using SBCustomCertStorage;
using SBStringList;
using SBSSHKeyStorage;
using SBSSHClientInfo;
using SBPasswordProvider;
using SBSSHConstants;
using SBBaseClasses;
using SBDSA;
using SBRSA;
using SBECC;
using SBConstants;
using SBPuTTYKeyStorage;
using SBOpenSSHKeyStorage;
using SBCryptoProv;
using SBX509;
using SBPKCS10;
using SBSymmetricCrypto;
using SBMD;
using SBSHA;
using SBZLibConsts;
using SBZLib;
using SBZLibUtils;
using SBSharedResource;
using SBTypes;
using SBPublicKeyCrypto;
using SBSSHPublicKeyCrypto;
using SBSSHTerminal;
using SBRandom;
using SBSSHTerm;
using SBSSHKeyUtils;
using SBSSHEventArgs;
using SBSSHAuthHandler;
using SBLists;
using Base;
using SBSSHClass;
using SBDiffieHellman;
using SBSSHPacketReader;
using SBSSHUtils;
using SBSSHCommon;
using SBCipherSuites;
using SBDumper;

namespace SBSSHServer {
    public partial class TElSSHServer : SBSSHCommon.TElSSHClass {
        /// <summary>
        /// Values compared with FSSH2Params.ServerHostKeyAlgorithm when choosing a
        /// certificate-based blob; the ECDSA certificate family is the inclusive range First..Last.
        /// </summary>
        private const int HostKeyAlgX509SshRsa = 21;
        private const int HostKeyAlgX509SshDss = 22;
        private const int HostKeyAlgX509RsaSha256 = 23;
        private const int HostKeyAlgX509EcdsaFirst = 24;
        private const int HostKeyAlgX509EcdsaLast = 36;
        /// <summary>
        /// Values compared with TElSSHKey.Algorithm to choose the plain public-key blob layout.
        /// </summary>
        private const int KeyAlgRsa = 0;
        private const int KeyAlgDss = 1;
        private const int KeyAlgEcc = 2;
        private const int KeyAlgEd = 3;
        /// <summary>
        /// Values compared with the certificate's PublicKeyAlgorithm in the older certificate blob
        /// layout.
        /// </summary>
        private const int CertAlgRsa = 0;
        private const int CertAlgDsa = 4;

        /// <summary>
        /// Builds the wire blob of a public host key. Registered auth handlers get the first
        /// chance; the key's own fields are used only when no handler returns a non-empty blob. If
        /// no branch matches, for example an Ed key whose CurveID is neither 12 nor 13, the result
        /// is left as the handlers returned it, normally empty.
        /// </summary>
        protected internal byte[] GetKeyBlob(TElSSHKey key)
        {
            byte[] result;
            int i;
            TElSSHAuthHandler Handler;
            byte[] curveName = null;
            byte[] buf1, buf2, buf3;
            byte[] tmp;
            tmp = SBUtils.__Global.EmptyArray();
            i = 0;
            // Asks handlers at index 0, 1, 2 and so on, and stops when GetAuthHandler returns null
            // or a handler returns at least one byte. A null handler leaves tmp unchanged, so a
            // miss ends with the last handler's empty result.
            do
            {
                Handler = GetAuthHandler(i); i++;
                if (Handler != null)
                    tmp = Handler.GetKeyBlob(key);
            }
            while (!((Handler == null) || (((tmp != null) ? tmp.Length : 0) > 0)));
            // A null blob from a handler counts as empty here, so the key-based encoding below
            // takes over.
            if (((tmp != null) ? tmp.Length : 0) == 0)
            {
                // The certificate layouts are used only when the key is stored as X509 and the
                // negotiated host-key algorithm is itself a certificate one. An X509 key under a
                // plain algorithm falls through to the raw key layouts.
                if ((key.KeyFormat == SBSSHKeyStorage.TSBSSHKeyFormat.kfX509) &&
                    IsX509Algorithm(FSSH2Params.ServerHostKeyAlgorithm))
                {
                    // Newer certificate algorithms write the algorithm name first and then the
                    // certificate chain with OCSP data. The older ones write a name followed by
                    // one DER certificate.
                    if (IsNewX509Algorithm(FSSH2Params.ServerHostKeyAlgorithm))
                    {
                        if (FSSH2Params.ServerHostKeyAlgorithm == HostKeyAlgX509SshRsa)
                            tmp = SBUtils.__Global.BytesOfString("\0\0\0\x000Ex509v3-ssh-rsa");
                        else if (FSSH2Params.ServerHostKeyAlgorithm == HostKeyAlgX509SshDss)
                            tmp = SBUtils.__Global.BytesOfString("\0\0\0\x000Ex509v3-ssh-dss");
                        else if (FSSH2Params.ServerHostKeyAlgorithm == HostKeyAlgX509RsaSha256)
                            tmp = SBUtils.__Global.BytesOfString("\0\0\0\x0015x509v3-rsa2048-sha256");
                        else if ((FSSH2Params.ServerHostKeyAlgorithm >= HostKeyAlgX509EcdsaFirst) &&
                            (FSSH2Params.ServerHostKeyAlgorithm <= HostKeyAlgX509EcdsaLast))
                        {
                            // The ECDSA name is built from the key's curve identifier and written
                            // as an SSH string. If the algorithm falls in none of these ranges,
                            // tmp stays empty and only the chain is emitted.
                            curveName = SBUtils.__Global.BytesOfString("x509v3-ecdsa-sha2-" + SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]);
                            tmp = SBSSHUtils.__Global.WriteString(curveName, false);
                            SBUtils.__Global.ReleaseArray(ref curveName);
                        }
                        // curveName is reused here as a scratch buffer for the chain bytes. It is
                        // released after the concatenation, which has already copied it into tmp.
                        curveName = SaveCertsAndOCSPs(key);
                        tmp = SBUtils.__Global.SBConcatArrays(tmp, curveName);
                        SBUtils.__Global.ReleaseArray(ref curveName);
                    }
                    else
                    {
                        // Only RSA and DSA certificates get a name prefix. For any other
                        // certificate algorithm curveName is still null and the blob is the bare
                        // certificate.
                        key.Certificate.SaveToBuffer(out tmp);
                        if (key.Certificate.PublicKeyAlgorithm == CertAlgRsa)
                            curveName = SBUtils.__Global.BytesOfString("\0\0\0\x000Fx509v3-sign-rsa");
                        else if (key.Certificate.PublicKeyAlgorithm == CertAlgDsa)
                            curveName = SBUtils.__Global.BytesOfString("\0\0\0\x000Fx509v3-sign-dss");
                        // buf1 keeps the certificate bytes so they can be released once the
                        // prefixed copy exists.
                        buf1 = tmp;
                        tmp = SBUtils.__Global.SBConcatArrays(curveName, buf1);
                        SBUtils.__Global.ReleaseArray(ref curveName);
                        SBUtils.__Global.ReleaseArray(ref buf1);
                    }
                }
                else if (key.Algorithm == KeyAlgRsa)
                {
                    // SSH RSA layout: fixed prefix, then public exponent, then modulus, each as a
                    // multi-precision integer.
                    curveName = __Global.WriteInt(key.RSAPublicExponent);
                    buf1 = __Global.WriteInt(key.RSAPublicModulus);
                    tmp = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_RSA, curveName, buf1);
                    SBUtils.__Global.ReleaseArray(ref curveName);
                    SBUtils.__Global.ReleaseArray(ref buf1);
                }
                else if (key.Algorithm == KeyAlgDss)
                {
                    // DSS layout: prefix followed by p, q, g and y, written in that order.
                    curveName = __Global.WriteInt(key.DSSP);
                    buf1 = __Global.WriteInt(key.DSSQ);
                    buf2 = __Global.WriteInt(key.DSSG);
                    buf3 = __Global.WriteInt(key.DSSY);
                    tmp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, curveName, buf1, buf2, buf3 });
                    SBUtils.__Global.ReleaseArray(ref curveName);
                    SBUtils.__Global.ReleaseArray(ref buf1);
                    SBUtils.__Global.ReleaseArray(ref buf2);
                    SBUtils.__Global.ReleaseArray(ref buf3);
                }
                else if (key.Algorithm == KeyAlgEcc)
                {
                    // Both ECDSA forms write a prefix, the curve name, the curve name again as an
                    // SSH string, and the point in uncompressed form (0x04, then X, then Y) as an
                    // SSH string. CurveID 12 only changes which prefix is used.
                    if (key.CurveID == 12)
                        tmp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]),
                        SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]), false),
                        SBSSHUtils.__Global.WriteString(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), key.ECCQX, key.ECCQY }), false) });
                    else
                        tmp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]),
                        SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[key.CurveID]), false),
                        SBSSHUtils.__Global.WriteString(SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { SBUtils.__Global.GetByteArrayFromByte(4), key.ECCQX, key.ECCQY }), false) });
                }
                else if (key.Algorithm == KeyAlgEd)
                {
                    // Edwards keys write a prefix chosen by CurveID followed by the raw public key
                    // as an SSH string. Any other CurveID produces no blob.
                    if (key.CurveID == 12)
                        tmp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, SBSSHUtils.__Global.WriteString(key.EdPublic, false) });
                    else if (key.CurveID == 13)
                        tmp = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, SBSSHUtils.__Global.WriteString(key.EdPublic, false) });
                }
            }
            // Either the handler's blob or the locally built one; the two paths never mix.
            result = tmp;
            return result;
        }
        /// <summary>
        /// Exposes the lock object that guards this server's state, so other methods and partial
        /// files can take the same write lock.
        /// </summary>
        protected internal SBSharedResource.TElSharedResource GetSharedResource()
        {
            SBSharedResource.TElSharedResource result;
            result = FSharedResource;
            return result;
        }
        /// <summary>
        /// The client name is stored as raw bytes and converted on each read. It is empty between
        /// Open and the arrival of the client's identification line.
        /// </summary>
        protected internal string GetClientSoftwareName()
        {
            string result;
            result = SBUtils.__Global.StringOfBytes(FClientSoftwareName);
            return result;
        }
        /// <summary>
        /// Only stores the reference, so the caller keeps ownership of the storage; Destroy does
        /// not free it.
        /// </summary>
        protected internal void SetKexKeyStorage(TElSSHCustomKeyStorage Value)
        {
            if (Value != FKexKeyStorage)
                FKexKeyStorage = Value;
        }
        /// <summary>
        /// Thread safety is the Enabled flag of the shared resource that every locked method waits
        /// on.
        /// </summary>
        protected internal bool GetThreadSafe()
        {
            bool result;
            result = FSharedResource.Enabled;
            return result;
        }
        protected internal void SetThreadSafe(bool Value)
        {
            FSharedResource.Enabled = Value;
        }
        /// <summary>
        /// Index is a single auth-type bit flag. The loop turns it into a slot by counting right
        /// shifts until it is 1 or less. For example, 8 becomes 4, 2, 1 in three shifts, so slot 3
        /// is used. A value with several bits, such as 12, lands on the slot of its highest bit,
        /// also 3.
        /// </summary>
        public int GetAuthTypePriorities(int Index)
        {
            int result;
            int t;
            t = 0;
            // Index 0 or 1 leaves t at 0, so both share slot 0.
            while (Index > 1)
            {
                Index >>= 1;
                t++;
            }
            result = 0;
            // Slots beyond the array read as 0. With five slots, a flag of 32 (t = 5) returns 0.
            if (t < ((FAuthPriorities != null) ? FAuthPriorities.Length : 0))
                result = FAuthPriorities[t];
            return result;
        }
        /// <summary>
        /// Same flag-to-slot mapping as the getter. Writes to slots past the array end are silently
        /// dropped.
        /// </summary>
        public void SetAuthTypePriorities(int Index, int Value)
        {
            int t;
            t = 0;
            while (Index > 1)
            {
                Index >>= 1;
                t++;
            }
            // The constructor sizes the array to 5, so only flags up to 16 can be stored.
            if (t < ((FAuthPriorities != null) ? FAuthPriorities.Length : 0))
                FAuthPriorities[t] = Value;
        }
        /// <summary>
        /// Sets the defaults for a fresh server. Every collection it creates is owned here and
        /// freed in Destroy. AOwner is not used by this constructor.
        /// </summary>
        public TElSSHServer(SBBaseClasses.Component AOwner)
        {
            FDebugLevel = 1;
            FServerNewLine = (byte[])(SBConstants.__Global.CRLFByteArray);
            FActiveService = TSSHServerProtService.spsNone;
            // The default set of enabled authentication types as a bit mask; each bit matches one
            // slot of FAuthPriorities.
            FAuthenticationTypes = 2 + 4 + 8 + 16;
            FPassedKeys = new SBStringList.TElStringList();
            FKeyboardRequests = new SBStringList.TElStringList();
            FChannelPool = new SBLists.ArrayList();
            FAllowedSubsystems = new SBStringList.TElStringList();
            FAllowedServerForwardings = new SBLists.ArrayList();
            FTermInfo = new SBSSHTerm.TElTerminalInfo(null);
            FZlibInitialized = false;
            FPendingKeys = new TElSSHPendingKeys();
            FBannerSendStage = TSBSSHBannerSendStage.bssAfterSuccess;
            FNegotiationInProgress = false;
            FAuthOrder = SBSSHCommon.TSBSSHAuthOrder.aoDefault;
            // One priority per auth-type slot, all starting at 0. The loop below writes zero into
            // each slot and does nothing if the length is 0.
            SBUtils.__Global.SetLength(ref FAuthPriorities, 5);
            {
                int _stop = ((FAuthPriorities != null) ? FAuthPriorities.Length : 0) - 1;
                int i = 0;
                if (i <= _stop)
                {
                    _stop++;
                    do
                    {
                        FAuthPriorities[i] = 0;
                        i++;
                    }
                    while (i != _stop);
                }
            }
            // The IV buffers start empty and are filled later, when keys are negotiated.
            SBUtils.__Global.SetLength(ref FClientIV, 0);
            SBUtils.__Global.SetLength(ref FServerIV, 0);
            // Defaults for channel flow control: a channel window starts at 65536 bytes and 2048
            // is the lower bound setting.
            FMinWindowSize = 2048;
            FDefaultWindowSize = 65536;
            FAdditionalSettings = new TElSSHServerAdditionalSettings();
            FClientSupportsExtensions = false;
            FExtensionsSent = false;
        }
        /// <summary>
        /// Parameterless form that forwards to the main constructor with a null owner.
        /// </summary>
        public TElSSHServer()
            : this(null)
        {
        }
        public override void Destroy()
        {
            object tmpObj;
            // Channels are cleared before the pending and passed key lists are freed.
            ClearChannels();
            int _stop;
            int i;
            tmpObj = FPendingKeys;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FPendingKeys = (TElSSHPendingKeys)tmpObj;
            tmpObj = FPassedKeys;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FPassedKeys = (TElStringList)tmpObj;
            tmpObj = FKeyboardRequests;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FKeyboardRequests = (TElStringList)tmpObj;
            // Each pooled tunnel connection is freed before the pool list itself, because
            // FreeAndNil on the list does not free its items.
            _stop = FChannelPool.Count - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    (FChannelPool[i] as TElSSHTunnelConnection).Free();
                    i++;
                } while (i != _stop);
            }
            tmpObj = FChannelPool;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FChannelPool = (SBLists.ArrayList)tmpObj;
            tmpObj = FAllowedSubsystems;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FAllowedSubsystems = (TElStringList)tmpObj;
            // Allowed server forwardings are owned items and are freed one by one in the same way.
            _stop = FAllowedServerForwardings.Count - 1;
            i = 0;
            if (i <= _stop)
            {
                _stop++;
                do
                {
                    (FAllowedServerForwardings[i] as TElSSHServerForwarding).Free();
                    i++;
                } while (i != _stop);
            }
            tmpObj = FAllowedServerForwardings;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FAllowedServerForwardings = (SBLists.ArrayList)tmpObj;
            tmpObj = FTermInfo;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FTermInfo = (TElTerminalInfo)tmpObj;
            tmpObj = FAdditionalSettings;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FAdditionalSettings = (TElSSHServerAdditionalSettings)tmpObj;
            // Zlib state exists only after compression was set up, so it is finalized only when
            // that flag is set.
            if (FZlibInitialized)
                FinalizeZlib();
            SBUtils.__Global.ReleaseArray(ref FAuthPriorities);
            SBUtils.__Global.ReleaseArray(ref FClientIV);
            SBUtils.__Global.ReleaseArray(ref FServerIV);
            base.Destroy();
        }
        /// <summary>
        /// Starts a new connection on this object by resetting every per-connection counter, buffer
        /// and flag, so a closed server can be opened again. It must be called before the first
        /// DataAvailable call.
        /// </summary>
        public void Open()
        {
            if (SBUtils.__Global.GetTimeLen() - 1 != 0)
            {
                __Global.TickCounter();
            }
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "Open", "");

            // The whole reset runs under the write lock so that a concurrent DataAvailable never
            // sees half-reset state. The finally block releases the lock even if sending the
            // identification string throws.
            FSharedResource.WaitToWrite();
            try
            {
                if (FZlibInitialized)
                    FinalizeZlib();
                // 255 is the first read size, the amount requested while waiting for the peer's
                // identification line.
                FInBufferIndex = 0;
                FInBufferNeeded = 255;
                FServerState = TSSHServerState.ssBefore;
                // Clears the client name, close reason and last error from any earlier session.
                SBUtils.__Global.SetLength(ref FClientSoftwareName, 0);
                FClientCloseReason = "";
                FLastError = 0;
                FSSH2State = SBSSHCommon.TSBSSHState.ssNotEncrypted;
                FLastChannelIndex = 0;
                ClearChannels();
                FSSH2ServerSequenceNumber = 0;
                FSSH2ClientSequenceNumber = 0;
                FSSH2Params.EncCSBlockSize = 0;
                FSSH2Params.EncSCBlockSize = 0;
                FSSH2AuthenticationPassed = false;
                FActiveService = TSSHServerProtService.spsNone;
                FRenegotiating = false;
                FKexInitSent = false;
                FAfterSendKexInit = false;
                FKexBits = 0;
                FKexLines = "";
                if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                    DoDebug("Opening SSH server", 1);
                // Keys offered in an earlier session must not count as already passed, and the key
                // index -1 means no kex key has been chosen yet.
                FPassedKeys.Clear();
                FKexKeyIndex = -1;
                SBUtils.__Global.SetLength(ref FInSpool, 0);
                FTotalBytesSent = 0;
                FTotalBytesReceived = 0;
                FClientSupportsExtensions = false;
                FExtensionsSent = false;
                dhNMi = 0;
                dhNMa = 0;
                if (!(FObfuscateHandshake))
                {
                    SendIdentificationString();
                }
                else
                {
                    FObfuscationSeedReceived = false;
                    FObfuscationInitialized = false;
                    FObfuscationFailed = false;
                    FInBufferNeeded = 6 * sizeof(Int32);
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Opens a server-initiated channel for a forwarded TCP connection. The channel is created
        /// and given its window of 131072 bytes and maximum packet size of 32768 bytes before the
        /// open request is sent with it. Data is stored on the channel for the caller's own use.
        /// </summary>
        public void OpenServerForwarding(string Address, int Port, string SrcHost, int SrcPort, object Data = null)
        {
            TElSSHServerTunnelConnection tmp;
            if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "OpenServerForwarding", Address + ", " + SBStrUtils.__Global.IntToStr(Port) + ", " + SrcHost + ", " + SBStrUtils.__Global.IntToStr(SrcPort));

            FSharedResource.WaitToWrite();
            try
            {
                tmp = null;
                // SSH2CreateChannel fills tmp through the ref parameter; tmp is then used without
                // a null check.
                SSH2CreateChannel(null, ref tmp);
                tmp.Data = Data;
                tmp.WindowSize = 131072;
                tmp.MaxPacketSize = 32768;
                // Marks the channel as server port forwarding so later handling can tell it apart
                // from X11 channels.
                tmp.FServerPF = true;
                SSH2SendChannelOpenForwardedTcpIp(tmp, Address, Port, SrcHost, SrcPort);
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Opens a server-initiated X11 channel with the same window and packet sizes as
        /// OpenServerForwarding. The originator host and port are kept on the channel as well as
        /// sent in the request.
        /// </summary>
        public void OpenX11Forwarding(string OrigHost, int OrigPort, object Data = null)
        {
            TElSSHServerTunnelConnection tmp;
            if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "OpenX11Forwarding", OrigHost + ", " + SBStrUtils.__Global.IntToStr(OrigPort));

            FSharedResource.WaitToWrite();
            try
            {
                tmp = null;
                SSH2CreateChannel(null, ref tmp);
                tmp.Data = Data;
                tmp.WindowSize = 131072;
                tmp.MaxPacketSize = 32768;
                tmp.FX11F = true;
                tmp.FX11Host = OrigHost;
                tmp.FX11Port = OrigPort;
                SSH2SendChannelOpenX11(tmp, OrigHost, OrigPort);
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Called by the host when socket data can be read. It reads at most FInBufferNeeded bytes,
        /// appends them at FInBufferIndex in FInBuffer, and decides whether to run AnalyseBuffer.
        /// </summary>
        public void DataAvailable()
        {
            int BytesAvailable = 0;
            FSharedResource.WaitToWrite();
            try
            {
                // Nothing is requested, so nothing is read. The return still passes through the
                // finally block, which releases the lock.
                if (FInBufferNeeded == 0)
                    return;

                // Grows the accumulation buffer so that the bytes already held plus the requested
                // bytes fit. For example, index 40 with 215 needed requires 255 bytes.
                if (((FInBuffer != null) ? FInBuffer.Length : 0) < FInBufferIndex + FInBufferNeeded)
                    SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FInBuffer, FInBufferIndex + FInBufferNeeded, FUseArrayManager);

                // The receive buffer only has to hold a single read of FInBufferNeeded bytes.
                if (((FRecvBuffer != null) ? FRecvBuffer.Length : 0) < FInBufferNeeded)
                    SBSSHCommon.__Global.SSHMemoryManager().ResizeArray(ref FRecvBuffer, FInBufferNeeded, FUseArrayManager);

                // DoReceive may swap in a different array. In that case the bytes are copied back
                // into the original buffer and the field is restored, so FRecvBuffer stays the
                // array sized above.
                object savedRecvBuffer = FRecvBuffer;
                try
                {
                    DoReceive(ref FRecvBuffer, FInBufferNeeded, out BytesAvailable);
                }
                finally
                {
                    // A reported count larger than the request is clamped to FInBufferNeeded
                    // before copying, so the copy cannot go past what was asked for.
                    if (savedRecvBuffer != FRecvBuffer)
                    {
                        if (BytesAvailable > FInBufferNeeded)
                        {
                            BytesAvailable = FInBufferNeeded;
                        }
                        SBUtils.__Global.SBMove(FRecvBuffer, 0, savedRecvBuffer as byte[], 0, BytesAvailable);
                        FRecvBuffer = savedRecvBuffer as byte[];
                    }
                }
                // The new bytes are appended after the ones already collected. The index and
                // remaining count move only when something arrived.
                SBUtils.__Global.SBMove(FRecvBuffer, 0, FInBuffer, FInBufferIndex, BytesAvailable);
                if (BytesAvailable > 0)
                {
                    FInBufferIndex += BytesAvailable;
                    FInBufferNeeded -= BytesAvailable;
                    if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                    {
                        if ((FDebugLevel == 4) && (FInBufferNeeded < 0))
                            DoDebug("InBufferNeeded is less than 0 (" + SBStrUtils.__Global.IntToStr(FInBufferNeeded) + ") [2]", 4);
                    }
                    // Outside the identification-line state, every non-empty read is analysed at
                    // once. In that state, AnalyseBuffer waits until the full request is in. For
                    // example, with 255 needed in ssBefore, 40 bytes leave 215 needed and are
                    // analysed right away.
                    if ((FInBufferNeeded <= 0) || (FServerState != TSSHServerState.ssIdentificationLineReceived))
                    {
                        AnalyseBuffer();
                    }
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Starts a new key exchange on an open connection. The renegotiation flag is set before
        /// KEXINIT goes out so that the exchange that follows is handled as a renegotiation.
        /// </summary>
        public override void RenegotiateCiphers()
        {
            GetSharedResource().WaitToWrite();
            try
            {
                FRenegotiating = true;
                SSH2SendKexInit();
            }
            finally
            {
                GetSharedResource().Done();
            }
        }
        /// <summary>
        /// Closes every server tunnel, then the connection itself through the base class, then
        /// resets the server state so Open can be called again. It throws a license error before
        /// touching anything when a license key is set but does not include the required package.
        /// </summary>
        public override void Close(bool Forced = false)
        {
            int i;
            if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "Close", "");

            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(14)))
                throw (new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
            FSharedResource.WaitToWrite();
            try
            {
                if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                    DoDebug("Closing SSH Server", 1);
                TElSSHServerTunnelConnection tunnel;

                // tunnel.Close can remove the channel from FChannels and shift the next one into
                // slot i. The index moves on only when slot i still holds the tunnel just closed,
                // so no channel is skipped.
                i = 0;
                while (i < FChannels.Count)
                {
                    tunnel = FChannels[i] as TElSSHServerTunnelConnection;
                    if (tunnel != null)
                        tunnel.Close(false);

                    if ((i < FChannels.Count) && (Object.ReferenceEquals(FChannels[i], tunnel)))
                        i++;
                }
                // Channels are closed first and the base close second, so each tunnel is closed
                // before the connection-level close runs.
                base.Close(Forced);
                FServerState = TSSHServerState.ssBefore;
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Closes the connection through CloseByError with a caller-given error code and reason
        /// instead of a normal close. It runs the same license check and leaves the state at
        /// ssBefore.
        /// </summary>
        public void Close(int ErrorCode, string Reason)
        {
            if (((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNone)))
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "Close", SBStrUtils.__Global.IntToStr(ErrorCode) + ", " + Reason);

            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(14)))
                throw (new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
            FSharedResource.WaitToWrite();
            try
            {
                CloseByError(ErrorCode, Reason);
                FServerState = TSSHServerState.ssBefore;
            }
            finally
            {
                FSharedResource.Done();
            }
        }
        /// <summary>
        /// Reason text kept for the client's close. Open resets it to an empty string.
        /// </summary>
        public string ClientCloseReason
        {
            get
            {
                string result;
                result = FClientCloseReason;
                return result;
            }
        }
        /// <summary>
        /// Name of the user as recorded during authentication.
        /// </summary>
        public string Username
        {
            get
            {
                string result;
                result = FUserName;
                return result;
            }
        }
        /// <summary>
        /// Raw bytes of the prompt used for password changes, stored and returned as the same
        /// array.
        /// </summary>
        public byte[] ChangePwdPrompt
        {
            get
            {
                byte[] result;
                result = FChangePwdPrompt;
                return result;
            }
            set
            {
                FChangePwdPrompt = value;
            }
        }
        /// <summary>
        /// Indexed by auth-type bit flag, not by slot number. See GetAuthTypePriorities for how a
        /// flag maps to a slot.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AuthTypePriorities")]
        public int this[int Index]
        {
            get
            {
                int result;
                result = GetAuthTypePriorities(Index);
                return result;
            }
            set
            {
                SetAuthTypePriorities(Index, value);
            }
        }
        /// <summary>
        /// Initial window size for channels; the constructor sets it to 65536. Setting a new value
        /// does not alter channels that already exist here.
        /// </summary>
        public int DefaultWindowSize
        {
            get
            {
                int result;
                result = FDefaultWindowSize;
                return result;
            }
            set
            {
                FDefaultWindowSize = value;
            }
        }
        /// <summary>
        /// Minimum window size setting, 2048 by default. No range check is done on assignment.
        /// </summary>
        public int MinWindowSize
        {
            get
            {
                int result;
                result = FMinWindowSize;
                return result;
            }
            set
            {
                FMinWindowSize = value;
            }
        }
        /// <summary>
        /// Owned by the server: created in the constructor and freed in Destroy, so callers must
        /// not keep it after Destroy.
        /// </summary>
        public TElSSHServerAdditionalSettings AdditionalSettings
        {
            get
            {
                TElSSHServerAdditionalSettings result;
                result = FAdditionalSettings;
                return result;
            }
        }
        /// <summary>
        /// Text collected during key exchange. Open resets it to empty.
        /// </summary>
        public string KexLines
        {
            get
            {
                string result;
                result = FKexLines;
                return result;
            }
        }
        /// <summary>
        /// Decoded on each read from the bytes received in the client's identification line.
        /// </summary>
        public string ClientSoftwareName
        {
            get
            {
                string result;
                result = GetClientSoftwareName();
                return result;
            }
        }
        /// <summary>
        /// Owned list of subsystem names; callers edit its contents, not the reference.
        /// </summary>
        public SBStringList.TElStringList AllowedSubsystems
        {
            get
            {
                SBStringList.TElStringList result;
                result = FAllowedSubsystems;
                return result;
            }
        }
        /// <summary>
        /// Key storage used for host keys in key exchange. It goes through SetKexKeyStorage, which
        /// stores the reference only.
        /// </summary>
        public SBSSHKeyStorage.TElSSHCustomKeyStorage KexKeyStorage
        {
            get
            {
                SBSSHKeyStorage.TElSSHCustomKeyStorage result;
                result = FKexKeyStorage;
                return result;
            }
            set
            {
                SetKexKeyStorage(value);
            }
        }
        /// <summary>
        /// Turns the shared resource locking on or off for every method that waits on it.
        /// </summary>
        public bool ThreadSafe
        {
            get
            {
                bool result;
                result = GetThreadSafe();
                return result;
            }
            set
            {
                SetThreadSafe(value);
            }
        }
        /// <summary>
        /// Controls the point in authentication at which the banner is sent; bssAfterSuccess is the
        /// default.
        /// </summary>
        public TSBSSHBannerSendStage BannerSendStage
        {
            get
            {
                TSBSSHBannerSendStage result;
                result = FBannerSendStage;
                return result;
            }
            set
            {
                FBannerSendStage = value;
            }
        }
        /// <summary>
        /// Order in which authentication methods are offered; aoDefault is the default.
        /// </summary>
        public SBSSHCommon.TSBSSHAuthOrder SSHAuthOrder
        {
            get
            {
                SBSSHCommon.TSBSSHAuthOrder result;
                result = FAuthOrder;
                return result;
            }
            set
            {
                FAuthOrder = value;
            }
        }
        /// <summary>
        /// Every event below uses Delegate.Combine and Delegate.Remove, so several handlers can
        /// subscribe. Removing a handler that was never added leaves the list unchanged.
        /// </summary>
        public event TSSHAuthAttemptEvent OnAuthAttempt
        {
            add
            {
                FOnAuthAttempt = (TSSHAuthAttemptEvent)Delegate.Combine(FOnAuthAttempt, value);

            }
            remove
            {
                FOnAuthAttempt = (TSSHAuthAttemptEvent)Delegate.Remove(FOnAuthAttempt, value);
            }
        }
        public event TSSHAuthenticationFailedEvent OnAuthFailed
        {
            add
            {
                FOnAuthFailed = (TSSHAuthenticationFailedEvent)Delegate.Combine(FOnAuthFailed, value);

            }
            remove
            {
                FOnAuthFailed = (TSSHAuthenticationFailedEvent)Delegate.Remove(FOnAuthFailed, value);
            }
        }
        public event TSSHAuthenticationSucceededEvent OnAuthSucceeded
        {
            add
            {
                FOnAuthSucceeded = (TSSHAuthenticationSucceededEvent)Delegate.Combine(FOnAuthSucceeded, value);

            }
            remove
            {
                FOnAuthSucceeded = (TSSHAuthenticationSucceededEvent)Delegate.Remove(FOnAuthSucceeded, value);
            }
        }
        /// <summary>
        /// Subscribers can supply or inspect the authentication banner whose timing BannerSendStage
        /// controls.
        /// </summary>
        public event TSSHAuthBannerEvent OnAuthBanner
        {
            add
            {
                FOnAuthBanner = (TSSHAuthBannerEvent)Delegate.Combine(FOnAuthBanner, value);

            }
            remove
            {
                FOnAuthBanner = (TSSHAuthBannerEvent)Delegate.Remove(FOnAuthBanner, value);
            }
        }
        public event TSSHAuthPasswordEvent OnAuthPassword
        {
            add
            {
                FOnAuthPassword = (TSSHAuthPasswordEvent)Delegate.Combine(FOnAuthPassword, value);

            }
            remove
            {
                FOnAuthPassword = (TSSHAuthPasswordEvent)Delegate.Remove(FOnAuthPassword, value);
            }
        }
        public event TSSHAuthPasswordChangeEvent OnAuthPasswordChange
        {
            add
            {
                FOnAuthPasswordChange = (TSSHAuthPasswordChangeEvent)Delegate.Combine(FOnAuthPasswordChange, value);

            }
            remove
            {
                FOnAuthPasswordChange = (TSSHAuthPasswordChangeEvent)Delegate.Remove(FOnAuthPasswordChange, value);
            }
        }
        public event TSSHAuthPublicKeyEvent OnAuthPublicKey
        {
            add
            {
                FOnAuthPublicKey = (TSSHAuthPublicKeyEvent)Delegate.Combine(FOnAuthPublicKey, value);

            }
            remove
            {
                FOnAuthPublicKey = (TSSHAuthPublicKeyEvent)Delegate.Remove(FOnAuthPublicKey, value);
            }
        }
        public event TSSHAuthHostbasedEvent OnAuthHostbased
        {
            add
            {
                FOnAuthHostbased = (TSSHAuthHostbasedEvent)Delegate.Combine(FOnAuthHostbased, value);

            }
            remove
            {
                FOnAuthHostbased = (TSSHAuthHostbasedEvent)Delegate.Remove(FOnAuthHostbased, value);
            }
        }
        /// <summary>
        /// Keyboard-interactive authentication takes two events: this one for the request and
        /// OnAuthKeyboardResponse for the client's answers.
        /// </summary>
        public event TSSHAuthKeyboardEvent OnAuthKeyboard
        {
            add
            {
                FOnAuthKeyboard = (TSSHAuthKeyboardEvent)Delegate.Combine(FOnAuthKeyboard, value);

            }
            remove
            {
                FOnAuthKeyboard = (TSSHAuthKeyboardEvent)Delegate.Remove(FOnAuthKeyboard, value);
            }
        }
        public event TSSHAuthKeyboardResponseEvent OnAuthKeyboardResponse
        {
            add
            {
                FOnAuthKeyboardResponse = (TSSHAuthKeyboardResponseEvent)Delegate.Combine(FOnAuthKeyboardResponse, value);

            }
            remove
            {
                FOnAuthKeyboardResponse = (TSSHAuthKeyboardResponseEvent)Delegate.Remove(FOnAuthKeyboardResponse, value);
            }
        }
        /// <summary>
        /// Raised when authentication needs another method before the user is accepted.
        /// </summary>
        public event TSSHFurtherAuthNeededEvent OnFurtherAuthNeeded
        {
            add
            {
                FOnFurtherAuthNeeded = (TSSHFurtherAuthNeededEvent)Delegate.Combine(FOnFurtherAuthNeeded, value);

            }
            remove
            {
                FOnFurtherAuthNeeded = (TSSHFurtherAuthNeededEvent)Delegate.Remove(FOnFurtherAuthNeeded, value);
            }
        }
        /// <summary>
        /// The OnBeforeOpen events that follow let subscribers act on channel requests for a
        /// session, shell, command, subsystem or client forwarding before the channel opens.
        /// </summary>
        public event TSSHBeforeOpenSessionEvent OnBeforeOpenSession
        {
            add
            {
                FOnBeforeOpenSession = (TSSHBeforeOpenSessionEvent)Delegate.Combine(FOnBeforeOpenSession, value);

            }
            remove
            {
                FOnBeforeOpenSession = (TSSHBeforeOpenSessionEvent)Delegate.Remove(FOnBeforeOpenSession, value);
            }
        }
        public event TSSHBeforeOpenShellEvent OnBeforeOpenShell
        {
            add
            {
                FOnBeforeOpenShell = (TSSHBeforeOpenShellEvent)Delegate.Combine(FOnBeforeOpenShell, value);

            }
            remove
            {
                FOnBeforeOpenShell = (TSSHBeforeOpenShellEvent)Delegate.Remove(FOnBeforeOpenShell, value);
            }
        }
        public event TSSHBeforeOpenCommandEvent OnBeforeOpenCommand
        {
            add
            {
                FOnBeforeOpenCommand = (TSSHBeforeOpenCommandEvent)Delegate.Combine(FOnBeforeOpenCommand, value);

            }
            remove
            {
                FOnBeforeOpenCommand = (TSSHBeforeOpenCommandEvent)Delegate.Remove(FOnBeforeOpenCommand, value);
            }
        }
        public event TSSHBeforeOpenSubsystemEvent OnBeforeOpenSubsystem
        {
            add
            {
                FOnBeforeOpenSubsystem = (TSSHBeforeOpenSubsystemEvent)Delegate.Combine(FOnBeforeOpenSubsystem, value);

            }
            remove
            {
                FOnBeforeOpenSubsystem = (TSSHBeforeOpenSubsystemEvent)Delegate.Remove(FOnBeforeOpenSubsystem, value);
            }
        }
        public event TSSHBeforeOpenClientForwardingEvent OnBeforeOpenClientForwarding
        {
            add
            {
                FOnBeforeOpenClientForwarding = (TSSHBeforeOpenClientForwardingEvent)Delegate.Combine(FOnBeforeOpenClientForwarding, value);

            }
            remove
            {
                FOnBeforeOpenClientForwarding = (TSSHBeforeOpenClientForwardingEvent)Delegate.Remove(FOnBeforeOpenClientForwarding, value);
            }
        }
    }
}//namespace
