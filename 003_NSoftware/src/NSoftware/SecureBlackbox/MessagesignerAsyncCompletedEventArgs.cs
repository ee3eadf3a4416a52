using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{ 
  /// <summary>
  /// Raised when an asynchronous signer call finishes: ErrorCode 0 with a null Description means
  /// success, anything nonzero carries details in Description.
  /// </summary>
  public  class MessagesignerAsyncCompletedEventArgs : EventArgs
  {        
    /// <summary>
    /// The async method error code. 
    /// </summary>
    /// <remarks>
    /// This parameter returns the error code of the finished asynchronous operation. 
    /// If the method succeeds the parameter value will be 0. A nonzero value indicates that some error 
    /// occurred, while the details of this error are provided in the Description parameter.
    /// </remarks>
    public int ErrorCode { get {return _ErrorCode;} }
    internal int _ErrorCode;

    /// <summary>
    /// The async method error description.
    /// </summary>
    /// <remarks>
    /// This parameter returns the human-readable description of the error came out of the async operation.
    /// </remarks>
    public string Description { get {return _Description;} }
    internal string _Description;
  }
}
