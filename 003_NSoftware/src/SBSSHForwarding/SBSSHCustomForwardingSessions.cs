/*
 * Runs SSH port forwarding for three modes: remote, local and dynamic. A remote session opens each
 * auto-open tunnel when the SSH session connects. OpenTunnel builds a TElSSHRemoteTunnelState,
 * registers it in FStates and opens the SSH tunnel. The tunnel's callbacks then mark the state
 * active and turn each incoming tunnel connection into a TElSSHForwardedConnection that dials the
 * destination. TElSSHLPFListeningThread binds a local socket and hands accepted sockets to a local
 * forwarding session. TElSSHCombinedPortForwarding picks the session class from ForwardingType.
 * The shared lists and hand-off fields are guarded by FStatesCS, FCS, FConnListCS and FGuiCS.
 */
using System;

using SBConstants;
using SBRandom;
using SBTypes;
using SBSymbols;
using SBBaseClasses;
using SBUtils;
using SBMath;
using SBMD;
using SBX509;
using SBStrUtils;
using SBASN1Tree;
using SBASN1;
using SBConvert;
using SBSessionPool;
using SBEncryptedKeys;
using SBRSA;
using SBPEM;
using SBPKCS12;
using SBDSA;
using SBPKCS5;
using SBPGPKeys;
using SBSHA2;
using SBCrypto;
using SBCharsets;
using SBSHA1;
using SBSB1;
using SBUserAuth;
using SBRC4;
using SBSymmetricCrypto;
using SBEncoding;
using SBGCMCommon;
using SBGCM;
using SBChaCha;
using SBChaCha20Poly1305;
using SBECCCommon;
using SBECDSA;
using SBECNR;
using SBECDH;
using SBChannelAdapters;
using SBTLSCommon;
using SBSSLCommon;
using SBSSHTransport;
using SBSSHCommon;
using SBSSHKeys;
using SBSSHWillowAuthenticator;
using SBSFTPCommon;
using SBSFTPTypes;
using SBSecurityUtils;
using SBTLSClasses;
using SBHTTPCommon;
using SBTCPTLS;
using SBCAdES;
using SBSCEP;
using SBDateTime;
using SBHTTPFSProtocol;
using SBWebProxyHTTPPlugin;
using SBCPP;
using SBSSHWillowInternalClasses;
using SBSSHWillow;
using SBClientTCPTLSTransport;
using SBClientHTTPTunnelTransport;
using SBHTTP;
using SBOCSPCommon;
using SBOCSPClient;
using SBSCVPCommon;
using SBSCVPClient;
using SBASN1Types;
using SBTSPClient;
using SBSocket;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBSSHOpenSSHAuthenticator;
using SBSSHConstants;
using SBSSHPacketsProcessing;
using SBSSHCustomAuthenticationMethods;
using SBSSHClient;
using SBSSHDiffie;
using SBSSHServer;
using SBSSHBlowfishSChannel;
using SBSSHSChannel;
using SBSSHAuthenticationMethods;
using SBSSHKeyStorage;
using SBSSHConnectionConfigurations;
using SBSSHPwdAuthenticationMethods;
using SBSSHHostKeyAuthenticationMethods;
using SBSSHChannel;
using SBSSHPacketsConstructing;
using SBSSHKEXAlgorithms;
using SBSSHKeyerMD5;
using SBSSHKeyerSHA1;
using SBSSHKeyerSHA256;
using SBSSHKeyerSHA512;
using SBSSHCipherAES;
using SBSSHCipherAES128CBC;
using SBSSHCipherAES256CBC;
using SBSSHCipherTripleDES;
using SBSSHCompression;
using SBSSHCompZLIB;
using SBSSHCompBuiltin;
using SBSSHCompOpenSSH;
using SBSSHCipherAESCTR;
using SBSSHCipherCommon;
using SBSSHCipherAES128GCM;
using SBSSHCipherAES256GCM;
using SBSSHHMACCommon;
using SBSSHMACMD5;
using SBSSHMAC96;
using SBSSHMACSHA1EtM;
using SBSSHMACSHA256EtM;
using SBSSHMACSHA512EtM;
using SBSSHMACSHA1;
using SBSSHMACSHA256;
using SBSSHMACSHA512;
using SBSSHChannelSFTP;
using SBSSHSocketChannel;
using SBSSHShellChannel;
using SBSSHSFTPModule;
using SBSSHFTPHandlers;
using SBSSHSCPModule;
using SBSSHSCPHandlers;
using SBSSHShellModule;
using SBSSHShellHandlers;
using SBSSHCertificateStorage;
using SBSSHPlugin;
using SBSSHPluginClient;
using SBSSHPluginServer;
using SBSSHPluginSHA1;
using SBSSHPluginSHA256;
using SBSSHPluginSHA512;
using SBSSHPluginAES256ECB;
using SBSSHPluginAES256CTR;
using SBSSHPluginPAM;
using SBSSHForwardedConnection;
using SBSSHLocalForwardedConnection;
using SBSSHRemoteForwardedConnection;
using SBSSHForwardedFileInfo;
using SBSSHForwardedDirInfo;
using SBSSHSocket;
using SBSSHSCPModuleServer;
using SBSSHForwarding;
using SBThreading;
using SBAsyncMethods;
using SBSSHPipe;
using System.Runtime.InteropServices;
namespace SBSSHForwarding
{
    /// <summary>
    /// Session that asks the SSH server to listen on a port and relays each connection the server
    /// forwards back to a destination host and port reached from this side.
    /// </summary>
    public class TElSSHRemotePortForwardingSession : TElSSHForwardingSession
    {
        /// <summary>
        /// Runs for each new channel on a remote tunnel. It builds a forwarded connection, copies
        /// settings from the tunnel's forwarding definition and the sender tunnel, links it to the
        /// channel, lists it and starts it.
        /// </summary>
        private new void OnTunnelOpen(object Sender, TElSSHTunnelConnection TunnelConnection)
        {
            TElSSHRemotePortForwardingSession _ = this;
            TElSSHForwardedConnection conn = new TElSSHForwardedConnection(this);
            // The owner's keep-alive is the default. A non-zero tunnel value replaces it below:
            // owner 30 with tunnel 0 gives 30, owner 30 with tunnel 10 gives 10.
            conn.KeepAlivePeriod = FOwner.KeepAlivePeriod;
            // Finds the state registered for the sender tunnel, so the connection can inherit its
            // per-tunnel forwarding definition.
            conn.FTunnel = _.FindStateByTunnel(Sender as TElRemotePortForwardSSHTunnel).FFwdTunnel;
            if (conn.FTunnel != null)
            {
                conn.MaxCacheSize = conn.FTunnel.MaxCacheSize;
                conn.SocketReadBufSize = conn.FTunnel.SocketReadBufSize;
                conn.SocketWriteBufSize = conn.FTunnel.SocketWriteBufSize;
                if (conn.FTunnel.KeepAlivePeriod != 0)
                    conn.KeepAlivePeriod = conn.FTunnel.KeepAlivePeriod;
            }
            conn.FreeOnTerminate = true;
            conn.AutoAdjustPriority = FOwner.AutoAdjustPriority;
            // The connection opens its own socket to Host:Port, which is the tunnel's ToHost and
            // ToPort.
            conn.EstablishSocketConnection = true;
            conn.Host = (Sender as TElRemotePortForwardSSHTunnel).ToHost;
            conn.Port = (Sender as TElRemotePortForwardSSHTunnel).ToPort;
            conn.FBoundPort = (Sender as TElRemotePortForwardSSHTunnel).BoundPort;
            conn.FForwardedHost = (Sender as TElRemotePortForwardSSHTunnel).Host;
            conn.FForwardedPort = (Sender as TElRemotePortForwardSSHTunnel).Port;
            conn.FDestHost = (Sender as TElRemotePortForwardSSHTunnel).ToHost;
            conn.FDestPort = (Sender as TElRemotePortForwardSSHTunnel).ToPort;
            // TElSSHCombinedPortForwarding derives from the local forwarding class, not the remote
            // one. Its proxy flag therefore needs its own branch before the cast to
            // TElSSHRemotePortForwarding.
            if (FOwner is TElSSHCombinedPortForwarding)
                conn.UseOwnerProxySettings = (FOwner as TElSSHCombinedPortForwarding).UseProxySettingsForForwardedConnections;
            else
                conn.UseOwnerProxySettings = (FOwner as TElSSHRemotePortForwarding).UseProxySettingsForForwardedConnections;
            conn.Connection = TunnelConnection;
            // Storing the connection in the channel's Data lets OnTunnelClose and OnTunnelError
            // find it later.
            TunnelConnection.Data = conn;
            _.AddConnectionToList(conn);
            if (FOwner != null && FOwner.FIntercept != null)
                FOwner.FIntercept.ChannelOpen(conn);
            // Resumes the connection only after every field, the channel link and the list entry
            // are set.
            conn.Resume();
        }

