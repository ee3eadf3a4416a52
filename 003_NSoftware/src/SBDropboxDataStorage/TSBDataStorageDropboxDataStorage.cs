/*
 * Represents Dropbox file-system entries as objects that cache metadata parsed from JSON and pass
 * their operations on to an owning TElDropboxDataStorage. The abstract base keeps name, path, tag
 * and search-match fields; LoadFromJSON resets them and then refills them, and Assign copies them
 * between instances. The file subclass adds an ID, timestamps, revision, size, media and sharing
 * info. Most of its methods call the storage with FPathLower as the object key, while the sharing
 * methods use FID and need it to be non-empty. Clone builds a new file bound to the same storage
 * and then uses Assign to copy the state across.
 */
namespace SBDropboxDataStorage
{
    public abstract class TElDropboxDataStorageFileSystemObject : TElDropboxDataStorageObject
    {
        /// <summary>
        /// Filled from the JSON "path_lower" member, and empty when that member is absent. Every
        /// path-based storage call in the file subclass passes this value, not FPathDisplay.
        /// </summary>
        protected internal string FPathLower;
        protected internal string FPathDisplay;
        protected internal TElDropboxDataStorage FStorage;
        /// <summary>
        /// Holds the JSON ".tag" value. An object loaded from JSON without that member gets an
        /// empty string rather than null.
        /// </summary>
        protected internal string FTag;
        /// <summary>
        /// Set to dsmtUnspecified by the constructor and by Reset. In this document it changes only
        /// when Assign copies it from another object.
        /// </summary>
        protected internal TSBDropboxSearchMatchType FSearchMatchType;

        /// <summary>
        /// The storage argument is stored as given. A null here passes construction, but Release
        /// then fails through GetStorage.
        /// </summary>
        public TElDropboxDataStorageFileSystemObject(TElDropboxDataStorage AStorage)
        {
            FStorage = AStorage;
            FSearchMatchType = TSBDropboxSearchMatchType.dsmtUnspecified;
        }

