namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Callbacks a component raises while it checks signatures, timestamps and chains. The bool[]
	/// and string[] parameters act as writable slots: a handler sets an element to pass a decision
	/// back, for example whether to validate a signature or the chain. The int results are tagged
	/// with the name of the value set they come from, SignatureValidity or ChainValidity.
	/// ValidationDetails and ChainValidationDetails carry no such tag. Time in
	/// FireTimestampValidated is passed as a string, not a parsed date.
	/// </summary>
	public interface IAVEvents
	{
		// Occurs when a signature is encountered in the document.
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound,
			bool[] ValidateSignature, bool[] ValidateChain);
		
		// Reports the results of signature validation.
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID,
			[sbx200jl("SignatureValidity")] int ValidationResult);
		
		// Occurs when a time stamp token is encountered in the document.
		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound,
			bool[] ValidateSignature, bool[] ValidateChain);
		
		// Reports the results of time stamp token validation.
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time,
			[sbx200jl("SignatureValidity")] int ValidationResult,
			[sbx200jl("ChainValidity")] int ChainValidationResult,
			int ChainValidationDetails);
		
		// Reports the results of the chain validation.
		void FireChainValidated(string SubjectRDN, [sbx200jl("ChainValidity")] int ValidationResult, int ValidationDetails);
		
		// Fires when the component is about to store a certificate, needed for validation purposes.
		void FireStoreCertificate(byte[] Cert, string[] URI);
		
		// Fires when the component is about to store a CRL, needed for validation purposes.
		void FireStoreCRL(byte[] CRL, string[] URI);
		
		// Event fires when the component was asked to store an OCSP response.
		void FireStoreOCSPResponse(byte[] CRL, string[] URI);
		
		// Fires when the component requests a missing certificate.
		void FireRetrieveCertificate(string URI);
		
		// Fires when the component requests a missing CRL.
		void FireRetrieveCRL(string URI);
		
		// Event fires when the component was asked to retrieve an OCSP response for the purposes of
		// validation.
		void FireRetrieveOCSPResponse(string URI);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
		
		// Fires on TLS session establishment.
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

		/// <summary>
		/// Reports an error. This is the only member here without a comment of its own.
		/// </summary>
		void FireError(int ErrorCode, string Description);
	}
}
