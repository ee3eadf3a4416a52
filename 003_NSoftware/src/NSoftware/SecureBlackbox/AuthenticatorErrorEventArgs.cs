/*
 * Reports an error as a numeric code and a description, both read-only for handlers.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	public class AuthenticatorErrorEventArgs : System.EventArgs
	{
		internal string Charset;
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
	}

}
