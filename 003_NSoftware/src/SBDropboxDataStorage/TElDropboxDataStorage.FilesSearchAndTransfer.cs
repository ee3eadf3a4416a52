/*
 * Wraps several Dropbox API v2 file endpoints (batch-delete status, permanent delete, search,
 * revision listing, download and upload) as protected internal methods of the storage class. Each
 * method builds a JSON request object and sends it. RPC-style calls go through PerformPost;
 * transfer calls go through PerformContentPost, which also takes extra header lines and a data
 * stream. The method then checks that the reply is a JSON object and turns the metadata into
 * TElDropboxDataStorageFileSystemObject instances. Request and response JSON belong to the method
 * and are freed in nested finally blocks, innermost first. Where Dumper's level is not dlNone,
 * inputs and outputs are written to it at debug level.
 */
using System;
using System.IO;
using SBJSON;
using SBUtils;
using SBCloudCommon;
using SBDataStorage;
using SBConstants;
using SBStrUtils;
using SBStringList;
using SBDumper;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDumper.__Global;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Returns true when the job's .tag is "complete" and false while it is "in_progress", so a
		/// false result means the job must be checked again later. Any other tag throws error
		/// 129035.
		/// </summary>
		protected internal bool FilesDeleteBatchCheck(string AsyncJobID)
		{
			var result = default(bool);
			TElJsonObject jobParam = default(TElJsonObject);
			TElJsonEntity response = default(TElJsonEntity);
			string tag = "";
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatchCheck", "AsyncJobID: " + AsyncJobID);
			// Starts as false, and only the "complete" branch below sets it to true.
			result = false;
			jobParam = new TElJsonObject();
			try
			{
				jobParam.SetStringValue("async_job_id", AsyncJobID);
				response = PerformPost("https://api.dropboxapi.com/2/files/delete_batch/check", jobParam, "application/json", 200, false);
				try
				{
					if (!(response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// A reply with no .tag yields the empty default, which matches neither branch
					// and so reaches the throw.
					tag = ((response as TElJsonObject).GetStringValue(".tag", ""));
					if (StringEquals(tag, "complete"))
					{
						result = true;
					}
					else if (StringEquals(tag, "in_progress"))
					{
						result = false;
					}
					else
					{
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					// FreeAndNil takes a ref object, so the response goes through an object local
					// and is cast back, leaving the local null after release.
					object freed = response;
					FreeAndNil(ref freed);
					response = (TElJsonEntity) freed;
				}
			}
			finally
			{
				// This outer finally runs even when PerformPost or the JSON check throws, so the
				// request object is released on every path.
				object freed = jobParam;
				FreeAndNil(ref freed);
				jobParam = (TElJsonObject) freed;
			}
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatchCheck", "Result: " + SBBoolToStr(result));
			return result;
		}

		/// <summary>
		/// Returns the metadata of the deleted item, or null. Null comes back when the reply is not
		/// a JSON object or when its metadata fails to parse. Parse errors are swallowed here
		/// regardless of LiberalMode, and only errors from the request itself propagate.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesPermanentlyDelete(string Path)
		{
			var result = default(TElDropboxDataStorageFileSystemObject);
			TElJsonObject reqParam = default(TElJsonObject);
			TElJsonEntity response = default(TElJsonEntity);
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", "Path: " + Path);
			reqParam = new TElJsonObject();
			try
			{
				reqParam.SetStringValue("path", Path);
				response = PerformPost("https://api.dropboxapi.com/2/files/permanently_delete", reqParam, "application/json", 200, false);
				try
				{
					// Unlike the other methods here, a non-object reply is not treated as an
					// error; it simply produces a null result.
					if (response is TElJsonObject)
					{
						try
						{
							result = CreateFileSystemObjectFromMetadataJSON(response);
						}
						catch (Exception E)
						{
							if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
								Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", E);
							result = null;
						}
					}
					else
					{
						result = null;
					}
				}
				finally
				{
					object freed = response;
					FreeAndNil(ref freed);
					response = (TElJsonEntity) freed;
				}
			}
			finally
			{
				object freed = reqParam;
				FreeAndNil(ref freed);
				reqParam = (TElJsonObject) freed;
			}
			// Result details are logged only when a result was produced, because a null result has
			// no Name or PathDisplay to print.
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone && result != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", "Result Name: " + result.Name);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", "Result PathDisplay: " + result.PathDisplay);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesPermanentlyDelete", "Result SearchMatchType: " + IntToStr((int) result.SearchMatchType));
			}
			return result;
		}

		/// <summary>
		/// Appends one object per usable entry in the reply's "matches" array to Objects. The
		/// paging outputs are read from the reply's "more" and "start" fields and default to false
		/// and 0 when those fields are absent.
		/// </summary>
		protected internal void FilesSearch(string Path, string Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart)
		{
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Path: " + Path);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Query: " + Query);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Start: " + IntToStr(Start));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "MaxResults: " + IntToStr(MaxResults));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "SearchMode: " + IntToStr((int) SearchMode));
			}
			var reqParam = new TElJsonObject();
			try
			{
				reqParam.SetStringValue("path", Path);
				reqParam.SetStringValue("query", Query);
				reqParam.SetIntegerValue("start", Start);
				reqParam.SetIntegerValue("max_results", MaxResults);
				// SearchModeToStr turns the enum into the string sent as the "mode" field.
				reqParam.SetStringValue("mode", __Global.SearchModeToStr(SearchMode));
				var response = PerformPost("https://api.dropboxapi.com/2/files/search", reqParam, "application/json", 200, false);
				try
				{
					if (!(response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// When "matches" is missing, Objects is left as it was, but the paging outputs
					// below are still set.
					var matches = ((response as TElJsonObject).GetArrayIfExists("matches"));
					if (matches != null)
					{
						// Counted loop over the array. For example, with 3 matches stop starts at
						// 2 and becomes 3 after the increment, so i takes the values 0, 1 and 2.
						// An empty array gives stop = -1, and the body is skipped.
						int stop = matches.Length - 1;
						var i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								var Obj = default(TElDropboxDataStorageFileSystemObject);
								var match = default(TElJsonObject);
								var matchObj = default(TElJsonObject);
								// Entries that are not JSON objects, or that have no "metadata"
								// object, are skipped without any log entry.
								if (matches[i] is TElJsonObject)
								{
									match = (matches[i] as TElJsonObject);
									matchObj = match.GetObjectIfExists("metadata");
									if (matchObj != null)
									{
										try
										{
											Obj = CreateFileSystemObjectFromMetadataJSON(matchObj);
											Obj.AddToList(Objects);
										}
										catch (Exception E)
										{
											// Outside LiberalMode the first bad match aborts the
											// search. Any matches already added stay in Objects,
											// and the paging outputs keep their incoming values.
											if (!LiberalMode)
												throw;
											if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
												Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", E);
										}
									}
								}
								++i;
							} while (i != stop);
						}
					}
					// Paging values are read only after every match has been processed.
					MoreResultsAvailable = ((response as TElJsonObject).GetBooleanValue("more", false));
					// The integer read from the reply is narrowed to int for NextStart.
					NextStart = (int) ((response as TElJsonObject).GetIntegerValue("start", 0));
				}
				finally
				{
					object freed = response;
					FreeAndNil(ref freed);
					response = (TElJsonEntity) freed;
				}
			}
			finally
			{
				object freed = reqParam;
				FreeAndNil(ref freed);
				reqParam = (TElJsonObject) freed;
			}
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				// The log lists every entry in Objects, including any the caller had put there
				// before this call.
				if (Objects != null)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Objects:");
					int stop = Objects.Count - 1;
						var i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "Name: " + Objects[i].Name);
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "PathDisplay: " + (Objects[i] as TElDropboxDataStorageFileSystemObject).PathDisplay);
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "SearchMatchType: " + IntToStr((int) (Objects[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
								++i;
							} while (i != stop);
						}
				}
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "MoreResultsAvailable: " + SBBoolToStr(MoreResultsAvailable));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSearch", "NextStart: " + IntToStr(NextStart));
			}
		}

		/// <summary>
		/// Appends one file object per revision entry to Objects and sets IsDeleted from the
		/// reply's "is_deleted" field, which defaults to false when absent.
		/// </summary>
		protected internal void FilesListRevisions(string Path, int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted)
		{
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "Path: " + Path);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "MaxRevisions: " + IntToStr(MaxRevisions));
			}
			var reqParam = new TElJsonObject();
			try
			{
				// A non-positive limit is replaced by 100. For example, MaxRevisions 0 or -5 sends
				// "limit": 100, while 20 is sent unchanged.
				if (MaxRevisions <= 0)
					MaxRevisions = 100;
				reqParam.SetStringValue("path", Path);
				reqParam.SetIntegerValue("limit", MaxRevisions);
				var response = PerformPost("https://api.dropboxapi.com/2/files/list_revisions", reqParam, "application/json", 200, false);
				try
				{
					if (!(response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// IsDeleted is set before the entries are parsed, so it is already updated if
					// a later entry throws.
					IsDeleted = ((response as TElJsonObject).GetBooleanValue("is_deleted", false));
					var entries = ((response as TElJsonObject).GetArrayIfExists("entries"));
					if (entries != null)
					{
						int stop = entries.Length - 1;
						var i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								var Obj = default(TElDropboxDataStorageFileSystemObject);
								if (entries[i] is TElJsonObject)
								{
									// Each JSON object entry gets a new file object. This method
									// owns it until AddToList succeeds.
									Obj = new TElDropboxDataStorageFile(this);
									try
									{
										(Obj as TElDropboxDataStorageFile).LoadFromJSON(entries[i] as TElJsonObject);
										Obj.AddToList(Objects);
									}
									catch (Exception E)
									{
										// The half-built object is released before the LiberalMode
										// check, so it is freed whether the error is rethrown or
										// logged and skipped.
										object freedObj = Obj;
										FreeAndNil(ref freedObj);
										Obj = (TElDropboxDataStorageFileSystemObject) freedObj;
										if (!LiberalMode)
											throw;
										if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
											Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", E);
									}
								}
								++i;
							} while (i != stop);
						}
					}
				}
				finally
				{
					object freed = response;
					FreeAndNil(ref freed);
					response = (TElJsonEntity) freed;
				}
			}
			finally
			{
				object freed = reqParam;
				FreeAndNil(ref freed);
				reqParam = (TElJsonObject) freed;
			}
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				if (Objects != null)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "Objects:");
					int stop = Objects.Count - 1;
						var i = 0;
						if (i <= stop)
						{
							stop++;
							do
							{
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "Name: " + Objects[i].Name);
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "PathDisplay: " + (Objects[i] as TElDropboxDataStorageFileSystemObject).PathDisplay);
								Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "SearchMatchType: " + IntToStr((int) (Objects[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
								++i;
							} while (i != stop);
						}
				}
				// IsDeleted is logged even when Objects is null.
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListRevisions", "IsDeleted: " + SBBoolToStr(IsDeleted));
			}
		}

		/// <summary>
		/// Streams the file body into Stream and returns its metadata. The metadata goes into
		/// OrigObject when one is given; otherwise a new TElDropboxDataStorageFile is created and
		/// returned. Offset and Size use -1 to mean "not set".
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesDownload(string Path, long Offset, long Size, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject)
		{
			var result = default(TElDropboxDataStorageFileSystemObject);
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Path: " + Path);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Offset: " + IntToStr(Offset));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Size: " + IntToStr(Size));
				if (Stream != null)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Stream:");
					// This dumps the stream's contents as they are before the download, at trace
					// level.
					Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", Stream);
				}
			}
			var reqParam = new TElJsonObject();
			try
			{
				reqParam.SetStringValue("path", Path);
				var requestHeader = new TElStringList();
				try
				{
					string rangeValue;
					// Builds an HTTP byte range. Offset 100 and Size 50 give "bytes=100-149".
					// Offset -1 and Size 50 give "bytes=0-49". Offset 100 and Size -1 give the
					// open-ended "bytes=100-". When both are -1, no Range header is sent.
					if (Offset != -1 || Size != -1)
					{
						rangeValue = "bytes=";
						if (Offset == -1)
							Offset = 0;
						rangeValue += IntToStr(Offset) + "-";
						if (Size != -1)
							rangeValue += IntToStr(Offset + Size - 1);
						// The header line has no space after the colon, unlike the Content-Type
						// line built in FilesUpload.
						requestHeader.Add("Range:" + rangeValue);
					}
					// Both 200 and 206 are accepted, since a request with a range may be answered
					// with partial content. Stream is passed in the download position, with null
					// for the upload stream.
					var response = PerformContentPost("https://content.dropboxapi.com/2/files/download", reqParam, requestHeader, new int[] {
200, 206
}, null, Stream);
					try
					{
						if (!(response is TElJsonObject))
							throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						if (OrigObject != null)
						{
							// A caller-supplied object is refilled in place and returned, so the
							// caller keeps ownership of it.
							result = OrigObject;
						}
						else
						{
							result = new TElDropboxDataStorageFile(this);
						}
						try
						{
							result.LoadFromJSON(response as TElJsonObject);
						}
						catch (Exception E)
						{
							// Only an object created here is freed on failure. In LiberalMode that
							// case returns null, while a caller-supplied OrigObject is returned as
							// far as it was loaded.
							if (OrigObject == null)
							{
								object freedResult = result;
								FreeAndNil(ref freedResult);
								result = (TElDropboxDataStorageFileSystemObject) freedResult;
							}
							if (!LiberalMode)
								throw;
							if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
								Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", E);
						}
					}
					finally
					{
						object freed = response;
						FreeAndNil(ref freed);
						response = (TElJsonEntity) freed;
					}
				}
				finally
				{
					object freed = requestHeader;
					FreeAndNil(ref freed);
					requestHeader = (TElStringList) freed;
				}
			}
			finally
			{
				object freed = reqParam;
				FreeAndNil(ref freed);
				reqParam = (TElJsonObject) freed;
			}
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone && result != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Result Name: " + result.Name);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Result PathDisplay: " + result.PathDisplay);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDownload", "Result SearchMatchType: " + IntToStr((int) result.SearchMatchType));
			}
			return result;
		}

		/// <summary>
		/// Sends Stream as the file body and returns the metadata of the stored file. That metadata
		/// is loaded into OrigObject when one is supplied, or into a new file object otherwise.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesUpload(string Path, string ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, DateTime ClientModified, bool Mute, Stream Stream, TElDropboxDataStorageFileSystemObject OrigObject)
		{
			var result = default(TElDropboxDataStorageFileSystemObject);
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Path: " + Path);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "ContentType: " + ContentType);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "WriteMode: " + IntToStr((int) WriteMode));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Rev: " + Rev);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "AutoRename: " + SBBoolToStr(AutoRename));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "ClientModified: " + DateTimeToString(ClientModified));
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Mute: " + SBBoolToStr(Mute));
				if (Stream != null)
				{
					Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Stream:");
					Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", Stream);
				}
			}
			var reqParam = new TElJsonObject();
			try
			{
				reqParam.SetStringValue("path", Path);
				// wmAdd and wmOverwrite send a plain string mode. wmUpdate sends an object such as
				// {".tag":"update","update":Rev}, so Rev matters only in that case. Any other
				// WriteMode value sends no "mode" field at all.
				switch (WriteMode)
				{
					case TSBDropboxDataStorageWriteMode.wmAdd:
						reqParam.SetStringValue("mode", "add");
						break;
					case TSBDropboxDataStorageWriteMode.wmOverwrite:
						reqParam.SetStringValue("mode", "overwrite");
						break;
					case TSBDropboxDataStorageWriteMode.wmUpdate:
						var mode = new TElJsonObject();
						try
						{
							mode.SetStringValue(".tag", "update");
							mode.SetStringValue("update", Rev);
							reqParam.SetObject("mode", mode);
						}
						finally
						{
							// The temporary mode object is released once it has been attached to
							// reqParam, including when SetObject throws.
							object freedMode = mode;
							FreeAndNil(ref freedMode);
							mode = (TElJsonObject) freedMode;
						}
						break;
				}
				reqParam.SetBooleanValue("autorename", AutoRename);
				reqParam.SetBooleanValue("mute", Mute);
				// client_modified is included only when ClientModified is not an empty DateTime;
				// otherwise the field is left out of the request.
				if (!IsEmptyDateTime(ClientModified))
				{
					reqParam.SetStringValue("client_modified", DateTimeToISO8601Time(ClientModified, false));
				}
				var requestHeader = new TElStringList();
				try
				{
					// A Content-Type header is added only for a non-empty ContentType.
					if (!StringIsEmpty(ContentType))
					{
						requestHeader.Add("Content-Type: " + ContentType);
					}
					// Only status 200 is accepted here. Stream is passed in the upload position,
					// with null for the download stream.
					var response = PerformContentPost("https://content.dropboxapi.com/2/files/upload", reqParam, requestHeader, new int[] {
200
}, Stream, null);
					try
					{
						if (!(response is TElJsonObject))
							throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
						if (OrigObject != null)
						{
							result = OrigObject;
						}
						else
						{
							result = new TElDropboxDataStorageFile(this);
						}
						try
						{
							result.LoadFromJSON(response as TElJsonObject);
						}
						catch (Exception E)
						{
							// As in FilesDownload, only a file object created by this method is
							// released when loading fails. In LiberalMode that case returns null,
							// while a supplied OrigObject is returned as far as it was loaded.
							if (OrigObject == null)
							{
								object freedResult = result;
								FreeAndNil(ref freedResult);
								result = (TElDropboxDataStorageFileSystemObject) freedResult;
							}
							if (!LiberalMode)
								throw;
							if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone)
								Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", E);
						}
					}
					finally
					{
						object freed = response;
						FreeAndNil(ref freed);
						response = (TElJsonEntity) freed;
					}
				}
				finally
				{
					object freed = requestHeader;
					FreeAndNil(ref freed);
					requestHeader = (TElStringList) freed;
				}
			}
			finally
			{
				object freed = reqParam;
				FreeAndNil(ref freed);
				reqParam = (TElJsonObject) freed;
			}
			// The result is logged only when one exists; in LiberalMode a failed load can leave it
			// null.
			if (Dumper != null && Dumper.Level != TSBDumperLevel.dlNone && result != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Result Name: " + result.Name);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Result PathDisplay: " + result.PathDisplay);
				Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesUpload", "Result SearchMatchType: " + IntToStr((int) result.SearchMatchType));
			}
			return result;
		}
	}
}
