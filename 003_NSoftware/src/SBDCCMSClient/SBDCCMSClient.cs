using SBDC;
using SBX509;
using SBCMS;

namespace SBDCCMSClient
{
	/// <summary>
	/// Called with the CMS signature after signing.
	/// </summary>
	public delegate void TSBDCAfterCMSSignEvent(object Sender, TElCMSSignature Sig);
	/// <summary>
	/// Called with the CMS signature before signing, while it can still be changed.
	/// </summary>
	public delegate void TSBDCBeforeCMSSignEvent(object Sender, TElCMSSignature Sig);

	public static class __Global 	{
		/// <summary>
		/// Signature type identifier for PKCS#7 signing.
		/// </summary>
		public const string SB_DC_SIGTYPE_PKCS7		= "pkcs7";
		internal const string SNoSigningCertificateFound = "No signing certificate found";

	}
}
