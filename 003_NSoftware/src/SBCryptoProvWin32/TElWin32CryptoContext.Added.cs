using System;
using SBTypes;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvUtils;

namespace SBCryptoProvWin32
{
	/// <summary>
	/// One running CryptoAPI operation of TElWin32CryptoProvider (written from the provider's use of it).
	/// Symmetric contexts use the key object's handle; PKI contexts spool the input (or hash it with
	/// FHashContext) until the final call; hash contexts own FHashHandle/FExtraHashHandle and FProvHandle.
	/// </summary>
	internal class TElWin32CryptoContext : TElCustomCryptoContext
	{
		protected internal int FAlgorithm;
		protected internal int FMode;
		protected internal int FKeySize;
		protected internal int FBlockSize;
		protected internal int FDigestSize;
		protected internal int FPadding;
		protected internal TElCustomCryptoKey FKey;
		protected internal TSBWin32CryptoContextOperation FOperation;
		protected internal TSBWin32CryptoContextType FContextType;
		protected internal byte[] FSpool;
		protected internal byte[] FOtherSpool;
		protected internal byte[] FSignSource;
		protected internal byte[] FSignature;
		protected internal TElCustomCryptoContext FHashContext;
		protected internal IntPtr FKeyHandle;
		protected internal IntPtr FProvHandle;
		protected internal IntPtr FHashHandle;
		protected internal IntPtr FExtraHashHandle;
		protected internal bool FUseOAEP;
		protected internal bool FUsePSS;
		protected internal bool FInputIsHash;
		protected internal bool FUseAlgorithmPrefix;
		protected internal bool FPlainECDSA;
		protected internal bool FOperationDone;
		protected internal int FOperationResult;
		protected internal int FHashAlgorithm;
		protected internal byte[] FHashFuncOID;

		public TElWin32CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation,
			TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
		{
			FProvider = Prov;
			FAlgorithm = Algorithm;
			FMode = Mode;
			FKey = Key;
			FOperation = Operation;
			FSpool = SBUtils.__Global.EmptyArray();
			FOtherSpool = SBUtils.__Global.EmptyArray();
			FSignSource = SBUtils.__Global.EmptyArray();
			FSignature = SBUtils.__Global.EmptyArray();
			FKeyHandle = IntPtr.Zero;
			FProvHandle = IntPtr.Zero;
			FHashHandle = IntPtr.Zero;
			FExtraHashHandle = IntPtr.Zero;
			FUseAlgorithmPrefix = true;
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			FPadding = 1; // PKCS#5 for block ciphers, as the CryptoAPI keys are set up
			if (Operation == TSBWin32CryptoContextOperation.ccoHash)
			{
				FContextType = TSBWin32CryptoContextType.cctHash;
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				FContextType = TSBWin32CryptoContextType.cctSymCrypt;
				if (Key is TElWin32CryptoKey)
				{
					FKeyHandle = (IntPtr)(Key as TElWin32CryptoKey).FHandle;
				}
			}
			else
			{
				FContextType = TSBWin32CryptoContextType.cctPKICrypt;
			}
			if (Key != null)
			{
				FKeySize = Key.Bits;
			}
			// Block and digest sizes come from the provider's entry for the algorithm.
			if (Prov is TElWin32CryptoProvider)
			{
				TElWin32CryptoProvider WinProv = Prov as TElWin32CryptoProvider;
				bool FIPSMode = (WinProv.Options as TElWin32CryptoProviderOptions).FFIPSMode;
				for (int i = 0; i < WinProv.FProviderInfos.Count; i++)
				{
					TElWin32AlgorithmInfo AlgInfo = (WinProv.FProviderInfos[i] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 0, FIPSMode, 0);
					if (AlgInfo != null)
					{
						if (FContextType == TSBWin32CryptoContextType.cctSymCrypt)
							FBlockSize = AlgInfo.FDefaultBlockSize;
						else if (FContextType == TSBWin32CryptoContextType.cctHash)
							FDigestSize = AlgInfo.FBits >> 3;
						break;
					}
				}
			}
			if ((FContextType == TSBWin32CryptoContextType.cctSymCrypt) && (FBlockSize == 0))
			{
				FBlockSize = 1; // stream cipher
			}
			if (Params != null)
			{
				for (int i = 0; i < Params.Count; i++)
				{
					SetContextProp(Params.get_OIDs(i), Params[i]);
				}
			}
			// A signature over data (not a ready hash) hashes the input on the way through.
			if ((FContextType == TSBWin32CryptoContextType.cctPKICrypt) && !FInputIsHash &&
				((Operation == TSBWin32CryptoContextOperation.ccoSign) || (Operation == TSBWin32CryptoContextOperation.ccoSignDetached) ||
				(Operation == TSBWin32CryptoContextOperation.ccoVerify) || (Operation == TSBWin32CryptoContextOperation.ccoVerifyDetached)))
			{
				FHashContext = SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider().HashInit(FHashAlgorithm, null, null, null, null);
			}
		}

