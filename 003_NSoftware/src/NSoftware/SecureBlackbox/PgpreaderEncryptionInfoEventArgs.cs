namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Read-only event data describing how incoming data was encrypted.
	/// </summary>
	public class PgpreaderEncryptionInfoEventArgs : System.EventArgs {
		internal string Charset; /* String */
		/// <summary>
		/// All key IDs come in one string rather than a collection.
		/// </summary>
		internal string _KeyIDs; /* String */
		internal bool _IntegrityProtected; /* Boolean */
		/// <summary>
		/// Indicates that a passphrase was used to encrypt the data.
		/// </summary>
		internal bool _PassphraseUsed; /* Boolean */

		/// <summary>
		/// Key IDs used to encrypt data.
		/// </summary>
		public string KeyIDs {
			get {
				return _KeyIDs;
			}
		}

		/// <summary>
		/// Determines whether the information is integrity-protected.
		/// </summary>
		public bool IntegrityProtected {
			get {
				return _IntegrityProtected;
			}
		}

		/// <summary>
		/// Determines whether a passphrase was used to encrypt the data.
		/// </summary>
		public bool PassphraseUsed {
			get {
				return _PassphraseUsed;
			}
		}

		public PgpreaderEncryptionInfoEventArgs() {
		}
	}
}
