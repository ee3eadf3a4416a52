/*
 * Wraps drive and drive-item metadata that a OneDrive storage component returns as Microsoft Graph
 * JSON. It does this in two classes, TElOneDriveDrive and TElOneDriveDataStorageObject. Each class
 * fills its fields in Load from a JSON object fetched through its TElOneDriveDataStorage, which
 * carries out every request; these classes only build request bodies and parse replies. A drive's
 * root and special folders are fetched on first access and cached until the drive is destroyed.
 * Property setters, Rename and Move send a request and then reload the object from the returned
 * JSON, so the local fields take their values from the server's reply rather than from the
 * argument passed in.
 */
using System;
using SBStrUtils;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBDumper;
using SBDataStorage;
using SBEncoding;
using SBJSON;
using BASEUTILS = SBUtils.__Global;
using STRUTILS = SBStrUtils.__Global;
using DUMPER = SBDumper.__Global;
using ENCODING = SBEncoding.__Global;

namespace SBOneDriveDataStorage
{
	/// <summary>
	/// Holds one drive's metadata and its lazily loaded folders. Every method that issues a request
	/// reaches the storage through GetStorage, which throws 129043 once FStorage is null.
	/// </summary>
	public class TElOneDriveDrive : TSBDisposableBase
	{
		public class MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass() {
				Instance = new MetaClass();
			}
			protected MetaClass() {
			}
			
			public virtual Type ActualType() {
				return typeof(TElOneDriveDrive);
			}

			public virtual Object @new(TElOneDriveDataStorage AStorage) {
				return new TElOneDriveDrive(AStorage);
			}
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		/// <summary>
		/// Cached folder objects. Each one stays null until its getter first returns a folder, and
		/// Destroy frees all of them together with FRoot.
		/// </summary>
		protected internal TElOneDriveFolder FAppRoot;
		protected internal TElOneDriveFolder FCameraRoll;
		protected internal DateTime FCreated;
		protected internal string FCreatedBy;
		protected internal string FDescription;
		protected internal TElOneDriveFolder FDocuments;
		protected internal string FId;
		protected internal DateTime FLastModified;
		protected internal string FLastModifiedBy;
		protected internal string FName;
		protected internal TElOneDriveFolder FMusic;
		protected internal string FOwner;
		protected internal TElOneDriveFolder FPhotos;
		/// <summary>
		/// Quota figures parsed from the "quota" JSON object. Each stays 0 until a Load finds a
		/// non-empty value for it.
		/// </summary>
		protected internal long FQuotaDeleted;
		protected internal long FQuotaRemaining;
		protected internal TSBOneDriveQuotaState FQuotaState;
		protected internal long FQuotaTotal;
		protected internal long FQuotaUsed;
		protected internal TElOneDriveFolder FRoot;
		protected internal TElOneDriveDataStorage FStorage;
		protected internal TSBOneDriveDriveType FType;
		protected internal string FWebUrl;

		/// <summary>
		/// Resets the descriptive and quota fields before a non-update Load. FId, FType and the
		/// cached folders are left alone, so a reloaded drive keeps its identity and Load's id
		/// check still applies to it.
		/// </summary>
		protected internal void Clear()
		{
			TElOneDriveDrive self = this;
			BASEUTILS.ReleaseString(ref FCreatedBy);
			BASEUTILS.ReleaseString(ref FDescription);
			BASEUTILS.ReleaseString(ref FLastModifiedBy);
			BASEUTILS.ReleaseString(ref FName);
			BASEUTILS.ReleaseString(ref FOwner);
			BASEUTILS.ReleaseString(ref FWebUrl);
			FCreated = BASEUTILS.EmptyDateTime();
			FLastModified = BASEUTILS.EmptyDateTime();
			FQuotaDeleted = 0;
			FQuotaRemaining = 0;
			FQuotaState = TSBOneDriveQuotaState.odqUnknown;
			FQuotaTotal = 0;
			FQuotaUsed = 0;
		}

		/// <summary>
		/// Loads the "approot" special folder on the first call and returns the cached instance
		/// afterwards. On a document-library drive GetSpecialFolder returns null, so the cache
		/// stays empty and each later call asks again, still getting null without sending a
		/// request.
		/// </summary>
		protected internal TElOneDriveFolder GetAppRoot()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			if (FAppRoot == null)
			{
				FAppRoot = self.GetSpecialFolder("approot");
			}
			result = FAppRoot;
			return result;
		}

