using System;
using System.Text.RegularExpressions;
using SBCustomFSAdapter;
using SBExprEval;
using SBStringList;
using SBTypes;
using SBBaseClasses;
using SBDumper;
using SBSSLCommon;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBCustomFSAdapter.__Global;
using static SBDumper.__Global;

namespace SBSimpleFTPS 
{
	/// <summary>
	/// Implements an FTPS client component.
	/// </summary>
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		/// <summary>Copies local files to a remote machine.</summary>
		/// <remarks> Call this method to copy the local files specified by Path and Mask to the remote machine. <br/>
		/// Mask is a filter applied to the names. <br/>
		/// RemotePath is a directory on the remote machine to copy files to.</remarks>
		/// <param name="LocalPath">The directory from which files will be copyed.</param>
		/// <param name="LocalMask">Determines the files to be copied.</param>
		/// <param name="RemotePath">The destination directory.</param>
		/// <param name="Mode">Determines the data transfer mode.</param>
		/// <param name="CopyMode">Determines the results of the operation.</param>
		/// <param name="CaseSensitive">Determines whether LocalMask is case-sensitive.</param>
		/// <param name="CaseConversion">Determines case conversion used with file or directory remote names.</param>
		/// <param name="Recursive">Determines whether LocalMask is applied recursively to all files found in the target folder.</param>
		public void UploadFiles(string LocalPath,string LocalMask,string RemotePath,TSBFileTransferMode Mode,TSBFileCopyMode CopyMode,bool CaseSensitive,TSBCaseConversion CaseConversion,bool Recursive)
		{
			// The upload context carries the file system adapter that every local path operation
			// below goes through, so enumeration, separators and deletion all follow the same
			// adapter.
			TElSimpleFTPSClient.TUploadContext ms = default(TElSimpleFTPSClient.TUploadContext);
			ms.FSAdapter = CurrentFSAdapter();
			int i,j;
			string LocalPath2, fn2, rn;
			bool SkipAll,Overwrite;
			bool Skip;
			int AbortCode;
			string AbortMessage;
			TElVFSEntryInformationList Files;
			int ErrorCode;
			SBStringList.TElStringList DirList,CroppedDirList,MoveList;
			SBStringList.TElStringList DCList=null;

			SkipAll = false;
			AbortCode = 0;
			AbortMessage = EmptyString;
			// A move list is needed only when sources are deleted after the whole batch. It is
			// created and freed (at the end of the method) under the same condition.
			if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
				MoveList = new SBStringList.TElStringList();
			else
				MoveList = null;

			try
			{
				// The created-paths list is rebuilt for each call and freed in the inner finally,
				// so it never outlives one upload.
				FCreatedPaths = new SBStringList.TElStringList();
				DirList    = new SBStringList.TElStringList();
				CroppedDirList = new SBStringList.TElStringList();

				try
				{
					// Entry names are relative to LocalPath, because later steps rebuild the local
					// path as LocalPath plus a separator plus the name.
					ErrorCode = ms.FSAdapter.EnumDirectoryEntries(LocalPath,LocalMask,Recursive,out Files);
					try
					{
						if (ErrorCode != 0) 
							RaiseVFSAdapterError(ErrorCode, LocalPath);

						// Get the list of all directories
						for (i = 0; i <= Files.Count - 1; i++)
						{
							if (Files[i].FileType == TSBFileType.sftDirectory)
							{
								LocalPath2 = Files[i].FullName;
								// A trailing separator is added so the prefix test below matches
								// only entries inside the directory. For example, "a\" is not a
								// prefix of "ab\x", while "a" would be.
								if (!StringEndsWith(LocalPath2, new string(ms.FSAdapter.PathSeparator, 1)) &&
									!StringEndsWith(LocalPath2, new string(ms.FSAdapter.PathSeparator2, 1)))
									LocalPath2 = LocalPath2 + new string(ms.FSAdapter.PathSeparator, 1);
								DirList.Add(LocalPath2);
							}
						}

						if (!CopyEmptyDirs)
						{
							for (i = 0; i <= DirList.Count - 1; i++)
							{
								for (j = 0; j <= Files.Count - 1; j++)
								{
									// A directory is kept when some enumerated entry's name starts
									// with its path, that is, when it holds at least one entry. A
									// parent that holds only an empty subdirectory is therefore
									// still kept.
									if (StringIndexOf(Files[j].FullName, DirList[i]) == 0)
									{
										CroppedDirList.Add(DirList[i]);
										break;
									}
								}
							}
						}

						// DCList only aliases one of the two lists, so it is never freed on its
						// own.
						if (FCopyEmptyDirs)
							DCList = DirList;
						else
							DCList = CroppedDirList;

						// Create all dirs
						for (i = 0; i <= DCList.Count - 1; ++i)
						{
							LocalPath2 = DCList[i];
							// Case conversion changes only the remote name. The local name is used
							// unchanged when the file is read.
							if (CaseConversion == TSBCaseConversion.ccLowerCase)
								fn2 = LocalPath2.ToLower();
							else if (CaseConversion == TSBCaseConversion.ccUpperCase)
								fn2 = LocalPath2.ToUpper();
							else
								fn2 = LocalPath2;

							// RemotePath and the name are joined with exactly one slash. For
							// example, "/in" and "sub\" give "/in/sub\", and the replace below
							// turns that into "/in/sub/".
							if (!StringEndsWith(RemotePath, "/"))
								rn = RemotePath + "/" + fn2;
							else
								rn = RemotePath + fn2;

							if (ms.FSAdapter.PathSeparator != '/')
								rn = StringReplace(rn, new string(ms.FSAdapter.PathSeparator, 1), "/");

							// Both flags are reset for each directory, because the callback only
							// sets them.
							Overwrite = false;
							Skip = false;
							// Existing remote directories are not created again, and the callback
							// is not asked about them.
							if (!DirectoryExists(rn))
								ConditionallyCreateRemoteDirectory(rn, ref Overwrite, ref Skip);

							// Skip ends the whole upload. Because return leaves before the
							// on-completion delete step, no local file is removed in that case.
							if (Skip) 
								return;

							// Drop the entries that belong to the skipped directory
							if (Overwrite)
							{
								j = 0;
								// The index advances only when nothing is removed, because a
								// removal shifts the next entry into slot j.
								while (j < Files.Count) 
								{
									if (IsFileIncludedForUpload(ref ms, Files[j], LocalPath2))
										Files.Remove(j);
									else
										j++;
								}

								// Only later directories are scanned, because the ones before i
								// have already been handled.
								j = i + 1;
								while (j < DCList.Count) 
								{
									if (IsDirIncludedForUpload( ref ms,DCList[j], LocalPath2))
										DCList.RemoveAt(j);
									else
										j++;
								}
							}
						}

						// Copy all files to remote machine
						for (i = 0; i <= Files.Count - 1; i++)
						{
							// Directories were handled in the loop above; this loop uploads only
							// files.
							if (Files[i].FileType == TSBFileType.sftDirectory)
								continue;

							LocalPath2 = Files[i].FullName;

							if (CaseConversion == TSBCaseConversion.ccLowerCase)
								fn2 = StringToLower(LocalPath2);
							else if (CaseConversion == TSBCaseConversion.ccUpperCase)
								fn2 = StringToUpper(LocalPath2);
							else
								fn2 = LocalPath2;

							if (!StringEndsWith(RemotePath, "/"))
								rn = RemotePath + "/" + fn2;
							else
								rn = RemotePath + fn2;

							if (ms.FSAdapter.PathSeparator != '/')
								rn = StringReplace(rn, new string(ms.FSAdapter.PathSeparator, 1), "/");

							try
							{
								Overwrite = false;
								Skip = false;
								// After this callback, Skip aborts the whole upload and Overwrite
								// skips only this file.
								DoFileOperation(TSBFtpFileOperation.ffoUploadFile, rn, LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2, ref Overwrite,ref  Skip);
								if (Skip) 
									return;
								if (!Overwrite)
								{
									Skip = false;
									try
									{
										InternalUploadFile(LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2, rn, Mode, -1, true);
									}
									catch (EElFTPInternalMultipleFileOperationCancellationException E)
									{
										if (Dumper != null && Dumper.Level != 0)
											Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "UploadFiles", E);
										return;
									}
									catch (System.Exception E)
									{
										// When the default handler returns true, the exception is
										// rethrown whatever the error handling setting is.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
											throw;

										if (OperationErrorHandling == TSBFTPClientOperationErrorHandlingAction.ftpehaRaise)
											throw;

										// The failure is recorded, and the loop goes on to the
										// next file. SkipAll makes the method throw at the end
										// unless errors are set to be ignored. AbortCode and
										// AbortMessage keep only the most recent failure.
										Skip = true;
										SkipAll = true;
										AbortMessage = E.Message;
										// Errors that are not library errors are reported with
										// code -1.
										AbortCode = (E is ESecureBlackboxError) ? (E as ESecureBlackboxError).ErrorCode : -1;
									}

									Overwrite = false;
									// A file that fails the operation criteria is reported as
									// skipped with code 116740. AbortMessage keeps whatever value
									// it already had.
									if (FOpCriteriaNotMet)
									{
										Skip = true;
										AbortCode = 116740;
									}

									// The source is deleted or queued only when the upload
									// succeeded and was not skipped.
									if (!Skip)
									{
										if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteImmediately)
											ms.FSAdapter.FileDelete(LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2);
										else if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
											MoveList.Add(LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2);
									}

									if (Skip)
									{
										// Overwrite is reused here as the callback's request to
										// stop the whole upload.
										DoFileOperationResult(TSBFtpFileOperation.ffoUploadFile, rn, LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2, AbortCode, AbortMessage, ref Overwrite);
										if (Overwrite)
											return;
									}
									else
									{
										DoFileOperationResult(TSBFtpFileOperation.ffoUploadFile, rn, LocalPath + new string(ms.FSAdapter.PathSeparator, 1) + LocalPath2, 0, "",ref  Overwrite);
										if (Overwrite)
											return;
									}

								} // !Overwrite
							}
							finally
							{
								// The per-file strings are released even if the iteration returns
								// or throws.
								ReleaseString(ref fn2);
								ReleaseString(ref rn);
								ReleaseString(ref LocalPath2);
							}

						} // for
					}
					finally
					{
						// FreeAndNil takes an object reference, so the list goes through a
						// temporary and is written back as null.
						object __oref = Files;
						FreeAndNil(ref __oref);
						Files = (TElVFSEntryInformationList)__oref;
					}

					// Delete source files after all uploads
					if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
					{
						for (i = 0; i <= MoveList.Count - 1; i++)
							ms.FSAdapter.FileDelete(MoveList[i]);
					}

					// The error is raised only after queued deletions, so files that uploaded
					// successfully are still removed when others failed.
					if (SkipAll && OperationErrorHandling != TSBFTPClientOperationErrorHandlingAction.ftpehaIgnore)
						throw new EElFTPSError(AbortCode, AbortMessage);

				}

