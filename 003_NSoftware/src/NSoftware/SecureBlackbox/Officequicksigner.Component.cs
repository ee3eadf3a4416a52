/*
 * Wraps an inner signing object as a component, exposing designer-friendly properties, events and
 * methods for signing an Office document. The constructor creates the inner object and seeds its
 * defaults through the same calls the property setters make. It then settles the rtk_pass flag;
 * each public method makes the sbx200c.a(813, ...) call once if that flag is still false.
 * Properties and methods forward to the inner object and rethrow its sbx200n errors as component
 * exceptions. The public Fire methods raise the events and send handler exceptions to OnError and
 * back to the inner object. SignAsync and SignExternalAsync share one busy marker, so only one of
 * them runs at a time.
 */
using System;
using System.ComponentModel;

using System.IO;


using System.Threading.Tasks;

using nsoftware.SecureBlackbox;


namespace nsoftware.SecureBlackbox {
	/// <summary>
  /// The OfficeQuickSigner component allows you to quickly sign Office documents (e.g.docx,xlsx,pptx).
  /// </summary>
  /// <remarks>
  /// The <b>SigningCertificate</b> property determines how the document is signed.  If the signing has to be
  /// done externally, the component raises the <b>OnExternalSign</b> event.  Please refer to that event
  /// for more details.
  /// </remarks>
  public class Officequicksigner : IDisposable, sbx200dr, sbx200p {

    
    private static object GetHttpContextBase() {
      

      return null;
    }

    private static object httpCtx = null;

