/*
 * Models OneDrive items (notebooks, audio, photos, tagged objects and videos) and the comments
 * attached to an item, as kept by a remote storage object. Each media class first lets its base
 * class read the common JSON fields in Load, then reads its own. For each key it passes the
 * current field value as the fallback, so a partial JSON object updates only the fields it names.
 * Assign and Clear follow the same chain through the base classes. Each class has a nested
 * singleton MetaClass that reports the concrete type and builds an instance bound to a storage.
 * TElOneDriveComments keeps a list of TElOneDriveComment objects that is created on demand; it is
 * filled by Refresh, grown by a POST in Add and shrunk by a DELETE through each comment's Delete.
 */
using System;
using System.Collections;
using SBConstants;
using SBUtils;
using SBDataStorage;
using SBStrUtils;
using SBSecureBlackboxOAuthCommon;
using SBHTTPUtils;
using SBHTTPConstants;
using SBOAuth;
using SBCustomCertStorage;
using SBCryptoProv;
using SBJSON;

namespace SBOneDriveDataStorageV1
{
/// <summary>
/// Adds no fields of its own; it only returns its own MetaClass, so code that creates objects
/// through the meta class gets a notebook and not a plain file.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveNotebook : TElOneDriveFileV1
{
    public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }

    public TElOneDriveNotebook(TElOneDriveDataStorageV1 AStorage) : base(AStorage) {}
    public new class MetaClass : TElOneDriveFileV1.MetaClass
    {
        public static readonly MetaClass Instance;

        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElOneDriveNotebook);
        }

        public override object @new(TElOneDriveDataStorageV1 AStorage)
        {
            return new TElOneDriveNotebook(AStorage);
        }
    }

}

