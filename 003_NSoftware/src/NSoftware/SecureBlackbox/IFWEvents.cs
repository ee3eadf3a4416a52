namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// A handler passes its outcome back through an array argument. CancelDecryption takes the
	/// decision to stop decrypting. SignedData and Data take the result of external signing or
	/// decryption. Accept takes the TLS certificate decision. OperationId and Pars are passed along
	/// with the request, and the handler sees them as they are.
	/// </summary>
	public interface IFWEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Occurs when the component needs additional data to decrypt the file.
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		
		// Occurs when the component locates a recipient certificate in the message.
		void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
		
		// Fires when the external hardware signing is required.
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data,
			string[] SignedData);
		
		// Performs the external decryption with a supportable algorithm.
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData,
			string[] Data);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
		
		// Fires on TLS session establishment.
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}
}
