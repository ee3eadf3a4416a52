/*
 * Encrypts a loaded office document with a password and writes the encrypted result. The settings
 * live in protected fields and are reached through Get/Set methods, public and protected
 * properties, and a name-based pair of overrides (cb, cc) that read and write the tuning settings
 * as strings. Encrypt checks the document and the chosen encryption type, builds one of five
 * encryption handlers to match the document format, and assigns it to the document. It then writes
 * the result to the file named by OutputFile, to a caller-supplied stream, or to an in-memory
 * buffer exposed as OutputBytes. The settings are read only while Encrypt builds the handler, so
 * they must be set before the call.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBStrUtils;
using SBOfficeSecurity;

using nsoftware.SecureBlackbox;
using nsoftware.SecureBlackbox.OfficeEncryptor;

namespace nsoftware.SecureBlackbox.OfficeEncryptor {

[sbx200jc( "OfficeEncryptor", 4357, "" )]
public partial class sbx200dq : sbx200do {
  /// <summary>
  /// Set only when the constructor's owner is an sbx200dp; otherwise it stays null and Encrypt
  /// skips the DocumentLoaded notification.
  /// </summary>
  protected sbx200dp ownerComponent;
  protected string outputFile;
  protected Stream outputStream;
  protected byte[] outputBytes;
  protected string password;
  /// <summary>
  /// Kept in the range 0..5 by SetEncryptionType; 0 lets the document format pick the handler
  /// inside Encrypt.
  /// </summary>
  protected int encryptionType;
  /// <summary>
  /// Zero means no explicit algorithm, and Encrypt substitutes a per-format value; any other value
  /// is passed to the handler unchanged.
  /// </summary>
  protected int encryptionAlgorithm;
  protected bool encryptDocumentProperties;
  protected bool hardenedKeyGeneration;
  protected int rc4KeyBits;
  protected int hashAlgorithm;
  protected int saltSize;
  protected int spinCount;
  protected int checksumAlgorithm;
  protected int startKeyGenerationAlgorithm;

  /// <summary>
  /// Pairs encryption types with document formats: 1 and 2 need format 1, 3 and 4 need format 2,
  /// and 5 needs format 4. Type 0 fits any format. For example, type 3 on a format-1 document
  /// returns false, and Encrypt then raises the incompatible-type error.
  /// </summary>
  protected bool IsEncryptionTypeSupported() {
    switch (encryptionType) {
      case 1: 
      case 2: 
        return (int) cez.DocumentFormat == 1; 
      case 3: 
      case 4: 
        return (int) cez.DocumentFormat == 2; 
      case 5: 
        return (int) cez.DocumentFormat == 4; 
      default: 
        return true; 
    }
  }

  public string GetOutputFile() {
    string result = outputFile;
    return result;
  }
  
  public void SetOutputFile(string value) {
    outputFile = value;
  }

  public Stream GetOutputStream() {
    Stream result = outputStream;
    return result;
  }
  
  public void SetOutputStream(Stream value) {
    outputStream = value;
  }

  public byte[] GetOutputBytes() {
    byte[] result = outputBytes;
    return result;
  }

  public string GetPassword() {
    string result = password;
    return result;
  }
  
  public void SetPassword(string value) {
    password = value;
  }

  public int GetEncryptionType() {
    int result = encryptionType;
    return result;
  }
  
  public void SetEncryptionType(int value) {
    // Accepts values from 0 to 5 inclusive; anything else, such as 7 or -1, silently becomes 0
    // instead of raising an error.
    if ( ( ( value >= 0 ) ? 0 : 1 ) == 0 ? value <= 5 : false ) {
      encryptionType = value;
    }
    else {
      encryptionType = 0;
    }

  }

  public string GetEncryptionAlgorithm() {
    string result;
    // Zero is reported as "Default" rather than being passed to sbx200kj.e, which mirrors the way
    // SetEncryptionAlgorithm stores "Default".
    if ( encryptionAlgorithm != 0 ) {
      result = sbx200kj.e(encryptionAlgorithm);
    }
    else {
      result = "Default";
    }

    return result;
  }
  
  public void SetEncryptionAlgorithm(string value) {
    string text;
    text = value;
    int length;
    if ( value != null ) {
      length = text.Length;
    }
    else {
      length = 0;
    }

    // Null, an empty string and "default" in any letter case all store 0; only other names go
    // through sbx200kj.g.
    if ( ( ( length == 0 ) ? 0 : 1 ) != 0 ? SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0 : true ) {
      encryptionAlgorithm = 0;
    }
    else {
      encryptionAlgorithm = sbx200kj.g(value);
    }

  }

  public bool GetEncryptDocumentProperties() {
    bool result = encryptDocumentProperties;
    return result;
  }
  
  public void SetEncryptDocumentProperties(bool value) {
    encryptDocumentProperties = value;
  }

  public int GetRC4KeyBits() {
    int result = rc4KeyBits;
    return result;
  }
  
  public void SetRC4KeyBits(int value) {
    rc4KeyBits = value;
  }

  public bool GetHardenedKeyGeneration() {
    bool result = hardenedKeyGeneration;
    return result;
  }
  
  public void SetHardenedKeyGeneration(bool value) {
    hardenedKeyGeneration = value;
  }

  public string GetHashAlgorithm() {
    string result = sbx200kj.d(hashAlgorithm);
    return result;
  }
  
  public void SetHashAlgorithm(string value) {
    try {
      // When sbx200jo.y accepts the value, the field is set back to 28932, the same value the
      // constructor uses.
      if ( sbx200jo.y(value) ) {
        hashAlgorithm = 28932;
      }
      else {
        hashAlgorithm = sbx200kj.e(value);
      }

    }
    catch ( Exception ) {
      // Any exception from the name conversion is caught here and replaced by a call to sbx200jo.b
      // with the unsupported-hash message, so the field keeps its previous value.
      sbx200jo.b(1048580, "Unsupported hash algorithm");
    }

  }

  public int GetSaltSize() {
    int result = saltSize;
    return result;
  }
  
  public void SetSaltSize(int value) {
    saltSize = value;
  }

  public int GetSpinCount() {
    int result = spinCount;
    return result;
  }
  
  public void SetSpinCount(int value) {
    spinCount = value;
  }

  public string GetChecksumAlgorithm() {
    string result = sbx200kj.d(checksumAlgorithm);
    return result;
  }
  
  public void SetChecksumAlgorithm(string value) {
    checksumAlgorithm = sbx200kj.e(value);
  }

  public string GetStartKeyGenerationAlgorithm() {
    string result = sbx200kj.d(startKeyGenerationAlgorithm);
    return result;
  }
  
  public void SetStartKeyGenerationAlgorithm(string value) {
    startKeyGenerationAlgorithm = sbx200kj.e(value);
  }

  /// <summary>
  /// Returns one of the eight tuning settings as a string, chosen by its property name. The value
  /// is read through the protected property and then formatted by the ClassInfo singleton. Booleans
  /// and strings go to the matching overload of a, and the integer settings are widened to long
  /// first. Names not listed here are passed to the base class.
  /// </summary>
  protected override string cb(string name) {
    sbx200dq self;
    self = this;
    string result;
    if ( SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true) ) {
      result = sbx200dq.ClassInfo.Instance.a(self.EncryptDocumentProperties);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true) ) {
      result = sbx200dq.ClassInfo.Instance.a(self.HardenedKeyGeneration);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true) ) {
      result = sbx200dq.ClassInfo.Instance.a((long) self.RC4KeyBits);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true) ) {
      result = sbx200dq.ClassInfo.Instance.a(self.HashAlgorithm);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "SaltSize", true) ) {
      result = sbx200dq.ClassInfo.Instance.a((long) self.SaltSize);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "SpinCount", true) ) {
      result = sbx200dq.ClassInfo.Instance.a((long) self.SpinCount);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true) ) {
      result = sbx200dq.ClassInfo.Instance.a(self.ChecksumAlgorithm);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true) ) {
      result = sbx200dq.ClassInfo.Instance.a(self.StartKeyGenerationAlgorithm);
    }
    else {
      // Names such as OutputFile or Password are not handled here and fall through to the base
      // implementation.
      result = base.cb(name);
    }

    return result;
  }

  /// <summary>
  /// Counterpart of cb: it parses the string and assigns it through the protected property, so each
  /// value still passes through its Set method.
  /// </summary>
  protected override void cc(string name, string value) {
    sbx200dq self;
    self = this;
    if ( SBStrUtils.__Global.StringEquals(name, "EncryptDocumentProperties", true) ) {
      self.EncryptDocumentProperties = sbx200dq.ClassInfo.Instance.a(value, self.EncryptDocumentProperties);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true) ) {
      self.HardenedKeyGeneration = sbx200dq.ClassInfo.Instance.a(value, self.HardenedKeyGeneration);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true) ) {
      // The numeric and boolean conversions also receive the property's current value, while the
      // string settings use the one-argument b.
      self.RC4KeyBits = sbx200dq.ClassInfo.Instance.a(value, self.RC4KeyBits);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true) ) {
      self.HashAlgorithm = sbx200dq.ClassInfo.Instance.b(value);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "SaltSize", true) ) {
      self.SaltSize = sbx200dq.ClassInfo.Instance.a(value, self.SaltSize);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "SpinCount", true) ) {
      self.SpinCount = sbx200dq.ClassInfo.Instance.a(value, self.SpinCount);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "ChecksumAlgorithm", true) ) {
      self.ChecksumAlgorithm = sbx200dq.ClassInfo.Instance.b(value);
    }
    else if ( SBStrUtils.__Global.StringEquals(name, "StartKeyGenerationAlgorithm", true) ) {
      self.StartKeyGenerationAlgorithm = sbx200dq.ClassInfo.Instance.b(value);
    }
    else {
      // Unknown names are forwarded to the base class.
      base.cc(name, value);
    }
  }

  /// <summary>
  /// These protected properties simply forward to the Get/Set methods above; cb and cc reach the
  /// settings through them.
  /// </summary>
  [sbx200ji]
  protected bool EncryptDocumentProperties {
    get {
      sbx200dq self;
      self = this;
      return self.GetEncryptDocumentProperties();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetEncryptDocumentProperties(value);
    }
  }

  [sbx200ji]
  protected bool HardenedKeyGeneration {
    get {
      sbx200dq self;
      self = this;
      return self.GetHardenedKeyGeneration();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetHardenedKeyGeneration(value);
    }
  }

  [sbx200ji]
  protected int RC4KeyBits {
    get {
      sbx200dq self;
      self = this;
      return self.GetRC4KeyBits();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetRC4KeyBits(value);
    }
  }

  [sbx200ji]
  protected string HashAlgorithm {
    get {
      sbx200dq self;
      self = this;
      return self.GetHashAlgorithm();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetHashAlgorithm(value);
    }
  }

  [sbx200ji]
  protected int SaltSize {
    get {
      sbx200dq self;
      self = this;
      return self.GetSaltSize();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetSaltSize(value);
    }
  }

  [sbx200ji]
  protected int SpinCount {
    get {
      sbx200dq self;
      self = this;
      return self.GetSpinCount();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetSpinCount(value);
    }
  }

  [sbx200ji]
  protected string ChecksumAlgorithm {
    get {
      sbx200dq self;
      self = this;
      return self.GetChecksumAlgorithm();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetChecksumAlgorithm(value);
    }
  }

  [sbx200ji]
  protected string StartKeyGenerationAlgorithm {
    get {
      sbx200dq self;
      self = this;
      return self.GetStartKeyGenerationAlgorithm();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetStartKeyGenerationAlgorithm(value);
    }
  }

  /// <summary>
  /// Sets the defaults: both output targets empty, encryption type and algorithm 0, document
  /// properties encrypted, hardened key generation on, 128 RC4 key bits, a salt size of 16, 100000
  /// spins, and 28932 for all three hash-style algorithms.
  /// </summary>
  public sbx200dq(object owner, object context) : base(owner, context) {
    if ( owner is sbx200dp ) {
      ownerComponent = (sbx200dp) owner;
    }

    outputFile = "";
    outputStream = null;
    encryptionType = 0;
    encryptionAlgorithm = 0;
    password = "";
    encryptDocumentProperties = true;
    hardenedKeyGeneration = true;
    rc4KeyBits = 128;
    saltSize = 16;
    spinCount = 100000;
    hashAlgorithm = 28932;
    checksumAlgorithm = 28932;
    startKeyGenerationAlgorithm = 28932;
    sbx200k8.a().j();
  }

  public override void cj() {
    base.cj();
  }

  /// <summary>
  /// Runs the whole operation in order. It validates the output target, prepares the document,
  /// checks its state and format, builds and assigns a handler, and writes the encrypted output.
  /// Each call builds new handler objects. The outer finally calls dz and passes all five handler
  /// locals to sbx200jo.a, including the ones that stayed null.
  /// </summary>
  [sbx200jg("Encrypt")]
  public void Encrypt() {
  {
      sbx200dq self;
      self = this;
      // Raises an error when both a file name and a stream are set. If neither is set, the output
      // goes to OutputBytes instead.
      if ( sbx200jo.y(outputFile) ? false : outputStream != null ) {
        sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
      }

      SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler rc4Handler;
      SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler;
      SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler standardHandler;
      SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler agileHandler;
      SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeHandler;
      rc4Handler = null;
      cryptoApiHandler = null;
      standardHandler = null;
      agileHandler = null;
      openOfficeHandler = null;
      // Reassigned at the start of every call; only the in-memory branch later sets it from the
      // encrypted data.
      outputBytes = sbx200jo.h();
      self.dy();
      try {
        {
          self.a(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", (object) cez);
          if ( ownerComponent != null ) {
            ownerComponent.FireNotification("DocumentLoaded", "");
          }

          // These three checks run in order: already encrypted, not encryptable, then a type that
          // does not fit the format. Only the first failing check is reported.
          if ( cez.IsEncrypted ) {
            sbx200jo.b(24117253, "The document is already encrypted");
          }

          if ( ( ( cez.Encryptable ) ? 0 : 1 ) != 0 ) {
            sbx200jo.b(24117254, "The document cannot be encrypted");
          }

          if ( ( ( self.IsEncryptionTypeSupported() ) ? 0 : 1 ) != 0 ) {
            sbx200jo.b(1048578, "Selected encryption type cannot be used with the document format");
          }

          // Chooses the handler from DocumentFormat. Within a format, the explicit type picks
          // between two handlers, and type 0 falls to the else branch, so format 1 with type 0
          // uses the CryptoAPI handler.
          if ( (int) cez.DocumentFormat == 1 ) {
            if ( encryptionType == 1 ) {
              rc4Handler = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler((SBBaseClasses.TSBComponentBase) null);
              rc4Handler.Password = password;
              cez.EncryptionHandler = rc4Handler;
            }
            else {
              // RC4KeyBits, EncryptDocumentProperties and HardenedKeyGeneration are used only by
              // this handler.
              cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler((SBBaseClasses.TSBComponentBase) null);
              cryptoApiHandler.KeyLength = rc4KeyBits;
              cryptoApiHandler.EncryptDocumentProperties = encryptDocumentProperties;
              cryptoApiHandler.HardenedKeyGeneration = hardenedKeyGeneration;
              cryptoApiHandler.Password = password;
              cez.EncryptionHandler = cryptoApiHandler;
            }

          }
          else if ( (int) cez.DocumentFormat == 2 ) {
            // The agile handler is the only one that uses HashAlgorithm, SaltSize and SpinCount.
            if ( encryptionType == 4 ) {
              agileHandler = new SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler((SBBaseClasses.TSBComponentBase) null);
              // An unset algorithm becomes 28679 here; the standard handler below applies the same
              // value.
              if ( encryptionAlgorithm == 0 ) {
                agileHandler.CipherAlgorithm = 28679;
              }
              else {
                agileHandler.CipherAlgorithm = encryptionAlgorithm;
              }

              agileHandler.HashAlgorithm = hashAlgorithm;
              agileHandler.SaltSize = saltSize;
              int encryptorIndex;
              // Adds a password key encryptor and returns its index. The encryptor is then fetched
              // by that index so its own settings can be applied.
              encryptorIndex = agileHandler.AddPasswordKeyEncryptor(password);
              SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor keyEncryptor;
              keyEncryptor = (object) agileHandler[encryptorIndex] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
              // This copies the handler's cipher after the default has been applied, so the key
              // encryptor and the handler always use the same cipher.
              keyEncryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
              keyEncryptor.HashAlgorithm = hashAlgorithm;
              keyEncryptor.SpinCount = spinCount;
              keyEncryptor.SaltSize = saltSize;
              cez.EncryptionHandler = agileHandler;
            }
            else {
              // Used for format 2 with type 0 or type 3; it takes only the algorithm and the
              // password.
              standardHandler = new SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler((SBBaseClasses.TSBComponentBase) null);
              if ( encryptionAlgorithm == 0 ) {
                standardHandler.EncryptionAlgorithm = 28679;
              }
              else {
                standardHandler.EncryptionAlgorithm = encryptionAlgorithm;
              }

              standardHandler.Password = password;
              cez.EncryptionHandler = standardHandler;
            }

          }
          else if ( (int) cez.DocumentFormat == 4 ) {
            // Format 4 uses a different default, 28688, and is the only handler that receives
            // ChecksumAlgorithm and StartKeyGenerationAlgorithm.
            openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler((SBBaseClasses.TSBComponentBase) null);
            if ( encryptionAlgorithm == 0 ) {
              openOfficeHandler.EncryptionAlgorithm = 28688;
            }
            else {
              openOfficeHandler.EncryptionAlgorithm = encryptionAlgorithm;
            }

            openOfficeHandler.ChecksumAlgorithm = checksumAlgorithm;
            openOfficeHandler.StartKeyGenerationAlgorithm = startKeyGenerationAlgorithm;
            openOfficeHandler.Password = password;
            cez.EncryptionHandler = openOfficeHandler;
          }
          else {
            // Reached for any DocumentFormat other than 1, 2 or 4, before any output is written.
            sbx200jo.b(24117250, "Unsupported document format");
          }

          try {
            {
              self.a(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", (object) cez);
              // A file name takes priority. The stream from sbx200ki.c(outputFile) receives the
              // encrypted document and is then passed to sbx200jo.a in the finally block.
              if ( ( ( sbx200jo.y(outputFile) ) ? 0 : 1 ) != 0 ) {
                Stream fileStream;
                fileStream = sbx200ki.c(outputFile);
                try {
                  cez.EncryptTo(fileStream);
                }
                finally {
                  object disposable;
                  disposable = fileStream;
                  sbx200jo.a(ref disposable);
                  fileStream = (Stream) disposable;
                }
              }
              else {
                // With no file name and no stream, the document is encrypted into a MemoryStream,
                // and sbx200ki.b turns it into OutputBytes before the stream is passed to
                // sbx200jo.a.
                if ( outputStream == null ) {
                  Stream memoryStream;
                  memoryStream = new MemoryStream();
                  try {
                    cez.EncryptTo(memoryStream);
                    outputBytes = sbx200ki.b(memoryStream);
                  }
                  finally {
                    object disposable;
                    disposable = memoryStream;
                    sbx200jo.a(ref disposable);
                    memoryStream = (Stream) disposable;
                  }
                }
                else {
                  Stream targetStream;
                  targetStream = outputStream;
                  try {
                    cez.EncryptTo(targetStream);
                  }
                  finally {
                    // The caller's stream is passed to sbx200jo.a only if targetStream is no
                    // longer the same object as outputStream, so ownership normally stays with the
                    // caller.
                    if ( ( ( targetStream != null ) ? 1 : 0 ) != 0 ? (object) targetStream != (object) outputStream : false ) {
                      object disposable;
                      disposable = targetStream;
                      sbx200jo.a(ref disposable);
                      targetStream = (Stream) disposable;
                    }

                  }

                }

              }

            }

          }
          catch ( Exception ex ) {
            // Exceptions raised while preparing or writing the output are handed to sbx200ki.a.
            // Handler setup errors earlier in the method are not caught here.
            sbx200ki.a(ex);
          }

        }

      }
      finally {
        // Runs whether or not encryption succeeded. Nulling each local through the ref parameter
        // keeps the casts back to each handler type valid.
        self.dz();
        object handler;
        handler = rc4Handler;
        sbx200jo.a(ref handler);
        rc4Handler = (SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler) handler;
        handler = cryptoApiHandler;
        sbx200jo.a(ref handler);
        cryptoApiHandler = (SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler) handler;
        handler = standardHandler;
        sbx200jo.a(ref handler);
        standardHandler = (SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler) handler;
        handler = agileHandler;
        sbx200jo.a(ref handler);
        agileHandler = (SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler) handler;
        handler = openOfficeHandler;
        sbx200jo.a(ref handler);
        openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeEncryptionHandler) handler;
      }

    }

  }

  public string OutputFile {
    get {
      sbx200dq self;
      self = this;
      return self.GetOutputFile();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetOutputFile(value);
    }
  }

  public Stream OutputStream {
    get {
      sbx200dq self;
      self = this;
      return self.GetOutputStream();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetOutputStream(value);
    }
  }

  /// <summary>
  /// Read-only; it holds data only after an Encrypt call that had neither OutputFile nor
  /// OutputStream set.
  /// </summary>
  public byte[] OutputBytes {
    get {
      sbx200dq self;
      self = this;
      return self.GetOutputBytes();
    }
  }

  [sbx200jl("OfficeEncryptionType")]
  public int EncryptionType {
    get {
      sbx200dq self;
      self = this;
      return self.GetEncryptionType();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetEncryptionType(value);
    }
  }

  public string EncryptionAlgorithm {
    get {
      sbx200dq self;
      self = this;
      return self.GetEncryptionAlgorithm();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetEncryptionAlgorithm(value);
    }
  }

  public string Password {
    get {
      sbx200dq self;
      self = this;
      return self.GetPassword();
    }
    set {
      sbx200dq self;
      self = this;
      self.SetPassword(value);
    }
  }

  public override sbx200t.lj cd() {
    return sbx200dq.ClassInfo.Instance;
  }

  /// <summary>
  /// Singleton metadata for the class: ce reports the type, and cf builds a new instance from an
  /// owner and context. cd returns the same Instance.
  /// </summary>
  public class ClassInfo : sbx200do.no {

    /// <summary>
    /// Created once in the static constructor; the protected constructor keeps other code from
    /// making further instances except through subclasses.
    /// </summary>
    public static readonly sbx200dq.ClassInfo Instance;

    protected ClassInfo() {
    }
    static ClassInfo() {
      Instance = new sbx200dq.ClassInfo();
    }

    public override Type ce() {
      return typeof(sbx200dq);
    }

    public override object cf(object owner, object context) {
      return new sbx200dq(owner, context);
    }
  }

}

}
