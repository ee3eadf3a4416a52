/*
 * Wraps one sbx200dw instance, held in obj, behind a disposable component API whose own doc
 * comments describe verifying signatures in Office documents. Nearly every property and method
 * forwards to obj and turns sbx200n into a SecureBlackbox exception type. The usual order is to
 * set input and options, call Verify or an Add* method, then read result properties, which come
 * back from obj on each read. The public Fire* methods copy their arguments into event-args
 * objects and raise the matching event, and some write the handler's values back through
 * one-element arrays. Each *Async method makes the same obj call on a Task, allows one such call
 * at a time through asyncMethodName, and reports through a *Completed event.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;

namespace nsoftware.SecureBlackbox
{
  #region OfficeverifierAPI

  /// <summary>
  /// The OfficeVerifier type.
  /// </summary>
  #pragma warning disable CS0067
  public class Officeverifier: IDisposable, sbx200dv, sbx200p
  {
    #region Private Fields

    /// <summary>
    /// Every property, method and Fire* call goes through this instance. The constructor builds it
    /// with this and syncObj, so obj holds a reference back to this wrapper. If the sbx200dw
    /// constructor throws sbx200n, the constructor swallows it and obj stays null, so later member
    /// access throws NullReferenceException rather than a SecureBlackbox exception.
    /// </summary>
    private sbx200dw obj;
    /// <summary>
    /// Created once for each instance and handed to the sbx200dw constructor. SyncRoot reads and
    /// sets its value through obj, not through this field, which is never reassigned after
    /// construction.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Holds the key string from the constructor argument or from the RuntimeLicense setter, or the
    /// one the RuntimeLicense getter looked up. It is null until one of those sets it. While
    /// rtk_pass is false, it is the value the public methods pass to sbx200c.a(812, ...).
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, Verify, Config and the Add* methods skip their sbx200c.a call. The constructor
    /// sets it when sbx200r.d() is true or a non-null key is given; otherwise the first public
    /// method call whose sbx200c.a returns sets it. Setting RuntimeLicense later never clears it,
    /// so a key set afterwards does not go through that call.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// MyDispose disposes this License when it is present and then sets the field to null, so a
    /// repeated dispose skips it.
    /// </summary>
    private License lob;
    /// <summary>
    /// Name of the *Async method whose Task is still running, or "" when none is. Each *Async
    /// method throws InvalidOperationException while it is non-empty. The task resets it in its
    /// finally block before raising the completion event, so a completion handler can start the
    /// next async call.
    /// </summary>
    private string asyncMethodName = "";

    #endregion Private Fields

    #region Public Fields

    /// <summary>
    /// Returns null in every case; GetHttpContext reaches it only when httpCtx is null.
    /// </summary>
    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Prefers the static httpCtx and falls back to GetHttpContextBase, and any exception on the
    /// way becomes null. While httpCtx keeps its initial null value, the result is null.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }
		#endregion Public Fields

		#region Constructors and destructors

		/// <summary>
		/// Creates an instance of the Officeverifier class.
		/// </summary>
		public Officeverifier()
      : this((IContainer)null, (string)null)
		{
		}

		/// <summary>
		/// Creates an instance of the Officeverifier class.
		/// </summary>
		public Officeverifier(string rtk)
			: this((IContainer)null, rtk)
		{
		}

		/// <summary>
		/// Creates an instance of the Officeverifier class.
		/// </summary>
		public Officeverifier(IContainer container)
			: this(container, (string)null)
		{
		}

		/// <summary>
		/// Creates an instance of the Officeverifier class.
		/// </summary>
		public Officeverifier(IContainer container, string rtk)
		{
			// All four constructors chain here, so the parameterless one arrives with a null
			// container and a null key. The container, when given, receives this instance before
			// obj is created.
			if (container != null)
			{
				container.Add(this as IComponent);
      }
			// Called outside the try block, so an exception from it leaves the constructor instead
			// of being swallowed by the sbx200n catch below.
			sbx200f.a();
			try
			{
				// syncObj has to exist before obj because the sbx200dw constructor receives it
				// together with this.
				syncObj = new object();
        obj = new sbx200dw(this, syncObj);
				// These eight calls write, through the same overload each matching setter uses,
				// the values the property attributes declare as defaults. They map as: e(false) to
				// IgnoreChainValidationErrors, ay("") to InputFile, c(false) to OfflineMode, d("")
				// to OutputFile, i("") to Profile, c(1) to RevocationCheck's int overload, a(-1)
				// to SignatureIndex, and e("") to ValidationMoment. The literal's type picks the
				// overload, so writing c(0) instead of c(false) would reach RevocationCheck's int
				// overload instead of OfflineMode's.
				obj.e(false);
				obj.ay("");
				obj.c(false);
				obj.d("");
				obj.i("");
				obj.c(1);
				obj.a(-1);
				// If any call above throws sbx200n, the calls after it are skipped and
				// construction goes on with obj only partly set.
				obj.e("");
			}
			catch (sbx200n)
			{
			}
			// When sbx200r.d() is true, the check counts as done and an rtk argument is not
			// stored. When it is false and rtk is null, rtk_pass stays false, and the first call
			// to Verify, Config or an Add* method runs sbx200c.a instead.
			if (sbx200r.d())
			{
				rtk_pass = true;
				return;
      }
      else if (rtk != null)
			{
				// An empty string counts as a supplied key here, while the RuntimeLicense setter
				// ignores one. If sbx200c.a throws, the exception leaves the constructor after obj
				// was created and with rtk_pass still false.
				this.rtk = rtk;
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				// The key reaches sbx200f.a only after sbx200c.a has returned, the same order the
				// RuntimeLicense getter uses after its lookup.
				sbx200f.a(rtk);
				return;
      }
    }

		#endregion Constructors and destructors

		#region Private methods

		/// <summary>
		/// Releases lob before obj and clears lob, so a second call does not dispose lob twice. obj
		/// is disposed, but the field keeps referencing it.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
			{
				obj.Dispose();
			}
		}
		#endregion Private methods

		#region Public properties

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeVerifier")]
    public string RuntimeLicense
    {
      // Returns the cached rtk when it is non-empty. Otherwise rtk is assigned from sbx200c.a(812,
      // typeof(Officeverifier), ref is_static), and any exception there leaves rtk as it was. A
      // non-empty result goes to sbx200f.a, and null comes back as "". Example: with rtk null and
      // a lookup returning "K", the first get calls sbx200f.a("K") and returns "K", and later gets
      // return the cache with no lookup. If the lookup throws, "" is returned and the lookup runs
      // again on the next get.
      get
      {
        if (rtk != null && rtk.Length > 0)
        {
          return rtk;
        }
        try
        {
          // is_static only serves as the ref argument; its value after the call is not read.
          int is_static = 0;
          rtk = sbx200c.a(812, typeof(Officeverifier), ref is_static);
        }
        catch (Exception)
        {
        }
        // Only a non-empty result is forwarded, so an empty lookup result neither calls sbx200f.a
        // nor stops the lookup from running again on the next get.
        if (!string.IsNullOrEmpty(rtk))
        {
          sbx200f.a(rtk);
        }
        if (rtk != null)
        {
          return rtk;
        }
        return "";
      }

      // "-" clears the cached key and passes "" to sbx200f.a. Null and "" are ignored and leave
      // the current key in place. Any other value replaces rtk and goes to sbx200f.a. The setter
      // never changes rtk_pass.
      set
      {
        if (value == "-")
        {
          rtk = null;
          sbx200f.a("");
          return;
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					sbx200f.a(rtk);
				}
      }
    }

		#endregion Public properties

		#region Public methods
		/// <summary>
		/// Runs MyDispose only when called with true. The class declares no finalizer, so the false
		/// path does nothing here; subclasses can override this method and call the base.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyDispose();
			}
		}

		/// <summary>
		/// Releases any unmanaged resources associated with the OfficeVerifier.
		/// </summary>
		public void Dispose()
		{
			// Goes through the virtual Dispose(bool) so that overrides take part in explicit
			// disposal.
			Dispose(true);
			#pragma warning disable
			// Stops the runtime from running a finalizer for this object, including one a subclass
			// might declare, because cleanup has already run.
			GC.SuppressFinalize(this);
			#pragma warning restore
    }
    #endregion Public methods

    #region Events

    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Reports the completion of a certificate chain validation.</summary>
    [Description("Reports the completion of a certificate chain validation.")]
    public event OnChainValidatedHandler OnChainValidated;
    /// <summary>Information about errors during the signature validation.</summary>
    [Description("Information about errors during the signature validation.")]
    public event OnErrorHandler OnError;
    /// <summary>This event notifies the application about an underlying control flow event.</summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    /// <summary>This event is fired when a certificate should be retrieved.</summary>
    [Description("This event is fired when a certificate should be retrieved.")]
    public event OnRetrieveCertificateHandler OnRetrieveCertificate;
    /// <summary>This event is fired when a CRL should be retrieved.</summary>
    [Description("This event is fired when a CRL should be retrieved.")]
    public event OnRetrieveCRLHandler OnRetrieveCRL;
    /// <summary>This event is fired when a OCSP Response should be retrieved.</summary>
    [Description("This event is fired when a OCSP Response should be retrieved.")]
    public event OnRetrieveOCSPResponseHandler OnRetrieveOCSPResponse;
    /// <summary>Signifies the start of signature validation.</summary>
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    /// <summary>Marks the completion of the signature validation routine.</summary>
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;
    /// <summary>This event is fired when a certificate should be stored along with a signature.</summary>
    [Description("This event is fired when a certificate should be stored along with a signature.")]
    public event OnStoreCertificateHandler OnStoreCertificate;
    /// <summary>This event is fired when a CRL should be stored along with a signature.</summary>
    [Description("This event is fired when a CRL should be stored along with a signature.")]
    public event OnStoreCRLHandler OnStoreCRL;
    /// <summary>This event is fired when a OCSP Response should be stored along with a signature.</summary>
    [Description("This event is fired when a OCSP Response should be stored along with a signature.")]
    public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;
    /// <summary>Signifies the start of a timestamp validation routine.</summary>
    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;
    /// <summary>Reports the completion of the timestamp validation routine.</summary>
    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;
    /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;
    /// <summary>
    /// These five completion events carry no description attributes. Each is raised by the matching
    /// *Async method inside its task's finally block, so handlers run on the thread the Task
    /// executes on, not necessarily the caller's.
    /// </summary>
    public event OnAddTimestampCompletedHandler AddTimestampCompleted;
    public event OnAddTimestampValidationDataCompletedHandler AddTimestampValidationDataCompleted;
    public event OnAddValidationDataRefsCompletedHandler AddValidationDataRefsCompleted;
    public event OnAddValidationDataValuesCompletedHandler AddValidationDataValuesCompleted;
    /// <summary>
    /// VerifyAsync raises this after obj.cq returns or throws sbx200n; the args carry error fields
    /// only in the second case.
    /// </summary>
    public event OnVerifyCompletedHandler VerifyCompleted;

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // Both directions go through obj: the getter returns obj.ft(), and the setter calls h on obj
      // viewed as sbx200t, so the syncObj field is not read here.
      get { return obj.ft(); }
      set { ((sbx200t)obj).h(value); }
    }
    
    /// <summary>
    /// Every Fire* method follows this shape. With no subscribers, nothing happens and no args
    /// object is built. Otherwise Charset comes from obj.ar(), the arguments are copied into the
    /// args fields, and the handler is called with this as sender. A handler exception is wrapped
    /// in an sbx200n with code -1 and a message naming the event, then reported to OnError with the
    /// values of error.a() and error.b() as code and description, and then passed to obj.a. If the
    /// OnError handler throws as well, that exception leaves the method and obj.a is skipped.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
      if (OnSupercoreIntercept != null)
      {
        OfficeverifierSupercoreInterceptEventArgs e = new OfficeverifierSupercoreInterceptEventArgs();
        e.Charset = obj.ar();
        e._opId = opId;
        e._id = id;
        // The sbbObj reference is stored in the args as given, so the handler works on the same
        // object instance.
        e._obj = sbbObj;
        try
        {
          OnSupercoreIntercept((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// Passes subjectRDN and the two integer results straight through. Nothing is copied back after
    /// the handler, so the caller sees no change from it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails)
    {
      if (OnChainValidated != null)
      {
        OfficeverifierChainValidatedEventArgs e = new OfficeverifierChainValidatedEventArgs();
        e.Charset = obj.ar();
        e._SubjectRDN = subjectRDN;
        e._ValidationResult = validationResult;
        e._ValidationDetails = validationDetails;
        try
        {
          OnChainValidated((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// Unlike the other Fire* methods, an exception from the OnError handler is not reported to
    /// OnError again, which would call the same failing handler a second time. It is only wrapped
    /// and passed to obj.a.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        OfficeverifierErrorEventArgs e = new OfficeverifierErrorEventArgs();
        e.Charset = obj.ar();
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
          OnError((object)this, e);
        }
        catch (Exception ex)
        {
          // The message prefix names the Error event, so the wrapped description tells which
          // handler failed.
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// eventID and eventParam are forwarded as given, and nothing is copied back after the handler
    /// returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      if (OnNotification != null)
      {
        OfficeverifierNotificationEventArgs e = new OfficeverifierNotificationEventArgs();
        e.Charset = obj.ar();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try
        {
          OnNotification((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// Only the URI goes into the args, and nothing is copied back to this method's caller after
    /// the handler returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveCertificate(string URI)
    {
      if (OnRetrieveCertificate != null)
      {
        OfficeverifierRetrieveCertificateEventArgs e = new OfficeverifierRetrieveCertificateEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try
        {
          OnRetrieveCertificate((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCertificate event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// Same handling as FireRetrieveCertificate: the URI goes in, and there is no write-back after
    /// the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveCRL(string URI)
    {
      if (OnRetrieveCRL != null)
      {
        OfficeverifierRetrieveCRLEventArgs e = new OfficeverifierRetrieveCRLEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try
        {
          OnRetrieveCRL((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveCRL event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// Same handling as FireRetrieveCertificate, for an OCSP response URI; nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRetrieveOCSPResponse(string URI)
    {
      if (OnRetrieveOCSPResponse != null)
      {
        OfficeverifierRetrieveOCSPResponseEventArgs e = new OfficeverifierRetrieveOCSPResponseEventArgs();
        e.Charset = obj.ar();
        e._URI = URI;
        try
        {
          OnRetrieveOCSPResponse((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the RetrieveOCSPResponse event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// validateSignature and validateChain are one-element in/out arrays. Element 0 seeds the args
    /// before the handler runs and receives the args' values afterwards, also when the handler
    /// threw and was reported. Example: validateSignature[0] is true and the handler changes the
    /// args' value to false, so false is left in the array. With no subscribers the arrays are
    /// untouched. An empty array throws IndexOutOfRangeException before any handler runs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
    {
      if (OnSignatureFound != null)
      {
        OfficeverifierSignatureFoundEventArgs e = new OfficeverifierSignatureFoundEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateSignature = validateSignature[0];
        e._ValidateChain = validateChain[0];
        try
        {
          OnSignatureFound((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        // The write-back sits after the try/catch, so values the handler set before it threw are
        // still returned. It is skipped only when the OnError handler throws.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }

    /// <summary>
    /// There is no write-back: validationResult and the certificate identifiers are only reported
    /// to the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
    {
      if (OnSignatureValidated != null)
      {
        OfficeverifierSignatureValidatedEventArgs e = new OfficeverifierSignatureValidatedEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._ValidationResult = validationResult;
        try
        {
          OnSignatureValidated((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// URI is a one-element in/out array. URI[0] seeds the args, and the args' URI value replaces
    /// it after the handler, so the caller reads whatever the args hold at that point. A null entry
    /// passes through as null. The cert array itself is stored in the args, not a copy of it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreCertificate(byte[] cert, string[] URI)
    {
      if (OnStoreCertificate != null)
      {
        OfficeverifierStoreCertificateEventArgs e = new OfficeverifierStoreCertificateEventArgs();
        e.Charset = obj.ar();
        e._Cert = cert;
        e._URI = URI[0];
        try
        {
          OnStoreCertificate((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        // Runs after the catch, so the args' value is copied back even when the handler threw and
        // was reported.
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// Same in/out handling of URI[0] as FireStoreCertificate. The CRL array reference is stored in
    /// the args unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreCRL(byte[] CRL, string[] URI)
    {
      if (OnStoreCRL != null)
      {
        OfficeverifierStoreCRLEventArgs e = new OfficeverifierStoreCRLEventArgs();
        e.Charset = obj.ar();
        e._CRL = CRL;
        e._URI = URI[0];
        try
        {
          OnStoreCRL((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// Same in/out handling of URI[0] as FireStoreCertificate, here with the OCSP response bytes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI)
    {
      if (OnStoreOCSPResponse != null)
      {
        OfficeverifierStoreOCSPResponseEventArgs e = new OfficeverifierStoreOCSPResponseEventArgs();
        e.Charset = obj.ar();
        e._OCSPResponse = OCSPResponse;
        e._URI = URI[0];
        try
        {
          OnStoreOCSPResponse((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        URI[0] = e._URI;
      }
    }

    /// <summary>
    /// Mirrors FireSignatureFound, with validateTimestamp in place of validateSignature. Both
    /// one-element arrays seed the args and receive the args' values after the handler, also after
    /// a reported handler exception.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
    {
      if (OnTimestampFound != null)
      {
        OfficeverifierTimestampFoundEventArgs e = new OfficeverifierTimestampFoundEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._CertFound = certFound;
        e._ValidateTimestamp = validateTimestamp[0];
        e._ValidateChain = validateChain[0];
        try
        {
          OnTimestampFound((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        validateTimestamp[0] = e._ValidateTimestamp;
        validateChain[0] = e._ValidateChain;
      }
    }

    /// <summary>
    /// Passes the time string and the three integer results through unchanged; nothing is written
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
    {
      if (OnTimestampValidated != null)
      {
        OfficeverifierTimestampValidatedEventArgs e = new OfficeverifierTimestampValidatedEventArgs();
        e.Charset = obj.ar();
        e._IssuerRDN = issuerRDN;
        e._SerialNumber = serialNumber;
        e._SubjectKeyID = subjectKeyID;
        e._Time = time;
        e._ValidationResult = validationResult;
        e._ChainValidationResult = chainValidationResult;
        e._ChainValidationDetails = chainValidationDetails;
        try
        {
          OnTimestampValidated((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
      }
    }

    /// <summary>
    /// accept is a one-element in/out array. accept[0] seeds the args and receives the args' value
    /// after the handler returns or throws. With no subscribers, accept[0] keeps the caller's
    /// value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept)
    {
      if (OnTLSCertValidate != null)
      {
        OfficeverifierTLSCertValidateEventArgs e = new OfficeverifierTLSCertValidateEventArgs();
        e.Charset = obj.ar();
        e._ServerHostname = serverHostname;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try
        {
          OnTLSCertValidate((object)this, e);
        }
        catch (Exception ex)
        {
          sbx200n error = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null)
          {
            OfficeverifierErrorEventArgs eventArgs = new OfficeverifierErrorEventArgs();
            eventArgs._ErrorCode = error.a();
            eventArgs._Description = error.b();
            OnError((object)this, eventArgs);
          }
          obj.a((Exception)error);
        }
        accept[0] = e._Accept;
      }
    }

    #endregion Events
    #pragma warning restore CS0067

    #region Public properties

    /// <summary>The certificates that must be rejected as trust anchors.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList BlockedCertificates
    {
    // Each read wraps the current handle from obj.ac() in a new CertificateList, so two reads
    // return different wrapper objects, and a null handle yields null. The second constructor
    // argument is false for the six lists that also have a setter (this one, KnownCertificates,
    // KnownCRLs, KnownOCSPs, TLSClientChain and TrustedCertificates) and true for the read-only
    // ones.
    get
    {
    try
    {
    sbx200u handle = obj.ac();
    return (handle != null) ? new CertificateList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    // List properties rethrow as SecureBlackboxException, while scalar properties, settings
    // objects and methods use SecureBlackboxOfficeverifierException.
    throw new SecureBlackboxException(ex);
    }
    }
    // A null list goes in as null cast to sbx200u. The cast is required because obj.c also takes
    // bool, int, byte[] and Stream, and a bare null would be ambiguous. A list whose
    // GetUnderlyingObject is not an sbx200u fails with InvalidCastException, which is not sbx200n
    // and so leaves unwrapped.
    set 
    {
    try
    {
    obj.c(value != null ? (sbx200u)value.GetUnderlyingObject() : (sbx200u)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>A collection of certificates included in the electronic signature.</summary>
    [Category("OfficeVerifier")]
    [Description("A collection of certificates included in the electronic signature.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList Certificates
    {
    // Read-only: wraps obj.au() with true as the second argument, as every list without a setter
    // here does, and returns null when obj returns no handle.
    get
    {
    try
    {
    sbx200u handle = obj.au();
    return (handle != null) ? new CertificateList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeVerifier")]
    [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    public CRLList CRLs
    {
    // Wraps obj.av() in a new CRLList on each read; it has no setter, so it is only read through
    // the returned wrapper.
    get
    {
    try
    {
    sbx200ac handle = obj.av();
    return (handle != null) ? new CRLList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>Additional certificates for chain validation.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional certificates for chain validation.")]
    [Category("OfficeVerifier")]
    public CertificateList KnownCertificates
    {
    // Wraps obj.ab(). The setter writes through obj.b, while BlockedCertificates uses obj.c and
    // TrustedCertificates obj.a, although all three take sbx200u.
    get
    {
    try
    {
    sbx200u handle = obj.ab();
    return (handle != null) ? new CertificateList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    set 
    {
    try
    {
    // GetUnderlyingObject's result is cast to sbx200u, so a list built over another handle type
    // throws InvalidCastException here.
    obj.b(value != null ? (sbx200u)value.GetUnderlyingObject() : (sbx200u)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>Additional CRLs for chain validation.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("Additional CRLs for chain validation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CRLList KnownCRLs
    {
    // Wraps obj.ad() in a CRLList with false, like the other settable lists.
    get
    {
    try
    {
    sbx200ac handle = obj.ad();
    return (handle != null) ? new CRLList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    set 
    {
    try
    {
    // obj.a has one-argument overloads for sbx200ac, sbx200ad, sbx200u, int, Stream and Exception.
    // The sbx200ac cast on both branches is what selects the overload this property needs, rather
    // than the ones KnownOCSPs (sbx200ad) or TrustedCertificates (sbx200u) use.
    obj.a(value != null ? (sbx200ac)value.GetUnderlyingObject() : (sbx200ac)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>Additional OCSP responses for chain validation.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeVerifier")]
    [Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs
    {
    // Wraps obj.ae() in an OCSPResponseList with false, like the other settable lists.
    get
    {
    try
    {
    sbx200ad handle = obj.ae();
    return (handle != null) ? new OCSPResponseList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    set 
    {
    try
    {
    // The sbx200ad cast, including on null, routes this to the OCSP overload of obj.a and not to
    // the CRL or certificate one.
    obj.a(value != null ? (sbx200ad)value.GetUnderlyingObject() : (sbx200ad)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>A collection of OCSP responses embedded into the signature.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A collection of OCSP responses embedded into the signature.")]
    public OCSPResponseList OCSPs
    {
    // Read-only wrapper over obj.aw(), created anew on each access.
    get
    {
    try
    {
    sbx200ad handle = obj.aw();
    return (handle != null) ? new OCSPResponseList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>The proxy server settings.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeVerifier")]
    [Description("The proxy server settings.")]
    [ReadOnly(true)]
    public ProxySettings Proxy
    {
    // Returns a new ProxySettings around obj.bp() on each read and has no setter. Errors here
    // surface as SecureBlackboxOfficeverifierException, unlike in the list properties.
    get
    {
      try
      {
        sbx200ae handle = obj.bp();
        return (handle != null) ? new ProxySettings(handle) : null;
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }
    }

    /// <summary>
    /// The Windows Forms designer looks up ShouldSerialize methods by property name. Returning
    /// false keeps Proxy out of generated designer code, even though it is browsable with Content
    /// visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy()
    {
      return false;
    }
    /// <summary>Contains the signature which is being validated.</summary>
    [Category("OfficeVerifier")]
    [Description("Contains the signature which is being validated.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OfficeSignature Signature
    {
      // Reads obj.o() on each access and wraps a non-null handle in a new OfficeSignature, so the
      // result reflects obj's state at the time of the read.
      get
      {
        try
        {
          sbx200dx handle = obj.o();
          return (handle != null) ? new OfficeSignature(handle) : null;
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>
    /// Returns false in every case, so the designer never writes this read-only value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSignature()
    {
      return false;
    }
    /// <summary>All signatures found in the Office document.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("All signatures found in the Office document.")]
    public OfficeSignatureList Signatures
    {
    // Wraps obj.m() as a read-only OfficeSignatureList; errors surface as SecureBlackboxException,
    // as in the other list properties.
    get
    {
    try
    {
    sbx200dy handle = obj.m();
    return (handle != null) ? new OfficeSignatureList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>All signed parts or entries found in the Office signatures.</summary>
    [Description("All signed parts or entries found in the Office signatures.")]
    [Category("OfficeVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public OfficeSignedPartList SignedParts
    {
    // Wraps obj.n() as a read-only OfficeSignedPartList, built anew on each access.
    get
    {
    try
    {
    sbx200dz handle = obj.n();
    return (handle != null) ? new OfficeSignedPartList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>The certificate of the signature creator.</summary>
    [Category("OfficeVerifier")]
    [Description("The certificate of the signature creator.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Certificate SigningCertificate
    {
      // Wraps obj.p() in a new Certificate per read, or returns null when obj has no handle.
      get
      {
        try
        {
          sbx200w handle = obj.p();
          return (handle != null) ? new Certificate(handle) : null;
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>
    /// Keeps SigningCertificate out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate()
    {
      return false;
    }
    /// <summary>Manages network connection settings.</summary>
    [ReadOnly(true)]
    [Description("Manages network connection settings.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeVerifier")]
    [Browsable(true)]
    public SocketSettings SocketSettings
    {
    // Returns a new SocketSettings around obj.bq() per read; there is no setter.
    get
    {
      try
      {
        sbx200af handle = obj.bq();
        return (handle != null) ? new SocketSettings(handle) : null;
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }
    }

    /// <summary>
    /// Returns false, so the designer does not serialize SocketSettings despite its Content
    /// visibility.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings()
    {
      return false;
    }
    /// <summary>Contains the timestamp which is being validated.</summary>
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Contains the timestamp which is being validated.")]
    [Category("OfficeVerifier")]
    [Browsable(false)]
    public TimestampInfo Timestamp
    {
      // Wraps obj.az() in a new TimestampInfo per read, or returns null with no handle.
      get
      {
        try
        {
          sbx200al handle = obj.az();
          return (handle != null) ? new TimestampInfo(handle) : null;
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>
    /// Keeps Timestamp out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTimestamp()
    {
      return false;
    }
    /// <summary>The TLS client certificate chain.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The TLS client certificate chain.")]
    [Category("OfficeVerifier")]
    public CertificateList TLSClientChain
    {
    // Wraps obj.bs() with false, like the other settable lists.
    get
    {
    try
    {
    sbx200u handle = obj.bs();
    return (handle != null) ? new CertificateList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    set 
    {
    try
    {
    // obj.d also takes string (OutputFile) and int (XAdESVersion), so the sbx200u cast on null is
    // what picks this overload.
    obj.d(value != null ? (sbx200u)value.GetUnderlyingObject() : (sbx200u)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>The TLS server's certificate chain.</summary>
    [Description("The TLS server's certificate chain.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    public CertificateList TLSServerChain
    {
    // Read-only wrapper over obj.bt(), created with true like the other lists without a setter.
    get
    {
    try
    {
    sbx200u handle = obj.bt();
    return (handle != null) ? new CertificateList(handle, true, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>Manages TLS layer settings.</summary>
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("Manages TLS layer settings.")]
    [Category("OfficeVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings
    {
    // Returns a new TLSSettings around obj.br() per read; there is no setter.
    get
    {
      try
      {
        sbx200ag handle = obj.br();
        return (handle != null) ? new TLSSettings(handle) : null;
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }
    }

    /// <summary>
    /// Returns false, so TLSSettings is not written by the designer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings()
    {
      return false;
    }
    /// <summary>A list of trusted certificates for chain validation.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    [Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates
    {
    // Wraps obj.aa() with false, like the other settable lists.
    get
    {
    try
    {
    sbx200u handle = obj.aa();
    return (handle != null) ? new CertificateList(handle, false, 0) : null;
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    set 
    {
    try
    {
    // The sbx200u cast selects the certificate-list overload of obj.a; a null list passes through
    // as a typed null.
    obj.a(value != null ? (sbx200u)value.GetUnderlyingObject() : (sbx200u)null);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxException(ex);
    }
    }
    }

    /// <summary>The certificate of the Time Stamping Authority.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("OfficeVerifier")]
    [Description("The certificate of the Time Stamping Authority.")]
    [Browsable(false)]
    [ReadOnly(true)]
    public Certificate TSACertificate
    {
      // Wraps obj.ax() in a new Certificate per read, or returns null with no handle.
      get
      {
        try
        {
          sbx200w handle = obj.ax();
          return (handle != null) ? new Certificate(handle) : null;
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>
    /// Keeps TSACertificate out of designer-generated code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTSACertificate()
    {
      return false;
    }
    /// <summary>The cumulative validity of all signatures.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    [Description("The cumulative validity of all signatures.")]
    [Category("OfficeVerifier")]
    [DefaultValue(false)]
    public bool AllSignaturesValid
    {
      get
      {
        try
        {
          // Returned straight from obj.s() on each read; nothing is cached here.
          return obj.s();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The details of a certificate chain validation outcome.</summary>
    [DefaultValue(0)]
    [Description("The details of a certificate chain validation outcome.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("OfficeVerifier")]
    public int ChainValidationDetails
    {
      get
      {
        try
        {
          // The @ prefix lets the member named as be called even though as is a C# keyword.
          return obj.@as();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(OfficeverifierChainValidationResults.cvtValid)]
    [ReadOnly(true)]
    public OfficeverifierChainValidationResults ChainValidationResult
    {
      get
      {
        try
        {
          // The int from obj.ao() is cast without a range check, so a number outside the enum's
          // named members still comes back as that number.
          return (OfficeverifierChainValidationResults) obj.ao();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Returns a signature's claimed signing time.</summary>
    [DefaultValue("")]
    [Description("Returns a signature's claimed signing time.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("OfficeVerifier")]
    public string ClaimedSigningTime
    {
      get
      {
        try
        {
          // Returned as the string obj.ai() gives; no parsing happens here.
          return obj.ai();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Defines the format of the Office document.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Defines the format of the Office document.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    [DefaultValue(OfficeverifierDocumentFormats.odfUnknown)]
    public OfficeverifierDocumentFormats DocumentFormat
    {
      get
      {
        try
        {
          // Cast from obj.d4() without a range check, like the other enum results.
          return (OfficeverifierDocumentFormats) obj.d4();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Makes the component tolerant to chain validation errors.</summary>
    [DefaultValue(false)]
    [Category("OfficeVerifier")]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Browsable(true)]
    public bool IgnoreChainValidationErrors
    {
      get
      {
        try
        {
          // The getter reads obj.z().
          return obj.z();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // Same obj.e(bool) overload the constructor calls with false; obj.e(string) is
          // ValidationMoment's.
          obj.e(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Use this property to pass the input to component in the byte array form.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    [Description("Use this property to pass the input to component in the byte array form.")]
    public byte[] InputBytes
    {
      get
      {
        try
        {
          // The getter returns whatever array obj.d2() gives.
          return obj.d2();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // Stores a clone, so changing the caller's array afterwards does not change what obj
          // holds. Null goes in as a typed null to pick the byte[] overload of obj.c, which also
          // takes bool, int, Stream and sbx200u.
          obj.c(value != null ? (byte[]) value.Clone() : (byte[]) null);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The path to the signed office document.</summary>
    [Category("OfficeVerifier")]
    [Browsable(true)]
    [Description("The path to the signed office document.")]
    [DefaultValue("")]
    public string InputFile
    {
      get
      {
        try
        {
          // The getter reads obj.d0().
          return obj.d0();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // Same obj.ay(string) call the constructor makes with ""; the zero-argument obj.ay() is
          // what Timestamped reads.
          obj.ay(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The stream containing the signed document.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("The stream containing the signed document.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public Stream InputStream
    {
      get
      {
        try
        {
          // The getter returns the stream obj.d1() holds.
          return obj.d1();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The stream reference is handed to obj's Stream overload of c. MyDispose disposes only
          // lob and obj, so this class does not dispose the stream.
          obj.c(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Indicates the most recent archival time of an archived signature.</summary>
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Indicates the most recent archival time of an archived signature.")]
    [DefaultValue("")]
    [Category("OfficeVerifier")]
    public string LastArchivalTime
    {
      get
      {
        try
        {
          // The getter reads obj.al() as a string on each access.
          return obj.al();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Switches the component to the offline mode.</summary>
    [Category("OfficeVerifier")]
    [Description("Switches the component to the offline mode.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool OfflineMode
    {
      get
      {
        try
        {
          // The getter reads obj.v().
          return obj.v();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // Uses the bool overload of obj.c, the one the constructor calls with false.
          obj.c(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Use this property to read the output the component object has produced.</summary>
    [ReadOnly(true)]
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    public byte[] OutputBytes
    {
    get
    {
    try
    {
    // The getter returns obj.k(); there is no setter.
    return obj.k();
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxOfficeverifierException(ex);
    }
    }
    }

    /// <summary>Defines where to save the modified signed document.</summary>
    [Browsable(true)]
    [Category("OfficeVerifier")]
    [DefaultValue("")]
    [Description("Defines where to save the modified signed document.")]
    public string OutputFile
    {
      get
      {
        try
        {
          // The getter reads obj.h().
          return obj.h();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The string overload of obj.d, the one the constructor calls with "".
          obj.d(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The stream where the modified signed document would be saved.</summary>
    [Category("OfficeVerifier")]
    [Browsable(false)]
    [Description("The stream where the modified signed document would be saved.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public Stream OutputStream
    {
      get
      {
        try
        {
          // The getter returns the stream obj.j() holds.
          return obj.j();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The Stream overload of obj.a. As with InputStream, this class never disposes the
          // stream.
          obj.a(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
    [Browsable(true)]
    [Category("OfficeVerifier")]
    [DefaultValue("")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    public string Profile
    {
      get
      {
        try
        {
          // The getter reads obj.bw().
          return obj.bw();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // Same obj.i(string) call the constructor makes with "".
          obj.i(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Indicates a qualified electronic signature.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Indicates a qualified electronic signature.")]
    [Category("OfficeVerifier")]
    [ReadOnly(true)]
    [DefaultValue(OfficeverifierQualifieds.sqsUnknown)]
    public OfficeverifierQualifieds Qualified
    {
      get
      {
        try
        {
          // Cast from obj.at() without a range check.
          return (OfficeverifierQualifieds) obj.at();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies the kind(s) of revocation check to perform.</summary>
    [DefaultValue(OfficeverifierRevocationChecks.crcAuto)]
    [Description("Specifies the kind(s) of revocation check to perform.")]
    [Category("OfficeVerifier")]
    [Browsable(true)]
    public OfficeverifierRevocationChecks RevocationCheck
    {
      get
      {
        try
        {
          // The getter casts obj.y() without a range check.
          return (OfficeverifierRevocationChecks) obj.y();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The enum is cast to int so that obj.c's int overload is chosen; the constructor writes
          // the literal 1 through the same overload.
          obj.c((int) value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>The index of the signature to update or to verify.</summary>
    [Description("The index of the signature to update or to verify.")]
    [Category("OfficeVerifier")]
    [Browsable(true)]
    [DefaultValue(-1)]
    public int SignatureIndex
    {
    get
    {
    try
    {
    // The getter reads obj.t().
    return obj.t();
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxOfficeverifierException(ex);
    }
    }

    set 
    {
    try
    {
    // Any int goes to obj.a(int) with no range check here; -1 is both the DefaultValue and what
    // the constructor writes.
    obj.a(value);
    }
    catch (sbx200n ex)
    {
    throw new SecureBlackboxOfficeverifierException(ex);
    }
    }
    }

    /// <summary>The signature validation result.</summary>
    [Category("OfficeVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(OfficeverifierSignatureValidationResults.svtValid)]
    [Description("The signature validation result.")]
    [Browsable(false)]
    [ReadOnly(true)]
    public OfficeverifierSignatureValidationResults SignatureValidationResult
    {
      get
      {
        try
        {
          // Cast from obj.r() without a range check.
          return (OfficeverifierSignatureValidationResults) obj.r();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Indicates whether or not the signature is timestamped.</summary>
    [Browsable(false)]
    [ReadOnly(true)]
    [Description("Indicates whether or not the signature is timestamped.")]
    [DefaultValue(false)]
    [Category("OfficeVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Timestamped
    {
      get
      {
        try
        {
          // The zero-argument obj.ay() overload; InputFile's setter uses ay(string).
          return obj.ay();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Contains the certified signing time.</summary>
    [Description("Contains the certified signing time.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
    [Category("OfficeVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ValidatedSigningTime
    {
      get
      {
        try
        {
          // The getter returns obj.aj() as is.
          return obj.aj();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Contains the complete log of the certificate validation routine.</summary>
    [DefaultValue("")]
    [Description("Contains the complete log of the certificate validation routine.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    public string ValidationLog
    {
      get
      {
        try
        {
          // The getter returns obj.am() as is on each read.
          return obj.am();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies the validation moment.</summary>
    [DefaultValue("")]
    [Category("OfficeVerifier")]
    [Browsable(true)]
    [Description("Specifies the validation moment.")]
    public string ValidationMoment
    {
      get
      {
        try
        {
          // The getter reads obj.u().
          return obj.u();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The string overload of obj.e; IgnoreChainValidationErrors uses obj.e(bool).
          obj.e(value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies whether the document contains an advanced signature (XAdES).</summary>
    [DefaultValue(false)]
    [Browsable(false)]
    [Category("OfficeVerifier")]
    [ReadOnly(true)]
    [Description("Specifies whether the document contains an advanced signature (XAdES).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool XAdESEnabled
    {
      get
      {
        try
        {
          // The getter reads obj.af().
          return obj.af();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies which form of XAdES has been used.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(OfficeverifierXAdESForms.xafUnknown)]
    [Category("OfficeVerifier")]
    [ReadOnly(true)]
    [Browsable(false)]
    [Description("Specifies which form of XAdES has been used.")]
    public OfficeverifierXAdESForms XAdESForm
    {
      get
      {
        try
        {
          // Cast from obj.ah() without a range check.
          return (OfficeverifierXAdESForms) obj.ah();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    /// <summary>Specifies XAdES version.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(OfficeverifierXAdESVersions.xavUnknown)]
    [Category("OfficeVerifier")]
    [Description("Specifies XAdES version.")]
    public OfficeverifierXAdESVersions XAdESVersion
    {
      get
      {
        try
        {
          // The getter casts obj.ag().
          return (OfficeverifierXAdESVersions) obj.ag();
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }

      set
      {
        try
        {
          // The enum is cast to int to reach obj.d's int overload rather than its string or
          // sbx200u ones.
          obj.d((int) value);
        }
        catch (sbx200n ex)
        {
          throw new SecureBlackboxOfficeverifierException(ex);
        }
      }
    }

    #endregion Public properties

    #region Public methods

    /// <summary>Adds a signature timestamp to an electronic signature being verified.</summary>
    public void AddTimestamp(int timestampType, string timestampServer)
    {
				// Runs sbx200c.a with the current rtk until one such call returns. This sits
				// outside the try, so if it throws, rtk_pass stays false, obj is not reached, and
				// the exception leaves unwrapped.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      try
      {
        // Both arguments go to the (int, string) overload of obj.a unchanged; no validation
        // happens here.
        obj.a(timestampType, timestampServer);
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>
    /// The rtk check runs before the busy check, so a call rejected as busy still sets rtk_pass.
    /// </summary>
    public Task AddTimestampAsync(int timestampType, string timestampServer)
    {
        if (!rtk_pass)
        {
        sbx200c.a(812, typeof(Officeverifier), rtk);
        rtk_pass = true;
        }
      // Also throws when another *Async method is running, not only AddTimestampAsync, because all
      // of them share asyncMethodName.
      if (this.asyncMethodName != "")
      {
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "AddTimestampAsync";
      // The task makes the same obj call as AddTimestamp. An sbx200n is captured instead of
      // thrown, so the returned Task completes without fault even on failure, and the error is
      // visible only in AddTimestampCompleted's args.
      return Task.Factory.StartNew(delegate
      {
        sbx200n error = null;
        try
        {
          obj.a(timestampType, timestampServer);
        }
        catch (sbx200n ex)
        {
          error = ex;
        }
        finally
        {
          // Cleared before the completion event, so a handler may start another async call. An
          // exception of another type also passes through this finally: it raises the event with
          // no error fields set and then faults the Task.
          this.asyncMethodName = "";
          if (this.AddTimestampCompleted != null)
          {
            OfficeverifierAsyncCompletedEventArgs officeverifierAsyncCompletedEventArgs = new OfficeverifierAsyncCompletedEventArgs();
            if (error != null)
            {
              officeverifierAsyncCompletedEventArgs._ErrorCode = error.a();
              officeverifierAsyncCompletedEventArgs._Description = error.b();
            }
            // An exception from the completion handler escapes the delegate and faults the
            // returned Task.
            this.AddTimestampCompleted((object)this, officeverifierAsyncCompletedEventArgs);
          }
        }
      });
    }

    /// <summary>Add the timestamp validation data.</summary>
    public void AddTimestampValidationData()
    {
				// The same one-time sbx200c.a step as AddTimestamp, outside the try.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      try
      {
        // obj.ct takes no arguments, so the inputs and options set before the call are all it
        // works with.
        obj.ct();
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>
    /// Same pattern as AddTimestampAsync, around obj.ct: rtk check, busy check, name set, then the
    /// task.
    /// </summary>
    public Task AddTimestampValidationDataAsync()
    {
        if (!rtk_pass)
        {
        sbx200c.a(812, typeof(Officeverifier), rtk);
        rtk_pass = true;
        }
      if (this.asyncMethodName != "")
      {
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "AddTimestampValidationDataAsync";
      return Task.Factory.StartNew(delegate
      {
        sbx200n error = null;
        try
        {
          // An sbx200n is captured, so it is reported only through
          // AddTimestampValidationDataCompleted and does not fault the Task.
          obj.ct();
        }
        catch (sbx200n ex)
        {
          error = ex;
        }
        finally
        {
          // Reset before the event fires, so the next async call can start from the handler.
          this.asyncMethodName = "";
          if (this.AddTimestampValidationDataCompleted != null)
          {
            OfficeverifierAsyncCompletedEventArgs officeverifierAsyncCompletedEventArgs = new OfficeverifierAsyncCompletedEventArgs();
            if (error != null)
            {
              officeverifierAsyncCompletedEventArgs._ErrorCode = error.a();
              officeverifierAsyncCompletedEventArgs._Description = error.b();
            }
            this.AddTimestampValidationDataCompleted((object)this, officeverifierAsyncCompletedEventArgs);
          }
        }
      });
    }

    /// <summary>Adds references to validation data to the document.</summary>
    public void AddValidationDataRefs()
    {
				// The same one-time sbx200c.a step precedes obj.cr.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      try
      {
        // Errors come back as SecureBlackboxOfficeverifierException.
        obj.cr();
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>
    /// Same pattern as the other *Async methods, around obj.cr.
    /// </summary>
    public Task AddValidationDataRefsAsync()
    {
        if (!rtk_pass)
        {
        sbx200c.a(812, typeof(Officeverifier), rtk);
        rtk_pass = true;
        }
      if (this.asyncMethodName != "")
      {
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "AddValidationDataRefsAsync";
      return Task.Factory.StartNew(delegate
      {
        sbx200n error = null;
        try
        {
          // An sbx200n ends up in AddValidationDataRefsCompleted's args, not in the Task.
          obj.cr();
        }
        catch (sbx200n ex)
        {
          error = ex;
        }
        finally
        {
          // Cleared in finally, so a failed call does not block later async calls.
          this.asyncMethodName = "";
          if (this.AddValidationDataRefsCompleted != null)
          {
            OfficeverifierAsyncCompletedEventArgs officeverifierAsyncCompletedEventArgs = new OfficeverifierAsyncCompletedEventArgs();
            if (error != null)
            {
              officeverifierAsyncCompletedEventArgs._ErrorCode = error.a();
              officeverifierAsyncCompletedEventArgs._Description = error.b();
            }
            this.AddValidationDataRefsCompleted((object)this, officeverifierAsyncCompletedEventArgs);
          }
        }
      });
    }

    /// <summary>Adds values of the validation data to the document.</summary>
    public void AddValidationDataValues()
    {
				// The same one-time sbx200c.a step precedes obj.cs.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      try
      {
        // Errors come back as SecureBlackboxOfficeverifierException.
        obj.cs();
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>
    /// Same pattern as the other *Async methods, around obj.cs.
    /// </summary>
    public Task AddValidationDataValuesAsync()
    {
        if (!rtk_pass)
        {
        sbx200c.a(812, typeof(Officeverifier), rtk);
        rtk_pass = true;
        }
      if (this.asyncMethodName != "")
      {
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      }
      this.asyncMethodName = "AddValidationDataValuesAsync";
      return Task.Factory.StartNew(delegate
      {
        sbx200n error = null;
        try
        {
          // An sbx200n ends up in AddValidationDataValuesCompleted's args, not in the Task.
          obj.cs();
        }
        catch (sbx200n ex)
        {
          error = ex;
        }
        finally
        {
          // Cleared in finally, so a failed call does not block later async calls.
          this.asyncMethodName = "";
          if (this.AddValidationDataValuesCompleted != null)
          {
            OfficeverifierAsyncCompletedEventArgs officeverifierAsyncCompletedEventArgs = new OfficeverifierAsyncCompletedEventArgs();
            if (error != null)
            {
              officeverifierAsyncCompletedEventArgs._ErrorCode = error.a();
              officeverifierAsyncCompletedEventArgs._Description = error.b();
            }
            this.AddValidationDataValuesCompleted((object)this, officeverifierAsyncCompletedEventArgs);
          }
        }
      });
    }

    /// <summary>Sets or retrieves a configuration setting.</summary>
    public string Config(string configurationString)
    {
				// The rtk check runs even for NodeID queries, which are then answered without
				// reaching obj.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      // Exact, case-sensitive comparison: "nodeid" or "NodeID " with a trailing space falls
      // through to obj.ce.
      if (configurationString == "NodeID")
      {
        return sbx200d.a();
      }
      try
      {
        // Every other string goes to obj.ce, and its result is returned as is.
        return obj.ce(configurationString);
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>Verifies an existing electronic signature.</summary>
    public void Verify()
    {
				// The same one-time sbx200c.a step as the other public methods, outside the try.
				if (!rtk_pass)
				{
				sbx200c.a(812, typeof(Officeverifier), rtk);
				rtk_pass = true;
				}
      try
      {
        // Result properties such as AllSignaturesValid and SignatureValidationResult read from obj
        // on each access, so they show whatever obj holds after this call.
        obj.cq();
      }
      catch (sbx200n ex)
      {
        throw new SecureBlackboxOfficeverifierException(ex);
      }
    }

    /// <summary>
    /// Same pattern as AddTimestampAsync, around obj.cq, reporting through VerifyCompleted.
    /// </summary>
    public Task VerifyAsync()
    {
        if (!rtk_pass)
        {
        sbx200c.a(812, typeof(Officeverifier), rtk);
        rtk_pass = true;
        }
      if (this.asyncMethodName != "")
      {
        throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
      }
      // Set before StartNew, so a second *Async call made at once after this one returns is
      // rejected.
      this.asyncMethodName = "VerifyAsync";
      return Task.Factory.StartNew(delegate
      {
        sbx200n error = null;
        try
        {
          // An sbx200n is captured, so awaiting the Task succeeds and the error is visible only in
          // VerifyCompleted's args.
          obj.cq();
        }
        catch (sbx200n ex)
        {
          error = ex;
        }
        finally
        {
          // Cleared before VerifyCompleted fires, so a handler can start the next async call.
          this.asyncMethodName = "";
          if (this.VerifyCompleted != null)
          {
            OfficeverifierAsyncCompletedEventArgs officeverifierAsyncCompletedEventArgs = new OfficeverifierAsyncCompletedEventArgs();
            if (error != null)
            {
              officeverifierAsyncCompletedEventArgs._ErrorCode = error.a();
              officeverifierAsyncCompletedEventArgs._Description = error.b();
            }
            this.VerifyCompleted((object)this, officeverifierAsyncCompletedEventArgs);
          }
        }
      });
    }
    #endregion Public methods
    /// <summary>
    /// Static, so one lock object is shared by all instances of this class.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Static and shared by all instances; GetHttpContext prefers it over GetHttpContextBase
    /// whenever it is non-null.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// All delegates here have the (sender, args) shape. The four Add*Completed handlers and
    /// OnVerifyCompletedHandler share OfficeverifierAsyncCompletedEventArgs, whose error fields are
    /// assigned only when an sbx200n was caught.
    /// </summary>
    public delegate void OnAddTimestampCompletedHandler(object sender, OfficeverifierAsyncCompletedEventArgs e);

    public delegate void OnAddTimestampValidationDataCompletedHandler(object sender, OfficeverifierAsyncCompletedEventArgs e);

    public delegate void OnAddValidationDataRefsCompletedHandler(object sender, OfficeverifierAsyncCompletedEventArgs e);

    public delegate void OnAddValidationDataValuesCompletedHandler(object sender, OfficeverifierAsyncCompletedEventArgs e);

    /// <summary>
    /// Type of OnChainValidated; FireChainValidated calls it with this as sender.
    /// </summary>
    public delegate void OnChainValidatedHandler(object sender, OfficeverifierChainValidatedEventArgs e);

    /// <summary>
    /// Type of OnError, which also receives handler failures from every Fire* method but FireError.
    /// </summary>
    public delegate void OnErrorHandler(object sender, OfficeverifierErrorEventArgs e);

    public delegate void OnNotificationHandler(object sender, OfficeverifierNotificationEventArgs e);

    public delegate void OnRetrieveCRLHandler(object sender, OfficeverifierRetrieveCRLEventArgs e);

    /// <summary>
    /// Type of OnRetrieveCertificate, whose args carry only Charset and the URI.
    /// </summary>
    public delegate void OnRetrieveCertificateHandler(object sender, OfficeverifierRetrieveCertificateEventArgs e);

    public delegate void OnRetrieveOCSPResponseHandler(object sender, OfficeverifierRetrieveOCSPResponseEventArgs e);

    /// <summary>
    /// Handlers get args whose validate values FireSignatureFound copies back into its arrays.
    /// </summary>
    public delegate void OnSignatureFoundHandler(object sender, OfficeverifierSignatureFoundEventArgs e);

    public delegate void OnSignatureValidatedHandler(object sender, OfficeverifierSignatureValidatedEventArgs e);

    public delegate void OnStoreCRLHandler(object sender, OfficeverifierStoreCRLEventArgs e);

    /// <summary>
    /// Handlers get args whose URI value FireStoreCertificate copies back into URI[0].
    /// </summary>
    public delegate void OnStoreCertificateHandler(object sender, OfficeverifierStoreCertificateEventArgs e);

    public delegate void OnStoreOCSPResponseHandler(object sender, OfficeverifierStoreOCSPResponseEventArgs e);

    public delegate void OnSupercoreInterceptHandler(object sender, OfficeverifierSupercoreInterceptEventArgs e);

    /// <summary>
    /// Handlers get args whose accept value FireTLSCertValidate copies back into accept[0].
    /// </summary>
    public delegate void OnTLSCertValidateHandler(object sender, OfficeverifierTLSCertValidateEventArgs e);

    /// <summary>
    /// Handlers get args whose validate values FireTimestampFound copies back into its arrays.
    /// </summary>
    public delegate void OnTimestampFoundHandler(object sender, OfficeverifierTimestampFoundEventArgs e);

    public delegate void OnTimestampValidatedHandler(object sender, OfficeverifierTimestampValidatedEventArgs e);

    /// <summary>
    /// Type of VerifyCompleted, raised from VerifyAsync's task.
    /// </summary>
    public delegate void OnVerifyCompletedHandler(object sender, OfficeverifierAsyncCompletedEventArgs e);
  }
  #endregion OfficeverifierAPI
}
