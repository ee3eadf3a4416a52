namespace nsoftware.SecureBlackbox {
  using System;

  /// <summary>
  /// An exception class for errors that occur in Kmipclient.
  /// </summary>
  [Serializable]
  public class SecureBlackboxKmipclientException : SecureBlackboxException {

    /// <include file='KeywordsCS.xml' path='doc/descriptions/construct[@name="No-Parameter"]/*'/>
    public SecureBlackboxKmipclientException() 
      : base() {}

    /// <include file='KeywordsCS.xml' path='doc/descriptions/construct[@name="String"]/*'/>
    public SecureBlackboxKmipclientException(string msg) 
      : base(msg) {}

    /// <include file='KeywordsCS.xml' path='doc/descriptions/construct[@name="String-Exception"]/*'/>
    public SecureBlackboxKmipclientException(string msg, Exception e) 
      : base(msg, e) {}

    /// <summary>
    /// Internal so only library code can turn a CoreException into this public exception type.
    /// </summary>
    internal SecureBlackboxKmipclientException(CoreException e) 
      : base(e) {}
  }
}
