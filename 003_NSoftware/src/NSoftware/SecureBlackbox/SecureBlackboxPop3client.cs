using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Hidden from COM. The empty constructor only passes construction on to the base type.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPgpwriterTypeEditor : sbx200a {
	public AboutPgpwriterTypeEditor() : base() {}
}

/**
  * The exception thrown by SecureBlackboxPop3client class. 
  */
[Serializable] 
public class SecureBlackboxPop3clientException : SecureBlackboxException{
public SecureBlackboxPop3clientException() : base() { }
public SecureBlackboxPop3clientException(string msg) : base(msg) { }
public SecureBlackboxPop3clientException(string msg, Exception e) : base(msg, e) { }
  /// <summary>
  /// Only this assembly can build the exception from an internal error object, so callers see only
  /// the standard exception constructors.
  /// </summary>
  internal SecureBlackboxPop3clientException(sbx200n e) : base(e) { }

}
/**
 * The event arguments of SupercoreIntercept event
 */
public class Pop3clientSupercoreInterceptEventArgs : EventArgs{
	
	/// <summary>
	/// Unlike the other event argument types, this one exposes its charset through a public
	/// read-write property.
	/// </summary>
	internal string _charset;
	
	/**
	 * The operation identifier
	 */
	public int OpId { get { return _opId; } }
	internal int _opId;
	
	/**
	 * The input event id.
	 */
	public string Id { get { return _id; } }
	internal string _id;
	
	/**
	 * The input data.
	 */
	public object Obj { get { return _obj; } }
	internal object _obj;
	
	public string Charset {
		get { return _charset; } 
		set {
			_charset = value; }
	}
	
	public Pop3clientSupercoreInterceptEventArgs() { }
}
/**
 * The event arguments of BeforeAuth event
 */
public class Pop3clientBeforeAuthEventArgs : EventArgs{
	
	/// <summary>
	/// Charset is internal in every event argument type except SupercoreIntercept, so handlers
	/// cannot read or change it.
	/// </summary>
	internal string Charset;
	public Pop3clientBeforeAuthEventArgs() { }
}
/**
 * The event arguments of CertificateValidate event
 */
public class Pop3clientCertificateValidateEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * Server address
	 */
	public string Address { get { return _Address; } }
	internal string _Address;
	
	/**
	 * Controls whether the certificate is accepted
	 */
	public bool Accept {
		get { return _Accept; } 
		set {
			_Accept = value; }
	}
	/// <summary>
	/// Backing field for Accept. Code in this assembly can set it before the handler runs, and the
	/// handler's choice is read back from it once the handler returns.
	/// </summary>
	internal bool _Accept;
	
	public Pop3clientCertificateValidateEventArgs() { }
}
/**
 * The event arguments of Command event
 */
public class Pop3clientCommandEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The command being sent
	 */
	public string Cmd { get { return _Cmd; } }
	internal string _Cmd;
	
	public Pop3clientCommandEventArgs() { }
}
/**
 * The event arguments of CommandReply event
 */
public class Pop3clientCommandReplyEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The command which was sent to server
	 */
	public string Cmd { get { return _Cmd; } }
	internal string _Cmd;
	
	/**
	 * Server's reply
	 */
	public string Reply { get { return _Reply; } }
	internal string _Reply;
	
	public Pop3clientCommandReplyEventArgs() { }
}
/**
 * The event arguments of CommandReplyData event
 */
public class Pop3clientCommandReplyDataEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The command which was sent to server
	 */
	public string Cmd { get { return _Cmd; } }
	internal string _Cmd;
	
	/**
	 * Server's reply (a body of message)
	 */
	public string Data { get { return _Data; } }
	internal string _Data;
	
	public Pop3clientCommandReplyDataEventArgs() { }
}
/**
 * The event arguments of Error event
 */
public class Pop3clientErrorEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The code of error
	 */
	public int ErrorCode { get { return _ErrorCode; } }
	/// <summary>
	/// Error values are read-only for handlers. Only code in this assembly sets them.
	/// </summary>
	internal int _ErrorCode;
	
	/**
	 * The description of error
	 */
	public string Description { get { return _Description; } }
	internal string _Description;
	
	public Pop3clientErrorEventArgs() { }
}
/**
 * The event arguments of ExternalSign event
 */
public class Pop3clientExternalSignEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * A handle to the external sign operation
	 */
	public string OperationId { get { return _OperationId; } }
	internal string _OperationId;
	
	/**
	 * Hash algorithm to use
	 */
	public string HashAlgorithm { get { return _HashAlgorithm; } }
	internal string _HashAlgorithm;
	
	/**
	 * Any other parameters
	 */
	public string Pars { get { return _Pars; } }
	internal string _Pars;
	
	/**
	 * Input data 
	 */
	public string Data { get { return _Data; } }
	internal string _Data;
	
	/**
	 * The signed data
	 */
	public string SignedData {
		get { return _SignedData; } 
		set {
			_SignedData = value; }
	}
	/// <summary>
	/// Only the handler writes SignedData, and it stays null if the handler leaves it unset. The
	/// other values of the signing request are read-only for handlers.
	/// </summary>
	internal string _SignedData;
	
	public Pop3clientExternalSignEventArgs() { }
}
/**
 * The event arguments of Notification event
 */
public class Pop3clientNotificationEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The identifier of event kind
	 */
	public string EventID { get { return _EventID; } }
	internal string _EventID;
	
	/**
	 * A kind-dependent string attached to the event
	 */
	public string EventParam { get { return _EventParam; } }
	internal string _EventParam;
	
	public Pop3clientNotificationEventArgs() { }
}
/**
 * The event arguments of Progress event
 */
public class Pop3clientProgressEventArgs : EventArgs{
	
	internal string Charset;
	
	/**
	 * The total number of bytes to transfer
	 */
	public long Total { get { return _Total; } }
	/// <summary>
	/// Total and Current are 64-bit, so transfers larger than 2 GB are reported without overflow.
	/// </summary>
	internal long _Total;
	
	/**
	 * The number of bytes transferred
	 */
	public long Current { get { return _Current; } }
	internal long _Current;
	
	/**
	 * Set to True to cancel the transfer
	 */
	public bool Cancel {
		get { return _Cancel; } 
		set {
			_Cancel = value; }
	}
	/// <summary>
	/// Cancel starts false unless code in this assembly sets it. A handler sets it to true to ask
	/// for the transfer to stop.
	/// </summary>
	internal bool _Cancel;
	
	public Pop3clientProgressEventArgs() { }
}

/**
 * The event arguments of on async operation complete event
 */
public class Pop3clientAsyncCompletedEventArgs :  EventArgs {
	/**
	 * Async operation error code.
	 */
	public int ErrorCode { get { return _ErrorCode; } }
	/// <summary>
	/// Error fields of a background operation, set by code in this assembly before the event is
	/// raised. Unlike the other argument types, this one has no charset field.
	/// </summary>
	internal int _ErrorCode;

	/**
	 * Async operation error description.
	 */
	public string Description { get { return _Description; } }
	internal string _Description;

	public Pop3clientAsyncCompletedEventArgs() { }
}
}
