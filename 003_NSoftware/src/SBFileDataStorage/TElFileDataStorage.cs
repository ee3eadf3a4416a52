/*
 * Stores each named object as a data file under a configurable directory, with an optional side
 * file that holds the object's security metadata, and does all file access through a pluggable
 * file-system adapter (a disk adapter by default). Every raw DS* override takes the object name
 * from the storage object if one is given, else from a TElFileDataStorageParams, and maps it to
 * the two paths with GetFilenames. Where needed it checks a caller's ETag against one built from
 * the file's time and size, then copies data in 64 KiB chunks and reports progress. The public
 * wrappers build a temporary parameters object, call the base DS* entry points, and free the
 * parameters in finally. In embedded metadata mode the metadata path is blanked and non-empty
 * external metadata is rejected.
 */
using System;
using SBCustomFSAdapter;
using SBTypes;
using SBLDAPProviders;
using SBDataStorage;
using SBSHA2;
using SBCRL;
using SBLDAPTypes;
using SBNames;
using SBConstants;
using SBCertValidation;
using SBX509Extensions;
using SBX509;
using SBWinCertStorage;
using SBCertStorageCustom;
using SBSMIMEFields;
using SBDNSTypes;
using SBDNSUtils;
using SBDNSND;
using SBDNSLookup;
using SBURI;
using SBDataAdapterRDS;
using SBFS;
using SBDNSNSL;
using SBZIP;
using SBEncoding;
using SBStrUtils;
using SBSharedResource;
using SBMessages;
using SBFileStorage;
using SBDataStorageProviders;
using SBAlgorithmIdentifier;
using SBUtils;
using SBCMSUtils;
using SBCMS;
using SBBaseClasses;
using SBSimpleBaseClasses;
using SBASN1Tree;
using SBASN1;
using SBSystem;
using SBBinaryTreeDocumentStorage;
using SBMIME;
using SBSeedBox;
using SBTreeProviders;
using SBSelectiveLDAPProviders;
using SBSimpleDataStorage;
using SBPKIMessage;
using SBAppTrackingADUtils;
using SBLDAPClient;
using SBOCSPCommon;
using SBCertStorage;
using SBCertChainAPI;
using SBLDAPStorage;
using SBPEM;
using SBDate;
using SBCryptoProv;
using SBCAPI1;
using SBCAPI2;
using SBDataMerger;
using SBHTTPConstants;
using SBHTTPClient;
using SBRDAPStorage;
using SBAuthorityInfoAccessCertStorage;
using SBSLGAPI;
using SBSimpleCertStorage;
using SBMD5;
using SBCertValidationCache;
using SBDataStoragePaster;
using SBMerger;
using SBLDAPMessages;
using SBDumper;
using SBDataConvAPI;
using SBUnicode;
using SBRandom;
using SBBigIntegerMath;
using SBHashFunction;
using SBDiskFSAdapter;
using SBCloud;
using SBCloudStorage;
using SBSSHCommon;
using SBON;
using SBHTTPAccessController;
using SBCloudAuth;
using SBHTTPMessages;
using SBHTTPCookieManager;
using SBOAuth2Constants;
using SBOAuthConstants;
using SBOAuthCredMgr;
using SBHTTPCredMgr;
using SBCloudCloudStorage;
using SBGoogleFS;
using SBLibC;
using SBHMAC;
using SBPBE;
using SBPKCS5;
using SBPKCS12;
using SBDriveStorage;

namespace SBFileDataStorage
{
	[PopulateAsyncMethods (true)]
	/// <summary>
	/// The class that implements a data storage based upon a common file.
	/// </summary>
	public class TElFileDataStorage : SBDataStorage.TElCustomDataStorage
	{
		
		/// <summary>
		/// Suffix added to an object name to form its data file path; the constructor sets it to
		/// ".d". GetFilenames inserts a dot when the value lacks one. DSList also uses the raw
		/// value as the "*"+extension search pattern and cuts its length off listed file names, so
		/// an object name is the file name minus this suffix.
		/// </summary>
		protected internal string FDataFileExtention;
		
		/// <summary>
		/// Root directory for all object files, empty by default. When empty, GetFilenames adds no
		/// separator, so paths are just the object name plus extension. The adapter then resolves
		/// them in its own way, and DSRawWrite* resolves them through Path.GetFullPath.
		/// </summary>
		protected internal string FDirectory;
		
		/// <summary>
		/// Disk adapter created in the constructor and freed in Destroy. CurrentFSAdapter returns
		/// it whenever no custom adapter is assigned, so every file operation always has an
		/// adapter.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		
		/// <summary>
		/// Caller-assigned adapter that takes precedence over the default one. Destroy only clears
		/// this reference and does not free it, so the caller keeps ownership.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		
		/// <summary>
		/// Suffix for the security-metadata side file, ".md" by default. GetFilenames throws if the
		/// resulting path equals the data file path, which happens, for example, when both
		/// extensions are empty.
		/// </summary>
		protected internal string FMedataFileExtension;
		
        /// <summary>
        /// Reports support for every feature value. Feat is only written to the log and never
        /// tested.
        /// </summary>
        protected internal override bool DSIsFeatureSupported(SBDataStorage.TSBDSDataStorageFeature Feat)
        {
            TElFileDataStorage Self = this;
            // Diagnostic output is produced only when a global dumper exists and its level is
            // nonzero. The same guard wraps every dump call in this class, so logging costs
            // nothing when it is disabled.
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSIsFeatureSupported", "Feat: " + SBStrUtils.__Global.IntToStr((int) (Feat)));
            }
            bool result = true;
            return result;
        }

