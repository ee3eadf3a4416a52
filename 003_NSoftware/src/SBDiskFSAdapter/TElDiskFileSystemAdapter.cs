// 20.0.8260.1002
using System;
using System.IO;
using SBTypes;
using SBLists;
using SBStringList;
using SBDumper;
using SBCustomFSAdapter;

namespace SBDiskFSAdapter
{
	[PopulateAsyncMethodsAttribute(true)]
	public class TElDiskFileSystemAdapter  : TElCustomFileSystemAdapter
	{
			
		/// <summary>
		/// Handler list behind OnWriteFileTag. WriteFileTag calls it directly. While it is null,
		/// WriteFileTag returns 103474 without touching the disk.
		/// </summary>
		protected internal TElVFSWriteFileTagEvent FOnWriteFileTag;
			
		/// <summary>
		/// Handler list behind OnReadFileTag. ReadFileTag uses it the same way and returns 103474
		/// while it is null.
		/// </summary>
		protected internal TElVFSReadFileTagEvent FOnReadFileTag;
			
		/// <summary>
		/// Handler list behind OnDeleteFileTag. DeleteFileTag uses it the same way and returns
		/// 103474 while it is null.
		/// </summary>
		protected internal TElVFSDeleteFileTagEvent FOnDeleteFileTag;
			
		/// <summary>
		/// Fills an entry record from a FileInfo or DirectoryInfo. Times are taken in UTC,
		/// AccessMode is zeroed and OwnerName is emptied. FullName is left alone, so each caller
		/// sets it from its own view of the path.
		/// </summary>
		protected internal void CopyEntryInfo(FileSystemInfo FSInfo, TElVFSEntryInformation EntryInfo)
		{
			EntryInfo.Name = FSInfo.Name;
			EntryInfo.Attributes = (int)FSInfo.Attributes;
			// This is an equality test, not a bit test. A DirectoryInfo is always sftDirectory.
			// Any other info counts as a directory only when its attributes are exactly Directory,
			// so Directory|Hidden on a non-DirectoryInfo gives sftFile.
			if (!(FSInfo is System.IO.DirectoryInfo) && (int)FSInfo.Attributes != (int)FileAttributes.Directory)
			{
				EntryInfo.FileType = TSBFileType.sftFile;
			}
			else
			{
				EntryInfo.FileType = TSBFileType.sftDirectory;
			}

			// Last-access, creation and last-write times are copied from the UTC properties, so no
			// local-time offset reaches the record.
			EntryInfo.DateAccessed = FSInfo.LastAccessTimeUtc;
			EntryInfo.DateCreated = FSInfo.CreationTimeUtc;
			EntryInfo.DateModified = FSInfo.LastWriteTimeUtc;
			EntryInfo.AccessMode = 0;
			EntryInfo.OwnerName = "";
			// Only a FileInfo has a length. A directory, or any other FileSystemInfo, gets size 0.
			if (FSInfo is System.IO.FileInfo)
			{
				EntryInfo.Size = (FSInfo as System.IO.FileInfo).Length;
			}
			else
			{
				EntryInfo.Size = 0;
			}
		}

