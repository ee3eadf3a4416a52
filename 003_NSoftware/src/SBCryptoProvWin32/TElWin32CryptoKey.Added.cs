using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBTypes;

namespace SBCryptoProvWin32
{
	// Members of TElWin32CryptoKey its own code calls but no file declares (written from those callers).
	internal partial class TElWin32CryptoKey
	{
		private const uint CRYPT_SILENT_FLAG = 0x40;
		private const uint NCRYPT_SILENT_FLAG_VALUE = 0x40;

		/// <summary>
		/// True while the AppDomain (or process) is being torn down; Dispose then skips native cleanup,
		/// the handles may already be gone.
		/// </summary>
		protected internal static bool AppDomainIsUnloading
		{
			get
			{
				return AppDomain.CurrentDomain.IsFinalizingForUnload() || Environment.HasShutdownStarted;
			}
		}

		/// <summary>
		/// Opens the private key of the certificate context from its CERT_KEY_PROV_INFO property
		/// (user container/provider names win): a CryptoAPI provider context, or, when the property names
		/// no CryptoAPI provider type, the CNG storage provider (Prov) and the key (CNGKeyHandle).
		/// CheckPresenseOnly opens silently (no PIN prompt). FLastKeySpec is set from the property.
		/// </summary>
		protected internal bool AcquireCertificateContext(ref nint Prov, ref nint CNGKeyHandle, bool CheckPresenseOnly)
		{
			bool Result = false;
			nint KeyPropBuf;
			SBWinCrypt._CRYPT_KEY_PROV_INFO ProvInfo;
			string ProvName, ContName;
			uint BufLen;
			IntPtr CNGProv, CNGKey;

			CNGKeyHandle = 0;
			if (FCertContext == 0)
				return false;
			BufLen = 0;
			if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref BufLen) == 0)
				return false;
			KeyPropBuf = Marshal.AllocCoTaskMem((int)BufLen);
			try
			{
				if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, KeyPropBuf, ref BufLen) != 0)
				{
					ProvInfo = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(KeyPropBuf, ProvInfo);
					ContName = ((FUserContName?.Length ?? 0) == 0) ? Marshal.PtrToStringUni(ProvInfo.pwszContainerName) : FUserContName;
					ProvName = ((FUserProvName?.Length ?? 0) == 0) ? Marshal.PtrToStringUni(ProvInfo.pwszProvName) : FUserProvName;
					FLastKeySpec = ProvInfo.dwKeySpec;
					if (ProvInfo.dwProvType != 0)
					{
						Result = SBWinCrypt.__Global.CryptAcquireContext(ref Prov, ContName, ProvName, ProvInfo.dwProvType,
							ProvInfo.dwFlags | (CheckPresenseOnly ? CRYPT_SILENT_FLAG : 0)) != 0;
						if (Result)
							SetProvPINs(Prov);
					}
					else
					{
						CNGProv = IntPtr.Zero;
						CNGKey = IntPtr.Zero;
						if (__Global.CNGCryptoProviderHandleManager().OpenCNGStorageProvider(ref CNGProv, ProvName, 0) == 0)
						{
							if (SBWinCrypt.__Global.NCryptOpenKey(CNGProv, ref CNGKey, ContName, 0,
								ProvInfo.dwFlags | (CheckPresenseOnly ? NCRYPT_SILENT_FLAG_VALUE : 0)) == 0)
							{
								Prov = CNGProv;
								CNGKeyHandle = CNGKey;
								SetProvPINs(Prov);
								Result = true;
							}
							else
							{
								__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(CNGProv);
							}
						}
					}
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(KeyPropBuf);
			}
			return Result;
		}

		/// <summary>
		/// Generates an exportable RSA key pair of Bits bits in a new key container of the first provider
		/// that can (the enhanced one for long keys when the options ask for it), and reads its public part.
		/// </summary>
		protected internal void GenerateRSAKeyPair(int Bits, TElCPParameters Params)
		{
			TElWin32ProviderInfo ProviderInfo = null;
			bool Found = false;
			nint Key = 0;
			string ProviderName;
			int I, Win32Result;
			TElWin32CryptoProviderOptions Opts = FCryptoProvider.Options as TElWin32CryptoProviderOptions;

			if (FHandle != 0)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FHandle);
				FHandle = 0;
			}
			if ((FProv != 0) && FReleaseProv)
				SBWinCrypt.__Global.CryptReleaseContext(FProv, 0);
			FProv = 0;
			if (FReleaseContainer && ((FContName?.Length ?? 0) > 0))
				DestroyPrivateKeyContainer();

			for (I = 0; I < (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos.Count; I++)
			{
				ProviderInfo = (FCryptoProvider as TElWin32CryptoProvider).FProviderInfos[I] as TElWin32ProviderInfo;
				if (Opts.FFIPSMode && !ProviderInfo.FFIPSCompliant)
					continue;
				if (ProviderInfo.FCNGProviderInfo)
					continue;
				if (ProviderInfo.IsAlgorithmSupported(ALG_ASYMMETRIC_RSA, 0, SBCryptoProv.__Global.SB_OPTYPE_KEY_GENERATE, Opts.FFIPSMode))
				{
					Found = true;
					break;
				}
			}
			if (!Found)
				throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", ALG_ASYMMETRIC_RSA);
			ProviderInfo = SubstituteRSAProviderIfNeeded(ProviderInfo, Bits);
			ProviderName = ((FUserProvName?.Length ?? 0) > 0) ? FUserProvName : ProviderInfo.FProviderName;
			CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderName, FUserContName, false);
			if (SBWinCrypt.__Global.CryptGenKey(FProv, SBWinCrypt.__Global.AT_KEYEXCHANGE,
				((uint)Bits << 16) | SBWinCrypt.__Global.CRYPT_EXPORTABLE, ref Key) == 0)
			{
				Win32Result = Marshal.GetLastWin32Error();
				throw new EElWin32CryptoProviderError(88265, Win32Result, "Win32 error: {0}", Win32Result);
			}
			FHandle = Key;
			FReleaseProv = true;
			FImportedPrivateKey = false;
			FGeneratedPrivateKey = true;
			FLastKeySpec = SBWinCrypt.__Global.AT_KEYEXCHANGE;
			if (!LoadPublicKeyFromKey(FProv, FHandle))
				throw new EElWin32CryptoProviderError(88085, "Invalid key format");
			RefreshPublicKeyValues();
		}

		/// <summary>
		/// Reads a symmetric key blob as InternalExportPublic writes it: algorithm (2 bytes BE), key length
		/// (2), key, IV length (2), IV, SHA-256 over all of it (32).
		/// </summary>
		protected internal void InternalImportPublic(byte[] Buffer, int StartIndex, int Size, ref int Algorithm, ref byte[] Key, ref byte[] IV)
		{
			int KeyLen, IVLen;
			if ((Buffer == null) || (Size < 38) || (StartIndex + Size > Buffer.Length))
				throw new EElWin32CryptoProviderError(88085, "Invalid key format");
			Algorithm = (Buffer[StartIndex] << 8) | Buffer[StartIndex + 1];
			KeyLen = (Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
			if (6 + KeyLen + 32 > Size)
				throw new EElWin32CryptoProviderError(88085, "Invalid key format");
			IVLen = (Buffer[StartIndex + 4 + KeyLen] << 8) | Buffer[StartIndex + 5 + KeyLen];
			if (38 + KeyLen + IVLen != Size)
				throw new EElWin32CryptoProviderError(88085, "Invalid key format");
			byte[] Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
			for (int i = 0; i < 32; i++)
			{
				if (Hash[i] != Buffer[StartIndex + Size - 32 + i])
					throw new EElWin32CryptoProviderError(88085, "Invalid key format");
			}
			Key = SBUtils.__Global.CloneArray(Buffer, StartIndex + 4, KeyLen);
			IV = SBUtils.__Global.CloneArray(Buffer, StartIndex + 6 + KeyLen, IVLen);
		}

		private static int BitsOf(byte[] Value)
		{
			int i = 0;
			int Len = Value == null ? 0 : Value.Length;
			while ((i < Len) && (Value[i] == 0))
				i++;
			if (i == Len)
				return 0;
			int Bits = (Len - i) * 8;
			byte b = Value[i];
			while ((b & 0x80) == 0)
			{
				b <<= 1;
				Bits--;
			}
			return Bits;
		}

		/// <summary>Key size in bits from the held material: RSA modulus, DSA P, EC curve, symmetric value.</summary>
		protected internal override int GetBits()
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				return (FValue == null ? 0 : FValue.Length) * 8;
			if (FAlgorithm == ALG_ASYMMETRIC_RSA)
				return BitsOf(FRSAM);
			if (FAlgorithm == ALG_ASYMMETRIC_DSA)
				return BitsOf(FDSAP);
			if (__Global.IsECAlgorithm(FAlgorithm))
			{
				int Bits = BitsOf(FECDomainParameters.P);
				return Bits != 0 ? Bits : (FECQX == null ? 0 : FECQX.Length * 8);
			}
			return 0;
		}

		/// <summary>Reads back what SetKeyProp stores (and the public values refreshed from the key).</summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CERTCONTEXT))
				return SBCryptoProvUtils.__Global.GetBufferFromPointer(FCertContext);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY))
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FRawPublicKey);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME))
				return SBStrUtils.__Global.StrToUTF8(((FUserContName?.Length ?? 0) > 0) ? FUserContName : (FContName ?? ""));
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME))
				return SBStrUtils.__Global.StrToUTF8(FUserProvName ?? "");
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
				return SBCryptoProvUtils.__Global.GetBufferFromPointer(FCNGKeyHandle);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
				return SBUtils.__Global.GetBytes64((long)FProv);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
				return SBUtils.__Global.CloneArray(FRSAM);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
				return SBUtils.__Global.CloneArray(FRSAE);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
				return SBUtils.__Global.CloneArray(FDSAP);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
				return SBUtils.__Global.CloneArray(FDSAQ);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
				return SBUtils.__Global.CloneArray(FDSAG);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
				return SBUtils.__Global.CloneArray(FDSAY);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
				return SBUtils.__Global.CloneArray(FECDomainParameters.CurveOID);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(FECDomainParameters.Curve);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
				return SBUtils.__Global.CloneArray(FECQX);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
				return SBUtils.__Global.CloneArray(FECQY);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
				return SBUtils.__Global.CloneArray(FECQ);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
				return SBUtils.__Global.CloneArray(FECD);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
				return SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
				return SBUtils.__Global.CloneArray(FGOSTParamSet);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_STRLABEL))
				return SBUtils.__Global.CloneArray(FStrLabel);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_SALT_SIZE))
				return SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize);
			return Default;
		}
	}
}
