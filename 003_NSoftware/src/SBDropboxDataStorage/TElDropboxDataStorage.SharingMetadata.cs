/*
 * Wraps Dropbox sharing endpoints for the storage class: downloading a file through a shared link,
 * reading metadata for a shared file or shared folder, and listing shared or mountable folders
 * page by page. Each method builds a JSON request object, posts it through PerformPost or
 * PerformContentPost, and checks that the reply is a JSON object. It then loads the reply into
 * shared-link, shared-file or shared-folder objects, freeing the request and response in nested
 * finally blocks. LiberalMode decides whether a parse failure is rethrown or logged and passed
 * over. Listing is paged: SharingListFolders returns a first page and a cursor, which
 * SharingListFoldersContinue takes to read the next page.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SBConstants;
using SBCustomCertStorage;
using SBHTTPConnection;
using SBHTTPConsts;
using SBJSON;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBUtilsBase;
using SBDataStorage;

namespace SBDropboxDataStorage
{
	
	public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		
		/// <summary>
		/// Downloads the file behind a shared link into Stream and returns the link metadata
		/// carried in the reply. When OrigObject is given it is filled in place and returned;
		/// otherwise a new link object is created for the caller. Result can be null when loading
		/// fails in LiberalMode on a newly created object.
		/// </summary>
		protected internal TElDropboxDataStorageSharedLink SharingGetSharedLinkFile(string Link, string SubPath, string Password, System.IO.Stream Stream, TElDropboxDataStorageSharedLink OrigObject)
		{
			TElDropboxDataStorageSharedLink Result;
			// Argument logging runs only when a global dumper exists and its level is nonzero.
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Link: " + Link);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "SubPath: " + SubPath);
				// The password text is never written, only one asterisk per character: "abc" is
				// logged as "***", and a null password as an empty string.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Password: " + new string(Convert.ToChar(42), (int)((Password != null) ? Password.Length : 0)));
				// The target stream is dumped at trace level before the request is made, so it
				// shows the stream as passed in.
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", Stream);
				}
			}
			TElJsonEntity JResponse = null;
			// The request object is owned here and freed in the outer finally, even if the post or
			// the parsing throws.
			TElJsonObject JRequest = new TElJsonObject();
			try
			{
				JRequest.SetStringValue("url", Link);
				// A null or empty SubPath leaves the "path" key out of the request rather than
				// sending an empty string; the password below is handled the same way.
				if ((SubPath != null ? Convert.ToInt32(SubPath.Length) : Convert.ToInt32(0)) > 0)
				{
					JRequest.SetStringValue("path", SubPath);
				}
				if ((Password != null ? Convert.ToInt32(Password.Length) : Convert.ToInt32(0)) > 0)
				{
					JRequest.SetStringValue("link_password", Password);
				}
				// The file content is written to Stream, while the returned JSON entity is the
				// link metadata; 200 is the only status code listed.
				JResponse = PerformContentPost("https://content.dropboxapi.com/2/sharing/get_shared_link_file", JRequest, null, new int[] { 200 }, null, Stream);
				try
				{
					// A reply that parses to anything other than a JSON object, such as an array,
					// fails with error 129060.
					if (!(JResponse is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					if (OrigObject != null)
					{
						Result = OrigObject;
					}
					else
					{
						Result = new TElDropboxDataStorageSharedLink(this);
					}
					// Loading can throw on malformed fields. A newly created object is freed and
					// Result set to null so it is not leaked, while a caller-supplied OrigObject
					// is left alive, possibly only partly loaded.
					try
					{
						Result.LoadFromJSON((JResponse as TElJsonObject));
					}
					catch (Exception E)
					{
						if (OrigObject == null)
						{
							object TempObj = Result;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							Result = (TElDropboxDataStorageSharedLink)TempObj;
						}
						// Outside LiberalMode the original exception propagates; in LiberalMode it
						// is only logged and the method returns whatever Result holds, null for a
						// new object or the partly filled OrigObject.
						if (!LiberalMode)
						{
							throw;
						}
						if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", E);
						}
					}
				}
				finally
				{
					// The response tree is released on every path, including the 129060 throw and
					// a rethrown load error.
					object TempObj = JResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					JResponse = (TElJsonEntity)TempObj;
				}
			}
			finally
			{
				object TempObj = JRequest;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JRequest = (TElJsonObject)TempObj;
			}
			// Result fields are logged only when a result exists, which is not the case after a
			// swallowed load failure on a new object.
			if ((SBDumper.__Global.Dumper != null ? (int) SBDumper.__Global.Dumper.Level : (int) 0) != 0 && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result ID: " + Result.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result PathLower: " + Result.PathLower);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkFile", "Result Expires: " + SBUtils.__Global.DateTimeToString(Result.Expires));
			}
			return Result;
		}
		
		/// <summary>
		/// Reads sharing metadata for one file named by Identifier, optionally asking for the
		/// permissions in Actions. Result follows the same rule as SharingGetSharedLinkFile:
		/// OrigObject is reused when supplied, otherwise a new object is returned.
		/// </summary>
		protected internal TElDropboxDataStorageSharedFile SharingGetFileMetadata(string Identifier, SBBaseClasses.TElSet Actions, TElDropboxDataStorageSharedFile OrigObject)
		{
			TElDropboxDataStorageSharedFile Result;
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", "Identifier: " + Identifier);
			}
			TElJsonEntity JResponse = null;
			TElJsonObject JRequest = new TElJsonObject();
			try
			{
				JRequest.SetStringValue("file", Identifier);
				// When this check passes, the action set is converted to a JSON array, logged, and
				// attached under "actions"; the local array is freed in a finally whether or not
				// SetArray succeeds.
				if (Actions != new object[0])
				{
					SBJSON.TElJsonArray JSArr = __Global.SharedFileActionsToJsonArray(Actions);
					if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", "Actions: " + JSArr.Write());
					}
					try
					{
						JRequest.SetArray("actions", JSArr);
					}
					finally
					{
						object TempObj = JSArr;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						JSArr = (TElJsonArray)TempObj;
					}
				}
				// Uses the plain API endpoint with a JSON content type rather than the content
				// endpoint, since no file data is transferred here.
				JResponse = PerformPost("https://api.dropboxapi.com/2/sharing/get_file_metadata", JRequest, "application/json", 200, true);
				try
				{
					if (!(JResponse is TElJsonObject))
					{
						// Same 129060 error as for shared links when the reply is not a JSON
						// object.
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					if (OrigObject != null)
					{
						Result = OrigObject;
					}
					else
					{
						Result = new TElDropboxDataStorageSharedFile(this);
					}
					// Same failure handling as for shared links: a new object is freed on load
					// failure, OrigObject survives, and LiberalMode decides between rethrowing and
					// logging.
					try
					{
						Result.LoadFromJSON((JResponse as TElJsonObject));
					}
					catch (Exception E)
					{
						if (OrigObject == null)
						{
							object TempObj2 = Result;
							SBUtils.__Global.FreeAndNil(ref TempObj2);
							Result = (TElDropboxDataStorageSharedFile)TempObj2;
						}
						if (!LiberalMode)
						{
							throw;
						}
						if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", E);
						}
					}
				}
				finally
				{
					object TempObj2 = JResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					JResponse = (TElJsonEntity)TempObj2;
				}
			}
			finally
			{
				object TempObj2 = JRequest;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				JRequest = (TElJsonObject)TempObj2;
			}
			if ((SBDumper.__Global.Dumper != null ? (int) SBDumper.__Global.Dumper.Level : (int) 0) != 0 && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", "Result ID: " + Result.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", "Result PathDisplay: " + Result.PathDisplay);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFileMetadata", "Result ParentSharedFolderID: " + Result.ParentSharedFolderID);
			}
			return Result;
		}
		
		/// <summary>
		/// Fetches metadata for one shared folder by its ID, with optional action permissions. It
		/// follows the request, validation and ownership pattern of SharingGetFileMetadata but
		/// returns a shared-folder object.
		/// </summary>
		protected internal TElDropboxDataStorageSharedFolder SharingGetFolderMetadata(string SharedFolderID, SBBaseClasses.TElSet Actions, TElDropboxDataStorageSharedFolder OrigObject)
		{
			TElDropboxDataStorageSharedFolder Result;
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "SharedFolderID: " + SharedFolderID);
			}
			TElJsonEntity JResponse = null;
			TElJsonObject JRequest = new TElJsonObject();
			try
			{
				JRequest.SetStringValue("shared_folder_id", SharedFolderID);
				// Folder actions go through SharedFolderActionsToJsonArray, not the file variant,
				// so folder and file action sets are encoded separately.
				if (Actions != new object[0])
				{
					SBJSON.TElJsonArray JSArr = __Global.SharedFolderActionsToJsonArray(Actions);
					if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "Actions: " + JSArr.Write());
					}
					try
					{
						JRequest.SetArray("actions", JSArr);
					}
					finally
					{
						object TempObj = JSArr;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						JSArr = (TElJsonArray)TempObj;
					}
				}
				JResponse = PerformPost("https://api.dropboxapi.com/2/sharing/get_folder_metadata", JRequest, "application/json", 200, true);
				try
				{
					if (!(JResponse is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					if (OrigObject != null)
					{
						Result = OrigObject;
					}
					else
					{
						Result = new TElDropboxDataStorageSharedFolder(this);
					}
					// On load failure a new object is freed and null returned in LiberalMode;
					// without LiberalMode the exception propagates to the caller.
					try
					{
						Result.LoadFromJSON((JResponse as TElJsonObject));
					}
					catch (Exception E)
					{
						if (OrigObject == null)
						{
							object TempObj2 = Result;
							SBUtils.__Global.FreeAndNil(ref TempObj2);
							Result = (TElDropboxDataStorageSharedFolder)TempObj2;
						}
						if (!LiberalMode)
						{
							throw;
						}
						if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", E);
						}
					}
				}
				finally
				{
					object TempObj2 = JResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj2);
					JResponse = (TElJsonEntity)TempObj2;
				}
			}
			finally
			{
				object TempObj2 = JRequest;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				JRequest = (TElJsonObject)TempObj2;
			}
			if ((SBDumper.__Global.Dumper != null ? (int) SBDumper.__Global.Dumper.Level : (int) 0) != 0 && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "Result SharedFolderID: " + Result.SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "Result PathLower: " + Result.PathLower);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "Result ParentSharedFolderID: " + Result.ParentSharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetFolderMetadata", "Result PreviewURL: " + Result.PreviewURL);
			}
			return Result;
		}
		
		/// <summary>
		/// Fetches the first page of shared folders, or of mountable folders when
		/// ListMountableFoldersMode is set, and appends each entry to List. The incoming Cursor
		/// value is never read; Cursor and HasMore are overwritten as outputs for
		/// SharingListFoldersContinue.
		/// </summary>
		protected internal void SharingListFolders(bool ListMountableFoldersMode, SBBaseClasses.TElSet Actions, int Limit, SBDataStorage.TElDataStorageObjectList List, ref string Cursor, ref bool HasMore)
		{
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "ListMountableFoldersMode: " + SBUtils.__Global.SBBoolToStr(ListMountableFoldersMode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			TElJsonEntity JResponse = null;
			TElJsonObject JRequest = new TElJsonObject();
			try
			{
				// Limit is sent as given, with no range check here, so zero or negative values
				// reach the server unchanged.
				JRequest.SetIntegerValue("limit", Limit);
				if (Actions != new object[0])
				{
					SBJSON.TElJsonArray JSArr = __Global.SharedFolderActionsToJsonArray(Actions);
					if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "Actions: " + JSArr.Write());
					}
					try
					{
						JRequest.SetArray("actions", JSArr);
					}
					finally
					{
						object TempObj = JSArr;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						JSArr = (TElJsonArray)TempObj;
					}
				}
				string URL;
				// The mode flag only picks the endpoint; the request body and reply parsing are
				// identical for both lists.
				if (ListMountableFoldersMode)
				{
					URL = "https://api.dropboxapi.com/2/sharing/list_mountable_folders";
				}
				else
				{
					URL = "https://api.dropboxapi.com/2/sharing/list_folders";
				}
				JResponse = PerformPost(URL, JRequest, "application/json", 200, false);
				try
				{
					if (!(JResponse is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					// A missing "entries" array gives null and adds nothing; a missing "cursor"
					// becomes an empty string, which later makes HasMore false.
					SBJSON.TElJsonArray Entries = (JResponse as TElJsonObject).GetArrayIfExists("entries");
					string NewCursor = (JResponse as TElJsonObject).GetStringValue("cursor", "");
					if (Entries != null)
					{
						for (int J = 0; J <= Entries.Length - 1; J++)
						{
							// Array items that are not JSON objects are skipped silently, even
							// outside LiberalMode.
							if (Entries[J] is TElJsonObject)
							{
								TElDropboxDataStorageSharedFolder Obj = new TElDropboxDataStorageSharedFolder(this);
								// Each entry gets its own folder object, handed to List through
								// AddToList once it has loaded.
								try
								{
									Obj.LoadFromJSON((Entries[J] as TElJsonObject));
									Obj.AddToList(List);
								}
								catch (Exception E)
								{
									if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
									{
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", E);
									}
									// A failing entry is freed. Outside LiberalMode a new 129060
									// error replaces the original exception, entries already added
									// stay in List, and Cursor and HasMore keep their old values;
									// in LiberalMode the loop moves on to the next entry.
									object TempObj2 = Obj;
									SBUtils.__Global.FreeAndNil(ref TempObj2);
									Obj = (TElDropboxDataStorageSharedFolder)TempObj2;
									if (!LiberalMode)
									{
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							}
						}
					}
					// Outputs are set only after every entry is handled, so a thrown error leaves
					// them untouched. HasMore is true exactly when the cursor is non-empty: a
					// reply cursor of "abc" gives true, an absent one gives "" and false.
					Cursor = NewCursor;
					HasMore = ((Cursor != null ? Convert.ToInt32(Cursor.Length) : Convert.ToInt32(0)) > 0);
				}
				finally
				{
					object TempObj = JResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					JResponse = (TElJsonEntity)TempObj;
				}
			}
			finally
			{
				object TempObj = JRequest;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JRequest = (TElJsonObject)TempObj;
			}
			// The dump walks the whole List, including items that were there before this call, and
			// reads each one as a shared folder.
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "List:");
					for (int I = 0; I <= List.Count - 1; I++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "SharedFolderID: " + (List[I] as TElDropboxDataStorageSharedFolder).SharedFolderID);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "PathLower: " + (List[I] as TElDropboxDataStorageSharedFolder).PathLower);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "ParentSharedFolderID: " + (List[I] as TElDropboxDataStorageSharedFolder).ParentSharedFolderID);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "PreviewURL: " + (List[I] as TElDropboxDataStorageSharedFolder).PreviewURL);
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolders", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}
		
		/// <summary>
		/// Fetches the next page of a folder listing from a cursor returned by SharingListFolders
		/// or an earlier continue call, appending entries to List. ListMountableFoldersMode selects
		/// which continue endpoint gets the cursor, so it pairs with the endpoint that issued it.
		/// </summary>
		protected internal void SharingListFoldersContinue(bool ListMountableFoldersMode, string Cursor, SBDataStorage.TElDataStorageObjectList List, ref string NewCursor, ref bool HasMore)
		{
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "ListMountableFoldersMode: " + SBUtils.__Global.SBBoolToStr(ListMountableFoldersMode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "Cursor: " + Cursor);
			}
			TElJsonEntity JResponse = null;
			TElJsonObject JRequest = new TElJsonObject();
			try
			{
				// Only the cursor is sent; the limit and actions from the first call are not
				// repeated.
				JRequest.SetStringValue("cursor", Cursor);
				string URL;
				if (ListMountableFoldersMode)
				{
					URL = "https://api.dropboxapi.com/2/sharing/list_mountable_folders/continue";
				}
				else
				{
					URL = "https://api.dropboxapi.com/2/sharing/list_folders/continue";
				}
				JResponse = PerformPost(URL, JRequest, "application/json", 200, false);
				try
				{
					if (!(JResponse is TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					// Parsing mirrors SharingListFolders: missing entries add nothing, and a
					// missing cursor becomes an empty string.
					SBJSON.TElJsonArray Entries = (JResponse as TElJsonObject).GetArrayIfExists("entries");
					string ResponseCursor = (JResponse as TElJsonObject).GetStringValue("cursor", "");
					if (Entries != null)
					{
						for (int J = 0; J <= Entries.Length - 1; J++)
						{
							if (Entries[J] is TElJsonObject)
							{
								TElDropboxDataStorageSharedFolder Obj = new TElDropboxDataStorageSharedFolder(this);
								try
								{
									Obj.LoadFromJSON((Entries[J] as TElJsonObject));
									Obj.AddToList(List);
								}
								catch (Exception E)
								{
									if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
									{
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", E);
									}
									// A bad entry is freed; outside LiberalMode error 129060 is
									// raised and NewCursor and HasMore are left unassigned.
									object TempObj = Obj;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									Obj = (TElDropboxDataStorageSharedFolder)TempObj;
									if (!LiberalMode)
									{
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							}
						}
					}
					// The cursor is returned through the separate NewCursor output, so the
					// caller's Cursor argument keeps its value; an empty reply cursor sets HasMore
					// to false, meaning no further page.
					NewCursor = ResponseCursor;
					HasMore = ((NewCursor != null ? Convert.ToInt32(NewCursor.Length) : Convert.ToInt32(0)) > 0);
				}
				finally
				{
					object TempObj = JResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					JResponse = (TElJsonEntity)TempObj;
				}
			}
			finally
			{
				object TempObj = JRequest;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JRequest = (TElJsonObject)TempObj;
			}
			// As in SharingListFolders, the whole List is dumped, not only the entries from this
			// page.
			if ((SBDumper.__Global.Dumper != null ? Convert.ToInt32(!(SBDumper.__Global.Dumper.Level == 0)) : Convert.ToInt32(false)) != 0)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "List:");
					for (int I = 0; I <= List.Count - 1; I++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "SharedFolderID: " + (List[I] as TElDropboxDataStorageSharedFolder).SharedFolderID);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "PathLower: " + (List[I] as TElDropboxDataStorageSharedFolder).PathLower);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "ParentSharedFolderID: " + (List[I] as TElDropboxDataStorageSharedFolder).ParentSharedFolderID);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "PreviewURL: " + (List[I] as TElDropboxDataStorageSharedFolder).PreviewURL);
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFoldersContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}
	}
}
