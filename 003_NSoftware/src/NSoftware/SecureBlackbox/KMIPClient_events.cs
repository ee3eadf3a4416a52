namespace nsoftware.SecureBlackbox {
	using System;

  /// <summary>
  ///   Provides information about intercepted KMIP packet.
  /// </summary>
  public class KmipserverSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    /// <summary>
    ///   Provides information about SecureBlackbox-internal control.
    /// </summary>
    public int OpId {
      get { return _opId; }
    }

    /// <summary>
    ///   SecureBlackbox internal ID of the structure.
    /// </summary>
    public string Id {
      get { return _id; }
    }

    /// <summary>
    ///   SecureBlackbox internal descriptor of the structure.
    /// </summary>
    public object Obj {
      get { return _obj; }
    }

    /// <summary>
    ///   The charset to be used for encoding and decoding the returned string.
    /// </summary>
    public string Charset {			
      get { return _charset; }
      set { _charset = value; }
    }
  }

 
  /// <summary>
  ///   Fires when a new certificate is generated successfully.
  /// </summary>
  public class KmipserverAfterGenerateCertEventArgs : EventArgs {
    /// <summary>
    /// Charset is internal only and has no public accessor in any of these argument classes.
    /// </summary>
    internal string Charset;
    internal long _ConnectionId;
    internal string _UniqueIdentifier;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   The Unique Identifier of the generated certificate.
    /// </summary>
    public string UniqueIdentifier {
      get { return _UniqueIdentifier; }
    }
  }

 
  /// <summary>
  ///   Fires when a new key is generated successfully.
  /// </summary>
  public class KmipserverAfterGenerateKeyEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal string _UniqueIdentifier;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   The Unique Identifier of the generated key.
    /// </summary>
    public string UniqueIdentifier {
      get { return _UniqueIdentifier; }
    }
  }

 
  /// <summary>
  ///   Fires when an authentication attempt is made by the client.
  /// </summary>
  public class KmipserverAuthAttemptEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal string _Username;
    internal string _Password;
    /// <summary>
    /// Allow is the handler's decision; it is read back after the handler returns, and its starting
    /// value comes from the caller.
    /// </summary>
    internal bool _Allow;
    
    /// <summary>
    ///   The server-assigned ID of the connection that initiated authentication.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   A client's username.
    /// </summary>
    public string Username {
      get { return _Username; }
    }
    
    /// <summary>
    ///   A client's password.
    /// </summary>
    public string Password {
      get { return _Password; }
    }
    
    /// <summary>
    ///   Indicates whether the authentication attempt should be allowed.
    /// </summary>
    public bool Allow {
      get { return _Allow; }
      set { _Allow = value; }
    }
  }

 
  /// <summary>
  ///   Fires when a new certificate is about to be generated.
  /// </summary>
  public class KmipserverBeforeGenerateCertEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
  }

 
  /// <summary>
  ///   Fires when a new key is about to be generated.
  /// </summary>
  public class KmipserverBeforeGenerateKeyEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    /// <summary>
    /// KeyAlgorithm, KeyLength and DefaultECCurve can be set, so a handler may replace the
    /// requested parameters before the key is generated.
    /// </summary>
    internal string _KeyAlgorithm;
    internal int _KeyLength;
    internal string _DefaultECCurve;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   Algorithm of the key that is to be generated.
    /// </summary>
    public string KeyAlgorithm {
      get { return _KeyAlgorithm; }
      set { _KeyAlgorithm = value; }
    }
    
    /// <summary>
    ///   Length of the generated key.
    /// </summary>
    public int KeyLength {
      get { return _KeyLength; }
      set { _KeyLength = value; }
    }
    
    /// <summary>
    ///   The curve ID to generate an elliptic curve key pair for.
    /// </summary>
    public string DefaultECCurve {
      get { return _DefaultECCurve; }
      set { _DefaultECCurve = value; }
    }
  }

 
  /// <summary>
  /// Raised before a Destroy is carried out; the handler uses Remove to pick between deleting the
  /// object and marking it destroyed.
  /// </summary>
  public class KmipserverDestroyActionEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal string _UniqueIdentifier;
    /// <summary>
    /// ObjectType and ObjectState are raw integer codes and are not mapped to enums here.
    /// </summary>
    internal int _ObjectType;
    internal int _ObjectState;
    internal bool _Remove;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   The UniqueIdentifier argument of the Destroy call.
    /// </summary>
    public string UniqueIdentifier {
      get { return _UniqueIdentifier; }
    }
    
    /// <summary>
    ///   Type of the KMIP object to be destroyed.
    /// </summary>
    public int ObjectType {
      get { return _ObjectType; }
    }
    
    /// <summary>
    ///   Current state of the KMIP object to be destroyed.
    /// </summary>
    public int ObjectState {
      get { return _ObjectState; }
    }
    
    /// <summary>
    ///   Instructs the server whether the attributes and KMIP objects associated with the object should be removed. If no, the object is marked as destroyed.
    /// </summary>
    public bool Remove {
      get { return _Remove; }
      set { _Remove = value; }
    }
  }

 
  /// <summary>
  ///   Reports the errors encountered by the component.
  /// </summary>
  public class KmipserverErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    
    /// <summary>
    ///   The SecureBlackbox-assigned error code.
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    /// <summary>
    ///   The description of the error that occured.
    /// </summary>
    public string Description {
      get { return _Description; }
    }
  }

 
  /// <summary>
  ///   Fires when the server needs to produce a signature being unable to access the key itself.
  /// </summary>
  public class KmipserverExternalSignEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    
    /// <summary>
    ///   Opaque ID of the operation.
    /// </summary>
    public string OperationId {
      get { return _OperationId; }
    }
    
    /// <summary>
    ///   The name of the hash algorithm to be used in signing.
    /// </summary>
    public string HashAlgorithm {
      get { return _HashAlgorithm; }
    }
    
    /// <summary>
    ///   Signing parameters pertinent to the selected algorithm.
    /// </summary>
    public string Pars {
      get { return _Pars; }
    }
    
    /// <summary>
    ///   Data to be signed.
    /// </summary>
    public string Data {
      get { return _Data; }
    }
    
    /// <summary>
    ///   Signed data.
    /// </summary>
    public string SignedData {
      get { return _SignedData; }
      set { _SignedData = value; }
    }
  }

 
  /// <summary>
  ///   Fires when the server sends a notification to the event publishers.
  /// </summary>
  public class KmipserverNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;
    
    /// <summary>
    ///   Notification ID.
    /// </summary>
    public string EventID {
      get { return _EventID; }
    }
    
    /// <summary>
    ///   Notification parameter.
    /// </summary>
    public string EventParam {
      get { return _EventParam; }
    }
  }

 
  /// <summary>
  ///   Fires when a new request has been received.
  /// </summary>
  public class KmipserverRequestEventArgs : EventArgs {
    internal string Charset;
    internal long _ConnectionId;
    internal string _Operation;
    internal string _Username;
    /// <summary>
    /// Reject is read back after the handler returns; setting it to true stops the named operation.
    /// </summary>
    internal bool _Reject;
    
    /// <summary>
    ///   The client's unique connection ID.
    /// </summary>
    public long ConnectionId {
      get { return _ConnectionId; }
    }
    
    /// <summary>
    ///   Name of the KMIP operation.
    /// </summary>
    public string Operation {
      get { return _Operation; }
    }
    
    /// <summary>
    ///   The client's username.
    /// </summary>
    public string Username {
      get { return _Username; }
    }
    
    /// <summary>
    ///   Set to true to reject the operation.
    /// </summary>
    public bool Reject {
      get { return _Reject; }
      set { _Reject = value; }
    }
  }

 
  /// <summary>
  ///   This event gives the errorCode of an asynchronous task after the task completes execution.
  /// </summary>
  public class KmipserverAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    
    /// <summary>
    ///   Contains the error code returned by the method; 0 if the method succeeded.
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    /// <summary>
    ///   A message that provides more information on the error for debugging purposes.
    /// </summary>
    public string Description {
      get { return _Description; }
    }
  }

}
