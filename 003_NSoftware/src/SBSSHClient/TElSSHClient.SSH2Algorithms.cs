/*
 * Runs the SSH2 client's channel tunnels, algorithm negotiation and session key setup.
 * SSH2ChooseAlgorithms must run first, because it fills FSSH2Params with the key exchange, host
 * key, cipher, MAC, compression and hash IDs that SSH2ProduceKeyData, SSH2GenerateKeys and
 * SSH2ComputeMAC read later. SSH2GenerateKeys calls SSH2ProduceKeyData six times, sizes each
 * output from constant tables indexed by the negotiated IDs, installs the keys and clears
 * FKexActive. SSH2ConnectTunnel and SSH2CloseTunnel share FChannels and the uint.MaxValue value
 * that a new connection's RemoteChannel holds and that the close path treats as having no remote
 * channel.
 */
using System;





using SBUtils;

using SBSSHCommon;

using SBStrUtils;

using SBSSHConstants;

using SBHashFunction;

using SBBaseClasses;

using SBStringList;

namespace SBSSHClient
{
	public partial class TElSSHClient
	{
        /// <summary>
        /// Closes a tunnel connection's channel, or defers the close while buffered data is
        /// pending. With FlushCachedData false the buffer is ignored and the close goes ahead at
        /// once. With it true and GetWindowBufferLength() non-zero, only CloseWhenDataIsSent is set
        /// and nothing is sent here.
        /// </summary>
        protected internal void SSH2CloseTunnel(TElSSHClientTunnelConnection Tunnel, bool FlushCachedData = false)
        {
            if (FlushCachedData ? Tunnel.GetWindowBufferLength() == 0 : true)
            {
                // A close is sent once at most, and only when the server's channel number is held.
                // A new connection's RemoteChannel starts as uint.MaxValue in SSH2ConnectTunnel,
                // so a connection in that state gets no message at all.
                if (!Tunnel.LocalChannelClosed && Tunnel.RemoteChannel != 4294967295u)
                {
                    // The flag is set before anything is sent, so a second call finds
                    // LocalChannelClosed true and sends nothing more.
                    Tunnel.LocalChannelClosed = true;
                    // EOF goes out before CLOSE and is skipped if it was already sent, so one
                    // channel never carries two EOFs from this side.
                    if (!Tunnel.EOFSent)
                    {
                        SSH2SendChannelEOF(Tunnel.RemoteChannel);
                    }

                    SSH2SendChannelClose(Tunnel.RemoteChannel);
                }
            }
            else
            {
                Tunnel.CloseWhenDataIsSent = true;
            }
        }

