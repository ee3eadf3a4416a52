/*
 * Models the pieces of a Google Drive item that this library reads and changes: replies to
 * comments, users, a file's comment list and its permission list, plus internal holders for the
 * arguments of acquire, list, copy and create requests. Each model fills itself from a JSON object
 * in Load, which checks the "kind" field and copies known keys. A key missing from the JSON leaves
 * the field's current value in place. The collections reach the storage by walking up their owner
 * chain through GetStorage. A storage call returns a JSON object, which is loaded into local
 * objects and then freed in a finally block. Mutating calls (Add, Delete, SetContent) go to the
 * storage first and only then touch local state, so a failed request leaves the local lists as
 * they were.
 */
using System;
using System.Collections.Generic;

using SBUtils;

namespace SBGoogleDriveDataStorage
{
    /// <summary>
    /// A single reply under a comment. FOwner is the comment, and the comment's own Owner is the
    /// storage object, so reply requests carry both the item ID and the comment ID.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElGoogleDriveReply : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Set to resolve or reopen only when the JSON action matches one of those words. Any other
        /// action leaves the previous value, which is gdraNoAction after construction.
        /// </summary>
        protected internal TSBGoogleDriveReplyAction FAction;
        protected internal TElGoogleDriveUser FAuthor;
        protected internal string FContent;
        protected internal System.DateTime FCreatedDate;
        protected internal bool FDeleted;
        protected internal string FHtmlContent;
        protected internal string FID;
        protected internal System.DateTime FModifiedDate;
        /// <summary>
        /// Not owned: Destroy and Delete drop this reference without freeing the comment.
        /// </summary>
        protected internal TElGoogleDriveComment FOwner;

        /// <summary>
        /// Throws error 129043 once the reply is detached, for example after Delete has cleared
        /// FOwner; otherwise it asks the owning comment for the storage.
        /// </summary>
        protected internal TElGoogleDriveDataStorage GetStorage()
        {
            if (FOwner == null)
                throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            TElGoogleDriveDataStorage Result =  FOwner.GetStorage();
            return Result;
        }

        /// <summary>
        /// With Update false the reply is reset before reading, so a full server object replaces
        /// old state. With Update true only keys present in Data overwrite fields, which merges a
        /// partial response.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud",
                    "SBGoogleDriveDataStorage", "TElGoogleDriveReply", "Load",
                    "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud",
                    "SBGoogleDriveDataStorage", "TElGoogleDriveReply", "Load",
                    "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }

            // The reset frees the author and empties the strings and dates. FDeleted and FAction
            // are not reset, so they keep prior values unless Data supplies deleted or a
            // recognised action.
            if (!Update)
            {
                // FreeAndNil takes a ref object, so the typed field is copied to a local, freed
                // through it, and the result is cast back into the field.
                object AuthorTmp = FAuthor;
                SBUtils.__Global.FreeAndNil(ref AuthorTmp);
                FAuthor = AuthorTmp as TElGoogleDriveUser;
                SBUtils.__Global.ReleaseString(ref FContent);
                SBUtils.__Global.ReleaseString(ref FHtmlContent);
                SBUtils.__Global.ReleaseString(ref FID);
                FCreatedDate = SBUtils.__Global.EmptyDateTime();
                FModifiedDate = SBUtils.__Global.EmptyDateTime();
            }

