/*
 * Supplies an operation id, hash algorithm name, parameters and data to a handler as strings, and
 * gives it a settable SignedData slot.
 */
using System;
namespace nsoftware.SecureBlackbox {
    public class TlsclientExternalSignEventArgs : System.EventArgs {
        internal string Charset;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;
        #region Event Handler Properties
        public string OperationId { get { return _OperationId; } }

        public string HashAlgorithm { get { return _HashAlgorithm; } }

        public string Pars { get { return _Pars; } }

        public string Data { get { return _Data; } }

        /// <summary>
        /// SignedData is the only writable property, so it is the one place a handler can store a
        /// value on these arguments.
        /// </summary>
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
        #endregion
        // constructors
        public TlsclientExternalSignEventArgs() : base() { }
    }
}
