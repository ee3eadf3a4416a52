/*
 * Declares the signer-prepared and TSP-client-needed event types plus internal message texts. The
 * TSP delegate returns its client and a success flag through ref parameters.
 */
using SBTSPClient;
using SBMessages;
using SBDC;

namespace SBDCPKCS7
{
	public delegate void TSBDCPKCS7SignerPreparedEvent(object Sender, TElMessageSigner Signer);
	public delegate void TSBDCPKCS7TSPClientNeededEvent(object Sender, byte[] TSPServiceID, ref TElCustomTSPClient TSPClient, ref bool Success);

	public static class __Global 	{
		internal const string SNoSigningCertificate = "No signing certificate";
		internal const string SFailedToAcquireTSPClient = "Failed to acquire a TSP client object";
		internal const string SSigningFailedInt = "Signing failed (error code: {0})";

	}
}
