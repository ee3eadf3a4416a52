using System;

namespace SBTrustedList  {
/// <summary>
/// The TElTSLXMLSignature stores a single XML signature attached to a Trust Service Status List. 
/// </summary>
public class TElTSLXMLSignature : SBBaseClasses.TSBDisposableBase {

    private const int ERROR_SIGNATURE_ALREADY_CALCULATED = 741654;
    private const int ERROR_SIGNATURE_NOT_CALCULATED = 741655;
    private const int ERROR_NO_CERTIFICATE = 741647;
    private const int ERROR_NO_KEY_DATA = 741646;

    protected internal TElTrustServiceStatusList FTSL;

    protected internal SBXMLCore.TElXMLDOMElement FSignatureElement;

    protected internal SBXMLSig.TElXMLVerifier FVerifier;
    protected internal SBCustomCertStorage.TElCustomCertStorage FCertificates;
    protected internal SBX509.TElX509Certificate FSignerCertificate;
    protected internal SBXMLSec.TElXMLKeyInfoData FSignerKeyData;
    protected internal short FDigestMethod;
    protected internal bool FCalculated;

    protected internal TSBTSLPrepareSignatureEvent FOnPrepareSignature;
    protected internal TSBTSLBeforeSignEvent FOnBeforeSign;
    protected internal TSBTSLAfterSignEvent FOnAfterSign;
    protected internal SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
    protected internal bool FOwnXAdESProcessor;

    protected internal SBDC.TElDCAsyncState FAsyncState;
    protected internal bool FAsyncMode;
    protected internal SBDCSec.TElDCParameters FAsyncPars;
    protected internal byte[] FAsyncData;

