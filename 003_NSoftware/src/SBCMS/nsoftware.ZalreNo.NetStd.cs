using System;


namespace SBCMS
{
        
    /// <summary>
    /// Represents a CMS advanced signature.
    /// </summary>
    public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
    {
/// <summary>
///  Returns count of timestamps of this signature.
/// </summary>
/// <returns>Count of timestamps of this signature.</returns>
protected internal int GetTimestampCount()
{
    // Counts only the signature timestamps. Content and validation timestamps are kept in separate
    // lists.
    int Result = FTimestamps.Count;
    return Result;
}

/// <summary>
///  Returns count of content timestamps of this signature.
/// </summary>
/// <returns>Count of content timestamps of this signature.</returns>
protected internal int GetContentTimestampCount()
{
    int Result = FContentTimestamps.Count;
    return Result;
}

/// <summary>
///  Returns count of validation timestamps of this signature.
/// </summary>
/// <returns>Count of validation timestamps of this signature.</returns>
protected internal int GetValidationTimestampCount()
{
    int Result = FValidationTimestamps.Count;
    return Result;
}

/// <summary>
///  Returns the issuer of the signer of the signature.
/// </summary>
/// <returns>Issuer of the signature's signer.</returns>
protected internal SBPKCS7Utils.TElPKCS7Issuer GetSigner()
{
    SBPKCS7Utils.TElPKCS7Issuer Result = FPKCS7Signer.Issuer;
    return Result;
}

/// <summary>
///  Returns the content of the signature.
/// </summary>
/// <returns>
/// Content of the signer (as byte array).
/// </returns>
protected internal byte[] GetContent()
{
    byte[] Result = FPKCS7Signer.Content;
    return Result;
}

/// <summary>
///  Returns the digest algorithm used in CMS signature.
/// </summary>
/// <returns>
/// Digest algorithm used in CMS signature (SB_ALGORITHM_DGST_* constants).
/// </returns>
protected internal int GetDigestAlgorithm()
{
    // The OID stored as the digest algorithm may be a combined signature-algorithm OID. When the
    // hash lookup returns its not-found value, the signature-algorithm table is tried and the hash
    // part is taken from it. If both fail, the not-found value is returned unchanged.
    int Result = SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
    if (Result == 32767)
    {
        Result = SBConstants.__Global.GetSigAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
        if (Result != 32767) Result = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Result);
    }
    return Result;
}

/// <summary>
///  Returns the encrypted content of the signature (the actual signature).
/// </summary>
/// <returns>
/// Encrypted content of the signature (the actual signature).
/// </returns>
protected internal byte[] GetEncryptedDigest()
{
    byte[] Result = FPKCS7Signer.EncryptedDigest;
    return Result;
}

/// <summary>
///  Sets the digest algorithm used in CMS signature.
/// </summary>
/// <param name="Value">
/// Digest algorithm used in CMS signature (SB_ALGORITHM_DGST_* constants).
/// </param>
protected internal void SetDigestAlgorithm(int Value)
{
    FPKCS7Signer.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(Value);
}

/// <summary>
///  Returns the digest encryption algorithm used in CMS signature.
/// </summary>
/// <returns>
/// Digest encryption algorithm used in CMS signature.
/// </returns>
protected internal int GetSignatureAlgorithm()
{
    int Result = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm, false);
    return Result;
}

/// <summary>
///  Determines whether the signature contains signed attributes or not.
/// </summary>
/// <returns>
/// True, if the signature contains signed attributes; false, if
/// the signature contains no signed attributes.
/// </returns>
protected internal bool GetSignedAttributesPresent()
{
    // An empty authenticated attribute list counts as no signed attributes.
    bool Result = FPKCS7Signer.AuthenticatedAttributes.Count > 0;
    return Result;
}

/// <summary>
///  Changes the value of <see cref="ContentType" /> property.
/// </summary>
/// <param name="V">
/// New value of this property.
/// </param>
protected internal void SetContentType(byte[] V)
{
    // The value is stored as a copy, so later changes to V do not affect the signature.
    FContentType = SBUtils.__Global.CloneArray(V);
}

/// <summary>
///  Changes the value of the content identifier.
/// </summary>
/// <param name="V">
/// New value of this property.
/// </param>
protected internal void SetContentIdentifier(byte[] V)
{
    FContentIdentifier = SBUtils.__Global.CloneArray(V);
}

