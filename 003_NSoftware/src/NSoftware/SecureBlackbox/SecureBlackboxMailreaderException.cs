/*
 * Mail-reader-specific exception; each constructor delegates to SecureBlackboxException.
 */
using System;

namespace nsoftware.SecureBlackbox {
    // Mailreader-specific exception
    [Serializable()]
    public class SecureBlackboxMailreaderException : SecureBlackboxException {

        public SecureBlackboxMailreaderException() : base() {}

        public SecureBlackboxMailreaderException(string msg) : base(msg) {}

        public SecureBlackboxMailreaderException(string msg, Exception e) : base(msg, e) {}

        /// <summary>
        /// The internal constructor wraps an sbx200n, so library failures can be rethrown as this
        /// type.
        /// </summary>
        internal SecureBlackboxMailreaderException(sbx200n e) : base(e){}
    }
}
