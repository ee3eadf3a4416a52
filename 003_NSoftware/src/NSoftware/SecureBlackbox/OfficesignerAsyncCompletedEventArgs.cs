/*
 * Reports an asynchronous operation's outcome; ErrorCode and Description are read-only to handlers
 * and filled through the internal fields.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the AsyncCompleted event.</summary>
  public class OfficesignerAsyncCompletedEventArgs : System.EventArgs {

    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }
  }
}
