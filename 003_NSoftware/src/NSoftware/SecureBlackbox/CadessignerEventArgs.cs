/*
 * Event argument classes for a CAdES signer; their fields are internal, so code in this assembly
 * fills them and handlers mostly only read them. Where a property has a setter, it carries the
 * handler's answer back to the code that raised the event.
 */
using System;

namespace nsoftware.SecureBlackbox {

	public class CadessignerSupercoreInterceptEventArgs : EventArgs
	{
		/// <summary>
		/// Unlike the other classes, Charset here is public and settable.
		/// </summary>
		internal string _charset; public string Charset { get { return _charset; } set { _charset = value; } }
		internal int _opId; 	 public int OpId { get { return _opId; } }
		internal string _id; public string Id { get { return _id; } }
		internal object _obj; public object Obj { get { return _obj; } }
	}

	public class CadessignerErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal int _ErrorCode; 	 public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description; public string Description { get { return _Description; } }
	}

	public class CadessignerExternalSignEventArgs : EventArgs
	{
		internal string Charset;
		internal string _OperationId; public string OperationId { get { return _OperationId; } }
		internal string _HashAlgorithm; public string HashAlgorithm { get { return _HashAlgorithm; } }
		internal string _Pars; public string Pars { get { return _Pars; } }
		internal string _Data; public string Data { get { return _Data; } }
		/// <summary>
		/// A handler of an external signing request supplies the signature result here.
		/// </summary>
		internal string _SignedData; 	 public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}

	public class CadessignerNotificationEventArgs : EventArgs
	{
		internal string Charset;
		internal string _EventID; public string EventID { get { return _EventID; } }
		internal string _EventParam; public string EventParam { get { return _EventParam; } }
	}

	public class CadessignerTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal string _ServerHostname; public string ServerHostname { get { return _ServerHostname; } }
		internal string _ServerIP; public string ServerIP { get { return _ServerIP; } }
		/// <summary>
		/// The handler sets this to accept or reject the server's TLS certificate.
		/// </summary>
		internal bool _Accept; 	 public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	/// <summary>
	/// Carries no Charset field, unlike the other classes.
	/// </summary>
	public class CadessignerAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode; public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description; public string Description { get { return _Description; } }
	}
}
