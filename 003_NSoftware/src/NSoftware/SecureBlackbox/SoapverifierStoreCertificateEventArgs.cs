/*
 * Holds certificate bytes and a URI. Only the URI has a setter, so a handler can replace it.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierStoreCertificateEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _Cert;
		internal string _URI;

		public byte[] Cert {
			get { return _Cert; }
		}

		public string URI {
			get { return _URI; }
			set { _URI = value; }
		}
	}

}
