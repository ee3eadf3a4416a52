/*
 * Holds one Box collaboration that belongs to a folder. Load fills it from a JSON object, and any
 * change is sent to the server through the owner's storage. Load checks the "type" field, copies
 * the id, timestamps, role and status, and creates or reuses nested user and group info objects.
 * When Update is false, Load calls Clear first. Accept, Reject and the Role setter each build a
 * one-field JSON request and pass it, together with this object, to CollaborationUpdate. Every
 * storage call goes through GetStorage, which needs FOwner, so any call made after Delete throws
 * error 129043.
 */
using System;
using System.Collections.Generic;

using SBBaseClasses;
using SBSystem;
using SBUtils;
using SBJSON;

namespace SBBoxDataStorage
{
	public class TElBoxCollaboration: TSBDisposableBase
	{
		protected internal DateTime FAcknowledgedAt;
		
		protected internal DateTime FCreatedAt;
		
		protected internal TElBoxUserInfo FCreatedBy;
		
		protected internal DateTime FExpiresAt;
		
		protected internal TElBoxGroupInfo FGroup;
		
		protected internal string FID;
		
		protected internal DateTime FModifiedAt;
		
		/// <summary>
		/// This is the folder whose FCollaborations list holds this object. Delete sets it to null,
		/// and the folder is never freed here.
		/// </summary>
		protected internal TElBoxFolder FOwner;
		
		/// <summary>
		/// Assigning the Role property does not write this field. Only Load, or whatever the
		/// storage call does with this object, changes it.
		/// </summary>
		protected internal TSBBoxCollaborationRole FRole;
		
		protected internal TSBBoxCollaborationStatus FStatus;
		
		/// <summary>
		/// Load keeps only one of FUser and FGroup non-null: loading one kind frees the other.
		/// </summary>
		protected internal TElBoxUserInfo FUser;
		
		/// <summary>
		/// Clear resets every field to the state the constructor leaves, except FOwner, which is
		/// kept. The nested info objects are freed and set to null rather than emptied, so the next
		/// Load creates new ones.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			
			Object Temp = FCreatedBy;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCreatedBy = (TElBoxUserInfo)Temp;
			
			Temp = FGroup;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FGroup = (TElBoxGroupInfo)Temp;
			
			Temp = FUser;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FUser = (TElBoxUserInfo)Temp;
			
			FAcknowledgedAt = SBUtils.__Global.EmptyDateTime();
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FExpiresAt = SBUtils.__Global.EmptyDateTime();
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FRole = TSBBoxCollaborationRole.bcrUnknown;
			FStatus = TSBBoxCollaborationStatus.bcsUnknown;
		}
		
		protected internal TElBoxDataStorage GetStorage()
		{
			// Without an owner there is no path to the storage, which is the case after Delete.
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}

