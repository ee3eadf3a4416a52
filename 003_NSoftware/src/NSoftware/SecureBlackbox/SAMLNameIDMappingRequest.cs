/*
 * Presents a private SAMLNameIDMappingRequestImpl through five properties (two strings, two bools
 * and one more string), each getter and setter delegating directly and converting
 * InternalLibraryException into SecureBlackboxException. The wrapper keeps no copies of the
 * values, so reads always reflect the implementation's current state, including changes made
 * through an unwrapped reference. The parameterless constructor creates and owns the
 * implementation, and Dispose releases it and nulls the field.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLNameIDMappingRequest : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// The single source of truth for every property below; nothing is cached in the wrapper.
    /// </summary>
    private SAMLNameIDMappingRequestImpl obj;

    public SAMLNameIDMappingRequest() {
      this.obj = new SAMLNameIDMappingRequestImpl();
    }

    internal SAMLNameIDMappingRequest(SAMLNameIDMappingRequestImpl obj) {
      // Used when other library code already holds an implementation; no copy is taken.
      this.obj = obj;
    }

    internal SAMLNameIDMappingRequestImpl Unwrap() {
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

    /// <summary>
    /// NameIDPolicyAllowCreate and NameIDPolicyUseAllowCreate are stored as separate flags. Setting
    /// one through this class does not touch the other, and any link between them is up to the
    /// implementation.
    /// </summary>
    [DefaultValue(false)]
    public bool NameIDPolicyAllowCreate {
      get {
        try {
          return this.obj.GetNameIDPolicyAllowCreate();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNameIDPolicyAllowCreate(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The format and SP name qualifier strings go to the implementation without any checks in this
    /// layer.
    /// </summary>
    [DefaultValue("")]
    public string NameIDPolicyFormat {
      get {
        try {
          return this.obj.GetNameIDPolicyFormat();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNameIDPolicyFormat(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string NameIDPolicySPNameQualifier {
      get {
        try {
          return this.obj.GetNameIDPolicySPNameQualifier();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNameIDPolicySPNameQualifier(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool NameIDPolicyUseAllowCreate {
      get {
        try {
          return this.obj.GetNameIDPolicyUseAllowCreate();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetNameIDPolicyUseAllowCreate(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// Disposes the owned implementation; the null check makes repeated calls harmless, since the
    /// field is cleared after the first call.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      this.obj = null;
    }

    /// <summary>
    /// Wraps the result of CloneInstance in a new wrapper after casting it back to
    /// SAMLNameIDMappingRequestImpl.
    /// </summary>
    public object Clone() {
      return new SAMLNameIDMappingRequest((SAMLNameIDMappingRequestImpl) this.obj.CloneInstance());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if ((object) this.obj is IDescriptiveObject) {
        // Delegates only when the implementation supports the interface; otherwise the empty-array
        // fallback below is used.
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
