/*
 * Holds a read-only error code and description for an error event. Charset is kept internally and
 * has no public accessor.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get { return _ErrorCode; }
		}

		public string Description {
			get { return _Description; }
		}
	}

}
