/*
 * Holds a read-only error code and description. Code in the same assembly fills them through
 * internal fields, and handlers can only read them.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierAsyncCompletedEventArgs : EventArgs {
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
