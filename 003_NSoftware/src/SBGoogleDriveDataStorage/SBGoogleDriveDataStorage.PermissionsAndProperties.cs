using System;
using SBJSON;
using SBHTTPSCommon;

namespace SBGoogleDriveDataStorage
{
	public partial class EElGoogleDriveServerError
	{
		/// <summary>
		/// The error of a failed call from the "error" object of the reply (Drive API form:
		/// {"code": 404, "message": "...", "errors": [{"domain": "global", "reason": "notFound", ...}]}):
		/// Code is the first entry's reason, Description the message, Domain the first entry's domain.
		/// </summary>
		public EElGoogleDriveServerError(int AErrorCode, int ASupplErrorCode, TElJsonObject AError)
			: base(AErrorCode, ASupplErrorCode, ErrorText(AError))
		{
			FCode = "";
			FDescription = "";
			FDomain = "";
			if (AError == null)
			{
				return;
			}
			FDescription = AError.GetStringValue("message", "");
			TElJsonArray Errors = AError.GetArrayIfExists("errors");
			TElJsonObject First = (Errors != null && Errors.Length > 0) ? Errors.GetObjectIfExists(0) : null;
			if (First != null)
			{
				FCode = First.GetStringValue("reason", "");
				FDomain = First.GetStringValue("domain", "");
			}
		}

		private static string ErrorText(TElJsonObject AError)
		{
			string Message = AError == null ? "" : AError.GetStringValue("message", "");
			return Message.Length > 0 ? "Google Drive server error: " + Message : "Google Drive server error";
		}
	}

	public partial class TElGoogleDriveDataStorage
	{
		private static string PropertiesField(TSBGoogleDrivePropertyVisibility Visibility)
		{
			// Drive v3 keeps private (application) properties in appProperties and public ones in
			// properties.
			return Visibility == TSBGoogleDrivePropertyVisibility.gdpvPublic ? "properties" : "appProperties";
		}

		private string PermissionUrl(string FileID, string PermissionID, string Fields)
		{
			string Path = "/permissions";
			if (!SBStrUtils.__Global.StringIsEmpty(PermissionID))
			{
				Path = Path + "/" + SBEncoding.__Global.URLEncode(PermissionID);
			}
			string Url = FileComposeUrl(FileID, Path, Fields);
			if (FUseTeamDrives)
			{
				Url = Url + "supportsTeamDrives=true&";
			}
			return Url;
		}

		private static void FreeJson(ref TElJsonObject Obj)
		{
			object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = null;
		}

		/// <summary>
		/// Clears the trashed flag of a file (the counterpart of FileTrash).
		/// </summary>
		protected internal TElJsonObject FileUntrash(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			TElJsonObject Info = new TElJsonObject();
			try
			{
				Info.SetBooleanValue("trashed", false);
				return FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Info, Fields, Obj);
			}
			finally
			{
				FreeJson(ref Info);
			}
		}

		/// <summary>
		/// Opens a resumable upload session that replaces the content of an existing file and
		/// returns the session URL (the Location header), as FileInsert does for new files.
		/// </summary>
		protected internal string FileUpdate(string FileID, bool KeepRevisionForever, bool UpdateViewedDate)
		{
			string Url = "https://www.googleapis.com/upload/drive/v3/files/" + SBEncoding.__Global.URLEncode(FileID) + "?uploadType=resumable";
			if (KeepRevisionForever)
			{
				Url = Url + "&keepRevisionForever=true";
			}
			if (FUseTeamDrives)
			{
				Url = Url + "&supportsTeamDrives=true";
			}
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Res = null;
			try
			{
				if (UpdateViewedDate)
				{
					Info.SetStringValue("viewedByMeTime", SBUtils.__Global.DateTimeToRFC3339(SBUtils.__Global.DateTimeNow(), true));
				}
				int Code = PerformPatch(Url, Info, true, out Res);
				if (Code != 200)
				{
					RaiseServerError(Code, ref Res);
				}
			}
			finally
			{
				FreeJson(ref Info);
				FreeJson(ref Res);
			}
			string Location = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Location");
			if (SBStrUtils.__Global.StringIsEmpty(Location))
			{
				throw new EElGoogleDriveDataStorageError(129057, "Failed to start a resumable upload session: no session id returned");
			}
			return Location;
		}

