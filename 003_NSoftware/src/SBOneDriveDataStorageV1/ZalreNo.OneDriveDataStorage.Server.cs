/*
 * Models the tags and photo image variants of OneDrive objects, built from JSON that the Live API
 * returns, plus the parameters for a write operation. TElOneDriveTags holds the tags of an owner
 * object. Its Refresh first fetches the owner's JSON to learn tags_count and tags_enabled, then
 * fetches the owner's /tags endpoint and loads its "data" array. A null tag list means tags are
 * disabled, and indexing then throws. TElOneDrivePhotoImages loads image variants from a JSON
 * array and finds them by type string. Both collections own their items: Clear and Destroy free
 * them, and Assign builds deep copies through Clone.
 */
using System;

namespace SBOneDriveDataStorageV1
{
    /// <summary>
    /// The tags attached to one OneDrive object. FCount and FItems can disagree: metadata sets the
    /// count before any tag is loaded, and GetItem fetches the tags the first time it sees the list
    /// lagging behind.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElOneDriveTags : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// The tag count. It comes from the server's "tags_count" after an object load, or from the
        /// number of tags actually kept after an array load. Count returns this value, not the list
        /// size.
        /// </summary>
        protected internal int FCount = 0;

        /// <summary>
        /// A null list means tags are disabled for the owner. A non-null list, even an empty one,
        /// means they are enabled. The collection owns the tag objects in the list.
        /// </summary>
        protected internal SBLists.ArrayList FItems = null;

        /// <summary>
        /// Supplies the Storage and ID that Refresh uses to build request URLs. Refresh throws if
        /// this is null.
        /// </summary>
        protected internal TElOneDriveTaggedObject FOwner = null;

        /// <summary>
        /// Frees every tag but keeps the list. It does nothing while tags are disabled, and it
        /// leaves FCount alone, which is why Clear resets the count separately.
        /// </summary>
        protected internal void ClearItems()
        {
            if (FItems == null)
                return ;
            
            int I = 0;
            
            TElOneDriveTag Obj = default(TElOneDriveTag);
            object Backup;
            {
                int LastIndex = FItems.Count - 1;
                int FirstIndex = 0;
                if (LastIndex >= FirstIndex)
                {
                    I = FirstIndex;
                    LastIndex++;
                    do
                    {
                        Obj = (TElOneDriveTag)FItems[I];
                        // The slot is set to null before the tag is freed, so the list never holds
                        // a freed object, even for a moment.
                        FItems[I] = null;
                        Backup = Obj;
                        SBUtils.__Global.FreeAndNil(ref Backup);
                        Obj = (TElOneDriveTag)Backup;
                        I++;
                    }
                    while (I != LastIndex);
                }
            }
            FItems.Clear();
        }

        protected internal bool GetEnabled()
        {
            bool Result = !(FItems == null);
            return Result;
        }

        /// <summary>
        /// Throws when tags are disabled. If fewer tags are loaded than FCount says, it first calls
        /// Refresh, which goes to the server. For example, after metadata reports 5 tags and none
        /// are loaded, the first access fetches them all.
        /// </summary>
        protected internal TElOneDriveTag GetItem(int Index)
        {
            TElOneDriveTag Result = default(TElOneDriveTag);
            if (!Enabled)
                throw new EElOneDriveDataStorageError(129077, "Comments are not allowed for this object");
            
            if (FItems.Count < FCount)
            {
                this.Refresh();
            }
            
            Result = (TElOneDriveTag)FItems[Index];
            return Result;
        }

