using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
#region Events
public class OfficequicksignerSupercoreInterceptEventArgs : EventArgs {
  internal string _charset;

  internal int _opId;

  public int OpId {
    get{return _opId;} 
  }

  internal string _id;

  public string Id {
    get{return _id;} 
  }

  internal object _obj;

  public object Obj {
    get{return _obj;} 
  }


  public string Charset {
    get {
      return _charset;
    }
    set {
      _charset = value;
    }
  }

  public OfficequicksignerSupercoreInterceptEventArgs() {
  }
}
/// <summary>
///Information about errors during signing.
///</summary>
public class OfficequicksignerErrorEventArgs : EventArgs {
  internal string Charset;
  /// <summary>
  ///The error code.
  ///</summary>
  internal int _ErrorCode;

  public int ErrorCode {
    get{return _ErrorCode;} 
  }

  /// <summary>
  ///A description of the error.
  ///</summary>
  internal string _Description;

  public string Description {
    get{return _Description;} 
  }

  public OfficequicksignerErrorEventArgs() {
  }
}
/// <summary>
/// Event arguments for an external signing step. SignedData is the only settable member, so it is
/// the value the handler passes back.
/// </summary>
public class OfficequicksignerExternalSignEventArgs : EventArgs {
  internal string Charset;
  internal string _OperationId;

  public string OperationId {
    get{return _OperationId;} 
  }

  internal string _HashAlgorithm;

  public string HashAlgorithm {
    get{return _HashAlgorithm;} 
  }

  internal string _Pars;

  public string Pars {
    get{return _Pars;} 
  }

  internal string _Data;

  public string Data {
    get{return _Data;} 
  }

  internal string _SignedData;

  public string SignedData {
    get {
    return _SignedData;
    }
    set {
    _SignedData = value;
    }
  }

  public OfficequicksignerExternalSignEventArgs() {
  }
}
/// <summary>
///This event notifies the application about an underlying control flow event.
///</summary>
public class OfficequicksignerNotificationEventArgs : EventArgs {
  internal string Charset;
  /// <summary>
  ///This is the ID of the notification event, for your reference.
  ///</summary>
  internal string _EventID;

  public string EventID {
    get{return _EventID;} 
  }

  /// <summary>
  ///This is the parameter of the notification event, for your reference.
  ///</summary>
  internal string _EventParam;

  public string EventParam {
    get{return _EventParam;} 
  }

  public OfficequicksignerNotificationEventArgs() {
  }
}
public class OfficequicksignerAsyncCompletedEventArgs : EventArgs {
  /// <summary>
  ///The error code.
  ///</summary>
  internal int _ErrorCode;

  public int ErrorCode {
    get{return _ErrorCode;} 
  }

  /// <summary>
  ///The description of the error.
  ///</summary>
  internal string _Description;

  public string Description {
    get{return _Description;} 
  }

  public OfficequicksignerAsyncCompletedEventArgs() {
  }
}

#endregion

[Serializable]
public class SecureBlackboxOfficequicksignerException : SecureBlackboxException {
  public SecureBlackboxOfficequicksignerException() : base() { }
  public SecureBlackboxOfficequicksignerException(string msg) : base(msg) { }
  public SecureBlackboxOfficequicksignerException(string msg, Exception e) : base(msg, e) { }
  /// <summary>
  /// Internal so that only code in this assembly can wrap an sbx200n. The public constructors cover
  /// plain messages and inner exceptions.
  /// </summary>
  internal SecureBlackboxOfficequicksignerException(sbx200n e) : base(e) { }
}
}
