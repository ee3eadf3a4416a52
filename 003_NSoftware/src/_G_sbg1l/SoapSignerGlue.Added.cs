global using sbx200gc = global::ZalreNo.sbx200gc;

/// <summary>Events of Soapsigner its core (sbx200gg) raises beside the quick signer's: certificate/CRL/OCSP storing, TLS check, notifications.</summary>
public partial interface sbx200gf
{
	void FireNotification(string eventID, string eventParam);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}