		/// <summary>
		/// Appends to List an entry for every item under Path that passes the filter. The filter is
		/// the regex when RegexValue is non-empty, and otherwise each mask in MaskList, one listing
		/// pass per mask. SubPath is the path relative to the first call and prefixes each
		/// FullName. With Recursive set, the method calls itself for every subdirectory, passing
		/// the same List, so all levels land in one flat list. The return value is whatever the
		/// last mask pass left, so a failed pass followed by a successful one still yields true.
		/// </summary>
		protected internal override bool CollectDirectoryEntries(string Path, string SubPath, string RegexValue, TElStringList MaskList, bool Recursive, ArrayList List)
		{
			bool Result = true;
			global::System.Text.RegularExpressions.Regex MyRegex;
			TElVFSEntryInformation EntryInfo;
			DirectoryInfo DirInfo;
			FileSystemInfo[] MyInfos;
			DirectoryInfo[] MyInfos2;
			string MyMask;
			int I;
			int J;
			int N;
			MyRegex = null;
			string t1 = RegexValue;

			MyMask = null;
			// Regex mode lists everything with "*.*" in one pass (N = 1) and filters by name
			// afterwards. MaskList is not read in this mode.
			if (!SBStrUtils.__Global.StringIsEmpty(t1))
			{
				MyRegex = new global::System.Text.RegularExpressions.Regex(RegexValue);
				MyMask = "*.*";
				N = 1;
			}
			else
			{
				// Mask mode runs one pass per mask. An empty MaskList runs no pass and leaves
				// Result true. An item matching two masks, such as "*.txt" and "a*" for "a.txt",
				// is added twice.
				N = MaskList.Count;
			}

			DirInfo = new DirectoryInfo(Path);
			J = N - 1;
			for (I = 0; I <= J; ++I)
			{
				string t2 = RegexValue;

				if (SBStrUtils.__Global.StringIsEmpty(t2))
				{
					// In mask mode the mask changes each pass. In regex mode MyMask stays "*.*"
					// from above.
					MyMask = MaskList[I];
				}

				try
				{
					// The OS wildcard match is done by DirectoryInfo.GetFileSystemInfos. It
					// returns files and directories of this level only, never deeper ones.
					MyInfos = DirInfo.GetFileSystemInfos(MyMask);
					if (MyInfos != null)
					{
						for (int K = 0; K <= MyInfos.Length - 1; ++K)
						{
							string t3 = RegexValue;

							// Without a regex every listed item passes. With one, IsMatch tests
							// the bare name and is not anchored, so the pattern "log" accepts
							// "catalog.txt".
							bool t4 = (SBStrUtils.__Global.StringIsEmpty(t3)) || (MyRegex.IsMatch(MyInfos[K].Name));

							// The "." and ".." names are filtered so that they never become
							// entries.
							if ((t4) && ((MyInfos[K].Name != ".") && (MyInfos[K].Name != "..")))
							{
								EntryInfo = new TElVFSEntryInformation();
								CopyEntryInfo(MyInfos[K], EntryInfo);
								List.Add(EntryInfo);
								string t5 = SubPath;

								// The entry is already in List, and setting FullName afterwards
								// still updates that same object. With SubPath "a/b", separator
								// '/' and name "x.txt", FullName becomes "a/b/x.txt". At the top
								// level (empty SubPath) it is just "x.txt".
								if (!SBStrUtils.__Global.StringIsEmpty(t5))
								{
									EntryInfo.FullName = SubPath + PathSeparator + EntryInfo.Name;
								}
								else
								{
									EntryInfo.FullName = EntryInfo.Name;
								}
							}
						}
					}

					// Each completed pass resets Result to true, whatever an earlier pass left.
					Result = true;
				}
				catch (System.Exception E)
				{
				// If the shared handler says rethrow, the exception leaves the method. Otherwise
				// this pass counts as failed and the next mask is still tried.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = false;
				}
			}

			// Recursion runs once, after all mask passes. GetDirectories here is outside any try,
			// so an error listing subdirectories propagates to the caller.
			if (Recursive)
			{
				MyInfos2 = DirInfo.GetDirectories();
				if (MyInfos2 != null)
				{
					for (I = 0; I <= MyInfos2.Length - 1; ++I)
					{
						if ((MyInfos2[I].Name != ".") && (MyInfos2[I].Name != ".."))
						{
							string t6 = SubPath;
							string NewSubPath;

							if (!SBStrUtils.__Global.StringIsEmpty(t6))
							{
								NewSubPath = SubPath + PathSeparator + MyInfos2[I].Name;
							}
							else
							{
								NewSubPath = MyInfos2[I].Name;
							}

							// The recursive call gets the child's absolute path and relative path.
							// For Path "/data" and child "logs" these are "/data/logs" and "logs".
							// Its boolean result is not used.
							CollectDirectoryEntries(Path + PathSeparator + MyInfos2[I].Name, NewSubPath, RegexValue, MaskList, true, List);
						}
					}
				}
			}

			return Result;
		}

