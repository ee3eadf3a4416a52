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
}
