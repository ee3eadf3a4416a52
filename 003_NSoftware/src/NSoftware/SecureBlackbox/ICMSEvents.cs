namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// CMS signature callbacks. Unlike the other interfaces, the ValidationResult of
	/// FireSignatureValidated is tagged XMLSignatureValidity. The ValidateSignature and
	/// ValidateChain arrays let a handler pass choices back.
	/// </summary>
	public interface ICMSEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
		
		// Occurs whenever a source signature is found in CMS message.
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
		
		// Occurs during signature validation iteration.
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [sbx200jl("XMLSignatureValidity")] int ValidationResult);
	}
}