				finally
				{
					object __oref = FCreatedPaths;
					FreeAndNil(ref __oref);
					FCreatedPaths = (SBStringList.TElStringList)__oref;
					__oref = DirList;
					FreeAndNil(ref __oref);
					DirList = (SBStringList.TElStringList)__oref ;
					__oref = CroppedDirList;
					FreeAndNil(ref __oref);
					CroppedDirList = (SBStringList.TElStringList)__oref;
				}
			}
			finally
			{
				// The move list exists only in this mode, so it is freed only in this mode.
				if (CopyMode == TSBFileCopyMode.fcmCopyAndDeleteOnCompletion)
				{
					object __oref = MoveList;
					FreeAndNil(ref __oref);
					MoveList = (SBStringList.TElStringList)__oref;
				}
			}
		}
		
		
		/// <summary>Deletes a file.</summary>
		/// <remarks> This method deletes the file specified by the Filename parameter. Filename is the name relative to the current directory.</remarks>
		/// <param name="Filename">The name of the file to be deleted.</param>
		public void RemoveFile(string Filename)
		{
			Delete(Filename);
		}
		
		/// <summary>Deletes a set of files.</summary>
		/// <remarks> Call this method to remove the files matching the mask from a remote directory.</remarks>
		/// <param name="Path">The directory where to delete the files from.</param>
		/// <param name="Mask">Specify wildcards like *.txt to remove all txt files.</param>
		/// <param name="CaseSensitive">Determines whether mask is CaseSensitive</param>
		/// <param name="Recursive">Determines whether recursive flag is set.</param>
		public void RemoveFiles(string Path, string Mask, bool CaseSensitive, bool Recursive)
		{
			SBStringList.TElStringList SLMask;
			SBLists.ArrayList FServerFiles;
			int i, j;
			bool Skip;
			bool SkipAll;
			bool ErrorsOccurred;
			string Result = null;
			int AbortCode;
			string AbortMessage;
			SBStringList.TElStringList sl = null;
			SBStringList.TElStringTokenizer strtok = null;
			string tmpmask = null;
			Regex rgx = null;
			object fiRef;

			// An empty or null path does nothing. This also makes the index of the last character
			// below valid.
			if ((Path == null || Path.Length == 0))
				return;

			string orig_dir;
			TElFTPFileInfo fi;
			string ebody;
			SBExprEval.TElBuiltinExpressionEvaluator exprEval = null;

			ebody = "";
			ErrorsOccurred = false;
			AbortCode = 0;
			AbortMessage = EmptyString;
			SLMask = new SBStringList.TElStringList();
			// An "expr:" prefix selects an expression. The 5 characters of the prefix are removed
			// and the rest is evaluated for each file.
			if (SBStrUtils.__Global.StringStartsWith(Mask, "expr:", true))
			{
				ebody = SBStrUtils.__Global.StringSubstring(Mask, 5, Mask.Length - 5);
				exprEval = new TElBuiltinExpressionEvaluator();
				exprEval.Expression = ebody;
			}
			else if (SBStrUtils.__Global.StringStartsWith(Mask, "regex:", true))
			{
				// A "regex:" prefix selects a regular expression, with its 6-character prefix
				// removed. CaseSensitive is not applied to it.
				tmpmask = SBStrUtils.__Global.StringSubstring(Mask, 6, Mask.Length - 6);
				rgx = new Regex(tmpmask);  // converts string into regex
				sl = null;
				strtok = null;
			}
			else    // not regex
			{
				// An empty tmpmask later selects the plain mask branch.
				tmpmask = SBStrUtils.__Global.EmptyString;
				strtok = new SBStringList.TElStringTokenizer();
				strtok.Delimiters = "|";
				// Plain masks are separated by "|". For example, "*.txt|*.log" yields two masks,
				// and a file matching either one is selected.
				strtok.SourceString = Mask;
				sl = strtok.GetAll();
			}	
				
			try
			{
				if (Path[Path.Length - 1] != '/')
					Result = Path + "/";
				else
					Result = Path;

				FServerFiles = new SBLists.ArrayList();
				try
				{
					// The current directory is saved and restored in the finally block, because
					// Cwd changes the session state that the caller sees.
					orig_dir = GetCurrentDir();
					try
					{
						Cwd(Path);
						if (ExtMLSTSupported)
							MLSD(FServerFiles);
						else
							GetFileList("",FServerFiles);
						
						for (i = 0; i <= FServerFiles.Count - 1; i++)
						{
							fi = FServerFiles[i] as TElFTPFileInfo;
							// The slot is cleared because this loop frees the entry itself.
							// Freeing the list afterwards then does not touch entries that have
							// already been freed.
							FServerFiles[i] = null;
						
							// Dot entries and the root are skipped, so recursion never revisits
							// the current or parent directory.
							if (fi.Name == "." || fi.Name == ".." || fi.Name == "/") 
							{
								fiRef = fi;
								FreeAndNil(ref fiRef);
								fi = (TElFTPFileInfo)fiRef;
								continue;
							}

							if (fi.FileType == TElFTPFileType.ftDirectory) 
							{
								if (Recursive)
								{	
										// The "/" case avoids a double slash, such as "//sub".
										if (Path != "/" )
											Result = Path + "/" + fi.Name;
										else
											Result = Path + fi.Name;
										// Subdirectories are processed with the same mask and are
										// then removed themselves.
										RemoveFiles(Result, Mask, CaseSensitive, Recursive);
										RemoveDir(Result);
										ReleaseString(ref Result);
								}
								
							}
							else
							{
								// In this block Skip means "selected for deletion", not "left
								// alone".
								if (!SBStrUtils.__Global.StringIsEmpty(ebody))
								{
									exprEval.Variables.Clear();
									exprEval.Variables.Add("CurrentTime", UTCNow());
									exprEval.Variables.Add("FileName", fi.Name);
									exprEval.Variables.Add("FileSize", fi.Size);
									exprEval.Variables.Add("FileCTime", fi.FileDate);
									// Both time variables receive the same listing date.
									exprEval.Variables.Add("FileMTime", fi.FileDate);
									// The expression must evaluate to a bool, because the result
									// is cast directly.
									Skip = (bool)exprEval.ResultValue;
								}
								else if (!SBStrUtils.__Global.StringIsEmpty(tmpmask))
								{
									Skip = rgx.IsMatch(fi.Name);
								}
								else
								{
									Skip = false;
									for (j = 0; j <= sl.Count - 1; j++)
									{
										if (FilenameMatchesMask(fi.Name, sl[j], CaseSensitive))
										{
											Skip = true;
											break;
										}
									}
								}
								if (Skip)
									SLMask.Add(fi.Name);
							}

							fiRef = fi;
							FreeAndNil(ref fiRef);
							fi = (TElFTPFileInfo)fiRef;
						} // end for 
					}
					finally
					{
						try
						{
							// A failure to restore the directory is swallowed unless the default
							// handler asks for a rethrow.
							Cwd(orig_dir);
						}
						catch (System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
						}
						ReleaseString(ref orig_dir);
					}
				}
				finally
				{
					object __oref = FServerFiles;
					FreeAndNil(ref __oref);
					FServerFiles = (SBLists.ArrayList)__oref;
				}
				
				
				// Files are deleted only after the listing is finished and the directory has been
				// restored, so each name is joined to Path.
				for (i = 0; i <= SLMask.Count - 1; i++)
				{
					Skip = false;
					SkipAll = false;

					if (Path.Length > 0 && Path[Path.Length - 1] != '/')
						Result = Path + "/" + SLMask[i];
					else
						Result = Path + SLMask[i];

					try
					{
						// Skip leaves out only this file, while SkipAll ends the whole operation.
						// An early return also skips the error raise at the end.
						DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, Result, "", ref Skip, ref SkipAll);
						if (SkipAll) 
							return;

						if (!Skip)
						{
							Skip = false;

							try
							{
								Delete(Result);
							}
							catch (System.Exception E)
							{
							
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
									throw;
							

								if (OperationErrorHandling == TSBFTPClientOperationErrorHandlingAction.ftpehaRaise)
									throw;

								Skip = true;
								ErrorsOccurred = true;
								AbortMessage = E.Message;
								AbortCode = (E is ESecureBlackboxError) ? (E as ESecureBlackboxError).ErrorCode : -1;
							}

							// SkipAll is reset so it carries only the result callback's answer.
							SkipAll = false;
							if (Skip)
								DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, Result, "", AbortCode, AbortMessage, ref SkipAll);
							else
								DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, Result, "", 0, "",ref  SkipAll);

							if (SkipAll) 
								return;
						} // !Skip
					}
					finally
					{
						ReleaseString(ref Result);
					}
				} // for i
			}
			finally
			{
				object __oref = rgx;
				FreeAndNil(ref __oref);
				rgx = (System.Text.RegularExpressions.Regex)__oref;
				__oref = SLMask;
				FreeAndNil(ref __oref);
				SLMask = (SBStringList.TElStringList)__oref;
				__oref = sl;
				FreeAndNil(ref __oref);
				sl = (SBStringList.TElStringList)__oref;
				__oref = strtok;
				FreeAndNil(ref __oref);
				strtok = (SBStringList.TElStringTokenizer)__oref;
				__oref = exprEval;
				FreeAndNil(ref __oref);
				exprEval = (SBExprEval.TElBuiltinExpressionEvaluator)__oref;
				ReleaseString(ref tmpmask);
				ReleaseString(ref ebody);
			}
				// The error is raised after cleanup, and only the last failure's code and message
				// are reported.
				if (ErrorsOccurred && OperationErrorHandling != TSBFTPClientOperationErrorHandlingAction.ftpehaIgnore)
					throw new EElFTPSError(AbortCode, AbortMessage);
		}
		
		/// <summary>Deletes file list.</summary>
		/// <remarks> This method is similar to the other RemoveFiles, but accepts string list that can be populated with filenames to delete as an argument. <br/>
		/// The input list will not be changed during method execution. <br/></remarks>
		/// <param name="List">String list containing filenames to delete.</param>
		public void RemoveFiles(SBStringList.TElStringList List)
		{
			int i;
			bool Skip, SkipAll;
			int AbortCode;
			string AbortMessage = null;
			// A null list does nothing. Names are passed to Delete exactly as given.
			if (List == null)
				return;


			AbortCode = 0;

			for (i = 0; i <= List.Count - 1; i++)
			{
				Skip = false;
				SkipAll = false;

				DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, List[i], "", ref Skip, ref SkipAll);
				if (SkipAll) 
					return;

				if (!Skip)
				{
					bool FaultDetected = false;
					try
					{
						Delete(List[i]);
					}
					catch (System.Exception E)
					{
						
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;
						

						if (OperationErrorHandling == TSBFTPClientOperationErrorHandlingAction.ftpehaRaise)
							throw;
						
						// Failures are passed only to the result callback. This overload never
						// raises at the end for errors that were swallowed.
						FaultDetected = true;
						AbortMessage = E.Message;
						AbortCode = (E is ESecureBlackboxError) ? (E as ESecureBlackboxError).ErrorCode : -1;
					}

					SkipAll = false;
					if (FaultDetected)
						DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, List[i], "", AbortCode, AbortMessage ,ref  SkipAll);
					else
						DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, List[i], "", 0, "",ref  SkipAll);
						

					if (SkipAll) 
						return;
				} // !Skip
			} // for

		}
		
		/// <summary>Deletes file list.</summary>
		/// <remarks> This method is similar to the other RemoveFiles, but accepts array of strings that can be populated with filenames to delete as an argument.</remarks>
		/// <param name="List">Array containing filenames to delete.</param>
		public void RemoveFiles(string[] List)
		{
			int i;
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			try
			{
				// A null array turns into an empty list, which deletes nothing.
				if (List != null)
				{
					for (i = 0; i < List.Length; i++)
						files.Add(List[i]);
				}
				RemoveFiles(files);
			}
			finally
			{
				object __oref = files;
				FreeAndNil(ref __oref);
				files = (SBStringList.TElStringList)__oref;
			}
		}
		

		/// <summary>Cipher Suite used in the control connection to the server.</summary>
		/// <remarks> This property contains the cipher suite agreed upon with the FTPS server during the last performed opreration.</remarks>
		public short CipherSuite
		{
			get 
			{
				return GetCipherSuite();
			}
		}
		
		/// <summary>Compression method used.</summary>
		/// <remarks> This property contains the compression method agreed upon with the FTPS server during last performed operation.</remarks>
		public short CompressionAlgorithm
		{
			get 
			{
				return GetCompressionAlgorithm();
			}
		}
		
		/// <summary>Determines which cipher suites are supported by the client.</summary>
		/// <remarks> Use this property to determine which cipher suites are supported by the client. <br/>
		/// Use CipherSuitePriority property to determine the ordering of cipher suites. </remarks>
		/// <param name="Index">Element index.</param>
		[System.Runtime.CompilerServices.IndexerName("CipherSuites")]
		public bool this[short Index]
		{
			get 
			{
				return GetCipherSuites(Index);
			}
			set 
			{
				SetCipherSuites(Index, value);
			}
		}
		
		/// <summary>Gets the CipherSuite priority.</summary>
		/// <remarks> Use this property to determine what priority a cipher suite has.</remarks>
		/// <param name="Index">The cipher suite.</param>
		/// <returns>The current priority for the cipher suite.</returns>
		public int get_CipherSuitePriorities(short Index)
		{
			return GetCipherSuitePriority(Index);
		}
		/// <summary>Sets the CipherSuite priority.</summary>
		/// <remarks> Use this property to set what priority a cipher suite has.</remarks>
		/// <param name="Index">The cipher suite.</param>
		/// <param name="value">The new priority for the cipher suite.</param>
		public void set_CipherSuitePriorities(short Index, int value)
		{
			SetCipherSuitePriority(Index, value);
		}
		
		/// <summary>Determines support of the EC curve with specified index.</summary>
		/// <remarks> This property determines support of the EC curve with a specified index (see TSBECCurveIndex). <br/>
		/// If an EC curve is not supported it is not offered to the peer during EC cipher suite negotiation.</remarks>
		/// <param name="Index">Code of the EC curve.</param>
		public bool get_ECCurves(int Index)
		{
			return GetECCurve(Index);
		}
		/// <summary>Determines support of the EC curve with specified index.</summary>
		/// <remarks> This property determines support of the EC curve with a specified index (see TSBECCurveIndex). <br/>
		/// If an EC curve is not supported it is not offered to the peer during EC cipher suite negotiation.</remarks>
		/// <param name="Index">Code of the EC curve.</param>
		public void set_ECCurves(int Index, bool value)
		{
			SetECCurve(Index, value);
		}
		
		/// <summary>Determines support of the compression algorithms.</summary>
		/// <remarks> This property determines which compression algorithms are supported by client as a hint value sent to the peer probably enabling compression if supported.</remarks>
		/// <param name="Index">Element index.</param>
		public bool get_CompressionAlgorithms(short Index)
		{
			return GetCompressionAlgorithms(Index);
		}
		/// <summary>Determines support of the compression algorithms.</summary>
		/// <remarks> This property determines which compression algorithms are supported by client as a hint value sent to the peer probably enabling compression if supported.</remarks>
		/// <param name="Index">Element index.</param>
		public void set_CompressionAlgorithms(short Index, bool value)
		{
			SetCompressionAlgorithms(Index, value);
		}
		
		/// <summary>A numeric code of the protocol version that is used to connect to a server.</summary>
		/// <remarks> The allowed versions are set in the Versions property.</remarks>
		public short Version
		{
			get 
			{
				return GetVersion();
			}
		}
		
		/// <summary>Returns the last response from the server.</summary>
		/// <remarks> Check this property to see the last reply received from the server. <br/>
		/// If for some reason the connection should hang, check the property to see if the last reply was received by the client.</remarks>
		public string LastReceivedReply
		{
			get 
			{
				return FLastGotString;
			}
		}
		
		/// <summary>Indicates whether Mode Z transfer mode is supported.</summary>
		/// <remarks> This property contains true if Mode Z transfer mode is supported by server, and false otherwise.</remarks>
		public bool ModeZSupported
		{
			get 
			{
				return FModeZSupported;
			}
		}
		
		/// <summary>Indicates whether MLST extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports extended directory listing, and is set to False otherwise.</remarks>
		public bool ExtMLSTSupported
		{
			get 
			{
				return FExtMLSTSupported;
			}
		}
		
		/// <summary>Indicates whether MDTM extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports the MDTM extension, and is set to False otherwise. <br/>
		/// This extension allows you to query modification time of a remote file.</remarks>
		public bool ExtMDTMSupported
		{
			get 
			{
				return FExtMDTMSupported;
			}
		}
		
		/// <summary>Indicates whether MFMT extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports the MFMT extension, and is set to False otherwise. <br/>
		/// This extension allows you to set modification time of a remote file.</remarks>
		public bool ExtMFMTSupported
		{
			get 
			{
				return FExtMFMTSupported;
			}
		}
		
		/// <summary>Indicates whether SIZE extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports the SIZE extension, and is set to False otherwise. <br/>
		/// This extension allows you to query the file size of a remote file.</remarks>
		public bool ExtSIZESupported
		{
			get 
			{
				return FExtSIZESupported;
			}
		}
		
		/// <summary>Indicates whether REST extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports the REST extension, and is set to False otherwise. <br/>
		/// This extension allows you to resume transfer of the files.</remarks>
		public bool ExtRESTSupported
		{
			get 
			{
				return FExtRESTSupported;
			}
		}
		
		/// <summary>Indicates whether XCRC verification is supported.</summary>
		/// <remarks> This property is set to True if the server supports the XCRC verification, and is set to False otherwise. <br/>
		/// This extension allows you to calculate the CRC hash of a remote file.</remarks>
		public bool ExtXCRCSupported
		{
			get 
			{
				return FExtXCRCSupported;
			}
		}
		
		/// <summary>Indicates whether XMD5 verification is supported.</summary>
		/// <remarks> This property is set to True if the server supports the XMD5 verification, and is set to False otherwise. <br/>
		/// This extension allows you to calculate the MD5 hash of a remote file.</remarks>
		public bool ExtXMD5Supported
		{
			get 
			{
				return FExtXMD5Supported;
			}
		}
		
		/// <summary>Indicates whether XSHA1 verification is supported.</summary>
		/// <remarks> This property is set to True if the server supports the XSHA1 verification, and is set to False otherwise. <br/>
		/// This extension allows you to calculate the SHA-1 hash of a remote file.</remarks>
		public bool ExtXSHA1Supported
		{
			get 
			{
				return FExtXSHA1Supported;
			}
		}
		
		/// <summary>Indicates whether OPTS UTF8 is supported.</summary>
		/// <remarks> This property is set to True if the server supports the OPTS UTF8 command, and is set to False otherwise. <br/>
		/// UTF8 support makes it possible to use UTF8 (native Unicode) filenames.</remarks>
		public bool ExtOPTSUTF8Supported
		{
			get 
			{
				return FExtOPTSUTF8Supported;
			}
		}
		
		/// <summary>Indicates whether HOST extension is supported.</summary>
		/// <remarks> This property is set to True if the server supports the HOST extension, and is set to False otherwise.</remarks>
		public bool ExtHOSTSupported
		{
			get 
			{
				return FExtHOSTSupported;
			}
		}
		
		/// <summary>Determines line ending in text transfer mode.</summary>
		/// <remarks> This property determines the line ending convention used for local files in text transfer mode.</remarks>
		public byte[] LocalNewLineConvention
		{
			get 
			{
				return FLocalNewLineConvention;
			}
			set 
			{
				FLocalNewLineConvention = value;
			}
		}
		
		/// <summary>The total number of bytes written to the host.</summary>
		/// <remarks> This counters holds the amount of bytes sent to the other host, since this component has been instantiated. <br/>
		/// It takes into account SSL-related overhead, retransmissions, low-level SOCKS handshake data and overheads. <br/>
		/// Calling the ResetCounters resets this counter.
		/// Various SBSimpleFTPS counters properties: <br/>
		/// These properties are introduced in SBSimpleFTPS build 2484: <br/>
		/// TotalBytesSent <br/>
		/// TotalBytesReceived <br/>
		/// <br/>
		///  These properties count during both incoming and outgoing SBSimpleFTPS operations: <br/>
		/// TotalDataBytesSent <br/>
		/// TotalDataBytesReceived <br/>
		/// SentBytes <br/>
		/// ReceivedBytes <br/>
		/// <br/>
		/// These properties count only during outgoing SBSimpleFTPS operations: <br/>
		/// BytesReceived <br/>
		/// BytesSent <br/>
		/// <br/>
		/// Additional properties: <br/>
		/// ControlConnectionBytesReceived (SBSocket build 2476), ControlConnectionBytesSent (SBSocket build 2476). <br/>
		/// These properties counts only incoming and outgoing low-level control connection traffic, including SOCKS overhead. <br/>
		/// Properties are only reset by calling ResetCounters.</remarks>
		public long TotalBytesSent
		{
			get 
			{
				return FTotalBytesSent;
			}
		}
		
		/// <summary>The total number of bytes read from the host.</summary>
		/// <remarks> This counters reflects the total number of bytes read from the host. Calling the ResetCounters resets this property.
		/// Various SBSimpleFTPS counters properties: <br/>
		/// These properties are introduced in SBSimpleFTPS build 2484: <br/>
		/// TotalBytesSent <br/>
		/// TotalBytesReceived <br/>
		/// <br/>
		///  These properties count during both incoming and outgoing SBSimpleFTPS operations: <br/>
		/// TotalDataBytesSent <br/>
		/// TotalDataBytesReceived <br/>
		/// SentBytes <br/>
		/// ReceivedBytes <br/>
		/// <br/>
		/// These properties count only during outgoing SBSimpleFTPS operations: <br/>
		/// BytesReceived <br/>
		/// BytesSent <br/>
		/// <br/>
		/// Additional properties: <br/>
		/// ControlConnectionBytesReceived (SBSocket build 2476), ControlConnectionBytesSent (SBSocket build 2476). <br/>
		/// These properties counts only incoming and outgoing low-level control connection traffic, including SOCKS overhead. <br/>
		/// Properties are only reset by calling ResetCounters.</remarks>
		public long TotalBytesReceived
		{
			get 
			{
				return FTotalBytesReceived;
			}
		}
		
		/// <summary>The number of bytes in file data transferred and written.</summary>
		/// <remarks> This property indicates the actual amount of file data transferred and written with the FTPClient from the start of the transfer. <br/>
		/// You should call the ResetCounters before the transfer begins.
		/// Various SBSimpleFTPS counters properties: <br/>
		/// These properties are introduced in SBSimpleFTPS build 2484: <br/>
		/// TotalBytesSent <br/>
		/// TotalBytesReceived <br/>
		/// <br/>
		///  These properties count during both incoming and outgoing SBSimpleFTPS operations: <br/>
		/// TotalDataBytesSent <br/>
		/// TotalDataBytesReceived <br/>
		/// SentBytes <br/>
		/// ReceivedBytes <br/>
		/// <br/>
		/// These properties count only during outgoing SBSimpleFTPS operations: <br/>
		/// BytesReceived <br/>
		/// BytesSent <br/>
		/// <br/>
		/// Additional properties: <br/>
		/// ControlConnectionBytesReceived (SBSocket build 2476), ControlConnectionBytesSent (SBSocket build 2476). <br/>
		/// These properties counts only incoming and outgoing low-level control connection traffic, including SOCKS overhead. <br/>
		/// Properties are only reset by calling ResetCounters.</remarks>
		public long TotalDataBytesSent
		{
			get 
			{
				return FTotalDataBytesSent;
			}
		}
		
		/// <summary>The number of bytes in file data received and written.</summary>
		/// <remarks> This property indicates the actual amount of file data received and written with the FTPClient from the start of the transfer. <br/>
		/// You should call the ResetCounters before the transfer begins.
		/// Various SBSimpleFTPS counters properties: <br/>
		/// These properties are introduced in SBSimpleFTPS build 2484: <br/>
		/// TotalBytesSent <br/>
		/// TotalBytesReceived <br/>
		/// <br/>
		///  These properties count during both incoming and outgoing SBSimpleFTPS operations: <br/>
		/// TotalDataBytesSent <br/>
		/// TotalDataBytesReceived <br/>
		/// SentBytes <br/>
		/// ReceivedBytes <br/>
		/// <br/>
		/// These properties count only during outgoing SBSimpleFTPS operations: <br/>
		/// BytesReceived <br/>
		/// BytesSent <br/>
		/// <br/>
		/// Additional properties: <br/>
		/// ControlConnectionBytesReceived (SBSocket build 2476), ControlConnectionBytesSent (SBSocket build 2476). <br/>
		/// These properties counts only incoming and outgoing low-level control connection traffic, including SOCKS overhead. <br/>
		/// Properties are only reset by calling ResetCounters.</remarks>
		public long TotalDataBytesReceived
		{
			get 
			{
				return FTotalDataBytesReceived;
			}
		}
		
		/// <summary>Contains properties of the SSL connection over the command channel.</summary>
		/// <remarks> Contains properties of the SSL connection over the command channel.</remarks>
		public TElSSLConnectionInfo ControlConnectionInfo
		{
			get 
			{
				return GetControlConnectionInfo();
			}
		}
		
		/// <summary>Contains properties of the SSL connection over the data channel.</summary>
		/// <remarks> Contains properties of the SSL connection over the data channel.</remarks>
		public TElSSLConnectionInfo DataConnectionInfo
		{
			get 
			{
				return GetDataConnectionInfo();
			}
		}
		
		/// <summary>Returns the command socket.</summary>
		/// <remarks> Returns the command socket component used to communicate with the server.</remarks>
		public SBSocket.TElSocket Socket
		{
			get 
			{
				return FSocket;
			}
		}
		
		/// <summary>The data socket.</summary>
		/// <remarks> Returns the socket object used for data channel. <br/>
		/// NOTE: NEVER change any data socket properties, since you may break the internal component functionality. <br/>
		/// Always use DataSocketBinding to change the binding, and Options to change socket options.</remarks>
		public SBSocket.TElSocket DataSocket
		{
			get 
			{
				return FDataSocket;
			}
		}
		
		/// <summary>Returns the SSL client object used for the command channel.</summary>
		/// <remarks> Returns the SSL client object used for the command channel. Use this property to customize the SSL protocol workflow.</remarks>
		public SBSSLClient.TElSSLClient SSLClient
		{
			get 
			{
				return FClient;
			}
		}
		
		/// <summary>Returns the SSL client object used for the data channel.</summary>
		/// <remarks> Returns the SSL client object used for the data channel. Use this property to customize the SSL protocol workflow.</remarks>
		public SBSSLClient.TElSSLClient DataSSLClient
		{
			get 
			{
				return FDataClient;
			}
		}
		
		/// <summary>Determines the command that is used by the component to authorize to the server.</summary>
		/// <remarks> Determines whether the AUTH TLS or AUTH SSL command should be used.</remarks>
		public short AuthCmd
		{
			get 
			{
				return FAuthCmd;
			}
			set 
			{
				FAuthCmd = value;
			}
		}
		
		/// <summary>Returns the username that is used in authorization to the server.</summary>
		/// <remarks> This has to be set before issuing the Connect method.  The server would attempt to look up the user server-side by it's name. The user needs to exist on the server.</remarks>
		public string Username
		{
			get 
			{
				return FUsername;
			}
			set 
			{
				FUsername = value;
			}
		}
		
		/// <summary>Returns the password to be supplied in authorization to the server.</summary>
		/// <remarks> This has to be set before issuing the Connect method.</remarks>
		public string Password
		{
			get 
			{
				return FPassword;
			}
			set 
			{
				FPassword = value;
			}
		}
		
		/// <summary>Host name to use in  HOST command to allow virtual hosting on FTP server.</summary>
		/// <remarks> Here you can specify your virtual host name and it will be automatically substituted in HOST command or just ignored. <br/>
		/// In the last case you will be still able to determine whether you are connected to right host <br/>
		/// (if server supports HOST extension) by checking the results of the HOST command. <br/>
		/// If the host name is left empty no action is performed.</remarks>
		public string VirtualHostName
		{
			get 
			{
				return FVHostName;
			}
			set 
			{
				FVHostName = value;
			}
		}
		
		/// <summary>Account information to be used by the client.</summary>
		/// <remarks> Specify the account information here if the server requires it.</remarks>
		public string AccountInfo
		{
			get 
			{
				return FAccountInfo;
			}
			set 
			{
				FAccountInfo = value;
			}
		}
		
		/// <summary>Indicates whether to use active or passive mode to setup the data connection.</summary>
		/// <remarks> Determines if a client is running in passive mode. If True, the client will establish a data connection with the server, otherwise - in active mode, the server will be the one to establish the data connection.</remarks>
		public bool PassiveMode
		{
			get 
			{
				return FPassiveMode;
			}
			set 
			{
				FPassiveMode = value;
			}
		}
		
		/// <summary>Username to be used during SRP authentication.</summary>
		/// <remarks> Username to be used during SRP authentication. <br/>
		/// Set to empty string ("") to disable SRP authentication.</remarks>
		public string SRPUsername
		{
			get 
			{
				return GetSRPUsername();
			}
			set 
			{
				SetSRPUsername(value);
			}
		}
		
		/// <summary>Password to be used during SRP authentication.</summary>
		/// <remarks> Password to be used during SRP authentication. <br/>
		/// Set tp empty string ("") to disable SRP authentication.</remarks>
		public string SRPPassword
		{
			get 
			{
				return GetSRPPassword();
			}
			set 
			{
				SetSRPPassword(value);
			}
		}
		
		/// <summary>Determines whether internal certificate chain validation will occur during the SSL handshake.</summary>
		/// <remarks> Setting this property to False will disable automatic validation of server certificates during SSL connection setup. If you would like to enable the automated certificate chain validation, set it to True.</remarks>
		public bool AutoValidateCertificates
		{
			get 
			{
				return GetAutoValidateCertificates();
			}
			set 
			{
				SetAutoValidateCertificates(value);
			}
		}
		
		/// <summary>Handles the FTP Data Transfer Type.</summary>
		public short TransferType
		{
			get 
			{
				return FTransferType;
			}
			set 
			{
				FTransferType = value;
			}
		}
		
		/// <summary>Determines whether the SSL is to be used.</summary>
		/// <remarks> Returns True if SSL is used or False otherwise.</remarks>
		public bool UseSSL
		{
			get 
			{
				return FUseSSL;
			}
			set 
			{
				FUseSSL = value;
			}
		}
		
		/// <summary>Indicates whether the Mode Z transfer mode is to be used.</summary>
		/// <remarks> Set this member to true to switch the data transfer to the Mode Z transfer mode (when data is compressed before sending and decompressed when receiving it).</remarks>
		public bool ModeZ
		{
			get 
			{
				return FModeZ;
			}
			set 
			{
				// The setter goes through SetModeZ instead of writing the field directly.
				SetModeZ(value);
			}
		}
		
		/// <summary>Compression level in Mode Z.</summary>
		/// <remarks> This property determines the compression level of the ZLib compression algorithm used to compress data in Mode Z transfer. <br/>
		/// Allowed values are 0 thru 9 where 0 corresponds to no compression (although the data itself is encapsulated into blocks that require header), and 9 corresponds to maximum compression.</remarks>
		public byte ModeZLevel
		{
			get 
			{
				return FZCompressionLevel;
			}
			set 
			{
				FZCompressionLevel = value;
			}
		}
		
		/// <summary>The protocol versions that is to be used in server connections.</summary>
		/// <remarks> This property can be used to disable unsupported or undesired protocol versions. <br/>
		/// To determine the actual version that was agreed upon with the server, see the Version property.</remarks>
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
		}
		
		/// <summary>Returns the certificate storage object.</summary>
		/// <remarks> Certificates used to validate the server certificates are to be put in this storage locally.</remarks>
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get 
			{
				return GetCertStorage();
			}
			set 
			{
				SetCertStorage(value);
			}
		}
		
		/// <summary>A certificate storage containing client certificates.</summary>
		/// <remarks> Populate this storage with certificates that should be used for authenticating the client to the server.</remarks>
		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage
		{
			get 
			{
				return GetClientCertStorage();
			}
			set 
			{
				SetClientCertStorage(value);
			}
		}
		
		/// <summary>The SSL mode used.</summary>
		/// <remarks> Determine whether to use TLS/SSL from the start of the session or if control connection is to be upgraded to using SSL after the initial handshake</remarks>
		public SBSSLCommon.TSBSSLMode SSLMode
		{
			get 
			{
				return FSSLMode;
			}
			set 
			{
				FSSLMode = value;
			}
		}
		
		/// <summary>Indicates whether the data channel should be encrypted.</summary>
		/// <remarks> If true, the client will request encryption for the data channel.</remarks>
		public bool EncryptDataChannel
		{
			get 
			{
				return FEncryptDataChannel;
			}
			set 
			{
				FEncryptDataChannel = value;
			}
		}
		
		/// <summary>Size of FTP client buffer.</summary>
		/// <remarks> In some cases increasing this buffer can increase transfer rates.</remarks>
		public int FTPBufferSize
		{
			get 
			{
				return FFTPBufferSize;
			}
			set 
			{
				SetFTPBufferSize(value);
			}
		}
		
		/// <summary>Size of FTP client buffer used in transferring text data.</summary>
		/// <remarks> In some cases increasing this buffer can increase transfer rates.</remarks>
		public int FTPTextBufferSize
		{
			get 
			{
				return FFTPTextBufferSize;
			}
			set 
			{
				SetFTPTextBufferSize(value);
			}
		}
		
		/// <summary>Size of FTP client buffer used to store data that goes to file system adapter or custom data sink</summary>
		/// <remarks> In some cases increasing this buffer can increase transfer rates.</remarks>
		public int FTPWriteBufferSize
		{
			get 
			{
				return FFTPWriteBufferSize;
			}
			set 
			{
				SetFTPWriteBufferSize(value);
			}
		}
		
		/// <summary>Returns the proxy settings used to connect to the remote host and to the data stream. </summary>
		/// <remarks> See also UseProxySettingsForDataChannel for details how to control the data stream proxying. </remarks>
		public TElFTPProxySettings ProxySettings
		{
			get 
			{
				return FProxySettings;
			}
			set 
			{
				SetProxySettings(value);
			}
		}
		
		/// <summary>Timeout for transfer operations.</summary>
		/// <remarks> If operation times out prior to completion, operation is canceled.</remarks>
		public int TransferTimeout
		{
			get 
			{
				return FTransferTimeout;
			}
			set 
			{
				FTransferTimeout = value;
			}
		}
		
		/// <summary>Represents the poll frequency of the internal listener components.</summary>
		/// <remarks> To conserve processor time, the CtlPollInterval can be increased. However, this would result in decreased responsiveness when doing operations like Accept.</remarks>
		public int CtlPollInterval
		{
			get 
			{
				return FCtlPollInterval;
			}
			set 
			{
				FCtlPollInterval = value;
			}
		}
		
		/// <summary>SSL Extensions.</summary>
		/// <remarks> The SSL extensions to be used in client hello, and their state after peer hello processing. The property is read-only.</remarks>
		public SBSSLCommon.TElClientSSLExtensions Extensions
		{
			get 
			{
				return GetExtensions();
			}
		}
		
		/// <summary>The SSL extensions received by the component from the server.</summary>
		/// <remarks> Contains the SSL extensions received by the client in the ServerHello.</remarks>
		public SBSSLCommon.TElCustomSSLExtensions PeerExtensions
		{
			get 
			{
				return GetPeerExtensions();
			}
		}
		
		/// <summary>Determines binding for the client socket.</summary>
		/// <remarks> This property can be used to define the local adapter through which connections are made, or alter socket connection timeout.</remarks>
		public SBSocket.TElClientSocketBinding CommandSocketBinding
		{
			get 
			{
				return GetSocketBinding();
			}
			set 
			{
				SetSocketBinding(value);
			}
		}
		
		/// <summary>Determines binding for the data channel.</summary>
		/// <remarks> This property can be used to define the local adapter which is used to establish the data connection, or alter data socket connection timeout.</remarks>
		public SBSocket.TElClientSocketBinding DataSocketBinding
		{
			get 
			{
				return FDataSocketBinding;
			}
			set 
			{
				SetDataSocketBinding(value);
			}
		}
		
		/// <summary>Determines the file system adapter used by the component.</summary>
		/// <remarks> Specify the file system adapter here. If set to non-nil value, the component will process local files, including opening, reading from, writing to and deleting them via the adapter.</remarks>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get 
			{
				return FFileSystemAdapter;
			}
			set 
			{
				SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>Interval for sending keep-alive commands during long transfers.</summary>
		/// <remarks> WARNING: ENABLING KEEP-ALIVE COMMANDS IN TRANSFER MAY BREAK SOME FTP SERVERS.</remarks>
		public int TransferKeepAliveInterval
		{
			get 
			{
				return FTransferKeepAliveInterval;
			}
			set 
			{
				FTransferKeepAliveInterval = value;
			}
		}
		
		/// <summary>Timeout on the listening socket in active mode.</summary>
		/// <remarks> Establishes the timeout to wait for the data connection.</remarks>
		public int ListenTimeout
		{
			get 
			{
				return FListenTimeout;
			}
			set 
			{
				FListenTimeout = value;
			}
		}
		
		/// <summary>Enables or disables the SIZE command.</summary>
		/// <remarks> Determines whether the SIZE command is used to get the file size.</remarks>
		public bool UseSIZECmd
		{
			get 
			{
				return FUseSIZECmd;
			}
			set 
			{
				FUseSIZECmd = value;
			}
		}
		
		/// <summary>Indicates whether to use the native FEAT command.</summary>
		/// <remarks> This property enables or disables the native FEAT command.</remarks>
		public bool UseFEATCmd
		{
			get 
			{
				return FUseFEATCmd;
			}
			set 
			{
				FUseFEATCmd = value;
			}
		}
		
		/// <summary>Indicates whether the server-provided IP address for the data stream must be adjusted to connect to the server.</summary>
		/// <remarks> If Yes, the client component will ignore the server-provided IP address, and will use reachable server's IP address to connect to the server.</remarks>
		public bool AdjustPasvAddress
		{
			get 
			{
				return FAdjustPasvAddress;
			}
			set 
			{
				FAdjustPasvAddress = value;
			}
		}
		
		/// <summary>This property enables session resumption for FTP over SSL.</summary>
		/// <remarks> The client component will request the SSL session of the control channel to be resumed on the data channel. Use this property to disable session resumption.</remarks>
		public bool UseSSLSessionResumption
		{
			get 
			{
				return FUseSSLSessionResumption;
			}
			set 
			{
				FUseSSLSessionResumption = value;
			}
		}

		/// <summary>
		/// Specifies which options are used with SSL protocol connections.
		/// </summary>
		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
		{
			get 
			{
				return GetRenegotiationAttackPreventionMode();
			}
			set 
			{
				SetRenegotiationAttackPreventionMode(value);
			}
		}

		/// <summary>
		/// Indicates the amount of concurrent connections to the server.
		/// </summary>
		public int ConcurrentConnections
		{
			get 
			{
				return FConcurrentConnections;
			}
			set 
			{
				FConcurrentConnections = value;
			}
		}
		
		/// <summary>
		/// Indicates the minimal file size to trigger concurrent download in multiple connections mode.
		/// </summary>
		/// 
		/// <remarks>
		/// If the file is smaller than this, file will be downloaded in a single transmission.
		/// </remarks>
		public long MinSizeForConcurrentDownload
		{
			get 
			{
				return FMinSizeForConcurrentDownload;
			}
			set 
			{
				FMinSizeForConcurrentDownload = value;
			}
		}

		/// <summary>
		/// Client connection options
		/// </summary>
		public int Options
		{
			get 
			{
				return FOptions;
			}
			set 
			{
				FOptions = value;
			}
		}

		/// <summary>
		/// Contain SSLOptions for internal SSLClient.
		/// </summary>
		public short SSLOptions
		{
			get 
			{
				return GetSSLOptions();
			}
			set 
			{
				SetSSLOptions(value);
			}
		}

		/// <summary>
		/// Determines whether a component performs parameter quoting in commands sent to server. <br/>
		/// <br/>
		/// Using this parameter to enable quoting may cause problems with some applications, since double quotes in parameters will be doubled, and the whole parameter will be enclosed in quotes. <br/>
		/// This might result in mangling of correct paths and filenames. Please use this property with caution.<br/>
		/// </summary>
		public SBTypes.TSBParamQuoteMode QuoteParameters
		{
			get 
			{
				return FParamQuoteMode;
			}
			set 
			{
				FParamQuoteMode = value;
			}
		}
		/// <summary>
		/// Quotation character used to quote parameters.
		/// </summary>
		public char QuoteParamChar
		{
			get 
			{
				return FParamQuoteChar;
			}
			set 
			{
				FParamQuoteChar = value;
			}
		}
		
		/// <summary>
		/// Indicates whether the same proxy settings as for the command socket are used for the data channel.
		/// </summary>
		public bool UseProxySettingsForDataChannel
		{
			get 
			{
				return FUseProxySettingsForDataChannel;
			}
			set 
			{
				FUseProxySettingsForDataChannel = value;
			}
		}

		/// <summary>
		/// Indicates whether or not file times on an existing files destination will be preserved while uploading another files.
		/// </summary>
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
		}

		/// <summary>
		/// Indicates whether to copy empty directories into a remote folder.
		/// </summary>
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
		}

		/// <summary>
		/// Indicates whether or not to delete partially downloaded files in case of failed transfers.
		/// </summary>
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
		}

		/// <summary>
		/// The character set being used for file names communication with an FTP server.
		/// </summary>
		public string RemoteCharset
		{
			get 
			{
				return FRemoteCharset;
			}
			set 
			{
				SetRemoteCharset(value);
			}
		}
	}
}