    private static object GetHttpContext() {
      try {
        // A cached httpCtx wins; any exception from the lookup yields null instead of propagating.
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    

    //Declaration For The Intenal Component.
    private sbx200ds obj;
    /// <summary>
    /// Created per instance in the constructor and handed to the inner object. SyncRoot reads and
    /// replaces the object through the inner side, so assigning SyncRoot does not change this
    /// field.
    /// </summary>
    private object syncObj;
    private static readonly Object licenseManagerLock = new Object();

    //For design time license checking.
    private bool rtk_pass;
    /// <summary>
    /// Key passed to the constructor or RuntimeLicense, or fetched by the RuntimeLicense getter and
    /// cached here; null means none is known. rtk_pass, declared above, records that the
    /// sbx200c.a(813, ...) call has already been made for this instance.
    /// </summary>
    private string rtk;

    /// <summary>
    /// Released and set to null in MyDispose, so a repeated dispose skips it.
    /// </summary>
    private License lob;

    /// <summary>
    /// Runs only through Dispose(true), releasing lob before the inner object.
    /// </summary>
    private void MyDispose() {
      if (this.lob != null) {
        this.lob.Dispose();
        this.lob = null;
      }
      if (this.obj != null) {
        this.obj.Dispose();
      }
    }

    /// <summary>
    /// Busy marker shared by SignAsync and SignExternalAsync: empty while idle, otherwise the name
    /// of the running call, which is quoted in the InvalidOperationException text. Each task clears
    /// it in its finally block.
    /// </summary>
    private string asyncMethodName = "";



    ///<summary>Creates a new instance of the class.</summary>
    public Officequicksigner() : this(null, null) {
    }


   	///<summary>Creates a new instance of the class with Runtime License.</summary>
  	public Officequicksigner(string rtk) : this(null, rtk) {
    }

		/// <summary>Creates a new instance of the class within the given container.</summary>
		public Officequicksigner(System.ComponentModel.IContainer container) : this(container, null) {
    }


   	///<summary>Creates a new instance of the class with containers and Runtime License.</summary>
  	public Officequicksigner(System.ComponentModel.IContainer container, string rtk) {
      // Joins a container only when one is supplied; the parameterless and rtk-only constructors
      // pass null and skip this.
      if (container != null) {
				container.Add(this as System.ComponentModel.IComponent);
      }

      sbx200f.a();

      try {
        this.syncObj = new object();
        // The inner object receives this component and the lock. Every property and method below
        // forwards to it, so it must exist before any member is used.
        this.obj = new sbx200ds(this, this.syncObj);
        // Seeds defaults through the setters' own calls: HashAlgorithm SHA256, InputFile and
        // OutputFile empty, SignatureType 0, SignCoreProperties false, SignDocument true,
        // SignSignatureOrigin false. obj.n is called twice, first through its int overload
        // (SignatureType) and then through its bool overload (SignSignatureOrigin).
        obj.ai("SHA256");
        obj.ay("");
        obj.ah("");
        obj.n(0);
				obj.o(false);
				obj.m(true);
				obj.n(false);
      }
      catch (sbx200n ex) {
      }
      // When sbx200r.d() is true, the flag is set at once and any rtk argument is neither stored
      // nor passed on.
      if (sbx200r.d()) {
        this.rtk_pass = true;
        return;
      }

      // A supplied key is kept for RuntimeLicense and passed to sbx200c.a(813, ...) now. It also
      // sets rtk_pass so later methods skip that call. If neither branch is taken, rtk_pass stays
      // false and the first of Config, Sign or the other methods makes the call with rtk still
      // null.
      if (rtk != null) {
        this.rtk = rtk;
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
        sbx200f.a(rtk);
        return;
      }
    }


    /// <summary>Used to set the Runtime License.</summary>
    [Browsable (false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeQuickSigner")]
    public string RuntimeLicense {
      get {
        // A non-empty cached key is returned without any further calls.
        if (this.rtk != null && this.rtk.Length > 0) {
          return this.rtk;
        }


        // Otherwise asks sbx200c.a for a key and stores the result in the field, so later reads
        // return it directly. Any exception is swallowed and leaves rtk unchanged.
        try {
          int runtime_secret = 0;
          rtk = sbx200c.a(813, typeof(Officequicksigner), ref runtime_secret);
        }
        catch (Exception e) {}

        // Only a non-empty fetched key is forwarded to sbx200f.a.
        if (!String.IsNullOrEmpty(rtk)) {
          sbx200f.a(rtk);
        }


        if (this.rtk != null) {
          return this.rtk;
        }

        // Callers never get null: an absent key reads as an empty string.
        return "";
      }
      set {
        //A value of '-' clears the runtime license.
        if (value == "-") {
          // Clearing sends an empty string to sbx200f.a; the getter never forwards an empty key.
          this.rtk = null;
          sbx200f.a("");
          return;
        }
        //value isn't Nothing. rtk var should be set
        if (value != null && value.Length > 0) {
          // A null or empty value is ignored and leaves the current key in place; only "-" clears
          // it.
          this.rtk = value;
          sbx200f.a(rtk);
        }
      }
    }

    /// <summary>Cleanup any resources being used by this Officequicksigner instance.</summary>
    protected virtual void Dispose(bool disposing) {
      // With disposing false nothing is released.
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>Cleanup any resources being used by this Officequicksigner instance.</summary>
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }


    /// <summary>Allows the programmer to handle underlying SBB component events.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Information about errors during signing.</summary>
    [Description("Information about errors during signing.")]
    public event OnErrorHandler OnError;
    /// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Raised from SignAsync's task after the busy marker is cleared, whether obj.dk succeeded
		/// or failed. It runs inside that task, not in the caller's call.
		/// </summary>
		public event OnSignCompletedHandler SignCompleted;
		/// <summary>
		/// Raised from SignExternalAsync's task in the same way, after obj.dl finishes.
		/// </summary>
		public event OnSignExternalCompletedHandler SignExternalCompleted;

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The constructor handed syncObj to the inner object. Reads and assignments go through the
      // inner object, not the syncObj field.
      get { return obj.ft(); }
      set { obj.h(value); }
    }

		/// <summary>
		/// Public but hidden from IntelliSense, and does nothing without a subscriber. A handler
		/// exception is wrapped as an sbx200n with code -1 and a prefixed message, then reported
		/// through OnError if subscribed. It is then passed to obj.a and not rethrown here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, System.Object sbbObj) {
      if (OnSupercoreIntercept != null) {
        OfficequicksignerSupercoreInterceptEventArgs oe = new OfficequicksignerSupercoreInterceptEventArgs();

        // Charset is read from the inner object each time the event is raised.
        oe.Charset = obj.ar();
        oe._opId = opId;
        oe._id = id;
        oe._obj = sbbObj;

        try {
          OnSupercoreIntercept(this, oe);
        }
        catch (Exception ex) {
          sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

          if (OnError != null) {
            OfficequicksignerErrorEventArgs ee = new OfficequicksignerErrorEventArgs();
            ee._ErrorCode = err.a();
            ee._Description = err.b();
            OnError(this, ee);
          }

          obj.a(err);
        }
      }
    }

		/// <summary>
		/// Unlike the other Fire methods, a handler exception here is not reported through OnError
		/// again, which keeps a throwing error handler from recursing. It only goes to obj.a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        OfficequicksignerErrorEventArgs oe = new OfficequicksignerErrorEventArgs();

        oe.Charset = obj.ar();
        oe._ErrorCode = errorCode;
        oe._Description = description;

        try {
          OnError(this, oe);
        }
        catch (Exception ex) {
          sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);

          obj.a(err);
        }
      }
    }

