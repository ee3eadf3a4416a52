/*
 * Runs a symmetric cipher from a pluggable crypto provider over byte arrays and streams, and can
 * Base64-decode the input and Base64-encode the output on the fly. Before a provider context
 * exists, settings such as padding, nonce, tag size and CCM lengths live in fields.
 * InitializeEncryption or InitializeDecryption creates FContext from those fields, and from then
 * on the getters and setters read and write context properties. Work must follow Initialize, then
 * any number of Update calls, then Finalize; Encrypt, Decrypt and the AEAD methods run this
 * sequence themselves, splitting input into chunks and calling OnProgress, which can cancel. Most
 * buffer methods use a two-pass size convention: an output size of 0 returns the size needed and
 * does no cipher work.
 */
using System;
using System.Runtime.InteropServices;

using SBTypes;
using SBConstants;
using SBUtils;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBCustomCrypto;
using SBCryptoProvUtils;
using SBEncoding;

using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBCryptoProvManager.__Global;
using static SBEncoding.__Global;
using static SBStrUtils.__Global;
using static SBSymmetricCrypto.__Global;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// The algorithm is named either by an integer ID or by an OID. In every provider lookup in
	/// this class, a non-empty FAlgOID takes precedence over FAlgID.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSymmetricCrypto : TElCustomCrypto
	{
		/// <summary>
		/// Supplies the key and IV. InitializeEncryption and InitializeDecryption throw when it is
		/// null, and its FProvider can also decide which provider GetSuitableCryptoProvider
		/// returns.
		/// </summary>
		internal TElSymmetricKeyMaterial FKeyMaterial;
		/// <summary>
		/// Multicast delegate built by the OnProgress add and remove accessors; DoProgress calls it
		/// with a ref Cancel flag.
		/// </summary>
		internal TSBProgressEvent FOnProgress;
		/// <summary>
		/// Explicit provider. When it is set, GetSuitableCryptoProvider returns it before
		/// considering the manager or the key material.
		/// </summary>
		internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// When set, this manager decides whether the key material's own provider may be used;
		/// otherwise its DefaultCryptoProvider is used.
		/// </summary>
		internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// Holds SB_ALGORITHM_UNKNOWN when the instance was built from an OID.
		/// </summary>
		internal int FAlgID;
		internal Byte[] FAlgOID;
		/// <summary>
		/// Passed to the provider as SB_CTXPROP_MACALGORITHM only when it differs from
		/// SB_ALGORITHM_UNKNOWN.
		/// </summary>
		internal int FMACAlgorithm;
		/// <summary>
		/// EstimatedOutputSize and the Initialize methods read this field directly, whereas the
		/// Mode property prefers the live context.
		/// </summary>
		internal TSBSymmetricCryptoMode FMode;
		/// <summary>
		/// Null until an Initialize method runs. Each Initialize call releases and replaces it, and
		/// Destroy releases it through the provider that owns it.
		/// </summary>
		internal TElCustomCryptoContext FContext;
		internal TSBSymmetricCipherPadding FPadding;
		/// <summary>
		/// Pre-context copy; the Initialize methods push it into the new context after creation.
		/// </summary>
		internal bool FCTRLittleEndian;
		/// <summary>
		/// Pre-context nonce. It is handed to the provider as a creation parameter only for GCM,
		/// CCM and CWC.
		/// </summary>
		internal Byte[] FNonce;
		/// <summary>
		/// Tag size used both as a creation parameter and in the AEAD output-size estimates, which
		/// read this field directly.
		/// </summary>
		internal int FTagSize;
		/// <summary>
		/// CCM associated-data length, passed to the provider only when the context is created in
		/// CCM mode.
		/// </summary>
		internal int FAssociatedDataSize;
		internal int FPayloadSize;
		/// <summary>
		/// Chooses binary or Base64 input. It is read at initialization and again on every update
		/// and finalize call.
		/// </summary>
		internal TSBSymmetricCryptoEncoding FInputEncoding;
		internal TSBSymmetricCryptoEncoding FOutputEncoding;
		
		/// <summary>
		/// Base64 decoding state, passed by ref so partial groups persist between update calls. It
		/// is reset only when input is Base64 at initialization.
		/// </summary>
		internal TSBBase64Context FInB64Ctx;

		/// <summary>
		/// Base64 encoding state for output. FinalizeEncryption and FinalizeDecryption read its
		/// TailBytes and TrailingEol when computing sizes.
		/// </summary>
		internal TSBBase64Context FOutB64Ctx;


		/* TElSymmetricCrypto.GetMode */
		internal TSBSymmetricCryptoMode GetMode()
		{
			// Once a context exists, the provider's mode is converted back to the symmetric-crypto
			// enum, so this can differ from FMode.
			TSBSymmetricCryptoMode result;
			if (FContext != null)
			{
				result = ConvertSymmetricCryptoMode(FContext.Mode);
			}
			else
			{
				result = FMode;
			}

			return result;
		}

		/* TElSymmetricCrypto.GetBlockSize */
		internal int GetBlockSize()
		{
			// With a context, the context's block size is returned. Without one, the provider is
			// asked for SB_ALGPROP_BLOCK_SIZE using the current FMode, and the property buffer is
			// parsed as an integer.
			Byte[] Value = EmptyArray();
			int result;
			if (FContext != null)
			{
				result = FContext.BlockSize;
			}
			else
			{
				if (((FAlgOID != null) ? FAlgOID.Length : 0) > 0)
				{
					Value = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, EmptyArray(), ConvertSymmetricCryptoMode(FMode), SB_ALGPROP_BLOCK_SIZE);
				}
				else
				{
					Value = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, ConvertSymmetricCryptoMode(FMode), SB_ALGPROP_BLOCK_SIZE);
				}

				// The second argument 0 is the value passed to the buffer parser for this lookup.
				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}

			return result;
		}

		/* TElSymmetricCrypto.GetKeySize */
		internal int GetKeySize()
		{
			// Without a context this returns the algorithm's default key size reported by the
			// provider, not the length of the key currently held in FKeyMaterial.
			Byte[] Value = EmptyArray();
			int result;
			if (FContext != null)
			{
				result = FContext.KeySize;
			}
			else
			{
				if (((FAlgOID != null) ? FAlgOID.Length : 0) > 0)
				{
					Value = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, EmptyArray(), ConvertSymmetricCryptoMode(FMode), SB_ALGPROP_DEFAULT_KEY_SIZE);
				}
				else
				{
					Value = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, ConvertSymmetricCryptoMode(FMode), SB_ALGPROP_DEFAULT_KEY_SIZE);
				}

				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}

			return result;
		}

		/* TElSymmetricCrypto.GetPadding */
		internal TSBSymmetricCipherPadding GetPadding()
		{
			TSBSymmetricCipherPadding result;
			if (FContext != null)
			{
				// Padding is stored in provider terms inside the context and converted back here.
				result = ConvertSymmetricCipherPadding(FContext.Padding);
			}
			else
			{
				result = FPadding;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetPadding */
		internal void SetPadding(TSBSymmetricCipherPadding Value)
		{
			// After initialization the change goes only to the context, so a later Initialize call
			// starts again from the older FPadding.
			if (FContext != null)
			{
				FContext.Padding = ConvertSymmetricCipherPadding(Value);
			}
			else
			{
				FPadding = Value;
			}
		}

		/* TElSymmetricCrypto.GetCTRLittleEndian */
		internal bool GetCTRLittleEndian()
		{
			bool result;
			if (FContext != null)
			{
				// Reads the flag from the context property, with false passed as the parser's
				// default.
				result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SB_CTXPROP_CTR_LITTLE_ENDIAN, null), false);
			}
			else
			{
				result = FCTRLittleEndian;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetCTRLittleEndian */
		internal void SetCTRLittleEndian(bool Value)
		{
			if (FContext != null)
			{
				// As with padding, the flag goes only to the live context once one exists;
				// FCTRLittleEndian is left unchanged.
				FContext.SetContextProp(SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
			else
			{
				FCTRLittleEndian = Value;
			}
		}

		/* TElSymmetricCrypto.GetNonce */
		internal Byte[] GetNonce()
		{
			Byte[] result;
			if (FContext != null)
			{
				// Returns the context's nonce property, which can differ from FNonce if the
				// provider changed or generated it.
				result = FContext.GetContextProp(SB_CTXPROP_AEAD_NONCE, null);
			}
			else
			{
				result = FNonce;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetNonce */
		internal void SetNonce(Byte[] Value)
		{
			// FNonce is always updated, through CloneArray, so the next Initialize call uses this
			// value; a live context also receives it at once.
			FNonce = CloneArray(Value);
			if (FContext != null)
			{
				FContext.SetContextProp(SB_CTXPROP_AEAD_NONCE, Value);
			}
		}

		/* TElSymmetricCrypto.GetTagSize */
		internal int GetTagSize()
		{
			int result;
			if (FContext != null)
			{
				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SB_CTXPROP_AEAD_TAG_SIZE, null), 0);
			}
			else
			{
				result = FTagSize;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetTagSize */
		internal void SetTagSize(int Value)
		{
			// Always stored in the field so it survives re-initialization, and also pushed to a
			// live context.
			FTagSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/* TElSymmetricCrypto.GetAssociatedDataSize */
		internal int GetAssociatedDataSize()
		{
			int result;
			if (FContext != null)
			{
				// CCM associated-data length read from the context, with 0 as the parser default.
				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, null), 0);
			}
			else
			{
				result = FAssociatedDataSize;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetAssociatedDataSize */
		internal void SetAssociatedDataSize(int Value)
		{
			// Must be set before InitializeEncryption or InitializeDecryption for CCM, because the
			// value is taken as a creation parameter.
			FAssociatedDataSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/* TElSymmetricCrypto.GetPayloadSize */
		internal int GetPayloadSize()
		{
			int result;
			if (FContext != null)
			{
				result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SB_CTXPROP_CCM_PAYLOAD_SIZE, null), 0);
			}
			else
			{
				result = FPayloadSize;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetPayloadSize */
		internal void SetPayloadSize(int Value)
		{
			// Field first, then the live context, matching the other AEAD setters.
			FPayloadSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/* TElSymmetricCrypto.GetAssociatedData */
		internal bool GetAssociatedData()
		{
			// The associated-data flag exists only inside a context; without one this is always
			// false.
			bool result;
			if (FContext != null)
			{
				result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SB_CTXPROP_AEAD_ASSOCIATED_DATA, null), false);
			}
			else
			{
				result = false;
			}

			return result;
		}

		/* TElSymmetricCrypto.SetAssociatedData */
		internal void SetAssociatedData(bool Value)
		{
			// Has no effect before initialization. The update methods test this flag to send
			// associated data straight to the provider, bypassing Base64 handling.
			if (FContext != null)
			{
				FContext.SetContextProp(SB_CTXPROP_AEAD_ASSOCIATED_DATA, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
		}

		/* TElSymmetricCrypto.DoProgress */
		protected bool DoProgress(long Total, long Current)
		{
			// Returns true to continue. A handler stops the operation by setting Cancel, which
			// callers turn into an "interrupted" exception.
			bool Cancel = false;

			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
			}

			bool result = !Cancel;
			return result;
		}

		/* TElSymmetricCrypto.SetKeyMaterial */
		protected virtual void SetKeyMaterial(TElSymmetricKeyMaterial Material)
		{
			// Stores only the reference. A context that already exists keeps the key it was
			// created with until the next Initialize call.
			FKeyMaterial = Material;
		}

		/* TElSymmetricCrypto.GetNetIsStreamCipher */
		protected virtual bool GetNetIsStreamCipher()
		{
			// Classifies the algorithm by the provider's algorithm class. Without a context it
			// queries the suitable provider by OID or ID, with no mode involved.
			bool result;
			if (FContext != null)
			{
				result = FContext.AlgorithmClass == SB_ALGCLASS_STREAM;
			}
			else
			{
				if (((FAlgOID != null) ? FAlgOID.Length : 0) > 0)
				{
					result = GetSuitableCryptoProvider().GetAlgorithmClass(FAlgOID, EmptyArray()) == SB_ALGCLASS_STREAM;
				}
				else
				{
					result = GetSuitableCryptoProvider().GetAlgorithmClass(FAlgID) == SB_ALGCLASS_STREAM;
				}
			}

			return result;
		}

		/* !Constructor class method TElSymmetricCrypto.IsAlgorithmSupported */
		public static bool IsAlgorithmSupported(int AlgID, TElCustomCryptoProvider CryptoProvider = null)
		{
			// A null provider falls back to the global default manager. Mode is not part of this
			// check.
			bool result;
			if (CryptoProvider == null)
			{
				result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID);
			}
			else
			{
				result = CryptoProvider.IsAlgorithmSupported(AlgID);
			}

			return result;
		}

		/* !Constructor class method TElSymmetricCrypto.IsAlgorithmSupported */
		public static bool IsAlgorithmSupported(Byte[] AlgOID, TElCustomCryptoProvider CryptoProvider = null)
		{
			bool result;
			if (CryptoProvider == null)
			{
				result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, EmptyArray());
			}
			else
			{
				result = CryptoProvider.IsAlgorithmSupported(AlgOID, EmptyArray());
			}

			return result;
		}

		/* !Constructor class method TElSymmetricCrypto.IsAlgorithmSupported */
		public static bool IsAlgorithmSupported(int AlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			// Precedence is an explicit provider first, then the given manager, then the global
			// default manager.
			bool result;
			if (CryptoProvider == null)
			{
				if (Manager != null)
				{
					result = Manager.IsAlgorithmSupported(AlgID);
				}
				else
				{
					result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID);
				}
			}
			else
			{
				result = CryptoProvider.IsAlgorithmSupported(AlgID);
			}

			return result;
		}

		/* !Constructor class method TElSymmetricCrypto.IsAlgorithmSupported */
		public static bool IsAlgorithmSupported(Byte[] AlgOID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			bool result;
			if (CryptoProvider == null)
			{
				if (Manager != null)
				{
					result = Manager.IsAlgorithmSupported(AlgOID, EmptyArray());
				}
				else
				{
					result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, EmptyArray());
				}
			}
			else
			{
				result = CryptoProvider.IsAlgorithmSupported(AlgOID, EmptyArray());
			}

			return result;
		}

		/* !Constructor class method TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
		public static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProvider CryptoProvider = null)
		{
			// Without a provider, the default manager picks one for the algorithm. Both lengths
			// are then read as provider properties with mode 0.
			if (CryptoProvider == null)
			{
				CryptoProvider = DefaultCryptoProviderManager().GetSuitableProvider3(AlgID, 0);
			}

			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/* !Constructor class method TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
		public static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProvider CryptoProvider = null)
		{
			// The OID form passes an empty second identifier to every provider call.
			if (CryptoProvider == null)
			{
				CryptoProvider = DefaultCryptoProviderManager().GetSuitableProvider4(OID, EmptyArray(), 0);
			}

			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/* !Constructor class method TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
		public static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			// A provider argument wins; otherwise the given manager, or the default one when that
			// is null, selects a provider.
			if (CryptoProvider == null)
			{
				if (Manager == null)
				{
					Manager = DefaultCryptoProviderManager();
				}

				CryptoProvider = Manager.GetSuitableProvider3(AlgID, 0);
			}

			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/* !Constructor class method TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
		public static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
				{
					Manager = DefaultCryptoProviderManager();
				}

				CryptoProvider = Manager.GetSuitableProvider4(OID, EmptyArray(), 0);
			}

			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/* TElSymmetricCrypto.EstimatedOutputSize */
		protected int EstimatedOutputSize(int InputSize, bool Encrypt)
		{
			// Predicts output length. Base64 input is first converted to an estimated byte count:
			// InputSize 16 gives ((16+3)*3)/4 = 14. Base64 output is expanded at the end.
			int result = default(int);
			TElSymmetricCrypto __self = this;
			int In;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
			{
				In = InputSize;
			}
			else
			{
				In = ((InputSize + 3) * 3) / 4;
			}
			// The try/finally makes the Base64 expansion apply to whichever branch set the result.
			try
			{
				// Stream ciphers, CTR and CFB8 keep the length unchanged, so no block size is
				// needed.
				if (__self.IsStreamCipher)
				{
					result = In;
				}
				else
					if (FMode == TSBSymmetricCryptoMode.cmCTR || FMode == TSBSymmetricCryptoMode.cmCFB8)
					{
						result = In;
					}
					else
					{
						// Uses the context's block size if there is one. Otherwise the provider is
						// asked with mode 0, unlike GetBlockSize, which passes the current mode.
						int BlockSize;
						if(FContext != null){
							BlockSize = FContext.BlockSize;
						} else
							if (((FAlgOID != null) ? FAlgOID.Length : 0) > 0)
							{
								BlockSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(	GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, EmptyArray(), 0, SB_ALGPROP_BLOCK_SIZE), 0);

							}
							else
							{
								BlockSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(	GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, 0, SB_ALGPROP_BLOCK_SIZE), 0);
							}

						if (Encrypt)
						{
							// Reads the Padding property, so a live context's padding wins over
							// FPadding. PKCS5 with In=20 and BlockSize=16 gives 20+16-4 = 32;
							// In=16 gives a full extra block, 32.
							if (__self.Padding == TSBSymmetricCipherPadding.cpPKCS5)
							{
								result = In + BlockSize - (In % BlockSize);
							}
							else
								if (__self.Padding == TSBSymmetricCipherPadding.cpANSIX923)
								{
									result = In + BlockSize - (In % BlockSize);
								}
								else
									if (__self.Padding == TSBSymmetricCipherPadding.cpNone)
									{
										// Without padding the estimate equals the input length, so
										// callers must supply whole blocks themselves.
										result = In;
									}
									else
									{
										// Any padding value other than PKCS5, ANSI X9.23 or none
										// is rejected for block modes.
										throw new EElSymmetricCryptoError("Internal exception");
									}
						}
						else
							if (__self.Padding == TSBSymmetricCipherPadding.cpPKCS5)
							{
								// For decryption the input length is used as the upper bound for
								// every supported padding.
								result = In;
							}
							else
								if (__self.Padding == TSBSymmetricCipherPadding.cpANSIX923)
								{
									result = In;
								}
								else
									if (__self.Padding == TSBSymmetricCipherPadding.cpNone)
									{
										result = In;
									}
									else
									{
										throw new EElSymmetricCryptoError("Internal exception");
									}
					}

			}
			finally
			{
				// Base64 output expansion: result 32 becomes ((32+2)/3)*4 = 44.
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					result = ((result + 2) / 3) * 4;
				}
			}
			return result;
		}

		/* TElSymmetricCrypto.Init */
		protected virtual void Init()
		{
			// Defaults applied by every working constructor as its last step: PKCS5 padding,
			// big-endian CTR counter and binary encodings.
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FCTRLittleEndian = false;
			FInputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
		}

		/* TElSymmetricCrypto.GetSuitableCryptoProvider */
		protected virtual TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			// Provider precedence: the explicit provider; else, with a manager, the key material's
			// provider if the manager allows it, otherwise the manager's default; else the key
			// material's provider; else the global default.
			TElCustomCryptoProvider result;
			if (FCryptoProvider != null)
			{
				result = FCryptoProvider;
			}
			else
				if (FCryptoProviderManager != null)
				{
					if ((FKeyMaterial != null && FKeyMaterial.FProvider != null) && FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider))
					{
						result = FKeyMaterial.FProvider;
					}
					else
					{
						result = FCryptoProviderManager.DefaultCryptoProvider;
					}
				}
				else
					if (FKeyMaterial != null && FKeyMaterial.FProvider != null)
					{
						result = FKeyMaterial.FProvider;
					}
					else
					{
						result = DefaultCryptoProviderManager().DefaultCryptoProvider;
					}

			return result;
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto()
		{
			// The parameterless constructor always throws; MetaClass.@new() reaches it as well.
			throw new EElSymmetricCryptoError("This constructor is pure virtual, please use another one");
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
		{
			// FCryptoProvider is assigned before the support check because
			// GetSuitableCryptoProvider reads it. FKeyMaterial is still null at this point, so the
			// check uses the explicit or global default provider.
			FCryptoProvider = CryptoProvider;
			// This support check includes the mode, unlike the static IsAlgorithmSupported
			// helpers.
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = EmptyArray();
			FNonce = EmptyArray();
			// Only the AlgID constructors without a manager set the nonce and a 16-byte tag size
			// here. The OID and manager constructors leave FNonce null and FTagSize 0 unless set
			// later.
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(Byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			// The OID is checked with an empty second identifier and the requested mode.
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, EmptyArray(), ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", OIDToStr(AlgOID)));
			}
			FContext = null;
			FAlgID = SB_ALGORITHM_UNKNOWN;
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = AlgOID;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
		{
			// No algorithm is named. IsStreamCipher runs through virtual GetNetIsStreamCipher
			// before FAlgID and FAlgOID are assigned below.
			TElSymmetricCrypto __self = this;
			FCryptoProvider = CryptoProvider;

			if (__self.IsStreamCipher)
			{
				FMode = TSBSymmetricCryptoMode.cmDefault;
			}
			else
			{
				// For block ciphers cmDefault becomes CBC; stream ciphers keep cmDefault.
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
				{
					Mode = TSBSymmetricCryptoMode.cmCBC;
				}
				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = EmptyArray();
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FAlgID = SB_ALGORITHM_UNKNOWN;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			// Both provider and manager are set before the check, so the manager's rules already
			// shape provider selection.
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = EmptyArray();
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(Byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, EmptyArray(), ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", OIDToStr(AlgOID)));
			}
			FContext = null;
			FAlgID = SB_ALGORITHM_UNKNOWN;
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FMode = Mode;
			FAlgOID = AlgOID;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			TElSymmetricCrypto __self = this;
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;

			// Same stream-cipher and CBC defaulting as the mode-only constructor, but with the
			// manager in place for the lookup.
			if (__self.IsStreamCipher)
			{
				FMode = TSBSymmetricCryptoMode.cmDefault;
			}
			else
			{
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
				{
					Mode = TSBSymmetricCryptoMode.cmCBC;
				}
				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = EmptyArray();
			FMACAlgorithm = SB_ALGORITHM_UNKNOWN;
			FAlgID = SB_ALGORITHM_UNKNOWN;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null)
		{
			// Stores a MAC algorithm ID that InitializeEncryption and InitializeDecryption pass to
			// the provider as a context parameter.
			FCryptoProvider = CryptoProvider;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;
			FMode = Mode;
			FAlgOID = EmptyArray();
			FNonce = EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;
			Init();
		}

		/* Constructor TElSymmetricCrypto.Create */
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			// The manager form of the MAC constructor; it leaves FNonce and FTagSize at their
			// field defaults.
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;
			FMode = Mode;
			FAlgOID = EmptyArray();
			Init();
		}
		/* Destructor TElSymmetricCrypto.Destroy */
		public override void Destroy()
		{
			// The context is released through its own provider, which may differ from the provider
			// GetSuitableCryptoProvider would return now.
			if ((FContext != null) && (FContext.CryptoProvider != null))
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}

			ReleaseArrays(ref FAlgOID, ref FNonce);
			base.Destroy();
		}

		/* TElSymmetricCrypto.InitializeEncryption */
		public virtual void InitializeEncryption()
		{
			// Any previous context is released first, so each call starts a fresh cipher state.
			if ((FContext != null) && (FContext.CryptoProvider != null))
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}

			// Key material is required; this check comes after the old context has already been
			// released.
			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}

			TElCPParameters Params = new TElCPParameters();
			try
			{
				// AEAD modes receive nonce and tag size at creation. CCM also receives both
				// lengths, so they must be set before this call.
				if (FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmCWC)
				{
					Params.Add(SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					Params.Add(SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize));
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						Params.Add(SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize));
						Params.Add(SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize));
					}
				}

				// RC4 subclasses pass their keystream skip count only when it is positive.
				if ((this is TElRC4SymmetricCrypto) && (this as TElRC4SymmetricCrypto).SkipKeystreamBytes > 0)
				{
					Params.Add(SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger((this as TElRC4SymmetricCrypto).SkipKeystreamBytes));
				}

				if (FMACAlgorithm != SB_ALGORITHM_UNKNOWN)
				{
					Params.Add(SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm));
				}

				// An empty or null OID selects the integer-ID overload.
				if (((FAlgOID != null) ? FAlgOID.Length : 0) == 0)
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, EmptyArray(), ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params);
				}

			}
			finally
			{
				// Params is freed in the finally block even when EncryptInit throws.
				object TempObj = Params;
				FreeAndNil(ref TempObj);
				Params = (TElCPParameters)TempObj;
			}

			// Padding and CTR endianness come from the fields, so values set before initialization
			// carry over into the new context.
			FContext.Padding = ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));

			// Base64 states are reset only for the encodings active now. Changing InputEncoding or
			// OutputEncoding after this leaves their state uninitialized for the rest of the run.
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, TSBEOLMarker.emNone, false);
			}
		}


		/* TElSymmetricCrypto.InitializeDecryption */
		public virtual void InitializeDecryption()
		{
			// Mirrors InitializeEncryption but calls DecryptInit; the parameter set is identical.
			if ((FContext != null) && (FContext.CryptoProvider != null))
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}

			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}

			TElCPParameters Params = new TElCPParameters();
			try
			{
				// Decryption needs the same nonce, tag size and, for CCM, the same lengths that
				// were used for encryption.
				if (FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmCWC)
				{
					Params.Add(SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					Params.Add(SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize));
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						Params.Add(SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize));
						Params.Add(SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize));
					}
				}

				if ((this is TElRC4SymmetricCrypto) && (this as TElRC4SymmetricCrypto).SkipKeystreamBytes > 0)
				{
					Params.Add(SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger((this as TElRC4SymmetricCrypto).SkipKeystreamBytes));
				}

				if (FMACAlgorithm != SB_ALGORITHM_UNKNOWN)
				{
					Params.Add(SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm));
				}

				if (((FAlgOID != null) ? FAlgOID.Length : 0) == 0)
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, EmptyArray(), ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Params);
				}

			}
			finally
			{
				object TempObj = Params;
				FreeAndNil(ref TempObj);
				Params = (TElCPParameters)TempObj;
			}

			// Applied after creation, as in InitializeEncryption.
			FContext.Padding = ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));

			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}

			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, TSBEOLMarker.emNone, false);
			}
		}

		/* TElSymmetricCrypto.Encrypt */
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream)
		{
			// Encrypts from the stream's current position to its end in 16384-byte reads. The
			// output buffer size comes from EstimatedOutputSize when Base64 is involved: Base64
			// output with a 16-byte PKCS5 block gives 16384+16 = 16400, then ((16402)/3)*4 =
			// 21868.
			TElSymmetricCrypto __self = this;
			Byte[] OutBuffer = null;
			Byte[] InBuffer = null;
			try
			{
				long InSize, Progress;
				int InBlockSize;
				InSize = InStream.Length - InStream.Position;
				Progress = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					InBlockSize = __self.EstimatedOutputSize(16384, true);
				}
				else
				{
					InBlockSize = 16384;
				}
				SetLength(ref InBuffer, 16384);
				SetLength(ref OutBuffer, InBlockSize);
				int InCount, OutCount;
				// Initialization happens after the buffers are sized but before the first progress
				// report.
				InitializeEncryption();
				// The total passed is InSize+Progress, which stays equal to the original length as
				// the loop moves bytes from InSize to Progress.
				if (!__self.DoProgress(InSize + Progress, Progress))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (InSize > 0)
				{
					// Read may return fewer bytes than asked, so InSize is reduced by the count
					// actually read.
					InCount = InStream.Read(InBuffer, 0, (int)Min(16384, InSize));
					InSize -= InCount;
					// OutCount is reset to the full buffer capacity before each update, because
					// EncryptUpdate overwrites it with the number of bytes produced.
					OutCount = InBlockSize;
					__self.EncryptUpdate(InBuffer, 0, InCount, ref OutBuffer, 0, ref OutCount);
					OutStream.Write(OutBuffer, 0, OutCount);
					Progress += InCount;
					if (!__self.DoProgress(InSize + Progress, Progress))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				// Finalization gets the whole output buffer for the last block and any padding.
				OutCount = InBlockSize;
				FinalizeEncryption(ref OutBuffer, 0, ref OutCount);
				if (OutCount > 0)
				{
					OutStream.Write(OutBuffer, 0, OutCount);
				}
				// The closing report passes equal total and current values.
				if (!__self.DoProgress(Progress, Progress))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			finally
			{
				InBuffer = null;
				OutBuffer = null;
			}
		}

		/* TElSymmetricCrypto.Encrypt */
		public void Encrypt
		(
			Byte[] InBuffer, int InIndex, int InSize, ref Byte[] OutBuffer, int OutIndex,
			ref int OutSize
		)
		{
			// Encrypts a buffer in one run. With OutSize 0 it only returns the estimate. Otherwise
			// OutSize must be at least that estimate, and on return it holds the number of bytes
			// written.
			TElSymmetricCrypto __self = this;
			int EstSize, InCount, OutCount;
			int InI, OutI, DInSize;
			EstSize = __self.EstimatedOutputSize(InSize, true);
			if (OutSize == 0)
			{
				OutSize = EstSize;
				return;
			}
			if (OutSize < EstSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			InitializeEncryption();
			InI = InIndex;
			OutI = OutIndex;
			DInSize = InSize;
			while (InSize > 0)
			{
				// Input is processed in chunks of at most 65536 bytes, with a progress report
				// after each chunk.
				InCount = (int)Min(65536, InSize);
				OutCount = OutSize;
				__self.EncryptUpdate(InBuffer, InI, InCount, ref OutBuffer, OutI, ref OutCount);
				InI += InCount;
				OutI += OutCount;
				InSize -= InCount;
				// OutSize tracks the remaining capacity, so each update and the final call see
				// only the unused part of OutBuffer.
				OutSize -= OutCount;
				if (!__self.DoProgress(DInSize, DInSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// Finalization writes after the last update output; OutSize then holds its own count.
			// For example, 32 bytes from updates plus 16 from the final call gives OutI-OutIndex =
			// 48.
			FinalizeEncryption(ref OutBuffer, OutI, ref OutSize);
			OutI += OutSize;
			OutSize = OutI - OutIndex;
		}

		/* !ClassMethod TElSymmetricCrypto.Encrypt */
		public static Byte[] Encrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer)
		{
			// Delegates to the singleton MetaClass, whose Encrypt runs the factory-based two-pass
			// procedure.
			Byte[] result = MetaClass.Instance.Encrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			return result;
		}

		/* !ClassMethod TElSymmetricCrypto.Encrypt */
		public static Byte[] Encrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer, int Offset, int Count)
		{
			// Builds a cipher through the factory with key material that has no provider. The
			// first Encrypt call, with OutSize 0, only sizes result; the second writes into it;
			// result is then trimmed to the bytes actually produced.
			Byte[] result = SBUtils.__Global.EmptyArray();
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
				try
				{
					TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
					try
					{
						KeyMaterial.Key = Key;
						KeyMaterial.IV = IV;
						Crypto.KeyMaterial = KeyMaterial;
						int OutSize = 0;
						Crypto.Encrypt
						(
							Buffer,
							Offset,
							Count,
							ref result,
							0,
							ref OutSize
						);
						SetLength(ref result, OutSize);
						Crypto.Encrypt
						(
							Buffer,
							Offset,
							Count,
							ref result,
							0,
							ref OutSize
						);
						SetLength(ref result, OutSize);
					}
					finally
					{
						// The cipher, key material and factory are freed in reverse order of
						// creation, even if encryption throws.
						object TempObj = Crypto;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Crypto = (TElSymmetricCrypto)TempObj;
					}
				}
				finally
				{
					object TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (TElSymmetricKeyMaterial)TempObj;
				}
			}
			finally
			{
				object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (TElSymmetricCryptoFactory)TempObj;
			}
			return result;
		}

		/* TElSymmetricCrypto.Decrypt */
		public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int InCount = 0)
		{
			// InCount 0 means read to the end of the stream; otherwise at most InCount bytes from
			// the current position are decrypted.
			TElSymmetricCrypto __self = this;
			Byte[] OutBuffer = null;
			Byte[] InBuffer = null;
			try
			{
				long InSize, Progress;
				int InBlockSize;
				if(InCount == 0){
					InSize = InStream.Length - InStream.Position;
				} else {
					InSize = Min(InCount, InStream.Length - InStream.Position);					
				}
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// The output buffer uses the decrypt estimate, which for block modes equals
					// the input length before any Base64 expansion.
					InBlockSize = __self.EstimatedOutputSize(16384, false);
				}
				else
				{
					InBlockSize = 16384;
				}
				SetLength(ref InBuffer, 16384);
				SetLength(ref OutBuffer, InBlockSize);
				Progress = 0;

				int InCount2, OutCount;
				InitializeDecryption();
				if (!__self.DoProgress(InSize + Progress, Progress))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (InSize > 0)
				{
					// The local InCount2 holds each read count so the InCount parameter is not
					// overwritten.
					InCount2 = InStream.Read(InBuffer, 0, (int)Min(16384, InSize));
					InSize -= InCount2;
					OutCount = InBlockSize;
					__self.DecryptUpdate(InBuffer, 0, InCount2, ref OutBuffer, 0, ref OutCount);
					OutStream.Write(OutBuffer, 0, OutCount);
					Progress += InCount2;
					if (!__self.DoProgress(InSize + Progress, Progress))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				OutCount = InBlockSize;
				// Any data still held in the cipher is produced by FinalizeDecryption into the
				// start of the reused output buffer.
				FinalizeDecryption(ref OutBuffer, 0, ref OutCount);
				if (OutCount > 0)
				{
					OutStream.Write(OutBuffer, 0, OutCount);
				}
				if (!__self.DoProgress(Progress, Progress))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			finally
			{
				InBuffer = null;
				OutBuffer = null;
			}
		}

		/* TElSymmetricCrypto.Decrypt */
		public void Decrypt
		(
			Byte[] InBuffer, int InIndex, int InSize, ref Byte[] OutBuffer, int OutIndex,
			ref int OutSize
		)
		{
			// Unlike the buffer Encrypt, this sends the whole input to a single DecryptUpdate
			// call, with no chunking and no progress reports.
			TElSymmetricCrypto __self = this;
			int EstSize, OutCount;
			EstSize = __self.EstimatedOutputSize(InSize, false);
			if (OutSize == 0)
			{
				OutSize = EstSize;
				return;
			}
			if (OutSize < EstSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			InitializeDecryption();
			OutCount = OutSize;
			__self.DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutCount);
			// OutSize becomes the capacity left after the update output. For example, capacity 48
			// with 32 bytes produced leaves 16 for finalization, and the total becomes the final
			// count plus 32.
			OutSize -= OutCount;
			FinalizeDecryption(ref OutBuffer, OutIndex + OutCount, ref OutSize);
			OutSize += OutCount;
		}

		/* !ClassMethod TElSymmetricCrypto.Decrypt */
		public static Byte[] Decrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer)
		{
			// Routes through the MetaClass singleton like the static Encrypt.
			Byte[] result = MetaClass.Instance.Decrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			return result;
		}

		/* !ClassMethod TElSymmetricCrypto.Decrypt */
		public static Byte[] Decrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer, int Offset, int Count)
		{
			// Same two-pass pattern as Encrypt: the first call with OutSize 0 only returns the
			// estimate, and the final SetLength trims the array to the real plaintext length.
			Byte[] result = SBUtils.__Global.EmptyArray();
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
				try
				{
					TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
					try
					{
						KeyMaterial.Key = Key;
						KeyMaterial.IV = IV;
						Crypto.KeyMaterial = KeyMaterial;
						int OutSize = 0;
						Crypto.Decrypt
						(
							Buffer,
							Offset,
							Count,
							ref result,
							0,
							ref OutSize
						);
						SetLength(ref result, OutSize);
						Crypto.Decrypt
						(
							Buffer,
							Offset,
							Count,
							ref result,
							0,
							ref OutSize
						);
						SetLength(ref result, OutSize);
					}
					finally
					{
						object TempObj = Crypto;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Crypto = (TElSymmetricCrypto)TempObj;
					}
				}
				finally
				{
					object TempObj = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					KeyMaterial = (TElSymmetricKeyMaterial)TempObj;
				}
			}
			finally
			{
				object TempObj = Factory;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Factory = (TElSymmetricCryptoFactory)TempObj;
			}
			return result;
		}

		/* TElSymmetricCrypto.EncryptUpdate */
		public void EncryptUpdate
		(
			Byte[] InBuffer, int InIndex, int InSize, ref Byte[] OutBuffer, int OutIndex,
			ref int OutSize
		)
		{
			// With binary input and output, everything goes straight to the provider. With Base64
			// on either side, the data is decoded, encrypted into Temp, then encoded or copied
			// out.
			TElSymmetricCrypto __self = this;
			Byte[] Temp = null;
			Byte[] In = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				// GCM and CCM associated data bypasses Base64 handling entirely while the
				// context's AssociatedData flag is set.
				if (((FMode == TSBSymmetricCryptoMode.cmGCM) || (FMode == TSBSymmetricCryptoMode.cmCCM)) && __self.AssociatedData)
				{
					GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
					return;
				}
				int InSize2 = __self.EstimatedOutputSize(InSize, true);
				// A null buffer or zero size is a size query that returns the estimate without
				// touching the cipher.
				if ((OutBuffer == null) || (OutSize == 0))
				{
					OutSize = InSize2;
					return;
				}
				if (OutSize < InSize2)
				{
					throw new EElSymmetricCryptoError("Output buffer too small");
				}
				int InCount, OutCount;
				OutCount = OutSize;
				// Temp holds raw ciphertext and is sized to the caller's capacity, which is at
				// least the estimate.
				SetLength(ref Temp, OutCount);
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// The first B64Decode call with count 0 obtains the decoded length; In is then
					// allocated and the second call decodes into it. With zero decoded bytes the
					// second call is skipped and the provider receives a zero-length update.
					InCount = 0;
					SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref In, 0, ref InCount);
					SetLength(ref In, InCount);
					if (InCount > 0)
					{
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref In, 0, ref InCount))
						{
							throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
						}
					}

					GetSuitableCryptoProvider().EncryptUpdate(FContext, In, 0, InCount, ref Temp, 0, ref OutCount);
				}
				else
				{
					GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref Temp, 0, ref OutCount);
				}

				// The Base64 encoder writes straight into the caller's buffer and sets OutSize
				// itself; in binary mode the raw ciphertext is copied and OutSize is set to its
				// length.
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Temp, 0, OutCount, ref OutBuffer, OutIndex, ref OutSize);
				}
				else
				{
					OutSize = OutCount;
					SBMove(Temp, 0, OutBuffer, OutIndex, OutSize);
				}

			}
			else
			{
				GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
			}

		}

		/* TElSymmetricCrypto.FinalizeEncryption */
		public virtual void FinalizeEncryption(ref Byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			// In the Base64 path, leftover decoded input is encrypted first, so Temp holds TSize
			// bytes of update output followed by the final block.
			Byte[] Temp = null;
			Byte[] In = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				int InSize;
				InSize = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref In, 0, ref InSize);
				}
				int TSize;
				// Size query. For example, TSize 0 and a 16-byte final block give ((16+2)/3)*4 =
				// 24, plus 4 when the encoder still holds tail bytes, plus the EOL size when a
				// trailing EOL is configured.
				if ((OutBuffer == null) || (OutSize == 0))
				{
					TSize = 0;
					if (InSize > 0)
					{
						GetSuitableCryptoProvider().EncryptUpdate(FContext, In, 0, InSize, ref Temp, 0, ref TSize);
					}

					OutSize = 0;
					GetSuitableCryptoProvider().EncryptFinal(FContext, ref Temp, 0, ref OutSize);
					OutSize += TSize;
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
					{
						OutSize = ((OutSize + 2) / 3) * 4;
						if (FOutB64Ctx.TailBytes > 0)
						{
							OutSize += 4;
						}
						if (FOutB64Ctx.TrailingEol)
						{
							OutSize += FOutB64Ctx.EOLSize;
						}
					}
					return;
				}
				TSize = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SetLength(ref In, InSize);
					// The real pass finalizes Base64 decoding into In, which is sized from the
					// earlier call, and rejects malformed input.
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref In, 0, ref InSize))
					{
						throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
					}
					if (InSize > 0)
					{
						TSize = OutSize;
						SetLength(ref Temp, TSize);
						GetSuitableCryptoProvider().EncryptUpdate(FContext, In, 0, InSize, ref Temp, 0, ref TSize);
					}
				}
				int OutCount = OutSize;
				SetLength(ref Temp, OutCount);
				// EncryptFinal writes at offset TSize, so the update output and the final block
				// end up next to each other in Temp.
				GetSuitableCryptoProvider().EncryptFinal(FContext, ref Temp, TSize, ref OutCount);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// Dummy enters as the capacity and leaves as the bytes encoded. The rest of
					// the capacity goes to B64FinalizeEncoding, and the total is its count plus
					// Dummy.
					int Dummy = OutSize;
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Temp, 0, TSize + OutCount, ref OutBuffer, OutIndex, ref Dummy);
					OutSize -= Dummy;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref OutBuffer, OutIndex + Dummy, ref OutSize);
					OutSize += Dummy;
				}
				else
				{
					OutSize = TSize + OutCount;
					SBMove(Temp, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
			{
				// Binary path: the provider finalizes directly into the caller's buffer.
				GetSuitableCryptoProvider().EncryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize);
			}

		}

		/* TElSymmetricCrypto.EncryptAEAD */
		public virtual void EncryptAEAD
		(
			Byte[] AssociatedData, int ADataIndex, int ADataSize, Byte[] InBuffer, int InIndex,
			int InSize, ref Byte[] OutBuffer, int OutIndex, ref int OutSize
		)
		{
			// One-shot AEAD encryption that accepts only CCM and GCM. Associated data is fed
			// before the payload, and the size estimate adds FTagSize: InSize 100 with tag 16
			// gives 116, or ((116+2)/3)*4 = 156 with Base64 output.
			TElSymmetricCrypto __self = this;
			int EstSize, TotalSize, InCount, OutCount;
			int ADataCount;
			Byte[] TempADataPtr = null;
			if (FMode != TSBSymmetricCryptoMode.cmCCM && FMode != TSBSymmetricCryptoMode.cmGCM)
			{
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
				{
					EstSize = InSize + FTagSize;
				}
				else
				{
					// Base64 input is converted with the same rounding as EstimatedOutputSize
					// before the tag is added.
					EstSize = ((InSize + 3) * 3) / 4 + FTagSize;
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					EstSize = ((EstSize + 2) / 3) * 4;
				}
			}
			else
			{
				EstSize = InSize + FTagSize;
			}
			if (OutSize == 0)
			{
				OutSize = EstSize;
				return;
			}
			if (OutSize < EstSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			// CCM needs both lengths before InitializeEncryption, which puts them into the context
			// creation parameters.
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				__self.AssociatedDataSize = ADataSize;
				__self.PayloadSize = InSize;
			}
			InitializeEncryption();
			TotalSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				// Associated data yields no output here. A one-byte scratch array with capacity 1
				// is the output target for each chunk, of at most 65536 bytes.
				SetLength(ref TempADataPtr, 1);
				ADataCount = 1;
				int ADataI = ADataIndex;
				int ADataOutIndex = 0;
				while (ADataSize > 0)
				{
					InCount = (int)Min(65536, ADataSize);
					__self.EncryptUpdate
					(
						AssociatedData,
						ADataI,
						InCount,
						ref TempADataPtr,
						ADataOutIndex,
						ref ADataCount
					);
					ADataI += InCount;
					ADataSize -= InCount;
					// Progress covers associated data and payload together, against TotalSize =
					// ADataSize + InSize.
					if (!__self.DoProgress(TotalSize, TotalSize - ADataSize))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
			}
			// Clears the context's associated-data flag so later updates are handled as payload,
			// including the Base64 handling in EncryptUpdate.
			__self.AssociatedData = false;
			int InI = InIndex;
			int OutI = OutIndex;
			while (InSize > 0)
			{
				InCount = (int)Min(65536, InSize);
				OutCount = OutSize;
				__self.EncryptUpdate(InBuffer, InI, InCount, ref OutBuffer, OutI, ref OutCount);
				InI += InCount;
				OutI += OutCount;
				InSize -= InCount;
				OutSize -= OutCount;
				if (!__self.DoProgress(TotalSize, TotalSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// Finalization output is included in the returned total, as in the buffer Encrypt.
			FinalizeEncryption(ref OutBuffer, OutI, ref OutSize);
			OutI += OutSize;
			OutSize = OutI - OutIndex;
		}

		/* TElSymmetricCrypto.DecryptAEAD */
		public virtual void DecryptAEAD
		(
			Byte[] AssociatedData, int ADataIndex, int ADataSize, Byte[] InBuffer, int InIndex,
			int InSize, ref Byte[] OutBuffer, int OutIndex, ref int OutSize
		)
		{
			// Accepts CWC as well as CCM and GCM. The estimate subtracts the tag: InSize 116 with
			// tag 16 gives 100, or (100/3)*4 = 132 with Base64 output.
			TElSymmetricCrypto __self = this;
			int EstSize, TotalSize, InCount, OutCount;
			int ADataCount;
			Byte[] TempADataPtr = null;
			if (FMode != TSBSymmetricCryptoMode.cmCCM && FMode != TSBSymmetricCryptoMode.cmGCM && FMode != TSBSymmetricCryptoMode.cmCWC)
			{
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
				{
					EstSize = InSize - FTagSize;
				}
				else
				{
					EstSize = (InSize * 3) / 4 - FTagSize;
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					EstSize = (EstSize / 3) * 4;
				}
			}
			else
			{
				EstSize = InSize - FTagSize;
			}
			if (OutSize == 0)
			{
				OutSize = EstSize;
				return;
			}
			if (OutSize < EstSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			// For binary CCM the payload length is the input minus TagSize, read from the
			// property. With Base64 the caller's PayloadSize is kept unless it is negative, in
			// which case the estimate is used.
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				__self.AssociatedDataSize = ADataSize;
				if (FOutputEncoding != TSBSymmetricCryptoEncoding.skeBase64 && FInputEncoding != TSBSymmetricCryptoEncoding.skeBase64)
				{
					__self.PayloadSize = InSize - __self.TagSize;
				}
				else
					if (__self.PayloadSize < 0)
					{
						__self.PayloadSize = EstSize;
					}
			}
			// Initialization comes after the CCM lengths are set, since they are creation
			// parameters.
			InitializeDecryption();
			TotalSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				SetLength(ref TempADataPtr, 1);
				ADataCount = 1;
				int ADataI = ADataIndex;
				int ADataOutIndex = 0;
				while (ADataSize > 0)
				{
					InCount = (int)Min(65536, ADataSize);
					__self.DecryptUpdate
					(
						AssociatedData,
						ADataI,
						InCount,
						ref TempADataPtr,
						ADataOutIndex,
						ref ADataCount
					);
					ADataI += InCount;
					ADataSize -= InCount;
					if (!__self.DoProgress(TotalSize, TotalSize - ADataSize))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
			}
			// Same switch from associated data to payload as in EncryptAEAD.
			__self.AssociatedData = false;
			int InI = InIndex;
			int OutI = OutIndex;
			while (InSize > 0)
			{
				InCount = (int)Min(65536, InSize);
				OutCount = OutSize;
				__self.DecryptUpdate(InBuffer, InI, InCount, ref OutBuffer, OutI, ref OutCount);
				InI += InCount;
				OutI += OutCount;
				InSize -= InCount;
				OutSize -= OutCount;
				if (!__self.DoProgress(TotalSize, TotalSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// The final call handles whatever remains after the payload updates; the returned
			// OutSize is the total written from OutIndex.
			FinalizeDecryption(ref OutBuffer, OutI, ref OutSize);
			OutI += OutSize;
			OutSize = OutI - OutIndex;
		}

		/* TElSymmetricCrypto.DecryptUpdate */
		public void DecryptUpdate
		(
			Byte[] InBuffer, int InIndex, int InSize, ref Byte[] OutBuffer, int OutIndex,
			ref int OutSize
		)
		{
			// Mirrors EncryptUpdate for decryption. In the Base64 path it first obtains a size
			// from the provider, then decodes, decrypts into Temp and encodes or copies the
			// result.
			TElSymmetricCrypto __self = this;
			Byte[] Temp = null;
			Byte[] In = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				if (((FMode == TSBSymmetricCryptoMode.cmGCM) || (FMode == TSBSymmetricCryptoMode.cmCCM)) && __self.AssociatedData)
				{
					GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
					return;
				}
				int InSize2;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// Estimated decoded length of Base64 input: 24 characters give ((24+3)*3)/4 =
					// 20.
					InSize2 = ((InSize + 3) * 3) / 4;
				}
				else
				{
					InSize2 = InSize;
				}
				int OutCount;
				// A zero output count makes this provider call a size query. The resulting count
				// is Base64-expanded when needed and compared with the caller's capacity.
				OutCount = 0;
				GetSuitableCryptoProvider().DecryptUpdate(FContext, In, 0, InSize2, ref Temp, 0, ref OutCount);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					OutCount = ((OutCount + 2) / 3) * 4;
				}
				// A null buffer or zero size returns the required size without decrypting.
				if ((OutBuffer == null) || (OutSize == 0))
				{
					OutSize = OutCount;
					return;
				}
				if (OutSize < OutCount)
				{
					throw new EElSymmetricCryptoError("Output buffer too small");
				}
				// The real pass gives the provider the caller's full capacity through Temp.
				OutCount = OutSize;
				SetLength(ref Temp, OutCount);
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					InSize2 = 0;
					// Same two-call decode as in EncryptUpdate: the first call sizes In, the
					// second fills it.
					SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref In, 0, ref InSize2);
					SetLength(ref In, InSize2);
					if (InSize2 > 0)
					{
						if (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref In, 0, ref InSize2))
						{
							throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
						}
					}

					GetSuitableCryptoProvider().DecryptUpdate(FContext, In, 0, InSize2, ref Temp, 0, ref OutCount);
				}
				else
				{
					GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref Temp, 0, ref OutCount);
				}

				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Temp, 0, OutCount, ref OutBuffer, OutIndex, ref OutSize);
				}
				else
				{
					OutSize = OutCount;
					SBMove(Temp, 0, OutBuffer, OutIndex, OutSize);
				}

			}
			else
			{
				GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
			}

		}

		/* TElSymmetricCrypto.DecryptUpdateWin32 */
		public void DecryptUpdateWin32
		(
			Byte[] InBuffer, int InIndex, int InSize, ref Byte[] OutBuffer, int OutIndex,
			ref int OutSize
		)
		{
			// Decrypts through the Win32 key handle instead of the provider context, and ignores
			// the encodings. CryptDecrypt works in place on InBuffer starting at InIndex, with no
			// hash, Final false and no flags, then sets TSize to the plaintext length.
			UInt32 TSize;
			TSize = (UInt32)InSize;
			// InBuffer is pinned so its address stays fixed during the native call; the handle is
			// freed in the finally block.
			GCHandle BufferHandle = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
			UInt32 Result;
			try
			{
				Result = SBWinCrypt.__Global.CryptDecrypt(FKeyMaterial.FWin32Handle, 0, 0, 0, Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InIndex), ref TSize);
			}
			finally
			{
				BufferHandle.Free();
			}
			if (Result != 0)
			{
				// On success the decrypted bytes, which overwrote the input in place, are copied
				// to OutBuffer. On failure the Win32 error code goes into the exception message.
				SBMove(InBuffer, InIndex, OutBuffer, OutIndex, (int)TSize);
				OutSize = (int)TSize;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Crypto provider error {0}", Marshal.GetLastWin32Error()));
			}
		}

		/* TElSymmetricCrypto.FinalizeDecryption */
		public virtual void FinalizeDecryption(ref Byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			// Decrypt counterpart of FinalizeEncryption, with the same size-query and Base64
			// handling.
			Byte[] Temp = null;
			Byte[] In = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				int InSize;
				InSize = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref In, 0, ref InSize);
				}
				int TSize;
				if ((OutBuffer == null) || (OutSize == 0))
				{
					TSize = 0;
					if (InSize > 0)
					{
						// In the size query, GCM and CCM count leftover decoded input as a fixed
						// TSize of 3 instead of passing it to the provider.
						if (FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM)
						{
							TSize = 3;
						}
						else
						{
							GetSuitableCryptoProvider().DecryptUpdate(FContext, In, 0, InSize, ref Temp, 0, ref TSize);
						}
					}

					OutSize = 0;
					// In the size query, CTR and CFB8 skip the DecryptFinal call and count no
					// final bytes.
					if (FMode != TSBSymmetricCryptoMode.cmCTR && FMode != TSBSymmetricCryptoMode.cmCFB8)
					{
						GetSuitableCryptoProvider().DecryptFinal(FContext, ref Temp, 0, ref OutSize);
					}
					OutSize += TSize;
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
					{
						OutSize = ((OutSize + 2) / 3) * 4;
						if (FOutB64Ctx.TailBytes > 0)
						{
							OutSize += 4;
						}
						if (FOutB64Ctx.TrailingEol)
						{
							OutSize += FOutB64Ctx.EOLSize;
						}
					}
					return;
				}
				TSize = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SetLength(ref In, InSize);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref In, 0, ref InSize))
					{
						throw new EElSymmetricCryptoError("Invalid Base-64 encoding");
					}
					if (InSize > 0)
					{
						TSize = OutSize;
						SetLength(ref Temp, TSize);
						GetSuitableCryptoProvider().DecryptUpdate(FContext, In, 0, InSize, ref Temp, 0, ref TSize);
					}
				}
				int OutCount = OutSize;
				SetLength(ref Temp, OutCount);
				// Final plaintext goes after the TSize bytes already decrypted from the leftover
				// Base64 input.
				GetSuitableCryptoProvider().DecryptFinal(FContext, ref Temp, TSize, ref OutCount);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// Same capacity split as in FinalizeEncryption: encode the data, finalize the
					// encoder into the remaining space, then add the two counts.
					int Dummy = OutSize;
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Temp, 0, TSize + OutCount, ref OutBuffer, OutIndex, ref Dummy);
					OutSize -= Dummy;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref OutBuffer, OutIndex + Dummy, ref OutSize);
					OutSize += Dummy;
				}
				else
				{
					OutSize = TSize + OutCount;
					SBMove(Temp, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
			{
				// Binary path: the provider finalizes straight into the caller's buffer.
				GetSuitableCryptoProvider().DecryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize);
			}

		}

		/* Property TElSymmetricCrypto.AlgID Getter */
		public int AlgID
		{
			get
			{
				return FAlgID;
			}
		}

		/* Property TElSymmetricCrypto.MACAlgorithm Getter */
		public int MACAlgorithm
		{
			get
			{
				return FMACAlgorithm;
			}
		}

		/* Property TElSymmetricCrypto.KeyMaterial Getter */
		public TElSymmetricKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
			// Goes through virtual SetKeyMaterial; the new key takes effect only at the next
			// Initialize call.
			set
			{
				SetKeyMaterial(value);
			}
		}

		/* Property TElSymmetricCrypto.Mode Getter */
		public TSBSymmetricCryptoMode Mode
		{
			get
			{
				TElSymmetricCrypto __self = this;
				// Reports the live context's mode when there is one, otherwise the constructor's
				// mode.
				return __self.GetMode();
			}
		}

		/* Property TElSymmetricCrypto.BlockSize Getter */
		public int BlockSize
		{
			get
			{
				TElSymmetricCrypto __self = this;
				// Queried from the provider on every read when no context exists.
				return __self.GetBlockSize();
			}
		}

		/* Property TElSymmetricCrypto.KeySize Getter */
		public int KeySize
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetKeySize();
			}
		}

		/* Property TElSymmetricCrypto.Padding Getter */
		public TSBSymmetricCipherPadding Padding
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetPadding();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetPadding(value);
			}
		}

		/* Property TElSymmetricCrypto.CTRLittleEndian Getter */
		public bool CTRLittleEndian
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetCTRLittleEndian();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetCTRLittleEndian(value);
			}
		}

		/* Property TElSymmetricCrypto.Nonce Getter */
		public Byte[] Nonce
		{
			get
			{
				TElSymmetricCrypto __self = this;
				// After initialization this is the context's nonce, not FNonce.
				return __self.GetNonce();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetNonce(value);
			}
		}

		/* Property TElSymmetricCrypto.TagSize Getter */
		public int TagSize
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetTagSize();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetTagSize(value);
			}
		}

		/* Property TElSymmetricCrypto.AssociatedDataSize Getter */
		public int AssociatedDataSize
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetAssociatedDataSize();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetAssociatedDataSize(value);
			}
		}

		/* Property TElSymmetricCrypto.PayloadSize Getter */
		public int PayloadSize
		{
			get
			{
				TElSymmetricCrypto __self = this;
				return __self.GetPayloadSize();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetPayloadSize(value);
			}
		}

		/* Property TElSymmetricCrypto.AssociatedData Getter */
		public bool AssociatedData
		{
			get
			{
				TElSymmetricCrypto __self = this;
				// Always false before initialization; set by the caller for GCM or CCM
				// associated-data updates, and cleared by the AEAD methods.
				return __self.GetAssociatedData();
			}
			set
			{
				TElSymmetricCrypto __self = this;
				__self.SetAssociatedData(value);
			}
		}

		/* Property TElSymmetricCrypto.IsStreamCipher Getter */
		public bool IsStreamCipher
		{
			get
			{
				// Delegates to virtual GetNetIsStreamCipher, which constructors also call.
				return GetNetIsStreamCipher();
			}
		}

		/* Property TElSymmetricCrypto.CryptoProvider Getter */
		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				// Used at the next provider lookup; an existing context keeps the provider that
				// created it.
				FCryptoProvider = value;
			}
		}

		/* Property TElSymmetricCrypto.CryptoProviderManager Getter */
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

		/* Property TElSymmetricCrypto.InputEncoding Getter */
		public TSBSymmetricCryptoEncoding InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			// Set before InitializeEncryption or InitializeDecryption, because the Base64 state is
			// reset only there.
			set
			{
				FInputEncoding = value;
			}
		}

		/* Property TElSymmetricCrypto.OutputEncoding Getter */
		public TSBSymmetricCryptoEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}
			set
			{
				FOutputEncoding = value;
			}
		}
		
		/* TElSymmetricCrypto.OnProgress Event Accessor */
		public event TSBProgressEvent OnProgress
         {
         	add
             {         		
             	// Combine and Remove build a multicast delegate, so several progress handlers can
             	// be attached and all are called.
             	FOnProgress = Delegate.Combine(FOnProgress, value) as TSBProgressEvent;
             }
             remove
             {
              	FOnProgress = Delegate.Remove(FOnProgress, value) as TSBProgressEvent;
             }
		}
		
		/// <summary>
		/// Returns the shared MetaClass singleton.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Class-level counterpart of the static members. The new keyword hides the base class's
		/// MetaClass, and the singleton Instance is created once in the static constructor.
		/// </summary>
		public new class MetaClass
		{
			public static readonly MetaClass Instance;

			protected MetaClass() {}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public virtual Type ActualType()
			{
				// Reports TElSymmetricCrypto as the type this metaclass describes.
				return typeof(TElSymmetricCrypto);
			}
			/// <summary>
			/// Same precedence as the static helpers: a given provider, otherwise the default
			/// manager.
			/// </summary>
			public virtual bool IsAlgorithmSupported(int AlgID, TElCustomCryptoProvider CryptoProvider = null)
			{
				bool result;
				if (CryptoProvider == null)
				{
					result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID);
				}
				else
				{
					result = CryptoProvider.IsAlgorithmSupported(AlgID);
				}

				return result;
			}

			/* !ClassFunction TElSymmetricCrypto.IsAlgorithmSupported */
			public virtual bool IsAlgorithmSupported(Byte[] AlgOID, TElCustomCryptoProvider CryptoProvider = null)
			{
				bool result;
				if (CryptoProvider == null)
				{
					result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, EmptyArray());
				}
				else
				{
					result = CryptoProvider.IsAlgorithmSupported(AlgOID, EmptyArray());
				}

				return result;
			}

			/* !ClassFunction TElSymmetricCrypto.IsAlgorithmSupported */
			public virtual bool IsAlgorithmSupported(int AlgID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				bool result;
				if (CryptoProvider == null)
				{
					if (Manager != null)
					{
						result = Manager.IsAlgorithmSupported(AlgID);
					}
					else
					{
						result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID);
					}
				}
				else
				{
					result = CryptoProvider.IsAlgorithmSupported(AlgID);
				}

				return result;
			}

			/* !ClassFunction TElSymmetricCrypto.IsAlgorithmSupported */
			public virtual bool IsAlgorithmSupported(Byte[] AlgOID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				bool result;
				if (CryptoProvider == null)
				{
					if (Manager != null)
					{
						result = Manager.IsAlgorithmSupported(AlgOID, EmptyArray());
					}
					else
					{
						result = DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, EmptyArray());
					}
				}
				else
				{
					result = CryptoProvider.IsAlgorithmSupported(AlgOID, EmptyArray());
				}

				return result;
			}

			/* !ClassMethod TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
			public virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProvider CryptoProvider = null)
			{
				// Selects a provider through the default manager when none is given, then reads
				// both properties with mode 0.
				if (CryptoProvider == null)
				{
					CryptoProvider = DefaultCryptoProviderManager().GetSuitableProvider3(AlgID, 0);
				}

				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_BLOCK_SIZE), 0);
			}

			/* !ClassMethod TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
			public virtual void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProvider CryptoProvider = null)
			{
				if (CryptoProvider == null)
				{
					CryptoProvider = DefaultCryptoProviderManager().GetSuitableProvider4(OID, EmptyArray(), 0);
				}

				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_BLOCK_SIZE), 0);
			}

			/* !ClassMethod TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
			public virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				// Manager-aware variant; a null manager falls back to the global default.
				if (CryptoProvider == null)
				{
					if (Manager == null)
					{
						Manager = DefaultCryptoProviderManager();
					}

					CryptoProvider = Manager.GetSuitableProvider3(AlgID, 0);
				}

				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SB_ALGPROP_BLOCK_SIZE), 0);
			}

			/* !ClassMethod TElSymmetricCrypto.GetDefaultKeyAndBlockLengths */
			public virtual void GetDefaultKeyAndBlockLengths(Byte[] OID, ref int KeyLen, ref int BlockLen, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				if (CryptoProvider == null)
				{
					if (Manager == null)
					{
						Manager = DefaultCryptoProviderManager();
					}

					CryptoProvider = Manager.GetSuitableProvider4(OID, EmptyArray(), 0);
				}

				KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
				BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, EmptyArray(), 0, SB_ALGPROP_BLOCK_SIZE), 0);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new()
			{
				// Calls the parameterless constructor, which always throws.
				return new TElSymmetricCrypto();
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				// The @new overloads forward their arguments unchanged to the matching
				// constructors.
				return new TElSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(Byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(Byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, Manager, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.new */
			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, Manager, CryptoProvider);
			}

			/* !ClassMethod TElSymmetricCrypto.Encrypt */
			public virtual Byte[] Encrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer)
			{
				Byte[] result;
				// A null Buffer becomes a zero count.
				result = Instance.Encrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
				return result;
			}

			/* !ClassMethod TElSymmetricCrypto.Encrypt */
			public virtual Byte[] Encrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer, int Offset, int Count)
			{
				Byte[] result;
				{
					// Creates the cipher, key material and factory, encrypts in two passes (size
					// query, then real run), and frees all three in the finally blocks.
					result = EmptyArray();
					TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
					try
					{
						TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
						try
						{
							TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
							try
							{
								KeyMaterial.Key = Key;
								KeyMaterial.IV = IV;
								Crypto.KeyMaterial = KeyMaterial;
								int OutSize = 0;
								Crypto.Encrypt
								(
									Buffer,
									Offset,
									Count,
									ref result,
									0,
									ref OutSize
								);
								// The first pass returns before InitializeEncryption runs. The
								// second pass initializes, encrypts, and sets OutSize to the
								// actual length used for the final trim.
								SetLength(ref result, OutSize);
								Crypto.Encrypt
								(
									Buffer,
									Offset,
									Count,
									ref result,
									0,
									ref OutSize
								);
								SetLength(ref result, OutSize);
							}
							finally
							{
								object TempObj = Crypto;
								FreeAndNil(ref TempObj);
								Crypto = (TElSymmetricCrypto)TempObj;
							}
						}
						finally
						{
							object TempObj = KeyMaterial;
							FreeAndNil(ref TempObj);
							KeyMaterial = (TElSymmetricKeyMaterial)TempObj;
						}
					}
					finally
					{
						object TempObj = Factory;
						FreeAndNil(ref TempObj);
						Factory = (TElSymmetricCryptoFactory)TempObj;
					}
					return result;
				}
			}

			/* !ClassMethod TElSymmetricCrypto.Decrypt */
			public virtual Byte[] Decrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer)
			{
				Byte[] result;
				// Like Encrypt, this delegates to the seven-argument overload on Instance.
				result = Instance.Decrypt(AlgID, Key, IV, Mode, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
				return result;
			}

			/* !ClassMethod TElSymmetricCrypto.Decrypt */
			public virtual Byte[] Decrypt(int AlgID, Byte[] Key, Byte[] IV, TSBSymmetricCryptoMode Mode, Byte[] Buffer, int Offset, int Count)
			{
				Byte[] result;
				{
					// Decrypt counterpart of the two-pass factory procedure. The estimate equals
					// the input length, and the final SetLength removes the space left by padding.
					result = EmptyArray();
					TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
					try
					{
						TElSymmetricKeyMaterial KeyMaterial = new TElSymmetricKeyMaterial(null);
						try
						{
							TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
							try
							{
								KeyMaterial.Key = Key;
								KeyMaterial.IV = IV;
								Crypto.KeyMaterial = KeyMaterial;
								int OutSize = 0;
								Crypto.Decrypt
								(
									Buffer,
									Offset,
									Count,
									ref result,
									0,
									ref OutSize
								);
								SetLength(ref result, OutSize);
								Crypto.Decrypt
								(
									Buffer,
									Offset,
									Count,
									ref result,
									0,
									ref OutSize
								);
								SetLength(ref result, OutSize);
							}
							finally
							{
								object TempObj = Crypto;
								FreeAndNil(ref TempObj);
								Crypto = (TElSymmetricCrypto)TempObj;
							}
						}
						finally
						{
							object TempObj = KeyMaterial;
							FreeAndNil(ref TempObj);
							KeyMaterial = (TElSymmetricKeyMaterial)TempObj;
						}
					}
					finally
					{
						object TempObj = Factory;
						FreeAndNil(ref TempObj);
						Factory = (TElSymmetricCryptoFactory)TempObj;
					}
					return result;
				}
			}
		}

	}

}
