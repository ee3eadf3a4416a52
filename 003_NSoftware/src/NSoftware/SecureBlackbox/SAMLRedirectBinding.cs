/*
 * Exposes the settings of a redirect-style binding, namely encoding, relay state, URL, signature
 * algorithm and three signing flags, by delegating each get and set to a private
 * SAMLRedirectBindingImpl. Any InternalLibraryException from the implementation is rethrown as a
 * SecureBlackboxException. The wrapper stores no values of its own, so it keeps no rule linking
 * the flags; every combination is passed on as set. Dispose releases the implementation once and
 * clears the field, and Clone wraps a copy produced by the implementation.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLRedirectBinding : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// Every property reads and writes through this field, so its state is shared with anything
    /// holding the same instance via Unwrap.
    /// </summary>
    private SAMLRedirectBindingImpl obj;

    public SAMLRedirectBinding() {
      this.obj = new SAMLRedirectBindingImpl();
    }

    internal SAMLRedirectBinding(SAMLRedirectBindingImpl obj) {
      this.obj = obj;
    }

    internal SAMLRedirectBindingImpl Unwrap() {
      return obj;
    }


    /// <summary>
    /// Encoding is a free string here; this layer applies no encoding itself and does not check the
    /// value against a list.
    /// </summary>
    [DefaultValue("")]
    public string Encoding {
      get {
        try {
          return this.obj.GetEncoding();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetEncoding(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// ForceSign, Sign and VerifySignatures are three independent flags at this level; setting one
    /// leaves the others as they were.
    /// </summary>
    [DefaultValue(false)]
    public bool ForceSign {
      get {
        try {
          return this.obj.GetForceSign();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetForceSign(value);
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

    [DefaultValue(false)]
    public bool Sign {
      get {
        try {
          return this.obj.GetSign();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSign(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The algorithm name goes to the implementation exactly as given, with no lookup or validation
    /// in this wrapper.
    /// </summary>
    [DefaultValue("")]
    public string SignatureAlgorithm {
      get {
        try {
          return this.obj.GetSignatureAlgorithm();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSignatureAlgorithm(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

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
    /// Only stores the flag through the implementation; this class performs no verification itself.
    /// </summary>
    [DefaultValue(false)]
    public bool VerifySignatures {
      get {
        try {
          return this.obj.GetVerifySignatures();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetVerifySignatures(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// The null check lets Dispose run more than once, since the first call clears the field.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      this.obj = null;
    }

    public object Clone() {
      // The object returned by CloneInstance is cast to SAMLRedirectBindingImpl; the cast would
      // fail with an InvalidCastException if CloneInstance returned some other type.
      return new SAMLRedirectBinding((SAMLRedirectBindingImpl) this.obj.CloneInstance());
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
      // Short-circuits to false when the implementation lacks IDescriptiveObject, so the second
      // call only runs when it has the interface.
      return (object) this.obj is IDescriptiveObject && ((IDescriptiveObject) (object) this.obj).GetShouldSerialize();
    }
  }
}
