/*
 * Holds a certificate as raw bytes, which handlers can only read, together with a URI. Handlers
 * can both read and overwrite the URI.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerStoreCertificateEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _Cert;
		internal string _URI;

		public byte[] Cert
		{
			get { return _Cert; }
		}
		public string URI
		{
			get { return _URI; }
			set { _URI = value; }
		}

		// Constructors
		public AsicsignerStoreCertificateEventArgs() 
		{
		}
	}
}