    /// <summary>
    /// The additional data is copied so later changes by the caller do not affect the pending
    /// signing.
    /// </summary>
    protected internal void BeginAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] AdditionalData) {
      FAsyncMode = true;
      FAsyncPars = Pars;
      FAsyncState = null;
      FAsyncData = SBUtils.__Global.CloneArray(AdditionalData);
    }

    /// <summary>
    /// Clears the parameters and leaves async mode, also when Sign failed before the reload
    /// after signing, which performs Reset.
    /// </summary>
    protected internal SBDC.TElDCAsyncState EndAsyncOperation() {
      FAsyncMode = false;
      FAsyncPars = null;
      return FAsyncState;
    }

    /// <summary>
    /// Gathers every certificate embedded in X509Data key info, single ones and whole storages,
    /// into FCertificates, which Validate then tries as signer candidates.
    /// </summary>
    protected internal void LoadCertificates() {
      SBXMLSec.TElXMLKeyInfoX509Data KeyDataX509;
      int I;
      for (I = 0; I <= (FVerifier.Signature.KeyInfo.Count - 1); I++) {
        if (FVerifier.Signature.KeyInfo.get_ItemsDefault(I) is SBXMLSec.TElXMLKeyInfoX509Data) {
            KeyDataX509 = FVerifier.Signature.KeyInfo.get_ItemsDefault(I) as SBXMLSec.TElXMLKeyInfoX509Data;
            if (KeyDataX509.Certificate != null)
              FCertificates.Add(KeyDataX509.Certificate, true);
            if (KeyDataX509.CertStorage != null)
              KeyDataX509.CertStorage.ExportTo(FCertificates);
        }
      }
    }

    /// <summary>
    /// Takes over an existing signature element: everything is reset, the object counts as
    /// calculated, and certificates found in the key info are collected for Validate.
    /// </summary>
    protected internal void LoadFromXML(SBXMLCore.TElXMLDOMElement ASignatureElement, TElTrustServiceStatusList ATSL) {
        Reset();
        FTSL = ATSL;
        FSignatureElement = ASignatureElement;
        // Loaded signatures count as calculated, so Sign and the DigestMethod setter reject them.
        FCalculated = true;
        FVerifier = new SBXMLSig.TElXMLVerifier(null);
        FOwnXAdESProcessor = true;
        FXAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
        FVerifier.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier;
        FVerifier.Load(FSignatureElement);
        FVerifier.CryptoProviderManager = FTSL.CryptoProviderManager;
        // The digest method of the first reference is kept so that a later XAdES generation uses
        // the same digest.
        if(FVerifier.References.Count > 0)
          FDigestMethod = FVerifier.References.get_ReferenceDefault(0).DigestMethod;
        LoadCertificates();
    }

    protected internal void InternalSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool IncludeKey) {
      SBXMLSig.TElXMLSigner FSigner;
      SBXMLSec.TElXMLReference Reference;
      SBXMLCore.TElXMLDOMNode OutNode = null;

      if (IsCalculated) {
        throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_ALREADY_CALCULATED, "Cannot sign (signature already calculated)");
      }

      // The list must have an XML document to sign; it is built from the list's current contents
      // if none exists yet.
      if (FTSL.FXMLDocument == null)
        FTSL.InternalSaveToXML();

      FSigner = new SBXMLSig.TElXMLSigner(null);
      try {
          FSigner.CryptoProviderManager = FTSL.CryptoProviderManager;

          // XAdES properties are generated here only when GenerateXAdES did not already produce
          // them.
          if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner) {
              FSigner.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;
              if (FSigner.XAdESProcessor.QualifyingProperties == null)
                FSigner.XAdESProcessor.Generate();
          }

          FSigner.SignatureType = 4;
          FSigner.CanonicalizationMethod = 1;
          FSigner.SignatureMethod = SignatureMethod;
          Reference = new SBXMLSec.TElXMLReference();
          // When XAdES declares a data object format, the reference Id is taken from its
          // ObjectReference so the format points at this reference; GenerateXAdES uses
          // "#idReference".
          if ((FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner) &&
              ((FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner).QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Count > 0)) {
            string PureId = "";
            if (SBXMLUtils.__Global.ExtractIdFromLocalURI((FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner).QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats[0].ObjectReference, out PureId))
                Reference.ID = PureId;
          }
          Reference.DigestMethod = FDigestMethod;
          Reference.TransformChain.AddEnvelopedSignatureTransform();
          Reference.URI = "";
          Reference.URINode = FTSL.FXMLDocument.DocumentElement;
          // The single reference has an empty URI with an enveloped-signature transform, so it
          // covers the whole list document except the signature itself; InternalValidate accepts a
          // reference with URI "" as covering the list.
          FSigner.References.Add(Reference);
          FSigner.IncludeKey = IncludeKey;
          FSigner.KeyData = KeyData;
          FSigner.OnFormatElement += FTSL.HandleFormatElement;
          FSigner.OnFormatText += FTSL.HandleFormatText;

          DoPrepareSignature(FSigner);
          // In two-step mode no signature value is computed here; InitiateAsyncSign hands back a
          // state for the remote side and CompleteAsyncSign inserts the result later.
          if (FAsyncMode)
            FSigner.GenerateSignatureAsync();
          else
            FSigner.GenerateSignature();
          DoBeforeSign(FSigner);
          if (FAsyncMode)
          {
            OutNode = FTSL.FXMLDocument.DocumentElement;
            FAsyncState = FSigner.InitiateAsyncSign(FAsyncPars, ref OutNode, FAsyncData);
            FSignatureElement = FSigner.Signature.XMLElement;
          }
          else {
            FSignatureElement = FSigner.SaveEnveloped(FTSL.FXMLDocument.DocumentElement);
          }
          DoAfterSign(FSigner);

          // Set before reload so a failed reload still leaves the object marked signed, blocking a
          // second Sign.
          FCalculated = true;

          SBDC.TElDCAsyncState SavedAsyncState = FAsyncState;
          ReloadSignature();
          FAsyncState = SavedAsyncState;
      } finally {
          object ToFree = FSigner;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          FSigner = null;
      }
    }

    protected internal TSBTSLXMLSignatureValidationStatus InternalValidate() {
      int I;
      bool ReferenceValid;
      TSBTSLXMLSignatureValidationStatus Result;

      if (FVerifier.ValidateSignature()) {
          Result = TSBTSLXMLSignatureValidationStatus.Valid;
          ReferenceValid = false;
          for (I = 0; I <= (FVerifier.References.Count - 1); I++) {
              // The signature is accepted as covering the list only if at least one reference
              // points to the whole document ("") or to the list's own Id; any reference with a
              // bad digest still marks the result invalid.
              if ((FVerifier.References.get_ReferenceDefault(I).URI == "") || (FVerifier.References.get_ReferenceDefault(I).URI == ("#" + FTSL.TSLId)))
                  ReferenceValid = true;//URI="" or URI="#<FTSL.TSLId>"
              if (!FVerifier.ValidateReference(FVerifier.References.get_ReferenceDefault(I)))
                  Result = TSBTSLXMLSignatureValidationStatus.InvalidReferenceDigest;
          }
          // A mathematically valid signature whose references cover other content only is reported
          // as InvalidReferenceDigest rather than Valid.
          if (!ReferenceValid)
              Result = TSBTSLXMLSignatureValidationStatus.InvalidReferenceDigest;
      }
      else if (FVerifier.KeyDataNeeded)
        Result = TSBTSLXMLSignatureValidationStatus.NoCertificate;
      else
          Result = TSBTSLXMLSignatureValidationStatus.InvalidSignature;

      return Result;
    }

    protected internal void ReloadSignature() {
      LoadFromXML(FSignatureElement, FTSL);
    }

    protected internal void SetDigestMethod(short Value) {
      if (IsCalculated)
        throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_ALREADY_CALCULATED, "Cannot sign (signature already calculated)");
      FDigestMethod = Value;
    }

    protected internal void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer) {
      if (FOnPrepareSignature != null)
        FOnPrepareSignature(this, Signer);
    }

    protected internal void DoBeforeSign(SBXMLSig.TElXMLSigner Signer) {
      if (FOnBeforeSign != null)
        FOnBeforeSign(this, Signer);
    }

    protected internal void DoAfterSign(SBXMLSig.TElXMLSigner Signer) {
      if (FOnAfterSign != null)
        FOnAfterSign(this, Signer);
    }

    
    public TElTSLXMLSignature() : base() {
        FTSL = null;
        FSignatureElement = null;
        FCalculated = false;
        FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
        FDigestMethod = 3;
        FVerifier = null;
        FSignerCertificate = null;
        FSignerKeyData = null;

        FXAdESProcessor = null;
        FOwnXAdESProcessor = false;

        FAsyncMode = false;
        FAsyncState = null;
        FAsyncPars = null;
        FAsyncData = SBUtils.__Global.EmptyArray();
    }

    ///<summary>
    ///Destroys the object.
    ///</summary>
    public override void Destroy() {
        // Reset frees the verifier and any owned XAdES processor; the certificate storage is freed
        // only here.
        Reset();
        object ToFree = FCertificates;
        SBUtils.__Global.FreeAndNil(ref ToFree);
        FCertificates = null;

        base.Destroy();
    }

    ///<summary>
    ///Resets the object to the default (empty) state.
    ///</summary>
    ///<remarks> The Reset method resets the object to the default (empty)
    ///state.
    ///</remarks>
    public void Reset() {
        // Reset runs again on every reload, so anything stored here besides the certificate
        // storage is lost after signing or loading.
        FSignatureElement = null;
        FTSL = null;
        FCalculated = false;
        FCertificates.Clear();
        FSignerCertificate = null;
        FSignerKeyData = null;
        FDigestMethod = 3;
        object ToFree = FVerifier;
        SBUtils.__Global.FreeAndNil(ref ToFree);
        FVerifier = null;
        FAsyncMode = false;
        FAsyncState = null;
        FAsyncPars = null;
        FAsyncData = SBUtils.__Global.EmptyArray();

        // An XAdES processor set from outside is only forgotten, never freed, unless this object
        // owns it.
        if (FOwnXAdESProcessor) {
            ToFree = FXAdESProcessor;
            SBUtils.__Global.FreeAndNil(ref ToFree);
            FXAdESProcessor = null;
        }
        else
            FXAdESProcessor = null;
    }

    ///<summary>
    ///Signs a block of data using a private key from a certificate.
    ///</summary>
    ///<param name="Certificate">
    ///Pass a certificate to this parameter to sign the data with the
    ///certificate's private key.
    ///</param>
    ///<remarks> Use the Sign method to calculate a signature on a
    ///block of data with a private key from the certificate passed as the
    ///parameter.
    ///</remarks>
    public void Sign(SBX509.TElX509Certificate Certificate) {
      SBXMLSec.TElXMLKeyInfoX509Data KeyDataX509;

      if (IsCalculated) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_ALREADY_CALCULATED, "Cannot sign (signature already calculated)");
      }
      // In two-step mode the certificate may be supplied later to CompleteAsyncSign, so null is
      // allowed only then.
      if ((Certificate == null) && (!FAsyncMode)) {
        throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_CERTIFICATE, "No certificate");
      }

      if (Certificate != null) {
          KeyDataX509 = new SBXMLSec.TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
          try {
              KeyDataX509.Certificate = Certificate;
              KeyDataX509.IncludeDataParams = 8;
              KeyDataX509.IncludeKeyValue = true;
              var SelectedMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
              InternalSign(KeyDataX509, SelectedMethod, true);
          } finally {
              object ToFree = KeyDataX509;
              SBUtils.__Global.FreeAndNil(ref ToFree);
              KeyDataX509 = null;
          }
      }
      else
          InternalSign(null, 3, true);
    }

    ///<summary>
    ///Signs a block of data using a certificate stored in a certificate storage.
    ///</summary>
    ///<param name="CertStorage">
    ///Pass a certificate storage to this parameter to sign the data with the
    ///private key contained by the first certificate in the storage.
    ///</param>
    ///<remarks> Use the Sign method to calculate a signature on a
    ///block of data with a private key from the certificate passed as the
    ///parameter.
    ///</remarks>
    public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage) {
      SBXMLSec.TElXMLKeyInfoX509Data KeyDataX509;

      if (IsCalculated) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_ALREADY_CALCULATED, "Cannot sign (signature already calculated)");
      }
      if (CertStorage == null)
      {
        throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_CERTIFICATE, "No certificate");
      }
      else
      {
          KeyDataX509 = new SBXMLSec.TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
          try {
              KeyDataX509.CertStorage = CertStorage;
              KeyDataX509.IncludeDataParams = 8;
              KeyDataX509.IncludeKeyValue = true;
              short SelectedMethod;
              // The signature method is chosen from the first certificate in the storage, so an
              // empty storage is rejected before signing starts.
              if (CertStorage.Count > 0)
                  SelectedMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
              else
                  throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_CERTIFICATE, "No certificate");

              InternalSign(KeyDataX509, SelectedMethod, true);
          } finally {
              object ToFree = KeyDataX509;
              SBUtils.__Global.FreeAndNil(ref ToFree);
              KeyDataX509 = null;
          }
      }
    }

    ///<summary>
    ///Signs the block of data using the provided key data.
    ///</summary>
    ///<param name="KeyData">
    ///Provide the valid key data object instance to sign the data using it.
    ///Note that all the XML key data classes are supported.
    ///</param>
    ///<param name="SignatureMethod">
    ///Specify the signature method that will be embedded into the signature
    ///and will be used to calculate it later on. Use one of the SBXMLSec's
    ///SIGN_ALGORITHM_XX constants to specify the valid signature method.
    ///</param>
    ///<param name="EmbedKeyInSignature">
    ///Specify true if you want to embed the key data object that was used to
    ///produce the signature into the signature.
    ///</param>
    ///<remarks> Call the Sign method to calculate a <link
    ///SBTrustedList.TElTSLXMLSignature, XML signature> object based on the contents
    ///of the enveloped data.
    ///<para>
    ///</para>
    ///
    ///Supply a key data object to this method to sign the data with a key
    ///represented by that object.
    ///<para>
    ///</para>
    ///
    ///The signature method must be one of the SBXMLSec's SIGN_XX constants. If
    ///you want to use the RSA-PSS scheme, make sure the Key data object has the
    ///correct PssParams information set.
    ///</remarks>
    public void Sign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
        if (IsCalculated)
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_ALREADY_CALCULATED, "Cannot sign (signature already calculated)");
        if (KeyData == null)
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_KEY_DATA, "No key data");
        InternalSign(KeyData, SignatureMethod, EmbedKeyInSignature);
    }

    ///<summary>
    ///Validates an XML signature.
    ///</summary>
    ///<remarks> Call the <b>Validate</b> method to validate the signature. If the
    ///signature is valid, signer's certificate is available in the <link
    ///SBTrustedList.TElTSLXMLSignature.SignerCertificate, SignerCertificate> property after that.
    ///<para>
    ///</para>
    ///The <b>Validate</b> method can handle two different cases:
    ///<list type="bullet">
    ///<item>The signature contains certificates. In this case, each certificate in
    ///the signature is checked for being the signer's certificate (using the
    ///public key the signature was made with). If such a certificate is
    ///encountered, it is selected as the signer certificate. Otherwise, the
    ///signature is considered to be invalid.
    ///</item>
    ///<item>
    ///The signature does not contain any certificates. The user must provide the
    ///signer certificate via a call to an overloaded <link
    ///SBTrustedList.TElTSLXMLSignature.Validate@TElX509Certificate, corresponding
    ///version> of the method.
    ///</item>
    ///</list>
    ///</remarks>
    public TSBTSLXMLSignatureValidationStatus Validate() {
      TSBTSLXMLSignatureValidationStatus Result;
      int I;
      SBXMLSec.TElXMLKeyInfoX509Data KeyDataX509;
      SBX509.TElX509Certificate CertWithChain;

      FSignerCertificate = null;
      FSignerKeyData = null;
      if (!IsCalculated) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_NOT_CALCULATED, "Cannot validate (signature is not calculated)");
      }
      // A verifier or element can be missing after Reset; the signature is then reloaded, and any
      // load failure the handler does not rethrow counts as an invalid signature.
      if ((FVerifier == null) || (FSignatureElement == null))
          try {
              ReloadSignature();
          } catch (Exception E) {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                  throw;
              else
                  return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
          }
      Result = TSBTSLXMLSignatureValidationStatus.NoCertificate;
      KeyDataX509 = new SBXMLSec.TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
      FVerifier.KeyData = KeyDataX509;
      try {
          // The first certificate chain is tried before any other certificate; InvalidPublicKey
          // means the key does not match, so the search moves on, while any other result, even a
          // failure, ends the search with that certificate as signer.
          if (FCertificates.ChainCount > 0) {
              CertWithChain = FCertificates[FCertificates.get_Chains(0)];

              KeyDataX509.Certificate = CertWithChain;
              Result = InternalValidate();
              if (Result != TSBTSLXMLSignatureValidationStatus.InvalidPublicKey) {
                FSignerCertificate = CertWithChain;
                return Result;
              }
          }
          else
              CertWithChain = null;

          for (I = 0; I <= (FCertificates.Count - 1); I++) {
              var Cert = FCertificates[I];
              // Reference comparison skips the chain certificate already tried above, so it is not
              // validated twice.
              if ((object)Cert != (object)CertWithChain) {
                  KeyDataX509.Certificate = Cert;
                  Result = InternalValidate();
                  if (Result != TSBTSLXMLSignatureValidationStatus.InvalidPublicKey) {
                      FSignerCertificate = Cert;
                      return Result;
                  }
              }
          }
      } finally {
          object ToFree = KeyDataX509;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          KeyDataX509 = null;
          // KeyDataX509 has just been freed, so the verifier must not keep a reference to it.
          FVerifier.KeyData = null;
      }

      // When no embedded certificate matches, non-X.509 key info entries such as raw key values
      // are tried; X.509 entries are skipped because their certificates were already loaded into
      // FCertificates.
      for (I = 0; I <= (FVerifier.Signature.KeyInfo.Count - 1); I++) {
          if ((FVerifier.Signature.KeyInfo.get_ItemsDefault(I) is SBXMLSec.TElXMLKeyInfoData) && !(FVerifier.Signature.KeyInfo.get_ItemsDefault(I) is SBXMLSec.TElXMLKeyInfoX509Data)) {
              FVerifier.KeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(I) as SBXMLSec.TElXMLKeyInfoData;
              Result = InternalValidate();
              FVerifier.KeyData = null;
              if (Result != TSBTSLXMLSignatureValidationStatus.InvalidPublicKey) {
                  FSignerKeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(I) as SBXMLSec.TElXMLKeyInfoData;
                  return Result;
              }
          }
      }

      // Returns NoCertificate when there were no candidates at all, otherwise the last
      // InvalidPublicKey result.
      return Result;
    }

    ///<summary>
    ///Validates the signature against the supplied signer certificate.
    ///</summary>
    ///<param name="Certificate">
    ///Supply the signer certificate here.
    ///</param>
    ///<remarks> Call the <b>Validate</b> method to validate the signature. If the
    ///signature is valid, the signer's certificate represented by the Cert object
    ///is set as the signer certificate to be associated with the signature. It is
    ///available in the <link SBTrustedList.TElTSLXMLSignature.SignerCertificate,
    ///SignerCertificate> property after that.
    ///</remarks>
    public TSBTSLXMLSignatureValidationStatus Validate(SBX509.TElX509Certificate Certificate) {
      TSBTSLXMLSignatureValidationStatus Result;
      SBXMLSec.TElXMLKeyInfoX509Data KeyDataX509;

      FSignerCertificate = null;
      FSignerKeyData = null;
      if (Certificate == null) {
        throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_CERTIFICATE, "No certificate");
      }

      if (!IsCalculated) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_NOT_CALCULATED, "Cannot validate (signature is not calculated)");
      }
      if ((FVerifier == null) || (FSignatureElement == null))
          try {
              ReloadSignature();
          } catch (Exception E) {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                  throw;
              else
                  return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
          }

      KeyDataX509 = new SBXMLSec.TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
      KeyDataX509.Certificate = Certificate;
      FVerifier.KeyData = KeyDataX509;
      try {
          Result = InternalValidate();
      } finally {
          object ToFree = KeyDataX509;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          KeyDataX509 = null;
      }
      // Any result other than a key mismatch, invalid signatures included, still records the given
      // certificate as signer.
      if (Result != TSBTSLXMLSignatureValidationStatus.InvalidPublicKey)
          FSignerCertificate = Certificate;

      return Result;
    }

    ///<summary>
    ///Validates the signature using the provided key data.
    ///</summary>
    ///<param name="KeyData">
    ///Provide the XML signature key data to check the signature against.
    ///</param>
    ///<remarks> Use this method to check the validity of the signature against the
    ///provide key data object.
    ///</remarks>
    public TSBTSLXMLSignatureValidationStatus Validate(SBXMLSec.TElXMLKeyInfoData KeyData) {
      TSBTSLXMLSignatureValidationStatus Result;

      FSignerCertificate = null;
      FSignerKeyData = null;
      if (KeyData == null) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_NO_KEY_DATA, "No key data");
      }

      if (!IsCalculated) {
          throw new SBTrustedListCore.EElTSLSecurityError(ERROR_SIGNATURE_NOT_CALCULATED, "Cannot validate (signature is not calculated)");
      }
      if ((FVerifier == null) || (FSignatureElement == null))
          try {
              ReloadSignature();
          } catch (Exception E) {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                  throw;
              else
                  return TSBTSLXMLSignatureValidationStatus.InvalidSignature;
          }

      FVerifier.KeyData = KeyData;
      Result = InternalValidate();
      if (Result != TSBTSLXMLSignatureValidationStatus.InvalidPublicKey)
          FSignerKeyData = KeyData;

      return Result;
    }

    public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate) {
      SBXMLAdESIntf.TElXAdESSigner Signer;
      SBXMLAdES.TElXMLDataObjectFormat DataFormat;

      // A previously owned processor is freed before a new signer replaces it; one supplied from
      // outside is just replaced.
      if (FOwnXAdESProcessor) {
          object ToFree = FXAdESProcessor;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          FXAdESProcessor = null;
      }
      FOwnXAdESProcessor = true;

      Signer = new SBXMLAdESIntf.TElXAdESSigner(null);
      FXAdESProcessor = Signer;
      Signer.XAdESVersion = 3;
      Signer.IgnoreTimestampFailure = false;
      // Both XAdES digests follow the current DigestMethod, so set DigestMethod before calling
      // this.
      Signer.SignedPropertiesReferenceDigestMethod = FDigestMethod;
      Signer.SigningCertificatesDigestMethod = FDigestMethod;
      if (SigningCertificate != null) {
        Signer.SigningCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
        Signer.OwnSigningCertificates = true;
        Signer.SigningCertificates.Add(SigningCertificate, false);
      }
      Signer.SigningTime = SBUtils.__Global.UTCNow();
      Signer.Generate(XAdESForm);
      DataFormat = new SBXMLAdES.TElXMLDataObjectFormat(Signer.XAdESVersion);
      DataFormat.MimeType = "text/xml";
      // This Id is later copied to the main reference in InternalSign, linking the data object
      // format to the signed list.
      DataFormat.ObjectReference = "#idReference";
      Signer.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(DataFormat);
    }

    public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate, SBTSPClient.TElCustomTSPClient TSPClient) {
        GenerateXAdES(XAdESForm, SigningCertificate);
        (FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner).TSPClient = TSPClient;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign() {
      SBDC.TElDCAsyncState Result;

      // Every InitiateAsyncSign overload follows this pattern: switch to two-step mode, run the
      // matching Sign, and return the state even if Sign threw, in which case the state is null.
      BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
      try {
          Sign((SBX509.TElX509Certificate)null);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
      try {
          Sign(Certificate);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
      try {
          Sign(CertStorage);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
      try {
          Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
      try {
          Sign((SBX509.TElX509Certificate)null);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
      try {
          Sign(CertStorage);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
      try {
          Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, AdditionalData);
      try {
          Sign((SBX509.TElX509Certificate)null);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, AdditionalData);
      try {
          Sign(Certificate);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, AdditionalData);
      try {
          Sign(CertStorage);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(null, AdditionalData);
      try {
          Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, AdditionalData);
      try {
          Sign((SBX509.TElX509Certificate)null);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, AdditionalData);
      try {
          Sign(CertStorage);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData) {
      SBDC.TElDCAsyncState Result;

      BeginAsyncOperation(Pars, AdditionalData);
      try {
          Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
      } finally {
          Result = EndAsyncOperation();
      }

      return Result;
    }

    public void CompleteAsyncSign(SBDC.TElDCAsyncState State) {
      SBX509.TElX509Certificate FCert;
      // The certificate is read from the async state and freed afterwards, so it must not be kept
      // by the caller.
      FCert = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(State);
      try {
          CompleteAsyncSign(State, FCert, true);
      } finally {
          object ToFree = FCert;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          FCert = null;
      }
    }

    /// <summary>
    /// Completes a two-step signature on the list's current XML document; the document must still
    /// be the one used by InitiateAsyncSign.
    /// </summary>
    public void CompleteAsyncSign(SBDC.TElDCAsyncState State, SBX509.TElX509Certificate Certificate, bool EmbedCertificate) {
      SBXMLSig.TElXMLSigner FSigner;
      SBXMLSec.TElXMLKeyInfoX509Data KD;
      object ToFree;

      FSigner = new SBXMLSig.TElXMLSigner(null);
      try {
          FSigner.CryptoProviderManager = FTSL.CryptoProviderManager;

          if (FXAdESProcessor is SBXMLAdESIntf.TElXAdESSigner)
              FSigner.XAdESProcessor = FXAdESProcessor as SBXMLAdESIntf.TElXAdESSigner;

          // The certificate is embedded only when requested; otherwise the key info left from the
          // first step is kept.
          if ((Certificate != null) && (EmbedCertificate)) {
              KD = new SBXMLSec.TElXMLKeyInfoX509Data(false, FTSL.CryptoProviderManager, null);
              try {
                  KD.Certificate = Certificate;
                  KD.IncludeDataParams = 8;
                  KD.IncludeKeyValue = true;
                  FSigner.KeyData = KD;
                  FSigner.IncludeKey = true;
                  FSigner.CompleteAsyncSign(FTSL.FXMLDocument, State);
              } finally {
                  ToFree = KD;
                  SBUtils.__Global.FreeAndNil(ref ToFree);
                  KD = null;
              }
          }
          else
              FSigner.CompleteAsyncSign(FTSL.FXMLDocument, State);

          // Loads the completed signature so Validate and Certificates reflect it.
          ReloadSignature();
      } finally {
          ToFree = FSigner;
          SBUtils.__Global.FreeAndNil(ref ToFree);
          FSigner = null;
      }
    }

    public short DigestMethod {
      get {
          return FDigestMethod;
      }
      set {
          // Changing the digest is refused once a signature exists, since it would no longer match
          // the signed references.
          SetDigestMethod(value);
      }
    }

    public bool IsCalculated {
      get {
          return FCalculated;
      }
    }

    public SBCustomCertStorage.TElCustomCertStorage Certificates {
      get {
          return FCertificates;
      }
    }

    public SBX509.TElX509Certificate SignerCertificate {
      get {
          return FSignerCertificate;
      }
    }

    public SBXMLSec.TElXMLKeyInfoData SignerKeyData {
      get {
          return FSignerKeyData;
      }
    }

    public SBXMLSig.TElXMLVerifier Verifier {
      get {
          return FVerifier;
      }
    }

    public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor {
      get {
          return FXAdESProcessor;
      }
      set {
          // Setting a processor does not change ownership; set OwnXAdESProcessor too if this
          // object should free it.
          FXAdESProcessor = value;
      }
    }

    public bool OwnXAdESProcessor {
      get {
          return FOwnXAdESProcessor;
      }
      set {
          FOwnXAdESProcessor = value;
      }
    }

    public event TSBTSLPrepareSignatureEvent OnPrepareSignature {
      add {
          FOnPrepareSignature += value;
      }
      remove {
          FOnPrepareSignature -= value;
      }
    }

    public event TSBTSLBeforeSignEvent OnBeforeSign {
      add {
          FOnBeforeSign += value;
      }
      remove {
          FOnBeforeSign -= value;
      }
    }

    public event TSBTSLAfterSignEvent OnAfterSign {
      add {
          FOnAfterSign += value;
      }
      remove {
          FOnAfterSign -= value;
      }
    }

}

}
