/*
 * Parses Dropbox sharing-membership JSON into three read-only record classes: one for a user
 * member, one for a group and one for an invitee. Each class creates its own
 * TElDropboxUserPermissions in the constructor and then runs Reset. LoadFromJSON always starts
 * with Reset, so any key missing from the input leaves its field at the blank default rather than
 * at a value from an earlier load. Enum fields are read from a nested object's ".tag" string and
 * mapped through the __Global StrTo helpers. Destroy resets the record, frees the permissions
 * object and then calls the base Destroy.
 */
using SBStrUtils;

  using SBConstants;
    using SBBaseClasses;
    using SBJSON;
    using SBUtils;
    using SBDropboxTypes;
    using SBStringList;


namespace SBDropboxDataStorage{
public class TElDropboxUserMembershipInfo : TSBDisposableBase
{
    protected internal TSBDropboxObjectAccessLevel FAccessLevel;
    protected internal string FUserAccountID;
    protected internal bool FUserSameTeam;
    protected internal string FUserTeamMemberID;
    protected internal TElDropboxUserPermissions FPermissions;
    protected internal string FInitials;
    protected internal bool FIsInherited;
    public TElDropboxUserMembershipInfo()
    {
      // The permissions object must exist before Reset runs, because Reset calls
      // FPermissions.Reset() and would fail on a null field.
      FPermissions = new TElDropboxUserPermissions();

      this.Reset();
    }
    public override void Destroy()
    {
      try
      {
        // Reset has to come before the free, since it still calls FPermissions.Reset(); swapping
        // the two steps would reset an object that is already freed.
        this.Reset();

        // FreeAndNil takes a ref object, so the field goes through a local, and the cast writes
        // the helper's result back into FPermissions.
        object p = FPermissions;
        SBUtils.__Global.FreeAndNil(ref p);
        FPermissions = (TElDropboxUserPermissions) p;
      }
      finally
      {
        // base.Destroy sits in finally, so it still runs if resetting or freeing the permissions
        // throws.
        base.Destroy();
      }
    }

    /// <summary>
    /// Sets every field to its unknown, empty or false value. The permissions object is reset in
    /// place rather than recreated, so the instance returned by Permissions stays the same one.
    /// </summary>
    public void Reset()
    {
      FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
      FUserAccountID = "";
      FUserSameTeam = false;
      FUserTeamMemberID = "";
      FPermissions.Reset();
      FInitials = "";
      FIsInherited = false;
    }

    public void LoadFromJSON(TElJsonObject Obj)
    {
      // Clearing first makes each load complete on its own: a key absent from Obj gives the Reset
      // default, never a value left from an earlier load.
      this.Reset();

      string s;

      // access_type is an object whose ".tag" string names the level; if that object is absent,
      // the level stays alUnknown.
      TElJsonObject o = Obj.GetObjectIfExists("access_type");
      if (o != null)
      {
        s = o.GetStringValue(".tag", "");
        FAccessLevel = __Global.StrToObjectAccessLevel(s);
      }

      // The three user fields come from the nested "user" object; without it they keep their empty
      // and false defaults.
      o = Obj.GetObjectIfExists("user");
      if (o != null)
      {
        FUserAccountID = o.GetStringValue("account_id", "");
        FUserSameTeam = o.GetBooleanValue("same_team", false);
        FUserTeamMemberID = o.GetStringValue("team_member_id", "");
      }

      {
        TElJsonArray a;

        // When there is no permissions array, FPermissions stays in its reset state.
        a = Obj.GetArrayIfExists("permissions");
        if (a != null)
          FPermissions.LoadFromJSON(a);
      }

      // initials and is_inherited are read from the top level of Obj, not from inside "user".
      FInitials = Obj.GetStringValue("initials", "");
      FIsInherited = Obj.GetBooleanValue("is_inherited", false);
    }
    public TSBDropboxObjectAccessLevel AccessLevel
    {
      get { return FAccessLevel; } 
    }

    public string UserAccountID
    {
      get { return FUserAccountID; } 
    }

    public bool UserSameTeam
    {
      get { return FUserSameTeam; } 
    }

