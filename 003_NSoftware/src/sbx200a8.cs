/*
 * Wraps an X.509 certificate validator so that it can be configured and run through one object,
 * then relays its progress to an owner object as events. The caller sets the certificate and the
 * trusted, blocked and known certificate, CRL and OCSP lists, which live in a shared state object.
 * Each Validate call runs PrepareValidation to clear the validator and load those lists and the
 * revocation mode into it. It then runs the validator, and in a finally block runs
 * CompleteValidation to copy back the used items and the chain result. While the validator runs,
 * its events reach the Handle methods, which publish the certificate pair being processed, fire
 * the matching owner event and feed anything the owner added back into the validator. Settings can
 * also be read and written by name through the cb and cc overrides.
 */
using System;
using SBX509;
using SBX509Ext;
using SBCustomCertStorage;
using SBCRLStorage;
using SBCRL;
using SBCertValidator;
using SBCertRetriever;
using SBOCSPClient;
using SBHTTPCRL;
using SBLDAPCRL;
using SBHTTPCertRetriever;
using SBLDAPCertRetriever;
using SBHTTPOCSPClient;
using SBHTTPSClient;
using SBSimpleSSL;
using SBTypes;

[sbx200jc("CertificateValidator", 265, "")]
public partial class sbx200a8 : sbx200kg
{

  /// <summary>
  /// Set only when the constructor's ownerObject is an sbx200a7. While it is null, nearly every
  /// handler stops after its leading this.a calls, so no current certificates are set and no owner
  /// events fire.
  /// </summary>
  protected sbx200a7 owner;

  /// <summary>
  /// Holds the caller's input lists, the RevocationCheck mode, the used-item lists and the final
  /// chain result and details. PrepareValidation reads it and CompleteValidation writes it, so all
  /// of these survive between runs.
  /// </summary>
  protected sbx200rk state;

  /// <summary>
  /// Created once in the constructor, with every Handle method except HandleTLSCertificateValidate
  /// attached to its events. Most of the setting accessors below read or write its properties
  /// directly.
  /// </summary>
  protected TElX509CertificateValidator validator;

  /// <summary>
  /// The trusted, blocked and known certificate storages and the CRL storage are filled from the
  /// state lists in PrepareValidation and then added to the validator. The before-download handlers
  /// fill the known storages again when the owner's event enlarges the state lists.
  /// </summary>
  protected TElMemoryCertStorage trustedStorage;

  protected TElMemoryCertStorage blockedStorage;

  protected TElMemoryCertStorage knownStorage;

  protected TElMemoryCRLStorage knownCRLStorage;

  /// <summary>
  /// The certificate to validate. Its setter stores a new wrapper around a clone, and each Validate
  /// method checks it for null before any other step.
  /// </summary>
  protected sbx200w certificate;

  /// <summary>
  /// Reusable wrappers that SetCurrentCertificates loads. currentCertificate and
  /// currentCACertificate either point at these holders or are null, so handlers never allocate a
  /// new wrapper for a non-null certificate.
  /// </summary>
  protected sbx200w currentCertificateHolder;

  protected sbx200w currentCACertificateHolder;

  protected sbx200w currentCertificate;

  protected sbx200w currentCACertificate;

  /// <summary>
  /// Interim result and details for the certificate being processed. Both start at 3 and 0 in
  /// PrepareValidation and CompleteValidation. The after-processing and after-validation handlers
  /// set them from the validator's values, and afterwards read them back, so any change made
  /// through m or n during the owner event is returned to the validator.
  /// </summary>
  protected int interimResult;

  protected int interimDetails;

  protected DateTime validationMoment;

  /// <summary>
  /// Set by Terminate (cr) and by the after-processing and after-validation handlers, and cleared
  /// by PrepareValidation. The handlers turn it back into the validator's doContinue flag.
  /// </summary>
  protected bool terminated;

  /// <summary>
  /// A single certificate object that HandleCACertificateNeeded clones a matching issuer into. The
  /// caCert handed back to the validator is therefore this same buffer on every call.
  /// </summary>
  protected TElX509Certificate caCertificateBuffer;

  protected sbx200ae proxy;

  protected sbx200af socketSettings;

  protected sbx200ag tlsSettings;

  protected nsoftware.SecureBlackbox.sbx200lf qualifiedInfo;

  /// <summary>
  /// Delegate fields that the public event accessors at the end of the class combine and remove.
  /// </summary>
  protected sbx200rl crlNeededHandler;

  protected sbx200rm caCertificateNeededHandler;

  protected sbx200rn beforeCRLDownloadHandler;

  protected sbx200ro crlDownloadedHandler;

  protected sbx200rp beforeCACertificateDownloadHandler;

  protected sbx200rq caCertificateDownloadedHandler;

  protected sbx200rr beforeOCSPDownloadHandler;

  protected sbx200rs ocspDownloadedHandler;

  protected sbx200rt beforeCertificateProcessingHandler;

  protected sbx200ru afterCertificateProcessingHandler;

  protected sbx200rv beforeCertificateValidationHandler;

  protected sbx200rw afterCertificateValidationHandler;

  /// <summary>
  /// Must run before every validator call, and each Validate method calls it after
  /// qualifiedInfo.e(). It first empties the validator's trusted, blocked and known lists, its log
  /// and the state's used lists. Only then does it reload the local storages from the state and add
  /// them, so nothing from an earlier run stays in the validator or in UsedCertificates, UsedCRLs
  /// or UsedOCSPs.
  /// </summary>
  protected void PrepareValidation()
  {
    this.validator.ClearTrustedCertificates();
    this.validator.ClearBlockedCertificates();
    this.validator.ClearKnownCertificates();
    this.validator.ClearKnownCRLs();
    this.validator.ClearKnownOCSPResponses();
    this.validator.InternalLogger.Log.Clear();
    this.state.UsedCertificates.Clear();
    this.state.UsedCRLs.Clear();
    this.state.UsedOCSPs.Clear();
    // Each of these four sbx200kk.a calls takes one state list into its matching local storage.
    // The storages are then passed to the validator in the same order.
    global::sbx200kk.a(this.state.TrustedCertificates, this.trustedStorage, false, false);
    global::sbx200kk.a(this.state.BlockedCertificates, this.blockedStorage, false, false);
    global::sbx200kk.a(this.state.KnownCertificates, this.knownStorage, false, false);
    global::sbx200kk.a(this.state.KnownCRLs, this.knownCRLStorage, false);
    this.validator.AddTrustedCertificates(this.trustedStorage);
    this.validator.AddBlockedCertificates(this.blockedStorage);
    this.validator.AddKnownCertificates(this.knownStorage);
    this.validator.AddKnownCRLs(this.knownCRLStorage);
    // A null KnownOCSPs list adds no responses. With Count 0, lastIndex is -1 and the guard index
    // <= lastIndex fails, so the do/while body never runs. With Count 3 the body runs for indexes
    // 0, 1 and 2 and stops when index reaches endIndex 3.
    if (this.state.KnownOCSPs != null)
    {
      int lastIndex = this.state.KnownOCSPs.Count - 1;
      int index = 0;
      if (index <= lastIndex)
      {
        int endIndex = lastIndex + 1;
        do
        {
          this.validator.AddKnownOCSPResponses(this.state.KnownOCSPs[index].NativeResponse);
          ++index;
        }
        while (index != endIndex);
      }
    }
    // Turns the integer RevocationCheck mode into the validator's CRL and OCSP switches. 0 turns
    // off all checks. 2 checks CRL only and 3 checks OCSP only, each as mandatory. 4 checks both,
    // each mandatory. 5 checks CRL only and 6 checks OCSP only, and in both only the overall
    // revocation check is mandatory. 7 checks both and prefers CRL. Any other value, such as 1, 8
    // or -1, falls to default: both checks, prefer OCSP, only the overall check mandatory.
    switch (this.state.RevocationCheck)
    {
      // This case sets no RevocationCheckPreference, so the validator keeps whatever preference an
      // earlier run with another mode left there.
      case 0:
        this.validator.CheckCRL = false;
        this.validator.CheckOCSP = false;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = false;
        break;
      case 2:
        this.validator.CheckCRL = true;
        this.validator.CheckOCSP = false;
        this.validator.MandatoryCRLCheck = true;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
        break;
      case 3:
        this.validator.CheckCRL = false;
        this.validator.CheckOCSP = true;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = true;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
        break;
      case 4:
        this.validator.CheckCRL = true;
        this.validator.CheckOCSP = true;
        this.validator.MandatoryCRLCheck = true;
        this.validator.MandatoryOCSPCheck = true;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
        break;
      case 5:
        this.validator.CheckCRL = true;
        this.validator.CheckOCSP = false;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
        break;
      case 6:
        this.validator.CheckCRL = false;
        this.validator.CheckOCSP = true;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
        break;
      case 7:
        this.validator.CheckCRL = true;
        this.validator.CheckOCSP = true;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
        break;
      default:
        this.validator.CheckCRL = true;
        this.validator.CheckOCSP = true;
        this.validator.MandatoryCRLCheck = false;
        this.validator.MandatoryOCSPCheck = false;
        this.validator.MandatoryRevocationCheck = true;
        this.validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
        break;
    }
    // Clears the current certificate pair and resets the interim values and chain result to 3 and
    // 0. Every run therefore starts from the same values that the handlers and the
    // ChainValidationResult getter can observe.
    this.currentCertificate = (sbx200w) null;
    this.currentCACertificate = (sbx200w) null;
    this.interimResult = 3;
    this.interimDetails = 0;
    this.state.ChainValidationResult = 3;
    this.state.ChainValidationDetails = 0;
    this.terminated = false;
  }