		/// <summary>
		/// Same lazy, cached pattern as GetAppRoot, applied to the "cameraroll" special folder.
		/// </summary>
		protected internal TElOneDriveFolder GetCameraRoll()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			if (FCameraRoll == null)
			{
				FCameraRoll = self.GetSpecialFolder("cameraroll");
			}
			result = FCameraRoll;
			return result;
		}

		/// <summary>
		/// Same lazy, cached pattern as GetAppRoot, applied to the "documents" special folder.
		/// </summary>
		protected internal TElOneDriveFolder GetDocuments()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			if (FDocuments == null)
			{
				FDocuments = self.GetSpecialFolder("documents");
			}
			result = FDocuments;
			return result;
		}

		/// <summary>
		/// Same lazy, cached pattern as GetAppRoot, applied to the "music" special folder.
		/// </summary>
		protected internal TElOneDriveFolder GetMusic()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			if (FMusic == null)
			{
				FMusic = self.GetSpecialFolder("music");
			}
			result = FMusic;
			return result;
		}

		/// <summary>
		/// Same lazy, cached pattern as GetAppRoot, applied to the "photos" special folder.
		/// </summary>
		protected internal TElOneDriveFolder GetPhotos()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			if (FPhotos == null)
			{
				FPhotos = self.GetSpecialFolder("photos");
			}
			result = FPhotos;
			return result;
		}

		/// <summary>
		/// The root is fetched through DriveGetRoot rather than through GetSpecialFolder, so it is
		/// requested for document-library drives as well.
		/// </summary>
		protected internal TElOneDriveFolder GetRoot()
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			TElJsonObject Info = default(TElJsonObject);
			object _t0;
			if (FRoot == null)
			{
				Info = self.GetStorage().DriveGetRoot(FId);
				// The JSON reply belongs to this method and is freed in finally, whether or not
				// the folder loads.
				try {
					FRoot = new TElOneDriveFolder(FStorage, FId);
					try {
						FRoot.Load(Info, false);
					}
					catch {
						_t0 = FRoot;
						BASEUTILS.FreeAndNil(ref _t0);
						FRoot = (TElOneDriveFolder)(_t0);
						throw;
					}
				}
				finally {
					_t0 = Info;
					BASEUTILS.FreeAndNil(ref _t0);
					Info = (TElJsonObject)(_t0);
				}
			}
			result = FRoot;
			return result;
		}

		/// <summary>
		/// Returns a newly built and loaded folder for SpecialName, or null for document-library
		/// drives, which skip the request entirely. The getters keep the result in their cache
		/// fields, and Destroy frees it from there.
		/// </summary>
		protected internal TElOneDriveFolder GetSpecialFolder(string SpecialName)
		{
			TElOneDriveFolder result = default(TElOneDriveFolder);
			TElOneDriveDrive self = this;
			TElJsonObject Info = default(TElJsonObject);
			object _t0;
			result = null;
			if (FType == TSBOneDriveDriveType.odtDocumentLibrary)
			{
				return result;
			}
			Info = self.GetStorage().DriveGetSpecial(FId, SpecialName);
			try {
				result = new TElOneDriveFolder(FStorage, FId);
				try {
					result.Load(Info, false);
				}
				catch {
					_t0 = result;
					BASEUTILS.FreeAndNil(ref _t0);
					result = (TElOneDriveFolder)(_t0);
					throw;
				}
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
			}
			return result;
		}

		/// <summary>
		/// Single guard used by every request path. Destroy sets FStorage to null, so any later
		/// request throws 129043 rather than dereferencing a missing storage.
		/// </summary>
		protected internal TElOneDriveDataStorage GetStorage()
		{
			TElOneDriveDataStorage result = default(TElOneDriveDataStorage);
			if (FStorage == null)
			{
				throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
			}
			result = FStorage;
			return result;
		}

		/// <summary>
		/// True only when Folder is the very instance held in FRoot or in one of the five
		/// special-folder fields. A null Folder gives false.
		/// </summary>
		protected internal bool IsRetainedlFolder(TElOneDriveFolder Folder)
		{
			bool result = default(bool);
			result = Folder != null && (Folder == FRoot || Folder == FAppRoot || Folder == FCameraRoll || Folder == FDocuments || Folder == FMusic || Folder == FPhotos);
			return result;
		}

		/// <summary>
		/// Fills the fields from a drive JSON object. With Update false the fields covered by Clear
		/// are reset first. Quota, type and date keys that are missing or empty leave their fields
		/// unchanged. String fields are read with their current value passed as the fallback.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			TElOneDriveDrive self = this;
			string TempStr = "";
			TElJsonObject Value = default(TElJsonObject);
			// The raw JSON and the Update flag are traced only when a dumper is installed and its
			// level is not dslNone.
			if (DUMPER.Dumper != null && DUMPER.Dumper.Level != TSBDumperSummaryLevel.dslNone)
			{
				DUMPER.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDrive", "Load", "Data: " + Data.Text);
				DUMPER.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDrive", "Load", "Update: " + BASEUTILS.SBBoolToStr(Update));
			}
			// A missing @odata.context is accepted. Only a context that is present and differs
			// from the drive-entity context is rejected, with error 129069.
			TempStr = Data.GetStringValue("@odata.context", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false && STRUTILS.StringEquals(TempStr, "https://graph.microsoft.com/v1.0/$metadata#drives/$entity", true) == false)
			{
				throw new EElOneDriveDataStorageError(129069, "Invalid context specified for the object: {0} (expected: {1})", TempStr, "https://graph.microsoft.com/v1.0/$metadata#drives/$entity");
			}
			if (Update == false)
			{
				self.Clear();
			}
			// The id is taken from Data only while FId is still empty; after that, every Load must
			// carry the same id or error 129078 is thrown. Clear keeps FId, so the check applies
			// to full reloads too: a drive first loaded with id "A" rejects later data whose id is
			// "B".
			if (STRUTILS.StringIsEmpty(FId))
			{
				FId = Data.GetStringValue("id");
			}
			else
			{
				TempStr = Data.GetStringValue("id", STRUTILS.EmptyString);
				if (STRUTILS.StringEquals(TempStr, FId) == false)
				{
					throw new EElOneDriveDataStorageError(129078, "Invalid object identifier");
				}
			}
			FDescription = Data.GetStringValue("description", FDescription);
			FName = Data.GetStringValue("name", FName);
			// The web URL is stored in URL-decoded form.
			FWebUrl = ENCODING.URLDecode(Data.GetStringValue("webUrl", FWebUrl), false);
			// driveType is parsed only when it is present, and Clear never resets FType. A reply
			// without driveType therefore keeps the type set by an earlier Load.
			TempStr = Data.GetStringValue("driveType", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false)
			{
				__Global.TryStrToDriveType(TempStr, out FType);
			}
			// Quota counters arrive as strings and are converted with TryStrToInt64, each only
			// when present and non-empty. With Update true, a partial quota object leaves the
			// counters it omits as they were.
			Value = Data.GetObjectIfExists("quota");
			if (Value != null)
			{
				TempStr = Value.GetStringValue("state", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					__Global.TryStrToQuotaState(TempStr, out FQuotaState);
				}
				TempStr = Value.GetStringValue("deleted", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					STRUTILS.TryStrToInt64(TempStr, out FQuotaDeleted);
				}
				TempStr = Value.GetStringValue("remaining", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					STRUTILS.TryStrToInt64(TempStr, out FQuotaRemaining);
				}
				TempStr = Value.GetStringValue("total", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					STRUTILS.TryStrToInt64(TempStr, out FQuotaTotal);
				}
				TempStr = Value.GetStringValue("used", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					STRUTILS.TryStrToInt64(TempStr, out FQuotaUsed);
				}
			}
			TempStr = Data.GetStringValue("createdDateTime", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false)
			{
				__Global.TryOneDriveStrToDateTime(TempStr, out FCreated);
			}
			TempStr = Data.GetStringValue("lastModifiedDateTime", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false)
			{
				__Global.TryOneDriveStrToDateTime(TempStr, out FLastModified);
			}
			// createdBy, lastModifiedBy and owner are nested objects, and the display name is read
			// from their "user" sub-object. If either level is missing, the field is left
			// unchanged.
			Value = Data.GetObjectIfExists("createdBy");
			TElJsonObject User = default(TElJsonObject);
			if (Value != null)
			{
				User = Value.GetObjectIfExists("user");
				if (User != null)
				{
					FCreatedBy = User.GetStringValue("displayName", FCreatedBy);
				}
			}
			Value = Data.GetObjectIfExists("lastModifiedBy");
			if (Value != null)
			{
				User = Value.GetObjectIfExists("user");
				if (User != null)
				{
					FLastModifiedBy = User.GetStringValue("displayName", FLastModifiedBy);
				}
			}
			Value = Data.GetObjectIfExists("owner");
			if (Value != null)
			{
				User = Value.GetObjectIfExists("user");
				if (User != null)
				{
					FOwner = User.GetStringValue("displayName", FOwner);
				}
			}
		}

		/// <summary>
		/// Removes Folder from whichever special-folder cache fields hold that same instance; it
		/// does not free the folder here. FRoot is not among the fields checked, and a null Folder
		/// is ignored.
		/// </summary>
		protected internal void RemoveSpecialFolder(TElOneDriveFolder Folder)
		{
			if (Folder == null)
			{
				return;
			}
			if (FAppRoot == Folder)
			{
				FAppRoot = null;
			}
			if (FCameraRoll == Folder)
			{
				FCameraRoll = null;
			}
			if (FDocuments == Folder)
			{
				FDocuments = null;
			}
			if (FMusic == Folder)
			{
				FMusic = null;
			}
			if (FPhotos == Folder)
			{
				FPhotos = null;
			}
		}

		/// <summary>
		/// Starts with empty strings, empty dates and zero quota. FType and the folder caches keep
		/// their default values until Load or a getter fills them.
		/// </summary>
		public TElOneDriveDrive(TElOneDriveDataStorage AStorage) : base()
		{
			FStorage = AStorage;
			FCreatedBy = STRUTILS.EmptyString;
			FCreated = BASEUTILS.EmptyDateTime();
			FDescription = STRUTILS.EmptyString;
			FId = STRUTILS.EmptyString;
			FLastModifiedBy = STRUTILS.EmptyString;
			FLastModified = BASEUTILS.EmptyDateTime();
			FName = STRUTILS.EmptyString;
			FOwner = STRUTILS.EmptyString;
			FQuotaDeleted = 0;
			FQuotaRemaining = 0;
			FQuotaState = TSBOneDriveQuotaState.odqUnknown;
			FQuotaTotal = 0;
			FQuotaUsed = 0;
			FWebUrl = STRUTILS.EmptyString;
		}

		/// <summary>
		/// Frees every cached folder, including instances already handed out through Root and the
		/// special-folder properties, so those references are invalid after this call. FStorage is
		/// cleared before the base Destroy, so later requests fail in GetStorage.
		/// </summary>
		public override void Destroy()
		{
			TElOneDriveDrive self = this;
			object _t0;
			self.Clear();
			BASEUTILS.ReleaseString(ref FId);
			_t0 = FAppRoot;
			BASEUTILS.FreeAndNil(ref _t0);
			FAppRoot = (TElOneDriveFolder)(_t0);
			_t0 = FCameraRoll;
			BASEUTILS.FreeAndNil(ref _t0);
			FCameraRoll = (TElOneDriveFolder)(_t0);
			_t0 = FDocuments;
			BASEUTILS.FreeAndNil(ref _t0);
			FDocuments = (TElOneDriveFolder)(_t0);
			_t0 = FMusic;
			BASEUTILS.FreeAndNil(ref _t0);
			FMusic = (TElOneDriveFolder)(_t0);
			_t0 = FPhotos;
			BASEUTILS.FreeAndNil(ref _t0);
			FPhotos = (TElOneDriveFolder)(_t0);
			_t0 = FRoot;
			BASEUTILS.FreeAndNil(ref _t0);
			FRoot = (TElOneDriveFolder)(_t0);
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Asks the storage for the object, scoping the lookup to this drive's id.
		/// </summary>
		public TElOneDriveDataStorageObject AcquireObject(string ObjectIDorPath)
		{
			TElOneDriveDataStorageObject result = default(TElOneDriveDataStorageObject);
			TElOneDriveDrive self = this;
			result = self.GetStorage().AcquireObject(FId, ObjectIDorPath);
			return result;
		}

		/// <summary>
		/// Fetches the drive again and merges the reply with Update true. Fields absent from the
		/// reply keep their values, and the reply's id must match FId.
		/// </summary>
		public void Refresh()
		{
			TElOneDriveDrive self = this;
			TElJsonObject Info = default(TElJsonObject);
			object _t0;
			Info = self.GetStorage().DriveGet(FId);
			try {
				self.Load(Info, true);
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
			}
		}

		/// <summary>
		/// The first read sends a request and may throw; later reads return the cached folder. On
		/// document-library drives it returns null.
		/// </summary>
		public TElOneDriveFolder AppRoot { get {
			TElOneDriveDrive self = this;
			return self.GetAppRoot();
		} }

		public TElOneDriveFolder CameraRoll { get {
			TElOneDriveDrive self = this;
			return self.GetCameraRoll();
		} }

		public DateTime Created { get {
			return FCreated;
		} }

		public string CreatedBy { get {
			return FCreatedBy;
		} }

		public string Description { get {
			return FDescription;
		} }

		public TElOneDriveFolder Documents { get {
			TElOneDriveDrive self = this;
			return self.GetDocuments();
		} }

		public TSBOneDriveDriveType DriveType { get {
			return FType;
		} }

		public string ID { get {
			return FId;
		} }

		public DateTime LastModified { get {
			return FLastModified;
		} }

		public string LastModifiedBy { get {
			return FLastModifiedBy;
		} }

		public string Name { get {
			return FName;
		} }

		public TElOneDriveFolder Music { get {
			TElOneDriveDrive self = this;
			return self.GetMusic();
		} }

		public string Owner { get {
			return FOwner;
		} }

		public TElOneDriveFolder Photos { get {
			TElOneDriveDrive self = this;
			return self.GetPhotos();
		} }

		/// <summary>
		/// The first read sends a request and may throw; later reads return the cached folder.
		/// </summary>
		public TElOneDriveFolder Root { get {
			TElOneDriveDrive self = this;
			return self.GetRoot();
		} }

		public long QuotaDeleted { get {
			return FQuotaDeleted;
		} }

		public long QuotaRemaining { get {
			return FQuotaRemaining;
		} }

		public TSBOneDriveQuotaState QuotaState { get {
			return FQuotaState;
		} }

		public long QuotaTotal { get {
			return FQuotaTotal;
		} }

		public long QuotaUsed { get {
			return FQuotaUsed;
		} }

		public string WebURL { get {
			return FWebUrl;
		} }
	}
	
	/// <summary>
	/// Represents one drive item, addressed in requests by the pair FDriveId and FId, with all
	/// traffic going through FStorage. Setters, Rename and Move change the item on the server and
	/// then reload it from the reply.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElOneDriveDataStorageObject : TElCustomDataStorageObject
	{
		public class MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass() {
				Instance = new MetaClass();
			}
			protected MetaClass() {
			}
			
			public virtual Type ActualType() {
				return typeof(TElOneDriveDataStorageObject);
			}

			public virtual Object @new(TElOneDriveDataStorage Storage, string DriveID) {
				return new TElOneDriveDataStorageObject(Storage, DriveID);
			}
		}

		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		protected internal DateTime FCreated;
		protected internal string FCreatedBy;
		protected internal DateTime FCreatedOnClient;
		protected internal string FCTag;
		/// <summary>
		/// True when the JSON loaded most recently contained a "deleted" object.
		/// </summary>
		protected internal bool FDeleted;
		protected internal string FDescription;
		/// <summary>
		/// Set by the constructor, or by Load from parentReference.driveId if it is still empty at
		/// that point.
		/// </summary>
		protected internal string FDriveId;
		protected internal string FETag;
		protected internal string FId;
		protected internal DateTime FLastModified;
		protected internal string FLastModifiedBy;
		protected internal DateTime FLastModifiedOnClient;
		protected internal string FParentId;
		protected internal long FSize;
		protected internal TElOneDriveDataStorage FStorage;
		protected internal string FWebUrl;

		/// <summary>
		/// Always throws 129030 with the class names of both objects. Assign relies on this to stop
		/// before it casts Source.
		/// </summary>
		protected internal void AssignError(object Source, object Target)
		{
			throw new EElOneDriveDataStorageError(129030, "Cannot assign a \"%s\" to a \"%s\"", __Global.GetObjectClassName(Source), __Global.GetObjectClassName(Target));
		}

		/// <summary>
		/// Reset used by a non-update Load. FId, FDriveId and FStorage survive it, so the identity
		/// check in Load still applies on reload.
		/// </summary>
		protected internal virtual void Clear()
		{
			FCreated = BASEUTILS.EmptyDateTime();
			BASEUTILS.ReleaseString(ref FCreatedBy);
			FCreatedOnClient = BASEUTILS.EmptyDateTime();
			BASEUTILS.ReleaseString(ref FCTag);
			FDeleted = false;
			BASEUTILS.ReleaseString(ref FDescription);
			BASEUTILS.ReleaseString(ref FETag);
			FLastModified = BASEUTILS.EmptyDateTime();
			BASEUTILS.ReleaseString(ref FLastModifiedBy);
			FLastModifiedOnClient = BASEUTILS.EmptyDateTime();
			BASEUTILS.ReleaseString(ref FParentId);
			FSize = 0;
			BASEUTILS.ReleaseString(ref FWebUrl);
		}

		/// <summary>
		/// Looks the drive up through the storage on every call, with no caching. An empty FDriveId
		/// yields null without a lookup.
		/// </summary>
		protected internal TElOneDriveDrive GetDrive()
		{
			TElOneDriveDrive result = default(TElOneDriveDrive);
			TElOneDriveDataStorageObject self = this;
			if (STRUTILS.StringIsEmpty(FDriveId))
			{
				result = null;
			}
			else
			{
				result = self.GetStorage().FindDrive(FDriveId);
			}
			return result;
		}

		protected internal TElOneDriveDataStorage GetStorage()
		{
			TElOneDriveDataStorage result = default(TElOneDriveDataStorage);
			if (FStorage == null)
			{
				throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
			}
			result = FStorage;
			return result;
		}

		protected internal virtual void Load(TElJsonObject Data, bool Update)
		{
			TElOneDriveDataStorageObject self = this;
			string TempStr = "";
			if (DUMPER.Dumper != null && DUMPER.Dumper.Level != TSBDumperSummaryLevel.dslNone)
			{
				DUMPER.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorageObject", "Load", "Data: " + Data.Text);
				DUMPER.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorageObject", "Load", "Update: " + BASEUTILS.SBBoolToStr(Update));
			}
			if (Update == false)
			{
				self.Clear();
			}
			if (STRUTILS.StringIsEmpty(FId))
			{
				FId = Data.GetStringValue("id");
			}
			else
			{
				TempStr = Data.GetStringValue("id", STRUTILS.EmptyString);
				if (STRUTILS.StringEquals(TempStr, FId) == false)
				{
					throw new EElOneDriveDataStorageError(129078, "Invalid object identifier");
				}
			}
			FCTag = Data.GetStringValue("cTag", FCTag);
			FETag = Data.GetStringValue("eTag", FETag);
			FDescription = Data.GetStringValue("description", FDescription);
			FName = Data.GetStringValue("name", FName);
			// Size is read as an integer, with the current size passed as the fallback.
			FSize = Data.GetIntegerValue("size", FSize);
			FWebUrl = ENCODING.URLDecode(Data.GetStringValue("webUrl", FWebUrl), false);
			TempStr = Data.GetStringValue("createdDateTime", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false)
			{
				__Global.TryOneDriveStrToDateTime(TempStr, out FCreated);
			}
			TempStr = Data.GetStringValue("lastModifiedDateTime", STRUTILS.EmptyString);
			if (STRUTILS.StringIsEmpty(TempStr) == false)
			{
				__Global.TryOneDriveStrToDateTime(TempStr, out FLastModified);
			}
			TElJsonObject Value = Data.GetObjectIfExists("createdBy");
			TElJsonObject User = default(TElJsonObject);
			if (Value != null)
			{
				User = Value.GetObjectIfExists("user");
				if (User != null)
				{
					FCreatedBy = User.GetStringValue("displayName", FCreatedBy);
				}
			}
			Value = Data.GetObjectIfExists("lastModifiedBy");
			if (Value != null)
			{
				User = Value.GetObjectIfExists("user");
				if (User != null)
				{
					FLastModifiedBy = User.GetStringValue("displayName", FLastModifiedBy);
				}
			}
			// When parentReference is present, FParentId is replaced and becomes empty if no id is
			// given. FDriveId is filled from driveId only if the constructor left it empty.
			Value = Data.GetObjectIfExists("parentReference");
			if (Value != null)
			{
				FParentId = Value.GetStringValue("id", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(FDriveId))
				{
					FDriveId = Value.GetStringValue("driveId", STRUTILS.EmptyString);
				}
			}
			// fileSystemInfo carries the client-side timestamps, which are kept apart from the
			// service timestamps read above.
			Value = Data.GetObjectIfExists("fileSystemInfo");
			if (Value != null)
			{
				TempStr = Value.GetStringValue("createdDateTime", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					__Global.TryOneDriveStrToDateTime(TempStr, out FCreatedOnClient);
				}
				TempStr = Value.GetStringValue("lastModifiedDateTime", STRUTILS.EmptyString);
				if (STRUTILS.StringIsEmpty(TempStr) == false)
				{
					__Global.TryOneDriveStrToDateTime(TempStr, out FLastModifiedOnClient);
				}
			}
			// FDeleted is recomputed on every Load, including updates. It is true only while the
			// current Data has a "deleted" object, so a reply without one sets it back to false.
			Value = Data.GetObjectIfExists("deleted");
			FDeleted = Value != null;
		}

		/// <summary>
		/// Sends {"fileSystemInfo":{"createdDateTime":&lt;ISO 8601 text&gt;}} as an item update and
		/// merges the reply. CreatedOnClient afterwards holds what the server returned, not Value
		/// itself.
		/// </summary>
		protected internal void SetCreatedOnClient(DateTime Value)
		{
			TElOneDriveDataStorageObject self = this;
			TElJsonObject FileSystemInfoJSON = new TElJsonObject();
			TElJsonObject Info = null;
			TElJsonObject Data = default(TElJsonObject);
			object _t0;
			try {
				Data = new TElJsonObject();
				// Data is attached to the outer object here and is not freed separately; finally
				// releases only the request root and the reply.
				FileSystemInfoJSON["fileSystemInfo"] = Data;
				Data.SetStringValue("createdDateTime", BASEUTILS.DateTimeToISO8601Time(Value, false));
				Info = self.GetStorage().DriveItemUpdate(FDriveId, FId, FileSystemInfoJSON);
				self.Load(Info, true);
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
				_t0 = FileSystemInfoJSON;
				BASEUTILS.FreeAndNil(ref _t0);
				FileSystemInfoJSON = (TElJsonObject)(_t0);
			}
		}

		/// <summary>
		/// Sends a single-key body {"description": Value} and merges the server's reply into this
		/// object.
		/// </summary>
		protected internal void SetDescription(string Value)
		{
			TElOneDriveDataStorageObject self = this;
			TElJsonObject Data = new TElJsonObject();
			TElJsonObject Info = null;
			object _t0;
			try {
				Data.SetStringValue("description", Value);
				Info = self.GetStorage().DriveItemUpdate(FDriveId, FId, Data);
				self.Load(Info, true);
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
				_t0 = Data;
				BASEUTILS.FreeAndNil(ref _t0);
				Data = (TElJsonObject)(_t0);
			}
		}

		/// <summary>
		/// Same request shape and reload as SetCreatedOnClient, but for lastModifiedDateTime.
		/// </summary>
		protected internal void SetLastModifiedOnClient(DateTime Value)
		{
			TElOneDriveDataStorageObject self = this;
			TElJsonObject FileSystemInfoJSON = new TElJsonObject();
			TElJsonObject Info = null;
			TElJsonObject Data = default(TElJsonObject);
			object _t0;
			try {
				Data = new TElJsonObject();
				FileSystemInfoJSON["fileSystemInfo"] = Data;
				Data.SetStringValue("lastModifiedDateTime", BASEUTILS.DateTimeToISO8601Time(Value, false));
				Info = self.GetStorage().DriveItemUpdate(FDriveId, FId, FileSystemInfoJSON);
				self.Load(Info, true);
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
				_t0 = FileSystemInfoJSON;
				BASEUTILS.FreeAndNil(ref _t0);
				FileSystemInfoJSON = (TElJsonObject)(_t0);
			}
		}

		/// <summary>
		/// DriveID fixes the drive that every request targets. FId is not set here, so the first
		/// Load adopts the id from its data.
		/// </summary>
		public TElOneDriveDataStorageObject(TElOneDriveDataStorage Storage, string DriveID) : base()
		{
			FDriveId = DriveID;
			FStorage = Storage;
			FCreated = BASEUTILS.EmptyDateTime();
			FCreatedBy = STRUTILS.EmptyString;
			FCreatedOnClient = BASEUTILS.EmptyDateTime();
			FCTag = STRUTILS.EmptyString;
			FDeleted = false;
			FDescription = STRUTILS.EmptyString;
			FETag = STRUTILS.EmptyString;
			FLastModified = BASEUTILS.EmptyDateTime();
			FLastModifiedBy = STRUTILS.EmptyString;
			FLastModifiedOnClient = BASEUTILS.EmptyDateTime();
			FSize = 0;
			FWebUrl = STRUTILS.EmptyString;
		}

		/// <summary>
		/// Clears the fields, releases both identifiers and drops the storage reference, so any
		/// later request throws 129043.
		/// </summary>
		public override void Destroy()
		{
			TElOneDriveDataStorageObject self = this;
			self.Clear();
			BASEUTILS.ReleaseString(ref FId);
			BASEUTILS.ReleaseString(ref FDriveId);
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Source must be a TElOneDriveDataStorageObject; otherwise AssignError throws before any
		/// field is copied. The base class copies its own fields first. Dates go through
		/// DateTimeClone, and the string fields take the source's values.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			TElOneDriveDataStorageObject self = this;
			if (!(Source is TElOneDriveDataStorageObject)) {
				self.AssignError(Source, this);
			}
			base.Assign(Source);
			FCreated = BASEUTILS.DateTimeClone(((TElOneDriveDataStorageObject)(Source)).FCreated);
			FCreatedBy = ((TElOneDriveDataStorageObject)(Source)).FCreatedBy;
			FCreatedOnClient = BASEUTILS.DateTimeClone(((TElOneDriveDataStorageObject)(Source)).FCreatedOnClient);
			FCTag = ((TElOneDriveDataStorageObject)(Source)).FCTag;
			FDeleted = ((TElOneDriveDataStorageObject)(Source)).FDeleted;
			FDescription = ((TElOneDriveDataStorageObject)(Source)).FDescription;
			FDriveId = ((TElOneDriveDataStorageObject)(Source)).FDriveId;
			FETag = ((TElOneDriveDataStorageObject)(Source)).FETag;
			FId = ((TElOneDriveDataStorageObject)(Source)).FId;
			FLastModified = BASEUTILS.DateTimeClone(((TElOneDriveDataStorageObject)(Source)).FLastModified);
			FLastModifiedBy = ((TElOneDriveDataStorageObject)(Source)).FLastModifiedBy;
			FLastModifiedOnClient = BASEUTILS.DateTimeClone(((TElOneDriveDataStorageObject)(Source)).FLastModifiedOnClient);
			FParentId = ((TElOneDriveDataStorageObject)(Source)).FParentId;
			FSize = ((TElOneDriveDataStorageObject)(Source)).FSize;
			FWebUrl = ((TElOneDriveDataStorageObject)(Source)).FWebUrl;
		}

		/// <summary>
		/// The copy shares storage and drive id with this object and takes every field, FId
		/// included, through Assign.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result = default(TElCustomDataStorageObject);
			result = new TElOneDriveDataStorageObject(FStorage, FDriveId);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// Passes a null destination. Both two-field overloads end in the three-argument Copy,
		/// which hands the work to the storage's CopyObject.
		/// </summary>
		public void Copy(string NewName)
		{
			TElOneDriveDataStorageObject self = this;
			self.Copy(null, NewName);
		}

		/// <summary>
		/// Passes an empty new name to the three-argument Copy.
		/// </summary>
		public void Copy(TElOneDriveFolder Destination)
		{
			TElOneDriveDataStorageObject self = this;
			self.Copy(Destination, STRUTILS.EmptyString);
		}

		public void Copy(TElOneDriveFolder Destination, string NewName)
		{
			TElOneDriveDataStorageObject self = this;
			self.GetStorage().CopyObject(this, Destination, NewName);
		}

		/// <summary>
		/// The storage receives a local variable by ref, so anything it assigns to that variable
		/// leaves the caller's own reference unchanged.
		/// </summary>
		public void Delete()
		{
			TElOneDriveDataStorageObject self = this;
			TElCustomDataStorageObject Object = this;
			self.GetStorage().DeleteObject(ref Object);
		}

		/// <summary>
		/// Throws 129030 when Destination is null. Otherwise it moves the item to Destination's
		/// drive and id with an empty name argument, then loads the reply with Update false. That
		/// resets the fields fully while still requiring the reply's id to equal FId.
		/// </summary>
		public void Move(TElOneDriveFolder Destination)
		{
			TElOneDriveDataStorageObject self = this;
			if (Destination == null)
			{
				throw new EElOneDriveDataStorageError(129030, "Bad parameters");
			}
			TElJsonObject Info = self.GetStorage().DriveItemMove(FDriveId, FId, Destination.DriveID, Destination.ID, STRUTILS.EmptyString);
			try {
				self.Load(Info, false);
			}
			finally {
				object _t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
			}
		}

		/// <summary>
		/// Hands the reload to the storage's RefreshObject, unlike the drive's Refresh, which
		/// parses the reply itself.
		/// </summary>
		public void Refresh()
		{
			TElOneDriveDataStorageObject self = this;
			self.GetStorage().RefreshObject(this);
		}

		/// <summary>
		/// Same local-ref pattern as Delete: the storage may reassign the local, not the caller's
		/// reference.
		/// </summary>
		public void Release()
		{
			TElOneDriveDataStorageObject self = this;
			TElCustomDataStorageObject Object = this;
			self.GetStorage().ReleaseObject(ref Object);
		}

		/// <summary>
		/// Sends {"name": NewName} and merges the reply, so the stored name comes from the server's
		/// response.
		/// </summary>
		public void Rename(string NewName)
		{
			TElOneDriveDataStorageObject self = this;
			TElJsonObject Data = new TElJsonObject();
			TElJsonObject Info = null;
			object _t0;
			try {
				Data.SetStringValue("name", NewName);
				Info = self.GetStorage().DriveItemUpdate(FDriveId, FId, Data);
				self.Load(Info, true);
			}
			finally {
				_t0 = Info;
				BASEUTILS.FreeAndNil(ref _t0);
				Info = (TElJsonObject)(_t0);
				_t0 = Data;
				BASEUTILS.FreeAndNil(ref _t0);
				Data = (TElJsonObject)(_t0);
			}
		}

		public DateTime Created { get {
			return FCreated;
		} }

		public string CreatedBy { get {
			return FCreatedBy;
		} }

		/// <summary>
		/// The setter sends an update request and may throw; the getter only returns the last
		/// loaded value.
		/// </summary>
		public DateTime CreatedOnClient { get {
			return FCreatedOnClient;
		} set {
			TElOneDriveDataStorageObject self = this;
			self.SetCreatedOnClient(value);
		} }

		public string CTag { get {
			return FCTag;
		} }

		public string Description { get {
			return FDescription;
		} set {
			TElOneDriveDataStorageObject self = this;
			self.SetDescription(value);
		} }

		/// <summary>
		/// Each read performs a storage lookup through GetDrive.
		/// </summary>
		public TElOneDriveDrive Drive { get {
			TElOneDriveDataStorageObject self = this;
			return self.GetDrive();
		} }

		public string DriveID { get {
			return FDriveId;
		} }

		public string ETag { get {
			return FETag;
		} }

		public string ID { get {
			return FId;
		} }

		public DateTime LastModified { get {
			return FLastModified;
		} }

		public string LastModifiedBy { get {
			return FLastModifiedBy;
		} }

		public DateTime LastModifiedOnClient { get {
			return FLastModifiedOnClient;
		} set {
			TElOneDriveDataStorageObject self = this;
			self.SetLastModifiedOnClient(value);
		} }

		public string ParentID { get {
			return FParentId;
		} }

		public long Size { get {
			return FSize;
		} }

		public string WebURL { get {
			return FWebUrl;
		} }
	}
}
