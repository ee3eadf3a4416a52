/*
 * Runs one accepted TCP client connection on its own thread. InternalExecute calls Open, then
 * polls the socket, passes readable data to DataAvailable and ends the session once an idle limit
 * passes, then shuts down and can free the socket. Subclasses supply the protocol through Open,
 * DataAvailable, Active and Close, and do socket I/O through DoSrvSend and DoSrvReceive. Those two
 * refresh FLastActivityTime, which the timeout checks read. DoSrvOpen and DoSrvClose forward
 * connection events to the owner's handlers.
 */
using System;
using SBThreading;
using SBSocket;
using SBUtils;
using SBDumper;

namespace SBTCPServer
{
    public abstract class TElTCPServerClientThread : TElCustomTCPServerThread
    {
        /// <summary>
        /// Tick count of the last successful send or receive, set when the thread starts; both idle
        /// timeouts measure from it.
        /// </summary>
        protected internal uint FLastActivityTime;
        protected internal int FSessionTimeout;
        protected internal int FHandshakeTimeout;
        protected internal long FThreadId;
        /// <summary>
        /// When true, the thread frees FSocket as it exits. It is false by default, which leaves
        /// the socket alive.
        /// </summary>
        protected internal bool FDisposeSocket;
        /// <summary>
        /// Extra pause after every loop pass; the default of 0 still calls Sleep(0).
        /// </summary>
        protected internal int FSleepLen;


        protected internal abstract void Open();

        protected internal abstract void DataAvailable();

        protected internal abstract void Setup();

