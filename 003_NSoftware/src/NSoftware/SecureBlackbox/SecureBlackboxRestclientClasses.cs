/*
 * Holds the exception type and the event-argument classes of a REST client component. Most
 * argument classes expose read-only public getters over internal fields, so only code in the same
 * assembly can fill them in. The few settable properties (Accept, SignedData, Cancel, NewURL,
 * AllowRedirection and the intercept Charset) are the only values an event handler can change.
 */
using System;

namespace nsoftware.SecureBlackbox{
	#pragma warning disable CS1591

	/// <summary>
	/// Marks the class as hidden from COM clients even if the assembly itself is COM-visible.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutPublickeycryptoTypeEditor : sbx200a { }

	[Serializable()]
	public class SecureBlackboxRestclientException : SecureBlackboxException {
		public SecureBlackboxRestclientException() {}
		public SecureBlackboxRestclientException(String msg) : base(msg) { }
		public SecureBlackboxRestclientException(String msg, Exception e) : base(msg, e) { }
		/// <summary>
		/// This constructor is internal, so outside code can only use the three public
		/// message-based constructors.
		/// </summary>
		internal SecureBlackboxRestclientException(sbx200n e) : base(e) { }    
	}

	public class RestclientSupercoreInterceptEventArgs : EventArgs {
		/// <summary>
		/// Unlike the other argument classes, this one exposes its charset through a public
		/// read-write property.
		/// </summary>
		internal String _charset;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public String Charset { get { return _charset; } set { _charset = value; } }
		internal int _opId;
		internal String _id;
		internal object _obj;
	}

	public class RestclientCertificateValidateEventArgs : EventArgs {
        /// <summary>
        /// The charset is kept internal here and has no public accessor, as in every class below
        /// except the async-completion one, which has no charset field at all.
        /// </summary>
        internal String Charset;
		public String Address { get {return _Address;} }
        /// <summary>
        /// A handler sets this to change the outcome. The backing bool defaults to false unless
        /// internal code assigns it first.
        /// </summary>
        public bool Accept { get {return _Accept;} set {_Accept = value;} }
        internal String _Address;
        internal bool _Accept;
     }

    public class RestclientCookieEventArgs : EventArgs {
        internal String Charset;
		public String CookieText { get {return _CookieText;} }
        internal String _CookieText;
     }

    public class RestclientDocumentBeginEventArgs : EventArgs {
        internal String Charset;
     }

    public class RestclientDocumentEndEventArgs : EventArgs {
        internal String Charset;
     }

    public class RestclientDynamicDataNeededEventArgs : EventArgs {
        internal String Charset;
		public int BytesNeeded { get {return _BytesNeeded;} }
        internal int _BytesNeeded;
     }

    public class RestclientErrorEventArgs : EventArgs {
        internal String Charset;
		public int ErrorCode { get {return _ErrorCode;} }
		public String Description { get {return _Description;} }
        internal int _ErrorCode;
        internal String _Description;
     }

    public class RestclientExternalSignEventArgs : EventArgs {
        internal String Charset;
		public String OperationId { get {return _OperationId;} }
		public String HashAlgorithm { get {return _HashAlgorithm;} }
		public String Pars { get {return _Pars;} }
		public String Data { get {return _Data;} }
		/// <summary>
		/// This is the only writable member, so a handler's signing result must be placed here.
		/// </summary>
		public String SignedData { get {return _SignedData;} set {_SignedData = value;} }
        internal String _OperationId;
        internal String _HashAlgorithm;
        internal String _Pars;
        internal String _Data;
        internal String _SignedData;
     }

    public class RestclientHeadersPreparedEventArgs : EventArgs {
        internal String Charset;
     }

    public class RestclientHeadersReceivedEventArgs : EventArgs {
        internal String Charset;
     }

    public class RestclientNotificationEventArgs : EventArgs {
        internal String Charset;
		public String EventID { get {return _EventID;} }
		public String EventParam { get {return _EventParam;} }
        internal String _EventID;
        internal String _EventParam;
     }

    public class RestclientProgressEventArgs : EventArgs {
        internal String Charset;
		public long Total { get {return _Total;} }
		public long Current { get {return _Current;} }
		/// <summary>
		/// This defaults to false, so progress continues unless a handler or internal code sets it
		/// to true.
		/// </summary>
		public bool Cancel { get {return _Cancel;} set {_Cancel = value;} }
        internal long _Total;
        internal long _Current;
        internal bool _Cancel;
     }

    public class RestclientRedirectionEventArgs : EventArgs {
        internal String Charset;
		public String OldURL { get {return _OldURL;} }
		/// <summary>
		/// NewURL and AllowRedirection are both writable, so a handler can both rewrite the target
		/// and refuse the redirect.
		/// </summary>
		public String NewURL { get {return _NewURL;} set {_NewURL = value;} }
		public bool AllowRedirection { get {return _AllowRedirection;} set {_AllowRedirection = value;} }
        internal String _OldURL;
        internal String _NewURL;
        internal bool _AllowRedirection;
     }

	public class RestclientAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get {return _ErrorCode;} }
		public String Description { get {return _Description;} }
        internal int _ErrorCode;
        internal String _Description;
	}
}
