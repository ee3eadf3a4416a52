/*
 * Runs a multi-session FTPS server: Start binds a listening socket and hands it to a listening
 * thread, whose new-connection callback builds one session thread per accepted socket. Each
 * session is configured from this object's fields at accept time, including event handlers,
 * data-channel settings and TLS parameters from the template server FTplServer, then added to
 * FSessionThreads and resumed. FSessionThreads is shared between the caller's thread, the listener
 * and the sessions, so every read or change goes through FSharedResource, taking the write lock to
 * change the list and the read lock to search it. A session leaves the list through
 * HandleSessionThreadClose when it closes. Stop terminates the listener and all sessions, then
 * polls until the list is empty.
 */
using System;

namespace SBSimpleFTPSServer
{
	using SBBaseClasses;
    using SBCustomCertStorage;
    using SBCustomFSAdapter;
    using SBDiskFSAdapter;
    using SBDumper;
    using SBFTPSCommon;
    using SBFTPSServer;
    using SBLists;
    using SBPublicKeyCrypto;
    using SBSessionPool;
    using SBSharedResource;
    using SBSocket;
    using SBSSLCommon;
    using SBSSLServer;
    using SBStringList;
    using SBStrUtils;
    using SBTypes;
    using SBUtils;
    using SBX509;


public class TElSimpleFTPSServer : TSBComponentBase
{    
	protected internal bool FDisposed;
	protected internal string FHost;
	protected internal string FPassiveModeHost;
	protected internal string FDataHost;
	protected internal int FPort;
    protected internal bool FUseIPv6;
	protected internal int FDataPortRangeFrom;
	protected internal int FDataPortRangeTo;
	protected internal bool FAutoAdjustPortAddress;
	protected internal int FSessionTimeout;
	protected internal int FHandshakeTimeout;
	protected internal int FSocketTimeout;
	protected internal bool FActive;
	protected internal bool FUseUTF8;
	protected internal bool FImplicitSSL;
	protected internal bool FAllowAnonymous;
	/// <summary>
	/// Created by Start and set to null by Stop; FreeOnTerminate is set on it, so this object only
	/// terminates it and never frees it.
	/// </summary>
	protected internal TElSimpleFTPSServerListeningThread FListeningThread;
	/// <summary>
	/// Live session threads, in accept order; guarded by FSharedResource and searched linearly by
	/// SessionId in the lookup methods.
	/// </summary>
	protected internal ArrayList FSessionThreads;
	protected internal TElFTPSServerMessageTable FMessageTable;
	/// <summary>
	/// Reader/writer guard for FSessionThreads: WaitToWrite before Add or Remove, WaitToRead for
	/// lookups and the Stop polling loop, and Done in a finally block in each case.
	/// </summary>
	protected internal TElSharedResource FSharedResource;
	protected internal string FRootDirectory;
	protected internal int FIncomingSpeedLimit;
	protected internal int FOutgoingSpeedLimit;
	protected internal bool FReadOnly;
	protected internal TElFTPSUsers FUsers;
	/// <summary>
	/// Template TLS server that holds cipher suites, versions, certificate storages and the session
	/// pool; each new session receives its TLS settings from it through
	/// AssignTLSParamsFromTemplate, so changes here reach only connections accepted afterwards.
	/// </summary>
	protected internal TElSSLServer FTplServer;
	/// <summary>
	/// Last session id handed out; incremented under the write lock before each assignment, so the
	/// first session gets 1 and ids are not reused while this object lives.
	/// </summary>
	protected internal long FCurSessionId;
	protected internal int FSecurityOptions;
	/// <summary>
	/// Disk adapter created by the constructor and freed in Dispose; CurrentFSAdapter falls back to
	/// it whenever FFileSystemAdapter is null.
	/// </summary>
	protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
	protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
	
	/* events */
	protected internal TSBSimpleFTPSServerBeforeNewConnectionEvent FOnBeforeNewConnection;
	/// <summary>
	/// Each event field below is subscribed to a new session with +=, which captures the delegate
	/// list current at that moment, so handlers added or removed later do not reach sessions that
	/// already exist.
	/// </summary>
	protected internal TSBSimpleFTPSServerNewConnectionEvent FOnNewConnection;
	protected internal TSBSimpleFTPSServerCloseConnectionEvent FOnCloseConnection;
	protected internal TSBSimpleFTPSServerAuthAttemptEvent FOnAuthAttempt;
	protected internal TSBFTPSServerCommandReceivedEvent FOnCommandReceived;
	protected internal TSBFTPSServerCommandProcessedEvent FOnCommandProcessed;
	protected internal TSBFTPSServerTransferProgressEvent FOnTransferProgress;
	protected internal TSBFTPSServerExceptionEvent FOnSessionException;
	protected internal TSBFTPSServerCommandUnhandledEvent FOnCommandUnhandled;
	protected internal TSBFTPSServerSiteCommandEvent FOnSiteCommand;
	protected internal TSBFTPSServerBeforeSendReplyEvent FOnBeforeSendReply;
	protected internal TSBFTPSServerFileAllocateEvent FOnFileAllocate;
	protected internal TSBFTPSServerBeforeMakeDirectoryEvent FOnBeforeMakeDirectory;
	protected internal TSBFTPSServerBeforeRemoveDirectoryEvent FOnBeforeRemoveDirectory;
	protected internal TSBFTPSServerBeforeChangeDirectoryEvent FOnBeforeChangeDirectory;
	protected internal TSBFTPSServerBeforeFileListEvent FOnBeforeFileList;
	protected internal TSBFTPSServerBeforeRequestFileInfoEvent FOnBeforeRequestFileInfo;
	protected internal TSBFTPSServerBeforeFileRetrieveEvent FOnBeforeFileRetrieve;
	protected internal TSBFTPSServerBeforeFileStoreEvent FOnBeforeFileStore;
	protected internal TSBFTPSServerBeforeRemoveFileEvent FOnBeforeRemoveFile;
	protected internal TSBFTPSServerBeforeFileRenameEvent FOnBeforeFileRename;
	protected internal TSBFTPSServerMakeDirectoryEvent FOnMakeDirectory;
	protected internal TSBFTPSServerRemoveDirectoryEvent FOnRemoveDirectory;
	protected internal TSBFTPSServerChangeDirectoryEvent FOnChangeDirectory;
	protected internal TSBFTPSServerFileListEvent FOnFileList;
	protected internal TSBFTPSServerFileListItemEvent FOnFileListItem;
	protected internal TSBFTPSServerFileListCloseEvent FOnFileListClose;
	protected internal TSBFTPSServerRequestFileInfoEvent FOnRequestFileInfo;
	protected internal TSBFTPSServerFileRetrieveEvent FOnFileRetrieve;
	protected internal TSBFTPSServerFileStoreEvent FOnFileStore;
	protected internal TSBFTPSServerReadFileEvent FOnReadFile;
	protected internal TSBFTPSServerWriteFileEvent FOnWriteFile;
	protected internal TSBFTPSServerTransferCompletedEvent FOnTransferCompleted;
	protected internal TSBFTPSServerRemoveFileEvent FOnRemoveFile;
	protected internal TSBFTPSServerFileRenameEvent FOnFileRename;
	protected internal TSBFTPSServerMakeDirectoryResultEvent FOnMakeDirectoryResult;
	protected internal TSBFTPSServerRemoveDirectoryResultEvent FOnRemoveDirectoryResult;
	protected internal TSBFTPSServerChangeDirectoryResultEvent FOnChangeDirectoryResult;
	protected internal TSBFTPSServerRequestFileInfoResultEvent FOnRequestFileInfoResult;
	protected internal TSBFTPSServerFileRetrieveResultEvent FOnFileRetrieveResult;
	protected internal TSBFTPSServerFileStoreResultEvent FOnFileStoreResult;
	protected internal TSBFTPSServerTransferCompletedResultEvent FOnTransferCompletedResult;
	protected internal TSBFTPSServerRemoveFileResultEvent FOnRemoveFileResult;
	protected internal TSBFTPSServerFileRenameResultEvent FOnFileRenameResult;
	protected internal TSBSimpleFTPSServerGetServerObjectEvent FOnGetServerObject;
	protected internal TSBFTPSServerCertificateValidateEvent FOnCertificateValidate;
	protected internal TSBSimpleSSLServerRemoteSignEvent FOnRemoteSign;
	protected internal TSBSimpleSSLServerRemoteDecryptEvent FOnRemoteDecrypt;
	protected internal TSBFTPSServerOpenPassiveLinkEvent FOnOpenPassiveLink;
	/* internal properties */
	protected internal TElClientSocketBinding FLocalBinding;
	/// <summary>
	/// Applied to every accepted socket in HandleListenerNewConnection; Start also reads its
	/// DualStack flag for the listening binding.
	/// </summary>
	protected internal TElSocketSettings FSocketSettings;
	