/// <summary>
///  Begins asynchronous PKCS #1 CMS signing operation.
/// </summary>
/// <param name="Cert">
///  The certificate used for signing.
/// </param>
/// <param name="Chain">
///  Alternate certificate chain added to the signed data.
///  This parameter is used only if Cert parameter is not null. It can be null.
/// </param>
/// <param name="Pars">
///  Signing parameters to be used when performing the operation.
/// </param>
/// <param name="AdditionalData">
///  Custom data to be provided along with the request to the service.
/// </param>
/// <param name="State">
///  Asynchronous operation state object to be used by the application.
/// </param>
protected internal void InitiateAsyncSignPKCS1(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
{
    TElCMSSignature Self = this;
    if (SBUtils.__Global.GetTimeLen() != 1u) __Global.TickCounter();
    if ((FSubject is TElCMSSignature) && ((FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)) throw new EElCMSError(9251, "No signed data found");
    SBPKCS7.IElPKCS7SignedDataCommon SignedData = Self.GetSignedData();
    // Certificates are added to the signed data only when a certificate is given. Each one is
    // checked with IndexOf first, so a certificate already present is never added twice.
    if ((SignedData != null) && (!(Cert == null))) {
      // Option bit 16 is the same flag that the PKCS #7 path maps to IncludeCertsToSgnData. The
      // chain below is added whether or not this bit is set.
      if (((16 & Self.SigningOptions) == 16) && (SignedData.Certificates.IndexOf(Cert) < 0)) SignedData.Certificates.Add(Cert, true);
      if (!(Chain == null)) {
        int I = 0;
        // With an empty chain, stop3 is -1, and the loop body never runs.
        int stop3 = Chain.Count - 1;
        if (stop3 >= I) 
          do {
            if (SignedData.Certificates.IndexOf(Chain[I]) < 0) SignedData.Certificates.Add(Chain[I], true);
            I++;
          }
          while (!(I == stop3 + 1));
      }
    }
    // Option bit 32 matches InsertSigningCertificateAttr. Any existing signing-certificate
    // attribute is cleared first, so only this certificate is referenced.
    if (!(Cert == null) && ((32 & Self.SigningOptions) == 32)) {
      FSigningCertificate.Clear();
      Self.AddSigningCertificateAttribute(Cert);
    }
    // Attributes are adjusted before SignSubject, so the request is built from the final attribute
    // set.
    Self.AdjustAttributes();
    Self.SignSubject(Cert, false, null, false, null, true, Pars, AdditionalData, ref State);
    // The signature is left unsigned until the asynchronous result is applied, so a
    // countersignature on it is refused until then.
    FState = TSBCMSSignatureState.cssUnsigned;
}

/// <summary>
///  Begins asynchronous PKCS #7 CMS signing operation.
/// </summary>
/// <param name="Pars">
///  Signing parameters to be used when performing the operation.
/// </param>
/// <param name="AdditionalData">
///  Custom data to be provided along with the request to the service.
/// </param>
/// <param name="State">
///  Asynchronous operation state object to be used by the application.
/// </param>
protected internal void InitiateAsyncSignPKCS7(SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
{
    TElCMSSignature Self = this;
    if (SBUtils.__Global.GetTimeLen() != 1u) __Global.TickCounter();
    if ((FSubject is TElCMSSignature) && ((FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)) throw new EElCMSError(9251, "No signed data found");
    Self.AdjustAttributes();
    byte[] Hash = null;
    int SgnDataVersion = 0;
    bool Detached = true;
    byte[] SigID = null;
    string OperationID = null;
    // A countersignature's hash covers the parent signer's encrypted digest, computed with this
    // signer's digest algorithm, not the message content.
    if (FSubject is TElCMSSignature) Hash = Self.CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
    else if (FSubject is TElSignedCMSMessage) {
      // The cached content hash is keyed by algorithm. When caching is off, the hash is set empty
      // so that the check below always recomputes it.
      if (FUseCachedDigests) Hash = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false)); else SBUtils.__Global.SetLength(ref Hash, 0);
      // A null or empty hash here means that no cached value was found, so the content is hashed
      // and the result is stored back for other signers using the same algorithm.
      if ((Hash == null) || (Hash.Length == 0)) {
        Hash = Self.CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
        if ((Hash != null) && (Hash.Length > 0))
          (FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), Hash);
      }
      // SgnDataVersion stays 0 when the owner is neither a signature nor a signed message, and
      // then the hash also stays null.
      SgnDataVersion = (FSubject as TElSignedCMSMessage).FContentVersion;
    }
    SBDCDef.TElDCPKCS7SignParameters PKCS7SignPars = new SBDCDef.TElDCPKCS7SignParameters();
    try {
      PKCS7SignPars.IncludeCertsToSgnData = (16 & Self.SigningOptions) == 16;
      PKCS7SignPars.IncludeCertChain = true;
      PKCS7SignPars.InsertSigningCertificateAttr = (32 & Self.SigningOptions) == 32;
      PKCS7SignPars.ForceSigningCertificateV2Usage = (128 & Self.SigningOptions) == 128;
      PKCS7SignPars.InsertMessageDigests = (Self.SigningOptions & 1) == 1;
      PKCS7SignPars.IgnoreTimestampFailure = true;
      PKCS7SignPars.InsertSigningTime = (Self.SigningOptions & 2) == 2;
      PKCS7SignPars.InsertContentType = (Self.SigningOptions & 4) == 4;
      PKCS7SignPars.UseGeneralizedTimeFormat = (Self.SigningOptions & 8) == 8;
      PKCS7SignPars.SgnDataVersion = SgnDataVersion;
      PKCS7SignPars.SigningTime = FSigningTime;
      // An empty or missing content type falls back to the PKCS #7 data OID.
      if ((FContentType != null) && (FContentType.Length > 0)) PKCS7SignPars.ContentType = SBUtils.__Global.CloneArray(FContentType);
      else PKCS7SignPars.ContentType = SBUtils.__Global.CloneArray((byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA);
      PKCS7SignPars.Timestamp = false;
      PKCS7SignPars.UseUndefSize = Detached;
      PKCS7SignPars.UsePSS = Self.UsePSS;
      FCustomSignedAttributes.Copy(PKCS7SignPars.CustomSignedAttributes);
      FCustomUnsignedAttributes.Copy(PKCS7SignPars.CustomUnsignedAttributes);
      // A fresh identifier is sent inside the request's custom data and is also stored on this
      // signature below, so the two can be matched when the response comes back.
      SigID = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
      byte[] CustomData = EncodeAsyncData(SigID, AdditionalData);
      // OperationID is filled by the factory and is not used afterwards in this method.
      State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", Hash, SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), PKCS7SignPars, CustomData, Pars, ref OperationID);
    }
    finally
    {
      object TempObj = PKCS7SignPars;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      PKCS7SignPars = (SBDCDef.TElDCPKCS7SignParameters)TempObj;
    }
    // The identifier attribute is appended only after the custom unsigned attributes were copied
    // into the request parameters, so it is never sent as part of the request itself. It is stored
    // as a PrintableString value.
    int i = FCustomUnsignedAttributes.Count;
    FCustomUnsignedAttributes.Count = i + 1;
    FCustomUnsignedAttributes[i] = (byte[])__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID;
    FCustomUnsignedAttributes.get_Values(i).Add(SBASN1Tree.__Global.FormatAttributeValue(19 /*atPrintableString*/, SigID));
    // The signature stays unsigned until the asynchronous response is applied.
    FState = TSBCMSSignatureState.cssUnsigned;
}

/// <summary>
///  Encodes application-specific data for async functions.
/// </summary>
/// <param name="SigID">
///  Signature identifier.
/// </param>
/// <param name="ExternalData">
///  Custom external application data.
/// </param>
/// <returns>
///  Encoded async data.
/// </returns>
protected internal static byte[] EncodeAsyncData(byte[] SigID, byte[] ExternalData)
{
    byte[] Result = default(byte[]);
    SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
    try
    {
      SBASN1Tree.TElASN1SimpleTag ATag;
      // Builds a SEQUENCE (tag 48) of two OCTET STRINGs (tag 4): first SigID, then ExternalData.
      // DecodeAsyncData expects exactly this layout.
      Tag.TagId = 48;
      ATag = (((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)))));
      ATag.TagId = 4;
      ATag.Content = SBUtils.__Global.CloneArray(SigID);
      ATag = (((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)))));
      ATag.TagId = 4;
      ATag.Content = SBUtils.__Global.CloneArray(ExternalData);
      // The first SaveToBuffer call with an empty buffer reports the required size in N. The
      // buffer is then sized, written, and trimmed to the length actually written.
      int N = 0;
      Tag.SaveToBuffer(ref Result, 0, ref N);
      SBUtils.__Global.SetLength(ref Result, N);
      Tag.SaveToBuffer(ref Result, 0, ref N);
      SBUtils.__Global.SetLength(ref Result, N);
    }
    finally
    {
      object TempObj = Tag;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
    }
    return Result;
}

