/*
 * Wraps an asynchronous SFTP client and two SSH tunnels into a blocking SFTP client built on the
 * SSH base client. Each primitive takes the FSR lock, stamps FLastOpTick, sets FCurOp and
 * FOpParams, and calls a *Sync method on FSFTPClient; the Handle* callbacks then copy the reply
 * into the object held in FOpParams or into fields. Higher-level routines build on these
 * primitives: file and stream transfers with overwrite, append, resume, unique, rename and
 * preserve modes, mask-filtered and recursive listings, multi-file uploads and downloads with
 * per-file events, and shell commands on a secondary channel. Open must succeed before any remote
 * call. It negotiates SSH, opens the sftp subsystem, and can instead launch a server executable
 * through a command tunnel. A timer sends a path request whenever no operation has run for
 * KeepAlivePeriod.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBSftpCommon;
using SBSharedResource;
using SBThreading;
using SBDumper;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBTimer;
using SBExprEval;
using SBStringList;
using SBSSHCommon;
using SBSSHBaseClient;
using SBSftp;
using SBLists;

using TElSimpleSFTPClientCustomFileSystemAdapter = SBCustomFSAdapter.TElCustomFileSystemAdapter;

namespace SBSimpleSftp
{
	#region TElSimpleSFTPClient
	/// <summary>
	/// Results reach callers through fields written by the Handle* callbacks. For that reason
	/// FCurOp and FOpParams must be set inside the same FSR-locked section as the *Sync call whose
	/// reply they describe. If another call set them in between, the reply would be copied into the
	/// wrong object.
	/// </summary>
	[PopulateAsyncMethods(true)]
	// TElSimpleSFTPClient simple synchronous SFTP client
	public class TElSimpleSFTPClient : TElSSHBaseClient
	{
		// Helpers
		protected internal TElSftpOperation FCurOp;
		/// <summary>
		/// Holds the caller's result object for the current request. The callbacks test its runtime
		/// type (attributes, file info, ArrayList, hash, space or statvfs reply) and copy reply
		/// data into it only when the type fits. Any other type leaves the reply uncopied.
		/// </summary>
		protected internal object FOpParams;
		/// <summary>
		/// Receives the path from HandleAbsolutePath. RequestAbsolutePath returns it after the
		/// call, and the keep-alive request overwrites it as well.
		/// </summary>
		protected internal string FOpStrParams;
		/// <summary>
		/// Set by the open and close callbacks of the SFTP connection. Open and
		/// TryOpenSFTPConnectionIndirectly pump the message loop until this becomes true or
		/// FErrorCode becomes non-zero.
		/// </summary>
		protected internal bool FOpened;

		/// <summary>
		/// Runs in synchronous mode. Its Tunnel is FTunnel for the sftp subsystem, or FCmdTunnel
		/// when the server executable is started as a command.
		/// </summary>
		protected internal TElSftpClient FSFTPClient;

		/// <summary>
		/// Used only by the indirect open path: its Command is set to each entry of
		/// FSFTPServerExecutableLocations in turn.
		/// </summary>
		protected internal TElCommandSSHTunnel FCmdTunnel;

		protected internal TSBSftpExtendedAttribute[] FSFTPExt;

		/// <summary>
		/// Idle period that triggers a keep-alive. The same value becomes the timer Interval, and
		/// zero or a negative value disables the timer.
		/// </summary>
		protected internal long FKeepAlive;
		protected internal TElTimer FKeepAliveTimer;

		/// <summary>
		/// Lock around every call into FSFTPClient. Each wrapper pairs WaitToWrite with Done in a
		/// finally block, so a throwing call still releases it. The ThreadSafe property maps
		/// straight onto its Enabled flag.
		/// </summary>
		protected internal TElSharedResource FSR;
		/// <summary>
		/// Signalled while no keep-alive request is running. DoSendKeepAlive resets it for the
		/// length of its request, and Close and Destroy block on it so that the connection is not
		/// torn down mid-request.
		/// </summary>
		protected internal System.Threading.ManualResetEvent FKeepInProgressEvent;

		// Misc. variables
		protected internal bool FDownloading;
		/// <summary>
		/// FUploading and FDownloading tell HandleSftpProgress how to rebase the per-call counters
		/// of FSFTPClient into whole-transfer figures. Both are cleared in finally blocks when a
		/// transfer ends.
		/// </summary>
		protected internal bool FUploading;
		/// <summary>
		/// Target for the received data: while FDownloading is set, HandleSftpData writes each
		/// block here instead of copying it into FDataBuf.
		/// </summary>
		protected internal System.IO.Stream FDownloadStream;
		/// <summary>
		/// Bytes of the current upload already completed by earlier Write calls. The starting value
		/// is the restart offset, so a resumed upload reports its progress from that point.
		/// </summary>
		protected internal long FCurrUploadOffset;
		/// <summary>
		/// Bytes sent so far inside the current Write call. Write resets it to zero and adds each
		/// chunk, so the chunked writes inside one call report progress continuously.
		/// </summary>
		protected internal long FCurrUploadDelta;
		/// <summary>
		/// Length of the local stream, or -1 when Length throws and the default handler lets the
		/// error pass. In that case the upload reads until the stream returns no more bytes.
		/// </summary>
		protected internal long FTotalUploadSize;
		protected internal long FTotalDownloadSize;
		protected internal long FCurrDownloadOffset;

		/// <summary>
		/// Adds the text flag when a remote file is opened. It also rules out resume in both
		/// directions and forces a pipeline length of 1 for downloads.
		/// </summary>
		protected internal bool FASCIIMode;

		/// <summary>
		/// Non-null only while ExtensionCmd runs. HandleSftpExtendedReply writes reply bytes into
		/// it and drops them at any other time.
		/// </summary>
		protected internal System.IO.Stream FExtendedResponseStream;

		// Other properties
		protected internal bool FAdjustFileTimes;
		/// <summary>
		/// When both flags are set, this one wins: the times of the existing target file are
		/// restored after the transfer instead of being copied from the source.
		/// </summary>
		protected internal bool FPreserveExistingFileTimes;
		/// <summary>
		/// Zero means the block size is derived: GetRealUploadBlockSize for uploads, and fixed or
		/// size-limited lengths for downloads. Any other value is used as given for every block.
		/// </summary>
		protected internal int FDefaultTransferBlock;

		/// <summary>
		/// Applies only to overwrite-mode uploads and to the suppressed-operations UploadStream.
		/// Clearing it removes the truncate flag from the open request.
		/// </summary>
		protected internal bool FUseTruncateFlagOnUpload;
		/// <summary>
		/// When set, a reported remote size of 0 counts as unknown. The download then reads until
		/// an empty reply instead of stopping at once.
		/// </summary>
		protected internal bool FTreatZeroSizeAsUndefined;

		/// <summary>
		/// Server executable paths tried in order by TryOpenSFTPConnectionIndirectly. The
		/// constructor fills it with three defaults, and the property exposes it so they can be
		/// edited.
		/// </summary>
		protected internal TElStringList FSFTPServerExecutableLocations;

		/// <summary>
		/// Disk adapter created by the constructor and used whenever FFileSystemAdapter is null.
		/// Destroy frees both adapters.
		/// </summary>
		protected internal TElSimpleSFTPClientCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// User-assigned adapter, or null. CurrentFSAdapter picks it over the default when it is
		/// set.
		/// </summary>
		protected internal TElSimpleSFTPClientCustomFileSystemAdapter FFileSystemAdapter;
		/// <summary>
		/// Governs whether target directories are created when no file will be copied into them:
		/// empty local folders during downloads, and empty local folders reproduced remotely during
		/// uploads.
		/// </summary>
		protected internal bool FCopyEmptyDirs;
		/// <summary>
		/// Download failure cleanup: the local file is deleted only if this call created it and the
		/// stream position was still 0 when the download failed.
		/// </summary>
		protected internal bool FDeleteFailedDownloads;

		// Events
		protected internal TSBProgressEvent FOnProgress;
		protected internal TSBSftpFileOperationEvent FOnFileOperation;
		protected internal TSBSftpFileOperationResultEvent FOnFileOperationResult;
		protected internal TSBSftpBlockTransferPreparedEvent FOnBlockTransferPrepared;
		protected internal TSBSftpTunnelOpenFailedEvent FOnTunnelOpenFailed;
		protected internal TSBSftpSecondaryChannelEvent FOnSecondaryChannelPrepared;
		protected internal TSBSftpSecondaryChannelEvent FOnSecondaryChannelOpen;
		protected internal TSBSftpSecondaryChannelErrorEvent FOnSecondaryChannelError;
		/// <summary>
		/// Raised by the unique and rename modes with a candidate name passed by reference.
		/// Returning an empty name stops the loop without a transfer.
		/// </summary>
		protected internal TSBSftpFileNameChangeNeededEvent FOnFileNameChangeNeeded;

		// Secondary data channel properties
		protected internal bool FSecChannelActive;
		/// <summary>
		/// First error reported by the command tunnel or its connection. InternalExecuteCommand
		/// throws with this code after the loop ends.
		/// </summary>
		protected internal int FSecChannelError;
		/// <summary>
		/// When true, extended (stderr) data from the command is appended to the stdout buffer
		/// instead of the stderr buffer.
		/// </summary>
		protected internal bool FSecChannelRedirectStdErr;
		/// <summary>
		/// Buffers that grow by concatenation as data arrives, and are then handed to the caller as
		/// the command's output and error data.
		/// </summary>
		protected internal byte[] FSecChannelStdOutData;
		protected internal byte[] FSecChannelStdErrData;
		/// <summary>
		/// Tick count of the last data received on the secondary channel. InternalExecuteCommand
		/// measures both its timeout and its sleep intervals from this moment.
		/// </summary>
		protected internal uint FSecChannelLastActivityMoment;
		/// <summary>
		/// Set to -1 before each command and filled in from the tunnel connection when it closes.
		/// It stays -1 if the channel never reports a close.
		/// </summary>
		protected internal int FSecChannelExitStatus;
		protected internal string FSecChannelExitSignal;
		protected internal string FSecChannelExitMessage;

		// Other data
		protected internal bool FWriteOpInProgress;
		/// <summary>
		/// When true, Open skips the subsystem tunnel altogether and goes straight to the
		/// executable-launching path.
		/// </summary>
		protected internal bool FForceIndirectOpen;

		// SFTP file open flags
		private const int SftpOpenRead = 1;
		private const int SftpOpenWrite = 2;
		private const int SftpOpenAppend = 4;
		private const int SftpOpenCreate = 8;
		private const int SftpOpenTruncate = 16;
		private const int SftpOpenExcl = 32;
		private const int SftpOpenText = 64;
		/// <summary>
		/// Used in place of the create and truncate flags when an append or resume upload must keep
		/// the bytes already in the remote file.
		/// </summary>
		private const int SftpOpenOrCreate = 128;

		// SFTP attribute masks
		private const int SftpAttrSize = 1;
		private const int SftpAttrATime = 64;
		private const int SftpAttrMTime = 128;
		private const int SftpAttrCTime = 256;
		/// <summary>
		/// Mask that selects access, modification and creation times together. It is used to
		/// request times and to set them after transfers.
		/// </summary>
		private const int SftpAttrTimes = SftpAttrATime | SftpAttrMTime | SftpAttrCTime;

		// SFTP status codes
		private const int SftpNoSuchFile = 2;
		/// <summary>
		/// DirExists and CreateDirectoryPath treat this status like SftpNoSuchFile. FileExists and
		/// GetFileSize accept only SftpNoSuchFile as "absent".
		/// </summary>
		private const int SftpNoSuchPath = 10;

		// Local file stream modes
		private const uint LocalFileModeOpen = 1u;
		private const uint LocalFileModeCreate = 4u;
		/// <summary>
		/// Mode values passed to the adapter's GetFileStream: Open for reading an upload source,
		/// Create for a fresh download target, OpenForWrite for append and resume targets.
		/// </summary>
		private const uint LocalFileModeOpenForWrite = 10u;

		// Digest algorithm identifiers
		private const int HashAlgorithmSHA1 = 0x7101;
		private const int HashAlgorithmMD5 = 0x7102;
		private const int HashAlgorithmSHA256 = 0x7104;
		private const int HashAlgorithmSHA384 = 0x7105;
		private const int HashAlgorithmSHA512 = 0x7106;
		private const int HashAlgorithmSHA224 = 0x7107;
		/// <summary>
		/// Identifiers accepted by the RequestFileHash overloads that take an int.
		/// GetFileHashAlgorithmString turns them into algorithm names.
		/// </summary>
		private const int HashAlgorithmCRC32 = 0x710A;

		/// <summary>
		/// Goes through an object local because FreeAndNil takes a ref object. The value it leaves
		/// in that local is written back, so the caller's variable shows the result.
		/// </summary>
		private static void FreeObject<T>(ref T Obj) where T : class
		{
			object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = (T)Tmp;
		}

		// 
		// ------------------------------------------------------------------------------
		// 

		protected internal bool FGetThreadSafe()
		{
			// The ThreadSafe property reads and writes the lock's Enabled flag directly.
			return FSR.Enabled;
		}

		protected internal void FSetThreadSafe(bool Value)
		{
			FSR.Enabled = Value;
		}

		// 
		// ------------------------------------------------------- Protected methods ----
		// 

		protected internal override int GetCheckWaitTimeForReceive()
		{
			return -1;
		}

		protected internal override int GetCheckWaitTimeForSend()
		{
			return -1;
		}

		protected internal override bool CheckWaitBlockOnSend()
		{
			return true;
		}

		// 
		// ---------------------------------------------------------- Virtual methods ----
		// 

		protected internal bool DoTunnelOpenFailed(TElCustomSSHTunnel Tunnel)
		{
			// Returns true when the caller should keep trying. Without a handler the answer is
			// always true; a handler stops further attempts by setting Cancel.
			bool Cancel = false;

			if (FOnTunnelOpenFailed != null)
			{
				Cancel = false;
				FOnTunnelOpenFailed(this, Tunnel, ref Cancel);
				return !Cancel;
			}
			else
				return true;
		}

		// 
		// ---------------------------------------------------------- Event dispatchers ---
		// 

		protected internal void HandleAbsolutePath(object Sender, string Path)
		{
			// Stores the path delivered by RequestAbsolutePath, RequestAbsolutePathEx and the
			// keep-alive request.
			FOpStrParams = Path;
		}

		protected internal void HandleAttributes(object Sender, TElSftpFileAttributes Attributes)
		{
			// Copies the attributes only during a soRequestAttributes operation. Any attributes
			// callback that arrives during another operation is ignored.
			if (FCurOp == TElSftpOperation.soRequestAttributes && FOpParams is TElSftpFileAttributes)
			{
				Attributes.CopyTo(FOpParams as TElSftpFileAttributes);
			}
		}

		protected internal void HandleSFTPError(object Sender, int ErrorCode, string Comment)
		{
			FErrorCode = ErrorCode;
		}

		protected internal void HandleDirectoryListing(object Sender, TElSftpFileInfo[] Listing)
		{
			// For symlink reads and extension replies only the first entry is taken, copied into
			// the caller's TElSftpFileInfo.
			if ((FCurOp == TElSftpOperation.soReadSymLink
				|| FCurOp == TElSftpOperation.soExtension) && FOpParams is TElSftpFileInfo)
			{
				Listing[0].CopyTo(FOpParams as TElSftpFileInfo);
			}
			else if (FCurOp == TElSftpOperation.soReadDirectory && FOpParams is ArrayList && Listing != null)
			{
				// Each entry is copied into a new object and appended. Every ReadDirectorySync
				// batch therefore adds to the same ArrayList, and the caller owns the copies and
				// must free them.
				int i;
				TElSftpFileInfo Info;
				for (i = 0; i < Listing.Length; i++)
				{
					Info = new TElSftpFileInfo();
					Listing[i].CopyTo(Info);
					(FOpParams as ArrayList).Add(Info);
				}
			}
		}

		protected internal void HandleSftpData(object Sender, byte[] Buffer)
		{
			if (FCurOp == TElSftpOperation.soRead)
			{
				// While downloading, data goes to the stream. Otherwise it is copied into
				// FDataBuf, unless that buffer is the array just received or is empty.
				if (FDownloading && FDownloadStream != null)
					FDownloadStream.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
				else if (FDataBuf != Buffer && FDataBuf != null && FDataBuf.Length > 0)
					SBUtils.__Global.SBMove(Buffer, 0, FDataBuf, 0, Buffer == null ? 0 : Buffer.Length);
			}
		}

		protected internal void HandleSftpExtendedReply(object Sender, byte[] Buffer)
		{
			if (FExtendedResponseStream != null)
			{
				FExtendedResponseStream.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
			}
		}

		protected internal void HandleSftpOpen(object Sender)
		{
			FOpened = true;
		}

		protected internal void HandleSftpClose(object Sender)
		{
			FOpened = false;
		}

		protected internal void HandleSftpProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			// Example: during a resume upload from offset 1000, with 4096 bytes already sent in
			// the current Write and 512 reported by this callback, Current becomes 1000 + 4096 +
			// 512 = 5608 out of FTotalUploadSize.
			if (FUploading)
			{
				Total = FTotalUploadSize;
				Current = FCurrUploadOffset + FCurrUploadDelta + Current;
			}
			else if (FDownloading)
			{
				Total = FTotalDownloadSize;
				Current = FCurrDownloadOffset + Current;
			}

			// Keeps the reported Current from exceeding Total when the total was known. An unknown
			// total (-1) is left as it is.
			if (Current > Total && Total >= 0)
				Total = Current;

			// Without a handler Cancel is forced to false, so a transfer can only be cancelled
			// from FOnProgress.
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			else
				Cancel = false;
		}

		protected internal bool HandleSftpMessageLoop()
		{
			// Lets FSFTPClient pump network events through the base client's loop while it waits
			// for a synchronous reply.
			return DoMessageLoop(false);
		}

		protected internal void HandleSftpFileHash(object Sender, TElSftpCheckFileReply Reply, ref bool Cont)
		{
			// The reply is copied into the caller's object, and Cont is then cleared so the SFTP
			// client stops after this first hash reply.
			if (FOpParams is TElSftpCheckFileReply)
			{
				(FOpParams as TElSftpCheckFileReply).Assign(Reply);
			}

			Cont = false;
		}

		protected internal void HandleSftpAvailableSpace(object Sender, TElSftpSpaceAvailableReply AvailSpace)
		{
			if (FOpParams is TElSftpSpaceAvailableReply)
			{
				(FOpParams as TElSftpSpaceAvailableReply).Assign(AvailSpace);
			}
		}

		protected internal void HandleSftpStatVFS(object Sender, TElSftpStatVFSReply StatVFS)
		{
			if (FOpParams is TElSftpStatVFSReply)
			{
				(FOpParams as TElSftpStatVFSReply).Assign(StatVFS);
			}
		}

		protected internal void HandleSftpName(object Sender, TElSftpFileInfo FileInfo)
		{
			if (FOpParams is TElSftpFileInfo)
			{
				FileInfo.CopyTo(FOpParams as TElSftpFileInfo);
			}
		}

		protected internal void HandleSftpBlockTransferPrepared(object Sender, long Offset, long Size, TSBSftpTransferDirection Direction, bool TextMode, ref int BlockSize, ref int PipelineLength)
		{
			if (FOnBlockTransferPrepared != null)
				FOnBlockTransferPrepared(this, Offset, Size, Direction, TextMode, ref BlockSize, ref PipelineLength);
		}

		// 
		// ------------------------------------------------------- High-level methods ---
		// 

		// remove the entire specified (empty) folder
		protected internal void RemoveDirectorySubtree(string Path)
		{
			// Removes directories depth first: each subdirectory is removed recursively, and then
			// Path itself once its handle is closed. Files are not deleted here, so
			// RemoveDirectory(Path, true) deletes them first. Path must end with '/' because child
			// names are appended directly.
			byte[] DirHandle = SBUtils.__Global.EmptyArray();
			try
			{
				DirHandle = OpenDirectory(Path);
				try
				{
					ArrayList List;
					List = new ArrayList();
					try
					{
						ReadDirectory(DirHandle, List);
						string CurrentPath;
						int i;
						int stop1 = List.Count - 1;
						for (i = 0; i <= stop1; i++)
						{
							// The dot entries are skipped, otherwise the recursion would loop on
							// the same directory or climb to its parent.
							if ((List[i] as TElSftpFileInfo).Name == "."
								|| (List[i] as TElSftpFileInfo).Name == "..")
								continue;

							if ((List[i] as TElSftpFileInfo).Attributes.Directory)
							{
								// A trailing '/' is added to the child path so that the recursive
								// call can append names directly. For example, "/data/" plus
								// "logs" becomes "/data/logs/".
								CurrentPath = Path + (List[i] as TElSftpFileInfo).Name;
								if ((CurrentPath != null ? CurrentPath.Length : 0) > 0 && CurrentPath[(CurrentPath != null ? CurrentPath.Length : 0) - 1] != '/')
									CurrentPath = CurrentPath + "/";

								RemoveDirectorySubtree(CurrentPath);
							}
						} // for

						// Entries are freed only after all recursion has finished, because their
						// names are read during the loop.
						int stop2 = List.Count - 1;
						for (i = 0; i <= stop2; i++)
						{
							(List[i] as TElSftpFileInfo).Free();
						}
					}
					finally
					{
						FreeObject(ref List);
					}
				}
				finally
				{
					// The directory handle is closed before RemoveDirectory runs on the same path.
					CloseHandle(DirHandle);
				}

				RemoveDirectory(Path);
			}
			catch (System.Exception E)
			{
				// The error is rethrown when the mode is oehException or the default handler asks
				// for it. Otherwise it is swallowed, and this subtree stays in place while the
				// caller continues.
				if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
			}
		}

		// 
		// ------------------- Custom methods to support SSH-tunneled SFTP connection ---
		// 

		protected internal void HandleSecChannelTunnelOpen(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			// Once the secondary channel opens, the data, extended data, error and close handlers
			// are wired to the new connection. This is how command output reaches the buffers.
			if (FOnSecondaryChannelOpen != null)
				FOnSecondaryChannelOpen(this, TunnelConnection.Tunnel);

			TunnelConnection.OnData += HandleSecChannelTunnelConnData;
			TunnelConnection.OnExtendedData += HandleSecChannelTunnelConnExtData;
			TunnelConnection.OnError += HandleSecChannelTunnelConnError;
			TunnelConnection.OnClose += HandleSecChannelTunnelConnClose;
		}

		protected internal void HandleSecChannelTunnelClose(object Sender, TElSSHTunnelConnection TunnelConnection)
		{
			// Clearing FSecChannelActive ends the waiting loop in InternalExecuteCommand. The exit
			// status, signal and message are recorded for the SecondaryChannel* properties.
			FSecChannelActive = false;
			FSecChannelExitStatus = TunnelConnection.ExitStatus;
			FSecChannelExitSignal = TunnelConnection.ExitSignal;
			FSecChannelExitMessage = TunnelConnection.ExitMessage;
		}

		protected internal void HandleSecChannelTunnelError(object Sender, int Error, object Data)
		{
			// The handler receives Data cast to a tunnel, which is null if Data is some other
			// type. The error is stored for InternalExecuteCommand to throw once the loop ends.
			if (FOnSecondaryChannelError != null)
				FOnSecondaryChannelError(this, Data as TElCustomSSHTunnel, Error);

			FSecChannelActive = false;
			FSecChannelError = Error;
		}

		protected internal void HandleSecChannelTunnelConnData(object Sender, byte[] Buffer)
		{
			// Updating the activity time restarts the idle measurement used for the command
			// timeout and sleep intervals.
			FSecChannelLastActivityMoment = SBUtils.__Global.GetTickCount();

			byte[] Tmp;
			Tmp = FSecChannelStdOutData;

			// Builds a new array holding the old output followed by Buffer, then releases the old
			// one. Output grows by a full copy per chunk.
			FSecChannelStdOutData = SBUtils.__Global.SBConcatArrays(Tmp, Buffer);

			SBUtils.__Global.ReleaseArray(ref Tmp);
		}

		protected internal void HandleSecChannelTunnelConnExtData(object Sender, byte[] Buffer)
		{
			FSecChannelLastActivityMoment = SBUtils.__Global.GetTickCount();

			byte[] Tmp;

			// Routes stderr into the stdout buffer when redirection was requested. The stderr
			// buffer then stays empty.
			if (FSecChannelRedirectStdErr)
			{
				Tmp = FSecChannelStdOutData;
				FSecChannelStdOutData = SBUtils.__Global.SBConcatArrays(Tmp, Buffer);
			}
			else
			{
				Tmp = FSecChannelStdErrData;
				FSecChannelStdErrData = SBUtils.__Global.SBConcatArrays(Tmp, Buffer);
			}

			SBUtils.__Global.ReleaseArray(ref Tmp);
		}

		protected internal void HandleSecChannelTunnelConnError(object Sender, int ErrorCode)
		{
			FSecChannelActive = false;
			FSecChannelError = ErrorCode;
		}

		protected internal void HandleSecChannelTunnelConnClose(object Sender, TSSHCloseType CloseType)
		{
			FSecChannelActive = false;
		}

		// 
		// -------------------------------------- Keep alive support ---------
		// 

		protected internal void DoSendKeepAlive(object Sender)
		{
			// Runs on the timer. When the connection is active and idle for at least FKeepAlive
			// ticks, it issues RequestAbsolutePath(".") with the event reset. That call waits on
			// FSR, so it never overlaps a user operation holding the lock.
			try
			{
				if (this != null && FKeepInProgressEvent != null && Active)
				{
					if (SBUtils.__Global.TickDiff(FLastOpTick, SBUtils.__Global.GetTickCount()) >= (ulong)FKeepAlive)
					{
						// WaitOne(1) only checks whether the event is signalled. If a keep-alive
						// is already running, this tick does nothing instead of queueing a second
						// one.
						if (FKeepInProgressEvent.WaitOne(1))
						{
							FKeepInProgressEvent.Reset();
							try
							{
								RequestAbsolutePath(".");
							}
							finally
							{
								// The event is set again in a finally block, so Close and Destroy
								// cannot block for ever after a failed request.
								FKeepInProgressEvent.Set();
							}
						}
					}
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
			}
		}

		protected internal void WaitKeepAliveComplete()
		{
			// Blocks, without a timeout, until any running keep-alive request has finished.
			FKeepInProgressEvent.WaitOne();
		}

		// 
		// -------------------------------- Processing extended notifications ---
		// 

		protected internal void DoProgress(long Total, long Current, ref bool Cancel)
		{
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}

		protected internal void DoFileOperation(TSBSftpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel)
		{
			if (FOnFileOperation != null)
				FOnFileOperation(this, Operation, RemotePath, LocalPath, ref Skip, ref Cancel);
		}

		protected internal void DoFileOperationResult(TSBSftpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel)
		{
			if (FOnFileOperationResult != null)
				FOnFileOperationResult(this, Operation, RemotePath, LocalPath, ErrorCode, Comment, ref Cancel);
		}

		protected internal TElSimpleSFTPClientCustomFileSystemAdapter CurrentFSAdapter()
		{
			// Returns the user adapter when one is assigned, otherwise the built-in disk adapter.
			if (FFileSystemAdapter == null)
				return FDefaultFSAdapter;
			else
				return FFileSystemAdapter;
		}

		protected internal void TryOpenSFTPConnectionIndirectly()
		{
			// With an empty list, nothing is tried and FSFTPClient stays inactive. Open then
			// throws.
			if (FSFTPServerExecutableLocations.Count > 0)
			{
				// FSFTPClient is switched to the command tunnel before the loop. Each attempt only
				// changes the Command string of that same tunnel.
				FCmdTunnel.RequestTerminal = false;
				FCmdTunnel.TunnelList = FTunnelList;
				FSFTPClient.Tunnel = FCmdTunnel;

				int i;
				int stop1 = FSFTPServerExecutableLocations.Count - 1;
				for (i = 0; i <= stop1; i++)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "TryOpenSFTPConnectionIndirectly", "Trying executable: " + FSFTPServerExecutableLocations[i]);
					// FErrorCode and FOpened are reset for each executable, so a failure of the
					// previous one does not end the next wait loop at once.
					FErrorCode = 0;
					FOpened = false;
					FCmdTunnel.Command = FSFTPServerExecutableLocations[i];

					FCmdTunnel.Open(null);
					// The message loop is pumped until the channel opens or an error is recorded.
					// A false return from DoMessageLoop throws instead of continuing.
					while (!FOpened && FErrorCode == 0)
					{
						if (DoMessageLoop(false))
						{
							if (!FOpened && FErrorCode != 0)
								break;
						}
						else
							throw new EElSimpleSFTPClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
					}

					// The SFTP handshake runs under FSR only once the command channel reports open
					// with no error.
					if (FOpened && FErrorCode == 0)
					{
						FSR.WaitToWrite();
						try
						{
							FSFTPClient.Open();
						}
						finally
						{
							FSR.Done();
						}
					}

					// The first executable that yields an active SFTP client ends the search.
					// Otherwise DoTunnelOpenFailed decides whether the next entry is tried.
					if (FSFTPClient.Active)
						break;

					// Channel open failed for some reason, notify the user
					if (!DoTunnelOpenFailed(FCmdTunnel))
						break;
				} // for
			}
		}

		protected internal byte[] InternalExecuteCommand(string Cmd, ref byte[] StdErrData, bool RedirectStdErr)
		{
			TElCommandSSHTunnel Tunnel;
			uint LastTicks;
			// Runs Cmd on a new command tunnel and pumps the message loop until the channel closes
			// or errors, or until no data arrives for longer than FCommandTimeout. It returns
			// whatever stdout was collected. The tunnel is freed on every path, and a recorded
			// channel error is thrown after the output has been captured.
			byte[] Result = SBUtils.__Global.EmptyArray();

			StdErrData = SBUtils.__Global.EmptyArray();
			FSecChannelExitStatus = -1;
			FSecChannelExitSignal = "";
			FSecChannelExitMessage = "";

			Tunnel = new TElCommandSSHTunnel();
			try
			{
				Tunnel.TunnelList = FTunnelList;
				Tunnel.RequestTerminal = false;
				Tunnel.Command = Cmd;

				// The prepared-event handler sees the fully configured tunnel before it is opened,
				// so it can adjust settings.
				if (FOnSecondaryChannelPrepared != null)
					FOnSecondaryChannelPrepared(this, Tunnel);

				Tunnel.OnOpen += HandleSecChannelTunnelOpen;
				Tunnel.OnClose += HandleSecChannelTunnelClose;
				Tunnel.OnError += HandleSecChannelTunnelError;

				// Shared channel state is reset before Open because the handlers may fire during
				// the first message-loop pass.
				FSecChannelActive = true;
				FSecChannelError = 0;
				FSecChannelRedirectStdErr = RedirectStdErr;
				FSecChannelStdOutData = SBUtils.__Global.EmptyArray();
				FSecChannelStdErrData = SBUtils.__Global.EmptyArray();

				Tunnel.Open(Tunnel);

				FSecChannelLastActivityMoment = SBUtils.__Global.GetTickCount();
				while (FSecChannelActive)
				{
					// A false return from DoMessageLoop throws; the message text names a
					// user-closed connection.
					if (!DoMessageLoop(false))
						throw new EElSimpleSFTPClientError(94209, "Connection closed by user");

					// kinda timeout processing, first downshift, then yield
					LastTicks = SBUtils.__Global.TickDiff(FSecChannelLastActivityMoment, SBUtils.__Global.GetTickCount());
					// A positive FCommandTimeout ends the wait once that many ticks pass without
					// data. The loop stops quietly, and the partial output is returned as success.
					if (FCommandTimeout > 0 && LastTicks > (uint)FCommandTimeout)
						break;
					// Backs off with idle time. For example, 500 idle ticks gives Sleep(0), 1500
					// gives Sleep(50) and 5000 gives Sleep(500).
					if (LastTicks > 4000)
						SBThreading.__Global.Sleep(500);
					else if (LastTicks > 1000)
						SBThreading.__Global.Sleep(50);
					else
						SBThreading.__Global.Sleep(0);
				}

				// At this point we have the command output and stderr data.
				// Analyze errors and return code.
				Result = FSecChannelStdOutData;
				// The buffers are handed over before the error check, so StdErrData is already
				// filled when the channel error is thrown.
				StdErrData = FSecChannelStdErrData;

				if (FSecChannelError != 0)
					throw new EElSimpleSFTPClientError(120839, "Command tunnel error %d", FSecChannelError);
			}
			finally
			{
				FreeObject(ref Tunnel);
			}

			return Result;
		}

		// 
		// -------------------------------------------------- Hash algorithm helpers ---
		// 

		protected internal string GetFileHashAlgorithmString(int HashAlgorithm)
		{
			string alg;

			// Maps the HashAlgorithm* constants to names for the hash request. SHA-1 maps to
			// "sha1", for example. Any other value throws before anything is sent.
			switch (HashAlgorithm)
			{
				case HashAlgorithmMD5:
					alg = "md5";
					break;
				case HashAlgorithmSHA1:
					alg = "sha1";
					break;
				case HashAlgorithmSHA256:
					alg = "sha256";
					break;
				case HashAlgorithmSHA512:
					alg = "sha512";
					break;
				case HashAlgorithmCRC32:
					alg = "crc32";
					break;
				case HashAlgorithmSHA224:
					alg = "sha224";
					break;
				case HashAlgorithmSHA384:
					alg = "sha384";
					break;
				default:
					throw (new EElSimpleSFTPClientError(120840, "Unsupported digest algorithm"));
			}

			return alg;
		}

		protected internal override bool GetActive()
		{
			// Active means the SFTP layer is up, not just the SSH connection.
			return FSFTPClient != null && FSFTPClient.Active;
		}

		protected internal string GetLastSyncComment()
		{
			// For FErrorCode 601 or 603 the error text comes from FClient. Otherwise the SFTP
			// client's last synchronous comment is used. GetLastSyncError applies the same split.
			if (FErrorCode == 601 || FErrorCode == 603)
				return FClient.ErrorString;
			else
				return FSFTPClient.LastSyncComment;
		}

		protected internal int GetLastSyncError()
		{
			if (FErrorCode == 601 || FErrorCode == 603)
				return FErrorCode;
			else
				return FSFTPClient.LastSyncError;
		}

		// 
		// ---------------------------------------------------------- Property handlers ---
		// 

		protected internal int GetSftpBufferSize()
		{
			return FSFTPClient.SftpBufferSize;
		}

		protected internal short GetVersion()
		{
			return FSFTPClient.Version;
		}

		protected internal short GetVersions()
		{
			return FSFTPClient.Versions;
		}

		protected internal bool GetUseUTF8()
		{
			return FSFTPClient.UseUTF8;
		}

		protected internal bool GetUseUTF8OnV3()
		{
			return FSFTPClient.UseUTF8OnV3;
		}

		protected internal string GetRemoteCharset()
		{
			return FSFTPClient.RemoteCharset;
		}

		protected internal TElSftpExtendedProperties GetExtendedProperties()
		{
			return FSFTPClient.ExtendedProperties;
		}

		protected internal bool GetAutoAdjustTransferBlock()
		{
			return FSFTPClient.AutoAdjustTransferBlock;
		}

		protected internal int GetDownloadBlockSize()
		{
			return FSFTPClient.DownloadBlockSize;
		}

		protected internal int GetUploadBlockSize()
		{
			return FSFTPClient.UploadBlockSize;
		}

		protected internal int GetPipelineLength()
		{
			return FSFTPClient.PipelineLength;
		}

		protected internal void SetDownloadBlockSize(int Value)
		{
			FSFTPClient.DownloadBlockSize = Value;
		}

		protected internal void SetUploadBlockSize(int Value)
		{
			FSFTPClient.UploadBlockSize = Value;
		}

		protected internal void SetSftpBufferSize(int Value)
		{
			// The buffer size changes only while the client is inactive and only to a positive
			// value. Any other assignment is silently ignored.
			if (FSFTPClient.SftpBufferSize != Value && !GetActive() && Value > 0)
				FSFTPClient.SftpBufferSize = Value;
		}

		protected internal void SetVersions(short Value)
		{
			FSFTPClient.Versions = Value;
		}

		protected internal void SetUseUTF8(bool Value)
		{
			FSFTPClient.UseUTF8 = Value;
		}

		protected internal void SetUseUTF8OnV3(bool Value)
		{
			FSFTPClient.UseUTF8OnV3 = Value;
		}

		protected internal void SetRemoteCharset(string Value)
		{
			FSFTPClient.RemoteCharset = Value;
		}

		protected internal void SetPipelineLength(int Value)
		{
			// Non-positive values and the current value are ignored.
			if (PipelineLength != Value && Value > 0)
				FSFTPClient.PipelineLength = Value;
		}

		protected internal void SetAutoAdjustTransferBlock(bool Value)
		{
			FSFTPClient.AutoAdjustTransferBlock = Value;
		}

		protected internal byte[] GetNewLineConvention()
		{
			return FSFTPClient.NewLineConvention;
		}

		protected internal void SetNewLineConvention(byte[] Value)
		{
			FSFTPClient.NewLineConvention = Value;
		}

		protected internal byte[] GetLocalNewLineConvention()
		{
			return FSFTPClient.LocalNewLineConvention;
		}

		protected internal void SetLocalNewLineConvention(byte[] Value)
		{
			FSFTPClient.LocalNewLineConvention = Value;
		}


		protected internal void SetFileSystemAdapter(TElSimpleSFTPClientCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		protected internal void SetKeepAliveTimeOut(long TimeOut)
		{
			FKeepAlive = TimeOut;
			// The timer interval takes the same value cast to int, and the timer runs only for
			// positive values.
			FKeepAliveTimer.Interval = (int)TimeOut;
			FKeepAliveTimer.Enabled = TimeOut > 0;
		}

		protected internal TSBOperationErrorHandling GetOperationErrorHandling()
		{
			return FSFTPClient.OperationErrorHandling;
		}

		protected internal void SetOperationErrorHandling(TSBOperationErrorHandling Value)
		{
			FSFTPClient.OperationErrorHandling = Value;
		}

		// 
		// ----------------------------------------------------------------- Routines ---
		// 

		// get filenames matching the specified mask from the path
		protected internal void GetFilenamesMatchingTheMask(string Path, string Mask, bool CaseSensitive, bool Recursive, TElStringList FileList)
		{
			// Appends to FileList the full path of every file under Path that matches Mask;
			// directories are never added. Mask takes three forms. "expr:" followed by an
			// expression is evaluated per file. "regex:" followed by a pattern is matched against
			// the name. Otherwise '|' separates wildcard masks, for example "*.txt|*.log". The
			// prefixes match without regard to case, and CaseSensitive applies only to the
			// wildcard form.
			string SubPath;
			byte[] DirHandle;
			ArrayList List;
			int i;
			TElSftpFileInfo Info;
			bool Matches;
			TElStringList MaskList = null;
			TElStringTokenizer Tokenizer = null;
			string RegexMask = null;
			Regex Expression = null;
			string ExprMask = null;
			TElBuiltinExpressionEvaluator ExprEval = null;
			int j;

			if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
			{
				// The "expr:" prefix is five characters long, so the expression starts at index 5.
				// The "regex:" branch below starts at index 6.
				ExprMask = SBStrUtils.__Global.StringSubstring(Mask, 5, (Mask != null ? Mask.Length : 0) - 5);
				ExprEval = new TElBuiltinExpressionEvaluator();
				ExprEval.Expression = ExprMask;
			}
			else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
			{
				RegexMask = SBStrUtils.__Global.StringSubstring(Mask, 6, (Mask != null ? Mask.Length : 0) - 6);
				Expression = new Regex(RegexMask);
				MaskList = null;
				Tokenizer = null;
			}
			else
			{
				// An empty RegexMask, together with an empty ExprMask, selects the wildcard branch
				// below.
				RegexMask = "";
				Tokenizer = new TElStringTokenizer();
				Tokenizer.Delimiters = "|";
				Tokenizer.SourceString = Mask;
				MaskList = Tokenizer.GetAll();
			}

			try
			{
				// A trailing '/' is added when missing, so child names and the paths added to
				// FileList join correctly.
				if ((Path != null ? Path.Length : 0) > 0 && Path[(Path != null ? Path.Length : 0) - 1] != '/')
					SubPath = Path + "/";
				else
					SubPath = Path;

				DirHandle = OpenDirectory(SubPath);
				try
				{
					List = new ArrayList();
					try
					{
						ReadDirectory(DirHandle, List);
						int stop1 = List.Count - 1;
						for (i = 0; i <= stop1; i++)
						{
							Info = List[i] as TElSftpFileInfo;
							if (Info.Name == "." || Info.Name == "..")
								continue;

							if (Info.Attributes.Directory)
							{
								// Without Recursive, subdirectories are skipped completely.
								if (!Recursive)
									continue;

								// The path is passed without a trailing slash because the
								// recursive call adds it. The mask is parsed again at each level.
								string NewPath = SubPath + Info.Name;
								GetFilenamesMatchingTheMask(NewPath, Mask, CaseSensitive, Recursive, FileList);
							}
							else
							{
								// Evaluator variables are rebuilt for every file. FileSize,
								// FileCTime and FileMTime are defined only when the server
								// included that attribute, so an expression that uses them sees no
								// value for files without it. The result is cast to bool.
								if (!SBStrUtils.__Global.StringIsEmpty(ExprMask))
								{
									ExprEval.Variables.Clear();
									ExprEval.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
									ExprEval.Variables.Add("FileName", Info.Name);
									if (Info.Attributes.IsAttributeIncluded(SftpAttrSize))
										ExprEval.Variables.Add("FileSize", (List[i] as TElSftpFileInfo).Attributes.Size);
									if (Info.Attributes.IsAttributeIncluded(SftpAttrCTime))
										ExprEval.Variables.Add("FileCTime", Info.Attributes.CTime);
									if (Info.Attributes.IsAttributeIncluded(SftpAttrMTime))
										ExprEval.Variables.Add("FileMTime", Info.Attributes.MTime);

									Matches = (bool)ExprEval.ResultValue;
								}
								else if (!SBStrUtils.__Global.StringIsEmpty(RegexMask))
								{
									Matches = Expression.IsMatch(Info.Name);
								}
								else
								{
									Matches = false;
									int stop2 = MaskList.Count - 1;
									for (j = 0; j <= stop2; j++)
									{
										if (SBStrUtils.__Global.FilenameMatchesMask(Info.Name, MaskList[j], CaseSensitive))
										{
											Matches = true;
											break;
										}
									}
								}

								// Matches hold full paths built from SubPath, and RemoveFiles
								// passes them straight to the bulk delete.
								if (Matches)
									FileList.Add(SubPath + Info.Name);
							}
						}

						// Listing entries belong to this method and are freed here after the
						// matching.
						int stop3 = List.Count - 1;
						for (i = 0; i <= stop3; i++)
						{
							(List[i] as TElSftpFileInfo).Free();
						}
					}
					finally
					{
						FreeObject(ref List);
					}
				}
				finally
				{
					CloseHandle(DirHandle);
				}
			}
			finally
			{
				// All matcher objects are released whichever mask form was used. The FreeObject
				// calls for the unused forms receive null.
				FreeObject(ref Expression);
				FreeObject(ref ExprEval);
				FreeObject(ref Tokenizer);
				FreeObject(ref MaskList);
				SBUtils.__Global.ReleaseString(ref ExprMask);
				SBUtils.__Global.ReleaseString(ref RegexMask);
			}
		}

		protected internal long GetTotalBytesSent()
		{
			return FClient.TotalBytesSent;
		}

		protected internal long GetTotalBytesReceived()
		{
			return FClient.TotalBytesReceived;
		}

		protected internal bool GetEarlyIdString()
		{
			return FClient.EarlyIdString;
		}

		protected internal void SetEarlyIdString(bool Value)
		{
			FClient.EarlyIdString = Value;
		}

		// File operation wrappers
		protected internal void PostTransferDeleteLocalFile(TElSimpleSFTPClientCustomFileSystemAdapter FileSystemAdapter, string FileName, ref bool ErrorHappened, ref bool LastOpFailed, ref int LastErrCode, ref string LastErrMsg, ref bool Skip, ref bool Cancel)
		{
			// Deletes a local file after a transfer and brackets it with the file-operation and
			// result events. A handler can skip or cancel before the delete and cancel after it.
			// Failures are logged into the ref error fields rather than thrown, unless the error
			// mode or default handler requires a rethrow. For errors that are not library errors
			// the code becomes -1.
			DoFileOperation(TSBSftpFileOperation.sfoDeleteFile, "", FileName, ref Skip, ref Cancel);
			if (Cancel) return;
			if (!Skip)
			{
				LastOpFailed = false;
				try
				{
					int result = FileSystemAdapter.FileDelete(FileName);
					if (result != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(result, FileName);
				}
				catch (System.Exception E)
				{
					if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;

					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "PostTransferDeleteLocalFile", E);

					LastOpFailed = true;
					ErrorHappened = true;
					LastErrMsg = E.Message;
					if (E is ESecureBlackboxError)
						LastErrCode = (E as ESecureBlackboxError).ErrorCode;
					else
						LastErrCode = -1;
				}
				// Cancel is cleared before the result event, so only that handler's answer decides
				// whether the caller stops.
				Cancel = false;
				if (LastOpFailed)
					DoFileOperationResult(TSBSftpFileOperation.sfoDeleteFile, "", FileName, LastErrCode, LastErrMsg, ref Cancel);
				else
					DoFileOperationResult(TSBSftpFileOperation.sfoDeleteFile, "", FileName, 0, "", ref Cancel);
				if (Cancel) return;
			}
		}

		/// <summary>
		/// Remote counterpart of PostTransferDeleteLocalFile, using RemoveFile. LastErrCode is
		/// replaced only for library errors, so other failures keep the code from earlier.
		/// </summary>
		protected internal void PostTransferDeleteRemoteFile(string FileName, ref bool ErrorHappened, ref bool LastOpFailed, ref int LastErrCode, ref string LastErrMsg, ref bool Skip, ref bool Cancel)
		{
			DoFileOperation(TSBSftpFileOperation.sfoDeleteFile, FileName, "", ref Skip, ref Cancel);
			if (Cancel) return;
			if (!Skip)
			{
				LastOpFailed = false;
				try
				{
					RemoveFile(FileName);
				}
				catch (System.Exception E)
				{
					if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;

					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "PostTransferDeleteRemoteFile", E);

					LastOpFailed = true;
					ErrorHappened = true;
					LastErrMsg = E.Message;
					if (E is ESecureBlackboxError)
						LastErrCode = (E as ESecureBlackboxError).ErrorCode;
				}
				Cancel = false;
				if (LastOpFailed)
					DoFileOperationResult(TSBSftpFileOperation.sfoDeleteFile, FileName, "", LastErrCode, LastErrMsg, ref Cancel);
				else
					DoFileOperationResult(TSBSftpFileOperation.sfoDeleteFile, FileName, "", 0, "", ref Cancel);
				if (Cancel) return;
			}
		}

		/// <summary>
		/// Raises the make-dir event and, unless it is skipped or cancelled, creates RemotePath
		/// with any missing parents. The result event then runs and may set Cancel for the caller.
		/// ErrCode is -1 unless the failure carries a library error code.
		/// </summary>
		protected internal void ConditionallyCreateRemoteDirectory(string RemotePath, ref bool Skip, ref bool Cancel)
		{
			int ErrCode;
			string ErrMsg = null;
			bool ErrorHappened = false;

			// Both flags are reset here, so values left by the caller's previous file cannot skip
			// or cancel this directory.
			Skip = false;
			Cancel = false;
			ErrorHappened = false;
			ErrCode = -1;
			DoFileOperation(TSBSftpFileOperation.sfoMakeDir, RemotePath, "", ref Skip, ref Cancel);
			if (Cancel || Skip)
				return;
			try
			{
				// CreateDirectoryPath walks upward and creates each missing parent, so deep
				// targets work in one call.
				CreateDirectoryPath(RemotePath);
			}
			catch (System.Exception E)
			{
				// Rethrows under oehException or when the default handler asks. Otherwise the
				// failure goes to the result event, and the caller continues.
				if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "ConditionallyCreateRemoteDirectory", E);

				ErrorHappened = true;
				ErrMsg = E.Message;
				if (E is ESecureBlackboxError)
					ErrCode = (E as ESecureBlackboxError).ErrorCode;
			}
			if (ErrorHappened)
				DoFileOperationResult(TSBSftpFileOperation.sfoMakeDir, RemotePath, "", ErrCode, ErrMsg, ref Cancel);
			else
				DoFileOperationResult(TSBSftpFileOperation.sfoMakeDir, RemotePath, "", 0, "", ref Cancel);
		}

		/// <summary>
		/// Local counterpart of ConditionallyCreateRemoteDirectory. It creates LocalPath through
		/// the given adapter, with the same event order and the same error handling.
		/// </summary>
		protected internal void ConditionallyCreateLocalDirectory(string LocalPath, TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter, ref bool Skip, ref bool Cancel)
		{
			int ErrCode;
			string ErrMsg = null;
			bool ErrorHappened = false;

			Skip = false;
			Cancel = false;
			ErrorHappened = false;
			ErrCode = -1;
			DoFileOperation(TSBSftpFileOperation.sfoMakeDir, "", LocalPath, ref Skip, ref Cancel);
			if (Cancel || Skip)
				return;
			try
			{
				FSAdapter.DirectoryMake(LocalPath);
			}
			catch (System.Exception E)
			{
				if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;

				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "ConditionallyCreateLocalDirectory", E);

				ErrorHappened = true;
				ErrMsg = E.Message;
				if (E is ESecureBlackboxError)
					ErrCode = (E as ESecureBlackboxError).ErrorCode;
			}
			if (ErrorHappened)
				DoFileOperationResult(TSBSftpFileOperation.sfoMakeDir, "", LocalPath, ErrCode, ErrMsg, ref Cancel);
			else
				DoFileOperationResult(TSBSftpFileOperation.sfoMakeDir, "", LocalPath, 0, "", ref Cancel);
		}

		/// <summary>
		/// Downloads the files in RemotePath that match RemoteMask into LocalPath, descending into
		/// subdirectories first when Recursive is set. Each file is bracketed by download events.
		/// Copy-and-delete removes each remote file right after it arrives, and move removes them
		/// all after the loop. Per-file errors accumulate and end in one exception unless the mode
		/// is oehIgnore. A cancel throws the internal cancellation exception, which the public
		/// DownloadFiles absorbs.
		/// </summary>
		protected internal void RecursiveDownloadFiles(string RemotePath, string RemoteMask, string LocalPath, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			TElStringList List;
			ArrayList InfoList;
			int i, j;
			byte[] Handle;
			string Entry, RelativePath;
			bool Skip = false, Cancel = false, ErrorHappened;
			int LastErrCode;
			string LastErrMsg;
			bool LastOpFailed = false;
			TElStringList MaskList = null;
			TElStringTokenizer Tokenizer = null;
			string RegexMask = null;
			Regex Expression = null;
			bool Matches;
			string ExprMask = null;
			TElBuiltinExpressionEvaluator ExprEval = null;
			string LocalFileName;
			Handle = SBUtils.__Global.EmptyArray();
			TElStringList CopiedFiles;

			ExprMask = "";
			// One adapter is fetched per call, and the recursive calls fetch it again. Changing
			// FileSystemAdapter during a transfer can therefore split the tree between adapters.
			TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();

			// An empty remote path returns immediately, without events or errors.
			if ((RemotePath != null ? RemotePath.Length : 0) == 0)
				return;

			if (SBStrUtils.__Global.StringStartsWith(RemoteMask, "expr:", true))
			{
				ExprMask = SBStrUtils.__Global.StringSubstring(RemoteMask, 5, (RemoteMask != null ? RemoteMask.Length : 0) - 5);
				ExprEval = new TElBuiltinExpressionEvaluator();
				ExprEval.Expression = ExprMask;
			}
			else if (SBStrUtils.__Global.StringStartsWith(RemoteMask, "regex:", true))
			{
				RegexMask = SBStrUtils.__Global.StringSubstring(RemoteMask, 6, (RemoteMask != null ? RemoteMask.Length : 0) - 6);
				Expression = new Regex(RegexMask);
				MaskList = null;
				Tokenizer = null;
			}
			else
			{
				RegexMask = "";
				Tokenizer = new TElStringTokenizer();
				Tokenizer.Delimiters = "|";
				Tokenizer.SourceString = RemoteMask;
				MaskList = Tokenizer.GetAll();
			}

			// Move mode collects the remote paths of files that downloaded well. It deletes them
			// only after the whole directory has been processed.
			if (CopyMode == TSBFileCopyMode.fcmMove)
				CopiedFiles = new TElStringList();
			else
				CopiedFiles = null;

			// With CopyEmptyDirs the local folder is created even if no file will match. Otherwise
			// creation waits until at least one match is known.
			if (FCopyEmptyDirs && !FSAdapter.DirectoryExists(LocalPath))
			{
				Skip = false;
				Cancel = false;
				ConditionallyCreateLocalDirectory(LocalPath, FSAdapter, ref Skip, ref Cancel);
				if (Skip)
					return;
				if (Cancel)
					throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");
			}

			List = new TElStringList();
			try
			{
				// A trailing '/' is added only for opening the directory. The file paths below are
				// built again from RemotePath.
				if (!SBStrUtils.__Global.StringEndsWith(RemotePath, "/"))
					RelativePath = RemotePath + "/";
				else
					RelativePath = RemotePath;

				Handle = OpenDirectory(RelativePath);
				try
				{
					InfoList = new ArrayList();
					try
					{
						ReadDirectory(Handle, InfoList);

						int stop1 = InfoList.Count - 1;
						for (i = 0; i <= stop1; i++)
						{
							// Names that are empty, dot entries, or contain '/' or either local
							// separator are dropped. Every accepted name therefore maps to one
							// item directly inside LocalPath.
							if (!IsSingleEntryName((InfoList[i] as TElSftpFileInfo).Name, FSAdapter))
								continue;

							if ((InfoList[i] as TElSftpFileInfo).Attributes.Directory)
							{
								// Without Recursive, subdirectories are skipped along with their
								// contents.
								if (!Recursive)
									continue;

								Entry = (InfoList[i] as TElSftpFileInfo).Name;
								// Case conversion changes only the local name. The remote path
								// keeps the server's original spelling.
								if (CaseConversion == TSBCaseConversion.ccLower)
									Entry = Entry.ToLower();
								else if (CaseConversion == TSBCaseConversion.ccUpper)
									Entry = Entry.ToUpper();

								if ((RemotePath != null ? RemotePath.Length : 0) > 0
									&& !SBStrUtils.__Global.StringEndsWith(RemotePath, "/"))
									RelativePath = RemotePath + "/" + (InfoList[i] as TElSftpFileInfo).Name;
								else
									RelativePath = RemotePath + (InfoList[i] as TElSftpFileInfo).Name;

								// The recursion happens while the parent's listing is still open.
								// Subdirectories are therefore fully downloaded before any file of
								// the current directory.
								RecursiveDownloadFiles(RelativePath, RemoteMask, LocalPath + new string(FSAdapter.PathSeparator, 1)
									+ Entry, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive);
							}
							else
							{
								if (!SBStrUtils.__Global.StringIsEmpty(ExprMask))
								{
									ExprEval.Variables.Clear();
									ExprEval.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
									ExprEval.Variables.Add("FileName", (InfoList[i] as TElSftpFileInfo).Name);
									if ((InfoList[i] as TElSftpFileInfo).Attributes.IsAttributeIncluded(SftpAttrSize))
										ExprEval.Variables.Add("FileSize", (InfoList[i] as TElSftpFileInfo).Attributes.Size);
									if ((InfoList[i] as TElSftpFileInfo).Attributes.IsAttributeIncluded(SftpAttrCTime))
										ExprEval.Variables.Add("FileCTime", (InfoList[i] as TElSftpFileInfo).Attributes.CTime);
									if ((InfoList[i] as TElSftpFileInfo).Attributes.IsAttributeIncluded(SftpAttrMTime))
										ExprEval.Variables.Add("FileMTime", (InfoList[i] as TElSftpFileInfo).Attributes.MTime);

									Matches = (bool)ExprEval.ResultValue;
								}
								else if (!SBStrUtils.__Global.StringIsEmpty(RegexMask))
								{
									Matches = Expression.IsMatch((InfoList[i] as TElSftpFileInfo).Name);
								}
								else
								{
									Matches = false;
									int stop2 = MaskList.Count - 1;
									for (j = 0; j <= stop2; j++)
									{
										if (SBStrUtils.__Global.FilenameMatchesMask((InfoList[i] as TElSftpFileInfo).Name,
											MaskList[j], CaseSensitive))
										{
											Matches = true;
											break;
										}
									}
								}

								// Only the bare name is stored. Remote and local paths are built
								// again in the transfer loop below.
								if (Matches)
									List.Add((InfoList[i] as TElSftpFileInfo).Name);
							}
						}
					}
					finally
					{
						// Listing entries are freed in the finally block, so a mask error or a
						// recursive failure does not leak them.
						int stop3 = InfoList.Count - 1;
						for (i = 0; i <= stop3; i++)
						{
							(InfoList[i] as TElSftpFileInfo).Free();
						}
						FreeObject(ref InfoList);
					}
				}
				finally
				{
					CloseHandle(Handle);
				}

				ErrorHappened = false;
				LastErrCode = 0;
				LastErrMsg = "";
				// Without CopyEmptyDirs the local folder is created here, only once at least one
				// file matched and only if it is missing.
				if (!FCopyEmptyDirs && List.Count > 0
					&& !FSAdapter.DirectoryExists(LocalPath))
				{
					Skip = false;
					Cancel = false;
					ConditionallyCreateLocalDirectory(LocalPath, FSAdapter, ref Skip, ref Cancel);
					if (Skip)
						return;
					if (Cancel)
						throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");
				}

				int stop4 = List.Count - 1;
				for (i = 0; i <= stop4; i++)
				{
					// The case-converted Entry names the local file, while List[i] keeps the
					// remote name.
					if (CaseConversion == TSBCaseConversion.ccLower)
						Entry = List[i].ToLower();
					else if (CaseConversion == TSBCaseConversion.ccUpper)
						Entry = List[i].ToUpper();
					else
						Entry = List[i];

					Skip = false;
					Cancel = false;

					if ((RemotePath != null ? RemotePath.Length : 0) > 0
						&& !SBStrUtils.__Global.StringEndsWith(RemotePath, "/"))
						RelativePath = RemotePath + "/" + List[i];
					else
						RelativePath = RemotePath + List[i];

					// Adds the adapter's separator only when LocalPath does not already end with
					// it.
					if ((LocalPath != null ? LocalPath.Length : 0) > 0 && LocalPath[(LocalPath != null ? LocalPath.Length : 0) - 1] == FSAdapter.PathSeparator)
						LocalFileName = LocalPath + Entry;
					else
						LocalFileName = LocalPath + new string(FSAdapter.PathSeparator, 1) + Entry;

					// A skip from the handler moves on to the next file. A cancel aborts the whole
					// multi-file operation through the internal exception.
					DoFileOperation(TSBSftpFileOperation.sfoDownloadFile, RelativePath, LocalFileName, ref Skip, ref Cancel);
					if (Cancel)
						throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");
					if (!Skip)
					{
						LastOpFailed = false;

						try
						{
							// Runs with RestartFrom -1, marked as part of a multi-file operation,
							// so a cancel during directory creation surfaces as the internal
							// exception.
							InternalDownloadFile(RelativePath, LocalFileName, Mode, -1, true);
						}
						catch (EElInternalMultipleFileOperationCancellationException)
						{
							// The internal cancellation exception passes through untouched, so the
							// error handler below does not count it as a per-file failure.
							throw;
						}
						catch (System.Exception E)
						{
							if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;

							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "RecursiveDownloadFiles", E);

							LastOpFailed = true;
							ErrorHappened = true;
							LastErrMsg = E.Message;
							if (E is ESecureBlackboxError)
								LastErrCode = (E as ESecureBlackboxError).ErrorCode;
						}
						Cancel = false;
						// InternalDownloadFile sets FErrorCode to 120837 when it leaves an
						// existing target in place (create-new target present, or sizes equal
						// under preserve-target). The result event then reports the file as failed
						// with that code, and the file is not queued for deletion.
						if (FErrorCode == 120837)
						{
							LastOpFailed = true;
							LastErrCode = FErrorCode;
						}
						if (LastOpFailed)
							DoFileOperationResult(TSBSftpFileOperation.sfoDownloadFile, RelativePath, LocalPath + new string(FSAdapter.PathSeparator, 1) + Entry, LastErrCode, LastErrMsg, ref Cancel);
						else
							DoFileOperationResult(TSBSftpFileOperation.sfoDownloadFile, RelativePath, LocalPath + new string(FSAdapter.PathSeparator, 1) + Entry, 0, "", ref Cancel);
						if (Cancel)
							throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");

						if (!LastOpFailed)
						{
							// Move defers deletion until after the loop, while copy-and-delete
							// removes each remote file as soon as it has arrived.
							if (CopyMode == TSBFileCopyMode.fcmMove)
							{
								CopiedFiles.Add(RelativePath);
							}
							else if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
							{
								PostTransferDeleteRemoteFile(RelativePath, ref ErrorHappened, ref LastOpFailed, ref LastErrCode, ref LastErrMsg, ref Skip, ref Cancel);
								if (Cancel) return;
							}
						}
					}
				} // for

				// Deletions for move mode run only after every file of this directory has been
				// attempted. A cancel from a delete's result event returns at once.
				if (CopyMode == TSBFileCopyMode.fcmMove)
				{
					int stop5 = CopiedFiles.Count - 1;
					for (i = 0; i <= stop5; i++)
					{
						PostTransferDeleteRemoteFile(CopiedFiles[i], ref ErrorHappened, ref LastOpFailed, ref LastErrCode, ref LastErrMsg, ref Skip, ref Cancel);
						if (Cancel) return;
					}
				}
			}
			finally
			{
				FreeObject(ref Expression);
				FreeObject(ref ExprEval);
				FreeObject(ref List);
				FreeObject(ref MaskList);
				FreeObject(ref Tokenizer);
				SBUtils.__Global.ReleaseString(ref ExprMask);
				SBUtils.__Global.ReleaseString(ref RegexMask);
				// CopiedFiles exists only in move mode, so it is freed only then.
				if (CopyMode == TSBFileCopyMode.fcmMove)
					FreeObject(ref CopiedFiles);
			}

			// One summary exception with the last recorded code and message. It is thrown after
			// cleanup unless the mode is oehIgnore.
			if (ErrorHappened && OperationErrorHandling != TSBOperationErrorHandling.oehIgnore)
				throw new EElSimpleSFTPClientError(LastErrCode, LastErrMsg, LastErrCode);
		}

		protected internal void InternalDownloadFile(string RemoteFileName, string LocalFileName, TSBFileTransferMode Mode, long RestartFrom, bool CalledWithinMultiFileOperation)
		{
			System.IO.Stream S = null;
			string LocalPath;
			TElSftpFileAttributes Attributes;

			int LocalRes;
			TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter;

			long ExistingLocalSize;
			long ExistingRemoteSize;
			TElVFSEntryInformation LocalFileInfo;
			System.DateTime FATime; System.DateTime FMTime; System.DateTime FCTime;
			bool PreserveFileTimes;
			string TmpFilename;

			bool Skip, AbortOperation, CreatedFile;

			long Offset;

			// Downloads one remote file to a local path in these steps. First the create-new and
			// preserve-target checks, which may leave the target alone with FErrorCode 120837.
			// Then local directory creation, unique or rename handling, capture of existing times,
			// and opening of the local stream according to the mode. Finally the transfer, cleanup
			// of an empty failed file, and restoring or copying of times.
			FSAdapter = CurrentFSAdapter();

			FCTime = new System.DateTime(); FMTime = FCTime; FATime = FCTime;
			{
				PreserveFileTimes = false;

				// Cleared first, so a skip code left by the previous file does not mark this one
				// as failed.
				FErrorCode = 0;

				// Create-new leaves an existing local file untouched and returns without raising
				// an error.
				if (Mode == TSBFileTransferMode.ftmCreateNew && FSAdapter.FileExists(LocalFileName))
				{
					FErrorCode = 120837;
					return;
				}

				// Preserve-target skips the transfer when the local and remote sizes are equal.
				// For example, a 2048-byte local file and a 2048-byte remote file mean no
				// download. A local entry that is not a plain file throws.
				if (Mode == TSBFileTransferMode.ftmPreserveTarget && FSAdapter.FileExists(LocalFileName)
					&& FileExists(RemoteFileName))
				{
					LocalFileInfo = new TElVFSEntryInformation();
					try
					{
						FSAdapter.GetEntryInformation(LocalFileName, LocalFileInfo);
						if (LocalFileInfo.FileType == TSBFileType.sftFile)
						{
							ExistingLocalSize = LocalFileInfo.Size;
							ExistingRemoteSize = GetFileSize(RemoteFileName);
							if (ExistingLocalSize == ExistingRemoteSize)
							{
								FErrorCode = 120837;
								return;
							}
						}
						else
						{
							throw new EElSimpleSFTPClientError(120836, "Destination entry %s exists and is not a file - can not override", LocalFileName);
						}
					}
					finally
					{
						FreeObject(ref LocalFileInfo);
					}
				}

				// The parent folder is taken from the full path, so relative local names also get
				// their directory created.
				LocalPath = FSAdapter.GetDirectoryName(FSAdapter.GetFullPath(LocalFileName));
				if (!FSAdapter.DirectoryExists(LocalPath))
				{
					AbortOperation = false;
					Skip = false;
					ConditionallyCreateLocalDirectory(LocalPath, FSAdapter, ref Skip, ref AbortOperation);
					if (Skip)
						return;
					// A cancel in the directory event becomes the internal exception only inside
					// multi-file operations. A single download just returns.
					if (AbortOperation)
					{
						if (CalledWithinMultiFileOperation)
							throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");
						else
							return;
					}
				}

				TmpFilename = LocalFileName;
				// Unique mode asks the handler for names until it gives one that is free locally
				// or sets the abort flag; the download then goes to that name. With no handler, or
				// when it returns an empty name, Skip stays false and the method returns without
				// downloading.
				if (Mode == TSBFileTransferMode.ftmUnique && FSAdapter.FileExists(TmpFilename))
				{
					Skip = false;
					AbortOperation = false;
					if (FOnFileNameChangeNeeded != null)
					{
						do
						{
							FOnFileNameChangeNeeded(this, ref TmpFilename, ref AbortOperation);
							if (TmpFilename == "")
								break;
							if (!FSAdapter.FileExists(TmpFilename) || AbortOperation)
								Skip = true;
						} while (!Skip);
					}

					if (!Skip) return;
				}
				else if (Mode == TSBFileTransferMode.ftmRename && FSAdapter.FileExists(TmpFilename))
				{
					// Rename mode moves the existing local file to the name the handler chose and
					// then downloads to the original name. Without a handler, or when the name is
					// empty, it returns without downloading.
					Skip = false;
					AbortOperation = false;
					if (FOnFileNameChangeNeeded != null)
					{
						do
						{
							FOnFileNameChangeNeeded(this, ref TmpFilename, ref AbortOperation);
							if (TmpFilename == "")
								break;
							if (!FSAdapter.FileExists(TmpFilename) || AbortOperation)
								Skip = true;
						} while (!Skip);
						if (TmpFilename != "")
						{
							if (LocalFileName != TmpFilename)
							{
								// When the handler set the abort flag and its chosen name already
								// exists, that file is deleted first so the move can take its
								// place.
								if (AbortOperation && FSAdapter.FileExists(TmpFilename))
									FSAdapter.FileDelete(TmpFilename);
								FSAdapter.FileMove(LocalFileName, TmpFilename);
							}
							// After the move, TmpFilename points back to LocalFileName, so the new
							// data lands under the original name.
							TmpFilename = LocalFileName;
						}
					}

					if (!Skip) return;
				}

				CreatedFile = false;

				// Processing preservative mode
				if (FSAdapter.FileExists(TmpFilename) && FPreserveExistingFileTimes)
				{
					// Times of the existing file are read before the stream is opened, which would
					// change them. Restoring happens only if this read succeeds.
					LocalRes = FSAdapter.FileGetTimes(TmpFilename, ref FCTime, ref FMTime, ref FATime);
					if (LocalRes == 0)
					{
						PreserveFileTimes = true;
					}
				}

				// Processing append modes
				if ((Mode != TSBFileTransferMode.ftmAppendToEnd && Mode != TSBFileTransferMode.ftmResume)
					|| !FSAdapter.FileExists(TmpFilename))
				{
					// Every mode except append and resume opens the target in create mode. Append
					// and resume do too when the file is missing. Only this branch sets
					// CreatedFile, which gates deletion on failure.
					LocalRes = FSAdapter.GetFileStream(TmpFilename, LocalFileModeCreate, TSBFileShareMode.ssmDenyWrite, ref S);
					if (LocalRes != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, TmpFilename);
					CreatedFile = true;
				}
				else if (Mode == TSBFileTransferMode.ftmAppendToEnd)
				{
					LocalRes = FSAdapter.GetFileStream(TmpFilename, LocalFileModeOpenForWrite, TSBFileShareMode.ssmDenyWrite, ref S);
					if (LocalRes != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, TmpFilename);
				}
				else if (Mode == TSBFileTransferMode.ftmResume)
				{
					LocalRes = FSAdapter.GetFileStream(TmpFilename, LocalFileModeOpenForWrite, TSBFileShareMode.ssmDenyWrite, ref S);
					if (LocalRes != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, TmpFilename);
					// A resume offset beyond the local length throws, and the stream is freed
					// first.
					if (RestartFrom != -1 && FSAdapter.FileGetSize(S) < RestartFrom)
					{
						FreeObject(ref S);
						throw new EElSimpleSFTPClientError(120833, "Resume offset %d is too large", (int)RestartFrom);
					}
				}
				else
					return;

				// Offset stays -1 if the stream position could not be read, so no deletion happens
				// in that case.
				Offset = -1;
				try
				{
					try
					{
						DownloadStream(RemoteFileName, S, Mode, RestartFrom);
					}
					finally
					{
						// The position is recorded before the stream is freed. A value of 0 means
						// nothing reached the file.
						Offset = S.Position;

						FreeObject(ref S);
					}
				}
				catch (System.Exception)
				{
					// Only a file this call created and left empty is deleted. Appended or resumed
					// files keep their earlier content. The exception is always rethrown.
					if (FDeleteFailedDownloads && CreatedFile && Offset == 0)
						FSAdapter.FileDelete(TmpFilename);

					throw;
				}

				if (PreserveFileTimes)
				{
					// Restores the times captured before the download, with precedence over
					// AdjustFileTimes.
					LocalRes = FSAdapter.FileSetTimes(TmpFilename, FCTime, FMTime, FATime);
					if (LocalRes != 0)
						throw new EElSimpleSFTPClientError(120834, "Failed to write file attributes");
				}
				else if (FAdjustFileTimes)
				{
					Attributes = new TElSftpFileAttributes();
					try
					{
						// Copies the remote times onto the local file. Zero access or modification
						// times count as unread and throw. A zero creation time is filled from the
						// modification time.
						Attributes.IncludedAttributes = SftpAttrTimes;
						RequestAttributes(RemoteFileName, true, Attributes);
						if (Attributes.MTimeCardinal == 0 || Attributes.ATimeCardinal == 0)
						{
							throw new EElSimpleSFTPClientError("Failed to read file attributes");
						}

						if (Attributes.CTimeCardinal == 0)
							Attributes.CTimeCardinal = Attributes.MTimeCardinal;

						LocalRes = FSAdapter.FileSetTimes(TmpFilename, Attributes.CTime, Attributes.MTime, Attributes.ATime);
						if (LocalRes != 0)
							throw new EElSimpleSFTPClientError(120834, "Failed to write file attributes");
					}
					finally
					{
						FreeObject(ref Attributes);
					}
				}
			}
		}

		protected internal void InternalUploadFile(string LocalFileName, string RemoteFileName, TSBFileTransferMode Mode, long RestartFrom, bool CalledWithinMultiFileOperation)
		{
			System.IO.Stream S = null;
			TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter;
			long ExistingLocalSize;
			long ExistingRemoteSize;
			TElVFSEntryInformation LocalFileInfo;
			System.DateTime FATime; System.DateTime FMTime; System.DateTime FCTime;
			System.DateTime RFATime; System.DateTime RFMTime; System.DateTime RFCTime;
			TElSftpFileAttributes Attributes;
			int LocalRes;
			bool PreserveFileTimes;
			string TmpFilename, DestFile;
			bool AbortTransfer, Skip;

			// Uploads one local file in these steps: preserve-target size check, unique or rename
			// handling on the server, capture of existing remote times, the stream upload, then
			// restoring or copying of times. The local source is opened read-only and freed even
			// when the upload throws.
			RFATime = new System.DateTime(); RFMTime = RFATime; RFCTime = RFATime;
			FCTime = new System.DateTime(); FMTime = FCTime; FATime = FCTime;
			PreserveFileTimes = false;

			FSAdapter = CurrentFSAdapter();

			// Cleared so that callers see 120837 only when this call skipped the transfer.
			FErrorCode = 0;

			// Equal sizes skip the upload with code 120837. A local entry that is not a plain file
			// throws.
			if (Mode == TSBFileTransferMode.ftmPreserveTarget
				&& FileExists(RemoteFileName)
				&& FSAdapter.FileExists(LocalFileName))
			{
				LocalFileInfo = new TElVFSEntryInformation();
				try
				{
					FSAdapter.GetEntryInformation(LocalFileName, LocalFileInfo);
					if (LocalFileInfo.FileType == TSBFileType.sftFile)
					{
						ExistingLocalSize = LocalFileInfo.Size;
						ExistingRemoteSize = GetFileSize(RemoteFileName);
						if (ExistingLocalSize == ExistingRemoteSize)
						{
							FErrorCode = 120837;
							return;
						}
					}
					else
					{
						throw new EElSimpleSFTPClientError(120835, "Source entry %s exists and is not a file - can not read", LocalFileName);
					}
				}
				finally
				{
					FreeObject(ref LocalFileInfo);
				}
			}

			DestFile = RemoteFileName;
			// Same handler loop as the download path, with remote existence checks. The upload
			// goes to the name the handler returns.
			if (Mode == TSBFileTransferMode.ftmUnique && FileExists(DestFile))
			{
				Skip = false;
				AbortTransfer = false;
				if (FOnFileNameChangeNeeded != null)
				{
					do
					{
						FOnFileNameChangeNeeded(this, ref DestFile, ref AbortTransfer);
						if (DestFile == "")
							break;
						if (!FileExists(DestFile) || AbortTransfer)
							Skip = true;
					} while (!Skip);
				}

				if (!Skip) return;
			}
			else if (Mode == TSBFileTransferMode.ftmRename && FileExists(DestFile))
			{
				// The existing remote file is renamed to the handler's name, after deleting that
				// name first if the abort flag was set. The upload then writes to the original
				// remote name.
				Skip = false;
				AbortTransfer = false;
				if (FOnFileNameChangeNeeded != null)
				{
					do
					{
						FOnFileNameChangeNeeded(this, ref DestFile, ref AbortTransfer);
						if (DestFile == "")
							break;
						if (!FileExists(DestFile) || AbortTransfer)
							Skip = true;
					} while (!Skip);
					if (DestFile != "")
					{
						if (RemoteFileName != DestFile)
						{
							if (AbortTransfer && FileExists(DestFile))
								RemoveFile(DestFile);
							RenameFile(RemoteFileName, DestFile);
						}
						DestFile = RemoteFileName;
					}
				}

				if (!Skip) return;
			}

			// Processing preservative mode
			if (FPreserveExistingFileTimes && FileExists(DestFile))
			{
				// Remote times are captured before the upload changes them and reapplied
				// afterwards.
				Attributes = new TElSftpFileAttributes();
				try
				{
					Attributes.IncludedAttributes = SftpAttrTimes;
					RequestAttributes(DestFile, true, Attributes);

					RFCTime = Attributes.CTime;
					RFMTime = Attributes.MTime;
					RFATime = Attributes.ATime;

					PreserveFileTimes = true;
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}

			TmpFilename = LocalFileName;
			// The adapter opens the file with write sharing denied. A non-zero result becomes an
			// adapter error naming the file.
			LocalRes = FSAdapter.GetFileStream(TmpFilename, LocalFileModeOpen, TSBFileShareMode.ssmDenyWrite, ref S);
			if (LocalRes != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, TmpFilename);
			try
			{
				InternalUploadStream(S, DestFile, Mode, RestartFrom, CalledWithinMultiFileOperation);
			}
			finally
			{
				FreeObject(ref S);
			}

			if (PreserveFileTimes)
			{
				Attributes = new TElSftpFileAttributes();

				try
				{
					Attributes.IncludedAttributes = SftpAttrTimes;
					// Times are sent as 32-bit Unix seconds, so DateTime values outside that range
					// do not convert faithfully.
					Attributes.ATimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(RFATime);
					Attributes.MTimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(RFMTime);
					Attributes.CTimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(RFCTime);
					SetAttributes(DestFile, Attributes);
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			else if (FAdjustFileTimes)
			{
				// Copies the local file's times to the remote file. Failing to read them throws
				// after the upload has already completed.
				LocalRes = FSAdapter.FileGetTimes(TmpFilename, ref FCTime, ref FMTime, ref FATime);
				if (LocalRes == 0)
				{
					Attributes = new TElSftpFileAttributes();
					try
					{
						Attributes.IncludedAttributes = SftpAttrTimes;
						Attributes.ATimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(FATime);
						Attributes.MTimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(FMTime);
						Attributes.CTimeCardinal = (uint)SBUtils.__Global.DateTimeToUnixTime(FCTime);
						SetAttributes(DestFile, Attributes);
					}
					finally
					{
						FreeObject(ref Attributes);
					}
				}
				else
				{
					throw new EElSimpleSFTPClientError("Failed to read file attributes");
				}
			}
		}

		protected internal void InternalUploadStream(System.IO.Stream LocalStream, string RemoteFileName, TSBFileTransferMode Mode, long RestartFrom, bool CalledWithinMultiFileOperation)
		{
			byte[] Handle = SBUtils.__Global.EmptyArray();
			byte[] Buffer = null;
			int BytesRead;
			long Offset;
			int BlockSize;
			bool AbortTransfer, Skip;
			int Flags;
			TElSftpFileAttributes Attributes;
			long RestartOffset;
			bool CreateFile;
			bool FileCreated = false;
			// Streams LocalStream into RemoteFileName, choosing open flags and a starting offset
			// by mode from the remote file's current size. Create-new leaves an existing file
			// untouched. Append writes after its end. Resume continues from its size or from
			// RestartFrom. Data goes out in blocks with progress events, and the handle is closed
			// in a finally block.
			RestartOffset = 0;
			// Zero means the block size is derived from the pipeline settings by
			// GetRealUploadBlockSize.
			if (FDefaultTransferBlock == 0)
				BlockSize = GetRealUploadBlockSize();
			else
				BlockSize = FDefaultTransferBlock;
			try
			{
				if (FASCIIMode)
					Flags = SftpOpenWrite
						| SftpOpenCreate
						| SftpOpenTruncate
						| SftpOpenText;
				else
					Flags = SftpOpenWrite
						| SftpOpenCreate
						| SftpOpenTruncate;

				// Resume cannot be combined with ASCII mode, because text conversion changes byte
				// offsets.
				if (Mode == TSBFileTransferMode.ftmResume
					&& (Flags & SftpOpenText) != 0)
					throw new EElSimpleSFTPClientError("Resume is not available with ASCII transfers");

				CreateFile = true;

				// evaluate initial state of remote file
				if (Mode == TSBFileTransferMode.ftmCreateNew
					|| Mode == TSBFileTransferMode.ftmAppendToEnd
					|| Mode == TSBFileTransferMode.ftmResume)
				{
					// Create-new, append and resume first ask for the remote size. A missing file
					// is not an error: it is created fresh with the default flags.
					try
					{
						Attributes = new TElSftpFileAttributes();
						try
						{
							Attributes.IncludedAttributes = SftpAttrSize;
							RequestAttributes(RemoteFileName, true, Attributes);

							if ((SftpAttrSize & Attributes.IncludedAttributes) == SftpAttrSize)
							{
								// When the remote file exists in create-new mode, CreateFile
								// becomes false, and nothing at all is uploaded.
								if (Mode == TSBFileTransferMode.ftmCreateNew)
								{
									CreateFile = false;
								}
								else if (Mode == TSBFileTransferMode.ftmAppendToEnd)
								{
									// Append continues after the existing data. For example, a
									// 5000-byte remote file gives a restart offset of 5000.
									RestartOffset = (long)Attributes.Size;
									CreateFile = true;
								}
								else if (Mode == TSBFileTransferMode.ftmResume)
								{
									// Resume opens the file only when the local stream is longer
									// than the remote size. RestartFrom, when given, replaces the
									// size as the offset but may not exceed it.
									CreateFile = LocalStream.Length > (long)Attributes.Size;

									// set up appropriate offset
									// restartoffset property overrides default (file size)
									if (RestartFrom == -1)
										RestartOffset = (long)Attributes.Size;
									else
										RestartOffset = RestartFrom;
									if (RestartOffset > (long)Attributes.Size)
										throw new EElSimpleSFTPClientError(120833, "Resume offset %d is too large", (int)RestartOffset);
								}
							}
						}
						finally
						{
							FreeObject(ref Attributes);
						}
					}
					catch (EElSFTPError E)
					{
						if (E.ErrorCode == SftpNoSuchFile)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "InternalUploadStream", E);
							// FileCreated marks a remote file that did not exist. The flag switch
							// below then keeps create and truncate for it.
							FileCreated = true;
							CreateFile = true;
						}
						else
							throw;
					}

					if (Mode == TSBFileTransferMode.ftmAppendToEnd
						&& CreateFile
						&& !FileCreated)
					{
						// For an existing file, append drops create and truncate and adds
						// open-or-create with append, so the server keeps its bytes.
						Flags &= ~(SftpOpenCreate | SftpOpenTruncate);
						Flags |= SftpOpenOrCreate | SftpOpenAppend;
					}
					else if (Mode == TSBFileTransferMode.ftmResume
						&& CreateFile
						&& !FileCreated)
					{
						// Resume keeps the existing bytes in the same way but does not add the
						// append flag, because it writes at explicit offsets.
						Flags &= ~(SftpOpenCreate | SftpOpenTruncate);
						Flags |= SftpOpenOrCreate;
					}
				} // if (Mode == TSBFileTransferMode.ftmCreateNew ...

				// Overwrite without the truncate flag replaces bytes in place. A longer old remote
				// file keeps its tail.
				if (Mode == TSBFileTransferMode.ftmOverwrite && !FUseTruncateFlagOnUpload)
					Flags &= ~SftpOpenTruncate;

				if (CreateFile)
				{
					string DestFileDir;
					try
					{
						// The parent directory is created when missing, with make-dir events.
						// Errors other than cancellation go through the default handler and may be
						// swallowed, and the open below then reports any real failure.
						DestFileDir = SBStrUtils.__Global.SBExtractFilePath(RemoteFileName);
						if (!DirExists(DestFileDir))
						{
							AbortTransfer = false;
							Skip = false;
							if ((DestFileDir != null ? DestFileDir.Length : 0) > 0 && !SBStrUtils.__Global.StringEndsWith(DestFileDir, "/"))
								DestFileDir += "/";
							ConditionallyCreateRemoteDirectory(DestFileDir, ref Skip, ref AbortTransfer);
							if (Skip)
								return;
							if (AbortTransfer)
							{
								if (CalledWithinMultiFileOperation)
									throw new EElInternalMultipleFileOperationCancellationException("Multi-element operation cancelled (internal)");
								else
									return;
							}
						}
					}
					catch (EElInternalMultipleFileOperationCancellationException)
					{
						throw;
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;
					}

					try
					{
						Handle = OpenFile(RemoteFileName, Flags, null);
					}
					catch (EElSFTPError E)
					{
						// When an overwrite open reports no such file, any existing entry is
						// removed and the open is retried with the exclusive flag. Other errors
						// propagate.
						if (E.ErrorCode == SftpNoSuchFile
							&& Mode == TSBFileTransferMode.ftmOverwrite)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "InternalUploadStream", E);

							if (FileExists(RemoteFileName))
								RemoveFile(RemoteFileName);

							Handle = OpenFile(RemoteFileName, Flags | SftpOpenExcl, null);
						}
						else
							throw;
					}
					// Progress callbacks use the upload counters from here on. The flag is cleared
					// in the finally block.
					FUploading = true;
					try
					{
						if (Handle != null && Handle.Length > 0)
						{
							FCurrUploadDelta = 0;
							FCurrUploadOffset = RestartOffset;

							// Resume moves the local stream to the restart offset. Append does
							// not, so the whole local stream is appended. Example: remote 1000
							// bytes, local 3000 bytes, resume: the local position becomes 1000 and
							// bytes 1000 to 2999 are written at remote offsets 1000 to 2999.
							if (RestartOffset != 0 && Mode != TSBFileTransferMode.ftmAppendToEnd)
								LocalStream.Position = RestartOffset;

							try
							{
								FTotalUploadSize = LocalStream.Length;
							}
							catch (System.Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
									throw;

								// An unreadable length becomes -1, and the loop then ends at the
								// first empty read.
								FTotalUploadSize = -1;
							}

							SBUtils.__Global.SetLength(ref Buffer, BlockSize);
							Offset = RestartOffset;

							AbortTransfer = false;
							// A zero-progress event fires before any data is sent, so a handler
							// can cancel before the first write.
							DoProgress(FTotalUploadSize, 0, ref AbortTransfer);
							if (AbortTransfer)
								throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");

							while (true)
							{
								BytesRead = -1;
								try
								{
									BytesRead = LocalStream.Read(Buffer, 0, BlockSize);
								}
								catch (System.Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
										throw;

									// A read error swallowed by the default handler counts as end
									// of stream, so the remote file ends early without an
									// exception.
									BytesRead = 0;
								}

								if (BytesRead > 0)
								{
									Write(Handle, Offset, Buffer, 0, BytesRead);
									Offset += BytesRead;
									FCurrUploadOffset += BytesRead;
								}

								// Both branches reduce to "no bytes read": the loop ends at the
								// first empty read whether or not the total is known. ASCII
								// uploads then finalize the text write.
								if ((FTotalUploadSize == -1 && BytesRead == 0) || FTotalUploadSize >= 0 && BytesRead == 0)
								{
									if (FASCIIMode)
										FinalizeTextWrite(Handle);
									break;
								}

								AbortTransfer = false;
								DoProgress(FTotalUploadSize, Offset, ref AbortTransfer);
								if (AbortTransfer)
									throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");
							}
						}
					}
					finally
					{
						FUploading = false;
						// The handle is closed only while the connection is active and either no
						// internal socket is used or FSocket.State is 4. Otherwise the close
						// request is not sent.
						if (Active && (!UseInternalSocket || FSocket.State == 4))
							CloseHandle(Handle);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		protected internal int GetRealUploadBlockSize()
		{
			int BlockSize;
			int QueueLength = 0;
			BlockSize = 1;

			// The effective block size and queue length come from the SFTP client. The burst is
			// their product, capped at 262144 bytes and reduced by 1124 when larger than that.
			// Example: queue 16 × 32768 = 524288, capped to 262144, minus 1124 gives 261020. A
			// 1000-byte result stays 1000.
			FSFTPClient.GetEffectiveBlockSize(TSBSftpTransferDirection.tdUpload, FASCIIMode, ref QueueLength, ref BlockSize);
			int tmp_a = QueueLength;
			tmp_a *= BlockSize;
			tmp_a = (int)SBUtils.__Global.Min((long)tmp_a, 262144);

			// decrease the packet size to leave space for the write request header
			if (tmp_a > 1124)
				tmp_a -= 1124;

			return tmp_a;
		}

		// 
		// ----------------------------------------------------------- Public methods ---
		// 

		public TElSimpleSFTPClient(TSBComponentBase AOwner)
		{
			// Sets up the subsystem tunnel and a synchronous SFTP client whose callbacks feed this
			// object's fields. The keep-alive timer, the lock and the default settings are created
			// here as well. The timer starts disabled because KeepAlivePeriod is 0.
			FTunnel = new TElSubsystemSSHTunnel((SBBaseClasses.Component)null);
			FTunnel.TunnelList = FTunnelList;
			FCmdTunnel = new TElCommandSSHTunnel((SBBaseClasses.Component)null);
			FSFTPClient = new TElSftpClient((SBBaseClasses.Component)null);
			FSFTPClient.SynchronousMode = true;
			FSFTPClient.Tunnel = FTunnel;
			FSFTPClient.OnDirectoryListing += HandleDirectoryListing;
			FSFTPClient.OnOpenConnection += HandleSftpOpen;
			FSFTPClient.OnCloseConnection += HandleSftpClose;
			FSFTPClient.OnAbsolutePath += HandleAbsolutePath;
			FSFTPClient.OnError += HandleSFTPError;
			FSFTPClient.OnFileAttributes += HandleAttributes;
			FSFTPClient.OnData += HandleSftpData;
			FSFTPClient.OnProgress += HandleSftpProgress;
			FSFTPClient.OnExtendedReply += HandleSftpExtendedReply;
			FSFTPClient.OnFileHash += HandleSftpFileHash;
			FSFTPClient.OnAvailableSpace += HandleSftpAvailableSpace;
			FSFTPClient.OnStatVFS += HandleSftpStatVFS;
			FSFTPClient.OnName += HandleSftpName;
			FSFTPClient.OnBlockTransferPrepared += HandleSftpBlockTransferPrepared;
			FSFTPClient.SBB3Compatible = false;
			// Routing the SFTP client's message loop through HandleSftpMessageLoop lets its
			// synchronous calls pump network traffic while they wait.
			FSFTPClient.MessageLoop += HandleSftpMessageLoop;
			FSFTPExt = new TSBSftpExtendedAttribute[0];
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FDownloading = false;
			FUploading = false;
			FASCIIMode = false;
			FExtendedResponseStream = null;
			FSR = new TElSharedResource();
			// The event starts signalled, meaning that no keep-alive is running, so Close and
			// Destroy do not block before the first request.
			FKeepInProgressEvent = new System.Threading.ManualResetEvent(false);
			FKeepInProgressEvent.Set();
			FKeepAlive = 0;
			FKeepAliveTimer = new TElTimer();
			FKeepAliveTimer.RecreateThreads = true;
			FKeepAliveTimer.Enabled = false;
			FKeepAliveTimer.Interval = 0;
			FKeepAliveTimer.OnTimer += DoSendKeepAlive;
			FAdjustFileTimes = false;
			FPreserveExistingFileTimes = false;
			FDefaultTransferBlock = 0;
			FUseTruncateFlagOnUpload = true;
			FTreatZeroSizeAsUndefined = true;
			// Default server executable paths for the indirect open. They are tried in this order.
			FSFTPServerExecutableLocations = new TElStringList();
			FSFTPServerExecutableLocations.Add("/usr/lib/openssh/sftp-server");
			FSFTPServerExecutableLocations.Add("/usr/lib/sftp-server");
			FSFTPServerExecutableLocations.Add("/usr/libexec/sftp-server");
			FCopyEmptyDirs = false;
			FDeleteFailedDownloads = false;
			FWriteOpInProgress = false;
			// Set through the property, which only stores the field.
			ForceIndirectOpen = false;
		}

		public TElSimpleSFTPClient() : this((TSBComponentBase)null)
		{
		}

		public override void Destroy()
		{
			// The timer is stopped and any running keep-alive awaited before anything is freed, so
			// the timer callback cannot touch released objects.
			if (FKeepAliveTimer.Enabled)
			{
				FKeepAliveTimer.Enabled = false;
				WaitKeepAliveComplete();
			}
			FreeObject(ref FKeepInProgressEvent);
			FreeObject(ref FKeepAliveTimer);
			FreeObject(ref FTunnel);
			FreeObject(ref FCmdTunnel);
			FreeObject(ref FSFTPClient);
			FreeObject(ref FSR);
			FreeObject(ref FDefaultFSAdapter);
			FreeObject(ref FFileSystemAdapter);
			FreeObject(ref FSFTPServerExecutableLocations);
			base.Destroy();
		}

		public void ExtensionCmd(string Extension, byte[] DataBuffer, System.IO.Stream ResponseStream)
		{
			FSR.WaitToWrite();
			try
			{
				// The response stream is attached only for this call and detached in the finally
				// block, so extended replies arriving later are dropped.
				FExtendedResponseStream = ResponseStream;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.ExtensionCmdSync(Extension, DataBuffer);
			}
			finally
			{
				FExtendedResponseStream = null;
				FSR.Done();
			}
		}

		public void ExtensionCmd(string Extension, System.IO.Stream ResponseStream)
		{
			FSR.WaitToWrite();
			try
			{
				FExtendedResponseStream = ResponseStream;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.ExtensionCmdSync(Extension);
			}
			finally
			{
				FExtendedResponseStream = null;
				FSR.Done();
			}
		}

		/// <summary>
		/// Byte-range lock and unlock pass straight to the SFTP client under FSR. FCurOp is set
		/// only for bookkeeping, because no callback here filters on these values.
		/// </summary>
		public void Block(byte[] Handle, long Offset, long Length, int LockMask)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soBlock;
				FSFTPClient.BlockSync(Handle, Offset, Length, LockMask);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void Unblock(byte[] Handle, long Offset, long Length)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soUnblock;
				FSFTPClient.UnblockSync(Handle, Offset, Length);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void SendVendorID(TElSftpVendorIDExtension VendorID)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.SendVendorIDSync(VendorID);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// The caller's reply object becomes FOpParams, and HandleSftpFileHash copies the first
		/// hash reply into it during the call.
		/// </summary>
		public void RequestFileHash(string FileName, long StartOffset, long Length, uint BlockSize, TElSftpCheckFileReply FileHash)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FOpParams = FileHash;
				FSFTPClient.RequestFileHashSync(FileName, StartOffset, Length, BlockSize);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RequestFileHash(string FileName, TElSftpCheckFileReply FileHash)
		{
			// Hashes the whole file (zero offset, length and block size) and offers every
			// supported algorithm name, comma-separated, for the server to choose from.
			RequestFileHash(FileName, 0, 0, 0u, "md5,sha1,sha256,sha512,crc32,sha224,sha384", FileHash);
		}

		public void RequestFileHash(string FileName, long StartOffset, long Length, uint BlockSize, string HashAlgorithms, TElSftpCheckFileReply FileHash)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FOpParams = FileHash;
				FSFTPClient.RequestFileHashSync(FileName, StartOffset, Length, BlockSize, HashAlgorithms);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RequestFileHash(string FileName, int HashAlgorithm, TElSftpCheckFileReply FileHash)
		{
			// An unsupported identifier throws from GetFileHashAlgorithmString before the lock is
			// taken.
			RequestFileHash(FileName, 0, 0, 0u, GetFileHashAlgorithmString(HashAlgorithm), FileHash);
		}

		/// <summary>
		/// Hash requests by open handle work like the path versions, with the reply landing in
		/// FileHash.
		/// </summary>
		public void RequestFileHashByHandle(byte[] Handle, long StartOffset, long Length, uint BlockSize, TElSftpCheckFileReply FileHash)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FOpParams = FileHash;
				FSFTPClient.RequestFileHashByHandleSync(Handle, StartOffset, Length, BlockSize);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RequestFileHashByHandle(byte[] Handle, TElSftpCheckFileReply FileHash)
		{
			RequestFileHashByHandle(Handle, 0, 0, 0u, "md5,sha1,sha256,sha512,crc32,sha224,sha384", FileHash);
		}

		public void RequestFileHashByHandle(byte[] Handle, long StartOffset, long Length, uint BlockSize, string HashAlgorithms, TElSftpCheckFileReply FileHash)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FOpParams = FileHash;
				FSFTPClient.RequestFileHashByHandleSync(Handle, StartOffset, Length, BlockSize, HashAlgorithms);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RequestFileHashByHandle(byte[] Handle, int HashAlgorithm, TElSftpCheckFileReply FileHash)
		{
			RequestFileHashByHandle(Handle, 0, 0, 0u, GetFileHashAlgorithmString(HashAlgorithm), FileHash);
		}

		/// <summary>
		/// The extension queries that deliver data all follow one pattern: the reply object is
		/// stored in FOpParams, the synchronous call runs under FSR, and the matching callback
		/// assigns the server's reply into that object before the call returns.
		/// </summary>
		public void QueryAvailableSpace(string Path, TElSftpSpaceAvailableReply AvailSpace)
		{
			FSR.WaitToWrite();
			try
			{
				FOpParams = AvailSpace;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.QueryAvailableSpaceSync(Path);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void QueryStatVFS(string Path, TElSftpStatVFSReply StatVFS)
		{
			FSR.WaitToWrite();
			try
			{
				FOpParams = StatVFS;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.QueryStatVFSSync(Path);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void QueryHomeDirectory(string Username, TElSftpFileInfo HomeDir)
		{
			FSR.WaitToWrite();
			try
			{
				FOpParams = HomeDir;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.QueryHomeDirectorySync(Username);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Server-side copy through an extension request; no data passes through this client.
		/// </summary>
		public void CopyRemoteFile(string Source, string Destination, bool Overwrite)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.CopyRemoteFileSync(Source, Destination, Overwrite);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void CopyRemoteData(byte[] ReadFrom, long ReadFromOffset, byte[] WriteTo, long WriteToOffset, long DataLength)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.CopyRemoteDataSync(ReadFrom, ReadFromOffset, WriteTo, WriteToOffset, DataLength);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RequestTempFolder(TElSftpFileInfo TempFolder)
		{
			FSR.WaitToWrite();
			try
			{
				FOpParams = TempFolder;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.RequestTempFolderSync();
			}
			finally
			{
				FSR.Done();
			}
		}

		public void MakeTempFolder(TElSftpFileInfo TempFolder)
		{
			FSR.WaitToWrite();
			try
			{
				FOpParams = TempFolder;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soExtension;
				FSFTPClient.MakeTempFolderSync();
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Any successful stat, directories included, counts as existing. Only a no-such-file
		/// status yields false, and every other error propagates.
		/// </summary>
		public bool FileExists(string Path)
		{
			try
			{
				TElSftpFileAttributes Attributes = new TElSftpFileAttributes();
				try
				{
					Attributes.IncludedAttributes = SftpAttrSize;
					RequestAttributes(Path, true, Attributes);
					return true;
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			catch (EElSFTPError E)
			{
				if (E.ErrorCode == SftpNoSuchFile)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "FileExists", E);
					return false;
				}
				else
					throw;
			}
		}

		/// <summary>
		/// Returns -1 for a missing file and the reported size otherwise. Other errors propagate.
		/// </summary>
		public long GetFileSize(string Path)
		{
			try
			{
				TElSftpFileAttributes Attributes = new TElSftpFileAttributes();
				try
				{
					Attributes.IncludedAttributes = SftpAttrSize;
					RequestAttributes(Path, true, Attributes);
					return Attributes.Size;
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			catch (EElSFTPError E)
			{
				if (E.ErrorCode == SftpNoSuchFile)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "GetFileSize", E);
					return -1;
				}
				else
					throw;
			}
		}

		public bool DirExists(string Path)
		{
			TElSftpFileAttributes Attributes;
			string DirPath;
			bool Result = false;

			// A trailing '/' is stripped, except from the root "/". Any entry that can be stat'ed
			// counts, whether it is a file or a directory. Both no-such-file and no-such-path
			// count as absent.
			if (SBStrUtils.__Global.StringEndsWith(Path, "/") && !SBStrUtils.__Global.StringEquals(Path, "/"))
				DirPath = SBStrUtils.__Global.StringSubstring(Path, 0, (Path != null ? Path.Length : 0) - 1);
			else
				DirPath = Path;

			Attributes = new TElSftpFileAttributes();
			try
			{
				try
				{
					Attributes.IncludedAttributes = SftpAttrSize;
					RequestAttributes(DirPath, true, Attributes);
					Result = true;
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			catch (EElSFTPError E)
			{
				if (E.ErrorCode == SftpNoSuchFile || E.ErrorCode == SftpNoSuchPath)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "DirExists", E);
					Result = false;
				}
				else
					throw;
			}
			return Result;
		}

		/// <summary>
		/// The shared close routine used after every transfer and listing in this class.
		/// </summary>
		public void CloseHandle(byte[] Handle)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.CloseHandleSync(Handle);
			}
			finally
			{
				FSR.Done();
			}
		}

		public byte[] CreateFile(string Filename)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.CreateFileSync(Filename);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void CreateSymLink(string LinkPath, string TargetPath)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.CreateSymLinkSync(LinkPath, TargetPath);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void CreateHardLink(string LinkPath, string TargetPath)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.CreateHardLinkSync(LinkPath, TargetPath);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Convenience overloads: the first copies only, and the second turns DeleteFiles into
		/// copy-and-delete.
		/// </summary>
		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, TSBFileTransferMode Mode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			DownloadFiles(RemotePath, RemoteMask, LocalPath, Mode, TSBFileCopyMode.fcmCopy, CaseSensitive, CaseConversion, Recursive);
		}

		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, TSBFileTransferMode Mode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive, bool DeleteFiles)
		{
			TSBFileCopyMode CopyMode;
			if (DeleteFiles)
				CopyMode = TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
			else
				CopyMode = TSBFileCopyMode.fcmCopy;
			DownloadFiles(RemotePath, RemoteMask, LocalPath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive);
		}

		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			try
			{
				RecursiveDownloadFiles(RemotePath, RemoteMask, LocalPath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive);
			}
			catch (EElInternalMultipleFileOperationCancellationException E)
			{
				// A cancellation from an event handler ends the whole operation. It is logged and
				// absorbed here, so the call returns normally.
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "DownloadFiles", E);
			}
		}

		public void UploadFiles(string LocalPath, string LocalMask, string RemotePath, TSBFileTransferMode Mode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			UploadFiles(LocalPath, LocalMask, RemotePath, Mode, TSBFileCopyMode.fcmCopy, CaseSensitive, CaseConversion, Recursive);
		}

		public void UploadFiles(string LocalPath, string LocalMask, string RemotePath, TSBFileTransferMode Mode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive, bool DeleteFiles)
		{
			TSBFileCopyMode CopyMode;
			if (DeleteFiles)
				CopyMode = TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
			else
				CopyMode = TSBFileCopyMode.fcmCopy;
			UploadFiles(LocalPath, LocalMask, RemotePath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive);
		}

		public void UploadFiles(string LocalPath, string LocalMask, string RemotePath, TSBFileTransferMode Mode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			// Uploads the local entries under LocalPath that match LocalMask to RemotePath. Remote
			// directories are created first: every directory with CopyEmptyDirs, otherwise only
			// those that contain something. Files are then uploaded with per-file events, and
			// copy-and-delete or move removes the local files afterwards. A cancel returns
			// quietly, and accumulated errors throw one exception at the end unless the mode is
			// oehIgnore.
			UploadContext Context = new UploadContext();
			int i, j;
			string LocalFileName, Entry, EntryName, RemoteName;
			bool Skip = false, Cancel = false, ErrorHappened = false, LastOpFailed = false;
			int LastErrCode = 0;
			string LastErrMsg = "";
			TElVFSEntryInformationList Entries;
			int Res;
			TElStringList CopiedFiles, AllDirs, NonEmptyDirs, Dirs;

			Context.FSAdapter = CurrentFSAdapter();
			// FullName is joined to both LocalPath and RemotePath below, so it serves as a path
			// relative to LocalPath. A non-zero enumeration result throws before anything is sent.
			Res = Context.FSAdapter.EnumDirectoryEntries(LocalPath, LocalMask, Recursive, out Entries);
			if (Res != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Res, LocalPath);

			if (CopyMode == TSBFileCopyMode.fcmMove)
				CopiedFiles = new TElStringList();
			else
				CopiedFiles = null;

			AllDirs = new TElStringList();
			NonEmptyDirs = new TElStringList();
			try
			{
				ErrorHappened = false;
				LastErrCode = 0;
				LastErrMsg = "";

				// With no matching entries and CopyEmptyDirs set, the remote root is still
				// created.
				if (Entries.Count == 0 && FCopyEmptyDirs)
				{
					Skip = false;
					Cancel = false;
					if (!DirExists(RemotePath))
						ConditionallyCreateRemoteDirectory(RemotePath, ref Skip, ref Cancel);
					if (Skip || Cancel)
						return;
				}

				// collecting directories
				for (i = 0; i < Entries.Count; i++)
				{
					// A trailing separator is appended to every directory name so that the prefix
					// tests below match only contents. For example, "a/" does not match
					// "ab/x.txt".
					if (Entries[i].FileType == TSBFileType.sftDirectory)
					{
						Entry = Entries[i].FullName;
						if (!SBStrUtils.__Global.StringEndsWith(Entry, new string(Context.FSAdapter.PathSeparator, 1))
							&& !SBStrUtils.__Global.StringEndsWith(Entry, new string(Context.FSAdapter.PathSeparator2, 1)))
							Entry += new string(Context.FSAdapter.PathSeparator, 1);
						AllDirs.Add(Entry);
					}
				}

				// A directory counts as non-empty when any enumerated entry starts with its name,
				// including subdirectory entries. A folder that holds only empty subfolders is
				// therefore kept.
				if (!CopyEmptyDirs)
				{
					for (i = 0; i < AllDirs.Count; i++)
					{
						for (j = 0; j < Entries.Count; j++)
						{
							if (SBStrUtils.__Global.StringIndexOf(Entries[j].FullName, AllDirs[i]) == 0)
							{
								NonEmptyDirs.Add(AllDirs[i]);
								break;
							}
						}
					}
				}

				if (FCopyEmptyDirs)
					Dirs = AllDirs;
				else
					Dirs = NonEmptyDirs;

				// creating remote directories
				for (i = 0; i < Dirs.Count; i++)
				{
					EntryName = Dirs[i];
					if (CaseConversion == TSBCaseConversion.ccLower)
						Entry = EntryName.ToLower();
					else if (CaseConversion == TSBCaseConversion.ccUpper)
						Entry = EntryName.ToUpper();
					else
						Entry = EntryName;

					if (!SBStrUtils.__Global.StringEndsWith(RemotePath, "/"))
						RemoteName = RemotePath + "/" + Entry;
					else
						RemoteName = RemotePath + Entry;
					// Local separators become '/' in remote names. With a '\' separator,
					// "sub\x.txt" becomes "sub/x.txt".
					if (Context.FSAdapter.PathSeparator != '/')
						RemoteName = SBStrUtils.__Global.StringReplace(RemoteName, new string(Context.FSAdapter.PathSeparator, 1), "/");

					Skip = false;
					Cancel = false;
					if (!DirExists(RemoteName))
						ConditionallyCreateRemoteDirectory(RemoteName, ref Skip, ref Cancel);
					// A cancel from the make-dir events returns at once, without the summary error
					// raised at the end.
					if (Cancel)
						return;

					// A skipped directory removes every entry and every later directory beneath
					// it. Nothing under it is uploaded or created. The removal changes Dirs, which
					// is AllDirs or NonEmptyDirs itself.
					if (Skip)
					{
						j = 0;
						while (j < Entries.Count)
						{
							if (EntryBelongsToDir(ref Context, Entries[j], EntryName))
								Entries.Remove(j);
							else
								j++;
						}

						j = i + 1;
						while (j < Dirs.Count)
						{
							if (NameBelongsToDir(ref Context, Dirs[j], EntryName))
								Dirs.RemoveAt(j);
							else
								j++;
						}
					}
				}

				// uploading files
				for (i = 0; i < Entries.Count; i++)
				{
					// Directories were handled above, so only files are uploaded here.
					if (Entries[i].FileType == TSBFileType.sftDirectory)
						continue;

					EntryName = Entries[i].FullName;
					if (CaseConversion == TSBCaseConversion.ccLower)
						Entry = EntryName.ToLower();
					else if (CaseConversion == TSBCaseConversion.ccUpper)
						Entry = EntryName.ToUpper();
					else
						Entry = EntryName;

					if (!SBStrUtils.__Global.StringEndsWith(RemotePath, "/"))
						RemoteName = RemotePath + "/" + Entry;
					else
						RemoteName = RemotePath + Entry;
					if (Context.FSAdapter.PathSeparator != '/')
						RemoteName = SBStrUtils.__Global.StringReplace(RemoteName, new string(Context.FSAdapter.PathSeparator, 1), "/");

					Skip = false;
					Cancel = false;

					// The local path is built from the original FullName, not the case-converted
					// one, so case conversion never affects which local file is read.
					if ((LocalPath != null ? LocalPath.Length : 0) > 0 && LocalPath[LocalPath.Length - 1] == Context.FSAdapter.PathSeparator)
						LocalFileName = LocalPath + EntryName;
					else
						LocalFileName = LocalPath + new string(Context.FSAdapter.PathSeparator, 1) + EntryName;

					DoFileOperation(TSBSftpFileOperation.sfoUploadFile, RemoteName, LocalFileName, ref Skip, ref Cancel);
					if (Cancel)
						return;
					if (!Skip)
					{
						LastOpFailed = false;
						try
						{
							InternalUploadFile(LocalFileName, RemoteName, Mode, -1, true);
						}
						catch (EElInternalMultipleFileOperationCancellationException E)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "UploadFiles", E);
							// Cancellation inside InternalUploadFile ends the whole upload
							// quietly. Already uploaded files in move mode are then not deleted.
							return;
						}
						catch (System.Exception E)
						{
							if (OperationErrorHandling == TSBOperationErrorHandling.oehException || SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;

							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "UploadFiles", E);

							LastOpFailed = true;
							ErrorHappened = true;
							LastErrMsg = E.Message;
							if (E is ESecureBlackboxError)
								LastErrCode = (E as ESecureBlackboxError).ErrorCode;
							else
								LastErrCode = -1;
						}
						Cancel = false;
						// A skip code from InternalUploadFile is reported as a failure with that
						// code, which also keeps the file out of the deletion lists.
						if (FErrorCode == 120837)
						{
							LastOpFailed = true;
							LastErrCode = FErrorCode;
						}
						if (LastOpFailed)
							DoFileOperationResult(TSBSftpFileOperation.sfoUploadFile, RemoteName, LocalPath + new string(Context.FSAdapter.PathSeparator, 1) + EntryName, LastErrCode, LastErrMsg, ref Cancel);
						else
							DoFileOperationResult(TSBSftpFileOperation.sfoUploadFile, RemoteName, LocalPath + new string(Context.FSAdapter.PathSeparator, 1) + EntryName, 0, "", ref Cancel);
						if (Cancel)
							return;

						if (!LastOpFailed)
						{
							if (CopyMode == TSBFileCopyMode.fcmMove)
							{
								CopiedFiles.Add(LocalPath + new string(Context.FSAdapter.PathSeparator, 1) + EntryName);
							}
							else if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
							{
								// Copy-and-delete removes the local file as soon as its upload
								// succeeded. Move waits until all files have been processed.
								PostTransferDeleteLocalFile(Context.FSAdapter, LocalPath + new string(Context.FSAdapter.PathSeparator, 1) + EntryName, ref ErrorHappened, ref LastOpFailed, ref LastErrCode, ref LastErrMsg, ref Skip, ref Cancel);
								if (Cancel) return;
							}
						}
					}
				} // for

				if (CopyMode == TSBFileCopyMode.fcmMove)
				{
					for (i = 0; i < CopiedFiles.Count; i++)
					{
						PostTransferDeleteLocalFile(Context.FSAdapter, CopiedFiles[i], ref ErrorHappened, ref LastOpFailed, ref LastErrCode, ref LastErrMsg, ref Skip, ref Cancel);
						if (Cancel) return;
					}
				}
			}
			finally
			{
				FreeObject(ref Entries);
				FreeObject(ref AllDirs);
				FreeObject(ref NonEmptyDirs);
				if (CopyMode == TSBFileCopyMode.fcmMove)
					FreeObject(ref CopiedFiles);
			}

			if (ErrorHappened && OperationErrorHandling != TSBOperationErrorHandling.oehIgnore)
				throw new EElSimpleSFTPClientError(LastErrCode, LastErrMsg, LastErrCode);
		}

		public void DownloadFile(string RemoteFileName, string LocalFileName)
		{
			DownloadFile(RemoteFileName, LocalFileName, TSBFileTransferMode.ftmOverwrite);
		}

		/// <summary>
		/// With SuppressAdditionalOperations set, the mode checks, the renaming and the file-time
		/// handling are left out. The local file is always created afresh, and the suppressed
		/// DownloadStream reads until an empty reply.
		/// </summary>
		public void DownloadFile(string RemoteFileName, string LocalFileName, bool SuppressAdditionalOperations)
		{
			System.IO.Stream S = null;
			if (!SuppressAdditionalOperations)
			{
				DownloadFile(RemoteFileName, LocalFileName, TSBFileTransferMode.ftmOverwrite);
			}
			else
			{
				string LocalPath;
				int LocalRes;
				TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
				FErrorCode = 0;

				LocalPath = FSAdapter.GetDirectoryName(FSAdapter.GetFullPath(LocalFileName));
				bool Skip, AbortOperation;
				if (!FSAdapter.DirectoryExists(LocalPath))
				{
					Skip = false;
					AbortOperation = false;
					ConditionallyCreateLocalDirectory(LocalPath, FSAdapter, ref Skip, ref AbortOperation);
					if (Skip)
						return;
					if (AbortOperation)
						return;
				}

				LocalRes = FSAdapter.GetFileStream(LocalFileName, LocalFileModeCreate, TSBFileShareMode.ssmDenyWrite, ref S);
				if (LocalRes != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, LocalFileName);

				long Offset = -1;
				try
				{
					try
					{
						DownloadStream(RemoteFileName, S, SuppressAdditionalOperations);
					}
					finally
					{
						Offset = S.Position;
						FreeObject(ref S);
					}
				}
				catch (System.Exception)
				{
					// Only an empty local file is deleted on failure. The exception is always
					// rethrown.
					if (FDeleteFailedDownloads && Offset == 0)
						FSAdapter.FileDelete(LocalFileName);
					throw;
				}
			}
		}

		public void DownloadFile(string RemoteFileName, string LocalFileName, TSBFileTransferMode Mode)
		{
			DownloadFile(RemoteFileName, LocalFileName, Mode, -1);
		}

		public void DownloadFile(string RemoteFileName, string LocalFileName, TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalDownloadFile(RemoteFileName, LocalFileName, Mode, RestartFrom, false);
		}

		public void UploadFile(string LocalFileName, string RemoteFileName)
		{
			UploadFile(LocalFileName, RemoteFileName, TSBFileTransferMode.ftmOverwrite);
		}

		/// <summary>
		/// With SuppressAdditionalOperations set, the local file is sent through the suppressed
		/// UploadStream: no mode checks, no directory creation, no time handling.
		/// </summary>
		public void UploadFile(string LocalFileName, string RemoteFileName, bool SuppressAdditionalOperations)
		{
			System.IO.Stream S = null;
			if (!SuppressAdditionalOperations)
			{
				UploadFile(LocalFileName, RemoteFileName, TSBFileTransferMode.ftmOverwrite);
			}
			else
			{
				int LocalRes;
				TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
				FErrorCode = 0;
				LocalRes = FSAdapter.GetFileStream(LocalFileName, LocalFileModeOpen, TSBFileShareMode.ssmDenyWrite, ref S);
				if (LocalRes != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(FSAdapter, LocalRes, LocalFileName);
				try
				{
					UploadStream(S, RemoteFileName, SuppressAdditionalOperations);
				}
				finally
				{
					FreeObject(ref S);
				}
			}
		}

		public void UploadFile(string LocalFileName, string RemoteFileName, TSBFileTransferMode Mode)
		{
			UploadFile(LocalFileName, RemoteFileName, Mode, -1);
		}

		public void UploadFile(string LocalFileName, string RemoteFileName, TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalUploadFile(LocalFileName, RemoteFileName, Mode, RestartFrom, false);
		}

		public void DownloadStream(string RemoteFileName, System.IO.Stream LocalStream, TSBFileTransferMode Mode)
		{
			DownloadStream(RemoteFileName, LocalStream, Mode, -1);
		}

		public void DownloadStream(string RemoteFileName, System.IO.Stream LocalStream, TSBFileTransferMode Mode, long RestartFrom)
		{
			byte[] Handle = SBUtils.__Global.EmptyArray();
			TElSftpFileAttributes Attributes;
			long Offset = 0;
			long Remaining;
			int SavedPipelineLength;
			bool SavedAutoAdjust;
			int TextFlag;
			bool NeedTransfer = true;
			long BlockLen;
			int BytesRead;
			bool SizeKnown = false;
			bool AbortTransfer;

			// Downloads into LocalStream. A stat first supplies the size, which is unknown when
			// missing, unreadable, or zero while TreatZeroSizeAsUndefined is set. Known sizes are
			// read in large blocks up to the size. Unknown sizes and text mode are read in smaller
			// blocks until an empty reply, with the pipeline length forced to 1 for that time.
			Remaining = -1;
			try
			{
				Attributes = new TElSftpFileAttributes();
				try
				{
					Attributes.IncludedAttributes = SftpAttrSize;
					RequestAttributes(RemoteFileName, true, Attributes);
					if ((SftpAttrSize & Attributes.IncludedAttributes) == SftpAttrSize)
					{
						// With TreatZeroSizeAsUndefined, a reported 0 leaves the size unknown, so
						// a server reporting 0 for a non-empty file is still read fully.
						if (Attributes.Size > 0 || !FTreatZeroSizeAsUndefined)
						{
							Remaining = Attributes.Size;
							SizeKnown = true;
						}
					}
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			catch (System.Exception E)
			{
				// Stat failures that the default handler lets pass leave the size unknown, and the
				// download still goes ahead.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
			}

			if (SizeKnown)
				FTotalDownloadSize = Remaining;
			else
				FTotalDownloadSize = -1;

			FErrorCode = 0;
			if (FASCIIMode)
				TextFlag = SftpOpenText;
			else
				TextFlag = 0;

			if (Mode == TSBFileTransferMode.ftmResume && TextFlag != 0)
				throw new EElSimpleSFTPClientError("Resume is not available with ASCII transfers");

			// Append moves the local stream to its end but reads the remote file from offset 0, so
			// the whole remote file is added after the local data.
			if (Mode == TSBFileTransferMode.ftmAppendToEnd)
			{
				LocalStream.Seek(0, System.IO.SeekOrigin.End);
			}
			else if (Mode == TSBFileTransferMode.ftmResume)
			{
				// Resume starts at RestartFrom or, by default, at the local length. Example: a
				// local 4000 bytes and a remote 10000 give offset 4000, the local stream at its
				// end, and a transfer because 4000 < 10000.
				if (RestartFrom != -1)
					Offset = RestartFrom;
				else
					Offset = LocalStream.Length;

				// An offset beyond the local data throws before any remote file is opened.
				if (Offset > LocalStream.Length)
					throw new EElSimpleSFTPClientError(120833, "Resume offset %d is too large", (int)Offset);

				if (RestartFrom != -1)
					LocalStream.Seek(RestartFrom, System.IO.SeekOrigin.Begin);
				else
					LocalStream.Seek(0, System.IO.SeekOrigin.End);

				if (SizeKnown)
					NeedTransfer = Offset < Remaining;
				else
					NeedTransfer = true;
			}

			if (NeedTransfer)
			{
				Handle = OpenFile(RemoteFileName, SftpOpenRead | TextFlag, null);
				// Text mode and unknown sizes need sequential reads. The pipeline is cut to 1 and
				// auto-adjust disabled, and both are restored in the finally block.
				if (FASCIIMode || !SizeKnown)
				{
					SavedPipelineLength = PipelineLength;
					SavedAutoAdjust = AutoAdjustTransferBlock;
					PipelineLength = 1;
					AutoAdjustTransferBlock = false;
				}
				else
				{
					SavedPipelineLength = 1;
					SavedAutoAdjust = AutoAdjustTransferBlock;
				}

				try
				{
					FDownloading = true;
					FDownloadStream = LocalStream;
					FCurrDownloadOffset = Offset;
					if (Handle != null && Handle.Length != 0)
					{
						AbortTransfer = false;
						// A zero-progress event fires before the first read, so a handler can
						// cancel before any data moves.
						DoProgress(FTotalDownloadSize, 0, ref AbortTransfer);
						if (AbortTransfer)
							throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");

						FCurOp = TElSftpOperation.soRead;
						if (TextFlag != SftpOpenText)
						{
							if (SizeKnown)
							{
								// Known-size binary reads ask for blocks of at most 33554432
								// bytes. Offset advances by the requested length, and received
								// data reaches the stream through HandleSftpData.
								while (Remaining > 0)
								{
									if (FDefaultTransferBlock == 0)
										BlockLen = SBUtils.__Global.Min(Remaining, 33554432);
									else
										BlockLen = FDefaultTransferBlock;

									// The lock is taken per block, so a keep-alive or another
									// thread may run between blocks.
									FSR.WaitToWrite();
									try
									{
										FCurOp = TElSftpOperation.soRead;
										FSFTPClient.ReadSync(Handle, Offset, null, 0, (int)BlockLen);
									}
									finally
									{
										FSR.Done();
									}
									Offset += BlockLen;
									Remaining -= BlockLen;
									FCurrDownloadOffset = Offset;
								}
							}
							else
							{
								// Unknown size: blocks of 65535 bytes are read until the server
								// returns 0 bytes.
								while (true)
								{
									if (FDefaultTransferBlock == 0)
										BlockLen = 65535;
									else
										BlockLen = FDefaultTransferBlock;

									FSR.WaitToWrite();
									try
									{
										FCurOp = TElSftpOperation.soRead;
										BytesRead = FSFTPClient.ReadSync(Handle, Offset, null, 0, (int)BlockLen);
									}
									finally
									{
										FSR.Done();
									}
									Offset += BytesRead;
									FCurrDownloadOffset = Offset;
									if (BytesRead == 0)
										break;
								}
							}
						}
						else
						{
							while (true)
							{
								// Text reads use blocks of at most 32768 bytes. Offsets advance by
								// LastReadCount instead of the returned count, so the two can
								// differ in text mode.
								if (FDefaultTransferBlock == 0)
									BlockLen = SizeKnown ? SBUtils.__Global.Min(Remaining, 32768) : 32768;
								else
									BlockLen = FDefaultTransferBlock;

								FSR.WaitToWrite();
								try
								{
									FCurOp = TElSftpOperation.soRead;
									BytesRead = FSFTPClient.ReadSync(Handle, Offset, null, 0, (int)BlockLen);
								}
								finally
								{
									FSR.Done();
								}
								Offset += FSFTPClient.LastReadCount;
								Remaining -= FSFTPClient.LastReadCount;
								FCurrDownloadOffset = Offset;
								if (BytesRead == 0)
									break;
							}
						}
					}
				}
				finally
				{
					FDownloading = false;
					// Pipeline settings are restored only in the two cases where they were
					// changed.
					if (FASCIIMode || !SizeKnown)
					{
						PipelineLength = SavedPipelineLength;
						AutoAdjustTransferBlock = SavedAutoAdjust;
					}
					if (Active && (!UseInternalSocket || FSocket.State == 4))
						CloseHandle(Handle);
				}
			}
		}

		public void DownloadStream(string RemoteFileName, System.IO.Stream LocalStream, bool SuppressAdditionalOperations)
		{
			byte[] Handle = SBUtils.__Global.EmptyArray();
			if (!SuppressAdditionalOperations)
			{
				DownloadStream(RemoteFileName, LocalStream, TSBFileTransferMode.ftmOverwrite, -1);
			}
			else
			{
				long Offset = 0;
				long Remaining = -1;
				int SavedPipelineLength;
				bool SavedAutoAdjust;
				int TextFlag;
				long BlockLen;
				int BytesRead;

				// The suppressed variant never asks for the size. The total is reported as -1, and
				// every read loop runs until an empty reply.
				FTotalDownloadSize = -1;
				FErrorCode = 0;
				if (FASCIIMode)
					TextFlag = SftpOpenText;
				else
					TextFlag = 0;

				Handle = OpenFile(RemoteFileName, SftpOpenRead | TextFlag, null);
				// Unlike the mode-based variant, this one always forces pipeline length 1 and no
				// auto-adjust, and restores both in the finally block.
				SavedPipelineLength = PipelineLength;
				SavedAutoAdjust = AutoAdjustTransferBlock;
				PipelineLength = 1;
				AutoAdjustTransferBlock = false;

				try
				{
					FDownloading = true;
					FDownloadStream = LocalStream;
					FCurrDownloadOffset = Offset;
					if (Handle != null && Handle.Length != 0)
					{
						bool AbortTransfer = false;
						DoProgress(FTotalDownloadSize, 0, ref AbortTransfer);
						if (AbortTransfer)
							throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");

						FCurOp = TElSftpOperation.soRead;
						if (TextFlag != SftpOpenText)
						{
							while (true)
							{
								if (FDefaultTransferBlock == 0)
									BlockLen = 65535;
								else
									BlockLen = FDefaultTransferBlock;

								FSR.WaitToWrite();
								try
								{
									FCurOp = TElSftpOperation.soRead;
									BytesRead = FSFTPClient.ReadSync(Handle, Offset, null, 0, (int)BlockLen);
								}
								finally
								{
									FSR.Done();
								}
								Offset += BytesRead;
								FCurrDownloadOffset = Offset;
								if (BytesRead == 0)
									break;
							}
						}
						else
						{
							while (true)
							{
								if (FDefaultTransferBlock == 0)
									BlockLen = 32768;
								else
									BlockLen = FDefaultTransferBlock;

								FSR.WaitToWrite();
								try
								{
									FCurOp = TElSftpOperation.soRead;
									BytesRead = FSFTPClient.ReadSync(Handle, Offset, null, 0, (int)BlockLen);
								}
								finally
								{
									FSR.Done();
								}
								Offset += FSFTPClient.LastReadCount;
								Remaining -= FSFTPClient.LastReadCount;
								FCurrDownloadOffset = Offset;
								if (BytesRead == 0)
									break;
							}
						}
					}
				}
				finally
				{
					FDownloading = false;
					PipelineLength = SavedPipelineLength;
					AutoAdjustTransferBlock = SavedAutoAdjust;
					if (Active && (!UseInternalSocket || FSocket.State == 4))
						CloseHandle(Handle);
				}
			}
		}

		public void UploadStream(System.IO.Stream LocalStream, string RemoteFileName, TSBFileTransferMode Mode)
		{
			UploadStream(LocalStream, RemoteFileName, Mode, -1);
		}

		public void UploadStream(System.IO.Stream LocalStream, string RemoteFileName, TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalUploadStream(LocalStream, RemoteFileName, Mode, RestartFrom, false);
		}

		public void UploadStream(System.IO.Stream LocalStream, string RemoteFileName, bool SuppressAdditionalOperations)
		{
			byte[] Handle = null;
			byte[] Buffer = null;
			if (!SuppressAdditionalOperations)
			{
				UploadStream(LocalStream, RemoteFileName, TSBFileTransferMode.ftmOverwrite, -1);
			}
			else
			{
				int BytesRead;
				long Offset;
				int BlockSize;
				if (FDefaultTransferBlock == 0)
					BlockSize = GetRealUploadBlockSize();
				else
					BlockSize = FDefaultTransferBlock;

				try
				{
					bool AbortTransfer;
					int Flags;
					if (FASCIIMode)
						Flags = SftpOpenWrite | SftpOpenCreate | SftpOpenTruncate | SftpOpenText;
					else
						Flags = SftpOpenWrite | SftpOpenCreate | SftpOpenTruncate;

					// The truncate flag is dropped only when UseTruncateFlagOnUpload is false,
					// without regard to any mode.
					if (!FUseTruncateFlagOnUpload)
						Flags &= ~SftpOpenTruncate;

					SBUtils.__Global.SetLength(ref Handle, 0);
					try
					{
						Handle = OpenFile(RemoteFileName, Flags, null);
					}
					catch (EElSFTPError E)
					{
						// A no-such-file status on open triggers removal of any existing entry and
						// a retry with the exclusive flag. Other errors propagate.
						if (E.ErrorCode == SftpNoSuchFile)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
								SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "UploadStream", E);

							if (FileExists(RemoteFileName))
								RemoveFile(RemoteFileName);

							Handle = OpenFile(RemoteFileName, Flags | SftpOpenExcl, null);
						}
						else
							throw;
					}

					FUploading = true;
					try
					{
						if (Handle != null && Handle.Length != 0)
						{
							FCurrUploadDelta = 0;
							// This variant always writes from remote offset 0 and reads the stream
							// from its current position.
							FCurrUploadOffset = 0;
							try
							{
								FTotalUploadSize = LocalStream.Length;
							}
							catch (System.Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
									throw;

								FTotalUploadSize = -1;
							}

							SBUtils.__Global.SetLength(ref Buffer, BlockSize);
							Offset = 0;

							AbortTransfer = false;
							DoProgress(FTotalUploadSize, 0, ref AbortTransfer);
							if (AbortTransfer)
								throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");

							while (true)
							{
								BytesRead = -1;
								try
								{
									BytesRead = LocalStream.Read(Buffer, 0, BlockSize);
								}
								catch (System.Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
										throw;

									BytesRead = 0;
								}

								if (BytesRead > 0)
								{
									Write(Handle, Offset, Buffer, 0, BytesRead);
									Offset += BytesRead;
									FCurrUploadOffset += BytesRead;
								}

								if ((FTotalUploadSize == -1 && BytesRead == 0) || FTotalUploadSize >= 0 && BytesRead == 0)
								{
									if (FASCIIMode)
										FinalizeTextWrite(Handle);
									break;
								}

								AbortTransfer = false;
								DoProgress(FTotalUploadSize, Offset, ref AbortTransfer);
								if (AbortTransfer)
									throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");
							}
						}
					}
					finally
					{
						FUploading = false;
						if (Active && (!UseInternalSocket || FSocket.State == 4))
							CloseHandle(Handle);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}
			}
		}

		public void MakeDirectory(string Path, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.MakeDirectorySync(Path, Attributes);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Creates Path and any missing parents. The trailing '/' is stripped, and the method stops
		/// when no final name component remains, as at the root. It then stats the path. When the
		/// path is missing, the parent is created first through recursion, then the directory
		/// itself.
		/// </summary>
		public void CreateDirectoryPath(string Path)
		{
			TElSftpFileAttributes Attributes;
			bool Exists = false;
			string DirPath;

			if (SBStrUtils.__Global.StringEndsWith(Path, "/"))
				DirPath = SBStrUtils.__Global.StringSubstring(Path, 0, (Path != null ? Path.Length : 0) - 1);
			else
				DirPath = Path;

			// An empty final component ends the recursion, for example at "/".
			if (SBStrUtils.__Global.SBExtractFileName(DirPath) == "")
				return;

			Attributes = new TElSftpFileAttributes();
			try
			{
				try
				{
					Attributes.IncludedAttributes = SftpAttrSize;
					RequestAttributes(DirPath, true, Attributes);
					Exists = true;
				}
				finally
				{
					FreeObject(ref Attributes);
				}
			}
			catch (EElSFTPError E)
			{
				// Both missing-file and missing-path statuses count as absent, so a missing parent
				// also leads to recursion. Other errors propagate.
				if (E.ErrorCode == SftpNoSuchFile || E.ErrorCode == SftpNoSuchPath)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTPClient", "SBSimpleSftp", "TElSimpleSFTPClient", "CreateDirectoryPath", E);
					Exists = false;
				}
				else
					throw;
			}

			if (!Exists)
			{
				CreateDirectoryPath(SBStrUtils.__Global.SBExtractFilePath(DirPath));
				MakeDirectory(DirPath, null);
			}
		}

		public override void Open()
		{
			// The license check runs before any connection work and throws when the required
			// package is not enabled.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(15))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

			// The command tunnel is detached from the tunnel list here. It is attached again only
			// when the indirect path runs.
			FCmdTunnel.TunnelList = null;
			// Direct mode attaches the subsystem tunnel. Forced indirect mode detaches it so no
			// subsystem channel is requested.
			if (!FForceIndirectOpen)
			{
				FTunnel.TunnelList = FTunnelList;
				FSFTPClient.Tunnel = FTunnel;
			}
			else
			{
				FTunnel.TunnelList = null;
				FSFTPClient.Tunnel = null;
			}

			OpenSocket();
			FErrorCode = 0;

			FSecChannelExitStatus = -1;
			FSecChannelExitSignal = "";
			FSecChannelExitMessage = "";

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "Open", "Socket connection established");

			FClient.Open();
			// The message loop is pumped until SSH negotiation finishes or FErrorCode becomes
			// non-zero. A false return throws.
			while (!FClient.Active && FErrorCode == 0)
			{
				if (!DoMessageLoop(false))
					throw new EElSimpleSFTPClientError(94209, "Connection closed by user");
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "Open", "SSH connection negotiated");

			if (FClient.Active)
			{
				if (!FForceIndirectOpen)
				{
					// In direct mode, waits for the subsystem channel to open or fail.
					while (!FOpened && FErrorCode == 0)
					{
						if (DoMessageLoop(false))
						{
							if (FOpened || FErrorCode != 0)
								break;
						}
						else
							throw new EElSimpleSFTPClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
					}
				}

				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "Open", "SFTP channel opened");

				if (FOpened && !FForceIndirectOpen)
				{
					FSR.WaitToWrite();
					try
					{
						FSFTPClient.Open();
					}
					finally
					{
						FSR.Done();
					}
				}
				else
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level > 0)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SFTP", "SBSimpleSFTP", "TElSimpleSFTPClient", "Open", "Could not open SFTP channel, falling back to the indirect approach (running SFTP binary as a command)");

					// The fallback runs when the indirect path is forced, or when FErrorCode is
					// 102 and DoTunnelOpenFailed allows it.
					if (FClient.Active && (FForceIndirectOpen || (FErrorCode == 102 && DoTunnelOpenFailed(FTunnel))))
						TryOpenSFTPConnectionIndirectly();
				}

				// Throws when neither path produced an active SFTP session. The SSH connection
				// itself may still be up.
				if (!FSFTPClient.Active)
					throw new EElSimpleSFTPClientError(FErrorCode, "Connection failed due to error %d", FErrorCode);
			}

			if (!FClient.Active)
				throw new EElSimpleSFTPClientError(FErrorCode, "Connection error %d", FErrorCode);
		}

		/// <summary>
		/// The timer is stopped first, and its errors go through the default handler. The silent
		/// and check flags apply only during base.Close and are reset in the finally block. The
		/// method then waits for any running keep-alive to finish.
		/// </summary>
		public override void Close(bool Silent = false)
		{
			try
			{
				if (FKeepAliveTimer.Enabled)
					FKeepAliveTimer.Enabled = false;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
			}

			FSocketSilentClose = Silent;
			FCheckActiveOnClose = true;
			try
			{
				base.Close(Silent);
			}
			finally
			{
				FSocketSilentClose = false;
				FCheckActiveOnClose = false;
			}

			WaitKeepAliveComplete();
		}

		/// <summary>
		/// Returns a handle that the caller must pass to CloseHandle.
		/// </summary>
		public byte[] OpenDirectory(string Path)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.OpenDirectorySync(Path);
			}
			finally
			{
				FSR.Done();
			}
		}

		public byte[] OpenFile(string Filename, int Modes, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.OpenFileSync(Filename, Modes, Attributes);
			}
			finally
			{
				FSR.Done();
			}
		}

		public byte[] OpenFile(string Filename, int Modes, int Access, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.OpenFileSync(Filename, Modes, Access, Attributes);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Goes straight to the SFTP client without taking FSR or updating FLastOpTick.
		/// </summary>
		public TElSftpStream OpenStream(string Filename, int Modes)
		{
			return FSFTPClient.OpenStream(Filename, Modes);
		}

		public void ReadDirectory(byte[] Handle, ArrayList Listing)
		{
			FSR.WaitToWrite();
			try
			{
				FCurOp = TElSftpOperation.soReadDirectory;
				FOpParams = Listing;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				// Each successful call delivers one batch through HandleDirectoryListing into
				// Listing, and a false return ends the loop. Listing therefore accumulates the
				// whole directory, dot entries included.
				while (FSFTPClient.ReadDirectorySync(Handle))
				{
				}
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// The same mask is used for files and directories.
		/// </summary>
		public void ReadDirectory(byte[] Handle, ArrayList Listing, string Mask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories)
		{
			ReadDirectory(Handle, Listing, Mask, Mask, CaseSensitive, IncludeFiles, IncludeDirectories);
		}

		/// <summary>
		/// Filters the whole directory with the same three mask forms as
		/// GetFilenamesMatchingTheMask, applied to files, directories or both according to the
		/// Include flags. Matching entries move into Listing, which then owns them, and the others
		/// are freed here. Dot entries pass if they match.
		/// </summary>
		public void ReadDirectory(byte[] Handle, ArrayList Listing, string Mask, string DirectoryMask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories)
		{
			ArrayList TmpList;
			int i, j;
			TElSftpFileInfo Info;
			bool Matches;
			TElStringList MaskList = null;
			TElStringTokenizer Tokenizer = null;
			string RegexMask = null;
			Regex Expression = null;
			string ExprMask = null;
			TElBuiltinExpressionEvaluator ExprEval = null;

			if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
			{
				ExprMask = SBStrUtils.__Global.StringSubstring(Mask, 5, (Mask != null ? Mask.Length : 0) - 5);
				ExprEval = new TElBuiltinExpressionEvaluator();
				ExprEval.Expression = ExprMask;
			}
			else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
			{
				RegexMask = SBStrUtils.__Global.StringSubstring(Mask, 6, (Mask != null ? Mask.Length : 0) - 6);
				Expression = new Regex(RegexMask);
				MaskList = null;
				Tokenizer = null;
			}
			else
			{
				RegexMask = "";
				Tokenizer = new TElStringTokenizer();
				Tokenizer.Delimiters = "|";
				Tokenizer.SourceString = Mask;
				MaskList = Tokenizer.GetAll();
			}

			try
			{
				TmpList = new ArrayList();
				try
				{
					ReadDirectory(Handle, TmpList);
					for (i = 0; i < TmpList.Count; i++)
					{
						Info = TmpList[i] as TElSftpFileInfo;
						// An entry of a type that is not included counts as not matching and is
						// freed.
						if ((!Info.Attributes.Directory && IncludeFiles) || (Info.Attributes.Directory && IncludeDirectories))
						{
							if (!SBStrUtils.__Global.StringIsEmpty(ExprMask))
							{
								ExprEval.Variables.Clear();
								ExprEval.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
								ExprEval.Variables.Add("FileName", Info.Name);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrSize))
									ExprEval.Variables.Add("FileSize", Info.Attributes.Size);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrCTime))
									ExprEval.Variables.Add("FileCTime", Info.Attributes.CTime);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrMTime))
									ExprEval.Variables.Add("FileMTime", Info.Attributes.MTime);

								Matches = (bool)ExprEval.ResultValue;
							}
							else if (!SBStrUtils.__Global.StringIsEmpty(RegexMask))
							{
								Matches = Expression.IsMatch(Info.Name);
							}
							else
							{
								Matches = false;
								for (j = 0; j < MaskList.Count; j++)
								{
									if (SBStrUtils.__Global.FilenameMatchesMask(Info.Name, MaskList[j], CaseSensitive))
									{
										Matches = true;
										break;
									}
								}
							}
						}
						else
							Matches = false;

						if (Matches)
							Listing.Add(Info);
						else
							FreeObject(ref Info);
					}
				}
				finally
				{
					FreeObject(ref TmpList);
				}
			}
			finally
			{
				FreeObject(ref Expression);
				FreeObject(ref ExprEval);
				FreeObject(ref Tokenizer);
				FreeObject(ref MaskList);
				SBUtils.__Global.ReleaseString(ref ExprMask);
				SBUtils.__Global.ReleaseString(ref RegexMask);
			}
		}

		/// <summary>
		/// Recursive filtering walks each subdirectory before testing the directory entry itself,
		/// so a folder's contents come before the folder in Listing. Every accepted entry gets its
		/// parent path with a trailing '/'.
		/// </summary>
		public void ReadDirectory(byte[] Handle, ArrayList Listing, string Mask, string DirectoryMask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories, bool Recursive, string Path)
		{
			ArrayList TmpList;
			int i, j;
			TElSftpFileInfo Info;
			bool Matches;
			TElStringList MaskList = null;
			TElStringTokenizer Tokenizer = null;
			string RegexMask = null;
			Regex Expression = null;
			string ExprMask = null;
			TElBuiltinExpressionEvaluator ExprEval = null;
			byte[] SubHandle;
			string SubPath;

			if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
			{
				ExprMask = SBStrUtils.__Global.StringSubstring(Mask, 5, (Mask != null ? Mask.Length : 0) - 5);
				ExprEval = new TElBuiltinExpressionEvaluator();
				ExprEval.Expression = ExprMask;
			}
			else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
			{
				RegexMask = SBStrUtils.__Global.StringSubstring(Mask, 6, (Mask != null ? Mask.Length : 0) - 6);
				Expression = new Regex(RegexMask);
				MaskList = null;
				Tokenizer = null;
			}
			else
			{
				RegexMask = "";
				Tokenizer = new TElStringTokenizer();
				Tokenizer.Delimiters = "|";
				Tokenizer.SourceString = Mask;
				MaskList = Tokenizer.GetAll();
			}

			try
			{
				TmpList = new ArrayList();
				try
				{
					ReadDirectory(Handle, TmpList);
					for (i = 0; i < TmpList.Count; i++)
					{
						Info = TmpList[i] as TElSftpFileInfo;
						if (Recursive && Info.Attributes.Directory && Info.Name != "." && Info.Name != "..")
						{
							// Joins paths without doubling the root slash: "/home" with "docs"
							// becomes "/home/docs", and "/" with "docs" becomes "/docs".
							if (Path != "/")
								SubPath = Path + "/" + Info.Name;
							else
								SubPath = Path + Info.Name;

							SubHandle = OpenDirectory(SubPath);
							try
							{
								// Each subdirectory handle is closed in a finally block, even when
								// the recursive read throws.
								ReadDirectory(SubHandle, Listing, Mask, DirectoryMask, CaseSensitive, IncludeFiles, IncludeDirectories, Recursive, SubPath);
							}
							finally
							{
								CloseHandle(SubHandle);
							}
						}

						if ((!Info.Attributes.Directory && IncludeFiles) || (Info.Attributes.Directory && IncludeDirectories))
						{
							if (!SBStrUtils.__Global.StringIsEmpty(ExprMask))
							{
								ExprEval.Variables.Clear();
								ExprEval.Variables.Add("CurrentTime", SBUtils.__Global.UTCNow());
								ExprEval.Variables.Add("FileName", Info.Name);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrSize))
									ExprEval.Variables.Add("FileSize", Info.Attributes.Size);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrCTime))
									ExprEval.Variables.Add("FileCTime", Info.Attributes.CTime);
								if (Info.Attributes.IsAttributeIncluded(SftpAttrMTime))
									ExprEval.Variables.Add("FileMTime", Info.Attributes.MTime);

								Matches = (bool)ExprEval.ResultValue;
							}
							else if (!SBStrUtils.__Global.StringIsEmpty(RegexMask))
							{
								Matches = Expression.IsMatch(Info.Name);
							}
							else
							{
								Matches = false;
								for (j = 0; j < MaskList.Count; j++)
								{
									if (SBStrUtils.__Global.FilenameMatchesMask(Info.Name, MaskList[j], CaseSensitive))
									{
										Matches = true;
										break;
									}
								}
							}
						}
						else
							Matches = false;

						if (Matches)
						{
							Info.Path = Path;
							if (Path != "/")
								Info.Path = Info.Path + "/";
							Listing.Add(Info);
						}
						else
							FreeObject(ref Info);
					}
				}
				finally
				{
					FreeObject(ref TmpList);
				}
			}
			finally
			{
				FreeObject(ref Expression);
				FreeObject(ref ExprEval);
				FreeObject(ref Tokenizer);
				FreeObject(ref MaskList);
				SBUtils.__Global.ReleaseString(ref ExprMask);
				SBUtils.__Global.ReleaseString(ref RegexMask);
			}
		}

		public void ListDirectory(string Path, ArrayList Listing)
		{
			// Listing must be non-null because entries are appended to it. The directory handle is
			// closed after reading, even when the read fails.
			if (Listing == null)
				throw new System.ArgumentException("Listing argument shouldn't be equal to null");

			byte[] DirHandle = OpenDirectory(Path);
			try
			{
				ReadDirectory(DirHandle, Listing);
			}
			finally
			{
				CloseHandle(DirHandle);
			}
		}

		public void ListDirectory(string Path, ArrayList Listing, bool Recursive)
		{
			if (Listing == null)
				throw new System.ArgumentException("Listing argument shouldn't be equal to null");

			int i;
			ArrayList TmpList;
			TElSftpFileInfo Info;
			string SubPath;
			byte[] DirHandle = null;
			try
			{
				DirHandle = OpenDirectory(Path);
				if (!Recursive)
				{
					ReadDirectory(DirHandle, Listing);
				}
				else
				{
					TmpList = new ArrayList();
					try
					{
						ReadDirectory(DirHandle, TmpList);
						for (i = 0; i < TmpList.Count; i++)
						{
							// Walks the tree in pre-order: each entry is added with its Path set,
							// and its subtree follows directly after it. Dot entries are dropped,
							// and the temporary list only holds entries that move to Listing.
							Info = TmpList[i] as TElSftpFileInfo;
							if (Info.Name == "." || Info.Name == "..")
								continue;

							Info.Path = Path;
							if (Path != "/")
								Info.Path = Info.Path + "/";
							Listing.Add(Info);

							if (Info.Attributes.Directory)
							{
								if (Path != "/")
									SubPath = Path + "/" + Info.Name;
								else
									SubPath = Path + Info.Name;
								ListDirectory(SubPath, Listing, true);
							}
						}
					}
					finally
					{
						FreeObject(ref TmpList);
					}
				}
			}
			finally
			{
				CloseHandle(DirHandle);
			}
		}

		public void ListDirectory(string Path, ArrayList Listing, string Mask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories)
		{
			if (Listing == null)
				throw new System.ArgumentException("Listing argument shouldn't be equal to null");

			byte[] DirHandle = OpenDirectory(Path);
			try
			{
				ReadDirectory(DirHandle, Listing, Mask, CaseSensitive, IncludeFiles, IncludeDirectories);
			}
			finally
			{
				CloseHandle(DirHandle);
			}
		}

		public void ListDirectory(string Path, ArrayList Listing, string Mask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories, bool Recursive)
		{
			if (Listing == null)
				throw new System.ArgumentException("Listing argument shouldn't be equal to null");

			byte[] DirHandle = OpenDirectory(Path);
			try
			{
				ReadDirectory(DirHandle, Listing, Mask, Mask, CaseSensitive, IncludeFiles, IncludeDirectories, Recursive, Path);
			}
			finally
			{
				CloseHandle(DirHandle);
			}
		}

		/// <summary>
		/// HandleDirectoryListing copies the first entry of the reply into Info during this call.
		/// </summary>
		public void ReadSymLink(string Path, TElSftpFileInfo Info)
		{
			FSR.WaitToWrite();
			try
			{
				FCurOp = TElSftpOperation.soReadSymLink;
				FOpParams = Info;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.ReadSymLinkSync(Path);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Reads at most Length bytes at Offset into Buffer and returns the count from the SFTP
		/// client.
		/// </summary>
		public int Read(byte[] Handle, long Offset, ref byte[] Buffer, int Length)
		{
			FSR.WaitToWrite();
			try
			{
				FCurOp = TElSftpOperation.soRead;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.ReadSync(Handle, Offset, Buffer, 0, Length);
			}
			finally
			{
				FSR.Done();
			}
		}

		public int Read(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			FSR.WaitToWrite();
			try
			{
				FCurOp = TElSftpOperation.soRead;
				FLastOpTick = SBUtils.__Global.GetTickCount();
				return FSFTPClient.ReadSync(Handle, Offset, Buffer, StartIndex, Count);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RemoveDirectory(string Path)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.RemoveDirectorySync(Path);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// An empty path returns at once. Recursive removal first deletes every file below the path
		/// with the "*" mask, then removes the now file-less folders depth first. Only the plain
		/// variant relies on the server alone.
		/// </summary>
		public void RemoveDirectory(string Path, bool Recursive)
		{
			if ((Path != null ? Path.Length : 0) == 0)
				return;

			if (Recursive)
			{
				string DirPath;
				if (Path[Path.Length - 1] != '/')
					DirPath = Path + "/";
				else
					DirPath = Path;

				RemoveFiles(DirPath, "*", false, true);
				RemoveDirectorySubtree(DirPath);
			}
			else
				RemoveDirectory(Path);
		}

		public void RemoveFile(string Filename)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.RemoveFileSync(Filename);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RemoveFiles(string Path, string Mask, bool CaseSensitive, bool Recursive)
		{
			if ((Path != null ? Path.Length : 0) == 0)
				return;

			TElStringList List = new TElStringList();
			try
			{
				// Matching happens before the lock is taken, because the listing calls take FSR
				// themselves. The collected paths are then deleted in one bulk request.
				GetFilenamesMatchingTheMask(Path, Mask, CaseSensitive, Recursive, List);
				FSR.WaitToWrite();
				try
				{
					FLastOpTick = SBUtils.__Global.GetTickCount();
					FSFTPClient.RemoveFilesSync(List);
				}
				finally
				{
					FSR.Done();
				}
			}
			finally
			{
				FreeObject(ref List);
			}
		}

		public void RemoveFiles(TElStringList List)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.RemoveFilesSync(List);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void RemoveFiles(string[] List)
		{
			int i;
			TElStringList Names = new TElStringList();
			try
			{
				// A null array deletes nothing, but an empty bulk request is still sent.
				if (List != null)
				{
					for (i = 0; i < List.Length; i++)
						Names.Add(List[i]);
				}
				RemoveFiles(Names);
			}
			finally
			{
				FreeObject(ref Names);
			}
		}

		public void RenameFile(string OldPath, string NewPath)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.RenameFileSync(OldPath, NewPath);
			}
			finally
			{
				FSR.Done();
			}
		}

		public string RequestAbsolutePath(string Path)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soRequestAbsolutePath;
				FSFTPClient.RequestAbsolutePathSync(Path);
			}
			finally
			{
				FSR.Done();
			}
			// Returns the path that HandleAbsolutePath stored during the call.
			return FOpStrParams;
		}

		public string RequestAbsolutePathEx(string Path, TSBSftpRealpathControl Control, TElStringList ComposePath)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soRequestAbsolutePath;
				FSFTPClient.RequestAbsolutePathExSync(Path, Control, ComposePath);
			}
			finally
			{
				FSR.Done();
			}
			return FOpStrParams;
		}

		public void RequestAttributes(string Path, bool FollowSymLinks, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soRequestAttributes;
				FOpParams = Attributes;
				// The attribute mask of the caller's object becomes the request mask, so only
				// those fields are asked for; a null object requests none.
				if (Attributes != null)
					FSFTPClient.ExtendedProperties.RequestAttributes = Attributes.IncludedAttributes;
				else
					FSFTPClient.ExtendedProperties.RequestAttributes = 0;
				FSFTPClient.RequestAttributesSync(Path, FollowSymLinks);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// The handle variant leaves the request mask as the last path-based call set it.
		/// </summary>
		public void RequestAttributes(byte[] Handle, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FCurOp = TElSftpOperation.soRequestAttributes;
				FOpParams = Attributes;
				FSFTPClient.RequestAttributesSync(Handle);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void SetAttributes(string Path, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.SetAttributesSync(Path, Attributes);
			}
			finally
			{
				FSR.Done();
			}
		}

		public void SetAttributesByHandle(byte[] Handle, TElSftpFileAttributes Attributes)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.SetAttributesByHandleSync(Handle, Attributes);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Sends Buffer at Offset in chunks of the upload block size. Example: 600000 bytes with a
		/// block of 261020 go out as 261020, 261020 and 77960. FCurrUploadDelta grows after each
		/// chunk for the progress callback, and the lock is released between chunks.
		/// </summary>
		public void Write(byte[] Handle, long Offset, byte[] Buffer)
		{
			int ChunkSize, BlockSize;
			byte[] Chunk = null;
			if (FDefaultTransferBlock == 0)
				BlockSize = GetRealUploadBlockSize();
			else
				BlockSize = FDefaultTransferBlock;

			FCurrUploadDelta = 0;
			int Position = 0;
			int Total = Buffer == null ? 0 : Buffer.Length;
			try
			{
				while (Position < Total)
				{
					ChunkSize = (int)SBUtils.__Global.Min((long)(Total - Position), (long)BlockSize);
					SBUtils.__Global.SetLength(ref Chunk, ChunkSize);
					SBUtils.__Global.SBMove(Buffer, Position, Chunk, 0, ChunkSize);
					FSR.WaitToWrite();
					try
					{
						// FWriteOpInProgress brackets each chunk and is cleared in the finally
						// block even when the write throws.
						FWriteOpInProgress = true;
						FLastOpTick = SBUtils.__Global.GetTickCount();
						FSFTPClient.WriteSync(Handle, Offset, Chunk);
					}
					finally
					{
						FWriteOpInProgress = false;
						FSR.Done();
					}
					Position += ChunkSize;
					Offset += ChunkSize;
					FCurrUploadDelta += ChunkSize;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Chunk);
			}
		}

		/// <summary>
		/// Same chunking as the other Write, starting at StartIndex and sending Count bytes.
		/// </summary>
		public void Write(byte[] Handle, long Offset, byte[] Buffer, int StartIndex, int Count)
		{
			byte[] Chunk = null;
			int Position, BlockSize;
			if (FDefaultTransferBlock == 0)
				BlockSize = GetRealUploadBlockSize();
			else
				BlockSize = FDefaultTransferBlock;

			FCurrUploadDelta = 0;
			Position = 0;
			try
			{
				while (Count > 0)
				{
					int ChunkSize = (int)SBUtils.__Global.Min((long)Count, (long)BlockSize);
					SBUtils.__Global.SetLength(ref Chunk, ChunkSize);
					SBUtils.__Global.SBMove(Buffer, StartIndex + Position, Chunk, 0, ChunkSize);
					FSR.WaitToWrite();
					try
					{
						FWriteOpInProgress = true;
						FLastOpTick = SBUtils.__Global.GetTickCount();
						FSFTPClient.WriteSync(Handle, Offset, Chunk);
					}
					finally
					{
						FWriteOpInProgress = false;
						FSR.Done();
					}
					Offset += ChunkSize;
					Position += ChunkSize;
					FCurrUploadDelta += ChunkSize;
					Count -= ChunkSize;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Chunk);
			}
		}

		public void FinalizeTextWrite(byte[] Handle)
		{
			FSFTPClient.FinalizeTextWriteSync(Handle);
		}

		/// <summary>
		/// Moves the handle's text position to LineNumber, under the lock.
		/// </summary>
		public void TextSeek(byte[] Handle, long LineNumber)
		{
			FSR.WaitToWrite();
			try
			{
				FLastOpTick = SBUtils.__Global.GetTickCount();
				FSFTPClient.TextSeekSync(Handle, LineNumber);
			}
			finally
			{
				FSR.Done();
			}
		}

		/// <summary>
		/// Output and error text are merged, and only the combined output is returned.
		/// </summary>
		public byte[] ExecuteSSHCommand(string Command)
		{
			byte[] StdErrData = null;
			byte[] Result = InternalExecuteCommand(Command, ref StdErrData, true);
			SBUtils.__Global.ReleaseArray(ref StdErrData);
			return Result;
		}

		public byte[] ExecuteSSHCommand(string Command, bool RedirectStdErr)
		{
			byte[] StdErrData = null;
			byte[] Result = InternalExecuteCommand(Command, ref StdErrData, RedirectStdErr);
			SBUtils.__Global.ReleaseArray(ref StdErrData);
			return Result;
		}

		/// <summary>
		/// Output and error text are kept apart here: StdErrData receives the error text, and
		/// stdout is the return value.
		/// </summary>
		public byte[] ExecuteSSHCommand(string Command, ref byte[] StdErrData)
		{
			return InternalExecuteCommand(Command, ref StdErrData, false);
		}

		public void ProcessServerInitiatedData()
		{
			// Runs only with the internal socket and when it reports data readable without
			// waiting. Server data can then be processed between calls.
			if (FDoUseInternalSocket && FSocket.CanReceive(0))
				FClient.DataAvailable();
		}

		// 
		// ---------------------------------------------------- Events and properties ---
		// 

		// Particular Events
		public event TSBProgressEvent OnProgress
		{
			// The event accessors combine and remove delegates on the backing fields. The internal
			// dispatchers test those fields for null before calling them.
			add
			{
				FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
			}
		} // event OnProgress

		public event TSBSftpFileOperationEvent OnFileOperation
		{
			add
			{
				FOnFileOperation = (TSBSftpFileOperationEvent)Delegate.Combine(FOnFileOperation, value);
			}
			remove
			{
				FOnFileOperation = (TSBSftpFileOperationEvent)Delegate.Remove(FOnFileOperation, value);
			}
		} // event OnFileOperation

		public event TSBSftpFileOperationResultEvent OnFileOperationResult
		{
			add
			{
				FOnFileOperationResult = (TSBSftpFileOperationResultEvent)Delegate.Combine(FOnFileOperationResult, value);
			}
			remove
			{
				FOnFileOperationResult = (TSBSftpFileOperationResultEvent)Delegate.Remove(FOnFileOperationResult, value);
			}
		} // event OnFileOperationResult

		public event TSBSftpBlockTransferPreparedEvent OnBlockTransferPrepared
		{
			add
			{
				FOnBlockTransferPrepared = (TSBSftpBlockTransferPreparedEvent)Delegate.Combine(FOnBlockTransferPrepared, value);
			}
			remove
			{
				FOnBlockTransferPrepared = (TSBSftpBlockTransferPreparedEvent)Delegate.Remove(FOnBlockTransferPrepared, value);
			}
		} // event OnBlockTransferPrepared

		public event TSBSftpTunnelOpenFailedEvent OnTunnelOpenFailed
		{
			add
			{
				FOnTunnelOpenFailed = (TSBSftpTunnelOpenFailedEvent)Delegate.Combine(FOnTunnelOpenFailed, value);
			}
			remove
			{
				FOnTunnelOpenFailed = (TSBSftpTunnelOpenFailedEvent)Delegate.Remove(FOnTunnelOpenFailed, value);
			}
		} // event OnTunnelOpenFailed

		public event TSBSftpSecondaryChannelEvent OnSecondaryChannelPrepared
		{
			add
			{
				FOnSecondaryChannelPrepared = (TSBSftpSecondaryChannelEvent)Delegate.Combine(FOnSecondaryChannelPrepared, value);
			}
			remove
			{
				FOnSecondaryChannelPrepared = (TSBSftpSecondaryChannelEvent)Delegate.Remove(FOnSecondaryChannelPrepared, value);
			}
		} // event OnSecondaryChannelPrepared

		public event TSBSftpSecondaryChannelEvent OnSecondaryChannelOpen
		{
			add
			{
				FOnSecondaryChannelOpen = (TSBSftpSecondaryChannelEvent)Delegate.Combine(FOnSecondaryChannelOpen, value);
			}
			remove
			{
				FOnSecondaryChannelOpen = (TSBSftpSecondaryChannelEvent)Delegate.Remove(FOnSecondaryChannelOpen, value);
			}
		} // event OnSecondaryChannelOpen

		public event TSBSftpSecondaryChannelErrorEvent OnSecondaryChannelError
		{
			add
			{
				FOnSecondaryChannelError = (TSBSftpSecondaryChannelErrorEvent)Delegate.Combine(FOnSecondaryChannelError, value);
			}
			remove
			{
				FOnSecondaryChannelError = (TSBSftpSecondaryChannelErrorEvent)Delegate.Remove(FOnSecondaryChannelError, value);
			}
		} // event OnSecondaryChannelError

		public event TSBSftpFileNameChangeNeededEvent OnFileNameChangeNeeded
		{
			add
			{
				FOnFileNameChangeNeeded = (TSBSftpFileNameChangeNeededEvent)Delegate.Combine(FOnFileNameChangeNeeded, value);
			}
			remove
			{
				FOnFileNameChangeNeeded = (TSBSftpFileNameChangeNeededEvent)Delegate.Remove(FOnFileNameChangeNeeded, value);
			}
		} // event OnFileNameChangeNeeded

		// Properties
		public int SftpBufferSize
		{
			get
			{
				return GetSftpBufferSize();
			}
			// Assignments are ignored while connected or when the value is not positive.
			set
			{
				SetSftpBufferSize(value);
			}
		} // property SftpBufferSize

		public short Version
		{
			get
			{
				return GetVersion();
			}
		} // property Version

		public short Versions
		{
			get
			{
				return GetVersions();
			}
			set
			{
				SetVersions(value);
			}
		} // property Versions

		public bool AutoAdjustTransferBlock
		{
			get
			{
				return GetAutoAdjustTransferBlock();
			}
			set
			{
				SetAutoAdjustTransferBlock(value);
			}
		} // property AutoAdjustTransferBlock

		public int PipelineLength
		{
			get
			{
				return GetPipelineLength();
			}
			set
			{
				SetPipelineLength(value);
			}
		} // property PipelineLength

		public int DownloadBlockSize
		{
			get
			{
				return GetDownloadBlockSize();
			}
			set
			{
				SetDownloadBlockSize(value);
			}
		} // property DownloadBlockSize

		public int UploadBlockSize
		{
			get
			{
				return GetUploadBlockSize();
			}
			set
			{
				SetUploadBlockSize(value);
			}
		} // property UploadBlockSize

		/// <summary>
		/// Zero lets transfers derive their block sizes. Any other value is used for every read and
		/// write block.
		/// </summary>
		public int DefaultTransferBlock
		{
			get
			{
				return FDefaultTransferBlock;
			}
			set
			{
				FDefaultTransferBlock = value;
			}
		} // property DefaultTransferBlock

		public bool UseUTF8
		{
			get
			{
				return GetUseUTF8();
			}
			set
			{
				SetUseUTF8(value);
			}
		} // property UseUTF8

		public bool UseUTF8OnV3
		{
			get
			{
				return GetUseUTF8OnV3();
			}
			set
			{
				SetUseUTF8OnV3(value);
			}
		} // property UseUTF8OnV3

		public string RemoteCharset
		{
			get
			{
				return GetRemoteCharset();
			}
			set
			{
				SetRemoteCharset(value);
			}
		} // property RemoteCharset

		public string LastSyncComment
		{
			get
			{
				return GetLastSyncComment();
			}
		} // property LastSyncComment

		public int LastSyncError
		{
			get
			{
				return GetLastSyncError();
			}
		} // property LastSyncError

		public byte[] NewLineConvention
		{
			get
			{
				return GetNewLineConvention();
			}
			set
			{
				SetNewLineConvention(value);
			}
		} // property NewLineConvention

		public byte[] LocalNewLineConvention
		{
			get
			{
				return GetLocalNewLineConvention();
			}
			set
			{
				SetLocalNewLineConvention(value);
			}
		} // property LocalNewLineConvention

		public TElSftpExtendedProperties ExtendedProperties
		{
			get
			{
				return GetExtendedProperties();
			}
		} // property ExtendedProperties

		public long TotalBytesSent
		{
			get
			{
				return GetTotalBytesSent();
			}
		} // property TotalBytesSent

		public long TotalBytesReceived
		{
			get
			{
				return GetTotalBytesReceived();
			}
		} // property TotalBytesReceived

		public TSBOperationErrorHandling OperationErrorHandling
		{
			get
			{
				return GetOperationErrorHandling();
			}
			set
			{
				SetOperationErrorHandling(value);
			}
		} // property OperationErrorHandling

		/// <summary>
		/// Setting the period also sets the timer interval, and enables the timer only for positive
		/// values.
		/// </summary>
		public long KeepAlivePeriod
		{
			get
			{
				return FKeepAlive;
			}
			set
			{
				SetKeepAliveTimeOut(value);
			}
		} // property KeepAlivePeriod

		public bool ThreadSafe
		{
			get
			{
				return FGetThreadSafe();
			}
			set
			{
				FSetThreadSafe(value);
			}
		} // property ThreadSafe

		public bool AdjustFileTimes
		{
			get
			{
				return FAdjustFileTimes;
			}
			set
			{
				FAdjustFileTimes = value;
			}
		} // property AdjustFileTimes

		public bool PreserveExistingFileTimes
		{
			get
			{
				return FPreserveExistingFileTimes;
			}
			set
			{
				FPreserveExistingFileTimes = value;
			}
		} // property PreserveExistingFileTimes

		public bool UseTruncateFlagOnUpload
		{
			get
			{
				return FUseTruncateFlagOnUpload;
			}
			set
			{
				FUseTruncateFlagOnUpload = value;
			}
		} // property UseTruncateFlagOnUpload

		public bool TreatZeroSizeAsUndefined
		{
			get
			{
				return FTreatZeroSizeAsUndefined;
			}
			set
			{
				FTreatZeroSizeAsUndefined = value;
			}
		} // property TreatZeroSizeAsUndefined

		public TElStringList SFTPServerExecutableLocations
		{
			get
			{
				return FSFTPServerExecutableLocations;
			}
		} // property SFTPServerExecutableLocations

		public int SecondaryChannelExitStatus
		{
			get
			{
				return FSecChannelExitStatus;
			}
		} // property SecondaryChannelExitStatus

		public string SecondaryChannelExitSignal
		{
			get
			{
				return FSecChannelExitSignal;
			}
		} // property SecondaryChannelExitSignal

		public string SecondaryChannelExitMessage
		{
			get
			{
				return FSecChannelExitMessage;
			}
		} // property SecondaryChannelExitMessage

		// Additional properties
		public TSBSftpExtendedAttribute[] SFTPExt
		{
			get
			{
				return FSFTPExt;
			}
			set
			{
				FSFTPExt = value;
			}
		} // property SFTPExt

		public bool ASCIIMode
		{
			get
			{
				return FASCIIMode;
			}
			set
			{
				FASCIIMode = value;
			}
		} // property ASCIIMode

		/// <summary>
		/// The getter returns null while the default disk adapter is in use, even though transfers
		/// still run through that adapter.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);

			}
		} // property FileSystemAdapter

		public bool CopyEmptyDirs
		{
			get
			{
				return FCopyEmptyDirs;
			}
			set
			{
				FCopyEmptyDirs = value;
			}
		} // property CopyEmptyDirs

		public bool DeleteFailedDownloads
		{
			get
			{
				return FDeleteFailedDownloads;
			}
			set
			{
				FDeleteFailedDownloads = value;
			}
		} // property DeleteFailedDownloads

		// More properties
		public bool EarlyIdString
		{
			get
			{
				return GetEarlyIdString();
			}
			set
			{
				SetEarlyIdString(value);
			}
		} // property EarlyIdString

		/// <summary>
		/// Read by Open, so it must be set before connecting.
		/// </summary>
		public bool ForceIndirectOpen
		{
			get
			{
				return FForceIndirectOpen;
			}
			set
			{
				FForceIndirectOpen = value;
			}
		} // property ForceIndirectOpen

		/// <summary>
		/// Address and Port are passed to the base setters.
		/// </summary>
		public override string Address
		{
			get
			{
				return FAddress;
			}
			set
			{
				SetAddress(value);

			}
		} // property Address

		public override int Port
		{
			get
			{
				return FPort;
			}
			set
			{
				SetPortValue(value);

			}
		} // property Port

		// 
		// ------------------------------------------------ Routines for recursive transfer ---
		// 
		private struct UploadContext
		{
			/// <summary>
			/// Carries the adapter into the static helpers that test whether an entry lies under a
			/// directory.
			/// </summary>
			public TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter;
		} // UploadContext

		private static bool EntryBelongsToDir(ref UploadContext Context, TElVFSEntryInformation Entry, string DirName)
		{
			string TmpFileName;

			TmpFileName = Entry.FullName;
			// Directory entries get a trailing separator before the prefix test. For example,
			// directory "a" becomes "a/" and so belongs to the skipped directory "a/" itself.
			if (Entry.FileType == TSBFileType.sftDirectory
				&& !SBStrUtils.__Global.StringEndsWith(Entry.FullName, new string(Context.FSAdapter.PathSeparator, 1))
				&& !SBStrUtils.__Global.StringEndsWith(Entry.FullName, new string(Context.FSAdapter.PathSeparator2, 1)))
				TmpFileName += new string(Context.FSAdapter.PathSeparator, 1);

			return SBStrUtils.__Global.StringIndexOf(TmpFileName, DirName) == 0;
		}

		/// <summary>
		/// A plain prefix test. DirName carries a trailing separator, so "a/" matches "a/b/" but
		/// not "ab/".
		/// </summary>
		private static bool NameBelongsToDir(ref UploadContext Context, string EntryName, string DirName)
		{
			return SBStrUtils.__Global.StringIndexOf(EntryName, DirName) == 0;
		}

		// a listing entry must name a single item inside the listed folder
		private static bool IsSingleEntryName(string Name, TElSimpleSFTPClientCustomFileSystemAdapter FSAdapter)
		{
			// Rejects null, empty and dot names, and any name containing '/' or either local
			// separator. Every accepted name is therefore a single item directly inside the target
			// folder.
			if (string.IsNullOrEmpty(Name) || Name == "." || Name == "..")
				return false;
			return Name.IndexOf('/') < 0
				&& Name.IndexOf(FSAdapter.PathSeparator) < 0
				&& Name.IndexOf(FSAdapter.PathSeparator2) < 0;
		}
	}// TElSimpleSFTPClient
	#endregion
}
