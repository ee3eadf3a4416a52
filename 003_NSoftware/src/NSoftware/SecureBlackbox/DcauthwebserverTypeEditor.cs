using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Hidden from COM since it only serves design-time tooling.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutDcauthwebserverTypeEditor : sbx200a {
  }

  #region Exceptions
  /// <summary>
  /// Serializable so the exception can cross serialization boundaries like the base toolkit
  /// exception.
  /// </summary>
  [System.Serializable]public class SecureBlackboxDtlsclientException : SecureBlackboxException {

    public SecureBlackboxDtlsclientException() : base() {}
    public SecureBlackboxDtlsclientException(String msg) : base(msg) {}
    public SecureBlackboxDtlsclientException(String msg, Exception e) : base(msg, e) {}
    /// <summary>
    /// Wraps an internal error object so toolkit failures surface as this component's exception
    /// type.
    /// </summary>
    internal SecureBlackboxDtlsclientException(sbx200n e) : base(e) {}

  }
  #endregion

#region Event Arg Classes
  /// <summary>
  ///   The type of the event object associated with the SupercoreIntercept event.
  /// </summary>
  public class DtlsclientSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    
    /// <summary>
    /// Exposed read-only; pairs this interception with the operation it belongs to.
    /// </summary>
    internal int _opId;
    public int OpId {get{return _opId;} }

    internal string _id;
    /// <summary>
    /// The identifier of the intercepted call.
    /// </summary>
    public string Id {get{return _id;} }

    /// <summary>
    /// Holds either a string or a byte array depending on the intercepted call, so handlers must
    /// test the runtime type before casting.
    /// </summary>
    internal object _obj;
    /// <summary>
    /// The information being transferred by the call.
    ///   
    /// This field contains any additional information being transferred by the intercepted call. The field may contain a string, or a byte array, depending on the call being intercepted.
    ///   
    /// 
    /// </summary>
    public object Obj {get{return _obj;} }

    /// <summary>
    /// Character set to use to convert string output.
    ///   
    /// Used as the character set to convert string output. Note that binary data is not converted and remains as-is.
    ///   
    /// 
    /// </summary>
    public string Charset
    {
      // Setting the charset changes only how string payloads are converted; byte-array values of
      // Obj are passed through unconverted.
      get { return _charset; }
      set { _charset = value; }
    }

    public DtlsclientSupercoreInterceptEventArgs() {
    }  // constructor
  } // SupercoreInterceptEventArgs

  /// <summary>
  ///   The type of the event object associated with the CertificateValidate event.
  /// </summary>
  public class DtlsclientCertificateValidateEventArgs : EventArgs {
    /// <summary>
    /// Unlike the intercept event, the charset here is internal only, so handlers cannot change
    /// string conversion for this event.
    /// </summary>
    internal string Charset;
    
    internal string _Address;
    /// <summary>
    /// Peer's IP address.
    /// </summary>
    public string Address {get{return _Address;} }

    /// <summary>
    /// Default field value is false, but the documented contract treats an unhandled event as
    /// accepting the chain, so the default is not what the client acts on.
    /// </summary>
    internal bool _Accept;
    /// <summary>
    /// Specifies whether the certificate chain should be accepted for verification.
    ///   
    /// If the informational event handler sets this parameter to false the certificate will not
    ///   be considered issued by a trusted authority. If the event handler is not implemented this parameter
    ///   is always considered as true.<br/>
    ///   
    /// 
    /// </summary>
    public bool Accept
    {
      get { return _Accept; }
      // The value written here after the handler returns decides whether the chain is treated as
      // issued by a trusted authority.
      set { _Accept = value; }
    }

    public DtlsclientCertificateValidateEventArgs() {
    }  // constructor
  } // CertificateValidateEventArgs

  /// <summary>
  ///   The type of the event object associated with the Error event.
  /// </summary>
  public class DtlsclientErrorEventArgs : EventArgs {
    internal string Charset;
    
    internal int _ErrorCode;
    /// <summary>
    /// Error code.
    /// </summary>
    public int ErrorCode {get{return _ErrorCode;} }

    internal string _Description;
    /// <summary>
    /// Error description.
    /// </summary>
    public string Description {get{return _Description;} }

    public DtlsclientErrorEventArgs() {
    }  // constructor
  } // ErrorEventArgs

  /// <summary>
  ///   The type of the event object associated with the ExternalSign event.
  /// </summary>
  public class DtlsclientExternalSignEventArgs : EventArgs {
    internal string Charset;
    
    /// <summary>
    /// Identifies which pending signing operation the signature answers when several are in flight.
    /// </summary>
    internal string _OperationId;
    /// <summary>
    /// ID of the signing operation.
    /// </summary>
    public string OperationId {get{return _OperationId;} }

    internal string _HashAlgorithm;
    /// <summary>
    /// Hash algorithm used.
    /// </summary>
    public string HashAlgorithm {get{return _HashAlgorithm;} }

    internal string _Pars;
    /// <summary>
    /// Hash algorithm parameters.
    /// </summary>
    public string Pars {get{return _Pars;} }

    /// <summary>
    /// Base64 text rather than raw bytes, so handlers must decode before signing and encode the
    /// result back.
    /// </summary>
    internal string _Data;
    /// <summary>
    /// Data to sign (as a Base64-encoded string).
    /// </summary>
    public string Data {get{return _Data;} }

    /// <summary>
    /// The only settable payload on this event; the handler returns the Base64 signature over Data
    /// through it, and leaving it null means no signature was supplied.
    /// </summary>
    internal string _SignedData;
    /// <summary>
    /// Signature (as a Base64-encoded string).
    ///   
    /// Can only be set in the event handler: indicates the signature obtained.
    ///   
    /// 
    /// </summary>
    public string SignedData
    {
      get { return _SignedData; }
      set { _SignedData = value; }
    }

    public DtlsclientExternalSignEventArgs() {
    }  // constructor
  } // ExternalSignEventArgs

  /// <summary>
  ///   The type of the event object associated with the Notification event.
  /// </summary>
  public class DtlsclientNotificationEventArgs : EventArgs {
    internal string Charset;
    
    internal string _EventID;
    /// <summary>
    /// Event ID.
    /// </summary>
    public string EventID {get{return _EventID;} }

    internal string _EventParam;
    /// <summary>
    /// Event parameter.
    /// </summary>
    public string EventParam {get{return _EventParam;} }

    public DtlsclientNotificationEventArgs() {
    }  // constructor
  } // NotificationEventArgs

  /// <summary>
  ///   The type of the event object associated with the AsyncCompleted event.
  /// </summary>
  public class DtlsclientAsyncCompletedEventArgs : EventArgs {
    
    /// <summary>
    /// Zero means success; any other value reports a failure not already raised through the Error
    /// event.
    /// </summary>
    internal int _ErrorCode;
    /// <summary>
    /// The error code (available if the Error event was not fired).
    ///   
    /// This parameter contains the error code returned while performing the requested operation. On success, it is equal to
    ///   zero.
    ///   
    /// 
    /// </summary>
    public int ErrorCode {get{return _ErrorCode;} }

    /// <summary>
    /// Meaningful only when ErrorCode is non-zero; on success its content carries no information.
    /// </summary>
    internal string _Description;
    /// <summary>
    /// The error description (available if the Error event was not fired).
    ///   
    /// This parameter contains the description of the error that occured while performing the requested operation. This
    ///   parameter is only valid if an error was returned.
    ///   
    /// 
    /// </summary>
    public string Description {get{return _Description;} }

    public DtlsclientAsyncCompletedEventArgs() {
    }  // constructor
  } // AsyncCompletedEventArgs

#endregion
} // nsoftware.SecureBlackbox
