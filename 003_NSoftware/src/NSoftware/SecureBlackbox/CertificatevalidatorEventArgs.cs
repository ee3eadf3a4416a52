/*
 * Event payload classes for a certificate validator. Each keeps its data in internal fields that
 * only code inside the assembly can fill, and shows that data through public get-only properties,
 * so handlers can read error, notification, OCSP download and TLS check details but cannot change
 * them. The TLS validation class is the only one with a setter.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class CertificatevalidatorErrorEventArgs : EventArgs {
        internal string Charset;

		internal int _ErrorCode;
        public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		internal string _Description;
        public string Description {
			get {
				return _Description;
			}
		}
	}

    public class CertificatevalidatorNotificationEventArgs : EventArgs {
        internal string Charset;

		internal string _EventID;
        public string EventID {
			get {
				return _EventID;
			}
		}

		internal string _EventParam;
        public string EventParam {
			get {
				return _EventParam;
			}
		}
	}

    public class CertificatevalidatorOCSPDownloadedEventArgs : EventArgs {
        internal string Charset;

		internal string _Cert;
        public string Cert {
			get {
				return _Cert;
			}
		}

		internal string _CACert;
        public string CACert {
			get {
				return _CACert;
			}
		}

		internal string _Location;
        public string Location {
			get {
				return _Location;
			}
		}
	}

    public class CertificatevalidatorTLSCertValidateEventArgs : EventArgs {
        internal string Charset;

		internal string _ServerHostname;
        public string ServerHostname {
			get {
				return _ServerHostname;
			}
		}

		internal string _ServerIP;
        public string ServerIP {
			get {
				return _ServerIP;
			}
		}

		internal bool _Accept;
        public bool Accept {
			get {
				return _Accept;
			}
			// This setter is the one public way to change any field here, so a handler can
			// overwrite the value that was placed in _Accept.
			set {
				_Accept = value;
			}
		}
	}

    /// <summary>
    /// Unlike the other argument classes, this one has no Charset field and carries only an error
    /// code and description.
    /// </summary>
    public class CertificatevalidatorAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
        public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		internal string _Description;
        public string Description {
			get {
				return _Description;
			}
		}
	}
}
