using System;
using System.IO;
using SBBaseClasses;
using SBDataStorage;
using SBHTTPSClient;
using SBJSON;

namespace SBOneDriveDataStorageV1
{
	using STRUTILS = SBStrUtils.__Global;
	using BASEUTILS = SBUtils.__Global;

	public class EElOneDriveDataStorageError : EElDataStorageError
	{
		public EElOneDriveDataStorageError(string AMessage) : base(AMessage) { }
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// A failed call of the Live (v5.0) API: Code and Description from its {"error": {"code",
	/// "message"}} reply.
	/// </summary>
	public class EElOneDriveServerError : ESecureBlackboxError
	{
		protected string FCode;
		protected string FDescription;

		public EElOneDriveServerError(int AErrorCode, int ASupplErrorCode, TElJsonObject AError)
			: base(AErrorCode, ASupplErrorCode, string.Format(__Global.SServerErrorTemplate, Field(AError, __Global.CCode, __Global.SServerErrorNoCode), Field(AError, __Global.CMessage, __Global.SServerErrorNoDesc)))
		{
			FCode = Field(AError, __Global.CCode, __Global.SServerErrorNoCode);
			FDescription = Field(AError, __Global.CMessage, __Global.SServerErrorNoDesc);
		}

		private static string Field(TElJsonObject AError, string Name, string Default)
		{
			string V = AError == null ? "" : AError.GetStringValue(Name, "");
			return STRUTILS.StringIsEmpty(V) ? Default : V;
		}

		public string Code { get { return FCode; } }
		public string Description { get { return FDescription; } }
	}

	/// <summary>
	/// A OneDrive (Live API v5.0) item: id, name, type ("file", "folder", "album", "audio", "photo",
	/// "video", "notebook"), parent, size, times. Changes go through the storage; Load merges a reply
	/// (Update: keys the reply lacks keep their values).
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOneDriveDataStorageObjectV1 : TElCustomDataStorageObject
	{
		protected internal TElOneDriveDataStorageV1 FStorage;
		protected internal string FID;
		protected internal string FType;
		protected internal string FDescription;
		protected internal string FParentID;
		protected internal long FSize;
		protected internal DateTime FCreatedTime;
		protected internal DateTime FUpdatedTime;

		public TElOneDriveDataStorageObjectV1(TElOneDriveDataStorageV1 AStorage) : base()
		{
			FStorage = AStorage;
			FID = STRUTILS.EmptyString;
			FType = STRUTILS.EmptyString;
			FDescription = STRUTILS.EmptyString;
			FParentID = STRUTILS.EmptyString;
			FCreatedTime = BASEUTILS.EmptyDateTime();
			FUpdatedTime = BASEUTILS.EmptyDateTime();
		}

		public override void Destroy()
		{
			BASEUTILS.ReleaseString(ref FID);
			BASEUTILS.ReleaseString(ref FType);
			BASEUTILS.ReleaseString(ref FDescription);
			BASEUTILS.ReleaseString(ref FParentID);
			FStorage = null;
			base.Destroy();
		}

		protected internal void AssignError(object Source, object Target)
		{
			throw new EElOneDriveDataStorageError(129030, string.Format("Cannot assign a \"{0}\" to a \"{1}\"", __Global.GetObjectClassName(Source), __Global.GetObjectClassName(Target)));
		}

		protected internal TElOneDriveDataStorageV1 GetStorage()
		{
			if (FStorage == null)
				throw new EElOneDriveDataStorageError(129043, __Global.SOneDriveDataStorageNotFound);
			return FStorage;
		}

		/// <summary>
		/// Clears the item's data; the id, type and storage stay (the object still addresses the item).
		/// </summary>
		public virtual void Clear()
		{
			FName = STRUTILS.EmptyString;
			FDescription = STRUTILS.EmptyString;
			FParentID = STRUTILS.EmptyString;
			FSize = 0;
			FCreatedTime = BASEUTILS.EmptyDateTime();
			FUpdatedTime = BASEUTILS.EmptyDateTime();
		}

		protected internal virtual void Load(TElJsonObject Data, bool Update)
		{
			if (!Update)
				Clear();
			string Id = Data.GetStringValue(__Global.CId, STRUTILS.EmptyString);
			if (!STRUTILS.StringIsEmpty(Id))
				FID = Id;
			FName = Data.GetStringValue(__Global.CName, FName);
			FType = Data.GetStringValue(__Global.CType, FType);
			FDescription = Data.GetStringValue(__Global.CDescription, FDescription);
			FParentID = Data.GetStringValue(__Global.CParentId, FParentID);
			FSize = Data.GetIntegerValue(__Global.CSize, FSize);
			DateTime T;
			if (__Global.TryOneDriveStrToDateTime(Data.GetStringValue(__Global.CCreatedTime, ""), out T))
				FCreatedTime = T;
			if (__Global.TryOneDriveStrToDateTime(Data.GetStringValue(__Global.CUpdatedTime, ""), out T))
				FUpdatedTime = T;
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			TElOneDriveDataStorageObjectV1 S = Source as TElOneDriveDataStorageObjectV1;
			if (S == null)
				AssignError(Source, this);
			base.Assign(Source);
			FStorage = S.FStorage;
			FID = S.FID;
			FType = S.FType;
			FDescription = S.FDescription;
			FParentID = S.FParentID;
			FSize = S.FSize;
			FCreatedTime = S.FCreatedTime;
			FUpdatedTime = S.FUpdatedTime;
		}

		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject Result = new TElOneDriveDataStorageObjectV1(FStorage);
			Result.Assign(this);
			return Result;
		}