        /// <summary>
        /// Writes Count bytes from Stream into the object's data file starting at Offset. The file
        /// is created (with its directory) if missing, and is padded up to Offset when the file is
        /// shorter. Afterwards the ETag is recomputed and stored on Obj and on the parameters, and
        /// the metadata file is optionally replaced. Unlike DSRawWriteObject it does not truncate
        /// or consult Overwrite. It writes into the existing file in place.
        /// </summary>
        protected internal override void DSRawWriteBlock(System.IO.Stream Stream, long Count, long Offset, byte[] SecMetadata, bool OverwriteMetadata, ref long Written, SBDataStorage.TElCustomDataStorageObject Obj, object Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            byte[] Buf = null;
            int RdCount;
            string ObjFile = null;
            string ObjMetadataFile = null;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", Stream);
                }
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "Count: " + SBStrUtils.__Global.IntToStr(Count));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "SecMetadata:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "OverwriteMetadata: " + SBUtils.__Global.SBBoolToStr(OverwriteMetadata));
            }
            // External metadata cannot be written while metadata is embedded. Any non-empty
            // SecMetadata fails here before any file is touched, while a null or empty array
            // passes.
            if (FEmbeddedMetadataMode && ((SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0) > 0)
            {
                throw new EElFileDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
            }
            // The adapter is fetched once and reused for every file call in this method, so
            // switching FileSystemAdapter mid-operation does not affect it.
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
            string ObjNameToUse;
            // Name resolution used by every raw override. A non-null Obj wins and its Name is
            // used. Otherwise Data is read as TElFileDataStorageParams and its ObjName is taken.
            // With neither, a "Bad parameters" error is thrown.
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "ObjName: " + ObjNameToUse);
            }
            // Turns the object name into the data file path and the metadata file path; the
            // metadata path is "" in embedded mode.
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            if (FSAdapter.FileExists(ObjFile))
            {
                // The ETag is recomputed only when Data is present and either a caller ETag is
                // non-empty or an Obj was passed. With an Obj alone, the tag is just refreshed on
                // the object. With a non-empty caller tag that differs from the file's current
                // tag, the write aborts with a precondition error carrying the current tag, before
                // the file is opened.
                if (Data != null && (((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0) || Obj != null))
                {
                    byte[] ETag = Self.RecalculateETag(ObjFile);
                    if ((object) Obj is TElFileDataStorageObject)
                    {
                        ((TElFileDataStorageObject) Obj).FETag = ETag;
                    }
                    if ((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0 && !SBUtils.__Global.CompareContent((Data as TElFileDataStorageParams).ETag, ETag))
                    {
                        throw new EElPreconditionFailedFileDataStorageError("Precondition failed", ETag);
                    }
                }
                // An existing file is opened with mode 2 and share mode ssmNone, keeping its
                // current contents so the block can be written over or after them.
                RdCount = FSAdapter.GetFileStream(ObjFile, 2, SBCustomFSAdapter.TSBFileShareMode.ssmNone, ref TempStream);
            }
            else
            {
                // For a new file, the containing directory is made first. Object names may contain
                // / or \ (GetFilenames turns them into the adapter separator), so "a/b" under an
                // empty Directory needs folder "a" relative to the process current directory after
                // GetFullPath.
                string DirName = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ObjFile));
                if (!FSAdapter.DirectoryExists(DirName))
                {
                    FSAdapter.DirectoryMake(DirName);
                }
                // A missing file is created via mode 4 with ssmDenyWrite. The adapter's integer
                // result is checked on the next line, and any nonzero value becomes a generic
                // "inaccessible" error.
                RdCount = FSAdapter.GetFileStream(ObjFile, 4, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream);
            }
            Self.CheckFileSystemAdapterError(RdCount);
            // One 64 KiB buffer is shared by the padding loop and the copy loop. It is released in
            // the finally block below.
            SBUtils.__Global.SetLength(ref Buf, 65536);
            try
            {
                long TotalCount;
                // A positive Count is clamped to what remains in Stream from its current position.
                // For example, Count 100000 with 30000 bytes left gives 30000. Zero or negative
                // becomes -1, meaning copy until Stream.Read returns 0.
                if (Count > 0)
                {
                    Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
                }
                else
                {
                    Count = -1;
                }
                // TotalCount is only the progress total. When the file ends before Offset, the
                // padding is included. For example, a 100-byte file, Offset 150 and Count 40 give
                // 40 + 150 - 100 = 90. In the unbounded case it is the stream length, or -1 if
                // that cannot be read.
                if (Count != -1)
                {
                    if (TempStream.Length < Offset)
                    {
                        TotalCount = Count + Offset - TempStream.Length;
                    }
                    else
                    {
                        TotalCount = Count;
                    }
                }
                else
                {
                    TotalCount = Self.TryGetStreamSize(Stream);
                }
                Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, TotalCount, 0);
                long ATotalWritten = 0;
                // When the write starts past the current end, the gap from the old end up to
                // Offset is written from the cleared buffer in chunks of at most 64 KiB. In the
                // example above that is 50 bytes at positions 100..149, each chunk counted in
                // ATotalWritten and reported.
                if (TempStream.Length < Offset)
                {
                    SBUtils.__Global.FillChar(Buf, 0, (byte) (SBUtils.__Global.Min(Offset - TempStream.Length, (Buf != null) ? ((System.Array) Buf).Length : 0)), 0);
                    TempStream.Position = TempStream.Length;
                    while (TempStream.Position < Offset)
                    {
                        RdCount = (int) (SBUtils.__Global.Min((Buf != null) ? ((System.Array) Buf).Length : 0, Offset - TempStream.Position));
                        TempStream.Write(Buf, 0, RdCount);
                        ATotalWritten += RdCount;
                        Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, TotalCount, ATotalWritten);
                    }
                }
                else
                {
                    // When Offset lies inside the file, the write overwrites bytes from Offset
                    // onward. Bytes beyond the new data stay as they were, and the file only grows
                    // if the data runs past its end.
                    TempStream.Position = Offset;
                }
                // Written is assigned the byte count produced so far, which is the padding length
                // (50 in the example, 0 when no padding was needed).
                Written = ATotalWritten;
                while (true)
                {
                    // Each pass reads at most the buffer size, and in bounded mode no more than
                    // the remaining Count. For example, Count 70000 reads 65536 and then 4464.
                    if (Count >= 0)
                    {
                        RdCount = (int) (SBUtils.__Global.Min(Count, (Buf != null) ? ((System.Array) Buf).Length : 0));
                    }
                    else
                    {
                        RdCount = (Buf != null) ? ((System.Array) Buf).Length : 0;
                    }
                    RdCount = Stream.Read(Buf, 0, RdCount);
                    TempStream.Write(Buf, 0, RdCount);
                    if (Count >= 0)
                    {
                        Count -= RdCount;
                    }
                    ATotalWritten += RdCount;
                    Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, TotalCount, ATotalWritten);
                    // The loop stops when the requested Count is used up or the source returns 0
                    // bytes. In unbounded mode Count stays -1, so only end of stream ends it.
                    if (!((Count != 0) && RdCount != 0))
                    {
                        break;
                    }
                }
            }
            finally
            {
                // The data stream is freed even if reading, writing or a cancelled progress
                // callback throws. It must be closed before RecalculateETag reopens the file to
                // read its size.
                object __localTempStream = TempStream;
                SBUtils.__Global.FreeAndNil(ref __localTempStream);
                TempStream = (System.IO.Stream) __localTempStream;
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            // The write changed the file's size and time, so the tag is rebuilt. It is stored on
            // Obj and in the parameters' FNewETag, which the WriteObject overload with a ref
            // NewETag returns to its caller.
            byte[] NewETag = Self.RecalculateETag(ObjFile);
            if ((object) Obj is TElFileDataStorageObject)
            {
                ((TElFileDataStorageObject) Obj).FETag = NewETag;
            }
            if (Data != null)
            {
                (Data as TElFileDataStorageParams).FNewETag = NewETag;
            }
            // The metadata file is rewritten only when asked and when metadata is kept in side
            // files. The stream is opened with mode 4, and a null or empty SecMetadata writes zero
            // bytes, which DSAcquireObject and DSList then report as not Secured.
            if (OverwriteMetadata && !FEmbeddedMetadataMode)
            {
                Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjMetadataFile, 4, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
                try
                {
                    TempStream.Write(SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                }
                finally
                {
                    object __localTempStream1 = TempStream;
                    SBUtils.__Global.FreeAndNil(ref __localTempStream1);
                    TempStream = (System.IO.Stream) __localTempStream1;
                }
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteBlock", "Written: " + SBStrUtils.__Global.IntToStr(Written));
            }
        }

        /// <summary>
        /// Writes a whole object from Stream. It refuses to replace existing files unless Overwrite
        /// is set, creates the directory when needed, writes from the start of the file opened with
        /// mode 4|16, then refreshes the ETag. Afterwards it writes the metadata file when
        /// SecMetadata is non-empty, or otherwise removes a stale metadata file.
        /// </summary>
        protected internal override void DSRawWriteObject(System.IO.Stream Stream, long Count, byte[] SecMetadata, SBDataStorage.TElCustomDataStorageObject Obj, object Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            byte[] Buf = null;
            int RdCount;
            string ObjFile = null;
            string ObjMetadataFile = null;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", Stream);
                }
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", "SecMetadata:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
            }
            if (FEmbeddedMetadataMode && ((SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0) > 0)
            {
                throw new EElFileDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
            }
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
            string ObjNameToUse;
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawWriteObject", "ObjName: " + ObjNameToUse);
            }
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            // With Overwrite off, the presence of either the data file or the metadata file counts
            // as an existing object. This is stricter than ObjectExists, which only looks at the
            // data file.
            if ((!FOverwrite) && (FSAdapter.FileExists(ObjFile) || FSAdapter.FileExists(ObjMetadataFile)))
            {
                throw new EElFileDataStorageError("Object already exists");
            }
            if (FSAdapter.FileExists(ObjFile))
            {
                // Same precondition logic as in DSRawWriteBlock: a non-empty caller ETag must
                // match the tag built from the existing file's time and size, or the write stops
                // before the file is opened.
                if (Data != null && (((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0) || Obj != null))
                {
                    byte[] ETag = Self.RecalculateETag(ObjFile);
                    if ((object) Obj is TElFileDataStorageObject)
                    {
                        ((TElFileDataStorageObject) Obj).FETag = ETag;
                    }
                    if ((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0 && !SBUtils.__Global.CompareContent((Data as TElFileDataStorageParams).ETag, ETag))
                    {
                        throw new EElPreconditionFailedFileDataStorageError("Precondition failed", ETag);
                    }
                }
            }
            else
            {
                string DirName = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ObjFile));
                if (!FSAdapter.DirectoryExists(DirName))
                {
                    FSAdapter.DirectoryMake(DirName);
                }
            }
            // The file is opened with mode 4|16 here, as opposed to mode 4 in the block writer.
            // The result goes through CheckFileSystemAdapterError, so any nonzero adapter code
            // aborts the write before any data is copied.
            Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjFile, 4 | 16, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
            SBUtils.__Global.SetLength(ref Buf, 65536);
            try
            {
                long TotalCount;
                // Count handling matches the block writer: a positive Count is clamped to the
                // bytes left in Stream, and anything else means copy to the end. WriteObject
                // passes 0, so whole-stream copies use the -1 path with TotalCount taken from
                // Stream.Length when available.
                if (Count > 0)
                {
                    Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
                }
                else
                {
                    Count = -1;
                }
                if (Count != -1)
                {
                    TotalCount = Count;
                }
                else
                {
                    TotalCount = Self.TryGetStreamSize(Stream);
                }
                long ATotalWritten = 0;
                Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, TotalCount, 0);
                while (true)
                {
                    if (Count >= 0)
                    {
                        RdCount = (int) (SBUtils.__Global.Min(Count, (Buf != null) ? ((System.Array) Buf).Length : 0));
                    }
                    else
                    {
                        RdCount = (Buf != null) ? ((System.Array) Buf).Length : 0;
                    }
                    RdCount = Stream.Read(Buf, 0, RdCount);
                    TempStream.Write(Buf, 0, RdCount);
                    ATotalWritten += RdCount;
                    if (Count >= 0)
                    {
                        Count -= RdCount;
                    }
                    Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, TotalCount, ATotalWritten);
                    if (!((Count != 0) && RdCount != 0))
                    {
                        break;
                    }
                }
            }
            finally
            {
                object __localTempStream = TempStream;
                SBUtils.__Global.FreeAndNil(ref __localTempStream);
                TempStream = (System.IO.Stream) __localTempStream;
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            byte[] NewETag = Self.RecalculateETag(ObjFile);
            if ((object) Obj is TElFileDataStorageObject)
            {
                ((TElFileDataStorageObject) Obj).FETag = NewETag;
            }
            if (Data != null)
            {
                (Data as TElFileDataStorageParams).FNewETag = NewETag;
            }
            // With non-empty metadata the side file is rewritten. With empty metadata an existing
            // side file is deleted (outside embedded mode), so a plain rewrite turns a previously
            // Secured object into an unsecured one.
            if (((SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0) > 0)
            {
                Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjMetadataFile, 4 | 16, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
                try
                {
                    TempStream.Write(SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                }
                finally
                {
                    object __localTempStream1 = TempStream;
                    SBUtils.__Global.FreeAndNil(ref __localTempStream1);
                    TempStream = (System.IO.Stream) __localTempStream1;
                }
            }
            else if ((!FEmbeddedMetadataMode) && FSAdapter.FileExists(ObjMetadataFile))
            {
                Self.CheckFileSystemAdapterError(FSAdapter.FileDelete(ObjMetadataFile));
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
        }

        /// <summary>
        /// Copies up to Size bytes of the data file, starting at Offset, into Stream, and returns
        /// the count in Read. When a caller ETag is supplied, it first checks it against the
        /// current file tag. The file is opened with mode 1 and ssmDenyWrite.
        /// </summary>
        protected internal override void DSRawReadBlock(long Offset, long Size, System.IO.Stream Stream, ref long Read, SBDataStorage.TElCustomDataStorageObject Obj, object Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            int RdCount; int I;
            byte[] Buf = null;
            string ObjFile = null;
            string ObjMetadataFile = null;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
            }
            string ObjNameToUse;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            // ETag starts empty and is only filled when the precondition block below runs.
            byte[] ETag = SBUtils.__Global.EmptyArray();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", "ObjName: " + ObjNameToUse);
            }
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            // The tag is checked only if the file exists, Data is given, and either a caller ETag
            // or an Obj is present. If the file is missing, this step is skipped and the open
            // below fails with the generic "inaccessible" error.
            if (FSAdapter.FileExists(ObjFile) && Data != null && (((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0) || Obj != null))
            {
                ETag = Self.RecalculateETag(ObjFile);
                if ((object) Obj is TElFileDataStorageObject)
                {
                    ((TElFileDataStorageObject) Obj).FETag = ETag;
                }
                if ((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0 && !SBUtils.__Global.CompareContent((Data as TElFileDataStorageParams).ETag, ETag))
                {
                    throw new EElPreconditionFailedFileDataStorageError("Precondition failed", ETag);
                }
            }
            Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjFile, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
            SBUtils.__Global.SetLength(ref Buf, 65536);
            try
            {
                // Offset and Size are normalised against the file length. A negative Offset
                // becomes 0, Size <= 0 means read to the end, and a positive Size is clamped to
                // what remains. For example, a 1000-byte file with Offset 900 and Size 500 gives
                // Size 100. An Offset past the end yields a negative remainder, which the next
                // check turns into 0.
                if (Offset < 0)
                {
                    Offset = 0;
                }
                if (Offset > 0)
                {
                    TempStream.Position = Offset;
                }
                if (Size <= 0)
                {
                    Size = TempStream.Length - TempStream.Position;
                }
                else
                {
                    Size = SBUtils.__Global.Min(Size, TempStream.Length - TempStream.Position);
                }
                if (Size < 0)
                {
                    Size = 0;
                }
                Read = Size;
                I = (int) Size;
                Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, Read, 0);
                while (I > 0)
                {
                    RdCount = TempStream.Read(Buf, 0, (int) SBUtils.__Global.Min((Buf != null) ? ((System.Array) Buf).Length : 0, I));
                    Stream.Write(Buf, 0, RdCount);
                    I -= RdCount;
                    Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, Read, Read - I);
                }
            }
            finally
            {
                object __localTempStream = TempStream;
                SBUtils.__Global.FreeAndNil(ref __localTempStream);
                TempStream = (System.IO.Stream) __localTempStream;
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", Stream);
                }
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
            }
        }

        /// <summary>
        /// Copies the entire data file into Stream in 64 KiB chunks after the same optional ETag
        /// check as the block reader. Progress uses the file length as the total and the file
        /// position as the current value, so no separate counter is kept.
        /// </summary>
        protected internal override void DSRawReadObject(System.IO.Stream Stream, SBDataStorage.TElCustomDataStorageObject Obj, object Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            int RdCount;
            byte[] Buf = null;
            string ObjFile = null;
            string ObjMetadataFile = null;
            string ObjNameToUse;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            byte[] ETag = SBUtils.__Global.EmptyArray();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadObject", "ObjName: " + ObjNameToUse);
            }
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            if (FSAdapter.FileExists(ObjFile) && Data != null && (((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0) || Obj != null))
            {
                ETag = Self.RecalculateETag(ObjFile);
                if ((object) Obj is TElFileDataStorageObject)
                {
                    ((TElFileDataStorageObject) Obj).FETag = ETag;
                }
                if ((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0 && !SBUtils.__Global.CompareContent((Data as TElFileDataStorageParams).ETag, ETag))
                {
                    throw new EElPreconditionFailedFileDataStorageError("Precondition failed", ETag);
                }
            }
            Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjFile, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
            SBUtils.__Global.SetLength(ref Buf, 65536);
            try
            {
                Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, TempStream.Length, 0);
                // The loop runs while the file position is below its length, so an empty file
                // writes nothing but still reports progress 0 of 0.
                while (TempStream.Position < TempStream.Length)
                {
                    RdCount = TempStream.Read(Buf, 0, (Buf != null) ? ((System.Array) Buf).Length : 0);
                    Stream.Write(Buf, 0, RdCount);
                    Self.ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, TempStream.Length, TempStream.Position);
                }
            }
            finally
            {
                object __localTempStream = TempStream;
                SBUtils.__Global.FreeAndNil(ref __localTempStream);
                TempStream = (System.IO.Stream) __localTempStream;
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadObject", "Stream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawReadObject", Stream);
                }
            }
        }

        /// <summary>
        /// Copies an object's data file, and its metadata side file or new metadata, to a
        /// destination name. It then returns a freshly acquired object for the copy, or null if the
        /// copied data file is not found. Metadata rules match the writers: non-empty SecMetadata
        /// is rejected in embedded mode.
        /// </summary>
        protected internal override SBDataStorage.TElCustomDataStorageObject DSRawCopyObject(SBDataStorage.TElCustomDataStorageObject Obj, object Data, byte[] SecMetadata, bool PreserveMetadata, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
        {
            TElFileDataStorage Self = this;
            string SrcObjNameToUse, DestObjNameToUse;
            string SrcObjFile = null, SrcObjMetadataFile = null, DestObjFile = null, DestObjMetadataFile = null;
            bool Found;
            int Counter;
            System.IO.Stream TempStream = null;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "SecMetadata:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "PreserveMetadata: " + SBUtils.__Global.SBBoolToStr(PreserveMetadata));
            }
            if (FEmbeddedMetadataMode && ((SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0) > 0)
            {
                throw new EElFileDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
            }
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
            if (Obj != null)
            {
                SrcObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    SrcObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            // With parameters present, the destination is OtherObjName. Without them (Obj must
            // then be non-null), names are tried in sequence until one is free. For example, with
            // "a" and "a.copy" existing, the copy becomes "a.copy.1", and if that exists,
            // "a.copy.2".
            if (Data != null)
            {
                DestObjNameToUse = (Data as TElFileDataStorageParams).OtherObjName;
            }
            else
            {
                Found = false;
                Counter = 0;
                do
                {
                    DestObjNameToUse = GetCopyName(SrcObjNameToUse, Counter);
                    if (!Self.ObjectExists(DestObjNameToUse))
                    {
                        Found = true;
                    }
                    else
                    {
                        Counter++;
                    }
                }
                while (!Found);
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "SrcObjName: " + SrcObjNameToUse);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "DestObjName: " + DestObjNameToUse);
            }
            Self.GetFilenames(SrcObjNameToUse, ref SrcObjFile, ref SrcObjMetadataFile);
            Self.GetFilenames(DestObjNameToUse, ref DestObjFile, ref DestObjMetadataFile);
            // FileCopy reports failure with a nonzero result, which becomes a "Failed to copy
            // object" error. The metadata step below runs only after the data copy succeeds.
            if (FSAdapter.FileCopy(SrcObjFile, DestObjFile) != 0)
            {
                throw new EElFileDataStorageError("Failed to copy object");
            }
            // Outside embedded mode the destination's metadata is either copied from the source
            // side file (PreserveMetadata) or written from SecMetadata. The second case opens the
            // file with mode 4 and writes zero bytes when SecMetadata is empty.
            if (!FEmbeddedMetadataMode)
            {
                if (PreserveMetadata)
                {
                    if (FSAdapter.FileCopy(SrcObjMetadataFile, DestObjMetadataFile) != 0)
                    {
                        throw new EElFileDataStorageError("Failed to copy object");
                    }
                }
                else
                {
                    Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(DestObjMetadataFile, 4, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
                    try
                    {
                        TempStream.Write(SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                    }
                    finally
                    {
                        object __localTempStream = TempStream;
                        SBUtils.__Global.FreeAndNil(ref __localTempStream);
                        TempStream = (System.IO.Stream) __localTempStream;
                    }
                }
            }
            // AcquireObject builds a new object with a fresh size, time and ETag read from the
            // copied file. CopyObject frees this returned object, so callers of the public API
            // never see it.
            SBDataStorage.TElCustomDataStorageObject NewObj = Self.AcquireObject(DestObjNameToUse);
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0 && NewObj != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "Result Name: " + NewObj.Name);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(NewObj.Secured));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSRawCopyObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(NewObj.RawSize));
            }
            return NewObj;
        }

        /// <summary>
        /// Loads the raw security metadata of an object from its side file. It returns false only
        /// when the data file does not exist. A data file without a side file gives true with an
        /// empty array. Embedded mode always throws, because GetProtectionInfo uses
        /// DSGetEmbSecMetadata instead.
        /// </summary>
        protected internal override bool DSGetSecMetadata(SBDataStorage.TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            string ObjFile = null;
            string ObjMetadataFile = null;
            string ObjNameToUse;
            if (FEmbeddedMetadataMode)
            {
                throw new EElFileDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
            }
            bool result = true;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSGetSecMetadata", "ObjName: " + ObjNameToUse);
            }
            // The output is reset first, so every false return and every swallowed error leaves an
            // empty array rather than stale bytes.
            SecMetadata = SBUtils.__Global.EmptyArray();
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            try
            {
                if (!FSAdapter.FileExists(ObjFile))
                {
                    result = false;
                    return result;
                }
                bool FileMetadataExists = FSAdapter.FileExists(ObjMetadataFile);
                if (FileMetadataExists)
                {
                    // The side file is opened with mode 1. The buffer is sized to the file length
                    // and filled with a single Read call.
                    Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjMetadataFile, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
                    try
                    {
                        SBUtils.__Global.SetLength(ref SecMetadata, (int) TempStream.Length);
                        TempStream.Read(SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                    }
                    finally
                    {
                        object __localTempStream = TempStream;
                        SBUtils.__Global.FreeAndNil(ref __localTempStream);
                        TempStream = (System.IO.Stream) __localTempStream;
                    }
                }
            }
            catch (System.Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                {
                    throw;
                }
                else
                {
                    SecMetadata = SBUtils.__Global.EmptyArray();
                }
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSGetSecMetadata", "SecMetadata:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSGetSecMetadata", SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
            }
            return result;
        }

        /// <summary>
        /// Replaces an object's metadata side file with SecMetadata, opened with mode 4. It does
        /// not check that the data file exists. In embedded mode only an empty array passes the
        /// first check.
        /// </summary>
        protected internal override void DSSetSecMetadata(byte[] SecMetadata, SBDataStorage.TElCustomDataStorageObject Obj, object Data)
        {
            TElFileDataStorage Self = this;
            System.IO.Stream TempStream = null;
            string ObjFile = null, ObjMetadataFile = null;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSSetSecMetadata", "SecMetadata:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSSetSecMetadata", SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
            }
            if (FEmbeddedMetadataMode && ((SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0) > 0)
            {
                throw new EElFileDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
            }
            string ObjNameToUse;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWriteInfo);
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSSetSecMetadata", "ObjName: " + ObjNameToUse);
            }
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            try
            {
                Self.CheckFileSystemAdapterError(FSAdapter.GetFileStream(ObjMetadataFile, 4, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref TempStream));
                try
                {
                    TempStream.Write(SecMetadata, 0, (SecMetadata != null) ? ((System.Array) SecMetadata).Length : 0);
                }
                finally
                {
                    object __localTempStream = TempStream;
                    SBUtils.__Global.FreeAndNil(ref __localTempStream);
                    TempStream = (System.IO.Stream) __localTempStream;
                }
            }
            catch (System.Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                {
                    throw;
                }
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWriteInfo);
        }

        /// <summary>
        /// Builds a TElFileDataStorageObject describing an existing object, with its size,
        /// modification time, ETag and Secured flag. It returns null when the data file is missing.
        /// Data is required, and only its ObjName is read.
        /// </summary>
        protected internal override SBDataStorage.TElCustomDataStorageObject DSAcquireObject(object Data)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageObject Obj;
            string ObjMetadataFile = null;
            string ObjNameToUse = null;
            TElFileDataStorageParams Params; SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter; System.DateTime T1 = default(System.DateTime), T2 = default(System.DateTime), T3 = default(System.DateTime);
            FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
            if (Data == null)
            {
                throw new EElFileDataStorageError(129030, "Bad parameters");
            }
            Params = Data as TElFileDataStorageParams;
            SBDataStorage.TElCustomDataStorageObject result = null;
            // ObjNameToUse receives the data file path here, not the object name. The object's
            // FName is taken from Params.ObjName instead.
            Self.GetFilenames(Params.ObjName, ref ObjNameToUse, ref ObjMetadataFile);
            if (FSAdapter.FileExists(ObjNameToUse))
            {
                Obj = new TElFileDataStorageObject();
                Obj.FSize = Self.GetFileSystemAdapterFileSize(ObjNameToUse);
                Obj.FName = Params.ObjName;
                Obj.FSecured = false;
                // The second time from FileGetTimes is stored as the modification time when the
                // call returns 0. On failure an empty date is used, and the ETag is then composed
                // from that empty date and the size.
                if (FSAdapter.FileGetTimes(ObjNameToUse, ref T1, ref T2, ref T3) == 0)
                {
                    Obj.FModificationTime = T2;
                }
                else
                {
                    Obj.FModificationTime = SBUtils.__Global.EmptyDateTime();
                }
                // The tag uses the same ComposeETag(time, size) formula as RecalculateETag and
                // DSDeleteObject, so a tag from this object matches later checks as long as
                // neither value changes.
                Obj.FETag = __Global.ComposeETag(Obj.FModificationTime, Obj.FSize);
                if (!FEmbeddedMetadataMode)
                {
                    // An object counts as Secured only when a side file exists and is longer than
                    // zero bytes. In embedded mode Secured stays false here.
                    if (FSAdapter.FileExists(ObjMetadataFile) && Self.GetFileSystemAdapterFileSize(ObjMetadataFile) > 0)
                    {
                        Obj.FSecured = true;
                    }
                }
                result = Obj;
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0 && result != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSAcquireObject", "Result Name: " + result.Name);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSAcquireObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(result.Secured));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(result.RawSize));
            }
            return result;
        }

        /// <summary>
        /// Frees the object and sets the caller's reference to null; Data is ignored.
        /// </summary>
        protected internal override void DSReleaseObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Data)
        {
            object __localObj = Obj;
            SBUtils.__Global.FreeAndNil(ref __localObj);
            Obj = (SBDataStorage.TElCustomDataStorageObject) __localObj;
        }

        /// <summary>
        /// Deletes an object's data file and its metadata side file, and frees Obj when given. Only
        /// a non-empty ETag in the parameters triggers the precondition check; an Obj alone does
        /// not, unlike the read and write paths.
        /// </summary>
        protected internal override void DSDeleteObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Data)
        {
            TElFileDataStorage Self = this;
            string ObjNameToUse;
            string ObjFile = null;
            string ObjMetadataFile = null; SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter; System.DateTime T1 = default(System.DateTime), T2 = default(System.DateTime), T3 = default(System.DateTime); long FSize; byte[] ETag; ETag = SBUtils.__Global.EmptyArray();
            FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
            if (Obj != null)
            {
                ObjNameToUse = Obj.Name;
            }
            else
            {
                if (Data != null)
                {
                    ObjNameToUse = (Data as TElFileDataStorageParams).ObjName;
                }
                else
                {
                    throw new EElFileDataStorageError(129030, "Bad parameters");
                }
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSDeleteObject", "ObjName: " + ObjNameToUse);
            }
            Self.GetFilenames(ObjNameToUse, ref ObjFile, ref ObjMetadataFile);
            if (FSAdapter.FileExists(ObjFile) && Data != null && ((Data as TElFileDataStorageParams).ETag != null && ((System.Array) (Data as TElFileDataStorageParams).ETag).Length > 0))
            {
                // The current tag is composed inline from the file's second time and its size, the
                // same way RecalculateETag builds it. A mismatch with the caller's tag throws
                // before anything is deleted.
                FSAdapter.FileGetTimes(ObjFile, ref T1, ref T2, ref T3);
                FSize = Self.GetFileSystemAdapterFileSize(ObjFile);
                ETag = __Global.ComposeETag(T2, FSize);
                if (!SBUtils.__Global.CompareContent((Data as TElFileDataStorageParams).ETag, ETag))
                {
                    throw new EElPreconditionFailedFileDataStorageError("Precondition failed", ETag);
                }
            }
            // Each file is deleted only if it exists, so deleting a missing object does nothing.
            // The adapter's FileDelete results are not passed to CheckFileSystemAdapterError here.
            if (FSAdapter.FileExists(ObjFile))
            {
                FSAdapter.FileDelete(ObjFile);
            }
            if ((!FEmbeddedMetadataMode) && FSAdapter.FileExists(ObjMetadataFile))
            {
                FSAdapter.FileDelete(ObjMetadataFile);
            }
            if (Obj != null)
            {
                object __localObj = Obj;
                SBUtils.__Global.FreeAndNil(ref __localObj);
                Obj = (SBDataStorage.TElCustomDataStorageObject) __localObj;
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
        }

        /// <summary>
        /// Lists the objects in FDirectory by enumerating files that match "*" plus the data
        /// extension. For each file it adds a TElFileDataStorageObject to ObjList with size, ETag,
        /// name and Secured flag. Data is not read, and the adapter's entry list is freed in
        /// finally.
        /// </summary>
        protected internal override void DSList(object Data, SBDataStorage.TElDataStorageObjectList ObjList)
        {
            TElFileDataStorage Self = this;
            string ObjFile;
            int I;
            TElFileDataStorageObject Obj;
            string ObjNameToUse = null;
            string ObjMetadataName = null;
            SBCustomFSAdapter.TElVFSEntryInformationList List; SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter;
            FSAdapter = Self.CurrentFSAdapter();
            Self.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
            ObjFile = FDirectory;
            Self.CheckFileSystemAdapterError(FSAdapter.EnumDirectoryEntries(ObjFile, "*" + FDataFileExtention, false, out List));
            try
            {
                for (I = 0; I <= List.Count - 1; I++)
                {
                    // The full path of each entry is FDirectory plus a separator (added only when
                    // missing) plus the entry name. That path is used to recompute the entry's
                    // ETag.
                    ObjNameToUse = ObjFile;
                    if (((ObjNameToUse != null) ? ObjNameToUse.Length : 0) > 0 && !(ObjNameToUse[((ObjNameToUse != null) ? ObjNameToUse.Length : 0) - 1] == FSAdapter.PathSeparator))
                    {
                        ObjNameToUse += new string(FSAdapter.PathSeparator, 1);
                    }
                    ObjNameToUse += List[I].Name;
                    Obj = new TElFileDataStorageObject();
                    Obj.FSize = List[I].Size;
                    Obj.FName = List[I].Name;
                    Obj.FETag = Self.RecalculateETag(ObjNameToUse);
                    // The object name is the file name with the extension length cut off. For
                    // example, "report.d" with ".d" gives "report". GetFilenames then rebuilds the
                    // paths from that name, which yields the metadata path used for the Secured
                    // test.
                    Obj.FName = SBStrUtils.__Global.StringSubstring(Obj.FName, 0, ((Obj.FName != null) ? Obj.FName.Length : 0) - (FDataFileExtention != null ? FDataFileExtention.Length : 0));
                    Self.GetFilenames(Obj.FName, ref ObjNameToUse, ref ObjMetadataName);
                    Obj.FSecured = false;
                    if (!FEmbeddedMetadataMode)
                    {
                        if (FSAdapter.FileExists(ObjMetadataName) && Self.GetFileSystemAdapterFileSize(ObjMetadataName) > 0)
                        {
                            Obj.FSecured = true;
                        }
                    }
                    Obj.AddToList(ObjList);
                }
            }
            finally
            {
                object __localList = List;
                SBUtils.__Global.FreeAndNil(ref __localList);
                List = (SBCustomFSAdapter.TElVFSEntryInformationList) __localList;
            }
            Self.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0 && ObjList != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSList", "ObjList:");
                for (I = 0; I <= ObjList.Count - 1; I++)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSList", "Name: " + ObjList[I].Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSList", "Secured: " + SBUtils.__Global.SBBoolToStr(ObjList[I].Secured));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "DSList", "RawSize: " + SBStrUtils.__Global.IntToStr(ObjList[I].RawSize));
                }
            }
        }

        /// <summary>
        /// Maps an object name to its data and metadata paths. For example, Directory "C:\data",
        /// separator '\', name "sub/x", data extension ".d" and metadata extension "md" give
        /// "C:\data\sub\x.d" and "C:\data\sub\x.md". An empty extension leaves the bare name.
        /// </summary>
        protected internal void GetFilenames(string ObjName, ref string ObjFile, ref string ObjMetadataFile)
        {
            TElFileDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "GetFilenames", "ObjName: " + ObjName);
            }
            string LocalDirectory;
            char Sep;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Sep = FSAdapter.PathSeparator;
            LocalDirectory = FDirectory;
            // A separator is appended only if Directory is non-empty and does not already end with
            // one. This avoids doubled separators and keeps an empty Directory producing relative
            // paths.
            if (((LocalDirectory != null) ? LocalDirectory.Length : 0) > 0 && !(LocalDirectory[((LocalDirectory != null) ? LocalDirectory.Length : 0) - 1] == Sep))
            {
                LocalDirectory += new string(Sep, 1);
            }
            if (SBStrUtils.__Global.StringIsEmpty(FDataFileExtention))
            {
                ObjFile = LocalDirectory + ObjName;
            }
            else
            {
                // Extensions are accepted with or without a leading dot. For example, "d" and ".d"
                // both produce "name.d".
                if (SBStrUtils.__Global.StringStartsWith(FDataFileExtention, "."))
                {
                    ObjFile = LocalDirectory + ObjName + FDataFileExtention;
                }
                else
                {
                    ObjFile = LocalDirectory + ObjName + "." + FDataFileExtention;
                }
            }
            if (SBStrUtils.__Global.StringIsEmpty(FMedataFileExtension))
            {
                ObjMetadataFile = LocalDirectory + ObjName;
            }
            else
            {
                if (SBStrUtils.__Global.StringStartsWith(FMedataFileExtension, "."))
                {
                    ObjMetadataFile = LocalDirectory + ObjName + FMedataFileExtension;
                }
                else
                {
                    ObjMetadataFile = LocalDirectory + ObjName + "." + FMedataFileExtension;
                }
            }
            // Both / and \ are replaced with the adapter's separator in both paths. This lets
            // object names carry subfolders no matter which style the caller used.
            ObjFile = SBStrUtils.__Global.StringReplace(ObjFile, "/", new string(FSAdapter.PathSeparator, 1));
            ObjFile = SBStrUtils.__Global.StringReplace(ObjFile, @"\", new string(FSAdapter.PathSeparator, 1));
            ObjMetadataFile = SBStrUtils.__Global.StringReplace(ObjMetadataFile, "/", new string(FSAdapter.PathSeparator, 1));
            ObjMetadataFile = SBStrUtils.__Global.StringReplace(ObjMetadataFile, @"\", new string(FSAdapter.PathSeparator, 1));
            // Embedded mode blanks the metadata path, so no side file is ever addressed. Otherwise
            // identical paths are rejected, because the data and metadata would share one file.
            // For example, two empty extensions make both paths "C:\data\x".
            if (FEmbeddedMetadataMode)
            {
                ObjMetadataFile = "";
            }
            else if (SBStrUtils.__Global.StringEquals(ObjFile, ObjMetadataFile, true))
            {
                throw new EElFileDataStorageError(129030, "Data file extension cannot equal metadata file extension");
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "GetFilenames", "ObjFile: " + ObjFile);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "GetFilenames", "ObjMetadataFile: " + ObjMetadataFile);
            }
        }

        /// <summary>
        /// Calls the progress callback with the operation, total and current counts, if one is
        /// supplied. If the callback sets Cancel, the method throws "Operation interrupted by
        /// user". The callers' finally blocks then release their streams and buffers.
        /// </summary>
        protected internal void ReportProgress(SBDataStorage.TSBDataStorageProgressFunc ProgressFunc, SBDataStorage.TSBDataStorageOperation Operation, long Total, long Current)
        {
            if (ProgressFunc != null)
            {
                bool Cancel = false;
                ProgressFunc(Operation, Total, Current, null, ref Cancel);
                if (Cancel)
                {
                    throw new EElFileDataStorageError(129042, "Operation interrupted by user");
                }
            }
        }

        /// <summary>
        /// Treats any nonzero adapter result as failure and throws a single "Storage file is
        /// inaccessible" error. The specific code is only written to the log.
        /// </summary>
        protected internal void CheckFileSystemAdapterError(int ErrCode)
        {
            TElFileDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "CheckFileSystemAdapterError", "ErrCode: " + SBStrUtils.__Global.IntToStr(ErrCode));
            }
            if (ErrCode != 0)
            {
                throw new EElFileDataStorageError(129055, "Storage file is inaccessible");
            }
        }

        /// <summary>
        /// Opens the file with mode 1 and ssmDenyWrite, reads its size through the handle, and
        /// closes the handle in finally. A file that cannot be opened raises the "inaccessible"
        /// error, so callers check FileExists first.
        /// </summary>
        protected internal long GetFileSystemAdapterFileSize(string Path)
        {
            long result;
            TElFileDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "GetFileSystemAdapterFileSize", "Path: " + Path);
            }
            object Handle = null;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            Self.CheckFileSystemAdapterError(FSAdapter.FileOpen(Path, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref Handle));
            try
            {
                result = FSAdapter.FileGetSize(Handle);
            }
            finally
            {
                FSAdapter.FileClose(Handle);
            }
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "GetFileSystemAdapterFileSize", "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        /// <summary>
        /// Returns the stream length, or -1 when reading Length throws and DefaultExceptionHandler
        /// does not ask for a rethrow. For example, this covers non-seekable streams. The value
        /// only feeds progress totals.
        /// </summary>
        protected internal long TryGetStreamSize(System.IO.Stream Stream)
        {
            long result = -1;
            TElFileDataStorage Self = this;
            try
            {
                result = Stream.Length;
            }
            catch (System.Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the caller-assigned adapter when set, else the default disk adapter, so clearing
        /// FileSystemAdapter reverts to disk access.
        /// </summary>
        protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            SBCustomFSAdapter.TElCustomFileSystemAdapter result;
            if (FFileSystemAdapter == null)
            {
                result = FDefaultFSAdapter;
            }
            else
            {
                result = FFileSystemAdapter;
            }
            return result;
        }

        /// <summary>
        /// Builds a file's ETag from the second time returned by FileGetTimes and the size from
        /// GetFileSystemAdapterFileSize. It is used by every precondition check and after writes.
        /// The file must be openable, or the size lookup throws.
        /// </summary>
        protected internal byte[] RecalculateETag(string Filename)
        {
            TElFileDataStorage Self = this;
            System.DateTime T1 = default(System.DateTime), T2 = default(System.DateTime), T3 = default(System.DateTime); long FSize;
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "RecalculateETag", "Filename: " + Filename);
            }
            Self.CurrentFSAdapter().FileGetTimes(Filename, ref T1, ref T2, ref T3);
            FSize = Self.GetFileSystemAdapterFileSize(Filename);
            byte[] result = __Global.ComposeETag(T2, FSize);
            if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "RecalculateETag", "Result:");
                SBDumper.__Global.Dumper.WriteBinary((SBDumper.TSBDumperDetailLevel) (5), Self.InternalObjectID, "Cloud", "SBFileDataStorage", "TElFileDataStorage", "RecalculateETag", result, 0, (result != null) ? ((System.Array) result).Length : 0);
            }
            return result;
        }

        /// <summary>
        /// Stores only the reference. A null value makes CurrentFSAdapter fall back to the default
        /// adapter, and this class never frees the assigned adapter.
        /// </summary>
        protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }

        /// <summary>
        /// Defaults are a private disk adapter, an empty directory, and ".d" and ".md" extensions,
        /// which differ, so GetFilenames' clash check passes out of the box.
        /// </summary>
        public TElFileDataStorage() : base()
        {
            FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            FDirectory = SBStrUtils.__Global.EmptyString;
            FDataFileExtention = ".d";
            FMedataFileExtension = ".md";
        }

        /// <summary>
        /// Frees the owned default adapter but only drops the reference to a caller-supplied
        /// adapter. The base Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            object __localFDefaultFSAdapter = FDefaultFSAdapter;
            SBUtils.__Global.FreeAndNil(ref __localFDefaultFSAdapter);
            FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter) __localFDefaultFSAdapter;
            FFileSystemAdapter = null;
            SBUtils.__Global.ReleaseString(ref FDirectory);
            base.Destroy();
        }

        /// <summary>
        /// Wraps the name in temporary parameters and returns the acquired object, or null when the
        /// data file does not exist. The parameters are freed in finally even if acquisition
        /// throws.
        /// </summary>
        public TElFileDataStorageObject AcquireObject(string ObjName)
        {
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName);
            try
            {
                return DSAcquireObject(Params) as TElFileDataStorageObject;
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        /// <summary>
        /// Encodes the string with BytesOfString into a memory stream. It rewinds to position 0
        /// before delegating, because the raw writer reads from the stream's current position.
        /// Without the rewind nothing would be written.
        /// </summary>
        public void WriteObject(string ObjName, string Data, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            System.IO.MemoryStream TempStream = new System.IO.MemoryStream();
            try
            {
                byte[] StrBytes = SBUtils.__Global.BytesOfString(Data);
                TempStream.Write(StrBytes, 0, (StrBytes != null) ? ((System.Array) StrBytes).Length : 0);
                TempStream.Position = 0;
                Self.WriteObject(ObjName, TempStream, Handler);
            }
            finally
            {
                object __localTempStream = TempStream;
                SBUtils.__Global.FreeAndNil(ref __localTempStream);
                TempStream = (System.IO.MemoryStream) __localTempStream;
            }
        }

        public void WriteObject(string ObjName, System.IO.Stream Strm, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName);
            try
            {
                // Passes Count 0 and no object, so the name comes from the parameters.
                // DSRawWriteObject treats a non-positive Count as "copy to end of stream".
                Self.DSWriteObject(Strm, 0, null, Params, Handler);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void WriteObject(string ObjName, System.IO.Stream Strm, byte[] ETag, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            // The ETag goes into the parameters as a precondition. A non-empty tag that differs
            // from the existing file's tag aborts the write.
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName, "", ETag);
            try
            {
                Self.DSWriteObject(Strm, 0, null, Params, Handler);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void WriteObject(string ObjName, System.IO.Stream Strm, byte[] ETag, SBDataStorage.TElCustomDataStorageSecurityHandler Handler, ref byte[] NewETag)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName, "", ETag);
            try
            {
                Self.DSWriteObject(Strm, 0, null, Params, Handler);
                // The raw writer stores the tag of the rewritten file in the parameters. It is
                // copied out here before the parameters are freed.
                NewETag = Params.NewETag;
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void WriteObject(TElFileDataStorageObject Obj, System.IO.Stream Strm, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            // The parameters carry an empty name, because when Obj is passed the raw writer takes
            // the name from Obj.Name and refreshes Obj's ETag.
            TElFileDataStorageParams Params = new TElFileDataStorageParams("");
            try
            {
                Self.DSWriteObject(Strm, 0, Obj, Params, Handler);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void WriteObject(TElFileDataStorageObject Obj, System.IO.Stream Strm, byte[] ETag, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams("", "", ETag);
            try
            {
                Self.DSWriteObject(Strm, 0, Obj, Params, Handler);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void WriteBlock(string ObjName, System.IO.Stream Strm, SBDataStorage.TElCustomDataStorageSecurityHandler Handler, long Offset, ref long Written)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName);
            try
            {
                // Count is the whole stream length. The block writer clamps it to the bytes left
                // from the stream's current position, so a stream positioned at 10 of 100 writes
                // 90 bytes at Offset.
                Self.DSWriteBlock(Strm, Strm.Length, Offset, ref Written, null, Params, Handler);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void ReadObject(string ObjName, System.IO.Stream Strm)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName);
            SBDataStorage.TElCustomDataStorageSecurityHandler Handler;
            object __localHandler;
            try
            {
                Handler = null;
                // The base read may hand back a security handler. It is freed right away, since
                // this overload only returns the data.
                Self.DSReadObject(Strm, null, Params, ref Handler);
                if (Handler != null)
                {
                    __localHandler = Handler;
                    SBUtils.__Global.FreeAndNil(ref __localHandler);
                    Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler) __localHandler;
                }
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void ReadObject(string ObjName, System.IO.Stream Strm, byte[] ETag)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName, "", ETag);
            SBDataStorage.TElCustomDataStorageSecurityHandler Handler;
            object __localHandler;
            try
            {
                Handler = null;
                Self.DSReadObject(Strm, null, Params, ref Handler);
                if (Handler != null)
                {
                    __localHandler = Handler;
                    SBUtils.__Global.FreeAndNil(ref __localHandler);
                    Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler) __localHandler;
                }
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void ReadObject(TElFileDataStorageObject Obj, System.IO.Stream Strm)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams("");
            SBDataStorage.TElCustomDataStorageSecurityHandler Handler;
            object __localFHandler;
            try
            {
                // The object's own handler is passed in. If the base read returns a different one,
                // the old handler is freed and replaced, so the object keeps owning exactly one
                // handler.
                if (Obj.FHandler != null)
                {
                    Handler = Obj.FHandler;
                }
                else
                {
                    Handler = null;
                }
                Self.DSReadObject(Strm, Obj, Params, ref Handler);
                if (Handler != null && Handler != Obj.FHandler)
                {
                    __localFHandler = Obj.FHandler;
                    SBUtils.__Global.FreeAndNil(ref __localFHandler);
                    Obj.FHandler = (SBDataStorage.TElCustomDataStorageSecurityHandler) __localFHandler;
                    Obj.FHandler = Handler;
                }
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void ReadObject(TElFileDataStorageObject Obj, System.IO.Stream Strm, byte[] ETag)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams("", "", ETag);
            SBDataStorage.TElCustomDataStorageSecurityHandler Handler;
            object __localHandler;
            try
            {
                Handler = null;
                Self.DSReadObject(Strm, Obj, Params, ref Handler);
                if (Handler != null)
                {
                    __localHandler = Handler;
                    SBUtils.__Global.FreeAndNil(ref __localHandler);
                    Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler) __localHandler;
                }
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void CopyObject(string SrcObjName, string DestObjName, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
        {
            TElFileDataStorage Self = this;
            TElFileDataStorageParams Params = new TElFileDataStorageParams(SrcObjName, DestObjName);
            SBDataStorage.TElCustomDataStorageSecurityHandler _Handler;
            SBDataStorage.TElCustomDataStorageObject Obj;
            object __localHandler;
            object __localObj;
            try
            {
                _Handler = null;
                // The copy returns a new object and possibly a handler. Both are freed here, so
                // this call has no output beyond the files it creates.
                Obj = Self.DSCopyObject(null, Params, ref _Handler, Handler);
                if (_Handler != null)
                {
                    __localHandler = _Handler;
                    SBUtils.__Global.FreeAndNil(ref __localHandler);
                    _Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler) __localHandler;
                }
                __localObj = Obj;
                SBUtils.__Global.FreeAndNil(ref __localObj);
                Obj = (SBDataStorage.TElCustomDataStorageObject) __localObj;
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void DeleteObject(string ObjName)
        {
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName);
            try
            {
                // A null object reference makes DSDeleteObject take the name from the parameters.
                // Without an ETag there is no precondition check.
                SBDataStorage.TElCustomDataStorageObject __tempObject = null;
                DSDeleteObject(ref __tempObject, Params);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public void DeleteObject(string ObjName, byte[] ETag)
        {
            TElFileDataStorageParams Params = new TElFileDataStorageParams(ObjName, "", ETag);
            try
            {
                SBDataStorage.TElCustomDataStorageObject __tempObject = null;
                DSDeleteObject(ref __tempObject, Params);
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
        }

        public bool ObjectExists(string ObjName)
        {
            bool result;
            TElFileDataStorage Self = this;
            string ObjFile = null;
            string ObjMetadataFile = null;
            SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = Self.CurrentFSAdapter();
            // Only the data file decides existence. A lone metadata side file does not count,
            // although DSRawWriteObject treats one as an existing object when Overwrite is off.
            Self.GetFilenames(ObjName, ref ObjFile, ref ObjMetadataFile);
            result = FSAdapter.FileExists(ObjFile);
            return result;
        }

        /// <summary>
        /// Reads an object's raw metadata from the embedded or external source, depending on the
        /// mode. Non-empty metadata becomes a security handler through the global factory. Empty
        /// metadata returns null, meaning no protection, and a missing object throws "Object does
        /// not exist".
        /// </summary>
        public SBDataStorage.TElCustomDataStorageSecurityHandler GetProtectionInfo(string ObjName)
        {
            byte[] Metadata = null;
            TElFileDataStorageParams Params; SBDataStorage.TElCustomDataStorageSecurityHandler result = null; Params = new TElFileDataStorageParams(ObjName);
            try
            {
                if (FEmbeddedMetadataMode)
                {
                    if (!DSGetEmbSecMetadata(null, Params, ref Metadata))
                    {
                        throw new SBDataStorage.EElDataStorageError("Object does not exist");
                    }
                }
                else if (!DSGetSecMetadata(null, Params, ref Metadata))
                {
                    throw new SBDataStorage.EElDataStorageError("Object does not exist");
                }
                if (Metadata != null && ((System.Array) Metadata).Length > 0)
                {
                    result = SBDataStorage.__Global.DataStorageSecurityHandlersFactory().CreateInstanceFromMetadata(Metadata);
                }
            }
            finally
            {
                object __localParams = Params;
                SBUtils.__Global.FreeAndNil(ref __localParams);
                Params = (TElFileDataStorageParams) __localParams;
            }
            return result;
        }

        /// <summary>
        /// No validation on assignment. A value that makes data and metadata paths collide only
        /// fails on the next GetFilenames call.
        /// </summary>
        public string DataFileExtension
        {
            get
            {
                return FDataFileExtention;
            }
            set
            {
                FDataFileExtention = value;
            }
        }

        public string Directory
        {
            get
            {
                return FDirectory;
            }
            set
            {
                FDirectory = value;
            }
        }

        /// <summary>
        /// Switching modes changes how every path is built. When turned on, metadata side files are
        /// no longer read, written or deleted, and non-empty external metadata is rejected.
        /// </summary>
        public override bool EmbeddedMetadataMode
        {
            get
            {
                return FEmbeddedMetadataMode;
            }
            set
            {
                FEmbeddedMetadataMode = value;
            }
        }

        /// <summary>
        /// The getter returns only the custom adapter, so it reads null while the default disk
        /// adapter is in use.
        /// </summary>
        public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
        {
            get
            {
                return FFileSystemAdapter;
            }
            set
            {
                TElFileDataStorage Self = this;
                Self.SetFileSystemAdapter(value);
            }
        }

        public string MedataFileExtension
        {
            get
            {
                return FMedataFileExtension;
            }
            set
            {
                FMedataFileExtension = value;
            }
        }

        /// <summary>
        /// When false, DSRawWriteObject refuses to write over an existing data file or metadata
        /// file.
        /// </summary>
        public override bool Overwrite
        {
            get
            {
                return FOverwrite;
            }
            set
            {
                FOverwrite = value;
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

        /// <summary>
        /// Builds candidate copy names. Index 0 gives "name.copy", and index n gives "name.copy.n".
        /// For example, "a" with index 2 gives "a.copy.2".
        /// </summary>
        private static string GetCopyName(string OrigName, int NameIdx)
        {
            string result;
            if (NameIdx == 0)
            {
                result = OrigName + ".copy";

            }
            else
            {
                result = OrigName + ".copy." + SBStrUtils.__Global.IntToStr(NameIdx);
            }
            return result;
        }
    }
}
