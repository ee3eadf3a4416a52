/*
 * A SecureBlackboxException subtype whose public constructors take nothing, a message, or a
 * message and inner exception, while an internal one wraps an SbbInternalException.
 */
using System;


namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxMessagesignerException : SecureBlackboxException
	{
        public SecureBlackboxMessagesignerException() { }
        public SecureBlackboxMessagesignerException(string msg) : base(msg) {}
        public SecureBlackboxMessagesignerException(string msg, Exception e) : base(msg, e) { }
      internal SecureBlackboxMessagesignerException(SbbInternalException e) : base(e) { }
	}
}
