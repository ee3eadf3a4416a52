/*
 * Carries the result of one authentication attempt to a handler. UserID and AuthMethod are
 * read-only, while AuthRes and RemainingAuthMethods have setters so the handler can change them.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorAuthAttemptResultEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _UserID;
		public string UserID { get { return _UserID; } }
		internal string _AuthMethod;
		public string AuthMethod { get { return _AuthMethod; } }
		internal int _AuthRes;
		public int AuthRes { get { return _AuthRes; } set { _AuthRes = value; } }
		internal string _RemainingAuthMethods;
		public string RemainingAuthMethods { get { return _RemainingAuthMethods; } set { _RemainingAuthMethods = value; } }
	}

}
