/*
 * Carries a notification as an event ID and a parameter string, both read-only.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorNotificationEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _EventID;
		public string EventID { get { return _EventID; } }
		internal string _EventParam;
		public string EventParam { get { return _EventParam; } }
	}

}
