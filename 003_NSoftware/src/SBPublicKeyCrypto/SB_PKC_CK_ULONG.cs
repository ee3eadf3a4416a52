/*
 * Exposes one mutable static uint, zero until something assigns it.
 */
namespace SBPublicKeyCrypto
{
	internal static class SB_PKC_CK_ULONG
	{
		public static uint Value;
	}
}
