using SBX509Ext;
using K = SBKMIPConstants.__Global;

namespace SBKMIPCommon
{
	/// <summary>Object Type (KMIP spec 9.1.3.2.12), as KMIPClientCore names the values.</summary>
	public static class TSBKMIPObjectType
	{
		public const int otCertificate = K.SB_KMIP_OBJECT_TYPE_CERTIFICATE;
		public const int otSymmetricKey = K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY;
		public const int otPublicKey = K.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY;
		public const int otPrivateKey = K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY;
	}

	/// <summary>Result Status (KMIP spec 9.1.3.2.28).</summary>
	public static class TSBKMIPResultStatus
	{
		public const int rsSuccess = K.SB_KMIP_RESULT_STATUS_SUCCESS;
		public const int rsOperationFailed = K.SB_KMIP_RESULT_STATUS_FAILED;
	}

	/// <summary>Validity Indicator (KMIP spec 9.1.3.2.23).</summary>
	public static class TSBKMIPValidityIndicator
	{
		public const int viValid = K.SB_KMIP_VALIDITY_INDICATOR_VALID;
		public const int viInvalid = K.SB_KMIP_VALIDITY_INDICATOR_INVALID;
		public const int viUnknown = K.SB_KMIP_VALIDITY_INDICATOR_UNKNOWN;
	}

	public partial class __Global
	{
		/// <summary>
		/// The KMIP usage mask of the key usage a certificate request asks for (its requested extensions), by the
		/// same mapping as GetCertificateKeyUsage; a request without the key usage extension allows every usage.
		/// </summary>
		public static int GetCertificateRequesKeyUsage(SBPKCS10.TElCertificateRequest Request)
		{
			TElCertificateExtensions Exts = Request.Extensions;
			bool Present = Exts != null && (Exts.Included & KeyUsageIncluded) != 0;
			TElKeyUsageExtension U = Present ? Exts.KeyUsage : null;
			int Result = 0;
			if (!Present || U.DigitalSignature)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY;
			if (!Present || U.NonRepudiation)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CONTENT_COMMITMENT;
			if (!Present || U.KeyEncipherment)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_WRAP_KEY | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_UNWRAP_KEY;
			if (!Present || U.DataEncipherment)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_ENCRYPT | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DECRYPT;
			if (!Present || U.KeyAgreement)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_KEY_AGREEMENT;
			if (!Present || U.KeyCertSign)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CERTIFICATE_SIGN;
			if (!Present || U.CRLSign)
				Result |= K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CRL_SIGN;
			return Result;
		}
	}
}

namespace SBKMIPClient
{
	/// <summary>Key Format Type (KMIP spec 9.1.3.2.3): the further values KMIPClientCore registers keys in.</summary>
	internal partial class TSBKMIPKeyFormatType
	{
		public const int kftRaw = K.SB_KMIP_KEY_FORMAT_TYPE_RAW;
		public const int kftPKCS1 = K.SB_KMIP_KEY_FORMAT_TYPE_PKCS1;
		public const int kftTransparentDSAPrivateKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PRIVATE_KEY;
		public const int kftTransparentDSAPublicKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DSA_PUBLIC_KEY;
		public const int kftTransparentDHPrivateKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PRIVATE_KEY;
		public const int kftTransparentDHPublicKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_DH_PUBLIC_KEY;
		public const int kftTransparentECPrivateKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PRIVATE_KEY;
		public const int kftTransparentECPublicKey = K.SB_KMIP_KEY_FORMAT_TYPE_TRANSPARENT_EC_PUBLIC_KEY;
	}
}
