/*
 * Defines the error types raised for S3 storage failures, a bucket list, a descriptor for one
 * stored object, and internal parameter holders that carry request arguments and collect response
 * values. The object descriptor keeps no connection of its own. Each of its Delete, Read, Write,
 * Copy, ACL and ETag methods goes through GetStorage(), which fails if no storage component is
 * attached, and then calls a method on that component. These calls pass either the object itself
 * or only its bucket name and key. The bucket list hands its storage reference to every bucket it
 * creates, and each object keeps its own reference. Both classes own their internal lists and free
 * them in Dispose, guarded by FDisposed so a second call does nothing.
 */
using System;
using System.IO;

namespace SBAWSDataStorage
{
	// 
	// EElAWSS3Error
	// 
	public class EElAWSS3Error : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Every constructor passes its arguments unchanged to the base error type. The overloads
		/// differ only in which mix of error code, supplementary code, format string, inner
		/// exception and string or integer parameters the base builds the message from. GetStorage
		/// below throws this type, with code 129043, when an object has no storage attached.
		/// </summary>
		public EElAWSS3Error(string AMessage) : base(AMessage) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		
		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElAWSS3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElAWSS3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	// 
	// EElAWSS3DataStorageError
	// 
	public class EElAWSS3DataStorageError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Same set of forwarding constructors as the general S3 error, but a separate type, so
		/// callers can catch it apart from EElAWSS3Error. Assign below throws it, with code 129030,
		/// when given a source of the wrong type.
		/// </summary>
		public EElAWSS3DataStorageError(string AMessage) : base(AMessage) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElAWSS3DataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	// 
	// TElAWSS3DataStorageBucketList
	// 
	public class TElAWSS3DataStorageBucketList : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FOwnerID;
		protected internal string FOwnerDisplayName;
		/// <summary>
		/// Owns the bucket descriptors made by AddBucket. Dispose clears it and then frees it,
		/// after which the field holds whatever FreeAndNil leaves in the temporary.
		/// </summary>
		protected internal SBLists.ArrayList FBuckets;
		/// <summary>
		/// Given to every new bucket, so bucket operations reach the same component as the list. It
		/// stays null when the parameterless constructor is used.
		/// </summary>
		protected internal TElAWSS3DataStorage FStorage;
		/// <summary>
		/// Builds a bucket bound to FStorage, sets its name and creation date through its internal
		/// fields, and appends it. Indexes follow the order of the calls, and duplicate names are
		/// not checked.
		/// </summary>
		protected internal void AddBucket(string Name, DateTime CreationDate)
		{
			TElAWSS3DataStorageBucket B = new TElAWSS3DataStorageBucket(FStorage);
			B.FName = Name;
			B.FCreationDate = CreationDate;
			FBuckets.Add(B);
		}

		/// <summary>
		/// Removes every entry from the list. Dispose calls this before it frees the list itself.
		/// </summary>
		protected internal void ClearBuckets()
		{
			FBuckets.Clear();
		}

		/// <summary>
		/// The as-cast yields null rather than throwing if an entry is not a bucket. AddBucket only
		/// ever adds buckets, so this does not happen through this class.
		/// </summary>
		protected internal TElAWSS3DataStorageBucket GetBucket(int Index)
		{
			TElAWSS3DataStorageBucket Result;
			Result = (FBuckets[Index] as TElAWSS3DataStorageBucket);
			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FBuckets.Count;
			return Result;
		}

