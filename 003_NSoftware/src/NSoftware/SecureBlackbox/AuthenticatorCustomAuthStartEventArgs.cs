/*
 * Passed when a custom authentication method starts. UserID and AuthMethod are read-only, while
 * AuthMethodPars and AuthMethodData can be set by the handler.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorCustomAuthStartEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _UserID;
		public string UserID { get { return _UserID; } }
		internal string _AuthMethod;
		public string AuthMethod { get { return _AuthMethod; } }
		internal string _AuthMethodPars;
		public string AuthMethodPars { get { return _AuthMethodPars; } set { _AuthMethodPars = value; } }
		internal string _AuthMethodData;
		public string AuthMethodData { get { return _AuthMethodData; } set { _AuthMethodData = value; } }
	}

}
