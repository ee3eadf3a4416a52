using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBDataStorage;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBJSON;
using SBStringList;

namespace SBBackBlazeDataStorage
{
	/// <summary>
	/// B2 storage (native API v1). Each call authorizes the account first when no token is held
	/// (b2_authorize_account with Basic ApplicationKeyId:ApplicationKey), then sends the API call to
	/// the apiUrl/downloadUrl the authorization returned. Security metadata rides embedded in the
	/// object body (the protected-object layout of the base class), so the storage keeps no
	/// metadata of its own.
	/// </summary>
	public class TElBackBlazeDataStorage : TElCustomDataStorage
	{
		protected internal TElHTTPSClient FHTTPClient;
		protected internal string FApplicationKeyId = "";
		protected internal string FApplicationKey = "";
		protected internal string FAccountId = "";
		protected internal string FAuthorizationToken = "";
		protected internal string FApiUrl = "";
		protected internal string FDownloadUrl = "";

		public TElBackBlazeDataStorage() : base()
		{
			SetEmbeddedMetadataMode(true);
		}

		public TElHTTPSClient HTTPClient
		{
			get { return FHTTPClient; }
			set { FHTTPClient = value; }
		}

		public string ApplicationKeyId
		{
			get { return FApplicationKeyId; }
			set { FApplicationKeyId = value; FAuthorizationToken = ""; }
		}

		public string ApplicationKey
		{
			get { return FApplicationKey; }
			set { FApplicationKey = value; FAuthorizationToken = ""; }
		}

		public string AccountId
		{
			get { return FAccountId; }
		}

		protected internal void CheckTransport()
		{
			if (FHTTPClient == null)
				throw new EElBackBlazeDataStorageError(129028, __Global.SHTTPClientNotFound);
		}

		/// <summary>
		/// Throws EElBackBlazeServerError for a status other than 200/206: with the JSON error body
		/// (code, message) when the reply holds one, else with status and reason only.
		/// </summary>
		protected internal static void CheckReply(int Status, string Reason, byte[] Body)
		{
			if (Status == 200 || Status == 206)
				return;
			TElJsonEntity Err = null;
			if (Body != null && Body.Length > 0)
			{
				try { Err = TElJsonEntity.Read(Body); }
				catch (Exception) { Err = null; }
			}
			if (Err is TElJsonObject)
				throw new EElBackBlazeServerError(Status, Reason, Err);
			throw new EElBackBlazeServerError(Status, Reason);
		}

		/// <summary>
		/// One request on the HTTP client; the reply body goes to Output (a buffer when null) and
		/// is returned when buffered. The headers set here are removed again afterwards.
		/// </summary>
		protected internal byte[] DoRequest(string Method, string Url, string[] Headers, string ContentType, Stream Content, Stream Output, ref int Status)
		{
			CheckTransport();
			MemoryStream Buffer = (Output == null) ? new MemoryStream() : null;
			TElStringList Custom = FHTTPClient.RequestParameters.CustomHeaders;
			int First = Custom.Count;
			Stream OldOutput = FHTTPClient.OutputStream;
			string OldType = FHTTPClient.RequestParameters.ContentType;
			try
			{
				foreach (string H in Headers)
					Custom.Add(H);
				FHTTPClient.RequestParameters.ContentType = ContentType;
				FHTTPClient.OutputStream = (Output != null) ? Output : Buffer;
				if (Method == "POST")
					Status = FHTTPClient.Post(Url, Content, false);
				else
					Status = FHTTPClient.Get(Url);
			}
			finally
			{
				while (Custom.Count > First)
					Custom.RemoveAt(Custom.Count - 1);
				FHTTPClient.RequestParameters.ContentType = OldType;
				FHTTPClient.OutputStream = OldOutput;
			}
			return (Buffer != null) ? Buffer.ToArray() : null;
		}

