global using sbx200hb = global::nsoftware.SecureBlackbox.sbx200hb;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The XML verifier's events also carry the core's notifications (the XAdES verifier core reports a time-stamp request so).</summary>
	public partial interface sbx200hc
	{
		void FireNotification(string eventID, string eventParam);
	}

	/// <summary>Events of Xadesverifier the XAdES verifier core (sbx200hd) raises, beside the XML verifier's.</summary>
	public interface sbx200hb : sbx200hc
	{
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
}