/// <summary>
/// Audio item whose writable properties (album, album artist, artist, genre, title) are sent to the
/// server one at a time through SetProperty; duration and picture can only be filled by Load.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveAudio : TElOneDriveFileV1
{
    protected internal string FAlbum;
    protected internal string FAlbumArtist;
    protected internal string FArtist;
    protected internal long FDuration;
    protected internal string FGenre;
    protected internal string FPicture;
    protected internal string FTitle;
    /// <summary>
    /// The base class reads its fields first. Each audio key falls back to the current value, so
    /// the one-key object built by SetProperty changes only that field and leaves the others as
    /// they were.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);
        FAlbum = Data.GetStringValue("album", FAlbum);
        FAlbumArtist = Data.GetStringValue("album_artist", FAlbumArtist);
        FArtist = Data.GetStringValue("artist", FArtist);
        FDuration = Data.GetIntegerValue("duration", FDuration);
        FGenre = Data.GetStringValue("genre", FGenre);
        FPicture = Data.GetStringValue("picture", FPicture);
        FTitle = Data.GetStringValue("title", FTitle);
    }
    /// <summary>
    /// Contacts the server only when the new value differs from the cached one under StringEquals,
    /// so assigning the same album again sends no request.
    /// </summary>
    protected internal void SetAlbum(string Value)
    {
        if (!SBStrUtils.__Global.StringEquals(FAlbum, Value))
        {
            SetProperty("album", Value);
        }
    }
    protected internal void SetAlbumArtist(string Value)
    {
        if (!SBStrUtils.__Global.StringEquals(FAlbumArtist, Value))
        {
            SetProperty("album_artist", Value);
        }
    }
    protected internal void SetArtist(string Value)
    {
        if (!SBStrUtils.__Global.StringEquals(FArtist, Value))
        {
            SetProperty("artist", Value);
        }
    }
    protected internal void SetGenre(string Value)
    {
        if (!SBStrUtils.__Global.StringEquals(FGenre, Value))
        {
            SetProperty("genre", Value);
        }
    }
    protected internal void SetTitle(string Value)
    {
        if (!SBStrUtils.__Global.StringEquals(FTitle, Value))
        {
            SetProperty("title", Value);
        }
    }
    /// <summary>
    /// Builds a JSON object holding just one name and value, hands it to the storage to apply to
    /// this object, then feeds the same object back into Load with Update set. This makes the
    /// cached field match what was sent. Load runs only if SetObjectProperties returns normally,
    /// and the finally block frees the temporary object on every path.
    /// </summary>
    protected internal void SetProperty(string Name, string Value)
    {
        TElJsonObject Properties = new TElJsonObject();
        try
        {
            Properties.SetStringValue(Name, Value);
            GetStorage().SetObjectProperties(this, Properties);
            Load(Properties, true);
        }
        finally
        {
            object Temp = Properties;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Properties = (TElJsonObject)Temp;
        }
    }
    /// <summary>
    /// Sets the type tag to "audio" and starts every text field empty and the duration at zero.
    /// </summary>
    public TElOneDriveAudio(TElOneDriveDataStorageV1 AStorage) : base(AStorage)
    {
        FType = "audio";
        FAlbum = SBStrUtils.__Global.EmptyString;
        FAlbumArtist = SBStrUtils.__Global.EmptyString;
        FArtist = SBStrUtils.__Global.EmptyString;
        FDuration = 0;
        FGenre = SBStrUtils.__Global.EmptyString;
        FPicture = SBStrUtils.__Global.EmptyString;
        FTitle = SBStrUtils.__Global.EmptyString;
    }
    /// <summary>
    /// The strings are released before base.Destroy, so the base teardown runs last.
    /// </summary>
    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FAlbum);
        SBUtils.__Global.ReleaseString(ref FAlbumArtist);
        SBUtils.__Global.ReleaseString(ref FArtist);
        SBUtils.__Global.ReleaseString(ref FGenre);
        SBUtils.__Global.ReleaseString(ref FPicture);
        SBUtils.__Global.ReleaseString(ref FTitle);
        base.Destroy();
    }

    /// <summary>
    /// The type check runs first, then the base class copies the common state, and then each audio
    /// field is taken from the source.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source)
    {
        if (!(Source is TElOneDriveAudio))
        {
            AssignError(Source, this);
        }
        base.Assign(Source);
        FAlbum = (Source as TElOneDriveAudio).FAlbum;
        FAlbumArtist = (Source as TElOneDriveAudio).FAlbumArtist;
        FArtist = (Source as TElOneDriveAudio).FArtist;
        FDuration = (Source as TElOneDriveAudio).FDuration;
        FGenre = (Source as TElOneDriveAudio).FGenre;
        FPicture = (Source as TElOneDriveAudio).FPicture;
        FTitle = (Source as TElOneDriveAudio).FTitle;
    }
    /// <summary>
    /// This method clears this object and returns it to its initial state.
    /// </summary>
    public override void Clear()
    {
        // Calls base.Clear first so the inherited state is reset too, then zeroes the duration and
        // releases each string field.
        base.Clear();
        FDuration = 0;
        SBUtils.__Global.ReleaseString(ref FAlbum);
        SBUtils.__Global.ReleaseString(ref FAlbumArtist);
        SBUtils.__Global.ReleaseString(ref FArtist);
        SBUtils.__Global.ReleaseString(ref FGenre);
        SBUtils.__Global.ReleaseString(ref FPicture);
        SBUtils.__Global.ReleaseString(ref FTitle);
    }
    /// <summary>
    /// Creates a new audio object on the same storage and copies all state into it through Assign,
    /// so the clone follows the same copy rules.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
    {
        TElCustomDataStorageObject Result = new TElOneDriveAudio(FStorage);
        Result.Assign(this);
        return Result;
    }
    public string Album
    {
         get { return FAlbum; }
         
         set
        {
            SetAlbum(value);
        } 
    }
    public string AlbumArtist
    {
         get { return FAlbumArtist; }
         
         set
        {
            SetAlbumArtist(value);
        } 
    }
    public string Artist
    {
         get { return FArtist; }
         
         set
        {
            SetArtist(value);
        } 
    }
    /// <summary>
    /// Read-only; it changes only when Load sees a "duration" key.
    /// </summary>
    public long Duration
    {
         get { return FDuration; }
        
    }
    public string Genre
    {
         get { return FGenre; }
         
         set
        {
            SetGenre(value);
        } 
    }
    /// <summary>
    /// Read-only; filled only from the "picture" key in Load.
    /// </summary>
    public string Picture
    {
         get { return FPicture; }
        
    }
    public string Title
    {
         get { return FTitle; }
         
         set
        {
            SetTitle(value);
        } 
    }
    public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
    public new class MetaClass : TElOneDriveFileV1.MetaClass
    {
        public static readonly MetaClass Instance;

        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElOneDriveAudio);
        }

        public override object @new(TElOneDriveDataStorageV1 AStorage)
        {
            return new TElOneDriveAudio(AStorage);
        }
    }

}

