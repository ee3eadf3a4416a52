/*
 * Exposes a set of assertion values as public properties by forwarding every read and write to a
 * private SAMLAssertionInfoImpl instance, which holds the actual state. Each accessor runs inside
 * a try block, so an InternalLibraryException raised by the implementation reaches callers as a
 * SecureBlackboxException. The wrapper either creates its own implementation object or, through
 * the internal constructor, adopts one supplied by other library code, and Unwrap hands that same
 * object back. Dispose releases the implementation and clears the field, after which the
 * properties and Clone have nothing to act on.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public class SAMLAssertionInfo : ICloneable, IDisposable, IDescriptiveObject {
    /// <summary>
    /// The only state in this class; every property, Clone and the descriptive-object methods read
    /// through it, and it becomes null after Dispose.
    /// </summary>
    private SAMLAssertionInfoImpl obj;

    /// <summary>
    /// Creates a fresh implementation object that this wrapper owns and later disposes.
    /// </summary>
    public SAMLAssertionInfo() {
      this.obj = new SAMLAssertionInfoImpl();
    }

    /// <summary>
    /// Adopts an existing implementation object by reference, without copying it, so changes made
    /// through either reference are seen by both. Clone uses this constructor to wrap the instance
    /// returned by CloneInstance.
    /// </summary>
    internal SAMLAssertionInfo(SAMLAssertionInfoImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the wrapped instance itself, not a copy, so code holding it shares state with this
    /// wrapper and sees it disposed when this wrapper is disposed.
    /// </summary>
    internal SAMLAssertionInfoImpl Unwrap() {
      return obj;
    }


    /// <summary>
    /// The DefaultValue attributes here are metadata for designers and serializers; they do not set
    /// a starting value, which comes from whatever the implementation object reports.
    /// </summary>
    [DefaultValue(0)]
    public int AdviceAssertionCount {
      get {
        try {
          return this.obj.GetAdviceAssertionCount();
        } 
        catch (InternalLibraryException ex) {
          // The original exception is passed to the public exception's constructor; every getter
          // and setter below repeats this same conversion.
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetAdviceAssertionCount(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The enum crosses to the implementation as an int: the getter casts the stored number to
    /// SAMLAssertionTypes and the setter casts it back. A number with no named member comes through
    /// as an unnamed enum value rather than failing here.
    /// </summary>
    [DefaultValue(SAMLAssertionTypes.csatAssertionIDRef)]
    public SAMLAssertionTypes AssertionType {
      get {
        try {
          return (SAMLAssertionTypes) this.obj.GetAssertionType();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetAssertionType((int) value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Getter only: this, ChainValidationResult, SignatureValidationResult and ValidationLog report
    /// values held by the implementation, and this class offers no setter for any of them.
    /// </summary>
    [DefaultValue(0)]
    public int ChainValidationDetails {
      get {
        try {
          return this.obj.GetChainValidationDetails();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(ChainValidities.cvtValid)]
    public ChainValidities ChainValidationResult {
      get {
        try {
          return (ChainValidities) this.obj.GetChainValidationResult();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string ConditionsNotBefore {
      get {
        try {
          return this.obj.GetConditionsNotBefore();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetConditionsNotBefore(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string ConditionsNotOnOrAfter {
      get {
        try {
          return this.obj.GetConditionsNotOnOrAfter();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetConditionsNotOnOrAfter(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string EncryptedContent {
      get {
        try {
          return this.obj.GetEncryptedContent();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetEncryptedContent(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string ID {
      get {
        try {
          return this.obj.GetID();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetID(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string IDRef {
      get {
        try {
          return this.obj.GetIDRef();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetIDRef(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string IssueInstant {
      get {
        try {
          return this.obj.GetIssueInstant();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetIssueInstant(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(SignatureValidities.svtValid)]
    public SignatureValidities SignatureValidationResult {
      get {
        try {
          return (SignatureValidities) this.obj.GetSignatureValidationResult();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool Signed {
      get {
        try {
          return this.obj.GetSigned();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetSigned(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string URIRef {
      get {
        try {
          return this.obj.GetURIRef();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetURIRef(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string ValidationLog {
      get {
        try {
          return this.obj.GetValidationLog();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string Version {
      get {
        try {
          return this.obj.GetVersion();
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          this.obj.SetVersion(value);
        } 
        catch (InternalLibraryException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }



    /// <summary>
    /// A second call finds the field null and skips the inner Dispose, because the null check
    /// guards it.
    /// </summary>
    public void Dispose() {
      if (this.obj != null) {
        ((IDisposable) this.obj).Dispose();
      }
      // Clearing the field drops the reference. Afterwards the property accessors and Clone
      // dereference null, while GetDescriptiveProps and GetShouldSerialize return an empty array
      // and false, because an is-test on null is false.
      this.obj = null;
    }

    /// <summary>
    /// Builds the copy at the implementation level with CloneInstance, casts the result to
    /// SAMLAssertionInfoImpl and wraps it with the internal constructor, so the returned wrapper
    /// holds whatever instance CloneInstance produced.
    /// </summary>
    public object Clone() {
      return new SAMLAssertionInfo((SAMLAssertionInfoImpl) this.obj.CloneInstance());
    }

    /// <summary>
    /// Hidden from editor completion. It passes the request on only when the implementation object
    /// itself implements IDescriptiveObject.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Going through object lets the explicit interface cast compile even when the implementation
      // type is not statically known to implement IDescriptiveObject.
      if ((object) this.obj is IDescriptiveObject) {
        return ((IDescriptiveObject) (object) this.obj).GetDescriptiveProps();
      }
      // Falls back to an empty array rather than null, so callers can iterate the result without a
      // null check.
      return new string[0];
    }
    /// <summary>
    /// Because &amp;&amp; stops after a failed type test, this returns false without calling into
    /// an implementation that lacks IDescriptiveObject.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (object) this.obj is IDescriptiveObject && ((IDescriptiveObject) (object) this.obj).GetShouldSerialize();
    }
  }
}
