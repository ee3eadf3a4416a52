using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The exception that is thrown when an error occurs while using Websocketserver.
    /// </summary>
    [Serializable]
    public class SecureBlackboxWebsocketserverException : SecureBlackboxException {   
    
        /// <summary>
        /// Creates a new SecureBlackboxWebsocketserverException.
        /// </summary>
        public SecureBlackboxWebsocketserverException() { }

        /// <summary>
        /// Creates a new SecureBlackboxWebsocketserverException.
        /// </summary>
        public SecureBlackboxWebsocketserverException(String msg) : base(msg) { }

        /// <summary>
        /// Creates a new SecureBlackboxWebsocketserverException.
        /// </summary>
        public SecureBlackboxWebsocketserverException(String msg, Exception e) : base(msg, e) { }

        /// <summary>
        /// Creates a new SecureBlackboxWebsocketserverException from a SecureBlackboxException.
        /// </summary>
        internal SecureBlackboxWebsocketserverException(sbx200n sbe) : base(sbe) { }
    }
}