/// <summary>
/// Photo item that extends the tagged object, so it also carries tags. All of its metadata is
/// read-only and comes from Load.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDrivePhoto : TElOneDriveTaggedObject
{
    protected internal double FAltitude;
    protected internal string FCameraMaker;
    protected internal string FCameraModel;
    protected internal double FExposureDenominator;
    protected internal double FExposureNumerator;
    protected internal double FFocalLength;
    protected internal double FFocalRatio;
    protected internal int FHeight;
    protected internal TElOneDrivePhotoImages FImages;
    protected internal double FLatitude;
    protected internal double FLongitude;
    protected internal string FPicture;
    protected internal DateTime FWhenTaken;
    protected internal int FWidth;

    /// <summary>
    /// Reads the flat keys first, then the optional "when_taken" string, the optional "location"
    /// object and the optional "images" array. A key or section that is missing leaves the existing
    /// values as they are.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);
        FCameraMaker = Data.GetStringValue("camera_make", FCameraMaker);
        FCameraModel = Data.GetStringValue("camera_model", FCameraModel);
        FExposureDenominator = Data.GetDoubleValue("exposure_denominator", FExposureDenominator);
        FExposureNumerator = Data.GetDoubleValue("exposure_numerator", FExposureNumerator);
        FFocalLength = Data.GetDoubleValue("focal_length", FFocalLength);
        FFocalRatio = Data.GetDoubleValue("focal_ratio", FFocalRatio);
        FHeight = (int)(Data.GetIntegerValue("height", FHeight));
        FPicture = Data.GetStringValue("picture", FPicture);
        FWidth = (int)(Data.GetIntegerValue("width", FWidth));
        // Uses an empty fallback so that a missing key and an empty value are treated the same way
        // and skip the date parse.
        string When = Data.GetStringValue("when_taken", SBStrUtils.__Global.EmptyString);
        if (!SBStrUtils.__Global.StringIsEmpty(When))
        {
            // The parse result is not checked; FWhenTaken receives whatever the out parameter is
            // given.
            __Global.TryOneDriveStrToDateTime(When, out FWhenTaken);
        }
        // Altitude, latitude and longitude are read only when a "location" object is present.
        // Without it, all three keep their previous values, which are zero after construction.
        TElJsonObject Location = Data.GetObjectIfExists("location");
        if (Location != null)
        {
            FAltitude = Location.GetDoubleValue("altitude", FAltitude);
            FLatitude = Location.GetDoubleValue("latitude", FLatitude);
            FLongitude = Location.GetDoubleValue("longitude", FLongitude);
        }
        // Image data is handed to the owned images collection, which parses the array itself.
        TElJsonArray ImagesJson = Data.GetArrayIfExists("images");
        if (ImagesJson != null)
        {
            FImages.Load(ImagesJson);
        }
    }
    /// <summary>
    /// Sets the type tag to "photo". It creates the images collection, which this object owns and
    /// frees in Destroy, and starts the taken time at the empty date.
    /// </summary>
    public TElOneDrivePhoto(TElOneDriveDataStorageV1 Storage) : base(Storage)
    {
        FType = "photo";
        FAltitude = 0;
        FCameraMaker = SBStrUtils.__Global.EmptyString;
        FCameraModel = SBStrUtils.__Global.EmptyString;
        FExposureDenominator = 0;
        FExposureNumerator = 0;
        FFocalLength = 0;
        FFocalRatio = 0;
        FHeight = 0;
        FImages = new TElOneDrivePhotoImages();
        FLatitude = 0;
        FLongitude = 0;
        FPicture = SBStrUtils.__Global.EmptyString;
        FWhenTaken = SBUtils.__Global.EmptyDateTime();
        FWidth = 0;
    }
    /// <summary>
    /// Frees the owned images collection through a temporary, because FreeAndNil needs an object
    /// reference, and then lets the base class clean up.
    /// </summary>
    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FCameraMaker);
        SBUtils.__Global.ReleaseString(ref FCameraModel);
        SBUtils.__Global.ReleaseString(ref FPicture);
        object Temp = FImages;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FImages = (TElOneDrivePhotoImages)Temp;
        base.Destroy();
    }

    /// <summary>
    /// The images are copied into this object's own collection through FImages.Assign, not shared
    /// with the source. The taken time is duplicated with DateTimeClone. The base Assign also
    /// copies the tags.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source)
    {
        if (!(Source is TElOneDrivePhoto))
        {
            AssignError(Source, this);
        }
        base.Assign(Source);
        FImages.Assign((Source as TElOneDrivePhoto).FImages);
        FAltitude = (Source as TElOneDrivePhoto).FAltitude;
        FCameraMaker = (Source as TElOneDrivePhoto).FCameraMaker;
        FCameraModel = (Source as TElOneDrivePhoto).FCameraModel;
        FExposureDenominator = (Source as TElOneDrivePhoto).FExposureDenominator;
        FExposureNumerator = (Source as TElOneDrivePhoto).FExposureNumerator;
        FFocalLength = (Source as TElOneDrivePhoto).FFocalLength;
        FFocalRatio = (Source as TElOneDrivePhoto).FFocalRatio;
        FHeight = (Source as TElOneDrivePhoto).FHeight;
        FLatitude = (Source as TElOneDrivePhoto).FLatitude;
        FLongitude = (Source as TElOneDrivePhoto).FLongitude;
        FPicture = (Source as TElOneDrivePhoto).FPicture;
        FWhenTaken = SBUtils.__Global.DateTimeClone((Source as TElOneDrivePhoto).FWhenTaken);
        FWidth = (Source as TElOneDrivePhoto).FWidth;
    }
    /// <summary>
    /// This method clears this object and returns it to its initial state.
    /// </summary>
    public override void Clear()
    {
        // Clears the images collection but keeps it allocated, so Images still returns a usable
        // object after Clear. Unlike the audio class, the strings are reset to EmptyString here.
        base.Clear();
        FImages.Clear();
        FAltitude = 0;
        FCameraMaker = SBStrUtils.__Global.EmptyString;
        FCameraModel = SBStrUtils.__Global.EmptyString;
        FExposureDenominator = 0;
        FExposureNumerator = 0;
        FFocalLength = 0;
        FFocalRatio = 0;
        FHeight = 0;
        FLatitude = 0;
        FLongitude = 0;
        FPicture = SBStrUtils.__Global.EmptyString;
        FWhenTaken = SBUtils.__Global.EmptyDateTime();
        FWidth = 0;
    }
    /// <summary>
    /// Creates a new photo object on the same storage and copies all state into it through Assign.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
    {
        TElCustomDataStorageObject Result = new TElOneDrivePhoto(FStorage);
        Result.Assign(this);
        return Result;
    }
    public double Altitude
    {
         get { return FAltitude; }
        
    }
    public string CameraMaker
    {
         get { return FCameraMaker; }
        
    }
    public string CameraModel
    {
         get { return FCameraModel; }
        
    }
    public double ExposureDenominator
    {
         get { return FExposureDenominator; }
        
    }
    public double ExposureNumerator
    {
         get { return FExposureNumerator; }
        
    }
    public double FocalLength
    {
         get { return FFocalLength; }
        
    }
    public double FocalRatio
    {
         get { return FFocalRatio; }
        
    }
    public int Height
    {
         get { return FHeight; }
        
    }
    /// <summary>
    /// Returns the collection that this object owns and frees in Destroy, so callers must not free
    /// it themselves.
    /// </summary>
    public TElOneDrivePhotoImages Images
    {
         get { return FImages; }
        
    }
    public double Latitude
    {
         get { return FLatitude; }
        
    }
    public double Longitude
    {
         get { return FLongitude; }
        
    }
    public string Picture
    {
         get { return FPicture; }
        
    }
    public DateTime WhenTaken
    {
         get { return FWhenTaken; }
        
    }
    public int Width
    {
         get { return FWidth; }
        
    }
    public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
    public new class MetaClass : TElOneDriveTaggedObject.MetaClass
    {
        public static readonly MetaClass Instance;

        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElOneDrivePhoto);
        }

        public override object @new(TElOneDriveDataStorageV1 Storage)
        {
            return new TElOneDrivePhoto(Storage);
        }
    }

}

