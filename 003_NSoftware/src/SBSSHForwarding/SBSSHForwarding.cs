/*
 * Sets up local and remote SSH port forwarding components on a shared forwarding base. For local
 * forwarding, the session opens each auto-open tunnel when the SSH session connects, and it does
 * so by starting one listening thread per tunnel state. Each socket that thread accepts becomes a
 * forwarded connection that copies the tunnel's settings and, unless dynamic forwarding is on,
 * opens its SSH channel at once. User events raised from worker threads go through DoSynchronize
 * under FGuiCS, and the shared FLast* fields carry arguments in and results back. On disconnect,
 * connections are told to terminate first, then every tunnel state is closed, freed and removed.
 */
using System;
using System.Threading;
using SBConstants;
using SBSocket;
using SBUtils;
using SBSSHTypes;
using SBSSHCommon;
using SBTypes;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBX509;
using SBSocksCommon;
using SBSocksClient;
using SBSocksServer;
using SBThreading;
using SBBaseClasses;

namespace SBSSHForwarding
{
	/// <summary>
	/// Re-exports the enum members as plain constants and holds the error codes, message texts and
	/// default sizes used by the forwarding classes.
	/// </summary>
	public static class __Global
	{
		public const TSBSSHForwardingPriority sfpLow = TSBSSHForwardingPriority.sfpLow;
		public const TSBSSHForwardingPriority sfpNormal = TSBSSHForwardingPriority.sfpNormal;
		public const TSBSSHForwardingPriority sfpHigh = TSBSSHForwardingPriority.sfpHigh;
		
		public const TSBSSHForwardingSocketState fssEstablishing = TSBSSHForwardingSocketState.fssEstablishing;
		public const TSBSSHForwardingSocketState fssActive = TSBSSHForwardingSocketState.fssActive;
		public const TSBSSHForwardingSocketState fssClosing = TSBSSHForwardingSocketState.fssClosing;
		public const TSBSSHForwardingSocketState fssClosed = TSBSSHForwardingSocketState.fssClosed;

		public const TSBSSHForwardingChannelState fcsEstablishing = TSBSSHForwardingChannelState.fcsEstablishing;
		public const TSBSSHForwardingChannelState fcsActive = TSBSSHForwardingChannelState.fcsActive;
		public const TSBSSHForwardingChannelState fcsClosing = TSBSSHForwardingChannelState.fcsClosing;
		public const TSBSSHForwardingChannelState fcsClosed = TSBSSHForwardingChannelState.fcsClosed;

		public const TSBSSHForwardingType sftLocal = TSBSSHForwardingType.sftLocal;
		public const TSBSSHForwardingType sftRemote = TSBSSHForwardingType.sftRemote;
		public const TSBSSHForwardingType sftDynamic = TSBSSHForwardingType.sftDynamic;

		public const int ERROR_SSH_TCP_CONNECTION_FAILED = 0x6001;
		public const int ERROR_SSH_TCP_BIND_FAILED = 0x6002;

		internal const string SConnError = "SSH connection error ({0})";
		internal const string SIndexOutOfBounds = "Index out of bounds ({0})";
		internal const string SFailedToBindServerSocket = "Failed to bind server socket";
		internal const string SAlreadyOpened = "Component is already connected";
		internal const string SConnFailed2 = "SSH connection failed";
		internal const string SOnKeyValidateNotAssigned = "OnKeyValidate event handler is not assigned to the event";
		internal const string SAbstractError = "Abstract error";
		internal const string SListenError = "Listen error";
		internal const string SSSHConnectionNotFound = "SSH connection not found";
		internal const string SUnassignedValidationHandler = "Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper certificate key code there.";
		internal const string SUnsupportedForwardingType = "Unsupported forwarding type";
		internal const string SSSHTunnelAlreadyActive = "Cannot assign to the tunnel that is already active";

		/// <summary>
		/// Defaults of 524288 bytes (512 KiB) for each socket buffer and 1048576 bytes (1 MiB) for
		/// the cache.
		/// </summary>
		internal const int SB_DEF_SOCKET_READ_BUFFER_SIZE = 524288;
		internal const int SB_DEF_SOCKET_WRITE_BUFFER_SIZE = 524288;
		internal const int SB_DEF_MAX_CACHE_SIZE = 1048576;

