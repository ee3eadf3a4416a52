/*
 * Declares a COM-hidden subclass of sbx200a and a serializable exception whose constructors all
 * forward their arguments to SecureBlackboxException.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutMessageverifierTypeEditor : sbx200a {
		public AboutMessageverifierTypeEditor() : base() { }
	}

	
	[Serializable]
	public class SecureBlackboxOauthclientException : SecureBlackboxException
	{
		public SecureBlackboxOauthclientException() : base() {}

		public SecureBlackboxOauthclientException(string msg) : base(msg) {}

        public SecureBlackboxOauthclientException(string msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// Internal, so only code in this assembly can build one from an sbx200n value.
        /// </summary>
        internal SecureBlackboxOauthclientException(sbx200n e) : base(e) { }
	}



}
#pragma warning restore 1591
