global using sbx200gc = global::ZalreNo.sbx200gc;
global using sbx200gk = global::nsoftware.async.ZalreNo.sbx200gk;

/// <summary>Events of Soapsigner its core (sbx200gg) raises beside the quick signer's: certificate/CRL/OCSP storing, TLS check, notifications.</summary>
public partial interface sbx200gf
{
	void FireNotification(string eventID, string eventParam);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

/// <summary>Events of Soapverifier its core (sbx200gj) raises beside the basic verifier's: XAdES time-stamps, chains, validation data.</summary>
public partial interface sbx200gh
{
	void FireNotification(string eventID, string eventParam);
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
	void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
	void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireRetrieveCertificate(string URI);
	void FireRetrieveCRL(string URI);
	void FireRetrieveOCSPResponse(string URI);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}
