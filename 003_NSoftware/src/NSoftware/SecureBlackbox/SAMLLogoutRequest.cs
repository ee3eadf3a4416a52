/*
 * Forwards four string properties to a private SAMLLogoutRequestImpl and turns any
 * InternalLibraryException raised on a get or set into a SecureBlackboxException. The lifecycle,
 * cloning and descriptive-object members follow the same pattern as the other SAML wrapper
 * classes: own or adopt an implementation, dispose it once, and delegate the descriptive queries
 * only when the implementation supports them.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLLogoutRequest : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// Holds all request state; this wrapper stores nothing of its own, and the field is null after
    /// Dispose.
    /// </summary>
    private SAMLLogoutRequestImpl obj;

    public SAMLLogoutRequest() {
      this.obj = new SAMLLogoutRequestImpl();
    }

    /// <summary>
    /// Wraps an implementation created elsewhere by reference, so both sides see the same state.
    /// </summary>
    internal SAMLLogoutRequest(SAMLLogoutRequestImpl obj) {
      this.obj = obj;
    }

    internal SAMLLogoutRequestImpl Unwrap() {
      return obj;
    }


    [DefaultValue("")]
    public string NameID {
      get {
        try {
          return this.obj.GetNameID();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNameID(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string NotOnOrAfter {
      get {
        try {
          return this.obj.GetNotOnOrAfter();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNotOnOrAfter(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string Reason {
      get {
        try {
          return this.obj.GetReason();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetReason(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Passes a single string through unchanged; this wrapper does not split or join several
    /// session values.
    /// </summary>
    [DefaultValue("")]
    public string SessionIndexes {
      get {
        try {
          return this.obj.GetSessionIndexes();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSessionIndexes(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// Disposes the implementation at most once, because the field is cleared right after the
    /// guarded call.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      this.obj = null;
    }

    /// <summary>
    /// The copy is made by the implementation's CloneInstance, and the result is cast back to
    /// SAMLLogoutRequestImpl before it is wrapped.
    /// </summary>
    public object Clone() {
      return new SAMLLogoutRequest((SAMLLogoutRequestImpl) this.obj.CloneInstance());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // When the implementation does not implement IDescriptiveObject, or the field is null after
      // Dispose, this yields an empty array.
      if ((object) this.obj is IDescriptiveObject) {
        return ((IDescriptiveObject) (object) this.obj).GetDescriptiveProps();
      }
      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (object) this.obj is IDescriptiveObject && ((IDescriptiveObject) (object) this.obj).GetShouldSerialize();
    }
  }
}
