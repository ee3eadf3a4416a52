// Moved out of TPSSimpleFTPS.cs: these two enums repeat those of ElSimpleFTPS.cs (same members, same order),
// which are built; this copy stays out (LeftOut group).
namespace SBSimpleFTPS
{	
	/// <summary>
	/// A chunk starts as prepared and ends as either succeeded or failed.
	/// </summary>
	public enum TSBFTPSTransferChunkState
	{
		tcsPrepared,
		tcsActive,
		tcsSucceeded,
		tcsFailed
	}

	/// <summary>
	/// Same order as TSBSftpFileOperation, so the numeric values of the two enums match.
	/// </summary>
	public enum TSBFtpFileOperation
	{
		ffoDownloadFile,
		ffoUploadFile,
		ffoDeleteFile,
		ffoMakeDir
	}
}