/// <summary>
/// Adds a tag collection to the file type. The photo and video classes derive from it.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveTaggedObject : TElOneDriveFileV1
{
    /// <summary>
    /// Created in the constructor with this object as its owner, and freed in Destroy.
    /// </summary>
    protected internal TElOneDriveTags FTags;

    /// <summary>
    /// Tags are read from the same JSON object as the file fields, after the base class has loaded
    /// its own.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);
        FTags.Load(Data);
    }
    public TElOneDriveTaggedObject(TElOneDriveDataStorageV1 AStorage) : base(AStorage)
    {
        FTags = new TElOneDriveTags(this);
    }
    public override void Destroy()
    {
        object Temp = FTags;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FTags = (TElOneDriveTags)Temp;
        base.Destroy();
    }

    /// <summary>
    /// Has no type check of its own. It always runs the base copy and copies the tags only when the
    /// source is also a tagged object; otherwise this object keeps its current tags. The photo and
    /// video Assign methods reach this method through base.Assign.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source)
    {
        base.Assign(Source);
        if (Source is TElOneDriveTaggedObject)
        {
            FTags.Assign((Source as TElOneDriveTaggedObject).FTags);
        }
    }
    /// <summary>
    /// Empties the tag collection but keeps it allocated.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        FTags.Clear();
    }
    public TElOneDriveTags Tags
    {
         get { return FTags; }
        
    }
    public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
    public new class MetaClass : TElOneDriveFileV1.MetaClass
    {
        public static readonly MetaClass Instance;

        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElOneDriveTaggedObject);
        }

        public override object @new(TElOneDriveDataStorageV1 AStorage)
        {
            return new TElOneDriveTaggedObject(AStorage);
        }
    }

}

