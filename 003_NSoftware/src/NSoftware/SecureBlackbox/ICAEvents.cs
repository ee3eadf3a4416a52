namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Only error and notification callbacks are declared here. These two members recur with the
	/// same signatures on the other interfaces.
	/// </summary>
	public interface ICAEvents
	{
		// Reports an error.
		void FireError(int ErrorCode, string Description);
		
		// Notifies the application about an important event.
		void FireNotification(string EventID, string EventParam);
	}
}
