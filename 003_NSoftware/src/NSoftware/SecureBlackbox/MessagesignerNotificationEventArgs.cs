using System;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  ///  The set of data provided to the Notification event handler
  /// </summary>
  public class MessagesignerNotificationEventArgs : EventArgs
  {
    internal string Charset;
    /// <include file='DocsSbb.xml' path='docs/properties/EventID.xml'/>
    public string EventID { get {return _EventID;}  }
    internal string _EventID;
    /// <include file='DocsSbb.xml' path='docs/properties/EventParam.xml'/>
    public string EventParam { get {return _EventParam;} }
    internal string _EventParam;
  }
}
