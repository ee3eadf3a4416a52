/*
 * Represents one share of the Azure file service as a lightweight handle. It keeps the share's
 * name, last-modified time, ETag, quota and metadata, and forwards every file, folder, listing,
 * copy and ACL operation to the owning TElAzureFileServiceDataStorage, passing its own name as the
 * share argument. The fields are protected internal so the storage can fill them, while the public
 * properties only read them. Every forwarding call goes through GetStorage, so a share built
 * without an owner can hold data but cannot perform operations.
 */
using System;
using SBConstants;
using SBUtils;
using SBDataStorage;
using System.IO;
using SBXMLCore;
using SBLists;

namespace SBAzureFileServiceDataStorage
{
	public partial class TElAzureFileServiceDataStorageShare : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FName;
		protected internal DateTime FLastModified;
		protected internal string FETag;
		protected internal int FQuota;
		protected internal TElAzureFileServiceMetadata FMetadata;
		/// <summary>
		/// The owner that does the real work; Dispose does not free it, and clones share it.
		/// </summary>
		protected internal TElAzureFileServiceDataStorage FStorage;
		/// <summary>
		/// Central guard for all forwarding methods: raises the storage error with a clear message
		/// instead of a null reference when the share has no owner.
		/// </summary>
		protected internal TElAzureFileServiceDataStorage GetStorage()
		{
			if (FStorage == null)
				throw new EElAzureFileServiceDataStorageError(129043, "No owner storage assigned");
			TElAzureFileServiceDataStorage tempVar = FStorage;
			return tempVar;
		}
		protected override void Dispose(bool Disposing)
		{
			// fxg keeps the metadata from being freed twice when Dispose runs again.
			if (!fxg)
			{
				try
				{
					if (Disposing)
					{
                        object tempObj = FMetadata;
                        SBUtils.__Global.FreeAndNil(ref tempObj);
                        FMetadata = (TElAzureFileServiceMetadata)tempObj;
				    }
					fxg = true;
				} 
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		public  TElAzureFileServiceDataStorageShare(TElAzureFileServiceDataStorage Storage)
		{
			FName = "";
			// LastModified starts as the local creation time, and the name and ETag start empty
			// until the storage fills them.
			FLastModified = DateTime.Now;
			FETag = "";
			FMetadata = new TElAzureFileServiceMetadata();
			FStorage = Storage;
		}
		/// <summary>
		/// Copies the name, last-modified time and ETag by value and copies the metadata through
		/// its own Assign, so the target keeps its own metadata object and its own owner.
		/// </summary>
		public  void Assign(TElAzureFileServiceDataStorageShare Source)
		{
			FName = Source.Name;
			FLastModified = Source.LastModified;
			FETag = Source.ETag;
			FMetadata.Assign(Source.Metadata);
		}
		/// <summary>
		/// The copy has the same owner storage but an independent metadata object, so disposing one
		/// share leaves the other's metadata intact.
		/// </summary>
		public  TElAzureFileServiceDataStorageShare Clone()
		{
			TElAzureFileServiceDataStorageShare Result = new TElAzureFileServiceDataStorageShare(FStorage);
			Result.Assign(this);
			return Result;
		}
		/// <summary>
		/// Hands the share back to its storage; a local variable is passed by reference, so
		/// whatever the storage does to that reference leaves the caller's variable unchanged.
		/// </summary>
		public  void Release()
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageShare DummySelf = this;
			tempVar.GetStorage().ReleaseShare(ref DummySelf);
		}
		/// <summary>
		/// Path is relative to this share; the storage receives this share's name together with the
		/// path.
		/// </summary>
		public  TElAzureFileServiceDataStorageObject AcquireObject(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageObject Result = tempVar.GetStorage().AcquireObject(FName, Path);
			return Result;
		}
		/// <summary>
		/// Same as the overload above, with a shared access signature also handed to the storage.
		/// </summary>
		public  TElAzureFileServiceDataStorageObject AcquireObject(string Path, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageObject Result = tempVar.GetStorage().AcquireObject(FName, Path, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// Returns the file-typed wrapper for Path instead of the general object type.
		/// </summary>
		public  TElAzureFileServiceDataStorageFile AcquireFile(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageFile Result = tempVar2.GetStorage().AcquireFile(FName, Path);
			return Result;
		}
		public  TElAzureFileServiceDataStorageFile AcquireFile(string Path, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageFile Result = tempVar.GetStorage().AcquireFile(FName, Path, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// Returns the folder-typed wrapper for Path; the second overload also passes a shared
		/// access signature.
		/// </summary>
		public  TElAzureFileServiceDataStorageFolder AcquireFolder(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageFolder Result = tempVar2.GetStorage().AcquireFolder(FName, Path);
			return Result;
		}
		public  TElAzureFileServiceDataStorageFolder AcquireFolder(string Path, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageFolder Result = tempVar.GetStorage().AcquireFolder(FName, Path, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// Fills the caller's Objects list; the overloads below add a prefix filter, a maximum
		/// count and a shared access signature.
		/// </summary>
		public  void List(TElDataStorageObjectList Objects)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().List(FName, Objects);
		}
		public  void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().List(FName, Objects, Prefix, MaxCount);
		}
		public  void List(TElDataStorageObjectList Objects, string Prefix, int MaxCount, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().List(FName, Objects, Prefix, MaxCount, SharedAccessSignature);
		}
		/// <summary>
		/// Name-only forms of the listing above return the entries as a string array instead of
		/// filling a list.
		/// </summary>
		public  string[] List()
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			string[] Result = tempVar2.GetStorage().List(FName);
			return Result;
		}
		public  string[] List(string Prefix, int MaxCount)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			string[] Result = tempVar.GetStorage().List(FName, Prefix, MaxCount);
			return Result;
		}
		public  string[] List(string Prefix, int MaxCount, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			string[] Result = tempVar.GetStorage().List(FName, Prefix, MaxCount, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// Starts a paged listing and returns a state that records the share name, prefix and
		/// signature; that state is then passed to ListNext until State.Completed() is true, and
		/// finally to ListFinal.
		/// </summary>
		public  TElAzureFileServiceDataStorageListState ListInit()
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageListState Result = tempVar2.GetStorage().ListInit(FName);
			return Result;
		}
		public  TElAzureFileServiceDataStorageListState ListInit(string Prefix)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageListState Result = tempVar.GetStorage().ListInit(FName, Prefix);
			return Result;
		}
		public  TElAzureFileServiceDataStorageListState ListInit(string Prefix, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageListState Result = tempVar.GetStorage().ListInit(FName, Prefix, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// No share name is passed here: the state already carries the one captured by ListInit, so
		/// a state created through another share lists that other share.
		/// </summary>
		public  void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().ListNext(State, Objects);
		}
		/// <summary>
		/// Same as above, with a MaxCount also forwarded for this page.
		/// </summary>
		public  void ListNext(TElAzureFileServiceDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().ListNext(State, Objects, MaxCount);
		}
		/// <summary>
		/// String-array forms of ListNext return the names of the next page instead of filling a
		/// list.
		/// </summary>
		public  string[] ListNext(TElAzureFileServiceDataStorageListState State)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			string[] Result = tempVar2.GetStorage().ListNext(State);
			return Result;
		}
		public  string[] ListNext(TElAzureFileServiceDataStorageListState State, int MaxCount)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			string[] Result = tempVar.GetStorage().ListNext(State, MaxCount);
			return Result;
		}
		/// <summary>
		/// The state is taken by reference so the storage can release it and update the caller's
		/// variable.
		/// </summary>
		public  void ListFinal(ref TElAzureFileServiceDataStorageListState State)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().ListFinal(ref State);
		}
		/// <summary>
		/// Creation calls forward the path and any headers, metadata and security handler
		/// unchanged; the share contributes only its name.
		/// </summary>
		public  TElAzureFileServiceDataStorageObject CreateObject(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageObject Result = tempVar.GetStorage().CreateObject(FName, Path);
			return Result;
		}
		/// <summary>
		/// Folder is forwarded to the storage to tell it whether Path names a folder or a file
		/// object.
		/// </summary>
		public  TElAzureFileServiceDataStorageObject CreateObject(string Path, bool Folder)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageObject Result = tempVar2.GetStorage().CreateObject(FName, Path, Folder);
			return Result;
		}
		public  TElAzureFileServiceDataStorageObject CreateObject(string Path, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageObject Result = tempVar.GetStorage().CreateObject(FName, Path, Handler);
			return Result;
		}
		/// <summary>
		/// Content type, encoding, language, MD5 and disposition go straight through; Metadata is
		/// the caller's object, separate from this share's own Metadata.
		/// </summary>
		public  TElAzureFileServiceDataStorageObject CreateObject(string Path, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageObject Result = tempVar2.GetStorage().CreateObject(FName, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition, Metadata, Handler);
			return Result;
		}
		public  TElAzureFileServiceDataStorageObject CreateObject(string Path, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageObject Result = tempVar2.GetStorage().CreateObject(FName, Path, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition, Metadata, SharedAccessSignature, Handler);
			return Result;
		}
		/// <summary>
		/// Folder creation helpers; any Metadata given here belongs to the new folder request, not
		/// to the share's own Metadata.
		/// </summary>
		public  TElAzureFileServiceDataStorageFolder CreateFolder(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageFolder Result = tempVar.GetStorage().CreateFolder(FName, Path);
			return Result;
		}
		public  TElAzureFileServiceDataStorageFolder CreateFolder(string Path, TElAzureFileServiceMetadata Metadata)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceDataStorageFolder Result = tempVar.GetStorage().CreateFolder(FName, Path, Metadata);
			return Result;
		}
		public  TElAzureFileServiceDataStorageFolder CreateFolder(string Path, TElAzureFileServiceMetadata Metadata, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceDataStorageFolder Result = tempVar2.GetStorage().CreateFolder(FName, Path, Metadata, SharedAccessSignature);
			return Result;
		}
		/// <summary>
		/// Deletion is forwarded to the storage; in the wider overloads, Folder says whether Path
		/// names a folder.
		/// </summary>
		public  void DeleteObject(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().DeleteObject(FName, Path);
		}
		public  void DeleteObject(string Path, bool Folder)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().DeleteObject(FName, Path, Folder);
		}
		public  void DeleteObject(string Path, bool Folder, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().DeleteObject(FName, Path, Folder, SharedAccessSignature);
		}
		/// <summary>
		/// Folder-only deletion, forwarded with this share's name.
		/// </summary>
		public  void DeleteFolder(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().DeleteFolder(FName, Path);
		}
		/// <summary>
		/// Existence checks return whatever the storage reports for Path in this share.
		/// </summary>
		public  bool ObjectExists(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			bool Result = tempVar.GetStorage().ObjectExists(FName, Path);
			return Result;
		}
		public  bool ObjectExists(string Path, bool Folder)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			bool Result = tempVar2.GetStorage().ObjectExists(FName, Path, Folder);
			return Result;
		}
		public  bool ObjectExists(string Path, bool Folder, string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			bool Result = tempVar.GetStorage().ObjectExists(FName, Path, Folder, SharedAccessSignature);
			return Result;
		}
		public  bool FolderExists(string Path)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			bool Result = tempVar2.GetStorage().FolderExists(FName, Path);
			return Result;
		}
		/// <summary>
		/// Data is passed to the storage unchanged, along with the security handler and, in the
		/// wider overloads, the content headers and metadata.
		/// </summary>
		public  void WriteObject(string Path, Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().WriteObject(FName, Path, Data, Handler);
		}
		public  void WriteObject(string Path, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().WriteObject(FName, Path, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition, Metadata, Handler);
		}
		public  void WriteObject(string Path, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, string ContentDisposition, TElAzureFileServiceMetadata Metadata, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().WriteObject(FName, Path, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, ContentDisposition, Metadata, SharedAccessSignature, Handler);
		}
		/// <summary>
		/// Forwards Path and the target stream Strm to the storage; the second overload adds a
		/// shared access signature.
		/// </summary>
		public  void ReadObject(string Path, Stream Strm)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().ReadObject(FName, Path, Strm);
		}
		public  void ReadObject(string Path, string SharedAccessSignature, Stream Strm)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().ReadObject(FName, Path, SharedAccessSignature, Strm);
		}
		/// <summary>
		/// Offset and Size are forwarded, and Read is passed by reference so the storage can set it
		/// for the caller.
		/// </summary>
		public  void ReadBlock(string Path, Stream Strm, long Offset, long Size, ref long Read)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().ReadBlock(FName, Path, Strm, Offset, Size, ref Read);
		}
		public  void ReadBlock(string Path, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			tempVar2.GetStorage().ReadBlock(FName, Path, SharedAccessSignature, Strm, Offset, Size, ref Read);
		}
		/// <summary>
		/// The source is always this share, and the destination share is named explicitly, so a
		/// copy can land in a different share.
		/// </summary>
		public  TElCustomDataStorageObject CopyObject(string SourcePath, string DestShareName, string DestPath, TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElCustomDataStorageObject Result = tempVar.GetStorage().CopyObject(FName, SourcePath, DestShareName, DestPath, NewMetadata, NewHandler);
			return Result;
		}
		public  TElCustomDataStorageObject CopyObject(string SourcePath, string SharedAccessSignature, string DestShareName, string DestPath, string DestSharedAccessSignature, TElAzureFileServiceMetadata NewMetadata, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElCustomDataStorageObject Result = tempVar2.GetStorage().CopyObject(FName, SourcePath, SharedAccessSignature, DestShareName, DestPath, DestSharedAccessSignature, NewMetadata, NewHandler);
			return Result;
		}
		/// <summary>
		/// ACL methods pass this share object itself to the storage rather than only its name.
		/// </summary>
		public  TElAzureFileServiceAccessPolicy GetACL()
		{
			TElAzureFileServiceDataStorageShare tempVar2 = this;
			TElAzureFileServiceAccessPolicy Result = tempVar2.GetStorage().GetShareACL(this);
			return Result;
		}
		public  TElAzureFileServiceAccessPolicy GetACL(string SharedAccessSignature)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			TElAzureFileServiceAccessPolicy Result = tempVar.GetStorage().GetShareACL(this, SharedAccessSignature);
			return Result;
		}
		public  void SetACL(TElAzureFileServiceAccessPolicy Policy)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().SetShareACL(this, Policy);
		}
		public  void SetACL(string SharedAccessSignature, TElAzureFileServiceAccessPolicy Policy)
		{
			TElAzureFileServiceDataStorageShare tempVar = this;
			tempVar.GetStorage().SetShareACL(this, SharedAccessSignature, Policy);
		}
		/// <summary>
		/// Read-only views; the storage writes the protected internal fields directly.
		/// </summary>
		public  string Name
		{
			get { return FName; }
		}
		public  DateTime LastModified
		{
			get { return FLastModified; }
		}
		public  string ETag
		{
			get { return FETag; }
		}
		/// <summary>
		/// FQuota is never assigned in this class, so Quota stays 0 unless the storage sets it.
		/// </summary>
		public  int Quota
		{
			get { return FQuota; }
		}
		/// <summary>
		/// Returns the share's own metadata object; changes made to it affect this share, and it is
		/// freed when the share is disposed.
		/// </summary>
		public  TElAzureFileServiceMetadata Metadata
		{
			get { return FMetadata; }
		}
	}
}