		/// <summary>
		/// b2_authorize_account; keeps the account id, token and the API/download URLs.
		/// </summary>
		public void Authorize()
		{
			string Basic = Convert.ToBase64String(Encoding.UTF8.GetBytes(FApplicationKeyId + ":" + FApplicationKey));
			int Status = 0;
			byte[] Body = DoRequest("GET", __Global.BackBlazeAuthorizeAccount, new string[] { __Global.CAuthorization + ": Basic " + Basic }, "", null, null, ref Status);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
			TElJsonObject Obj = ParseObject(Body);
			FAccountId = Obj.GetStringValue(__Global.CAccountId, "");
			FAuthorizationToken = Obj.GetStringValue(__Global.CAuthorizationToken, "");
			FApiUrl = Obj.GetStringValue(__Global.CApiUrl, "");
			FDownloadUrl = Obj.GetStringValue(__Global.CDownloadUrl, "");
		}

		protected internal void CheckAuthorized()
		{
			CheckTransport();
			if (FAuthorizationToken == null || FAuthorizationToken.Length == 0)
				Authorize();
		}

		protected internal static TElJsonObject ParseObject(byte[] Body)
		{
			if (Body == null || Body.Length == 0)
				throw new EElBackBlazeDataStorageError(129029, __Global.SUnexpectedEmptyResponse);
			TElJsonObject Obj = TElJsonEntity.Read(Body) as TElJsonObject;
			if (Obj == null)
				throw new EElBackBlazeDataStorageError(129029, __Global.SUnexpectedEmptyResponse);
			return Obj;
		}

		/// <summary>
		/// POSTs a JSON request to an API call (apiUrl + path) and returns the status and body.
		/// </summary>
		protected internal byte[] ApiCall(string Path, TElJsonObject Request, ref int Status)
		{
			CheckAuthorized();
			MemoryStream Content = new MemoryStream(Encoding.UTF8.GetBytes(Request.Write()));
			return DoRequest("POST", FApiUrl + Path, new string[] { __Global.CAuthorization + ": " + FAuthorizationToken }, __Global.CApplicationJson, Content, null, ref Status);
		}

		protected internal TElJsonObject ApiCallChecked(string Path, TElJsonObject Request)
		{
			int Status = 0;
			byte[] Body = ApiCall(Path, Request, ref Status);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
			return ParseObject(Body);
		}

		/// <summary>
		/// B2 file names travel percent-encoded (UTF-8), with "/" left as it is.
		/// </summary>
		protected internal static string EncodeFileName(string Name)
		{
			return Uri.EscapeDataString(Name).Replace("%2F", "/");
		}

		public void DeleteObject(string FileName, string FileId)
		{
			TElJsonObject Req = new TElJsonObject();
			Req.SetStringValue("fileName", FileName);
			Req.SetStringValue("fileId", FileId);
			ApiCallChecked(__Global.BackBlazeDeleteFileVersion, Req);
		}

		/// <summary>
		/// b2_get_file_info on the object's file id; 404 or a "not_found" code mean false.
		/// </summary>
		public bool ObjectExists(TElBackBlazeDataStorageObject Obj)
		{
			TElJsonObject Req = new TElJsonObject();
			Req.SetStringValue("fileId", Obj.FFileId);
			int Status = 0;
			byte[] Body = ApiCall(__Global.BackBlazeGetFileInfo, Req, ref Status);
			if (Status == 404)
				return false;
			try
			{
				CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
			}
			catch (EElBackBlazeServerError E)
			{
				if (E.ServerCode == "not_found")
					return false;
				throw;
			}
			return true;
		}

		public void RefreshObject(TElBackBlazeDataStorageObject Obj)
		{
			TElJsonObject Req = new TElJsonObject();
			Req.SetStringValue("fileId", Obj.FFileId);
			Obj.LoadFromJSON(ApiCallChecked(__Global.BackBlazeGetFileInfo, Req));
		}

		public void WriteObject(TElBackBlazeDataStorageObject Obj, Stream Data, string ContentType, string ContentDisposition, TElBackBlazeInfo FileInfo, DateTime LastModified, TElCustomDataStorageSecurityHandler Handler)
		{
			WriteObject(Obj, Data, ContentType, ContentDisposition, FileInfo, LastModified, false, Handler);
		}

		public void WriteObject(TElBackBlazeDataStorageObject Obj, Stream Data, string ContentType, string ContentDisposition, TElBackBlazeInfo FileInfo, DateTime LastModified, bool NotVerifyCheckSum, TElCustomDataStorageSecurityHandler Handler)
		{
			TElBackBlazeObjectWriteParams Params = new TElBackBlazeObjectWriteParams(Obj.FBucketId, Obj.FFileName, ContentType, ContentDisposition, FileInfo, LastModified, NotVerifyCheckSum);
			DSWriteObject(Data, Data.CanSeek ? Data.Length - Data.Position : 0, Obj, Params, Handler);
		}

