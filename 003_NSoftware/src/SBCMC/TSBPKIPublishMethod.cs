/*
 * Declares a shared static integer value with no behavior of its own.
 */
using SBUtils;
namespace SBCMC
{
	using SBBaseClasses;
	internal static class TSBPKIPublishMethod
	{
		public static int Value;
	}
}
