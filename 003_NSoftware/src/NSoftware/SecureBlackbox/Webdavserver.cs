/*
 * Presents a WebDAV server component built around one inner sbx200g2 object, created in the
 * constructor with this instance and a private lock object. Most properties and methods forward to
 * that object and rethrow its sbx200n exceptions as SecureBlackbox exception types. The
 * constructor pushes a starting value into each configurable setting and may record a runtime key
 * in rtk. Public methods run a one-time check through sbx200c.a, guarded by rtk_pass, before
 * delegating. The public Fire methods raise the matching events, pass in/out values through
 * one-element arrays, and send handler exceptions to OnError and then to obj; StartAsync and
 * StopAsync share one pending-call slot.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;

    /// <summary>
    /// obj is assigned only in the constructor and never replaced, so every member below talks to
    /// the same inner object until Dispose.
    /// </summary>
    public class Webdavserver : IDisposable, sbx200g1, sbx200ca, sbx200p {
        /// <summary>
        /// Inner object behind the properties, methods and Fire helpers; its constructor receives
        /// this instance and syncObj.
        /// </summary>
        private sbx200g2 obj;
        /// <summary>
        /// Private lock object, created before obj because obj's constructor takes it; SyncRoot
        /// goes through obj rather than returning this field.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key text, or null when none is set. It is filled from the constructor argument,
        /// the RuntimeLicense setter or the getter's lookup, and it is what the first-call check
        /// passes to sbx200c.a.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Starts false and is only ever set to true, so the first-call check in the public methods
        /// runs at most once per instance.
        /// </summary>
        private bool rtk_pass;
        /// <summary>
        /// Released and set back to null by MyDispose when it holds an object.
        /// </summary>
        private System.ComponentModel.License lob;

        private static readonly Object licenseManagerLock = new Object();

        /// <summary>
        /// Static slot that GetHttpContext consults first; when it is null the lookup falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static Object httpCtx = null;

        /// <summary>
        /// Returns null unconditionally.
        /// </summary>
        private static Object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Yields httpCtx if set, otherwise the base lookup. Any exception during the lookup is
        /// swallowed and turned into null, so callers only need a null test.
        /// </summary>
        private static Object GetHttpContext()
        {
            try
            {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// No container and no key. rtk_pass stays false unless sbx200r.d() reports true, so the
        /// first public method call runs the check with whatever rtk holds by then, null if
        /// RuntimeLicense was never set.
        /// </summary>
        public Webdavserver()
            : this(null, null) {
        }

        /// <summary>
        /// With a key, the main constructor stores it and runs the check at once, so later method
        /// calls skip it. If sbx200r.d() returns true first, the key is not stored at all.
        /// </summary>
        public Webdavserver(String rtk)
            : this(null, rtk) {
        }

        /// <summary>
        /// Container only, no key; behaves like the parameterless form apart from registering with
        /// the container.
        /// </summary>
        public Webdavserver(System.ComponentModel.IContainer container)
            : this(container, null) {
        }
    
        /// <summary>
        /// Name of the async call in flight, or empty when none. StartAsync and StopAsync both test
        /// and set it, and their tasks clear it in a finally block, so one slot covers both
        /// methods.
        /// </summary>
        private string asyncMethodName = "";
    
        public Webdavserver(System.ComponentModel.IContainer container,String rtk)
            {
                // A System.ComponentModel container disposes the components added to it, which
                // ties this component's cleanup to the container's.
                if (container != null) {
                    container.Add(this as IComponent);
                }
                // Called with no arguments before obj exists; the one-argument form of sbx200f.a
                // is used later wherever a key is stored.
                sbx200f.a();
            // Each setting receives the value its property's DefaultValue attribute declares,
            // through the same overload that property's setter calls. For example, obj.e(80) is
            // exactly what Port = 80 calls, so the designer's reset value matches a new instance.
            // An sbx200n thrown inside this block is caught, which skips the remaining settings
            // but lets construction continue to the key handling.
            try {
                // Must exist before obj, which receives it in its constructor.
                syncObj = new object();
                obj = new sbx200g2(this, syncObj);
                obj.a(false); //AuthBasic
                obj.b(false); //AuthDigest
                obj.a(20); //AuthDigestExpire
                obj.c("SecureBlackbox"); //AuthRealm
                obj.a(""); //DocumentRoot
                obj.l(""); //Host
                obj.b(600); //MetadataFlushTimeout
                obj.b(""); //MetadataRoot
                obj.e(80); //Port
                obj.f(0); //PortRangeFrom
                obj.g(0); //PortRangeTo
                obj.f(false); //UseTLS
                obj.m("SecureBlackbox"); //WebsiteName
            } catch (sbx200n e) {}
            // When sbx200r.d() is true no key is needed: rtk_pass is set and the method returns
            // before any rtk argument is looked at.
            if (sbx200r.d()) {
         rtk_pass = true;
         return;
      }
      // With a key, it is stored, checked here through sbx200c.a with the same 699 and type used
      // everywhere else, and then passed to sbx200f.a. Setting rtk_pass stops the public methods
      // from repeating the check.
      if (rtk != null) {
         this.rtk = rtk;
         sbx200c.a(699,typeof(Webdavserver),rtk);
         rtk_pass = true;
         sbx200f.a(rtk);
         return;
      }
         }
        
        /// <summary>
        /// Releases lob first and clears it, then disposes obj. The null test on obj covers a
        /// construction in which creating obj threw an sbx200n that was caught, leaving obj
        /// unassigned.
        /// </summary>
        private void  MyDispose() {
            if(lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if(obj != null)
            obj.Dispose();
        }
        
        /// <summary>
        /// Browsable(false) hides the key from the property grid, while Content serialization still
        /// lets the designer write it. DefaultValue("") marks an empty key as the unset state.
        /// </summary>
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        [System.ComponentModel.Category("WebDAVServer")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Browsable(false)]
        public string RuntimeLicense {
            // A stored non-empty key is returned as is. Otherwise sbx200c.a(699, type, ref
            // returnCode) is asked for one, and any exception from that call is swallowed. A
            // non-empty result is cached in rtk and also passed to sbx200f.a. The getter never
            // returns null: with nothing found it yields an empty string.
            get { 
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int returnCode = 0;
                    rtk = sbx200c.a(699, typeof(Webdavserver), ref returnCode);
                } catch (System.Exception e) {
                }
                if (!String.IsNullOrEmpty(rtk)) {
                    sbx200f.a(rtk);
                }
                return rtk != null ? rtk : "";
            }
            // The single character "-" clears the key: rtk becomes null and sbx200f.a receives an
            // empty string, so the next read looks a key up again through sbx200c.a. A null or
            // empty value changes nothing, so assigning "" does not clear a stored key. rtk_pass
            // is left alone, so a key set after the first method call never reaches the first-call
            // check.
            set {
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                    return;
                }
                if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx200f.a(rtk);
                }
            }
        }

        /// <summary>
        /// Only the disposing path releases anything; a call with false does nothing. Subclasses
        /// can override this method to add their own cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing)
            {
                MyDispose();
            }
        }

        /// <summary>
        /// IDisposable entry point: it runs the disposing path and tells the garbage collector that
        /// finalization is not needed for this object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both accessors forward straight to obj, with no first-call check and no exception
        /// translation, unlike the other properties.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                return obj.ft();
            }
            set {
                obj.h(value);
            }
        }

        /// <summary>
        /// Each event has its own delegate type taking the sender and a Webdavserver event-args
        /// object. In this class they are raised only by the Fire methods further down, which skip
        /// building arguments when no handler is attached.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnSupercoreInterceptHandler(object sender, WebdavserverSupercoreInterceptEventArgs e);

        [Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;
        public delegate void OnAcceptHandler(object sender, WebdavserverAcceptEventArgs e);

        [Description("Fires when a connected client makes an authentication attempt.")]
        public event OnAuthAttemptHandler OnAuthAttempt;
        public delegate void OnAuthAttemptHandler(object sender, WebdavserverAuthAttemptEventArgs e);

        [Description("Fires before a DAV request is processed.")]
        public event OnBeforeRequestHandler OnBeforeRequest;
        public delegate void OnBeforeRequestHandler(object sender, WebdavserverBeforeRequestEventArgs e);

        [Description("Fires when a client certificate needs to be validated.")]
        public event OnCertificateValidateHandler OnCertificateValidate;
        public delegate void OnCertificateValidateHandler(object sender, WebdavserverCertificateValidateEventArgs e);

        [Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;
        public delegate void OnConnectHandler(object sender, WebdavserverConnectEventArgs e);

        [Description("Supplies a data chunk received from a client.")]
        public event OnDataHandler OnData;
        public delegate void OnDataHandler(object sender, WebdavserverDataEventArgs e);

        [Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;
        public delegate void OnDisconnectHandler(object sender, WebdavserverDisconnectEventArgs e);

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, WebdavserverErrorEventArgs e);

        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;
        public delegate void OnExternalSignHandler(object sender, WebdavserverExternalSignEventArgs e);

        [Description("Reports a file access error to the application.")]
        public event OnFileErrorHandler OnFileError;
        public delegate void OnFileErrorHandler(object sender, WebdavserverFileErrorEventArgs e);

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, WebdavserverNotificationEventArgs e);

        [Description("Reflects a quota enquiry by a client.")]
        public event OnQueryQuotaHandler OnQueryQuota;
        public delegate void OnQueryQuotaHandler(object sender, WebdavserverQueryQuotaEventArgs e);

        [Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;
        public delegate void OnTLSEstablishedHandler(object sender, WebdavserverTLSEstablishedEventArgs e);

        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;
        public delegate void OnTLSPSKHandler(object sender, WebdavserverTLSPSKEventArgs e);

        [Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
        public delegate void OnTLSShutdownHandler(object sender, WebdavserverTLSShutdownEventArgs e);

        /// <summary>
        /// Raised from StartAsync's worker task, not on the caller's thread, once the start attempt
        /// has finished either way. StopCompleted below does the same for StopAsync.
        /// </summary>
        public event OnStartCompletedHandler StartCompleted;
        
        public delegate void OnStartCompletedHandler(object sender, WebdavserverAsyncCompletedEventArgs e);
        
        public event OnStopCompletedHandler StopCompleted;
        
        public delegate void OnStopCompletedHandler(object sender, WebdavserverAsyncCompletedEventArgs e);

        /// <summary>
        /// EditorBrowsable(Never) hides the Fire methods from IntelliSense, but they remain public.
        /// Each follows one pattern: return at once when no handler is attached; otherwise fill
        /// fresh args, including Charset from obj.ar(), and invoke the handler. On any exception
        /// the method wraps it in an sbx200n with code -1 and a message naming the event, reports
        /// that to OnError if attached, and then hands it to obj cast to sbx200t.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
            if (OnSupercoreIntercept != null) {
                WebdavserverSupercoreInterceptEventArgs e = new WebdavserverSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;
                e._id = id;
                // The args field refers to the caller's object itself, not a copy.
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                } catch (Exception ex2) {
                    // The wrapped message is the fixed event-specific prefix followed by the
                    // handler exception's own Message. The original exception is kept as the first
                    // constructor argument.
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(String remoteAddress, int remotePort, Boolean[] accept) {
            if (OnAccept != null) {
                WebdavserverAcceptEventArgs e = new WebdavserverAcceptEventArgs();
                e.Charset = obj.ar();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // Only element 0 is read or written, so callers must pass an array with at least
                // one element, or this line throws IndexOutOfRangeException before any handler
                // runs.
                e._Accept = accept[0];
                try {
                    OnAccept(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Accept event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                // When no handler is attached the method returned early, and accept[0] keeps the
                // caller's value.
                accept[0] = e._Accept;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthAttempt(long connectionID, String username, String password, Boolean[] allow) {
            if (OnAuthAttempt != null) {
                WebdavserverAuthAttemptEventArgs e = new WebdavserverAuthAttemptEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._Username = username;
                e._Password = password;
                e._Allow = allow[0];
                try {
                    OnAuthAttempt(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                // Written back whether or not the handler changed Allow, including after a handler
                // exception has been reported.
                allow[0] = e._Allow;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireBeforeRequest(long connectionID, String HTTPMethod, String URL, Boolean[] accept) {
            if (OnBeforeRequest != null) {
                WebdavserverBeforeRequestEventArgs e = new WebdavserverBeforeRequestEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._HTTPMethod = HTTPMethod;
                e._URL = URL;
                e._Accept = accept[0];
                try {
                    OnBeforeRequest(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the BeforeRequest event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                accept[0] = e._Accept;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCertificateValidate(long connectionID, Boolean[] accept) {
            if (OnCertificateValidate != null) {
                WebdavserverCertificateValidateEventArgs e = new WebdavserverCertificateValidateEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    OnCertificateValidate(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                accept[0] = e._Accept;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, String remoteAddress, int remotePort) {
            if (OnConnect != null) {
                WebdavserverConnectEventArgs e = new WebdavserverConnectEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try {
                    OnConnect(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Connect event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer) {
            if (OnData != null) {
                WebdavserverDataEventArgs e = new WebdavserverDataEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    OnData(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Data event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null) {
                WebdavserverDisconnectEventArgs e = new WebdavserverDisconnectEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnDisconnect(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Disconnect event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, String description) {
            if (OnError != null) {
                WebdavserverErrorEventArgs e = new WebdavserverErrorEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Error event handler: " + ex2.Message);
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
            if (OnExternalSign != null) {
                WebdavserverExternalSignEventArgs e = new WebdavserverExternalSignEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                // Copied back even if the handler threw, so a partly set value can reach the
                // caller.
                signedData[0] = e._SignedData;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFileError(long connectionID, String fileName, int errorCode) {
            if (OnFileError != null) {
                WebdavserverFileErrorEventArgs e = new WebdavserverFileErrorEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._FileName = fileName;
                e._ErrorCode = errorCode;
                try {
                    OnFileError(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the FileError event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(String eventID, String eventParam) {
            if (OnNotification != null) {
                WebdavserverNotificationEventArgs e = new WebdavserverNotificationEventArgs();
                e.Charset = obj.ar();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the Notification event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireQueryQuota(long connectionID, String username, long[] available, long[] used) {
            if (OnQueryQuota != null) {
                WebdavserverQueryQuotaEventArgs e = new WebdavserverQueryQuotaEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._Username = username;
                e._Available = available[0];
                e._Used = used[0];
                try {
                    OnQueryQuota(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the QueryQuota event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                available[0] = e._Available;
                used[0] = e._Used;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null) {
                WebdavserverTLSEstablishedEventArgs e = new WebdavserverTLSEstablishedEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnTLSEstablished(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, String identity, String[] PSK, String[] ciphersuite) {
            if (OnTLSPSK != null) {
                WebdavserverTLSPSKEventArgs e = new WebdavserverTLSPSKEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    OnTLSPSK(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null) {
                WebdavserverTLSShutdownEventArgs e = new WebdavserverTLSShutdownEventArgs();
                e.Charset = obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnTLSShutdown(this, e);
                } catch (Exception ex2) {
                    sbx200n ex1 = new sbx200n(ex2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex2.Message);
                    if (OnError != null) {
                        WebdavserverErrorEventArgs errorArgs = new WebdavserverErrorEventArgs();
                        errorArgs._ErrorCode = ex1.a();
                        errorArgs._Description = ex1.b();
                        OnError(this, errorArgs);
                    }
                    ((sbx200t)obj).a(ex1);
                }
            }
        }


        /// <summary>
        /// Read-only. Each read wraps whatever obj.bc() returns in a new ExternalCrypto, so two
        /// reads give two wrapper objects, and a null inner object gives null.
        /// </summary>
        [Description("Provides access to external signing and DC parameters.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public ExternalCrypto ExternalCrypto {
            get {
                try {
                    sbx200ab v = obj.bc();
                    return v != null ? new ExternalCrypto(v) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }
        
        /// <summary>
        /// Designers look up ShouldSerialize methods by reflection. Returning false keeps this
        /// property out of generated code despite its Content serialization attribute; the same
        /// holds for the other ShouldSerialize methods below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        /// <summary>
        /// Each read wraps obj.a9() in a new TLSClientEntry; a null inner object gives null.
        /// </summary>
        [Description("Populates the pinned client details.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ReadOnly(true)]
        public TLSClientEntry PinnedClient {
            get {
                try {
                    sbx200bn v = obj.a9();
                    return v != null ? new TLSClientEntry(v) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() {
            return false;
        }
        
        /// <summary>
        /// Unlike most properties here, failures come out as the general SecureBlackboxException
        /// rather than the WebDAV-specific type; ServerCertificates and Users do the same. Each
        /// read builds a new CertificateList.
        /// </summary>
        [Description("Contains the certificate chain of the pinned client.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        public CertificateList PinnedClientChain {
            get {
                try {
                    sbx200u v = obj.bb();
                    return v != null ? new CertificateList(v, true, 0) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// The getter builds a new CertificateList around obj.aw(). The setter passes the list's
        /// underlying object, cast to sbx200u, rather than the wrapper, and a null list is
        /// forwarded as null.
        /// </summary>
        [Description("The server's TLS certificates.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public CertificateList ServerCertificates {
            get {
                try {
                    sbx200u v = obj.aw();
                    return v != null ? new CertificateList(v, false, 0) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.c(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Each read wraps obj.a3() in a new SocketSettings; the property itself cannot be
        /// replaced.
        /// </summary>
        [Description("Manages network connection settings.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public SocketSettings SocketSettings {
            get {
                try {
                    sbx200af v = obj.a3();
                    return v != null ? new SocketSettings(v) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        /// <summary>
        /// Each read wraps obj.a2() in a new TLSSettings; settings are changed through that object,
        /// since there is no setter.
        /// </summary>
        [Description("Manages TLS layer settings.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        public TLSSettings TLSSettings {
            get {
                try {
                    sbx200ag v = obj.a2();
                    return v != null ? new TLSSettings(v) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }

        /// <summary>
        /// The setter forwards the list's underlying object cast to sbx200ap, or null. The getter
        /// builds a new UserAccountList each time.
        /// </summary>
        [Description("Provides a list of registered users.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public UserAccountList Users {
            get {
                try {
                    sbx200ap v = obj.g();
                    return v != null ? new UserAccountList(v, false, 0) : null;
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.a(value != null ? (sbx200ap)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }

        /// <summary>
        /// Hidden and without a setter. Each read asks obj, so it reflects obj's state at the
        /// moment of reading.
        /// </summary>
        [Description("Indicates whether the server is active and is listening to new connections.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Browsable(false)]
        public bool Active {
            get {
                try {
                    return obj.am();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// The setter calls obj.a with a bool, the same call the constructor makes with false,
        /// which is why DefaultValue(false) matches a new instance.
        /// </summary>
        [Description("Enables or disables basic authentication.")]
        [Category("WebDAVServer")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AuthBasic {
            get {
                try {
                    return obj.m();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts false through obj.b(false) in the constructor, the same overload this setter
        /// uses.
        /// </summary>
        [Description("Enables or disables digest authentication.")]
        [Category("WebDAVServer")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool AuthDigest {
            get {
                try {
                    return obj.n();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts at 20. This wrapper applies no range check, so any limit on the value lies with
        /// obj.
        /// </summary>
        [Description("Specifies digest expiration time for digest authentication.")]
        [Category("WebDAVServer")]
        [DefaultValue(20)]
        [Browsable(true)]
        public int AuthDigestExpire {
            get {
                try {
                    return obj.o();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as "SecureBlackbox" through obj.c with a string. ServerCertificates uses a
        /// different obj.c overload, which takes a certificate list.
        /// </summary>
        [Description("Specifies authentication realm for digest and NTLM authentication.")]
        [Category("WebDAVServer")]
        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        public string AuthRealm {
            get {
                try {
                    return obj.k();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.c(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Read-only and separate from Port: Port is the configured value, while this property
        /// comes from a different obj member.
        /// </summary>
        [Description("Indicates the bound listening port.")]
        [Category("WebDAVServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Browsable(false)]
        public int BoundPort {
            get {
                try {
                    return obj.au();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string from the constructor; the string is forwarded without checks.
        /// </summary>
        [Description("The document root of the server.")]
        [Category("WebDAVServer")]
        [DefaultValue("")]
        [Browsable(true)]
        public string DocumentRoot {
            get {
                try {
                    return obj.h();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// The getter casts obj's integer to the enum without validation, so a number outside the
        /// declared members comes back as an unnamed enum value. The setter casts back to int.
        /// </summary>
        [Description("Indicates the endpoint where the error originates from.")]
        [Category("WebDAVServer")]
        [DefaultValue(WebdavserverErrorOrigins.eoLocal)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public WebdavserverErrorOrigins ErrorOrigin {
            get {
                try {
                    return (WebdavserverErrorOrigins) obj.a6();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.k((int) value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Uses the same integer-to-enum casting as ErrorOrigin. DefaultValue(esWarning) is only a
        /// designer hint, because the constructor never sets this value.
        /// </summary>
        [Description("The severity of the error that happened.")]
        [Category("WebDAVServer")]
        [DefaultValue(WebdavserverErrorSeverities.esWarning)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public WebdavserverErrorSeverities ErrorSeverity {
            get {
                try {
                    return (WebdavserverErrorSeverities) obj.a7();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.l((int) value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string through obj.l, the same call this setter makes.
        /// </summary>
        [Description("The host to bind the listening port to.")]
        [Category("WebDAVServer")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Host {
            get {
                try {
                    return obj.ao();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.l(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts at 600 from the constructor; values are forwarded unchecked.
        /// </summary>
        [Description("Specifies metadata flush timeout.")]
        [Category("WebDAVServer")]
        [DefaultValue(600)]
        [Browsable(true)]
        public int MetadataFlushTimeout {
            get {
                try {
                    return obj.p();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string. The string overload obj.b shares its name with
        /// MetadataFlushTimeout's int setter, and C# picks the overload by argument type.
        /// </summary>
        [Description("The metadata directory root.")]
        [Category("WebDAVServer")]
        [DefaultValue("")]
        [Browsable(true)]
        public string MetadataRoot {
            get {
                try {
                    return obj.j();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Set to 80 at construction. PortRangeFrom and PortRangeTo both start at 0.
        /// </summary>
        [Description("Specifies the port number to listen for connections on.")]
        [Category("WebDAVServer")]
        [DefaultValue(80)]
        [Browsable(true)]
        public int Port {
            get {
                try {
                    return obj.at();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.e(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Not compared with PortRangeTo in this wrapper. Each bound is a separate call, so the
        /// order of assignment makes no difference here.
        /// </summary>
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        [Category("WebDAVServer")]
        [DefaultValue(0)]
        [Browsable(true)]
        public int PortRangeFrom {
            get {
                try {
                    return obj.ay();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.f(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts at 0, like PortRangeFrom, and is forwarded without a check against the lower
        /// bound.
        /// </summary>
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        [Category("WebDAVServer")]
        [DefaultValue(0)]
        [Browsable(true)]
        public int PortRangeTo {
            get {
                try {
                    return obj.az();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.g(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Shares the setter name f with PortRangeFrom; C# picks the bool overload here and the int
        /// overload there.
        /// </summary>
        [Description("Enables or disables the TLS requirement.")]
        [Category("WebDAVServer")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool UseTLS {
            get {
                try {
                    return obj.ax();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.f(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as "SecureBlackbox" through obj.m, the same call this setter makes.
        /// </summary>
        [Description("Specifies the web site name to use in the certificate.")]
        [Category("WebDAVServer")]
        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        public string WebsiteName {
            get {
                try {
                    return obj.@as();
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
            set {
                try {
                    obj.m(value);
                }
                catch (sbx200n e) {
                    throw new SecureBlackboxWebdavserverException(e);
                }
            }
        }

        /// <summary>
        /// After the first-call check, the exact string "NodeID" is answered by sbx200d.a() without
        /// reaching obj. The comparison is ordinal and case-sensitive, so "nodeid" or "NodeID=1" go
        /// to obj.ce like any other configuration string.
        /// </summary>
        public string Config(string configurationString) {
            // This guard is repeated in each public method. When the constructor did not settle
            // it, the first call runs sbx200c.a with whatever rtk holds at that moment, and
            // rtk_pass then stays true for the life of the instance.
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID") {
                return sbx200d.a();
            }
            try {
                return obj.ce(configurationString);
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// connectionId and forced are forwarded unchanged; an sbx200n comes back as
        /// SecureBlackboxWebdavserverException.
        /// </summary>
        public void DropClient(long connectionId, bool forced) {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            try {
                obj.a(connectionId, forced);
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// Returns obj's string as is; this wrapper does no parsing.
        /// </summary>
        public string ListClients() {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            try {
                return obj.br();
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// Forwards the connection ID to obj.f, the long overload of a name also used for int and
        /// bool setters.
        /// </summary>
        public void PinClient(long connectionId) {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            try {
                obj.f(connectionId);
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// Synchronous counterpart of StartAsync. It neither reads nor sets asyncMethodName, so it
        /// can run while an async call is still pending.
        /// </summary>
        public void Start() {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            try {
                obj.ap();
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// The guard rejects a second async call while one is pending. Example: calling StopAsync
        /// after StartAsync but before its task finishes throws InvalidOperationException with "The
        /// previous call to 'StartAsync' has not yet completed."
        /// </summary>
        public Task StartAsync() {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "StartAsync";
            }
            
            // The work runs through Task.Factory.StartNew with default options, so on the thread
            // pool. An sbx200n is caught and reported through StartCompleted, so in that case the
            // returned task completes normally. Other exception types fault the task after the
            // finally block has run.
            return Task.Factory.StartNew( () => { 
                sbx200n errorException = null;
                try {
                    obj.ap();
                }
                catch (sbx200n e) {
                    errorException = e;
                }
                finally
                {
                    // Cleared before StartCompleted fires, so a handler can start the next async
                    // call without hitting the guard.
                    asyncMethodName = "";
                    if (StartCompleted != null) {
                        WebdavserverAsyncCompletedEventArgs e = new WebdavserverAsyncCompletedEventArgs();
                        // Without an error the args keep their default values; with one, the
                        // exception's code and description are copied in, and this event is the
                        // only way the caller sees them.
                        if (errorException != null) {
                            e._ErrorCode = errorException.a();
                            e._Description = errorException.b();
                        }
                        StartCompleted(this, e);
                    }
                }
            } );
        }

        /// <summary>
        /// Synchronous counterpart of StopAsync; like Start, it ignores the pending-call slot.
        /// </summary>
        public void Stop() {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            try {
                obj.aq();
            }
            catch (sbx200n e) {
                throw new SecureBlackboxWebdavserverException(e);
            }
        }

        /// <summary>
        /// Mirrors StartAsync and shares the same slot, so StartAsync called while this task is
        /// pending throws with 'StopAsync' in the message.
        /// </summary>
        public Task StopAsync() {
            if (!rtk_pass) {
                sbx200c.a(699, typeof(Webdavserver), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "StopAsync";
            }
            
            // Runs obj.aq() on the thread pool. An sbx200n reaches the caller only through
            // StopCompleted, while other exception types fault the returned task.
            return Task.Factory.StartNew( () => { 
                sbx200n errorException = null;
                try {
                    obj.aq();
                }
                catch (sbx200n e) {
                    errorException = e;
                }
                finally
                {
                    // Cleared before StopCompleted fires, so a handler can call StartAsync again
                    // straight away.
                    asyncMethodName = "";
                    if (StopCompleted != null) {
                        WebdavserverAsyncCompletedEventArgs e = new WebdavserverAsyncCompletedEventArgs();
                        if (errorException != null) {
                            e._ErrorCode = errorException.a();
                            e._Description = errorException.b();
                        }
                        StopCompleted(this, e);
                    }
                }
            } );
        }
    }
}