/// <summary>
///  Decodes application-specific data for async functions.
/// </summary>
/// <param name="EncodedData">
///  Encoded async data.
/// </param>
/// <param name="SigID">
///  Signature identifier.
/// </param>
/// <param name="ExternalData">
///  Custom external application data.
/// </param>
protected internal static void DecodeAsyncData(byte[] EncodedData, ref byte[] SigID, ref byte[] ExternalData)
{
    // Null or empty input is not an error. Both outputs become empty arrays.
    if ((EncodedData != null) && (EncodedData.Length > 0))
    {
        bool Succ = false;
        SBASN1Tree.TElASN1ConstrainedTag Tag = new SBASN1Tree.TElASN1ConstrainedTag();
        try
        {
          // Accepts only an outer SEQUENCE holding exactly two OCTET STRINGs, which is the shape
          // written by EncodeAsyncData. Any other shape, or a parse failure, ends in
          // EElDCProcessingError after the tag is freed.
          if (Tag.LoadFromBuffer(EncodedData, 0, (EncodedData != null) ? EncodedData.Length : 0) && (Tag.IsConstrained && (Tag.GetField(0).CheckType(48, true) && ((((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(0)))).Count == 2) && (((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(0)))).GetField(0).CheckType(4, false) && (((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(0)))).GetField(1).CheckType(4, false))))
          {
            SigID = SBUtils.__Global.CloneArray((((SBASN1Tree.TElASN1CustomTag)((((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(0)))).GetField(0)))).Content);
            ExternalData = SBUtils.__Global.CloneArray((((SBASN1Tree.TElASN1CustomTag)((((SBASN1Tree.TElASN1CustomTag)(Tag.GetField(0)))).GetField(1)))).Content);
            Succ = true;
          }
        }
        finally
        {
          object TempObj = Tag;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
        }
        if (!Succ) throw new SBDCDef.EElDCProcessingError("Invalid async state parameters");
    }
    else
    {
        SBUtils.__Global.SetLength(ref SigID, 0);
        SBUtils.__Global.SetLength(ref ExternalData, 0);
    }
}