    public string UserTeamMemberID
    {
      get { return FUserTeamMemberID; } 
    }

    public TElDropboxUserPermissions Permissions
    {
      get { return FPermissions; } 
    }

    public string Initials
    {
      get { return FInitials; } 
    }

    public bool IsInherited
    {
      get { return FIsInherited; } 
    }
  }
public class TElDropboxGroupMembershipInfo : TSBDisposableBase
{
    protected internal TSBDropboxObjectAccessLevel FAccessLevel;
    protected internal string FGroupName;
    protected internal string FGroupID;
    protected internal TSBDropboxGroupManagementType FGroupManagementType;
    protected internal TSBDropboxGroupType FGroupType;
    protected internal bool FIsMember;
    protected internal bool FIsOwner;
    protected internal bool FSameTeam;
    protected internal string FGroupExternalID;
    protected internal int FMemberCount;
    protected internal TElDropboxUserPermissions FPermissions;
    protected internal string FInitials;
    protected internal bool FIsInherited;
    public TElDropboxGroupMembershipInfo()
    {
      // Created before Reset for the same reason as in the user class: Reset calls
      // FPermissions.Reset().
      FPermissions = new TElDropboxUserPermissions();

      this.Reset();
    }
    public override void Destroy()
    {
      try
      {
        // Same order as the user class: reset while FPermissions is still alive, then free it.
        this.Reset();

        object p = FPermissions;
        SBUtils.__Global.FreeAndNil(ref p);
        FPermissions = (TElDropboxUserPermissions) p;
      }
      finally
      {
        base.Destroy();
      }
    }


    public void Reset()
    {
      FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
      FGroupName = "";
      FGroupID = "";
      FGroupManagementType = TSBDropboxGroupManagementType.gmtUnknown;
      FGroupType = TSBDropboxGroupType.gtUnknown;
      FIsMember = false;
      FIsOwner = false;
      FSameTeam = false;
      FGroupExternalID = "";
      FMemberCount = 0;
      FPermissions.Reset();
      FInitials = "";
      FIsInherited = false;
    }

    public void LoadFromJSON(TElJsonObject Obj)
    {
      // Starting from Reset means a missing "group" object leaves every group field at its
      // default.
      this.Reset();

      string s;

      TElJsonObject o = Obj.GetObjectIfExists("access_type");
      if (o != null)
      {
        s = o.GetStringValue(".tag", "");
        FAccessLevel = __Global.StrToObjectAccessLevel(s);
      }

      // All group attributes, including the two tagged enums, are nested under "group" and not at
      // the top level.
      o = Obj.GetObjectIfExists("group");
      if (o != null)
      {
        FGroupName = o.GetStringValue("group_name", "");
        FGroupID = o.GetStringValue("group_id", "");

        TElJsonObject u;

        // group_management_type and group_type are each an object carrying a ".tag"; either one
        // may be absent, and the other is still read.
        u = o.GetObjectIfExists("group_management_type");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          FGroupManagementType = __Global.StrToGroupManagementType(s);
        }

        u = o.GetObjectIfExists("group_type");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          FGroupType = __Global.StrToGroupType(s);
        }

        FIsMember = o.GetBooleanValue("is_member", false);
        FIsOwner = o.GetBooleanValue("is_owner", false);
        FSameTeam = o.GetBooleanValue("same_team", false);
        FGroupExternalID = o.GetStringValue("group_external_id", "");
        // The explicit cast narrows GetIntegerValue's result to int; a missing member_count gives
        // 0.
        FMemberCount = (int) o.GetIntegerValue("member_count", 0);
      }

      {
        TElJsonArray a;

        a = Obj.GetArrayIfExists("permissions");
        if (a != null)
          FPermissions.LoadFromJSON(a);
      }

