/*
 * Wraps the Box REST endpoints for files, file versions, folders and groups as methods on the
 * storage class. Each method optionally logs its inputs to the global dumper, builds a URL with
 * FileComposeUrl, FolderComposeUrl or GroupComposeUrl, and sends it through PerformGet,
 * PerformPost or PerformDelete. It then compares the status code with a single expected value and
 * otherwise hands the response to RaiseServerError. Several methods only forward to shared Object*
 * helpers, with a boolean that is true for folders and false for files.
 */
using SBUtils;
using System;
using System.IO;
using System.Text;
using SBEncoding;
using SBStrUtils;
using SBJSON;
using SBDataStorage;
using SBDumper;
using SBStringList;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Uploads new file content under ParentId and returns the parsed JSON response. Form
		/// fields are collected as "key=value" strings and posted with the content stream to
		/// FileComposeUrl with an empty object id and the "/content" path.
		/// </summary>
		protected internal TElJsonObject FileInsert(string ParentId, string Name, DateTime ContentCreatedAt, DateTime ContentModifiedAt, Stream Data, string Fields)
		{
			// Logging is skipped when no dumper is set or its level is ddlNone, so none of the log
			// strings are built in that case.
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ParentId: " + ParentId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ContentCreatedAt: " + SBUtils.__Global.DateTimeToString(ContentCreatedAt));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "ContentModifiedAt: " + SBUtils.__Global.DateTimeToString(ContentModifiedAt));
				// Raw content is dumped only at trace level and only when the caller supplied a
				// stream; the empty substitute stream created below is never logged.
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Data:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", Data);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Fields: " + Fields);
			}
			// The empty id argument means no file id is placed in the upload URL, unlike
			// FileUpdate, which passes the existing FileId.
			string Url = FileComposeUrl(SBStrUtils.__Global.EmptyString, "/content", Fields, true);
			TElStringList p = new TElStringList();
			// A null Data is replaced with an empty MemoryStream so PerformPost always gets a
			// stream; refsource records that this method owns that stream and must free it.
			bool refsource = (Data == null);
			if (refsource)
			{
				Data = new MemoryStream();
			}
			TElJsonObject obj;
			try
			{
				p.Add("parent_id=" + ParentId);
				p.Add("filename=" + Name);
				// An empty DateTime leaves the timestamp out of the form entirely. The
				// four-argument overload relies on this to upload without content_created_at or
				// content_modified_at.
				if (!SBUtils.__Global.IsEmptyDateTime(ContentCreatedAt))
					p.Add("content_created_at=" + SBUtils.__Global.DateTimeToISO8601Time(ContentCreatedAt, false));
				if (!SBUtils.__Global.IsEmptyDateTime(ContentModifiedAt))
					p.Add("content_modified_at=" + SBUtils.__Global.DateTimeToISO8601Time(ContentModifiedAt, false));
				// The ETag argument is empty here, and Name is passed both as a form field and as
				// its own argument to PerformPost.
				int respcode = PerformPost(Url, SBStrUtils.__Global.EmptyString, Name, p, Data, out obj);
				// Any status other than 201 is passed to RaiseServerError together with the
				// response object.
				if (respcode != 201)
					RaiseServerError(respcode, ref obj);
			}
			finally
			{
				// The finally block runs even if the POST or RaiseServerError throws, so the form
				// list and any substitute stream are freed on every exit path.
				Object tmpRefParam = p; SBUtils.__Global.FreeAndNil(ref tmpRefParam); p = (TElStringList)tmpRefParam;
				SBUtils.__Global.ReleaseString(ref Url);
				// Only the stream created in this method is freed; a caller-supplied stream is
				// left for the caller to manage.
				if (refsource)
				{
					Object tmpRefParam1 = Data; SBUtils.__Global.FreeAndNil(ref tmpRefParam1); Data = (Stream) tmpRefParam1;
				}
			}
			// The result is logged only when a response object was returned.
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileInsert", "Result: " + obj.Text);
			}
			return obj;
		}

		/// <summary>
		/// Convenience overload that passes empty dates, so no content timestamps are sent.
		/// </summary>
		protected internal TElJsonObject FileInsert(string ParentId, string Name, Stream Data, string Fields)
		{
			TElJsonObject Result = FileInsert(ParentId, Name, SBUtils.__Global.EmptyDateTime(), SBUtils.__Global.EmptyDateTime(), Data, Fields);
			return Result;
		}

		/// <summary>
		/// Forwards to ObjectPurge with false, the flag value used for files; FolderPurge passes
		/// true.
		/// </summary>
		protected internal void FilePurge(string FileId, string ETag)
		{
			ObjectPurge(FileId, ETag, false);
		}

		/// <summary>
		/// Forwards to ObjectRestore with the file flag false; NewParentId, NewName and Obj are
		/// passed through unchanged.
		/// </summary>
		protected internal TElJsonObject FileRestore(string FileId, string NewParentId, string NewName, TElBoxDataStorageObject Obj)
		{
			TElJsonObject Result = ObjectRestore(FileId, NewParentId, NewName, false, Obj);
			return Result;
		}

		/// <summary>
		/// Metadata update that sends a JSON body through ObjectUpdate with the file flag, in
		/// contrast to the stream-based FileUpdate overloads that upload new content.
		/// </summary>
		protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Fields, TElJsonObject Data, TElBoxDataStorageObject Obj)
		{
			TElJsonObject Result = ObjectUpdate(FileId, ETag, Fields, false, Data, Obj);
			return Result;
		}

		/// <summary>
		/// Content update without a modification time; the empty DateTime makes the full overload
		/// omit content_modified_at.
		/// </summary>
		protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Name, Stream Data, string Fields, TElBoxFile Obj)
		{
			TElJsonObject Result = FileUpdate(FileId, ETag, Name, SBUtils.__Global.EmptyDateTime(), Data, Fields, Obj);
			return Result;
		}

		/// <summary>
		/// Uploads a new content version for FileId via POST to the file's "/content" URL. When Obj
		/// is given, the method checks the response shape and loads the single returned entry into
		/// Obj.
		/// </summary>
		protected internal TElJsonObject FileUpdate(string FileId, string ETag, string Name, DateTime ContentModifiedAt, Stream Data, string Fields, TElBoxFile Obj)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "FileId: " + FileId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "ContentModifiedAt: " + SBUtils.__Global.DateTimeToString(ContentModifiedAt));
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Data:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", Data);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Fields: " + Fields);
				// Obj is optional, so its properties are logged only when it is present.
				if (Obj != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj ID: " + Obj.ID);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj Name: " + Obj.Name);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj Description: " + Obj.Description);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj ParentID: " + Obj.ParentID);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Obj : " + "NULL");
				}
			}
			// The existing FileId goes into the URL, which is what separates this from
			// FileInsert's upload of a new file.
			string Url = FileComposeUrl(FileId, "/content", Fields, true);
			TElStringList p = new TElStringList();
			TElJsonObject obj = null;
			try
			{
				// Only the file name and an optional modification time are sent as form fields; no
				// parent_id is included, so the file stays where it is.
				p.Add("filename=" + Name);
				if (!SBUtils.__Global.IsEmptyDateTime(ContentModifiedAt))
					p.Add("content_modified_at=" + SBUtils.__Global.DateTimeToISO8601Time(ContentModifiedAt, false));
                // Unlike FileInsert, the ETag is forwarded, and a null Data is passed on as-is
                // without a substitute stream.
                int respcode = PerformPost(Url, ETag, Name, p, Data, out obj);
				if (respcode != 201)
					RaiseServerError(respcode, ref obj);
			}
			finally
			{
				Object tmpRefParam = p; SBUtils.__Global.FreeAndNil(ref tmpRefParam); p = (TElStringList)tmpRefParam;
				SBUtils.__Global.ReleaseString(ref Url);
			}
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileUpdate", "Result: " + obj.Text);
			}
			// Without Obj the raw response is returned to the caller without checking its
			// structure.
			if (Obj != null)
			{
				try
				{
					// The response must report exactly one entry; a total_count of 0, 2 or a
					// missing field (read as 0) raises error 129069.
					if (obj.GetIntegerValue("total_count", 0) != 1)
						throw new EElBoxDataStorageError(129069, "Invalid server response received");
					if (obj.GetArrayIfExists("entries") == null)
						throw new EElBoxDataStorageError(129069, "Invalid server response received");
					// The array was checked for null just above, so this lookup can only fail if
					// element 0 is missing or is not an object.
					TElJsonObject AEntry = obj.GetArrayIfExists("entries").GetObjectIfExists(0);
					if (AEntry == null)
						throw new EElBoxDataStorageError(129069, "Invalid server response received");
					// Obj.Load copies the entry's properties into the caller's object; the second
					// argument is passed as true.
					Obj.Load(AEntry, true);
				}
				finally
				{
					// The finally block frees the response object even when validation throws,
					// after Obj.Load has taken what it needs from it.
					Object tmpRefParam = obj; SBUtils.__Global.FreeAndNil(ref tmpRefParam); obj = (TElJsonObject)tmpRefParam;
				}
			}
				
			return obj;
		}

		/// <summary>
		/// Deletes one stored version of a file, such as VersionId "7" under FileId "42", via
		/// DELETE on ".../42/versions/7" with the given ETag.
		/// </summary>
		protected internal void FileVersionDelete(string FileId, string VersionId, string ETag)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "FileId: " + FileId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "VersionId: " + VersionId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionDelete", "ETag: " + ETag);
			}
			// Builds the path suffix, for example "/versions/" + "7" gives "/versions/7"; no
			// fields query is requested.
			string VersionPath = "/versions/" + VersionId;
			string Url = FileComposeUrl(FileId, VersionPath, SBStrUtils.__Global.EmptyString, false);
			SBUtils.__Global.ReleaseString(ref VersionPath);
			// The true argument is passed the same way in every delete call shown here.
			int respcode = PerformDelete(Url, ETag, true, out var obj);
			SBUtils.__Global.ReleaseString(ref Url);
			// A successful delete must return 204 No Content; any other code goes to
			// RaiseServerError.
			if (respcode != 204)
				RaiseServerError(respcode, ref obj);
			// The delete returns no useful result, so whatever response object was produced is
			// freed rather than returned.
			Object tmpRefParam = obj; SBUtils.__Global.FreeAndNil(ref tmpRefParam); obj = (TElJsonObject)tmpRefParam;

		}

		/// <summary>
		/// Fetches the version list of a file with a GET on its "/versions" URL and returns the
		/// parsed JSON for the caller to read.
		/// </summary>
		protected internal TElJsonObject FileVersionList(string FileId)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionList", "FileId: " + FileId);
			}
			string Url = FileComposeUrl(FileId, "/versions", SBStrUtils.__Global.EmptyString, false);
			// No ETag is sent and only status 200 is accepted.
			int respcode = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out var obj);
			if (respcode != 200)
				RaiseServerError(respcode, ref obj);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionList", "Result: " + obj.Text);
			}
			return obj;
		}

		/// <summary>
		/// Makes VersionId the current version of FileId by posting a file_version reference to the
		/// file's "/versions/current" URL.
		/// </summary>
		protected internal TElJsonObject FileVersionPromote(string FileId, string VersionId)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "FileId: " + FileId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "VersionId: " + VersionId);
			}
			// The version id is not part of the URL; it travels in the JSON body built below.
			string VersionPath = "/versions/current";
			string Url = FileComposeUrl(FileId, VersionPath, SBStrUtils.__Global.EmptyString, false);
			SBUtils.__Global.ReleaseString(ref VersionPath);
			// p is the JSON request body and is freed in the finally block whether or not the POST
			// succeeds.
			TElJsonObject p = new TElJsonObject();
			TElJsonObject obj;
			try
			{
				// The body takes the form {"type":"file_version","id":VersionId}.
				p.SetStringValue("type", "file_version");
				p.SetStringValue("id", VersionId);
				// This PerformPost overload sends a JSON object instead of form fields and a
				// stream; success is 201.
				int respcode = PerformPost(Url, SBStrUtils.__Global.EmptyString, p, false, out obj);
				if (respcode != 201)
					RaiseServerError(respcode, ref obj);
			}
			finally
			{
				Object tmpRefParam = p; SBUtils.__Global.FreeAndNil(ref tmpRefParam); p = (TElJsonObject)tmpRefParam;
				SBUtils.__Global.ReleaseString(ref Url);
			}
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileVersionPromote", "Result: " + obj.Text);
			}			
			return obj;
		}

		protected internal string FolderComposeUrl(string FolderId, string AdditionalPath, string Fields)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "FolderId: " + FolderId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "Fields: " + Fields);
			}
			// The base URL is fixed, so every folder call goes to the Box 2.0 API root.
			StringBuilder Result = new StringBuilder("https://api.box.com/2.0/folders");
			// With an empty FolderId the URL addresses the folders collection itself, which is
			// what FolderCreate needs.
			if (!SBStrUtils.__Global.StringIsEmpty(FolderId))
			{
				Result.Append('/');
				Result.Append(FolderId);
			}
			// AdditionalPath is appended verbatim and must start with '/' to form a valid path
			// segment.
			if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
				Result.Append(AdditionalPath);
			Result.Append('?');
			// The fields list is URL-encoded and followed by '&', keeping the "ends with ? or &"
			// property that FolderDelete and FolderList rely on.
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				Result.Append("fields");
				Result.Append('=');
				Result.Append(SBEncoding.__Global.URLEncode(Fields));
				Result.Append('&');
			}
			// The builder is converted to a string before it is released, and only that string is
			// returned.
			string Url = Result.ToString();
			Object tmpRefParam = Result; SBUtils.__Global.FreeAndNil(ref tmpRefParam); Result = (StringBuilder)tmpRefParam;
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderComposeUrl", "Result: " + Url);
			}
			return Url;
		}

		/// <summary>
		/// Forwards to ObjectCopy with the folder flag true; ETag, destination parent, new name and
		/// fields pass through unchanged.
		/// </summary>
		protected internal TElJsonObject FolderCopy(string FolderId, string ETag, string NewParentId, string NewName, string Fields)
		{
			TElJsonObject Result = ObjectCopy(FolderId, ETag, NewParentId, NewName, Fields, true);
			return Result;
		}

		/// <summary>
		/// Creates a subfolder named Name under ParentId by posting
		/// {"name":Name,"parent":{"id":ParentId}} to the folders collection URL.
		/// </summary>
		protected internal TElJsonObject FolderCreate(string ParentId, string Name)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "ParentId: " + ParentId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "Name: " + Name);
			}
			// p is the request body and is freed in the finally block.
			TElJsonObject p = new TElJsonObject();
			TElJsonObject parentObj;
			string Url;
			TElJsonObject obj;
			try
			{
				p.SetStringValue("name", Name);
				// parentObj is attached to p under "parent" and is not released separately in this
				// method.
				parentObj = new TElJsonObject();
				parentObj.SetStringValue("id", ParentId);
				p["parent"] = parentObj;
				Url = FolderComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
				int respcode = PerformPost(Url, SBStrUtils.__Global.EmptyString, p, false, out obj);
				if (respcode != 201)
					RaiseServerError(respcode, ref obj);
				SBUtils.__Global.ReleaseString(ref Url);
			}
			finally
			{
				Object tmpRefParam = p; SBUtils.__Global.FreeAndNil(ref tmpRefParam); p = (TElJsonObject)tmpRefParam;
			}
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderCreate", "Result: " + obj.Text);
			}			
			return obj;
		}

		/// <summary>
		/// Deletes a folder, passing the ETag through. With Recursive set, the query asks the
		/// server to delete the folder's contents too.
		/// </summary>
		protected internal void FolderDelete(string FolderId, string ETag, bool Recursive)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "FolderId: " + FolderId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderDelete", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
			}
			// The returned URL ends in '?', for example ".../folders/42?", so a query parameter
			// can be appended directly.
			string Url = FolderComposeUrl(FolderId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			// This gives ".../folders/42?recursive=true"; when Recursive is false no parameter is
			// added.
			if (Recursive)
				Url += "recursive="+"true";
			int respcode = PerformDelete(Url, ETag, true, out var obj);
			SBUtils.__Global.ReleaseString(ref Url);
			// Only 204 counts as success; a non-recursive delete that the server refuses comes
			// back with another code and goes to RaiseServerError.
			if (respcode != 204)
				RaiseServerError(respcode, ref obj);
			Object tmpRefParam1 = obj; SBUtils.__Global.FreeAndNil(ref tmpRefParam1); obj = (TElJsonObject)tmpRefParam1;

		}

		/// <summary>
		/// Forwards to ObjectGet with the folder flag true; Trashed and Obj are passed through.
		/// </summary>
		protected internal TElJsonObject FolderGet(string FolderId, string ETag, string Fields, bool Trashed, TElBoxDataStorageObject Obj)
		{
			TElJsonObject Result = ObjectGet(FolderId, ETag, Fields, true, Trashed, Obj);
			return Result;
		}

		/// <summary>
		/// Lists one page of a folder's items with a GET on its "/items" URL. Offset and Limit are
		/// added to the query only when they are nonzero.
		/// </summary>
		protected internal TElJsonObject FolderList(string FolderId, string Fields, int Offset, int Limit)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "FolderId: " + FolderId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			TElJsonObject Result = null;
			// The composed URL already ends with '?' or '&', so the paging parameters can follow
			// it directly.
			string Url = FolderComposeUrl(FolderId, "/items", Fields);
			StringBuilder sb = new StringBuilder(Url);
			// For Offset 100 and Limit 50 with no fields, the URL becomes
			// ".../folders/123/items?offset=100&limit=50".
			if (Offset != 0)
			{
				sb.Append("offset");
				sb.Append('=');
				sb.Append(Offset.ToString());
				sb.Append('&');
			}
			// limit is the last parameter appended, so it takes no trailing '&'.
			if (Limit != 0)
			{
				sb.Append("limit");
				sb.Append('=');
				sb.Append(Limit.ToString());
			}
			Url = sb.ToString();
			Object tmpRefParam = sb; SBUtils.__Global.FreeAndNil(ref tmpRefParam); sb = (StringBuilder)tmpRefParam;
			// The response object goes straight into Result, which is the return value; only
			// status 200 is accepted.
			int respcode = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
			if (respcode != 200)
				RaiseServerError(respcode, ref Result);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (Result != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FolderList", "Result: " + Result.Text);
			}
			return Result;
		}

		/// <summary>
		/// Forwards to ObjectPurge with true, the folder counterpart of FilePurge.
		/// </summary>
		protected internal void FolderPurge(string FolderId, string ETag)
		{
			ObjectPurge(FolderId, ETag, true);
		}

		/// <summary>
		/// Forwards to ObjectRestore with the folder flag true.
		/// </summary>
		protected internal TElJsonObject FolderRestore(string FolderId, string NewParentId, string NewName, TElBoxDataStorageObject Obj)
		{
			TElJsonObject Result = ObjectRestore(FolderId, NewParentId, NewName, true, Obj);
			return Result;
		}

		/// <summary>
		/// Forwards to ObjectUpdate with the folder flag true; Data is the JSON body describing the
		/// changes.
		/// </summary>
		protected internal TElJsonObject FolderUpdate(string FolderId, string ETag, string Fields, TElJsonObject Data, TElBoxDataStorageObject Obj)
		{
			TElJsonObject Result = ObjectUpdate(FolderId, ETag, Fields, true, Data, Obj);
			return Result;
		}

		/// <summary>
		/// Group counterpart of FolderComposeUrl with the same layout and the same trailing '?' or
		/// '&amp;', built on the Box groups endpoint.
		/// </summary>
		protected internal string GroupComposeUrl(string GroupId, string AdditionalPath, string Fields)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "GroupId: " + GroupId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "Fields: " + Fields);
			}
			// With an empty GroupId the URL addresses the groups collection, as GroupCreate uses
			// it.
			StringBuilder Result = new StringBuilder("https://api.box.com/2.0/groups");
			if (!SBStrUtils.__Global.StringIsEmpty(GroupId))
			{
				Result.Append('/');
				Result.Append(GroupId);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
			{
				Result.Append(AdditionalPath);
			}
			Result.Append('?');
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				Result.Append("fields");
				Result.Append('=');
				Result.Append(SBEncoding.__Global.URLEncode(Fields));
				Result.Append('&');
			}
			string Url = Result.ToString();
			Object tmpRefParam = Result; SBUtils.__Global.FreeAndNil(ref tmpRefParam); Result = (StringBuilder)tmpRefParam;
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupComposeUrl", "Result: " + Url);
			}
			return Url;
		}

		/// <summary>
		/// Creates a group by posting the caller's Props JSON as the request body to the groups
		/// collection URL and returns the server's JSON reply.
		/// </summary>
		protected internal TElJsonObject GroupCreate(TElJsonObject Props, string Fields)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				if (Props != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Props: " + Props.Text);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Fields: " + Fields);
			}
			string Url = GroupComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
			// Props is sent as given and is not freed here, so the caller keeps ownership of it;
			// success is 201.
			int respcode = PerformPost(Url, SBStrUtils.__Global.EmptyString, Props, false, out var obj);
			if (respcode != 201)
				RaiseServerError(respcode, ref obj);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) && (obj != null))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupCreate", "Result: " + obj.Text);
			}			
			return obj;
		}

		/// <summary>
		/// Deletes the group with a DELETE on ".../groups/{GroupId}?" and sends no ETag.
		/// </summary>
		protected internal void GroupDelete(string GroupId)
		{
			if (SBDumper.__Global.Dumper != null &&  (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupDelete", "GroupId: " + GroupId);
			}
			string Url = GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			// Any status other than 204 goes to RaiseServerError; on success the response object
			// is neither returned nor freed in this method.
			int respcode = PerformDelete(Url, SBStrUtils.__Global.EmptyString, true, out var obj);
			if (respcode != 204)
				RaiseServerError(respcode, ref obj);
			SBUtils.__Global.ReleaseString(ref Url);
		}
	}
}