		public void ReadObject(string FileId, Stream Stream, string ContentDisposition, ref string ObjContentType)
		{
			TElBackBlazeObjectReadParams Params = new TElBackBlazeObjectReadParams(FileId, ContentDisposition);
			TElCustomDataStorageSecurityHandler Handler = null;
			DSReadObject(Stream, null, Params, ref Handler);
			ObjContentType = Params.ObjContentType;
		}

		public void ReadBlock(string FileId, Stream Stream, long Offset, long Size, ref long Read, string ContentDisposition, ref string ObjContentType)
		{
			TElBackBlazeObjectReadParams Params = new TElBackBlazeObjectReadParams(FileId, ContentDisposition);
			TElCustomDataStorageSecurityHandler Handler = null;
			DSReadBlock(Offset, Size, Stream, ref Read, null, Params, ref Handler);
			ObjContentType = Params.ObjContentType;
		}

		/// <summary>
		/// b2_get_upload_url for the bucket, then b2_upload_file with the name, type, SHA-1 (or
		/// do_not_verify), src_last_modified_millis and the file info as X-Bz-Info- headers. The
		/// body is taken whole first (Count 0 = to the end of the stream) for its length and hash.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElBackBlazeObjectWriteParams Params = Data as TElBackBlazeObjectWriteParams;
			TElBackBlazeDataStorageObject BObj = Obj as TElBackBlazeDataStorageObject;
			if (Params == null || BObj == null)
				throw new EElBackBlazeDataStorageError(129030, "Bad parameters");
			if (Params.ObjName == null || Params.ObjName.Length == 0)
				throw new EElBackBlazeDataStorageError(129030, __Global.SInvalidFileName);
			MemoryStream Body = new MemoryStream();
			byte[] Buf = new byte[65536];
			long Left = Count;
			while (Count <= 0 || Left > 0)
			{
				int N = Stream.Read(Buf, 0, (Count <= 0 || Left > Buf.Length) ? Buf.Length : (int)Left);
				if (N <= 0)
					break;
				Body.Write(Buf, 0, N);
				Left -= N;
			}
			byte[] Content = Body.ToArray();

			TElJsonObject Req = new TElJsonObject();
			Req.SetStringValue("bucketId", Params.BucketId);
			TElJsonObject Upload = ApiCallChecked(__Global.BackBlazeGetUploadURL, Req);
			string UploadUrl = Upload.GetStringValue("uploadUrl", "");
			string UploadToken = Upload.GetStringValue(__Global.CAuthorizationToken, "");

