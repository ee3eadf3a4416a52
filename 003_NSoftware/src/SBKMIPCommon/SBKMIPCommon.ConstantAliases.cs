namespace SBKMIPEncodingCommon
{
	public partial class __Global
	{
		// The TTLV item type bytes (KMIP spec 9.1.1.2) under the other spellings the units use.
		public const int SB_KMIP_TYPE_STRUCTURE = 0x01;
		public const int SB_KMIP_TYPE_INTEGER = 0x02;
		public const int SB_KMIP_TYPE_LONG_INTEGER = 0x03;
		public const int SB_KMIP_TYPE_ENUMERATION = 0x05;
		public const int SB_KMIP_TYPE_TEXT_STRING = 0x07;
		public const int SB_KMIP_TYPE_TEXTSTRING = 0x07;
		public const int SBKMIP_TYPE_TEXT_STRING = 0x07;
		public const int SB_KMIP_TYPE_BYTESTRING = 0x08;
		public const int SB_KMIP_TYPE_INTERVAL = 0x0A;
		public const int SB_KMIP_ITEM_ENUMERATION = 0x05;
		public const int SB_KMIP_ITEM_TEXTSTRING = 0x07;
		public const int SB_KMIP_ITEM_BYTESTRING = 0x08;

		// Operation codes (KMIP spec 9.1.3.2.27)
		public const int SB_KMIP_OP_ENCRYPT = SBKMIPConstants.__Global.SB_KMIP_OPERATION_ENCRYPT;
		public const int SB_KMIP_OP_DECRYPT = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DECRYPT;
		public const int SB_KMIP_OP_SIGN = SBKMIPConstants.__Global.SB_KMIP_OPERATION_SIGN;
		public const int SB_KMIP_OP_SIGNATURE_VERIFY = SBKMIPConstants.__Global.SB_KMIP_OPERATION_SIGNATURE_VERIFY;
	}
}

namespace SBKMIPCommon
{
	/// <summary>
	/// Derives from the encoding unit's globals so that SBKMIPCommon.__Global.SB_KMIP_TYPE_* names
	/// the same item-type bytes without a second declaration (units import both by using static).
	/// </summary>
	public partial class __Global : SBKMIPEncodingCommon.__Global
	{
		public const int SB_KMIP_STATUS_OPERATION_FAILED = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
		public const int KmipRSFailure = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
		public const int SB_KMIP_OPERATION_LOCATE = SBKMIPConstants.__Global.SB_KMIP_OPERATION_LOCATE;
		public const int SB_KMIP_OPERATION_CHECK = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CHECK;
		public const int SB_KMIP_OPERATION_GET = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET;
		public const int SB_KMIP_OPERATION_GET_ATTRIBUTE_LIST = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET_ATTRIBUTE_LIST;
		public const int SB_KMIP_OPERATION_QUERY = SBKMIPConstants.__Global.SB_KMIP_OPERATION_QUERY;

		public const int KmipOperationCreate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE;
		public const int KmipOperationCreateKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_KEYPAIR;
		public const int KmipOperationRegister = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REGISTER;
		public const int KmipOperationRekey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY;
		public const int KmipOperationDeriveKey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DERIVE_KEY;
		public const int KmipOperationCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CERTIFY;
		public const int KmipOperationReCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RECERTIFY;
		public const int KmipOperationLocate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_LOCATE;
		public const int KmipOperationCheck = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CHECK;
		public const int KmipOperationGet = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET;
		public const int KmipOperationGetAttributes = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET_ATTRIBUTES;
		public const int KmipOperationGetAttributeList = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET_ATTRIBUTE_LIST;
		public const int KmipOperationAddAttribute = SBKMIPConstants.__Global.SB_KMIP_OPERATION_ADD_ATTRIBUTE;
		public const int KmipOperationModifyAttribute = SBKMIPConstants.__Global.SB_KMIP_OPERATION_MODIFY_ATTRIBUTE;
		public const int KmipOperationDeleteAttribute = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DELETE_ATTRIBUTE;
		public const int KmipOperationObtainLease = SBKMIPConstants.__Global.SB_KMIP_OPERATION_OBTAIN_LEASE;
		public const int KmipOperationGetUsageAllocation = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET_USAGE_ALLOCATION;
		public const int KmipOperationActivate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_ACTIVATE;
		public const int KmipOperationRevoke = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REVOKE;
		public const int KmipOperationDestroy = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DESTROY;
		public const int KmipOperationArchive = SBKMIPConstants.__Global.SB_KMIP_OPERATION_ARCHIVE;
		public const int KmipOperationRecover = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RECOVER;
		public const int KmipOperationValidate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_VALIDATE;
		public const int KmipOperationQuery = SBKMIPConstants.__Global.SB_KMIP_OPERATION_QUERY;
		public const int KmipOperationCancel = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CANCEL;
		public const int KmipOperationPoll = SBKMIPConstants.__Global.SB_KMIP_OPERATION_POLL;
		public const int KmipOperationNotify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_NOTIFY;
		public const int KmipOperationPut = SBKMIPConstants.__Global.SB_KMIP_OPERATION_PUT;
		public const int KmipOperationReKeyKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY_KEYPAIR;
		public const int KmipOperationDiscoverVersions = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DISCOVER_VERSIONS;
		public const int KmipOperationEncrypt = SBKMIPConstants.__Global.SB_KMIP_OPERATION_ENCRYPT;
		public const int KmipOperationDecrypt = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DECRYPT;
		public const int KmipOperationSign = SBKMIPConstants.__Global.SB_KMIP_OPERATION_SIGN;
		public const int KmipOperationSignatureVerify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_SIGNATURE_VERIFY;
		public const int KmipOperationMAC = SBKMIPConstants.__Global.SB_KMIP_OPERATION_MAC;
		public const int KmipOperationMACVerify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_MAC_VERIFY;
		public const int KmipOperationRNGRetrieve = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RNG_RETRIEVE;
		public const int KmipOperationRNGSeed = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RNG_SEED;
		public const int KmipOperationHash = SBKMIPConstants.__Global.SB_KMIP_OPERATION_HASH;
		public const int KmipOperationCreateSplitKey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_SPLIT_KEY;
		public const int KmipOperationJoinSplitKey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_JOIN_SPLIT_KEY;
	}

