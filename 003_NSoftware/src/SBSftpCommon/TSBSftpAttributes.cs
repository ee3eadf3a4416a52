/*
 * Static holder with one shared int field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpAttributes
	{
		public static int Value;
	}
}
