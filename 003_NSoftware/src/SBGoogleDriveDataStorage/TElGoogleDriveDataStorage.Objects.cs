/*
 * Exposes the Google Drive operations of the data storage class: closing the session, acquiring,
 * copying, creating, listing, moving, renaming and searching objects, and reading account info and
 * thumbnails. Most methods turn their arguments into a params object, a Drive query string or a
 * parent-ID list, then hand it to shared lower-level routines such as DSAcquireObject,
 * DSCopyObject, DSWriteObject, DSList, FileInsert, FilePatch and AboutGet. Temporaries are
 * released in finally blocks through FreeAndNilRef, so they are freed whether the call succeeds or
 * throws. Overloads that take a folder or team drive resolve the parent with ConvertParent, while
 * the parentless create overloads target "root". The state shared across calls is the HTTP client,
 * its usual output stream FHttpOutput, the OAuth object and the cached access token with its
 * expiry, and CloseSession clears all of them.
 */
using System;

using SBUtils;
using SBConstants;

using SBDSCommon;
using SBEncoding;
using SBX509;
using SBCustomCertStorage;
using SBStrUtils;
using SBHTTP;
using SBHTTPSClient;
using SBHTTPCommon;
using SBJSON;
using SBDataStorage;
using SBOAuthCommon;
using SBOAuth2;

using SBBase64;
using SBEncryptionFormat;
using SBDSOperations;

namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage :  SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Tears down the session. The HTTP client is closed only if it exists, and the OAuth
		/// object, the output buffer, the token and its expiry are cleared in every case, so no
		/// cached token survives the call.
		/// </summary>
		public  void CloseSession()
		{
			if (FHttpClient != null) 
			{
				// The client's output stream is detached before FHttpOutput is freed two lines
				// below, so the client is left holding no reference to the freed stream.
				FHttpClient.OutputStream = null;
				FHttpClient.Close(false);
			}
			FreeAndNilRef( ref FOAuth);
			FreeAndNilRef( ref FHttpOutput);
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
		}

		/// <summary>
		/// Wraps the ID in acquire params with an empty second value and passes them to
		/// DSAcquireObject. The `as` cast returns null if the base returns an object of another
		/// type. The params are freed even when the acquire throws.
		/// </summary>
		public  TElGoogleDriveDataStorageObject AcquireObject(String ObjectID)
		{
			TElGoogleDriveAcquireParams LParams;
			LParams = new TElGoogleDriveAcquireParams(ObjectID, SBStrUtils.__Global.EmptyString);
			try
			{
				return DSAcquireObject(LParams) as SBGoogleDriveDataStorage.TElGoogleDriveDataStorageObject;
			}
			finally
			{
				FreeAndNilRef( ref LParams);
			}
		}

		/// <summary>
		/// Copies into a folder and keeps the source object's current name and description.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder Destination)
		{
			TElGoogleDriveDataStorageObject Result;
			Result = this.CopyObject(Obj, Obj.Name, Obj.Description, Destination);
			return Result;
		}

		/// <summary>
		/// Builds copy params from the new name and description, the source's Starred flag and the
		/// destination's parent IDs from ConvertParent. The security handler starts as null and is
		/// passed by reference. The `as` cast yields null for any other result type, and the params
		/// are freed on every path.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, String NewName, String NewDescription, TElGoogleDriveFolder Destination)
		{
			TElGoogleDriveCopyParams LParams;
			SBDataStorage.TElCustomDataStorageSecurityHandler SecHandler = null;
			{
				LParams = new TElGoogleDriveCopyParams(NewName, NewDescription, Obj.Starred, ConvertParent(Destination), false, SBStrUtils.__Global.EmptyString);
				try
				{
					return DSCopyObject(Obj, LParams, ref SecHandler, null) as SBGoogleDriveDataStorage.TElGoogleDriveDataStorageObject;
				}
				finally
				{
					FreeAndNilRef( ref LParams);
				}
			}
		}

		/// <summary>
		/// Team-drive counterpart of the folder copy. It keeps the source name and description.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive Destination)
		{
			TElGoogleDriveDataStorageObject Result;
			Result = this.CopyObject(Obj, Obj.Name, Obj.Description, Destination);
			return Result;
		}

		/// <summary>
		/// Same steps as the folder overload, except the parent IDs are converted from a team
		/// drive.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, String NewName, String NewDescription, TElGoogleDriveTeamDrive Destination)
		{
			TElGoogleDriveCopyParams LParams;
			SBDataStorage.TElCustomDataStorageSecurityHandler SecHandler = null;
			{
				LParams = new TElGoogleDriveCopyParams(NewName, NewDescription, Obj.Starred, ConvertParent(Destination), false, SBStrUtils.__Global.EmptyString);
				try
				{
					return DSCopyObject(Obj, LParams, ref SecHandler, null) as SBGoogleDriveDataStorage.TElGoogleDriveDataStorageObject;
				}
				finally
				{
					FreeAndNilRef( ref LParams);
				}
			}
		}

		/// <summary>
		/// Creates a folder at the drive root. A folder is inserted as a file with the Drive folder
		/// MIME type, and the JSON response is loaded into a new TElGoogleDriveFolder. If Load
		/// throws, the partly loaded folder is freed and the exception rethrown. The response is
		/// freed once FileInsert has returned, whether loading succeeded or not.
		/// </summary>
		public  TElGoogleDriveFolder CreateFolder(String AName, String ADescription)
		{
			SBJSON.TElJsonObject LResponse;
			String[] ParentIDs = null;
			// Holds a one-element parent list containing "root".
			SBUtils.__Global.SetLength(ref ParentIDs, 1);
			ParentIDs[0] = "root";
			LResponse = FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			TElGoogleDriveFolder Result;
			try
			{
				// The parent list is only needed for the insert request, so it is released before
				// the response is parsed.
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
				Result = new TElGoogleDriveFolder(this);
				try
				{
					Result.Load(LResponse, false);
				}
				catch (System.Exception E)
				{
					FreeAndNilRef( ref Result);
					throw;
				}
			}
			finally
			{
				FreeAndNilRef( ref LResponse);
			}
			return Result;
		}

		/// <summary>
		/// Same flow as the root overload, but the parent IDs come from ConvertParent for the given
		/// folder.
		/// </summary>
		public  TElGoogleDriveFolder CreateFolder(TElGoogleDriveFolder AParent, String AName, String ADescription)
		{
			SBJSON.TElJsonObject LResponse;
			String[] ParentIDs = ConvertParent(AParent);
			LResponse = FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			TElGoogleDriveFolder Result;
			try
			{
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
				Result = new TElGoogleDriveFolder(this);
				try
				{
					Result.Load(LResponse, false);
				}
				catch (System.Exception E)
				{
					FreeAndNilRef( ref Result);
					throw;
				}
			}
			finally
			{
				FreeAndNilRef( ref LResponse);
			}
			return Result;
		}

		/// <summary>
		/// Same flow, with the parent IDs converted from a team drive.
		/// </summary>
		public  TElGoogleDriveFolder CreateFolder(TElGoogleDriveTeamDrive AParent, String AName, String ADescription)
		{
			SBJSON.TElJsonObject LResponse;
			String[] ParentIDs = ConvertParent(AParent);
			LResponse = FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			TElGoogleDriveFolder Result;
			try
			{
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
				Result = new TElGoogleDriveFolder(this);
				try
				{
					Result.Load(LResponse, false);
				}
				catch (System.Exception E)
				{
					FreeAndNilRef( ref Result);
					throw;
				}
			}
			finally
			{
				FreeAndNilRef( ref LResponse);
			}
			return Result;
		}

		/// <summary>
		/// Creates an empty file at the root by writing an empty memory stream with size 0 through
		/// DSWriteObject. The created object comes back through LParams.FObj. The stream, the
		/// params and the parent list are released on every path.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CreateObject(String AName, String ADescription, String AMimeType, bool AStarred, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			String[] ParentIDs = null;
			SBUtils.__Global.SetLength(ref ParentIDs, 1);
			ParentIDs[0] = "root";
			TElGoogleDriveCreateParams LParams = new TElGoogleDriveCreateParams(AName, ADescription, AMimeType, AStarred, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			System.IO.MemoryStream DummyStream = new System.IO.MemoryStream();
			TElGoogleDriveDataStorageObject Result;
			try
			{
				// The zero length and the empty stream mean no content is uploaded, only the
				// metadata carried by LParams.
				DSWriteObject(DummyStream, 0, null, LParams, Handler);
				Result = LParams.FObj;
				// Clears the params' reference before they are freed, so the params no longer
				// point at the object returned to the caller.
				LParams.FObj = null;
			}
			finally
			{
				FreeAndNilRef( ref DummyStream);
				FreeAndNilRef( ref LParams);
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
			}
			return Result;
		}

		/// <summary>
		/// Same empty-write creation, placed under the given folder through ConvertParent.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CreateObject(TElGoogleDriveFolder AParent, String AName, String ADescription, String AMimeType, bool AStarred, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			String[] ParentIDs = ConvertParent(AParent);
			TElGoogleDriveCreateParams LParams = new TElGoogleDriveCreateParams(AName, ADescription, AMimeType, AStarred, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			System.IO.MemoryStream DummyStream = new System.IO.MemoryStream();
			TElGoogleDriveDataStorageObject Result;
			try
			{
				DSWriteObject(DummyStream, 0, null, LParams, Handler);
				Result = LParams.FObj;
				LParams.FObj = null;
			}
			finally
			{
				FreeAndNilRef( ref DummyStream);
				FreeAndNilRef( ref LParams);
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
			}
			return Result;
		}

		/// <summary>
		/// Same empty-write creation, placed under the given team drive.
		/// </summary>
		public  TElGoogleDriveDataStorageObject CreateObject(TElGoogleDriveTeamDrive AParent, String AName, String ADescription, String AMimeType, bool AStarred, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			String[] ParentIDs = ConvertParent(AParent);
			TElGoogleDriveCreateParams LParams = new TElGoogleDriveCreateParams(AName, ADescription, AMimeType, AStarred, ParentIDs, false, SBStrUtils.__Global.EmptyString);
			System.IO.MemoryStream DummyStream = new System.IO.MemoryStream();
			TElGoogleDriveDataStorageObject Result;
			try
			{
				DSWriteObject(DummyStream, 0, null, LParams, Handler);
				Result = LParams.FObj;
				LParams.FObj = null;
			}
			finally
			{
				FreeAndNilRef( ref DummyStream);
				FreeAndNilRef( ref LParams);
				SBUtils.__Global.ReleaseArray(ref ParentIDs);
			}
			return Result;
		}

		/// <summary>
		/// Calls AboutGet with an empty first value and a null second one, then loads the JSON
		/// response into a new account-info object. The response is freed on both the success path
		/// and the failure path. On failure the account-info object is freed as well and the
		/// exception rethrown.
		/// </summary>
		public  TElGoogleDriveAccountInfo GetAccountInfo()
		{
			SBJSON.TElJsonObject LResponse;
			LResponse = AboutGet(SBStrUtils.__Global.EmptyString, null);
			TElGoogleDriveAccountInfo Result;
			{
				Result = new TElGoogleDriveAccountInfo(this);
				try
				{
					Result.Load(LResponse, false);
					FreeAndNilRef( ref LResponse);
				}
				catch (System.Exception E)
				{
					FreeAndNilRef( ref Result);
					FreeAndNilRef( ref LResponse);
					throw;
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns false without any request when the object has no thumbnail link. Otherwise it
		/// points the HTTP client's output at the caller's stream so the response body lands there,
		/// and returns true only for HTTP status 200; a 404, for example, gives false.
		/// </summary>
		public  bool GetObjectThumbnail(TElGoogleDriveDataStorageObject Obj, System.IO.Stream Stream)
		{
			bool Result = false;
			if (SBStrUtils.__Global.StringIsEmpty(Obj.FThumbnailLink))
			{
				return Result;
			}
			FHttpClient.OutputStream = Stream;
			try
			{
				Result = FHttpClient.Get(Obj.FThumbnailLink) == 200;
			}
			finally
			{
				// Restores the usual output buffer even if Get throws, so later requests do not
				// write into the caller's stream.
				FHttpClient.OutputStream = FHttpOutput;
			}
			return Result;
		}

		/// <summary>
		/// A null Parent falls back to the single-argument List. Otherwise the Drive query keeps
		/// direct children that are not trashed: for Parent.ID "abc" it reads ("abc" in parents)
		/// and (trashed=false).
		/// </summary>
		public  void List(TElGoogleDriveFolder Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.List(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (trashed=false)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Finds non-trashed items by exact name, across the whole drive when Parent is null and
		/// within the folder otherwise. Only the name goes through EscapeQueryValue; the parent ID
		/// is inserted as it is. For example, the name My "doc" becomes name="My \"doc\"".
		/// </summary>
		public  void List(TElGoogleDriveFolder Parent, String ObjectName, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params;
			String Query = null;
			if (Parent == null)
			{
				Query = String.Format("trashed=false and name=\"{0}\"", new Object[]{ EscapeQueryValue(ObjectName) });
			}
			else
			{
				Query = String.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new Object[]{ EscapeQueryValue(ObjectName), Parent.ID });
			}
			Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
				SBUtils.__Global.ReleaseString(ref Query);
			}
		}

		/// <summary>
		/// Passes the team-drive flag and ID to the extended params constructor. With a null Parent
		/// the query is just trashed=false, so every non-trashed item visible under those settings
		/// is returned.
		/// </summary>
		public  void List(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params;
			String Query = null;
			if (Parent == null)
			{
				Query = "trashed=false";
			}
			else
			{
				Query = String.Format("(\"{0}\" in parents) and (trashed=false)", new Object[]{ Parent.ID });
			}
			Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
				SBUtils.__Global.ReleaseString(ref Query);
			}
		}

		/// <summary>
		/// Name search with the same team-drive settings passed through. The name is escaped and
		/// the parent ID is inserted unescaped.
		/// </summary>
		public  void List(TElGoogleDriveFolder Parent, String ObjectName, bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params;
			String Query = null;
			if (Parent == null)
			{
				Query = String.Format("trashed=false and name=\"{0}\"", new Object[]{ EscapeQueryValue(ObjectName) });
			}
			else
			{
				Query = String.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new Object[]{ EscapeQueryValue(ObjectName), Parent.ID });
			}
			Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
				SBUtils.__Global.ReleaseString(ref Query);
			}
		}

		/// <summary>
		/// Lists a team drive's direct children. The drive's ID serves both as the parent in the
		/// query and as the team-drive ID, with team-drive items always included.
		/// </summary>
		public  void List(TElGoogleDriveTeamDrive Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.List(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (trashed=false)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Team-drive items are requested even when Parent is null, in which case the team-drive ID
		/// is empty and the name search covers every non-trashed item.
		/// </summary>
		public  void List(TElGoogleDriveTeamDrive Parent, String ObjectName, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params;
			String Query = null;
			if (Parent == null)
			{
				Query = String.Format("trashed=false and name=\"{0}\"", new Object[]{ EscapeQueryValue(ObjectName) });
			}
			else
			{
				Query = String.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new Object[]{ EscapeQueryValue(ObjectName), Parent.ID });
			}
			Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent != null ? Parent.ID : SBStrUtils.__Global.EmptyString);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
				SBUtils.__Global.ReleaseString(ref Query);
			}
		}

		/// <summary>
		/// Lists every non-trashed folder, anywhere in the drive, by filtering on the Drive folder
		/// MIME type.
		/// </summary>
		public  void ListFolders(SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params = new TElGoogleDriveListParams("(mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
			}
		}

		/// <summary>
		/// A null Parent widens to all folders. Otherwise only the direct child folders of Parent
		/// are returned.
		/// </summary>
		public  void ListFolders(TElGoogleDriveFolder Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListFolders(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Lists all non-trashed folders with the caller's team-drive settings.
		/// </summary>
		public  void ListFolders(bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params = new TElGoogleDriveListParams("(mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
			}
		}

		/// <summary>
		/// Direct child folders of Parent with team-drive settings. A null Parent delegates to the
		/// overload that lists all folders.
		/// </summary>
		public  void ListFolders(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListFolders(IncludeTeamDriveItems, TeamDriveId, Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Lists a team drive's direct child folders, using its ID as both parent and team-drive
		/// ID.
		/// </summary>
		public  void ListFolders(TElGoogleDriveTeamDrive Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListFolders(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Lists trashed items only. It is the complement of the other List overloads, which all
		/// add trashed=false.
		/// </summary>
		public  void ListTrashed(SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params = new TElGoogleDriveListParams("trashed=true", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
			}
		}

		/// <summary>
		/// Trashed items whose parent is the given folder, or all trashed items when Parent is
		/// null.
		/// </summary>
		public  void ListTrashed(TElGoogleDriveFolder Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListTrashed(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (trashed=true)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Lists all trashed items with the caller's team-drive settings.
		/// </summary>
		public  void ListTrashed(bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params = new TElGoogleDriveListParams("trashed=true", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
			}
		}

		/// <summary>
		/// Trashed children of Parent with team-drive settings. A null Parent falls back to listing
		/// all trashed items.
		/// </summary>
		public  void ListTrashed(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, String TeamDriveId, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListTrashed(IncludeTeamDriveItems, TeamDriveId, Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (trashed=true)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Trashed children of a team drive, using its ID as both parent and team-drive ID.
		/// </summary>
		public  void ListTrashed(TElGoogleDriveTeamDrive Parent, SBDataStorage.TElDataStorageObjectList Objects)
		{
			if (Parent == null)
			{
				this.ListTrashed(Objects);
			}
			else
			{
				TElGoogleDriveListParams Params;
				String Query = null;
				Query = String.Format("(\"{0}\" in parents) and (trashed=true)", new Object[]{ Parent.ID });
				Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
				try
				{
					DSList(Params, Objects);
				}
				finally
				{
					FreeAndNilRef( ref Params);
					SBUtils.__Global.ReleaseString(ref Query);
				}
			}
		}

		/// <summary>
		/// Wraps the single destination in a one-element array; a null destination becomes "root"
		/// in the array overload.
		/// </summary>
		public  void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder Destination)
		{
			this.MoveObject(Obj, new TElGoogleDriveFolder[]{ Destination});
		}

		/// <summary>
		/// Moves the object by patching its parents. New parents are joined with commas, with any
		/// null destination written as "root". Old parents are joined the same way from
		/// Obj.Parents, and an empty metadata object goes to FilePatch. For example, destinations
		/// [null, folder "f1"] give "root,f1", and Obj.Parents ["a","b"] gives "a,b". A null or
		/// empty destination array leaves NewParents null, and a null Parents array leaves
		/// OldParents null.
		/// </summary>
		public  void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder[] Destinations)
		{
			System.Int32 I;
			System.String OldParents = null;
			System.String NewParents = null;
			if ((Destinations != null ? Destinations.Length : 0) > 0)
			{
				if (Destinations != null)
				{
					// The loop stops one item early, so the last destination is appended below
					// without a trailing comma.
					for (I = 0; I <= Destinations.Length - 1 - 1; I++)
					{
						if (Destinations[I] == null)
						{
							NewParents = NewParents + "root" + ",";
						}
						else
						{
							NewParents = NewParents + Destinations[I].ID + ",";
						}
					}
				}
				// Only reached when the array is non-empty, so the last index is valid.
				if (Destinations[(Destinations != null ? Destinations.Length : 0) - 1] == null)
				{
					NewParents = NewParents + "root";
				}
				else
				{
					NewParents = NewParents + Destinations[(Destinations != null ? Destinations.Length : 0) - 1].ID;
				}
			}
			if ((Obj.Parents != null ? Obj.Parents.Length : 0) > 0)
			{
				// Runs to Length-2 for the same reason: the final parent is appended after the
				// loop without a comma.
				for (I = 0; I <= ((Obj.Parents != null ? Obj.Parents.Length : 0) - 2); I++)
				{
					OldParents = OldParents + Obj.Parents[I] + ",";
				}
				OldParents = OldParents + Obj.Parents[Obj.Parents.Length - 1];
			}
			// Empty metadata, so the patch changes the parent lists and nothing else.
			SBJSON.TElJsonObject Metadata = new SBJSON.TElJsonObject();
			try
			{
				FilePatch(Obj.ID, OldParents, NewParents, false, Metadata, SBStrUtils.__Global.EmptyString, Obj);
			}
			finally
			{
				FreeAndNilRef( ref Metadata);
			}
		}

		/// <summary>
		/// Wraps the single team drive in a one-element array for the array overload.
		/// </summary>
		public  void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive Destination)
		{
			this.MoveObject(Obj, new TElGoogleDriveTeamDrive[]{ Destination});
		}

		/// <summary>
		/// Same comma-joining as the folder overload, with team-drive IDs as the new parents and a
		/// null entry written as "root".
		/// </summary>
		public  void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive[] Destinations)
		{
			System.Int32 I;
			System.String OldParents = null;
			System.String NewParents = null;
			if ((Destinations != null ? Destinations.Length : 0) > 0)
			{
				if (Destinations != null)
				{
					for (I = 0; I <= Destinations.Length - 1 - 1; I++)
					{
						if (Destinations[I] == null)
						{
							NewParents = NewParents + "root" + ",";
						}
						else
						{
							NewParents = NewParents + Destinations[I].ID + ",";
						}
					}
				}
				if (Destinations[(Destinations != null ? Destinations.Length : 0) - 1] == null)
				{
					NewParents = NewParents + "root";
				}
				else
				{
					NewParents = NewParents + Destinations[(Destinations != null ? Destinations.Length : 0) - 1].ID;
				}
			}
			if ((Obj.Parents != null ? Obj.Parents.Length : 0) > 0)
			{
				for (I = 0; I <= ((Obj.Parents != null ? Obj.Parents.Length : 0) - 2); I++)
				{
					OldParents = OldParents + Obj.Parents[I] + ",";
				}
				OldParents = OldParents + Obj.Parents[Obj.Parents.Length - 1];
			}
			SBJSON.TElJsonObject Metadata = new SBJSON.TElJsonObject();
			try
			{
				FilePatch(Obj.ID, OldParents, NewParents, false, Metadata, SBStrUtils.__Global.EmptyString, Obj);
			}
			finally
			{
				FreeAndNilRef( ref Metadata);
			}
		}

		/// <summary>
		/// Sends no request when StringEquals reports the new name equal to the current one.
		/// Otherwise it patches with empty parent lists and metadata holding only the new name.
		/// </summary>
		public  void RenameObject(TElGoogleDriveDataStorageObject Obj, String NewName)
		{
			if (!SBStrUtils.__Global.StringEquals(Obj.Name, NewName))
			{
				SBJSON.TElJsonObject Metadata;
				Metadata = new SBJSON.TElJsonObject();
				try
				{
					Metadata.SetStringValue("name", NewName);
					FilePatch(Obj.FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Metadata, SBStrUtils.__Global.EmptyString, Obj);
				}
				finally
				{
					FreeAndNilRef( ref Metadata);
				}
			}
		}

		/// <summary>
		/// Passes the caller's Drive query through unchanged. No escaping and no trash filter are
		/// added, so the result depends entirely on the query text.
		/// </summary>
		public  void Search(String Query, SBDataStorage.TElDataStorageObjectList Objects)
		{
			TElGoogleDriveListParams Params = new TElGoogleDriveListParams(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				FreeAndNilRef( ref Params);
			}
		}

		/// <summary>
		/// Lists the direct, non-trashed children of Parent (or of the single-argument List when
		/// Parent is null) and compares names on the client with StringEquals and a true third
		/// argument. It stops at the first match, and the temporary list is freed on every path.
		/// </summary>
		public  bool ObjectExists(TElGoogleDriveFolder Parent, String ObjectName)
		{
			System.Int32 I;
			SBDataStorage.TElDataStorageObjectList Objects;
			bool Result = false;
			Objects = new SBDataStorage.TElDataStorageObjectList();
			try
			{
				List(Parent, Objects);
				for (I = 0; I < Objects.Count; I++)
				{
					if (SBStrUtils.__Global.StringEquals(Objects[I].Name, ObjectName, true))
					{
						Result = true;
						break;
					}
				}
			}
			finally
			{
				FreeAndNilRef( ref Objects);
			}
			return Result;
		}

		/// <summary>
		/// Adapts a typed reference to FreeAndNil, which takes an Object reference. It copies the
		/// reference into a local, frees it, then writes back whatever FreeAndNil left in the
		/// local, cast to T.
		/// </summary>
		private static void FreeAndNilRef<T>(ref T Obj) where T : class
		{
			Object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = (T)Tmp;
		}

		/// <summary>
		/// Escapes a value for use inside a double-quoted Drive query string, returning null
		/// unchanged. String.Format then inserts null as an empty string.
		/// </summary>
		private static String EscapeQueryValue(String Value)
		{
			if (Value == null)
			{
				return Value;
			}
			// Backslashes are doubled before quotes are escaped; in the other order, the backslash
			// added before each quote would itself be doubled. For example, a"b\c becomes a\"b\\c.
			return Value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

	} /*class TElGoogleDriveDataStorage*/
	
}
