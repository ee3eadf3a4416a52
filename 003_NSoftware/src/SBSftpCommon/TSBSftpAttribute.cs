/*
 * Static holder with one shared int field, Value, and no logic.
 */
using SBUtils;
using SBSftpCommon;

namespace SBSftpCommon
{
	static class TSBSftpAttribute
	{
		public static int Value;
	}
}
