/*
 * Holds an OCSP response as raw bytes, which handlers can only read, together with a URI. Event
 * handlers are allowed to replace the URI.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerStoreOCSPResponseEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _OCSPResponse;
		internal string _URI;

		public byte[] OCSPResponse
		{
			get { return _OCSPResponse; }
		}
		public string URI
		{
			get { return _URI; }
			set { _URI = value; }
		}

		// Constructors
		public AsicsignerStoreOCSPResponseEventArgs() 
		{
		}
	}
}
