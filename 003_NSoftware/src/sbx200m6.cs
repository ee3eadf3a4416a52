/*
 * Runs the DTLS server side of one session with a single remote address and port, driven by the
 * datagrams the owner passes in. Method b stores a datagram as pending input and calls
 * FServer.DataAvailable until HandleReceive has handed all of it to the server. The server's
 * outgoing records come back through HandleSend, which queues them on the owner. Server events
 * such as data, errors, open and close, certificate checks, PSK keys and extensions are forwarded
 * to the owner tagged with FConnectionID, and FLock serializes the public calls into FServer.
 */
using System;

/// <summary>
/// Handles the DTLS server side of a single datagram connection with a remote peer.
/// </summary>
public class sbx200m6 : sbx200s{
    /// <summary>
    /// Receives every peer certificate in HandleCertificateValidate and is later passed to a
    /// caller's validator in a(sbx200u).
    /// </summary>
    private sbx200u FValidator;
    /// <summary>
    /// Taken from the owner at construction and used to tag every callback made to the owner.
    /// </summary>
    private long FConnectionID;
    /// <summary>
    /// The datagram currently being fed to the server, paired with FInputPos, the count of its
    /// bytes already handed over; b resets both for each packet.
    /// </summary>
    private byte[] FInput;
    private int FInputPos;
    private sbx200bt FOwner;
    private string FRemoteAddress;
    private int FRemotePort;
    private SBDTLSServer.TElDTLSServer FServer;
    private SBThreading.TElCriticalSection FLock;
    /// <summary>
    /// Set only in HandleExtensionsReceived when a configured profile matches one the peer offered;
    /// it makes the open and cipher events export SRTP key material.
    /// </summary>
    private bool FUseSRTP;

    /// <summary>
    /// Provides access to SBDTLSServer.TElDTLSServer.PSKIdentityHint exposed by the internal TElDTLSServer object.
    /// </summary>
    private string GetPSKIdentityHint(){
        string result;
        if ((FServer is object) && (FServer.Extensions is object)) {
            result = FServer.Extensions.PSKIdentityHint;
        } else {
            result = sbx200jo.i();
        }
        return result;
    }

    /// <summary>
    /// Determines if the specified packet data looks like a DTLS record. The record layout is similar to TLS
    ///  (ContentType, Version and Length still goes first in the corresponding order),
    ///  but all multi-byte fields are always in network byte-order.
    ///  DTLS record structure:
    ///  struct {
    ///  ContentType type;
    ///  ProtocolVersion version;
    ///  uint16 epoch;
    ///  uint48 sequence_number;
    ///  uint16 length;
    ///  opaque fragment[DTLSCiphertext.length];
    ///  } DTLSCiphertext;
    /// The packet must hold a full record header, a known content type and a DTLS version.
    /// </summary>
    private bool IsDTLSPacket(byte[] packet){
        bool result = false;
        int len;
        if ((packet is object)) {
            len = packet.Length;
        } else {
            len = 0;
        }
        // A DTLS record header is 13 bytes: type 1, version 2, epoch 2, sequence 6 and length 2.
        if (len < 13) {
            return result;
        }
        byte contentType = packet[0];
        // Types 20 to 24 are change_cipher_spec, alert, handshake, application_data and heartbeat.
        if (!((contentType >= 20) && (contentType <= 24))) {
            return result;
        }
        // The version must be 0xFE followed by 0xFF (DTLS 1.0) or 0xFD (DTLS 1.2); for example 16
        // FE FD passes, while a TLS record 17 03 03 fails. The length field is not compared with
        // the packet size.
        if (((packet[1] != 0xFE) || ((packet[2] != 0xFF) && (packet[2] != 0xFD)))) {
            return result;
        }
        result = true;
        return result;
    }

    /// <summary>
    /// Provides access to SBDTLSServer.TElDTLSServer.PSKIdentityHint exposed by the internal TElDTLSServer object.
    /// </summary>
    private void SetPSKIdentityHint(string value){
        if ((FServer is object) && (FServer.Extensions is object)) {
            FServer.Extensions.PSKIdentityHint = value;
        }
    }