			TElBoxDataStorage R = FOwner.GetStorage();
			return R;
		}

		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxCollaboration", "Load", "Data: " + Data.Text);
				}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxCollaboration", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			

			// With Update true, nothing is reset. Each parse below receives the current value as
			// its fallback, so keys missing from Data keep the existing values instead of being
			// emptied.
			if (!Update)
			{
				Clear();
			}

			// A type other than "collaboration" stops loading with error 129067, which reports
			// both the actual and the expected type. The id and all other fields are then left
			// untouched.
			string PropType = Data.GetStringValue("type");
			if (!SBStrUtils.__Global.StringEquals(PropType, "collaboration"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", PropType, "collaboration");
			}

			FID = Data.GetStringValue("id");
			
			// An existing created_by object is reused and loaded with the same Update flag, so in
			// update mode its own missing keys keep their old values.
			TElJsonObject Src = Data.GetObjectIfExists("created_by");
			if (Src != null)
			{
				if (FCreatedBy == null)
				{
					FCreatedBy = new TElBoxUserInfo();
				}
				FCreatedBy.Load(Src, Update);
			}

			// Each date is read with an empty default when its key is absent, and the current
			// field is passed as the second argument. For example, after Clear a response without
			// "expires_at" gives ParseBoxDateTime an empty string and the empty date.
			FAcknowledgedAt = __Global.ParseBoxDateTime(Data.GetStringValue("acknowledged_at", SBStrUtils.__Global.EmptyString), FAcknowledgedAt);
			FCreatedAt = __Global.ParseBoxDateTime(Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString), FCreatedAt);
			FExpiresAt = __Global.ParseBoxDateTime(Data.GetStringValue("expires_at", SBStrUtils.__Global.EmptyString), FExpiresAt);
			FModifiedAt = __Global.ParseBoxDateTime(Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString), FModifiedAt);
			// Role and status are mapped from text in the same way, with the current enum value
			// passed as the default.
			FRole = __Global.StrToCollaborationRoleDef(Data.GetStringValue("role", SBStrUtils.__Global.EmptyString), FRole);
			FStatus = __Global.StrToCollaborationStatusDef(Data.GetStringValue("status", SBStrUtils.__Global.EmptyString), FStatus);

			Src = Data.GetObjectIfExists("accessible_by");
			if (Src != null)
			{
				// Only "group" and "user" are handled. Any other type, or a missing accessible_by
				// object, leaves FUser and FGroup as they are.
				PropType = Src.GetStringValue("type");
				Object Temp;
				
				if (SBStrUtils.__Global.StringEquals(PropType, "group"))
				{
					// The user is freed because a collaboration is held by either a group or a
					// user, never both.
					Temp = FUser;
					SBUtils.__Global.FreeAndNil(ref Temp);
					FUser = (TElBoxUserInfo)Temp;
					
					if (FGroup == null)
					{
						FGroup = new TElBoxGroupInfo();
					}

					FGroup.Load(Src, Update);
				}
				else
					if (SBStrUtils.__Global.StringEquals(PropType, "user"))
					{
						Temp = FGroup;
						SBUtils.__Global.FreeAndNil(ref Temp);
						FGroup = (TElBoxGroupInfo)Temp;
						
						if (FUser == null)
						{
							FUser = new TElBoxUserInfo();
						}

						FUser.Load(Src, Update);
					}
			}
		}
		
		/// <summary>
		/// The request carries only the "role" key. It is freed in the finally block even when
		/// CollaborationUpdate throws.
		/// </summary>
		protected internal void SetRole(TSBBoxCollaborationRole Value)
		{
			TElJsonObject Request = new TElJsonObject();
			try
			{
				Request.SetStringValue("role", __Global.CollaborationRoleToStr(Value));
				GetStorage().CollaborationUpdate(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Request, this);
			}
			finally
			{
				Object Temp = Request;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Request = (TElJsonObject)Temp;
			}
		}
		
		/// <summary>
		/// This works like SetRole but with the "status" key. Accept and Reject are the only
		/// callers shown.
		/// </summary>
		protected internal void SetStatus(TSBBoxCollaborationStatus Value)
		{
			TElJsonObject Request = new TElJsonObject();
			try
			{
				Request.SetStringValue("status", __Global.CollaborationStatusToStr(Value));
				GetStorage().CollaborationUpdate(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Request, this);
			}
			finally
			{
				Object Temp = Request;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Request = (TElJsonObject)Temp;
			}
		}
		
		/// <summary>
		/// FGroup and FUser keep their default null here. Load creates them only when accessible_by
		/// names their type.
		/// </summary>
		public TElBoxCollaboration(TElBoxFolder AOwner) : base()
		{
			FOwner = AOwner;
			FAcknowledgedAt = SBUtils.__Global.EmptyDateTime();
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FCreatedBy = null;
			FExpiresAt = SBUtils.__Global.EmptyDateTime();
			FID = SBStrUtils.__Global.EmptyString;
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FRole = TSBBoxCollaborationRole.bcrUnknown;
			FStatus = TSBBoxCollaborationStatus.bcsUnknown;
		}
		
		/// <summary>
		/// The nested info objects are freed before base.Destroy. The owner folder is not freed.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			
			Object Temp = FCreatedBy;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FCreatedBy = (TElBoxUserInfo)Temp;
			
			Temp = FGroup;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FGroup = (TElBoxGroupInfo)Temp;
			
			Temp = FUser;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FUser = (TElBoxUserInfo)Temp;
			base.Destroy();
		}

		/// <summary>
		/// <para>
		/// Accepts the collaboration invite.
		/// </para>
		/// </summary>
		public void Accept()
		{
			SetStatus(TSBBoxCollaborationStatus.bcsAccepted);
		}
		
		/// <summary>
		/// <para>
		/// Removes the collaboration.
		/// </para>
		/// </summary>
		public void Delete()
		{
			// The server delete runs first, so if it throws, the folder list and FOwner are
			// unchanged. The object itself is not freed here.
			GetStorage().CollaborationDelete(FID, SBStrUtils.__Global.EmptyString);
			FOwner.FCollaborations.Remove(this);
			// After this point, Refresh, Accept, Reject and Role changes all fail in GetStorage.
			FOwner = null;
		}
		
		/// <summary>
		/// <para>
		/// Refreshes the collaboration information.
		/// </para>
		/// </summary>
		public void Refresh()
		{
			GetStorage().CollaborationGet(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, this);
		}
		
		/// <summary>
		/// <para>
		/// Rejects the collaboration invite.
		/// </para>
		/// </summary>
		public void Reject()
		{
			SetStatus(TSBBoxCollaborationStatus.bcsRejected);
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when the invite was accepted.
		/// </para>
		/// </summary>
		public DateTime AcknowledgedAt
		{
			get
			{
				return FAcknowledgedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies when this collaboration was created.
		/// </para>
		/// </summary>
		public DateTime CreatedAt
		{
			get
			{
				return FCreatedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Describes the user who created this collaboration.
		/// </para>
		/// </summary>
		public TElBoxUserInfo CreatedBy
		{
			get
			{
				return FCreatedBy;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies when this collaboration will expire.
		/// </para>
		/// </summary>
		public DateTime ExpiresAt
		{
			get
			{
				return FExpiresAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Describes the group that was invited to collaborate.
		/// </para>
		/// </summary>
		public TElBoxGroupInfo Group
		{
			get
			{
				return FGroup;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the collaboration's ID.
		/// </para>
		/// </summary>
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when this collaboration was updated most recently.
		/// </para>
		/// </summary>
		public DateTime ModifiedAt
		{
			get
			{
				return FModifiedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the collaboration role.
		/// </para>
		/// </summary>
		public TSBBoxCollaborationRole Role
		{
			get
			{
				return FRole;
			}
			set
			{
				// The setter sends a request to the server instead of assigning FRole.
				SetRole(value);
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the collaboration status.
		/// </para>
		/// 
		/// <para>
		/// Use the Accept and Reject methods to change the collaboration status.
		/// </para>
		/// </summary>
		public TSBBoxCollaborationStatus Status
		{
			get
			{
				return FStatus;
			}
		}
		
		/// <summary>
		/// <para>
		/// The Box user account that was invited to collaborate.
		/// </para>
		/// </summary>
		public TElBoxUserInfo User
		{
			get
			{
				return FUser;
			}
		}
	}
}
