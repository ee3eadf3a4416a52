namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnRecipientFound event of PDFSigner class.
   /// </summary>
    public class PdfsignerRecipientFoundEventArgs : EventArgs {

        internal String Charset;
        
        internal String _IssuerRDN;
        /// <summary>
        /// Issuer's name of the certificate.
        /// </summary>
        public String IssuerRDN {
            get {
                return _IssuerRDN;
            }
        }

        /// <summary>
        /// Returned without copying, so changes a caller makes to the array show in this event
        /// data.
        /// </summary>
        internal byte[] _SerialNumber;
        /// <summary>
        /// Certificate's serial number.
        /// </summary>
        public byte[] SerialNumber {
            get {
                return _SerialNumber;
            }
        }

        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Subject key identifier of the certificate.
        /// </summary>
        public byte[] SubjectKeyID {
            get {
                return _SubjectKeyID;
            }
        }

        /// <summary>
        /// False means the recipient entry exists but no matching certificate was found for it.
        /// </summary>
        internal bool _CertFound;
        /// <summary>
        /// Notifies whether the recipient's certificate has been found.
        /// </summary>
        public bool CertFound {
            get {
                return _CertFound;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerRecipientFoundEventArgs object.
        /// </summary>
        public PdfsignerRecipientFoundEventArgs() {}
    }
}
