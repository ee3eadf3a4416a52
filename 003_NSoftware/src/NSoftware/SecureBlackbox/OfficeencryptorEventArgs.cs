/*
 * Holds event-argument classes with the same fields and read-only properties as their
 * Officedecryptor counterparts, minus any password-needed type. Each class is filled through
 * internal fields and exposes them only through getters, except SupercoreIntercept's settable
 * Charset.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  
  
  

  public class OfficeencryptorSupercoreInterceptEventArgs : EventArgs  {
  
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

  public class OfficeencryptorErrorEventArgs : EventArgs  {
  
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

  public class OfficeencryptorNotificationEventArgs : EventArgs  {
  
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
  /// If nothing assigns the internal fields, ErrorCode reads 0 and Description reads null.
  /// </summary>
  public class OfficeencryptorAsyncCompletedEventArgs: EventArgs {
    
    internal int _ErrorCode;
    
    internal string _Description;
    
    public int ErrorCode{get{return _ErrorCode;}}
    
    public string Description{get{return _Description;}}
  }

}
