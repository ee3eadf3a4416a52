namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Read-only error data; ErrorCode and Description are set internally.
	/// </summary>
	public class PgpreaderErrorEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal int _ErrorCode; /* int */
		internal string _Description; /* String */

		/// <summary>
		/// Error code.
		/// </summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		/// <summary>
		/// Error description.
		/// </summary>
		public string Description {
			get {
				return _Description;
			}
		}

		public PgpreaderErrorEventArgs() {
		}
	}
}
