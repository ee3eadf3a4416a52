/*
 * Runs one FTP/FTPS client session on its own thread. Execute opens a TElFTPSServer protocol
 * object and polls it. The Handle methods, wired to that object in the constructor, do the socket
 * reads and answer each file-system request. Outgoing control and data bytes are queued in
 * FCmdSpool and FDataSpool by the send handlers, and the Execute loop sends them while also
 * enforcing the handshake and idle timeouts. Request handlers first consult an optional Before
 * event whose Action value picks rejection, application callbacks or the file-system adapter, then
 * fire a Result event. When the loop ends, OnClose fires and Cleanup frees everything the session
 * owns.
 */
using System;
using SBThreading;
using SBConstants;
using SBTypes;
using SBFTPSServer;
using SBFTPSCommon;
using SBUtils;
using SBCustomFSAdapter;
using SBCustomCertStorage;
using SBSocket;
using SBSSLConstants;
using SBSSLCommon;
using SBStrUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBStringList;
using SBBaseClasses;
using SBSSLServer;
using SBDumper;

namespace SBSimpleFTPSServer
{
	/// <summary>
	/// Handlers receive Allow already set by the session's own check: true for an allowed anonymous
	/// login, otherwise the stored user's password verdict. They may overwrite it either way. For
	/// anonymous logins, the final value also decides whether AnonymousLogin becomes true.
	/// </summary>
	public delegate void TSBSimpleFTPSServerAuthAttemptEvent(object Sender, string Login, string Password, ref bool Allow);
}

namespace SBSimpleFTPSServer
{
	/// <summary>
	/// Per-connection worker thread. It owns its control socket, data sockets, protocol object,
	/// client-chain store and local binding, and frees them in Cleanup. The file-system adapter is
	/// freed only when ReleaseFileSystemAdapter is set.
	/// </summary>
	public class TElSimpleFTPSServerSessionThread : TElThread 
	{
		protected internal bool FDisposed;
		/// <summary>
		/// Protocol engine that parses commands and raises the request events handled below. It is
		/// taken from the owner's CreateServerObject when possible, otherwise created directly, and
		/// it is freed in Cleanup.
		/// </summary>
		protected internal TElFTPSServer FFTPSServer;
		protected internal TElSimpleFTPSServer FOwner;
		protected internal TElSocket FSocket;
		protected internal TElSocket FDataSocket;
		/// <summary>
		/// Control-channel bytes waiting to be sent. HandleFTPSServerCmdSend appends to it and
		/// Execute trims the sent prefix, so the array length always equals the number of pending
		/// bytes.
		/// </summary>
		protected internal byte[] FCmdSpool;
		/// <summary>
		/// Outgoing data-channel buffer. Unlike FCmdSpool, its capacity can exceed the pending byte
		/// count, which FDataSpoolLen tracks. It starts at 263168 bytes and is never shrunk.
		/// </summary>
		protected internal byte[] FDataSpool;
		/// <summary>
		/// Number of valid bytes at the front of FDataSpool. Execute sends from offset 0 and shifts
		/// any unsent remainder down. CloseDataConnection sets it to 0, which discards queued data.
		/// </summary>
		protected internal int FDataSpoolLen;
		/// <summary>
		/// Passive-mode listener created by the PASV and EPSV handlers. While it exists and
		/// FDataSocket is null, the data connection is still waiting for the client to connect.
		/// </summary>
		protected internal TElSocket FDataListeningSocket;
		protected internal TElMemoryCertStorage FClientChain;
		/// <summary>
		/// Listing state for adapter listings. FDirList holds a directory's entries and is walked
		/// by FDirListIndex. FDirListEntry holds a single file's entry when the listed path is a
		/// file. HandleFTPSServerFileListItemRequest hands them out one per call.
		/// </summary>
		protected internal TElVFSEntryInformationList FDirList;
		protected internal TElVFSEntryInformation FDirListEntry;
		protected internal int FDirListIndex;
		/// <summary>
		/// Chooses who does file I/O for the current transfer. The value 2 routes reads, writes and
		/// closes to the OnReadFile, OnWriteFile and OnTransferCompleted callbacks; any other value
		/// uses the file-system adapter. It is copied from the Before event's Action by the
		/// retrieve and store handlers.
		/// </summary>
		protected internal int FFileAction;
		/// <summary>
		/// Non-null while a file transfer is open. In adapter mode it is the adapter's file handle.
		/// In callback mode it is a bare placeholder object whose only job is to mark the transfer
		/// as open.
		/// </summary>
		protected internal object FOpenedFile;
		/// <summary>
		/// Same role as FFileAction, but for listings: 2 means OnFileListItem and OnFileListClose
		/// supply and end the listing instead of the adapter.
		/// </summary>
		protected internal int FListAction;
		/// <summary>
		/// True from a successful list request until the last item is handed out, the listing
		/// completes or a transfer is aborted. While false, the item handler answers 104448.
		/// </summary>
		protected internal bool FListStarted;
		protected internal uint FSessionTimeout;
		protected internal uint FHandshakeTimeout;
		/// <summary>
		/// Set by the first received command. Until then, the handshake timeout applies in addition
		/// to the session timeout.
		/// </summary>
		protected internal bool FCmdReceived;
		protected internal uint FSocketTimeout;
		protected internal bool FAllowAnonymous;
		protected internal bool FAnonymousLogin;
		protected internal string FListenAddress;
		protected internal string FPassiveModeAddress;
		/// <summary>
		/// Target of active-mode data connections, stored from PORT by
		/// HandleFTPSServerDataPortChange. The defaults are the client's IP and port 20.
		/// </summary>
		protected internal string FDataAddress;
		protected internal int FDataPort;
		protected internal long FSessionId;
		/// <summary>
		/// Client endpoint copied at construction. GetConnectionInfo reports these strings rather
		/// than reading the socket.
		/// </summary>
		protected internal string FRemoteAddress;
		protected internal int FRemotePort;
		/// <summary>
		/// 0 until a transfer is requested. It becomes 1 when a download request passes its Before
		/// event, and 2 when an upload request does and the server is not read-only.
		/// FCurrOpFilename then holds the client's path as sent. Neither is reset when the transfer
		/// ends.
		/// </summary>
		protected internal int FCurrOpType;
		protected internal string FCurrOpFilename;
		
		/// <summary>
		/// The event to be called if authentication attempt is made at the time a valid login is received.
		/// </summary>
		protected internal TSBSimpleFTPSServerAuthAttemptEvent FOnAuthAttempt;
		
		/// <summary>
		/// Called when caller is able to modify server reply prior to sending it to client.
		/// </summary>
		protected internal TSBFTPSServerBeforeSendReplyEvent FOnBeforeSendReply;
		
		/// <summary>
		/// Called when the command (and both its parameters, if any) was received from the remote client.
		/// </summary>
		protected internal TSBFTPSServerCommandReceivedEvent FOnCommandReceived;
		
		/// <summary>
		/// Called after a command is processed by the server.
		/// </summary>
		protected internal TSBFTPSServerCommandProcessedEvent FOnCommandProcessed;
		
		/// <summary>
		/// Called when transfer progress changes.
		/// </summary>
		protected internal TSBFTPSServerTransferProgressEvent FOnTransferProgress;
		
		/// <summary>
		/// Called when the server should return the list of additional SITE commands it supports.
		/// </summary>
		protected internal TSBFTPSServerSiteCommandEvent FOnSiteCommand;
		
		/// <summary>
		/// Called when the application reports that it has encountering an exception.
		/// </summary>
		protected internal TSBFTPSServerExceptionEvent FOnException;
		
		/// <summary>
		/// Called when the session is closed
		/// </summary>
		protected internal TNotifyEvent FOnClose;
		
		/// <summary>
		/// Called after ALLO command in the case when file allocation was enabled in the server
		///  (for example, to prepare area on disk where file will be uploading).
		/// </summary>
		protected internal TSBFTPSServerFileAllocateEvent FOnFileAllocate;
		
		/// <summary>
		/// Occurs when a client sends an MKD command or its equivalent (e.g., XMKD).
		/// </summary>
		protected internal TSBFTPSServerBeforeMakeDirectoryEvent FOnBeforeMakeDirectory;
		
		/// <summary>
		/// Occurs when a client sends an RMD command or its equivalent (e.g., XRMD).
		/// </summary>
		protected internal TSBFTPSServerBeforeRemoveDirectoryEvent FOnBeforeRemoveDirectory;
		
		/// <summary>
		/// Occurs when a client sends an CWD command or its equivalent (e.g., XWCD).
		/// </summary>
		protected internal TSBFTPSServerBeforeChangeDirectoryEvent FOnBeforeChangeDirectory;
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or MLSD) 
		/// to request list of files and/or directories.
		/// </summary>
		protected internal TSBFTPSServerBeforeFileListEvent FOnBeforeFileList;
		
		/// <summary>
		/// Occurs when a client requests file/directory information via MLST command.
		/// </summary>
		protected internal TSBFTPSServerBeforeRequestFileInfoEvent FOnBeforeRequestFileInfo;
		
		/// <summary>
		/// Occurs when a client sends RETR command.
		/// </summary>
		protected internal TSBFTPSServerBeforeFileRetrieveEvent FOnBeforeFileRetrieve;
		
		/// <summary>
		/// Occurs when a client sends STOR command.
		/// </summary>
		protected internal TSBFTPSServerBeforeFileStoreEvent FOnBeforeFileStore;
		
		/// <summary>
		/// Occurs when a client sends DELE command.
		/// </summary>
		protected internal TSBFTPSServerBeforeRemoveFileEvent FOnBeforeRemoveFile;
		
		/// <summary>
		/// Occurs when a client sends a RNTO or its equivalent (e.g., XRNM) after a RNFR command is issued.
		///  RNFR and RNTO commands are used successively to rename a file.
		/// </summary>
		protected internal TSBFTPSServerBeforeFileRenameEvent FOnBeforeFileRename;
		
		/// <summary>
		/// Occurs when a client sends an MKD command or its equivalent (e.g., XMKD).
		/// </summary>
		protected internal TSBFTPSServerMakeDirectoryEvent FOnMakeDirectory;
		
		/// <summary>
		/// Occurs when a client sends an RMD command or its equivalent (e.g., XRMD).
		/// </summary>
		protected internal TSBFTPSServerRemoveDirectoryEvent FOnRemoveDirectory;
		
