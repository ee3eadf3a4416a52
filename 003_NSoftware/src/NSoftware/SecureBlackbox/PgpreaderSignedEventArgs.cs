namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Read-only data naming the signers of the data.
	/// </summary>
	public class PgpreaderSignedEventArgs : System.EventArgs {
		internal string Charset; /* String */
		/// <summary>
		/// All signer key IDs come in one string.
		/// </summary>
		internal string _KeyIDs; /* String */
		internal int _SignatureType; /* int */

		/// <summary>
		/// Key IDs of the signers.
		/// </summary>
		public string KeyIDs {
			get {
				return _KeyIDs;
			}
		}

		/// <summary>
		/// Signature type.
		/// </summary>
		public int SignatureType {
			get {
				return _SignatureType;
			}
		}

		public PgpreaderSignedEventArgs() {
		}
	}
}
