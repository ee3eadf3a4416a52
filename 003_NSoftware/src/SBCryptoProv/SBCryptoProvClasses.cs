/*
 * Defines the abstract base pair behind pluggable crypto providers: a context that holds
 * per-operation settings, and a provider that creates keys, objects, key containers and contexts.
 * The provider's one-shot Encrypt, Decrypt, Sign, Verify, VerifyDetached and Hash methods each
 * open a context with the matching Init call, drive Update and Final on it, and release it in a
 * finally block. A derived provider therefore implements the abstract Init/Update/Final primitives
 * and inherits the one-shot methods. Each provider draws a random 16-byte identifier at
 * construction, and OwnsObject matches it against the owner identifier stored in keys, containers
 * and objects. A nested metaclass singleton routes SetAsDefault to the global default provider
 * type setting.
 */
using System;

using SBBaseClasses;
using SBCryptoProviderErrorExceptions;
using SBCryptoProviderOptions;
using SBMath;
using SBRandom;
using SBStringList;
using SBStrUtils;
using SBTypes;
using SBUtils;

using SBCryptoProvBase;
using SBCryptoProvDefault;

using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBStrUtils.__Global;

namespace SBCryptoProv
{
	/// <summary>
	/// Per-operation state returned by the provider's Init methods and passed back into its Update,
	/// Final and ReleaseCryptoContext calls. The public properties only forward to the abstract
	/// accessors, so each derived context decides which settings it accepts and what a setter does
	/// with a value it cannot use.
	/// </summary>
	public abstract class TElCustomCryptoContext : TSBDisposableBase
	{
		/// <summary>
		/// Back reference returned by both CryptoProvider and Provider. Nothing in this class
		/// assigns it, so it stays null unless derived code sets it.
		/// </summary>
		protected internal TElCustomCryptoProvider FProvider;

		protected internal abstract int GetAlgorithm();

		protected internal abstract int GetAlgorithmClass();

		protected internal abstract int GetKeySize();

		protected internal abstract void SetKeySize(int Value);

		protected internal abstract int GetBlockSize();

		protected internal abstract void SetBlockSize(int Value);

		protected internal abstract int GetDigestSize();

		protected internal abstract void SetDigestSize(int Value);

		protected internal abstract int GetMode();

		protected internal abstract void SetMode(int Value);

		protected internal abstract int GetPadding();

		protected internal abstract void SetPadding(int Value);

		public abstract byte[] GetContextProp(byte[] PropID, byte[] Default = null);

		public abstract void SetContextProp(byte[] PropID, byte[] Value);

		public abstract TElCustomCryptoContext Clone(TElCPParameters Params = null);

		/// <summary>
		/// The provider's one-shot methods call this when the caller passes a null output buffer,
		/// and they cast the long result to int before storing it in OutSize.
		/// </summary>
		public abstract long EstimateOutputSize(long InSize);

