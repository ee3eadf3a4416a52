/*
 * Shared constants for the tar code: error message texts, the header magic string and fixed sizes.
 */
using SBUtils;
using SBStrUtils;
	
namespace SBTarUtils 
{
	public partial class __Global
	{
		/// <summary>
		/// Error message texts, one for each failure condition; each name describes its text.
		/// </summary>
		public const string
			SInvalidClassOwner = "Invalid class owner",
			SInternalError = "Internal error",
			SInvalidHeaderSize = "Invalid size of tar header",
			SInvalidHeader = "Invalid tar header",
			SInvalidCheckSum = "Invalid tar checksum",
			SInvalidUStarSize = "Invalid size of UStar",
			SInvalidParameter = "Invalid parameter",
			SInvalidFileData = "Invalid file data",
			SInvalidFileDataOffset = "Invalid file data position",
			SInvalidPath = "Invalid path",
			SInvalidMethodSequence = "Invalid method sequence",
			SArchiveNotOpened = "Archive is not opened",
			SArchiveNotAssign = "For the new archive must be specified file or stream",
			SFileAlreadyExists = "File already exists",
			SDirectoryAlreadyExists = "Directory already exists",
			SCannotCreateFile = "Cannot create file",
			SInvalidActionRequested = "Invalid action requested",
			SNoOutputStream = "No output stream",
			SCRCMismatch = "CRC mismatch",
			SParentIsNotDirectory = "Parent is not a directory",
			SFileAlreadyInArchive = "File is already in archive",
			SErrorWriteStream = "Error write to stream",
			SNoInputForCompression = "No input for compression",
			SErrorCreateTarFile = "TAR file can't be created",
			SErrorCreateFile = "File can't be created",
			SErrorOpenFile = "TAR file can't be open",
			SErrorIndexFile = "Out of TAR library index",
			SErrorRepos = "Out of TAR",
			SErrorCorrupted = "Corrupted data",
			SErrorRead = "Error while reading file",
			SErrorWrite = "Error while writing file",
			SErrorAttr = "Error while setting file attributes";

		/// <summary>
		/// Magic field text: "ustar" followed by two spaces and a NUL, eight characters in all.
		/// </summary>
		public const string TarMagic = "ustar  \0";

		/// <summary>
		/// HeaderSize is the 512-byte tar header block, and TAR_BUFFER_SIZE equals 20 such blocks.
		/// </summary>
		public const int
			HeaderSize = 512,
			BaseSize = 257,
			UStarSize = 243,
			TAR_BUFFER_SIZE = 10240;
	}
}
