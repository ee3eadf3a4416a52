/*
 * Exposes an XML advanced-signature (XAdES) verifier as a .NET component that forwards almost
 * everything to one XadesverifierImpl object. The constructor creates that object, giving it this
 * instance and a shared lock object, and resets its settings to defaults. Each property forwards
 * to a get_/set_ call on it and rewraps SBInternalException as a public exception type. The Fire
 * methods turn callback arguments into event-args objects and raise the matching events, keeping a
 * throwing handler from escaping. Every operation loads the license once per instance before
 * calling the implementation, and each Async variant runs the same call on a task, allowing only
 * one pending async call at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox
{
	public partial class Xadesverifier :IDisposable, IXadesverifierEventSink, IXadesverifierHost, ISBComponent
    {
        /// <summary>
        /// The implementation object behind this facade; every property, operation and Fire method
        /// reads from or calls into it, and MyDispose disposes it.
        /// </summary>
        private XadesverifierImpl obj;
        
        /// <summary>
        /// Lock object created in the constructor and handed to the implementation; SyncRoot reads
        /// and replaces the lock held by the implementation, not this field.
        /// </summary>
        private object syncObj = null;
        
        
        /// <summary>
        /// Runtime license key for this instance: set from the constructor argument or the
        /// RuntimeLicense setter, or loaded lazily by the RuntimeLicense getter; the operations
        /// pass it to LoadLicenseOnce while rtk_pass is still false.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Becomes true when the constructor finds runtime validation already passed, when a key is
        /// supplied to the constructor, or after the first operation loads the license; each public
        /// operation loads the license only while this is false.
        /// </summary>
        private bool rtk_pass;

        private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// License object released and cleared by MyDispose when it is non-null.
		/// </summary>
		private System.ComponentModel.License lob = null;



        /// <summary>
        /// Static, so one value is shared by every instance; GetHttpContext prefers it over
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx is unset.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase; any
        /// exception thrown along the way is swallowed and reported as null.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch
            {
                return (object)null;
            }
        }

		/// <summary>
		/// Chains to the main constructor with no container and no key, so the license is loaded
		/// lazily by the first operation unless runtime validation has already passed.
		/// </summary>
		public Xadesverifier ()
            : this((System.ComponentModel.IContainer) null, (string) null)
		{
		}
        /// <summary>
        /// Supplies a runtime key without a container; the main constructor loads the license with
        /// this key right away.
        /// </summary>
        public Xadesverifier(string rtk) : this((System.ComponentModel.IContainer)null, rtk)
        {
        }
        /// <summary>
        /// Registers the component in a designer container without a runtime key.
        /// </summary>
        public Xadesverifier(System.ComponentModel.IContainer container) : this(container, (string)null)
        {
        }
        /// <summary>
        /// Name of the async operation currently running, or empty when none is; it is set before
        /// the task starts and cleared in the task's finally block. For example, calling
        /// AddTimestampAsync while VerifyAsync is still running throws InvalidOperationException
        /// naming 'VerifyAsync'.
        /// </summary>
        private string asyncMethodName = "";
        /// <summary>
        /// Main constructor that every overload reaches: it registers with the container,
        /// initializes the runtime validator, builds and resets the implementation, then settles
        /// the license state.
        /// </summary>
        public Xadesverifier(IContainer container, string rtk)
        {
			// Adding to the container lets the container dispose this component together with its
			// other components.
			if (container != null)
                container.Add(this as System.ComponentModel.IComponent);

            // Called before the implementation is created, so the validator is initialized before
            // any implementation setter runs.
            SBRuntimeValidator.Initialize();
			// Resets every settable option of the new implementation to an empty or off value; an
			// SBInternalException from any of these calls is swallowed so construction still
			// completes.
			try
            {
                // The same lock object is passed into the implementation, which returns it from
                // SyncRoot until SyncRoot is set.
                this.syncObj = new object();
                this.obj = new XadesverifierImpl(this, this.syncObj);
                this.obj.set_DataFile("");
                this.obj.set_Encoding("");
                this.obj.set_IgnoreChainValidationErrors(false);
                this.obj.set_InputFile("");
                this.obj.set_OfflineMode(false);
                this.obj.set_OutputFile("");
                this.obj.set_Profile("");
                this.obj.set_RevocationCheck(1);
                this.obj.set_ValidationMoment("");
                this.obj.set_XMLElement("");
            }
            catch (SBInternalException)
            {
            }

            // When runtime validation has already passed in this process, the key argument is
            // ignored and operations never load a license for this instance.
            if (SBRuntimeState.IsRuntimeValidationAlreadyPassed())
            {
                rtk_pass = true;
                return;
            }
			
            // With a key, the license is loaded now and rtk_pass is set before the key is
            // validated; with a null key rtk_pass stays false, so the first operation calls
            // LoadLicenseOnce with a null key.
            if (rtk != null) {
                this.rtk = rtk;
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                this.rtk_pass = true;
                SBRuntimeValidator.ValidateRuntimeLicenseKey(rtk);
                return;
            }
        }

        /// <summary>
        /// Releases the license object and the implementation; it runs only through Dispose(true).
        /// </summary>
        private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
            // Disposes the implementation, so properties and operations of this instance should
            // not be used after Dispose.
            if (obj != null) {
                obj.Dispose();
            }
        }
		
		/// <summary>
		/// Runtime license key property: the getter returns a cached key or tries to load one, and
		/// the setter stores and validates a new key or clears it with "-".
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DefaultValue("")]
        [Category("XAdESVerifier")]
        public string RuntimeLicense
        {
            get
            {
                // A non-empty cached key is returned without reloading or revalidating.
                if (this.rtk != null && this.rtk.Length > 0)
                    return this.rtk;
                // Loading is attempted on each read while the cached key is null or empty; any
                // exception is swallowed, leaving rtk unchanged.
                try
                {
                    int count = 0;
                    this.rtk = SBLicenseManager.LoadLicenseOnce(784, typeof(Xadesverifier), ref count);
                }
                catch (Exception)
                {
                }
                // Only a non-empty loaded key is passed to the validator; a null or empty result
                // is returned without validation.
                if (!string.IsNullOrEmpty(this.rtk))
                    SBRuntimeValidator.ValidateRuntimeLicenseKey(this.rtk);
                // Never returns null: a missing key reads as an empty string.
                if (this.rtk != null)
                    return this.rtk;
                return "";
            }
            set
            {
                // "-" is the one value that clears a key: rtk becomes null and an empty key is
                // validated. For example, setting "-" after "ABC" makes the next get try
                // LoadLicenseOnce again.
                if (value == "-")
                {
                    rtk = null;
                    SBRuntimeValidator.ValidateRuntimeLicenseKey("");
                }
                else
                {
                    // Null or empty values are ignored, so setting "" keeps the previous key; use
                    // "-" to clear it.
                    if (value == null || value.Length <= 0)
                        return;
                    this.rtk = value;
                    SBRuntimeValidator.ValidateRuntimeLicenseKey(this.rtk);
                }
            }
        }
		
        /// <summary>
        /// Standard dispose pattern: only the disposing path releases the license and the
        /// implementation.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(disposing) {
                MyDispose();
            }
        }
        /// <summary>
        /// Suppresses finalization after releasing resources, following the usual IDisposable
        /// pattern.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each event below is raised by the Fire method of the same name; the delegate declared
        /// after each event fixes its handler signature.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnSupercoreInterceptHandler(object sender, XadesverifierSupercoreInterceptEventArgs e);
        [Description("Reports the end of the validation process.")]
        public event OnChainValidatedHandler OnChainValidated;
        public delegate void OnChainValidatedHandler(object sender, XadesverifierChainValidatedEventArgs e);
        [Description("Information about errors during signature verification.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, XadesverifierErrorEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, XadesverifierNotificationEventArgs e);
        [Description("Marks the end of a reference validation.")]
        public event OnReferenceValidatedHandler OnReferenceValidated;
        public delegate void OnReferenceValidatedHandler(object sender, XadesverifierReferenceValidatedEventArgs e);
        [Description("Asks the application to resolve a reference.")]
        public event OnResolveReferenceHandler OnResolveReference;
        public delegate void OnResolveReferenceHandler(object sender, XadesverifierResolveReferenceEventArgs e);
        [Description("This event is fired when a certificate should be retrieved.")]
        public event OnRetrieveCertificateHandler OnRetrieveCertificate;
        public delegate void OnRetrieveCertificateHandler(object sender, XadesverifierRetrieveCertificateEventArgs e);
        [Description("This event is fired when a CRL should be retrieved.")]
        public event OnRetrieveCRLHandler OnRetrieveCRL;
        public delegate void OnRetrieveCRLHandler(object sender, XadesverifierRetrieveCRLEventArgs e);
        [Description("This event is fired when a OCSP Response should be retrieved.")]
        public event OnRetrieveOCSPResponseHandler OnRetrieveOCSPResponse;
        public delegate void OnRetrieveOCSPResponseHandler(object sender, XadesverifierRetrieveOCSPResponseEventArgs e);
        [Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;
        public delegate void OnSignatureFoundHandler(object sender, XadesverifierSignatureFoundEventArgs e);
        [Description("Reports the signature validation result.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;
        public delegate void OnSignatureValidatedHandler(object sender, XadesverifierSignatureValidatedEventArgs e);
        [Description("This event is fired when a certificate should be stored along with a signature.")]
        public event OnStoreCertificateHandler OnStoreCertificate;
        public delegate void OnStoreCertificateHandler(object sender, XadesverifierStoreCertificateEventArgs e);
        [Description("This event is fired when a CRL should be stored along with a signature.")]
        public event OnStoreCRLHandler OnStoreCRL;
        public delegate void OnStoreCRLHandler(object sender, XadesverifierStoreCRLEventArgs e);
        [Description("This event is fired when a OCSP Response should be stored along with a signature.")]
        public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;
        public delegate void OnStoreOCSPResponseHandler(object sender, XadesverifierStoreOCSPResponseEventArgs e);
        [Description("Signifies the start of a timestamp validation routine.")]
        public event OnTimestampFoundHandler OnTimestampFound;
        public delegate void OnTimestampFoundHandler(object sender, XadesverifierTimestampFoundEventArgs e);
        [Description("Reports the completion of the timestamp validation routine.")]
        public event OnTimestampValidatedHandler OnTimestampValidated;
        public delegate void OnTimestampValidatedHandler(object sender, XadesverifierTimestampValidatedEventArgs e);
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;
        public delegate void OnTLSCertValidateHandler(object sender, XadesverifierTLSCertValidateEventArgs e);

        /// <summary>
        /// The *Completed events are raised from the finally block of the matching Async task, on
        /// the task's thread; their error fields are filled only when the operation failed with
        /// SBInternalException.
        /// </summary>
        public event OnAddTimestampCompletedHandler AddTimestampCompleted;
        public delegate void OnAddTimestampCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

        public event OnAddTimestampValidationDataCompletedHandler AddTimestampValidationDataCompleted;
        public delegate void OnAddTimestampValidationDataCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

        public event OnAddValidationDataRefsCompletedHandler AddValidationDataRefsCompleted;
        public delegate void OnAddValidationDataRefsCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

        public event OnAddValidationDataValuesCompletedHandler AddValidationDataValuesCompleted;
        public delegate void OnAddValidationDataValuesCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

        public event OnVerifyCompletedHandler VerifyCompleted;
        public delegate void OnVerifyCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

        public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
        public delegate void OnVerifyDetachedCompletedHandler(object sender, XadesverifierAsyncCompletedEventArgs e);

		/// <summary>
		/// Reads and writes go straight to the implementation; setting it replaces the lock the
		/// implementation uses, and getting it does not consult syncObj.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot
        {
            get
            {
                return this.obj.get_SyncRoot();
            }
            set
            {
                ((ISBComponentImplementation) this.obj).SetSyncRoot(value);
            }
        }




        /// <summary>
        /// Raised only when a handler is attached, so with no subscriber the args object is never
        /// built; this guard-build-invoke-catch shape is repeated by every Fire method below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            if (this.OnSupercoreIntercept != null)
            {
                XadesverifierSupercoreInterceptEventArgs e = new XadesverifierSupercoreInterceptEventArgs();
                // Each args object receives the implementation's current Charset before its fields
                // are filled.
                e.Charset = this.obj.get_Charset();

                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;

                try
                {
                    // A handler exception is caught here: it is wrapped with error code -1 and a
                    // message naming the event, offered to OnError when someone listens, and then
                    // reported to the implementation whether or not OnError exists.
                    this.OnSupercoreIntercept((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Raises ChainValidated with the subject name and the raw integer validation result and
        /// details, using the same error routing for a throwing handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails)
        {
            if (this.OnChainValidated != null)
            {
                XadesverifierChainValidatedEventArgs e = new XadesverifierChainValidatedEventArgs();
                e.Charset = this.obj.get_Charset();

                e._SubjectRDN = subjectRDN;
                e._ValidationResult = validationResult;
                e._ValidationDetails = validationDetails;

                try
                {
                    this.OnChainValidated((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Unlike the other Fire methods, an exception from the Error handler goes only to
        /// ReportEventError, so a throwing Error handler is never invoked again with its own
        /// failure.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            if (this.OnError != null)
            {
                XadesverifierErrorEventArgs e = new XadesverifierErrorEventArgs();
                e.Charset = this.obj.get_Charset();

                e._ErrorCode = errorCode;
                e._Description = description;

                try
                {
                    this.OnError((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Forwards the event ID and parameter strings unchanged to Notification handlers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            if (this.OnNotification != null)
            {
                XadesverifierNotificationEventArgs e = new XadesverifierNotificationEventArgs();
                e.Charset = this.obj.get_Charset();

                e._EventID = eventID;
                e._EventParam = eventParam;

                try
                {
                    this.OnNotification((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Reports the outcome of one reference digest check, identified by ID, URI, type and
        /// index, with digestValid carrying the result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReferenceValidated(string ID, string URI, string refType, int referenceIndex, bool digestValid)
        {
            if (this.OnReferenceValidated != null)
            {
                XadesverifierReferenceValidatedEventArgs e = new XadesverifierReferenceValidatedEventArgs();
                e.Charset = this.obj.get_Charset();

                e._ID = ID;
                e._URI = URI;
                e._RefType = refType;
                e._ReferenceIndex = referenceIndex;
                e._DigestValid = digestValid;

                try
                {
                    this.OnReferenceValidated((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Raises ResolveReference with the reference URI and index; handler exceptions go through
        /// OnError and ReportEventError as elsewhere.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResolveReference(string URI, int referenceIndex)
        {
            if (this.OnResolveReference != null)
            {
                XadesverifierResolveReferenceEventArgs e = new XadesverifierResolveReferenceEventArgs();
                e.Charset = this.obj.get_Charset();

                e._URI = URI;
                e._ReferenceIndex = referenceIndex;

                try
                {
                    this.OnResolveReference((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Raises RetrieveCertificate with the URI of the certificate to fetch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRetrieveCertificate(string URI)
        {
            if (this.OnRetrieveCertificate != null)
            {
                XadesverifierRetrieveCertificateEventArgs e = new XadesverifierRetrieveCertificateEventArgs();
                e.Charset = this.obj.get_Charset();

                e._URI = URI;

                try
                {
                    this.OnRetrieveCertificate((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the RetrieveCertificate event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Raises RetrieveCRL with the URI of the CRL to fetch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRetrieveCRL(string URI)
        {
            if (this.OnRetrieveCRL != null)
            {
                XadesverifierRetrieveCRLEventArgs e = new XadesverifierRetrieveCRLEventArgs();
                e.Charset = this.obj.get_Charset();

                e._URI = URI;

                try
                {
                    this.OnRetrieveCRL((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the RetrieveCRL event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// Raises RetrieveOCSPResponse with the URI of the OCSP response to fetch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRetrieveOCSPResponse(string URI)
        {
            if (this.OnRetrieveOCSPResponse != null)
            {
                XadesverifierRetrieveOCSPResponseEventArgs e = new XadesverifierRetrieveOCSPResponseEventArgs();
                e.Charset = this.obj.get_Charset();

                e._URI = URI;

                try
                {
                    this.OnRetrieveOCSPResponse((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the RetrieveOCSPResponse event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// validateSignature and validateChain are one-element in/out arrays: element 0 seeds the
        /// args and, after the handler returns, receives the handler's choice. For example, {true}
        /// becomes {false} if the handler clears ValidateSignature.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
        {
            if (this.OnSignatureFound != null)
            {
                XadesverifierSignatureFoundEventArgs e = new XadesverifierSignatureFoundEventArgs();
                e.Charset = this.obj.get_Charset();

                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                // Element 0 must exist in both arrays, or this throws before any handler runs.
                e._ValidateSignature = validateSignature[0];
                e._ValidateChain = validateChain[0];

                try
                {
                    this.OnSignatureFound((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // The write-back sits after the catch, so it also happens when the handler threw,
                // returning whatever values it had set before failing; with no handler attached
                // the arrays are left untouched.
                validateSignature[0] = e._ValidateSignature;
                validateChain[0] = e._ValidateChain;
            }
        }

        /// <summary>
        /// Reports the final result for one signature together with its signer identifiers: issuer
        /// name, serial number and subject key ID.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
        {
            if (this.OnSignatureValidated != null)
            {
                XadesverifierSignatureValidatedEventArgs e = new XadesverifierSignatureValidatedEventArgs();
                e.Charset = this.obj.get_Charset();

                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._ValidationResult = validationResult;

                try
                {
                    this.OnSignatureValidated((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// URI is a one-element in/out array: element 0 seeds the args and receives the handler's
        /// possibly changed value afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreCertificate(byte[] cert, string[] URI)
        {
            if (this.OnStoreCertificate != null)
            {
                XadesverifierStoreCertificateEventArgs e = new XadesverifierStoreCertificateEventArgs();
                e.Charset = this.obj.get_Charset();

                e._Cert = cert;
                e._URI = URI[0];

                try
                {
                    this.OnStoreCertificate((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // Copied back even when the handler threw; when no handler is attached, URI[0]
                // keeps the caller's value.
                URI[0] = e._URI;
            }
        }

        /// <summary>
        /// Same in/out handling of URI[0] as FireStoreCertificate, for a CRL.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreCRL(byte[] CRL, string[] URI)
        {
            if (this.OnStoreCRL != null)
            {
                XadesverifierStoreCRLEventArgs e = new XadesverifierStoreCRLEventArgs();
                e.Charset = this.obj.get_Charset();

                e._CRL = CRL;
                e._URI = URI[0];

                try
                {
                    this.OnStoreCRL((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // Copied back after the catch, so a handler that throws still returns the URI it
                // set before failing.
                URI[0] = e._URI;
            }
        }

        /// <summary>
        /// Same in/out handling of URI[0] as FireStoreCertificate, for an OCSP response.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI)
        {
            if (this.OnStoreOCSPResponse != null)
            {
                XadesverifierStoreOCSPResponseEventArgs e = new XadesverifierStoreOCSPResponseEventArgs();
                e.Charset = this.obj.get_Charset();

                e._OCSPResponse = OCSPResponse;
                e._URI = URI[0];

                try
                {
                    this.OnStoreOCSPResponse((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // Copied back after the catch, so a handler that throws still returns the URI it
                // set before failing.
                URI[0] = e._URI;
            }
        }

        /// <summary>
        /// Mirrors FireSignatureFound for timestamps: validateTimestamp[0] and validateChain[0] go
        /// into the args and come back with the handler's choice.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
        {
            if (this.OnTimestampFound != null)
            {
                XadesverifierTimestampFoundEventArgs e = new XadesverifierTimestampFoundEventArgs();
                e.Charset = this.obj.get_Charset();

                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                e._ValidateTimestamp = validateTimestamp[0];
                e._ValidateChain = validateChain[0];

                try
                {
                    this.OnTimestampFound((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // Runs after the catch, so the handler's values are returned even when it threw.
                validateTimestamp[0] = e._ValidateTimestamp;
                validateChain[0] = e._ValidateChain;
            }
        }

        /// <summary>
        /// Reports a timestamp outcome: its time string, the timestamp validation result, and the
        /// chain result and details as raw integers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            if (this.OnTimestampValidated != null)
            {
                XadesverifierTimestampValidatedEventArgs e = new XadesverifierTimestampValidatedEventArgs();
                e.Charset = this.obj.get_Charset();

                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._Time = time;
                e._ValidationResult = validationResult;
                e._ChainValidationResult = chainValidationResult;
                e._ChainValidationDetails = chainValidationDetails;

                try
                {
                    this.OnTimestampValidated((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
            }
        }

        /// <summary>
        /// accept is a one-element in/out array; the handler's Accept value is written back to
        /// element 0, and with no handler attached element 0 is left as passed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept)
        {
            if (this.OnTLSCertValidate != null)
            {
                XadesverifierTLSCertValidateEventArgs e = new XadesverifierTLSCertValidateEventArgs();
                e.Charset = this.obj.get_Charset();

                e._ServerHostname = serverHostname;
                e._ServerIP = serverIP;
                e._Accept = accept[0];

                try
                {
                    this.OnTLSCertValidate((object)this, e);
                }
                catch (Exception ex)
                {
                    SBInternalException err = new SBInternalException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                    if (this.OnError != null)
                    {
                        XadesverifierErrorEventArgs errArgs = new XadesverifierErrorEventArgs();
                        errArgs._ErrorCode = err.GetErrorCode();
                        errArgs._Description = err.GetDescription();
                        this.OnError((object)this, errArgs);
                    }
                    ((ISBComponentImplementation) this.obj).ReportEventError(err);
                }
                // Copied back after the catch, so the handler's Accept setting is kept even when
                // it threw.
                accept[0] = e._Accept;
            }
        }

		
		/// <summary>
		/// Every get wraps the implementation's current storage in a new CertificateList object,
		/// and set unwraps the given list with GetUnderlyingObject; a null storage reads as null
		/// and null can be assigned.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        [Description("The certificates that must be rejected as trust anchors.")]
        [Browsable(false)]
        public CertificateList BlockedCertificates
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_BlockedCertificateStorage();
                    // The second constructor argument is false for lists that also have a setter
                    // here and true for the getter-only lists such as Certificates.
                    return (val == null ? null : new CertificateList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    // Internal failures in list properties are rethrown as
                    // SecureBlackboxException, while scalar properties and settings objects use
                    // SecureBlackboxXadesverifierException.
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_BlockedCertificateStorage(value == null ? null : (CertificateListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only view of the implementation's attached certificate storage, wrapped anew on
		/// each get.
		/// </summary>
		[Description("A collection of certificates included in the electronic signature.")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList Certificates
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_AttachedCertificateStorage();
                    return (val == null ? null : new CertificateList(val, true, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only view of the attached CRL storage, wrapped anew on each get.
		/// </summary>
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CRLList CRLs
        {
            get
            {
                try
                {
                    CRLListImpl val = this.obj.get_AttachedCRLStorage();
                    return (val == null ? null : new CRLList(val, true, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Settable certificate storage; the setter casts the given list's underlying object to
        /// CertificateListImpl before passing it on.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [Description("Additional certificates for chain validation.")]
        public CertificateList KnownCertificates
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_KnownCertificateStorage();
                    return (val == null ? null : new CertificateList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    // Null clears the storage in the implementation instead of being unwrapped.
                    this.obj.set_KnownCertificateStorage(value == null ? null : (CertificateListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Settable CRL storage, following the same wrap and unwrap rules as KnownCertificates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[Description("Additional CRLs for chain validation.")]
        public CRLList KnownCRLs
        {
            get
            {
                try
                {
                    CRLListImpl val = this.obj.get_KnownCRLStorage();
                    return (val == null ? null : new CRLList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_KnownCRLStorage(value == null ? null : (CRLListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Settable OCSP response storage, following the same wrap and unwrap rules as
		/// KnownCertificates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[Description("Additional OCSP responses for chain validation.")]
        public OCSPResponseList KnownOCSPs
        {
            get
            {
                try
                {
                    OCSPResponseListImpl val = this.obj.get_KnownOCSPStorage();
                    return (val == null ? null : new OCSPResponseList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_KnownOCSPStorage(value == null ? null : (OCSPResponseListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only view of the attached OCSP response storage, wrapped anew on each get.
		/// </summary>
		[Description("A collection of OCSP responses embedded into the signature.")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OCSPResponseList OCSPs
        {
            get
            {
                try
                {
                    OCSPResponseListImpl val = this.obj.get_AttachedOCSPStorage();
                    return (val == null ? null : new OCSPResponseList(val, true, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Getter-only: callers change proxy options on the returned ProxySettings wrapper rather
		/// than replacing the object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("XAdESVerifier")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("The proxy server settings.")]
        public ProxySettings Proxy
        {
            get
            {
                try
                {
                    ProxySettingsImpl val = this.obj.get_ProxySettings();
                    return (val == null ? null : new ProxySettings(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// By the ComponentModel naming convention, returning false keeps designer serialization
        /// from writing Proxy out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeProxy() {
            return false;
        }
		
        /// <summary>
        /// Read-only list of references, wrapped with the same true flag as the other getter-only
        /// lists.
        /// </summary>
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[Description("References covered by the signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public XMLReferenceList References
        {
            get
            {
                try
                {
                    XMLReferenceListImpl val = this.obj.get_References();
                    return (val == null ? null : new XMLReferenceList(val, true, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Returns a new Certificate wrapper over the implementation's signing certificate, or null
		/// when it has none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The certificate of the signature creator.")]
        public Certificate SigningCertificate
        {
            get
            {
                try
                {
                    CertificateImpl val = this.obj.get_SigningCertificate();
                    return (val == null ? null : new Certificate(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps designer serialization from writing SigningCertificate out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSigningCertificate() {
            return false;
        }
		
		/// <summary>
		/// Getter-only settings object; its values are changed through the returned wrapper.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings
        {
            get
            {
                try
                {
                    SocketSettingsImpl val = this.obj.get_SocketSettings();
                    return (val == null ? null : new SocketSettings(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps designer serialization from writing SocketSettings out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSocketSettings() {
            return false;
        }
		
		/// <summary>
		/// Wraps the implementation's current timestamp information, or returns null when there is
		/// none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Contains the timestamp which is being validated.")]
        public TimestampInfo Timestamp
        {
            get
            {
                try
                {
                    TimestampInfoImpl val = this.obj.get_Timestamp();
                    return (val == null ? null : new TimestampInfo(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps designer serialization from writing Timestamp out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeTimestamp() {
            return false;
        }

        /// <summary>
        /// Settable certificate chain, following the same wrap and unwrap rules as
        /// KnownCertificates.
        /// </summary>
        [Description("The TLS client certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("XAdESVerifier")]
        public CertificateList TLSClientChain
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_TLSClientChain();
                    return (val == null ? null : new CertificateList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_TLSClientChain(value == null ? null : (CertificateListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Getter-only chain wrapped with the true flag, like the other read-only lists.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The TLS server's certificate chain.")]
        [Category("XAdESVerifier")]
        public CertificateList TLSServerChain
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_TLSServerChain();
                    return (val == null ? null : new CertificateList(val, true, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Getter-only settings object; its values are changed through the returned wrapper.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("XAdESVerifier")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings
        {
            get
            {
                try
                {
                    TLSSettingsImpl val = this.obj.get_TLSSettings();
                    return (val == null ? null : new TLSSettings(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps designer serialization from writing TLSSettings out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeTLSSettings() {
            return false;
        }
		
        /// <summary>
        /// Settable certificate storage, following the same wrap and unwrap rules as
        /// KnownCertificates.
        /// </summary>
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TrustedCertificates
        {
            get
            {
                try
                {
                    CertificateListImpl val = this.obj.get_TrustedCertificateStorage();
                    return (val == null ? null : new CertificateList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_TrustedCertificateStorage(value == null ? null : (CertificateListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Returns a new Certificate wrapper over the TSA certificate, or null when the
		/// implementation has none.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The certificate of the Time Stamping Authority.")]
        public Certificate TSACertificate
        {
            get
            {
                try
                {
                    CertificateImpl val = this.obj.get_TSACertificate();
                    return (val == null ? null : new Certificate(val));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps designer serialization from writing TSACertificate out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeTSACertificate() {
            return false;
        }
		
        /// <summary>
        /// Settable namespace list; the setter casts the underlying object to XMLNamespaceListImpl,
        /// and null clears it.
        /// </summary>
        [Category("XAdESVerifier")]
        [Browsable(false)]
		[Description("Specifies namespaces for the XPath expression.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XMLNamespaceList XPathNamespaces
        {
            get
            {
                try
                {
                    XMLNamespaceListImpl val = this.obj.get_XPathNamespaces();
                    return (val == null ? null : new XMLNamespaceList(val, false, 0));
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_XPathNamespaces(value == null ? null : (XMLNamespaceListImpl)value.GetUnderlyingObject());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only result read straight from the implementation; it has no setter here.
		/// </summary>
		[DefaultValue(false)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The cumulative validity of all signatures.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllSignaturesValid
        {
            get
            {
                try
                {
                    return this.obj.get_AllSignaturesValid();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// The implementation returns an integer that is cast to the enum; C# allows undefined enum
		/// values, so an unexpected number passes through unchanged.
		/// </summary>
		[DefaultValue(XadesverifierCanonicalizationMethods.cxcmNone)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The XML canonicalization method that was used for signing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierCanonicalizationMethods CanonicalizationMethod
        {
            get
            {
                try
                {
                    return (XadesverifierCanonicalizationMethods) this.obj.get_CanonicalizationMethod();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Raw integer read straight from the implementation with no conversion.
		/// </summary>
		[DefaultValue(0)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The details of a certificate chain validation outcome.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChainValidationDetails
        {
            get
            {
                try
                {
                    return this.obj.get_ChainValidationDetails();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Integer result cast to XadesverifierChainValidationResults, with the same pass-through
		/// of unexpected values.
		/// </summary>
		[DefaultValue(XadesverifierChainValidationResults.cvtValid)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierChainValidationResults ChainValidationResult
        {
            get
            {
                try
                {
                    return (XadesverifierChainValidationResults) this.obj.get_ChainValidationResult();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only string read straight from the implementation.
		/// </summary>
		[DefaultValue("")]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Returns a signature's claimed signing time.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ClaimedSigningTime
        {
            get
            {
                try
                {
                    return this.obj.get_ClaimedSigningTime();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
        /// <summary>
        /// Both accessors forward directly; the constructor sets this to an empty string.
        /// </summary>
        [DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("A file containing the external data covered by a detached signature.")]
        public string DataFile
        {
            get
            {
                try
                {
                    return this.obj.get_DataFile();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_DataFile(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// The stream object is passed to and from the implementation as is, with no wrapping.
		/// </summary>
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Standalone data covered by the signature.")]
        [DefaultValue(null)]
        public Stream DataStream
        {
            get
            {
                try
                {
                    return this.obj.get_DataStream();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_DataStream(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Specifies XML encoding.")]
        public string Encoding
        {
            get
            {
                try
                {
                    return this.obj.get_Encoding();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_Encoding(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only string read straight from the implementation.
		/// </summary>
		[DefaultValue("Unknown")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("The hash algorithm used for signing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string HashAlgorithm
        {
            get
            {
                try
                {
                    return this.obj.get_HashAlgorithm();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Forwarded both ways; the constructor sets it to false.
		/// </summary>
		[DefaultValue(false)]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Makes the component tolerant to chain validation errors.")]
        public bool IgnoreChainValidationErrors
        {
            get
            {
                try
                {
                    return this.obj.get_IgnoreChainValidationErrors();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_IgnoreChainValidationErrors(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }

        /// <summary>
        /// The getter returns the implementation's array as given, while the setter stores a clone.
        /// </summary>
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] InputBytes
        {
            get
            {
                try
                {
                    return this.obj.get_InputBytes();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    // Cloning means later changes to the caller's array do not alter the input;
                    // null is passed as null.
                    this.obj.set_InputBytes(value == null ? null : (byte[]) value.Clone());
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("A path to the signed XML file.")]
        public string InputFile
        {
            get
            {
                try
                {
                    return this.obj.get_InputFile();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_InputFile(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// The stream object is passed to and from the implementation as is, with no wrapping.
		/// </summary>
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("A stream containing the signed document.")]
        [DefaultValue(null)]
        public Stream InputStream
        {
            get
            {
                try
                {
                    return this.obj.get_InputStream();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_InputStream(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only string read straight from the implementation.
		/// </summary>
		[DefaultValue("")]
		[Category("XAdESVerifier")]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("Indicates the most recent archival time of an archived signature.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LastArchivalTime
        {
            get
            {
                try
                {
                    return this.obj.get_LastArchivalTime();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Forwarded both ways; the constructor sets it to false.
		/// </summary>
		[DefaultValue(false)]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Switches the component to the offline mode.")]
        public bool OfflineMode
        {
            get
            {
                try
                {
                    return this.obj.get_OfflineMode();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_OfflineMode(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only: returns the implementation's array directly, without cloning.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Use this property to read the output the component object has produced.")]
        public byte[] OutputBytes
        {
            get
            {
                try
                {
                    return this.obj.get_OutputBytes();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("The file where the modified signed document will be saved.")]
        public string OutputFile
        {
            get
            {
                try
                {
                    return this.obj.get_OutputFile();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_OutputFile(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// The stream object is passed to and from the implementation as is, with no wrapping.
		/// </summary>
		[DefaultValue(null)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [Description("A stream where to save the modified signed document.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream OutputStream
        {
            get
            {
                try
                {
                    return this.obj.get_OutputStream();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_OutputStream(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        public string Profile
        {
            get
            {
                try
                {
                    return this.obj.get_Profile();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
			        this.obj.set_Profile(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Integer read from the implementation and cast to XadesverifierQualifieds.
		/// </summary>
		[DefaultValue(XadesverifierQualifieds.sqsUnknown)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Indicates a qualified electronic signature.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierQualifieds Qualified
        {
            get
            {
                try
                {
                    return (XadesverifierQualifieds) this.obj.get_Qualified();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Settable enum stored in the implementation as an int: the setter casts the enum to int
		/// and the getter casts back.
		/// </summary>
		[DefaultValue(XadesverifierRevocationChecks.crcAuto)]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Specifies the kind(s) of revocation check to perform.")]
        public XadesverifierRevocationChecks RevocationCheck
        {
            get
            {
                try
                {
                    return (XadesverifierRevocationChecks) this.obj.get_RevocationCheck();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_RevocationCheck((int) value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }

		/// <summary>
		/// Integer read from the implementation and cast to
		/// XadesverifierSignatureValidationResults.
		/// </summary>
		[DefaultValue(XadesverifierSignatureValidationResults.xsvValid)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Contains the signature validation result.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierSignatureValidationResults SignatureValidationResult
        {
            get
            {
                try
                {
					return (XadesverifierSignatureValidationResults) this.obj.get_SignatureValidationResult();
				}
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
        /// <summary>
        /// Read-only flag read straight from the implementation.
        /// </summary>
        [DefaultValue(false)]
		[Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Indicates whether or not the signature is timestamped.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Timestamped
        {
            get
            {
                try
                {
                    return this.obj.get_Timestamped();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only string read straight from the implementation.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Contains the certified signing time.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValidatedSigningTime
        {
            get
            {
                try
                {
                    return this.obj.get_ValidatedSigningTime();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only log text read straight from the implementation.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Contains the complete log of the certificate validation routine.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ValidationLog
        {
            get
            {
                try
                {
                    return this.obj.get_ValidationLog();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
        [Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("The time point at which signature validity is to be established.")]
        public string ValidationMoment
        {
            get
            {
                try
                {
                    return this.obj.get_ValidationMoment();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_ValidationMoment(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Read-only flag read straight from the implementation.
		/// </summary>
		[DefaultValue(false)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Specifies whether the document contains an advanced signature (XAdES).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool XAdESEnabled
        {
            get
            {
                try
                {
                    return this.obj.get_XAdESEnabled();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Integer read from the implementation and cast to XadesverifierXAdESForms.
		/// </summary>
		[DefaultValue(XadesverifierXAdESForms.xafUnknown)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Specifies which form of XAdES has been used.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierXAdESForms XAdESForm
        {
            get
            {
                try
                {
                    return (XadesverifierXAdESForms) this.obj.get_XAdESForm();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Unlike the read-only result properties around it, this one is settable; the enum crosses
		/// to the implementation as an int.
		/// </summary>
		[DefaultValue(XadesverifierXAdESVersions.xavUnknown)]
        [Category("XAdESVerifier")]
        [Browsable(false)]
        [Description("Specifies XAdES version.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public XadesverifierXAdESVersions XAdESVersion
        {
            get
            {
                try
                {
                    return (XadesverifierXAdESVersions) this.obj.get_XAdESVersion();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_XAdESVersion((int) value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
		/// <summary>
		/// Both accessors forward directly; the constructor sets this to an empty string.
		/// </summary>
		[DefaultValue("")]
		[Category("XAdESVerifier")]
        [Browsable(true)]
        [Description("Specifies the XML element containing the signature.")]
        public string XMLElement
        {
            get
            {
                try
                {
                    return this.obj.get_XMLElement();
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
            set
            {
                try
                {
                    this.obj.set_XMLElement(value);
                }
                catch (SBInternalException ex)
                {
                    throw new SecureBlackboxXadesverifierException(ex);
                }
            }
        }
		
        /// <summary>
        /// Synchronous form: loads the license if needed, forwards both arguments unchanged, and
        /// rethrows internal failures as SecureBlackboxXadesverifierException.
        /// </summary>
        public void AddTimestamp(int timestampType, string timestampServer)
        {
            // License gate shared by every operation: the first call on an instance whose license
            // is not yet loaded loads it with the stored key, possibly null, and sets rtk_pass so
            // later calls skip this step.
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.AddTimestamp(timestampType, timestampServer);
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Asynchronous form of AddTimestamp: it runs the same call on a task and reports the
        /// outcome through AddTimestampCompleted instead of throwing.
        /// </summary>
        public Task AddTimestampAsync(int timestampType, string timestampServer)
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            // Only one async operation may run per instance; a second call while asyncMethodName
            // is non-empty throws at once, before any task is started.
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            // Set before the task starts, so a second call made right after this one already sees
            // the busy state.
            asyncMethodName = "AddTimestampAsync";
            
			// Task.Factory.StartNew runs the lambda on the default scheduler; the arguments are
			// captured by the lambda.
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.AddTimestamp(timestampType, timestampServer);
                return;
            }
            catch (SBInternalException ex)
            {
                // An SBInternalException is stored rather than rethrown, so the task still
                // completes successfully and the failure reaches callers only through the
                // Completed event; other exception types fault the task.
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before the Completed event is raised, so a Completed handler can start
                // another async operation without being rejected.
                asyncMethodName = "";
                if (this.AddTimestampCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    // Error fields are filled only on failure; on success the args carry their
                    // default values.
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.AddTimestampCompleted((object)this, retEvent);
                }
            }
            });
        }

        /// <summary>
        /// Synchronous call with the same license gate and exception rewrapping as AddTimestamp.
        /// </summary>
        public void AddTimestampValidationData()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.AddTimestampValidationData();
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Async form following the AddTimestampAsync pattern, reporting through
        /// AddTimestampValidationDataCompleted.
        /// </summary>
        public Task AddTimestampValidationDataAsync()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            asyncMethodName = "AddTimestampValidationDataAsync";
            
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.AddTimestampValidationData();
                return;
            }
            catch (SBInternalException ex)
            {
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before the event, so the handler may start the next async operation.
                asyncMethodName = "";
                if (this.AddTimestampValidationDataCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.AddTimestampValidationDataCompleted((object)this, retEvent);
                }
            }
            });
        }

        /// <summary>
        /// Synchronous call with the same license gate and exception rewrapping as AddTimestamp.
        /// </summary>
        public void AddValidationDataRefs()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.AddValidationDataRefs();
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Async form following the AddTimestampAsync pattern, reporting through
        /// AddValidationDataRefsCompleted.
        /// </summary>
        public Task AddValidationDataRefsAsync()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            asyncMethodName = "AddValidationDataRefsAsync";
            
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.AddValidationDataRefs();
                return;
            }
            catch (SBInternalException ex)
            {
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before the event, so the handler may start the next async operation.
                asyncMethodName = "";
                if (this.AddValidationDataRefsCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.AddValidationDataRefsCompleted((object)this, retEvent);
                }
            }
            });
        }

        /// <summary>
        /// Synchronous call with the same license gate and exception rewrapping as AddTimestamp.
        /// </summary>
        public void AddValidationDataValues()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.AddValidationDataValues();
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Async form following the AddTimestampAsync pattern, reporting through
        /// AddValidationDataValuesCompleted.
        /// </summary>
        public Task AddValidationDataValuesAsync()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            asyncMethodName = "AddValidationDataValuesAsync";
            
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.AddValidationDataValues();
                return;
            }
            catch (SBInternalException ex)
            {
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before the event, so the handler may start the next async operation.
                asyncMethodName = "";
                if (this.AddValidationDataValuesCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.AddValidationDataValuesCompleted((object)this, retEvent);
                }
            }
            });
        }

        /// <summary>
        /// Reads a configuration value by name, after the same license gate as the operations.
        /// </summary>
        public string Config(string configurationString)
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
			
            // Exact, case-sensitive match: only "NodeID" is answered by SBUtils.GetNodeID without
            // the implementation, while "nodeid" or any other string goes to get_Config.
            if (configurationString == "NodeID") {
                return SBUtils.GetNodeID();
            }
            
            try
            {
                // The implementation's answer is returned unchanged; internal failures are
                // rewrapped below.
                string retval = this.obj.get_Config(configurationString);
                return retval;
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Synchronous verification: license gate, then the implementation's Verify, with internal
        /// failures rethrown as SecureBlackboxXadesverifierException; results are then read from
        /// properties such as AllSignaturesValid.
        /// </summary>
        public void Verify()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.Verify();
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Async form of Verify following the AddTimestampAsync pattern, reporting through
        /// VerifyCompleted.
        /// </summary>
        public Task VerifyAsync()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            asyncMethodName = "VerifyAsync";
            
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.Verify();
                return;
            }
            catch (SBInternalException ex)
            {
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before VerifyCompleted is raised, so the handler may start the next
                // async operation.
                asyncMethodName = "";
                if (this.VerifyCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.VerifyCompleted((object)this, retEvent);
                }
            }
            });
        }

        /// <summary>
        /// Detached-signature verification through the implementation's VerifyDetached, with the
        /// same license gate and exception rewrapping as Verify.
        /// </summary>
        public void VerifyDetached()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }
            try
            {
				this.obj.VerifyDetached();
            }
            catch (SBInternalException ex)
            {
                throw new SecureBlackboxXadesverifierException(ex);
            }
        }

        /// <summary>
        /// Async form of VerifyDetached following the AddTimestampAsync pattern, reporting through
        /// VerifyDetachedCompleted.
        /// </summary>
        public Task VerifyDetachedAsync()
        {
            if (!rtk_pass) {
                SBLicenseManager.LoadLicenseOnce(784, typeof (Xadesverifier), rtk);
                rtk_pass = true;
            }

            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
			
            asyncMethodName = "VerifyDetachedAsync";
            
			return Task.Factory.StartNew(() => {
            SBInternalException asyncEx = null;
            try {
				this.obj.VerifyDetached();
                return;
            }
            catch (SBInternalException ex)
            {
                asyncEx = ex;
                return;
            }
            finally
            {
                // Cleared before VerifyDetachedCompleted is raised, so the handler may start the
                // next async operation.
                asyncMethodName = "";
                if (this.VerifyDetachedCompleted != null)
                {
                    XadesverifierAsyncCompletedEventArgs retEvent = new XadesverifierAsyncCompletedEventArgs();
                    if (asyncEx != null)
                    {
                        retEvent._ErrorCode = asyncEx.GetErrorCode();
                        retEvent._Description = asyncEx.GetDescription();
                    }
                    
                    this.VerifyDetachedCompleted((object)this, retEvent);
                }
            }
            });
        }
    }
}
