/*
 * Holds one shared static int and has no logic around it.
 */
namespace SBCAdES
{
	internal static class TSBCAdESCompatibilityError
	{
		public static int Value;
	}
}