        /// <summary>
        /// Accepts two JSON shapes. An object is metadata: it sets FCount and enables or disables
        /// the list. An array holds tag entries: they replace the list, and FCount becomes the
        /// number loaded. Any other entity, including null, leaves the state unchanged.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonEntity Data)
        {
            int I = 0;
            
            SBJSON.TElJsonEntity Entity = null;
            
            TElOneDriveTag Tag = null;
            
            object Backup;
            
            if (Data is SBJSON.TElJsonObject)
            {
                // The value is read as a 64-bit integer and truncated unchecked to int. A missing
                // key gives 0.
                FCount = unchecked((int)(((SBJSON.TElJsonObject)Data).GetIntegerValue("tags_count", 0L)));
                // A missing tags_enabled counts as false, so the list is freed and tags become
                // disabled.
                if (((SBJSON.TElJsonObject)Data).GetBooleanValue("tags_enabled", false))
                {
                    if (FItems == null)
                    {
                        FItems = new SBLists.ArrayList();
                    }
                    else
                    {
                        ClearItems();
                    }
                    
                }
                else
                {
                    // The tags are freed before the list itself. The reference returned through
                    // Backup is written back so that FItems ends up nulled, which is what
                    // GetEnabled reads as disabled.
                    ClearItems();
                    Backup = FItems;
                    SBUtils.__Global.FreeAndNil(ref Backup);
                    FItems = (SBLists.ArrayList)Backup;
                }
                
            }
            else
            {
                if (Data is SBJSON.TElJsonArray)
                {
                    // An array load enables tags even if they were disabled before, because it
                    // allocates the list when it is missing.
                    if (FItems == null)
                    {
                        FItems = new SBLists.ArrayList();
                    }
                    else
                    {
                        ClearItems();
                    }
                    
                    {
                        int LastIndex = ((SBJSON.TElJsonArray)Data).Length - 1;
                        int FirstIndex = 0;
                        if (LastIndex >= FirstIndex)
                        {
                            I = FirstIndex;
                            LastIndex++;
                            do
                            {
                                Entity = (SBJSON.TElJsonEntity)((SBJSON.TElJsonArray)Data)[I];
                                // Entries that are not JSON objects are skipped silently and are
                                // not counted.
                                if (Entity != null && Entity is SBJSON.TElJsonObject)
                                {
                                    Tag = new TElOneDriveTag(this);
                                    try
                                    {
                                        Tag.Load((SBJSON.TElJsonObject)Entity);
                                        FItems.Add(Tag);
                                    }
                                    catch (Exception E)
                                    {
                                        // A failing entry is either rethrown, when the global
                                        // handler says so, or dropped: the half-loaded tag is
                                        // freed and the loop moves to the next entry.
                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                            throw;
                                        
                                        Backup = Tag;
                                        SBUtils.__Global.FreeAndNil(ref Backup);
                                        Tag = (TElOneDriveTag)Backup;
                                    }
                                    
                                }
                                
                                I++;
                            }
                            while (I != LastIndex);
                        }
                    }
                    
                    // The count now matches the list, so GetItem stops calling Refresh. For
                    // example, with 3 entries of which one fails to load, FCount becomes 2.
                    FCount = FItems.Count;
                }
                
            }
            
        }

        /// <summary>
        /// A new collection starts disabled, with a null list and a count of 0, until Load or
        /// Refresh runs.
        /// </summary>
        public TElOneDriveTags(TElOneDriveTaggedObject AOwner) : base()
        {
            FOwner = AOwner;
            FCount = 0;
            FItems = null;
        }

        public override void Destroy()
        {
            // Clear frees the tags while the list still exists, and only then is the list itself
            // released.
            Clear();
            object Backup = FItems;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FItems = (SBLists.ArrayList)Backup;
            base.Destroy();
        }

        /// <summary>
        /// Makes a deep copy. Its own tags are cleared first, and FCount is copied even when the
        /// source list is null.
        /// </summary>
        public void Assign(TElOneDriveTags Source)
        {
            Clear();
            FCount = Source.FCount;
            if (Source.FItems != null)
            {
                if (FItems == null)
                {
                    FItems = new SBLists.ArrayList();
                }
                
                {
                    int I = 0;
                    int LastIndex = Source.FItems.Count - 1;
                    int FirstIndex = 0;
                    if (LastIndex >= FirstIndex)
                    {
                        I = FirstIndex;
                        LastIndex++;
                        do
                        {
                            // After Clear the destination list is empty, so each clone lands at
                            // index I. The next line relies on that when it indexes the clone.
                            FItems.Add((((TElOneDriveTag)Source.FItems[I]).Clone()));
                            ((TElOneDriveTag)FItems[I]).FOwner = this;
                            I++;
                        }
                        while (I != LastIndex);
                    }
                }
                
            }
            
        }

        /// <summary>
        /// Resets the contents but keeps the list allocated, so Enabled does not change.
        /// </summary>
        public void Clear()
        {
            ClearItems();
            FCount = 0;
        }

