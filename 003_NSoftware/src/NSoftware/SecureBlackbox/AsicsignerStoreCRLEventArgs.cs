/*
 * Holds a CRL as raw bytes, which handlers can only read, together with a URI string. Handlers can
 * read and reassign the URI.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerStoreCRLEventArgs : EventArgs
	{
		internal string Charset;
		internal byte[] _CRL;
		internal string _URI;

		public byte[] CRL
		{
			get { return _CRL; }
		}
		public string URI
		{
			get { return _URI; }
			set { _URI = value; }
		}

		// Constructors
		public AsicsignerStoreCRLEventArgs() 
		{
		}
	}
}