		public TElWin32CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation,
			TElCustomCryptoProvider Prov, TElCPParameters Params)
			: this(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Operation, Prov, Params)
		{
		}

		/// <summary>Frees the CryptoAPI hash/provider handles and the helper hash context this context owns.</summary>
		protected internal void SecurityCriticalDispose()
		{
			if (FHashHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
				FHashHandle = IntPtr.Zero;
			}
			if (FExtraHashHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyHash(FExtraHashHandle);
				FExtraHashHandle = IntPtr.Zero;
			}
			// The HMAC key imported by HashInit belongs to the context; a cipher context only borrows
			// its key object's handle, and FProvHandle is the provider descriptor's (released there).
			if ((FContextType == TSBWin32CryptoContextType.cctHash) && (FKeyHandle != IntPtr.Zero))
			{
				SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
			}
			FKeyHandle = IntPtr.Zero;
			FProvHandle = IntPtr.Zero;
			if ((FHashContext != null) && (FHashContext.CryptoProvider != null))
			{
				FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);
			}
			FHashContext = null;
		}

		protected override void Dispose(bool Disposing)
		{
			SecurityCriticalDispose();
			base.Dispose(Disposing);
		}

		protected internal override int GetAlgorithm() { return FAlgorithm; }

		protected internal override int GetAlgorithmClass()
		{
			if (FContextType == TSBWin32CryptoContextType.cctSymCrypt) return SBCryptoProv.__Global.SB_ALGCLASS_BLOCK;
			if (FContextType == TSBWin32CryptoContextType.cctHash) return SBCryptoProv.__Global.SB_ALGCLASS_HASH;
			return SBCryptoProv.__Global.SB_ALGCLASS_PUBLICKEY;
		}

		protected internal override int GetKeySize() { return FKeySize; }
		protected internal override void SetKeySize(int Value) { FKeySize = Value; }
		protected internal override int GetBlockSize() { return FBlockSize; }
		protected internal override void SetBlockSize(int Value) { FBlockSize = Value; }
		protected internal override int GetDigestSize() { return FDigestSize; }
		protected internal override void SetDigestSize(int Value) { FDigestSize = Value; }
		protected internal override int GetMode() { return FMode; }
		protected internal override void SetMode(int Value) { FMode = Value; }
		protected internal override int GetPadding() { return FPadding; }
		protected internal override void SetPadding(int Value) { FPadding = Value; }

		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				return SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				return SBUtils.__Global.CloneArray(FHashFuncOID);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
				return FUseOAEP ? SBUtils.__Global.CloneArray((byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP) :
					(FUsePSS ? SBUtils.__Global.CloneArray((byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS) : Default);
			return Default;
		}

		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
				FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, true);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				int Alg = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				if (Alg != SBConstants.__Global.SB_ALGORITHM_UNKNOWN) FHashAlgorithm = Alg;
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
				FHashFuncOID = SBUtils.__Global.CloneArray(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
				FPlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				FUseOAEP = SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP);
				FUsePSS = SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS);
			}
		}

		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new EElWin32CryptoProviderError(88066, "Feature not available");
		}

		public override long EstimateOutputSize(long InSize)
		{
			if (FContextType == TSBWin32CryptoContextType.cctSymCrypt)
			{
				long Bs = FBlockSize > 0 ? FBlockSize : 1;
				return ((FOtherSpool == null ? 0 : FOtherSpool.Length) + InSize + Bs) / Bs * Bs;
			}
			if (FContextType == TSBWin32CryptoContextType.cctHash)
				return FDigestSize;
			return FKey == null ? 0 : ((FKey.Bits + 7) >> 3) * 2 + 16;
		}
	}
}
