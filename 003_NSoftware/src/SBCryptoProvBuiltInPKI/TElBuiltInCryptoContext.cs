using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInSym;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// One operation of the built-in provider: a symmetric cipher, a public-key crypto object or a
	/// hash/MAC function, picked by the algorithm class and set up from the context properties.
	/// Public-key input is collected in FSpool by the provider.
	/// </summary>
	public class TElBuiltInCryptoContext : TElCustomCryptoContext
	{
		protected internal int FAlgorithm;
		protected internal int FMode;
		protected internal int FPadding;
		protected internal TElCustomCryptoKey FKey;
		protected internal TSBBuiltInCryptoContextType FContextType;
		protected internal TSBBuiltInCryptoContextOperation FOperation;
		protected internal TElBuiltInSymmetricCrypto FSymCrypto;
		protected internal TElBuiltInPublicKeyCrypto FPKICrypto;
		protected internal TElBuiltInHashFunction FHashFunction;
		protected internal byte[] FSpool;
		protected internal TElCPParameters FParams;

		static readonly TElBuiltInPublicKeyCrypto.MetaClass[] PKIClasses = new TElBuiltInPublicKeyCrypto.MetaClass[] {
			TElBuiltInRSAPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInDSAPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInECDHPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInEdDSAPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInDHPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance,
			TElBuiltInGOST94PublicKeyCrypto.MetaClass.Instance,
			TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance
		};

		static TSBBuiltInSymmetricCryptoMode ConvertMode(int Mode)
		{
			switch (Mode)
			{
				case SBCryptoProv.__Global.SB_SYMENC_MODE_BLOCK:
				case SBCryptoProv.__Global.SB_SYMENC_MODE_ECB:
					return TSBBuiltInSymmetricCryptoMode.cmECB;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CBC:
					return TSBBuiltInSymmetricCryptoMode.cmCBC;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8:
					return TSBBuiltInSymmetricCryptoMode.cmCFB8;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CTR:
					return TSBBuiltInSymmetricCryptoMode.cmCTR;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_CCM:
					return TSBBuiltInSymmetricCryptoMode.cmCCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_GCM:
					return TSBBuiltInSymmetricCryptoMode.cmGCM;
				case SBCryptoProv.__Global.SB_SYMENC_MODE_AEADCHACHA20POLY1305:
					return TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;
				default:
					return TSBBuiltInSymmetricCryptoMode.cmDefault;
			}
		}

		// The RSA and DSA built-in classes take certificate algorithm ids (SB_CERT_ALGORITHM_ID_*) where
		// the public-key classes hand the provider SB_ALGORITHM_PK_* numbers; -1 where there is no such id.
		static int CertAlgorithmId(int Algorithm)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_PK_RSA: return SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION;
				case SBConstants.__Global.SB_ALGORITHM_PK_RSAOAEP: return SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSAOAEP;
				case SBConstants.__Global.SB_ALGORITHM_PK_DSA: return SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA;
				default: return -1;
			}
		}

		TSBHardwareCryptoUsePolicy HardwarePolicy()
		{
			if (FProvider != null && FProvider.Options is TElBuiltInCryptoProviderOptions)
				return ((TElBuiltInCryptoProviderOptions)FProvider.Options).HardwareCryptoUsePolicy;
			return TSBHardwareCryptoUsePolicy.hcupAuto;
		}

		public TElBuiltInCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
		{
			FProvider = Prov;
			FAlgorithm = Algorithm;
			FMode = Mode;
			FKey = Key;
			FOperation = TSBBuiltInCryptoContextOperation.ccoUndefined;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ccxSymmetric;
				object fact = (FProvider is TElBuiltInCryptoProvider) ? ((TElBuiltInCryptoProvider)FProvider).CreateSymmetricCryptoFactory() : new TElBuiltInSymmetricCryptoFactory(HardwarePolicy());
				try
				{
					// A MAC algorithm in the parameters (ChaCha20 + Poly1305) picks the AEAD class over the plain cipher.
					int macAlg = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
					if (Params != null)
						for (int i = 0; i < Params.Count; i++)
							if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM))
								macAlg = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Params[i], macAlg);
					if (macAlg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
						FSymCrypto = ((TElBuiltInSymmetricCryptoFactory)fact).CreateInstance(Algorithm, macAlg, ConvertMode(Mode));
					if (FSymCrypto == null)
						FSymCrypto = ((TElBuiltInSymmetricCryptoFactory)fact).CreateInstance(Algorithm, ConvertMode(Mode));
				}
				finally
				{
					((TElBuiltInSymmetricCryptoFactory)fact).Dispose();
				}
				if (FSymCrypto == null)
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
				FSymCrypto.KeyMaterial = Key;
				FPadding = SBCryptoProv.__Global.SB_SYMENC_PADDING_PKCS5;
				if (Mode != SBCryptoProv.__Global.SB_SYMENC_MODE_DEFAULT && Mode != SBCryptoProv.__Global.SB_SYMENC_MODE_CBC)
					FPadding = SBCryptoProv.__Global.SB_SYMENC_PADDING_NONE;
				SetPadding(FPadding);
			}
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ccxAsymmetric;
				int certAlg = CertAlgorithmId(Algorithm);
				foreach (TElBuiltInPublicKeyCrypto.MetaClass cls in PKIClasses)
					if (cls.IsAlgorithmSupported(Algorithm))
					{
						FPKICrypto = (TElBuiltInPublicKeyCrypto)cls.@new(Algorithm);
						break;
					}
					else if (certAlg >= 0 && cls.IsAlgorithmSupported(certAlg))
					{
						FPKICrypto = (TElBuiltInPublicKeyCrypto)cls.@new(certAlg);
						break;
					}
				if (FPKICrypto == null)
					throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
				FPKICrypto.FCryptoProvider = Prov;
				FPKICrypto.FHardwareCryptoUsePolicy = HardwarePolicy();
				FPKICrypto.KeyMaterial = Key;
			}
			else if (SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				FContextType = TSBBuiltInCryptoContextType.ccxHash;
				FHashFunction = new TElBuiltInHashFunction(Algorithm, HardwarePolicy(), Params, Key);
				FOperation = TSBBuiltInCryptoContextOperation.ccoHash;
			}
			else
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			if (Params != null && FContextType != TSBBuiltInCryptoContextType.ccxHash)
				for (int i = 0; i < Params.Count; i++)
					SetContextProp(Params.get_OIDs(i), Params[i]);
		}

		public TElBuiltInCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCustomCryptoProvider Prov, TElCPParameters Params)
			: this(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Prov, Params)
		{
		}

		public override void Destroy()
		{
			if (FSymCrypto != null) FSymCrypto.Dispose();
			if (FPKICrypto != null) FPKICrypto.Dispose();
			if (FHashFunction != null) FHashFunction.Dispose();
			FSymCrypto = null;
			FPKICrypto = null;
			FHashFunction = null;
			if (FSpool != null) Array.Clear(FSpool, 0, FSpool.Length);
			base.Destroy();
		}

		protected internal override int GetAlgorithm()
		{
			return FAlgorithm;
		}

		protected internal override int GetAlgorithmClass()
		{
			return FProvider.GetAlgorithmClass(FAlgorithm);
		}

		protected internal override int GetKeySize()
		{
			if (FSymCrypto != null)
				return FSymCrypto.KeySize;
			return FKey != null ? FKey.Bits : 0;
		}

		protected internal override void SetKeySize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetBlockSize()
		{
			return FSymCrypto != null ? FSymCrypto.BlockSize : 0;
		}

		protected internal override void SetBlockSize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetDigestSize()
		{
			return SBUtils.__Global.GetDigestSizeBits(FAlgorithm) / 8;
		}

		protected internal override void SetDigestSize(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetMode()
		{
			return FMode;
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetPadding()
		{
			return FPadding;
		}

		protected internal override void SetPadding(int Value)
		{
			FPadding = Value;
			if (FSymCrypto != null)
			{
				if (Value == SBCryptoProv.__Global.SB_SYMENC_PADDING_PKCS5)
					FSymCrypto.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
				else if (Value == SBCryptoProv.__Global.SB_SYMENC_PADDING_ANSIX923)
					FSymCrypto.Padding = TSBBuiltInSymmetricCipherPadding.cpANSIX923;
				else
					FSymCrypto.Padding = TSBBuiltInSymmetricCipherPadding.cpNone;
			}
		}

		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			// The chacha20-poly1305 tag is the one the last encryption computed (or the one set to check).
			if (FSymCrypto is TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
				return ((TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)FSymCrypto).GetTag();
			// ... and its tag is always the 16 Poly1305 bytes
			if (FSymCrypto is TElBuiltInAEADChaCha20Poly1305SymmetricCrypto && SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(16);
			if (FParams != null)
				for (int i = 0; i < FParams.Count; i++)
					if (SBUtils.__Global.CompareContent(FParams.get_OIDs(i), PropID))
						return FParams[i];
			return Default;
		}

		/// <summary>
		/// Keeps the property and hands the ones the crypto object knows on to it.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (FParams == null)
				FParams = new TElCPParameters();
			FParams.Add(PropID, Value, 0);
			if (FSymCrypto != null)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
					SetPadding(SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, FPadding));
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
					FSymCrypto.Nonce = SBUtils.__Global.CloneArray(Value);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
					FSymCrypto.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 16);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA))
					FSymCrypto.AssociatedData = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE))
					FSymCrypto.AssociatedDataSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE))
					FSymCrypto.PayloadSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				else if (FSymCrypto is TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)
				{
					TElBuiltInAEADChaCha20Poly1305SymmetricCrypto cc = (TElBuiltInAEADChaCha20Poly1305SymmetricCrypto)FSymCrypto;
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
						cc.SetAAD(Value);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
						cc.SetTag(Value);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
					{
						// 1 OpenSSH, 2 SSL, else the RFC 8439 layout (the codes TElAEADChaCha20Poly1305SymmetricCrypto writes)
						int m = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
						cc.FPoly1305Mode = m == 1 ? SBPoly1305.TSBPoly1305Mode.pmOpenSSH : (m == 2 ? SBPoly1305.TSBPoly1305Mode.pmSSL : SBPoly1305.TSBPoly1305Mode.pmDefault);
					}
				}
			}
			else if (FPKICrypto != null)
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
					FPKICrypto.FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				TElBuiltInRSAPublicKeyCrypto rsa = FPKICrypto as TElBuiltInRSAPublicKeyCrypto;
				if (rsa != null)
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
						rsa.UseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, true);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
					{
						if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_SSL3))
							rsa.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktSSL3;
						else
							rsa.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
					{
						if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
							rsa.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktOAEP;
						else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
							rsa.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPSS;
						else
							rsa.CryptoType = TSBBuiltInRSAPublicKeyCryptoType.rsapktPKCS1;
					}
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
						rsa.SaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
						rsa.TrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
						rsa.MGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				}
				TElBuiltInECDSAPublicKeyCrypto ecdsa = FPKICrypto as TElBuiltInECDSAPublicKeyCrypto;
				if (ecdsa != null)
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
						ecdsa.PlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
					else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM) && Value != null && Value.Length > 0)
						ecdsa.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
				}
			}
		}

		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			TElBuiltInCryptoContext result = new TElBuiltInCryptoContext(FAlgorithm, FMode, FKey, FProvider, FParams);
			if (FHashFunction != null)
			{
				result.FHashFunction.Dispose();
				result.FHashFunction = FHashFunction.Clone();
			}
			result.FSpool = SBUtils.__Global.CloneArray(FSpool);
			result.FOperation = FOperation;
			return result;
		}

		public override long EstimateOutputSize(long InSize)
		{
			switch (FContextType)
			{
				case TSBBuiltInCryptoContextType.ccxSymmetric:
					return InSize + FSymCrypto.BlockSize;
				case TSBBuiltInCryptoContextType.ccxHash:
					return GetDigestSize();
				default:
					{
						int bits = FKey != null ? FKey.Bits : 0;
						long keyBytes = (bits + 7) / 8;
						return Math.Max(InSize, keyBytes * 2 + 16);
					}
			}
		}
	}
}
