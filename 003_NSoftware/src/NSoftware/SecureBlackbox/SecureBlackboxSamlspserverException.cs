/*
 * An exception class whose four constructors each pass their arguments straight to
 * SecureBlackboxException, adding no state.
 */
using System;
namespace nsoftware.SecureBlackbox {
    [Serializable]
    public class SecureBlackboxSamlspserverException : SecureBlackboxException {
        public SecureBlackboxSamlspserverException() : base() {
        }
        public SecureBlackboxSamlspserverException(string msg) : base(msg) {
        }
        public SecureBlackboxSamlspserverException(string msg, Exception e) : base(msg, e) {
        }
        /// <summary>
        /// Internal, so only assembly code can build one from an sbx200n.
        /// </summary>
        internal SecureBlackboxSamlspserverException(sbx200n e) : base(e) {
        }
    }
}