        public abstract bool IsMetadataObject();
        public abstract bool IsMetadataDirectory();
        public abstract void Delete();
        public abstract void DeletePermanently();
        public abstract TElDropboxDataStorageFileSystemObject Copy(string DestPath, SBDataStorage.TElCustomDataStorageSecurityHandler NewHandler);
        public abstract TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, SBDataStorage.TElCustomDataStorageSecurityHandler NewHandler);
        public abstract string CreateCopyReference();
        public abstract void Rename(string DestPath);
        public abstract void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename);

        public string PathLower
        {
            get { return FPathLower; }
        }

        public string PathDisplay
        {
            get { return FPathDisplay; }
        }

        /// <summary>
        /// Throws error 129043 when no owner storage is set. In this document only Release calls
        /// it; the other members read FStorage directly.
        /// </summary>
        protected internal TElDropboxDataStorage GetStorage()
        {
            if (FStorage == null)
            {
                throw new EElDropboxDataStorageError(129043, "No owner storage assigned");
            }
            TElDropboxDataStorage result = FStorage;
            return result;
        }

        /// <summary>
        /// Reset runs first so that fields missing from the new JSON do not keep values from an
        /// earlier load. Because Reset is virtual, a file object also clears its own fields here
        /// before its override reads them. "name" is read without a default, unlike the three
        /// members below it.
        /// </summary>
        protected internal virtual void LoadFromJSON(SBJSON.TElJsonObject Obj)
        {
            Reset();
            FName = Obj.GetStringValue("name");
            FTag = Obj.GetStringValue(".tag", "");
            FPathLower = Obj.GetStringValue("path_lower", "");
            FPathDisplay = Obj.GetStringValue("path_display", "");
        }

        public string Tag
        {
            get { return FTag; }
        }

        public TSBDropboxSearchMatchType SearchMatchType
        {
            get { return FSearchMatchType; }
        }

        /// <summary>
        /// A null source clears the object through Reset instead of copying. A source that is not a
        /// file-system object passes through base.Assign only, so the path, tag and match-type
        /// fields keep their current values.
        /// </summary>
        public override void Assign(SBDataStorage.TElCustomDataStorageObject Source)
        {
            if (Source == null)
            {
                Reset();
            }
            else
            {
                base.Assign(Source);
                TElDropboxDataStorageFileSystemObject Src = Source as TElDropboxDataStorageFileSystemObject;
                if (Src != null)
                {
                    FPathLower = Src.FPathLower;
                    FPathDisplay = Src.FPathDisplay;
                    FTag = Src.FTag;
                    FSearchMatchType = Src.FSearchMatchType;
                }
            }
        }

        /// <summary>
        /// Restores the state a newly constructed object has. Subclasses extend it and must call
        /// this base version.
        /// </summary>
        public virtual void Reset()
        {
            FName = "";
            FPathLower = "";
            FPathDisplay = "";
            FTag = "";
            FSearchMatchType = TSBDropboxSearchMatchType.dsmtUnspecified;
        }

        /// <summary>
        /// The base version accepts any tag. The file subclass narrows this to "file".
        /// </summary>
        public virtual bool MatchesTag(string Tag)
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// "this" cannot be passed by ref, so the local variable carries the reference to
        /// ReleaseObject. GetStorage throws first if no storage is assigned.
        /// </summary>
        public void Release()
        {
            SBDataStorage.TElCustomDataStorageObject Object = this;
            GetStorage().ReleaseObject(ref Object);
        }
    }

    public abstract class TElDropboxDataStorageObject : SBDataStorage.TElCustomDataStorageObject
    {
        public TElDropboxDataStorageObject()
        {
        }

        public abstract bool Exists();
        public abstract void Refresh();
    }

    public class TElDropboxDataStorageFile : TElDropboxDataStorageFileSystemObject
    {
        /// <summary>
        /// Used as the key for every sharing call below. Each of those calls throws 129089 while it
        /// is null or empty.
        /// </summary>
        protected internal string FID;
        protected internal System.DateTime FClientModified;
        protected internal System.DateTime FServerModified;
        protected internal string FRevision;
        /// <summary>
        /// Reset sets this to -1, which separates "not loaded" from a real size of 0.
        /// </summary>
        protected internal long FSize;
        protected internal TElDropboxMediaInfo FMediaInfo;
        protected internal TElDropboxFolderSharingInfo FSharingInfo;
        protected internal SBLists.ArrayList FPropertyGroups;
        protected internal bool FHasExplicitSharedMembers;
        /// <summary>
        /// Not read from JSON. Reset empties it and Assign gives it a cloned copy, so two objects
        /// never share the array after Assign.
        /// </summary>
        protected internal byte[] FSecMetadata;

        /// <summary>
        /// The nested objects must exist before Reset runs, because Reset calls FMediaInfo.Reset
        /// and FSharingInfo.Reset. Swapping these lines would raise a NullReferenceException.
        /// </summary>
        public TElDropboxDataStorageFile(TElDropboxDataStorage AStorage)
            : base(AStorage)
        {
            FMediaInfo = new TElDropboxMediaInfo();
            FSharingInfo = new TElDropboxFolderSharingInfo();
            FPropertyGroups = new SBLists.ArrayList();
            Reset();
        }

        protected internal void ClearPropertyGroups()
        {
        }

        /// <summary>
        /// The base call resets every field, the file fields included, before any of them is read.
        /// An empty or missing timestamp becomes EmptyDateTime rather than going through the ISO
        /// 8601 parser.
        /// </summary>
        protected internal override void LoadFromJSON(SBJSON.TElJsonObject Obj)
        {
            base.LoadFromJSON(Obj);
            FID = Obj.GetStringValue("id");
            string s;
            s = Obj.GetStringValue("client_modified", "");
            if (!SBStrUtils.__Global.StringIsEmpty(s))
            {
                FClientModified = SBUtils.__Global.ISO8601TimeToDateTime(s);
            }
            else
            {
                FClientModified = SBUtils.__Global.EmptyDateTime();
            }
            s = Obj.GetStringValue("server_modified", "");
            if (!SBStrUtils.__Global.StringIsEmpty(s))
            {
                FServerModified = SBUtils.__Global.ISO8601TimeToDateTime(s);
            }
            else
            {
                FServerModified = SBUtils.__Global.EmptyDateTime();
            }
            FRevision = Obj.GetStringValue("rev", "");
            // Read without a default, unlike most members here. If the JSON carries no size, the
            // result depends on GetIntegerValue.
            FSize = Obj.GetIntegerValue("size");
            // media_info and sharing_info are optional. When one is absent, its nested object
            // keeps the state the base Reset gave it.
            SBJSON.TElJsonObject TempObj = Obj.GetObjectIfExists("media_info");
            if (TempObj != null)
            {
                FMediaInfo.LoadFromJSON(TempObj);
            }
            TempObj = Obj.GetObjectIfExists("sharing_info");
            if (TempObj != null)
            {
                FSharingInfo.LoadFromJSON(TempObj);
            }
            FHasExplicitSharedMembers = Obj.GetBooleanValue("has_explicit_shared_members", false);
        }

        /// <summary>
        /// FreeAndNil needs an object-typed ref, so each field goes through the Obj temporary. The
        /// result is then cast back, which leaves each field null. The nested objects are freed
        /// before base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            ClearPropertyGroups();
            object Obj;
            Obj = FPropertyGroups;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FPropertyGroups = (SBLists.ArrayList)Obj;
            Obj = FMediaInfo;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FMediaInfo = (TElDropboxMediaInfo)Obj;
            Obj = FSharingInfo;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FSharingInfo = (TElDropboxFolderSharingInfo)Obj;
            base.Destroy();
        }

        /// <summary>
        /// base.Assign handles a null source by resetting. The timestamps and the byte array are
        /// cloned. Media and sharing info are copied into this object's own existing instances, so
        /// the references held by this object do not change.
        /// </summary>
        public override void Assign(SBDataStorage.TElCustomDataStorageObject Source)
        {
            base.Assign(Source);
            TElDropboxDataStorageFile Src = Source as TElDropboxDataStorageFile;
            if (Src != null)
            {
                FID = Src.FID;
                FClientModified = SBUtils.__Global.DateTimeClone(Src.FClientModified);
                FServerModified = SBUtils.__Global.DateTimeClone(Src.FServerModified);
                FRevision = Src.FRevision;
                FSize = Src.FSize;
                FHasExplicitSharedMembers = Src.FHasExplicitSharedMembers;
                FSecMetadata = SBUtils.__Global.CloneArray(Src.FSecMetadata);
                FMediaInfo.Assign(Src.FMediaInfo);
                FSharingInfo.Assign(Src.FSharingInfo);
            }
        }

        /// <summary>
        /// The copy is bound to the same storage as this object. All of its state comes from
        /// Assign.
        /// </summary>
        public override SBDataStorage.TElCustomDataStorageObject Clone()
        {
            SBDataStorage.TElCustomDataStorageObject Res = new TElDropboxDataStorageFile(FStorage);
            Res.Assign(this);
            return Res;
        }

        /// <summary>
        /// Runs the base Reset first. The nested objects are reset in place and not recreated.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            FID = "";
            FClientModified = SBUtils.__Global.EmptyDateTime();
            FServerModified = SBUtils.__Global.EmptyDateTime();
            FRevision = "";
            FSize = -1;
            FMediaInfo.Reset();
            FSharingInfo.Reset();
            ClearPropertyGroups();
            FHasExplicitSharedMembers = false;
            SBUtils.__Global.SetLength(ref FSecMetadata, 0);
        }

        /// <summary>
        /// True only for the exact tag "file". The comparison is done by StringEquals.
        /// </summary>
        public override bool MatchesTag(string Tag)
        {
            bool result = SBStrUtils.__Global.StringEquals(Tag, "file");
            return result;
        }

        public string ID
        {
            get { return FID; }
        }

        public System.DateTime ClientModified
        {
            get { return FClientModified; }
        }

        public System.DateTime ServerModified
        {
            get { return FServerModified; }
        }

        public string Revision
        {
            get { return FRevision; }
        }

        public long Size
        {
            get { return FSize; }
        }

        public TElDropboxMediaInfo MediaInfo
        {
            get { return FMediaInfo; }
        }

        public TElDropboxFolderSharingInfo SharingInfo
        {
            get { return FSharingInfo; }
        }

        public bool HasExplicitSharedMembers
        {
            get { return FHasExplicitSharedMembers; }
        }

        /// <summary>
        /// Picks an identifier in a fixed order: revision first, then ID, then lowercased path. The
        /// choice is made by which of those fields is non-empty. For example, FRevision "015f9"
        /// yields ID "rev:015f9" with ditRevision. With no revision but FID "id:abc", the result is
        /// that ID with ditID. When all three are empty it returns false and leaves ID and IDType
        /// unchanged.
        /// </summary>
        public bool GetMostAppropriatePath(bool UsePath, bool UseRev, bool UseID, ref string ID, ref TSBDropboxDataStorageIdentifierType IDType)
        {
            bool result = true;
            int RevisionLength;
            if (FRevision == null)
            {
                RevisionLength = 0;
            }
            else
            {
                RevisionLength = FRevision.Length;
            }
            if (RevisionLength > 0)
            {
                ID = FRevision;
                // The prefix is added only once. A revision stored as "rev:015f9" is returned as
                // it is.
                if (!SBStrUtils.__Global.StringStartsWith(ID, "rev:"))
                {
                    ID = "rev:" + ID;
                }
                IDType = TSBDropboxDataStorageIdentifierType.ditRevision;
            }
            else
            {
                int IDLength;
                if (FID == null)
                {
                    IDLength = 0;
                }
                else
                {
                    IDLength = FID.Length;
                }
                if (IDLength > 0)
                {
                    ID = FID;
                    IDType = TSBDropboxDataStorageIdentifierType.ditID;
                }
                else
                {
                    int PathLength;
                    if (FPathLower == null)
                    {
                        PathLength = 0;
                    }
                    else
                    {
                        PathLength = FPathLower.Length;
                    }
                    if (PathLength > 0)
                    {
                        ID = FPathLower;
                        IDType = TSBDropboxDataStorageIdentifierType.ditPath;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Delegates the check to the storage, which receives the lowercased path.
        /// </summary>
        public override bool IsMetadataObject()
        {
            bool result = FStorage.IsMetadataObject(FPathLower);
            return result;
        }

        /// <summary>
        /// A file is never treated as a metadata directory. Only IsMetadataObject consults the
        /// storage.
        /// </summary>
        public override bool IsMetadataDirectory()
        {
            bool result = false;
            return result;
        }

        public override bool Exists()
        {
            bool result = FStorage.ObjectExists(FPathLower);
            return result;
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
        /// The storage result is cast through object. If CopyObject returns a non-null object that
        /// is not a file-system object, the cast throws InvalidCastException.
        /// </summary>
        public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, SBDataStorage.TElCustomDataStorageSecurityHandler NewHandler)
        {
            TElDropboxDataStorageFileSystemObject result = (TElDropboxDataStorageFileSystemObject)(object)FStorage.CopyObject(FPathLower, DestPath, NewHandler);
            return result;
        }

        public override TElDropboxDataStorageFileSystemObject Copy(string DestPath, bool AllowSharedFolder, bool AutoRename, SBDataStorage.TElCustomDataStorageSecurityHandler NewHandler)
        {
            TElDropboxDataStorageFileSystemObject result = (TElDropboxDataStorageFileSystemObject)(object)FStorage.CopyObject(FPathLower, DestPath, AllowSharedFolder, AutoRename, NewHandler);
            return result;
        }

        public override string CreateCopyReference()
        {
            string result = FStorage.CreateCopyReference(FPathLower);
            return result;
        }

        public override void Rename(string DestPath)
        {
            FStorage.RenameObject(FPathLower, DestPath);
        }

        /// <summary>
        /// SourcePath is not passed on. The source is always this object's FPathLower.
        /// </summary>
        public override void Rename(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename)
        {
            FStorage.RenameObject(FPathLower, DestPath, AllowSharedFolder, AutoRename);
        }

        public void Write(System.IO.Stream Data, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            FStorage.WriteObject(FPathLower, Data, Handler);
        }

        /// <summary>
        /// Every upload option is passed to the storage unchanged. This object adds only its own
        /// path as the target.
        /// </summary>
        public void Write(string ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, System.DateTime ClientModified, bool Mute, System.IO.Stream Data, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            FStorage.WriteObject(FPathLower, ContentType, WriteMode, Rev, AutoRename, ClientModified, Mute, Data, Handler);
        }

        public void Read(System.IO.Stream Strm)
        {
            FStorage.ReadObject(FPathLower, Strm);
        }

        /// <summary>
        /// The storage sets Read through the ref parameter. Offset and Size are forwarded without
        /// any checks.
        /// </summary>
        public void ReadBlock(System.IO.Stream Strm, long Offset, long Size, ref long Read)
        {
            FStorage.ReadBlock(FPathLower, Strm, Offset, Size, ref Read);
        }

        public void GetPreview(System.IO.Stream Strm)
        {
            FStorage.GetPreview(FPathLower, Strm);
        }

        public string GetDirectLink()
        {
            string result = FStorage.GetDirectLink(FPathLower);
            return result;
        }

        public void GetThumbnail(string ImageFormat, TSBDropboxImageSize Size, System.IO.Stream Stream)
        {
            FStorage.GetThumbnail(FPathLower, ImageFormat, Size, Stream);
        }

        public void Restore(string Rev)
        {
            FStorage.RestoreObject(FPathLower, Rev);
        }

        public void ListRevisions(SBDataStorage.TElDataStorageObjectList Objects)
        {
            FStorage.ListRevisions(FPathLower, Objects);
        }

        public void ListRevisions(int MaxRevisions, SBDataStorage.TElDataStorageObjectList Objects, ref bool IsDeleted)
        {
            FStorage.ListRevisions(FPathLower, MaxRevisions, Objects, ref IsDeleted);
        }

        /// <summary>
        /// Sharing works through the file ID, not the path. A file loaded without "id", or after
        /// Reset, throws 129089 before any storage call is made.
        /// </summary>
        public void InviteUsers(SBStringList.TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.InviteFileUsers(FID, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
        }

        /// <summary>
        /// Applies the same FID guard and error 129089 as InviteUsers.
        /// </summary>
        public void RemoveUser(string User)
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.RemoveFileUser(FID, User);
        }

        /// <summary>
        /// Applies the same FID guard and error 129089 as the other sharing methods.
        /// </summary>
        public void Unshare()
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.UnshareFile(FID);
        }

        /// <summary>
        /// Applies the same FID guard as the other sharing methods, then passes the user and the
        /// new access level to the storage.
        /// </summary>
        public void UpdateUser(string User, TSBDropboxObjectAccessLevel AccessLevel)
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.UpdateFileUser(FID, User, AccessLevel);
        }

        /// <summary>
        /// Applies the same FID guard as the other sharing methods before giving up access through
        /// the storage.
        /// </summary>
        public void RelinquishAccess()
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.RelinquishFileAccess(FID);
        }

        /// <summary>
        /// The storage fills the caller's List. This method does not clear or allocate it.
        /// </summary>
        public void ListUsers(bool IncludeInherited, SBLists.ArrayList List)
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.ListSharedFileUsers(FID, IncludeInherited, List);
        }

        /// <summary>
        /// Works like the overload above, but also passes the Actions set through to the storage.
        /// </summary>
        public void ListUsers(SBBaseClasses.TElSet Actions, bool IncludeInherited, SBLists.ArrayList List)
        {
            int IDLength;
            if (FID == null)
            {
                IDLength = 0;
            }
            else
            {
                IDLength = FID.Length;
            }
            if (IDLength == 0)
            {
                throw new EElDropboxDataStorageError(129089, "File is not shared");
            }
            FStorage.ListSharedFileUsers(FID, Actions, IncludeInherited, List);
        }
    }
}
