using System;
using SBBaseClasses;
using SBSocket;
using SBSSHCommon;
using SBSSHServer;
using SBSSHKeyStorage;
using SBStringList;
using SBSharedResource;

namespace SBSimpleSSHServer
{
	/// <summary>
	/// An SSH server listening on Host:Port: each accepted socket gets a session thread
	/// (CreateSessionThread) that runs one TElSSHServer over it. Settings, users, host keys and
	/// event handlers are shared by all sessions; the handlers are called with the session thread
	/// as Sender.
	/// </summary>
	public class TElSimpleSSHServer : TSBComponentBase
	{
		protected internal string FHost;
		protected internal int FPort;
		protected internal bool FUseIPv6;
		protected internal int FSocketTimeout;
		protected internal int FIncomingSpeedLimit;
		protected internal int FOutgoingSpeedLimit;
		protected internal TElSSHCustomKeyStorage FKeyStorage;
		protected internal TElSSHUsers FUsers;
		protected internal int FAuthenticationTypes;
		protected internal bool FAllowShell;
		protected internal bool FAllowCommand;
		protected internal bool FForceCompression;
		protected internal int FCompressionLevel;
		protected internal bool FUseUTF8;
		protected internal string FSoftwareName;
		protected internal bool FActive;
		protected internal long FLastSessionId;
		protected internal SBLists.ArrayList FSessions;
		protected internal TElSharedResource FSessionsLock;
		protected internal TElSimpleSSHServerListeningThread FListeningThread;
		protected internal TElSocketSettings FSocketSettings;

		protected internal TSBSimpleSSHServerBeforeNewConnectionEvent FOnBeforeNewConnection;
		protected internal TSBSimpleSSHServerNewConnectionEvent FOnNewConnection;
		protected internal TSSHAuthAttemptEvent FOnAuthAttempt;
		protected internal TSSHAuthPasswordEvent FOnAuthPassword;
		protected internal TSSHAuthPublicKeyEvent FOnAuthPublicKey;
		protected internal TSSHAuthenticationFailedEvent FOnAuthFailed;
		protected internal TSSHAuthenticationSucceededEvent FOnAuthSucceeded;
		protected internal TSSHFurtherAuthNeededEvent FOnFurtherAuthNeeded;
		protected internal TSSHOpenShellEvent FOnOpenShell;
		protected internal TSSHOpenCommandEvent FOnOpenCommand;
		protected internal TSSHCloseShellEvent FOnCloseShell;
		protected internal TSSHCloseCommandEvent FOnCloseCommand;
		protected internal TSSHDisconnectEvent FOnDisconnect;
		protected internal TSSHErrorEvent FOnError;

		public TElSimpleSSHServer(TSBComponentBase AOwner) : base()
		{
			FHost = "";
			FPort = 22;
			FSocketTimeout = 60000;
			FUsers = new TElSSHUsers(null);
			FAuthenticationTypes = 2 + 4 + 8 + 16;
			FAllowShell = true;
			FAllowCommand = true;
			FCompressionLevel = 6;
			FUseUTF8 = true;
			FSoftwareName = "";
			FSessions = new SBLists.ArrayList();
			FSessionsLock = new TElSharedResource();
			FSocketSettings = new TElSocketSettings(null);
		}

		public TElSimpleSSHServer() : this(null)
		{
		}

		public override void Destroy()
		{
			if (FActive)
				Close();
			object o = FUsers;
			SBUtils.__Global.FreeAndNil(ref o);
			FUsers = null;
			base.Destroy();
		}

		/// <summary>
		/// The session thread each accepted connection runs; descendants return their own kind.
		/// </summary>
		protected internal virtual TElSimpleSSHServerSessionThread CreateSessionThread()
		{
			return new TElSimpleSSHServerSessionThread();
		}

		/// <summary>
		/// Starts listening; throws SFailedBindSocket when the address can't be bound.
		/// </summary>
		public void Open()
		{
			if (FActive)
				return;
			TElSimpleSSHServerListeningThread t = new TElSimpleSSHServerListeningThread(this);
			t.Resume();
			if (!t.WaitListening())
			{
				t.Terminate();
				throw new ESecureBlackboxError(SBSimpleSSHServer.__Global.SFailedBindSocket);
			}
			FListeningThread = t;
			FActive = true;
		}

