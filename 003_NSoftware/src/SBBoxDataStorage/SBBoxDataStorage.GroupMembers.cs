/*
 * Two classes model the same Box group membership from opposite sides: TElBoxGroupMembership hangs
 * off a TElBoxUser and records the group, while TElBoxGroupMember hangs off a TElBoxGroup and
 * records the user. Both parse one JSON object of type "group_membership" in Load and reach the
 * storage through their owner. Setting Role posts the change through the storage, reloads this
 * object from the reply, and then looks up the twin object on the other side by ID so both views
 * show the same reply. TElBoxSharedLinkPermissions is a small holder of two flags read from JSON.
 */
#pragma warning disable 1591

using System;

using SBArrayUtils;
using SBConstants;
using SBCustomCertStorage;
using SBHTTPConnection;
using SBProxyTunnelClient;
using SBSocket;
using SBSSLClient;
using SBSSLCommon;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;





using System.Runtime.CompilerServices;
using System.Collections.Generic;
using SBX509Types;

namespace SBBoxDataStorage
{
	/// <summary>
	/// The owner is a user; the group ID and name come from the membership's nested "group" object
	/// rather than from the top level.
	/// </summary>
	public class TElBoxGroupMembership :
		SBBaseClasses.TSBDisposableBase
	{
		protected internal string FGroupID;
		protected internal string FGroupName;
		protected internal string FID;
		protected internal System.DateTime FJoinedAt;
		protected internal TElBoxUser FOwner;
		protected internal TSBBoxGroupRole FRole;
		/// <summary>
		/// FOwner is left alone, so a cleared object stays attached to its user and can still reach
		/// the storage.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FGroupID);
			SBUtils.__Global.ReleaseString(ref FGroupName);
			FJoinedAt = SBUtils.__Global.EmptyDateTime();
			FRole = TSBBoxGroupRole.bgrUnknown;
		}
		/// <summary>
		/// The storage is found through the owning user, so a membership with no owner throws here
		/// before any request is sent by SetRole or Discontinue.
		/// </summary>
		protected internal TElBoxDataStorage GetStorage()
		{
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			TElBoxDataStorage Result = FOwner.GetStorage();
			return Result;
		}
		/// <summary>
		/// With Update false every field is reset first, so keys missing from Data end at their
		/// defaults; with Update true missing keys keep their current values, which lets SetRole
		/// and NotifyMember merge replies. A null Data stops after the optional reset, and any type
		/// other than "group_membership" throws.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElBoxGroupMembership d = this;
			// Logging happens only when a dumper exists and its level is nonzero; the raw JSON is
			// written before parsing, so it is logged even for a reply that then fails the type
			// check.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, d.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupMembership", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, d.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupMembership", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				d.Clear();
			}
			if (Data == null)
			{
				return;
			}
			string ObjectType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(ObjectType, "group_membership"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", ObjectType, "group_membership");
			}
			SBUtils.__Global.ReleaseString(ref ObjectType);
			// The ID is read with no fallback argument, unlike role, group ID and group name,
			// which pass a default or their current value.
			FID = Data.GetStringValue("id");
			string StrValue = Data.GetStringValue("role", SBStrUtils.__Global.EmptyString);
			// An absent or empty role leaves FRole as it was; bgrUnknown is the fallback passed
			// for text that StrToGroupRoleDef does not map.
			if (!SBStrUtils.__Global.StringIsEmpty(StrValue))
			{
				FRole = SBBoxDataStorage.__Global.StrToGroupRoleDef(StrValue, TSBBoxGroupRole.bgrUnknown);
				SBUtils.__Global.ReleaseString(ref StrValue);
			}
			StrValue = Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(StrValue))
			{
				FJoinedAt = SBBoxDataStorage.__Global.ParseBoxDateTime(StrValue);
				SBUtils.__Global.ReleaseString(ref StrValue);
			}
			// result may not be a group at all
			SBJSON.TElJsonObject GroupData = Data.GetObjectIfExists("group");
			if (GroupData == null)
			{
				return;
			}
			ObjectType = GroupData.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			// A nested object of another type ends Load quietly, keeping the old group fields;
			// only the outer type check raises an error.
			if (!SBStrUtils.__Global.StringEquals(ObjectType, "group"))
			{
				return;
			}
			SBUtils.__Global.ReleaseString(ref ObjectType);
			// Passing the current values as defaults means a nested group object without "name"
			// keeps the name already held.
			FGroupID = GroupData.GetStringValue("id", FGroupID);
			FGroupName = GroupData.GetStringValue("name", FGroupName);
		}
		/// <summary>
		/// Finds the group-side twin: first the group whose ID is FGroupID in Storage.Groups, then
		/// the entry in that group's Members with this membership ID, which is reloaded in update
		/// mode. If the group is not loaded or does not list the member, nothing happens.
		/// </summary>
		protected internal void NotifyMember(SBJSON.TElJsonObject Data)
		{
			TElBoxGroupMembership d = this;
			TElBoxDataStorage Storage = d.GetStorage();
			TElBoxGroup Group;
			int Index = Storage.Groups.IndexOf(FGroupID);
			if (Index < 0)
			{
				return;
			}
			Group = Storage.Groups[Index];
			Index = Group.Members.IndexOf(FID);
			if (Index < 0)
			{
				return;
			}
			Group.Members[Index].Load(Data, true);
		}
		/// <summary>
		/// Only the role key is sent. FRole changes only through the reply, not from Value. Load
		/// runs before NotifyMember so FGroupID is current when the twin is searched. The reply and
		/// the request object are each freed in finally blocks, even when the request or a Load
		/// throws.
		/// </summary>
		protected internal void SetRole(TSBBoxGroupRole Value)
		{
			TElBoxGroupMembership d = this;
			SBJSON.TElJsonObject UpdateData = new SBJSON.TElJsonObject();
			object tobj;
			try
			{
				UpdateData.SetStringValue("role", SBBoxDataStorage.__Global.GroupRoleToStr(Value));
				SBJSON.TElJsonObject Data = d.GetStorage().MembershipUpdate(FID, UpdateData);
				try
				{
					d.Load(Data, true);
					d.NotifyMember(Data);
				}
				finally
				{
					tobj = Data;
					SBUtils.__Global.FreeAndNil(ref tobj);
					Data = (SBJSON.TElJsonObject)tobj;
				}
			}
			finally
			{
				tobj = UpdateData;
				SBUtils.__Global.FreeAndNil(ref tobj);
				UpdateData = (SBJSON.TElJsonObject)tobj;
			}
		}
		
		/// <summary>
		/// FOwner may be null here, but then every call that reaches the storage throws.
		/// </summary>
		public TElBoxGroupMembership(TElBoxUser AOwner) : base()
		{

			
			FOwner = AOwner;
			
			FGroupID = SBStrUtils.__Global.EmptyString;
			FGroupName = SBStrUtils.__Global.EmptyString;
			
			FJoinedAt = SBUtils.__Global.EmptyDateTime();
			
			FRole = TSBBoxGroupRole.bgrUnknown;

			
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FGroupID);
			SBUtils.__Global.ReleaseString(ref FGroupName);
			
			base.Destroy();
		}
		
		/// <summary>
		/// The server delete runs first; if it throws, the owner's FMemberships list is left
		/// unchanged. The group-side twin is not updated here.
		/// </summary>
		public void Discontinue()
		{
			TElBoxGroupMembership b = this;
			b.GetStorage().MembershipDelete(FID);
			FOwner.FMemberships.Remove(this);
		}
		
		public string GroupID
		{
			get
			{
				return FGroupID;
			}
		}
		
		public string GroupName
		{
			get
			{
				return FGroupName;
			}
		}
		
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		public System.DateTime JoinedAt
		{
			get
			{
				return FJoinedAt;
			}
		}
		
		public TSBBoxGroupRole Role
		{
			get
			{
				return FRole;
			}
			// Assigning goes to the server, so reading Role afterwards returns whatever role the
			// reply carried.
			set
			{
				TElBoxGroupMembership b = this;
				b.SetRole(value);
			}
		}

	}
	
	/// <summary>
	/// The owner is a group; the user ID, login and name come from the membership's nested "user"
	/// object.
	/// </summary>
	public class TElBoxGroupMember :
		SBBaseClasses.TSBDisposableBase
	{
		protected internal string FID;
		protected internal System.DateTime FJoinedAt;
		protected internal TElBoxGroup FOwner;
		protected internal TSBBoxGroupRole FRole;
		protected internal string FUserID;
		protected internal string FUserLogin;
		protected internal string FUserName;
		/// <summary>
		/// FJoinedAt is not reset here, so a non-update Load whose reply lacks "created_at" keeps
		/// the previous join time. FOwner is kept too.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			
			SBUtils.__Global.ReleaseString(ref FUserID);
			FUserID = SBStrUtils.__Global.EmptyString;
			
			SBUtils.__Global.ReleaseString(ref FUserLogin);
			FUserLogin = SBStrUtils.__Global.EmptyString;
			
			SBUtils.__Global.ReleaseString(ref FUserName);
			FUserName = SBStrUtils.__Global.EmptyString;
			
			FRole = TSBBoxGroupRole.bgrUnknown;
		}
		protected internal TElBoxDataStorage GetStorage()
		{
			if (FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			TElBoxDataStorage Result = FOwner.GetStorage();
			return Result;
		}
		/// <summary>
		/// Same rules as the user-side Load: Update false resets first, null Data stops early, and
		/// any type other than "group_membership" throws.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElBoxGroupMember d = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, d.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupMember", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, d.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupMember", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				d.Clear();
			}
			if (Data == null)
			{
				return;
			}
			string ObjectType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(ObjectType, "group_membership"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", ObjectType, "group_membership");
			}
			SBUtils.__Global.ReleaseString(ref ObjectType);
			FID = Data.GetStringValue("id");
			string StrValue = Data.GetStringValue("role", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(StrValue))
			{
				FRole = SBBoxDataStorage.__Global.StrToGroupRoleDef(StrValue, TSBBoxGroupRole.bgrUnknown);
				SBUtils.__Global.ReleaseString(ref StrValue);
			}
			StrValue = Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(StrValue))
			{
				FJoinedAt = SBBoxDataStorage.__Global.ParseBoxDateTime(StrValue);
				SBUtils.__Global.ReleaseString(ref StrValue);
			}
			// result may not be a user at all
			SBJSON.TElJsonObject UserData = Data.GetObjectIfExists("user");
			if (UserData == null)
			{
				return;
			}
			ObjectType = UserData.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			// A nested object of another type ends Load quietly and keeps the old user fields.
			if (!SBStrUtils.__Global.StringEquals(ObjectType, "user"))
			{
				return;
			}
			SBUtils.__Global.ReleaseString(ref ObjectType);
			// Current values serve as defaults, so a nested user without "login" keeps the login
			// already held.
			FUserID = UserData.GetStringValue("id", FUserID);
			FUserLogin = UserData.GetStringValue("login", FUserLogin);
			FUserName = UserData.GetStringValue("name", FUserName);
		}
		/// <summary>
		/// Finds the user-side twin: the user whose ID is FUserID in Storage.Users, then the entry
		/// in that user's Memberships with this membership ID, reloaded in update mode. A failed
		/// lookup does nothing.
		/// </summary>
		protected internal void NotifyMembership(SBJSON.TElJsonObject Data)
		{
			TElBoxGroupMember d = this;
			TElBoxDataStorage Storage = d.GetStorage();
			TElBoxUser User;
			int Index = Storage.Users.IndexOf(FUserID);
			if (Index < 0)
			{
				return;
			}
			User = Storage.Users[Index];
			Index = User.Memberships.IndexOf(FID);
			if (Index < 0)
			{
				return;
			}
			User.Memberships[Index].Load(Data, true);
		}
		/// <summary>
		/// Same sequence as the user-side SetRole: post the role, reload self from the reply, then
		/// reload the twin, freeing both JSON objects in finally blocks.
		/// </summary>
		protected internal void SetRole(TSBBoxGroupRole Value)
		{
			TElBoxGroupMember d = this;
			SBJSON.TElJsonObject UpdateData = new SBJSON.TElJsonObject();
			object tobj;
			try
			{
				UpdateData.SetStringValue("role", SBBoxDataStorage.__Global.GroupRoleToStr(Value));
				SBJSON.TElJsonObject Data = d.GetStorage().MembershipUpdate(FID, UpdateData);
				try
				{
					d.Load(Data, true);
					d.NotifyMembership(Data);
				}
				finally
				{
					tobj = Data;
					SBUtils.__Global.FreeAndNil(ref tobj);
					Data = (SBJSON.TElJsonObject)tobj;
				}
			}
			finally
			{
				tobj = UpdateData;
				SBUtils.__Global.FreeAndNil(ref tobj);
				UpdateData = (SBJSON.TElJsonObject)tobj;
			}
		}
		
		public TElBoxGroupMember(TElBoxGroup AOwner) : base()
		{

			
			FOwner = AOwner;
			
			FID = SBStrUtils.__Global.EmptyString;
			
			FJoinedAt = SBUtils.__Global.EmptyDateTime();
			
			FRole = TSBBoxGroupRole.bgrUnknown;
			
			FUserID = SBStrUtils.__Global.EmptyString;
			
			FUserLogin = SBStrUtils.__Global.EmptyString;
			
			FUserName = SBStrUtils.__Global.EmptyString;

			
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FUserID);
			SBUtils.__Global.ReleaseString(ref FUserLogin);
			SBUtils.__Global.ReleaseString(ref FUserName);
			
			// After this, GetStorage throws, so Refresh, Remove and Role changes fail on a
			// destroyed member.
			FOwner = null;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Fetches this membership by FID and merges it in update mode, so fields absent from the
		/// reply keep their values. Unlike SetRole it does not pass the reply on to the user-side
		/// twin.
		/// </summary>
		public void Refresh()
		{
			TElBoxGroupMember c = this;
			SBJSON.TElJsonObject Data = c.GetStorage().MembershipGet(FID, SBStrUtils.__Global.EmptyString);
			try
			{
				c.Load(Data, true);
			}
			finally
			{
				object tobj = Data;
				SBUtils.__Global.FreeAndNil(ref tobj);
				Data = (SBJSON.TElJsonObject)tobj;
			}
		}
		
		/// <summary>
		/// The delete request runs first; the group's FMembers list loses this entry only if the
		/// request returns without throwing.
		/// </summary>
		public void Remove()
		{
			TElBoxGroupMember b = this;
			b.GetStorage().MembershipDelete(FID);
			FOwner.FMembers.Remove(this);
		}
		
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		public System.DateTime JoinedAt
		{
			get
			{
				return FJoinedAt;
			}
		}
		
		public TSBBoxGroupRole Role
		{
			get
			{
				return FRole;
			}
			set
			{
				TElBoxGroupMember b = this;
				b.SetRole(value);
			}
		}
		
		public string UserID
		{
			get
			{
				return FUserID;
			}
		}
		
		public string UserLogin
		{
			get
			{
				return FUserLogin;
			}
		}
		
		public string UserName
		{
			get
			{
				return FUserName;
			}
		}

	}
	
	/// <summary>
	/// Not disposable, unlike the two membership classes; it only stores two flags and its owner
	/// link.
	/// </summary>
	public class TElBoxSharedLinkPermissions
	{
		protected internal bool FCanDownload;
		protected internal bool FCanPreview;
		protected internal TElBoxSharedLink FOwner;
		protected internal void Clear()
		{
			FCanDownload = false;
			FCanPreview = false;
		}
		/// <summary>
		/// With Update false both flags are first set to false, so missing keys read as false; with
		/// Update true the current value is the fallback, so a missing key keeps it.
		/// </summary>
		protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
		{
			TElBoxSharedLinkPermissions b = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBBoxDataStorage", "TElBoxSharedLinkPermissions", "Load", "Data: " + Data.Text);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Cloud", "SBBoxDataStorage", "TElBoxSharedLinkPermissions", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			if (!Update)
			{
				b.Clear();
			}
			FCanDownload = Data.GetBooleanValue("can_download", FCanDownload);
			FCanPreview = Data.GetBooleanValue("can_preview", FCanPreview);
		}
		
		public TElBoxSharedLinkPermissions(TElBoxSharedLink AOwner) : base()
		{

			
			FOwner = AOwner;
			
			FCanDownload = false;
			
			FCanPreview = false;

			
		}
		/// <summary>
		/// A null Source behaves like Clear. FOwner is never copied, so the target keeps its own
		/// owner.
		/// </summary>
		public void Assign(TElBoxSharedLinkPermissions Source)
		{
			TElBoxSharedLinkPermissions a = this;
			if (Source == null)
			{
				a.Clear();
			}
			else
			{
				FCanDownload = Source.FCanDownload;
				FCanPreview = Source.FCanPreview;
			}
		}
		/// <summary>
		/// The copy shares FOwner and copies both flags; a source with download true and preview
		/// false yields a clone with the same pair.
		/// </summary>
		public TElBoxSharedLinkPermissions Clone()
		{
			TElBoxSharedLinkPermissions Result = new TElBoxSharedLinkPermissions(FOwner);
			Result.Assign(this);
			return Result;
		}
		
		public bool CanDownload
		{
			get
			{
				return FCanDownload;
			}
		}
		
		public bool CanPreview
		{
			get
			{
				return FCanPreview;
			}
		}

	}
}
