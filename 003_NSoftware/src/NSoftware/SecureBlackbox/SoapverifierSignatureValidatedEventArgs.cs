/*
 * Read-only result of validating a signature. It names the signer certificate by issuer RDN,
 * serial number and subject key ID, and gives an integer validation result.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierSignatureValidatedEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;

		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}
	}

}