        protected internal override void InternalExecute()
        {
            uint now;
            uint actDiff;
            Exception exc;

            FLastActivityTime = SBUtils.__Global.GetTickCount();

            try
            {
                Open();
                // Runs until the thread is terminated or the socket is no longer connected; the
                // timeout and exception paths below can end it earlier with break.
                while ((!Terminated) && (FSocket.State == TSBSocketState.ssConnected))
                {
                    try
                    {
                        // Waits up to 50 for incoming data; when none arrives, the sleep of 1
                        // stops the loop from spinning.
                        if (FSocket.CanReceive(50))
                        {
                            DataAvailable();
                        }
                        else
                            SBThreading.__Global.Sleep(1);

                        // Both limits are compared with the same idle time; the handshake limit
                        // applies only while the session is not yet active.
                        if ((FHandshakeTimeout != 0) || (FSessionTimeout != 0))
                        {
                            now = SBUtils.__Global.GetTickCount();
                            actDiff = SBUtils.__Global.TickDiff(FLastActivityTime, now);
                            // Both timeouts are cast to uint, so a negative setting becomes a very
                            // large limit. Example: with HandshakeTimeout 5000, a session that is
                            // not Active and a TickDiff of 6000, both the session and the socket
                            // are force-closed and the loop ends.
                            if ((FHandshakeTimeout != 0) && (!Active()) && (actDiff > (uint)FHandshakeTimeout))
                            {
                                Close(true);
                                FSocket.Close(true);
                                break;
                            }
                            if ((FSessionTimeout != 0) && (actDiff > (uint)FSessionTimeout))
                            {
                                Close(true);
                                FSocket.Close(true);
                                break;
                            }
                        }

                        SBThreading.__Global.Sleep(FSleepLen);
                    }
                    catch (Exception E)
                    {
                        // A failure inside the loop is logged at debug level when a dumper is set
                        // and enabled, passed to the owner, and ends the loop; the shutdown steps
                        // below still run.
                        exc = E;

                        if ((SBDumper.__Global.Dumper != null) &&
                        (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
                            SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
                              "TCPServer",
                              "SBTCPServer",
                              "TElTCPServerClientThread",
                              "InternalExecute",
                              exc);

                        FOwner.HandleException(exc);
                        break;
                    }
                }
                try
                {
                    // Close is forced when the socket has dropped and graceful when the session is
                    // still active; a socket that is still connected is then closed without force.
                    if ((FSocket.State != TSBSocketState.ssConnected) || Active())
                    {
                        Close(FSocket.State != TSBSocketState.ssConnected);
                    }
                    if (FSocket.State == TSBSocketState.ssConnected)
                    {
                        FSocket.Close(false);
                    }
                }
                catch (Exception E)
                {
                    exc = E;

                    if ((SBDumper.__Global.Dumper != null) &&
                        (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
                        SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
                          "TCPServer",
                          "SBTCPServer",
                          "TElTCPServerClientThread",
                          "InternalExecute",
                          exc);

                    FOwner.HandleException(exc);
                }

            }
            finally
            {
                // Open sits outside the inner catches, so its exceptions leave InternalExecute,
                // but only after this block has freed the socket when FDisposeSocket is set.
                if (FDisposeSocket)
                {
                    object tmp = FSocket;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                    FSocket = (TElSocket)tmp;
                }
            }

        }

        /// <summary>
        /// Sends the whole buffer in pieces, advancing idx by the count each Send reports; for
        /// example, a 100-byte buffer sent as 60 then 40 ends with idx 100 and rest 0. A null
        /// buffer or null socket sends nothing, and a Send that returns non-zero after writing
        /// nothing force-closes the socket.
        /// </summary>
        protected internal void DoSrvSend(Object Sender, byte[] Buffer)
        {
            int idx = 0, wbt = 0, rest;

            if (Buffer != null)
                rest = Buffer.Length;
            else
                rest = 0;
            idx = 0;

            if (FSocket != null)
            {
                while ((rest > 0) && (FSocket.State == TSBSocketState.ssConnected))
                {
                    if (FSocket.CanSend(50))
                    {
                        if ((FSocket.Send(Buffer, idx, rest, Owner.SocketTimeout, ref wbt) != 0) && (wbt == 0))
                        {
                            FSocket.Close(true);
                            break;
                        }
                        else
                        {
                            idx += wbt;
                            rest -= wbt;

                            FLastActivityTime = SBUtils.__Global.GetTickCount();
                        }
                    }
                    else
                        SBThreading.__Global.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Reads only if data is already waiting, since CanReceive(0) does not wait; otherwise
        /// Written stays 0. A read that returns 0 with nothing written force-closes the socket, and
        /// any other outcome refreshes the activity time.
        /// </summary>
        protected internal void DoSrvReceive(Object Sender, ref byte[] Buffer, int MaxSize, out int Written)
        {
            int result;

            Written = 0;
            if (FSocket.CanReceive(0))
            {
                result = FSocket.Receive(ref Buffer, MaxSize, Owner.SocketTimeout, ref Written);
                if ((result == 0) && (Written == 0))
                {
                    FSocket.Close(true);
                }
                else
                {
                    FLastActivityTime = SBUtils.__Global.GetTickCount();
                }
            }
        }

        protected internal void DoSrvOpen(Object Sender)
        {
            if (FOwner.FOnOpenConnection != null)
                FOwner.FOnOpenConnection(this);
        }

        protected internal void DoSrvClose(Object Sender, TSBCloseReason CloseReason)
        {
            // The socket is closed gracefully before the owner is notified, so the handler
            // receives a connection that is already closed.
            if ((FSocket != null) && (FSocket.State == TSBSocketState.ssConnected))
                FSocket.Close(false);

            if (FOwner.FOnCloseConnection != null)
                FOwner.FOnCloseConnection(this, CloseReason);
        }

        protected internal override void Cleanup()
        {
            base.Cleanup();
        }

        public TElTCPServerClientThread()
            : base(true)
        {
            FDisposeSocket = false;
            FSleepLen = 0;
        }

        public int SessionTimeout
        {
            get
            {
                return FSessionTimeout;
            }
            set
            {
                FSessionTimeout = value;
            }
        }

        public int HandshakeTimeout
        {
            get
            {
                return FHandshakeTimeout;
            }
            set
            {
                FHandshakeTimeout = value;
            }
        }

        public long ThreadId
        {
            get
            {
                return FThreadId;
            }
            set
            {
                FThreadId = value;
            }
        }

        public int SleepLen
        {
            get
            {
                return FSleepLen;
            }
            set
            {
                FSleepLen = value;
            }
        }

        public abstract bool Active();

        public abstract void Close(bool Forced);

        new public class MetaClass : TElCustomTCPServerThread.MetaClass
        {
            protected MetaClass() : base()
            {
            }

            /// <summary>
            /// Single shared instance built by the static constructor; GetMetaClass returns it.
            /// </summary>
            public static readonly MetaClass Instance;

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElTCPServerClientThread);
            }

            /// <summary>
            /// The class is abstract, so creating an instance through the metaclass always throws.
            /// </summary>
            public object @new()
            {
                throw new Exception("abstract method");
            }
        }


        public override TElThread.MetaClass GetMetaClass()
        {
            return TElTCPServerClientThread.MetaClass.Instance;
        }
    }
}
