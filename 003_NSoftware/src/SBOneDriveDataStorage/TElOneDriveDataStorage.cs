using System;
using System.Collections;
using System.IO;
using SBBaseClasses;
using SBDataStorage;
using SBDataStorageUtils;
using SBHTTPSClient;
using SBJSON;

namespace SBOneDriveDataStorage
{
	using STRUTILS = SBStrUtils.__Global;
	using BASEUTILS = SBUtils.__Global;

	public partial class EElOneDriveServerError
	{
		/// <summary>
		/// The error of a failed call from the "error" object of the reply (Microsoft Graph form:
		/// {"error": {"code": "itemNotFound", "message": "...", "innerError": {...}}}): Code and
		/// Description are its code and message, "&lt;no code&gt;"/"&lt;no description&gt;" when absent.
		/// </summary>
		public EElOneDriveServerError(int AErrorCode, int ASupplErrorCode, TElJsonObject AError)
			: base(AErrorCode, ASupplErrorCode, ErrorText(AError))
		{
			FCode = ErrorField(AError, __Global.CCode, __Global.SServerErrorNoCode);
			FDescription = ErrorField(AError, __Global.CMessage, __Global.SServerErrorNoDesc);
		}

		private static string ErrorField(TElJsonObject AError, string Name, string Default)
		{
			string Value = AError == null ? "" : AError.GetStringValue(Name, "");
			return STRUTILS.StringIsEmpty(Value) ? Default : Value;
		}

		private static string ErrorText(TElJsonObject AError)
		{
			return string.Format(__Global.SServerErrorTemplate, ErrorField(AError, __Global.CCode, __Global.SServerErrorNoCode),
				ErrorField(AError, __Global.CMessage, __Global.SServerErrorNoDesc));
		}
	}

