/*
 * Declares the callback signatures and enumerations shared by SFTP server and client code,
 * covering files, directories, links, attributes, hashes, disk space and block transfers. Many
 * server operations come as a family of delegates. A Before variant carries a ref Action. A plain
 * variant carries ref ErrorCode and ref Comment so the handler can report an outcome. A Result
 * variant repeats the arguments with the same outcome pair. Per-handle state travels as an untyped
 * object Data: open and find-first handlers set it through a ref parameter, and read, write,
 * find-next and close handlers receive it by value. A second namespace adds one message string.
 */
using System;
using System.IO;
using SBSocket;
using SBUtils;
using SBSSHCommon;
using SBStringList;

namespace SBSftpCommon
{
	/// <summary>
	/// LinkPath comes before TargetPath here, while the hard-link delegate puts the new link first
	/// and the existing path second, so handlers must not swap the two.
	/// </summary>
	public delegate void TElSFTPServerCreateSymLinkEvent(System.Object Sender, string LinkPath, 
		string TargetPath, ref int ErrorCode, ref string Comment);
	
	/// <summary>
	/// The handler writes the resolved path into AbsolutePath. Control passes the caller's choice
	/// of the three realpath checking levels, and ComposePath is an extra list handed in with the
	/// request.
	/// </summary>
	public delegate void TElSFTPServerRequestAbsolutePathEvent(System.Object Sender, string Path, 
		ref string AbsolutePath, TSBSftpRealpathControl Control, TElStringList ComposePath, 
		ref int ErrorCode, ref string Comment);
	
	public delegate void TElSFTPServerReadSymLinkEvent(System.Object Sender, string Path, 
		TElSftpFileInfo Info, ref int ErrorCode, ref string Comment);
	
	/// <summary>
	/// Copies DataLength bytes between two opaque handle objects at separate offsets. This family
	/// names its outcome pair ErrCode and ErrComment instead of ErrorCode and Comment.
	/// </summary>
	public delegate void TElSFTPServerCopyRemoteDataEvent(object Sender, object ReadFromData, 
		long ReadFromOffset, object WriteToData, long WriteToOffset, long DataLength, ref int ErrCode, 
		ref string ErrComment);
	
	public delegate void TElSFTPServerCopyRemoteFileEvent(System.Object Sender, string Source, 
		string Destination, bool Overwrite, ref int ErrorCode, ref string Comment);
	
	/// <summary>
	/// Action is the only output, so this hook can decide how the copy goes ahead but cannot report
	/// an error text.
	/// </summary>
	public delegate void TElSFTPServerBeforeCopyRemoteFileEvent(System.Object Sender, string Source, 
		string Destination, bool Overwrite, ref int Action);
	
	public delegate void TElSFTPServerCopyRemoteFileResultEvent(System.Object Sender, string Source, 
		string Destination, bool Overwrite, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRequestAvailableSpaceEvent(System.Object Sender, string Path, 
		TElSftpSpaceAvailableReply Reply, ref int ErrCode, ref string ErrComment);
	
	public delegate void TElSFTPServerRequestHomeDirectoryEvent(object Sender, string Username, 
		ref string HomeDir, ref int ErrCode, ref string ErrComment);

	public delegate void TElSFTPServerBeforeCreateDirectoryEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int Action);

	/// <summary>
	/// Data is passed by ref, so a Before handler can set the handle object before the open itself
	/// runs.
	/// </summary>
	public delegate void TElSFTPServerBeforeOpenFileEvent(System.Object Sender, string Path, int Modes, 
		int Access, uint DesiredAccess, TElSftpFileAttributes Attributes, ref object Data, ref int Action);

	public delegate void TElSFTPServerBeforeRemoveEvent(System.Object Sender, string Path, ref int Action);

	public delegate void TElSFTPServerBeforeRenameFileEvent(System.Object Sender, string OldPath, 
		string NewPath, int Flags, ref int Action);

	public delegate void TElSFTPServerBeforeRequestAttributesEvent(System.Object Sender, string Path, 
		bool FollowSymLinks, ref int Action);

