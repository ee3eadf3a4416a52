/*
 * Carries a read-only URI for a certificate retrieval event and has no writable member.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierRetrieveCertificateEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;

		public string URI {
			get { return _URI; }
		}
	}
}
