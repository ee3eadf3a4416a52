/*
 * Gives the CRL manager its own exception type, derived from SecureBlackboxException. The internal
 * constructor wraps an sbx200n, which is how Crlmanager rethrows failures from its inner object.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	#pragma warning disable 1591

	[Serializable]
	public class SecureBlackboxCrlmanagerException : SecureBlackboxException
	{
		public SecureBlackboxCrlmanagerException() : base() { }
		public SecureBlackboxCrlmanagerException(String msg) : base(msg) { }
		public SecureBlackboxCrlmanagerException(String msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxCrlmanagerException(sbx200n e) : base(e) { }
	}

}
