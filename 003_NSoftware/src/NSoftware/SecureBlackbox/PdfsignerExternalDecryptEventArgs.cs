namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnExternalDecrypt event of PDFSigner class.
   /// </summary>
    public class PdfsignerExternalDecryptEventArgs : EventArgs {

        internal String Charset;
        
        /// <summary>
        /// The handler must keep this value and hand it to ExternalDecrypt so the result is matched
        /// to the right operation.
        /// </summary>
        internal String _OperationId;
        /// <summary>
        ///  Operation identifier, user must pass this value to the ExternalDecrypt method.
        /// </summary>
        /// <remarks> Id of the operation, can be passed back to the component with the ExternalDecrypt method after the decryption has been completed by the external module.</remarks>
        public String OperationId {
            get {
                return _OperationId;
            }
        }

        internal String _Algorithm;
        /// <summary>
        ///  Encryption algorithm used to encrypt Data. Please refer to the PublicKeyAlgorithm field of the Certificate type for namings.
        /// </summary>
        /// <remarks> Encryption algorithm.</remarks>
        public String Algorithm {
            get {
                return _Algorithm;
            }
        }

        internal String _Pars;
        /// <summary>
        ///   Additional parameters of the algorithm.
        /// </summary>
        public String Pars {
            get {
                return _Pars;
            }
        }

        internal String _EncryptedData;
        /// <summary>
        ///  Data to be decrypted.
        /// </summary>
        /// <remarks> Data to be decrypted.</remarks>
        public String EncryptedData {
            get {
                return _EncryptedData;
            }
        }

        /// <summary>
        /// The only writable field here: the handler's decrypted result goes back to the component
        /// through this setter.
        /// </summary>
        internal String _Data;
        /// <summary>
        /// Data decrypted by external module.
        /// </summary>
        /// <remarks> User must assign data that has been decrypted by the user to this parameter.</remarks>
        public String Data {
            get {
                return _Data;
            }
            set {
             _Data = value;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerExternalDecryptEventArgs object.
        /// </summary>
        public PdfsignerExternalDecryptEventArgs() {}
    }
}
