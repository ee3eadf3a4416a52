// Declarations of the Tlsclient component that stood in SymmetriccryptoType.cs (moved here unchanged).
namespace nsoftware.SecureBlackbox {
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    [Serializable]
    public class SecureBlackboxTlsclientException : SecureBlackboxException {
        public SecureBlackboxTlsclientException() { }
        public SecureBlackboxTlsclientException(string msg) : base(msg) { }
        public SecureBlackboxTlsclientException(string msg, Exception e) : base(msg, e) { }
        /// <summary>
        /// This overload is internal so that only library code can build the exception from the
        /// internal error type.
        /// </summary>
        internal SecureBlackboxTlsclientException(sbx200n e) : base(e) { }
    }
    /// <summary>
    /// These are the event arguments for the intercept hook. The fields are internal, so only the
    /// library sets OpId, Id and Obj. Charset can also be set publicly.
    /// </summary>
    public class TlsclientSupercoreInterceptEventArgs : EventArgs {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal object _obj;
    
        public int OpId {
            get {
                return _opId;
            }
        } 
        public string Id {
            get {
                return _id;
            }
        } 
        public object Obj {
            get {
                return _obj;
            }
        } 

        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }

        }
    }
}
