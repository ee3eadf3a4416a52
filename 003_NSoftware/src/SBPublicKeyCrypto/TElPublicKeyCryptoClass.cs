/*
 * Holds one shared static MetaClass reference, null until assigned.
 */
namespace SBPublicKeyCrypto
{
	internal static class TElPublicKeyCryptoClass
	{
		public static TElPublicKeyCrypto.MetaClass Value;
	}
}
