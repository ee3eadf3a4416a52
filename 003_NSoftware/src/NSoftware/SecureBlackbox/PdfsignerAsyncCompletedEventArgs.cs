namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by asynchronous completion events of PDFSigner class.
   /// </summary>
    public class PdfsignerAsyncCompletedEventArgs : EventArgs {

        
        /// <summary>
        /// Zero means the asynchronous operation succeeded; otherwise Description holds the error
        /// text.
        /// </summary>
        internal int _ErrorCode;
        /// <summary>
        ///  The error code.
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
        /// The error description.
        /// </summary>
        public String Description {
            get {
                return _Description;
            }
        }

        /// <summary>
        ///   Creates a new PdfsignerAsyncCompletedEventArgs object.
        /// </summary>
        public PdfsignerAsyncCompletedEventArgs() {}
    }
}
