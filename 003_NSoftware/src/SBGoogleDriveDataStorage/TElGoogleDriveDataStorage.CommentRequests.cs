/*
 * Builds Google Drive v3 REST URLs and sends the requests for account information and for the
 * comments on a file, using the class's PerformGet, PerformPost, PerformPatch and PerformDelete
 * helpers. Every comment URL starts from FileComposeUrl, which always ends the query with "&", so
 * callers append further "name=value" pairs directly. Each request method compares the HTTP status
 * with the one it expects (200, or 204 for a delete) and passes any other status to
 * RaiseServerError. When a caller supplies a target object, the parsed JSON reply is loaded into
 * it, freed, and null is returned; otherwise the caller receives the reply object itself.
 * Diagnostic output is written only when a global dumper exists and its level is not ddlNone.
 */
namespace SBGoogleDriveDataStorage
{
	using SBJSON;
	using System;
	using SBDataStorage;
	using SBHTTPSClient;
	using System.IO;
		
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Sends Info as JSON metadata plus Data as a second part in one multipart/related POST,
		/// and returns the HTTP status. Response is set to the parsed reply, or stays null when the
		/// reply is empty and AllowEmptyResponse is true. An empty reply with AllowEmptyResponse
		/// false raises error 129069 instead.
		/// </summary>
		protected internal int PerformPost(string Url, TElJsonObject Info, byte[] Data, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Url: " + Url);

				if (Info is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Info: " + Info.Text);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", Data, 0, Data is object ? Data.Length : 0);

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
			}

			CheckTransport();
			Response = null;
			// The output stream is emptied before the request, because the size test after the
			// post reads this same stream to decide whether the server sent anything back.
			SBStreams.__Global.StreamClear(FHttpOutput);

			var RequestStream = new MemoryStream();
			int Result;
			string Boundary, ContentType;

			try
			{
				// The boundary comes from a fresh GUID, keeping Length - 2 characters from index
				// 1, so it is two characters shorter than the GUID string and differs on every
				// call.
				Boundary = SBUtils.__Global.GenerateGUID();
				Boundary = SBStrUtils.__Global.StringSubstring(Boundary, 1, ((Boundary is object) ? (Boundary.Length) : (0)) - 2);
				// An empty line comes before the first delimiter. The metadata part follows, with
				// a JSON content type and then a blank line that separates its header from the
				// JSON text.
				SBStreams.__Global.StreamWriteLn(RequestStream, SBStrUtils.__Global.EmptyString);
				SBStreams.__Global.StreamWriteLn(RequestStream, "--" + Boundary);
				SBStreams.__Global.StreamWriteLn(RequestStream, "Content-Type: application/json; charset=utf-8");
				SBStreams.__Global.StreamWriteLn(RequestStream, SBStrUtils.__Global.EmptyString);
				Info.Write(RequestStream);
				SBStreams.__Global.StreamWriteLn(RequestStream, SBStrUtils.__Global.EmptyString);
				SBStreams.__Global.StreamWriteLn(RequestStream, "--" + Boundary);
				// The second part's content type is taken from the metadata's "mimeType" value.
				// When that value is missing or empty, the part is labelled
				// application/octet-stream.
				ContentType = Info.GetStringValue("mimeType", SBStrUtils.__Global.EmptyString);

				if (SBStrUtils.__Global.StringIsEmpty(ContentType))
				{
					ContentType = "application/octet-stream";
				}

				SBStreams.__Global.StreamWriteLn(RequestStream, "Content-Type: " + ContentType);
				SBStreams.__Global.StreamWriteLn(RequestStream, SBStrUtils.__Global.EmptyString);
				// A null Data writes zero bytes, which leaves an empty media part between the
				// delimiters. The final delimiter carries the trailing "--" that closes the
				// multipart body.
				SBStreams.__Global.StreamWrite(RequestStream, Data, 0, Data is object ? Data.Length : 0);
				SBStreams.__Global.StreamWriteLn(RequestStream, SBStrUtils.__Global.EmptyString);
				SBStreams.__Global.StreamWriteLn(RequestStream, "--" + Boundary + "--");
				// The stream is rewound so that Post sends the body from its first byte instead of
				// from the end, where the writes left it.
				SBStreams.__Global.SetStreamPosition(RequestStream, 0);

				// The boundary is quoted in the request's Content-Type header, and it must match
				// the delimiters written into the body above.
				this.FHttpClient.RequestParameters.ContentType = "multipart/related; boundary=\"" + Boundary + "\"";

				Result = this.FHttpClient.Post(Url, RequestStream, false);
			}
			finally
			{
				// ContentType and IfMatch live on the shared HTTP client, so they are reset here
				// even if Post throws. This stops values used for this request from carrying over
				// into the next request. The request stream is also released on every path.
				this.FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
				this.FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
				object Temp = RequestStream;
				SBUtils.__Global.FreeAndNil(ref Temp);
				RequestStream = null;
			}

