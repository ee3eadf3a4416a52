/*
 * Defines the exception type for certificate manager errors and the event argument classes handed
 * to its event handlers. Most arguments expose read-only properties over internal fields that code
 * in this assembly fills before raising an event, while a few properties are writable so a handler
 * can pass a value back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	[Serializable()]
	public class SecureBlackboxCertificatemanagerException : SecureBlackboxException {
		public SecureBlackboxCertificatemanagerException() {}
		public SecureBlackboxCertificatemanagerException(string msg) : base(msg) {}
		public SecureBlackboxCertificatemanagerException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Only callable inside this assembly; it hands the sbx200n value straight to the base
		/// constructor.
		/// </summary>
		internal SecureBlackboxCertificatemanagerException(sbx200n e) : base(e) {} 
	}	

    public class CertificatemanagerSupercoreInterceptEventArgs : System.EventArgs {
        internal string _charset;
        public int OpId { get { return _opId; } }
        internal int _opId;
        public string Id { get { return _id; } }
        internal string _id;
        public object Obj { get { return _obj; } }
        internal object _obj;
        /// <summary>
        /// Unlike the other argument classes, here Charset is a public read-write property rather
        /// than an internal field.
        /// </summary>
        public string Charset {
            get { return _charset; }
            set { _charset  = value; }
        }
    }
    public class CertificatemanagerErrorEventArgs : System.EventArgs {
        /// <summary>
        /// Internal and without an accessor, so handlers cannot see the charset of this event.
        /// </summary>
        internal string Charset;
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public string Description { get { return _Description; } }
        internal string _Description;
    }
    public class CertificatemanagerExternalSignEventArgs : System.EventArgs {
        internal string Charset;
        public string OperationId { get { return _OperationId; } }
        internal string _OperationId;
        public string HashAlgorithm { get { return _HashAlgorithm; } }
        internal string _HashAlgorithm;
        public string Pars { get { return _Pars; } }
        internal string _Pars;
        public string Data { get { return _Data; } }
        internal string _Data;
        /// <summary>
        /// This is the only writable property in this class, which lets a handler give a value back
        /// through the arguments.
        /// </summary>
        public string SignedData {
            get { return _SignedData; }
            set { _SignedData  = value; }
        }
        internal string _SignedData;
    }
    public class CertificatemanagerNotificationEventArgs : System.EventArgs {
        internal string Charset;
        public string EventID { get { return _EventID; } }
        internal string _EventID;
        public string EventParam { get { return _EventParam; } }
        internal string _EventParam;
    }
    public class CertificatemanagerPasswordNeededEventArgs : System.EventArgs {
        internal string Charset;
        /// <summary>
        /// Writable, like Cancel below, so the handler can set either one.
        /// </summary>
        public string Password {
            get { return _Password; }
            set { _Password  = value; }
        }
        internal string _Password;
        public bool Cancel {
            get { return _Cancel; }
            set { _Cancel  = value; }
        }
        internal bool _Cancel;
    }
    /// <summary>
    /// This class has no Charset field, unlike the other event argument classes here.
    /// </summary>
    public class CertificatemanagerAsyncCompletedEventArgs : System.EventArgs {
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;
        public string Description { get { return _Description; } }
        internal string _Description;
    }
} //end namespace
