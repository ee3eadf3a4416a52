/*
 * Collects the ZIP unit's public constants: enum aliases, numeric error codes, entry-outcome
 * codes, event and action codes, and the message strings paired with the error codes. It also
 * defines a DOS attribute holder for a single archive entry. That class keeps the six classic
 * attribute flags in one byte and the packed DOS modification time and date in one 32-bit field.
 * Each flag and half-word has a get/set pair that reads or rewrites only its own bits. Three
 * optional NTFS timestamps each carry an availability flag that its setter raises.
 */
using System;
namespace SBArcZip
{
    public class __Global
    {
		/// <summary>
		/// Copies of enum members, so code can use uftDirectory and the others without qualifying
		/// them with the enum type.
		/// </summary>
		public const TSBZipUnixFileType uftNamedPipe = TSBZipUnixFileType.uftNamedPipe;
		public const TSBZipUnixFileType uftCharacterSpecial = TSBZipUnixFileType.uftCharacterSpecial;
		public const TSBZipUnixFileType uftDirectory = TSBZipUnixFileType.uftDirectory;
		public const TSBZipUnixFileType uftBlockSpecial = TSBZipUnixFileType.uftBlockSpecial;
		public const TSBZipUnixFileType uftRegularFile = TSBZipUnixFileType.uftRegularFile;
		public const TSBZipUnixFileType uftSymbolicLink = TSBZipUnixFileType.uftSymbolicLink;
		public const TSBZipUnixFileType uftSocket = TSBZipUnixFileType.uftSocket;
		public const TSBZipFilenameOriginPreference fopHeader = TSBZipFilenameOriginPreference.fopHeader;
		public const TSBZipFilenameOriginPreference fopExtension = TSBZipFilenameOriginPreference.fopExtension;
		public const TSBZipFilenameOriginPreference fopAuto = TSBZipFilenameOriginPreference.fopAuto;
		public const int ERROR_FACILITY_ZIP = 122880;
		public const int ERROR_ZIP_ERROR_FLAG = 2048;
		/// <summary>
		/// The base is the facility plus the flag: 122880 + 2048 = 124928. Each SB_ZIP_ERROR_* code
		/// is this base plus a small offset, from +1 for the internal error to +40 for
		/// cancellation.
		/// </summary>
		public const int SB_ZIP_ERROR_BASE = 124928;
		public const int SB_ZIP_ERROR_INTERNAL_ERROR = 124929;
		public const int SB_ZIP_ERROR_NO_OUTPUT_STREAM = 124930;
		public const int SB_ZIP_ERROR_INVALID_PROPERTY_VALUE = 124931;
		public const int SB_ZIP_ERROR_ENC_METHOD_NOT_SUPPORTED = 124932;
		public const int SB_ZIP_ERROR_COMP_ALG_NOT_SUPPORTED = 124933;
		public const int SB_ZIP_ERROR_INVALID_STRUCTURE = 124934;
		public const int SB_ZIP_ERROR_NO_INPUT = 124935;
		public const int SB_ZIP_ERROR_INVALID_PATH = 124936;
		public const int SB_ZIP_ERROR_INVALID_PASSWORD = 124937;
		public const int SB_ZIP_ERROR_INVALID_RECIPIENT_KEY = 124938;
		public const int SB_ZIP_ERROR_NO_ENC_INFO = 124939;
		public const int SB_ZIP_ERROR_NO_DEC_PASSWORD = 124940;
		public const int SB_ZIP_ERROR_NO_DEC_CERT = 124941;
		public const int SB_ZIP_ERROR_INV_KEY_SIZE = 124942;
		public const int SB_ZIP_ERROR_DEC_FAILED = 124943;
		public const int SB_ZIP_ERROR_INVALID_PARAMS = 124944;
		public const int SB_ZIP_ERROR_INVALID_ACTION = 124945;
		public const int SB_ZIP_ERROR_FILE_EXISTS = 124946;
		public const int SB_ZIP_ERROR_CANT_CREATE_FILE = 124947;
		public const int SB_ZIP_ERROR_INVALID_MAC = 124948;
		public const int SB_ZIP_ERROR_NO_SIGNER_CERT = 124949;
		public const int SB_ZIP_ERROR_INVALID_INDEX = 124950;
		public const int SB_ZIP_ERROR_DIRECTORY_EXISTS = 124951;
		public const int SB_ZIP_ERROR_ARCHIVE_NOT_OPENED = 124952;
		public const int SB_ZIP_ERROR_FILE_ALREADY_IN_ARCHIVE = 124953;
		public const int SB_ZIP_ERROR_PARENT_NOT_DIRECTORY = 124954;
		public const int SB_ZIP_ERROR_INVALID_METHOD_SEQUENCE = 124955;
		public const int SB_ZIP_ERROR_NO_OLD_ENC_IN_FIPS = 124956;
		public const int SB_ZIP_ERROR_INVALID_PARAMETER = 124957;
		public const int SB_ZIP_ERROR_CANT_ADD_MIME_ENTRY = 124958;
		public const int SB_ZIP_ERROR_INVALID_SIGNATURE_DATA = 124959;
		public const int SB_ZIP_ERROR_INVALID_ENCRYPTED_DATA = 124960;
		public const int SB_ZIP_ERROR_OPERATION_CANCELLED = 124968;
		/// <summary>
		/// Four short codes, 0 to 3, one for each name. Code that compares against them should use
		/// the names rather than the numbers.
		/// </summary>
		public const short aerAdded = 0;
		public const short aerReplaced = 1;
		public const short aerUpdated = 2;
		public const short aerSkipped = 3;
		/// <summary>
		/// The event codes and the action codes below reuse the values 4097 to 4100. A number's
		/// meaning therefore depends on whether it is read as an event or as an action.
		/// </summary>
		public const int ZIP_EVENT_EXTRACTION_FAILED = 4097;
		public const int ZIP_EVENT_CRC_MISMATCH = 4098;
		public const int ZIP_EVENT_INVALID_PASSWORD = 4099;
		public const int ZIP_EVENT_FILE_ALREADY_EXISTS = 4100;
		public const int ZIP_EVENT_CANNOT_CREATE_FILE = 4101;
		public const int ZIP_EVENT_DIR_ALREADY_EXISTS = 4102;
		public const int ZIP_EVENT_FILE_ALREADY_ADDED = 4103;
		public const int ZIP_ACTION_IGNORE = 4097;
		public const int ZIP_ACTION_ABORT = 4098;
		public const int ZIP_ACTION_RETRY = 4099;
		public const int ZIP_ACTION_SKIP = 4100;
		
