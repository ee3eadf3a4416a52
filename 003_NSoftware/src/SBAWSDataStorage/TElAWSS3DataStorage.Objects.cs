/*
 * Object-level operations on an S3-backed data storage: listing names, creating, deleting,
 * checking for, refreshing, writing, reading (whole or by block) and copying objects. Most public
 * overloads fill in empty strings, null lists or a null handler and forward to a fuller overload.
 * The fullest overloads pack their arguments into a delete, write, read or copy params object,
 * hand it to the matching DS* method, copy results such as ETag and content headers back out of
 * it, and free it in a finally block. A security handler that comes back from a read or copy is
 * freed at once when there is no object to own it. When an object is given, the returned handler
 * replaces the object's own handler, which is freed first. ObjectExists talks to the HTTP client
 * directly and must call PrepareHTTPRequest before the request and FinalizeHTTPRequest after it.
 */
using System;
using System.IO;
using SBDataStorage;
using SBAWSCommon;
using SBUtils;
using SBSharedResource;
using SBX509;
using SBHTTPCommon;
using SBUtilCommon;
using SBStrUtils;
using SBAWSCommonCore;
using SBAWSS3CommonCore;
using SBStringList;
using SBMessages;
using SBMessageValues;
using SBSimpleDateFormat;
using SBCustomCertStorage;
using SBConstants;
using SBIP;
using SBAWSDataStorage;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBAWSDataStorage
{
    public partial class TElAWSS3DataStorage : TElCustomDataStorage
    {
		
	}
	
    public partial class TElAWSS3DataStorage
    {
        /// <summary>
        /// Returns only the names of the next batch of listed objects, fetched through the
        /// list-filling ListNext overload with the same State and MaxCount. The temporary object
        /// list is always freed here, but State is left alive so later calls can continue from it;
        /// release it with ListFinal. When the batch is empty, the array has zero length rather
        /// than being null.
        /// </summary>
        public string[] ListNext(TElAWSS3DataStorageListState State, int MaxCount)
        {
            string[] result;
            TElDataStorageObjectList List;
            int I;

            TElAWSS3DataStorage self = this;

            List = new TElDataStorageObjectList();
            try
            {
                self.ListNext(State, List, MaxCount);
                // The size expression reduces to List.Count, e.g. 3 entries gives 3 - 1 - 0 + 1 =
                // 3 slots, and 0 entries gives an empty array.
                result = new string[List.Count - 1 - 0 + 1];
                for (I = 0; I <= List.Count - 1; I++)
                    result[I] = List[I].Name;
            }
            finally
            {
                // FreeAndNil takes an object by ref, so the list goes through an object-typed
                // local and is cast back; List ends up null. The same pattern is used for every
                // freed local in this class.
                object localList = (object)List; FreeAndNil(ref localList); List = (TElDataStorageObjectList)localList;
            }
            
            return result;
        }

        /// <summary>
        /// Frees the listing state and, through the ref parameter, sets the caller's variable to
        /// null so it cannot be reused after release.
        /// </summary>
        public void ListFinal(ref TElAWSS3DataStorageListState State)
        {
            object localState = (object)State; FreeAndNil(ref localState); State = (TElAWSS3DataStorageListState)localState;
        }
        
        /// <summary>
        /// Shortest CreateObject overload: no content type, disposition, metadata, extra headers or
        /// security handler.
        /// </summary>
        public TElAWSS3DataStorageObject CreateObject(string BucketName, string ObjName)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(BucketName, ObjName, "", "", (TElStringList) null, (TElStringList) null, (TElCustomDataStorageSecurityHandler) null);
        }
        
        /// <summary>
        /// Takes the bucket's Name, so Bucket must not be null or a NullReferenceException is
        /// thrown before any request is made.
        /// </summary>
        public TElAWSS3DataStorageObject CreateObject(TElAWSS3DataStorageBucket Bucket, string ObjName)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(Bucket.Name, ObjName, "", "", (TElStringList) null, (TElStringList) null, (TElCustomDataStorageSecurityHandler) null);
        }
        
        public TElAWSS3DataStorageObject CreateObject(string BucketName, string ObjName, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(BucketName, ObjName, "", "", (TElStringList) null, (TElStringList) null, Handler);
        }
        
        public TElAWSS3DataStorageObject CreateObject(TElAWSS3DataStorageBucket Bucket, string ObjName, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(Bucket.Name, ObjName, "", "", (TElStringList) null, (TElStringList) null, Handler);
        }
        
        /// <summary>
        /// Adds an empty StorageClass and forwards to the next overload.
        /// </summary>
        public TElAWSS3DataStorageObject CreateObject(string BucketName, string ObjName, string ContentType, string ContentDisposition,
            TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(BucketName, ObjName, ContentType, ContentDisposition, "", Metadata, Headers, Handler);
        }
        
        /// <summary>
        /// Adds an empty ContentEncoding and forwards to the fullest CreateObject.
        /// </summary>
        public TElAWSS3DataStorageObject CreateObject(string BucketName, string ObjName, string ContentType, string ContentDisposition,
            string StorageClass, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            return self.CreateObject(BucketName, ObjName, ContentType, ContentDisposition, "", StorageClass, Metadata, Headers, Handler);
        }
        
        /// <summary>
        /// Creates an object with zero bytes of content by writing an empty stream, then returns a
        /// fresh object instance from AcquireObject.
        /// </summary>
        public TElAWSS3DataStorageObject CreateObject(string BucketName, string ObjName, string ContentType, string ContentDisposition,
            string ContentEncoding, string StorageClass, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            // When FOverwrite is false, an extra existence request runs first, and an existing key
            // raises error 129032 before anything is written. When FOverwrite is true, the check
            // is skipped and the empty write goes ahead whether or not the key exists.
            if (!FOverwrite && self.ObjectExists(BucketName, ObjName))
                throw (new EElAWSS3DataStorageError(129032, "Object already exists"));

            MemoryStream S = new MemoryStream();
            try
            {
                self.WriteObject(BucketName, ObjName, S, ContentType, ContentDisposition, ContentEncoding, StorageClass, Metadata, Headers, Handler);
                // The return sits inside try, so the finally block frees the stream only after
                // both the write and AcquireObject have finished.
                return self.AcquireObject(BucketName, ObjName);
            }
            finally
            {
                object localS = (object)S; FreeAndNil(ref localS); S = (MemoryStream)localS;
            }
        }
        
        /// <summary>
        /// Deletes by bucket and key with no extra headers.
        /// </summary>
        public void DeleteObject(string BucketName, string Key)
        {
            TElAWSS3DataStorage self = this;

            self.DeleteObject(BucketName, Key, (TElStringList) null);
        }
        
        /// <summary>
        /// The remote object is deleted before the local instance is released. If the delete
        /// throws, the caller's reference stays valid. On success, the instance is released through
        /// ReleaseObject and the caller's variable is set to null.
        /// </summary>
        public void DeleteObject(ref TElAWSS3DataStorageObject Obj)
        {
            TElAWSS3DataStorage self = this;

            self.DeleteObject(Obj.BucketName, Obj.Key, (TElStringList) null);
            TElCustomDataStorageObject localObj = (TElCustomDataStorageObject) Obj; self.ReleaseObject(ref localObj);
            Obj = null;
        }
        
        public void DeleteObject(string BucketName, string Key, TElStringList Headers)
        {
            TElAWSS3BaseParams Params;

            // The delete params carry bucket, key and any extra headers. DSDeleteObject is given a
            // null object through a local because it takes the object by ref and no object
            // instance exists here.
            Params = new TElAWSS3BaseParams(BucketName, Key, Headers);
            try
            {
                {
                    TElCustomDataStorageObject localo = null; DSDeleteObject(ref localo, Params);
                }
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3BaseParams)localParams;
            }
        }
        
        /// <summary>
        /// Convenience overload with no extra headers.
        /// </summary>
        public bool ObjectExists(string BucketName, string Key)
        {
            TElAWSS3DataStorage self = this;

            return self.ObjectExists(BucketName, Key, (TElStringList) null);
        }
        
        /// <summary>
        /// Checks the key that the object instance refers to, not any cached state of the instance.
        /// </summary>
        public bool ObjectExists(TElAWSS3DataStorageObject Obj)
        {
            TElAWSS3DataStorage self = this;

            return self.ObjectExists(Obj.BucketName, Obj.Key, (TElStringList) null);
        }
        
        /// <summary>
        /// Sends a single request for the key and maps the status code to a yes or no answer.
        /// Unexpected codes go to RaiseServerError.
        /// </summary>
        public bool ObjectExists(string BucketName, string Key, TElStringList Headers)
        {
            TElAWSS3DataStorage self = this;

            string URL;
            int I;
            string EncKey;
            TElStringList TmpHeaders;
            int Code;
            string Range;

            bool result = false;
            EncKey = self.EncodeKey(Key);
            // The caller's headers are copied into a private list, so the Range header added below
            // never changes the caller's list.
            TmpHeaders = new TElStringList();
            try
            {
                if (Headers != null)
                {
                    for (I = 0; I <= Headers.Count - 1; I++)
                        TmpHeaders.Add(Headers[I]);
                }
                // When bit value 2 of Options is set, a HEAD request is signed. Otherwise a GET is
                // signed that asks only for the first byte, which keeps the response body to at
                // most one byte. Neither request has a body, so the empty-data V4 hash is passed.
                if ((2 & self.Options) == 2)
                    self.PrepareHTTPRequest("HEAD", BucketName, EncKey, "", "", "", self.GetEmptyDataV4SigHash(), TmpHeaders, FUseVersion4Signatures, null);
                else
                {
                    // "bytes=0-0" is an inclusive range covering just byte 0.
                    Range = "bytes=0-0";
                    TmpHeaders.Add("Range: " + Range);
                    self.PrepareHTTPRequest("GET", BucketName, EncKey, "", "", "", self.GetEmptyDataV4SigHash(), TmpHeaders, FUseVersion4Signatures, null);
                }
            }
            finally
            {
                // The header list is freed before the request is sent, so PrepareHTTPRequest must
                // take everything it needs from it during preparation.
                object localTmpHeaders = (object)TmpHeaders; FreeAndNil(ref localTmpHeaders); TmpHeaders = (TElStringList)localTmpHeaders;
            }
            URL = self.GetHTTPPrefix();
            try
            {
                // This test must match the one used during preparation. If Options changed in
                // between, the method sent would differ from the one that was signed.
                if ((2 & self.Options) == 2)
                    Code = FHTTPClient.Head(self.ComposeResourceURL(URL, BucketName, EncKey, ""));
                else
                    Code = FHTTPClient.Get(self.ComposeResourceURL(URL, BucketName, EncKey, ""));
            }
            finally
            {
                // Runs even when the HTTP call throws, so per-request state set up by
                // PrepareHTTPRequest is always cleaned up.
                self.FinalizeHTTPRequest();
            }
            switch (Code)
            {
                // 200 is a plain success for HEAD or GET, and 206 is the partial-content reply to
                // the one-byte range.
                case 200:
                case 206: { result = true; break; }
                // 416 means the requested byte 0 is past the end, which is what an existing
                // zero-length object returns for the range GET, so it still counts as present.
                case 416: { result = true; break; }

                case 404: { result = false; break; }
                // Any other code, such as 403, goes to RaiseServerError. If that call returns
                // instead of throwing, the method answers false.
                default:
                    {
                        self.RaiseServerError(Code);
                        break;
                    }
            }
            return result;
        }
        
        public void RefreshObject(TElAWSS3DataStorageObject Obj)
        {
            TElAWSS3DataStorage self = this;

            self.RefreshObject(Obj, (TElStringList) null);
        }
        
        /// <summary>
        /// Refreshes the instance's cached properties with one GetObjectInfo call: content type,
        /// disposition, encoding, ETag, last-modified time, size, metadata and plain security
        /// metadata.
        /// </summary>
        public void RefreshObject(TElAWSS3DataStorageObject Obj, TElStringList Headers)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjContentEncoding;
            string ObjETag;
            DateTime ObjLastModified;
            long ObjSize;
            TElStringList ObjMetadata;
            int I;

            // The locals are initialized because they are passed by ref to GetObjectInfo.
            ObjContentType = null;
            ObjContentDisposition = null;
            ObjContentEncoding = null;
            ObjETag = null;
            ObjLastModified = default(DateTime);
            ObjSize = 0;
            byte[] ObjPlainSecMetadata = null;
            ObjMetadata = (TElStringList) null;
            try
            {
                ObjMetadata = new TElStringList();
                self.GetObjectInfo(Obj.BucketName, Obj.Key, Headers, ObjMetadata,
                    ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag,
                    ref ObjLastModified, ref ObjSize, ref ObjPlainSecMetadata);
                Obj.FContentType = ObjContentType;
                Obj.FContentDisposition = ObjContentDisposition;
                Obj.FContentEncoding = ObjContentEncoding;
                Obj.FETag = ObjETag;
                Obj.FLastModified = ObjLastModified;
                // Assign copies the entries into the object's own list, so they survive
                // ObjMetadata being freed in the finally block.
                Obj.FMetadata.Assign(ObjMetadata);
                Obj.FSize = ObjSize;
                // The security metadata bytes are cloned, so the object keeps its own array
                // independent of the local.
                Obj.FPlainSecMetadata = CloneArray(ObjPlainSecMetadata);
                // An object counts as secured when it has non-empty plain security metadata, or
                // when any metadata entry starts with FSecMetadataID. FSecured is only ever set to
                // true here, so a true value from before the refresh is kept.
                if (ObjPlainSecMetadata != null && ((ObjPlainSecMetadata).Length > 0))
                {
                    Obj.FSecured = true;
                }
                for (I = 0; I <= ObjMetadata.Count - 1; I++)
                {
                    if (StringStartsWith(ObjMetadata[I], FSecMetadataID))
                    {
                        Obj.FSecured = true;
                        break;
                    }
                }
            }
            finally
            {
                object localObjMetadata = (object)ObjMetadata; FreeAndNil(ref localObjMetadata); ObjMetadata = (TElStringList)localObjMetadata;
            }
        }
        
        /// <summary>
        /// Writes with empty content type and disposition and no metadata or extra headers. Any
        /// previous object at the key is handled by DSWriteObject.
        /// </summary>
        public void WriteObject(string BucketName, string Key, Stream Data, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            self.WriteObject(BucketName, Key, Data, "", "", (TElStringList) null, (TElStringList) null, Handler);
        }
        
        /// <summary>
        /// Adds empty ContentEncoding and StorageClass and forwards to the ten-argument overload.
        /// </summary>
        public void WriteObject(string BucketName, string Key, Stream Data, string ContentType, string ContentDisposition,
            TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            self.WriteObject(BucketName, Key, Data, ContentType, ContentDisposition, "", "", Metadata, Headers, Handler);
        }
        
        /// <summary>
        /// Forwards with an empty ContentEncoding. The new ETag is collected into a local and then
        /// discarded.
        /// </summary>
        public void WriteObject(string BucketName, string Key, Stream Data, string ContentType, string ContentDisposition,
            string StorageClass, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            string NewETag;

            NewETag = null;
            self.WriteObject(BucketName, Key, Data, ContentType, ContentDisposition, "", StorageClass, Metadata, Headers, Handler, ref NewETag);
        }
        
        /// <summary>
        /// Same as the next overload, but the ETag returned by the write is not passed back to the
        /// caller.
        /// </summary>
        public void WriteObject(string BucketName, string Key, Stream Data, string ContentType, string ContentDisposition,
            string ContentEncoding, string StorageClass, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;
            string NewETag;

            NewETag = null;
            self.WriteObject(BucketName, Key, Data, ContentType, ContentDisposition, ContentEncoding, StorageClass, Metadata, Headers, Handler, ref NewETag);
        }
        
        /// <summary>
        /// Fullest write by bucket and key. It validates the key, turns it into a path that starts
        /// with a slash, and streams Data through DSWriteObject. The server's new ETag is returned
        /// in NewETag.
        /// </summary>
        public void WriteObject(string BucketName, string Key, Stream Data, string ContentType, string ContentDisposition,
            string ContentEncoding, string StorageClass, TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler, ref string NewETag)
        {
            TElAWSS3DataStorage self = this;
            string Path;
            TElAWSS3ObjectWriteParams Params;

            string tmp_string;    
            self.ValidateKeyName(Key);
            // Key[0] is read after ValidateKeyName, so an empty key has to be rejected there or
            // this index throws. For example, "docs/a.txt" becomes "/docs/a.txt", and
            // "/docs/a.txt" is left as it is.
            if (Key[0] != '/') tmp_string = "/" + Key; else tmp_string = Key;
            Path = tmp_string;

            Params = new TElAWSS3ObjectWriteParams(BucketName, Path, ContentType, ContentDisposition, ContentEncoding,
                StorageClass, Metadata, Headers);
            try
            {
                // No object instance is passed, so only the params object carries bucket, path and
                // content settings. NewETag is read from Params before Params is freed.
                self.DSWriteObject(Data, 0, null, Params, Handler);
                NewETag = Params.NewETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectWriteParams)localParams;
            }
        }
        
        /// <summary>
        /// Writes to the object's bucket and key with no encoding or storage class, then stores the
        /// returned ETag on the instance so its cached ETag matches the new content.
        /// </summary>
        public void WriteObject(TElAWSS3DataStorageObject Obj, Stream Data, string ContentType, string ContentDisposition, 
            TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            string NewETag;

            NewETag = null;
            self.WriteObject(Obj.BucketName, Obj.Key, Data, ContentType, ContentDisposition, "", "", Metadata, Headers, Handler, ref NewETag);
            Obj.FETag = NewETag;
        }
        
        /// <summary>
        /// Same as the previous overload, but with a storage class.
        /// </summary>
        public void WriteObject(TElAWSS3DataStorageObject Obj, Stream Data, string ContentType, string ContentDisposition, string StorageClass,
            TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            string NewETag;

            NewETag = null;
            self.WriteObject(Obj.BucketName, Obj.Key, Data, ContentType, ContentDisposition, "", StorageClass, Metadata, Headers, Handler, ref NewETag);
            Obj.FETag = NewETag;
        }
        
        /// <summary>
        /// Repeats the key-to-path steps of the bucket-and-key overload instead of forwarding to
        /// it. This lets the new ETag go straight into Obj.FETag. Other cached fields such as size
        /// are not updated.
        /// </summary>
        public void WriteObject(TElAWSS3DataStorageObject Obj, Stream Data, string ContentType, string ContentDisposition, string ContentEncoding, string StorageClass,
            TElStringList Metadata, TElStringList Headers, TElCustomDataStorageSecurityHandler Handler)
        {
            TElAWSS3DataStorage self = this;

            string Key;
            string Path;
            TElAWSS3ObjectWriteParams Params;

            string tmp_string;    
            Key = Obj.Key;
            self.ValidateKeyName(Key);
            if (Key[0] != '/') tmp_string = "/" + Key; else tmp_string = Key;
            Path = tmp_string;

            Params = new TElAWSS3ObjectWriteParams(Obj.BucketName, Path, ContentType, ContentDisposition, ContentEncoding,
                StorageClass, Metadata, Headers);
            try
            {
                self.DSWriteObject(Data, 0, null, Params, Handler);
                Obj.FETag = Params.NewETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectWriteParams)localParams;
            }
        }
        
        /// <summary>
        /// Reads the whole object into Strm with no condition. DateTime.Now and an empty ETag fill
        /// the condition arguments that go with awsrNone, and content type, disposition and ETag
        /// are discarded.
        /// </summary>
        public void ReadObject(string BucketName, string Key, Stream Strm)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadObject(BucketName, Key, Strm, TSBAWSS3ReadObjectCondition.awsrNone, DateTime.Now, "", null, null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Conditional read. Condition selects how DateTime or ETag are applied, and the returned
        /// content headers are dropped.
        /// </summary>
        public void ReadObject(string BucketName, string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadObject(BucketName, Key, Strm, Condition, DateTime, ETag, (TElStringList) null, (TElStringList) null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Conditional read through an object instance, so the object-based overload can reuse and
        /// update the instance's security handler.
        /// </summary>
        public void ReadObject(TElAWSS3DataStorageObject Obj, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadObject(Obj, Strm, Condition, DateTime, ETag, (TElStringList) null, (TElStringList) null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Adds a discarded ContentEncoding output and forwards to the fullest bucket-and-key read.
        /// </summary>
        public void ReadObject(string BucketName, string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentEncoding;

            ObjContentEncoding = null;
            self.ReadObject(BucketName, Key, Strm, Condition, DateTime, ETag, Metadata, Headers, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
        }
        
        /// <summary>
        /// Fullest read by bucket and key. Any handler that DSReadObject hands back has no object
        /// to own it, so it is freed at once. The response's content headers are copied out of
        /// Params before Params is freed.
        /// </summary>
        public void ReadObject(string BucketName, string Key, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectReadParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            object o;

            Params = new TElAWSS3ObjectReadParams(BucketName, Key, Condition, DateTime, ETag, Headers, Metadata);
            try
            {
                {
                    // Handler starts as null, so DSReadObject sets up a handler itself if the data
                    // needs one.
                    Handler = null; self.DSReadObject(Strm, null, Params, ref Handler);
                }
                if (Handler != null)
                {
                    o = Handler; FreeAndNil(ref o); Handler = (TElCustomDataStorageSecurityHandler)o;
                }
                ObjContentType = Params.ObjContentType;
                ObjContentDisposition = Params.ObjContentDisposition;
                ObjContentEncoding = Params.ObjContentEncoding;
                ObjETag = Params.ObjETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectReadParams)localParams;
            }
        }
        
        /// <summary>
        /// Adds a discarded ContentEncoding output and forwards to the fullest object-based read.
        /// </summary>
        public void ReadObject(TElAWSS3DataStorageObject Obj, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentEncoding;

            ObjContentEncoding = null;
            self.ReadObject(Obj, Strm, Condition, DateTime, ETag, Metadata, Headers, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
        }
        
        /// <summary>
        /// Fullest read through an object instance. The object's current handler, which may be
        /// null, is offered to DSReadObject. If a different, non-null handler comes back, it
        /// replaces the object's handler, and the old one is freed first.
        /// </summary>
        public void ReadObject(TElAWSS3DataStorageObject Obj, Stream Strm, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectReadParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageSecurityHandler PassHandler;
            object o;

            if (Obj.FHandler != null)
                PassHandler = Obj.FHandler;
            else
                PassHandler = null;
            Params = new TElAWSS3ObjectReadParams(Obj.BucketName, Obj.Key, Condition, DateTime, ETag, Headers, Metadata);
            try
            {
                self.DSReadObject(Strm, Obj, Params, ref PassHandler);
                Handler = PassHandler;
                // When the same handler comes back, or none does, the object's handler is left
                // unchanged and nothing is freed, so a handler the object still holds is never
                // freed here.
                if (Handler != null && Handler != Obj.FHandler)
                {
                    if (Obj.FHandler != null)
                    {
                        o = Obj.FHandler; FreeAndNil(ref o); Obj.FHandler = (TElCustomDataStorageSecurityHandler)o;
                    }
                    Obj.FHandler = Handler;
                }
                ObjContentType = Params.ObjContentType;
                ObjContentDisposition = Params.ObjContentDisposition;
                ObjContentEncoding = Params.ObjContentEncoding;
                ObjETag = Params.ObjETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectReadParams)localParams;
            }
        }
        
        /// <summary>
        /// Reads Size bytes starting at Offset into Strm with no condition. Read is passed through
        /// by ref so DSReadBlock can report the byte count back.
        /// </summary>
        public void ReadBlock(string BucketName, string Key, Stream Strm, long Offset, long Size, ref long Read)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadBlock(BucketName, Key, Strm, Offset, Size, ref Read, TSBAWSS3ReadObjectCondition.awsrNone, DateTime.Now, "", null, null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Conditional block read that drops the returned content headers.
        /// </summary>
        public void ReadBlock(string BucketName, string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadBlock(BucketName, Key, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, (TElStringList) null, (TElStringList) null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Conditional block read through an object instance, so its security handler can be reused
        /// or replaced.
        /// </summary>
        public void ReadBlock(TElAWSS3DataStorageObject Obj, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime, string ETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentType;
            string ObjContentDisposition;
            string ObjETag;

            ObjContentType = null;
            ObjContentDisposition = null;
            ObjETag = null;
            self.ReadBlock(Obj, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, (TElStringList) null, (TElStringList) null, ref ObjContentType, ref ObjContentDisposition, ref ObjETag);
        }
        
        /// <summary>
        /// Adds a discarded ContentEncoding output and forwards to the fullest bucket-and-key block
        /// read.
        /// </summary>
        public void ReadBlock(string BucketName, string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentEncoding;

            ObjContentEncoding = null;
            self.ReadBlock(BucketName, Key, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, Headers, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
        }
        
        /// <summary>
        /// Same flow as the fullest bucket-and-key ReadObject, but goes through DSReadBlock with
        /// Offset, Size and Read. Any handler that comes back is freed because no object keeps it.
        /// </summary>
        public void ReadBlock(string BucketName, string Key, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectReadParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            object o;

            Params = new TElAWSS3ObjectReadParams(BucketName, Key, Condition, DateTime, ETag, Headers, Metadata);
            try
            {
                {
                    Handler = null; self.DSReadBlock(Offset, Size, Strm, ref Read, null, Params, ref Handler);
                }
                if (Handler != null)
                {
                    o = Handler; FreeAndNil(ref o); Handler = (TElCustomDataStorageSecurityHandler)o;
                }
                ObjContentType = Params.ObjContentType;
                ObjContentDisposition = Params.ObjContentDisposition;
                ObjContentEncoding = Params.ObjContentEncoding;
                ObjETag = Params.ObjETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectReadParams)localParams;
            }
        }
        
        /// <summary>
        /// Adds a discarded ContentEncoding output and forwards to the fullest object-based block
        /// read.
        /// </summary>
        public void ReadBlock(TElAWSS3DataStorageObject Obj, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            string ObjContentEncoding;

            ObjContentEncoding = null;
            self.ReadBlock(Obj, Strm, Offset, Size, ref Read, Condition, DateTime, ETag, Metadata, Headers, ref ObjContentType, ref ObjContentDisposition, ref ObjContentEncoding, ref ObjETag);
        }
        
        /// <summary>
        /// Block-read counterpart of the fullest object-based ReadObject. A different non-null
        /// handler returned by DSReadBlock is stored on the object, and the previous one is freed.
        /// </summary>
        public void ReadBlock(TElAWSS3DataStorageObject Obj, Stream Strm, long Offset, long Size, ref long Read, TSBAWSS3ReadObjectCondition Condition, DateTime DateTime,
            string ETag, TElStringList Metadata, TElStringList Headers, ref string ObjContentType, ref string ObjContentDisposition, ref string ObjContentEncoding, ref string ObjETag)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectReadParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageSecurityHandler PassHandler;
            object o;

            if (Obj.FHandler != null)
                PassHandler = Obj.FHandler;
            else
                PassHandler = null;
            Params = new TElAWSS3ObjectReadParams(Obj.BucketName, Obj.Key, Condition, DateTime, ETag, Headers, Metadata);
            try
            {
                self.DSReadBlock(Offset, Size, Strm, ref Read, Obj, Params, ref PassHandler);
                Handler = PassHandler;
                if (Handler != null && Handler != Obj.FHandler)
                {
                    if (Obj.FHandler != null)
                    {
                        o = Obj.FHandler; FreeAndNil(ref o); Obj.FHandler = (TElCustomDataStorageSecurityHandler)o;
                    }
                    Obj.FHandler = Handler;
                }
                ObjContentType = Params.ObjContentType;
                ObjContentDisposition = Params.ObjContentDisposition;
                ObjContentEncoding = Params.ObjContentEncoding;
                ObjETag = Params.ObjETag;
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectReadParams)localParams;
            }
        }
        
        /// <summary>
        /// Copies by names. The params constructor takes destination before source, the reverse of
        /// this method's parameter order. Any handler produced for the source is freed afterwards,
        /// while NewHandler is passed to DSCopyObject as a separate argument.
        /// </summary>
        public TElCustomDataStorageObject CopyObject(string SourceBucketName, string SourceKey, string DestBucketName, string DestKey,
            TElCustomDataStorageSecurityHandler NewHandler)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectCopyParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageObject result;
            object o;

            Params = new TElAWSS3ObjectCopyParams(DestBucketName, DestKey, SourceBucketName, SourceKey,
                TSBAWSS3ReadObjectCondition.awsrNone, DateTime.Now, "", "", null, null);
            try
            {
                Handler = null;
                result = self.DSCopyObject(null, Params, ref Handler, NewHandler);
                if (Handler != null)
                {
                    o = Handler; FreeAndNil(ref o); Handler = (TElCustomDataStorageSecurityHandler)o;
                }
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectCopyParams)localParams;
            }
            
            return result;
        }
        
        /// <summary>
        /// Copies from an object instance to a destination bucket and key. The object's handler is
        /// offered only when it reports CanDecrypt; otherwise null is passed and DSCopyObject may
        /// produce its own.
        /// </summary>
        public TElCustomDataStorageObject CopyObject(TElAWSS3DataStorageObject Obj, string DestBucketName, string DestKey, TElCustomDataStorageSecurityHandler NewHandler)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectCopyParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageSecurityHandler PassHandler;
            TElCustomDataStorageObject result;
            object o;

            if (Obj.FHandler != null && Obj.FHandler.CanDecrypt())
                PassHandler = Obj.FHandler;
            else
                PassHandler = null;
            Params = new TElAWSS3ObjectCopyParams(DestBucketName, DestKey, Obj.BucketName, Obj.Key,
                TSBAWSS3ReadObjectCondition.awsrNone, DateTime.Now, "", "", null, null);
            try
            {
                result = self.DSCopyObject(Obj, Params, ref PassHandler, NewHandler);
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectCopyParams)localParams;
            }
            // The handler swap happens after the finally block, so it is skipped if DSCopyObject
            // throws. A returned handler that differs from the object's handler becomes the
            // object's handler, and the old one is freed.
            Handler = PassHandler;
            if (Handler != null && Handler != Obj.FHandler)
            {
                if (Obj.FHandler != null)
                {
                    o = Obj.FHandler; FreeAndNil(ref o); Obj.FHandler = (TElCustomDataStorageSecurityHandler)o;
                }
                Obj.FHandler = Handler;
            }
            
            return result;
        }
        
        /// <summary>
        /// With PreserveMetadata true, the copy goes through DSRawCopyObject with an empty array
        /// and no handler. Otherwise it goes through DSCopyObject with no new handler, and any
        /// returned handler is freed. In both cases the Metadata list travels in the params.
        /// </summary>
        public TElCustomDataStorageObject CopyObject(string SourceBucketName, string SourceKey, string DestBucketName, string DestKey,
            bool PreserveMetadata, TElStringList Metadata)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectCopyParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageObject result;
            object o;

            Params = new TElAWSS3ObjectCopyParams(DestBucketName, DestKey, SourceBucketName, SourceKey,
                TSBAWSS3ReadObjectCondition.awsrNone, DateTime.Now, "", "", null, Metadata);
            try
            {
                if (PreserveMetadata)
                    result = DSRawCopyObject(null, Params, EmptyArray(), true, null);
                else
                {
                    Handler = null;
                    result = self.DSCopyObject(null, Params, ref Handler, null);
                    if (Handler != null)
                    {
                        o = Handler; FreeAndNil(ref o); Handler = (TElCustomDataStorageSecurityHandler)o;
                    }
                }
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectCopyParams)localParams;
            }
            
            return result;
        }
        
        /// <summary>
        /// Same choice between a raw copy and a handler-aware copy as the previous overload, but
        /// the caller's condition, date, ETag and extra headers are put into the copy params.
        /// </summary>
        public TElCustomDataStorageObject CopyObject(string SourceBucketName, string SourceKey, string DestBucketName, string DestKey, TSBAWSS3ReadObjectCondition Condition,
            DateTime DateTime, string ETag, bool PreserveMetadata, TElStringList Metadata, TElStringList Headers)
        {
            TElAWSS3DataStorage self = this;

            TElAWSS3ObjectCopyParams Params;
            TElCustomDataStorageSecurityHandler Handler;
            TElCustomDataStorageObject result;
            object o;

            Params = new TElAWSS3ObjectCopyParams(DestBucketName, DestKey, SourceBucketName, SourceKey, Condition, DateTime, ETag, "", Headers, Metadata);
            try
            {
                if (PreserveMetadata)
                    result = DSRawCopyObject(null, Params, EmptyArray(), true, null);
                else
                {
                    Handler = null;
                    result = self.DSCopyObject(null, Params, ref Handler, null);
                    if (Handler != null)
                    {
                        o = Handler; FreeAndNil(ref o); Handler = (TElCustomDataStorageSecurityHandler)o;
                    }
                }
            }
            finally
            {
                object localParams = (object)Params; FreeAndNil(ref localParams); Params = (TElAWSS3ObjectCopyParams)localParams;
            }
            
            return result;
        }
    }
}
