namespace SBKMIPServer
{
	/// <summary>Operation codes (KMIP spec 9.1.3.2.27) under the names the server units use.</summary>
	internal partial class TSBKMIPOperation
	{
		public const int soCreate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE;
		public const int soCreateKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_KEYPAIR;
		public const int soRegister = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REGISTER;
		public const int soRekey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY;
		public const int koDeriveKey = SBKMIPConstants.__Global.SB_KMIP_OPERATION_DERIVE_KEY;
		public const int koCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CERTIFY;
		public const int koReCertify = SBKMIPConstants.__Global.SB_KMIP_OPERATION_RECERTIFY;
		public const int koLocate = SBKMIPConstants.__Global.SB_KMIP_OPERATION_LOCATE;
		public const int koRekeyKeyPair = SBKMIPConstants.__Global.SB_KMIP_OPERATION_REKEY_KEYPAIR;
	}

	/// <summary>Result status values (KMIP spec 9.1.3.2.28).</summary>
	internal partial class TSBKMIPResultStatus
	{
		public const int srsSuccess = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_SUCCESS;
		public const int srsOperationFailed = SBKMIPConstants.__Global.SB_KMIP_RESULT_STATUS_FAILED;
	}

	/// <summary>The request load results the server tells apart (SB_KMIP_LOAD_RESULT_*).</summary>
	internal static class TSBKMIPSemanticExtractStatus
	{
		public const int ssrUnknownVersion = SBKMIPConstants.__Global.SB_KMIP_LOAD_RESULT_UNKNOWN_FIELD;
		public const int ssrMultipleOccurences = SBKMIPConstants.__Global.SB_KMIP_LOAD_RESULT_DUPLICATES;
		public const int ssrUnknownMandatoryField = SBKMIPConstants.__Global.SB_KMIP_LOAD_RESULT_ERROR_PARSING;
	}

	/// <summary>Result reasons (KMIP spec 9.1.3.2.29) the server answers with.</summary>
	internal static partial class TSBKMIPResultReason
	{
		public const int srsInvalidMessage = SBKMIPConstants.__Global.SB_KMIP_RESULT_REASON_INVALID_MESSAGE;
		public const int srsIncompatibleOperation = SBKMIPConstants.__Global.SB_KMIP_RESULT_REASON_OPERATION_NOT_SUPPORTED;
	}

	/// <summary>Operation codes named as in the split-key replies.</summary>
	internal static class OT__Enum__Operation
	{
		public const int Create_Split_Key = SBKMIPConstants.__Global.SB_KMIP_OPERATION_CREATE_SPLIT_KEY;
		public const int Join_Split_Key = SBKMIPConstants.__Global.SB_KMIP_OPERATION_JOIN_SPLIT_KEY;
	}
}

namespace SBKMIPConstants
{
	/// <summary>Operation codes under the names some server replies use.</summary>
	public static class TElKMIPOperation
	{
		public const int koObtainLease = __Global.SB_KMIP_OPERATION_OBTAIN_LEASE;
		public const int koGetUsageAllocation = __Global.SB_KMIP_OPERATION_GET_USAGE_ALLOCATION;
		public const int koActivate = __Global.SB_KMIP_OPERATION_ACTIVATE;
		public const int koRevoke = __Global.SB_KMIP_OPERATION_REVOKE;
		public const int koDestroy = __Global.SB_KMIP_OPERATION_DESTROY;
		public const int koArchive = __Global.SB_KMIP_OPERATION_ARCHIVE;
		public const int koRecover = __Global.SB_KMIP_OPERATION_RECOVER;
		public const int koDeleteAttribute = __Global.SB_KMIP_OPERATION_DELETE_ATTRIBUTE;
	}

	public static class TElKMIPOperationResult
	{
		public const int orSuccess = __Global.SB_KMIP_RESULT_STATUS_SUCCESS;
	}
}
