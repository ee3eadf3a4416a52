/*
 * Exposes a PGP key through public properties that all forward to one wrapped sbx200el instance
 * held in a private field. Each getter and setter calls a member of that instance and turns any
 * sbx200n thrown into the public exception type, so callers catch a single exception type. The
 * internal constructor and Unwrap hand the wrapped instance across the library boundary, which
 * lets other internal code build a PGPKey around an existing object or reach the object behind
 * one. Clone wraps whatever the wrapped instance's ex() returns, and Dispose disposes the wrapped
 * instance and then clears the field.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;

  public class PGPKey : ICloneable, IDisposable, sbx200hk {
    /// <summary>
    /// The one piece of state; every property, Clone and the two descriptive methods read through
    /// it, and Dispose sets it to null.
    /// </summary>
    private sbx200el obj;

    public PGPKey() {
      obj = new sbx200el();
    }

    /// <summary>
    /// Opens the key from a file path; an sbx200n raised during construction comes out as the
    /// public exception, so no half-built PGPKey is returned.
    /// </summary>
    public PGPKey(String filename) {
      try {
        obj = new sbx200el(filename);
      } catch(sbx200n ex) {
        // The original exception is passed into the new one rather than dropped, which keeps its
        // details available to the caller.
        throw new SecureBlackboxException(ex);
      }
    }

    /// <summary>
    /// Stores the given reference as is, so this wrapper and the code that passed it in work on the
    /// same object.
    /// </summary>
    internal PGPKey(sbx200el obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the same reference held in the field, so state changed through it is seen by this
    /// wrapper and the reverse.
    /// </summary>
    internal sbx200el Unwrap() {
      return obj;
    }

    /// <summary>
    /// DefaultValue only tells designers and serializers which value counts as the default; it does
    /// not set BitsInKey, which starts with whatever the wrapped instance holds.
    /// </summary>
    [DefaultValue(2048)]
    public int BitsInKey {
      get {
        try {
          return obj.u();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // The wrapped type has several setters sharing one name with different parameter types,
          // here int, and the argument type picks which one runs; changing this property's type
          // would route the value to a different member.
          obj.b(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool CanEncrypt {
      get {
        try {
          return obj.r();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool CanSign {
      get {
        try {
          return obj.p();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String Curve {
      get {
        try {
          return obj.y();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.d(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool Enabled {
      get {
        try {
          return obj.ab();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Same name as the BitsInKey setter call, but the bool argument selects the bool
          // overload.
          obj.b(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("CAST5")]
    public String EncryptionAlgorithm {
      get {
        try {
          return obj.ae();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.g(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int Expires {
      get {
        try {
          return obj.t();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("SHA256")]
    public String HashAlgorithm {
      get {
        try {
          return obj.ad();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.f(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool IsPublic {
      get {
        try {
          return obj.m();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool IsSecret {
      get {
        try {
          return obj.n();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool IsSubkey {
      get {
        try {
          return obj.o();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String KeyFP {
      get {
        try {
          return obj.f();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("SHA256")]
    public String KeyHashAlgorithm {
      get {
        try {
          return obj.w();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String KeyID {
      get {
        try {
          return obj.e();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool OldPacketFormat {
      get {
        try {
          return obj.aa();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String Passphrase {
      get {
        try {
          return obj.ag();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.h(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool PassphraseValid {
      get {
        try {
          return obj.ah();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String PrimaryKeyID {
      get {
        try {
          return obj.k();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(PGPProtectionTypes.pptNone)]
    public PGPProtectionTypes Protection {
      get {
        try {
          // The integer is cast straight to the enum without a range check, so a value with no
          // named member still comes back as a PGPProtectionTypes.
          return (PGPProtectionTypes) obj.af();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // Sends the enum's underlying integer, so the numeric values of PGPProtectionTypes must
          // match what the wrapped instance expects.
          obj.d((int) value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String PublicKeyAlgorithm {
      get {
        try {
          return obj.v();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.b(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int QBits {
      get {
        try {
          return obj.x();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.c(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(false)]
    public bool Revoked {
      get {
        try {
          return obj.ai();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String SubkeyFP {
      get {
        try {
          return obj.h();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String SubkeyID {
      get {
        try {
          return obj.g();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String Timestamp {
      get {
        try {
          return obj.z();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String Username {
      get {
        try {
          return obj.j();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(PGPKeyValidities.pkvStrictlyValid)]
    public PGPKeyValidities Valid {
      get {
        try {
          // As with Protection, the integer is cast without a check that it names a
          // PGPKeyValidities member.
          return (PGPKeyValidities) obj.ac();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(-1)]
    public int Version {
      get {
        try {
          return obj.s();
        } catch(sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Both conditions test the same thing; when the field is already null nothing is disposed, so
    /// calling Dispose twice does no harm.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj != null) {
        ((IDisposable) obj).Dispose();
      }
      // Clearing the field drops this wrapper's reference to the disposed instance.
      obj = null;
    }

    public object Clone() {
      // The result of ex() is cast to sbx200el; if it were another type the cast would throw
      // InvalidCastException, and the new wrapper holds that object rather than the current one.
      return new PGPKey((sbx200el) obj.ex());
    }

    /// <summary>
    /// Hidden from editor member lists while remaining public, since it serves tooling rather than
    /// ordinary callers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Checked at run time: when the wrapped instance does not implement sbx200hk, an empty array
      // is returned instead of null, so callers can iterate the result directly.
      if ((object) obj is sbx200hk) {
        return ((sbx200hk) (object) obj).GetDescriptiveProps();
      }
      else {
        return new string[0];
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Short-circuits to false when the wrapped instance does not implement sbx200hk, so the cast
      // on the right runs only when it is valid.
      return (object) obj is sbx200hk && ((sbx200hk) (object) obj).GetShouldSerialize();
    }
  }
}
