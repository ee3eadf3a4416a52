/*
 * Holds a single message text that is visible only within this assembly.
 */
namespace SBCustomCrypto
{
	public static class __Global 	{
		internal const string SNotImplemented = "Not implemented";

	}
}
