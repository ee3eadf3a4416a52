namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Event data raised when the input holds more than one file.
	/// </summary>
	public class PgpreaderMultipleFilesFoundEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal string _TarFilename; /* String */
		/// <summary>
		/// Written by the handler; setting it to false stops file extraction.
		/// </summary>
		internal bool _Proceed; /* Boolean */

		/// <summary>
		/// Tar archive filename.
		/// </summary>
		public string TarFilename {
			get {
				return _TarFilename;
			}
		}

		/// <summary>
		/// Set this parameter to False to stop file extraction.
		/// </summary>
		public bool Proceed {
			get {
				return _Proceed;
			}
			set {
				_Proceed = value;
			}
		}

		public PgpreaderMultipleFilesFoundEventArgs() {
		}
	}
}
