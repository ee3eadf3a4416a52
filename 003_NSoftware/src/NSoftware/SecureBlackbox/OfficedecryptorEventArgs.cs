/*
 * Holds the event-argument classes for Officedecryptor. The component fills them through internal
 * fields, and handlers read them through read-only properties. The only exceptions are the
 * settable Charset on SupercoreIntercept and CancelDecryption, whose value the component reads
 * back after the handler returns.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  
  
  

  /// <summary>
  /// Charset is a public settable property here but only an internal field in the other classes.
  /// </summary>
  public class OfficedecryptorSupercoreInterceptEventArgs : EventArgs  {
  
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;
    public int OpId { 
      get {
        return _opId;
      }
    }
    public string Id { 
      get {
        return _id;
      }
    }
    public object Obj { 
      get {
        return _obj;
      }
    }
  
    public string Charset { 
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }
  }

  public class OfficedecryptorDecryptionPasswordNeededEventArgs : EventArgs  {
  
    internal string Charset;
    internal bool _CancelDecryption;
    /// <summary>
    /// This is the one value a handler can send back: FireDecryptionPasswordNeeded copies it into
    /// the caller's array.
    /// </summary>
    public bool CancelDecryption { 
      get {
        return _CancelDecryption;
      }
      set {
        _CancelDecryption = value;
      }
    }
  }

  public class OfficedecryptorErrorEventArgs : EventArgs  {
  
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { 
      get {
        return _ErrorCode;
      }
    }
    public string Description { 
      get {
        return _Description;
      }
    }
  }

  public class OfficedecryptorNotificationEventArgs : EventArgs  {
  
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;
    public string EventID { 
      get {
        return _EventID;
      }
    }
    public string EventParam { 
      get {
        return _EventParam;
      }
    }
  }
  
  /// <summary>
  /// It carries no Charset. After a successful DecryptAsync, ErrorCode stays 0 and Description
  /// stays null.
  /// </summary>
  public class OfficedecryptorAsyncCompletedEventArgs: EventArgs {
    
    internal int _ErrorCode;
    
    internal string _Description;
    
    public int ErrorCode{get{return _ErrorCode;}}
    
    public string Description{get{return _Description;}}
  }

}
