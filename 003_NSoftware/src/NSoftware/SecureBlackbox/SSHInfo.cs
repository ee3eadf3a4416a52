/*
 * Exposes read-only details of an SSH connection (key exchange, cipher, MAC and compression
 * algorithms for each direction, key sizes and fingerprints, byte counters, protocol version and
 * close reason), all taken from an internal implementation object. Every getter delegates to that
 * object and rethrows its SecureBlackboxInternalException as a SecureBlackboxException. There are
 * no setters, so the values can only change inside the implementation object. Clone wraps a copy
 * made by the implementation. Dispose releases it, after which the properties can no longer be
 * used.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SSHInfo : System.ICloneable, System.IDisposable, IDescriptiveObject {
    /// <summary>
    /// Single source for all values. After Dispose it is null, so getters and Clone throw
    /// NullReferenceException instead of a SecureBlackboxException.
    /// </summary>
    private SSHInfoImpl obj;

    public SSHInfo() {
      obj = new SSHInfoImpl();
    }

    /// <summary>
    /// Shares the given implementation object rather than copying it; Clone passes its freshly
    /// created copy through here.
    /// </summary>
    internal SSHInfo(SSHInfoImpl obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the shared inner object itself, not a copy, so other code can reach the same
    /// connection data.
    /// </summary>
    internal SSHInfoImpl Unwrap() {
      return obj;
    }

    /// <summary>
    /// Getter only: the wrapper offers no way to set this or any other connection value.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string ClientKeyAlgorithm {
      get {
        try {
          return obj.GetClientKeyAlgorithm();
        } catch (SecureBlackboxInternalException e) {
          // Converts the internal exception to the public SecureBlackboxException; any other
          // exception type escapes unchanged.
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int ClientKeyBits {
      get {
        try {
          return obj.GetClientKeyBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string ClientKeyFingerprint {
      get {
        try {
          return obj.GetClientKeyFingerprint();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string CloseReason {
      get {
        try {
          return obj.GetCloseReason();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string CompressionAlgorithmInbound {
      get {
        try {
          return obj.GetCompressionAlgorithmInbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string CompressionAlgorithmOutbound {
      get {
        try {
          return obj.GetCompressionAlgorithmOutbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string EncryptionAlgorithmInbound {
      get {
        try {
          return obj.GetEncryptionAlgorithmInbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string EncryptionAlgorithmOutbound {
      get {
        try {
          return obj.GetEncryptionAlgorithmOutbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Inbound and outbound key sizes are separate properties because each direction reports its
    /// own EncryptionAlgorithm value.
    /// </summary>
    [System.ComponentModel.DefaultValue(0)]
    public int InboundEncryptionKeyBits {
      get {
        try {
          return obj.GetInboundEncryptionKeyBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string KexAlgorithm {
      get {
        try {
          return obj.GetKexAlgorithm();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int KexBits {
      get {
        try {
          return obj.GetKexBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string KexLines {
      get {
        try {
          return obj.GetKexLines();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string MacAlgorithmInbound {
      get {
        try {
          return obj.GetMacAlgorithmInbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string MacAlgorithmOutbound {
      get {
        try {
          return obj.GetMacAlgorithmOutbound();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int OutboundEncryptionKeyBits {
      get {
        try {
          return obj.GetOutboundEncryptionKeyBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string PublicKeyAlgorithm {
      get {
        try {
          return obj.GetPublicKeyAlgorithm();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public int ServerKeyBits {
      get {
        try {
          return obj.GetServerKeyBits();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string ServerKeyFingerprint {
      get {
        try {
          return obj.GetServerKeyFingerprint();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string ServerSoftwareName {
      get {
        try {
          return obj.GetServerSoftwareName();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The byte counters are long so that totals above the int range can be reported; the designer
    /// default is 0.
    /// </summary>
    [System.ComponentModel.DefaultValue(0)]
    public long TotalBytesReceived {
      get {
        try {
          return obj.GetTotalBytesReceived();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    [System.ComponentModel.DefaultValue(0)]
    public long TotalBytesSent {
      get {
        try {
          return obj.GetTotalBytesSent();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The designer default of 2 is metadata only; the number actually returned comes from
    /// GetVersion.
    /// </summary>
    [System.ComponentModel.DefaultValue(2)]
    public int Version {
      get {
        try {
          return obj.GetVersion();
        } catch (SecureBlackboxInternalException e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Disposes the inner object if it implements IDisposable, then clears the reference; repeated
    /// calls are harmless because the null check skips the disposal.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable) obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // The copy comes from CreateClone on the inner object and is cast to SSHInfoImpl before
      // being wrapped in a new SSHInfo.
      return new SSHInfo((SSHInfoImpl) obj.CreateClone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Delegates to the inner object when it implements IDescriptiveObject; a null inner object,
      // as after Dispose, fails this test.
      if(obj is IDescriptiveObject) {
        return ((IDescriptiveObject) obj).GetDescriptiveProps();
      }
      else {
        // Falls back to an empty array rather than null.
        return new string[0];
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns true only when the inner object implements IDescriptiveObject and itself answers
      // true; otherwise, including after Dispose, the result is false.
      return (obj is IDescriptiveObject && ((IDescriptiveObject) obj).GetShouldSerialize());
    }
  }
}