/// <summary>
///  Updates owner of this signature.
/// </summary>
/// <param name="Subject">
///  Direct pointer to new owner.
/// </param>
/// <param name="PKCS7Signer">
///  PKCS#7 signer used to update current signer.
/// </param>
protected internal void UpdateOwner(object Subject, SBPKCS7.TElPKCS7Signer PKCS7Signer)
{
    // Resets every attribute, timestamp, countersignature and validation store, so that nothing
    // from the previous owner's signer survives the reassignment.
    TElCMSSignature Self = this;
    FSignaturePolicy.Clear();
    FSigningCertificate.Clear();
    FCustomSignedAttributes.Clear();
    FCustomUnsignedAttributes.Clear();
    FContentHints.Included = false;
    FContentReference.Included = false;
    FCommitmentTypeIndication.Clear();
    FSignerLocation.Clear();
    FCertificateRefs.Clear();
    FCertificateValues.Clear();
    FRevocationRefs.Clear();
    FRevocationValues.Clear();
    FSignerAttributes.Clear();
    FSignaturePolicyStore.Clear();
    Self.ClearTimestamps();
    Self.ClearContentTimestamps();
    Self.ClearValidationTimestamps();
    Self.ClearCountersignatures();
    FValCertificates.Clear();
    FValCRLs.Clear();
    FValOCSPs.Clear();
    SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);
    FMimeType = "";
    // The signer is reset before Assign, so fields absent from the new signer do not keep old
    // values.
    FPKCS7Signer.Reset();
    FPKCS7Signer.Assign(PKCS7Signer);
    FSubject = Subject;
    FState = TSBCMSSignatureState.cssSigned;
    // This value is overwritten below once the new signer's encryption algorithm OID has been
    // copied in.
    FPublicKeyAlgorithm = 32767;
    FSigningTime = SBUtils.__Global.DateTimeFromOADate(0d);
    FContentType = SBUtils.__Global.EmptyArray();
    FContentIdentifier = SBUtils.__Global.EmptyArray();
    FMessageDigest = SBUtils.__Global.EmptyArray();
    FUsePSS = false;
    FFingerprintAlgorithm = 28929;
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
    // This must come after FPKCS7Signer.Assign, because it reads the newly assigned OID.
    FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
    FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
    FValLastReason = 0;
    Self.AdjustSignerInfo();
}

