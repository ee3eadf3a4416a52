/*
 * Declares the event signatures for the simple FTPS server. They cover session lifetime, accepting
 * connections, passive-mode address reporting, and the directory, listing, transfer, rename and
 * delete operations. Most operations come as three delegates: a Before variant with ref Action, a
 * handler variant with ref ErrorCode, and a Result variant that still takes ref ErrorCode so the
 * outcome can be adjusted. Several handler variants take the directory by ref, so a handler can
 * change the path the server then uses.
 */
using System;
using SBUtils;
using SBSocket;
using SBSSLCommon;
using SBFTPSCommon;
using SBFTPCommon;
using SBConstants;
using SBFTPSServer;
using SBPublicKeyCrypto;
using SBX509;

namespace SBSimpleFTPSServer
{
	public delegate void TSBSimpleFTPSServerNewConnectionEvent(System.Object Sender, TElSimpleFTPSServerSessionThread Session);
	public delegate void TSBSimpleFTPSServerCloseConnectionEvent(System.Object Sender, TElSimpleFTPSServerSessionThread Session);
	/// <summary>
	/// The handler can supply the server object to use through ref Server.
	/// </summary>
	public delegate void TSBSimpleFTPSServerGetServerObjectEvent(System.Object Sender, ref TElFTPSServer Server);
	/// <summary>
	/// Rejection happens at two levels: the listener sees the raw socket, and the before-connection
	/// delegate sees only the remote IP and port.
	/// </summary>
	public delegate void TSBSimpleFTPSListenerNewConnectionEvent(System.Object Sender, TElSocket Socket, ref Boolean Reject);
	public delegate void TSBSimpleFTPSServerBeforeNewConnectionEvent(System.Object Sender, String RemoteIP, Int32 RemotePort, ref Boolean Reject);
	/// <summary>
	/// Passes the host and port really bound, and lets the handler set a different address to
	/// report to the client, for example a public address in place of a private one.
	/// </summary>
	public delegate void TSBFTPSServerOpenPassiveLinkEvent(System.Object Sender, String ActualHost, Int32 ActualPort, ref String ReportedHost, ref Int32 ReportedPort);
	public delegate void TSBFTPSServerBeforeRequestFileInfoEvent(System.Object Sender, String Path, ref Int32 Action);
	public delegate void TSBFTPSServerRequestFileInfoEvent(System.Object Sender, String Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerRequestFileInfoResultEvent(System.Object Sender, String Path, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref Int32 ErrorCode);
	/// <summary>
	/// Directory is by ref, so the handler can normalise or redirect the target path.
	/// </summary>
	public delegate void TSBFTPSServerChangeDirectoryEvent(System.Object Sender, ref String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeChangeDirectoryEvent(System.Object Sender, String Directory, ref Int32 Action);
	public delegate void TSBFTPSServerChangeDirectoryResultEvent(System.Object Sender, String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerMakeDirectoryEvent(System.Object Sender, ref String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeMakeDirectoryEvent(System.Object Sender, String Directory, ref Int32 Action);
	public delegate void TSBFTPSServerMakeDirectoryResultEvent(System.Object Sender, String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerRemoveDirectoryEvent(System.Object Sender, ref String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeRemoveDirectoryEvent(System.Object Sender, String Directory, ref Int32 Action);
	public delegate void TSBFTPSServerRemoveDirectoryResultEvent(System.Object Sender, String Directory, ref Int32 ErrorCode);
	/// <summary>
	/// The listing is split across three delegates: one opens the listing for a directory, one
	/// supplies a FileInfo per entry, and one closes the listing.
	/// </summary>
	public delegate void TSBFTPSServerFileListEvent(System.Object Sender, ref String Directory, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeFileListEvent(System.Object Sender, String Directory, ref Int32 Action);
	public delegate void TSBFTPSServerFileListItemEvent(System.Object Sender, SBFTPSServer.TElFTPSServerFileInfo FileInfo, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerFileListCloseEvent(System.Object Sender, ref Int32 ErrorCode);
	/// <summary>
	/// RestartAt carries the byte offset to resume a download from.
	/// </summary>
	public delegate void TSBFTPSServerFileRetrieveEvent(System.Object Sender, String Path, Int64 RestartAt, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeFileRetrieveEvent(System.Object Sender, String Path, Int64 RestartAt, ref Int32 Action);
	public delegate void TSBFTPSServerFileRetrieveResultEvent(System.Object Sender, String Path, ref Int32 ErrorCode);
	/// <summary>
	/// Append says whether to append to an existing file instead of replacing it, and RestartAt
	/// gives the offset to resume from.
	/// </summary>
	public delegate void TSBFTPSServerFileStoreEvent(System.Object Sender, String Path, Int64 RestartAt, Boolean Append, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeFileStoreEvent(System.Object Sender, String Path, Int64 RestartAt, Boolean Append, ref Int32 Action);
	public delegate void TSBFTPSServerFileStoreResultEvent(System.Object Sender, String Path, ref Int32 ErrorCode);
	/// <summary>
	/// The handler fills at most MaxSize bytes and must set the out Written count, and it may
	/// replace the buffer through ref Buffer.
	/// </summary>
	public delegate void TSBFTPSServerReadFileEvent(System.Object Sender, ref Byte[] Buffer, Int32 MaxSize, out Int32 Written, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerWriteFileEvent(System.Object Sender, Byte[] Buffer, ref Int32 ErrorCode);
	/// <summary>
	/// The completion handler can still change the error code, while its result variant only
	/// signals completion and takes no outcome.
	/// </summary>
	public delegate void TSBFTPSServerTransferCompletedEvent(System.Object Sender, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerTransferCompletedResultEvent(System.Object Sender);
	public delegate void TSBFTPSServerFileRenameEvent(System.Object Sender, String OldName, String NewName, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeFileRenameEvent(System.Object Sender, String OldName, String NewName, ref Int32 Action);
	public delegate void TSBFTPSServerFileRenameResultEvent(System.Object Sender, String OldName, String NewName, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerRemoveFileEvent(System.Object Sender, String Path, ref Int32 ErrorCode);
	public delegate void TSBFTPSServerBeforeRemoveFileEvent(System.Object Sender, String Path, ref Int32 Action);
	public delegate void TSBFTPSServerRemoveFileResultEvent(System.Object Sender, String Path, ref Int32 ErrorCode);
	/// <summary>
	/// Hands an exception object to the event handler.
	/// </summary>
	public delegate void TSBFTPSServerExceptionEvent(System.Object Sender, System.Exception Ex);
} // namespace SBSimpleFTPSServer
