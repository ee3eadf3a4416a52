using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The DTLSServer component enables to work with DTLS-encrypted connections.
  /// </summary>
  /// <remarks>
  /// <para>
  /// DTLSServer accepts incoming client connections, supports multiple concurrent clients,
  /// client certificate and PSK authentication, and reports its activity through events.
  /// </para>
  /// </remarks>
  public class Dtlsserver
    : IDisposable, IDtlsServerEventSink, IComponentHost
  {
    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;

    private static object GetHttpContextBase()
    {
      return null;
    }

    private static object GetHttpContext()
    {
      try {
        // A cached context is returned if one is set; otherwise the base lookup runs. Any
        // exception gives null, so callers must handle a missing context.
        return httpCtx != null
          ? httpCtx
          : GetHttpContextBase();
      } catch {
        return null;
      }
    }

    public delegate void OnAcceptHandler(
      object sender,
      DtlsserverAcceptEventArgs e
    );

    public delegate void OnCertificateValidateHandler(
      object sender,
      DtlsserverCertificateValidateEventArgs e
    );

    public delegate void OnDataHandler(
      object sender,
      DtlsserverDataEventArgs e
    );

    public delegate void OnErrorHandler(
      object sender,
      DtlsserverErrorEventArgs e
    );

    public delegate void OnExternalSignHandler(
      object sender,
      DtlsserverExternalSignEventArgs e
    );

    public delegate void OnNotificationHandler(
      object sender,
      DtlsserverNotificationEventArgs e
    );

    public delegate void OnSendDataCompletedHandler(
      object sender,
      DtlsserverAsyncCompletedEventArgs e
    );

    public delegate void OnSendTextCompletedHandler(
      object sender,
      DtlsserverAsyncCompletedEventArgs e
    );

    public delegate void OnStartCompletedHandler(
      object sender,
      DtlsserverAsyncCompletedEventArgs e
    );

    public delegate void OnStopCompletedHandler(
      object sender,
      DtlsserverAsyncCompletedEventArgs e
    );

    public delegate void OnSupercoreInterceptHandler(
      object sender,
      DtlsserverSupercoreInterceptEventArgs e
    );

    public delegate void OnTLSEstablishedHandler(
      object sender,
      DtlsserverTLSEstablishedEventArgs e
    );

    public delegate void OnTLSPSKHandler(
      object sender,
      DtlsserverTLSPSKEventArgs e
    );

    public delegate void OnTLSShutdownHandler(
      object sender,
      DtlsserverTLSShutdownEventArgs e
    );

    private DtlsServerCore obj;
    private object syncObj;
    private string rtk;
    private bool rtk_pass;
    private System.ComponentModel.License lob;

    /// <summary>
    /// Creates a new instance of Dtlsserver.
    /// </summary>
    public Dtlsserver()
      : this((IContainer)null, (string)null)
    {
    }

    /// <summary>
    /// Creates a new instance of Dtlsserver.
    /// </summary>
    public Dtlsserver(string rtk)
      : this((IContainer)null, rtk)
    {
    }

    /// <summary>
    /// Creates a new instance of Dtlsserver.
    /// </summary>
    public Dtlsserver(IContainer container)
      : this(container, (string)null)
    {
    }

    private string asyncMethodName = "";

    /// <summary>
    /// Creates a new instance of Dtlsserver.
    /// </summary>
    public Dtlsserver(IContainer container, string rtk)
    {
      if (container != null) {
        container.Add(this as IComponent);
      }
      // Registry initialisation runs before the core is built, so that a core created under an
      // uninitialised registry is avoided.
      LicenseRegistry.Initialize();
      try {
        syncObj = new object();
        obj = new DtlsServerCore(this, syncObj); // internal implementation 
        // These defaults match the DefaultValue attributes on Host, Port, PortRangeFrom,
        // PortRangeTo and WebsiteName. Change both together so the designer does not serialise
        // values wrongly.
        obj.SetHost(""); // default Host
        obj.SetPort(80); // default Port   
        obj.SetPortRangeFrom(0); // default PortRangeFrom   
        obj.SetPortRangeTo(0); // default PortRangeTo 
        obj.SetWebsiteName("SecureBlackbox"); // default WebsiteName
      } catch (SecureBlackboxInternalException ex) { }
      // An environment licence takes priority. With it, the rtk argument is ignored and not stored
      // or registered.
      if (LicenseEnvironment.IsLicensed()) {
        rtk_pass = true;
        return;
      }
      // With no environment licence and no key given, rtk_pass stays false and the check is
      // deferred to the first public method call.
      if (rtk != null) {
        this.rtk = rtk;
        // Check runs before rtk_pass is set and before the key is registered, so a rejected key
        // throws from the constructor and leaves nothing registered.
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
        LicenseRegistry.Register(rtk);
        return;
      }
    }

    private void MyDispose()
    {
      // The licence object is disposed and set to null, so a second Dispose does not dispose it
      // again. obj is not set to null, so its Dispose runs again on a repeated call.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        // A non-empty cached key is returned without asking the validator again.
        if (this.rtk != null && this.rtk.Length > 0) {
          return this.rtk;
        }
        // Any failure to derive a key is swallowed, and the getter then falls through to return
        // whatever rtk holds, or the empty string.
        try {
          int fl = 0;
          this.rtk = LicenseValidator.GetRuntimeLicense(861, typeof(Dtlsserver), ref fl);
        } catch (Exception ex) { }
        // Only a non-empty derived key is registered; an empty result is returned but not
        // registered.
        if (!String.IsNullOrEmpty(this.rtk)) {
          LicenseRegistry.Register(this.rtk);
        }
        if (this.rtk != null) {
          return this.rtk;
        }
        // The getter never returns null.
        return "";
      }
      set {
        // "-" is a reset value: it clears the cached key and registers an empty key. Null or empty
        // input is ignored and keeps the current key.
        if (value == "-") {
          this.rtk = null;
          LicenseRegistry.Register("");
          return;
        }
        if (value != null && value.Length > 0) {
          this.rtk = value;
          LicenseRegistry.Register(this.rtk);
        }
      }
    }

    /// <summary>
    /// Releases resources held by the component or its services.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Only managed cleanup is done here; with disposing false nothing is released.
      if (disposing) {
        MyDispose();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // Finalisation is suppressed even though the class declares no finaliser, which keeps
      // subclasses that add one from running it twice.
      GC.SuppressFinalize(this);
    }

    //SupercoreInterceptEvent
    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    //AcceptEvent
    /// <summary>
    /// Reports an incoming connection.
    /// </summary>
    [Description("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;

    //CertificateValidateEvent
    /// <summary>
    /// Fires when a client certificate needs to be validated.
    /// </summary>
    [Description("Fires when a client certificate needs to be validated.")]
    public event OnCertificateValidateHandler OnCertificateValidate;

    //DataEvent
    /// <summary>
    /// Supplies a data chunk received from a client.
    /// </summary>
    [Description("Supplies a data chunk received from a client.")]
    public event OnDataHandler OnData;

    //ErrorEvent
    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    //ExternalSignEvent
    /// <summary>
    /// Handles remote or external signing initiated by the server protocol.
    /// </summary>
    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    //NotificationEvent
    /// <summary>
    /// This event notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    //TLSEstablishedEvent
    /// <summary>
    /// Reports the setup of a TLS session.
    /// </summary>
    [Description("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    //TLSPSKEvent
    /// <summary>
    /// Requests a pre-shared key for TLS-PSK.
    /// </summary>
    [Description("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    //TLSShutdownEvent
    /// <summary>
    /// Reports closure of a TLS session.
    /// </summary>
    [Description("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    public event OnSendDataCompletedHandler SendDataCompleted;

    public event OnSendTextCompletedHandler SendTextCompleted;

    public event OnStartCompletedHandler StartCompleted;

    public event OnStopCompletedHandler StopCompleted;

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // The sync root is kept by the core. A replacement set here is what the core uses from then
      // on, not the syncObj passed in at construction.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
      // Each Fire method returns at once when nothing is subscribed. This skips building the event
      // arguments and leaves any in/out array unchanged.
      if (OnSupercoreIntercept == null) return;
      DtlsserverSupercoreInterceptEventArgs e = new DtlsserverSupercoreInterceptEventArgs();
      e.Charset = obj.GetCharset();
      e._opId = opId; 
      e._id = id; 
      e._obj = sbbObj; 
      try {
        this.OnSupercoreIntercept(this, e);
      } catch (Exception ex) {
        // Exceptions from handlers never propagate into the core. They are wrapped with code -1,
        // passed to OnError if one is attached, and then to ReportError as well.
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
    {
      // With no handler attached, the method returns before the write-back, so accept[0] stays at
      // the value the caller passed in.
      if (OnAccept == null) return;
      DtlsserverAcceptEventArgs e = new DtlsserverAcceptEventArgs();
      e.Charset = obj.GetCharset();
      e._RemoteAddress = remoteAddress; 
      e._RemotePort = remotePort; 
      // The accept array must hold at least one element; an empty or null array throws here,
      // outside the try block.
      e._Accept = accept[0]; 
      try {
        this.OnAccept(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
      // Writes the handler's decision back into the caller's one-element array; accept[0] is how
      // the result returns to the core. On a handler exception, e._Accept keeps whatever the
      // handler set before it threw, or the value passed in.
      accept[0] = e._Accept;
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateValidate(long connectionID, bool[] accept)
    {
      if (OnCertificateValidate == null) return;
      DtlsserverCertificateValidateEventArgs e = new DtlsserverCertificateValidateEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      e._Accept = accept[0]; 
      try {
        this.OnCertificateValidate(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
      // Same write-back rule as FireAccept: the handler's Accept value goes back through
      // accept[0], which also serves as the default when no handler is attached.
      accept[0] = e._Accept;
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireData(long connectionID, byte[] buffer)
    {
      if (OnData == null) return;
      DtlsserverDataEventArgs e = new DtlsserverDataEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      e._Buffer = buffer; 
      try {
        this.OnData(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionID, int errorCode, string description)
    {
      // An exception thrown by the Error handler is not sent back to OnError, which would recurse.
      // It goes only to the core's ReportError.
      if (OnError == null) return;
      DtlsserverErrorEventArgs e = new DtlsserverErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      e._ErrorCode = errorCode; 
      e._Description = description; 
      try {
        this.OnError(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(exception);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
    {
      if (OnExternalSign == null) return;
      DtlsserverExternalSignEventArgs e = new DtlsserverExternalSignEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      e._OperationId = operationId; 
      e._HashAlgorithm = hashAlgorithm; 
      e._Pars = pars; 
      e._Data = data; 
      // signedData is an in/out slot. Its incoming value is shown to the handler, and whatever the
      // handler leaves in SignedData is copied back after the call, even if the handler threw.
      e._SignedData = signedData[0]; 
      try {
        this.OnExternalSign(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
      signedData[0] = e._SignedData;
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      if (OnNotification == null) return;
      DtlsserverNotificationEventArgs e = new DtlsserverNotificationEventArgs();
      e.Charset = obj.GetCharset();
      e._EventID = eventID; 
      e._EventParam = eventParam; 
      try {
        this.OnNotification(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID)
    {
      if (OnTLSEstablished == null) return;
      DtlsserverTLSEstablishedEventArgs e = new DtlsserverTLSEstablishedEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      try {
        this.OnTLSEstablished(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
    {
      if (OnTLSPSK == null) return;
      DtlsserverTLSPSKEventArgs e = new DtlsserverTLSPSKEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      e._Identity = identity; 
      e._PSK = PSK[0]; 
      e._Ciphersuite = ciphersuite[0]; 
      try {
        this.OnTLSPSK(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
      // The key and cipher suite chosen by the handler go back through the one-element arrays.
      // Both arrays must be non-empty, because they are read before the handler runs.
      PSK[0] = e._PSK;
      ciphersuite[0] = e._Ciphersuite;
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID)
    {
      if (OnTLSShutdown == null) return;
      DtlsserverTLSShutdownEventArgs e = new DtlsserverTLSShutdownEventArgs();
      e.Charset = obj.GetCharset();
      e._ConnectionID = connectionID; 
      try {
        this.OnTLSShutdown(this, e);
      } catch (Exception ex) {
        SecureBlackboxInternalException exception = new SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
        if (OnError != null) {
          DtlsserverErrorEventArgs errorEvent = new DtlsserverErrorEventArgs();
          errorEvent._ErrorCode = exception.GetErrorCode();
          errorEvent._Description = exception.GetDescription();
          this.OnError(this, errorEvent);
        }
        obj.ReportError(exception);
      }
    }

    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [Browsable(true)]
    [Description("Provides access to external signing and DC parameters.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          ExternalCryptoCore ret;
          ret = obj.GetExternalCrypto();
          // A fresh wrapper is created on each read around the core's object. A null core object
          // gives a null property, not an empty wrapper.
          return ret != null ? new ExternalCrypto(ret) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto()
    {
      return false;
    }

    /// <summary>
    /// Populates the pinned client details.
    /// </summary>
    [Browsable(false)]
    [Description("Populates the pinned client details.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public TLSClientEntry PinnedClient {
      get {
        try {
          TLSClientEntryCore ret;
          ret = obj.GetPinnedClient();
          // This returns null when no client is pinned. Each read wraps the core's current
          // pinned-client object again.
          return ret != null ? new TLSClientEntry(ret) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient()
    {
      return false;
    }

    /// <summary>
    /// Contains the certificate chain of the pinned client.
    /// </summary>
    [Browsable(false)]
    [Description("Contains the certificate chain of the pinned client.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList PinnedClientChain {
      get {
        try {
          CertificateListCore ret;
          ret = obj.GetPinnedClientChain();
          // The wrapper receives true as its second argument, whereas ServerCertificates passes
          // false. Keep these flags as they are when editing either property.
          return ret != null ? new CertificateList(ret, true, 0) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          // This property raises the general SecureBlackboxException, while most other members
          // raise SecureBlackboxDtlsserverException. Callers that catch only the latter will not
          // catch this one.
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The server's TLS certificates.
    /// </summary>
    [Browsable(false)]
    [Description("The server's TLS certificates.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList ServerCertificates {
      get {
        try {
          CertificateListCore ret;
          ret = obj.GetServerCertificates();
          return ret != null ? new CertificateList(ret, false, 0) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // A null list is passed through to the core as null rather than being replaced with an
          // empty list.
          obj.SetServerCertificates(value != null ? (CertificateListCore) value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Manages network connection settings.
    /// </summary>
    [Browsable(true)]
    [Description("Manages network connection settings.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public SocketSettings SocketSettings {
      get {
        try {
          SocketSettingsCore ret;
          ret = obj.GetSocketSettings();
          return ret != null ? new SocketSettings(ret) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()
    {
      return false;
    }
    /// <summary>
    /// Manages TLS layer settings.
    /// </summary>
    [Browsable(true)]
    [Description("Manages TLS layer settings.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public TLSSettings TLSSettings {
      get {
        try {
          TLSSettingsCore ret;
          ret = obj.GetTLSSettings();
          return ret != null ? new TLSSettings(ret) : null;
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()
    {
      return false;
    }
    /// <summary>
    /// Indicates whether the server is active and is listening to new connections.
    /// </summary>
    [Browsable(false)]
    [Description("Indicates whether the server is active and is listening to new connections.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(false)]
    public bool Active {
      get {
        try {
          return obj.GetActive();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Indicates the bound listening port.
    /// </summary>
    [Browsable(false)]
    [Description("Indicates the bound listening port.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(0)]
    public int BoundPort {
      get {
        try {
          return obj.GetBoundPort();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Indicates the endpoint where the error originates from.
    /// </summary>
    [Browsable(false)]
    [Description("Indicates the endpoint where the error originates from.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(DtlsserverErrorOrigins.eoLocal)]
    public DtlsserverErrorOrigins ErrorOrigin {
      get {
        try {
          // The core's integer is cast straight to the enum, so a value with no named member comes
          // back as an unnamed enum value rather than throwing.
          return (DtlsserverErrorOrigins) (obj.GetErrorOrigin());
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetErrorOrigin((int) (value));
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// The severity of the error that happened.
    /// </summary>
    [Browsable(false)]
    [Description("The severity of the error that happened.")]
    [Category("DTLSServer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(DtlsserverErrorSeverities.esWarning)]
    public DtlsserverErrorSeverities ErrorSeverity {
      get {
        try {
          return (DtlsserverErrorSeverities) (obj.GetErrorSeverity());
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetErrorSeverity((int) (value));
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// The host to bind the listening port to.
    /// </summary>
    [Browsable(true)]
    [Description("The host to bind the listening port to.")]
    [Category("DTLSServer")]
    [DefaultValue("")]
    public string Host {
      get {
        try {
          return obj.GetHost();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetHost(value);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Specifies the port number to listen for connections on.
    /// </summary>
    [Browsable(true)]
    [Description("Specifies the port number to listen for connections on.")]
    [Category("DTLSServer")]
    [DefaultValue(80)]
    public int Port {
      get {
        try {
          return obj.GetPort();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetPort(value);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Specifies the lower limit of the listening port range for incoming connections.
    /// </summary>
    [Browsable(true)]
    [Description("Specifies the lower limit of the listening port range for incoming connections.")]
    [Category("DTLSServer")]
    [DefaultValue(0)]
    public int PortRangeFrom {
      get {
        try {
          return obj.GetPortRangeFrom();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetPortRangeFrom(value);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Specifies the upper limit of the listening port range for incoming connections.
    /// </summary>
    [Browsable(true)]
    [Description("Specifies the upper limit of the listening port range for incoming connections.")]
    [Category("DTLSServer")]
    [DefaultValue(0)]
    public int PortRangeTo {
      get {
        try {
          return obj.GetPortRangeTo();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetPortRangeTo(value);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Specifies the web site name to use in the certificate.
    /// </summary>
    [Browsable(true)]
    [Description("Specifies the web site name to use in the certificate.")]
    [Category("DTLSServer")]
    [DefaultValue("SecureBlackbox")]
    public string WebsiteName {
      get {
        try {
          return obj.GetWebsiteName();
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
      set {
        try {
          obj.SetWebsiteName(value);
        }
        catch (SecureBlackboxInternalException ex) {
          throw new SecureBlackboxDtlsserverException(ex);
        }
      }
    }

    /// <summary>
    /// Sets or retrieves a configuration setting.
    /// </summary>
    /// <remarks>
    /// The Config method sets or retrieves DTLS-specific configuration settings.
    /// </remarks>
    public string Config(string configurationString)
    {
      // Lazy licence check used by every public operation. It passes the stored rtk, which may be
      // null, and sets the flag only if Check returns normally, so a failing check is retried on
      // every call.
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered locally and never reaches the core's Config.
      if (configurationString == "NodeID") {
        return NodeInfo.GetNodeId();
      }
      try {
        return obj.Config(configurationString);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Terminates a client connection.
    /// </summary>
    /// <remarks>
    /// Call this method to close a connection that has previously been opened.
    /// </remarks>
    public void DropClient(long connectionId, bool forced)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        // A connection ID that is not valid is reported by the core, and its error is rewrapped
        // here.
        obj.DropClient(connectionId, forced);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// List the connected clients.
    /// </summary>
    /// <remarks>
    /// Returns the ID of connected clients.
    /// </remarks>
    public string ListClients()
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        // The client list comes back as a single string in the core's own format and is not parsed
        // here.
        return obj.ListClients();
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Sets the pinned client for the specified connection.
    /// </summary>
    /// <remarks>
    /// Call this method to specify the pinned client for an active connection.
    /// </remarks>
    public void PinClient(long connectionId)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.PinClient(connectionId);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Sends binary data to a client.
    /// </summary>
    /// <remarks>
    /// This method sends arbitrary binary data to a client. Call it passing in the byte array containing the data to send.
    /// </remarks>
    public void SendData(long connectionID, byte[] buffer)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        // Argument checks on connectionID and buffer, such as null or an unknown ID, are left to
        // the core. Its errors come back as SecureBlackboxDtlsserverException.
        obj.SendData(connectionID, buffer);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Sends binary data to a client.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method sends arbitrary binary data to a client. Call it passing in the byte array containing the data to send.
    /// </para>
    /// <para>
    /// This is an asynchronous version of the method: it starts the sending process and returns immediately.
    /// Use SendDataCompleted event to monitor the sending process.
    /// </para>
    /// </remarks>
    public Task SendDataAsync(long connectionID, byte[] buffer)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      // Only one async call may run at a time per instance; a second call before the first
      // finishes throws here instead of queuing. The check and the set below are separate steps,
      // so two threads calling at once can both get past the check.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "SendDataAsync";
      return Task.Factory.StartNew(() => {
        SecureBlackboxInternalException asyncEx = null;
        try {
          obj.SendData(connectionID, buffer);
        }
        catch (SecureBlackboxInternalException ex) {
          // Only SecureBlackboxInternalException is turned into error fields on the completion
          // event. Any other exception still clears the flag and fires the event with no error,
          // and then faults the returned Task.
          asyncEx = ex;
        } finally {
          // The flag is cleared in the finally block, before the completion event fires, so a
          // SendDataCompleted handler may start the next async call without tripping the busy
          // check.
          asyncMethodName = "";
          if (SendDataCompleted != null) {
            DtlsserverAsyncCompletedEventArgs e = new DtlsserverAsyncCompletedEventArgs();
            // When the send succeeds, the completion event arrives with its error fields left at
            // their defaults. Handlers must use those fields to tell success from failure.
            if (asyncEx != null) {
              e._ErrorCode = asyncEx.GetErrorCode();
              e._Description = asyncEx.GetDescription();
            }
            this.SendDataCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Sends a KeepAlive datagram to a client.
    /// </summary>
    /// <remarks>
    /// This method sends a KeepAlive datagram to a client.
    /// </remarks>
    public bool SendKeepAlive(long connectionId)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        // The result from the core is returned as is. Only core exceptions are wrapped.
        return obj.SendKeepAlive(connectionId);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Sends text data to a client.
    /// </summary>
    /// <remarks>
    /// This method sends text data to a client. Call it passing in the string containing the data to send.
    /// </remarks>
    public void SendText(long connectionId, string text)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.SendText(connectionId, text);
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Sends text data to a client.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method sends text data to a client. Call it passing in a string containing the data to send.
    /// </para>
    /// <para>
    /// This is the asynchronous version of the method: it starts the sending process and returns immediately.
    /// Use SendTextCompleted event to monitor the sending process.
    /// </para>
    /// </remarks>
    public Task SendTextAsync(long connectionId, string text)
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      // This shares the single busy flag with SendDataAsync, StartAsync and StopAsync, so a
      // pending send also blocks a text send, a start or a stop.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "SendTextAsync";
      return Task.Factory.StartNew(() => {
        SecureBlackboxInternalException asyncEx = null;
        try {
          obj.SendText(connectionId, text);
        }
        catch (SecureBlackboxInternalException ex) {
          asyncEx = ex;
        } finally {
          // Cleared before SendTextCompleted fires, as in SendDataAsync, so a handler can chain
          // another async call.
          asyncMethodName = "";
          if (SendTextCompleted != null) {
            DtlsserverAsyncCompletedEventArgs e = new DtlsserverAsyncCompletedEventArgs();
            if (asyncEx != null) {
              e._ErrorCode = asyncEx.GetErrorCode();
              e._Description = asyncEx.GetDescription();
            }
            this.SendTextCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Makes the server listen to a specified port.
    /// </summary>
    /// <remarks>
    /// This method makes the server listen to the port defined by the Port property.
    /// </remarks>
    public void Start()
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        // Start reads the Host, Port and port-range values that are current at the time of the
        // call, so set them before calling it.
        obj.Start();
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Makes the server listen to a specified port.
    /// </summary>
    /// <remarks>
    /// This method makes the server listen to the port defined by the Port property.
    /// </remarks>
    public Task StartAsync()
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      // An async start is refused while any other async method is still pending, including sends.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "StartAsync";
      return Task.Factory.StartNew(() => {
        SecureBlackboxInternalException asyncEx = null;
        try {
          obj.Start();
        }
        catch (SecureBlackboxInternalException ex) {
          asyncEx = ex;
        } finally {
          // Cleared before StartCompleted fires, so a handler may call StopAsync or another async
          // method at once.
          asyncMethodName = "";
          if (StartCompleted != null) {
            DtlsserverAsyncCompletedEventArgs e = new DtlsserverAsyncCompletedEventArgs();
            if (asyncEx != null) {
              e._ErrorCode = asyncEx.GetErrorCode();
              e._Description = asyncEx.GetDescription();
            }
            this.StartCompleted(this, e);
          }
        }
      });
    }

    /// <summary>
    /// Terminates all connections and closes the listening port.
    /// </summary>
    /// <remarks>
    /// This method causes the server to terminate all incoming connections and to stop listening the port.
    /// </remarks>
    public void Stop()
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.Stop();
      }
      catch (SecureBlackboxInternalException ex) {
        throw new SecureBlackboxDtlsserverException(ex);
      }
    }

    /// <summary>
    /// Terminates all connections and closes the listening port.
    /// </summary>
    /// <remarks>
    /// This method causes the server to terminate all incoming connections and to stop listening the port.
    /// </remarks>
    public Task StopAsync()
    {
      if (!rtk_pass) {
        LicenseValidator.Check(861, typeof(Dtlsserver), rtk);
        rtk_pass = true;
      }
      // An async stop is refused while another async call is still pending. The synchronous Stop
      // does not check this flag.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "StopAsync";
      return Task.Factory.StartNew(() => {
        SecureBlackboxInternalException asyncEx = null;
        try {
          obj.Stop();
        }
        catch (SecureBlackboxInternalException ex) {
          asyncEx = ex;
        } finally {
          // Cleared before StopCompleted fires, so a handler may restart the server with
          // StartAsync.
          asyncMethodName = "";
          if (StopCompleted != null) {
            DtlsserverAsyncCompletedEventArgs e = new DtlsserverAsyncCompletedEventArgs();
            if (asyncEx != null) {
              e._ErrorCode = asyncEx.GetErrorCode();
              e._Description = asyncEx.GetDescription();
            }
            this.StopCompleted(this, e);
          }
        }
      });
    }
  }
}