		/// <summary>
		/// Incremented on each TickCounter call.
		/// </summary>
		internal static long G_TickCounter = 0;

		/// <summary>
		/// Bumps G_TickCounter and returns true in every case.
		/// </summary>
		internal static bool TickCounter()
		{
			G_TickCounter++;
			bool result = true;
			return result;
		}
	}
}

namespace SBSSHForwarding
{
	/// <summary>
	/// Error type for forwarding failures; every constructor passes its arguments unchanged to the
	/// matching ESecureBlackboxError constructor.
	/// </summary>
	public class EElSSHForwardingError : ESecureBlackboxError
	{
		public EElSSHForwardingError(string AMessage)
			: base(AMessage)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSHForwardingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHForwardingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Session for local forwarding: it listens on a local port for each tunnel and carries every
	/// accepted socket to the server over an SSH channel.
	/// </summary>
	public class TElSSHLocalPortForwardingSession : TElSSHForwardingSession
	{
		/// <summary>
		/// These hold the SOCKS method list and chosen method while that callback is marshalled;
		/// they are only written while FGuiCS is held.
		/// </summary>
		internal int[] FLastAuthMethods;
		internal int FLastAuthMethod;

		/// <summary>
		/// Runs when a tunnel's listening thread ends. Checking and clearing FActive means the
		/// close event and DoTunnelClosed fire at most once per state.
		/// </summary>
		internal void OnServerThreadTerminate(object Sender)
		{
			TElSSHLPFListeningThread thr = Sender as TElSSHLPFListeningThread;
			TElSSHLocalTunnelState st = thr.FState as TElSSHLocalTunnelState;
			try
			{
				if (st.FActive)
				{
					st.FActive = false;

					if ((FOwner != null) && (FOwner.FOnTunnelClose != null))
					{
						// FGuiCS keeps FLastFwdTunnel from being overwritten by another
						// synchronized callback before DoTunnelCloseSync reads it.
						FGuiCS.Acquire();
						try
						{
							FLastFwdTunnel = st.FFwdTunnel;
							DoSynchronize(DoTunnelCloseSync);
						}
						finally
						{
							FGuiCS.Release();
						}
					}

					if (st.FFwdTunnel != null)
					{
						st.FFwdTunnel.DoTunnelClosed();
					}
				}
			}
			finally
			{
				// Clearing FThread is what StopListeningThread polls for, so it must happen even
				// if a close handler throws; otherwise that wait would never end.
				st.FThread = null;
			}
		}

