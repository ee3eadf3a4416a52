/*
 * Wraps an HttpServerCore instance as a .NET component for an HTTP server. Nearly every property
 * and method forwards to that core and rethrows CoreException as a SecureBlackbox exception type.
 * Events run the other way: this instance is handed to the core, and each Fire method builds an
 * event-args object and invokes the matching .NET event. Single-element arrays carry a handler's
 * answer, such as Accept or Handled, back to the caller. Every public method, apart from property
 * accessors, first passes a one-time license gate kept in rtk_pass. StartAsync and StopAsync share
 * one in-flight guard, so only one of them can run at a time.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    using System.ComponentModel;

    /// <summary>
    /// The constructor passes this instance to HttpServerCore as its first argument, so the public
    /// Fire methods below become the path by which events reach subscribers. They are hidden from
    /// IntelliSense through EditorBrowsable(Never). The class does not implement IComponent, which
    /// is why container support goes through a separate holder component.
    /// </summary>
    public class Httpserver : IDisposable, IHttpserverEvents, IServerEvents, IComponentEvents {
        /// <summary>
        /// Released and then cleared in MyDispose, before the core is disposed.
        /// </summary>
        private System.ComponentModel.License lob;

        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Delegates with no container and no key. Unless the environment is pre-licensed, the
        /// license check is therefore put off until the first public method call.
        /// </summary>
        public Httpserver() : this((System.ComponentModel.IContainer)null, (string)null) {
        }

        /// <summary>
        /// Supplies a key up front, so the constructor checks and stores it immediately instead of
        /// leaving it to the first method call.
        /// </summary>
        public Httpserver(string rtk) : this ((System.ComponentModel.IContainer)null, rtk) {
        }

        
        /// <summary>
        /// Registers for disposal with a designer or other container, while leaving the license
        /// check deferred as in the parameterless overload.
        /// </summary>
        public Httpserver(System.ComponentModel.IContainer container) : this (container, (string) null) {
        }

        /// <summary>
        /// Holds "StartAsync" or "StopAsync" while that call's background work is running, and ""
        /// otherwise. Both async methods read it to refuse a second overlapping call.
        /// </summary>
        private string asyncMethodName = "";

        /// <summary>
        /// All other constructors funnel here. The order is container hookup, license store
        /// initialisation, creation and configuration of the core, then the key decision that sets
        /// rtk_pass.
        /// </summary>
        public Httpserver(System.ComponentModel.IContainer container, string rtk) {
        
            if (container != null) {
                // Adding to the container happens before the core exists. Disposal through the
                // container goes through a holder component whose Disposed event disposes this object.
                System.ComponentModel.Component holder = new System.ComponentModel.Component();
                // The lambda ignores its sender and args. Whenever the container disposes the
                // holder, this instance's public Dispose runs, and that disposes lob and the core.
                holder.Disposed += (sender, args) => Dispose();
                // IContainer.Add accepts only an IComponent, and this class is not one, so the
                // plain Component holder stands in for it in the container.
                container.Add(holder);
            }

            // Runs before the core exists and before any RuntimeLicenseStore.Set call, both here
            // and in RuntimeLicense, so that the store is set up before anything writes to it.
            RuntimeLicenseStore.Initialize();
            
            try {
                // This lock object is created first because the core constructor receives it.
                // Afterwards the SyncRoot property reads it back from the core rather than from
                // this field.
                syncObj = new object();
                // The core receives this instance as its event sink along with the lock object.
                // All later property reads and writes go to this one core.
                obj = new HttpServerCore(this, syncObj);

                // These initial values equal the DefaultValue attributes on the matching
                // properties, for example keep-alive true, compression level 6, handshake timeout
                // 20000 and port 80. A designer therefore serializes a property only after it is
                // changed from these values.
                obj.SetAllowKeepAlive(true);
                obj.SetAuthBasic(false);
                obj.SetAuthDigest(false);
                obj.SetAuthDigestExpire(20);
                obj.SetAuthRealm("SecureBlackbox");
                obj.SetCompressionLevel(6);
                obj.SetDocumentRoot("");
                obj.SetHandshakeTimeout(20000);
                obj.SetHost("");
                ((IHttpServerCore)obj).SetPort(80);
                obj.SetPortRangeFrom(0);
                obj.SetPortRangeTo(0);
                obj.SetSessionTimeout(360000);
                obj.SetTempDir("");
                obj.SetUseChunkedTransfer(false);
                obj.SetUseCompression(false);
                obj.SetUseTLS(false);
                obj.SetWebsiteName("SecureBlackbox");
            } catch (CoreException e){
            }

            // There are three outcomes. A pre-licensed environment passes without a key. A
            // supplied key is checked, remembered and stored. With neither, rtk_pass stays false
            // and the first public method call runs the check instead.
            if (LicenseEnvironment.IsPreLicensed()) {
                this.rtk_pass = true;
            }
            else if (rtk != null) {
                this.rtk = rtk;
                // rtk is assigned before the check, but rtk_pass and the store are updated only
                // after Check returns. If Check throws, the exception leaves the constructor and
                // nothing further is recorded.
                LicenseValidator.Check(602, typeof(Httpserver), rtk);
                this.rtk_pass = true;
                RuntimeLicenseStore.Set(rtk);
            }
        }

        /// <summary>
        /// Shared cleanup behind Dispose(true). lob is released first and then the core. The obj
        /// reference itself is kept.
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

        [DefaultValue("")]
        [Browsable(false)]
        [Category("HTTPServer")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // Returns rtk when it holds a non-empty key. Otherwise it asks
            // LicenseValidator.Retrieve for one, stores a non-empty result in the runtime store,
            // and never returns null.
            get {
                if ((rtk != null) && (rtk.Length > 0)) return rtk;

                // Any exception from Retrieve is discarded, and rtk keeps whatever value it had
                // before, null or empty, so the getter falls through to return "".
                try {
                    int opcode = 0;
                    rtk = LicenseValidator.Retrieve(602, typeof(Httpserver), ref opcode);
                }
                catch (System.Exception ex) {
                }

                // An empty string from Retrieve is assigned to rtk but not stored, so an empty
                // result never overwrites the store.
                if (!string.IsNullOrEmpty(rtk)) RuntimeLicenseStore.Set(rtk);

                // Converts a null rtk into "". For example, a failed Retrieve with rtk still null
                // yields "" from the final return.
                if (rtk != null) return rtk;

                return "";
            }
            // "-" is the only value that clears the key: rtk becomes null and the store is set to
            // "". Null or empty assignments are ignored, so setting "" does not clear an existing
            // key.
            set {
                if (value == "-") {
                    rtk = null;
                    RuntimeLicenseStore.Set("");
                } else if ((value != null) && (value.Length > 0)) {
                    rtk = value;
                    RuntimeLicenseStore.Set(rtk);
                }
            }
        }

        /// <summary>
        /// Only the disposing path does work. Called with false, it releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Public entry point used directly and by the container holder's Disposed handler. It runs
        /// the managed cleanup and then suppresses finalization.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The core that every property, method and Fire method reaches, for data, charset and
        /// error reporting.
        /// </summary>
        private HttpServerCore obj;
        private object syncObj;
        /// <summary>
        /// The key captured from the constructor or the RuntimeLicense setter, and passed to every
        /// deferred LicenseValidator.Check call.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, the public methods skip LicenseValidator.Check. It becomes true after a
        /// pre-licensed start or after a successful check.
        /// </summary>
        private bool rtk_pass;
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // Reads the lock from the core, which was first given the private syncObj in the
            // constructor.
            get {
                return obj.GetSyncRoot();
            }
            // Replacing the root goes through the ComponentCore base type of the core. Later reads
            // of SyncRoot return the new value.
            set {
    
                ((ComponentCore)obj).SetSyncRoot(value);
            }
        }

        /// <summary>
        /// Delegate for the raw intercept event. Its arguments carry an operation number, an id and
        /// an untyped object, with nothing returned to the caller.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, HttpserverSupercoreInterceptEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            // With no subscriber, the method returns immediately without creating event args.
            if (OnSupercoreIntercept != null) {
                HttpserverSupercoreInterceptEventArgs e = new HttpserverSupercoreInterceptEventArgs();
                // Every event-args object takes the core's current charset before the handler
                // runs, so string conversions on the args follow the core's setting.
                e.Charset = obj.GetCharset();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    // The handler runs synchronously on the caller's thread, so a slow handler
                    // delays whatever operation raised it.
                    OnSupercoreIntercept(this, e);
                } catch (System.Exception ex) {
                    // A handler exception is never rethrown here. It is wrapped with error code -1
                    // and a message naming the event, and then reported.
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    // OnError receives only the code and description. ConnectionID keeps its
                    // default because no connection ID reaches this method. An exception thrown by
                    // the OnError handler itself is not caught here.
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Allows to work with underlying SBB component.")]
        public event Httpserver.OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnAcceptHandler(object sender, HttpserverAcceptEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
            if (OnAccept != null) {
                HttpserverAcceptEventArgs e = new HttpserverAcceptEventArgs();
                e.Charset = obj.GetCharset();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // The handler sees the caller's current choice and may change e.Accept to refuse
                // the connection.
                e._Accept = accept[0];
                try {
                    OnAccept(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // The copy back runs after the try/catch, so a value set before a handler threw is
                // still returned. For example, Accept set to false followed by an exception leaves
                // accept[0] false.
                accept[0] = e._Accept;
            }
        }

        [Description("Reports an incoming connection.")]
        public event Httpserver.OnAcceptHandler OnAccept;
        
        public delegate void OnAuthAttemptHandler(object sender, HttpserverAuthAttemptEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow) {
            if (OnAuthAttempt != null) {
                HttpserverAuthAttemptEventArgs e = new HttpserverAuthAttemptEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._Username = username;
                e._Password = password;
                e._Allow = allow[0];
                try {
                    OnAuthAttempt(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // With no subscriber this line is never reached, so allow[0] keeps the caller's
                // initial value.
                allow[0] = e._Allow;
            }
        }

        [Description("Fires when a connected client makes an authentication attempt.")]
        public event Httpserver.OnAuthAttemptHandler OnAuthAttempt;
        
        public delegate void OnCertificateValidateHandler(object sender, HttpserverCertificateValidateEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCertificateValidate(long connectionID, bool[] accept) {
            if (OnCertificateValidate != null) {
                HttpserverCertificateValidateEventArgs e = new HttpserverCertificateValidateEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    OnCertificateValidate(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // The decision is written back even when the handler threw after changing it.
                accept[0] = e._Accept;
            }
        }

        [Description("Fires when a client certificate needs to be validated.")]
        public event Httpserver.OnCertificateValidateHandler OnCertificateValidate;
        
        public delegate void OnConnectHandler(object sender, HttpserverConnectEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
            if (OnConnect != null) {
                HttpserverConnectEventArgs e = new HttpserverConnectEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try {
                    OnConnect(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Reports an accepted connection.")]
        public event Httpserver.OnConnectHandler OnConnect;
        
        public delegate void OnCustomRequestHandler(object sender, HttpserverCustomRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled) {
            if (OnCustomRequest != null) {
                HttpserverCustomRequestEventArgs e = new HttpserverCustomRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._HTTPMethod = HTTPMethod;
                e._Handled = handled[0];
                try {
                    OnCustomRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the CustomRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // The caller reads handled[0] after this returns to learn whether the handler
                // claimed the request.
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a request of a non-standard type (method).")]
        public event Httpserver.OnCustomRequestHandler OnCustomRequest;
        
        public delegate void OnDataHandler(object sender, HttpserverDataEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer) {
            if (OnData != null) {
                HttpserverDataEventArgs e = new HttpserverDataEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    OnData(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Data event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Supplies a data chunk received within a POST or PUT upload.")]
        public event Httpserver.OnDataHandler OnData;
        
        public delegate void OnDeleteRequestHandler(object sender, HttpserverDeleteRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDeleteRequest(long connectionID, string URI, bool[] handled) {
            if (OnDeleteRequest != null) {
                HttpserverDeleteRequestEventArgs e = new HttpserverDeleteRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnDeleteRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the DeleteRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // Copy back after the try/catch, as in the other request events.
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a DELETE request.")]
        public event Httpserver.OnDeleteRequestHandler OnDeleteRequest;
        
        public delegate void OnDisconnectHandler(object sender, HttpserverDisconnectEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID) {
            if (OnDisconnect != null) {
                HttpserverDisconnectEventArgs e = new HttpserverDisconnectEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                try {
                    OnDisconnect(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Fires to report a disconnected client.")]
        public event Httpserver.OnDisconnectHandler OnDisconnect;
        
        public delegate void OnErrorHandler(object sender, HttpserverErrorEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, string description) {
            if (OnError != null) {
                HttpserverErrorEventArgs e = new HttpserverErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Information about errors during data delivery.")]
        public event Httpserver.OnErrorHandler OnError;
        
        public delegate void OnExternalSignHandler(object sender, HttpserverExternalSignEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                HttpserverExternalSignEventArgs e = new HttpserverExternalSignEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // The handler's result, or the caller's initial value if the handler never
                // assigned one, goes back through the array.
                signedData[0] = e._SignedData;
            }
        }

        [Description("Handles remote or external signing initiated by the server protocol.")]
        public event Httpserver.OnExternalSignHandler OnExternalSign;
        
        public delegate void OnFileErrorHandler(object sender, HttpserverFileErrorEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFileError(long connectionID, string fileName, int errorCode) {
            if (OnFileError != null) {
                HttpserverFileErrorEventArgs e = new HttpserverFileErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._FileName = fileName;
                e._ErrorCode = errorCode;
                try {
                    OnFileError(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the FileError event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Reports a file access error to the application.")]
        public event Httpserver.OnFileErrorHandler OnFileError;
        
        public delegate void OnGetRequestHandler(object sender, HttpserverGetRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireGetRequest(long connectionID, string URI, bool[] handled) {
            if (OnGetRequest != null) {
                HttpserverGetRequestEventArgs e = new HttpserverGetRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnGetRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the GetRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a GET request.")]
        public event Httpserver.OnGetRequestHandler OnGetRequest;
        
        public delegate void OnHeadRequestHandler(object sender, HttpserverHeadRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeadRequest(long connectionID, string URI, bool[] handled) {
            if (OnHeadRequest != null) {
                HttpserverHeadRequestEventArgs e = new HttpserverHeadRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnHeadRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the HeadRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a HEAD request.")]
        public event Httpserver.OnHeadRequestHandler OnHeadRequest;
        
        public delegate void OnNotificationHandler(object sender, HttpserverNotificationEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                HttpserverNotificationEventArgs e = new HttpserverNotificationEventArgs();
                e.Charset = obj.GetCharset();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("This event notifies the application about an underlying control flow event.")]
        public event Httpserver.OnNotificationHandler OnNotification;
        
        public delegate void OnOptionsRequestHandler(object sender, HttpserverOptionsRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireOptionsRequest(long connectionID, string URI, bool[] handled) {
            if (OnOptionsRequest != null) {
                HttpserverOptionsRequestEventArgs e = new HttpserverOptionsRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnOptionsRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the OptionsRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports an OPTIONS request.")]
        public event Httpserver.OnOptionsRequestHandler OnOptionsRequest;
        
        public delegate void OnPatchRequestHandler(object sender, HttpserverPatchRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePatchRequest(long connectionID, string URI, bool[] handled) {
            if (OnPatchRequest != null) {
                HttpserverPatchRequestEventArgs e = new HttpserverPatchRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnPatchRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the PatchRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a PATCH request.")]
        public event Httpserver.OnPatchRequestHandler OnPatchRequest;
        
        public delegate void OnPostRequestHandler(object sender, HttpserverPostRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePostRequest(long connectionID, string URI, bool[] handled) {
            if (OnPostRequest != null) {
                HttpserverPostRequestEventArgs e = new HttpserverPostRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnPostRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the PostRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a POST request.")]
        public event Httpserver.OnPostRequestHandler OnPostRequest;
        
        public delegate void OnPutRequestHandler(object sender, HttpserverPutRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePutRequest(long connectionID, string URI, bool[] handled) {
            if (OnPutRequest != null) {
                HttpserverPutRequestEventArgs e = new HttpserverPutRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnPutRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the PutRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a PUT request.")]
        public event Httpserver.OnPutRequestHandler OnPutRequest;
        
        public delegate void OnTLSEstablishedHandler(object sender, HttpserverTLSEstablishedEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID) {
            if (OnTLSEstablished != null) {
                HttpserverTLSEstablishedEventArgs e = new HttpserverTLSEstablishedEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                try {
                    OnTLSEstablished(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Reports the setup of a TLS session.")]
        public event Httpserver.OnTLSEstablishedHandler OnTLSEstablished;
        
        public delegate void OnTLSPSKHandler(object sender, HttpserverTLSPSKEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
            if (OnTLSPSK != null) {
                HttpserverTLSPSKEventArgs e = new HttpserverTLSPSKEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    OnTLSPSK(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                // Both values are copied back even if the handler threw part way, so one may be
                // updated while the other is not.
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }

        [Description("Requests a pre-shared key for TLS-PSK.")]
        public event Httpserver.OnTLSPSKHandler OnTLSPSK;

        public delegate void OnTLSShutdownHandler(object sender, HttpserverTLSShutdownEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID) {
            if (OnTLSShutdown != null) {
                HttpserverTLSShutdownEventArgs e = new HttpserverTLSShutdownEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                try {
                    OnTLSShutdown(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
            }
        }

        [Description("Reports closure of a TLS session.")]
        public event Httpserver.OnTLSShutdownHandler OnTLSShutdown;
        
        public delegate void OnTraceRequestHandler(object sender, HttpserverTraceRequestEventArgs e);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTraceRequest(long connectionID, string URI, bool[] handled) {
            if (OnTraceRequest != null) {
                HttpserverTraceRequestEventArgs e = new HttpserverTraceRequestEventArgs();
                e.Charset = obj.GetCharset();
                e._ConnectionID = connectionID;
                e._URI = URI;
                e._Handled = handled[0];
                try {
                    OnTraceRequest(this, e);
                } catch (System.Exception ex) {
                    CoreException ex2 = new CoreException(ex, -1,
                        "An unhandled error occurred in the TraceRequest event handler: " + ex.Message);
                    if (OnError != null) {
                        HttpserverErrorEventArgs exevt;
                        exevt = new HttpserverErrorEventArgs();
                        exevt._ErrorCode = ex2.GetErrorCode(); exevt._Description = ex2.GetDescription();
                        OnError(this, exevt);
                    }
                    ((ComponentCore)obj).ReportHandlerError(ex2);
                }
                handled[0] = e._Handled;
            }
        }

        [Description("Reports a TRACE request.")]
        public event Httpserver.OnTraceRequestHandler OnTraceRequest;

        /// <summary>
        /// The completion delegate for StartAsync. Its arguments carry an error code and
        /// description only when Start threw a CoreException.
        /// </summary>
        public delegate void OnStartCompletedHandler(object sender, HttpserverAsyncCompletedEventArgs e);

        /// <summary>
        /// Raised from the background task's finally block, so handlers run on a thread-pool thread
        /// rather than on the caller's thread.
        /// </summary>
        public event Httpserver.OnStartCompletedHandler StartCompleted;
        /// <summary>
        /// The completion delegate for StopAsync, built like the one for StartAsync.
        /// </summary>
        public delegate void OnStopCompletedHandler(object sender, HttpserverAsyncCompletedEventArgs e);

        public event Httpserver.OnStopCompletedHandler StopCompleted;

        private static object httpCtx = null;

        private static object GetHttpContextBase() {
            return null;
        }

        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        [ReadOnly(true)]
        [Category("HTTPServer")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
            get {
                // Each read wraps the core's current object in a new ExternalCrypto, so two reads
                // return different wrapper instances over the same core object. A null core value
                // gives null.
                try { ExternalCryptoCore val = obj.GetExternalCrypto();
                    return (val != null) ? new ExternalCrypto(val) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        /// <summary>
        /// ShouldSerialize returning false keeps the designer from writing this property into
        /// generated code, even though it is browsable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        [ReadOnly(true)]
        [Category("HTTPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Populates the pinned client details.")]
        public TLSClientEntry PinnedClient {
            get {
                // A fresh TLSClientEntry wrapper over the core's pinned-client entry, filled after
                // a PinClient call.
                try { TLSClientEntryCore val = obj.GetPinnedClient();
                    return (val != null) ? new TLSClientEntry(val) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        /// <summary>
        /// Excluded from designer serialization, as are the other read-only wrapper properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() {
            return false;
        }

        [Category("HTTPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains the certificate chain of the pinned client.")]
        public CertificateList PinnedClientChain {
            get {
                // This getter and the certificate and user list properties rethrow as
                // SecureBlackboxException, not SecureBlackboxHttpserverException like most members
                // here.
                try { CertificateListCore val = obj.GetPinnedClientChain();
                    return (val != null) ? new CertificateList(val, true, 0) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxException(ex); }
            }
        }

        [Category("HTTPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The server's TLS certificates.")]
        public CertificateList ServerCertificates {
            get {
                // The get side wraps the core list with false as the second argument, unlike
                // PinnedClientChain, which passes true.
                try { CertificateListCore val = obj.GetServerCertificates();
                    return (val != null) ? new CertificateList(val, false, 0) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxException(ex); }
            }
            set  {
                // Assigning null hands null to the core. Otherwise the core receives the wrapper's
                // underlying CertificateListCore, not a copy made here.
                try { obj.SetServerCertificates((value != null) ? (CertificateListCore) value.GetUnderlyingObject() : null); }
                catch (CoreException ex) {
                    throw new SecureBlackboxException(ex); }
            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTTPServer")]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings {
            get {
                // Read-only wrapper. Settings are changed through the returned object, not by
                // assigning a new one.
                try { SocketSettingsCore val = obj.GetSocketSettings();
                    return (val != null) ? new SocketSettings(val) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        /// <summary>
        /// Excluded from designer output by ShouldSerialize, despite being Browsable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Manages TLS layer settings.")]
        public TLSSettings TLSSettings {
            get {
                // Each read wraps the core's TLS settings object in a new TLSSettings instance.
                try { TLSSettingsCore val = obj.GetTLSSettings();
                    return (val != null) ? new TLSSettings(val) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        /// <summary>
        /// Keeps the designer from serializing the TLS settings object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }

        [Category("HTTPServer")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Provides a list of registered users.")]
        public UserAccountList Users {
            get {
                // Wraps the core's user list. The AuthBasic and AuthDigest properties switch on
                // authentication.
                try { UserAccountListCore val = obj.GetUsers();
                    return (val != null) ? new UserAccountList(val, false, 0) : null; }
                catch (CoreException ex) {
                    throw new SecureBlackboxException(ex); }
            }
            set  {
                // Null is passed through as null. Otherwise the core gets the wrapper's underlying
                // UserAccountListCore.
                try { obj.SetUsers((value != null) ? (UserAccountListCore) value.GetUnderlyingObject() : null); }
                catch (CoreException ex) {
                    throw new SecureBlackboxException(ex); }
            }
        }

        [DefaultValue(false)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Category("HTTPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates whether the server is active and is listening to new connections.")]
        public bool Active {
            get {
                // Read-only. It reflects the core's state as changed by Start and Stop.
                try { return obj.GetActive(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(true)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables or disables keep-alive mode.")]
        public bool AllowKeepAlive {
            get {
                // The initial value is true, set in the constructor.
                try { return obj.GetAllowKeepAlive(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetAllowKeepAlive(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables or disables basic authentication.")]
        public bool AuthBasic {
            get {
                // Off by default, as the constructor sets it.
                try { return obj.GetAuthBasic(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetAuthBasic(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables or disables digest authentication.")]
        public bool AuthDigest {
            get {
                // Off by default. AuthDigestExpire and AuthRealm go with this setting.
                try { return obj.GetAuthDigest(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetAuthDigest(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(20)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies digest expiration time for digest authentication.")]
        public int AuthDigestExpire {
            get {
                // The initial value is 20, set in the constructor.
                try { return obj.GetAuthDigestExpire(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetAuthDigestExpire(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies authentication realm for digest and NTLM authentication.")]
        public string AuthRealm {
            get {
                // The default realm string is set in the constructor to match the DefaultValue
                // attribute.
                try { return obj.GetAuthRealm(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetAuthRealm(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(0)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Category("HTTPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates the bound listening port.")]
        public int BoundPort {
            get {
                // Read-only. It reports the port the core actually bound, which can differ from
                // Port when a port range is used.
                try { return obj.GetBoundPort(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(6)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("The default compression level to use.")]
        public int CompressionLevel {
            get {
                // The initial value is 6. It applies only while UseCompression is on.
                try { return obj.GetCompressionLevel(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetCompressionLevel(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("The document root of the server.")]
        public string DocumentRoot {
            get {
                // Starts empty, as set in the constructor.
                try { return obj.GetDocumentRoot(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetDocumentRoot(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(HttpserverErrorOrigins.eoLocal)]
        [Browsable(false)]
        [Category("HTTPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Indicates the endpoint where the error originates from.")]
        public HttpserverErrorOrigins ErrorOrigin {
            get {
                // The core stores the origin as an int, and this getter casts it to the enum. The
                // setter below casts the enum back.
                try { return (HttpserverErrorOrigins) obj.GetErrorOrigin(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetErrorOrigin((int) value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(HttpserverErrorSeverities.esWarning)]
        [Browsable(false)]
        [Category("HTTPServer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The severity of the error that happened.")]
        public HttpserverErrorSeverities ErrorSeverity {
            get {
                // Same int-to-enum cast as ErrorOrigin, with esWarning as the designer default.
                try { return (HttpserverErrorSeverities) obj.GetErrorSeverity(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetErrorSeverity((int) value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(20000)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the handshake timeout in milliseconds.")]
        public int HandshakeTimeout {
            get {
                // In milliseconds, so the initial 20000 means 20 seconds.
                try { return obj.GetHandshakeTimeout(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetHandshakeTimeout(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("The host to bind the listening port to.")]
        public string Host {
            get {
                // Empty by default, as set in the constructor.
                try { return obj.GetHost(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetHost(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(80)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the port number to listen for connections on.")]
        public int Port {
            get {
                // The getter calls the core directly, while the setter goes through the
                // IHttpServerCore interface cast, as in the constructor.
                try { return obj.GetPort(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { ((IHttpServerCore)obj).SetPort(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(0)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the lower limit of the listening port range for incoming connections.")]
        public int PortRangeFrom {
            get {
                // Both range limits start at 0, as set in the constructor.
                try { return obj.GetPortRangeFrom(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetPortRangeFrom(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(0)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the upper limit of the listening port range for incoming connections.")]
        public int PortRangeTo {
            get {
                try { return obj.GetPortRangeTo(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetPortRangeTo(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(360000)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the default session timeout value in milliseconds.")]
        public int SessionTimeout {
            get {
                // In milliseconds, so the initial 360000 is 360 seconds, or 6 minutes.
                try { return obj.GetSessionTimeout(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetSessionTimeout(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("The temporary path to use.")]
        public string TempDir {
            get {
                // Starts empty, as set in the constructor.
                try { return obj.GetTempDir(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetTempDir(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables chunked transfer.")]
        public bool UseChunkedTransfer {
            get {
                // Off by default.
                try { return obj.GetUseChunkedTransfer(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetUseChunkedTransfer(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables or disables server-side compression.")]
        public bool UseCompression {
            get {
                // Off by default. CompressionLevel is the level used when this is enabled.
                try { return obj.GetUseCompression(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetUseCompression(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Enables or disables the TLS requirement.")]
        public bool UseTLS {
            get {
                // Off by default. ServerCertificates and TLSSettings are the related settings.
                try { return obj.GetUseTLS(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetUseTLS(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        [DefaultValue("SecureBlackbox")]
        [Browsable(true)]
        [Category("HTTPServer")]
        [Description("Specifies the web site name to use in the certificate.")]
        public string WebsiteName {
            get {
                // Defaults to the same string as AuthRealm.
                try { return obj.GetWebsiteName(); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
            set  {
                try { obj.SetWebsiteName(value); }
                catch (CoreException ex) {
                    throw new SecureBlackboxHttpserverException(ex); }
            }
        }

        /// <summary>
        /// Performs file and options configuration.
        /// </summary>
        /// <param name="configurationString">The configuration string.</param>
        /// <returns>A configuration string result.</returns>
        /// <remarks>
        /// <para><b>Syntax</b></para><para><code>string result = object.Config("NodeID");</code></para><para>The following configurations are available:</para><list type="table"><item><term>NodeID</term><description>Returns node ID assigned to the instance.</description></item></list>
        /// </remarks>
        public string Config(string configurationString) {
            // The lazy license gate shared by every public method. It runs Check with the stored
            // key only while rtk_pass is false. If Check throws, the flag stays false and the next
            // call checks again.
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }

            // An exact, case-sensitive match on "NodeID" is answered from RootComponent and never
            // reaches the core. Any other string, including "nodeid", goes to obj.Config.
            if (configurationString == "NodeID")
                return RootComponent.GetNodeID();
            
            try { return obj.Config(configurationString); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Terminates the client connection.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="forced">Indicates whether to forcefully terminate the connection.</param> 
        public void DropClient(long connectionId, bool forced) {
            // The connection is addressed by the ID delivered in events such as OnConnect. The
            // call goes through the IHttpServerCore interface cast.
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            try { ((IHttpServerCore)obj).DropClient(connectionId, forced); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Retrieves the request data as a byte array.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <returns>A byte array containing the request data.</returns>
        public byte[] GetRequestBytes(long connectionId) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Reads the request body for a connection ID taken from a request event. Core failures
            // are rethrown as SecureBlackboxHttpserverException.
            try { return obj.GetRequestBytes(connectionId); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Returns the value of the specified request header.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="headerName">The name of the header to retrieve.</param> 
        /// <returns>String containing the header value.</returns>
        public string GetRequestHeader(long connectionId, string headerName) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Looks up one header by name on the given connection's request.
            try { return obj.GetRequestHeader(connectionId, headerName); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Saves the request data in the specified stream.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="outputStream">The output stream to store the data in.</param> 
        public void GetRequestStream(long connectionId, System.IO.Stream outputStream) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Writes the request data into the caller's stream. This method neither opens nor
            // closes that stream.
            try { obj.GetRequestStream(connectionId, outputStream); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Retrieves the request data as a string.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <returns>String containing the request data.</returns>
        public string GetRequestString(long connectionId) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // The string form of the request body, converted by the core.
            try { return obj.GetRequestString(connectionId); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Returns the username as extracted from the authentication header.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <returns>String containing the remote username.</returns>
        public string GetRequestUsername(long connectionId) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // The username comes from the connection's authentication header, as parsed by the
            // core.
            try { return obj.GetRequestUsername(connectionId); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Returns the list of currently connected clients.
        /// </summary>
        public string ListClients() {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Returns the connected clients as a single string from the core.
            try { return obj.ListClients(); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Pins the currently served client.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <remarks>
        /// The details of the pinned client are available via the
        /// <see cref="Httpserver.PinnedClient"/> and <see cref="Httpserver.PinnedClientChain"/>
        /// properties.
        /// </remarks>
        public void PinClient(long connectionId) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Fills PinnedClient and PinnedClientChain for the given connection. Read those
            // properties after this call.
            try { obj.PinClient(connectionId); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Sets the response data from a byte array.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="bytes">The response body as array of bytes.</param> 
        /// <param name="contentType">The content type of the specified data.</param> 
        public void SetResponseBytes(long connectionId, byte[] bytes, string contentType) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // The bytes and content type are handed to the core for the given connection's
            // response.
            try { obj.SetResponseBytes(connectionId, bytes, contentType); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Sets the file at the specified path as response data.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="fileName">The file name to load the body from.</param> 
        /// <param name="contentType">The content type of the file.</param> 
        public void SetResponseFile(long connectionId, string fileName, string contentType) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // The response body is taken from the named file.
            try { obj.SetResponseFile(connectionId, fileName, contentType); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Sets the value of the specified response header.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="headerName">The name of the header to set.</param> 
        /// <param name="value">The value of the header to set.</param> 
        /// <returns>True, if the header has been set successfully; false otherwise.</returns>
        public bool SetResponseHeader(long connectionId, string headerName, string value) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Unlike the other setters, this returns the core's success flag rather than void.
            try { return obj.SetResponseHeader(connectionId, headerName, value); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Sets the status code of the response.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="statusCode">The status code to return.</param> 
        public void SetResponseStatus(long connectionId, int statusCode) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Sets the HTTP status code for the given connection's response.
            try { obj.SetResponseStatus(connectionId, statusCode); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Specifies the response data with a stream.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="dataStream">The stream to send.</param> 
        /// <param name="closeStream">If True, then the stream is closed after being sent.</param> 
        /// <param name="contentType">The content type of the stream.</param> 
        public void SetResponseStream(long connectionId, System.IO.Stream dataStream, bool closeStream, string contentType) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // closeStream is passed on to the core, which decides whether to close dataStream
            // after sending.
            try { obj.SetResponseStream(connectionId, dataStream, closeStream, contentType); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Sets the string data as a response to the client.
        /// </summary>
        /// <param name="connectionId">ConnectionID of the client connection.</param> 
        /// <param name="dataStr">The string to set for response.</param> 
        /// <param name="contentType">The content type of the response.</param> 
        public void SetResponseString(long connectionId, string dataStr, string contentType) {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // The string body and its content type go to the core for the given connection.
            try { obj.SetResponseString(connectionId, dataStr, contentType); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <remarks>
        /// To stop the server, call the <see cref="Httpserver.Stop">Stop</see> method.
        /// </remarks>
        public void Start() {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Synchronous start. A core failure is rethrown to the caller as
            // SecureBlackboxHttpserverException.
            try { obj.Start(); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <remarks>
        /// This method starts the server asynchronously.
        /// To stop the server, call the <see cref="Httpserver.Stop">Stop</see> method.
        /// </remarks>
        public System.Threading.Tasks.Task StartAsync() {
            // The license check runs on the calling thread before any background work is queued.
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
            // A single guard string is shared with StopAsync, so a StartAsync still in flight also
            // blocks StopAsync, and the other way round.
            if (!string.IsNullOrEmpty(this.asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
            // Marked busy before the task is queued. The finally block inside the task clears the
            // mark.
            this.asyncMethodName = "StartAsync";
            // Start runs on a thread-pool task. A CoreException does not fault the returned task;
            // it reaches callers only through StartCompleted.
            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                CoreException ex = null;
                // The guard is cleared before StartCompleted runs, so a completion handler can
                // start another async call straight away. Exceptions other than CoreException
                // still pass through the finally block and fault the task.
                try { this.obj.Start(); } catch (CoreException _e) { ex = _e; } finally { this.asyncMethodName = "";
                    if (this.StartCompleted != null) {
                        HttpserverAsyncCompletedEventArgs e = new HttpserverAsyncCompletedEventArgs();
                        // The error fields are filled only when a CoreException was caught. Empty
                        // fields in the args mean Start returned normally.
                        if (ex != null) { e._ErrorCode = ex.GetErrorCode(); e._Description = ex.GetDescription(); }
                        this.StartCompleted(this, e);
                    } }
            });
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public void Stop() {
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
        
            // Synchronous stop, with failures wrapped like those of Start.
            try { obj.Stop(); }
            catch (CoreException ex) {
                throw new SecureBlackboxHttpserverException(ex); }
        }

        /// <remarks>
        /// This method stops the server asynchronously.
        /// </remarks>
        public System.Threading.Tasks.Task StopAsync() {
            // Shares the async guard and the completion logic of StartAsync, but calls Stop and
            // raises StopCompleted.
            if (!this.rtk_pass) { LicenseValidator.Check(602, typeof(Httpserver), rtk); this.rtk_pass = true; }
            if (!string.IsNullOrEmpty(this.asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
            this.asyncMethodName = "StopAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(() => {
                CoreException ex = null;
                // Clears the guard before raising StopCompleted. A CoreException is kept only in
                // the completion args, and the task itself completes normally.
                try { this.obj.Stop(); } catch (CoreException _e) { ex = _e; } finally { this.asyncMethodName = "";
                    if (this.StopCompleted != null) {
                        HttpserverAsyncCompletedEventArgs e = new HttpserverAsyncCompletedEventArgs();
                        if (ex != null) { e._ErrorCode = ex.GetErrorCode(); e._Description = ex.GetDescription(); }
                        this.StopCompleted(this, e);
                    } }
            });
        }
    }
}
