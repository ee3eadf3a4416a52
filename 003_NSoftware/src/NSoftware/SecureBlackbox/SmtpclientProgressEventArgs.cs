using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Current counts toward Total; handlers set Cancel to stop the whole operation.
/// </summary>
public class SmtpclientProgressEventArgs : System.EventArgs {
  internal String Charset;
  internal long _Total;
  internal long _Current;
  internal bool _Cancel;
    /**
    * The maximum progress that can be achieved.
    */
    public long Total { 
      get { return _Total; }
    }
  
    /**
    * The current progress.
    */
    public long Current { 
      get { return _Current; }
    }
  
    /**
    * Set this property to True to cancel the whole operation.
    */
    public bool Cancel {
      get {return _Cancel;}     
      // Cancels the whole operation, not just the current step.
      set {_Cancel = value;}
    }  

  public SmtpclientProgressEventArgs() {
  }
}

}