		/// <summary>
		/// Occurs when a client sends an CWD command or its equivalent (e.g., XWCD).
		/// </summary>
		protected internal TSBFTPSServerChangeDirectoryEvent FOnChangeDirectory;
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or 
		/// MLSD) to request list of files and/or directories.
		/// </summary>
		protected internal TSBFTPSServerFileListEvent FOnFileList;
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or MLSD)
		///  to request list of files and/or directories and when previously OnFileList was successfully returned.
		/// </summary>
		protected internal TSBFTPSServerFileListItemEvent FOnFileListItem;
		
		/// <summary>
		/// Occurs when a client finished listing directory.
		/// </summary>
		protected internal TSBFTPSServerFileListCloseEvent FOnFileListClose;
		
		/// <summary>
		/// Occurs when a client requests file/directory information via MLST command.
		/// </summary>
		protected internal TSBFTPSServerRequestFileInfoEvent FOnRequestFileInfo;
		
		/// <summary>
		/// Occurs when a client sends RETR command. The application must return TRUE 
		/// in the Success parameter if going to open specified file for read access; 
		/// otherwise FALSE must be returned to reject that operation.
		/// </summary>
		protected internal TSBFTPSServerFileRetrieveEvent FOnFileRetrieve;
		
		/// <summary>
		/// Occurs when a client sends one of the file upload commands (STOR, STOU, or APPE).
		/// </summary>
		protected internal TSBFTPSServerFileStoreEvent FOnFileStore;
		
		/// <summary>
		/// Called when the server needs data to send over data connection to a client.
		/// </summary>
		protected internal TSBFTPSServerReadFileEvent FOnReadFile;
		
		/// <summary>
		/// Called when the server receives data from a client over data connection.
		/// </summary>
		protected internal TSBFTPSServerWriteFileEvent FOnWriteFile;
		
		/// <summary>
		/// Occurs when a transfer is completed through OnFileStore operation.
		/// </summary>
		protected internal TSBFTPSServerTransferCompletedEvent FOnTransferCompleted;
		
		/// <summary>
		/// Occurs when upload identified by OnFileStore operation is completed and result 
		/// (error code) of the upload needs to be checked.
		/// </summary>
		protected internal TSBFTPSServerTransferCompletedResultEvent FOnTransferCompletedResult;
		
		/// <summary>
		/// Occurs when a client sends DELE command.
		/// </summary>
		protected internal TSBFTPSServerRemoveFileEvent FOnRemoveFile;
		
		/// <summary>
		/// Occurs when a client sends a RNTO or its equivalent (e.g., XRNM) after a RNFR 
		/// command is issued and after OnBeforeFileRename operation is completed.
		/// </summary>
		protected internal TSBFTPSServerFileRenameEvent FOnFileRename;
		
		/// <summary>
		/// Occurs after OnMakeDirectory operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerMakeDirectoryResultEvent FOnMakeDirectoryResult;
		
		/// <summary>
		/// Occurs after OnRemoveDirectory operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerRemoveDirectoryResultEvent FOnRemoveDirectoryResult;
		
		/// <summary>
		/// Occurs after OnChangeDirectory operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerChangeDirectoryResultEvent FOnChangeDirectoryResult;
		
		/// <summary>
		/// Occurs after OnRequestFileInfo operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerRequestFileInfoResultEvent FOnRequestFileInfoResult;
		
		/// <summary>
		/// Occurs after OnFileRetrieve operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerFileRetrieveResultEvent FOnFileRetrieveResult;
		
		/// <summary>
		/// Occurs after OnFileStore operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerFileStoreResultEvent FOnFileStoreResult;
		
		/// <summary>
		/// Occurs after OnRemoveFile operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerRemoveFileResultEvent FOnRemoveFileResult;
		
		/// <summary>
		/// Occurs after OnFileRename operation has returned result for that operation.
		/// </summary>
		protected internal TSBFTPSServerFileRenameResultEvent FOnFileRenameResult;
		
		/// <summary>
		/// Called during certificate validation in case of client authentication.
		/// </summary>
		protected internal TSBFTPSServerCertificateValidateEvent FOnCertificateValidate;
		
		/// <summary>
		/// Intercepts requests for signing a hash from a remote party involved in authentication.
		/// </summary>
		protected internal TSBSSLRemoteSignEvent FOnRemoteSign;
		
		/// <summary>
		/// Intercepts requests for decryption of some data received from a remote party involved in authentication.
		/// </summary>
		protected internal TSBSSLRemoteDecryptEvent FOnRemoteDecrypt;
		
		/// <summary>
		/// Called for opening of link that will be used for file transfer in passive mode.
		/// </summary>
		protected internal TSBFTPSServerOpenPassiveLinkEvent FOnOpenPassiveLink;
		
		/// <summary>
		/// Called when a client attempts to authenticate with a login and a password.
		/// </summary>
		public event TSBSimpleFTPSServerAuthAttemptEvent OnAuthAttempt
		{
			// The add and remove accessors of this and every following event combine into, or
			// strip from, the matching private delegate field. The Handle methods check that field
			// for null before invoking it.
			add
			{
				FOnAuthAttempt = (TSBSimpleFTPSServerAuthAttemptEvent)Delegate.Combine(FOnAuthAttempt, value);
			}
			remove
			{
				FOnAuthAttempt = (TSBSimpleFTPSServerAuthAttemptEvent)Delegate.Remove(FOnAuthAttempt, value);
			}
		}
		
		/// <summary>
		/// Called when the command (and both its parameters, if any) was received from the remote client.
		/// </summary>
		public event TSBFTPSServerCommandReceivedEvent OnCommandReceived
		{
			add
			{
				FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Combine(FOnCommandReceived, value);
			}
			remove
			{
				FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Remove(FOnCommandReceived, value);
			}
		}
		
		/// <summary>
		/// Called after a command is processed by the server.
		/// </summary>
		public event TSBFTPSServerCommandProcessedEvent OnCommandProcessed
		{
			add
			{
				FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Combine(FOnCommandProcessed, value);
			}
			remove
			{
				FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Remove(FOnCommandProcessed, value);
			}
		}
		
		/// <summary>
		/// Called when caller is able to modify server reply prior to sending it to client.
		/// </summary>
		public event TSBFTPSServerBeforeSendReplyEvent OnBeforeSendReply
		{
			add
			{
				FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Combine(FOnBeforeSendReply, value);
			}
			remove
			{
				FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Remove(FOnBeforeSendReply, value);
			}
		}
		
		/// <summary>
		/// Called when transfer progress changes.
		/// </summary>
		public event TSBFTPSServerTransferProgressEvent OnTransferProgress
		{
			add
			{
				FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Combine(FOnTransferProgress, value);
			}
			remove
			{
				FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Remove(FOnTransferProgress, value);
			}
		}
		
		/// <summary>
		/// Called when the session is closed
		/// </summary>
		public event TNotifyEvent OnClose
		{
			add
			{
				FOnClose = (TNotifyEvent)Delegate.Combine(FOnClose, value);
			}
			remove
			{
				FOnClose = (TNotifyEvent)Delegate.Remove(FOnClose, value);
			}
		}
		
		/// <summary>
		/// Called when the application reports that it has encountering an exception.
		/// </summary>
		public event TSBFTPSServerExceptionEvent OnException
		{
			add
			{
				FOnException = (TSBFTPSServerExceptionEvent)Delegate.Combine(FOnException, value);
			}
			remove
			{
				FOnException = (TSBFTPSServerExceptionEvent)Delegate.Remove(FOnException, value);
			}
		}
		
		/// <summary>
		/// Occurs during command processing if base FTP server does not understand an incoming command or FTP Server does not support required feature.
		/// This operation allows application to extend base FTP Server functionality.
		/// </summary>
		public event TSBFTPSServerCommandUnhandledEvent OnCommandUnhandled
		{
			add
			{
				FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Combine(FOnCommandUnhandled, value);
			}
			remove
			{
				FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Remove(FOnCommandUnhandled, value);
			}
		}
		
		/// <summary>
		/// Called when the server should return the list of additional SITE commands it supports.
		/// </summary>
		public event TSBFTPSServerSiteCommandEvent OnSiteCommand
		{
			add
			{
				FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Combine(FOnSiteCommand, value);
			}
			remove
			{
				FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Remove(FOnSiteCommand, value);
			}
		}
		
		/// <summary>
		/// Called after ALLO command in the case when file allocation was enabled in the server
		///  (for example, to prepare area on disk where file will be uploading).
		/// </summary>
		public event TSBFTPSServerFileAllocateEvent OnFileAllocate
		{
			add
			{
				FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Combine(FOnFileAllocate, value);
			}
			remove
			{
				FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Remove(FOnFileAllocate, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an MKD command or its equivalent (e.g., XMKD).
		/// </summary>
		public event TSBFTPSServerBeforeMakeDirectoryEvent OnBeforeMakeDirectory
		{
			add
			{
				FOnBeforeMakeDirectory = (TSBFTPSServerBeforeMakeDirectoryEvent)Delegate.Combine(FOnBeforeMakeDirectory, value);
			}
			remove
			{
				FOnBeforeMakeDirectory = (TSBFTPSServerBeforeMakeDirectoryEvent)Delegate.Remove(FOnBeforeMakeDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an RMD command or its equivalent (e.g., XRMD).
		/// </summary>
		public event TSBFTPSServerBeforeRemoveDirectoryEvent OnBeforeRemoveDirectory
		{
			add
			{
				FOnBeforeRemoveDirectory = (TSBFTPSServerBeforeRemoveDirectoryEvent)Delegate.Combine(FOnBeforeRemoveDirectory, value);
			}
			remove
			{
				FOnBeforeRemoveDirectory = (TSBFTPSServerBeforeRemoveDirectoryEvent)Delegate.Remove(FOnBeforeRemoveDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an CWD command or its equivalent (e.g., XWCD).
		/// </summary>
		public event TSBFTPSServerBeforeChangeDirectoryEvent OnBeforeChangeDirectory
		{
			add
			{
				FOnBeforeChangeDirectory = (TSBFTPSServerBeforeChangeDirectoryEvent)Delegate.Combine(FOnBeforeChangeDirectory, value);
			}
			remove
			{
				FOnBeforeChangeDirectory = (TSBFTPSServerBeforeChangeDirectoryEvent)Delegate.Remove(FOnBeforeChangeDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or MLSD) 
		/// to request list of files and/or directories.
		/// </summary>
		public event TSBFTPSServerBeforeFileListEvent OnBeforeFileList
		{
			add
			{
				FOnBeforeFileList = (TSBFTPSServerBeforeFileListEvent)Delegate.Combine(FOnBeforeFileList, value);
			}
			remove
			{
				FOnBeforeFileList = (TSBFTPSServerBeforeFileListEvent)Delegate.Remove(FOnBeforeFileList, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client requests file/directory information via MLST command.
		/// </summary>
		public event TSBFTPSServerBeforeRequestFileInfoEvent OnBeforeRequestFileInfo
		{
			add
			{
				FOnBeforeRequestFileInfo = (TSBFTPSServerBeforeRequestFileInfoEvent)Delegate.Combine(FOnBeforeRequestFileInfo, value);
			}
			remove
			{
				FOnBeforeRequestFileInfo = (TSBFTPSServerBeforeRequestFileInfoEvent)Delegate.Remove(FOnBeforeRequestFileInfo, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends RETR command.
		/// </summary>
		public event TSBFTPSServerBeforeFileRetrieveEvent OnBeforeFileRetrieve
		{
			add
			{
				FOnBeforeFileRetrieve = (TSBFTPSServerBeforeFileRetrieveEvent)Delegate.Combine(FOnBeforeFileRetrieve, value);
			}
			remove
			{
				FOnBeforeFileRetrieve = (TSBFTPSServerBeforeFileRetrieveEvent)Delegate.Remove(FOnBeforeFileRetrieve, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends STOR command.
		/// </summary>
		public event TSBFTPSServerBeforeFileStoreEvent OnBeforeFileStore
		{
			add
			{
				FOnBeforeFileStore = (TSBFTPSServerBeforeFileStoreEvent)Delegate.Combine(FOnBeforeFileStore, value);
			}
			remove
			{
				FOnBeforeFileStore = (TSBFTPSServerBeforeFileStoreEvent)Delegate.Remove(FOnBeforeFileStore, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends DELE command.
		/// </summary>
		public event TSBFTPSServerBeforeRemoveFileEvent OnBeforeRemoveFile
		{
			add
			{
				FOnBeforeRemoveFile = (TSBFTPSServerBeforeRemoveFileEvent)Delegate.Combine(FOnBeforeRemoveFile, value);
			}
			remove
			{
				FOnBeforeRemoveFile = (TSBFTPSServerBeforeRemoveFileEvent)Delegate.Remove(FOnBeforeRemoveFile, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends a RNTO or its equivalent (e.g., XRNM) after a RNFR command is issued.
		///  RNFR and RNTO commands are used successively to rename a file.
		/// </summary>
		public event TSBFTPSServerBeforeFileRenameEvent OnBeforeFileRename
		{
			add
			{
				FOnBeforeFileRename = (TSBFTPSServerBeforeFileRenameEvent)Delegate.Combine(FOnBeforeFileRename, value);
			}
			remove
			{
				FOnBeforeFileRename = (TSBFTPSServerBeforeFileRenameEvent)Delegate.Remove(FOnBeforeFileRename, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an MKD command or its equivalent (e.g., XMKD).
		/// </summary>
		public event TSBFTPSServerMakeDirectoryEvent OnMakeDirectory
		{
			add
			{
				FOnMakeDirectory = (TSBFTPSServerMakeDirectoryEvent)Delegate.Combine(FOnMakeDirectory, value);
			}
			remove
			{
				FOnMakeDirectory = (TSBFTPSServerMakeDirectoryEvent)Delegate.Remove(FOnMakeDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an RMD command or its equivalent (e.g., XRMD).
		/// </summary>
		public event TSBFTPSServerRemoveDirectoryEvent OnRemoveDirectory
		{
			add
			{
				FOnRemoveDirectory = (TSBFTPSServerRemoveDirectoryEvent)Delegate.Combine(FOnRemoveDirectory, value);
			}
			remove
			{
				FOnRemoveDirectory = (TSBFTPSServerRemoveDirectoryEvent)Delegate.Remove(FOnRemoveDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends an CWD command or its equivalent (e.g., XWCD).
		/// </summary>
		public event TSBFTPSServerChangeDirectoryEvent OnChangeDirectory
		{
			add
			{
				FOnChangeDirectory = (TSBFTPSServerChangeDirectoryEvent)Delegate.Combine(FOnChangeDirectory, value);
			}
			remove
			{
				FOnChangeDirectory = (TSBFTPSServerChangeDirectoryEvent)Delegate.Remove(FOnChangeDirectory, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or 
		/// MLSD) to request list of files and/or directories.
		/// </summary>
		public event TSBFTPSServerFileListEvent OnFileList
		{
			add
			{
				FOnFileList = (TSBFTPSServerFileListEvent)Delegate.Combine(FOnFileList, value);
			}
			remove
			{
				FOnFileList = (TSBFTPSServerFileListEvent)Delegate.Remove(FOnFileList, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client invokes one of the LIST equivalents (for example, NLST or MLSD)
		///  to request list of files and/or directories and when previously OnFileList was successfully returned.
		/// </summary>
		public event TSBFTPSServerFileListItemEvent OnFileListItem
		{
			add
			{
				FOnFileListItem = (TSBFTPSServerFileListItemEvent)Delegate.Combine(FOnFileListItem, value);
			}
			remove
			{
				FOnFileListItem = (TSBFTPSServerFileListItemEvent)Delegate.Remove(FOnFileListItem, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client finished listing directory.
		/// </summary>
		public event TSBFTPSServerFileListCloseEvent OnFileListClose
		{
			add
			{
				FOnFileListClose = (TSBFTPSServerFileListCloseEvent)Delegate.Combine(FOnFileListClose, value);
			}
			remove
			{
				FOnFileListClose = (TSBFTPSServerFileListCloseEvent)Delegate.Remove(FOnFileListClose, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client requests file/directory information via MLST command.
		/// </summary>
		public event TSBFTPSServerRequestFileInfoEvent OnRequestFileInfo
		{
			add
			{
				FOnRequestFileInfo = (TSBFTPSServerRequestFileInfoEvent)Delegate.Combine(FOnRequestFileInfo, value);
			}
			remove
			{
				FOnRequestFileInfo = (TSBFTPSServerRequestFileInfoEvent)Delegate.Remove(FOnRequestFileInfo, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends RETR command. The application must return TRUE 
		/// in the Success parameter if going to open specified file for read access; 
		/// otherwise FALSE must be returned to reject that operation.
		/// </summary>
		public event TSBFTPSServerFileRetrieveEvent OnFileRetrieve
		{
			add
			{
				FOnFileRetrieve = (TSBFTPSServerFileRetrieveEvent)Delegate.Combine(FOnFileRetrieve, value);
			}
			remove
			{
				FOnFileRetrieve = (TSBFTPSServerFileRetrieveEvent)Delegate.Remove(FOnFileRetrieve, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends one of the file upload commands (STOR, STOU, or APPE).
		/// </summary>
		public event TSBFTPSServerFileStoreEvent OnFileStore
		{
			add
			{
				FOnFileStore = (TSBFTPSServerFileStoreEvent)Delegate.Combine(FOnFileStore, value);
			}
			remove
			{
				FOnFileStore = (TSBFTPSServerFileStoreEvent)Delegate.Remove(FOnFileStore, value);
			}
		}
		
		/// <summary>
		/// Called when the server needs data to send over data connection to a client.
		/// </summary>
		public event TSBFTPSServerReadFileEvent OnReadFile
		{
			add
			{
				FOnReadFile = (TSBFTPSServerReadFileEvent)Delegate.Combine(FOnReadFile, value);
			}
			remove
			{
				FOnReadFile = (TSBFTPSServerReadFileEvent)Delegate.Remove(FOnReadFile, value);
			}
		}
		
		/// <summary>
		/// Called when the server receives data from a client over data connection.
		/// </summary>
		public event TSBFTPSServerWriteFileEvent OnWriteFile
		{
			add
			{
				FOnWriteFile = (TSBFTPSServerWriteFileEvent)Delegate.Combine(FOnWriteFile, value);
			}
			remove
			{
				FOnWriteFile = (TSBFTPSServerWriteFileEvent)Delegate.Remove(FOnWriteFile, value);
			}
		}
		
		/// <summary>
		/// Occurs when a transfer is completed through OnFileStore operation.
		/// </summary>
		public event TSBFTPSServerTransferCompletedEvent OnTransferCompleted
		{
			add
			{
				FOnTransferCompleted = (TSBFTPSServerTransferCompletedEvent)Delegate.Combine(FOnTransferCompleted, value);
			}
			remove
			{
				FOnTransferCompleted = (TSBFTPSServerTransferCompletedEvent)Delegate.Remove(FOnTransferCompleted, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends DELE command.
		/// </summary>
		public event TSBFTPSServerRemoveFileEvent OnRemoveFile
		{
			add
			{
				FOnRemoveFile = (TSBFTPSServerRemoveFileEvent)Delegate.Combine(FOnRemoveFile, value);
			}
			remove
			{
				FOnRemoveFile = (TSBFTPSServerRemoveFileEvent)Delegate.Remove(FOnRemoveFile, value);
			}
		}
		
		/// <summary>
		/// Occurs when a client sends a RNTO or its equivalent (e.g., XRNM) after a RNFR 
		/// command is issued and after OnBeforeFileRename operation is completed.
		/// </summary>
		public event TSBFTPSServerFileRenameEvent OnFileRename
		{
			add
			{
				FOnFileRename = (TSBFTPSServerFileRenameEvent)Delegate.Combine(FOnFileRename, value);
			}
			remove
			{
				FOnFileRename = (TSBFTPSServerFileRenameEvent)Delegate.Remove(FOnFileRename, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnMakeDirectory operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerMakeDirectoryResultEvent OnMakeDirectoryResult
		{
			add
			{
				FOnMakeDirectoryResult = (TSBFTPSServerMakeDirectoryResultEvent)Delegate.Combine(FOnMakeDirectoryResult, value);
			}
			remove
			{
				FOnMakeDirectoryResult = (TSBFTPSServerMakeDirectoryResultEvent)Delegate.Remove(FOnMakeDirectoryResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnRemoveDirectory operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerRemoveDirectoryResultEvent OnRemoveDirectoryResult
		{
			add
			{
				FOnRemoveDirectoryResult = (TSBFTPSServerRemoveDirectoryResultEvent)Delegate.Combine(FOnRemoveDirectoryResult, value);
			}
			remove
			{
				FOnRemoveDirectoryResult = (TSBFTPSServerRemoveDirectoryResultEvent)Delegate.Remove(FOnRemoveDirectoryResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnChangeDirectory operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerChangeDirectoryResultEvent OnChangeDirectoryResult
		{
			add
			{
				FOnChangeDirectoryResult = (TSBFTPSServerChangeDirectoryResultEvent)Delegate.Combine(FOnChangeDirectoryResult, value);
			}
			remove
			{
				FOnChangeDirectoryResult = (TSBFTPSServerChangeDirectoryResultEvent)Delegate.Remove(FOnChangeDirectoryResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnRequestFileInfo operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerRequestFileInfoResultEvent OnRequestFileInfoResult
		{
			add
			{
				FOnRequestFileInfoResult = (TSBFTPSServerRequestFileInfoResultEvent)Delegate.Combine(FOnRequestFileInfoResult, value);
			}
			remove
			{
				FOnRequestFileInfoResult = (TSBFTPSServerRequestFileInfoResultEvent)Delegate.Remove(FOnRequestFileInfoResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnFileRetrieve operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerFileRetrieveResultEvent OnFileRetrieveResult
		{
			add
			{
				FOnFileRetrieveResult = (TSBFTPSServerFileRetrieveResultEvent)Delegate.Combine(FOnFileRetrieveResult, value);
			}
			remove
			{
				FOnFileRetrieveResult = (TSBFTPSServerFileRetrieveResultEvent)Delegate.Remove(FOnFileRetrieveResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnFileStore operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerFileStoreResultEvent OnFileStoreResult
		{
			add
			{
				FOnFileStoreResult = (TSBFTPSServerFileStoreResultEvent)Delegate.Combine(FOnFileStoreResult, value);
			}
			remove
			{
				FOnFileStoreResult = (TSBFTPSServerFileStoreResultEvent)Delegate.Remove(FOnFileStoreResult, value);
			}
		}
		
		/// <summary>
		/// Occurs when upload identified by OnFileStore operation is completed and result 
		/// (error code) of the upload needs to be checked.
		/// </summary>
		public event TSBFTPSServerTransferCompletedResultEvent OnTransferCompletedResult
		{
			add
			{
				FOnTransferCompletedResult = (TSBFTPSServerTransferCompletedResultEvent)Delegate.Combine(FOnTransferCompletedResult, value);
			}
			remove
			{
				FOnTransferCompletedResult = (TSBFTPSServerTransferCompletedResultEvent)Delegate.Remove(FOnTransferCompletedResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnRemoveFile operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerRemoveFileResultEvent OnRemoveFileResult
		{
			add
			{
				FOnRemoveFileResult = (TSBFTPSServerRemoveFileResultEvent)Delegate.Combine(FOnRemoveFileResult, value);
			}
			remove
			{
				FOnRemoveFileResult = (TSBFTPSServerRemoveFileResultEvent)Delegate.Remove(FOnRemoveFileResult, value);
			}
		}
		
		/// <summary>
		/// Occurs after OnFileRename operation has returned result for that operation.
		/// </summary>
		public event TSBFTPSServerFileRenameResultEvent OnFileRenameResult
		{
			add
			{
				FOnFileRenameResult = (TSBFTPSServerFileRenameResultEvent)Delegate.Combine(FOnFileRenameResult, value);
			}
			remove
			{
				FOnFileRenameResult = (TSBFTPSServerFileRenameResultEvent)Delegate.Remove(FOnFileRenameResult, value);
			}
		}
		
		/// <summary>
		/// Called during certificate validation in case of client authentication.
		/// </summary>
		public event TSBFTPSServerCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value);
			}
			remove
			{
				FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value);
			}
		}
		
		/// <summary>
		/// Intercepts requests for signing a hash from a remote party involved in authentication.
		/// </summary>
		public event TSBSSLRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value);
			}
			remove
			{
				FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value);
			}
		}
		
		/// <summary>
		/// Intercepts requests for decryption of some data received from a remote party involved in authentication.
		/// </summary>
		public event TSBSSLRemoteDecryptEvent OnRemoteDecrypt
		{
			add
			{
				FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Combine(FOnRemoteDecrypt, value);
			}
			remove
			{
				FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Remove(FOnRemoteDecrypt, value);
			}
		}
		
		/// <summary>
		/// Called for opening of link that will be used for file transfer in passive mode.
		/// </summary>
		public event TSBFTPSServerOpenPassiveLinkEvent OnOpenPassiveLink
		{
			add
			{
				FOnOpenPassiveLink = (TSBFTPSServerOpenPassiveLinkEvent)Delegate.Combine(FOnOpenPassiveLink, value);
			}
			remove
			{
				FOnOpenPassiveLink = (TSBFTPSServerOpenPassiveLinkEvent)Delegate.Remove(FOnOpenPassiveLink, value);
			}
		}
		
		/// <summary>
		/// Tick count of the last successful send or receive on either channel, seeded when Execute
		/// starts. Both timeouts in Execute measure idle time from this value.
		/// </summary>
		protected internal uint FLastActivityTime;
		/// <summary>
		/// Client-visible working directory in '/'-separated form. File-system paths are built from
		/// it by AppendToCurrentDirectory and handed to the adapter, whose BasePath is
		/// FRootDirectory.
		/// </summary>
		protected internal string FCurrentDirectory;
		protected internal string FRootDirectory;
		/// <summary>
		/// Offset from the last REST command. The change-directory, directory make and remove,
		/// listing, data-port, status, SITE, allocate and working-directory handlers clear it, and
		/// a successful open consumes it. A REST therefore reaches a transfer only when none of
		/// those run in between.
		/// </summary>
		protected internal long FRestartAt;
		protected internal int FIncomingSpeedLimit;
		protected internal int FOutgoingSpeedLimit;
		/// <summary>
		/// Deferred-close flag, set when the protocol object asks to close an open data connection.
		/// Execute acts on it only once FDataSpoolLen reaches 0, so queued data is still delivered.
		/// </summary>
		protected internal bool FCloseDataConnection;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		/// <summary>
		/// When true, Cleanup frees FFileSystemAdapter. Password authentication sets it when it
		/// clones the owner's adapter for this session.
		/// </summary>
		protected internal bool FReleaseFileSystemAdapter;
		protected internal int FDataPortRangeFrom;
		protected internal int FDataPortRangeTo;
		protected internal bool FAutoAdjustPortAddress;
		protected internal TSBFTPSServerCommandUnhandledEvent FOnCommandUnhandled;
		protected internal TElClientSocketBinding FLocalBinding;
		/// <summary>
		/// True only while HandleFTPSServerFileAppendRequest runs. The shared store handler then
		/// opens without flag 16 and passes the append state to OnBeforeFileStore and OnFileStore.
		/// </summary>
		protected internal bool FAppend;
		/// <summary>
		/// Running transcript of command names, one per line. Each line is prefixed '&lt;&lt;&lt;'
		/// when the command is received and '&gt;&gt;&gt;' when it is processed. The log grows for
		/// the whole session.
		/// </summary>
		protected internal string FControlChannelLog;
		/// <summary>
		/// A data connection counts as open only when a data socket exists and is connected. A
		/// passive listener still waiting for a client, or an active connect that failed, both read
		/// as false.
		/// </summary>
		protected internal bool GetDataConnectionOpened()
		{
			bool result;
			result = FDataSocket != null && FDataSocket.State == TSBSocketState.ssConnected;
			return result;
		}
		
		/// <summary>
		/// Directory that is assigned to user as root at user authentication.
		/// </summary>
		public string RootDirectory
		{
			get
			{
				return FRootDirectory;
			}
			// The setter trims the value through SetRootDirectory and also moves an existing
			// adapter's BasePath, so changing it mid-session rebases every later path.
			set
			{
				SetRootDirectory(value);
			}
		}
		
		/// <summary>
		/// Directory that is used as current working directory for client.
		/// </summary>
		public string CurrentDirectory
		{
			get
			{
				return FCurrentDirectory;
			}
			// The setter normalises the value through SetCurrentDirectory and maps an empty result
			// to "/". No existence check is made.
			set
			{
				SetCurrentDirectory(value);
			}
		}
		
		/// <summary>
		/// True after an anonymous login accepted by HandleFTPSServerPasswordAuth. Any
		/// non-anonymous password attempt resets it to false.
		/// </summary>
		public bool AnonymousLogin
		{
			get
			{
				return FAnonymousLogin;
			}
		}
		
		/// <summary>
		/// Live view of GetDataConnectionOpened; Execute checks it on every pass of its loop.
		/// </summary>
		public bool DataConnectionOpened
		{
			get
			{
				return GetDataConnectionOpened();
			}
		}
		
		/// <summary>
		/// Gets the FTPS server object that processes the session protocol.
		/// </summary>
		public TElFTPSServer FTPSServer
		{
			get
			{
				return FFTPSServer;
			}
		}
		
		/// <summary>
		/// Gets socket used for control transfer.
		/// </summary>
		public TElSocket Socket
		{
			get
			{
				return FSocket;
			}
		}
		
		/// <summary>
		/// Gets certificate chain provided by client.
		/// </summary>
		public TElMemoryCertStorage ClientChain
		{
			get
			{
				return FClientChain;
			}
		}
		
		/// <summary>
		/// Gets or sets address that will be assigned to data connection listening socket.
		/// </summary>
		public string ListenAddress
		{
			get
			{
				return FListenAddress;
			}
			set
			{
				FListenAddress = value;
			}
		}
		
		/// <summary>
		/// Gets or sets address that will be passed to the client in response to PASV command.
		/// </summary>
		public string PassiveModeAddress
		{
			get
			{
				return FPassiveModeAddress;
			}
			set
			{
				FPassiveModeAddress = value;
			}
		}
		
		/// <summary>
		/// Gets or sets inactivity timeout in milliseconds after which the session is closed.
		/// </summary>
		public uint SessionTimeout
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
		
		/// <summary>
		/// Gets or sets timeout in milliseconds used when waiting to receive the first command from client.
		/// </summary>
		public uint HandshakeTimeout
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
		
		/// <summary>
		/// Gets or sets timeout used when connecting the data channel in active mode.
		/// </summary>
		public uint SocketTimeout
		{
			// Only the active-mode Connect in OpenDataConnection uses this value. The control and
			// data Send and Receive calls pass the owner's SocketTimeout instead.
			get
			{
				return FSocketTimeout;
			}
			set
			{
				FSocketTimeout = value;
			}
		}
		
		/// <summary>
		/// Gets or sets maximum allowed number of bytes to be received through the sockets 
		/// used in this server. Issue 0 to this option to use socket-based timeouts (i.e.,
		///  no speed limits will be applied).
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets maximum allowed number of bytes to be sent through the sockets used 
		/// in this server. Issue 0 to this option to use socket-based timeouts (i.e., no 
		/// speed limits will be applied).
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets start of port range from which port will be taken when client 
		/// connects on data channel in passive mode.
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets end of port range from which port will be taken when client connects on data channel in passive mode.
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets whether the client's remote address is used for the data connection instead of the address specified in PORT command.
		/// </summary>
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
		
		/// <summary>
		/// Determines if the session will allow anonymous authentication.
		/// </summary>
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
		
		/// <summary>
		/// Gets or sets the file system adapter used by the component.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			// The setter only stores the reference. Whether Cleanup frees the adapter depends on
			// ReleaseFileSystemAdapter. If the field is still null when a login succeeds, the
			// owner's adapter is cloned into it.
			set
			{
				FFileSystemAdapter = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether file system adapter needs to be released when component is destroyed.
		/// </summary>
		public bool ReleaseFileSystemAdapter
		{
			get
			{
				return FReleaseFileSystemAdapter;
			}
			set
			{
				FReleaseFileSystemAdapter = value;
			}
		}

		/// <summary>
		///  Gets or sets local binding used for outgoing data connections
		/// </summary>
		public TElClientSocketBinding OutgoingLocalBinding
		{
			get
			{
				return FLocalBinding;
			}
			// The binding passed in is copied into the session's own object with Assign, so the
			// caller keeps its instance. The session's copy is freed in Cleanup.
			set
			{
				SetLocalBinding(value);
			}
		}
		
		/// <summary>
		/// Identifier stored on behalf of the owner; nothing shown here reads it.
		/// </summary>
		public long SessionId
		{
			get
			{
				return FSessionId;
			}
			set
			{
				FSessionId = value;
			}
		}
		
		/// <summary>
		/// Read-only access to the transcript that the command received and command processed
		/// handlers build.
		/// </summary>
		public string ControlChannelLog
		{
			get
			{
				return FControlChannelLog;
			}
		}
		
		/// <summary>
		/// 0, 1 or 2, as set by the retrieve and store handlers; it keeps its last value after the
		/// transfer ends.
		/// </summary>
		public int CurrOpType
		{
			get
			{
				return FCurrOpType;
			}
		}
		
		public string CurrOpFilename
		{
			get
			{
				return FCurrOpFilename;
			}
		}
		
		/// <summary>
		/// Thread execution routine.
		/// </summary>
		protected override void Execute()
		{
			// The outer try makes Cleanup run after the OnClose notification. OnClose handlers can
			// therefore still read FTPSServer, Socket and ClientChain before they are freed.
			try
			{
				try
				{
					// Seeding the activity clock here makes the handshake timer count from thread
					// start.
					FLastActivityTime = SBUtils.__Global.GetTickCount();
					FFTPSServer.Open();
					// The loop ends when the thread is terminated, the protocol object becomes
					// inactive, a send fails or a timeout expires. Every exit path closes the
					// control socket.
					while ((!(Terminated)) && (FFTPSServer.Active))
					{
						// Each pass gives the protocol object a chance to process input, then
						// sends whatever the send callbacks have queued.
						FFTPSServer.DataAvailable();
						// The control spool is flushed only when bytes are queued and the socket
						// is writable right now (CanSend with zero wait), so the loop does not
						// block here.
						if ((((FCmdSpool != null)? FCmdSpool.Length : 0) > 0) && (FSocket.State == TSBSocketState.ssConnected) && FSocket.CanSend(0))
						{
							int wr = (FCmdSpool != null)? FCmdSpool.Length : 0;
							// A nonzero result means the send failed. The protocol session is
							// closed rather than retried.
							if (FSocket.Send(FCmdSpool, 0, wr, FOwner.SocketTimeout, ref wr) != 0)
							{
								FFTPSServer.Close();
								break;
							}
							if (wr > 0)
							{
								FLastActivityTime = SBUtils.__Global.GetTickCount();
								// On a partial send, the unsent tail is kept at the front.
								// Example: with 100 bytes queued and wr = 60, bytes 60..99 move to
								// 0..39 and the array shrinks to 40.
								if (wr < (((FCmdSpool != null)? FCmdSpool.Length : 0)))
								{
									SBUtils.__Global.SBMove(FCmdSpool, wr, FCmdSpool, 0, ((FCmdSpool != null)? FCmdSpool.Length : 0) - wr);
								}
								SBUtils.__Global.SetLength(ref FCmdSpool, ((FCmdSpool != null)? FCmdSpool.Length : 0) - wr);
							}
						}
						// The data spool is drained the same way, but against FDataSpoolLen,
						// because the array can be larger than its contents.
						if (FDataSpoolLen > 0 && DataConnectionOpened && FDataSocket.CanSend(0))
						{
							int wr = FDataSpoolLen;
							if (FDataSocket.Send(FDataSpool, 0, wr, FOwner.SocketTimeout, ref wr) != 0)
							{
								// On a data send failure, the protocol object is told that the
								// data connection and the transfer are over before the local
								// sockets are closed. The control channel keeps running.
								FFTPSServer.CloseDataConnection();
								FFTPSServer.TransferDataFinished();
								CloseDataConnection();
							}
							else
							{
								if (wr > 0)
								{
									FLastActivityTime = SBUtils.__Global.GetTickCount();
									if (wr < FDataSpoolLen)
										SBUtils.__Global.SBMove(FDataSpool, wr, FDataSpool, 0, FDataSpoolLen - wr);
									FDataSpoolLen -= wr;
								}
							}
						}
						// A deferred close requested through FCloseDataConnection takes effect
						// only once every queued data byte has been sent.
						if (DataConnectionOpened && FCloseDataConnection && FDataSpoolLen == 0)
						{
							CloseDataConnection();
						}
						// The handshake timeout applies only until the first command arrives. It
						// is measured from the last activity, so any exchange before that command
						// restarts it. A value of 0 disables the check.
						if ((!(FCmdReceived)) && FHandshakeTimeout != 0)
						{
							uint tt = SBUtils.__Global.GetTickCount();
							if (SBUtils.__Global.TickDiff(FLastActivityTime, tt) > FHandshakeTimeout)
							{
								FFTPSServer.Close();
								FSocket.Close(true);
								break;
							}
						}
						// Idle timeout for the whole session; 0 disables it. With the default of
						// 360000 ms, six minutes without a successful send or receive ends the
						// session.
						if (FSessionTimeout != 0)
						{
							uint tt = SBUtils.__Global.GetTickCount();
							if (SBUtils.__Global.TickDiff(FLastActivityTime, tt) > FSessionTimeout)
							{
								FFTPSServer.Close();
								FSocket.Close(true);
								break;
							}
						}
						// A dropped control socket deactivates the protocol object. The check
						// below then closes the socket and leaves the loop.
						if (FSocket.State != TSBSocketState.ssConnected && FFTPSServer.Active)
							FFTPSServer.Close();
						// Termination can be requested from outside, or by a failed PASV or EPSV
						// bind. Either way the session is closed from inside the thread.
						if (Terminated)
						{
							FFTPSServer.Close();
							FSocket.Close(true);
							break;
						}
						if (!(FFTPSServer.Active))
						{
							FSocket.Close(true);
							break;
						}
						// A 1 ms sleep keeps the polling loop from spinning at full speed while
						// idle.
						System.Threading.Thread.Sleep(1);
					}
				}
				catch (Exception E)
				{
					// The global handler decides first. When it returns true, the exception
					// propagates, and OnClose and Cleanup still run. Otherwise the exception is
					// reported through OnException and the connection is dropped.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					
					if (FOnException != null)
						FOnException(this, E);
					FSocket.Close(true);
				}
				finally
				{
					if (FOnClose != null)
						FOnClose(this);
				}
			}
			finally
			{
				Cleanup();
			}
		}
		
		/// <summary>
		/// Releases resources in dependency order. Data sockets go first, then the protocol object
		/// is closed while its sockets still exist, then the owned objects are freed. FreeAndNil
		/// works through an object reference, hence the cast back into each typed field, which ends
		/// up null.
		/// </summary>
		protected internal virtual void Cleanup()
		{
			// The listener check is needed as well: a PASV that was never accepted leaves only
			// FDataListeningSocket to free.
			if (DataConnectionOpened || FDataListeningSocket != null)
				CloseDataConnection();
			if (FFTPSServer.Active)
				FFTPSServer.Close();
			// A caller-supplied adapter is left alone unless ReleaseFileSystemAdapter was set.
			if (FReleaseFileSystemAdapter)
			{
				object adapterRef = FFileSystemAdapter;
				SBUtils.__Global.FreeAndNil(ref adapterRef);
				FFileSystemAdapter = (TElCustomFileSystemAdapter)adapterRef;
			}
			object bindingRef = FLocalBinding;
			SBUtils.__Global.FreeAndNil(ref bindingRef);
			FLocalBinding = (TElClientSocketBinding)bindingRef;
			object serverRef = FFTPSServer;
			SBUtils.__Global.FreeAndNil(ref serverRef);
			FFTPSServer = (TElFTPSServer)serverRef;
			object socketRef = FSocket;
			SBUtils.__Global.FreeAndNil(ref socketRef);
			FSocket = (TElSocket)socketRef;
			object chainRef = FClientChain;
			SBUtils.__Global.FreeAndNil(ref chainRef);
			FClientChain = (TElMemoryCertStorage)chainRef;
		}
		
		/// <summary>
		/// Establishes the data channel according to the protocol object's mode. Active mode
		/// connects out synchronously, waiting up to SocketTimeout. Passive mode makes one Accept
		/// call on the listener, which may return without a socket, so callers retry later. Both
		/// paths clear a pending deferred close, because the new connection replaces the old one.
		/// </summary>
		protected internal void OpenDataConnection()
		{
			int rv ;
			if (!FFTPSServer.PassiveMode)
			{
				FDataSocket = new TElSocket();
				FDataSocket.ApplySettings(FOwner.SocketSettings);
				FDataSocket.UseIPv6 = FOwner.UseIPv6;
				// The PORT address is used only when it is present and AutoAdjustPortAddress is
				// off. Otherwise the data connection goes to the host that opened the control
				// connection.
				if ((((FDataAddress != null)? FDataAddress.Length : 0) > 0) && !AutoAdjustPortAddress)
				   FDataSocket.Address = FDataAddress;
				else
				   FDataSocket.Address = FSocket.RemoteIPAddress;
				FDataSocket.Port = FDataPort;
				FDataSocket.IncomingSpeedLimit = FIncomingSpeedLimit;
				FDataSocket.OutgoingSpeedLimit = FOutgoingSpeedLimit;
				// Applies the session's outgoing binding, so the data connection leaves from the
				// configured local interface or port.
				FDataSocket.OutgoingLocalBinding = FLocalBinding;
				try
				{
					rv = FDataSocket.Connect((int)FSocketTimeout);
				}
				catch (Exception)
				{
					// Exceptions from Connect are folded into the same failure path as a nonzero
					// result.
					rv = -1;
				}
				// On failure the socket is freed, leaving FDataSocket null. DataConnectionOpened
				// then reads false and HandleFTPSServerDataConnectionNeeded reports disconnected.
				if (rv != 0)
				{
					object dataSocketRef = FDataSocket;
					SBUtils.__Global.FreeAndNil(ref dataSocketRef);
					FDataSocket = (TElSocket)dataSocketRef;
				}
			}
			else
			{
				if (FDataListeningSocket != null)
				{
					// Accept leaves FDataSocket null when no client has connected yet. The caller
					// then sees a pending status and tries again later.
					FDataListeningSocket.Accept(1, ref FDataSocket);
					if (FDataSocket != null)
					{
						FDataSocket.IncomingSpeedLimit = FIncomingSpeedLimit;
						FDataSocket.OutgoingSpeedLimit = FOutgoingSpeedLimit;
						FDataSocket.ApplySettings(FOwner.SocketSettings);
						// With the global quick-disposal option, the listener is freed right after
						// one accept, so any further data connection needs a new PASV or EPSV.
						if (__Global.G_FTPQuickListeningSocketDisposal)
						{
							object listeningSocketRef = FDataListeningSocket;
							SBUtils.__Global.FreeAndNil(ref listeningSocketRef);
							FDataListeningSocket = (TElSocket)listeningSocketRef;
						}
					}
				}
			}
			FCloseDataConnection = false;
		}
		
		/// <summary>
		/// Discards any unsent data and closes both the listener and the data socket, leaving both
		/// fields null. When neither exists, only the spool count is reset.
		/// </summary>
		protected internal void CloseDataConnection()
		{
			FDataSpoolLen = 0;
			if (FDataListeningSocket != null)
			{
				FDataListeningSocket.Close(true);
				object listeningSocketRef = FDataListeningSocket;
				SBUtils.__Global.FreeAndNil(ref listeningSocketRef);
				FDataListeningSocket = (TElSocket)listeningSocketRef;
			}
			if (FDataSocket != null)
			{
				FDataSocket.Close(true);
				object dataSocketRef = FDataSocket;
				SBUtils.__Global.FreeAndNil(ref dataSocketRef);
				FDataSocket = (TElSocket)dataSocketRef;
			}
		}
		
		/// <summary>
		/// Returns true and stores 103443 in ErrCode when the owner is read-only. Otherwise ErrCode
		/// is left unchanged, and callers overwrite it themselves on the false branch.
		/// </summary>
		protected internal bool CheckReadOnly(ref int ErrCode)
		{
			bool result;
			result = FOwner.ReadOnly;
			if (result)
				ErrCode = 103443;
			return result;
		}
		
		/// <summary>
		/// Resolves a client path into a normalised absolute virtual path. A relative path is
		/// appended to the components of FCurrentDirectory; a path starting with '/' or '\'
		/// replaces them. Empty segments are dropped, '.' is removed, and '..' removes itself and
		/// its predecessor. Returns "" if '..' would climb above the root, and "/" when nothing
		/// remains. Example: current "/pub/docs" with path "../img/./a.txt" gives "/pub/img/a.txt".
		/// </summary>
		protected internal string AppendToCurrentDirectory(string Path)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "AppendToCurrentDirectory", "Path: " + Path);
			}
			// An empty path resolves to the current directory unchanged. For example,
			// LocalPathForPath("") yields the adapter path of the current directory.
			if (((Path != null)? Path.Length : 0) == 0)
			{
				return FCurrentDirectory;
			}
			string result;
			TElStringList components = new TElStringList();
			int StartPos ;
			int EndPos ;
			try
			{
				// Only a relative path starts from the current directory's components. Both
				// separators are accepted on input.
				if (Path[0] != '/' && Path[0] != '\\')
				{
					StartPos = 0;
					while (StartPos <= (((FCurrentDirectory != null)? FCurrentDirectory.Length : 0) - 1))
					{
						// Skip one leading separator, then scan to the next one. With doubled
						// separators the scan is empty, nothing is added, and the next pass skips
						// the following separator.
						if (FCurrentDirectory[StartPos] == '/' || FCurrentDirectory[StartPos] == '\\')
							++StartPos;
						for (EndPos = StartPos; EndPos <= (((FCurrentDirectory != null)? FCurrentDirectory.Length : 0) - 1) && FCurrentDirectory[EndPos] != '/' && FCurrentDirectory[EndPos] != '\\'; ++EndPos)
						{
						
						}
						if (EndPos > StartPos)
							components.Add(SBStrUtils.__Global.StringSubstring(FCurrentDirectory, StartPos, EndPos - StartPos));
						StartPos = EndPos;
					}
				}
				StartPos = 0;
				while (StartPos <= (((Path != null)? Path.Length : 0) - 1))
				{
					if (Path[StartPos] == '/' || Path[StartPos] == '\\')
						++StartPos;
					for (EndPos = StartPos; EndPos <= (((Path != null)? Path.Length : 0) - 1) && Path[EndPos] != '/' && Path[EndPos] != '\\'; ++EndPos)
					{
					
					}
					if (EndPos > StartPos)
						components.Add(SBStrUtils.__Global.StringSubstring(Path, StartPos, EndPos - StartPos));
					StartPos = EndPos;
				}
				int i = 0;
				while (i < components.Count)
				{
					// Climbing above the root is rejected rather than clamped. Example: current
					// "/a" with path "../.." gives [a, .., ..], which becomes [..] after the first
					// step; the leading '..' then makes the method return "".
					if (components[i] == "..")
					{
						if (i == 0)
						{
							return "";
						}
						// The '..' is removed first, then its parent at i-1. Stepping i back by
						// one makes the element that moved into slot i-1 the next one examined.
						components.RemoveAt(i);
						components.RemoveAt(i - 1);
						--i;
					}
					else
						if (components[i] == ".")
					{
						// '.' is removed without advancing i, because the next element has moved
						// into slot i.
						components.RemoveAt(i);
					}
					else
						i++;
				}
				// Each component is prefixed with '/', so a non-root result never ends with a
				// separator.
				if (components.Count == 0)
					result = "/";
				else
				{
					result = "";
					for (int I = 0; I <= components.Count - 1; I++)
						result += "/" + components[I];
				}
			}
			finally
			{
				// Freeing in finally releases the list even on the early "" return or an
				// exception.
				object componentsRef = components;
				SBUtils.__Global.FreeAndNil(ref componentsRef);
				components = (TElStringList)componentsRef;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "AppendToCurrentDirectory", "Result: " + result);
			}
			return result;
		}
		
		/// <summary>
		/// Resolves a client path with AppendToCurrentDirectory and replaces '/' with the adapter's
		/// separator. The rooted result is handed to the adapter, whose BasePath is the session
		/// root. Example: with separator '\', current "/pub" and path "a.txt" give "\pub\a.txt". An
		/// empty result, from climbing above the root, stays "".
		/// </summary>
		protected internal string LocalPathForPath(string Path)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "LocalPathForPath", "Path: " + Path);
			}
			string result = AppendToCurrentDirectory(Path);
			if (((result != null)? result.Length : 0) > 0)
				result = result.Replace('/', FFileSystemAdapter.PathSeparator);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "LocalPathForPath", "Result: " + result);
			}
			return result;
		}
		
		/// <summary>
		/// Copies only the attributes the caller asked for and records which ones it filled. Bit 2
		/// is always set along with Name. Bits 1, 4, 8 and 16 are added with Size, FileType,
		/// ModificationDate and CreationDate when AttributeIncluded reports them as requested.
		/// Example: a request for bits 1 and 8 yields IncludedAttributes = 2|1|8 = 11.
		/// </summary>
		protected internal void ConvertFileAttributes(TElVFSEntryInformation VFSEntry, TElFTPSServerFileInfo FTPSAttributes)
		{
			int attrs = 2;
			FTPSAttributes.Name = VFSEntry.Name;
			if (FTPSAttributes.AttributeIncluded(1))
			{
				FTPSAttributes.Size = VFSEntry.Size;
				attrs |= 1;
			}
			if (FTPSAttributes.AttributeIncluded(4))
			{
				#pragma warning disable
				// Every adapter entry type other than directory is reported as a plain file.
				if (VFSEntry.FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
					FTPSAttributes.FileType = TSBFTPSServerFileType.fstDirectory;
				else
					FTPSAttributes.FileType = TSBFTPSServerFileType.fstFile;
				#pragma warning restore
				attrs |= 4;
			}
			if (FTPSAttributes.AttributeIncluded(8))
			{
				FTPSAttributes.ModificationDate = VFSEntry.DateModified;
				attrs |= 8;
			}
			if (FTPSAttributes.AttributeIncluded(16))
			{
				FTPSAttributes.CreationDate = VFSEntry.DateCreated;
				attrs |= 16;
			}
			FTPSAttributes.IncludedAttributes = attrs;
		}
		
		/// <summary>
		/// Consumes uploaded bytes, and does nothing without an open transfer. In callback mode
		/// (FFileAction 2) the bytes go to OnWriteFile, otherwise to the adapter handle. A nonzero
		/// error is raised as EElSimpleFTPSServerError, including 103474 when no OnWriteFile
		/// handler is attached.
		/// </summary>
		protected internal void HandleFTPSServerTransferDataAvailable(object Sender, byte[] Buffer)
		{
			int Error = 0;
			if (FOpenedFile != null)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataAvailable", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataAvailable", Buffer, 0, ((Buffer != null)? Buffer.Length : 0));
				}
				if (FFileAction == 2)
				{
					if (FOnWriteFile != null)
						FOnWriteFile(this, Buffer, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Write operation failed due to error %d", Error);
				}
				else
				{
					FFileSystemAdapter.FileWrite(FOpenedFile, Buffer, 0, ((Buffer != null)? Buffer.Length : 0), ref Error);
					
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Write operation failed due to error %d", Error);
				}
			}
		}
		
		/// <summary>
		/// Appends outgoing data to FDataSpool, growing the array by at least 16384 bytes so that
		/// small chunks do not each cause a resize. Example: capacity 263168, 260000 pending and
		/// 8192 arriving give newSize 268192. That exceeds capacity, so the array grows to
		/// max(268192, 279552) = 279552.
		/// </summary>
		protected internal void HandleFTPSServerDataSend(object Sender, byte[] Buffer)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataSend", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataSend", Buffer, 0, ((Buffer != null)? Buffer.Length : 0));
			}
			int offs = FDataSpoolLen;
			int newSize = FDataSpoolLen + ((Buffer != null)? Buffer.Length : 0);
			if (((FDataSpool != null)? FDataSpool.Length : 0) < newSize)
				SBUtils.__Global.SetLength(ref FDataSpool, (int)(Math.Max(newSize, ((FDataSpool != null)? FDataSpool.Length : 0) + 16384)));
			SBUtils.__Global.SBMove(Buffer, 0, FDataSpool, offs, ((Buffer != null)? Buffer.Length : 0));
			FDataSpoolLen = newSize;
		}
		
		/// <summary>
		/// Appends reply bytes to FCmdSpool by resizing it to the exact new length. Execute sends
		/// them and trims the sent part.
		/// </summary>
		protected internal void HandleFTPSServerCmdSend(object Sender, byte[] Buffer)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdSend", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdSend", Buffer, 0, ((Buffer != null)? Buffer.Length : 0));
			}
			int offs = ((FCmdSpool != null)? FCmdSpool.Length : 0);
			SBUtils.__Global.SetLength(ref FCmdSpool, ((FCmdSpool != null)? FCmdSpool.Length : 0) + ((Buffer != null)? Buffer.Length : 0));
			SBUtils.__Global.SBMove(Buffer, 0, FCmdSpool, offs, ((Buffer != null)? Buffer.Length : 0));
		}
		
		/// <summary>
		/// Closes the current transfer after its last byte. In callback mode FOpenedFile is cleared
		/// before OnTransferCompleted runs, so the transfer counts as closed even when that handler
		/// reports an error and the exception is thrown. In adapter mode the handle is closed.
		/// OnTransferCompletedResult fires only after a close without error.
		/// </summary>
		protected internal void HandleFTPSServerTransferCompleted(object Sender)
		{
			int Error = 0;
			if (FOpenedFile != null)
			{
				if (FFileAction == 2)
				{
					FOpenedFile = null;
					
					if (FOnTransferCompleted != null)
						FOnTransferCompleted(this, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Close operation failed due to error %d", Error);
				}
				else
				{
					FFileSystemAdapter.FileClose(FOpenedFile);
					FOpenedFile = null;
				}
				if (FOnTransferCompletedResult != null)
					FOnTransferCompletedResult(this);
			}
		}
		
		/// <summary>
		/// A fresh protocol start forgets any REST offset and any client certificate recorded
		/// earlier.
		/// </summary>
		protected internal void HandleFTPSServerOpen(object Sender)
		{
			FRestartAt = 0;
			FClientChain.Clear();
		}
		
		/// <summary>
		/// Only the REST offset is reset. The client chain stays available to OnClose and
		/// GetConnectionInfo until Cleanup frees it.
		/// </summary>
		protected internal void HandleFTPSServerClose(object Sender)
		{
			FRestartAt = 0;
		}
		
		/// <summary>
		/// Requests a deferred close of an open data connection; Execute closes it once the spool
		/// drains. It also ends any open transfer the same way HandleFTPSServerTransferCompleted
		/// does, including the error raised by a failing callback close.
		/// </summary>
		protected internal void HandleFTPSServerDataConnectionClose(object Sender)
		{
			int Error = 0;
			if (DataConnectionOpened)
			{
				FCloseDataConnection = true;
			}
			if (FOpenedFile != null)
			{
				if (FFileAction == 2)
				{
					FOpenedFile = null;
					if (FOnTransferCompleted != null)
						FOnTransferCompleted(this, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Close operation failed due to error %d", Error);
				}
				else
				{
					FFileSystemAdapter.FileClose(FOpenedFile);
					FOpenedFile = null;
				}
				if (FOnTransferCompletedResult != null)
					FOnTransferCompletedResult(this);
			}
		}
		
		/// <summary>
		/// Ends a listing. Callback listings are closed through OnFileListClose, and 103474 is
		/// raised as an error when no handler is attached. Adapter listings free whichever of the
		/// single entry or the entry list is held and rewind the index. FListStarted is cleared
		/// before the handler runs, so a throwing handler still leaves the listing ended.
		/// </summary>
		protected internal void HandleFTPSServerFileListCompleted(object Sender)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListCompleted", "ListStarted: " + SBUtils.__Global.SBBoolToStr(FListStarted));
			}
			FRestartAt = 0;
			
			if (FListStarted)
			{
				if (FListAction == 2)
				{
					int Error = 0;
					FListStarted = false;
					
					if (FOnFileListClose != null)
						FOnFileListClose(this, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Close operation failed due to error %d", Error);
				}
				else
				{
					if (FDirListEntry != null)
					{
						object entryRef = FDirListEntry;
						SBUtils.__Global.FreeAndNil(ref entryRef);
						FDirListEntry = (TElVFSEntryInformation)entryRef;
					}
					else
						if (FDirList != null)
					{
						object listRef = FDirList;
						SBUtils.__Global.FreeAndNil(ref listRef);
						FDirList = (TElVFSEntryInformationList)listRef;
					}
					FDirListIndex = 0;
					FListStarted = false;
				}
			}
		}
		
		/// <summary>
		/// Handles an abort by combining both cleanups. An open file transfer is closed as in
		/// HandleFTPSServerDataConnectionClose, and an active listing is ended as in
		/// HandleFTPSServerFileListCompleted. The file part runs first, so if closing the file
		/// throws, the listing state stays started.
		/// </summary>
		protected internal void HandleFTPSServerAbortTransfer(object Sender)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerAbortTransfer", "ListStarted: " + SBUtils.__Global.SBBoolToStr(FListStarted));
			}
			FRestartAt = 0;
			
			if (FOpenedFile != null)
			{
				int Error = 0;
				if (FFileAction == 2)
				{
					FOpenedFile = null;
					
					if (FOnTransferCompleted != null)
						FOnTransferCompleted(this, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Close operation failed due to error %d", Error);
				}
				else
				{
					FFileSystemAdapter.FileClose(FOpenedFile);
					FOpenedFile = null;
				}
				if (FOnTransferCompletedResult != null)
					FOnTransferCompletedResult(this);
			}
			if (FListStarted)
			{
				if (FListAction == 2)
				{
					int Error = 0;
					FListStarted = false;
					
					if (FOnFileListClose != null)
						FOnFileListClose(this, ref Error);
					else
						Error = 103474;
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Close operation failed due to error %d", Error);
				}
				else
				{
					if (FDirListEntry != null)
					{
						object entryRef = FDirListEntry;
						SBUtils.__Global.FreeAndNil(ref entryRef);
						FDirListEntry = (TElVFSEntryInformation)entryRef;
					}
					else
					{
						object listRef = FDirList;
						SBUtils.__Global.FreeAndNil(ref listRef);
						FDirList = (TElVFSEntryInformationList)listRef;
					}
					FListStarted = false;
					FDirListIndex = 0;
				}
			}
		}
		
		/// <summary>
		/// Appends the processed command to the transcript with a '&gt;&gt;&gt;' prefix and
		/// forwards the reply code to OnCommandProcessed.
		/// </summary>
		protected internal void HandleFTPSServerCommandProcessed(object Sender, string Command, int ReplyCode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServerSessionThread", "HandleFTPSServerCommandReceived", "Input: " + Command + " " + SBStrUtils.__Global.IntToStr(ReplyCode));
			}
			FControlChannelLog += ">>>" + Command + "\r\n";
			if (FOnCommandProcessed != null)
				FOnCommandProcessed(this, Command, ReplyCode);
		}
		
		/// <summary>
		/// Reports the data channel state to the protocol object, opening the channel if needed.
		/// The status is connected when a socket is up. It is pending when a passive listener has
		/// no client yet, or when an active socket exists but is not yet connected. Otherwise it is
		/// disconnected. Each call with a waiting passive listener makes one more accept attempt.
		/// </summary>
		protected internal void HandleFTPSServerDataConnectionNeeded(object Sender, ref TSBFTPSConnectionStatus Status)
		{
			if (DataConnectionOpened)
			{
				Status = TSBFTPSConnectionStatus.fcsConnected;
			}
			else
			{
				OpenDataConnection();
				Status = TSBFTPSConnectionStatus.fcsDisconnected;
				if (DataConnectionOpened)
					Status = TSBFTPSConnectionStatus.fcsConnected;
				else
					if (FFTPSServer.PassiveMode && FDataListeningSocket != null)
					Status = TSBFTPSConnectionStatus.fcsPending;
				else
					if ((!(FFTPSServer.PassiveMode) && FDataSocket != null) && FDataSocket.State != TSBSocketState.ssUnconnected)
					Status = TSBFTPSConnectionStatus.fcsPending;
			}
		}
		
		/// <summary>
		/// Passes unknown commands straight to the application. Ignore keeps its incoming value
		/// when no handler is attached.
		/// </summary>
		protected internal void HandleFTPSServerCommandUnhandled(object Sender, string Command, string Parameters, ref bool Ignore)
		{
			if (FOnCommandUnhandled != null)
				FOnCommandUnhandled(this, Command, Parameters, ref Ignore);
		}
		
		/// <summary>
		/// Marks the handshake as done, which stops the handshake timeout, and logs the command
		/// with '&lt;&lt;&lt;'. OnCommandReceived may then set Ignore. The flag is set before the
		/// handler runs, so even an ignored command counts as the first command.
		/// </summary>
		protected internal void HandleFTPSServerCommandReceived(object Sender, string Command, string Parameters, ref bool Ignore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServerSessionThread", "HandleFTPSServerCommandReceived", "Input: " + Command + " " + Parameters);
			}
			FCmdReceived = true;
			FControlChannelLog += "<<<" + Command + "\r\n";
			if (FOnCommandReceived != null)
				FOnCommandReceived(this, Command, Parameters, ref Ignore);
		}
		
		/// <summary>
		/// Progress pass-through; Abort is whatever the application's handler sets, and is left
		/// unchanged without one.
		/// </summary>
		protected internal void HandleFTPSServerTransferProgress(object Sender, long Progress, long Total, ref bool Abort)
		{
			if (FOnTransferProgress != null)
				FOnTransferProgress(this, Progress, Total, ref Abort);
		}
		
		/// <summary>
		/// Feeds control bytes to the protocol object. It reads only when the socket is connected
		/// and data is ready, so otherwise Written stays 0 without blocking. A receive error
		/// throws. A successful receive of zero bytes means the peer closed the connection, so the
		/// protocol object is closed, which ends the Execute loop.
		/// </summary>
		protected internal void HandleFTPSServerCmdReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int rv ;
			Written = 0;
			if (FSocket.State == TSBSocketState.ssConnected && FSocket.CanReceive(0))
			{
				
				rv = FSocket.Receive(ref Buffer, MaxSize, FOwner.SocketTimeout, ref Written);
				if (rv != 0)
				{
					throw new EElSimpleFTPSServerError("Control channel transfer error");
				}
				if (Written > 0)
					FLastActivityTime = SBUtils.__Global.GetTickCount();
				else
					if (Written == 0)
				{
					FFTPSServer.Close();
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdReceive", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdReceive", Buffer, 0, MaxSize);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdReceive", "MaxSize: " + SBStrUtils.__Global.IntToStr(MaxSize));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerCmdReceive", "Written: " + SBStrUtils.__Global.IntToStr(Written));
			}
		}
		
		/// <summary>
		/// Feeds uploaded bytes from the data socket. In passive mode, a waiting listener gets an
		/// accept attempt first, so an upload can start as soon as the client connects. Zero bytes
		/// after a successful receive means the client finished sending, and the protocol object is
		/// told to close the data connection.
		/// </summary>
		protected internal void HandleFTPSServerDataReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int rv ;
			
			if (FFTPSServer.PassiveMode && FDataListeningSocket != null && FDataSocket == null)
			{
				OpenDataConnection();
			}
			
			if (FDataSocket != null && FDataSocket.State == TSBSocketState.ssConnected && FDataSocket.CanReceive(0))
			{
				Written = 0;
				rv = FDataSocket.Receive(ref Buffer, MaxSize, FOwner.SocketTimeout, ref Written);
				if (rv != 0)
				{
					throw new EElSimpleFTPSServerError("Data channel transfer error");
				}
				if (Written > 0)
					FLastActivityTime = SBUtils.__Global.GetTickCount();
				else
					if (Written == 0)
				{
					FFTPSServer.CloseDataConnection();
				}
			}
			else
			{
				Written = 0;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataReceive", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataReceive", Buffer, 0, MaxSize);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataReceive", "MaxSize: " + SBStrUtils.__Global.IntToStr(MaxSize));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataReceive", "Written: " + SBStrUtils.__Global.IntToStr(Written));
			}
		}
		
		/// <summary>
		/// Supplies download bytes. Callback mode reads through OnReadFile and treats Written = 0
		/// as end of file. Adapter mode reads up to MaxSize only while fewer than 1048576 bytes are
		/// queued in FDataSpool, which holds back a slow client. Returning 0 because the spool is
		/// full does not finish the transfer.
		/// </summary>
		protected internal void HandleFTPSServerTransferDataNeeded(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			if (FOpenedFile != null)
			{
				int Error = 0;
				if (FFileAction == 2)
				{
					if (FOnReadFile != null)
						FOnReadFile(this, ref Buffer, MaxSize, out Written, ref Error);
					else
					{
						Written = 0;
						Error = 103474;
					}
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Read operation failed due to error %d", Error);
					if (Written == 0)
						FFTPSServer.TransferDataFinished();
				}
				else
					if (FDataSpoolLen < 1048576)
				{
					Written = FFileSystemAdapter.FileRead(FOpenedFile, Buffer, 0, MaxSize, ref Error);
					
					if (Error != 0)
						throw new EElSimpleFTPSServerError(Error, "Read operation failed due to error %d", Error);
					// Comparing position with size ends the transfer on the read that reaches the
					// end. An empty file (0 = 0) finishes on its first call.
					if (FFileSystemAdapter.FileGetPosition(FOpenedFile) == FFileSystemAdapter.FileGetSize(FOpenedFile))
						FFTPSServer.TransferDataFinished();
				}
				else
				{
					Written = 0;
				}
			}
			else
				Written = 0;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataNeeded", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataNeeded", Buffer, 0, MaxSize);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataNeeded", "MaxSize: " + SBStrUtils.__Global.IntToStr(MaxSize));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerTransferDataNeeded", "Written: " + SBStrUtils.__Global.IntToStr(Written));
			}
		}
		
		/// <summary>
		/// Screens the USER step only. "anonymous" in any letter case is allowed only when
		/// AllowAnonymous is on, every other name is accepted here, and a password is always
		/// requested. Real verification happens in HandleFTPSServerPasswordAuth.
		/// </summary>
		protected internal void HandleFTPSServerUsernameReceived(object Sender, string Login, ref bool Allow, ref bool NeedsPassword)
		{
			if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Login), "anonymous") == 0)
			{
				Allow = AllowAnonymous;
			}
			else
				Allow = true;
			NeedsPassword = true;
		}
		
		/// <summary>
		/// Decides a login. An allowed anonymous login is accepted unless OnAuthAttempt vetoes it.
		/// Other names, including "anonymous" when anonymous access is off, are checked against the
		/// owner's user list, and OnAuthAttempt may then override the verdict. A successful login
		/// without an adapter gets a clone of the owner's current adapter, rooted at the session
		/// root.
		/// </summary>
		protected internal void HandleFTPSServerPasswordAuth(object Sender, string Login, string Password, ref bool Allow)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPasswordAuth", "Login: " + Login);
				// One asterisk is logged per password character, so the trace records the length
				// but not the content.
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPasswordAuth", "Password: " + new String('*', ((Password != null)? Password.Length : 0)));
			}
			if (AllowAnonymous && SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Login), "anonymous") == 0)
			{
				Allow = true;
				
				if (FOnAuthAttempt != null)
					FOnAuthAttempt(this, Login, Password, ref Allow);
				// AnonymousLogin is set only when the final verdict allows the login; a vetoed
				// anonymous attempt leaves the flag unchanged.
				if (Allow)
					FAnonymousLogin = true;
			}
			else
			{
				// The user list belongs to the owner and is shared with other sessions, so it is
				// locked during the lookup. The unlock in finally runs even when the lookup
				// throws.
				FOwner.Users.Lock();
				
				try
				{
					TElFTPSUser user = FOwner.Users.FindFTPSUser(Login);
					if (user != null)
					{
						Allow = user.IsValidPassword(Password);
						// The user's base path and speed limits are applied whenever the user
						// exists, before the verdict is final. A zero limit keeps the session's
						// current value.
						if (!(SBStrUtils.__Global.StringIsEmpty(user.BasePath)))
							RootDirectory = user.BasePath;
						if (user.IncomingSpeedLimit != 0)
							IncomingSpeedLimit = user.IncomingSpeedLimit;
						if (user.OutgoingSpeedLimit != 0)
							OutgoingSpeedLimit = user.OutgoingSpeedLimit;
					}
					else
					{
						Allow = false;
					}
				}
				finally
				{
					FOwner.Users.Unlock();
				}
				// OnAuthAttempt sees the password verdict and can override it in either direction,
				// including for a login name that has no stored user.
				if (FOnAuthAttempt != null)
					FOnAuthAttempt(this, Login, Password, ref Allow);
				FAnonymousLogin = false;
			}
			// The clone is created after the user's BasePath has been applied, so its BasePath is
			// the user's root. Example: a user with base path "D:\ftp\bob" gets an adapter rooted
			// there, and "/a.txt" resolves beneath it.
			if (Allow && FFileSystemAdapter == null)
			{
				FFileSystemAdapter = FOwner.CurrentFSAdapter().Clone();
				FFileSystemAdapter.BasePath = FRootDirectory;
				FReleaseFileSystemAdapter = true;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPasswordAuth", "Allow: " + SBUtils.__Global.SBBoolToStr(Allow));
			}
		}
		
		/// <summary>
		/// Reports the working directory exactly as stored; nothing is resolved or checked.
		/// </summary>
		protected internal void HandleFTPSServerWorkingDirectoryRequest(object Sender, ref string Directory, ref int ErrorCode)
		{
			FRestartAt = 0;
			Directory = FCurrentDirectory;
			ErrorCode = 0;
		}
		
		/// <summary>
		/// Handles MKD. A Before handler returning Action 3 rejects the request with 104449 and
		/// skips the Result event. Otherwise a read-only server answers 103443. Action 2 delegates
		/// to OnMakeDirectory, and any other value creates the directory through the adapter.
		/// OnMakeDirectoryResult can then change the code. Example: current "/pub" and MKD "new"
		/// rewrite Directory to "/pub/new" before the adapter call.
		/// </summary>
		protected internal void HandleFTPSServerMakeDirectoryRequest(object Sender, ref string Directory, ref int ErrorCode)
		{
			string LPath;
			int Action = 1;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerMakeDirectoryRequest", "Directory: " + Directory);
			}
			if (FOnBeforeMakeDirectory != null)
			{
				FOnBeforeMakeDirectory(this, Directory, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			FRestartAt = 0;
			if (!(CheckReadOnly(ref ErrorCode)))
			{
				ErrorCode = 0;
				if (Action == 2)
				{
					if (FOnMakeDirectory != null)
						FOnMakeDirectory(this, ref Directory, ref ErrorCode);
					else
						ErrorCode = 103474;
				}
				else
				{
					LPath = AppendToCurrentDirectory(Directory);
					if (((LPath != null)? LPath.Length : 0) > 0)
					{
						// The client's argument is replaced by its resolved absolute form, so the
						// reply and the Result event show the full virtual path.
						Directory = LPath;
						LPath = LocalPathForPath(LPath);
						if (((LPath != null)? LPath.Length : 0) > 0)
							ErrorCode = FFileSystemAdapter.DirectoryMake(LPath);
					}
				}
			}
			if (FOnMakeDirectoryResult != null)
				FOnMakeDirectoryResult(this, Directory, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerMakeDirectoryRequest", "Directory: " + Directory);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerMakeDirectoryRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles RMD with the same Before, read-only, callback and adapter branches as MKD. On
		/// the adapter path, removal is attempted only when the resolved directory exists, and
		/// Directory keeps the client's original text.
		/// </summary>
		protected internal void HandleFTPSServerRemoveDirectoryRequest(object Sender, ref string Directory, ref int ErrorCode)
		{
			string LPath;
			int Action = 1;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerRemoveDirectoryRequest", "Directory: " + Directory);
			}
			if (FOnBeforeRemoveDirectory != null)
			{
				FOnBeforeRemoveDirectory(this, Directory, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			FRestartAt = 0;
			if (!(CheckReadOnly(ref ErrorCode)))
			{
				ErrorCode = 0;
				if (Action == 2)
				{
					if (FOnRemoveDirectory != null)
						FOnRemoveDirectory(this, ref Directory, ref ErrorCode);
					else
						ErrorCode = 103474;
				}
				else
				{
					LPath = AppendToCurrentDirectory(Directory);
					if (((LPath != null)? LPath.Length : 0) > 0)
					{
						LPath = LocalPathForPath(LPath);
						if (((LPath != null)? LPath.Length : 0) > 0 && FFileSystemAdapter.DirectoryExists(LPath))
							ErrorCode = FFileSystemAdapter.DirectoryRemove(LPath);
					}
				}
			}
			if (FOnRemoveDirectoryResult != null)
				FOnRemoveDirectoryResult(this, Directory, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerRemoveDirectoryRequest", "Directory: " + Directory);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerRemoveDirectoryRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Records any REST position and accepts it. Range checks happen when the file is opened:
		/// retrieve ignores an offset at or beyond the file size.
		/// </summary>
		protected internal void HandleFTPSServerRestartTransferRequest(object Sender, long Position, ref bool Success)
		{
			FRestartAt = Position;
			Success = true;
		}
		
		/// <summary>
		/// Handles CWD. A Before handler returning Action 3 rejects with 104449. Action 2 lets
		/// OnChangeDirectory decide, and the directory it returns is stored as-is when ErrorCode is
		/// 0. Otherwise the path is resolved and must exist in the adapter, or the code is 103427.
		/// OnChangeDirectoryResult sees the final code.
		/// </summary>
		protected internal void HandleFTPSServerChangeDirectoryRequest(object Sender, ref string Directory, ref int ErrorCode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerChangeDirectoryRequest", "Directory: " + Directory);
			}
			FRestartAt = 0;
			string LPath ;
			int Action = 1;
			if (FOnBeforeChangeDirectory != null)
			{
				FOnBeforeChangeDirectory(this, Directory, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			if (Action == 2)
			{
				
				if (FOnChangeDirectory != null)
				{
					FOnChangeDirectory(this, ref Directory, ref ErrorCode);
					if (ErrorCode == 0)
						FCurrentDirectory = Directory;
				}
				else
					ErrorCode = 103474;
			}
			else
			{
				LPath = AppendToCurrentDirectory(Directory);
				// When LPath is empty because the path climbed above the root,
				// LocalPathForPath("") checks the current directory instead, and a successful
				// check moves the session to "/".
				if (FFileSystemAdapter.DirectoryExists(LocalPathForPath(LPath)))
				{
					if (((LPath != null)? LPath.Length : 0) > 0)
						FCurrentDirectory = LPath;
					else
						FCurrentDirectory = "/";
					ErrorCode = 0;
				}
				else
				{
					ErrorCode = 103427;
				}
			}
			if (FOnChangeDirectoryResult != null)
				FOnChangeDirectoryResult(this, Directory, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerChangeDirectoryRequest", "Directory: " + Directory);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerChangeDirectoryRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Stores the PORT target and connects to it immediately. Success is set regardless of the
		/// connect result. A failed connect surfaces later, when
		/// HandleFTPSServerDataConnectionNeeded finds no socket and reports disconnected.
		/// </summary>
		protected internal void HandleFTPSServerDataPortChange(object Sender, string Address, int Port, ref bool Success)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataPortChange", "Address: " + Address);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerDataPortChange", "Port: " + SBStrUtils.__Global.IntToStr(Port));
			}
			FRestartAt = 0;
			FDataAddress = Address;
			FDataPort = Port;
			OpenDataConnection();
			Success = true;
		}
		
		/// <summary>
		/// Handles PASV. It replaces any previous listener with a new one on ListenAddress, with
		/// the port chosen from the configured range (port 0 plus range). On success it returns the
		/// address and port for the client. A bind or listen failure either propagates or
		/// terminates the session thread, with Success left false.
		/// </summary>
		protected internal void HandleFTPSServerPassiveModeRequest(object Sender, ref string Address, ref int Port, ref bool Success)
		{
			Success = false;
			if (FDataListeningSocket != null)
			{
				object listeningSocketRef = FDataListeningSocket;
				SBUtils.__Global.FreeAndNil(ref listeningSocketRef);
				FDataListeningSocket = (TElSocket)listeningSocketRef;
			}
			
			FDataListeningSocket = new TElSocket();
			FDataListeningSocket.ListenBinding.LocalIntfAddress = FListenAddress;
			FDataListeningSocket.ListenBinding.Port = 0;
			FDataListeningSocket.ListenBinding.PortRangeFrom = FDataPortRangeFrom;
			FDataListeningSocket.ListenBinding.PortRangeTo = FDataPortRangeTo;
			// This listener uses IPv4 only; dual-stack mode is taken from the owner's socket
			// settings.
			FDataListeningSocket.UseIPv6 = false;
			FDataListeningSocket.ListenBinding.DualStack = FOwner.FSocketSettings.DualStack;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "ListenAddress: " + FListenAddress);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "DataPort Range From: " + SBStrUtils.__Global.IntToStr(FDataPortRangeFrom));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "DataPort Range To: " + SBStrUtils.__Global.IntToStr(FDataPortRangeTo));
			}
			
			try
			{
				if (FDataListeningSocket.Bind() != 0)
					throw new EElSimpleFTPSServerError("Failed to bind server socket");
				if (FDataListeningSocket.Listen() != 0)
					throw new EElSimpleFTPSServerError("Failed to bind server socket");
				Port = FDataListeningSocket.BoundPort;
				if (((FPassiveModeAddress != null)? FPassiveModeAddress.Length : 0) > 0)
					Address = FPassiveModeAddress;
				else
					if (FDataListeningSocket.BoundAddress == "0.0.0.0")
					Address = FSocket.BoundAddress;
				else
					Address = FDataListeningSocket.BoundAddress;
				
				// OnOpenPassiveLink gets the real bound address and port and can rewrite what the
				// client is told, while the listener itself stays as bound.
				if (FOnOpenPassiveLink != null)
					FOnOpenPassiveLink(this, FDataListeningSocket.BoundAddress, FDataListeningSocket.BoundPort, ref Address, ref Port);
				Success = true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				
				// Terminate makes the Execute loop close the session on its next pass.
				Terminate();
				return;
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "Address: " + Address);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "Port: " + SBStrUtils.__Global.IntToStr(Port));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerPassiveModeRequest", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}
		
		/// <summary>
		/// Handles EPSV. The listener is bound on the control socket's local address, and only the
		/// port is returned. A protocol argument that conflicts with the control connection's
		/// address family is refused with Success false, after any old listener has been freed.
		/// </summary>
		protected internal void HandleFTPSServerExtPassiveModeRequest(object Sender, string Protocol, ref int Port, ref bool Success)
		{
			Success = false;
			if (FDataListeningSocket != null)
			{
				object listeningSocketRef = FDataListeningSocket;
				SBUtils.__Global.FreeAndNil(ref listeningSocketRef);
				FDataListeningSocket = (TElSocket)listeningSocketRef;
			}
			
			// "1" on an IPv6 control connection, or "2" on an IPv4 one, is a family mismatch.
			if (Protocol == "1" && FSocket.UsingIPv6 || Protocol == "2" && !(FSocket.UsingIPv6))
				return;
			FDataListeningSocket = new TElSocket();
			FDataListeningSocket.ListenBinding.LocalIntfAddress = FSocket.BoundAddress;
			FDataListeningSocket.ListenBinding.Port = 0;
			FDataListeningSocket.ListenBinding.PortRangeFrom = FDataPortRangeFrom;
			FDataListeningSocket.ListenBinding.PortRangeTo = FDataPortRangeTo;
			// "2" forces IPv6; any other value follows the control socket's family.
			FDataListeningSocket.UseIPv6 = (Protocol == "2")? true: FSocket.UsingIPv6;
			if (FDataListeningSocket.UseIPv6)
				FDataListeningSocket.ListenBinding.DualStack = FOwner.SocketSettings.DualStack;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "Protocol: " + Protocol);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "BoundAddress: " + FSocket.BoundAddress);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "DataPort Range From: " + SBStrUtils.__Global.IntToStr(FDataPortRangeFrom));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "DataPort Range To: " + SBStrUtils.__Global.IntToStr(FDataPortRangeTo));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "UseIPv6: " + SBUtils.__Global.SBBoolToStr(FDataListeningSocket.UseIPv6));
			}
			
			try
			{
				if (FDataListeningSocket.Bind() != 0)
					throw new EElSimpleFTPSServerError("Failed to bind server socket");
				if (FDataListeningSocket.Listen() != 0)
					throw new EElSimpleFTPSServerError("Failed to bind server socket");
				Port = FDataListeningSocket.BoundPort;
				Success = true;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				
				Terminate();
				return;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "Port: " + SBStrUtils.__Global.IntToStr(Port));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerExtPassiveModeRequest", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
			}
		}
		
		/// <summary>
		/// Handles LIST-style requests. Callback mode (Action 2) lets OnFileList start the listing.
		/// Adapter mode resolves the argument: a directory is enumerated, a file yields one entry,
		/// and a wildcard argument filters the current directory. If the path is neither a
		/// directory nor a file, ErrorCode stays 0 but no listing is started, so the item handler
		/// answers 104448.
		/// </summary>
		protected internal void HandleFTPSServerFileListRequest(object Sender, ref string Directory, ref int ErrorCode)
		{
			string LPath;
			bool DoFilter ;
			string Filter ;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListRequest", "Directory: " + Directory);
			}
			FRestartAt = 0;
			
			int Action = 1;
			if (FOnBeforeFileList != null)
			{
				FOnBeforeFileList(this, Directory, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			ErrorCode = 0;
			FListAction = Action;
			if (Action == 2)
			{
				if (FOnFileList != null)
				{
					FOnFileList(this, ref Directory, ref ErrorCode);
					if (ErrorCode == 0)
						FListStarted = true;
				}
				else
					ErrorCode = 103474;
			}
			else
			{
				Filter = "*.*";
				DoFilter = false;
				
				// When the argument starts with "-l", every "-l" in it is replaced with nothing
				// and leading spaces are trimmed, so "-l pub" becomes "pub".
				if (SBStrUtils.__Global.StringStartsWith(Directory, "-l"))
				{
					Directory = SBStrUtils.__Global.StringReplace(Directory, "-l", "");
					if (SBStrUtils.__Global.StringStartsWith(Directory, " "))
						Directory = SBStrUtils.__Global.StringTrimStart(Directory);
				}
				// Any '*' makes the whole argument a filter over the current directory. Example:
				// "*.txt" enumerates the current directory with filter "*.txt".
				if (SBStrUtils.__Global.StringIndexOf(Directory, '*') >= 0)
				{
					LPath = LocalPathForPath(FCurrentDirectory);
					Filter = Directory;
					DoFilter = true;
				}
				else
				{
					LPath = LocalPathForPath(AppendToCurrentDirectory(Directory));
				}
				// With a filter, enumeration runs without a DirectoryExists check on the resolved
				// path.
				if (FFileSystemAdapter.DirectoryExists(LPath) || DoFilter)
				{
					ErrorCode = FFileSystemAdapter.EnumDirectoryEntries(LPath, Filter, false, out FDirList);
					if (ErrorCode == 0)
					{
						// Filtered listings drop directory entries, so a wildcard lists only
						// files.
						if (DoFilter && FDirList.Count > 0)
							RemoveDirectories(FDirList);
						FListStarted = true;
						FDirListIndex = 0;
					}
				}
				else
					if (FFileSystemAdapter.FileExists(LPath))
				{
					// A file target is served as a single FDirListEntry. On failure the entry is
					// freed and no listing starts.
					FDirListEntry = new TElVFSEntryInformation();
					ErrorCode = FFileSystemAdapter.GetEntryInformation(LPath, FDirListEntry);
					if (ErrorCode != 0)
					{
						object entryRef = FDirListEntry;
						SBUtils.__Global.FreeAndNil(ref entryRef);
						FDirListEntry = (TElVFSEntryInformation)entryRef;
					}
					else
						FListStarted = true;
				}
				SBUtils.__Global.ReleaseString(ref LPath);
				SBUtils.__Global.ReleaseString(ref Filter);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListRequest", "Directory: " + Directory);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Hands out one listing entry per call. It answers 104448 when no listing is running, and
		/// 0 when an entry was written into FileInfo. A single-file listing ends after its one
		/// entry. A directory listing advances FDirListIndex and frees the list when the index
		/// passes the end.
		/// </summary>
		protected internal void HandleFTPSServerFileListItemRequest(object Sender, TElFTPSServerFileInfo FileInfo, ref int ErrorCode)
		{
			FRestartAt = 0;
			ErrorCode = 104448;
			if (FListStarted)
			{
				if (FListAction == 2)
				{
					if (FOnFileListItem != null)
						FOnFileListItem(this, FileInfo, ref ErrorCode);
					else
						ErrorCode = 103474;
				}
				else
				{
					if (FDirListEntry != null)
					{
						ConvertFileAttributes(FDirListEntry, FileInfo);
						object entryRef = FDirListEntry;
						SBUtils.__Global.FreeAndNil(ref entryRef);
						FDirListEntry = (TElVFSEntryInformation)entryRef;
						FListStarted = false;
						ErrorCode = 0;
					}
					else
					{
						// For LIST the "." and ".." entries are kept; for other transfer commands
						// they are skipped.
						bool DoImplementNLST = FFTPSServer.LastTransferCommand == "LIST";
						while (!(DoImplementNLST) && FDirListIndex < FDirList.Count && (FDirList[FDirListIndex].Name == "." || FDirList[FDirListIndex].Name == ".."))
						{
							FDirListIndex++;
						}
						if (FDirListIndex < FDirList.Count)
						{
							ConvertFileAttributes(FDirList[FDirListIndex], FileInfo);
							FDirListIndex++;
							ErrorCode = 0;
						}
						
						// The check runs after handing out an entry, so the list is freed right
						// after its last item. The next call then answers 104448, which ends the
						// listing.
						if (FDirListIndex >= FDirList.Count)
						{
							FListStarted = false;
							object listRef = FDirList;
							SBUtils.__Global.FreeAndNil(ref listRef);
							FDirList = (TElVFSEntryInformationList)listRef;
						}
					}
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Name: " + FileInfo.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Size: " + SBStrUtils.__Global.IntToStr(FileInfo.Size));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FileInfo.UnixPermissions));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo FileType: " + SBStrUtils.__Global.IntToStr((int)FileInfo.FileType));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo CreationDate: " + SBUtils.__Global.DateTimeToString(FileInfo.CreationDate));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo ModificationDate: " + SBUtils.__Global.DateTimeToString(FileInfo.ModificationDate));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Owner: " + FileInfo.Owner);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Group: " + FileInfo.Group);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles RETR. A Before handler returning Action 3 rejects with 104449. Action 2 lets
		/// OnFileRetrieve accept the download, and a placeholder object then marks it open.
		/// Otherwise the resolved file is opened through the adapter, and a pending REST offset is
		/// applied. The REST offset is consumed only on a successful open. OnFileRetrieveResult
		/// sees the final code.
		/// </summary>
		protected internal void HandleFTPSServerFileRetrieveRequest(object Sender, string Path, ref int ErrorCode)
		{
			string LPath;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRetrieveRequest", "Path: " + Path);
			}
			int Action = 1;
			if (FOnBeforeFileRetrieve != null)
			{
				FOnBeforeFileRetrieve(this, Path, FRestartAt, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			// 104448 remains the answer unless a branch below reports success or another code.
			ErrorCode = 104448;
			
			FFileAction = Action;
			FCurrOpType = 1; //Download
			FCurrOpFilename = Path;
			if (Action == 2)
			{
				
				if (FOnFileRetrieve != null)
				{
					FOnFileRetrieve(this, Path, FRestartAt, ref ErrorCode);
					if (ErrorCode == 0)
					{
						// The placeholder only makes FOpenedFile non-null; in callback mode all
						// reads go through OnReadFile.
						FOpenedFile = new Object();
						FRestartAt = 0;
					}
				}
				else
					ErrorCode = 103474;
			}
			else
			{
				LPath = LocalPathForPath(AppendToCurrentDirectory(Path));
				if (((LPath != null)? LPath.Length : 0) > 0)
				{
					try
					{
						// Opened with mode 1 and deny-write sharing. The seek happens only for an
						// offset inside the file. Example: REST 1000 on a 500-byte file is ignored
						// and the download starts at 0.
						ErrorCode = FFileSystemAdapter.FileOpen(LPath, 1u, TSBFileShareMode.ssmDenyWrite, ref FOpenedFile);
						if (ErrorCode == 0)
						{
							if (FRestartAt > 0 && FRestartAt < FFileSystemAdapter.FileGetSize(FOpenedFile))
							{
								FFileSystemAdapter.FileSeek(FOpenedFile, FRestartAt, TSBFileSeekOrigin.sfsoBegin);
							}
							FRestartAt = 0;
						}
					}
					catch (Exception E)
					{
						
						// Unless the global handler rethrows, the exception is swallowed and
						// ErrorCode keeps whatever it held at that point.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						
					}
				}
			}
			if (FOnFileRetrieveResult != null)
				FOnFileRetrieveResult(this, Path, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRetrieveRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles MLST-style file information with the same Before and callback branches as the
		/// other handlers. The adapter path borrows FDirListEntry as scratch storage and frees it
		/// in finally, which leaves the field null. The code stays 104448 unless the entry lookup
		/// succeeds.
		/// </summary>
		protected internal void HandleFTPSServerFileInfoNeeded(object Sender, string Path, TElFTPSServerFileInfo FileInfo, ref int ErrorCode)
		{
			string LPath;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileInfoNeeded", "Path: " + Path);
			}
			ErrorCode = 104448;
			int Action = 1;
			if (FOnBeforeRequestFileInfo != null)
			{
				FOnBeforeRequestFileInfo(this, Path, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			if (Action == 2)
			{
				
				if (FOnRequestFileInfo != null)
					FOnRequestFileInfo(this, Path, FileInfo, ref ErrorCode);
				else
					ErrorCode = 103474;
			}
			else
			{
				LPath = LocalPathForPath(AppendToCurrentDirectory(Path));
				FDirListEntry = new TElVFSEntryInformation();
				try
				{
					if (FFileSystemAdapter.GetEntryInformation(LPath, FDirListEntry) == 0)
					{
						ConvertFileAttributes(FDirListEntry, FileInfo);
						ErrorCode = 0;
					}
				}
				finally
				{
					object entryRef = FDirListEntry;
					SBUtils.__Global.FreeAndNil(ref entryRef);
					FDirListEntry = (TElVFSEntryInformation)entryRef;
				}
			}
			if (FOnRequestFileInfoResult != null)
				FOnRequestFileInfoResult(this, Path, FileInfo, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Name: " + FileInfo.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Size: " + SBStrUtils.__Global.IntToStr(FileInfo.Size));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FileInfo.UnixPermissions));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo FileType: " + SBStrUtils.__Global.IntToStr((int)FileInfo.FileType));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo CreationDate: " + SBUtils.__Global.DateTimeToString(FileInfo.CreationDate));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo ModificationDate: " + SBUtils.__Global.DateTimeToString(FileInfo.ModificationDate));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Owner: " + FileInfo.Owner);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "FileInfo Group: " + FileInfo.Group);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileListItemRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Without an OnFileAllocate handler, the allocation request is simply accepted.
		/// </summary>
		protected internal void HandleFTPSServerFileAllocate(object Sender, long Size, ref bool Success)
		{
			FRestartAt = 0;
			if (FOnFileAllocate != null)
				FOnFileAllocate(this, Size, ref Success);
			else
				Success = true;
		}
		
		/// <summary>
		/// Handles STOR and, through HandleFTPSServerFileAppendRequest, APPE. A Before handler
		/// returning Action 3 rejects with 104449, and a read-only server answers 103443. Action 2
		/// lets OnFileStore accept the upload. Otherwise the adapter opens the file exclusively.
		/// The write position is the REST offset when it lies inside the file, else the end of the
		/// file.
		/// </summary>
		protected internal void HandleFTPSServerFileStoreRequest(object Sender, string Path, ref int ErrorCode)
		{
			string LPath;
			uint file_open_mode ;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileStoreRequest", "Path: " + Path);
			}
			int Action = 1;
			if (FOnBeforeFileStore != null)
			{
				FOnBeforeFileStore(this, Path, FRestartAt, FAppend, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			if (!(CheckReadOnly(ref ErrorCode)))
			{
				ErrorCode = 104448;
				
				FFileAction = Action;
				FCurrOpType = 2; //Upload
				FCurrOpFilename = Path;
				if (Action == 2)
				{
					
					if (FOnFileStore != null)
					{
						FOnFileStore(this, Path, FRestartAt, FAppend, ref ErrorCode);
						if (ErrorCode == 0)
						{
							FOpenedFile = new Object();
							FRestartAt = 0;
						}
					}
					else
						ErrorCode = 103474;
				}
				else
				{
					LPath = LocalPathForPath(AppendToCurrentDirectory(Path));
					if (((LPath != null)? LPath.Length : 0) > 0)
					{
						try
						{
							// An existing file is opened with mode 2, adding flag 16 unless
							// appending or restarting. A missing file is opened with mode 4.
							if (FFileSystemAdapter.FileExists(LPath))
							{
								file_open_mode = 2u;
								if (!(FAppend) && FRestartAt == 0)
								{
									file_open_mode |= 16u;
								}
								ErrorCode = FFileSystemAdapter.FileOpen(LPath, file_open_mode, TSBFileShareMode.ssmExclusive, ref FOpenedFile);
							}
							else
								ErrorCode = FFileSystemAdapter.FileOpen(LPath, 4u, TSBFileShareMode.ssmExclusive, ref FOpenedFile);
							if (ErrorCode == 0)
							{
								// Example: an existing 2000-byte file with REST 500 is written
								// from offset 500. With no REST, a non-empty file gets a seek to
								// 0, and an empty file seeks to its end, which is the same spot.
								if (FRestartAt < FFileSystemAdapter.FileGetSize(FOpenedFile))
								{
									FFileSystemAdapter.FileSeek(FOpenedFile, FRestartAt, TSBFileSeekOrigin.sfsoBegin);
								}
								else
								{
									FFileSystemAdapter.FileSeek(FOpenedFile, 0, TSBFileSeekOrigin.sfsoEnd);
								}
								FRestartAt = 0;
							}
						}
						catch (Exception E)
						{
							
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
							
							// A swallowed exception turns into 104448, even when the open had
							// already succeeded.
							ErrorCode = 104448;
						}
					}
				}
			}
			if (FOnFileStoreResult != null)
				FOnFileStoreResult(this, Path, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileStoreRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles APPE by running the store handler with FAppend set, then forcing the write
		/// position to the end of the file for adapter uploads. REST is cleared first so an earlier
		/// offset cannot move the append. The finally resets FAppend even if the store handler
		/// throws.
		/// </summary>
		protected internal void HandleFTPSServerFileAppendRequest(object Sender, string Path, ref int ErrorCode)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileAppendRequest", "Path: " + Path);
			}
			FRestartAt = 0;
			FAppend = true;
			try
			{
				HandleFTPSServerFileStoreRequest(Sender, Path, ref ErrorCode);
				if (ErrorCode == 0 && FFileAction == 1)
				{
					FFileSystemAdapter.FileSeek(FOpenedFile, 0, TSBFileSeekOrigin.sfsoEnd);
				}
			}
			finally
			{
				FAppend = false;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileAppendRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles DELE with the same Before, read-only and callback branches as the other
		/// handlers. On the adapter path, a missing file answers 103426 instead of calling
		/// FileDelete.
		/// </summary>
		protected internal void HandleFTPSServerFileRemoveRequest(object Sender, string Path, ref int ErrorCode)
		{
			string LPath;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRemoveRequest", "Path: " + Path);
			}
			int Action = 1;
			if (FOnBeforeRemoveFile != null)
			{
				FOnBeforeRemoveFile(this, Path, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			FRestartAt = 0;
			if (!(CheckReadOnly(ref ErrorCode)))
			{
				ErrorCode = 104448;
				
				if (Action == 2)
				{
					
					if (FOnRemoveFile != null)
						FOnRemoveFile(this, Path, ref ErrorCode);
					else
						ErrorCode = 103474;
				}
				else
				{
					LPath = LocalPathForPath(AppendToCurrentDirectory(Path));
					if (FFileSystemAdapter.FileExists(LPath))
						ErrorCode = FFileSystemAdapter.FileDelete(LPath);
					else
						ErrorCode = 103426;
				}
			}
			if (FOnRemoveFileResult != null)
				FOnRemoveFileResult(this, Path, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRemoveRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Handles RNFR/RNTO with the same Before, read-only and callback branches. Action 2 starts
		/// OnFileRename from code 0. The adapter path resolves both names against the current
		/// directory and reports FileMove's result without its own existence check.
		/// </summary>
		protected internal void HandleFTPSServerFileRenameRequest(object Sender, string OldName, string NewName, ref int ErrorCode)
		{
			string LOldPath, LNewPath;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRenameRequest", "OldName: " + OldName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRenameRequest", "NewName: " + NewName);
			}
			int Action = 1;
			if (FOnBeforeFileRename != null)
			{
				FOnBeforeFileRename(this, OldName, NewName, ref Action);
				if (Action == 3)
				{
					ErrorCode = 104449;
					return;
				}
			}
			FRestartAt = 0;
			
			if (!(CheckReadOnly(ref ErrorCode)))
			{
				if (Action == 2)
				{
					ErrorCode = 0;
					
					if (FOnFileRename != null)
						FOnFileRename(this, OldName, NewName, ref ErrorCode);
					else
						ErrorCode = 103474;
				}
				else
				{
					LOldPath = LocalPathForPath(AppendToCurrentDirectory(OldName));
					LNewPath = LocalPathForPath(AppendToCurrentDirectory(NewName));
					ErrorCode = FFileSystemAdapter.FileMove(LOldPath, LNewPath);
				}
			}
			if (FOnFileRenameResult != null)
				FOnFileRenameResult(this, OldName, NewName, ref ErrorCode);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerFileRenameRequest", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
			}
		}
		
		/// <summary>
		/// Always answers "OK" to STAT and clears REST.
		/// </summary>
		protected internal void HandleFTPSServerStatusRequest(object Sender, ref string Status)
		{
			FRestartAt = 0;
			Status = "OK";
		}
		
		/// <summary>
		/// SITE commands are answered only by OnSiteCommand; without a handler, ErrorCode and
		/// Response keep their incoming values.
		/// </summary>
		protected internal void HandleFTPSServerSiteCommand(object Sender, string Parameters, ref int ErrorCode, ref string Response)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerSiteCommand", "Parameters: " + Parameters);
			}
			FRestartAt = 0;
			if (FOnSiteCommand != null)
				FOnSiteCommand(this, Parameters, ref ErrorCode, ref Response);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerSiteCommand", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerSiteCommand", "Response: " + Response);
			}
		}
		
		/// <summary>
		/// Lets the application rewrite the reply code and text just before the protocol object
		/// sends them.
		/// </summary>
		protected internal void HandleFTPSServerBeforeSendReply(object Sender, ref int Code, ref string Reply, string Command)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerBeforeSendReply", "Command: " + Command);
			}
			if (FOnBeforeSendReply != null)
				FOnBeforeSendReply(this, ref Code, ref Reply, Command);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNothing)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerBeforeSendReply", "Code: " + SBStrUtils.__Global.IntToStr(Code));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, "", "FTPSServer", "SBSimpleFTPSServer", "TElSimpleFTPSServer", "HandleFTPSServerBeforeSendReply", "Reply: " + Reply);
			}
		}
		
		/// <summary>
		/// Defaults the verdict to invalid with reason 0, so without a handler every client
		/// certificate is rejected. The chain store is reset to hold only this certificate, so each
		/// call replaces the previous one. GetConnectionInfo exports what was stored last.
		/// </summary>
		protected internal void HandleFTPSServerCertificateValidate(object Sender, TElX509Certificate X509Certificate, bool IsDataChanel, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvInvalid;
			Reason = 0;
			FClientChain.Clear();
			FClientChain.Add(X509Certificate, false);
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, X509Certificate, IsDataChanel, ref Validity, ref Reason);
		}

		/// <summary>
		/// Pass-through to the application; SignedHash is left unchanged when no handler is
		/// attached.
		/// </summary>
		protected internal void HandleFTPSServerRemoteSign(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
			   FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		/// <summary>
		/// Pass-through to the application; DecryptedData is left unchanged when no handler is
		/// attached.
		/// </summary>
		protected internal void HandleFTPSServerRemoteDecrypt(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData)
		{
			if (FOnRemoteDecrypt != null)
			   FOnRemoteDecrypt(this, KeyMaterial, Crypto, Data, ref DecryptedData);
		}
		
		/// <summary>
		/// Trims the directory and keeps an existing adapter's BasePath in step with it. Before
		/// login the adapter is usually null, and the clone made at login picks up the value.
		/// </summary>
		protected internal void SetRootDirectory(string Directory)
		{
			FRootDirectory = SBStrUtils.__Global.PathTrim(Directory);
			if (FFileSystemAdapter != null)
				FFileSystemAdapter.BasePath = FRootDirectory;
		}
		
		/// <summary>
		/// Trims the value, and an empty result becomes "/".
		/// </summary>
		protected internal void SetCurrentDirectory(string Directory)
		{
			FCurrentDirectory = SBStrUtils.__Global.PathTrim(Directory);
			if (((FCurrentDirectory != null)? FCurrentDirectory.Length : 0) == 0)
				FCurrentDirectory = "/";
		}

		/// <summary>
		/// Copies the settings into the session-owned binding instead of replacing the reference,
		/// so the caller's object is never freed by Cleanup.
		/// </summary>
		protected internal void SetLocalBinding(TElClientSocketBinding Binding)
		{
			FLocalBinding.Assign(Binding);
		}
		
		/// <summary>
		/// Dispose only records that it ran; the session's resources are released by Cleanup at the
		/// end of Execute.
		/// </summary>
		protected virtual void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					FDisposed = true;
				}
				finally
				{
				}
			}
		}
		
		/// <summary>
		/// Create an instance of the TElSimpleFTPSServerSessionThread class.
		/// </summary>
		public TElSimpleFTPSServerSessionThread(TElSocket Socket, TElSimpleFTPSServer Owner): base(true)
		{
			// The thread is created suspended by base(true), so Execute does not run until it is
			// resumed. Defaults: session timeout 360000 ms, socket timeout 5000 ms and handshake
			// timeout 20000 ms. Active-mode connections target the client's IP on port 20.
			FOwner = Owner;
			FDisposed = false;
			FSessionTimeout = (uint)360E+3;
			FSocketTimeout = (uint)5E+3;
			FHandshakeTimeout = (uint)20E+3;
			FSocket = Socket;
			FIncomingSpeedLimit = 0;
			FOutgoingSpeedLimit = 0;
			FDataPortRangeFrom = 0;
			FDataPortRangeTo = 0;
			FAutoAdjustPortAddress = false;
			FAllowAnonymous = false;
			FAnonymousLogin = false;
			FDataAddress = (Socket != null) ? Socket.RemoteIPAddress : "";
			FListenAddress = "";
			FPassiveModeAddress = "";
			FDataPort = 20;
			FDataSocket = null;
			FDataListeningSocket = null;
			FOnAuthAttempt = null;
			FOnCommandReceived = null;
			FOnCommandProcessed = null;
			FOnCommandUnhandled = null;
        	FOnTransferProgress = null;
        	FOnSiteCommand = null;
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
			FOnClose = null;
			// Adapter mode is the default for both transfers and listings until a Before handler
			// returns Action 2.
			FFileAction = 1;
			FCurrOpType = 0;
			FCurrOpFilename = "";
			FOpenedFile = null;
			FRootDirectory = "";
			FCurrentDirectory = "/";
			FRestartAt = 0;
			FListAction = 1;
			FListStarted = false;
			SBUtils.__Global.SetLength(ref FCmdSpool, 0);
			// The data spool is pre-sized to 263168 bytes so that ordinary chunks fit without
			// growing it.
			SBUtils.__Global.SetLength(ref FDataSpool, 263168);
			FDataSpoolLen = 0;
			FCloseDataConnection = false;
			FFileSystemAdapter = null;
			FReleaseFileSystemAdapter = false;
			FRemoteAddress = (Socket != null) ? Socket.RemoteIPAddress : "";
			FRemotePort = (Socket != null) ? Socket.Port : 0;
			FControlChannelLog = "";
			// Session-owned binding; OutgoingLocalBinding copies into it, and Cleanup frees it.
			FLocalBinding = new TElClientSocketBinding();
			
			// The owner's factory may supply a configured protocol object. A missing owner or a
			// null result falls back to a default instance.
			if (FOwner != null)
				FFTPSServer = FOwner.CreateServerObject();
			if (FFTPSServer == null)
				FFTPSServer = new TElFTPSServer(null);
			// Routes every protocol event to the matching Handle method. These handlers are the
			// only link between the protocol object and the sockets, the adapter and the
			// application's events.
			FFTPSServer.OnCmdReceive += new TSBReceiveEvent(HandleFTPSServerCmdReceive);
			FFTPSServer.OnCmdSend += new TSBSendEvent(HandleFTPSServerCmdSend);
			FFTPSServer.OnDataReceive += new TSBReceiveEvent(HandleFTPSServerDataReceive);
			FFTPSServer.OnDataSend += new TSBSendEvent(HandleFTPSServerDataSend);
			FFTPSServer.OnCommandReceived += new TSBFTPSServerCommandReceivedEvent(HandleFTPSServerCommandReceived);
			FFTPSServer.OnCommandProcessed += new TSBFTPSServerCommandProcessedEvent(HandleFTPSServerCommandProcessed);
			FFTPSServer.OnCommandUnhandled += new TSBFTPSServerCommandUnhandledEvent(HandleFTPSServerCommandUnhandled);
			FFTPSServer.OnTransferProgress += new TSBFTPSServerTransferProgressEvent(HandleFTPSServerTransferProgress);
			FFTPSServer.OnTransferCompleted += new TNotifyEvent(HandleFTPSServerTransferCompleted);
			FFTPSServer.OnTransferDataNeeded += new TSBReceiveEvent(HandleFTPSServerTransferDataNeeded);
			FFTPSServer.OnTransferDataAvailable += new TSBSendEvent(HandleFTPSServerTransferDataAvailable);
			FFTPSServer.OnOpen += new TNotifyEvent(HandleFTPSServerOpen);
			FFTPSServer.OnClose += new TNotifyEvent(HandleFTPSServerClose);
			FFTPSServer.OnUsernameReceived += new TSBFTPSServerUsernameReceivedEvent(HandleFTPSServerUsernameReceived);
			FFTPSServer.OnPasswordAuth += new TSBFTPSServerPasswordAuthEvent(HandleFTPSServerPasswordAuth);
			FFTPSServer.OnBeforeSendReply += new TSBFTPSServerBeforeSendReplyEvent(HandleFTPSServerBeforeSendReply);
			FFTPSServer.OnWorkingDirectoryRequest += new TSBFTPSServerDirectoryRequestEvent(HandleFTPSServerWorkingDirectoryRequest);
			FFTPSServer.OnMakeDirectoryRequest += new TSBFTPSServerDirectoryRequestEvent(HandleFTPSServerMakeDirectoryRequest);
			FFTPSServer.OnRemoveDirectoryRequest += new TSBFTPSServerDirectoryRequestEvent(HandleFTPSServerRemoveDirectoryRequest);
			FFTPSServer.OnRestartTransferRequest += new TSBFTPSServerRestartTransferRequestEvent(HandleFTPSServerRestartTransferRequest);
			FFTPSServer.OnChangeDirectoryRequest += new TSBFTPSServerDirectoryRequestEvent(HandleFTPSServerChangeDirectoryRequest);
			FFTPSServer.OnDataPortChange += new TSBFTPSServerDataPortChangeEvent(HandleFTPSServerDataPortChange);
			FFTPSServer.OnPassiveModeRequest += new TSBFTPSServerPassiveModeRequestEvent(HandleFTPSServerPassiveModeRequest);
			FFTPSServer.OnDataConnectionNeeded += new TSBFTPSServerDataConnectionNeededEvent(HandleFTPSServerDataConnectionNeeded);
			FFTPSServer.OnDataConnectionClose += new TSBFTPSServerDataConnectionCloseEvent(HandleFTPSServerDataConnectionClose);
			FFTPSServer.OnFileListRequest += new TSBFTPSServerDirectoryRequestEvent(HandleFTPSServerFileListRequest);
			FFTPSServer.OnFileListItemRequest += new TSBFTPSServerFileListItemRequestEvent(HandleFTPSServerFileListItemRequest);
			FFTPSServer.OnFileListCompleted += new TNotifyEvent(HandleFTPSServerFileListCompleted);
			FFTPSServer.OnFileRetrieveRequest += new TSBFTPSServerFileRequestEvent(HandleFTPSServerFileRetrieveRequest);
			FFTPSServer.OnFileInfoNeeded += new TSBFTPSServerFileInfoNeededEvent(HandleFTPSServerFileInfoNeeded);
			FFTPSServer.OnAbortTransfer += new TNotifyEvent(HandleFTPSServerAbortTransfer);
			FFTPSServer.OnFileAllocate += new TSBFTPSServerFileAllocateEvent(HandleFTPSServerFileAllocate);
			FFTPSServer.OnFileStoreRequest += new TSBFTPSServerFileRequestEvent(HandleFTPSServerFileStoreRequest);
			FFTPSServer.OnFileAppendRequest += new TSBFTPSServerFileRequestEvent(HandleFTPSServerFileAppendRequest);
			FFTPSServer.OnFileRemoveRequest += new TSBFTPSServerFileRequestEvent(HandleFTPSServerFileRemoveRequest);
			FFTPSServer.OnFileRenameRequest += new TSBFTPSServerFileRenameRequestEvent(HandleFTPSServerFileRenameRequest);
			FFTPSServer.OnStatusRequest += new TSBFTPSServerInformationRequestEvent(HandleFTPSServerStatusRequest);
			FFTPSServer.OnExtPassiveModeRequest += new TSBFTPSServerExtPassiveModeRequestEvent(HandleFTPSServerExtPassiveModeRequest);
			FFTPSServer.OnSiteCommand += new TSBFTPSServerSiteCommandEvent(HandleFTPSServerSiteCommand);
			FFTPSServer.OnCertificateValidate += new TSBFTPSServerCertificateValidateEvent(HandleFTPSServerCertificateValidate);
			FFTPSServer.OnRemoteSign += new TSBSSLRemoteSignEvent(HandleFTPSServerRemoteSign);
			FFTPSServer.OnRemoteDecrypt += new TSBSSLRemoteDecryptEvent(HandleFTPSServerRemoteDecrypt);
			// Security options come from the owner; without an owner the protocol object keeps its
			// own defaults.
			if (FOwner != null)
				FFTPSServer.SecurityOptions = FOwner.SecurityOptions;
			// The client chain store is created last; it is first used by HandleFTPSServerOpen,
			// which runs from Execute after construction.
			FClientChain = new TElMemoryCertStorage();
		}
		
		/// <summary>
		/// Delegates to the main constructor with no socket and no owner. The CreateSuspended value
		/// is not used, and the thread is always created suspended.
		/// </summary>
		public TElSimpleFTPSServerSessionThread(bool CreateSuspended): this(null, null)
		{
		
		}
		
		/// <summary>
		/// Fills Info with the client endpoint recorded at construction and the SSL details of the
		/// requested channel. The channel details are copied only while the protocol object still
		/// exists. When CertChain is given, the stored client certificate is exported into it.
		/// </summary>
		public void GetConnectionInfo(bool IsDataChanel, TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
		{
			Info.Address = FRemoteAddress;
			Info.Port = FRemotePort;
			if (FFTPSServer != null)
			{
				if (IsDataChanel)
					Info.ConnectionInfo.Assign(FFTPSServer.DataChannelSSLConnectionInfo);
				else
					Info.ConnectionInfo.Assign(FFTPSServer.ControlChannelSSLConnectionInfo);
			}
			if (CertChain != null)
				FClientChain.ExportTo(CertChain);
		}

		/// <summary>
		/// Removes directory entries in place. Walking from the end means each removal shifts only
		/// entries that have already been visited.
		/// </summary>
		private static void RemoveDirectories(TElVFSEntryInformationList List)
		{
			for (int I = List.Count - 1; I >= 0; I--)
			{
				TElVFSEntryInformation entry = List[I];
				#pragma warning disable
				if (entry.FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
				#pragma warning restore
					List.Remove(I);
			}
		}


		/// <summary>
		/// Class-reference factory, letting callers create sessions through the metaclass instead
		/// of naming the constructor.
		/// </summary>
		public new class MetaClass: TElThread.MetaClass
		{
			public override Type ActualType()
			{
				return typeof(TElSimpleFTPSServerSessionThread);
			}
			
			/// <summary>
			/// Creates a session bound to an accepted socket and its owning server.
			/// </summary>
			public virtual object @new(TElSocket Socket, TElSimpleFTPSServer Owner)
			{
				return new TElSimpleFTPSServerSessionThread(Socket, Owner);
			}

			protected MetaClass():base()
			{
			}
			
			/// <summary>
			/// Single shared metaclass instance, created by the static constructor and returned by
			/// GetMetaClass.
			/// </summary>
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			/// <summary>
			/// Matches the base metaclass signature; it creates a session without a socket or
			/// owner.
			/// </summary>
			public override object @new(bool CreateSuspended)
			{
				return new TElSimpleFTPSServerSessionThread(CreateSuspended);
			}
		}
		
		/// <summary>
		/// Returns the shared metaclass, so code holding a base TElThread can create more sessions
		/// of this type.
		/// </summary>
		public override TElThread.MetaClass GetMetaClass()
		{
			return TElSimpleFTPSServerSessionThread.MetaClass.Instance;
		}
	}
}