/// <summary>
/// Video item that extends the tagged object. All of its metadata is read-only and filled only by
/// Load.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveVideo : TElOneDriveTaggedObject
{
    protected internal int FBitrate;
    protected internal long FDuration;
    protected internal int FHeight;
    protected internal string FPicture;
    protected internal int FWidth;

    /// <summary>
    /// After the base and tag loading, reads bitrate, duration, size and picture. Each key falls
    /// back to the current value.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);
        FBitrate = (int)(Data.GetIntegerValue("bitrate", FBitrate));
        FDuration = Data.GetIntegerValue("duration", FDuration);
        FHeight = (int)(Data.GetIntegerValue("height", FHeight));
        FPicture = Data.GetStringValue("picture", FPicture);
        FWidth = (int)(Data.GetIntegerValue("width", FWidth));
    }
    /// <summary>
    /// Sets the type tag to "video" and starts all numbers at zero and the picture empty.
    /// </summary>
    public TElOneDriveVideo(TElOneDriveDataStorageV1 Storage) : base(Storage)
    {
        FType = "video";
        FBitrate = 0;
        FDuration = 0;
        FHeight = 0;
        FPicture = SBStrUtils.__Global.EmptyString;
        FWidth = 0;
    }
    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FPicture);
        base.Destroy();
    }

    /// <summary>
    /// The type check runs first, then the base copy (which includes the tags), then the video
    /// fields.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source)
    {
        if (!(Source is TElOneDriveVideo))
        {
            AssignError(Source, this);
        }
        base.Assign(Source);
        FBitrate = (Source as TElOneDriveVideo).FBitrate;
        FDuration = (Source as TElOneDriveVideo).FDuration;
        FHeight = (Source as TElOneDriveVideo).FHeight;
        FPicture = (Source as TElOneDriveVideo).FPicture;
        FWidth = (Source as TElOneDriveVideo).FWidth;
    }
    /// <summary>
    /// This method clears this object and returns it to its initial state.
    /// </summary>
    public override void Clear()
    {
        // The inherited and tag state are reset first, then the video fields are zeroed or
        // emptied.
        base.Clear();
        FBitrate = 0;
        FDuration = 0;
        FHeight = 0;
        FPicture = SBStrUtils.__Global.EmptyString;
        FWidth = 0;
    }
    /// <summary>
    /// Creates a new video object on the same storage and copies all state into it through Assign.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
    {
        TElCustomDataStorageObject Result = new TElOneDriveVideo(FStorage);
        Result.Assign(this);
        return Result;
    }
    public int Bitrate
    {
         get { return FBitrate; }
        
    }
    public long Duration
    {
         get { return FDuration; }
        
    }
    public int Height
    {
         get { return FHeight; }
        
    }
    public string Picture
    {
         get { return FPicture; }
        
    }
    public int Width
    {
         get { return FWidth; }
        
    }
    public override TElOneDriveDataStorageObjectV1.MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
    public new class MetaClass : TElOneDriveTaggedObject.MetaClass
    {
        public static readonly MetaClass Instance;

        protected MetaClass() {}
        static MetaClass()
        {
            Instance = new MetaClass();
        }

        public override Type ActualType()
        {
            return typeof(TElOneDriveVideo);
        }

        public override object @new(TElOneDriveDataStorageV1 Storage)
        {
            return new TElOneDriveVideo(Storage);
        }
    }

}