		/// <summary>
		/// Turns the adapter's OpenMode bits and share mode into FileStream arguments and opens a
		/// TElDiskFileStream on the adjusted path. Each exception becomes a numeric code plus
		/// FOpenFileFailureMessage. If that fails and the path is UNC, it retries through the Win32
		/// CreateFile call with equivalent flags and wraps the raw handle. It returns 0 and sets
		/// FileHandle on success.
		/// </summary>
		protected internal override int DoOpenFile(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref object FileHandle)
		{
			int Result = 0;
			string NativePath;
			FileMode NetMode = default(FileMode);
			FileAccess NetAccess = default(FileAccess);
			FileShare NetFlags = default(FileShare);
			uint NtOpenMode = 0;
			uint NtShareMode = 0;
			uint NtCreateMode = 0;
			IntPtr NtFileHandle;
			Microsoft.Win32.SafeHandles.SafeFileHandle NtSafeHandle;
			// The message is cleared first, so a successful open never leaves a stale failure text
			// from an earlier call.
			FOpenFileFailureMessage = "";
			NativePath = AdjustPath(Path);
			// convert the open mode
			if ((OpenMode & 0x00000010) != 0)
			{
				// The bits are checked in a fixed order: truncate (0x10), append (0x08), create
				// (0x04), then the read (0x01) and write (0x02) combinations. OpenMode 0x11
				// therefore takes the truncate branch. With none of these bits set, NetMode and
				// NetAccess keep their default value 0, which FileStream rejects with
				// ArgumentOutOfRangeException. That exception is caught below as
				// ArgumentException, giving 103511.
				NetMode = FileMode.OpenOrCreate;
				NetAccess = FileAccess.Write;
			}
			else
				if ((OpenMode & 0x00000008) != 0)
			{
				NetMode = FileMode.Append;
				NetAccess = FileAccess.Write;
			}
			else
				if ((OpenMode & 0x00000004) != 0)
			{
				NetMode = FileMode.Create;
				NetAccess = FileAccess.Write;
			}
			else
				if ((OpenMode & 0x00000001) != 0 && (OpenMode & 0x00000002) == 0)
			{
				NetMode = FileMode.Open;
				NetAccess = FileAccess.Read;
			}
			else
				if ((OpenMode & 0x00000001) == 0 && (OpenMode & 0x00000002) != 0)
			{
				NetMode = FileMode.OpenOrCreate;
				NetAccess = FileAccess.Write;
			}
			else
				if ((OpenMode & 0x00000001) != 0 && (OpenMode & 0x00000002) != 0)
			{
				NetMode = FileMode.Open;
				NetAccess = FileAccess.ReadWrite;
			}

			// convert the share mode
			switch (ShareMode)
			{
				// FileShare names what other openers may still do, so DenyRead maps to Write and
				// DenyWrite maps to Read. A share mode not listed here leaves NetFlags at
				// default(FileShare), which is None.
				case TSBFileShareMode.ssmExclusive:
					NetFlags = FileShare.None;
					break;
				case TSBFileShareMode.ssmDenyRead:
					NetFlags = FileShare.Write;
					break;
				case TSBFileShareMode.ssmDenyWrite:
					NetFlags = FileShare.Read;
					break;
				case TSBFileShareMode.ssmNone:
					NetFlags = FileShare.ReadWrite;
					break;
			}

			try
			{
				// The stream keeps a reference to this adapter in FAdapter.
				FileHandle = new TElDiskFileStream(NativePath, NetMode, NetAccess, NetFlags);
				(FileHandle as TElDiskFileStream).FAdapter = this;
			}
			catch (System.Security.SecurityException E)
			{
				// Exceptions are written to the dumper only when one is installed and its level is
				// not ddlNone. The same guard repeats in every catch block of this class.
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				// Each expected exception type gets its own code. ArgumentException,
				// PathTooLongException and NotSupportedException all give 103511. The message
				// appends the native path for the caller.
				Result = 103429;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.IO.FileNotFoundException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				Result = 103426;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.IO.DirectoryNotFoundException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				Result = 103427;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.ArgumentException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				Result = 103511;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.IO.PathTooLongException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				Result = 103511;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.NotSupportedException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
				}

				Result = 103511;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}
			catch (System.Exception E)
			{
				// Any other exception goes to the shared handler, which either rethrows or lets
				// the open fail with 103429.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				Result = 103429;
				FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
			}

			// if truncate mode, set the length to 0
			if ((Result == 0 && (OpenMode & 0x00000010) != 0))
			{
				// Truncate opened with OpenOrCreate, so a missing file is created. An existing
				// file is cut to zero length here, only after a successful open.
				FileSetSize(FileHandle, 0);
			}

			// The fallback runs only when the managed open failed and the adjusted path is UNC. A
			// local path that failed returns its code at once.
			if ((Result != 0 && __Global.IsUncPath(NativePath)))
			{
				if ((OpenMode & 0x00000010) != 0)
				{
					// truncate
					NtOpenMode = __Global.GENERIC_WRITE;
					// In this path truncate uses TRUNCATE_EXISTING rather than OpenOrCreate. A
					// missing file therefore fails here instead of being created.
					NtCreateMode = (uint)__Global.TRUNCATE_EXISTING;
					NetAccess = FileAccess.Write;
				}
				else
					if ((OpenMode & 0x00000008) != 0)
				{
					// append
					NtOpenMode = __Global.GENERIC_WRITE;
					// Append uses OPEN_ALWAYS, which leaves the position at the start of the file.
					// The seek to the end happens after the open.
					NtCreateMode = (uint)__Global.OPEN_ALWAYS;
					NetAccess = FileAccess.Write;
				}
				else
					if ((OpenMode & 0x00000004) != 0)
				{
					// create
					NtOpenMode = __Global.GENERIC_WRITE;
					NtCreateMode = (uint)__Global.CREATE_ALWAYS;
					NetAccess = FileAccess.Write;
				}
				else
					if ((OpenMode & 0x00000001) != 0 && (OpenMode & 0x00000002) == 0)
				{
					// read only
					NtOpenMode = __Global.GENERIC_READ;
					NtCreateMode = (uint)__Global.OPEN_EXISTING;
					NetAccess = FileAccess.Read;
				}
				else
					if ((OpenMode & 0x00000001) == 0 && (OpenMode & 0x00000002) != 0)
				{
					// open or create new
					NtOpenMode = __Global.GENERIC_WRITE;
					NtCreateMode = (uint)__Global.OPEN_ALWAYS;
					NetAccess = FileAccess.Write;
				}
				else
					if ((OpenMode & 0x00000001) != 0 && (OpenMode & 0x00000002) != 0)
				{
					// read-write, open or fail
					NtOpenMode = (__Global.GENERIC_READ | __Global.GENERIC_WRITE);
					NtCreateMode = (uint)__Global.OPEN_EXISTING;
					NetAccess = FileAccess.ReadWrite;
				}

				// convert the share mode
				switch (ShareMode)
				{
					// The Win32 share flags follow the same meaning as the FileShare mapping
					// above. A share mode not listed falls to 0, which is exclusive.
					case TSBFileShareMode.ssmExclusive:
						NtShareMode = (uint)0;
						break;
					case TSBFileShareMode.ssmDenyRead:
						NtShareMode = __Global.FILE_SHARE_WRITE;
						break;
					case TSBFileShareMode.ssmDenyWrite:
						NtShareMode = __Global.FILE_SHARE_READ;
						break;
					case TSBFileShareMode.ssmNone:
						NtShareMode = (__Global.FILE_SHARE_READ | __Global.FILE_SHARE_WRITE);
						break;
					default:
						NtShareMode = (uint)0;
						break;
				}

				try
				{
					// The call passes no security attributes, normal file attributes and no
					// template handle. An invalid handle is turned into DiskWin32Exception, so
					// that it reaches the catch that returns 103424.
					NtFileHandle = __Global.CreateFile(NativePath, NtOpenMode, NtShareMode, IntPtr.Zero, NtCreateMode, (uint)__Global.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
					if (NtFileHandle == __Global.INVALID_HANDLE_VALUE)
					{
						Exception TmpE = new DiskWin32Exception();
						throw TmpE;
					}

					// ownsHandle is true, so closing or disposing the stream also closes the
					// native handle.
					NtSafeHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(NtFileHandle, true);
					FileHandle = new TElDiskFileStream(NtSafeHandle, NetAccess);
					(FileHandle as TElDiskFileStream).FAdapter = this;
					Result = 0;
				}
				catch (DiskWin32Exception E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DoOpenFile", E);
					}

					Result = 103424;
					FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;

					Result = 103429;
					FOpenFileFailureMessage = E.Message + ", Path: " + NativePath;
				}

				// move to eof
				if ((OpenMode & 0x00000008) != 0)
				{
					// This seek runs even when the fallback failed. FileSeek returns -1 without
					// throwing when FileHandle is not a FileStream.
					FileSeek(FileHandle, 0, TSBFileSeekOrigin.sfsoEnd);
				}
			}

