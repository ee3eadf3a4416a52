/*
 * Holds three provider settings whose defaults come from the virtual Init. Assign copies them from
 * another options object, and derived option classes extend both methods.
 */
namespace SBCryptoProv
{
	using SBBlockCipher;
	using SBHashFunction;
	using SBPublicKeyCrypto;
	using SBASN1Tree;
	using SBConstants;
	using SBTypes;
	using SBUtils;
	using SBStrUtils;

	using System.Collections;

	using ListEnumerator = System.Collections.IEnumerator;

	public class TElCustomCryptoProviderOptions
	{
		protected internal int FMaxPublicKeySize;
		protected internal bool FStoreKeys;
		protected internal bool FAutoGenerateKeyIDs;

		protected internal virtual void Init()
		{
			FMaxPublicKeySize = 8192;
			FStoreKeys = false;
			FAutoGenerateKeyIDs = true;
		}

		public TElCustomCryptoProviderOptions()
		{
			// Because Init is virtual, a derived override runs here, before the derived
			// constructor body.
			Init();
		}

		public virtual void Assign(TElCustomCryptoProviderOptions Options)
		{
			FMaxPublicKeySize = Options.FMaxPublicKeySize;
			FStoreKeys = Options.FStoreKeys;
			FAutoGenerateKeyIDs = Options.FAutoGenerateKeyIDs;
		}

		public int MaxPublicKeySize
		{
			get { return FMaxPublicKeySize; }
			set { FMaxPublicKeySize = value; }
		}

		public bool StoreKeys
		{
			get { return FStoreKeys; }
			set { FStoreKeys = value; }
		}

		public bool AutoGenerateKeyIDs
		{
			get { return FAutoGenerateKeyIDs; }
			set { FAutoGenerateKeyIDs = value; }
		}

	}

}
