/*
 * Reports the result of an asynchronous archive reader call as an error code and description, both
 * read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
