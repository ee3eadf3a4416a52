/*
 * Moves download and upload data across an FTPS server's data channel and manages TLS sessions for
 * both the data channel and the command channel. PrepareTransfer resets spools and flags; each
 * PerformTransfer call then advances one step, first bringing the channel up through
 * DoDataConnectionNeeded and CheckDataConnection. Downloads flow from FTransferSpool through
 * ProcessTransferData into FDataOutSpool and out via SendData, passing through FDataSSLServer when
 * encrypted. Uploads flow from FDataInSpool into FTransferSpool and on to the
 * FOnTransferDataAvailable handler in TransferDataAvailable. A transfer ends with
 * TransferCompleted, or with AbortTransfer plus a 426 reply, followed by DataConnectionClosed.
 */
using SBFTPSServer;
using System;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBConverter;
using SBCustomCertStorage;
using SBDumper;
using SBDynArrays;
using SBHex;
using SBLDAPUtils;
using SBPublicKeyCrypto;
using SBRandom;
using SBRSA;
using SBSSLCommon;
using SBSSLConstants;
using SBSSLServer;
using SBStrUtils;
using SBTSPCommon;
using SBTypes;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using static SBConstants.__Global;
using static SBStrUtils.__Global;
using static SBTSPCommon.__Global;
using static SBUtils.__Global;
using static SBWinCertStorage.__Global;
using SBRemoteSigning;
using SBASN1;
using SBASN1Tree;
using SBBlowfish;
using SBCryptoProv;
using SBDSTU;
using SBEAX;
using SBGOST;
using SBMultiformatAlgorithms;
using SBPKCS10;
using SBSSLECH;
using SBSSHKeyStorage;
using SBSSLKeyContainer;
using SBSSLExtension;
using SBSSLUtils;
using SBSSLSecureServer;
using SBComboSocket;
using SBFTPServer;
using SBIPUtils;
using SBIndyWinsock;
using SBLogger;
using SBTwofish;
using SBVCard;
using SBVCardAbstract;
using SBVCardCommon;
using SBVCardConsts;
using SBZLIB;
using SBSockets;
using SBSimpleStreams;
using SBStreams;
using SBWinsock;

