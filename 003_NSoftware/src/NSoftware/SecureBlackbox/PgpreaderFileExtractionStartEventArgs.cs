namespace nsoftware.SecureBlackbox {
	using System;
	using System.IO;

	/// <summary>
	/// Read-only data raised as a file starts to be extracted.
	/// </summary>
	public class PgpreaderFileExtractionStartEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal string _Filename; /* String */
		/// <summary>
		/// Kept as a string, not a DateTime.
		/// </summary>
		internal string _Timestamp; /* String */

		/// <summary>
		/// File name.
		/// </summary>
		public string Filename {
			get {
				return _Filename;
			}
		}

		/// <summary>
		/// Time stamp.
		/// </summary>
		public string Timestamp {
			get {
				return _Timestamp;
			}
		}

		public PgpreaderFileExtractionStartEventArgs() {
		}
	}
}