	/// <summary>
	/// OneDrive storage on the Microsoft Graph REST API (v1.0) over the library's HTTPS client: drives,
	/// their root and special folders, drive items (create, rename/update, move, copy, delete, list),
	/// content download (ranges) and upload (simple PUT up to ChunkedUploadThreshold, else an upload
	/// session sent in ChunkedUploadChunkSize pieces). Requests carry the OAuth bearer token set in
	/// AccessToken. Security metadata rides embedded in the object body.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOneDriveDataStorage : TElCustomDataStorage
	{
		protected internal TElHTTPSClient FHTTPClient;
		protected internal MemoryStream FHttpOutput;
		protected internal string FAccessToken;
		protected internal ArrayList FDrives;
		protected internal long FChunkedUploadThreshold;
		protected internal long FChunkedUploadChunkSize;

		public TElOneDriveDataStorage() : base()
		{
			FAccessToken = STRUTILS.EmptyString;
			FDrives = new ArrayList();
			FEmbeddedMetadataMode = true;
			FOverwrite = true;
			// Graph accepts a simple PUT of up to 4 MB; upload-session pieces must be multiples of
			// 320 KiB (327680 bytes).
			FChunkedUploadThreshold = 4194304L;
			FChunkedUploadChunkSize = 3276800L;
		}

		public override void Destroy()
		{
			for (int i = 0; i < FDrives.Count; i++)
			{
				object D = FDrives[i];
				BASEUTILS.FreeAndNil(ref D);
			}
			FDrives.Clear();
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

		/// <summary>
		/// The OAuth 2.0 bearer token the requests carry.
		/// </summary>
		public string AccessToken
		{
			get { return FAccessToken; }
			set { FAccessToken = value == null ? "" : value; }
		}

		public long ChunkedUploadThreshold
		{
			get { return FChunkedUploadThreshold; }
			set { FChunkedUploadThreshold = value; }
		}

		/// <summary>
		/// Upload-session piece size; Graph wants a multiple of 327680 bytes.
		/// </summary>
		public long ChunkedUploadChunkSize
		{
			get { return FChunkedUploadChunkSize; }
			set
			{
				if (value <= 0 || value % 327680L != 0)
					throw new EElOneDriveDataStorageError(129030, "Upload chunk size must be a positive multiple of 327680 bytes (320 KB)");
				FChunkedUploadChunkSize = value;
			}
		}

		#region Request helpers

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
		/// The URL of a drive item: by id ("/drives/{d}/items/{id}"), by path under the root when the
		/// reference starts with "/" ("/drives/{d}/root:/a/b.txt"), the root itself for an empty
		/// reference; the default drive (/me/drive) when DriveID is empty.
		/// </summary>
		protected internal static string ItemUrl(string DriveID, string ObjectIDorPath)
		{
			string Url = STRUTILS.StringIsEmpty(DriveID) ? __Global.OneDriveUserDefaultDriveUrl : string.Format(__Global.OneDriveDriveUrl, Uri.EscapeDataString(DriveID));
			if (STRUTILS.StringIsEmpty(ObjectIDorPath))
				return Url + __Global.OneDriveRootPath;
			if (ObjectIDorPath[0] == '/')
				return Url + string.Format(__Global.OneDriveItemByPathName, EscapePath(ObjectIDorPath));
			return Url + string.Format(__Global.OneDriveItemById, Uri.EscapeDataString(ObjectIDorPath));
		}

		/// <summary>
		/// A child of an item addressed by name: "/drives/{d}/items/{parent}:/{name}".
		/// </summary>
		protected internal static string ChildUrl(string DriveID, string ParentID, string Name)
		{
			return ItemUrl(DriveID, ParentID) + ":/" + EscapePath(Name);
		}

		private static string EscapePath(string Path)
		{
			string[] Parts = Path.Split('/');
			for (int i = 0; i < Parts.Length; i++)
				Parts[i] = Uri.EscapeDataString(Parts[i]);
			return string.Join("/", Parts);
		}

		/// <summary>
		/// The Graph body of a move: the new parent (and drive) and, when given, the new name.
		/// </summary>
		protected internal static TElJsonObject MoveBody(string DestDriveID, string DestID, string NewName)
		{
			TElJsonObject Body = new TElJsonObject();
			TElJsonObject Parent = new TElJsonObject();
			if (!STRUTILS.StringIsEmpty(DestDriveID))
				Parent.SetStringValue(__Global.CDriveId, DestDriveID);
			Parent.SetStringValue(__Global.CId, DestID);
			Body.SetObject(__Global.CParentReference, Parent);
			if (!STRUTILS.StringIsEmpty(NewName))
				Body.SetStringValue(__Global.CName, NewName);
			return Body;
		}

		/// <summary>
		/// Parses a reply body: null for an empty one (when allowed), else a JSON object or error 129069.
		/// </summary>
		protected internal static TElJsonObject ParseReply(byte[] Body, bool AllowEmpty)
		{
			if (Body == null || Body.Length == 0)
			{
				if (AllowEmpty)
					return null;
				throw new EElOneDriveDataStorageError(129069, __Global.SEmptyServerResponse);
			}
			TElJsonEntity E;
			try
			{
				E = TElJsonEntity.Read(Body);
			}
			catch (Exception Ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, ""))
					throw;
				throw new EElOneDriveDataStorageError(129069, __Global.SInvalidServerResponse + "\r\n" + Ex.Message);
			}
			TElJsonObject Result = E as TElJsonObject;
			if (Result == null)
				throw new EElOneDriveDataStorageError(129069, __Global.SInvalidServerResponse);
			return Result;
		}

		/// <summary>
		/// A 2xx status passes; otherwise the "error" object of the body gives EElOneDriveServerError,
		/// a body without one the plain HTTP failure (129029).
		/// </summary>
		protected internal static void CheckReply(int Status, string Reason, byte[] Body)
		{
			if (Status >= 200 && Status < 300)
				return;
			TElJsonObject Err = null;
			// A body that is no JSON (a proxy's HTML page) gives the plain HTTP failure.
			try
			{
				TElJsonObject Reply = (Body == null || Body.Length == 0) ? null : TElJsonEntity.Read(Body) as TElJsonObject;
				Err = Reply == null ? null : Reply.GetObjectIfExists(__Global.CError);
			}
			catch (Exception)
			{
				Err = null;
			}
			if (Err != null)
				throw new EElOneDriveServerError(129072, Status, Err);
			throw new EElOneDriveDataStorageError(129029, Status, __Global.SHttpRequestFailed, Status, Reason);
		}

