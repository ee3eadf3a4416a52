namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnNotification event of PDFSigner class.
   /// </summary>
    public class PdfsignerNotificationEventArgs : EventArgs {

        internal String Charset;
        
        /// <summary>
        /// Identifies which control flow event fired; EventParam carries its details.
        /// </summary>
        internal string _EventID;
        /// <summary>
        ///  The event ID.
        /// </summary>
        public string EventID {
            get {
                return _EventID;
            }
        }

        internal string _EventParam;
        /// <summary>
        ///  The event parameter.
        /// </summary>
        public string EventParam {
            get {
                return _EventParam;
            }
        }



        /// <summary>
        ///   Creates a new PdfsignerNotificationEventArgs object.
        /// </summary>
        public PdfsignerNotificationEventArgs() {}
    }
}
