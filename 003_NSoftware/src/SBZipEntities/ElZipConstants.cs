/*
 * Holds the shared integer codes and message strings for reading ZIP archives. Unit inherits every
 * constant, so callers can reach them as SBZipEntities.Unit.X. The state codes describe where a
 * reader is in an archive, and the error codes pair with the message strings.
 */
namespace SBZipEntities
{
	public class __Global
	{
        #region Constants
        /// <summary>
        /// Reader states 0 to 9. Each state value is distinct, so it can be compared or switched on
        /// directly.
        /// </summary>
        public const int ZIP_STATE_UNKNOWN = 0;
        public const int ZIP_STATE_CENTRAL_DIRECTORY_SEARCH = 1;
        public const int ZIP_STATE_CENTRAL_DIRECTORY = 2;
        public const int ZIP_STATE_LOCAL_FILE_HEADER = 3;
        public const int ZIP_STATE_FILE_DATA = 4;
        public const int ZIP_STATE_DATA_DESCRIPTOR = 5;
        public const int ZIP_STATE_ZIP64_END_OF_CENTRAL_DIR = 6;
        public const int ZIP_STATE_ARCHIVE_EXTRA_DATA = 7;
        public const int ZIP_STATE_CENTRAL_DIR_SIGNATURE = 8;
        public const int ZIP_STATE_CENTRAL_DIRECTORY_SEEK = 9;

        /// <summary>
        /// Error codes 1 to 5 are listed in the same order as the matching messages
        /// SCDirLocatorCorrupted through SCDirNotFound below.
        /// </summary>
        public const int ZIP_ERROR_CDIR_LOCATOR_CORRUPTED = 1;
        public const int ZIP_ERROR_ZIP64_LOCATOR_CORRUPTED = 2;
        public const int ZIP_ERROR_ZIP64_END_OF_CDIR_CORRUPTED = 3;
        public const int ZIP_ERROR_CENTRAL_HEADER_CORRUPTED = 4;
        public const int ZIP_ERROR_CDIR_NOT_FOUND = 5;

        public const int ZIP_READ_BLOCK_SIZE = 65536; // 64k read block size
        /// <summary>
        /// In the ZIP format, an all-ones 32-bit size or offset field means the real value is
        /// stored in a Zip64 record.
        /// </summary>
        public const uint ZIP64_MARK_32 = 0xFFFFFFFF;
        /// <summary>
        /// The 16-bit counterpart of ZIP64_MARK_32, for 2-byte fields.
        /// </summary>
        public const int ZIP64_MARK_16 = 0xFFFF;

        /// <summary>
        /// These messages are internal, so only code in this assembly can use them as exception
        /// text.
        /// </summary>
        internal const string SInvalidZipPacket = "Invalid ZIP packet";
        internal const string SUnexpectedPacketSignature = "Unexpected packet signature";
        internal const string SOperationNotSupportedInOnePassMode = "Operation not supported in one-pass mode";
        internal const string SExtensionsParsingError = "Extensions parsing error";
        internal const string SCentralDirectoryProcessingFailed = "Central directory processing failed";
        internal const string SCDirLocatorCorrupted = "Central directory locator corrupted or not found";
        internal const string SZip64LocatorCorrupted = "Zip64 end of central directory locator record corrupted or not found";
        internal const string SZip64EndOfCDirCorrupted = "Zip64 end of central directory record corrupted or not found";
        internal const string SCentralHeaderCorrupted = "Central file header corrupted";
        internal const string SCDirNotFound = "Central directory not found";

		#endregion
	}

    public class Unit : __Global {}
}
