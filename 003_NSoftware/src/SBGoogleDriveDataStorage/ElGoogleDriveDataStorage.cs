/*
 * Provides Google Drive storage pieces: name-existence checks and settings on the storage class, a
 * lazily loaded collection of team drives, an error type, and a folder object. Each ObjectExists
 * builds a temporary listing through the storage's List and scans it for a matching name. The
 * team-drive collection treats a null FList as "not loaded". Its Count, indexer and Add call
 * Refresh, which pages through TeamDriveList responses and parses each one with Load into owned
 * TElGoogleDriveTeamDrive items. The folder class forwards creation and listing to its owning
 * storage, passing itself as parent and its team drive id.
 */
using System;

namespace SBGoogleDriveDataStorage
{

	using TElDataStorageObjectList = SBDataStorage.TElDataStorageObjectList;
	using TElCustomDataStorageObject = SBDataStorage.TElCustomDataStorageObject;
	using TElCustomDataStorageSecurityHandler = SBDataStorage.TElCustomDataStorageSecurityHandler;
	using TElCustomDataStorage = SBDataStorage.TElCustomDataStorage;
	using TElJsonObject = SBJSON.TElJsonObject;
	using TElJsonArray = SBJSON.TElJsonArray;
	
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Lists every child of Parent into a temporary list, then stops at the first item whose
		/// Name matches ObjectName through StringEquals. An empty listing returns false, and
		/// duplicate names change nothing. The finally block frees the list even when List throws,
		/// and the exception still reaches the caller.
		/// </summary>
		public bool ObjectExists(TElGoogleDriveFolder Parent, string ObjectName, bool IncludeTeamDriveItems, string TeamDriveId)
		{
			int I;
			TElDataStorageObjectList V1;
			bool result = false;
			V1 = new TElDataStorageObjectList();
			try
			{
				this.List(Parent, IncludeTeamDriveItems, TeamDriveId, V1);
				for (I = 0; I <= V1.Count - 1; I++)
				{
					if (SBStrUtils.__Global.StringEquals(V1[I].Name, ObjectName, true))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the list goes through an object temporary
				// and the cast back leaves V1 null.
				object TempObj = V1;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				V1 = (TElDataStorageObjectList) TempObj;
			}
			return result;
		}

		/// <summary>
		/// Works like the folder overload, but fills the listing with List(Parent, V1) for the team
		/// drive Parent.
		/// </summary>
		public bool ObjectExists(TElGoogleDriveTeamDrive Parent, string ObjectName)
		{
			int I;
			TElDataStorageObjectList V1;
			bool result = false;
			V1 = new TElDataStorageObjectList();
			try
			{
				this.List(Parent, V1);
				for (I = 0; I <= V1.Count - 1; I++)
				{
					if (SBStrUtils.__Global.StringEquals(V1[I].Name, ObjectName, true))
					{
						result = true;
						break;
					}
				}
			}
			finally
			{
				object TempObj = V1;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				V1 = (TElDataStorageObjectList) TempObj;
			}
			return result;
		}

		/// <summary>
		/// Always drops the cached drives. They are reloaded only when UseTeamDrives is set;
		/// otherwise FList stays null, and a later Count, indexer or Add on the collection runs
		/// Refresh itself.
		/// </summary>
		public void RefreshDrives()
		{
			FTeamDrives.Clear();
			if (FUseTeamDrives)
			{
				FTeamDrives.Refresh();
			}
		}

		/// <summary>
		/// Does nothing when UseTeamDrives is false. The index returned by Add is discarded.
		/// </summary>
		public void CreateTeamDrive(string Name)
		{
			if (FUseTeamDrives)
			{
				FTeamDrives.Add(Name);
			}
		}

		public string AccessToken
		{
			get
			{
				return FAccessToken;
			}
		}

		public DateTime AccessTokenExpiration
		{
			get
			{
				return FAccessTokenExpiresAt;
			}
		}

		/// <summary>
		/// Read through GetTeamDriveCount rather than a field.
		/// </summary>
		public int TeamDriveCount
		{
			get
			{
				return GetTeamDriveCount();
			}
		}
		

		/// <summary>
		/// The setter goes through SetChunkedUploadChunkSize rather than the field, so whatever
		/// that method does applies to every assignment; the getter reads the field directly.
		/// </summary>
		public long ChunkedUploadChunkSize
		{
			get
			{
				return FChunkedUploadChunkSize;
			}
			set
			{
				SetChunkedUploadChunkSize(value);
			}
		}


		/// <summary>
		/// As with the chunk size, writes go through SetChunkedUploadThreshold and reads come
		/// straight from the field.
		/// </summary>
		public long ChunkedUploadThreshold
		{
			get
			{
				return FChunkedUploadThreshold;
			}
			set
			{
				SetChunkedUploadThreshold(value);
			}
		}
		

		public string ClientID
		{
			get
			{
				return FClientID;
			}
			set
			{
				FClientID = value;
			}
		}
		

		public string ClientSecret
		{
			get
			{
				return FClientSecret;
			}
			set
			{
				FClientSecret = value;
			}
		}
		


		/// <summary>
		/// Assignment goes through SetHttpClient instead of storing the field directly.
		/// </summary>
		public SBHTTPSClient.TElHTTPSClient HTTPClient
		{
			get
			{
				return FHttpClient;
			}
			set
			{
				SetHttpClient(value);
			}
		}
		

		public override bool PassthroughMode
		{
			get
			{
				return FPassthroughMode;
			}
			set
			{
				FPassthroughMode = value;
			}
		}
		

		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
			set
			{
				FReadOnly = value;
			}
		}
		

