namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;

    /// <summary>
    /// SecureBlackboxPdfsignerException is thrown whenever an error has occurred in the PDFSigner component.
    /// </summary>
    [Serializable]
    public class SecureBlackboxPdfsignerException : SecureBlackboxException {
        /// <summary>
        /// Exposes a default constructor.
        /// </summary>
        public SecureBlackboxPdfsignerException() : base() {
        }

        /// <summary>
        /// Exposes a constructor that takes a message as input.
        /// </summary>
        /// <param name="msg">Description of the exception.</param>
        public SecureBlackboxPdfsignerException(string msg) : base(msg) {
        }

        /// <summary>
        /// Exposes a constructor that takes a message and an inner exception as inputs.
        /// </summary>
        /// <param name="msg">Description of the exception.</param>
        /// <param name="e">Runtime exception.</param>
        public SecureBlackboxPdfsignerException(string msg, Exception e) : base(msg, e) {
        }

        /// <summary>
        /// Takes a sbbException as an input.
        /// </summary>
        internal SecureBlackboxPdfsignerException(sbx200n e) : base(e) {
        }
    }
}
