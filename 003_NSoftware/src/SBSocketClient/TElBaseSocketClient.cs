/*
 * Wraps a TElSocket in a client that either drives the socket itself or, when UseInternalSocket is
 * false at open time, hands reads and writes to the OnReceive and OnSend events so the application
 * carries the bytes. Open clears the receive buffer, and OpenSocket then snapshots the socket
 * mode, copies the address and the SOCKS or web tunnel settings into the socket, optionally knocks
 * the port, and connects. After that, CanReceive and DataAvailable pull data through the
 * overridable DoDataAvailable hook, while DoReceive and DoSend do the raw transfers, stamp
 * FLastOpTick and turn failures into connection-lost errors after closing. DoMessageLoop uses that
 * stamp to enforce SocketTimeout. IntClose closes the socket, sends the closing knock and raises
 * OnCloseConnection.
 */
using System;
using SBBaseClasses;
using SBDumper;
using SBPortKnock;
using SBSocket;
using SBStringList;
using SBStrUtils;
using SBTypes;
using SBUtils;

namespace SBSocketClient
{
    /// <summary>
    /// Base client whose empty virtual DoDataAvailable and DoClose, plus the virtual buffering and
    /// wait hooks, are the points derived code can replace. Incoming bytes collect in FDataBuf up
    /// to FDataLen, and DataAreInBuffers reports whether any are pending.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElBaseSocketClient : TSBControlBase
    {
        /// <summary>
        /// Socket state value meaning an open connection. GetActive, DoSend,
        /// ConditionallyCheckConnected and IntCloseSocket compare FSocket.State against it, and
        /// Interrupt treats any state at or above it as closable.
        /// </summary>
        private const int SOCKET_STATE_CONNECTED = 4;

        /// <summary>
        /// Destination host and port. Both can change only while Active is false, and the host is
        /// stored trimmed.
        /// </summary>
        protected internal String FAddress;
        protected internal int FPort;
        /// <summary>
        /// Timeout in the same units as GetTickCount. A value of 0 disables the idle check and the
        /// pre-waits, and the setter ignores negative values.
        /// </summary>
        protected internal int FSocketTimeout;
        protected internal int FSocksAuthentication;
        protected internal String FSocksPassword;
        protected internal int FSocksPort;
        protected internal String FSocksServer;
        protected internal String FSocksUserCode;
        protected internal int FSocksVersion;
        protected internal bool FSocksUseIPv6;
        protected internal bool FUseSocks;
        protected internal bool FUseWebTunneling;
        protected internal String FWebTunnelAddress;
        protected internal int FWebTunnelAuthentication;
        protected internal String FWebTunnelPassword;
        protected internal int FWebTunnelPort;
        protected internal String FWebTunnelUserId;
        protected internal TElStringList FWebTunnelRequestHeaders;
        protected internal TElStringList FWebTunnelResponseHeaders;
        protected internal String FWebTunnelResponseBody;
        protected internal int FProxyResult;
        protected internal bool FUseLocalPortForwarding;
        protected internal int FLocalForwardingPort;
        /// <summary>
        /// Set after the opening knock in OpenSocket, so that IntClose and Interrupt send the
        /// closing knock once and then clear it.
        /// </summary>
        protected internal bool FKnockedToOpen;
        protected internal TElPortKnock FPortKnock;
        /// <summary>
        /// Host and port of the last successful internal-socket connection. OpenSocket clears them
        /// before trying and fills them only after Connect returns 0.
        /// </summary>
        protected internal String FLastDestAddress;
        protected internal int FLastDestPort;
        protected internal TElMessageLoopEvent FMessageLoop;
        /// <summary>
        /// FUseInternalSocket is the setting and FDoUseInternalSocket is the copy OpenSocket takes
        /// of it. The transfer methods read the copy, so changing the setting mid-connection does
        /// not switch modes until the next open.
        /// </summary>
        protected internal bool FUseInternalSocket;
        protected internal TElSocket FSocket;
        protected internal bool FDoUseInternalSocket;
        /// <summary>
        /// Tick of the last successful connect, receive or send; DoMessageLoop measures idle time
        /// from it.
        /// </summary>
        protected internal uint FLastOpTick;
        /// <summary>
        /// Receive buffer. The array may be longer than its data; FDataLen counts the valid bytes
        /// starting at index 0.
        /// </summary>
        protected internal byte[] FDataBuf;
        protected internal int FDataLen;
        protected internal int FErrorCode;
        /// <summary>
        /// Cleared by DoReceive whenever a read yields no bytes.
        /// </summary>
        protected internal bool FDataReceived;
        protected internal TSBErrorEvent FOnError;
        protected internal TSBCloseConnectionEvent FOnCloseConnection;
        protected internal TSBReceiveEvent FOnReceive;
        protected internal TSBSendEvent FOnSend;
        protected internal int FIncomingSpeedLimit;
        protected internal int FOutgoingSpeedLimit;
        /// <summary>
        /// Gates OnCloseConnection in IntClose; Destroy clears it first so teardown raises no
        /// event.
        /// </summary>
        protected internal bool FReportClosing;
        protected internal TElSocketSettings FSocketSettings;
        protected internal bool FSkipTimeChecksInSendRecv;
        /// <summary>
        /// When true, CanReceive stops polling as soon as the socket leaves the connected state;
        /// the constructor sets it false.
        /// </summary>
        protected internal bool FCheckConnectedInCanReceive;

        protected internal virtual void DoDataAvailable()
        {
        }

        /// <summary>
        /// In external mode DoDataAvailable runs unconditionally. In internal mode it runs only
        /// after the socket reports readable data. The wait has no limit (-1) when SocketTimeout is
        /// 0 and is 200 otherwise, which keeps each wait short when a timeout is in force.
        /// </summary>
        protected internal virtual void DataAvailable()
        {
            TElBaseSocketClient Sender = this;
            if (!FDoUseInternalSocket)
                DoDataAvailable();
            else
            {
                int Timeout;
                if (Sender.SocketTimeout == 0)
                    Timeout = -1;
                else
                    Timeout = 200;

                if (FSocket.CanReceive(Timeout))
                    DoDataAvailable();
            }
        }

        /// <summary>
        /// Data counts as pending when FDataLen is above zero. CanReceive relies on this to decide
        /// whether to poll the socket, so an override must report whatever buffer its
        /// DoDataAvailable fills.
        /// </summary>
        protected internal virtual bool DataAreInBuffers()
        {
            bool Result = FDataLen > 0;
            return Result;
        }

        /// <summary>
        /// With NoPeek false it gives DataAvailable one chance to read. The result is always true
        /// here, so DoMessageLoop stops early only through the timeout or the MessageLoop handler.
        /// </summary>
        protected internal bool IntMessageLoop(bool NoPeek)
        {
            if (!NoPeek)
                DataAvailable();

            bool Result = true;
            return Result;
        }

        /// <summary>
        /// Runs one loop pass, then checks idleness. Example: SocketTimeout is 60000 and
        /// FLastOpTick was taken 61000 ticks ago, so TickDiff gives 61000 &gt; 60000 and
        /// EElSocketError 96270 is thrown. With SocketTimeout 0 the check is skipped.
        /// </summary>
        protected internal bool DoMessageLoop(bool NoPeek)
        {
            TElBaseSocketClient Sender = this;

            bool Result = Sender.IntMessageLoop(NoPeek);

            // test the time passed after last socket operation and perform socket timeout if needed
            if (Result && FDoUseInternalSocket && (Sender.SocketTimeout > 0)
                && SBUtils.__Global.TickDiff(FLastOpTick, SBUtils.__Global.GetTickCount()) > (uint) Sender.SocketTimeout)
                throw new EElSocketError(96270, "Connection timeout");

            // With several handlers attached, the multicast call returns the last handler's value,
            // and false ends the loop.
            if (Result && FMessageLoop != null)
                Result = FMessageLoop();

            return Result;
        }

        /// <summary>
        /// Pre-wait hook for DoReceive. The base returns SocketTimeout; a result of 0 or less makes
        /// DoReceive call Receive without waiting.
        /// </summary>
        protected internal virtual int GetCheckWaitTimeForReceive()
        {
            TElBaseSocketClient Sender = this;
            int Result = Sender.SocketTimeout;
            return Result;
        }

        /// <summary>
        /// Pre-wait hook for DoSend. When it returns a positive value and the socket is not
        /// writable within that time, DoSend raises a timeout error.
        /// </summary>
        protected internal virtual int GetCheckWaitTimeForSend()
        {
            TElBaseSocketClient Sender = this;
            int Result = Sender.SocketTimeout;
            return Result;
        }

        /// <summary>
        /// When false, as here, DoSend treats any nonzero Send result as a lost connection.
        /// Returning true lets codes 10035, 10056 and 10036 pass without an error.
        /// </summary>
        protected internal virtual bool CheckWaitBlockOnSend()
        {
            var Result = false;
            return Result;
        }

        /// <summary>
        /// Always throws. A zero code is replaced by 10058 so the error never carries 0;
        /// SupplErrorCode passes through unchanged.
        /// </summary>
        protected internal virtual void ReportConnectionLoss(int ResultCode, int SupplErrorCode = 0)
        {
            if (ResultCode == 0)
                throw new EElSocketClientConnectionLostError(10058, SupplErrorCode, 
                    "Connection lost due to error %d", 10058);
            throw new EElSocketClientConnectionLostError(ResultCode, SupplErrorCode, "Connection lost due to error %d", ResultCode);
        }

        /// <summary>
        /// True only while FSocket reports the connected state. OpenSocket and the Address and Port
        /// setters use it to refuse changes during a connection.
        /// </summary>
        protected internal virtual bool GetActive()
        {
            bool Result = FSocket.State == SOCKET_STATE_CONNECTED;
            return Result;
        }

        /// <summary>
        /// Appends a chunk after the FDataLen valid bytes, resizing FDataBuf to the exact total
        /// when it is too short. Example: capacity 10, FDataLen 6, chunk 8; 10 &lt; 14, so the
        /// array is resized to 14, the 8 bytes go in at index 6 and FDataLen becomes 14. A null
        /// chunk counts as length 0.
        /// </summary>
        protected internal virtual void HandleIncomingData(object Sender, byte[] Buffer)
        {
            int size = Buffer?.Length ?? 0;

            int resultSize = (FDataBuf?.Length ?? 0) < FDataLen + size ? size + FDataLen : 0;

            if (resultSize > 0)
                SBUtils.__Global.SetLength(ref FDataBuf, resultSize);

            SBUtils.__Global.SBMove(Buffer, 0, FDataBuf, FDataLen, size);
            FDataLen += size;
        }

        /// <summary>
        /// Reads at most MaxSize bytes into Buffer. In internal mode it first waits up to
        /// GetCheckWaitTimeForReceive and returns with Written 0 if nothing arrives; that early
        /// return also skips the FDataReceived and FLastOpTick update at the end. In external mode
        /// it delegates to OnReceive, or reads nothing when no handler is attached.
        /// </summary>
        protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
        {
            TElBaseSocketClient Self = this;

            if (FDoUseInternalSocket)
            {
                Written = 0;
                try
                {
                    int SocketTimeout = GetCheckWaitTimeForReceive();
                    if (SocketTimeout > 0 && !FSocket.CanReceive(SocketTimeout))
                    {
                        Written = 0;
                        return;
                    }

                    int errorCode = FSocket.Receive(ref Buffer, MaxSize, Self.SocketTimeout, ref Written);

                    // A failing code, or a zero-byte read with code 0, goes to
                    // ReportConnectionLoss, which throws and maps the zero code to 10058. Only
                    // code 10035 is taken as no data yet and leaves Written at 0.
                    if (errorCode != 0 || Written == 0)
                    {
                        if (errorCode != 10035)
                            ReportConnectionLoss(errorCode);
                        else
                            Written = 0;
                    }
                }
                catch(EElSocketError)
                {
                    // Socket errors close the connection first and then propagate unchanged.
                    IntClose(true);
                    throw;
                }
                catch (Exception E)
                {
                    // DefaultExceptionHandler decides whether other exceptions propagate as they
                    // are; otherwise the socket is closed and a loss with code 10054 is reported.
                    // The catch order in DoSend compiles only if the connection-lost error does
                    // not derive from EElSocketError, so losses thrown by ReportConnectionLoss
                    // above land in this catch, not the first.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                        throw;
                    IntClose(true);
                    ReportConnectionLoss(10054);
                }
            }
            else if (FOnReceive != null)
                FOnReceive(this, ref Buffer, MaxSize, out Written);
            else
                Written = 0;

            // A read of zero bytes clears FDataReceived; any bytes refresh the idle clock that
            // DoMessageLoop checks.
            if (Written == 0)
                FDataReceived = false;
            else
                FLastOpTick = SBUtils.__Global.GetTickCount();
        }

        /// <summary>
        /// In internal mode, sends the whole buffer, looping until every byte is accepted. In
        /// external mode the buffer goes to OnSend, and with no handler nothing is sent.
        /// </summary>
        protected internal void DoSend(object Sender, byte[] Buffer)
        {
            TElBaseSocketClient SelfObj = this;

            if (FDoUseInternalSocket)
            {
                int bytesWritten = 0;
                int Size = Buffer?.Length ?? 0;
                int totbw = Size;
                int written;
                // totbw counts the bytes still to send, so Size - totbw is the offset of the next
                // chunk. Example: Size is 100 and the first Send accepts 60, so totbw drops to 40
                // and the next call starts at offset 60 with 40 bytes.
                while (totbw > 0)
                {
                    try
                    {
                        // Checked on every pass, so a connection that dropped between chunks is
                        // closed and reported with code 96258 and supplementary code 96273 before
                        // another write.
                        if (FSocket.State != SOCKET_STATE_CONNECTED)
                        {
                            IntClose(true);
                            ReportConnectionLoss(96258, 96273);
                        }

                        int socketTimeout = GetCheckWaitTimeForSend();
                        if (socketTimeout > 0 && !FSocket.CanSend(socketTimeout))
                            throw new EElSocketError(96270, "Connection timeout");

                        written = FSocket.Send(Buffer, Size - totbw, totbw, SelfObj.SocketTimeout, ref bytesWritten);

                        // With CheckWaitBlockOnSend false, any nonzero result is a loss. With it
                        // true, 10035, 10056 and 10036 are tolerated and the loop goes on to the
                        // next pass.
                        if (written != 0 && (!CheckWaitBlockOnSend() || (written != 10035
                            && written != 10056 && written != 10036)))
                        {
                            ReportConnectionLoss(written);
                        }

                        // Only accepted bytes move the offset and refresh FLastOpTick; a pass that
                        // sends nothing leaves both unchanged.
                        totbw -= bytesWritten;
                        if (bytesWritten > 0)
                            FLastOpTick = SBUtils.__Global.GetTickCount();
                    }
                    catch(EElSocketError E)
                    {
                        // Socket errors close the connection and are raised again as a
                        // connection-lost error carrying the original code and supplementary code.
                        IntClose(true);
                        throw new EElSocketClientConnectionLostError(E.ErrorCode, E.SupplErrorCode, 
                            "Connection lost due to error %d");
                    }
                    catch (EElSocketClientConnectionLostError)
                    {
                        // Losses raised through ReportConnectionLoss close the socket before
                        // propagating.
                        IntClose(true);
                        throw;
                    }
                }
            }
            else if (FOnSend != null)
                FOnSend(this, Buffer);
        }

        /// <summary>
        /// Acts only in internal mode, and closes FSocket only from state 2, the connected state or
        /// state 6; any other state is left alone. DefaultExceptionHandler decides whether an
        /// exception from closing propagates.
        /// </summary>
        protected internal void IntCloseSocket(bool Force)
        {
            TElBaseSocketClient SelfObj = this;

            if (FDoUseInternalSocket)
            try
            {
                int State = FSocket.State;
                if (State == 2 || State == SOCKET_STATE_CONNECTED || State == 6)
                        FSocket.Close(Force);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, SelfObj.InternalObjectID))
                    throw;
            }
        }

        protected internal virtual void DoClose(bool Force)
        {
        }

        /// <summary>
        /// The order matters. The socket is closed first, then the closing knock is sent if the
        /// opening knock was used, and OnCloseConnection fires only when FReportClosing is set.
        /// FKnockedToOpen is cleared even with no knock object, so a second close sends no second
        /// knock.
        /// </summary>
        protected internal virtual void IntClose(bool Force)
        {
            TElBaseSocketClient SelfObj = this;

            SelfObj.IntCloseSocket(Force);

            if (FKnockedToOpen && FPortKnock != null)
            {
                FPortKnock.Knock(FAddress, true);
            }
            FKnockedToOpen = false;
            if (FReportClosing && FOnCloseConnection != null)
                FOnCloseConnection(this, TSBCloseReason.crClose);
        }

        /// <summary>
        /// Virtual source of tunnel settings for CopyProxySettings. It returns false with null or
        /// zero outputs when tunneling is off. Headers is filled only when tunneling is on and the
        /// list is not null.
        /// </summary>
        protected internal virtual bool GetWebTunnelSettings(out string Address, out int Port, out int Auth, out string UserId,
            out string Password, TElStringList Headers)
        {
            TElBaseSocketClient SelfObj = this;
            bool Result = SelfObj.UseWebTunneling;
            if (Result)
            {
                Address = SelfObj.WebTunnelAddress;
                Port = SelfObj.WebTunnelPort;
                Auth = SelfObj.WebTunnelAuthentication;
                UserId = SelfObj.WebTunnelUserId;
                Password = SelfObj.WebTunnelPassword;
                if (Headers != null)
                    Headers.Assign(SelfObj.WebTunnelRequestHeaders);
            }
            else
            {
                Address = null;
                Port = 0;
                Auth = 0;
                UserId = null;
                Password = null;
            }
            return Result;
        }

        /// <summary>
        /// Compares the trimmed input with the stored value. Setting " host " over "host" is
        /// therefore a no-op and does not throw even while connected; a real change while Active
        /// raises error 96258.
        /// </summary>
        protected internal void SetAddress(String Value)
        {
            TElBaseSocketClient SelfObj = this;
            if (FAddress != SBStrUtils.__Global.StringTrim(Value))
            {
                if (!SelfObj.Active)
                    FAddress = SBStrUtils.__Global.StringTrim(Value);
                else
                {
                    throw new EElSocketClientError(96258, "Connection already established");
                }
            }
        }

        /// <summary>
        /// Same rule for the port: setting the current value is always allowed, and a different one
        /// only while not Active.
        /// </summary>
        protected internal void SetPortValue(int Value)
        {
            TElBaseSocketClient SelfObj = this;
            if (FPort != Value)
            {
                if (!SelfObj.Active)
                    FPort = Value;
                else
                {
                    throw new EElSocketClientError(96258, "Connection already established");
                }
            }
        }

        /// <summary>
        /// Negative values are dropped and the old timeout stays; 0 is accepted and turns off the
        /// idle and pre-wait checks.
        /// </summary>
        protected internal void SetSocketTimeout(int Value)
        {
            if (FSocketTimeout != Value && Value >= 0)
                FSocketTimeout = Value;
        }

        /// <summary>
        /// Takes effect at the next OpenSocket, which copies it into FDoUseInternalSocket.
        /// </summary>
        protected internal void SetUseInternalSocket(bool Value)
        {
            if (FUseInternalSocket != Value)
            {
                FUseInternalSocket = Value;
            }
        }

        /// <summary>
        /// Turning SOCKS on turns web tunneling off; turning SOCKS off leaves tunneling as it is.
        /// </summary>
        protected internal void SetUseSocks(bool Value)
        {
            TElBaseSocketClient SelfObj = this;
            FUseSocks = Value;

            if (Value)
                SelfObj.UseWebTunneling = false;
        }

        /// <summary>
        /// Mirror of SetUseSocks: turning tunneling on turns SOCKS off.
        /// </summary>
        protected internal void SetUseWebTunneling(bool Value)
        {
            TElBaseSocketClient SelfObj = this;
            FUseWebTunneling = Value;
            if (Value)
            {
                SelfObj.UseSocks = false;
            }
        }

        /// <summary>
        /// Local address and port live in the socket's outgoing binding and are reached through
        /// SocketBinding; nothing is cached in this class.
        /// </summary>
        protected internal String GetLocalAddress()
        {
            TElBaseSocketClient SelfObj = this;
            String Result = SelfObj.SocketBinding.LocalIntfAddress;
            return Result;
        }

        protected internal int GetLocalPort()
        {
            TElBaseSocketClient SelfObj = this;
            int Result = SelfObj.SocketBinding.Port;
            return Result;
        }

        protected internal void SetLocalAddress(String Value)
        {
            TElBaseSocketClient SelfObj = this;
            SelfObj.SocketBinding.LocalIntfAddress = Value;
        }

        protected internal void SetLocalPort(int Value)
        {
            TElBaseSocketClient SelfObj = this;
            SelfObj.SocketBinding.Port = Value;
        }

        /// <summary>
        /// Stored in a field for the getter and for Assign, and passed to the socket straight away.
        /// </summary>
        protected internal virtual void SetIncomingSpeedLimit(int Value)
        {
            FIncomingSpeedLimit = Value;
            FSocket.IncomingSpeedLimit = Value;
        }

        protected internal virtual void SetOutgoingSpeedLimit(int Value)
        {
            FOutgoingSpeedLimit = Value;
            FSocket.OutgoingSpeedLimit = Value;
        }

        /// <summary>
        /// UseIPv6 and UsingIPv6 are both read from FSocket, and the setter writes only to FSocket.
        /// </summary>
        protected internal bool GetUseIPv6()
        {
            bool Result = FSocket.UseIPv6;
            return Result;
        }

        protected internal bool GetUsingIPv6()
        {
            bool Result = FSocket.UsingIPv6;
            return Result;
        }

        protected internal void SetUseIPv6(bool Value)
        {
            FSocket.UseIPv6 = Value;
        }

        /// <summary>
        /// Returns an empty string when FSocket is null, as after Destroy, instead of reading
        /// through a null socket.
        /// </summary>
        protected internal String GetRemoteHost()
        {
            String Result = "";
            if (FSocket != null)
                Result = FSocket.RemoteHostname;
            return Result;
        }

        protected internal String GetRemoteIP()
        {
            String Result = "";
            if (FSocket != null)
                Result = FSocket.RemoteIPAddress;
            return Result;
        }

        /// <summary>
        /// Passes the value to Assign on the socket's existing binding instead of replacing that
        /// binding object.
        /// </summary>
        protected internal void SetSocketBinding(TElClientSocketBinding Value)
        {
            TElBaseSocketClient SelfObj = this;
            SelfObj.SocketBinding.Assign(Value);
        }

        protected internal TElClientSocketBinding GetSocketBinding()
        {
            TElClientSocketBinding Result = FSocket.OutgoingLocalBinding;
            return Result;
        }

        protected internal void SetPortKnock(TElPortKnock Value)
        {
            FPortKnock = Value;
        }

        /// <summary>
        /// Returns -1 when there is no socket. Otherwise it returns the socket's current proxy
        /// result, which can differ from the ProxyResult snapshot OpenSocket takes.
        /// </summary>
        protected internal int GetWebTunnelResult()
        {
            int Result;
            if (FSocket != null)
                Result = FSocket.ProxyResult;
            else
                Result = -1;
            return Result;
        }

        /// <summary>
        /// Checks whether the socket is connected if CheckConnectedInCanReceive is true.
        /// Always returns true if CheckConnectedInCanReceive is false.
        /// </summary>
        protected internal bool ConditionallyCheckConnected()
        {
            bool Result;
            if (FCheckConnectedInCanReceive)
                Result = (FSocket.State == SOCKET_STATE_CONNECTED);
            else
                Result = true;

            return Result;
        }

        /// <summary>
        /// Copies the SOCKS settings onto the given socket, then asks GetWebTunnelSettings for
        /// tunnel settings and writes them to FSocket. SetupSocketProxy passes FSocket, so both
        /// sets land on the same socket. The headers travel through a temporary list that the
        /// finally block frees.
        /// </summary>
        protected internal void CopyProxySettings(TElSocket Socket)
        {
            TElBaseSocketClient SelfObj = this;

            Socket.UseSocks = SelfObj.UseSocks;
            // SOCKS fields are copied only when SOCKS is on; otherwise the socket keeps the values
            // it had.
            if (SelfObj.UseSocks)
            {
                Socket.SocksAuthentication = SelfObj.SocksAuthentication;
                Socket.SocksPassword = SelfObj.SocksPassword;
                Socket.SocksPort = SelfObj.SocksPort;
                Socket.SocksServer = SelfObj.SocksServer;
                Socket.SocksUserCode = SelfObj.SocksUserCode;
                Socket.SocksVersion = SelfObj.SocksVersion;
                Socket.SocksUseIPv6 = SocksUseIPv6;
            }
            string Address, UserId, Password;
            int Port, Auth;
            TElStringList Hdrs = new TElStringList();
            try
            {
                FSocket.UseWebTunneling = GetWebTunnelSettings(out Address, out Port, out Auth, out UserId, out Password,
                    Hdrs);
                if (FSocket.UseWebTunneling)
                {
                    FSocket.WebTunnelAddress = Address;
                    FSocket.WebTunnelPort = Port;
                    FSocket.WebTunnelAuthentication = Auth;
                    FSocket.WebTunnelUserId = UserId;
                    FSocket.WebTunnelPassword = Password;
                    FSocket.WebTunnelRequestHeaders.Assign(Hdrs);
                }
            }
            finally
            {
                // FreeAndNil takes an object reference, hence the round trip through tmp. The
                // local address and credential strings are then reset to empty.
                Object tmp = Hdrs;
                SBUtils.__Global.FreeAndNil(ref tmp);
                Hdrs = (TElStringList) tmp;
                Address = "";
                UserId = "";
                Password = "";
            }
        }

        protected internal virtual void SetupSocketAddress()
        {
            TElBaseSocketClient SelfObj = this;
            if (FDoUseInternalSocket)
            {
                string Address;
                int Port;
                if (SelfObj.UseLocalPortForwarding)
                {
                    Address = "127.0.0.1";
                    Port = SelfObj.LocalForwardingPort;
                }
                else
                {
                    Address = FAddress;
                    Port = FPort;
                }

                FSocket.Address = Address;
                FSocket.Port = Port;
            }
        }

        protected internal virtual void SetupSocketProxy()
        {
            TElBaseSocketClient SelfObj = this;
            if (FDoUseInternalSocket)
                SelfObj.CopyProxySettings(FSocket);
        }

        /// <summary>
        /// Copies the SOCKS and tunnel settings to the knock object, so knocks go through the same
        /// proxy. With local port forwarding it configures nothing, and OpenSocket still calls
        /// Knock with Address in that case.
        /// </summary>
        protected internal void SetupPortKnock()
        {
            TElBaseSocketClient SelfObj = this;
            if (!SelfObj.UseLocalPortForwarding)
            {
                FPortKnock.UseSocks = SelfObj.UseSocks;
                if (SelfObj.UseSocks)
                {
                    FPortKnock.SocksAuthentication = SelfObj.SocksAuthentication;
                    FPortKnock.SocksPassword = SelfObj.SocksPassword;
                    FPortKnock.SocksPort = SelfObj.SocksPort;
                    FPortKnock.SocksServer = SelfObj.SocksServer;
                    FPortKnock.SocksUserCode = SelfObj.SocksUserCode;
                    FPortKnock.SocksVersion = SelfObj.SocksVersion;
                    FPortKnock.SocksUseIPv6 = SocksUseIPv6;
                }

                FPortKnock.UseWebTunneling = SelfObj.UseWebTunneling;
                if (SelfObj.UseWebTunneling)
                {
                    FPortKnock.WebTunnelAddress = SelfObj.WebTunnelAddress;
                    FPortKnock.WebTunnelAuthentication = SelfObj.WebTunnelAuthentication;
                    FPortKnock.WebTunnelPassword = SelfObj.WebTunnelPassword;
                    FPortKnock.WebTunnelPort = SelfObj.WebTunnelPort;
                    FPortKnock.WebTunnelUserId = SelfObj.WebTunnelUserId;
                    FPortKnock.WebTunnelRequestHeaders.Assign(SelfObj.WebTunnelRequestHeaders);
                }
            }
        }

        /// <summary>
        /// Steps in order: refuse when already Active, require a non-empty Address when the
        /// internal socket is set, reset the last destination and error code, take the mode
        /// snapshot, then set up address and proxy before any knock or connect.
        /// </summary>
        protected internal virtual void OpenSocket()
        {
            TElBaseSocketClient SelfObj = this;

            if (SelfObj.Active)
            {
                throw new EElSocketClientError(96258, "Connection already established");
            }

            if (FUseInternalSocket && (FAddress == null || FAddress.Length == 0))
                throw new EElSocketClientError(96260, "Address property is not set");

            FLastDestAddress = "";
            FLastDestPort = 0;
            FErrorCode = 0;

            // The transfer methods read this snapshot until the next open.
            FDoUseInternalSocket = FUseInternalSocket;
            SetupSocketAddress();
            SetupSocketProxy();

            if (FDoUseInternalSocket)
            {
                try
                {
                    FSocket.SocketType = 0;
                    FProxyResult = 0;
                    // The opening knock comes before Connect. FKnockedToOpen is set only if Knock
                    // returns without throwing, so a failed knock leads to no closing knock.
                    if (FPortKnock != null)
                    {
                        SelfObj.SetupPortKnock();
                        FPortKnock.Knock(FAddress, false);
                        FKnockedToOpen = true;
                    }
                    // Debug output is written only when a dumper exists and its level is not none.
                    // It records the target, the local binding, the IPv6 flag and the timeout
                    // before connecting.
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Address: " + FSocket.Address);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Port: " + SBStrUtils.__Global.IntToStr(FSocket.Port));

                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding LocalIntfAddress: " + FSocket.OutgoingLocalBinding.LocalIntfAddress);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding Port: " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.Port));
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding ReuseAddress: " + SBUtils.__Global.SBBoolToStr(FSocket.OutgoingLocalBinding.ReuseAddress));
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "OutgoingLocalBinding Port from " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.PortRangeFrom) + " to " + SBStrUtils.__Global.IntToStr(FSocket.OutgoingLocalBinding.PortRangeTo));
                    }
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", 
                            "UseIPv6: " + SBUtils.__Global.SBBoolToStr(FSocket.UseIPv6));
                    }
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "Calling FSocket.Connect");
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, SelfObj.InternalObjectID, "Base", "SBSocketClient", "TElBaseSocketClient", "OpenSocket", "SocketTimeout: " + SBStrUtils.__Global.IntToStr(SelfObj.SocketTimeout));
                    }

                    int result;
                    try
                    {
                        // The finally block copies the proxy result, the tunnel response headers
                        // and the body even when Connect throws, so they can be read after a
                        // failed proxy or tunnel attempt.
                        result = FSocket.Connect(SelfObj.SocketTimeout);
                    }
                    finally
                    {
                        FProxyResult = FSocket.ProxyResult;
                        FWebTunnelResponseHeaders.Assign(FSocket.WebTunnelResponseHeaders);
                        FWebTunnelResponseBody = FSocket.WebTunnelResponseBody;
                    }


                    // A nonzero result from Connect becomes an EElSocketClientError carrying that
                    // code.
                    if (result != 0)
                    {
                        throw new EElSocketClientError(result, "Connection error %d", result);
                    }
                    // The last destination is recorded only after success, and FLastOpTick starts
                    // the idle clock here.
                    if (FUseInternalSocket)
                    {
                        FLastDestAddress = FAddress;
                        FLastDestPort = FPort;
                    }
                    FLastOpTick = SBUtils.__Global.GetTickCount();
                }
                catch (EElSocketError E)
                {
                    // Socket errors from setup or connect are wrapped again as client errors with
                    // the same code.
                    throw new EElSocketClientError(E.ErrorCode, "Connection error %d", E.ErrorCode);
                }
            }
            // Runs in both modes and drops any stale count of buffered bytes.
            FDataLen = 0;
        }

        /// <summary>
        /// Empties the buffer array and its count before OpenSocket, so bytes from a previous
        /// session are not read after reconnecting.
        /// </summary>
        public virtual void Open()
        {
            SBUtils.__Global.SetLength(ref FDataBuf, 0);
            FDataLen = 0;
            OpenSocket();
        }

        /// <summary>
        /// Returns true at once when bytes are already buffered; in external mode that is the only
        /// check. In internal mode a Timeout of 0 takes whatever is readable now, -1 waits without
        /// limit until something is buffered, and a positive Timeout spreads its waits over the
        /// time left.
        /// </summary>
        public virtual bool CanReceive(int Timeout)
        {
            TElBaseSocketClient SelfObj = this;

            bool Result;
            if (!FDoUseInternalSocket)
                Result = DataAreInBuffers();
            else
            {
                Result = DataAreInBuffers();
                if (!Result)
                {
                    try
                    {
                        // Loops while the socket stays readable, calling DoDataAvailable each
                        // time. Unlike the other two branches, it does not stop once data is
                        // buffered.
                        if (Timeout == 0)
                        {
                            while (SelfObj.ConditionallyCheckConnected() && FSocket.CanReceive(0))
                                DoDataAvailable();
                        }
                        else if (Timeout == -1)
                        {
                            while (SelfObj.ConditionallyCheckConnected() && FSocket.CanReceive(-1))
                            {
                                DoDataAvailable();
                                if (DataAreInBuffers())
                                    break;
                            }
                        }
                        else
                        {
                            // calculate time
                            uint Elapsed = 0;
                            uint StartTicks = SBUtils.__Global.GetTickCount();
                            // Each wait gets only the time left. Example: Timeout is 1000 and the
                            // first wait returns after 300 ticks with nothing buffered, so Elapsed
                            // becomes 300 and the next CanReceive waits at most 700. The loop ends
                            // once Elapsed reaches 1000.
                            while (Elapsed < (uint) Timeout && SelfObj.ConditionallyCheckConnected() && FSocket.CanReceive(Timeout - (int) Elapsed))
                            {
                                DoDataAvailable();
                                // recalculate
                                Elapsed = SBUtils.__Global.TickDiff(StartTicks, SBUtils.__Global.GetTickCount());
                                if (DataAreInBuffers())
                                    break;
                            }
                        }
                        // The result reflects only the buffer, so a readable socket whose data
                        // DoDataAvailable did not buffer still yields false.
                        Result = DataAreInBuffers();
                    }
                    catch (EElSocketClientConnectionLostError)
                    {
                        // A lost connection is not reported while buffered bytes remain; the
                        // caller gets true, and the error propagates only when nothing is
                        // buffered.
                        if (DataAreInBuffers())
                            Result = true;
                        else
                            throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }

            return Result;
        }

        public virtual String Address
        {
            get { return FAddress; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetAddress(value);
            }
        }

        public virtual int Port
        {
            get { return FPort; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetPortValue(value);
            }
        }

        public virtual bool UseInternalSocket
        {
            get { return FUseInternalSocket; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetUseInternalSocket(value);
            }
        }

        /// <summary>
        /// Read by SetupSocketAddress and SetupPortKnock during OpenSocket, so a change takes
        /// effect at the next open.
        /// </summary>
        public bool UseLocalPortForwarding
        {
            get { return FUseLocalPortForwarding; }
            set { FUseLocalPortForwarding = value; }
        }

        public int LocalForwardingPort
        {
            get { return FLocalForwardingPort; }
            set { FLocalForwardingPort = value; }
        }

        /// <summary>
        /// The socket object itself, created by the constructor and freed in Destroy.
        /// </summary>
        public virtual TElSocket InternalSocket
        {
            get { return FSocket; }
        }

        /// <summary>
        /// Defaults are internal socket mode, SOCKS port 1080 with version 1, web tunnel port 3128,
        /// SocketTimeout 60000, and no connected check in CanReceive. The socket is created before
        /// FSocketSettings, which is built around it.
        /// </summary>
        public TElBaseSocketClient(TSBComponentBase AOwner)
        {
            FUseInternalSocket = true;
            FLastDestAddress = "";
            FLastDestPort = 0;
            FUseSocks = false;
            FSocksPort = 1080;
            FSocksUserCode = "";
            FSocksPassword = "";
            FSocksVersion = 1;
            FSocksUseIPv6 = false;
            FWebTunnelPort = 3128;
            FProxyResult = 0;
            FSocket = new TElSocket();
            FAddress = "";
            FSocketTimeout = 60000;
            FSocketSettings = new TElSocketSettings(FSocket);
            FDataLen = 0;
            FLastDestAddress = "";
            FLastDestPort = 0;
            FWebTunnelRequestHeaders = new TElStringList();
            FWebTunnelResponseHeaders = new TElStringList();
            FCheckConnectedInCanReceive = false;
        }

        public TElBaseSocketClient(): this(null)
        {}

        /// <summary>
        /// FReportClosing is cleared first so IntClose raises no OnCloseConnection during teardown.
        /// The owned lists, the socket and its settings are freed, the buffer is released and the
        /// credential strings are reset before the base Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            FReportClosing = false;
            Object tmp = FWebTunnelRequestHeaders;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FWebTunnelRequestHeaders = (TElStringList) tmp;
            tmp = FWebTunnelResponseHeaders;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FWebTunnelResponseHeaders = (TElStringList) tmp;
            tmp = FSocket;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FSocket = (TElSocket) tmp;
            tmp = FSocketSettings;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FSocketSettings = (TElSocketSettings) tmp;
            SBUtils.__Global.ReleaseArray(ref FDataBuf);
            FSocksPassword = "";
            FSocksServer = "";
            FSocksUserCode = "";
            FWebTunnelAddress = "";
            FWebTunnelPassword = "";
            FWebTunnelUserId = "";
            FWebTunnelResponseBody = "";

            base.Destroy();
        }

        /// <summary>
        /// Copies the proxy and tunnel settings, the MessageLoop handler, both mode flags, the idle
        /// stamp, a clone of the receive buffer with its count, the speed limits and the binding.
        /// Address, Port, the other event handlers, PortKnock and the socket object are not copied,
        /// and the speed limits go into fields only, not onto this socket. A null Source throws at
        /// the first read.
        /// </summary>
        public void Assign(TElBaseSocketClient Source)
        {
            TElBaseSocketClient SelfObj = this;
            TElBaseSocketClient ASource = Source;
            FSocketTimeout = ASource.SocketTimeout;
            FSocksAuthentication = ASource.SocksAuthentication;
            FSocksPassword = ASource.SocksPassword;
            FSocksPort = ASource.SocksPort;
            SelfObj.SocksServer = ASource.SocksServer;
            SelfObj.SocksUserCode = ASource.SocksUserCode;
            SelfObj.SocksVersion = ASource.SocksVersion;
            FSocksUseIPv6 = ASource.SocksUseIPv6;
            FUseSocks = ASource.UseSocks;
            FUseWebTunneling = ASource.UseWebTunneling;
            FWebTunnelAddress = ASource.WebTunnelAddress;
            FWebTunnelAuthentication = ASource.WebTunnelAuthentication;
            FWebTunnelPassword = ASource.WebTunnelPassword;
            FWebTunnelPort = ASource.WebTunnelPort;
            FWebTunnelUserId = ASource.WebTunnelUserId;
            FWebTunnelRequestHeaders.Assign(ASource.WebTunnelRequestHeaders);
            FProxyResult = ASource.ProxyResult;
            FMessageLoop = ASource.FMessageLoop;
            FUseInternalSocket = ASource.FUseInternalSocket;
            FDoUseInternalSocket = ASource.FDoUseInternalSocket;
            FLastOpTick = ASource.FLastOpTick;
            FDataBuf = SBUtils.__Global.CloneArray(ASource.FDataBuf); // copy array
            FDataLen = ASource.FDataLen;
            FErrorCode = ASource.FErrorCode;
            FDataReceived = ASource.FDataReceived;
            SelfObj.SocketBinding.Assign(ASource.SocketBinding);
            FIncomingSpeedLimit = ASource.IncomingSpeedLimit;
            FOutgoingSpeedLimit = ASource.OutgoingSpeedLimit;
            FReportClosing = ASource.FReportClosing;
            ASource = null;
        }

        /// <summary>
        /// Forces the socket closed from the connected state or any higher one to abort a pending
        /// operation, then sends the closing knock if needed. Unlike IntClose it raises no
        /// OnCloseConnection, and it checks the UseInternalSocket setting rather than the open-time
        /// snapshot.
        /// </summary>
        public virtual void Interrupt()
        {
            if (FUseInternalSocket && FSocket.State >= SOCKET_STATE_CONNECTED)
                FSocket.Close(true); // forced close to interrupt any operation
            if (FKnockedToOpen && FPortKnock != null)
            {
                FPortKnock.Knock(FAddress, true);
            }
            FKnockedToOpen = false;
        }

        /// <summary>
        /// Silent is passed as the Force flag to IntClose and from there to FSocket.Close.
        /// </summary>
        public virtual void Close(bool Silent = false)
        {
            IntClose(Silent);
        }

        public String RemoteHost
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetRemoteHost();
            }
        }

        public String RemoteIP
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetRemoteIP();
            }
        }

        public bool Active
        {
            get { return GetActive(); }
        }

        public int WebTunnelResult
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetWebTunnelResult();
            }
        }

        /// <summary>
        /// Snapshot taken around Connect in OpenSocket, or copied by Assign; WebTunnelResult reads
        /// the live socket instead.
        /// </summary>
        public int ProxyResult
        {
            get { return FProxyResult; }
        }

        public bool UsingIPv6
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetUsingIPv6();
            }
        }

        public TElSocketSettings SocketSettings
        {
            get { return FSocketSettings; }
        }


        /// <summary>
        /// The getter returns the socket's live binding object, so edits to it reach the socket
        /// directly; the setter copies into that same object.
        /// </summary>
        public TElClientSocketBinding SocketBinding
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetSocketBinding();
            }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetSocketBinding(value);
            }
        }

        public int SocketTimeout
        {
            get { return FSocketTimeout; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetSocketTimeout(value);
            }
        }

        public String LocalAddress
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetLocalAddress();
            }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetLocalAddress(value);
            }
        }

        public int LocalPort
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetLocalPort();
            }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetLocalPort(value);
            }
        }

        public int IncomingSpeedLimit
        {
            get { return FIncomingSpeedLimit; }
            set { SetIncomingSpeedLimit(value); }
        }

        public int OutgoingSpeedLimit
        {
            get { return FOutgoingSpeedLimit; }
            set { SetOutgoingSpeedLimit(value); }
        }

        public virtual bool UseIPv6
        {
            get
            {
                TElBaseSocketClient SelfObj = this;
                return SelfObj.GetUseIPv6();
            }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetUseIPv6(value);
            }
        }

        public int SocksAuthentication
        {
            get { return FSocksAuthentication; }
            set { FSocksAuthentication = value; }
        }

        public String SocksPassword
        {
            get { return FSocksPassword; }
            set { FSocksPassword = value; }
        }

        public int SocksPort
        {
            get { return FSocksPort; }
            set { FSocksPort = value; }
        }

        public String SocksServer
        {
            get { return FSocksServer; }
            set { FSocksServer = value; }
        }

        public String SocksUserCode
        {
            get { return FSocksUserCode; }
            set { FSocksUserCode = value; }
        }

        public int SocksVersion
        {
            get { return FSocksVersion; }
            set { FSocksVersion = value; }
        }

        public virtual bool SocksUseIPv6
        {
            get { return FSocksUseIPv6; }
            set { FSocksUseIPv6 = value; }
        }

        public bool UseSocks
        {
            get { return FUseSocks; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetUseSocks(value);
            }
        }

        public bool UseWebTunneling
        {
            get { return FUseWebTunneling; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetUseWebTunneling(value);
            }
        }

        public String WebTunnelAddress
        {
            get { return FWebTunnelAddress; }
            set { FWebTunnelAddress = value; }
        }

        public int WebTunnelAuthentication
        {
            get { return FWebTunnelAuthentication; }
            set { FWebTunnelAuthentication = value; }
        }

        public String WebTunnelPassword
        {
            get { return FWebTunnelPassword; }
            set { FWebTunnelPassword = value; }
        }

        public int WebTunnelPort
        {
            get { return FWebTunnelPort; }
            set { FWebTunnelPort = value; }
        }

        public String WebTunnelUserId
        {
            get { return FWebTunnelUserId; }
            set { FWebTunnelUserId = value; }
        }

        /// <summary>
        /// Read-only reference that callers edit in place; CopyProxySettings and SetupPortKnock
        /// copy its contents at open time.
        /// </summary>
        public TElStringList WebTunnelRequestHeaders
        {
            get { return FWebTunnelRequestHeaders; }
        }

        /// <summary>
        /// Refilled from the socket after each Connect attempt in OpenSocket, whether or not the
        /// attempt succeeds.
        /// </summary>
        public TElStringList WebTunnelResponseHeaders
        {
            get { return FWebTunnelResponseHeaders; }
        }

        public String WebTunnelResponseBody
        {
            get { return FWebTunnelResponseBody; }
        }

        /// <summary>
        /// May be null; OpenSocket knocks only when a knock object is set.
        /// </summary>
        public TElPortKnock PortKnock
        {
            get { return FPortKnock; }
            set
            {
                TElBaseSocketClient SelfObj = this;
                SelfObj.SetPortKnock(value);
            }
        }

        #region Footnote
        /// <summary>
        /// <para>This event fires when an error occurs while waiting for events.</para>
        /// </summary>
        /// <param name="Error"><para>Code of error ocurred.</para></param>
        /// <param name="Message"><para>Error message.</para></param>
        /// <param name="BytesProcessed"><para>Processed bytes count.</para></param>
        /// <param name="PartiallyProcessed"><para>Whether data packet was partially processed..</para></param>
        /// <param name="Action"><para>Can be used to break the execution.</para></param>
        #endregion
        public event TSBErrorEvent OnError
        {
            add
            {
                FOnError = Delegate.Combine(FOnError, value) as TSBErrorEvent;
            }
            remove
            {
                FOnError = Delegate.Remove(FOnError, value) as TSBErrorEvent;
            }
        }

        #region Footnote
        /// <summary>
        /// <para>This event fires when socket was closed.</para>
        /// </summary>
        /// <param name="Reason"><para>Close reasens of connection.</para></param>
        #endregion
        public event TSBCloseConnectionEvent OnCloseConnection
        {
            add
            {
                FOnCloseConnection = Delegate.Combine(FOnCloseConnection, value) as TSBCloseConnectionEvent;
            }
            remove
            {
                FOnCloseConnection = Delegate.Remove(FOnCloseConnection, value) as TSBCloseConnectionEvent;
            }
        }

        #region Footnote
        /// <summary>
        /// <para>This event occurs when some data was recieved. On this event incoming data are available
        /// and ready to be read.</para>
        /// </summary>
        /// <param name="Buffer"><para>Buffer to read data to.</para></param>
        /// <param name="MaxSize"><para>Maximum size of data to read(size of buffer).</para></param>
        /// <param name="Written"><para>Actual number of bytes read.</para></param>
        #endregion
        public event TSBReceiveEvent OnReceive
        {
            add
            {
                // DoReceive calls these handlers only in external mode. With several attached, the
                // Written value set by the last one is the one that counts.
                FOnReceive = Delegate.Combine(FOnReceive, value) as TSBReceiveEvent;
            }
            remove
            {
                FOnReceive = Delegate.Remove(FOnReceive, value) as TSBReceiveEvent;
            }
        }

        #region Footnote
        /// <summary>
        /// <para>This event fires when some data have to be sent. On this event application must send data through its
        /// own sockets - this event is only used with External socket interface.</para>
        /// </summary>
        /// <param name="Buffer"><para>Buffer holding the data to send.</para></param>
        #endregion
        public event TSBSendEvent OnSend
        {
            add
            {
                // DoSend calls these handlers only when the connection was opened in external
                // mode.
                FOnSend = Delegate.Combine(FOnSend, value) as TSBSendEvent;
            }
            remove
            {
                FOnSend = Delegate.Remove(FOnSend, value) as TSBSendEvent;
            }
        }

        #region Footnote
        /// <summary>
        /// <para>This event fires periodically even if no other events are reported.</para>
        /// <para>It is used to perform message queue processing and may be useful in GUI applications. It should always
        /// return TRUE, or otherwise it will break the execution of socket.</para>
        /// </summary>
        #endregion
        public event TElMessageLoopEvent MessageLoop
        {
            add
            {
                // DoMessageLoop runs all combined handlers, but only the last one's return value
                // decides whether the loop continues.
                FMessageLoop = Delegate.Combine(FMessageLoop, value) as TElMessageLoopEvent;
            }
            remove
            {
                FMessageLoop = Delegate.Remove(FMessageLoop, value) as TElMessageLoopEvent;
            }
        }
    }
}
