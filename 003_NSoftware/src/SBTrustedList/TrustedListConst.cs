/*
 * Holds integer codes for trusted service statuses and for trusted-list manager errors.
 * ServiceStatusFromString returns the status codes: Unknown (0) for a URI it does not recognise,
 * and None (1) for a null or empty one. Codes 2 to 14 come from URIs under TrustedList/Svcstatus/
 * and 15 to 19 from the shorter Svcstatus/ URIs.
 */
namespace SBTrustedList
{
	public class TrustedListConst
	{
		public const int ServiceStatusUnknown = 0;
		public const int ServiceStatusNone = 1;
		public const int ServiceStatusGranted = 2;
		public const int ServiceStatusWithdrawn = 3;
		public const int ServiceStatusSetByMemberStateSetByNationalLaw = 4;
		public const int ServiceStatusSetByMemberStateDeprecatedByNationalLaw = 5;
		public const int ServiceStatusSetByMemberStateRecognizedAtNationalLevel = 6;
		public const int ServiceStatusSetByMemberStateDeprecatedAtNationalLevel = 7;
		public const int ServiceStatusSetByMemberStateUnderSupervision = 8;
		public const int ServiceStatusSetByMemberStateSupervisionInCessation = 9;
		public const int ServiceStatusSetByMemberStateSupervisionCeased = 10;
		public const int ServiceStatusSetByMemberStateSupervisionRevoked = 11;
		public const int ServiceStatusSetByMemberStateAccredited = 12;
		public const int ServiceStatusSetByMemberStateAccreditationCeased = 13;
		public const int ServiceStatusSetByMemberStateAccreditationRevoked = 14;
		public const int ServiceStatusValidationSchemeMetInAccord = 15;
		public const int ServiceStatusValidationSchemeMetByOperationExpired = 16;
		public const int ServiceStatusValidationSchemeMetBySuspendedOperation = 17;
		public const int ServiceStatusValidationSchemeMetByRevokedOperation = 18;
		public const int ServiceStatusValidationSchemeNotMetInAccord = 19;

		public TrustedListConst() {}
	}

	public class TrustedListManagerErrors
	{
		/// <summary>
		/// The manager error codes share the base 0x1A00000 and count up from 1. ManagerInvalidPath
		/// is therefore 0x1A00001, which is 27262977 in decimal, and a new code would follow as
		/// 0x1A00007.
		/// </summary>
		public const int ManagerInvalidPath = 0x1A00001;
		public const int ManagerKeyUsageMismatch = 0x1A00002;
		public const int TrustedListFileNotFound = 0x1A00003;
		public const int ManagerTLSigAnchorMismatch = 0x1A00004;
		public const int ManagerTLVersionIdentifierUnsupported = 0x1A00005;
		public const int ManagerTLVersionIdentifierNotFound = 0x1A00006;

		public TrustedListManagerErrors() {}
	}
}