		public int Algorithm
		{
			get
			{
				return this.GetAlgorithm();
			}
		}

		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FProvider;
			}
		}

		public int KeySize
		{
			get
			{
				return this.GetKeySize();
			}
			set
			{
				this.SetKeySize(value);
			}
		}

		public int BlockSize
		{
			get
			{
				return this.GetBlockSize();
			}
			set
			{
				this.SetBlockSize(value);
			}
		}

		public int DigestSize
		{
			get
			{
				return this.GetDigestSize();
			}
			set
			{
				this.SetDigestSize(value);
			}
		}

		public int Mode
		{
			get
			{
				return this.GetMode();
			}
			set
			{
				this.SetMode(value);
			}
		}

		public int Padding
		{
			get
			{
				return this.GetPadding();
			}
			set
			{
				this.SetPadding(value);
			}
		}

		public int AlgorithmClass
		{
			get
			{
				return GetAlgorithmClass();
			}
		}

		/// <summary>
		/// Returns the same field as CryptoProvider, so the two properties always give the
		/// identical reference.
		/// </summary>
		public TElCustomCryptoProvider Provider
		{
			get
			{
				return FProvider;
			}
		}
	}

	/// <summary>
	/// Base for every crypto provider. It owns an options object and a random identity, and it
	/// raises create/destroy notifications. It declares the key, object, container, context and
	/// random-number primitives, and builds the one-shot convenience operations on top of them.
	/// </summary>
	public abstract class TElCustomCryptoProvider : TSBControlBase
	{
		/// <summary>
		/// Exposed through CryptoProviderManager, whose setter stores any value, null included,
		/// without checks.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		private bool fxg;

		/// <summary>
		/// Filled with 16 random bytes by each constructor. OwnsObject compares it with an object's
		/// FOwnerUniqueID, so two providers share ownership only if their random bytes coincide.
		/// </summary>
		protected internal byte[] FUniqueID;

		protected internal TSBMathProgressFunc FOnProgress;

		/// <summary>
		/// Backing delegate for the OnCreateObject event. DoCreateObject invokes it, and it is null
		/// while no handler is attached.
		/// </summary>
		protected internal TSBCryptoProviderObjectEvent FOnCreateObject;

		protected internal TSBCryptoProviderObjectEvent FOnDestroyObject;

		/// <summary>
		/// Owned by the provider: each constructor creates it through CreateOptions, and Destroy
		/// frees it.
		/// </summary>
		protected internal TElCustomCryptoProviderOptions FOptions;

		/// <summary>
		/// Set to true by both constructors and otherwise only read or written through Enabled.
		/// Nothing in this class consults it before an operation.
		/// </summary>
		protected internal bool FEnabled;

		public abstract int GetAlgorithmClass(int Algorithm);

		public abstract int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams);

		/// <summary>
		/// Algorithms are named either by an integer constant or by an OID plus parameter bytes.
		/// The same pair of overloads runs through every Init and one-shot method below.
		/// </summary>
		public abstract TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null);

		public abstract TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null);

		public abstract TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key);

		/// <summary>
		/// Release and Delete take the variable by ref, so an implementation can clear the caller's
		/// reference after freeing the key.
		/// </summary>
		public abstract void ReleaseKey(ref TElCustomCryptoKey Key);

		public abstract void DeleteKey(ref TElCustomCryptoKey Key);

		public abstract TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoObject CreateObject(TElCPParameters Params = null);

		public abstract TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj);

		public abstract void ReleaseObject(ref TElCustomCryptoObject Obj);

		public abstract void DeleteObject(ref TElCustomCryptoObject Obj);

		public abstract TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null);

		public abstract TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null);

		public abstract void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer);

		public abstract void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer);

		public abstract int ListKeyContainers(TElStringList IDList, TElCPParameters Params = null);

		public abstract int ListKeyContainers(TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null);

		/// <summary>
		/// Each Init returns a context that must later go to ReleaseCryptoContext. The one-shot
		/// methods below guarantee this with try/finally.
		/// </summary>
		public abstract TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		/// <summary>
		/// The signature is supplied at init time. Verify passes null with zero offset and size,
		/// while VerifyDetached passes the caller's detached signature range.
		/// </summary>
		public abstract TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		/// <summary>
		/// As the one-shot methods use them, OutSize carries the room available on entry and the
		/// number of bytes written on return, and OutBuffer is passed by ref.
		/// </summary>
		public abstract void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		/// <summary>
		/// Returns an integer result code, which Verify and VerifyDetached hand back unchanged to
		/// their caller.
		/// </summary>
		public abstract int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		/// <summary>
		/// The digest comes back as a returned array, and HashUpdate has no output parameters, so
		/// hashing needs no output-size negotiation.
		/// </summary>
		public abstract byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null);

		public abstract void ReleaseCryptoContext(ref TElCustomCryptoContext Context);

		public abstract void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null);

		public abstract void RandomSeed(byte[] Data, int DataStartIndex, int DataSize);

		public abstract void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size);

		public abstract int RandomGenerate(int MaxValue);

		/// <summary>
		/// Raises OnCreateObject with this provider as sender; with no handlers attached it does
		/// nothing.
		/// </summary>
		protected internal void DoCreateObject(Object Obj)
		{
			if (FOnCreateObject != null)
				FOnCreateObject(this, Obj);
		}

		protected internal void DoDestroyObject(Object Obj)
		{
			if (FOnDestroyObject != null)
				FOnDestroyObject(this, Obj);
		}

		/// <summary>
		/// Passes the base metaclass Instance as Self. SetDefaultType ignores Self and forwards
		/// only Value.
		/// </summary>
		protected internal static void DoSetAsDefault(TElCustomCryptoProvider.MetaClass Value)
		{ SetDefaultType(TElCustomCryptoProvider.MetaClass.Instance, Value); }

		/// <summary>
		/// Factory hook called from both constructors before Init, so an override can supply a
		/// derived options type. It runs inside the base constructor, so fields assigned in a
		/// derived constructor body are not yet set when it is called.
		/// </summary>
		protected internal virtual TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElCustomCryptoProviderOptions();
		}

		/// <summary>
		/// The order matters: options are created and the unique ID is filled before Init runs, so
		/// an Init override can read both.
		/// </summary>
		public TElCustomCryptoProvider()
		{
			FOptions = CreateOptions();
			FEnabled = true;
			SetLength(ref FUniqueID, 16);
			// The count is the length of the array just sized to 16, with zero used if it were
			// null, so the whole identifier is randomized.
			SBRndGenerate(FUniqueID, 0, ((FUniqueID != null) ? ((byte[])FUniqueID).Length : 0));
			Init();
			fxg = false;
		}

		/// <summary>
		/// Builds its own options object through CreateOptions and takes the caller's settings via
		/// Assign. The caller's Options instance is never stored, and Destroy frees only the
		/// provider's own object.
		/// </summary>
		public TElCustomCryptoProvider(TElCustomCryptoProviderOptions Options)
		{
			FOptions = CreateOptions();
			FOptions.Assign(Options);
			FEnabled = true;
			SetLength(ref FUniqueID, 16);
			SBRndGenerate(FUniqueID, 0, ((FUniqueID != null) ? ((byte[])FUniqueID).Length : 0));
			Init();
			fxg = false;
		}

		/// <summary>
		/// Deinit runs first, while FOptions is still alive, so a Deinit override can read the
		/// options. The options are freed next, and the base destructor runs last.
		/// </summary>
		public override void Destroy()
		{
			Deinit();
			// A temporary of type Object is needed because FreeAndNil takes a ref Object, and a C#
			// ref argument must match the parameter type exactly. Whatever FreeAndNil leaves in
			// the temporary is written back to FOptions.
			Object TempOptions = FOptions;
			FreeAndNil(ref TempOptions);
			FOptions = (TElCustomCryptoProviderOptions)TempOptions;
			base.Destroy();
		}

		/// <summary>
		/// Empty hook called at the end of each constructor; Deinit is its counterpart, called at
		/// the start of Destroy.
		/// </summary>
		public virtual void Init()
		{
			
		}

		public virtual void Deinit()
		{
			
		}

		/// <summary>
		/// Starts the default-registration chain with the base metaclass: MakeDefault, then the
		/// metaclass's DoSetAsDefault, then SetDefaultType, then the global
		/// SetDefaultCryptoProviderType.
		/// </summary>
		public static void SetAsDefault()
		{
			MakeDefault(TElCustomCryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// Throws error 88086 unless a derived provider overrides it. Clone below behaves the same
		/// way.
		/// </summary>
		public virtual TElCustomCryptoProvider GetDefaultInstance()
		{
			throw new EElCryptoProviderError(88086, "Failed to instantiate the type");
		}

		public virtual TElCustomCryptoProvider Clone()
		{
			throw new EElCryptoProviderError(88086, "Failed to instantiate the type");
		}

		/// <summary>
		/// Capability queries answer false here, so a derived provider that does not override them
		/// reports every algorithm and operation as unsupported.
		/// </summary>
		public virtual bool IsAlgorithmSupported(int Algorithm, int Mode = 0)
		{
			return false;
		}
		
		public virtual bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode = 0)
		{
			return false;
		}

		public virtual bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			return false;
		}

		public virtual bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			return false;
		}

		/// <summary>
		/// Throws error 88081 naming the algorithm. The OID overload formats the name with
		/// OIDToStr.
		/// </summary>
		public virtual byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
		}

		public virtual byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			throw new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", OIDToStr(AlgOID));
		}

		/// <summary>
		/// The base provider has no properties: get and set both throw error 88082 with
		/// BinaryToString(PropID) in the message, so Default is never returned here.
		/// </summary>
		public virtual byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
		{
			throw new EElCryptoProviderError(88082, "Unsupported property ({0})", BinaryToString(PropID));
		}

		public virtual void SetProviderProp(byte[] PropID, byte[] Value)
		{
			throw new EElCryptoProviderError(88082, "Unsupported property ({0})", BinaryToString(PropID));
		}

		/// <summary>
		/// Two-phase call. With a null OutBuffer it encrypts nothing and only sets OutSize to the
		/// context's estimate for InSize. Otherwise it runs EncryptUpdate and then EncryptFinal
		/// into the same buffer, and OutSize ends up as the total bytes written by both.
		/// </summary>
		public virtual void Encrypt(int Algorithm, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = EncryptInit(Algorithm, Mode, Key, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					// A separate counter lets EncryptUpdate report its own byte count while
					// OutSize still holds the caller's full capacity.
					int tmpOutSize = OutSize;
					EncryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					// Example: with capacity 64, if the update writes 48, the final call is given
					// start OutStartIndex+48 and room 16. If it writes 16, OutSize becomes 16+48 =
					// 64.
					OutSize -= tmpOutSize;
					EncryptFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Same size-query and update/final pattern as the integer overload, with the algorithm
		/// named by OID and parameters.
		/// </summary>
		public virtual void Encrypt(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = EncryptInit(AlgOID, AlgParams, Mode, Key, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					EncryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					EncryptFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Mirrors Encrypt using DecryptInit, DecryptUpdate and DecryptFinal, including the
		/// null-buffer size query and the running byte count.
		/// </summary>
		public virtual void Decrypt(int Algorithm, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = DecryptInit(Algorithm, Mode, Key, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					DecryptFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual void Decrypt(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = DecryptInit(AlgOID, AlgParams, Mode, Key, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					DecryptUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					DecryptFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Same pattern with SignUpdate and SignFinal. Detached is used only by SignInit to set up
		/// the context.
		/// </summary>
		public virtual void Sign(int Algorithm, TElCustomCryptoKey Key, bool Detached, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = SignInit(Algorithm, Key, Detached, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					SignUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					SignFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual void Sign(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = SignInit(AlgOID, AlgParams, Key, Detached, Params);
			try
			{
				if (OutBuffer == null)
					OutSize = (int)Context.EstimateOutputSize(InSize);
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					SignUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					SignFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// With a null OutBuffer it sets OutSize from the estimate and returns code 3 without
		/// running verification. Otherwise it returns whatever VerifyFinal reports. TempResult is
		/// assigned on both branches before the context is released.
		/// </summary>
		public virtual int Verify(int Algorithm, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int TempResult;
			// No detached signature is given here, so the null buffer with zero offset and size
			// goes to VerifyInit.
			TElCustomCryptoContext Context = VerifyInit(Algorithm, Key, null, 0, 0, Params);
			try
			{
				if (OutBuffer == null)
				{
					OutSize = (int)Context.EstimateOutputSize(InSize);
					TempResult = 3;
				}
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					TempResult = VerifyFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
			return TempResult;
		}
		
		public virtual int Verify(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			int TempResult;
			TElCustomCryptoContext Context = VerifyInit(AlgOID, AlgParams, Key, null, 0, 0, Params);
			try
			{
				if (OutBuffer == null)
				{
					OutSize = (int)Context.EstimateOutputSize(InSize);
					TempResult = 3;
				}
				else
				{
					int tmpOutStartIndex = OutStartIndex;
					int tmpOutSize = OutSize;
					VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref OutBuffer, tmpOutStartIndex, ref tmpOutSize, Params);
					tmpOutStartIndex += tmpOutSize;
					OutSize -= tmpOutSize;
					TempResult = VerifyFinal(Context, ref OutBuffer, tmpOutStartIndex, ref OutSize, Params);
					OutSize += tmpOutSize;
				}
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
			return TempResult;
		}
		
		/// <summary>
		/// The signature goes to VerifyInit and the data to VerifyUpdate. Any output bytes are
		/// discarded, and only VerifyFinal's result code is returned after the context is released.
		/// </summary>
		public virtual int VerifyDetached(int Algorithm, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = VerifyInit(Algorithm, Key, SigBuffer, SigStartIndex, SigSize, Params);
			try
			{
				byte[] LTemp = null;
				int LTempSize = 0;
				// A null buffer only asks for the output size, so the data goes in with the second
				// call, and the single VerifyFinal gets a non-null buffer.
				VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref LTemp, 0, ref LTempSize, Params);
				// Sizes the scratch buffer to the length the size-query call reported.
				SetLength(ref LTemp, LTempSize);
				VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref LTemp, 0, ref LTempSize, Params);
				// VerifyFinal is given zero room, so only its result code matters here.
				LTempSize = 0;
				return VerifyFinal(Context, ref LTemp, 0, ref LTempSize, Params);
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Passes the data once through VerifyUpdate with a null scratch buffer and zero size. It
		/// then calls VerifyFinal on that same buffer with zero size and returns its code.
		/// </summary>
		public virtual int VerifyDetached(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = VerifyInit(AlgOID, AlgParams, Key, SigBuffer, SigStartIndex, SigSize, Params);
			try
			{
				byte[] LTemp = null;
				int LTempSize = 0;
				VerifyUpdate(Context, InBuffer, InStartIndex, InSize, ref LTemp, 0, ref LTempSize, Params);
				LTempSize = 0;
				return VerifyFinal(Context, ref LTemp, 0, ref LTempSize, Params);
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Hashes the whole range with a single HashUpdate followed by HashFinal. The digest goes
		/// through CloneArray before the finally block releases the context.
		/// </summary>
		public virtual byte[] Hash(int Algorithm, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = HashInit(Algorithm, Key, Params);
			try
			{
				HashUpdate(Context, Buffer, StartIndex, Size, Params);
				return CloneArray(HashFinal(Context, Params));
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		public virtual byte[] Hash(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
		{
			TElCustomCryptoContext Context = HashInit(AlgOID, AlgParams, Key, Params);
			try
			{
				HashUpdate(Context, Buffer, StartIndex, Size, Params);
				return CloneArray(HashFinal(Context, Params));
			}
			finally
			{
				ReleaseCryptoContext(ref Context);
			}
		}
		
		/// <summary>
		/// Returns true only for a key, key container or crypto object whose FOwnerUniqueID equals
		/// this provider's FUniqueID (CompareArrays gives 0). A null or any other type fails every
		/// is-check and yields false.
		/// </summary>
		public virtual bool OwnsObject(Object Obj)
		{
			return ((Obj is TElCustomCryptoKey) && (CompareArrays(((TElCustomCryptoKey)Obj).FOwnerUniqueID, FUniqueID) == 0)) ||
				((Obj is TElCustomCryptoKeyContainer) && (CompareArrays(((TElCustomCryptoKeyContainer)Obj).FOwnerUniqueID, FUniqueID) == 0)) ||
				((Obj is TElCustomCryptoObject) && (CompareArrays(((TElCustomCryptoObject)Obj).FOwnerUniqueID, FUniqueID) == 0));
		}

		public TElCustomCryptoProviderOptions Options
		{
			get
			{
				return FOptions;
			}
		}

		public bool Enabled
		{
			get
			{
				return FEnabled;
			}
			set
			{
				FEnabled = value;
			}
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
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

		/// <summary>
		/// The add and remove accessors combine and remove handlers on the backing field. Removing
		/// the last handler leaves the field null, which DoCreateObject's null check handles.
		/// </summary>
		public event TSBCryptoProviderObjectEvent OnCreateObject
		{
			add
			{
				FOnCreateObject = (TSBCryptoProviderObjectEvent)Delegate.Combine(FOnCreateObject, value);
			}
			remove
			{
				FOnCreateObject = (TSBCryptoProviderObjectEvent)Delegate.Remove(FOnCreateObject, value);
			}
		}

		public event TSBCryptoProviderObjectEvent OnDestroyObject
		{
			add
			{
				FOnDestroyObject = (TSBCryptoProviderObjectEvent)Delegate.Combine(FOnDestroyObject, value);
			}
			remove
			{
				FOnDestroyObject = (TSBCryptoProviderObjectEvent)Delegate.Remove(FOnDestroyObject, value);
			}
		}

		/// <summary>
		/// Returns the base metaclass singleton. It is virtual, so a derived provider can return
		/// its own metaclass.
		/// </summary>
		public virtual TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return TElCustomCryptoProvider.MetaClass.Instance;
		}

		/// <summary>
		/// Self is not used; only Value reaches the global default-type setter.
		/// </summary>
		protected internal static void SetDefaultType(TElCustomCryptoProvider.MetaClass Self, TElCustomCryptoProvider.MetaClass Value)
		{
			SBCryptoProvDefault.__Global.SetDefaultCryptoProviderType(Value);
		}

		/// <summary>
		/// Dispatches through Self's virtual DoSetAsDefault and passes the base Instance as Value.
		/// With the base metaclass this registers the base Instance.
		/// </summary>
		public static void MakeDefault(TElCustomCryptoProvider.MetaClass Self)
		{
			Self.DoSetAsDefault(TElCustomCryptoProvider.MetaClass.Instance);
		}

		public class MetaClass
		{
			public static readonly TElCustomCryptoProvider.MetaClass Instance;

			protected MetaClass()
			{
			}

			/// <summary>
			/// Creates the singleton once, when the metaclass type is first used.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElCustomCryptoProvider.MetaClass();
			}

			public virtual Type ActualType()
			{
				return typeof(TElCustomCryptoProvider);
			}

			protected internal virtual void DoSetAsDefault(TElCustomCryptoProvider.MetaClass Value)
			{
				TElCustomCryptoProvider.SetDefaultType(this, Value);
			}

			public virtual Object @new()
			{
				throw new Exception("abstract method");
			}

			public virtual Object @new(TElCustomCryptoProviderOptions Options)
			{
				throw new Exception("abstract method");
			}

			/// <summary>
			/// Instance form of the static SetAsDefault: it passes this metaclass as Self to
			/// MakeDefault.
			/// </summary>
			public virtual void SetAsDefault()
			{
				TElCustomCryptoProvider.MakeDefault(this);
			}
		}
	}
}