		/// <summary>
		/// Message texts for error exceptions. They are passed together with the matching
		/// SB_ZIP_ERROR_* code, as in EElZipError(SB_ZIP_ERROR_INVALID_SIGNATURE_DATA,
		/// SInvalidSignatureData).
		/// </summary>
		internal const string SInvalidClassOwner = "Invalid class owner";
		
		internal const string SInternalError = "Internal error";
		
		internal const string SNoOutputStream = "No output stream";
		
		internal const string SEncryptionMethodNotSupported = "Encryption method is not supported";
		
		internal const string SCompressionAlgorithmNotSupported = "Compression algorithm is not supported";
		
		internal const string SInvalidLocalFileHeader = "Invalid local file header";
		
		internal const string SInvalidFileDataOffset = "Invalid file data offset";
		
		internal const string SCRCMismatch = "CRC mismatch";
		
		internal const string SUnsupportedCompressionAlgorithm = "Unsupported compression algorithm";
		
		internal const string SNoInputForCompression = "No input for compression";
		
		internal const string SInvalidPath = "Invalid path";
		
		internal const string SInvalidPassword = "Invalid password";
		
		internal const string SInvalidRecipientKey = "Invalid recipient key";
		
		internal const string SNoStrongEncryptionInfoAvailable = "No strong encryption info available";
		
		internal const string SNoPasswordForDecryption = "Decryption failed : no password specified";
		
		internal const string SNoCertificateForDecryption = "Decryption failed : no certificate";
		
		internal const string SInvalidKeySize = "Invalid key size";
		
		internal const string SInvalidEncryptedData = "Invalid encrypted data";
		
		internal const string SDecryptionFailed = "Decryption failed";
		
		internal const string SAuthenticationCodeCheckFailed = "Authentication code check failed";
		
		internal const string SFileAlreadyExists = "File already exists";
		
		internal const string SCannotCreateFile = "Cannot create file";
		
		internal const string SInvalidActionRequested = "Invalid action requested";
		
		internal const string SInvalidPropertyValue = "Invalid property value";
		
		internal const string SInvalidCompressionLevel = "Invalid compression level";
		
