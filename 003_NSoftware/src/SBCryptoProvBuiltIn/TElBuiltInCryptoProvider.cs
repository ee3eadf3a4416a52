/*
 * Implements a software crypto provider that hands out keys, generic objects, key containers and
 * operation contexts, and can record them in four lists under one shared write lock so that Deinit
 * can dispose of whatever is still alive. Key creation turns an algorithm code, or an OID resolved
 * to a code, into one of the built-in key classes. Encryption, decryption, signing and
 * verification follow an init, update, final sequence. Init builds a TElBuiltInCryptoContext and
 * prepares it by its context type. Symmetric updates stream through the context's symmetric
 * engine, while asymmetric encrypt and decrypt collect input in FSpool until Final runs the
 * public-key engine once. A caller can learn an output size by passing a null buffer, and random
 * numbers come from a single TElRandom guarded by its own lock.
 */
using System;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBTypes;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBRandom;
using SBSharedResource;
using SBCustomFSAdapter;
using SBLists;
using SBStringList;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInSym;
namespace SBCryptoProvBuiltIn
{
	
	/// <summary>
	/// Keys and objects are recorded in FKeys and FObjects, and contexts in FContexts, only while
	/// FOptions.StoreKeys is set. Every created or opened key container is recorded in FContainers
	/// regardless of that flag. Objects that reach a register are destroyed by Deinit if the caller
	/// never released them.
	/// </summary>
	public class TElBuiltInCryptoProvider : TElBlackboxCryptoProvider
	{
		/// <summary>
		/// Singleton metaclass that lets generic provider code ask for the concrete type, construct
		/// a new provider or make this provider the default. Instance is built once in the static
		/// constructor, and the protected constructor keeps other code from making more.
		/// </summary>
		new public class MetaClass : TElBlackboxCryptoProvider.MetaClass
		{
			public readonly static TElBuiltInCryptoProvider.MetaClass Instance;
			
			protected MetaClass(){}
			
			static MetaClass()
			{
				Instance = new TElBuiltInCryptoProvider.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInCryptoProvider);
			}
			
			public override object @new()
			{
				return new TElBuiltInCryptoProvider();
			}
			
			public override void SetAsDefault()
			{
				TElBuiltInCryptoProvider.SetAsDefaultFor(this);
			}
		}
		
		/// <summary>
		/// Private copies of library algorithm codes, compared against codes returned by the
		/// SBConstants helpers, so they must keep the same values. SB_ALGORITHM_UNKNOWN also acts
		/// as a marker telling InternalCreateKey to resolve the algorithm from the OID.
		/// </summary>
		private const int SB_ALGORITHM_UNKNOWN = 32767;
		private const int SB_ALGORITHM_PK_RSA = 29697;
		private const int SB_ALGORITHM_PK_DSA = 29698;
		private const int SB_ALGORITHM_PK_ELGAMAL = 29699;
		private const int SB_ALGORITHM_PK_GOST34310_1994 = 29700;
		private const int SB_ALGORITHM_EC = 29701;
		private const int SB_ALGORITHM_PK_HHSMOD = 29702;
		private const int SB_ALGORITHM_DH = 29703;
		private const int SB_ALGORITHM_PK_GOST34310_2001 = 29706;
		private const int SB_ALGORITHM_EDDSA = 29707;
		private const int SB_ALGORITHM_CNT_DES = 28673;
		private const int SB_ALGORITHM_CNT_RC2 = 28682;
		private const int SB_ALGORITHM_CNT_RC4 = 28706;
		private const int SB_ALGORITHM_DIGEST_NULL = 29448;
		/// <summary>
		/// Class codes returned by GetAlgorithmClass; DES and RC2 are reported with the separate
		/// weak-symmetric code.
		/// </summary>
		private const int SB_ALGORITHM_CLS_UNKNOWN = 0;
		private const int SB_ALGORITHM_CLS_SYMMETRIC = 1;
		private const int SB_ALGORITHM_CLS_SYMMETRIC_WEAK = 2;
		private const int SB_ALGORITHM_CLS_PKI = 3;
		private const int SB_ALGORITHM_CLS_HASH = 4;
		/// <summary>
		/// Operation codes that IsOperationSupported and DecryptKey test against.
		/// </summary>
		private const int SB_CP_OP_SIGN = 1;
		private const int SB_CP_OP_AGREE = 2;
		private const int SB_CP_OP_GENERATE = 3;
		private const int SB_CP_OP_LOAD = 5;
		private const int SB_CP_OP_DECRYPT = 9;
		private const int SB_CP_OP_SELFTEST = 12;
		/// <summary>
		/// Returned by VerifyFinal when it is called with a null buffer as a size query.
		/// </summary>
		private const int SB_BUILTIN_CP_E_BUFFER_TOO_SMALL = 3;
		
		/// <summary>
		/// Keys created or cloned while StoreKeys is set. ReleaseKey removes entries one by one and
		/// ClearKeys frees whatever remains.
		/// </summary>
		protected internal ArrayList FKeys;
		
		/// <summary>
		/// Generic crypto objects recorded under the same StoreKeys flag that governs keys.
		/// </summary>
		protected internal ArrayList FObjects;
		
		/// <summary>
		/// Every key container this provider created or opened. ClearContainers closes the
		/// remaining ones.
		/// </summary>
		protected internal ArrayList FContainers;
		
		/// <summary>
		/// Encrypt, decrypt, sign, verify and hash contexts recorded while StoreKeys is set;
		/// ReleaseCryptoContext takes them out.
		/// </summary>
		protected internal ArrayList FContexts;
		
		/// <summary>
		/// The random generator behind all RandomSeed and RandomGenerate calls; RandomInit replaces
		/// it with a fresh instance.
		/// </summary>
		protected internal TElRandom FRandom;
		
		/// <summary>
		/// Lock used only around FRandom, kept apart from FLock so random calls do not contend with
		/// register updates.
		/// </summary>
		protected internal TElSharedResource FRandomAccess;
		
		/// <summary>
		/// Guards the four registers. Every add, remove and clear in this class brackets the list
		/// access with WaitToWrite and Done.
		/// </summary>
		protected internal TElSharedResource FLock;
		
		/// <summary>
		/// Fallback adapter that CurrentFSAdapter returns when no explicit adapter has been set.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		
		/// <summary>
		/// Adapter set explicitly through the FileSystemAdapter property; null means the default is
		/// used.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		
		/// <summary>
		/// Backing delegate fields for the three password events; the event accessors near the end
		/// of the class combine handlers into them or remove handlers from them.
		/// </summary>
		protected internal TSBBuiltInCryptoProvProtectionPasswordNeededEvent FOnProtectionPasswordNeeded;
		
