/*
 * Hands an error code and a description to error handlers, read-only outside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Charset is kept alongside the other fields but is not used by any member shown here.
    /// </summary>
    public class TlsclientErrorEventArgs : System.EventArgs {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;
        #region Event Handler Properties
        public int ErrorCode { get { return _ErrorCode; } }

        public string Description { get { return _Description; } }
        #endregion
        // constructors
        public TlsclientErrorEventArgs() : base() { }
    }
}
