/*
 * Represents one Dropbox shared folder. Its metadata is read from a JSON object, and its sharing
 * actions are forwarded to the TElDropboxDataStorage given in the constructor, keyed by
 * FSharedFolderID. Apart from Share and Exists, every action first checks that FSharedFolderID is
 * non-empty and otherwise throws EElDropboxDataStorageError 129088 without calling the storage.
 * Share is the one call that hands FSharedFolderID to the storage by ref, so the other actions
 * need that ID set either by Share or by a loaded shared_folder_id. The permissions object is
 * owned and freed here; the storage is not.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBConstants;

namespace SBDropboxDataStorage{
  using SBBaseClasses;
  using SBJSON;
  using SBStringList;
  using SBDropboxTypes;
  using SBHTTPServer;

  public class TElDropboxDataStorageSharedFolder : TElDropboxDataStorageSharedObject
  {
    /// <summary>
    /// Destroy does not free this reference; the folder only uses the storage it forwards calls to.
    /// </summary>
    protected internal TElDropboxDataStorage FStorage;
    protected internal TSBDropboxObjectAccessLevel FAccessLevel;
    protected internal bool FIsInsideTeamFolder;
    protected internal bool FIsTeamFolder;
    protected internal TSBDropboxACLUpdatePolicy FAclUpdatePolicy;
    protected internal TSBDropboxSharedLinkPolicy FSharedLinkPolicy;
    protected internal TSBDropboxObjectUserPolicy FMemberPolicy;
    protected internal TSBDropboxObjectUserPolicy FResolvedMemberPolicy;
    protected internal string FPreviewURL;
    protected internal string FSharedFolderID;
    protected internal System.DateTime FTimeInvited;
    protected internal string FOwnerTeamID;
    protected internal string FOwnerTeamName;
    protected internal string FParentSharedFolderID;
    protected internal string FPathLower;
    protected internal TElDropboxSharedFolderPermissions FPermissions;

    public TElDropboxDataStorageSharedFolder(TElDropboxDataStorage AStorage)
    {
      FStorage = AStorage;

      // Must be created before Reset, which resets it in place.
      FPermissions = new TElDropboxSharedFolderPermissions();

      this.Reset();
    }

    public override void Destroy()
    {
      try
      {
        // Reset runs while FPermissions still exists; the free comes after it.
        this.Reset();

        object p = FPermissions;
        SBUtils.__Global.FreeAndNil(ref p);
        FPermissions = (TElDropboxSharedFolderPermissions) p;
      }
      finally
      {
        base.Destroy();
      }
    }


    public void Reset()
    {
      FAccessLevel = TSBDropboxObjectAccessLevel.alUnknown;
      FIsInsideTeamFolder = false;
      FIsTeamFolder = false;
      FAclUpdatePolicy = TSBDropboxACLUpdatePolicy.aupUnknown;
      FSharedLinkPolicy = TSBDropboxSharedLinkPolicy.slpUnknown;
      FMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
      FResolvedMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
      FPreviewURL = "";
      FSharedFolderID = "";
      // Holds the empty-date marker until a non-empty time_invited is parsed.
      FTimeInvited = SBUtils.__Global.EmptyDateTime();
      FOwnerTeamID = "";
      FOwnerTeamName = "";
      FParentSharedFolderID = "";
      FPathLower = "";
      FPermissions.Reset();
    }

    /// <summary>
    /// Unlike the membership loaders, this does not call Reset first, so a key missing from Obj
    /// keeps whatever value the field already had.
    /// </summary>
    public void LoadFromJSON(TElJsonObject Obj)
    {
      string s;
      TElJsonObject o;

      // The access_type tag is mapped even when it is empty, unlike the policy tags below.
      o = Obj.GetObjectIfExists("access_type");
      if (o != null)
      {
        s = o.GetStringValue(".tag", "");
        FAccessLevel = __Global.StrToObjectAccessLevel(s);
      }

      FIsInsideTeamFolder = Obj.GetBooleanValue("is_inside_team_folder", false);
      FIsTeamFolder = Obj.GetBooleanValue("is_team_folder", false);

      // The four policies are tagged objects nested under "policy". Each one is mapped only when
      // its ".tag" is non-empty, so an empty tag keeps the field's current value.
      o = Obj.GetObjectIfExists("policy");
      if (o != null)
      {
        TElJsonObject u;

        u = o.GetObjectIfExists("acl_update_policy");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          if (s?.Length > 0)
            FAclUpdatePolicy = __Global.StrToACLUpdatePolicy(s);
        }

        u = o.GetObjectIfExists("shared_link_policy");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          if (s?.Length > 0)
            FSharedLinkPolicy = __Global.StrToSharedLinkPolicy(s);
        }

        u = o.GetObjectIfExists("member_policy");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          if (s?.Length > 0)
            FMemberPolicy = __Global.StrToObjectUserPolicy(s);
        }

        u = o.GetObjectIfExists("resolved_member_policy");
        if (u != null)
        {
          s = u.GetStringValue(".tag", "");
          if (s?.Length > 0)
            FResolvedMemberPolicy = __Global.StrToObjectUserPolicy(s);
        }
      }

      FPreviewURL = Obj.GetStringValue("preview_url", "");
      FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");

      // Converted from an ISO 8601 string only when one is present; otherwise FTimeInvited keeps
      // its current value.
      s = Obj.GetStringValue("time_invited", "");
      if (s?.Length > 0)
        FTimeInvited = SBUtils.__Global.ISO8601TimeToDateTime(s);


      // Team ID and name both come from the nested owner_team object.
      o = Obj.GetObjectIfExists("owner_team");
      if (o != null)
      {
        FOwnerTeamID = o.GetStringValue("id", "");
        FOwnerTeamName = o.GetStringValue("name", "");
      }

      FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
      FPathLower = Obj.GetStringValue("path_lower", "");

      {
        TElJsonArray a;

        // Permissions are reloaded only when the array is present.
        a = Obj.GetArrayIfExists("permissions");
        if (a != null)
          FPermissions.LoadFromJSON(a);
      }
          
    }

    /// <summary>
    /// Checks by fetching the folder again from storage by ID. With an empty ID it returns false
    /// without any call. Otherwise a non-null result means true, and the fetched copy is freed at
    /// once. Any exception from the fetch is swallowed, so that case also returns false.
    /// </summary>
    public override bool Exists()
    {
      TElDropboxDataStorageSharedFolder Folder = null;
      bool bExists = false;

      if (FSharedFolderID?.Length > 0)
      {
        try
        {
          Folder = FStorage.AcquireSharedFolder(FSharedFolderID);
          try
          {
            bExists = Folder != null;
          }
          finally
          {
            // The temporary folder is freed in finally whatever the null check found, so Exists
            // never keeps a second instance.
            object f = Folder;
            SBUtils.__Global.FreeAndNil(ref f);
            Folder = (TElDropboxDataStorageSharedFolder) f;
          }
        }
        catch (Exception)
        {
        }
      }

      return bExists;
    }

    public override void Refresh()
    {
      // After the ID check, this instance itself is passed as the last argument, with null for the
      // second.
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.SharingGetFolderMetadata(FSharedFolderID, null, this);      
    }


    public void InviteUsers(TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet)
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      // Users and the message go to the storage unchanged; no local field is updated.
      FStorage.InviteFolderUsers(FSharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
    }


    public void RemoveUser(string User, bool LeaveACopy)
    {
      // The check comes before any storage call, so on an unshared folder the 129088 error is
      // raised locally.
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.RemoveFolderUser(FSharedFolderID, User, LeaveACopy);      
    }


    public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.UpdateFolderUser(FSharedFolderID, User, AccessLevel);
    }

    public void UpdatePolicy(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
    {
      // Only the storage is told about the new policies. The local policy fields are not changed
      // here, so they keep their old values until reloaded.
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.UpdateFolderPolicy(FSharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
    }


    public void Share(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
    {
      // There is no ID check here. FSharedFolderID goes by ref, so the storage call can write the
      // new ID straight into this object. The folder is found only by FPathLower, which
      // LoadFromJSON fills from path_lower.
      FStorage.ShareFolder(FPathLower, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, ref FSharedFolderID);
    }


    public void Unshare(bool LeaveACopy)
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      // Only the ID and the flag are sent; the local ID is not cleared afterwards.
      FStorage.UnshareFolder(FSharedFolderID, LeaveACopy);
    }


    public void Mount()
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      // Mount, Unmount and RelinquishAccess pass only the ID, plus the flag for RelinquishAccess,
      // and none of them changes a field of this object.
      FStorage.MountFolder(FSharedFolderID);
    }


    public void Unmount()
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.UnmountFolder(FSharedFolderID);
    }


    public void RelinquishAccess(bool LeaveACopy)
    {
      if ((FSharedFolderID?.Length ?? 0) == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");

      FStorage.RelinquishFolderAccess(FSharedFolderID, LeaveACopy);
    }
    public TSBDropboxObjectAccessLevel AccessLevel
    {
      get { return FAccessLevel; } 
    }

    public bool IsInsideTeamFolder
    {
      get { return FIsInsideTeamFolder; } 
    }

    public bool IsTeamFolder
    {
      get { return FIsTeamFolder; } 
    }

    public TSBDropboxACLUpdatePolicy AclUpdatePolicy
    {
      get { return FAclUpdatePolicy; } 
    }

    public TSBDropboxSharedLinkPolicy SharedLinkPolicy
    {
      get { return FSharedLinkPolicy; } 
    }

    public TSBDropboxObjectUserPolicy MemberPolicy
    {
      get { return FMemberPolicy; } 
    }

    public TSBDropboxObjectUserPolicy ResolvedMemberPolicy
    {
      get { return FResolvedMemberPolicy; } 
    }

    public string PreviewURL
    {
      get { return FPreviewURL; } 
    }

    public string SharedFolderID
    {
      get { return FSharedFolderID; } 
    }

    public System.DateTime TimeInvited
    {
      get { return FTimeInvited; } 
    }

    public string OwnerTeamID
    {
      get { return FOwnerTeamID; } 
    }

    public string OwnerTeamName
    {
      get { return FOwnerTeamName; } 
    }

    public string ParentSharedFolderID
    {
      get { return FParentSharedFolderID; } 
    }

    public string PathLower
    {
      get { return FPathLower; } 
    }

    public TElDropboxSharedFolderPermissions Permissions
    {
      get { return FPermissions; } 
    }
  }
}
