/*
 * Models a user account read from JSON objects whose "type" is "user", plus several small holders
 * of parameter values. TElBoxUser extends TElBoxUserInfo, which holds id, login and name, with
 * profile, quota and flag fields. Load fills these fields from JSON and Clear resets them. The
 * setters never assign the cached fields themselves. Each setter either adds its key to a pending
 * JSON object opened by BeginUpdate, so that EndUpdate sends all the keys in one UserUpdate call,
 * or sends a one-key object through the owning storage right away. The parameter classes keep
 * their constructor values behind read-only properties and release their strings in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Runtime;
using System.Text;
using SBBaseClasses;
using SBDumper;
using SBStrUtils;
using SBUtils;

namespace SBBoxDataStorage
{
	/// <summary>
	/// Cached fields show the last JSON that was loaded. Changes are sent to the server through
	/// FStorage instead of being written to these fields.
	/// </summary>
	public class TElBoxUser
		: TElBoxUserInfo
	{
		protected internal string FAddress;

		protected internal string FAvatarURL;

		protected internal bool FCanSeeManagedUsers;

		protected internal DateTime FCreatedAt;

		/// <summary>
		/// Created in the constructor with this user as owner. Clear empties it but keeps the same
		/// instance, and Destroy frees it.
		/// </summary>
		protected internal TElBoxUserEmailAliases FEmailAliases;

		/// <summary>
		/// Stays null until a loaded JSON object has an "enterprise" object. Clear frees it, so the
		/// Enterprise property can return null.
		/// </summary>
		protected internal TElBoxEnterprise FEnterprise;

		protected internal bool FIsExemptFromDeviceLimits;

		protected internal bool FIsExemptFromLoginVerification;

		protected internal bool FIsSyncEnabled;

		protected internal string FJobTitle;

		protected internal string FLanguage;

		/// <summary>
		/// Filled only from "max_upload_size". No setter sends it back.
		/// </summary>
		protected internal long FMaxUploadSize;

		/// <summary>
		/// Like FEmailAliases, it is created once in the constructor, emptied by Clear and freed by
		/// Destroy.
		/// </summary>
		protected internal TElBoxGroupMemberships FMemberships;

		protected internal DateTime FModifiedAt;

		protected internal string FPhone;

		protected internal TSBBoxUserRole FRole;

		protected internal long FSpaceAmount;

		protected internal long FSpaceUsed;

		protected internal TSBBoxUserStatus FStatus;

		/// <summary>
		/// The owning storage. Delete and Destroy set it to null, and after that GetStorage throws
		/// for every server call.
		/// </summary>
		protected internal TElBoxDataStorage FStorage;

		/// <summary>
		/// Holds the pending batch of changes. It is non-null only between BeginUpdate and
		/// EndUpdate, and while it is non-null the setters add keys here instead of sending them.
		/// </summary>
		protected internal SBJSON.TElJsonObject FUpdate;

		/// <summary>
		/// Resets every profile field to its default. The alias and membership collections are
		/// emptied, not freed. FEnterprise and FUpdate are freed, so calling Clear during a batch
		/// discards the pending keys, and later setters send at once. base.Clear then empties id,
		/// login and name.
		/// </summary>
		protected internal override void Clear()
		{
			FAddress = SBStrUtils.__Global.EmptyString;
			FAvatarURL = SBStrUtils.__Global.EmptyString;
			FCanSeeManagedUsers = false;
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FIsExemptFromDeviceLimits = false;
			FIsExemptFromLoginVerification = false;
			FIsSyncEnabled = false;
			FJobTitle = SBStrUtils.__Global.EmptyString;
			FLanguage = SBStrUtils.__Global.EmptyString;
			FMaxUploadSize = 0L;
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FPhone = SBStrUtils.__Global.EmptyString;
			FRole = TSBBoxUserRole.burUnknown;
			FSpaceAmount = 0L;
			FSpaceUsed = 0L;
			FStatus = TSBBoxUserStatus.busUnknown;
			// These two collections must already exist, which is why the constructor creates them
			// before it calls Clear.
			FEmailAliases.Clear();
			FMemberships.Clear();
			{
				object TempObj_ = FEnterprise;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FEnterprise = (TElBoxEnterprise)TempObj_;
			}
			{
				object TempObj_ = FUpdate;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FUpdate = (SBJSON.TElJsonObject)TempObj_;
			}
			base.Clear();
		}

		/// <summary>
		/// Every server operation goes through this check. It raises error 129043 once the user is
		/// detached from its storage.
		/// </summary>
		protected internal TElBoxDataStorage GetStorage()
		{
			TElBoxDataStorage TempResult_ = default(TElBoxDataStorage);
			if (FStorage == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			TempResult_ = FStorage;
			return TempResult_;
		}

		/// <summary>
		/// With Update false the object is cleared first, so keys missing from Data end at their
		/// defaults. With Update true, most reads pass the current value as the fallback, so
		/// missing keys keep what was already loaded.
		/// </summary>
		protected internal override void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElBoxUser Self = this;
			// Writes debug output only when a dumper exists and its level is not dlNone. The full
			// JSON text is logged when Data is present.
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == TSBDumperLevel.dlNone))
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUser", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUser", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				Clear();
			}
			// Load(null, false) therefore only clears the object, and Load(null, true) changes
			// nothing.
			if (Data == null)
			{
				return;
			}
			// A missing "type" gives the empty string, which also fails the check. With Update
			// false the object has already been cleared before this throw.
			string VType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(VType, "user"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", VType, "user");
			}
			SBUtils.__Global.ReleaseString(ref VType);
			FID = Data.GetStringValue("id");
			FName = Data.GetStringValue("name", FName);
			FLogin = Data.GetStringValue("login", FLogin);
			// Dates are parsed only when present and non-empty. Otherwise the field keeps its
			// current value, which is the empty date after a clearing load.
			string VCreatedAt = Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(VCreatedAt))
			{
				FCreatedAt = __Global.ParseBoxDateTime(VCreatedAt);
				SBUtils.__Global.ReleaseString(ref VCreatedAt);
			}
			string VModifiedAt = Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(VModifiedAt))
			{
				FModifiedAt = __Global.ParseBoxDateTime(VModifiedAt);
				SBUtils.__Global.ReleaseString(ref VModifiedAt);
			}
			FLanguage = Data.GetStringValue("language", FLanguage);
			FSpaceAmount = Data.GetIntegerValue("space_amount", FSpaceAmount);
			FSpaceUsed = Data.GetIntegerValue("space_used", FSpaceUsed);
			FMaxUploadSize = Data.GetIntegerValue("max_upload_size", FMaxUploadSize);
			// Unlike most fields, status falls back to busUnknown and not to the current value. An
			// Update load without "status" therefore resets it.
			FStatus = __Global.StrToUserStatusDef(Data.GetStringValue("status", SBStrUtils.__Global.EmptyString), TSBBoxUserStatus.busUnknown);
			FJobTitle = Data.GetStringValue("job_title", FJobTitle);
			FPhone = Data.GetStringValue("phone", FPhone);
			FAddress = Data.GetStringValue("address", FAddress);
			FAvatarURL = Data.GetStringValue("avatar_url", FAvatarURL);
			// Role works like status: when the key is missing, an Update load resets it to
			// burUnknown.
			FRole = __Global.StrToUserRoleDef(Data.GetStringValue("role", SBStrUtils.__Global.EmptyString), TSBBoxUserRole.burUnknown);
			FCanSeeManagedUsers = Data.GetBooleanValue("can_see_managed_users", FCanSeeManagedUsers);
			FIsSyncEnabled = Data.GetBooleanValue("is_sync_enabled", FIsSyncEnabled);
			FIsExemptFromDeviceLimits = Data.GetBooleanValue("is_exempt_from_device_limits", FIsExemptFromDeviceLimits);
			FIsExemptFromLoginVerification = Data.GetBooleanValue("is_exempt_from_login_verification", FIsExemptFromLoginVerification);
			// If "enterprise" is missing, a full load frees the old object and an Update load
			// keeps it. If it is present, the existing object is reused and loaded in place, and
			// one is created only when none exists.
			SBJSON.TElJsonObject VEnterprise = Data.GetObjectIfExists("enterprise");
			if (VEnterprise == null)
			{
				if (!Update)
				{
					{
						object TempObj_ = FEnterprise;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						FEnterprise = (TElBoxEnterprise)TempObj_;
					}
				}
			}
			else
			{
				if (FEnterprise == null)
				{
					FEnterprise = new TElBoxEnterprise();
				}
				FEnterprise.Load(VEnterprise);
			}
		}

		/// <summary>
		/// Does not assign FAddress. Inside a batch the key is added to FUpdate. Otherwise a
		/// one-key JSON object goes straight to UserUpdate and is freed in finally, even when the
		/// call throws.
		/// </summary>
		protected internal void SetAddress(string Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("address", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("address", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same batch-or-send pattern as SetAddress, under the boolean key
		/// "can_see_managed_users".
		/// </summary>
		protected internal void SetCanSeeManagedUsers(bool Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetBooleanValue("can_see_managed_users", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetBooleanValue("can_see_managed_users", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Batches the "is_exempt_from_device_limits" flag or sends it at once, following the
		/// pattern of SetAddress.
		/// </summary>
		protected internal void SetIsExemptFromDeviceLimits(bool Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetBooleanValue("is_exempt_from_device_limits", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetBooleanValue("is_exempt_from_device_limits", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Batches the "is_exempt_from_login_verification" flag or sends it at once.
		/// </summary>
		protected internal void SetIsExemptFromLoginVerification(bool Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetBooleanValue("is_exempt_from_login_verification", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetBooleanValue("is_exempt_from_login_verification", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Batches the "is_sync_enabled" flag or sends it at once.
		/// </summary>
		protected internal void SetIsSyncEnabled(bool Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetBooleanValue("is_sync_enabled", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetBooleanValue("is_sync_enabled", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Sends or batches "job_title". FJobTitle changes only when the user is loaded again.
		/// </summary>
		protected internal void SetJobTitle(string Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("job_title", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("job_title", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Sends or batches "language" as given. The value is not checked here.
		/// </summary>
		protected internal void SetLanguage(string Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("language", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("language", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Sends or batches "name". The inherited FName is not touched here.
		/// </summary>
		protected internal void SetName(string Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("name", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("name", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Sends or batches "phone" with the same pattern as the other string setters.
		/// </summary>
		protected internal void SetPhone(string Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("phone", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("phone", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// The enum is converted to text once, before the branch, so the batched path and the
		/// direct path send the same string.
		/// </summary>
		protected internal void SetRole(TSBBoxUserRole Value)
		{
			TElBoxUser Self = this;
			string VRole = __Global.UserRoleToStr(Value);
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("role", VRole);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("role", VRole);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Sends the value as a JSON integer under "space_amount", not as a string.
		/// </summary>
		protected internal void SetSpaceAmount(long Value)
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				FUpdate.SetIntegerValue("space_amount", Value);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetIntegerValue("space_amount", Value);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Converts the status to text once, as SetRole does, and then batches or sends it.
		/// </summary>
		protected internal void SetStatus(TSBBoxUserStatus Value)
		{
			TElBoxUser Self = this;
			string VStatus = __Global.UserStatusToStr(Value);
			if (FUpdate != null)
			{
				FUpdate.SetStringValue("status", VStatus);
			}
			else
			{
				SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
				try
				{
					VData.SetStringValue("status", VStatus);
					Self.GetStorage().UserUpdate(FID, VData, this);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// The collections must exist before Clear runs, because Clear calls their Clear methods.
		/// FEnterprise and FUpdate start as null.
		/// </summary>
		public TElBoxUser(TElBoxDataStorage AStorage)
		{
			FStorage = AStorage;
			FEmailAliases = new TElBoxUserEmailAliases(this);
			FEnterprise = null;
			FMemberships = new TElBoxGroupMemberships(this);
			FUpdate = null;
			Clear();
		}

		/// <summary>
		/// Frees every owned object, including any pending batch that was never sent. It drops the
		/// storage reference without freeing it, because the storage is not owned by this user.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			SBUtils.__Global.ReleaseString(ref FAvatarURL);
			SBUtils.__Global.ReleaseString(ref FJobTitle);
			SBUtils.__Global.ReleaseString(ref FLanguage);
			SBUtils.__Global.ReleaseString(ref FPhone);
			{
				object TempObj_ = FEmailAliases;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FEmailAliases = (TElBoxUserEmailAliases)TempObj_;
			}
			{
				object TempObj_ = FEnterprise;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FEnterprise = (TElBoxEnterprise)TempObj_;
			}
			{
				object TempObj_ = FMemberships;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FMemberships = (TElBoxGroupMemberships)TempObj_;
			}
			{
				object TempObj_ = FUpdate;
				SBUtils.__Global.FreeAndNil(ref TempObj_);
				FUpdate = (SBJSON.TElJsonObject)TempObj_;
			}
			FStorage = null;
			base.Destroy();
		}

		public override void Assign(TElBoxUserInfo Source)
		{
			// base.Assign calls the virtual Clear, which is this class's override. Assigning
			// therefore resets every profile field and frees FEnterprise and any pending batch
			// before id, login and name are copied.
			base.Assign(Source);
			if (!(Source is TElBoxUser))
			{
				return;
			}
		}

		/// <summary>
		/// Starts a batch, or restarts one that is already open. Calling it twice discards the keys
		/// collected after the first call.
		/// </summary>
		public void BeginUpdate()
		{
			if (FUpdate == null)
			{
				FUpdate = new SBJSON.TElJsonObject();
			}
			else
			{
				FUpdate.Clear();
			}
		}

		/// <summary>
		/// The copy is attached to the same storage and is filled through Assign.
		/// </summary>
		public override TElBoxUserInfo Clone()
		{
			TElBoxUserInfo TempResult_ = default(TElBoxUserInfo);
			TElBoxUserInfo VResult = null;
			VResult = new TElBoxUser(FStorage);
			VResult.Assign(this);
			TempResult_ = VResult;
			VResult = null;
			return TempResult_;
		}

		/// <summary>
		/// Deletes on the server first. If that call throws, the user stays in the storage's FUsers
		/// list and stays attached. After success it is removed and detached, so every later setter
		/// or Refresh raises error 129043.
		/// </summary>
		public void Delete()
		{
			TElBoxUser Self = this;
			Self.GetStorage().UserDelete(FID);
			FStorage.FUsers.Remove(this);
			FStorage = null;
		}

		/// <summary>
		/// Does nothing when no batch is open. The batch is freed only after UserUpdate returns, so
		/// if that call throws, FUpdate stays open and the keys remain pending.
		/// </summary>
		public void EndUpdate()
		{
			TElBoxUser Self = this;
			if (FUpdate != null)
			{
				Self.GetStorage().UserUpdate(FID, FUpdate, this);
				{
					object TempObj_ = FUpdate;
					SBUtils.__Global.FreeAndNil(ref TempObj_);
					FUpdate = (SBJSON.TElJsonObject)TempObj_;
				}
			}
		}

		/// <summary>
		/// The ID is saved before Clear, because Clear empties FID. With RequestSpecialFields an
		/// explicit comma-separated field list is requested. Otherwise an empty field string is
		/// passed to UserGet.
		/// </summary>
		public void Refresh(bool RequestSpecialFields = false)
		{
			TElBoxUser Self = this;
			string VID = FID;
			Clear();
			if (RequestSpecialFields)
			{
				Self.GetStorage().UserGet(VID, "name,login,created_at,modified_at,language,space_amount,space_used,max_upload_size,status,job_title,phone,address,avatar_url,role,tracking_codes,can_see_managed_users,is_sync_enabled,is_exempt_from_device_limits,is_exempt_from_login_verification,enterprise", this);
			}
			else
			{
				Self.GetStorage().UserGet(VID, SBStrUtils.__Global.EmptyString, this);
			}
		}

		/// <summary>
		/// Sends a PUT whose JSON body is {"enterprise": null} to the user's URL with a notify=true
		/// or notify=false query value. Afterwards the user is dropped from the storage's FUsers
		/// list but keeps its FStorage reference. This differs from Delete.
		/// </summary>
		public void RemoveFromEnterprise(bool Notify)
		{
			TElBoxUser Self = this;
			SBJSON.TElJsonObject VData = default(SBJSON.TElJsonObject);
			System.IO.Stream VStream = new MemoryStream();
			try
			{
				VData = new SBJSON.TElJsonObject();
				try
				{
					// A JSON value with IsNull set is written as a literal null, not as an empty
					// string.
					SBJSON.TElJsonValue VOp = new SBJSON.TElJsonValue();
					VOp.IsNull = true;
					VData["enterprise"] = VOp;
					VData.Write(VStream);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
				// GetStorage runs here, so the later direct uses of FStorage happen only after the
				// null check has passed.
				string VURL = Self.GetStorage().UserComposeUrl(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
				StringBuilder VBuf = new StringBuilder(VURL);
				// The query text is appended directly to the composed URL, with no separator added
				// in this method.
				VBuf.Append("notify");
				VBuf.Append('=');
				if (Notify)
				{
					VBuf.Append("true");
				}
				else
				{
					VBuf.Append("false");
				}
				VURL = VBuf.ToString();
				{
					object TempObj_ = VBuf;
					SBUtils.__Global.FreeAndNil(ref TempObj_);
					VBuf = (StringBuilder)TempObj_;
				}
				// Write left the stream at its end. It is rewound to 0 so that PerformPut sends
				// the whole body.
				SBStreams.__Global.SetStreamPosition(VStream, 0L);
				// VData was freed above and is reused here as the out response from PerformPut.
				FStorage.PerformPut(VURL, SBStrUtils.__Global.EmptyString, VStream, "application/json", false, out VData);
			}
			finally
			{
				{
					object TempObj_ = VStream;
					SBUtils.__Global.FreeAndNil(ref TempObj_);
					VStream = (System.IO.Stream)TempObj_;
				}
			}
			FStorage.FUsers.Remove(this);
			// When the PUT returns a JSON object, it is merged with Update true and then freed.
			// Fields missing from the response keep their values, except role and status.
			if (VData != null)
			{
				try
				{
					Load(VData, true);
				}
				finally
				{
					{
						object TempObj_ = VData;
						SBUtils.__Global.FreeAndNil(ref TempObj_);
						VData = (SBJSON.TElJsonObject)TempObj_;
					}
				}
			}
		}

		/// <summary>
		/// Always sends at once, even while a batch is open, because it never looks at FUpdate.
		/// </summary>
		public void RequestPasswordReset()
		{
			TElBoxUser Self = this;
			SBJSON.TElJsonObject VData = new SBJSON.TElJsonObject();
			try
			{
				VData.SetBooleanValue("is_password_reset_required", true);
				Self.GetStorage().UserUpdate(FID, VData, this);
			}
			finally
			{
				{
					object TempObj_ = VData;
					SBUtils.__Global.FreeAndNil(ref TempObj_);
					VData = (SBJSON.TElJsonObject)TempObj_;
				}
			}
		}

		/// <summary>
		/// Each settable property returns the cached field. Its setter calls the matching Set
		/// method, which does not assign that field itself.
		/// </summary>
		public string Address
		{
			get
			{
				return FAddress;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetAddress(value);
			}
		}

		public bool CanSeeManagedUsers
		{
			get
			{
				return FCanSeeManagedUsers;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetCanSeeManagedUsers(value);
			}
		}

		/// <summary>
		/// Returns the same instance for the whole lifetime of the user, because Clear only empties
		/// it.
		/// </summary>
		public TElBoxUserEmailAliases EmailAliases
		{
			get
			{
				return FEmailAliases;
			}
		}

		/// <summary>
		/// Can be null when the last JSON that was loaded had no "enterprise" object.
		/// </summary>
		public TElBoxEnterprise Enterprise
		{
			get
			{
				return FEnterprise;
			}
		}

		/// <summary>
		/// Hides the base property but returns the same FID.
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
		}

		public bool IsExemptFromDeviceLimits
		{
			get
			{
				return FIsExemptFromDeviceLimits;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetIsExemptFromDeviceLimits(value);
			}
		}

		public bool IsExemptFromLoginVerification
		{
			get
			{
				return FIsExemptFromLoginVerification;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetIsExemptFromLoginVerification(value);
			}
		}

		public bool IsSyncEnabled
		{
			get
			{
				return FIsSyncEnabled;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetIsSyncEnabled(value);
			}
		}

		public string Login
		{
			get
			{
				return FLogin;
			}
		}

		public TElBoxGroupMemberships Memberships
		{
			get
			{
				return FMemberships;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetName(value);
			}
		}

		public string JobTitle
		{
			get
			{
				return FJobTitle;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetJobTitle(value);
			}
		}

		public string Language
		{
			get
			{
				return FLanguage;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetLanguage(value);
			}
		}

		public string Phone
		{
			get
			{
				return FPhone;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetPhone(value);
			}
		}

		public TSBBoxUserRole Role
		{
			get
			{
				return FRole;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetRole(value);
			}
		}

		/// <summary>
		/// The setter sends "space_amount". SpaceUsed below has no setter.
		/// </summary>
		public long SpaceAmount
		{
			get
			{
				return FSpaceAmount;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetSpaceAmount(value);
			}
		}

		public long SpaceUsed
		{
			get
			{
				return FSpaceUsed;
			}
		}

		public TSBBoxUserStatus Status
		{
			get
			{
				return FStatus;
			}
			
			set
			{
				TElBoxUser Self = this;
				Self.SetStatus(value);
			}
		}
	}

	/// <summary>
	/// Base record holding only id, login and name. Its Load accepts the same "user" type as the
	/// derived class.
	/// </summary>
	public class TElBoxUserInfo
		: TSBDisposableBase
	{
		protected internal string FID;

		protected internal string FLogin;

		protected internal string FName;

		/// <summary>
		/// Virtual, so when the base Assign or Load runs on a TElBoxUser, the derived Clear also
		/// resets the profile fields.
		/// </summary>
		protected internal virtual void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.ReleaseString(ref FLogin);
			FLogin = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.ReleaseString(ref FName);
			FName = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// Follows the same clear, log and type-check steps as the override. Here "login" is read
		/// without a fallback, while "name" keeps its current value when the key is missing.
		/// </summary>
		protected internal virtual void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElBoxUserInfo Self = this;
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == TSBDumperLevel.dlNone))
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserInfo", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserInfo", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				Clear();
			}
			if (Data == null)
			{
				return;
			}
			string VType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(VType, "user"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", VType, "user");
			}
			SBUtils.__Global.ReleaseString(ref VType);
			FID = Data.GetStringValue("id");
			FLogin = Data.GetStringValue("login");
			FName = Data.GetStringValue("name", FName);
		}

		public TElBoxUserInfo()
			: base()
		{
			FID = SBStrUtils.__Global.EmptyString;
			FLogin = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FLogin);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		/// <summary>
		/// Clears first, so a null Source leaves an emptied object. The copy takes only the three
		/// base fields.
		/// </summary>
		public virtual void Assign(TElBoxUserInfo Source)
		{
			Clear();
			if (Source == null)
			{
				return;
			}
			FID = Source.FID;
			FLogin = Source.FLogin;
			FName = Source.FName;
		}

		/// <summary>
		/// Always builds a plain TElBoxUserInfo. TElBoxUser overrides this method to keep the
		/// derived type.
		/// </summary>
		public virtual TElBoxUserInfo Clone()
		{
			TElBoxUserInfo TempResult_ = default(TElBoxUserInfo);
			TElBoxUserInfo VResult = null;
			VResult = new TElBoxUserInfo();
			VResult.Assign(this);
			TempResult_ = VResult;
			VResult = null;
			return TempResult_;
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		public string Login
		{
			get
			{
				return FLogin;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}
	}

	/// <summary>
	/// Holds an id, ETag, field list and folder and trashed flags. All values are fixed at
	/// construction and read-only afterwards.
	/// </summary>
	internal class TElBoxAcquireParams
		: TSBDisposableBase
	{
		protected internal string FETag;

		protected internal string FFields;

		protected internal bool FFolder;

		protected internal string FID;

		protected internal bool FTrashed;

		public TElBoxAcquireParams(string AID, string AETag, string AFields, bool AFolder, bool ATrashed)
			: base()
		{
			FID = AID;
			FETag = AETag;
			FFields = AFields;
			FFolder = AFolder;
			FTrashed = ATrashed;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FETag);
			SBUtils.__Global.ReleaseString(ref FFields);
			base.Destroy();
		}

		public string ETag
		{
			get
			{
				return FETag;
			}
		}

		public string Fields
		{
			get
			{
				return FFields;
			}
		}

		public bool Folder
		{
			get
			{
				return FFolder;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		public bool Trashed
		{
			get
			{
				return FTrashed;
			}
		}
	}

	/// <summary>
	/// Holds an id, field list, offset and limit. The numbers are stored as given, without any
	/// range check.
	/// </summary>
	internal class TElBoxListParams
		: TSBDisposableBase
	{
		protected internal string FFields;

		protected internal string FID;

		protected internal int FLimit;

		protected internal int FOffset;

		public TElBoxListParams(string AID, string AFields, int AOffset, int ALimit)
			: base()
		{
			FID = AID;
			FFields = AFields;
			FOffset = AOffset;
			FLimit = ALimit;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FFields);
			base.Destroy();
		}

		public string Fields
		{
			get
			{
				return FFields;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		public int Limit
		{
			get
			{
				return FLimit;
			}
		}

		public int Offset
		{
			get
			{
				return FOffset;
			}
		}
	}

	/// <summary>
	/// Holds a destination id, new name and field list. The constructor arguments are given in a
	/// different order from the field declarations.
	/// </summary>
	internal class TElBoxCopyParams
		: TSBDisposableBase
	{
		protected internal string FDestID;

		protected internal string FFields;

		protected internal string FNewName;

		public TElBoxCopyParams(string ADestID, string ANewName, string AFields)
			: base()
		{
			FDestID = ADestID;
			FFields = AFields;
			FNewName = ANewName;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDestID);
			SBUtils.__Global.ReleaseString(ref FFields);
			SBUtils.__Global.ReleaseString(ref FNewName);
			base.Destroy();
		}

		public string DestID
		{
			get
			{
				return FDestID;
			}
		}

		public string Fields
		{
			get
			{
				return FFields;
			}
		}

		public string NewName
		{
			get
			{
				return FNewName;
			}
		}
	}

	/// <summary>
	/// Holds a name, parent id and two dates. The dates are copied with DateTimeClone.
	/// </summary>
	internal class TElBoxCreateParams
		: TSBDisposableBase
	{
		protected internal DateTime FCreatedAt;

		protected internal DateTime FModifiedAt;

		protected internal string FName;

		protected internal string FParentID;

		/// <summary>
		/// Starts as null. Destroy sets it back to null without freeing it.
		/// </summary>
		protected internal TElBoxDataStorageObject FResult;

		public TElBoxCreateParams(string AName, DateTime ACreatedAt, DateTime AModifiedAt, string AParentID)
			: base()
		{
			FName = AName;
			FParentID = AParentID;
			FCreatedAt = SBUtils.__Global.DateTimeClone(ACreatedAt);
			FModifiedAt = SBUtils.__Global.DateTimeClone(AModifiedAt);
			FResult = null;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FParentID);
			FResult = null;
			base.Destroy();
		}

		public DateTime CreatedAt
		{
			get
			{
				return FCreatedAt;
			}
		}

		public DateTime ModifiedAt
		{
			get
			{
				return FModifiedAt;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public string ParentID
		{
			get
			{
				return FParentID;
			}
		}
	}

	/// <summary>
	/// Holds an id, name, ETag and modification date. The date is copied with DateTimeClone and the
	/// strings are released in Destroy.
	/// </summary>
	internal class TElBoxWriteParams
		: TSBDisposableBase
	{
		protected internal string FETag;

		protected internal string FID;

		protected internal DateTime FModifiedAt;

		protected internal string FName;

		public TElBoxWriteParams(string AID, string AName, string AETag, DateTime AModifiedAt)
			: base()
		{
			FID = AID;
			FName = AName;
			FETag = AETag;
			FModifiedAt = SBUtils.__Global.DateTimeClone(AModifiedAt);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FETag);
			base.Destroy();
		}

		public string ETag
		{
			get
			{
				return FETag;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
		}

		public DateTime ModifiedAt
		{
			get
			{
				return FModifiedAt;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}
	}
}
