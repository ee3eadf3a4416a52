using System;
using System.IO;
using SBBaseClasses;
using SBSocket;
using SBSSHCommon;
using SBSftpCommon;
using SBSftpServer;
using SBCustomFSAdapter;
using SBSimpleSSHServer;
using SBStringList;

namespace SBSimpleSFTPServer
{
	/// <summary>
	/// State of one open file of the built-in handling (Action 1): the stream the adapter opened.
	/// </summary>
	public class TElSimpleSFTPFileState : TElSFTPOperationState
	{
		protected internal Stream FStream;
		protected internal TElSimpleSSHsftpSearchRec FSearchRec;

		public override void Destroy()
		{
			if (FStream != null)
			{
				FStream.Dispose();
				FStream = null;
			}
			if (FSearchRec != null)
			{
				FSearchRec.Destroy();
				FSearchRec = null;
			}
			base.Destroy();
		}
	}

	/// <summary>
	/// A session of TElSimpleSFTPServer: the "sftp" subsystem runs a TElSFTPServer (OnGetServerObject
	/// may supply it) over the channel. Every file operation is reported with this thread as Sender:
	/// the Before* event chooses the action (1 auto: done on the server's FileSystemAdapter under
	/// SFTPBaseDir or the user's BasePath; 2 custom: the operation's event does it; 3 abort: refused
	/// with "permission denied"), then the *Result event may still change the outcome. Handles of
	/// open files and searches are TElSFTPOperationState objects whose Handle string the simple
	/// events carry.
	/// </summary>
	public class TElSimpleSFTPServerSessionThread : TElSimpleSSHServerSessionThread
	{
		public const int ActionAuto = 1;
		public const int ActionCustom = 2;
		public const int ActionAbort = 3;

		protected internal TElSimpleSFTPServer FSFTPServer;
		protected internal TElSFTPServer FSFTP;
		protected internal TElSSHTunnelConnection FSFTPConnection;
		protected internal string FRemainingAuthTypes;
		protected internal byte[] FChanBuf = new byte[0];
		protected internal int FChanStart;
		protected internal int FChanLen;
		protected internal int FLastHandle;

		public TElSimpleSFTPServerSessionThread() : base()
		{
			FRemainingAuthTypes = SBSimpleSFTPServer.__Global.DefaultRemainingAuthTypes;
		}

		protected internal override void Setup(TElSimpleSSHServer Owner, TElSocket Socket, long SessionId)
		{
			base.Setup(Owner, Socket, SessionId);
			if (FSFTPServer.AllowSftp)
				FSSHServer.AllowedSubsystems.Add("sftp");
		}

