namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Event data asking the handler for the passphrase of one secret key.
	/// </summary>
	public class PgpreaderKeyPassphraseNeededEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal string _KeyID; /* String */
		internal string _UserID; /* String */
		/// <summary>
		/// Tells whether the key is a main key or a subkey.
		/// </summary>
		internal bool _MainKey; /* Boolean */
		/// <summary>
		/// Written by the handler; the value to try for this key.
		/// </summary>
		internal string _Passphrase; /* String */
		/// <summary>
		/// Written by the handler to skip trying the current passphrase.
		/// </summary>
		internal bool _Skip; /* Boolean */

		/// <summary>
		/// Secret key ID that the passphrase is requested for.
		/// </summary>
		public string KeyID {
			get {
				return _KeyID;
			}
		}

		/// <summary>
		/// User ID of the key.
		/// </summary>
		public string UserID {
			get {
				return _UserID;
			}
		}

		/// <summary>
		/// Specifies whether the key is a main key.
		/// </summary>
		public bool MainKey {
			get {
				return _MainKey;
			}
		}

		/// <summary>
		/// The passphrase to be tried.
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
		/// Use this parameter to skip attempting with the currently used passphrase.
		/// </summary>
		public bool Skip {
			get {
				return _Skip;
			}
			set {
				_Skip = value;
			}
		}

		public PgpreaderKeyPassphraseNeededEventArgs() {
		}
	}
}
