/*
 * Gives the Dropbox storage its public surface: the OAuth2 sign-in, session teardown, account and
 * space-usage queries, and object operations built on protected helpers (DSAcquireObject, DSList,
 * DSWriteObject, DSReadObject, DSReadBlock) and request wrappers such as FilesDelete and
 * PerformPost. Sign-in has a fixed order: StartAuthorization returns a URL for the user, and
 * CompleteAuthorization exchanges the returned code for a token. After that, FHttpClient sends the
 * token as an OAuth2 bearer password. Most object methods build a params object, pass it to a DS
 * helper and free it in a finally block. CloseSession clears the session state that the other
 * methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBDataStorage;

namespace SBDropboxDataStorage
{
    public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Marks each file or deleted-object entry in ObjList as secured when a metadata file
		/// exists at the path ConstructMetadataPath derives from it. Depending on settings, it also
		/// hides metadata entries from ObjList. MDObjList holds objects listed from a separate
		/// metadata location and is ignored when metadata sits beside the data files.
		/// </summary>
		protected internal void CombineObjectsWithMetadata(TElDataStorageObjectList ObjList, TElDataStorageObjectList MDObjList)
		{
			// The method only does work when both passthrough mode and embedded metadata mode are
			// off; otherwise the flags are left untouched.
			if (!this.FPassthroughMode ? this.FEmbeddedMetadataMode : true)
			{
				return;
			}
			if (MDObjList == null)
			{
				return;
			}
			int i = 0;
			int j = 0;
			// Collects the candidate metadata files from ObjList or from MDObjList so the matching
			// pass below can search a single list; it is freed in the finally block.
			SBLists.ArrayList MDFiles = new SBLists.ArrayList();
			try
			{
				// With the default location, metadata files are listed alongside ordinary files,
				// so they are picked out of ObjList itself.
				if (this.FMetadataLocation == default(TSBDropboxMetadataLocation))
				{
					i = 0;
					while (i < ObjList.Count)
					{
						// The index is not advanced after HideInList, so this loop relies on that
						// call shrinking ObjList. Otherwise the same entry would be examined
						// again.
						if (((object)ObjList[i] is TElDropboxDataStorageFile) && ((TElDropboxDataStorageFile)ObjList[i]).IsMetadataObject())
						{
							MDFiles.Add(ObjList[i]);
							if (this.FHideMetadataObjects)
							{
								((TElDropboxDataStorageFile)ObjList[i]).HideInList(ObjList);
							}
							else
							{
								// Metadata files stay visible but still count as candidates when
								// hiding is off.
								i++;
							}
						}
						else
						{
							i++;
						}
					}
				}
				else
				{
					TSBDropboxMetadataLocation Location = this.FMetadataLocation;
					// For the two directory-based locations, metadata lives in folders, so those
					// folders are hidden here and the candidates come from MDObjList instead. Any
					// other location value leaves MDFiles empty, and every object ends up
					// unsecured.
					if ((Location == TSBDropboxMetadataLocation.dmlMetadataSubdir) || (Location == TSBDropboxMetadataLocation.dmlMetadataDir))
					{
						if (this.FHideMetadataObjects)
						{
							i = 0;
							while (i < ObjList.Count)
							{
								if (((object)ObjList[i] is TElDropboxDataStorageFolder) && ((TElDropboxDataStorageFolder)ObjList[i]).IsMetadataDirectory())
								{
									((TElDropboxDataStorageFolder)ObjList[i]).HideInList(ObjList);
								}
								else
								{
									i++;
								}
							}
						}

						// Deleted objects are kept as candidates too, so a deleted metadata file
						// still marks its data file as secured.
						for (i = 0; i < MDObjList.Count; i++)
						{
							if (((object)MDObjList[i] is TElDropboxDataStorageFile) || ((object)MDObjList[i] is TElDropboxDataStorageDeletedObject))
							{
								MDFiles.Add(MDObjList[i]);
							}
						}
					}
				}

                // Folders and other object kinds skip the search and get FSecured = false. Every
                // entry's flag is overwritten on each call.
                for (i = 0; i < ObjList.Count; i++)
                {
                    bool Secured = false;
                    string Path = null;
                    string AltPath = null;
                    if (((object)ObjList[i] is TElDropboxDataStorageFile) || ((object)ObjList[i] is TElDropboxDataStorageDeletedObject))
                    {
                        if ((object)ObjList[i] is TElDropboxDataStorageFile)
                        {
                            Path = ((TElDropboxDataStorageFile)ObjList[i]).PathLower;
                        }
                        else
                        {
                            if ((object)ObjList[i] is TElDropboxDataStorageDeletedObject)
                            {
                                Path = ((TElDropboxDataStorageDeletedObject)ObjList[i]).PathLower;
                            }
                            else
                            {
                                Path = "";
                            }
                        }
                        // AltPath is the path where this object's metadata file would be. Path is
                        // then reused for each candidate's own path.
                        AltPath = this.ConstructMetadataPath(Path);
                        for (j = 0; j < MDFiles.Count; j++)
                        {

                            if (MDFiles[j] is TElDropboxDataStorageFile)
                            {
                                Path = ((TElDropboxDataStorageFile)MDFiles[j]).PathLower;
                            }
                            else if (MDFiles[j] is TElDropboxDataStorageDeletedObject)
                            {
                                Path = ((TElDropboxDataStorageDeletedObject)MDFiles[j]).PathLower;
                            }
                            else
                            {
                                Path = "";
                            }

                            // The first exact match ends the search. For example, if AltPath
                            // equals the second candidate's PathLower, the third candidate is
                            // never examined.
                            if (SBUtils.__Global.CompareStr(Path, AltPath) == 0)
                            {
                                Secured = true;
                                break;
                            }
                        }
                    }
                    ((TElDropboxDataStorageObject)ObjList[i]).FSecured = Secured;
                }
            }
			finally
			{
				// FreeAndNil goes through an object variable, so the local is copied in and the
				// result copied back. The same pattern is used throughout the class.
				object ToFree = MDFiles;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				MDFiles = ((SBLists.ArrayList)(ToFree));
			}
		}

		/// <summary>
		/// Embedded metadata mode starts enabled, which makes CombineObjectsWithMetadata return at
		/// once until the mode is switched off. Hiding metadata objects, picking metadata on list
		/// and overwrite all default to true.
		/// </summary>
		public TElDropboxDataStorage() : base()
		{
			this.EmbeddedMetadataMode = true;
			this.FAccessToken = SBStrUtils.__Global.EmptyString;
			this.FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
			this.FAccountInfo = null;
			this.FClientID = SBStrUtils.__Global.EmptyString;
			this.FClientSecret = SBStrUtils.__Global.EmptyString;
			this.FHttpClient = null;
			this.FHttpOutput = null;
			this.FRedirectUrl = SBStrUtils.__Global.EmptyString;
			this.FSpaceAllocated = 0;
			this.FSpaceUsed = 0;
			this.FSpaceUsedByTeam = 0;
			// 150 * 1024 * 1024 = 157286400 bytes for the chunked upload threshold, and 4 * 1024 *
			// 1024 = 4194304 bytes for each chunk.
			this.FChunkedUploadThreshold = 150 * 1024 * 1024;
			this.FChunkedUploadChunkSize = 4 * 1024 * 1024;
			this.FAsyncOperationTimeout = 60000;
			this.FPickMetadataOnList = true;
			this.FHideMetadataObjects = true;
			this.FOverwrite = true;
		}

		/// <summary>
		/// CloseSession runs first, so the HTTP connection, OAuth client, output stream and account
		/// info are released before the credential strings are cleared.
		/// </summary>
		public override void Destroy()
		{
			this.CloseSession();
			SBUtils.__Global.ReleaseString(ref this.FClientID);
			SBUtils.__Global.ReleaseString(ref this.FClientSecret);
			this.FHttpClient = null;
			SBUtils.__Global.ReleaseString(ref this.FRedirectUrl);
			base.Destroy();
		}

		/// <summary>
		/// Returns the URL the user must open to grant access. An empty result means a stored token
		/// was still accepted by the server and no new sign-in is needed.
		/// </summary>
		public string StartAuthorization()
		{
			SBOAuth2.TElOAuth2Request Request = default(SBOAuth2.TElOAuth2Request);
			string Result = SBStrUtils.__Global.EmptyString;
			// Any earlier, unfinished authorization is discarded, so a code from a previous
			// StartAuthorization cannot be completed after this call.
			object ToFree1 = this.FOAuth;
			SBUtils.__Global.FreeAndNil(ref ToFree1);
			this.FOAuth = ((SBOAuth2.TElOAuth2Client)(ToFree1));
			this.CheckTransport();
			this.FHttpClient.MaxRedirections = 3;
			this.FHttpClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			this.FHttpClient.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			// The stored token is tried when it is non-empty and either has no expiry set or
			// expires after the current UTC time.
			if (SBStrUtils.__Global.StringIsEmpty(this.FAccessToken) ? false : (!SBUtils.__Global.IsEmptyDateTime(this.FAccessTokenExpiresAt) ? SBUtils.__Global.DateTimeBefore(SBUtils.__Global.DateTimeUtcNow(), this.FAccessTokenExpiresAt) : true))
			{
				this.FHttpClient.RequestParameters.Password = this.FAccessToken;
				this.FHttpClient.UseOAuth2 = true;
				try
				{
					// A space-usage request serves as a cheap check that the token still works.
					// Only EElDropboxServerError is caught, so other failures propagate to the
					// caller.
					this.RefreshSpaceUsage();
					return Result;
				}
				catch (EElDropboxServerError E)
				{
					if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "StartAuthorization", E);
					}
					// A rejected token is dropped, and the code falls through to a fresh
					// authorization-code flow.
					SBUtils.__Global.ReleaseString(ref this.FAccessToken);
					this.FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
				}
			}
			// Bearer auth is turned off so the new flow does not send the stale token.
			this.FHttpClient.UseOAuth2 = false;
			this.FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;
			this.FOAuth = new SBOAuth2.TElOAuth2Client();
			this.FOAuth.AuthURL = "https://www.dropbox.com/oauth2/authorize";
			this.FOAuth.ClientID = this.FClientID;
			this.FOAuth.ClientSecret = this.FClientSecret;
			this.FOAuth.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
			// Without a configured redirect URL, Dropbox's own redirect receiver is used, and the
			// user then copies the code shown there.
			if (SBStrUtils.__Global.StringIsEmpty(this.FRedirectUrl))
			{
				this.FOAuth.RedirectURL = "https://www.dropbox.com/1/oauth2/redirect_receiver";
			}
			else
			{
				this.FOAuth.RedirectURL = this.FRedirectUrl;
			}
			this.FOAuth.TokenURL = "https://api.dropboxapi.com/oauth2/token";
			this.FOAuth.UseURLParams = false;
			Request = this.FOAuth.Start();
			Result = Request.URL;
			object ToFree2 = Request;
			SBUtils.__Global.FreeAndNil(ref ToFree2);
			Request = ((SBOAuth2.TElOAuth2Request)(ToFree2));
			return Result;
		}

		/// <summary>
		/// Exchanges the code the user received for an access token, stores it on the HTTP client
		/// and loads space usage. It throws if StartAuthorization was not called first or if the
		/// code is empty.
		/// </summary>
		public void CompleteAuthorization(string AuthorizationCode)
		{
			SBStringList.TElStringList Request = null;
			SBOAuth2.TElOAuth2Request res = default(SBOAuth2.TElOAuth2Request);
			byte[] Output = null;
			if (this.FOAuth == null)
			{
				throw new EElDropboxDataStorageError(129056 , "Authorization has not been started; call StartAuthorization method first");
			}
			if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode))
			{
				throw new EElDropboxDataStorageError(129058 , "Authorization code could not be empty");
			}
			this.CheckTransport();
			try
			{
				Request = new SBStringList.TElStringList();
				try
				{
					// The code is wrapped in a synthetic GET request line, as if the redirect had
					// reached a local listener. The OAuth client parses it and returns the token
					// request to send.
					Request.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
					res = this.FOAuth.Process(Request, SBUtils.__Global.EmptyArray());
				}
				finally
				{
					object ToFree1 = Request;
					SBUtils.__Global.FreeAndNil(ref ToFree1);
					Request = ((SBStringList.TElStringList)(ToFree1));
				}
				// The OAuth client's headers are applied only for this POST and then cleared, so
				// they do not travel with later API requests.
				this.FHttpClient.RequestParameters.CustomHeaders.Assign(res.Header);
				this.FHttpClient.Post(res.URL, res.Body);
				this.FHttpClient.RequestParameters.CustomHeaders.Clear();
				if (this.FHttpClient.ServerStatusCode != 200)
				{
					throw new EElDropboxDataStorageError(129029 , "HTTP request failed with code {0}, message is {1}", this.FHttpClient.ServerStatusCode, this.FHttpClient.ServerReasonPhrase);
				}
				// The response body is copied out of FHttpOutput and the stream is then cleared.
				// When the body is empty, Output has length zero and the read is skipped.
				SBUtils.__Global.SetLength(ref Output, (int)SBStreams.__Global.StreamSize(this.FHttpOutput));
				if ((Output != null ? Output.Length : 0) > 0)
				{
					this.FHttpOutput.Position = ((long)(0));
					SBStreams.__Global.StreamRead(this.FHttpOutput, ref Output, 0, Output.Length);
					SBStreams.__Global.StreamClear(this.FHttpOutput);
				}
				object ToFree2 = res;
				SBUtils.__Global.FreeAndNil(ref ToFree2);
				res = ((SBOAuth2.TElOAuth2Request)(ToFree2));
				// A second Process call consumes the token response. A non-null result means the
				// client wants another round, which is treated as a failed authorization.
				res = this.FOAuth.Process(this.FHttpClient.ResponseHeaders, Output);
				if (res != null)
				{
					throw new EElDropboxDataStorageError(129052 , "Authorization failed");
				}
				SBUtils.__Global.ReleaseArray(ref Output);
			}
			finally
			{
				object ToFree3 = res;
				SBUtils.__Global.FreeAndNil(ref ToFree3);
				res = ((SBOAuth2.TElOAuth2Request)(ToFree3));
			}
			// The token and its expiry are taken from the OAuth client before it is freed.
			// RefreshSpaceUsage then both fills the usage fields and confirms the new token works.
			this.FAccessToken = this.FOAuth.AccessToken;
			this.FAccessTokenExpiresAt = this.FOAuth.ExpiresAt;
			this.FHttpClient.RequestParameters.Password = this.FAccessToken;
			this.FHttpClient.UseOAuth2 = true;
			object ToFree4 = this.FOAuth;
			SBUtils.__Global.FreeAndNil(ref ToFree4);
			this.FOAuth = ((SBOAuth2.TElOAuth2Client)(ToFree4));
			this.RefreshSpaceUsage();
		}

		/// <summary>
		/// The revoke call is made only when a token is held, and the local token is cleared after
		/// it. CloseSession runs in both cases.
		/// </summary>
		public void CancelAuthorization()
		{
			if (!SBStrUtils.__Global.StringIsEmpty(this.FAccessToken))
			{
				this.PerformPost("https://api.dropboxapi.com/2/auth/token/revoke", null, SBStrUtils.__Global.EmptyString, 0, true);
				SBUtils.__Global.ReleaseString(ref this.FAccessToken);
				this.FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
			}
			this.CloseSession();
		}

		public void CloseSession()
		{
			if (this.FHttpClient != null)
			{
				// The output stream is detached before Close so the client no longer refers to
				// FHttpOutput, which is freed just below.
				this.FHttpClient.OutputStream = null;
				this.FHttpClient.Close(false);
			}
			object ToFree = this.FOAuth;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			this.FOAuth = ((SBOAuth2.TElOAuth2Client)(ToFree));
			ToFree = this.FHttpOutput;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			this.FHttpOutput = ((System.IO.MemoryStream)(ToFree));
			ToFree = this.FAccountInfo;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			this.FAccountInfo = ((TElDropboxAccountInfo)(ToFree));
			// Usage figures return to zero until the next RefreshSpaceUsage.
			this.FSpaceAllocated = 0;
			this.FSpaceUsed = 0;
			this.FSpaceUsedByTeam = 0;
		}

		public TElDropboxAccountInfo RequestAccountInfo(string AccountID)
		{
			TElDropboxAccountInfo Result = this.UsersGetAccount(AccountID, null);
			return Result;
		}

		public void RequestAccountInfos(SBStringList.TElStringList AccountIDs, SBLists.ArrayList AccountInfos)
		{
			this.UsersGetAccountBatch(AccountIDs, AccountInfos);
		}

		/// <summary>
		/// Reads "used" as the account's usage and the "allocation" object's "allocated" value.
		/// Team usage defaults to 0 when "allocation" has no "used" member. A response that is not
		/// a JSON object throws.
		/// </summary>
		public void RefreshSpaceUsage()
		{
			SBJSON.TElJsonObject Obj = null;
			SBJSON.TElJsonEntity Res = this.PerformPost("https://api.dropboxapi.com/2/users/get_space_usage", null, SBStrUtils.__Global.EmptyString, 200, false);
			if (!((object)Res is SBJSON.TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060 , "Invalid JSON response");
			}
			try
			{
				this.FSpaceUsed = ((SBJSON.TElJsonObject)Res).GetIntegerValue("used");
				Obj = ((SBJSON.TElJsonObject)Res).GetObject("allocation");
				this.FSpaceAllocated = Obj.GetIntegerValue("allocated");
				this.FSpaceUsedByTeam = Obj.GetIntegerValue("used", 0);
			}
			finally
			{
				object ToFree = Res;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				Res = ((SBJSON.TElJsonEntity)(ToFree));
			}
		}

		/// <summary>
		/// The single-path form looks up by path and requests no media info, deleted entries or
		/// shared-member flags.
		/// </summary>
		public TElDropboxDataStorageFileSystemObject AcquireObject(string Path)
		{
			TElDropboxDataStorageFileSystemObject Result = this.AcquireObject(Path, TSBDropboxDataStorageIdentifierType.ditPath, false, false, false);
			return Result;
		}

		public TElDropboxDataStorageFileSystemObject AcquireObject(string Path, string Rev)
		{
			TElDropboxDataStorageFileSystemObject Result = null;
            // A non-empty revision takes precedence over Path. For example, ("/a.txt", "") looks
            // up "/a.txt" by path, while any non-empty Rev ignores the path and looks up by
            // revision.
            if (!(Rev == null) && (Rev.Length> 0))
            {
                Result = this.AcquireObject(Rev, TSBDropboxDataStorageIdentifierType.ditRevision, false, false, false);
            }
            else
            {
                Result = this.AcquireObject(Path, TSBDropboxDataStorageIdentifierType.ditPath, false, false, false);
            }
            return Result;
		}

		/// <summary>
		/// The caller owns the returned object. The params object is freed in the finally block
		/// even when DSAcquireObject throws.
		/// </summary>
		public TElDropboxDataStorageFileSystemObject AcquireObject(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers)
		{
			TElDropboxAcquireParams Params = new TElDropboxAcquireParams(Identifier, IdentifierType, IncludeMediaInfo, IncludeDeleted, IncludeHasExplicitSharedMembers, null);
			try
			{
				return (TElDropboxDataStorageFileSystemObject)DSAcquireObject(Params);
			}
			finally
			{
				object ToFree = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				Params = ((TElDropboxAcquireParams)(ToFree));
			}
		}

		public void List(string Path, TElDataStorageObjectList Objects)
		{
			TElDropboxListParams Params = new TElDropboxListParams(Path, TSBDropboxDataStorageIdentifierType.ditPath, false, -1, false, false, false, null);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				object ToFree = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				Params = ((TElDropboxListParams)(ToFree));
			}
		}

		/// <summary>
		/// The folder's lowercase path is passed on, so the listing is path-based even if the
		/// folder object holds other identifiers.
		/// </summary>
		public void List(TElDropboxDataStorageFolder Dir, TElDataStorageObjectList Objects)
		{
			this.List(Dir.FPathLower, Objects);
		}

		public TElDropboxDataStorageFileSystemObject CreateObject(string Path)
		{
			TElDropboxDataStorageFileSystemObject Result = this.CreateObject(Path, (TElCustomDataStorageSecurityHandler)null);
			return Result;
		}

		public TElDropboxDataStorageFileSystemObject CreateObject(string Path, bool Folder, bool AutoRename)
		{
			TElDropboxDataStorageFileSystemObject Result;
			if (Folder)
			{
				Result = this.FilesCreateFolder(Path, AutoRename);
			}
			else
			{
				Result = this.CreateObject(Path, (TElCustomDataStorageSecurityHandler)null);
			}
			return Result;
		}

		/// <summary>
		/// Creates a file by writing an empty stream, so the result is a zero-length object. The
		/// Overwrite setting decides between replacing and adding. It then fetches fresh metadata
		/// for the new file.
		/// </summary>
		public TElDropboxDataStorageFileSystemObject CreateObject(string Path, TElCustomDataStorageSecurityHandler Handler)
		{
			System.IO.MemoryStream Strm = new System.IO.MemoryStream();
			try
			{
				this.WriteObject(Path, Strm, Handler);
				return this.AcquireObject(Path);
			}
			finally
			{
				object ToFree = Strm;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				Strm = ((System.IO.MemoryStream)(ToFree));
			}
		}

		public TElDropboxDataStorageFolder CreateFolder(string Path)
		{
			TElDropboxDataStorageFolder Result = (TElDropboxDataStorageFolder)this.CreateObject(Path, true, false);
			return Result;
		}

		public TElDropboxDataStorageFolder CreateFolder(string Path, bool AutoRename)
		{
			TElDropboxDataStorageFolder Result = (TElDropboxDataStorageFolder)this.CreateObject(Path, true, AutoRename);
			return Result;
		}

		/// <summary>
		/// The object returned by FilesDelete is not needed and is freed at once.
		/// </summary>
		public void DeleteObject(string Path)
		{
			TElDropboxDataStorageFileSystemObject Tmp = this.FilesDelete(Path);
			object ToFree = Tmp;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			Tmp = ((TElDropboxDataStorageFileSystemObject)(ToFree));
		}

		/// <summary>
		/// Deletes by the object's lowercase path and then frees Obj, leaving the caller's
		/// reference null. An unsupported kind throws before anything is freed.
		/// </summary>
		public void DeleteObject(ref TElDropboxDataStorageFileSystemObject Obj)
		{
			if ((object)Obj is TElDropboxDataStorageFolder)
			{
				this.DeleteObject(((TElDropboxDataStorageFolder)Obj).PathLower);
			}
			else
			{
				if ((object)Obj is TElDropboxDataStorageFile)
				{
					this.DeleteObject(((TElDropboxDataStorageFile)Obj).PathLower);
				}
				else
				{
					if ((object)Obj is TElDropboxDataStorageDeletedObject)
					{
						this.DeleteObject(((TElDropboxDataStorageDeletedObject)Obj).PathLower);
					}
					else
					{
						throw new EElDropboxDataStorageError(129047 , "Unsupported operation");
					}
				}
			}
			object ToFree = Obj;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			Obj = ((TElDropboxDataStorageFileSystemObject)(ToFree));
		}

		/// <summary>
		/// Starts a batch delete and returns the job ID. Poll DeleteObjectsCompleted with that ID
		/// to learn when it has finished.
		/// </summary>
		public void DeleteObjects(SBStringList.TElStringList Paths, ref string AsyncJobID)
		{
			AsyncJobID = this.FilesDeleteBatch(Paths);
		}

		public bool DeleteObjectsCompleted(string AsyncJobID)
		{
			bool Result = this.FilesDeleteBatchCheck(AsyncJobID);
			return Result;
		}

		public void DeleteObjectPermanently(string Path)
		{
			TElDropboxDataStorageFileSystemObject Tmp = this.FilesPermanentlyDelete(Path);
			object ToFree = Tmp;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			Tmp = ((TElDropboxDataStorageFileSystemObject)(ToFree));
		}

		/// <summary>
		/// Same dispatch and freeing rules as DeleteObject, but the removal is permanent.
		/// </summary>
		public void DeleteObjectPermanently(ref TElDropboxDataStorageFileSystemObject Obj)
		{
			if ((object)Obj is TElDropboxDataStorageFolder)
			{
				this.DeleteObjectPermanently(((TElDropboxDataStorageFolder)Obj).PathLower);
			}
			else
			{
				if ((object)Obj is TElDropboxDataStorageFile)
				{
					this.DeleteObjectPermanently(((TElDropboxDataStorageFile)Obj).PathLower);
				}
				else
				{
					if ((object)Obj is TElDropboxDataStorageDeletedObject)
					{
						this.DeleteObjectPermanently(((TElDropboxDataStorageDeletedObject)Obj).PathLower);
					}
					else
					{
						throw new EElDropboxDataStorageError(129047 , "Unsupported operation");
					}
				}
			}
			object ToFree = Obj;
			SBUtils.__Global.FreeAndNil(ref ToFree);
			Obj = ((TElDropboxDataStorageFileSystemObject)(ToFree));
		}

		public bool ObjectExists(string Path)
		{
			bool Result = this.ObjectExists(Path, TSBDropboxDataStorageIdentifierType.ditPath, false, false, false);
			return Result;
		}

		public bool ObjectExists(string Path, string Rev)
		{
			bool Result = false;
			if (!(Rev == null) && (Rev.Length > 0))
			{
				Result = this.ObjectExists(Rev, TSBDropboxDataStorageIdentifierType.ditRevision, false, false, false);
			}
			else
			{
				Result = this.ObjectExists(Path, TSBDropboxDataStorageIdentifierType.ditPath, false, false, false);
			}
			return Result;
		}

		/// <summary>
		/// For a file, its revision is passed along, so a file with a revision is checked by
		/// revision instead of by path. Folders and deleted objects are checked by path, and any
		/// other kind reports false.
		/// </summary>
		public bool ObjectExists(TElDropboxDataStorageFileSystemObject Obj)
		{
			bool Result = false;
			if ((object)Obj is TElDropboxDataStorageFile)
			{
				Result = this.ObjectExists(((TElDropboxDataStorageFile)Obj).FPathLower, ((TElDropboxDataStorageFile)Obj).FRevision);
			}
			else
			{
				if ((object)Obj is TElDropboxDataStorageFolder)
				{
					Result = this.ObjectExists(((TElDropboxDataStorageFolder)Obj).FPathLower, "");
				}
				else
				{
					if ((object)Obj is TElDropboxDataStorageDeletedObject)
					{
						Result = this.ObjectExists(((TElDropboxDataStorageDeletedObject)Obj).FPathLower, "");
					}
					else
					{
						Result = false;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Any exception from the lookup, including transport or authorization errors, is logged at
		/// debug level when a dumper is active and reported as false. So false does not always mean
		/// the object is absent.
		/// </summary>
		public bool ObjectExists(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers)
		{
			try
			{
				TElDropboxDataStorageFileSystemObject Obj = this.AcquireObject(Identifier, IdentifierType, IncludeMediaInfo, IncludeDeleted, IncludeHasExplicitSharedMembers);
				try
				{
					return (!(Obj == null));
				}
				finally
				{
					object ToFree = Obj;
					SBUtils.__Global.FreeAndNil(ref ToFree);
					Obj = ((TElDropboxDataStorageFileSystemObject)(ToFree));
				}
			}
			catch (System.Exception E)
			{
				if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel)))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ObjectExists", E);
				}
				return false;
			}
		}

		/// <summary>
		/// A file with a revision is refreshed by that revision, and everything else by its
		/// lowercase path. All three include flags are requested, with Obj passed as the target.
		/// </summary>
		public void RefreshObject(TElDropboxDataStorageFileSystemObject Obj)
		{
			string Path = null;
			TSBDropboxDataStorageIdentifierType IdentifierType = default(TSBDropboxDataStorageIdentifierType);
			if ((object)Obj is TElDropboxDataStorageFile)
			{
				string Revision = ((TElDropboxDataStorageFile)Obj).Revision;
                if (!(Revision == null) && (Revision.Length > 0))
				{
					Path = ((TElDropboxDataStorageFile)Obj).Revision;
					IdentifierType = TSBDropboxDataStorageIdentifierType.ditRevision;
				}
				else
				{
					Path = ((TElDropboxDataStorageFile)Obj).PathLower;
					IdentifierType = TSBDropboxDataStorageIdentifierType.ditPath;
				}
			}
			else
			{
				if ((object)Obj is TElDropboxDataStorageFolder)
				{
					Path = ((TElDropboxDataStorageFolder)Obj).PathLower;
					IdentifierType = TSBDropboxDataStorageIdentifierType.ditPath;
				}
				else
				{
					if ((object)Obj is TElDropboxDataStorageDeletedObject)
					{
						Path = ((TElDropboxDataStorageDeletedObject)Obj).PathLower;
						IdentifierType = TSBDropboxDataStorageIdentifierType.ditPath;
					}
					else
					{
						throw new EElDropboxDataStorageError(129047 , "Unsupported operation");
					}
				}
			}
			this.FilesGetMetadata(Path, IdentifierType, true, true, true, Obj);
		}

		/// <summary>
		/// The Overwrite property picks overwrite or add mode. The current UTC time is sent as the
		/// client-modified time.
		/// </summary>
		public void WriteObject(string Path, System.IO.Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			TSBDropboxDataStorageWriteMode WM = default(TSBDropboxDataStorageWriteMode);
			if (this.Overwrite)
			{
				WM = TSBDropboxDataStorageWriteMode.wmOverwrite;
			}
			else
			{
				WM = TSBDropboxDataStorageWriteMode.wmAdd;
			}
			this.WriteObject(Path, "", WM, "", false, SBUtils.__Global.UTCNow(), false, Data, Handler);
		}

		/// <summary>
		/// Only files are accepted. A file with a known revision is written in update mode tied to
		/// that revision; without one, the Overwrite property picks overwrite or add.
		/// </summary>
		public void WriteObject(TElDropboxDataStorageFileSystemObject Obj, System.IO.Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			if (!((object)Obj is TElDropboxDataStorageFile))
			{
				throw new EElDropboxDataStorageError(129067 , "Invalid object kind");
			}
			TSBDropboxDataStorageWriteMode WM = default(TSBDropboxDataStorageWriteMode);
			string Rev = null;
			string Revision = ((TElDropboxDataStorageFile)Obj).Revision;
            if (!(Revision == null)&& (Revision.Length > 0))
			{
				WM = TSBDropboxDataStorageWriteMode.wmUpdate;
				Rev = ((TElDropboxDataStorageFile)Obj).Revision;
			}
			else
			{
                if (this.Overwrite)
                {
                    WM = TSBDropboxDataStorageWriteMode.wmOverwrite;
                    Rev = "";
                }
                else
                {
                    WM = TSBDropboxDataStorageWriteMode.wmAdd;
                    Rev = "";
                }
			}
			this.WriteObject(((TElDropboxDataStorageFile)Obj).PathLower, "", WM, Rev, false, SBUtils.__Global.UTCNow(), false, Data, Handler);
		}

		public void WriteObject(string Path, string ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, DateTime ClientModified, bool Mute, System.IO.Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			string Path1 = null;
			Path1 = Path;
			// A leading slash is added when missing, so "docs/a.txt" becomes "/docs/a.txt". An
			// empty Path makes the index access throw before any request is sent.
			if (!(Path1[0] == '/'))
			{
				Path1 = "/" + Path1;
			}
			TElDropboxObjectWriteParams Params = new TElDropboxObjectWriteParams(Path1, TSBDropboxDataStorageIdentifierType.ditPath, ContentType, WriteMode, Rev, AutoRename, ClientModified, Mute, null);
			try
			{
				DSWriteObject(Data, 0, null, Params, Handler);
			}
			finally
			{
				object ToFree = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree);
				Params = ((TElDropboxObjectWriteParams)(ToFree));
			}
		}

		public void ReadObject(string Path, System.IO.Stream Strm)
		{
			this.ReadObject(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm);
		}

		/// <summary>
		/// Any security handler that DSReadObject creates is freed right away, because there is no
		/// object here to keep it on.
		/// </summary>
		public void ReadObject(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, System.IO.Stream Strm)
		{
			TElDropboxObjectReadParams Params = new TElDropboxObjectReadParams(Identifier, IdentifierType, null, true);
			TElCustomDataStorageSecurityHandler sh = null;
			try
			{
				sh = null;
				DSReadObject(Strm, null, Params, ref sh);
				if (sh != null)
				{
					object ToFree1 = sh;
					SBUtils.__Global.FreeAndNil(ref ToFree1);
					sh = ((TElCustomDataStorageSecurityHandler)(ToFree1));
				}
			}
			finally
			{
				object ToFree2 = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree2);
				Params = ((TElDropboxObjectReadParams)(ToFree2));
			}
		}

		public void ReadObject(TElDropboxDataStorageFileSystemObject Obj, System.IO.Stream Strm)
		{
			this.ReadObject(Obj, SBStrUtils.__Global.EmptyString, Strm);
		}

		public void ReadObject(TElDropboxDataStorageFileSystemObject Obj, string Rev, System.IO.Stream Strm)
		{
			TElDropboxObjectReadParams Params = null;
			TElCustomDataStorageSecurityHandler Handler = null;
			string Path = null;
			TSBDropboxDataStorageIdentifierType IdentifierType = default(TSBDropboxDataStorageIdentifierType);
			if (!((object)Obj is TElDropboxDataStorageFile))
			{
				throw new EElDropboxDataStorageError(129067 , "Invalid object kind");
			}
			// The object's existing handler is reused so that an already prepared handler serves
			// this read.
			if (Obj.FHandler != null)
			{
				Handler = Obj.FHandler;
			}
			else
			{
				Handler = null;
			}
			// GetMostAppropriatePath chooses the identifier and its type for the read. When it
			// finds none, the read is refused as bad parameters.
			if (!((TElDropboxDataStorageFile)Obj).GetMostAppropriatePath(true, true, true, ref Path, ref IdentifierType))
			{
				throw new EElDropboxDataStorageError(129030 , "Bad parameters");
			}
			Params = new TElDropboxObjectReadParams(Path, IdentifierType, null, true);
			try
			{
				DSReadObject(Strm, Obj, Params, ref Handler);
				// When the read produced a different handler, the old one is freed and the new one
				// is kept on Obj for later reads. If the read returns the same handler, nothing
				// changes.
				if (Handler != null && ((object)Handler != (object)Obj.FHandler))
				{
					if (Obj.FHandler != null)
					{
						object ToFree1 = Obj.FHandler;
						SBUtils.__Global.FreeAndNil(ref ToFree1);
						Obj.FHandler = ((TElCustomDataStorageSecurityHandler)(ToFree1));
					}
					Obj.FHandler = Handler;
				}
			}
			finally
			{
				object ToFree2 = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree2);
				Params = ((TElDropboxObjectReadParams)(ToFree2));
			}
		}

		public void ReadBlock(string Path, System.IO.Stream Strm, long Offset, long Size, ref long Read)
		{
			this.ReadBlock(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// Read receives the number of bytes actually read, which can differ from Size. As with
		/// ReadObject, any handler created for this call is freed afterwards.
		/// </summary>
		public void ReadBlock(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, System.IO.Stream Strm, long Offset, long Size, ref long Read)
		{
			TElDropboxObjectReadParams Params = new TElDropboxObjectReadParams(Identifier, IdentifierType, null, true);
			TElCustomDataStorageSecurityHandler sh = null;
			try
			{
				sh = null;
				DSReadBlock(Offset, Size, Strm, ref Read, null, Params, ref sh);
				if (sh != null)
				{
					object ToFree1 = sh;
					SBUtils.__Global.FreeAndNil(ref ToFree1);
					sh = ((TElCustomDataStorageSecurityHandler)(ToFree1));
				}
			}
			finally
			{
				object ToFree2 = Params;
				SBUtils.__Global.FreeAndNil(ref ToFree2);
				Params = ((TElDropboxObjectReadParams)(ToFree2));
			}
		}

		/// <summary>
		/// Deleted-file matches are added to the same Objects list after the regular filename
		/// matches, so both sets appear in one result.
		/// </summary>
		public void Search(string Path, string Query, bool IncludeDeleted, TElDataStorageObjectList Objects)
		{
			this.Search(Path, Query, TSBDropboxSearchMode.dsmFilename, Objects);
			if (IncludeDeleted)
			{
				this.Search(Path, Query, TSBDropboxSearchMode.dsmDeletedFilename, Objects);
			}
		}

		public void Search(string Path, string Query, TElDataStorageObjectList Objects)
		{
			this.Search(Path, Query, false, Objects);
		}

		/// <summary>
		/// Fetches results in pages of 100. Each call sets More and moves Start to the next page's
		/// offset, so the loop stops only when the server reports no further results.
		/// </summary>
		public void Search(string Path, string Query, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects)
		{
			int Start = 0;
			bool More = false;
			do
			{
				More = false;
				this.Search(Path, Query, Start, 100, SearchMode, Objects, ref More, ref Start);
			}
			while (More);
		}
	}
}
