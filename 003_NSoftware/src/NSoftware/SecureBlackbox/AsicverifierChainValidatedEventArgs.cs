using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Reports the outcome of validating one certificate chain, identified by its subject name.
/// </summary>
public class AsicverifierChainValidatedEventArgs : EventArgs
{
  /*
    All parameters are to be treated as read-only, except for those
    specified otherwise.
  */

  // The Charset to be used for all returned strings, string parameters and string properties of the class: either ANSI, or UTF-8.
  internal string Charset;

  /*
    SubjectRDN
  */
  internal String _SubjectRDN;
  public String SubjectRDN
  {
    get
    {
      return _SubjectRDN;
    }
  }
  
  /*
    Chain validation result
  */
  internal int _ValidationResult;
  public int ValidationResult
  {
    get
    {
      return _ValidationResult;
    }
  }
  
  /*
    Chain validation details
  */
  internal int _ValidationDetails;
  /// <summary>
  /// Carries extra detail beside ValidationResult; the two are reported as separate integers.
  /// </summary>
  public int ValidationDetails
  {
    get
    {
      return _ValidationDetails;
    }
  }
}

}
