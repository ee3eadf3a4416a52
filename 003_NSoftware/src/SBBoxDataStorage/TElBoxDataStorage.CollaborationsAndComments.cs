/*
 * Wraps the Box REST endpoints for collaborations, comments and files as request helpers on the
 * data storage class. Three URL builders produce a base address with an optional id, an optional
 * sub-path and an optional fields filter. Their URLs always end in '?' or '&', so callers can
 * append further query pairs. Each operation logs its inputs to the global dumper when it is not
 * silent, builds the URL and sends it through PerformGet, PerformPost, PerformPut or
 * PerformDelete. Any status other than the expected 200, 201 or 204 goes to RaiseServerError.
 * Responses are either returned to the caller or, when a target object is given, loaded into it
 * and freed so that null is returned.
 */
using System;
using System.Text;
using System.Linq;

using SBUtils;
using SBJSON;
using SBConstants;
using SBStrUtils;
using SBUrlUtils;
using SBHTTPConnection;
using SBHTTPConnectionTypes;
using SBHTTPCommon;
using SBWebSocket;
using SBBoxDataStorageTypes;
using SBHTTPClient;
using SBDumper;
using SBDataStorage;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
    {
		protected internal string CollaborationComposeUrl(string CollaborationId, string Fields)
		{
			// Every dumper write is guarded by the same null and silent-level test, so with no
			// dumper or a silent one the method does no logging work.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", String.Concat("CollaborationId: ", CollaborationId));
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", String.Concat("Fields: ", Fields));
			}
			StringBuilder url = new StringBuilder("https://api.box.com/2.0/collaborations");
			if (!SBStrUtils.__Global.StringIsEmpty(CollaborationId))
			{
				url.Append('/');
				url.Append(CollaborationId);
			}
			// The '?' is appended even when no parameter follows, so a URL without fields still
			// ends in '?'.
			url.Append('?');
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url.Append("fields");
				url.Append('=');
				// Fields is encoded as one value, so a comma-separated list stays a single query
				// parameter.
				url.Append(SBEncoding.__Global.URLEncode(Fields));
				url.Append('&');
			}
			// The text is read out of the builder before the builder reference is handed to
			// FreeAndNil; only the returned string is used afterwards.
			string r = url.ToString();
			object tmp = url;
			SBUtils.__Global.FreeAndNil(ref tmp);
			if((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationComposeUrl", String.Concat("Result: ", r));
			}
			return r;
		}
		
		/// <summary>
		/// Creates a collaboration by POSTing Props as the body to the collection URL with a notify
		/// flag in the query, expecting status 201. The parsed response is returned and the caller
		/// takes it over. Props is not freed here and stays with the caller.
		/// </summary>
		protected internal TElJsonObject CollaborationCreate(TElJsonObject Props, bool Notify, string Fields)
		{
			TElJsonObject resObj;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				if (Props != null)
                {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", String.Concat("Props: ", Props.Text));
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", String.Concat("Notify: ", SBUtils.__Global.SBBoolToStr(Notify)));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", String.Concat("Fields: ", Fields));
			}
			// An empty id keeps the URL at the collection level, where a new collaboration is
			// posted.
			string url = CollaborationComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
			var urlBuilder = new StringBuilder(url);
			urlBuilder.Append("notify");
			urlBuilder.Append('=');
			if (Notify)
			{
				urlBuilder.Append("true");
			}
			else
			{
				urlBuilder.Append("false");
			}
			url = urlBuilder.ToString();
			object tmp = urlBuilder;
			SBUtils.__Global.FreeAndNil(ref tmp);
			// The second argument is an empty string, whereas the update and delete calls pass the
			// caller's ETag in that position.
			var code = PerformPost(url, SBStrUtils.__Global.EmptyString, Props, false, out resObj);
			// Only 201 counts as success. Any other code, including 200, is passed to
			// RaiseServerError together with the parsed response by reference.
			if (code != 201)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			// The result is logged only when a response object exists.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}
		
		/// <summary>
		/// Deletes one collaboration, sending ETag with the DELETE and treating 204 as the only
		/// success. Nothing is returned. An empty CollaborationId is not rejected here, and the URL
		/// then stops at the collection path.
		/// </summary>
		protected internal void CollaborationDelete(string CollaborationId, string ETag)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationDelete", String.Concat("CollaborationId: ", CollaborationId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationDelete", String.Concat("ETag: ", ETag));
			}
			string url = CollaborationComposeUrl(CollaborationId, SBStrUtils.__Global.EmptyString);
			TElJsonObject resObj;
            var code = PerformDelete(url, ETag, true, out resObj);
			if (code != 204)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			// A 204 reply carries no body the caller needs, so the response object is freed rather
			// than returned.
			object tmp = resObj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			resObj = null;
		}
		
		/// <summary>
		/// Reads one collaboration with GET, expecting 200, and has two result modes. With Obj
		/// null, the parsed JSON is returned and the caller owns it. With Obj given, the JSON is
		/// loaded into Obj, then freed, and null is returned, so callers get one or the other,
		/// never both.
		/// </summary>
		protected internal TElJsonObject CollaborationGet(string CollaborationId, string ETag, string Fields, TElBoxCollaboration Obj)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", String.Concat("CollaborationId: ", CollaborationId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", String.Concat("ETag: ", ETag));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", String.Concat("Fields: ", Fields));
				if (Obj != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", String.Concat("Obj ID: ", Obj.ID));
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "Obj: NULL");
				}
			}
			string url = CollaborationComposeUrl(CollaborationId, Fields);
			TElJsonObject resObj;
            // The GET is sent with an empty string in the position where the update and delete
            // calls pass their ETag.
            var code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			// Load runs inside try/finally so the response is freed even if Load throws. Setting
			// resObj to null afterwards also skips the result log below and makes the method
			// return null.
			if (Obj != null)
			{
				try
				{
					Obj.Load(resObj, true);
				}
				finally
				{
					object tmp = resObj;
					SBUtils.__Global.FreeAndNil(ref tmp);
					resObj = null;
				}
			}
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}
		
		/// <summary>
		/// Lists collaborations through GET on the bare collections URL with an optional fields
		/// filter. The parsed response is returned for the caller to own, and only 200 is treated
		/// as success.
		/// </summary>
		protected internal TElJsonObject CollaborationList(string Fields)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", String.Concat("Fields: ", Fields));
			}
			string url = CollaborationComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
			TElJsonObject resObj;
            var code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		/// <summary>
		/// Lists the collaborations of one folder. The URL comes from FolderComposeUrl with
		/// "/collaborations" as its sub-path, so the request targets that folder rather than the
		/// top-level collaborations endpoint. Status and result handling match the overload above.
		/// </summary>
		protected internal TElJsonObject CollaborationList(string FolderId, string Fields)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", String.Concat("FolderId: ", FolderId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", String.Concat("Fields: ", Fields));
			}
			string url = FolderComposeUrl(FolderId, "/collaborations", Fields);
			TElJsonObject resObj;
            var code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		/// <summary>
		/// Updates a collaboration by PUTting Changes with the caller's ETag, expecting 200. Result
		/// handling is the same as in CollaborationGet: the response is returned when Obj is null,
		/// and otherwise loaded into Obj, freed and replaced by null. Changes is not freed here and
		/// stays with the caller.
		/// </summary>
		protected internal TElJsonObject CollaborationUpdate(string CollaborationId, string ETag, string Fields, TElJsonObject Changes, TElBoxCollaboration Obj)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("CollaborationId: ", CollaborationId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("ETag: ", ETag));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("Fields: ", Fields));
				if (Changes != null)
                {
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("Changes: ", Changes.Text));
				}
				if (Obj != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("Obj ID: ", Obj.ID));
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Obj: NULL");
				}
			}
			string url = CollaborationComposeUrl(CollaborationId, Fields);
			TElJsonObject resObj;
            // ETag is forwarded here, unlike the GET in CollaborationGet, which passes an empty
            // string in this position.
            var code = PerformPut(url, ETag, Changes, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			if (Obj != null)
			{
				try
				{
					Obj.Load(resObj, true);
				}
				finally
				{
					object tmp = resObj;
					SBUtils.__Global.FreeAndNil(ref tmp);
					resObj = null;
				}
			}
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		protected internal string CommentComposeUrl(string CommentId, string Fields)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", String.Concat("CommentId: ", CommentId));
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", String.Concat("Fields: ", Fields));
			}
			StringBuilder url = new StringBuilder("https://api.box.com/2.0/comments");
			if (!SBStrUtils.__Global.StringIsEmpty(CommentId))
			{
				url.Append('/');
				url.Append(CommentId);
			}
			url.Append('?');
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url.Append("fields");
				url.Append('=');
				url.Append(SBEncoding.__Global.URLEncode(Fields));
				url.Append('&');
			}
			string r = url.ToString();
			object tmp = url;
			SBUtils.__Global.FreeAndNil(ref tmp);
			if((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", String.Concat("Result: ", r));
			}
			return r;
		}
		
		/// <summary>
		/// Posts a new comment and returns the created comment's JSON, expecting 201. Reply selects
		/// what OwnerId names: true builds an item of type "comment", so the text is attached to
		/// that comment, and false builds an item of type "file". The body has the form
		/// {"item":{"id":OwnerId,"type":...},"message":Message}.
		/// </summary>
		protected internal TElJsonObject CommentAdd(string OwnerId, string Message, bool Reply)
		{
			TElJsonObject resObj, reqObj;
			
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", String.Concat("OwnerId: ", OwnerId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", String.Concat("Message: ", Message));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", String.Concat("Reply: ", SBUtils.__Global.SBBoolToStr(Reply)));
			}
			// A fixed field list is requested, so the returned JSON asks for these properties;
			// CommentAdd takes no Fields argument of its own.
			string url = CommentComposeUrl(SBStrUtils.__Global.EmptyString, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message");
			reqObj = new TElJsonObject();
			try
			{
				// item is attached to reqObj under "item" before its values are set and is not
				// freed separately here.
				TElJsonObject item = new TElJsonObject();
				reqObj["item"] = item;
				item.SetStringValue("id", OwnerId);
				if (Reply)
				{
					item.SetStringValue("type", "comment");
				}
				else
				{
					item.SetStringValue("type", "file");
				}
				reqObj.SetStringValue("message", Message);
                var code = PerformPost(url, SBStrUtils.__Global.EmptyString, reqObj, false, out resObj);
				if (code != 201)
				{
					RaiseServerError(code, ref resObj);
				}
			}
			finally
			{
				// The request body and the URL are released in finally, so they are cleaned up
				// whether the POST succeeds, returns an unexpected code or throws.
				object tmp = reqObj;
				SBUtils.__Global.FreeAndNil(ref tmp);
				reqObj = null;
				SBUtils.__Global.ReleaseString(ref url);
			}
			// resObj is assigned through the out argument inside try, so it is set by the time it
			// is checked here.
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		/// <summary>
		/// Deletes a comment the same way CollaborationDelete deletes a collaboration. ETag goes
		/// with the DELETE, 204 is the only success, and the response object is freed instead of
		/// being returned. An empty CommentId is not checked.
		/// </summary>
		protected internal void CommentDelete(string CommentId, string ETag)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentDelete", String.Concat("CommentId: ", CommentId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentDelete", String.Concat("ETag: ", ETag));
			}
			string url = CommentComposeUrl(CommentId, SBStrUtils.__Global.EmptyString);
			TElJsonObject resObj;
            var code = PerformDelete(url, ETag, true, out resObj);
			if (code != 204)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			object tmp = resObj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			resObj = null;
		}
		
		/// <summary>
		/// Reads one comment by GET with optional fields, expecting 200. As in CollaborationGet, a
		/// non-null Obj receives the data through Load, and the method then frees the response and
		/// returns null. A null Obj makes the method return the parsed JSON for the caller to own.
		/// </summary>
		protected internal TElJsonObject CommentGet(string CommentId, string ETag, string Fields, TElBoxComment Obj)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", String.Concat("CommentId: ", CommentId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", String.Concat("ETag: ", ETag));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", String.Concat("Fields: ", Fields));
				if (Obj != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", String.Concat("Obj ID: ", Obj.ID));
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "Obj: NULL");
				}
			}
			string url = CommentComposeUrl(CommentId, Fields);
			TElJsonObject resObj;
            var code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			if (Obj != null)
			{
				try
				{
					Obj.Load(resObj, true);
				}
				finally
				{
					object tmp = resObj;
					SBUtils.__Global.FreeAndNil(ref tmp);
					resObj = null;
				}
			}
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		/// <summary>
		/// Shorthand for the two-argument overload with an empty Fields, so the request URL carries
		/// no fields parameter.
		/// </summary>
		protected internal TElJsonObject CommentList(string FileId)
        {
            TElJsonObject result = this.CommentList(FileId, SBStrUtils.__Global.EmptyString);
			return result;
        }

		protected internal TElJsonObject CommentList(string FileId, string Fields)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", String.Concat("FileId: ", FileId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", String.Concat("Fields: ", Fields));
			}
			string url = FileComposeUrl(FileId, "/comments", Fields, false);
			TElJsonObject resObj;
            var code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out resObj);
			if (code != 200)
			{
				RaiseServerError(code, ref resObj);
			}
			SBUtils.__Global.ReleaseString(ref url);
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		/// <summary>
		/// Replaces the text of an existing comment by PUTting {"message": Text} with the caller's
		/// ETag, expecting 200. The request body is freed in finally. The response then follows the
		/// same Obj rule as CommentGet: returned when Obj is null, and otherwise loaded into Obj,
		/// freed and replaced by null.
		/// </summary>
		protected internal TElJsonObject CommentUpdate(string CommendId, string ETag, string Fields, string Text, TElBoxComment Obj)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("CommendId: ", CommendId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("ETag: ", ETag));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("Fields: ", Fields));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("Text: ", Text));
				if (Obj != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("Obj ID: ", Obj.ID));
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Obj: NULL");
				}
			}
			string url = CommentComposeUrl(CommendId, Fields);
			TElJsonObject resObj;
			TElJsonObject reqObj;
			reqObj = new TElJsonObject();
			try
			{
				// Only the message property is sent, so this update changes nothing else on the
				// comment.
				reqObj.SetStringValue("message", Text);
                var code = PerformPut(url, ETag, reqObj, false, out resObj);
				if (code != 200)
				{
					RaiseServerError(code, ref resObj);
				}
			}
			finally
			{
				object tmp = reqObj;
				SBUtils.__Global.FreeAndNil(ref tmp);
				reqObj = null;
				SBUtils.__Global.ReleaseString(ref url);
			}
			if (Obj != null)
			{
				try
				{
					Obj.Load(resObj, true);
				}
				finally
				{
					object tmp = resObj;
					SBUtils.__Global.FreeAndNil(ref tmp);
					resObj = null;
				}
			}
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent) && resObj != null)
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", String.Concat("Result: ", resObj.Text));
			}
			return resObj;
		}

		protected internal string FileComposeUrl(string FileId, string AdditionalPath, string Fields, bool isUpload)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", String.Concat("FileId: ", FileId));
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", String.Concat("AdditionalPath: ", AdditionalPath));
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", String.Concat("Fields: ", Fields));
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", String.Concat("isUpload: ", SBUtils.__Global.SBBoolToStr(isUpload)));
			}
			StringBuilder url;
			if (isUpload)
			{
				url = new StringBuilder("https://upload.box.com/api/2.0/files");
			}
			else
			{
				url = new StringBuilder("https://api.box.com/2.0/files");
			}
			if (!SBStrUtils.__Global.StringIsEmpty(FileId))
			{
				url.Append('/');
				url.Append(FileId);
			}
			// AdditionalPath is appended without a separator, so it must carry its own leading
			// '/', as "/comments" does in CommentList.
			if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
			{
				url.Append(AdditionalPath);
			}
			url.Append('?');
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				url.Append("fields");
				url.Append('=');
				url.Append(SBEncoding.__Global.URLEncode(Fields));
				url.Append('&');
			}
			string r = url.ToString();
			object tmp = url;
			SBUtils.__Global.FreeAndNil(ref tmp);
			if((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", String.Concat("Result: ", r));
			}
			return r;
		}

		/// <summary>
		/// Copies a file by delegating to ObjectCopy with the same arguments and false as the final
		/// flag. The result and its ownership are whatever ObjectCopy returns.
		/// </summary>
		protected internal TElJsonObject FileCopy(string FileId, string ETag, string NewParentId, string NewName, string Fields)
		{
			return ObjectCopy(FileId, ETag, NewParentId, NewName, Fields, false);
		}

		protected internal void FileDelete(string FileId, string ETag)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlSilent))
            {
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileDelete", String.Concat("FileId: ", FileId));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileDelete", String.Concat("ETag: ", ETag));
			}
			// An empty FileId is refused with error 129030 before any request is built, so this
			// method never sends a DELETE to the bare files collection URL.
			if (SBStrUtils.__Global.StringIsEmpty(FileId))
			{
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			string url = FileComposeUrl(FileId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false);
			TElJsonObject resObj;
            var code = PerformDelete(url, ETag, true, out resObj);
			// Here the URL is released before the status check. The order has no effect on the
			// result because url is not used again.
			SBUtils.__Global.ReleaseString(ref url);
			if (code != 204)
			{
				RaiseServerError(code, ref resObj);
			}
			// As in the other delete methods, the response object is freed and nothing is
			// returned.
			object tmp = resObj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			resObj = null;
		}

		/// <summary>
		/// Reads a file through ObjectGet, passing false for the flag before Trashed and forwarding
		/// Trashed and Obj, so the result and its ownership follow ObjectGet.
		/// </summary>
		protected internal TElJsonObject FileGet(string FileId, string ETag, string Fields, bool Trashed, TElBoxDataStorageObject Obj)
		{
			return ObjectGet(FileId, ETag, Fields, false, Trashed, Obj);
		}		
    }
}
