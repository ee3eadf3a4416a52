/*
 * Read-only outcome of timestamp validation. It carries the signer identifiers, the time as a
 * string, and three integers that separate the timestamp's own result from its chain result and
 * chain details.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierTimestampValidatedEventArgs : EventArgs {
		internal string Charset;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal string _Time;
		internal int _ValidationResult;
		internal int _ChainValidationResult;
		internal int _ChainValidationDetails;

		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		/// <summary>
		/// Time is kept as a string and is not parsed into a date type here.
		/// </summary>
		public string Time {
			get { return _Time; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public int ChainValidationResult {
			get { return _ChainValidationResult; }
		}

		public int ChainValidationDetails {
			get { return _ChainValidationDetails; }
		}

	}
}