			return Result;
		}

		/// <summary>
		/// Closing the FileStream releases the OS handle. A null handle is ignored.
		/// </summary>
		protected internal override void DoCloseFile(object FileHandle)
		{
			if (FileHandle != null)
			{
				(FileHandle as System.IO.FileStream).Close();
			}
		}

		protected internal override void ReleaseHandle(object FileHandle)
		{
			base.ReleaseHandle(FileHandle);
		}

		/// <summary>
		/// Resolves Path to a native path. When BasePath is null or empty and Path is relative, the
		/// path is joined onto the process current directory. Otherwise it is joined onto BasePath,
		/// and an absolute Path with an empty BasePath also goes this way.
		/// </summary>
		public override string AdjustPath(string Path)
		{
			int t1;

			
			{
				string t2 = BasePath;

				if (t2 != null)
					t1 = t2.Length;
				else
					t1 = 0;
			}

			string CurDir;
			// The third JoinPaths argument says whether BasePath is non-empty. In this branch
			// BasePath is known to be empty, so the argument is always false. With current
			// directory "/srv" and Path "docs/a.txt", the call is JoinPaths("/srv", "docs/a.txt",
			// false).
			if (t1 == 0 && (!(IsAbsolutePath(Path))))
			{
				try
				{
					CurDir = Directory.GetCurrentDirectory();
				}
				catch (System.Exception)
				{
					// If the current directory cannot be read, "/" is used so that a path can
					// still be built.
					CurDir = "/";
				}

				int t4;

				
				{
					string t5 = BasePath;

					if (t5 != null)
						t4 = t5.Length;
					else
						t4 = 0;
				}

				return JoinPaths(CurDir, Path, (t4 > 0));
			}
			else
			{
				int t7;

				
				{
					string t8 = BasePath;

					if (t8 != null)
						t7 = t8.Length;
					else
						t7 = 0;
				}

				return JoinPaths(BasePath, Path, (t7 > 0));
			}
		}

		/// <summary>
		/// Builds a new disk adapter with the same base path, case sensitivity, both separators and
		/// tag handlers. Other state, such as the last open failure message, starts fresh.
		/// </summary>
		public override TElCustomFileSystemAdapter Clone()
		{
			TElDiskFileSystemAdapter Result = new TElDiskFileSystemAdapter();
			Result.BasePath = FBasePath;
			Result.CaseSensitive = FCaseSensitive;
			Result.PathSeparator = FPathSeparator;
			Result.PathSeparator2 = FPathSeparator2;
			// Adding through the events uses Delegate.Combine with a null list, so the clone gets
			// the whole handler list of this adapter.
			Result.OnWriteFileTag += FOnWriteFileTag;
			Result.OnReadFileTag += FOnReadFileTag;
			Result.OnDeleteFileTag += FOnDeleteFileTag;
			return Result;
		}

