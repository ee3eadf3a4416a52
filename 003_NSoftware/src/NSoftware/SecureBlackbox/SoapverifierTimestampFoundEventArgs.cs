/*
 * Timestamp version of the signature-found data, with the same signer identifiers and CertFound
 * flag. Handlers can only read the identity fields. The two booleans, which control timestamp and
 * chain validation, are the only values they may change.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierTimestampFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateTimestamp;
		internal bool _ValidateChain;

		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		public bool CertFound {
			get { return _CertFound; }
		}

		public bool ValidateTimestamp {
			get { return _ValidateTimestamp; }
			set { _ValidateTimestamp = value; }
		}

		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

}