    private byte[] GetSRTPKeyMaterial(){
        byte[] label;
        int len;
        // The DTLS-SRTP exporter yields keys and salts for both client and server, hence the
        // doubling; a 16-byte key and 14-byte salt give 60 bytes.
        len = (FOwner.SrtpMasterKeyLen + FOwner.SrtpMasterSaltLen) * 2;
        label = SBStrUtils.__Global.StrToUTF8("EXTRACTOR-dtls_srtp");
        byte[] material = FServer.GenerateExporter(label, SBUtils.__Global.EmptyArray(), len);
        return material;
    }

    private void HandleCertificateValidate(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason){
        bool accepted;
        byte[] certData = certificate.SaveToBuffer("", 1);
        int certLen;
        if ((certData is object)) {
            certLen = certData.Length;
        } else {
            certLen = 0;
        }
        sbx200w certStream = new sbx200w(certData, 0, certLen);
        // Every certificate the server reports is written into the validator, not only the leaf.
        FValidator.d((object)certStream);
        // Only the leaf is judged by the owner's a(FConnectionID): a certificate with no chain, or
        // one that equals the first chain entry. Other chain members are marked cvOk here, and
        // reason is left unchanged.
        if ((certificate.Chain is object) ? certificate.Chain[0].Equals(certificate) : true) {
            accepted = FOwner.a(FConnectionID);
            if (accepted) {
                validity = SBX509.TSBCertificateValidity.cvOk;
            } else {
                validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
        } else {
            validity = SBX509.TSBCertificateValidity.cvOk;
        }
    }

    private void HandleCloseConnection(object sender, SBUtils.TSBCloseReason closeReason){
        FOwner.c(FConnectionID);
    }

    private void HandleError(object sender, int errorCode, bool fatal, bool remote){
        FOwner.a(FConnectionID, errorCode, fatal, remote);
    }

    private void HandleExtensionsReceived(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition){
        string names;
        int i;
        int j;
        int idx;
        int parenPos;
        int profileId;
        string item;
        string args;
        string[] items;
        string[] profiles;
        int action;
        int upper;
        // Extensions are only reported and negotiated when they came with the peer's ClientHello.
        if (disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedClientHello) {
            // here we must get TLS extension data for DTLS connection and actually provided them to the application
            if (FServer.PeerExtensions.ServerName.Enabled) {
                // Server names are joined with single spaces, so names "alpha" and "beta" are
                // reported as "alpha beta"; nothing is reported when there are none.
                names = sbx200jo.i();
                upper = FServer.PeerExtensions.ServerName.Count - 1;
                i = 0;
                // With upper raised by one, the do-while visits indices 0 through Count-1 and is
                // skipped entirely when Count is 0.
                if (i <= upper) {
                    upper += 1;
                    do {
                        if (sbx200jo.y(names)) {
                            names = FServer.PeerExtensions.ServerName.GetName(i).Name;
                        } else {
                            names = names + " " + FServer.PeerExtensions.ServerName.GetName(i).Name;
                        }

                        i += 1;
                    } while (!(i == upper));
                }
                if (!sbx200jo.y(names)) {
                    FOwner.a(FConnectionID, "TLSExtensions.ServerName", names);
                }
            }
            if ((FOwner is null)) {
                return;
            }
            // Commas and semicolons both separate entries. Each entry carries a one-character
            // action prefix ('-' gives -1, '+' gives 1, '*' gives 0), and entries without one are
            // skipped.
            item = SBStrUtils.__Global.StringReplace(FOwner.TLSExtensions, ",", ";");
            items = SBStrUtils.__Global.StringSplit(item, ';', true);
            action = 0;
            if (items is object) {
                for (i = 0; i < items.Length; i++) {
                    item = items[i];
                    switch (item[sbx200jo.k()]) {
                     case '-':action = -1;
                      break;
                     case '+':action = 1;
                      break;
                     case '*':action = 0;
                      break;
                     default:
                      // not an extension info
                      continue;
                    }
                    // After the prefix is dropped, an optional parenthesised argument list is
                    // split off; for example "srtp(1:2)" yields name "srtp" and args "1:2", and a
                    // name with no '(' gets empty args.
                    item = SBStrUtils.__Global.StringSubstring(item, 1);
                    parenPos = SBStrUtils.__Global.StringIndexOf(item, '(');
                    if (parenPos >= 0) {
                        args = SBStrUtils.__Global.StringSubstring(item, parenPos);
                        if (SBStrUtils.__Global.StringStartsWith(args, "(")) {
                            args = SBStrUtils.__Global.StringSubstring(args, 1);
                        }
                        if (SBStrUtils.__Global.StringEndsWith(args, ")")) {
                            int argsLen;
                            if (args is object) {
                                argsLen = args.Length;
                            } else {
                                argsLen = 0;
                            }
                            args = SBStrUtils.__Global.StringSubstring(args, 0, argsLen - 1);
                        }
                        item = SBStrUtils.__Global.StringSubstring(item, 0, parenPos);
                    } else {
                        args = "";
                    }
                    item = SBStrUtils.__Global.StringToLower(item);
                    if (SBStrUtils.__Global.StringEquals(item, "srtp") && FServer.PeerExtensions.UseSRTP.Enabled) {
                        // When the peer offered use_srtp and an srtp entry is present, the
                        // server's own SRTP extension is switched off first. Only a '+' entry with
                        // a matching profile turns it back on, so '-' or '*' leave SRTP declined.
                        FServer.Extensions.UseSRTP.Enabled = false;
                        if (action == 1) {
                            profiles = SBStrUtils.__Global.StringSplit(args, ':', false);
                            if (profiles is object) {
                                for (idx = 0; idx < profiles.Length; idx++) {
                                    // A profile may be given by name or as a number; one that is
                                    // neither returns -1 and is ignored.
                                    profileId = SBSSLCommon.__Global.GetSRTPProfileIDByName(profiles[idx]);
                                    if (profileId == -1) {
                                        profileId = SBStrUtils.__Global.StrToIntDef(profiles[idx], -1);
                                    }
                                    if (profileId != -1) {
                                        int[] peerProfiles = FServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles;
                                        int peerCount;
                                        if ((peerProfiles is object)) {
                                            peerCount = peerProfiles.Length;
                                        } else {
                                            peerCount = 0;
                                        }
                                        upper = peerCount - 1;
                                        j = 0;
                                        if (j <= upper) {
                                            upper += 1;
                                            // The first configured profile that the peer also
                                            // offered wins; break exits this inner loop, and the
                                            // Enabled check below exits the loop over configured
                                            // profiles.
                                            do {
                                                if (FServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles[j] == profileId) {
                                                    FUseSRTP = true;
                                                    FServer.Extensions.UseSRTP.Enabled = true;
                                                    FServer.Extensions.UseSRTP.AddProfile(profileId);
                                                    FOwner.a(FConnectionID, "TLSExtensions.SRTP", SBSSLCommon.__Global.GetSRTPProfileNameByID(profileId));
                                                    break;
                                                }
                                                j += 1;
                                            } while (!(j == upper));
                                        }
                                        if (FServer.Extensions.UseSRTP.Enabled) {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void HandleOpenConnection(object sender){
        FOwner.b(FConnectionID);
        // Key material is also sent from HandleCiphersNegotiated, so the owner may receive it more
        // than once per session.
        if (FUseSRTP && (FOwner is object)) {
            byte[] material = this.GetSRTPKeyMaterial();
            FOwner.a(FConnectionID, "SRTPKeyMaterial", sbx200jo.b(material, 0, (material is object ? material.Length : 0)));
        }
    }

    private void HandleCiphersNegotiated(object sender){
        if (FUseSRTP && (FOwner is object)) {
            byte[] material = this.GetSRTPKeyMaterial();
            FOwner.a(FConnectionID, "SRTPKeyMaterial", sbx200jo.b(material, 0, (material is object ? material.Length : 0)));
        }
    }

    private void HandleData(object sender, byte[] buffer){
        FOwner.a(FConnectionID, buffer);
    }

    /// <summary>
    /// Copies up to maxSize bytes of the current datagram from FInputPos, reporting 0 once all of
    /// it has been consumed. For example, a 100-byte datagram with maxSize 64 gives 64, then 36,
    /// then 0. The loop in b ends only because FInputPos advances here.
    /// </summary>
    private void HandleReceive(object sender, ref byte[] buffer, int maxSize, out int written){
        int remaining;
        remaining = (FInput is object ? FInput.Length : 0) - FInputPos;
        written = remaining;
        if (written > maxSize) {
            written = maxSize;
        }
        SBUtils.__Global.SBMove(FInput, FInputPos, buffer, 0, written);
        FInputPos += written;
    }

    /// <summary>
    /// Each outgoing record becomes one datagram to the remote peer, and FOwner.w() runs even when
    /// enqueuing throws.
    /// </summary>
    private void HandleSend(object sender, byte[] buffer){
        sbx200m8 datagram = new sbx200m8(FRemoteAddress, FRemotePort, buffer, 0, (buffer is object ? buffer.Length : 0));
        sbx200m4 queue = FOwner.g();
        try{
            queue.a(datagram);
        }finally{
            FOwner.w();
        }
    }

    private void HandleKeyNeeded(object sender, byte[] identity, ref byte[] key, ref int keyLen){
        FOwner.a(FConnectionID, identity, ref key, ref keyLen);
    }

    public sbx200m6(sbx200bt owner, string remoteAddress, int remotePort){
        FOwner = owner;
        FConnectionID = FOwner.o();
        FRemoteAddress = remoteAddress;
        FRemotePort = remotePort;
        FUseSRTP = false;
        FLock = new SBThreading.TElCriticalSection();
        FServer = new SBDTLSServer.TElDTLSServer();
        // Every handler is attached before Open is called at the end, so events raised during Open
        // already reach this object.
        FServer.CertStorage = FOwner.bla;
        FServer.OnCertificateValidate += HandleCertificateValidate;
        FServer.OnCloseConnection += HandleCloseConnection;
        FServer.OnData += HandleData;
        FServer.OnError += HandleError;
        FServer.OnExtensionsReceived += HandleExtensionsReceived;
        FServer.OnKeyNeeded += HandleKeyNeeded;
        FServer.OnOpenConnection += HandleOpenConnection;
        FServer.OnReceive += HandleReceive;
        FServer.OnSend += HandleSend;
        FServer.OnCiphersNegotiated += HandleCiphersNegotiated;
        (FOwner.TLSSettings as sbx200m2).a((SBSSLServer.TElSSLServer)FServer);
        // The server is enabled only for TLSMode values 0 and 3.
        FServer.Enabled = FOwner.TLSSettings.TLSMode == 0 || FOwner.TLSSettings.TLSMode == 3;
        FValidator = new sbx200u();
        // ClientAuth 0 turns client authentication off, 1 requests a certificate, and any other
        // value requires one.
        if (FOwner.ClientAuth == 0) {
            FServer.ClientAuthentication = false;
        } else {
            FServer.ClientAuthentication = true;
            if (FOwner.ClientAuth == 1) {
                FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
            } else {
                FServer.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
            }
        }
        FServer.DatagramSize = FOwner.DatagramSize;
        FServer.SplitLongData = FOwner.SplitLongData;
        // A RetransmissionInterval of 0 disables the retransmission timer; any other value becomes
        // the timer value.
        if (FOwner.RetransmissionInterval == 0) {
            FServer.UseRetransmissionTimer = false;
        } else {
            FServer.UseRetransmissionTimer = true;
            FServer.TimerValue = FOwner.RetransmissionInterval;
        }

        ((SBSSLServer.TElSSLServer)(FServer)).Open();
    }

    /// <summary>
    /// Passes the validator and then the server through sbx200jo.a under the lock and stores the
    /// results back. The lock itself is handled only after Release, so Release still runs on a
    /// valid object.
    /// </summary>
    public override void cj(){
        FLock.Acquire();
        object obj;
        try{
            obj = FValidator;
            sbx200jo.a(ref obj);
            FValidator = (sbx200u)(obj);
            obj = FServer;
            sbx200jo.a(ref obj);
            FServer = (SBDTLSServer.TElDTLSServer)(obj);
        }finally{
            FLock.Release();
            obj = FLock;
            sbx200jo.a(ref obj);
            FLock = (SBThreading.TElCriticalSection)(obj);
        }

    }

    public void a(bool silent){
        FLock.Acquire();
        try{
            FServer.Close(silent);
        }finally{
            FLock.Release();
        }

    }

    /// <summary>
    /// Copies the server's connection info under the lock, optionally hands FValidator to the
    /// caller's validator, and then builds an sbx200bn carrying the ID, address and port. The
    /// temporary info is passed to sbx200jo.a even if a step throws.
    /// </summary>
    public sbx200bn a(sbx200u validator){
        SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
        sbx200bn conn;
        try{
            FLock.Acquire();
            try{
                info.ConnectionInfo.Assign(FServer.ConnectionInfo);
                if ((validator is object)) {
                    validator.c((sbx200jp)FValidator);
                }
            }finally{
                FLock.Release();
            }

            conn = new sbx200bn(FConnectionID, FRemoteAddress, FRemotePort);
            conn.a(info);
        }finally{
            object obj = info;
            sbx200jo.a(ref obj);
            info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)(obj);
        }

        return conn;
    }

    public void b(byte[] packet){
        FInput = packet;
        FInputPos = 0;
        //Recommendation to make possible detection of plaintext packets
        if ((FOwner.r() && !IsDTLSPacket(packet))) {
            FOwner.a(FConnectionID, "PlainData", sbx200jo.b(packet, 0, (packet is object ? packet.Length : 0)));
            return;
        }

        try{
            FLock.Acquire();
            try{
                // Each DataAvailable call pulls bytes through HandleReceive, and the loop
                // continues until the whole datagram has been consumed.
                while (FInputPos < (FInput is object ? FInput.Length : 0)) {
                    FServer.DataAvailable();
                }

            }finally{
                FLock.Release();
            }

        }catch (SBBaseClasses.ESecureBlackboxError sbError) {
            FOwner.a(FConnectionID, sbError.ErrorCode, sbError.Message);
        }catch (System.Exception error) {
            FOwner.a(FConnectionID, sbx200n.b(error), sbx200n.a(error));
        }

    }

    public void c(byte[] data){
        FLock.Acquire();
        try{
            FServer.SendData(data, 0, (data is object ? data.Length : 0));
        }finally{
            FLock.Release();
        }

    }

    /// <summary>
    /// Returns the result of the server's SendKeepAlive, called while holding the lock.
    /// </summary>
    public bool f(){
        FLock.Acquire();
        try{
            return (FServer.SendKeepAlive());
        }finally{
            FLock.Release();
        }
    }

    /// <summary>
    /// Queues the bytes as a datagram to the peer directly, without passing them through the DTLS
    /// server, so they are sent exactly as given.
    /// </summary>
    public void d(byte[] data){
        sbx200m8 datagram = new sbx200m8(FRemoteAddress, FRemotePort, data, 0, (data is object ? data.Length : 0));
        sbx200m4 queue = FOwner.g();
        try{
            queue.a(datagram);
        }finally{
            FOwner.w();
        }
    }

    public long ConnectionID{
        get { return FConnectionID;}
    }

    public string PSKIdentityHint{
        get { return this.GetPSKIdentityHint();}
        set { this.SetPSKIdentityHint(value);}
    }

    public string RemoteAddress{
        get { return FRemoteAddress;}
    }

    public int RemotePort{
        get { return FRemotePort;}
    }

    public sbx200bt Owner{
        get { return FOwner;}
    }
}
