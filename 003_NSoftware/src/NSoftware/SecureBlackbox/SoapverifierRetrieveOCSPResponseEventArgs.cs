/*
 * Carries a read-only URI for an OCSP response retrieval event and has no writable member.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierRetrieveOCSPResponseEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;

		public string URI {
			get { return _URI; }
		}
	}
}