	/* private methods */
	protected internal void HandleListenerNewConnection(Object Sender, TElSocket Socket,
            ref bool Reject)
	{
		TElSimpleFTPSServer _this = this;
		TElSimpleFTPSServerSessionThread Session = null;
        // Diagnostic output is written only when a global dumper exists and its level is not
        // ddlNone; every logging block in this class uses this same guard.
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleListenerNewConnection", "Calling DoBeforeNewConnection");
        // DoBeforeNewConnection first sets Reject to false, so a connection is refused only if an
        // OnBeforeNewConnection handler sets it to true.
        _this.DoBeforeNewConnection(Socket, ref Reject);
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleListenerNewConnection", "Reject: " + SBUtils.__Global.SBBoolToStr(Reject));
        if (!Reject)
		{
			// The write lock is held while the session is built and added, so Stop and the lookup
			// methods never see a partly configured session in FSessionThreads.
			FSharedResource.WaitToWrite();
			try
			{
				// Socket-level settings are applied before the session wraps the socket, so the
				// session starts with them in force.
				Socket.ApplySettings(FSocketSettings);
				Session = new TElSimpleFTPSServerSessionThread(Socket, this);
				// The thread frees itself when it ends, so this class drops its reference on close
				// (HandleSessionThreadClose) and never frees sessions itself.
				Session.FreeOnTerminate = true;
                // The close notification routes through this object so the session can be removed
                // from FSessionThreads under the lock and OnCloseConnection can be raised.
                Session.OnClose += new TNotifyEvent(HandleSessionThreadClose);
				Session.OnAuthAttempt += FOnAuthAttempt;
				Session.OnCommandReceived += FOnCommandReceived;
				Session.OnCommandProcessed += FOnCommandProcessed;
				Session.OnCommandUnhandled += FOnCommandUnhandled;
				Session.OnTransferProgress += FOnTransferProgress;
				Session.OnException += FOnSessionException;
				Session.OnSiteCommand += FOnSiteCommand;
				Session.OnBeforeSendReply += FOnBeforeSendReply;
				Session.OnFileAllocate += FOnFileAllocate;
				// Certificate validation goes through HandleCertificateValidate instead of the raw
				// field, so a missing OnCertificateValidate handler raises an error instead of
				// being skipped.
				Session.OnCertificateValidate += new TSBFTPSServerCertificateValidateEvent(HandleCertificateValidate);
				Session.OnBeforeMakeDirectory += FOnBeforeMakeDirectory;
				Session.OnBeforeRemoveDirectory += FOnBeforeRemoveDirectory;
				Session.OnBeforeChangeDirectory += FOnBeforeChangeDirectory;
				Session.OnBeforeFileList += FOnBeforeFileList;
				Session.OnBeforeRequestFileInfo += FOnBeforeRequestFileInfo;
				Session.OnBeforeFileRetrieve += FOnBeforeFileRetrieve;
				Session.OnBeforeFileStore += FOnBeforeFileStore;
				Session.OnBeforeRemoveFile += FOnBeforeRemoveFile;
				Session.OnBeforeFileRename += FOnBeforeFileRename;
				Session.OnMakeDirectory += FOnMakeDirectory;
				Session.OnRemoveDirectory += FOnRemoveDirectory;
				Session.OnChangeDirectory += FOnChangeDirectory;
				Session.OnFileList += FOnFileList;
				Session.OnFileListItem += FOnFileListItem;
				Session.OnFileListClose += FOnFileListClose;
				Session.OnRequestFileInfo += FOnRequestFileInfo;
				Session.OnFileRetrieve += FOnFileRetrieve;
				Session.OnFileStore += FOnFileStore;
				Session.OnReadFile += FOnReadFile;
				Session.OnWriteFile += FOnWriteFile;
				Session.OnTransferCompleted += FOnTransferCompleted;
				Session.OnRemoveFile += FOnRemoveFile;
				Session.OnFileRename += FOnFileRename;
				Session.OnMakeDirectoryResult += FOnMakeDirectoryResult;
				Session.OnRemoveDirectoryResult += FOnRemoveDirectoryResult;
				Session.OnChangeDirectoryResult += FOnChangeDirectoryResult;
				Session.OnRequestFileInfoResult += FOnRequestFileInfoResult;
				Session.OnFileRetrieveResult += FOnFileRetrieveResult;
				Session.OnFileStoreResult += FOnFileStoreResult;
				Session.OnTransferCompletedResult += FOnTransferCompletedResult;
				Session.OnRemoveFileResult += FOnRemoveFileResult;
				Session.OnFileRenameResult += FOnFileRenameResult;
				// Remote sign and decrypt are wrapped so the user handler receives this server as
				// sender plus the session's SessionId in place of the session object.
				Session.OnRemoteSign += new TSBSSLRemoteSignEvent(HandleRemoteSign);
				Session.OnRemoteDecrypt += new TSBSSLRemoteDecryptEvent(HandleRemoteDecrypt);
				Session.OnOpenPassiveLink += FOnOpenPassiveLink;
				// A non-empty DataHost overrides the data listen address for every session; when
				// DataHost is null or empty, the address the control socket is bound to on this
				// side is used, so a server on several interfaces opens data ports on the
				// interface the client reached.
				if ((FDataHost != null ? FDataHost.Length : 0) > 0)
					Session.ListenAddress = FDataHost;
				else
					Session.ListenAddress = Socket.BoundAddress;
				// Passed as is, even when empty; with the constructor default the session receives
				// an empty string.
				Session.PassiveModeAddress = FPassiveModeHost;
				Session.AllowAnonymous = _this.AllowAnonymous;
				// Timeouts are stored as int on this class and converted to uint for the session.
				Session.SessionTimeout = (uint)(_this.SessionTimeout);
				Session.HandshakeTimeout = (uint)(_this.HandshakeTimeout);
				Session.FTPSServer.MessageTable = FMessageTable;
				Session.FTPSServer.ImplicitSSL = FImplicitSSL;
				// TLS parameters come from the template at accept time, so changing cipher suites
				// or certificates affects only later connections.
				Session.FTPSServer.AssignTLSParamsFromTemplate(FTplServer);
				Session.FTPSServer.UseUTF8 = FUseUTF8;
				Session.RootDirectory = _this.RootDirectory;
				Session.IncomingSpeedLimit = FIncomingSpeedLimit;
				Session.OutgoingSpeedLimit = FOutgoingSpeedLimit;
				Session.DataPortRangeFrom = FDataPortRangeFrom;
				Session.DataPortRangeTo = FDataPortRangeTo;
				Session.AutoAdjustPortAddress = FAutoAdjustPortAddress;
				Session.OutgoingLocalBinding = FLocalBinding;
				// Incremented while still holding the write lock, so two connections accepted at
				// once cannot get the same id.
				FCurSessionId += 1;
				Session.SessionId = FCurSessionId;
				FSessionThreads.Add(Session);
			}
			finally
			{
				// The lock is released before user code runs, so an OnNewConnection handler can
				// call ListClients or GetConnectionInfo without blocking on the lock this method
				// held.
				FSharedResource.Done();
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleListenerNewConnection", "Calling DoNewConnection");
				_this.DoNewConnection(Session);
				// The session is resumed only after OnNewConnection, so the handler sees the fully
				// configured session before its thread is resumed.
				Session.Resume();
			}
		}
	}
	
