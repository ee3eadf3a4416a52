/*
 * Declares the mail writer's exception type, forwarding each constructor to
 * SecureBlackboxException. The CoreException overload is internal, so only code in this assembly
 * can use it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

    [Serializable]
    public class SecureBlackboxMailwriterException : SecureBlackboxException {
        public SecureBlackboxMailwriterException() { }
        public SecureBlackboxMailwriterException(string msg) : base(msg) { }
        public SecureBlackboxMailwriterException(string msg, Exception e) : base(msg, e) { }
        internal SecureBlackboxMailwriterException(CoreException e) : base(e) { }
    }
}