		protected internal override void DoOpenSubsystem(TElSSHTunnelConnection Connection, string Subsystem)
		{
			if (Subsystem != "sftp" || !FSFTPServer.AllowSftp || FSFTP != null)
			{
				base.DoOpenSubsystem(Connection, Subsystem);
				return;
			}
			TElSFTPServer S = null;
			if (FSFTPServer.FOnGetServerObject != null)
				FSFTPServer.FOnGetServerObject(this, ref S);
			if (S == null)
				S = new TElSFTPServer(null);
			FSFTP = S;
			FSFTPConnection = Connection;
			S.Versions = FSFTPServer.Versions;
			S.UseUTF8 = FSFTPServer.UseUTF8;
			if (!String.IsNullOrEmpty(FSFTPServer.FilenameCharset))
				S.FilenameCharset = FSFTPServer.FilenameCharset;
			Connection.ExternalDataWindowMgmt = FSFTPServer.AsyncDataWindowManagement;
			S.OnSend += (object Sender, byte[] Buffer, int Offset, int Size) =>
			{
				if (FSFTPServer.FOnSFTPSend != null)
					FSFTPServer.FOnSFTPSend(this, Buffer, Offset, Size);
				Connection.SendData(Buffer, Offset, Size);
			};
			S.OnReceive += new TElSFTPServerReceiveEvent(SFTPReceive);
			Connection.OnData += new TSSHDataEvent(ChannelData);
			Connection.OnClose += (object Sender, TSSHCloseType CloseType) => { if (FSFTP != null && FSFTP.Active) FSFTP.Close(); };
			S.OnOpen += (object Sender) => { if (FSFTPServer.FOnSFTPOpen != null) FSFTPServer.FOnSFTPOpen(this); };
			S.OnClose += (object Sender) => { if (FSFTPServer.FOnSFTPClose != null) FSFTPServer.FOnSFTPClose(this); };
			S.OnError += (object Sender, int ErrorCode, string Comment) => { if (FSFTPServer.FOnSFTPError != null) FSFTPServer.FOnSFTPError(this, ErrorCode, Comment); };
			S.OnOpenFile += new TElSFTPServerOpenFileEvent(DoSFTPOpenFile);
			S.OnCloseHandle += new TElSFTPServerCloseHandleEvent(DoSFTPCloseHandle);
			S.OnReadFile += new TElSFTPServerReadEvent(DoSFTPRead);
			S.OnWriteFile += new TElSFTPServerWriteEvent(DoSFTPWrite);
			S.OnFindFirst += new TElSFTPServerFindFirstEvent(DoSFTPFindFirst);
			S.OnFindNext += new TElSFTPServerFindNextEvent(DoSFTPFindNext);
			S.OnFindClose += new TElSFTPServerFindCloseEvent(DoSFTPFindClose);
			S.OnRequestAttributes += new TElSFTPServerRequestAttributesEvent(DoSFTPRequestAttributes);
			S.OnRequestAttributes2 += new TElSFTPServerRequestAttributes2Event(DoSFTPRequestAttributes2);
			S.OnSetAttributes += new TElSFTPServerSetAttributesEvent(DoSFTPSetAttributes);
			S.OnCreateDirectory += new TElSFTPServerCreateDirectoryEvent(DoSFTPCreateDirectory);
			S.OnRemove += new TElSFTPServerRemoveEvent(DoSFTPRemove);
			S.OnRenameFile += new TElSFTPServerRenameFileEvent(DoSFTPRenameFile);
			S.OnCopyRemoteFile += new TElSFTPServerCopyRemoteFileEvent(DoSFTPCopyRemoteFile);
			S.OnRequestAbsolutePath += new TElSFTPServerRequestAbsolutePathEvent(DoSFTPRequestAbsolutePath);
			S.OnRequestHomeDirectory += new TElSFTPServerRequestHomeDirectoryEvent(DoSFTPRequestHomeDirectory);
			// events with no built-in handling: the server's handler with this thread as Sender,
			// open-file data as the handler's own UserData
			S.OnSetAttributes2 += (object Sender, object Data, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPSetAttributes2, ref ErrorCode)) FSFTPServer.FOnSFTPSetAttributes2(this, UserDataOf(Data), Attributes, ref ErrorCode, ref Comment); };
			S.OnBlock += (object Sender, object Data, long Offset, long Length, int LockMask, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPBlock, ref ErrorCode)) FSFTPServer.FOnSFTPBlock(this, UserDataOf(Data), Offset, Length, LockMask, ref ErrorCode, ref Comment); };
			S.OnUnblock += (object Sender, object Data, long Offset, long Length, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPUnblock, ref ErrorCode)) FSFTPServer.FOnSFTPUnblock(this, UserDataOf(Data), Offset, Length, ref ErrorCode, ref Comment); };
			S.OnTextSeek += (object Sender, object Data, long LineNumber, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPTextSeek, ref ErrorCode)) FSFTPServer.FOnSFTPTextSeek(this, UserDataOf(Data), LineNumber, ref ErrorCode, ref Comment); };
			S.OnCreateHardLink += (object Sender, string NewLinkPath, string ExistingPath, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPCreateHardLink, ref ErrorCode)) FSFTPServer.FOnSFTPCreateHardLink(this, NewLinkPath, ExistingPath, ref ErrorCode, ref Comment); };
			S.OnCreateSymLink += (object Sender, string LinkPath, string TargetPath, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPCreateSymLink, ref ErrorCode)) FSFTPServer.FOnSFTPCreateSymLink(this, LinkPath, TargetPath, ref ErrorCode, ref Comment); };
			S.OnReadSymLink += (object Sender, string Path, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPReadSymLink, ref ErrorCode)) FSFTPServer.FOnSFTPReadSymLink(this, Path, Info, ref ErrorCode, ref Comment); };
			S.OnExtendedRequest += (object Sender, string Request, byte[] Buffer, int BufferOffset, int Size, Stream Response, ref int ErrorCode, ref string Comment) =>
			{ if (Custom(FSFTPServer.FOnSFTPExtendedRequest, ref ErrorCode)) FSFTPServer.FOnSFTPExtendedRequest(this, Request, Buffer, BufferOffset, Size, Response, ref ErrorCode, ref Comment); };
			S.OnVersionChange += (object Sender, short Version) => { if (FSFTPServer.FOnSFTPVersionChange != null) FSFTPServer.FOnSFTPVersionChange(this, Version); };
			S.OnSendVendorID += (object Sender, TElSftpVendorIDExtension VendorID, out bool Send) =>
			{ Send = true; if (FSFTPServer.FOnSFTPSendVendorID != null) FSFTPServer.FOnSFTPSendVendorID(this, VendorID, out Send); };
			S.OnRequestFileHash += (object Sender, TElSftpCheckFileExtension Extension, TElSftpCheckFileReply Reply, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPRequestFileHash, ref ErrCode)) FSFTPServer.FOnSFTPRequestFileHash(this, Extension, Reply, ref ErrCode, ref ErrComment); };
			S.OnRequestFileHashByHandle += (object Sender, object Data, TElSftpCheckFileExtension Extension, TElSftpCheckFileReply Reply, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPRequestFileHashByHandle, ref ErrCode)) FSFTPServer.FOnSFTPRequestFileHashByHandle(this, UserDataOf(Data), Extension, Reply, ref ErrCode, ref ErrComment); };
			S.OnRequestAvailableSpace += (object Sender, string Path, TElSftpSpaceAvailableReply Reply, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPRequestAvailableSpace, ref ErrCode)) FSFTPServer.FOnSFTPRequestAvailableSpace(this, Path, Reply, ref ErrCode, ref ErrComment); };
			S.OnRequestStatVFS += (object Sender, string Path, TElSftpStatVFSReply Reply, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPRequestStatVFS, ref ErrCode)) FSFTPServer.FOnSFTPRequestStatVFS(this, Path, Reply, ref ErrCode, ref ErrComment); };
			S.OnCopyRemoteData += (object Sender, object ReadFromData, long ReadFromOffset, object WriteToData, long WriteToOffset, long DataLength, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPCopyRemoteData, ref ErrCode)) FSFTPServer.FOnSFTPCopyRemoteData(this, UserDataOf(ReadFromData), ReadFromOffset, UserDataOf(WriteToData), WriteToOffset, DataLength, ref ErrCode, ref ErrComment); };
			S.OnMakeTempFolder += (object Sender, ref string Path, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPMakeTempFolder, ref ErrCode)) FSFTPServer.FOnSFTPMakeTempFolder(this, ref Path, ref ErrCode, ref ErrComment); };
			S.OnRequestTempFolder += (object Sender, ref string Path, ref int ErrCode, ref string ErrComment) =>
			{ if (Custom(FSFTPServer.FOnSFTPRequestTempFolder, ref ErrCode)) FSFTPServer.FOnSFTPRequestTempFolder(this, ref Path, ref ErrCode, ref ErrComment); };
			S.Open();
		}

		/// <summary>
		/// A handler-only operation: with no handler it is answered "operation unsupported".
		/// </summary>
		protected internal static bool Custom(Delegate Handler, ref int ErrorCode)
		{
			if (Handler != null)
				return true;
			ErrorCode = SBSftpCommon.__Global.SSH_FX_OP_UNSUPPORTED;
			return false;
		}

		protected internal static object UserDataOf(object Data)
		{
			TElSFTPOperationState st = Data as TElSFTPOperationState;
			return st != null ? st.UserData : Data;
		}

		/// <summary>Channel data: buffered, then every whole SFTP packet goes to the server.</summary>
		protected internal void ChannelData(object Sender, byte[] Buffer)
		{
			if (Buffer == null || Buffer.Length == 0)
				return;
			int Pending = FChanLen - FChanStart;
			byte[] Joined = new byte[Pending + Buffer.Length];
			Array.Copy(FChanBuf, FChanStart, Joined, 0, Pending);
			Array.Copy(Buffer, 0, Joined, Pending, Buffer.Length);
			FChanBuf = Joined;
			FChanStart = 0;
			FChanLen = Joined.Length;
			while (FSFTP != null && FChanLen - FChanStart >= 4)
			{
				uint Len = (uint)(FChanBuf[FChanStart] << 24 | FChanBuf[FChanStart + 1] << 16 | FChanBuf[FChanStart + 2] << 8 | FChanBuf[FChanStart + 3]);
				// a length the server refuses is handed on at once, so it reports the error
				if (Len >= 1 && Len <= 132072 && FChanLen - FChanStart - 4 < Len)
					break;
				int Before = FChanStart;
				FSFTP.DataAvailable();
				if (FChanStart == Before)
					break;
			}
		}

		protected internal void SFTPReceive(object Sender, ref byte[] Buffer, int MaxSize, ref int Written)
		{
			Written = Math.Min(MaxSize, FChanLen - FChanStart);
			if (Written > 0)
			{
				Array.Copy(FChanBuf, FChanStart, Buffer, 0, Written);
				FChanStart += Written;
			}
			// the handler sees (and may change) what the server is about to read
			if (FSFTPServer.FOnSFTPReceive != null)
				FSFTPServer.FOnSFTPReceive(this, ref Buffer, MaxSize, ref Written);
		}

		protected internal TElCustomFileSystemAdapter Adapter
		{
			get { return FSFTPServer.FileSystemAdapter; }
		}

		/// <summary>
		/// Root of the session's files: the authenticated user's BasePath, else SFTPBaseDir.
		/// </summary>
		protected internal string RootDir()
		{
			string Root = null;
			SBSSHCommon.TElSSHUser U = FSSHServer != null && FSSHServer.Username != null ? FOwner.Users.FindSSHUser(FSSHServer.Username) : null;
			if (U != null && !String.IsNullOrEmpty(U.BasePath))
				Root = U.BasePath;
			else
				Root = FSFTPServer.SFTPBaseDir;
			return Root == null ? "" : Root.TrimEnd('/', '\\');
		}

		/// <summary>
		/// The client's path as an absolute '/' path with "." and ".." resolved; ".." never goes
		/// above "/".
		/// </summary>
		public static string NormalizePath(string Path)
		{
			System.Collections.Generic.List<string> Parts = new System.Collections.Generic.List<string>();
			foreach (string p in (Path ?? "").Replace('\\', '/').Split('/'))
			{
				if (p.Length == 0 || p == ".")
					continue;
				if (p == "..")
				{
					if (Parts.Count > 0)
						Parts.RemoveAt(Parts.Count - 1);
				}
				else
					Parts.Add(p);
			}
			return "/" + String.Join("/", Parts);
		}

		protected internal string LocalPath(string Path)
		{
			string p = NormalizePath(Path);
			string Root = RootDir();
			return Root.Length == 0 ? p : (p == "/" ? Root : Root + p);
		}

		/// <summary>The SFTP status of an adapter result (0 stays 0).</summary>
		protected internal static int StatusOf(int AdapterResult)
		{
			if (AdapterResult == 0)
				return SBSftpCommon.__Global.SSH_FX_OK;
			if (AdapterResult == SBCustomFSAdapter.__Global.SB_VFS_ERROR_FILE_NOT_FOUND || AdapterResult == SBCustomFSAdapter.__Global.SB_VFS_ERROR_PATH_NOT_FOUND)
				return SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
			if (AdapterResult == SBCustomFSAdapter.__Global.SB_VFS_ERROR_ACCESS_DENIED || AdapterResult == SBCustomFSAdapter.__Global.SB_VFS_ERROR_WRITE_PROTECT)
				return SBSftpCommon.__Global.SSH_FX_PERMISSION_DENIED;
			return SBSftpCommon.__Global.SSH_FX_FAILURE;
		}

		/// <summary>
		/// Whether the built-in handling may go on: an adapter is set, and writes are refused on a
		/// ReadOnly server.
		/// </summary>
		protected internal bool AutoAllowed(bool Writes, ref int ErrorCode, ref string Comment)
		{
			if (Adapter == null)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_OP_UNSUPPORTED;
				Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
				return false;
			}
			if (Writes && FSFTPServer.ReadOnly)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_PERMISSION_DENIED;
				Comment = SBSimpleSFTPServer.__Global.SPermissionDenied;
				return false;
			}
			return true;
		}

		protected internal static void Denied(ref int ErrorCode, ref string Comment)
		{
			ErrorCode = SBSftpCommon.__Global.SSH_FX_PERMISSION_DENIED;
			Comment = SBSimpleSFTPServer.__Global.SPermissionDenied;
		}

		protected internal string NewHandle()
		{
			return (++FLastHandle).ToString();
		}

		/// <summary>Attributes of an adapter entry: size, times, directory or file.</summary>
		protected internal void FillAttributes(TElVFSEntryInformation Info, TElSftpFileAttributes Attributes)
		{
			bool Dir = Info.FileType == TSBFileType.sftDirectory;
			Attributes.Directory = Dir;
			Attributes.FileType = Dir ? TSBSftpFileType.ftDirectory : TSBSftpFileType.ftFile;
			Attributes.Size = Dir ? 0 : Info.Size;
			Attributes.MTime = Info.DateModified;
			Attributes.ATime = Info.DateAccessed;
			Attributes.CTime = Info.DateCreated;
			Attributes.UserRead = true;
			Attributes.UserWrite = !FSFTPServer.ReadOnly;
			Attributes.UserExecute = Dir;
			Attributes.GroupRead = true;
			Attributes.OtherRead = true;
			Attributes.Owner = System.Text.Encoding.UTF8.GetBytes(FSFTPServer.DefaultOwnerUsername ?? "");
			Attributes.Group = System.Text.Encoding.UTF8.GetBytes(FSFTPServer.DefaultOwnerGroup ?? "");
			Attributes.IncludedAttributes = SBSftpCommon.__Global.saSize | SBSftpCommon.__Global.saMTime | 2 | 4 | 32 | 64 | 256;
		}

		protected internal void FillInfo(TElVFSEntryInformation Info, TElSftpFileInfo FileInfo)
		{
			FileInfo.Name = Info.Name;
			FileInfo.LongName = (Info.FileType == TSBFileType.sftDirectory ? "d" : "-") + "rw-r--r-- 1 " +
				FSFTPServer.DefaultOwnerUsername + " " + FSFTPServer.DefaultOwnerGroup + " " + Info.Size.ToString() + " " +
				Info.DateModified.ToString("MMM dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " " + Info.Name;
			FillAttributes(Info, FileInfo.Attributes);
		}

		/// <summary>
		/// Adapter open mode (read 1, write 2, create-truncate 4, append 8, open-or-create 16) of the
		/// SFTP open modes (read 1, write 2, append 4, create 8, truncate 16, exclusive 32,
		/// open-or-create 128).
		/// </summary>
		protected internal static uint AdapterOpenMode(int Modes, bool Exists)
		{
			bool Write = (Modes & (2 | 4 | 8 | 16 | 128)) != 0;
			if (!Write)
				return 1;
			if ((Modes & 16) != 0 || (!Exists && (Modes & (8 | 128)) != 0))
				return 4;
			if ((Modes & 4) != 0)
				return 8;
			if ((Modes & 1) != 0)
				return 1 | 2;
			return 16;
		}

		protected internal void DoSFTPOpenFile(object Sender, string Path, int Modes, int Access, uint DesiredAccess, TElSftpFileAttributes Attributes, ref object Data, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = new TElSimpleSFTPFileState();
			St.Path = Path;
			St.Modes = Modes;
			object UserData = null;
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeOpenFile != null)
				FSFTPServer.FOnSFTPBeforeOpenFile(this, Path, Modes, Access, DesiredAccess, Attributes, ref UserData, ref Action);
			St.Action = Action;
			St.UserData = UserData;
			string Handle = NewHandle();
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPOpenFile, ref ErrorCode))
				{
					FSFTPServer.FOnSFTPOpenFile(this, Path, Modes, Access, DesiredAccess, Attributes, ref UserData, ref ErrorCode, ref Comment, ref Handle);
					St.UserData = UserData;
				}
			}
			else if (AutoAllowed((Modes & (2 | 4 | 8 | 16 | 128)) != 0, ref ErrorCode, ref Comment))
			{
				string Local = LocalPath(Path);
				bool Exists = Adapter.FileExists(Local);
				if (Exists && (Modes & 32) != 0)
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_FILE_ALREADY_EXISTS;
					Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
				}
				else if (!Exists && (Modes & (8 | 32 | 128)) == 0 && (Modes & 16) == 0)
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
					Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				}
				else
				{
					Stream Str = null;
					int r = Adapter.GetFileStream(Local, AdapterOpenMode(Modes, Exists), TSBFileShareMode.ssmDenyWrite, ref Str);
					ErrorCode = r == 0 && Str == null ? SBSftpCommon.__Global.SSH_FX_FAILURE : StatusOf(r);
					if (ErrorCode == 0)
						St.FStream = Str;
					else
						Comment = ErrorCode == SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE ? SBSimpleSFTPServer.__Global.SFileNotFound : SBSimpleSFTPServer.__Global.SOperationFailed;
				}
			}
			St.Handle = Handle;
			if (FSFTPServer.FOnSFTPOpenFileResult != null)
				FSFTPServer.FOnSFTPOpenFileResult(this, Path, Handle, Modes, Access, DesiredAccess, Attributes, St.UserData, ref ErrorCode, ref Comment);
			if (ErrorCode == 0)
				Data = St;
			else
				St.Destroy();
		}

		protected internal void DoSFTPCloseHandle(object Sender, object Data, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = Data as TElSimpleSFTPFileState;
			if (St == null)
				return;
			if (St.Action == ActionCustom)
			{
				if (FSFTPServer.FOnSFTPCloseHandle != null)
					FSFTPServer.FOnSFTPCloseHandle(this, St.Handle, St.UserData, ref ErrorCode, ref Comment);
			}
			else if (St.FStream != null)
			{
				St.FStream.Dispose();
				St.FStream = null;
			}
			if (FSFTPServer.FOnSFTPCloseHandleResult != null)
				FSFTPServer.FOnSFTPCloseHandleResult(this, St.Handle, St.Modes, St.UserData, ref ErrorCode, ref Comment);
			St.Destroy();
		}

		protected internal void DoSFTPRead(object Sender, object Data, long Offset, ref byte[] Buffer, int BufferOffset, int Count, ref int Read, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = Data as TElSimpleSFTPFileState;
			if (St == null)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
				return;
			}
			Read = 0;
			if (St.Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPReadFile, ref ErrorCode))
					FSFTPServer.FOnSFTPReadFile(this, St.Handle, St.UserData, Offset, ref Buffer, BufferOffset, Count, ref Read, ref ErrorCode, ref Comment);
			}
			else
			{
				try
				{
					St.FStream.Position = Offset;
					while (Read < Count)
					{
						int n = St.FStream.Read(Buffer, BufferOffset + Read, Count - Read);
						if (n <= 0)
							break;
						Read += n;
					}
				}
				catch (Exception E)
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
					Comment = SBSimpleSFTPServer.__Global.SFileReadOpFailed;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
				}
			}
			if (ErrorCode == 0 && Read == 0 && Count > 0)
				ErrorCode = SBSftpCommon.__Global.SSH_FX_EOF;
			if (FSFTPServer.FOnSFTPReadFileResult != null)
				FSFTPServer.FOnSFTPReadFileResult(this, St.Handle, St.UserData, Offset, Buffer, BufferOffset, Count, Read, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPWrite(object Sender, object Data, long Offset, byte[] Buffer, int BufferOffset, int Count, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = Data as TElSimpleSFTPFileState;
			if (St == null)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
				return;
			}
			if (St.Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPWriteFile, ref ErrorCode))
					FSFTPServer.FOnSFTPWriteFile(this, St.Handle, St.UserData, Offset, Buffer, BufferOffset, Count, ref ErrorCode, ref Comment);
			}
			else
			{
				try
				{
					// an append-mode stream writes at its end whatever the offset
					if (St.FStream.CanSeek && (St.Modes & 4) == 0)
						St.FStream.Position = Offset;
					St.FStream.Write(Buffer, BufferOffset, Count);
				}
				catch (Exception E)
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
					Comment = SBSimpleSFTPServer.__Global.SFileWriteOpFailed;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
				}
			}
			if (FSFTPServer.FOnSFTPWriteFileResult != null)
				FSFTPServer.FOnSFTPWriteFileResult(this, St.Handle, St.UserData, Offset, Buffer, BufferOffset, Count, ref ErrorCode, ref Comment);
		}

		protected internal void NextEntry(TElSimpleSFTPFileState St, TElSftpFileInfo Info, ref int ErrorCode)
		{
			TElSimpleSSHsftpSearchRec Rec = St.FSearchRec;
			if (Rec == null || Rec.InfoList == null || Rec.Current >= Rec.InfoList.Count)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_EOF;
				return;
			}
			FillInfo(Rec.InfoList[Rec.Current], Info);
			Rec.Current = Rec.Current + 1;
		}

		protected internal void DoSFTPFindFirst(object Sender, string Path, ref object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = new TElSimpleSFTPFileState();
			St.Path = Path;
			object UserData = null;
			int Action = ActionAuto;
			if (FSFTPServer.FOnSftpBeforeFind != null)
				FSFTPServer.FOnSftpBeforeFind(this, Path, ref UserData, ref Action);
			St.Action = Action;
			St.UserData = UserData;
			string Handle = NewHandle();
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPFindFirst, ref ErrorCode))
				{
					FSFTPServer.FOnSFTPFindFirst(this, Path, ref UserData, Info, ref ErrorCode, ref Comment, ref Handle);
					St.UserData = UserData;
				}
			}
			else if (AutoAllowed(false, ref ErrorCode, ref Comment))
			{
				string Local = LocalPath(Path);
				if (!Adapter.DirectoryExists(Local))
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
					Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				}
				else
				{
					TElVFSEntryInformationList List;
					int r = Adapter.EnumDirectoryEntries(Local, "*", false, out List);
					ErrorCode = StatusOf(r);
					if (ErrorCode == 0)
					{
						St.FSearchRec = new TElSimpleSSHsftpSearchRec();
						St.FSearchRec.InfoList = List;
						NextEntry(St, Info, ref ErrorCode);
					}
					else
						Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
				}
			}
			St.Handle = Handle;
			if (FSFTPServer.FOnSFTPFindFirstResult != null)
				FSFTPServer.FOnSFTPFindFirstResult(this, Path, Handle, St.UserData, ref ErrorCode, ref Comment);
			// an empty directory still opens: its first read answers EOF
			Data = St;
		}

		protected internal void DoSFTPFindNext(object Sender, object Data, TElSftpFileInfo Info, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = Data as TElSimpleSFTPFileState;
			if (St == null)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
				return;
			}
			if (St.Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPFindNext, ref ErrorCode))
					FSFTPServer.FOnSFTPFindNext(this, St.Handle, St.UserData, Info, ref ErrorCode, ref Comment);
			}
			else
				NextEntry(St, Info, ref ErrorCode);
			if (FSFTPServer.FOnSFTPFindNextResult != null)
				FSFTPServer.FOnSFTPFindNextResult(this, St.Handle, St.UserData, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPFindClose(object Sender, object SearchRec, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = SearchRec as TElSimpleSFTPFileState;
			if (St == null)
				return;
			if (St.Action == ActionCustom && FSFTPServer.FOnSFTPFindClose != null)
				FSFTPServer.FOnSFTPFindClose(this, St.Handle, St.UserData, ref ErrorCode, ref Comment);
			if (FSFTPServer.FOnSFTPFindCloseResult != null)
				FSFTPServer.FOnSFTPFindCloseResult(this, St.Handle, ref ErrorCode, ref Comment);
			St.Destroy();
		}

		protected internal void DoSFTPRequestAttributes(object Sender, string Path, bool FollowSymLinks, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeRequestAttributes != null)
				FSFTPServer.FOnSFTPBeforeRequestAttributes(this, Path, FollowSymLinks, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPRequestAttributes, ref ErrorCode))
					FSFTPServer.FOnSFTPRequestAttributes(this, Path, FollowSymLinks, Attributes, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(false, ref ErrorCode, ref Comment))
				EntryAttributes(LocalPath(Path), Attributes, ref ErrorCode, ref Comment);
			if (FSFTPServer.FOnSFTPRequestAttributesResult != null)
				FSFTPServer.FOnSFTPRequestAttributesResult(this, Path, FollowSymLinks, Attributes, ref ErrorCode, ref Comment);
		}

		protected internal void EntryAttributes(string Local, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			if (!Adapter.FileExists(Local) && !Adapter.DirectoryExists(Local))
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
				Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				return;
			}
			TElVFSEntryInformation Info = new TElVFSEntryInformation();
			try
			{
				int r = Adapter.GetEntryInformation(Local, Info);
				ErrorCode = StatusOf(r);
				if (ErrorCode == 0)
					FillAttributes(Info, Attributes);
				else
					Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
			}
			finally
			{
				Info.Destroy();
			}
		}

		protected internal void DoSFTPRequestAttributes2(object Sender, object Data, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			TElSimpleSFTPFileState St = Data as TElSimpleSFTPFileState;
			if (St == null)
			{
				ErrorCode = SBSftpCommon.__Global.SSH_FX_FAILURE;
				return;
			}
			if (St.Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPRequestAttributes2, ref ErrorCode))
					FSFTPServer.FOnSFTPRequestAttributes2(this, St.Handle, St.UserData, Attributes, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(false, ref ErrorCode, ref Comment))
			{
				EntryAttributes(LocalPath(St.Path), Attributes, ref ErrorCode, ref Comment);
				if (ErrorCode == 0 && St.FStream != null)
					Attributes.Size = St.FStream.Length;
			}
		}

		protected internal void DoSFTPSetAttributes(object Sender, string Path, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeSetAttributes != null)
				FSFTPServer.FOnSFTPBeforeSetAttributes(this, Path, Attributes, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPSetAttributes, ref ErrorCode))
					FSFTPServer.FOnSFTPSetAttributes(this, Path, Attributes, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(true, ref ErrorCode, ref Comment))
			{
				string Local = LocalPath(Path);
				if (!Adapter.FileExists(Local) && !Adapter.DirectoryExists(Local))
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
					Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				}
				else if ((Attributes.IncludedAttributes & SBSftpCommon.__Global.saMTime) != 0)
				{
					// only the times can be set on the adapter; other attributes are accepted as they are
					DateTime C = DateTime.MinValue, M = DateTime.MinValue, A = DateTime.MinValue;
					Adapter.FileGetTimes(Local, ref C, ref M, ref A);
					ErrorCode = StatusOf(Adapter.FileSetTimes(Local, C, Attributes.MTime, A));
				}
			}
			if (FSFTPServer.FOnSFTPSetAttributesResult != null)
				FSFTPServer.FOnSFTPSetAttributesResult(this, Path, Attributes, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPCreateDirectory(object Sender, string Path, TElSftpFileAttributes Attributes, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeCreateDirectory != null)
				FSFTPServer.FOnSFTPBeforeCreateDirectory(this, Path, Attributes, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPCreateDirectory, ref ErrorCode))
					FSFTPServer.FOnSFTPCreateDirectory(this, Path, Attributes, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(true, ref ErrorCode, ref Comment))
			{
				string Local = LocalPath(Path);
				if (Adapter.DirectoryExists(Local) || Adapter.FileExists(Local))
					ErrorCode = SBSftpCommon.__Global.SSH_FX_FILE_ALREADY_EXISTS;
				else
					ErrorCode = StatusOf(Adapter.DirectoryMake(Local));
				if (ErrorCode != 0)
					Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
			}
			if (FSFTPServer.FOnSFTPCreateDirectoryResult != null)
				FSFTPServer.FOnSFTPCreateDirectoryResult(this, Path, Attributes, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPRemove(object Sender, string Path, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeRemove != null)
				FSFTPServer.FOnSFTPBeforeRemove(this, Path, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPRemove, ref ErrorCode))
					FSFTPServer.FOnSFTPRemove(this, Path, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(true, ref ErrorCode, ref Comment))
			{
				string Local = LocalPath(Path);
				if (Adapter.DirectoryExists(Local))
					ErrorCode = StatusOf(Adapter.DirectoryRemove(Local));
				else if (Adapter.FileExists(Local))
					ErrorCode = StatusOf(Adapter.FileDelete(Local));
				else
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
				if (ErrorCode != 0)
					Comment = ErrorCode == SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE ? SBSimpleSFTPServer.__Global.SFileNotFound : SBSimpleSFTPServer.__Global.SOperationFailed;
			}
			if (FSFTPServer.FOnSFTPRemoveResult != null)
				FSFTPServer.FOnSFTPRemoveResult(this, Path, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPRenameFile(object Sender, string OldPath, string NewPath, int Flags, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeRenameFile != null)
				FSFTPServer.FOnSFTPBeforeRenameFile(this, OldPath, NewPath, Flags, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPRenameFile, ref ErrorCode))
					FSFTPServer.FOnSFTPRenameFile(this, OldPath, NewPath, Flags, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(true, ref ErrorCode, ref Comment))
			{
				string From = LocalPath(OldPath);
				if (!Adapter.FileExists(From) && !Adapter.DirectoryExists(From))
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
					Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				}
				else
				{
					ErrorCode = StatusOf(Adapter.FileMove(From, LocalPath(NewPath)));
					if (ErrorCode != 0)
						Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
				}
			}
			if (FSFTPServer.FOnSFTPRenameFileResult != null)
				FSFTPServer.FOnSFTPRenameFileResult(this, OldPath, NewPath, Flags, ref ErrorCode, ref Comment);
		}

		protected internal void DoSFTPCopyRemoteFile(object Sender, string Source, string Destination, bool Overwrite, ref int ErrorCode, ref string Comment)
		{
			int Action = ActionAuto;
			if (FSFTPServer.FOnSFTPBeforeCopyRemoteFile != null)
				FSFTPServer.FOnSFTPBeforeCopyRemoteFile(this, Source, Destination, Overwrite, ref Action);
			if (Action == ActionAbort)
				Denied(ref ErrorCode, ref Comment);
			else if (Action == ActionCustom)
			{
				if (Custom(FSFTPServer.FOnSFTPCopyRemoteFile, ref ErrorCode))
					FSFTPServer.FOnSFTPCopyRemoteFile(this, Source, Destination, Overwrite, ref ErrorCode, ref Comment);
			}
			else if (AutoAllowed(true, ref ErrorCode, ref Comment))
			{
				string From = LocalPath(Source);
				string To = LocalPath(Destination);
				if (!Adapter.FileExists(From))
				{
					ErrorCode = SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE;
					Comment = SBSimpleSFTPServer.__Global.SFileNotFound;
				}
				else if (!Overwrite && Adapter.FileExists(To))
					ErrorCode = SBSftpCommon.__Global.SSH_FX_FILE_ALREADY_EXISTS;
				else
					ErrorCode = StatusOf(Adapter.FileCopy(From, To));
				if (ErrorCode != 0 && ErrorCode != SBSftpCommon.__Global.SSH_FX_NO_SUCH_FILE)
					Comment = SBSimpleSFTPServer.__Global.SOperationFailed;
			}
			if (FSFTPServer.FOnSFTPCopyRemoteFileResult != null)
				FSFTPServer.FOnSFTPCopyRemoteFileResult(this, Source, Destination, Overwrite, ref ErrorCode, ref Comment);
		}

		/// <summary>
		/// The handler's answer, else the client path resolved against "/" (the session's root):
		/// files are never named outside it.
		/// </summary>
		protected internal void DoSFTPRequestAbsolutePath(object Sender, string Path, ref string AbsolutePath, TSBSftpRealpathControl Control, TElStringList ComposePath, ref int ErrorCode, ref string Comment)
		{
			if (FSFTPServer.FOnSFTPRequestAbsolutePath != null)
			{
				FSFTPServer.FOnSFTPRequestAbsolutePath(this, Path, ref AbsolutePath, Control, ComposePath, ref ErrorCode, ref Comment);
				return;
			}
			string p = Path ?? "";
			if (ComposePath != null)
				for (int i = 0; i < ComposePath.Count; i++)
				{
					string c = ComposePath[i];
					p = c.StartsWith("/") ? c : p.TrimEnd('/') + "/" + c;
				}
			AbsolutePath = NormalizePath(p);
		}

		protected internal void DoSFTPRequestHomeDirectory(object Sender, string Username, ref string HomeDir, ref int ErrCode, ref string ErrComment)
		{
			HomeDir = "/";
			if (FSFTPServer.FOnSFTPRequestHomeDirectory != null)
				FSFTPServer.FOnSFTPRequestHomeDirectory(this, Username, ref HomeDir, ref ErrCode, ref ErrComment);
		}

		protected internal override void Cleanup()
		{
			if (FSFTP != null && FSFTP.Active)
				FSFTP.Close();
			base.Cleanup();
		}

		/// <summary>The server this session belongs to (set by CreateSessionThread).</summary>
		public TElSimpleSFTPServer SFTPServer { get { return FSFTPServer; } set { FSFTPServer = value; } }

		/// <summary>
		/// Authentication methods still to pass, "method;" each; DefaultRemainingAuthTypes until
		/// a handler fills it in.
		/// </summary>
		public string RemainingAuthTypes { get { return FRemainingAuthTypes; } set { FRemainingAuthTypes = value; } }

		/// <summary>The SFTP server of the session's sftp channel (null before it opens).</summary>
		public TElSFTPServer SFTP { get { return FSFTP; } }
	}
}
