/*
 * Static holder with one shared TSBSftpDataRequestInfo field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class PSBSftpDataRequestInfo
	{
		public static TSBSftpDataRequestInfo Value;
	}
}
