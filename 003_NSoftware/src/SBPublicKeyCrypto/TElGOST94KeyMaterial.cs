/*
 * Wraps a provider-held GOST R 34.10-1994 key as generic public-key material. All key values (P,
 * Q, A, Y, X and three parameter sets) are stored as byte-array properties on FCryptoKey, and this
 * class only reads and writes them. Keys reach the object through generation, raw import,
 * component-wise loading or the GOSTKeyValue XML form. LoadFromXML parses the XML and sends the
 * values to LoadPublic or LoadSecret, depending on whether X is present. SaveToXML rebuilds the
 * XML from the property getters. Parameter sets move to and from GOST 34.10 algorithm identifiers,
 * and the nested MetaClass creates instances by type.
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
	public partial class TElGOST94KeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// LoadFromXML depends on this order: parsed value 0 is P, 1 is Q, 2 is A, 3 is Y and 4 is
		/// X.
		/// </summary>
		private static readonly string[] xmlGOST94ParamNames = new string[] { "P", "Q", "A", "Y", "X" };

		/// <summary>
		/// Each constructor calls this first, so a new instance starts in raw store format.
		/// </summary>
		protected internal void Reset()
		{
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}

		/// <summary>
		/// Progress is reported only when generation runs on a working thread, through that
		/// thread's handler; otherwise the provider gets no callback.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			SBTypes.TSBProgressFunc ProgressFunc = null;
			if (FWorkingThread != null)
			{
				ProgressFunc = new SBTypes.TSBProgressFunc((FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler);
			}
			else
			{
				ProgressFunc = null;
			}
			FCryptoKey.Generate(Bits, null, ProgressFunc, null);
		}

		protected internal override bool GetValid()
		{
			bool Result;
			Result = FCryptoKey.IsValid;
			return Result;
		}

		protected internal override int GetBits()
		{
			int Result;
			Result = FCryptoKey.Bits;
			return Result;
		}

		/// <summary>
		/// None of the component getters cache anything. Each reads the matching key property
		/// through GetProp on every call, so a value reflects the latest load or generation.
		/// </summary>
		protected internal byte[] GetP()
		{
			byte[] Result = GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P);
			return Result;
		}

		protected internal byte[] GetQ()
		{
			byte[] Result = GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q);
			return Result;
		}

		protected internal byte[] GetA()
		{
			byte[] Result = GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A);
			return Result;
		}

		protected internal byte[] GetX()
		{
			byte[] Result = GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X);
			return Result;
		}

		/// <summary>
		/// X and Y are written straight to the key. Nothing checks their length or their
		/// consistency with P, Q and A here.
		/// </summary>
		protected internal void SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, Value);
		}

		protected internal byte[] GetY()
		{
			byte[] Result = GetProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y);
			return Result;
		}

		protected internal void SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, Value);
		}

		/// <summary>
		/// This is the shared read path for the component getters. The null argument is passed
		/// through unchanged to the provider call.
		/// </summary>
		protected internal byte[] GetProp(byte[] PropID)
		{
			byte[] Result = FCryptoKey.GetKeyProp(PropID, null);
			return Result;
		}

		/// <summary>
		/// The three parameter-set values are opaque byte arrays kept on the key. LoadParameters
		/// fills them from an identifier and SaveParameters copies them back.
		/// </summary>
		protected internal byte[] GetParamSet()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
			return Result;
		}

		protected internal void SetParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, Value);
		}

		protected internal byte[] GetDigestParamSet()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
			return Result;
		}

		protected internal void SetDigestParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, Value);
		}

		protected internal byte[] GetEncryptionParamSet()
		{
			byte[] Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
			return Result;
		}

		protected internal void SetEncryptionParamSet(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, Value);
		}

		public TElGOST94KeyMaterial() : this((SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// FProvider comes from the base constructor and creates an empty key for this algorithm.
		/// </summary>
		public TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov) : base(Prov)
		{
			Reset();
			FCryptoKey = FProvider.CreateKey(29700, 0, null);
		}

		public TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			Reset();
			FCryptoKey = FProvider.CreateKey(29700, 0, null);
		}

		/// <summary>
		/// Stores the passed key object itself. When Prov is null, the provider is taken from the
		/// key.
		/// </summary>
		public TElGOST94KeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			Reset();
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
		/// The current key is released through the current provider before FProvider is replaced.
		/// The source key's own provider makes the clone, so the two instances do not share a key
		/// object. There is no variant or other field to copy beyond provider, manager and key.
		/// </summary>
		public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source is TElGOST94KeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			FProvider.ReleaseKey( ref FCryptoKey);
			FCryptoKey = (Source as TElGOST94KeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElGOST94KeyMaterial).FCryptoKey);
			FProvider = (Source as TElGOST94KeyMaterial).FProvider;
			FProviderManager = (Source as TElGOST94KeyMaterial).FProviderManager;
		}

		/// <summary>
		/// The fresh instance's own key is replaced by Assign with a clone of this key.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial Result = null;
			Result = new SBPublicKeyCrypto.TElGOST94KeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		/// <summary>
		/// The five components are stored as separate key properties in the order P, Q, A, Y, X.
		/// Each one is the slice of its buffer that starts at its index and runs for its size.
		/// Sizes are not checked against each other here.
		/// </summary>
		public void LoadSecret(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] A, int AIndex, int ASize, byte[] Y, int YIndex, int YSize, byte[] X, int XIndex, int XSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, SBUtils.__Global.CloneArray( P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, SBUtils.__Global.CloneArray( Q, QIndex, QSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, SBUtils.__Global.CloneArray( A, AIndex, ASize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, SBUtils.__Global.CloneArray( Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, SBUtils.__Global.CloneArray( X, XIndex, XSize));
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportPublic(Buffer, Index, Size, null);
		}

		/// <summary>
		/// X is set to an empty array so that no private value from an earlier load stays stored
		/// under X beside the new public values.
		/// </summary>
		public void LoadPublic(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] A, int AIndex, int ASize, byte[] Y, int YIndex, int YSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_P, SBUtils.__Global.CloneArray( P, PIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Q, SBUtils.__Global.CloneArray( Q, QIndex, QSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_A, SBUtils.__Global.CloneArray( A, AIndex, ASize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_Y, SBUtils.__Global.CloneArray( Y, YIndex, YSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X, SBUtils.__Global.EmptyArray());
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
		/// Clear runs before parsing. If the XML is rejected, the object is left without its
		/// previous key values.
		/// </summary>
		public override void LoadFromXML(string Str)
		{
			Clear();
			byte[][] Values = __Global.ParseXmlString(Str, "GOSTKeyValue", xmlGOST94ParamNames);
			// The parser result must have one slot per name in xmlGOST94ParamNames, five in total;
			// anything else is treated as malformed.
			if ((Values == null ? 0 : Values.Length) != 5)
			{
				throw new EElPublicKeyCryptoError("Invalid XML string");
			}
			int PLen = Values[0] == null ? 0 : Values[0].Length;
			int QLen = Values[1] == null ? 0 : Values[1].Length;
			int ALen = Values[2] == null ? 0 : Values[2].Length;
			int YLen = Values[3] == null ? 0 : Values[3].Length;
			int XLen = Values[4] == null ? 0 : Values[4].Length;
			// P, Q, A and Y are required and X is optional. For example, a document with P, Q, A
			// and Y but no X gives XLen 0 and loads a public key; adding a non-empty X sends all
			// five to LoadSecret.
			if (PLen == 0 || QLen == 0 || ALen == 0 || YLen == 0)
			{
				throw new EElPublicKeyCryptoError("Invalid XML string");
			}
			if (XLen > 0)
			{
				LoadSecret(Values[0], 0, PLen, Values[1], 0, QLen, Values[2], 0, ALen, Values[3], 0, YLen, Values[4], 0, XLen);
			}
			else
			{
				LoadPublic(Values[0], 0, PLen, Values[1], 0, QLen, Values[2], 0, ALen, Values[3], 0, YLen);
			}
		}

		/// <summary>
		/// X is written only when IncludePrivateKey is true and the key holds a secret. Otherwise
		/// the public form is written if a public key exists. When neither holds, the result stays
		/// an empty string. Each value is Base64-encoded inside its own element.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string Result = "";
			if (IncludePrivateKey && SecretKey)
			{
				Result = "<GOSTKeyValue><P>" + __Global.ConvertToBase64String(P) + "</P>" + "<Q>" + __Global.ConvertToBase64String(Q) + "</Q>" + "<A>" + __Global.ConvertToBase64String(A) + "</A>" + "<Y>" + __Global.ConvertToBase64String(Y) + "</Y>" + "<X>" + __Global.ConvertToBase64String(X) + "</X>" + "</GOSTKeyValue>";
			}
			else
			{
				if (PublicKey)
				{
					Result = "<GOSTKeyValue><P>" + __Global.ConvertToBase64String(P) + "</P>" + "<Q>" + __Global.ConvertToBase64String(Q) + "</Q>" + "<A>" + __Global.ConvertToBase64String(A) + "</A>" + "<Y>" + __Global.ConvertToBase64String(Y) + "</Y>" + "</GOSTKeyValue>";
				}
			}
			return Result;
		}

		/// <summary>
		/// The whole comparison, including the public-only choice, is left to the provider key.
		/// </summary>
		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			bool Result = false;
			Result = FCryptoKey.Equals(Source.CryptoKey, PublicOnly, null);
			return Result;
		}

		/// <summary>
		/// Only another GOST94 material can match; the provider key decides.
		/// </summary>
		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			bool Result = false;
			if (Source is TElGOST94KeyMaterial)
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

		/// <summary>
		/// A combined GOST 34.11-with-34.10 identifier is accepted with no change. A plain GOST
		/// 34.10 identifier supplies all three parameter sets. Any other identifier throws.
		/// </summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3411WithGOST3410AlgorithmIdentifier)
			{
				return;
			}
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
			ParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet;
			DigestParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet;
			EncryptionParamSet = (AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet;
		}

		/// <summary>
		/// Only a GOST 34.10 identifier can receive the three parameter sets; any other type throws
		/// before anything is written.
		/// </summary>
		public override void SaveParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier))
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = ParamSet;
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).DigestParamSet = DigestParamSet;
			(AlgorithmIdentifier as SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier).EncryptionParamSet = EncryptionParamSet;
		}

		/// <summary>
		/// P, Q and A have no setters. They change only through the component LoadPublic/LoadSecret
		/// overloads, LoadFromXML, import or generation.
		/// </summary>
		public byte[] P
		{
			get
			{
				return GetP();
			}
		}
		public byte[] Q
		{
			get
			{
				return GetQ();
			}
		}
		public byte[] A
		{
			get
			{
				return GetA();
			}
		}
		public byte[] Y
		{
			get
			{
				return GetY();
			}
			set
			{
				SetY(value);
			}
		}
		public byte[] X
		{
			get
			{
				return GetX();
			}
			set
			{
				SetX(value);
			}
		}
		public byte[] ParamSet
		{
			get
			{
				return GetParamSet();
			}
			set
			{
				SetParamSet(value);
			}
		}
		public byte[] DigestParamSet
		{
			get
			{
				return GetDigestParamSet();
			}
			set
			{
				SetDigestParamSet(value);
			}
		}
		public byte[] EncryptionParamSet
		{
			get
			{
				return GetEncryptionParamSet();
			}
			set
			{
				SetEncryptionParamSet(value);
			}
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElGOST94KeyMaterial.MetaClass.Instance;
		}

		public class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public readonly static TElGOST94KeyMaterial.MetaClass Instance;
			static MetaClass()
			{
			Instance = new TElGOST94KeyMaterial.MetaClass();
			}

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElGOST94KeyMaterial);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST94KeyMaterial(Prov);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST94KeyMaterial(Manager, Prov);
			}

			public object @new(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElGOST94KeyMaterial(Key, Prov);
			}

			public override object @new()
			{
				return new TElGOST94KeyMaterial();
			}
		}
	}
}