/// <summary>
///  Returns countersignature at specified <paramref name="Index" />.
/// </summary>
/// <param name="Index">
///  Zero-based index of countersignature.
/// </param>
/// <returns>
///  Countersignature at specified index.
/// </returns>
public TElCMSSignature GetCountersignature(int Index)
{
    // Index is not range-checked here. The list's own bounds check applies. The getters below
    // follow the same rule.
    TElCMSSignature Result = FCountersignatures[Index] as TElCMSSignature;
    return Result;
}

/// <summary>
///  Returns timestamp at specified <paramref name="Index" />.
/// </summary>
/// <param name="Index">
///  Zero-based index of timestamp.
/// </param>
/// <returns>
///  Timestamp at specified index.
/// </returns>
public TElCMSTimestamp GetTimestamp(int Index)
{
    TElCMSTimestamp Result = FTimestamps[Index] as TElCMSTimestamp;
    return Result;
}

/// <summary>
///  Returns content timestamp at specified <paramref name="Index" />.
/// </summary>
/// <param name="Index">
///  Zero-based index of content timestamp.
/// </param>
/// <returns>
///  Content timestamp at specified index.
/// </returns>
public TElCMSTimestamp GetContentTimestamp(int Index)
{
    TElCMSTimestamp Result = FContentTimestamps[Index] as TElCMSTimestamp;
    return Result;
}

/// <summary>
///  Returns validation timestamp at specified <paramref name="Index" />.
/// </summary>
/// <param name="Index">
///  Zero-based index of validation timestamp.
/// </param>
/// <returns>
///  Validation timestamp at specified index.
/// </returns>
public TElCMSTimestamp GetValidationTimestamp(int Index)
{
    TElCMSTimestamp Result = FValidationTimestamps[Index] as TElCMSTimestamp;
    return Result;
}

/// <summary>
///  Creates instance of <see cref="TElCMSSignature" /> class.
/// </summary>
/// <param name="Subject">
///  Direct pointer to the owner of this <see cref="TElCMSSignature" />  instance.
/// </param>
public TElCMSSignature(object Subject) : base()
{
    TElCMSSignature Self = this;
    FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
    // A new, unsigned signature defaults to SHA-1 until SetDigestAlgorithm is called.
    FPKCS7Signer.DigestAlgorithm = (byte[])SBConstants.__Global.SB_OID_SHA1;
    FSubject = Subject;
    FDestroyPKCS7Signer = true;
    FState = TSBCMSSignatureState.cssUnsigned;
    FPublicKeyAlgorithm = 32767;
    FSigningTime = SBUtils.__Global.DateTimeFromOADate(0d);
    FContentType = SBUtils.__Global.EmptyArray();
    FSignaturePolicy = new TElCMSSignaturePolicy();
    FSigningCertificate = new TElCMSSigningCertificate();
    FContentHints = new TElCMSContentHints();
    FContentIdentifier = SBUtils.__Global.EmptyArray();
    FContentReference = new TElCMSContentReference();
    FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
    FSignerLocation = new TElCMSSignerLocation();
    FCertificateRefs = new TElCMSCertificateRefs();
    FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
    FRevocationRefs = new TElCMSRevocationRefs();
    FCountersignatures = new SBLists.ArrayList();
    FTimestamps = new SBLists.ArrayList();
    FContentTimestamps = new SBLists.ArrayList();
    FValidationTimestamps = new SBLists.ArrayList();
    FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FRevocationValues = new TElCMSRevocationValues();
    FSignerAttributes = new TElCMSSignerAttributes();
    FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
    FMimeType = "";
    FUsePSS = false;
    FUseCachedDigests = false;
    FFingerprintAlgorithm = 28929;
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    FMessageDigest = SBUtils.__Global.EmptyArray();
    FAuthenticodeMode = false;
    FLiberalMode = true;
    FPreserveUnsignedAttributes = false;
    FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
    // Bit 4 (InsertContentType) is part of these defaults. AddCountersignature clears it for
    // countersignatures.
    FSigningOptions = 66743;
    FSigningOptions |= 256;
    FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
    FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
    FValOCSPs = new SBLists.ArrayList();
    FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
    FValLastReason = 0;
    Self.AdjustSignerInfo();
}