	public delegate void TElSFTPServerBeforeSetAttributesEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int Action);

	/// <summary>
	/// LockMask says which kind of lock to place on the byte range from Offset for Length bytes.
	/// </summary>
	public delegate void TElSFTPServerBlockEvent(System.Object Sender, object Data, long Offset, 
		long Length, int LockMask, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerCloseHandleEvent(System.Object Sender, object Data, 
		ref int ErrorCode, ref string Comment);

	/// <summary>
	/// Unlike the plain close delegate, the result variant also gets the handle string and the open
	/// Modes alongside Data.
	/// </summary>
	public delegate void TElSFTPServerCloseHandleResultEvent(System.Object Sender, string Handle, 
		int Modes, object Data, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerCreateDirectoryEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerCreateDirectoryResultEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerCreateHardLinkEvent(System.Object Sender, string NewLinkPath, 
		string ExistingPath, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// The request payload is the Size bytes of Buffer starting at BufferOffset, not the whole
	/// array. Any reply body goes into the Response stream.
	/// </summary>
	public delegate void TElSFTPServerExtendedRequestEvent(System.Object Sender, string Request, 
		byte[] Buffer, int BufferOffset, int Size, Stream Response, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// SearchRec is the object that the find-first handler stored through its ref Data.
	/// </summary>
	public delegate void TElSFTPServerFindCloseEvent(System.Object Sender, object SearchRec, 
		ref int ErrorCode, ref string Comment);

	/// <summary>
	/// The find-first handler creates the search state in Data and fills Info with the first entry.
	/// Find-next gets that same Data by value and fills Info with each later entry.
	/// </summary>
	public delegate void TElSFTPServerFindFirstEvent(System.Object Sender, string Path, ref object Data, 
		TElSftpFileInfo Info, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerFindNextEvent(System.Object Sender, object Data, 
		TElSftpFileInfo Info, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerOpenFileEvent(System.Object Sender, string Path, int Modes, 
		int Access, uint DesiredAccess, TElSftpFileAttributes Attributes, ref object Data, 
		ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerOpenFileResultEvent(System.Object Sender, string Path, 
		string Handle, int Modes, int Access, uint DesiredAccess, TElSftpFileAttributes Attributes, 
		object Data, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// Count is the most bytes wanted. The handler reports the actual count through Read, and
	/// because Buffer is by ref it may also swap in a different array.
	/// </summary>
	public delegate void TElSFTPServerReadEvent(System.Object Sender, object Data, long Offset, 
		ref byte[] Buffer, int BufferOffset, int Count, ref int Read, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// Same pattern for raw inbound data: at most MaxSize bytes, with the real amount returned in
	/// Written.
	/// </summary>
	public delegate void TElSFTPServerReceiveEvent(System.Object Sender, ref byte[] Buffer, int MaxSize, 
		ref int Written);

	public delegate void TElSFTPServerRemoveEvent(System.Object Sender, string Path, 
		ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRemoveResultEvent(System.Object Sender, string Path, 
		ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRenameFileEvent(System.Object Sender, string OldPath, 
		string NewPath, int Flags, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRenameFileResultEvent(System.Object Sender, string OldPath, 
		string NewPath, int Flags, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// This variant looks up attributes by open handle (Data), while the next delegate looks them
	/// up by path and says whether to follow symbolic links.
	/// </summary>
	public delegate void TElSFTPServerRequestAttributes2Event(System.Object Sender, object Data, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRequestAttributesEvent(System.Object Sender, string Path, 
		bool FollowSymLinks, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRequestAttributesResultEvent(System.Object Sender, string Path, 
		bool FollowSymLinks, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerRequestFileHashByHandleEvent(System.Object Sender, object Data, 
		TElSftpCheckFileExtension Extension, TElSftpCheckFileReply Reply, ref int ErrCode, 
		ref string ErrComment);

	public delegate void TElSFTPServerRequestFileHashEvent(System.Object Sender, 
		TElSftpCheckFileExtension Extension, TElSftpCheckFileReply Reply, ref int ErrCode, 
		ref string ErrComment);

	public delegate void TElSFTPServerRequestStatVFSEvent(System.Object Sender, string Path, 
		TElSftpStatVFSReply Reply, ref int ErrCode, ref string ErrComment);

	/// <summary>
	/// Path is both input and output, so the handler can rewrite the path it is given.
	/// </summary>
	public delegate void TElSFTPServerReturnPathEvent(System.Object Sender, ref string Path, 
		ref int ErrCode, ref string ErrComment);

	public delegate void TElSFTPServerSendEvent(System.Object Sender, byte[] Buffer, int Offset, int Size);

	/// <summary>
	/// Send is an out parameter, so every handler must assign it before returning.
	/// </summary>
	public delegate void TElSFTPServerSendVendorIDEvent(System.Object Sender, 
		TElSftpVendorIDExtension VendorID, out bool Send);

	public delegate void TElSFTPServerSetAttributes2Event(System.Object Sender, object Data, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerSetAttributesEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerSetAttributesResultEvent(System.Object Sender, string Path, 
		TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// Moves a handle opened in text mode to a line number rather than a byte offset.
	/// </summary>
	public delegate void TElSFTPServerTextSeekEvent(System.Object Sender, object Data, long LineNumber, 
		ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerUnblockEvent(System.Object Sender, object Data, long Offset, 
		long Length, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPServerWriteEvent(System.Object Sender, object Data, long Offset, 
		byte[] Buffer, int BufferOffset, int Count, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// The Simple server variants add a string Handle next to the opaque Data, so handlers can
	/// match requests by the handle text.
	/// </summary>
	public delegate void TElSFTPSimpleServerBeforeFindEvent(System.Object Sender, string Path, 
		ref object Data, ref int Action);

	public delegate void TElSFTPSimpleServerCloseHandleEvent(System.Object Sender, string Handle, 
		object Data, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerFindCloseEvent(System.Object Sender, string Handle, 
		object SearchRec, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerFindCloseResultEvent(System.Object Sender, string Handle, 
		ref int ErrorCode, ref string Comment);

	/// <summary>
	/// The handler can choose the handle string through ref Handle as well as setting Data.
	/// </summary>
	public delegate void TElSFTPSimpleServerFindFirstEvent(System.Object Sender, string Path, 
		ref object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment, ref string Handle);

	public delegate void TElSFTPSimpleServerFindFirstResultEvent(System.Object Sender, string Path, 
		string Handle, object Data, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerFindNextEvent(System.Object Sender, string Handle, 
		object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerFindNextResultEvent(System.Object Sender, string Handle, 
		object Data, ref int ErrorCode, ref string Comment);

	/// <summary>
	/// As with find-first, the open handler may supply its own handle string through ref Handle.
	/// </summary>
	public delegate void TElSFTPSimpleServerOpenFileEvent(System.Object Sender, string Path, int Modes, 
		int Access, uint DesiredAccess, TElSftpFileAttributes Attributes, ref object Data, 
		ref int ErrorCode, ref string Comment, ref string Handle);

	public delegate void TElSFTPSimpleServerReadEvent(System.Object Sender, string Handle, object Data, 
		long Offset, ref byte[] Buffer, int BufferOffset, int Count, ref int Read, ref int ErrorCode, 
		ref string Comment);

	/// <summary>
	/// In the read result the buffer and the Read count arrive by value, so only the error code and
	/// comment can still be changed.
	/// </summary>
	public delegate void TElSFTPSimpleServerReadResultEvent(System.Object Sender, string Handle, 
		object Data, long Offset, byte[] Buffer, int BufferOffset, int Count, int Read, 
		ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerRequestAttributes2Event(System.Object Sender, string Handle, 
		object Data, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerWriteEvent(System.Object Sender, string Handle, object Data, 
		long Offset, byte[] Buffer, int BufferOffset, int Count, ref int ErrorCode, ref string Comment);

	public delegate void TElSFTPSimpleServerWriteResultEvent(System.Object Sender, string Handle, 
		object Data, long Offset, byte[] Buffer, int BufferOffset, int Count, ref int ErrorCode, 
		ref string Comment);

	/// <summary>
	/// Holds 22 members with implicit values from soNone = 0 to soUnblock = 21. Inserting or
	/// reordering members changes every later numeric value.
	/// </summary>
	public enum TElSftpOperation
	{
		soNone,
		soCreateFile,
		soCreateSymLink,
		soMakeDirectory,
		soOpenDirectory,
		soOpenFile,
		soRead,
		soReadDirectory,
		soReadSymLink,
		soRemoveDirectory,
		soRemoveFile,
		soRenameFile,
		soRequestAbsolutePath,
		soRequestAttributes,
		soSetAttributes,
		soWrite,
		soCloseHandle,
		soVersion,
		soExtension,
		soCreateHardLink,
		soBlock,
		soUnblock
	}

	public delegate void TElSftpServerVersionChangeEvent(System.Object Sender, short Version);

	public delegate void TSBSftpAbsolutePathEvent(System.Object Sender, string Path);

	public delegate void TSBSftpAvailableSpaceEvent(System.Object Sender, TElSftpSpaceAvailableReply AvailSpace);

	/// <summary>
	/// The handler may change BlockSize and PipelineLength before the transfer starts.
	/// </summary>
	public delegate void TSBSftpBlockTransferPreparedEvent(System.Object Sender, long Offset, long Size, 
		TSBSftpTransferDirection Direction, bool TextMode, ref int BlockSize, ref int PipelineLength);

	public delegate void TSBSftpDataEvent(System.Object Sender, byte[] Buffer);

	public delegate void TSBSftpDirectoryListingEvent(System.Object Sender, TElSftpFileInfo[] Listing);

	public delegate void TSBSftpErrorEvent(System.Object Sender, int ErrorCode, string Comment);

	public delegate void TSBSftpFileAttributesEvent(System.Object Sender, TElSftpFileAttributes Attributes);

	/// <summary>
	/// Setting Cont to false lets the handler ask that no further hash replies be processed.
	/// </summary>
	public delegate void TSBSftpFileHashEvent(System.Object Sender, TElSftpCheckFileReply Reply, ref bool Cont);

	/// <summary>
	/// The handler can supply a different FileName and set Force.
	/// </summary>
	public delegate void TSBSftpFileNameChangeNeededEvent(System.Object Sender, ref string FileName, ref bool Force);

	public delegate void TSBSftpFileOpenEvent(System.Object Sender, byte[] Handle);

	public enum TSBSftpFileOperation
	{
		sfoDownloadFile,
		sfoUploadFile,
		sfoDeleteFile,
		sfoMakeDir
	}

	/// <summary>
	/// Skip and Cancel are separate flags, so one item can be skipped without cancelling the whole
	/// multi-file operation.
	/// </summary>
	public delegate void TSBSftpFileOperationEvent(System.Object Sender, TSBSftpFileOperation Operation, 
		string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel);

	public delegate void TSBSftpFileOperationResultEvent(System.Object Sender, TSBSftpFileOperation Operation, 
		string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel);

	/// <summary>
	/// ftUnknown has value 4 and sits between ftSpecial and ftSocket, so the device and FIFO kinds
	/// have values 5 to 8.
	/// </summary>
	public enum TSBSftpFileType
	{
		ftFile,
		ftDirectory,
		ftSymblink,
		ftSpecial,
		ftUnknown,
		ftSocket,
		ftCharDevice,
		ftBlockDevice,
		ftFIFO
	}

	/// <summary>
	/// Takes no sender and returns a bool to the code that raises it.
	/// </summary>
	public delegate bool TSBSftpMessageLoopEvent();

	public delegate void TSBSftpNameEvent(System.Object Sender, TElSftpFileInfo FileInfo);

	/// <summary>
	/// Id is by ref so the handler can see or set the request identifier tied to this read.
	/// </summary>
	public delegate void TSBSftpReadRequestEvent(System.Object Sender, byte[] Handle, long Offset, 
		int Size, ref uint Id);

	/// <summary>
	/// Three path resolution levels: no check, a stat only in some cases, and a stat every time.
	/// </summary>
	public enum TSBSftpRealpathControl
	{
		rcNoCheck,
		rcStatIf,
		rcStatAlways
	}

	public delegate void TSBSftpRemovalRequestEvent(System.Object Sender, string Name, ref uint Id);

	public delegate void TSBSftpSecondaryChannelErrorEvent(System.Object Sender, TElCustomSSHTunnel Tunnel, 
		int ErrorCode);

	public delegate void TSBSftpSecondaryChannelEvent(System.Object Sender, TElCustomSSHTunnel Tunnel);

	public delegate void TSBSftpStatvfsEvent(System.Object Sender, TElSftpStatVFSReply Statvfs);

	public delegate void TSBSftpSuccessEvent(System.Object Sender, string Comment);

	/// <summary>
	/// Separates a text or binary verdict that is known from one that was only guessed.
	/// </summary>
	public enum TSBSftpTextHint
	{
		thKnownText,
		thGuessedText,
		thKnownBinary,
		thGuessedBinary
	}

	public enum TSBSftpTransferBlockState
	{
		bsRequested,
		bsPostponed,
		bsFinished
	}

	public delegate void TSBSftpTransferCompletedEvent(System.Object Sender, int Count);

	public enum TSBSftpTransferDirection
	{
		tdDownload,
		tdUpload
	}

	public delegate void TSBSftpTunnelOpenFailedEvent(System.Object Sender, TElCustomSSHTunnel Tunnel, 
		ref bool AbortConnection);

	/// <summary>
	/// Versions holds the choices offered in a single short, and the handler writes its pick into
	/// Version.
	/// </summary>
	public delegate void TSBSftpVersionSelectEvent(System.Object Sender, short Versions, ref short Version);

	/// <summary>
	/// The data is the Size bytes of Buffer from StartIndex, and Last marks the final write request
	/// of a transfer.
	/// </summary>
	public delegate void TSBSftpWriteRequestEvent(System.Object Sender, byte[] Handle, byte[] Buffer, 
		int StartIndex, long Offset, int Size, ref uint Id, bool Last);
} // namespace SBSftpCommon

namespace SBSftpHandler
{
    public static class __Global
    {
        /// <summary>
        /// Error text for the case where no server object has been assigned.
        /// </summary>
        internal const string sServerNotAssigned = "Server was not assigned";
    }
} // SBSftpHandler
