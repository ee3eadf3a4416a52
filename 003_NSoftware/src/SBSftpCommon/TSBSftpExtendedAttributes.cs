/*
 * Static holder with one shared TSBSftpExtendedAttribute array, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpExtendedAttributes
	{
		public static SBSftpCommon.TSBSftpExtendedAttribute[] Value;
	}
}
