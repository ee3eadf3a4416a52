using System;
using SBCryptoProv;
using SBKMIPCommon;
using SBTypes;
using K = SBKMIPConstants.__Global;
using CP = SBCryptoProv.__Global;
using U = SBCryptoProvUtils.__Global;

namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Result Status of a KMIP batch item as the session's completion handlers name it.
	/// </summary>
	public enum TSBKMIPResult
	{
		rsOperationSuccess = K.SB_KMIP_RESULT_STATUS_SUCCESS,
		rsOperationFailed = K.SB_KMIP_RESULT_STATUS_FAILED,
		rsOperationPending = K.SB_KMIP_RESULT_STATUS_PENDING,
		rsOperationUndone = K.SB_KMIP_RESULT_STATUS_UNDONE
	}

	/// <summary>
	/// Result Reason as the signature-verify handler names it. KMIP 1.x has no reason of its own for
	/// a signature that does not verify; a server refusing one answers Cryptographic Failure.
	/// </summary>
	public enum TSBKMIPReason
	{
		rrItemNotFound = K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND,
		rrSignatureInvalid = K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE,
		rrGeneralFailure = K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE
	}

	public partial class __Global
	{
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS5 = "pkcs#5";
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_ANSIX923 = "ansix923";

		private static TElKMIPCryptoProvider G_KMIPCryptoProv;

		/// <summary>
		/// The shared provider, made on first use and registered as a global object (as the other
		/// providers' units do).
		/// </summary>
		public static TElKMIPCryptoProvider KMIPCryptoProvider()
		{
			if (G_KMIPCryptoProv == null)
			{
				SBUtils.Unit.AcquireGlobalLock();
				try
				{
					if (G_KMIPCryptoProv == null)
					{
						G_KMIPCryptoProv = new TElKMIPCryptoProvider();
						SBUtils.Unit.RegisterGlobalObject(G_KMIPCryptoProv, 110, null);
					}
				}
				finally
				{
					SBUtils.Unit.ReleaseGlobalLock();
				}
			}
			return G_KMIPCryptoProv;
		}

		/// <summary>
		/// Key and block length in bytes of the symmetric algorithms KMIP can hold (0/0 for others;
		/// RC4 is a stream cipher, block 1).
		/// </summary>
		internal static void GetDefaultKeyAndBlockLengths(int Algorithm, ref int KeyLen, ref int BlockLen)
		{
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES: KeyLen = 8; BlockLen = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES: KeyLen = 24; BlockLen = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES128: KeyLen = 16; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES192: KeyLen = 24; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES256: KeyLen = 32; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA128: KeyLen = 16; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA192: KeyLen = 24; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA:
				case SBConstants.__Global.SB_ALGORITHM_CNT_CAMELLIA256: KeyLen = 32; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH128: KeyLen = 16; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH192: KeyLen = 24; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH:
				case SBConstants.__Global.SB_ALGORITHM_CNT_TWOFISH256: KeyLen = 32; BlockLen = 16; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_BLOWFISH: KeyLen = 16; BlockLen = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_CAST128: KeyLen = 16; BlockLen = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC2: KeyLen = 16; BlockLen = 8; break;
				case SBConstants.__Global.SB_ALGORITHM_CNT_RC4: KeyLen = 16; BlockLen = 1; break;
				default: KeyLen = 0; BlockLen = 0; break;
			}
		}

		/// <summary>
		/// Library cipher mode (SB_SYMENC_MODE_*) -> KMIP Block Cipher Mode; -1 (no parameter, the
		/// server's default) for the default mode and modes KMIP has no value for. CFB8 is sent as CFB.
		/// </summary>
		internal static int KMIPMode(int Mode)
		{
			switch (Mode)
			{
				case CP.SB_SYMENC_MODE_BLOCK:
				case CP.SB_SYMENC_MODE_ECB: return K.SB_KMIP_BLOCK_CIPHER_MODE_ECB;
				case CP.SB_SYMENC_MODE_CBC: return K.SB_KMIP_BLOCK_CIPHER_MODE_CBC;
				case CP.SB_SYMENC_MODE_CFB8: return K.SB_KMIP_BLOCK_CIPHER_MODE_CFB;
				case CP.SB_SYMENC_MODE_CTR: return K.SB_KMIP_BLOCK_CIPHER_MODE_CTR;
				case CP.SB_SYMENC_MODE_CCM: return K.SB_KMIP_BLOCK_CIPHER_MODE_CCM;
				case CP.SB_SYMENC_MODE_GCM: return K.SB_KMIP_BLOCK_CIPHER_MODE_GCM;
				default: return -1;
			}
		}

		/// <summary>
		/// Library padding (SB_SYMENC_PADDING_*) -> KMIP Padding Method; -1 for others.
		/// </summary>
		internal static int KMIPPadding(int Padding)
		{
			switch (Padding)
			{
				case CP.SB_SYMENC_PADDING_NONE: return K.SB_KMIP_PADDING_METHOD_NONE;
				case CP.SB_SYMENC_PADDING_PKCS5: return K.SB_KMIP_PADDING_METHOD_PKCS5;
				case CP.SB_SYMENC_PADDING_ANSIX923: return K.SB_KMIP_PADDING_METHOD_ANSIX923;
				default: return -1;
			}
		}
	}

	/// <summary>
	/// Options of the KMIP provider: which algorithm families it takes on, whether support is asked
	/// of the server every time, whether imported private keys get a public object beside them.
	/// </summary>
	public class TElKMIPCryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		protected internal bool FUseForSymmetricKeyOperations;
		protected internal bool FUseForPublicKeyOperations;
		protected internal bool FUseForHashingOperations;
		protected internal bool FUseForNonPrivateOperations;
		protected internal bool FAlwaysCheckServer;
		protected internal bool FCreatePublicKeyObjects;

		protected internal override void Init()
		{
			base.Init();
			FUseForSymmetricKeyOperations = true;
			FUseForPublicKeyOperations = true;
			FUseForHashingOperations = true;
			FUseForNonPrivateOperations = false;
			FAlwaysCheckServer = false;
			FCreatePublicKeyObjects = true;
		}

		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			TElKMIPCryptoProviderOptions O = Options as TElKMIPCryptoProviderOptions;
			if (O == null)
				return;
			FUseForSymmetricKeyOperations = O.FUseForSymmetricKeyOperations;
			FUseForPublicKeyOperations = O.FUseForPublicKeyOperations;
			FUseForHashingOperations = O.FUseForHashingOperations;
			FUseForNonPrivateOperations = O.FUseForNonPrivateOperations;
			FAlwaysCheckServer = O.FAlwaysCheckServer;
			FCreatePublicKeyObjects = O.FCreatePublicKeyObjects;
		}

		public bool UseForSymmetricKeyOperations { get { return FUseForSymmetricKeyOperations; } set { FUseForSymmetricKeyOperations = value; } }
		public bool UseForPublicKeyOperations { get { return FUseForPublicKeyOperations; } set { FUseForPublicKeyOperations = value; } }
		public bool UseForHashingOperations { get { return FUseForHashingOperations; } set { FUseForHashingOperations = value; } }
		public bool UseForNonPrivateOperations { get { return FUseForNonPrivateOperations; } set { FUseForNonPrivateOperations = value; } }
		public bool AlwaysCheckServer { get { return FAlwaysCheckServer; } set { FAlwaysCheckServer = value; } }
		public bool CreatePublicKeyObjects { get { return FCreatePublicKeyObjects; } set { FCreatePublicKeyObjects = value; } }
	}

	public partial class TElKMIPSession
	{
		private const int SB_KMIP_LINK_TYPE_CERTIFICATE = K.SB_KMIP_LINK_TYPE_CERTIFICATE;
		private const int SB_KMIP_LINK_TYPE_PUBLIC_KEY = K.SB_KMIP_LINK_TYPE_PUBLIC_KEY;
		private const int SB_KMIP_LINK_TYPE_PRIVATE_KEY = K.SB_KMIP_LINK_TYPE_PRIVATE_KEY;

		/// <summary>
		/// Reads back what SetIntegerValue writes: exactly four big-endian bytes.
		/// </summary>
		private static int GetIntegerValue(byte[] Value)
		{
			if (Value == null || Value.Length != 4)
				throw new SBKMIPConstants.EElKMIPError("Invalid Integer value");
			return (Value[0] << 24) | (Value[1] << 16) | (Value[2] << 8) | Value[3];
		}
	}
}