	protected internal void HandleSessionThreadClose(Object Sender)
	{
		TElSimpleFTPSServer _this = this;
		// The as cast yields null if Sender is not a session thread; DoCloseConnection then passes
		// null to the handler.
		TElSimpleFTPSServerSessionThread Session  = Sender as TElSimpleFTPSServerSessionThread;
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleSessionThreadClose", "Calling DoCloseConnection");
		// OnCloseConnection is raised before removal, so the session is still listed and can be
		// looked up by id inside the handler.
		_this.DoCloseConnection(Session);
		FSharedResource.WaitToWrite();
		try
		{
			// ArrayList.Remove does nothing when the item is absent, so a session already dropped
			// from the list by Stop is harmless here.
			FSessionThreads.Remove(Sender);
		}
		finally
		{
			FSharedResource.Done();
		}
	}
	
	protected internal void HandleCertificateValidate(Object Sender, TElX509Certificate X509Certificate,
		bool IsDataChanel, ref TSBCertificateValidity Validity, ref int Reason) 
	{
		// The user handler receives the session as sender and fills in Validity and Reason by
		// reference; with no handler, every certificate check fails with error 73740.
		if (FOnCertificateValidate != null)
			FOnCertificateValidate((Sender), X509Certificate, IsDataChanel,
				ref Validity, ref Reason);
		else
			throw new EElSecureServerError(73740, "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.");
	}
	
	protected internal void HandleRemoteSign(Object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto,
	  byte[] Hash, ref byte[] SignedHash)
	{
		// Without an OnRemoteSign handler, SignedHash is left as the session passed it in.
		if (FOnRemoteSign != null)
            FOnRemoteSign(this, (Sender as TElSimpleFTPSServerSessionThread).SessionId, KeyMaterial, Crypto, Hash, ref SignedHash);
	}
	
	protected internal void HandleRemoteDecrypt(Object Sender, TElPublicKeyMaterial KeyMaterial, 
        TElPublicKeyCrypto Crypto, byte[] Data,	ref byte[] DecryptedData)
	{
		// Without an OnRemoteDecrypt handler, DecryptedData is left unchanged.
		if (FOnRemoteDecrypt != null)
            FOnRemoteDecrypt(this, (Sender as TElSimpleFTPSServerSessionThread).SessionId, KeyMaterial, Crypto, Data, ref DecryptedData);
	}
	
	/* private methods - events */
	protected internal void DoBeforeNewConnection(TElSocket Socket, ref bool Reject)
	{
		Reject = false;
		if (FOnBeforeNewConnection != null)
            FOnBeforeNewConnection(this, Socket.RemoteIPAddress, Socket.BoundPort, ref Reject);
	}
	
	protected internal void DoNewConnection(TElSimpleFTPSServerSessionThread Session)
	{
		if (FOnNewConnection != null)
            FOnNewConnection(this, Session);
	}
	
	protected internal void DoCloseConnection(TElSimpleFTPSServerSessionThread Session)
	{
		if (FOnCloseConnection != null)
            FOnCloseConnection(this, Session);
	}
	
	/* protected members */
	protected internal virtual TElFTPSServer CreateServerObject()
	{
		// Returns null unless an OnGetServerObject handler supplies a server object through the
		// ref parameter.
		TElFTPSServer aResult;
		aResult = null;
		if (FOnGetServerObject != null)
            FOnGetServerObject(this, ref aResult);
		return aResult;
	}
	
	protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
	{
		TElCustomFileSystemAdapter result;
		// A user-assigned adapter wins; otherwise the built-in disk adapter from the constructor
		// is returned, so this method never returns null while that default exists.
		if (FFileSystemAdapter == null)
			result = FDefaultFSAdapter;
		else
			result = FFileSystemAdapter;
		return result;
	}
	
	protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
	{
		FFileSystemAdapter = Value;
	}
	
	
	protected internal void SetLocalBinding(TElClientSocketBinding Binding)
	{
		// The binding object owned by this class is kept and filled from Binding, so the field
		// reference never changes and Dispose frees only the object created in the constructor.
		FLocalBinding.Assign(Binding);
	}
	
	protected override void Dispose(bool Disposing)
	{
		TElSimpleFTPSServer _this = this;
		// FDisposed makes repeat calls a no-op apart from the first.
		if (!FDisposed)
		{
			try
			{
				if (Disposing)
				{
					// A running server is stopped first, so all session threads are terminated and
					// out of FSessionThreads before the list and its lock are freed below.
					if (FActive)
						_this.Stop();
					// FreeAndNil takes an object by reference, and C# requires a ref argument to
					// have exactly that type, hence the temporary object variable and the cast
					// back, which stores null into the field.
					object FUsers1 = FUsers;
					SBUtils.__Global.FreeAndNil(ref FUsers1);
					FUsers = (TElFTPSUsers) FUsers1;
					object FSessionThreads1 = FSessionThreads;
					SBUtils.__Global.FreeAndNil(ref FSessionThreads1);
					FSessionThreads = (ArrayList) FSessionThreads1;
					object FDefaultFSAdapter1 = FDefaultFSAdapter;
					SBUtils.__Global.FreeAndNil(ref FDefaultFSAdapter1);
					FDefaultFSAdapter = (TElCustomFileSystemAdapter) FDefaultFSAdapter1;
					object FLocalBinding1 = FLocalBinding;
					SBUtils.__Global.FreeAndNil(ref FLocalBinding1);
					FLocalBinding = (TElClientSocketBinding) FLocalBinding1;
					object FMessageTable1 = FMessageTable;
					SBUtils.__Global.FreeAndNil(ref FMessageTable1);
					FMessageTable = (TElFTPSServerMessageTable) FMessageTable1;
					object FSocketSettings1 = FSocketSettings;
					SBUtils.__Global.FreeAndNil(ref FSocketSettings1);
					FSocketSettings = (TElSocketSettings) FSocketSettings1;
					object FTplServer1 = FTplServer;
					SBUtils.__Global.FreeAndNil(ref FTplServer1);
					FTplServer = (TElSSLServer) FTplServer1;
					object FSharedResource1 = FSharedResource;
					SBUtils.__Global.FreeAndNil(ref FSharedResource1);
					FSharedResource = (TElSharedResource) FSharedResource1;
					GC.SuppressFinalize(this);
				}
				FDisposed = true;
			}
			finally
			{
				// The base class is disposed even if stopping or freeing throws.
				base.Dispose(Disposing);
			}
		}
	}
	
	public bool GetCipherSuite(short Index)
	{
		bool Result;
		// Cipher suite, priority, compression, version, authentication and certificate settings
		// all read or write the template server directly; none are kept on this class.
		Result = FTplServer[Index];
		return Result;
	}
	
	public void SetCipherSuite(short Index, bool Value)
	{
		FTplServer[Index] = Value;
	}
	
	public int GetCipherSuitePriority(short Index)
	{
		int Result;
		Result = FTplServer.get_CipherSuitePriorities(Index);
		return Result;
	}
	
	public void SetCipherSuitePriority(short Index, int Value)
	{
		FTplServer.set_CipherSuitePriorities(Index, Value);
	}
	
	public bool GetCompressionAlgorithms(short Index)
	{
		bool Result;
		Result = FTplServer.get_CompressionAlgorithms(Index);
		return Result;
	}
	
	public void SetCompressionAlgorithms(short Index, bool Value)
	{
		FTplServer.set_CompressionAlgorithms(Index, Value);
	}
	
	public short GetVersions()
	{
		short Result;
		Result = FTplServer.Versions;
		return Result;
	}
	
	public void SetVersions(short Value)
	{
		FTplServer.Versions = Value;
	}
	
	public bool GetClientAuthentication()
	{
		bool Result;
		Result = FTplServer.ClientAuthentication;
		return Result;
	}
	
	public void SetClientAuthentication(bool Value)
	{
		FTplServer.ClientAuthentication = Value;
	}
	
	public TSBAuthenticationLevel GetAuthenticationLevel()
	{
		TSBAuthenticationLevel Result;
		Result = FTplServer.AuthenticationLevel;
		return Result;
	}
	
	public void SetAuthenticationLevel(TSBAuthenticationLevel Value)
	{
		FTplServer.AuthenticationLevel = Value;
	}
	
	public bool GetForceCertificateChain()
	{
		bool Result;
		Result = FTplServer.ForceCertificateChain;
		return Result;
	}
	
	public void SetForceCertificateChain(bool Value)
	{
		FTplServer.ForceCertificateChain = Value;
	}
	
	public TElCustomCertStorage GetCertStorage()
	{
		TElCustomCertStorage Result;
		Result = FTplServer.CertStorage;
		return Result;
	}
	
	public void SetCertStorage(TElCustomCertStorage Value)
	{
		FTplServer.CertStorage = Value;
	}
	
	public TElCustomCertStorage GetClientCertStorage()
	{
		TElCustomCertStorage Result;
		Result = FTplServer.ClientCertStorage;
		return Result;
	}
	
	public void SetClientCertStorage(TElCustomCertStorage Value)
	{
		FTplServer.ClientCertStorage = Value;
	}
	
	public TElSessionPool GetSessionPool()
	{
		TElSessionPool Result;
		Result = FTplServer.SessionPool;
		return Result;
	}
	
	public void SetSessionPool(TElSessionPool Value)
	{
		FTplServer.SessionPool = Value;
	}
	
	public int GetSecurityOptions()
	{
		int Result;
		Result = FSecurityOptions;
		return Result;
	}
	
	public void SetSecurityOptions(int Value)
	{
		FSecurityOptions = Value;
	}
	
	public TElRemoteSigningParams GetRemoteSigningParams()
	{
		TElRemoteSigningParams Result;
		Result = FTplServer.RemoteSigningParams;
		return Result;
	}
	
