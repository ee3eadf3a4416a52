using System;
using System.Runtime.InteropServices;
using SBTypes;
using SBLists;
using SBUtils;
using SBConstants;
using SBCryptoProv;

namespace SBCryptoProvWin32
{
	/// <summary>
	/// One system crypto provider known to TElWin32CryptoProvider (written from its callers): a CryptoAPI
	/// provider opened with Init (its algorithms are read with PP_ENUMALGS and mapped to the library's
	/// constants), or the CNG key storage provider read with InitCNG (FProvHandle stays zero there).
	/// </summary>
	internal class TElWin32ProviderInfo
	{
		protected internal IntPtr FProvHandle;
		protected internal string FProviderName;
		protected internal int FProviderType;
		protected internal bool FFIPSCompliant;
		protected internal bool FCNGProviderInfo;
		protected internal ArrayList FSupportedAlgorithms;

		private const int ALG_CLASS_DATA_ENCRYPT = 3 << 13;
		private const int CALG_DES = 0x6601;
		private const int CALG_RC2 = 0x6602;
		private const int CALG_RC4 = 0x6801;
		private const int SB_ALGORITHM_HMAC = 29448; // what the provider asks for to test generic HMAC support
		private const string MS_KEY_STORAGE_PROVIDER = "Microsoft Software Key Storage Provider";
		private const uint NCRYPT_CIPHER_OPERATION = 1;
		private const uint NCRYPT_HASH_OPERATION = 2;
		private const uint NCRYPT_ASYMMETRIC_ENCRYPTION_OPERATION = 4;
		private const uint NCRYPT_SECRET_AGREEMENT_OPERATION = 8;
		private const uint NCRYPT_SIGNATURE_OPERATION = 16;

		public TElWin32ProviderInfo()
		{
			FProvHandle = IntPtr.Zero;
			FProviderName = "";
			FSupportedAlgorithms = new ArrayList();
		}

