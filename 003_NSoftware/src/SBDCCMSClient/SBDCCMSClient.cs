/*
 * Holds the public "pkcs7" signature type string and one internal message text.
 */
using SBDC;
using SBX509;
using SBCMS;

namespace SBDCCMSClient
{

	public static class __Global 	{
		public const string SB_DC_SIGTYPE_PKCS7		= "pkcs7";
		internal const string SNoSigningCertificateFound = "No signing certificate found";

	}
}
