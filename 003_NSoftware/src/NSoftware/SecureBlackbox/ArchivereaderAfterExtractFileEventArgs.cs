/*
 * Carries read-only details about a file whose extraction has finished: its data source code, size
 * and path. The library fills these through the internal fields, and Charset has no public
 * accessor.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderAfterExtractFileEventArgs : EventArgs {
		internal int _DataSource;
		internal long _FileSize;
		internal String _Path;
		internal String Charset;

		public int DataSource { get { return _DataSource; } }
		public long FileSize { get { return _FileSize; } }
		public String Path { get { return _Path; } }
	}
}