		public string RedirectURL
		{
			get
			{
				return FRedirectURL;
			}
			set
			{
				FRedirectURL = value;
			}
		}
		
		public string RefreshToken
		{
			get
			{
				return FRefreshToken;
			}
			set
			{
				FRefreshToken = value;
			}
		}
		

		public TSBGoogleDriveRoot  Root
		{
			get
			{
				return FRoot;
			}
			set
			{
				FRoot = value;
			}
		}
		

		public bool UpdateViewedDateOnWrite
		{
			get
			{
				return FUpdateViewedDateOnWrite;
			}
			set
			{
				FUpdateViewedDateOnWrite = value;
			}
		}


		public bool UsePatchMethod
		{
			get
			{
				return FUsePatchMethod;
			}
			set
			{
				FUsePatchMethod = value;
			}
		}
		

		public bool UseTeamDrives
		{
			get
			{
				return FUseTeamDrives;
			}
			set
			{
				FUseTeamDrives = value;
			}
		}
	}
	
	/// <summary>
	/// FList is null until the first load, and the collection owns and frees every drive it holds.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGoogleDriveTeamDrives : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Back-reference to the owning storage. Destroy clears it without freeing it.
		/// </summary>
		protected internal TElGoogleDriveDataStorage FStorage;
		protected internal SBLists.ArrayList FList;

		/// <summary>
		/// Makes a deep copy: the current drives are freed and each source drive is cloned. If
		/// Source has not been loaded, this collection is left unloaded too, because Clear has
		/// already set FList to null.
		/// </summary>
		protected internal void Assign(TElGoogleDriveTeamDrives Source)
		{
			int I;
			this.Clear();
			if (Source.FList == null)
			{
				return;
			}
			FList = new SBLists.ArrayList();
			for (I = 0; I <= Source.FList.Count - 1; I++)
			{
				FList.Add(((TElGoogleDriveTeamDrive) Source.FList[I]).Clone());
			}
		}

		/// <summary>
		/// Each slot is set to null before its drive is freed, so the list never holds a freed
		/// item. The list itself is then freed and FList becomes null, returning the collection to
		/// its unloaded state. Does nothing when FList is already null.
		/// </summary>
		protected internal void Clear()
		{
			int I;
			TElGoogleDriveTeamDrive V1;
			if (FList != null)
			{
				for (I = 0; I <= FList.Count - 1; I++)
				{
					V1 = FList[I] as TElGoogleDriveTeamDrive;
					FList[I] = null;
					object TempObj = V1;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					V1 = (TElGoogleDriveTeamDrive) TempObj;
				}
				object TempObj2 = FList;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FList = (SBLists.ArrayList) TempObj2;
			}
		}

		protected internal TElGoogleDriveDataStorage GetStorage()
		{
			if (FStorage == null)
			{
				// Any operation that needs the storage fails with error 129043 when the collection
				// was built without one.
				throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
			}
			return FStorage;
		}

		/// <summary>
		/// Appends one response page to FList. A missing or empty "kind" is accepted, but any other
		/// kind than drive#teamDriveList throws 129067 before anything changes. FList is created
		/// even for a page with no drives, so the collection counts as loaded.
		/// </summary>
		protected internal void Load(TElJsonObject Data)
		{
			int I;
			TElJsonObject V4;
			TElGoogleDriveTeamDrive V3;
			TElJsonArray V2;
			string V1 = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringIsEmpty(V1) && !SBStrUtils.__Global.StringEquals(V1, "drive#teamDriveList", true))
			{
				throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", V1, "drive#teamDriveList");
			}
			if (FList == null)
			{
				FList = new SBLists.ArrayList();
			}
			V2 = Data.GetArrayIfExists("teamDrives");
			if (V2 == null || V2.Length == 0)
			{
				return;
			}
			for (I = 0; I <= V2.Length - 1; I++)
			{
				// Array entries that are not objects are skipped. For example, a page with three
				// entries whose second is not an object adds two drives.
				V4 = V2.GetObjectIfExists(I);
				if (V4 != null)
				{
					// Drives receive FStorage directly, so no null check on the storage happens
					// here.
					V3 = new TElGoogleDriveTeamDrive(FStorage);
					try
					{
						V3.Load(V4, false);
						FList.Add(V3);
					}
					catch (Exception)
					{
						object TempObj = V3;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						V3 = (TElGoogleDriveTeamDrive) TempObj;
						throw ;
					}
				}
			}
		}

		/// <summary>
		/// Loads on first use. If Refresh throws, FList stays null and the exception propagates
		/// instead of a count being returned.
		/// </summary>
		protected internal int GetCount()
		{
			if (FList == null)
			{
				this.Refresh();
			}
			int result = FList.Count;
			return result;
		}

		protected internal TElGoogleDriveTeamDrive GetItem(int Index)
		{
			if (FList == null)
			{
				this.Refresh();
			}
			// The as cast yields null for an element that is not a TElGoogleDriveTeamDrive.
			TElGoogleDriveTeamDrive result = FList[Index] as TElGoogleDriveTeamDrive;
			return result;
		}

		public TElGoogleDriveTeamDrives(TElGoogleDriveDataStorage AStorage)
		{
			FStorage = AStorage;
		}

		public override void  Destroy()
		{
			this.Clear();
			FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// The list is loaded first so the new drive is appended to the full set, not left as the
		/// only entry. A freshly generated GUID goes to TeamDriveInsert as its first argument. The
		/// new drive's index in FList is returned.
		/// </summary>
		public int Add(string Name)
		{
			int result = -1;
			TElJsonObject V1;
			string V2;
			TElGoogleDriveTeamDrive V3;
			if (FList == null)
			{
				this.Refresh();
			}
			V2 = SBUtils.__Global.GenerateGUID();
			V1 = this.GetStorage().TeamDriveInsert(V2, Name, SBStrUtils.__Global.EmptyString);
			try
			{
				// The parsed drive is freed only if Load fails; once added, FList owns it.
				V3 = new TElGoogleDriveTeamDrive(FStorage);
				try
				{
					V3.Load(V1, false);
				}
				catch (Exception)
				{
					object TempObj = V3;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					V3 = (TElGoogleDriveTeamDrive) TempObj;
					throw ;
				}
				result = FList.Add(V3);
			}
			finally
			{
				// The insert response is always freed, whether or not parsing succeeded.
				object TempObj2 = V1;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				V1 = (TElJsonObject) TempObj2;
			}
			return result;
		}

		/// <summary>
		/// The first request sends an empty page token, and each response's nextPageToken feeds the
		/// next request until the token comes back empty. For example, tokens "a", "b" and then ""
		/// mean three requests.
		/// </summary>
		public void Refresh()
		{
			string V1;
			TElJsonObject V2;
			// A failure mid-paging clears the list again, so the next access reloads it instead
			// of keeping only the pages loaded so far.
			this.Clear();
			V1 = SBStrUtils.__Global.EmptyString;
			try
			{
			do
			{
				// The field list asks only for the kind, nextPageToken and teamDrives values that
				// Load and the loop read.
				V2 = this.GetStorage().TeamDriveList("", 0, V1, "kind,nextPageToken,teamDrives");
				try
				{
					this.Load(V2);
					// The token is read only after Load succeeds, so a failed page never advances
					// paging.
					V1 = V2.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
				}
				finally
				{
					object TempObj = V2;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					V2 = (TElJsonObject) TempObj;
				}
			} while (!(SBStrUtils.__Global.StringIsEmpty(V1)));
			}
			catch
			{
				this.Clear();
				throw;
			}
		}
		
		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}
		

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElGoogleDriveTeamDrive this[int Index]
		{
			get
			{
				return this.GetItem(Index);
			}
		}
	}
	
	
	/// <summary>
	/// Every constructor forwards its arguments unchanged to EElDataStorageError.
	/// </summary>
	public class EElGoogleDriveDataStorageError : SBDataStorage.EElDataStorageError
	{
		
		public EElGoogleDriveDataStorageError(string AMessage) : base(AMessage)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
	}
	
	/// <summary>
	/// Creation and listing calls delegate to the storage returned by GetStorage, with this folder
	/// as the parent.
	/// </summary>
	public class TElGoogleDriveFolder : TElGoogleDriveDataStorageObject
	{
		public class MetaClass : TElGoogleDriveDataStorageObject.MetaClass
		{
			protected MetaClass()
				: base()
			{}
			
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElGoogleDriveFolder);
			}
			
			public override object @new(TElGoogleDriveDataStorage Storage)
			{
				return new TElGoogleDriveFolder(Storage);
			}
		}

		public TElGoogleDriveFolder(TElGoogleDriveDataStorage Storage) : base(Storage)
		{
			
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
		
		public override void  Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
		}
		
		public override void  Clear()
		{
			base.Clear();
		}


		public TElGoogleDriveFolder CreateFolder(string Name)
		{
			TElGoogleDriveFolder result = this.GetStorage().CreateFolder(this, Name, SBStrUtils.__Global.EmptyString);
			return result;
		}

		public TElGoogleDriveFolder CreateFolder(string Name, string Description)
		{
			TElGoogleDriveFolder result = this.GetStorage().CreateFolder(this, Name, Description);
			return result;
		}

		public TElGoogleDriveDataStorageObject CreateObject(string Name, string Description, string MimeType, bool Starred, TElCustomDataStorageSecurityHandler Handler)
		{
			TElGoogleDriveDataStorageObject result = this.GetStorage().CreateObject(this, Name, Description, MimeType, Starred, Handler);
			return result;
		}

		/// <summary>
		/// Binds the copy to the same storage, then Assign copies this folder's state into it.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result = new TElGoogleDriveFolder(FStorage);
			result.Assign(this);
			return result;
		}
		

		/// <summary>
		/// Team drive items are included exactly when FTeamDriveId is non-empty, and that id is
		/// passed along. A folder with an empty id lists with false and an empty id.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			this.GetStorage().List(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public void List(string ObjectName, TElDataStorageObjectList Objects)
		{
			this.GetStorage().List(this, ObjectName, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public void ListFolders(TElDataStorageObjectList Objects)
		{
			this.GetStorage().ListFolders(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		public void ListTrashed(TElDataStorageObjectList Objects)
		{
			this.GetStorage().ListTrashed(this, !SBStrUtils.__Global.StringIsEmpty(FTeamDriveId), FTeamDriveId, Objects);
		}

		/// <summary>
		/// Returns the shared instance, so every folder reports the same metaclass object.
		/// </summary>
		public override TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
		{
			return TElGoogleDriveFolder.MetaClass.Instance;
		}
	}
}
