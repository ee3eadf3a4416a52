/*
 * Holds the settings, the shared provider instance and the low-level helpers for a crypto provider
 * that works through the Windows CryptoAPI and CNG (NCrypt/BCrypt) functions.
 * TElWin32CryptoProviderOptions holds the switches for which providers and features to use.
 * Win32CryptoProvider creates one process-wide TElWin32CryptoProvider the first time it is asked
 * for. The static helpers clone CNG provider and key handles, strip leading zero bytes from
 * big-number parameters and build the unmanaged OAEP padding structure.
 * TElCNGCryptoProviderHandleManager keeps a reference-counted list of opened CNG storage-provider
 * handles, so each open through it should later be matched by FreeCNGStorageProvider.
 */
using System;
using System.Runtime.InteropServices;
using SBCustomCertStorage;
using SBCryptoProv;
using SBRDN;
using SBX509;
using SBASN1Tree;
using SBConstants;
using SBASN1;
using SBUtils;
using System.Numerics;

namespace SBCryptoProvWin32
{        
	using SBConstants;
	using SBCryptoProv;
	using SBStrUtils;
	using SBUtils;
	using SBWinCrypt;

	/// <summary>
	/// Settings object for the Win32 provider. Each flag is a plain field behind a same-named
	/// property, so changes take effect wherever the fields are read next, with no validation or
	/// notification.
	/// </summary>
	public class TElWin32CryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		/// <summary>
		/// Every boolean field below gets its default in Init and is copied across in Assign, so a
		/// new flag has to be added in both places or clones will silently lose it.
		/// </summary>
		protected internal bool FUseForPublicKeyOperations;
		protected internal bool FUseForSymmetricKeyOperations;
		protected internal bool FUseForHashingOperations;
		protected internal bool FUseForNonPrivateOperations;
		protected internal bool FThreadSafe;
		protected internal bool FUseBaseCSP;
		protected internal bool FUseStrongCSP;
		protected internal bool FUseEnhancedCSP;
		protected internal bool FUseAESCSP;
		protected internal bool FUseDSSCSP;
		protected internal bool FUseBaseDSSDHCSP;
		protected internal bool FUseEnhancedDSSDHCSP;
		protected internal bool FUseRSASchannelCSP;
		protected internal bool FUseRSASignatureCSP;
		protected internal bool FUseECDSASigCSP;
		protected internal bool FUseECNRASigCSP;
		protected internal bool FUseECDSAFullCSP;
		protected internal bool FUseECNRAFullCSP;
		protected internal bool FUseDHSchannelCSP;
		protected internal bool FUseCPGOST;
		protected internal bool FUseCNGProvider;
		protected internal bool FFIPSMode;
		protected internal bool FCacheKeyContexts;
		protected internal bool FStorePublicKeysInMemoryContainers;
		protected internal bool FForceEnhancedCSPForLongKeys;
		protected internal bool FAutoSelectEnhancedCSP;
		protected internal bool FTryAlternativeKeySpecOnFailure;
		protected internal bool FGenerateExportablePrivateKeys;
		protected internal bool FUseLocalMachineAccount;
		protected internal bool FUseSystemOAEPAndPSS;
		protected internal bool FUseExtraSizeChecks;
		/// <summary>
		/// Sets the defaults after the base defaults. Public-key operations are on, while
		/// symmetric, hashing and non-private operations are off. Most classic CSP families are on,
		/// the EC signature CSPs are off, and CNG and system OAEP/PSS are on.
		/// </summary>
		protected internal override void Init()
		{
			base.Init();
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = false;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = false;
			FThreadSafe = false;
			FUseBaseCSP = true;
			FUseStrongCSP = true;
			FUseEnhancedCSP = true;
			FUseAESCSP = true;
			FUseDSSCSP = true;
			FUseBaseDSSDHCSP = true;
			FUseEnhancedDSSDHCSP = true;
			FUseRSASchannelCSP = true;
			FUseRSASignatureCSP = false;
			FUseECDSASigCSP = false;
			FUseECNRASigCSP = false;
			FUseECDSAFullCSP = false;
			FUseECNRAFullCSP = false;
			FUseDHSchannelCSP = true;
			FUseCPGOST = true;
			FFIPSMode = false;
			FCacheKeyContexts = false;
			FStorePublicKeysInMemoryContainers = true;
			FForceEnhancedCSPForLongKeys = false;
			FAutoSelectEnhancedCSP = true;
			FTryAlternativeKeySpecOnFailure = true;
			FGenerateExportablePrivateKeys = false;
			FUseLocalMachineAccount = false;
			FUseCNGProvider = true;
			FUseSystemOAEPAndPSS = true;
			FUseExtraSizeChecks = false;
		}