		/// <summary>
		/// The FDisposed guard makes repeat calls no-ops. The list is released only when Disposing
		/// is true, and base.Dispose sits in finally so it runs even if clearing throws. The object
		/// temporary is needed because the helper takes an object by ref and a typed field cannot
		/// be passed there directly.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						ClearBuckets();
						object TempObj = FBuckets;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						FBuckets = (SBLists.ArrayList)TempObj;
					}
					FDisposed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Creates the list here so Count is 0 for a new, empty list instead of failing on a null
		/// field.
		/// </summary>
		public TElAWSS3DataStorageBucketList() : base()  
		{
			FBuckets = new SBLists.ArrayList();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the list already exists when the
		/// storage reference is stored.
		/// </summary>
		public TElAWSS3DataStorageBucketList(TElAWSS3DataStorage Storage) : this()  
		{
			FStorage = Storage;
		}

		/// <summary>
		/// Gives the indexer the metadata name "Buckets". Each read goes through GetBucket.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Buckets")]
		public TElAWSS3DataStorageBucket this[int Index] { get { return GetBucket(Index); } }

		public int Count { get { return GetCount(); } }

		/// <summary>
		/// Neither constructor sets FOwnerID or FOwnerDisplayName, so these return null unless the
		/// internal fields are assigned.
		/// </summary>
		public string OwnerID { get { return FOwnerID; } }

		public string OwnerDisplayName { get { return FOwnerDisplayName; } }

	}

	// 
	// TElAWSS3DataStorageObject
	// 
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElAWSS3DataStorageObject : SBDataStorage.TElCustomDataStorageObject
	{
		/// <summary>
		/// Target of every forwarding method. It can be null, and GetStorage checks for that before
		/// any remote call is made.
		/// </summary>
		protected internal TElAWSS3DataStorage FStorage;
		protected internal string FBucketName;
		protected internal string FKey;
		protected internal DateTime FLastModified;
		protected internal string FETag;
		/// <summary>
		/// Init sets this to -1, a value no real length takes, so 0 still means an empty object.
		/// </summary>
		protected internal long FSize;
		protected internal string FStorageClass;
		protected internal string FOwnerID;
		protected internal string FOwnerDisplayName;
		protected internal string FContentType;
		protected internal string FContentDisposition;
		protected internal string FContentEncoding;
		/// <summary>
		/// Created in both constructors, emptied by Init, copied entry by entry in Assign and freed
		/// in Dispose. The object owns it.
		/// </summary>
		protected internal SBStringList.TElStringList FMetadata;
		/// <summary>
		/// Created and freed here like FMetadata, but Init does not clear it and Assign does not
		/// copy it. A clone therefore starts with an empty custom header list.
		/// </summary>
		protected internal SBStringList.TElStringList FCustomHeaders;
		/// <summary>
		/// Init resets this to an empty array. Assign copies it with CloneArray, so two objects
		/// never share one buffer.
		/// </summary>
		protected internal byte[] FPlainSecMetadata;
		/// <summary>
		/// Resets only the descriptive fields. Bucket name, key, FName and FCustomHeaders are left
		/// alone, so the object keeps its identity. FMetadata.Clear() needs the list to exist
		/// already, which is why both constructors create the lists before calling Init.
		/// LastModified starts at the local current time.
		/// </summary>
		protected internal void Init()
		{
			FLastModified = DateTime.Now;
			FETag = "";
			FSize = -1;
			FStorageClass = "";
			FOwnerID = "";
			FOwnerDisplayName = "";
			FContentType = "";
			FContentDisposition = "";
			FContentEncoding = "";
			FMetadata.Clear();
			FPlainSecMetadata = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Every operation method comes through here. An object with no storage fails with
		/// EElAWSS3Error 129043 instead of a NullReferenceException at the call site.
		/// </summary>
		protected internal TElAWSS3DataStorage GetStorage()
		{
			if (FStorage == null)
			{
				throw new EElAWSS3Error(129043, "AWS S3 data storage component not found");
			}
			TElAWSS3DataStorage Result;
			Result = FStorage;
			return Result;
		}

		/// <summary>
		/// Same guarded pattern as the bucket list. Both owned string lists are freed only on
		/// explicit disposal, and base.Dispose runs in finally.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						object TempObj = FMetadata;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						FMetadata = (SBStringList.TElStringList)TempObj;
						TempObj = FCustomHeaders;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						FCustomHeaders = (SBStringList.TElStringList)TempObj;
					}
					FDisposed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// Bucket name and key stay null. This form is used by Clone, where Assign then fills in
		/// the identity and attributes.
		/// </summary>
		public TElAWSS3DataStorageObject(TElAWSS3DataStorage Storage) : base()  
		{
			FStorage = Storage;
			FMetadata = new SBStringList.TElStringList();
			FCustomHeaders = new SBStringList.TElStringList();
			Init();
		}

		public TElAWSS3DataStorageObject(TElAWSS3DataStorage Storage, string BucketName, string Key) : base()  
		{
			FStorage = Storage;
			FMetadata = new SBStringList.TElStringList();
			FCustomHeaders = new SBStringList.TElStringList();
			FBucketName = BucketName;
			FKey = Key;
			// The base-class name is set to the key, so the generic name and the S3 key match for
			// objects built this way.
			FName = Key;
			Init();
		}

		/// <summary>
		/// The type check comes first, so a null source or any other descriptor type throws
		/// EElAWSS3DataStorageError 129030 before anything is changed. FStorage and FCustomHeaders
		/// are not copied, so the target keeps its own storage binding. Metadata is copied into the
		/// existing list rather than sharing the source's list.
		/// </summary>
		public override void Assign(SBDataStorage.TElCustomDataStorageObject Source)
		{
			if (!(Source is TElAWSS3DataStorageObject))
			{
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			}
			base.Assign(Source);
			FBucketName = (Source as TElAWSS3DataStorageObject).FBucketName;
			FKey = (Source as TElAWSS3DataStorageObject).FKey;
			FLastModified = (Source as TElAWSS3DataStorageObject).FLastModified;
			FETag = (Source as TElAWSS3DataStorageObject).FETag;
			FSize = (Source as TElAWSS3DataStorageObject).FSize;
			FStorageClass = (Source as TElAWSS3DataStorageObject).FStorageClass;
			FOwnerID = (Source as TElAWSS3DataStorageObject).FOwnerID;
			FOwnerDisplayName = (Source as TElAWSS3DataStorageObject).FOwnerDisplayName;
			FContentType = (Source as TElAWSS3DataStorageObject).FContentType;
			FContentDisposition = (Source as TElAWSS3DataStorageObject).FContentDisposition;
			FContentEncoding = (Source as TElAWSS3DataStorageObject).FContentEncoding;
			FMetadata.Assign((Source as TElAWSS3DataStorageObject).FMetadata);
			FPlainSecMetadata = SBUtils.__Global.CloneArray((Source as TElAWSS3DataStorageObject).FPlainSecMetadata);
		}

		/// <summary>
		/// The new object is bound to the same FStorage and then filled by Assign. It shares the
		/// storage component but has its own metadata list and security metadata array.
		/// </summary>
		public override SBDataStorage.TElCustomDataStorageObject Clone()
		{
			SBDataStorage.TElCustomDataStorageObject Result;
			Result = new TElAWSS3DataStorageObject(FStorage);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Identifies the remote object only by FBucketName and FKey. This method changes none of
		/// this object's cached fields.
		/// </summary>
		public void Delete()
		{
			GetStorage().DeleteObject(FBucketName, FKey);
		}

		public bool Exists()
		{
			bool Result;
			// Asks the storage by bucket name and key. The result is returned, not stored on this
			// object.
			Result = GetStorage().ObjectExists(FBucketName, FKey);
			return Result;
		}

		public void Refresh()
		{
			// Passes the object itself, so the storage call can update its cached attributes.
			GetStorage().RefreshObject(this);
		}

		public void Write(Stream Data, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			// Passes the whole object together with the caller's data stream and security handler.
			GetStorage().WriteObject(this, Data, Handler);
		}

		public void Write(Stream Data, string ContentType, string ContentDisposition, SBStringList.TElStringList Metadata, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			// The shorter write overloads pass an explicit null for the storage method's header
			// list argument, after the metadata list. Each longer overload adds storage class, and
			// then content encoding, ahead of the metadata.
			GetStorage().WriteObject(this, Data, ContentType, ContentDisposition, Metadata, (SBStringList.TElStringList)null, Handler);
		}

		public void Write(Stream Data, string ContentType, string ContentDisposition, string StorageClass, SBStringList.TElStringList Metadata, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, Data, ContentType, ContentDisposition, StorageClass, Metadata, (SBStringList.TElStringList)null, Handler);
		}

		public void Write(Stream Data, string ContentType, string ContentDisposition, string ContentEncoding, string StorageClass, SBStringList.TElStringList Metadata, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
		{
			GetStorage().WriteObject(this, Data, ContentType, ContentDisposition, ContentEncoding, StorageClass, Metadata, (SBStringList.TElStringList)null, Handler);
		}

		public void Read(Stream Strm)
		{
			// Copies the object's content into the caller's stream, writing nothing back through
			// this method itself.
			GetStorage().ReadObject(this, Strm);
		}

		public void Read(Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
		{
			// The condition, date and ETag values go through unchanged. Matching them is left to
			// the storage call.
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag);
		}

		public void Read(Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, SBStringList.TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
		{
			// The ref strings are passed straight through, so after the call they hold whatever
			// the storage wrote. A null header list is again supplied in place of custom headers.
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag, Metadata, (SBStringList.TElStringList)null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
		}

		public void Read(Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, SBStringList.TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
		{
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag, Metadata, (SBStringList.TElStringList)null, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
		}

		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read)
		{
			// Offset and Size pick the byte range. The ref Read value is passed straight through,
			// so its value on return is set by the storage call.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read);
		}

		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
		{
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag);
		}

		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, SBStringList.TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
		{
			// Combines the block range with the conditional and response-header arguments of the
			// matching Read overload, with null passed for the header list.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, (SBStringList.TElStringList)null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
		}

		public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, SBStringList.TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
		{
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, (SBStringList.TElStringList)null, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
		}

		public SBDataStorage.TElCustomDataStorageObject Copy(string DestBucketName, string DestKey, SBDataStorage.TElCustomDataStorageSecurityHandler NewHandler)
		{
			SBDataStorage.TElCustomDataStorageObject Result;
			// This overload hands over the object itself plus a new security handler. The others
			// pass only this object's bucket name and key, so they work from its identity rather
			// than its cached attributes.
			Result = GetStorage().CopyObject(this, DestBucketName, DestKey, NewHandler);
			return Result;
		}

		public SBDataStorage.TElCustomDataStorageObject Copy(string DestBucketName, string DestKey, bool PreserveMetadata, SBStringList.TElStringList Metadata)
		{
			SBDataStorage.TElCustomDataStorageObject Result;
			// PreserveMetadata and Metadata go through unchanged. The returned descriptor comes
			// from the storage call and is a different instance from this one.
			Result = GetStorage().CopyObject(FBucketName, FKey, DestBucketName, DestKey, PreserveMetadata, Metadata);
			return Result;
		}

		public SBDataStorage.TElCustomDataStorageObject Copy(string DestBucketName, string DestKey, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, bool PreserveMetadata, SBStringList.TElStringList Metadata)
		{
			SBDataStorage.TElCustomDataStorageObject Result;
			// Adds the read-condition arguments, which the copy parameter holder below also
			// carries, and passes null for the header list.
			Result = GetStorage().CopyObject(FBucketName, FKey, DestBucketName, DestKey, Condition, DateTime, ETag, PreserveMetadata, Metadata, (SBStringList.TElStringList)null);
			return Result;
		}

		public SBDataStorage.TElCustomDataStorageObject Copy(string DestBucketName, string DestKey, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, string StorageClass, bool PreserveMetadata, SBStringList.TElStringList Metadata)
		{
			SBDataStorage.TElCustomDataStorageObject Result;
			Result = GetStorage().CopyObject(FBucketName, FKey, DestBucketName, DestKey, Condition, DateTime, ETag, StorageClass, PreserveMetadata, Metadata, (SBStringList.TElStringList)null);
			return Result;
		}

		public string GetACL()
		{
			string Result;
			// Returns the ACL as a string. The overload below fills a caller-supplied policy
			// object instead.
			Result = GetStorage().GetObjectACL(this);
			return Result;
		}

		public void GetACL(TElAWSS3AccessControlPolicy Policy)
		{
			GetStorage().GetObjectACL(this, Policy);
		}

		public void SetACL(string ACL)
		{
			// Sends the ACL as a string. The policy overload below sends a structured policy
			// instead.
			GetStorage().SetObjectACL(this, ACL);
		}

		public void SetACL(TElAWSS3AccessControlPolicy Policy)
		{
			GetStorage().SetObjectACL(this, Policy);
		}

		public string GetLocalETag(Stream Stream)
		{
			string Result;
			// Works only on the given local stream or file. This object's fields are not passed,
			// so the result does not depend on which object it is called on.
			Result = GetStorage().GetLocalETag(Stream);
			return Result;
		}

		public string GetLocalETag(string Filename)
		{
			string Result;
			Result = GetStorage().GetLocalETag(Filename);
			return Result;
		}

		public string GetRemoteETag()
		{
			string Result;
			// Unlike GetLocalETag, this passes the object itself, so the storage asks about this
			// remote object.
			Result = GetStorage().GetRemoteETag(this);
			return Result;
		}

		public void GetTorrent(Stream Stream)
		{
			// The result is written into the caller's stream rather than returned.
			GetStorage().GetObjectTorrent(this, Stream);
		}

		/// <summary>
		/// All properties are read-only. The fields behind them change only through Init, Assign,
		/// the constructors or other internal access.
		/// </summary>
		public string BucketName { get { return FBucketName; } }

		public string Key { get { return FKey; } }

		public DateTime LastModified { get { return FLastModified; } }

		public string ETag { get { return FETag; } }

		public long Size { get { return FSize; } }

		public string StorageClass { get { return FStorageClass; } }

		public string OwnerID { get { return FOwnerID; } }

		public string OwnerDisplayName { get { return FOwnerDisplayName; } }

		public string ContentType { get { return FContentType; } }

		public string ContentDisposition { get { return FContentDisposition; } }

		public string ContentEncoding { get { return FContentEncoding; } }

		public SBStringList.TElStringList Metadata { get { return FMetadata; } }

		public SBStringList.TElStringList CustomHeaders { get { return FCustomHeaders; } }

	}
}