		/// <summary>
		/// One JSON request: the body (if any) is sent as application/json, the reply is checked and
		/// parsed. Content type and custom headers set here are reset afterwards.
		/// </summary>
		protected internal TElJsonObject PerformRequest(string Method, string Url, TElJsonObject Request, bool AllowEmpty)
		{
			CheckTransport();
			FHttpOutput.SetLength(0);
			MemoryStream Content = null;
			int Status;
			try
			{
				if (Request != null)
				{
					Content = new MemoryStream();
					Request.Write(Content);
					Content.Position = 0;
					FHTTPClient.RequestParameters.ContentType = "application/json";
				}
				if (Method == "GET")
					Status = FHTTPClient.Get(Url);
				else if (Method == "DELETE")
					Status = FHTTPClient.Delete(Url);
				else if (Method == "POST")
					Status = Content == null ? FHTTPClient.Post(Url, "") : FHTTPClient.Post(Url, Content, false);
				else
					Status = FHTTPClient.CustomRequest(Url, Method, Content == null ? new MemoryStream() : (Stream)Content, false);
			}
			finally
			{
				FHTTPClient.RequestParameters.ContentType = STRUTILS.EmptyString;
				if (Content != null)
					Content.Dispose();
			}
			byte[] Body = FHttpOutput.ToArray();
			FHttpOutput.SetLength(0);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
			return ParseReply(Body, AllowEmpty);
		}

		/// <summary>
		/// A folder for items with the "folder" (or "root"/"specialFolder") facet, else a file.
		/// </summary>
		protected internal TElOneDriveDataStorageObject CreateDataObject(TElJsonObject Data, string DriveID)
		{
			if (Data.GetObjectIfExists(__Global.CFolder) != null || Data.GetObjectIfExists(__Global.CRoot) != null ||
				Data.GetObjectIfExists(__Global.CSpecialFolder) != null)
				return new TElOneDriveFolder(this, DriveID);
			return new TElOneDriveFile(this, DriveID);
		}

		/// <summary>
		/// Builds and loads the object of an item reply; the reply is freed, a half-loaded object too.
		/// </summary>
		protected internal TElOneDriveDataStorageObject LoadDataObject(TElJsonObject Data, string DriveID)
		{
			TElOneDriveDataStorageObject Result = null;
			try
			{
				Result = CreateDataObject(Data, DriveID);
				Result.Load(Data, false);
			}
			catch (Exception)
			{
				object T = Result;
				BASEUTILS.FreeAndNil(ref T);
				throw;
			}
			finally
			{
				object T = Data;
				BASEUTILS.FreeAndNil(ref T);
			}
			return Result;
		}

		#endregion

		#region Drive and item calls of the objects

		protected internal TElJsonObject DriveGet(string DriveID)
		{
			string Url = STRUTILS.StringIsEmpty(DriveID) ? __Global.OneDriveUserDefaultDriveUrl : string.Format(__Global.OneDriveDriveUrl, Uri.EscapeDataString(DriveID));
			return PerformRequest("GET", Url, null, false);
		}

		protected internal TElJsonObject DriveGetRoot(string DriveID)
		{
			return PerformRequest("GET", ItemUrl(DriveID, ""), null, false);
		}

		protected internal TElJsonObject DriveGetSpecial(string DriveID, string SpecialName)
		{
			string Url = STRUTILS.StringIsEmpty(DriveID) ? __Global.OneDriveUserDefaultDriveUrl : string.Format(__Global.OneDriveDriveUrl, Uri.EscapeDataString(DriveID));
			return PerformRequest("GET", Url + string.Format(__Global.OneDriveSpecialPath, SpecialName), null, false);
		}

