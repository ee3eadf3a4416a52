/*
 * Exposes an elliptic-curve key with GOST R 34.10 parameter sets as key material, handing every
 * real operation (generation, import and export of public and secret parts, comparison, property
 * access) to the provider key object FCryptoKey. Constructors either have the provider create a
 * fresh key or adopt an existing key along with its provider. Parameter sets move between the key
 * and an algorithm identifier through LoadParameters and SaveParameters. Clone builds a new
 * instance and then copies this key into it through Assign. A nested MetaClass singleton lets
 * callers create instances from the type alone.
 */
using System;
using SBCustomCertStorage;
using SBCryptoProv;
using SBCustomCrypto;
using SBPKCS11;
using SBRSA;
using SBBlowfish;
using SBCipher;
using SBHMAC;
using SBMD;
using SBPublicKeyCrypto;
using SBSHA;
using SBUtils;
using SBAlgorithmIdentifier;
using SBTypes;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElGOST2001KeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Generate calls this with 0, and the Bits value is forwarded unchanged to the provider
		/// key.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			{
				SBTypes.TSBProgressFunc progressFunc;
				// A progress callback is passed only when a background worker thread is running; a
				// synchronous call gets none.
				if (FWorkingThread == null)
					progressFunc = null;
				else
					progressFunc = new SBTypes.TSBProgressFunc((FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler);
				FCryptoKey.Generate(Bits, null, progressFunc, (object)null);
			}
		}

		protected internal override int GetBits()
		{
			int result = FCryptoKey.Bits;
			return result;
		}

		protected internal override bool GetValid()
		{
			bool result = FCryptoKey.IsValid;
			return result;
		}

		protected internal byte[] GetQ()
		{
			// Q and D pass an empty array as the second argument to GetKeyProp, while the three
			// parameter-set getters pass null.
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBUtils.__Global.EmptyArray());
			return result;
		}

		protected internal void SetQ(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Value);
		}

		protected internal byte[] GetD()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBUtils.__Global.EmptyArray());
			return result;
		}

		protected internal void SetD(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Value);
		}

		protected internal byte[] GetParamSet()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			return result;
		}

		protected internal void SetParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, Value);
		}

		protected internal byte[] GetDigestParamSet()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			return result;
		}

		protected internal void SetDigestParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, Value);
		}

		protected internal byte[] GetEncryptionParamSet()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			return result;
		}

		protected internal void SetEncryptionParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, Value);
		}

		public TElGOST2001KeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// Reset runs before the key is created, and FProvider, filled in by the base constructor,
		/// must be non-null by this point.
		/// </summary>
		public TElGOST2001KeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov)
		{
			this.Reset();
			FCryptoKey = FProvider.CreateKey(29706, 0, (SBCryptoProv.TElCPParameters)null);
		}

		public TElGOST2001KeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			this.Reset();
			FCryptoKey = FProvider.CreateKey(29706, 0, (SBCryptoProv.TElCPParameters)null);
		}

		/// <summary>
		/// The given key is adopted as it is, not recreated. When Prov is null, the key's own
		/// provider is used, so Key must then be non-null.
		/// </summary>
		public TElGOST2001KeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			this.Reset();
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}

			FCryptoKey = Key;
			FProvider = Prov;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Only another instance of this type is accepted. The current key is released and then
		/// replaced by a clone made by the source key's own provider.
		/// </summary>
		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElGOST2001KeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElGOST2001KeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElGOST2001KeyMaterial).FCryptoKey);
		}

		public virtual void Generate()
		{
			this.InternalGenerate(0);
		}

		/// <summary>
		/// A combined GOST 34.11-with-34.10 identifier is accepted but changes nothing. A plain
		/// GOST 34.10 identifier overwrites all three parameter sets, and any other identifier
		/// throws.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier)
				return;
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
			{
				this.ParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet;
				this.DigestParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet;
				this.EncryptionParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Writes all three parameter sets from the key into the identifier, and throws for any
		/// other identifier type.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
			{
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = this.ParamSet;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet = this.DigestParamSet;
				(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet = this.EncryptionParamSet;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Load and save calls pass buffer, offset and size straight to the provider key with no
		/// checks of their own.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}

		/// <summary>
		/// Buffer and Size are forwarded by ref, so whatever the provider key writes to them
		/// reaches the caller.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, null);
		}

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// The new instance first creates its own key through FProvider; Assign then releases that
		/// key and replaces it with a clone of this one.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial result = new TElGOST2001KeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// The source type is not checked here, unlike in Matches; PublicOnly is forwarded to the
		/// provider key's comparison.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			bool result = FCryptoKey.Equals(Source.CryptoKey, PublicOnly, null);
			return result;
		}

		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			bool result;
			// A source of any other type yields false without consulting the provider.
			if (Source is TElGOST2001KeyMaterial)
				result = this.CryptoKey.Matches(Source.CryptoKey, null);
			else
				result = false;
			return result;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		/// <summary>
		/// Sets the store format to raw; every constructor calls this first.
		/// </summary>
		protected internal void Reset()
		{
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Q and D read and write the key's EC_Q and EC_D properties directly on the provider key,
		/// with nothing cached here.
		/// </summary>
		public byte[] Q
		{
			get {
				byte[] result = GetQ();
				return result;
			}
			set { SetQ(value); }
		}

		public byte[] D
		{
			get {
				byte[] result = GetD();
				return result;
			}
			set { SetD(value); }
		}

		/// <summary>
		/// The parameter sets live on the provider key, so values set here or by LoadParameters are
		/// the ones SaveParameters writes back out.
		/// </summary>
		public byte[] ParamSet
		{
			get {
				byte[] result = GetParamSet();
				return result;
			}
			set { SetParamSet(value); }
		}

		public byte[] DigestParamSet
		{
			get {
				byte[] result = GetDigestParamSet();
				return result;
			}
			set { SetDigestParamSet(value); }
		}

		public byte[] EncryptionParamSet
		{
			get {
				byte[] result = GetEncryptionParamSet();
				return result;
			}
			set { SetEncryptionParamSet(value); }
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElGOST2001KeyMaterial.MetaClass.Instance;
		}

		public class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static readonly TElGOST2001KeyMaterial.MetaClass Instance;

			/// <summary>
			/// The static constructor creates the single Instance, and the protected constructor
			/// keeps other code from making more.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElGOST2001KeyMaterial.MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElGOST2001KeyMaterial);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST2001KeyMaterial(Prov);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST2001KeyMaterial(Manager, Prov);
			}

			public object @new(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST2001KeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElGOST2001KeyMaterial();
			}
		} /* Class MetaClass */
	} /* Class TElGOST2001KeyMaterial */
} /* Namespace SBPublicKeyCrypto */