        /// <summary>
        /// Reloads from the server with up to two GET requests: one for the owner's metadata, then
        /// one for the tags if there are any. Each response is freed in a finally block, even when
        /// Load throws.
        /// </summary>
        public void Refresh()
        {
            SBJSON.TElJsonObject Data = null;
            
            SBJSON.TElJsonEntity Entity = null;
            
            object Backup;
            
            // Clearing first means a failed request leaves an empty collection, not stale tags.
            Clear();
            if (FOwner == null || FOwner.Storage == null)
                throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
            
            // The metadata response is a JSON object, so Load takes its object branch and sets
            // FCount and Enabled.
            FOwner.Storage.PerformGet(("https://apis.live.net/v5.0/" + FOwner.ID), false, out Data);
            try
            {
                Load(Data);
            }
            finally
            {
                Backup = Data;
                SBUtils.__Global.FreeAndNil(ref Backup);
                Data = (SBJSON.TElJsonObject)Backup;
            }
            
            // Both values are read after the metadata load. If tags are disabled or the count is
            // zero, the second request is skipped.
            if (Enabled && FCount > 0)
            {
                FOwner.Storage.PerformGet(("https://apis.live.net/v5.0/" + FOwner.ID + "/tags"), false, out Data);
                try
                {
                    Entity = Data.GetValueIfExists("data");
                    // If "data" is missing or is not an array, the list stays empty while FCount
                    // keeps the server's count. The next GetItem then calls Refresh again.
                    if (Entity != null && Entity is SBJSON.TElJsonArray)
                    {
                        Load((SBJSON.TElJsonArray)Entity);
                    }
                    
                }
                finally
                {
                    Backup = Data;
                    SBUtils.__Global.FreeAndNil(ref Backup);
                    Data = (SBJSON.TElJsonObject)Backup;
                }
                
            }
            
        }

        /// <summary>
        /// The server-reported count. It can be larger than the number of tags loaded until Refresh
        /// has run.
        /// </summary>
        public int Count
        {
            get
            {
                return FCount;
            }
        }

        public bool Enabled
        {
            get
            {
                return GetEnabled();
            }
        }

        /// <summary>
        /// Reading an item can start a network Refresh, and it throws while tags are disabled.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElOneDriveTag this[int Index]
        {
            get
            {
                return GetItem(Index);
            }
        }