		internal const string SInvalidCertificateStorage = "Invalid certificate storage";
		
		internal const string SInvalidCertificateAlgorithm = "Invalid certificate algorithm";
		
		internal const string SInvalidSignatureData = "Invalid signature data";
		
		internal const string SInvalidHashAlgorithm = "Invalid hash algorithm";
		
		internal const string SInvalidEncryptionAlgorithm = "Invalid encryption algorithm";
		
		internal const string SSignerCertificateNotFound = "Signer certificate not found";
		
		internal const string SHashNotCalculated = "Hash not calculated";
		
		internal const string SInvalidIndex = "Invalid index";
		
		internal const string SDirectoryAlreadyExists = "Directory already exists";
		
		internal const string SArchiveNotOpened = "Archive is not opened";
		
		internal const string SFileAlreadyInArchive = "File is already in archive";
		
		internal const string SParentIsNotDirectory = "Parent is not a directory";
		
		internal const string SInvalidMethodSequence = "Invalid method sequence";
		
		internal const string SOldStyleEncryptionIsNotAvailable = "Old-style encryption is not available in FIPS mode";
		
		internal const string SInvalidParameter = "Invalid parameter";
		
		internal const string SCannotAddMimeTypeEntry = "Cannot add mimetype entry : it should be the first item in archive";
	}
	
	/// <summary>
	/// Empty subclass, so every __Global constant can also be reached as Unit.Name.
	/// </summary>
	public class Unit : __Global
	{
    }
    
    public partial class TElZipDosFileAttributes : SBBaseClasses.TSBDisposableBase
    {
		/// <summary>
		/// Low six bits are read-only (1), hidden (2), system (4), volume label (8), directory (16)
		/// and archive (32). For example, 0x21 means read-only and archive.
		/// </summary>
		protected byte FRawAttributes;

		/// <summary>
		/// Packed DOS stamp: the time is in the low 16 bits and the date in the high 16 bits. For
		/// 0x12345678, the time is 0x5678 and the date is 0x1234.
		/// </summary>
		protected uint FRawLastMod;

		protected bool FNTFSModifyTimeAvailable;

		protected bool FNTFSAccessTimeAvailable;

		protected bool FNTFSCreateTimeAvailable;

		/// <summary>
		/// These three values mean something only while the matching *Available flag is true.
		/// Otherwise they hold whatever was last stored, which is default(DateTime) after
		/// construction.
		/// </summary>
		protected DateTime FNTFSModifyTime;

		protected DateTime FNTFSAccessTime;

		protected DateTime FNTFSCreateTime;

