using System;


namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// The set of data provided to the ExternalSign event handler
  /// </summary>
  public class MessagesignerExternalSignEventArgs : EventArgs
  {
    internal string Charset;
    /// <summary>
    /// Handlers read the request fields and return the result only through SignedData, the one
    /// settable value.
    /// </summary>
    public string OperationId { get {return _OperationId;} }
    internal string _OperationId;
    /// <include file='DocsSbb.xml' path='docs/properties/HashAlgorithm.xml'/>
    public string HashAlgorithm { get {return _HashAlgorithm;} }
    internal string _HashAlgorithm;
    public string Pars { get {return _Pars;} }
    internal string _Pars;
    /// <include file='DocsSbb.xml' path='docs/properties/Data.xml'/>
    public string Data { get {return _Data;} }
    internal string _Data;
    /// <include file='DocsSbb.xml' path='docs/properties/SignedData.xml'/>
    public string SignedData { 
      get {return _SignedData;}
      set { _SignedData = value; }
    }
    /// <summary>
    /// Stays null unless a handler assigns it.
    /// </summary>
    internal string _SignedData;
  }
}
