/*
 * Models four kinds of Dropbox entries: a folder, a deleted entry, a shared link and a shared
 * file. Each class fills its fields from a Dropbox JSON object and forwards every remote operation
 * to the owning TElDropboxDataStorage. The folder and deleted-entry classes pass their lower-case
 * path. The link passes its URL, and the shared file passes its ID. Each class allocates its owned
 * helper objects in its constructor, and Reset and LoadFromJSON reuse them. Destroy frees them
 * before the base Destroy runs. Sharing calls on a folder need a non-empty shared folder ID, and
 * calls on a shared file need a non-empty file ID; otherwise they throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBJSON;
using SBStringList;
using SBDataStorage;

namespace SBDropboxDataStorage
{
/// <summary>
/// A Dropbox folder entry. Path-based calls use FPathLower, and membership and sharing calls use
/// FSharedFolderID.
/// </summary>
public class TElDropboxDataStorageFolder : TElDropboxDataStorageFileSystemObject
{
    protected internal string FID;

    /// <summary>
    /// An empty or null value means the folder is not shared. Every sharing method except Share
    /// checks this and throws error 129088 before contacting the storage.
    /// </summary>
    protected internal string FSharedFolderID;

    /// <summary>
    /// Owned by the folder. It is created in the constructor and freed in Destroy. LoadFromJSON and
    /// Assign fill it in place, so callers holding SharingInfo keep a live reference.
    /// </summary>
    protected internal TElDropboxFolderSharingInfo FSharingInfo;

    /// <summary>
    /// Owned list, created in the constructor and freed with FreeAndNil in Destroy.
    /// </summary>
    protected internal SBLists.ArrayList FPropertyGroups;

    protected internal void ClearPropertyGroups()
{
}

    /// <summary>
    /// The base class loads the shared file-system fields first, then the folder-specific ones are
    /// read. A missing shared_folder_id becomes "", which marks the folder as unshared for the
    /// guarded methods. FSharingInfo is only loaded when sharing_info is present. Without it, the
    /// object keeps whatever it held before, because nothing here resets it.
    /// </summary>
    protected internal override void LoadFromJSON(SBJSON.TElJsonObject Obj)
{
    base.LoadFromJSON(Obj);
    FID = Obj.GetStringValue("id");
    FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");
    {
    SBJSON.TElJsonObject SharingInfoObj = Obj.GetObjectIfExists("sharing_info");
    if (SharingInfoObj != null)
    {
        FSharingInfo.LoadFromJSON(SharingInfoObj);
    }
    }
}

    /// <summary>
    /// The owned objects are created here so that LoadFromJSON, Assign and Reset can use them
    /// without null checks.
    /// </summary>
    public TElDropboxDataStorageFolder(TElDropboxDataStorage AStorage) : base(AStorage)
{
    FSharingInfo = new TElDropboxFolderSharingInfo();
    FPropertyGroups = new SBLists.ArrayList();
}

    /// <summary>
    /// Frees the owned objects before base.Destroy so that nothing still refers to them once the
    /// base teardown runs.
    /// </summary>
    public override void Destroy()
{
    ClearPropertyGroups();
    // FreeAndNil takes an object-typed ref, so the field goes through a temporary. The cast back
    // writes the nulled value into the field.
    object Temp = FPropertyGroups;
    SBUtils.__Global.FreeAndNil(ref Temp);
    FPropertyGroups = (SBLists.ArrayList)Temp;
    Temp = FSharingInfo;
    SBUtils.__Global.FreeAndNil(ref Temp);
    FSharingInfo = (TElDropboxFolderSharingInfo)Temp;
    base.Destroy();
}

    /// <summary>
    /// The base class copies the common fields. Folder-specific fields are copied only when Source
    /// is a folder, so assigning from another kind of object leaves them unchanged.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source)
{
    base.Assign(Source);
    if (Source is TElDropboxDataStorageFolder)
    {
        FID = ((TElDropboxDataStorageFolder)Source).FID;
        FSharedFolderID = ((TElDropboxDataStorageFolder)Source).FSharedFolderID;
        // Copies into this folder's own sharing-info instance instead of sharing the source's
        // reference, so each folder still frees only its own object.
        FSharingInfo.Assign(((TElDropboxDataStorageFolder)Source).FSharingInfo);
    }
}

    /// <summary>
    /// The clone is bound to the same storage and then filled by Assign. It gets its own
    /// sharing-info object, not the source's.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
{
    TElCustomDataStorageObject Result = new TElDropboxDataStorageFolder(FStorage);
    Result.Assign(this);
    return Result;
}

    /// <summary>
    /// Returns the folder to its empty state while keeping the owned objects allocated, so the
    /// object can be reloaded.
    /// </summary>
    public override void Reset()
{
    base.Reset();
    FID = "";
    FSharedFolderID = "";
    FSharingInfo.Reset();
    ClearPropertyGroups();
}

    /// <summary>
    /// Returns true only when the tag equals "folder" under StringEquals.
    /// </summary>
    public override bool MatchesTag(string Tag)
{
    return SBStrUtils.__Global.StringEquals(Tag, "folder");
}

    /// <summary>
    /// This and the path-based calls below pass FPathLower, so they need LoadFromJSON or Assign to
    /// have set the path.
    /// </summary>
    public override bool IsMetadataObject()
{
    return FStorage.IsMetadataObject(FPathLower);
}

    public override bool IsMetadataDirectory()
{
    return FStorage.IsMetadataDirectory(FPathLower);
}

    public override bool Exists()
{
    return FStorage.ObjectExists(FPathLower);
}

    public override void Refresh()
{
    FStorage.RefreshObject(this);
}

    public override void Delete()
{
    FStorage.DeleteObject(FPathLower);
}

    public override void DeletePermanently()
{
    FStorage.DeleteObjectPermanently(FPathLower);
}

    /// <summary>
    /// Casts the storage result to a file-system object. A null result passes through as null.
    /// </summary>
    public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
{
    TElDropboxDataStorageFileSystemObject Result = (TElDropboxDataStorageFileSystemObject)FStorage.CopyObject(FPathLower, DestPath, NewHandler);
    return Result;
}

    public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler)
{
    TElDropboxDataStorageFileSystemObject Result = (TElDropboxDataStorageFileSystemObject)FStorage.CopyObject(FPathLower, DestPath, AllowSharedFolder, AutoRename, NewHandler);
    return Result;
}

    public override string CreateCopyReference()
{
    string Result = FStorage.CreateCopyReference(FPathLower);
    return Result;
}

    /// <summary>
    /// This overload hands over the object itself, while the four-argument overload passes only
    /// FPathLower and the options.
    /// </summary>
    public override void Rename(string DestPath)
{
    FStorage.RenameObject((TElDropboxDataStorageFileSystemObject)this, DestPath);
}

    public override void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename)
{
    FStorage.RenameObject(FPathLower, DestPath, AllowSharedFolder, AutoRename);
}

    /// <summary>
    /// Passes this folder to the storage, which adds the entries it finds to Objects.
    /// </summary>
    public void List(TElDataStorageObjectList Objects)
{
    FStorage.List(this, Objects);
}

    /// <summary>
    /// Every Search overload scopes the query to this folder by passing FPathLower as the root.
    /// </summary>
    public void Search(string Query, bool IncludeDeleted, TElDataStorageObjectList Objects)
{
    FStorage.Search(FPathLower, Query, IncludeDeleted, Objects);
}

    public void Search(string Query, TElDataStorageObjectList Objects)
{
    FStorage.Search(FPathLower, Query, Objects);
}

    public void Search(string Query, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects)
{
    FStorage.Search(FPathLower, Query, SearchMode, Objects);
}

    /// <summary>
    /// The paged overload forwards Start and MaxResults. MoreResultsAvailable and NextStart are ref
    /// parameters, so the storage call can write the paging state back to the caller.
    /// </summary>
    public void Search(string Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart)
{
    FStorage.Search(FPathLower, Query, Start, MaxResults, SearchMode, Objects, ref MoreResultsAvailable, ref NextStart);
}

    /// <summary>
    /// Throws 129088 when the folder has no shared folder ID. The same check opens every
    /// membership, policy and mount method below.
    /// </summary>
    public void InviteUsers(TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.InviteFolderUsers(FSharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
}

    public void RemoveUser(string User, bool LeaveACopy)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.RemoveFolderUser(FSharedFolderID, User, LeaveACopy);
}

    public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.UpdateFolderUser(FSharedFolderID, User, AccessLevel);
}

    public void UpdatePolicy(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.UpdateFolderPolicy(FSharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
}

    /// <summary>
    /// No guard here, because sharing is what creates the ID. FSharedFolderID is passed by ref so
    /// the storage call can store the shared folder ID in this object, and the guarded methods then
    /// require that ID.
    /// </summary>
    public void Share(TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
{
    FStorage.ShareFolder(FPathLower, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, ref FSharedFolderID);
}

    public void Unshare(bool LeaveACopy)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.UnshareFolder(FSharedFolderID, LeaveACopy);
}

    /// <summary>
    /// Mount and Unmount act on the shared folder ID, not the path.
    /// </summary>
    public void Mount()
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.MountFolder(FSharedFolderID);
}

    public void Unmount()
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.UnmountFolder(FSharedFolderID);
}

    public void RelinquishAccess(bool LeaveACopy)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.RelinquishFolderAccess(FSharedFolderID, LeaveACopy);
}

    /// <summary>
    /// This overload forwards an Actions set along with the target list. The overload below omits
    /// it.
    /// </summary>
    public void ListUsers(TElSet Actions, SBLists.ArrayList List)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.ListSharedFolderUsers(FSharedFolderID, Actions, List);
}

    public void ListUsers(SBLists.ArrayList List)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.ListSharedFolderUsers(FSharedFolderID, List);
}

    public void TransferOwnership(string DropboxUserID)
{
    if (FSharedFolderID == null || FSharedFolderID.Length == 0)
        throw new EElDropboxDataStorageError(129088, "Folder is not shared");
    FStorage.TransferSharedFolderOwnership(FSharedFolderID, DropboxUserID);
}

    /// <summary>
/// Dropbox folder ID.
/// </summary>
public string ID
{
	get
	{
		return FID;
	}
}

    /// <summary>
/// If this folder is a mounted shared folder, contains the ID of the shared folder.
/// </summary>
public string SharedFolderID
{
	get
	{
		return FSharedFolderID;
	}
}

    /// <summary>
/// Represents the Dropbox sharing information.
/// </summary>
public TElDropboxFolderSharingInfo SharingInfo
{
	get
	{
		return FSharingInfo;
	}
}

}

/// <summary>
/// A deleted entry. Existence, refresh and metadata checks still go to the storage by path. Restore
/// and ListRevisions are its only remote actions. Delete, copy, copy-reference and rename all
/// throw.
/// </summary>
public class TElDropboxDataStorageDeletedObject : TElDropboxDataStorageFileSystemObject
{
    public override TElCustomDataStorageObject Clone()
{
    TElCustomDataStorageObject Result = new TElDropboxDataStorageDeletedObject(FStorage);
    Result.Assign(this);
    return Result;
}

    public override bool MatchesTag(string Tag)
{
    bool Result;
    Result = SBStrUtils.__Global.StringEquals(Tag, "deleted");
    return Result;
}

    public override bool Exists()
{
    bool Result;
    Result = FStorage.ObjectExists(FPathLower);
    return Result;
}

    public override void Refresh()
{
    FStorage.RefreshObject(this);
}

    public override bool IsMetadataObject()
{
    bool Result;
    Result = FStorage.IsMetadataObject(FPathLower);
    return Result;
}

    public override bool IsMetadataDirectory()
{
    bool Result;
    Result = FStorage.IsMetadataDirectory(FPathLower);
    return Result;
}

    public override void Delete()
{
    // Both delete variants throw 129090 without contacting the storage.
    throw new EElDropboxDataStorageError(129090, "Cannot delete a deleted object");
}

    public override void DeletePermanently()
{
    throw new EElDropboxDataStorageError(129090, "Cannot delete a deleted object");
}

    public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
{
    // The copy, copy-reference and rename overrides all throw code 129091 with the same message.
    throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
}

    public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler)
{
    throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
}

    public override string CreateCopyReference()
{
    throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
}

    public override void Rename(string DestPath)
{
    throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
}

    public override void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename)
{
    throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
}

    /// <summary>
    /// Asks the storage to restore the entry at FPathLower to the revision named by Rev.
    /// </summary>
    public void Restore(string Rev)
{
    FStorage.RestoreObject(FPathLower, Rev);
}

    public void ListRevisions(TElDataStorageObjectList Objects)
{
    FStorage.ListRevisions(FPathLower, Objects);
}

    /// <summary>
    /// MaxRevisions is forwarded with the path. IsDeleted is a ref parameter that the storage call
    /// writes back.
    /// </summary>
    public void ListRevisions(int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted)
{
    FStorage.ListRevisions(FPathLower, MaxRevisions, Objects, ref IsDeleted);
}

    public TElDropboxDataStorageDeletedObject(TElDropboxDataStorage AStorage) : base(AStorage)
{
}
}

/// <summary>
/// A shared link built from a Dropbox link-metadata JSON object. Its remote operations are keyed by
/// the link URL in FLink. It keeps its own FStorage reference, which the constructor assigns.
/// </summary>
public class TElDropboxDataStorageSharedLink : TElDropboxDataStorageSharedObject
{
    protected internal TElDropboxDataStorage FStorage;
    /// <summary>
    /// Read from ".tag" in LoadFromJSON. Reset does not clear it, so after a load with an
    /// unsupported tag, this field holds that tag while every other field is at its reset value.
    /// </summary>
    protected internal string FTag;

    protected internal string FLink;

    protected internal bool FCanRevoke;

    protected internal TSBDropboxSharedObjectVisibility FResolvedVisibility;

    protected internal TSBDropboxSharedObjectVisibility FRequestedVisibility;

    protected internal TSBDropboxSharedObjectAccessFailureReason FRevokeFailureReason;

    /// <summary>
    /// Set only for file links. It stays at EmptyDateTime for folders or when the JSON has no
    /// client_modified.
    /// </summary>
    protected internal DateTime FClientModified;

    protected internal DateTime FServerModified;

    protected internal string FRevision;

    /// <summary>
    /// Reset sets this to -1. It is only overwritten for file links, so a folder link reports -1.
    /// </summary>
    protected internal long FSize;

    protected internal string FID;

    /// <summary>
    /// EmptyDateTime unless the JSON carries a non-empty "expires" value.
    /// </summary>
    protected internal DateTime FExpires;

    protected internal string FPathLower;

    protected internal TElDropboxTeamMemberInfo FTeamMemberInfo;

    protected internal string FContentOwnerTeamID;

    protected internal string FContentOwnerTeamName;

    /// <summary>
    /// True only when LoadFromJSON saw the tag "folder".
    /// </summary>
    protected internal bool FFolder;

    /// <summary>
/// Creates an instance of the TElDropboxDataStorageSharedLink class.
/// </summary>
public TElDropboxDataStorageSharedLink(TElDropboxDataStorage AStorage)
{
    // FTeamMemberInfo must exist before Reset runs, because Reset calls FTeamMemberInfo.Reset.
    FStorage = AStorage;
    FTeamMemberInfo = new TElDropboxTeamMemberInfo();
    Reset();
}

    /// <summary>
    /// The finally block makes sure base.Destroy runs even if Reset or the free step throws.
    /// </summary>
    public override void Destroy()
{
    try
    {
        Reset();
        object Temp = FTeamMemberInfo;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FTeamMemberInfo = (TElDropboxTeamMemberInfo)Temp;
    }
    finally
    {
        base.Destroy();
    }
}

    /// <summary>
    /// Restores every parsed field to its default: empty strings, "unknown" enum values,
    /// EmptyDateTime and size -1. FName lives in a base class. FTag is left as it was.
    /// </summary>
    public void Reset()
{
    FLink = "";
    FName = "";
    FCanRevoke = false;
    FResolvedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;
    FRequestedVisibility = TSBDropboxSharedObjectVisibility.sovUnknown;
    FRevokeFailureReason = TSBDropboxSharedObjectAccessFailureReason.afrUnknown;
    FClientModified = SBUtils.__Global.EmptyDateTime();
    FServerModified = SBUtils.__Global.EmptyDateTime();
    FRevision = "";
    FSize = -1;
    FID = "";
    FExpires = SBUtils.__Global.EmptyDateTime();
    FPathLower = "";
    FTeamMemberInfo.Reset();
    FContentOwnerTeamID = "";
    FContentOwnerTeamName = "";
    FFolder = false;
}

    /// <summary>
    /// Reset runs first, so any key missing from Obj leaves its field at the default instead of a
    /// value from an earlier load.
    /// </summary>
    public void LoadFromJSON(TElJsonObject Obj)
{
    TElJsonObject ParentObj;
    TElJsonObject ChildObj;
    string Value;
    Reset();
    FTag = Obj.GetStringValue(".tag", "");
    // Only "file" and "folder" tags are parsed. Any other tag returns at this point with
    // everything but FTag reset.
    if (SBStrUtils.__Global.StringEquals(FTag, "file") == false && SBStrUtils.__Global.StringEquals(FTag, "folder") == false)
        return;
    FLink = Obj.GetStringValue("url", "");
    FName = Obj.GetStringValue("name", "");
    // Each visibility or reason field is set only when its nested object exists and carries a
    // non-empty ".tag". Otherwise it stays at the unknown value set by Reset.
    ParentObj = Obj.GetObjectIfExists("link_permissions");
    if (ParentObj != null)
    {
        FCanRevoke = ParentObj.GetBooleanValue("can_revoke", false);
        ChildObj = ParentObj.GetObjectIfExists("resolved_visibility");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FResolvedVisibility = __Global.StrToSharedObjectVisibility(Value);
            }
        }
        ChildObj = ParentObj.GetObjectIfExists("requested_visibility");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FRequestedVisibility = __Global.StrToSharedObjectVisibility(Value);
            }
        }
        ChildObj = ParentObj.GetObjectIfExists("revoke_failure_reason");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FRevokeFailureReason = __Global.StrToObjectAccessFailureReason(Value);
            }
        }
    }
    FID = Obj.GetStringValue("id", "");
    // Converted from ISO 8601 only when non-empty. An absent or empty value leaves FExpires at
    // EmptyDateTime.
    Value = Obj.GetStringValue("expires", "");
    if (Value != null && Value.Length > 0)
    {
        FExpires = SBUtils.__Global.ISO8601TimeToDateTime(Value);
    }
    FPathLower = Obj.GetStringValue("path_lower", "");
    // Team id and name are read only when team_info is nested inside team_member_info. Display
    // name and member id are read from team_member_info itself.
    ParentObj = Obj.GetObjectIfExists("team_member_info");
    if (ParentObj != null)
    {
        ChildObj = ParentObj.GetObjectIfExists("team_info");
        if (ChildObj != null)
        {
            FTeamMemberInfo.FTeamID = ChildObj.GetStringValue("id", "");
            FTeamMemberInfo.FTeamName = ChildObj.GetStringValue("name", "");
        }
        FTeamMemberInfo.FDisplayName = ParentObj.GetStringValue("display_name", "");
        FTeamMemberInfo.FMemberID = ParentObj.GetStringValue("member_id", "");
    }
    ParentObj = Obj.GetObjectIfExists("content_owner_team_info");
    if (ParentObj != null)
    {
        FContentOwnerTeamID = ParentObj.GetStringValue("id", "");
        FContentOwnerTeamName = ParentObj.GetStringValue("name", "");
    }
    // Example: with ".tag":"file", this branch reads client_modified, server_modified, rev and
    // size. With ".tag":"folder", FFolder becomes true and Size stays -1.
    if (SBStrUtils.__Global.StringEquals(FTag, "file"))
    {
        FFolder = false;
        Value = Obj.GetStringValue("client_modified", "");
        if (Value != null && Value.Length > 0)
        {
            FClientModified = SBUtils.__Global.ISO8601TimeToDateTime(Value);
        }
        // server_modified is read without an explicit default. An empty result takes the else
        // branch and stores EmptyDateTime.
        Value = Obj.GetStringValue("server_modified");
        if (Value != null && Value.Length > 0)
        {
            FServerModified = SBUtils.__Global.ISO8601TimeToDateTime(Value);
        }
        else
        {
            FServerModified = SBUtils.__Global.EmptyDateTime();
        }
        FRevision = Obj.GetStringValue("rev");
        // The integer read from "size" is stored in the long field FSize.
        FSize = Obj.GetIntegerValue("size");
    }
    else
    {
        FFolder = true;
    }
}

    /// <summary>
/// Checks if the shared link refers to an existing file or folder.
/// </summary>
/// <remarks>
/// This method sends a request to the server using the <see cref="Link">link</see> as a 
/// parameter to determine whether the object referred to by the link exists or not.
/// </remarks>
public override bool Exists()
{
    bool Result;
    TElDropboxDataStorageSharedLink SharedLink;
    Result = false;
    // An empty link returns false without any request.
    if (FLink != null && FLink.Length > 0)
    {
        // Any exception from the lookup is swallowed, so a failed request reports false rather
        // than throwing.
        try
        {
            SharedLink = FStorage.AcquireSharedLink(FLink);
            try
            {
                // The acquired link is only a probe. Its non-null result is the answer, and the
                // finally block frees it.
                Result = SharedLink != null;
            }
            finally
            {
                object Temp = SharedLink;
                SBUtils.__Global.FreeAndNil(ref Temp);
            }
        }
        catch (Exception)
        {
        }
    }
    return Result;
}

    /// <summary>
/// Refreshes the shared object metadata.
/// </summary>
/// <remarks>
/// This method sends a request to the server to check if the object still exists and to
/// refresh the metadata associated with it.
/// </remarks>
public override void Refresh()
{
    // Passes this object as the target to be filled with the returned metadata. The two middle
    // arguments are passed as empty strings.
    FStorage.SharingGetSharedLinkMetadata(FLink, "", "", this);
}

    /// <summary>
/// Downloads the shared file.
/// </summary>
/// <remarks>
/// This method reads contents from the shared file referred to by the <see cref="Link">link</see>
/// to the <c>Stream</c>.
/// </remarks>
public void Read(System.IO.Stream Stream)
{
    FStorage.ReadSharedLink(FLink, Stream);
}

    /// <summary>
/// Downloads the shared file.
/// </summary>
/// <remarks>
/// This method reads contents from the shared file referred to by the <see cref="Link">link</see>
/// to the <paramref name="Stream"/>.<para>
/// This overload is applicable if <paramref name="SubPath"/> is specified explicitly.</para>
///	</remarks>
public void Read(string SubPath, string Password, System.IO.Stream Stream)
{
    FStorage.ReadSharedLink(FLink, SubPath, Password, Stream);
}

    /// <summary>
/// Modifies the shared link.
/// </summary>
/// <remarks>
/// This method modifies a shared link and sets <paramref name="Visibility">visibility</paramref>,
///   <paramref name="Password">password</paramref>, <paramref name="Expires">expiration</paramref>, and <paramref name="RemoveExpiration">the
///   expiration flag</paramref> for a link.
///	</remarks>
public void Modify(TSBDropboxSharedObjectVisibility Visibility, string Password, DateTime Expires, bool RemoveExpiration)
{
    FStorage.ModifySharedLink(FLink, Visibility, Password, Expires, RemoveExpiration);
}

    /// <summary>
/// Revokes the shared link.
/// </summary>
public void Revoke()
{
    FStorage.RevokeSharedLink(FLink);
}

    /// <summary>
/// Represents the link.
/// </summary>
public string Link
{
	get
	{
		return FLink;
	}
}

    /// <summary>
/// Determines whether the link can be revoked.
/// </summary>
public bool CanRevoke
{
	get
	{
		return FCanRevoke;
	}
}

    /// <summary>
/// Represents the actual link visibility level.
/// </summary>
public TSBDropboxSharedObjectVisibility ResolvedVisibility
{
	get
	{
		return FResolvedVisibility;
	}
}

    /// <summary>
/// Represents the requested link visibility level.
/// </summary>
public TSBDropboxSharedObjectVisibility RequestedVisibility
{
	get
	{
		return FRequestedVisibility;
	}
}

    /// <summary>
/// Represents a failure reason for revoking the link.
/// </summary>
public TSBDropboxSharedObjectAccessFailureReason RevokeFailureReason
{
	get
	{
		return FRevokeFailureReason;
	}
}

    /// <summary>
/// Represents the client modification time.
/// </summary>
public DateTime ClientModified
{
	get
	{
		return FClientModified;
	}
}

    /// <summary>
/// Represents the server modification time.
/// </summary>
public DateTime ServerModified
{
	get
	{
		return FServerModified;
	}
}

    /// <summary>
/// Represents the revision string.
/// </summary>
public string Revision
{
	get
	{
		return FRevision;
	}
}

    /// <summary>
/// Represents the size value for a shared file.
/// </summary>
public long Size
{
	get
	{
		return FSize;
	}
}

    /// <summary>
/// Represents the ID of a shared file.
/// </summary>
public string ID
{
	get
	{
		return FID;
	}
}

    /// <summary>
/// Represents the expiration date of a link.
/// </summary>
public DateTime Expires
{
	get
	{
		return FExpires;
	}
}

    /// <summary>
/// Represents the lower-case path of the shared file.
/// </summary>
public string PathLower
{
	get
	{
		return FPathLower;
	}
}

    /// <summary>
/// Represents the extra information available when the link's creator is a team member.
/// </summary>
public TElDropboxTeamMemberInfo TeamMemberInfo
{
	get
	{
		return FTeamMemberInfo;
	}
}

    /// <summary>
/// Represents the ID of the content owner's team.
/// </summary>
public string ContentOwnerTeamID
{
	get
	{
		return FContentOwnerTeamID;
	}
}

    /// <summary>
/// Represents the name of the content owner's team.
/// </summary>
public string ContentOwnerTeamName
{
	get
	{
		return FContentOwnerTeamName;
	}
}

    /// <summary>
/// Determines whether the shared link refers to a folder.
/// </summary>
public bool Folder
{
	get
	{
		return FFolder;
	}
}

    /// <summary>
/// Represents the type of the link.
/// </summary>
public string Tag
{
	get
	{
		return FTag;
	}
}

}

/// <summary>
/// A common abstract base for the shared link and shared file classes. Its constructor does
/// nothing.
/// </summary>
public abstract class TElDropboxDataStorageSharedObject : TElDropboxDataStorageObject
{
    public TElDropboxDataStorageSharedObject()
{
}
}

/// <summary>
/// A shared file built from Dropbox shared-file metadata JSON. Every member and refresh call is
/// keyed by FID and throws 129089 when FID is empty.
/// </summary>
public class TElDropboxDataStorageSharedFile : TElDropboxDataStorageSharedObject
{
    protected internal TElDropboxDataStorage FStorage;
    protected internal TSBDropboxACLUpdatePolicy FAclUpdatePolicy;

    protected internal TSBDropboxSharedLinkPolicy FSharedLinkPolicy;

    protected internal TSBDropboxObjectUserPolicy FMemberPolicy;

    protected internal TSBDropboxObjectUserPolicy FResolvedMemberPolicy;

    protected internal string FPreviewURL;

    protected internal string FID;

    /// <summary>
    /// Owned by the file. It is created in the constructor, cleared by Reset and freed in Destroy.
    /// </summary>
    protected internal TElDropboxSharedFilePermissions FPermissions;

    protected internal string FOwnerTeamID;

    protected internal string FOwnerTeamName;

    protected internal string FParentSharedFolderID;

    protected internal string FPathLower;

    protected internal string FPathDisplay;

    protected internal DateTime FTimeInvited;

    public TElDropboxDataStorageSharedFile(TElDropboxDataStorage AStorage)
{
    FStorage = AStorage;
    // FPermissions must exist before Reset runs, because Reset calls FPermissions.Reset.
    FPermissions = new TElDropboxSharedFilePermissions();
    Reset();
}

    /// <summary>
    /// The finally block makes sure base.Destroy runs even if Reset or freeing the permissions
    /// throws.
    /// </summary>
    public override void Destroy()
{
    try
    {
        Reset();
        object Temp = FPermissions;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FPermissions = (TElDropboxSharedFilePermissions)Temp;
    }
    finally
    {
        base.Destroy();
    }
}

    /// <summary>
    /// Sets every parsed field to empty, unknown or EmptyDateTime. FName lives in a base class. The
    /// permissions object is reset in place, not reallocated.
    /// </summary>
    public void Reset()
{
    FAclUpdatePolicy = TSBDropboxACLUpdatePolicy.aupUnknown;
    FSharedLinkPolicy = TSBDropboxSharedLinkPolicy.slpUnknown;
    FMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
    FResolvedMemberPolicy = TSBDropboxObjectUserPolicy.oupUnknown;
    FPreviewURL = "";
    FName = "";
    FID = "";
    FPermissions.Reset();
    FOwnerTeamID = "";
    FOwnerTeamName = "";
    FParentSharedFolderID = "";
    FPathLower = "";
    FPathDisplay = "";
    FTimeInvited = SBUtils.__Global.EmptyDateTime();
}

    /// <summary>
    /// Reset runs first, so every key missing from Obj leaves its default value.
    /// </summary>
    public void LoadFromJSON(TElJsonObject Obj)
{
    TElJsonObject ParentObj;
    TElJsonObject ChildObj;
    TElJsonArray PermissionsArr;
    string Value;
    Reset();
    // The four policy fields are each parsed from a nested object's ".tag", and only when that tag
    // is non-empty. Otherwise they stay unknown.
    ParentObj = Obj.GetObjectIfExists("policy");
    if (ParentObj != null)
    {
        ChildObj = ParentObj.GetObjectIfExists("acl_update_policy");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FAclUpdatePolicy = __Global.StrToACLUpdatePolicy(Value);
            }
        }
        ChildObj = ParentObj.GetObjectIfExists("shared_link_policy");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FSharedLinkPolicy = __Global.StrToSharedLinkPolicy(Value);
            }
        }
        ChildObj = ParentObj.GetObjectIfExists("member_policy");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FMemberPolicy = __Global.StrToObjectUserPolicy(Value);
            }
        }
        ChildObj = ParentObj.GetObjectIfExists("resolved_member_policy");
        if (ChildObj != null)
        {
            Value = ChildObj.GetStringValue(".tag", "");
            if (Value != null && Value.Length > 0)
            {
                FResolvedMemberPolicy = __Global.StrToObjectUserPolicy(Value);
            }
        }
    }
    FPreviewURL = Obj.GetStringValue("preview_url", "");
    FName = Obj.GetStringValue("name", "");
    FID = Obj.GetStringValue("id", "");
    // The permissions array is handed to the permissions object when present. Without it, that
    // object stays in its reset state.
    PermissionsArr = Obj.GetArrayIfExists("permissions");
    if (PermissionsArr != null)
    {
        FPermissions.LoadFromJSON(PermissionsArr);
    }
    ParentObj = Obj.GetObjectIfExists("owner_team");
    if (ParentObj != null)
    {
        FOwnerTeamID = ParentObj.GetStringValue("id", "");
        FOwnerTeamName = ParentObj.GetStringValue("name", "");
    }
    FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
    FPathLower = Obj.GetStringValue("path_lower", "");
    FPathDisplay = Obj.GetStringValue("path_display", "");
    // time_invited is converted from ISO 8601 only when non-empty. Otherwise it stays
    // EmptyDateTime.
    Value = Obj.GetStringValue("time_invited", "");
    if (Value != null && Value.Length > 0)
    {
        FTimeInvited = SBUtils.__Global.ISO8601TimeToDateTime(Value);
    }
}

    /// <summary>
    /// Returns false for an empty ID without a request, and also when the lookup throws. The
    /// acquired file is only a probe and is freed in the finally block.
    /// </summary>
    public override bool Exists()
{
    bool Result;
    TElDropboxDataStorageSharedFile SharedFile;
    Result = false;
    if (FID != null && FID.Length > 0)
    {
        try
        {
            SharedFile = FStorage.AcquireSharedFile(FID);
            try
            {
                Result = SharedFile != null;
            }
            finally
            {
                object Temp = SharedFile;
                SBUtils.__Global.FreeAndNil(ref Temp);
            }
        }
        catch (Exception)
        {
        }
    }
    return Result;
}

    /// <summary>
    /// Throws 129089 when there is no ID. Otherwise it passes a new empty TElSet and this object,
    /// so the storage can reload the metadata into it.
    /// </summary>
    public override void Refresh()
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.SharingGetFileMetadata(FID, new TElSet(), this);
}

    /// <summary>
    /// Each member-management method below checks FID first and throws 129089 when it is empty.
    /// </summary>
    public void InviteUsers(TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.InviteFileUsers(FID, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
}

    public void RemoveUser(string User)
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.RemoveFileUser(FID, User);
}

    public void Unshare()
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.UnshareFile(FID);
}

    public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.UpdateFileUser(FID, User, AccessLevel);
}

    public void RelinquishAccess()
{
    if (FID == null || FID.Length == 0)
        throw new EElDropboxDataStorageError(129089, "File is not shared");
    FStorage.RelinquishFileAccess(FID);
}

    /// <summary>
/// Represents the file ACL update policy.
/// </summary>
public TSBDropboxACLUpdatePolicy AclUpdatePolicy
{
	get
	{
		return FAclUpdatePolicy;
	}
}

    /// <summary>
/// Represents the shared link policy for the file.
/// </summary>
public TSBDropboxSharedLinkPolicy SharedLinkPolicy
{
	get
	{
		return FSharedLinkPolicy;
	}
}

    /// <summary>
/// Represents the member policy for the file.
/// </summary>
public TSBDropboxObjectUserPolicy MemberPolicy
{
	get
	{
		return FMemberPolicy;
	}
}

    /// <summary>
/// Represents the member policy for the file as resolved by the server.
/// </summary>
public TSBDropboxObjectUserPolicy ResolvedMemberPolicy
{
	get
	{
		return FResolvedMemberPolicy;
	}
}

    /// <summary>
/// A URL to the preview of the file.
/// </summary>
public string PreviewURL
{
	get
	{
		return FPreviewURL;
	}
}

    /// <summary>
/// The ID of the file.
/// </summary>
public string ID
{
	get
	{
		return FID;
	}
}

    /// <summary>
    /// Exposes the owned permissions object that LoadFromJSON fills from the "permissions" array.
    /// The same instance is kept across Reset calls.
    /// </summary>
    public TElDropboxSharedFilePermissions Permissions
{
	get
	{
		return FPermissions;
	}
}

    /// <summary>
/// The ID of the team that is the owner of the file.
/// </summary>
public string OwnerTeamID
{
	get
	{
		return FOwnerTeamID;
	}
}

    /// <summary>
/// The name of the team that is the owner of the file.
/// </summary>
public string OwnerTeamName
{
	get
	{
		return FOwnerTeamName;
	}
}

    /// <summary>
/// The ID of the shared folder that holds this file.
/// </summary>
public string ParentSharedFolderID
{
	get
	{
		return FParentSharedFolderID;
	}
}

    /// <summary>
/// The lower-case full path of the file.
/// </summary>
public string PathLower
{
	get
	{
		return FPathLower;
	}
}

    /// <summary>
/// The cased path to use for display.
/// </summary>
public string PathDisplay
{
	get
	{
		return FPathDisplay;
	}
}

    /// <summary>
/// The timestamp when this file was shared.
/// </summary>
public DateTime TimeInvited
{
	get
	{
		return FTimeInvited;
	}
}

}

}
