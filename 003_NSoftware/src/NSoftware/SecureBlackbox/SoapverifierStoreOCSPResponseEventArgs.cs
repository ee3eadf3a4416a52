/*
 * Holds OCSP response bytes and a URI. The bytes are read-only, while the URI has a setter a
 * handler can use.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierStoreOCSPResponseEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _OCSPResponse;
		internal string _URI;

		public byte[] OCSPResponse {
			get { return _OCSPResponse; }
		}	

		public string URI {
			get { return _URI; }
			set { _URI = value; }
		}
	}
}
