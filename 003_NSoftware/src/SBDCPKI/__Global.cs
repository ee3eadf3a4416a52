/*
 * Holds a single internal message text for a missing signing certificate.
 */
namespace SBDCPKI
{
	public static class __Global 	{
		internal const string SNoSigningCertificate = "No signing certificate";

	}
}
