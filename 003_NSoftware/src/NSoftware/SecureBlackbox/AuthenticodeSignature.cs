namespace nsoftware.SecureBlackbox {
  /// <summary> The individual signature.</summary>
  ///<remarks>
  /// This class represents an individual signature over the file in the Authenticode container.
  ///
  ///  Authenticode, being a format for signing of executable files, allows applying multiple signatures over a single file - by multiple signers all together, 
  /// or few signers being added in sequence. 
  /// These signatures are stored in a common container, and can be accessed using the <b>Signature</b> class.
  /// </remarks>
  public class AuthenticodeSignature : System.ICloneable, System.IDisposable, IDescriptiveProps {
    /// <summary>
    /// The wrapped core that every property reads. Dispose sets it to null, and no getter checks
    /// for that, so properties must not be read after Dispose.
    /// </summary>
    private AuthenticodeSignatureCore obj;

    /// <summary>
    /// The core is stored as given, not copied. From here on this wrapper owns it, because Dispose
    /// disposes it.
    /// </summary>
    internal AuthenticodeSignature(AuthenticodeSignatureCore obj){
      this.obj = obj;
    }

    /// <summary>
    /// Returns the same core instance this wrapper holds. Disposing the wrapper also disposes what
    /// Unwrap returned, so callers must not keep it beyond the wrapper's lifetime.
    /// </summary>
    internal AuthenticodeSignatureCore Unwrap() {
      return obj;
    }

    /// <summary>The chain validation details returned during the last signature validation. </summary>
    /// <exclude/>
    /// <remarks>
    /// These details describe the nature and the reasons of the signing certificate chain validation failure.
    ///
    /// If the signature is valid (e.g. has passed successfully through validation, with the SignatureValidationResult property returning True) 
    /// then the chain of certificates applied to the file was also validated successfully. 
    ///
    /// If validation failed, then ChainValidationResult property is displayed. The ChainValidationDetails property returns 
    /// the combined error codes that were encountered during chain validation. Refer to the Remarks section of 
    /// <see cref="ChainValidationResult"/> property for the description of the particular reasons of chain 
    /// validation failure behind these values.
    /// </remarks>
    ///
    [System.ComponentModel.DefaultValue(0)]
    public int ChainValidationDetails {
      // The value is a combination of reason flags, so test individual bits rather than comparing
      // for equality. For example, cvrRootNotTrusted (32) together with cvrRevoked (4) reads as
      // 36.
      get {
        try {
          // Only SecureBlackboxInternalException is translated into the public
          // SecureBlackboxException. Any other exception from the core propagates unchanged. Every
          // getter below follows the same pattern.
          return obj.GetChainValidationDetails();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The outcome of the signing certificate chain validation.</summary>
    ///<remarks>
    /// The ChainValidationResult property contains the outcome of the validation of the certification chain for the signing certificate. 
    ///
    /// <para> Authenticode signature only indicates that the signer possessed the certificate with the signature-bearing private key at the time of signing. 
    /// The signing certificate may, however, have been not trusted at the time of signing, and may be distrusted now.  
    /// Trust of the signing certificate can be verified by building and validating the certificate chain that ties 
    /// down the signing certificate to the one of the trusted roots.  </para>
    /// 
    /// <para> The ChainValidationResult property is crucial in determining trust in the signature. 
    /// It is recommended to check this property after every file validation and  do not immediately trust the file even if the signature is valid. 
    /// The certificate applied to the file may have been trusted at the time of signing, but is not anymore, therefore whoever 
    /// check the file signature may get misled into thinking that the file signature is genuine while it is not. 
    /// These are, however, not the only cases when you need to check the ChainValidationResult property.
    /// You must especially check its value if you plan to execute this file immediately after validation. </para>  
    ///
    /// <para>If the chain validation result is anything but cvtValid, the <b>ChainValidationDetails</b> property should be checked 
    /// to get detailed information on the reason of chain validation failure. </para>  
    ///
    /// <para>Typical values of this property that may be returned by the class after a signature validation are as follows:</para>
    ///
    /// <list type="table">
    /// <listheader>
    ///   <term>Value</term>
    ///   <description>Meaning</description>
    /// </listheader>
    /// <item>
    ///   <term>0</term>
    ///   <description>Chain successfully validated. Since the chain contains a signature-bearing certificate, the file 
    ///  signature is deemed valid (and displayed as such by Windows and other SecureBlackbox-based applications). 
    ///   The <b> SignatureValidationResult</b> property is also assigned <b>svtValid</b> value.</description>
    /// </item>
    /// 
    /// <item>
    ///   <term>1</term>
    ///   <description>No certificate chain was validated. This value is returned if the signature did not contain any certfificates 
    ///   (besides the signing certificate), which is rare, but possible in turbo-signed files. 
    ///   Also typically accompanied by the <b>cvuUnknownError</b> value of the <b>ChainValidationDetails</b> 
    ///   property and an additional error in the validation log. Check the value of the <b> ErrorCode</b> 
    ///   property for more details on the problem.
    /// The file signature is deemed invalid. The <b> SignatureValidationResult</b> property is also assigned svtInvalid value.</description>
    /// </item>
    /// 
    /// <item>
    ///   <term>3</term>
    ///   <description>No winning chains were found in the end-entity certificate search tree for the signature. 
    ///   ChainValidationDetails will likely be set to cvrRootNotTrusted (32), cvrRevoked (4), or both.
    /// The file signature is deemed invalid. The <b> SignatureValidationResult</b> property is also assigned svtInvalid value.</description>
    /// </item>
    /// 
    /// <item>
    ///   <term>4</term>
    ///   <description>The ultimate issuer of the signing certificate (either the signing cert. itself, or one of the intermediate CAs holding the chain together) 
    ///   is on the revocation list. Typically comes with ChainValidationDetails equal to cvrRevoked (4).
    /// Signing certificate is deemed revoked. The file signature is deemed invalid. 
    /// The <b> SignatureValidationResult</b> property is also assigned svtInvalid value .</description>
    /// </item>
    /// 
    /// <item>
    ///   <term>5</term>
    ///   <description>The certificate chain appeared to be incomplete due to the network limitations. 
    ///   One or more required certificates could not be downloaded from the network. In some cases the validation 
    ///   details will also include the cvrNoRevocationCheck (8) flag. 
    /// Refer to the validation log file, it will contain more information on the certificates that can not be downloaded.
    /// File signature may perhaps be valid, but it is impossible to validate the signing certificate chain, therefore to verify that 
    /// the signing certificate did belong to the genuine signer. 
    /// The <b> SignatureValidationResult</b> property is also assigned svtUnknown value .  .</description>
    /// </item>
    /// 
    /// </list>
    /// 
    /// <para>
    ///  List of only the most widely seen values is given here. Other values are possible, described in the 
    ///  <b>ChainValidity</b> type documentation.
    ///  </para>
    /// </remarks>
    [System.ComponentModel.DefaultValue(ChainValidities.cvtValid)]
    public ChainValidities ChainValidationResult {
      // DefaultValue only informs designers and serializers. It does not mean the getter returns
      // cvtValid when validation has not run.
      get {
        try {
          // A C# enum cast does not range-check. An integer from the core with no matching
          // ChainValidities member comes through as an unnamed enum value instead of failing.
          return (ChainValidities) obj.GetChainValidationResult();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The claimed signing time of the file, as given by the attribute.</summary>
    ///<remarks>
    /// ClaimedSigningTime property contains the signing time as stated by the signer. This value is not normally 
    /// dependable as it is set by the system clock when signing the file 
    /// and may therefore be created earlier or later than the signing has actually finished. 
    /// </remarks>
    [System.ComponentModel.DefaultValue("")]
    public string ClaimedSigningTime {
      // The time comes back as the core's string and is passed on without parsing. The default is
      // the empty string.
      get {
        try {
          return obj.GetClaimedSigningTime();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>Signature description.</summary>
    ///<remarks>
    /// This property contains the description of the original executable file, if provided by the file's author.
    /// </remarks>
    [System.ComponentModel.DefaultValue("")]
    public string Description {
      get {
        try {
          return obj.GetDescription();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>Error code.</summary>
    ///<remarks>
    /// This property returns the error code (and the reason of validation failure) in the event when the signature validation ends up with runtime error.
    ///
    /// This property should not be confused with <b>ChainValidationDetails</b> property.
    /// The latter contains the error values that describe the reasons of signing certificate validation failure. 
    /// <b>ErrorCode</b> conatins generic validation error that does not necessarily affect 
    /// the result of the integrity check of the file itself.
    /// </remarks>
    [System.ComponentModel.DefaultValue(0)]
    public int ErrorCode {
      // This is separate from ChainValidationDetails. A nonzero code here does not by itself
      // decide the integrity result.
      get {
        try {
          return obj.GetErrorCode();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The chief error text.</summary>
    ///<remarks> 
    /// This property returns the generic error text in case an error occurs during validation. 
    /// </remarks>
    [System.ComponentModel.DefaultValue("")]
    public string ErrorMessage {
      get {
        try {
          return obj.GetErrorMessage();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The digest algorithm applied to the file.</summary>
    ///<remarks>
    /// FileHashAlgorithm property contains the hash algorithm that was applied to the file for signature validation.
    ///
    /// The value is given as one of the following strings: sha1, sha256, sha384, sha512.
    ///</remarks>
    [System.ComponentModel.DefaultValue("")]
    public string FileHashAlgorithm {
      get {
        try {
          // Per the remarks, the file digest is reported as one of sha1, sha256, sha384 or sha512.
          return obj.GetFileHashAlgorithm();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>The hash digest algorithm that was used to sign the file.</summary>
    ///<remarks>
    /// Hash algorithm will typically be SHA-1 or more secure SHA-256, SHA384 and SHA512 (SHA-1 based encodings 
    /// are getting deprecated as weak and gradually phased out). At the time of creation of the signature, the algorithm assigned to this 
    /// property was believed to be secure and reliable.
    ///                 
    /// Verify the hash algorithm before making any decisions based on the signature validity 
    /// (if you are considering accepting the signature as valid).
    ///</remarks>
    [System.ComponentModel.DefaultValue("")]
    public string HashAlgorithm {
      get {
        try {
          // This is the algorithm that signed the file, which need not be the one in
          // FileHashAlgorithm.
          return obj.GetHashAlgorithm();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>Signature validation result.</summary>
    ///<remarks>
    /// This property is used to assess the validity of the signature. 
    /// Merely verifying the digital signature is valid does not guarantee that you can trust this file. 
    /// The digital signature is an integrity check, not a sign of authenticity. 
    ///
    /// This property contains a value indicating the outcome of the signature validation. 
    /// Always verify both signature validity (expressed with this property) and the signing certificate validity (expressed by the <b> ChainValidationResult</b> property).
    ///
    /// This property may be assigned one of the following values (list contains commonly seen values only):
    ///
    /// <list type="table">
    ///
    /// <listheader>
    ///   <term>Value</term>
    ///   <description>Meaning</description>
    /// </listheader>
    /// <item>
    ///   <term>0</term>
    ///   <description>The algorithm has validated the digital signature and determined it to be valid. 
    ///   To check the validity of the signing certificate, one needs to verify th 
    /// value of the ChainValidationResult property. If validity of the certificate can not be established, the signer 
    /// may actually not be who they claim to be, and the file content may have been tampered with. DONOT base 
    /// any decisions (such as executing the file or importing the file data) on the value of this property 
    /// alone - always look at the signing certificate validity and other information included in the signature.</description>
    /// </item>
    /// 
    /// <item>
    ///   <term>1</term>
    ///   <description>The algorithm has validated the signature and determined it to be invalid. The file certainly can not be trusted, and 
    /// perhaps should not be used. A typical cause of this outcome is that the file has been modified (or 
    /// corrupted) after signing, which resulted in the recipient's decision to declare this file invalid.
    ///  </description>
    /// </item>
    /// 
    /// <item>
    ///   <term>2</term>
    ///   <description>The algorithm does not know enough about the signature format to validate it. The signature 
    /// was probably created using a 3rd party algorithm or an unknown version of these components.
    /// </description>
    /// </item>
    /// 
    ///<item>
    ///   <term>3</term>
    ///   <description>The algorithm (or the component that it was built upon) did not have suitable 
    /// implementation to process the cryptographic operations required to validate the signature 
    ///  value (a rare case most commonly related to the use of weak, no longer supported, cryptographic 
    ///  algorithms by the creator of the signature). This may be caused by a misconfiguration of the algorithm 
    ///  itself, its underlying components, or the target system, as well as by the choice of the signing options on the file creator's 
    ///  side. </description>
    ///</item>
    ///
    ///<item>
    ///   <term>4</term>
    ///   <description>Important information is missing from the signature making the signature impossible to validate, 
    /// e.g., the hash algorithm was not specified. The signature may have been generated incorrectly by a third-party 
    /// system, or it may have been deliberately tampered with.</description>
    ///   </item>
    ///
    ///<item>
    ///   <term>5</term>
    ///   <description>Validation of signature was not initiated, and therefore the outcome is undetermined. A rare case, 
    /// perhaps a coding bug.</description>
    ///</item>
    ///
    ///<item>
    ///<term>6</term>
    ///   <description>Critical error occurred during the signature validation, which does not permit to obtain the outcome.
    /// Details may be reported in the validation log or in the error message.</description>
    ///</item>
    ///</list>
    ///</remarks>
    [System.ComponentModel.DefaultValue(SignatureValidities.svtValid)]
    public SignatureValidities SignatureValidationResult {
      // As with ChainValidationResult, the svtValid default only affects designers and
      // serializers. Callers must check this property and ChainValidationResult together.
      get {
        try {
          // The enum cast does not validate, so values beyond the listed members reach callers as
          // undefined SignatureValidities values.
          return (SignatureValidities) obj.GetSignatureValidationResult();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary> Statement type.</summary>
    /// <exclude/>
    /// <remarks>
    /// The StatementType property contains a value indicating the purpose of the file. 
    ///
    /// If this property returns acsIndividualSPC (1) or acsCommercialSPC (2), the file has been signed for production purposes. 
    ///
    /// If the value of the property is acsTimeStampingPurpose (3), the file was signed for timestamping purposes (if no other 
    /// signatures/timestamps are present). 
    ///
    /// If no other signatures/timestamps are found in the file, the file is never considered signed, despite the value of the property.
    ///
    /// If the value of this property is acsIE40InstallationPurpose (4), this signature is used for installing CAB archives.  
    ///
    /// If it is not possible to determine the purpose of the file (e.g. some other value is returned), the file is never considered signed.
    /// </remarks>
    [System.ComponentModel.DefaultValue(AuthenticodeStatementTypes.acsUnknown)]
    public AuthenticodeStatementTypes StatementType {
      get {
        try {
          // The cast does not validate here either. Per the remarks, any value other than the
          // listed statement types means the file is not considered signed.
          return (AuthenticodeStatementTypes) obj.GetStatementType();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <exclude/>
    [System.ComponentModel.DefaultValue("")]
    public string URL {
      get {
        try {
          return obj.GetURL();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary> Validated signing time of the file.</summary>
    /// <exclude/>
    /// <remarks>
    /// This property contains signing time which is either the time signature was created according to the system clock 
    /// (if it can not be determined from other attributes, such as timestamp or secure countersignature), or the time taken  
    /// from timestamping attribute (whatever is returned by timestamping server) or indirect time taken from secure 
    /// countersignature time assigned by one of the counter-signers. It is recommended to use ValidatedSigningTime property 
    /// unless time coming from the non-validated sources is absolutely necessary to establish.
    /// </remarks>
   [System.ComponentModel.DefaultValue("")]
    public string ValidatedSigningTime {
      get {
        try {
          // Per the remarks, this is the timestamp or countersignature time when one is available,
          // and otherwise falls back to the signer's clock.
          return obj.GetValidatedSigningTime();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary> Validation log.</summary>
    /// <exclude/>
    /// <remarks>
    /// The validation log provides a more detailed explanation of any issues arising during verification of the digital signature or of the document.
    ///
    /// Error messages are added to the log to provide more specificity than the <b>ErrorCode</b>, which is also returned when validation errors occur. 
    /// The log may also contain warnings and informational messages. These messages do not cause validation to fail, unlike error messages.  
    /// </remarks>
    [System.ComponentModel.DefaultValue("")]
    public string ValidationLog {
      get {
        try {
          // The log may also hold warnings and informational lines. Only error entries correspond
          // to a failed validation.
          return obj.GetValidationLog();
        }catch(SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary> Releases resources held by this object.</summary>
    /// <exclude/>
    public void Dispose() {
      // A second Dispose sees null and skips the core. Only the first call disposes it.
      if(obj != null && obj != null) {
        ((System.IDisposable)obj).Dispose();
      }
      // Clearing the reference makes repeated Dispose calls harmless. It also makes the
      // null-tolerant members below report "nothing to describe".
      obj = null;
    }

    /// <summary> Creates a new copy of this object.</summary>
    public object Clone() {
      // The new wrapper owns whatever CloneObject returns, and each wrapper disposes only the core
      // it holds. This needs a live core, because after Dispose obj is null.
      return new AuthenticodeSignature((AuthenticodeSignatureCore)obj.CloneObject());
    }

    /// <summary>
    /// Hidden from IntelliSense but kept public, because it implements IDescriptiveProps.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Casting to object first lets the type test compile whatever the static relation between
      // the core type and the interface. The `is` test is false for null, so after Dispose this
      // returns an empty array instead of throwing.
      if ((object)obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object) obj).GetDescriptiveProps(); 
      } else {
        // A fresh empty array, so callers may modify the result without affecting other calls.
        return new string[0];
      }
    }

    /// <summary>
    /// Hidden from IntelliSense for the same reason as GetDescriptiveProps.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Short-circuit evaluation means the interface call is made only when the core is present
      // and implements IDescriptiveProps. A disposed wrapper or a plain core yields false.
      return (object)obj is IDescriptiveProps && ((IDescriptiveProps)(object) obj).GetShouldSerialize();
    }
  }
}
