/*
 * Holds the shared SFTP vocabulary: aliases for enum members, the numbers used in packets for
 * packet types, status codes, open, rename and attribute flags, and the library's own flag sets,
 * plus static helpers that translate between them. Each pair of converters maps a library flag set
 * (sa, fm, fa and rf bits, text hints, realpath control) to or from the bit layout carried in
 * packets. Code reading a packet calls the UInt32To or ByteTo direction, and code building one
 * calls the reverse. WriteACL and ReadACL handle the ACL block of TElSftpFileAttributes in a
 * matching field order. EncodeSFTPTime and DecodeSFTPTime convert between seconds plus nanoseconds
 * and DateTime through OLE Automation day counts, and no helper keeps state between calls.
 */
using System;
using SBUtils;
using SBConstants;

namespace SBSftpCommon
{
	/// <summary>
	/// All members are constants, static readonly fields or static methods, so the class is used
	/// without creating an instance.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Top-level aliases let callers write thKnownText instead of TSBSftpTextHint.thKnownText;
		/// each has exactly the value of the enum member it names.
		/// </summary>
		public const TSBSftpTextHint thKnownText = TSBSftpTextHint.thKnownText; 
		public const TSBSftpTextHint thGuessedText = TSBSftpTextHint.thGuessedText; 
		public const TSBSftpTextHint thKnownBinary = TSBSftpTextHint.thKnownBinary; 
		public const TSBSftpTextHint thGuessedBinary = TSBSftpTextHint.thGuessedBinary; 
		public const TSBSftpRealpathControl rcNoCheck = TSBSftpRealpathControl.rcNoCheck; 
		public const TSBSftpRealpathControl rcStatIf = TSBSftpRealpathControl.rcStatIf; 
		public const TSBSftpRealpathControl rcStatAlways = TSBSftpRealpathControl.rcStatAlways; 
		public const TSBSftpFileOperation sfoDownloadFile = TSBSftpFileOperation.sfoDownloadFile; 
		public const TSBSftpFileOperation sfoUploadFile = TSBSftpFileOperation.sfoUploadFile; 
		public const TSBSftpFileOperation sfoDeleteFile = TSBSftpFileOperation.sfoDeleteFile; 
		public const TSBSftpFileOperation sfoMakeDir = TSBSftpFileOperation.sfoMakeDir; 
		public const TSBSftpFileType ftFile = TSBSftpFileType.ftFile; 
		public const TSBSftpFileType ftDirectory = TSBSftpFileType.ftDirectory; 
		public const TSBSftpFileType ftSymblink = TSBSftpFileType.ftSymblink; 
		public const TSBSftpFileType ftSpecial = TSBSftpFileType.ftSpecial; 
		public const TSBSftpFileType ftUnknown = TSBSftpFileType.ftUnknown; 
		public const TSBSftpFileType ftSocket = TSBSftpFileType.ftSocket; 
		public const TSBSftpFileType ftCharDevice = TSBSftpFileType.ftCharDevice; 
		public const TSBSftpFileType ftBlockDevice = TSBSftpFileType.ftBlockDevice; 
		public const TSBSftpFileType ftFIFO = TSBSftpFileType.ftFIFO; 
		public const TSBSftpTransferDirection tdDownload = TSBSftpTransferDirection.tdDownload; 
		public const TSBSftpTransferDirection tdUpload = TSBSftpTransferDirection.tdUpload; 
		public const TElSftpOperation soNone = TElSftpOperation.soNone; 
		public const TElSftpOperation soCreateFile = TElSftpOperation.soCreateFile; 
		public const TElSftpOperation soCreateSymLink = TElSftpOperation.soCreateSymLink; 
		public const TElSftpOperation soMakeDirectory = TElSftpOperation.soMakeDirectory; 
		public const TElSftpOperation soOpenDirectory = TElSftpOperation.soOpenDirectory; 
		public const TElSftpOperation soOpenFile = TElSftpOperation.soOpenFile; 
		public const TElSftpOperation soRead = TElSftpOperation.soRead; 
		public const TElSftpOperation soReadDirectory = TElSftpOperation.soReadDirectory; 
		public const TElSftpOperation soReadSymLink = TElSftpOperation.soReadSymLink; 
		public const TElSftpOperation soRemoveDirectory = TElSftpOperation.soRemoveDirectory; 
		public const TElSftpOperation soRemoveFile = TElSftpOperation.soRemoveFile; 
		public const TElSftpOperation soRenameFile = TElSftpOperation.soRenameFile; 
		public const TElSftpOperation soRequestAbsolutePath = TElSftpOperation.soRequestAbsolutePath; 
		public const TElSftpOperation soRequestAttributes = TElSftpOperation.soRequestAttributes; 
		public const TElSftpOperation soSetAttributes = TElSftpOperation.soSetAttributes; 
		public const TElSftpOperation soWrite = TElSftpOperation.soWrite; 
		public const TElSftpOperation soCloseHandle = TElSftpOperation.soCloseHandle; 
		public const TElSftpOperation soVersion = TElSftpOperation.soVersion; 
		public const TElSftpOperation soExtension = TElSftpOperation.soExtension; 
		public const TElSftpOperation soCreateHardLink = TElSftpOperation.soCreateHardLink; 
		public const TElSftpOperation soBlock = TElSftpOperation.soBlock; 
		public const TElSftpOperation soUnblock = TElSftpOperation.soUnblock; 
		public const TSBSftpTransferBlockState bsRequested = TSBSftpTransferBlockState.bsRequested; 
		public const TSBSftpTransferBlockState bsPostponed = TSBSftpTransferBlockState.bsPostponed; 
		public const TSBSftpTransferBlockState bsFinished = TSBSftpTransferBlockState.bsFinished; 
		/// <summary>
		/// SB_SFTP_ERROR_CUSTOM_BASE (120832) equals ERROR_FACILITY_SFTP plus
		/// ERROR_SFTP_CUSTOM_ERROR_FLAG (118784 + 2048), and the SB_SFTP_ERROR codes below count up
		/// from it by one.
		/// </summary>
		public const int ERROR_FACILITY_SFTP = 118784; 
		public const int ERROR_SFTP_PROTOCOL_ERROR_FLAG = 1024; 
		public const int ERROR_SFTP_CUSTOM_ERROR_FLAG = 2048; 
		/// <summary>
		/// Codes 1 to 30 carry the same numbers as the SSH_FX_ status codes further down, so a
		/// status value matches either set; codes 100 to 106 lie outside that range.
		/// </summary>
		public const int SSH_ERROR_OK = 0; 
		public const int SSH_ERROR_BASE = 0; 
		public const int SSH_ERROR_WRONG_MODE = -1; 
		public const int SSH_ERROR_EOF = 1; 
		public const int SSH_ERROR_NO_SUCH_FILE = 2; 
		public const int SSH_ERROR_PERMISSION_DENIED = 3; 
		public const int SSH_ERROR_FAILURE = 4; 
		public const int SSH_ERROR_BAD_MESSAGE = 5; 
		public const int SSH_ERROR_NO_CONNECTION = 6; 
		public const int SSH_ERROR_CONNECTION_LOST = 7; 
		public const int SSH_ERROR_OP_UNSUPPORTED = 8; 
		public const int SSH_ERROR_INVALID_HANDLE = 9; 
		public const int SSH_ERROR_NO_SUCH_PATH = 10; 
		public const int SSH_ERROR_FILE_ALREADY_EXISTS = 11; 
		public const int SSH_ERROR_WRITE_PROTECT = 12; 
		public const int SSH_ERROR_NO_MEDIA = 13; 
		public const int SSH_ERROR_NO_SPACE_ON_FILESYSTEM = 14; 
		public const int SSH_ERROR_QUOTA_EXCEEDED = 15; 
		public const int SSH_ERROR_UNKNOWN_PRINCIPAL = 16; 
		public const int SSH_ERROR_LOCK_CONFLICT = 17; 
		public const int SSH_ERROR_DIR_NOT_EMPTY = 18; 
		public const int SSH_ERROR_NOT_A_DIRECTORY = 19; 
		public const int SSH_ERROR_INVALID_FILENAME = 20; 
		public const int SSH_ERROR_LINK_LOOP = 21; 
		public const int SSH_ERROR_CANNOT_DELETE = 22; 
		public const int SSH_ERROR_INVALID_PARAMETER = 23; 
		public const int SSH_ERROR_FILE_IS_A_DIRECTORY = 24; 
		public const int SSH_ERROR_BYTE_RANGE_LOCK_CONFLICT = 25; 
		public const int SSH_ERROR_BYTE_RANGE_LOCK_REFUSED = 26; 
		public const int SSH_ERROR_DELETE_PENDING = 27; 
		public const int SSH_ERROR_FILE_CORRUPT = 28; 
		public const int SSH_ERROR_OWNER_INVALID = 29; 
		public const int SSH_ERROR_GROUP_INVALID = 30; 
		public const int SSH_ERROR_UNSUPPORTED_VERSION = 100; 
		public const int SSH_ERROR_INVALID_PACKET = 101; 
		public const int SSH_ERROR_TUNNEL_ERROR = 102; 
		public const int SSH_ERROR_CONNECTION_CLOSED = 103; 
		public const int SSH_ERROR_UNSUPPORTED_ACTION = 104; 
		public const int SSH_ERROR_NOT_A_TEXT_HANDLE = 105; 
		public const int SSH_ERROR_CANCELLED_BY_USER = 106; 
		public const int SB_SFTP_ERROR_CUSTOM_BASE = 120832; 
		public const int SB_SFTP_ERROR_OFFSET_TOO_LARGE = 120833; 
		public const int SB_SFTP_ERROR_TIMES_NOT_SET = 120834; 
		public const int SB_SFTP_ERROR_LOCAL_SOURCE_NOT_FILE = 120835; 
		public const int SB_SFTP_ERROR_LOCAL_TARGET_NOT_FILE = 120836; 
		public const int SB_SFTP_ERROR_OPERATION_CRITERIA_NOT_MET = 120837; 
		public const int SB_SFTP_ERROR_INTERRUPTED_BY_USER = 120838; 
		public const int SB_SFTP_ERROR_SECONDARY_CHANNEL_ERROR = 120839; 
		public const int SB_SFTP_ERROR_UNSUPPORTED_ALGORITHM = 120840; 
		internal const string SErrorInvalidPacket = "Invalid Packet"; 
		internal const string SInvalidParameter = "Invalid parameter"; 
		/// <summary>
		/// Plain counting values 1 to 3, not bit flags, unlike the sbSFTP set below.
		/// </summary>
		public const int sraAuto = 1; 
		public const int sraCustom = 2; 
		public const int sraAbort = 3; 
		/// <summary>
		/// Each sbSFTP value is a single bit, 1 shifted left 0 to 6 times, so several can be
		/// combined with OR; sbSFTP3 | sbSFTP4 is 24.
		/// </summary>
		public const int sbSFTP0 = 1; 
		public const int sbSFTP1 = 2; 
		public const int sbSFTP2 = 4; 
		public const int sbSFTP3 = 8; 
		public const int sbSFTP4 = 16; 
		public const int sbSFTP5 = 32; 
		public const int sbSFTP6 = 64; 
		/// <summary>
		/// Extension names held as TByteArrayConst values built from the strings shown; two of them
		/// carry a domain suffix after '@' while the rest are bare names.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SSH_EXT_NEWLINE = "newline"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_NEWLINE_VANDYKE = "newline@vandyke.com"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_SUPPORTED = "supported"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_SUPPORTED2 = "supported2"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_VERSIONS = "versions"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_VERSION_SELECT = "version-select"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_FILENAME_CHARSET = "filename-charset"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_FILENAME_TRANSLATION_CONTROL = "filename-translation-control"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_TEXTSEEK = "text-seek"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_VENDOR_ID = "vendor-id"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_CHECK_FILE = "check-file"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_CHECK_FILE_HANDLE = "check-file-handle"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_CHECK_FILE_NAME = "check-file-name"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_SPACE_AVAILABLE = "space-available"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_HOME_DIRECTORY = "home-directory"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_COPY_FILE = "copy-file"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_COPY_DATA = "copy-data"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_GET_TEMP_FOLDER = "get-temp-folder"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_MAKE_TEMP_FOLDER = "make-temp-folder"; 
		public static readonly SBConstants.TByteArrayConst SSH_EXT_STATVFS = "statvfs@openssh.com"; 
		/// <summary>
		/// The vendor and product identification strings and the comma-separated hash list are
		/// internal, so only this assembly can use them.
		/// </summary>
		internal const string SSH_SBB_VENDOR_NAME = "Example Vendor Ltd."; 
		internal const string SSH_SBB_PRODUCT_NAME = "SecureBlackbox"; 
		internal const string SSH_CHECKFILE_HASH_ALGORITHMS = "md5,sha1,sha224,sha256,sha384,sha512,crc32"; 
		/// <summary>
		/// Library attribute-selection bits, each a distinct power of two; from saTextHint on the
		/// values exceed 32767, the largest short, so those are declared int.
		/// </summary>
		public const short saSize = 1; 
		public const short saOwner = 2; 
		public const short saGroup = 4; 
		public const short saUID = 8; 
		public const short saGID = 16; 
		public const short saPermissions = 32; 
		public const short saATime = 64; 
		public const short saMTime = 128; 
		public const short saCTime = 256; 
		public const short saSubSeconds = 512; 
		public const short saAttribBits = 1024; 
		public const short saACL = 2048; 
		public const short saExtended = 4096; 
		public const short saCATime = 8192; 
		public const short saASize = 16384; 
		public const int saTextHint = 32768; 
		public const int saMimeType = 65536; 
		public const int saLinkCount = 131072; 
		public const int saUName = 262144; 
		/// <summary>
		/// Library open-mode bits, translated by FileOpenModesToUInt32 and UInt32ToFileOpenModes;
		/// the fa lock bits go through the FileOpenAccess pair and the rf bits through the rename
		/// pair.
		/// </summary>
		public const short fmRead = 1; 
		public const short fmWrite = 2; 
		public const short fmAppend = 4; 
		public const short fmCreate = 8; 
		public const short fmTruncate = 16; 
		public const short fmExcl = 32; 
		public const short fmText = 64; 
		public const short fmOpenOrCreate = 128; 
		public const short fmAppendAtomic = 256; 
		public const short fmNoFollow = 512; 
		public const short fmDeleteOnClose = 1024; 
		public const short faReadLock = 1; 
		public const short faWriteLock = 2; 
		public const short faDeleteLock = 4; 
		public const short faBlockAdvisory = 8; 
		public const short rfOverwrite = 1; 
		public const short rfAtomic = 2; 
		public const short rfNative = 4; 
		/// <summary>
		/// ACE type values are plain numbers, while the flag and mask values are bits; several mask
		/// names share one bit, such as ACE4_READ_DATA and ACE4_LIST_DIRECTORY both being 1.
		/// </summary>
		public const int ACE4_ACCESS_ALLOWED_ACE_TYPE = 0; 
		public const int ACE4_ACCESS_DENIED_ACE_TYPE = 1; 
		public const int ACE4_SYSTEM_AUDIT_ACE_TYPE = 2; 
		public const int ACE4_SYSTEM_ALARM_ACE_TYPE = 3; 
		public const int ACE4_FILE_INHERIT_ACE = 1; 
		public const int ACE4_DIRECTORY_INHERIT_ACE = 2; 
		public const int ACE4_NO_PROPAGATE_INHERIT_ACE = 4; 
		public const int ACE4_INHERIT_ONLY_ACE = 8; 
		public const int ACE4_SUCCESSFUL_ACCESS_ACE_FLAG = 16; 
		public const int ACE4_FAILED_ACCESS_ACE_FLAG = 32; 
		public const int ACE4_IDENTIFIER_GROUP = 64; 
		public const int ACE4_READ_DATA = 1; 
		public const int ACE4_LIST_DIRECTORY = 1; 
		public const int ACE4_WRITE_DATA = 2; 
		public const int ACE4_ADD_FILE = 2; 
		public const int ACE4_APPEND_DATA = 4; 
		public const int ACE4_ADD_SUBDIRECTORY = 4; 
		public const int ACE4_READ_NAMED_ATTRS = 8; 
		public const int ACE4_WRITE_NAMED_ATTRS = 16; 
		public const int ACE4_EXECUTE = 32; 
		public const int ACE4_DELETE_CHILD = 64; 
		public const int ACE4_READ_ATTRIBUTES = 128; 
		public const int ACE4_WRITE_ATTRIBUTES = 256; 
		public const int ACE4_DELETE = 65536; 
		public const int ACE4_READ_ACL = 131072; 
		public const int ACE4_WRITE_ACL = 262144; 
		public const int ACE4_WRITE_OWNER = 524288; 
		public const int ACE4_SYNCHRONIZE = 1048576; 
		/// <summary>
		/// Text hint bytes 0 to 3, the same numbers that TextHintToByte produces and ByteToTextHint
		/// accepts.
		/// </summary>
		internal const int SSH_FILEXFER_ATTR_KNOWN_TEXT = 0; 
		internal const int SSH_FILEXFER_ATTR_GUESSED_TEXT = 1; 
		internal const int SSH_FILEXFER_ATTR_KNOWN_BINARY = 2; 
		internal const int SSH_FILEXFER_ATTR_GUESSED_BINARY = 3; 
		public const int SSH_FILEXFER_ATTR_FLAGS_READONLY = 1; 
		public const int SSH_FILEXFER_ATTR_FLAGS_SYSTEM = 2; 
		public const int SSH_FILEXFER_ATTR_FLAGS_HIDDEN = 4; 
		public const int SSH_FILEXFER_ATTR_FLAGS_CASE_INSENSITIVE = 8; 
		public const int SSH_FILEXFER_ATTR_FLAGS_ARCHIVE = 16; 
		public const int SSH_FILEXFER_ATTR_FLAGS_ENCRYPTED = 32; 
		public const int SSH_FILEXFER_ATTR_FLAGS_COMPRESSED = 64; 
		public const int SSH_FILEXFER_ATTR_FLAGS_SPARSE = 128; 
		public const int SSH_FILEXFER_ATTR_FLAGS_APPEND_ONLY = 256; 
		public const int SSH_FILEXFER_ATTR_FLAGS_IMMUTABLE = 512; 
		public const int SSH_FILEXFER_ATTR_FLAGS_SYNC = 1024; 
		public const int SSH_FILEXFER_ATTR_FLAGS_TRANSLATION_ERR = 2048; 
		/// <summary>
		/// POSIX mode bits written in decimal: S_IRUSR 256 is octal 0400, S_IXOTH 1 is octal 0001
		/// and S_ISUID 2048 is octal 04000.
		/// </summary>
		public const int S_IRUSR = 256; 
		public const int S_IWUSR = 128; 
		public const int S_IXUSR = 64; 
		public const int S_IRGRP = 32; 
		public const int S_IWGRP = 16; 
		public const int S_IXGRP = 8; 
		public const int S_IROTH = 4; 
		public const int S_IWOTH = 2; 
		public const int S_IXOTH = 1; 
		public const int S_ISUID = 2048; 
		public const int S_ISGID = 1024; 
		public const int S_ISVTX = 512; 
		/// <summary>
		/// DATA_BUFFER_SIZE is 1024 bytes smaller than BUFFER_SIZE (131072 - 130048 = 1024).
		/// </summary>
		public const int BUFFER_SIZE = 131072; 
		public const int DATA_BUFFER_SIZE = 130048; 
		/// <summary>
		/// Packet type codes; GetSFTPPacketNameByCode returns the constant name for each of these
		/// numbers.
		/// </summary>
		public const int SSH_FXP_INIT = 1; 
		public const int SSH_FXP_VERSION = 2; 
		public const int SSH_FXP_OPEN = 3; 
		public const int SSH_FXP_CLOSE = 4; 
		public const int SSH_FXP_READ = 5; 
		public const int SSH_FXP_WRITE = 6; 
		public const int SSH_FXP_LSTAT = 7; 
		public const int SSH_FXP_FSTAT = 8; 
		public const int SSH_FXP_SETSTAT = 9; 
		public const int SSH_FXP_FSETSTAT = 10; 
		public const int SSH_FXP_OPENDIR = 11; 
		public const int SSH_FXP_READDIR = 12; 
		public const int SSH_FXP_REMOVE = 13; 
		public const int SSH_FXP_MKDIR = 14; 
		public const int SSH_FXP_RMDIR = 15; 
		public const int SSH_FXP_REALPATH = 16; 
		public const int SSH_FXP_STAT = 17; 
		public const int SSH_FXP_RENAME = 18; 
		public const int SSH_FXP_READLINK = 19; 
		public const int SSH_FXP_SYMLINK = 20; 
		public const int SSH_FXP_LINK = 21; 
		public const int SSH_FXP_BLOCK = 22; 
		public const int SSH_FXP_UNBLOCK = 23; 
		public const int SSH_FXP_STATUS = 101; 
		public const int SSH_FXP_HANDLE = 102; 
		public const int SSH_FXP_DATA = 103; 
		public const int SSH_FXP_NAME = 104; 
		public const int SSH_FXP_ATTRS = 105; 
		public const int SSH_FXP_EXTENDED = 200; 
		public const int SSH_FXP_EXTENDED_REPLY = 201; 
		/// <summary>
		/// Attribute presence bits as carried in packets; SSH_FILEXFER_ATTR_ACCESSTIME and
		/// SSH_FILEXFER_ATTR_ACMODTIME share the value 8, and UInt32ToAttributes and
		/// AttributesToUInt32 translate these to and from the sa bits.
		/// </summary>
		public const int SSH_FILEXFER_ATTR_SIZE = 1; 
		public const int SSH_FILEXFER_ATTR_UIDGID = 2; 
		public const int SSH_FILEXFER_ATTR_PERMISSIONS = 4; 
		public const int SSH_FILEXFER_ATTR_ACCESSTIME = 8; 
		public const int SSH_FILEXFER_ATTR_ACMODTIME = 8; 
		public const int SSH_FILEXFER_ATTR_CREATETIME = 16; 
		public const int SSH_FILEXFER_ATTR_MODIFYTIME = 32; 
		public const int SSH_FILEXFER_ATTR_ACL = 64; 
		public const int SSH_FILEXFER_ATTR_OWNERGROUP = 128; 
		public const int SSH_FILEXFER_ATTR_SUBSECOND_TIMES = 256; 
		public const int SSH_FILEXFER_ATTR_BITS = 512; 
		public const int SSH_FILEXFER_ATTR_ALLOCATION_SIZE = 1024; 
		public const int SSH_FILEXFER_ATTR_TEXT_HINT = 2048; 
		public const int SSH_FILEXFER_ATTR_MIME_TYPE = 4096; 
		public const int SSH_FILEXFER_ATTR_LINK_COUNT = 8192; 
		public const int SSH_FILEXFER_ATTR_UNTRANSLATED_NAME = 16384; 
		public const int SSH_FILEXFER_ATTR_CTIME = 32768; 
		/// <summary>
		/// The value 2147483648 (2^31) does not fit in int, so this bit is declared uint.
		/// </summary>
		public const uint SSH_FILEXFER_ATTR_EXTENDED = 2147483648; 
		/// <summary>
		/// Read as uint, each V mask is SSH_FILEXFER_ATTR_EXTENDED plus a low part: V3 adds 15
		/// (SIZE, UIDGID, PERMISSIONS, ACMODTIME), V4 adds 509 (every bit from SIZE to
		/// SUBSECOND_TIMES except UIDGID), V5 adds 1021 (509 plus BITS) and V6 adds 65533 (every
		/// bit from SIZE to CTIME except UIDGID).
		/// </summary>
		public const int SSH_FILEXFER_ATTR_V3 = -2147483633; 
		public const int SSH_FILEXFER_ATTR_V4 = -2147483139; 
		public const int SSH_FILEXFER_ATTR_V5 = -2147482627; 
		public const int SSH_FILEXFER_ATTR_V6 = -2147418115; 
		public const int SSH_FILEXFER_TYPE_ERRONEOUS = 0; 
		public const int SSH_FILEXFER_TYPE_REGULAR = 1; 
		public const int SSH_FILEXFER_TYPE_DIRECTORY = 2; 
		public const int SSH_FILEXFER_TYPE_SYMLINK = 3; 
		public const int SSH_FILEXFER_TYPE_SPECIAL = 4; 
		public const int SSH_FILEXFER_TYPE_UNKNOWN = 5; 
		public const int SSH_FILEXFER_TYPE_SOCKET = 6; 
		public const int SSH_FILEXFER_TYPE_CHAR_DEVICE = 7; 
		public const int SSH_FILEXFER_TYPE_BLOCK_DEVICE = 8; 
		public const int SSH_FILEXFER_TYPE_FIFO = 9; 
		/// <summary>
		/// Two open-flag layouts live here: SSH_FXF_READ through SSH_FXF_TEXT, and the
		/// disposition-plus-access layout from SSH_FXF_ACCESS_DISPOSITION on. Their values overlap
		/// (SSH_FXF_CREAT and SSH_FXF_ACCESS_APPEND_DATA are both 8), so a flags word must be read
		/// under one layout only.
		/// </summary>
		public const int SSH_FXF_READ = 1; 
		public const int SSH_FXF_WRITE = 2; 
		public const int SSH_FXF_APPEND = 4; 
		public const int SSH_FXF_CREAT = 8; 
		public const int SSH_FXF_TRUNC = 16; 
		public const int SSH_FXF_EXCL = 32; 
		public const int SSH_FXF_TEXT = 64; 
		/// <summary>
		/// Mask 7 selects the low three bits, which hold one of the disposition values 0 to 4; the
		/// bits above them are independent access flags.
		/// </summary>
		public const int SSH_FXF_ACCESS_DISPOSITION = 7; 
		public const int SSH_FXF_CREATE_NEW = 0; 
		public const int SSH_FXF_CREATE_TRUNCATE = 1; 
		public const int SSH_FXF_OPEN_EXISTING = 2; 
		public const int SSH_FXF_OPEN_OR_CREATE = 3; 
		public const int SSH_FXF_TRUNCATE_EXISTING = 4; 
		public const int SSH_FXF_ACCESS_APPEND_DATA = 8; 
		public const int SSH_FXF_ACCESS_APPEND_DATA_ATOMIC = 16; 
		public const int SSH_FXF_ACCESS_TEXT_MODE = 32; 
		/// <summary>
		/// The LOCK and BLOCK names are two names for the same bits 64, 128 and 256.
		/// </summary>
		public const int SSH_FXF_ACCESS_READ_LOCK = 64; 
		public const int SSH_FXF_ACCESS_WRITE_LOCK = 128; 
		public const int SSH_FXF_ACCESS_DELETE_LOCK = 256; 
		public const int SSH_FXF_ACCESS_BLOCK_READ = 64; 
		public const int SSH_FXF_ACCESS_BLOCK_WRITE = 128; 
		public const int SSH_FXF_ACCESS_BLOCK_DELETE = 256; 
		public const int SSH_FXF_ACCESS_BLOCK_ADVISORY = 512; 
		public const int SSH_FXF_ACCESS_NOFOLLOW = 1024; 
		public const int SSH_FXF_ACCESS_DELETE_ON_CLOSE = 2048; 
		internal const int SSH_FXF_RENAME_OVERWRITE = 1; 
		internal const int SSH_FXF_RENAME_ATOMIC = 2; 
		internal const int SSH_FXF_RENAME_NATIVE = 4; 
		public const int SSH_FX_OK = 0; 
		public const int SSH_FX_EOF = 1; 
		public const int SSH_FX_NO_SUCH_FILE = 2; 
		public const int SSH_FX_PERMISSION_DENIED = 3; 
		public const int SSH_FX_FAILURE = 4; 
		public const int SSH_FX_BAD_MESSAGE = 5; 
		public const int SSH_FX_NO_CONNECTION = 6; 
		public const int SSH_FX_CONNECTION_LOST = 7; 
		public const int SSH_FX_OP_UNSUPPORTED = 8; 
		public const int SSH_FX_INVALID_HANDLE = 9; 
		public const int SSH_FX_NO_SUCH_PATH = 10; 
		public const int SSH_FX_FILE_ALREADY_EXISTS = 11; 
		public const int SSH_FX_WRITE_PROTECT = 12; 
		public const int SSH_FX_NO_MEDIA = 13; 
		public const int SSH_FX_NO_SPACE_ON_FILESYSTEM = 14; 
		public const int SSH_FX_QUOTA_EXCEEDED = 15; 
		public const int SSH_FX_UNKNOWN_PRINCIPLE = 16; 
		public const int SSH_FX_LOCK_CONFlICT = 17; 
		public const int SSH_FX_DIR_NOT_EMPTY = 18; 
		public const int SSH_FX_NOT_A_DIRECTORY = 19; 
		public const int SSH_FX_INVALID_FILENAME = 20; 
		public const int SSH_FX_LINK_LOOP = 21; 
		public const int SSH_FX_CANNOT_DELETE = 22; 
		public const int SSH_FX_INVALID_PARAMETER = 23; 
		public const int SSH_FX_FILE_IS_A_DIRECTORY = 24; 
		public const int SSH_FX_BYTE_RANGE_LOCK_CONFLICT = 25; 
		public const int SSH_FX_BYTE_RANGE_LOCK_REFUSED = 26; 
		public const int SSH_FX_DELETE_PENDING = 27; 
		public const int SSH_FX_FILE_CORRUPT = 28; 
		public const int SSH_FX_OWNER_INVALID = 29; 
		public const int SSH_FX_GROUP_INVALID = 30; 
		/// <summary>
		/// Realpath control byte values; RealPathControlToByte and ByteToRealPathControl map the
		/// enum to and from 1, 2 and 3.
		/// </summary>
		public const int SSH_FXP_REALPATH_NO_CHECK = 1; 
		internal const int SSH_FXP_REALPATH_STAT_IF = 2; 
		internal const int SSH_FXP_REALPATH_STAT_ALWAYS = 3; 
		/// <summary>
		/// SSH_ATTR_REQUEST4 (509) and SSH_ATTR_REQUEST5 (1021) equal the low parts of the V4 and
		/// V5 masks; SSH_ATTR_REQUEST6 (33789) is 1021 plus SSH_FILEXFER_ATTR_CTIME (32768).
		/// </summary>
		public const int SSH_ATTR_REQUEST4 = 509; 
		public const int SSH_ATTR_REQUEST5 = 1021; 
		public const int SSH_ATTR_REQUEST6 = 33789; 
		public const int SSH_ATTR_REQUEST6_SIZEONLY = 1; 
		public static void WriteDefaultAttributes(ref TElSftpFileAttributes Attributes)
		{
			// Assigns a new object to the caller's variable; the object passed in is not changed,
			// only replaced in the caller's reference.
			Attributes = new TElSftpFileAttributes();
			Attributes.FileType = TSBSftpFileType.ftFile;
			// IncludedAttributes of 0 leaves no sa bit set on the new object.
			Attributes.IncludedAttributes = 0;
		}
		/// <summary>
		/// rcStatIf gives 2, rcStatAlways gives 3, and rcNoCheck or any other value gives 1, the
		/// same numbers as the SSH_FXP_REALPATH_ constants.
		/// </summary>
		public static byte RealPathControlToByte(TSBSftpRealpathControl Value)
		{
			byte result;
			switch (Value)
			{
				case TSBSftpRealpathControl.rcStatIf:
					{
						result = 2;
						break;
					}
				case TSBSftpRealpathControl.rcStatAlways:
					{
						result = 3;
						break;
					}
				default:
					{
						result = 1;
						break;
					}
			}
			return result;
		}
		/// <summary>
		/// Any byte other than 2 or 3, including 0, yields rcNoCheck, so converting an enum member
		/// to a byte and back returns the same member for all three.
		/// </summary>
		public static TSBSftpRealpathControl ByteToRealPathControl(byte Value)
		{
			TSBSftpRealpathControl result;
			switch (Value)
			{
				case 2:
					{
						result = TSBSftpRealpathControl.rcStatIf;
						break;
					}
				case 3:
					{
						result = TSBSftpRealpathControl.rcStatAlways;
						break;
					}
				default:
					{
						result = TSBSftpRealpathControl.rcNoCheck;
						break;
					}
			}
			return result;
		}
		/// <summary>
		/// Shifts each of the four fa lock bits left by six: faReadLock 1 becomes 64, faWriteLock
		/// 128, faDeleteLock 256 and faBlockAdvisory 512, matching the SSH_FXF_ACCESS_BLOCK_
		/// values. Example: 3 gives 192, and bits above 8 in Value are dropped.
		/// </summary>
		public static uint FileOpenAccessToUInt32(int Value)
		{
			uint result = 0U;
			if ((1 & Value) == 1)
			{
				result |= 64U;
			}
			if ((2 & Value) == 2)
			{
				result |= 128U;
			}
			if ((4 & Value) == 4)
			{
				result |= 256U;
			}
			if ((8 & Value) == 8)
			{
				result |= 512U;
			}
			return result;
		}
		/// <summary>
		/// The reverse shift by six; only bits 64 to 512 are tested, so open-mode bits in the same
		/// word, such as 8 for append, do not leak into the result.
		/// </summary>
		public static int UInt32ToFileOpenAccess(uint Value)
		{
			int result = 0;
			if ((Value & 64U) != 0U)
			{
				result |= 1;
			}
			if ((Value & 128U) != 0U)
			{
				result |= 2;
			}
			if ((Value & 256U) != 0U)
			{
				result |= 4;
			}
			if ((Value & 512U) != 0U)
			{
				result |= 8;
			}
			return result;
		}
		/// <summary>
		/// Keeps only the three rename bits, which have the same values on both sides; 0xFF gives
		/// 7.
		/// </summary>
		public static int UInt32ToRenameFlags(uint Value)
		{
			int result = 0;
			if ((Value & 1U) != 0U)
			{
				result |= 1;
			}
			if ((Value & 2U) != 0U)
			{
				result |= 2;
			}
			if ((Value & 4U) != 0U)
			{
				result |= 4;
			}
			return result;
		}
		/// <summary>
		/// Turns a packet type code into its constant name for display; any number not listed
		/// returns the placeholder name instead of failing.
		/// </summary>
		public static string GetSFTPPacketNameByCode(int Code)
		{
			string result;
			switch (Code)
			{
				case 1:
					{
						result = "SSH_FXP_INIT";
						break;
					}
				case 2:
					{
						result = "SSH_FXP_VERSION";
						break;
					}
				case 3:
					{
						result = "SSH_FXP_OPEN";
						break;
					}
				case 4:
					{
						result = "SSH_FXP_CLOSE";
						break;
					}
				case 5:
					{
						result = "SSH_FXP_READ";
						break;
					}
				case 6:
					{
						result = "SSH_FXP_WRITE";
						break;
					}
				case 7:
					{
						result = "SSH_FXP_LSTAT";
						break;
					}
				case 8:
					{
						result = "SSH_FXP_FSTAT";
						break;
					}
				case 9:
					{
						result = "SSH_FXP_SETSTAT";
						break;
					}
				case 10:
					{
						result = "SSH_FXP_FSETSTAT";
						break;
					}
				case 11:
					{
						result = "SSH_FXP_OPENDIR";
						break;
					}
				case 12:
					{
						result = "SSH_FXP_READDIR";
						break;
					}
				case 13:
					{
						result = "SSH_FXP_REMOVE";
						break;
					}
				case 14:
					{
						result = "SSH_FXP_MKDIR";
						break;
					}
				case 15:
					{
						result = "SSH_FXP_RMDIR";
						break;
					}
				case 16:
					{
						result = "SSH_FXP_REALPATH";
						break;
					}
				case 17:
					{
						result = "SSH_FXP_STAT";
						break;
					}
				case 18:
					{
						result = "SSH_FXP_RENAME";
						break;
					}
				case 19:
					{
						result = "SSH_FXP_READLINK";
						break;
					}
				case 20:
					{
						result = "SSH_FXP_SYMLINK";
						break;
					}
				case 21:
					{
						result = "SSH_FXP_LINK";
						break;
					}
				case 22:
					{
						result = "SSH_FXP_BLOCK";
						break;
					}
				case 23:
					{
						result = "SSH_FXP_UNBLOCK";
						break;
					}
				case 101:
					{
						result = "SSH_FXP_STATUS";
						break;
					}
				case 102:
					{
						result = "SSH_FXP_HANDLE";
						break;
					}
				case 103:
					{
						result = "SSH_FXP_DATA";
						break;
					}
				case 104:
					{
						result = "SSH_FXP_NAME";
						break;
					}
				case 105:
					{
						result = "SSH_FXP_ATTRS";
						break;
					}
				case 200:
					{
						result = "SSH_FXP_EXTENDED";
						break;
					}
				case 201:
					{
						result = "SSH_FXP_EXTENDED_REPLY";
						break;
					}
				default:
					{
						result = "SSH_FXP_<UNKNOWN>";
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Builds the ACL block as ACLFlags, ACECount, then for each ACE its type, flags and mask
		/// as 32-bit values followed by Who as a string. With no ACEs the result is only the two
		/// leading 32-bit values.
		/// </summary>
		internal static byte[] WriteACL(TElSftpFileAttributes Attrs)
		{
            int I;
            byte[] A;
            byte[] B;
            byte[] C;
            byte[] D;
            byte[] E;
			byte[] result = SBUtils.__Global.EmptyArray();
			// Each pass appends one ACE onto the bytes built so far; the previous buffer and the
			// four pieces are released once they have been joined into the new result.
			for (I = 0; I <= Attrs.ACECount - 1; I++)
			{
				A = result;
				B = SBUtils.__Global.GetBytes32((uint)(Attrs.get_ACEs(I).ACEType));
				C = SBUtils.__Global.GetBytes32((uint)(Attrs.get_ACEs(I).ACEFlags));
				D = SBUtils.__Global.GetBytes32((uint)(Attrs.get_ACEs(I).ACEMask));
				E = SBSSHUtils.__Global.WriteString(Attrs.get_ACEs(I).Who, false);
				result = SBUtils.__Global.SBConcatMultipleArrays(new byte[][]{A, B, C, D, E});
				SBUtils.__Global.ReleaseArray(ref A);
				SBUtils.__Global.ReleaseArray(ref B);
				SBUtils.__Global.ReleaseArray(ref C);
				SBUtils.__Global.ReleaseArray(ref D);
				SBUtils.__Global.ReleaseArray(ref E);
			}
			// The header is built last but placed first, so ReadACL finds the flags and the count
			// before the ACE entries.
			A = SBUtils.__Global.GetBytes32(Attrs.ACLFlags);
			B = SBUtils.__Global.GetBytes32((uint)(Attrs.ACECount));
			C = result;
			result = SBUtils.__Global.SBConcatArrays(A, B, C);
			SBUtils.__Global.ReleaseArray(ref A);
			SBUtils.__Global.ReleaseArray(ref B);
			SBUtils.__Global.ReleaseArray(ref C);
			return result;
		}
		/// <summary>
		/// Parses the block laid out by WriteACL into Attrs: flags, count, then that many ACE
		/// entries. Pos walks the buffer, while Remain stays the full buffer length on every read
		/// call.
		/// </summary>
		internal static void ReadACL(TElSftpFileAttributes Attrs, byte[] AACL)
		{
            int I;
            int ACECount;
            int IACE;
            int Pos = 0;
			int Remain;
			// A null buffer gives Remain 0, and the reads below still run with that length.
			if (AACL != null)
			{
				Remain = AACL.Length;
			}
			else
			{
				Remain = 0;
			}
			uint ACLFlags = SBSSHUtils.__Global.ReadLength(AACL, Pos, Remain);
			Pos += 4;
			Attrs.ACLFlags = ACLFlags;
			// The count read from the buffer drives the loop; a count of 0 adds no ACEs.
			ACECount = (int)(SBSSHUtils.__Global.ReadLength(AACL, Pos, Remain));
			Pos += 4;
			for (I = 0; I <= ACECount - 1; I++)
			{
				// Each entry is added through AddACE; nothing here clears entries already held by
				// Attrs.
				IACE = Attrs.AddACE();
				Attrs.get_ACEs(IACE).ACEType = (int)(SBSSHUtils.__Global.ReadLength(AACL, Pos, Remain));
				Pos += 4;
				Attrs.get_ACEs(IACE).ACEFlags = (int)(SBSSHUtils.__Global.ReadLength(AACL, Pos, Remain));
				Pos += 4;
				Attrs.get_ACEs(IACE).ACEMask = (int)(SBSSHUtils.__Global.ReadLength(AACL, Pos, Remain));
				Pos += 4;
				Attrs.get_ACEs(IACE).Who = SBSSHUtils.__Global.ReadBuffer(AACL, Pos, Remain);
				// Who is stepped over as a 4-byte length plus its bytes, and a null Who moves Pos
				// by 4 only; a 5-byte Who advances Pos by 9.
				Pos = Pos + 4 + (Attrs.get_ACEs(IACE).Who != null ? Attrs.get_ACEs(IACE).Who.Length : 0);
			}
		}
		/// <summary>
		/// The low three bits pick the disposition: 0 gives fmCreate, 1 gives fmCreate |
		/// fmTruncate, 3 gives fmOpenOrCreate, 4 gives fmTruncate, and 2 or any of 5 to 7 add
		/// nothing. fmRead and fmWrite are never produced here, and the lock bits 64 to 512 are
		/// left to UInt32ToFileOpenAccess.
		/// </summary>
		internal static int UInt32ToFileOpenModes(uint Value)
		{
			int result = 0;
			if ((Value & 7U) == 0U)
			{
				result |= 8;
			}
			if ((Value & 7U) == 1U)
			{
				result = result | 8 | 16;
			}
			if ((Value & 7U) == 3U)
			{
				result |= 128;
			}
			if ((Value & 7U) == 4U)
			{
				result |= 16;
			}
			// Access flags map one by one: APPEND_DATA 8 to fmAppend, APPEND_DATA_ATOMIC 16 to
			// fmAppendAtomic, TEXT_MODE 32 to fmText, NOFOLLOW 1024 to fmNoFollow and
			// DELETE_ON_CLOSE 2048 to fmDeleteOnClose.
			if ((Value & 8U) != 0U)
			{
				result |= 4;
			}
			if ((Value & 16U) != 0U)
			{
				result |= 256;
			}
			if ((Value & 32U) != 0U)
			{
				result |= 64;
			}
			if ((Value & 1024U) != 0U)
			{
				result |= 512;
			}
			if ((Value & 2048U) != 0U)
			{
				result |= 1024;
			}
			return result;
		}
		/// <summary>
		/// Chooses one disposition, with fmOpenOrCreate taking priority over fmCreate, then ORs in
		/// the access flags; fmRead, fmWrite and fmExcl do not affect the result.
		/// </summary>
		internal static uint FileOpenModesToUInt32(int Value)
		{
			uint result;
			// Example: fmOpenOrCreate | fmTruncate (144) gives 1, which UInt32ToFileOpenModes
			// reads back as fmCreate | fmTruncate.
			if ((128 & Value) == 128)
			{
				if ((16 & Value) == 16)
				{
					result = 1U;
				}
				else
				{
					result = 3U;
				}
			}
			else
			if ((8 & Value) == 8)
			{
				if ((16 & Value) == 16)
				{
					result = 1U;
				}
				else
				{
					result = 0U;
				}
			}
			else
			if ((16 & Value) == 16)
			{
				result = 4U;
			}
			else
			{
				result = 2U;
			}
			if ((4 & Value) == 4)
			{
				result |= 8U;
			}
			if ((256 & Value) == 256)
			{
				result |= 16U;
			}
			if ((512 & Value) == 512)
			{
				result |= 1024U;
			}
			if ((1024 & Value) == 1024)
			{
				result |= 2048U;
			}
			if ((64 & Value) == 64)
			{
				result |= 32U;
			}
			return result;
		}
		/// <summary>
		/// One packet bit can set two sa bits: UIDGID (2) sets saUID | saGID (24), and OWNERGROUP
		/// (128) sets saOwner | saGroup (6).
		/// </summary>
		internal static int UInt32ToAttributes(uint Value)
		{
			int result = 0;
			if ((Value & 1U) != 0U)
			{
				result |= 1;
			}
			if ((Value & 2U) != 0U)
			{
				result = result | 8 | 16;
			}
			if ((Value & 4U) != 0U)
			{
				result |= 32;
			}
			if ((Value & 8U) != 0U)
			{
				result |= 64;
			}
			if ((Value & 16U) != 0U)
			{
				result |= 256;
			}
			if ((Value & 32U) != 0U)
			{
				result |= 128;
			}
			if ((Value & 64U) != 0U)
			{
				result |= 2048;
			}
			if ((Value & 128U) != 0U)
			{
				result = result | 2 | 4;
			}
			if ((Value & 256U) != 0U)
			{
				result |= 512;
			}
			if ((Value & 512U) != 0U)
			{
				result |= 1024;
			}
			// SSH_FILEXFER_ATTR_UNTRANSLATED_NAME has the value 16384, the same as saASize, so
			// ALLOCATION_SIZE (1024) comes out as saASize.
			if ((Value & 1024U) != 0U)
			{
				result |= SSH_FILEXFER_ATTR_UNTRANSLATED_NAME;
			}
			if ((Value & 2048U) != 0U)
			{
				result |= 32768;
			}
			if ((Value & 4096U) != 0U)
			{
				result |= 65536;
			}
			if ((Value & 8192U) != 0U)
			{
				result |= 131072;
			}
			if ((Value & 16384U) != 0U)
			{
				result |= 262144;
			}
			// Likewise SSH_FILEXFER_ATTR_LINK_COUNT is 8192, equal to saCATime, and
			// SSH_FILEXFER_ATTR_MIME_TYPE is 4096, equal to saExtended, for the CTIME and EXTENDED
			// bits.
			if ((Value & 32768U) != 0U)
			{
				result |= SSH_FILEXFER_ATTR_LINK_COUNT;
			}
			if ((Value & SSH_FILEXFER_ATTR_EXTENDED) != 0U)
			{
				result |= SSH_FILEXFER_ATTR_MIME_TYPE;
			}
			return result;
		}
		/// <summary>
		/// Either saUID or saGID alone sets UIDGID, and either saOwner or saGroup alone sets
		/// OWNERGROUP; saUID (8) gives 2, which UInt32ToAttributes turns back into 24.
		/// </summary>
		internal static uint AttributesToUInt32(int Value)
		{
			uint result = 0U;
			if ((1 & Value) != 0)
			{
				result |= 1U;
			}
			if ((24 & Value) != 0)
			{
				result |= 2U;
			}
			if ((32 & Value) != 0)
			{
				result |= 4U;
			}
			if ((64 & Value) != 0)
			{
				result |= 8U;
			}
			if ((256 & Value) != 0)
			{
				result |= 16U;
			}
			if ((128 & Value) != 0)
			{
				result |= 32U;
			}
			if ((2048 & Value) != 0)
			{
				result |= 64U;
			}
			if ((6 & Value) != 0)
			{
				result |= 128U;
			}
			if ((512 & Value) != 0)
			{
				result |= 256U;
			}
			if ((1024 & Value) != 0)
			{
				result |= 512U;
			}
			if ((SSH_FILEXFER_ATTR_UNTRANSLATED_NAME & Value) != 0)
			{
				result |= 1024U;
			}
			if ((32768 & Value) != 0)
			{
				result |= 2048U;
			}
			if ((65536 & Value) != 0)
			{
				result |= 4096U;
			}
			if ((131072 & Value) != 0)
			{
				result |= 8192U;
			}
			if ((262144 & Value) != 0)
			{
				result |= 16384U;
			}
			if ((SSH_FILEXFER_ATTR_LINK_COUNT & Value) != 0)
			{
				result |= 32768U;
			}
			// saExtended (4096, tested through SSH_FILEXFER_ATTR_MIME_TYPE) becomes the top bit
			// 2147483648, which is why the result is uint.
			if ((SSH_FILEXFER_ATTR_MIME_TYPE & Value) != 0)
			{
				result |= SSH_FILEXFER_ATTR_EXTENDED;
			}
			return result;
		}
		/// <summary>
		/// Rename bits have the same values on both sides; only bits 1, 2 and 4 are carried over.
		/// </summary>
		internal static uint RenameFlagsToUInt32(int Value)
		{
			uint result = 0U;
			if ((1 & Value) != 0)
			{
				result |= 1U;
			}
			if ((2 & Value) != 0)
			{
				result |= 2U;
			}
			if ((4 & Value) != 0)
			{
				result |= 4U;
			}
			return result;
		}
		/// <summary>
		/// Builds an OLE Automation day count: 25569.0 days is the OLE Automation date of the Unix
		/// epoch, and 86400 seconds or 86400000000000 nanoseconds make one day.
		/// </summary>
		internal static DateTime EncodeSFTPTime(long Seconds, uint NSeconds)
		{
			DateTime result;
			// Nanoseconds of a full second or more are wrapped, not carried: 1500000000 becomes
			// 500000000 and the extra second is dropped.
			NSeconds %= 1000000000U;
			// Example: Seconds 86400 and NSeconds 0 give 1 + 25569 = 25570.0 days; the divisions
			// are in double, so fractions of a day are kept.
			result = SBUtils.__Global.DateTimeFromOADate(Seconds / 86400.0 + 25569.0 + NSeconds / 86400000000000.0);
			return result;
		}
		/// <summary>
		/// Inverse of EncodeSFTPTime. Seconds is the whole second below the time, and NSeconds
		/// is the sub-second part in 0..999999999.
		/// </summary>
		internal static void DecodeSFTPTime(DateTime Value, ref long Seconds, ref uint NSeconds)
		{
			int NS;
			// The day count is scaled to nanoseconds and reduced modulo 10^9 to leave the
			// sub-second part; the whole-day offset 25569 adds a multiple of 10^9 and so does not
			// change the remainder.
			NS = (int)((long)Math.Round(SBUtils.__Global.DateTimeToOADate(Value) * 1000000000 * 86400.0) % 1000000000);
			// Before the offset date the product is negative and the C# remainder keeps the sign
			// of the dividend, so 10^9 is added to bring NS into 0..999999999.
			if (NS < 0)
			{
				NS = NS + 1000000000;
			}
			NSeconds = (uint)(NS);
			// Whole seconds are the offset-removed second count minus the fraction, rounded; OA
			// date 25570.5 gives 1.5 * 86400 = 129600 with NS 0, so Seconds is 129600.
			Seconds = (long)Math.Round(((SBUtils.__Global.DateTimeToOADate(Value) - 25569.0) * 86400.0) - NS / 1000000000.0);
		}
		/// <summary>
		/// Bytes 0 to 3 map to the four hints in order, matching SSH_FILEXFER_ATTR_KNOWN_TEXT
		/// through SSH_FILEXFER_ATTR_GUESSED_BINARY; any larger byte falls back to thGuessedBinary.
		/// </summary>
		internal static TSBSftpTextHint ByteToTextHint(byte Value)
		{
			TSBSftpTextHint result;
			switch (Value)
			{
				case 0:
					{
						result = TSBSftpTextHint.thKnownText;
						break;
					}
				case 1:
					{
						result = TSBSftpTextHint.thGuessedText;
						break;
					}
				case 2:
					{
						result = TSBSftpTextHint.thKnownBinary;
						break;
					}
				case 3:
					{
						result = TSBSftpTextHint.thGuessedBinary;
						break;
					}
				default:
					{
						result = TSBSftpTextHint.thGuessedBinary;
						break;
					}
			}
			return result;
		}
		/// <summary>
		/// Inverse of ByteToTextHint; any value outside the four listed members also yields 3, and
		/// bytes 0 to 3 survive a round trip through both methods.
		/// </summary>
		internal static byte TextHintToByte(TSBSftpTextHint Value)
		{
			byte result;
			switch (Value)
			{
				case TSBSftpTextHint.thKnownText:
					{
						result = 0;
						break;
					}
				case TSBSftpTextHint.thGuessedText:
					{
						result = 1;
						break;
					}
				case TSBSftpTextHint.thKnownBinary:
					{
						result = 2;
						break;
					}
				case TSBSftpTextHint.thGuessedBinary:
					{
						result = 3;
						break;
					}
				default:
					{
						result = 3;
						break;
					}
			}
			return result;
		}

    }
}