/// <summary>
///  Creates instance of <see cref="TElCMSSignature" /> class from specified PKCS#7 <paramref name="PKCS7Signer" />.
/// </summary>
/// <param name="Subject">
///  Direct pointer to the owner of this <see cref="TElCMSSignature" />  instance.
/// </param>
/// <param name="PKCS7Signer">
///  PKCS#7 signer instance, used to initialize current instance of <see cref="TElCMSSignature" />.
/// </param>
public TElCMSSignature(object Subject, SBPKCS7.TElPKCS7Signer PKCS7Signer) : base()
{
    TElCMSSignature Self = this;
    FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
    // The given signer is copied into an owned instance, so the caller keeps ownership of its own
    // object.
    FPKCS7Signer.Assign(PKCS7Signer);
    FSubject = Subject;
    FDestroyPKCS7Signer = true;
    FState = TSBCMSSignatureState.cssSigned;
    FPublicKeyAlgorithm = 32767;
    FSigningTime = SBUtils.__Global.DateTimeFromOADate(0d);
    FContentType = SBUtils.__Global.EmptyArray();
    FSignaturePolicy = new TElCMSSignaturePolicy();
    FSigningCertificate = new TElCMSSigningCertificate();
    FContentHints = new TElCMSContentHints();
    FContentIdentifier = SBUtils.__Global.EmptyArray();
    FContentReference = new TElCMSContentReference();
    FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
    FSignerLocation = new TElCMSSignerLocation();
    FCertificateRefs = new TElCMSCertificateRefs();
    FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
    FRevocationRefs = new TElCMSRevocationRefs();
    FCountersignatures = new SBLists.ArrayList();
    FTimestamps = new SBLists.ArrayList();
    FContentTimestamps = new SBLists.ArrayList();
    FValidationTimestamps = new SBLists.ArrayList();
    FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FRevocationValues = new TElCMSRevocationValues();
    FSignerAttributes = new TElCMSSignerAttributes();
    FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
    FMessageDigest = SBUtils.__Global.EmptyArray();
    FUsePSS = false;
    FUseCachedDigests = false;
    FAuthenticodeMode = false;
    FLiberalMode = true;
    FPreserveUnsignedAttributes = false;
    FFingerprintAlgorithm = 28929;
    FMimeType = "";
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
    FSigningOptions = 1079;
    FSigningOptions |= 256;
    // This can only be derived after the signer has been assigned.
    FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
    FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
    FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
    FValOCSPs = new SBLists.ArrayList();
    FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
    FValLastReason = 0;
    Self.AdjustSignerInfo();
}

