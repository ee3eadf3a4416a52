using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// The only writable member is SignedData, which the handler fills with the signature over Data.
/// </summary>
public class SmtpclientExternalSignEventArgs : System.EventArgs {
  internal String Charset;
  internal String _OperationId;
  internal String _HashAlgorithm;
  /// <summary>
  /// Passed through as a string; this class does not parse it.
  /// </summary>
  internal String _Pars;
  internal String _Data;
  internal String _SignedData;

    /**
    * A unique ID of the operation the event is associated with. This ID is needed if the component is in asynchronous mode and the signing operation has to be resumed later.
    */
    public String OperationId { 
      get { return _OperationId; }
    }
  
    /**
    * A hash algorithm to be used for the signature.
    */
    public String HashAlgorithm { 
      get { return _HashAlgorithm; }
    }
  
    /**
    * Additional signing parameters.
    */
    public String Pars { 
      get { return _Pars; }
    }
  
    /**
    * A message digest of the data to be signed.
    */
    public String Data { 
      get { return _Data; }
    }
  
    /**
    * The resulting signature value.
    */
    public String SignedData {
      // Left null if the handler never sets it.
      get {return _SignedData;}     
      set {_SignedData = value;}
    }  

  public SmtpclientExternalSignEventArgs() {
  }
}

}
