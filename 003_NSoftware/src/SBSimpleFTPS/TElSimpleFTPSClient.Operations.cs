using System;
using System.IO;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBLists;
using SBSSLCommon;
using SBTypes;

namespace SBSimpleFTPS
{
	/// <summary>
	/// The FTP operations of the simple FTPS client: directories, listings (LIST, MLSD, MLST),
	/// downloads and uploads (RETR, STOR, APPE with REST), and the TLS settings it forwards to the
	/// control channel's TLS client.
	/// </summary>
	public partial class TElSimpleFTPSClient
	{
		// Open modes of the file-system adapters (read, write, create, append).
		private const uint FileModeRead = 0x00000001;
		private const uint FileModeWrite = 0x00000002;
		private const uint FileModeCreate = 0x00000004;

		#region Directories and files

		/// <summary>PWD: the quoted path of a 257 reply, with doubled quotes read as one (RFC 959 appendix II).</summary>
		public string GetCurrentDir()
		{
			SendCmd("PWD", __Global.PwdAccCodes);
			return ParsePwdReply(FLastGotString);
		}

		protected internal static string ParsePwdReply(string Reply)
		{
			string S = Reply ?? "";
			int Lf = S.IndexOf('\n');
			if (Lf >= 0)
				S = S.Substring(0, Lf);
			S = S.TrimEnd('\r');
			int Q = S.IndexOf('"');
			if (Q < 0)
			{
				// No quotes: the text after the code up to the first space.
				string Rest = (S.Length > 4) ? S.Substring(4).Trim() : "";
				int Sp = Rest.IndexOf(' ');
				return (Sp >= 0) ? Rest.Substring(0, Sp) : Rest;
			}
			System.Text.StringBuilder Sb = new System.Text.StringBuilder();
			int i = Q + 1;
			while (i < S.Length)
			{
				if (S[i] == '"')
				{
					if ((i + 1 < S.Length) && (S[i + 1] == '"'))
					{
						Sb.Append('"');
						i += 2;
						continue;
					}
					break;
				}
				Sb.Append(S[i]);
				i++;
			}
			return Sb.ToString();
		}

