/*
 * Reports a chain validation outcome for a subject RDN as two read-only integers, filled through
 * internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierChainValidatedEventArgs : EventArgs {
		/// <summary>
		/// Charset is stored but no property here exposes it.
		/// </summary>
		internal string Charset;
		internal string _SubjectRDN;
		internal int _ValidationResult;
		internal int _ValidationDetails;

		public string SubjectRDN {
			get { return _SubjectRDN; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public int ValidationDetails {
			get { return _ValidationDetails; }
		}
	}

}
