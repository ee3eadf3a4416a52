namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Connection lifecycle callbacks. ConnectionID ties FireConnect, FireSessionEstablished,
	/// FireSessionClosed, FireDisconnect and FireExternalSign to one client. FireAccept has no
	/// ConnectionID, only the remote address and port, and a handler answers through Accept.
	/// FireExternalSign returns its output through SignedData.
	/// </summary>
	public interface ICANEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Fires when the incoming connection is about to be accepted.
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		
		// Fires when a new client connects.
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		
		// Fires when a client disconnects.
		void FireDisconnect(long ConnectionID);
		
		// Fires when a client session is closed.
		void FireSessionClosed(long ConnectionID);
		
		// Fires when a client session is established.
		void FireSessionEstablished(long ConnectionID, string Username);
		
		// Fires when the external hardware signature creation is required.
		void FireExternalSign(
			long ConnectionID, string OperationId, string HashAlgorithm, string Pars,
			string Data, string[] SignedData);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
	}
}