        public TElOneDriveTaggedObject Owner
        {
            get
            {
                return FOwner;
            }
        }
    }

    /// <summary>
    /// One tag. It owns its FUser object, which is created in the constructor and freed in Destroy.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElOneDriveTag : SBBaseClasses.TSBDisposableBase
    {
        protected internal DateTime FCreatedTime;

        protected internal string FID = null;

        protected internal TElOneDriveTags FOwner = null;

        protected internal TElOneDriveFriend FUser = null;

        protected internal double FX = 0;

        protected internal double FY = 0;

        /// <summary>
        /// Fills the tag from one JSON entry. The user data is loaded into the existing FUser
        /// object rather than replacing it. A missing x or y gives 0, and a missing created_time
        /// passes an empty string to the date parser.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data)
        {
            SBJSON.TElJsonEntity Entity = null;
            
            FID = Data.GetStringValue("id");
            Entity = Data.GetValueIfExists("user");
            if (Entity != null && Entity is SBJSON.TElJsonObject)
            {
                FUser.Load((SBJSON.TElJsonObject)Entity);
            }
            
            FX = Data.GetDoubleValue("x", 0d);
            FY = Data.GetDoubleValue("y", 0d);
            // The parser's return value is ignored, so FCreatedTime simply takes whatever the out
            // parameter receives.
            __Global.TryOneDriveStrToDateTime(Data.GetStringValue("created_time", SBStrUtils.__Global.EmptyString), out FCreatedTime);
        }

        public TElOneDriveTag(TElOneDriveTags AOwner) : base()
        {
            FOwner = AOwner;
            FCreatedTime = SBUtils.__Global.EmptyDateTime();
            FID = SBStrUtils.__Global.EmptyString;
            // FUser is allocated here so that Load and Clone can fill it in place.
            FUser = new TElOneDriveFriend();
            FX = 0d;
            FY = 0d;
        }

        public override void Destroy()
        {
            object Backup = FUser;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FUser = (TElOneDriveFriend)Backup;
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }

        /// <summary>
        /// Makes a new tag with the same owner. The user is copied through Assign into the clone's
        /// own friend object, so freeing either tag leaves the other's user intact.
        /// </summary>
        public TElOneDriveTag Clone()
        {
            TElOneDriveTag Result = default(TElOneDriveTag);
            Result = new TElOneDriveTag(FOwner);
            Result.FCreatedTime = SBUtils.__Global.DateTimeClone(FCreatedTime);
            Result.FID = FID;
            Result.FUser.Assign(FUser);
            Result.FX = FX;
            Result.FY = FY;
            return Result;
        }

        public DateTime CreatedTime
        {
            get
            {
                return FCreatedTime;
            }
        }

        public string ID
        {
            get
            {
                return FID;
            }
        }

        public TElOneDriveFriend User
        {
            get
            {
                return FUser;
            }
        }

        public double X
        {
            get
            {
                return FX;
            }
        }

        public double Y
        {
            get
            {
                return FY;
            }
        }
    }

    /// <summary>
    /// The image variants of a photo. The list is allocated in the constructor and kept until
    /// Destroy, so its accessors do not check for null. The named accessors find an item by its
    /// type string.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElOneDrivePhotoImages : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBLists.ArrayList FItems = null;

        protected internal TElOneDrivePhotoImage GetAlbum()
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = GetItemByType("album");
            return Result;
        }

        protected internal int GetCount()
        {
            int Result = 0;
            Result = FItems.Count;
            return Result;
        }

        protected internal TElOneDrivePhotoImage GetFull()
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = GetItemByType("full");
            return Result;
        }

        protected internal TElOneDrivePhotoImage GetItem(int Index)
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = (TElOneDrivePhotoImage)FItems[Index];
            return Result;
        }

        /// <summary>
        /// Walks the list in order and returns the first image whose type matches, or null if none
        /// does. For example, with entries thumbnail, normal and full, asking for "full" returns
        /// index 2.
        /// </summary>
        protected internal TElOneDrivePhotoImage GetItemByType(string ImageType)
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            {
                int I = 0;
                int LastIndex = FItems.Count - 1;
                int FirstIndex = 0;
                if (LastIndex >= FirstIndex)
                {
                    I = FirstIndex;
                    LastIndex++;
                    do
                    {
                        Result = (TElOneDrivePhotoImage)FItems[I];
                        if (SBStrUtils.__Global.StringEquals(Result.FType, ImageType, true))
                            return Result;
                        
                        I++;
                    }
                    while (I != LastIndex);
                }
            }
            
            Result = null;
            return Result;
        }

        protected internal TElOneDrivePhotoImage GetNormal()
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = GetItemByType("normal");
            return Result;
        }

        /// <summary>
        /// The Small accessor maps to the "thumbnail" type.
        /// </summary>
        protected internal TElOneDrivePhotoImage GetSmall()
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = GetItemByType("thumbnail");
            return Result;
        }

        /// <summary>
        /// Replaces the contents: Clear runs first, entries that are not objects are skipped, and a
        /// failing entry is freed unless the global handler rethrows.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonArray Data)
        {
            int I = 0;
            
            SBJSON.TElJsonEntity Entity = null;
            
            TElOneDrivePhotoImage Image = null;
            
            object Backup;
            
            Clear();
            {
                int LastIndex = Data.Length - 1;
                int FirstIndex = 0;
                if (LastIndex >= FirstIndex)
                {
                    I = FirstIndex;
                    LastIndex++;
                    do
                    {
                        Entity = (SBJSON.TElJsonEntity)Data[I];
                        if (Entity != null && Entity is SBJSON.TElJsonObject)
                        {
                            Image = new TElOneDrivePhotoImage();
                            try
                            {
                                Image.Load((SBJSON.TElJsonObject)Entity);
                                FItems.Add(Image);
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                    throw;
                                
                                Backup = Image;
                                SBUtils.__Global.FreeAndNil(ref Backup);
                                Image = (TElOneDrivePhotoImage)Backup;
                            }
                            
                        }
                        
                        I++;
                    }
                    while (I != LastIndex);
                }
            }
            
        }

        public TElOneDrivePhotoImages() : base()
        {
            FItems = new SBLists.ArrayList();
        }

        public override void Destroy()
        {
            Clear();
            object Backup = FItems;
            SBUtils.__Global.FreeAndNil(ref Backup);
            FItems = (SBLists.ArrayList)Backup;
            base.Destroy();
        }

        /// <summary>
        /// Makes a deep copy. Its own images are freed first, and each source image is cloned, so
        /// the two collections share no image objects.
        /// </summary>
        public void Assign(TElOneDrivePhotoImages Source)
        {
            int I = 0;
            Clear();
            {
                int LastIndex = Source.FItems.Count - 1;
                int FirstIndex = 0;
                if (LastIndex >= FirstIndex)
                {
                    I = FirstIndex;
                    LastIndex++;
                    do
                    {
                        FItems.Add((((TElOneDrivePhotoImage)Source.FItems[I]).Clone()));
                        I++;
                    }
                    while (I != LastIndex);
                }
            }
            
        }

        /// <summary>
        /// Frees every image but keeps the list allocated for reuse.
        /// </summary>
        public void Clear()
        {
            int I = 0;
            
            TElOneDrivePhotoImage Obj = default(TElOneDrivePhotoImage);
            object Backup;
            {
                int LastIndex = FItems.Count - 1;
                int FirstIndex = 0;
                if (LastIndex >= FirstIndex)
                {
                    I = FirstIndex;
                    LastIndex++;
                    do
                    {
                        Obj = (TElOneDrivePhotoImage)FItems[I];
                        // The slot is set to null before the image is freed, so the list never
                        // refers to a freed object.
                        FItems[I] = null;
                        Backup = Obj;
                        SBUtils.__Global.FreeAndNil(ref Backup);
                        Obj = (TElOneDrivePhotoImage)Backup;
                        I++;
                    }
                    while (I != LastIndex);
                }
            }
            FItems.Clear();
        }

        public TElOneDrivePhotoImage Album
        {
            get
            {
                return GetAlbum();
            }
        }

        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        public TElOneDrivePhotoImage Full
        {
            get
            {
                return GetFull();
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElOneDrivePhotoImage this[int Index]
        {
            get
            {
                return GetItem(Index);
            }
        }

        public TElOneDrivePhotoImage Normal
        {
            get
            {
                return GetNormal();
            }
        }

        public TElOneDrivePhotoImage Small
        {
            get
            {
                return GetSmall();
            }
        }
    }

    [SBTypes.PopulateAsyncMethods(true)]
    public class TElOneDrivePhotoImage : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Dimensions, URL and variant type taken from one JSON entry. FType is the key that
        /// GetItemByType matches on.
        /// </summary>
        protected internal int FHeight = 0;

        protected internal string FSource = null;

        protected internal string FType = null;

        protected internal int FWidth = 0;

        /// <summary>
        /// A missing height or width gives 0, and a value too large for int is truncated unchecked.
        /// Missing strings become empty.
        /// </summary>
        protected internal void Load(SBJSON.TElJsonObject Data)
        {
            FHeight = unchecked((int)(Data.GetIntegerValue("height", 0L)));
            FSource = Data.GetStringValue("source", SBStrUtils.__Global.EmptyString);
            FType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
            FWidth = unchecked((int)(Data.GetIntegerValue("width", 0L)));
        }

        public TElOneDrivePhotoImage() : base()
        {
            FHeight = 0;
            FSource = SBStrUtils.__Global.EmptyString;
            FType = SBStrUtils.__Global.EmptyString;
            FWidth = 0;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FSource);
            SBUtils.__Global.ReleaseString(ref FType);
            base.Destroy();
        }

        /// <summary>
        /// Resets the fields in place without freeing anything.
        /// </summary>
        public void Clear()
        {
            FHeight = 0;
            FSource = SBStrUtils.__Global.EmptyString;
            FType = SBStrUtils.__Global.EmptyString;
            FWidth = 0;
        }

        /// <summary>
        /// Copies the fields one by one into a new image. Strings are shared, which is harmless
        /// because they are immutable.
        /// </summary>
        public TElOneDrivePhotoImage Clone()
        {
            TElOneDrivePhotoImage Result = default(TElOneDrivePhotoImage);
            Result = new TElOneDrivePhotoImage();
            Result.FHeight = FHeight;
            Result.FSource = FSource;
            Result.FType = FType;
            Result.FWidth = FWidth;
            return Result;
        }

        public int Height
        {
            get
            {
                return FHeight;
            }
        }

        public string ImageType
        {
            get
            {
                return FType;
            }
        }

        public string Source
        {
            get
            {
                return FSource;
            }
        }

        public int Width
        {
            get
            {
                return FWidth;
            }
        }
    }

    /// <summary>
    /// Carries the overwrite and progress-reporting flags for a write, next to the object ID and
    /// locale held by the base parameters.
    /// </summary>
    internal class TElOneDriveWriteParams : TElOneDriveOperationParams
    {
        protected bool FOverwrite;
        
        protected bool FReportProgress;

        public TElOneDriveWriteParams(string AObjectID, string ALocale, bool AOverwrite, bool AReportProgress) : base(AObjectID, ALocale)
        {
            FOverwrite = AOverwrite;
            FReportProgress = AReportProgress;
        }

        public bool Overwrite
        {
            get
            {
                return FOverwrite;
            }
        }

        public bool ReportProgress
        {
            get
            {
                return FReportProgress;
            }
        }
    }
}
