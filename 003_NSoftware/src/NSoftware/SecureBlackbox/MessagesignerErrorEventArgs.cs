using System;

namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The set of data provided to the Error event handler
  /// </summary>
  public class MessagesignerErrorEventArgs : EventArgs
  {
    /// <summary>
    /// Filled from the component's charset when the event is raised; not exposed to handlers.
    /// </summary>
    internal string Charset;
    /// <include file='DocsSbb.xml' path='docs/properties/ErrorCode.xml'/>
    public int ErrorCode { get {return _ErrorCode;} }
    internal int _ErrorCode;
    /// <include file='DocsSbb.xml' path='docs/properties/Description.xml'/>
    public string Description { get {return _Description;} }
    internal string _Description;
  }
}