		protected uint GetRawLastModTime()
		{
			uint Result = FRawLastMod & 65535;
			return Result;
		}
		protected void SetRawLastModTime(uint Value)
		{
			// The mask 4294901760 (0xFFFF0000) keeps the date half unchanged. Value is cut to 16
			// bits, so setting 0x1ABCD stores a time of 0xABCD.
			FRawLastMod = (FRawLastMod & 4294901760) + (uint) (Value & 65535);
		}
		protected uint GetRawLastModDate()
		{
			// The shift keeps only the top 16 bits, so the time half never leaks into the date.
			uint Result = FRawLastMod >> 16;
			return Result;
		}
		protected bool GetReadOnly()
		{
			bool Result = 0 != ((FRawAttributes & 1));
			return Result;
		}
		protected void SetReadOnly(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 1;
			}
			else
			{
				// Clears bit 0 and leaves every other flag as it was. For example, 0x21 becomes
				// 0x20. The cast back to byte is needed because ~1 is an int.
				FRawAttributes = (byte)(FRawAttributes & ~1);
			}
		}
		protected bool GetHidden()
		{
			bool Result = 0 != ((FRawAttributes & 2));
			return Result;
		}
		protected void SetHidden(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 2;
			}
			else
			{
				FRawAttributes = (byte)(FRawAttributes & ~2);
			}
		}
		protected bool GetSystem()
		{
			bool Result = 0 != ((FRawAttributes & 4));
			return Result;
		}
		protected void SetSystem(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 4;
			}
			else
			{
				FRawAttributes = (byte)(FRawAttributes & ~4);
			}
		}
		protected bool GetVolumeLabel()
		{
			bool Result = 0 != ((FRawAttributes & 8));
			return Result;
		}
		protected void SetVolumeLabel(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 8;
			}
			else
			{
				FRawAttributes = (byte)(FRawAttributes & ~8);
			}
		}
		protected bool GetDirectory()
		{
			bool Result = 0 != ((FRawAttributes & 16));
			return Result;
		}
		protected void SetDirectory(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 16;
			}
			else
			{
				FRawAttributes = (byte)(FRawAttributes & ~16);
			}
		}
		protected bool GetArchive()
		{
			bool Result = 0 != ((FRawAttributes & 32));
			return Result;
		}
		protected void SetArchive(bool Value)
		{
			if (Value)
			{
				FRawAttributes |= 32;
			}
			else
			{
				FRawAttributes = (byte)(FRawAttributes & ~32);
			}
		}
		/// <summary>
		/// Storing any value also marks the time as available. Only the constructor resets the
		/// flag, so nothing here makes the time unavailable again.
		/// </summary>
		protected void SetModifyTime(DateTime Value)
		{
			FNTFSModifyTime = Value;
			FNTFSModifyTimeAvailable = true;
		}
		protected void SetCreateTime(DateTime Value)
		{
			FNTFSCreateTime = Value;
			FNTFSCreateTimeAvailable = true;
		}
		protected void SetAccessTime(DateTime Value)
		{
			FNTFSAccessTime = Value;
			FNTFSAccessTimeAvailable = true;
		}

		/// <summary>
		/// Starts with no attributes set, a zero timestamp and no NTFS times available.
		/// </summary>
		public TElZipDosFileAttributes() : base()
		{
			FRawAttributes = 0;
			FRawLastMod = 0;
			FNTFSModifyTimeAvailable = false;
			FNTFSAccessTimeAvailable = false;
			FNTFSCreateTimeAvailable = false;
		}
		/// <summary>
		/// Raw access to all six flags at once. It replaces any flag bits that were set through the
		/// individual properties.
		/// </summary>
		public byte RawAttributes
		{
			get
			{
				return FRawAttributes;
			}
			set
			{
				FRawAttributes = value;
			}
		}
		public uint RawLastModTime
		{
			get
			{
				return GetRawLastModTime();
			}
			set
			{
				SetRawLastModTime(value);
			}
		}
		public uint RawLastModDate
		{
			get
			{
				return GetRawLastModDate();
			}
			set
			{
				SetRawLastModDate(value);
			}
		}
		public bool ReadOnly
		{
			get
			{
				return GetReadOnly();
			}
			set
			{
				SetReadOnly(value);
			}
		}
		public bool Hidden
		{
			get
			{
				return GetHidden();
			}
			set
			{
				SetHidden(value);
			}
		}
		public bool System
		{
			get
			{
				return GetSystem();
			}
			set
			{
				SetSystem(value);
			}
		}
		public bool VolumeLabel
		{
			get
			{
				return GetVolumeLabel();
			}
			set
			{
				SetVolumeLabel(value);
			}
		}
		public bool Directory
		{
			get
			{
				return GetDirectory();
			}
			set
			{
				SetDirectory(value);
			}
		}
		public bool Archive
		{
			get
			{
				return GetArchive();
			}
			set
			{
				SetArchive(value);
			}
		}
		public DateTime ModTime
		{
			get
			{
				return GetModTime();
			}
			set
			{
				SetModTime(value);
			}
		}
		/// <summary>
		/// Check this before trusting the NTFS modify time, because the field is only filled once
		/// SetModifyTime has been called.
		/// </summary>
		public bool ModifyTimeAvailable
		{
			get
			{
				return FNTFSModifyTimeAvailable;
			}
		}
		public bool CreateTimeAvailable
		{
			get
			{
				return FNTFSCreateTimeAvailable;
			}
		}
		public bool AccessTimeAvailable
		{
			get
			{
				return FNTFSAccessTimeAvailable;
			}
		}
		/// <summary>
		/// The getter returns the stored field even when CreateTimeAvailable is false, so callers
		/// should test the flag first.
		/// </summary>
		public DateTime CreateTime
		{
			get
			{
				return FNTFSCreateTime;
			}
			set
			{
				SetCreateTime(value);
			}
		}
		/// <summary>
		/// Same rule as CreateTime: only meaningful when AccessTimeAvailable is true.
		/// </summary>
		public DateTime AccessTime
		{
			get
			{
				return FNTFSAccessTime;
			}
			set
			{
				SetAccessTime(value);
			}
		}
    }
}
