using System;
using System.IO;
using System.Collections.Generic;

using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBStringList;
using SBDataStorage;

#if WINDOWS_UWP
#pragma warning disable CS1591
#endif

namespace SBWinAzureDataStorage
{
    [PopulateAsyncMethodsAttribute(true)]
    public partial class TElWinAzureDataStorageContainer :  TSBDisposableBase {
      protected internal string FName;
      protected internal string FAddress;
      protected internal DateTime FLastModified;
      protected internal string FETag;
      protected internal TElStringList FCustomHeaders;
      protected internal TElStringList FMetadata;
      protected internal TElWinAzureDataStorage FStorage;
      protected internal  TElWinAzureDataStorage GetStorage()
      {
        return FStorage;
      }
      
      protected override void Dispose(bool Disposing) {
        if (!fxg) {
          try
          {
            if (Disposing) {
              object Tmp = FMetadata;
              SBUtils.__Global.FreeAndNil(ref Tmp);
              FMetadata = (TElStringList)Tmp;
              Tmp = FCustomHeaders;
              SBUtils.__Global.FreeAndNil(ref Tmp);
              FCustomHeaders = (TElStringList)Tmp;
            }
            fxg = true;
          }
          finally {
            base.Dispose(Disposing);
          }
        }
      }
      
      public TElWinAzureDataStorageContainer() {
        FName = "";
        FAddress = "";
        FLastModified = DateTime.Now;
        FETag = "";
        FMetadata = new TElStringList();
        FCustomHeaders =  new TElStringList();
        FStorage = null;
      }
      
      public TElWinAzureDataStorageContainer(TElWinAzureDataStorage Storage) : this() {
        FStorage = Storage;
      }
      
      public TElWinAzureDataStorageObject AcquireObject(string Name) {
        return GetStorage().AcquireObject(FName, Name);
      }
      
      public TElWinAzureDataStorageObject AcquireObject(string Name, string SharedAccessSignature) {
        return GetStorage().AcquireObject(FName, Name, SharedAccessSignature);
      }
      
      public void List(TElDataStorageObjectList Objects) {
        GetStorage().List(FName, Objects);
      }
      
      public void List(TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers) {
        GetStorage().List(FName, Objects, Prefix, Delimiter, MaxCount, Prefixes, Headers);
      }
      