	/* public members */
	public TElSimpleFTPSServer(TSBComponentBase AOwner) : base()
	{
		// Defaults: port 21, UTF-8 on, implicit SSL and anonymous access off, empty host strings,
		// and data port range 0 to 0.
		FDisposed = false;
		FActive = false;
		FImplicitSSL = false;
		FAllowAnonymous = false;
		FUseUTF8 = true;
		FPort = 21;
		FDataPortRangeFrom = 0;
		FDataPortRangeTo = 0;
		FPassiveModeHost = "";
		FAutoAdjustPortAddress = false;
		FUseIPv6 = false;
		FHost = "";
		FDataHost = "";
		// Default session, handshake and socket timeouts; the session and handshake values are
		// passed to each new session.
		FSessionTimeout = 360000;
		FHandshakeTimeout = 20000;
		FSocketTimeout = 60000;
		FListeningThread = null;
		FSessionThreads = new ArrayList();
		FMessageTable = new TElFTPSServerMessageTable();
		// The message table is filled with defaults so sessions have replies before any user
		// customization.
		FMessageTable.SetDefaults();
		FSharedResource = new TElSharedResource();
		FRootDirectory = "";
		FIncomingSpeedLimit = 0;
		FOutgoingSpeedLimit = 0;
		FFileSystemAdapter = null;
		FCurSessionId = 0;
		FSecurityOptions = 63;
		FLocalBinding = new TElClientSocketBinding();
		FDefaultFSAdapter = new TElDiskFileSystemAdapter();
		FOnBeforeNewConnection = null;
		FOnNewConnection = null;
		FOnCloseConnection = null;
		FOnAuthAttempt = null;
		FOnCommandReceived = null;
		FOnCommandProcessed = null;
		FOnTransferProgress = null;
		FOnCommandUnhandled = null;
		FOnSiteCommand = null;
		FOnBeforeSendReply = null;
		FOnFileAllocate = null;
		FOnBeforeMakeDirectory = null;
		FOnBeforeRemoveDirectory = null;
		FOnBeforeChangeDirectory = null;
		FOnBeforeFileList = null;
		FOnBeforeRequestFileInfo = null;
		FOnBeforeFileRetrieve = null;
		FOnBeforeFileStore = null;
		FOnBeforeRemoveFile = null;
		FOnBeforeFileRename = null;
		FOnMakeDirectory = null;
		FOnRemoveDirectory = null;
		FOnChangeDirectory = null;
		FOnFileList = null;
		FOnFileListItem = null;
		FOnFileListClose = null;
		FOnRequestFileInfo = null;
		FOnFileRetrieve = null;
		FOnFileStore = null;
		FOnReadFile = null;
		FOnWriteFile = null;
		FOnTransferCompleted = null;
		FOnRemoveFile = null;
		FOnFileRename = null;
		FOnMakeDirectoryResult = null;
		FOnRemoveDirectoryResult = null;
		FOnChangeDirectoryResult = null;
		FOnRequestFileInfoResult = null;
		FOnFileRetrieveResult = null;
		FOnFileStoreResult = null;
		FOnTransferCompletedResult = null;
		FOnRemoveFileResult = null;
		FOnFileRenameResult = null;
		FOnOpenPassiveLink = null;
		// Users, the template server and socket settings are created last and owned by this
		// object; Dispose frees each of them.
		FUsers = new TElFTPSUsers(null);
		FTplServer = new TElSSLServer();
		FSocketSettings = new TElSocketSettings(null);
	}

    /// <summary>
    /// Parameterless form; it passes null as the owner.
    /// </summary>
    public TElSimpleFTPSServer() : this(null)
    {
    }

