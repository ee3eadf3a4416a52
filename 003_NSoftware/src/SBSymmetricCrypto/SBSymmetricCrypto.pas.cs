/*
 * Builds and configures symmetric cipher objects on top of a pluggable crypto-provider layer. The
 * factory picks a provider in a fixed order: its own explicit provider first, then the manager it
 * holds, then the global default manager. It checks that the algorithm and mode are supported,
 * then creates either the generic cipher class or an algorithm-specific subclass. The AES subclass
 * exposes key-wrap helpers both as static methods and through its metaclass singleton, and both
 * paths reach the same implementations. The GOST 28147 subclass stores its parameter set, S-boxes
 * and key-meshing flag, and hands them to the provider context either at once, if a context
 * exists, or when encryption or decryption is next initialized.
 */
namespace SBSymmetricCrypto {
	#pragma warning disable 1591

	/// <summary>
	/// Every factory method resolves the provider the same way: a non-null CryptoProvider wins and
	/// no manager is consulted; otherwise CryptoProviderManager is used, or the global default
	/// manager when that is null. Both fields start null, so a freshly constructed factory always
	/// goes through the default manager.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSymmetricCryptoFactory : @System.Object
	{
		private SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		private SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		
		public TElSymmetricCryptoFactory() : 
				base()
		{
		}
		
		/// <summary>
		/// Returns null instead of throwing when no provider is found or the provider rejects the
		/// OID and mode pair. The mode is converted to the provider's integer form both for the
		/// lookup and for the support check. The OID is compared by content, not by reference,
		/// against the GOST and RC4 constants to choose a subclass, and any other supported OID
		/// yields the base TElSymmetricCrypto.
		/// </summary>
		public TElSymmetricCrypto CreateInstance(byte[] OID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			SBCryptoProv.TElCustomCryptoProvider provider = null;
			SBCryptoProv.TElCustomCryptoProviderManager manager;
			if (FCryptoProvider != null)
				provider = FCryptoProvider;
			else
			{
				if (FCryptoProviderManager == null)
					manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				else
					manager = FCryptoProviderManager;
				// An empty array is passed as the algorithm parameters, so provider selection
				// depends only on the OID and the converted mode.
				provider = manager.GetSuitableProvider4(OID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode));
			}
			TElSymmetricCrypto result;
			// The support check runs even for an explicitly set provider. A caller-supplied
			// provider that lacks the algorithm therefore also leads to a null result rather than
			// an exception.
			if ((provider != null) && provider.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_GOST_28147_1989))
					result = new TElGOST28147SymmetricCrypto(OID, Mode, FCryptoProvider);
				else
					if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RC4))
						result = new TElRC4SymmetricCrypto(OID, Mode, FCryptoProvider);
					else
						result = new TElSymmetricCrypto(OID, Mode, FCryptoProvider);
			}
			else
				result = null;
			return result;
		}
		
		/// <summary>
		/// Same resolution as the OID overload, but keyed by an integer algorithm ID. Both the
		/// manager and the resolved provider are passed to the new object. When an explicit
		/// provider is set, manager stays at its initial null, so the object receives a null
		/// manager.
		/// </summary>
		public TElSymmetricCrypto CreateInstance(int Alg, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			SBCryptoProv.TElCustomCryptoProvider provider = null;
			SBCryptoProv.TElCustomCryptoProviderManager manager = null;
			if (FCryptoProvider != null)
				provider = FCryptoProvider;
			else
			{
				if (FCryptoProviderManager == null)
					manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				else
					manager = FCryptoProviderManager;
				provider = manager.GetSuitableProvider3(Alg, __Global.ConvertSymmetricCryptoMode(Mode));
			}
			TElSymmetricCrypto result;
			if ((provider != null) && provider.IsAlgorithmSupported(Alg, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				// 28707 is the same ID the GOST class's parameterless constructor assigns, and
				// 28673 selects the RC4 class. Every other supported ID produces the base class.
				if (Alg == 28707)
					result = new TElGOST28147SymmetricCrypto(Alg, Mode, manager, provider);
				else
					if (Alg == 28673)
						result = new TElRC4SymmetricCrypto(Alg, Mode, manager, provider);
					else
						result = new TElSymmetricCrypto(Alg, Mode, manager, provider);
			}
			else
				result = null;
			return result;
		}
		
		/// <summary>
		/// Extends the two-argument overload by one case: algorithm 28708 together with Mac 29462
		/// produces the ChaCha20-Poly1305 AEAD class. Mac plays no part in the provider lookup or
		/// the support check. For example, Alg 28708 with Mac 0 passes the same checks but falls
		/// through to the base class.
		/// </summary>
		public TElSymmetricCrypto CreateInstance(int Alg, int Mac, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			SBCryptoProv.TElCustomCryptoProvider provider = null;
			SBCryptoProv.TElCustomCryptoProviderManager manager = null;
			if (FCryptoProvider != null)
				provider = FCryptoProvider;
			else
			{
				if (FCryptoProviderManager == null)
					manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				else
					manager = FCryptoProviderManager;
				provider = manager.GetSuitableProvider3(Alg, __Global.ConvertSymmetricCryptoMode(Mode));
			}
			TElSymmetricCrypto result;
			if ((provider != null) && provider.IsAlgorithmSupported(Alg, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				if (Alg == 28707)
					result = new TElGOST28147SymmetricCrypto(Alg, Mode, manager, provider);
				else
					if (Alg == 28673)
						result = new TElRC4SymmetricCrypto(Alg, Mode, manager, provider);
					else
						if ((Alg == 28708) && (Mac == 29462))
							result = new TElAEADChaCha20Poly1305SymmetricCrypto(Alg, Mode, manager, provider);
						else
							result = new TElSymmetricCrypto(Alg, Mode, manager, provider);
			}
			else
				result = null;
			return result;
		}
		
		/// <summary>
		/// Queries support through the same priority chain, but calls IsAlgorithmSupported on the
		/// manager itself instead of first selecting a provider. Empty parameters and a mode value
		/// of 0 are passed, whereas CreateInstance asks with the converted mode, so the two answers
		/// are not tied to the same mode.
		/// </summary>
		public bool IsAlgorithmSupported(byte[] OID)
		{
			bool result;
			if (FCryptoProvider != null)
				result = FCryptoProvider.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), (int)0);
			else
				if (FCryptoProviderManager != null)
					result = FCryptoProviderManager.IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), (int)0);
				else
					result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(OID, SBUtils.__Global.EmptyArray(), (int)0);
			return result;
		}
		
		/// <summary>
		/// Integer-ID counterpart of the OID check above. It also asks with mode value 0,
		/// regardless of the mode a later CreateInstance call would use.
		/// </summary>
		public bool IsAlgorithmSupported(int Alg)
		{
			bool result;
			if (FCryptoProvider != null)
				result = FCryptoProvider.IsAlgorithmSupported(Alg, 0);
			else
				if (FCryptoProviderManager != null)
					result = FCryptoProviderManager.IsAlgorithmSupported(Alg, 0);
				else
					result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Alg, 0);
			return result;
		}
		
		/// <summary>
		/// Reads two properties from the resolved provider, the default key size and the block
		/// size, and decodes each returned buffer as an integer. Both ref arguments are overwritten
		/// whatever they held before. Every path that returns yields true, so callers cannot use
		/// the result to detect an unknown algorithm.
		/// </summary>
		public bool GetDefaultKeyAndBlockLengths(int Alg, ref int KeyLen, ref int BlockLen)
		{
			SBCryptoProv.TElCustomCryptoProvider provider;
			SBCryptoProv.TElCustomCryptoProviderManager manager;
			if (FCryptoProvider != null)
				provider = FCryptoProvider;
			else
			{
				if (FCryptoProviderManager != null)
					manager = FCryptoProviderManager;
				else
					manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				// Lookup uses mode 0, so the provider chosen here may differ from the one
				// CreateInstance picks for a specific mode.
				provider = manager.GetSuitableProvider3(Alg, 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(provider.GetAlgorithmProperty(Alg, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(provider.GetAlgorithmProperty(Alg, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// OID counterpart of the integer-ID overload. It passes empty algorithm parameters and
		/// mode 0 both to the provider lookup and to each property query.
		/// </summary>
		public bool GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			SBCryptoProv.TElCustomCryptoProvider provider;
			SBCryptoProv.TElCustomCryptoProviderManager manager;
			if (FCryptoProvider != null)
				provider = FCryptoProvider;
			else
			{
				if (FCryptoProviderManager != null)
					manager = FCryptoProviderManager;
				else
					manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				provider = manager.GetSuitableProvider4(OID, SBUtils.__Global.EmptyArray(), 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(provider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(provider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Setting a provider here makes every factory method ignore CryptoProviderManager. Setting
		/// it back to null restores manager-based lookup.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				FCryptoProvider = value;
			}
		}
		
		/// <summary>
		/// Consulted only while CryptoProvider is null. A null value here means the global default
		/// manager is used.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}
	}

	public partial class TElAESSymmetricCrypto : TElSymmetricCrypto
	{
		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly TElAESSymmetricCrypto.MetaClass Instance;
			
			/// <summary>
			/// The static constructor builds the single Instance once. The protected constructor
			/// keeps outside code from making further metaclass objects.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElAESSymmetricCrypto.MetaClass();
			}
			
			protected MetaClass() : 
					base()
			{
			}
			
			public override object @new()
			{
				return new TElAESSymmetricCrypto();
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(Mode, CryptoProvider);
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAESSymmetricCrypto(Mode, Manager, CryptoProvider);
			}
			
			/// <summary>
			/// These virtual instance methods route to the same static implementations as the
			/// class's public static methods, passing this metaclass as the self argument.
			/// </summary>
			public virtual byte[] GetDefaultKeyWrapIV()
			{
				return TElAESSymmetricCrypto.GetDefaultKeyWrapIVInternal(this);
			}
			
			public virtual byte[] KeyWrapEncrypt(int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
			{
				return TElAESSymmetricCrypto.ghk(this, Algorithm, WrappedKey, KeyEncryptionKey, IV, Manager);
			}
			
			public virtual byte[] KeyWrapDecrypt(int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
			{
				return TElAESSymmetricCrypto.ghl(this, Algorithm, EncryptedWrappedKey, KeyEncryptionKey, IV, Manager);
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElAESSymmetricCrypto);
			}
		}
		
		
		/// <summary>
		/// Allocates a new 8-byte array on every call and fills each byte with 0xA6. A caller may
		/// change the returned array without affecting later calls.
		/// </summary>
		static public byte[] GetDefaultKeyWrapIVInternal(TElAESSymmetricCrypto.MetaClass _Self)
		{
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, 8);
			SBUtils.__Global.FillByteArray(result, (byte)0xA6);
			return result;
		}
		
		/// <summary>
		/// Creates an AES object with algorithm ID 28677, the default mode and no explicit
		/// provider.
		/// </summary>
		public TElAESSymmetricCrypto() : 
				base(28677, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
		{
		}
		
		public TElAESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
		{
		}
		
		/// <summary>
		/// The base constructor used here receives no algorithm ID, so FAlgID is set to 28677 after
		/// it runs.
		/// </summary>
		public TElAESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			this.FAlgID = 28677;
		}
		
		public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElAESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElAESSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{
		}
		
		/// <summary>
		/// The static entry points hand the singleton metaclass to the shared helpers. Calling them
		/// directly or through MetaClass.Instance therefore runs the same code.
		/// </summary>
		public static byte[] GetDefaultKeyWrapIV()
		{
			return GetDefaultKeyWrapIVInternal(TElAESSymmetricCrypto.MetaClass.Instance);
		}
		
		public static byte[] KeyWrapEncrypt(int Algorithm, byte[] WrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
		{
			return ghk(TElAESSymmetricCrypto.MetaClass.Instance, Algorithm, WrappedKey, KeyEncryptionKey, IV, Manager);
		}
		
		public static byte[] KeyWrapDecrypt(int Algorithm, byte[] EncryptedWrappedKey, byte[] KeyEncryptionKey, byte[] IV, SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
		{
			return ghl(TElAESSymmetricCrypto.MetaClass.Instance, Algorithm, EncryptedWrappedKey, KeyEncryptionKey, IV, Manager);
		}
		
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElAESSymmetricCrypto.MetaClass.Instance;
		}
	}

	/// <summary>
	/// Adds GOST 28147 settings on top of the generic cipher. Each setting is stored on the object
	/// and is also sent to the provider at the next InitializeEncryption or InitializeDecryption,
	/// so values set before initialization are not lost.
	/// </summary>
	public class TElGOST28147SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Parameter set and S-boxes are kept as private copies. An empty or null array means the
		/// setting is left out of the provider parameters.
		/// </summary>
		private byte[] FParamSet;
		private byte[] FSBoxes;
		private bool FUseKeyMeshing;
		
		/// <summary>
		/// Returns a copy, so a caller that modifies the result cannot change the stored parameter
		/// set.
		/// </summary>
		private byte[] GetParamSet()
		{
			byte[] result;
			result = SBUtils.__Global.CloneArray(FParamSet);
			
			return result;
		}
		
		/// <summary>
		/// Copies the value, then pushes it into the live context only when a context already
		/// exists and the copy is non-empty. Setting null or an empty array clears the stored value
		/// but makes no call on the context, so the context keeps whatever it was given earlier.
		/// </summary>
		private void SetParamSet(byte[] Value)
		{
			FParamSet = SBUtils.__Global.CloneArray(Value);
			if (FContext != null && ((FParamSet == null) ? 0 : ((System.Array)FParamSet).Length) > 0)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet);
		}
		
		private byte[] GetSBoxes()
		{
			byte[] result;
			result = SBUtils.__Global.CloneArray(FSBoxes);
			
			return result;
		}
		
		/// <summary>
		/// Follows the same rules as SetParamSet, using the S-box context property instead.
		/// </summary>
		private void SetSBoxes(byte[] Value)
		{
			FSBoxes = SBUtils.__Global.CloneArray(Value);
			if (FContext != null && ((FSBoxes == null) ? 0 : ((System.Array)FSBoxes).Length) > 0)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes);
		}
		
		private bool GetUseKeyMeshing()
		{
			bool result;
			result = FUseKeyMeshing;
			
			return result;
		}
		
		/// <summary>
		/// Unlike the two array setters, this pushes the flag to an existing context on every
		/// change, including a change to false, encoded by GetBufferFromBool.
		/// </summary>
		private void SetUseKeyMeshing(bool Value)
		{
			FUseKeyMeshing = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing));
		}
		
		/// <summary>
		/// Runs base initialization first, then resets the GOST settings: no parameter set, no
		/// S-boxes and key meshing off. With these values a fresh object sends only the key-meshing
		/// flag, as false, when it is initialized.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			this.FParamSet = SBUtils.__Global.EmptyArray();
			this.FSBoxes = SBUtils.__Global.EmptyArray();
			this.FUseKeyMeshing = false;
		}
		
		/// <summary>
		/// The FDisposed guard makes a repeated Dispose skip this body. The buffers are dropped
		/// only when Disposing is true. The finally block ensures base disposal runs even if
		/// clearing the fields throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!(FDisposed))
			{
				try
				{
					if (Disposing)
					{
						FParamSet = null;
						FSBoxes = null;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}
		
		/// <summary>
		/// Uses algorithm ID 28707, the same value the factory tests for when it chooses this
		/// class.
		/// </summary>
		public TElGOST28147SymmetricCrypto() : 
				base(28707, TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider)null)
		{
		}
		
		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgID, Mode, CryptoProvider)
		{
		}
		
		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(AlgOID, Mode, CryptoProvider)
		{
		}
		
		/// <summary>
		/// The base constructor used here receives no algorithm ID, so FAlgID is set to 28707
		/// afterwards.
		/// </summary>
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : 
				base(Mode, CryptoProvider)
		{
			this.FAlgID = 28707;
		}
		
		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}
		
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
				base(Mode, Manager, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Releases any existing context before creating a new one, so each initialization starts
		/// from a context built with the current settings. Throws EElSymmetricCryptoError when no
		/// key material has been assigned.
		/// </summary>
		public override void InitializeEncryption()
		{
			SBCryptoProv.TElCPParameters providerParams = null;
			if ((FContext != null) && (FContext.CryptoProvider != null))
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			// The settings are gathered in a temporary parameter list that is passed to
			// EncryptInit. The finally block frees this list whether or not context creation
			// succeeds.
			providerParams = new SBCryptoProv.TElCPParameters();
			try
			{
				if (((FParamSet == null) ? 0 : ((System.Array)FParamSet).Length) > 0)
					providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet, 0);
				if (((FSBoxes == null) ? 0 : ((System.Array)FSBoxes).Length) > 0)
					providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes, 0);
				// The key-meshing flag is always sent, whatever its value, while the two arrays
				// are sent only when they are non-empty.
				providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing), 0);
				// A null or empty OID means the object is identified by its integer ID, so FAlgID
				// is used. Otherwise the OID overload is called with empty algorithm parameters.
				if (((FAlgOID == null) ? 0 : ((System.Array)FAlgOID).Length) == 0)
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, providerParams, null, null);
				else
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, providerParams, null, null);
				// Padding can only be applied after the new context exists, so it is set last.
				FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			}
			finally
			{
				object __Temp0 = providerParams;
				SBUtils.__Global.FreeAndNil(ref __Temp0);
				providerParams = (SBCryptoProv.TElCPParameters)__Temp0;
			}
		}
		
		/// <summary>
		/// Mirrors InitializeEncryption step for step but calls DecryptInit. Here padding is
		/// assigned after the parameter list has been freed, once FContext is available.
		/// </summary>
		public override void InitializeDecryption()
		{
			SBCryptoProv.TElCPParameters providerParams = null;
			if ((FContext != null) && (FContext.CryptoProvider != null))
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError("Key material is not set");
			providerParams = new SBCryptoProv.TElCPParameters();
			try
			{
				if (((FParamSet == null) ? 0 : ((System.Array)FParamSet).Length) > 0)
					providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet, 0);
				if (((FSBoxes == null) ? 0 : ((System.Array)FSBoxes).Length) > 0)
					providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes, 0);
				providerParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing), 0);
				if (((FAlgOID == null) ? 0 : ((System.Array)FAlgOID).Length) == 0)
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, providerParams, null, null);
				else
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, providerParams, null, null);
			}
			finally
			{
				object __Temp0 = providerParams;
				SBUtils.__Global.FreeAndNil(ref __Temp0);
				providerParams = (SBCryptoProv.TElCPParameters)__Temp0;
			}
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
		}
		
		/// <summary>
		/// Both accessors copy, so the caller's array and the stored array never share storage.
		/// </summary>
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
		
		public byte[] SBoxes
		{
			get
			{
				return GetSBoxes();
			}
			set
			{
				SetSBoxes(value);
			}
		}
		
		/// <summary>
		/// Reading returns the stored flag. Writing also updates a live context, if there is one.
		/// </summary>
		public bool UseKeyMeshing
		{
			get
			{
				return GetUseKeyMeshing();
			}
			set
			{
				SetUseKeyMeshing(value);
			}
		}
		
		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElGOST28147SymmetricCrypto.MetaClass.Instance;
		}

		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly TElGOST28147SymmetricCrypto.MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new TElGOST28147SymmetricCrypto.MetaClass();
			}
			
			protected MetaClass() : 
					base()
			{
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElGOST28147SymmetricCrypto);
			}
			
			public override object @new()
			{
				return new TElGOST28147SymmetricCrypto();
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, CryptoProvider);
			}
			
			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}
			
			public override object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}

	/// <summary>
	/// Passes every error-code and message-format overload straight to ESecureBlackboxError. Within
	/// this file it is thrown only with a plain message, when key material is missing at
	/// initialization.
	/// </summary>
	public class EElSymmetricCryptoError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSymmetricCryptoError(string AMessage) : 
				base(AMessage)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessage) : 
				base(AErrorCode, AMessage)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessage, System.Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSymmetricCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	#pragma warning restore 1591
}
