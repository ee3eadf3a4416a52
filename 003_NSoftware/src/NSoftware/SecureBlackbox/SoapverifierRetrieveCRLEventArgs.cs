/*
 * Carries a read-only URI for a CRL retrieval event and has no writable member.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierRetrieveCRLEventArgs : EventArgs {
		internal string Charset;
		internal string _URI;

		public string URI {
			get { return _URI; }
		}	}
}
