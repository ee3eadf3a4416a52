namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnDecryptionInfoNeeded event of PDFSigner class.
   /// </summary>
    public class PdfsignerDecryptionInfoNeededEventArgs : EventArgs {

        internal String Charset;
                /// <summary>
                /// Defaults to false, so decryption proceeds unless the handler sets it to true.
                /// </summary>
                internal bool _CancelDecryption;
        /// <summary>
        ///  Set this parameter to abort the decryption.
        /// </summary>
        /// <remarks> Set this parameter to True to report that the correct password was not found and the decryption should not happen.</remarks>
        public bool CancelDecryption {
            get {
                return _CancelDecryption;
            }
            set {
              _CancelDecryption = value;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerDecryptionInfoNeededEventArgs object.
        /// </summary>
        public PdfsignerDecryptionInfoNeededEventArgs() {}
    }
}
