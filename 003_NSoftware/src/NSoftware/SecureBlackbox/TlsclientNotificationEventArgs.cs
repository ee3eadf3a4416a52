/*
 * Hands an event id and its parameter to notification handlers as read-only strings.
 */
using System;
namespace nsoftware.SecureBlackbox {
    public class TlsclientNotificationEventArgs : System.EventArgs {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;
        #region Event Handler Properties
        /// <summary>
        /// Both values are get-only outside the assembly and are set only through the internal
        /// fields.
        /// </summary>
        public string EventID { get { return _EventID; } }

        public string EventParam { get { return _EventParam; } }
        #endregion
        // constructors
        public TlsclientNotificationEventArgs() : base() { }
    }
}