        /// <summary>
        /// Starts a tunnel according to its type. Local port forwards get a new local channel and a
        /// direct TCP/IP open request. Shell, command, subsystem and X11 tunnels go to
        /// SSH2EstablishSession. Remote port forwards send a TCP/IP forward global request. Any
        /// other tunnel type is reported through DoTunnelError with code 704 and Data, and nothing
        /// is sent.
        /// </summary>
        protected internal void SSH2ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data, TElCustomSSHTunnelParams Params)
        {
            string originatorHost;
            uint lastChannel;
            if (Tunnel is TElLocalPortForwardSSHTunnel)
            {
                // A local channel number is FLastChannelIndex plus one, and numbering restarts at
                // 1 whenever FChannels is empty. Example: with no channels the new number is 1;
                // with channels open and FLastChannelIndex 5 it is 6.
                if (FChannels.Count == 0)
                {
                    lastChannel = 0;
                }
                else
                {
                    lastChannel = (uint)FLastChannelIndex;
                }

                FLastChannelIndex = (int)(lastChannel + 1);
                int originatorPort;
                if (Params is TElLocalPortForwardSSHTunnelParams)
                {
                    originatorHost = (Params as TElLocalPortForwardSSHTunnelParams).OrigHost;
                    originatorPort = (Params as TElLocalPortForwardSSHTunnelParams).OrigPort;
                }
                else
                {
                    originatorHost = "0.0.0.0";
                    originatorPort = 0;
                }

                TElSSHClientTunnelConnection tConn = new TElSSHClientTunnelConnection();
                tConn.LocalChannel = (uint)FLastChannelIndex;
                // uint.MaxValue marks that no remote channel number is held yet, and
                // SSH2CloseTunnel sends nothing for a connection in this state.
                tConn.RemoteChannel = 4294967295u;
                tConn.Parent = this;
                tConn.Data = Data;
                tConn.Tunnel = Tunnel;
                // The connection is registered in FChannels and on its tunnel before the open
                // request is sent.
                FChannels.Add(tConn);
                tConn.Tunnel.AddConnection(tConn);
                // Host strings become bytes through BytesOfString. Ports are cast to ushort, which
                // in the default unchecked context keeps only the low 16 bits, so 70000 would
                // become 4464.
                SSH2SendChannelOpenDirectTcpIp(tConn.LocalChannel, SBUtils.__Global.BytesOfString((Tunnel as TElLocalPortForwardSSHTunnel).ToHost), (ushort)(Tunnel as TElLocalPortForwardSSHTunnel).ToPort, SBUtils.__Global.BytesOfString(originatorHost), (ushort)originatorPort);
            }
            else if (Tunnel is TElShellSSHTunnel || Tunnel is TElCommandSSHTunnel || Tunnel is TElSubsystemSSHTunnel || Tunnel is TElX11ForwardSSHTunnel)
            {
                // All four session-type tunnels share this single path, and their channel setup is
                // done entirely in SSH2EstablishSession.
                SSH2EstablishSession(Tunnel, Data);
            }
            else if (Tunnel is TElRemotePortForwardSSHTunnel)
            {
                FRequestedRemoteForwardings.Add(Tunnel);
                if ((Tunnel as TElRemotePortForwardSSHTunnel).UseDefaultBindAddress)
                {
                    originatorHost = "0.0.0.0";
                }
                else
                {
                    originatorHost = (Tunnel as TElRemotePortForwardSSHTunnel).Host;
                }

                SSH2SendGlobalRequestTcpIpForward(SBUtils.__Global.BytesOfString(originatorHost), (ushort)(Tunnel as TElRemotePortForwardSSHTunnel).Port);
            }
            else
            {
                DoTunnelError(Tunnel, 704, Data);
            }
        }

        /// <summary>
        /// Negotiates every SSH2 algorithm from the server's eight comma-separated name lists. In
        /// KexLines order they are key exchange, host key, cipher each way, MAC each way and
        /// compression each way. Each category is tokenized, each known name is mapped to an ID,
        /// and the first ID in the client's own sorted array that the server also listed is taken,
        /// so the client's order wins over the server's. A failed category calls DoError(7), closes
        /// the connection and returns, and categories chosen before it stay written in FSSH2Params.
        /// </summary>
        protected internal void SSH2ChooseAlgorithms(TElStringList KexLines)
        {
            string name = null;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ChooseAlgorithms", "");
            }

            // AdjustCiphers and SortAlgorithmsByPriority run before any list is read, so the
            // sorted preference arrays used below reflect the current settings.
            if (FAutoAdjustCiphers)
            {
                AdjustCiphers();
            }

            SortAlgorithmsByPriority();
            int match;
            int k;
            TElSet lst;
            TElStringTokenizer tokenizer = new TElStringTokenizer();

