namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnExternalSign event of PDFSigner class.
   /// </summary>
    public class PdfsignerExternalSignEventArgs : EventArgs {

        internal String Charset;
        
        /// <summary>
        /// Must be passed back to ExternalSign so the signed result is tied to this request.
        /// </summary>
        internal String _OperationId;
        /// <summary>
        ///  Operation identifier (must be passed to the ExternalSign method).
        /// </summary>
        public String OperationId {
            get {
                return _OperationId;
            }
        }

        internal String _HashAlgorithm;
        /// <summary>
        /// Hash algorithm used to hash the signed data.
        /// </summary>
        public String HashAlgorithm {
            get {
                return _HashAlgorithm;
            }
        }

        internal String _Pars;
        /// <summary>
        ///   Additional parameters of the signature algorithm.
        ///  </summary>
        public String Pars {
            get {
                return _Pars;
            }
        }

        internal String _Data;
        /// <summary>
        /// Data to be signed externally.
        /// </summary>
        public String Data {
            get {
                return _Data;
            }
        }

        /// <summary>
        /// Stays null unless the handler assigns the signature produced externally.
        /// </summary>
        internal String _SignedData;
        /// <summary>
        /// The signed data results.
        /// </summary>
        /// <remarks> During the callback handling the user must ensure that this property stores the signed data result.</remarks>
        public String SignedData {
            get {
                return _SignedData;
            }
            set {
             _SignedData = value;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerExternalSignEventArgs object.
        /// </summary>
        public PdfsignerExternalSignEventArgs() {}
    }
}
