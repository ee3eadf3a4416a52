/*
 * Carries an error code and a description for an asynchronous completion. Outside the assembly
 * both values can only be read; code inside it fills the internal fields after construction.
 */
using System;

namespace nsoftware.SecureBlackbox {

  public class XadesverifierAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public  int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal string _Description;
    public  string Description {
      get {
        return _Description;
      }
    }

    /// <summary>
    /// Sets nothing, so an unassigned ErrorCode reads 0 and Description reads null.
    /// </summary>
    public XadesverifierAsyncCompletedEventArgs() { 
    }

  }
}
