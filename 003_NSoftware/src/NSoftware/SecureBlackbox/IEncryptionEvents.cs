namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Only error and notification callbacks are declared here, with the same shapes as on the
	/// other interfaces.
	/// </summary>
	public interface IEncryptionEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
	}
}
