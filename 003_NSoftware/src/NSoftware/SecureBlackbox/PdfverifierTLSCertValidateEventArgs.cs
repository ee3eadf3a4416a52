/*
 * Event data for deciding on a TLS server certificate: server name and address are read-only,
 * while Accept is the one value a handler can write back.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class PdfverifierTLSCertValidateEventArgs : EventArgs {
        internal string Charset;

        internal string _ServerHostname;
        public string ServerHostname {
            get {
                return _ServerHostname;
            }
        }

        internal string _ServerIP;
        public string ServerIP {
            get {
                return _ServerIP;
            }
        }

        internal bool _Accept;
        /// <summary>
        /// The setter writes straight to _Accept, which code in this assembly can read once the
        /// handler returns.
        /// </summary>
        public bool Accept {
            get {
                return _Accept;
            }
            set {
                _Accept = value;
            }
        }

    }

}