		/// <summary>
		/// Creates a folder under ParentID (POST .../children; a name taken already fails).
		/// </summary>
		protected internal TElJsonObject DriveItemCreate(string DriveID, string ParentID, string Name, string Description)
		{
			TElJsonObject Body = new TElJsonObject();
			try
			{
				Body.SetStringValue(__Global.CName, Name);
				Body.SetObject(__Global.CFolder, new TElJsonObject());
				if (!STRUTILS.StringIsEmpty(Description))
					Body.SetStringValue(__Global.CDescription, Description);
				Body.SetStringValue("@microsoft.graph.conflictBehavior", "fail");
				return PerformRequest("POST", ItemUrl(DriveID, ParentID) + __Global.OneDriveChildrenPath, Body, false);
			}
			finally
			{
				object T = Body;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		protected internal TElJsonObject DriveItemUpdate(string DriveID, string ObjectID, TElJsonObject Changes)
		{
			return PerformRequest(__Global.OneDrivePatchVerb, ItemUrl(DriveID, ObjectID), Changes, false);
		}

		protected internal TElJsonObject DriveItemMove(string DriveID, string ObjectID, string DestDriveID, string DestID, string NewName)
		{
			TElJsonObject Body = MoveBody(DestDriveID, DestID, NewName);
			try
			{
				return PerformRequest(__Global.OneDrivePatchVerb, ItemUrl(DriveID, ObjectID), Body, false);
			}
			finally
			{
				object T = Body;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		/// <summary>
		/// The drive of the given id, kept by the storage (one object per drive, loaded on first use).
		/// </summary>
		public TElOneDriveDrive FindDrive(string DriveID)
		{
			for (int i = 0; i < FDrives.Count; i++)
			{
				TElOneDriveDrive D = (TElOneDriveDrive)FDrives[i];
				if (STRUTILS.StringEquals(D.ID, DriveID))
					return D;
			}
			TElJsonObject Info = DriveGet(DriveID);
			TElOneDriveDrive Result = new TElOneDriveDrive(this);
			try
			{
				Result.Load(Info, false);
			}
			catch (Exception)
			{
				object T = Result;
				BASEUTILS.FreeAndNil(ref T);
				throw;
			}
			finally
			{
				object T = Info;
				BASEUTILS.FreeAndNil(ref T);
			}
			for (int i = 0; i < FDrives.Count; i++)
			{
				// An empty id asked for the default drive: the reply names it.
				TElOneDriveDrive D = (TElOneDriveDrive)FDrives[i];
				if (STRUTILS.StringEquals(D.ID, Result.ID))
				{
					object T = Result;
					BASEUTILS.FreeAndNil(ref T);
					return D;
				}
			}
			FDrives.Add(Result);
			return Result;
		}

		/// <summary>
		/// The signed-in user's default drive (/me/drive).
		/// </summary>
		public TElOneDriveDrive DefaultDrive
		{
			get { return FindDrive(STRUTILS.EmptyString); }
		}

		public TElOneDriveDataStorageObject AcquireObject(string DriveID, string ObjectIDorPath)
		{
			TElOneDriveOperationParams Params = new TElOneDriveOperationParams(DriveID, ObjectIDorPath);
			try
			{
				return (TElOneDriveDataStorageObject)DSAcquireObject(Params);
			}
			finally
			{
				object T = Params;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		public TElOneDriveDataStorageObject AcquireObject(TElOneDriveFolder Folder, string Name)
		{
			if (Folder == null || STRUTILS.StringIsEmpty(Name))
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			TElJsonObject Info = PerformRequest("GET", ChildUrl(Folder.DriveID, Folder.ID, Name), null, false);
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			return LoadDataObject(Info, Folder.DriveID);
		}

		/// <summary>
		/// Creates an empty file Name in Folder (its content written through the security handler, if
		/// one is given) and returns it.
		/// </summary>
		public TElOneDriveFile CreateObject(TElOneDriveFolder Folder, string Name, TElCustomDataStorageSecurityHandler Handler)
		{
			if (Folder == null || STRUTILS.StringIsEmpty(Name))
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			TElOneDriveCreateParams Params = new TElOneDriveCreateParams(Folder.DriveID, Folder.ID, Name, true);
			MemoryStream Empty = new MemoryStream();
			try
			{
				DSWriteObject(Empty, 0, null, Params, Handler);
				TElOneDriveFile Result = Params.CreatedObject;
				Params.CreatedObject = null;
				return Result;
			}
			finally
			{
				object T = Params;
				BASEUTILS.FreeAndNil(ref T);
				Empty.Dispose();
			}
		}

		public void ListAll(TElOneDriveFolder Folder, TElDataStorageObjectList Objects)
		{
			TElOneDriveListParams Params = new TElOneDriveListParams(Folder.DriveID, Folder.ID);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				object T = Params;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		public void ListFolders(TElOneDriveFolder Folder, TElDataStorageObjectList Objects)
		{
			TElOneDriveListParams Params = new TElOneDriveListParams(Folder.DriveID, Folder.ID, __Global.OneDriveFoldersOnlyFilter);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				object T = Params;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		/// <summary>
		/// Copies the item into Destination (or beside itself when null) under NewName (its own name
		/// when empty). Graph runs the copy in the background (202 Accepted), so no object comes back.
		/// </summary>
		public void CopyObject(TElOneDriveDataStorageObject Obj, TElOneDriveFolder Destination, string NewName)
		{
			if (Obj == null)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			TElJsonObject Body;
			if (Destination != null)
				Body = MoveBody(Destination.DriveID, Destination.ID, NewName);
			else
				Body = MoveBody(Obj.DriveID, Obj.ParentID, STRUTILS.StringIsEmpty(NewName) ? Obj.Name : NewName);
			try
			{
				DSStartOperation(TSBDataStorageOperation.dsoCopy);
				TElJsonObject Reply = PerformRequest("POST", ItemUrl(Obj.DriveID, Obj.ID) + __Global.OneDriveCopyPath, Body, true);
				object R = Reply;
				BASEUTILS.FreeAndNil(ref R);
				DSFinishOperation(TSBDataStorageOperation.dsoCopy);
			}
			finally
			{
				object T = Body;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		public void RefreshObject(TElOneDriveDataStorageObject Obj)
		{
			TElJsonObject Info = PerformRequest("GET", ItemUrl(Obj.DriveID, Obj.ID), null, false);
			try
			{
				Obj.Load(Info, true);
			}
			finally
			{
				object T = Info;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		/// <summary>
		/// Ends a pending upload session of the file (DELETE on its upload URL).
		/// </summary>
		public void CancelUpload(TElOneDriveFile Obj)
		{
			if (STRUTILS.StringIsEmpty(Obj.FUploadSessionUrl))
				return;
			CheckTransport();
			FHttpOutput.SetLength(0);
			bool OAuth = FHTTPClient.UseOAuth2;
			FHTTPClient.UseOAuth2 = false;
			int Status;
			try
			{
				Status = FHTTPClient.Delete(Obj.FUploadSessionUrl);
			}
			finally
			{
				FHTTPClient.UseOAuth2 = OAuth;
			}
			byte[] Body = FHttpOutput.ToArray();
			FHttpOutput.SetLength(0);
			CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
			BASEUTILS.ReleaseString(ref Obj.FUploadSessionUrl);
			Obj.FUploadSessionUrl = STRUTILS.EmptyString;
		}

		#endregion

		#region Data-storage overrides

		protected internal override bool DSIsFeatureSupported(TSBDSDataStorageFeature Feature)
		{
			switch (Feature)
			{
				case TSBDSDataStorageFeature.dsfObjectWrite:
				case TSBDSDataStorageFeature.dsfObjectRead:
				case TSBDSDataStorageFeature.dsfMetadataSet:
				case TSBDSDataStorageFeature.dsfMetadataGet:
				case TSBDSDataStorageFeature.dsfDelete:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Params: TElOneDriveOperationParams (drive id, item id or "/path"); none means the root of
		/// the default drive.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(object Data)
		{
			string DriveID = STRUTILS.EmptyString;
			string Ref = STRUTILS.EmptyString;
			if (Data != null)
			{
				TElOneDriveOperationParams P = Data as TElOneDriveOperationParams;
				if (P == null)
					throw new EElOneDriveDataStorageError(129030, "Bad parameters");
				DriveID = P.DriveID;
				Ref = P.ObjectID;
			}
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			TElJsonObject Info = PerformRequest("GET", ItemUrl(DriveID, Ref), null, false);
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			return LoadDataObject(Info, DriveID);
		}

		/// <summary>
		/// Lists the children of the folder of the params (all pages through @odata.nextLink), with
		/// the params' $filter when set.
		/// </summary>
		protected internal override void DSList(object Data, TElDataStorageObjectList ObjList)
		{
			TElOneDriveListParams P = Data as TElOneDriveListParams;
			if (Data != null && P == null)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			string DriveID = P == null ? STRUTILS.EmptyString : P.DriveID;
			string Url = ItemUrl(DriveID, P == null ? STRUTILS.EmptyString : P.ObjectID) + __Global.OneDriveChildrenPath;
			if (P != null && !STRUTILS.StringIsEmpty(P.Filter))
				Url = Url + "?" + __Global.OneDriveFilterParam + "=" + Uri.EscapeDataString(P.Filter);
			DSStartOperation(TSBDataStorageOperation.dsoList);
			while (!STRUTILS.StringIsEmpty(Url))
			{
				TElJsonObject Reply = PerformRequest("GET", Url, null, false);
				try
				{
					Url = Reply.GetStringValue(__Global.CODataNextLink, STRUTILS.EmptyString);
					TElJsonArray Items = Reply.GetArrayIfExists(__Global.CValue);
					for (int i = 0; Items != null && i < Items.Length; i++)
					{
						TElJsonObject Item = Items[i] as TElJsonObject;
						if (Item == null)
							continue;
						TElOneDriveDataStorageObject O = CreateDataObject(Item, DriveID);
						try
						{
							O.Load(Item, false);
						}
						catch (Exception)
						{
							object T = O;
							BASEUTILS.FreeAndNil(ref T);
							throw;
						}
						ObjList.Add(O);
					}
				}
				finally
				{
					object T = Reply;
					BASEUTILS.FreeAndNil(ref T);
				}
			}
			DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

		/// <summary>
		/// Deletes the item on the server (204), then frees the object. A special folder kept by its
		/// drive leaves the drive's cache first.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			if (Obj == null)
				return;
			TElOneDriveDataStorageObject O = Obj as TElOneDriveDataStorageObject;
			if (O == null)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			if (!STRUTILS.StringIsEmpty(O.ID))
			{
				DSStartOperation(TSBDataStorageOperation.dsoDelete);
				PerformRequest("DELETE", ItemUrl(O.DriveID, O.ID), null, true);
				DSFinishOperation(TSBDataStorageOperation.dsoDelete);
			}
			TElOneDriveDrive Drive = FindCachedDrive(O.DriveID);
			if (Drive != null && O is TElOneDriveFolder)
			{
				if (Drive.FRoot == O)
					Drive.FRoot = null;
				Drive.RemoveSpecialFolder((TElOneDriveFolder)O);
			}
			base.DSDeleteObject(ref Obj, Data);
		}

		/// <summary>
		/// A folder the drive keeps (root, special folders) stays alive: only the caller's reference
		/// is dropped.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, object Data)
		{
			TElOneDriveFolder F = Obj as TElOneDriveFolder;
			TElOneDriveDrive Drive = F == null ? null : FindCachedDrive(F.DriveID);
			if (Drive != null && Drive.IsRetainedlFolder(F))
			{
				Obj = null;
				return;
			}
			base.DSReleaseObject(ref Obj, Data);
		}

		private TElOneDriveDrive FindCachedDrive(string DriveID)
		{
			for (int i = 0; i < FDrives.Count; i++)
			{
				TElOneDriveDrive D = (TElOneDriveDrive)FDrives[i];
				if (STRUTILS.StringEquals(D.ID, DriveID))
					return D;
			}
			return null;
		}

		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata)
		{
			throw new EElOneDriveDataStorageError(129026, "This operation must not be executed");
		}

		protected internal override void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data)
		{
			throw new EElOneDriveDataStorageError(129026, "This operation must not be executed");
		}

		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			long Read = 0;
			DSRawReadBlock(-1, -1, Stream, ref Read, Obj, Data, ProgressFunc);
		}

		/// <summary>
		/// GET .../content (the service redirects to the download URL); Offset/Size become an
		/// inclusive Range, both &lt;= 0 read the whole file.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElOneDriveFile F = Obj as TElOneDriveFile;
			if (F == null)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			CheckTransport();
			int RangeIndex = -1;
			if (Offset > 0 || Size > 0)
			{
				if (Offset < 0)
					Offset = 0;
				string Range = "Range: bytes=" + Offset.ToString() + "-";
				if (Size > 0)
					Range += (Offset + Size - 1).ToString();
				RangeIndex = FHTTPClient.RequestParameters.CustomHeaders.Add(Range);
			}
			long Start = Stream.Position;
			DSStartOperation(TSBDataStorageOperation.dsoRead);
			int Status;
			TElProxyStream Proxy = new TElProxyStream(Stream);
			FHTTPClient.OutputStream = Proxy;
			try
			{
				Status = FHTTPClient.Get(ItemUrl(F.DriveID, F.ID) + __Global.OneDriveContentPath);
			}
			finally
			{
				FHTTPClient.OutputStream = FHttpOutput;
				if (RangeIndex >= 0)
					FHTTPClient.RequestParameters.CustomHeaders.RemoveAt(RangeIndex);
				object T = Proxy;
				BASEUTILS.FreeAndNil(ref T);
			}
			if (Status != 200 && Status != 206)
				throw new EElOneDriveDataStorageError(129029, Status, __Global.SHttpRequestFailed, Status, FHTTPClient.ServerReasonPhrase);
			Read = Stream.Position - Start;
			DSFinishOperation(TSBDataStorageOperation.dsoRead);
		}

		/// <summary>
		/// Writes the content of a file: to an existing file (Obj) or, with TElOneDriveCreateParams, a
		/// new one in the params' folder (returned in CreatedObject). Up to ChunkedUploadThreshold one
		/// PUT .../content; above it an upload session whose URL the file keeps until the last piece
		/// is in (CancelUpload ends it).
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			if (SecMetadata != null && SecMetadata.Length != 0)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			TElOneDriveCreateParams Create = Data as TElOneDriveCreateParams;
			TElOneDriveFile F = Obj as TElOneDriveFile;
			if (F == null && Create == null)
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			string ItemRef = F != null ? ItemUrl(F.DriveID, F.ID) : ChildUrl(Create.DriveID, Create.ObjectID, Create.Name) + ":";
			string DriveID = F != null ? F.DriveID : Create.DriveID;
			long Pos = Stream == null ? 0 : Stream.Position;
			long Left = Stream == null ? 0 : Stream.Length - Pos;
			if (Count > 0 && Count < Left)
				Left = Count;
			DSStartOperation(TSBDataStorageOperation.dsoWrite);
			TElJsonObject Reply;
			if (Left < FChunkedUploadThreshold)
			{
				CheckTransport();
				FHttpOutput.SetLength(0);
				int Status;
				TElProxyStream Part = new TElProxyStream(Stream == null ? new MemoryStream() : Stream, Pos, Left, true);
				FHTTPClient.RequestParameters.ContentType = __Global.CApplicationOctetStream;
				try
				{
					Status = FHTTPClient.Put(ItemRef + __Global.OneDriveContentPath, Part, false);
				}
				finally
				{
					FHTTPClient.RequestParameters.ContentType = STRUTILS.EmptyString;
					object T = Part;
					BASEUTILS.FreeAndNil(ref T);
				}
				byte[] Body = FHttpOutput.ToArray();
				FHttpOutput.SetLength(0);
				CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
				Reply = ParseReply(Body, false);
			}
			else
			{
				if (Stream is TElProtectedObjectUploadStream)
					throw new EElOneDriveDataStorageError(129026, __Global.SChunkedNotSupportedForProtected);
				TElJsonObject Session = PerformRequest("POST", ItemRef + __Global.OneDriveCreateUploadSessionPath, null, false);
				string UploadUrl;
				try
				{
					UploadUrl = Session.GetStringValue(__Global.CUploadUrl, STRUTILS.EmptyString);
				}
				finally
				{
					object T = Session;
					BASEUTILS.FreeAndNil(ref T);
				}
				if (STRUTILS.StringIsEmpty(UploadUrl))
					throw new EElOneDriveDataStorageError(129069, __Global.SInvalidServerResponse);
				if (F != null)
					F.FUploadSessionUrl = UploadUrl;
				Reply = UploadPieces(UploadUrl, Stream, Pos, Left);
				if (F != null)
					F.FUploadSessionUrl = STRUTILS.EmptyString;
			}
			try
			{
				if (F != null)
					F.Load(Reply, true);
				else
				{
					F = new TElOneDriveFile(this, DriveID);
					F.Load(Reply, false);
					Create.CreatedObject = F;
				}
			}
			finally
			{
				object T = Reply;
				BASEUTILS.FreeAndNil(ref T);
			}
			DSFinishOperation(TSBDataStorageOperation.dsoWrite);
		}

		/// <summary>
		/// Sends Total bytes from Pos as upload-session pieces (Content-Range start-end/total, no
		/// bearer token: the upload URL carries its own authorization); 202 asks for the next piece,
		/// 200/201 carries the finished item.
		/// </summary>
		protected internal TElJsonObject UploadPieces(string UploadUrl, Stream Stream, long Pos, long Total)
		{
			long Sent = 0;
			CheckTransport();
			bool OAuth = FHTTPClient.UseOAuth2;
			try
			{
				FHTTPClient.UseOAuth2 = false;
				while (true)
				{
					long Piece = Math.Min(FChunkedUploadChunkSize, Total - Sent);
					FHttpOutput.SetLength(0);
					TElProxyStream Part = new TElProxyStream(Stream, Pos + Sent, Piece, true);
					int Status;
					try
					{
						FHTTPClient.RequestParameters.ContentRangeStart = Sent;
						FHTTPClient.RequestParameters.ContentRangeEnd = Sent + Piece - 1;
						FHTTPClient.RequestParameters.ContentRangeFullSize = Total;
						Status = FHTTPClient.Put(UploadUrl, Part, false);
					}
					finally
					{
						FHTTPClient.RequestParameters.ContentRangeStart = 0;
						FHTTPClient.RequestParameters.ContentRangeEnd = 0;
						FHTTPClient.RequestParameters.ContentRangeFullSize = 0;
						object T = Part;
						BASEUTILS.FreeAndNil(ref T);
					}
					byte[] Body = FHttpOutput.ToArray();
					FHttpOutput.SetLength(0);
					if (Status == 200 || Status == 201)
						return ParseReply(Body, false);
					if (Status != 202)
					{
						try
						{
							CheckReply(Status, FHTTPClient.ServerReasonPhrase, Body);
						}
						catch (Exception E)
						{
							throw new EElOneDriveDataStorageError(129070, string.Format(__Global.SFailedChunkUpload, Sent), E);
						}
						throw new EElOneDriveDataStorageError(129070, string.Format(__Global.SFailedChunkUpload, Sent));
					}
					Sent = NextExpectedOffset(ParseReply(Body, true), Sent + Piece);
				}
			}
			finally
			{
				FHTTPClient.UseOAuth2 = OAuth;
			}
		}

		/// <summary>
		/// The start of the first "nextExpectedRanges" entry ("12345-" or "12345-67890") of an upload
		/// session reply; Default when the reply names none.
		/// </summary>
		protected internal static long NextExpectedOffset(TElJsonObject Reply, long Default)
		{
			if (Reply == null)
				return Default;
			try
			{
				TElJsonArray Ranges = Reply.GetArrayIfExists(__Global.CNextExpectedRanges);
				if (Ranges == null || Ranges.Length == 0)
					return Default;
				string First = Ranges.GetStringValue(0, "");
				int Dash = First.IndexOf('-');
				long Result;
				if (long.TryParse(Dash >= 0 ? First.Substring(0, Dash) : First, out Result))
					return Result;
				return Default;
			}
			finally
			{
				object T = Reply;
				BASEUTILS.FreeAndNil(ref T);
			}
		}

		#endregion
	}
}