		protected internal TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent FOnUnprotectionPasswordNeeded;
		
		protected internal TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent FOnUnprotectionPasswordInvalid;
		
		/// <summary>
		/// Picks the explicit adapter when one is set and otherwise the default. Containers receive
		/// this value when they are created or opened, so changing the adapter later does not touch
		/// containers that are already open.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
			{
				Result = FDefaultFSAdapter;
			}
			else
			{
				Result = FFileSystemAdapter;
			}
			return Result;
		}
		
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		/// <summary>
		/// Returns the effective adapter, falling back to the default. The FileSystemAdapter
		/// property getter, by contrast, returns only the explicit one, which may be null.
		/// </summary>
		protected internal TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomFileSystemAdapter Result = _this.CurrentFSAdapter();
			return Result;
		}
		
		/// <summary>
		/// For each recorded key, fires DoDestroyObject and then frees the key. The list is emptied
		/// afterwards. The whole pass runs under the write lock, so the destroy notifications are
		/// raised while the lock is held.
		/// </summary>
		protected internal void ClearKeys()
		{
			TElBuiltInCryptoProvider _this = this;
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				// stop starts at Count-1 and is raised to Count, so the do-while runs Count times;
				// three keys give i = 0, 1, 2. An empty list fails the i <= stop test and skips
				// the loop.
				int stop = FKeys.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						_this.DoDestroyObject(FKeys[i]);
						((TElCustomCryptoKey) (FKeys[i])).Free();
						i++;
					}
					while (i != stop);
				}
				FKeys.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Same pass as ClearKeys, applied to FObjects.
		/// </summary>
		protected internal void ClearObjects()
		{
			TElBuiltInCryptoProvider _this = this;
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				int stop = FObjects.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						_this.DoDestroyObject(FObjects[i]);
						((TElCustomCryptoObject) (FObjects[i])).Free();
						i++;
					}
					while (i != stop);
				}
				FObjects.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Same pass, but each container is closed with null parameters instead of being freed.
		/// </summary>
		protected internal void ClearContainers()
		{
			TElBuiltInCryptoProvider _this = this;
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				int stop = FContainers.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						_this.DoDestroyObject(FContainers[i]);
						((TElBuiltInCryptoKeyContainer) (FContainers[i])).Close((TElCPParameters) null);
						i++;
					}
					while (i != stop);
				}
				FContainers.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Same pass, applied to FContexts.
		/// </summary>
		protected internal void ClearContexts()
		{
			TElBuiltInCryptoProvider _this = this;
			FLock.WaitToWrite();
			try
			{
				int i = 0;
				int stop = FContexts.Count - 1;
				if (i <= stop)
				{
					stop++;
					do
					{
						_this.DoDestroyObject(FContexts[i]);
						((TElCustomCryptoContext) (FContexts[i])).Free();
						i++;
					}
					while (i != stop);
				}
				FContexts.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Shared by both CreateKey overloads. It maps the algorithm to a concrete key class, sets
		/// the mode, copies each parameter pair into a key property, optionally records the key,
		/// and then fires DoCreateObject.
		/// </summary>
		protected internal TElCustomCryptoKey InternalCreateKey(int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			// The OID overload of CreateKey passes SB_ALGORITHM_UNKNOWN, so the code is resolved
			// from AlgOID here. An unresolvable OID stays unknown and ends in the
			// unsupported-algorithm error below.
			if (Algorithm == SB_ALGORITHM_UNKNOWN)
			{
				Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
			}
			byte[] Alg;
			int i = 0;
			TElCustomCryptoKey RetVal;
			if (Algorithm == SB_ALGORITHM_PK_RSA)
			{
				RetVal = new TElBuiltInRSACryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_PK_DSA)
			{
				RetVal = new TElBuiltInDSACryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_PK_ELGAMAL)
			{
				RetVal = new TElBuiltInElgamalCryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_DH)
			{
				RetVal = new TElBuiltInDHCryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_EC)
			{
				RetVal = new TElBuiltInECCryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_EDDSA)
			{
				RetVal = new TElBuiltInEdDSACryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_PK_GOST34310_1994)
			{
				RetVal = new TElBuiltInGOST341094CryptoKey(this);
			}
			else if (Algorithm == SB_ALGORITHM_PK_GOST34310_2001)
			{
				RetVal = new TElBuiltInGOST34102001CryptoKey(this);
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if ((AlgOID != null ? AlgOID.Length : 0) > 0)
				{
					Alg = SBUtils.__Global.CloneArray(AlgOID);
				}
				else
				{
					Alg = SBConstants.__Global.GetOIDByAlgorithm(Algorithm);
				}
				RetVal = new TElBuiltInSymmetricCryptoKey(_this, Alg, AlgParams);
			}
			else if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				RetVal = new TElBuiltInMACKey(this);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			((TElBuiltInCryptoKey) RetVal).Mode = Mode;
			// Params holds OID and value pairs by index; each pair becomes a key property through
			// SetKeyProp, in index order.
			if (Params != null)
			{
				int stop = Params.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						RetVal.SetKeyProp(Params.get_OIDs(i), Params[i]);
						i++;
					}
					while (i != stop);
				}
			}
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					FKeys.Add(RetVal);
				}
				finally
				{
					FLock.Done();
				}
			}
			// DoCreateObject fires only after the key has been recorded, so handlers already see
			// it in FKeys.
			_this.DoCreateObject(RetVal);
			return RetVal;
		}
		
		/// <summary>
		/// A symmetric context initializes its engine for encryption. An asymmetric context only
		/// empties FSpool, so input left from earlier use is not encrypted again. A hash context,
		/// or any other type, throws before FOperation is set.
		/// </summary>
		protected internal void InternalEncryptInit(TElCustomCryptoContext Context)
		{
			if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
			{
				((TElBuiltInCryptoContext) Context).FSymCrypto.InitializeEncryption();
			}
			else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
			{
				TElBuiltInCryptoContext c = (TElBuiltInCryptoContext) Context;
				SBUtils.__Global.SetLength(ref c.FSpool, 0);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			}
			((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoEncrypt;
		}
		
		/// <summary>
		/// Mirror of InternalEncryptInit that prepares the symmetric engine for decryption and
		/// marks the context ccoDecrypt.
		/// </summary>
		protected internal void InternalDecryptInit(TElCustomCryptoContext Context)
		{
			if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
			{
				((TElBuiltInCryptoContext) Context).FSymCrypto.InitializeDecryption();
			}
			else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
			{
				TElBuiltInCryptoContext c = (TElBuiltInCryptoContext) Context;
				SBUtils.__Global.SetLength(ref c.FSpool, 0);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			}
			((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoDecrypt;
		}
		
		/// <summary>
		/// Only asymmetric contexts can sign. Detached is passed to the PKI engine and also chooses
		/// between ccoSignDetached and ccoSign.
		/// </summary>
		protected internal void InternalSignInit(TElCustomCryptoContext Context, bool Detached)
		{
			if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
			{
				((TElBuiltInCryptoContext) Context).FPKICrypto.SignInit(Detached);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			}
			if (Detached)
			{
				((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoSignDetached;
			}
			else
			{
				((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoSign;
			}
		}
		
		/// <summary>
		/// The first argument to the engine is true exactly when SigSize is zero. The same test
		/// marks the context ccoVerify for zero and ccoVerifyDetached for a nonzero SigSize.
		/// </summary>
		protected internal void InternalVerifyInit(TElCustomCryptoContext Context, byte[] SigBuffer, int SigStartIndex, int SigSize)
		{
			if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
			{
				((TElBuiltInCryptoContext) Context).FPKICrypto.VerifyInit(SigSize == 0, SigBuffer, SigStartIndex, SigSize);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88073, "Invalid algorithm");
			}
			if (SigSize == 0)
			{
				((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoVerify;
			}
			else
			{
				((TElBuiltInCryptoContext) Context).FOperation = TSBBuiltInCryptoContextOperation.ccoVerifyDetached;
			}
		}
		
		/// <summary>
		/// Builds a 48-byte seed out of four identical 12-byte records, each a 4-byte tick count
		/// followed by an 8-byte OLE date of the current time. The records sit at offsets 0/4,
		/// 12/16, 24/28 and 36/40. The seed is fed to RandomSeed, and both arrays are released in
		/// finally even if seeding throws.
		/// </summary>
		protected internal void RandomSeedTime()
		{
			double D;
			uint T;
			byte[] Tmp = new byte[48];
			byte[] TmpArr = default(byte[]);
			try
			{
				T = SBUtils.__Global.GetTickCount();
				D = SBUtils.__Global.DateTimeToOADate(DateTime.Now);
				TmpArr = System.BitConverter.GetBytes(T);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 0, 4);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 12, 4);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 24, 4);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 36, 4);
				TmpArr = System.BitConverter.GetBytes(D);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 4, 8);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 16, 8);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 28, 8);
				SBUtils.__Global.SBMove(TmpArr, 0, Tmp, 40, 8);
				TElBuiltInCryptoProvider _this = this;
				// RandomInit calls this method while it already holds FRandomAccess, and
				// RandomSeed acquires that same lock again here.
				_this.RandomSeed(Tmp, 0, Tmp != null ? Tmp.Length : 0);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp, ref TmpArr);
			}
		}
		
		/// <summary>
		/// Builds a new factory on each call, using the HardwareCryptoUsePolicy option. The caller
		/// owns it and frees it in finally. Callers cast the result to
		/// TElBuiltInSymmetricCryptoFactory, so an override must return that type or a subclass of
		/// it.
		/// </summary>
		protected internal virtual object CreateSymmetricCryptoFactory()
		{
			object RetVal = new TElBuiltInSymmetricCryptoFactory(((TElBuiltInCryptoProviderOptions) FOptions).HardwareCryptoUsePolicy);
			return RetVal;
		}
		
		/// <summary>
		/// Draws 8 bytes from the global SBRndGenerate, not from FRandom, and turns them into a
		/// string with BinaryToString and then into UTF-8 bytes. The returned length depends on
		/// that conversion, and the raw buffer is released once the result is built.
		/// </summary>
		protected internal byte[] GenerateKeyID()
		{
			string PStr;
			byte[] PBuf = null;
			SBUtils.__Global.SetLength(ref PBuf, 8);
			try
			{
				SBRandom.__Global.SBRndGenerate(PBuf, 0, PBuf != null ? PBuf.Length : 0);
				PStr = SBUtils.__Global.BinaryToString(PBuf);
				return SBStrUtils.__Global.StrToUTF8(PStr);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PBuf);
			}
		}
		
		/// <summary>
		/// Supplies the built-in options type; CreateSymmetricCryptoFactory casts FOptions to it.
		/// </summary>
		protected internal override TElCustomCryptoProviderOptions CreateOptions()
		{
			TElCustomCryptoProviderOptions RetVal = new TElBuiltInCryptoProviderOptions();
			return RetVal;
		}
		
		public TElBuiltInCryptoProvider() : base()
		{
			Init();
		}
		
		/// <summary>
		/// Creates the empty registers, the generator and the two locks. Deinit frees every one of
		/// them.
		/// </summary>
		public override void Init()
		{
			FKeys = new ArrayList();
			FObjects = new ArrayList();
			FContainers = new ArrayList();
			FContexts = new ArrayList();
			FRandom = new TElRandom();
			FRandomAccess = new TElSharedResource();
			FLock = new TElSharedResource();
		}
		
		/// <summary>
		/// Empties the registers in a fixed order: containers are closed first, then keys, objects
		/// and contexts are freed. After that the lists, the generator and both locks are released.
		/// Each field goes through an object temporary because FreeAndNil takes an object
		/// reference, and the field is then set from what comes back.
		/// </summary>
		public override void Deinit()
		{
			TElBuiltInCryptoProvider _this = this;
			_this.ClearContainers();
			_this.ClearKeys();
			_this.ClearObjects();
			_this.ClearContexts();
			object Tmp = FKeys;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FKeys = (ArrayList) Tmp;
			Tmp = FObjects;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FObjects = (ArrayList) Tmp;
			Tmp = FContainers;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FContainers = (ArrayList) Tmp;
			Tmp = FContexts;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FContexts = (ArrayList) Tmp;
			Tmp = FRandom;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FRandom = (TElRandom) Tmp;
			Tmp = FRandomAccess;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FRandomAccess = (TElSharedResource) Tmp;
			Tmp = FLock;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FLock = (TElSharedResource) Tmp;
		}
		
		/// <summary>
		/// Makes the provider's own metaclass the default by passing it to SetAsDefaultFor.
		/// </summary>
		public static void SetAsDefault()
		{
			TElBuiltInCryptoProvider.SetAsDefaultFor(TElBuiltInCryptoProvider.MetaClass.Instance);
		}
		
		/// <summary>
		/// Mode is not consulted. RC4 is accepted without building a factory. Other symmetric codes
		/// are checked by a temporary factory, which is freed afterwards. The null digest is always
		/// accepted, other hash and MAC codes go to TElBuiltInHashFunction, and public-key codes
		/// must be in the fixed list, which also includes one literal code.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			TElBuiltInSymmetricCryptoFactory TmpFactory;
			bool Result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if (Algorithm == SB_ALGORITHM_CNT_RC4)
				{
					Result = true;
				}
				else
				{
					TmpFactory = ((TElBuiltInSymmetricCryptoFactory) CreateSymmetricCryptoFactory());
					try
					{
						Result = TmpFactory.IsAlgorithmSupported(Algorithm);
					}
					finally
					{
						object FactoryRef = TmpFactory;
						SBUtils.__Global.FreeAndNil(ref FactoryRef);
						TmpFactory = (TElBuiltInSymmetricCryptoFactory) FactoryRef;
					}
				}
			}
			else if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				if (Algorithm == SB_ALGORITHM_DIGEST_NULL)
				{
					Result = true;
				}
				else
				{
					Result = TElBuiltInHashFunction.IsAlgorithmSupported(Algorithm);
				}
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				Result = Algorithm == SB_ALGORITHM_PK_RSA || Algorithm == SB_ALGORITHM_PK_DSA || Algorithm == SB_ALGORITHM_PK_ELGAMAL || Algorithm == SB_ALGORITHM_PK_HHSMOD || Algorithm == SB_ALGORITHM_DH || Algorithm == 29705 || Algorithm == SB_ALGORITHM_EC || Algorithm == SB_ALGORITHM_EDDSA || Algorithm == SB_ALGORITHM_PK_GOST34310_1994 || Algorithm == SB_ALGORITHM_PK_GOST34310_2001;
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		
		/// <summary>
		/// The OID is resolved with the true flag, and an OID that resolves to SB_ALGORITHM_UNKNOWN
		/// is simply unsupported.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			int Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			bool Result;
			if (Algorithm != SB_ALGORITHM_UNKNOWN)
			{
				Result = IsAlgorithmSupported(Algorithm, Mode);
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		
		/// <summary>
		/// The checks run in order. Algorithm-independent operations pass unless they are
		/// self-test, and generate and load always fail. Everything else needs a supported
		/// algorithm. A key-driven operation also needs a key, and a secret-key operation needs a
		/// key that is both secret and exportable. Finally, sign and agree are refused for DSA and
		/// HHSMOD. For example, SB_CP_OP_SIGN with SB_ALGORITHM_PK_DSA and a valid key returns
		/// false at that last step.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			bool Result;
			if (SBCryptoProvUtils.__Global.IsAlgorithmIndependentOperation(Operation))
			{
				Result = Operation != SB_CP_OP_SELFTEST;
			}
			else if (Operation == SB_CP_OP_GENERATE || Operation == SB_CP_OP_LOAD)
			{
				Result = false;
			}
			else if (IsAlgorithmSupported(Algorithm, Mode))
			{
				if (SBCryptoProvUtils.__Global.IsKeyDrivenOperation(Operation))
				{
					if (Key != null)
					{
						if (SBCryptoProvUtils.__Global.IsSecretKeyOperation(Operation))
						{
							Result = Key.IsSecret && Key.IsExportable;
						}
						else
						{
							Result = true;
						}
						if (Result)
						{
							if (Operation == SB_CP_OP_SIGN || Operation == SB_CP_OP_AGREE)
							{
								Result = Algorithm != SB_ALGORITHM_PK_DSA && Algorithm != SB_ALGORITHM_PK_HHSMOD;
							}
						}
					}
					else
					{
						Result = false;
					}
				}
				else
				{
					Result = true;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}
		
		/// <summary>
		/// An unresolved OID reaches the integer overload as SB_ALGORITHM_UNKNOWN, where only
		/// algorithm-independent operations can still succeed.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			int Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			bool Result = IsOperationSupported(Operation, Alg, Mode, Key, Params);
			return Result;
		}
		
		/// <summary>
		/// Hash and MAC codes answer only the digest-size property, given in bits, and throw for
		/// any other property. Symmetric codes answer the default key size or the block size from a
		/// temporary factory. An unrecognized property for a symmetric code returns null without an
		/// error. Public-key and unknown codes throw.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			TElBuiltInSymmetricCryptoFactory TmpFactory;
			int KeySize = 0;
			int BlockSize = 0;
			byte[] Result = default(byte[]);
			if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
				{
					Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(SBUtils.__Global.GetDigestSizeBits(Algorithm));
				}
				else
				{
					throw new EElCryptoProviderError(88090, "Unknown algorithm property ({0})", SBUtils.__Global.BinaryToString(PropID));
				}
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				TmpFactory = ((TElBuiltInSymmetricCryptoFactory) CreateSymmetricCryptoFactory());
				try
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
					{
						TmpFactory.GetDefaultKeyAndBlockLengths(Algorithm, ref KeySize, ref BlockSize);
						Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(KeySize);
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
					{
						TmpFactory.GetDefaultKeyAndBlockLengths(Algorithm, ref KeySize, ref BlockSize);
						Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(BlockSize);
					}
				}
				finally
				{
					object FactoryRef = TmpFactory;
					SBUtils.__Global.FreeAndNil(ref FactoryRef);
					TmpFactory = (TElBuiltInSymmetricCryptoFactory) FactoryRef;
				}
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// Unlike the integer overload, an unresolved OID is reported in the error by its text
		/// form.
		/// </summary>
		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			int Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			byte[] Result;
			if (Alg != SB_ALGORITHM_UNKNOWN)
			{
				Result = GetAlgorithmProperty(Alg, Mode, PropID);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// The symmetric test runs first, so DES and RC2 are classed as weak symmetric before the
		/// public-key and hash tests are reached.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			int Result;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				if (Algorithm == SB_ALGORITHM_CNT_DES || Algorithm == SB_ALGORITHM_CNT_RC2)
				{
					Result = SB_ALGORITHM_CLS_SYMMETRIC_WEAK;
				}
				else
				{
					Result = SB_ALGORITHM_CLS_SYMMETRIC;
				}
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				Result = SB_ALGORITHM_CLS_PKI;
			}
			else if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				Result = SB_ALGORITHM_CLS_HASH;
			}
			else
			{
				Result = SB_ALGORITHM_CLS_UNKNOWN;
			}
			return Result;
		}
		
		/// <summary>
		/// An unresolved OID yields the unknown class instead of an error.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			int Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			int Result;
			if (Alg != SB_ALGORITHM_UNKNOWN)
			{
				Result = GetAlgorithmClass(Alg);
			}
			else
			{
				Result = SB_ALGORITHM_CLS_UNKNOWN;
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the process-wide built-in provider, not this instance.
		/// </summary>
		public override TElCustomCryptoProvider GetDefaultInstance()
		{
			TElCustomCryptoProvider Result = SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider();
			return Result;
		}
		
		/// <summary>
		/// Empty OID and parameter arrays tell InternalCreateKey to derive the symmetric OID from
		/// the code.
		/// </summary>
		public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoKey Result = _this.InternalCreateKey(Algorithm, Mode, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), Params);
			return Result;
		}
		
		/// <summary>
		/// Passes SB_ALGORITHM_UNKNOWN and mode 0, so the algorithm is taken from AlgOID.
		/// </summary>
		public override TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoKey Result = _this.InternalCreateKey(SB_ALGORITHM_UNKNOWN, 0, AlgOID, AlgParams, Params);
			return Result;
		}
		
		/// <summary>
		/// Rejects keys this provider does not own. The IndexOf guard keeps the list free of
		/// duplicates if Clone returns an object that is already recorded. DoCreateObject fires
		/// after the clone has been registered.
		/// </summary>
		public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
		{
			TElBuiltInCryptoProvider _this = this;
			if (!OwnsObject(Key))
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			TElCustomCryptoKey Result = Key.Clone(null);
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FKeys.IndexOf(Result) < 0)
					{
						FKeys.Add(Result);
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			_this.DoCreateObject(Result);
			return Result;
		}
		
		/// <summary>
		/// A key this provider does not own is ignored, and the caller's reference is left as it
		/// is. For an owned key, DoDestroyObject fires before the key leaves FKeys, and the
		/// caller's variable receives the value FreeAndNil leaves.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			if (OwnsObject(Key))
			{
				_this.DoDestroyObject(Key);
				FLock.WaitToWrite();
				try
				{
					i = FKeys.IndexOf(Key);
					if (i >= 0)
					{
						FKeys.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				object KeyRef = Key;
				SBUtils.__Global.FreeAndNil(ref KeyRef);
				Key = (TElCustomCryptoKey) KeyRef;
			}
		}
		
		/// <summary>
		/// A built-in key that belongs to a container is removed through that container. The
		/// caller's reference is cleared in finally, even if RemoveKey throws. Any other key goes
		/// through ReleaseKey.
		/// </summary>
		public override void DeleteKey(ref TElCustomCryptoKey Key)
		{
			if (Key is TElBuiltInCryptoKey && !(((TElBuiltInCryptoKey) Key).FKeyContainer == null))
			{
				try
				{
					((TElBuiltInCryptoKey) Key).FKeyContainer.RemoveKey(Key, null);
				}
				finally
				{
					Key = null;
				}
			}
			else
			{
				ReleaseKey(ref Key);
			}
		}
		
		/// <summary>
		/// Decrypts EncKey with Key under KeyAlgOID and returns a new key of the EncKeyAlgOID
		/// algorithm holding the plaintext. The first Decrypt call passes a null buffer and KeySize
		/// 0 and is used only to fill KeySize. KeyData is sized from that value, the second pass
		/// writes the data, and the array is then cut to the length that pass reports. The first
		/// pass passes no progress callback; only the second pass passes ProgressFunc and
		/// ProgressData.
		/// </summary>
		public override TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int KeySize;
			byte[] KeyData = null;
			TElCustomCryptoKey Result;
			if (IsOperationSupported(SB_CP_OP_DECRYPT, KeyAlgOID, KeyAlgParams, 0, Key, Params))
			{
				KeySize = 0;
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref KeyData, 0, ref KeySize, Params, null, null);
				SBUtils.__Global.SetLength(ref KeyData, KeySize);
				Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref KeyData, 0, ref KeySize, Params, ProgressFunc, ProgressData);
				SBUtils.__Global.SetLength(ref KeyData, KeySize);
				Result = CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
				Result.Value = KeyData;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88067, "Decryption failed");
			}
			return Result;
		}
		
		/// <summary>
		/// Each parameter pair becomes an object property. Objects are recorded under the same
		/// StoreKeys flag used for keys.
		/// </summary>
		public override TElCustomCryptoObject CreateObject(TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			TElCustomCryptoObject RetVal = new TElBuiltInCryptoObject(this);
			if (Params != null)
			{
				int stop = Params.Count - 1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						RetVal.SetObjectProp(Params.get_OIDs(i), Params[i]);
						i++;
					}
					while (i != stop);
				}
			}
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					FObjects.Add(RetVal);
				}
				finally
				{
					FLock.Done();
				}
			}
			_this.DoCreateObject(RetVal);
			return RetVal;
		}
		
		/// <summary>
		/// Same ownership check and duplicate-free registration as CloneKey, using FObjects.
		/// </summary>
		public override TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj)
		{
			if (!OwnsObject(Obj))
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			TElCustomCryptoObject Result = Obj.Clone(null);
			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FObjects.IndexOf(Result) < 0)
					{
						FObjects.Add(Result);
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Mirrors ReleaseKey for objects; objects it does not own are ignored.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			if (OwnsObject(Obj))
			{
				_this.DoDestroyObject(Obj);
				FLock.WaitToWrite();
				try
				{
					i = FObjects.IndexOf(Obj);
					if (i >= 0)
					{
						FObjects.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				object ObjRef = Obj;
				SBUtils.__Global.FreeAndNil(ref ObjRef);
				Obj = (TElCustomCryptoObject) ObjRef;
			}
		}
		
		/// <summary>
		/// Objects held by a container are removed through it, and the caller's reference is
		/// cleared even on failure; other objects are released.
		/// </summary>
		public override void DeleteObject(ref TElCustomCryptoObject Obj)
		{
			if (Obj is TElBuiltInCryptoObject && !(((TElBuiltInCryptoObject) Obj).FKeyContainer == null))
			{
				try
				{
					((TElBuiltInCryptoObject) Obj).FKeyContainer.RemoveObject(Obj, null);
				}
				finally
				{
					Obj = null;
				}
			}
			else
			{
				ReleaseObject(ref Obj);
			}
		}
		
		/// <summary>
		/// The context is built only for a supported algorithm. If priming it throws, the context
		/// is freed before the exception is rethrown, so the caller never receives a
		/// half-initialized context. Registration and DoCreateObject follow only after success.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				Result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					_this.InternalEncryptInit(Result);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// Same flow as the integer overload; an unsupported OID is reported by its text form.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				Result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					_this.InternalEncryptInit(Result);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// Same flow as EncryptInit, but primes the context through InternalDecryptInit.
		/// </summary>
		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				Result = new TElBuiltInCryptoContext(Algorithm, Mode, Key, this, Params);
				try
				{
					_this.InternalDecryptInit(Result);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// OID form of DecryptInit, with the same cleanup on failure.
		/// </summary>
		public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				Result = new TElBuiltInCryptoContext(AlgOID, AlgParams, Mode, Key, this, Params);
				try
				{
					_this.InternalDecryptInit(Result);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// Signing always checks support and builds the context with mode 0. Non-asymmetric
		/// algorithms are rejected in InternalSignInit, and the context is freed before the error
		/// propagates.
		/// </summary>
		public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				Result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					_this.InternalSignInit(Result, Detached);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// OID form of SignInit, also using mode 0.
		/// </summary>
		public override TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				Result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					_this.InternalSignInit(Result, Detached);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// Verification follows the same pattern as SignInit. SigSize decides, inside
		/// InternalVerifyInit, which of the two verify operations the context is given.
		/// </summary>
		public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				Result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				try
				{
					_this.InternalVerifyInit(Result, SigBuffer, SigStartIndex, SigSize);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// OID form of VerifyInit.
		/// </summary>
		public override TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				Result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				try
				{
					_this.InternalVerifyInit(Result, SigBuffer, SigStartIndex, SigSize);
				}
				catch (Exception)
				{
					object ContextRef = Result;
					SBUtils.__Global.FreeAndNil(ref ContextRef);
					Result = (TElCustomCryptoContext) ContextRef;
					throw;
				}
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// Symmetric contexts stream through the engine, which sets OutSize itself. Asymmetric
		/// contexts produce no output here: input is appended to FSpool and OutSize is 0. A null
		/// OutBuffer is a size query that stores nothing and reports 1. For example, updates of 10
		/// and 6 bytes leave a 16-byte spool for EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int OldLen;
			TElBuiltInCryptoContext _Ctx;
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
				{
					((TElBuiltInCryptoContext) Context).FSymCrypto.EncryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
				}
				else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
				{
					_Ctx = (TElBuiltInCryptoContext) Context;
					if (OutBuffer != null)
					{
						OldLen = _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0;
						SBUtils.__Global.SetLength(ref _Ctx.FSpool, OldLen + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Ctx.FSpool, OldLen, InSize);
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// Same spooling rules as EncryptUpdate; the spool is decrypted as a whole in DecryptFinal.
		/// </summary>
		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int OldLen;
			TElBuiltInCryptoContext _Ctx;
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
				{
					((TElBuiltInCryptoContext) Context).FSymCrypto.DecryptUpdate(InBuffer, InStartIndex, InSize, ref OutBuffer, OutStartIndex, ref OutSize);
				}
				else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
				{
					if (OutBuffer != null)
					{
						_Ctx = (TElBuiltInCryptoContext) Context;
						OldLen = _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0;
						SBUtils.__Global.SetLength(ref _Ctx.FSpool, OldLen + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, _Ctx.FSpool, OldLen, InSize);
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// Only asymmetric contexts are accepted. Data goes straight to the PKI engine instead of a
		/// spool, and a null OutBuffer reports 1 without feeding the engine.
		/// </summary>
		public override void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
				{
					if (OutBuffer != null)
					{
						((TElBuiltInCryptoContext) Context).FPKICrypto.SignUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// Same convention as SignUpdate, feeding the verifier.
		/// </summary>
		public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
				{
					if (OutBuffer != null)
					{
						((TElBuiltInCryptoContext) Context).FPKICrypto.VerifyUpdate(InBuffer, InStartIndex, InSize);
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// The symmetric engine finalizes directly. For asymmetric contexts the whole spool is
		/// first encrypted into a temporary, and Tmp is treated as the needed length. A null Buffer
		/// gets that length, raised to 1 if it is zero. A provided Buffer smaller than Tmp throws,
		/// and otherwise the spool is encrypted a second time into Buffer. For example, Tmp 256
		/// with Size 128 raises Buffer too small. The temporary is released in finally.
		/// </summary>
		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int Tmp = 0;
			TElBuiltInCryptoContext _Ctx;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
					{
						((TElBuiltInCryptoContext) Context).FSymCrypto.FinalizeEncryption(ref Buffer, StartIndex, ref Size);
					}
					else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
					{
						_Ctx = (TElBuiltInCryptoContext) Context;
						Tmp = 0;
						_Ctx.FPKICrypto.Encrypt(_Ctx.FSpool, 0, _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0, ref TmpBuf, 0, ref Tmp);
						if (Buffer == null)
						{
							Size = Tmp;
							if (Size == 0)
							{
								Size = 1;
							}
						}
						else
						{
							if (Size < Tmp)
							{
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
							((TElBuiltInCryptoContext) Context).FPKICrypto.Encrypt(_Ctx.FSpool, 0, _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0, ref Buffer, StartIndex, ref Size);
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// Mirrors EncryptFinal. The spool is decrypted once to learn the length, and again into
		/// Buffer when that buffer is large enough.
		/// </summary>
		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int Tmp = 0;
			TElBuiltInCryptoContext _Ctx;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxSymmetric)
					{
						((TElBuiltInCryptoContext) Context).FSymCrypto.FinalizeDecryption(ref Buffer, StartIndex, ref Size);
					}
					else if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
					{
						_Ctx = (TElBuiltInCryptoContext) Context;
						Tmp = 0;
						_Ctx.FPKICrypto.Decrypt(_Ctx.FSpool, 0, _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0, ref TmpBuf, 0, ref Tmp);
						if (Buffer == null)
						{
							Size = Tmp;
							if (Size == 0)
							{
								Size = 1;
							}
						}
						else
						{
							if (Size < Tmp)
							{
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
							_Ctx.FPKICrypto.Decrypt(_Ctx.FSpool, 0, _Ctx.FSpool != null ? _Ctx.FSpool.Length : 0, ref Buffer, StartIndex, ref Size);
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// Same two-pass sizing as the asymmetric branch of EncryptFinal, applied to SignFinal on
		/// the PKI engine; only asymmetric contexts are valid.
		/// </summary>
		public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int Tmp;
			byte[] TmpBuf = null;
			try
			{
				if (Context is TElBuiltInCryptoContext)
				{
					if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
					{
						Tmp = 0;
						((TElBuiltInCryptoContext) Context).FPKICrypto.SignFinal(ref TmpBuf, 0, ref Tmp);
						if (Buffer == null)
						{
							Size = Tmp;
							if (Size == 0)
							{
								Size = 1;
							}
						}
						else
						{
							if (Size < Tmp)
							{
								throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
							}
							((TElBuiltInCryptoContext) Context).FPKICrypto.SignFinal(ref Buffer, StartIndex, ref Size);
						}
					}
					else
					{
						throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
		}
		
		/// <summary>
		/// The contents of Buffer are not used; a non-null Buffer only selects the real check. A
		/// null Buffer returns SB_BUILTIN_CP_E_BUFFER_TOO_SMALL with Size 1, while a real check
		/// returns the engine's result with Size 0.
		/// </summary>
		public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int Result;
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType == TSBBuiltInCryptoContextType.ccxAsymmetric)
				{
					if (Buffer != null)
					{
						Result = ((TElBuiltInCryptoContext) Context).FPKICrypto.VerifyFinal();
						Size = 0;
					}
					else
					{
						Result = SB_BUILTIN_CP_E_BUFFER_TOO_SMALL;
						Size = 1;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			return Result;
		}
		
		/// <summary>
		/// IsAlgorithmSupported also accepts symmetric and public-key codes, so a second test
		/// limits this method to hash and MAC codes. No init step follows construction, so the
		/// context is used exactly as its constructor leaves it.
		/// </summary>
		public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(Algorithm, 0))
			{
				if (!(SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)))
				{
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported hash algorithm ({0})", Algorithm);
				}
				Result = new TElBuiltInCryptoContext(Algorithm, 0, Key, this, Params);
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			}
			return Result;
		}
		
		/// <summary>
		/// The OID is resolved again to apply the hash-or-MAC limit.
		/// </summary>
		public override TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElBuiltInCryptoProvider _this = this;
			int Alg;
			TElCustomCryptoContext Result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
				if (!(SBConstants.__Global.IsHashAlgorithm(Alg) || SBConstants.__Global.IsMACAlgorithm(Alg)) && Alg != SB_ALGORITHM_UNKNOWN)
				{
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported hash algorithm ({0})", Alg);
				}
				Result = new TElBuiltInCryptoContext(AlgOID, AlgParams, 0, Key, this, Params);
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FContexts.Add(Result);
					}
					finally
					{
						FLock.Done();
					}
				}
				_this.DoCreateObject(Result);
			}
			else
			{
				throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return Result;
		}
		
		/// <summary>
		/// Only contexts of hash type accept data, which goes to the context's hash function.
		/// </summary>
		public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType != TSBBuiltInCryptoContextType.ccxHash)
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				((TElBuiltInCryptoContext) Context).FHashFunction.Update(Buffer, StartIndex, Size);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// The digest from Finish is copied, so the caller gets an array of its own.
		/// </summary>
		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] Result;
			if (Context is TElBuiltInCryptoContext)
			{
				if (((TElBuiltInCryptoContext) Context).FContextType != TSBBuiltInCryptoContextType.ccxHash)
				{
					throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
				}
				Result = SBUtils.__Global.CloneArray(((TElBuiltInCryptoContext) Context).FHashFunction.Finish());
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
			return Result;
		}
		
		/// <summary>
		/// Unlike ReleaseKey, a context that is not built-in or belongs to another provider raises
		/// an error instead of being ignored. Here the context leaves FContexts before
		/// DoDestroyObject fires, which is the opposite order to keys and objects.
		/// </summary>
		public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			if (Context is TElBuiltInCryptoContext && ((TElCustomCryptoContext) Context).CryptoProvider == this)
			{
				FLock.WaitToWrite();
				try
				{
					i = FContexts.IndexOf(Context);
					if (i >= 0)
					{
						FContexts.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				_this.DoDestroyObject(Context);
				object ContextRef = Context;
				SBUtils.__Global.FreeAndNil(ref ContextRef);
				Context = (TElCustomCryptoContext) ContextRef;
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88074, "Invalid context");
			}
		}
		
		/// <summary>
		/// Only the default and transactional access modes are allowed. The effective adapter is
		/// assigned before CreateNew so the container can use it. A failed creation frees the
		/// container and rethrows. Successful containers are always registered, whatever StoreKeys
		/// is set to.
		/// </summary>
		public override TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoKeyContainer Result = null;
			if (AccessMode != TSBKeyContainerAccessMode.kcamDefault && AccessMode != TSBKeyContainerAccessMode.kcamTransactional)
			{
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			}
			Result = new TElBuiltInCryptoKeyContainer(this);
			try
			{
				((TElBuiltInCryptoKeyContainer) Result).FileSystemAdapter = _this.CurrentFSAdapter();
				((TElBuiltInCryptoKeyContainer) Result).CreateNew(Persistent, ID, AccessMode, Params);
			}
			catch (Exception)
			{
				object ContainerRef = Result;
				SBUtils.__Global.FreeAndNil(ref ContainerRef);
				Result = (TElCustomCryptoKeyContainer) ContainerRef;
				throw;
			}
			FLock.WaitToWrite();
			try
			{
				FContainers.Add(Result);
			}
			finally
			{
				FLock.Done();
			}
			_this.DoCreateObject(Result);
			return Result;
		}
		
		/// <summary>
		/// Same flow as CreateKeyContainer, but it opens an existing container by ID and can open
		/// it read-only.
		/// </summary>
		public override TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			TElCustomCryptoKeyContainer Result = null;
			if (AccessMode != TSBKeyContainerAccessMode.kcamDefault && AccessMode != TSBKeyContainerAccessMode.kcamTransactional)
			{
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			}
			Result = new TElBuiltInCryptoKeyContainer(this);
			try
			{
				((TElBuiltInCryptoKeyContainer) Result).FileSystemAdapter = _this.CurrentFSAdapter();
				((TElBuiltInCryptoKeyContainer) Result).Open(ID, AccessMode, ReadOnly, Params);
			}
			catch (Exception)
			{
				object ContainerRef = Result;
				SBUtils.__Global.FreeAndNil(ref ContainerRef);
				Result = (TElCustomCryptoKeyContainer) ContainerRef;
				throw;
			}
			FLock.WaitToWrite();
			try
			{
				FContainers.Add(Result);
			}
			finally
			{
				FLock.Done();
			}
			_this.DoCreateObject(Result);
			return Result;
		}
		
		/// <summary>
		/// Owned containers are unregistered and closed. The container is freed in finally, so it
		/// is released even if Close throws. Containers it does not own are ignored.
		/// </summary>
		public override void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			if (OwnsObject(KeyContainer))
			{
				_this.DoDestroyObject(KeyContainer);
				FLock.WaitToWrite();
				try
				{
					i = FContainers.IndexOf(KeyContainer);
					if (i >= 0)
					{
						FContainers.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				try
				{
					((TElBuiltInCryptoKeyContainer) KeyContainer).Close((TElCPParameters) null);
				}
				finally
				{
					object ContainerRef = KeyContainer;
					SBUtils.__Global.FreeAndNil(ref ContainerRef);
					KeyContainer = (TElCustomCryptoKeyContainer) ContainerRef;
				}
			}
		}
		
		/// <summary>
		/// Like ReleaseKeyContainer, but after closing it also deletes the container's storage. A
		/// failure in Close skips the delete but still frees the object.
		/// </summary>
		public override void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
		{
			TElBuiltInCryptoProvider _this = this;
			int i;
			if (OwnsObject(KeyContainer))
			{
				_this.DoDestroyObject(KeyContainer);
				FLock.WaitToWrite();
				try
				{
					i = FContainers.IndexOf(KeyContainer);
					if (i >= 0)
					{
						FContainers.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				try
				{
					((TElBuiltInCryptoKeyContainer) KeyContainer).Close((TElCPParameters) null);
					if (KeyContainer is TElBuiltInCryptoKeyContainer)
					{
						((TElBuiltInCryptoKeyContainer) KeyContainer).Delete((TElCPParameters) null);
					}
				}
				finally
				{
					object ContainerRef = KeyContainer;
					SBUtils.__Global.FreeAndNil(ref ContainerRef);
					KeyContainer = (TElCustomCryptoKeyContainer) ContainerRef;
				}
			}
		}
		
		/// <summary>
		/// Returns zero and leaves IDList unchanged.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, TElCPParameters Params = null)
		{
			int Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Same as the other overload, whatever StartIndex and MaxCount are.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			int Result = 0;
			return Result;
		}
		
		/// <summary>
		/// Under the random lock, the current generator is freed and replaced. The new one is then
		/// seeded in turn with the caller's data, the time seed from RandomSeedTime and the
		/// generator's own system seed.
		/// </summary>
		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null)
		{
			TElBuiltInCryptoProvider _this = this;
			FRandomAccess.WaitToWrite();
			try
			{
				object RandomRef = FRandom;
				SBUtils.__Global.FreeAndNil(ref RandomRef);
				FRandom = (TElRandom) RandomRef;
				FRandom = new TElRandom();
				RandomSeed(BaseData, BaseStartIndex, BaseDataSize);
				_this.RandomSeedTime();
				FRandom.SeedSystem();
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		/// <summary>
		/// Adds caller data to the existing generator state under the random lock.
		/// </summary>
		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				FRandom.Seed(Data, DataStartIndex, DataSize);
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		/// <summary>
		/// Fills Buffer with Size random bytes from the shared generator under the random lock.
		/// </summary>
		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			FRandomAccess.WaitToWrite();
			try
			{
				FRandom.Generate(ref Buffer, Size);
			}
			finally
			{
				FRandomAccess.Done();
			}
		}
		
		/// <summary>
		/// Draws 4 bytes under the random lock. The lock is released before the array in finally.
		/// When MaxValue is 0, the unsigned value is cast straight to int, so 4294967295 becomes
		/// -1. A negative MaxValue uses the signed remainder, whose sign follows the dividend, so
		/// -1 % -10 gives -1. With MaxValue 10, the value 4294967295 gives 5.
		/// </summary>
		public override int RandomGenerate(int MaxValue)
		{
			FRandomAccess.WaitToWrite();
			int Result;
			byte[] B = default(byte[]);
			try
			{
				B = new byte[4];
				FRandom.Generate(ref B, 4);
				// The four random bytes are read as an unsigned value. For a positive MaxValue the
				// reduction is done on the unsigned value, so the result lies in 0 to MaxValue-1.
				Result = (int) System.BitConverter.ToUInt32(B, 0);
				if (MaxValue != 0)
				{
					Result = MaxValue > 0 ? (int) (System.BitConverter.ToUInt32(B, 0) % (uint) MaxValue) : Result % MaxValue;
				}
			}
			finally
			{
				FRandomAccess.Done();
				SBUtils.__Global.ReleaseArray(ref B);
			}
			return Result;
		}
		
		/// <summary>
		/// The getter returns only the explicit adapter and may give null. The setter affects
		/// containers created or opened after the change.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				TElBuiltInCryptoProvider _this = this;
				_this.SetFileSystemAdapter(value);
			}
			
		}
		
		/// <summary>
		/// Handlers are stored with Delegate.Combine and removed with Delegate.Remove on the
		/// backing field.
		/// </summary>
		public event TSBBuiltInCryptoProvProtectionPasswordNeededEvent OnProtectionPasswordNeeded
		{
			add
			{
				FOnProtectionPasswordNeeded = (TSBBuiltInCryptoProvProtectionPasswordNeededEvent) Delegate.Combine(FOnProtectionPasswordNeeded, value);
			}
			remove
			{
				FOnProtectionPasswordNeeded = (TSBBuiltInCryptoProvProtectionPasswordNeededEvent) Delegate.Remove(FOnProtectionPasswordNeeded, value);
			}
		}
		
		public event TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent OnUnprotectionPasswordNeeded
		{
			add
			{
				FOnUnprotectionPasswordNeeded = (TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent) Delegate.Combine(FOnUnprotectionPasswordNeeded, value);
			}
			remove
			{
				FOnUnprotectionPasswordNeeded = (TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent) Delegate.Remove(FOnUnprotectionPasswordNeeded, value);
			}
		}
		
		public event TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent OnUnprotectionPasswordInvalid
		{
			add
			{
				FOnUnprotectionPasswordInvalid = (TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent) Delegate.Combine(FOnUnprotectionPasswordInvalid, value);
			}
			remove
			{
				FOnUnprotectionPasswordInvalid = (TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent) Delegate.Remove(FOnUnprotectionPasswordInvalid, value);
			}
		}
		
		/// <summary>
		/// Every instance reports the same shared metaclass singleton.
		/// </summary>
		public override TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoProvider.MetaClass.Instance;
		}
		
		/// <summary>
		/// Passes this provider's metaclass to Meta.DoSetAsDefault; the instance SetAsDefault above
		/// passes the built-in metaclass itself.
		/// </summary>
		public static void SetAsDefaultFor(TElCustomCryptoProvider.MetaClass Meta)
		{
			Meta.DoSetAsDefault(TElBuiltInCryptoProvider.MetaClass.Instance);
		}
	}
}
