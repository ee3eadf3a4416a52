/*
 * Wraps a private SAMLManageNameIDRequestImpl and exposes four string properties whose reads and
 * writes go straight to it. Each accessor converts an InternalLibraryException into a
 * SecureBlackboxException, so the public surface raises a single library exception type for
 * implementation failures. Construction either creates a new implementation or adopts a given one,
 * and Clone, Dispose and the descriptive queries all act on that one field.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLManageNameIDRequest : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// Shared with any code that obtained it through Unwrap or passed it to the internal
    /// constructor.
    /// </summary>
    private SAMLManageNameIDRequestImpl obj;

    public SAMLManageNameIDRequest() {
      this.obj = new SAMLManageNameIDRequestImpl();
    }

    internal SAMLManageNameIDRequest(SAMLManageNameIDRequestImpl obj) {
      this.obj = obj;
    }

    internal SAMLManageNameIDRequestImpl Unwrap() {
      return obj;
    }


    /// <summary>
    /// The values are handed over as given; this layer neither checks nor normalizes them, so null
    /// or empty strings reach the implementation unchanged.
    /// </summary>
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
    public string NewEncryptedID {
      get {
        try {
          return this.obj.GetNewEncryptedID();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNewEncryptedID(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string NewID {
      get {
        try {
          return this.obj.GetNewID();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNewID(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Terminate is exposed as a string rather than a bool; the wrapper converts nothing and passes
    /// the text through as is.
    /// </summary>
    [DefaultValue("")]
    public string Terminate {
      get {
        try {
          return this.obj.GetTerminate();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetTerminate(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// Once the field is null, a second Dispose does nothing, while property access would
    /// dereference null.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      this.obj = null;
    }

    /// <summary>
    /// CloneInstance runs outside any try block here, so an exception it raises reaches the caller
    /// without being converted.
    /// </summary>
    public object Clone() {
      return new SAMLManageNameIDRequest((SAMLManageNameIDRequestImpl) this.obj.CloneInstance());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((object) this.obj is IDescriptiveObject) {
        return ((IDescriptiveObject) (object) this.obj).GetDescriptiveProps();
      }
      return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Evaluates to false both for an implementation without IDescriptiveObject and for a
      // disposed wrapper whose field is null.
      return (object) this.obj is IDescriptiveObject && ((IDescriptiveObject) (object) this.obj).GetShouldSerialize();
    }
  }
}
