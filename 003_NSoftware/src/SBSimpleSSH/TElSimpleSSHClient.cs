/*
 * Runs a blocking SSH session over a single channel, which can be an interactive shell, a list of
 * commands or a named subsystem. Open picks the channel type from the settings, starts FClient and
 * pumps DoMessageLoop until the session is active and OnTunnelOpen has stored the channel
 * connection. Incoming channel bytes go through OnTunnelData and OnTunnelExtData into separate
 * stdout and stderr buffers. ReceiveData and the text helpers drain those buffers. ExecuteCommand
 * either opens a new session for one command or adds a command channel to an active one, then
 * collects output until the channel ends or the command timeout passes. Exit status, signal and
 * message are copied from the connection when it closes, and the command events fire around each
 * command.
 */
using System;
using SBSSHBaseClient;
using SBUtils;
using SBSSHCommon;
using SBSSHClient;
using SBStringList;
using SBSSHTerm;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBSSHCommon.__Global;

namespace SBSimpleSSH
{
    /// <summary>
    /// Holds at most one open channel connection in FConnection and buffers its output. Most public
    /// methods work only on that channel, and send calls do nothing while it is null.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElSimpleSSHClient : TElSSHBaseClient
    {
        /// <summary>
        /// Set by OnTunnelOpen and cleared by OnTunnelClose; null means no channel is open yet or
        /// the last one has closed. GetActive, the wait loops in Open and PrepareTunnel, and the
        /// exit test in InternalExecuteCommand all read it.
        /// </summary>
        protected internal TElSSHTunnelConnection FConnection;
        /// <summary>
        /// Zero means no tunnel error. Open and PrepareTunnel reset it to zero and
        /// HandleTunnelError sets it. The wait loops stop early on it only when
        /// RaiseExceptionOnTunnelFailure is set.
        /// </summary>
        protected internal int FTunnelErrorCode;
        protected internal TElTerminalInfo FTerminalInfo;
        /// <summary>
        /// Assigned into the Environment of every tunnel that Open or PrepareTunnel builds, so
        /// later edits affect only tunnels built afterwards.
        /// </summary>
        protected internal TElStringList FEnvironment;
        /// <summary>
        /// Stderr (extended data) buffer. Only the first FExtDataLen bytes are pending, and the
        /// array may be longer than that.
        /// </summary>
        protected internal byte[] FExtDataBuf;
        protected internal int FExtDataLen;
        /// <summary>
        /// Type reported by the sender of the most recent extended-data packet, overwritten on each
        /// packet. It starts at 1.
        /// </summary>
        protected internal int FExtDataType;
        /// <summary>
        /// ReceiveData sets this to true just before its wait loop, and the loop continues only
        /// while it stays true.
        /// </summary>
        protected internal bool FDataReceived;
        /// <summary>
        /// The Command property reads and writes the first entry. Open puts every entry into a
        /// command tunnel when the list is non-empty and no subsystem is set.
        /// </summary>
        protected internal TElStringList FCommands;
        /// <summary>
        /// When non-empty, Open uses subsystem mode ahead of any commands.
        /// </summary>
        protected internal string FSubsystem;

        protected internal TSSHErrorEvent FOnTunnelError;
        protected internal TSSHCommandExecutionEvent FOnSendCommandRequest;
        protected internal TSSHCommandCompletedEvent FOnCommandCompleted;

        /// <summary>
        /// Passed to shell and command tunnels to decide whether they ask for a terminal. The
        /// constructor sets it to true.
        /// </summary>
        protected internal bool FRequestTerminal;
        /// <summary>
        /// FExitStatus, FExitSignal and FExitMessage are cleared by Open and before each command
        /// request, then refilled from the connection when it closes.
        /// </summary>
        protected internal int FExitStatus;
        protected internal string FExitSignal;
        protected internal string FExitMessage;
        /// <summary>
        /// When true, OnTunnelOpen closes the local side of a command or subsystem channel as soon
        /// as it opens.
        /// </summary>
        protected internal bool FSendCommandEOF;
        /// <summary>
        /// Enables the idle back-off sleeps in InternalExecuteCommand.
        /// </summary>
        protected internal bool FThrottleControl;

        /// <summary>
        /// When true, InternalExecuteCommand throws after a timeout instead of returning the
        /// partial output.
        /// </summary>
        protected internal bool FRaiseExceptionOnCommandTimeout;
        /// <summary>
        /// Makes Open and PrepareTunnel stop waiting and throw once a tunnel error is recorded.
        /// </summary>
        protected internal bool FRaiseExceptionOnTunnelFailure;
        /// <summary>
        /// Makes the send methods process any incoming socket data that is immediately available
        /// after each send.
        /// </summary>
        protected internal bool FCheckForIncomingDataOnSend;

        /// <summary>
        /// True while either the stdout or the stderr buffer still holds unread bytes.
        /// </summary>
        protected internal override bool DataAreInBuffers()
        {
            bool result;
            result = FDataLen > 0 || FExtDataLen > 0;
            return result;
        }

        /// <summary>
        /// Uses a fixed wait of 1 for receive checks, while send checks use the full SocketTimeout
        /// below.
        /// </summary>
        protected internal override int GetCheckWaitTimeForReceive()
        {
            int result;
            result = 1;
            return result;
        }

        protected internal override int GetCheckWaitTimeForSend()
        {
            int result;
            TElSimpleSSHClient self = this;
            result = self.SocketTimeout;
            return result;
        }

        /// <summary>
        /// Called when the channel closes. It copies the exit info first. For command tunnels it
        /// then names the finished command: the entry at ActiveCommand if that index is inside
        /// Commands, otherwise the tunnel's Command. For example, with Commands ["ls","pwd"],
        /// ActiveCommand 1 gives "pwd" and ActiveCommand 2 falls back to Command. Other tunnel
        /// types get exit info only and no OnCommandCompleted.
        /// </summary>
        protected internal void DoConnClosed(object Sender, TSSHCloseType CloseType)
        {
            TElSimpleSSHClient self = this;

            if (Sender is TElSSHTunnelConnection)
            {
                TElSSHTunnelConnection tmpConn = Sender as TElSSHTunnelConnection;
                self.CopyExitInfo(tmpConn);
                if (tmpConn.Tunnel is TElCommandSSHTunnel)
                {
                    string cmd;
                    if ((tmpConn.Tunnel as TElCommandSSHTunnel).ActiveCommand >= 0 && (tmpConn.Tunnel as TElCommandSSHTunnel).ActiveCommand < (tmpConn.Tunnel as TElCommandSSHTunnel).Commands.Count)
                    {
                        cmd = (tmpConn.Tunnel as TElCommandSSHTunnel).Commands[(tmpConn.Tunnel as TElCommandSSHTunnel).ActiveCommand];
                    }
                    else
                    {
                        cmd = (tmpConn.Tunnel as TElCommandSSHTunnel).Command;
                    }
                    self.DoCommandCompleted(cmd, tmpConn.ExitStatus, tmpConn.ExitMessage, tmpConn.ExitSignal);
                }
            }
        }

        /// <summary>
        /// Forwards the code to OnTunnelError with this client as sender. Unlike HandleTunnelError,
        /// it does not record the code in FTunnelErrorCode.
        /// </summary>
        protected internal void DoTunnelError(object Sender, int ErrorCode)
        {
            if (FOnTunnelError != null)
                FOnTunnelError(this, ErrorCode);
        }

        /// <summary>
        /// Runs the user handler before clearing the exit info. The handler therefore still sees
        /// the previous command's result, while the next command starts from zero and empty
        /// strings.
        /// </summary>
        protected internal void DoSendCommandRequest(object Sender, string Command, int CommandIdx)
        {
            if (FOnSendCommandRequest != null)
                FOnSendCommandRequest(this, Command, CommandIdx);
            FExitStatus = 0;
            FExitSignal = "";
            FExitMessage = "";
        }

        protected internal void DoCommandCompleted(string Command, int ExitStatus, string ExitMessage, string ExitSignal)
        {
            if (FOnCommandCompleted != null)
                FOnCommandCompleted(this, Command, ExitStatus, ExitMessage, ExitSignal);
        }

        /// <summary>
        /// Stores the new channel and subscribes the data, extended-data and close handlers to it.
        /// With SendCommandEOF set, the local side of a command or subsystem channel is closed
        /// right away, so the remote command gets no input.
        /// </summary>
        protected internal void OnTunnelOpen(object Sender, TElSSHTunnelConnection Conn)
        {
            FConnection = Conn as TElSSHClientTunnelConnection;
            FConnection.OnData += OnTunnelData;
            FConnection.OnExtendedData += OnTunnelExtData;
            FConnection.OnClose += DoConnClosed;
            if ((FConnection.Tunnel is TElCommandSSHTunnel || FConnection.Tunnel is TElSubsystemSSHTunnel) && FSendCommandEOF)
            {
                FConnection.CloseLocal(false);
            }
        }

        /// <summary>
        /// Copies exit info when a connection is given, then unsubscribes from the stored channel
        /// before clearing it. Without the unsubscribe, a freed channel could still call into this
        /// client.
        /// </summary>
        protected internal void OnTunnelClose(object Sender, TElSSHTunnelConnection Conn)
        {
            TElSimpleSSHClient self = this;
            if (Conn != null)
                self.CopyExitInfo(Conn);
            if (FConnection != null)
            {
                FConnection.OnData -= OnTunnelData;
                FConnection.OnExtendedData -= OnTunnelExtData;
                FConnection.OnClose -= DoConnClosed;
            }
            FConnection = null;
        }

        /// <summary>
        /// A zero code is stored as 705 so that FTunnelErrorCode stays nonzero and the loops that
        /// test it still see a failure. The event receives the raw Code.
        /// </summary>
        protected internal void HandleTunnelError(object Sender, int Code, object Data)
        {
            if (Code != 0)
                FTunnelErrorCode = Code;
            else
                FTunnelErrorCode = 705;
            if (FOnTunnelError != null)
                FOnTunnelError(this, Code);
        }

        /// <summary>
        /// Appends the packet to FDataBuf after the FDataLen pending bytes, growing the array to
        /// exactly the needed size when it is too short. For example, with FDataLen 10, array
        /// length 10 and a 4-byte packet, the array becomes 14 long, the packet lands at indexes
        /// 10..13 and FDataLen becomes 14. Null or empty packets return before any change.
        /// </summary>
        protected internal void OnTunnelData(object Sender, byte[] Buffer)
        {
            TElSimpleSSHClient self = this;
            int l;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                l = (Buffer != null) ? Buffer.Length : 0;
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "OnTunnelData", "Tunnel data received (" + SBStrUtils.__Global.IntToStr(l) + " bytes)");

            }
            if (Buffer == null)
                return;
            l = (Buffer != null) ? Buffer.Length : 0;
            if (l == 0)
                return;
            l = (Buffer != null) ? Buffer.Length : 0;
            if ((FDataBuf != null ? FDataBuf.Length : 0) < FDataLen + l)
            {
                SetLength(ref FDataBuf, FDataLen + l);
            }
            SBMove(Buffer, 0, FDataBuf, FDataLen, l);
            FDataLen += l;
        }

        /// <summary>
        /// Extended-data counterpart of OnTunnelData that appends to FExtDataBuf the same way. It
        /// also records the sender's ExtendedDataType, so only the type of the last packet is kept.
        /// </summary>
        protected internal void OnTunnelExtData(object Sender, byte[] Buffer)
        {
            TElSimpleSSHClient self = this;
            int l;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                l = (Buffer != null) ? Buffer.Length : 0;
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "OnTunnelExtData", "Tunnel extended data received (" + SBStrUtils.__Global.IntToStr(l) + " bytes)");
            }
            l = (Buffer != null) ? Buffer.Length : 0;
            if ((FExtDataBuf != null ? FExtDataBuf.Length : 0) < FExtDataLen + l)
            {
                SetLength(ref FExtDataBuf, FExtDataLen + l);
            }
            SBMove(Buffer, 0, FExtDataBuf, FExtDataLen, l);
            FExtDataLen += l;
            if (Sender is TElSSHClientTunnelConnection)
            {
                FExtDataType = (Sender as TElSSHClientTunnelConnection).ExtendedDataType;
            }
        }

        protected internal void CopyExitInfo(TElSSHTunnelConnection Conn)
        {
            FExitStatus = Conn.ExitStatus;
            FExitSignal = Conn.ExitSignal;
            FExitMessage = Conn.ExitMessage;
        }

        /// <summary>
        /// Detaches FTunnel from its tunnel list before freeing it, then stores back what
        /// FreeAndNil leaves in tmpObj. It does nothing when no tunnel is held.
        /// </summary>
        protected internal void ReleaseTunnel()
        {
            if (FTunnel != null)
            {
                FTunnel.TunnelList = null;
                object tmpObj = FTunnel;
                FreeAndNil(ref tmpObj);
                FTunnel = (TElCustomSSHTunnel)tmpObj;
            }
        }

        /// <summary>
        /// Same release steps for a tunnel the caller holds; InternalExecuteCommand uses it for the
        /// tunnel built by PrepareTunnel.
        /// </summary>
        protected internal void ReleaseTunnel(ref TElCustomSSHTunnel Tunnel)
        {
            if (Tunnel != null)
            {
                Tunnel.TunnelList = null;
                object tmpObj = Tunnel;
                FreeAndNil(ref tmpObj);
                Tunnel = (TElCustomSSHTunnel)tmpObj;
            }
        }

        /// <summary>
        /// Adds a command channel to a session that is already running. It builds a
        /// TElCommandSSHTunnel from the current terminal, environment and terminal-request
        /// settings, opens it explicitly, and pumps messages until a connection arrives or an error
        /// code is set. A tunnel error throws only when RaiseExceptionOnTunnelFailure is set;
        /// otherwise the tunnel is returned and the caller must release it.
        /// </summary>
        protected internal TElCustomSSHTunnel PrepareTunnel(string Cmd)
        {
            TElSimpleSSHClient self = this;
            FTunnelErrorCode = 0;
            TElCustomSSHTunnel result;
            result = new TElCommandSSHTunnel();
            (result as TElCommandSSHTunnel).RequestTerminal = FRequestTerminal;
            (result as TElCommandSSHTunnel).Environment.Assign(FEnvironment);
            (result as TElCommandSSHTunnel).TerminalInfo = FTerminalInfo;
            (result as TElCommandSSHTunnel).Command = Cmd;
            // AutoOpen is off because the tunnel is opened explicitly a few lines below, after its
            // handlers are attached.
            result.AutoOpen = false;
            result.TunnelList = FTunnelList;
            result.OnOpen += OnTunnelOpen;
            result.OnClose += OnTunnelClose;
            result.OnError += HandleTunnelError;
            result.Open(null);
            // A tunnel error alone ends this loop through its condition; the break inside only
            // leaves the current pass early.
            while (FConnection == null && FErrorCode == 0 && FTunnelErrorCode == 0)
            {
                // A failed message loop is recorded as 501 and reported through DoError. The
                // nonzero FErrorCode then ends the loop and leads to the throw below.
                if (!self.DoMessageLoop(false))
                {
                    FErrorCode = 501;
                    self.DoError(this, FErrorCode);
                }
                if (FTunnelErrorCode != 0 && (self.RaiseExceptionOnTunnelFailure))
                {
                    break;
                }
            }
            if (FErrorCode != 0)
            {
                throw new EElSimpleSSHClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
            }
            if (FTunnelErrorCode != 0 && (self.RaiseExceptionOnTunnelFailure))
            {
                throw new EElSimpleSSHClientError(FTunnelErrorCode, "Failed to open SSH tunnel due to error %d", FTunnelErrorCode);
            }
            return result;
        }

        /// <summary>
        /// For a command tunnel with no open channel, the session still counts as active while
        /// commands remain. For example, Commands.Count 3 and ActiveCommand 1 gives true between
        /// commands. Shell and subsystem sessions count as active only while a channel is open.
        /// </summary>
        protected internal override bool GetActive()
        {
            bool result;
            if (FTunnel is TElCommandSSHTunnel)
                result = FClient.Active && (FConnection == null ? (FTunnel as TElCommandSSHTunnel).Commands.Count > (FTunnel as TElCommandSSHTunnel).ActiveCommand : true);
            else
                result = FClient.Active && FConnection != null;
            return result;
        }

        /// <summary>
        /// Versions, Version, EarlyIdString, UseUTF8 and the byte totals pass straight through to
        /// FClient.
        /// </summary>
        protected internal short GetVersions()
        {
            short result;
            result = FClient.Versions;
            return result;
        }

        protected internal void SetVersions(short Value)
        {
            FClient.Versions = Value;
        }

        protected internal short GetVersion()
        {
            short result;
            result = FClient.Version;
            return result;
        }

        /// <summary>
        /// Returns the first command, or an empty string when the list is empty.
        /// </summary>
        protected internal string GetCommand()
        {
            string result;
            if (FCommands.Count > 0)
                result = FCommands[0];
            else
                result = "";
            return result;
        }

        /// <summary>
        /// A non-empty value replaces or adds only the first entry; a null or empty value clears
        /// the whole list. For example, ["a","b"] set to "c" becomes ["c","b"], and set to ""
        /// becomes [].
        /// </summary>
        protected internal void SetCommand(string Value)
        {
            if ((Value != null ? Value.Length : 0) > 0)
            {
                if (FCommands.Count > 0)
                    FCommands[0] = Value;
                else
                    FCommands.Add(Value);
            }
            else
                FCommands.Clear();
        }

        /// <summary>
        /// Also pushes the value to a live shell or command tunnel. A subsystem tunnel keeps what
        /// it had.
        /// </summary>
        protected internal void SetTerminalInfo(TElTerminalInfo Value)
        {
            FTerminalInfo = Value;
            if (FTunnel != null)
            {
                if (FTunnel is TElShellSSHTunnel)
                    (FTunnel as TElShellSSHTunnel).TerminalInfo = Value;
                else if (FTunnel is TElCommandSSHTunnel)
                    (FTunnel as TElCommandSSHTunnel).TerminalInfo = Value;
            }
        }

        protected internal bool GetEarlyIdString()
        {
            bool result = FClient.EarlyIdString;
            return result;
        }

        protected internal void SetEarlyIdString(bool Value)
        {
            FClient.EarlyIdString = Value;
        }

        /// <summary>
        /// Runs Cmd and gathers its output. When the session is inactive, it replaces the first
        /// command, opens a new session and, if KeepConnectionOpen is set, turns off
        /// CloseIfNoActiveTunnels so the session outlives the channel. When the session is active,
        /// it adds a channel through PrepareTunnel. It then polls, appending stdout to the result
        /// and stderr to either the result or StdErrData. Finally it frees any tunnel it made and
        /// closes the session unless it is kept open.
        /// </summary>
        protected byte[] InternalExecuteCommand(string Cmd, ref byte[] StdErrData, bool RedirectStdErr, bool KeepConnectionOpen)
        {
            TElSimpleSSHClient self = this;
            uint tc;
            byte[] Buffer = null, StdErrBuffer = null;
            int sz, errsz, noDataCount, sleepTime;
            byte[] res = null, tmpBuf = null;
            bool openedTunnel;
            bool timeoutExceeded;
            bool hasData;
            TElCustomSSHTunnel tunnel = null;
            SetLength(ref Buffer, 64 * 1024);
            SetLength(ref StdErrBuffer, 64 * 1024);
            res = new byte[] { };
            StdErrData = new byte[] { };
            // openedTunnel is true when the session was already active. That is the case where
            // this call built its own tunnel and must release it in the finally block.
            openedTunnel = self.Active;
            timeoutExceeded = false;
            if (!openedTunnel)
            {
                self.Command = Cmd;
                Open();
                if (KeepConnectionOpen)
                {
                    FClient.CloseIfNoActiveTunnels = false;
                }
            }
            else
            {
                tunnel = self.PrepareTunnel(Cmd);
            }
            try
            {
                try
                {
                    noDataCount = 0;
                    tc = SBUtils.__Global.GetTickCount();
                    for (;;)
                    {
                        {

                            // Once elapsed ticks pass FCommandTimeout, the loop stops, and
                            // whatever output was collected is still returned unless the timeout
                            // exception is enabled.
                            if (TickDiff(tc, SBUtils.__Global.GetTickCount()) > (uint)FCommandTimeout)
                            {
                                timeoutExceeded = true;
                                break;
                            }
                            try
                            {
                                // A failing receive check is treated as no data instead of ending
                                // the command.
                                hasData = CanReceive(500);
                            }
                            catch (Exception)
                            {
                                hasData = false;
                            }

                            // This branch runs when data is ready or the session has ended. An
                            // ended session with no data leaves both sizes at 0, so noDataCount
                            // still rises.
                            if (!self.Active || (hasData))
                            {
                                if (hasData)
                                {
                                    sz = 64 * 1024;
                                    errsz = 64 * 1024;
                                    // The sizes go in as the 64 KiB buffer capacity and come back
                                    // as the bytes actually copied, so up to 64 KiB per stream is
                                    // drained per pass.
                                    self.ReceiveData(ref Buffer, ref sz, ref StdErrBuffer, ref errsz);
                                    if (sz > 0)
                                    {
                                        tmpBuf = res;
                                        res = SBConcatArrays(tmpBuf, CloneArray(Buffer, 0, sz));
                                        ReleaseArray(ref tmpBuf);
                                    }
                                    // With RedirectStdErr set, stderr is merged into the same
                                    // result as stdout in arrival order; otherwise it builds up
                                    // separately in StdErrData.
                                    if (errsz > 0)
                                    {
                                        if (RedirectStdErr)
                                        {
                                            tmpBuf = res;
                                            res = SBConcatArrays(tmpBuf, CloneArray(StdErrBuffer, 0, errsz));
                                            ReleaseArray(ref tmpBuf);
                                        }
                                        else
                                        {
                                            tmpBuf = StdErrData;
                                            StdErrData = SBConcatArrays(tmpBuf, CloneArray(StdErrBuffer, 0, errsz));
                                            ReleaseArray(ref tmpBuf);
                                        }
                                    }
                                }
                                else
                                {
                                    sz = 0;
                                    errsz = 0;
                                }
                                // Counts consecutive passes that brought no bytes; any data resets
                                // the count to 0.
                                if (sz + errsz > 0)
                                    noDataCount = 0;
                                else
                                    noDataCount++;
                                sleepTime = 0;
                                // Idle back-off: passes 1..20 sleep 0, passes 21..120 sleep 50,
                                // and from pass 121 sleep 500. Any data returns to no sleep. With
                                // ThrottleControl off, the sleep is always 0.
                                if (FThrottleControl)
                                {
                                    if (noDataCount > 20 * 6)
                                        sleepTime = 500;
                                    else if (noDataCount > 20)
                                        sleepTime = 50;
                                    else
                                        sleepTime = 0;
                                }
                            }
                            else
                            {
                                // Active with no ready data: no sleep, and noDataCount is left
                                // unchanged.
                                sleepTime = 0;
                            }
                            if (!self.Active)
                                break;
                            // When the session is kept open, it stays active after the channel
                            // closes. The loop therefore also ends once the channel is gone and
                            // the last pass brought nothing.
                            if (!FClient.CloseIfNoActiveTunnels && noDataCount > 0 && FConnection == null)
                                break;
                            SBThreading.__Global.Sleep(sleepTime);

                        }

                    }
                }
                finally
                {
                    // Runs on both normal exit and exceptions, so the added tunnel, the connection
                    // (when not kept) and the buffers are always released.
                    if (openedTunnel)
                        self.ReleaseTunnel(ref tunnel);
                    if (!KeepConnectionOpen)
                        self.Close(true);

                    ReleaseArray(ref Buffer);
                    ReleaseArray(ref StdErrBuffer);
                }
            }
            catch (Exception E)
            {
                // Exceptions are rethrown only when DefaultExceptionHandler returns true;
                // otherwise the partial output is returned.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
                    throw;
            }
            if (timeoutExceeded && (FRaiseExceptionOnCommandTimeout))
            {
                throw new EElSimpleSSHClientError("Command execution timeout exceeded");
            }
            return res;
        }

        protected bool GetUseUTF8()
        {
            bool result = FClient.UseUTF8;
            return result;
        }

        protected void SetUseUTF8(bool Value)
        {
            FClient.UseUTF8 = Value;
        }

        protected long GetTotalBytesSent()
        {
            long result = FClient.TotalBytesSent;
            return result;
        }

        protected long GetTotalBytesReceived()
        {
            long result = FClient.TotalBytesReceived;
            return result;
        }

        /// <summary>
        /// Sets defaults: terminal requested, throttling on, both raise flags off, receive check on
        /// send on, and extended-data type 1. It subscribes to FClient's command-request event so
        /// exit info is reset before each command.
        /// </summary>
        public TElSimpleSSHClient(TSBComponentBase AOwner)
        {
            FEnvironment = new TElStringList();
            FCommands = new TElStringList();

            FRequestTerminal = true;
            FExitStatus = 0;
            FExitSignal = "";
            FExitMessage = "";
            FExtDataType = 1;
            FSendCommandEOF = false;
            FThrottleControl = true;
            FRaiseExceptionOnCommandTimeout = false;
            FRaiseExceptionOnTunnelFailure = false;
            FCheckForIncomingDataOnSend = true;
            FClient.OnSendCommandRequest += DoSendCommandRequest;
        }

        public TElSimpleSSHClient()
            : this((TSBComponentBase)null)
        {
        }

        /// <summary>
        /// Frees the environment, any tunnel, the command list and both extra buffers before the
        /// base teardown.
        /// </summary>
        public override void Destroy()
        {
            object tmpObj = FEnvironment;
            FreeAndNil(ref tmpObj);
            FEnvironment = (TElStringList)tmpObj;
            tmpObj = FTunnel;
            FreeAndNil(ref tmpObj);
            FTunnel = (TElCustomSSHTunnel)tmpObj;
            tmpObj = FCommands;
            FreeAndNil(ref tmpObj);
            FCommands = (TElStringList)tmpObj;
            ReleaseArray(ref FExtDataBuf);
            ReleaseString(ref FSubsystem);
            base.Destroy();
        }

        /// <summary>
        /// Closes silently when the session is not active. FSocketSilentClose is reset to false
        /// even if FClient.Close throws. The tunnel is released and both receive buffers are
        /// emptied, so unread output is lost.
        /// </summary>
        public void Close()
        {
            TElSimpleSSHClient self = this;

            FSocketSilentClose = !self.Active;
            try
            {
                FClient.Close(FSocketSilentClose);
            }
            finally
            {
                FSocketSilentClose = false;
            }
            self.ReleaseTunnel();
            FDataLen = 0;
            SetLength(ref FDataBuf, 0);
            FExtDataLen = 0;
            SetLength(ref FExtDataBuf, 0);
        }

        /// <summary>
        /// With FlushPendingData, pumps messages until the channel has no unsent data, the channel
        /// or session is gone, or an error is recorded, and only then closes.
        /// </summary>
        public void Close(bool FlushPendingData)
        {
            TElSimpleSSHClient self = this;
            if (FlushPendingData)
            {
                while (FConnection != null && FConnection.HasUnsentData && FClient.Active && FErrorCode == 0)
                {
                    if (!self.DoMessageLoop(false))
                    {
                        FErrorCode = 501;
                        self.DoError(this, FErrorCode);
                    }
                }
                self.Close();
            }
            else
            {
                self.Close();
            }
        }

        /// <summary>
        /// Resets channel, error and exit state, releases any previous tunnel and opens the base
        /// connection. It then picks a mode: subsystem if Subsystem is non-empty, else shell if
        /// Commands is empty, else command mode with every entry. It starts FClient and waits first
        /// for the session and then for the channel. A recorded FErrorCode throws, and a tunnel
        /// error throws only when RaiseExceptionOnTunnelFailure is set.
        /// </summary>
        public override void Open()
        {
            TElSimpleSSHClient self = this;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Establishing new connection");

            FTunnelErrorCode = 0;
            FConnection = null;
            FExitStatus = 0;
            FExitSignal = "";
            FExitMessage = "";
            FKbdIntName = "";
            FKbdIntInstruction = "";
            self.ReleaseTunnel();
            base.Open();
            // Makes the session close once its last channel ends. InternalExecuteCommand may turn
            // this off after Open returns.
            FClient.CloseIfNoActiveTunnels = true;
            if ((FSubsystem != null ? FSubsystem.Length : 0) > 0)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: subsystem");

                FTunnel = new TElSubsystemSSHTunnel((Component)null);
                (FTunnel as TElSubsystemSSHTunnel).Subsystem = FSubsystem;
                (FTunnel as TElSubsystemSSHTunnel).Environment.Assign(FEnvironment);
            }
            else
            {
                if (self.Commands.Count == 0)
                {
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: shell");

                    FTunnel = new TElShellSSHTunnel((Component)null);
                }
                else
                {
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Mode: command (" + self.Commands[0] + ")");

                    FTunnel = new TElCommandSSHTunnel((Component)null);
                    int lastIndex = self.Commands.Count - 1;
                    for (int i = 0; i <= lastIndex; i++)
                        (FTunnel as TElCommandSSHTunnel).Commands.Add(self.Commands[i]);
                }
                (FTunnel as TElInteractiveSSHTunnel).Environment.Assign(FEnvironment);
                (FTunnel as TElInteractiveSSHTunnel).TerminalInfo = FTerminalInfo;
                (FTunnel as TElInteractiveSSHTunnel).RequestTerminal = FRequestTerminal;
            }
            // The handlers are attached before FClient.Open, so the channel-open callback cannot
            // be missed.
            FTunnel.TunnelList = FTunnelList;
            FTunnel.OnOpen += OnTunnelOpen;
            FTunnel.OnClose += OnTunnelClose;
            FTunnel.OnError += HandleTunnelError;
            FClient.Open();
            while (!FClient.Active && FErrorCode == 0)
            {
                if (!self.DoMessageLoop(false))
                {
                    FErrorCode = 501;
                    self.DoError(this, FErrorCode);
                }
                if (FTunnelErrorCode != 0 && (FRaiseExceptionOnTunnelFailure))
                {
                    break;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "SSH connection established. Waiting for shell connection to be opened.");

            // Without RaiseExceptionOnTunnelFailure, a tunnel error alone does not end this wait;
            // only a connection or a nonzero FErrorCode does.
            while (FConnection == null && FErrorCode == 0)
            {
                if (!self.DoMessageLoop(false))
                {
                    FErrorCode = 501;
                    self.DoError(this, FErrorCode);
                }
                if (FTunnelErrorCode != 0 && (FRaiseExceptionOnTunnelFailure))
                {
                    break;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (FErrorCode == 0)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Shell connection opened.");
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "Open", "Shell connection is not opened");

            }
            if (FErrorCode != 0)
            {
                throw new EElSimpleSSHClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
            }
            if (FTunnelErrorCode != 0 && (self.RaiseExceptionOnTunnelFailure))
            {
                throw new EElSimpleSSHClientError(FTunnelErrorCode, "Failed to open SSH tunnel due to error %d", FTunnelErrorCode);
            }
        }

        /// <summary>
        /// Buffered data answers true at once. A Timeout of -2 answers from the buffers alone
        /// without asking the base class; any other value falls through to base.CanReceive.
        /// </summary>
        public override bool CanReceive(int Timeout)
        {
            bool result;
            if (FDataLen > 0 || (FExtDataLen > 0))
            {
                result = true;
            }
            else if (Timeout == -2)
            {
                result = false;
            }
            else
            {
                result = base.CanReceive(Timeout);
            }
            return result;
        }

        /// <summary>
        /// Throws when the session is inactive and sends from offset 0. With no open channel,
        /// nothing is sent and no error is raised. Afterwards it drains any immediately readable
        /// socket data through FClient so that incoming output is buffered.
        /// </summary>
        public void SendData(byte[] Buffer, int Size)
        {
            if (!FClient.Active)
                throw new EElSimpleSSHClientError("SSH component not connected");
            FLastOpTick = SBUtils.__Global.GetTickCount();
            if (FConnection != null)
                FConnection.SendData(Buffer, 0, Size);
            if (FCheckForIncomingDataOnSend && FDoUseInternalSocket)
                while (FSocket.CanReceive(0))
                    FClient.DataAvailable();
        }

        /// <summary>
        /// Sends the whole array; a null array gives a count of 0.
        /// </summary>
        public void SendData(byte[] Buffer)
        {
            TElSimpleSSHClient self = this;
            self.SendData(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
        }

        /// <summary>
        /// Unlike the two-argument overload, it sends without first checking FClient.Active;
        /// otherwise it behaves the same.
        /// </summary>
        public void SendData(byte[] Buffer, int StartIndex, int Count)
        {
            FLastOpTick = SBUtils.__Global.GetTickCount();
            if (FConnection != null)
                FConnection.SendData(Buffer, StartIndex, Count);
            if (FCheckForIncomingDataOnSend && FDoUseInternalSocket)
                while (FSocket.CanReceive(0))
                    FClient.DataAvailable();
        }

        /// <summary>
        /// Blocks while both buffers are empty and the session is active, pumping messages and
        /// feeding FClient. An EElSimpleSSHClientError from FClient ends the wait, while a failed
        /// message loop throws. It then copies up to Size stdout bytes and up to StdErrSize stderr
        /// bytes. On return, each size holds the count actually copied.
        /// </summary>
        public void ReceiveData(ref byte[] Buffer, ref int Size, ref byte[] StdErrBuffer, ref int StdErrSize)
        {
            TElSimpleSSHClient self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", "Start");

            FLastOpTick = SBUtils.__Global.GetTickCount();
            FDataReceived = true;
            while (FDataLen == 0 && FExtDataLen == 0 && FDataReceived && FClient.Active)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", "Size is greater than FDataLen. Calling DoMessageLoop.");

                if (self.DoMessageLoop(true))
                {
                    try
                    {
                        FClient.DataAvailable();
                    }
                    catch (EElSimpleSSHClientError E)
                    {
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSHClient", "SBSimpleSSH", "TElSimpleSSHClient", "ReceiveData", E);

                        break;
                    }
                }
                else
                {
                    throw new EElSimpleSSHClientError(94209, "Connection error %d", 501);
                }
            }
            // Example: with FDataLen 100 and Size 30, 30 bytes are copied, bytes 30..99 move to
            // the front, FDataLen becomes 70 and Size stays 30. With FDataLen 20 and Size 30, 20
            // bytes are copied, Size becomes 20 and FDataLen becomes 0.
            if (FDataLen > 0)
            {
                int len = (int)Min(Size, FDataLen);
                // A null buffer or a Size of 0 consumes nothing and reports Size 0, leaving the
                // data buffered.
                if (len > 0 && Buffer != null)
                {
                    SBMove(FDataBuf, 0, Buffer, 0, len);
                    if (Size < FDataLen)
                    {
                        SBMove(FDataBuf, Size, FDataBuf, 0, FDataLen - Size);
                        FDataLen -= Size;
                    }
                    else
                    {
                        Size = FDataLen;
                        FDataLen = 0;
                    }

                    // Shrinks the array to the pending length once less than half of it is in use.
                    // For example, length 100 with 70 pending stays as it is, while 0 pending
                    // shrinks it to 0.
                    if (FDataLen < ((FDataBuf != null) ? FDataBuf.Length : 0) / 2)
                        SetLength(ref FDataBuf, FDataLen);
                }
                else
                    Size = 0;
            }
            else
            {
                Size = 0;
            }

            // Same copy, shift and shrink steps for stderr, driven by StdErrSize.
            if (FExtDataLen > 0)
            {
                int len = (int)Min(StdErrSize, FExtDataLen);
                if (len > 0 && StdErrBuffer != null)
                {
                    SBMove(FExtDataBuf, 0, StdErrBuffer, 0, len);
                    if (StdErrSize < FExtDataLen)
                    {
                        SBMove(FExtDataBuf, StdErrSize, FExtDataBuf, 0, FExtDataLen - StdErrSize);
                        FExtDataLen -= StdErrSize;
                    }
                    else
                    {
                        StdErrSize = FExtDataLen;
                        FExtDataLen = 0;
                    }

                    if (FExtDataLen < ((FExtDataBuf != null) ? FExtDataBuf.Length : 0) / 2)
                        SetLength(ref FExtDataBuf, FExtDataLen);
                }
                else
                    StdErrSize = 0;
            }
            else
            {
                StdErrSize = 0;
            }
        }

        /// <summary>
        /// Reads up to Count stdout bytes into a temporary array and copies them to Buffer at
        /// StartIndex, returning the count. Stderr is requested with size 0, so it stays buffered.
        /// </summary>
        public int ReceiveData(byte[] Buffer, int StartIndex, int Count, bool ReadAll = true)
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr;
            int StdErrSz, result;
            byte[] Dyn = null;
            int n = Count;
            StdErr = null;
            StdErrSz = 0;
            SetLength(ref Dyn, n);
            try
            {
                self.ReceiveData(ref Dyn, ref n, ref StdErr, ref StdErrSz);
                result = n;
                SBMove(Dyn, 0, Buffer, StartIndex, n);
            }
            finally
            {
                ReleaseArray(ref Dyn);
                ReleaseArray(ref StdErr);
            }
            return result;
        }

        /// <summary>
        /// Encodes S with the UseUTF8 and CustomEncoding settings before sending.
        /// </summary>
        public void SendText(string S)
        {
            TElSimpleSSHClient self = this;
            self.SendData(SSHEncodeString(S, self.UseUTF8, self.CustomEncoding, null));
        }


        /// <summary>
        /// Reads up to 32 KiB from each stream, trims each array to the received size and decodes
        /// both with the client's encoding settings.
        /// </summary>
        public void ReceiveText(out string Text, out string StdErrText)
        {
            TElSimpleSSHClient self = this;
            byte[] Dyn = null;
            byte[] StdErr = null;
            int n = 32 * 1024;
            int StdErrSz = 32 * 1024;
            SetLength(ref Dyn, n);
            SetLength(ref StdErr, StdErrSz);
            try
            {
                self.ReceiveData(ref Dyn, ref n, ref StdErr, ref StdErrSz);
                SetLength(ref Dyn, n);
                SetLength(ref StdErr, StdErrSz);
                Text = SSHDecodeString(Dyn, self.UseUTF8, self.CustomEncoding, null);
                StdErrText = SSHDecodeString(StdErr, self.UseUTF8, self.CustomEncoding, null);
            }
            finally
            {
                ReleaseArray(ref Dyn);
                ReleaseArray(ref StdErr);
            }
        }

        /// <summary>
        /// Decodes up to 32 KiB of stdout only; stderr is requested with size 0 and stays buffered.
        /// </summary>
        public string ReceiveText()
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr = null;
            int StdErrSz = 0;
            byte[] Dyn = null;
            int n = 32 * 1024;
            SetLength(ref Dyn, n);
            try
            {
                self.ReceiveData(ref Dyn, ref n, ref StdErr, ref StdErrSz);
                SetLength(ref Dyn, n);
                return SSHDecodeString(Dyn, self.UseUTF8, self.CustomEncoding, null);
            }
            finally
            {
                ReleaseArray(ref Dyn);
                ReleaseArray(ref StdErr);
            }
        }

        /// <summary>
        /// Decodes up to 32 KiB of stderr only; stdout is requested with size 0 and stays buffered.
        /// </summary>
        public string ReceiveExtendedText()
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr = null;
            int StdErrSz = 32 * 1024;
            byte[] Dyn = null;
            int n = 0;
            SetLength(ref StdErr, StdErrSz);
            try
            {
                self.ReceiveData(ref Dyn, ref n, ref StdErr, ref StdErrSz);
                SetLength(ref StdErr, StdErrSz);
                return SSHDecodeString(StdErr, self.UseUTF8, self.CustomEncoding, null);
            }
            finally
            {
                ReleaseArray(ref Dyn);
                ReleaseArray(ref StdErr);
            }
        }

        /// <summary>
        /// Sends a keep-alive only while both the session and a channel are open; otherwise it does
        /// nothing.
        /// </summary>
        public void SendKeepAlive()
        {
            if (FClient.Active && FConnection != null)
            {
                FClient.SendKeepAlive(FConnection);
            }
        }

        /// <summary>
        /// Merges stderr into the returned output and closes the session afterwards.
        /// </summary>
        public byte[] ExecuteCommand(string Cmd)
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr = null;
            byte[] result = self.InternalExecuteCommand(Cmd, ref StdErr, true, false);
            ReleaseArray(ref StdErr);
            return result;
        }

        /// <summary>
        /// The caller chooses whether stderr is merged; any separate stderr is discarded.
        /// </summary>
        public byte[] ExecuteCommand(string Cmd, bool RedirectStdErr)
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr = null;
            byte[] result = self.InternalExecuteCommand(Cmd, ref StdErr, RedirectStdErr, false);
            ReleaseArray(ref StdErr);
            return result;
        }

        /// <summary>
        /// Returns stdout and fills StdErrData with stderr separately, then closes the session.
        /// </summary>
        public byte[] ExecuteCommand(string Cmd, ref byte[] StdErrData)
        {
            TElSimpleSSHClient self = this;
            byte[] result = self.InternalExecuteCommand(Cmd, ref StdErrData, false, false);
            return result;
        }

        /// <summary>
        /// Like the two-argument overload, but can keep the session open for further commands.
        /// </summary>
        public byte[] ExecuteCommand(string Cmd, bool RedirectStdErr, bool KeepConnectionOpen)
        {
            TElSimpleSSHClient self = this;
            byte[] StdErr = null;
            byte[] result = self.InternalExecuteCommand(Cmd, ref StdErr, RedirectStdErr, KeepConnectionOpen);
            ReleaseArray(ref StdErr);
            return result;
        }

        /// <summary>
        /// Separate stderr as in the three-argument overload, and can keep the session open.
        /// </summary>
        public byte[] ExecuteCommand(string Cmd, ref byte[] StdErrData, bool KeepConnectionOpen)
        {
            TElSimpleSSHClient self = this;
            byte[] result = self.InternalExecuteCommand(Cmd, ref StdErrData, false, KeepConnectionOpen);
            return result;
        }

        /// <summary>
        /// Closes the local side of the open channel with CloseLocal(true); with no channel it only
        /// records the operation time.
        /// </summary>
        public void SendEOF()
        {
            if (!FClient.Active)
                throw new EElSimpleSSHClientError("SSH component not connected");
            FLastOpTick = SBUtils.__Global.GetTickCount();
            if (FConnection != null)
                FConnection.CloseLocal(true);
        }

        public short Version
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetVersion();
            }
        }

        /// <summary>
        /// The setter also updates a live shell or command tunnel through SetTerminalInfo.
        /// </summary>
        public TElTerminalInfo TerminalInfo
        {
            get
            {
                return FTerminalInfo;
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetTerminalInfo(value);
            }
        }

        /// <summary>
        /// ExitStatus, ExitSignal and ExitMessage hold the values from the last closed connection,
        /// and are cleared by Open and before each command request.
        /// </summary>
        public int ExitStatus
        {
            get
            {
                return FExitStatus;
            }
        }

        public string ExitSignal
        {
            get
            {
                return FExitSignal;
            }
        }

        public string ExitMessage
        {
            get
            {
                return FExitMessage;
            }
        }

        /// <summary>
        /// Type of the most recent extended-data packet; the initial value is 1.
        /// </summary>
        public int ExtendedDataType
        {
            get
            {
                return FExtDataType;
            }
        }

        public long TotalBytesSent
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetTotalBytesSent();
            }
        }

        public long TotalBytesReceived
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetTotalBytesReceived();
            }
        }
        /// <summary>
        /// Reads and writes only the first entry of Commands; setting an empty value clears the
        /// whole list.
        /// </summary>
        public string Command
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetCommand();
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetCommand(value);
            }
        }

        public TElStringList Commands
        {
            get
            {
                return FCommands;
            }
        }

        /// <summary>
        /// Read by Open only, so a change takes effect on the next Open.
        /// </summary>
        public string Subsystem
        {
            get
            {
                return FSubsystem;
            }
            set
            {
                FSubsystem = value;
            }
        }

        /// <summary>
        /// Read when each channel opens.
        /// </summary>
        public bool SendCommandEOF
        {
            get
            {
                return FSendCommandEOF;
            }
            set
            {
                FSendCommandEOF = value;
            }
        }

        public short Versions
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetVersions();
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetVersions(value);
            }
        }

        public TElStringList Environment
        {
            get
            {
                return FEnvironment;
            }
        }

        /// <summary>
        /// Read when Open or PrepareTunnel builds a tunnel; an open channel is not affected.
        /// </summary>
        public bool RequestTerminal
        {
            get
            {
                return FRequestTerminal;
            }
            set
            {
                FRequestTerminal = value;
            }
        }

        /// <summary>
        /// Read on every polling pass of InternalExecuteCommand.
        /// </summary>
        public bool ThrottleControl
        {
            get
            {
                return FThrottleControl;
            }
            set
            {
                FThrottleControl = value;
            }
        }

        public bool RaiseExceptionOnCommandTimeout
        {
            get
            {
                return FRaiseExceptionOnCommandTimeout;
            }
            set
            {
                FRaiseExceptionOnCommandTimeout = value;
            }
        }

        /// <summary>
        /// Also changes whether the Open and PrepareTunnel wait loops stop early on a tunnel error.
        /// </summary>
        public bool RaiseExceptionOnTunnelFailure
        {
            get
            {
                return FRaiseExceptionOnTunnelFailure;
            }
            set
            {
                FRaiseExceptionOnTunnelFailure = value;
            }
        }
        /// <summary>
        /// Raised by HandleTunnelError with the raw code, which may be 0 even though 705 is stored.
        /// </summary>
        public event TSSHErrorEvent OnTunnelError
        {
            add
            {
                FOnTunnelError = (TSSHErrorEvent)Delegate.Combine(FOnTunnelError, value);
            }
            remove
            {
                FOnTunnelError = (TSSHErrorEvent)Delegate.Remove(FOnTunnelError, value);
            }
        }

        /// <summary>
        /// Runs before the exit info for the next command is cleared.
        /// </summary>
        public event TSSHCommandExecutionEvent OnSendCommandRequest
        {
            add
            {
                FOnSendCommandRequest = (TSSHCommandExecutionEvent)Delegate.Combine(FOnSendCommandRequest, value);
            }
            remove
            {
                FOnSendCommandRequest = (TSSHCommandExecutionEvent)Delegate.Remove(FOnSendCommandRequest, value);
            }
        }

        /// <summary>
        /// Raised from DoConnClosed for command tunnels only.
        /// </summary>
        public event TSSHCommandCompletedEvent OnCommandCompleted
        {
            add
            {
                FOnCommandCompleted = (TSSHCommandCompletedEvent)Delegate.Combine(FOnCommandCompleted, value);
            }
            remove
            {
                FOnCommandCompleted = (TSSHCommandCompletedEvent)Delegate.Remove(FOnCommandCompleted, value);
            }
        }

        /// <summary>
        /// Also used by the text send and receive helpers to choose the encoding.
        /// </summary>
        public bool UseUTF8
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetUseUTF8();
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetUseUTF8(value);
            }
        }

        /// <summary>
        /// Only has an effect when the internal socket is in use.
        /// </summary>
        public bool CheckForIncomingDataOnSend
        {
            get
            {
                return FCheckForIncomingDataOnSend;
            }
            set
            {
                FCheckForIncomingDataOnSend = value;
            }
        }

        public bool EarlyIdString
        {
            get
            {
                TElSimpleSSHClient self = this;
                return self.GetEarlyIdString();
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetEarlyIdString(value);
            }
        }
        /// <summary>
        /// Writes go through SetAddress and reads return FAddress directly; Port below follows the
        /// same pattern with SetPortValue.
        /// </summary>
        public override string Address
        {
            get
            {
                return FAddress;
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetAddress(value);
            }
        }

        public override int Port
        {
            get
            {
                return FPort;
            }
            set
            {
                TElSimpleSSHClient self = this;
                self.SetPortValue(value);
            }
        }
    }
}
