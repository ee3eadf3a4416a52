using System;
using System.Runtime.CompilerServices;
using nsoftware.async;
namespace nsoftware.SecureBlackbox {
#if !NET20 && !NET35
	/// <summary>
    /// The SecureBlackboxSoapclientException Type.
    /// </summary>
#endif
    [Serializable]
    public class SecureBlackboxSoapclientException : SecureBlackboxException {

        /// <summary>
        /// Create an exception without a message.
        /// </summary>
        public SecureBlackboxSoapclientException() : base() { }
        /// <summary>
        /// Create an exception with a message.
        /// </summary>
        public SecureBlackboxSoapclientException(string msg) : base(msg) { }
        /// <summary>
        /// Create an exception with a message and inner Exception.
        /// </summary>
        public SecureBlackboxSoapclientException(string msg, Exception e) : base(msg, e) { }
        internal SecureBlackboxSoapclientException(sbx200n e) : base(e) { }
    }
}