	/* public members - methods */
	public void Start()
	{
		TElSimpleFTPSServer _this = this;
		// The license is checked on every Start, before any socket is created.
		SBUtils.__Global.CheckLicenseKey();
		if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(10))
			throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
		{
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "Start", "Starting server");
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "Start", "Host: " + FHost);
            SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "Start", "Port: " + SBStrUtils.__Global.IntToStr(FPort));
		}
		// Calling Start on a running server restarts it, so changes to Host, Port or UseIPv6 take
		// effect.
		if (_this.Active)
			_this.Stop();
		// Host, Port, UseIPv6 and DualStack are read only here, so changing them while running has
		// no effect until the next Start.
		TElSocket ListenSocket = new TElSocket();
		ListenSocket.SocketType = TSBSocketType.Stream;
		ListenSocket.ListenBinding.LocalIntfAddress = FHost;
		ListenSocket.ListenBinding.Port = FPort;
		ListenSocket.UseIPv6 = FUseIPv6;
		ListenSocket.ListenBinding.DualStack = FSocketSettings.DualStack;
		if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "Start", "UseIPv6: " + SBUtils.__Global.SBBoolToStr(_this.UseIPv6));
		// Bind and Listen report failure as a non-zero result; either failure throws before the
		// listening thread is created, and Active stays false.
		if (ListenSocket.Bind() != 0)
			throw new EElSimpleFTPSServerError("Failed to bind server socket");
		if (ListenSocket.Listen() != 0)
			throw new EElSimpleFTPSServerError("Failed to listen on server socket");
		// The listener is wired to HandleListenerNewConnection and given the socket before Resume,
		// so no connection can arrive without a handler.
		FListeningThread = new TElSimpleFTPSServerListeningThread(this);
		FListeningThread.FreeOnTerminate = true;
		FListeningThread.OnNewConnection += new TSBSimpleFTPSListenerNewConnectionEvent(HandleListenerNewConnection);
		FListeningThread.Socket = ListenSocket;
		FListeningThread.Resume();
		// Active becomes true only after the listener is running, so a failed Start leaves the
		// server inactive.
		FActive = true;
	}
	
	public void Stop()
	{
		TElSimpleFTPSServer _this = this;
		if (_this.Active)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "Stop", "Stoping server");
			// The listener is terminated first so no new session can be added while the existing
			// ones are being shut down.
			FListeningThread.Terminate();
			FListeningThread = null;
			// All sessions are asked to terminate under the write lock; each one that has run
			// removes itself later through HandleSessionThreadClose.
			FSharedResource.WaitToWrite();
			try
			{
				int I = 0;
				int stop = FSessionThreads.Count - 1;
				if (I <= stop) 
				{
					do
					{
						(FSessionThreads[I] as TElSimpleFTPSServerSessionThread).Terminate();
						I++;
					} while(I != stop + 1);
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			FSharedResource.WaitToWrite();
			try
			{
				int I = 0;
				while (I < FSessionThreads.Count)
				{
					if (!(FSessionThreads[I] as TElSimpleFTPSServerSessionThread).Executed)
						FSessionThreads.Remove(FSessionThreads[I]);
					else
						I++;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
			// Polls until the list is empty; the read lock is released before each 10 ms sleep
			// (break still runs the finally), so closing sessions can take the write lock in
			// HandleSessionThreadClose.
			while (true)
			{
				FSharedResource.WaitToRead();
				try
				{
					if (FSessionThreads.Count == 0)
						break;
				}
				finally
				{
					FSharedResource.Done();
				}
				System.Threading.Thread.Sleep(10);
			}
			// Active is cleared only after every session has left the list, so Stop returns only
			// once the list is empty.
			FActive = false;
		}
	}
	
	public void AssignTLSParamsFromTemplate(TElSSLServer Tpl)
	{
		// Loads the template from another TLS server; like the other TLS settings, this reaches
		// only sessions accepted afterwards.
		FTplServer.AssignFromTemplate(Tpl);
	}
	
	public void ConfigureTLS(TSBSSLPredefinedConfiguration Configuration)
	{
		FTplServer.Configure(Configuration);
	}
	
	public void GetConnectionInfo(long ConnectionID, bool IsDataChanel, TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
	{
		// Only a read lock is needed, since the list is searched but not changed.
		FSharedResource.WaitToRead();
		try
		{
			bool Res = false;
			int I = 0;
			int stop = FSessionThreads.Count - 1;
			if (I <= stop) 
			{
				do
				{
					// Linear search by SessionId; the first match fills Info and CertChain for the
					// control or data channel, as IsDataChanel selects.
					if (ConnectionID == (FSessionThreads[I] as TElSimpleFTPSServerSessionThread).SessionId)
					{
						(FSessionThreads[I] as TElSimpleFTPSServerSessionThread).GetConnectionInfo(IsDataChanel, Info, CertChain);
						Res = true;
						break;
					}
					I++;
				} while(I != stop + 1);
			}
			// An unknown id, an id of a session that has already closed, or an empty list all end
			// here with "Wrong connection ID".
			if (!Res)
				throw new EElSimpleFTPSServerError("Wrong connection ID");
		}
		finally
		{
			FSharedResource.Done();
		}
	}
	
	public string GetControlChannelLog(long ConnectionID)
	{
		int I;
		bool Res;
		// Starts empty; it is replaced only on a match, since a missing id throws before it is
		// returned.
		string Result = "";
		Res = false;
		FSharedResource.WaitToRead();
		try
		{
			int stop = FSessionThreads.Count - 1;
			I = 0;
			if (I <= stop) 
			{
				do
				{
					if (ConnectionID == (FSessionThreads[I] as TElSimpleFTPSServerSessionThread).SessionId)
					{
						Result = (FSessionThreads[I] as TElSimpleFTPSServerSessionThread).ControlChannelLog;
						Res = true;
						break;
					}
					I++;
				} while(I != stop + 1);
			}
			if (!Res)
				throw new EElSimpleFTPSServerError("Wrong connection ID");
		}
		finally
		{
			FSharedResource.Done();
		}
		return Result;
	}
	
	public void ListClients(TElStringList SL)
	{
		FSharedResource.WaitToRead();
		try
		{
			int I = 0;
			int stop = FSessionThreads.Count - 1;
			if (I <= stop) 
			{
				do
				{
					TElSimpleFTPSServerSessionThread Session  = FSessionThreads[I] as TElSimpleFTPSServerSessionThread;
					// Appends one "id|address|port" line per session in list order; SL is not
					// cleared first, so earlier lines stay.
					SL.Add(SBStrUtils.__Global.IntToStr(Session.FSessionId) + "|" + Session.FRemoteAddress + "|" + SBStrUtils.__Global.IntToStr(Session.FRemotePort));
					I++;
				} while(I != stop + 1);
			}
		}
		finally
		{
			FSharedResource.Done();
		}
	}
	
	public void DropClient(long ConnectionID, bool Forced)
	{
		int I;
		bool Res;
		Res = false;
		FSharedResource.WaitToRead();
		try
		{
			int stop = FSessionThreads.Count - 1;
			I = 0;
			if (I <= stop) 
			{
				do
				{
					if (ConnectionID == (FSessionThreads[I] as TElSimpleFTPSServerSessionThread).SessionId)
					{
						(FSessionThreads[I] as TElSimpleFTPSServerSessionThread).Terminate();
						Res = true;
						break;
					}
					I++;
				} while(I != stop + 1);
			}
			if (!Res)
				throw new EElSimpleFTPSServerError("Wrong connection ID");
		}
		finally
		{
			FSharedResource.Done();
		}
	}
	
	/* public members - properties */
	public bool Active
	{
		get
		{
			return FActive;
		}
	}
	

	
	public TElFTPSServerMessageTable MessageTable
	{
		get
		{
			return FMessageTable;
		}
	}
	
	
	public TElClientSocketBinding OutgoingLocalBinding
	{
		get
		{
			return FLocalBinding;
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			// Routes through SetLocalBinding, so the value is assigned into the existing binding
			// object rather than replacing it.
			_this.SetLocalBinding(value);
		}
	}
	
	public TElSocketSettings SocketSettings
	{
		get
		{
			return FSocketSettings;
		}
	}
	
	public TElSSLServer TplServer
	{
		get
		{
			return FTplServer;
		}
	}
	
	public TElRemoteSigningParams RemoteSigningParams
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetRemoteSigningParams();
		}
	}
	
	/// <summary>
	/// IndexerName gives this indexer the name CipherSuites in metadata, in place of the default
	/// Item, for languages that see indexers as named properties.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("CipherSuites")]
	public bool this[short Index]
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetCipherSuite(Index);
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetCipherSuite(Index, value);
		}
	}
	
	/// <summary>
	/// Indexed settings are exposed as get_/set_ method pairs, since C# allows only one indexer per
	/// class and the CipherSuites indexer already takes a short.
	/// </summary>
	public int get_CipherSuitePriorities(short Index)
	{
		TElSimpleFTPSServer _this = this;

		return _this.GetCipherSuitePriority(Index);
	}
	public void set_CipherSuitePriorities(short Index, int value)
	{
		TElSimpleFTPSServer _this = this;
		_this.SetCipherSuitePriority(Index, value);
	}
	
	public bool get_CompressionAlgorithms(short Index)
	{
		TElSimpleFTPSServer _this = this;

		return _this.GetCompressionAlgorithms(Index);
	}
	public void set_CompressionAlgorithms(short Index, bool value)
	{
		TElSimpleFTPSServer _this = this;
		_this.SetCompressionAlgorithms(Index, value);
	}
	
	public short Versions
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetVersions();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetVersions(value);
		}
	}
	
	public bool ClientAuthentication
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetClientAuthentication();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetClientAuthentication(value);
		}
	}
	
	public TSBAuthenticationLevel AuthenticationLevel
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetAuthenticationLevel();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetAuthenticationLevel(value);
		}
	}
	
	public bool ForceCertificateChain
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetForceCertificateChain();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetForceCertificateChain(value);
		}
	}
	
	public int SecurityOptions
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetSecurityOptions();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetSecurityOptions(value);
		}
	}
	
	public TElCustomCertStorage CertStorage
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetCertStorage();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetCertStorage(value);
		}
	}
	
	public TElSessionPool SessionPool
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetSessionPool();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetSessionPool(value);
		}
	}
	
	public TElCustomCertStorage ClientCertStorage
	{
		get
		{
			TElSimpleFTPSServer _this = this;

			return _this.GetClientCertStorage();
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetClientCertStorage(value);
		}
	}
	
	/// <summary>
	/// Host and Port are used only by Start for the listening socket.
	/// </summary>
	public string Host
	{
		get
		{
			return FHost;
		}
		set
		{
			FHost = value;
		}
	}
	
	public string PassiveModeHost
	{
		get
		{
			return FPassiveModeHost;
		}
		set
		{
			FPassiveModeHost = value;
		}
	}
	
	/// <summary>
	/// DataHost and the properties below it (data port range, timeouts, root directory, speed
	/// limits, anonymous access, implicit SSL, UTF-8) are read for each accepted connection, so
	/// changes apply to new sessions without a restart.
	/// </summary>
	public string DataHost
	{
		get
		{
			return FDataHost;
		}
		set
		{
			FDataHost = value;
		}
	}
	
	public int Port
	{
		get
		{
			return FPort;
		}
		set
		{
			FPort = value;
		}
	}
	
	public int DataPortRangeFrom
	{
		get
		{
			return FDataPortRangeFrom;
		}
		set
		{
			FDataPortRangeFrom = value;
		}
	}
	
	public int DataPortRangeTo
	{
		get
		{
			return FDataPortRangeTo;
		}
		set
		{
			FDataPortRangeTo = value;
		}
	}
	
	public bool AutoAdjustPortAddress
	{
		get
		{
			return FAutoAdjustPortAddress;
		}
		set
		{
			FAutoAdjustPortAddress = value;
		}
	}
	
	public bool UseIPv6
	{
		get
		{
			return FUseIPv6;
		}
		set
		{
			FUseIPv6 = value;
		}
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
	
	public int SocketTimeout
	{
		get
		{
			return FSocketTimeout;
		}
		set
		{
			FSocketTimeout = value;
		}
	}
	
	public string RootDirectory
	{
		get
		{
			return FRootDirectory;
		}
		set
		{
			FRootDirectory = value;
		}
	}
	
	public bool ReadOnly
	{
		get
		{
			return FReadOnly;
		}
		set
		{
			FReadOnly = value;
		}
	}
	
	public int IncomingSpeedLimit
	{
		get
		{
			return FIncomingSpeedLimit;
		}
		set
		{
			FIncomingSpeedLimit = value;
		}
	}
	
	public int OutgoingSpeedLimit
	{
		get
		{
			return FOutgoingSpeedLimit;
		}
		set
		{
			FOutgoingSpeedLimit = value;
		}
	}
	
	
	public TElCustomFileSystemAdapter FileSystemAdapter
	{
		get
		{
			// May be null; code that needs an adapter uses CurrentFSAdapter, which substitutes the
			// default disk adapter.
			return FFileSystemAdapter;
		}
		set
		{
			TElSimpleFTPSServer _this = this;

			_this.SetFileSystemAdapter(value);
		}
	}
	
	public bool AllowAnonymous
	{
		get
		{
			return FAllowAnonymous;
		}
		set
		{
			FAllowAnonymous = value;
		}
	}
	
	public bool ImplicitSSL
	{
		get
		{
			return FImplicitSSL;
		}
		set
		{
			FImplicitSSL = value;
		}
	}
	
	public bool UseUTF8
	{
		get
		{
			return FUseUTF8;
		}
		set
		{
			FUseUTF8 = value;
		}
	}
	
	public TElFTPSUsers Users
	{
		get
		{
			// The users collection is owned by this object and freed in Dispose, so callers must
			// not keep it past disposal.
			return FUsers;
		}
	}
	
	
	/* events */
	public event TSBSimpleFTPSServerBeforeNewConnectionEvent OnBeforeNewConnection
	{
		// Each event only combines or removes delegates in its backing field; sessions receive the
		// field's value at accept time, so subscribing later does not affect open sessions.
		add { FOnBeforeNewConnection += value; }
		remove { FOnBeforeNewConnection -= value; }
	}

	public event TSBSimpleFTPSServerNewConnectionEvent OnNewConnection
	{
		add { FOnNewConnection += value; }
		remove { FOnNewConnection -= value; }
	}

	public event TSBSimpleFTPSServerCloseConnectionEvent OnCloseConnection
	{
		add { FOnCloseConnection += value; }
		remove { FOnCloseConnection -= value; }
	}

	public event TSBSimpleFTPSServerAuthAttemptEvent OnAuthAttempt
	{
		add { FOnAuthAttempt += value; }
		remove { FOnAuthAttempt -= value; }
	}

	public event TSBFTPSServerCommandReceivedEvent OnCommandReceived
	{
		add { FOnCommandReceived += value; }
		remove { FOnCommandReceived -= value; }
	}

	public event TSBFTPSServerBeforeSendReplyEvent OnBeforeSendReply
	{
		add { FOnBeforeSendReply += value; }
		remove { FOnBeforeSendReply -= value; }
	}

	public event TSBFTPSServerCommandProcessedEvent OnCommandProcessed
	{
		add { FOnCommandProcessed += value; }
		remove { FOnCommandProcessed -= value; }
	}

	public event TSBFTPSServerTransferProgressEvent OnTransferProgress
	{
		add { FOnTransferProgress += value; }
		remove { FOnTransferProgress -= value; }
	}

	public event TSBFTPSServerExceptionEvent OnSessionException
	{
		add { FOnSessionException += value; }
		remove { FOnSessionException -= value; }
	}

	public event TSBFTPSServerCommandUnhandledEvent OnCommandUnhandled
	{
		add { FOnCommandUnhandled += value; }
		remove { FOnCommandUnhandled -= value; }
	}

	public event TSBFTPSServerSiteCommandEvent OnSiteCommand
	{
		add { FOnSiteCommand += value; }
		remove { FOnSiteCommand -= value; }
	}

	public event TSBFTPSServerFileAllocateEvent OnFileAllocate
	{
		add { FOnFileAllocate += value; }
		remove { FOnFileAllocate -= value; }
	}

	public event TSBFTPSServerBeforeMakeDirectoryEvent OnBeforeMakeDirectory
	{
		add { FOnBeforeMakeDirectory += value; }
		remove { FOnBeforeMakeDirectory -= value; }
	}

	public event TSBFTPSServerBeforeRemoveDirectoryEvent OnBeforeRemoveDirectory
	{
		add { FOnBeforeRemoveDirectory += value; }
		remove { FOnBeforeRemoveDirectory -= value; }
	}

	public event TSBFTPSServerBeforeChangeDirectoryEvent OnBeforeChangeDirectory
	{
		add { FOnBeforeChangeDirectory += value; }
		remove { FOnBeforeChangeDirectory -= value; }
	}

	public event TSBFTPSServerBeforeFileListEvent OnBeforeFileList
	{
		add { FOnBeforeFileList += value; }
		remove { FOnBeforeFileList -= value; }
	}

	public event TSBFTPSServerBeforeRequestFileInfoEvent OnBeforeRequestFileInfo
	{
		add { FOnBeforeRequestFileInfo += value; }
		remove { FOnBeforeRequestFileInfo -= value; }
	}

	public event TSBFTPSServerBeforeFileRetrieveEvent OnBeforeFileRetrieve
	{
		add { FOnBeforeFileRetrieve += value; }
		remove { FOnBeforeFileRetrieve -= value; }
	}

	public event TSBFTPSServerBeforeFileStoreEvent OnBeforeFileStore
	{
		add { FOnBeforeFileStore += value; }
		remove { FOnBeforeFileStore -= value; }
	}

	public event TSBFTPSServerBeforeRemoveFileEvent OnBeforeRemoveFile
	{
		add { FOnBeforeRemoveFile += value; }
		remove { FOnBeforeRemoveFile -= value; }
	}

	public event TSBFTPSServerBeforeFileRenameEvent OnBeforeFileRename
	{
		add { FOnBeforeFileRename += value; }
		remove { FOnBeforeFileRename -= value; }
	}

	public event TSBFTPSServerMakeDirectoryEvent OnMakeDirectory
	{
		add { FOnMakeDirectory += value; }
		remove { FOnMakeDirectory -= value; }
	}

	public event TSBFTPSServerRemoveDirectoryEvent OnRemoveDirectory
	{
		add { FOnRemoveDirectory += value; }
		remove { FOnRemoveDirectory -= value; }
	}

	public event TSBFTPSServerChangeDirectoryEvent OnChangeDirectory
	{
		add { FOnChangeDirectory += value; }
		remove { FOnChangeDirectory -= value; }
	}

	public event TSBFTPSServerFileListEvent OnFileList
	{
		add { FOnFileList += value; }
		remove { FOnFileList -= value; }
	}

	public event TSBFTPSServerFileListItemEvent OnFileListItem
	{
		add { FOnFileListItem += value; }
		remove { FOnFileListItem -= value; }
	}

	public event TSBFTPSServerFileListCloseEvent OnFileListClose
	{
		add { FOnFileListClose += value; }
		remove { FOnFileListClose -= value; }
	}

	public event TSBFTPSServerRequestFileInfoEvent OnRequestFileInfo
	{
		add { FOnRequestFileInfo += value; }
		remove { FOnRequestFileInfo -= value; }
	}

	public event TSBFTPSServerFileRetrieveEvent OnFileRetrieve
	{
		add { FOnFileRetrieve += value; }
		remove { FOnFileRetrieve -= value; }
	}

	public event TSBFTPSServerFileStoreEvent OnFileStore
	{
		add { FOnFileStore += value; }
		remove { FOnFileStore -= value; }
	}

	public event TSBFTPSServerReadFileEvent OnReadFile
	{
		add { FOnReadFile += value; }
		remove { FOnReadFile -= value; }
	}

	public event TSBFTPSServerWriteFileEvent OnWriteFile
	{
		add { FOnWriteFile += value; }
		remove { FOnWriteFile -= value; }
	}

	public event TSBFTPSServerTransferCompletedEvent OnTransferCompleted
	{
		add { FOnTransferCompleted += value; }
		remove { FOnTransferCompleted -= value; }
	}

	public event TSBFTPSServerRemoveFileEvent OnRemoveFile
	{
		add { FOnRemoveFile += value; }
		remove { FOnRemoveFile -= value; }
	}

	public event TSBFTPSServerFileRenameEvent OnFileRename
	{
		add { FOnFileRename += value; }
		remove { FOnFileRename -= value; }
	}

	public event TSBFTPSServerMakeDirectoryResultEvent OnMakeDirectoryResult
	{
		add { FOnMakeDirectoryResult += value; }
		remove { FOnMakeDirectoryResult -= value; }
	}

	public event TSBFTPSServerRemoveDirectoryResultEvent OnRemoveDirectoryResult
	{
		add { FOnRemoveDirectoryResult += value; }
		remove { FOnRemoveDirectoryResult -= value; }
	}

	public event TSBFTPSServerChangeDirectoryResultEvent OnChangeDirectoryResult
	{
		add { FOnChangeDirectoryResult += value; }
		remove { FOnChangeDirectoryResult -= value; }
	}

	public event TSBFTPSServerRequestFileInfoResultEvent OnRequestFileInfoResult
	{
		add { FOnRequestFileInfoResult += value; }
		remove { FOnRequestFileInfoResult -= value; }
	}

	public event TSBFTPSServerFileRetrieveResultEvent OnFileRetrieveResult
	{
		add { FOnFileRetrieveResult += value; }
		remove { FOnFileRetrieveResult -= value; }
	}

	public event TSBFTPSServerFileStoreResultEvent OnFileStoreResult
	{
		add { FOnFileStoreResult += value; }
		remove { FOnFileStoreResult -= value; }
	}

	public event TSBFTPSServerTransferCompletedResultEvent OnTransferCompletedResult
	{
		add { FOnTransferCompletedResult += value; }
		remove { FOnTransferCompletedResult -= value; }
	}

	public event TSBFTPSServerRemoveFileResultEvent OnRemoveFileResult
	{
		add { FOnRemoveFileResult += value; }
		remove { FOnRemoveFileResult -= value; }
	}

	public event TSBFTPSServerFileRenameResultEvent OnFileRenameResult
	{
		add { FOnFileRenameResult += value; }
		remove { FOnFileRenameResult -= value; }
	}

	/// <summary>
	/// Consulted only by CreateServerObject, which returns null when no handler is attached.
	/// </summary>
	public event TSBSimpleFTPSServerGetServerObjectEvent OnGetServerObject
	{
		add { FOnGetServerObject += value; }
		remove { FOnGetServerObject -= value; }
	}

	public event TSBFTPSServerCertificateValidateEvent OnCertificateValidate
	{
		// Leaving this event without a handler makes every certificate check on every session
		// throw.
		add { FOnCertificateValidate += value; }
		remove { FOnCertificateValidate -= value; }
	}

	public event TSBSimpleSSLServerRemoteSignEvent OnRemoteSign
	{
		add { FOnRemoteSign += value; }
		remove { FOnRemoteSign -= value; }
	}

	public event TSBSimpleSSLServerRemoteDecryptEvent OnRemoteDecrypt
	{
		add { FOnRemoteDecrypt += value; }
		remove { FOnRemoteDecrypt -= value; }
	}

	public event TSBFTPSServerOpenPassiveLinkEvent OnOpenPassiveLink
	{
		add { FOnOpenPassiveLink += value; }
		remove { FOnOpenPassiveLink -= value; }
	}	
}
}