namespace SBAWSDataStorage
{
	// 
	// TElAWSS3ObjectWriteParams
	// 
	internal class TElAWSS3ObjectWriteParams : TElAWSS3BaseParams
	{
		/// <summary>
		/// Holds the write arguments. NewETag is the only settable member, meant to receive a value
		/// produced by the write, and the constructor leaves it null.
		/// </summary>
		protected string FContentType;
		protected string FContentDisposition;
		protected string FContentEncoding;
		protected string FStorageClass;
		protected SBStringList.TElStringList FMetadata;
		protected string FNewETag;
		public TElAWSS3ObjectWriteParams(string BucketName, string Key, string ContentType, string ContentDisposition, string ContentEncoding, string StorageClass, SBStringList.TElStringList Metadata, SBStringList.TElStringList Headers) : base(BucketName, Key, Headers)  
		{
			FContentType = ContentType;
			FContentDisposition = ContentDisposition;
			FContentEncoding = ContentEncoding;
			// Stores the caller's list reference, not a copy, so later changes to that list show
			// up through Metadata.
			FMetadata = Metadata;
			FStorageClass = StorageClass;
		}

		public string ContentType { get { return FContentType; } }

		public string ContentDisposition { get { return FContentDisposition; } }

		public string ContentEncoding { get { return FContentEncoding; } }

