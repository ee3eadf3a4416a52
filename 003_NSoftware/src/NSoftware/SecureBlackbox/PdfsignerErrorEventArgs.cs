namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnError event of PDFSigner class.
   /// </summary>
    public class PdfsignerErrorEventArgs : EventArgs {

        internal String Charset;
        
        /// <summary>
        /// Zero means no error; a nonzero value is a code reported together with Description.
        /// </summary>
        internal int _ErrorCode;
        /// <summary>
        ///  An error code.
        /// </summary>
        /// <remarks>If not zero, contains the code of the error that has occurred and that is being 
        ///  reported with the event.
        ///  </remarks>
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal String _Description;
        /// <summary>
        ///  A description of the error.
        /// </summary>
        /// <remarks> Description of the error that has occurred and which is being reported through 
        /// the event.</remarks>
        public String Description {
            get {
                return _Description;
            }
        }

        /// <summary>
        ///   Creates a new PdfsignerErrorEventArgs object.
        /// </summary>
        public PdfsignerErrorEventArgs() {}
    }
}
