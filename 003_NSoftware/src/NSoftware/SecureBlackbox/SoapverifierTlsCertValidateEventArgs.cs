/*
 * Holds the data for a TLS certificate check: the server hostname and IP. Accept is the only
 * settable member, so a handler uses it to give its decision back.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class SoapverifierTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _ServerHostname;
		internal string _ServerIP;
		internal bool _Accept;

		public string ServerHostname {
			get { return _ServerHostname; }
		}

		public string ServerIP {
			get { return _ServerIP; }
		}

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}

}
