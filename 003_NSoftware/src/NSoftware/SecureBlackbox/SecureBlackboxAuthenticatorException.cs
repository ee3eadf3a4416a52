/*
 * Serializable exception for the authenticator. Its public constructors forward a message and an
 * optional inner exception to SecureBlackboxException, and the internal one is built from a
 * CoreException.
 */
namespace nsoftware.SecureBlackbox
{

	using System;

	[Serializable()]
	public class SecureBlackboxAuthenticatorException : nsoftware.SecureBlackbox.SecureBlackboxException
	{
		public SecureBlackboxAuthenticatorException() : base() { }
		public SecureBlackboxAuthenticatorException(string msg) : base(msg) { }
		public SecureBlackboxAuthenticatorException(string msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxAuthenticatorException(CoreException e) : base(e) { }
	}

}
