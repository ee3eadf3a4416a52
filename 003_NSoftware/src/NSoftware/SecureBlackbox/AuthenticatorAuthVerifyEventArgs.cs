/*
 * Gives a handler the user, method, token and method data, all read-only. Valid is the only value
 * the handler can set.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorAuthVerifyEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _UserID;
		public string UserID { get { return _UserID; } }
		internal string _AuthMethod;
		public string AuthMethod { get { return _AuthMethod; } }
		internal string _AuthToken;
		public string AuthToken { get { return _AuthToken; } }
		internal string _AuthMethodData;
		public string AuthMethodData { get { return _AuthMethodData; } }
		internal bool _Valid;
		public bool Valid { get { return _Valid; } set { _Valid = value; } }
	}

}
