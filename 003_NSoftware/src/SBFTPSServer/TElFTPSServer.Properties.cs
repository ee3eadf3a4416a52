/*
 * Gives the FTPS server component its public settings, SSL state readers and event hooks. The SSL
 * state, certificate storage, session pool and remote signing properties pass straight through to
 * the class's matching Get and Set methods. The simple options instead read and write private
 * fields directly. Every event has explicit add and remove accessors that keep its handlers in a
 * private multicast delegate field. None of these members checks its input, so any value given is
 * passed on or stored unchanged.
 */
using System;
using SBTypes;
using SBBaseClasses;
using SBUtils;
using SBCustomCertStorage;
using SBSessionPool;
using SBPublicKeyCrypto;
using SBSSLCommon;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : TSBControlBase
	{
		/// <summary>
		/// Read-only, with no setter: the getter returns GetControlChannelSSLCompressionAlgorithm's
		/// result through a local copy of this, so it reports control channel state and cannot
		/// configure it.
		/// </summary>
		public short ControlChannelSSLCompressionAlgorithm 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLCompressionAlgorithm();
			}
		}

		/// <summary>
		/// Returns whatever object GetControlChannelSSLConnectionInfo yields, with no setter and no
		/// wrapping, so callers read the control channel's connection details through that object.
		/// </summary>
		public TElSSLConnectionInfo ControlChannelSSLConnectionInfo 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLConnectionInfo();
			}
		}

		/// <summary>
		/// The property name leaves out "SSL" but the getter calls GetDataChannelSSLCipherSuite, so
		/// a search for a method named after the property will not find its source.
		/// </summary>
		public short DataChannelCipherSuite 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLCipherSuite();
			}
		}

		/// <summary>
		/// Read-only data channel counterpart of the control channel values, taken from
		/// GetDataChannelSSLVersion with no caching in this accessor.
		/// </summary>
		public short DataChannelSSLVersion 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLVersion();
			}
		}

		/// <summary>
		/// Same read-only pattern as the control channel compression algorithm, but it reads the
		/// data channel through GetDataChannelSSLCompressionAlgorithm.
		/// </summary>
		public short DataChannelSSLCompressionAlgorithm 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLCompressionAlgorithm();
			}
		}

		/// <summary>
		/// Data channel connection details, returned as given by GetDataChannelSSLConnectionInfo;
		/// this accessor neither checks nor copies the result.
		/// </summary>
		public TElSSLConnectionInfo DataChannelSSLConnectionInfo 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLConnectionInfo();
			}
		}

		/// <summary>
		/// Both accessors go through GetCertStorage and SetCertStorage; this property adds no null
		/// check, so a null assignment reaches SetCertStorage unchanged.
		/// </summary>
		public TElCustomCertStorage CertStorage 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetCertStorage();
			}
			set
			{
				TElFTPSServer self = this;
				self.SetCertStorage(value);
			}
		}

		/// <summary>
		/// Passes the pool object through SetSessionPool and GetSessionPool unchanged, with no
		/// check of its own.
		/// </summary>
		public TElSessionPool SessionPool 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetSessionPool();
			}
			set
			{
				TElFTPSServer self = this;
				self.SetSessionPool(value);
			}
		}

		/// <summary>
		/// Uses its own Get/Set pair, separate from CertStorage, so assigning one storage here
		/// never changes the other.
		/// </summary>
		public TElCustomCertStorage ClientCertStorage 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetClientCertStorage();
			}
			set
			{
				TElFTPSServer self = this;
				self.SetClientCertStorage(value);
			}
		}

		/// <summary>
		/// Has a getter only, so callers can reach the object from GetRemoteSigningParams but
		/// cannot replace it through this property.
		/// </summary>
		public TElRemoteSigningParams RemoteSigningParams 
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetRemoteSigningParams();
			}
		}

		/// <summary>
		/// Stored directly in FSystemType with no validation; null or an empty string is kept as
		/// given.
		/// </summary>
		public string SystemType 
		{
			get { return FSystemType; }
			set { FSystemType = value; }
		}

		/// <summary>
		/// Writing this only sets FImplicitSSL; nothing else happens at assignment time, so the new
		/// value matters only where the field is later read.
		/// </summary>
		public bool ImplicitSSL 
		{
			get { return FImplicitSSL; }
			set { FImplicitSSL = value; }
		}

		/// <summary>
		/// The int is stored in FSecurityOptions exactly as passed, with no masking or range check
		/// in this setter.
		/// </summary>
		public int SecurityOptions 
		{
			get { return FSecurityOptions; }
			set { FSecurityOptions = value; }
		}

		public bool UseUTF8 
		{
			get { return FUseUTF8; }
			set { FUseUTF8 = value; }
		}

		/// <summary>
		/// No range check happens here: 0 or a negative number is stored in FTransferBlockSize as
		/// is, and the code that reads the field decides what follows.
		/// </summary>
		public int TransferBlockSize 
		{
			get { return FTransferBlockSize; }
			set { FTransferBlockSize = value; }
		}

		/// <summary>
		/// With an empty field, Delegate.Combine returns the new handler itself. Adding the same
		/// handler twice puts it in the invocation list twice, so it runs twice and takes two
		/// removes to detach. The cast back to TNotifyEvent works because both operands share that
		/// delegate type.
		/// </summary>
		public event TNotifyEvent OnOpen
		{
			add { FOnOpen = (TNotifyEvent)Delegate.Combine(FOnOpen, value); }
			// Delegate.Remove drops the last matching entry in the invocation list. Removing the
			// only handler sets FOnOpen back to null, and removing a handler that was never added
			// leaves the field unchanged.
			remove { FOnOpen = (TNotifyEvent)Delegate.Remove(FOnOpen, value); }
		}

		/// <summary>
		/// Command traffic events keep their own fields, FOnCmdReceive and FOnCmdSend, separate
		/// from the data events below even though they use the same delegate types.
		/// </summary>
		public event TSBReceiveEvent OnCmdReceive
		{
			add { FOnCmdReceive = (TSBReceiveEvent)Delegate.Combine(FOnCmdReceive, value); }
			remove { FOnCmdReceive = (TSBReceiveEvent)Delegate.Remove(FOnCmdReceive, value); }
		}

		public event TSBSendEvent OnCmdSend
		{
			add { FOnCmdSend = (TSBSendEvent)Delegate.Combine(FOnCmdSend, value); }
			remove { FOnCmdSend = (TSBSendEvent)Delegate.Remove(FOnCmdSend, value); }
		}

		/// <summary>
		/// Data channel receive and send handlers go into FOnDataReceive and FOnDataSend, so
		/// subscribing here has no effect on the command channel hooks.
		/// </summary>
		public event TSBReceiveEvent OnDataReceive
		{
			add { FOnDataReceive = (TSBReceiveEvent)Delegate.Combine(FOnDataReceive, value); }
			remove { FOnDataReceive = (TSBReceiveEvent)Delegate.Remove(FOnDataReceive, value); }
		}

		public event TSBSendEvent OnDataSend
		{
			add { FOnDataSend = (TSBSendEvent)Delegate.Combine(FOnDataSend, value); }
			remove { FOnDataSend = (TSBSendEvent)Delegate.Remove(FOnDataSend, value); }
		}

		/// <summary>
		/// Uses the receive delegate type while OnTransferDataAvailable uses the send type; each
		/// keeps its own field, so a handler must be attached to each event it is meant for.
		/// </summary>
		public event TSBReceiveEvent OnTransferDataNeeded
		{
			add { FOnTransferDataNeeded = (TSBReceiveEvent)Delegate.Combine(FOnTransferDataNeeded, value); }
			remove { FOnTransferDataNeeded = (TSBReceiveEvent)Delegate.Remove(FOnTransferDataNeeded, value); }
		}

		public event TSBSendEvent OnTransferDataAvailable
		{
			add { FOnTransferDataAvailable = (TSBSendEvent)Delegate.Combine(FOnTransferDataAvailable, value); }
			remove { FOnTransferDataAvailable = (TSBSendEvent)Delegate.Remove(FOnTransferDataAvailable, value); }
		}

		/// <summary>
		/// Progress handlers use a delegate type of their own and are combined into
		/// FOnTransferProgress the same way as the others.
		/// </summary>
		public event TSBFTPSServerTransferProgressEvent OnTransferProgress
		{
			add { FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Combine(FOnTransferProgress, value); }
			remove { FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Remove(FOnTransferProgress, value); }
		}

		public event TNotifyEvent OnTransferCompleted
		{
			add { FOnTransferCompleted = (TNotifyEvent)Delegate.Combine(FOnTransferCompleted, value); }
			remove { FOnTransferCompleted = (TNotifyEvent)Delegate.Remove(FOnTransferCompleted, value); }
		}

		/// <summary>
		/// Like OnTransferCompleted and OnClose, this is a plain TNotifyEvent, but each of them
		/// keeps a separate list of handlers.
		/// </summary>
		public event TNotifyEvent OnAbortTransfer
		{
			add { FOnAbortTransfer = (TNotifyEvent)Delegate.Combine(FOnAbortTransfer, value); }
			remove { FOnAbortTransfer = (TNotifyEvent)Delegate.Remove(FOnAbortTransfer, value); }
		}

		public event TNotifyEvent OnClose
		{
			add { FOnClose = (TNotifyEvent)Delegate.Combine(FOnClose, value); }
			remove { FOnClose = (TNotifyEvent)Delegate.Remove(FOnClose, value); }
		}

		/// <summary>
		/// From here on most events use delegate types specific to this server; the Combine/Remove
		/// handling matches the events above.
		/// </summary>
		public event TSBFTPSServerUsernameReceivedEvent OnUsernameReceived
		{
			add { FOnUsernameReceived = (TSBFTPSServerUsernameReceivedEvent)Delegate.Combine(FOnUsernameReceived, value); }
			remove { FOnUsernameReceived = (TSBFTPSServerUsernameReceivedEvent)Delegate.Remove(FOnUsernameReceived, value); }
		}

		public event TSBFTPSServerCommandReceivedEvent OnCommandReceived
		{
			add { FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Combine(FOnCommandReceived, value); }
			remove { FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Remove(FOnCommandReceived, value); }
		}

		public event TSBFTPSServerCommandUnhandledEvent OnCommandUnhandled
		{
			add { FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Combine(FOnCommandUnhandled, value); }
			remove { FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Remove(FOnCommandUnhandled, value); }
		}

		public event TSBFTPSServerCommandProcessedEvent OnCommandProcessed
		{
			add { FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Combine(FOnCommandProcessed, value); }
			remove { FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Remove(FOnCommandProcessed, value); }
		}

		public event TSBFTPSServerPasswordAuthEvent OnPasswordAuth
		{
			add { FOnPasswordAuth = (TSBFTPSServerPasswordAuthEvent)Delegate.Combine(FOnPasswordAuth, value); }
			remove { FOnPasswordAuth = (TSBFTPSServerPasswordAuthEvent)Delegate.Remove(FOnPasswordAuth, value); }
		}

		public event TSBFTPSServerBeforeSendReplyEvent OnBeforeSendReply
		{
			add { FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Combine(FOnBeforeSendReply, value); }
			remove { FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Remove(FOnBeforeSendReply, value); }
		}

		/// <summary>
		/// Working, make, remove and change directory requests and the file list request all share
		/// TSBFTPSServerDirectoryRequestEvent, yet each stores its handlers in its own field, so
		/// one method can serve several of them only if it is attached to each.
		/// </summary>
		public event TSBFTPSServerDirectoryRequestEvent OnWorkingDirectoryRequest
		{
			add { FOnWorkingDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnWorkingDirectoryRequest, value); }
			remove { FOnWorkingDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnWorkingDirectoryRequest, value); }
		}

		public event TSBFTPSServerDirectoryRequestEvent OnMakeDirectoryRequest
		{
			add { FOnMakeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnMakeDirectoryRequest, value); }
			remove { FOnMakeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnMakeDirectoryRequest, value); }
		}

		public event TSBFTPSServerDirectoryRequestEvent OnRemoveDirectoryRequest
		{
			add { FOnRemoveDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnRemoveDirectoryRequest, value); }
			remove { FOnRemoveDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnRemoveDirectoryRequest, value); }
		}

		public event TSBFTPSServerRestartTransferRequestEvent OnRestartTransferRequest
		{
			add { FOnRestartTransferRequest = (TSBFTPSServerRestartTransferRequestEvent)Delegate.Combine(FOnRestartTransferRequest, value); }
			remove { FOnRestartTransferRequest = (TSBFTPSServerRestartTransferRequestEvent)Delegate.Remove(FOnRestartTransferRequest, value); }
		}

		public event TSBFTPSServerDirectoryRequestEvent OnChangeDirectoryRequest
		{
			add { FOnChangeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnChangeDirectoryRequest, value); }
			remove { FOnChangeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnChangeDirectoryRequest, value); }
		}

		public event TSBFTPSServerDataPortChangeEvent OnDataPortChange
		{
			add { FOnDataPortChange = (TSBFTPSServerDataPortChangeEvent)Delegate.Combine(FOnDataPortChange, value); }
			remove { FOnDataPortChange = (TSBFTPSServerDataPortChangeEvent)Delegate.Remove(FOnDataPortChange, value); }
		}

		/// <summary>
		/// Passive mode and extended passive mode requests use different delegate types and fields,
		/// so a handler on one is never called through the other.
		/// </summary>
		public event TSBFTPSServerPassiveModeRequestEvent OnPassiveModeRequest
		{
			add { FOnPassiveModeRequest = (TSBFTPSServerPassiveModeRequestEvent)Delegate.Combine(FOnPassiveModeRequest, value); }
			remove { FOnPassiveModeRequest = (TSBFTPSServerPassiveModeRequestEvent)Delegate.Remove(FOnPassiveModeRequest, value); }
		}

		public event TSBFTPSServerDataConnectionNeededEvent OnDataConnectionNeeded
		{
			add { FOnDataConnectionNeeded = (TSBFTPSServerDataConnectionNeededEvent)Delegate.Combine(FOnDataConnectionNeeded, value); }
			remove { FOnDataConnectionNeeded = (TSBFTPSServerDataConnectionNeededEvent)Delegate.Remove(FOnDataConnectionNeeded, value); }
		}

		/// <summary>
		/// Close notifications for the data connection go to FOnDataConnectionClose, separate from
		/// FOnClose above.
		/// </summary>
		public event TSBFTPSServerDataConnectionCloseEvent OnDataConnectionClose
		{
			add { FOnDataConnectionClose = (TSBFTPSServerDataConnectionCloseEvent)Delegate.Combine(FOnDataConnectionClose, value); }
			remove { FOnDataConnectionClose = (TSBFTPSServerDataConnectionCloseEvent)Delegate.Remove(FOnDataConnectionClose, value); }
		}

		public event TSBFTPSServerDirectoryRequestEvent OnFileListRequest
		{
			add { FOnFileListRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnFileListRequest, value); }
			remove { FOnFileListRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnFileListRequest, value); }
		}

		/// <summary>
		/// Item requests have their own delegate type, unlike the directory-typed
		/// OnFileListRequest, and are kept in FOnFileListItemRequest.
		/// </summary>
		public event TSBFTPSServerFileListItemRequestEvent OnFileListItemRequest
		{
			add { FOnFileListItemRequest = (TSBFTPSServerFileListItemRequestEvent)Delegate.Combine(FOnFileListItemRequest, value); }
			remove { FOnFileListItemRequest = (TSBFTPSServerFileListItemRequestEvent)Delegate.Remove(FOnFileListItemRequest, value); }
		}

		public event TNotifyEvent OnFileListCompleted
		{
			add { FOnFileListCompleted = (TNotifyEvent)Delegate.Combine(FOnFileListCompleted, value); }
			remove { FOnFileListCompleted = (TNotifyEvent)Delegate.Remove(FOnFileListCompleted, value); }
		}

		public event TSBFTPSServerInformationRequestEvent OnStatusRequest
		{
			add { FOnStatusRequest = (TSBFTPSServerInformationRequestEvent)Delegate.Combine(FOnStatusRequest, value); }
			remove { FOnStatusRequest = (TSBFTPSServerInformationRequestEvent)Delegate.Remove(FOnStatusRequest, value); }
		}

		/// <summary>
		/// Retrieve, store, append and remove requests all use TSBFTPSServerFileRequestEvent, each
		/// with its own field.
		/// </summary>
		public event TSBFTPSServerFileRequestEvent OnFileRetrieveRequest
		{
			add { FOnFileRetrieveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileRetrieveRequest, value); }
			remove { FOnFileRetrieveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileRetrieveRequest, value); }
		}

		/// <summary>
		/// Allocation handlers have a separate type and field from the store and append requests
		/// next to it.
		/// </summary>
		public event TSBFTPSServerFileAllocateEvent OnFileAllocate
		{
			add { FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Combine(FOnFileAllocate, value); }
			remove { FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Remove(FOnFileAllocate, value); }
		}

		public event TSBFTPSServerFileRequestEvent OnFileStoreRequest
		{
			add { FOnFileStoreRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileStoreRequest, value); }
			remove { FOnFileStoreRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileStoreRequest, value); }
		}

		public event TSBFTPSServerFileRequestEvent OnFileAppendRequest
		{
			add { FOnFileAppendRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileAppendRequest, value); }
			remove { FOnFileAppendRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileAppendRequest, value); }
		}

		public event TSBFTPSServerFileInfoNeededEvent OnFileInfoNeeded
		{
			add { FOnFileInfoNeeded = (TSBFTPSServerFileInfoNeededEvent)Delegate.Combine(FOnFileInfoNeeded, value); }
			remove { FOnFileInfoNeeded = (TSBFTPSServerFileInfoNeededEvent)Delegate.Remove(FOnFileInfoNeeded, value); }
		}

		public event TSBFTPSServerFileRequestEvent OnFileRemoveRequest
		{
			add { FOnFileRemoveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileRemoveRequest, value); }
			remove { FOnFileRemoveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileRemoveRequest, value); }
		}

		/// <summary>
		/// Rename uses its own delegate type, apart from the shared file request type used by the
		/// other file operations.
		/// </summary>
		public event TSBFTPSServerFileRenameRequestEvent OnFileRenameRequest
		{
			add { FOnFileRenameRequest = (TSBFTPSServerFileRenameRequestEvent)Delegate.Combine(FOnFileRenameRequest, value); }
			remove { FOnFileRenameRequest = (TSBFTPSServerFileRenameRequestEvent)Delegate.Remove(FOnFileRenameRequest, value); }
		}

		/// <summary>
		/// Handlers for setting up the secure connection are kept in FOnEstablishSecureConnection.
		/// </summary>
		public event TSBFTPSServerEstablishSecureConnectionEvent OnEstablishSecureConnection
		{
			add { FOnEstablishSecureConnection = (TSBFTPSServerEstablishSecureConnectionEvent)Delegate.Combine(FOnEstablishSecureConnection, value); }
			remove { FOnEstablishSecureConnection = (TSBFTPSServerEstablishSecureConnectionEvent)Delegate.Remove(FOnEstablishSecureConnection, value); }
		}

		/// <summary>
		/// The event is named OnVirtualHostRequest, but its handlers are stored in FOnHostRequest,
		/// so code that raises or clears it goes by the field name.
		/// </summary>
		public event TSBFTPSServerHostRequestEvent OnVirtualHostRequest
		{
			add { FOnHostRequest = (TSBFTPSServerHostRequestEvent)Delegate.Combine(FOnHostRequest, value); }
			remove { FOnHostRequest = (TSBFTPSServerHostRequestEvent)Delegate.Remove(FOnHostRequest, value); }
		}

		public event TSBFTPSServerExtPassiveModeRequestEvent OnExtPassiveModeRequest
		{
			add { FOnExtPassiveModeRequest = (TSBFTPSServerExtPassiveModeRequestEvent)Delegate.Combine(FOnExtPassiveModeRequest, value); }
			remove { FOnExtPassiveModeRequest = (TSBFTPSServerExtPassiveModeRequestEvent)Delegate.Remove(FOnExtPassiveModeRequest, value); }
		}

		public event TSBFTPSServerSiteCommandEvent OnSiteCommand
		{
			add { FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Combine(FOnSiteCommand, value); }
			remove { FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Remove(FOnSiteCommand, value); }
		}

		/// <summary>
		/// Certificate validation handlers are combined into FOnCertificateValidate with the same
		/// duplicate and removal rules as every other event here.
		/// </summary>
		public event TSBFTPSServerCertificateValidateEvent OnCertificateValidate
		{
			add { FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value); }
			remove { FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value); }
		}

		/// <summary>
		/// Remote sign and remote decrypt use delegate types from the SSL common namespace rather
		/// than server-specific ones, and each keeps its own field.
		/// </summary>
		public event TSBSSLRemoteSignEvent OnRemoteSign
		{
			add { FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value); }
			remove { FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value); }
		}

		public event TSBSSLRemoteDecryptEvent OnRemoteDecrypt
		{
			add { FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Combine(FOnRemoteDecrypt, value); }
			remove { FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Remove(FOnRemoteDecrypt, value); }
		}
	}
}