            // An empty or missing kind is accepted. Any other kind except drive#reply throws
            // 129067, so a drive#comment object passed here is rejected before any field changes.
            string STmp = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(STmp) && !SBStrUtils.__Global.StringEquals(STmp,"drive#reply"))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", STmp, "drive#reply");

            
            // Each lookup uses the current field as its default, so an absent key keeps the old
            // value. After a reset that old value is the empty string.
            FID = Data.GetStringValue("id", FID);
            FContent = Data.GetStringValue("content", FContent);
            FHtmlContent = Data.GetStringValue("htmlContent", FHtmlContent);
            FDeleted = Data.GetBooleanValue("deleted", FDeleted);
            // Dates are parsed only when the text is non-empty, so a missing createdTime leaves
            // EmptyDateTime after a reset or the earlier date during an update.
            STmp = Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(STmp))
                FCreatedDate = __Global.ParseGoogleDriveDateTime(STmp);
            STmp = Data.GetStringValue("modifiedTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(STmp))
                FModifiedDate = __Global.ParseGoogleDriveDateTime(STmp);
            STmp = Data.GetStringValue("action", SBStrUtils.__Global.EmptyString);
            if (SBStrUtils.__Global.StringEquals(STmp,"resolve",true))
                FAction = TSBGoogleDriveReplyAction.gdraResolve;
            else if (SBStrUtils.__Global.StringEquals(STmp,"reopen",true))
                FAction = TSBGoogleDriveReplyAction.gdraReopen;

            // An existing author object is reused rather than replaced. Its Load runs with Update
            // false, so the author is always fully reset from the nested object.
            SBJSON.TElJsonObject Author = Data.GetObjectIfExists("author");
            if (Author != null)
            {
                if (FAuthor == null)
                    FAuthor = new TElGoogleDriveUser();
                FAuthor.Load(Author, false);
            }
        }

        /// <summary>
        /// A request is sent only when the text differs, so assigning the same content makes no
        /// call. FContent is not assigned here: the new text, an empty second string and this reply
        /// go to ReplyUpdate. GetStorage is evaluated before FOwner.Owner, so a detached reply
        /// fails with 129043 rather than a null reference.
        /// </summary>
        protected internal void SetContent(string Value)
        {
            if (!SBStrUtils.__Global.StringEquals(FContent, Value))
                GetStorage().ReplyUpdate(FOwner.Owner.ID, FOwner.ID, FID, Value, SBStrUtils.__Global.EmptyString, this);
        }

        /// <summary>
        /// Only stores the owner and empty defaults. Nothing is fetched until Load is called with
        /// server data.
        /// </summary>
        public TElGoogleDriveReply(TElGoogleDriveComment AOwner) : base()
        {
            FOwner = AOwner;
            FAction = TSBGoogleDriveReplyAction.gdraNoAction;
            FAuthor = null;
            FContent = SBStrUtils.__Global.EmptyString;
            FCreatedDate = SBUtils.__Global.EmptyDateTime();
            FDeleted = false;
            FHtmlContent = SBStrUtils.__Global.EmptyString;
            FID = SBStrUtils.__Global.EmptyString;
            FModifiedDate = SBUtils.__Global.EmptyDateTime();
        }

        /// <summary>
        /// Frees the author, which the reply owns, but only forgets the owning comment.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FContent);
            SBUtils.__Global.ReleaseString(ref FHtmlContent);
            SBUtils.__Global.ReleaseString(ref FID);
            object AuthorTmp = FAuthor;
            SBUtils.__Global.FreeAndNil(ref AuthorTmp);
            FAuthor = AuthorTmp as TElGoogleDriveUser;
            FOwner = null;
            base.Destroy();
        }

        /// <summary>
        /// A null source is ignored. The author is copied into this reply's own user object, or
        /// freed when the source has none, so the two replies never share an author instance.
        /// FOwner is left unchanged.
        /// </summary>
        public void Assign(TElGoogleDriveReply Source)
        {
            if (Source == null)
                return;

            if (Source.FAuthor == null)
            {
                object AuthorTmp = FAuthor;
                SBUtils.__Global.FreeAndNil(ref AuthorTmp);
                FAuthor = AuthorTmp as TElGoogleDriveUser;
            }
            else
            {
                if (FAuthor == null)
                    FAuthor = new TElGoogleDriveUser();
                FAuthor.Assign(Source.FAuthor);
            }
            FAction = Source.FAction;
            FContent = Source.FContent;
            FCreatedDate = SBUtils.__Global.DateTimeClone(Source.FCreatedDate);
            FDeleted = Source.FDeleted;
            FHtmlContent = Source.FHtmlContent;
            FID = Source.FID;
            FModifiedDate = SBUtils.__Global.DateTimeClone(Source.FModifiedDate);
        }

        /// <summary>
        /// The clone gets the same owner but is not added to that owner's reply list.
        /// </summary>
        public TElGoogleDriveReply Clone()
        {
            TElGoogleDriveReply Result = new TElGoogleDriveReply(FOwner);
            Result.Assign(this);
            return Result;
        }

        /// <summary>
        /// The server delete runs first, so if it throws the reply stays in its comment's list and
        /// attached. On success the reply is removed from the list but not freed, and then
        /// detached, so the caller still holds a live object whose storage calls now throw 129043.
        /// </summary>
        public void Delete()
        {
            GetStorage().ReplyDelete(FOwner.Owner.ID, FOwner.ID, FID);
            FOwner.FReplies.FList.Remove(this);
            FOwner = null;
        }

        public TElGoogleDriveUser Author { get { return FAuthor; } }
        public string Content { get { return FContent; } set { SetContent(value); } }
        public System.DateTime CreatedDate { get { return FCreatedDate; } }
        public bool Deleted { get { return FDeleted; } }
        public string HtmlContent { get { return FHtmlContent; } }
        public string ID { get { return FID; } }
        public System.DateTime ModifiedDate { get { return FModifiedDate; } } 
        public TElGoogleDriveComment Owner { get { return FOwner; } }
    }

    /// <summary>
    /// Holds an item ID and a fields selector for a single-object request; Destroy releases both
    /// strings.
    /// </summary>
    internal class TElGoogleDriveAcquireParams : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FFields;
        protected internal string FID;

        public TElGoogleDriveAcquireParams(string AID, string AFields) 
            : base()
        {
            FFields = AFields;
            FID = AID;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }

        public string Fields { get { return FFields; } }
        public string ID { get { return FID; } }
    }

    /// <summary>
    /// Holds the query, field selector, paging and shared-drive options for one list request.
    /// </summary>
    internal class TElGoogleDriveListParams : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FFields;
        protected internal int FMaxResults;
        /// <summary>
        /// Starts empty and neither constructor sets it, and the property is read-only, so only
        /// code with internal access can fill it.
        /// </summary>
        protected internal string FNextPageToken;
        protected internal string FPageToken;
        protected internal string FQuery;
        protected internal bool FIncludeTeamDriveItems;
        protected internal string FTeamDriveId;

        public TElGoogleDriveListParams(string AQuery, string AFields, string APageToken, 
            int AMaxResults, bool AIncludeTeamDriveItems, string ATeamDriveId) 
            : base()
        {
            FFields = AFields;
            FMaxResults = AMaxResults;
            FNextPageToken = SBStrUtils.__Global.EmptyString;
            FPageToken = APageToken;
            FQuery = AQuery;
            FIncludeTeamDriveItems = AIncludeTeamDriveItems;
            FTeamDriveId = ATeamDriveId;
        }

        /// <summary>
        /// Shorter form for requests without shared-drive options: shared-drive items are off and
        /// the drive ID is empty.
        /// </summary>
        public TElGoogleDriveListParams(string AQuery, string AFields, string APageToken,
            int AMaxResults) 
            : base()
        {
            FFields = AFields;
            FMaxResults = AMaxResults;
            FNextPageToken = SBStrUtils.__Global.EmptyString;
            FPageToken = APageToken;
            FQuery = AQuery;
            FIncludeTeamDriveItems = false;
            FTeamDriveId = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FNextPageToken);
            SBUtils.__Global.ReleaseString(ref FPageToken);
            SBUtils.__Global.ReleaseString(ref FQuery);
            SBUtils.__Global.ReleaseString(ref FTeamDriveId);
            base.Destroy();
        }

        public string Fields { get { return this.FFields; } }
        public int MaxResults { get { return this.FMaxResults; } }
        public string NextPageToken { get { return this.FNextPageToken; } }
        public string PageToken { get { return this.FPageToken; } }
        public string Query { get { return this.FQuery; } }
        public bool IncludeTeamDriveItems { get { return this.FIncludeTeamDriveItems; } }
        public string TeamDriveId { get { return this.FTeamDriveId; } }
    }

    /// <summary>
    /// Holds the name, description, flags and destination list for a copy request. Destinations go
    /// through CloneArray and are released with ReleaseArray in Destroy.
    /// </summary>
    internal class TElGoogleDriveCopyParams : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FDescription;
        protected internal string[] FDestinations;
        protected internal string FFields;
        protected internal string FName;
        protected internal bool FKeepRevisionForever;
        protected internal bool FStarred;

        public TElGoogleDriveCopyParams(string AName, string ADescription, bool AStarred, string[] ADestinations,
            bool AKeepRevisionForever, string AFields)
            : base()
        {
            FDescription = ADescription;
            FDestinations = SBUtils.__Global.CloneArray(ADestinations);
            FFields = AFields;
            FName = AName;
            FKeepRevisionForever = AKeepRevisionForever;
            FStarred = AStarred;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseArray(ref FDestinations);
            base.Destroy();
        }

        public string Description { get { return this.FDescription; } }
        public string[] Destinations { get { return this.FDestinations; } }
        public string Fields { get { return this.FFields; } }
        public string Name { get { return this.FName; } }
        public bool KeepRevisionForever { get { return this.FKeepRevisionForever; } }
        public bool Starred { get { return this.FStarred; } } 
    }

    /// <summary>
    /// Holds the attributes of an item to be created.
    /// </summary>
    internal class TElGoogleDriveCreateParams : SBBaseClasses.TSBDisposableBase
    {
        protected internal string FDescription;
        protected internal string FFields;
        protected internal string FMimeType;
        protected internal string FName;
        /// <summary>
        /// Starts null and is freed by Destroy when set, so these params own any object placed
        /// here.
        /// </summary>
        protected internal TElGoogleDriveDataStorageObject FObj;
        protected internal string[] FParents;
        protected internal bool FKeepRevisionForever;
        protected internal bool FStarred;

        public TElGoogleDriveCreateParams(string AName, string ADescription, string AMimeType, bool AStarred,
            string[] AParents, bool AKeepRevisionForever, string AFields)
            : base()
        {
            FDescription = ADescription;
            FFields = AFields;
            FMimeType = AMimeType;
            FName = AName;
            FObj = null;
            FParents = SBUtils.__Global.CloneArray(AParents);
            FKeepRevisionForever = AKeepRevisionForever;
            FStarred = AStarred;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FMimeType);
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseArray(ref FParents);
            object ObjTmp = FObj;
            SBUtils.__Global.FreeAndNil(ref ObjTmp);
            FObj = ObjTmp as TElGoogleDriveDataStorageObject;
            base.Destroy();
        }

        public string Description { get { return this.FDescription; } }
        public string Fields { get { return this.FFields; } }
        public string MimeType { get { return this.FMimeType; } }
        public string Name { get { return this.FName; } }
        public string[] Parents { get { return this.FParents; } }
        public bool KeepRevisionForever { get { return this.FKeepRevisionForever; } }
        public bool Starred { get { return this.FStarred; } }
    }

    /// <summary>
    /// Comments on one storage object. FList is null while nothing has been loaded; Count, the
    /// indexer and Add see that and call Refresh first.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElGoogleDriveComments : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBLists.ArrayList FList;
        protected internal TElGoogleDriveDataStorageObject FOwner;

        /// <summary>
        /// Clears this list, then copies each comment through Clone. When the source was never
        /// loaded, this list is left null as well, so its next access fetches from the server.
        /// </summary>
        protected internal void Assign(TElGoogleDriveComments Source)
        {
            Clear();
            if (Source.FList == null)
                return;
            FList = new SBLists.ArrayList();
            for (int i = 0; i <= Source.FList.Count - 1; i++)
                FList.Add((Source.FList[i] as TElGoogleDriveComment).Clone());
        }

        /// <summary>
        /// Frees every comment and the list itself, leaving FList null, which makes the next Count
        /// or indexer access refresh from the server.
        /// </summary>
        protected internal void Clear()
        {
            if (FList != null)
            {
                for (int i = 0; i <= FList.Count - 1; i++)
                { 
                    object o = FList[i] as TElGoogleDriveComment; FList[i] = null;
                    SBUtils.__Global.FreeAndNil(ref o);
                }
                object ListTmp = FList;
                SBUtils.__Global.FreeAndNil(ref ListTmp);
                FList = ListTmp as SBLists.ArrayList;
            }
        }

        protected internal TElGoogleDriveDataStorage GetStorage()
        {
            if (FOwner == null)
                throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            TElGoogleDriveDataStorage Result =  FOwner.GetStorage();
            return Result;
        }

        /// <summary>
        /// Appends to the list and does not clear it, which lets Refresh accumulate several pages.
        /// Entries that are not JSON objects are skipped.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data)
        {
            // Let's determine the kind of incoming object
            string SKind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(SKind) && !SBStrUtils.__Global.StringEquals(SKind, "drive#commentList", true))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", SKind, "drive#commentList");

            if (FList == null)
                FList = new SBLists.ArrayList();
            SBJSON.TElJsonArray Comments = Data.GetArrayIfExists("comments");
            if (Comments == null || Comments.Length == 0)
                return;
            for (int i = 0; i <= Comments.Length - 1; i++)
            {
                SBJSON.TElJsonObject o = Comments.GetObjectIfExists(i);
                if (o != null)
                {
                    // If a comment fails to load it is freed before the exception goes on.
                    // Comments already added from this page stay in the list until the caller's
                    // Clear.
                    TElGoogleDriveComment comment = new TElGoogleDriveComment(FOwner);
                    try
                    {
                        comment.Load(o, false);
                        FList.Add(comment);
                    }
                    catch
                    {
                        object CommentTmp = comment;
                        SBUtils.__Global.FreeAndNil(ref CommentTmp);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Lazy load: a first access runs a full Refresh. If that fails, Refresh clears the list
        /// and rethrows, so the next access tries again.
        /// </summary>
        protected internal int GetCount()
        {
            if (FList == null)
                Refresh();
            int Result = FList.Count;
            return Result;
        }

        protected internal TElGoogleDriveComment GetItem(int Index)
        {
            if (FList == null)
                Refresh();
            TElGoogleDriveComment Result = FList[Index] as TElGoogleDriveComment;
            return Result;
        }

        public TElGoogleDriveComments(TElGoogleDriveDataStorageObject AOwner) : base()
        {
            FOwner = AOwner;
            FList = null;
        }

        public override void Destroy()
        {
            Clear();
            FOwner = null;
            base.Destroy();
        }

        /// <summary>
        /// Refresh runs first when nothing is loaded, so the new comment is appended after the full
        /// server list instead of to a null list. The returned index is the new comment's position
        /// in FList. The JSON reply is freed even when loading it fails.
        /// </summary>
        public int Add(string Content)
        {
            int Result = -1;
            if (FList == null)
                Refresh();
            // The field list asks the server for every key that the comment's Load reads, so the
            // new entry is as complete as one loaded by Refresh.
            SBJSON.TElJsonObject Data = GetStorage().CommentInsert(FOwner.ID, Content, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved");
            try
            {
                TElGoogleDriveComment Comment = new TElGoogleDriveComment(FOwner);
                try
                {
                    Comment.Load(Data, false);
                }
                catch
                {
                    object CommentTmp = Comment;
                    SBUtils.__Global.FreeAndNil(ref CommentTmp);
                    throw;
                }
                Result = FList.Add(Comment);
            }
            finally
            {
                object DataTmp = Data;
                SBUtils.__Global.FreeAndNil(ref DataTmp);
            }
            return Result;
        }

        public int Count { get { return GetCount(); } }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElGoogleDriveComment this[int Index] { get { return GetItem(Index); } }

        public TElGoogleDriveDataStorageObject Owner { get { return FOwner; } }

        /// <summary>
        /// Reloads all comments, passing EmptyDateTime as the UpdatedAfter value.
        /// </summary>
        public void Refresh(bool IncludeDeleted = false)
        {
            Refresh(SBUtils.__Global.EmptyDateTime(), IncludeDeleted);
        }

        /// <summary>
        /// Clears first, then requests page after page until nextPageToken comes back empty. With
        /// three pages, CommentList runs three times: first with an empty token, then with the
        /// tokens returned by pages one and two. Load appends each page. Max results is passed as
        /// 0.
        /// </summary>
        public void Refresh(System.DateTime UpdatedAfter, bool IncludeDeleted = false)
        {
            Clear();
            string PageToken = SBStrUtils.__Global.EmptyString;
            try
            {
            do
            {
                // Each page's JSON is freed in the finally block whether or not Load succeeds.
                SBJSON.TElJsonObject Data = GetStorage().CommentList(FOwner.ID, IncludeDeleted, UpdatedAfter,
                    0, PageToken, "kind,nextPageToken,comments(author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved)");
                try
                {
                    // If Load throws, the list is cleared again, so the next access retries.
                    Load(Data);
                    PageToken = Data.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
                }
                finally
                {
                    object DataTmp = Data;
                    SBUtils.__Global.FreeAndNil(ref DataTmp);
                }
            }
            while (!SBStrUtils.__Global.StringIsEmpty(PageToken));
            }
            catch
            {
                // Any failure, whether in a request or in Load, leaves FList null instead of a
                // partial list.
                Clear();
                throw;
            }
        }
    }

    /// <summary>
    /// A Drive user as returned inside replies and other objects. Its values change only through
    /// Load, Assign, Clear or the EmailAddress setter.
    /// </summary>
    public class TElGoogleDriveUser :  SBBaseClasses.TSBDisposableBase
    {
        protected internal string FDisplayName;
        protected internal bool FIsMe;
        protected internal string FPermissionID;
        protected internal string FPhotoLink;
        protected internal string FEmailAddress;

        /// <summary>
        /// A null source resets every field to empty and false instead of being ignored, unlike the
        /// reply's Assign.
        /// </summary>
        protected internal void Assign(TElGoogleDriveUser Source)
        {
            if (Source == null)
                Clear();
            else
            {
                FDisplayName = Source.FDisplayName;
                FIsMe = Source.FIsMe;
                FPermissionID = Source.FPermissionID;
                FPhotoLink = Source.FPhotoLink;
                FEmailAddress = Source.FEmailAddress;
            }
        }

        protected internal void Clear()
        {
            FDisplayName = SBStrUtils.__Global.EmptyString;
            FIsMe = false;
            FPermissionID = SBStrUtils.__Global.EmptyString;
            FPhotoLink = SBStrUtils.__Global.EmptyString;
            FEmailAddress = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// With Update false every field is cleared first; with Update true only keys present in
        /// Data change. An empty kind is accepted and any kind except drive#user throws 129067.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
                   "TElGoogleDriveUser", "Load", "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage",
                   "TElGoogleDriveUser", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }
            
            if (!Update)
                Clear();

            string STmp = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(STmp) && !SBStrUtils.__Global.StringEquals(STmp,"drive#user"))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", STmp, "drive#user");

            FDisplayName = Data.GetStringValue("displayName", FDisplayName);
            // The JSON key is "me"; a missing key keeps the current flag, which is false after
            // Clear.
            FIsMe = Data.GetBooleanValue("me", FIsMe);
            FPermissionID = Data.GetStringValue("permissionId", FPermissionID);
            FPhotoLink = Data.GetStringValue("photoLink", FPhotoLink);
            FEmailAddress = Data.GetStringValue("emailAddress", FEmailAddress);
        }

        public TElGoogleDriveUser() : base()
        {
            FDisplayName = SBStrUtils.__Global.EmptyString;
            FIsMe = false;
            FPermissionID = SBStrUtils.__Global.EmptyString;
            FPhotoLink = SBStrUtils.__Global.EmptyString;
            FEmailAddress = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDisplayName);
            SBUtils.__Global.ReleaseString(ref FPermissionID);
            SBUtils.__Global.ReleaseString(ref FPhotoLink);
            SBUtils.__Global.ReleaseString(ref FEmailAddress);
            base.Destroy();
        }

        /// <summary>
        /// Produces a separate user holding the same values, so freeing the clone does not affect
        /// this object.
        /// </summary>
        public TElGoogleDriveUser Clone()
        {
            TElGoogleDriveUser Result = new TElGoogleDriveUser();
            Result.Assign(this);
            return Result;
        }

        public string DisplayName { get { return FDisplayName; } }
        public bool IsMe { get { return FIsMe; } }
        public string PermissionID { get { return FPermissionID; } }
        public string PhotoLink { get { return FPhotoLink; } }
        /// <summary>
        /// The setter only changes the local value and sends nothing to the storage.
        /// </summary>
        public string EmailAddress { get { return FEmailAddress; } set { this.FEmailAddress = value; } }
    }

    /// <summary>
    /// Permissions of one storage object. Unlike the comment list, nothing here loads lazily:
    /// Count, the indexer and Add read FList directly, so Refresh, Load with data, or Assign from a
    /// loaded source must run first.
    /// </summary>
    public class TElGoogleDrivePermissions : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBLists.ArrayList FList;
        protected internal TElGoogleDriveDataStorageObject FOwner;

        /// <summary>
        /// Mirrors the comment list's Assign: clears, then clones each permission, and leaves FList
        /// null when the source was never loaded.
        /// </summary>
        protected internal void Assign(TElGoogleDrivePermissions Source)
        {
            Clear();
            if (Source.FList == null)
                return;
            FList = new SBLists.ArrayList();
            for (int i = 0; i <= Source.FList.Count - 1; i++)
                FList.Add((Source.FList[i] as TElGoogleDrivePermission).Clone());
        }

        /// <summary>
        /// Frees each permission and then the list, leaving FList null.
        /// </summary>
        protected internal void Clear()
        {
            if (FList != null)
            {
                if (FList.Count != 0)
                {
                    for (int i = 0; i <= FList.Count - 1; i++)
                    {
                        object o = FList[i] as TElGoogleDrivePermission; FList[i] = null;
                        SBUtils.__Global.FreeAndNil(ref o);
                    }
                }
                object ListTmp = FList;
                SBUtils.__Global.FreeAndNil(ref ListTmp);
                FList = ListTmp as SBLists.ArrayList;
            }
        }

        protected internal TElGoogleDriveDataStorage GetStorage()
        {
            if (FOwner == null)
                throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            TElGoogleDriveDataStorage Result = FOwner.GetStorage();
            return Result;
        }

        /// <summary>
        /// Clears before reading, so each call replaces the whole list. Null Data leaves FList
        /// null. Otherwise the list is created before the array is checked, so a response with no
        /// permissions gives a Count of 0.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data)
        {
            Clear();
            if (Data == null)
                return;
            // Let's determine the kind of incoming object
            string SKind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(SKind) && !SBStrUtils.__Global.StringEquals(SKind,"drive#permissionList",true))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", SKind, "drive#permissionList");
            SBUtils.__Global.ReleaseString(ref SKind);

            if (FList == null)
                FList = new SBLists.ArrayList();
            SBJSON.TElJsonArray Perms = Data.GetArrayIfExists("permissions");
            if (Perms == null || Perms.Length == 0)
                return;
            for (int i = 0; i <= Perms.Length - 1; i++)
            {
                SBJSON.TElJsonObject o = Perms.GetObjectIfExists(i);
                if (o != null)
                {
                    // A permission that fails to load is freed and the exception is rethrown;
                    // those added before it remain.
                    TElGoogleDrivePermission perm = new TElGoogleDrivePermission(FOwner);
                    try
                    {
                        perm.Load(o, false);
                        FList.Add(perm);
                    }
                    catch
                    {
                        object PermTmp = perm;
                        SBUtils.__Global.FreeAndNil(ref PermTmp);
                        throw;
                    }
                }
            }
        }

        protected internal int GetCount()
        {
            int Result = FList.Count;
            return Result;
        }

        protected internal TElGoogleDrivePermission GetItem(int Index)
        {
            TElGoogleDrivePermission Result = FList[Index] as TElGoogleDrivePermission;
            return Result;
        }

        public TElGoogleDrivePermissions(TElGoogleDriveDataStorageObject AOwner)
            : base()
        {
            FOwner = AOwner;
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }

        /// <summary>
        /// The server creates the permission first, and the returned JSON is loaded into a new
        /// local object and appended; the result is its index. The storage call takes the message
        /// before the notification flag, the reverse of this method's parameter order.
        /// </summary>
        public int Add(TSBGoogleDriveUserRole Role, TSBGoogleDrivePermissionScope AccountType, bool AllowFileDiscovery,
            string Domain, string EmailAddress, bool SendNotificationEMails, string EMailMessage)
        {
            int Result = -1;
            // The fields requested match those the permission list's Refresh asks for, so added
            // and listed entries carry the same data.
            SBJSON.TElJsonObject Data = GetStorage().PermissionCreate(this.FOwner.ID, Role, AccountType, AllowFileDiscovery,
                Domain, EmailAddress, EMailMessage, SendNotificationEMails, "domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery");
            try
            {
                TElGoogleDrivePermission permission = new TElGoogleDrivePermission(FOwner);
                try
                {
                    permission.Load(Data, false);
                }
                catch
                {
                    object PermissionTmp = permission;
                    SBUtils.__Global.FreeAndNil(ref PermissionTmp);
                    throw;
                }
                Result = FList.Add(permission);
            }
            finally
            {
                object DataTmp = Data;
                SBUtils.__Global.FreeAndNil(ref DataTmp);
            }
            return Result;
        }

        /// <summary>
        /// A single request with no paging. Load replaces the current list, and the JSON is freed
        /// even when loading fails.
        /// </summary>
        public void Refresh()
        {
            SBJSON.TElJsonObject Obj = GetStorage().PermissionList(FOwner.ID, "kind,permissions(domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery)");
            try
            {
                Load(Obj);
            }
            finally
            {
                object ObjTmp = Obj;
                SBUtils.__Global.FreeAndNil(ref ObjTmp);
            }
        }

        public int Count { get { return GetCount(); } }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElGoogleDrivePermission this[int Index] { get { return GetItem(Index); } }

        public TElGoogleDriveDataStorageObject Owner { get { return FOwner; } } 
    }
}
