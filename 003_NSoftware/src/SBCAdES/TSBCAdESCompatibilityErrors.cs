/*
 * Holds one shared static int field and nothing else.
 */
namespace SBCAdES
{
	internal static class TSBCAdESCompatibilityErrors
	{
		public static int Value;
	}
}
