/*
 * Carries an error code and description to an error handler. Both are set internally and exposed
 * read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		internal String Charset;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
