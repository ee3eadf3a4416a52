using System;

/// <summary>
/// Events of the Authenticode verifier core (Nsoftware.DNSSDK200.AuthenticodeVerifierImpl) that its owner receives: the
/// shapes of the core's calls (signer/time-stamp found, with validate flags to set; validation results; TLS certificate).
/// </summary>
public interface sbx200as
{
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
	void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}

public partial class TimestampInfo
{
	/// <summary>Sets the time of the summary (setTimeValue), as the verifier cores set a time-stamp's signing time.</summary>
	public void a(DateTime A_0)
	{
		setTimeValue(A_0);
	}
}