        /// <summary>
        /// Detaches the forwarded connection from the channel before ending it. A later close event
        /// on the same channel then finds null and does nothing.
        /// </summary>
        private new void OnTunnelClose(object Sender, TElSSHTunnelConnection TunnelConnection)
        {
            TElSSHForwardedConnection conn = TunnelConnection.Data as TElSSHForwardedConnection;
            if (conn != null)
            {
                TunnelConnection.Data = null;
                conn.ConnClosed();
            }
        }

        /// <summary>
        /// Here the connection comes from the Data argument, not from a tunnel connection object.
        /// Any other value is ignored.
        /// </summary>
        private new void OnTunnelError(object Sender, int Error, object Data)
        {
            TElSSHForwardedConnection conn = Data as TElSSHForwardedConnection;
            if (conn != null)
                conn.ConnClosed();
        }

        /// <summary>
        /// Called when the server accepts the forwarding request. It marks the state active, which
        /// InternalCloseTunnel checks before sending a close. It then reports the port the server
        /// bound.
        /// </summary>
        private void OnTunnelSetupSucceeded(object Sender)
        {
            TElSSHRemotePortForwardingSession _ = this;
            TElSSHTunnelState state = _.FindStateByTunnel(Sender as TElRemotePortForwardSSHTunnel);
            if (state != null)
            {
                state.FActive = true;
                if (state.FFwdTunnel != null)
                    state.FFwdTunnel.DoTunnelOpened((Sender as TElRemotePortForwardSSHTunnel).BoundPort);

                if (FOwner != null && FOwner.FOnTunnelOpen != null)
                {
                    // FGuiCS keeps FLastFwdTunnel fixed until the synchronized open handler has
                    // read it. Without it, a concurrent open or close notification could overwrite
                    // the field first.
                    FGuiCS.Acquire();
                    try
                    {
                        FLastFwdTunnel = state.FFwdTunnel;
                        _.DoSynchronize(DoTunnelOpenSync);
                    }
                    finally
                    {
                        FGuiCS.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Called when the server refuses the forwarding request. The state stays inactive and a
        /// non-fatal error with code 502 is reported through the client error path.
        /// </summary>
        private void OnTunnelSetupFailed(object Sender)
        {
            TElSSHRemotePortForwardingSession _ = this;
            TElSSHTunnelState state = _.FindStateByTunnel(Sender as TElRemotePortForwardSSHTunnel);
            if (state != null)
            {
                state.FActive = false;
                _.OnClientNonFatalError(this, 502);
                FNonFatalError = false;
            }
        }

        /// <summary>
        /// Scans FStates linearly under FStatesCS and returns null when no state holds this tunnel.
        /// Each entry is treated as a TElSSHRemoteTunnelState, the type OpenTunnel adds.
        /// </summary>
        private TElSSHTunnelState FindStateByTunnel(TElRemotePortForwardSSHTunnel Tunnel)
        {
            TElSSHTunnelState result = null;
            FStatesCS.Acquire();
            try
            {
                for (int i = 0, stop = FStates.Count - 1; i <= stop; i++)
                    if ((FStates[i] as TElSSHRemoteTunnelState).FTunnel == Tunnel)
                    {
                        result = FStates[i] as TElSSHRemoteTunnelState;
                        break;
                    }
            }
            finally
            {
                FStatesCS.Release();
            }
            return result;
        } // FindStateByTunnel

        /// <summary>
        /// The handlers are hooked and the state is added to FStates before Open is called. This
        /// lets the setup callbacks that Open may trigger find the state through FindStateByTunnel.
        /// </summary>
        protected internal override void OpenTunnel(TElSSHForwardingTunnel Tunnel)
        {
            TElSSHRemoteTunnelState state = new TElSSHRemoteTunnelState(Tunnel);
            state.FTunnel.TunnelList = FTunnelList;
            state.FTunnel.OnOpen += OnTunnelOpen;
            state.FTunnel.OnClose += OnTunnelClose;
            state.FTunnel.OnError += OnTunnelError;
            state.FTunnel.OnSetupSucceeded += OnTunnelSetupSucceeded;
            state.FTunnel.OnSetupFailed += OnTunnelSetupFailed;
            state.Import(Tunnel);
            // FStatesCS is released before FCS is taken, so the two locks are never held together
            // here.
            FStatesCS.Acquire();
            try
            {
                FStates.Add(state);
            }
            finally
            {
                FStatesCS.Release();
            }
            FCS.Acquire();
            try
            {
                // FCS serializes tunnel open and close requests on the SSH connection.
                state.FTunnel.Open(null);
            }
            finally
            {
                FCS.Release();
            }
        }

        /// <summary>
        /// Sends a close to the server only when setup succeeded and the owner is still active.
        /// Every channel of the tunnel is closed either way. Afterwards the owner's close event and
        /// the forwarding definition are notified, outside FCS.
        /// </summary>
        protected internal override void InternalCloseTunnel( TElSSHTunnelState State)
        {
            TElSSHRemotePortForwardingSession _ = this;
            TElSSHRemoteTunnelState state = State as TElSSHRemoteTunnelState;
            FCS.Acquire();
            try
            {
                if (state.FActive && FOwner != null && FOwner.Active)
                    state.FTunnel.Close();

                // Walks the channels by index and closes each one with Close(false).
                for (int i = 0, stop = state.FTunnel.ConnectionCount - 1; i <= stop; i++)
                    state.FTunnel[i].Close(false);
            }
            finally
            {
                FCS.Release();
            }

            if (FOwner != null && FOwner.FOnTunnelClose != null)
            {
                FGuiCS.Acquire();
                try
                {
                    // FLastFwdTunnel is read by the synchronized close handler. FGuiCS keeps it
                    // stable until DoTunnelCloseSync returns.
                    FLastFwdTunnel = State.FFwdTunnel;
                    _.DoSynchronize(DoTunnelCloseSync);
                }
                finally
                {
                    FGuiCS.Release();
                }
            }

            if (State.FFwdTunnel != null)
                State.FFwdTunnel.DoTunnelClosed();
        } // InternalCloseTunnel

        /// <summary>
        /// Initialize, FinalizeSession, BeforeConnecting and SocketDisconnected do nothing for
        /// remote forwarding.
        /// </summary>
        protected override void Initialize()
        {

        }

        protected override void FinalizeSession()
        {

        }

        protected override void BeforeConnecting()
        {

        }

        /// <summary>
        /// Only tunnels flagged AutoOpen are requested once the SSH session is up. Other tunnels
        /// stay closed here.
        /// </summary>
        protected override void SessionConnected()
        {
            for (int i = 0, stop = FOwner.TunnelCount - 1; i <= stop; i++)
                if (FOwner.get_Tunnels(i).AutoOpen)
                    OpenTunnel(FOwner.get_Tunnels(i));
        }

        /// <summary>
        /// First starts termination of every forwarded connection under FConnListCS, passing
        /// FFlushCachedData. Then it closes and frees each tunnel state and empties FStates.
        /// </summary>
        protected override void SessionDisconnected()
        {
            FConnListCS.Acquire();
            try
            {
                for (int i = 0, stop = FConnections.Count - 1; i <= stop; i++)
                    (FConnections[i] as TElSSHForwardedConnection).StartTermination(FFlushCachedData);
            }
            finally
            {
                FConnListCS.Release();
            }

            // InternalCloseTunnel takes FCS and FGuiCS while FStatesCS is still held here.
            FStatesCS.Acquire();
            try
            {
                for (int i = 0, stop = FStates.Count - 1; i <= stop; i++)
                {
                    TElSSHTunnelState b = FStates[i] as TElSSHTunnelState;
                    InternalCloseTunnel(b);
                    object obj = b;
                    // FreeAndNil works on an object reference, so the state goes through a local
                    // object and is cast back. The list is cleared as a whole after the loop.
                    SBUtils.__Global.FreeAndNil(ref obj);
                    b = (TElSSHTunnelState)obj;
                }
                FStates.Clear();
            }
            finally
            {
                FStatesCS.Release();
            }
        }

        protected override void SocketDisconnected()
        {

        }

        /// <summary>
        /// Class reference for this session type. It holds one static instance and creates sessions
        /// either by owner or by CreateSuspended.
        /// </summary>
        public class MetaClass : TElSSHForwardingSession.MetaClass
        {
            public static readonly TElSSHRemotePortForwardingSession.MetaClass Instance;

            protected MetaClass() : base() { }
            static MetaClass()
            {
                Instance = new TElSSHRemotePortForwardingSession.MetaClass();
            }
            public override System.Type ActualType()
            {
                return typeof(TElSSHRemotePortForwardingSession);
            } // ActualType

            public override object @new(TElSSHCustomForwarding Owner)
            {
                return new TElSSHRemotePortForwardingSession(Owner);
            }
            public override object @new(bool CreateSuspended)
            {
                return new TElSSHRemotePortForwardingSession(CreateSuspended);
            }
        } // MetaClass

        public TElSSHRemotePortForwardingSession(TElSSHCustomForwarding Owner) : base(Owner)
        {
        }
        public TElSSHRemotePortForwardingSession(bool CreateSuspended) : base(CreateSuspended)
        {
        }
        /// <summary>
        /// Returns the shared MetaClass singleton. Code holding only a TElThread can use it to
        /// create more sessions of this exact type.
        /// </summary>
        public override TElThread.MetaClass GetMetaClass()
        {
            return TElSSHRemotePortForwardingSession.MetaClass.Instance;
        } // GetMetaClass
    }

    /// <summary>
    /// Thread that binds and listens on a local address for local or dynamic forwarding. Each
    /// accepted socket it does not reject goes to its OnAccept handler.
    /// </summary>
    public class TElSSHLPFListeningThread : TElThread, IDisposable, IElDisposalTarget
    {
        internal TElSocket FSocket;
        internal string FAddress;
        internal int FPort;
        internal TSBSSHLPFAcceptEvent FOnAccept;
        internal TNotifyEvent FOnListeningStarted;
        internal TElSSHForwardingSession FOwner;
        internal bool FListeningStarted;
        /// <summary>
        /// The port actually bound. It differs from FPort when FPort is 0 and the system picks the
        /// port.
        /// </summary>
        internal int FBoundPort;
        internal TElSSHTunnelState FState;
        internal bool FUseIPv6;
        /// <summary>
        /// FUseIPv6 is the requested setting. FUsingIPv6 records what the socket really used after
        /// binding.
        /// </summary>
        internal bool FUsingIPv6;
        internal TElDisposalHelper FDisposalHelper = new TElDisposalHelper();

        /// <summary>
        /// Binds and listens, then loops on Accept until Terminated is set. The outer finally
        /// always tells the owning session that the thread has ended, including after a failed
        /// bind.
        /// </summary>
        protected override void Execute()
        {
            TElSSHLPFListeningThread _ = this;
            try
            {
                FSocket.ListenBinding.LocalIntfAddress = FAddress;
                FSocket.ListenBinding.Port = FPort;
                FSocket.UseIPv6 = FUseIPv6;
                try
                {
                    if (FSocket.Bind() != 0)
                        throw new EElSSHForwardingError("Failed to bind server socket");
                    if (FSocket.Listen() != 0)
                        throw new EElSSHForwardingError("Failed to bind server socket");
                    // Port 0 asks for any free port, so the real one is read back from the socket.
                    // For example, a request for 0 may give 50123, which becomes FBoundPort.
                    if (FPort == 0)
                        FBoundPort = FSocket.BoundPort;
                    else
                        FBoundPort = FPort;
                    FUsingIPv6 = FSocket.UsingIPv6;
                }
                catch (Exception E)
                {
                    // When DefaultExceptionHandler returns true the exception is rethrown.
                    // Otherwise the owner gets non-fatal error code 24578 and the thread ends
                    // without listening.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                    if (FOwner != null)
                    {
                        FOwner.FLastNonFatalError = 24578;
                        FOwner.FNonFatalError = true;
                    }
                    _.Terminate();
                    return;
                }
                // OnListeningStarted fires before FListeningStarted is set, so the flag is still
                // false during that callback.
                if (FOnListeningStarted != null)
                    FOnListeningStarted(this);
                FListeningStarted = true;
                try
                {
                    try
                    {
                        TElSocket sock;
                        while (!_.Terminated)
                        {
                            sock = null;
                            // Accept waits with a timeout of 2000, so the loop wakes up regularly
                            // to check Terminated even when no client connects.
                            FSocket.Accept(2000, ref sock);
                            if (sock != null && FOnAccept != null)
                            {
                                // shouldAccept set to true means the socket is rejected and
                                // closed. Left false, the socket is handed to FOnAccept.
                                bool shouldAccept = false;
                                if (FOwner != null && FOwner.FOwner != null)
                                {
                                    if (FOwner.FOwner.FIntercept != null)
                                        FOwner.FOwner.FIntercept.Accept(sock, ref shouldAccept);
                                    // The owner's OnAccept is asked only if the intercept did not
                                    // already reject the socket.
                                    if (!shouldAccept && FOwner.FOwner is TElSSHLocalPortForwarding && (FOwner.FOwner as TElSSHLocalPortForwarding).FOnAccept != null)
                                        (FOwner.FOwner as TElSSHLocalPortForwarding).FOnAccept(FOwner.FOwner, sock, ref shouldAccept);
                                }
                                if (1u - SBUtils.__Global.GetTimeLen() != 0u && !__Global.TickCounter())
                                    shouldAccept = true;
                                if (!shouldAccept)
                                    FOnAccept(this, sock);
                                else
                                    try
                                    {
                                        sock.Close(true);
                                    }
                                    catch (Exception E)
                                    {
                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                            throw;
                                    }
                            }
                        }
                    }
                    finally
                    {
                        // The listening socket is closed however the accept loop ends.
                        FSocket.Close(true);
                    }
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                }
            }
            finally
            {
                if (FOwner != null)
                    (FOwner as TElSSHLocalPortForwardingSession).OnServerThreadTerminate(this);
            }
        }

        /// <summary>
        /// Always creates the thread suspended. It only stores the binding settings; the socket is
        /// bound later in Execute.
        /// </summary>
        public TElSSHLPFListeningThread(TElSSHForwardingSession Owner, string Address, int Port, bool UseIPv6) : base(true)
        {
            FOwner = Owner;
            FAddress = Address;
            FPort = Port;
            FUseIPv6 = UseIPv6;
            FSocket = new TElSocket();
            FSocket.SocketType = 0;
        }

        /// <summary>
        /// Always creates the thread suspended, whatever CreateSuspended is. This constructor
        /// leaves the address and port unset.
        /// </summary>
        public TElSSHLPFListeningThread(bool CreateSuspended) : base(true)
        {
            FOwner = null;
            FSocket = new TElSocket();
            FSocket.SocketType = 0;
            FListeningStarted = false;
        }

        /// <summary>
        /// Frees the socket and sets the field to null through a local object reference.
        /// </summary>
        public virtual void Destroy()
        {
            object obj = FSocket;
            SBUtils.__Global.FreeAndNil(ref obj);
            FSocket = (TElSocket)obj;
        }

        public void Dispose()
        {
            FDisposalHelper.DisposeOfMe(this, true);
        }

        /// <summary>
        /// Delegate accessors combine and remove handlers on FOnAccept, so several handlers can be
        /// attached.
        /// </summary>
        public event TSBSSHLPFAcceptEvent OnAccept
        {
            add
            {
                FOnAccept = System.Delegate.Combine(FOnAccept, value) as TSBSSHLPFAcceptEvent;
            }
            remove
            {
                FOnAccept = System.Delegate.Remove(FOnAccept, value) as TSBSSHLPFAcceptEvent;
            }
        }

        public event TNotifyEvent OnListeningStarted
        {
            add
            {
                FOnListeningStarted = System.Delegate.Combine(FOnListeningStarted, value) as TNotifyEvent;
            }
            remove
            {
                FOnListeningStarted = System.Delegate.Remove(FOnListeningStarted, value) as TNotifyEvent;
            }
        }

        /// <summary>
        /// Class reference for the listening thread, with a factory taking the same arguments as
        /// the main constructor.
        /// </summary>
        public class MetaClass : TElThread.MetaClass
        {
            public static readonly TElSSHLPFListeningThread.MetaClass Instance;

            protected MetaClass() : base() { }
            static MetaClass()
            {
                Instance = new TElSSHLPFListeningThread.MetaClass();
            }
            public override System.Type ActualType()
            {
                return typeof(TElSSHLPFListeningThread);
            } // ActualType

            public object @new(TElSSHForwardingSession Owner, string Address, int Port, bool UseIPv6)
            {
                return new TElSSHLPFListeningThread(Owner, Address, Port, UseIPv6);
            }

            public override object @new(bool CreateSuspended)
            {
                return new TElSSHLPFListeningThread(CreateSuspended);
            }
        } // MetaClass
        public override TElThread.MetaClass GetMetaClass()
        {
            return TElSSHLPFListeningThread.MetaClass.Instance;
        } // GetMetaClass
    }

    /// <summary>
    /// Per-tunnel state for local forwarding. It pairs the SSH tunnel object with the listening
    /// thread that accepts local clients.
    /// </summary>
    public class TElSSHLocalTunnelState : TElSSHTunnelState
    {
        protected internal TElLocalPortForwardSSHTunnel FTunnel;
        protected internal TElSSHLPFListeningThread FThread;

        /// <summary>
        /// Copies the base fields, then the forwarded port and destination into the SSH tunnel
        /// object. No bind host is copied here; the listening thread holds that address.
        /// </summary>
        protected internal override void Import(TElSSHForwardingTunnel Tunnel)
        {
            base.Import(Tunnel);
            FTunnel.Port = Tunnel.FForwardedPort;
            FTunnel.ToHost = Tunnel.FDestHost;
            FTunnel.ToPort = Tunnel.FDestPort;
        }

        /// <summary>
        /// The tunnel object is created with a null owner. Import must run before use to give it a
        /// port and destination.
        /// </summary>
        public TElSSHLocalTunnelState(TElSSHForwardingTunnel Tunnel)
            :base(Tunnel)
        {
            FTunnel = new TElLocalPortForwardSSHTunnel(null);
        }

        /// <summary>
        /// Frees the owned tunnel object before the base state is torn down.
        /// </summary>
        public override void Destroy()
        {
            object obj = FTunnel;
            SBUtils.__Global.FreeAndNil(ref obj);
            FTunnel = (TElLocalPortForwardSSHTunnel)obj;
            base.Destroy();
        }
    }

    /// <summary>
    /// Per-tunnel state for remote forwarding, owning the SSH tunnel that carries the server-side
    /// listen request.
    /// </summary>
    public class TElSSHRemoteTunnelState : TElSSHTunnelState
    {
        protected internal TElRemotePortForwardSSHTunnel FTunnel;

        /// <summary>
        /// Host and Port name where the server should listen. ToHost and ToPort name where
        /// forwarded connections are dialled from this side.
        /// </summary>
        protected internal override void Import(TElSSHForwardingTunnel Tunnel)
        {
            base.Import(Tunnel);
            FTunnel.Host = Tunnel.FForwardedHost;
            FTunnel.Port = Tunnel.FForwardedPort;
            FTunnel.ToHost = Tunnel.FDestHost;
            FTunnel.ToPort = Tunnel.FDestPort;
            FTunnel.UseDefaultBindAddress = Tunnel.UseDefaultBindAddress;
        }

        /// <summary>
        /// Creates the tunnel object with a null owner. OpenTunnel then sets its TunnelList,
        /// handlers and imported values before opening it.
        /// </summary>
        public TElSSHRemoteTunnelState( TElSSHForwardingTunnel Tunnel) : base(Tunnel)
        {
            FTunnel = new TElRemotePortForwardSSHTunnel(null);
        }

        public override void Destroy()
        {
            object obj = FTunnel;
            SBUtils.__Global.FreeAndNil(ref obj);
            FTunnel = (TElRemotePortForwardSSHTunnel)obj;
            base.Destroy();
        }
    }

    /// <summary>
    /// Forwarding component that can act as local, dynamic or remote forwarding, chosen by
    /// ForwardingType when a session is created.
    /// </summary>
    [PopulateAsyncMethods(false)]
    public class TElSSHCombinedPortForwarding : TElSSHLocalPortForwarding
    {
        private bool FUseProxySettingsForForwardedConnections;
        private TSBSSHForwardingType FForwardingType;

        /// <summary>
        /// Dynamic and local modes share the local session class. They differ only in the
        /// UseDynamicForwarding flag written to every tunnel each time a session is created, so
        /// that flag follows the current ForwardingType. Any other value throws.
        /// </summary>
        protected internal override TElSSHForwardingSession CreateSession()
        {
            TElSSHCombinedPortForwarding _ = this;
            switch (FForwardingType)
            {
                case TSBSSHForwardingType.sftDynamic:
                    for (int i = 0, stop = _.GetTunnelCount() - 1; i <= stop; i++)
                        _.get_Tunnels(i).UseDynamicForwarding = true;
                    return new TElSSHLocalPortForwardingSession(this);
                case TSBSSHForwardingType.sftLocal:
                    for (int i = 0, stop = _.GetTunnelCount() - 1; i <= stop; i++)
                        _.get_Tunnels(i).UseDynamicForwarding = false;
                    return new TElSSHLocalPortForwardingSession(this);
                case TSBSSHForwardingType.sftRemote:
                    return new TElSSHRemotePortForwardingSession(this);
                default:
                    throw new EElSSHForwardingError("Unsupported forwarding type");
            }
        }
        /// <summary>
        /// Reading this setting adds a default tunnel when the list is empty. Only the first
        /// tunnel's value is returned.
        /// </summary>
        new protected internal bool GetUseDefaultBindAddress()
        {
            if (FTunnels.Count == 0)
                FTunnels.Add(new TElSSHForwardingTunnel(this));
            bool result = (FTunnels[0] as TElSSHForwardingTunnel).UseDefaultBindAddress;
            return result;
        }
        /// <summary>
        /// Like the getter, it creates a first tunnel if none exists and changes only that tunnel.
        /// </summary>
        new protected internal void SetUseDefaultBindAddress(bool Value)
        {
            if (FTunnels.Count == 0)
                FTunnels.Add(new TElSSHForwardingTunnel(this));
            (FTunnels[0] as TElSSHForwardingTunnel).UseDefaultBindAddress = Value;
        }
        /// <summary>
        /// Defaults to local forwarding with no proxy settings for forwarded connections.
        /// </summary>
        public TElSSHCombinedPortForwarding() : base()
        {
            FUseProxySettingsForForwardedConnections = false;
            FForwardingType = TSBSSHForwardingType.sftLocal;
        }
        public override bool DestUsingIPv6 
        {
            get
            {
                TElSSHCombinedPortForwarding _ = this;
                return _.GetDestUsingIPv6();
            }
        }
        public override bool DestUseIPv6 
        {
            get
            {
                TElSSHCombinedPortForwarding _ = this;
                return _.GetDestUseIPv6();
            }
            set
            {
                TElSSHCombinedPortForwarding _ = this;
                _.SetDestUseIPv6(value);
            }
        }
        new public bool UseDefaultBindAddress 
        {
            get
            {
                TElSSHCombinedPortForwarding _ = this;
                return _.GetUseDefaultBindAddress();
            }
            set
            {
                TElSSHCombinedPortForwarding _ = this;
                _.SetUseDefaultBindAddress(value);
            }
        }
        /// <summary>
        /// For remote mode, the session's OnTunnelOpen reads this flag for each forwarded
        /// connection it starts.
        /// </summary>
        public bool UseProxySettingsForForwardedConnections
        {
            get
            {
                return FUseProxySettingsForForwardedConnections;
            }
            set
            {
                FUseProxySettingsForForwardedConnections = value;
            }
        }
        public TSBSSHForwardingType ForwardingType
        {
            get
            {
                return FForwardingType;
            }
            set
            {
                FForwardingType = value;
            }
        }
    }
}
