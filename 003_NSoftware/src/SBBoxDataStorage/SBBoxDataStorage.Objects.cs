/*
 * Models a Box item (a file or a folder) as a local object, filled from the service's JSON
 * metadata and changed by sending update requests through the owning TElBoxDataStorage. Load
 * copies JSON fields into the F* fields and delegates nested parts (users, shared link,
 * permissions, path collection) to helpers or child objects. Its Update flag decides between a
 * full reset and a partial merge. Mutating calls such as Rename, Move, SetDescription and
 * TransferOwnership build a small JSON parameter object and pick FolderUpdate or FileUpdate by the
 * object's runtime type. TElBoxFolder adds sync state, collaborations, child creation and listing.
 * Every storage call goes through GetStorage, which throws when no storage was supplied.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Runtime;
using System.Security.Cryptography.X509Certificates;

using SBJSON;
using SBDumper;
using SBDataStorage;
using SBUtils;
using SBStrUtils;

namespace SBBoxDataStorage
{
  //
  // TElBoxDataStorageObject
  //

  public class TElBoxDataStorageObject : TElCustomDataStorageObject
  {
    /// <summary>
    /// Per-type factory: a single shared Instance reports the concrete type and builds a new object
    /// bound to a storage; TElBoxFolder.MetaClass overrides both so callers can create the right
    /// subclass through this base reference.
    /// </summary>
    public class MetaClass
    {
      public static readonly TElBoxDataStorageObject.MetaClass Instance;
      protected MetaClass() {}
      static MetaClass()
      {
        Instance = new TElBoxDataStorageObject.MetaClass();
      }
      public virtual System.Type ActualType() { return typeof(TElBoxDataStorageObject); }
      /// <summary>
      /// Virtual constructor: callers holding only a MetaClass reference get a
      /// TElBoxDataStorageObject here, or a TElBoxFolder through the subclass override.
      /// </summary>
      public virtual Object @new(TElBoxDataStorage AStorage) { return new TElBoxDataStorageObject(AStorage);  }
    }
    /// <summary>
    /// Timestamps below hold SBUtils EmptyDateTime until Load or Assign sets them; the constructor
    /// and Clear both reset them to that value.
    /// </summary>
    protected internal DateTime FContentCreatedAt;
    protected internal DateTime FContentModifiedAt;
    protected internal DateTime FCreatedAt;
    /// <summary>
    /// The user-info, shared-link and permissions objects are owned by this object: Clear and
    /// Destroy free them, and Load creates them lazily.
    /// </summary>
    protected internal TElBoxUserInfo FCreatedBy;
    protected internal String FDescription;
    protected internal String FETag;
    protected internal String FID;
    protected internal DateTime FModifiedAt;
    protected internal TElBoxUserInfo FModifiedBy;
    protected internal TElBoxUserInfo FOwnedBy;
    protected internal String FParentID;
    /// <summary>
    /// IDs of the entries in the item's path_collection, in the order the JSON lists them; filled
    /// together with FPath by LoadPathCollection.
    /// </summary>
    protected internal String[] FParents;
    protected internal String FPath;
    protected internal TElBoxDataStorageObjectPermissions FPermissions;
    protected internal DateTime FPurgedAt;
    protected internal String FSequenceID;
    protected internal TElBoxSharedLink FSharedLink;
    protected internal Int64 FSize;
    protected internal TSBBoxObjectStatus FStatus;
    protected internal TElBoxDataStorage FStorage;
    protected internal DateTime FTrashedAt;
    /// <summary>
    /// Resets every Box-specific field so that a following non-update Load or Assign starts from a
    /// blank state; owned child objects are freed and set to null.
    /// </summary>
    protected internal virtual void Clear()
    {
      FContentCreatedAt = SBUtils.__Global.EmptyDateTime();
      FContentModifiedAt = SBUtils.__Global.EmptyDateTime();
      FCreatedAt = SBUtils.__Global.EmptyDateTime();
      FModifiedAt = SBUtils.__Global.EmptyDateTime();
      FPurgedAt = SBUtils.__Global.EmptyDateTime();
      FSize = 0;
      FStatus = TSBBoxObjectStatus.bosUnknown;
      FTrashedAt = SBUtils.__Global.EmptyDateTime();
      SBUtils.__Global.ReleaseString(ref FDescription);
      SBUtils.__Global.ReleaseString(ref FETag);
      SBUtils.__Global.ReleaseString(ref FID);
      SBUtils.__Global.ReleaseString(ref FParentID);
      SBUtils.__Global.ReleaseArray(ref FParents);
      SBUtils.__Global.ReleaseString(ref FPath);
      SBUtils.__Global.ReleaseString(ref FSequenceID);
      {
        Object _object = FCreatedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FCreatedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FModifiedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FModifiedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FOwnedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FOwnedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FSharedLink;
        SBUtils.__Global.FreeAndNil(ref _object);
        FSharedLink = (TElBoxSharedLink)_object;
      }
      {
        Object _object = FPermissions;
        SBUtils.__Global.FreeAndNil(ref _object);
        FPermissions = (TElBoxDataStorageObjectPermissions)_object;
      }
    }

    /// <summary>
    /// Single access point to the owning storage for all remote operations; throws error 129043
    /// when the object was created with a null storage, so no request is attempted.
    /// </summary>
    protected internal TElBoxDataStorage GetStorage() 
    {
      if (FStorage == null)
        throw new EElBoxDataStorageError(129043, "Box data storage not found");
      TElBoxDataStorage Result_ = FStorage;
      return Result_;
    }

    /// <summary>
    /// Fills the object from a Box JSON item. With Update false the object is cleared first, so
    /// absent keys leave fields at their reset values; with Update true most reads pass the current
    /// field value as the fallback, so absent keys keep what was already loaded.
    /// </summary>
    protected internal virtual void Load(TElJsonObject Data, bool Update) 
    {
      // Debug tracing runs only when a global dumper exists and its level is not dlNone.
      if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperLevel.dlNone))
      {
        if (Data != null)
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
            "Cloud", 
            "SBBoxDataStorage", 
            "TElBoxDataStorageObject", 
            "Load", 
            "Data: " + Data.Text);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
          "Cloud", 
          "SBBoxDataStorage", 
          "TElBoxDataStorageObject", 
          "Load", 
          "Update: " + SBUtils.__Global.SBBoolToStr(Update));
      }
      if (!Update)
        Clear();
      // The ID is read with no fallback, unlike the other fields, so it is not kept from earlier
      // data.
      FID = Data.GetStringValue("id");
      FName = Data.GetStringValue("name", FName);
      FDescription = Data.GetStringValue("description", FDescription);
      FETag = Data.GetStringValue("etag", FETag);
      FSequenceID = Data.GetStringValue("sequence_id", FSequenceID);
      FSize = Data.GetIntegerValue("size", FSize);
      // Status and dates are parsed from strings with the current value as the default, so a
      // missing or unparseable value keeps the old status or date.
      FStatus = __Global.StrToObjectStatusDef(Data.GetStringValue("item_status", SBStrUtils.__Global.EmptyString), FStatus);
      FContentCreatedAt = __Global.ParseBoxDateTime(Data.GetStringValue("content_created_at", SBStrUtils.__Global.EmptyString), FContentCreatedAt);
      FContentModifiedAt = __Global.ParseBoxDateTime(Data.GetStringValue("content_modified_at", SBStrUtils.__Global.EmptyString), FContentModifiedAt);
      FCreatedAt = __Global.ParseBoxDateTime(Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString), FCreatedAt);
      FModifiedAt = __Global.ParseBoxDateTime(Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString), FModifiedAt);
      FPurgedAt = __Global.ParseBoxDateTime(Data.GetStringValue("purged_at", SBStrUtils.__Global.EmptyString), FPurgedAt);
      FTrashedAt = __Global.ParseBoxDateTime(Data.GetStringValue("trashed_at", SBStrUtils.__Global.EmptyString), FTrashedAt);
      LoadUserInfo(Data.GetObjectIfExists("created_by"), Update, ref FCreatedBy);
      LoadUserInfo(Data.GetObjectIfExists("modified_by"), Update, ref FModifiedBy);
      LoadUserInfo(Data.GetObjectIfExists("owned_by"), Update, ref FOwnedBy);
      // Only the parent's id is taken from the nested "parent" object; without that object
      // FParentID keeps its current value.
      TElJsonObject parentObject = Data.GetObjectIfExists("parent");
      if (parentObject != null)
      {
        FParentID = parentObject.GetStringValue("id", FParentID);
      }
      LoadPathCollection(Data.GetObjectIfExists("path_collection"), Update);
      parentObject = Data.GetObjectIfExists("shared_link");
      // A shared link present in the JSON is loaded into the existing object or a newly created
      // one; an absent link leaves FSharedLink as is, though a full load has already freed it in
      // Clear.
      if (parentObject != null)
      {
        if (FSharedLink == null)
          FSharedLink = new TElBoxSharedLink(this);
        FSharedLink.Load(parentObject, Update);
      }
      // Permissions differ from the shared link: when the key is missing on a full load the object
      // is freed, while on an update it is kept.
      parentObject = Data.GetObjectIfExists("permissions");
      if (parentObject != null)
      {
        if (FPermissions == null)
          FPermissions = new TElBoxDataStorageObjectPermissions(this);
        FPermissions.Load(parentObject, Update);
      }
      else
      if (!Update)
      {
        {
          Object _object = FPermissions;
          SBUtils.__Global.FreeAndNil(ref _object);
          FPermissions = (TElBoxDataStorageObjectPermissions)_object;
        }
      }
    }

    /// <summary>
    /// Builds FParents and FPath from a path_collection object. A full load first drops the old
    /// values; a null object or a missing "entries" array then leaves them empty, while on an
    /// update they stay unchanged.
    /// </summary>
    protected internal void LoadPathCollection(TElJsonObject Data, bool Update) 
    {
      if (!Update)
      {
        SBUtils.__Global.ReleaseArray(ref FParents);
        SBUtils.__Global.ReleaseString(ref FPath);
      }
      if (Data == null)
        return;
      TElJsonArray entriesArray = Data.GetArrayIfExists("entries");
      if (entriesArray == null)
        return;
      TElJsonObject entryItem;
      int i;
      Int32 _for;
      int Node;
      Node = entriesArray.Length;
      // FParents is sized to the entry count before filling; the loop stops at the first index
      // that is not a JSON object.
      SBUtils.__Global.SetLength(ref FParents, Node);
      Char separatorChar = SBStrUtils.__Global.GetPathSeparator();
      StringBuilder pathBuilder = new StringBuilder();
      // The path always starts with one separator. For entries named "All Files" then "Docs", with
      // '/' as separator, the result is "/All Files/Docs".
      pathBuilder.Append(separatorChar);
      _for = Node - 1;
      for (i = 0; i <= _for; i++)
      {
        entryItem = entriesArray.GetObjectIfExists(i);
        if (entryItem == null)
          break;
        FParents[i] = entryItem.GetStringValue("id", SBStrUtils.__Global.EmptyString);
        // A length of 1 means only the leading separator is present, so no extra separator goes
        // before the first name.
        if (pathBuilder.Length != 1)
          pathBuilder.Append(separatorChar);
        pathBuilder.Append(entryItem.GetStringValue("name", SBStrUtils.__Global.EmptyString));
      }
      FPath = pathBuilder.ToString();
      {
        Object _object = pathBuilder;
        SBUtils.__Global.FreeAndNil(ref _object);
        pathBuilder = (StringBuilder)_object;
      }
    }

    /// <summary>
    /// Loads a nested user object into the field passed by reference, creating it when it is null;
    /// when Data is null the field is not touched, so neither a full load nor an update clears it
    /// here.
    /// </summary>
    protected internal void LoadUserInfo(TElJsonObject Data, bool Update, ref TElBoxUserInfo UserInfo) 
    {
      if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperLevel.dlNone))
      {
        if (Data != null)
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
            "Cloud", 
            "SBBoxDataStorage", 
            "TElBoxDataStorageObject", 
            "LoadUserInfo", 
            "Data: " + Data.Text);
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
          "Cloud", 
          "SBBoxDataStorage", 
          "TElBoxDataStorageObject", 
          "LoadUserInfo", 
          "Update: " + SBUtils.__Global.SBBoolToStr(Update));
      }
      if (Data != null)
      {
        if (UserInfo == null)
          UserInfo = new TElBoxUserInfo();
        UserInfo.Load(Data, Update);
        // After loading, the user's ID, login and name are traced as three separate debug lines.
        if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperLevel.dlNone) && 
          UserInfo != null)
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
            "Cloud", 
            "SBBoxDataStorage", 
            "TElBoxDataStorageObject", 
            "LoadUserInfo", 
            "UserInfo ID: " + UserInfo.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
            "Cloud", 
            "SBBoxDataStorage", 
            "TElBoxDataStorageObject", 
            "LoadUserInfo", 
            "UserInfo Login: " + UserInfo.Login);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
            "Cloud", 
            "SBBoxDataStorage", 
            "TElBoxDataStorageObject", 
            "LoadUserInfo", 
            "UserInfo Name: " + UserInfo.Name);
        }
      }
    }

    /// <summary>
    /// Setter for Description: when the value equals the current one, no request is sent; otherwise
    /// a JSON body with only "description" is sent through the type-matched update call.
    /// </summary>
    protected internal void SetDescription(String Value) 
    {
      if (SBStrUtils.__Global.StringEquals(FDescription, Value))
        return;
      TElJsonObject param = new TElJsonObject();
      try
      {
        param.SetStringValue("description", Value);
        // Folders and files use different update calls and different lists of fields to ask for
        // back: the folder list adds folder_upload_email, sync_state and has_collaborations, and
        // the file list adds sha1, version_number and comment_count.
        if (this is TElBoxFolder)
          GetStorage().FolderUpdate(FID, 
            FETag, 
            "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", 
            param, 
            this);
        else
          GetStorage().FileUpdate(FID, 
            FETag, 
            "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", 
            param, 
            this);
      }
      finally
      {
        {
          // The parameter object is freed in the finally block, so it is released even when the
          // update call throws.
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElJsonObject)_object;
        }
      }
    }

    /// <summary>
    /// Starts with empty strings, empty dates, zero size, unknown status and no child objects;
    /// FParents and FPath are left unset.
    /// </summary>
    public TElBoxDataStorageObject(TElBoxDataStorage AStorage) : base()
    {
      FStorage = AStorage;
      FContentCreatedAt = SBUtils.__Global.EmptyDateTime();
      FContentModifiedAt = SBUtils.__Global.EmptyDateTime();
      FCreatedAt = SBUtils.__Global.EmptyDateTime();
      FCreatedBy = null;
      FDescription = SBStrUtils.__Global.EmptyString;
      FETag = SBStrUtils.__Global.EmptyString;
      FID = SBStrUtils.__Global.EmptyString;
      FModifiedAt = SBUtils.__Global.EmptyDateTime();
      FModifiedBy = null;
      FOwnedBy = null;
      FParentID = SBStrUtils.__Global.EmptyString;
      FPurgedAt = SBUtils.__Global.EmptyDateTime();
      FSequenceID = SBStrUtils.__Global.EmptyString;
      FSharedLink = null;
      FSize = 0;
      FStatus = TSBBoxObjectStatus.bosUnknown;
      FTrashedAt = SBUtils.__Global.EmptyDateTime();
    }

    /// <summary>
    /// Frees the owned child objects and releases the string fields before the base class tears
    /// down its own state.
    /// </summary>
    public override void Destroy() 
    {
      {
        Object _object = FCreatedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FCreatedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FModifiedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FModifiedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FOwnedBy;
        SBUtils.__Global.FreeAndNil(ref _object);
        FOwnedBy = (TElBoxUserInfo)_object;
      }
      {
        Object _object = FSharedLink;
        SBUtils.__Global.FreeAndNil(ref _object);
        FSharedLink = (TElBoxSharedLink)_object;
      }
      {
        Object _object = FPermissions;
        SBUtils.__Global.FreeAndNil(ref _object);
        FPermissions = (TElBoxDataStorageObjectPermissions)_object;
      }
      SBUtils.__Global.ReleaseString(ref FDescription);
      SBUtils.__Global.ReleaseString(ref FETag);
      SBUtils.__Global.ReleaseString(ref FID);
      SBUtils.__Global.ReleaseString(ref FParentID);
      SBUtils.__Global.ReleaseString(ref FSequenceID);
      base.Destroy();
    }

    /// <summary>
    /// Copies another object into this one. Clear runs first so this object's own children are
    /// freed before replacements are made, and base.Assign copies the shared part. The Box fields
    /// are copied only when the source is also a TElBoxDataStorageObject.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source) 
    {
      Clear();
      base.Assign(Source);
      if (!(Source is TElBoxDataStorageObject))
        return;
      FContentCreatedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FContentCreatedAt);
      FContentModifiedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FContentModifiedAt);
      FCreatedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FCreatedAt);
      // User infos and the shared link are cloned rather than shared, so each object owns and
      // frees its own copies; a null source field stays null here because Clear already nulled it.
      if (((TElBoxDataStorageObject)Source).FCreatedBy != null)
        FCreatedBy = ((TElBoxDataStorageObject)Source).FCreatedBy.Clone();
      FDescription = ((TElBoxDataStorageObject)Source).FDescription;
      FETag = ((TElBoxDataStorageObject)Source).FETag;
      FID = ((TElBoxDataStorageObject)Source).FID;
      FModifiedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FModifiedAt);
      if (((TElBoxDataStorageObject)Source).FModifiedBy != null)
        FModifiedBy = ((TElBoxDataStorageObject)Source).FModifiedBy.Clone();
      if (((TElBoxDataStorageObject)Source).FOwnedBy != null)
        FOwnedBy = ((TElBoxDataStorageObject)Source).FOwnedBy.Clone();
      FParentID = ((TElBoxDataStorageObject)Source).FParentID;
      FParents = SBUtils.__Global.CloneArray(((TElBoxDataStorageObject)Source).FParents);
      FPath = ((TElBoxDataStorageObject)Source).FPath;
      // Permissions are built with this object as owner and then assigned from the source, so the
      // copy refers to this object and not to the source.
      if (((TElBoxDataStorageObject)Source).FPermissions != null)
      {
        FPermissions = new TElBoxDataStorageObjectPermissions(this);
        FPermissions.Assign(((TElBoxDataStorageObject)Source).FPermissions);
      }
      FPurgedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FPurgedAt);
      FSequenceID = ((TElBoxDataStorageObject)Source).FSequenceID;
      if (((TElBoxDataStorageObject)Source).FSharedLink != null)
        FSharedLink = ((TElBoxDataStorageObject)Source).FSharedLink.Clone();
      FSize = ((TElBoxDataStorageObject)Source).FSize;
      FStatus = ((TElBoxDataStorageObject)Source).FStatus;
      FTrashedAt = SBUtils.__Global.DateTimeClone(((TElBoxDataStorageObject)Source).FTrashedAt);
    }

    /// <summary>
    /// Copies the item into Destination under its current name; an empty NewName is passed to the
    /// storage to mean no rename.
    /// </summary>
    public TElBoxDataStorageObject Copy(TElBoxFolder Destination) 
    {
      TElBoxDataStorageObject Result_ = GetStorage().CopyObject(this, Destination, SBStrUtils.__Global.EmptyString);
      return Result_;
    }

    public TElBoxDataStorageObject Copy(TElBoxFolder Destination, String NewName) 
    {
      TElBoxDataStorageObject Result_ = GetStorage().CopyObject(this, Destination, NewName);
      return Result_;
    }

    /// <summary>
    /// A local variable is used because this cannot be passed by ref; changes the storage makes to
    /// it do not reach the caller's reference.
    /// </summary>
    public void Delete() 
    {
      TElCustomDataStorageObject o = this;
      GetStorage().DeleteObject(ref o);
    }

    /// <summary>
    /// Moving is an update that sets the parent: the body is {"parent":{"id":&lt;destination
    /// ID&gt;}}. A null destination throws 129030 before any request is made.
    /// </summary>
    public void Move(TElBoxFolder Destination) 
    {
      if (Destination == null)
        throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
      TElJsonObject param = new TElJsonObject();
      try
      {
        param["parent"] = new TElJsonObject();
        ((TElJsonObject)param["parent"]).SetStringValue("id", Destination.ID);
        if (this is TElBoxFolder)
          GetStorage().FolderUpdate(FID, 
            FETag, 
            "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", 
            param, 
            this);
        else
          GetStorage().FileUpdate(FID, 
            FETag, 
            "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", 
            param, 
            this);
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElJsonObject)_object;
        }
      }
    }

    /// <summary>
    /// Hands this object to the storage's ReleaseObject through a local ref variable, as Delete
    /// does.
    /// </summary>
    public void Release() 
    {
      TElCustomDataStorageObject o = this;
      GetStorage().ReleaseObject(ref o);
    }

    /// <summary>
    /// Like SetDescription: no request when the name is unchanged, otherwise a body holding only
    /// "name" goes to the type-matched update call.
    /// </summary>
    public void Rename(String NewName) 
    {
      if (SBStrUtils.__Global.StringEquals(FName, NewName))
        return;
      TElJsonObject param = new TElJsonObject();
      try
      {
        param.SetStringValue("name", NewName);
        if (this is TElBoxFolder)
          GetStorage().FolderUpdate(FID, 
            FETag, 
            "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", 
            param, 
            this);
        else
          GetStorage().FileUpdate(FID, 
            FETag, 
            "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", 
            param, 
            this);
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElJsonObject)_object;
        }
      }
    }

    /// <summary>
    /// Restores the item with no destination folder and an empty name, both passed on unchanged to
    /// RestoreObject.
    /// </summary>
    public void Restore() 
    {
      Restore(null, SBStrUtils.__Global.EmptyString);
    }

    public void Restore(TElBoxFolder Destination, String NewName) 
    {
      GetStorage().RestoreObject(this, Destination, NewName);
    }

    /// <summary>
    /// The local is typed TElBoxDataStorageObject because PurgeObject takes that type by ref,
    /// unlike DeleteObject and ReleaseObject.
    /// </summary>
    public void Purge() 
    {
      TElBoxDataStorageObject o = this;
      GetStorage().PurgeObject(ref o);
    }

    /// <summary>
    /// Sends {"owned_by":{"id":&lt;new owner ID&gt;}} with no check against the current owner, so a
    /// request is always made; NewOwner must not be null.
    /// </summary>
    public void TransferOwnership(TElBoxUserInfo NewOwner) 
    {
      TElJsonObject param = new TElJsonObject();
      try
      {
        param["owned_by"] = new TElJsonObject();
        ((TElJsonObject)param["owned_by"]).SetStringValue("id", NewOwner.ID);
        if (this is TElBoxFolder)
          GetStorage().FolderUpdate(FID, 
            FETag, 
            "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", 
            param, 
            this);
        else
          GetStorage().FileUpdate(FID, 
            FETag, 
            "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", 
            param, 
            this);
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElJsonObject)_object;
        }
      }
    }

    public DateTime ContentCreatedAt { get { return FContentCreatedAt; } }
    public DateTime ContentModifiedAt { get { return FContentModifiedAt; } }
    public DateTime CreatedAt { get { return FCreatedAt; } }
    public TElBoxUserInfo CreatedBy { get { return FCreatedBy; } }
    /// <summary>
    /// Assigning Description triggers a remote update through SetDescription rather than only
    /// setting the field.
    /// </summary>
    public String Description 
    { 
      get { return FDescription; }
      set { SetDescription(value); } 
    }
    public String ETag { get { return FETag; } }
    public String ID { get { return FID; } }
    public DateTime ModifiedAt { get { return FModifiedAt; } }
    public TElBoxUserInfo ModifiedBy { get { return FModifiedBy; } }
    public TElBoxUserInfo OwnedBy { get { return FOwnedBy; } }
    public String ParentID { get { return FParentID; } }
    public String[] Parents { get { return FParents; } }
    public String Path { get { return FPath; } }
    public DateTime PurgedAt { get { return FPurgedAt; } }
    public String SequenceID { get { return FSequenceID; } }
    public TElBoxSharedLink SharedLink { get { return FSharedLink; } }
    public Int64 Size { get { return FSize; } }
    public TSBBoxObjectStatus Status { get { return FStatus; } }
    public DateTime TrashedAt { get { return FTrashedAt; } }
    /// <summary>
    /// Returns the shared factory for this class; TElBoxFolder overrides it to return its own
    /// factory.
    /// </summary>
    public virtual MetaClass GetMetaClass() {
      return MetaClass.Instance; }
  }

  //
  // TElBoxFolder
  //

  public class TElBoxFolder : TElBoxDataStorageObject
  {
    /// <summary>
    /// Folder factory: the same singleton pattern as the base, but it reports and creates
    /// TElBoxFolder.
    /// </summary>
    public new class MetaClass : TElBoxDataStorageObject.MetaClass
    {
      public static readonly TElBoxFolder.MetaClass Instance;
      protected MetaClass() {}
      static MetaClass()
      {
        Instance = new TElBoxFolder.MetaClass();
      }
      public override System.Type ActualType() { return typeof(TElBoxFolder); }
      public override Object @new(TElBoxDataStorage AStorage) { return new TElBoxFolder(AStorage);  }
    }
    /// <summary>
    /// Created in the constructor and kept for the folder's lifetime; Clear only empties it, so
    /// Clear, which base.Assign also calls, can use it without a null check.
    /// </summary>
    protected internal TElBoxCollaborations FCollaborations;
    protected internal TSBBoxSyncState FSyncState;
    /// <summary>
    /// Extends the base reset by emptying the collaborations and setting the sync state back to
    /// unknown.
    /// </summary>
    protected internal override void Clear()
    {
      base.Clear();
      FCollaborations.Clear();
      FSyncState = TSBBoxSyncState.bssUnknown;
    }

    /// <summary>
    /// After the shared fields are loaded, sync_state is parsed with the current value as fallback.
    /// Collaborations are emptied only on an update whose JSON holds has_collaborations set to
    /// false; a missing key or true leaves them.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update) 
    {
      base.Load(Data, Update);
      FSyncState = __Global.StrToSyncStateDef(Data.GetStringValue("sync_state", SBStrUtils.__Global.EmptyString), FSyncState);
      if (Update && Data.IndexOf("has_collaborations") >= 0 && !Data.GetBooleanValue("has_collaborations", false))
        FCollaborations.Clear();
    }

    /// <summary>
    /// Accepts only bssNotSynced and bssSynced, throwing 129030 for any other value; an unchanged
    /// state sends no request, otherwise "sync_state" is sent through FolderUpdate.
    /// </summary>
    protected internal void SetSyncState(TSBBoxSyncState Value) 
    {
      if (Value != TSBBoxSyncState.bssNotSynced && Value != TSBBoxSyncState.bssSynced)
        throw new EElBoxDataStorageError(129030, "Invalid sync state: {0}");
      if (FSyncState == Value)
        return;
      TElJsonObject param = new TElJsonObject();
      try
      {
        param.SetStringValue("sync_state", __Global.SyncStateToStr(Value));
        GetStorage().FolderUpdate(FID, 
          FETag, 
          "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", 
          param, 
          this);
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElJsonObject)_object;
        }
      }
    }

    /// <summary>
    /// The base constructor runs first, so FCollaborations is null until this body runs.
    /// </summary>
    public TElBoxFolder(TElBoxDataStorage AStorage) : base(AStorage)
    {
      FCollaborations = new TElBoxCollaborations(this);
      FSyncState = TSBBoxSyncState.bssUnknown;
    }

    /// <summary>
    /// Frees the collaborations before the base class frees the shared child objects.
    /// </summary>
    public override void Destroy() 
    {
      {
        Object _object = FCollaborations;
        SBUtils.__Global.FreeAndNil(ref _object);
        FCollaborations = (TElBoxCollaborations)_object;
      }
      base.Destroy();
    }

    /// <summary>
    /// The base part is copied first; collaborations and sync state are copied only from another
    /// folder.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source) 
    {
      base.Assign(Source);
      if (!(Source is TElBoxFolder))
        return;
      FCollaborations.Assign(((TElBoxFolder)Source).FCollaborations);
      FSyncState = ((TElBoxFolder)Source).FSyncState;
    }

    /// <summary>
    /// Creates a folder bound to the same storage and fills it through Assign, so the clone gets
    /// its own child objects.
    /// </summary>
    public override TElCustomDataStorageObject Clone() 
    {
      TElCustomDataStorageObject Result_ = new TElBoxFolder(FStorage);
      Result_.Assign(this);
      return Result_;
    }

    /// <summary>
    /// Asks the storage to create a subfolder of this folder and loads the returned metadata into a
    /// new folder with a full load. If loading throws, the new folder is freed and the exception is
    /// rethrown. The metadata object is freed in every case.
    /// </summary>
    public TElBoxFolder CreateFolder(String Name) 
    {
      TElJsonObject metadata = GetStorage().FolderCreate(FID, Name);
      try
      {
        TElBoxFolder Result_ = new TElBoxFolder(FStorage);
        try
        {
          Result_.Load(metadata, false);
        }
        catch (System.Exception)
        {
          {
            Object _object = Result_;
            SBUtils.__Global.FreeAndNil(ref _object);
            Result_ = (TElBoxFolder)_object;
          }
          throw;
        }
        return Result_;
      }
      finally
      {
        {
          Object _object = metadata;
          SBUtils.__Global.FreeAndNil(ref _object);
          metadata = (TElJsonObject)_object;
        }
      }
    }

    /// <summary>
    /// Uploads with both data timestamps set to EmptyDateTime.
    /// </summary>
    public TElBoxDataStorageObject CreateObject(String Name, 
      Stream Data, 
      TElCustomDataStorageSecurityHandler Handler) 
    {
      TElBoxDataStorageObject Result_ = CreateObject(Name, Data, SBUtils.__Global.EmptyDateTime(), SBUtils.__Global.EmptyDateTime(), Handler);
      return Result_;
    }

    public TElBoxDataStorageObject CreateObject(String Name, 
      Stream Data, 
      DateTime DataCreatedAt, 
      DateTime DataModifiedAt, 
      TElCustomDataStorageSecurityHandler Handler) 
    {
      // The create parameters carry the name, the two data timestamps and this folder's ID as the
      // parent; the created object is read back from param.FResult after the write.
      TElBoxCreateParams param = new TElBoxCreateParams(Name, DataCreatedAt, DataModifiedAt, FID);
      try
      {
        GetStorage().DSWriteObject(Data, 0, null, param, Handler);
        return param.FResult;
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElBoxCreateParams)_object;
        }
      }
    }

    /// <summary>
    /// Deletes through DSDeleteObject with a Recursive flag, unlike the base Delete, which calls
    /// DeleteObject.
    /// </summary>
    public void Delete(bool Recursive) 
    {
      TElCustomDataStorageObject o = this;
      GetStorage().DSDeleteObject(ref o, Recursive);
    }

    /// <summary>
    /// Lists this folder's children into Objects. The requested fields join the file fields with
    /// sync_state and has_collaborations, so both files and folders in the listing can be filled.
    /// </summary>
    public void List(TElDataStorageObjectList Objects) 
    {
      TElBoxListParams param = new TElBoxListParams(FID, 
        "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count,sync_state,has_collaborations", 
        0, 
        0);
      try
      {
        GetStorage().DSList(param, Objects);
      }
      finally
      {
        {
          Object _object = param;
          SBUtils.__Global.FreeAndNil(ref _object);
          param = (TElBoxListParams)_object;
        }
      }
    }

    public TElBoxCollaborations Collaborations { get { return FCollaborations; } }
    /// <summary>
    /// Assigning SyncState sends a remote update through SetSyncState and may throw for unsupported
    /// values.
    /// </summary>
    public TSBBoxSyncState SyncState 
    { 
      get { return FSyncState; }
      set { SetSyncState(value); } 
    }
    /// <summary>
    /// Returned through the base MetaClass type, so callers can use it to create a TElBoxFolder
    /// without knowing the subclass.
    /// </summary>
    public override TElBoxDataStorageObject.MetaClass GetMetaClass() {
      return MetaClass.Instance; }
  }
}