			string Sha1;
			if (Params.NotVerifyCheckSum)
				Sha1 = "do_not_verify";
			else
				Sha1 = SBUtils.__Global.BinaryToString(System.Security.Cryptography.SHA1.HashData(Content)).ToLowerInvariant();
			System.Collections.Generic.List<string> Headers = new System.Collections.Generic.List<string>();
			Headers.Add(__Global.CAuthorization + ": " + UploadToken);
			Headers.Add("X-Bz-File-Name: " + EncodeFileName(Params.ObjName));
			Headers.Add("X-Bz-Content-Sha1: " + Sha1);
			Headers.Add("X-Bz-Info-src_last_modified_millis: " + ((long)(Params.LastModified.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds).ToString());
			if (Params.ContentDisposition != null && Params.ContentDisposition.Length > 0)
				Headers.Add("X-Bz-Info-b2-content-disposition: " + Uri.EscapeDataString(Params.ContentDisposition));
			if (Params.FileInfo != null)
				for (int I = 0; I < Params.FileInfo.Count; I++)
					Headers.Add("X-Bz-Info-" + Params.FileInfo[I] + ": " + Uri.EscapeDataString(Params.FileInfo.get_Values(I)));
			string ContentType = (Params.ContentType != null && Params.ContentType.Length > 0) ? Params.ContentType : "b2/x-auto";

			int Status = 0;
			byte[] Reply = DoRequest("POST", UploadUrl, Headers.ToArray(), ContentType, new MemoryStream(Content), null, ref Status);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Reply);
			TElJsonObject Info = ParseObject(Reply);
			BObj.LoadFromJSON(Info);
			Params.NewFileId = BObj.FFileId;
		}

		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			long Read = 0;
			Download(Data as TElBackBlazeObjectReadParams, Stream, -1, 0, ref Read);
		}

		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			Download(Data as TElBackBlazeObjectReadParams, Stream, Offset, Size, ref Read);
		}

		/// <summary>
		/// b2_download_file_by_id (b2ContentDisposition asks the server to answer with that
		/// disposition); Offset &gt;= 0 asks a byte range (Size 0 = to the end). The reply's
		/// Content-Type is handed back in the params.
		/// </summary>
		internal void Download(TElBackBlazeObjectReadParams Params, Stream Stream, long Offset, long Size, ref long Read)
		{
			if (Params == null)
				throw new EElBackBlazeDataStorageError(129030, "Bad parameters");
			CheckAuthorized();
			string Url = FDownloadUrl + __Global.BackBlazeDownloadFileById + "?fileId=" + Uri.EscapeDataString(Params.FileId);
			if (Params.ContentDisposition != null && Params.ContentDisposition.Length > 0)
				Url += "&b2ContentDisposition=" + Uri.EscapeDataString(Params.ContentDisposition);
			System.Collections.Generic.List<string> Headers = new System.Collections.Generic.List<string>();
			Headers.Add(__Global.CAuthorization + ": " + FAuthorizationToken);
			if (Offset >= 0)
				Headers.Add("Range: bytes=" + Offset.ToString() + "-" + (Size > 0 ? (Offset + Size - 1).ToString() : ""));
			MemoryStream Body = new MemoryStream();
			int Status = 0;
			DoRequest("GET", Url, Headers.ToArray(), "", null, Body, ref Status);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body.ToArray());
			Params.ObjContentType = TElHTTPUtils.GetHeaderByName(FHTTPClient.ResponseHeaders, __Global.CContentType);
			Body.Position = 0;
			Body.CopyTo(Stream);
			Read = Body.Length;
		}
	}

	/// <summary>
	/// One bucket of a b2_list_buckets reply.
	/// </summary>
	public class TElBackBlazeDataStorageBucket : TSBDisposableBase
	{
		protected internal TElBackBlazeDataStorage FStorage;
		protected internal string FAccountId = "";
		protected internal string FBucketId = "";
		protected internal string FBucketName = "";
		protected internal TSBBackBlazeBucketType FBucketType;
		protected internal long FRevision;
		protected internal TElBackBlazeInfo FBucketInfo = new TElBackBlazeInfo();
		protected internal TElBackBlazeCorsRules FCorsRules = new TElBackBlazeCorsRules();
		protected internal TElBackBlazeLifecycleRules FLifecycleRules = new TElBackBlazeLifecycleRules();

		public TElBackBlazeDataStorageBucket(TElBackBlazeDataStorage Storage)
		{
			FStorage = Storage;
		}

		public void LoadFromJSON(TElJsonObject Obj)
		{
			FAccountId = Obj.GetStringValue("accountId", "");
			FBucketId = Obj.GetStringValue("bucketId", "");
			FBucketName = Obj.GetStringValue("bucketName", "");
			FBucketType = __Global.BucketTypeFromStr(Obj.GetStringValue("bucketType", ""));
			FRevision = Obj.GetIntegerValue("revision", 0);
			FBucketInfo.LoadFromJSON(Obj.GetObjectIfExists("bucketInfo"));
			FCorsRules.LoadFromJSON(Obj.GetArrayIfExists(__Global.CCorsRules));
			FLifecycleRules.LoadFromJSON(Obj.GetArrayIfExists("lifecycleRules"));
		}

		public string AccountId { get { return FAccountId; } }
		public string BucketId { get { return FBucketId; } }
		public string BucketName { get { return FBucketName; } }
		public TSBBackBlazeBucketType BucketType { get { return FBucketType; } }
		public long Revision { get { return FRevision; } }
		public TElBackBlazeInfo BucketInfo { get { return FBucketInfo; } }
		public TElBackBlazeCorsRules CorsRules { get { return FCorsRules; } }
		public TElBackBlazeLifecycleRules LifecycleRules { get { return FLifecycleRules; } }
	}

	/// <summary>
	/// One CORS rule of a bucket (corsRuleName, allowedOrigins, allowedOperations, allowedHeaders,
	/// exposeHeaders, maxAgeSeconds). SaveToJSON gives null for a rule without name, origin or
	/// operation, which the list then leaves out, as the lifecycle rules do.
	/// </summary>
	public class TElBackBlazeCorsRule : TSBDisposableBase
	{
		protected internal string FCorsRuleName = "";
		protected internal TElStringList FAllowedOrigins = new TElStringList();
		protected internal TElSet FAllowedOperations;
		protected internal TElStringList FAllowedHeaders = new TElStringList();
		protected internal TElStringList FExposeHeaders = new TElStringList();
		protected internal long FMaxAgeSeconds;

		public string CorsRuleName { get { return FCorsRuleName; } set { FCorsRuleName = value; } }
		public TElStringList AllowedOrigins { get { return FAllowedOrigins; } }
		public TElSet AllowedOperations { get { return FAllowedOperations; } set { FAllowedOperations = value; } }
		public TElStringList AllowedHeaders { get { return FAllowedHeaders; } }
		public TElStringList ExposeHeaders { get { return FExposeHeaders; } }
		public long MaxAgeSeconds { get { return FMaxAgeSeconds; } set { FMaxAgeSeconds = value; } }

		static void LoadList(TElStringList List, TElJsonArray Arr)
		{
			List.Clear();
			if (Arr == null)
				return;
			for (int I = 0; I < Arr.Length; I++)
				if (Arr[I] is TElJsonValue)
					List.Add((Arr[I] as TElJsonValue).AsString);
		}

		static TElJsonArray SaveList(TElStringList List)
		{
			TElJsonArray Arr = new TElJsonArray();
			for (int I = 0; I < List.Count; I++)
				Arr.Append(new TElJsonValue(List[I]));
			return Arr;
		}

		public void LoadFromJSON(TElJsonObject Obj)
		{
			FCorsRuleName = Obj.GetStringValue(__Global.CCorsRuleName, "");
			LoadList(FAllowedOrigins, Obj.GetArrayIfExists(__Global.CAllowedOrigins));
			FAllowedOperations = __Global.AllowedOperationsFromJsonArray(Obj.GetArrayIfExists(__Global.CAllowedOperations));
			LoadList(FAllowedHeaders, Obj.GetArrayIfExists(__Global.CAllowedHeaders));
			LoadList(FExposeHeaders, Obj.GetArrayIfExists(__Global.CExposeHeaders));
			FMaxAgeSeconds = Obj.GetIntegerValue(__Global.CMaxAgeSeconds, 0);
		}

		public TElJsonObject SaveToJSON()
		{
			TElJsonArray Ops = ((object)FAllowedOperations != null) ? __Global.AllowedOperationsToJsonArray(FAllowedOperations) : null;
			if (FCorsRuleName == null || FCorsRuleName.Length == 0 || FAllowedOrigins.Count == 0 || Ops == null || Ops.Length == 0)
				return null;
			TElJsonObject Result = new TElJsonObject();
			Result.SetStringValue(__Global.CCorsRuleName, FCorsRuleName);
			Result.SetArray(__Global.CAllowedOrigins, SaveList(FAllowedOrigins));
			Result.SetArray(__Global.CAllowedOperations, Ops);
			if (FAllowedHeaders.Count > 0)
				Result.SetArray(__Global.CAllowedHeaders, SaveList(FAllowedHeaders));
			if (FExposeHeaders.Count > 0)
				Result.SetArray(__Global.CExposeHeaders, SaveList(FExposeHeaders));
			Result.SetIntegerValue(__Global.CMaxAgeSeconds, FMaxAgeSeconds);
			return Result;
		}
	}

	public partial class TElBackBlazeDataStorageListState { protected internal bool fxg; }
	public partial class TElBackBlazeDataStorageBucketList { protected internal bool fxg; }
	public partial class TElBackBlazeDataStorageKey { protected internal bool fxg; }
	public partial class TElBackBlazeDataStorageKeyList { protected internal bool hasFreed; }
	public partial class TElBackBlazeDataStorageKeyListState { protected internal bool hasFreed; }
}