namespace SBFTPSServer
{
    public partial class TElFTPSServer : TSBControlBase
    {
        /// <summary>
        /// Asks the FOnDataConnectionNeeded handler for the data channel's state, maps it onto
        /// FDataChannelStatus and sends the matching FTP reply; Success is true when the channel is
        /// pending or connected. A preliminary reply goes out only on the step away from
        /// fcisNotConnected. A first call that yields pending sends 150, and a later call from
        /// CheckDataConnection that yields connected sends nothing more. A first call that yields
        /// connected sends 125 at once. With no handler the command gets 451.
        /// </summary>
        protected internal void DoDataConnectionNeeded(ref bool Success)
        {
            TSBFTPSInternalConnectionStatus PrevDataChannelStatus = default(TSBFTPSInternalConnectionStatus);
            TSBFTPSConnectionStatus NewDataChannelStatus = default(TSBFTPSConnectionStatus);
            Success = false;
            if (FOnDataConnectionNeeded != null)
            {
                PrevDataChannelStatus = FDataChannelStatus;
                // NewDataChannelStatus starts as the enum default and the handler sets it by ref;
                // any value other than disconnected or pending is treated as connected.
                FOnDataConnectionNeeded(this, ref NewDataChannelStatus);
                if (NewDataChannelStatus == TSBFTPSConnectionStatus.fcsDisconnected)
                {
                    FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
                }
                else if (NewDataChannelStatus == TSBFTPSConnectionStatus.fcsPending)
                {
                    FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisPending;
                }
                else
                {
                    FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisConnected;
                }

                if (FDataChannelStatus != TSBFTPSInternalConnectionStatus.fcisNotConnected)
                {
                    Success = true;
                    if (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisConnected)
                    {
                        if (PrevDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisNotConnected)
                        {
                            // 125 means the data connection is already open and the transfer is
                            // starting. FReplySent goes back to false because a 1xx reply is only
                            // preliminary and the final reply for the command is still owed.
                            SendCommandReply(FLastCommand, "", 125);
                            FReplySent = false;
                        }

                        // Records which command this data connection serves. TransferCompleted
                        // picks its final reply from this value, so it must be set before any
                        // transfer can complete.
                        FLastTransferCommand = FLastCommand;
                        if (FEncryptDataChannel)
                        {
                            // A fresh SSL server is built for each data connection from the
                            // FTplServer template. It shares the receive, send, data and
                            // connection handlers with the command channel's server, and
                            // HandleSSLServerData tells the two apart by Sender. Only certificate
                            // validation uses a handler specific to the data channel.
                            FDataSSLServer = new TElSSLServer(null);
                            FDataSSLServer.AssignFromTemplate(FTplServer);
                            FDataSSLServer.OnReceive += HandleSSLServerReceive;
                            FDataSSLServer.OnSend += HandleSSLServerSend;
                            FDataSSLServer.OnData += HandleSSLServerData;
                            FDataSSLServer.OnOpenConnection += HandleSSLServerOpenConnection;
                            FDataSSLServer.OnCloseConnection += HandleSSLServerCloseConnection;
                            FDataSSLServer.OnCertificateValidate += HandleDataSSLServerCertificateValidate;
                            // Remote signing hooks are wired only when a certificate index of 0 or
                            // more is set and a FOnRemoteSign handler exists.
                            if ((RemoteSigningParams.CertificateIndex >= 0) && (FOnRemoteSign != null))
                            {
                                FDataSSLServer.OnRemoteSign += HandleSSLServerRemoteSign;
                                FDataSSLServer.OnRemoteDecrypt += HandleSSLServerRemoteDecrypt;
                            }

                            // Called before Open, so the application can adjust the new SSL server
                            // before its handshake begins.
                            if (FOnEstablishSecureConnection != null)
                            {
                                FOnEstablishSecureConnection(this, FDataSSLServer);
                            }

                            FDataSSLServer.Open();
                            // Both encrypted spools start empty for the new session. The status
                            // becomes fcisEstablishingSSL rather than connected, so
                            // PerformTransfer keeps routing through CheckDataConnection, which
                            // pumps the handshake, until the status moves on to fcisConnected.
                            FDataInSSLSpoolLen = 0;
                            FDataOutSSLSpoolLen = 0;
                            FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisEstablishingSSL;
                            FDataChannelEncrypted = true;
                        }
                    }
                    else
                    {
                        if (PrevDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisNotConnected)
                        {
                            // 150 means the data connection is about to be opened; it is sent
                            // once, on the first step into pending.
                            SendCommandReply(FLastCommand, "", 150);
                            FReplySent = false;
                        }
                    }
                }
                else
                {
                    // The handler reported disconnected. If the channel had been connected, the
                    // reply is 226 (closing data connection). Otherwise it is 425 (cannot open
                    // data connection), which also covers a pending channel that never came up.
                    if (PrevDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisConnected)
                    {
                        SendCommandReply(FLastCommand, "", 226);
                    }
                    else
                    {
                        SendCommandReply(FLastCommand, "", 425);
                    }
                }
            }
            else
            {
                // 451 is sent when no handler is set, because then the server has no way to obtain
                // a data connection.
                SendCommandReply(FLastCommand, "", 451);
            }
        }

        /// <summary>
        /// Advances data-channel setup: a pending channel asks the handler again, and a channel in
        /// TLS setup gets one round of handshake traffic. The two checks are separate ifs, so a
        /// channel that DoDataConnectionNeeded has just moved to fcisEstablishingSSL starts its
        /// handshake in the same call.
        /// </summary>
        protected internal void CheckDataConnection()
        {
            bool DataConnectionNotAcknowledged = false;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "CheckDataConnection", "DataChannelStatus: " + SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
            }

            if (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisPending)
            {
                DoDataConnectionNeeded(ref DataConnectionNotAcknowledged);
            }

            if (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisEstablishingSSL)
            {
                // Reads from the network, then feeds the SSL engine until FDataInSSLSpoolLen
                // reaches zero; each DataAvailable call must consume from that spool for the loop
                // to end. SendData then flushes FDataOutSSLSpool so the handshake traffic goes
                // out.
                ReceiveData();
                while (FDataInSSLSpoolLen > 0)
                {
                    FDataSSLServer.DataAvailable();
                }

                SendData();
            }
        }

