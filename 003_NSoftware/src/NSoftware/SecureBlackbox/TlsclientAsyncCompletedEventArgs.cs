/*
 * Carries an error code and a description to event handlers as get-only values, set through
 * internal fields from within the same assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
    public class TlsclientAsyncCompletedEventArgs : System.EventArgs {
        internal int _ErrorCode;
        internal string _Description;
        #region Event Handler Properties
        public int ErrorCode { get { return _ErrorCode; } }

        public string Description { get { return _Description; } }
        #endregion
        // constructors
        public TlsclientAsyncCompletedEventArgs() : base() { }
    }
}
