/*
 * Holds CRL bytes and a URI. A handler may overwrite the URI but not the bytes.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierStoreCRLEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _CRL;
		internal string _URI;

		public byte[] CRL {
			get { return _CRL; }
		}	
	
		public string URI {
			get { return _URI; }
			set { _URI = value; }
		}
	}
}
