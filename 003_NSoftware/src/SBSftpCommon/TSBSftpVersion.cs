/*
 * Static holder with one shared short field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpVersion
	{
		public static short Value;
	}
}