/// <summary>
/// Comments on one OneDrive object. Count and Enabled come from the object's own JSON; the comment
/// list itself is fetched separately and only when it is needed.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveComments : SBBaseClasses.TSBDisposableBase
{
    /// <summary>
    /// The number of comments reported by the server. It can be larger than the number of items
    /// held until Refresh loads the list; GetItem relies on that difference to know when to fetch.
    /// </summary>
    protected internal int FCount;
    protected internal bool FEnabled;
    /// <summary>
    /// Null while comments are disabled and the count is zero, and also before the first Load. In
    /// that state GetItem throws error 129076.
    /// </summary>
    protected internal SBLists.ArrayList FItems;
    protected internal TElOneDriveDataStorageObjectV1 FOwner;
    /// <summary>
    /// Each slot is set to null before its comment is freed, so the list never holds a freed
    /// object, and a null list is ignored.
    /// </summary>
    protected internal void ClearItems()
    {
        if (FItems == null)
        {
            return;
        }
        for (int i = 0; i < FItems.Count; i++)
        {
            TElOneDriveComment Item = FItems[i] as TElOneDriveComment;
            FItems[i] = null;
            object Temp = Item;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Item = (TElOneDriveComment)Temp;
        }
        FItems.Clear();
    }
    /// <summary>
    /// Sends a DELETE for the comment's ID and treats any status other than 204 as a server error.
    /// The local list and count change only after that status check. The removed comment object
    /// itself is not freed here.
    /// </summary>
    protected internal void DeleteItem(TElOneDriveComment Item)
    {
        TElJsonObject ErrorData;
        int ResCode = GetStorage().PerformDelete("https://apis.live.net/v5.0/" + Item.FID, out ErrorData);
        if (ResCode != 204)
        {
            GetStorage().RaiseServerError(ResCode, ErrorData);
        }
        FItems.Remove(Item);
        FCount--;
        object Temp = ErrorData;
        SBUtils.__Global.FreeAndNil(ref Temp);
        ErrorData = (TElJsonObject)Temp;
    }
    /// <summary>
    /// Fetches the list on demand when fewer items are held than the count. For example, after a
    /// Load of an object with comments_count 3 the list is empty, so the first access with 0 calls
    /// Refresh, which downloads all three comments.
    /// </summary>
    protected internal TElOneDriveComment GetItem(int Index)
    {
        if (FItems == null)
        {
            throw new EElOneDriveDataStorageError(129076, "Comments are not allowed for non-shared objects");
        }
        if (FItems.Count < FCount)
        {
            Refresh();
        }
        TElOneDriveComment Result = FItems[Index] as TElOneDriveComment;
        return Result;
    }
    /// <summary>
    /// The storage is reached through the owning object; if either the owner or its storage is
    /// missing, error 129043 is thrown.
    /// </summary>
    protected internal TElOneDriveDataStorageV1 GetStorage()
    {
        if (FOwner == null || FOwner.Storage == null)
        {
            throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
        }
        TElOneDriveDataStorageV1 Result = FOwner.Storage;
        return Result;
    }
    /// <summary>
    /// Accepts two shapes of data. An object gives the count and the enabled flag and resets the
    /// list to empty, or to null when comments are disabled and the count is zero. An array
    /// rebuilds the list from its entries.
    /// </summary>
    protected internal void Load(TElJsonEntity Data)
    {
        if (Data is TElJsonObject)
        {
            FCount = (int)(((Data as TElJsonObject).GetIntegerValue("comments_count", 0)));
            FEnabled = (Data as TElJsonObject).GetBooleanValue("comments_enabled", false);
            // With no comments and comments disabled, the list is dropped entirely, so item access
            // then reports that comments are not allowed.
            if (!FEnabled && FCount == 0)
            {
                ClearItems();
                object Temp = FItems;
                SBUtils.__Global.FreeAndNil(ref Temp);
                FItems = (SBLists.ArrayList)Temp;
            }
            else
            {
                if (FItems == null)
                {
                    FItems = new SBLists.ArrayList();
                }
                else
                {
                    // An existing list is emptied, not refilled. This leaves FCount greater than
                    // the number of items, so the next GetItem fetches the comments.
                    ClearItems();
                }
            }
        }
        else
        {
            if (Data is TElJsonArray)
            {
                if (FItems == null)
                {
                    FItems = new SBLists.ArrayList();
                }
                else
                {
                    ClearItems();
                }
                // Entries that are not JSON objects are skipped, and an entry whose Load fails is
                // freed and skipped unless the default exception handler asks for a rethrow.
                for (int i = 0; i < (Data as TElJsonArray).Length; i++)
                {
                    TElJsonEntity DataItem = (Data as TElJsonArray)[i];
                    if (DataItem != null && DataItem is TElJsonObject)
                    {
                        TElOneDriveComment Item = new TElOneDriveComment(this);
                        try
                        {
                            Item.Load(DataItem as TElJsonObject);
                            FItems.Add(Item);
                        }
                        catch (Exception E)
                        {
                             if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            {
                                throw;
                            }
                            object Temp = Item;
                            SBUtils.__Global.FreeAndNil(ref Temp);
                            Item = (TElOneDriveComment)Temp;
                        }
                    }
                }
                // The count becomes the number of comments actually loaded. For example, an array
                // of four entries where one is a string and one fails to parse gives a count of 2.
                FCount = FItems.Count;
            }
        }
    }
    /// <summary>
    /// Starts with no list and a zero count, so comments are unavailable until Load or Refresh has
    /// run.
    /// </summary>
    public TElOneDriveComments(TElOneDriveDataStorageObjectV1 AOwner)
    {
        FOwner = AOwner;
        FCount = 0;
        FItems = null;
    }
    public override void Destroy()
    {
        Clear();
        base.Destroy();
    }
    /// <summary>
    /// Posts the message to the owner's comments endpoint and expects status 201. It then builds a
    /// comment from the response, appends it and increments the count. The list must already exist,
    /// created by Load or Assign.
    /// </summary>
    public TElOneDriveComment Add(string Message)
    {
        string Url = "https://apis.live.net/v5.0/" + FOwner.ID + "/comments";
        TElJsonObject Data = new TElJsonObject();
        TElJsonObject ResData;
        try
        {
            Data.SetStringValue("message", Message);
            int ResCode = GetStorage().PerformPost(Url, Data, false, out ResData);
            if (ResCode != 201)
            {
                GetStorage().RaiseServerError(ResCode, ResData);
            }
        }
        finally
        {
            // The request body is freed whether or not the POST succeeded.
            object Temp = Data;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Data = (TElJsonObject)Temp;
        }
        TElOneDriveComment Result = new TElOneDriveComment(this);
        try
        {
            Result.Load(ResData);
            object Temp = ResData;
            SBUtils.__Global.FreeAndNil(ref Temp);
            ResData = (TElJsonObject)Temp;
            FItems.Add(Result);
            FCount++;
        }
        catch (Exception)
        {
            object Temp = Result;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Result = (TElOneDriveComment)Temp;
            Temp = ResData;
            SBUtils.__Global.FreeAndNil(ref Temp);
            ResData = (TElJsonObject)Temp;
            throw;
        }
        return Result;
    }
    /// <summary>
    /// A null source clears this collection. Otherwise the count and enabled flag are copied, and
    /// the source list is mirrored: a null list in the source frees the local list, and a present
    /// list has its comments cloned one by one.
    /// </summary>
    public void Assign(TElOneDriveComments Source)
    {
        if (Source == null)
        {
            Clear();
            return;
        }
        ClearItems();
        FCount = Source.FCount;
        FEnabled = Source.FEnabled;
        if (Source.FItems == null)
        {
            object Temp = FItems;
            SBUtils.__Global.FreeAndNil(ref Temp);
            FItems = (SBLists.ArrayList)Temp;
        }
        else
        {
            if (FItems == null)
            {
                FItems = new SBLists.ArrayList();
            }
            for (int i = 0; i < Source.FItems.Count; i++)
            {
                 FItems.Add((Source.FItems[i] as TElOneDriveComment).Clone());
                (FItems[i] as TElOneDriveComment).FOwner = this;
            }
        }
    }
    /// <summary>
    /// This method clears this object and returns it to its initial state.
    /// </summary>
    public void Clear()
    {
        // Frees every comment and the list, and sets the count to zero. FEnabled is left as it
        // was, and Refresh reads it again afterwards.
        ClearItems();
        object Temp = FItems;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FItems = (SBLists.ArrayList)Temp;
        FCount = 0;
    }
    /// <summary>
    /// Clears everything, then reads the owner object to learn the count and enabled flag. Only
    /// when comments are enabled or the count is not zero does it make a second request for the
    /// comments themselves and load their "data" array.
    /// </summary>
    public void Refresh()
    {
        Clear();
        TElJsonObject ResData;
        GetStorage().PerformGet("https://apis.live.net/v5.0/" + FOwner.ID, false, out ResData);
        try
        {
            Load(ResData);
        }
        finally
        {
            object Temp = ResData;
            SBUtils.__Global.FreeAndNil(ref Temp);
            ResData = (TElJsonObject)Temp;
        }
        // Skipping the second request when comments are disabled and none exist avoids a call
        // whose result would be empty.
        if (FEnabled || FCount > 0)
        {
            GetStorage().PerformGet("https://apis.live.net/v5.0/" + FOwner.ID + "/comments", false, out ResData);
            try
            {
                // A response without a "data" array leaves the list empty while the count stays at
                // the value read in the first step.
                TElJsonEntity JsonItems = ResData.GetValueIfExists("data");
                if (JsonItems != null && JsonItems is TElJsonArray)
                {
                    Load(JsonItems as TElJsonArray);
                }
            }
            finally
            {
                object Temp = ResData;
                SBUtils.__Global.FreeAndNil(ref Temp);
                ResData = (TElJsonObject)Temp;
            }
        }
    }
    /// <summary>
    /// This may be the server-reported number, obtained before the comments themselves have been
    /// downloaded.
    /// </summary>
    public int Count
    {
         get { return FCount; }
        
    }
    public bool Enabled
    {
         get { return FEnabled; }
        
    }
    
	/// <summary>
	/// Reading an item goes through GetItem, so it can trigger network requests and can throw when
	/// comments are unavailable.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Items")]
	public TElOneDriveComment this[int Index]
	{
         get { return GetItem(Index); }
		
	} 

    public TElOneDriveDataStorageObjectV1 Owner
    {
         get { return FOwner; }
        
    }
}