/// <summary>
///  Creates instance of <see cref="TElCMSSignature" /> class from specified signature <paramref name="Data" />.
/// </summary>
/// <param name="Subject">
///  Direct pointer to the owner of this <see cref="TElCMSSignature" />  instance.
/// </param>
/// <param name="Data">
///  ASN.1 encoded signature data.
/// </param>
public TElCMSSignature(object Subject, byte[] Data) : base()
{
    TElCMSSignature Self = this;
    FSigningTime = SBUtils.__Global.DateTimeFromOADate(0d);
    FContentType = SBUtils.__Global.EmptyArray();
    FSignaturePolicy = new TElCMSSignaturePolicy();
    FSigningCertificate = new TElCMSSigningCertificate();
    FContentHints = new TElCMSContentHints();
    FContentIdentifier = SBUtils.__Global.EmptyArray();
    FContentReference = new TElCMSContentReference();
    FCommitmentTypeIndication = new TElCMSCommitmentTypeIndication();
    FSignerLocation = new TElCMSSignerLocation();
    FCertificateRefs = new TElCMSCertificateRefs();
    FCertificateValues = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
    FRevocationRefs = new TElCMSRevocationRefs();
    FCountersignatures = new SBLists.ArrayList();
    FTimestamps = new SBLists.ArrayList();
    FContentTimestamps = new SBLists.ArrayList();
    FValidationTimestamps = new SBLists.ArrayList();
    FCustomSignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FCustomUnsignedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
    FRevocationValues = new TElCMSRevocationValues();
    FSignerAttributes = new TElCMSSignerAttributes();
    FSignaturePolicyStore = new TElCMSSignaturePolicyStore();
    FMessageDigest = SBUtils.__Global.EmptyArray();
    FMimeType = "";
    FUsePSS = false;
    FUseCachedDigests = false;
    FAuthenticodeMode = false;
    FLiberalMode = true;
    FPreserveUnsignedAttributes = false;
    // Set to null before parsing, so that the failure path below frees either nothing or the
    // partially filled signer.
    FPKCS7Signer = null;
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    FFingerprintAlgorithm = 28929;
    FLastValidationResult = SBPKICommon.TSBCMSAdvancedSignatureValidity.casvUnknown;
    FSigningOptions = 1079;
    FSigningOptions |= 256;
    bool Succ = false;
    int ErrorCode = -1;
    SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
    try
    {
      // The data must be a single top-level SEQUENCE holding a SignerInfo.
      if (Tag.LoadFromBuffer(Data) && (Tag.Count == 1) && Tag.GetField(0).CheckType(48, true))
      {
        FPKCS7Signer = new SBPKCS7.TElPKCS7Signer();
        ErrorCode = SBPKCS7.__Global.ProcessSignerInfo(Tag.GetField(0), FPKCS7Signer);
        if (ErrorCode == 0) Succ = true;
      }
    }
    finally
    {
      object TempObj = Tag;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
    }
    if (!Succ)
    {
      object TempObj = FPKCS7Signer;
      SBUtils.__Global.FreeAndNil(ref TempObj);
      FPKCS7Signer = (SBPKCS7.TElPKCS7Signer)TempObj;
      // ErrorCode -1 means the ASN.1 structure check failed before ProcessSignerInfo ran, which
      // gives 9226. A nonzero parser result gives 9227. The parser's raw code is kept in RealCode.
      int RealCode = ErrorCode;
      if (ErrorCode == -1) ErrorCode = 9226;
      else ErrorCode = 9227;
      throw new EElCMSError(ErrorCode, RealCode, "Invalid countersignature");
    }
    FDestroyPKCS7Signer = true;
    FState = TSBCMSSignatureState.cssSigned;
    FSubject = Subject;
    // This constructor reaches here only after a successful parse, so FPKCS7Signer is not null.
    FPublicKeyAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm);
    FValCertificates = new SBCustomCertStorage.TElMemoryCertStorage();
    FValCRLs = new SBCRLStorage.TElMemoryCRLStorage();
    FValOCSPs = new SBLists.ArrayList();
    FValLastValidity = SBX509.TSBCertificateValidity.cvOk;
    FValLastReason = 0;
    Self.AdjustSignerInfo();
}
    


/// <summary>
///  Destroys instance of specified <see cref="TElCMSSignature" /> .
/// </summary>
public override void Destroy()
{
    TElCMSSignature Self = this;
    object Tmp = null;
    // The signer is freed only when this object owns it. All three constructors set the ownership
    // flag to true.
    if (FDestroyPKCS7Signer)
    {
        Tmp = FPKCS7Signer;
        SBUtils.__Global.FreeAndNil(ref Tmp);
        FPKCS7Signer = Tmp as SBPKCS7.TElPKCS7Signer;
    }
    Tmp = FSignaturePolicy;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FSignaturePolicy = Tmp as TElCMSSignaturePolicy;
    Tmp = FSigningCertificate;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FSigningCertificate = Tmp as TElCMSSigningCertificate;
    Tmp = FCustomSignedAttributes;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCustomSignedAttributes = Tmp as SBPKCS7Utils.TElPKCS7Attributes;
    Tmp = FCustomUnsignedAttributes;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCustomUnsignedAttributes = Tmp as SBPKCS7Utils.TElPKCS7Attributes;
    Tmp = FContentHints;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FContentHints = Tmp as TElCMSContentHints;
    Tmp = FContentReference;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FContentReference = Tmp as TElCMSContentReference;
    Tmp = FCommitmentTypeIndication;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCommitmentTypeIndication = Tmp as TElCMSCommitmentTypeIndication;
    Tmp = FSignerLocation;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FSignerLocation = Tmp as TElCMSSignerLocation;
    Tmp = FCertificateRefs;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCertificateRefs = Tmp as TElCMSCertificateRefs;
    Tmp = FCertificateValues;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCertificateValues = Tmp as SBCustomCertStorage.TElCustomCertStorage;
    Tmp = FRevocationRefs;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FRevocationRefs = Tmp as TElCMSRevocationRefs;
    Tmp = FRevocationValues;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FRevocationValues = Tmp as TElCMSRevocationValues;
    Tmp = FSignerAttributes;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FSignerAttributes = Tmp as TElCMSSignerAttributes;
    Tmp = FSignaturePolicyStore;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FSignaturePolicyStore = Tmp as TElCMSSignaturePolicyStore;
    // The lists are emptied through the Clear methods before the lists themselves are freed, so
    // that their elements are disposed of as well.
    Self.ClearTimestamps();
    Self.ClearValidationTimestamps();
    Self.ClearCountersignatures();
    Tmp = FTimestamps;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FTimestamps = Tmp as SBLists.ArrayList;
    Tmp = FContentTimestamps;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FContentTimestamps = Tmp as SBLists.ArrayList;
    Tmp = FCountersignatures;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FCountersignatures = Tmp as SBLists.ArrayList;
    Tmp = FValidationTimestamps;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FValidationTimestamps = Tmp as SBLists.ArrayList;
    Tmp = FValCertificates;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FValCertificates = Tmp as SBCustomCertStorage.TElCustomCertStorage;
    Tmp = FValCRLs;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FValCRLs = Tmp as SBCRLStorage.TElMemoryCRLStorage;
    Tmp = FValOCSPs;
    SBUtils.__Global.FreeAndNil(ref Tmp);
    FValOCSPs = Tmp as SBLists.ArrayList;
    SBUtils.__Global.ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FMessageDigest);
    // These are set to null unconditionally, so a signer that was not owned is dropped but not
    // freed.
    FPKCS7Signer = null;
    FSubject = null;
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    base.Destroy();
}
    