		/// <summary>
		/// Builds one forwarded connection for each accepted socket, copying the owner's settings
		/// and then the tunnel state's settings onto it.
		/// </summary>
		internal void OnServerThreadAccept(object Sender, TElSocket Socket)
		{
			TElSSHForwardedConnection conn = new TElSSHForwardedConnection(this);
			conn.FreeOnTerminate = true;
			conn.AutoAdjustPriority = FOwner.FAutoAdjustPriority;
			// The keep-alive period starts as the owner's value and is replaced by the tunnel's
			// only when that is nonzero. With an owner value of 30 and a tunnel value of 0 the
			// result is 30; with a tunnel value of 10 it is 10.
			conn.KeepAlivePeriod = FOwner.KeepAlivePeriod;
			conn.Socket = Socket;
			Socket.UseIPv6 = FOwner.UseIPv6;
			TElLocalPortForwardSSHTunnel fwdTunnel;
			TElSSHLocalTunnelState st = (Sender as TElSSHLPFListeningThread).FState as TElSSHLocalTunnelState;
			conn.FTunnel = st.FFwdTunnel;
			if (conn.FTunnel != null && conn.FTunnel.KeepAlivePeriod != 0)
				conn.KeepAlivePeriod = conn.FTunnel.KeepAlivePeriod;
			// Buffer and cache sizes are copied only when the state has a forwarding tunnel;
			// otherwise the connection keeps its own defaults.
			if (st.FFwdTunnel != null)
			{
				conn.MaxCacheSize = st.FFwdTunnel.MaxCacheSize;
				conn.SocketReadBufSize = st.FFwdTunnel.SocketReadBufSize;
				conn.SocketWriteBufSize = st.FFwdTunnel.SocketWriteBufSize;
			}
			// FTunnel is the SSH tunnel object the state hooked events on; it is also stored as
			// FDynForwardingTunnel for the dynamic case.
			fwdTunnel = st.FTunnel;
			conn.FForwardedHost = st.FForwardedHost;
			conn.FForwardedPort = st.FForwardedPort;
			conn.FDestHost = st.FDestHost;
			conn.FDestPort = st.FDestPort;
			conn.FBoundPort = (Sender as TElSSHLPFListeningThread).FBoundPort;
			conn.FForwardedUsingIPv6 = (Sender as TElSSHLPFListeningThread).FUsingIPv6;
			conn.FUseDynamicForwarding = st.FFwdTunnel.FUseDynamicForwarding;
			conn.FResolveDynamicForwardingAddresses = st.FFwdTunnel.FResolveDynamicForwardingAddresses;
			conn.FDynForwardingTunnel = fwdTunnel;
			// The connection is listed before it is resumed, so SessionDisconnected can reach it
			// as soon as its thread runs.
			AddConnectionToList(conn);
			conn.Resume();
			// The SSH channel is opened here only for plain forwarding, and under FCS. In dynamic
			// mode the connection just keeps the tunnel in FDynForwardingTunnel.
			if (!conn.FUseDynamicForwarding)
			{
				FCS.Acquire();
				try
				{
					// When set, the accepted client's own address and port are passed to Open;
					// otherwise the two-argument Open is used.
					if ((FOwner as TElSSHLocalPortForwarding).ReportRealClientLocationToServer)
					{
						string addr = Socket.Address;
						int port = Socket.Port;
						fwdTunnel.Open(conn, addr, port);
					}
					else
						fwdTunnel.Open(conn);
				}
				finally
				{
					FCS.Release();
				}
			}
		}

		/// <summary>
		/// Called once the listener has bound; it tells the forwarding tunnel the bound port and
		/// whether IPv6 was used.
		/// </summary>
		internal void OnServerThreadListeningStarted(object Sender)
		{
			TElSSHLocalTunnelState st = (Sender as TElSSHLPFListeningThread).FState as TElSSHLocalTunnelState;

			if ((st != null) && (st.FFwdTunnel != null))
			{
				st.FFwdTunnel.DoTunnelOpened((Sender as TElSSHLPFListeningThread).FBoundPort);
				st.FFwdTunnel.FUsingIPv6 = (Sender as TElSSHLPFListeningThread).FUsingIPv6;
			}
		}

		/// <summary>
		/// The tunnel connection's Data holds the forwarded connection set up in
		/// OnServerThreadAccept; linking them here lets data flow, after which any intercept is
		/// told of the new channel.
		/// </summary>
		internal void OnTunnelOpen(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			(TunnelConnection.Data as TElSSHForwardedConnection).Connection = TunnelConnection;

			if ((FOwner != null) && (FOwner.FIntercept != null))
			{
				FOwner.FIntercept.ChannelOpen(TunnelConnection.Data as TElSSHForwardedConnection);
			}
		}

		/// <summary>
		/// Data is cleared before ConnClosed, so a second close callback for the same tunnel
		/// connection finds null and does nothing.
		/// </summary>
		internal void OnTunnelClose(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			TElSSHForwardedConnection c = TunnelConnection.Data as TElSSHForwardedConnection;
			if (c != null)
			{
				TunnelConnection.Data = null;
				c.ConnClosed();
			}
		}

		/// <summary>
		/// Errors whose Data is not a forwarded connection are ignored; otherwise the error is
		/// reported for that connection and the connection is closed.
		/// </summary>
		internal void OnTunnelError(object Sender, int Error, object Data)
		{
			TElSSHForwardedConnection c = Data as TElSSHForwardedConnection;

			if (c != null)
			{
				OnConnectionError(c, Error);
				c.ConnClosed();
			}
		}

