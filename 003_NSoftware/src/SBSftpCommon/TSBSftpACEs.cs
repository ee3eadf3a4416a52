/*
 * Static holder with one shared TSBSftpACE array field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpACEs
	{
		public static TSBSftpACE[] Value;
	}
}
