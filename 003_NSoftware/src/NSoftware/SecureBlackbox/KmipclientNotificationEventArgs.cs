/*
 * Event data carrying an event identifier and its parameter as strings, both read-only for
 * handlers, while Charset stays internal.
 */
namespace nsoftware.SecureBlackbox {
  
  using System;

  /// <include file='KeywordsCS.xml' path='doc/descriptions/events[@name="Notification"]/*'/>
  public class KmipclientNotificationEventArgs : System.EventArgs {

    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    public string EventID {
      get { return _EventID; }
    }

    public string EventParam {
      get { return _EventParam; }
    }
  }
}  
