/*
 * Holds message text, flag and error-code constants, and small types for a virtual file system
 * layer, plus a block of message strings for certificate code. Entry metadata records are built or
 * copied with Assign and collected in a list that frees every record it still holds when the list
 * is destroyed. Failures are reported by the two Raise helpers, which combine a numeric code and a
 * path into an EElVFSAdapterError and throw it. The two static classes at the end each carry a
 * single shared static field, so every caller reads and writes the same value.
 */
using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBB64;
using SBStrUtils;
using SBSharedResource;
using SBSharedMemoryStream;
using SBDataBuffer;

namespace SBX509Ex
{
    /// <summary>
    /// Message texts used when reporting certificate and request errors; being internal constants,
    /// they are only visible inside this assembly.
    /// </summary>
    public class __Global
    {
        internal const string SPrivateKeyNotFound = "Private key not found";
        internal const string SUnknownAlgorithm = "Unknown algorithm";
        internal const string SInvalidPointer = "Invalid pointer";
        internal const string SInvalidRequestSignature = "Invalid request signature";
        internal const string SPublicKeyTooLong = "Public key is too long";
        internal const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";
        internal const string SInternalError = "Internal Error. Please contact SecureBlackbox support for details.";
        /// <summary>
        /// The 20-byte limit named in this text is only words here; no check in this class enforces
        /// it.
        /// </summary>
        internal const string SSerialTooLong = "Serial number too long (longer than 20 bytes). Use SetLongSerialNumber method to override the check.";
        internal const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";
        internal const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";
        internal const string SSignatureAlgorithmMismatch = "Signature algorithm mismatch";
    }

    /// <summary>
    /// Exposes the inherited constants under the name Unit; it adds no members of its own.
    /// </summary>
    public class Unit
      : __Global
    {
    }
}

namespace SBCustomFSAdapter
{
    /// <summary>
    /// Owns the entry records added to it: Destroy frees every record still in the list, so callers
    /// must not free an added record themselves while it stays in the list.
    /// </summary>
    public class TElVFSEntryInformationList : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Backing storage, created in the constructor; all members except Destroy assume it is
        /// non-null.
        /// </summary>
        protected internal SBLists.ArrayList FList;
        
        protected internal int GetCount()
        { 
            int Result = FList.Count;
            return Result;
        }
        
        /// <summary>
        /// The "as" cast returns null rather than throwing if an element is not an entry record;
        /// Add only accepts entry records, so through this class's own methods the result is
        /// non-null for a valid index.
        /// </summary>
        protected internal TElVFSEntryInformation GetItem(int index)
        { 
            TElVFSEntryInformation Result = FList[index] as TElVFSEntryInformation;
            return Result;
        }
        
        public TElVFSEntryInformationList()
          : base()
        {
            FList = new SBLists.ArrayList();
        }

        /// <summary>
        /// Frees the owned records first, then the list object, then runs base cleanup, so no
        /// record is reached after its container is gone.
        /// </summary>
        public override void Destroy()
        {
            if (FList != null)
            {
                // The null check guards a second Destroy call or a failed construction where FList
                // was never assigned.
                for (int i = 0; i <= FList.Count - 1; i++)
                    (FList[i] as TElVFSEntryInformation).Free();
            }

            // The free helper takes an object by reference, so the list is passed through an
            // object local and FList then receives whatever the helper leaves in that local.
            object ListRef = FList; SBUtils.__Global.FreeAndNil(ref ListRef); FList = (SBLists.ArrayList) ListRef;
            base.Destroy();
        }
        
        /// <summary>
        /// Takes ownership: the item will be freed by Destroy. Adding the same item twice puts it
        /// in the list twice, and Destroy then calls Free on it twice.
        /// </summary>
        public void Add(TElVFSEntryInformation Item)
        {
            FList.Add(Item);
        }
        
        /// <summary>
        /// Only drops the reference and does not free the item, so after this call the caller is
        /// responsible for freeing it; an index outside 0..Count-1 throws from the underlying list.
        /// </summary>
        public void Remove(int Index)
        {
            FList.RemoveAt(Index);
        }

        public int Count { get { TElVFSEntryInformationList _this = this; return _this.GetCount(); } }
        
