using System;
using SBX509;
using K = SBKMIPConstants.__Global;
using A = SBConstants.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	/// Between KMIP usage masks / signature algorithms and the X.509 key usage / signature algorithm
	/// of certificates (what the built-in server's Certify, Re-certify and Register record).
	/// </summary>
	public partial class __Global
	{
		/// <summary>Bit 2 of TElCertificateExtensions.Included: the key usage extension.</summary>
		private const int KeyUsageIncluded = 4;

		/// <summary>
		/// Sets the certificate's key usage from a KMIP usage mask: Sign/Verify digital signature,
		/// Content Commitment non-repudiation, Wrap/Unwrap key encipherment, Encrypt/Decrypt data
		/// encipherment, Key Agreement, Certificate Sign, CRL Sign. A mask naming none of them leaves
		/// the certificate without the extension.
		/// </summary>
		public static void SetCertificateKeyUsage(int Mask, TElX509Certificate Cert)
		{
			SBX509Ext.TElKeyUsageExtension U = Cert.Extensions.KeyUsage;
			U.DigitalSignature = (Mask & (K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY)) != 0;
			U.NonRepudiation = (Mask & K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CONTENT_COMMITMENT) != 0;
			U.KeyEncipherment = (Mask & (K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_WRAP_KEY | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_UNWRAP_KEY)) != 0;
			U.DataEncipherment = (Mask & (K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_ENCRYPT | K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DECRYPT)) != 0;
			U.KeyAgreement = (Mask & K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_KEY_AGREEMENT) != 0;
			U.KeyCertSign = (Mask & K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CERTIFICATE_SIGN) != 0;
			U.CRLSign = (Mask & K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CRL_SIGN) != 0;
			if (U.DigitalSignature || U.NonRepudiation || U.KeyEncipherment || U.DataEncipherment || U.KeyAgreement || U.KeyCertSign || U.CRLSign)
				Cert.Extensions.Included = Cert.Extensions.Included | KeyUsageIncluded;
			else
				Cert.Extensions.Included = Cert.Extensions.Included & ~KeyUsageIncluded;
		}

		/// <summary>
		/// The KMIP usage mask of a certificate's key usage (the reverse of SetCertificateKeyUsage); a
		/// certificate without the extension, or no certificate, allows every usage the mapping knows.
		/// </summary>
		public static int GetCertificateKeyUsage(TElX509Certificate Cert)
		{
			bool Present = Cert != null && (Cert.Extensions.Included & KeyUsageIncluded) != 0;
			SBX509Ext.TElKeyUsageExtension U = Present ? Cert.Extensions.KeyUsage : null;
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

		/// <summary>The KMIP Digital Signature Algorithm of a certificate signature algorithm, or 0.</summary>
		public static int KMIPSignatureAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case A.SB_ALGORITHM_PKA_RSA_MD2: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_MD2_RSA;
				case A.SB_ALGORITHM_PKA_RSA_MD5: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_MD5_RSA;
				case A.SB_ALGORITHM_PKA_RSA_SHA1: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA1_RSA;
				case A.SB_ALGORITHM_PKA_RSA_SHA224: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA224_RSA;
				case A.SB_ALGORITHM_PKA_RSA_SHA256: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA256_RSA;
				case A.SB_ALGORITHM_PKA_RSA_SHA384: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA384_RSA;
				case A.SB_ALGORITHM_PKA_RSA_SHA512: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_SHA512_RSA;
				case A.SB_ALGORITHM_PKA_RSAPSS: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_RSASSA_PSS;
				case A.SB_ALGORITHM_PKA_DSA_SHA1: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA1;
				case A.SB_ALGORITHM_PKA_DSA_SHA224: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA224;
				case A.SB_ALGORITHM_PKA_DSA_SHA256: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_DSA_SHA256;
				case A.SB_ALGORITHM_PKA_ECDSA_SHA1: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA1;
				case A.SB_ALGORITHM_PKA_ECDSA_SHA224: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA224;
				case A.SB_ALGORITHM_PKA_ECDSA_SHA256: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA256;
				case A.SB_ALGORITHM_PKA_ECDSA_SHA384: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA384;
				case A.SB_ALGORITHM_PKA_ECDSA_SHA512: return K.SB_KMIP_DIGITAL_SIGNATURE_ALGORITHM_ECDSA_SHA512;
				default: return 0;
			}
		}
	}
}
