/*
 * Represents one named object inside a container of a Windows Azure storage account and caches its
 * properties: ETag, sizes, content headers, lock, lease and copy status, and metadata. Every
 * operation goes to the owning TElWinAzureDataStorage through GetStorage, which throws when no
 * storage was given. Some overloads hand the storage the whole object; others pass only the
 * container and object name, optionally with a shared access signature. The internal parameter
 * classes bundle a container, name, headers and signature with the extra inputs of a write, read
 * or copy request, and the read parameters also carry writable output fields.
 */
using System;
using System.IO;
using SBUtils;
using SBConstants;
using SBStringList;
using SBSimpleStreamingXML;
using SBXMLParser;
using SBSimpleSymbolicInfo;
using SBMemBitArray;
using SBTypes;
using SBPEM;
using SBBlocks;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBInputStreams;
using SBWinAzureAuthenticationSchema;
using SBJSONParser;
using SBSocket;
using SBMIME;
using SBHMAC;
using SBCrypto;
using SBSubmitAuth;
using SBIdentifierList;
using SBTSPCommon;
using SBHTTPUtils;
using SBHTTPClient;
using SBAzureSigning;
using SBXMLUtils;
using SBXMLDefs;
using SBDataStorage;
namespace SBWinAzureDataStorage
{
	/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Create/*"/>
	[PopulateAsyncMethods(true)]
	public partial class TElWinAzureDataStorageObject : TElCustomDataStorageObject
	{
		/// <summary>
		/// Owning storage that performs every remote operation. It may be null, in which case each
		/// operation fails in GetStorage. Assign does not change it, so an object that receives
		/// another's state keeps its own storage.
		/// </summary>
		protected internal TElWinAzureDataStorage FStorage;
		protected internal String FContainerName;
		protected internal DateTime FLastModified;
		protected internal bool FLocked;
		protected internal String FETag;
		/// <summary>
		/// Size of the object. Init sets it to -1, which no real length can be, so a size that was
		/// never filled in can be told apart from an empty object of 0 bytes.
		/// </summary>
		protected internal Int64 FSize;
		protected internal Int64 FAllocatedSize;
		protected internal String FContentType;
		protected internal String FContentEncoding;
		protected internal String FContentLanguage;
		protected internal String FContentMD5;
		protected internal Int64 FSequenceNumber;
		protected internal String FCopyStatus;
		protected internal String FLeaseStatus;
		/// <summary>
		/// Metadata list owned by this object. Both constructors create it, Init empties it, Assign
		/// refills it in place and Dispose frees it. The Metadata property returns this same
		/// instance, not a copy.
		/// </summary>
		protected internal TElStringList FMetadata;
		/// <summary>
		/// Assign fills it through CloneArray of the source's array, and Init resets it through
		/// EmptyArray.
		/// </summary>
		protected internal Byte[] FPlainSecMetadata;
		/// <summary>
		/// Custom header list created in the constructors and freed in Dispose. Init and Assign
		/// leave it alone, so a clone starts with an empty list.
		/// </summary>
		protected internal TElStringList FCustomHeaders;

		/// <summary>
		/// Resets the cached properties to their defaults. It calls FMetadata.Clear, so the list
		/// must already exist: both constructors create FMetadata before calling Init, and calling
		/// Init first would throw a NullReferenceException. The container name, object name, custom
		/// headers and storage are not touched.
		/// </summary>
		protected internal void Init()
		{
			// Starts at the local time when Init runs, not at DateTime.MinValue.
			FLastModified = DateTime.Now;
			FETag = "";
			FSize = -1;
			FContentType = "";
			FContentEncoding = "";
			FContentLanguage = "";
			FContentMD5 = "";
			FLocked = false;
			FSequenceNumber = 0;
			FAllocatedSize = 0;
			// Clear empties the list in place, so references handed out earlier by the Metadata
			// property still point to this list.
			FMetadata.Clear();
			FCopyStatus = "";
			FLeaseStatus = "";
			FPlainSecMetadata = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Single gate for all operations below. It returns the storage, or raises
		/// EElWinAzureDataStorageError with code 129043 when FStorage is null, so a missing storage
		/// shows up as a library error at call time rather than as a NullReferenceException.
		/// </summary>
		protected internal TElWinAzureDataStorage GetStorage()
		{
			if (FStorage == null)
				throw new EElWinAzureDataStorageError(129043/*SB_WINAZURE_ERROR_NO_AZURE_CONTROL*/, "Windows Azure storage component not found");
			
			return FStorage;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Destroy/Dispose[@Disposing='true']/*"/>
		protected override void Dispose(bool Disposing)
		{
			// The FDisposed check turns repeated calls into no-ops, and that includes the call to
			// the base Dispose.
			if (!FDisposed)
			{
				// The try/finally runs base.Dispose even if freeing a list throws. In that case
				// FDisposed stays false, because its assignment comes after the frees.
				try
				{
					// The owned lists are freed only when Disposing is true; a call with false
					// just marks the object as disposed.
					if (Disposing)
					{
						// FreeAndNil takes a ref object, and a ref argument must match the
						// parameter type exactly. Each list therefore goes through this
						// object-typed local, and the result is cast back into the field.
						object tempObject;
						{
							tempObject = (Object)FMetadata;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							FMetadata = (TElStringList)tempObject;
						}
						{
							tempObject = (Object)FCustomHeaders;
							SBUtils.__Global.FreeAndNil(ref tempObject);
							FCustomHeaders = (TElStringList)tempObject;
						}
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
		/// Creates an empty object and assigns the storage to it.
		/// </summary>
		/// <param name="Storage">
		/// The TSBWinAzureDataStorage object to be assigned to the object.
		/// </param>
		public TElWinAzureDataStorageObject(TElWinAzureDataStorage Storage)
		{
			// Container and object name are left unset here. The lists must be created before
			// Init, which clears FMetadata.
			FStorage = Storage;
			FMetadata = new TElStringList();
			FCustomHeaders = new TElStringList();
			Init();
		}

		/// <summary>
		/// Creates an object with the specified container and object names and assigns the storage to it.
		/// </summary>
		/// <param name="Storage">
		/// The TSBWinAzureDataStorage object to be assigned to the object.
		/// </param>
		/// <param name="ContainerName">
		/// The name of the object's container.
		/// </param>
		/// <param name="Name">
		/// The object name.
		/// </param>
		public TElWinAzureDataStorageObject(TElWinAzureDataStorage Storage, String ContainerName, String Name)
		{
			// Same as the other constructor, but it also sets the container and object name. Init
			// does not touch these two fields, so their order relative to Init does not matter.
			FStorage = Storage;
			FMetadata = new TElStringList();
			FCustomHeaders = new TElStringList();
			FContainerName = ContainerName;
			FName = Name;
			Init();
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Assign/*"/>
		public override void Assign(TElCustomDataStorageObject Source)
		{
			// The is check fails both for another storage object type and for null. Either case
			// raises code 129030 before any field changes.
			if (!(Source is TElWinAzureDataStorageObject))
				throw new EElWinAzureDataStorageError(129030/*SB_WINAZURE_ERROR_BAD_PARAMETERS*/, "Bad parameters");
			
			// The base class copies its own state first. The assignments below then add to it, and
			// FName is set again from the source.
			base.Assign(Source);

			// The copy covers container, name, time, ETag, sizes, content headers, lock state,
			// sequence number and metadata. CopyStatus, LeaseStatus, CustomHeaders and FStorage
			// are not taken from the source.
			FContainerName = ((Source as TElWinAzureDataStorageObject).FContainerName);
			FName = ((Source as TElWinAzureDataStorageObject).FName);
			FLastModified = ((Source as TElWinAzureDataStorageObject).FLastModified);
			FETag = ((Source as TElWinAzureDataStorageObject).FETag);
			FSize = ((Source as TElWinAzureDataStorageObject).FSize);
			FContentType = ((Source as TElWinAzureDataStorageObject).FContentType);
			FContentEncoding = ((Source as TElWinAzureDataStorageObject).FContentEncoding);
			FContentLanguage = ((Source as TElWinAzureDataStorageObject).FContentLanguage);
			FContentMD5 = ((Source as TElWinAzureDataStorageObject).FContentMD5);
			FLocked = ((Source as TElWinAzureDataStorageObject).FLocked);
			FSequenceNumber = ((Source as TElWinAzureDataStorageObject).FSequenceNumber);
			FAllocatedSize = ((Source as TElWinAzureDataStorageObject).FAllocatedSize);
            // Copies entries into this object's existing list rather than taking the source's
            // list, so each object keeps owning, and later freeing, its own list.
            FMetadata.Assign(((Source as TElWinAzureDataStorageObject).FMetadata));
			FPlainSecMetadata = SBUtils.__Global.CloneArray(((Source as TElWinAzureDataStorageObject).FPlainSecMetadata));
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Clone/*"/>
		public override TElCustomDataStorageObject Clone()
		{
			// Builds a new object on the same storage and copies state through Assign. The clone
			// shares FStorage and has its own metadata list. Its CopyStatus, LeaseStatus and
			// CustomHeaders keep the values set by the constructor and Init.
			TElCustomDataStorageObject Result = new TElWinAzureDataStorageObject(FStorage);
			Result.Assign(this);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Delete/*"/>
		public void Delete()
		{
			// Deletes by container and object name only; no cached property of this instance
			// changes here.
			GetStorage().DeleteObject(FContainerName, FName);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Delete1/*"/>
		public void Delete(String SharedAccessSignature)
		{
			// Same delete, with the shared access signature added to the storage call.
			GetStorage().DeleteObject(FContainerName, FName, SharedAccessSignature);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Exists/*"/>
		public bool Exists()
		{
			// Asks the storage by name. The answer is returned directly and not kept in any field.
			bool Result = GetStorage().ObjectExists(FContainerName, FName);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Exists1/*"/>
		public bool Exists(String SharedAccessSignature)
		{
			bool Result = GetStorage().ObjectExists(FContainerName, FName, SharedAccessSignature);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Refresh/*"/>
		public void Refresh()
		{
			// Passes the object itself rather than its names, so the storage gets this instance
			// for the refresh.
			GetStorage().RefreshObject(this);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Refresh1/*"/>
		public void Refresh(String SharedAccessSignature)
		{
			GetStorage().RefreshObject(this, SharedAccessSignature);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Write/*"/>
		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			// Writes Data through the storage, passing this object and the security handler; this
			// overload supplies no content headers or metadata.
			GetStorage().WriteObject(this, Data, Handler);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Write2/*"/>
		public void Write(Stream Data, String ContentType, String ContentEncoding, String ContentLanguage,
			TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			// Object-based write with explicit content headers and metadata; null goes into the
			// argument between Metadata and Handler.
			GetStorage().WriteObject(this, Data, ContentType, ContentEncoding, ContentLanguage, 
				Metadata, null, Handler);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Write3/*"/>
		public void Write(String SharedAccessSignature, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			// Name-based variant: only container, object name and the shared access signature
			// reach the storage, not this instance.
			GetStorage().WriteObject(FContainerName, FName, SharedAccessSignature, Data, Handler);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Write4/*"/>
		public void Write(String SharedAccessSignature, Stream Data, String ContentType, String ContentEncoding,
			String ContentLanguage, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			// Name-based write with content headers and metadata; null again fills the argument
			// before Handler.
			GetStorage().WriteObject(FContainerName, FName, SharedAccessSignature, Data, ContentType,
				ContentEncoding, ContentLanguage, Metadata, null, Handler);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Write5/*"/>
		public void Write(String SharedAccessSignature, Stream Data, String ContentType, String ContentEncoding,
			String ContentLanguage, String ContentMD5, TElStringList Metadata)
		{
			// Takes a ContentMD5 value and no security handler; null is passed as the last
			// argument of the storage call.
			GetStorage().WriteObject(FContainerName, FName, SharedAccessSignature, Data, ContentType,
				ContentEncoding, ContentLanguage, ContentMD5, Metadata, null);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read/*"/>
		public void Read(Stream Strm)
		{
			// Reads the object's content into Strm through the storage, handing over this
			// instance.
			GetStorage().ReadObject(this, Strm);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read1/*"/>
		public void Read(Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, 
			Int64 SeqNum)
		{
			// Adds an access condition with a date, ETag and sequence number. All four are
			// forwarded unchanged, and the storage decides how they apply.
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag, SeqNum);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read2/*"/>
		public void Read(Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag,
			Int64 SeqNum, TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage, 
			ref String ObjETag)
		{
			// The ref strings are forwarded by reference, so whatever the storage assigns to them
			// reaches the caller. Metadata is passed as given, and null fills the argument after
			// it.
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, 
				ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read3/*"/>
		public void Read(Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag,
			Int64 SeqNum, TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage, 
			ref String ObjContentMD5, ref String ObjETag)
		{
			// Same as the previous overload, with one more ref output, ObjContentMD5.
			GetStorage().ReadObject(this, Strm, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, 
				ref ObjContentEncoding, ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read4/*"/>
		public void Read(String SharedAccessSignature, Stream Strm)
		{
			// Signature-based read that sends only the container and object name, not this
			// instance.
			GetStorage().ReadObject(FContainerName, FName, SharedAccessSignature, Strm);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read5/*"/>
		public void Read(String SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, 
			DateTime DateTime, String ETag, Int64 SeqNum)
		{
			// Unlike the other signature overloads, this one hands the whole object to the storage
			// together with the signature and access condition.
			GetStorage().ReadObject(this, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read6/*"/>
		public void Read(String SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, TElStringList Metadata, ref String ObjContentType,
			ref String ObjContentEncoding, ref String ObjContentLanguage, 
			ref String ObjETag)
		{
			// Name-based read with outputs: container, name and signature go to the storage, and
			// the ref strings receive what the storage assigns.
			GetStorage().ReadObject(FContainerName, FName, SharedAccessSignature, Strm, Condition, 
				DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, 
				ref ObjContentLanguage, ref ObjETag);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Read7/*"/>
		public void Read(string SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, 
			DateTime DateTime, String ETag, Int64 SeqNum, 
			TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage, 
			ref String ObjContentMD5, ref String ObjETag)
		{
			// Name-based counterpart of the object-based read that returns ObjContentMD5.
			GetStorage().ReadObject(FContainerName, FName, SharedAccessSignature, Strm, Condition, 
				DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, 
				ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock/*"/>
		public void ReadBlock(Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read)
		{
			// Reads the range given by Offset and Size into Strm. The storage sets Read, which
			// reaches the caller through the ref parameter. Offset and Size are not checked here.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock1/*"/>
		public void ReadBlock(Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum)
		{
			// Ranged read whose access condition, date, ETag and sequence number are forwarded
			// unchanged.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock2/*"/>
		public void ReadBlock(Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum,
			TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding,
			ref String ObjContentLanguage, 
			ref String ObjETag)
		{
			// Ranged read with metadata and ref outputs; null fills the argument after Metadata,
			// as in the matching Read overloads.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, 
				Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock3/*"/>
		public void ReadBlock(Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum,
			TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage, 
			ref String ObjContentMD5, ref String ObjETag)
		{
			// Same as the previous ranged read, with an extra ObjContentMD5 output.
			GetStorage().ReadBlock(this, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, 
				Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, 
				ref ObjContentMD5, ref ObjETag);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock4/*"/>
		public void ReadBlock(String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read)
		{
			// Signature-based ranged read that passes the container and object name rather than
			// this instance.
			GetStorage().ReadBlock(FContainerName, FName, SharedAccessSignature, Strm, Offset, Size, ref Read);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock5/*"/>
		public void ReadBlock(String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum)
		{
			// Name-based ranged read with an access condition.
			GetStorage().ReadBlock(FContainerName, FName, SharedAccessSignature, Strm, Offset, Size, ref Read, 
				Condition, DateTime, ETag, SeqNum);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock6/*"/>
		public void ReadBlock(String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum, 
			TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage,
			ref String ObjETag)
		{
			// Name-based ranged read with ref outputs; Read and the strings are filled by the
			// storage.
			GetStorage().ReadBlock(FContainerName, FName, SharedAccessSignature, Strm, Offset, Size, ref Read, 
				Condition, DateTime, ETag, SeqNum, Metadata, 
				null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.ReadBlock7/*"/>
		public void ReadBlock(String SharedAccessSignature, Stream Strm, Int64 Offset, Int64 Size, ref Int64 Read, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum, 
			TElStringList Metadata, ref String ObjContentType, ref String ObjContentEncoding, 
			ref String ObjContentLanguage, 
			ref String ObjContentMD5, ref String ObjETag)
		{
			// Name-based ranged read that also returns ObjContentMD5.
			GetStorage().ReadBlock(FContainerName, FName, SharedAccessSignature, Strm, Offset, Size, ref Read, 
				Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, 
				ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy/*"/>
		public TElCustomDataStorageObject Copy(String DestContainerName, String DestName, TElCustomDataStorageSecurityHandler NewHandler)
		{
			// Copies to DestContainerName and DestName through the storage, passing this object
			// and NewHandler. The returned object comes from the storage, not from Clone.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(this, DestContainerName, DestName, 
				NewHandler);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy1/*"/>
		public TElCustomDataStorageObject Copy(String DestContainerName, String DestName, bool PreserveMetadata, TElStringList Metadata)
		{
			// Name-based copy; PreserveMetadata and Metadata are forwarded as given.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(FContainerName, FName, 
				DestContainerName, DestName, PreserveMetadata, Metadata);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy2/*"/>
		public TElCustomDataStorageObject Copy(String DestContainerName, String DestName, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, 
			TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag, 
			bool PreserveMetadata, TElStringList Metadata)
		{
			// Adds access conditions for the source (Condition, DateTime, ETag) and the
			// destination (DestCondition, DestDateTime, DestETag); null fills the last argument.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(FContainerName, FName, 
				DestContainerName, DestName, Condition, DateTime, ETag, DestCondition, DestDateTime, 
				DestETag, PreserveMetadata, Metadata, null);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy3/*"/>
		public TElCustomDataStorageObject Copy(String SharedAccessSignature, String DestContainerName, 
			String DestName, String DestSharedAccessSignature, TElCustomDataStorageSecurityHandler NewHandler)
		{
			// Signature-based copy in which the source and the destination each carry their own
			// shared access signature.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(FContainerName, FName, SharedAccessSignature,
				DestContainerName, DestName, DestSharedAccessSignature, NewHandler);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy4/*"/>
		public TElCustomDataStorageObject Copy(String SharedAccessSignature, String DestContainerName, 
			String DestName, String DestSharedAccessSignature, bool PreserveMetadata, TElStringList Metadata)
		{
			// Signature-based copy that also forwards PreserveMetadata and Metadata.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(FContainerName, FName, 
				SharedAccessSignature, DestContainerName, DestName, DestSharedAccessSignature, PreserveMetadata, Metadata);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Copy5/*"/>
		public TElCustomDataStorageObject Copy(String SharedAccessSignature, String DestContainerName, 
			String DestName, String DestSharedAccessSignature, TSBWinAzureObjectAccessCondition Condition, 
			DateTime DateTime, String ETag, TSBWinAzureObjectAccessCondition DestCondition, 
			DateTime DestDateTime, String DestETag, 
			bool PreserveMetadata, TElStringList Metadata)
		{
			// Signature-based copy with source and destination conditions; null again fills the
			// last argument.
			TElCustomDataStorageObject Result = GetStorage().CopyObject(FContainerName, FName, SharedAccessSignature,
				DestContainerName, DestName, DestSharedAccessSignature, Condition, DateTime, ETag,
				DestCondition, DestDateTime, DestETag, PreserveMetadata, Metadata, null);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.GetACL/*"/>
		public String GetACL()
		{
			// The ACL string comes from the storage and is not cached in this instance.
			String Result = GetStorage().GetObjectACL(this);
			return Result;

		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.SetACL/*"/>
		public void SetACL(String ACL)
		{
			GetStorage().SetObjectACL(this, ACL);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.GetLocalETag/*"/>
		public String GetLocalETag(Stream Stream)
		{
			// No field of this object except FStorage is used; the storage works from the given
			// stream.
			String Result = GetStorage().GetLocalETag(Stream);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.GetLocalETag1/*"/>
		public String GetLocalETag(String Filename)
		{
			String Result = GetStorage().GetLocalETag(Filename);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.GetRemoteETag/*"/>
		public String GetRemoteETag()
		{
			// Asks the storage for the remote ETag of this object; FETag is not assigned here.
			String Result = GetStorage().GetRemoteETag(this);
			return Result;
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.Resize/*"/>
		public void Resize(Int64 NewSize)
		{
			// Sends NewSize by container and object name. FAllocatedSize is not updated here, so
			// AllocatedSize keeps its old value until something else sets it.
			GetStorage().SetObjectAllocatedSize(FContainerName, FName, NewSize);
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Methods/TSBWinAzureDataStorageObject.CreateSharedAccessSignature/*"/>
		public string CreateSharedAccessSignature(TElWinAzureSingleAccessPolicy Policy)
		{
			// The signature is built by the storage from this object and Policy.
			string Result = GetStorage().CreateSharedAccessSignature(this, Policy);
			return Result;
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ContainerName/*"/>
		public String ContainerName
		{
			// Read-only. Within this class, only the named constructor and Assign set the value.
			get
			{
				return FContainerName;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/LastModified/*"/>
		public DateTime LastModified
		{
			get
			{
				// Holds the local time taken in Init until another value is assigned.
				return FLastModified;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ETag/*"/>
		public String ETag
		{
			get
			{
				return FETag;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/Size/*"/>
		public Int64 Size
		{
			get
			{
				// Returns -1 while no size has been assigned since Init.
				return FSize;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/AllocatedSize/*"/>
		public Int64 AllocatedSize
		{
			get
			{
				return FAllocatedSize;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ContentType/*"/>
		public String ContentType
		{
			get
			{
				return FContentType;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ContentEncoding/*"/>
		public String ContentEncoding
		{
			get
			{
				return FContentEncoding;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ContentLanguage/*"/>
		public String ContentLanguage
		{
			get
			{
				return FContentLanguage;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/ContentMD5/*"/>
		public String ContentMD5
		{
			get
			{
				return FContentMD5;
			}
			// The only cached property with a public setter; the value is stored as given, without
			// checks.
			set
			{
				FContentMD5 = value;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/SequenceNumber/*"/>
		public Int64 SequenceNumber
		{
			get
			{
				return FSequenceNumber;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/Locked/*"/>
		public bool Locked
		{
			get
			{
				return FLocked;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/CopyStatus/*"/>
		public String CopyStatus
		{
			get
			{
				return FCopyStatus;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/LeaseStatus/*"/>
		public String LeaseStatus
		{
			get
			{
				return FLeaseStatus;
			}
		}
		
		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/Metadata/*"/>
		public TElStringList Metadata
		{
			// Returns the owned list itself, so a caller's changes alter this object's metadata.
			// The list is freed together with the object in Dispose.
			get
			{
				return FMetadata;
			}
		}

		/// <include file="sbwinazuredatastoragedocs.xml" path="//TSBWinAzureDataStorageObject/Properties/CustomHeaders/*"/>
		public TElStringList CustomHeaders
		{
			get
			{
				// Returns the owned header list itself, so headers added by the caller stay on
				// this object; Clone and Assign do not carry them over.
				return FCustomHeaders;
			}
		}
	}

	/// <summary>
	/// Bundles the inputs of a write: content headers, metadata, an initial size and a lease ID, on
	/// top of the container, name, headers and signature held by the base class. Lists are stored
	/// by reference, not copied.
	/// </summary>
	internal class TElWinAzureObjectWriteParams : TElWinAzureBaseParams
	{
		protected String FContentType;
		protected String FContentEncoding;
		protected String FContentLanguage;
		protected String FContentMD5;
		protected TElStringList FMetadata;
		protected Int64 FInitialSize;
		protected String FLeaseID;

		/// <summary>
		/// Write without a signature: the base class sets the signature to an empty string, and
		/// ContentMD5 starts empty.
		/// </summary>
		public TElWinAzureObjectWriteParams(String ContainerName, String Name, String ContentType,
			String ContentEncoding, String ContentLanguage, TElStringList Metadata, TElStringList Headers,
			 Int64 InitialSize, String LeaseID): 
			base(ContainerName, Name, Headers)
		{
			FContentType = ContentType;
			FContentEncoding = ContentEncoding;
			FContentLanguage = ContentLanguage;
			FContentMD5 = "";
			FMetadata = Metadata;
			FInitialSize = InitialSize;
			FLeaseID = LeaseID;
		}

		/// <summary>
		/// Write with a signature; the lease ID is set to an empty string instead of being taken
		/// from a parameter.
		/// </summary>
		public TElWinAzureObjectWriteParams(String ContainerName, String Name, String SharedAccessSignature,
			String ContentType, String ContentEncoding, String ContentLanguage, TElStringList Metadata, 
			TElStringList Headers, Int64 InitialSize):
			base(ContainerName, Name, SharedAccessSignature, Headers)
		{
			FContentType = ContentType;
			FContentEncoding = ContentEncoding;
			FContentLanguage = ContentLanguage;
			FContentMD5 = "";
			FMetadata = Metadata;
			FInitialSize = InitialSize;
			FLeaseID = "";
		}
		
		/// <summary>
		/// Same as the signature constructor, but it also stores ContentMD5.
		/// </summary>
		public TElWinAzureObjectWriteParams(String ContainerName, String Name, String SharedAccessSignature,
			String ContentType, String ContentEncoding, String ContentLanguage, String ContentMD5,
			TElStringList Metadata, TElStringList Headers, Int64 InitialSize):
			base(ContainerName, Name, SharedAccessSignature, Headers)
		{
			FContentType = ContentType;
			FContentEncoding = ContentEncoding;
			FContentLanguage = ContentLanguage;
			FContentMD5 = ContentMD5;
			FMetadata = Metadata;
			FInitialSize = InitialSize;
			FLeaseID = "";
		}

		public String ContentType
		{
			get
			{
				return FContentType;
			}
		}

		public String ContentEncoding
		{
			get
			{
				return FContentEncoding;
			}
		}

		public String ContentLanguage
		{
			get
			{
				return FContentLanguage;
			}
		}

		public String ContentMD5
		{
			get
			{
				return FContentMD5;
			}
		}

		public TElStringList Metadata
		{
			get
			{
				return FMetadata;
			}
		}

		public Int64 InitialSize
		{
			get
			{
				return FInitialSize;
			}
		}

		public String LeaseID
		{
			get
			{
				return FLeaseID;
			}
		}

	}

	/// <summary>
	/// Common part of all parameter objects: container, object name, header list and shared access
	/// signature, each read-only after construction. Headers is stored by reference and nothing
	/// here frees it.
	/// </summary>
	internal class TElWinAzureBaseParams : SBBaseClasses.TSBDisposableBase
	{
		protected String FContainerName;
		protected String FName;
		protected TElStringList FHeaders;
		protected String FSharedAccessSignature;

		/// <summary>
		/// When no signature is given, it becomes an empty string, so this constructor never leaves
		/// it null.
		/// </summary>
		public TElWinAzureBaseParams(String ContainerName, String Name, TElStringList Headers)
		{
			FContainerName = ContainerName;
			FName = Name;
			FHeaders = Headers;
			FSharedAccessSignature = "";
		}

		public TElWinAzureBaseParams(String ContainerName, String Name, String SharedAccessSignature,
			TElStringList Headers)
		{
			FContainerName = ContainerName;
			FName = Name;
			FHeaders = Headers;
			FSharedAccessSignature = SharedAccessSignature;
		}

		public String ContainerName
		{
			get
			{
				return FContainerName;
			}
		}

		public String Name
		{
			get
			{
				return FName;
			}
		}

		public TElStringList Headers
		{
			get
			{
				return FHeaders;
			}
		}

		public String SharedAccessSignature
		{
			get
			{
				return FSharedAccessSignature;
			}
		}
	}

	/// <summary>
	/// Read request. The condition, date, ETag, sequence number and metadata list are fixed inputs,
	/// while the Obj* properties have setters and start as empty strings so results can be written
	/// into them.
	/// </summary>
	internal class TElWinAzureObjectReadParams : TElWinAzureBaseParams
	{
		protected TSBWinAzureObjectAccessCondition FCondition;
		protected DateTime FDateTime;
		protected String FETag;
		protected Int64 FSeqNum;
		protected TElStringList FMetadata;
		protected String FObjContentType;
		protected String FObjContentEncoding;
		protected String FObjContentLanguage;
		protected String FObjContentMD5;
		protected String FObjETag;

		public TElWinAzureObjectReadParams(String ContainerName, String Name, TSBWinAzureObjectAccessCondition Condition,
			DateTime DateTime, String ETag, Int64 SeqNum, TElStringList Headers, 
			TElStringList Metadata):
			base(ContainerName, Name, Headers)
		{
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FSeqNum = SeqNum;
			FMetadata = Metadata;
			FObjContentType = "";
			FObjContentEncoding = "";
			FObjContentLanguage = "";
			FObjContentMD5 = "";
			FObjETag = "";
		}

		/// <summary>
		/// Same as the first constructor, but the base class also receives the shared access
		/// signature.
		/// </summary>
		public TElWinAzureObjectReadParams(String ContainerName, String Name, String SharedAccessSignature,
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag, Int64 SeqNum,
			TElStringList Headers, TElStringList Metadata):
			base(ContainerName, Name, SharedAccessSignature, Headers)
		{
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FSeqNum = SeqNum;
			FMetadata = Metadata;
			FObjContentType = "";
			FObjContentEncoding = "";
			FObjContentLanguage = "";
			FObjContentMD5 = "";
			FObjETag = "";
		}

		public TSBWinAzureObjectAccessCondition Condition
		{
			get
			{
				return FCondition;
			}
		}

		public DateTime DateTime
		{
			get
			{
				return FDateTime;
			}
		}

		public String ETag
		{
			get
			{
				return FETag;
			}
		}

		public long SeqNum
		{
			get
			{
				return FSeqNum;
			}
		}

		public TElStringList Metadata
		{
			get
			{
				return FMetadata;
			}
		}

		/// <summary>
		/// Unlike the input properties, this one and the other Obj* properties can be set after
		/// construction.
		/// </summary>
		public String ObjContentType
		{
			get
			{
				return FObjContentType;
			}
			set
			{
				FObjContentType = value;
			}
		}

		public String ObjContentEncoding
		{
			get
			{
				return FObjContentEncoding;
			}
			set
			{
				FObjContentEncoding = value;
			}
		}

		public String ObjContentLanguage
		{
			get
			{
				return FObjContentLanguage;
			}
			set
			{
				FObjContentLanguage = value;
			}
		}

		public String ObjContentMD5
		{
			get
			{
				return FObjContentMD5;
			}
			set
			{
				FObjContentMD5 = value;
			}
		}

		public String ObjETag
		{
			get
			{
				return FObjETag;
			}
			set
			{
				FObjETag = value;
			}
		}

	}

	/// <summary>
	/// Copy request. The base class holds the source container, name and signature; this class adds
	/// the destination names and signature, source and destination access conditions, metadata, a
	/// lease ID and a Wait flag.
	/// </summary>
	internal class TElWinAzureObjectCopyParams : TElWinAzureBaseParams
	{
		protected String FDestContainerName;
		protected String FDestName;
		protected TSBWinAzureObjectAccessCondition FCondition;
		protected DateTime FDateTime;
		protected String FETag;
		protected TSBWinAzureObjectAccessCondition FDestCondition;
		protected DateTime FDestDateTime;
		protected String FDestETag;
		protected TElStringList FMetadata;
		protected String FDestSharedAccessSignature;
		protected String FLeaseID;
		protected bool FWait;

		/// <summary>
		/// Constructor without signatures. FDestSharedAccessSignature is not assigned and stays
		/// null, while FSharedAccessSignature is set to an empty string again after the base class
		/// did the same. Wait is false and the lease ID empty.
		/// </summary>
		public TElWinAzureObjectCopyParams(String DestContainerName, String DestName, String SourceContainerName,
			String SourceName, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag,
			TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag,
			TElStringList Headers, TElStringList Metadata):
			base(SourceContainerName, SourceName, Headers)
		{
			FDestContainerName = DestContainerName;
			FDestName = DestName;
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FDestCondition = DestCondition;
			FDestDateTime = DestDateTime;
			FDestETag = DestETag;
			FMetadata = Metadata;
			FSharedAccessSignature = "";
			FWait = false;
			FLeaseID = "";
		}

		/// <summary>
		/// Signature constructor in which the source signature goes to the base class and the
		/// destination signature is stored here; Wait is false and the lease ID empty.
		/// </summary>
		public TElWinAzureObjectCopyParams(String DestContainerName, String DestName, String DestSharedAccessSignature, 
			String SourceContainerName, String SourceName, String SourceSharedAccessSignature, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag,
			TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag,
			TElStringList Headers, TElStringList Metadata):
			base(SourceContainerName, SourceName, SourceSharedAccessSignature, Headers)
		{
			FDestContainerName = DestContainerName;
			FDestName = DestName;
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FDestCondition = DestCondition;
			FDestDateTime = DestDateTime;
			FDestETag = DestETag;
			FMetadata = Metadata;
			FDestSharedAccessSignature = DestSharedAccessSignature;
			FWait = false;
			FLeaseID = "";
		}

		/// <summary>
		/// The only constructor that takes a lease ID and the Wait flag.
		/// </summary>
		public TElWinAzureObjectCopyParams(String DestContainerName, String DestName, String DestSharedAccessSignature, 
			String SourceContainerName, String SourceName, String SourceSharedAccessSignature, 
			TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, String ETag,
			TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, String DestETag,
			TElStringList Headers, TElStringList Metadata, String LeaseID, bool Wait):
			base(SourceContainerName, SourceName, SourceSharedAccessSignature, Headers)
		{
			FDestContainerName = DestContainerName;
			FDestName = DestName;
			FCondition = Condition;
			FDateTime = DateTime;
			FETag = ETag;
			FDestCondition = DestCondition;
			FDestDateTime = DestDateTime;
			FDestETag = DestETag;
			FMetadata = Metadata;
			FDestSharedAccessSignature = DestSharedAccessSignature;
			FWait = Wait;
			FLeaseID = LeaseID;
		}

		public String DestContainerName
		{
			get
			{
				return FDestContainerName;
			}
		}

		public String DestName
		{
			get
			{
				return FDestName;
			}
		}

		public TSBWinAzureObjectAccessCondition Condition
		{
			get
			{
				return FCondition;
			}
		}

		public DateTime DateTime
		{
			get
			{
				return FDateTime;
			}
		}

		public String ETag
		{
			get
			{
				return FETag;
			}
		}

		public TSBWinAzureObjectAccessCondition DestCondition
		{
			get
			{
				return FDestCondition;
			}
		}

		public DateTime DestDateTime
		{
			get
			{
				return FDestDateTime;
			}
		}

		public String DestETag
		{
			get
			{
				return FDestETag;
			}
		}
		
		public TElStringList Metadata
		{
			get
			{
				return FMetadata;
			}
		}

		/// <summary>
		/// May be null when the parameters came from the constructor without signatures.
		/// </summary>
		public String DestSharedAccessSignature
		{
			get
			{
				return FDestSharedAccessSignature;
			}
		}

		public String LeaseID
		{
			get
			{
				return FLeaseID;
			}
		}

		/// <summary>
		/// False unless the constructor with a lease ID set it.
		/// </summary>
		public bool Wait
		{
			get
			{
				return FWait;
			}
		}
	}

}