        public TElVFSEntryInformation this[int index] { get { TElVFSEntryInformationList _this = this; return _this.GetItem(index); } }
    }
    
    /// <summary>
    /// Metadata for one file system entry: access mode, attribute bits, three timestamps, entry
    /// type, names, owner and size in bytes.
    /// </summary>
    public class TElVFSEntryInformation : SBBaseClasses.TSBDisposableBase
    {
        protected int FAccessMode;
        
        protected int FAttributes;
        
        protected DateTime FDateAccessed;
        
        protected DateTime FDateCreated;
        
        protected DateTime FDateModified;
        
        protected TSBFileType FFileType;
        
        protected string FName;
        
        protected string FFullName;
        
        protected string FOwnerName;
        
        protected long FSize;

        /// <summary>
        /// Releases the three string fields before base cleanup; the value-type fields need no
        /// release.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FFullName);
            SBUtils.__Global.ReleaseString(ref FOwnerName);
            base.Destroy();
        }
        
        /// <summary>
        /// Copies all ten values from Source into this record; string fields end up referring to
        /// the same string instances as Source. Source must be non-null or the first read throws.
        /// </summary>
        public void Assign(TElVFSEntryInformation Source)
        {
            TElVFSEntryInformation _this = this;
            FAccessMode = Source.AccessMode;
            FAttributes = Source.Attributes;
            FDateAccessed = Source.DateAccessed;
            FDateCreated = Source.DateCreated;
            FDateModified = Source.DateModified;
            FFileType = Source.FileType;
            FName = Source.Name;
            FFullName = Source.FullName;
            // Goes through the property setter instead of the field; the setter shown only stores
            // the value, so the effect is the same as a direct assignment.
            _this.OwnerName = Source.OwnerName;
            FSize = Source.Size;
        }

        public int AccessMode { get { return FAccessMode; } set { FAccessMode = value; } }
        
        public int Attributes { get { return FAttributes; } set { FAttributes = value; } }
        
        public DateTime DateAccessed { get { return FDateAccessed; } set { FDateAccessed = value; } }
        
        public DateTime DateCreated { get { return FDateCreated; } set { FDateCreated = value; } }
        
        public DateTime DateModified { get { return FDateModified; } set { FDateModified = value; } }
        
        public TSBFileType FileType { get { return FFileType; } set { FFileType = value; } }
        
        public string Name { get { return FName; } set { FName = value; } }
        
        public string FullName { get { return FFullName; } set { FFullName = value; } }
        
        public string OwnerName { get { return FOwnerName; } set { FOwnerName = value; } }
        
        public long Size { get { return FSize; } set { FSize = value; } }
    }
    
    public partial class __Global
    {
        /// <summary>
        /// Aliases for enum members so code can name them without the enum type prefix.
        /// </summary>
        public const TSBFileShareMode ssmExclusive = TSBFileShareMode.ssmExclusive; 

        public const TSBFileShareMode ssmDenyRead = TSBFileShareMode.ssmDenyRead;
        
        public const TSBFileShareMode ssmDenyWrite = TSBFileShareMode.ssmDenyWrite;
        
        public const TSBFileShareMode ssmNone = TSBFileShareMode.ssmNone;

        public const TSBFileType sftUnknown = TSBFileType.sftUnknown;

        public const TSBFileType sftFile = TSBFileType.sftFile;
        
        public const TSBFileType sftDirectory = TSBFileType.sftDirectory;
        
        public const TSBFileType sftSymLink = TSBFileType.sftSymLink;
        
        public const TSBFileSeekOrigin sfsoBegin = TSBFileSeekOrigin.sfsoBegin;
        
        public const TSBFileSeekOrigin sfsoCurrent = TSBFileSeekOrigin.sfsoCurrent;
        
        public const TSBFileSeekOrigin sfsoEnd = TSBFileSeekOrigin.sfsoEnd;
 
        #region constants
	/// <summary>
	/// Open flags are distinct bits and are meant to be ORed, e.g. read plus write plus create
	/// gives 1 | 2 | 4 = 7.
	/// </summary>
	public const int fileOpenRead =  1;
	     
	public const int fileOpenWrite =  2;
	     
	public const int fileOpenCreate =  4;
	     
	public const int fileOpenAppend =  8;
	     
	public const int fileOpenTruncate =  16;
	     
	/// <summary>
	/// Attribute flags are distinct bits that can be combined; values 8 and 16 are not defined in
	/// this set.
	/// </summary>
	public const int fileAttributeReadonly =  1;
	      
	public const int fileAttributeHidden =  2;
	      
	public const int fileAttributeSystem =  4;
	      
	public const int fileAttributeArchive =  32;
	      
	public const int fileAttributeSymlink =  64;
	      
	/// <summary>
	/// Selectors for which parts of an entry's information are involved, one bit each so several
	/// can be combined.
	/// </summary>
	public const int entryInfoAttributes =  1;
	     
	public const int entryInfoModifyDate =  2;
	     
	public const int entryInfoCreateDate =  4;
	     
	public const int entryInfoAccessDate =  8;
	     
	/// <summary>
	/// Equals 2 | 4 | 8, that is modify, create and access dates together, and excludes the
	/// attributes bit (1).
	/// </summary>
	public const int entryInfoAllFileDate =  14;
	      
	/// <summary>
	/// Error codes are built from a facility part (100 &lt;&lt; 10 = 102400), a flag bit (1024 for
	/// standard errors, 2048 for custom ones) and a small code in the low bits.
	/// </summary>
	public const int ERROR_FACILITY_VFS =  100 << 10;
	     
	public const int ERROR_VFS_ERROR_FLAG =  1 << 10;
	     
	public const int ERROR_VFS_CUSTOM_ERROR_FLAG =  2 << 10;
	     
	public const int SB_VFS_ERROR_NO_ERROR =  0;
	     
	/// <summary>
	/// Worked value: 102400 | 1024 | 2 = 103426.
	/// </summary>
	public const int SB_VFS_ERROR_FILE_NOT_FOUND =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 2;
	     
	public const int SB_VFS_ERROR_PATH_NOT_FOUND =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 3;
	     
	public const int SB_VFS_ERROR_ACCESS_DENIED =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 5;
	     
	public const int SB_VFS_ERROR_WRITE_PROTECT =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 19;
	     
	public const int SB_VFS_ERROR_ERROR_CRC =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 23;
	     
	public const int SB_VFS_ERROR_READ_FAILED =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 30;
	     
	public const int SB_VFS_ERROR_WRITE_FAILED =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 31;
	     
	public const int SB_VFS_ERROR_WRITE_QUOTA_EXCEEDED =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 32;
	     
	public const int SB_VFS_ERROR_NOT_SUPPORTED =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 50;
	     
	public const int SB_VFS_ERROR_FILE_EXISTS =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 80;
	     
	public const int SB_VFS_ERROR_INVALID_PARAMETER =  ERROR_FACILITY_VFS | ERROR_VFS_ERROR_FLAG | 87;
	     
	public const int SB_VFS_ERROR_NO_MEDIA =  104536;
	     
	/// <summary>
	/// Custom codes use the 2048 flag instead: 102400 | 2048 | 0 = 104448, and the next code,
	/// 104449, is the user-abort code.
	/// </summary>
	public const int SB_VFS_UNSPECIFIED_ERROR =  ERROR_FACILITY_VFS | ERROR_VFS_CUSTOM_ERROR_FLAG | 0;
	     
	public const int SB_VFS_ABORTED_BY_USER =  ERROR_FACILITY_VFS | ERROR_VFS_CUSTOM_ERROR_FLAG | 1;
	      
	/// <summary>
	/// The %d placeholder is filled with the error code, and the requested path is appended after
	/// the trailing text.
	/// </summary>
	public const string SFileSystemOperationFailed = "File system operation failed with error %d. Requested path is ";
	
	#endregion constants

        /// <summary>
        /// Never returns normally. The file name is passed through EscapeForFormatString before it
        /// is appended to a format string, and ErrorCode is passed both as the exception's code and
        /// as the int parameter that fills %d.
        /// </summary>
        public static void RaiseVFSAdapterError(int ErrorCode, string FileName)
        { 
            throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + SBUtils.__Global.EscapeForFormatString(FileName), ErrorCode);
        }
        
        /// <summary>
        /// Same as RaiseVFSAdapterError, but adds the adapter's open-failure text when there is
        /// one; a null adapter or an empty message gives exactly the plain message.
        /// </summary>
        public static void RaiseVFSAdapterErrorEx(TElCustomFileSystemAdapter Adapter, int ErrorCode, string FileName)
        { 
            if (Adapter == null || SBStrUtils.__Global.StringIsEmpty(Adapter.OpenFileFailureMessage))
                throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + SBUtils.__Global.EscapeForFormatString(FileName), ErrorCode);
            // The extra text is joined to the file name with a CRLF and escaped together with it,
            // so its characters cannot act as format placeholders either.
            throw new EElVFSAdapterError(ErrorCode, SFileSystemOperationFailed + SBUtils.__Global.EscapeForFormatString(FileName + "\r\nOriginal error message: " + Adapter.OpenFileFailureMessage), ErrorCode);
        }
    }
    
    /// <summary>
    /// Exception type for file system adapter failures; every constructor forwards its arguments
    /// unchanged to the matching base constructor, so formatting and code handling come from the
    /// base class.
    /// </summary>
    public class EElVFSAdapterError
      : SBBaseClasses.ESecureBlackboxError
    {
        public EElVFSAdapterError(string AMessage)
          : base(AMessage)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessage)
          : base(AErrorCode, AMessage)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessage)
          : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessage, Exception InnerException)
          : base(AErrorCode, AMessage, InnerException)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
          : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1)
          : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1)
          : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
          : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
          : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
          : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
          : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
          : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
          : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
          : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
          : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
          : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
          : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
          : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElVFSAdapterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
          : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Exposes this namespace's inherited constants and helpers under the name Unit; it adds no
    /// members of its own.
    /// </summary>
    public class Unit
      : __Global
    {
    }
    
    /// <summary>
    /// Holds one static value that is shared by all code in the assembly; nothing in this class
    /// guards concurrent access.
    /// </summary>
    internal static class TSBFileOpenMode
    { 
        public static uint Value;
    }
    
    /// <summary>
    /// Like the class above, a single shared static slot, here typed as object so it can hold a
    /// reference of any kind.
    /// </summary>
    internal static class TElVFSHandle
    { 
        public static object Value;
    }
}
