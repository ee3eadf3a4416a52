/*
 * Declares file tag delete, read and write events. Each reports its outcome through a ref
 * ResultCode, and the read event also returns TagValue by ref.
 */
using SBCustomFSAdapter;

namespace SBDiskFSAdapter
{
	public delegate void TElVFSDeleteFileTagEvent(object Sender, string Path, string TagName, ref int ResultCode);
	public delegate void TElVFSReadFileTagEvent(object Sender, string Path, string TagName, ref string TagValue, ref int ResultCode);
	public delegate void TElVFSWriteFileTagEvent(object Sender, string Path, string TagName, string TagValue, ref int ResultCode);
}
