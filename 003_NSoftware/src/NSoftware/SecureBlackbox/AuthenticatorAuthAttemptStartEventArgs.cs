/*
 * Reports the start of an authentication attempt; all three values are read-only and are filled
 * through the internal fields.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorAuthAttemptStartEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _UserID;
		public string UserID { get { return _UserID; } }
		internal string _AuthMethod;
		public string AuthMethod { get { return _AuthMethod; } }
		internal string _RemainingAuthMethods;
		public string RemainingAuthMethods { get { return _RemainingAuthMethods; } }
	}

}
