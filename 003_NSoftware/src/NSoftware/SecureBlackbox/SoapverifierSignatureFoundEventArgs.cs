/*
 * Event data for a found signature. It identifies the signer certificate by issuer RDN, serial
 * number and subject key ID, and says whether that certificate was located. These identity values
 * are read-only, while two writable flags let a handler set whether the signature and the chain
 * are validated.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierSignatureFoundEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		internal bool _ValidateSignature;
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

		public bool ValidateSignature {
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		public bool ValidateChain {
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}

}
