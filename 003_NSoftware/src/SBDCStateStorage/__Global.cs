/*
 * Defines error codes and message texts for the state storage. The codes are offsets from one
 * facility base, and several texts take a {0} detail.
 */
namespace SBDCStateStorage
{
	public static class __Global 	{
		/// <summary>
		/// Every code is this base plus an offset from 1 to 9. For example,
		/// SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE = 0x00020040 + 0x0009 = 0x00020049, so
		/// offsets 1 through 9 are already taken.
		/// </summary>
		public const int ERROR_FACILITY_DC_STORAGE = 0x00020040;
		public const int SB_DC_ERROR_STORAGE_FEATURE_NOT_IMPLEMENTED = ERROR_FACILITY_DC_STORAGE + 0x0001;
		public const int SB_DC_ERROR_STORAGE_COULD_NOT_PICK_RANDOM_NAME = ERROR_FACILITY_DC_STORAGE + 0x0002;
		public const int SB_DC_ERROR_STORAGE_COULD_NOT_CREATE_TEMP_STREAM = ERROR_FACILITY_DC_STORAGE + 0x0003;
		public const int SB_DC_ERROR_STORAGE_BAD_TEMP_STREAM = ERROR_FACILITY_DC_STORAGE + 0x0004;
		public const int SB_DC_ERROR_STORAGE_FAILED_TO_RENAME_FILE = ERROR_FACILITY_DC_STORAGE + 0x0005;
		public const int SB_DC_ERROR_STORAGE_FILE_ALREADY_EXISTS = ERROR_FACILITY_DC_STORAGE + 0x0006;
		public const int SB_DC_ERROR_STORAGE_FAILED_TO_DELETE_FILE = ERROR_FACILITY_DC_STORAGE + 0x0007;
		public const int SB_DC_ERROR_STORAGE_FILE_NOT_FOUND = ERROR_FACILITY_DC_STORAGE + 0x0008;
		public const int SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE = ERROR_FACILITY_DC_STORAGE + 0x0009;
		internal const string SFeatureNotImplemented = "Feature is not implemented";
		internal const string SCouldNotPickRandomName = "Could not pick a random name for temporary file";
		internal const string SBadTempStream = "Bad temporary stream object";
		internal const string SFileAlreadyExists = "File already exists";
		internal const string SFileNotFound = "File not found";
		/// <summary>
		/// This text and the three after it hold a {0} slot for the detail, and formatting them
		/// without an argument throws FormatException.
		/// </summary>
		internal const string SCouldNotCreateTempStream = "Could not create a temporary stream: {0}";
		internal const string SFailedToRenameFile = "Failed to rename file: {0}";
		internal const string SFailedToDeleteFile = "Failed to delete file: {0}";
		internal const string SCouldNotOpenStateFile = "Could not open state file: {0}";

	}
}
