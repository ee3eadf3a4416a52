/*
 * Defines the OneDrive folder and file objects, the parameter holders for drive operations, and
 * the OneDrive error types. Folder and file objects hold state parsed from JSON drive items by
 * Load. Every network action, such as create, list, read, write or cancel upload, goes to the
 * owning storage returned by GetStorage, with the object passing itself as the target. Each object
 * and parameter class exposes a singleton MetaClass whose @new builds an instance of the matching
 * type, so code holding only a metaclass can create the right subclass. Clone pairs the
 * constructor with Assign, which copies the base state first and then the subclass fields.
 */
namespace SBOneDriveDataStorage
{
using System;
using System.IO;

using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBJSON;
using SBDataStorage;



/// <summary>
/// A folder in a drive. Its child count and its root and special flags are set only by the
/// constructor, Load and Assign, and are exposed read-only.
/// </summary>
[PopulateAsyncMethods(true)]
public class TElOneDriveFolder : TElOneDriveDataStorageObject
{
    /// <summary>
    /// Starts at 0 in the constructor and changes only when a loaded item has a "folder" object, or
    /// through Assign.
    /// </summary>
    protected internal int FChildCount;
    protected internal bool FRoot;
    protected internal bool FSpecial;

    /// <summary>
    /// Loads the base fields first, then derives the folder flags from the same JSON item. FRoot
    /// and FSpecial depend only on whether the "root" and "specialFolder" objects exist, not on
    /// their contents. For example, an item with "root": {} sets FRoot to true, and an item without
    /// that key resets it to false even on an update. The Update flag is only forwarded to the
    /// base.
    /// </summary>
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);

        FRoot = Data.GetObjectIfExists("root") != null;
        FSpecial = Data.GetObjectIfExists("specialFolder") != null;
        
        // When the item has no "folder" object, FChildCount keeps whatever value it had before
        // this call.
        TElJsonObject Folder = Data.GetObjectIfExists("folder");
        if (Folder != null)
        {
            // childCount is read as a string with an empty default and parsed by TryStrToInt,
            // whose success result is ignored. The field ends up with whatever value TryStrToInt
            // writes to its out parameter.
            string S = Folder.GetStringValue("childCount", SBStrUtils.__Global.EmptyString);
            SBStrUtils.__Global.TryStrToInt(S, out FChildCount);
        }    
    }

    public TElOneDriveFolder(TElOneDriveDataStorage Storage, string DriveID)
        : base(Storage, DriveID)
    {
        FChildCount = 0;
        FRoot = false;
        FSpecial = false;
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    /// <summary>
    /// The lookup is done by the storage, with this folder given as the parent of the named child.
    /// </summary>
    public TElOneDriveDataStorageObject AcquireObject(string Name)
    {
        TElOneDriveDataStorageObject result =  this.GetStorage().AcquireObject(this, Name);
        return result;
    }

	/// <summary>
	/// A type mismatch is handed to AssignError before anything is copied. Base state is copied
	/// before the three folder-only fields.
	/// </summary>
	public override void Assign(TElCustomDataStorageObject Source) {
	    if (!(Source is TElOneDriveFolder))
        {
            this.AssignError(Source, this);
	    }
	    
        base.Assign (Source);
        FChildCount = (Source as TElOneDriveFolder).FChildCount;
        FRoot = (Source as TElOneDriveFolder).FRoot;
        FSpecial = (Source as TElOneDriveFolder).FSpecial;
	}

    /// <summary>
    /// Builds a folder on the same storage and drive, then relies on Assign to copy everything
    /// else. A new folder field that Assign does not copy will not survive cloning.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
    {
        TElCustomDataStorageObject Result = new TElOneDriveFolder(FStorage, FDriveId);
        Result.Assign(this);
        return Result;
    }
    
    
    public TElOneDriveFolder CreateFolder(string Name)
    {
        // Uses an empty description.
        TElOneDriveFolder result = this.CreateFolder(Name, SBStrUtils.__Global.EmptyString);
        return result;
    }

    /// <summary>
    /// Asks the storage to create a child item under this folder's drive and FId, then wraps the
    /// returned JSON in a new folder through Load with Update false.
    /// </summary>
    public TElOneDriveFolder CreateFolder(string Name, string Description)
    {
        TElJsonObject Obj = this.GetStorage().DriveItemCreate(FDriveId, FId, Name, Description);
        TElOneDriveFolder result = null;
        
        try
        {
            result = new TElOneDriveFolder(FStorage, FDriveId);
            result.Load(Obj, false);
        }
        catch (Exception)
        {
            // On a load failure the half-built folder is freed before the exception propagates, so
            // the caller receives nothing to clean up.
            object Tmp = result;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            throw;
        }
        finally
        {
            // The JSON response is freed on both the success and failure paths. Only the folder
            // built from it outlives this call.
            object Tmp = Obj;
            SBUtils.__Global.FreeAndNil(ref Tmp);
        }

        return result;            
    }

    public TElOneDriveFile CreateObject(string Name)
    {
        // Passes a null security handler to the two-argument overload.
        TElOneDriveFile result = this.CreateObject(Name, null);

        return result;
    }

    public TElOneDriveFile CreateObject(string Name, TElCustomDataStorageSecurityHandler Handler)
    {
        // Creation is done by the storage, with this folder as the parent.
        TElOneDriveFile result = this.GetStorage().CreateObject(this, Name, Handler);
        return result;
    }
    
    /// <summary>
    /// Both listing methods fill the caller's list through the storage, with this folder as the
    /// parent. ListFolders uses the storage's folder-only listing instead of ListAll.
    /// </summary>
    public void List(TElDataStorageObjectList Objects)
    {
        this.GetStorage().ListAll(this, Objects);
    }

    public void ListFolders(TElDataStorageObjectList Objects)
    {
        this.GetStorage().ListFolders(this, Objects);
    }

    public int ChildCount { get { return FChildCount; } }
    
    public bool Root { get { return FRoot; } }
    
    public bool Special { get { return FSpecial; } }

    public override TElOneDriveDataStorageObject.MetaClass GetMetaClass() { return MetaClass.Instance; }
    
    new public class MetaClass : SBOneDriveDataStorage.TElOneDriveDataStorageObject.MetaClass
    {
	    public static readonly MetaClass Instance;

        static MetaClass()
        {
	        Instance = new MetaClass();
	    }
	    
        protected MetaClass()
        { }

        override public Type ActualType() { return typeof(TElOneDriveFolder); }

        override public object @new(TElOneDriveDataStorage Storage, string DriveID)
        {
            return new TElOneDriveFolder(Storage, DriveID);
        }
    }
}