		public SBStringList.TElStringList Metadata { get { return FMetadata; } }

		public string StorageClass { get { return FStorageClass; } }

		public string NewETag { get { return FNewETag; } set { FNewETag = value; } }

	}

	// 
	// TElAWSS3BaseParams
	// 
	internal class TElAWSS3BaseParams
	{
		/// <summary>
		/// In the copy parameter holder these three fields describe the source object, not the
		/// destination.
		/// </summary>
		protected string FBucketName;
		protected string FKey;
		protected SBStringList.TElStringList FHeaders;
		public TElAWSS3BaseParams(string BucketName, string Key, SBStringList.TElStringList Headers) : base()  
		{
			FBucketName = BucketName;
			FKey = Key;
			FHeaders = Headers;
		}

		public string BucketName { get { return FBucketName; } }

		public string Key { get { return FKey; } }

		public SBStringList.TElStringList Headers { get { return FHeaders; } }

	}

	// 
	// TElAWSS3ObjectReadParams
	// 
	internal class TElAWSS3ObjectReadParams : TElAWSS3BaseParams
	{
		/// <summary>
		/// The request inputs are read-only. The Obj* members are settable outputs for values taken
		/// from the response.
		/// </summary>
		protected TSBAWSS3ReadObjectCondition FCondition;
		protected DateTime FDateTime;
		protected string FETag;
		protected SBStringList.TElStringList FMetadata;
		protected string FObjContentType;
		protected string FObjContentDisposition;
		protected string FObjContentEncoding;
		protected string FObjETag;
		public TElAWSS3ObjectReadParams(string BucketName, string Key, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, SBStringList.TElStringList Headers, SBStringList.TElStringList Metadata) : base(BucketName, Key, Headers)  
		{
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FMetadata = Metadata;
			// Outputs start as empty strings, so a reader gets "" rather than null when nothing is
			// filled in.
			FObjContentType = "";
			FObjContentDisposition = "";
			FObjContentEncoding = "";
			FObjETag = "";
		}

