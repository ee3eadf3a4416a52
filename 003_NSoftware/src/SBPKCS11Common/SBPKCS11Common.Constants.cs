using System;

namespace SBPKCS11Common
{
	/// <summary>
	/// PKCS#11 (v2.40) constants the PKCS#11 units use, written once here. The other spellings the
	/// callers use (CK.X, CKA.X, CKR.X, SBPKCS11Defs.X, SBPKCS11Base.__Global.X, and the SB_PKCS11_
	/// names of SBPKCS11.TSBPKCS11Consts / SBPKCS11Types.__Global) refer to these definitions.
	/// </summary>
	public partial class __Global
	{
		// object classes (CKO_*)
		public const uint CKO_DATA = 0x00000000;
		public const uint CKO_CERTIFICATE = 0x00000001;
		public const uint CKO_PUBLIC_KEY = 0x00000002;
		public const uint CKO_PRIVATE_KEY = 0x00000003;
		public const uint CKO_SECRET_KEY = 0x00000004;
		public const uint CKO_HW_FEATURE = 0x00000005;
		public const uint CKO_DOMAIN_PARAMETERS = 0x00000006;
		public const uint CKO_MECHANISM = 0x00000007;

		// certificate types (CKC_*) and categories
		public const uint CKC_X_509 = 0x00000000;
		public const uint CKC_X_509_ATTR_CERT = 0x00000001;
		public const uint CKC_WTLS = 0x00000002;
		public const int CK_CERTIFICATE_CATEGORY_UNSPECIFIED = 0;
		public const int CK_CERTIFICATE_CATEGORY_TOKEN_USER = 1;
		public const int CK_CERTIFICATE_CATEGORY_AUTHORITY = 2;
		public const int CK_CERTIFICATE_CATEGORY_OTHER_ENTITY = 3;

		// key types (CKK_*)
		public const uint CKK_RSA = 0x00000000;
		public const uint CKK_DSA = 0x00000001;
		public const uint CKK_DH = 0x00000002;
		public const uint CKK_EC = 0x00000003;
		public const uint CKK_GENERIC_SECRET = 0x00000010;
		public const uint CKK_RC2 = 0x00000011;
		public const uint CKK_RC4 = 0x00000012;
		public const uint CKK_DES = 0x00000013;
		public const uint CKK_DES2 = 0x00000014;
		public const uint CKK_DES3 = 0x00000015;
		public const uint CKK_AES = 0x0000001F;