		public void Cwd(string Path)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Path))
				return;
			SendCmd("CWD " + QuoteParams(Path), __Global.CwdAccCodes);
		}

		public void MakeDir(string Path)
		{
			SendCmd("MKD " + QuoteParams(Path), __Global.MKDAccCodes);
		}

		public void MakeDirectory(string Path)
		{
			MakeDir(Path);
		}

		/// <summary>Creates Path with its missing parents.</summary>
		public void CreateCompletePath(string Path)
		{
			InternalCreateCompletePath(Path, false);
		}

		public void RemoveDir(string Path)
		{
			SendCmd("RMD " + QuoteParams(Path), __Global.RMDAccCodes);
		}

		public void Delete(string Path)
		{
			SendCmd("DELE " + QuoteParams(Path), __Global.DeleAccCodes);
		}

		public void Rename(string SourcePath, string DestPath)
		{
			SendCmd("RNFR " + QuoteParams(SourcePath), __Global.RNFRAccCodes);
			SendCmd("RNTO " + QuoteParams(DestPath), __Global.RNTOAccCodes);
		}

		public void NOOP()
		{
			SendCmd("NOOP", __Global.OKAccCodes);
		}

		public void Acct(string AccountInfo)
		{
			SendCmd("ACCT " + AccountInfo, __Global.AcctAccCodes);
		}

		/// <summary>
		/// CWD into Path (250: it exists) and back to the current directory; 500/501/550: it does not.
		/// </summary>
		public bool DirectoryExists(string Path)
		{
			string Current = GetCurrentDir();
			int Code = SendCmd("CWD " + QuoteParams(Path), __Global.DirExistsAccCodes);
			if (Code != 250)
				return false;
			SendCmd("CWD " + QuoteParams(Current), __Global.CwdAccCodes);
			return true;
		}

		/// <summary>MLST where the server has it (a file entry), else SIZE (213), else a LIST of the name.</summary>
		public bool FileExists(string Path)
		{
			if (FExtMLSTSupported)
			{
				TElFTPFileInfo Info = new TElFTPFileInfo();
				try
				{
					return MLST(Path, Info) && (Info.FileType != TElFTPFileType.ftDirectory)
						&& (Info.FileType != TElFTPFileType.ftCurrentDirectory) && (Info.FileType != TElFTPFileType.ftParentDirectory);
				}
				finally
				{
					Info.Dispose();
				}
			}
			if (FExtSIZESupported && FUseSIZECmd)
				return GetFileSize(Path) >= 0;
			ArrayList List = new ArrayList();
			try
			{
				GetFileList(Path, List);
				for (int i = 0; i < List.Count; i++)
				{
					TElFTPFileInfo Fi = (TElFTPFileInfo)List[i];
					if ((Fi.FileType != TElFTPFileType.ftDirectory) && (Fi.Name == SBStrUtils.__Global.SBExtractFileName(Path) || Fi.Name == Path))
						return true;
				}
				return false;
			}
			catch (EElFTPSUnacceptedReplyError)
			{
				return false;
			}
			finally
			{
				FreeEntries(List);
			}
		}

		/// <summary>SIZE (RFC 3659 4): the size of a 213 reply, -1 when the server does not tell it.</summary>
		public long GetFileSize(string Path)
		{
			int Code = SendCmd("SIZE " + QuoteParams(Path), __Global.SizeAccCodes);
			if (Code != 213)
				return -1;
			return ParseSizeReply(FLastGotString);
		}

		protected internal static long ParseSizeReply(string Reply)
		{
			string S = (Reply ?? "").Trim();
			if (S.Length <= 4)
				return -1;
			long V;
			if (long.TryParse(S.Substring(4).Trim(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out V))
				return V;
			return -1;
		}

		private static void FreeEntries(ArrayList List)
		{
			for (int i = 0; i < List.Count; i++)
			{
				TElFTPFileInfo Fi = List[i] as TElFTPFileInfo;
				if (Fi != null)
					Fi.Dispose();
			}
			List.Clear();
		}

		#endregion

		#region Listings

		/// <summary>LIST (text, parsed as Unix or Windows listing lines) into TElFTPFileInfo entries.</summary>
		public void GetFileList(string Path, ArrayList List)
		{
			ReadListing(SBStrUtils.__Global.StringIsEmpty(Path) ? "LIST" : "LIST " + QuoteParams(Path), Path, List, false);
		}

		/// <summary>MLSD of the current directory.</summary>
		public void MLSD(ArrayList List)
		{
			MLSD("", List);
		}

		/// <summary>MLSD (RFC 3659 7): one fact line per entry.</summary>
		public void MLSD(string Path, ArrayList List)
		{
			ReadListing(SBStrUtils.__Global.StringIsEmpty(Path) ? "MLSD" : "MLSD " + QuoteParams(Path), Path, List, true);
		}

		private void ReadListing(string Cmd, string Path, ArrayList List, bool MLSx)
		{
			short OldType = FTransferType;
			PrepareTransfer((short)__Global.ttASCII);
			OpenDataChannel(Cmd, __Global.ListAccCodes);
			bool Done = false;
			try
			{
				string Line = null;
				byte[] Raw = null;
				while (true)
				{
					bool Crlf = GetDataText(ref Line, ref Raw, true);
					if (((Raw == null) ? 0 : Raw.Length) == 0)
					{
						if (!Crlf)
							break;
						continue;
					}
					if (FOnTextDataLine != null)
						FOnTextDataLine(this, Raw);
					if (FOnTextDataLineAsString != null)
						FOnTextDataLineAsString(this, Line);
					TElFTPFileInfo Fi = new TElFTPFileInfo();
					if (ParseFileListEntry(Line, Fi, MLSx))
					{
						Fi.Path = Path;
						List.Add(Fi);
					}
					else
						Fi.Dispose();
				}
				Done = true;
			}
			finally
			{
				if (!Done)
					CloseDataConnection();
			}
			FinishTransfer();
		}

		/// <summary>
		/// One listing line into Info: the OnBeforeParseFileListEntry handler may take it over;
		/// else MLSx facts, or a Unix then Windows listing line; OnAfterParseFileListEntry may change
		/// the outcome. Lines no format reads (such as "total 12") are not entries.
		/// </summary>
		protected internal bool ParseFileListEntry(string Entry, TElFTPFileInfo Info, bool MLSx)
		{
			bool Handled = false;
			if (FOnBeforeParseFileListEntry != null)
				FOnBeforeParseFileListEntry(this, Entry, Info, ref Handled);
			bool Success = Handled;
			if (!Handled)
			{
				if (MLSx)
					Success = ParseMLSxEntry(Entry, Info);
				else
				{
					TSBFTPFileInfo Tmp = new TSBFTPFileInfo();
					Success = __Global.ParseUnixFileListEntry(Entry, ref Tmp);
					if (!Success)
					{
						Tmp = new TSBFTPFileInfo();
						try
						{
							Success = __Global.ParseWindowsFileListEntry(Entry, ref Tmp);
						}
						catch (ArgumentOutOfRangeException)
						{
							Success = false;
						}
					}
					if (Success)
						Info.Assign(Tmp);
				}
			}
			if (FOnAfterParseFileListEntry != null)
				FOnAfterParseFileListEntry(this, Entry, Info, ref Success);
			return Success;
		}

		/// <summary>
		/// An MLSx entry (RFC 3659 7.2): "fact=value;...; name". type file/dir/cdir/pdir (and
		/// OS.unix=symlink), size (or sizd), modify as YYYYMMDDHHMMSS[.fff] UTC.
		/// </summary>
		protected internal static bool ParseMLSxEntry(string Entry, TElFTPFileInfo Info)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Entry))
				return false;
			string S = Entry.TrimEnd('\r', '\n');
			if (S.StartsWith(" "))
				S = S.Substring(1);
			int Sp = S.IndexOf("; ", StringComparison.Ordinal);
			string Facts;
			string Name;
			if (Sp >= 0)
			{
				Facts = S.Substring(0, Sp + 1);
				Name = S.Substring(Sp + 2);
			}
			else if (S.StartsWith(" "))
			{
				Facts = "";
				Name = S.Substring(1);
			}
			else
				return false;
			Info.Name = Name;
			Info.RawData = Entry;
			Info.EntryFormat = (short)TSBFTPFileEntryFormat.fefMLSD;
			Info.FileType = TElFTPFileType.ftUnknown;
			Info.Size = 0;
			Info.FileDate = SBUtils.__Global.EmptyDateTime();
			foreach (string Fact in Facts.Split(';'))
			{
				int Eq = Fact.IndexOf('=');
				if (Eq <= 0)
					continue;
				string Key = Fact.Substring(0, Eq).Trim().ToLowerInvariant();
				string Value = Fact.Substring(Eq + 1);
				switch (Key)
				{
					case "type":
						string T = Value.ToLowerInvariant();
						if (T == "file")
							Info.FileType = TElFTPFileType.ftFile;
						else if (T == "dir")
							Info.FileType = TElFTPFileType.ftDirectory;
						else if (T == "cdir")
							Info.FileType = TElFTPFileType.ftCurrentDirectory;
						else if (T == "pdir")
							Info.FileType = TElFTPFileType.ftParentDirectory;
						else if (T.StartsWith("os.unix=symlink") || T.StartsWith("os.unix=slink"))
							Info.FileType = TElFTPFileType.ftSymlink;
						else
							Info.FileType = TElFTPFileType.ftSpecial;
						break;
					case "size":
					case "sizd":
						long V;
						if (long.TryParse(Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out V))
							Info.Size = V;
						break;
					case "modify":
						DateTime D;
						string Stamp = Value;
						int Dot = Stamp.IndexOf('.');
						if (Dot >= 0)
							Stamp = Stamp.Substring(0, Dot);
						if (DateTime.TryParseExact(Stamp, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture,
							System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out D))
							Info.FileDate = D;
						break;
				}
			}
			return true;
		}

		/// <summary>MLST (RFC 3659 7): the facts of one path from the 250 reply; false on 550.</summary>
		public bool MLST(string Path, TElFTPFileInfo Info)
		{
			int Code = SendCmd(SBStrUtils.__Global.StringIsEmpty(Path) ? "MLST" : "MLST " + QuoteParams(Path), __Global.MLSTAccCodes);
			if (Code != 250)
				return false;
			string[] Lines = (FLastGotString ?? "").Replace("\r", "").Split('\n');
			for (int i = 1; i < Lines.Length; i++)
			{
				if (Lines[i].StartsWith(" "))
				{
					bool Ok = ParseMLSxEntry(Lines[i].Substring(1), Info);
					if (Ok)
						Info.Path = Path;
					return Ok;
				}
			}
			return false;
		}

		/// <summary>
		/// The entries of Path (MLSD where supported, else LIST) whose names match FileMask and
		/// whose kind is asked for; "." and ".." entries are left out.
		/// </summary>
		public void ListDirectory(string Path, ArrayList List, string FileMask, bool CaseSensitive, bool IncludeFiles, bool IncludeDirectories)
		{
			ArrayList All = new ArrayList();
			try
			{
				if (FExtMLSTSupported)
					MLSD(Path, All);
				else
					GetFileList(Path, All);
				for (int i = 0; i < All.Count; i++)
				{
					TElFTPFileInfo Fi = (TElFTPFileInfo)All[i];
					bool IsDir = Fi.FileType == TElFTPFileType.ftDirectory;
					bool Keep = (Fi.Name != ".") && (Fi.Name != "..")
						&& (Fi.FileType != TElFTPFileType.ftCurrentDirectory) && (Fi.FileType != TElFTPFileType.ftParentDirectory)
						&& (IsDir ? IncludeDirectories : IncludeFiles)
						&& (SBStrUtils.__Global.StringIsEmpty(FileMask) || SBStrUtils.__Global.FilenameMatchesMask(Fi.Name, FileMask, CaseSensitive));
					if (Keep)
					{
						List.Add(Fi);
						All[i] = null;
					}
				}
			}
			finally
			{
				FreeEntries(All);
			}
		}

		#endregion

		#region Downloads

		/// <summary>
		/// RETR of Filename into Stream from StartPos (REST) up to EndPos (exclusive; the transfer
		/// is aborted there). With ConcurrentConnections above one the transfer manager may split a
		/// binary download over several connections.
		/// </summary>
		public void Receive(string Filename, Stream Stream, long StartPos, long EndPos)
		{
			FTransferCancelled = false;
			if (!FForceSingleConnection && (FConcurrentConnections > 1) && (FTransferType != __Global.ttASCII))
			{
				FTransferManager = new TElFTPSTransferManager(this, Filename, GetCurrentDir(), Stream, StartPos, EndPos);
				try
				{
					FTransferManager.Execute();
				}
				finally
				{
					object Obj = FTransferManager;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FTransferManager = null;
				}
				return;
			}
			PrepareTransfer(FTransferType);
			if (StartPos > 0)
				SendCmd("REST " + SBStrUtils.__Global.IntToStr(StartPos), __Global.RestAccCodes);
			OpenDataChannel("RETR " + QuoteParams(Filename), __Global.RetrAccCodes);
			long Total = (EndPos > 0) ? EndPos - Math.Max(StartPos, 0) : 0;
			long Done = 0;
			bool Cancel = false;
			bool Stopped = false;
			try
			{
				if (FTransferType == __Global.ttASCII)
				{
					string S = null;
					byte[] Line = null;
					while (true)
					{
						bool Crlf = GetDataText(ref S, ref Line, false);
						int N = (Line == null) ? 0 : Line.Length;
						if ((N == 0) && !Crlf)
							break;
						if (N > 0)
							Stream.Write(Line, 0, N);
						if (Crlf && (FLocalNewLineConvention != null))
							Stream.Write(FLocalNewLineConvention, 0, FLocalNewLineConvention.Length);
						Done += N + (Crlf ? 2 : 0);
						DoProgress(Total, Done, ref Cancel);
						if (Cancel)
							break;
						TransferKeepAlive();
					}
				}
				else
				{
					byte[] Buf = null;
					while (GetDataBinary(FFTPBufferSize, ref Buf))
					{
						int N = Buf.Length;
						if ((Total > 0) && (Done + N > Total))
							N = (int)(Total - Done);
						if (N > 0)
							Stream.Write(Buf, 0, N);
						Done += N;
						if (FOnBinaryData != null)
							FOnBinaryData(this, SBUtils.__Global.CloneArray(Buf, 0, N));
						DoProgress(Total, Done, ref Cancel);
						if (Cancel)
							break;
						TransferKeepAlive();
						if ((Total > 0) && (Done >= Total))
						{
							Stopped = true;
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				CloseDataConnection();
				FinishCompression();
				throw;
			}
			FTransferCancelled = Cancel;
			if (Cancel || Stopped)
			{
				AbortTransfer();
				return;
			}
			FinishTransfer();
		}

		// Set when the progress handler cancelled the last download; a multi-file download stops on it.
		private bool FTransferCancelled;

		public void DownloadStream(string RemoteFile, Stream LocalStream, TSBFileTransferMode TransferMode, long RestartAt)
		{
			long Start = 0;
			switch (TransferMode)
			{
				case TSBFileTransferMode.ftmAppendToEnd:
					LocalStream.Seek(0, SeekOrigin.End);
					break;
				case TSBFileTransferMode.ftmResume:
					Start = LocalStream.Length;
					LocalStream.Seek(0, SeekOrigin.End);
					break;
			}
			if (RestartAt > 0)
			{
				Start = RestartAt;
				if (LocalStream.CanSeek && (TransferMode == TSBFileTransferMode.ftmOverwrite))
					LocalStream.Position = RestartAt;
			}
			FOpCriteriaNotMet = false;
			Receive(RemoteFile, LocalStream, Start, -1);
		}

		/// <summary>
		/// RETR into a local file of the file-system adapter; TransferMode decides what happens to
		/// an existing local file (skip, append, resume, keep if the sizes agree, other name,
		/// rename it). A failed download's file is deleted when DeleteFailedDownloads is set.
		/// </summary>
		public void DownloadFile(string RemoteFile, string LocalFile, TSBFileTransferMode TransferMode, long RestartAt)
		{
			TElCustomFileSystemAdapter FS = CurrentFSAdapter();
			FOpCriteriaNotMet = false;
			bool Exists = FS.FileExists(LocalFile);
			if (!Exists && FS.DirectoryExists(LocalFile))
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_LOCAL_TARGET_NOT_FILE, __Global.SLocalTargetNotFile, LocalFile);
			uint Mode = FileModeWrite | FileModeCreate;
			long Start = 0;
			if (Exists)
			{
				switch (TransferMode)
				{
					case TSBFileTransferMode.ftmSkip:
						FOpCriteriaNotMet = true;
						return;
					case TSBFileTransferMode.ftmAppendToEnd:
						Mode = FileModeWrite;
						break;
					case TSBFileTransferMode.ftmResume:
						Mode = FileModeWrite;
						Start = LocalFileSize(FS, LocalFile);
						break;
					case TSBFileTransferMode.ftmOverwriteIfDiffSize:
						if (LocalFileSize(FS, LocalFile) == GetFileSize(RemoteFile))
						{
							FOpCriteriaNotMet = true;
							return;
						}
						break;
					case TSBFileTransferMode.ftmSaveWithNewName:
						LocalFile = AskNewName(LocalFile);
						if (LocalFile == null)
							return;
						break;
					case TSBFileTransferMode.ftmRenameExistingTarget:
						string NewName = AskNewName(LocalFile);
						if (NewName == null)
							return;
						int Err = FS.FileMove(LocalFile, NewName);
						if (Err != 0)
							SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Err, LocalFile);
						break;
				}
			}
			if (RestartAt > 0)
			{
				Start = RestartAt;
				Mode = FileModeWrite;
			}
			Stream S = null;
			int R = FS.GetFileStream(LocalFile, Mode, TSBFileShareMode.ssmDenyWrite, ref S);
			if (R != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(R, LocalFile);
			bool Ok = false;
			try
			{
				if ((Mode == FileModeWrite) && (Start == 0))
					S.Seek(0, SeekOrigin.End);
				else if (Start > 0)
					S.Position = Math.Min(Start, S.Length);
				if ((Mode & FileModeCreate) != 0)
					S.SetLength(0);
				Receive(RemoteFile, S, Start, -1);
				Ok = true;
			}
			finally
			{
				S.Dispose();
				if (!Ok && FDeleteFailedDownloads && (Start == 0))
					FS.FileDelete(LocalFile);
			}
			if (FPreserveExistingFileTimes && FExtMDTMSupported && !FTransferCancelled)
				CopyRemoteTimeToLocal(FS, RemoteFile, LocalFile);
		}

		/// <summary>
		/// PreserveExistingFileTimes, download side: the local copy gets the remote file's
		/// modification time (MDTM, RFC 3659 3: YYYYMMDDHHMMSS[.fff] in UTC).
		/// </summary>
		private void CopyRemoteTimeToLocal(TElCustomFileSystemAdapter FS, string RemoteFile, string LocalFile)
		{
			int Code;
			try
			{
				Code = SendCmd("MDTM " + QuoteParams(RemoteFile), __Global.MDTMAccCodes);
			}
			catch (EElFTPSUnacceptedReplyError E)
			{
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_TIMES_NOT_SET, __Global.SFailedToWriteFileAttributes, E.ErrorCode);
			}
			string Stamp = ((FLastGotString ?? "").Length > 4) ? FLastGotString.Substring(4).Trim() : "";
			int Dot = Stamp.IndexOf('.');
			if (Dot >= 0)
				Stamp = Stamp.Substring(0, Dot);
			DateTime Modified;
			if (!DateTime.TryParseExact(Stamp, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out Modified))
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_TIMES_NOT_SET, __Global.SFailedToWriteFileAttributes, Code);
			// Only the modification time (entry-information flag 2) is set.
			TElVFSEntryInformation Info = new TElVFSEntryInformation();
			int Err;
			try
			{
				Info.DateModified = Modified;
				Err = FS.SetEntryInformation(LocalFile, Info, 2);
			}
			finally
			{
				Info.Dispose();
			}
			if (Err != 0)
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_TIMES_NOT_SET, __Global.SFailedToWriteFileAttributes, Err);
		}

		/// <summary>PreserveExistingFileTimes, upload side: MFMT (draft-somers-ftp-mfxx) sets the local modification time on the server.</summary>
		private void CopyLocalTimeToRemote(TElCustomFileSystemAdapter FS, string LocalFile, string RemoteFile)
		{
			DateTime Created = DateTime.MinValue, Modified = DateTime.MinValue, Accessed = DateTime.MinValue;
			int Err = FS.FileGetTimes(LocalFile, ref Created, ref Modified, ref Accessed);
			if (Err != 0)
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_TIMES_NOT_SET, __Global.SFailedToWriteFileAttributes, Err);
			try
			{
				SendCmd("MFMT " + Modified.ToUniversalTime().ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + " " + QuoteParams(RemoteFile), __Global.MDTMAccCodes);
			}
			catch (EElFTPSUnacceptedReplyError E)
			{
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_TIMES_NOT_SET, __Global.SFailedToWriteFileAttributes, E.ErrorCode);
			}
		}

		private static long LocalFileSize(TElCustomFileSystemAdapter FS, string LocalFile)
		{
			Stream S = null;
			if (FS.GetFileStream(LocalFile, FileModeRead, TSBFileShareMode.ssmNone, ref S) != 0 || S == null)
				return -1;
			try
			{
				return S.Length;
			}
			finally
			{
				S.Dispose();
			}
		}

		/// <summary>The new name OnFileNameChangeNeeded gives; null when it gives none (the file is skipped).</summary>
		private string AskNewName(string Name)
		{
			string NewName = Name;
			bool Force = false;
			if (FOnFileNameChangeNeeded != null)
				FOnFileNameChangeNeeded(this, ref NewName, ref Force);
			if (SBStrUtils.__Global.StringIsEmpty(NewName) || ((NewName == Name) && !Force))
			{
				FOpCriteriaNotMet = true;
				return null;
			}
			return NewName;
		}

		/// <summary>
		/// Downloads the remote files of RemotePath matching RemoteMask into LocalPath (into
		/// subfolders too when Recursive), with the file-operation events and the copy mode's
		/// deletion of the remote sources.
		/// </summary>
		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, TSBFileTransferMode TransferMode, TSBFileCopyMode CopyMode, bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive)
		{
			TElCustomFileSystemAdapter FS = CurrentFSAdapter();
			SBStringList.TElStringList Moved = new SBStringList.TElStringList();
			int AbortCode = 0;
			string AbortMessage = "";
			bool Failed = false;
			try
			{
				if (!DownloadDirectory(FS, RemotePath, RemoteMask, LocalPath, TransferMode, CopyMode, CaseSensitive, CaseConversion, Recursive, Moved, ref Failed, ref AbortCode, ref AbortMessage))
					return;
				for (int i = 0; i < Moved.Count; i++)
					Delete(Moved[i]);
			}
			finally
			{
				Moved.Dispose();
			}
			if (Failed && (OperationErrorHandling != TSBFTPClientOperationErrorHandlingAction.ftpehaIgnore))
				throw new EElFTPSError(AbortCode, AbortMessage);
		}

		private bool DownloadDirectory(TElCustomFileSystemAdapter FS, string RemotePath, string Mask, string LocalPath, TSBFileTransferMode TransferMode, TSBFileCopyMode CopyMode,
			bool CaseSensitive, TSBCaseConversion CaseConversion, bool Recursive, SBStringList.TElStringList Moved, ref bool Failed, ref int AbortCode, ref string AbortMessage)
		{
			ArrayList Files = new ArrayList();
			ArrayList Dirs = new ArrayList();
			try
			{
				ListDirectory(RemotePath, Files, Mask, CaseSensitive, true, false);
				if (Recursive)
					ListDirectory(RemotePath, Dirs, "", CaseSensitive, false, true);
				string Remote = SBStrUtils.__Global.StringIsEmpty(RemotePath) ? "" : (RemotePath.EndsWith("/") ? RemotePath : RemotePath + "/");
				string Sep = new string(FS.PathSeparator, 1);
				string Local = (LocalPath.EndsWith(Sep) || LocalPath.EndsWith(new string(FS.PathSeparator2, 1))) ? LocalPath : LocalPath + Sep;
				for (int i = 0; i < Files.Count; i++)
				{
					TElFTPFileInfo Fi = (TElFTPFileInfo)Files[i];
					string RemoteName = Remote + Fi.Name;
					string LocalName = Local + ConvertCase(Fi.Name, CaseConversion);
					bool Skip = false;
					bool Cancel = false;
					DoFileOperation(TSBFtpFileOperation.ffoDownloadFile, RemoteName, LocalName, ref Skip, ref Cancel);
					if (Cancel)
						return false;
					if (Skip)
						continue;
					int Code = 0;
					string Msg = "";
					try
					{
						FTransferCancelled = false;
						DownloadFile(RemoteName, LocalName, TransferMode, -1);
						if (FTransferCancelled)
							return false;
						if (FOpCriteriaNotMet)
						{
							Code = __Global.SB_FTPS_ERROR_OPERATION_CRITERIA_NOT_MET;
						}
						else if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteImmediately)
							Delete(RemoteName);
						else if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
							Moved.Add(RemoteName);
					}
					catch (EElFTPInternalMultipleFileOperationCancellationException)
					{
						return false;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						if (OperationErrorHandling == TSBFTPClientOperationErrorHandlingAction.ftpehaRaise)
							throw;
						Failed = true;
						Msg = E.Message;
						Code = (E is ESecureBlackboxError) ? (E as ESecureBlackboxError).ErrorCode : -1;
						AbortCode = Code;
						AbortMessage = Msg;
					}
					Cancel = false;
					DoFileOperationResult(TSBFtpFileOperation.ffoDownloadFile, RemoteName, LocalName, Code, Msg, ref Cancel);
					if (Cancel)
						return false;
				}
				for (int i = 0; i < Dirs.Count; i++)
				{
					TElFTPFileInfo Di = (TElFTPFileInfo)Dirs[i];
					string LocalDir = Local + ConvertCase(Di.Name, CaseConversion);
					if (!FS.DirectoryExists(LocalDir))
					{
						int Err = FS.DirectoryMake(LocalDir);
						if (Err != 0)
							SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Err, LocalDir);
					}
					if (!DownloadDirectory(FS, Remote + Di.Name, Mask, LocalDir, TransferMode, CopyMode, CaseSensitive, CaseConversion, Recursive, Moved, ref Failed, ref AbortCode, ref AbortMessage))
						return false;
				}
				return true;
			}
			finally
			{
				FreeEntries(Files);
				FreeEntries(Dirs);
			}
		}

		private static string ConvertCase(string Name, TSBCaseConversion CaseConversion)
		{
			if (CaseConversion == TSBCaseConversion.ccLowerCase)
				return Name.ToLower();
			if (CaseConversion == TSBCaseConversion.ccUpperCase)
				return Name.ToUpper();
			return Name;
		}

		#endregion

		#region Uploads

		public void UploadFile(string LocalFile, string RemoteFile, TSBFileTransferMode TransferMode, long RestartAt)
		{
			InternalUploadFile(LocalFile, RemoteFile, TransferMode, RestartAt, false);
		}

		/// <summary>
		/// Uploads a local file of the file-system adapter. InMultipleOperation: a cancellation
		/// from the progress handler ends the whole multi-file operation.
		/// </summary>
		protected internal void InternalUploadFile(string LocalFile, string RemoteFile, TSBFileTransferMode TransferMode, long RestartAt, bool InMultipleOperation)
		{
			TElCustomFileSystemAdapter FS = CurrentFSAdapter();
			FOpCriteriaNotMet = false;
			if (!FS.FileExists(LocalFile))
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_LOCAL_SOURCE_NOT_FILE, __Global.SLocalSourceNotFile);
			Stream S = null;
			int R = FS.GetFileStream(LocalFile, FileModeRead, TSBFileShareMode.ssmDenyWrite, ref S);
			if (R != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(R, LocalFile);
			try
			{
				FTransferCancelled = false;
				InternalUploadStream(S, RemoteFile, TransferMode, RestartAt, InMultipleOperation);
			}
			finally
			{
				S.Dispose();
			}
			if (FPreserveExistingFileTimes && FExtMFMTSupported && !FOpCriteriaNotMet && !FTransferCancelled)
				CopyLocalTimeToRemote(FS, LocalFile, RemoteFile);
		}

		public void UploadStream(Stream LocalStream, string RemoteFile, TSBFileTransferMode TransferMode, long RestartAt)
		{
			FOpCriteriaNotMet = false;
			InternalUploadStream(LocalStream, RemoteFile, TransferMode, RestartAt, false);
		}

		/// <summary>
		/// STOR (APPE to append; REST n then STOR to resume at the remote size or RestartAt) of the
		/// stream from its current position; TransferMode decides about an existing remote file.
		/// </summary>
		protected internal void InternalUploadStream(Stream LocalStream, string RemoteFile, TSBFileTransferMode TransferMode, long RestartAt, bool InMultipleOperation)
		{
			string Cmd = "STOR";
			long Rest = 0;
			switch (TransferMode)
			{
				case TSBFileTransferMode.ftmAppendToEnd:
					Cmd = "APPE";
					break;
				case TSBFileTransferMode.ftmSkip:
					if (FileExists(RemoteFile))
					{
						FOpCriteriaNotMet = true;
						return;
					}
					break;
				case TSBFileTransferMode.ftmResume:
					long Have = GetFileSize(RemoteFile);
					if (Have > 0)
					{
						if (Have > LocalStream.Length)
							throw new EElFTPSError(__Global.SB_FTPS_ERROR_RESUME_OFFSET_TOO_LARGE, __Global.SResumeOffsetTooLarge, (int)Math.Min(Have, int.MaxValue));
						Rest = Have;
					}
					break;
				case TSBFileTransferMode.ftmOverwriteIfDiffSize:
					if (LocalStream.CanSeek && (GetFileSize(RemoteFile) == LocalStream.Length - LocalStream.Position))
					{
						FOpCriteriaNotMet = true;
						return;
					}
					break;
				case TSBFileTransferMode.ftmSaveWithNewName:
					if (FileExists(RemoteFile))
					{
						RemoteFile = AskNewName(RemoteFile);
						if (RemoteFile == null)
							return;
					}
					break;
				case TSBFileTransferMode.ftmRenameExistingTarget:
					if (FileExists(RemoteFile))
					{
						string NewName = AskNewName(RemoteFile);
						if (NewName == null)
							return;
						Rename(RemoteFile, NewName);
					}
					break;
			}
			if (RestartAt > 0)
				Rest = RestartAt;
			if ((Rest > 0) && LocalStream.CanSeek)
				LocalStream.Position = Rest;
			PrepareTransfer(FTransferType);
			if (Rest > 0)
				SendCmd("REST " + SBStrUtils.__Global.IntToStr(Rest), __Global.RestAccCodes);
			OpenDataChannel(Cmd + " " + QuoteParams(RemoteFile), __Global.RetrAccCodes);
			long Total = LocalStream.CanSeek ? LocalStream.Length - LocalStream.Position : 0;
			long Done = 0;
			bool Cancel = false;
			try
			{
				byte[] Buf = new byte[(FFTPWriteBufferSize > 0) ? FFTPWriteBufferSize : 65536];
				bool LastCR = false;
				while (true)
				{
					int N = LocalStream.Read(Buf, 0, Buf.Length);
					if (N <= 0)
						break;
					byte[] Out = (FTransferType == __Global.ttASCII) ? ToNetworkText(Buf, N, ref LastCR) : SBUtils.__Global.CloneArray(Buf, 0, N);
					SendData(Out, false);
					Done += N;
					DoProgress(Total, Done, ref Cancel);
					if (Cancel)
						break;
					TransferKeepAlive();
				}
				if (!Cancel)
					SendData(SBUtils.__Global.EmptyArray(), true);
			}
			catch (Exception)
			{
				CloseDataConnection();
				FinishCompression();
				throw;
			}
			if (Cancel)
			{
				FTransferCancelled = true;
				AbortTransfer();
				if (InMultipleOperation)
					throw new EElFTPInternalMultipleFileOperationCancellationException(__Global.SMultiElementOperationCancelledIntl);
				return;
			}
			FinishTransfer();
		}

		/// <summary>Local text to the network form: each LF that has no CR before it gets one (RFC 959 3.1.1.1).</summary>
		protected internal static byte[] ToNetworkText(byte[] Data, int Len, ref bool LastCR)
		{
			MemoryStream M = new MemoryStream(Len + Len / 16 + 2);
			for (int i = 0; i < Len; i++)
			{
				byte B = Data[i];
				if ((B == 10) && !LastCR)
					M.WriteByte(13);
				M.WriteByte(B);
				LastCR = B == 13;
			}
			return M.ToArray();
		}

		/// <summary>Data bytes out, through MODE Z compression when it is in force (Finish ends the zlib stream).</summary>
		private void SendData(byte[] Data, bool Finish)
		{
			if (FModeZ && FModeZSupported && FZSendContextInitialized)
			{
				int N = (Data == null) ? 0 : Data.Length;
				byte[] Out = new byte[N + N / 2 + 1024];
				uint OutSize = 0;
				SBZlib.__Global.CompressEx(ref FZSendContext, Data ?? SBUtils.__Global.EmptyArray(), (uint)N, ref Out, ref OutSize, Finish);
				if (OutSize > 0)
					SendEnc(false, SBUtils.__Global.CloneArray(Out, 0, (int)OutSize));
				return;
			}
			if ((Data != null) && (Data.Length > 0))
				SendEnc(false, Data);
		}

		protected internal bool IsFileIncludedForUpload(ref TUploadContext Context, TElVFSEntryInformation Entry, string DirName)
		{
			return FileOrDirNameFitsMask(Context.FSAdapter, Entry, DirName);
		}

		protected internal bool IsDirIncludedForUpload(ref TUploadContext Context, string Entry, string DirName)
		{
			return FileOrDirNameFitsMask(Context.FSAdapter, Entry, DirName);
		}

		/// <summary>
		/// Asks the file-operation handler about a remote folder of an upload (its Skip is Overwrite
		/// here: leave this folder out; its Cancel is Skip: end the upload), then makes the folder
		/// with its parents and reports the result.
		/// </summary>
		protected internal void ConditionallyCreateRemoteDirectory(string Path, ref bool Overwrite, ref bool Skip)
		{
			DoFileOperation(TSBFtpFileOperation.ffoMakeDir, Path, "", ref Overwrite, ref Skip);
			if (Skip || Overwrite)
				return;
			int Code = 0;
			string Msg = "";
			try
			{
				CreateCompletePath(Path);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				if (OperationErrorHandling == TSBFTPClientOperationErrorHandlingAction.ftpehaRaise)
					throw;
				Code = (E is ESecureBlackboxError) ? (E as ESecureBlackboxError).ErrorCode : -1;
				Msg = E.Message;
				Overwrite = true;
			}
			bool Cancel = false;
			DoFileOperationResult(TSBFtpFileOperation.ffoMakeDir, Path, "", Code, Msg, ref Cancel);
			if (Cancel)
				Skip = true;
		}

		#endregion

		#region Settings forwarded to the TLS clients

		protected internal void SetFTPBufferSize(int Value)
		{
			if (Value > 0)
				FFTPBufferSize = Value;
		}

		protected internal void SetFTPTextBufferSize(int Value)
		{
			if (Value > 0)
				FFTPTextBufferSize = Value;
		}

		protected internal void SetFTPWriteBufferSize(int Value)
		{
			if (Value > 0)
				FFTPWriteBufferSize = Value;
		}

		protected internal void SetProxySettings(TElFTPProxySettings Value)
		{
			if (Value != null)
				FProxySettings.Assign(Value);
		}

		protected internal void SetDataSocketBinding(SBSocket.TElClientSocketBinding Value)
		{
			if (Value != null)
				FDataSocketBinding.Assign(Value);
		}

		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		protected internal short GetCipherSuite() { return FClient.CipherSuite; }
		protected internal short GetCompressionAlgorithm() { return FClient.CompressionAlgorithm; }
		protected internal bool GetCipherSuites(short Index) { return FClient.GetCipherSuite(Index); }
		protected internal void SetCipherSuites(short Index, bool Value) { FClient.SetCipherSuite(Index, Value); }
		protected internal int GetCipherSuitePriority(short Index) { return FClient.GetCipherSuitePriority(Index); }
		protected internal void SetCipherSuitePriority(short Index, int Value) { FClient.SetCipherSuitePriority(Index, Value); }
		protected internal bool GetECCurve(int Index) { return FClient.get_ECCurves(Index); }
		protected internal void SetECCurve(int Index, bool Value) { FClient.set_ECCurves(Index, Value); }
		protected internal bool GetCompressionAlgorithms(short Index) { return FClient.GetCompressionAlgorithms(Index); }
		protected internal void SetCompressionAlgorithms(short Index, bool Value) { FClient.SetCompressionAlgorithms(Index, Value); }
		protected internal short GetVersion() { return FClient.CurrentVersion; }
		protected internal short GetVersions() { return FClient.Versions; }
		protected internal void SetVersions(short Value) { FClient.Versions = Value; }
		protected internal TElSSLConnectionInfo GetControlConnectionInfo() { return FClient.ConnectionInfo; }
		protected internal TElSSLConnectionInfo GetDataConnectionInfo() { return (FDataClient != null) ? FDataClient.ConnectionInfo : null; }
		protected internal string GetSRPUsername() { return FClient.SRPUsername; }
		protected internal void SetSRPUsername(string Value) { FClient.SRPUsername = Value; }
		protected internal string GetSRPPassword() { return FClient.SRPPassword; }
		protected internal void SetSRPPassword(string Value) { FClient.SRPPassword = Value; }
		protected internal bool GetAutoValidateCertificates() { return FClient.AutoValidateCertificates; }
		protected internal void SetAutoValidateCertificates(bool Value) { FClient.AutoValidateCertificates = Value; }
		protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage() { return FClient.CertStorage; }
		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) { FClient.CertStorage = Value; }
		protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage() { return FClient.ClientCertStorage; }
		protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) { FClient.ClientCertStorage = Value; }
		protected internal TElClientSSLExtensions GetExtensions() { return FClient.Extensions; }
		protected internal TElCustomSSLExtensions GetPeerExtensions() { return FClient.PeerExtensions; }
		protected internal TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode() { return FClient.RenegotiationAttackPreventionMode; }
		protected internal void SetRenegotiationAttackPreventionMode(TSBRenegotiationAttackPreventionMode Value) { FClient.RenegotiationAttackPreventionMode = Value; }
		protected internal short GetSSLOptions() { return FClient.Options; }
		protected internal void SetSSLOptions(short Value) { FClient.Options = Value; }
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams() { return FClient.RemoteSigningParams; }
		protected internal bool GetUseExtendedMasterSecret() { return FClient.UseExtendedMasterSecret; }
		protected internal void SetUseExtendedMasterSecret(bool Value) { FClient.UseExtendedMasterSecret = Value; }

		#endregion
	}
}