/// <summary>
/// Author of a comment, holding only an ID and a name.
/// </summary>
public class TElOneDriveFriend : SBBaseClasses.TSBDisposableBase
{
    protected internal string FID;
    protected internal string FName;
    /// <summary>
    /// Missing keys become empty strings here, rather than keeping their previous values as the
    /// media classes do.
    /// </summary>
    protected internal void Load(TElJsonObject Data)
    {
        FID = Data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
        FName = Data.GetStringValue("name", SBStrUtils.__Global.EmptyString);
    }
    public TElOneDriveFriend() : base()
    {
        FID = SBStrUtils.__Global.EmptyString;
        FName = SBStrUtils.__Global.EmptyString;
    }
    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FID);
        SBUtils.__Global.ReleaseString(ref FName);
        base.Destroy();
    }
    public void Assign(TElOneDriveFriend Source)
    {
        FID = Source.FID;
        FName = Source.FName;
    }
    /// <summary>
    /// This method clears this object and returns it to its initial state.
    /// </summary>
    public void Clear()
    {
        SBUtils.__Global.SetLength(ref FID, 0);
        SBUtils.__Global.SetLength(ref FName, 0);
    }
    /// <summary>
    /// Builds a separate friend object with the same ID and name; the two can then be freed
    /// independently.
    /// </summary>
    public TElOneDriveFriend Clone()
    {
        TElOneDriveFriend Result = new TElOneDriveFriend();
        Result.FID = FID;
        Result.FName = FName;
        return Result;
    }
    public string ID
    {
         get { return FID; }
        
    }
    public string Name
    {
         get { return FName; }
        
    }
}

