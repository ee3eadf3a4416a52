/*
 * Defines an exception for failed BackBlaze server replies and a class that holds one stored
 * file's metadata and forwards every file operation to its owning storage component. The exception
 * keeps the HTTP status and message, plus the server's "code" and "message" when the error body is
 * a JSON object. The object class fills its fields from a JSON reply in LoadFromJSON or copies
 * them from another object in Assign. Delete, Exists, Refresh, Write, Read and ReadBlock all go
 * through GetStorage, which throws when no storage is attached. FFileInfo is created in the
 * constructor before Init clears it, and it is freed in Dispose.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBDataStorage;
using SBHeapedObjects;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBHTTPCommon;
using SBHTTPConstants;
using SBWebSocketCommon;
using SBWebSocket;
using SBHTTPS;
using SBHTTPC;
using SBJSON;

namespace SBBackBlazeDataStorage
{
#region Utility techniques

    /// <summary>
    /// Both constructors pass error code 129029 and the HTTP status to the base exception; only the
    /// formatting helper used for the message differs.
    /// </summary>
    public class EElBackBlazeServerError : ESecureBlackboxError
    {
        protected int FHttpStatus;
        protected string FHttpMessage;
        protected string FServerCode;
        protected string FServerMessage;

        public EElBackBlazeServerError(int HttpStatus, string HttpMessage) : 
            base(129029, HttpStatus, __Global.FormatWithHttp(HttpStatus, HttpMessage))
        {
            this.FHttpStatus = HttpStatus;
            this.FHttpMessage = HttpMessage;
            this.FServerCode = "";
            this.FServerMessage = "";
        }

        /// <summary>
        /// ServerCode and ServerMessage are read only when ErrorData is a JSON object; for any
        /// other entity, including null, they stay empty strings.
        /// </summary>
        public EElBackBlazeServerError(int HttpStatus, string HttpMessage, TElJsonEntity ErrorData) : 
            base(129029, HttpStatus, __Global.FormatWithJson(HttpStatus, HttpMessage, ErrorData))
        {
            this.FHttpStatus = HttpStatus;
            this.FHttpMessage = HttpMessage;
            this.FServerCode = "";
            this.FServerMessage = "";

            if (ErrorData is TElJsonObject) 
            {
                this.FServerCode = (ErrorData as TElJsonObject).GetStringValue("code", "");
                this.FServerMessage = (ErrorData as TElJsonObject).GetStringValue("message", "");
            }
        }

        public string HttpMessage
        { 
            get { return FHttpMessage; }
        }

        public int HttpStatus
        { 
            get { return FHttpStatus; }
        }

        public string ServerCode
        { 
            get { return FServerCode; }
        }

        public string ServerMessage
        { 
            get { return FServerMessage; }
        }

    };

#endregion

#region Data storage object

public class TElBackBlazeDataStorageObject : TElCustomDataStorageObject
{
    /// <summary>
    /// May be null, so members reach the storage through GetStorage rather than using this field
    /// directly.
    /// </summary>
    protected internal TElBackBlazeDataStorage FStorage;

    protected internal string FBucketId;
    protected internal string FFileId;
    protected internal string FFileName;
    protected internal string FContentSha1;
    protected internal long FContentLength;
    protected internal string FContentType;
    protected internal TElBackBlazeInfo FFileInfo;
    protected internal TSBBackBlazeAction FAction;
    protected internal System.DateTime FUploadTimestamp;

    /// <summary>
    /// Resets the metadata but leaves FBucketId and FFileId untouched. FFileInfo must already
    /// exist, because it is cleared here rather than recreated.
    /// </summary>
    protected internal void Init()
    {
        this.FFileName = "";
        this.FName = "";
        this.FContentSha1 = "";
        this.FContentLength = 0;
        this.FContentType = "";
        this.FFileInfo.Clear();
        this.FAction = TSBBackBlazeAction.aUnknown;
        this.FUploadTimestamp = System.DateTime.Now;
    }

    /// <summary>
    /// Throws error 129043 instead of returning null, so the forwarding methods below never call
    /// into a missing storage.
    /// </summary>
    protected internal TElBackBlazeDataStorage GetStorage()
    {
        if (FStorage == null)
        {
            throw new EElBackBlazeDataStorageError(129043, "BackBlaze B2 data storage component not found");
        }
        TElBackBlazeDataStorage result = FStorage;
        return result;
    }

    /// <summary>
    /// When bucketId is null in the JSON, the bucket id already held (for example one set by the
    /// constructor) is kept.
    /// </summary>
    protected internal void LoadFromJSON(TElJsonObject Obj)
    {
        if (!Obj.IsNullValue("bucketId")) 
            this.FBucketId = Obj.GetStringValue("bucketId", "");
    
        this.FFileId = Obj.GetStringValue("fileId", "");
        this.FFileName = Obj.GetStringValue("fileName", "");
        // FName, the base-class name, is set from the same fileName value so both names stay
        // equal.
        this.FName = Obj.GetStringValue("fileName", "");
        this.FContentSha1 = Obj.GetStringValue("contentSha1", "");
        this.FContentLength = Obj.GetIntegerValue("contentLength", 0);
        this.FContentType = Obj.GetStringValue("contentType", "");
        this.FFileInfo.LoadFromJSON(Obj.GetObjectIfExists("fileInfo"));
        this.FAction = __Global.FileActionFromStr(Obj.GetStringValue("action", ""));
        // The reply gives milliseconds, and integer division turns them into whole seconds before
        // conversion; for example 1234567 becomes 1234.
        this.FUploadTimestamp = SBUtils.__Global.UnixTimeToDateTime(Obj.GetIntegerValue("uploadTimestamp", 0) / 1000);
    }

    /// <summary>
    /// FDisposed stops a second call from freeing FFileInfo again. The base Dispose sits in
    /// finally, so it runs even if freeing the info throws.
    /// </summary>
    protected override void Dispose(bool Disposing)
    {
        if (!FDisposed)
        {
            try {
                if (Disposing) {
                    // FreeAndNil takes an object by ref, so the field goes through a temporary of
                    // type object and is then cast back.
                    object __tempRef0 = this.FFileInfo;
					SBUtils.__Global.FreeAndNil(ref __tempRef0);
                    this.FFileInfo = (TElBackBlazeInfo)__tempRef0;
                }
                FDisposed = true;
            }
            finally {
                base.Dispose(Disposing);
            }
        }
    }

    public TElBackBlazeDataStorageObject(TElBackBlazeDataStorage Storage) : 
        base()
    
    {
        this.FStorage = Storage;
        // FFileInfo is created before Init runs, because Init calls Clear on it.
        this.FFileInfo = new TElBackBlazeInfo();
        this.Init();
    }

    public TElBackBlazeDataStorageObject(TElBackBlazeDataStorage Storage, string BucketId) : this(Storage)
    
    {
        // Runs after the chained constructor's Init, which does not touch the bucket id, so this
        // value is kept.
        this.FBucketId = BucketId;
    }

    public override void Assign(TElCustomDataStorageObject Source)
    {
        // A null Source also fails this type test, so it raises error 129030 as well.
        if (!(Source is TElBackBlazeDataStorageObject))
        {
            throw new EElBackBlazeDataStorageError(129030, "Bad parameters");
        }
        base.Assign(Source);
        this.FBucketId = (Source as TElBackBlazeDataStorageObject).FBucketId;
        this.FFileId = (Source as TElBackBlazeDataStorageObject).FFileId;
        this.FFileName = (Source as TElBackBlazeDataStorageObject).FFileName;
        this.FName = (Source as TElBackBlazeDataStorageObject).FName;
        this.FContentSha1 = (Source as TElBackBlazeDataStorageObject).FContentSha1;
        this.FContentLength = (Source as TElBackBlazeDataStorageObject).FContentLength;
        this.FContentType = (Source as TElBackBlazeDataStorageObject).FContentType;
        // Copies into this object's own info instance instead of sharing the source's reference,
        // so the two objects do not dispose the same instance.
        this.FFileInfo.Assign((Source as TElBackBlazeDataStorageObject).FFileInfo);
        this.FAction = (Source as TElBackBlazeDataStorageObject).FAction;
        this.FUploadTimestamp = (Source as TElBackBlazeDataStorageObject).FUploadTimestamp;
    }

    public override TElCustomDataStorageObject Clone()
    {
        // The clone is bound to the same storage, so its operations reach the same service.
        TElCustomDataStorageObject result = new TElBackBlazeDataStorageObject(this.FStorage)
        ;
        result.Assign(this);
        return result;
    }

    public void Delete()
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // Needs both the file name and the file id, so the object should be loaded first, for
        // example by LoadFromJSON.
        __with1.GetStorage().DeleteObject(this.FFileName, this.FFileId);
    }

    public bool Exists()
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // The whole object is passed, so the storage can use any of its identifying fields.
        bool result = __with1.GetStorage().ObjectExists(this);
        return result;
    }

    public void Refresh()
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // The storage is given this object to update in place.
        __with1.GetStorage().RefreshObject(this);
    }

    public void Write(Stream Data, string ContentType, string ContentDisposition, TElBackBlazeInfo FileInfo, System.DateTime LastModified, TElCustomDataStorageSecurityHandler Handler)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        __with1.GetStorage().WriteObject(this, Data, ContentType, ContentDisposition, FileInfo, LastModified, Handler);
    }

    /// <summary>
    /// Same as the overload above, with NotVerifyCheckSum passed through to the storage.
    /// </summary>
    public void Write(Stream Data, string ContentType, string ContentDisposition, TElBackBlazeInfo FileInfo, System.DateTime LastModified, bool NotVerifyCheckSum, TElCustomDataStorageSecurityHandler Handler)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        __with1.GetStorage().WriteObject(this, Data, ContentType, ContentDisposition, FileInfo, LastModified, NotVerifyCheckSum, Handler);
    }

    public void Read(Stream Strm)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // Chains to the fuller overload with an empty content disposition.
        __with1.Read(Strm, "");
    }

    public void Read(Stream Strm, string ContentDisposition)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // The content type returned by the storage is received into this local and discarded.
        string ReadlightUnusedVar = null;
        __with1.Read(Strm, ContentDisposition, ref ReadlightUnusedVar);
    }

    public void Read(Stream Strm, string ContentDisposition, ref string ObjContentType)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // Only FFileId is used to find the content, so an object without a file id cannot be read.
        __with1.GetStorage().ReadObject(this.FFileId, Strm, ContentDisposition, ref ObjContentType);
    }

    public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // Chains to the fuller overload with an empty content disposition.
        __with1.ReadBlock(Strm, Offset, Size, ref Read, "");
    }

    public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read, string ContentDisposition)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        string ReadBlocklightUnusedVar = null;
        // The returned content type goes to this local and is discarded.
        __with1.ReadBlock(Strm, Offset, Size, ref Read, ContentDisposition, ref ReadBlocklightUnusedVar);
    }

    public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read, string ContentDisposition, ref string ObjContentType)
    {
		TElBackBlazeDataStorageObject __with1 = this;
        // Offset and Size are passed unchanged, and Read receives the byte count reported by the
        // storage.
        __with1.GetStorage().ReadBlock(this.FFileId, Strm, Offset, Size, ref Read, ContentDisposition, ref ObjContentType);
    }

    /// <summary>
    /// These properties are read-only. They change only through the constructor, LoadFromJSON,
    /// Assign and Init.
    /// </summary>
    public string BucketId
    { 
        get {
            return FBucketId;
        }
    }

    public string FileId
    { 
        get {
            return FFileId;
        }
    }

    public string FileName
    { 
        get {
            return FFileName;
        }
    }

    public string ContentSha1
    { 
        get {
            return FContentSha1;
        }
    }

    public long ContentLength
    { 
        get {
            return FContentLength;
        }
    }

    public string ContentType
    { 
        get {
            return FContentType;
        }
    }

    /// <summary>
    /// Returns the internal instance, which Dispose frees, so callers should not keep it past the
    /// object's lifetime.
    /// </summary>
    public TElBackBlazeInfo FileInfo
    { 
        get {
            return FFileInfo;
        }
    }

    public TSBBackBlazeAction Action
    { 
        get {
            return FAction;
        }
    }

    /// <summary>
    /// Holds the local time of construction until LoadFromJSON replaces it with the server's value.
    /// </summary>
    public System.DateTime UploadTimestamp
    { 
        get {
            return FUploadTimestamp;
        }
    }
}
#endregion

}