            try
            {
                // The tokenizer is set up once and reused for all eight lists, and each category
                // only resets SourceString.
                tokenizer.Delimiters = ",";
                tokenizer.ReturnEmptyTokens = false;
                tokenizer.TrimSpaces = true;

                // kex algs
                tokenizer.SourceString = KexLines[0];
                lst = new TElSet();
                // Names the lookup does not know return -1 and are left out, so the set holds only
                // IDs this client can map.
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetKexByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                int len;
                // A null preference array counts as length 0, so no match is found and negotiation
                // fails with DoError(7).
                if (FSortedKexAlgorithms != null)
                {
                    len = FSortedKexAlgorithms.Length;
                }
                else
                {
                    len = 0;
                }

                // Walking the client's sorted array and stopping at the first ID in the server's
                // set picks the client's top choice. Example: client order [7, 3, 1] with server
                // set {1, 3} gives 3.
                for (k = 0; k <= len - 1; k++)
                {
                    if (TElSet.op_In(FSortedKexAlgorithms[k], lst))
                    {
                        match = FSortedKexAlgorithms[k];
                        break;
                    }
                }

                // Error 7 is raised before CloseByError, and the return skips every later
                // category, so none of their fields are set.
                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                // With FAutoAdjustCiphers, SortArray reorders the preference array against the
                // server's set only after the choice is made, so it does not affect this choice.
                if (FAutoAdjustCiphers)
                {
                    SortArray(ref FSortedKexAlgorithms, lst);
                }

                // The chosen ID is stored both in FSSH2Params and in an Int16 field, and every
                // later category keeps the same pair of copies.
                FSSH2Params.KexAlgorithm = (ushort)match;
                FKexAlgorithm = (Int16)match;

                // The exchange hash algorithm follows from the kex ID. The listed IDs map to
                // 28932, 28933 or 28934, and every unlisted ID, such as 1, 2 or 21, falls through
                // to 28929. Example: kex 14 gives 28933. SSH2ProduceKeyData hashes with this
                // value.
                if (FSSH2Params.KexAlgorithm == 3)
                {
                    FSSH2Params.HashAlgorithm = 28932;
                }
                else if (FSSH2Params.KexAlgorithm == 6
                || (FSSH2Params.KexAlgorithm >= 9 && FSSH2Params.KexAlgorithm <= 13)
                || FSSH2Params.KexAlgorithm == 18)
                {
                    FSSH2Params.HashAlgorithm = 28932;
                }
                else if (FSSH2Params.KexAlgorithm == 7
                || FSSH2Params.KexAlgorithm == 14)
                {
                    FSSH2Params.HashAlgorithm = 28933;
                }
                else if (FSSH2Params.KexAlgorithm == 8
                || FSSH2Params.KexAlgorithm == 15
                || FSSH2Params.KexAlgorithm == 16
                || FSSH2Params.KexAlgorithm == 17)
                {
                    FSSH2Params.HashAlgorithm = 28934;
                }
                else if (FSSH2Params.KexAlgorithm == 19)
                {
                    FSSH2Params.HashAlgorithm = 28932;
                }
                else if (FSSH2Params.KexAlgorithm == 20)
                {
                    FSSH2Params.HashAlgorithm = 28934;
                }
                else if (FSSH2Params.KexAlgorithm == 24)
                {
                    FSSH2Params.HashAlgorithm = 28932;
                }
                else if (FSSH2Params.KexAlgorithm == 25
                || FSSH2Params.KexAlgorithm == 26
                || FSSH2Params.KexAlgorithm == 27
                || FSSH2Params.KexAlgorithm == 28)
                {
                    FSSH2Params.HashAlgorithm = 28934;
                }
                else
                {
                    FSSH2Params.HashAlgorithm = 28929;
                }

                // public key algs
                tokenizer.SourceString = KexLines[1];
                lst = new TElSet();
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetPublicKeyAlgorithmByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                if (FSortedPublicKeyAlgorithms != null)
                {
                    len = FSortedPublicKeyAlgorithms.Length;
                }
                else
                {
                    len = 0;
                }

                for (k = 0; k <= len - 1; k++)
                {
                    if (TElSet.op_In(FSortedPublicKeyAlgorithms[k], lst))
                    {
                        match = FSortedPublicKeyAlgorithms[k];
                        break;
                    }
                }

                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                if (FAutoAdjustCiphers)
                {
                    SortArray(ref FSortedPublicKeyAlgorithms, lst);
                }

                FSSH2Params.ServerHostKeyAlgorithm = (ushort)match;
                FPublicKeyAlgorithm = (Int16)match;
                // choose the best (strongest) RSA pubkey alg we could use
                if (FPublicKeyAlgorithm == 40
                || FPublicKeyAlgorithm == 39)
                {
                    FPreferredRSAPublicKeyAlg = FPublicKeyAlgorithm;
                }
                else if (FPublicKeyAlgorithm == 21)
                    FPreferredRSAPublicKeyAlg = 21;
                else if (get_PublicKeyAlgorithms(40) && TElSet.op_In((short)40, lst))
                {
                    FPreferredRSAPublicKeyAlg = 40;
                }
                else if (get_PublicKeyAlgorithms(39) && TElSet.op_In((short)39, lst))
                {
                    FPreferredRSAPublicKeyAlg = 39;
                }
                else
                {
                    FPreferredRSAPublicKeyAlg = 1;
                }


                // encryption algs c->s
                tokenizer.SourceString = KexLines[2];
                lst = new TElSet();
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetEncryptionAlgorithmByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                if (FSortedEncryptionAlgorithms != null)
                {
                    len = FSortedEncryptionAlgorithms.Length;
                }
                else
                {
                    len = 0;
                }

                for (k = 0; k <= len - 1; k++)
                {
                    if (TElSet.op_In(FSortedEncryptionAlgorithms[k], lst))
                    {
                        match = FSortedEncryptionAlgorithms[k];
                        break;
                    }
                }

                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                if (FAutoAdjustCiphers)
                {
                    SortArray(ref FSortedEncryptionAlgorithms, lst);
                }

                FSSH2Params.EncryptionAlgorithmCS = (ushort)match;
                FEncryptionAlgorithmCS = (Int16)match;

                // encryption algs s->c
                tokenizer.SourceString = KexLines[3];
                lst = new TElSet();
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetEncryptionAlgorithmByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                if (FSortedRevEncryptionAlgorithms != null)
                {
                    len = FSortedRevEncryptionAlgorithms.Length;
                }
                else
                {
                    len = 0;
                }

                for (k = 0; k <= len - 1; k++)
                {
                    if (TElSet.op_In(FSortedRevEncryptionAlgorithms[k], lst))
                    {
                        match = FSortedRevEncryptionAlgorithms[k];
                        break;
                    }
                }

                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                if (FAutoAdjustCiphers)
                {
                    SortArray(ref FSortedRevEncryptionAlgorithms, lst);
                }

                FSSH2Params.EncryptionAlgorithmSC = (ushort)match;
                FEncryptionAlgorithmSC = (Int16)match;

                // Ciphers 31 to 36 come paired with a fixed MAC ID, and KexLines[4] is not read at
                // all: 31 or 33 gives 16, 32 or 34 gives 17, 35 or 36 gives 18. For any other
                // cipher the MAC list is negotiated normally below.
                if (FEncryptionAlgorithmCS == 31
                || FEncryptionAlgorithmCS == 33)
                {
                    match = 16;
                }
                else if (FEncryptionAlgorithmCS == 32
                || FEncryptionAlgorithmCS == 34)
                {
                    match = 17;
                }
                else if (FEncryptionAlgorithmCS == 35
                || FEncryptionAlgorithmCS == 36)
                {
                    match = 18;
                }
                else
                {
                    // mac algs c -> s
                    tokenizer.SourceString = KexLines[4];
                    lst = new TElSet();
                    while (tokenizer.GetNext(ref name))
                    {
                        match = SSH2GetMacAlgorithmByName(name);
                        if (match != -1)
                        {
                            lst += new object[] { match };
                        }

                        SBUtils.__Global.ReleaseString(ref name);
                    }

                    match = -1;
                    if (FSortedMacAlgorithms != null)
                    {
                        len = FSortedMacAlgorithms.Length;
                    }
                    else
                    {
                        len = 0;
                    }

                    for (k = 0; k <= len - 1; k++)
                    {
                        if (TElSet.op_In(FSortedMacAlgorithms[k], lst))
                        {
                            match = FSortedMacAlgorithms[k];
                            break;
                        }
                    }

                    if (match == -1)
                    {
                        DoError(7);
                        CloseByError("Unsupported cipher");
                        return;
                    }

                    if (FAutoAdjustCiphers)
                    {
                        SortArray(ref FSortedMacAlgorithms, lst);
                    }

                    // The pairing also runs the other way. If normal negotiation picks MAC 16, 17
                    // or 18, the client-to-server cipher is overwritten with 31, 32 or 35.
                    // Example: cipher 5 with MAC 17 negotiated ends as cipher 32 with MAC 17.
                    if (match == 16)
                    {
                        FSSH2Params.EncryptionAlgorithmCS = 31;
                        FEncryptionAlgorithmCS = 31;
                    }

                    if (match == 17)
                    {
                        FSSH2Params.EncryptionAlgorithmCS = 32;
                        FEncryptionAlgorithmCS = 32;
                    }

                    if (match == 18)
                    {
                        FSSH2Params.EncryptionAlgorithmCS = 35;
                        FEncryptionAlgorithmCS = 35;
                    }
                }

                // match now holds either the paired MAC ID or the negotiated one, and both paths
                // reach this point only with a valid value.
                FSSH2Params.MacAlgorithmCS = (ushort)match;
                FMacAlgorithmCS = (Int16)match;

                // The server-to-client MAC uses the same pairing rules against
                // FEncryptionAlgorithmSC, KexLines[5] and FSortedRevMacAlgorithms. It may
                // overwrite the server-to-client cipher in the same way.
                if (FEncryptionAlgorithmSC == 31
                || FEncryptionAlgorithmSC == 33)
                {
                    match = 16;
                }
                else if (FEncryptionAlgorithmSC == 32
                || FEncryptionAlgorithmSC == 34)
                {
                    match = 17;
                }
                else if (FEncryptionAlgorithmSC == 35
                || FEncryptionAlgorithmSC == 36)
                {
                    match = 18;
                }
                else
                {
                    // mac algs s -> c
                    tokenizer.SourceString = KexLines[5];
                    lst = new TElSet();
                    while (tokenizer.GetNext(ref name))
                    {
                        match = SSH2GetMacAlgorithmByName(name);
                        if (match != -1)
                        {
                            lst += new object[] { match };
                        }

                        SBUtils.__Global.ReleaseString(ref name);
                    }

                    match = -1;
                    if (FSortedRevMacAlgorithms != null)
                    {
                        len = FSortedRevMacAlgorithms.Length;
                    }
                    else
                    {
                        len = 0;
                    }

                    for (k = 0; k <= len - 1; k++)
                    {
                        if (TElSet.op_In(FSortedRevMacAlgorithms[k], lst))
                        {
                            match = FSortedRevMacAlgorithms[k];
                            break;
                        }
                    }

                    if (match == -1)
                    {
                        DoError(7);
                        CloseByError("Unsupported cipher");
                        return;
                    }

                    if (FAutoAdjustCiphers)
                    {
                        SortArray(ref FSortedRevMacAlgorithms, lst);
                    }

                    if (match == 16)
                    {
                        FSSH2Params.EncryptionAlgorithmSC = 31;
                        FEncryptionAlgorithmSC = 31;
                    }

                    if (match == 17)
                    {
                        FSSH2Params.EncryptionAlgorithmSC = 32;
                        FEncryptionAlgorithmSC = 32;
                    }

                    if (match == 18)
                    {
                        FSSH2Params.EncryptionAlgorithmSC = 35;
                        FEncryptionAlgorithmSC = 35;
                    }
                }

                FSSH2Params.MacAlgorithmSC = (ushort)match;
                FMacAlgorithmSC = (Int16)match;

                // compression algs c -> s
                tokenizer.SourceString = KexLines[6];
                lst = new TElSet();
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetCompressionAlgorithmByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                // Compression has no sorted array: FCompressionAlgorithms is indexed by ID 0 to 2,
                // and no SortArray is applied. With FRequestCompression the scan runs from 2 down
                // to 0, preferring the highest enabled ID the server lists. Otherwise it runs from
                // 0 up to 2, preferring the lowest.
                if (FRequestCompression)
                {
                    // Trace: len becomes -1 after the decrement, so the do-while visits k = 2, 1,
                    // 0 and stops when k reaches -1.
                    len = 0;
                    k = 2;
                    if (k >= len)
                    {
                        len--;
                        do
                        {
                            if (FCompressionAlgorithms[k] && TElSet.op_In(k, lst))
                            {
                                match = k;
                                break;
                            }

                            k--;
                        }
                        while (k != len);
                    }
                }
                else
                {
                    // Trace: len becomes 3, so k visits 0, 1, 2 and the loop stops when k reaches
                    // 3.
                    len = 2;
                    k = 0;
                    if (k <= len)
                    {
                        len++;
                        do
                        {
                            if (FCompressionAlgorithms[k] && TElSet.op_In(k, lst))
                            {
                                match = k;
                                break;
                            }

                            k++;
                        }
                        while (k != len);
                    }
                }

                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                FSSH2Params.CompAlgorithmCS = (ushort)match;
                FCompressionAlgorithmCS = (Int16)match;

                // compression algs s -> c
                tokenizer.SourceString = KexLines[7];
                lst = new TElSet();
                while (tokenizer.GetNext(ref name))
                {
                    match = SSH2GetCompressionAlgorithmByName(name);
                    if (match != -1)
                    {
                        lst += new object[] { match };
                    }

                    SBUtils.__Global.ReleaseString(ref name);
                }

                match = -1;
                if (FRequestCompression)
                {
                    len = 0;
                    k = 2;
                    if (k >= len)
                    {
                        len--;
                        do
                        {
                            if (FCompressionAlgorithms[k] && TElSet.op_In(k, lst))
                            {
                                match = k;
                                break;
                            }

                            k--;
                        }
                        while (k != len);
                    }
                }
                else
                {
                    len = 2;
                    k = 0;
                    if (k <= len)
                    {
                        len++;
                        do
                        {
                            if (FCompressionAlgorithms[k] && TElSet.op_In(k, lst))
                            {
                                match = k;
                                break;
                            }

                            k++;
                        }
                        while (k != len);
                    }
                }

                if (match == -1)
                {
                    DoError(7);
                    CloseByError("Unsupported cipher");
                    return;
                }

                FSSH2Params.CompAlgorithmSC = (ushort)match;
                FCompressionAlgorithmSC = (Int16)match;

                // The summary holds numeric IDs only, and it is built only when a dumper is active
                // at a level other than ddlNone.
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                    string str;
                    str = "Negotiated algorithms: \r\n";
                    str = str + "KEX: " + SBStrUtils.__Global.IntToStr(FSSH2Params.KexAlgorithm) + "\r\n";
                    str = str + "Server host key: " + SBStrUtils.__Global.IntToStr(FSSH2Params.ServerHostKeyAlgorithm) + "\r\n";
                    str = str + "Encryption C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.EncryptionAlgorithmCS) + "\r\n";
                    str = str + "Encryption S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.EncryptionAlgorithmSC) + "\r\n";
                    str = str + "MAC C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.MacAlgorithmCS) + "\r\n";
                    str = str + "MAC S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.MacAlgorithmSC) + "\r\n";
                    str = str + "Compression C->S: " + SBStrUtils.__Global.IntToStr(FSSH2Params.CompAlgorithmCS) + "\r\n";
                    str = str + "Compression S->C: " + SBStrUtils.__Global.IntToStr(FSSH2Params.CompAlgorithmSC) + "\r\n";
                    str = str + "Hash: " + SBStrUtils.__Global.IntToStr(FSSH2Params.HashAlgorithm) + "\r\n";
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ChooseAlgorithms", str);
                }
            }
            finally
            {
                // The tokenizer is freed in finally, so every early return after DoError still
                // releases it.
                object tempObject;
                tempObject = tokenizer;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                tokenizer = (TElStringTokenizer)tempObject;
            }
        }

        /// <summary>
        /// Derives Needed bytes of key material with the hash chosen in SSH2ChooseAlgorithms, so
        /// that method must run first and SessionID must be set. The first block hashes K, the
        /// first HSize bytes of H, Salt and SessionID. Each further block hashes K, H and all bytes
        /// produced so far, and blocks are appended until the length reaches Needed. The result is
        /// then cut to Needed. Example: a 20-byte hash with Needed 48 grows through 20, 40 and 60
        /// bytes and is trimmed to 48.
        /// </summary>
        protected internal byte[] SSH2ProduceKeyData(byte[] K, byte[] H, int HSize, byte[] Salt, int Needed)
        {
            byte[] result = default; byte[] T0 = default;
            SBUtils.__Global.SetLength(ref result, 0);
            // A fresh hash object is created for each block and freed in finally, because each
            // block starts a new digest.
            TElHashFunction hash = new TElHashFunction(FSSH2Params.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
            try
            {
                hash.Update(K, 0, K != null ? K.Length : 0);
                hash.Update(H, 0, HSize);
                hash.Update(Salt, 0, Salt != null ? Salt.Length : 0);
                hash.Update(FSSH2Params.SessionID, 0, FSSH2Params.SessionID != null ? FSSH2Params.SessionID.Length : 0);
                T0 = hash.Finish();
            }
            finally
            {
                object tempObject;
                tempObject = hash;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                hash = (TElHashFunction)tempObject;
            }

            SBUtils.__Global.SetLength(ref result, T0 != null ? T0.Length : 0);
            SBUtils.__Global.SBMove(T0, 0, result, 0, result != null ? result.Length : 0);
            // When Needed is at most one hash length the loop never runs and the first block is
            // only truncated. Needed 0 still computes one hash and returns an empty array.
            while ((result != null ? result.Length : 0) < Needed)
            {
                byte[] T = default, V1 = default;
                hash = new TElHashFunction(FSSH2Params.HashAlgorithm, (SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, null);
                try
                {
                    hash.Update(K, 0, K != null ? K.Length : 0);
                    hash.Update(H, 0, HSize);
                    // The input is the whole result so far, not just the previous block, so each
                    // later block depends on every earlier byte.
                    hash.Update(result, 0, result != null ? result.Length : 0);
                    T0 = hash.Finish();
                }
                finally
                {
                    object tempObject;
                    tempObject = hash;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    hash = (TElHashFunction)tempObject;
                }

                SBUtils.__Global.SetLength(ref V1, T0 != null ? T0.Length : 0);
                SBUtils.__Global.SBMove(T0, 0, V1, 0, V1 != null ? V1.Length : 0);
                SBUtils.__Global.ReleaseArray(ref T0);
                // The old result is kept in T so it can be released once concatenation has built
                // the longer array.
                T = result;
                result = SBUtils.__Global.SBConcatArrays(T, V1);
                SBUtils.__Global.ReleaseArray(ref V1);
                SBUtils.__Global.ReleaseArray(ref T);
            }

            // Truncation trims the part of the last hash block that goes past Needed.
            SBUtils.__Global.SetLength(ref result, Needed);
            return result;
        }

        /// <summary>
        /// Derives the six session keys from shared secret K and exchange hash H, installs them and
        /// ends the key exchange by clearing FKexActive. Output lengths come from constant tables
        /// indexed by the negotiated IDs: cipher block sizes for the IVs, cipher key lengths for
        /// the keys and MAC key sizes for the MAC keys. SSH2ChooseAlgorithms must therefore have
        /// filled FSSH2Params first.
        /// </summary>
        protected internal void SSH2GenerateKeys(byte[] K, byte[] H, int HSize)
        {
            byte[] Civ = default, Siv = default, Ck = default, Sk = default, Cmkey = default, Smkey = default; byte[] Salt = null;
            try
            {
                // One salt byte is reused and changed before each call, giving six distinct
                // derivations. The pairing of salt values with outputs must stay as it is, because
                // both ends have to derive matching keys.
                SBUtils.__Global.SetLength(ref Salt, 1);
                Salt[0] = 65;
                Civ = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmCS]);
                Salt[0] = 66;
                Siv = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmSC]);
                Salt[0] = 67;
                Ck = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2CipherKeyLengths[FSSH2Params.EncryptionAlgorithmCS]);
                Salt[0] = 68;
                Sk = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2CipherKeyLengths[FSSH2Params.EncryptionAlgorithmSC]);
                Salt[0] = 69;
                Cmkey = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2MacKeySizes[FSSH2Params.MacAlgorithmCS]);
                Salt[0] = 70;
                Smkey = SSH2ProduceKeyData(K, H, HSize, Salt, SBSSHConstants.__Global.SSH2MacKeySizes[FSSH2Params.MacAlgorithmSC]);
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2GenerateKeys", "Keys");
                }

                // The MAC keys are copied into FSSH2Params before the local buffers are released
                // in finally.
                SBUtils.__Global.SetLength(ref FSSH2Params.MacKeyCS, Cmkey != null ? Cmkey.Length : 0);
                SBUtils.__Global.SBMove(Cmkey, 0, FSSH2Params.MacKeyCS, 0, Cmkey != null ? Cmkey.Length : 0);
                SBUtils.__Global.SetLength(ref FSSH2Params.MacKeySC, Smkey != null ? Smkey.Length : 0);
                SBUtils.__Global.SBMove(Smkey, 0, FSSH2Params.MacKeySC, 0, Smkey != null ? Smkey.Length : 0);
                // The client-to-server key and IV feed the encryption side and the
                // server-to-client ones feed the decryption side, as suits this object's role as
                // the client.
                SSH2SetEncryptionKeys(Ck, Civ);
                SSH2SetDecryptionKeys(Sk, Siv);
                // InitZlib(true) runs if either direction uses compression ID 1, and no other ID
                // triggers it.
                if (FSSH2Params.CompAlgorithmCS == 1 || FSSH2Params.CompAlgorithmSC == 1)
                {
                    InitZlib(true);
                }

                // Block sizes are stored after the keys are set. FKexActive is cleared only when
                // every step above has succeeded, since an exception skips it.
                FSSH2Params.EncCSBlockSize = SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmCS];
                FSSH2Params.EncSCBlockSize = SBSSHConstants.__Global.SSH2CipherBlockSizes[FSSH2Params.EncryptionAlgorithmSC];
                FKexActive = false;
            }
            finally
            {
                // The local key buffers are released on every exit, including exceptions.
                SBUtils.__Global.ReleaseArray(ref Civ);
                SBUtils.__Global.ReleaseArray(ref Siv);
                SBUtils.__Global.ReleaseArray(ref Ck);
                SBUtils.__Global.ReleaseArray(ref Sk);
                SBUtils.__Global.ReleaseArray(ref Cmkey);
                SBUtils.__Global.ReleaseArray(ref Smkey);
            }
        }

        /// <summary>
        /// Computes the MAC for an outgoing client packet over the first Size bytes of P. It uses
        /// the client-to-server MAC algorithm and key and the current client sequence number, and
        /// delegates to the overload that takes these explicitly. At trace level the log records
        /// the buffer, the MAC key length and the sequence number, but never the key itself.
        /// </summary>
        protected internal byte[] SSH2ComputeMAC(byte[] P, int Size, bool IsClient)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ComputeMAC", "(client)");
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ComputeMAC", "Buffer: ");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ComputeMAC", P, 0, Size);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ComputeMAC", "Mac key length: " + SBStrUtils.__Global.IntToStr(FSSH2Params.MacKeyCS != null ? FSSH2Params.MacKeyCS.Length : 0));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ComputeMAC", "Sequence number: " + SBStrUtils.__Global.IntToStr((long)FSSH2ClientSequenceNumber));
            }

            // The sequence number is passed as an int, and this method reads
            // FSSH2ClientSequenceNumber without changing it.
            byte[] result = SSH2ComputeMAC(P, Size, P, 0, (int)FSSH2ClientSequenceNumber, FSSH2Params.MacAlgorithmCS, FSSH2Params.MacKeyCS);
            return result;
        }

    }
}