		/// <summary>
		/// Copies the base settings first. The Win32-specific flags are copied only when the source
		/// is also a TElWin32CryptoProviderOptions; for any other options type they keep their
		/// current values.
		/// </summary>
		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElWin32CryptoProviderOptions)
			{
				FUseForPublicKeyOperations = (Options as TElWin32CryptoProviderOptions).FUseForPublicKeyOperations;
				FUseForSymmetricKeyOperations = (Options as TElWin32CryptoProviderOptions).FUseForSymmetricKeyOperations;
				FUseForHashingOperations = (Options as TElWin32CryptoProviderOptions).FUseForHashingOperations;
				FUseForNonPrivateOperations = (Options as TElWin32CryptoProviderOptions).FUseForNonPrivateOperations;
				FThreadSafe = (Options as TElWin32CryptoProviderOptions).FThreadSafe;
				FUseBaseCSP = (Options as TElWin32CryptoProviderOptions).FUseBaseCSP;
				FUseStrongCSP = (Options as TElWin32CryptoProviderOptions).FUseStrongCSP;
				FUseEnhancedCSP = (Options as TElWin32CryptoProviderOptions).FUseEnhancedCSP;
				FUseAESCSP = (Options as TElWin32CryptoProviderOptions).FUseAESCSP;
				FUseDSSCSP = (Options as TElWin32CryptoProviderOptions).FUseDSSCSP;
				FUseBaseDSSDHCSP = (Options as TElWin32CryptoProviderOptions).FUseBaseDSSDHCSP;
				FUseEnhancedDSSDHCSP = (Options as TElWin32CryptoProviderOptions).FUseEnhancedDSSDHCSP;
				FUseRSASchannelCSP = (Options as TElWin32CryptoProviderOptions).FUseRSASchannelCSP;
				FUseRSASignatureCSP = (Options as TElWin32CryptoProviderOptions).FUseRSASignatureCSP;
				FUseECDSASigCSP = (Options as TElWin32CryptoProviderOptions).FUseECDSASigCSP;
				FUseECNRASigCSP = (Options as TElWin32CryptoProviderOptions).FUseECNRASigCSP;
				FUseECDSAFullCSP = (Options as TElWin32CryptoProviderOptions).FUseECDSAFullCSP;
				FUseECNRAFullCSP = (Options as TElWin32CryptoProviderOptions).FUseECNRAFullCSP;
				FUseDHSchannelCSP = (Options as TElWin32CryptoProviderOptions).FUseDHSchannelCSP;
				FUseCPGOST = (Options as TElWin32CryptoProviderOptions).FUseCPGOST;
				FFIPSMode = (Options as TElWin32CryptoProviderOptions).FFIPSMode;
				FCacheKeyContexts = (Options as TElWin32CryptoProviderOptions).FCacheKeyContexts;
				FStorePublicKeysInMemoryContainers = (Options as TElWin32CryptoProviderOptions).FStorePublicKeysInMemoryContainers;
				FForceEnhancedCSPForLongKeys = (Options as TElWin32CryptoProviderOptions).FForceEnhancedCSPForLongKeys;
				FAutoSelectEnhancedCSP = (Options as TElWin32CryptoProviderOptions).FAutoSelectEnhancedCSP;
				FTryAlternativeKeySpecOnFailure = (Options as TElWin32CryptoProviderOptions).FTryAlternativeKeySpecOnFailure;
				FGenerateExportablePrivateKeys = (Options as TElWin32CryptoProviderOptions).FGenerateExportablePrivateKeys;
				FUseLocalMachineAccount = (Options as TElWin32CryptoProviderOptions).FUseLocalMachineAccount;
				FUseCNGProvider = (Options as TElWin32CryptoProviderOptions).FUseCNGProvider;
				// These last two are read through the public properties rather than the fields,
				// which gives the same values because the getters just return the fields.
				FUseSystemOAEPAndPSS = (Options as TElWin32CryptoProviderOptions).UseSystemOAEPAndPSS;
				FUseExtraSizeChecks = (Options as TElWin32CryptoProviderOptions).UseExtraSizeChecks;
			}
		}
		
		/// <summary>
		/// Empty body: the defaults come from Init, not from here.
		/// </summary>
		public TElWin32CryptoProviderOptions()
		{
		}

		/// <summary>
		/// Each property below is a direct get/set over its field, with no side effects.
		/// </summary>
		public bool UseForPublicKeyOperations
		{
			get
			{
				return FUseForPublicKeyOperations;
			}

			set => FUseForPublicKeyOperations = value;
		}

		public bool UseForSymmetricKeyOperations
		{
			get
			{
				return FUseForSymmetricKeyOperations;
			}

			set => FUseForSymmetricKeyOperations = value;
		}

		public bool UseForHashingOperations
		{
			get
			{
				return FUseForHashingOperations;
			}

			set => FUseForHashingOperations = value;
		}

		public bool UseForNonPrivateOperations
		{
			get
			{
				return FUseForNonPrivateOperations;
			}

			set => FUseForNonPrivateOperations = value;
		}

		public bool ThreadSafe
		{
			get
			{
				return FThreadSafe;
			}

			set => FThreadSafe = value;
		}

		public bool UseBaseCSP
		{
			get
			{
				return FUseBaseCSP;
			}

			set => FUseBaseCSP = value;
		}

		public bool UseStrongCSP
		{
			get
			{
				return FUseStrongCSP;
			}

			set => FUseStrongCSP = value;
		}

		public bool UseEnhancedCSP
		{
			get
			{
				return FUseEnhancedCSP;
			}

			set => FUseEnhancedCSP = value;
		}

		public bool UseAESCSP
		{
			get
			{
				return FUseAESCSP;
			}

			set => FUseAESCSP = value;
		}

		public bool UseDSSCSP
		{
			get
			{
				return FUseDSSCSP;
			}

			set => FUseDSSCSP = value;
		}

		public bool UseBaseDSSDHCSP
		{
			get
			{
				return FUseBaseDSSDHCSP;
			}

			set => FUseBaseDSSDHCSP = value;
		}

		public bool UseEnhancedDSSDHCSP
		{
			get
			{
				return FUseEnhancedDSSDHCSP;
			}

			set => FUseEnhancedDSSDHCSP = value;
		}

		public bool UseRSASchannelCSP
		{
			get
			{
				return FUseRSASchannelCSP;
			}

			set => FUseRSASchannelCSP = value;
		}

		public bool UseRSASignatureCSP
		{
			get
			{
				return FUseRSASignatureCSP;
			}

			set => FUseRSASignatureCSP = value;
		}

		public bool UseECDSASigCSP
		{
			get
			{
				return FUseECDSASigCSP;
			}

			set => FUseECDSASigCSP = value;
		}

		public bool UseECNRASigCSP
		{
			get
			{
				return FUseECNRASigCSP;
			}

			set => FUseECNRASigCSP = value;
		}

		public bool UseECDSAFullCSP
		{
			get
			{
				return FUseECDSAFullCSP;
			}

			set => FUseECDSAFullCSP = value;
		}

		public bool UseECNRAFullCSP
		{
			get
			{
				return FUseECNRAFullCSP;
			}

			set => FUseECNRAFullCSP = value;
		}

		public bool UseDHSchannelCSP
		{
			get
			{
				return FUseDHSchannelCSP;
			}

			set => FUseDHSchannelCSP = value;
		}

		public bool UseCPGOST
		{
			get
			{
				return FUseCPGOST;
			}

			set => FUseCPGOST = value;
		}

		public bool UseCNGProvider
		{
			get
			{
				return FUseCNGProvider;
			}

			set => FUseCNGProvider = value;
		}

		/// <summary>
		/// Only stores the flag here; nothing in this class enforces it.
		/// </summary>
		public bool FIPSMode
		{
			get
			{
				return FFIPSMode;
			}

			set => FFIPSMode = value;
		}

		public bool CacheKeyContexts
		{
			get
			{
				return FCacheKeyContexts;
			}

			set => FCacheKeyContexts = value;
		}

		public bool StorePublicKeysInMemoryContainers
		{
			get
			{
				return FStorePublicKeysInMemoryContainers;
			}

			set => FStorePublicKeysInMemoryContainers = value;
		}

		public bool ForceEnhancedCSPForLongKeys
		{
			get
			{
				return FForceEnhancedCSPForLongKeys;
			}

			set => FForceEnhancedCSPForLongKeys = value;
		}

		public bool AutoSelectEnhancedCSP
		{
			get
			{
				return FAutoSelectEnhancedCSP;
			}

			set => FAutoSelectEnhancedCSP = value;
		}

		public bool TryAlternativeKeySpecOnFailure
		{
			get
			{
				return FTryAlternativeKeySpecOnFailure;
			}

			set => FTryAlternativeKeySpecOnFailure = value;
		}

		public bool GenerateExportablePrivateKeys
		{
			get
			{
				return FGenerateExportablePrivateKeys;
			}

			set => FGenerateExportablePrivateKeys = value;
		}

		public bool UseLocalMachineAccount
		{
			get
			{
				return FUseLocalMachineAccount;
			}

			set => FUseLocalMachineAccount = value;
		}

		public bool UseSystemOAEPAndPSS
		{
			get
			{
				return FUseSystemOAEPAndPSS;
			}

			set => FUseSystemOAEPAndPSS = value;
		}

		public bool UseExtraSizeChecks
		{
			get
			{
				return FUseExtraSizeChecks;
			}

			set => FUseExtraSizeChecks = value;
		}
	}
	public partial class __Global
	{
		internal static SBCryptoProv.TElCustomCryptoProvider G_Win32CryptoProv = null;
		/// <summary>
		/// Lazily creates the shared provider with double-checked locking. The first null test
		/// skips the global lock once the instance exists. The second test, made under the lock,
		/// stops two threads from both constructing one. The new instance is handed to
		/// RegisterGlobalObject along with the number 110.
		/// </summary>
		public static SBCryptoProv.TElCustomCryptoProvider Win32CryptoProvider()
		{
			if (G_Win32CryptoProv == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_Win32CryptoProv == null)
					{
						G_Win32CryptoProv = new TElWin32CryptoProvider();
						SBUtils.__Global.RegisterGlobalObject(G_Win32CryptoProv, 110, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			SBCryptoProv.TElCustomCryptoProvider result = G_Win32CryptoProv;
			return result;
		}

		/// <summary>
		/// Same lazy creation, but it passes OptionsTemplate to the constructor. If the shared
		/// provider already exists, the template is ignored and the existing instance is returned
		/// unchanged.
		/// </summary>
		public static SBCryptoProv.TElCustomCryptoProvider Win32CryptoProvider(TElWin32CryptoProviderOptions OptionsTemplate)
		{
			if (G_Win32CryptoProv == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// Checked again under the lock because another thread may have created the
					// instance between the outer test and acquiring the lock.
					if (G_Win32CryptoProv == null)
					{
						G_Win32CryptoProv = new TElWin32CryptoProvider(OptionsTemplate);
						SBUtils.__Global.RegisterGlobalObject(G_Win32CryptoProv, 110, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			SBCryptoProv.TElCustomCryptoProvider result = G_Win32CryptoProv;
			return result;
		}
		public __Global()
		{

		}

		/// <summary>
		/// Module-level aliases for the context-type and operation enum members, so callers can use
		/// the short names directly.
		/// </summary>
		public const TSBWin32CryptoContextType cctUndefined = TSBWin32CryptoContextType.cctUndefined;
		public const TSBWin32CryptoContextType cctSymCrypto = TSBWin32CryptoContextType.cctSymCrypto;
		public const TSBWin32CryptoContextType cctPKICrypto = TSBWin32CryptoContextType.cctPKICrypto;
		public const TSBWin32CryptoContextType cctHash = TSBWin32CryptoContextType.cctHash;
		public const TSBWin32CryptoContextOperation ccoUndefined = TSBWin32CryptoContextOperation.ccoUndefined;
		public const TSBWin32CryptoContextOperation ccoEncrypt = TSBWin32CryptoContextOperation.ccoEncrypt;
		public const TSBWin32CryptoContextOperation ccoDecrypt = TSBWin32CryptoContextOperation.ccoDecrypt;
		public const TSBWin32CryptoContextOperation ccoSign = TSBWin32CryptoContextOperation.ccoSign;
		public const TSBWin32CryptoContextOperation ccoVerify = TSBWin32CryptoContextOperation.ccoVerify;
		public const TSBWin32CryptoContextOperation ccoSignDetached = TSBWin32CryptoContextOperation.ccoSignDetached;
		public const TSBWin32CryptoContextOperation ccoVerifyDetached = TSBWin32CryptoContextOperation.ccoVerifyDetached;
		public const TSBWin32CryptoContextOperation ccoHash = TSBWin32CryptoContextOperation.ccoHash;
		internal const int ERROR_CANCELLED = 1223;
		internal const String SWin32Error = "Win32 error: {0}";
		internal const String SFailedToAcquireProviderContext = "Failed to acquire provider context. Provider type: {0}, name: {1}.";
		internal const String SSigningFailedInfo = "Signing failed: {0}";
		internal const String SFailedToImportSymmetricKey = "Failed to import symmetric key material";
		internal const String SFailedToAcquireKeyContext = "Failed to acquire key context";
		internal const String SBadKeyProvInfo = "Bad key provider info";
		internal const String SFailedToCloneCNGKey = "Failed to clone CNG key handle";
		internal const String SProviderRequiresElevatedPermissions = "TElWin32CryptoProvider requires elevated permissions";
		/// <summary>
		/// Fixed four-byte values kept exactly as declared; code that writes or compares them
		/// depends on this byte order.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst CALG_RSA_KEYX_ID = new byte[] { (byte)0, (byte)164, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_DES_ID = new byte[] { (byte)1, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_3DES_ID = new byte[] { (byte)3, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_RC2_ID = new byte[] { (byte)2, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_RC4_ID = new byte[] { (byte)1, (byte)104, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_AES_128_ID = new byte[] { (byte)14, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_AES_192_ID = new byte[] { (byte)15, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_AES_256_ID = new byte[] { (byte)16, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst CALG_AES_ID = new byte[] { (byte)17, (byte)102, (byte)0, (byte)0 };
		internal static readonly SBConstants.TByteArrayConst BLOB_ID_AND_RESERVED = new byte[] { (byte)1, (byte)2, (byte)0, (byte)0 };
		/// <summary>
		/// Scheme names and a key-format name stored as byte-array constants, for comparison with
		/// algorithm and key property values.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS1 = "pkcs#1";
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS5 = "pkcs#5";
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_OAEP = "oaep";
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PSS = "pss";
		internal static readonly SBConstants.TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = "pkcs#1";
		internal const int PP_CLIENT_HWND = 1;
		/// <summary>
		/// Default key container name used when no other container is given.
		/// </summary>
		internal const String SB_DEF_KEY_CONTAINER = "_5D84F7E9_CB41_448C_8EBC_3745E989BB00";
		/// <summary>
		/// Property names passed to NCryptGetProperty by the duplication helpers below.
		/// </summary>
		internal const String NCRYPT_PROVIDER_HANDLE_PROPERTY = "Provider Handle";
		internal const String NCRYPT_NAME_PROPERTY = "Name";
		internal const String NCRYPT_LENGTH_PROPERTY = "Length";
		internal static readonly uint KP_IV = 1;
		internal static readonly uint KP_MODE = 4;
		internal static readonly uint KP_MODE_BITS = 5;
		/// <summary>
		/// Capability bits are distinct powers of two, so they can be combined with OR, for example
		/// 2 | 4 = 6 for encrypt plus sign.
		/// </summary>
		internal const int SB_ALGCAP_GENERATE = 1;
		internal const int SB_ALGCAP_ENCRYPT = 2;
		internal const int SB_ALGCAP_SIGN = 4;
		internal const int SB_ALGCAP_DIGEST = 8;
		internal const int SB_ALGCAP_KEX = 16;
		/// <summary>
		/// Static but not const, so this limit can be changed at run time.
		/// </summary>
		internal static int SB_MAX_OPRESULT_SIZE = 16384;
		internal static TElCNGCryptoProviderHandleManager G_CNGCryptoProviderHandleManager = null;

		/// <summary>
		/// Returns the shared handle manager, creating it on first call. Unlike
		/// Win32CryptoProvider, this creation takes no lock.
		/// </summary>
		internal static TElCNGCryptoProviderHandleManager CNGCryptoProviderHandleManager()
		{
			if (G_CNGCryptoProviderHandleManager == null)
			{
				G_CNGCryptoProviderHandleManager = new TElCNGCryptoProviderHandleManager();
			}
			TElCNGCryptoProviderHandleManager result = G_CNGCryptoProviderHandleManager;
			return result;
		}

		/// <summary>
		/// True only for the three algorithm identifiers listed; any other value gives false.
		/// </summary>
		internal static bool IsECAlgorithm(int Value)
		{
			bool result = (Value == 29701) || (Value == 29702) || (Value == 29705);
			return result;
		}

		/// <summary>
		/// Opens a second, independent provider handle for the same CNG storage provider. It first
		/// asks NCryptGetProperty for the length of the provider's Name property by passing a null
		/// buffer, then allocates a buffer of that size and pins it so the native call can write
		/// into it.
		/// </summary>
		internal static IntPtr DuplicateCNGProviderContext(IntPtr Prov)
		{
			uint resLen = 0;
			SBWinCrypt.__Global.NCryptGetProperty(Prov, NCRYPT_NAME_PROPERTY, System.IntPtr.Zero, 0 , ref resLen, 0);
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, (int)(resLen));

			var gch = GCHandle.Alloc(buf, GCHandleType.Pinned);
			try
			{
				IntPtr pt = Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0);
				uint resCode = SBWinCrypt.__Global.NCryptGetProperty(Prov, NCRYPT_NAME_PROPERTY, pt, resLen, ref resLen, 0);
				// If the property read fails, Zero is returned. Pinning is still released by the
				// finally block.
				if (resCode != 0)
				{
					return IntPtr.Zero;
				}

				// The Name property is read as a null-terminated UTF-16 string from the pinned
				// buffer.
				string name = Marshal.PtrToStringUni(pt);

				IntPtr h = IntPtr.Zero;
				// The provider is reopened through the handle manager so the new handle is tracked
				// and counted. The manager's return code is ignored, so h stays Zero if the open
				// fails.
				CNGCryptoProviderHandleManager().OpenCNGStorageProvider(ref h, name, 0);
				return h;
			}
			finally
			{
				gch.Free();
			}
		}

		/// <summary>
		/// Clones a CNG key handle in two steps. It first reads the key's owning provider handle,
		/// then reads the key's name and reopens that key by name on that provider. Each property
		/// is read by the same pattern: query its size with a null buffer, then fill a pinned
		/// buffer. Zero is returned if either read fails.
		/// </summary>
		internal static IntPtr DuplicateCNGKeyHandle(IntPtr Handle)
		{
			uint resLen = 0 ;
			SBWinCrypt.__Global.NCryptGetProperty(Handle, NCRYPT_PROVIDER_HANDLE_PROPERTY, System.IntPtr.Zero, 0 , ref resLen, 0);
			byte[] buf = null;
			IntPtr prov;		
			SBUtils.__Global.SetLength(ref buf, (int)resLen);
			var gch = GCHandle.Alloc(buf, GCHandleType.Pinned);
			try
			{
				IntPtr pt = Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0);
				uint resCode = SBWinCrypt.__Global.NCryptGetProperty(Handle, NCRYPT_PROVIDER_HANDLE_PROPERTY, pt, resLen, ref resLen, 0);
				if (resCode != 0)
				{
					return IntPtr.Zero;
				}

				// The provider-handle property arrives as raw bytes, so IntPtrFromBuffer rebuilds
				// the handle value from the first resLen bytes.
				prov = IntPtrFromBuffer(buf, 0, (int)resLen);
			}
			finally
			{
				gch.Free();
			}

			// resLen is reset and buf is resized for the second property read; the earlier pin was
			// freed above, so the array is pinned again.
			resLen = 0;
			SBWinCrypt.__Global.NCryptGetProperty(Handle, NCRYPT_NAME_PROPERTY, System.IntPtr.Zero, 0 , ref resLen, 0);

			SBUtils.__Global.SetLength(ref buf, (int)resLen);

			gch = GCHandle.Alloc(buf, GCHandleType.Pinned);
			try
			{
				IntPtr pt = Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0);
				uint resCode = SBWinCrypt.__Global.NCryptGetProperty(Handle, NCRYPT_NAME_PROPERTY, pt, resLen, ref resLen, 0);
				if (resCode != 0)
				{
					return IntPtr.Zero;
				}

				string name = Marshal.PtrToStringUni(pt);

				IntPtr h = IntPtr.Zero;
				// The result of NCryptOpenKey is not checked, so h stays Zero if the key cannot be
				// opened. The provider handle is used as read and is not registered with the
				// handle manager.
				SBWinCrypt.__Global.NCryptOpenKey(prov, ref h, name, 0, 0);
				return h;
			}
			finally
			{
				gch.Free();
			}
		}

		/// <summary>
		/// Strips leading zero bytes from a big-endian integer parameter. For example, {0,0,5,7}
		/// becomes {5,7}. An empty or all-zero input would trim to nothing, so it is replaced by
		/// the single byte {0} instead, and the result is never empty.
		/// </summary>
		internal static byte[] TrimParam(byte[] Par)
		{
			int i = 0;
			while ((i < SBUtils.__Global.Length(Par)) && (Par[i] == 0))
			{
				i++;
			}

			byte[] res = SBStrUtils.__Global.Copy(Par, i, SBUtils.__Global.Length(Par) - i);

			if (SBUtils.__Global.Length(res) == 0)
			{
				SBUtils.__Global.SetLength(ref res, 1);
				res[0] = 0;
			}

			return res;
		}

		/// <summary>
		/// Fills a BCRYPT_OAEP_PADDING_INFO from the context's key and hash settings, then copies
		/// it into newly allocated unmanaged memory returned in Struct. The caller must call
		/// ReleaseOAEPPadInfo with PadInfoLabelPin once the native call is done.
		/// </summary>
		internal static void PrepareOAEPPadInfo(TElWin32CryptoContext Ctx, ref SBWinCrypt.BCRYPT_OAEP_PADDING_INFO PadInfo, ref byte[] StrLabel, ref IntPtr Struct,
			ref GCHandle PadInfoLabelPin)
		{
			PadInfo = new BCRYPT_OAEP_PADDING_INFO();
			// The label comes from the key's STRLABEL property and defaults to an empty array, in
			// which case pbLabel and cbLabel keep their zero defaults.
			StrLabel = Ctx.FKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_STRLABEL, SBUtils.__Global.EmptyArray());
			if (SBUtils.__Global.Length(StrLabel) > 0)
			{
				// cbLabel counts only the label bytes, but the buffer gets one extra zero byte.
				// For example, a 5-byte label gives cbLabel 5 and a 6-byte buffer.
				PadInfo.cbLabel = (uint)SBUtils.__Global.Length(StrLabel);
				SBUtils.__Global.SetLength(ref StrLabel, (int)(PadInfo.cbLabel + 1));
				StrLabel[PadInfo.cbLabel] = (byte)0;
				// The label array is pinned so pbLabel stays valid while native code reads it.
				// Without the pin the garbage collector could move the array.
				PadInfoLabelPin = GCHandle.Alloc(StrLabel, GCHandleType.Pinned);
				PadInfo.pbLabel = Marshal.UnsafeAddrOfPinnedArrayElement(StrLabel, 0);
			}

			// Maps the context's hash identifier to the CNG hash name string shown in each case.
			// An identifier not listed leaves pszAlgId at its default zero pointer.
			switch (Ctx.FHashAlgorithm)
			{
			case 28929: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("SHA1");
				break;
			case 28932: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("SHA256");
				break;
			case 28933: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("SHA384");
				break;
			case 28934: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("SHA512");
				break;
			case 28931: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("MD2");
				break;
			case 28930: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("MD5");
				break;
			case 28940: 
				PadInfo.pszAlgId = Marshal.StringToCoTaskMemUni("GOST R 34.11-94");
				break;
			}
			// StructureToPtr copies the struct, so changes made to PadInfo after this line do not
			// reach the unmanaged copy that native calls read.
			Struct = Marshal.AllocHGlobal(Marshal.SizeOf(PadInfo));
			Marshal.StructureToPtr(PadInfo, Struct, false);
		}

		/// <summary>
		/// Frees only the label pin, and only if one was taken. When the label was empty there is
		/// no pin, and the IsAllocated test skips it.
		/// </summary>
		internal static void ReleaseOAEPPadInfo(ref GCHandle Pin)
		{
			if (Pin.IsAllocated)
			{
				Pin.Free();
			}
		}

	}
	/// <summary>
	/// Tracks CNG storage-provider handles opened through it, each in a
	/// TElCNGCryptoProviderHandleInfo with a reference count. All list access happens under the FCS
	/// write lock.
	/// </summary>
	public class TElCNGCryptoProviderHandleManager : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FList;
		
		protected SBSharedResource.TElSharedResource FCS;
		
		public TElCNGCryptoProviderHandleManager() : base()
		{
			FList = new SBLists.ArrayList();
			FCS = new SBSharedResource.TElSharedResource();
		}
		
		/// <summary>
		/// Empties and releases the list and the lock object, then runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			FList.Clear();
			object obj = FList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FList = (SBLists.ArrayList)obj;
			obj = FCS;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCS = (SBSharedResource.TElSharedResource)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Opens a CNG storage provider by name. Only when the native call returns 0 is the handle
		/// written to phProvider and recorded in the list. On failure phProvider is left untouched
		/// and the native error code is returned.
		/// </summary>
		public uint OpenCNGStorageProvider(ref IntPtr phProvider, string pszProviderName, uint dwFlags)
		{
			IntPtr h = IntPtr.Zero;
			uint ret = SBWinCrypt.__Global.NCryptOpenStorageProvider(ref h, pszProviderName, dwFlags);
			if (ret == 0)
			{
				phProvider = h;
				TElCNGCryptoProviderHandleInfo info = new TElCNGCryptoProviderHandleInfo(h);

				// The list is changed only while holding the write side of FCS, so concurrent
				// opens and frees cannot corrupt it.
				FCS.WaitToWrite();
				try
				{
					FList.Add(info);
				}
				finally
				{
					FCS.Done();
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Same as the string overload, but the provider name is passed as a raw pointer.
		/// </summary>
		public uint OpenCNGStorageProvider(ref IntPtr phProvider, IntPtr pszProviderName, uint dwFlags)
		{
			IntPtr h = IntPtr.Zero;
			uint ret = SBWinCrypt.__Global.NCryptOpenStorageProvider(ref h, pszProviderName, dwFlags);
			if (ret == 0)
			{
				phProvider = h;
				TElCNGCryptoProviderHandleInfo info = new TElCNGCryptoProviderHandleInfo(h);

				FCS.WaitToWrite();
				try
				{
					FList.Add(info);
				}
				finally
				{
					FCS.Done();
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Decrements the count of the first entry whose handle matches. When the count reaches
		/// zero, it closes the handle with NCryptFreeObject and removes the entry. A handle that is
		/// not in the list is ignored.
		/// </summary>
		public void FreeCNGStorageProvider(IntPtr hProvider)
		{
			FCS.WaitToWrite();
			
			try
			{
				for (int i = 0, _end_ = FList.Count - 1; i <= _end_; i++)
				{
					if ((FList[i] as TElCNGCryptoProviderHandleInfo).FHandle == hProvider)
					{
						(FList[i] as TElCNGCryptoProviderHandleInfo).FRefCount--;
						if ((FList[i] as TElCNGCryptoProviderHandleInfo).FRefCount == 0)
						{
							SBWinCrypt.__Global.NCryptFreeObject((FList[i] as TElCNGCryptoProviderHandleInfo).FHandle);
							FList.RemoveAt(i);
						}
						// Breaking right after the first match also means RemoveAt never shifts
						// entries under a loop that is still running.
						break;
					}
				}
			}
			finally
			{
				FCS.Done();
			}
		}
		
		/// <summary>
		/// Increments the count of the first matching entry so that one more FreeCNGStorageProvider
		/// call is needed before the handle is closed. Unknown handles are ignored.
		/// </summary>
		public void CNGStorageProviderAddRef(IntPtr hProvider)
		{
			FCS.WaitToWrite();
			
			try
			{
				for (int i = 0, _end_ = FList.Count - 1; i <= _end_; i++)
				{
					if ((FList[i] as TElCNGCryptoProviderHandleInfo).FHandle == hProvider)
					{
						(FList[i] as TElCNGCryptoProviderHandleInfo).FRefCount++;
						break;
					}
				}
			}
			finally
			{
				FCS.Done();
			}
		}
	}
}
