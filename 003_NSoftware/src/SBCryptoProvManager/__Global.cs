using SBCryptoProv;

namespace SBCryptoProvManager
{
	/// <summary>
	/// The process-wide default manager: created on first use with the built-in provider
	/// registered, which makes it the default provider.
	/// </summary>
	public class __Global
	{
		static TElCustomCryptoProviderManager G_DefaultCryptoProviderManager;
		static readonly object G_Lock = new object();

		public static TElCustomCryptoProviderManager DefaultCryptoProviderManager()
		{
			if (G_DefaultCryptoProviderManager == null)
			{
				lock (G_Lock)
				{
					if (G_DefaultCryptoProviderManager == null)
					{
						TElCustomCryptoProviderManager m = new TElCustomCryptoProviderManager();
						m.RegisterCryptoProvider(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
						G_DefaultCryptoProviderManager = m;
					}
				}
			}
			return G_DefaultCryptoProviderManager;
		}
	}

	public class Unit : __Global
	{
	}

	/// <summary>
	/// Manager that callers test for to keep to FIPS-approved choices; it starts with the
	/// built-in provider registered.
	/// </summary>
	public class TElFIPSCompliantCryptoProviderManager : TElCustomCryptoProviderManager
	{
		public override void Init()
		{
			RegisterCryptoProvider(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
		}
	}
}
