/*
 * Forwards the properties of a POST-style binding (body text, form template, mode, relay state and
 * URL) to a private SAMLPOSTBindingImpl. Every accessor wraps the call so an
 * InternalLibraryException surfaces as a SecureBlackboxException. The enum Mode is stored as an
 * int by the implementation and cast at the boundary in both directions. Creation, adoption,
 * cloning and disposal all operate on the single implementation field.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLPOSTBinding : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// Owned by this wrapper when created by the public constructor, and shared when passed in
    /// through the internal one.
    /// </summary>
    private SAMLPOSTBindingImpl obj;

    public SAMLPOSTBinding() {
      this.obj = new SAMLPOSTBindingImpl();
    }

    internal SAMLPOSTBinding(SAMLPOSTBindingImpl obj) {
      this.obj = obj;
    }

    internal SAMLPOSTBindingImpl Unwrap() {
      return obj;
    }


    /// <summary>
    /// Body and FormTemplate are plain strings; this layer does not fill the template or combine it
    /// with the body.
    /// </summary>
    [DefaultValue("")]
    public string Body {
      get {
        try {
          return this.obj.GetBody();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetBody(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string FormTemplate {
      get {
        try {
          return this.obj.GetFormTemplate();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetFormTemplate(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The getter casts the implementation's int to SAMLPOSTBindingModes, so an unnamed number
    /// comes back as an unnamed enum value; the setter sends (int) value, which is the underlying
    /// number of whatever enum value is given.
    /// </summary>
    [DefaultValue(SAMLPOSTBindingModes.cspmClient)]
    public SAMLPOSTBindingModes Mode {
      get {
        try {
          return (SAMLPOSTBindingModes) this.obj.GetMode();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetMode((int) value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string RelayState {
      get {
        try {
          return this.obj.GetRelayState();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetRelayState(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// URL is passed through unchanged; no parsing or validation happens in this wrapper.
    /// </summary>
    [DefaultValue("")]
    public string URL {
      get {
        try {
          return this.obj.GetURL();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetURL(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// Releases the implementation once; later calls find the field null and skip it.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      this.obj = null;
    }

    /// <summary>
    /// The copy comes from the implementation's CloneInstance, cast back to SAMLPOSTBindingImpl,
    /// not from copying each property here.
    /// </summary>
    public object Clone() {
      return new SAMLPOSTBinding((SAMLPOSTBindingImpl) this.obj.CloneInstance());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Returns whatever property names the implementation supplies; this wrapper adds none of its
      // own.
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
