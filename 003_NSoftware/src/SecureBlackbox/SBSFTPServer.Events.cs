namespace SecureBlackbox
{
	// The events of SBSFTPServer. The component reports each through its owner (SBSFTPServerOwnerProxy, the
	// ISFTPServerEvents members of the same name, replies in one-element cells); a handler of the event takes the
	// same values after the sender, the replies by reference. Before* events reply an action (1 auto, 2 custom,
	// 3 abort); the operation events an operation status (ostOk 1 ..).
	public delegate void TSBSFTPServerAuthAttemptEvent(object Sender, long ConnectionID, string Username, int AuthType, ref bool Accept);
	public delegate void TSBSFTPServerAuthSucceededEvent(object Sender, long ConnectionID, string Username, int AuthType);
	public delegate void TSBSFTPServerAuthFailedEvent(object Sender, long ConnectionID, string Username, int AuthType);
	public delegate void TSBSFTPServerAuthPasswordEvent(object Sender, long ConnectionID, string Username, string Password, ref bool Accept, ref bool ForceChangePassword);
	public delegate void TSBSFTPServerAuthPublicKeyEvent(object Sender, long ConnectionID, string Username, ref bool Accept);
	public delegate void TSBSFTPServerAcceptEvent(object Sender, string RemoteAddress, int RemotePort, ref bool Accept);
	public delegate void TSBSFTPServerConnectEvent(object Sender, long ConnectionID, string RemoteAddress, int RemotePort);
	public delegate void TSBSFTPServerSessionEstablishedEvent(object Sender, long ConnectionID);
	public delegate void TSBSFTPServerSessionClosedEvent(object Sender, long ConnectionID);
	public delegate void TSBSFTPServerDisconnectEvent(object Sender, long ConnectionID);
	public delegate void TSBSFTPServerBeforeCreateDirectoryEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeUploadFileEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeDownloadFileEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeRemoveEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeRenameFileEvent(object Sender, long ConnectionID, string OldPath, string NewPath, ref int Action);
	public delegate void TSBSFTPServerBeforeFindEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeSetAttributesEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerBeforeRequestAttributesEvent(object Sender, long ConnectionID, string Path, ref int Action);
	public delegate void TSBSFTPServerCreateDirectoryEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
	public delegate void TSBSFTPServerOpenFileEvent(object Sender, long ConnectionID, string Path, int Modes, int Access, ref int OperationStatus, ref string Handle);
	public delegate void TSBSFTPServerWriteFileEvent(object Sender, long ConnectionID, string Handle, long Offset, ref int OperationStatus);
	public delegate void TSBSFTPServerReadFileEvent(object Sender, long ConnectionID, string Handle, long Offset, int Size, ref int OperationStatus);
	public delegate void TSBSFTPServerCloseFileEvent(object Sender, long ConnectionID, string Handle, ref int OperationStatus);
	public delegate void TSBSFTPServerRemoveEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
	public delegate void TSBSFTPServerRenameFileEvent(object Sender, long ConnectionID, string OldPath, string NewPath, ref int OperationStatus);
	public delegate void TSBSFTPServerFindFirstEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus, ref string Handle);
	public delegate void TSBSFTPServerFindNextEvent(object Sender, long ConnectionID, string Handle, ref int OperationStatus);
	public delegate void TSBSFTPServerFindCloseEvent(object Sender, long ConnectionID, string Handle, ref int OperationStatus);
	public delegate void TSBSFTPServerRequestAttributesEvent(object Sender, long ConnectionID, string Path, string Handle, ref int OperationStatus);
	public delegate void TSBSFTPServerSetAttributesEvent(object Sender, long ConnectionID, string Path, string Handle, ref int OperationStatus);
	public delegate void TSBSFTPServerAfterCreateDirectoryEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
	public delegate void TSBSFTPServerAfterRemoveEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
	public delegate void TSBSFTPServerAfterRenameFileEvent(object Sender, long ConnectionID, string OldPath, string NewPath, ref int OperationStatus);
	public delegate void TSBSFTPServerAfterSetAttributesEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
	public delegate void TSBSFTPServerAfterRequestAttributesEvent(object Sender, long ConnectionID, string Path, ref int OperationStatus);
}