/// <summary>
/// Base holder for the drive and object IDs passed into storage operations. Subclasses add
/// per-operation values, and the parameterless constructor sets both IDs to empty strings.
/// </summary>
internal class TElOneDriveOperationParams : TSBDisposableBase 
{
    private string FDriveId;
    private string FObjectId;
    
    public TElOneDriveOperationParams(string ADriveId, string AObjectId)
        : base()
    {
        FDriveId = ADriveId;
        FObjectId = AObjectId;
    }
    
    public TElOneDriveOperationParams()
        : base()
    {
        FDriveId = "";
        FObjectId = "";
    }

    public override void Destroy() 
    {      
        // The ID strings are released before the base teardown runs.
        SBUtils.__Global.ReleaseString(ref FDriveId);
        SBUtils.__Global.ReleaseString(ref FObjectId);
        
        base.Destroy();
    }

    public string DriveID { get { return FDriveId; } }
    
    public string ObjectID { get { return FObjectId; } }

    public virtual TElOneDriveOperationParams.MetaClass GetMetaClass() { return TElOneDriveOperationParams.MetaClass.Instance; }
    
    public class MetaClass {
        
        public static readonly TElOneDriveOperationParams.MetaClass Instance;
        
        static MetaClass() {
            Instance = new TElOneDriveOperationParams.MetaClass();
        }

        protected MetaClass()
        { }

        public virtual Type ActualType() { return typeof(TElOneDriveOperationParams); }

        public virtual object @new(string ADriveId, string AObjectId)
        {
            return new TElOneDriveOperationParams(ADriveId, AObjectId);
        }
        
        public object @new()
        {
            return new TElOneDriveOperationParams();
        }
    }
}

/// <summary>
/// A file item. Its download URL comes from Load, while the upload session URL is only initialized
/// and cleared in this class.
/// </summary>
[PopulateAsyncMethods(true)]
public class TElOneDriveFile : TElOneDriveDataStorageObject
{
    protected internal string FDownloadUrl;
    protected internal string FUploadSessionUrl;
    
    /// <summary>
    /// Resets both URL strings after the base state is cleared.
    /// </summary>
    protected internal override void Clear()
    {
        base.Clear();
        
        SBUtils.__Global.ReleaseString(ref FDownloadUrl);
        SBUtils.__Global.ReleaseString(ref FUploadSessionUrl);
    }
    
    protected internal override void Load(TElJsonObject Data, bool Update)
    {
        base.Load(Data, Update);
        // The empty default replaces any earlier value on each load, so an item without the
        // annotation leaves FDownloadUrl empty.
        FDownloadUrl = Data.GetStringValue("@microsoft.graph.downloadUrl", SBStrUtils.__Global.EmptyString);
    }

