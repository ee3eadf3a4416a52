/*
 * Implements the Box-specific storage operations: listing a folder page by page, copying a file or
 * folder on the server, reading file content with optional HTTP byte ranges, uploading new or
 * replacement file content, releasing objects, and starting OAuth2 authorization. Most operations
 * check Params against a Box parameter type, or fall back to defaults when it is null. They run
 * their work between DSStartOperation and DSFinishOperation and turn JSON replies into data
 * objects through CreateDataObject followed by Load. The shared FHttpClient has its output stream,
 * IfMatch value and custom headers changed for single requests, and these are put back in finally
 * blocks so later requests start from the usual settings.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDataStorageUtils;
using SBHTTPSClient;
using SBJSON;
using SBOAuth2;
using SBStrUtils;
using SBUtils;
using SBDumper;
using SBBaseClasses;
using SBStreams;
using SBHTTPSConstants;

namespace SBBoxDataStorage
{
	
	// Main datastorage, representing connection to Box service.
	public partial class TElBoxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Fills Objects with the entries of a Box folder by calling FolderList repeatedly, moving
		/// Offset forward after each page until the counted entries equal Total or a page comes
		/// back empty. Null Params selects folder id "0", a default field list, offset 0 and limit
		/// 0.
		/// </summary>
		protected internal override void DSList(System.Object Params, TElDataStorageObjectList Objects)
		{
			string Id = default(string);
			string Fields = default(string);
			int Offset = 0;
			int Limit = 0;
			int Total = 0;
			int Retrieved = 0;
			int Index = 0;
			int Cnt = 0;
			object Tmp = null;
			SBJSON.TElJsonObject Response = default(SBJSON.TElJsonObject);
			SBJSON.TElJsonObject Obj = default(SBJSON.TElJsonObject);
			SBJSON.TElJsonArray List = default(SBJSON.TElJsonArray);
			TElBoxDataStorageObject CurObj = default(TElBoxDataStorageObject);
			if (Params == null)
			{
				Id = "0";
				Fields = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,folder_upload_email,version_number,comment_count,sync_state,has_collaborations";
				Offset = 0;
				Limit = 0;
			}
			else
			{
				if (!(Params is TElBoxListParams))
				{
					throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				}
				
				Id = ((TElBoxListParams) Params).ID;
				Fields = ((TElBoxListParams) Params).Fields;
				Offset = ((TElBoxListParams) Params).Offset;
				Limit = ((TElBoxListParams) Params).Limit;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Id: " + Id);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			
			Cnt = 0;
			// Total starts as Limit. With Limit 0 it is taken from the first reply's total_count,
			// so the loop runs until every reported entry has been seen. Example: Limit 0 and
			// total_count 250, first page of 100 gives Cnt 100 and Offset 100, so another request
			// follows.
			Total = Limit;
			DSStartOperation(TSBDataStorageOperation.dsoList);
			do
			{
				Response = FolderList(Id, Fields, Offset, Limit);
				try
				{
					// Read total_count only while Total is still 0, so a caller-given Limit is
					// never replaced by the server's count.
					if (Total == 0)
					{
						Total = (int) Response.GetIntegerValue("total_count");
					}
					
					List = Response.GetArrayIfExists("entries");
					if (List == null)
					{
						throw new EElBoxDataStorageError(129069, "Invalid server response received");
					}
					
					// Retrieved records this page's size, so an empty page ends the loop even when
					// Cnt never reaches Total.
					Retrieved = List.Length;
					unchecked
					{
						for (Index = 0; Index <= List.Length - 1; Index++)
						{
							Obj = List.GetObjectIfExists(Index);
							if (Obj != null)
							{
								// Cnt is incremented for every JSON object entry, even when no
								// data object is created or loading fails, so it stays comparable
								// with total_count.
								CurObj = (TElBoxDataStorageObject) CreateDataObject(Obj);
								if (CurObj != null)
								{
									try
									{
										CurObj.Load(Obj, false);
										CurObj.AddToList(Objects);
										
										if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
										{
											SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Added object: ");
											SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "ID: " + CurObj.ID);
											SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Description: " + CurObj.Description);
											SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "ParentID: " + CurObj.ParentID);
										}
									}
									catch (System.Exception E)
									{
										// When the default handler asks for it, the exception
										// leaves the listing; Response is still freed by the outer
										// finally. Otherwise the failed object is freed and
										// listing goes on with the next entry.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										{
											throw;
										}
										
										Tmp = CurObj;
										SBUtils.__Global.FreeAndNil(ref Tmp);
										CurObj = (TElBoxDataStorageObject) Tmp;
									}
								}
								
								Cnt++;
							}
						}
					}
					

					// With no limit the offset moves by the number of entries actually returned;
					// with a limit it moves by the page size. Example: Limit 50 and Offset 0 gives
					// next Offset 50.
					if (Limit == 0)
					{
						Offset += List.Length;
					}
					else
					{
						Offset += Limit;
					}
				}
				finally
				{
					// Each page's JSON reply is freed here whether the page was processed or an
					// exception was thrown.
					Tmp = Response;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Response = (SBJSON.TElJsonObject) Tmp;
				}
			}
			while (Cnt != Total && Retrieved > 0);
			DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

		/// <summary>
		/// Copies a Box file or folder on the server, choosing FolderCopy or FileCopy by the
		/// source's type and passing its ID and ETag. It returns a new data object loaded from the
		/// reply, which the caller then owns.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, System.Object Params, byte[] Metadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElCustomDataStorageObject Result = default(TElCustomDataStorageObject);
			string DestId = default(string);
			string NewName = default(string);
			string Fields = default(string);
			bool IsFolder = false;
			object Tmp = null;
			SBJSON.TElJsonObject Response = default(SBJSON.TElJsonObject);
			TElBoxDataStorageObject Source = default(TElBoxDataStorageObject);
			// Obj must be a non-null Box data object; anything else is rejected before any request
			// is made.
			if (Obj != null ? !(Obj is TElBoxDataStorageObject) : true)
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			
			Source = ((TElBoxDataStorageObject) Obj);
			IsFolder = Source is TElBoxFolder;
			// Null Params means an empty destination id and name, with a default field list that
			// differs for folders and files.
			if (Params == null)
			{
				DestId = SBStrUtils.__Global.EmptyString;
				NewName = SBStrUtils.__Global.EmptyString;
				if (IsFolder)
				{
					Fields = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations";					
				}
				else
				{
					Fields = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count";
				}
			}
			else
			{
				if (!(Params is TElBoxCopyParams))
				{
					throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				}
				
				DestId = ((TElBoxCopyParams) Params).DestID;
				NewName = ((TElBoxCopyParams) Params).NewName;
				Fields = ((TElBoxCopyParams) Params).Fields;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "DestId: " + DestId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "NewName: " + NewName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawCopyObject", "Fields: " + Fields);
			}
			
			DSStartOperation(TSBDataStorageOperation.dsoCopy);
			if (IsFolder)
			{
				Response = FolderCopy(Source.ID, Source.ETag, DestId, NewName, Fields);
			}
			else
			{
				Response = FileCopy(Source.ID, Source.ETag, DestId, NewName, Fields);
			}
			
			try
			{
				// If Load fails, the new object is freed and the exception rethrown, so the caller
				// never receives a half-loaded result. The reply itself is always freed in the
				// finally.
				Result = CreateDataObject(Response);
				try
				{
					((TElBoxDataStorageObject) Result).Load(Response, false);
				}
				catch (Exception)
				{
					Tmp = Result;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Result = (TElCustomDataStorageObject) Tmp;
					throw;
				}
			}
			finally
			{
				Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Response = (SBJSON.TElJsonObject) Tmp;
			}
			
			DSFinishOperation(TSBDataStorageOperation.dsoCopy);

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump && (Result != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(Result.Secured));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(Result.RawSize));
			}

			return Result;
		}

		/// <summary>
		/// Downloads a file's content into Stream with a GET on the file's content URL. Read is how
		/// far Stream's position moved during the request, not the requested Size.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, System.IO.Stream Stream, ref long Read, TElCustomDataStorageObject Obj, System.Object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			System.Int64 RangeStart = 0;
			TElProxyStream Writer = default(TElProxyStream);
			int Resp = 0;
			int HeaderIndex = 0;
			System.Int64 OldPos = 0;
			string Header = default(string);
			string Url = default(string);
			int Cnt = 0;
			object Tmp = null;
			if (Obj != null ? !(Obj is TElBoxDataStorageObject) : true)
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			
			// Folders have no content to download, so they are refused before the transport is
			// touched.
			if (((TElBoxDataStorageObject) Obj) is TElBoxFolder)
			{
				throw new EElBoxDataStorageError(129074, "Cannot read from a folder object");
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", Stream);
				}
				
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Obj ETag: " + ((TElBoxDataStorageObject) Obj).ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Obj ID: " + ((TElBoxDataStorageObject) Obj).ID);
			}
			
			CheckTransport();
			DSStartOperation(TSBDataStorageOperation.dsoRead);
			// The starting position is saved so that the byte count can be computed once the
			// response has been written.
			OldPos = SBStreams.__Global.StreamPosition(Stream);
			// Cnt -1 means no Range header was added, so the finally block does not remove any
			// custom header.
			Cnt = -1;
			// The proxy wraps Stream with the expected Size and ProgressFunc and becomes the HTTP
			// client's output for this request only.
			Writer = CreateProxyStream(Stream, Size, false, ProgressFunc);
			string TempStr = default(string);
			try
			{
				FHttpClient.OutputStream = Writer;
				// With ETags enabled, the standard If-Match header makes the server serve the
				// content only if the file still has the ETag this object holds.
				if (FUseETags)
				{
					FHttpClient.RequestParameters.IfMatch = ((TElBoxFile) Obj).ETag;
				}
				
				// Builds the Range header. Examples: Offset 100 and Size 50 gives "bytes=100-149";
				// Offset -1 and Size 50 clamps the start to 0 and gives "bytes=0-49"; Offset 100
				// and Size -1 gives the open range "bytes=100-"; Offset -1 and Size -1 sends no
				// Range, so the whole file is fetched.
				if (Offset >= 0 || Size > 0)
				{
					RangeStart = Offset;
					if (RangeStart < 0)
					{
						RangeStart = 0;
					}
					
					Header = "Range: bytes=" + SBStrUtils.__Global.IntToStr(RangeStart) + "-";
					if (Size > 0)
					{
						Header = Header + SBStrUtils.__Global.IntToStr(RangeStart + Size - 1);
					}
					
					// The index returned by Add is kept so the finally block removes exactly this
					// header and leaves other custom headers in place.
					Cnt = FHttpClient.RequestParameters.CustomHeaders.Add(Header);
				}
				
				TempStr = FileComposeUrl(((TElBoxFile) Obj).ID, "/content", SBStrUtils.__Global.EmptyString, false);
				Url = TempStr;
				Resp = FHttpClient.Get(Url);
			}
			finally
			{
				// The finally block runs before the status is checked, so IfMatch, the connection,
				// the output stream and the Range header are reset even when the request throws.
				// The output goes back to FHttpOutput, which other requests read their replies
				// from.
				SBUtils.__Global.ReleaseString(ref TempStr);
				SBUtils.__Global.ReleaseString(ref Header);
				FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
				FHttpClient.Close(true);
				FHttpClient.OutputStream = FHttpOutput;
				Tmp = Writer;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Writer = (TElProxyStream) Tmp;
				if (Cnt >= 0)
				{
					FHttpClient.RequestParameters.CustomHeaders.RemoveAt(Cnt);
				}
			}
			
			// Status 202 means the content cannot be downloaded yet. The loop looks for a
			// Retry-After response header and puts its trimmed text from position 11 onward into
			// the error message.
			if (Resp == 202)
			{
				unchecked
				{
					for (HeaderIndex = 0; HeaderIndex <= FHttpClient.ResponseHeaders.Count - 1; HeaderIndex++)
					{
						if (SBStrUtils.__Global.StringStartsWith(FHttpClient.ResponseHeaders[HeaderIndex], "Retry-After:", true))
						{
							TempStr = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(FHttpClient.ResponseHeaders[HeaderIndex], 11));
							Header = TempStr;
							break;
						}
					}
				}
				
				throw new EElBoxDataStorageError(129083, "File content is not ready yet. Please try again in {0} seconds", Header);
			}
			else
			{
				// 200 is a full reply and 206 a partial one for a Range request; any other status
				// raises an error carrying the status code and the server's reason phrase.
				if (Resp != 200 && Resp != 206)
				{
					throw new EElBoxDataStorageError(129029, Resp, "HTTP request to Box server failed. Status: {0}. Message: {1}.", Resp, FHttpClient.ServerReasonPhrase);
				}
			}
			
			// Example: Stream at position 10 before the request and 60 after it gives Read 50.
			Read = SBStreams.__Global.StreamPosition(Stream) - OldPos;
			DSFinishOperation(TSBDataStorageOperation.dsoRead);

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
			}
		}

		/// <summary>
		/// Reads the whole file by passing -1 for both offset and size, so no Range header is sent;
		/// the byte count is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(System.IO.Stream Stream, TElCustomDataStorageObject Obj, System.Object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			Int64 Read = 0;
			DSRawReadBlock(-1, -1, Stream, ref Read, Obj, Params, ProgressFunc);
		}

		/// <summary>
		/// Writing at an offset into an existing Box object is not supported, so this always
		/// throws.
		/// </summary>
		protected internal override void DSRawWriteBlock(System.IO.Stream Stream, Int64 Count, Int64 Offset, byte[] Metadata, bool OverwriteMetadata, ref Int64 Written, TElCustomDataStorageObject Obj, System.Object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new EElBoxDataStorageError(129026, "Unsupported operation");
		}

		/// <summary>
		/// Uploads Stream as file content. An empty ID creates a new file through FileInsert;
		/// otherwise FileUpdate replaces the content of the file with that ID. Metadata must be
		/// null or empty.
		/// </summary>
		protected internal override void DSRawWriteObject(System.IO.Stream Stream, long Count, byte[] Metadata, TElCustomDataStorageObject Obj, System.Object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			int MetadataLength = Metadata != null ? Metadata.Length : 0;
			if (MetadataLength != 0)
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			
			TElProxyStream Reader = default(TElProxyStream);
			SBJSON.TElJsonObject Response = default(SBJSON.TElJsonObject);
			SBJSON.TElJsonObject JsonObj = default(SBJSON.TElJsonObject);
			string ID = default(string);
			string FileName = default(string);
			string ETag = default(string);
			string ParentID = default(string);
			System.DateTime CreatedAt = new System.DateTime();
			System.DateTime ModifiedAt = new System.DateTime();
			Int64 UploadSize = 0;
			object Tmp = null;
			// TElBoxCreateParams gives no ID (a new file under ParentID with explicit timestamps);
			// TElBoxWriteParams gives the target ID and ETag. With null Params the ID, name and
			// ETag come from Obj, which must then be a TElBoxFile.
			if (Params != null)
			{
				if (Params is TElBoxCreateParams)
				{
					ID = SBStrUtils.__Global.EmptyString;
					FileName = ((TElBoxCreateParams) Params).Name;
					ETag = SBStrUtils.__Global.EmptyString;
					ParentID = ((TElBoxCreateParams) Params).ParentID;
					CreatedAt = ((TElBoxCreateParams) Params).CreatedAt;
					ModifiedAt = ((TElBoxCreateParams) Params).ModifiedAt;
				}
				else if (Params is TElBoxWriteParams)
				{
					ID = ((TElBoxWriteParams) Params).ID;
					FileName = ((TElBoxWriteParams) Params).Name;
					ETag = ((TElBoxWriteParams) Params).ETag;
					ParentID = SBStrUtils.__Global.EmptyString;
					CreatedAt = SBUtils.__Global.EmptyDateTime();
					ModifiedAt = ((TElBoxWriteParams) Params).ModifiedAt;
				}
				else
				{
					throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				}
			}
			else if (Obj != null && Obj is TElBoxFile)
			{
				ID = ((TElBoxFile) Obj).ID;
				FileName = ((TElBoxFile) Obj).Name;
				ETag = ((TElBoxFile) Obj).ETag;
				ParentID = SBStrUtils.__Global.EmptyString;
				CreatedAt = SBUtils.__Global.EmptyDateTime();
				ModifiedAt = SBUtils.__Global.EmptyDateTime();
			}
			else
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ID: " + ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "FileName: " + FileName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ParentID: " + ParentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "CreatedAt: " + SBUtils.__Global.DateTimeToString(CreatedAt));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSRawWriteObject", "ModifiedAt: " + SBUtils.__Global.DateTimeToString(ModifiedAt));
			}
			
			DSStartOperation(TSBDataStorageOperation.dsoWrite);
			// The upload size is what remains from the stream's current position, capped by Count
			// only when Count is positive and smaller. Example: size 1000 at position 200 gives
			// 800; Count 500 gives 500; Count 0 or 900 keeps 800.
			UploadSize = SBDataStorageUtils.__Global.TryGetStreamSize(Stream) - SBStreams.__Global.StreamPosition(Stream);
			if (Count > 0 && Count < UploadSize)
			{
				UploadSize = Count;
			}
			
			// The proxy reader limits the upload to UploadSize bytes and reports progress; it is
			// freed in the finally whichever branch runs.
			Reader = CreateProxyStream(Stream, UploadSize, true, ProgressFunc);
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(ID))
				{
					Response = FileInsert(ParentID, FileName, CreatedAt, ModifiedAt, Reader, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count");
					try
					{
						// An insert reply must report exactly one entry in a present entries
						// array, and that entry must be an object; anything else is treated as a
						// malformed reply.
						if (Response.GetIntegerValue("total_count", 0) != 1)
						{
							throw new EElBoxDataStorageError(129069, "Invalid server response received");
						}
						
						if (Response.GetArrayIfExists("entries") == null)
						{
							throw new EElBoxDataStorageError(129069, "Invalid server response received");
						}
						
						JsonObj = Response.GetArrayIfExists("entries").GetObjectIfExists(0);
						if (JsonObj == null)
						{
							throw new EElBoxDataStorageError(129069, "Invalid server response received");
						}
						
						// The new data object is built from the single entry. For create params it
						// is stored in FResult so the caller can get the created file; if Load
						// fails it is freed and the error rethrown.
						Obj = CreateDataObject(JsonObj);
						try
						{
							((TElBoxDataStorageObject) Obj).Load(JsonObj, false);
							if (Params is TElBoxCreateParams)
							{
								((TElBoxCreateParams) Params).FResult = Obj as TElBoxDataStorageObject;
							}
						}
						catch (Exception)
						{
							Tmp = Obj;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							Obj = (TElCustomDataStorageObject) Tmp;
							throw;
						}
					}
					finally
					{
						Tmp = Response;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Response = (SBJSON.TElJsonObject) Tmp;
					}
				}
				else
				{
					// Obj as TElBoxFile passes null when Obj is not a Box file; the update uses
					// the ETag gathered above.
					FileUpdate(ID, ETag, FileName, ModifiedAt, Reader, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", Obj as TElBoxFile);
				}
			}
			finally
			{
				Tmp = Reader;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Reader = (TElProxyStream) Tmp;
			}
			
			DSFinishOperation(TSBDataStorageOperation.dsoWrite);
		}
		
		/// <summary>
		/// Frees a Box data object and sets the caller's reference to null through the ref
		/// parameter. Null or a non-Box object is rejected with an error.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, System.Object Params)
		{
			if (!(Obj is TElBoxDataStorageObject))
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			
			object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = (TElCustomDataStorageObject) Tmp;
		}

		/// <summary>
		/// Setting security metadata always throws for this storage.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] Metadata, TElCustomDataStorageObject Obj, System.Object Params)
		{
			throw new EElBoxDataStorageError(129067, "This operation must not be executed");
		}

		/// <summary>
		/// Starts with no credentials or tokens and enables ETag checks, overwriting and embedded
		/// metadata mode. The HTTP client, its output stream and the OAuth client are left null
		/// here; only the group and user collections are created, each bound to this storage.
		/// </summary>
		public TElBoxDataStorage() : base()
		{
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
			FClientID = SBStrUtils.__Global.EmptyString;
			FClientSecret = SBStrUtils.__Global.EmptyString;
			FEmbeddedMetadataMode = true;
			FHttpClient = null;
			FHttpOutput = null;
			FOAuth = null;
			FOverwrite = true;
			FRedirectURL = SBStrUtils.__Global.EmptyString;
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			FUseETags = true;
			FGroups = new TElBoxGroups(this);
			FUsers = new TElBoxUsers(this);
		}

		/// <summary>
		/// Detaches the HTTP client through the HTTPClient property before freeing FHttpOutput, the
		/// OAuth client and the group and user collections. It then releases the credential and
		/// token strings and calls the base destructor last.
		/// </summary>
		public override void Destroy()
		{
			object Tmp = null;
			HTTPClient = null;
			Tmp = FHttpOutput;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FHttpOutput = (System.IO.MemoryStream) Tmp;
			Tmp = FOAuth;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FOAuth = (TElOAuth2Client) Tmp;
			Tmp = FGroups;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FGroups = (TElBoxGroups) Tmp;
			Tmp = FUsers;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FUsers = (TElBoxUsers) Tmp;

			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FRedirectURL);
			SBUtils.__Global.ReleaseString(ref FRefreshToken);
			base.Destroy();
		}
		
		/// <summary>
		/// Starts OAuth authentication at server, returning URL it is initiated.
		/// </summary>
		public string StartAuthorization()
		{
			// Returns an empty string when a token is already held or a refresh succeeds;
			// otherwise it returns the authorization URL from FOAuth.Start.
			string Result = default(string);
			TElOAuth2Request Req = default(TElOAuth2Request);
			byte[] Body = null;
			object Tmp = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "StartAuthorization", "Starting authorization");
			}

			Result = SBStrUtils.__Global.EmptyString;
			// Any OAuth client left from an earlier call is freed first, so every call begins a
			// new exchange.
			Tmp = FOAuth;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FOAuth = (TElOAuth2Client) Tmp;
			// An existing access token ends the call at once, with an empty result and no network
			// request.
			if (!SBStrUtils.__Global.StringIsEmpty(FAccessToken))
			{
				return Result;
			}
			
			CloseSession();
			CheckTransport();
			// Turning off OAuth2 and clearing the password keeps the token request from carrying
			// an earlier bearer token.
			FHttpClient.UseOAuth2 = false;
			FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;
			FHttpClient.MaxRedirections = 3;
			FHttpClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			FHttpClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
			FOAuth = new TElOAuth2Client();
			FOAuth.AuthURL = "https://www.box.com/api/oauth2/authorize";
			FOAuth.ClientID = FClientID;
			FOAuth.ClientSecret = FClientSecret;
			FOAuth.GrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
			FOAuth.RedirectURL = FRedirectURL;
			FOAuth.TokenURL = "https://www.box.com/api/oauth2/token";
			FOAuth.UseURLParams = false;
			
			// With a stored refresh token, a refresh is tried before falling back to a full
			// authorization.
			if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
			{
				FOAuth.RefreshToken = FRefreshToken;
				Req = FOAuth.Refresh();
				try
				{
					FHttpClient.RequestParameters.CustomHeaders.Assign(Req.Header);
					// The shared output stream is cleared first, so after the POST it holds only
					// this token reply.
					SBStreams.__Global.StreamClear(FHttpOutput);
					try
					{
						FHttpClient.Post(Req.URL, Req.Body);
					}
					finally
					{
						FHttpClient.RequestParameters.CustomHeaders.Clear();
					}
					
					// The reply body is copied out of FHttpOutput and the stream cleared again, so
					// later requests do not see these bytes.
					SBUtils.__Global.SetLength(ref Body, (int) SBStreams.__Global.StreamSize(FHttpOutput));
					int BodyLength = Body != null ? Body.Length : 0;
					if (BodyLength > 0)
					{
						FHttpOutput.Position = 0;
						SBStreams.__Global.StreamRead(FHttpOutput, ref Body, 0, Body != null ? Body.Length : 0);
						SBStreams.__Global.StreamClear(FHttpOutput);
					}
					
					try
					{
						Tmp = Req;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Req = (TElOAuth2Request) Tmp;
						// A null request from Process means the exchange is complete. The new
						// tokens are stored, a new refresh token replaces the old one only when
						// one was returned, and the HTTP client switches to OAuth2 with the access
						// token. A non-null request falls through to the full authorization below.
						Req = FOAuth.Process(FHttpClient.ResponseHeaders, Body);
						if (Req == null)
						{
							FAccessToken = FOAuth.AccessToken;
							FAccessTokenExpiresAt = FOAuth.ExpiresAt;
							if (!SBStrUtils.__Global.StringIsEmpty(FOAuth.RefreshToken))
							{
								FRefreshToken = FOAuth.RefreshToken;
							}
							
							FHttpClient.RequestParameters.Password = FAccessToken;
							FHttpClient.UseOAuth2 = true;
							FHttpClient.RequestParameters.CustomHeaders.Clear();
							Tmp = FOAuth;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							FOAuth = (TElOAuth2Client) Tmp;
							return Result;
						}
					}
					catch (SBOAuth2.EElOAuth2ServerError E)
					{
						// invalid_grant means the refresh token was rejected; it is released and
						// the flow falls back to full authorization. Any other OAuth server error
						// is rethrown.
						if (E.Error != "invalid_grant")
						{
							throw;
						}
						
						SBUtils.__Global.ReleaseString(ref FRefreshToken);
					}
				}
				finally
				{
					Tmp = Req;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Req = (TElOAuth2Request) Tmp;
				}
			}
			
			// The authorization-code grant needs a redirect URL, so an empty one is refused before
			// a start URL is built.
			if (SBStrUtils.__Global.StringIsEmpty(FRedirectURL))
			{
				throw new EElBoxDataStorageError(129030, "Redirect URL must not be empty");
			}
			
			// FOAuth is kept alive after Start, unlike on the refresh success path where it is
			// freed. Only the request object is freed here, after its URL has been copied into
			// Result.
			Req = FOAuth.Start();
			try
			{
				Result = Req.URL;
			}
			finally
			{
				Tmp = Req;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Req = (TElOAuth2Request) Tmp;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlNoDump)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "StartAuthorization", "Result: " + Result);
			}
			
			return Result;
		}
	}
}
