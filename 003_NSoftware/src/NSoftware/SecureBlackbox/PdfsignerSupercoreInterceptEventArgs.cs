namespace nsoftware.SecureBlackbox {
using System;
using System.Security.Permissions;
   /// <summary>
   /// The event data used by OnSupercoreIntercept event of PDFSigner class.
   /// </summary>
    public class PdfsignerSupercoreInterceptEventArgs : EventArgs {

        /// <summary>
        /// Text encoding used for string values carried by this event; unlike the other argument
        /// classes, it is writable by the handler.
        /// </summary>
        internal String _charset;

        internal int _opId;
        /// <summary>
        /// Identifier of the operation that raised the callback.
        /// </summary>
        public int OpId {
            get { return _opId; }
        }

        internal string _id;
        /// <summary>
        /// String identifier of the event.
        /// </summary>
        public string Id {
            get { return _id; }
        }

        /// <summary>
        /// Passed through without wrapping, so the handler receives the core object itself.
        /// </summary>
        internal object _obj;
        /// <summary>
        /// A reference to a core API object.
        /// </summary>
        public object Obj {
            get { return _obj; }
        }

        /// <summary>
        /// The current string transporting encoding.
        /// </summary>
        public String Charset {
            get {
              return _charset;
            }
            set {
              _charset = value;
            }
        }


        /// <summary>
        ///   Creates a new PdfsignerSupercoreInterceptEventArgs object.
        /// </summary>
        public PdfsignerSupercoreInterceptEventArgs() {}
    }
}
