/*
 * Event data whose error code and description are read-only to callers but filled through internal
 * fields by this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SftpclientAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal int _ErrorCode;
		internal string _Description;
	}
}
