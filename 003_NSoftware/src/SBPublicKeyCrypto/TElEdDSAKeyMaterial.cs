/*
 * Wraps a provider-held EdDSA key so it can be used as generic public-key material. Key data lives
 * in FCryptoKey, which the constructors create or receive, and every load, save, generate, clear
 * and compare call is handed to that key. The only state kept on this object is the EdDSA variant.
 * The variant picks the default key size and is copied to and from algorithm identifiers. The
 * nested MetaClass lets callers build instances by type without naming the constructors.
 */
using System;

using System.Numerics;
using SBUtils;
using SBConstants;
using SBSHA2;
using SBStrUtils;
using SBECC;
using SBECCUtils;
using SBASN1Tree;
using SBASN1;
using SBX509;
using SBMD;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBMath;
using SBTypes;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethodsAttribute(true)]
	public partial class TElEdDSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// The share is not cached here; each read fetches the property from the provider key, so
		/// it always reflects the key's current contents.
		/// </summary>
		protected internal byte[] GetPublicShare()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
			return Result;
		}

		/// <summary>
		/// While FBusy is set, the write is dropped without any error, so a caller setting the
		/// share during that time sees no change.
		/// </summary>
		protected internal void SetPublicShare(byte[] Value)
		{
			if (FBusy)
			{
				return;
			}
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, Value);
		}

		protected internal byte[] GetSecretShare()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
			return Result;
		}

		protected internal void SetSecretShare(byte[] Value)
		{
			if (FBusy)
			{
				return;
			}
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, Value);
		}

		/// <summary>
		/// Ed25519 after every constructor. InternalGenerate reads it to choose a size, and
		/// LoadParameters/SaveParameters move it to and from an identifier.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant FVariant;

		/// <summary>
		/// A size of 0 means the size is taken from the variant. Ed25519 or Ed25519ph gives 256 and
		/// Ed448 or Ed448ph gives 456. A nonzero Bits is passed through unchanged, and so is 0 for
		/// any variant outside these four.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			if (Bits == 0)
			{
				switch (FVariant)
				{
					case SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519:
					case SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph:
						Bits = 256;
						break;
					case SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448:
					case SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph:
						Bits = 456;
						break;
				}
			}
			FCryptoKey.Generate(Bits, null, null, null);
		}

		protected internal override bool GetValid()
		{
			bool Result;
			Result = FCryptoKey.IsValid;
			return Result;
		}

		public TElEdDSAKeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// FProvider is set up by the base constructor and then used to create an empty key of this
		/// type.
		/// </summary>
		public TElEdDSAKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
			FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
		}

		public TElEdDSAKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
			FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
		}

		/// <summary>
		/// Stores the passed key object itself rather than creating one. When Prov is null, the
		/// provider falls back to the one that owns the key.
		/// </summary>
		public TElEdDSAKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FCryptoKey = Key;
			FProvider = Prov;
			FVariant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			// The old key is released through the current provider before FProvider is replaced,
			// so it goes back to the provider that issued it. The new key is cloned by the source
			// key's own provider, so the two instances do not share one key object.
			FProvider.ReleaseKey( ref FCryptoKey);
			FCryptoKey = (Source as TElEdDSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElEdDSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElEdDSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElEdDSAKeyMaterial).FProviderManager;
			FVariant = (Source as TElEdDSAKeyMaterial).FVariant;
		}

		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
			{
				FVariant = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier).Variant;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier).Variant = FVariant;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref  int Size)
		{
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref  int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// The new instance first builds its own empty key with the same provider; Assign then
		/// releases that key and clones this one's key and variant.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial Result = null;
			Result = new SBPublicKeyCrypto.TElEdDSAKeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Returns false on a type mismatch or when only one side is public. If both sides hold
		/// secrets and PublicOnly is false, the provider's full-key comparison decides. Otherwise
		/// the public shares are compared byte by byte after a length check. A null share counts as
		/// length 0, so two keys without shares compare equal.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			bool Result = false;
			byte[] Buf = null;
			byte[] Buf2 = null;
			SBUtils.__Global.SetLength( ref Buf, 0);
			SBUtils.__Global.SetLength( ref Buf2, 0);
			if (!(Source is TElEdDSAKeyMaterial))
			{
				return Result;
			}
			if (this.CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
			{
				return Result;
			}
			if (this.CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				Result = this.CryptoKey.Equals(Source.CryptoKey, true, null);
				return Result;
			}
			Buf = (Source as TElEdDSAKeyMaterial).PublicShare;
			Buf2 = this.PublicShare;
			Result = ((Buf == null ? 0 : Buf.Length) == (Buf2 == null ? 0 : Buf2.Length));
			Result = Result && SBUtils.__Global.CompareMem( Buf2, 0, Buf, 0,  (Buf2 == null ? 0 : Buf2.Length));
			SBUtils.__Global.ReleaseArrays( ref Buf, ref Buf2);
			return Result;
		}

		/// <summary>
		/// Only another EdDSA material can match; the check is left to the provider key.
		/// </summary>
		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			bool Result = false;
			if (Source is TElEdDSAKeyMaterial)
			{
				Result = this.CryptoKey.Matches(Source.CryptoKey, null);
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public byte[] PublicShare
		{
			get
			{
				return GetPublicShare();
			}
			set
			{
				SetPublicShare(value);
			}
		}
		public byte[] SecretShare
		{
			get
			{
				return GetSecretShare();
			}
			set
			{
				SetSecretShare(value);
			}
		}
		public SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant Variant
		{
			get
			{
				return FVariant;
			}
			set
			{
				FVariant = value;
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElEdDSAKeyMaterial.MetaClass.Instance;
		}

		public class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public readonly static TElEdDSAKeyMaterial.MetaClass Instance;
			static MetaClass()
			{
			Instance = new TElEdDSAKeyMaterial.MetaClass();
			}

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElEdDSAKeyMaterial);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Prov);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Manager, Prov);
			}

			public object @new(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElEdDSAKeyMaterial();
			}
		}
	}
}