		/// <summary>
		/// Opens the provider (ProvType, Name) without a key container when VerifyContext is set and
		/// lists its algorithms. False when the provider is not installed.
		/// </summary>
		public bool Init(int ProvType, string Name, bool VerifyContext, bool FIPSCompliant)
		{
			IntPtr Prov = IntPtr.Zero;
			FProviderType = ProvType;
			FProviderName = Name;
			FFIPSCompliant = FIPSCompliant;
			if (SBWinCrypt.__Global.CryptAcquireContext(ref Prov, null, Name, (uint)ProvType, VerifyContext ? SBWinCrypt.__Global.CRYPT_VERIFYCONTEXT : 0) == 0)
			{
				return false;
			}
			FProvHandle = Prov;
			// PROV_ENUMALGS: ALG_ID aiAlgid, DWORD dwBitLen, DWORD dwNameLen, CHAR szName[20]
			int StructSize = 32;
			IntPtr Buf = Marshal.AllocHGlobal(StructSize);
			try
			{
				uint Flags = SBWinCrypt.__Global.CRYPT_FIRST;
				while (true)
				{
					uint Len = (uint)StructSize;
					if (SBWinCrypt.__Global.CryptGetProvParam(Prov, SBWinCrypt.__Global.PP_ENUMALGS, Buf, ref Len, Flags) == 0)
					{
						break;
					}
					Flags = SBWinCrypt.__Global.CRYPT_NEXT;
					int AlgId = Marshal.ReadInt32(Buf, 0);
					int BitLen = Marshal.ReadInt32(Buf, 4);
					int NameLen = Marshal.ReadInt32(Buf, 8);
					string AlgName = Marshal.PtrToStringAnsi(IntPtr.Add(Buf, 12), Math.Max(0, Math.Min(NameLen, 20) - 1));
					AddCryptoAPIAlgorithm(AlgId, BitLen, AlgName);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(Buf);
			}
			return FSupportedAlgorithms.Count > 0;
		}

		/// <summary>Lists the public-key algorithms of the CNG software key storage provider.</summary>
		public bool InitCNG(bool OpenProvider, bool FIPSCompliant)
		{
			IntPtr Prov = IntPtr.Zero;
			FProviderType = 0;
			FProviderName = MS_KEY_STORAGE_PROVIDER;
			FFIPSCompliant = FIPSCompliant;
			FCNGProviderInfo = true;
			if (!OpenProvider || (SBWinCrypt.__Global.NCryptOpenStorageProvider(ref Prov, MS_KEY_STORAGE_PROVIDER, 0) != 0))
			{
				return false;
			}
			IntPtr ListPtr = Marshal.AllocHGlobal(IntPtr.Size);
			try
			{
				Marshal.WriteIntPtr(ListPtr, IntPtr.Zero);
				uint Count = 0;
				if (SBWinCrypt.__Global.NCryptEnumAlgorithms(Prov, NCRYPT_ASYMMETRIC_ENCRYPTION_OPERATION | NCRYPT_SIGNATURE_OPERATION |
					NCRYPT_SECRET_AGREEMENT_OPERATION, ref Count, ListPtr, 0) == 0)
				{
					IntPtr List = Marshal.ReadIntPtr(ListPtr);
					// NCryptAlgorithmName: LPWSTR pszName, DWORD dwClass, DWORD dwAlgOperations, DWORD dwFlags
					int EntrySize = IntPtr.Size + 12;
					EntrySize = (EntrySize + IntPtr.Size - 1) / IntPtr.Size * IntPtr.Size;
					for (int i = 0; i < (int)Count; i++)
					{
						IntPtr Entry = IntPtr.Add(List, i * EntrySize);
						string AlgName = Marshal.PtrToStringUni(Marshal.ReadIntPtr(Entry));
						uint Ops = (uint)Marshal.ReadInt32(Entry, IntPtr.Size + 4);
						AddCNGAlgorithm(AlgName, Ops);
					}
					if (List != IntPtr.Zero)
					{
						SBWinCrypt.__Global.NCryptFreeBuffer(List);
					}
				}
			}
			finally
			{
				Marshal.FreeHGlobal(ListPtr);
				SBWinCrypt.__Global.NCryptFreeObject(Prov);
			}
			return FSupportedAlgorithms.Count > 0;
		}

		private TElWin32AlgorithmInfo NewInfo(int Algorithm, int Win32Algorithm, int Bits, string Name)
		{
			TElWin32AlgorithmInfo Info = new TElWin32AlgorithmInfo();
			Info.FAlgorithm = Algorithm;
			Info.FWin32Algorithm = Win32Algorithm;
			Info.FBits = Bits;
			Info.FName = Name;
			Info.FFIPSCompliant = FFIPSCompliant;
			FSupportedAlgorithms.Add(Info);
			return Info;
		}

		private void AddSymmetric(int Algorithm, int AlgId, int KeyBits, int BlockBits, string Name)
		{
			TElWin32AlgorithmInfo Info = NewInfo(Algorithm, AlgId, KeyBits, Name);
			Info.FCanEncrypt = true;
			Info.FCanGenerate = true;
			Info.FDefaultKeySize = KeyBits >> 3;
			Info.FDefaultBlockSize = BlockBits >> 3;
		}

		private void AddHash(int Algorithm, int AlgId, int Bits, string Name)
		{
			TElWin32AlgorithmInfo Info = NewInfo(Algorithm, AlgId, Bits, Name);
			Info.FCanDigest = true;
		}

		/// <summary>Maps one CALG_* entry of the provider to the library's algorithm constant(s).</summary>
		protected internal void AddCryptoAPIAlgorithm(int AlgId, int BitLen, string Name)
		{
			TElWin32AlgorithmInfo Info;
			switch (AlgId)
			{
				case CALG_DES: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_DES, AlgId, 64, 64, Name); break;
				case SBWinCrypt.__Global.CALG_3DES: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_3DES, AlgId, 192, 64, Name); break;
				case CALG_RC2: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_RC2, AlgId, BitLen > 0 ? BitLen : 128, 64, Name); break;
				case CALG_RC4:
					AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, AlgId, BitLen > 0 ? BitLen : 128, 0, Name);
					break;
				case SBWinCrypt.__Global.CALG_AES_128: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_AES128, AlgId, 128, 128, Name); break;
				case SBWinCrypt.__Global.CALG_AES_192: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_AES192, AlgId, 192, 128, Name); break;
				case SBWinCrypt.__Global.CALG_AES_256: AddSymmetric(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, AlgId, 256, 128, Name); break;
				case SBWinCrypt.__Global.CALG_MD2: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_MD2, AlgId, 128, Name); break;
				case SBWinCrypt.__Global.CALG_MD5: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, AlgId, 128, Name); break;
				case SBWinCrypt.__Global.CALG_SHA1: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, AlgId, 160, Name); break;
				case SBWinCrypt.__Global.CALG_SHA_256: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, AlgId, 256, Name); break;
				case SBWinCrypt.__Global.CALG_SHA_384: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, AlgId, 384, Name); break;
				case SBWinCrypt.__Global.CALG_SHA_512: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA512, AlgId, 512, Name); break;
				case SBWinCrypt.__Global.CALG_SSL3_SHAMD5: AddHash(SBConstants.__Global.SB_ALGORITHM_DGST_SSL3, AlgId, 288, Name); break;
				case SBWinCrypt.__Global.CALG_HMAC:
					Info = NewInfo(SB_ALGORITHM_HMAC, AlgId, BitLen, Name);
					Info.FCanDigest = true;
					break;
				case SBWinCrypt.__Global.CALG_RSA_KEYX:
					Info = NewInfo(SBConstants.__Global.SB_ALGORITHM_PK_RSA, AlgId, BitLen, Name);
					Info.FCanEncrypt = true;
					Info.FCanKex = true;
					Info.FCanGenerate = true;
					Info.FDefaultKeySize = BitLen;
					break;
				case SBWinCrypt.__Global.CALG_RSA_SIGN:
					Info = NewInfo(SBConstants.__Global.SB_ALGORITHM_PK_RSA, AlgId, BitLen, Name);
					Info.FCanSign = true;
					Info.FCanGenerate = true;
					Info.FDefaultKeySize = BitLen;
					break;
				case SBWinCrypt.__Global.CALG_DSS_SIGN:
					Info = NewInfo(SBConstants.__Global.SB_ALGORITHM_PK_DSA, AlgId, BitLen, Name);
					Info.FCanSign = true;
					Info.FCanGenerate = true;
					Info.FDefaultKeySize = BitLen;
					break;
			}
		}

		/// <summary>Maps one CNG algorithm name (RSA, DSA, ECDSA_P*, ECDH_P*) to the library's constant.</summary>
		protected internal void AddCNGAlgorithm(string Name, uint Operations)
		{
			int Alg;
			int Bits = 0;
			if (Name == "RSA") Alg = SBConstants.__Global.SB_ALGORITHM_PK_RSA;
			else if (Name == "DSA") Alg = SBConstants.__Global.SB_ALGORITHM_PK_DSA;
			else if ((Name == "ECDSA") || Name.StartsWith("ECDSA_P")) Alg = SBConstants.__Global.SB_ALGORITHM_PK_ECDSA;
			else if ((Name == "ECDH") || Name.StartsWith("ECDH_P")) Alg = SBConstants.__Global.SB_ALGORITHM_PK_ECDH;
			else return;
			if (Name.Length > 7 && Name.Contains("_P")) int.TryParse(Name.Substring(Name.IndexOf("_P") + 2), out Bits);
			TElWin32AlgorithmInfo Info = NewInfo(Alg, 0, Bits, Name);
			Info.FCanGenerate = true;
			Info.FCanSign = (Operations & NCRYPT_SIGNATURE_OPERATION) != 0;
			Info.FCanEncrypt = (Operations & NCRYPT_ASYMMETRIC_ENCRYPTION_OPERATION) != 0;
			Info.FCanKex = (Operations & (NCRYPT_SECRET_AGREEMENT_OPERATION | NCRYPT_ASYMMETRIC_ENCRYPTION_OPERATION)) != 0;
			Info.FDefaultKeySize = Bits;
		}

		private static bool ModeSupported(TElWin32AlgorithmInfo Info, int Mode)
		{
			if (!SBConstants.__Global.IsSymmetricKeyAlgorithm(Info.FAlgorithm) || (Info.FDefaultBlockSize == 0))
			{
				return true;
			}
			// CryptoAPI keys run ECB, CBC and CFB (8-bit feedback).
			return (Mode == SBCryptoProv.__Global.SB_SYMENC_MODE_DEFAULT) || (Mode == SBCryptoProv.__Global.SB_SYMENC_MODE_BLOCK) ||
				(Mode == SBCryptoProv.__Global.SB_SYMENC_MODE_CBC) || (Mode == SBCryptoProv.__Global.SB_SYMENC_MODE_CFB8) ||
				(Mode == SBCryptoProv.__Global.SB_SYMENC_MODE_ECB);
		}

		private static bool OperationSupported(TElWin32AlgorithmInfo Info, int Operation)
		{
			switch (Operation)
			{
				case SBCryptoProv.__Global.SB_OPTYPE_NONE:
				case SBCryptoProv.__Global.SB_OPTYPE_KEY_CREATE:
				case SBCryptoProv.__Global.SB_OPTYPE_KEYCONTAINER_CREATE:
					return true;
				case SBCryptoProv.__Global.SB_OPTYPE_ENCRYPT:
				case SBCryptoProv.__Global.SB_OPTYPE_DECRYPT:
					return Info.FCanEncrypt;
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN:
				case SBCryptoProv.__Global.SB_OPTYPE_SIGN_DETACHED:
				case SBCryptoProv.__Global.SB_OPTYPE_VERIFY:
				case SBCryptoProv.__Global.SB_OPTYPE_VERIFY_DETACHED:
					return Info.FCanSign;
				case SBCryptoProv.__Global.SB_OPTYPE_HASH:
					return Info.FCanDigest;
				case SBCryptoProv.__Global.SB_OPTYPE_KEY_GENERATE:
					return Info.FCanGenerate;
				case SBCryptoProv.__Global.SB_OPTYPE_KEY_DECRYPT:
					return Info.FCanKex;
				default:
					return false;
			}
		}

		/// <summary>
		/// The first entry of Algorithm that runs Mode and Operation (and is FIPS compliant when
		/// FIPSMode is on); KeyBits, when not 0, must match a symmetric entry's key size.
		/// </summary>
		public TElWin32AlgorithmInfo GetAlgorithmInfo(int Algorithm, int Mode, int Operation, bool FIPSMode, int KeyBits)
		{
			for (int i = 0; i < FSupportedAlgorithms.Count; i++)
			{
				TElWin32AlgorithmInfo Info = FSupportedAlgorithms[i] as TElWin32AlgorithmInfo;
				if (Info.FAlgorithm != Algorithm) continue;
				if (FIPSMode && !Info.FFIPSCompliant) continue;
				if (!ModeSupported(Info, Mode) || !OperationSupported(Info, Operation)) continue;
				if ((KeyBits != 0) && SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && (Info.FBits != 0) &&
					(Info.FAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_RC2) && (Info.FAlgorithm != SBConstants.__Global.SB_ALGORITHM_CNT_RC4) &&
					(Info.FBits != KeyBits))
				{
					continue;
				}
				return Info;
			}
			return null;
		}

		public bool IsAlgorithmSupported(int Algorithm, int Mode, int Operation, bool FIPSMode)
		{
			return GetAlgorithmInfo(Algorithm, Mode, Operation, FIPSMode, 0) != null;
		}

		/// <summary>Releases the CryptoAPI provider handle.</summary>
		protected internal void SecurityCriticalDispose()
		{
			if (FProvHandle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptReleaseContext(FProvHandle, 0);
				FProvHandle = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			SecurityCriticalDispose();
		}
	}
}