    public TElOneDriveFile(TElOneDriveDataStorage Storage, string DriveID)
        : base(Storage, DriveID)
    {
        FDownloadUrl = SBStrUtils.__Global.EmptyString;
        FUploadSessionUrl = SBStrUtils.__Global.EmptyString;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FDownloadUrl);
        SBUtils.__Global.ReleaseString(ref FUploadSessionUrl);
        
        base.Destroy();
    }

	/// <summary>
	/// A type mismatch is handed to AssignError first. Base state is copied, then the download URL.
	/// </summary>
	public override void Assign(TElCustomDataStorageObject Source) {
	    if (!(Source is TElOneDriveFile))
        {
            this.AssignError(Source, this);
	    }
	    
        base.Assign (Source);
        FDownloadUrl = (Source as TElOneDriveFile).FDownloadUrl;
	}
    
    /// <summary>
    /// Cancels an upload session.
    /// </summary>
    public void CancelUpload()
    {
        this.GetStorage().CancelUpload(this);
    }

    /// <summary>
    /// Same pattern as the folder: a new file on the same storage and drive, filled in by Assign.
    /// </summary>
    public override TElCustomDataStorageObject Clone()
    {
        TElCustomDataStorageObject Result = new TElOneDriveFile(FStorage, FDriveId);
        Result.Assign(this);
        return Result;
    }

    /// <summary>
    /// Reading and writing move content between the caller's stream and this file through the
    /// storage.
    /// </summary>
    public void Read(Stream Stream)
    {
        this.GetStorage().ReadObject(this, Stream);
    }

    public void Write(Stream Data)
    {
        // Writes with a null security handler.
        this.Write(Data, null);
    }

    public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
    {
        this.GetStorage().WriteObject(this, Data, Handler);
    }

    public override TElOneDriveDataStorageObject.MetaClass GetMetaClass() { return MetaClass.Instance; }
    
    new public class MetaClass : SBOneDriveDataStorage.TElOneDriveDataStorageObject.MetaClass
    {
	    public static readonly MetaClass Instance;

        static MetaClass()
        {
	        Instance = new MetaClass();
	    }
	    
        protected MetaClass()
        { }

        override public Type ActualType() { return typeof(TElOneDriveFile); }

        override public object @new(TElOneDriveDataStorage Storage, string DriveID)
        {
            return new TElOneDriveFile(Storage, DriveID);
        }
    }
}
public partial class EElOneDriveServerError : ESecureBlackboxError
{
    /// <summary>
    /// Backing fields for the read-only Code and Description properties. They are protected, so
    /// only this class and its subclasses can set them.
    /// </summary>
    protected string FCode;
    protected string FDescription;
    
    /// <summary>
    /// Chains to another constructor with 0 as the supplementary error code.
    /// </summary>
    public EElOneDriveServerError(int AErrorCode, TElJsonObject AError)
        : this(AErrorCode, 0, AError)
    {}

    /// <summary>
    /// Passes the codes, the format string and both parameters straight to the base error.
    /// </summary>
    public EElOneDriveServerError(int AErrorCode, int ASupplErrorCode,
        string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {}
    
    public string Code { get { return FCode; } }
    
    public string Description { get { return FDescription; } }
}

/// <summary>
/// Every constructor forwards its arguments unchanged to the matching EElDataStorageError
/// constructor. The overloads differ only in the count and types of their format parameters.
/// </summary>
public class EElOneDriveDataStorageError : EElDataStorageError
{
	public EElOneDriveDataStorageError(string AMessage) : base(AMessage) { }
	
	public EElOneDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

	public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

    public EElOneDriveDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

    public EElOneDriveDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
    base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    { }

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat,
        string Param1) : base(AErrorCode, AMessageFormat, Param1)
    { }
    
    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat,
        int Param1) : base(AErrorCode, AMessageFormat, Param1)
    { }
    
    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1,
        int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1,
        string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1,
        int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1,
        string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1,
        int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1,
        int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1,
        int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
        string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {}
    
    public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat,
        int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
        int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
        string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {}

    public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
        string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {}
}

/// <summary>
/// Parameters for a copy. NewName is an empty string when the two-argument constructor is used.
/// </summary>
internal class TElOneDriveCopyParams : TElOneDriveOperationParams
{
    private string FNewName;
    
    public TElOneDriveCopyParams(string ADriveId, string AObjectId)
        : base(ADriveId, AObjectId)
    {
        FNewName = SBStrUtils.__Global.EmptyString;
    }
 
    public TElOneDriveCopyParams(string ADriveId, string AObjectId, string ANewName)
        : base(ADriveId, AObjectId)
    {
        FNewName = ANewName;
    }

