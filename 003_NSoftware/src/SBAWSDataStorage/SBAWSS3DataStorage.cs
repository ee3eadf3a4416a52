/*
 * Wraps one named Amazon S3 bucket so callers can run object, listing, ACL, policy, payment,
 * versioning, notification and website operations without passing the bucket name each time: every
 * bucket method gets its owning TElAWSS3DataStorage through GetStorage and forwards FName along
 * with its own arguments. TElAWSS3DataStorageListState carries a paged listing from ListInit
 * through repeated ListNext calls to ListFinal: the bucket, prefix, delimiter, its own copies of
 * the prefix and header lists, and the last marker. TElAWSS3AccessControlPolicy holds an owner and
 * a list of grants, writes them out as an AccessControlPolicy XML document, and rebuilds itself
 * from such a document. Each class frees the lists or grants it owns in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SBDataStorage;
using SBStringList;
using SBTypes;
using SBBaseClasses;
using SBStrUtils;
using SBUtils;

namespace SBAWSDataStorage
{
	[PopulateAsyncMethods(true)]
	public partial class TElAWSS3DataStorageBucket : TSBDisposableBase
	{
		
		/// <summary>
		/// Bucket name sent as the first argument of every storage call; the constructors set it to
		/// an empty string and no method in this class assigns it afterwards.
		/// </summary>
		protected internal string FName;
		
		/// <summary>
		/// Starts as DateTime.Now, the local time when the object is constructed; no method in this
		/// class replaces it.
		/// </summary>
		protected internal DateTime FCreationDate;
		
		/// <summary>
		/// Owned list, created in the constructor and freed in Dispose; CustomHeaders hands out
		/// this same instance.
		/// </summary>
		protected internal TElStringList FCustomHeaders;
		
		/// <summary>
		/// Storage that carries out the requests. It stays null after the parameterless
		/// constructor, and then every forwarding method fails through GetStorage.
		/// </summary>
		protected internal TElAWSS3DataStorage FStorage;


		/// <summary>
		/// Throws EElAWSS3Error when no storage is attached, so a detached bucket fails with a
		/// descriptive error at its first operation rather than with a null reference deep inside a
		/// call.
		/// </summary>
		protected internal TElAWSS3DataStorage GetStorage()
		{
			if (FStorage == null) {
				throw new EElAWSS3Error(129043, "AWS S3 data storage component not found");
			}
			TElAWSS3DataStorage a = FStorage;
			return a;
		}
		
		/// <summary>
		/// fxg guards against a second Dispose freeing the list twice. FreeAndNil takes a ref
		/// object, so the field goes through a temporary and is then assigned the cleared value.
		/// base.Dispose runs in finally even if freeing throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!fxg) {
				try {
					if (Disposing) {
						object tempObj = FCustomHeaders;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FCustomHeaders = tempObj as TElStringList;
					}
					fxg = true;
				} finally {
					base.Dispose(Disposing);
				}
			}
		}

        public TElAWSS3DataStorageBucket()
		{
			FName = "";
			FCreationDate = DateTime.Now;
			FCustomHeaders = new TElStringList();
			FStorage = null;
		}
		
		/// <summary>
		/// Chains to this() so the header list and creation date exist before the storage is
		/// attached.
		/// </summary>
		public TElAWSS3DataStorageBucket(TElAWSS3DataStorage Storage) : this()
		{
			FStorage = Storage;
		}

		public TElAWSS3DataStorageObject AcquireObject(string Key)
		{
			TElAWSS3DataStorageBucket b = this;
			// The returned object comes from the storage and is addressed by this bucket's name
			// plus Key.
			TElAWSS3DataStorageObject a = b.GetStorage().AcquireObject(FName, Key);
			return a;
		}

		public void List(TElDataStorageObjectList Objects)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().List(FName, Objects);
		}

		/// <summary>
		/// Fills Objects for this bucket. Prefix, Delimiter, MaxCount, Prefixes and Headers go to
		/// the storage unchanged.
		/// </summary>
		public void List(TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().List(FName, Objects, Prefix, Delimiter, MaxCount, Prefixes, Headers);
		}

		public string[] List()
		{
			TElAWSS3DataStorageBucket b = this;
			string[] a = b.GetStorage().List(FName);
			return a;
		}

		public string[] List(string Prefix, int MaxCount)
		{
			TElAWSS3DataStorageBucket b = this;
			string[] a = b.GetStorage().List(FName, Prefix, MaxCount);
			return a;
		}

		/// <summary>
		/// Starts a paged listing. Pass the returned state to ListNext until it reports completion,
		/// then to ListFinal.
		/// </summary>
		public TElAWSS3DataStorageListState ListInit()
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageListState a = b.GetStorage().ListInit(FName);
			return a;
		}

		/// <summary>
		/// The state copies Prefixes and Headers, so the caller keeps ownership of the lists it
		/// passes in.
		/// </summary>
		public TElAWSS3DataStorageListState ListInit(string Prefix, string Delimiter, TElStringList Prefixes, TElStringList Headers)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageListState a = b.GetStorage().ListInit(FName, Prefix, Delimiter, Prefixes, Headers);
			return a;
		}

		public void ListNext(TElAWSS3DataStorageListState State, TElDataStorageObjectList Objects)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ListNext(State, Objects);
		}

		/// <summary>
		/// MaxCount is forwarded as given; how a page is limited is left to the storage.
		/// </summary>
		public void ListNext(TElAWSS3DataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ListNext(State, Objects, MaxCount);
		}

		public string[] ListNext(TElAWSS3DataStorageListState State)
		{
			TElAWSS3DataStorageBucket b = this;
			string[] a = b.GetStorage().ListNext(State);
			return a;
		}

		public string[] ListNext(TElAWSS3DataStorageListState State, int MaxCount)
		{
			TElAWSS3DataStorageBucket b = this;
			string[] a = b.GetStorage().ListNext(State, MaxCount);
			return a;
		}

		/// <summary>
		/// State is passed by ref so the storage can release the listing state and change the
		/// caller's reference.
		/// </summary>
		public void ListFinal(ref TElAWSS3DataStorageListState State)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ListFinal(ref State);
		}

		public TElAWSS3DataStorageObject CreateObject(string ObjName)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageObject a = b.GetStorage().CreateObject(FName, ObjName);
			return a;
		}

		public TElAWSS3DataStorageObject CreateObject(string ObjName, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageObject a = b.GetStorage().CreateObject(FName, ObjName, Handler);
			return a;
		}

		/// <summary>
		/// The storage overload takes one more argument between Metadata and Handler that this
		/// bucket API does not expose; it is always passed null here.
		/// </summary>
		public TElAWSS3DataStorageObject CreateObject(string ObjName, string ContentType, string ContentDisposition, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageObject a = b.GetStorage().CreateObject(FName, ObjName, ContentType, ContentDisposition, Metadata, null, Handler);
			return a;
		}

		/// <summary>
		/// Same shape as the previous overload, with StorageClass added; the extra storage argument
		/// is again null.
		/// </summary>
		public TElAWSS3DataStorageObject CreateObject(string ObjName, string ContentType, string ContentDisposition, string StorageClass, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageObject a = b.GetStorage().CreateObject(FName, ObjName, ContentType, ContentDisposition, StorageClass, Metadata, null, Handler);
			return a;
		}

		/// <summary>
		/// Adds ContentEncoding; the storage argument after Metadata is still null.
		/// </summary>
		public TElAWSS3DataStorageObject CreateObject(string ObjName, string ContentType, string ContentDisposition, string ContentEncoding, string StorageClass, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket b = this;
			TElAWSS3DataStorageObject a = b.GetStorage().CreateObject(FName, ObjName, ContentType, ContentDisposition, ContentEncoding, StorageClass, Metadata, null, Handler);
			return a;
		}

		public void DeleteObject(string Key)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().DeleteObject(FName, Key);
		}

		public bool ObjectExists(string Key)
		{
			TElAWSS3DataStorageBucket b = this;
			bool a = b.GetStorage().ObjectExists(FName, Key);
			return a;
		}

		public void WriteObject(string Key, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().WriteObject(FName, Key, Data, Handler);
		}

		/// <summary>
		/// Like the CreateObject overloads, the storage argument between Metadata and Handler is
		/// passed null.
		/// </summary>
		public void WriteObject(string Key, Stream Data, string ContentType, string ContentDisposition, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().WriteObject(FName, Key, Data, ContentType, ContentDisposition, Metadata, null, Handler);
		}

		/// <summary>
		/// Adds StorageClass; the unexposed storage argument is null.
		/// </summary>
		public void WriteObject(string Key, Stream Data, string ContentType, string ContentDisposition, string StorageClass, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().WriteObject(FName, Key, Data, ContentType, ContentDisposition, StorageClass, Metadata, null, Handler);
		}

		/// <summary>
		/// Adds ContentEncoding ahead of StorageClass; the unexposed storage argument is null.
		/// </summary>
		public void WriteObject(string Key, Stream Data, string ContentType, string ContentDisposition, string ContentEncoding, string StorageClass, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().WriteObject(FName, Key, Data, ContentType, ContentDisposition, ContentEncoding, StorageClass, Metadata, null, Handler);
		}

		public void ReadObject(string Key, Stream Strm)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadObject(FName, Key, Strm);
		}
		/// <summary>
		/// Conditional read: Condition, DateTime and ETag are forwarded together for the storage to
		/// apply.
		/// </summary>
		public void ReadObject(string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadObject(FName, Key, Strm, Condition, DateTime, ETag);
		}

		/// <summary>
		/// The ref strings receive the object's content type, disposition and ETag from the
		/// storage; the argument after Metadata is passed null.
		/// </summary>
		public void ReadObject(string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadObject(FName, Key, Strm, Condition, DateTime, ETag, Metadata, null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
		}

		/// <summary>
		/// Same as the previous overload, with ObjContentEncoding added to the returned values.
		/// </summary>
		public void ReadObject(string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadObject(FName, Key, Strm, Condition, DateTime, ETag, Metadata, null, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
		}

		/// <summary>
		/// Offset and Size select a byte range of the object. Read is passed by ref so the storage
		/// can report how many bytes it wrote to Strm.
		/// </summary>
		public void ReadBlock(string Key, Stream Strm, long Offset, long Size, ref long Read)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadBlock(FName, Key, Strm, Offset, Size, ref Read);
		}

		/// <summary>
		/// Range read with the same condition arguments as the conditional ReadObject.
		/// </summary>
		public void ReadBlock(string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadBlock(FName, Key, Strm, Offset, Size, ref Read, Condition, DateTime, ETag);
		}

		/// <summary>
		/// Range read that also returns metadata and object headers through the ref strings; the
		/// unexposed argument is null.
		/// </summary>
		public void ReadBlock(string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadBlock(FName, Key, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
		}

		public void ReadBlock(string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, TElStringList Metadata, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().ReadBlock(FName, Key, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, null, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
		}

		/// <summary>
		/// The source is always this bucket; the destination bucket is given by name and may
		/// differ.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(string SourceKey, string DestBucketName, string DestKey, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElAWSS3DataStorageBucket b = this;
			TElCustomDataStorageObject a = b.GetStorage().CopyObject(FName, SourceKey, DestBucketName, DestKey, NewHandler);
			return a;
		}

		/// <summary>
		/// PreserveMetadata and Metadata are forwarded so the storage decides which metadata the
		/// copy carries.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(string SourceKey, string DestBucketName, string DestKey, bool PreserveMetadata, TElStringList Metadata)
		{
			TElAWSS3DataStorageBucket b = this;
			TElCustomDataStorageObject a = b.GetStorage().CopyObject(FName, SourceKey, DestBucketName, DestKey, PreserveMetadata, Metadata);
			return a;
		}

		public TElCustomDataStorageObject CopyObject(string SourceKey, string DestBucketName, string DestKey, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, bool PreserveMetadata, TElStringList Metadata)
		{
			TElAWSS3DataStorageBucket b = this;
			// Adds a condition on the source; the storage argument after Metadata is passed null.
			TElCustomDataStorageObject a = b.GetStorage().CopyObject(FName, SourceKey, DestBucketName, DestKey, Condition, DateTime, ETag, PreserveMetadata, Metadata, null);
			return a;
		}

		public TElCustomDataStorageObject CopyObject(string SourceKey, string DestBucketName, string DestKey, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag, string StorageClass, bool PreserveMetadata, TElStringList Metadata)
		{
			TElAWSS3DataStorageBucket b = this;
			// Adds StorageClass for the copy; the trailing unexposed argument is null.
			TElCustomDataStorageObject a = b.GetStorage().CopyObject(FName, SourceKey, DestBucketName, DestKey, Condition, DateTime, ETag, StorageClass, PreserveMetadata, Metadata, null);
			return a;
		}

		/// <summary>
		/// Returns the object's ACL as a string in whatever form the storage gives it.
		/// </summary>
		public string GetObjectACL(string Key)
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetObjectACL(FName, Key);
			return a;
		}

		public void SetObjectACL(string Key, string ACL)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetObjectACL(FName, Key, ACL);
		}

		public string GetRemoteETag(string Key)
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetRemoteETag(FName, Key);
			return a;
		}

		/// <summary>
		/// Deletes the remote bucket only; this object stays alive and still must be disposed.
		/// </summary>
		public void Delete()
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().DeleteBucket(FName);
		}

		public bool Exists()
		{
			TElAWSS3DataStorageBucket b = this;
			bool a = b.GetStorage().BucketExists(FName);
			return a;
		}

		public string GetLocation()
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetBucketLocation(FName);
			return a;
		}

		public string GetACL()
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetBucketACL(FName);
			return a;
		}

		/// <summary>
		/// Fills the caller's Policy object instead of returning a string.
		/// </summary>
		public void GetACL(TElAWSS3AccessControlPolicy Policy)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().GetBucketACL(FName, Policy);
		}

		public void SetACL(string ACL)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketACL(FName, ACL);
		}

		/// <summary>
		/// Structured alternative to the string overload of SetACL.
		/// </summary>
		public void SetACL(TElAWSS3AccessControlPolicy Policy)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketACL(FName, Policy);
		}

		public string GetPolicy()
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetBucketPolicy(FName);
			return a;
		}

		public void SetPolicy(string Policy)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketPolicy(FName, Policy);
		}

		public void DeletePolicy()
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().DeleteBucketPolicy(FName);
		}

		public void SetPaymentConfiguration(string PaymentConfig)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketPaymentConfiguration(FName, PaymentConfig);
		}

		/// <summary>
		/// Boolean form of the payment setting, forwarded as given.
		/// </summary>
		public void SetPaymentConfiguration(bool RequesterPays)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketPaymentConfiguration(FName, RequesterPays);
		}

		public string GetPaymentConfiguration()
		{
			TElAWSS3DataStorageBucket b = this;
			string a = b.GetStorage().GetBucketPaymentConfiguration(FName);
			return a;
		}

		public bool IsRequesterPaysBucket()
		{
			TElAWSS3DataStorageBucket b = this;
			bool a = b.GetStorage().IsRequesterPaysBucket(FName);
			return a;
		}

		public TSBAWSS3BucketVersioning GetVersioning()
		{
			TElAWSS3DataStorageBucket b = this;
			TSBAWSS3BucketVersioning a = b.GetStorage().GetBucketVersioning(FName);
			return a;
		}

		public void SetVersioning(TSBAWSS3BucketVersioning Value)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketVersioning(FName, Value);
		}

		/// <summary>
		/// The storage fills the caller's Topics and Events lists.
		/// </summary>
		public void GetNotificationConfiguration(TElStringList Topics, TElStringList Events)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().GetBucketNotificationConfiguration(FName, Topics, Events);
		}

		public void SetNotificationConfiguration(TElStringList Topics, TElStringList Events)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketNotificationConfiguration(FName, Topics, Events);
		}

		/// <summary>
		/// IndexDocument and ErrorDocument are ref so the storage can return both values.
		/// </summary>
		public void GetWebSiteConfiguration(ref string IndexDocument, ref string ErrorDocument)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().GetBucketWebSiteConfiguration(FName, ref IndexDocument, ref ErrorDocument);
		}

		public void SetWebSiteConfiguration(string IndexDocument, string ErrorDocument)
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().SetBucketWebSiteConfiguration(FName, IndexDocument, ErrorDocument);
		}

		public void DeleteWebSiteConfiguration()
		{
			TElAWSS3DataStorageBucket a = this;
			a.GetStorage().DeleteBucketWebSiteConfiguration(FName);
		}
		
		/// <summary>
		/// Read-only, because FName identifies the bucket in every forwarded call.
		/// </summary>
		public string Name
		{
			get
			{
				return FName;
			}
		}
		
		public DateTime CreationDate
		{
			get
			{
				return FCreationDate;
			}
		}
		
		/// <summary>
		/// Returns the owned list itself; callers may edit it but must not free it.
		/// </summary>
		public TElStringList CustomHeaders
		{
			get
			{
				return FCustomHeaders;
			}
		}
	}

	public partial class TElAWSS3DataStorageListState : TSBDisposableBase
	{
		
		/// <summary>
		/// Bucket the listing runs against, fixed at construction.
		/// </summary>
		protected internal string FBucketName;
		
		protected internal string FPrefix;
		
		protected internal string FDelimiter;
		
		/// <summary>
		/// Owned copy of the caller's prefix list, made in the constructor.
		/// </summary>
		protected internal TElStringList FPrefixes;
		
		protected internal TElStringList FHeaders;
		
		/// <summary>
		/// Marker from the last page. Once FExecuted is true, a null or empty value means no
		/// further pages remain.
		/// </summary>
		protected internal string FLastMarker;
		
		/// <summary>
		/// False until a page has been fetched, so Completed cannot report completion before the
		/// first ListNext.
		/// </summary>
		protected internal bool FExecuted;


		/// <summary>
		/// Frees both owned lists when Disposing is true; base.Dispose runs in finally.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!fxg) {
				try {
					if (Disposing) {
						object tempObj = FPrefixes;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FPrefixes = tempObj as TElStringList;
						tempObj = FHeaders;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FHeaders = tempObj as TElStringList;
					}
				} finally {
					base.Dispose(Disposing);
				}
			}
		}
		
		/// <summary>
		/// Prefixes and Headers are copied with Assign into new lists, so the caller may change or
		/// free its own lists afterwards; a null argument gives an empty list.
		/// </summary>
		public TElAWSS3DataStorageListState(string BucketName, string Prefix, string Delimiter, TElStringList Prefixes, TElStringList Headers)
		{
			FBucketName = BucketName;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			FPrefixes = new TElStringList();
			if (Prefixes != null)
				FPrefixes.Assign(Prefixes);
			FHeaders = new TElStringList();
			if (Headers != null)
				FHeaders.Assign(Headers);
			FExecuted = false;
		}

		/// <summary>
		/// True only after a fetch has run and the marker is empty. Example: FExecuted false with
		/// FLastMarker null gives false; FExecuted true with marker "k1" gives false; FExecuted
		/// true with marker null or "" gives true.
		/// </summary>
		public bool Completed()
		{
			bool d;
			if (FExecuted) {
				string b = FLastMarker;
				int c;
				if (b != null) {
					c = b.Length;
				} else {
					c = 0;
				}
				d = c == 0;
			} else {
				d = false;
			}
			bool a = d;
			return a;
		}
		
		/// <summary>
		/// Returns the owned list itself, not a copy.
		/// </summary>
		public TElStringList Prefixes
		{
			get
			{
				return FPrefixes;
			}
		}
	}

	public partial class TElAWSS3AccessControlPolicy : TSBDisposableBase
	{
		
		/// <summary>
		/// Holds TElAWSS3AccessControlGrant instances owned by this policy: AddGrant creates them,
		/// and RemoveGrant and ClearGrants dispose them.
		/// </summary>
		protected internal SBLists.ArrayList FGrants;
		
		protected internal string FOwnerID;
		
		protected internal string FOwnerDisplayName;


		/// <summary>
		/// Casts with as, so a slot holding anything other than a grant yields null; an
		/// out-of-range Index is left to the ArrayList.
		/// </summary>
		protected internal TElAWSS3AccessControlGrant GetGrant(int Index)
		{
			TElAWSS3AccessControlGrant a = FGrants[Index] as TElAWSS3AccessControlGrant;
			return a;
		}

		protected internal int GetGrantCount()
		{
			int a = FGrants.Count;
			return a;
		}
		
		/// <summary>
		/// ClearGrants runs before the list is freed so every grant is disposed, not just dropped.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			TElAWSS3AccessControlPolicy b = this;
			if (!fxg) {
				try {
					if (Disposing) {
						b.ClearGrants();
						object tempObj = FGrants;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FGrants = tempObj as SBLists.ArrayList;
					}
					fxg = true;
				} finally {
					base.Dispose(Disposing);
				}
			}
		}

        public TElAWSS3AccessControlPolicy()
		{
			FGrants = new SBLists.ArrayList();
		}

		/// <summary>
		/// Appends a new empty grant and returns its index; the caller fills it in through the
		/// Grants indexer.
		/// </summary>
		public int AddGrant()
		{
			int a = FGrants.Add(new TElAWSS3AccessControlGrant());
			return a;
		}

		/// <summary>
		/// Disposes the grant before removing it, and every later index shifts down by one.
		/// </summary>
		public void RemoveGrant(int Index)
		{
			(FGrants[Index] as TElAWSS3AccessControlGrant).Dispose();
			FGrants.RemoveAt(Index);
		}

		/// <summary>
		/// b starts at Count - 1 and, if not negative, becomes Count, so the loop visits indices 0
		/// to Count - 1. Example: 3 grants gives b = 2, raised to 3, disposing 0, 1 and 2; 0 grants
		/// gives b = -1, the loop is skipped and Clear still runs.
		/// </summary>
		public void ClearGrants()
		{
			int a;
			int b = FGrants.Count - 1;
			a = 0;
			if (a <= b) {
				b++;
				do {
					(FGrants[a] as TElAWSS3AccessControlGrant).Dispose();
					a++;
				} while (a != b);
			}
			FGrants.Clear();
		}

		/// <summary>
		/// Builds the document by string concatenation. The Owner element appears only if ID or
		/// DisplayName is non-empty, and each child appears only if its own value is non-empty.
		/// Example: ID "abc" with DisplayName "" gives
		/// &lt;Owner&gt;&lt;ID&gt;abc&lt;/ID&gt;&lt;/Owner&gt;.
		/// </summary>
		public string SaveToXML()
		{
			int a;
			string b = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><AccessControlPolicy xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">";
			string d = FOwnerID;
			int e;
			if (d != null) {
				e = d.Length;
			} else {
				e = 0;
			}
			bool h;
			if (e > 0) {
				h = true;
			} else {
				string f = FOwnerDisplayName;
				int g;
				if (f != null) {
					g = f.Length;
				} else {
					g = 0;
				}
				h = g > 0;
			}
			if (h) {
				b += "<Owner>";
				string i = FOwnerID;
				int j;
				if (i != null) {
					j = i.Length;
				} else {
					j = 0;
				}
				if (j > 0) {
					b = b + "<ID>" + FOwnerID + "</ID>";
				}
				string k = FOwnerDisplayName;
				int l;
				if (k != null) {
					l = k.Length;
				} else {
					l = 0;
				}
				if (l > 0) {
					b = b + "<DisplayName>" + FOwnerDisplayName + "</DisplayName>";
				}
				b += "</Owner>";
			}
			// Each grant adds its own XML in list order; with no grants the AccessControlList
			// element is written empty.
			b += "<AccessControlList>";
			int c = FGrants.Count - 1;
			a = 0;
			if (a <= c) {
				c++;
				do {
					b += (FGrants[a] as TElAWSS3AccessControlGrant).SaveToXML();
					a++;
				} while (a != c);
			}
			b += "</AccessControlList></AccessControlPolicy>";
			return b;
		}

		/// <summary>
		/// Encodes the string as UTF-8 into a memory stream and delegates to the stream overload.
		/// </summary>
		public void LoadFromXML(string Xml)
		{
			TElAWSS3AccessControlPolicy i = this;
			MemoryStream a = new MemoryStream();
			try {
				byte[] b = SBStrUtils.__Global.StrToUTF8(Xml);
				// Writes zero bytes if the conversion yields null.
				a.Write(b, 0, b?.Length ?? 0);
				// Rewinds to the start; without this the parser would begin at the end of the
				// bytes just written.
				a.Position = 0;
				i.LoadFromXML((Stream)a);
			} finally {
				object tempObj = a;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				a = tempObj as MemoryStream;
			}
		}

		/// <summary>
		/// The root element is checked before Reset, so a document with the wrong root throws and
		/// leaves the current owner and grants untouched.
		/// </summary>
		public void LoadFromXML(Stream XmlStream)
		{
			TElAWSS3AccessControlPolicy l = this;
			SBXMLCore.TElXMLDOMDocument a = new SBXMLCore.TElXMLDOMDocument();
			try {
				a.LoadFromStream(XmlStream, false, 4, "utf-8", false);
				// The root's local name is compared with CompareStr, and a non-zero result means
				// it is not AccessControlPolicy.
				if (SBUtils.__Global.CompareStr(a.DocumentElement.LocalName, "AccessControlPolicy") != 0) {
					throw new EElAWSS3Error(129035, "Unexpected message");
				}
				l.Reset();
				// Without an Owner element the owner fields keep the empty values Reset gave them.
				SBXMLCore.TElXMLDOMNode b = a.DocumentElement.FindNode("Owner");
				if (b != null) {
					SBXMLCore.TElXMLDOMNode c = b.FindNode("ID");
					FOwnerID = __Global.GetNodeInnerXML(c);
					c = b.FindNode("DisplayName");
					FOwnerDisplayName = __Global.GetNodeInnerXML(c);
				}
				b = a.DocumentElement.FindNode("AccessControlList");
				if (b != null) {
					SBXMLCore.TElXMLDOMNodeList d = b.ChildNodes;
					if (d != null) {
						int e;
						int f;
						int g = d.Length - 1;
						e = 0;
						if (e <= g) {
							g++;
							do {
								// Only element children named Grant are loaded; text nodes and
								// other elements are skipped.
								if (d[e] is SBXMLCore.TElXMLDOMElement && SBUtils.__Global.CompareStr(d[e].LocalName, "Grant") == 0) {
									// The grant is added before loading so LoadFromXML can fill it
									// in place; on failure its index f is used to take it out
									// again.
									f = l.AddGrant();
									try {
										l.GetGrant(f).LoadFromXML(d[e] as SBXMLCore.TElXMLDOMElement);
									} catch (Exception h) {
										// If the handler returns true the exception propagates.
										// Otherwise the partly loaded grant is removed and the
										// loop moves on to the next child.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(h, "")) {
											throw;
										}
										l.RemoveGrant(f);
									}
								}
								e++;
							} while (e != g);
						}
					}
				}
			} finally {
				// The DOM document is freed in finally whether parsing succeeds or throws.
				object tempObj = a;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				a = tempObj as SBXMLCore.TElXMLDOMDocument;
			}
		}

		/// <summary>
		/// Empties both owner strings and disposes all grants; LoadFromXML calls it before reading
		/// a new document.
		/// </summary>
		public void Reset()
		{
			TElAWSS3AccessControlPolicy a = this;
			FOwnerID = "";
			FOwnerDisplayName = "";
			a.ClearGrants();
		}
		
		/// <summary>
		/// IndexerName makes the indexer appear as Grants to languages that access indexers by
		/// name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Grants")]
		public TElAWSS3AccessControlGrant this[int Index]
		{
			get
			{
				TElAWSS3AccessControlPolicy a = this;
				return a.GetGrant(Index);
			}
		}
		
		public int GrantCount
		{
			get
			{
				TElAWSS3AccessControlPolicy a = this;
				return a.GetGrantCount();
			}
		}
		
		public string OwnerID
		{
			get
			{
				return FOwnerID;
			}
			set
			{
				FOwnerID = value;
			}
		}
		
		public string OwnerDisplayName
		{
			get
			{
				return FOwnerDisplayName;
			}
			set
			{
				FOwnerDisplayName = value;
			}
		}
	}
}
