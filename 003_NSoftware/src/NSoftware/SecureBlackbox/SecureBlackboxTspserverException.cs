using System;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// The exception that is thrown when a TSPServer error occurs.
    /// </summary>
    [Serializable]
    public class SecureBlackboxTspserverException : SecureBlackboxException
    {
        /// <exclude/>
        public SecureBlackboxTspserverException():base() { }
        /// <summary>
        /// Creates an instance of the SecureBlackboxTspserverException exception class.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        public SecureBlackboxTspserverException(string msg) : base(msg) { }
        
        /// <summary>
        /// Creates an instance of the SecureBlackboxTspserverException exception class.
        /// </summary>
        /// <param name="msg">The exception message.</param>
        /// <param name="e">The inner exception.</param>
        public SecureBlackboxTspserverException(string msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// Internal constructor that wraps the core exception (sbx200n) raised by the underlying
        /// Secureblackbox200 layer; callers outside the assembly use the message-based constructors
        /// instead.
        /// </summary>
        internal SecureBlackboxTspserverException(sbx200n e) : base(e) { }
    }
}
