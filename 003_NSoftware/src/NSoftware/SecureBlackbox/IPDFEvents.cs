namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same shapes as the signature, chain and timestamp callbacks elsewhere, plus recipient,
	/// decryption and TLS callbacks. FireTimestampFound names its first array ValidateTimestamp
	/// rather than ValidateSignature, but its position and type match. Each bool[] is a slot a
	/// handler writes its answer into. The validation results carry the SignatureValidity or
	/// ChainValidity tag, and the details arguments stay untagged.
	/// </summary>
	public interface IPDFEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Occurs when the component needs additional data to decrypt the file.
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		
		// Occurs when the component locates a recipient certificate in the message.
		void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
		
		// Occurs when a signature is encountered in the document.
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID,
			bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
		
		// Reports the results of signature validation.
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID,
			[sbx200jl("SignatureValidity")] int ValidationResult);
		
		// Reports the results of the chain validation.
		void FireChainValidated(string SubjectRDN, [sbx200jl("ChainValidity")] int ValidationResult, int ValidationDetails);

		// Fires when a timestamp is found.
		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID,
							bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
		
		// Reports the result of timestamp validation.
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time,
			[sbx200jl("SignatureValidity")] int ValidationResult, [sbx200jl("ChainValidity")] int ChainValidationResult,
			int ChainValidationDetails);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
		
		// Fires on TLS session establishment.
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}
}