  /// <summary>
  /// Called from the finally block of each Validate method, so it also runs when the validator
  /// throws. In that case validity is still cvStorageError and reason is still 0, the values the
  /// caller set before the call. The value it returns becomes the return value of Validate.
  /// </summary>
  protected int CompleteValidation(TSBCertificateValidity validity, int reason)
  {
    // The reason is held in a ValidationReason struct, the type that HasFlag takes by reference.
    sbx200a8.ValidationReason reasonHolder;
    reasonHolder.Value = reason;
    // Takes the certificates and CRLs the validator reports as used into the state lists that
    // PrepareValidation emptied, so UsedCertificates and UsedCRLs reflect only this run.
    global::sbx200kk.a((TElCustomCertStorage) this.validator.UsedCertificates, this.state.UsedCertificates, false);
    global::sbx200kk.a((TElCustomCRLStorage) this.validator.UsedCRLs, this.state.UsedCRLs, false);
    // Each used OCSP response is wrapped in a new sbx200dj and added to UsedOCSPs in the
    // validator's order. With a count of 0 the outer check skips the loop.
    if (this.validator.UsedOCSPResponses.Count > 0)
    {
      int lastIndex = this.validator.UsedOCSPResponses.Count - 1;
      int index = 0;
      if (index <= lastIndex)
      {
        int endIndex = lastIndex + 1;
        do
        {
          sbx200dj ocsp = new sbx200dj();
          try
          {
            // The as cast yields null for an entry that is not a TElOCSPResponse, and that null is
            // passed to Assign unchanged.
            ocsp.NativeResponse.Assign((object) this.validator.UsedOCSPResponses[index] as TElOCSPResponse);
          }
          catch (Exception)
          {
            // When Assign throws, the new wrapper is passed to sbx200jo.a and the exception is
            // rethrown. The failing response and any after it are never added, and the finally
            // block of the calling Validate method has already begun, so the exception leaves that
            // method.
            object released = (object) ocsp;
            global::sbx200jo.a(ref released);
            ocsp = (sbx200dj) released;
            throw;
          }
          // Reached only after Assign has succeeded for this index.
          this.state.UsedOCSPs.d((object) ocsp);
          ++index;
        }
        while (index != endIndex);
      }
    }
    // After a run CurrentCertificate and CurrentCACertificate read null, and the interim values go
    // back to 3 and 0. Only ChainValidationResult and ChainValidationDetails keep this run's
    // outcome.
    this.currentCertificate = (sbx200w) null;
    this.currentCACertificate = (sbx200w) null;
    this.interimResult = 3;
    this.interimDetails = 0;
    // Validity and reason pass through sbx200kj.a and sbx200kj.q before they are stored, the same
    // helpers the handlers use for interim values.
    this.state.ChainValidationResult = sbx200kj.a(validity);
    this.state.ChainValidationDetails = sbx200kj.q(reasonHolder.Value);
    return this.state.ChainValidationResult;
  }

  /// <summary>
  /// Publishes the certificate pair that the owner's event handlers see through CurrentCertificate
  /// and CurrentCACertificate. A non-null certificate is loaded into the reused holder, and the
  /// current reference points at that holder. A null certificate makes the method pass the old
  /// holder to sbx200jo.a, create a fresh empty holder and set the current reference to null. For
  /// example, HandleCACertificateNeeded passes a null CA, so CurrentCACertificate reads null during
  /// that owner event.
  /// </summary>
  protected void SetCurrentCertificates(TElX509Certificate cert, TElX509Certificate caCert)
  {
    if (cert != null)
    {
      this.currentCertificateHolder.a(cert);
      this.currentCertificate = this.currentCertificateHolder;
    }
    else
    {
      object obj = (object) this.currentCertificateHolder;
      global::sbx200jo.a(ref obj);
      this.currentCertificateHolder = (sbx200w) obj;
      // The holder is never left null, because the non-null branch of a later call calls a(cert)
      // on it without checking.
      this.currentCertificateHolder = new sbx200w();
      this.currentCertificate = (sbx200w) null;
    }
    if (caCert != null)
    {
      this.currentCACertificateHolder.a(caCert);
      this.currentCACertificate = this.currentCACertificateHolder;
    }
    else
    {
      object obj = (object) this.currentCACertificateHolder;
      global::sbx200jo.a(ref obj);
      this.currentCACertificateHolder = (sbx200w) obj;
      this.currentCACertificateHolder = new sbx200w();
      this.currentCACertificate = (sbx200w) null;
    }
  }

  /// <summary>
  /// Sets the Qualified value, and only Validate (cq) calls it. A null certificate gives Qualified
  /// 1. Otherwise Qualified is set to 0 first and then qualifiedInfo.a gets the certificate, an
  /// optional HTTPS client, an optional validator and the validation moment.
  /// </summary>
  protected void UpdateQualifiedStatus(TElX509Certificate cert)
  {
    this.qualifiedInfo.e();
    if (cert == null)
    {
      this.qualifiedInfo.Qualified = 1;
    }
    else
    {
      this.qualifiedInfo.Qualified = 0;
      // The HTTPS client is created only when qualifiedInfo.f() returns true, and this object's
      // validator is passed only when qualifiedInfo.g() returns true. Otherwise each is passed as
      // null.
      TElHTTPSClient httpsClient = this.qualifiedInfo.f() ? new TElHTTPSClient() : (TElHTTPSClient) null;
      TElX509CertificateValidator certificateValidator;
      if (!this.qualifiedInfo.g())
        certificateValidator = (TElX509CertificateValidator) null;
      else
        certificateValidator = this.validator;
      try
      {
        if (httpsClient != null)
        {
          // The client gets the same socket, proxy and TLS settings that the before-download
          // handlers apply to CRL, certificate and OCSP clients.
          global::sbx200o5.a(httpsClient, this.socketSettings, this.proxy, this.tlsSettings);
          this.am(httpsClient);
        }
        this.qualifiedInfo.a(cert, httpsClient, certificateValidator, this.validationMoment);
      }
      finally
      {
        // Runs whether or not qualifiedInfo.a throws, and also passes a null client to sbx200jo.a
        // when none was created.
        object obj = (object) httpsClient;
        global::sbx200jo.a(ref obj);
        httpsClient = (TElHTTPSClient) obj;
      }
    }
  }

  /// <summary>
  /// Gives the validator a CRL storage when it asks for CRLs for a certificate. A null crls is
  /// replaced by a new memory storage before the owner check, so the validator receives a storage
  /// even with no owner. After FireCRLNeeded, whatever the owner put in the state's KnownCRLs list
  /// goes into crls. The whole list is added, not just the items added during the event.
  /// </summary>
  protected void HandleCRLNeeded(object sender, TElX509Certificate cert, TElX509Certificate caCert, ref TElCustomCRLStorage crls)
  {
    this.a(0, "CertificateValidator.CRLNeeded.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CRLNeeded.Certificate", (object) cert);
    this.a(0, "CertificateValidator.CRLNeeded.CACertificate", (object) caCert);
    if (crls == null)
      crls = (TElCustomCRLStorage) new TElMemoryCRLStorage();
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    this.owner.FireCRLNeeded(sbx200kj.b(cert), sbx200kj.b(caCert));
    // A null or empty KnownCRLs list leaves crls as it was, either the validator's own storage or
    // the new empty one.
    if (this.state.KnownCRLs == null || this.state.KnownCRLs.Count <= 0)
      return;
    global::sbx200kk.a(this.state.KnownCRLs, crls, false);
  }

  /// <summary>
  /// Runs before the validator uses a CRL retriever. An HTTP retriever's HTTPClient or an LDAP
  /// retriever's LDAPSClient first gets this object's socket, proxy and TLS settings. The method
  /// then fires BeforeCRLDownload and compares the KnownCRLs count before and after. Only a count
  /// that changed and is not zero reloads the list into knownCRLStorage. For example, 2 then 3
  /// reloads, 2 then 2 does nothing, and 2 then 0 does nothing.
  /// </summary>
  protected void HandleBeforeCRLRetrieverUse(object sender, TElX509Certificate cert, TElX509Certificate caCert, TSBGeneralName location, string locationText, ref TElCustomCRLRetriever retriever)
  {
    if (retriever is TElHTTPCRLRetriever && (retriever as TElHTTPCRLRetriever).HTTPClient != null)
      global::sbx200o5.a((retriever as TElHTTPCRLRetriever).HTTPClient, this.socketSettings, this.proxy, this.tlsSettings);
    else if (retriever is TElLDAPCRLRetriever && (retriever as TElLDAPCRLRetriever).LDAPSClient != null)
      global::sbx200m9.a((TElCustomSimpleSSLClient) (retriever as TElLDAPCRLRetriever).LDAPSClient, this.socketSettings, this.proxy, this.tlsSettings, "");
    this.a(0, "CertificateValidator.BeforeCRLRetrieverUse.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.BeforeCRLRetrieverUse.Certificate", (object) cert);
    this.a(0, "CertificateValidator.BeforeCRLRetrieverUse.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.BeforeCRLRetrieverUse.Retriever", (object) retriever);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    // A null retriever still sets the current certificates but fires no owner event.
    if (retriever == null)
      return;
    int countBefore;
    if (this.state.KnownCRLs != null)
      countBefore = this.state.KnownCRLs.Count;
    else
      countBefore = 0;
    this.owner.FireBeforeCRLDownload(sbx200kj.b(cert), sbx200kj.b(caCert), locationText);
    int countAfter;
    if (this.state.KnownCRLs != null)
      countAfter = this.state.KnownCRLs.Count;
    else
      countAfter = 0;
    if (countAfter == countBefore || countAfter == 0)
      return;
    global::sbx200kk.a(this.state.KnownCRLs, (TElCustomCRLStorage) this.knownCRLStorage, false);
  }

