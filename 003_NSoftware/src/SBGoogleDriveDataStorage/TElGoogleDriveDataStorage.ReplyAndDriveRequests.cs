/*
 * Sends Google Drive v3 REST requests for comment replies and team drives, and implements the
 * generic data-storage hooks (acquire, delete, list, feature query) on top of the file-level
 * helpers. Each request method builds a URL string and, where needed, fills a request JSON object.
 * It then sends the request through PerformGet, PerformPost, PerformPatch or PerformDelete and
 * passes any unexpected status, with the parsed body, to RaiseServerError. Reply URLs are built on
 * top of the comment URL that CommentComposeUrl returns. The DS hooks wrap their network calls in
 * DSStartOperation and DSFinishOperation, and JSON objects created here are released with
 * FreeAndNil.
 */
namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Builds the address of one reply by calling CommentComposeUrl with the extra path
		/// "/replies/" plus the URL-encoded reply ID, passing Fields through unchanged; for ReplyID
		/// "abc" the suffix is "/replies/abc". ReplyDelete and ReplyUpdate both get their URLs from
		/// here.
		/// </summary>
		protected internal string ReplyComposeUrl(string FileID, string CommentID, string ReplyID, string Fields)
		{

			TElGoogleDriveDataStorage self = this;

			// Argument logging is skipped entirely when no dumper is attached or its level is
			// ddlNone, so the string concatenations cost nothing in that case; the same guard
			// precedes every log block below.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "ReplyID: " + ReplyID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "Fields: " + Fields);
			}
			string _Result = self.CommentComposeUrl(FileID, CommentID, "/replies/" + SBEncoding.__Global.URLEncode(ReplyID), Fields);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "Result: " + _Result);
			}
			return _Result;
		}

		/// <summary>
		/// Deletes one reply; success is status 204, and any other code is passed to
		/// RaiseServerError together with the parsed response body.
		/// </summary>
		protected internal void ReplyDelete(string FileID, string CommentID, string ReplyID)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "ReplyID: " + ReplyID);
			}
			// Fields is passed as the empty string because nothing from the response is returned
			// to the caller.
			string url = self.ReplyComposeUrl(FileID, CommentID, ReplyID, SBStrUtils.__Global.EmptyString);
			SBJSON.TElJsonObject infoObject;
			int retCode = self.PerformDelete(url, true, out infoObject);
			if (retCode != 204)
			{
				self.RaiseServerError(retCode, ref infoObject);
			}

			SBUtils.__Global.ReleaseString(ref url);
		}

		/// <summary>
		/// Creates a reply under a comment by POSTing a JSON body to the comment's "/replies" URL,
		/// expects status 200, and returns the parsed response, which the caller then owns.
		/// </summary>
		protected internal SBJSON.TElJsonObject ReplyInsert(string FileID, string CommentID, string Content, string Action, string Fields)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Content: " + Content);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Action: " + Action);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Fields: " + Fields);
			}
			string url = self.CommentComposeUrl(FileID, CommentID, "/replies", Fields);
			// reqObject is owned by this method and is freed in the finally block whether the POST
			// succeeds or raises.
			SBJSON.TElJsonObject reqObject = new SBJSON.TElJsonObject();
			SBJSON.TElJsonObject _Result = null;
			try
			{
				reqObject.SetStringValue("kind", "drive#comment");
				// An empty Content or Action leaves that key out of the body rather than sending
				// an empty string.
				if (!SBStrUtils.__Global.StringIsEmpty(Content))
				{
					reqObject.SetStringValue("content", Content);
				}

				if (!SBStrUtils.__Global.StringIsEmpty(Action))
				{
					reqObject.SetStringValue("action", Action);
				}

				int retCode = self.PerformPost(url, reqObject, false, out _Result);
				if (retCode != 200)
				{
					self.RaiseServerError(retCode, ref _Result);
				}

			}
			finally
			{
				// FreeAndNil takes its argument as ref object, and C# cannot pass a typed variable
				// there, so the value goes through tmp and the outcome is cast back into
				// reqObject.
				object tmp = reqObject;
				SBUtils.__Global.FreeAndNil(ref tmp);
				reqObject = (SBJSON.TElJsonObject)tmp;
				SBUtils.__Global.ReleaseString(ref url);
			}

			// The null test keeps the result log from dereferencing a missing response object.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (_Result != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Result: " + _Result.Text);
			}
			return _Result;
		}

		/// <summary>
		/// Lists the replies of a comment with a single GET. Each option appends a query parameter
		/// followed by "&amp;" to the comment URL. IncludeDeleted false, MaxResults 0 and an empty
		/// PageToken each leave their parameter out, so (true, 20, "") appends
		/// "includeDeleted=true&amp;pageSize=20&amp;". Only one page is requested, and the caller
		/// owns the returned object.
		/// </summary>
		protected internal SBJSON.TElJsonObject ReplyList(string FileID, string CommentID, bool IncludeDeleted, int MaxResults, string PageToken, string Fields)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "PageToken: " + PageToken);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "Fields: " + Fields);
			}
			string url = self.CommentComposeUrl(FileID, CommentID, "/replies", Fields);
			if (IncludeDeleted)
			{
				url = url + "includeDeleted=true" + "&";
			}

			if (MaxResults != 0)
			{
				url = url + "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
			}

			if (!SBStrUtils.__Global.StringIsEmpty(PageToken))
			{
				url = url + "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
			}

			SBJSON.TElJsonObject infoObject;
			int retCode = self.PerformGet(url, false, out infoObject);
			if (retCode != 200)
			{
				self.RaiseServerError(retCode, ref infoObject);
			}

			SBUtils.__Global.ReleaseString(ref url);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (infoObject != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "Result: " + infoObject.Text);
			}
			return infoObject;
		}

		/// <summary>
		/// Changes a reply's text with a PATCH to the reply URL, sending only a "content" key, and
		/// expects status 200.
		/// </summary>
		protected internal SBJSON.TElJsonObject ReplyUpdate(string FileID, string CommentID, string ReplyID, string NewContent, string Fields, TElGoogleDriveReply Reply)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "ReplyID: " + ReplyID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "NewContent: " + NewContent);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "Fields: " + Fields);
			}
			string url = self.ReplyComposeUrl(FileID, CommentID, ReplyID, Fields);
			SBJSON.TElJsonObject reqObject = new SBJSON.TElJsonObject();
			SBJSON.TElJsonObject _Result = null;
			try
			{
				// NewContent is set even when it is empty, unlike ReplyInsert, which omits empty
				// values.
				reqObject.SetStringValue("content", NewContent);
				int retCode = self.PerformPatch(url, reqObject, false, out _Result);
				if (retCode != 200)
				{
					self.RaiseServerError(retCode, ref _Result);
				}

			}
			finally
			{
				object tmp = reqObject;
				SBUtils.__Global.FreeAndNil(ref tmp);
				reqObject = (SBJSON.TElJsonObject)tmp;
			}

			// When a Reply object is supplied, the response is loaded into it and then handed to
			// FreeAndNil, so the caller should read the new state from Reply. Without Reply, the
			// caller receives the response object and owns it.
			if (Reply != null)
			{
				try
				{
					Reply.Load(_Result, true);
				}
				finally
				{
					object tmp = _Result;
					SBUtils.__Global.FreeAndNil(ref tmp);
					_Result = (SBJSON.TElJsonObject)tmp;
				}

			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (_Result != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "Result: " + _Result.Text);
			}
			return _Result;
		}

		/// <summary>
		/// Creates a team drive with a POST and expects status 200. RequestId goes into the query
		/// string as given, without URL encoding, so it must already be URL-safe.
		/// </summary>
		protected internal SBJSON.TElJsonObject TeamDriveInsert(string RequestId, string Name, string Fields)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "RequestId: " + RequestId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Fields: " + Fields);
			}
			string url = "https://www.googleapis.com/drive/v3/teamdrives?requestId=" + RequestId;
			// An empty Fields becomes fields=*, so the response is requested with every field.
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url = url + "&fields=" + SBEncoding.__Global.URLEncode(Fields);
			}
			else
			{
				url = url + "&fields=" + "*";
			}

			SBJSON.TElJsonObject reqObject = new SBJSON.TElJsonObject();
			SBJSON.TElJsonObject _Result = null;
			try
			{
				// An empty Name leaves the body without a "name" key.
				if (!SBStrUtils.__Global.StringIsEmpty(Name))
				{
					reqObject.SetStringValue("name", Name);
				}

				int retCode = self.PerformPost(url, reqObject, false, out _Result);
				if (retCode != 200)
				{
					self.RaiseServerError(retCode, ref _Result);
				}

			}
			finally
			{
				object tmp = reqObject;
				SBUtils.__Global.FreeAndNil(ref tmp);
				reqObject = (SBJSON.TElJsonObject)tmp;
				SBUtils.__Global.ReleaseString(ref url);
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (_Result != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Result: " + _Result.Text);
			}
			return _Result;
		}

		/// <summary>
		/// Patches a team drive with the caller-built Info body. Info is not freed here, so it
		/// stays with the caller. Fields follows the same "*" default as TeamDriveInsert, and a
		/// supplied Obj gets the same load-then-free handling as ReplyUpdate.
		/// </summary>
		protected internal SBJSON.TElJsonObject TeamDriveUpdate(string TeamDriveID, string Fields, SBJSON.TElJsonObject Info, TElGoogleDriveTeamDrive Obj)
		{

			TElGoogleDriveDataStorage self = this;
            SBJSON.TElJsonObject infoObject;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "TeamDriveID: " + TeamDriveID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "Fields: " + Fields);
			}
			// TeamDriveID is appended without URL encoding.
			string url = "https://www.googleapis.com/drive/v3/teamdrives/" + TeamDriveID;
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url = url + "?fields=" + SBEncoding.__Global.URLEncode(Fields);
			}
			else
			{
				url = url + "?fields=" + "*";
			}

			int retCode = self.PerformPatch(url, Info, false, out infoObject);
			if (retCode != 200)
			{
				self.RaiseServerError(retCode, ref infoObject);
			}

			if (Obj != null)
			{
				try
				{
					Obj.Load(infoObject, true);
				}
				finally
				{
					object tmp = infoObject;
					SBUtils.__Global.FreeAndNil(ref tmp);
					infoObject = (SBJSON.TElJsonObject)tmp;
				}

			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (infoObject != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "Result: " + infoObject.Text);
			}
			return infoObject;
		}

		protected internal void TeamDriveDelete(string TeamDriveID)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveDelete", "TeamDriveID: " + TeamDriveID);
			}
			// An empty TeamDriveID is rejected with error 129030 before any request; otherwise the
			// DELETE would go to the bare ".../teamdrives/" path.
			if (SBStrUtils.__Global.StringIsEmpty(TeamDriveID))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}

			string url = "https://www.googleapis.com/drive/v3/teamdrives/" + TeamDriveID;
			SBJSON.TElJsonObject infoObject;
			int retCode = self.PerformDelete(url, true, out infoObject);
			if (retCode != 204)
			{
				self.RaiseServerError(retCode, ref infoObject);
			}

			// The body of a delete response is not returned, so it is released here.
			object tmp = infoObject;
			SBUtils.__Global.FreeAndNil(ref tmp);
			infoObject = (SBJSON.TElJsonObject)tmp;
		}

		/// <summary>
		/// Lists team drives with a single GET. Each parameter is added only when set, and all
		/// except fields end with "&amp;". An empty Fields adds no fields parameter, unlike
		/// TeamDriveInsert and TeamDriveUpdate. Example: empty Query and PageToken, MaxResults 10
		/// and Fields "kind" give ".../teamdrives?pageSize=10&amp;fields=kind".
		/// </summary>
		protected internal SBJSON.TElJsonObject TeamDriveList(string Query, int MaxResults, string PageToken, string Fields)
		{

			TElGoogleDriveDataStorage self = this;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Query: " + Query);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "PageToken: " + PageToken);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Fields: " + Fields);
			}
			string url = "https://www.googleapis.com/drive/v3/teamdrives?";
			if (!SBStrUtils.__Global.StringIsEmpty(Query))
			{
				url = url + "q=" + SBEncoding.__Global.URLEncode(Query) + "&";
			}

			if (!SBStrUtils.__Global.StringIsEmpty(PageToken))
			{
				url = url + "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
			}

			if (MaxResults != 0)
			{
				url = url + "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
			}

			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url = url + "fields=" + SBEncoding.__Global.URLEncode(Fields);
			}

			SBJSON.TElJsonObject infoObject;
			int retCode = self.PerformGet(url, false, out infoObject);
			if (retCode != 200)
			{
				self.RaiseServerError(retCode, ref infoObject);
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (infoObject != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Result: " + infoObject.Text);
			}
			return infoObject;
		}

		/// <summary>
		/// Fetches one file's metadata and turns it into a storage object. A null Params means ID
		/// "root" with no field list, a TElGoogleDriveAcquireParams supplies ID and Fields, and any
		/// other type raises 129030.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSAcquireObject(object Params)
		{

			TElGoogleDriveDataStorage self = this;

			string storageId;
			string storageFields;
			if (Params == null)
			{
				storageId = "root";
				storageFields = SBStrUtils.__Global.EmptyString;
			}
			else if (Params is TElGoogleDriveAcquireParams)
			{
				storageId = (Params as TElGoogleDriveAcquireParams).ID;
				storageFields = (Params as TElGoogleDriveAcquireParams).Fields;
			}
			else
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "ID: " + storageId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "Fields: " + storageFields);
			}
			// The FileGet request is wrapped in dsoReadInfo start and finish notifications.
			self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			SBJSON.TElJsonObject respObject = self.FileGet(storageId, storageFields, null);
			self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			TElGoogleDriveDataStorageObject _Result;
			try
			{
				// CreateDataObject chooses the object to build from the response; a null result
				// means the response can't be mapped, and it is reported as 129069.
				_Result = self.CreateDataObject(respObject);
				if (_Result == null)
				{
					throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received");
				}

				// If Load fails, the half-built object is freed before the exception is rethrown,
				// so the caller never receives it.
				try
				{
					_Result.Load(respObject, false);
				}
				catch (System.Exception)
				{
					object tmp = _Result;
					SBUtils.__Global.FreeAndNil(ref tmp);
					_Result = (TElGoogleDriveDataStorageObject)tmp;
					throw;
				}

			}
			finally
			{
				// respObject is freed on every path, including after a successful Load.
				object tmp = respObject;
				SBUtils.__Global.FreeAndNil(ref tmp);
				respObject = (SBJSON.TElJsonObject)tmp;
			}

			return _Result;
		}

		protected internal override void DSDeleteObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Params)
		{

			TElGoogleDriveDataStorage self = this;

			// A null object is ignored, and an object of any other class raises 129030.
			if (Obj == null )
			{
				return;
			}

			if (!(Obj is TElGoogleDriveDataStorageObject))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}

			// A remote FileDelete, called with the object's ID, happens only when FID is non-empty
			// and is wrapped in dsoDelete notifications. base.DSDeleteObject runs afterwards for
			// every object that passed the type check.
			if (!SBStrUtils.__Global.StringIsEmpty((Obj as TElGoogleDriveDataStorageObject).FID))
			{
				self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
				self.FileDelete((Obj as TElGoogleDriveDataStorageObject).ID);
				self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
			}

			base.DSDeleteObject(ref Obj, Params);
		}

		protected internal override bool DSGetSecMetadata(SBDataStorage.TElCustomDataStorageObject Obj, object Params, ref byte[] Metadata)
		{

			// Always raises 129026 and never returns a value.
			throw new EElGoogleDriveDataStorageError(129026, "This operation must not be executed");
		}

		/// <summary>
		/// Reports six features as supported: object read and write, metadata get and set, copy and
		/// delete. Every other feature returns false.
		/// </summary>
		protected internal override bool DSIsFeatureSupported(SBDataStorage.TSBDSDataStorageFeature Feature)
		{

			bool _Result;
			switch (Feature)
			{
				case SBDataStorage.TSBDSDataStorageFeature.dsfObjectWrite:
				case SBDataStorage.TSBDSDataStorageFeature.dsfObjectRead:
				case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataSet:
				case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataGet:
				{
					_Result = true;
					break;
				}

				case SBDataStorage.TSBDSDataStorageFeature.dsfCopy:
				case SBDataStorage.TSBDSDataStorageFeature.dsfDelete:
				{
					_Result = true;
					break;
				}

				default:
				{
					_Result = false;
					break;
				}

			}
			return _Result;
		}

		/// <summary>
		/// Lists files into Objects. A null Params builds a temporary default parameter set with
		/// the "trashed=false" filter and a zero count; a TElGoogleDriveListParams from the caller
		/// is used as is, and any other type raises 129030.
		/// </summary>
		protected internal override void DSList(object Params, SBDataStorage.TElDataStorageObjectList Objects)
		{

			TElGoogleDriveDataStorage self = this;
			string url;
			string storagePageToken;
			TElGoogleDriveListParams ListParams;
			if (Params == null)
			{
				ListParams = new TElGoogleDriveListParams("trashed=false", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			}
			else
			{
				if (!(Params is TElGoogleDriveListParams))
				{
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				}

				ListParams = Params as TElGoogleDriveListParams;
			}

			try
			{
				// storagePageToken starts from the caller's token and drives the paging loop.
				storagePageToken = ListParams.PageToken;
				self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
				// With MaxResults 0, the loop keeps requesting pages and follows nextPageToken
				// until it comes back empty. With any other MaxResults, exactly one request is
				// made. Example: MaxResults 0 with responses whose tokens are "A", "B" and ""
				// makes three requests; MaxResults 50 makes one request with pageSize=50.
				do
				{
					url = "https://www.googleapis.com/drive/v3/files?";
					// A negative MaxResults adds no pageSize, yet it still means single-page mode,
					// because the loop test and the token handling check for non-zero.
					if (ListParams.MaxResults > 0)
					{
						url = url + "pageSize=" + SBStrUtils.__Global.IntToStr(ListParams.MaxResults) + "&";
					}

					if (!SBStrUtils.__Global.StringIsEmpty(storagePageToken))
					{
						url = url + "pageToken=" + SBEncoding.__Global.URLEncode(storagePageToken) + "&";
					}

					if (!SBStrUtils.__Global.StringIsEmpty(ListParams.Query))
					{
						url = url + "q=" + SBEncoding.__Global.URLEncode(ListParams.Query) + "&";
					}

					if (ListParams.IncludeTeamDriveItems)
					{
						url = url + "includeTeamDriveItems=true" + "&";
					}

					// A non-empty TeamDriveId narrows the listing with corpora=teamDrive and that
					// drive's ID.
					if (!SBStrUtils.__Global.StringIsEmpty(ListParams.TeamDriveId))
					{
						url = url + "corpora=teamDrive&teamDriveId=" + SBEncoding.__Global.URLEncode(ListParams.TeamDriveId) + "&";
					}

					// FUseTeamDrives is instance state, and its flag is added to every page
					// request.
					if (FUseTeamDrives)
					{
						url = url + "supportsTeamDrives=true" + "&";
					}

					if (!SBStrUtils.__Global.StringIsEmpty(ListParams.Fields))
					{
						url = url + "fields=" + SBEncoding.__Global.URLEncode(ListParams.Fields);
					}
					else
					{
						// An empty Fields falls back to the encoded "*".
						url = url + "fields=" + SBEncoding.__Global.URLEncode("*");
					}

					SBJSON.TElJsonObject respObject;
					int retCode = self.PerformGet(url, false, out respObject);
					if (retCode != 200)
					{
						self.RaiseServerError(retCode, ref respObject);
					}

					try
					{
						// In single-page mode, the next token is stored in
						// ListParams.FNextPageToken so the caller can pass it back later. In
						// fetch-all mode, it replaces storagePageToken for the next pass.
						if (ListParams.MaxResults != 0)
						{
							ListParams.FNextPageToken = respObject.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
						}
						else
						{
							storagePageToken = respObject.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
						}

						SBJSON.TElJsonArray arr = respObject.GetArrayIfExists("files");
						// A missing or empty "files" array leaves the loop even if a token was
						// returned; the finally still frees respObject, and DSFinishOperation
						// still runs.
						if (arr == null || arr.Length == 0 )
						{
							break;
						}

						for (int i = 0, last = arr.Length - 1; i <= last; i++)
						{
							// Array entries that are not objects, and objects CreateDataObject
							// can't map, are skipped silently.
							SBJSON.TElJsonObject infoObject = arr.GetObjectIfExists(i);
							if (infoObject != null)
							{
								TElGoogleDriveDataStorageObject Item = self.CreateDataObject(infoObject);
								if (Item != null)
								{
									try
									{
										Item.Load(infoObject, false);
										Item.AddToList(Objects);
									}
									catch (System.Exception E)
									{
										// When one item fails to load or to be added,
										// DefaultExceptionHandler decides what happens. A true
										// result rethrows and ends the listing; otherwise that
										// item is freed and the loop moves on to the next entry.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
										{
											throw;
										}

										object tmp = Item;
										SBUtils.__Global.FreeAndNil(ref tmp);
										Item = (TElGoogleDriveDataStorageObject)tmp;
									}

								}

							}

						}

					}
					finally
					{
						object tmp = respObject;
						SBUtils.__Global.FreeAndNil(ref tmp);
						respObject = (SBJSON.TElJsonObject)tmp;
					}

				}
				while (!(ListParams.MaxResults == 0 ? SBStrUtils.__Global.StringIsEmpty(storagePageToken) : true));
				// This is reached only when the loop ends normally or through the break above; an
				// exception skips it.
				self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
			}
			finally
			{
				// Only the default parameter object created above is freed here; a parameter
				// object supplied by the caller stays with the caller.
				if (Params == null)
				{
					object tmp = ListParams;
					SBUtils.__Global.FreeAndNil(ref tmp);
					ListParams = (TElGoogleDriveListParams)tmp;
				}

			}

		}

	}

}
