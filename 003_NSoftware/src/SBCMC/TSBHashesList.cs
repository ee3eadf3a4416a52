/*
 * Declares a shared static array of byte arrays, with no logic.
 */
using SBUtils;
namespace SBCMC
{
	using SBBaseClasses;
	internal static class TSBHashesList
	{
		public static byte[][] Items;
	}
}
