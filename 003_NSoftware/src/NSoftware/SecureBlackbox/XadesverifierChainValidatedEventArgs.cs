/*
 * Carries a subject RDN and two integer results for a chain validation. Public members only read
 * the internal fields, which code in the same assembly assigns after the empty constructor runs.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierChainValidatedEventArgs : EventArgs {
    internal string Charset;
    internal string _SubjectRDN;
    public  string SubjectRDN {
      get {
        return _SubjectRDN;
      }
    }

    internal int _ValidationResult;
    public  int ValidationResult {
      get {
        return _ValidationResult;
      }
    }

    internal int _ValidationDetails;
    public  int ValidationDetails {
      get {
        return _ValidationDetails;
      }
    }

    /// <summary>
    /// Until they are assigned, SubjectRDN reads null and both integers read 0.
    /// </summary>
    public XadesverifierChainValidatedEventArgs() { }

  }

}