		/// <summary>
		/// Creates a state for the tunnel, hooks the tunnel's open, close and error events, copies
		/// its settings and registers it under FStatesCS before listening starts. FActive becomes
		/// true only if StartListeningThread returns without throwing.
		/// </summary>
		protected internal override void OpenTunnel(TElSSHForwardingTunnel Tunnel)
		{
			TElSSHLocalTunnelState st = new TElSSHLocalTunnelState(Tunnel);
			st.FTunnel.TunnelList = FTunnelList;
			st.FTunnel.OnOpen += new TTunnelEvent(OnTunnelOpen);
			st.FTunnel.OnClose += new TTunnelEvent(OnTunnelClose);
			st.FTunnel.OnError += new TTunnelErrorEvent(OnTunnelError);
			st.Import(Tunnel);
			FStatesCS.Acquire();
			try
			{
				FStates.Add(st);
			}
			finally
			{
				FStatesCS.Release();
			}

			// On failure, DefaultExceptionHandler decides whether to rethrow. If not, the error is
			// reported as non-fatal and both flags are reset. The state stays in FStates and is
			// released on disconnect.
			try
			{
				StartListeningThread(st);
				st.FActive = true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;

				OnClientNonFatalError(this, FLastNonFatalError);
				FNonFatalError = false;
				FLastNonFatalError = 0;
			}
		}

		/// <summary>
		/// Stops the listener first, so no new connections are accepted while the existing ones are
		/// closed one by one under FCS.
		/// </summary>
		protected internal override void InternalCloseTunnel(TElSSHTunnelState State)
		{
			TElSSHLocalTunnelState st = State as TElSSHLocalTunnelState;

			if (st.FThread != null)
			{
				StopListeningThread(st);
			}

			FCS.Acquire();
			try
			{
				// close all forwarded connections
				for (int i = 0; i <= st.FTunnel.ConnectionCount - 1; i++)
				{
					st.FTunnel[i].Close(false);
				}
			}
			finally
			{
				FCS.Release();
			}
		}

