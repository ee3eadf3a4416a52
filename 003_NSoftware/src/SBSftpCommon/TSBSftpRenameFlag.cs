/*
 * Static holder with one shared int field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpRenameFlag
	{
		public static int Value;
	}
}
