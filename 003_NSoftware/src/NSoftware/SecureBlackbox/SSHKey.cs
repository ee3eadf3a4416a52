/*
 * Wraps an SSH key loaded from a byte range, a stream or a file path, optionally with a password,
 * or created empty, around an internal implementation object. Each constructor and property passes
 * its work to that object, and SecureBlackboxInternalException is rethrown as
 * SecureBlackboxException. Most properties are read-only views of the key material and metadata:
 * the RSA, DSS, ECC and Ed parts as byte arrays, fingerprints, format and KDF settings. Only
 * Comment and Subject can be written. Clone and Dispose work as in the other wrappers, and Dispose
 * must be the last call.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SSHKey : System.ICloneable, System.IDisposable, IDescriptiveObject {
    /// <summary>
    /// Holds the loaded key. It is null after Dispose, when every property and Clone throw
    /// NullReferenceException.
    /// </summary>
    private SSHKeyImpl obj;

    /// <summary>
    /// The caller's array is copied with Array.Clone before loading, so changing that array later
    /// cannot alter what the implementation received. A null array is passed on as null, and
    /// startIndex and count are not checked here.
    /// </summary>
    public SSHKey(byte[] bytes, int startIndex, int count, string password) {
      try {
        // Failures while parsing or decrypting the key surface from this call and are rethrown as
        // the public exception type.
        obj = new SSHKeyImpl((bytes != null) ? (byte[]) bytes.Clone() : null, startIndex, count, password);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    /// <summary>
    /// Same as the password overload: the byte range is copied first and then loaded without a
    /// password.
    /// </summary>
    public SSHKey(byte[] bytes, int startIndex, int count) {
      try {
        obj = new SSHKeyImpl((bytes != null) ? (byte[]) bytes.Clone() : null, startIndex, count);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    /// <summary>
    /// The stream is passed as-is, not copied. How much of it is read and where its position ends
    /// up are decided by the implementation.
    /// </summary>
    public SSHKey(System.IO.Stream stream, string password) {
      try {
        obj = new SSHKeyImpl(stream, password);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    public SSHKey(System.IO.Stream stream) {
      try {
        obj = new SSHKeyImpl(stream);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    /// <summary>
    /// Loads from a file path given with a password; any error from the implementation is
    /// translated as in the other constructors.
    /// </summary>
    public SSHKey(string path, string password) {
      try {
        obj = new SSHKeyImpl(path, password);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    public SSHKey(string path) {
      try {
        obj = new SSHKeyImpl(path);
      } catch (SecureBlackboxInternalException e) {
        throw new SecureBlackboxException(e);
      }
    }

    /// <summary>
    /// Creates an empty key holder. This is the only public constructor without the exception
    /// translation, so anything the implementation throws here reaches the caller unchanged.
    /// </summary>
    public SSHKey() {
      obj = new SSHKeyImpl();
    }

    /// <summary>
    /// Shares rather than copies the given implementation object; Clone uses this to wrap the copy
    /// it makes.
    /// </summary>
    internal SSHKey(SSHKeyImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the live inner key object, so anything done through it affects this wrapper too.
    /// </summary>
    internal SSHKeyImpl Unwrap() {
      return obj;
    }

    /// <summary>
    /// Read-only: the algorithm, like the key material, is fixed by whatever the implementation
    /// loaded.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string Algorithm {
      get {
        try {
          return obj.GetAlgorithm();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int Bits {
      get {
        try {
          return obj.GetBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Comment {
      get {
        try {
          return obj.GetComment();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetComment(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Curve {
      get {
        try {
          return obj.GetCurve();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The byte-array properties carry no DefaultValue attribute; each returns whatever array
    /// GetDSSG and its siblings produce, and whether that is a copy is up to the implementation.
    /// </summary>
    public byte[] DSSG {
      get {
        try {
          return obj.GetDSSG();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] DSSP {
      get {
        try {
          return obj.GetDSSP();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] DSSQ {
      get {
        try {
          return obj.GetDSSQ();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] DSSX {
      get {
        try {
          return obj.GetDSSX();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] DSSY {
      get {
        try {
          return obj.GetDSSY();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] ECCD {
      get {
        try {
          return obj.GetECCD();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] ECCQX {
      get {
        try {
          return obj.GetECCQX();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] ECCQY {
      get {
        try {
          return obj.GetECCQY();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] EdPrivate {
      get {
        try {
          return obj.GetEdPrivate();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] EdPublic {
      get {
        try {
          return obj.GetEdPublic();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string FingerprintMD5 {
      get {
        try {
          return obj.GetFingerprintMD5();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string FingerprintSHA1 {
      get {
        try {
          return obj.GetFingerprintSHA1();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string FingerprintSHA256 {
      get {
        try {
          return obj.GetFingerprintSHA256();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool IsExtractable {
      get {
        try {
          return obj.GetIsExtractable();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool IsPrivate {
      get {
        try {
          return obj.GetIsPrivate();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public bool IsPublic {
      get {
        try {
          return obj.GetIsPublic();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int KDFRounds {
      get {
        try {
          return obj.GetKDFRounds();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] KDFSalt {
      get {
        try {
          return obj.GetKDFSalt();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The implementation reports the format as an int, and the cast turns it into SSHKeyFormats
    /// without checking that it is a defined member.
    /// </summary>
    [System.ComponentModel.DefaultValue(SSHKeyFormats.ckfOpenSSH)]
    public SSHKeyFormats KeyFormat {
      get {
        try {
          return (SSHKeyFormats) obj.GetKeyFormat();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string KeyProtectionAlgorithm {
      get {
        try {
          return obj.GetKeyProtectionAlgorithm();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAExponent {
      get {
        try {
          return obj.GetRSAExponent();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAIQMP {
      get {
        try {
          return obj.GetRSAIQMP();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAModulus {
      get {
        try {
          return obj.GetRSAModulus();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAP {
      get {
        try {
          return obj.GetRSAP();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAPrivateExponent {
      get {
        try {
          return obj.GetRSAPrivateExponent();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    public byte[] RSAQ {
      get {
        try {
          return obj.GetRSAQ();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Subject and Comment are the only writable properties; the new value goes to the
    /// implementation with no checks in this wrapper.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string Subject {
      get {
        try {
          return obj.GetSubject();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSubject(value);
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Calls Dispose on the inner key only if it implements IDisposable, then drops the reference,
    /// so a second call does nothing beyond reassigning null.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // CreateClone on the inner key supplies the copy, which is cast to SSHKeyImpl and wrapped
      // through the internal constructor.
      return new SSHKey((SSHKeyImpl) obj.CreateClone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Passes the request on only when the inner key implements IDescriptiveObject; a null
      // reference after Dispose takes the else path.
      if(obj is IDescriptiveObject) {
        return ((IDescriptiveObject) obj).GetDescriptiveProps();
      }
      else {
        // Returns an empty array rather than null when there is nothing to delegate to.
        return new string[0];
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // False unless the inner key implements IDescriptiveObject and returns true; the && keeps a
      // null or non-implementing object from being called.
      return (obj is IDescriptiveObject && ((IDescriptiveObject) obj).GetShouldSerialize());
    }
  }
}