      // As in the user class, these two values are read from the top level of Obj.
      FInitials = Obj.GetStringValue("initials", "");
      FIsInherited = Obj.GetBooleanValue("is_inherited", false);
    }
    public TSBDropboxObjectAccessLevel AccessLevel
    {
      get { return FAccessLevel; } 
    }

    public string GroupName
    {
      get { return FGroupName; } 
    }

    public string GroupID
    {
      get { return FGroupID; } 
    }

    public TSBDropboxGroupManagementType GroupManagementType
    {
      get { return FGroupManagementType; } 
    }

    public TSBDropboxGroupType GroupType
    {
      get { return FGroupType; } 
    }

    public bool IsMember
    {
      get { return FIsMember; } 
    }

    public bool IsOwner
    {
      get { return FIsOwner; } 
    }

    public bool SameTeam
    {
      get { return FSameTeam; } 
    }

    public string GroupExternalID
    {
      get { return FGroupExternalID; } 
    }

    public int MemberCount
    {
      get { return FMemberCount; } 
    }

    public TElDropboxUserPermissions Permissions
    {
      get { return FPermissions; } 
    }

    public string Initials
    {
      get { return FInitials; } 
    }

    public bool IsInherited
    {
      get { return FIsInherited; } 
    }
  }
public class TElDropboxInviteeMembershipInfo : TSBDisposableBase
{
    protected internal TSBDropboxObjectAccessLevel FAccessLevel;
    protected internal string FInviteeEmail;
    protected internal TElDropboxUserPermissions FPermissions;
    protected internal string FInitials;
    protected internal bool FIsInherited;
    protected internal string FUserAccountID;
    protected internal bool FUserSameTeam;
    protected internal string FUserTeamMemberID;
    public TElDropboxInviteeMembershipInfo()
    {
      FPermissions = new TElDropboxUserPermissions();

      this.Reset();
    }
    public override void Destroy()
    {
      try
      {
        this.Reset();

        object p = FPermissions;
        SBUtils.__Global.FreeAndNil(ref p);
        FPermissions = (TElDropboxUserPermissions) p;
      }
      finally
      {
        base.Destroy();
      }
    }

    public void Reset()
    {
      FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
      FInviteeEmail = "";
      FPermissions.Reset();
      FInitials = "";
      FIsInherited = false;
      FUserAccountID = "";
      FUserSameTeam = false;
      FUserTeamMemberID = "";
    }

    public void LoadFromJSON(TElJsonObject Obj)
    {
      // Reset first, so any key the invitee JSON lacks falls back to its default.
      this.Reset();

      string s;

      TElJsonObject o = Obj.GetObjectIfExists("access_type");
      if (o != null)
      {
        s = o.GetStringValue(".tag", "");
        FAccessLevel = __Global.StrToObjectAccessLevel(s);
      }

      // The invitee object is tagged: the email is taken only when ".tag" equals "email", so any
      // other tag leaves InviteeEmail empty.
      o = Obj.GetObjectIfExists("invitee");
      if (o != null)
      {
        s = o.GetStringValue(".tag", "");
        if (SBStrUtils.__Global.StringEquals(s, "email"))
          FInviteeEmail = o.GetStringValue("email", "");
      }

      {
        TElJsonArray a;

        a = Obj.GetArrayIfExists("permissions");
        if (a != null)
          FPermissions.LoadFromJSON(a);
      }

      FInitials = Obj.GetStringValue("initials", "");
      FIsInherited = Obj.GetBooleanValue("is_inherited", false);

      // "user" is read last; an invitee without it keeps empty account fields and a false
      // UserSameTeam.
      o = Obj.GetObjectIfExists("user");
      if (o != null)
      {
        FUserAccountID = o.GetStringValue("account_id", "");
        FUserSameTeam = o.GetBooleanValue("same_team", false);
        FUserTeamMemberID = o.GetStringValue("team_member_id", "");
      }
    }
    public TSBDropboxObjectAccessLevel AccessLevel
    {
      get { return FAccessLevel; } 
    }

    public string InviteeEmail
    {
      get { return FInviteeEmail; } 
    }

    public TElDropboxUserPermissions Permissions
    {
      get { return FPermissions; } 
    }

    public string Initials
    {
      get { return FInitials; } 
    }

    public bool IsInherited
    {
      get { return FIsInherited; } 
    }

    public string UserAccountID
    {
      get { return FUserAccountID; } 
    }

    public bool UserSameTeam
    {
      get { return FUserSameTeam; } 
    }

    public string UserTeamMemberID
    {
      get { return FUserTeamMemberID; } 
    }
}
}
