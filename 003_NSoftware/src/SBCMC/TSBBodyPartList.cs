/*
 * Declares a shared static integer array with no behavior of its own.
 */
using SBUtils;
namespace SBCMC
{
	using SBBaseClasses;
	internal static class TSBBodyPartList
	{
		public static int[] Items;
	}
}