		// attributes (CKA_*)
		public const uint CKA_CLASS = 0x00000000;
		public const uint CKA_TOKEN = 0x00000001;
		public const uint CKA_PRIVATE = 0x00000002;
		public const uint CKA_LABEL = 0x00000003;
		public const uint CKA_APPLICATION = 0x00000010;
		public const uint CKA_VALUE = 0x00000011;
		public const uint CKA_OBJECT_ID = 0x00000012;
		public const uint CKA_CERTIFICATE_TYPE = 0x00000080;
		public const uint CKA_ISSUER = 0x00000081;
		public const uint CKA_SERIAL_NUMBER = 0x00000082;
		public const uint CKA_AC_ISSUER = 0x00000083;
		public const uint CKA_OWNER = 0x00000084;
		public const uint CKA_ATTR_TYPES = 0x00000085;
		public const uint CKA_TRUSTED = 0x00000086;
		public const uint CKA_CERTIFICATE_CATEGORY = 0x00000087;
		public const uint CKA_URL = 0x00000089;
		public const uint CKA_HASH_OF_SUBJECT_PUBLIC_KEY = 0x0000008A;
		public const uint CKA_HASH_OF_ISSUER_PUBLIC_KEY = 0x0000008B;
		public const uint CKA_CHECK_VALUE = 0x00000090;
		public const uint CKA_KEY_TYPE = 0x00000100;
		public const uint CKA_SUBJECT = 0x00000101;
		public const uint CKA_ID = 0x00000102;
		public const uint CKA_SENSITIVE = 0x00000103;
		public const uint CKA_ENCRYPT = 0x00000104;
		public const uint CKA_DECRYPT = 0x00000105;
		public const uint CKA_WRAP = 0x00000106;
		public const uint CKA_UNWRAP = 0x00000107;
		public const uint CKA_SIGN = 0x00000108;
		public const uint CKA_SIGN_RECOVER = 0x00000109;
		public const uint CKA_VERIFY = 0x0000010A;
		public const uint CKA_VERIFY_RECOVER = 0x0000010B;
		public const uint CKA_DERIVE = 0x0000010C;
		public const uint CKA_START_DATE = 0x00000110;
		public const uint CKA_END_DATE = 0x00000111;
		public const uint CKA_MODULUS = 0x00000120;
		public const uint CKA_MODULUS_BITS = 0x00000121;
		public const uint CKA_PUBLIC_EXPONENT = 0x00000122;
		public const uint CKA_PRIVATE_EXPONENT = 0x00000123;
		public const uint CKA_PRIME_1 = 0x00000124;
		public const uint CKA_PRIME_2 = 0x00000125;
		public const uint CKA_EXPONENT_1 = 0x00000126;
		public const uint CKA_EXPONENT_2 = 0x00000127;
		public const uint CKA_COEFFICIENT = 0x00000128;
		public const uint CKA_PRIME = 0x00000130;
		public const uint CKA_SUBPRIME = 0x00000131;
		public const uint CKA_BASE = 0x00000132;
		public const uint CKA_PRIME_BITS = 0x00000133;
		public const uint CKA_SUBPRIME_BITS = 0x00000134;
		public const uint CKA_VALUE_BITS = 0x00000160;
		public const uint CKA_VALUE_LEN = 0x00000161;
		public const uint CKA_EXTRACTABLE = 0x00000162;
		public const uint CKA_LOCAL = 0x00000163;
		public const uint CKA_NEVER_EXTRACTABLE = 0x00000164;
		public const uint CKA_ALWAYS_SENSITIVE = 0x00000165;
		public const uint CKA_MODIFIABLE = 0x00000170;
		public const uint CKA_EC_PARAMS = 0x00000180;
		public const uint CKA_EC_POINT = 0x00000181;
		public const uint CKA_ALWAYS_AUTHENTICATE = 0x00000202;
		public const uint CKA_WRAP_WITH_TRUSTED = 0x00000210;

		// return values (CKR_*)
		public const uint CKR_OK = 0x00000000;
		public const uint CKR_CANCEL = 0x00000001;
		public const uint CKR_ARGUMENTS_BAD = 0x00000007;
		public const uint CKR_ATTRIBUTE_SENSITIVE = 0x00000011;
		public const uint CKR_ATTRIBUTE_TYPE_INVALID = 0x00000012;
		public const uint CKR_ATTRIBUTE_VALUE_INVALID = 0x00000013;
		public const uint CKR_OBJECT_HANDLE_INVALID = 0x00000082;
		public const uint CKR_TOKEN_WRITE_PROTECTED = 0x000000E2;
		public const uint CKR_USER_ALREADY_LOGGED_IN = 0x00000100;
		public const uint CKR_USER_NOT_LOGGED_IN = 0x00000101;
		public const uint CKR_SIGNATURE_INVALID = 0x000000C0;
		public const uint CKR_SIGNATURE_LEN_RANGE = 0x000000C1;
		public const uint CKR_BUFFER_TOO_SMALL = 0x00000150;

