using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	/// <summary>RSA verification (PKCS#1 v1.5 or its raw form) chosen by key type, as SSH names it.</summary>
	public partial class TElRSAPublicKeyCrypto
	{
		public TElRSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType CryptoSystemType, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this(Manager, CryptoProvider)
		{
		}
	}

	/// <summary>DSA by key type, as SSH names it.</summary>
	public partial class TElDSAPublicKeyCrypto
	{
		public TElDSAPublicKeyCrypto(TSBPublicKeyCryptoSystemType CryptoSystemType, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this((byte[])SBConstants.__Global.SB_OID_DSA, Manager, CryptoProvider)
		{
		}
	}
}
