using System;

namespace nsoftware.SecureBlackbox {
  /// <summary>Supplies supplementary information to the Notification event.</summary>
  public class OfficesignerNotificationEventArgs : System.EventArgs {

    internal string  Charset;

    /// <summary>
    /// EventID names the notification; EventParam carries its argument, if any.
    /// </summary>
    internal string _EventID;
    internal string _EventParam;

    /// <summary>Represents the event name.</summary>
    public string EventID {
      get { return _EventID; }
    }

    /// <summary>Represents the event parameter.</summary>
    public string EventParam {
      get { return _EventParam; }
    }

  }

}
