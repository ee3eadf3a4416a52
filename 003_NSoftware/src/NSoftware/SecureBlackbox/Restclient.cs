/*
 * Exposes HTTP request operations (GET, POST, PUT, DELETE, HEAD, OPTIONS, TRACE, with byte, file,
 * stream, JSON, XML and web-form forms) by forwarding nearly every call and setting to a single
 * inner sbx200e1 held in obj. Each request method first runs a one-time key step guarded by
 * rtk_pass, then calls obj and rethrows any sbx200n as a SecureBlackboxRestclientException. Each
 * ...Async variant claims the single asyncMethodName slot, runs the same obj call through
 * Task.Factory.StartNew and reports failure through its ...Completed event instead of throwing.
 * The Fire... methods build event-args from plain parameters, raise the public events, copy
 * handler answers back through one-element arrays, and route handler exceptions to OnError and
 * obj.a. Property getters wrap what obj returns in a new public wrapper on every read, and setters
 * unwrap before passing values back.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Component class whose instances own one sbx200e1 in obj for their whole lifetime; besides
    /// IDisposable it implements sbx200e0, sbx200b2, sbx200b3 and sbx200p, and the constructor
    /// hands this instance to the sbx200e1 it creates. Dispose releases obj without clearing the
    /// field, so members called afterwards still reach the disposed object.
    /// </summary>
    public class Restclient : IDisposable, sbx200e0, sbx200b2, sbx200b3, sbx200p {
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;
        /// <summary>
        /// Name of the ...Async method whose task is still running, or empty when none is. Every
        /// ...Async method throws InvalidOperationException while it is non-empty, sets it to its
        /// own name before starting the task, and the task clears it in its finally block before
        /// raising the Completed event. Synchronous methods neither read nor write it. Example:
        /// GetAsync stores "GetAsync"; a PostAsync made before that task's finally runs throws with
        /// a message naming GetAsync.
        /// </summary>
        private string asyncMethodName = "";

        #region delegate definitions
        
        /// <summary>
        /// Handler signatures for the public events below; when raised from this class, sender is
        /// always this Restclient instance. Each carries its own event-args type except the
        /// ...Completed handlers, which share one.
        /// </summary>
        public delegate void OnCertificateValidateHandler(object sender, RestclientCertificateValidateEventArgs e);
        public delegate void OnCookieHandler(object sender, RestclientCookieEventArgs e);
        /// <summary>
        /// All ...Completed delegates take RestclientAsyncCompletedEventArgs, so one method can be
        /// subscribed to several completion events; this class fills the error code and description
        /// only when the operation failed with sbx200n.
        /// </summary>
        public delegate void OnDeleteCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnDocumentBeginHandler(object sender, RestclientDocumentBeginEventArgs e);
        public delegate void OnDocumentEndHandler(object sender, RestclientDocumentEndEventArgs e);
        public delegate void OnDynamicDataNeededHandler(object sender, RestclientDynamicDataNeededEventArgs e);
        public delegate void OnErrorHandler(object sender, RestclientErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, RestclientExternalSignEventArgs e);
        public delegate void OnGetBytesCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnGetCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnGetFileCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnGetStreamCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnHeadCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnHeadersPreparedHandler(object sender, RestclientHeadersPreparedEventArgs e);
        public delegate void OnHeadersReceivedHandler(object sender, RestclientHeadersReceivedEventArgs e);
        public delegate void OnNotificationHandler(object sender, RestclientNotificationEventArgs e);
        public delegate void OnOptionsCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostBytesCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostFileCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostJSONCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostStreamCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostWebFormCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPostXMLCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnProgressHandler(object sender, RestclientProgressEventArgs e);
        public delegate void OnPutBytesCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPutCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPutFileCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPutJSONCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPutStreamCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnPutXMLCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        public delegate void OnRedirectionHandler(object sender, RestclientRedirectionEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, RestclientSupercoreInterceptEventArgs e);
        public delegate void OnTraceCompletedHandler(object sender, RestclientAsyncCompletedEventArgs e);
        #endregion
        private static object GetHttpContextBase() {
            return null;
        }

        private static object GetHttpContext() {
            try {
                return ((httpCtx != null) ? httpCtx : GetHttpContextBase());
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Inner object that every property, request method and Fire... helper goes through;
        /// created once in the constructor with this instance and syncObj, and disposed by
        /// MyDispose without being cleared.
        /// </summary>
        private sbx200e1 obj;
        /// <summary>
        /// Per-instance object given to sbx200e1 at construction; nothing in this class locks on
        /// it, and SyncRoot does not read it.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Key string kept for this instance; stays null unless a key reaches the constructor, the
        /// RuntimeLicense setter, or the lookup in the RuntimeLicense getter.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Once true, Config and the request methods skip the sbx200c.a(677, ...) call. It becomes
        /// true in the constructor when sbx200r.d() holds or a key is given, otherwise on the first
        /// such call, and nothing sets it back to false.
        /// </summary>
        private bool rtk_pass;
        private System.ComponentModel.License lob;
        /// <summary>
        /// Chains to the two-argument constructor with no container and no key, so unless
        /// sbx200r.d() is true the key step waits for the first Config or request call.
        /// </summary>
        public Restclient() : this(null,null) {
        }

        /// <summary>
        /// Key-only form; passes a null container to the main constructor.
        /// </summary>
        public Restclient(string rtk) : this(null,rtk) {
        }

        /// <summary>
        /// Container-only form; the key remains null and is handled as in the parameterless
        /// constructor.
        /// </summary>
        public Restclient(System.ComponentModel.IContainer container) : this(container,null) {
        }

        public Restclient(System.ComponentModel.IContainer container, string rtk) {
            // Registers the instance with the container first, cast as IComponent; a null
            // container skips registration entirely.
            if ((container != null)) {
                container.Add(this as System.ComponentModel.IComponent);
            }
            // Called with no arguments before the inner object exists; the overload taking a key
            // string is the one called later once a key is known.
            sbx200f.a();
            // The try covers creating syncObj and obj and the three initial settings; an sbx200n
            // from any of them is caught and dropped, and construction goes on to the key checks.
            try {
                syncObj = new object();
                obj = new sbx200e1(this, syncObj);
                // These are the calls the KeepAlivePolicy, UseDigestAuth and UseNTLMAuth setters
                // make (obj.c(int), obj.d(bool), obj.c(bool)), so a new instance starts with
                // KeepAlivePolicy cast from 0 and both authentication flags false, matching the
                // false DefaultValue on those two flags.
                obj.c(0);
                obj.d(false);
                obj.c(false);
            } catch (sbx200n) {
            }
            // When sbx200r.d() returns true the key step is marked done and the constructor
            // returns at once, so a key passed in is neither stored in rtk nor given to sbx200f.a
            // on this path; the RuntimeLicense getter can still fetch one later.
            if (sbx200r.d()) {
                rtk_pass = true;
                return;
            }
            // With a key, it is stored, sent once through sbx200c.a(677, ...) and then to
            // sbx200f.a, and rtk_pass is set so later calls skip that step. When neither branch
            // runs, rtk_pass stays false and the first Config or request call performs the step
            // with whatever rtk holds then, possibly null.
            if ((rtk != null)) {
                this.rtk = rtk;
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);
                return;
            }
        }

        /// <summary>
        /// Disposes lob when it is set and then obj; obj keeps its reference afterwards, so a
        /// second Dispose calls obj.Dispose again.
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
        /// Hidden from the property grid but serialized by content; reads and writes rtk and passes
        /// each non-empty value on to sbx200f.a.
        /// </summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // A cached non-empty rtk is returned as is; otherwise the key is looked up through the
            // ref-int overload of sbx200c.a, whose error code err is not examined.
            get {
                if (((rtk != null)
                            && (rtk.Length > 0))) {
                    return rtk;
                }
                // Any exception from the lookup is discarded, leaving rtk as it was. A lookup that
                // returns normally replaces rtk even with null, which the checks below turn into
                // an empty string.
                try {
                    int err = 0;
                    rtk = sbx200c.a(677, typeof(Restclient), ref err);
                } catch (Exception) {
                }
                // Only a non-empty result is passed to sbx200f.a; null or empty results skip it.
                if (!string.IsNullOrEmpty(rtk)) {
                    sbx200f.a(rtk);
                }
                // The getter never returns null: for example, rtk null and a lookup that throws
                // give "".
                if ((rtk != null)) {
                    return rtk;
                }
                return "";
            }
            // Three cases: "-" clears rtk to null and passes an empty string to sbx200f.a; null or
            // "" changes nothing; any other value is stored and passed on. rtk_pass is untouched,
            // so a key set here reaches sbx200c.a(677, ...) only when set before the first Config
            // or request call on an instance built without a key and without sbx200r.d().
            set {
                if ((value == "-")) {
                    rtk = null;
                    sbx200f.a("");
                    return;
                }
                if (((value != null)
                            && (value.Length > 0))) {
                    rtk = value;
                    sbx200f.a(rtk);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern; the class declares no finalizer, so the false branch is
        /// reached only from a derived class that calls it that way.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Public entry point: runs the managed cleanup and tells the garbage collector that no
        /// finalizer call is needed for this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region instance delegates and events
        
        /// <summary>
        /// Events raised by the Fire... methods below; a Fire method whose event has no subscribers
        /// returns at once without building args or touching any in/out array.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        [Description("Fires when the server's TLS certificate has to be validated.")]
        public event OnCertificateValidateHandler OnCertificateValidate;

        [Description("Fired to report a received cookie.")]
        public event OnCookieHandler OnCookie;

        [Description("Marks the start of the incoming HTML document or file.")]
        public event OnDocumentBeginHandler OnDocumentBegin;

        [Description("Marks the successful receipt of the incoming HTML document or file.")]
        public event OnDocumentEndHandler OnDocumentEnd;

        [Description("Requests a portion of data to be uploaded from the application.")]
        public event OnDynamicDataNeededHandler OnDynamicDataNeeded;

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;

        [Description("Fires when the request headers have been formed and are about to be sent to the server.")]
        public event OnHeadersPreparedHandler OnHeadersPrepared;

        [Description("Fires when the HTTP response headers have just been received from the server.")]
        public event OnHeadersReceivedHandler OnHeadersReceived;

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        [Description("Fires periodically during the data transfer.")]
        public event OnProgressHandler OnProgress;

        [Description("Fires when the server suggests a redirect.")]
        public event OnRedirectionHandler OnRedirection;

        /// <summary>
        /// Completion events for the ...Async methods. They are raised on the task's thread, not
        /// the caller's, after asyncMethodName has been cleared, so a handler may start the next
        /// async call.
        /// </summary>
        public event OnDeleteCompletedHandler DeleteCompleted;

        public event OnGetCompletedHandler GetCompleted;

        public event OnGetBytesCompletedHandler GetBytesCompleted;

        public event OnGetFileCompletedHandler GetFileCompleted;

        public event OnGetStreamCompletedHandler GetStreamCompleted;

        public event OnHeadCompletedHandler HeadCompleted;

        public event OnOptionsCompletedHandler OptionsCompleted;

        public event OnPostCompletedHandler PostCompleted;

        public event OnPostBytesCompletedHandler PostBytesCompleted;

        public event OnPostFileCompletedHandler PostFileCompleted;

        public event OnPostJSONCompletedHandler PostJSONCompleted;

        public event OnPostStreamCompletedHandler PostStreamCompleted;

        public event OnPostWebFormCompletedHandler PostWebFormCompleted;

        public event OnPostXMLCompletedHandler PostXMLCompleted;

        public event OnPutCompletedHandler PutCompleted;

        public event OnPutBytesCompletedHandler PutBytesCompleted;

        public event OnPutFileCompletedHandler PutFileCompleted;

        public event OnPutJSONCompletedHandler PutJSONCompleted;

        public event OnPutStreamCompletedHandler PutStreamCompleted;

        public event OnPutXMLCompletedHandler PutXMLCompleted;

        public event OnTraceCompletedHandler TraceCompleted;

        #endregion

        /// <summary>
        /// Passes straight through to obj: the getter returns obj.ft() and the setter goes through
        /// the sbx200t view of obj.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            get{
                return obj.ft();
            }
            set{
                ((sbx200t)obj).h(value);
            }
        }

        /// <summary>
        /// Shared shape of every Fire... method: nothing happens without subscribers; otherwise the
        /// args get Charset from obj.ar() plus the parameters, and the handler runs inside a try. A
        /// handler exception is wrapped in an sbx200n with code -1 and a message naming the event,
        /// reported through OnError when it has subscribers, then handed to obj.a; it is not
        /// rethrown here, so the caller continues normally. Here opId, id and sbbObj go into the
        /// args' internal fields unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                RestclientSupercoreInterceptEventArgs e = new RestclientSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        // Code and description come back out of bex through a() and b(), the same
                        // accessors the async methods use to fill their Completed args.
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    // Reached whether or not OnError has subscribers; after it the catch ends and
                    // control returns to whoever called this Fire method.
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// accept is a one-element in/out array: accept[0] seeds e._Accept and the handler's value
        /// is written back afterwards. Example: accept[0] false, the handler sets acceptance true,
        /// the caller sees accept[0] true. With no subscribers accept[0] is left as given, so a
        /// null or empty array only throws when a subscriber exists.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCertificateValidate(string address, bool[] accept) {
            if (OnCertificateValidate != null) {
                RestclientCertificateValidateEventArgs e = new RestclientCertificateValidateEventArgs();
                e.Charset = obj.ar();
                e._Address = address;
                e._Accept = accept[0];
                try {
                    OnCertificateValidate(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
                // Runs after the catch, so a value the handler set before throwing is still passed
                // back.
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Passes the cookie text through unchanged; nothing is read back from the args after the
        /// handler returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCookie(string cookieText) {
            if (OnCookie != null) {
                RestclientCookieEventArgs e = new RestclientCookieEventArgs();
                e.Charset = obj.ar();
                e._CookieText = cookieText;
                try {
                    OnCookie(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// No parameters and nothing read back; the args carry only Charset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentBegin() {
            if (OnDocumentBegin != null) {
                RestclientDocumentBeginEventArgs e = new RestclientDocumentBeginEventArgs();
                e.Charset = obj.ar();
                try {
                    OnDocumentBegin(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// Same shape as FireDocumentBegin, with its own args type and message text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentEnd() {
            if (OnDocumentEnd != null) {
                RestclientDocumentEndEventArgs e = new RestclientDocumentEndEventArgs();
                e.Charset = obj.ar();
                try {
                    OnDocumentEnd(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// bytesNeeded is copied into the args; nothing is read back from them afterwards, so no
        /// answer from the handler travels back to the caller through this method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDynamicDataNeeded(int bytesNeeded) {
            if (OnDynamicDataNeeded != null) {
                RestclientDynamicDataNeededEventArgs e = new RestclientDynamicDataNeededEventArgs();
                e.Charset = obj.ar();
                e._BytesNeeded = bytesNeeded;
                try {
                    OnDynamicDataNeeded(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// Unlike the other Fire methods, an exception from an OnError handler is not reported
        /// through OnError again, which would re-enter the same handler; it goes only to obj.a.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                RestclientErrorEventArgs e = new RestclientErrorEventArgs();
                e.Charset = obj.ar();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// Four inputs go to the args; signedData is a one-element in/out array whose slot seeds
        /// _SignedData and receives the handler's value afterwards, also when the handler threw.
        /// Example: signedData[0] starts empty, the handler fills the value, and the caller reads
        /// it from signedData[0].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                RestclientExternalSignEventArgs e = new RestclientExternalSignEventArgs();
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
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
                signedData[0] = e._SignedData;
            }
        }

        /// <summary>
        /// No parameters and nothing read back; the args carry only Charset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeadersPrepared() {
            if (OnHeadersPrepared != null) {
                RestclientHeadersPreparedEventArgs e = new RestclientHeadersPreparedEventArgs();
                e.Charset = obj.ar();
                try {
                    OnHeadersPrepared(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// Same shape as FireHeadersPrepared, with its own args type and message text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeadersReceived() {
            if (OnHeadersReceived != null) {
                RestclientHeadersReceivedEventArgs e = new RestclientHeadersReceivedEventArgs();
                e.Charset = obj.ar();
                try {
                    OnHeadersReceived(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// Passes both strings through unchanged; no answer flows back to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                RestclientNotificationEventArgs e = new RestclientNotificationEventArgs();
                e.Charset = obj.ar();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
            }
        }

        /// <summary>
        /// cancel is a one-element in/out array: cancel[0] seeds _Cancel and gets the handler's
        /// value back. Example: total 1000, current 250, cancel[0] false; a handler that asks to
        /// cancel leaves cancel[0] true for the caller to act on. total and current pass through
        /// without any checks.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProgress(long total, long current, bool[] cancel) {
            if (OnProgress != null) {
                RestclientProgressEventArgs e = new RestclientProgressEventArgs();
                e.Charset = obj.ar();
                e._Total = total;
                e._Current = current;
                e._Cancel = cancel[0];
                try {
                    OnProgress(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
                // Written back after the catch too, so a handler that sets the flag and then
                // throws still reports it.
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// Two in/out arrays: newURL[0] and allowRedirection[0] seed the args and both are
        /// overwritten with the handler's values afterwards. Example: oldURL "/a", newURL[0] "/b";
        /// a handler that changes the new URL to "/c" and leaves the flag alone returns "/c" and
        /// the original flag.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection) {
            if (OnRedirection != null) {
                RestclientRedirectionEventArgs e = new RestclientRedirectionEventArgs();
                e.Charset = obj.ar();
                e._OldURL = oldURL;
                e._NewURL = newURL[0];
                e._AllowRedirection = allowRedirection[0];
                try {
                    OnRedirection(this, e);
                }
                catch (Exception ex) {
                    sbx200n bex = new sbx200n(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);
                    if (OnError != null) {
                        RestclientErrorEventArgs err = new RestclientErrorEventArgs();
                        err._ErrorCode = bex.a();
                        err._Description = bex.b();
                        OnError(this, err);
                    }
                    obj.a(bex);
                }
                newURL[0] = e._NewURL;
                allowRedirection[0] = e._AllowRedirection;
            }
        }

        /// <summary>
        /// List properties share one shape: the getter wraps obj's list in a new CertificateList,
        /// or returns null when obj has none, so two reads give two wrapper objects; the setter
        /// unwraps with GetUnderlyingObject and passes null through. Errors surface as
        /// SecureBlackboxException, not the Restclient-specific exception most other properties
        /// use.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("RESTClient")]
        [Description("The certificates that must be rejected as trust anchors.")]
        public CertificateList BlockedCertificates {
            get {
                try{
                    sbx200u x = obj.dv();
                    return x != null ? new CertificateList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            // Goes through the sbx200bq view of obj; a value whose underlying object is not an
            // sbx200u fails the cast with InvalidCastException, which this catch for sbx200n does
            // not convert.
            set {
                try{
                    ((sbx200bq)obj).c(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// Same wrapping as BlockedCertificates, read from obj.dy() and written through the d
        /// method of the sbx200bq view.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [Category("RESTClient")]
        [Description("The TLS client certificate chain.")]
        public CertificateList ClientChain {
            get {
                try{
                    sbx200u x = obj.dy();
                    return x != null ? new CertificateList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            set {
                try{
                    ((sbx200bq)obj).d(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only: each read wraps obj.d3() in a new ConnectionInfo, or returns null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("RESTClient")]
        [Browsable(false)]
        [Description("Returns the details of the underlying network connection.")]
        [ReadOnly(true)]
        public ConnectionInfo ConnectionInfo {
            get {
                try{
                    sbx200br x = obj.d3();
                    return x != null ? new ConnectionInfo(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Returning false keeps the designer from writing this property into generated code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeConnectionInfo() {
            return false;
        }

        /// <summary>
        /// Read-only wrapper around obj.d4(); shown in the property grid yet excluded from designer
        /// code by ShouldSerializeExternalCrypto.
        /// </summary>
        [Category("RESTClient")]
        [Browsable(true)]
        [Description("Provides access to external signing and DC parameters.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ExternalCrypto ExternalCrypto {
            get {
                try{
                    sbx200ab x = obj.d4();
                    return x != null ? new ExternalCrypto(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Same designer exclusion as ShouldSerializeConnectionInfo.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        /// <summary>
        /// Read from obj.du(); written through the b method of the sbx200bq view.
        /// </summary>
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        public CertificateList KnownCertificates {
            get {
                try{
                    sbx200u x = obj.du();
                    return x != null ? new CertificateList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            set {
                try{
                    ((sbx200bq)obj).b(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// CRL list from obj.dw(); the setter reaches the obj.a overload chosen by the sbx200ac
        /// argument type.
        /// </summary>
        [Browsable(false)]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional CRLs for chain validation.")]
        public CRLList KnownCRLs {
            get {
                try{
                    sbx200ac x = obj.dw();
                    return x != null ? new CRLList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            set {
                try{
                    obj.a(value != null ? (sbx200ac)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// OCSP list from obj.dx(); the setter reaches the obj.a overload chosen by the sbx200ad
        /// argument type.
        /// </summary>
        [Browsable(false)]
        [Category("RESTClient")]
        [Description("Additional OCSP responses for chain validation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OCSPResponseList KnownOCSPs {
            get {
                try{
                    sbx200ad x = obj.dx();
                    return x != null ? new OCSPResponseList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            set {
                try{
                    obj.a(value != null ? (sbx200ad)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// No setter; each read builds a new ProxySettings around obj.d0(), or returns null.
        /// </summary>
        [Description("The proxy server settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("RESTClient")]
        public ProxySettings Proxy {
            get {
                try{
                    sbx200ae x = obj.d0();
                    return x != null ? new ProxySettings(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Excluded from designer code like the other settings wrappers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            return false;
        }

        /// <summary>
        /// Read-only; the list wrapper is built with false as its second argument, where
        /// ResponseHeaders and ServerChain pass true.
        /// </summary>
        [Category("RESTClient")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains HTTP request headers.")]
        public StringNameValuePairList RequestHeaders {
            get {
                try{
                    sbx200b6 x = obj.ci();
                    return x != null ? new StringNameValuePairList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// The getter wraps obj.cl(); the setter hands value.Unwrap(), or null, to obj.a.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("RESTClient")]
        [Description("Provides access to common HTTP request properties.")]
        [Browsable(false)]
        public HTTPRequestParameters RequestParameters {
            get {
                try{
                    sbx200b7 x = obj.cl();
                    return x != null ? new HTTPRequestParameters(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.a(value != null ? value.Unwrap() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Unlike the other ShouldSerialize methods this returns true whenever the getter yields a
        /// wrapper, and it builds a throwaway HTTPRequestParameters to decide.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeRequestParameters() {
            return (RequestParameters != null);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("RESTClient")]
        [Browsable(false)]
        [Description("Contains the HTTP server's response headers.")]
        public StringNameValuePairList ResponseHeaders {
            // Built with true as the second wrapper argument, unlike RequestHeaders.
            get {
                try{
                    sbx200b6 x = obj.ck();
                    return x != null ? new StringNameValuePairList(x, true, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only; each read wraps obj.cm() anew, or yields null.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Contains the HTTP server's response parameters.")]
        [Category("RESTClient")]
        public HTTPResponseParameters ResponseParameters {
            get {
                try{
                    sbx200b8 x = obj.cm();
                    return x != null ? new HTTPResponseParameters(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Excluded from designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeResponseParameters() {
            return false;
        }

        /// <summary>
        /// Read-only chain from obj.dz(), wrapped with true as the second argument like
        /// ResponseHeaders.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        [Description("The TLS server's certificate chain.")]
        [Category("RESTClient")]
        public CertificateList ServerChain {
            get {
                try{
                    sbx200u x = obj.dz();
                    return x != null ? new CertificateList(x, true, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only wrapper around obj.d1(); shown in the property grid yet never serialized by
        /// the designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("RESTClient")]
        [Description("Manages network connection settings.")]
        [ReadOnly(true)]
        public SocketSettings SocketSettings {
            get {
                try{
                    sbx200af x = obj.d1();
                    return x != null ? new SocketSettings(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        /// <summary>
        /// Read-only wrapper around obj.d2(), handled like SocketSettings.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("RESTClient")]
        [Description("Manages TLS layer settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TLSSettings TLSSettings {
            get {
                try{
                    sbx200ag x = obj.d2();
                    return x != null ? new TLSSettings(x) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }

        /// <summary>
        /// Read from obj.dt(); the setter reaches the obj.a overload chosen by the sbx200u argument
        /// type.
        /// </summary>
        [Browsable(false)]
        [Description("A list of trusted certificates for chain validation.")]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TrustedCertificates {
            get {
                try{
                    sbx200u x = obj.dt();
                    return x != null ? new CertificateList(x, false, 0) : null;
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
            set {
                try{
                    obj.a(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxException(bex);
                }
            }
        }

        /// <summary>
        /// Plain string pass-through: read from obj.m(), written with obj.c(string); errors become
        /// SecureBlackboxRestclientException.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("RESTClient")]
        [Description("Specifies a custom request verb.")]
        public string CustomRequest {
            get {
                try{
                    return obj.m();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.c(value);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// The setter stores a clone, so changes the caller makes to its array afterwards do not
        /// reach obj; null is passed as null. The getter returns obj.k() with no clone made here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
        [Category("RESTClient")]
        public byte[] DynamicData {
            get {
                try{
                    return obj.k();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.b(value != null ? (byte[])value.Clone() : null);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Converted by casting to and from int; a C# enum cast does not check range, so any int
        /// obj returns and any value cast to the enum pass through unchanged. The constructor's
        /// obj.c(0) sets the starting value.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(RestclientKeepAlivePolicies.ckapStandardDefined)]
        [Description("Defines the keep-alive handling policy.")]
        [Category("RESTClient")]
        public RestclientKeepAlivePolicies KeepAlivePolicy {
            get {
                try{
                    return (RestclientKeepAlivePolicies)obj.co();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.c((int)value);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through of obj.j(); no copy is made here.
        /// </summary>
        [Description("Contains the response content.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] OutputBytes {
            get {
                try{
                    return obj.j();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through of the parameterless obj.h().
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Contains the response content.")]
        [DefaultValue("")]
        [ReadOnly(true)]
        [Category("RESTClient")]
        public string OutputString {
            get {
                try{
                    return obj.h();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through of obj.cf().
        /// </summary>
        [ReadOnly(true)]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue("")]
        [Description("Contains the Reason Phrase element of the server's response.")]
        public string ReasonPhrase {
            get {
                try{
                    return obj.cf();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through of the parameterless obj.ce(); Config uses the string overload of
        /// the same name.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [Category("RESTClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [Description("Contains the Status Code element of the server's response.")]
        public int StatusCode {
            get {
                try{
                    return obj.ce();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Reads obj.ch() and writes obj.d(bool); the constructor's obj.d(false) gives the false
        /// starting value.
        /// </summary>
        [Category("RESTClient")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("Enables or disables the HTTP Digest authentication.")]
        public bool UseDigestAuth {
            get {
                try{
                    return obj.ch();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.d(value);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Reads obj.cg() and writes obj.c(bool); the constructor's obj.c(false) gives the false
        /// starting value.
        /// </summary>
        [Description("Enables or disables NTLM authentication.")]
        [DefaultValue(false)]
        [Category("RESTClient")]
        [Browsable(true)]
        public bool UseNTLMAuth {
            get {
                try{
                    return obj.cg();
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
            set {
                try{
                    obj.c(value);
                }
                catch (sbx200n bex) {
                    throw new SecureBlackboxRestclientException(bex);
                }
            }
        }

        /// <summary>
        /// Runs the one-time key step like the request methods, then answers "NodeID" from
        /// sbx200d.a() without consulting obj. The match is exact and case-sensitive, so "nodeid"
        /// goes to obj.ce(string) like any other configuration string.
        /// </summary>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if ((configurationString == "NodeID")) {
                return sbx200d.a();
            }
            try{
                return obj.ce(configurationString);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Synchronous shape shared by every verb below: the key step runs at most once per
        /// instance, then obj does the work on the calling thread and an sbx200n is rethrown as
        /// SecureBlackboxRestclientException; other exception types pass through unwrapped.
        /// asyncMethodName is not consulted, so this can run while an ...Async task is using obj.
        /// </summary>
        public void Delete(string url) {
            // rtk may still be null here when no key was ever supplied; sbx200c.a receives it as
            // is.
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.j(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async shape shared by every ...Async method: key step, then InvalidOperationException if
        /// another async call is running, then the name is recorded and the same obj call runs in a
        /// task from Task.Factory.StartNew on the current scheduler. An sbx200n is not thrown: its
        /// code and description go into the Completed args, and the Task completes normally.
        /// Another exception type faults the Task, yet the finally still clears the name and raises
        /// the event with no error fields.
        /// </summary>
        public Task DeleteAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            // The key step above runs even when this check then throws.
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            // Recorded before the task starts, so a second call from the same thread is rejected
            // even if the task has not begun running.
            asyncMethodName = "DeleteAsync";
            // url is captured by the lambda, and the request runs off the caller's thread.
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.j(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                // Cleared before the Completed handlers run, so a handler can
                                // start another async call without being rejected.
                                asyncMethodName = "";
                                // With no subscribers the event is skipped and the caller sees
                                // only a Task that completed without error.
                                if (DeleteCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    // A fresh args object per completion; on success its error
                                    // fields keep whatever defaults
                                    // RestclientAsyncCompletedEventArgs gives them.
                                    DeleteCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to the one-argument obj.f; Put uses the two-argument obj.f, so the overload is
        /// chosen by argument count.
        /// </summary>
        public void Get(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.f(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of Get, reported through GetCompleted.
        /// </summary>
        public Task GetAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "GetAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.f(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (GetCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    GetCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Returns obj.g(url) directly; the two-string obj.g is the one PutFile uses.
        /// </summary>
        public byte[] GetBytes(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                return obj.g(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Typed task: resolves to the bytes on success and to null when obj.g throws sbx200n, so a
        /// null Result together with GetBytesCompleted's error fields marks failure. Example: a
        /// failed request gives Result null and an error code taken from exc.a().
        /// </summary>
        public Task<byte[]> GetBytesAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "GetBytesAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            // Starts null and stays null on sbx200n, which is what the task
                            // returns in that case.
                            byte[] result = null;
                            try{
                                result = obj.g(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (GetBytesCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    GetBytesCompleted(this, er);
                                }
                            }
                            // Returned after the finally, so GetBytesCompleted has already fired
                            // by the time the Task's result is available.
                            return result;
            });
        }

        /// <summary>
        /// filename goes to obj.e together with the url, unchanged.
        /// </summary>
        public void GetFile(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.e(url, filename);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of GetFile, reported through GetFileCompleted; url and filename are captured
        /// when the call is made.
        /// </summary>
        public Task GetFileAsync(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "GetFileAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.e(url, filename);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (GetFileCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    GetFileCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// The caller keeps ownership of outputStream; obj.a(string, Stream) is the overload picked
        /// by the Stream argument, while PutJSON and PutBytes reach obj.a with string and byte[].
        /// </summary>
        public void GetStream(string url, System.IO.Stream outputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.a(url, outputStream);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// outputStream is captured by the task and used after this method returns, so it has to
        /// stay open until GetStreamCompleted fires or the Task finishes.
        /// </summary>
        public Task GetStreamAsync(string url, System.IO.Stream outputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "GetStreamAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.a(url, outputStream);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (GetStreamCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    GetStreamCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to the one-argument obj.h; Post uses the two-string obj.h and OutputString the
        /// parameterless one.
        /// </summary>
        public void Head(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.h(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of Head, reported through HeadCompleted.
        /// </summary>
        public Task HeadAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "HeadAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.h(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (HeadCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    HeadCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to obj.k(url); the DynamicData getter uses the parameterless obj.k.
        /// </summary>
        public void Options(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.k(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of Options, reported through OptionsCompleted.
        /// </summary>
        public Task OptionsAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "OptionsAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.k(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (OptionsCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    OptionsCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Sends content through obj.h(url, content), the two-string overload.
        /// </summary>
        public void Post(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.h(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of Post; content is captured together with url.
        /// </summary>
        public Task PostAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.h(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// byte[] content selects obj.b(string, byte[]); PostJSON's string content selects a
        /// different obj.b overload, so changing a parameter type here changes which operation
        /// runs.
        /// </summary>
        public void PostBytes(string url, byte[] contentBytes) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.b(url, contentBytes);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// contentBytes is captured as a reference, not copied, so changes the caller makes before
        /// the task reads it reach the request.
        /// </summary>
        public Task PostBytesAsync(string url, byte[] contentBytes) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostBytesAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.b(url, contentBytes);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostBytesCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostBytesCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to obj.i(url, filename); Trace uses the one-argument obj.i.
        /// </summary>
        public void PostFile(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.i(url, filename);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PostFile, reported through PostFileCompleted.
        /// </summary>
        public Task PostFileAsync(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostFileAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.i(url, filename);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostFileCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostFileCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// String content selects obj.b(string, string), distinct from the byte[] overload
        /// PostBytes uses and the Stream overload PutStream uses.
        /// </summary>
        public void PostJSON(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.b(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PostJSON, reported through PostJSONCompleted.
        /// </summary>
        public Task PostJSONAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostJSONAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.b(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostJSONCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostJSONCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Stream input selects obj.c(string, Stream); PutXML uses obj.c with two strings. The
        /// caller keeps ownership of inputStream.
        /// </summary>
        public void PostStream(string url, System.IO.Stream inputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.c(url, inputStream);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// inputStream is read by the task after this method returns, so it has to stay open until
        /// PostStreamCompleted fires or the Task finishes.
        /// </summary>
        public Task PostStreamAsync(string url, System.IO.Stream inputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostStreamAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.c(url, inputStream);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostStreamCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostStreamCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards all five strings to obj.a unchanged and in the same order; none of them is
        /// checked here.
        /// </summary>
        public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.a(url, fields, fileField, fileName, contentType);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PostWebForm; all five strings are captured when the call is made.
        /// </summary>
        public Task PostWebFormAsync(string url, string fields, string fileField, string fileName, string contentType) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostWebFormAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.a(url, fields, fileField, fileName, contentType);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostWebFormCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostWebFormCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to obj.d(url, content); the bool overload of obj.d is the UseDigestAuth setter.
        /// </summary>
        public void PostXML(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.d(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PostXML, reported through PostXMLCompleted.
        /// </summary>
        public Task PostXMLAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PostXMLAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.d(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PostXMLCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PostXMLCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to the two-argument obj.f; Get uses the one-argument obj.f.
        /// </summary>
        public void Put(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.f(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of Put, reported through PutCompleted.
        /// </summary>
        public Task PutAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.f(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// byte[] content selects obj.a(string, byte[]), beside PutJSON's string overload and
        /// GetStream's Stream overload.
        /// </summary>
        public void PutBytes(string url, byte[] contentBytes) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.a(url, contentBytes);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// contentBytes is captured without copying, as in PostBytesAsync.
        /// </summary>
        public Task PutBytesAsync(string url, byte[] contentBytes) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutBytesAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.a(url, contentBytes);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutBytesCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutBytesCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to obj.g(url, filename); GetBytes uses the one-argument obj.g.
        /// </summary>
        public void PutFile(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.g(url, filename);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PutFile, reported through PutFileCompleted.
        /// </summary>
        public Task PutFileAsync(string url, string filename) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutFileAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.g(url, filename);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutFileCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutFileCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// String content selects obj.a(string, string).
        /// </summary>
        public void PutJSON(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.a(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PutJSON, reported through PutJSONCompleted.
        /// </summary>
        public Task PutJSONAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutJSONAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.a(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutJSONCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutJSONCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Stream input selects obj.b(string, Stream); the caller keeps ownership of inputStream.
        /// </summary>
        public void PutStream(string url, System.IO.Stream inputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.b(url, inputStream);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// inputStream has to stay open until PutStreamCompleted fires or the Task finishes,
        /// because the task reads it after this returns.
        /// </summary>
        public Task PutStreamAsync(string url, System.IO.Stream inputStream) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutStreamAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.b(url, inputStream);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutStreamCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutStreamCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to obj.c(url, content); the name obj.c also covers the CustomRequest,
        /// KeepAlivePolicy and UseNTLMAuth setters and PostStream, told apart only by argument
        /// types.
        /// </summary>
        public void PutXML(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.c(url, content);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Async form of PutXML, reported through PutXMLCompleted.
        /// </summary>
        public Task PutXMLAsync(string url, string content) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "PutXMLAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.c(url, content);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (PutXMLCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    PutXMLCompleted(this, er);
                                }
                            }
            });
        }

        /// <summary>
        /// Forwards to the one-argument obj.i; PostFile uses the two-argument form.
        /// </summary>
        public void Trace(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            try{
                obj.i(url);
            }
            catch (sbx200n bex) {
                throw new SecureBlackboxRestclientException(bex);
            }
        }

        /// <summary>
        /// Like every other async form it reports through its own event, here TraceCompleted, and
        /// shares the single asyncMethodName slot with all the other ...Async methods.
        /// </summary>
        public Task TraceAsync(string url) {
            if (!rtk_pass) {
                sbx200c.a(677, typeof(Restclient), rtk);
                rtk_pass = true;
            }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "TraceAsync";
            return Task.Factory.StartNew(()=>{
                            sbx200n exc = null;
                            try{
                                obj.i(url);
                            }
                            catch (sbx200n bex) {
                                exc = bex;
                            }
                            finally{
                                asyncMethodName = "";
                                if (TraceCompleted != null) {
                                    RestclientAsyncCompletedEventArgs er = new RestclientAsyncCompletedEventArgs();
                                    if (exc != null) {
                                        er._ErrorCode = exc.a();
                                        er._Description = exc.b();
                                    }
                                    TraceCompleted(this, er);
                                }
                            }
            });
        }

    }
}
