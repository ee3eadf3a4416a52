namespace SBSimpleFTPS
{
	/// <summary>Kind of a listing entry (values as the exported FTPFileTypes).</summary>
	public enum TSBFTPFileEntryType
	{
		fetUnknown = 0,
		fetDirectory = 1,
		fetFile = 2,
		fetSymlink = 3,
		fetSpecial = 4,
		fetCurrentDirectory = 5,
		fetParentDirectory = 6
	}

	/// <summary>Listing format an entry was parsed from (values as the exported FTPFileFormats).</summary>
	public enum TSBFTPFileEntryFormat
	{
		fefUnix = 1,
		fefWindows = 2,
		fefMLSD = 3
	}
}