		protected internal TElJsonObject PermissionCreate(string FileID, TSBGoogleDriveUserRole Role, TSBGoogleDrivePermissionScope AccountType,
			bool AllowFileDiscovery, string Domain, string EmailAddress, string EMailMessage, bool SendNotificationEMails, string Fields)
		{
			string Url = PermissionUrl(FileID, "", Fields);
			Url = Url + "sendNotificationEmail=" + (SendNotificationEMails ? "true" : "false") + "&";
			if (SendNotificationEMails && !SBStrUtils.__Global.StringIsEmpty(EMailMessage))
			{
				Url = Url + "emailMessage=" + SBEncoding.__Global.URLEncode(EMailMessage) + "&";
			}
			if (Role == TSBGoogleDriveUserRole.gdurOwner)
			{
				Url = Url + "transferOwnership=true&";
			}
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Res = null;
			try
			{
				Info.SetStringValue("role", __Global.UserRoleToStr(Role));
				Info.SetStringValue("type", __Global.AccountTypeToStr(AccountType));
				if (AccountType == TSBGoogleDrivePermissionScope.gdpsUser || AccountType == TSBGoogleDrivePermissionScope.gdpsGroup)
				{
					Info.SetStringValue("emailAddress", EmailAddress);
				}
				else if (AccountType == TSBGoogleDrivePermissionScope.gdpsDomain)
				{
					Info.SetStringValue("domain", Domain);
				}
				if (AccountType == TSBGoogleDrivePermissionScope.gdpsDomain || AccountType == TSBGoogleDrivePermissionScope.gdpsAnyone)
				{
					Info.SetBooleanValue("allowFileDiscovery", AllowFileDiscovery);
				}
				int Code = PerformPost(Url, Info, false, out Res);
				if (Code != 200)
				{
					RaiseServerError(Code, ref Res);
				}
			}
			finally
			{
				FreeJson(ref Info);
			}
			return Res;
		}

		protected internal void PermissionDelete(string FileID, string PermissionID)
		{
			TElJsonObject Res;
			int Code = PerformDelete(PermissionUrl(FileID, PermissionID, ""), true, out Res);
			if (Code != 204 && Code != 200)
			{
				RaiseServerError(Code, ref Res);
			}
			FreeJson(ref Res);
		}

		/// <summary>
		/// Reads one permission; with Obj given the reply is loaded into it (merged) and null is
		/// returned, otherwise the reply belongs to the caller.
		/// </summary>
		protected internal TElJsonObject PermissionGet(string FileID, string PermissionID, string Fields, TElGoogleDrivePermission Obj)
		{
			TElJsonObject Res;
			int Code = PerformGet(PermissionUrl(FileID, PermissionID, Fields), false, out Res);
			if (Code != 200)
			{
				RaiseServerError(Code, ref Res);
			}
			if (Obj != null)
			{
				try
				{
					Obj.Load(Res, true);
				}
				finally
				{
					FreeJson(ref Res);
				}
			}
			return Res;
		}

		protected internal TElJsonObject PermissionList(string FileID, string Fields)
		{
			TElJsonObject Res;
			int Code = PerformGet(PermissionUrl(FileID, "", Fields), false, out Res);
			if (Code != 200)
			{
				RaiseServerError(Code, ref Res);
			}
			return Res;
		}

