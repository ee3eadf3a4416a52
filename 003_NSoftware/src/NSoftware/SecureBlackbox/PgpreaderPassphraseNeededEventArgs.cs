namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Event data asking for a passphrase not tied to a named key.
	/// </summary>
	public class PgpreaderPassphraseNeededEventArgs : System.EventArgs {
		internal string Charset; /* String */
		/// <summary>
		/// Written by the handler with the passphrase to try.
		/// </summary>
		internal string _Passphrase; /* String */
		/// <summary>
		/// Written by the handler to skip this attempt.
		/// </summary>
		internal bool _Skip; /* Boolean */

		/// <summary>
		/// Passphrase is given here.
		/// </summary>
		public string Passphrase {
			get {
				return _Passphrase;
			}
			set {
				_Passphrase = value;
			}
		}

		/// <summary>
		/// Use this option to skip the passphrase attempt.
		/// </summary>
		public bool Skip {
			get {
				return _Skip;
			}
			set {
				_Skip = value;
			}
		}

		public PgpreaderPassphraseNeededEventArgs() {
		}
	}
}
