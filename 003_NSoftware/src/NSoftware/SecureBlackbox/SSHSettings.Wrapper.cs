/*
 * Exposes a set of SSH connection settings as public properties by forwarding every get and set to
 * one SSHSettingsImpl instance held in obj. Each accessor calls the matching Get or Set method on
 * that instance. Any InternalErrorException it raises becomes a SecureBlackboxException that wraps
 * the original, so callers see only the public exception type. Other exception types pass through
 * untouched. The wrapper stores no setting values of its own, so a read reflects the state of obj
 * at that moment. A wrapper is built either fresh or around an existing implementation, can be
 * cloned into a new wrapper, and releases obj on Dispose, after which the properties can no longer
 * be used.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;

public class SSHSettings : ICloneable, IDisposable, IDescriptivePropsProvider
  {
    /// <summary>
    /// The single backing instance behind every property. It becomes null after Dispose, and the
    /// accessors dereference it without checking.
    /// </summary>
    private SSHSettingsImpl obj;

    /// <summary>
    /// Creates and owns a new implementation object, so the settings start at whatever that object
    /// initializes them to. The DefaultValue attributes below assign nothing.
    /// </summary>
    public SSHSettings()
    {
      obj = new SSHSettingsImpl();
    }

    /// <summary>
    /// Wraps an existing implementation without copying it. Changes made through this wrapper are
    /// seen by every other holder of the same instance, and disposing this wrapper disposes that
    /// shared instance. Clone builds its result through this constructor.
    /// </summary>
    internal SSHSettings(SSHSettingsImpl obj)
    {
      this.obj = obj;
    }

    /// <summary>
    /// Hands out the live implementation itself rather than a copy, so internal callers act on the
    /// same state as this wrapper. It returns null once Dispose has run.
    /// </summary>
    internal SSHSettingsImpl Unwrap() 
    {
      return obj;
    }
    
    
    /// <summary>
    /// DefaultValue, here and on every property below, is System.ComponentModel metadata that
    /// designers and serializers compare against to decide whether a value differs from its
    /// default. It does not set the value. The try/catch shape in this getter and setter repeats
    /// for every property: only InternalErrorException is translated, and the original stays
    /// attached as the inner cause.
    /// </summary>
    [DefaultValue(true)]
    public bool AutoAdjustCiphers {
      get {
        try
        {
          return obj.GetAutoAdjustCiphers();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetAutoAdjustCiphers(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// The enum crosses to the implementation as an int in both directions. C# enum casts do no
    /// validation, so an int returned outside the defined members arrives as an undefined enum
    /// value. Likewise, any int a caller casts to the enum is passed down unchanged.
    /// </summary>
    [DefaultValue(SecureTransportPredefinedConfigurations.stpcDefault)]
    public SecureTransportPredefinedConfigurations BaseConfiguration {
      get {
        try
        {
          return (SecureTransportPredefinedConfigurations) obj.GetBaseConfiguration();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetBaseConfiguration((int) value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// String properties like this one are forwarded exactly as given, null included. Whether a
    /// null or badly formed value is rejected is decided by the implementation, and the getter
    /// returns whatever string the implementation currently holds.
    /// </summary>
    [DefaultValue("")]
    public string CompressionAlgorithms {
      get {
        try
        {
          return obj.GetCompressionAlgorithms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetCompressionAlgorithms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// Plain int passthrough with no range check in the wrapper. Any rejection of a value such as a
    /// negative level can only come from the implementation, and it reaches the caller as
    /// SecureBlackboxException only if raised as InternalErrorException.
    /// </summary>
    [DefaultValue(6)]
    public int CompressionLevel {
      get {
        try
        {
          return obj.GetCompressionLevel();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetCompressionLevel(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// This and the other size properties (MinWindowSize, MaxSSHPacketSize) are forwarded one by
    /// one. The wrapper checks no relation between them, so setting one never adjusts or validates
    /// the others here.
    /// </summary>
    [DefaultValue(2048000)]
    public int DefaultWindowSize {
      get {
        try
        {
          return obj.GetDefaultWindowSize();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetDefaultWindowSize(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string EncryptionAlgorithms {
      get {
        try
        {
          return obj.GetEncryptionAlgorithms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(false)]
    public bool ForceCompression {
      get {
        try
        {
          return obj.GetForceCompression();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetForceCompression(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string GSSAuthTypes {
      get {
        try
        {
          return obj.GetGSSAuthTypes();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSAuthTypes(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(false)]
    public bool GSSDelegateCreds {
      get {
        try
        {
          return obj.GetGSSDelegateCreds();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSDelegateCreds(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string GSSHostname {
      get {
        try
        {
          return obj.GetGSSHostname();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSHostname(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string GSSLib {
      get {
        try
        {
          return obj.GetGSSLib();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSLib(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string GSSMechanisms {
      get {
        try
        {
          return obj.GetGSSMechanisms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSMechanisms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string GSSProtocols {
      get {
        try
        {
          return obj.GetGSSProtocols();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetGSSProtocols(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// The unit and the handling of zero or negative values are left to the implementation. The
    /// wrapper only moves the integer across.
    /// </summary>
    [DefaultValue(45)]
    public int HandshakeTimeout {
      get {
        try
        {
          return obj.GetHandshakeTimeout();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetHandshakeTimeout(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string KexAlgorithms {
      get {
        try
        {
          return obj.GetKexAlgorithms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKexAlgorithms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string MacAlgorithms {
      get {
        try
        {
          return obj.GetMacAlgorithms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetMacAlgorithms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(262144)]
    public int MaxSSHPacketSize {
      get {
        try
        {
          return obj.GetMaxSSHPacketSize();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetMaxSSHPacketSize(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(2048)]
    public int MinWindowSize {
      get {
        try
        {
          return obj.GetMinWindowSize();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetMinWindowSize(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(false)]
    public bool ObfuscateHandshake {
      get {
        try
        {
          return obj.GetObfuscateHandshake();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetObfuscateHandshake(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string ObfuscationPassword {
      get {
        try
        {
          return obj.GetObfuscationPassword();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetObfuscationPassword(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("")]
    public string PublicKeyAlgorithms {
      get {
        try
        {
          return obj.GetPublicKeyAlgorithms();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetPublicKeyAlgorithms(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(false)]
    public bool RequestPasswordChange {
      get {
        try
        {
          return obj.GetRequestPasswordChange();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetRequestPasswordChange(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue("SecureBlackbox")]
    public string SoftwareName {
      get {
        try
        {
          return obj.GetSoftwareName();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetSoftwareName(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// Only stores the flag through the implementation. This wrapper performs no key checking of
    /// its own, and any effect of the flag happens outside this class.
    /// </summary>
    [DefaultValue(false)]
    public bool TrustAllKeys {
      get {
        try
        {
          return obj.GetTrustAllKeys();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetTrustAllKeys(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    [DefaultValue(false)]
    public bool UseAuthAgent {
      get {
        try
        {
          return obj.GetUseAuthAgent();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetUseAuthAgent(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// The integer is forwarded without interpretation. The wrapper does not check it against any
    /// set of allowed values.
    /// </summary>
    [DefaultValue(1)]
    public int Versions {
      get {
        try
        {
          return obj.GetVersions();
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetVersions(value);
        }
        catch (InternalErrorException ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    /// Only the first call does any work. Once obj has been cleared, the null check skips the inner
    /// Dispose on every later call. If this wrapper came from the internal constructor, the shared
    /// implementation is ended for its other holders as well.
    /// </summary>
    public void Dispose()
    {
      if (obj != null)
      {
        ((IDisposable) obj).Dispose();
      }

      // After this, property getters and setters dereference a null obj and throw
      // NullReferenceException, which their catch blocks do not translate. Unwrap returns null,
      // and Clone also throws NullReferenceException.
      obj = null;
      return;
    }

    /// <summary>
    /// Wraps whatever object the implementation's Clone returns in a new wrapper via the internal
    /// constructor. How deep the copy goes is decided by that Clone, not here.
    /// </summary>
    public object Clone()
    {
      return new SSHSettings((SSHSettingsImpl) obj.Clone());
    }
    
    /// <summary>
    /// Hidden from IntelliSense. Casting through object turns the is-test and the cast into runtime
    /// checks, whatever interfaces SSHSettingsImpl declares. After Dispose, obj is null and the
    /// test fails, so this still returns instead of throwing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      if ((object) obj is IDescriptivePropsProvider)
        return ((IDescriptivePropsProvider) (object) obj).GetDescriptiveProps();
      // An empty array rather than null, so callers can iterate the result without a null check,
      // both when the implementation is not a provider and after Dispose.
      return new string[0];
    }

    /// <summary>
    /// Returns false when the implementation is not a provider and also after Dispose, because null
    /// fails the is-test. The &amp;&amp; short-circuits, so the implementation's GetShouldSerialize
    /// is called only when the test passes, and its result is returned unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      return (object) obj is IDescriptivePropsProvider && ((IDescriptivePropsProvider) (object) obj).GetShouldSerialize();
    }

  }
}
