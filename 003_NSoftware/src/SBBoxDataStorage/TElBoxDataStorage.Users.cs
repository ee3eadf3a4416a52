/*
 * Wraps the user and user email-alias endpoints of a cloud storage REST API, and implements the
 * storage overrides for updating, acquiring and deleting objects and for reporting features. Each
 * request method builds its address through UserComposeUrl, or through UserEmailAliasComposeUrl,
 * which feeds it. It then sends the request with PerformGet, PerformPost, PerformPut or
 * PerformDelete. Any status other than the one expected goes to RaiseServerError: 200 for reads
 * and updates, 201 for creation, 204 for deletion. Where a caller passes a target object, the JSON
 * response is loaded into it and then released; otherwise the JSON itself is handed back. Most
 * methods write their inputs and results to the shared debug dumper, but only when one is set and
 * its level is not ddlNone.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDumper;
using SBEncoding;
using SBJSON;
using SBStrUtils;
using SBStreams;
using SBUtils;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Sends a PUT of Data to either the folder or the file address of ObjectId. If Obj is
		/// given, the response is loaded into Obj before it is released.
		/// </summary>
		protected internal TElJsonObject ObjectUpdate(
			string ObjectId, string ETag, string Fields, bool ObjectIsFolder, TElJsonObject Data, 
			TElBoxDataStorageObject Obj)
		{
			string Url = null;
			TElJsonObject ServerResult = null;
			int Code = 0;
			// The whole logging block is skipped when no dumper is set or its level is ddlNone, so
			// the Text of Data is only built when it will be written.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"ObjectUpdate", "ObjectId: " + ObjectId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"ObjectUpdate", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"ObjectUpdate", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"ObjectUpdate", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"ObjectUpdate", "Data: " + Data.Text);
				}
				if (Obj == null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"ObjectUpdate", "Obj: NULL");
				}
			}
			// ObjectIsFolder alone picks the address builder, so a file ID sent with
			// ObjectIsFolder true is addressed as a folder. The file builder gets false as its
			// extra argument.
			if (ObjectIsFolder)
				Url = FolderComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, Fields);
			else
				Url = FileComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, Fields, false);
			// ETag is handed to PerformPut together with the JSON body; the user and alias
			// requests below pass an empty string in this position.
			Code = PerformPut(Url, ETag, Data, false, out ServerResult);
			if (Code != 200)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
			// The result is logged before Obj takes it over, because the JSON may be released just
			// after.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"ObjectUpdate", "Result: " + ServerResult.Text);
			}
			// With Obj set, the finally block hands the response to FreeAndNil even when Load
			// throws. What comes back is whatever reference FreeAndNil leaves, so the caller
			// should read the data from Obj.
			if (Obj != null)
			{
				try
				{
					Obj.Load(ServerResult, true);
				}
				finally
				{
					object TempObj = ServerResult;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					ServerResult = (TElJsonObject) TempObj;
				}
			}
			return ServerResult;
		}

		/// <summary>
		/// Builds the users endpoint address. UserId and AdditionalPath are appended only when they
		/// are not empty, and a query part with the encoded field list follows. For example, UserId
		/// "42" with empty AdditionalPath and Fields gives the users base followed by "/42?".
		/// </summary>
		protected internal string UserComposeUrl(string UserId, string AdditionalPath, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserComposeUrl", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserComposeUrl", "Fields: " + Fields);
			}
			System.Text.StringBuilder Builder = new System.Text.StringBuilder("https://api.box.com/2.0/users");
			if (!SBStrUtils.__Global.StringIsEmpty(UserId))
			{
				// The slash is added here, but AdditionalPath must bring its own leading slash, as
				// UserEmailAliasComposeUrl's "/email_aliases" does.
				Builder.Append('/');
				Builder.Append(UserId);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
				Builder.Append(AdditionalPath);
			// The '?' is appended even when there is no query. A non-empty Fields adds
			// "fields=<encoded Fields>&", leaving a trailing '&' in place.
			Builder.Append('?');
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			{
				Builder.Append("fields");
				Builder.Append('=');
				Builder.Append(SBEncoding.__Global.URLEncode(Fields));
				Builder.Append('&');
			}
			string Result = Builder.ToString();
			// The builder passes through FreeAndNil only after ToString has copied its contents
			// into Result.
			object TempObj = Builder;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Builder = (System.Text.StringBuilder) TempObj;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserComposeUrl", "Result: " + Result);
			}
			return Result;
		}
		
		/// <summary>
		/// Creates a user by POSTing Props to the bare users address, with no user ID, and returns
		/// the server's JSON response. Only status 201 is taken as success.
		/// </summary>
		protected internal TElJsonObject UserCreate(TElJsonObject Props, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Props != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"UserCreate", "Props: " + Props.Text);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserCreate", "Fields: " + Fields);
			}
			string Url = UserComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
			TElJsonObject ServerResult = null;
			int Code;
			// A null Props selects the PerformPost overload that takes no body, so the request
			// goes out with no JSON at all rather than with an empty object.
			if (Props != null)
				Code = PerformPost(Url, SBStrUtils.__Global.EmptyString, Props, false, out ServerResult);
			else
				Code = PerformPost(Url, SBStrUtils.__Global.EmptyString, false, out ServerResult);
			if (Code != 201)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserCreate", "Result: " + ServerResult.Text);
			}
			return ServerResult;
		}

		/// <summary>
		/// Deletes one user. The address carries no field list, and 204 is the only status taken as
		/// success. The response object is not returned.
		/// </summary>
		protected internal void UserDelete(string UserId)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserDelete", "UserId: " + UserId);
			}
			string Url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			TElJsonObject ServerResult = null;
			// The true flag is passed to PerformDelete here and in UserEmailAliasDelete, while the
			// reads and updates pass false.
			int Code = PerformDelete(Url, SBStrUtils.__Global.EmptyString, true, out ServerResult);
			if (Code != 204)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
		}

		/// <summary>
		/// Reads one user with an optional field list. Like ObjectUpdate, it loads the response
		/// into Obj when Obj is given and then releases it.
		/// </summary>
		protected internal TElJsonObject UserGet(string UserId, string Fields, TElBoxUser Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserGet", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserGet", "Fields: " + Fields);
				if (Obj == null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"UserGet", "Obj: NULL");
				}
			}
			string Url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			TElJsonObject ServerResult = null;
			int Code = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out ServerResult);
			if (Code != 200)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserGet", "Result: " + ServerResult.Text);
			}
			if (Obj != null)
			{
				try
				{
					// The finally block releases the response whether or not Load succeeds, so a
					// failed Load never leaves the JSON behind.
					Obj.Load(ServerResult, true);
				}
				finally
				{
					object TempObj = ServerResult;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					ServerResult = (TElJsonObject) TempObj;
				}
			}
			return ServerResult;
		}

		/// <summary>
		/// Uses the same address as UserCreate, built with no user ID, but sends a GET. The result
		/// is the raw listing JSON, returned to the caller, with no object to load it into.
		/// </summary>
		protected internal TElJsonObject UserList(string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserList", "Fields: " + Fields);
			}
			string Url = UserComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
			TElJsonObject ServerResult = null;
			int Code = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out ServerResult);
			if (Code != 200)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserList", "Result: " + ServerResult.Text);
			}
			return ServerResult;
		}

		/// <summary>
		/// Updates a user by PUTting the serialized Changes as application/json. Unlike
		/// ObjectUpdate, the body is sent as a stream, and no field list is put in the address.
		/// </summary>
		protected internal TElJsonObject UserUpdate(string UserId, TElJsonObject Changes, TElBoxUser Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserUpdate", "UserId: " + UserId);
				if (Changes != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"UserUpdate", "Changes: " + Changes.Text);
				}
				if (Obj == null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
						"UserUpdate", "Obj: NULL");
				}
			}
			string Url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			TElJsonObject ServerResult = null;
			MemoryStream Data = new MemoryStream();
			try
			{
				// Changes is written into a memory stream first, because this PerformPut overload
				// takes a stream and a content type rather than a JSON object.
				Changes.Write(Data);
				// Rewinding to 0 is needed because Write leaves the position at the end. Without
				// it, PerformPut would start reading there and find no bytes to send.
				SBStreams.__Global.SetStreamPosition(Data, 0L);
				int Code = PerformPut(Url, SBStrUtils.__Global.EmptyString, Data, "application/json", false, out ServerResult);
				if (Code != 200)
					RaiseServerError(Code, ref ServerResult);
			}
			finally
			{
				// The stream is released and the URL string handed to ReleaseString in the finally
				// block. This happens even when the PUT or RaiseServerError throws.
				object TempObj = Data;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Data = (MemoryStream) TempObj;
				SBUtils.__Global.ReleaseString(ref Url);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserUpdate", "Result: " + ServerResult.Text);
			}
			if (Obj != null)
			{
				try
				{
					// As in UserGet, a supplied Obj takes over the response, which is then
					// released.
					Obj.Load(ServerResult, true);
				}
				finally
				{
					object TempObj = ServerResult;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					ServerResult = (TElJsonObject) TempObj;
				}
			}
			return ServerResult;
		}


		/// <summary>
		/// Builds the alias address for a user. It prepares "/email_aliases", plus "/" and AliasId
		/// when an alias is named, and passes that to UserComposeUrl as AdditionalPath. For
		/// example, UserId "42" and AliasId "7" give the users base plus "/42/email_aliases/7?".
		/// </summary>
		protected internal string UserEmailAliasComposeUrl(string UserId, string AliasId, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasComposeUrl", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasComposeUrl", "AliasId: " + AliasId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasComposeUrl", "Fields: " + Fields);
			}
			System.Text.StringBuilder Builder = new System.Text.StringBuilder("/email_aliases");
			if (!SBStrUtils.__Global.StringIsEmpty(AliasId))
			{
				Builder.Append('/');
				Builder.Append(AliasId);
			}
			// The variable AdditionalPath is reused: it holds the path part first, and then the
			// full address returned by UserComposeUrl.
			string AdditionalPath = Builder.ToString();
			object TempObj = Builder;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Builder = (System.Text.StringBuilder) TempObj;
			AdditionalPath = UserComposeUrl(UserId, AdditionalPath, Fields);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasComposeUrl", "Result: " + AdditionalPath);
			}
			return AdditionalPath;
		}
		
		/// <summary>
		/// Adds an alias by POSTing a small JSON body that has only the "email" key set to Email.
		/// 201 is the only status taken as success.
		/// </summary>
		protected internal TElJsonObject UserEmailAliasAdd(string UserId, string Email, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasAdd", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasAdd", "Email: " + Email);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasAdd", "Fields: " + Fields);
			}
			string Url = UserEmailAliasComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			// The body object is created by this method, so the finally block releases it along
			// with the URL, even if the POST fails.
			TElJsonObject Data = new TElJsonObject();
			TElJsonObject ServerResult = null;
			try
			{
				Data.SetStringValue("email", Email);
				int Code = PerformPost(Url, SBStrUtils.__Global.EmptyString, Data, false, out ServerResult);
				if (Code != 201)
					RaiseServerError(Code, ref ServerResult);
			}
			finally
			{
				object TempObj = Data;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Data = (TElJsonObject) TempObj;
				SBUtils.__Global.ReleaseString(ref Url);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasAdd", "Result: " + ServerResult.Text);
			}
			return ServerResult;
		}

		/// <summary>
		/// Removes one alias. UserEmailAliasComposeUrl appends AliasId only when it is non-empty,
		/// so an empty AliasId sends the DELETE to the user's alias collection instead.
		/// </summary>
		protected internal void UserEmailAliasDelete(string UserId, string AliasId)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasDelete", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasDelete", "AliasId: " + AliasId);
			}
			string Url = UserEmailAliasComposeUrl(UserId, AliasId, SBStrUtils.__Global.EmptyString);
			TElJsonObject ServerResult = null;
			int Code = PerformDelete(Url, SBStrUtils.__Global.EmptyString, true, out ServerResult);
			if (Code != 204)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
		}

		/// <summary>
		/// Lists a user's aliases with a GET to the alias collection address, built with no alias
		/// ID. The raw JSON response is returned as it is.
		/// </summary>
		protected internal TElJsonObject UserEmailAliasList(string UserId, string Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasList", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasList", "Fields: " + Fields);
			}
			string Url = UserEmailAliasComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			TElJsonObject ServerResult = null;
			int Code = PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out ServerResult);
			if (Code != 200)
				RaiseServerError(Code, ref ServerResult);
			SBUtils.__Global.ReleaseString(ref Url);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ServerResult != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"UserEmailAliasList", "Result: " + ServerResult.Text);
			}
			return ServerResult;
		}

		
		/// <summary>
		/// Fetches folder or file metadata and wraps it in a storage object. Params selects the
		/// target, and a null Params falls back to the folder with ID "0" together with a fixed
		/// field list.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(object Params)
		{
			string ID = SBStrUtils.__Global.EmptyString;
			string ETag = SBStrUtils.__Global.EmptyString;
			string Fields = SBStrUtils.__Global.EmptyString;
			bool Folder = false;
			bool Trashed = false;
			// With no parameters, the request reads folder "0" and asks for the long field list
			// below, trash excluded.
			if (Params == null)
			{
				ID = "0";
				Fields = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations";
				Folder = true;
				Trashed = false;
			}
			else
			{
				if (Params is TElBoxAcquireParams)
				{
					// The values are copied from TElBoxAcquireParams as given, and Fields may be
					// empty. The only change is that a folder request with an empty ID is
					// redirected to "0".
					ID = ((TElBoxAcquireParams) Params).ID;
					ETag = ((TElBoxAcquireParams) Params).ETag;
					Fields = ((TElBoxAcquireParams) Params).Fields;
					Folder = ((TElBoxAcquireParams) Params).Folder;
					Trashed = ((TElBoxAcquireParams) Params).Trashed;
					if (Folder && SBStrUtils.__Global.StringIsEmpty(ID))
						ID = "0";
				}
				else
					throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "ID: " + ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Folder: " + SBUtils.__Global.SBBoolToStr(Folder));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Trashed: " + SBUtils.__Global.SBBoolToStr(Trashed));
			}
			// The read-info operation is started before the request, and is finished further down
			// only after the object has been built.
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			TElJsonObject JsonData;
			// Folder chooses between FolderGet and FileGet. Both get a null target object, so the
			// JSON comes back for this method to wrap.
			if (Folder)
				JsonData = FolderGet(ID, ETag, Fields, Trashed, null);
			else
				JsonData = FileGet(ID, ETag, Fields, Trashed, null);
			TElBoxDataStorageObject ResultData;
			try
			{
				// CreateDataObject picks the object type from the JSON. A null result is reported
				// as error 129069, an invalid server response.
				ResultData = CreateDataObject(JsonData);
				if (ResultData == null)
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				try
				{
					// If Load throws, the half-built object is released and the exception is
					// rethrown, so nothing partly loaded is returned.
					ResultData.Load(JsonData, false);
				}
				catch (Exception)
				{
					object TempObj = ResultData;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					ResultData = (TElBoxDataStorageObject) TempObj;
					throw;
				}
			}
			finally
			{
				// The JSON is released in every case, after ResultData has loaded it or after a
				// failure.
				object TempObj = JsonData;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JsonData = (TElJsonObject) TempObj;
			}
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			TElCustomDataStorageObject ResultObj = ResultData;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && ResultObj != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Result Name: " + ResultObj.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(ResultObj.Secured));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", 
					"DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(ResultObj.RawSize));
			}
			return ResultObj;
		}

		/// <summary>
		/// Deletes a storage object on the server and then calls the base implementation. A null
		/// Obj returns at once, and any type other than TElBoxDataStorageObject is rejected with
		/// error 129030.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Params)
		{
			if (Obj == null)
				return;
			if (!(Obj is TElBoxDataStorageObject))
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			bool Trash;
			// Params, when present, is unboxed as a bool: null means no trash, and any other type
			// throws an InvalidCastException.
			if (Params == null)
				Trash = false;
			else
				Trash = (bool) Params;
			DSStartOperation(TSBDataStorageOperation.dsoDelete);
			// Trash is forwarded only to FolderDelete. Objects that are not folders are cast to
			// TElBoxFile and deleted by ID and ETag alone.
			if (Obj is TElBoxFolder)
				FolderDelete(((TElBoxFolder) Obj).ID, ((TElBoxFolder) Obj).ETag, Trash);
			else
				FileDelete(((TElBoxFile) Obj).ID, ((TElBoxFile) Obj).ETag);
			DSFinishOperation(TSBDataStorageOperation.dsoDelete);
			// The base call runs only after the server delete and DSFinishOperation have both
			// returned, so a failing request skips it.
			base.DSDeleteObject(ref Obj, Params);
		}

		/// <summary>
		/// Security metadata retrieval is not offered here: every call throws error 129067 and
		/// never returns a value.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Params, ref byte[] Metadata)
		{
			throw new EElBoxDataStorageError(129067, "This operation must not be executed");
		}

		/// <summary>
		/// Reports support for six features: object read and write, metadata get and set, copy and
		/// delete. Every other feature value gives false.
		/// </summary>
		protected internal override bool DSIsFeatureSupported(TSBDSDataStorageFeature Feature)
		{
			bool Result;
			switch (Feature)
			{
				case TSBDSDataStorageFeature.dsfObjectRead:
				case TSBDSDataStorageFeature.dsfObjectWrite:
				case TSBDSDataStorageFeature.dsfMetadataGet:
				case TSBDSDataStorageFeature.dsfMetadataSet:
				case TSBDSDataStorageFeature.dsfCopy:
				case TSBDSDataStorageFeature.dsfDelete:
					Result = true;
					break;

				default:
					Result = false;
					break;
			}
			return Result;
		}
	}
}
