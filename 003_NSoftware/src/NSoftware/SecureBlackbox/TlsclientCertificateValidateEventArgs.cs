/*
 * Passes an address to handlers of a certificate validation event, together with an accept flag
 * that a handler may change.
 */
using System;
namespace nsoftware.SecureBlackbox {
    public class TlsclientCertificateValidateEventArgs : System.EventArgs {
        internal string Charset;
        internal string _Address;
        internal bool _Accept;
        #region Event Handler Properties
        public string Address { get { return _Address; } }

        /// <summary>
        /// Accept is the only writable property here; Address is get-only to handlers outside the
        /// assembly.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
        #endregion
        // constructors
        public TlsclientCertificateValidateEventArgs() : base() { }
    }
}