		public TSBAWSS3ReadObjectCondition Condition { get { return FCondition; } }

		public DateTime DateTime { get { return FDateTime; } }

		public string ETag { get { return FETag; } }

		public SBStringList.TElStringList Metadata { get { return FMetadata; } }

		public string ObjContentType { get { return FObjContentType; } set { FObjContentType = value; } }

		public string ObjContentDisposition { get { return FObjContentDisposition; } set { FObjContentDisposition = value; } }

		public string ObjContentEncoding { get { return FObjContentEncoding; } set { FObjContentEncoding = value; } }

		public string ObjETag { get { return FObjETag; } set { FObjETag = value; } }

	}

	// 
	// TElAWSS3ObjectCopyParams
	// 
	internal class TElAWSS3ObjectCopyParams : TElAWSS3BaseParams
	{
		protected string FDestBucketName;
		protected string FDestKey;
		protected TSBAWSS3ReadObjectCondition FCondition;
		protected DateTime FDateTime;
		protected string FETag;
		protected string FStorageClass;
		protected SBStringList.TElStringList FMetadata;
		/// <summary>
		/// The constructor takes the destination first, but the source bucket and key go to the
		/// base holder. BucketName and Key therefore return the source, and DestBucketName and
		/// DestKey return the destination.
		/// </summary>
		public TElAWSS3ObjectCopyParams(string DestBucketName, string DestKey, string SourceBucketName, string SourceKey, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, string StorageClass, SBStringList.TElStringList Headers, SBStringList.TElStringList Metadata) : base(SourceBucketName, SourceKey, Headers)  
		{
			FDestBucketName = DestBucketName;
			FDestKey = DestKey;
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FMetadata = Metadata;
			FStorageClass = StorageClass;
		}