	/// <summary>Node value types (TTLV type bytes).</summary>
	public static class ENodeValueType
	{
		public const int vtTextString = 0x07;
		public const int vtByteString = 0x08;
	}

	/// <summary>Key block field values meaning "not given".</summary>
	public enum EKeyFormatType
	{
		Undefined = 0
	}

	public enum EKeyCompressionType
	{
		None = 0
	}

	public enum ECryptographicAlgorithm
	{
		Undefined = 0
	}
}

namespace SBKMIPConstants
{
	public partial class __Global
	{
		// TTLV item type bytes
		public const int KMIP_TTYPE_STRUCTURE = 0x01;
		public const int KMIP_TYPE_ENUMERATION = 0x05;
		public const int KMIP_TYPE_BYTE_STRING = 0x08;
		public const int SB_KMIP_TTYPE_STRUCTURE = 0x01;
		public const int SB_KMIP_TTYPE_ENUMERATION = 0x05;
		public const int SB_KMIP_TTYPE_TEXT_STRING = 0x07;
		public const int SB_KMIP_TTYPE_BYTE_STRING = 0x08;
		public const int SB_KMIP_ITEM_TYPE_INTEGER = 0x02;
		public const int SB_KMIP_ITEM_TYPE_ENUMERATION = 0x05;
		public const int SB_KMIP_ITEM_TYPE_TEXT_STRING = 0x07;
		public const int SB_KMIP_FORMAT_INTEGER = 0x02;
		public const int SB_KMIP_FORMAT_LONG_INTEGER = 0x03;
		public const int SB_KMIP_FORMAT_ENUMERATION = 0x05;
		public const int SB_KMIP_FORMAT_TEXT_STRING = 0x07;
		public const int SB_KMIP_FORMAT_BYTE_STRING = 0x08;

		// Result status
		public const int SB_KMIP_RESULT_STATUS_OPERATION_FAILED = SB_KMIP_RESULT_STATUS_FAILED;

		// Operations
		public const int KMIP_OP_CREATE = SB_KMIP_OPERATION_CREATE;
		public const int KMIP_OP_CREATE_KEY_PAIR = SB_KMIP_OPERATION_CREATE_KEYPAIR;

		// Object types; 0 stands for "any/unknown" (the start position of an attribute lookup)
		public const int KMIP_OBJT_UNKNOWN = 0;
		public const int KMIP_OBJT_CERTIFICATE = SB_KMIP_OBJECT_TYPE_CERTIFICATE;
		public const int KMIP_OBJTYPE_CERTIFICATE = SB_KMIP_OBJECT_TYPE_CERTIFICATE;
		public const int KMIP_OBJTYPE_SYMMETRIC_KEY = SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
		public const int KMIP_OBJTYPE_PUBLIC_KEY = SB_KMIP_OBJECT_TYPE_PUBLIC_KEY;
		public const int KMIP_OBJTYPE_PRIVATE_KEY = SB_KMIP_OBJECT_TYPE_PRIVATE_KEY;
		public const int KMIP_OBJTYPE_SPLIT_KEY = SB_KMIP_OBJECT_TYPE_SPLIT_KEY;
		public const int KMIP_OBJTYPE_PGP_KEY = SB_KMIP_OBJECT_TYPE_PGP_KEY;

