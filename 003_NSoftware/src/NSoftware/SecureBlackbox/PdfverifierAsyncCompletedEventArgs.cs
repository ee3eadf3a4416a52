/*
 * Holds an error code and description as event data; code in this assembly fills the internal
 * fields, and subscribers can only read them.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class PdfverifierAsyncCompletedEventArgs : EventArgs {
        internal int _ErrorCode;
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal string _Description;
        public string Description {
            get {
                return _Description;
            }
        }

    }

}
