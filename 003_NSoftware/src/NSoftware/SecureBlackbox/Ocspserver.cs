using System;
using System.Threading.Tasks;
using System.ComponentModel;

using System.ComponentModel.Design;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox{
    /// <summary>
    ///   The Ocspserver component implements an HTTP host for OCSP requests.
    /// </summary>
    /// <remarks>
    ///   Ocspserver is a lightweight, highly configurable HTTP server aimed at OCSP support. Configure the server through its properties, then call Start to begin listening for connections. Call Stop to stop the server.
    /// 
    ///   When a new connection arrives the OnAccept event is fired, where a client can be accepted or refused by setting _Accept_ to true or false respectively. An OnConnect event reports the established session, and an OnTLSEstablished event reports the setup of a TLS session. The status of a requested certificate is obtained from the application through the OnStatusRequest event.
    /// </remarks>
    public class Ocspserver : IDisposable, sbx200dk, sbx200p {
        private static readonly object licenseManagerLock = new object();

        sbx200dl obj = null;
        object syncObj;
        string rtk;
        private bool rtk_pass;
        string asyncMethodName = "";

        #region Event Handler declarations
        static object httpCtx = null;
        static object GetHttpContextBase()
        {
            return null;
        }

        static object GetHttpContext()
        {
            try 
            {
                // httpCtx is never assigned in this class and GetHttpContextBase always returns
                // null, so this method currently always yields null. The catch keeps any failure
                // in that lookup from escaping.
                return httpCtx ?? GetHttpContextBase();
            }
            catch 
            {
                return null;
            }
        }

        public delegate void OnAcceptHandler(object sender, OcspserverAcceptEventArgs e);
        public delegate void OnAuthAttemptHandler(object sender, OcspserverAuthAttemptEventArgs e);
        public delegate void OnCertificateValidateHandler(object sender, OcspserverCertificateValidateEventArgs e);
        public delegate void OnConnectHandler(object sender, OcspserverConnectEventArgs e);
        public delegate void OnDisconnectHandler(object sender, OcspserverDisconnectEventArgs e);
        public delegate void OnErrorHandler(object sender, OcspserverErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, OcspserverExternalSignEventArgs e);
        public delegate void OnNotificationHandler(object sender, OcspserverNotificationEventArgs e);
        public delegate void OnProcessGenericRequestCompletedHandler(object sender, OcspserverAsyncCompletedEventArgs e);
        public delegate void OnStartCompletedHandler(object sender, OcspserverAsyncCompletedEventArgs e);
        public delegate void OnStatusRequestHandler(object sender, OcspserverStatusRequestEventArgs e);
        public delegate void OnStopCompletedHandler(object sender, OcspserverAsyncCompletedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, OcspserverSupercoreInterceptEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, OcspserverTLSEstablishedEventArgs e);
        public delegate void OnTLSPSKHandler(object sender, OcspserverTLSPSKEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, OcspserverTLSShutdownEventArgs e);
        #endregion
        #region Constructors and Destructors

        public Ocspserver() : this(null, null) {}
        public Ocspserver(string rtk) : this(null, rtk) { }
        public Ocspserver(System.ComponentModel.IContainer container) : this(container, null) {}
        public Ocspserver(System.ComponentModel.IContainer container, string rtk)
        {
            /* The member container is only required by the .NET framework. Do not use in your own code */
            if (container != null)
            {
                // Registering with the container lets the designer's container dispose this
                // component together with the form or host that owns it.
                container.Add(this as System.ComponentModel.IComponent);
            }

            // This runs before obj is created and before any key is applied, on every
            // construction.
            sbx200f.a();

 
            try {
                syncObj = new Object();
                obj = new sbx200dl(this, syncObj);

                // These calls set the defaults that the property attributes advertise. Basic and
                // digest auth are off, digest expiry is 20, the realm and website name are
                // "SecureBlackbox", and the endpoint is "/". The host is empty, the port is 80,
                // the port range is 0 to 0, the update period is 86400 and TLS is off. The obj
                // overloads are chosen by argument type, so obj.c(false) and obj.c(20) set
                // different settings. Changing a literal type here changes which setting is
                // written.
                obj.b(false);
                obj.c(false);
                obj.c(20);
                obj.k("SecureBlackbox");
                obj.a("/");
                obj.l("");
                obj.e(80);
                obj.f(0);
                obj.g(0);
                // This value, 86400, is the UpdatePeriod default; 86400 seconds is 24 hours if the
                // period is in seconds.
                obj.a(86400);
                obj.f(false);
                obj.m("SecureBlackbox");
            }
            catch (sbx200n) {
            }
            // When sbx200r.d() returns true, licensing is considered satisfied and the rtk
            // argument is ignored entirely. The key is not stored and sbx200f.a is not called with
            // it.
            if (sbx200r.d())
            {
                rtk_pass = true;
                return;
            }
            // A non-null key passed to the constructor is stored, handed to sbx200c.a and
            // sbx200f.a, and marks the instance as already checked. Later method calls then skip
            // their per-call check. A null key leaves rtk_pass false, so the first method call
            // runs sbx200c.a with a null key.
            if (rtk != null) {
                this.rtk = rtk;
                sbx200c.a(915, typeof(Ocspserver), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);
                return;
            }
        }

        private void MyDispose(){
            // lob is declared but never assigned in this class, so this branch only runs if
            // something else sets it.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // obj is disposed but not nulled. Any member used after Dispose calls into a disposed
            // object rather than failing with a null reference.
            if (obj != null)
                obj.Dispose();
            }

        /// <summary>
        ///   Runtime license key (derived automatically from the development license).
        /// </summary>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                // A stored non-empty key is returned as is, without asking the licence store
                // again.
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int lic_needres = 0;
                    // lic_needres is required by the call signature, but its result is not read
                    // here. Any failure is swallowed, so the getter never throws and returns ""
                    // when no key can be obtained.
                    rtk = sbx200c.a(915, typeof(Ocspserver), ref lic_needres);
                }
                catch (System.Exception) {
                }
                if (!string.IsNullOrEmpty(rtk))
                    sbx200f.a(rtk);
                if (rtk != null) return rtk;
                else return "";
            }
            // "-" is a sentinel that clears the stored key and resets sbx200f with an empty
            // string. Null or empty assignments are ignored and leave the current key in place.
            // Setting a key does not reset rtk_pass.
            set { if (value == "-") { rtk = null; sbx200f.a(""); } else if (value != null && value.Length > 0) { rtk = value; sbx200f.a(rtk); } }

        }
        private System.ComponentModel.License lob;
        /// <summary>
        /// Only managed cleanup happens here. No finalizer is declared, so a call with disposing
        /// false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            // Suppressing finalization keeps the pattern correct if a subclass adds a finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion
    #region Events

        /// <summary>
        ///Allows to work with underlying SBB component.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]

        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// Reports an incoming connection.
        /// </summary>
        [Description("Reports an incoming connection.")]

        public event OnAcceptHandler OnAccept;

        /// <summary>
        /// Fires when a connected client makes an authentication attempt.
        /// </summary>
        [Description("Fires when a connected client makes an authentication attempt.")]

        public event OnAuthAttemptHandler OnAuthAttempt;

        /// <summary>
        /// Fires when a client certificate needs to be validated.
        /// </summary>
        [Description("Fires when a client certificate needs to be validated.")]

        public event OnCertificateValidateHandler OnCertificateValidate;

        /// <summary>
        /// Reports an accepted connection.
        /// </summary>
        [Description("Reports an accepted connection.")]

        public event OnConnectHandler OnConnect;

        /// <summary>
        /// Fires to report a disconnected client.
        /// </summary>
        [Description("Fires to report a disconnected client.")]

        public event OnDisconnectHandler OnDisconnect;

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]

        public event OnErrorHandler OnError;

        /// <summary>
        /// Handles remote or external signing initiated by the server protocol.
        /// </summary>
        [Description("Handles remote or external signing initiated by the server protocol.")]

        public event OnExternalSignHandler OnExternalSign;

        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]

        public event OnNotificationHandler OnNotification;

        /// <summary>
        /// Requests a certificate status from the application.
        /// </summary>
        [Description("Requests a certificate status from the application.")]

        public event OnStatusRequestHandler OnStatusRequest;

        /// <summary>
        /// Reports the setup of a TLS session.
        /// </summary>
        [Description("Reports the setup of a TLS session.")]

        public event OnTLSEstablishedHandler OnTLSEstablished;

        /// <summary>
        /// Requests a pre-shared key for TLS-PSK.
        /// </summary>
        [Description("Requests a pre-shared key for TLS-PSK.")]

        public event OnTLSPSKHandler OnTLSPSK;

        /// <summary>
        /// Reports closure of a TLS session.
        /// </summary>
        [Description("Reports closure of a TLS session.")]

        public event OnTLSShutdownHandler OnTLSShutdown;
        public event OnProcessGenericRequestCompletedHandler ProcessGenericRequestCompleted;
        public event OnStartCompletedHandler StartCompleted;
        public event OnStopCompletedHandler StopCompleted;
        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // SyncRoot is held by obj. The syncObj passed at construction is the initial lock, and
            // the setter replaces it inside obj.
            get { return obj.ft(); }
            set { obj.h(value); }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
            if (OnSupercoreIntercept != null) {
                OcspserverSupercoreInterceptEventArgs e = new OcspserverSupercoreInterceptEventArgs();
                e.Charset = obj.ar();

                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;

                try { OnSupercoreIntercept(this, e); }
                catch(Exception ex) {
                    // Exceptions from application handlers are not allowed to escape into the
                    // caller's call stack. Each one is wrapped with code -1 and a message naming
                    // the event. It is reported through OnError when a handler is attached, and
                    // then passed to obj.a in every case.
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "SupercoreIntercept" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        // If this OnError handler throws, the exception is not caught here. It
                        // propagates out of the Fire method and skips the call to obj.a below.
                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
            if (OnAccept != null) {
                OcspserverAcceptEventArgs e = new OcspserverAcceptEventArgs();
                e.Charset = obj.ar();

                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                e._Accept = accept[0];

                try { OnAccept(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "Accept" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // The caller's choice travels in and out through element 0 of a one-element array,
                // which acts as a by-reference slot. The handler's value is written back even if
                // the handler threw, so a half-run handler still decides the outcome. With no
                // handler attached, the array is left untouched and the caller's default stands.
                accept[0] = e._Accept;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow) {
            if (OnAuthAttempt != null) {
                OcspserverAuthAttemptEventArgs e = new OcspserverAuthAttemptEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;
                e._Username = username;
                e._Password = password;
                e._Allow = allow[0];

                try { OnAuthAttempt(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "AuthAttempt" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // The handler's decision is written back even after an exception. If the handler
                // threw before setting Allow, the value passed in is returned. When no handler is
                // attached, allow[0] keeps the caller's default.
                allow[0] = e._Allow;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireCertificateValidate(long connectionID, bool[] accept) {
            if (OnCertificateValidate != null) {
                OcspserverCertificateValidateEventArgs e = new OcspserverCertificateValidateEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;
                e._Accept = accept[0];

                try { OnCertificateValidate(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "CertificateValidate" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // The handler's verdict is copied back whether or not the handler threw. With no
                // handler, accept[0] stays as the caller set it.
                accept[0] = e._Accept;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
            if (OnConnect != null) {
                OcspserverConnectEventArgs e = new OcspserverConnectEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;

                try { OnConnect(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "Connect" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null) {
                OcspserverDisconnectEventArgs e = new OcspserverDisconnectEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;

                try { OnDisconnect(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "Disconnect" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(long connectionId, int errorCode, string description) {
            if (OnError != null) {
                OcspserverErrorEventArgs e = new OcspserverErrorEventArgs();
                e.Charset = obj.ar();

                e._ConnectionId = connectionId;
                e._ErrorCode = errorCode;
                e._Description = description;

                try { OnError(this, e); }
                catch(Exception ex) {
                    // OnError does not report its own failure back through OnError, since that
                    // could recurse. The exception is only wrapped and passed to obj.a.
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "Error" + " event handler: " + ex.Message);
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                OcspserverExternalSignEventArgs e = new OcspserverExternalSignEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];

                try { OnExternalSign(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "ExternalSign" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // The signature produced by the handler goes back through signedData[0]. If the
                // handler threw before setting SignedData, the original element 0 value is
                // returned.
                signedData[0] = e._SignedData;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                OcspserverNotificationEventArgs e = new OcspserverNotificationEventArgs();
                e.Charset = obj.ar();

                e._EventID = eventID;
                e._EventParam = eventParam;

                try { OnNotification(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "Notification" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireStatusRequest(long connectionId, string hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] certificateSerial, int[] certStatus, int[] reason, string[] revocationTime, string[] thisUpdate, string[] nextUpdate) {
            if (OnStatusRequest != null) {
                OcspserverStatusRequestEventArgs e = new OcspserverStatusRequestEventArgs();
                e.Charset = obj.ar();

                e._ConnectionId = connectionId;
                e._HashAlgorithm = hashAlgorithm;
                e._IssuerNameHash = issuerNameHash;
                e._IssuerKeyHash = issuerKeyHash;
                e._CertificateSerial = certificateSerial;
                e._CertStatus = certStatus[0];
                e._Reason = reason[0];
                e._RevocationTime = revocationTime[0];
                e._ThisUpdate = thisUpdate[0];
                e._NextUpdate = nextUpdate[0];

                try { OnStatusRequest(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "StatusRequest" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // All five outputs are copied back together after the handler runs, including
                // after a handler exception. Any field the handler did not assign returns the
                // value the caller placed in element 0. With no handler attached, none of the
                // arrays is touched.
                certStatus[0] = e._CertStatus;
                reason[0] = e._Reason;
                revocationTime[0] = e._RevocationTime;
                thisUpdate[0] = e._ThisUpdate;
                nextUpdate[0] = e._NextUpdate;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null) {
                OcspserverTLSEstablishedEventArgs e = new OcspserverTLSEstablishedEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;

                try { OnTLSEstablished(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "TLSEstablished" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
            if (OnTLSPSK != null) {
                OcspserverTLSPSKEventArgs e = new OcspserverTLSPSKEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];

                try { OnTLSPSK(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "TLSPSK" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
                // The key and ciphersuite chosen by the handler return through element 0 of their
                // arrays. Fields the handler left alone keep their incoming values.
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null) {
                OcspserverTLSShutdownEventArgs e = new OcspserverTLSShutdownEventArgs();
                e.Charset = obj.ar();

                e._ConnectionID = connectionID;

                try { OnTLSShutdown(this, e); }
                catch(Exception ex) {
                    sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the " + "TLSShutdown" + " event handler: " + ex.Message);
                    if (OnError != null) {
                        OcspserverErrorEventArgs errEvent = new OcspserverErrorEventArgs();
                        errEvent._ErrorCode = se.a();
                        errEvent._Description = se.b();

                        OnError(this, errEvent);
                    }
                    obj.a(se);
                }
            }
        }
    #endregion

    #region Properties
        /// <summary>
        /// Contains a list of revoked certificate entries.
        ///
        /// </summary>
        /// <remarks>
        /// Use this collection to provide the revoked certificate entries served by Ocspserver.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Contains a list of revoked certificate entries.")]
        public CRLEntryInfoList BadEntries {
            get {
                try {
                    sbx200di retVal__ = obj.k();
                    // Each read wraps the current underlying list in a new CRLEntryInfoList.
                    // Holders of earlier wrappers keep pointing at the list obj had when they were
                    // read. The false argument is passed to the wrapper constructor unchanged from
                    // the other list properties.
                    return retVal__ == null ? null : new CRLEntryInfoList(retVal__, false, 0);
                }
                catch (sbx200n ex__) {
                    // The list properties wrap failures in the generic SecureBlackboxException.
                    // Scalar and certificate properties use SecureBlackboxOcspserverException, so
                    // callers catching only the latter miss errors from the list properties.
                    throw new SecureBlackboxException(ex__);
                }
            }
            set {
                try {
                    // The setter hands the wrapper's underlying object to obj, so later changes
                    // made through the caller's list reach the server. Assigning null passes null
                    // through.
                    obj.b(value == null ? null : (sbx200di)value.GetUnderlyingObject());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// The CA certificate.
        ///
        /// </summary>
        /// <remarks>
        /// This is the server's CA certificate.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The CA certificate.")]
        public Certificate CACertificate {
            get {
                try {
                    sbx200w retVal__ = obj.g();
                    return retVal__ == null ? null : new Certificate(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.d(value == null ? null : value.Unwrap());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeCACertificate() { return CACertificate != null; }

        /// <summary>
        /// Provides access to external signing and DC parameters.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to configure external signing.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
            get {
                try {
                    sbx200ab retVal__ = obj.bc();
                    return retVal__ == null ? null : new ExternalCrypto(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() { return false; }

        /// <summary>
        /// Contains a list of valid and active certificate entries.
        ///
        /// </summary>
        /// <remarks>
        /// Use this collection to provide the valid certificate entries served by Ocspserver.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Contains a list of valid and active certificate entries.")]
        public CRLEntryInfoList GoodEntries {
            get {
                try {
                    sbx200di retVal__ = obj.j();
                    return retVal__ == null ? null : new CRLEntryInfoList(retVal__, false, 0);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
            set {
                try {
                    obj.a(value == null ? null : (sbx200di)value.GetUnderlyingObject());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// A collection of certificates to be imported.
        ///
        /// </summary>
        /// <remarks>
        /// Use this collection to add a pool of additional certificates.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A collection of certificates to be imported.")]
        public CertificateList PinnedCerts {
            get {
                try {
                    sbx200u retVal__ = obj.h();
                    return retVal__ == null ? null : new CertificateList(retVal__, false, 0);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
            set {
                try {
                    obj.a(value == null ? null : (sbx200u)value.GetUnderlyingObject());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// Populates the pinned client details.
        ///
        /// </summary>
        /// <remarks>
        /// This property is populated by `PinClient`.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Populates the pinned client details.")]
        public TLSClientEntry PinnedClient {
            get {
                try {
                    sbx200bn retVal__ = obj.a9();
                    return retVal__ == null ? null : new TLSClientEntry(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() { return false; }

        /// <summary>
        /// Contains the certificate chain of the pinned client.
        ///
        /// </summary>
        /// <remarks>
        /// This property contains the full certificate chain that was built for the client passed to `PinClient`.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains the certificate chain of the pinned client.")]
        public CertificateList PinnedClientChain {
            get {
                try {
                    sbx200u retVal__ = obj.bb();
                    // This is the only list wrapper created with true as its second argument. The
                    // other list properties pass false.
                    return retVal__ == null ? null : new CertificateList(retVal__, true, 0);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// The server's TLS certificates.
        ///
        /// </summary>
        /// <remarks>
        /// These are the server's TLS certificates.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The server's TLS certificates.")]
        public CertificateList ServerCertificates {
            get {
                try {
                    sbx200u retVal__ = obj.aw();
                    return retVal__ == null ? null : new CertificateList(retVal__, false, 0);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
            set {
                try {
                    obj.c(value == null ? null : (sbx200u)value.GetUnderlyingObject());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// The certificate to use for signing.
        ///
        /// </summary>
        /// <remarks>
        /// This is the server certificate that is used for signing responses.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The certificate to use for signing.")]
        public Certificate SigningCertificate {
            get {
                try {
                    sbx200w retVal__ = obj.f();
                    return retVal__ == null ? null : new Certificate(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.c(value == null ? null : value.Unwrap());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

        /// <summary>
        /// Manages network connection settings.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to configure general network connection settings.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings {
            get {
                try {
                    sbx200af retVal__ = obj.a3();
                    return retVal__ == null ? null : new SocketSettings(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() { return false; }

        /// <summary>
        /// Manages TLS layer settings.
        ///
        /// </summary>
        /// <remarks>
        /// Configure this property to change the default TLS settings.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings {
            get {
                try {
                    sbx200ag retVal__ = obj.a2();
                    return retVal__ == null ? null : new TLSSettings(retVal__);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() { return false; }

        /// <summary>
        /// Provides a list of registered users.
        ///
        /// </summary>
        /// <remarks>
        /// You can use this property to add a list of valid users that need authentication. 
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Provides a list of registered users.")]
        public UserAccountList Users {
            get {
                try {
                    sbx200ap retVal__ = obj.y();
                    return retVal__ == null ? null : new UserAccountList(retVal__, false, 0);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
            set {
                try {
                    obj.a(value == null ? null : (sbx200ap)value.GetUnderlyingObject());
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxException(ex__);
                }
            }
        }

        /// <summary>
        /// Indicates whether the server is active and is listening to new connections.
        ///
        /// </summary>
        /// <remarks>
        /// Use Active to check whether the server is active and listening to incoming connections.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Description("Indicates whether the server is active and is listening to new connections.")]
        public bool Active {
            get {
                try {
                    return obj.am();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Enables or disables basic authentication.
        ///
        /// </summary>
        /// <remarks>
        /// Set this property to specify whether the server should use HTTP basic authentication. If AuthBasic is set to true, the server fires the AuthAttempt event, providing the username and password passed by the client. If the authentication is successful, the AuthAttempt event handler must set the Allow parameter to true. Otherwise it must be set to False.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Enables or disables basic authentication.")]
        public bool AuthBasic {
            get {
                try {
                    return obj.ad();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Enables or disables digest authentication.
        ///
        /// </summary>
        /// <remarks>
        /// Set this property to specify whether the server should use HTTP digest authentication. If AuthDigest is set to true, the server fires the AuthAttempt event, providing the username and password passed by the client. If the authentication is successful, the AuthAttempt event handler must set the Allow parameter to true. Otherwise it must be set to False.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Enables or disables digest authentication.")]
        public bool AuthDigest {
            get {
                try {
                    return obj.ae();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.c(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies digest expiration time for digest authentication.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to set the time period of client digest validity period.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(20)]
        [Description("Specifies digest expiration time for digest authentication.")]
        public int AuthDigestExpire {
            get {
                try {
                    return obj.ah();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.c(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies authentication realm for digest and NTLM authentication.
        ///
        /// </summary>
        /// <remarks>
        /// Set this property to specify the authentication realm (the string that the server sends to the client to indicate which user identities to use).
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue("SecureBlackbox")]
        [Description("Specifies authentication realm for digest and NTLM authentication.")]
        public string AuthRealm {
            get {
                try {
                    return obj.ab();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.k(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Indicates the bound listening port.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to obtain the port number where the server is listening for connections.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        [Description("Indicates the bound listening port.")]
        public int BoundPort {
            get {
                try {
                    return obj.au();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// The virtual path that the server recognizes as the OCSP serving endpoint.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to configure the URI path that the server will use as its serving endpoint. All the incoming requests to that path will be recognized as OCSP requests.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue("/")]
        [Description("The virtual path that the server recognizes as the OCSP serving endpoint.")]
        public string Endpoint {
            get {
                try {
                    return obj.m();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    // Endpoint and UpdatePeriod both go through obj.a, one with a string and one
                    // with an int. Overload resolution by type picks the setting.
                    obj.a(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Indicates the endpoint where the error originates from.
        ///
        /// </summary>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(OcspserverErrorOrigins.eoLocal)]
        [Description("Indicates the endpoint where the error originates from.")]
        public OcspserverErrorOrigins ErrorOrigin {
            get {
                try {
                    // The int from obj is cast to the enum without range checking, so an undefined
                    // origin code comes through as an unnamed enum value.
                    return (OcspserverErrorOrigins) obj.a6();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    // The enum's integer value is passed to obj as is, so the enum values must
                    // keep matching the library's codes.
                    obj.k((int) value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// The severity of the error that happened.
        ///
        /// </summary>
        [Category("OCSPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(OcspserverErrorSeverities.esWarning)]
        [Description("The severity of the error that happened.")]
        public OcspserverErrorSeverities ErrorSeverity {
            get {
                try {
                    // As with ErrorOrigin, an unknown severity code becomes an unnamed enum value
                    // rather than an error.
                    return (OcspserverErrorSeverities) obj.a7();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.l((int) value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// The host to bind the listening port to.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to specify the local IP address that the server must be bound to while listening to the incoming connections. It is possible to listen to a particular NIC or an IP address by specifying its address (string). By default it listens to all NICs (any IP address).
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The host to bind the listening port to.")]
        public string Host {
            get {
                try {
                    return obj.ao();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.l(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies the port number to listen for connections on.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to specify the port number that the server should listen on. Usually, it will be port 80 for HTTP, or other value (e.g. 8080) when debugging.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(80)]
        [Description("Specifies the port number to listen for connections on.")]
        public int Port {
            get {
                try {
                    return obj.at();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.e(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies the lower limit of the listening port range for incoming connections.
        ///
        /// </summary>
        /// <remarks>
        /// This property specifies the beginning of the listening port range. By default it is set to 0. 
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        public int PortRangeFrom {
            get {
                try {
                    return obj.ay();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    // The range defaults to 0 to 0, the same as the constructor values.
                    obj.f(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies the upper limit of the listening port range for incoming connections.
        ///
        /// </summary>
        /// <remarks>
        /// This property specifies the end of the listening port range. By default it is set to 0.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(0)]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        public int PortRangeTo {
            get {
                try {
                    return obj.az();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.g(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// The server's information update period.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to configure the update period.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(86400)]
        [Description("The server's information update period.")]
        public int UpdatePeriod {
            get {
                try {
                    return obj.n();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Enables or disables the TLS requirement.
        ///
        /// </summary>
        /// <remarks>
        /// Use this property to specify whether the server should require the TLS or allow both plain and TLS connections.
        /// </remarks>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("Enables or disables the TLS requirement.")]
        public bool UseTLS {
            get {
                try {
                    return obj.ax();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.f(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }

        /// <summary>
        /// Specifies the web site name to use in the certificate.
        ///
        /// </summary>
        [Category("OCSPServer")]
        [Browsable(true)]
        [DefaultValue("SecureBlackbox")]
        [Description("Specifies the web site name to use in the certificate.")]
        public string WebsiteName {
            get {
                try {
                    return obj.@as();
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
            set {
                try {
                    obj.m(value);
                }
                catch (sbx200n ex__) {
                    throw new SecureBlackboxOcspserverException(ex__);
                }
            }
        }
#endregion

    #region Methods

    ///<summary>
    ///Performs additional configuration steps.
    ///</summary>
    ///<remarks>
    /// This method is useful in situations when you need one-time application of some setting
    /// not manifested as a exposed class property.
    ///
    /// This method is advanced technique. Normally you should use properties that are available on the component.
    /// </remarks>
    ///
    public string Config(string configurationString) {
        // This is the lazy licence check shared by every public method. It runs at most once per
        // instance, after which rtk_pass short-circuits it. If sbx200c.a throws, rtk_pass stays
        // false and the check is retried on the next call.
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        // "NodeID" is answered by sbx200d.a() without reaching obj, so it works even if obj was
        // not fully configured.
        if (configurationString == "NodeID")
            return sbx200d.a();
        try {
            return obj.ce(configurationString);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Drops connection.
    public void DropClient(long connectionId, bool forced) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.a(connectionId, forced);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// <summary>
    ///   Obtains the bytes of the request that the client has sent.
    /// </summary>
    public byte[] GetRequestBytes(long connectionId) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            return obj.c(connectionId);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// <summary>
    ///   Obtains the request header.
    /// </summary>
    /// <remarks>
    ///  This method returns the header of HTTP request that the client has sent to the server. 
    /// </remarks>
    public string GetRequestHeader(long connectionId, string headerName) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            return obj.c(connectionId, headerName);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Retrieves the username associated with a connection.
    public string GetRequestUsername(long connectionId) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            return obj.e(connectionId);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// <summary>
    ///   Imports revoked certificates.
    /// </summary>
    public void ImportBadCertificates() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.o();
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// <summary>
    ///   Imports valid and active certificates.
    /// </summary>
    public void ImportGoodCertificates() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.p();
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Fetches the list of the clients currently connected to the server.
    public string ListClients() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            return obj.br();
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Stores the client details of an already connected OCSP consumer, and populates the pinned client details and chains.
    public void PinClient(long connectionId) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.f(connectionId);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Processes an externally received OCSP request.
    public byte[] ProcessGenericRequest(byte[] requestBytes, bool basicOnly) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            // The request bytes are processed directly without a listener. The call does not
            // depend on Start having been called.
            return obj.a(requestBytes, basicOnly);
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Processes an externally received OCSP request.
    public Task<byte[]> ProcessGenericRequestAsync(byte[] requestBytes, bool basicOnly) {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        // Only one async operation may run at a time across ProcessGenericRequestAsync, StartAsync
        // and StopAsync. A non-empty asyncMethodName means a previous call is still in flight, so
        // a second call throws instead of queuing. The check and the assignment are not locked, so
        // two threads calling at the same moment are not kept apart by this test.
        if (!String.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
        asyncMethodName = "ProcessGenericRequestAsync";
        // The work runs on a pool thread, so the completion event fires on that thread and not on
        // the caller's synchronization context.
        return Task.Factory.StartNew(() => {
            sbx200n lex = null;
            byte[] retVal = default(byte[]);
            try {
                retVal = obj.a(requestBytes, basicOnly); return retVal;
            }
            catch (sbx200n ex) {
                // A library exception is caught here and is not rethrown. The returned task
                // completes normally with a null result, so a caller awaiting it sees failure only
                // through the completion event's error code and description. Exceptions of any
                // other type leave the task faulted.
                lex = ex; 
                return default(byte[]);
            }
            finally {
                // The name is cleared in finally before the completion event fires. A
                // ProcessGenericRequestCompleted handler may therefore start another async call
                // without getting InvalidOperationException.
                asyncMethodName = "";
                if (ProcessGenericRequestCompleted != null) {
                    OcspserverAsyncCompletedEventArgs args__ = new OcspserverAsyncCompletedEventArgs();
                    // When no exception was captured, the event args keep their default error
                    // fields. Handlers should read a default error code as success.
                    if (lex != null) {
                        args__._ErrorCode = lex.a();
                        args__._Description = lex.b();
                    }
                    ProcessGenericRequestCompleted(this, args__);
                }
            }
        });
    }

    /// Starts the server.
    public void Start() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.ap();
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Starts the server.
    public Task StartAsync() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        if (!String.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
        asyncMethodName = "StartAsync";
        return Task.Factory.StartNew(() => {
            sbx200n lex = null;
            try {
                obj.ap(); return;
            }
            catch (sbx200n ex) {
                // As with ProcessGenericRequestAsync, a library failure does not fault the task.
                // It is reported only through StartCompleted.
                lex = ex; 
                return;
            }
            finally {
                // The name is cleared before StopCompleted fires, so the handler may start the
                // server again asynchronously.
                asyncMethodName = "";
                if (StartCompleted != null) {
                    OcspserverAsyncCompletedEventArgs args__ = new OcspserverAsyncCompletedEventArgs();
                    if (lex != null) {
                        args__._ErrorCode = lex.a();
                        args__._Description = lex.b();
                    }
                    StartCompleted(this, args__);
                }
            }
        });
    }

    /// Stops the server.
    public void Stop() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        try {
            obj.aq();
        }
        catch (sbx200n ex__) {
            throw new SecureBlackboxOcspserverException(ex__);
        }
    }

    /// Stops the server.
    public Task StopAsync() {
        if (!rtk_pass) {
            sbx200c.a(915, typeof(Ocspserver), rtk);
            rtk_pass = true;
            }
        if (!String.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
        asyncMethodName = "StopAsync";
        return Task.Factory.StartNew(() => {
            sbx200n lex = null;
            try {
                obj.aq(); return;
            }
            catch (sbx200n ex) {
                // A library failure during stop does not fault the returned task. It is reported
                // only through StopCompleted.
                lex = ex; 
                return;
            }
            finally {
                asyncMethodName = "";
                if (StopCompleted != null) {
                    OcspserverAsyncCompletedEventArgs args__ = new OcspserverAsyncCompletedEventArgs();
                    if (lex != null) {
                        args__._ErrorCode = lex.a();
                        args__._Description = lex.b();
                    }
                    StopCompleted(this, args__);
                }
            }
        });
    }

    #endregion
    }
}