		/// <summary>
		/// Changes the role of a permission; Update is how the reply is loaded into Obj (merged
		/// into its fields), TransferOwnership is required by the service for the owner role.
		/// </summary>
		protected internal TElJsonObject PermissionSet(string FileID, string PermissionID, TSBGoogleDriveUserRole Role, bool Update,
			bool TransferOwnership, string Fields, TElGoogleDrivePermission Obj)
		{
			string Url = PermissionUrl(FileID, PermissionID, Fields);
			if (TransferOwnership)
			{
				Url = Url + "transferOwnership=true&";
			}
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Res = null;
			try
			{
				Info.SetStringValue("role", __Global.UserRoleToStr(Role));
				int Code = PerformPatch(Url, Info, false, out Res);
				if (Code != 200)
				{
					RaiseServerError(Code, ref Res);
				}
			}
			finally
			{
				FreeJson(ref Info);
			}
			if (Obj != null)
			{
				try
				{
					Obj.Load(Res, Update);
				}
				finally
				{
					FreeJson(ref Res);
				}
			}
			return Res;
		}

		/// <summary>
		/// The properties of one visibility as a JSON object of key/value pairs (empty when the
		/// file has none); the object belongs to the caller.
		/// </summary>
		protected internal TElJsonObject PropertyList(string FileID, TSBGoogleDrivePropertyVisibility Visibility)
		{
			string Field = PropertiesField(Visibility);
			TElJsonObject Res = FileGet(FileID, Field, null);
			try
			{
				TElJsonObject Props = Res == null ? null : Res.GetObjectIfExists(Field);
				return Props == null ? new TElJsonObject() : (TElJsonObject)Props.Clone();
			}
			finally
			{
				FreeJson(ref Res);
			}
		}

		/// <summary>
		/// Reads one property's value into Obj and returns it; a key the file does not carry
		/// raises error 129068 when MustExist is set, else gives "".
		/// </summary>
		protected internal string PropertyGet(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility, bool MustExist,
			TElGoogleDriveProperty Obj)
		{
			TElJsonObject Props = PropertyList(FileID, Visibility);
			try
			{
				if (!Props.ValueExists(Key) || Props.IsNullValue(Key))
				{
					if (MustExist)
					{
						throw new EElGoogleDriveDataStorageError(129068, "Property with key \"{0}\" and visibility \"{1}\" could not be found", Key,
							Visibility == TSBGoogleDrivePropertyVisibility.gdpvPublic ? "public" : "private");
					}
					if (Obj != null)
					{
						Obj.Load(Key, "", Visibility);
					}
					return "";
				}
				string Value = Props.GetStringValue(Key, "");
				if (Obj != null)
				{
					Obj.Load(Key, Value, Visibility);
				}
				return Value;
			}
			finally
			{
				FreeJson(ref Props);
			}
		}

		/// <summary>
		/// Sets (adds or changes) a property by patching the file; Obj takes the value the
		/// service answers.
		/// </summary>
		protected internal void PropertySet(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility, string Value,
			TElGoogleDriveProperty Obj)
		{
			string Field = PropertiesField(Visibility);
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Props = new TElJsonObject();
			TElJsonObject Res = null;
			try
			{
				Props.SetStringValue(Key, Value);
				Info.SetObject(Field, Props);
				Res = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Info, Field, null);
				if (Obj != null)
				{
					TElJsonObject Answer = Res == null ? null : Res.GetObjectIfExists(Field);
					Obj.Load(Key, Answer == null ? Value : Answer.GetStringValue(Key, Value), Visibility);
				}
			}
			finally
			{
				FreeJson(ref Info);
				FreeJson(ref Res);
			}
		}

		/// <summary>
		/// Removes a property: the service drops a key patched to null.
		/// </summary>
		protected internal void PropertyDelete(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			string Field = PropertiesField(Visibility);
			TElJsonObject Info = new TElJsonObject();
			TElJsonObject Props = new TElJsonObject();
			TElJsonObject Res = null;
			try
			{
				Props.SetValue(Key, new TElJsonValue());
				Info.SetObject(Field, Props);
				Res = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, Info, "id", null);
			}
			finally
			{
				FreeJson(ref Info);
				FreeJson(ref Res);
			}
		}
	}
}
