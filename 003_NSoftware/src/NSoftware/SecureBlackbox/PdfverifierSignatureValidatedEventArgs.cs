/*
 * Event data describing a validated signature: signer certificate identifiers and an integer
 * result, each filled through internal fields within the assembly and read-only for handlers.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class PdfverifierSignatureValidatedEventArgs : EventArgs {
        /// <summary>
        /// Charset has no public accessor, so only code inside this assembly can read or set it.
        /// </summary>
        internal string Charset;

        internal string _IssuerRDN;
        public string IssuerRDN {
            get {
                return _IssuerRDN;
            }
        }

        internal byte[] _SerialNumber;
        /// <summary>
        /// The getter hands out the stored array itself, so changes a handler makes to its bytes
        /// also change this instance's data.
        /// </summary>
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

        internal int _ValidationResult;
        public int ValidationResult {
            get {
                return _ValidationResult;
            }
        }

    }

}