		// Name types
		public const int KMIP_NAME_TYPE_UNINTERPRETED_TEXT_STRING = SB_KMIP_NAME_TYPE_TEXT;
		public const int KMIP_NAME_TYPE_URI = SB_KMIP_NAME_TYPE_URI;

		// Usage limits units (KMIP spec 9.1.3.2.31)
		public const int KMIP_USAGE_LIMIT_UNIT_BYTE = 1;
		public const int KMIP_USAGE_LIMIT_UNIT_OBJECT = 2;

		// Credential types
		public const int SB_KMIP_CREDTYPE_USERNAME_AND_PASSWORD = SB_KMIP_CREDENTIAL_TYPE_USERNAME_PASSWORD;
		public const int SB_KMIP_CREDTYPE_DEVICE = SB_KMIP_CREDENTIAL_TYPE_DEVICE;
		public const int SB_KMIP_CREDTYPE_ATTESTATION = SB_KMIP_CREDENTIAL_TYPE_ATTESTATION;

		// Key format types
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_SYMMETRIC = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_SYMMETRIC_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_DSA_PRIVATE = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PRIVATE_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_DSA_PUBLIC = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PUBLIC_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_RSA_PRIVATE = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PRIVATE_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_RSA_PUBLIC = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_RSA_PUBLIC_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_DH_PRIVATE = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PRIVATE_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_DH_PUBLIC = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PUBLIC_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_EC_PRIVATE = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PRIVATE_KEY;
		public const int SB_KMIP_KEYFORMAT_TRANSPARENT_EC_PUBLIC = SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PUBLIC_KEY;
	}
}

namespace SBKMIPOperations
{
	/// <summary>TTLV item type bytes.</summary>
	public static class TSBKMIPType
	{
		public const int ktStructure = 0x01;
		public const int ktEnumeration = 0x05;
		public const int ktTextString = 0x07;
	}

	public static class TSBKMIPValueType
	{
		public const int vtInteger = 0x02;
		public const int vtLongInteger = 0x03;
		public const int vtTextString = 0x07;
		public const int vtTimeInterval = 0x0A;
	}

	/// <summary>Result status values (KMIP spec 9.1.3.2.28).</summary>
	public static class TSBKMIPResultStatus
	{
		public const int srsSuccess = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_SUCCESS;
		public const int rsOperationFailed = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
		public const int srsOperationFailed = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
	}

	public static class TSBKMIPOperationResult
	{
		public const int orOperationFailed = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
	}

	/// <summary>Object types (KMIP spec 9.1.3.2.12).</summary>
	public static class TSBKMIPObjectType
	{
		public const int otCertificate = SBKMIPConstants.__Global.SB_KMIP_OBJECT_TYPE_CERTIFICATE;
		public const int otPublicKey = SBKMIPConstants.__Global.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY;
		public const int otPGPKey = SBKMIPConstants.__Global.SB_KMIP_OBJECT_TYPE_PGP_KEY;
	}

	/// <summary>Operation codes as the response constructors name them; 0 = no operation known.</summary>
	public static class TSBKMIPKeyOperationType
	{
		public const int otUnknown = 0;
		public const int otCreate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE;
		public const int otCreateKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_KEYPAIR;
		public const int otCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CERTIFY;
	}

	public static class TSBKMIPOperation
	{
		public const int soCreate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE;
		public const int soCreateKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_KEYPAIR;
		public const int soRegister = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REGISTER;
		public const int soRekey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY;
		public const int koDeriveKey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DERIVE_KEY;
		public const int koCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CERTIFY;
		public const int koReCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RECERTIFY;
		public const int oReCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RECERTIFY;
		public const int koLocate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_LOCATE;
		public const int oCheck = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CHECK;
		public const int oDeleteAttribute = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DELETE_ATTRIBUTE;
		public const int oObtainLease = SBKMIPConstants.__Global.SB_KMIP_OPERATION_OBTAIN_LEASE;
		public const int oGetUsageAllocation = SBKMIPConstants.__Global.SB_KMIP_OPERATION_GET_USAGE_ALLOCATION;
		public const int koRekeyKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY_KEYPAIR;
	}
}

namespace SBKMIPMessageXMLEncoding
{
	/// <summary>TTLV item type bytes.</summary>
	public static class TSBKMIPTypes
	{
		public const int ktStructure = 0x01;
		public const int ktInteger = 0x02;
		public const int ktLongInteger = 0x03;
		public const int ktBigInteger = 0x04;
		public const int ktEnumeration = 0x05;
		public const int ktBoolean = 0x06;
		public const int ktTextString = 0x07;
		public const int ktByteString = 0x08;
		public const int ktDateTime = 0x09;
		public const int ktInterval = 0x0A;
	}
}