		public TElOneDriveDataStorageV1 Storage { get { return FStorage; } }
		public string ID { get { return FID; } }
		public string ObjectType { get { return FType; } }
		public string Description { get { return FDescription; } }
		public string ParentID { get { return FParentID; } }
		public long Size { get { return FSize; } }
		public DateTime CreatedTime { get { return FCreatedTime; } }
		public DateTime UpdatedTime { get { return FUpdatedTime; } }

		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }
			public virtual Type ActualType() { return typeof(TElOneDriveDataStorageObjectV1); }
			public virtual object @new(TElOneDriveDataStorageV1 AStorage) { return new TElOneDriveDataStorageObjectV1(AStorage); }
		}
	}

	/// <summary>
	/// A file item (type "file"); audio, photo, video and notebook items derive from it.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOneDriveFileV1 : TElOneDriveDataStorageObjectV1
	{
		public TElOneDriveFileV1(TElOneDriveDataStorageV1 AStorage) : base(AStorage)
		{
			FType = __Global.CFile;
		}

		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject Result = new TElOneDriveFileV1(FStorage);
			Result.Assign(this);
			return Result;
		}

		public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public new class MetaClass : TElOneDriveDataStorageObjectV1.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }
			public override Type ActualType() { return typeof(TElOneDriveFileV1); }
			public override object @new(TElOneDriveDataStorageV1 AStorage) { return new TElOneDriveFileV1(AStorage); }
		}
	}

	/// <summary>
	/// The OneDrive storage of the Live Connect REST API (apis.live.net/v5.0) over the library's
	/// HTTPS client, with the requests its objects make (item GET/POST/PUT/DELETE with the OAuth
	/// bearer token of AccessToken; JSON replies; {"error": ...} replies raised as
	/// EElOneDriveServerError).
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOneDriveDataStorageV1 : TElCustomDataStorage
	{
		protected internal TElHTTPSClient FHTTPClient;
		protected internal MemoryStream FHttpOutput;
		protected internal string FAccessToken;

		public TElOneDriveDataStorageV1() : base()
		{
			FAccessToken = STRUTILS.EmptyString;
		}

		public override void Destroy()
		{
			object O = FHttpOutput;
			BASEUTILS.FreeAndNil(ref O);
			FHttpOutput = null;
			FHTTPClient = null;
			base.Destroy();
		}

		public TElHTTPSClient HTTPClient
		{
			get { return FHTTPClient; }
			set { FHTTPClient = value; }
		}

		public string AccessToken
		{
			get { return FAccessToken; }
			set { FAccessToken = value == null ? "" : value; }
		}

		protected internal void CheckTransport()
		{
			if (FHTTPClient == null)
				throw new EElOneDriveDataStorageError(129039, __Global.SHTTPClientNotFound);
			if (FHttpOutput == null)
				FHttpOutput = new MemoryStream();
			FHTTPClient.OutputStream = FHttpOutput;
			FHTTPClient.UseOAuth2 = !STRUTILS.StringIsEmpty(FAccessToken);
			FHTTPClient.RequestParameters.Password = FAccessToken;
		}

		/// <summary>
		/// The reply body as a JSON object: null when empty and AllowEmpty, else error 129069.
		/// </summary>
		protected internal static TElJsonObject ParseReply(byte[] Body, bool AllowEmpty)
		{
			if (Body == null || Body.Length == 0)
			{
				if (AllowEmpty)
					return null;
				throw new EElOneDriveDataStorageError(129069, __Global.SEmptyServerResponse);
			}
			TElJsonObject Result;
			try
			{
				Result = TElJsonEntity.Read(Body) as TElJsonObject;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				Result = null;
			}
			if (Result == null)
				throw new EElOneDriveDataStorageError(129069, __Global.SInvalidServerResponse);
			return Result;
		}

		private int Perform(string Method, string Url, TElJsonObject Data, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			CheckTransport();
			FHttpOutput.SetLength(0);
			MemoryStream Content = null;
			int Status;
			try
			{
				if (Data != null)
				{
					Content = new MemoryStream();
					Data.Write(Content);
					Content.Position = 0;
					FHTTPClient.RequestParameters.ContentType = __Global.CJsonMimeType;
				}
				if (Method == "GET")
					Status = FHTTPClient.Get(Url);
				else if (Method == "DELETE")
					Status = FHTTPClient.Delete(Url);
				else if (Method == "POST")
					Status = Content == null ? FHTTPClient.Post(Url, "") : FHTTPClient.Post(Url, Content, false);
				else
					Status = FHTTPClient.Put(Url, Content == null ? new MemoryStream() : (Stream)Content, false);
			}
			finally
			{
				FHTTPClient.RequestParameters.ContentType = STRUTILS.EmptyString;
				if (Content != null)
					Content.Dispose();
			}
			byte[] Body = FHttpOutput.ToArray();
			FHttpOutput.SetLength(0);
			if (Status >= 200 && Status < 300)
				Response = ParseReply(Body, AllowEmptyResponse);
			else
			{
				// A failure's body is read when it is JSON (the error object), else dropped.
				try
				{
					Response = (Body.Length == 0) ? null : TElJsonEntity.Read(Body) as TElJsonObject;
				}
				catch (Exception)
				{
					Response = null;
				}
			}
			return Status;
		}

		/// <summary>
		/// GET of an API URL; the status comes back, the JSON reply in Response (null when empty).
		/// </summary>
		protected internal int PerformGet(string Url, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			return Perform("GET", Url, null, AllowEmptyResponse, out Response);
		}

		protected internal int PerformPost(string Url, TElJsonObject Data, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			return Perform("POST", Url, Data, AllowEmptyResponse, out Response);
		}

		protected internal int PerformDelete(string Url, out TElJsonObject Response)
		{
			return Perform("DELETE", Url, null, true, out Response);
		}

		/// <summary>
		/// Always throws: EElOneDriveServerError from the reply's "error" object, else the plain HTTP
		/// failure. The reply is freed.
		/// </summary>
		protected internal void RaiseServerError(int HTTPCode, TElJsonObject Response)
		{
			TElJsonObject Err = Response == null ? null : Response.GetObjectIfExists(__Global.CError);
			try
			{
				if (Err != null)
					throw new EElOneDriveServerError(129072, HTTPCode, Err);
				throw new EElOneDriveDataStorageError(129029, HTTPCode, __Global.SHttpRequestFailed, HTTPCode, FHTTPClient == null ? "" : FHTTPClient.ServerReasonPhrase);
			}
			finally
			{
				object T = Response;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		/// <summary>
		/// Writes the given properties of the item (PUT on its URL with the JSON object).
		/// </summary>
		protected internal void SetObjectProperties(TElOneDriveDataStorageObjectV1 Obj, TElJsonObject Properties)
		{
			if (Obj == null || STRUTILS.StringIsEmpty(Obj.ID))
				throw new EElOneDriveDataStorageError(129030, __Global.SInvalidObjectId);
			TElJsonObject Reply;
			int Status = Perform("PUT", __Global.OneDriveRootURL + "/" + Obj.ID, Properties, true, out Reply);
			if (Status != 200)
				RaiseServerError(Status, Reply);
			object T = Reply;
			BASEUTILS.FreeAndNil(ref T);
		}
	}
}