        /// <summary>
        /// Moves bytes between FTransferSpool and the network-side spools. On download it converts
        /// FTransferSpool into FDataBlock and appends that block to FDataOutSpool. On upload it
        /// appends FDataInSpool to FTransferSpool unchanged. FTransferProgress counts the bytes
        /// taken from the source spool, so in ASCII mode it counts input bytes, including dropped
        /// CRs, not output bytes.
        /// </summary>
        protected internal void ProcessTransferData(bool Last)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "Last: " + SBUtils.__Global.SBBoolToStr(Last));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "DownloadInProgress: " + SBUtils.__Global.SBBoolToStr(FDownloadInProgress));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "UploadInProgress: " + SBUtils.__Global.SBBoolToStr(FUploadInProgress));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "TransferSpool:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", FTransferSpool, 0, FTransferSpoolLen);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "FDataInSpool:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", FDataInSpool, 0, FDataInSpoolLen);
            }

            // OldDataLength is the number of bytes built in FDataBlock during this call; it starts
            // at 0 and ends as the count appended to FDataOutSpool.
            int i = 0, start = 0, j = 0, k = 0, l = 0;
            int OldDataLength = 0;
            if ((FDownloadInProgress) && (FTransferSpoolLen > 0))
            {
                // ASCII mode converts only complete lines: each LF ends a line, any CRs just
                // before it are dropped, and CRLF is written instead. Example: the 8-byte spool
                // 'ab' LF 'cd' CR LF 'x' yields 'ab' CR LF 'cd' CR LF in FDataBlock (8 bytes),
                // leaves 'x' in the spool and adds 7 to FTransferProgress.
                if (FCurrentASCIIMode)
                {
                    start = 0;
                    for (i = 0; i < FTransferSpoolLen - 1 + 1; i++)
                    {
                        if (FTransferSpool[i] == (byte)10)
                        {
                            // got a complete line
                            j = i - 1;
                            // j walks back from the byte before the LF over any run of CRs,
                            // stopping at start; for an empty or all-CR line it ends at start - 1.
                            while ((j >= start) && (FTransferSpool[j] == (byte)13))
                            {
                                j--;
                            }

                            k = OldDataLength;
                            // l is the new block length: the previous length k, plus the line's j
                            // - start + 1 kept bytes, plus 2 for CRLF. For 'cd' CR LF with start
                            // 3, j 4 and k 4, l = 4 + 4 + 3 - 3 = 8. An empty line, where j =
                            // start - 1, adds just the 2 bytes.
                            l = k + j + 3 - start;
                            if ((FDataBlock != null ? FDataBlock.Length : 0) < l)
                            {
                                // Grows by at least 16384 bytes at a time, so a run of short lines
                                // does not reallocate on every line.
                                SBUtils.__Global.SetLength(ref FDataBlock, (int)(SBUtils.__Global.Max(l, (FDataBlock != null ? FDataBlock.Length : 0) + 16384)));
                            }

                            OldDataLength = l;
                            // An empty or CR-only line copies nothing, and only the CRLF is
                            // written.
                            if (j >= start)
                            {
                                SBUtils.__Global.SBMove(FTransferSpool, start, FDataBlock, k, j - start + 1);
                            }

                            FDataBlock[l - 2] = (byte)13;
                            FDataBlock[l - 1] = (byte)10;
                            start = i + 1;
                        }
                    }

                    // start is the index just past the last LF. The unconverted tail is shifted to
                    // the front of the spool and waits for more data. If no LF was found, nothing
                    // moves and nothing is counted.
                    if (start > 0)
                    {
                        k = FTransferSpoolLen - start;
                        if (k > 0)
                        {
                            SBUtils.__Global.SBMove(FTransferSpool, start, FTransferSpool, 0, k);
                        }

                        FTransferSpoolLen = k;
                        FTransferProgress += start;
                    }

                    // On the last chunk, or once the data source is finished, the tail that has no
                    // final LF is sent as is, with no CRLF added.
                    if (Last || FTransferDataFinished)
                    {
                        k = OldDataLength;
                        if ((FDataBlock != null ? FDataBlock.Length : 0) < k + FTransferSpoolLen)
                        {
                            SBUtils.__Global.SetLength(ref FDataBlock, (int)(SBUtils.__Global.Max(k + FTransferSpoolLen, (FDataBlock != null ? FDataBlock.Length : 0) + 16384)));
                        }

                        OldDataLength = k + FTransferSpoolLen;
                        SBUtils.__Global.SBMove(FTransferSpool, 0, FDataBlock, k, FTransferSpoolLen);
                        FTransferProgress += FTransferSpoolLen;
                        FTransferSpoolLen = 0;
                    }
                }
                else
                {
                    // Binary mode copies the whole spool unchanged. Here FDataBlock grows to
                    // exactly the needed size, without the 16384-byte slack.
                    if ((FDataBlock != null ? FDataBlock.Length : 0) < FTransferSpoolLen)
                    {
                        SBUtils.__Global.SetLength(ref FDataBlock, FTransferSpoolLen);
                    }

                    OldDataLength = FTransferSpoolLen;
                    SBUtils.__Global.SBMove(FTransferSpool, 0, FDataBlock, 0, FTransferSpoolLen);
                    FTransferProgress += FTransferSpoolLen;
                    FTransferSpoolLen = 0;
                }

                // Appends this call's output after whatever SendData has not yet flushed from
                // FDataOutSpool.
                if (OldDataLength > 0)
                {
                    k = FDataOutSpoolLen;
                    if ((FDataOutSpool != null ? FDataOutSpool.Length : 0) < k + OldDataLength)
                    {
                        SBUtils.__Global.SetLength(ref FDataOutSpool, (int)(SBUtils.__Global.Max(k + OldDataLength, (FDataOutSpool != null ? FDataOutSpool.Length : 0) + 16384)));
                    }

                    FDataOutSpoolLen = k + OldDataLength;
                    SBUtils.__Global.SBMove(FDataBlock, 0, FDataOutSpool, k, OldDataLength);
                }
            }
            else
            {
                // This branch is reached when no download is in progress or FTransferSpoolLen is
                // 0. Received bytes are appended to FTransferSpool, which grows to exact size, and
                // FDataInSpool is emptied.
                if ((FUploadInProgress) && (FDataInSpoolLen > 0))
                {
                    k = FTransferSpoolLen;
                    if ((FTransferSpool != null ? FTransferSpool.Length : 0) < k + FDataInSpoolLen)
                    {
                        SBUtils.__Global.SetLength(ref FTransferSpool, k + FDataInSpoolLen);
                    }

                    FTransferSpoolLen = k + FDataInSpoolLen;
                    SBUtils.__Global.SBMove(FDataInSpool, 0, FTransferSpool, k, FDataInSpoolLen);
                    FTransferProgress += FDataInSpoolLen;
                    FDataInSpoolLen = 0;
                }
            }
        }

        /// <summary>
        /// Runs the upload step. It pulls received bytes into FTransferSpool, hands them to
        /// FOnTransferDataAvailable and empties the spool. Once the data channel is disconnected or
        /// its SSL session is shutting down, the data is final: FTransferSize is fixed to the
        /// counted bytes and FTransferDataFinished is set, which lets PerformTransfer mark the
        /// upload finished.
        /// </summary>
        protected internal void TransferDataAvailable()
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", "DataChannelStatus: " + SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
            }

            bool Last = FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisDisconnected;
            Last = Last || (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL);
            ProcessTransferData(Last);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", "TransferSpool: ");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", FTransferSpool, 0, FTransferSpoolLen);
            }

            if (FTransferSpoolLen > 0)
            {
                // FOnTransferDataAvailable is invoked directly, so it must be assigned whenever
                // upload data arrives. Afterwards the spool length is zeroed and the buffer is
                // reused.
                FOnTransferDataAvailable(this, SBUtils.__Global.CloneArray(FTransferSpool, 0, FTransferSpoolLen));
                FTransferSpoolLen = 0;
            }

            if (Last)
            {
                FTransferSize = FTransferProgress;
                FTransferSizeKnown = true;
                if (FTransferSpoolLen == 0)
                {
                    FTransferDataFinished = true;
                }
            }

            {
                if (FOnTransferProgress != null)
                {
                    // Last is reused as the handler's cancel flag. It is reset to false, and a
                    // handler that sets it to true marks the transfer aborted, which
                    // PerformTransfer answers with AbortTransfer and a 426 reply. FTransferSize is
                    // filled from FTransferProgress above only on the last step.
                    Last = false;
                    FOnTransferProgress(this, FTransferProgress, FTransferSize, ref Last);
                    if (Last)
                    {
                        FTransferAborted = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Flushes outbound data-channel bytes to the FOnDataSend handler. A plain channel sends
        /// FDataOutSpool directly. An encrypted channel first passes FDataOutSpool to
        /// FDataSSLServer as plaintext and then sends FDataOutSSLSpool, so the engine receives the
        /// plaintext before that spool is flushed in the same call.
        /// </summary>
        protected internal void SendData()
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendData", "DataOutSpool:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendData", FDataOutSpool, 0, FDataOutSpoolLen);
            }

            if (!FDataChannelEncrypted)
            {
                if (FDataOutSpoolLen > 0)
                {
                    FOnDataSend(this, SBUtils.__Global.CloneArray(FDataOutSpool, 0, FDataOutSpoolLen));
                    FDataOutSpoolLen = 0;
                }
            }
            else
            {
                if (FDataOutSpoolLen > 0)
                {
                    FDataSSLServer.SendData(FDataOutSpool, 0, FDataOutSpoolLen);
                    FDataOutSpoolLen = 0;
                }

                if (FDataOutSSLSpoolLen > 0)
                {
                    FOnDataSend(this, SBUtils.__Global.CloneArray(FDataOutSSLSpool, 0, FDataOutSSLSpoolLen));
                    FDataOutSSLSpoolLen = 0;
                }
            }
        }

        /// <summary>
        /// Zeroes every spool length, flag and counter before a new transfer; the buffers keep
        /// their capacity. FCurrentASCIIMode takes a snapshot of FASCIIMode, so ProcessTransferData
        /// keeps one line mode for the whole transfer even if FASCIIMode changes midway.
        /// </summary>
        protected internal virtual void PrepareTransfer()
        {
            FTransferSpoolLen = 0;
            FDataInSpoolLen = 0;
            FDataInSSLSpoolLen = 0;
            FDataOutSpoolLen = 0;
            FDataOutSSLSpoolLen = 0;
            FDownloadInProgress = false;
            FUploadInProgress = false;
            FListInProgress = false;
            FListCompleted = false;
            FTransferAborted = false;
            FTransferFinished = false;
            FTransferDataFinished = false;
            FTransferSizeKnown = false;
            FTransferSize = 0;
            FTransferProgress = 0;
            FCurrentASCIIMode = FASCIIMode;
        }

        /// <summary>
        /// Runs one step of the current transfer. It first brings the data channel to
        /// fcisConnected, then moves a round of data, then checks for the end. A download is
        /// finished when its source is finished and FDataOutSpool is empty. An upload is finished
        /// when TransferDataAvailable has set FTransferDataFinished. Completion then waits for
        /// fcisDisconnected, or for the SSL shutdown to drain. An abort, or a handled exception,
        /// ends with AbortTransfer, DataConnectionClosed and a 426 reply.
        /// </summary>
        protected internal void PerformTransfer()
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DataChannelStatus: " + SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
            }

            try
            {
                // While the channel is not yet up, a call only advances setup, and data moves on a
                // later call. States such as fcisDisconnected or fcisShuttingDownSSL skip this and
                // go on to the end checks.
                if ((FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisNotConnected) || (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisPending) || (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisEstablishingSSL))
                {
                    CheckDataConnection();
                    if (FDataChannelStatus != TSBFTPSInternalConnectionStatus.fcisConnected)
                    {
                        return;
                    }
                }

                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferFinished: " + SBUtils.__Global.SBBoolToStr(FTransferFinished));
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DownloadInProgress: " + SBUtils.__Global.SBBoolToStr(FDownloadInProgress));
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferDataFinished: " + SBUtils.__Global.SBBoolToStr(FTransferDataFinished));
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "UploadInProgress: " + SBUtils.__Global.SBBoolToStr(FUploadInProgress));
                }

                if (!FTransferFinished)
                {
                    if (FDownloadInProgress)
                    {
                        if (!FTransferDataFinished)
                        {
                            // TransferDataNeeded is asked for more download data until the source
                            // is marked finished.
                            TransferDataNeeded();
                        }

                        if (FDataChannelEncrypted)
                        {
                            // For an encrypted download, pending inbound TLS bytes are fed to
                            // FDataSSLServer, queued data is sent, and then the network is read
                            // again for the next call.
                            while (FDataInSSLSpoolLen > 0)
                            {
                                FDataSSLServer.DataAvailable();
                            }

                            SendData();
                            ReceiveData();
                        }
                        else
                        {
                            SendData();
                        }

                        // The download is done only when the source is finished and the plaintext
                        // out spool is empty. An encrypted channel then starts an SSL close and
                        // moves to fcisShuttingDownSSL, which the block below drains; a plain
                        // channel goes straight to fcisDisconnected.
                        if (FTransferDataFinished && (FDataOutSpoolLen == 0))
                        {
                            FTransferFinished = true;
                            if (FDataChannelEncrypted)
                            {
                                FDataSSLServer.Close(false);
                                FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL;
                            }
                            else
                            {
                                FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisDisconnected;
                            }
                        }
                    }
                    else
                    {
                        if (FUploadInProgress)
                        {
                            // For an upload, data is read from the network, through the SSL engine
                            // when the channel is encrypted. SendData then flushes whatever the
                            // SSL path queued, and the plaintext goes on to TransferDataAvailable.
                            if (FDataChannelEncrypted)
                            {
                                ReceiveData();
                                while (FDataInSSLSpoolLen > 0)
                                {
                                    FDataSSLServer.DataAvailable();
                                }

                                SendData();
                            }
                            else
                            {
                                ReceiveData();
                            }

                            if (!FTransferDataFinished)
                            {
                                TransferDataAvailable();
                            }

                            // TransferDataAvailable sets FTransferDataFinished only once the
                            // channel is fcisDisconnected or fcisShuttingDownSSL. An upload
                            // therefore finishes only after the data connection has been marked
                            // closed.
                            if (FTransferDataFinished)
                            {
                                FTransferFinished = true;
                            }
                        }
                    }
                }

                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DataChannelStatus: " + SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferAborted: " + SBUtils.__Global.SBBoolToStr(FTransferAborted));
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferFinished: " + SBUtils.__Global.SBBoolToStr(FTransferFinished));
                }

                // During SSL shutdown, each call reads, lets a still-active engine process the
                // input, and sends. Completion waits until the engine is inactive and
                // FDataOutSSLSpool is empty, so the final TLS bytes go out before the 226 reply
                // and the teardown.
                if (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL)
                {
                    ReceiveData();
                    if (FDataSSLServer.Active)
                    {
                        FDataSSLServer.DataAvailable();
                    }

                    SendData();
                    if ((!FDataSSLServer.Active) && (FDataOutSSLSpoolLen == 0))
                    {
                        TransferCompleted();
                        DataConnectionClosed(true);
                    }
                }
                else
                {
                    // An abort set by the progress handler: AbortTransfer clears the spools,
                    // DataConnectionClosed frees the channel, and 426 reports the aborted transfer
                    // for FLastCommand.
                    if (FTransferAborted)
                    {
                        AbortTransfer();
                        DataConnectionClosed(true);
                        SendCommandReply(FLastCommand, "", 426);
                    }
                    else
                    {
                        // Completion here needs both FTransferFinished and fcisDisconnected. A
                        // channel in fcisShuttingDownSSL completes through the branch above
                        // instead.
                        if (FTransferFinished && (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisDisconnected))
                        {
                            TransferCompleted();
                            DataConnectionClosed(true);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides whether the exception propagates. If it returns
                // false, the transfer is torn down and the client gets 426, the same as an abort.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }

                AbortTransfer();
                DataConnectionClosed(true);
                SendCommandReply(FLastCommand, "", 426);
            }
        }

        /// <summary>
        /// Fires FOnTransferCompleted, then sends the final reply for the command recorded in
        /// FLastTransferCommand and clears the matching in-progress flags. LIST, NLST and MLSD get
        /// 226 and also fire FOnFileListCompleted; RETR and STOR get 226. Any other command clears
        /// all three flags and gets 250. FAllocateSize is reset in every case.
        /// </summary>
        protected internal void TransferCompleted()
        {
            if (FOnTransferCompleted != null)
            {
                FOnTransferCompleted(this);
            }

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferCompleted", "LastTransferCommand: " + FLastTransferCommand);
            }

            // Each branch requires CompareStr to return 0 against the exact command string. The
            // listing reply goes out before FOnFileListCompleted runs.
            if (SBUtils.__Global.CompareStr(FLastTransferCommand, "LIST") == 0)
            {
                FDownloadInProgress = false;
                FListInProgress = false;
                SendCommandReply("LIST", "", 226);
                if (FOnFileListCompleted != null)
                {
                    FOnFileListCompleted(this);
                }
            }
            else
            {
                if (SBUtils.__Global.CompareStr(FLastTransferCommand, "NLST") == 0)
                {
                    FDownloadInProgress = false;
                    FListInProgress = false;
                    SendCommandReply("NLST", "", 226);
                    if (FOnFileListCompleted != null)
                    {
                        FOnFileListCompleted(this);
                    }
                }
                else
                {
                    if (SBUtils.__Global.CompareStr(FLastTransferCommand, "MLSD") == 0)
                    {
                        FDownloadInProgress = false;
                        FListInProgress = false;
                        SendCommandReply("MLSD", "", 226);
                        if (FOnFileListCompleted != null)
                        {
                            FOnFileListCompleted(this);
                        }
                    }
                    else
                    {
                        if (SBUtils.__Global.CompareStr(FLastTransferCommand, "RETR") == 0)
                        {
                            FDownloadInProgress = false;
                            SendCommandReply("RETR", "", 226);
                        }
                        else
                        {
                            if (SBUtils.__Global.CompareStr(FLastTransferCommand, "STOR") == 0)
                            {
                                FUploadInProgress = false;
                                SendCommandReply("STOR", "", 226);
                            }
                            else
                            {
                                // Fallback for any other command; the 250 reply is addressed to
                                // FLastCommand, not to FLastTransferCommand.
                                FUploadInProgress = false;
                                FDownloadInProgress = false;
                                FListInProgress = false;
                                SendCommandReply(FLastCommand, "", 250);
                            }
                        }
                    }
                }
            }

            FAllocateSize = 0;
        }

        /// <summary>
        /// Calls FOnAbortTransfer first, while the spools and FTransferProgress still hold the
        /// aborted transfer's state. It then empties every spool and clears the in-progress flags
        /// and size counters. FTransferAborted, FTransferFinished and FTransferDataFinished are
        /// left as they are until PrepareTransfer clears them. The caller sends the 426 reply and
        /// closes the data connection.
        /// </summary>
        protected internal void AbortTransfer()
        {
            if (FOnAbortTransfer != null)
            {
                FOnAbortTransfer(this);
            }

            FTransferSpoolLen = 0;
            FDataInSpoolLen = 0;
            FDataInSSLSpoolLen = 0;
            FDataOutSpoolLen = 0;
            FDataOutSSLSpoolLen = 0;
            FDownloadInProgress = false;
            FUploadInProgress = false;
            FListInProgress = false;
            FTransferSizeKnown = false;
            FTransferSize = 0;
            FAllocateSize = 0;
            FTransferProgress = 0;
        }

        /// <summary>
        /// Tears down the data channel and, in both branches, ends in fcisNotConnected and calls
        /// FOnDataConnectionClose. An encrypted channel also has FDataSSLServer closed and freed
        /// and FDataChannelEncrypted cleared. Close receives the inverse of Forced; every call in
        /// this document passes true.
        /// </summary>
        protected internal void DataConnectionClosed(bool Forced)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "DataConnectionClosed", "encrypted = " + SBStrUtils.__Global.IntToStr(FDataChannelEncrypted ? 1 : 0));
            }

            if (FDataChannelEncrypted)
            {
                FDataSSLServer.Close(!Forced);
                FDataChannelEncrypted = false;
                FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
                // FreeAndNil takes its argument by ref as object, so the field goes through an
                // object local and is assigned back from it.
                object DataSSLServerObj = FDataSSLServer;
                SBUtils.__Global.FreeAndNil(ref DataSSLServerObj);
                FDataSSLServer = (TElSSLServer)DataSSLServerObj;
                if (FOnDataConnectionClose != null)
                {
                    FOnDataConnectionClose(this);
                }
            }
            else
            {
                FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
                if (FOnDataConnectionClose != null)
                {
                    FOnDataConnectionClose(this);
                }
            }
        }

        /// <summary>
        /// Builds the control channel's SSL server from the same FTplServer template and shared
        /// handlers as the data channel, except that certificates are checked by
        /// HandleSSLServerCertificateValidate. FOnEstablishSecureConnection runs before Open, so
        /// its changes apply to the handshake. FControlChannelEncrypted is set only after Open
        /// returns.
        /// </summary>
        protected internal void EstablishCommandSSLSession()
        {
            FCmdSSLServer = new TElSSLServer(null);
            FCmdSSLServer.AssignFromTemplate(FTplServer);
            FCmdSSLServer.OnReceive += HandleSSLServerReceive;
            FCmdSSLServer.OnSend += HandleSSLServerSend;
            FCmdSSLServer.OnData += HandleSSLServerData;
            FCmdSSLServer.OnOpenConnection += HandleSSLServerOpenConnection;
            FCmdSSLServer.OnCloseConnection += HandleSSLServerCloseConnection;
            FCmdSSLServer.OnCertificateValidate += HandleSSLServerCertificateValidate;
            if ((RemoteSigningParams.CertificateIndex >= 0) && (FOnRemoteSign != null))
            {
                FCmdSSLServer.OnRemoteSign += HandleSSLServerRemoteSign;
                FCmdSSLServer.OnRemoteDecrypt += HandleSSLServerRemoteDecrypt;
            }

            if (FOnEstablishSecureConnection != null)
            {
                FOnEstablishSecureConnection(this, FCmdSSLServer);
            }

            FCmdSSLServer.Open();
            FControlChannelEncrypted = true;
        }

        /// <summary>
        /// Sets FClearingControlChannel before Close, so the flag is already true if Close raises
        /// any handler wired to FCmdSSLServer. FCmdSSLServer must exist; neither it nor
        /// FControlChannelEncrypted is reset here.
        /// </summary>
        protected internal void ClearCommandSSLSession()
        {
            FClearingControlChannel = true;
            FCmdSSLServer.Close(false);
        }

        /// <summary>
        /// Receives data from either SSL server and appends it to that channel's inbound spool.
        /// Senders other than the two known servers are ignored, and a null Buffer appends nothing.
        /// </summary>
        protected internal void HandleSSLServerData(object Sender, byte[] Buffer)
        {
            int Len = (Buffer != null) ? Buffer.Length : 0;
            if (Sender == FCmdSSLServer)
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", "Buffer:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
                }

                // The command spool has no separate length: its array length is the byte count, so
                // it is resized to exactly the old length plus Len on every call.
                int newLen = ((FCommandSpool != null) ? FCommandSpool.Length : 0) + Len;
                SBUtils.__Global.SetLength(ref FCommandSpool, newLen);
                SBUtils.__Global.SBMove(Buffer, 0, FCommandSpool, newLen - Len, Len);
            }
            else
            {
                if (Sender == FDataSSLServer)
                {
                    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", "Buffer:");
                        SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
                    }

                    // The data spool keeps its fill count in FDataInSpoolLen and grows with at
                    // least 16384 bytes of slack. Example: 1000 bytes into an empty spool grow it
                    // to Max(1000, 16384) = 16384, with FDataInSpoolLen 1000. A later 20000 bytes
                    // need 21000, so it grows to Max(21000, 32768) = 32768.
                    int newLen = FDataInSpoolLen + Len;
                    if (((FDataInSpool != null) ? FDataInSpool.Length : 0) < newLen)
                    {
                        SBUtils.__Global.SetLength(ref FDataInSpool, (int)(SBUtils.__Global.Max(newLen, ((FDataInSpool != null) ? FDataInSpool.Length : 0) + 16384)));
                    }

                    FDataInSpoolLen = newLen;
                    SBUtils.__Global.SBMove(Buffer, 0, FDataInSpool, newLen - Len, Len);
                }
            }
        }
    }
}