		/// <summary>
		/// Opens through FileOpen and hands back the handle as a Stream.
		/// </summary>
		public override int GetFileStream(string Path, uint OpenMode, TSBFileShareMode ShareMode, ref Stream FileStream)
		{
			int Result;
			object FileHandle;
			FileHandle = null;
			Result = FileOpen(Path, OpenMode, ShareMode, ref FileHandle);
			// A stream is returned only when the code is 0 and a handle exists. A handle that is
			// not a TElDiskFileStream casts to null.
			if (Result == 0 && FileHandle != null)
			{
				FileStream = (FileHandle as TElDiskFileStream);
			}
			else
			{
				FileStream = null;
			}

			return Result;
		}

		/// <summary>
		/// Both existence checks go through AdjustPath, so relative paths resolve against BasePath
		/// or the current directory. File.Exists is false for a directory.
		/// </summary>
		public override bool FileExists(string Path)
		{
			return File.Exists(AdjustPath(Path));
		}

		public override bool DirectoryExists(string Path)
		{
			return Directory.Exists(AdjustPath(Path));
		}

		/// <summary>
		/// Deletes one file. A missing path returns 103426 before the disk is touched. A delete
		/// error returns 103429 unless the shared handler rethrows.
		/// </summary>
		public override int FileDelete(string Path)
		{
			int Result;
			string NativePath = AdjustPath(Path);
			// FileExists receives the raw Path and adjusts it again, so it checks the same native
			// path as NativePath.
			if (!(FileExists(Path)))
			{
				return 103426;
			}
			else
			{
				try
				{
					File.Delete(NativePath);
					Result = 0;
				}
				catch (System.Exception E)
				{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = 103429;
				}
			}

			return Result;
		}

		/// <summary>
		/// Moves a file between two adjusted paths and maps each exception type to a code.
		/// </summary>
		public override int FileMove(string FromName, string ToName)
		{
			try
			{
				// The catch order matters. FileNotFound, DirectoryNotFound and PathTooLong all
				// derive from IOException, so they must come before the IOException catch or they
				// would return 103504 instead of 103427.
				File.Move(AdjustPath(FromName), AdjustPath(ToName));
				return 0;
			}
			catch (System.ArgumentException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103427;
			}
			catch (System.IO.PathTooLongException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103427;
			}
			catch (System.IO.FileNotFoundException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103427;
			}
			catch (System.IO.DirectoryNotFoundException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103427;
			}
			catch (System.Security.SecurityException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103429;
			}
			catch (System.UnauthorizedAccessException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103429;
			}
			catch (System.IO.IOException E)
			{
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "FileMove", E);
				}

