using System;
using SBTypes;
using System.Runtime.CompilerServices;

namespace SBHashFunction
{
	public class TElHMACKeyMaterial : SBCustomCrypto.TElKeyMaterial
	{
		internal SBCryptoProv.TElCustomCryptoKey FKey;
		internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		internal bool FNonceOverridden;


		internal byte[] GetKey()
		{
			byte[] Result;
			// This returns whatever array the key object exposes as Value.
			Result = FKey.Value;
			return Result;
		}

		internal void SetKey(byte[] Value)
		{
			// The array is cloned before being handed to the key, so later changes to the caller's
			// buffer do not alter the stored key.
			FKey.Value = SBUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetNonce()
		{
			byte[] Result;
			Result = FKey.IV;
			return Result;
		}

		internal void SetNonce(byte[] Value)
		{
			// The nonce is cloned for the same reason as the key, and it is stored as the key's
			// IV.
			FKey.IV = SBUtils.__Global.CloneArray(Value);
		}

		internal SBCryptoProv.TElCustomCryptoProvider GetCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result;
			Result = FCryptoProvider;
			return Result;
		}

		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{

			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(11, 29448, 0, null, null);
			FKey = Prov.CreateKey(29448, 0, (SBCryptoProv.TElCPParameters) null);
			FCryptoProvider = Prov;
			FNonceOverridden = false;
		}

		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{
			// When only a key is passed, its own provider is used, so a null Key throws here
			// rather than later.
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FCryptoProvider = Prov;
			FNonceOverridden = false;
		}

		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			if (Prov == null)
			{
				// The provider argument takes priority; the manager is consulted only when no
				// provider is given, and the default manager is used only when both are null.
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.GetSuitableProvider(11, 29448, 0, null, null);
			}
			FKey = Prov.CreateKey(29448, 0, (SBCryptoProv.TElCPParameters) null);
			FCryptoProvider = Prov;
			// This can still be null when a provider was passed in, because the manager is then
			// never looked up.
			FCryptoProviderManager = Manager;
			FNonceOverridden = false;
		}

		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			// The manager is stored as given and is never used to pick a provider here; a null
			// Prov always falls back to the key's own provider.
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FCryptoProvider = Prov;
			FCryptoProviderManager = Manager;
			FNonceOverridden = false;
		}

		public override void Destroy()
		{
			// The key is released through the provider that owns the key, not through
			// FCryptoProvider, since a provider passed to the constructor may differ from the
			// key's own.
			base.Destroy();
			if (FKey != null)
				FKey.CryptoProvider.ReleaseKey(ref FKey);
			FKey = null;
			FCryptoProvider = null;
			FCryptoProviderManager = null;
		}

		public byte[] Key
		{
			get	
					{
						TElHMACKeyMaterial tempThis;
						
						tempThis = ((TElHMACKeyMaterial)this);
						return tempThis.GetKey() ;
					}
			set	
					{
						TElHMACKeyMaterial tempThis;
						
						tempThis = ((TElHMACKeyMaterial)this);
						tempThis.SetKey(value);
					}
		}


		public byte[] Nonce
					{
						get	
						{
							TElHMACKeyMaterial tempThis;
							
							tempThis = ((TElHMACKeyMaterial)this);
							return tempThis.GetNonce() ;
						}
						set	
						{
							TElHMACKeyMaterial tempThis;
							
							tempThis = ((TElHMACKeyMaterial)this);
							tempThis.SetNonce(value) ;
						}
					}

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get	
						{
							TElHMACKeyMaterial tempThis;
							tempThis = ((TElHMACKeyMaterial)this);
							return tempThis.GetCryptoProvider() ;
						}
		}
	}
}