  /// <summary>
  /// Does the same as HandleBeforeCRLRetrieverUse, but for CA certificate retrievers, the
  /// KnownCertificates list and knownStorage. Only the subject certificate is published, so
  /// CurrentCACertificate reads null during BeforeCACertificateDownload.
  /// </summary>
  protected void HandleBeforeCertificateRetrieverUse(object sender, TElX509Certificate cert, TSBGeneralName location, string locationText, ref TElCustomCertificateRetriever retriever)
  {
    if (retriever is TElHTTPCertificateRetriever && (retriever as TElHTTPCertificateRetriever).HTTPClient != null)
      global::sbx200o5.a((retriever as TElHTTPCertificateRetriever).HTTPClient, this.socketSettings, this.proxy, this.tlsSettings);
    else if (retriever is TElLDAPCertificateRetriever && (retriever as TElLDAPCertificateRetriever).LDAPSClient != null)
      global::sbx200m9.a((TElCustomSimpleSSLClient) (retriever as TElLDAPCertificateRetriever).LDAPSClient, this.socketSettings, this.proxy, this.tlsSettings, "");
    this.a(0, "CertificateValidator.BeforeCertificateRetrieverUse.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.BeforeCertificateRetrieverUse.Certificate", (object) cert);
    this.a(0, "CertificateValidator.BeforeCertificateRetrieverUse.Retriever", (object) retriever);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    if (retriever == null)
      return;
    int countBefore;
    if (this.state.KnownCertificates != null)
      countBefore = this.state.KnownCertificates.Count;
    else
      countBefore = 0;
    this.owner.FireBeforeCACertificateDownload(sbx200kj.b(cert), locationText);
    int countAfter;
    if (this.state.KnownCertificates != null)
      countAfter = this.state.KnownCertificates.Count;
    else
      countAfter = 0;
    // Only a change in count that leaves a non-zero count reloads the whole KnownCertificates list
    // into knownStorage. For example, 1 then 2 reloads and 1 then 1 does nothing.
    if (countAfter == countBefore || countAfter == 0)
      return;
    global::sbx200kk.a(this.state.KnownCertificates, (TElCustomCertStorage) this.knownStorage, false, false);
  }

  /// <summary>
  /// Runs before the validator uses an OCSP client. Only an HTTP OCSP client with a non-null
  /// HTTPClient gets the socket, proxy and TLS settings, because there is no LDAP branch here. The
  /// method then fires BeforeOCSPDownload and checks whether the KnownOCSPs count changed.
  /// </summary>
  protected void HandleBeforeOCSPClientUse(object sender, TElX509Certificate cert, TElX509Certificate caCert, string locationText, ref TElOCSPClient ocspClient)
  {
    if (ocspClient is TElHTTPOCSPClient && (ocspClient as TElHTTPOCSPClient).HTTPClient != null)
      global::sbx200o5.a((ocspClient as TElHTTPOCSPClient).HTTPClient, this.socketSettings, this.proxy, this.tlsSettings);
    this.a(0, "CertificateValidator.BeforeOCSPClientUse.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.BeforeOCSPClientUse.Certificate", (object) cert);
    this.a(0, "CertificateValidator.BeforeOCSPClientUse.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.BeforeOCSPClientUse.OCSPClient", (object) ocspClient);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    if (ocspClient == null)
      return;
    int countBefore;
    if (this.state.KnownOCSPs != null)
      countBefore = this.state.KnownOCSPs.Count;
    else
      countBefore = 0;
    this.owner.FireBeforeOCSPDownload(sbx200kj.b(cert), sbx200kj.b(caCert), locationText);
    int countAfter;
    if (this.state.KnownOCSPs != null)
      countAfter = this.state.KnownOCSPs.Count;
    else
      countAfter = 0;
    // Unlike the CRL and certificate cases, there is no local storage for OCSP responses. Every
    // entry of KnownOCSPs, including those already added by PrepareValidation, goes to
    // AddKnownOCSPResponses again. For example, 1 then 2 adds both responses.
    if (countAfter == countBefore || countAfter == 0)
      return;
    int lastIndex = this.state.KnownOCSPs.Count - 1;
    int index = 0;
    if (index <= lastIndex)
    {
      int endIndex = lastIndex + 1;
      do
      {
        this.validator.AddKnownOCSPResponses(this.state.KnownOCSPs[index].NativeResponse);
        ++index;
      }
      while (index != endIndex);
    }
  }

  /// <summary>
  /// Passes the validator's per-certificate verdict through the owner and back. The validator's
  /// doContinue, validity and reason are stored in terminated and the interim fields. The owner
  /// event fires with the subject DN string. Then the fields, which the owner may have changed
  /// through m, n or Terminate, are written back into the ref parameters.
  /// </summary>
  protected void HandleAfterCertificateProcessing(object sender, TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason, ref bool doContinue)
  {
    this.a(0, "CertificateValidator.AfterCertificateProcessing.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.AfterCertificateProcessing.Certificate", (object) cert);
    if (this.owner == null)
      return;
    // terminated is overwritten here at each event. A Terminate call therefore stops the chain
    // only if it happens during the owner's event, between this line and the write-back of
    // doContinue below.
    this.terminated = !doContinue;
    this.interimResult = sbx200kj.a(validity);
    this.interimDetails = sbx200kj.q(reason);
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    // cert.SubjectRDN is read before any null check, so this handler needs a non-null certificate
    // once an owner is set.
    this.owner.FireAfterCertificateProcessing(cert.SubjectRDN.SaveToDNString(), this.interimResult, this.interimDetails);
    // The interim values go back through sbx200kj.r and sbx200kj.p, the reverse direction of the
    // sbx200kj.a and sbx200kj.q calls above. For example, a result left unchanged by the owner is
    // written back as it came in.
    validity = sbx200kj.r(this.interimResult);
    reason = sbx200kj.p(this.interimDetails);
    doContinue = !this.terminated;
  }

  /// <summary>
  /// Does the same round trip as HandleAfterCertificateProcessing, for the validation step of one
  /// certificate against its CA. Both certificates are published and passed to
  /// FireAfterCertificateValidation through sbx200kj.b instead of a DN string.
  /// </summary>
  protected void HandleAfterCertificateValidation(object sender, TElX509Certificate cert, TElX509Certificate caCert, ref TSBCertificateValidity validity, ref int reason, ref bool doContinue)
  {
    this.a(0, "CertificateValidator.AfterCertificateValidation.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.AfterCertificateValidation.Certificate", (object) cert);
    this.a(0, "CertificateValidator.AfterCertificateValidation.CACertificate", (object) caCert);
    if (this.owner == null)
      return;
    this.terminated = !doContinue;
    this.interimResult = sbx200kj.a(validity);
    this.interimDetails = sbx200kj.q(reason);
    this.SetCurrentCertificates(cert, caCert);
    this.owner.FireAfterCertificateValidation(sbx200kj.b(cert), sbx200kj.b(caCert), this.interimResult, this.interimDetails);
    validity = sbx200kj.r(this.interimResult);
    reason = sbx200kj.p(this.interimDetails);
    doContinue = !this.terminated;
  }

  /// <summary>
  /// Answers the validator's request for an issuer certificate. caCert is set to null first, so
  /// with no owner, a null KnownCertificates list or no match, the validator gets null. After
  /// FireCACertificateNeeded lets the owner add candidates, the list is searched in order and the
  /// first entry that IsIssuerCertificate accepts is cloned into caCertificateBuffer. For example,
  /// with known entries A, B and C where B issued cert, B is returned and C is never checked.
  /// </summary>
  protected void HandleCACertificateNeeded(object sender, TElX509Certificate cert, ref TElX509Certificate caCert)
  {
    this.a(0, "CertificateValidator.CACertificateNeeded.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CACertificateNeeded.Certificate", (object) cert);
    caCert = (TElX509Certificate) null;
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    this.owner.FireCACertificateNeeded(sbx200kj.b(cert));
    if (this.state.KnownCertificates == null)
      return;
    int lastIndex = this.state.KnownCertificates.Count - 1;
    int index = 0;
    // With an empty list, lastIndex is -1 and the method returns before the loop.
    if (index > lastIndex)
      return;
    int endIndex = lastIndex + 1;
    do
    {
      if (SBCustomCertStorage.__Global.IsIssuerCertificate(cert, this.state.KnownCertificates[index].NativeCertificate, true))
      {
        this.state.KnownCertificates[index].NativeCertificate.Clone(this.caCertificateBuffer, false);
        caCert = this.caCertificateBuffer;
        break;
      }
      ++index;
    }
    while (index != endIndex);
  }

  /// <summary>
  /// Only publishes the certificate pair and fires CRLDownloaded with the location text. The
  /// retrieved CRL object is passed to this.a but not to the owner.
  /// </summary>
  protected void HandleCRLRetrieved(object sender, TElX509Certificate cert, TElX509Certificate caCert, TSBGeneralName location, string locationText, TElAbstractCRL crl)
  {
    this.a(0, "CertificateValidator.CRLRetrieved.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CRLRetrieved.Certificate", (object) cert);
    this.a(0, "CertificateValidator.CRLRetrieved.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.CRLRetrieved.CRL", (object) crl);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    this.owner.FireCRLDownloaded(sbx200kj.b(cert), sbx200kj.b(caCert), locationText);
  }

  /// <summary>
  /// Fires CACertificateDownloaded with the subject certificate and location text. The downloaded
  /// CA is published through CurrentCACertificate but not passed as an argument.
  /// </summary>
  protected void HandleCACertificateRetrieved(object sender, TElX509Certificate cert, TSBGeneralName location, string locationText, TElX509Certificate caCert)
  {
    this.a(0, "CertificateValidator.CACertificateRetrieved.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CACertificateRetrieved.Certificate", (object) cert);
    this.a(0, "CertificateValidator.CACertificateRetrieved.CACertificate", (object) caCert);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    this.owner.FireCACertificateDownloaded(sbx200kj.b(cert), locationText);
  }

  /// <summary>
  /// Fires BeforeCertificateProcessing with the validator's current validity and reason passed
  /// through sbx200kj.a and sbx200kj.q. Because the values are not ref parameters here, the owner
  /// cannot change them.
  /// </summary>
  protected void HandleBeforeCertificateProcessing(object sender, TElX509Certificate cert, TSBCertificateValidity validity, int reason)
  {
    this.a(0, "CertificateValidator.BeforeCertificateProcessing.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.BeforeCertificateProcessing.Certificate", (object) cert);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    this.owner.FireBeforeCertificateProcessing(sbx200kj.b(cert), sbx200kj.a(validity), sbx200kj.q(reason));
  }

