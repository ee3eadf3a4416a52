namespace nsoftware.SecureBlackbox {
	using System;

	/// <summary>
	/// Event data for decrypting with a private key held outside the component.
	/// </summary>
	public class PgpreaderExternalDecryptEventArgs : System.EventArgs {
		internal string Charset; /* String */
		internal string _OperationId; /* String */
		internal string _Algorithm; /* String */
		internal string _Pars; /* String */
		/// <summary>
		/// Values are carried as strings, not byte arrays.
		/// </summary>
		internal string _EncryptedData; /* String */
		/// <summary>
		/// Only this member is writable; the handler puts the decrypted result here.
		/// </summary>
		internal string _Data; /* String */

		/// <summary>
		/// An external public key operation id.
		/// </summary>
		public string OperationId {
			get {
				return _OperationId;
			}
		}

		/// <summary>
		/// Algorithm to be used for the decryption.
		/// </summary>
		public string Algorithm {
			get {
				return _Algorithm;
			}
		}

		/// <summary>
		/// Public key algorithm parameters for subsequent decryption.
		/// </summary>
		public string Pars {
			get {
				return _Pars;
			}
		}

		/// <summary>
		/// Data that has to be decrypted using the private key.
		/// </summary>
		public string EncryptedData {
			get {
				return _EncryptedData;
			}
		}

		/// <summary>
		/// The data resulting from this method.
		/// </summary>
		public string Data {
			get {
				return _Data;
			}
			set{
				_Data = value;
			}
		}

		public PgpreaderExternalDecryptEventArgs() {
		}
	}
}
