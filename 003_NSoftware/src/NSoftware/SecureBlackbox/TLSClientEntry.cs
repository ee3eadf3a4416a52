/*
 * TLSClientEntry exposes, read-only, the details of one TLS client connection: endpoint,
 * negotiated ciphersuite and algorithms, key sizes, certificate chain validation outcome and byte
 * counters. Every value is read on demand from a wrapped TLSClientEntryImpl, and any
 * InternalException it raises is rethrown as SecureBlackboxException. Entries are created either
 * with a fresh implementation or around an existing one handed in by internal code, which can get
 * it back through Unwrap. Dispose releases and clears the wrapped object, so property getters and
 * Clone must not be called afterwards.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class TLSClientEntry : System.ICloneable, System.IDisposable, IDescriptiveObject {
    /// <summary>
    /// The single source of every property value. It is shared, not copied, with whoever passed it
    /// to the internal constructor or received it from Unwrap, and it is null after Dispose.
    /// </summary>
    private TLSClientEntryImpl obj;

    /// <summary>
    /// Creates its own implementation object. The DefaultValue attributes on the properties are
    /// designer metadata only; the values actually returned come from this object.
    /// </summary>
    public TLSClientEntry() {
      this.obj = new TLSClientEntryImpl();
      
    }

    /// <summary>
    /// Stores the given implementation as is, so this entry and the caller see the same underlying
    /// state; Clone uses this to wrap the copy it obtains.
    /// </summary>
    internal TLSClientEntry(TLSClientEntryImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Hands back the same instance this entry reads from, so changes made through it show up in
    /// this entry's properties; returns null once Dispose has run.
    /// </summary>
    internal TLSClientEntryImpl Unwrap() {
      return this.obj;
    }



    // **** Section: Property definitions ****
    
    [global::System.ComponentModel.DefaultValue("")]
    public string Address {
      // Every getter follows this pattern: forward to the implementation and wrap an
      // InternalException in SecureBlackboxException. Exceptions of any other type, including a
      // NullReferenceException after Dispose, pass through unwrapped.
      get {
        try {
          return obj.GetAddress();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int ChainValidationDetails {
      get {
        try {
          return obj.GetChainValidationDetails();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue(typeof(ChainValidities), "cvtValid")]
    public ChainValidities ChainValidationResult {
      get {
        try {
          // The integer from the implementation is cast directly to ChainValidities; C# enum casts
          // do no range check, so an unrecognised code becomes an unnamed enum value rather than
          // an exception.
          return (ChainValidities)(obj.GetChainValidationResult());
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string Ciphersuite {
      get {
        try {
          return obj.GetCiphersuite();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue(false)]
    public bool ClientAuthenticated {
      get {
        try {
          return obj.GetClientAuthenticated();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string DigestAlgorithm {
      get {
        try {
          return obj.GetDigestAlgorithm();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string EncryptionAlgorithm {
      get {
        try {
          return obj.GetEncryptionAlgorithm();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((long) -1L)]
    public long ID {
      get {
        try {
          return obj.GetID();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string KeyExchangeAlgorithm {
      get {
        try {
          return obj.GetKeyExchangeAlgorithm();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int KeyExchangeKeyBits {
      get {
        try {
          return obj.GetKeyExchangeKeyBits();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string NamedECCurve {
      get {
        try {
          return obj.GetNamedECCurve();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue(false)]
    public bool PFSCipher {
      get {
        try {
          return obj.GetPFSCipher();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int Port {
      get {
        try {
          return obj.GetPort();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int PublicKeyBits {
      get {
        try {
          return obj.GetPublicKeyBits();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue(false)]
    public bool ResumedSession {
      get {
        try {
          return obj.GetResumedSession();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue(false)]
    public bool SecureConnection {
      get {
        try {
          return obj.GetSecureConnection();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string SignatureAlgorithm {
      get {
        try {
          return obj.GetSignatureAlgorithm();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int SymmetricBlockSize {
      get {
        try {
          return obj.GetSymmetricBlockSize();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((int)0)]
    public int SymmetricKeyBits {
      get {
        try {
          return obj.GetSymmetricKeyBits();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((long) 0L)]
    public long TotalBytesReceived {
      get {
        try {
          // Byte counters are 64-bit, so a long-lived connection can pass 2 GB without
          // overflowing.
          return obj.GetTotalBytesReceived();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue((long) 0L)]
    public long TotalBytesSent {
      get {
        try {
          return obj.GetTotalBytesSent();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string ValidationLog {
      get {
        try {
          return obj.GetValidationLog();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    
    [global::System.ComponentModel.DefaultValue("")]
    public string Version {
      get {
        try {
          return obj.GetVersion();
        } catch (InternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }
    


    // **** Section: Method definitions ****
    /// <summary>
    /// Releases the resources held by this TLSClientEntry.
    /// </summary>
    public void Dispose() {
      // The implementation is disposed only while the field is still set, so a second Dispose call
      // skips this step and only reassigns null.
      if (this.obj != null && this.obj != null){
        ((System.IDisposable)(this.obj)).Dispose();
      }
      // Clearing the field makes Unwrap return null and makes the descriptive-object methods fall
      // back to their empty results.
      this.obj = null;
    }

    /// <summary>
    /// Copies the current TLSClientEntry instance and its state.
    /// </summary>
    /// <returns>A copy of the current TLSClientEntry instance and its state.</returns>
    public object Clone() {
      // The copy comes from the implementation's CloneObject, cast to TLSClientEntryImpl and
      // wrapped through the internal constructor. Called after Dispose, the null field makes this
      // throw NullReferenceException.
      return new TLSClientEntry((TLSClientEntryImpl)(this.obj.CloneObject()));
    }


    /// <summary>
    /// Hidden from IntelliSense, together with GetShouldSerialize; both only forward the
    /// IDescriptiveObject contract to the wrapped object.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      #pragma warning disable CS0252, CS0253, CS1030
      // The type test is false both for an implementation that does not support IDescriptiveObject
      // and for a null field after Dispose; in either case an empty array is returned instead of
      // null.
      if (this.obj is IDescriptiveObject) {
        return ((IDescriptiveObject)this.obj).GetDescriptiveProps();
      }
      return new string[0];
      #pragma warning restore CS0252, CS0253, CS1030
    }
    
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      #pragma warning disable CS0252, CS0253, CS1030
      // Short-circuit evaluation means the implementation is queried only when it supports
      // IDescriptiveObject; otherwise, or after Dispose, the answer is false.
      return this.obj is IDescriptiveObject && ((IDescriptiveObject)this.obj).GetShouldSerialize();
      #pragma warning restore CS0252, CS0253, CS1030
    }
    
    
  }
}
