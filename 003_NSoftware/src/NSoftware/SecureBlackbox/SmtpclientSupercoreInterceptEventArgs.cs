using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Carries an intercepted object; only Charset can be changed by a handler.
/// </summary>
public class SmtpclientSupercoreInterceptEventArgs : System.EventArgs {
  internal String _charset;
  internal int _opId;
  internal String _id;
  internal Object _obj;
  
    /**
    * ID of the operation the event is associated with.
    * 
    * This value can be used for operation tracking and correlating.
    */
    public int OpId { 
      get { return _opId; }
    }
  
    /**
    * Type and id of the object being intercepted.
    */
    public String Id { 
      get { return _id; }
    }
  
    /**
    * Additional information depending on the object type.
    */
    public Object Obj { 
      get { return _obj; }
    }
  
    /**
    * Charset used to convert byte arrays to strings.
    */
    public String Charset {
      // Setting this changes how later byte data is converted to strings.
      get {return _charset;}     
      set {_charset = value;}
    }  

  public SmtpclientSupercoreInterceptEventArgs() {
  }
}

}
