/*
 * Static holder with one shared short field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpVersions
	{
		public static short Value;
	}
}
