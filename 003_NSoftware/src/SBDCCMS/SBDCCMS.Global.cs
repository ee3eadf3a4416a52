/*
 * Declares two events for the CMS signing flow along with internal message texts.
 * SSigningFailedInt carries a {0} slot for the error code.
 */
using SBTSPClient;
using SBCMS;
using SBDC;
using SBSubjectValidityInfo;

namespace SBDCCMS
{
	public delegate void TSBDCCMSPreparedEvent(object Sender, TElSignedCMSMessage Msg);
	/// <summary>
	/// TSPClient and Success are passed by ref, so a handler hands back the client object and
	/// reports whether it found one.
	/// </summary>
	public delegate void TSBDCCMSTSPClientNeededEvent(object Sender, byte[] TSPServiceID, ref TElCustomTSPClient TSPClient, ref bool Success);

	public static class __Global 	{
		internal const string SNoSigningCertificate = "No signing certificate";
		internal const string SFailedToAcquireTSPClient = "Failed to acquire a TSP client object";
		internal const string SUnsupportedSignatureForm = "Unsupported signature form";
		internal const string SOriginatorCertificateNotFound = "Originator's certificate was not found";
		internal const string SInvalidSignature = "Invalid signature";
		internal const string SOriginatorCertificateValidationFailed = "Failed to validate the originator's certificate";
		internal const string SSigningFailedInt = "Signing failed (error code: {0})";

	}
}
