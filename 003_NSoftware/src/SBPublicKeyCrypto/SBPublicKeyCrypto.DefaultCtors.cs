using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	// Constructors the class factories (MetaClass.@new) and callers use without a provider:
	// they leave the choice of provider to the default manager, as a null provider does.

	public partial class TElPublicKeyCrypto
	{
		public TElPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}
	}

	public partial class TElRSAPublicKeyCrypto
	{
		public TElRSAPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}
	}

	public partial class TElDSAPublicKeyCrypto
	{
		public TElDSAPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}
	}

	public partial class TElDHPublicKeyCrypto
	{
		public TElDHPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}
	}

	public partial class TElECDHPublicKeyCrypto
	{
		public TElECDHPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// As with the manager overloads, the OID is not kept: every instance is plain ECDH.
		/// </summary>
		public TElECDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}

		public TElECDHPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(CryptoProvider)
		{
		}
	}

	public partial class TElEdDSAPublicKeyCrypto
	{
		public TElEdDSAPublicKeyCrypto() : this((TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// The algorithm is taken by its OID (SB_ALGORITHM_PK_EDDSA means Ed25519).
		/// </summary>
		public TElEdDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			: this(Alg == SBConstants.__Global.SB_ALGORITHM_PK_EDDSA ? (byte[])SBConstants.__Global.SB_OID_EDDSA_ED25519 : SBConstants.__Global.GetOIDByAlgorithm(Alg), Manager, CryptoProvider)
		{
		}
	}

	public partial class TElElGamalKeyMaterial
	{
		public TElElGamalKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}
	}

	public partial class TElSRPKeyMaterial
	{
		public TElSRPKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}
	}
}