		/// <summary>
		/// Stops listening, then ends every session and waits until all are gone.
		/// </summary>
		public void Close()
		{
			if (!FActive)
				return;
			FActive = false;
			TElSimpleSSHServerListeningThread t = FListeningThread;
			FListeningThread = null;
			t.Terminate();
			t.WaitFor();
			SBSimpleSSHServer.__Global.TerminateThreadList(FSessions, FSessionsLock);
		}

		/// <summary>
		/// Called by the listening thread for every accepted socket: OnBeforeNewConnection may
		/// reject it, else a session thread is made, listed, announced and started.
		/// </summary>
		protected internal void HandleNewConnection(TElSocket Socket)
		{
			bool Reject = false;
			if (FOnBeforeNewConnection != null)
				FOnBeforeNewConnection(this, Socket.RemoteIPAddress, Socket.Port, ref Reject);
			if (Reject)
			{
				Socket.Close(true);
				return;
			}
			Socket.ApplySettings(FSocketSettings);
			TElSimpleSSHServerSessionThread Session = CreateSessionThread();
			Session.Setup(this, Socket, System.Threading.Interlocked.Increment(ref FLastSessionId));
			FSessionsLock.WaitToWrite();
			try
			{
				FSessions.Add(Session);
			}
			finally
			{
				FSessionsLock.Done();
			}
			if (FOnNewConnection != null)
				FOnNewConnection(this, Session);
			Session.Resume();
		}

		protected internal void RemoveSession(TElSimpleSSHServerSessionThread Session)
		{
			FSessionsLock.WaitToWrite();
			try
			{
				FSessions.Remove(Session);
			}
			finally
			{
				FSessionsLock.Done();
			}
		}

		protected internal TElSimpleSSHServerSessionThread FindSession(long SessionId)
		{
			FSessionsLock.WaitToRead();
			try
			{
				for (int i = 0; i < FSessions.Count; i++)
				{
					TElSimpleSSHServerSessionThread s = FSessions[i] as TElSimpleSSHServerSessionThread;
					if (s != null && s.SessionId == SessionId)
						return s;
				}
			}
			finally
			{
				FSessionsLock.Done();
			}
			throw new ESecureBlackboxError(SBSimpleSSHServer.__Global.SWrongConnectionId);
		}

		/// <summary>
		/// Ends a session: Force drops the socket at once, otherwise the session closes its SSH
		/// connection before it ends.
		/// </summary>
		public void DropClient(long SessionId, bool Force)
		{
			TElSimpleSSHServerSessionThread s = FindSession(SessionId);
			s.FForcedClose = Force;
			s.Terminate();
		}

		public void GetConnectionInfo(long SessionId, TElSimpleSSHServerConnectionInfo Info)
		{
			TElSimpleSSHServerSessionThread s = FindSession(SessionId);
			TElSSHServer S = s.SSHServer;
			Info.FAddress = s.FRemoteAddress;
			Info.FPort = s.FRemotePort;
			Info.FVersion = S.FVersion;
			Info.FKexAlgorithm = S.FKexAlgorithm;
			Info.FPublicKeyAlgorithm = S.FPublicKeyAlgorithm;
			Info.FEncryptionAlgorithmCS = S.FEncryptionAlgorithmCS;
			Info.FEncryptionAlgorithmSC = S.FEncryptionAlgorithmSC;
			Info.FMacAlgorithmCS = S.FMacAlgorithmCS;
			Info.FMacAlgorithmSC = S.FMacAlgorithmSC;
			Info.FCompressionAlgorithmCS = S.FCompressionAlgorithmCS;
			Info.FCompressionAlgorithmSC = S.FCompressionAlgorithmSC;
			Info.FTotalBytesSent = S.FTotalBytesSent;
			Info.FTotalBytesReceived = S.FTotalBytesReceived;
		}

		/// <summary>
		/// Puts the id of every running session into List (cleared first), one per line.
		/// </summary>
		public void ListClients(TElStringList List)
		{
			List.Clear();
			FSessionsLock.WaitToRead();
			try
			{
				for (int i = 0; i < FSessions.Count; i++)
				{
					TElSimpleSSHServerSessionThread s = FSessions[i] as TElSimpleSSHServerSessionThread;
					if (s != null)
						List.Add(s.SessionId.ToString());
				}
			}
			finally
			{
				FSessionsLock.Done();
			}
		}