			// The emptiness check happens after the finally block, so the client headers have
			// already been reset whichever branch is taken.
			if (SBStreams.__Global.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return Result;
				}
				else
				{
					throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Response: " + Response.Text);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Result: " + SBStrUtils.__Global.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Fetches the Drive "about" resource with the requested fields, using "*" when none are
		/// given. If Info is supplied and a reply was parsed, the reply is loaded into Info, freed,
		/// and null is returned; otherwise the caller owns the returned JSON object.
		/// </summary>
		protected internal TElJsonObject AboutGet(string Fields, TElGoogleDriveAccountInfo Info)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Fields: " + Fields);

				if (Info is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info Name: " + Info.Name);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info PermissionID: " + Info.PermissionID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaLimit: " + SBStrUtils.__Global.IntToStr(Info.QuotaLimit));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsage: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsage));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsageInDrive: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsageInDrive));
				}
			}

			var Url = "https://www.googleapis.com/drive/v3/about";

			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				Url = Url + "?fields=" + SBEncoding.__Global.URLEncode(Fields);
			}
			else
			{
				// This "*" is appended without URL encoding, unlike the default fields value that
				// FileComposeUrl builds.
				Url = Url + "?fields=" + "*";
			}

			var Result = this.PerformGet(Url, false, out TElJsonObject Response);

			// A server error is raised for any non-200 status, whether or not the reply body
			// parsed.
			if (Result != 200)
			{
				this.RaiseServerError(Result, ref Response);
			}

			// A non-null Info is only filled when a reply object exists. With Info supplied and no
			// reply, the method returns null and Info is left unchanged.
			if (Info is object && Response is object)
			{
				// The finally block frees the reply even if Load throws, because once the data has
				// gone into Info nothing else refers to the reply.
				try
				{
					Info.Load(Response, true);
				}
				finally
				{
					object Temp = Response;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Response = null;
				}
			}

			// After Info has consumed the reply, Response is null, so only the account fields are
			// dumped here and not the raw JSON.
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Result: " + Response.Text);
				}

				if (Info is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info Name: " + Info.Name);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info PermissionID: " + Info.PermissionID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaLimit: " + SBStrUtils.__Global.IntToStr(Info.QuotaLimit));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsage: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsage));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsageInDrive: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsageInDrive));
				}
			}

			return Response;
		}

		protected internal string CommentComposeUrl(string FileID, string CommentID, string AdditionalPath, string Fields)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "Fields: " + Fields);
			}

			// CommentID is URL-encoded but AdditionalPath is appended as it is, so any reserved
			// characters in AdditionalPath must already be encoded by the caller. An empty
			// CommentID leaves the path ending in "/comments/".
			var Result = this.FileComposeUrl(FileID, "/comments/" + SBEncoding.__Global.URLEncode(CommentID) + AdditionalPath, Fields);

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "Result: " + Result);
			}

			return Result;
		}

		/// <summary>
		/// Deletes one comment. Only status 204 counts as success, and the empty reply that a 204
		/// normally carries is accepted.
		/// </summary>
		protected internal void CommentDelete(string FileID, string CommentID)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentDelete", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentDelete", "CommentID: " + CommentID);
			}

			// Empty fields make FileComposeUrl add fields=* here as well, even though a delete
			// returns no body.
			var Url = this.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			var Result = this.PerformDelete(Url, true, out TElJsonObject Response);

			if (Result != 204)
			{
				this.RaiseServerError(Result, ref Response);
			}

			SBUtils.__Global.ReleaseString(ref Url);
		}

		/// <summary>
		/// Reads one comment. With Obj supplied, the reply is loaded into Obj, freed, and null is
		/// returned; otherwise the reply is returned to the caller.
		/// </summary>
		protected internal TElJsonObject CommentGet(string FileID, string CommentID, bool IncludeDeleted, string Fields, TElGoogleDriveComment Obj)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "Fields: " + Fields);
			}

			var Url = this.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, Fields);

			if (IncludeDeleted)
			{
				// The URL already ends with "&" from FileComposeUrl, so the flag is appended
				// directly. No "&" follows it because it is the last parameter.
				Url = Url + "includeDeleted=" + "true";
			}

			var Result = this.PerformGet(Url, false, out TElJsonObject Response);

			if (Result != 200)
			{
				this.RaiseServerError(Result, ref Response);
			}

			if (Obj is object)
			{
				try
				{
					// Unlike the other loaders in this file, this one passes false as the second
					// argument to Load.
					Obj.Load(Response, false);
				}
				finally
				{
					object Temp = Response;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Response = null;
				}
			}

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "Result: " + Response.Text);
				}
			}

			return Response;
		}

		/// <summary>
		/// Creates a comment on the file by POSTing a JSON body that holds only "kind" and
		/// "content". The parsed reply is returned for the caller to own.
		/// </summary>
		protected internal TElJsonObject CommentInsert(string FileID, string Content, string Fields)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Content: " + Content);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Fields: " + Fields);
			}

			var Url = this.FileComposeUrl(FileID, "/comments", Fields);
			var Value = new TElJsonObject();

			TElJsonObject Response;
			int Result;

			try
			{
				Value.SetStringValue("kind", "drive#comment");
				Value.SetStringValue("content", Content);
				// PerformPost always sends a two-part body. Here Value has no "mimeType", so the
				// second part is labelled application/octet-stream and carries zero bytes, because
				// the data argument is false, which the compiler converts to null.
				Result = this.PerformPost(Url, Value, false, out Response);

				if (Result != 200)
				{
					this.RaiseServerError(Result, ref Response);
				}
			}
			finally
			{
				// The request JSON is freed even when the post or the error handling throws,
				// because PerformPost only reads it.
				object Temp = Value;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Value = null;
			}

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Result: " + Response.Text);
				}
			}

			return Response;
		}

		/// <summary>
		/// Lists the comments on a file. Each optional filter is added only when it carries a
		/// value, and every pair ends with "&amp;". The reply, which presumably holds the comments
		/// and any next-page token, is returned to the caller.
		/// </summary>
		protected internal TElJsonObject CommentList(string FileID, bool IncludeDeleted, DateTime UpdatedAfter, int MaxResults, string PageToken, string Fields)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "UpdatedAfter: " + SBUtils.__Global.DateTimeToString(UpdatedAfter));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "PageToken: " + PageToken);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "Fields: " + Fields);
			}

			var Url = this.FileComposeUrl(FileID, "/comments", Fields);

			// For example, IncludeDeleted true, MaxResults 20, and an empty date and token give
			// ".../files/abc/comments?fields=<encoded *>&includeDeleted=true&pageSize=20&",
			// including the trailing "&".
			if (IncludeDeleted)
			{
				Url = Url + "includeDeleted=true" + "&";
			}

			// An empty DateTime means "no lower bound". Any other value is sent as
			// startModifiedTime in RFC 3339 form, with false passed as DateTimeToRFC3339's second
			// argument.
			if (!SBUtils.__Global.IsEmptyDateTime(UpdatedAfter))
			{
				Url = Url + "startModifiedTime=" + SBUtils.__Global.DateTimeToRFC3339(UpdatedAfter, false) + "&";
			}

			// Zero leaves the page size to the server. Any other value, including a negative one,
			// is sent unchanged.
			if (MaxResults != 0)
			{
				Url = Url + "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
			}

			// The page token is URL-encoded because it is an opaque string from an earlier reply
			// and may contain reserved characters.
			if (!SBStrUtils.__Global.StringIsEmpty(PageToken))
			{
				Url = Url + "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
			}

			var Result = this.PerformGet(Url, false, out TElJsonObject Response);

			if (Result != 200)
			{
				this.RaiseServerError(Result, ref Response);
			}

			SBUtils.__Global.ReleaseString(ref Url);

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "Result: " + Response.Text);
				}
			}

			return Response;
		}

		/// <summary>
		/// Changes a comment's text with a PATCH whose JSON body holds only "content". With Comment
		/// supplied, the reply is loaded into Comment, freed, and null is returned; otherwise the
		/// caller owns the reply.
		/// </summary>
		protected internal TElJsonObject CommentUpdate(string FileID, string CommentID, string NewContent, string Fields, TElGoogleDriveComment Comment)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "NewContent: " + NewContent);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "Fields: " + Fields);
			}

			var Url = this.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, Fields);
			var Json = new TElJsonObject();

			TElJsonObject Response;
			int Result;

			try
			{
				Json.SetStringValue("content", NewContent);
				Result = this.PerformPatch(Url, Json, false, out Response);

				if (Result != 200)
				{
					this.RaiseServerError(Result, ref Response);
				}
			}
			finally
			{
				// The request body is freed in this inner finally block before the reply is
				// loaded, so it is released even when the PATCH fails or RaiseServerError throws.
				object Temp = Json;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Json = null;
			}

			if (Comment is object)
			{
				// The reply is freed even if Load throws, because Comment is the only intended
				// consumer once it has been passed in.
				try
				{
					Comment.Load(Response, true);
				}
				finally
				{
					object Temp = Response;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Response = null;
				}
			}

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Response is object)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "Result: " + Response.Text);
				}
			}

			return Response;
		}

		/// <summary>
		/// Builds a Drive v3 file URL and always ends its query with "&amp;", so callers can append
		/// parameters without checking for "?". For example, FileID "abc", AdditionalPath
		/// "/comments" and Fields "id" give ".../files/abc/comments?fields=id&amp;".
		/// </summary>
		protected internal string FileComposeUrl(string FileID, string AdditionalPath, string Fields)
		{
			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "Fields: " + Fields);
			}

			string Url;

			// An empty FileID addresses "files/root" rather than producing a URL with no file
			// segment.
			if (SBStrUtils.__Global.StringIsEmpty(FileID))
			{
				Url = "https://www.googleapis.com/drive/v3/files/root";
			}
			else
			{
				Url = "https://www.googleapis.com/drive/v3/files/" + SBEncoding.__Global.URLEncode(FileID);
			}

			if (SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
			{
				Url = Url + "?";
			}
			else
			{
				// AdditionalPath is inserted before "?" without encoding, so it must begin with
				// "/" and be encoded already.
				Url = Url + AdditionalPath + "?";
			}

			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				Url = Url + "fields=" + SBEncoding.__Global.URLEncode(Fields) + "&";
			}
			else
			{
				// With no Fields given, the URL asks for every field using the encoded form of
				// "*". This keeps every request built from this method asking for an explicit
				// field list.
				Url = Url + "fields=" + SBEncoding.__Global.URLEncode("*") + "&";
			}

			if ((SBDumper.__Global.Dumper is object) && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "Result: " + Url);
			}

			return Url;
		}
	}
}
