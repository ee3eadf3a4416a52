namespace nsoftware.SecureBlackbox {
	using System;

  /// <summary>
  /// Reports the result of an asynchronous call.
  /// </summary>
	public class PgpreaderAsyncCompletedEventArgs : System.EventArgs {
		/// <summary>
		/// Filled in when an error occurs.
		/// </summary>
		internal int _ErrorCode; /* int */
		/// <summary>
		/// Filled in when an error occurs; these two fields report the asynchronous call's result.
		/// </summary>
		internal string _Description; /* String */

	  /// <summary>
	  /// The error code, if an error occurs.
	  /// </summary>
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

    /// <summary>
    /// The error text, if an error occurs.
    /// </summary>
		public string Description {
			get {
				return _Description;
			}
		}

		public PgpreaderAsyncCompletedEventArgs() {
		}
	}
}