		public int SessionCount
		{
			get
			{
				FSessionsLock.WaitToRead();
				try
				{
					return FSessions.Count;
				}
				finally
				{
					FSessionsLock.Done();
				}
			}
		}

		/// <summary>Setting it opens or closes the server.</summary>
		public bool Active
		{
			get { return FActive; }
			set
			{
				if (value)
					Open();
				else
					Close();
			}
		}

		/// <summary>Settings applied to every accepted socket.</summary>
		public TElSocketSettings SocketSettings { get { return FSocketSettings; } }
		public string Host { get { return FHost; } set { FHost = value; } }
		public int Port { get { return FPort; } set { FPort = value; } }
		public bool UseIPv6 { get { return FUseIPv6; } set { FUseIPv6 = value; } }
		/// <summary>Socket send/receive timeout of the sessions, in milliseconds.</summary>
		public int SocketTimeout { get { return FSocketTimeout; } set { FSocketTimeout = value; } }
		public int IncomingSpeedLimit { get { return FIncomingSpeedLimit; } set { FIncomingSpeedLimit = value; } }
		public int OutgoingSpeedLimit { get { return FOutgoingSpeedLimit; } set { FOutgoingSpeedLimit = value; } }
		public TElSSHUsers Users { get { return FUsers; } }
		public int AuthenticationTypes { get { return FAuthenticationTypes; } set { FAuthenticationTypes = value; } }
		public bool AllowShell { get { return FAllowShell; } set { FAllowShell = value; } }
		public bool AllowCommand { get { return FAllowCommand; } set { FAllowCommand = value; } }
		public bool ForceCompression { get { return FForceCompression; } set { FForceCompression = value; } }
		public int CompressionLevel { get { return FCompressionLevel; } set { FCompressionLevel = value; } }
		public bool UseUTF8 { get { return FUseUTF8; } set { FUseUTF8 = value; } }
		/// <summary>Software name of the identification line; empty keeps the SSH server's own.</summary>
		public string SoftwareName { get { return FSoftwareName; } set { FSoftwareName = value; } }

		/// <summary>Host keys of every session; cannot change while the server is active.</summary>
		public TElSSHCustomKeyStorage KeyStorage
		{
			get { return FKeyStorage; }
			set
			{
				if (FActive)
					throw new ESecureBlackboxError(SBSimpleSSHServer.__Global.SSetKeyStorageError);
				FKeyStorage = value;
			}
		}

		public event TSBSimpleSSHServerBeforeNewConnectionEvent OnBeforeNewConnection { add { FOnBeforeNewConnection += value; } remove { FOnBeforeNewConnection -= value; } }
		public event TSBSimpleSSHServerNewConnectionEvent OnNewConnection { add { FOnNewConnection += value; } remove { FOnNewConnection -= value; } }
		public event TSSHAuthAttemptEvent OnAuthAttempt { add { FOnAuthAttempt += value; } remove { FOnAuthAttempt -= value; } }
		public event TSSHAuthPasswordEvent OnAuthPassword { add { FOnAuthPassword += value; } remove { FOnAuthPassword -= value; } }
		public event TSSHAuthPublicKeyEvent OnAuthPublicKey { add { FOnAuthPublicKey += value; } remove { FOnAuthPublicKey -= value; } }
		public event TSSHAuthenticationFailedEvent OnAuthFailed { add { FOnAuthFailed += value; } remove { FOnAuthFailed -= value; } }
		public event TSSHAuthenticationSucceededEvent OnAuthSucceeded { add { FOnAuthSucceeded += value; } remove { FOnAuthSucceeded -= value; } }
		public event TSSHFurtherAuthNeededEvent OnFurtherAuthNeeded { add { FOnFurtherAuthNeeded += value; } remove { FOnFurtherAuthNeeded -= value; } }
		public event TSSHOpenShellEvent OnOpenShell { add { FOnOpenShell += value; } remove { FOnOpenShell -= value; } }
		public event TSSHOpenCommandEvent OnOpenCommand { add { FOnOpenCommand += value; } remove { FOnOpenCommand -= value; } }
		public event TSSHCloseShellEvent OnCloseShell { add { FOnCloseShell += value; } remove { FOnCloseShell -= value; } }
		public event TSSHCloseCommandEvent OnCloseCommand { add { FOnCloseCommand += value; } remove { FOnCloseCommand -= value; } }
		public event TSSHDisconnectEvent OnDisconnect { add { FOnDisconnect += value; } remove { FOnDisconnect -= value; } }
		public event TSSHErrorEvent OnError { add { FOnError += value; } remove { FOnError -= value; } }
	}

