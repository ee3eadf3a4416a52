/*
 * Passed when authentication starts; the handler may replace AuthMethods, while UserID stays
 * read-only.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorAuthStartEventArgs : System.EventArgs
	{
		internal string Charset;
		internal string _UserID;
		public string UserID { get { return _UserID; } }
		internal string _AuthMethods;
		public string AuthMethods { get { return _AuthMethods; } set { _AuthMethods = value; } }
	}

}
