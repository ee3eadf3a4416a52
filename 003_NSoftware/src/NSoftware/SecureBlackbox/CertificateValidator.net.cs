namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

  public class Certificatevalidator : IDisposable, ICertificateValidatorEventSink, ISupercoreEventSink {
    private CertificateValidatorCore obj			=	null;
    private object syncObj		=	null;

    private string rtk    = null;
    private bool rtk_pass = false;
    private static readonly object licenseManagerLock = new object();

    private System.ComponentModel.License lob = null;

    private static Object httpCtx = null;
    private static Object GetHttpContextBase() {

      return null;
    }

    private static Object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>Creates and initializes an instance of Certificatevalidator.</summary>
    public Certificatevalidator() : this((IContainer) null, (string) null) {
    }

    public Certificatevalidator(string rtk) : this((IContainer) null, rtk) {
    }

    /// <summary>Creates and initializes an instance of Certificatevalidator.</summary>
    /// <param name="container">The IContainer the component is to be contained within.</param>
    public Certificatevalidator(IContainer container) : this(container, (string) null) {
    }

    private string asyncMethodName = "";
    public Certificatevalidator(IContainer container, string rtk)
    {
      container?.Add(this as IComponent);

      RuntimeKeyStore.Initialize();
      try{
        syncObj	= new System.Object();
        obj	= new CertificateValidatorCore(this, syncObj);
        obj.SetCacheValidationResults(false);
        obj.SetGracePeriod(0);
        obj.SetMaxValidationTime(0);
        obj.SetOfflineMode(false);
        obj.SetRevocationCheck(1);
        obj.SetUseDefaultTSLs(false);
        obj.SetUseSystemCertificates(false);
        obj.SetValidationMoment("");
      }
      catch(CoreException e ){}

      if (LicenseEnvironment.IsPreLicensed())
      {
        this.rtk_pass = true;
        return;
      }

      if (rtk != null) {
        this.rtk = rtk;
        LicenseChecker.Validate(265, typeof(Certificatevalidator), rtk);
        this.rtk_pass = true;
        RuntimeKeyStore.SetKey(rtk);
        return;
      }
    }

    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
    }

    /// <summary>An optional runtime license key.</summary>
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Browsable(false)]
    [Category("CertificateValidator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public String RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;

        try
        {
          int value = 0;
          rtk = LicenseChecker.GetRuntimeKey(265, typeof(Certificatevalidator), ref value);
        }
        catch(System.Exception e) {}
        if (!String.IsNullOrEmpty(rtk))
          RuntimeKeyStore.SetKey(rtk);

        if (rtk != null)
        {
          return rtk;
        }

        return "";
      }
      set {
        if (value == "-") {
          rtk = null;
          RuntimeKeyStore.SetKey("");
        } else if (value != null && value.Length > 0) {
          rtk = value;
          RuntimeKeyStore.SetKey(rtk);
        }
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>Dispose of an instance of Certificatevalidator.</summary>
    public void Dispose() 
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }


		/// Events
    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Marks the end of a single certificate processing step.</summary>
    [Description("Marks the end of a single certificate processing step.")]
    public event OnAfterCertificateProcessingHandler OnAfterCertificateProcessing;
    /// <summary>Marks the end of a single certificate validation step.</summary>
    [Description("Marks the end of a single certificate validation step.")]
    public event OnAfterCertificateValidationHandler OnAfterCertificateValidation;
    /// <summary>Fires when a CA certificate is about to be downloaded.</summary>
    [Description("Fires when a CA certificate is about to be downloaded.")]
    public event OnBeforeCACertificateDownloadHandler OnBeforeCACertificateDownload;
    /// <summary>Reports the start of certificate processing.</summary>
    [Description("Reports the start of certificate processing.")]
    public event OnBeforeCertificateProcessingHandler OnBeforeCertificateProcessing;
    /// <summary>Reports the start of certificate validation.</summary>
    [Description("Reports the start of certificate validation.")]
    public event OnBeforeCertificateValidationHandler OnBeforeCertificateValidation;
    /// <summary>Fires when a CRL is about to be downloaded.</summary>
    [Description("Fires when a CRL is about to be downloaded.")]
    public event OnBeforeCRLDownloadHandler OnBeforeCRLDownload;
    /// <summary>Fires when a certificate's OCSP status is about to be requested.</summary>
    [Description("Fires when a certificate's OCSP status is about to be requested.")]
    public event OnBeforeOCSPDownloadHandler OnBeforeOCSPDownload;
    /// <summary>Marks the success of a certificate download.</summary>
    [Description("Marks the success of a certificate download.")]
    public event OnCACertificateDownloadedHandler OnCACertificateDownloaded;
    /// <summary>Requests a missing certificate from the user.</summary>
    [Description("Requests a missing certificate from the user.")]
    public event OnCACertificateNeededHandler OnCACertificateNeeded;
    /// <summary>Marks the success of a CRL download.</summary>
    [Description("Marks the success of a CRL download.")]
    public event OnCRLDownloadedHandler OnCRLDownloaded;
    /// <summary>Requests a missing CRL from the user.</summary>
    [Description("Requests a missing CRL from the user.")]
    public event OnCRLNeededHandler OnCRLNeeded;
    /// <summary>Information about errors during certificate validation.</summary>
    [Description("Information about errors during certificate validation.")]
    public event OnErrorHandler OnError;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    /// <summary>Marks the success of an OCSP request.</summary>
    [Description("Marks the success of an OCSP request.")]
    public event OnOCSPDownloadedHandler OnOCSPDownloaded;
    /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;
    public event OnValidateCompletedHandler ValidateCompleted;
    public event OnValidateForSMIMECompletedHandler ValidateForSMIMECompleted;
    public event OnValidateForSSLCompletedHandler ValidateForSSLCompleted;

    /// Props
    /// <summary>The certificates that must be rejected as trust anchors.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("The certificates that must be rejected as trust anchors.")]
    public CertificateList BlockedCertificates {
      get { try { CoreCertificateList retVal = obj.GetBlockedCertificates(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetBlockedCertificates(value != null ? (CoreCertificateList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>The certificate to be validated.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("The certificate to be validated.")]
    public Certificate Certificate {
      get { try { CoreCertificate retVal = obj.GetCertificate(); return retVal != null ? new Certificate(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetCertificate(value != null ? value.Unwrap() : null); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() { return this.Certificate != null; }

    /// <summary>The CA of the currently processed certificate.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("The CA of the currently processed certificate.")]
    [ReadOnly(true)]
    public Certificate CurrentCACertificate {
      get { try { CoreCertificate retVal = obj.GetCurrentCACertificate(); return retVal != null ? new Certificate(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCurrentCACertificate() { return false; }

    /// <summary>The certificate that is currently being processed.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("The certificate that is currently being processed.")]
    [ReadOnly(true)]
    public Certificate CurrentCertificate {
      get { try { CoreCertificate retVal = obj.GetCurrentCertificate(); return retVal != null ? new Certificate(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCurrentCertificate() { return false; }

    /// <summary>Additional certificates for chain validation.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates {
      get { try { CoreCertificateList retVal = obj.GetKnownCertificates(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetKnownCertificates(value != null ? (CoreCertificateList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Additional CRLs for chain validation.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs {
      get { try { CoreCRLList retVal = obj.GetKnownCRLs(); return retVal != null ? new CRLList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetKnownCRLs(value != null ? (CoreCRLList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Additional OCSP responses for chain validation.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs {
      get { try { CoreOCSPResponseList retVal = obj.GetKnownOCSPs(); return retVal != null ? new OCSPResponseList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetKnownOCSPs(value != null ? (CoreOCSPResponseList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>The proxy server settings.</summary> 
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("The proxy server settings.")]
    [ReadOnly(true)]
    public ProxySettings Proxy {
      get { try { CoreProxySettings retVal = obj.GetProxy(); return retVal != null ? new ProxySettings(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return false; }

    /// <summary>Manages network connection settings.</summary> 
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      get { try { CoreSocketSettings retVal = obj.GetSocketSettings(); return retVal != null ? new SocketSettings(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }

    /// <summary>The TLS client certificate chain.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("The TLS client certificate chain.")]
    public CertificateList TLSClientChain {
      get { try { CoreCertificateList retVal = obj.GetTLSClientChain(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetTLSClientChain(value != null ? (CoreCertificateList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>The TLS server's certificate chain.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]    
    [Category("CertificateValidator")]
    [Description("The TLS server's certificate chain.")]
    public CertificateList TLSServerChain {
      get { try { CoreCertificateList retVal = obj.GetTLSServerChain(); return retVal != null ? new CertificateList(retVal, true, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Manages TLS layer settings.</summary> 
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    public TLSSettings TLSSettings {
      get { try { CoreTLSSettings retVal = obj.GetTLSSettings(); return retVal != null ? new TLSSettings(retVal) : null; } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }

    /// <summary>A list of trusted certificates for chain validation.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]    
    [Category("CertificateValidator")]
    [Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates {
      get { try { CoreCertificateList retVal = obj.GetTrustedCertificates(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
      set { try { obj.SetTrustedCertificates(value != null ? (CoreCertificateList)value.GetUnderlyingObject() : null); } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Contains a list of certificates used during the chain validation routine.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]    
    [Category("CertificateValidator")]
    [Description("Contains a list of certificates used during the chain validation routine.")]
    public CertificateList UsedCertificates {
      get { try { CoreCertificateList retVal = obj.GetUsedCertificates(); return retVal != null ? new CertificateList(retVal, true, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Contains a list of CRLs used during the chain validation routine.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]    
    [Category("CertificateValidator")]
    [Description("Contains a list of CRLs used during the chain validation routine.")]
    public CRLList UsedCRLs {
      get { try { CoreCRLList retVal = obj.GetUsedCRLs(); return retVal != null ? new CRLList(retVal, true, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Contains a list of OCSP responses used during the chain validation routine.</summary> 
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]    
    [Category("CertificateValidator")]
    [Description("Contains a list of OCSP responses used during the chain validation routine.")]
    public OCSPResponseList UsedOCSPs {
      get { try { CoreOCSPResponseList retVal = obj.GetUsedOCSPs(); return retVal != null ? new OCSPResponseList(retVal, true, 0) : null; } catch (CoreException e) { throw new SecureBlackboxException(e); } }
    }

    /// <summary>Enables or disables validation result caching.</summary> 
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Enables or disables validation result caching.")]
    public Boolean CacheValidationResults {
      get { try { return obj.GetCacheValidationResults(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetCacheValidationResults(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>The details of a certificate chain validation outcome.</summary> 
    [Browsable(false)]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("The details of a certificate chain validation outcome.")]
    [ReadOnly(true)]
    public Int32 ChainValidationDetails {
      get { try { return obj.GetChainValidationDetails(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.</summary> 
    [DefaultValue(CertificatevalidatorChainValidationResults.cvtValid)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [ReadOnly(true)]
    public CertificatevalidatorChainValidationResults ChainValidationResult {
      get { try { return (CertificatevalidatorChainValidationResults)obj.GetChainValidationResult(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Specifies a grace period to apply during certificate validation.</summary> 
    [DefaultValue(0)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Specifies a grace period to apply during certificate validation.")]
    public Int32 GracePeriod {
      get { try { return obj.GetGracePeriod(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetGracePeriod(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Contains the validation details of the moment.</summary> 
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("Contains the validation details of the moment.")]
    public Int32 InterimValidationDetails {
      get { try { return obj.GetInterimValidationDetails(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetInterimValidationDetails(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Contains the validation status of the moment.</summary> 
    [DefaultValue(CertificatevalidatorInterimValidationResults.cvtValid)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("Contains the validation status of the moment.")]
    public CertificatevalidatorInterimValidationResults InterimValidationResult {
      get { try { return (CertificatevalidatorInterimValidationResults)obj.GetInterimValidationResult(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetInterimValidationResult((int) value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Specifies the maximum time the validation process may take.</summary> 
    [DefaultValue(0)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Specifies the maximum time the validation process may take.")]
    public Int32 MaxValidationTime {
      get { try { return obj.GetMaxValidationTime(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetMaxValidationTime(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Switches the component to the offline mode.</summary> 
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Switches the component to the offline mode.")]
    public Boolean OfflineMode {
      get { try { return obj.GetOfflineMode(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetOfflineMode(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Indicates a qualified electronic signature.</summary> 
    [DefaultValue(CertificatevalidatorQualifieds.sqsUnknown)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("Indicates a qualified electronic signature.")]
    [ReadOnly(true)]
    public CertificatevalidatorQualifieds Qualified {
      get { try { return (CertificatevalidatorQualifieds)obj.GetQualified(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Specifies the kind(s) of revocation check to perform.</summary> 
    [DefaultValue(CertificatevalidatorRevocationChecks.crcAuto)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Specifies the kind(s) of revocation check to perform.")]
    public CertificatevalidatorRevocationChecks RevocationCheck {
      get { try { return (CertificatevalidatorRevocationChecks)obj.GetRevocationCheck(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetRevocationCheck((int) value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Enables or disables the use of the default TSLs.</summary> 
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Enables or disables the use of the default TSLs.")]
    public Boolean UseDefaultTSLs {
      get { try { return obj.GetUseDefaultTSLs(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetUseDefaultTSLs(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Enables or disables the use of the system certificates.</summary> 
    [DefaultValue(false)]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("Enables or disables the use of the system certificates.")]
    public Boolean UseSystemCertificates {
      get { try { return obj.GetUseSystemCertificates(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetUseSystemCertificates(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>Contains the complete log of the certificate validation routine.</summary> 
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]    
    [Category("CertificateValidator")]
    [Description("Contains the complete log of the certificate validation routine.")]
    [ReadOnly(true)]
    public String ValidationLog {
      get { try { return obj.GetValidationLog(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

    /// <summary>The time point at which chain validity is to be established.</summary> 
    [DefaultValue("")]
    [Browsable(true)]
    [Category("CertificateValidator")]
    [Description("The time point at which chain validity is to be established.")]
    public String ValidationMoment {
      get { try { return obj.GetValidationMoment(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
      set { try { obj.SetValidationMoment(value); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); } }
    }

 /// Methods
    public string Config(string configurationString) {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      if (configurationString == "NodeID") {
        return NodeIdentity.Get();
      }
      try { return obj.DoConfig(configurationString); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

    /// <summary>Reloads the cache.</summary>
    public void RefreshCache() {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { obj.DoRefreshCache(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

    /// <summary>Resets the cache. Does not reset the trusted certificates or other settings.</summary>
    public void ResetCache() {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { obj.DoResetCache(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

    public void Terminate() {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { obj.DoTerminate(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

    /// <summary>Validates the certificate.</summary>
    public Int32 Validate() {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { return obj.DoValidate(); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

#if !MONOANDROID && !MONOMAC && !MONOTOUCH && !MONOIOS
    public System.Threading.Tasks.Task<Int32> ValidateAsync() {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      asyncMethodName = "ValidateAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        CoreException exc = null;
        Int32 retVal = 0;
        try { retVal = obj.DoValidate(); }
        catch (CoreException e) { exc = e; }
        finally { asyncMethodName = "";
          if (ValidateCompleted != null) {
            CertificatevalidatorAsyncCompletedEventArgs e = new CertificatevalidatorAsyncCompletedEventArgs(); 
            if (exc != null) {
              e._ErrorCode = exc.GetCode();
              e._Description = exc.GetDescription();
            }
            ValidateCompleted(this, e);
          }
        }
        return retVal;
      });
    }
#endif
    /// <summary>Validates the certificate in accordance with the S/MIME protocol</summary>
    public Int32 ValidateForSMIME(String emailAddress) {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { return obj.DoValidateForSMIME(emailAddress); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

#if !MONOANDROID && !MONOMAC && !MONOTOUCH && !MONOIOS
    public System.Threading.Tasks.Task<Int32> ValidateForSMIMEAsync(String emailAddress) {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      asyncMethodName = "ValidateForSMIMEAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        CoreException exc = null;
        Int32 retVal = 0;
        try { retVal = obj.DoValidateForSMIME(emailAddress); }
        catch (CoreException e) { exc = e; }
        finally { asyncMethodName = "";
          if (ValidateForSMIMECompleted != null) {
            CertificatevalidatorAsyncCompletedEventArgs e = new CertificatevalidatorAsyncCompletedEventArgs(); 
            if (exc != null) {
              e._ErrorCode = exc.GetCode();
              e._Description = exc.GetDescription();
            }
            ValidateForSMIMECompleted(this, e);
          }
        }
        return retVal;
      });
    }
#endif
    /// <summary>Validates the certificate in accordance with the SSL/TLS protocol</summary>
    public Int32 ValidateForSSL(String URL, String IPAddress) {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      try { return obj.DoValidateForSSL(URL, IPAddress); } catch (CoreException e) { throw new SecureBlackboxCertificatevalidatorException(e); }
    }

#if !MONOANDROID && !MONOMAC && !MONOTOUCH && !MONOIOS
    public System.Threading.Tasks.Task<Int32> ValidateForSSLAsync(String URL, String IPAddress) {
      if (!this.rtk_pass) {
        LicenseChecker.Validate(265, typeof(Certificatevalidator), this.rtk);
        this.rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName))
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

      asyncMethodName = "ValidateForSSLAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        CoreException exc = null;
        Int32 retVal = 0;
        try { retVal = obj.DoValidateForSSL(URL, IPAddress); }
        catch (CoreException e) { exc = e; }
        finally { asyncMethodName = "";
          if (ValidateForSSLCompleted != null) {
            CertificatevalidatorAsyncCompletedEventArgs e = new CertificatevalidatorAsyncCompletedEventArgs(); 
            if (exc != null) {
              e._ErrorCode = exc.GetCode();
              e._Description = exc.GetDescription();
            }
            ValidateForSSLCompleted(this, e);
          }
        }
        return retVal;
      });
    }
#endif

    /// <summary>Allows to work with underlying SBB component.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        CertificatevalidatorSupercoreInterceptEventArgs e = new CertificatevalidatorSupercoreInterceptEventArgs();
        e.Charset = obj.GetCharset();
        e._opId = (Int32)opId;
        e._id = (string)id;
        e._obj = (object)sbbObj;
        try { OnSupercoreIntercept(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Marks the end of a single certificate processing step.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterCertificateProcessing(string cert, int validity, int validationDetails) {
      if (OnAfterCertificateProcessing != null) {
        CertificatevalidatorAfterCertificateProcessingEventArgs e = new CertificatevalidatorAfterCertificateProcessingEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._Validity = (Int32)validity;
        e._ValidationDetails = (Int32)validationDetails;
        try { OnAfterCertificateProcessing(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the AfterCertificateProcessing event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Marks the end of a single certificate validation step.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterCertificateValidation(string cert, string CACert, int validity, int validationDetails) {
      if (OnAfterCertificateValidation != null) {
        CertificatevalidatorAfterCertificateValidationEventArgs e = new CertificatevalidatorAfterCertificateValidationEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        e._Validity = (Int32)validity;
        e._ValidationDetails = (Int32)validationDetails;
        try { OnAfterCertificateValidation(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the AfterCertificateValidation event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Fires when a CA certificate is about to be downloaded.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCACertificateDownload(string cert, string location) {
      if (OnBeforeCACertificateDownload != null) {
        CertificatevalidatorBeforeCACertificateDownloadEventArgs e = new CertificatevalidatorBeforeCACertificateDownloadEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._Location = (string)location;
        try { OnBeforeCACertificateDownload(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCACertificateDownload event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Reports the start of certificate processing.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCertificateProcessing(string cert, int validity, int validationDetails) {
      if (OnBeforeCertificateProcessing != null) {
        CertificatevalidatorBeforeCertificateProcessingEventArgs e = new CertificatevalidatorBeforeCertificateProcessingEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._Validity = (Int32)validity;
        e._ValidationDetails = (Int32)validationDetails;
        try { OnBeforeCertificateProcessing(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCertificateProcessing event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Reports the start of certificate validation.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCertificateValidation(string cert, string CACert) {
      if (OnBeforeCertificateValidation != null) {
        CertificatevalidatorBeforeCertificateValidationEventArgs e = new CertificatevalidatorBeforeCertificateValidationEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        try { OnBeforeCertificateValidation(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCertificateValidation event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Fires when a CRL is about to be downloaded.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCRLDownload(string cert, string CACert, string location) {
      if (OnBeforeCRLDownload != null) {
        CertificatevalidatorBeforeCRLDownloadEventArgs e = new CertificatevalidatorBeforeCRLDownloadEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        e._Location = (string)location;
        try { OnBeforeCRLDownload(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the BeforeCRLDownload event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Fires when a certificate's OCSP status is about to be requested.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeOCSPDownload(string cert, string CACert, string location) {
      if (OnBeforeOCSPDownload != null) {
        CertificatevalidatorBeforeOCSPDownloadEventArgs e = new CertificatevalidatorBeforeOCSPDownloadEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        e._Location = (string)location;
        try { OnBeforeOCSPDownload(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the BeforeOCSPDownload event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Marks the success of a certificate download.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCACertificateDownloaded(string cert, string location) {
      if (OnCACertificateDownloaded != null) {
        CertificatevalidatorCACertificateDownloadedEventArgs e = new CertificatevalidatorCACertificateDownloadedEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._Location = (string)location;
        try { OnCACertificateDownloaded(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the CACertificateDownloaded event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Requests a missing certificate from the user.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCACertificateNeeded(string cert) {
      if (OnCACertificateNeeded != null) {
        CertificatevalidatorCACertificateNeededEventArgs e = new CertificatevalidatorCACertificateNeededEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        try { OnCACertificateNeeded(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the CACertificateNeeded event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Marks the success of a CRL download.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCRLDownloaded(string cert, string CACert, string location) {
      if (OnCRLDownloaded != null) {
        CertificatevalidatorCRLDownloadedEventArgs e = new CertificatevalidatorCRLDownloadedEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        e._Location = (string)location;
        try { OnCRLDownloaded(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the CRLDownloaded event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Requests a missing CRL from the user.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCRLNeeded(string cert, string CACert) {
      if (OnCRLNeeded != null) {
        CertificatevalidatorCRLNeededEventArgs e = new CertificatevalidatorCRLNeededEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        try { OnCRLNeeded(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the CRLNeeded event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>Information about errors during certificate validation.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        CertificatevalidatorErrorEventArgs e = new CertificatevalidatorErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = (Int32)errorCode;
        e._Description = (string)description;
        try { OnError(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message); obj.ReportError(exc); ; }
      }
    }

    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        CertificatevalidatorNotificationEventArgs e = new CertificatevalidatorNotificationEventArgs();
        e.Charset = obj.GetCharset();
        e._EventID = (string)eventID;
        e._EventParam = (string)eventParam;
        try { OnNotification(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); ; }
      }
    }

    /// <summary>Marks the success of an OCSP request.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOCSPDownloaded(string cert, string CACert, string location) {
      if (OnOCSPDownloaded != null) {
        CertificatevalidatorOCSPDownloadedEventArgs e = new CertificatevalidatorOCSPDownloadedEventArgs();
        e.Charset = obj.GetCharset();
        e._Cert = (string)cert;
        e._CACert = (string)CACert;
        e._Location = (string)location;
        try { OnOCSPDownloaded(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the OCSPDownloaded event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
      }
    }

    /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        CertificatevalidatorTLSCertValidateEventArgs e = new CertificatevalidatorTLSCertValidateEventArgs();
        e.Charset = obj.GetCharset();
        e._ServerHostname = (string)serverHostname;
        e._ServerIP = (string)serverIP;
        e._Accept = (Boolean)accept[0];
        try { OnTLSCertValidate(this, e); } catch(System.Exception ex) { CoreException exc = new CoreException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message); if (OnError != null) { CertificatevalidatorErrorEventArgs e2 = new CertificatevalidatorErrorEventArgs(); e2._ErrorCode = exc.GetCode(); e2._Description = exc.GetDescription(); OnError(this, e2); } obj.ReportError(exc); }
        accept[0] = e._Accept;
      }
    }

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get{ return ((CoreComponent)obj).GetSyncRoot(); }
      set { ((CoreComponent)obj).SetSyncRoot(value); }
    }

    public delegate void OnAfterCertificateProcessingHandler(object sender, CertificatevalidatorAfterCertificateProcessingEventArgs e);
    public delegate void OnAfterCertificateValidationHandler(object sender, CertificatevalidatorAfterCertificateValidationEventArgs e);
    public delegate void OnBeforeCACertificateDownloadHandler(object sender, CertificatevalidatorBeforeCACertificateDownloadEventArgs e);
    public delegate void OnBeforeCertificateProcessingHandler(object sender, CertificatevalidatorBeforeCertificateProcessingEventArgs e);
    public delegate void OnBeforeCertificateValidationHandler(object sender, CertificatevalidatorBeforeCertificateValidationEventArgs e);
    public delegate void OnBeforeCRLDownloadHandler(object sender, CertificatevalidatorBeforeCRLDownloadEventArgs e);
    public delegate void OnBeforeOCSPDownloadHandler(object sender, CertificatevalidatorBeforeOCSPDownloadEventArgs e);
    public delegate void OnCACertificateDownloadedHandler(object sender, CertificatevalidatorCACertificateDownloadedEventArgs e);
    public delegate void OnCACertificateNeededHandler(object sender, CertificatevalidatorCACertificateNeededEventArgs e);
    public delegate void OnCRLDownloadedHandler(object sender, CertificatevalidatorCRLDownloadedEventArgs e);
    public delegate void OnCRLNeededHandler(object sender, CertificatevalidatorCRLNeededEventArgs e);
    public delegate void OnErrorHandler(object sender, CertificatevalidatorErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, CertificatevalidatorNotificationEventArgs e);
    public delegate void OnOCSPDownloadedHandler(object sender, CertificatevalidatorOCSPDownloadedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, CertificatevalidatorSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, CertificatevalidatorTLSCertValidateEventArgs e);
    public delegate void OnValidateCompletedHandler(object sender, CertificatevalidatorAsyncCompletedEventArgs e);
    public delegate void OnValidateForSMIMECompletedHandler(object sender, CertificatevalidatorAsyncCompletedEventArgs e);
    public delegate void OnValidateForSSLCompletedHandler(object sender, CertificatevalidatorAsyncCompletedEventArgs e);
  }
}
