/*
 * Exception type for the IMAP client that offers the three usual constructors plus an internal one
 * passing a CoreException to the base class.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

    [Serializable]
	public class SecureBlackboxImapclientException : SecureBlackboxException
	{
		public SecureBlackboxImapclientException() : base()
		{
		}

		public SecureBlackboxImapclientException(string msg) : base (msg)
		{
		}

		public SecureBlackboxImapclientException(string msg, System.Exception e) : base(msg, e)
		{
		}

		internal SecureBlackboxImapclientException(CoreException e) : base (e)
		{
		}
	}
}