		/// <summary>
		/// signedData is a one-element out slot: its first item seeds SignedData and receives
		/// whatever the handler leaves there, even if the handler throws. With no subscriber the
		/// slot is not read or written. With a subscriber, an empty array makes the read throw
		/// IndexOutOfRangeException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        OfficequicksignerExternalSignEventArgs oe = new OfficequicksignerExternalSignEventArgs();

        oe.Charset = obj.ar();
        oe._OperationId = operationId;
        oe._HashAlgorithm = hashAlgorithm;
        oe._Pars = pars;
        oe._Data = data;
        oe._SignedData = signedData[0];

        try {
          OnExternalSign(this, oe);
        }
        catch (Exception ex) {
          sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);

          if (OnError != null) {
            OfficequicksignerErrorEventArgs ee = new OfficequicksignerErrorEventArgs();
            ee._ErrorCode = err.a();
            ee._Description = err.b();
            OnError(this, ee);
          }

          obj.a(err);
        }

        // Example: the slot enters as "" and the handler sets SignedData to "abc", so after this
        // line signedData[0] is "abc". A handler that leaves SignedData alone hands back the
        // original value.
        signedData[0] = oe._SignedData;
      }
    }

		/// <summary>
		/// Same pattern as FireSupercoreIntercept: handler exceptions become code -1 errors sent to
		/// OnError and then to obj.a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        OfficequicksignerNotificationEventArgs oe = new OfficequicksignerNotificationEventArgs();

        oe.Charset = obj.ar();
        oe._EventID = eventID;
        oe._EventParam = eventParam;

        try {
          OnNotification(this, oe);
        }
        catch (Exception ex) {
          sbx200n err = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

          if (OnError != null) {
            OfficequicksignerErrorEventArgs ee = new OfficequicksignerErrorEventArgs();
            ee._ErrorCode = err.a();
            ee._Description = err.b();
            OnError(this, ee);
          }

          obj.a(err);
        }
      }
    }
    /// <summary>Provides access to external signing and DC parameters.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          // Each read builds a new wrapper around the inner value, or returns null when the inner
          // side has none. Two reads therefore give distinct ExternalCrypto instances.
          sbx200ab retVal = obj.de();
          return (retVal != null) ? new ExternalCrypto(retVal) : null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

		/// <summary>
		/// Returning false tells the designer never to persist ExternalCrypto.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    /// <summary>The certificate to be used for signing.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The certificate to be used for signing.")]
    public Certificate SigningCertificate {
      get {
        try {
          // Same wrap-or-null pattern as ExternalCrypto; the setter unwraps back to the inner type
          // and passes null through unchanged.
          sbx200w retVal = obj.c1();
          return (retVal != null) ? new Certificate(retVal) : null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
          obj.a(value != null ? value.Unwrap() : null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

		/// <summary>
		/// The designer persists SigningCertificate only when one is set. This check costs a getter
		/// call and a new wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return SigningCertificate != null;
    }

    /// <summary>The signing certificate chain.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The signing certificate chain.")]
    public CertificateList SigningChain {
      get {
        try {
          // Wrapped with false and 0 as the extra constructor arguments. Failures here surface as
          // SecureBlackboxException, not the component-specific type the other properties use.
          sbx200u retVal = obj.c2();
          return (retVal != null) ? new CertificateList(retVal, false, 0) : null;
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // The cast requires GetUnderlyingObject to return an sbx200u. Any other type throws
          // InvalidCastException, which this catch does not handle.
          obj.i(value != null ? (sbx200u) value.GetUnderlyingObject() : null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>Defines the format of the Office document.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DefaultValue(OfficequicksignerDocumentFormats.odfUnknown)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Defines the format of the Office document.")]
    [ReadOnly(true)]
    public OfficequicksignerDocumentFormats DocumentFormat {
      get {
        try {
          // The inner integer is cast straight to the enum, so a value with no named member still
          // comes back as that number.
          return (OfficequicksignerDocumentFormats) obj.d4();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Specifies the hash algorithm to be used.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue("SHA256")]
    [Description("Specifies the hash algorithm to be used.")]
    public string HashAlgorithm {
      get {
        try {
          return obj.c4();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            // The constructor used this same call to seed SHA256.
            obj.ai(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Use this property to pass the input to component in the byte array form.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in the byte array form.")]
    public byte[] InputBytes {
      get {
        try {
          return obj.d2();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
          // The array is cloned before it is handed over, so later changes to the caller's array
          // do not alter the input. null passes through unchanged.
          obj.c(value != null ? (byte[]) value.Clone() : null);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>The file to be signed.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue("")]
    [Description("The file to be signed.")]
    public string InputFile {
      get {
        try {
          return obj.d0();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            obj.ay(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Stream containing the Office document.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Stream containing the Office document.")]
    public System.IO.Stream InputStream {
      get {
        try {
          return obj.d1();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
          // The stream object itself is handed over; the getter returns whatever the inner object
          // holds.
          obj.c(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Use this property to read the output the component object has produced.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          return obj.c0();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Defines where to save the signed document.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue("")]
    [Description("Defines where to save the signed document.")]
    public string OutputFile {
      get {
        try {
          return obj.cy();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            obj.ah(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>The stream where the signed document would be saved.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The stream where the signed document would be saved.")]
    public System.IO.Stream OutputStream {
      get {
        try {
          return obj.cz();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Specifies the type of the signature to be made.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue(OfficequicksignerSignatureTypes.ostDefault)]
    [Description("Specifies the type of the signature to be made.")]
    public OfficequicksignerSignatureTypes SignatureType {
      get {
        try {
          return (OfficequicksignerSignatureTypes) obj.c3();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            // The enum's numeric value goes through the int overload of obj.n; SignSignatureOrigin
            // uses the bool overload of the same name.
            obj.n((int) value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Whether to sign the core properties of the document.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue(false)]
    [Description("Whether to sign the core properties of the document.")]
    public bool SignCoreProperties {
      get {
        try {
          return obj.c7();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            obj.o(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Whether to sign the document itself.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue(true)]
    [Description("Whether to sign the document itself.")]
    public bool SignDocument {
      get {
        try {
          return obj.c5();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            obj.m(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Whether to sign the signature origin.</summary>
    [Category("OfficeQuickSigner")]
		[Browsable(true)]
    [DefaultValue(false)]
    [Description("Whether to sign the signature origin.")]
    public bool SignSignatureOrigin {
      get {
        try {
          return obj.c6();
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
      set {
        try {
            obj.n(value);
        }
        catch (sbx200n ex) {
          throw new SecureBlackboxOfficequicksignerException(ex);
        }
      }
    }

    /// <summary>Sets or retrieves a configuration setting.</summary>
    /// <param name="configurationString">The configuration setting to process.</param>
    public string Config(string configurationString) {
      // Makes the deferred sbx200c.a(813, ...) call on first use when the constructor did not; rtk
      // may be null here. Every public method below starts with this same guard.
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
        // Only the exact, case-sensitive string NodeID is answered locally by sbx200d.a, without
        // reaching the inner object. Every other string goes to obj.ce.
        if (configurationString == "NodeID") {
          return sbx200d.a();
        }
      try {
        return obj.ce(configurationString);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    /// <summary>
    /// Passes the reply string to the inner object and returns its result, converting sbx200n
    /// failures into component exceptions.
    /// </summary>
    public string ExtractAsyncData(string asyncReply) {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
      try {
        return obj.au(asyncReply);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    ///<summary>Signs the input document with the specified signing certificate. The OnExternalSign event may fire if the output needs to be signed externally.</summary>
    ///<remarks>
    /// The Sign method will fire the <b>OnExternalSign</b> event, if the current signing certificate
    /// requires external signing. In the event, <b>HashAlgorithm</b> and <b>Data</b> will contain the
    /// value that need to be signed using the external method.  The application will sign it and return
    /// the signed value back via the <b>SignedData</b> parameter.
    /// </remarks>
    public void Sign() {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
      try {
        // Only sbx200n errors are converted; any other exception passes up unchanged.
        obj.dk();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    /// <summary>
    /// sbx200n failures do not fault the returned task: they are captured and reported through
    /// SignCompleted's ErrorCode and Description, and the task completes normally. Other exceptions
    /// still fault the task after the finally block runs.
    /// </summary>
    public Task SignAsync() {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }

      // Rejects a second call while either async method is in flight, because both share
      // asyncMethodName. Example: with SignExternalAsync still running, this throws "The previous
      // call to 'SignExternalAsync' has not yet completed."
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      else {
        asyncMethodName = "SignAsync";

        return Task.Factory.StartNew(() => {
          sbx200n err = null;

          try {
            obj.dk();
          }
          catch (sbx200n ex) {
            err = ex;
          } finally {
            // Cleared before SignCompleted is raised, so a handler may start the next async call.
            asyncMethodName = "";

            if (SignCompleted != null) {
              OfficequicksignerAsyncCompletedEventArgs e = new OfficequicksignerAsyncCompletedEventArgs();
              
              // On success the error fields keep their default values.
              if (err != null) {
                e._ErrorCode = err.a();
                e._Description = err.b();
              }

              SignCompleted(this, e);
            }
          }
        });
      }
    }

    /// <summary>
    /// Returns the string produced by obj.dm; SignAsyncEnd later passes a reply string to obj.at.
    /// Neither method touches asyncMethodName, so the Task-based methods do not block them.
    /// </summary>
    public string SignAsyncBegin() {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
      try {
        return obj.dm();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    public void SignAsyncEnd(string asyncReply) {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
      try {
        obj.at(asyncReply);
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    ///<summary>Forces the Office quick signer to initiate the external signing.</summary>
    public void SignExternal() {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }
      try {
        // Same guard and error conversion as Sign, but through obj.dl.
        obj.dl();
      }
      catch (sbx200n ex) {
        throw new SecureBlackboxOfficequicksignerException(ex);
      }
    }

    /// <summary>
    /// Mirrors SignAsync, using obj.dl and SignExternalCompleted under the same shared busy marker.
    /// </summary>
    public Task SignExternalAsync() {
      if (!rtk_pass) {
        sbx200c.a(813, typeof(Officequicksigner), rtk);
        this.rtk_pass = true;
      }

      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      else {
        asyncMethodName = "SignExternalAsync";

        return Task.Factory.StartNew(() => {
          sbx200n err = null;

          try {
            obj.dl();
          }
          catch (sbx200n ex) {
            err = ex;
          } finally {
            // Cleared before SignExternalCompleted is raised, as in SignAsync.
            asyncMethodName = "";

            if (SignExternalCompleted != null) {
              OfficequicksignerAsyncCompletedEventArgs e = new OfficequicksignerAsyncCompletedEventArgs();
              
              if (err != null) {
                e._ErrorCode = err.a();
                e._Description = err.b();
              }

              SignExternalCompleted(this, e);
            }
          }
        });
      }
    }
  /// <summary>SupercoreIntercept event handling delegate.</summary>
public delegate void OnSupercoreInterceptHandler(object sender, OfficequicksignerSupercoreInterceptEventArgs e);
/// <summary>Error event handling delegate.</summary>
public delegate void OnErrorHandler(object sender, OfficequicksignerErrorEventArgs e);
/// <summary>ExternalSign event handling delegate.</summary>
public delegate void OnExternalSignHandler(object sender, OfficequicksignerExternalSignEventArgs e);
/// <summary>Notification event handling delegate.</summary>
public delegate void OnNotificationHandler(object sender, OfficequicksignerNotificationEventArgs e);
/// <summary>
/// Completion delegates for the Task-based methods. Their arguments carry the captured error's code
/// and description, or defaults on success.
/// </summary>
public delegate void OnSignCompletedHandler(object sender, OfficequicksignerAsyncCompletedEventArgs e);
public delegate void OnSignExternalCompletedHandler(object sender, OfficequicksignerAsyncCompletedEventArgs e);

  }

  /// <summary>
  /// Adds no members of its own; ComVisible(false) keeps it hidden from COM.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutOfficequicksignerTypeEditor : sbx200a {
  }

}
