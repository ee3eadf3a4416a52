/*
 * Gathers the CAdES constants shared across the namespace: aliases for the signature type and
 * validity enum members, bit flags, public numeric error codes, internal message texts and one
 * mutable static switch. Apart from that switch, every member is a compile-time constant, so its
 * value is copied into calling code when that code is compiled.
 */
using SBUtils;

namespace SBCAdES
{
	public static class __Global
	{
		/// <summary>
		/// These aliases let callers write cstMain instead of TSBCAdESSignatureType.cstMain; each
		/// one has the same value as the enum member it names.
		/// </summary>
		public const TSBCAdESSignatureType cstUnknown = TSBCAdESSignatureType.cstUnknown;
		
		public const TSBCAdESSignatureType cstMain = TSBCAdESSignatureType.cstMain;
		
		public const TSBCAdESSignatureType cstCountersignature = TSBCAdESSignatureType.cstCountersignature;
		
		public const TSBCAdESSignatureType cstTimestamp = TSBCAdESSignatureType.cstTimestamp;
		
		public const TSBCAdESSignatureValidity asvValid = TSBCAdESSignatureValidity.asvValid;
		
		public const TSBCAdESSignatureValidity asvInvalid = TSBCAdESSignatureValidity.asvInvalid;
		
		public const TSBCAdESSignatureValidity asvIncomplete = TSBCAdESSignatureValidity.asvIncomplete;
		
		/// <summary>
		/// Each cerr value is a distinct power of two from 1 to 0x10000, 17 in all, so several can
		/// be OR-ed into one int and tested with a mask. For example, cerrNoMessageDigest |
		/// cerrNoSigningCertificate is 2 | 8 = 10, and 10 &amp; 8 != 0 detects the signing
		/// certificate flag.
		/// </summary>
		public const int cerrUnknown = 1;
		
		public const int cerrNoMessageDigest = 2;
		
		public const int cerrNoContentType = 4;
		
		public const int cerrNoSigningCertificate = 8;
		
		public const int cerrNoSignaturePolicy = 0x10;
		
		public const int cerrNoSignatureTimestamp = 0x20;
		
		public const int cerrNoCertificateReferences = 0x40;
		
		public const int cerrNoRevocationReferences = 0x80;
		
		public const int cerrNoCertificateValues = 0x100;
		
		public const int cerrNoRevocationValues = 0x200;
		
		public const int cerrNoTimestampedValidationData = 0x400;
		
		public const int cerrNoArchivalTimestamp = 0x800;
		
		public const int cerrUnexpectedValidationElements = 0x1000;
		
		public const int cerrMissingValidationElements = 0x2000;

		public const int cerrInvalidATSHashIndex = 0x4000;

		public const int cerrNoSigningTime = 0x8000;
		
		public const int cerrMisplacedSigPolicyStore = 0x10000;

		/// <summary>
		/// This field is static rather than const, so a write anywhere changes the value for every
		/// later reader in the process; it starts as false.
		/// </summary>
		public static bool G_CheckSignatureValidityWhenUpgrading = false;

		/// <summary>
		/// The SB_CADES_ERROR codes below sit just above this value in three runs of consecutive
		/// numbers: 9473 to 9475, 9489 to 9492 and 9505 to 9508. For example, 9473 = 9472 + 1 and
		/// 9489 = 9472 + 17.
		/// </summary>
		public const int ERROR_FACILITY_CADES = 9472;

		public const int SB_CADES_ERROR_NO_SIGNING_CERT = 9473;

		public const int SB_CADES_ERROR_NO_SIGNATURE = 9474;

		public const int SB_CADES_ERROR_SIGNATURE_INVALID = 9475;

		public const int SB_CADES_ERROR_CANT_MODIFIED_TIMESTAMPED_CONTENT = 9489;

		public const int SB_CADES_ERROR_TIMESTAMP_DOESNT_MATCH_SOURCE = 9490;

		public const int SB_CADES_ERROR_VALIDATION_INFO_INCOMPLETE = 9491;

		public const int SB_CADES_ERROR_C_MUST_CONTAIN_SIG_TIMESTAMP = 9492;

		public const int SB_CADES_ERROR_BAD_SIGNATURE_STATE = 9505;

		public const int SB_CADES_ERROR_CANT_UPGRADE_SIGNATURE_LEVEL = 9506;

		public const int SB_CADES_ERROR_CANT_UPGRADE_TO_SAME_LEVEL = 9507;

		public const int SB_CADES_ERROR_ONLY_ARCHIVAL_TIMESTAMP_ALLOWED = 9508;

		/// <summary>
		/// The message texts are internal, so only code in this assembly can use them; unlike the
		/// error codes, callers cannot see them.
		/// </summary>
		internal const string SChainValidationFailed = "Chain validation failed";

		internal const string SBadSignatureState = "Bad signature state";

		internal const string SCannotUpgradeTToT = "Cannot upgrade CAdES-T signature to CAdES-T subtype";

		internal const string SCMustContainSigTimestamp = "CAdES-C signature MUST contain a signature timestamp attribute";

		internal const string SXMustContainCertAndRevRefs = "CAdES-X signature MUST contain complete certificate and revocation references";

		internal const string SSigningCertNotFound = "Signing certificate not found";

		internal const string SSignatureInvalid = "Signature is invalid";

		internal const string SNoSignatureFound = "No signature object found";

		internal const string SValidationInformationIncomplete = "Collected validation information is not complete";

		internal const string SCannotModifyValidationTimestampedSignature = "Cannot modify a signature that contains validation timestamps";

		internal const string STimestampDoesNotMatchSource = "Timestamp does not match the timestamped source";

		internal const string SSignatureCannotBeUpgradedToLevel = "Signature cannot be upgraded to the specified level";

		internal const string SOnlyArchivalTimestampsAreAccepted = "Only archival timestamps (version 1-3) are accepted by this method";
	}
}