/// <summary>
/// Makes a copy of another CMS signature.
/// </summary>
/// <param name="Source">
/// Source signature.
/// </param>
public void Assign(TElCMSSignature Source)
{
    TElCMSSignature Self = this;
    // This requires FPKCS7Signer to be non-null. The Source signer is copied, not shared.
    FPKCS7Signer.Assign(Source.FPKCS7Signer);
    FDestroyPKCS7Signer = Source.FDestroyPKCS7Signer;
    FState = Source.FState;
    FPublicKeyAlgorithm = Source.FPublicKeyAlgorithm;
    FSigningTime = Source.FSigningTime;
    FContentType = SBUtils.__Global.CloneArray(Source.FContentType);
    // Countersignatures, timestamps and custom attributes are cleared rather than copied from
    // Source.
    Self.ClearCountersignatures();
    Self.ClearTimestamps();
    Self.ClearContentTimestamps();
    Self.ClearValidationTimestamps();
    FCustomSignedAttributes.Count = 0;
    FCustomUnsignedAttributes.Count = 0;
    FMessageDigest = SBUtils.__Global.CloneArray(Source.FMessageDigest);
    FUsePSS = Source.FUsePSS;
    FUseCachedDigests = Source.FUseCachedDigests;
    FAuthenticodeMode = Source.FAuthenticodeMode;
    FLiberalMode = Source.FLiberalMode;
    FPreserveUnsignedAttributes = Source.FPreserveUnsignedAttributes;
    FFingerprintAlgorithm = Source.FFingerprintAlgorithm;
    // Internal certificate storages and validation stores are never copied. They start empty after
    // Assign.
    FInternalCertStorage = null;
    FInternalTrustedCertStorage = null;
    FLastValidationResult = Source.FLastValidationResult;
    FSigningOptions = Source.FSigningOptions;
    FValCertificates.Clear();
    FValCRLs.Clear();
    FValOCSPs.Clear();
    FValLastValidity = Source.FValLastValidity;
    FValLastReason = Source.FValLastReason;
    FMimeType = Source.FMimeType;
    Self.AdjustSignerInfo();
}

/// <summary>
///  Adds countersignature for this signature.
/// </summary>
/// <returns>
///  Index of added countersignature.
/// </returns>
public int AddCountersignature()
{
    // The new countersignature uses this signature as its owner, so signing it requires this
    // signature to be signed first.
    TElCMSSignature cmsSig = new TElCMSSignature((object)this);
    // Clearing bit 4 stops InsertContentType, so countersignatures do not carry a content-type
    // attribute.
    cmsSig.SigningOptions = cmsSig.SigningOptions & -5;
    int Result = FCountersignatures.Add(cmsSig);
    return Result;
}

/// <summary>
///  Adds countersignature for this signature.
/// </summary>
/// <param name="Signature">
///  ASN.1 encoded countersignature data.
/// </param>
/// <returns>
///  Index of added countersignature.
/// </returns>
public int AddCountersignature(byte[] Signature)
{
    // Invalid data throws EElCMSError from the constructor, and nothing is then added to the list.
    TElCMSSignature CmsSig = new TElCMSSignature((object)this, Signature);
    int Result = FCountersignatures.Add(CmsSig);
    return Result;
}
    }

}