  /// <summary>
  /// Publishes the subject and CA pair before the validator checks one link of the chain, then
  /// fires BeforeCertificateValidation.
  /// </summary>
  protected void HandleBeforeCertificateValidation(object sender, TElX509Certificate cert, TElX509Certificate caCert)
  {
    this.a(0, "CertificateValidator.BeforeCertificateValidation.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.BeforeCertificateValidation.Certificate", (object) cert);
    this.a(0, "CertificateValidator.BeforeCertificateValidation.CACertificate", (object) caCert);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, caCert);
    this.owner.FireBeforeCertificateValidation(sbx200kj.b(cert), sbx200kj.b(caCert));
  }

  /// <summary>
  /// Sets useCertificate to true for every CA the validator finds, whether or not trusted is set,
  /// and fires no owner event.
  /// </summary>
  protected void HandleCACertificateFound(object sender, TElX509Certificate cert, TElX509Certificate caCert, bool trusted, ref bool useCertificate)
  {
    this.a(0, "CertificateValidator.CACertificateFound.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CACertificateFound.Certificate", (object) cert);
    this.a(0, "CertificateValidator.CACertificateFound.CACertificate", (object) caCert);
    useCertificate = true;
  }

  /// <summary>
  /// Only the this.a calls happen here, and the owner is not notified after a CRL is used.
  /// </summary>
  protected void HandleAfterCRLUse(object sender, TElX509Certificate cert, TElX509Certificate caCert, TElAbstractCRL crl)
  {
    this.a(0, "CertificateValidator.AfterCRLUse.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.AfterCRLUse.Certificate", (object) cert);
    this.a(0, "CertificateValidator.AfterCRLUse.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.AfterCRLUse.CRL", (object) crl);
  }

  /// <summary>
  /// Only the this.a calls happen here, and the owner is not notified after an OCSP response is
  /// used.
  /// </summary>
  protected void HandleAfterOCSPResponseUse(object sender, TElX509Certificate cert, TElX509Certificate caCert, TElOCSPResponse response)
  {
    this.a(0, "CertificateValidator.AfterOCSPResponseUse.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.AfterOCSPResponseUse.Certificate", (object) cert);
    this.a(0, "CertificateValidator.AfterOCSPResponseUse.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.AfterOCSPResponseUse.OCSPResponse", (object) response);
  }

  /// <summary>
  /// The signer is reported valid exactly when the IgnoreBadOCSPChains setting, read from the
  /// validator through v(), is true. The signer certificate and response are not examined here.
  /// </summary>
  protected void HandleOCSPResponseSignerValid(object sender, TElX509Certificate cert, TElX509Certificate caCert, TElOCSPResponse response, TElX509Certificate signerCert, ref bool signerValid)
  {
    this.a(0, "CertificateValidator.OCSPResponseSignerValid.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.OCSPResponseSignerValid.Certificate", (object) cert);
    this.a(0, "CertificateValidator.OCSPResponseSignerValid.CACertificate", (object) caCert);
    this.a(0, "CertificateValidator.OCSPResponseSignerValid.SignerCertificate", (object) signerCert);
    this.a(0, "CertificateValidator.OCSPResponseSignerValid.OCSPResponse", (object) response);
    signerValid = this.IgnoreBadOCSPChains;
  }

  /// <summary>
  /// Reports a CRL retrieval failure to the owner as an error with code 28311556. For example,
  /// errorCode 5 at location X gives the message "CRL error 5 (location: X)".
  /// </summary>
  protected void HandleCRLError(object sender, TElX509Certificate cert, string location, TElCustomCRLRetriever retriever, int errorCode)
  {
    this.a(0, "CertificateValidator.CRLError.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.CRLError.Certificate", (object) cert);
    this.a(0, "CertificateValidator.CRLError.Retriever", (object) retriever);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    this.owner.FireError(28311556, "CRL error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
  }

  /// <summary>
  /// Same as HandleCRLError, for OCSP failures, with code 28311557 and an "OCSP error" prefix.
  /// </summary>
  protected void HandleOCSPError(object sender, TElX509Certificate cert, string location, TElOCSPClient ocspClient, int errorCode)
  {
    this.a(0, "CertificateValidator.OCSPError.Validator", (object) this.validator);
    this.a(0, "CertificateValidator.OCSPError.Certificate", (object) cert);
    this.a(0, "CertificateValidator.OCSPError.OCSPClient", (object) ocspClient);
    if (this.owner == null)
      return;
    this.SetCurrentCertificates(cert, (TElX509Certificate) null);
    this.owner.FireError(28311557, "OCSP error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
  }

  /// <summary>
  /// Leaves validity and reason as they were passed in.
  /// </summary>
  protected void HandleTLSCertificateValidate(object sender, TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason)
  {
  }

  /// <summary>
  /// Reads a setting by name for the base class's generic configuration access. Names are tested in
  /// order with StringEquals, and the first match returns the value formatted by md.a. Integer
  /// settings are widened to long before formatting. Names that match nothing here go to base.cb.
  /// </summary>
  protected override string cb(string name)
  {
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreSystemTrust);
    if (SBStrUtils.__Global.StringEquals(name, "CheckStrongAlgorithmForTrusted", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.CheckStrongAlgorithmForTrusted);
    if (SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.CheckValidityPeriodForTrusted);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreCAKeyUsage", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreCAKeyUsage);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreRevocationKeyUsage", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreRevocationKeyUsage);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreSSLKeyUsage", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreSSLKeyUsage);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreBadOCSPChains", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreBadOCSPChains);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreCRLIssuerKeyID", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreCRLIssuerKeyID);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreCABasicConstraints", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreCABasicConstraints);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreCANameConstraints", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.IgnoreCANameConstraints);
    if (SBStrUtils.__Global.StringEquals(name, "ValidateInvalidCertificates", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.ValidateInvalidCertificates);
    if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.ForceCompleteChainValidationForTrusted);
    if (SBStrUtils.__Global.StringEquals(name, "ForceRevocationCheckForRoot", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.ForceRevocationCheckForRoot);
    if (SBStrUtils.__Global.StringEquals(name, "RevocationMomentGracePeriod", true))
      return ((sbx200kg.li) sbx200a8.md.a).a((long) this.RevocationMomentGracePeriod);
    if (SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.ImplicitlyTrustSelfSignedCertificates);
    if (SBStrUtils.__Global.StringEquals(name, "LookupCRLByNameIfDPNotPresent", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.LookupCRLByNameIfDPNotPresent);
    if (SBStrUtils.__Global.StringEquals(name, "SkipSubjectNameIfAltNameExists", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.SkipSubjectNameIfAltNameExists);
    if (SBStrUtils.__Global.StringEquals(name, "WeakAlgorithmHandlingMode", true))
      return ((sbx200kg.li) sbx200a8.md.a).a((long) this.WeakAlgorithmHandlingMode);
    if (SBStrUtils.__Global.StringEquals(name, "CrossCertificationValidationStrategy", true))
      return ((sbx200kg.li) sbx200a8.md.a).a((long) this.CrossCertificationValidationStrategy);
    if (SBStrUtils.__Global.StringEquals(name, "CacheValidityTime", true))
      return ((sbx200kg.li) sbx200a8.md.a).a((long) this.CacheValidityTime);
    // CustomTSLs is tested before the sbx200qn.a check, so this name is always answered here even
    // if sbx200qn.a would also accept it.
    if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.qualifiedInfo.CustomTSLs);
    // Any name that sbx200qn.a accepts is answered by qualifiedInfo.b, so such a name never
    // reaches the later checks or base.cb.
    if (global::sbx200qn.a(name))
      return this.qualifiedInfo.b(name);
    if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.UseMicrosoftCTL);
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true))
      return ((sbx200kg.li) sbx200a8.md.a).a(this.validator.IgnoreOCSPNoCheckExtension);
    else
      return base.cb(name);
  }

  /// <summary>
  /// Writes a setting by name, the counterpart of cb. Each parser call gets the setting's current
  /// value as its second argument. CustomTSLs is parsed with md.a.b and stored on qualifiedInfo,
  /// and IgnoreOCSPNoCheckExtension goes straight to the validator. Unknown names go to base.cc.
  /// </summary>
  protected override void cc(string name, string value)
  {
    if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
      this.IgnoreSystemTrust = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreSystemTrust);
    else if (SBStrUtils.__Global.StringEquals(name, "CheckStrongAlgorithmForTrusted", true))
      this.CheckStrongAlgorithmForTrusted = ((sbx200kg.li) sbx200a8.md.a).a(value, this.CheckStrongAlgorithmForTrusted);
    else if (SBStrUtils.__Global.StringEquals(name, "CheckValidityPeriodForTrusted", true))
      this.CheckValidityPeriodForTrusted = ((sbx200kg.li) sbx200a8.md.a).a(value, this.CheckValidityPeriodForTrusted);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCAKeyUsage", true))
      this.IgnoreCAKeyUsage = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreCAKeyUsage);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreRevocationKeyUsage", true))
      this.IgnoreRevocationKeyUsage = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreRevocationKeyUsage);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSSLKeyUsage", true))
      this.IgnoreSSLKeyUsage = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreSSLKeyUsage);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreBadOCSPChains", true))
      this.IgnoreBadOCSPChains = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreBadOCSPChains);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCRLIssuerKeyID", true))
      this.IgnoreCRLIssuerKeyID = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreCRLIssuerKeyID);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCABasicConstraints", true))
      this.IgnoreCABasicConstraints = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreCABasicConstraints);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreCANameConstraints", true))
      this.IgnoreCANameConstraints = ((sbx200kg.li) sbx200a8.md.a).a(value, this.IgnoreCANameConstraints);
    else if (SBStrUtils.__Global.StringEquals(name, "ValidateInvalidCertificates", true))
      this.ValidateInvalidCertificates = ((sbx200kg.li) sbx200a8.md.a).a(value, this.ValidateInvalidCertificates);
    else if (SBStrUtils.__Global.StringEquals(name, "ForceCompleteChainValidationForTrusted", true))
      this.ForceCompleteChainValidationForTrusted = ((sbx200kg.li) sbx200a8.md.a).a(value, this.ForceCompleteChainValidationForTrusted);
    else if (SBStrUtils.__Global.StringEquals(name, "ForceRevocationCheckForRoot", true))
      this.ForceRevocationCheckForRoot = ((sbx200kg.li) sbx200a8.md.a).a(value, this.ForceRevocationCheckForRoot);
    else if (SBStrUtils.__Global.StringEquals(name, "RevocationMomentGracePeriod", true))
      this.RevocationMomentGracePeriod = ((sbx200kg.li) sbx200a8.md.a).a(value, this.RevocationMomentGracePeriod);
    else if (SBStrUtils.__Global.StringEquals(name, "ImplicitlyTrustSelfSignedCertificates", true))
      this.ImplicitlyTrustSelfSignedCertificates = ((sbx200kg.li) sbx200a8.md.a).a(value, this.ImplicitlyTrustSelfSignedCertificates);
    else if (SBStrUtils.__Global.StringEquals(name, "LookupCRLByNameIfDPNotPresent", true))
      this.LookupCRLByNameIfDPNotPresent = ((sbx200kg.li) sbx200a8.md.a).a(value, this.LookupCRLByNameIfDPNotPresent);
    else if (SBStrUtils.__Global.StringEquals(name, "SkipSubjectNameIfAltNameExists", true))
      this.SkipSubjectNameIfAltNameExists = ((sbx200kg.li) sbx200a8.md.a).a(value, this.SkipSubjectNameIfAltNameExists);
    else if (SBStrUtils.__Global.StringEquals(name, "WeakAlgorithmHandlingMode", true))
      this.WeakAlgorithmHandlingMode = ((sbx200kg.li) sbx200a8.md.a).a(value, this.WeakAlgorithmHandlingMode);
    else if (SBStrUtils.__Global.StringEquals(name, "CrossCertificationValidationStrategy", true))
      this.CrossCertificationValidationStrategy = ((sbx200kg.li) sbx200a8.md.a).a(value, this.CrossCertificationValidationStrategy);
    else if (SBStrUtils.__Global.StringEquals(name, "CacheValidityTime", true))
      this.CacheValidityTime = ((sbx200kg.li) sbx200a8.md.a).a(value, this.CacheValidityTime);
    else if (SBStrUtils.__Global.StringEquals(name, "CustomTSLs", true))
      this.qualifiedInfo.CustomTSLs = sbx200a8.md.a.b(value);
    else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
      this.UseMicrosoftCTL = ((sbx200kg.li) sbx200a8.md.a).a(value, this.UseMicrosoftCTL);
    else if (SBStrUtils.__Global.StringEquals(name, "IgnoreOCSPNoCheckExtension", true))
      this.validator.IgnoreOCSPNoCheckExtension = ((sbx200kg.li) sbx200a8.md.a).a(value, this.validator.IgnoreOCSPNoCheckExtension);
    else
      base.cc(name, value);
  }

  /// <summary>
  /// Each protected setting from here on forwards through a pair of public methods further down,
  /// for example o() and d(bool) for this one, to the validator property of the same name. cb and
  /// cc reach these settings by name.
  /// </summary>
  [sbx200ji]
  protected bool IgnoreSystemTrust
  {
    get
    {
      return this.o();
    }
    set
    {
      this.d(value);
    }
  }

  [sbx200ji]
  protected bool CheckStrongAlgorithmForTrusted
  {
    get
    {
      return this.p();
    }
    set
    {
      this.e(value);
    }
  }

  [sbx200ji]
  protected bool CheckValidityPeriodForTrusted
  {
    get
    {
      return this.r();
    }
    set
    {
      this.f(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreCAKeyUsage
  {
    get
    {
      return this.s();
    }
    set
    {
      this.g(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreRevocationKeyUsage
  {
    get
    {
      return this.t();
    }
    set
    {
      this.h(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreSSLKeyUsage
  {
    get
    {
      return this.u();
    }
    set
    {
      this.i(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreBadOCSPChains
  {
    get
    {
      return this.v();
    }
    set
    {
      this.j(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreCRLIssuerKeyID
  {
    get
    {
      return this.w();
    }
    set
    {
      this.k(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreCABasicConstraints
  {
    get
    {
      return this.x();
    }
    set
    {
      this.l(value);
    }
  }

  [sbx200ji]
  protected bool IgnoreCANameConstraints
  {
    get
    {
      return this.y();
    }
    set
    {
      this.m(value);
    }
  }

  [sbx200ji]
  protected bool ValidateInvalidCertificates
  {
    get
    {
      return this.z();
    }
    set
    {
      this.n(value);
    }
  }

  [sbx200ji]
  protected bool ForceCompleteChainValidationForTrusted
  {
    get
    {
      return this.aa();
    }
    set
    {
      this.o(value);
    }
  }

  [sbx200ji]
  protected bool ForceRevocationCheckForRoot
  {
    get
    {
      return this.ab();
    }
    set
    {
      this.p(value);
    }
  }

  /// <summary>
  /// Maps to ac() and c(int). aj() and g(int) further down read and write the same validator
  /// property.
  /// </summary>
  [sbx200ji]
  protected int RevocationMomentGracePeriod
  {
    get
    {
      return this.ac();
    }
    set
    {
      this.c(value);
    }
  }

  [sbx200ji]
  protected bool ImplicitlyTrustSelfSignedCertificates
  {
    get
    {
      return this.ad();
    }
    set
    {
      this.q(value);
    }
  }

  [sbx200ji]
  protected bool LookupCRLByNameIfDPNotPresent
  {
    get
    {
      return this.ae();
    }
    set
    {
      this.r(value);
    }
  }

  [sbx200ji]
  protected bool SkipSubjectNameIfAltNameExists
  {
    get
    {
      return this.af();
    }
    set
    {
      this.s(value);
    }
  }

  /// <summary>
  /// The validator keeps this as its own type. ag() and d(int) convert it to and from an integer
  /// through sbx200kj.a and sbx200kj.g.
  /// </summary>
  [sbx200ji]
  protected int WeakAlgorithmHandlingMode
  {
    get
    {
      return this.ag();
    }
    set
    {
      this.d(value);
    }
  }

  /// <summary>
  /// Converted the same way, through sbx200kj.a and sbx200kj.h.
  /// </summary>
  [sbx200ji]
  protected int CrossCertificationValidationStrategy
  {
    get
    {
      return this.ah();
    }
    set
    {
      this.e(value);
    }
  }

  [sbx200ji]
  protected int CacheValidityTime
  {
    get
    {
      return this.ai();
    }
    set
    {
      this.f(value);
    }
  }

  protected bool UseMicrosoftCTL
  {
    get
    {
      return this.ao();
    }
    set
    {
      this.u(value);
    }
  }

  public sbx200w bp()
  {
    return this.certificate;
  }

  /// <summary>
  /// The previous certificate is always passed to sbx200jo.a first. A null value then stops there,
  /// and the Validate methods check certificate for null before running. A non-null value is cloned
  /// into a fresh wrapper instead of keeping the caller's object, so later changes to the caller's
  /// object are not seen.
  /// </summary>
  public void a(sbx200w value)
  {
    object obj = (object) this.certificate;
    global::sbx200jo.a(ref obj);
    this.certificate = (sbx200w) obj;
    if (value == null)
      return;
    this.certificate = new sbx200w();
    value.NativeCertificate.Clone((TElX509Certificate) this.certificate.NativeCertificate, true);
  }

  public sbx200u bq()
  {
    return this.state.KnownCertificates;
  }

  /// <summary>
  /// The list reference is stored as is, with no copy. Changes the caller makes to the list
  /// afterwards are picked up by the next PrepareValidation.
  /// </summary>
  public void a(sbx200u value)
  {
    this.state.KnownCertificates = value;
  }

  public sbx200u br()
  {
    return this.state.TrustedCertificates;
  }

  public void b(sbx200u value)
  {
    this.state.TrustedCertificates = value;
  }

  public sbx200u bs()
  {
    return this.state.BlockedCertificates;
  }

  public void c(sbx200u value)
  {
    this.state.BlockedCertificates = value;
  }

  public sbx200ac bt()
  {
    return this.state.KnownCRLs;
  }

  /// <summary>
  /// Stored by reference in the same way. The before-download handlers watch this list's count, so
  /// items added to it during BeforeCRLDownload are loaded into the validator.
  /// </summary>
  public void a(sbx200ac value)
  {
    this.state.KnownCRLs = value;
  }

  public sbx200ad bw()
  {
    return this.state.KnownOCSPs;
  }

  /// <summary>
  /// Stored by reference. PrepareValidation and HandleBeforeOCSPClientUse iterate this list and
  /// read each entry's NativeResponse.
  /// </summary>
  public void a(sbx200ad value)
  {
    this.state.KnownOCSPs = value;
  }

  /// <summary>
  /// Written only by PrepareValidation (0) and CompleteValidation.
  /// </summary>
  public int b1()
  {
    return this.state.ChainValidationDetails;
  }

  /// <summary>
  /// Reads 3 from the start of a run until CompleteValidation stores the real result.
  /// </summary>
  public int b8()
  {
    return this.state.ChainValidationResult;
  }

  public sbx200u ca()
  {
    return this.state.UsedCertificates;
  }

  public sbx200ac cb()
  {
    return this.state.UsedCRLs;
  }

  public sbx200ad cc()
  {
    return this.state.UsedOCSPs;
  }

  /// <summary>
  /// Non-null only during validator events that passed a certificate to SetCurrentCertificates, and
  /// null again after CompleteValidation.
  /// </summary>
  public sbx200w ce()
  {
    return this.currentCertificate;
  }

  public sbx200w cf()
  {
    return this.currentCACertificate;
  }

  public int cg()
  {
    return this.interimResult;
  }

  /// <summary>
  /// A value set here during the AfterCertificateProcessing or AfterCertificateValidation owner
  /// event is what the handler writes back to the validator as validity. n does the same for the
  /// reason.
  /// </summary>
  public void m(int value)
  {
    this.interimResult = value;
  }

  public int ch()
  {
    return this.interimDetails;
  }

  public void n(int value)
  {
    this.interimDetails = value;
  }

  /// <summary>
  /// Returns the validator's log text, which PrepareValidation clears, so it holds only the latest
  /// run.
  /// </summary>
  public string ci()
  {
    return this.validator.InternalLogger.Log.Text;
  }

  public sbx200ae ck()
  {
    return this.proxy;
  }

  public sbx200af cl()
  {
    return this.socketSettings;
  }

  public sbx200ag cm()
  {
    return this.tlsSettings;
  }

  /// <summary>
  /// TLSClientChain reads null here, and d(sbx200u) discards the value assigned to it.
  /// </summary>
  public sbx200u co()
  {
    return (sbx200u) null;
  }

  public void d(sbx200u value)
  {
  }

  public sbx200u cp()
  {
    return (sbx200u) null;
  }

  public bool g()
  {
    return this.validator.UseSystemStorages;
  }

  public void a(bool value)
  {
    this.validator.UseSystemStorages = value;
  }

  /// <summary>
  /// The validation moment is kept as a DateTime and converted to and from a string through
  /// sbx200jo.d and sbx200jo.w.
  /// </summary>
  public string h()
  {
    return global::sbx200jo.d(this.validationMoment);
  }

  public void a(string value)
  {
    this.validationMoment = global::sbx200jo.w(value);
  }

  public int j()
  {
    return this.state.RevocationCheck;
  }

  /// <summary>
  /// Takes effect only at the next PrepareValidation. See the switch there for what each value
  /// does.
  /// </summary>
  public void a(int value)
  {
    this.state.RevocationCheck = value;
  }

  public bool k()
  {
    return this.validator.OfflineMode;
  }

  public void b(bool value)
  {
    this.validator.OfflineMode = value;
  }

  public int m()
  {
    return this.validator.MaxValidationTime;
  }

  public void b(int value)
  {
    this.validator.MaxValidationTime = value;
  }

  public bool n()
  {
    return this.validator.CacheValidationResults;
  }

  public void c(bool value)
  {
    this.validator.CacheValidationResults = value;
  }

  public bool o()
  {
    return this.validator.IgnoreSystemTrust;
  }

  public void d(bool value)
  {
    this.validator.IgnoreSystemTrust = value;
  }

  public bool p()
  {
    return this.validator.CheckStrongAlgorithmForTrusted;
  }

  public void e(bool value)
  {
    this.validator.CheckStrongAlgorithmForTrusted = value;
  }

  public bool r()
  {
    return this.validator.CheckValidityPeriodForTrusted;
  }

  public void f(bool value)
  {
    this.validator.CheckValidityPeriodForTrusted = value;
  }

  public bool s()
  {
    return this.validator.IgnoreCAKeyUsage;
  }

  public void g(bool value)
  {
    this.validator.IgnoreCAKeyUsage = value;
  }

  public bool t()
  {
    return this.validator.IgnoreRevocationKeyUsage;
  }

  public void h(bool value)
  {
    this.validator.IgnoreRevocationKeyUsage = value;
  }

  public bool u()
  {
    return this.validator.IgnoreSSLKeyUsage;
  }

  public void i(bool value)
  {
    this.validator.IgnoreSSLKeyUsage = value;
  }

  public bool v()
  {
    return this.validator.IgnoreBadOCSPChains;
  }

  public void j(bool value)
  {
    this.validator.IgnoreBadOCSPChains = value;
  }

  public bool w()
  {
    return this.validator.IgnoreCRLIssuerKeyID;
  }

  public void k(bool value)
  {
    this.validator.IgnoreCRLIssuerKeyID = value;
  }

  public bool x()
  {
    return this.validator.IgnoreCABasicConstraints;
  }

  public void l(bool value)
  {
    this.validator.IgnoreCABasicConstraints = value;
  }

  public bool y()
  {
    return this.validator.IgnoreCANameConstraints;
  }

  public void m(bool value)
  {
    this.validator.IgnoreCANameConstraints = value;
  }

  public bool z()
  {
    return this.validator.ValidateInvalidCertificates;
  }

  public void n(bool value)
  {
    this.validator.ValidateInvalidCertificates = value;
  }

  public bool aa()
  {
    return this.validator.ForceCompleteChainValidationForTrusted;
  }

  public void o(bool value)
  {
    this.validator.ForceCompleteChainValidationForTrusted = value;
  }

  public bool ab()
  {
    return this.validator.ForceRevocationCheckForRoot;
  }

  public void p(bool value)
  {
    this.validator.ForceRevocationCheckForRoot = value;
  }

  public int ac()
  {
    return this.validator.RevocationMomentGracePeriod;
  }

  public void c(int value)
  {
    this.validator.RevocationMomentGracePeriod = value;
  }

  public bool ad()
  {
    return this.validator.ImplicitlyTrustSelfSignedCertificates;
  }

  public void q(bool value)
  {
    this.validator.ImplicitlyTrustSelfSignedCertificates = value;
  }

  public bool ae()
  {
    return this.validator.LookupCRLByNameIfDPNotPresent;
  }

  public void r(bool value)
  {
    this.validator.LookupCRLByNameIfDPNotPresent = value;
  }

  public bool af()
  {
    return this.validator.SkipSubjectNameIfAltNameExists;
  }

  public void s(bool value)
  {
    this.validator.SkipSubjectNameIfAltNameExists = value;
  }

  public int ag()
  {
    return sbx200kj.a(this.validator.WeakAlgorithmHandlingMode);
  }

  public void d(int value)
  {
    this.validator.WeakAlgorithmHandlingMode = sbx200kj.g(value);
  }

  public int ah()
  {
    return sbx200kj.a(this.validator.CrossCertificationValidationStrategy);
  }

  public void e(int value)
  {
    this.validator.CrossCertificationValidationStrategy = sbx200kj.h(value);
  }

  public int ai()
  {
    return this.validator.CacheValidityTime;
  }

  public void f(int value)
  {
    this.validator.CacheValidityTime = value;
  }

  /// <summary>
  /// Reads and writes the same validator property as ac() and c(int).
  /// </summary>
  public int aj()
  {
    return this.validator.RevocationMomentGracePeriod;
  }

  public void g(int value)
  {
    this.validator.RevocationMomentGracePeriod = value;
  }

  /// <summary>
  /// Written only by UpdateQualifiedStatus, which only Validate calls, so the SMIME and SSL paths
  /// leave it unchanged.
  /// </summary>
  public int al()
  {
    return this.qualifiedInfo.Qualified;
  }

  public bool am()
  {
    return this.qualifiedInfo.UseDefaultTSLs;
  }

  public void t(bool value)
  {
    this.qualifiedInfo.UseDefaultTSLs = value;
  }

  public bool ao()
  {
    return this.validator.UseMicrosoftCTL;
  }

  public void u(bool value)
  {
    this.validator.UseMicrosoftCTL = value;
  }

  /// <summary>
  /// Builds the validator and attaches 17 of the Handle methods to its events. It creates the
  /// holders, storages, CA buffer, settings objects, state and qualified-status object, so none of
  /// these fields is null after construction. certificate starts null, so a Validate call before
  /// Certificate is set reaches the "No certificate provided" path.
  /// </summary>
  public sbx200a8(object ownerObject, object context)
    : base(ownerObject, context)
  {
    if (ownerObject is sbx200a7)
      this.owner = (sbx200a7) ownerObject;
    this.validator = new TElX509CertificateValidator();
    this.validator.OnCRLNeeded += new TSBCRLNeededEvent(this.HandleCRLNeeded);
    this.validator.OnCRLRetrieved += new TSBCRLRetrievedEvent(this.HandleCRLRetrieved);
    this.validator.OnBeforeCRLRetrieverUse += new TSBBeforeCRLRetrieverUseEvent(this.HandleBeforeCRLRetrieverUse);
    this.validator.OnBeforeCertificateRetrieverUse += new TSBBeforeCertificateRetrieverUseEvent(this.HandleBeforeCertificateRetrieverUse);
    this.validator.OnCACertificateRetrieved += new TSBCACertificateRetrievedEvent(this.HandleCACertificateRetrieved);
    this.validator.OnBeforeOCSPClientUse += new TSBBeforeOCSPClientUseEvent(this.HandleBeforeOCSPClientUse);
    this.validator.OnBeforeCertificateProcessing += new TSBBeforeCertificateProcessingEvent(this.HandleBeforeCertificateProcessing);
    this.validator.OnAfterCertificateProcessing += new TSBAfterCertificateProcessingEvent(this.HandleAfterCertificateProcessing);
    this.validator.OnBeforeCertificateValidation += new TSBBeforeCertificateValidationEvent(this.HandleBeforeCertificateValidation);
    this.validator.OnAfterCertificateValidation += new TSBAfterCertificateValidationEvent(this.HandleAfterCertificateValidation);
    this.validator.OnCACertificateNeeded += new TSBCACertificateNeededEvent(this.HandleCACertificateNeeded);
    this.validator.OnCACertificateFound += new TSBCACertificateFoundEvent(this.HandleCACertificateFound);
    this.validator.OnAfterCRLUse += new TSBAfterCRLUseEvent(this.HandleAfterCRLUse);
    this.validator.OnAfterOCSPResponseUse += new TSBAfterOCSPResponseUseEvent(this.HandleAfterOCSPResponseUse);
    this.validator.OnOCSPResponseSignerValid += new TSBOCSPResponseSignerValidEvent(this.HandleOCSPResponseSignerValid);
    this.validator.OnCRLError += new TSBCertificateValidatorCRLErrorEvent(this.HandleCRLError);
    this.validator.OnOCSPError += new TSBCertificateValidatorOCSPErrorEvent(this.HandleOCSPError);
    this.certificate = (sbx200w) null;
    this.currentCertificateHolder = new sbx200w();
    this.currentCertificate = (sbx200w) null;
    this.currentCACertificateHolder = new sbx200w();
    this.currentCACertificate = (sbx200w) null;
    this.trustedStorage = new TElMemoryCertStorage((SBBaseClasses.Component) null);
    this.blockedStorage = new TElMemoryCertStorage((SBBaseClasses.Component) null);
    this.knownStorage = new TElMemoryCertStorage((SBBaseClasses.Component) null);
    this.knownCRLStorage = new TElMemoryCRLStorage();
    this.caCertificateBuffer = new TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
    this.proxy = new sbx200ae();
    this.socketSettings = new sbx200af();
    this.tlsSettings = new sbx200ag();
    this.state = new sbx200rk();
    // The default validation moment is the time of construction, not of the Validate call. The
    // Validate methods replace it only when sbx200jo.e returns true for it.
    this.validationMoment = SBUtils.__Global.DateTimeUtcNow();
    this.qualifiedInfo = new nsoftware.SecureBlackbox.sbx200lf();
    sbx200k8.a().j();
  }

  /// <summary>
  /// Each object this instance created is passed to sbx200jo.a and its field is reassigned from the
  /// result, and base.cj runs last. owner is not included, because it comes from the constructor
  /// argument.
  /// </summary>
  public override void cj()
  {
    object obj = (object) this.validator;
    global::sbx200jo.a(ref obj);
    this.validator = (TElX509CertificateValidator) obj;
    obj = (object) this.trustedStorage;
    global::sbx200jo.a(ref obj);
    this.trustedStorage = (TElMemoryCertStorage) obj;
    obj = (object) this.blockedStorage;
    global::sbx200jo.a(ref obj);
    this.blockedStorage = (TElMemoryCertStorage) obj;
    obj = (object) this.knownStorage;
    global::sbx200jo.a(ref obj);
    this.knownStorage = (TElMemoryCertStorage) obj;
    obj = (object) this.knownCRLStorage;
    global::sbx200jo.a(ref obj);
    this.knownCRLStorage = (TElMemoryCRLStorage) obj;
    obj = (object) this.caCertificateBuffer;
    global::sbx200jo.a(ref obj);
    this.caCertificateBuffer = (TElX509Certificate) obj;
    obj = (object) this.certificate;
    global::sbx200jo.a(ref obj);
    this.certificate = (sbx200w) obj;
    obj = (object) this.currentCertificateHolder;
    global::sbx200jo.a(ref obj);
    this.currentCertificateHolder = (sbx200w) obj;
    obj = (object) this.currentCACertificateHolder;
    global::sbx200jo.a(ref obj);
    this.currentCACertificateHolder = (sbx200w) obj;
    obj = (object) this.state;
    global::sbx200jo.a(ref obj);
    this.state = (sbx200rk) obj;
    obj = (object) this.proxy;
    global::sbx200jo.a(ref obj);
    this.proxy = (sbx200ae) obj;
    obj = (object) this.socketSettings;
    global::sbx200jo.a(ref obj);
    this.socketSettings = (sbx200af) obj;
    obj = (object) this.tlsSettings;
    global::sbx200jo.a(ref obj);
    this.tlsSettings = (sbx200ag) obj;
    obj = (object) this.qualifiedInfo;
    global::sbx200jo.a(ref obj);
    this.qualifiedInfo = (nsoftware.SecureBlackbox.sbx200lf) obj;
    base.cj();
  }

  /// <summary>
  /// Each of the two static methods passes the md.a descriptor to the matching static helper,
  /// sbx200a8.b or sbx200a8.a.
  /// </summary>
  public static void e()
  {
    sbx200a8.b((global::sbx200t.lj) sbx200a8.md.a);
  }

  public static void c()
  {
    sbx200a8.a((global::sbx200t.lj) sbx200a8.md.a);
  }

  /// <summary>
  /// Validate runs in a fixed order. It checks the certificate, resets qualifiedInfo, runs
  /// PrepareValidation, fills the moment if needed and calls the validator. CompleteValidation then
  /// runs in finally, and UpdateQualifiedStatus runs last. Its return value is the stored
  /// ChainValidationResult.
  /// </summary>
  [sbx200jg("Validate")]
  [return: sbx200jl("ChainValidity")]
  public int cq()
  {
    if (this.certificate == null)
      global::sbx200jo.b(1048578, "No certificate provided");
    // Starting from cvStorageError and reason 0 means that an exception in the validator is
    // recorded by CompleteValidation with these values.
    TSBCertificateValidity validity = TSBCertificateValidity.cvStorageError;
    int reason = 0;
    this.qualifiedInfo.e();
    this.PrepareValidation();
    int result;
    try
    {
      this.a(0, "CertificateValidator.BeforeValidate.Validator", (object) this.validator);
      if (global::sbx200jo.e(this.validationMoment))
        this.validationMoment = SBUtils.__Global.DateTimeUtcNow();
      // Passes no extra storage and true, so the validator works only with the lists loaded by
      // PrepareValidation and what the handlers provide.
      this.validator.Validate((TElX509Certificate) this.certificate.NativeCertificate, (TElCustomCertStorage) null, true, this.validationMoment, ref validity, ref reason);
      this.a(0, "CertificateValidator.AfterValidate.Validator", (object) this.validator);
    }
    finally
    {
      result = this.CompleteValidation(validity, reason);
    }
    // Placed after the finally block, so it is skipped when the validator throws. It is also the
    // only step that ValidateForSMIME and ValidateForSSL leave out.
    this.UpdateQualifiedStatus((TElX509Certificate) this.certificate.NativeCertificate);
    return result;
  }

  [sbx200jg("Terminate")]
  public void cr()
  {
    // The handlers reset terminated from the validator's doContinue on entry. Terminate therefore
    // takes effect only when called from the owner's AfterCertificateProcessing or
    // AfterCertificateValidation event during a run.
    this.terminated = true;
  }

  /// <summary>
  /// Runs the same sequence as Validate, but calls ValidateForSMIME with the given email address
  /// and does not update the qualified status.
  /// </summary>
  [sbx200jg("ValidateForSMIME")]
  [return: sbx200jl("ChainValidity")]
  public int b(string emailAddress)
  {
    if (this.certificate == null)
      global::sbx200jo.b(1048578, "No certificate provided");
    TSBCertificateValidity validity = TSBCertificateValidity.cvStorageError;
    int reason = 0;
    this.qualifiedInfo.e();
    this.PrepareValidation();
    int result;
    try
    {
      this.a(0, "CertificateValidator.BeforeValidate.Validator", (object) this.validator);
      if (global::sbx200jo.e(this.validationMoment))
        this.validationMoment = SBUtils.__Global.DateTimeUtcNow();
      this.validator.ValidateForSMIME(this.certificate.NativeCertificate, emailAddress, (SBCustomCertStorage.TElCustomCertStorage) null, true, this.validationMoment, ref validity, ref reason);
      this.a(0, "CertificateValidator.AfterValidate.Validator", (object) this.validator);
    }
    finally
    {
      result = this.CompleteValidation(validity, reason);
    }
    return result;
  }

  /// <summary>
  /// Runs the same sequence, but calls ValidateForSSL with the URL and IP address, and always
  /// checks the certificate in the server role.
  /// </summary>
  [sbx200jg("ValidateForSSL")]
  [return: sbx200jl("ChainValidity")]
  public int a(string url, string ipAddress)
  {
    if (this.certificate == null)
      global::sbx200jo.b(1048578, "No certificate provided");
    TSBCertificateValidity validity = TSBCertificateValidity.cvStorageError;
    int reason = 0;
    this.qualifiedInfo.e();
    this.PrepareValidation();
    int result;
    try
    {
      this.a(0, "CertificateValidator.BeforeValidate.Validator", (object) this.validator);
      if (global::sbx200jo.e(this.validationMoment))
        this.validationMoment = SBUtils.__Global.DateTimeUtcNow();
      this.validator.ValidateForSSL((TElX509Certificate) this.certificate.NativeCertificate, url, ipAddress, TSBHostRole.hrServer, (TElCustomCertStorage) null, true, this.validationMoment, ref validity, ref reason);
      this.a(0, "CertificateValidator.AfterValidate.Validator", (object) this.validator);
    }
    finally
    {
      result = this.CompleteValidation(validity, reason);
    }
    return result;
  }

  [sbx200jg("ResetCache")]
  public void cs()
  {
    this.a(0, "CertificateValidator.BeforeResetCache.Validator", (object) this.validator);
    // A static call on the validator class, so it clears the shared certificate cache rather than
    // anything held only by this instance.
    TElX509CertificateValidator.ResetCertificateCache();
  }

  [sbx200jg("RefreshCache")]
  public void ct()
  {
    this.a(0, "CertificateValidator.BeforeRefreshCache.Validator", (object) this.validator);
    // Removes cache records judged against the current UTC time and this instance's
    // CacheValidityTime.
    TElX509CertificateValidator.ClearOutdatedCacheRecords(SBUtils.__Global.UTCNow(), this.validator.CacheValidityTime);
  }

  /// <summary>
  /// The public properties from here on delegate to the accessor methods above and add no logic of
  /// their own.
  /// </summary>
  public sbx200w Certificate
  {
    get
    {
      return this.bp();
    }
    set
    {
      this.a(value);
    }
  }

  public sbx200u TrustedCertificates
  {
    get
    {
      return this.br();
    }
    set
    {
      this.b(value);
    }
  }

  public sbx200u KnownCertificates
  {
    get
    {
      return this.bq();
    }
    set
    {
      this.a(value);
    }
  }

  public sbx200u BlockedCertificates
  {
    get
    {
      return this.bs();
    }
    set
    {
      this.c(value);
    }
  }

  public sbx200ac KnownCRLs
  {
    get
    {
      return this.bt();
    }
    set
    {
      this.a(value);
    }
  }

  public sbx200ad KnownOCSPs
  {
    get
    {
      return this.bw();
    }
    set
    {
      this.a(value);
    }
  }

  public bool UseSystemCertificates
  {
    get
    {
      return this.g();
    }
    set
    {
      this.a(value);
    }
  }

  /// <summary>
  /// A string-typed view of the DateTime field, converted on every get and set.
  /// </summary>
  public string ValidationMoment
  {
    get
    {
      return this.h();
    }
    set
    {
      this.a(value);
    }
  }

  [sbx200jl("RevocationCheck")]
  public int RevocationCheck
  {
    get
    {
      return this.j();
    }
    set
    {
      this.a(value);
    }
  }

  public bool OfflineMode
  {
    get
    {
      return this.k();
    }
    set
    {
      this.b(value);
    }
  }

  public int MaxValidationTime
  {
    get
    {
      return this.m();
    }
    set
    {
      this.b(value);
    }
  }

  public bool CacheValidationResults
  {
    get
    {
      return this.n();
    }
    set
    {
      this.c(value);
    }
  }

  /// <summary>
  /// Keeps the last run's result after CompleteValidation, and reads 3 while a run is in progress.
  /// </summary>
  [sbx200jl("ChainValidity")]
  public int ChainValidationResult
  {
    get
    {
      return this.b8();
    }
  }

  public int ChainValidationDetails
  {
    get
    {
      return this.b1();
    }
  }

  public sbx200u UsedCertificates
  {
    get
    {
      return this.ca();
    }
  }

  public sbx200ac UsedCRLs
  {
    get
    {
      return this.cb();
    }
  }

  public sbx200ad UsedOCSPs
  {
    get
    {
      return this.cc();
    }
  }

  public sbx200w CurrentCertificate
  {
    get
    {
      return this.ce();
    }
  }

  public sbx200w CurrentCACertificate
  {
    get
    {
      return this.cf();
    }
  }

  /// <summary>
  /// Carries meaning only during the after-processing and after-validation owner events. Outside
  /// them it reads 3.
  /// </summary>
  [sbx200jl("ChainValidity")]
  public int InterimValidationResult
  {
    get
    {
      return this.cg();
    }
  }

  [sbx200jl("CertificateValidationDetails")]
  public int InterimValidationDetails
  {
    get
    {
      return this.ch();
    }
  }

  public string ValidationLog
  {
    get
    {
      return this.ci();
    }
  }

  [sbx200jl("QualifiedStatus")]
  public int Qualified
  {
    get
    {
      return this.al();
    }
  }

  public bool UseDefaultTSLs
  {
    get
    {
      return this.am();
    }
    set
    {
      this.t(value);
    }
  }

  public sbx200ae Proxy
  {
    get
    {
      return this.ck();
    }
  }

  public sbx200af SocketSettings
  {
    get
    {
      return this.cl();
    }
  }

  public sbx200ag TLSSettings
  {
    get
    {
      return this.cm();
    }
  }

  /// <summary>
  /// Always reads null, and assigned values are dropped by d(sbx200u).
  /// </summary>
  public sbx200u TLSClientChain
  {
    get
    {
      return this.co();
    }
    set
    {
      this.d(value);
    }
  }

  public sbx200u TLSServerChain
  {
    get
    {
      return this.cp();
    }
  }

  /// <summary>
  /// Each event accessor keeps its handler in a private delegate field using Delegate.Combine and
  /// Delegate.Remove. Removing a handler that was never added leaves the field unchanged, and
  /// adding to a null field stores the new handler alone.
  /// </summary>
  [sbx200jj("CRLNeeded")]
  public event sbx200rl OnCRLNeeded
  {
    add
    {
      this.crlNeededHandler = global::System.Delegate.Combine((Delegate) this.crlNeededHandler, (Delegate) value) as sbx200rl;
    }
    remove
    {
      this.crlNeededHandler = global::System.Delegate.Remove((Delegate) this.crlNeededHandler, (Delegate) value) as sbx200rl;
    }
  }

  [sbx200jj("CACertificateNeeded")]
  public event sbx200rm OnCACertificateNeeded
  {
    add
    {
      this.caCertificateNeededHandler = global::System.Delegate.Combine((Delegate) this.caCertificateNeededHandler, (Delegate) value) as sbx200rm;
    }
    remove
    {
      this.caCertificateNeededHandler = global::System.Delegate.Remove((Delegate) this.caCertificateNeededHandler, (Delegate) value) as sbx200rm;
    }
  }

  [sbx200jj("BeforeCRLDownload")]
  public event sbx200rn OnBeforeCRLDownload
  {
    add
    {
      this.beforeCRLDownloadHandler = global::System.Delegate.Combine((Delegate) this.beforeCRLDownloadHandler, (Delegate) value) as sbx200rn;
    }
    remove
    {
      this.beforeCRLDownloadHandler = global::System.Delegate.Remove((Delegate) this.beforeCRLDownloadHandler, (Delegate) value) as sbx200rn;
    }
  }

  [sbx200jj("CRLDownloaded")]
  public event sbx200ro OnCRLDownloaded
  {
    add
    {
      this.crlDownloadedHandler = global::System.Delegate.Combine((Delegate) this.crlDownloadedHandler, (Delegate) value) as sbx200ro;
    }
    remove
    {
      this.crlDownloadedHandler = global::System.Delegate.Remove((Delegate) this.crlDownloadedHandler, (Delegate) value) as sbx200ro;
    }
  }

  [sbx200jj("BeforeCACertificateDownload")]
  public event sbx200rp OnBeforeCACertificateDownload
  {
    add
    {
      this.beforeCACertificateDownloadHandler = global::System.Delegate.Combine((Delegate) this.beforeCACertificateDownloadHandler, (Delegate) value) as sbx200rp;
    }
    remove
    {
      this.beforeCACertificateDownloadHandler = global::System.Delegate.Remove((Delegate) this.beforeCACertificateDownloadHandler, (Delegate) value) as sbx200rp;
    }
  }

  [sbx200jj("CACertificateDownloaded")]
  public event sbx200rq OnCACertificateDownloaded
  {
    add
    {
      this.caCertificateDownloadedHandler = global::System.Delegate.Combine((Delegate) this.caCertificateDownloadedHandler, (Delegate) value) as sbx200rq;
    }
    remove
    {
      this.caCertificateDownloadedHandler = global::System.Delegate.Remove((Delegate) this.caCertificateDownloadedHandler, (Delegate) value) as sbx200rq;
    }
  }

  [sbx200jj("BeforeOCSPDownload")]
  public event sbx200rr OnBeforeOCSPDownload
  {
    add
    {
      this.beforeOCSPDownloadHandler = global::System.Delegate.Combine((Delegate) this.beforeOCSPDownloadHandler, (Delegate) value) as sbx200rr;
    }
    remove
    {
      this.beforeOCSPDownloadHandler = global::System.Delegate.Remove((Delegate) this.beforeOCSPDownloadHandler, (Delegate) value) as sbx200rr;
    }
  }

  [sbx200jj("OCSPDownloaded")]
  public event sbx200rs OnOCSPDownloaded
  {
    add
    {
      this.ocspDownloadedHandler = global::System.Delegate.Combine((Delegate) this.ocspDownloadedHandler, (Delegate) value) as sbx200rs;
    }
    remove
    {
      this.ocspDownloadedHandler = global::System.Delegate.Remove((Delegate) this.ocspDownloadedHandler, (Delegate) value) as sbx200rs;
    }
  }

  [sbx200jj("BeforeCertificateProcessing")]
  public event sbx200rt OnBeforeCertificateProcessing
  {
    add
    {
      this.beforeCertificateProcessingHandler = global::System.Delegate.Combine((Delegate) this.beforeCertificateProcessingHandler, (Delegate) value) as sbx200rt;
    }
    remove
    {
      this.beforeCertificateProcessingHandler = global::System.Delegate.Remove((Delegate) this.beforeCertificateProcessingHandler, (Delegate) value) as sbx200rt;
    }
  }

  [sbx200jj("AfterCertificateProcessing")]
  public event sbx200ru OnAfterCertificateProcessing
  {
    add
    {
      this.afterCertificateProcessingHandler = global::System.Delegate.Combine((Delegate) this.afterCertificateProcessingHandler, (Delegate) value) as sbx200ru;
    }
    remove
    {
      this.afterCertificateProcessingHandler = global::System.Delegate.Remove((Delegate) this.afterCertificateProcessingHandler, (Delegate) value) as sbx200ru;
    }
  }

  [sbx200jj("BeforeCertificateValidation")]
  public event sbx200rv OnBeforeCertificateValidation
  {
    add
    {
      this.beforeCertificateValidationHandler = global::System.Delegate.Combine((Delegate) this.beforeCertificateValidationHandler, (Delegate) value) as sbx200rv;
    }
    remove
    {
      this.beforeCertificateValidationHandler = global::System.Delegate.Remove((Delegate) this.beforeCertificateValidationHandler, (Delegate) value) as sbx200rv;
    }
  }

  [sbx200jj("AfterCertificateValidation")]
  public event sbx200rw OnAfterCertificateValidation
  {
    add
    {
      this.afterCertificateValidationHandler = global::System.Delegate.Combine((Delegate) this.afterCertificateValidationHandler, (Delegate) value) as sbx200rw;
    }
    remove
    {
      this.afterCertificateValidationHandler = global::System.Delegate.Remove((Delegate) this.afterCertificateValidationHandler, (Delegate) value) as sbx200rw;
    }
  }

  /// <summary>
  /// Returns the shared md.a descriptor, the same instance that the static registration methods
  /// use.
  /// </summary>
  public override global::sbx200t.lj cd()
  {
    return (global::sbx200t.lj) sbx200a8.md.a;
  }

  public static void b(global::sbx200t.lj info)
  {
    global::sbx200t.b(info);
  }

  public static void a(global::sbx200t.lj info)
  {
    global::sbx200t.a(info);
  }

  /// <summary>
  /// True only when every bit of flag is set in the reason. For example, flag 6 with Value 7 gives
  /// 6 and true, while Value 4 gives 4 and false. A flag of 0 is always true.
  /// </summary>
  private static bool HasFlag(ref sbx200a8.ValidationReason reasonHolder, int flag)
  {
    return (flag & reasonHolder.Value) == flag;
  }

  /// <summary>
  /// A singleton descriptor: the constructor is protected, and md.a is the only instance created
  /// here. cf builds a new sbx200a8 from the owner and context it receives, and cg and ch call the
  /// class's static b and a helpers with this instance.
  /// </summary>
  public class md : sbx200kg.li
  {
    public static readonly sbx200a8.md a = new sbx200a8.md();

    protected md()
    {
    }

    public override global::System.Type ce()
    {
      return typeof (sbx200a8);
    }

    public override object cf(object ownerObject, object context)
    {
      return (object) new sbx200a8(ownerObject, context);
    }

    public override void cg()
    {
      sbx200a8.b((global::sbx200t.lj) this);
    }

    public override void ch()
    {
      sbx200a8.a((global::sbx200t.lj) this);
    }
  }

  /// <summary>
  /// A single-field wrapper for the validator's reason code. CompleteValidation fills it, and
  /// HasFlag reads it by reference.
  /// </summary>
  private struct ValidationReason
  {
    public int Value;
  }
}
