/*
 * Forwards to the shared crypto provider manager: one method reads its current default provider,
 * the other passes a provider class through to it.
 */
using SBUtils;


namespace SBCryptoProvDefault
{
	public static class __Global
	{
		public static SBCryptoProv.TElCustomCryptoProvider DefaultCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider result;
			result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			return result;
		}
		
		public static void SetDefaultCryptoProviderType(SBCryptoProv.TElCustomCryptoProvider.MetaClass Value)
		{
			SBCryptoProvManager.__Global.DefaultCryptoProviderManager().SetDefaultCryptoProviderType(Value);
		}
	}
}