      public void List(TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) {
        GetStorage().List(FName, Objects, Prefix, Delimiter, MaxCount, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
      }
      
      public void List(string SharedAccessSignature, TElDataStorageObjectList Objects) {
        GetStorage().List(FName, SharedAccessSignature, Objects, null);
      }
      
      public void List(string SharedAccessSignature, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers) {
        GetStorage().List(FName, SharedAccessSignature, Objects, Prefix, Delimiter, MaxCount, Prefixes, Headers);
      }
      
      public void List(string SharedAccessSignature, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) {
        GetStorage().List(FName, SharedAccessSignature, Objects, Prefix, Delimiter, MaxCount, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
      }
      
      public string[] List() {
        return GetStorage().List(FName);
      }
      
      public string[] List(string Prefix, int MaxCount) {
        return GetStorage().List(FName, Prefix, MaxCount);
      }
      
      public string[] List(string Prefix, int MaxCount, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) {
        return GetStorage().List(FName, Prefix, MaxCount, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
      }
      
      public string[] List(string SharedAccessSignature) {
        return GetStorage().List(FName, SharedAccessSignature);
      }
      
      public string[] List(string SharedAccessSignature, string Prefix, int MaxCount) {
        return GetStorage().List(FName, SharedAccessSignature, Prefix, MaxCount, false, false, false, null);
      }
      
      public string[] List(string SharedAccessSignature, string Prefix, int MaxCount, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) {
        return GetStorage().List(FName, SharedAccessSignature, Prefix, MaxCount, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
      }
      
      public TElWinAzureDataStorageListState ListInit() {
        return GetStorage().ListInit(FName);
      }
      
      public TElWinAzureDataStorageListState ListInit(string Prefix, string Delimiter, TElStringList Prefixes, TElStringList Headers) {
        return GetStorage().ListInit(FName, Prefix, Delimiter, Prefixes, Headers);
      }
      
      public TElWinAzureDataStorageListState ListInit(string SharedAccessSignature, string Prefix, string Delimiter, TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, TElStringList Headers) {
        return GetStorage().ListInit(FName, SharedAccessSignature, Prefix, Delimiter, Prefixes, IncludeSnapshots, IncludeMetadata, IncludeUncommittedBlobs, Headers);
      }
      
      public void ListNext(TElWinAzureDataStorageListState State, TElDataStorageObjectList Objects) {
        GetStorage().ListNext(State, Objects);
      }
      
      public void ListNext(TElWinAzureDataStorageListState State, TElDataStorageObjectList Objects, int MaxCount) {
        GetStorage().ListNext(State, Objects, MaxCount);
      }
      
      public string[] ListNext(TElWinAzureDataStorageListState State) {
        return GetStorage().ListNext(State);
      }
      
      public string[] ListNext(TElWinAzureDataStorageListState State, int MaxCount) {
        return GetStorage().ListNext(State, MaxCount);
      }
      
      public void ListFinal(ref TElWinAzureDataStorageListState State) {
        GetStorage().ListFinal(ref State);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name) {
        return GetStorage().CreateObject(FName, Name);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, TElCustomDataStorageSecurityHandler Handler) {
        return GetStorage().CreateObject(FName, Name, Handler);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, Metadata, FCustomHeaders, Handler, -1L);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, FCustomHeaders, -1L);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, TElCustomDataStorageSecurityHandler Handler, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, Handler, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, Metadata, FCustomHeaders, Handler, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, FCustomHeaders, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string SharedAccessSignature) {
        return GetStorage().CreateObject(FName, Name, SharedAccessSignature);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler) {
        return GetStorage().CreateObject(FName, Name, SharedAccessSignature, Handler);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, Metadata, null, SharedAccessSignature, Handler, -1L);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata, string SharedAccessSignature) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, null, SharedAccessSignature, -1L);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string SharedAccessSignature, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, InitialSize, SharedAccessSignature);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, "", "", "", null, null, SharedAccessSignature, Handler, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, string SharedAccessSignature, TElCustomDataStorageSecurityHandler Handler, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, Metadata, null, SharedAccessSignature, Handler, InitialSize);
      }
      
      public TElWinAzureDataStorageObject CreateObject(string Name, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata, string SharedAccessSignature, long InitialSize) {
        return GetStorage().CreateObject(FName, Name, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, null, SharedAccessSignature, InitialSize);
      }
      
      public void DeleteObject(string Name) {
        GetStorage().DeleteObject(FName, Name);
      }
      
      public void DeleteObject(string Name, string SharedAccessSignature) {
        GetStorage().DeleteObject(FName, Name, SharedAccessSignature);
      }
      
      public bool ObjectExists(string Name) {
        return GetStorage().ObjectExists(FName, Name);
      }
      
      public bool ObjectExists(string Name, string SharedAccessSignature) {
        return GetStorage().ObjectExists(FName, Name, SharedAccessSignature);
      }
      
      public void WriteObject(string Name, Stream Data, TElCustomDataStorageSecurityHandler Handler) {
        GetStorage().WriteObject(FName, Name, Data, Handler);
      }
      
      public void WriteObject(string Name, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler) {
        GetStorage().WriteObject(FName, Name, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, FCustomHeaders, Handler);
      }
      
      public void WriteObject(string Name, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata) {
        GetStorage().WriteObject(FName, Name, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, FCustomHeaders);
      }
      
      public void WriteObject(string Name, string SharedAccessSignature, Stream Data, TElCustomDataStorageSecurityHandler Handler) {
        GetStorage().WriteObject(FName, Name, SharedAccessSignature, Data, Handler);
      }
      
      public void WriteObject(string Name, string SharedAccessSignature, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, TElStringList Metadata, TElCustomDataStorageSecurityHandler Handler) {
        GetStorage().WriteObject(FName, Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, Metadata, null, Handler);
      }
      
      public void WriteObject(string Name, string SharedAccessSignature, Stream Data, string ContentType, string ContentEncoding, string ContentLanguage, string ContentMD5, TElStringList Metadata) {
        GetStorage().WriteObject(FName, Name, SharedAccessSignature, Data, ContentType, ContentEncoding, ContentLanguage, ContentMD5, Metadata, null);
      }
      
      public void ReadObject(string Name, Stream Strm) {
        GetStorage().ReadObject(FName, Name, Strm);
      }
      
      public void ReadObject(string Name, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum) {
        GetStorage().ReadObject(FName, Name, Strm, Condition, DateTime, ETag, SeqNum);
      }
      
      public void ReadObject(string Name, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag) {
        GetStorage().ReadObject(FName, Name, Strm, Condition, DateTime, ETag, SeqNum, Metadata, FCustomHeaders, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
      }
      
      public void ReadObject(string Name, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag) {
        GetStorage().ReadObject(FName, Name, Strm, Condition, DateTime, ETag, SeqNum, Metadata, FCustomHeaders, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
      }
      
      public void ReadObject(string Name, string SharedAccessSignature, Stream Strm) {
        GetStorage().ReadObject(FName, Name, SharedAccessSignature, Strm);
      }
      
      public void ReadObject(string Name, string SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum) {
        GetStorage().ReadObject(FName, Name, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum);
      }
      
      public void ReadObject(string Name, string SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag) {
        GetStorage().ReadObject(FName, Name, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
      }
      
      public void ReadObject(string Name, string SharedAccessSignature, Stream Strm, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag) {
        GetStorage().ReadObject(FName, Name, SharedAccessSignature, Strm, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);    
      }
      
      public void ReadBlock(string Name, Stream Strm, long Offset, long Size, ref long Read) {
        GetStorage().ReadBlock(FName, Name, Strm, Offset, Size, ref Read);
      }
      
      public void ReadBlock(string Name, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum) {
        GetStorage().ReadBlock(FName, Name, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum);
      }
      
      public void ReadBlock(string Name, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag) {
        GetStorage().ReadBlock(FName, Name, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, Metadata, FCustomHeaders, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
      }
      
      public void ReadBlock(string Name, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag) {
        GetStorage().ReadBlock(FName, Name, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, Metadata, FCustomHeaders, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
      }
      
      public void ReadBlock(string Name, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read) {
        GetStorage().ReadBlock(FName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read);
      }
      
      public void ReadBlock(string Name, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum) {
        GetStorage().ReadBlock(FName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum);
      }
      
      public void ReadBlock(string Name, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjETag) {
        GetStorage().ReadBlock(FName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjETag);
      }
      
      public void ReadBlock(string Name, string SharedAccessSignature, Stream Strm, long Offset, long Size, ref long Read, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, long SeqNum, TElStringList Metadata, ref string ObjContentType, ref string ObjContentEncoding, ref string ObjContentLanguage, ref string ObjContentMD5, ref string ObjETag) {
        GetStorage().ReadBlock(FName, Name, SharedAccessSignature, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, SeqNum, Metadata, null, ref ObjContentType, ref ObjContentEncoding, ref ObjContentLanguage, ref ObjContentMD5, ref ObjETag);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string DestContainerName, string DestName, TElCustomDataStorageSecurityHandler NewHandler) {
        return GetStorage().CopyObject(FName, SourceName, DestContainerName, DestName, NewHandler);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string DestContainerName, string DestName, bool PreserveMetadata, TElStringList Metadata) {
        return GetStorage().CopyObject(FName, SourceName, DestContainerName, DestName, PreserveMetadata, Metadata);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string DestContainerName, string DestName, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, string DestETag, bool PreserveMetadata, TElStringList Metadata) {
        return GetStorage().CopyObject(FName, SourceName, DestContainerName, DestName, Condition, DateTime, ETag, DestCondition, DestDateTime, DestETag, PreserveMetadata, Metadata, FCustomHeaders);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string SharedAccessSignature, string DestContainerName, string DestName, string DestSharedAccessSignature, TElCustomDataStorageSecurityHandler NewHandler) {
        return GetStorage().CopyObject(FName, SourceName, SharedAccessSignature, DestContainerName, DestName, DestSharedAccessSignature, NewHandler);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string SharedAccessSignature, string DestContainerName, string DestName, string DestSharedAccessSignature, bool PreserveMetadata, TElStringList Metadata) {
        return GetStorage().CopyObject(FName, SourceName, SharedAccessSignature, DestContainerName, DestName, DestSharedAccessSignature, PreserveMetadata, Metadata);
      }
      
      public TElCustomDataStorageObject CopyObject(string SourceName, string SharedAccessSignature, string DestContainerName, string DestName, string DestSharedAccessSignature, TSBWinAzureObjectAccessCondition Condition, DateTime DateTime, string ETag, TSBWinAzureObjectAccessCondition DestCondition, DateTime DestDateTime, string DestETag, bool PreserveMetadata, TElStringList Metadata) {
        return GetStorage().CopyObject(FName, SourceName, SharedAccessSignature, DestContainerName, DestName, DestSharedAccessSignature, Condition, DateTime, ETag, DestCondition, DestDateTime, DestETag, PreserveMetadata, Metadata, null);
      }
      
      public string GetObjectACL(string Name) {
        return GetStorage().GetObjectACL(FName, Name);
      }
      
      public void SetObjectACL(string Name, string ACL) {
        GetStorage().SetObjectACL(FName, Name, ACL);
      }
      
      public string GetRemoteETag(string Name) {
        return GetStorage().GetRemoteETag(FName, Name);
      }
      
      public void Delete() {
        GetStorage().DeleteContainer(FName);
      }
      
      public void Delete(string SharedAccessSignature) {
        GetStorage().DeleteContainer(FName, SharedAccessSignature);
      }
      
      public bool Exists() {
        return GetStorage().ContainerExists(FName);
      }
      
      public bool Exists(string SharedAccessSignature) {
        return GetStorage().ContainerExists(FName, SharedAccessSignature);
      }
      
      public TSBWinAzureContainerAccessLevel GetACL(TElWinAzureAccessPolicy Policy) {
        return GetStorage().GetContainerACL(FName, Policy);
      }
      
      public TSBWinAzureContainerAccessLevel GetACL(string SharedAccessSignature, TElWinAzureAccessPolicy Policy) {
        return GetStorage().GetContainerACL(FName, SharedAccessSignature, Policy);
      }
      
      public void SetACL(TSBWinAzureContainerAccessLevel Level, TElWinAzureAccessPolicy Policy) {
        GetStorage().SetContainerACL(FName, Level, Policy);
      }
      
      public void SetACL(string SharedAccessSignature, TSBWinAzureContainerAccessLevel Level, TElWinAzureAccessPolicy Policy) {
        GetStorage().SetContainerACL(FName, SharedAccessSignature, Level, Policy);
      }
      
      public string CreateSharedAccessSignature(TElWinAzureSingleAccessPolicy Policy) {
        return GetStorage().CreateSharedAccessSignature(this, Policy);
      }
      
      public string Name
      {
        get
        {
          return FName;
        }
      }
      
      public string Address
      {
        get
        {
          return FAddress;
        }
      }
      
      public DateTime LastModified
      {
        get
        {
          return FLastModified;
        }
      }
      
      public string ETag
      {
        get
        {
          return FETag;
        }
      }
      
      public TElStringList Metadata
      {
        get
        {
          return FMetadata;
        }
      }
      
      public TElStringList CustomHeaders
      {
        get
        {
          return FCustomHeaders;
        }
      }
    }
}
#if WINDOWS_UWP
#pragma warning restore CS1591
#endif
