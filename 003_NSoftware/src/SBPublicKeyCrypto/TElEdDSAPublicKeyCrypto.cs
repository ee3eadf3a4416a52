/*
 * Adapts EdDSA signing and verification to the generic public-key crypto base class by handing
 * each step to a crypto provider context. The Init methods check the key material, empty the
 * output spool, build context parameters (prehash flag and context bytes) and open a provider
 * context. The Update and Final methods append whatever the provider emits to the spool, and Final
 * writes the spool to the output and releases the context, so calls must go Init, any number of
 * Updates, then Final. The nested MetaClass singleton exposes the static capability checks and
 * factory constructors, so the type can be chosen and created by algorithm number or OID.
 */
using System;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBCryptoProvUtils;

namespace SBPublicKeyCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElEdDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Class-level descriptor that lets callers query EdDSA support, name and description and
		/// create instances without a concrete reference to the type.
		/// </summary>
		public class MetaClass : SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// Single shared descriptor, built once by the static constructor and returned by
			/// GetMetaClass and the static wrappers below.
			/// </summary>
			public static readonly TElEdDSAPublicKeyCrypto.MetaClass Instance;
			protected MetaClass() : base()
			{
			}
			static MetaClass()
			{
				Instance = new TElEdDSAPublicKeyCrypto.MetaClass();
			}
			public override System.Type ActualType()
			{
				return typeof(TElEdDSAPublicKeyCrypto);
			}
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				return TElEdDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
			}
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return TElEdDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
			}
			protected internal override string GetName()
			{
				return TElEdDSAPublicKeyCrypto.DoGetName(this);
			}
			protected internal override string GetDescription()
			{
				return TElEdDSAPublicKeyCrypto.DoGetDescription(this);
			}
			/// <summary>
			/// Each factory overload forwards its arguments unchanged to the matching constructor,
			/// so the constructors' OID validation also applies here.
			/// </summary>
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(OID, CryptoProvider);
			}
			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(Alg, CryptoProvider);
			}
			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(CryptoProvider);
			}
			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}
			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElEdDSAPublicKeyCrypto(Manager, CryptoProvider);
			}
			public override object @new()
			{
				return new TElEdDSAPublicKeyCrypto();
			}
		}

		/// <summary>
		/// Set once at construction from an OID that passed the support check; AdjustContextProps
		/// reads it to decide whether prehashed EdDSA is used.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Collects provider output across Update and Final calls; it is emptied at each Init and
		/// written out only in Final.
		/// </summary>
		protected internal byte[] FSpool;
		/// <summary>
		/// Caller-supplied EdDSA context bytes, passed to the provider as a context property at
		/// Init or on a live context.
		/// </summary>
		protected internal byte[] FContextData;
		/// <summary>
		/// Consulted only when FOID does not itself fix plain or prehashed mode; Reset sets it to
		/// Ed25519.
		/// </summary>
		protected internal TSBEdDSAAlgorithmVariant FVariant;
		/// <summary>
		/// Starts a signature: signing needs the secret half of an EdDSA key, so a public-only key
		/// is refused before any provider work.
		/// </summary>
		protected internal override void SignInit(bool Detached)
		{
			if (!(this.FKeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!this.FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			// Emptying the spool keeps bytes from an earlier operation out of this signature's
			// output.
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			TElCPParameters _params = new TElCPParameters();
			try
			{
				this.AdjustContextProps(_params);
				// The provider is picked for detached signing with the parameters just built, and
				// the returned context is kept in FContext for the Update and Final calls.
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, 29707, _params).SignInit(29707, this.FKeyMaterial.FCryptoKey, Detached, _params, null, null);
			}
			finally
			{
				// The parameter object is freed whether or not context creation throws; the
				// provider has already read it during SignInit.
				object obj = (object)_params;
				SBUtils.__Global.FreeAndNil(ref obj);
				_params = (TElCPParameters)obj;
			}
		}
		/// <summary>
		/// Uses a two-pass pattern: a first call with no buffer reports how many bytes the provider
		/// will emit, the spool grows by that amount, and a second call writes at the old end of
		/// the spool.
		/// </summary>
		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			int PrevSize = 0;
			int DataSize = 0;
			byte[] Data = null;
			TElCustomCryptoProvider CryptoProvider = this.FContext.CryptoProvider;
			DataSize = 0;
			CryptoProvider.SignUpdate(this.FContext, Buffer, Index, Size, ref Data, 0, ref DataSize, null, null, null);
			PrevSize = ((this.FSpool != null) ? this.FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref this.FSpool, PrevSize + DataSize);
			CryptoProvider.SignUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, PrevSize, ref DataSize, null, null, null);
			// Shrinks the spool back to the byte count the second call actually wrote. For
			// example, a 10-byte spool with 0 reported bytes stays at 10.
			SBUtils.__Global.SetLength(ref this.FSpool, PrevSize + DataSize);
		}
		protected internal override void SignFinal()
		{
			int PrevSize = 0;
			int DataSize = 0;
			byte[] Data = null;
			TElCustomCryptoProvider CryptoProvider = this.FContext.CryptoProvider;
			DataSize = 0;
			CryptoProvider.SignFinal(this.FContext, ref Data, 0, ref DataSize, null, null, null);
			PrevSize = ((this.FSpool != null) ? this.FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref this.FSpool, PrevSize + DataSize);
			CryptoProvider.SignFinal(this.FContext, ref this.FSpool, PrevSize, ref DataSize, null, null, null);
			SBUtils.__Global.SetLength(ref this.FSpool, PrevSize + DataSize);
			// The whole accumulated spool, Update output plus the signature from Final, is written
			// to the output in one piece.
			this.WriteToOutput(this.FSpool, 0, (this.FSpool != null) ? this.FSpool.Length : 0);
			// The context is released here, so another Init is needed before further Update or
			// Final calls.
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
		}
		/// <summary>
		/// Starts a verification: needs the public half of an EdDSA key, and the signature bytes go
		/// to the provider now because the data arrives later through VerifyUpdate.
		/// </summary>
		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			if (!(this.FKeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!this.FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			SBUtils.__Global.SetLength(ref this.FSpool, 0);
			TElCPParameters _params = new TElCPParameters();
			try
			{
				this.AdjustContextProps(_params);
				this.FContext = this.GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoVerifyDetached, 29707, _params).VerifyInit(29707, this.FKeyMaterial.FCryptoKey, Signature, Index, SigSize, _params, null, null);
			}
			finally
			{
				object obj = (object)_params;
				SBUtils.__Global.FreeAndNil(ref obj);
				_params = (TElCPParameters)obj;
			}
		}
		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			int PrevSize = 0;
			int DataSize = 0;
			byte[] Data = null;
			TElCustomCryptoProvider CryptoProvider = this.FContext.CryptoProvider;
			PrevSize = 0;
			// Here PrevSize receives the provider's byte count and DataSize holds the current
			// spool length, the reverse of the names' roles in SignUpdate; the two-pass growth is
			// otherwise the same.
			CryptoProvider.VerifyUpdate(this.FContext, Buffer, Index, Size, ref Data, 0, ref PrevSize, null, null, null);
			DataSize = ((this.FSpool != null) ? this.FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref this.FSpool, DataSize + PrevSize);
			CryptoProvider.VerifyUpdate(this.FContext, Buffer, Index, Size, ref this.FSpool, DataSize, ref PrevSize, null, null, null);
			SBUtils.__Global.SetLength(ref this.FSpool, DataSize + PrevSize);
		}
		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			int Result = 0;
			int Size = 0;
			int DataSize = 0;
			byte[] Data = null;
			TElCustomCryptoProvider CryptoProvider = this.FContext.CryptoProvider;
			Size = 0;
			CryptoProvider.VerifyFinal(this.FContext, ref Data, 0, ref Size, null, null, null);
			DataSize = ((this.FSpool != null) ? this.FSpool.Length : 0);
			SBUtils.__Global.SetLength(ref this.FSpool, DataSize + Size);
			Result = CryptoProvider.VerifyFinal(this.FContext, ref this.FSpool, DataSize, ref Size, null, null, null);
			// Provider codes map as 0 to success, 1 to invalid signature, 2 to key not found, and
			// any other value to failure.
			TSBPublicKeyVerificationResult _result = ((Result == 0) ? TSBPublicKeyVerificationResult.pkvrSuccess : ((Result == 1) ? TSBPublicKeyVerificationResult.pkvrInvalidSignature : ((Result == 2) ? TSBPublicKeyVerificationResult.pkvrKeyNotFound : TSBPublicKeyVerificationResult.pkvrFailure)));
			SBUtils.__Global.SetLength(ref this.FSpool, DataSize + Size);
			// Any bytes the provider emitted during verification are written out before the
			// context is released.
			this.WriteToOutput(this.FSpool, 0, (this.FSpool != null) ? this.FSpool.Length : 0);
			this.FContext.CryptoProvider.ReleaseCryptoContext(ref this.FContext);
			return _result;
		}
		/// <summary>
		/// Only the detached operations are sized. Encrypt, decrypt and the attached sign and
		/// verify forms are rejected.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			int StdEncodedLength = 0;
			int EstimatedSize = 0;
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoEncrypt:
				case TSBPublicKeyOperation.pkoDecrypt:
				case TSBPublicKeyOperation.pkoSign:
				case TSBPublicKeyOperation.pkoVerify:
					throw new EElPublicKeyCryptoError("Unsupported operation");
				default:
					break;
			}
			if (!(this.KeyMaterial is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
			if ((Operation == TSBPublicKeyOperation.pkoSignDetached) && (!this.FKeyMaterial.SecretKey))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (Operation == TSBPublicKeyOperation.pkoSignDetached)
			{
				// The signature size follows from the public share length. A 32-byte share gives
				// 64 bytes and a 57-byte share gives 114, matching Ed25519 and Ed448. Any other
				// length is rejected as bad key material.
				StdEncodedLength = (((this.FKeyMaterial as TElEdDSAKeyMaterial).PublicShare != null) ? (this.FKeyMaterial as TElEdDSAKeyMaterial).PublicShare.Length : 0);
				if (StdEncodedLength == 32)
				{
					EstimatedSize = 64;
				}
				else if (StdEncodedLength == 57)
				{
					EstimatedSize = 114;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Bad key material");
				}
			}
			else
			{
				// Detached verification produces no output, so the estimate is 0.
				EstimatedSize = 0;
			}
			return EstimatedSize;
		}
		/// <summary>
		/// The static wrappers answer through the shared MetaClass instance, giving the same result
		/// as calling the descriptor directly.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return DoIsAlgorithmSupported(TElEdDSAPublicKeyCrypto.MetaClass.Instance, Alg);
		}

		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return DoIsAlgorithmSupported(TElEdDSAPublicKeyCrypto.MetaClass.Instance, OID);
		}

		protected internal static string GetName()
		{
			return DoGetName(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
		}

		protected internal static string GetDescription()
		{
			return DoGetDescription(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
		}

		/// <summary>
		/// Restores binary input and output encoding, non-hashed input and the Ed25519 variant; the
		/// OID-taking constructor calls it after storing the OID.
		/// </summary>
		protected internal void Reset()
		{
			this.FInputIsHash = false;
			this.FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			this.FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			this.FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
		}
		/// <summary>
		/// The OID takes precedence: the prehash OIDs force hashed mode and the plain Ed25519 and
		/// Ed448 OIDs force plain mode. Only the remaining supported OIDs (generic public key or
		/// signature) fall back to FVariant.
		/// </summary>
		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			bool HashedEdDSA = false;
			base.AdjustContextProps(Params);
			if ((SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH)))
			{
				HashedEdDSA = true;
			}
			else
			{
				if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_EDDSA_ED448))
				{
					HashedEdDSA = false;
				}
				else
				{
					// For example, with the generic signature OID and Variant set to Ed448ph,
					// HashedEdDSA becomes true.
					HashedEdDSA = (FVariant == TSBEdDSAAlgorithmVariant.edvEd25519ph) || (FVariant == TSBEdDSAAlgorithmVariant.edvEd448ph);
				}
			}
			Params.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_EDDSA_HASHED_EDDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(HashedEdDSA), 0);
			// Context bytes are always added, even when the caller never set ContextData.
			Params.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT, this.FContextData, 0);
		}
		protected internal override bool GetSupportsEncryption()
		{
			bool Result = false;
			return Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// While an operation is running, a new key is silently ignored rather than rejected; any
		/// key that is not EdDSA key material throws.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if (this.FBusy)
				return;
			if (!(Material is TElEdDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			this.FKeyMaterial = Material;
		}

		protected internal void SetContextData(byte[] Value)
		{
			if (this.FBusy)
				return;
			// A copy is stored for later Inits, and when a context is already open the new value
			// is also pushed straight to it.
			this.FContextData = SBUtils.__Global.CloneArray(Value);
			if (this.FContext != null)
				this.FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_EDDSA_CONTEXT, Value);
		}
		/// <summary>
		/// Constructors without a manager pass a null manager to the full overload.
		/// </summary>
		public TElEdDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : this(OID, (TElCustomCryptoProviderManager)null, CryptoProvider)
		{
		}

		public TElEdDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : this(Alg, (TElCustomCryptoProviderManager)null, CryptoProvider)
		{
		}

		/// <summary>
		/// With no OID given, the Ed25519 OID is used.
		/// </summary>
		public TElEdDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : this((byte[])SBConstants.__Global.SB_OID_EDDSA_ED25519, CryptoProvider)
		{
		}

		public TElEdDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider)
		{
			// An unsupported OID fails here, before the OID is stored or defaults are set.
			if (!TElEdDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID))
			{
				throw new EElPublicKeyCryptoError(string.Format("Unsupported algorithm: {0}", (object)SBStrUtils.__Global.OIDToStr(OID)));
			}
			this.FOID = OID;
			this.Reset();
		}

		public TElEdDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this((byte[])SBConstants.__Global.SB_OID_EDDSA_ED25519, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// Releases the OID and spool arrays before the base class tears down the rest.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref this.FOID, ref this.FSpool);
			base.Destroy();
		}

		/// <summary>
		/// Only an EdDSA algorithm identifier is accepted, and only its variant is taken from it.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElEdDSAAlgorithmIdentifier)
			{
				this.FVariant = ((TElEdDSAAlgorithmIdentifier)AlgorithmIdentifier).Variant;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Saving parameters is not provided for this algorithm; every call throws.
		/// </summary>
		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
		}

		public byte[] ContextData
		{
			get { return FContextData; }
			// Writes go through SetContextData, so they are ignored while busy and reach an open
			// context at once.
			set { SetContextData(value); }
		}

		public TSBEdDSAAlgorithmVariant Variant
		{
			get { return FVariant; }
			// No busy check here; a new variant is read by AdjustContextProps only at the next
			// Init.
			set { FVariant = value; }
		}

		public override SBPublicKeyCrypto.TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElEdDSAPublicKeyCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Accepts exactly seven algorithm numbers; the descriptor argument is not consulted.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, int Alg)
		{
			bool Result = true;
			if (!( (Alg == 88) || ( (Alg == 89) || ( (Alg == 90) || ( (Alg == 91) || ( (Alg == 93) || ( (Alg == 92) || ( (Alg == 29707) != false) ) ) ) ) ) ))
				Result = false;
			return Result;
		}

		/// <summary>
		/// Accepts six OIDs: plain and prehashed Ed25519 and Ed448, plus the generic EdDSA
		/// public-key and signature OIDs.
		/// </summary>
		protected internal static bool DoIsAlgorithmSupported(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
		{
			bool Result = true;
			if (!( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519) || ( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH) || ( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448) || ( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_ED448_PH) || ( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY) || ( (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EDDSA_SIGNATURE) != false) ) != false) ) != false) ) != false) ) != false) ) != false) ))
				Result = false;
			return Result;
		}

		protected internal static string DoGetName(TElPublicKeyCrypto.MetaClass Meta)
		{
			string Result = "EdDSA";
			return Result;
		}

		protected internal static string DoGetDescription(TElPublicKeyCrypto.MetaClass Meta)
		{
			string Result = "Implements EdDSA signing functionality";
			return Result;
		}
	}
}
