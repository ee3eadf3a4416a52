/*
 * Wraps one sbx200bp instance, held in obj, behind a DTLS client component. Each public property
 * and method forwards to obj and rethrows its sbx200n exceptions as SecureBlackboxException or
 * SecureBlackboxDtlsclientException. obj calls back into the public Fire* methods, which raise the
 * matching events and route handler exceptions to OnError and then back to obj. Every operation
 * first runs the sbx200c.a call once per instance, guarded by rtk_pass. Each *Async method runs
 * the same synchronous obj call on a task, allows only one such call at a time through
 * asyncMethodName, and reports the result through a *Completed event.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
    public class Dtlsclient : IDisposable, sbx200bo, sbx200p {
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Created in the constructor and used by every member below; disposing the component
        /// disposes it.
        /// </summary>
        private sbx200bp obj;
        /// <summary>
        /// Passed to the sbx200bp constructor together with this, so the instance and this
        /// component share this lock object.
        /// </summary>
        private object syncObj = new object();
        /// <summary>
        /// Cached runtime license key, which RuntimeLicense reads and writes; null until one is
        /// supplied or fetched.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, operations skip the sbx200c.a call. It is set only after that call returns,
        /// so a call that throws leaves it false and the next operation tries again.
        /// </summary>
        private bool rtk_pass = false;
        private License lob = null;

	private static object httpCtx = null;
	private static object GetHttpContextBase() {
		return null;
	}
	private static object GetHttpContext() {
		try {
			return (httpCtx != null) ? httpCtx : GetHttpContextBase();
		} catch {
			return null;
		}
	}
	
        /// <summary>
        /// The three public convenience constructors all chain into the (container, rtk)
        /// constructor, passing null for whatever they omit.
        /// </summary>
        public Dtlsclient() : this((IContainer) null, (string)null) { }

        public Dtlsclient(string rtk) : this((IContainer) null, rtk) { }

        public Dtlsclient(IContainer container) : this(container, (string)null) { }

        /// <summary>
        /// Name of the *Async method still running, or "" when none is running. Each *Async method
        /// sets it before starting its task and clears it in the task's finally block, which limits
        /// the component to one outstanding async call.
        /// </summary>
        private string asyncMethodName = "";

	/// <summary>
	/// Builds obj, then settles rtk_pass: it is set immediately when sbx200r.d() is true, or when a
	/// non-null rtk is given, in which case rtk is also stored and passed to sbx200c.a and
	/// sbx200f.a. With rtk null and d() false, the flag stays false, and the first operation makes
	/// the sbx200c.a call with the null key.
	/// </summary>
	public Dtlsclient(IContainer container, string rtk) {
                // Registering with a design-time container lets the container dispose this
                // component along with itself.
                if (container != null) {
                        container.Add(this as IComponent);
                }
                sbx200f.a();            
            try {
						syncObj = new object();
                        obj = new sbx200bp(this,syncObj);
                    } catch (sbx200n) { }     
            // In this branch rtk is not stored, so RuntimeLicense will later fetch one on its
            // first read.
            if (sbx200r.d()) {
                rtk_pass = true;
            }else {
                if (rtk != null) {
                    this.rtk = rtk;
                    sbx200c.a(860, typeof(Dtlsclient), rtk);
                    rtk_pass = true;
                    sbx200f.a(rtk);            
                }
            }
        
	}

        /// <summary>
        /// Releases the objects this component owns, each guarded by a null check. lob is set back
        /// to null afterwards, so a second call skips it; obj is not reset, so a second call
        /// disposes it again.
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

        ///  Runtime license key (derived automatically from the development license).
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("DTLSClient")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        public string RuntimeLicense  {
            // Returns the cached key when it is non-empty. Otherwise it fetches one through the
            // ref overload of sbx200c.a, ignores any exception from that call, caches the result
            // and passes a non-empty result to sbx200f.a. The getter never returns null: a missing
            // key comes back as "".
            get {
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int err = 0; 
                    rtk = sbx200c.a(860, typeof(Dtlsclient), ref err); 
                    } catch (Exception) { }
                    if (!string.IsNullOrEmpty(rtk)) {
                        sbx200f.a(rtk);            
                    }
                    if (rtk != null) {
                        return rtk;
                    }
                    else {
                        return "";
                    }
                }
            // "-" is the only value that clears the key: it sets rtk to null and passes "" to
            // sbx200f.a. A null or empty value is ignored, so assigning "" leaves the previous key
            // in place.
            set {
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");                    
                }
                else if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx200f.a(rtk);                    
                }
            }            
         }    


	/// <summary>
	/// Standard dispose pattern: managed members are released only when disposing is true.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
                if (disposing) {
                       MyDispose();
                }
         }

        /// <summary>
        /// Releases the members, then tells the GC that finalization for this object is no longer
        /// needed.
        /// </summary>
        public void Dispose() {
                Dispose(true);
                GC.SuppressFinalize(this);
        }

	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	public delegate void OnSupercoreInterceptHandler(object sender, DtlsclientSupercoreInterceptEventArgs e);
	[Description("Fires when the server's TLS certificate has to be validated.")]
	public event OnCertificateValidateHandler OnCertificateValidate;
	public delegate void OnCertificateValidateHandler(object sender, DtlsclientCertificateValidateEventArgs e);
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, DtlsclientErrorEventArgs e);
	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;
	public delegate void OnExternalSignHandler(object sender, DtlsclientExternalSignEventArgs e);
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, DtlsclientNotificationEventArgs e);

	/// <summary>
	/// The five *Completed events are raised on the task thread started by the matching *Async
	/// method, not on the caller's thread. Their arguments carry an error code and description only
	/// when obj threw an sbx200n.
	/// </summary>
	public event OnConnectCompletedHandler ConnectCompleted;
	public delegate void OnConnectCompletedHandler(object sender, DtlsclientAsyncCompletedEventArgs e);
	public event OnDisconnectCompletedHandler DisconnectCompleted;
	public delegate void OnDisconnectCompletedHandler(object sender, DtlsclientAsyncCompletedEventArgs e);
	public event OnReceiveAllDataCompletedHandler ReceiveAllDataCompleted;
	public delegate void OnReceiveAllDataCompletedHandler(object sender, DtlsclientAsyncCompletedEventArgs e);
	public event OnSendDataCompletedHandler SendDataCompleted;
	public delegate void OnSendDataCompletedHandler(object sender, DtlsclientAsyncCompletedEventArgs e);
	public event OnSendTextCompletedHandler SendTextCompleted;
	public delegate void OnSendTextCompletedHandler(object sender, DtlsclientAsyncCompletedEventArgs e);
	///  Gets or sets an object that can be used to synchronize access to this component.
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // Both accessors go straight to obj; the setter has to cast to sbx200t to reach h.
            get { return this.obj.ft(); }
            set {((sbx200t)obj).h(value); }
        }
	

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId,string id,object sbbObj) {
		// Skips all work when nothing is subscribed. A handler exception is wrapped in an sbx200n
		// with code -1 and a message naming the event, shown to OnError if subscribed, and then
		// handed to obj through sbx200t.a, so it never escapes into the caller of this method.
		if (OnSupercoreIntercept != null) {             
			DtlsclientSupercoreInterceptEventArgs e = new DtlsclientSupercoreInterceptEventArgs();
			e.Charset = obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			}
			catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					DtlsclientErrorEventArgs eError = new DtlsclientErrorEventArgs();
					eError._ErrorCode = exCast.a();
					eError._Description = exCast.b();
					OnError(this, eError);
				}
				((sbx200t)obj).a(exCast);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireCertificateValidate(string address,bool[] accept) {
		// accept is a one-element array used as an in/out value. The handler sees accept[0] as its
		// starting _Accept, and whatever _Accept holds afterwards is written back, even when the
		// handler threw. With no subscriber, accept[0] is left exactly as passed.
		if (OnCertificateValidate != null) {             
			DtlsclientCertificateValidateEventArgs e = new DtlsclientCertificateValidateEventArgs();
			e.Charset = obj.ar();
			e._Address = address;
			e._Accept = accept[0];
			try {
				OnCertificateValidate(this, e);
			}
			catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
				if (OnError != null) {
					DtlsclientErrorEventArgs eError = new DtlsclientErrorEventArgs();
					eError._ErrorCode = exCast.a();
					eError._Description = exCast.b();
					OnError(this, eError);
				}
				((sbx200t)obj).a(exCast);
			}
			accept[0] = e._Accept;
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode,string description) {
		// Unlike the other Fire* methods, an exception thrown by the OnError handler itself is not
		// sent back to OnError, which avoids re-entering the same failing handler. It goes only to
		// sbx200t.a.
		if (OnError != null) {             
			DtlsclientErrorEventArgs e = new DtlsclientErrorEventArgs();
			e.Charset = obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			}
			catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				((sbx200t)obj).a(exCast);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId,string hashAlgorithm,string pars,string data,string[] signedData) {
		// Works like FireCertificateValidate: signedData[0] seeds the handler's _SignedData, and
		// the handler's value replaces it afterwards, also after a handler exception. The other
		// four arguments are input only.
		if (OnExternalSign != null) {             
			DtlsclientExternalSignEventArgs e = new DtlsclientExternalSignEventArgs();
			e.Charset = obj.ar();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try {
				OnExternalSign(this, e);
			}
			catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					DtlsclientErrorEventArgs eError = new DtlsclientErrorEventArgs();
					eError._ErrorCode = exCast.a();
					eError._Description = exCast.b();
					OnError(this, eError);
				}
				((sbx200t)obj).a(exCast);
			}
			signedData[0] = e._SignedData;
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID,string eventParam) {
		// Passes eventID and eventParam through unchanged; nothing is written back to the caller.
		if (OnNotification != null) {             
			DtlsclientNotificationEventArgs e = new DtlsclientNotificationEventArgs();
			e.Charset = obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			}
			catch (Exception ex) {
				sbx200n exCast = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					DtlsclientErrorEventArgs eError = new DtlsclientErrorEventArgs();
					eError._ErrorCode = exCast.a();
					eError._Description = exCast.b();
					OnError(this, eError);
				}
				((sbx200t)obj).a(exCast);
			}
		}
	}

	/// The certificates that must be rejected as trust anchors.
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Description("The certificates that must be rejected as trust anchors.")]
	[Category("DTLSClient")]
	public CertificateList BlockedCertificates {
		// Each read builds a new CertificateList around the object that obj.dv() returns; a null
		// result gives null rather than an empty list.
		get {
			try {
				sbx200u retVal = obj.dv();
				return (retVal == null) ? null : new CertificateList(retVal,false,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
		set {
			try {
				// A null value is passed on as null; otherwise the list's underlying sbx200u
				// object is handed to obj. The same pattern repeats in every list setter below.
				obj.c((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// The TLS client certificate chain.
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The TLS client certificate chain.")]    
		[Category("DTLSClient")]
		public CertificateList ClientChain {
	    	get {
		    	try {
			    	// Same wrapping as BlockedCertificates, using obj.dy() and obj.d for this
			    	// chain.
			    	sbx200u retVal = obj.dy();
				    return (retVal == null) ? null : new CertificateList(retVal,false,0);
            	}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}       
	    	}
		    set {
	            try {
	                obj.d((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
		    	}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
            }
         }

	/// Returns the details of the underlying network connection.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Returns the details of the underlying network connection.")]
	[Category("DTLSClient")]
	public ConnectionInfo ConnectionInfo {
		get {
			try {
				// The settings-style properties (ConnectionInfo, ExternalCrypto, SocketSettings,
				// TLSSettings) rethrow as SecureBlackboxDtlsclientException, while the
				// certificate, CRL and OCSP lists rethrow as SecureBlackboxException.
				sbx200br retVal = obj.d3();
				return (retVal == null) ? null : new ConnectionInfo(retVal);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo() {
    	// Under the designer's ShouldSerialize naming convention, returning false keeps this
    	// property out of generated designer code.
    	return false;
	}

	/// Provides access to external signing and DC parameters.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
	[Description("Provides access to external signing and DC parameters.")]
	[Category("DTLSClient")]
	public ExternalCrypto ExternalCrypto {
	    get {
	    	try {
		    	// Returns a new ExternalCrypto wrapper on each read, so settings must be changed
		    	// through the returned object, not by assigning the property.
		    	sbx200ab retVal = obj.d4();
			    return (retVal == null) ? null : new ExternalCrypto(retVal);
            }
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
	    }
    }
	[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
    	return false;
	}

	/// Additional certificates for chain validation.
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional certificates for chain validation.")]
	[Category("DTLSClient")]
	public CertificateList KnownCertificates {
		get {
			try {
				// The setter below casts obj to sbx200bq, and its argument is cast to sbx200u.
				// That argument cast picks which overload is called: KnownCRLs, KnownOCSPs and
				// TrustedCertificates call an overload with the same name, a, and differ only in
				// the argument type.
				sbx200u retVal = obj.du();
				return (retVal == null) ? null : new CertificateList(retVal,false,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
		set {
			try {
				((sbx200bq)this.obj).b((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// Additional CRLs for chain validation.
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional CRLs for chain validation.")]
	[Category("DTLSClient")]
	public CRLList KnownCRLs {
		get {
			try {
				// Reads through obj.dw(); the setter passes an sbx200ac, which selects the a
				// overload that takes CRLs.
				sbx200ac retVal = obj.dw();
				return (retVal == null) ? null : new CRLList(retVal,false,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
		set {
			try {
				((sbx200bq)this.obj).a((value == null) ? null : (sbx200ac) value.GetUnderlyingObject());
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// Additional OCSP responses for chain validation.
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional OCSP responses for chain validation.")]
	[Category("DTLSClient")]
	public OCSPResponseList KnownOCSPs {
		get {
			try {
				// Reads through obj.dx(); the setter passes an sbx200ad, which selects the OCSP
				// overload of a.
				sbx200ad retVal = obj.dx();
				return (retVal == null) ? null : new OCSPResponseList(retVal,false,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
		set {
			try {
				((sbx200bq)this.obj).a((value == null) ? null : (sbx200ad) value.GetUnderlyingObject());
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// The TLS server's certificate chain.
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The TLS server's certificate chain.")]
	[Category("DTLSClient")]
	public CertificateList ServerChain {
		get {
			try {
				// This property is read-only, and unlike the other lists it passes true as the
				// second CertificateList constructor argument.
				sbx200u retVal = obj.dz();
				return (retVal == null) ? null : new CertificateList(retVal,true,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
	}

	/// Manages network connection settings.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Description("Manages network connection settings.")]
	[Category("DTLSClient")]
	public SocketSettings SocketSettings {
	    get {
	    	try {
		    	// Returns a new SocketSettings wrapper on each read; its changes go to the object
		    	// held by obj.
		    	sbx200af retVal = obj.d1();
			    return (retVal == null) ? null : new SocketSettings(retVal);
            }
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
	    }
    }
	[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
    	return false;
	}

	/// Manages TLS layer settings.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
	[Description("Manages TLS layer settings.")]
	[Category("DTLSClient")]
	public TLSSettings TLSSettings {
	    get {
	    	try {
		    	// Returns a new TLSSettings wrapper on each read, in the same way as
		    	// SocketSettings.
		    	sbx200ag retVal = obj.d2();
			    return (retVal == null) ? null : new TLSSettings(retVal);
            }
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
	    }
    }
	[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
    	return false;
	}

	/// A list of trusted certificates for chain validation.
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A list of trusted certificates for chain validation.")]
	[Category("DTLSClient")]
	public CertificateList TrustedCertificates {
		get {
			try {
				// The setter's sbx200u argument type selects this overload of a, not the overloads
				// used by KnownCRLs and KnownOCSPs.
				sbx200u retVal = obj.dt();
				return (retVal == null) ? null : new CertificateList(retVal,false,0);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}       
		}
		set {
			try {
				((sbx200bq)this.obj).a((value == null) ? null : (sbx200u) value.GetUnderlyingObject());
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// Indicates whether the connection is active.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Indicates whether the connection is active.")]
	[DefaultValue(false)]
	[Category("DTLSClient")]
	public bool Connected {
		get {
			try {
				// Queried live from obj on every read; the value is not cached here.
				return obj.k();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
    }

	/// Indicates the endpoint where the error originates from.
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Indicates the endpoint where the error originates from.")]
	[DefaultValue(DtlsclientErrorOrigins.eoLocal)]
	[Category("DTLSClient")]
	public DtlsclientErrorOrigins ErrorOrigin {
		get {
			try {
				// The int from obj is cast to the enum without a range check, so a value outside
				// the enum passes through unchanged.
				return (DtlsclientErrorOrigins) obj.m();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
		set {
		    try {
    		        // The (int) cast selects this overload of c, separate from the sbx200u
    		        // overload used by the BlockedCertificates setter.
    		        obj.c((int)value);
    		}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}
	    }
	}

	/// The severity of the error that happened.
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("The severity of the error that happened.")]
	[DefaultValue(DtlsclientErrorSeverities.esWarning)]
	[Category("DTLSClient")]
	public DtlsclientErrorSeverities ErrorSeverity {
		get {
			try {
				return (DtlsclientErrorSeverities) obj.n();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
		set {
		    try {
    		        // The int overload of d is used here, while ClientChain uses the sbx200u
    		        // overload.
    		        obj.d((int)value);
    		}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}
	    }
	}

	/// A memory buffer where the incoming data is collected.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("A memory buffer where the incoming data is collected.")]
	[Category("DTLSClient")]
	public byte[] OutputBytes {
		get {
			try {
				// Returns whatever array obj.o() gives, on each read; nothing is copied or cleared
				// here.
				return obj.o();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
    }

	/// A string where the incoming data is collected.
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("A string where the incoming data is collected.")]
	[DefaultValue("")]
	[Category("DTLSClient")]
	public string OutputString {
		get {
			try {
				return obj.p();
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxDtlsclientException(ex);
			}       
		}
    }

	/// Performs a runtime configuration.
	public string Config(string configurationString) {
       // The same one-time sbx200c.a gate opens every operation below. It uses rtk, which may
       // still be null when no key was supplied.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        // The exact string "NodeID" is answered by sbx200d.a() and never reaches obj; any other
        // string, including null, goes to obj.ce.
        if (configurationString == "NodeID") {
            return sbx200d.a();
        }
        try {
            return obj.ce(configurationString);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Connects to the specified endpoint.
	public void Connect(string address,int port) {
       // Synchronous: it blocks until obj.b returns and rethrows any sbx200n as
       // SecureBlackboxDtlsclientException.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.b(address,port);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Connects to the specified endpoint.
	public System.Threading.Tasks.Task ConnectAsync(string address,int port) {
	    if (!rtk_pass) { 
            sbx200c.a(860, typeof(Dtlsclient), rtk); 
            rtk_pass = true; 
        }
		// The busy check runs on the caller's thread, so a second async call throws
		// InvalidOperationException directly instead of returning a faulted task. For example,
		// calling ConnectAsync while SendDataAsync runs reports 'SendDataAsync'.
		if (!string.IsNullOrEmpty(this.asyncMethodName)) {
    		throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}
		this.asyncMethodName = "ConnectAsync";
		// An sbx200n from obj is captured, not rethrown, so the returned task completes normally.
		// Callers must check the error code in ConnectCompleted rather than the task's status.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n ex = null;
			try {
				obj.b(address,port);
			}
			catch (sbx200n e) { ex = e; }
			finally {
				// The flag is cleared before the event fires, so a ConnectCompleted handler can
				// start the next async call without hitting the busy check.
				this.asyncMethodName = "";
				if (ConnectCompleted != null) {
					DtlsclientAsyncCompletedEventArgs args = new DtlsclientAsyncCompletedEventArgs();
					if (ex != null) {
    					args._ErrorCode = ex.a();
    					args._Description = ex.b();
					}
					ConnectCompleted(this, args);
				}
			}
		});
   	}

	/// Shuts down the TLS layer and closes the network connection.
	public void Disconnect() {
       // Synchronous counterpart of DisconnectAsync; both call obj.h().
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.h();}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Shuts down the TLS layer and closes the network connection.
	public System.Threading.Tasks.Task DisconnectAsync() {
	    if (!rtk_pass) { 
            sbx200c.a(860, typeof(Dtlsclient), rtk); 
            rtk_pass = true; 
        }
		if (!string.IsNullOrEmpty(this.asyncMethodName)) {
    		throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}
		this.asyncMethodName = "DisconnectAsync";
		// Same structure as ConnectAsync: a failure reaches the caller only through
		// DisconnectCompleted's error fields.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n ex = null;
			try {
				obj.h();
			}
			catch (sbx200n e) { ex = e; }
			finally {
				this.asyncMethodName = "";
				if (DisconnectCompleted != null) {
					DtlsclientAsyncCompletedEventArgs args = new DtlsclientAsyncCompletedEventArgs();
					if (ex != null) {
    					args._ErrorCode = ex.a();
    					args._Description = ex.b();
					}
					DisconnectCompleted(this, args);
				}
			}
		});
   	}

	/// Receives a specified amount of data.
	public void ReceiveAllData(int size) {
       // Blocks in obj.b(size). ReceiveData uses obj.a(size) instead, and the two are not
       // interchangeable.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.b(size);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Receives a specified amount of data.
	public System.Threading.Tasks.Task ReceiveAllDataAsync(int size) {
	    if (!rtk_pass) { 
            sbx200c.a(860, typeof(Dtlsclient), rtk); 
            rtk_pass = true; 
        }
		if (!string.IsNullOrEmpty(this.asyncMethodName)) {
    		throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}
		this.asyncMethodName = "ReceiveAllDataAsync";
		// As in ConnectAsync, the received data is not returned by the task; read it from
		// OutputBytes or OutputString after ReceiveAllDataCompleted fires.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n ex = null;
			try {
				obj.b(size);
			}
			catch (sbx200n e) { ex = e; }
			finally {
				this.asyncMethodName = "";
				if (ReceiveAllDataCompleted != null) {
					DtlsclientAsyncCompletedEventArgs args = new DtlsclientAsyncCompletedEventArgs();
					if (ex != null) {
    					args._ErrorCode = ex.a();
    					args._Description = ex.b();
					}
					ReceiveAllDataCompleted(this, args);
				}
			}
		});
   	}

	/// Initiates a non-blocking data read operation.
	public void ReceiveData(int size) {
       // Has no async counterpart and calls obj.a(size), unlike ReceiveAllData's obj.b(size).
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.a(size);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Sends raw data over the TLS connection.
	public void SendData(byte[] buffer) {
       // The buffer is passed to obj.a as given; the call does not copy it, so it should not
       // change until the call returns.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.a(buffer);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Sends raw data over the TLS connection.
	public System.Threading.Tasks.Task SendDataAsync(byte[] buffer) {
	    if (!rtk_pass) { 
            sbx200c.a(860, typeof(Dtlsclient), rtk); 
            rtk_pass = true; 
        }
		if (!string.IsNullOrEmpty(this.asyncMethodName)) {
    		throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}
		this.asyncMethodName = "SendDataAsync";
		// The lambda captures buffer itself, not a copy, so changes made to the array before the
		// task runs are visible to obj.a.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n ex = null;
			try {
				obj.a(buffer);
			}
			catch (sbx200n e) { ex = e; }
			finally {
				this.asyncMethodName = "";
				if (SendDataCompleted != null) {
					DtlsclientAsyncCompletedEventArgs args = new DtlsclientAsyncCompletedEventArgs();
					if (ex != null) {
    					args._ErrorCode = ex.a();
    					args._Description = ex.b();
					}
					SendDataCompleted(this, args);
				}
			}
		});
   	}

	/// Sends 1 byte of data to the peer.
	public bool SendKeepAlive() {
       // Returns obj.j()'s result directly. An sbx200n is rethrown as
       // SecureBlackboxDtlsclientException, not mapped to false.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            return obj.j();}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Sends a string over a TLS connection.
	public void SendText(string text) {
       // Text goes to obj.b(string); the other b overloads (address/port and size) are chosen by
       // their argument types.
       if (!rtk_pass) { 
           sbx200c.a(860, typeof(Dtlsclient), rtk); 
           rtk_pass = true; 
       }
        try {
            obj.b(text);}
        catch(sbx200n ex) {
            throw new SecureBlackboxDtlsclientException(ex);
        }
   	}

	/// Sends a string over a TLS connection.
	public System.Threading.Tasks.Task SendTextAsync(string text) {
	    if (!rtk_pass) { 
            sbx200c.a(860, typeof(Dtlsclient), rtk); 
            rtk_pass = true; 
        }
		if (!string.IsNullOrEmpty(this.asyncMethodName)) {
    		throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
		}
		this.asyncMethodName = "SendTextAsync";
		// Same pattern as SendDataAsync. The flag is cleared in finally whatever the outcome, so
		// one failed send does not block later async calls.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n ex = null;
			try {
				obj.b(text);
			}
			catch (sbx200n e) { ex = e; }
			finally {
				this.asyncMethodName = "";
				if (SendTextCompleted != null) {
					DtlsclientAsyncCompletedEventArgs args = new DtlsclientAsyncCompletedEventArgs();
					if (ex != null) {
    					args._ErrorCode = ex.a();
    					args._Description = ex.b();
					}
					SendTextCompleted(this, args);
				}
			}
		});
   	}

}


}
