using System;

// The Httpclient component's exception and event argument classes (in no file): the same shapes as Restclient's
// (SecureBlackboxRestclientClasses.cs), with the fields Httpclient.cs fills.
namespace nsoftware.SecureBlackbox{
	[Serializable()]
	public class SecureBlackboxHttpclientException : SecureBlackboxException {
		public SecureBlackboxHttpclientException() {}
		public SecureBlackboxHttpclientException(String msg) : base(msg) { }
		public SecureBlackboxHttpclientException(String msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxHttpclientException(sbx200n e) : base(e) { }    
	}

	public class HttpclientSupercoreInterceptEventArgs : EventArgs {
		internal String _charset;
		public int OpId { get { return _opId; } }
		public string Id { get { return _id; } }
		public object Obj { get { return _obj; } }
		public String Charset { get { return _charset; } set { _charset = value; } }
		internal int _opId;
		internal String _id;
		internal object _obj;
	}

	public class HttpclientCertificateValidateEventArgs : EventArgs {
        internal String Charset;
		public String Address { get {return _Address;} }
        public bool Accept { get {return _Accept;} set {_Accept = value;} }
        internal String _Address;
        internal bool _Accept;
     }

    public class HttpclientCookieEventArgs : EventArgs {
        internal String Charset;
		public String CookieText { get {return _CookieText;} }
        internal String _CookieText;
     }

    public class HttpclientDocumentBeginEventArgs : EventArgs {
        internal String Charset;
     }

    public class HttpclientDocumentEndEventArgs : EventArgs {
        internal String Charset;
     }

    public class HttpclientDynamicDataNeededEventArgs : EventArgs {
        internal String Charset;
		public int BytesNeeded { get {return _BytesNeeded;} }
        internal int _BytesNeeded;
     }

    public class HttpclientErrorEventArgs : EventArgs {
        internal String Charset;
		public int ErrorCode { get {return _ErrorCode;} }
		public String Description { get {return _Description;} }
        internal int _ErrorCode;
        internal String _Description;
     }

    public class HttpclientExternalSignEventArgs : EventArgs {
        internal String Charset;
		public String OperationId { get {return _OperationId;} }
		public String HashAlgorithm { get {return _HashAlgorithm;} }
		public String Pars { get {return _Pars;} }
		public String Data { get {return _Data;} }
		public String SignedData { get {return _SignedData;} set {_SignedData = value;} }
        internal String _OperationId;
        internal String _HashAlgorithm;
        internal String _Pars;
        internal String _Data;
        internal String _SignedData;
     }

    public class HttpclientHeadersPreparedEventArgs : EventArgs {
        internal String Charset;
     }

    public class HttpclientHeadersReceivedEventArgs : EventArgs {
        internal String Charset;
     }

    public class HttpclientNotificationEventArgs : EventArgs {
        internal String Charset;
		public String EventID { get {return _EventID;} }
		public String EventParam { get {return _EventParam;} }
        internal String _EventID;
        internal String _EventParam;
     }

    public class HttpclientProgressEventArgs : EventArgs {
        internal String Charset;
		public long Total { get {return _Total;} }
		public long Current { get {return _Current;} }
		public bool Cancel { get {return _Cancel;} set {_Cancel = value;} }
        internal long _Total;
        internal long _Current;
        internal bool _Cancel;
     }

    public class HttpclientRedirectionEventArgs : EventArgs {
        internal String Charset;
		public String OldURL { get {return _OldURL;} }
		public String NewURL { get {return _NewURL;} set {_NewURL = value;} }
		public bool AllowRedirection { get {return _AllowRedirection;} set {_AllowRedirection = value;} }
        internal String _OldURL;
        internal String _NewURL;
        internal bool _AllowRedirection;
     }

	public class HttpclientAsyncCompletedEventArgs : EventArgs {
		public int ErrorCode { get {return _ErrorCode;} }
		public String Description { get {return _Description;} }
        internal int _ErrorCode;
        internal String _Description;
	}
}