	/// <summary>
	/// Binds Host:Port, then hands every accepted socket to the server until terminated.
	/// </summary>
	public class TElSimpleSSHServerListeningThread : SBThreading.TElThread
	{
		protected internal TElSimpleSSHServer FOwner;
		protected internal TElSocket FSocket;
		private readonly System.Threading.ManualResetEvent FStarted = new System.Threading.ManualResetEvent(false);
		private volatile bool FListening;

		public TElSimpleSSHServerListeningThread(TElSimpleSSHServer Owner) : base(true)
		{
			FOwner = Owner;
		}

		/// <summary>Waits until the socket listens (true) or binding failed (false).</summary>
		public bool WaitListening()
		{
			FStarted.WaitOne();
			return FListening;
		}

		protected override void Execute()
		{
			try
			{
				FSocket = new TElSocket();
				FSocket.ListenBinding.LocalIntfAddress = FOwner.Host;
				FSocket.ListenBinding.Port = FOwner.Port;
				FSocket.ListenBinding.DualStack = FOwner.SocketSettings.DualStack;
				FSocket.UseIPv6 = FOwner.UseIPv6;
				int Err = FSocket.Bind();
				if (Err == 0)
					Err = FSocket.Listen();
				FListening = Err == 0;
			}
			catch (Exception E)
			{
				FListening = false;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
			finally
			{
				FStarted.Set();
			}
			if (!FListening)
				return;
			try
			{
				while (!Terminated)
				{
					if (!FSocket.CanAccept(100))
						continue;
					TElSocket NewSocket = null;
					FSocket.Accept(0, ref NewSocket);
					if (NewSocket == null)
						continue;
					try
					{
						FOwner.HandleNewConnection(NewSocket);
					}
					catch (Exception E)
					{
						NewSocket.Close(true);
						if (FOwner.FOnError != null)
							FOwner.FOnError(FOwner, 0);
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
			}
			finally
			{
				FSocket.Close(true);
			}
		}
	}

	/// <summary>
	/// One client connection: a TElSSHServer over the accepted socket. The owner's settings are
	/// copied at Setup; its handlers are called with this thread as Sender. Shell and command
	/// requests follow AllowShell/AllowCommand; subsystems go to DoOpenSubsystem.
	/// </summary>
	public class TElSimpleSSHServerSessionThread : TElCustomSessionThread
	{
		protected internal TElSimpleSSHServer FOwner;
		protected internal TElSocket FSocket;
		protected internal TElSSHServer FSSHServer;
		protected internal long FSessionId;
		protected internal string FRemoteAddress = "";
		protected internal int FRemotePort;
		protected internal volatile bool FForcedClose;
		protected internal bool FConnectionClosed;
		protected internal byte[] FInBuf = new byte[0];
		protected internal int FInStart;
		protected internal int FInLen;

		public TElSimpleSSHServerSessionThread() : base(true)
		{
		}

		/// <summary>
		/// Takes the socket and makes the session's SSH server with the owner's settings, so
		/// OnNewConnection handlers can still adjust it.
		/// </summary>
		protected internal virtual void Setup(TElSimpleSSHServer Owner, TElSocket Socket, long SessionId)
		{
			FOwner = Owner;
			FSocket = Socket;
			FSessionId = SessionId;
			FRemoteAddress = Socket.RemoteIPAddress;
			FRemotePort = Socket.Port;
			Socket.IncomingSpeedLimit = Owner.IncomingSpeedLimit;
			Socket.OutgoingSpeedLimit = Owner.OutgoingSpeedLimit;
			FSSHServer = new TElSSHServer();
			FSSHServer.KeyStorage = Owner.KeyStorage;
			FSSHServer.AuthenticationTypes = Owner.AuthenticationTypes;
			FSSHServer.ForceCompression = Owner.ForceCompression;
			FSSHServer.CompressionLevel = Owner.CompressionLevel;
			FSSHServer.UseUTF8 = Owner.UseUTF8;
			if (!String.IsNullOrEmpty(Owner.SoftwareName))
				FSSHServer.SoftwareName = Owner.SoftwareName;
			FSSHServer.OnSend += new TSSHSendEvent(HandleSend);
			FSSHServer.OnReceive += new TSSHReceiveEvent(HandleReceive);
			FSSHServer.OnCloseConnection += new TSSHCloseConnectionEvent(HandleCloseConnection);
			FSSHServer.OnError += new TSSHErrorEvent(HandleError);
			FSSHServer.OnAuthAttempt += new TSSHAuthAttemptEvent(HandleAuthAttempt);
			FSSHServer.OnAuthPassword += new TSSHAuthPasswordEvent(HandleAuthPassword);
			FSSHServer.OnAuthPublicKey += new TSSHAuthPublicKeyEvent(HandleAuthPublicKey);
			FSSHServer.OnAuthFailed += new TSSHAuthenticationFailedEvent(HandleAuthFailed);
			FSSHServer.OnAuthSucceeded += new TSSHAuthenticationSucceededEvent(HandleAuthSucceeded);
			FSSHServer.OnFurtherAuthNeeded += new TSSHFurtherAuthNeededEvent(HandleFurtherAuthNeeded);
			FSSHServer.OnBeforeOpenShell += new TSSHBeforeOpenShellEvent(HandleBeforeOpenShell);
			FSSHServer.OnBeforeOpenCommand += new TSSHBeforeOpenCommandEvent(HandleBeforeOpenCommand);
			FSSHServer.OnOpenShell += new TSSHOpenShellEvent(HandleOpenShell);
			FSSHServer.OnOpenCommand += new TSSHOpenCommandEvent(HandleOpenCommand);
			FSSHServer.OnOpenSubsystem += new TSSHOpenSubsystemEvent(HandleOpenSubsystem);
		}

		protected internal void HandleSend(object Sender, byte[] Buffer)
		{
			if (FConnectionClosed || Buffer == null)
				return;
			int Pos = 0;
			int Left = Buffer.Length;
			try
			{
				while (Left > 0)
				{
					int Sent = 0;
					FSocket.Send(Buffer, Pos, Left, FOwner.SocketTimeout, ref Sent);
					if (Sent <= 0)
					{
						FConnectionClosed = true;
						return;
					}
					Pos += Sent;
					Left -= Sent;
				}
			}
			catch (Exception E)
			{
				FConnectionClosed = true;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
			}
		}

		/// <summary>Serves the SSH server from the bytes the loop has read off the socket.</summary>
		protected internal void HandleReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = Math.Min(MaxSize, FInLen - FInStart);
			if (Written > 0)
			{
				Array.Copy(FInBuf, FInStart, Buffer, 0, Written);
				FInStart += Written;
			}
		}

		protected internal void HandleCloseConnection(object Sender)
		{
			FConnectionClosed = true;
		}

		protected internal void HandleError(object Sender, int ErrorCode)
		{
			if (FOwner.FOnError != null)
				FOwner.FOnError(this, ErrorCode);
		}

		protected internal virtual void HandleAuthAttempt(object Sender, string Username, int AuthType, ref bool Accept)
		{
			if (FOwner.FOnAuthAttempt != null)
				FOwner.FOnAuthAttempt(this, Username, AuthType, ref Accept);
		}

		/// <summary>
		/// A user of Users with this password is accepted (a user without a password never is);
		/// the handler has the last word.
		/// </summary>
		protected internal virtual void HandleAuthPassword(object Sender, string Username, string Password, ref bool Accept, ref bool ForceChangePassword)
		{
			TElSSHUser User = FOwner.Users.FindSSHUser(Username);
			if (!Accept && User != null && !String.IsNullOrEmpty(User.Password))
				Accept = User.IsValidPassword(Password);
			if (FOwner.FOnAuthPassword != null)
				FOwner.FOnAuthPassword(this, Username, Password, ref Accept, ref ForceChangePassword);
		}

		/// <summary>
		/// A user of Users holding this key is accepted; the handler has the last word.
		/// </summary>
		protected internal virtual void HandleAuthPublicKey(object Sender, string Username, TElSSHKey Key, ref bool Accept)
		{
			if (!Accept)
				Accept = FOwner.Users.IsValidSSHKey(Username, Key);
			if (FOwner.FOnAuthPublicKey != null)
				FOwner.FOnAuthPublicKey(this, Username, Key, ref Accept);
		}

		protected internal void HandleAuthFailed(object Sender, int AuthType)
		{
			if (FOwner.FOnAuthFailed != null)
				FOwner.FOnAuthFailed(this, AuthType);
		}

		protected internal void HandleAuthSucceeded(object Sender, int AuthType)
		{
			if (FOwner.FOnAuthSucceeded != null)
				FOwner.FOnAuthSucceeded(this, AuthType);
		}

		protected internal void HandleFurtherAuthNeeded(object Sender, string Username, ref bool Needed)
		{
			if (FOwner.FOnFurtherAuthNeeded != null)
				FOwner.FOnFurtherAuthNeeded(this, Username, ref Needed);
		}

		protected internal void HandleBeforeOpenShell(object Sender, TElSSHTunnelConnection Connection, ref bool Accept)
		{
			Accept = FOwner.AllowShell;
		}

		protected internal void HandleBeforeOpenCommand(object Sender, TElSSHTunnelConnection Connection, string Command, ref bool Accept)
		{
			Accept = FOwner.AllowCommand;
		}

		protected internal void HandleOpenShell(object Sender, TElSSHTunnelConnection Connection)
		{
			Connection.OnClose += (object s, TSSHCloseType CloseType) =>
			{
				if (FOwner.FOnCloseShell != null)
					FOwner.FOnCloseShell(this, Connection);
			};
			if (FOwner.FOnOpenShell != null)
				FOwner.FOnOpenShell(this, Connection);
		}

		protected internal void HandleOpenCommand(object Sender, TElSSHTunnelConnection Connection, string Command)
		{
			Connection.OnClose += (object s, TSSHCloseType CloseType) =>
			{
				if (FOwner.FOnCloseCommand != null)
					FOwner.FOnCloseCommand(this, Connection, Command);
			};
			if (FOwner.FOnOpenCommand != null)
				FOwner.FOnOpenCommand(this, Connection, Command);
		}

		protected internal void HandleOpenSubsystem(object Sender, TElSSHTunnelConnection Connection, string Subsystem)
		{
			DoOpenSubsystem(Connection, Subsystem);
		}

		/// <summary>
		/// The plain SSH server serves no subsystem (AllowedSubsystems is empty, so none gets
		/// here); descendants add theirs to AllowedSubsystems in Setup and serve them here.
		/// </summary>
		protected internal virtual void DoOpenSubsystem(TElSSHTunnelConnection Connection, string Subsystem)
		{
			Connection.Close(false);
		}

		/// <summary>
		/// Socket bytes go to the SSH server until the peer or the server closes the connection or
		/// the thread is terminated (DropClient, the owner's Close).
		/// </summary>
		protected internal override void InternalExecute()
		{
			FSSHServer.Open();
			byte[] Chunk = new byte[16384];
			while (!Terminated && !FConnectionClosed)
			{
				if (FSocket.State != TSBSocketState.Connected)
					break;
				if (!FSocket.CanReceive(100))
					continue;
				int Received = 0;
				FSocket.Receive(ref Chunk, Chunk.Length, FOwner.SocketTimeout, ref Received);
				if (Received <= 0)
					break;
				// unread bytes move to the front, the new ones follow
				int Pending = FInLen - FInStart;
				if (FInBuf.Length < Pending + Received)
				{
					byte[] Bigger = new byte[Pending + Received];
					Array.Copy(FInBuf, FInStart, Bigger, 0, Pending);
					FInBuf = Bigger;
				}
				else if (FInStart > 0)
					Array.Copy(FInBuf, FInStart, FInBuf, 0, Pending);
				Array.Copy(Chunk, 0, FInBuf, Pending, Received);
				FInStart = 0;
				FInLen = Pending + Received;
				while (FInStart < FInLen && !FConnectionClosed)
				{
					int Before = FInStart;
					FSSHServer.DataAvailable();
					if (FInStart == Before)
						break;
				}
			}
			if (Terminated && !FConnectionClosed && !FForcedClose && FSSHServer.Active)
				FSSHServer.Close(false);
		}

		protected internal override void Cleanup()
		{
			try
			{
				FSocket.Close(true);
			}
			finally
			{
				FOwner.RemoveSession(this);
				if (FOwner.FOnDisconnect != null)
					FOwner.FOnDisconnect(this);
			}
			base.Cleanup();
		}

		public long SessionId { get { return FSessionId; } }
		public TElSSHServer SSHServer { get { return FSSHServer; } }
		public TElSocket Socket { get { return FSocket; } }
		public TElSimpleSSHServer Owner { get { return FOwner; } }
	}
}
