/*
 * Describes objects in an Azure File service storage and carries requests to it. The pieces are a
 * list of shares, name/value metadata, file and folder objects, and internal parameter holders for
 * read, acquire, list, write and copy requests. Files and folders keep their own properties but
 * send every remote operation to their owning storage through GetStorage, which throws when no
 * owner is set. Clone builds an object of the same class with the same storage and share, then
 * Assign copies the remaining fields, including a separate copy of the metadata. The parameter
 * classes take all their values in the constructor and expose them through getters.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBDataStorage;
using SBStringList;
using SBUtils;
using SBLists;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBAzureFileServiceDataStorage
{
	public partial class TElAzureFileServiceDataStorageShareList : TSBDisposableBase  
	{
		/// <summary>
		/// Holds TElAzureFileServiceDataStorageShare instances appended by AddShare; the list is
		/// untyped, so GetItem casts on each read.
		/// </summary>
		protected internal ArrayList FItems;
		/// <summary>
		/// Storage handed to every share that AddShare creates; Dispose clears and frees FItems but
		/// never frees this.
		/// </summary>
		protected internal TElAzureFileServiceDataStorage FStorage;

		/// <summary>
		/// Builds one share from listed values and appends it at the end. Metadata entries go into
		/// the share's own FMetadata through Assign, which clears it first, so a null Metadata
		/// leaves the share's metadata empty.
		/// </summary>
		protected internal void AddShare(string Name, DateTime LastModified, string ETag, int Quota, TElAzureFileServiceMetadata Metadata)
		{
			TElAzureFileServiceDataStorageShare Item = new TElAzureFileServiceDataStorageShare(FStorage);
			Item.FName = Name;
			Item.FLastModified = LastModified;
			Item.FETag = ETag;
			Item.FQuota = Quota;
			Item.FMetadata.Assign(Metadata);

			FItems.Add(Item);
		}

		/// <summary>
		/// The `as` cast yields null instead of throwing for a non-share entry, while an
		/// out-of-range Index throws from the ArrayList indexer.
		/// </summary>
		protected internal TElAzureFileServiceDataStorageShare GetItem(int Index)
		{
			TElAzureFileServiceDataStorageShare result = FItems[Index] as TElAzureFileServiceDataStorageShare;
			
			return result;
		}

		protected internal int GetCount()
		{
			int result = FItems.Count;
			
			return result;
		}


		/// <summary>
		/// A second call returns at once because of __destroyed, and then base.Dispose is not
		/// reached again. Only a disposing call empties and frees FItems, and base.Dispose still
		/// runs in the finally block if that cleanup throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			
			if (__destroyed)
			{
				return;
			}
			try
			{
                if (Disposing)
                {
                    Clear();
                    // FreeAndNil takes an object by ref, so the typed field passes through an
                    // object temporary and the result is cast back into FItems.
                    object setTmp;
                    setTmp = FItems;
                    FreeAndNil(ref setTmp);
                    FItems = (ArrayList)setTmp;
                }
				// Set only after cleanup has finished, so if Clear throws the flag stays false and
				// a later call runs cleanup again.
				__destroyed = true;
			}
			finally
			{
				base.Dispose(Disposing);
			}
		}

		/// <summary>
		/// Storage is not checked here; it is only passed on to shares built by AddShare.
		/// </summary>
		public TElAzureFileServiceDataStorageShareList(TElAzureFileServiceDataStorage Storage) : base()
		{
			FItems = new ArrayList();
			FStorage = Storage;
		}

		public void Clear()
		{
			FItems.Clear();
		}

		/// <summary>
		/// IndexerName publishes this indexer under the name Items to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElAzureFileServiceDataStorageShare this[int Index] 
		{
			get { return GetItem(Index); }
		}

		public int Count  
		{
			get { int result;result = GetCount(); return result; }
		}

   	}


	/// <summary>
	/// Keeps ordered name/value pairs in two parallel string lists: entry i of FNames belongs with
	/// entry i of FValues. Add, Remove, Clear and Assign each change both lists together, and this
	/// keeps the pairs aligned.
	/// </summary>
	public class TElAzureFileServiceMetadata : TSBDisposableBase
	{
		protected internal TElStringList FNames;
		protected internal TElStringList FValues;

		protected internal string GetNames(int Index)
		{
			string result;
			result = FNames[Index];
			return result;
		}

		protected internal string GetValues(int Index)
		{
			string result;
			result = FValues[Index];
			return result;
		}

		/// <summary>
		/// Counts FNames only, which is enough because every mutator keeps both lists the same
		/// length.
		/// </summary>
		protected internal int GetCount()
		{
			int result;
			result = FNames.Count;
			return result;
		}


		public TElAzureFileServiceMetadata() : base() 
		{
			FNames = new TElStringList();
			FValues = new TElStringList();
		}  /* Constructor */


		/// <summary>
		/// Frees both lists before base.Destroy, each through an object temporary because
		/// FreeAndNil takes its argument by ref.
		/// </summary>
		public override void Destroy()
		{
			object setTmp;
			setTmp = FNames;
			FreeAndNil(ref setTmp);
			FNames = (TElStringList)setTmp;
			setTmp = FValues;
			FreeAndNil(ref setTmp);
			FValues = (TElStringList)setTmp;
			base.Destroy();
		}  /* Destroy */


		public void Clear()
		{
			FNames.Clear();
			FValues.Clear();
		}  /* Clear */


		/// <summary>
		/// Replaces this object's pairs with Source's pairs in the same order; a null Source just
		/// leaves it empty.
		/// </summary>
		public void Assign(TElAzureFileServiceMetadata Source)
		{
			Clear();
			if (Source != null)
			{
				// Example: a Source with 2 pairs gives i_top 1, so i runs 0 and 1; an empty Source
				// gives i_top -1 and the loop body never runs.
				for (int i = 0, i_top = Source.Count - 1; i <= i_top; i++)
				{
					// Source[i] is the Names indexer, so the name and value at the same index are
					// added as one pair.
					FNames.Add(Source[i]);
					FValues.Add(Source.get_Values(i));
				}
			}
		}  /* Assign */


		/// <summary>
		/// Removes the pair at Index from both lists; every later pair moves down one index.
		/// </summary>
		public void Remove(int Index)
		{
			FNames.RemoveAt(Index);
			FValues.RemoveAt(Index);
		}  /* Remove */


		/// <summary>
		/// Returns the index given by FNames.Add. No check is made for an existing name, so a
		/// duplicate name is stored as a second pair.
		/// </summary>
		public int Add(string Name, string Value)
		{
			int result;
			result = FNames.Add(Name);
			FValues.Add(Value);
			return result;
		}  /* Add */


		/// <summary>
		/// Linear search through the pairs that returns the value of the first name matching under
		/// StringEquals(..., true). With no match it returns EmptyString, so a missing name and a
		/// stored empty value give the same result.
		/// </summary>
		public string ValueByName(string Name)
		{
			string result = EmptyString;
			
			for (int i = 0, i_top = FNames.Count - 1; i <= i_top; i++)
			{
				if (StringEquals(FNames[i], Name, true))
				{
					result = FValues[i];
					break;
				}
			}
			
			return result;
		}  /* ValueByName */


		/// <summary>
		/// Returns the name at Index; the matching value comes from get_Values with the same Index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Names")]
		public string this[int Index]  
		{
			get
			{
				string result;
				result = GetNames(Index);
				return result;
			}
		}

		public string get_Values(int Index)  
		{
			string result;
			result = GetValues(Index);
			return result;
		}

		public int Count  
		{
			get
			{
				int result;
				result = GetCount();
				return result;
			}
		}

   	}


	/// <summary>
	/// Shared state for files and folders: share name, parent directory, ETag, modification time,
	/// encrypted flag and metadata. Remote operations pass this object to the owning storage.
	/// </summary>
	public class TElAzureFileServiceDataStorageObject : TElCustomDataStorageObject
	{
		protected internal TElAzureFileServiceDataStorage FStorage;
		protected internal string FShareName;
		protected internal TSBAzureFileServiceDataStorageObjectType FObjectType;
		protected internal string FParentDir;
		protected internal string FETag;
		protected internal DateTime FLastModified;
		protected internal bool FEncrypted;
		protected internal TElAzureFileServiceMetadata FMetadata;

		
		/// <summary>
		/// Every storage-backed member calls this first; it throws
		/// EElAzureFileServiceDataStorageError with code 129043 when the object has no owner
		/// storage.
		/// </summary>
		protected internal TElAzureFileServiceDataStorage GetStorage()
		{
			TElAzureFileServiceDataStorage result;
			if (FStorage == null)
			{
				throw new EElAzureFileServiceDataStorageError(129043, "No owner storage assigned");
			}
			result = FStorage;
			return result;
		}

		/// <summary>
		/// Joins the parent directory and the inherited FName with '/'. Example: ParentDir
		/// "docs/img" and Name "a.png" give "docs/img/a.png"; an empty ParentDir gives just
		/// "a.png".
		/// </summary>
		protected internal string GetFullName()
		{
			string result;
			if (StringIsEmpty(FParentDir))
			{
				result = FName;
			}
			else
			{
				result = FParentDir + '/' + FName;
			}
			return result;
		}


		/// <summary>
		/// Fields start empty, and FLastModified starts at the local DateTime.Now until it is set
		/// elsewhere. FObjectType starts as otUnknown, and the file and folder constructors
		/// overwrite it.
		/// </summary>
		public TElAzureFileServiceDataStorageObject(TElAzureFileServiceDataStorage AStorage, string AShareName) : base()
		{
			FStorage = AStorage;
			FMetadata = new TElAzureFileServiceMetadata();
			FShareName = AShareName;
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otUnknown;
			FName = EmptyString;
			FParentDir = EmptyString;
			FETag = EmptyString;
			FLastModified = DateTime.Now;
			FEncrypted = false;
		}  /* Constructor */


		/// <summary>
		/// Frees the metadata object before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			object setTmp;
			setTmp = FMetadata;
			FreeAndNil(ref setTmp);
			FMetadata = (TElAzureFileServiceMetadata)setTmp;
			base.Destroy();
		}  /* Destroy */


		/// <summary>
		/// base.Assign copies the common fields; the Azure-specific ones are copied only when
		/// Source belongs to this family. FObjectType is not copied, so it keeps the value set by
		/// this object's constructor. Metadata is copied pair by pair into this object's own
		/// FMetadata, not shared.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElAzureFileServiceDataStorageObject)
			{
				FShareName = ((TElAzureFileServiceDataStorageObject)Source).ShareName;
				FName = ((TElAzureFileServiceDataStorageObject)Source).Name;
				FParentDir = ((TElAzureFileServiceDataStorageObject)Source).ParentDir;
				FETag = ((TElAzureFileServiceDataStorageObject)Source).ETag;
				FLastModified = ((TElAzureFileServiceDataStorageObject)Source).LastModified;
				FEncrypted = ((TElAzureFileServiceDataStorageObject)Source).Encrypted;
				FMetadata.Assign(((TElAzureFileServiceDataStorageObject)Source).Metadata);
			}
		}  /* Assign */


		/// <summary>
		/// ReleaseObject takes its argument by ref, so this is passed through a local; anything the
		/// storage writes back to Obj never reaches the caller's reference.
		/// </summary>
		public void Release()
		{
			TElCustomDataStorageObject Obj = this;
			GetStorage().ReleaseObject(ref Obj);
		}  /* Release */


		public bool Exists()
		{
			bool result;

			result = GetStorage().ObjectExists(this);
			
			return result;
		}  /* Exists */


		/// <summary>
		/// Same check as Exists(), with the shared access signature passed on to the storage.
		/// </summary>
		public bool Exists(string SharedAccessSignature)
		{
			bool result;

			result = GetStorage().ObjectExists(this, SharedAccessSignature);
			
			return result;
		}  /* Exists */


		public void Refresh()
		{
			GetStorage().RefreshObject(this);
		} /* Refresh */


		/// <summary>
		/// DeleteObject takes a ref argument, so a local copy of this is passed; the caller's
		/// variable is not changed by the call.
		/// </summary>
		public void Delete()
		{
			TElAzureFileServiceDataStorageObject Obj = this;
			GetStorage().DeleteObject(ref Obj);
		} /* Delete */


		public void Delete(string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageObject Obj = this;
			GetStorage().DeleteObject(ref Obj, SharedAccessSignature);
		} /* Delete */


		public string ShareName  
		{
			get { string result;result = FShareName; return result; }
		}

		public TSBAzureFileServiceDataStorageObjectType ObjectType  
		{
			get { TSBAzureFileServiceDataStorageObjectType result;result = FObjectType; return result; }
		}

		public string ParentDir  
		{
			get { string result;result = FParentDir; return result; }
		}

		public string FullName  
		{
			get { string result;result = GetFullName(); return result; }
		}

		public string ETag  
		{
			get { string result;result = FETag; return result; }
		}

		public DateTime LastModified  
		{
			get { DateTime result;result = FLastModified; return result; }
		}

		public bool Encrypted	  
		{
			get { bool result;result = FEncrypted; return result; }
		}

		public TElAzureFileServiceMetadata Metadata	  
		{
			get { TElAzureFileServiceMetadata result;result = FMetadata; return result; }
		}

	}


	/// <summary>
	/// File object with size, content headers and an extra byte array FSecMetadata, all copied by
	/// Assign.
	/// </summary>
	public class TElAzureFileServiceDataStorageFile : TElAzureFileServiceDataStorageObject
	{
		protected internal long FSize;
		protected internal string FContentType;
		protected internal string FContentMD5;
		protected internal string FContentEncoding;
		protected internal string FContentLanguage;
		protected internal string FContentDisposition;
		protected internal byte[] FSecMetadata;

		public TElAzureFileServiceDataStorageFile(TElAzureFileServiceDataStorage AStorage, string AShareName) : 
			base(AStorage, AShareName)
		{
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otFile;
			// Size starts at -1 and keeps that value until it is set elsewhere.
			FSize = -1;
			FContentType = EmptyString;
			FContentMD5 = EmptyString;
			FContentEncoding = EmptyString;
			FContentLanguage = EmptyString;
			FContentDisposition = EmptyString;
			// FSecMetadata starts as an empty array rather than null.
			SetLength(ref FSecMetadata, 0);
		}  /* Constructor */


		/// <summary>
		/// After the base fields, copies the content properties; FSecMetadata is cloned, so the two
		/// objects do not share one array.
		/// </summary>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);
			if (Source is TElAzureFileServiceDataStorageFile)
			{
				FSize = ((TElAzureFileServiceDataStorageFile)Source).Size;
				FContentType = ((TElAzureFileServiceDataStorageFile)Source).ContentType;
				FContentMD5 = ((TElAzureFileServiceDataStorageFile)Source).ContentMD5;
				FContentEncoding = ((TElAzureFileServiceDataStorageFile)Source).ContentEncoding;
				FContentLanguage = ((TElAzureFileServiceDataStorageFile)Source).ContentLanguage;
				FContentDisposition = ((TElAzureFileServiceDataStorageFile)Source).ContentDisposition;
				FSecMetadata = CloneArray(((TElAzureFileServiceDataStorageFile)Source).FSecMetadata);
			}
		}  /* Assign */


		/// <summary>
		/// A new file with the same storage and share, then Assign for everything else; its type
		/// stays otFile because the constructor sets it and Assign does not copy it.
		/// </summary>
		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result;

			result = new TElAzureFileServiceDataStorageFile(FStorage, FShareName);
			result.Assign(this);
			
			return result;
		}  /* Clone */


		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			// The cast to the base type decides which WriteObject overload the compiler binds.
			GetStorage().WriteObject((TElAzureFileServiceDataStorageObject)this, Data, Handler);
		}

		public void Write(Stream Data, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject((TElAzureFileServiceDataStorageObject)this, Data, SharedAccessSignature, Handler);
		}

		public void Read(Stream Strm)
		{
			GetStorage().ReadObject(this, Strm);
		}  /* Read */


		public void Read(string SharedAccessSignature, Stream Strm)
		{
			GetStorage().ReadObject(this, SharedAccessSignature, Strm);
		}  /* Read */


		/// <summary>
		/// Reads Size bytes starting at Offset into Strm; the storage reports back through Read the
		/// number of bytes it actually handled.
		/// </summary>
		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read);
		}  /* ReadBlock */


		public void ReadBlock(string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read)
		{
			GetStorage().ReadBlock(this, SharedAccessSignature, Strm, Offset, Size, ref Read);
		}  /* ReadBlock */


		/// <summary>
		/// Returns the object produced by the storage's CopyObject, using the new metadata and
		/// security handler.
		/// </summary>
		public TElCustomDataStorageObject Copy(string DestShareName, string DestPath, TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result;

			result = GetStorage().CopyObject(this, DestShareName, DestPath, NewMetadata, NewHandler);
			return result;
		}  /* Copy */


		/// <summary>
		/// The source and destination each have their own shared access signature.
		/// </summary>
		public TElCustomDataStorageObject Copy(string SharedAccessSignature, string DestShareName, string DestPath, string DestSharedAccessSignature, 
							 TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject result;

			result = GetStorage().CopyObject(this, SharedAccessSignature, DestShareName, DestPath, DestSharedAccessSignature, NewMetadata, NewHandler);
			return result;
		}  /* Copy */


		public long Size  
		{
			get { long result;result = FSize; return result; }
		}

		public string ContentType  
		{
			get { string result;result = FContentType; return result; }
		}

		public string ContentMD5  
		{
			get { string result;result = FContentMD5; return result; }
		}

		public string ContentEncoding  
		{
			get { string result;result = FContentEncoding; return result; }
		}

		public string ContentLanguage  
		{
			get { string result;result = FContentLanguage; return result; }
		}

		public string ContentDisposition  
		{
			get { string result;result = FContentDisposition; return result; }
		}

	}


	/// <summary>
	/// Folder object; adds listing operations, and its constructor sets the type to otFolder.
	/// </summary>
	public class TElAzureFileServiceDataStorageFolder : TElAzureFileServiceDataStorageObject
	{

		
		public TElAzureFileServiceDataStorageFolder(TElAzureFileServiceDataStorage AStorage, string AShareName) : 
			base(AStorage, AShareName)
		{
			FObjectType = TSBAzureFileServiceDataStorageObjectType.otFolder;
		}  /* Constructor */


		public override TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject result;

			// The same Clone pattern as files: construct with storage and share, then Assign.
			result = new TElAzureFileServiceDataStorageFolder(FStorage, FShareName);
			result.Assign(this);
			
			return result;
		}  /* Clone */


		/// <summary>
		/// The List overloads either fill an object list or return names. The optional Prefix,
		/// MaxCount and shared access signature are passed on to the storage unchanged.
		/// </summary>
		public void List(TElDataStorageObjectList Objects)
		{
			GetStorage().List(this, Objects);
		}  /* List */


		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount)
		{
			GetStorage().List(this, Objects, Prefix, MaxCount);
		}  /* List */


		public void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount, string SharedAccessSignature)
		{
			GetStorage().List(this, Objects, Prefix, MaxCount, SharedAccessSignature);
		}  /* List */


		public string[] List()
		{
			string[] result;

			result = GetStorage().List(this);
			
			return result;
		}  /* List */


		public string[] List(string Prefix, int MaxCount)
		{
			string[] result;

			result = GetStorage().List(this, Prefix, MaxCount);
			
			return result;
		}  /* List */


		public string[] List(string Prefix, int MaxCount, string SharedAccessSignature)
		{
			string[] result;

			result = GetStorage().List(this, Prefix, MaxCount, SharedAccessSignature);
			
			return result;
		}  /* List */


		/// <summary>
		/// Starts a paged listing: pass the returned state to ListNext repeatedly, then hand it to
		/// ListFinal.
		/// </summary>
		public TElAzureFileServiceDataStorageListState ListInit()
		{
			TElAzureFileServiceDataStorageListState result;

			result = GetStorage().ListInit(this);
			
			return result;
		}  /* ListInit */


		public TElAzureFileServiceDataStorageListState ListInit(string Prefix)
		{
			TElAzureFileServiceDataStorageListState result;

			result = GetStorage().ListInit(this, Prefix);
			
			return result;
		}  /* ListInit */


		public TElAzureFileServiceDataStorageListState ListInit(string Prefix, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageListState result;

			result = GetStorage().ListInit(this, Prefix, SharedAccessSignature);
			
			return result;
		}  /* ListInit */


		/// <summary>
		/// ListNext works from State alone and does not pass this folder to the storage.
		/// </summary>
		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects)
		{
			GetStorage().ListNext(State, Objects);
		}  /* ListNext */


		public void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			GetStorage().ListNext(State, Objects, MaxCount);
		}  /* ListNext */


		public string[] ListNext(TElAzureFileServiceDataStorageListState State)
		{
			string[] result;

			result = GetStorage().ListNext(State);
			
			return result;
		}  /* ListNext */


		public string[] ListNext(TElAzureFileServiceDataStorageListState State, int MaxCount)
		{
			string[] result;

			result = GetStorage().ListNext(State, MaxCount);
			
			return result;
		}  /* ListNext */


		/// <summary>
		/// State is passed by ref so that the storage can replace the caller's variable when the
		/// listing ends.
		/// </summary>
		public void ListFinal(ref TElAzureFileServiceDataStorageListState State)
		{
			GetStorage().ListFinal(ref State);
		}  /* ListFinal */

	}


	/// <summary>
	/// Read requests need only share, path and shared access signature, so this class adds nothing
	/// to the base class.
	/// </summary>
	internal class TElAzureFileServiceObjectReadParams : TElAzureFileServiceBaseParams
	{
		public TElAzureFileServiceObjectReadParams(string AShareName, string APath, string ASharedAccessSignature) :
			base(AShareName, APath, ASharedAccessSignature)
		{
		}
	}

	/// <summary>
	/// Common request values: share name, path and shared access signature, fixed at construction
	/// and exposed only through getters.
	/// </summary>
	internal class TElAzureFileServiceBaseParams : TSBDisposableBase
	{
		protected string FShareName;
		protected string FPath;
		protected string FSharedAccessSignature;

		public TElAzureFileServiceBaseParams(string AShareName, string APath, string ASharedAccessSignature)
		{
			FShareName = AShareName;
			FPath = APath;
			FSharedAccessSignature = ASharedAccessSignature;
		}

		public string ShareName
		{
			get { return FShareName; }
		}

		public string Path
		{
			get { return FPath; }
		}

		public string SharedAccessSignature
		{
			get { return FSharedAccessSignature; }
		}
	}

	/// <summary>
	/// Adds the kind of object requested to the common request values.
	/// </summary>
	internal class TElAzureFileServiceAcquireParams : TElAzureFileServiceBaseParams
	{
		protected TSBAzureFileServiceDataStorageObjectType FObjectType;
		
		public TElAzureFileServiceAcquireParams(string AShareName, string APath, string ASharedAccessSignature, TSBAzureFileServiceDataStorageObjectType AObjectType) : 
			base(AShareName, APath, ASharedAccessSignature)
		{
			FObjectType = AObjectType;
		}

		public TSBAzureFileServiceDataStorageObjectType ObjectType
		{
			get { return FObjectType; }
		}
	}

	/// <summary>
	/// Listing request with prefix, maximum result count and continuation marker. Unlike the other
	/// parameter classes, its fields are protected internal, so code in the same assembly can
	/// assign them directly.
	/// </summary>
	internal class TElAzureFileServiceListParams : TElAzureFileServiceBaseParams
	{
		protected internal string FPrefix;
		protected internal int FMaxResults;
		protected internal string FNextMarker;

		public TElAzureFileServiceListParams(string AShareName, string APath, string ASharedAccessSignature, string APrefix, int AMaxResults, string ANextMarker) :
			base(AShareName, APath, ASharedAccessSignature)
		{
			FPrefix = APrefix;
			FMaxResults = AMaxResults;
			FNextMarker = ANextMarker;
		}

		public string Prefix
		{
			get { return FPrefix; }
		}

		public int MaxResults
		{
			get { return FMaxResults; }
		}

		public string NextMarker
		{
			get { return FNextMarker; }
		}
	}

	/// <summary>
	/// Write request with content headers and metadata. The metadata reference is stored as given,
	/// not copied, so later changes to that object are visible through Metadata.
	/// </summary>
	internal class TElAzureFileServiceObjectWriteParams : TElAzureFileServiceBaseParams
	{
		protected string FContentType;
		protected string FContentEncoding;
		protected string FContentLanguage;
		protected string FContentMD5;
		protected string FContentDisposition;
		protected TElAzureFileServiceMetadata FMetadata;

		public TElAzureFileServiceObjectWriteParams(string AShareName, string APath, string ASharedAccessSignature, string AContentType, string AContentEncoding, string AContentLanguage,
				string AContentMD5, string AContentDisposition, TElAzureFileServiceMetadata AMetadata) :
			base(AShareName, APath, ASharedAccessSignature)
		{
			FContentType = AContentType;
			FContentEncoding = AContentEncoding;
			FContentLanguage = AContentLanguage;
			FContentMD5 = AContentMD5;
			FContentDisposition = AContentDisposition;
			FMetadata = AMetadata;
		}

		public string ContentType
		{
			get {  return FContentType; }
		}

		public string ContentEncoding
		{
			get { return FContentEncoding; }
		}

		public string ContentLanguage
		{
			get { return FContentLanguage; }
		}

		public string ContentMD5
		{
			get { return FContentMD5; }
		}

		public string ContentDisposition
		{
			get { return FContentDisposition; }
		}

		public TElAzureFileServiceMetadata Metadata
		{
			get { return FMetadata; }
		}
	}

	/// <summary>
	/// Copy request: the base holds the source share, path and signature, and these fields hold the
	/// destination and the metadata to apply.
	/// </summary>
	internal class TElAzureFileServiceObjectCopyParams : TElAzureFileServiceBaseParams
	{
		protected string FDestShareName;
		protected string FDestPath;
		protected string FDestSharedAccessSignature;
		protected TElAzureFileServiceMetadata FNewMetadata;

		public TElAzureFileServiceObjectCopyParams(string AShareName, string APath, string ASharedAccessSignature, string ADestShareName, string ADestPath, string ADestSharedAccessSignature,
				 TElAzureFileServiceMetadata ANewMetadata) :
			base(AShareName, APath, ASharedAccessSignature)
		{
			FDestShareName = ADestShareName;
			FDestPath = ADestPath;
			FDestSharedAccessSignature = ADestSharedAccessSignature;
			// The metadata object is kept by reference, as in the write parameters.
			FNewMetadata = ANewMetadata;
		}

		public string DestShareName
		{
			get { return FDestShareName; }
		}

		public string DestPath
		{
			get { return FDestPath; }
		}

		public string DestSharedAccessSignature
		{
			get { return FDestSharedAccessSignature; }
		}

		public TElAzureFileServiceMetadata NewMetadata
		{
			get { return FNewMetadata; }
		}

	}
}
