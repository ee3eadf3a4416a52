using System;
using K = SBKMIPConstants.__Global;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// The three storage lists of the built-in server, as GetAttributeValue/SetAttributeValue tell them
	/// apart (0 certificates, 1 keys, anything else data objects; the values of __Global.okCertificate,
	/// okKey, okOther).
	/// </summary>
	internal static class TElKMIPObjectKinds
	{
		public const short okCertificate = __Global.okCertificate;
		public const short okKey = __Global.okKey;
		public const short okOpaqueObject = __Global.okOther;
	}

	/// <summary>The archive selection of GetObjectList (__Global.osAll, osOnline, osArhived).</summary>
	internal static class TElKMIPObjectStatus
	{
		public const short okAll = __Global.osAll;
		public const short okCurrent = __Global.osOnline;
		public const short okObsolete = __Global.osArhived;
	}

	/// <summary>KMIP object states (spec 9.1.3.2.17) under the names the server's state changes use.</summary>
	internal static class TElKMIPObjectState
	{
		public const int osPreActive = K.SB_KMIP_STATE_PRE_ACTIVE;
		public const int osActive = K.SB_KMIP_STATE_ACTIVE;
		public const int osDeactive = K.SB_KMIP_STATE_DEACTIVATED;
		public const int osCompromised = K.SB_KMIP_STATE_COMPROMISED;
		public const int osDestroyed = K.SB_KMIP_STATE_DESTROYED;
		public const int osDestroyedCompromised = K.SB_KMIP_STATE_DESTROYED_COMPROMISED;
	}
}

namespace SBKMIPServer
{
	/// <summary>Object states (KMIP spec 9.1.3.2.17) as the certify handler names them.</summary>
	internal partial class TSBKMIPObjectState
	{
		public const int osPreActive = K.SB_KMIP_STATE_PRE_ACTIVE;
		public const int osActive = K.SB_KMIP_STATE_ACTIVE;
		public const int osDeactivated = K.SB_KMIP_STATE_DEACTIVATED;
	}

	/// <summary>Result reasons (KMIP spec 9.1.3.2.29) as the certify handlers name them.</summary>
	internal static partial class TSBKMIPResultReason
	{
		public const int KMIPerNotFound = K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND;
		public const int KMIPerOperationNotSupported = K.SB_KMIP_RESULT_REASON_OPERATION_NOT_SUPPORTED;
		public const int KMIPerInvalidField = K.SB_KMIP_RESULT_REASON_INVALID_FIELD;
		public const int KMIPerCryptographicFailure = K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE;
		public const int KMIPerPermissionDenied = K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED;
		public const int KMIPerObjectArchived = K.SB_KMIP_RESULT_REASON_OBJECT_ARCHIVED;
		public const int KMIPerGeneralFailure = K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE;
	}
}

namespace SBKMIPCommon
{
	/// <summary>Certificate Request Type (KMIP spec 9.1.3.2.22); crtPKCS9 is the fourth value (PGP).</summary>
	public static class TSBKMIPCertificateRequestType
	{
		public const int crtCRMF = K.SB_KMIP_CERTIFICATE_REQUEST_TYPE_CRMF;
		public const int crtPKCS10 = K.SB_KMIP_CERTIFICATE_REQUEST_TYPE_PKCS10;
		public const int crtPKCS10PEM = K.SB_KMIP_CERTIFICATE_REQUEST_TYPE_PEM;
		public const int crtPKCS9 = K.SB_KMIP_CERTIFICATE_REQUEST_TYPE_PGP;
	}

	/// <summary>Certificate Type (KMIP spec 9.1.3.2.6).</summary>
	public static class TSBKMIPCertificateType
	{
		public const int ctX509 = K.SB_KMIP_CERTIFICATE_TYPE_X509;
		public const int ctPGP = K.SB_KMIP_CERTIFICATE_TYPE_PGP;
	}

	/// <summary>Link Type (KMIP spec 9.1.3.2.20).</summary>
	public static class TSBKMIPLinkType
	{
		public const int ltCertificateLink = K.SB_KMIP_LINK_TYPE_CERTIFICATE;
		public const int ltPublicKeyLink = K.SB_KMIP_LINK_TYPE_PUBLIC_KEY;
		public const int ltPrivateKeyLink = K.SB_KMIP_LINK_TYPE_PRIVATE_KEY;
		public const int ltReplacementObjectLink = K.SB_KMIP_LINK_TYPE_REPLACEMENT_OBJECT;
		public const int ltReplacedObjectLink = K.SB_KMIP_LINK_TYPE_REPLACED_OBJECT;
	}
}
