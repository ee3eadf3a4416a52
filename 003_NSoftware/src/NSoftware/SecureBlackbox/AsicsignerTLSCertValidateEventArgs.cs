/*
 * Holds the server hostname and IP for a TLS certificate check, which handlers can only read.
 * Accept is writable, so a handler's decision can be read back from the same object.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class AsicsignerTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		internal bool _Accept;

		public string ServerHostname
		{
			get { return _ServerHostname; }
		}
		public string ServerIP
		{
			get { return _ServerIP; }
		}
		/// <summary>
		/// The backing field starts as false when the object is built, unless code in this assembly
		/// assigns it first.
		/// </summary>
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}

		// Constructors
		public AsicsignerTLSCertValidateEventArgs() 
		{
		}
	}
}
