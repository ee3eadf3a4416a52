/*
 * Static holder with one shared TSBSftpRequestInfo field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class PSBSftpRequestInfo
	{
		public static TSBSftpRequestInfo Value;
	}
}
