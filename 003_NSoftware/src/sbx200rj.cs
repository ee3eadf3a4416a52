using System.IO;
using nsoftware.SecureBlackbox;

/// <summary>
/// The glue's name for the security object loader (nsoftware.SecureBlackbox.SecurityObjectLoader): loads
/// certificates (b), keys, certificate-and-key pairs, CRLs, OCSP responses and certificate requests (a) from files,
/// streams and buffers. Every member hands on to the loader's method of the same job.
/// </summary>
internal static class sbx200rj
{
	public static void b(SBX509.TElX509Certificate A_0, string A_1, string A_2) { SecurityObjectLoader.LoadCertificateFromFile(A_0, A_1, A_2); }
	public static void b(SBX509.TElX509Certificate A_0, Stream A_1, string A_2) { SecurityObjectLoader.LoadCertificateFromStream(A_0, A_1, A_2); }
	public static void b(SBX509.TElX509Certificate A_0, byte[] A_1, int A_2, int A_3, string A_4) { SecurityObjectLoader.LoadCertificateFromBuffer(A_0, A_1, A_2, A_3, A_4); }

	public static void a(SBX509.TElX509Certificate A_0, string A_1, string A_2) { SecurityObjectLoader.LoadKeyFromFile(A_0, A_1, A_2); }
	public static void a(SBX509.TElX509Certificate A_0, Stream A_1, string A_2) { SecurityObjectLoader.LoadKeyFromStream(A_0, A_1, A_2); }
	public static void a(SBX509.TElX509Certificate A_0, byte[] A_1, int A_2, int A_3, string A_4) { SecurityObjectLoader.LoadKeyFromBuffer(A_0, A_1, A_2, A_3, A_4); }

	public static void a(SBX509.TElX509Certificate A_0, string A_1, string A_2, string A_3) { SecurityObjectLoader.LoadCertificateAndKeyFromFile(A_0, A_1, A_2, A_3); }
	public static void a(SBX509.TElX509Certificate A_0, Stream A_1, Stream A_2, string A_3) { SecurityObjectLoader.LoadCertificateAndKeyFromStream(A_0, A_1, A_2, A_3); }
	public static void a(SBX509.TElX509Certificate A_0, byte[] A_1, int A_2, int A_3, byte[] A_4, int A_5, int A_6, string A_7) { SecurityObjectLoader.LoadCertificateAndKeyFromBuffer(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7); }

	public static void a(SBCRL.TElCertificateRevocationList A_0, string A_1) { SecurityObjectLoader.LoadCRLFromFile(A_0, A_1); }
	public static void a(SBCRL.TElCertificateRevocationList A_0, Stream A_1) { SecurityObjectLoader.LoadCRLFromStream(A_0, A_1); }
	public static void a(SBCRL.TElCertificateRevocationList A_0, byte[] A_1, int A_2, int A_3) { SecurityObjectLoader.LoadCRLFromBuffer(A_0, A_1, A_2, A_3); }

	public static void a(SBOCSPClient.TElOCSPResponse A_0, string A_1) { SecurityObjectLoader.LoadOCSPResponseFromFile(A_0, A_1); }
	public static void a(SBOCSPClient.TElOCSPResponse A_0, Stream A_1) { SecurityObjectLoader.LoadOCSPResponseFromStream(A_0, A_1); }
	public static void a(SBOCSPClient.TElOCSPResponse A_0, byte[] A_1, int A_2, int A_3) { SecurityObjectLoader.LoadOCSPResponseFromBuffer(A_0, A_1, A_2, A_3); }

	public static void a(SBPKCS10.TElCertificateRequest A_0, string A_1) { SecurityObjectLoader.LoadRequestFromFile(A_0, A_1); }
	public static void a(SBPKCS10.TElCertificateRequest A_0, Stream A_1) { SecurityObjectLoader.LoadRequestFromStream(A_0, A_1); }
	public static void a(SBPKCS10.TElCertificateRequest A_0, byte[] A_1, int A_2, int A_3) { SecurityObjectLoader.LoadRequestFromBuffer(A_0, A_1, A_2, A_3); }
}
