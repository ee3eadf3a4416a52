using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>Basic exception class for SFTPServer errors.</summary>
    [Serializable()]
    public class SecureBlackboxSftpserverException : SecureBlackboxException {
        public SecureBlackboxSftpserverException() {}
        public SecureBlackboxSftpserverException(string msg) : base(msg) {}
        public SecureBlackboxSftpserverException(string msg, Exception e) : base (msg, e) {}
        /// <summary>
        /// Only library code can build one from a core exception (sbx200n), keeping that type out of the public
        /// surface.
        /// </summary>
        internal SecureBlackboxSftpserverException(sbx200n e) : base(e) {}
    }

}
