/*
 * Enumerates file seek origins, share modes and file types for file system adapters.
 */
namespace SBCustomFSAdapter
{
	public enum TSBFileSeekOrigin
	{
		sfsoBegin,
		sfsoCurrent,
		sfsoEnd
	}

	public enum TSBFileShareMode
	{
		ssmExclusive,
		ssmDenyRead,
		ssmDenyWrite,
		ssmNone
	}

	public enum TSBFileType
	{
		sftUnknown,
		sftFile,
		sftDirectory,
		sftSymLink
	}
}
