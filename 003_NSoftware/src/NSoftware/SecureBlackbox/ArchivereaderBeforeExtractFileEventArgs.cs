/*
 * Passed to a handler before a file is extracted. The handler can change DataSource, redirect
 * output through ExtractionPath, or set Skip, while FileSize and Path stay read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {

	using nsoftware.SecureBlackbox.Base;
	using nsoftware.SecureBlackbox.Async;

	public class ArchivereaderBeforeExtractFileEventArgs : EventArgs {
		internal int _DataSource;
		internal long _FileSize;
		internal string _ExtractionPath;
		internal bool _Skip;
		internal String _Path;
		internal String Charset;

		public int DataSource { get { return _DataSource; } set { _DataSource = value; } }
		public long FileSize { get { return _FileSize; } }
		public string ExtractionPath { get { return _ExtractionPath; } set { _ExtractionPath = value; } }
		/// <summary>
		/// The setter writes the same internal field that the library assigns, so a handler's value
		/// replaces the one first supplied.
		/// </summary>
		public bool Skip { get { return _Skip; } set { _Skip = value; } }
		public String Path { get { return _Path; } }
	}
}