namespace SBKMIPClient
{
	/// <summary>
	/// Key Format Types the KMIP crypto provider asks for (transparent forms: the key parts travel
	/// as separate values).
	/// </summary>
	internal partial class TSBKMIPKeyFormatType
	{
		public const int kftSymmetric = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_SYMMETRIC_KEY;
		public const int kftRSAPrivate = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PRIVATE_KEY;
		public const int kftRSAPublic = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PUBLIC_KEY;
		public const int kftDSAPrivate = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PRIVATE_KEY;
		public const int kftDSAPublic = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PUBLIC_KEY;
		public const int kftECPrivate = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PRIVATE_KEY;
		public const int kftECPublic = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PUBLIC_KEY;
	}

	internal partial class TSBKMIPObjectType
	{
		public const int otCertificate = K.SB_KMIP_OBJECT_TYPE_CERTIFICATE;
		public const int otSymmetricKey = K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
		public const int otPublicKey = K.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY;
		public const int otPrivateKey = K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY;
	}

	internal partial class TSBKMIPQueryFunction
	{
		public const int qfQueryOperations = K.SB_KMIP_QUERY_FUNCTION_OPERATIONS;
		public const int qfQueryObjects = K.SB_KMIP_QUERY_FUNCTION_OBJECTS;
	}
}
