// The mail reader core (nsoftware.SecureBlackbox.sbx200cq) raises its owner's security events through this interface:
// the Fire* calls of sbx200cq.cs with the signatures the Mailreader event args carry.

/// <summary>Events of the mail reader core's owner (decryption info, signature found/validated, chain validated).</summary>
public interface sbx200cp
{
	void FireDecryptionInfoNeeded(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
}
