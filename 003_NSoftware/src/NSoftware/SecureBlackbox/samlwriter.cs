/*
 * Wraps a SamlwriterCore object that builds SAML messages, publishing its settings as properties
 * and its operations as methods that forward each call to it. Accessors wrap core objects in new
 * public wrappers on read and unwrap them on write. They turn InternalException into
 * SecureBlackboxSamlwriterException, or into SecureBlackboxException for list properties. The core
 * receives this instance as host and calls back through the Fire methods, which raise the public
 * events and pass handler exceptions to the core's HandleException. The constructor must run
 * first, and a runtime key is validated either there or on the first method call, tracked by
 * rtk_pass.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The core is given this instance as host and the syncObj lock in the constructor, and Dispose
/// ends the core's use through MyDispose.
/// </summary>
public class Samlwriter : IDisposable, ISamlwriterHost, IComponentHost { 
  private static readonly object licenseManagerLock = new object();
  
  private static object GetHttpContextBase() { return null; }
  private static object httpCtx = null;
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  public Samlwriter() : this(null, null) { }

  public Samlwriter(string rtk) : this(null, rtk) { }

  public Samlwriter(IContainer container) : this(container, null) { }

  /// <summary>
  /// Construction order matters. If a container is given, the component is added to it, then the
  /// key store is initialized, and only then is the core created and given defaults. The license
  /// branch runs last. An exempt environment marks validation as passed, and a supplied key is
  /// checked at once and stored. With neither, rtk_pass stays false, so the first public method
  /// call performs the check.
  /// </summary>
  public Samlwriter(IContainer container, string rtk) {
if (container != null) {
  container.Add(this as IComponent);
}

    // Runs before the core exists and before any key is written, so the store is set up before the
    // SetKey calls later in this class.
    RuntimeKeyStore.Initialize();
    try {
      // The lock object is created here and handed to the core, and the wrapper keeps its own
      // reference in syncObj.
      syncObj = new object();
      obj = new SamlwriterCore(this, syncObj);
      // Binding starts at integer 0 and Profile at the empty string, so both core settings hold a
      // defined value before any property setter runs.
      obj.SetBinding(0);
      obj.SetProfile("");
    } 
    catch (InternalException ex) {
      
    }

    // An exempt environment skips key handling entirely, including any RuntimeKeyStore update.
    if (LicenseEnvironment.IsExempt()) {
      rtk_pass = true;
      return;
    }
    else if (rtk != null) {
      this.rtk = rtk;
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
      RuntimeKeyStore.SetKey(rtk);
      return;   
    }
	           
	}
  /// <summary>
  /// The core that every property and method forwards to, assigned only in the constructor.
  /// </summary>
  private SamlwriterCore obj;
  /// <summary>
  /// Lock object created in the constructor and passed to the core.
  /// </summary>
  private object syncObj;
  private License lob;
  
  /// <summary>
  /// Releases lob first and clears it, so a second call skips it, then disposes the core. obj is
  /// not cleared, so every call reaches the core's Dispose.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) {
      obj.Dispose();
    }
  }

  /// <summary>
  /// The getter returns the cached key when it is non-empty. Otherwise it asks ComponentLicensing
  /// for a runtime key for this type, caches the result in rtk and publishes a non-empty result to
  /// RuntimeKeyStore. A null result is reported as the empty string, so callers never see null.
  /// </summary>
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [DefaultValue("")]
  public string RuntimeLicense {
    get { 
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
        // len is passed by ref to match GetRuntimeKey's signature, and its value is not read
        // afterwards.
        int len = 0;
        rtk = ComponentLicensing.GetRuntimeKey(788, typeof(Samlwriter), ref len);
      }
      catch (Exception e) {
        
      }

      if (!String.IsNullOrEmpty(rtk)) {
        RuntimeKeyStore.SetKey(rtk);
      }
            
      if (rtk != null) {
        return rtk;
      }
      return "";
    }
    // The setter treats "-" as a request to forget the key: rtk is cleared and the store receives
    // the empty string. A non-empty value replaces both rtk and the store's key, while null or
    // empty input changes nothing. rtk_pass is left as it is, so a check that has already passed
    // is not repeated after a key change.
    set {
      if (value == "-") {
        rtk = null;
        RuntimeKeyStore.SetKey("");
      }
      else if (value != null && value.Length > 0) {
        rtk = value;
        RuntimeKeyStore.SetKey(rtk);
      }
      else {
        return;
      }
    }
  }
  /// <summary>
  /// Key used by the deferred Validate calls in the public methods; it stays null when no key was
  /// supplied or derived.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Set to true only after Validate returns or the environment is exempt. A failed check therefore
  /// leaves it false and is tried again on the next method call, while after success no method
  /// validates again.
  /// </summary>
  private bool rtk_pass = false;
  
  /// <summary>
  /// Standard dispose pattern: only the disposing path releases the core and lob. A subclass
  /// override should call this base version so the core is still released.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      MyDispose();
    }
  }

  /// <summary>
  /// Public disposal entry. SuppressFinalize tells the runtime that this instance needs no
  /// finalization afterwards.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  
  public delegate void OnSupercoreInterceptHandler(object sender, SamlwriterSupercoreInterceptEventArgs e);
  
  /// <summary>
  /// OnError receives errors the core reports through FireError, and also failures thrown by
  /// OnSupercoreIntercept and OnNotification handlers.
  /// </summary>
  [Description("Fires to report an error condition.")]
  public event OnErrorHandler OnError;
  
  public delegate void OnErrorHandler(object sender, SamlwriterErrorEventArgs e);
  
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  
  public delegate void OnNotificationHandler(object sender, SamlwriterNotificationEventArgs e);

  
  
  
  /// <summary>
  /// Both accessors go straight to the core, so the returned lock is whatever the core currently
  /// holds, not necessarily the syncObj field.
  /// </summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    get { return this.obj.GetSyncRoot(); }
    set { this.obj.SetSyncRoot(value); }
  }

  /// <summary>
  /// Called by the core. With no subscribers it returns without building arguments. The args get
  /// the core's charset and the three values through internal fields. A handler exception becomes
  /// an InternalException with code -1 and a message ending in the handler's own message. It is
  /// offered to OnError subscribers first, then given to the core's HandleException, which decides
  /// what follows instead of the exception leaving this method.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    if (OnSupercoreIntercept != null) {
      SamlwriterSupercoreInterceptEventArgs e = new SamlwriterSupercoreInterceptEventArgs();
      e.Charset = obj.GetCharset();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      
      try {
        OnSupercoreIntercept(this, e);
      }
      catch (Exception ex) {
        InternalException err = new InternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          
          // The error args reuse the wrapped exception's code and description, so OnError sees -1
          // and the prefixed message rather than the original exception.
          SamlwriterErrorEventArgs errArgs = new SamlwriterErrorEventArgs();
          errArgs._ErrorCode = err.GetErrorCode();
          errArgs._Description = err.GetDescription();
          OnError(this, errArgs);
        }
        // Runs whether or not OnError had subscribers, so the core sees every handler failure.
        this.obj.HandleException(err);
      }
    }
  }

  /// <summary>
  /// Same flow as the other Fire methods, except that an exception from an OnError handler is not
  /// raised through OnError again, which would call the same handler. It goes straight to the
  /// core's HandleException.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      SamlwriterErrorEventArgs e = new SamlwriterErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      
      try {
        OnError(this, e);
      }
      catch (Exception ex) {
        InternalException err = new InternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        this.obj.HandleException(err);
      }
    }
  }

  /// <summary>
  /// Mirrors FireSupercoreIntercept. The event ID and parameter strings reach handlers unchanged,
  /// and handler failures go to OnError and then to HandleException.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      SamlwriterNotificationEventArgs e = new SamlwriterNotificationEventArgs();
      e.Charset = obj.GetCharset();
      e._EventID = eventID;
      e._EventParam = eventParam;
      
      try {
        OnNotification(this, e);
      }
      catch (Exception ex) {
        InternalException err = new InternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          
          SamlwriterErrorEventArgs errArgs = new SamlwriterErrorEventArgs();
          errArgs._ErrorCode = err.GetErrorCode();
          errArgs._Description = err.GetDescription();
          OnError(this, errArgs);
        }
        this.obj.HandleException(err);
      }
    }
  }

  /* exposed properties */
  
  [Description("Provides access to the Artifact element of the message.")]
  [Category("SAMLWriter")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  
  public SAMLArtifact Artifact {
  // Each read builds a new SAMLArtifact over what the core returns, so two reads give two distinct
  // wrapper objects, and a null from the core stays null.
  get {
    try {
      var retval = obj.GetArtifact();
      return retval != null ? new SAMLArtifact(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  // The setter hands the core the unwrapped inner object; assigning null passes null through to
  // the core.
  set {
    try {
            obj.SetArtifact(value != null ? value.Unwrap() : null);
    
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  /// <summary>
  /// Designer serialization hook. It reads the property through its getter, so a core failure here
  /// surfaces as the same exception a normal read would throw.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeArtifact() { return Artifact != null; }
  
  

  
  
  /// <summary>
  /// List properties follow the same wrap-and-unwrap pattern but report core failures as
  /// SecureBlackboxException. Every list getter in this class builds its wrapper with the arguments
  /// false and 0.
  /// </summary>
  [Description("Contains a list of assertion attributes.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLAttributeList AssertionAttributes {
  get {
    try {
      var retval = obj.GetAssertionAttributes();
      return retval != null ? new SAMLAttributeList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            // The setter casts the list's underlying object to SamlAttributeListImpl. An
            // underlying object of another type raises InvalidCastException, which passes through
            // untranslated because only InternalException is caught.
            obj.SetAssertionAttributes(value != null ? (SamlAttributeListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// Same list pattern over SamlConditionListImpl. AuthnRequestConditions uses the same wrapper
  /// type but reads and writes a different core property.
  /// </summary>
  [Description("Contains a list of assertion conditions.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLAssertionConditionList AssertionConditions {
  get {
    try {
      var retval = obj.GetAssertionConditions();
      return retval != null ? new SAMLAssertionConditionList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAssertionConditions(value != null ? (SamlConditionListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// Read-only object properties like this one have only a getter. Callers reach the element's
  /// fields through the returned wrapper, which is built fresh on each read.
  /// </summary>
  [Description("Contains the properties of AssertionIDRequest element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLAssertionIDRequest AssertionIDRequest {
  get {
    try {
      var retval = obj.GetAssertionIDRequest();
      return retval != null ? new SAMLAssertionIDRequest(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  /// <summary>
  /// Returning false keeps designers from persisting this value, matching its ReadOnly and Hidden
  /// attributes.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAssertionIDRequest() { return false; }
  
  
  

  
  
  /// <summary>
  /// Read-only; each read asks the core again, with no caching in this wrapper.
  /// </summary>
  [Description("Contains assertion information.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLAssertionInfo AssertionInfo {
  get {
    try {
      var retval = obj.GetAssertionInfo();
      return retval != null ? new SAMLAssertionInfo(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAssertionInfo() { return false; }
  
  
  

  
  
  /// <summary>
  /// List over SamlStatementListImpl; assigning null passes null to the core.
  /// </summary>
  [Description("Contains assertion statements.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLAssertionStatementList AssertionStatements {
  get {
    try {
      var retval = obj.GetAssertionStatements();
      return retval != null ? new SAMLAssertionStatementList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAssertionStatements(value != null ? (SamlStatementListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// Uses the same SAMLSubjectConfirmationList type as SubjectConfirmations, but is backed by
  /// separate core getters and setters.
  /// </summary>
  [Description("Provides access to assertion SubjectConfirmations list.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLSubjectConfirmationList AssertionSubjectConfirmations {
  get {
    try {
      var retval = obj.GetAssertionSubjectConfirmations();
      return retval != null ? new SAMLSubjectConfirmationList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAssertionSubjectConfirmations(value != null ? (SamlSubjectConfirmationListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// Shares the SAMLAttributeList type with AssertionAttributes; the two are backed by different
  /// core properties.
  /// </summary>
  [Description("Contains a list of attribute query attributes.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLAttributeList AttrQueryAttributes {
  get {
    try {
      var retval = obj.GetAttrQueryAttributes();
      return retval != null ? new SAMLAttributeList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAttrQueryAttributes(value != null ? (SamlAttributeListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  [Description("Provides access to the AuthnQuery SAML element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLAuthnQuery AuthnQuery {
  get {
    try {
      var retval = obj.GetAuthnQuery();
      return retval != null ? new SAMLAuthnQuery(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthnQuery() { return false; }
  
  
  

  
  
  [Description("Publishes the properties of AuthnRequest element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLAuthnRequest AuthnRequest {
  get {
    try {
      var retval = obj.GetAuthnRequest();
      return retval != null ? new SAMLAuthnRequest(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthnRequest() { return false; }
  
  
  

  
  
  [Description("Contains a list of AuthnRequest conditions.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLAssertionConditionList AuthnRequestConditions {
  get {
    try {
      var retval = obj.GetAuthnRequestConditions();
      return retval != null ? new SAMLAssertionConditionList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAuthnRequestConditions(value != null ? (SamlConditionListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// The setter requires the list's underlying object to be a SamlIdpEntryListImpl; any other type
  /// fails the cast.
  /// </summary>
  [Description("Provides access to the list of scoping IDP eleements.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLIDPEntryList AuthnRequestScopingIDPList {
  get {
    try {
      var retval = obj.GetAuthnRequestScopingIDPList();
      return retval != null ? new SAMLIDPEntryList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetAuthnRequestScopingIDPList(value != null ? (SamlIdpEntryListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  [Description("Provides access to AuthzDecisionQuery element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLAuthzDecisionQuery AuthzDecisionQuery {
  get {
    try {
      var retval = obj.GetAuthzDecisionQuery();
      return retval != null ? new SAMLAuthzDecisionQuery(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAuthzDecisionQuery() { return false; }
  
  
  

  
  
  /// <summary>
  /// Certificate properties share the Artifact pattern: a new Certificate wrapper on each read,
  /// Unwrap on write, and null passed through in both directions.
  /// </summary>
  [Description("Sets the encryption certificate.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public Certificate EncryptionCertificate {
  get {
    try {
      var retval = obj.GetEncryptionCertificate();
      return retval != null ? new Certificate(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  set {
    try {
            obj.SetEncryptionCertificate(value != null ? value.Unwrap() : null);
    
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  /// <summary>
  /// Designers persist the value only when the core currently returns a certificate; the check
  /// itself calls the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeEncryptionCertificate() { return EncryptionCertificate != null; }
  
  /// <summary>
  /// Like every public method here, it first runs the deferred key check when rtk_pass is still
  /// false, validating the current rtk, which may be null, and recording success. Only then does it
  /// forward to the core, so a failing check stops the call before the core is touched.
  /// </summary>
  public void ClearAssertion()
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.ClearAssertion();
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  

  
  
  [Description("Contains the properties of SAML LogoutRequest element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLLogoutRequest LogoutRequest {
  get {
    try {
      var retval = obj.GetLogoutRequest();
      return retval != null ? new SAMLLogoutRequest(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeLogoutRequest() { return false; }
  
  
  

  
  
  [Description("Provides access to ManageNameIDRequest element.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLManageNameIDRequest ManageNameIDRequest {
  get {
    try {
      var retval = obj.GetManageNameIDRequest();
      return retval != null ? new SAMLManageNameIDRequest(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeManageNameIDRequest() { return false; }
  
  
  

  
  
  [Description("Publishes the properties of NameIDMappingRequest entity.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLNameIDMappingRequest NameIDMappingRequest {
  get {
    try {
      var retval = obj.GetNameIDMappingRequest();
      return retval != null ? new SAMLNameIDMappingRequest(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeNameIDMappingRequest() { return false; }
  
  
  

  
  
  /// <summary>
  /// Read-only wrapper. Its ShouldSerialize companion returns false, as it does for every read-only
  /// object property in this class.
  /// </summary>
  [Description("Exposes the POST binding properties.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLPOSTBinding POSTBinding {
  get {
    try {
      var retval = obj.GetPOSTBinding();
      return retval != null ? new SAMLPOSTBinding(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializePOSTBinding() { return false; }
  
  
  

  
  
  [Description("Publishes the redirect binding settings.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLRedirectBinding RedirectBinding {
  get {
    try {
      var retval = obj.GetRedirectBinding();
      return retval != null ? new SAMLRedirectBinding(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRedirectBinding() { return false; }
  
  
  

  
  
  /// <summary>
  /// Same certificate pattern as EncryptionCertificate, with its own core getter and setter.
  /// </summary>
  [Description("Contains a certificate to sign the redirect binding.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public Certificate RedirectBindingCertificate {
  get {
    try {
      var retval = obj.GetRedirectBindingCertificate();
      return retval != null ? new Certificate(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  set {
    try {
            obj.SetRedirectBindingCertificate(value != null ? value.Unwrap() : null);
    
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRedirectBindingCertificate() { return RedirectBindingCertificate != null; }
  
  
  

  
  
  [Description("Provides access to the SAML response object properties.")]
  [Category("SAMLWriter")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public SAMLResponse Response {
  get {
    try {
      var retval = obj.GetResponse();
      return retval != null ? new SAMLResponse(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeResponse() { return false; }
  
  
  

  
  
  [Description("The certificate to be used for signing.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  
  public Certificate SigningCertificate {
  get {
    try {
      var retval = obj.GetSigningCertificate();
      return retval != null ? new Certificate(retval) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  set {
    try {
            obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
    
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }
  }
  }
  
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }
  
  
  

  
  
  /// <summary>
  /// List property over CertificateListImpl. Failures are reported as SecureBlackboxException
  /// rather than as the SAML-writer-specific exception.
  /// </summary>
  [Description("The signing certificate chain.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public CertificateList SigningChain {
  get {
    try {
      var retval = obj.GetSigningChain();
      return retval != null ? new CertificateList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetSigningChain(value != null ? (CertificateListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  [Description("Provides access to the list of subject confirmation elements.")]
  [Category("SAMLWriter")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  
  public SAMLSubjectConfirmationList SubjectConfirmations {
  get {
    try {
      var retval = obj.GetSubjectConfirmations();
      return retval != null ? new SAMLSubjectConfirmationList(retval, false, 0) : null;
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  set {
    try {
            obj.SetSubjectConfirmations(value != null ? (SamlSubjectConfirmationListImpl)value.GetUnderlyingObject() : null);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxException(ex);
    }
  }
  }
  
  
  

  
  
  /// <summary>
  /// Scalar properties forward straight to the core with no caching in this wrapper. The
  /// DefaultValue attribute only informs designers and does not set the core's value.
  /// </summary>
  [Description("Controls the inclusion of an XML header in the message.")]
  [Category("SAMLWriter")]
  [DefaultValue(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public bool AddXMLHeader {
    get {
			try {
        return obj.GetAddXMLHeader();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetAddXMLHeader(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Contains the artifact resolve query.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string ArtifactResolveQuery {
    get {
			try {
        return obj.GetArtifactResolveQuery();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetArtifactResolveQuery(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// Read-only count taken from the core on each read. The index-taking methods below pass their
  /// indexes through unchecked, so any range rule is left to the core.
  /// </summary>
  [Description("Returns the number of assertions in the message.")]
  [Category("SAMLWriter")]
  [DefaultValue(0)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [Browsable(false)]

  
  public int AssertionCount {
    get {
			try {
        return obj.GetAssertionCount();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    
  }
  
  
  [Description("Specifies the assertion issuer.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string AssertionIssuer {
    get {
			try {
        return obj.GetAssertionIssuer();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetAssertionIssuer(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Specifies the assertion subject ID.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string AssertionSubjectID {
    get {
			try {
        return obj.GetAssertionSubjectID();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetAssertionSubjectID(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// The core stores the binding as an int. The getter casts it to SamlwriterBindings without
  /// checking that the enum defines the value, and the setter sends the enum's integer value. The
  /// constructor sets it to 0.
  /// </summary>
  [Description("Specifies the type of the binding to use.")]
  [Category("SAMLWriter")]
  [DefaultValue(SamlwriterBindings.csbtNone)]
  [Browsable(true)]

  
  public SamlwriterBindings Binding {
    get {
			try {
        return (SamlwriterBindings) (obj.GetBinding());
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetBinding((int) value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Contains the Consent parameter of the request.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string Consent {
    get {
			try {
        return obj.GetConsent();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetConsent(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Contains the Destination parameter of the SAML object.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string Destination {
    get {
			try {
        return obj.GetDestination();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetDestination(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("The ID of the request.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string ID {
    get {
			try {
        return obj.GetID();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetID(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Contains the InResponseTo property of the SAML request.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string InResponseTo {
    get {
			try {
        return obj.GetInResponseTo();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetInResponseTo(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// Kept as a string in both directions; this wrapper does no parsing or formatting of the
  /// timestamp.
  /// </summary>
  [Description("Contains request issuance timestamp.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string IssueInstant {
    get {
			try {
        return obj.GetIssueInstant();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetIssueInstant(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Sets the issuer of the message.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string Issuer {
    get {
			try {
        return obj.GetIssuer();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetIssuer(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// Read-only enum cast from the core's integer. This class never assigns it, while CreateNew
  /// passes an output type to the core as a plain int.
  /// </summary>
  [Description("Returns the SAML type of message being created.")]
  [Category("SAMLWriter")]
  [DefaultValue(SamlwriterOutputTypes.cstyNone)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  [Browsable(false)]

  
  public SamlwriterOutputTypes OutputType {
    get {
			try {
        return (SamlwriterOutputTypes) (obj.GetOutputType());
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    
  }
  
  
  /// <summary>
  /// Browsable like Binding. The constructor sets it to the empty string on the core before any
  /// caller can change it.
  /// </summary>
  [Description("Specifies a pre-defined profile to apply when creating the signature.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [Browsable(true)]

  
  public string Profile {
    get {
			try {
        return obj.GetProfile();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetProfile(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// Forwarded as a bool. SigningCertificate, SigningChain and Profile are separate settings held
  /// by the core.
  /// </summary>
  [Description("Specifies whether the created SAML message should be signed.")]
  [Category("SAMLWriter")]
  [DefaultValue(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public bool Sign {
    get {
			try {
        return obj.GetSign();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetSign(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  [Description("Sets the subject of the message.")]
  [Category("SAMLWriter")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string SubjectID {
    get {
			try {
        return obj.GetSubjectID();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetSubjectID(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  
  /// <summary>
  /// DesignerValue reports "2.0" to designers, but the starting value is whatever the core returns,
  /// since the constructor does not set it.
  /// </summary>
  [Description("Specifies the protocol version of the SAML message.")]
  [Category("SAMLWriter")]
  [DefaultValue("2.0")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]

  
  public string Version {
    get {
			try {
        return obj.GetVersion();
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
 }
    set {
			try {
              obj.SetVersion(value);
      }
      catch (InternalException ex) {
        throw new SecureBlackboxSamlwriterException(ex);
      }
    }
  }
  
  

  

  /// <summary>
  /// Returns the core's int result unchanged; assertionIndex is passed through without a range
  /// check here.
  /// </summary>
  public int AddAdviceAssertion(int assertionIndex)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.AddAdviceAssertion(assertionIndex);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Forwards to the core and returns its int result as is.
  /// </summary>
  public int AddAssertion()
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.AddAssertion();
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// The comparison is done entirely by the core; both IDs go through unchanged, including null.
  /// </summary>
  public bool CompareIDs(string ID1, string ID2)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.CompareIDs(ID1, ID2);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// After the key check, the exact, case-sensitive string "NodeID" is answered locally from
  /// NodeIdentity without calling the core. Every other string, including a differently cased
  /// "nodeid", goes to the core's Config.
  /// </summary>
  public string Config(string configurationString)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    if(configurationString == "NodeID") {
      return NodeIdentity.Get();
    }
    try {
      return obj.Config(configurationString);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Takes the output type as a plain int rather than as SamlwriterOutputTypes, so any integer
  /// reaches the core unchecked.
  /// </summary>
  public void CreateNew(int outputType)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.CreateNew(outputType);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Both the ID and the property name are passed to the core as given, and its string result is
  /// returned unchanged.
  /// </summary>
  public string GetIDProp(string ID, string propName)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.GetIDProp(ID, propName);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Forwards the index as given; any range check belongs to the core.
  /// </summary>
  public void RemoveAdvice(int assertionIndex)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.RemoveAdvice(assertionIndex);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Both indexes are forwarded unchanged, so checking adviceAssertionIndex against the chosen
  /// assertion is left to the core.
  /// </summary>
  public void RemoveAdviceAssertion(int assertionIndex, int adviceAssertionIndex)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.RemoveAdviceAssertion(assertionIndex, adviceAssertionIndex);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Takes no arguments; after the key check the core alone empties its assertion collection.
  /// </summary>
  public void RemoveAllAssertions()
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.RemoveAllAssertions();
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  public void RemoveAssertion(int assertionIndex)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.RemoveAssertion(assertionIndex);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// Save, SaveBytes, SaveFile and SaveStream each run the key check and then a different core
  /// output call. This wrapper adds nothing else, so the core determines what is written.
  /// </summary>
  public string Save()
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.Save();
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  public byte[] SaveBytes()
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      return obj.SaveBytes();
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// fileName is passed to the core unchanged; this method does no path checking.
  /// </summary>
  public void SaveFile(string fileName)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.SaveFile(fileName);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

  
  
  /// <summary>
  /// The stream is passed as given; this method neither opens nor closes it.
  /// </summary>
  public void SaveStream(Stream outStream)
  {
    if(!rtk_pass) {
      ComponentLicensing.Validate(788, typeof(Samlwriter), rtk);
      rtk_pass = true;
    }
    try {
      obj.SaveStream(outStream);
    }
    catch (InternalException ex) {
      throw new SecureBlackboxSamlwriterException(ex);
    }

  }

}
}