		public string DestBucketName { get { return FDestBucketName; } }

		public string DestKey { get { return FDestKey; } }

		public TSBAWSS3ReadObjectCondition Condition { get { return FCondition; } }

		public DateTime DateTime { get { return FDateTime; } }

		public string ETag { get { return FETag; } }

		public SBStringList.TElStringList Metadata { get { return FMetadata; } }

		public string StorageClass { get { return FStorageClass; } }

	}

	// 
	// TElAWSS3ObjectListParams
	// 
	internal class TElAWSS3ObjectListParams : TElAWSS3BaseParams
	{
		/// <summary>
		/// Fields are protected internal, so code in the same assembly can read and update them.
		/// FLastMarker and FListAll have no public property.
		/// </summary>
		protected internal string FPrefix;
		protected internal string FDelimiter;
		protected internal int FMaxKeys;
		protected internal SBStringList.TElStringList FPrefixes;
		protected internal string FLastMarker;
		protected internal bool FListAll;
		/// <summary>
		/// This constructor sets FListAll to true and starts with an empty marker.
		/// </summary>
		public TElAWSS3ObjectListParams(string BucketName, string Key, string Prefix, string Delimiter, int MaxKeys, SBStringList.TElStringList Prefixes, SBStringList.TElStringList Headers) : base(BucketName, Key, Headers)  
		{
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxKeys = MaxKeys;
			FPrefixes = Prefixes;
			FLastMarker = "";
			FListAll = true;
		}

		/// <summary>
		/// Used when a LastMarker is supplied, so FListAll is false. The marker is first set to ""
		/// and then overwritten with the argument.
		/// </summary>
		public TElAWSS3ObjectListParams(string BucketName, string Key, string Prefix, string Delimiter, int MaxKeys, SBStringList.TElStringList Prefixes, SBStringList.TElStringList Headers, string LastMarker) : base(BucketName, Key, Headers)  
		{
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FMaxKeys = MaxKeys;
			FPrefixes = Prefixes;
			FLastMarker = "";
			FListAll = false;
			FLastMarker = LastMarker;
		}

		public string Prefix { get { return FPrefix; } }

		public string Delimiter { get { return FDelimiter; } }

		public int MaxKeys { get { return FMaxKeys; } }

		/// <summary>
		/// Returns the list the caller passed in, stored by reference and not copied.
		/// </summary>
		public SBStringList.TElStringList Prefixes { get { return FPrefixes; } }

	}
}