		/// <summary>
		/// Names of the PKCS#11 functions in the order of the standard's function list
		/// (CK_FUNCTION_LIST, v2.x): the function codes the units hand to PKCS11CheckError index it.
		/// </summary>
		public static readonly string[] PKCS11_FuncNames = new string[] {
			"C_Initialize", "C_Finalize", "C_GetInfo", "C_GetFunctionList", "C_GetSlotList",
			"C_GetSlotInfo", "C_GetTokenInfo", "C_GetMechanismList", "C_GetMechanismInfo", "C_InitToken",
			"C_InitPIN", "C_SetPIN", "C_OpenSession", "C_CloseSession", "C_CloseAllSessions",
			"C_GetSessionInfo", "C_GetOperationState", "C_SetOperationState", "C_Login", "C_Logout",
			"C_CreateObject", "C_CopyObject", "C_DestroyObject", "C_GetObjectSize", "C_GetAttributeValue",
			"C_SetAttributeValue", "C_FindObjectsInit", "C_FindObjects", "C_FindObjectsFinal", "C_EncryptInit",
			"C_Encrypt", "C_EncryptUpdate", "C_EncryptFinal", "C_DecryptInit", "C_Decrypt",
			"C_DecryptUpdate", "C_DecryptFinal", "C_DigestInit", "C_Digest", "C_DigestUpdate",
			"C_DigestKey", "C_DigestFinal", "C_SignInit", "C_Sign", "C_SignUpdate",
			"C_SignFinal", "C_SignRecoverInit", "C_SignRecover", "C_VerifyInit", "C_Verify",
			"C_VerifyUpdate", "C_VerifyFinal", "C_VerifyRecoverInit", "C_VerifyRecover", "C_DigestEncryptUpdate",
			"C_DecryptDigestUpdate", "C_SignEncryptUpdate", "C_DecryptVerifyUpdate", "C_GenerateKey", "C_GenerateKeyPair",
			"C_WrapKey", "C_UnwrapKey", "C_DeriveKey", "C_SeedRandom", "C_GenerateRandom",
			"C_GetFunctionStatus", "C_CancelFunction", "C_WaitForSlotEvent"
		};
	}
}

namespace SBPKCS11Base
{
	/// <summary>The class-qualified spellings of the PKCS#11 constants (CK.CKA_ID, CKA.CKA_SIGN, CKR.CKR_OK).</summary>
	public class CK : SBPKCS11Common.__Global { }
	public class CKA : SBPKCS11Common.__Global { }
	public class CKR : SBPKCS11Common.__Global { }
	/// <summary>
	/// SBPKCS11Defs.CKA_ID as the base unit's objects name it: inside namespace SBPKCS11Base this class
	/// is found before the (empty) namespace of that name.
	/// </summary>
	public class SBPKCS11Defs : SBPKCS11Common.__Global { }

	/// <summary>The unit globals also carry the PKCS#11 constants (SBPKCS11Base.__Global.CKA_KEY_TYPE).</summary>
	public partial class __Global : SBPKCS11Common.__Global { }
}

namespace SBPKCS11
{
	/// <summary>The SB_PKCS11_ spellings of the PKCS#11 constants.</summary>
	public class TSBPKCS11Consts
	{
		public const uint SB_PKCS11_CKO_DATA = SBPKCS11Common.__Global.CKO_DATA;
		public const uint SB_PKCS11_CKO_CERTIFICATE = SBPKCS11Common.__Global.CKO_CERTIFICATE;
		public const uint SB_PKCS11_CKA_ID = SBPKCS11Common.__Global.CKA_ID;
		public const uint SB_PKCS11_CKA_ISSUER = SBPKCS11Common.__Global.CKA_ISSUER;
		public const uint SB_PKCS11_CKA_KEY_TYPE = SBPKCS11Common.__Global.CKA_KEY_TYPE;
		public const uint SB_PKCS11_CKA_LABEL = SBPKCS11Common.__Global.CKA_LABEL;
		public const uint SB_PKCS11_CKA_SERIAL_NUMBER = SBPKCS11Common.__Global.CKA_SERIAL_NUMBER;
		public const uint SB_PKCS11_CKA_SUBJECT = SBPKCS11Common.__Global.CKA_SUBJECT;
		public const uint SB_PKCS11_CKA_VALUE = SBPKCS11Common.__Global.CKA_VALUE;
		public const uint SB_PKCS11_CKK_GENERIC_SECRET = SBPKCS11Common.__Global.CKK_GENERIC_SECRET;
	}
}

namespace SBPKCS11Types
{
	public class __Global : SBPKCS11.TSBPKCS11Consts { }
}