    public override void Destroy() 
    {
        SBUtils.__Global.ReleaseString(ref FNewName);
        
        base.Destroy();
    }
    
    public string NewName { get { return FNewName; } }

    public override TElOneDriveOperationParams.MetaClass GetMetaClass() { return TElOneDriveCopyParams.MetaClass.Instance; }
    
    new public class MetaClass : SBOneDriveDataStorage.TElOneDriveOperationParams.MetaClass
    {
        public static readonly TElOneDriveCopyParams.MetaClass Instance;
        
        static MetaClass() {
            Instance = new TElOneDriveCopyParams.MetaClass();
        }

        protected MetaClass()
        { }

        override public Type ActualType() { return typeof(TElOneDriveCopyParams); }

        override public object @new(string ADriveId, string AObjectId)
        {
            return new TElOneDriveCopyParams(ADriveId, AObjectId);
        }
        
        public object @new(string ADriveId, string AObjectId, string ANewName)
        {
            return new TElOneDriveCopyParams(ADriveId, AObjectId, ANewName);
        }
    }
}

/// <summary>
/// Parameters for creating a file. They carry the target name and whether a created object is
/// expected. CreatedObject is writable, so the object produced by the operation can be passed back
/// through the same params instance.
/// </summary>
internal class TElOneDriveCreateParams : TElOneDriveOperationParams
{
    private TElOneDriveFile FCreatedObject;
    private string FName;
    private bool FObjectExpected;
    
    public TElOneDriveCreateParams(string ADriveId, string AObjectId, string AName, bool AObjectExpected)
        : base(ADriveId, AObjectId)
    {
        FCreatedObject = null;
        FName = AName;
        FObjectExpected = AObjectExpected;
    }

    public override void Destroy() 
    {
        SBUtils.__Global.ReleaseString(ref FName);
        // Drops the reference to the created file without freeing it, so the file's lifetime is
        // not tied to these params.
        FCreatedObject = null;
        
        base.Destroy();
    }

    public TElOneDriveFile CreatedObject 
    {
        get { return FCreatedObject; }
        set { FCreatedObject = value; }
    }
    
    public string Name { get { return FName; } }
    
    public bool ObjectExpected { get { return FObjectExpected; } }

    public override TElOneDriveOperationParams.MetaClass GetMetaClass() { return TElOneDriveCreateParams.MetaClass.Instance; }
    
    new public class MetaClass : SBOneDriveDataStorage.TElOneDriveOperationParams.MetaClass
    {
        public static readonly TElOneDriveCreateParams.MetaClass Instance;
        
        static MetaClass() {
            Instance = new TElOneDriveCreateParams.MetaClass();
        }

        protected MetaClass()
        { }

        override public Type ActualType() { return typeof(TElOneDriveCreateParams); }

        public object @new(string ADriveId, string AObjectId, string AName, bool AObjectExpected)
        {
            return new TElOneDriveCreateParams(ADriveId, AObjectId, AName, AObjectExpected);
        }
    }
}

/// <summary>
/// Parameters for a listing. The filter is an empty string unless the three-argument constructor
/// supplies one.
/// </summary>
internal class TElOneDriveListParams : TElOneDriveOperationParams
{
    private string FFilter;

    public TElOneDriveListParams(string ADriveId, string AObjectId)
        : base(ADriveId, AObjectId)
    {
        FFilter = SBStrUtils.__Global.EmptyString;
    }

    public TElOneDriveListParams(string ADriveId, string AObjectId, string AFilter)
        : base(ADriveId, AObjectId)
    {
        FFilter = AFilter;
    }

    public override void Destroy() 
    {
        SBUtils.__Global.ReleaseString(ref FFilter);

        base.Destroy();
    }
    
    public string Filter
    {
        get { return FFilter; }
    }

	public override TElOneDriveOperationParams.MetaClass GetMetaClass() { return TElOneDriveListParams.MetaClass.Instance; }
    
    new public class MetaClass : SBOneDriveDataStorage.TElOneDriveOperationParams.MetaClass
    {
        public static readonly TElOneDriveListParams.MetaClass Instance;
        
        static MetaClass() {
            Instance = new TElOneDriveListParams.MetaClass();
        }
        
        protected MetaClass()
        { }

        override public Type ActualType() { return typeof(TElOneDriveListParams); }

        /// <summary>
        /// Overrides the base factory so a two-ID call on this metaclass yields list params with an
        /// empty filter.
        /// </summary>
        override public object @new(string ADriveId, string AObjectId)
        {
            return new TElOneDriveListParams(ADriveId, AObjectId);
        }

        public object @new(string ADriveId, string AObjectId, string AFilter)
        {
            return new TElOneDriveListParams(ADriveId, AObjectId, AFilter);
        }
    }
}
}
