using K = SBKMIPConstants.__Global;
using A = SBConstants.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	/// The library's algorithm constants (SB_ALGORITHM_*) and the KMIP enumerations (Cryptographic
	/// Algorithm, Hashing Algorithm) both ways, as the KMIP crypto provider and the built-in server
	/// call them: towards KMIP an unknown algorithm gives -1, back from KMIP SB_ALGORITHM_UNKNOWN.
	/// </summary>
	public partial class __Global
	{
		public static int KMIPSymmetricKeyAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case A.SB_ALGORITHM_CNT_DES: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DES;
				case A.SB_ALGORITHM_CNT_3DES: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_3DES;
				case A.SB_ALGORITHM_CNT_AES128:
				case A.SB_ALGORITHM_CNT_AES192:
				case A.SB_ALGORITHM_CNT_AES256: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES;
				case A.SB_ALGORITHM_CNT_BLOWFISH: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_BLOWFISH;
				case A.SB_ALGORITHM_CNT_CAMELLIA:
				case A.SB_ALGORITHM_CNT_CAMELLIA128:
				case A.SB_ALGORITHM_CNT_CAMELLIA192:
				case A.SB_ALGORITHM_CNT_CAMELLIA256: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_CAMELLIA;
				case A.SB_ALGORITHM_CNT_CAST128: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_CAST5;
				case A.SB_ALGORITHM_CNT_RC2: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RC2;
				case A.SB_ALGORITHM_CNT_RC4: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RC4;
				case A.SB_ALGORITHM_CNT_TWOFISH:
				case A.SB_ALGORITHM_CNT_TWOFISH128:
				case A.SB_ALGORITHM_CNT_TWOFISH192:
				case A.SB_ALGORITHM_CNT_TWOFISH256: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_TWOFISH;
				default: return -1;
			}
		}

		/// <summary>
		/// KeyLength (bits) picks the variant of AES, Camellia and Twofish; a KeyLength of 0 is
		/// replaced by the algorithm's usual length (DES 64, 3DES 192, AES/Camellia/Twofish 256,
		/// the others 128).
		/// </summary>
		public static int SymmetricKeyAlgorithmFromKMIP(int KMIPAlgorithm, ref int KeyLength)
		{
			switch (KMIPAlgorithm)
			{
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DES:
					if (KeyLength == 0) KeyLength = 64;
					return A.SB_ALGORITHM_CNT_DES;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_3DES:
					if (KeyLength == 0) KeyLength = 192;
					return A.SB_ALGORITHM_CNT_3DES;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES:
					if (KeyLength == 0) KeyLength = 256;
					return KeyLength == 128 ? A.SB_ALGORITHM_CNT_AES128 : KeyLength == 192 ? A.SB_ALGORITHM_CNT_AES192 :
						KeyLength == 256 ? A.SB_ALGORITHM_CNT_AES256 : A.SB_ALGORITHM_UNKNOWN;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_CAMELLIA:
					if (KeyLength == 0) KeyLength = 256;
					return KeyLength == 128 ? A.SB_ALGORITHM_CNT_CAMELLIA128 : KeyLength == 192 ? A.SB_ALGORITHM_CNT_CAMELLIA192 :
						KeyLength == 256 ? A.SB_ALGORITHM_CNT_CAMELLIA256 : A.SB_ALGORITHM_UNKNOWN;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_TWOFISH:
					if (KeyLength == 0) KeyLength = 256;
					return KeyLength == 128 ? A.SB_ALGORITHM_CNT_TWOFISH128 : KeyLength == 192 ? A.SB_ALGORITHM_CNT_TWOFISH192 :
						KeyLength == 256 ? A.SB_ALGORITHM_CNT_TWOFISH256 : A.SB_ALGORITHM_UNKNOWN;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_BLOWFISH:
					if (KeyLength == 0) KeyLength = 128;
					return A.SB_ALGORITHM_CNT_BLOWFISH;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_CAST5:
					if (KeyLength == 0) KeyLength = 128;
					return A.SB_ALGORITHM_CNT_CAST128;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RC2:
					if (KeyLength == 0) KeyLength = 128;
					return A.SB_ALGORITHM_CNT_RC2;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RC4:
					if (KeyLength == 0) KeyLength = 128;
					return A.SB_ALGORITHM_CNT_RC4;
				default:
					return A.SB_ALGORITHM_UNKNOWN;
			}
		}

		public static int KMIPPublicKeyAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case A.SB_ALGORITHM_PK_RSA: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RSA;
				case A.SB_ALGORITHM_PK_DSA: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DSA;
				case A.SB_ALGORITHM_PK_ECDSA: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDSA;
				case A.SB_ALGORITHM_PK_EC: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_EC;
				case A.SB_ALGORITHM_PK_DH: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DH;
				case A.SB_ALGORITHM_PK_ECDH: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDH;
				default: return -1;
			}
		}

		public static int PublicKeyAlgorithmFromKMIP(int KMIPAlgorithm)
		{
			switch (KMIPAlgorithm)
			{
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_RSA: return A.SB_ALGORITHM_PK_RSA;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DSA: return A.SB_ALGORITHM_PK_DSA;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDSA: return A.SB_ALGORITHM_PK_ECDSA;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_EC: return A.SB_ALGORITHM_PK_EC;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_DH: return A.SB_ALGORITHM_PK_DH;
				case K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDH: return A.SB_ALGORITHM_PK_ECDH;
				default: return A.SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>The HMAC algorithms KMIP names as Cryptographic Algorithm values.</summary>
		public static int KMIPHMACAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case A.SB_ALGORITHM_MAC_HMACSHA1: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA1;
				case A.SB_ALGORITHM_MAC_HMACSHA224: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA224;
				case A.SB_ALGORITHM_MAC_HMACSHA256: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA256;
				case A.SB_ALGORITHM_MAC_HMACSHA384: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA384;
				case A.SB_ALGORITHM_MAC_HMACSHA512: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_SHA512;
				case A.SB_ALGORITHM_MAC_HMACMD5: return K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_HMAC_MD5;
				default: return -1;
			}
		}

		public static int KMIPHashAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case A.SB_ALGORITHM_DGST_MD2: return K.SB_KMIP_HASHING_ALGORITHM_MD2;
				case A.SB_ALGORITHM_DGST_MD5: return K.SB_KMIP_HASHING_ALGORITHM_MD5;
				case A.SB_ALGORITHM_DGST_SHA1: return K.SB_KMIP_HASHING_ALGORITHM_SHA1;
				case A.SB_ALGORITHM_DGST_SHA224: return K.SB_KMIP_HASHING_ALGORITHM_SHA224;
				case A.SB_ALGORITHM_DGST_SHA256: return K.SB_KMIP_HASHING_ALGORITHM_SHA256;
				case A.SB_ALGORITHM_DGST_SHA384: return K.SB_KMIP_HASHING_ALGORITHM_SHA384;
				case A.SB_ALGORITHM_DGST_SHA512: return K.SB_KMIP_HASHING_ALGORITHM_SHA512;
				case A.SB_ALGORITHM_DGST_RIPEMD160: return K.SB_KMIP_HASHING_ALGORITHM_RIPEMD160;
				default: return -1;
			}
		}

		public static int HashAlgorithmFromKMIP(int KMIPAlgorithm)
		{
			switch (KMIPAlgorithm)
			{
				case K.SB_KMIP_HASHING_ALGORITHM_MD2: return A.SB_ALGORITHM_DGST_MD2;
				case K.SB_KMIP_HASHING_ALGORITHM_MD5: return A.SB_ALGORITHM_DGST_MD5;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA1: return A.SB_ALGORITHM_DGST_SHA1;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA224: return A.SB_ALGORITHM_DGST_SHA224;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA256: return A.SB_ALGORITHM_DGST_SHA256;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA384: return A.SB_ALGORITHM_DGST_SHA384;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA512: return A.SB_ALGORITHM_DGST_SHA512;
				case K.SB_KMIP_HASHING_ALGORITHM_RIPEMD160: return A.SB_ALGORITHM_DGST_RIPEMD160;
				default: return A.SB_ALGORITHM_UNKNOWN;
			}
		}
	}
}
