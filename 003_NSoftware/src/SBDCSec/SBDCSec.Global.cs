/*
 * Declares a pre-sign event and constant aliases for the three TSBDCMDCVerificationResult values.
 * It also holds internal message texts and size constants.
 */
using SBMD;
using SBDC;
using SBPublicKeyCrypto;

namespace SBDCSec
{
    public delegate void TSBDCBeforePKCS1SignEvent(object Sender, TElPublicKeyCrypto Crypto);

	public static class __Global 	{
		public const TSBDCMDCVerificationResult mdcSuccess = TSBDCMDCVerificationResult.mdcSuccess;
		public const TSBDCMDCVerificationResult mdcFailure = TSBDCMDCVerificationResult.mdcFailure;
		public const TSBDCMDCVerificationResult mdcExpired = TSBDCMDCVerificationResult.mdcExpired;
		internal const string SUnknownSignatureType = "Unknown or unsupported signature type";
		internal const string SNoSigningCertificateFound = "No signing certificate found";
		internal const string SEmptyKeyIDNotAllowed = "Empty PSK KeyID is not allowed";
		/// <summary>
		/// These are plain counts: key length 32, salt length 16 and digest length 32.
		/// SB_DC_MDC_VER is a 16-bit ushort that holds 2.
		/// </summary>
		internal const int SB_DC_MDC_KEY_LEN = 32;
		internal const int SB_DC_MDC_SALT_LEN = 16;
		internal const int SB_DC_MDC_MAC_ALGORITHM = 29443;
		internal const int SB_DC_MDC_MAG_DIGEST_LEN = 32;
		internal const ushort SB_DC_MDC_VER = 0x0002;

	}
}