		/// <summary>
		/// These three run on the synchronized thread. They pass the FLast* fields to the user
		/// handler, which writes its answers back into them through ref.
		/// </summary>
		protected internal void DoConnectionSocksAuthMethodChooseSync()
		{
			(FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksAuthMethodChoose(FOwner, FLastConn, FLastAuthMethods, ref FLastAuthMethod, ref FLastBool);
		}

		protected internal void DoConnectionSocksAuthPasswordSync()
		{
			(FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksAuthPassword(FOwner, FLastConn, FLastStr1, FLastStr2, ref FLastBool);
		}

		protected internal void DoConnectionSocksConnectSync()
		{
			(FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksConnect(FOwner, FLastConn, FLastStr1, FLastInt, ref FLastBool);
		}

		/// <summary>
		/// Copies the offered methods into FLastAuthMethods, where a null array becomes an empty
		/// one, then reads the chosen method and cancel flag back. With no handler assigned,
		/// AuthMethod and Cancel are left as passed in.
		/// </summary>
		protected internal void DoConnectionSocksAuthMethodChoose(TElSSHForwardedConnection Conn, int[] AuthMethods, ref int AuthMethod, ref bool Cancel)
		{
			if ((FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksAuthMethodChoose != null)
			{
				FGuiCS.Acquire();
				try
				{
					FLastConn = Conn;
					// The length is set before the loop, so the copy covers exactly
					// AuthMethods.Length items.
					SBUtils.__Global.SetLength(ref FLastAuthMethods, (AuthMethods == null) ? 0 : AuthMethods.Length);
					for (int i=0; i <= ((FLastAuthMethods == null) ? 0 : FLastAuthMethods.Length) - 1; i++)
					{
						FLastAuthMethods[i] = AuthMethods[i];
					}
					FLastAuthMethod = AuthMethod;
					FLastBool = Cancel;
					DoSynchronize(DoConnectionSocksAuthMethodChooseSync);
					AuthMethod = FLastAuthMethod;
					Cancel = FLastBool;
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}

		/// <summary>
		/// With no handler assigned, Accept keeps the caller's value; otherwise it takes whatever
		/// the handler set in FLastBool.
		/// </summary>
		protected internal void DoConnectionSocksAuthPassword(TElSSHForwardedConnection Conn, string Username, string Password, ref bool Accept)
		{
			if ((FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksAuthPassword != null)
			{
				FGuiCS.Acquire();
				try
				{
					FLastConn = Conn;
					FLastStr1 = Username;
					FLastStr2 = Password;
					FLastBool = Accept;
					DoSynchronize(DoConnectionSocksAuthPasswordSync);
					Accept = FLastBool;
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}

		/// <summary>
		/// Same pattern for a SOCKS connect request: Allow is left unchanged when no handler is
		/// assigned.
		/// </summary>
		protected internal void DoConnectionSocksConnect(TElSSHForwardedConnection Conn, string DestHost, int DestPort, ref bool Allow)
		{
			if ((FOwner as TElSSHLocalPortForwarding).FOnConnectionSocksConnect != null)
			{
				FGuiCS.Acquire();
				try
				{
					FLastConn = Conn;
					FLastStr1 = DestHost;
					FLastInt = DestPort;
					FLastBool = Allow;
					DoSynchronize(DoConnectionSocksConnectSync);
					Allow = FLastBool;
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}

		protected override void Initialize()
		{
			// nothing to do
		}

		protected override void FinalizeSession()
		{
			// nothing to do
		}

		protected override void BeforeConnecting()
		{
			base.BeforeConnecting();
		}

		/// <summary>
		/// Opens, in index order, each tunnel whose AutoOpen is set; the others stay closed until
		/// opened explicitly.
		/// </summary>
		protected override void SessionConnected()
		{
			for (int i = 0; i <= FOwner.TunnelCount - 1; i++)
			{
				if (FOwner.get_Tunnels(i).AutoOpen)
				{
					OpenTunnel(FOwner.get_Tunnels(i));
				}
			}
		}

		/// <summary>
		/// Connections are told to terminate first, passing FFlushCachedData. Then each state is
		/// closed and freed while FStatesCS is held, and the list is emptied.
		/// </summary>
		protected override void SessionDisconnected()
		{
			// close forwarded socket connections
			FConnListCS.Acquire();
			try
			{
				for (int i = 0; i <= FConnections.Count - 1; i++)
				{
					(FConnections[i] as TElSSHForwardedConnection).StartTermination(FFlushCachedData);
				}
			}
			finally
			{
				FConnListCS.Release();
			}
			// close tunnel states
			FStatesCS.Acquire();
			try
			{
				for (int i = 0; i <= FStates.Count - 1; i++)
				{
					TElSSHTunnelState st = FStates[i] as TElSSHTunnelState;

					InternalCloseTunnel(st);
					object obj = st;
					// FreeAndNil releases the state through a local reference; the list entries
					// themselves are dropped by Clear after the loop.
					SBUtils.__Global.FreeAndNil(ref obj);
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
			// nothing to do
		}

		/// <summary>
		/// Starts a listener on the state's forwarded host and port, then polls every 10 ms until
		/// it is listening or an error flag is set. With SocketTimeout 5000, the listener is
		/// stopped after about 5 s; a value of 0 or less waits with no limit.
		/// </summary>
		protected void StartListeningThread(TElSSHLocalTunnelState State)
		{
			TElSSHLPFListeningThread thr = new TElSSHLPFListeningThread(this, State.FForwardedHost, State.FForwardedPort, State.FForwardedUseIPv6);
			thr.OnAccept += new TSBSSHLPFAcceptEvent(OnServerThreadAccept);
			thr.OnListeningStarted += new TNotifyEvent(OnServerThreadListeningStarted);
			thr.FState = State;
			thr.FreeOnTerminate = true;
			// FThread is set before Resume so StopListeningThread and OnServerThreadTerminate see
			// the thread from its first moment.
			State.FThread = thr;

			int tout = FOwner.SocketTimeout;
			uint start = SBUtils.__Global.GetTickCount();

			thr.Resume();
			// Cleared before waiting, so a code seen after this point belongs to this listener.
			FLastNonFatalError = 0;
			while (!FError && !FNonFatalError && !thr.FListeningStarted)
			{
				Thread.Sleep(10);
				if ((tout > 0) && (SBUtils.__Global.GetTickCount() - start > tout))
				{
					StopListeningThread(State);
					break;
				}
			}

			// A non-fatal error raised while starting becomes an exception here, with the flag
			// cleared first; OpenTunnel catches it.
			if (FNonFatalError)
			{
				FNonFatalError = false;
				throw new EElSSHForwardingError("Listen error");
			}

			// Raises the owner's tunnel-open event, passing the tunnel through FLastFwdTunnel
			// under FGuiCS.
			if ((FOwner != null) && (FOwner.FOnTunnelOpen != null))
			{
				FGuiCS.Acquire();
				try
				{
					FLastFwdTunnel = State.FFwdTunnel;
					DoSynchronize(DoTunnelOpenSync);
				}
				finally
				{
					FGuiCS.Release();
				}
			}
		}

		/// <summary>
		/// Asks the listener to stop, then blocks, checking every 100 ms, until
		/// OnServerThreadTerminate sets FThread to null.
		/// </summary>
		protected void StopListeningThread(TElSSHLocalTunnelState State)
		{
			if (State.FThread != null)
			{
				State.FThread.Terminate();

				while (State.FThread != null)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Returns the shared MetaClass singleton for this session type.
		/// </summary>
		public override TElThread.MetaClass GetMetaClass()
		{
			return TElSSHLocalPortForwardingSession.MetaClass.Instance;
		}

		public TElSSHLocalPortForwardingSession(TElSSHCustomForwarding Owner)
			: base(Owner)
		{
		}

		public TElSSHLocalPortForwardingSession(bool CreateSuspended)
			: base(CreateSuspended)
		{
		}

		/// <summary>
		/// Factory that lets code holding only a class reference create this session type and learn
		/// its actual Type.
		/// </summary>
		public class MetaClass : TElSSHForwardingSession.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElSSHLocalPortForwardingSession);
			}

			public override object @new(TElSSHCustomForwarding Owner)
			{
				return new TElSSHLocalPortForwardingSession(Owner);
			}

			public override object @new(bool CreateSuspended)
			{
				return new TElSSHLocalPortForwardingSession(CreateSuspended);
			}
		}
	}

	/// <summary>
	/// Local forwarding component: it creates local sessions and holds the SOCKS handlers and the
	/// real-client-location flag they use.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSSHLocalPortForwarding : TElSSHCustomForwarding
	{
		protected internal TSBSSHSocketAcceptEvent FOnAccept;
		protected internal TSBSSHSocksAuthMethodChooseEvent FOnConnectionSocksAuthMethodChoose;
		protected internal TSBSSHSocksAuthPasswordEvent FOnConnectionSocksAuthPassword;

		protected internal TSBSSHSocksConnectEvent FOnConnectionSocksConnect;
		protected internal bool FReportRealClientLocationToServer;

		protected internal override TElSSHForwardingSession CreateSession()
		{
			TElSSHForwardingSession tempCreateSession = new TElSSHLocalPortForwardingSession(this);
			return tempCreateSession;
		}
		/// <summary>
		/// Dynamic forwarding and address resolution are stored on the first tunnel. If there are
		/// no tunnels, even a read adds a default one, so with an empty list a get leaves
		/// TunnelCount at 1.
		/// </summary>
		protected internal bool GetUseDynamicForwarding()
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			bool tempGetUseDynamicForwarding = (FTunnels[0] as TElSSHForwardingTunnel).UseDynamicForwarding;
			return tempGetUseDynamicForwarding;
		}
		protected internal void SetUseDynamicForwarding(bool Value)
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			(FTunnels[0] as TElSSHForwardingTunnel).UseDynamicForwarding = Value;
		}
		protected internal bool GetResolveDynForwardingAddresses()
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			bool tempGetResolveDynForwardingAddresses = (FTunnels[0] as TElSSHForwardingTunnel).ResolveDynamicForwardingAddresses;
			return tempGetResolveDynForwardingAddresses;
		}
		protected internal void SetResolveDynForwardingAddresses(bool Value)
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			(FTunnels[0] as TElSSHForwardingTunnel).ResolveDynamicForwardingAddresses = Value;
		}

		/// <summary>
		/// The real-client-location flag starts as false.
		/// </summary>
		protected override void InitCustomProperties()
		{
			FReportRealClientLocationToServer = false;
		}

		/// <summary>
		/// Both IPv6 properties defer to the base class getters and setters.
		/// </summary>
		public override bool ForwardedUsingIPv6
		{
			get
			{
				TElSSHLocalPortForwarding tempThis = this;
				return tempThis.GetForwardedUsingIPv6();
			}
		}

		public override bool ForwardedUseIPv6
		{
			get
			{
				TElSSHLocalPortForwarding tempThis = this;
				return tempThis.GetForwardedUseIPv6();
			}

			set
			{
				TElSSHLocalPortForwarding tempThis = this;
				tempThis.SetForwardedUseIPv6(value);
			}
		}

		public bool ReportRealClientLocationToServer
		{
			get
			{
				bool result;
				result = FReportRealClientLocationToServer;
				return result;
			}

			set
			{
				FReportRealClientLocationToServer = value;
			}
		}

		public bool UseDynamicForwarding
		{
			get
			{
				TElSSHLocalPortForwarding tempThis = this;
				return tempThis.GetUseDynamicForwarding();
			}

			set
			{
				TElSSHLocalPortForwarding tempThis = this;
				tempThis.SetUseDynamicForwarding(value);
			}
		}

		public bool ResolveDynamicForwardingAddresses
		{
			get
			{
				TElSSHLocalPortForwarding tempThis = this;
				return tempThis.GetResolveDynForwardingAddresses();
			}

			set
			{
				TElSSHLocalPortForwarding tempThis = this;
				tempThis.SetResolveDynForwardingAddresses(value);
			}
		}

		/// <summary>
		/// Each event accessor combines or removes delegates on its backing field; the session
		/// invokes these fields directly.
		/// </summary>
		public event TSBSSHSocketAcceptEvent OnAccept
		{
			add
			{
				FOnAccept = FOnAccept + value;
			}
			remove
			{
				FOnAccept = FOnAccept - value;
			}
		}

		public event TSBSSHSocksAuthMethodChooseEvent OnConnectionSocksAuthMethodChoose
		{
			add
			{
				FOnConnectionSocksAuthMethodChoose = FOnConnectionSocksAuthMethodChoose + value;
			}
			remove
			{
				FOnConnectionSocksAuthMethodChoose = FOnConnectionSocksAuthMethodChoose - value;
			}
		}

		public event TSBSSHSocksAuthPasswordEvent OnConnectionSocksAuthPassword
		{
			add
			{
				FOnConnectionSocksAuthPassword = FOnConnectionSocksAuthPassword + value;
			}
			remove
			{
				FOnConnectionSocksAuthPassword = FOnConnectionSocksAuthPassword - value;
			}
		}

		public event TSBSSHSocksConnectEvent OnConnectionSocksConnect
		{
			add
			{
				FOnConnectionSocksConnect = FOnConnectionSocksConnect + value;
			}
			remove
			{
				FOnConnectionSocksConnect = FOnConnectionSocksConnect - value;
			}
		}
	}

	/// <summary>
	/// This class represents the tunnel state. It is a private class that should not be used directly.
	/// </summary>
	public class TElSSHTunnelState : TSBDisposableBase
	{
		/// <summary>
		/// In the local session this is set after the listener starts, and OnServerThreadTerminate
		/// clears it.
		/// </summary>
		protected internal bool FActive;
		protected internal string FForwardedHost;

		protected internal int FForwardedPort;
		protected internal string FDestHost;
		protected internal int FDestPort;
		protected internal bool FDestUseIPv6;
		protected internal bool FForwardedUseIPv6;
		/// <summary>
		/// Starts at 0; Import does not change it.
		/// </summary>
		protected internal int FBoundPort;
		protected internal bool FUseProxySettingsForForwardedConnections;

		/// <summary>
		/// Points to the forwarding tunnel.
		/// </summary>
		protected internal TElSSHForwardingTunnel FFwdTunnel;

		/// <summary>
		/// Copies host, port, IPv6 and proxy settings from the tunnel; FActive, FBoundPort and
		/// FFwdTunnel are left as they are.
		/// </summary>
		protected internal virtual void Import(TElSSHForwardingTunnel Tunnel)
		{
			FForwardedHost = Tunnel.ForwardedHost;
			FForwardedPort = Tunnel.ForwardedPort;
			FDestHost = Tunnel.DestHost;
			FDestPort = Tunnel.DestPort;
			FDestUseIPv6 = Tunnel.DestUseIPv6;
			FForwardedUseIPv6 = Tunnel.ForwardedUseIPv6;
			FUseProxySettingsForForwardedConnections = Tunnel.UseProxySettingsForForwardedConnections;
		}

		/// <summary>
		/// A state matches a tunnel when the forwarded host and port and the destination host and
		/// port are all equal; the IPv6 and proxy flags are not compared.
		/// </summary>
		protected internal virtual bool Matches(TElSSHForwardingTunnel Tunnel)
		{
			bool result = SBUtils.__Global.CompareStr(FForwardedHost, Tunnel.ForwardedHost) == 0 && FForwardedPort == Tunnel.ForwardedPort &&
                SBUtils.__Global.CompareStr(FDestHost, Tunnel.DestHost) == 0 && FDestPort == Tunnel.DestPort;
			return result;
		}

		/// <summary>
		/// Creates an instance of the object.
		/// </summary>
		public TElSSHTunnelState(TElSSHForwardingTunnel Tunnel)
		{
			FFwdTunnel = Tunnel;
			FBoundPort = 0;
			FActive = false;
		}
	}

	/// <summary>
	/// This class is used to store scheduled special messages.
	/// </summary>
	public class TElSSHScheduledSpecialMessage
	{
		/// <summary>
		/// Holds the message code and its own copy of the given slice. For a 10-byte buffer with
		/// StartIndex 2 and Count 4, FData holds bytes 2 through 5.
		/// </summary>
		protected internal int FCode;
		protected internal byte[] FData;
		public TElSSHScheduledSpecialMessage(int Code, byte[] Buffer, int StartIndex, int Count)
		{
			FCode = Code;
			FData = SBUtils.__Global.CloneArray(Buffer, StartIndex, Count);
		}
	}

	/// <summary>
	/// Remote forwarding component: it creates remote sessions and keeps UseDefaultBindAddress on
	/// the first tunnel, adding a default tunnel if the list is empty.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSSHRemotePortForwarding : TElSSHCustomForwarding
	{
		/// <summary>
		/// Component-level flag, false after construction and set only through the
		/// UseProxySettingsForForwardedConnections property.
		/// </summary>
		private bool FUseProxySettingsForForwardedConnections;

		protected internal override TElSSHForwardingSession CreateSession()
		{
			TElSSHForwardingSession result = new TElSSHRemotePortForwardingSession(this);
			return result;
		}

		protected internal bool GetUseDefaultBindAddress()
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			bool result = (FTunnels[0] as TElSSHForwardingTunnel).UseDefaultBindAddress;
			return result;
		}

		protected internal void SetUseDefaultBindAddress(bool Value)
		{
			if (FTunnels.Count == 0)
			{
				FTunnels.Add(new TElSSHForwardingTunnel(this));
			}
			(FTunnels[0] as TElSSHForwardingTunnel).UseDefaultBindAddress = Value;
		}

		public TElSSHRemotePortForwarding()
			: base()
		{
			FUseProxySettingsForForwardedConnections = false;
		}

		/// <summary>
		/// Both destination IPv6 properties defer to the base class getters and setters.
		/// </summary>
		public override bool DestUsingIPv6
		{
			get
			{
				TElSSHRemotePortForwarding tempThis = this;
				return tempThis.GetDestUsingIPv6();
			}
		}

		public override bool DestUseIPv6
		{
			get
			{
				TElSSHRemotePortForwarding tempThis = this;
				return tempThis.GetDestUseIPv6();
			}

			set
			{
				TElSSHRemotePortForwarding tempThis = this;
				tempThis.SetDestUseIPv6(value);
			}
		}

		public bool UseDefaultBindAddress
		{
			get
			{
				TElSSHRemotePortForwarding tempThis = this;
				return tempThis.GetUseDefaultBindAddress();
			}

			set
			{
				TElSSHRemotePortForwarding tempThis = this;
				tempThis.SetUseDefaultBindAddress(value);
			}
		}

		public bool UseProxySettingsForForwardedConnections
		{
			get
			{
				bool result;
				result = FUseProxySettingsForForwardedConnections;
				return result;
			}

			set
			{
				FUseProxySettingsForForwardedConnections = value;
			}
		}
	}
}
