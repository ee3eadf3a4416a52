/*
 * Event data raised for a timestamp that was found: it carries the timestamp signer's certificate
 * identifiers and whether that certificate was found. Handlers can read those values but not
 * change them. Two writable flags let a handler choose whether to validate the timestamp and its
 * chain.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class PdfverifierTimestampFoundEventArgs : EventArgs {
        internal string Charset;

        internal string _IssuerRDN;
        public string IssuerRDN {
            get {
                return _IssuerRDN;
            }
        }

        internal byte[] _SerialNumber;
        public byte[] SerialNumber {
            get {
                return _SerialNumber;
            }
        }

        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID {
            get {
                return _SubjectKeyID;
            }
        }

        /// <summary>
        /// This flag is read-only, unlike the two validation flags below it.
        /// </summary>
        internal bool _CertFound;
        public bool CertFound {
            get {
                return _CertFound;
            }
        }

        internal bool _ValidateTimestamp;
        /// <summary>
        /// The setter writes to an internal field, so code in this assembly can read the handler's
        /// choice.
        /// </summary>
        public bool ValidateTimestamp {
            get {
                return _ValidateTimestamp;
            }
            set {
                _ValidateTimestamp = value;
            }
        }

        internal bool _ValidateChain;
        /// <summary>
        /// This flag is kept separate from ValidateTimestamp, so a handler can set either one
        /// alone.
        /// </summary>
        public bool ValidateChain {
            get {
                return _ValidateChain;
            }
            set {
                _ValidateChain = value;
            }
        }

    }

}
