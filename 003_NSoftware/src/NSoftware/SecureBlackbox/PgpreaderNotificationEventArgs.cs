namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Read-only notification data; the meaning of EventParam depends on EventID.
	/// </summary>
	public class PgpreaderNotificationEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal string _EventID; /* String */
		internal string _EventParam; /* String */

		/// <summary>
		/// Event ID.
		/// </summary>
		public string EventID {
			get {
				return _EventID;
			}
		}

		/// <summary>
		/// Event parameter.
		/// </summary>
		public string EventParam {
			get {
				return _EventParam;
			}
		}

		public PgpreaderNotificationEventArgs() {
		}
	}
}