/// <summary>
/// A single comment. Its owner is the collection it belongs to, and Delete goes through that owner.
/// </summary>
[SBTypes.PopulateAsyncMethods(true)]
public class TElOneDriveComment : SBBaseClasses.TSBDisposableBase
{
    protected internal DateTime FCreatedTime;
    protected internal TElOneDriveFriend FFrom;
    protected internal string FID;
    protected internal string FMessage;
    protected internal TElOneDriveComments FOwner;
    /// <summary>
    /// The ID is read without a fallback, while the message and creation time fall back to empty.
    /// The author is loaded into the existing friend object only when "from" is a JSON object.
    /// </summary>
    protected internal void Load(TElJsonObject Data)
    {
        FID = Data.GetStringValue("id");
        TElJsonEntity From = Data.GetValueIfExists("from");
        if (From != null && From is TElJsonObject)
        {
            FFrom.Load(From as TElJsonObject);
        }
        FMessage = Data.GetStringValue("message", SBStrUtils.__Global.EmptyString);
        // The parse result is not checked; FCreatedTime takes whatever the out parameter receives.
        __Global.TryOneDriveStrToDateTime(Data.GetStringValue("created_time", SBStrUtils.__Global.EmptyString), out FCreatedTime);
    }
    /// <summary>
    /// Creates and owns the friend object, which Destroy frees.
    /// </summary>
    public TElOneDriveComment(TElOneDriveComments AOwner) : base()
    {
        FOwner = AOwner;
        FCreatedTime = SBUtils.__Global.EmptyDateTime();
        FFrom = new TElOneDriveFriend();
        FID = SBStrUtils.__Global.EmptyString;
        FMessage = SBStrUtils.__Global.EmptyString;
    }
    public override void Destroy()
    {
        object Temp = FFrom;
        SBUtils.__Global.FreeAndNil(ref Temp);
        FFrom = (TElOneDriveFriend)Temp;
        SBUtils.__Global.ReleaseString(ref FID);
        SBUtils.__Global.ReleaseString(ref FMessage);
        base.Destroy();
    }
    /// <summary>
    /// The clone keeps the same owner collection and gets its own copy of the author, so freeing
    /// one comment does not affect the other's author. TElOneDriveComments.Assign repoints the
    /// owner afterwards.
    /// </summary>
    public TElOneDriveComment Clone()
    {
        TElOneDriveComment Result = new TElOneDriveComment(FOwner);
        Result.FCreatedTime = SBUtils.__Global.DateTimeClone(FCreatedTime);
        Result.FFrom = FFrom.Clone();
        Result.FID = FID;
        Result.FMessage = FMessage;
        return Result;
    }
    /// <summary>
    /// The owner collection sends the DELETE and then removes this comment from its list and lowers
    /// the count.
    /// </summary>
    public void Delete()
    {
        FOwner.DeleteItem(this);
    }
    public DateTime CreatedTime
    {
         get { return FCreatedTime; }
        
    }
    public TElOneDriveFriend From
    {
         get { return FFrom; }
        
    }
    public string ID
    {
         get { return FID; }
        
    }
    public string Message
    {
         get { return FMessage; }
        
    }
}

} // namespace