				return 103504;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				return 104448;
			}
		}

		/// <summary>
		/// Removes a directory. A missing one returns 103427 without touching the disk.
		/// </summary>
		public override int DirectoryRemove(string Path)
		{
			int Result;
			string NativePath = AdjustPath(Path);
			if (!(DirectoryExists(Path)))
			{
				return 103427;
			}
			else
			{
				try
				{
					// Directory.Delete without the recursive flag fails on a non-empty directory.
					// That failure ends in the catch below with 103429, unless the handler
					// rethrows.
					Directory.Delete(NativePath);
					Result = 0;
				}
				catch (System.Exception E)
				{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = 103429;
				}
			}

			return Result;
		}

		/// <summary>
		/// Creates a directory and any missing parents, parent first. An existing directory returns
		/// 0, and a null or empty path returns 103427. Result starts at 0, so it stays 0 when
		/// CreateDirectory does not throw.
		/// </summary>
		public override int DirectoryMake(string Path)
		{
			int Result = default;
			string NativePath;
			char C;
			string ParentDir = null;
			string BaseName2 = null;
			string t1 = Path;

			if (t1 == null || t1.Length == 0)
			{
				Result = 103427;
				return Result;
			}

			NativePath = Path;
			try
			{
				// One trailing separator is stripped, so "a/b/" is checked as "a/b".
				// PathSeparator2 counts only when it is not the zero char.
				C = NativePath[NativePath.Length - 1];
				if (C == PathSeparator || (PathSeparator2 != (char)0 && C == PathSeparator2))
				{
					NativePath = NativePath.Substring(0, NativePath.Length - 1);
				}

				// This check uses the trimmed path. An existing directory returns 0 at once, and
				// creation is skipped.
				if (DirectoryExists(NativePath))
				{
					Result = 0;
					return Result;
				}

				try
				{
					// SplitPath breaks "a/b/c" into the parent "a/b" and the last name "c". A
					// missing parent is built by recursion first. The recursive result is not
					// checked, and Directory.CreateDirectory below also creates any missing
					// intermediate directories.
					SplitPath(NativePath, ref ParentDir, ref BaseName2);
					if (!(DirectoryExists(ParentDir)))
					{
						DirectoryMake(ParentDir);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref ParentDir);
					SBUtils.__Global.ReleaseString(ref BaseName2);
				}

				// The native path here is rebuilt from the original Path, not from the trimmed
				// copy.
				NativePath = AdjustPath(Path);
				try
				{
					Directory.CreateDirectory(NativePath);
				}
				catch (System.IO.DirectoryNotFoundException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DirectoryMake", E);
					}

					Result = 103427;
				}
				catch (System.Security.SecurityException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DirectoryMake", E);
					}

					Result = 103429;
				}
				catch (System.UnauthorizedAccessException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "DirectoryMake", E);
					}

					Result = 103429;
				}
				catch (System.Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;

					Result = 104448;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref NativePath);
			}

			return Result;
		}

		/// <summary>
		/// Returns the number of bytes read, which is 0 at end of file. Any failure, or a handle
		/// that is not a FileStream, returns 0 with ErrorCode 103454.
		/// </summary>
		public override int FileRead(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode)
		{
			int Result = 0;

			ErrorCode = 0;
			try
			{
				if (FileHandle is System.IO.FileStream)
				{
					Result = (FileHandle as System.IO.FileStream).Read(Buffer, Index, Size);
				}
				else
				{
					// A wrong handle type is reported through ErrorCode, not by throwing.
					ErrorCode = 103454;
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				ErrorCode = 103454;
			}

			return Result;
		}

		/// <summary>
		/// Writes Size bytes in one call and returns Size on success. On failure it returns 0 with
		/// ErrorCode 103455. The inner try catches Write errors. The outer try covers anything
		/// raised before the write.
		/// </summary>
		public override int FileWrite(object FileHandle, byte[] Buffer, int Index, int Size, ref int ErrorCode)
		{
			int Result = 0;

			ErrorCode = 0;
			try
			{
				if (FileHandle is System.IO.FileStream)
				{
					try
					{
						(FileHandle as System.IO.FileStream).Write(Buffer, Index, Size);
						// FileStream.Write either writes every byte or throws, so reporting Size
						// here is exact.
						Result = Size;
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
						ErrorCode = 103455;
					}
				}
				else
				{
					ErrorCode = 103455;
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				ErrorCode = 103455;
			}

			return Result;
		}

		/// <summary>
		/// Moves the stream position and returns the new absolute position, or -1 when the handle
		/// is not a FileStream or the seek fails.
		/// </summary>
		public override long FileSeek(object FileHandle, long Position, TSBFileSeekOrigin Origin)
		{
			long Result = 0;

			try
			{
				if (FileHandle is System.IO.FileStream)
				{
					// convert seek origin
					SeekOrigin NetOrigin = default(SeekOrigin);
					// sfsoCurrent and sfsoEnd map directly. Every other origin counts from the
					// beginning.
					switch (Origin)
					{
						case TSBFileSeekOrigin.sfsoCurrent:
							NetOrigin = SeekOrigin.Current;
							break;
						case TSBFileSeekOrigin.sfsoEnd:
							NetOrigin = SeekOrigin.End;
							break;
						default:
							NetOrigin = SeekOrigin.Begin;
							break;
					}

					Result = (FileHandle as System.IO.FileStream).Seek(Position, NetOrigin);
				}
				else
				{
					Result = -1;
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				Result = -1;
			}

			return Result;
		}

		/// <summary>
		/// Changes the file length through the FileStream. No status is returned: a wrong handle
		/// type is ignored, and errors are swallowed unless the shared handler rethrows.
		/// </summary>
		public override void FileSetSize(object FileHandle, long NewSize)
		{
			try
			{
				if (FileHandle is System.IO.FileStream)
				{
					// The position is first pulled back to the new end. With the position at 500
					// and a new size of 100, the position becomes 100 before SetLength(100).
					if ((FileHandle as System.IO.FileStream).Position > NewSize)
					{
						(FileHandle as System.IO.FileStream).Position = NewSize;
					}

					(FileHandle as System.IO.FileStream).SetLength(NewSize);
				}
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;
			}
		}

		/// <summary>
		/// Size and position both come from the FileStream. Both return -1 for any other handle,
		/// and neither catches exceptions.
		/// </summary>
		public override long FileGetSize(object FileHandle)
		{
			long Result;
			if (FileHandle is System.IO.FileStream)
			{
				Result = (FileHandle as System.IO.FileStream).Length;
			}
			else
			{
				Result = -1;
			}

			return Result;
		}

		public override long FileGetPosition(object FileHandle)
		{
			long Result;
			if (FileHandle is System.IO.FileStream)
			{
				Result = (FileHandle as System.IO.FileStream).Position;
			}
			else
			{
				Result = -1;
			}

			return Result;
		}

		/// <summary>
		/// Tags are not stored by this adapter at all. Each tag call is passed to the matching
		/// handler, which sets the result code by reference starting from 0.
		/// </summary>
		public override int WriteFileTag(string Path, string TagName, string TagValue)
		{
			int Result = default;
			// With no handler attached, the code 103474 is returned.
			if (FOnWriteFileTag != null)
			{
				FOnWriteFileTag(this, Path, TagName, TagValue, ref Result);
			}
			else
			{
				Result = 103474;
			}

			return Result;
		}

		public override int ReadFileTag(string Path, string TagName, ref string TagValue)
		{
			int Result = default;
			if (FOnReadFileTag != null)
			{
				FOnReadFileTag(this, Path, TagName, ref TagValue, ref Result);
			}
			else
			{
				Result = 103474;
			}

			return Result;
		}

		public override int DeleteFileTag(string Path, string TagName)
		{
			int Result = default;
			if (FOnDeleteFileTag != null)
			{
				FOnDeleteFileTag(this, Path, TagName, ref Result);
			}
			else
			{
				Result = 103474;
			}

			return Result;
		}

		/// <summary>
		/// Reads the three file times and returns them in UTC. It returns 104536 when IsAccessible
		/// is false, and 103429 when a time cannot be read, unless the handler rethrows.
		/// </summary>
		public override int FileGetTimes(string Path, ref DateTime CreationTime, ref DateTime ModificationTime, ref DateTime LastAccessTime)
		{
			int Result;
			string NativePath;
			// Accessibility is checked before any path work, so nothing touches the disk when it
			// fails.
			if (!(IsAccessible()))
			{
				Result = 104536;
				return Result;
			}

			NativePath = AdjustPath(Path);
			try
			{
				// The File getters return local time, and ToUniversalTime converts each to UTC.
				// The values therefore match the UTC fields that CopyEntryInfo fills.
				CreationTime = File.GetCreationTime(NativePath).ToUniversalTime();
				LastAccessTime = File.GetLastAccessTime(NativePath).ToUniversalTime();
				ModificationTime = File.GetLastWriteTime(NativePath).ToUniversalTime();
				Result = 0;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

				Result = 103429;
			}

			return Result;
		}

		/// <summary>
		/// Fills EntryInfo for a file or directory at the adjusted path. When neither exists it
		/// returns 103426 and EntryInfo is not touched. After a success the three times are read
		/// again through FileGetTimes.
		/// </summary>
		public override int GetEntryInformation(string Path, TElVFSEntryInformation EntryInfo)
		{
			int Result;
			string NativePath;
			DateTime ModificationTime;
			DateTime CreationTime;
			DateTime LastAccessTime;
			CreationTime = default(DateTime);
			ModificationTime = default(DateTime);
			LastAccessTime = default(DateTime);
			Result = 103426;
			NativePath = AdjustPath(Path);
			if (File.Exists(NativePath))
			{
				try
				{
					CopyEntryInfo(new System.IO.FileInfo(NativePath), EntryInfo);
					// For a single file, FullName is set to the bare name. The directory branch
					// below leaves FullName as it was.
					EntryInfo.FullName = EntryInfo.Name;
					Result = 0;
				}
				catch (System.Security.SecurityException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "GetEntryInformation", E);
					}

					Result = 103429;
				}
				catch (System.UnauthorizedAccessException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "GetEntryInformation", E);
					}

					Result = 103429;
				}
				catch (System.Exception E)
				{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = 104448;
				}
			}
			else
				if (Directory.Exists(NativePath))
			{
				try
				{
					CopyEntryInfo(new System.IO.DirectoryInfo(NativePath), EntryInfo);
					Result = 0;
				}
				catch (System.Security.SecurityException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "GetEntryInformation", E);
					}

					Result = 103429;
				}
				catch (System.UnauthorizedAccessException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "GetEntryInformation", E);
					}

					Result = 103429;
				}
				catch (System.Exception E)
				{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = 104448;
				}
			}

			if (Result == 0)
			{
				// These times replace the UTC values that CopyEntryInfo stored. The return code of
				// FileGetTimes is not checked, so if the read fails the default DateTime values
				// are written.
				FileGetTimes(Path, ref CreationTime, ref ModificationTime, ref LastAccessTime);
				EntryInfo.DateAccessed = LastAccessTime;
				EntryInfo.DateCreated = CreationTime;
				EntryInfo.DateModified = ModificationTime;
			}

			return Result;
		}

		/// <summary>
		/// Applies the parts of EntryInfo selected by InfoFlags. Bit 1 sets the attributes, bit 2
		/// the modification time, bit 4 the creation time and bit 8 the access time. When both
		/// groups run, the time group's code replaces the code from the attribute step.
		/// </summary>
		public override int SetEntryInformation(string Path, TElVFSEntryInformation EntryInfo, int InfoFlags)
		{
			int Result;
			string NativePath = AdjustPath(Path);
			FileAttributes TmpFlags;
			Result = 103474;
			if ((InfoFlags & 1) != 0)
			{
				// Only ReadOnly, Hidden, System and Archive are carried over, on top of Normal.
				// For Attributes ReadOnly|Directory (0x11) the result is Normal|ReadOnly, and the
				// Directory bit is dropped.
				TmpFlags = FileAttributes.Normal;
				if ((EntryInfo.Attributes & (int)FileAttributes.ReadOnly) != 0)
				{
					TmpFlags |= FileAttributes.ReadOnly;
				}

				if ((EntryInfo.Attributes & (int)FileAttributes.Hidden) != 0)
				{
					TmpFlags |= FileAttributes.Hidden;
				}

				if ((EntryInfo.Attributes & (int)FileAttributes.System) != 0)
				{
					TmpFlags |= FileAttributes.System;
				}

				if ((EntryInfo.Attributes & (int)FileAttributes.Archive) != 0)
				{
					TmpFlags |= FileAttributes.Archive;
				}

				if ((EntryInfo.Attributes & (int)FileAttributes.Archive) != 0)
				{
					TmpFlags |= FileAttributes.Archive;
				}

				try
				{
					File.SetAttributes(NativePath, TmpFlags);
					Result = 0;
				}
				catch (System.IO.DirectoryNotFoundException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
					}

					Result = 103427;
				}
				catch (System.IO.FileNotFoundException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
					}

					Result = 103426;
				}
				catch (System.UnauthorizedAccessException E)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
					}

					Result = 103429;
				}
				catch (System.Exception E)
				{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

					Result = 104448;
				}
			}
			else
			{
				// When bit 1 is clear, the attribute step counts as done with 0.
				Result = 0;
			}

			// The file case is tried first, then the directory case. The setters use the UTC
			// values from EntryInfo as they are. Each time is written only when its own bit is
			// set.
			if ((InfoFlags & (2 | 4 | 8)) != 0)
			{
				if (File.Exists(AdjustPath(Path)))
				{
					try
					{
						if ((InfoFlags & 2) != 0)
						{
							File.SetLastWriteTimeUtc(NativePath, EntryInfo.DateModified);
						}

						if ((InfoFlags & 8) != 0)
						{
							File.SetLastAccessTimeUtc(NativePath, EntryInfo.DateAccessed);
						}

						if ((InfoFlags & 4) != 0)
						{
							File.SetCreationTimeUtc(NativePath, EntryInfo.DateCreated);
						}

						Result = 0;
					}
					catch (System.IO.FileNotFoundException E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
						}

						Result = 103426;
					}
					catch (System.UnauthorizedAccessException E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
						}

						Result = 103429;
					}
					catch (System.Exception E)
					{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

						Result = 104448;
					}
				}
				else
					if (Directory.Exists(AdjustPath(Path)))
				{
					try
					{
						if ((InfoFlags & 2) != 0)
						{
							Directory.SetLastWriteTimeUtc(NativePath, EntryInfo.DateModified);
						}

						if ((InfoFlags & 8) != 0)
						{
							Directory.SetLastAccessTimeUtc(NativePath, EntryInfo.DateAccessed);
						}

						if ((InfoFlags & 4) != 0)
						{
							Directory.SetCreationTimeUtc(NativePath, EntryInfo.DateCreated);
						}

						Result = 0;
					}
					catch (System.IO.DirectoryNotFoundException E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
						}

						Result = 103427;
					}
					catch (System.UnauthorizedAccessException E)
					{
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBDiskFSAdapter", "TElDiskFileSystemAdapter", "SetEntryInformation", E);
						}

						Result = 103429;
					}
					catch (System.Exception E)
					{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				throw;

						Result = 104448;
					}
				}
				else
				{
					// When neither a file nor a directory exists, the result is 103427, which
					// replaces any code from the attribute step.
					Result = 103427;
				}
			}

			return Result;
		}

		/// <summary>
		/// Path.GetFullPath resolves against the process current directory. BasePath and AdjustPath
		/// play no part here.
		/// </summary>
		public override string GetFullPath(string FileName)
		{
			return Path.GetFullPath(FileName);
		}

		public event TElVFSWriteFileTagEvent OnWriteFileTag
		{
			add
			{
				// The add and remove accessors edit the backing fields through Delegate.Combine
				// and Delegate.Remove. Removing the last handler leaves the field null, and the
				// tag call then returns 103474 again.
				FOnWriteFileTag = global::System.Delegate.Combine(FOnWriteFileTag, value) as TElVFSWriteFileTagEvent;
			}

			remove
			{
				FOnWriteFileTag = global::System.Delegate.Remove(FOnWriteFileTag, value) as TElVFSWriteFileTagEvent;
			}
		}

		public event TElVFSReadFileTagEvent OnReadFileTag
		{
			add
			{
				FOnReadFileTag = global::System.Delegate.Combine(FOnReadFileTag, value) as TElVFSReadFileTagEvent;
			}

			remove
			{
				FOnReadFileTag = global::System.Delegate.Remove(FOnReadFileTag, value) as TElVFSReadFileTagEvent;
			}
		}

		public event TElVFSDeleteFileTagEvent OnDeleteFileTag
		{
			add
			{
				FOnDeleteFileTag = global::System.Delegate.Combine(FOnDeleteFileTag, value) as TElVFSDeleteFileTagEvent;
			}

			remove
			{
				FOnDeleteFileTag = global::System.Delegate.Remove(FOnDeleteFileTag, value) as TElVFSDeleteFileTagEvent;
			}
		}
	}
}
