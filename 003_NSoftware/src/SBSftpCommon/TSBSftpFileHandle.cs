/*
 * Static holder with one shared byte array field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpFileHandle
	{
		public static byte[] Value;
	}
}
