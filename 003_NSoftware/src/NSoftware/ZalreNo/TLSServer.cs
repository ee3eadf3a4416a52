/*
 * Exposes a listening server, with TLS settings and per-connection events, as a disposable .NET
 * component whose state lives almost entirely in the inner object obj. Properties and methods
 * forward to obj and convert its sbx200n exceptions into ZalreNoTlsserverException or
 * ZalreNoException. The hidden public Fire methods turn callbacks into .NET events. Each builds an
 * args object, raises the matching event and sends any handler exception to OnError and to obj.
 * Every public method first passes a one-time gate driven by rtk and rtk_pass. The four Async
 * methods share one pending-call slot, so only one of them can be outstanding at a time.
 */
using System;
using System.ComponentModel;
using nsoftware.ZalreNo;
using nsoftware.SecureBlackbox;

namespace nsoftware.ZalreNo
{
    /// <summary>
    /// Tlsserver holds no cached copies of server settings: every property read and write goes to
    /// obj, so values always reflect obj's current state rather than anything stored in this class.
    /// </summary>
    public class Tlsserver : IDisposable, sbx200ca, sbx200p
    {
        /// <summary>
        /// Created once in the constructor and used by every property, method and Fire helper. If
        /// the constructor's try block catches an sbx200n before this assignment finishes, the
        /// field stays null.
        /// </summary>
        private sbx200cc obj;
        /// <summary>
        /// Handed to obj's constructor together with this. The SyncRoot setter goes to obj.h and
        /// does not update this field.
        /// </summary>
        private object syncObj;

        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// GetHttpContextBase always returns null, so this returns httpCtx when that field is set
        /// and null otherwise. The catch also turns any exception into null.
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

        /// <summary>
        /// The latest asynchronous operation method called.
        /// </summary>
        private string asyncMethodName = "";
        


        //constructors
        public Tlsserver() : this(null, null) { }
        /// <summary>
        /// All three shorter overloads chain into the (container, rtk) constructor, passing null
        /// for whichever argument they omit.
        /// </summary>
        public Tlsserver(string rtk) : this(null, rtk) { }
        public Tlsserver(IContainer container) : this(container, null) { }
        public Tlsserver(IContainer container, string rtk)
        {
            // With a container, the component is registered there so the container can dispose it
            // along with its other components.
            if (container != null)
                container.Add(this as IComponent);

            // Runs before obj exists and outside the try block, so an exception thrown here
            // escapes the constructor.
            sbx200f.a();
            // Initial values mirror the DefaultValue attributes on the properties below:
            // HandshakeTimeout 20000, Host "", Port 80, both port-range bounds 0, SessionTimeout
            // 360000, UseTLS false and WebsiteName "ZalreNo". Change both places together.
            try
            {
                // Any sbx200n thrown in this block is swallowed. A failure part way through leaves
                // the later initial values unapplied, yet the constructor still completes.
                this.syncObj = new object();
                this.obj = new sbx200cc(this, this.syncObj);
                this.obj.j(20000);
                this.obj.l("");
                this.obj.e(80);
                this.obj.f(0);
                this.obj.g(0);
                this.obj.i(360000);
                // obj.f has an int overload (used by PortRangeFrom's setter) and a bool overload
                // (used by UseTLS's setter). The literal's type picks which one runs, so 0 above
                // and false here reach different settings.
                this.obj.f(false);
                this.obj.m("ZalreNo");
            }
            catch (sbx200n)
            {
            }
            // Three cases. If sbx200r.d() is false and a key was given, the key is applied now and
            // the gate is marked passed. If sbx200r.d() is true, only the gate flag is set. If
            // sbx200r.d() is false and rtk is null, rtk_pass stays false and the first public
            // method call runs the gate instead.
            if (!sbx200r.d() && rtk != null)
            {
                this.rtk = rtk;
                // Not inside any try, so an exception from this call leaves the constructor.
                // rtk_pass is set only after the call returns.
                sbx200c.a(851, typeof(Tlsserver), rtk);
                this.rtk_pass = true;
                sbx200f.a(rtk);
            }
            else if (sbx200r.d())
            {
                // In this branch a key passed to the constructor is not stored in rtk, so
                // RuntimeLicense's getter will try to obtain one itself.
                this.rtk_pass = true;
            }
        }
        private String rtk = null;
        /// <summary>
        /// Checked at the top of every public method. Once true, the sbx200c.a call there is
        /// skipped for the rest of this instance's life, so at most one method call per instance
        /// pays for it.
        /// </summary>
        private bool rtk_pass = false;
        private System.ComponentModel.License lob = null;
        /// <summary>
        /// Releases lob only when it is set and then clears it, so a second call skips that step.
        /// obj is disposed whenever it is non-null but is not cleared, so calling Dispose twice
        /// disposes obj twice.
        /// </summary>
        private void MyDispose()
        {
            if (this.lob != null)
            {
              this.lob.Dispose();
              this.lob = null;
            }
            if (this.obj != null)
              this.obj.Dispose();
        }
        
        /// <summary>
        /// Hidden from the property grid. Content serialization together with DefaultValue("")
        /// means only a non-empty key is written out by the designer.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("TLSServer"), System.ComponentModel.Description("Runtime license key (derived automatically from the development license)."), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public String RuntimeLicense
        {
            get
            {
                // A non-empty stored key is returned at once, without calling sbx200c.a or
                // sbx200f.a again.
                if (this.rtk != null && this.rtk.Length > 0)
                    return this.rtk;
                try
                {
                    int dlcs = 0;
                    // Any exception from this lookup is swallowed, leaving rtk as it was. The
                    // value written to dlcs is not used afterwards.
                    this.rtk = sbx200c.a(851, typeof(Tlsserver), ref dlcs);
                }
                catch (Exception)
                {
                }
                // Only a non-empty result is forwarded to sbx200f.a. A null or empty lookup result
                // is not applied.
                if (!string.IsNullOrEmpty(this.rtk))
                {
                    sbx200f.a(this.rtk);
                }
                if (this.rtk != null)
                    return this.rtk;
                // The getter never returns null. With nothing stored and nothing obtained, the
                // caller sees "".
                return "";
            }
            set
            {
                // "-" acts as a clear request: rtk becomes null and sbx200f.a receives "". The
                // next get then runs the lookup again.
                if (value == "-") {
                    this.rtk = null;
                    sbx200f.a("");
                }
                else if (value != null && value.Length > 0) {
                    // Null or "" matches neither branch, so assigning them leaves the current key
                    // in place rather than clearing it.
                    this.rtk = value;
                    sbx200f.a(this.rtk);
                }
            }
        }
        // Dispose Functions
        
        protected virtual void Dispose(bool disposing)
        {
            // The class declares no finalizer, so this is reached with true only through
            // Dispose(). With false nothing is released.
            if (disposing)
            {
                MyDispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization keeps any finalizer in a derived class from running again
            // after resources were already released here.
            GC.SuppressFinalize(this);
        }
        
        
        //events
        [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// Each event has its own delegate type. The sender is always this component, because every
        /// Fire method passes this. The args class is specific to the event.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, TlsserverSupercoreInterceptEventArgs e);
        [System.ComponentModel.Description("Reports an incoming connection.")]
        public event OnAcceptHandler OnAccept;

        public delegate void OnAcceptHandler(object sender, TlsserverAcceptEventArgs e);
        [System.ComponentModel.Description("Fires when a client certificate needs to be validated.")]
        public event OnCertificateValidateHandler OnCertificateValidate;

        public delegate void OnCertificateValidateHandler(object sender, TlsserverCertificateValidateEventArgs e);
        [System.ComponentModel.Description("Reports an accepted connection.")]
        public event OnConnectHandler OnConnect;

        public delegate void OnConnectHandler(object sender, TlsserverConnectEventArgs e);
        [System.ComponentModel.Description("Supplies a data chunk received from a client.")]
        public event OnDataHandler OnData;

        public delegate void OnDataHandler(object sender, TlsserverDataEventArgs e);
        [System.ComponentModel.Description("Fires to report a disconnected client.")]
        public event OnDisconnectHandler OnDisconnect;

        public delegate void OnDisconnectHandler(object sender, TlsserverDisconnectEventArgs e);
        [System.ComponentModel.Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;

        public delegate void OnErrorHandler(object sender, TlsserverErrorEventArgs e);
        [System.ComponentModel.Description("Handles remote or external signing initiated by the server protocol.")]
        public event OnExternalSignHandler OnExternalSign;

        public delegate void OnExternalSignHandler(object sender, TlsserverExternalSignEventArgs e);
        [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        public delegate void OnNotificationHandler(object sender, TlsserverNotificationEventArgs e);
        [System.ComponentModel.Description("Reports the setup of a TLS session.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

        public delegate void OnTLSEstablishedHandler(object sender, TlsserverTLSEstablishedEventArgs e);
        [System.ComponentModel.Description("Requests a pre-shared key for TLS-PSK.")]
        public event OnTLSPSKHandler OnTLSPSK;

        public delegate void OnTLSPSKHandler(object sender, TlsserverTLSPSKEventArgs e);
        [System.ComponentModel.Description("Reports closure of a TLS session.")]
        public event OnTLSShutdownHandler OnTLSShutdown;

        public delegate void OnTLSShutdownHandler(object sender, TlsserverTLSShutdownEventArgs e);
        /// <summary>
        /// The four Completed events are raised only by the matching Async method, on the task's
        /// worker thread. On success their ErrorCode and Description stay at the args defaults.
        /// </summary>
        public event OnSendDataCompletedHandler SendDataCompleted;

        public delegate void OnSendDataCompletedHandler(object sender, TlsserverAsyncCompletedEventArgs e);
        public event OnSendTextCompletedHandler SendTextCompleted;

        public delegate void OnSendTextCompletedHandler(object sender, TlsserverAsyncCompletedEventArgs e);
        public event OnStartCompletedHandler StartCompleted;

        public delegate void OnStartCompletedHandler(object sender, TlsserverAsyncCompletedEventArgs e);
        public event OnStopCompletedHandler StopCompleted;

        public delegate void OnStopCompletedHandler(object sender, TlsserverAsyncCompletedEventArgs e);
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component."), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            // Both accessors go straight to obj. Setting SyncRoot replaces what obj holds, and the
            // local syncObj field stays untouched.
            get { return this.obj.ft(); }
            set { this.obj.h(value); }
        }
        
        /// <summary>
        /// Shared pattern for every Fire method. It does nothing when no handler is attached.
        /// Otherwise it fills a new args object, whose Charset comes from obj.ar(), and calls the
        /// handler synchronously on the calling thread. A handler exception is wrapped in an
        /// sbx200n with code -1, reported through OnError if subscribed, and then passed to obj
        /// through its sbx200t view.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, String id, object sbbObj)
        {
            if (OnSupercoreIntercept != null) {
                TlsserverSupercoreInterceptEventArgs e = new TlsserverSupercoreInterceptEventArgs();
                e.Charset = this.obj.ar();
                e._opId = opId;
                e._id = id;
                // The obj argument is handed to the handler as is, so a handler can act on that
                // object directly during the callback.
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    // The wrapper's code is always -1 and its message adds the handler's exception
                    // text to a fixed prefix. OnError receives the code and text read back from
                    // the wrapper.
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        /// <summary>
        /// accept is a one-element array used as an in/out value: index 0 seeds e.Accept before the
        /// handler and receives the handler's choice afterwards. With no handler attached the array
        /// is left untouched.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
        {
            if (OnAccept != null) {
                TlsserverAcceptEventArgs e = new TlsserverAcceptEventArgs();
                e.Charset = this.obj.ar();
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                // Reads only index 0, so the caller must pass an array of at least one element or
                // an IndexOutOfRangeException is thrown here.
                e._Accept = accept[0];
                try {
                    OnAccept(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
                // Written after the catch, so the value is copied back even when the handler
                // threw. Whatever the handler had set on e before throwing is what the caller
                // sees.
                accept[0] = e._Accept;
            }
        }
        
        /// <summary>
        /// Same in/out array pattern as FireAccept, here keyed by connection ID instead of remote
        /// address and port.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireCertificateValidate(long connectionID, bool[] accept)
        {
            if (OnCertificateValidate != null) {
                TlsserverCertificateValidateEventArgs e = new TlsserverCertificateValidateEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                e._Accept = accept[0];
                try {
                    OnCertificateValidate(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
                // As in FireAccept, the write-back happens whether or not the handler threw.
                accept[0] = e._Accept;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireConnect(long connectionID, string remoteAddress, int remotePort)
        {
            // Purely a notification: nothing flows back from the handler to the caller.
            if (OnConnect != null) {
                TlsserverConnectEventArgs e = new TlsserverConnectEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                e._RemoteAddress = remoteAddress;
                e._RemotePort = remotePort;
                try {
                    OnConnect(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        /// <summary>
        /// The buffer array is placed on the args object as is, so the handler sees the same array
        /// instance the caller passed in.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireData(long connectionID, byte[] buffer)
        {
            if (OnData != null) {
                TlsserverDataEventArgs e = new TlsserverDataEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                e._Buffer = buffer;
                try {
                    OnData(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireDisconnect(long connectionID)
        {
            // Like FireConnect, this returns nothing to the caller. A handler failure still goes
            // through OnError and obj.
            if (OnDisconnect != null) {
                TlsserverDisconnectEventArgs e = new TlsserverDisconnectEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnDisconnect(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        /// <summary>
        /// Raises OnError itself, so it is the one Fire method whose catch does not raise OnError
        /// again. A failing error handler therefore cannot trigger itself; its exception only goes
        /// to obj.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(long connectionID, int errorCode, string description)
        {
            if (OnError != null) {
                TlsserverErrorEventArgs e = new TlsserverErrorEventArgs();
                e.Charset = this.obj.ar();
                // The nested error args built by the other Fire methods never set ConnectionID, so
                // only errors raised through here carry one.
                e._ConnectionID = connectionID;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        /// <summary>
        /// signedData is a one-element in/out array: index 0 seeds e.SignedData and gets the
        /// handler's result back afterwards, even if the handler threw.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (OnExternalSign != null) {
                TlsserverExternalSignEventArgs e = new TlsserverExternalSignEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                // The handler is expected to fill SignedData from Data, HashAlgorithm and Pars. If
                // it leaves the field alone, the original signedData[0] is written back unchanged.
                e._SignedData = signedData[0];
                try {
                    OnExternalSign(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
                signedData[0] = e._SignedData;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            // Passes two strings through unchanged and reads nothing back from the handler.
            if (OnNotification != null) {
                TlsserverNotificationEventArgs e = new TlsserverNotificationEventArgs();
                e.Charset = this.obj.ar();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSEstablished(long connectionID)
        {
            // Called per connection with only its ID. Handler failures follow the shared OnError
            // and obj route.
            if (OnTLSEstablished != null) {
                TlsserverTLSEstablishedEventArgs e = new TlsserverTLSEstablishedEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnTLSEstablished(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        /// <summary>
        /// Two separate one-element in/out arrays, PSK and ciphersuite. Both index-0 values are
        /// read before the handler runs and both are written back after it, so each array must have
        /// at least one element.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
        {
            if (OnTLSPSK != null) {
                TlsserverTLSPSKEventArgs e = new TlsserverTLSPSKEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                e._Identity = identity;
                e._PSK = PSK[0];
                e._Ciphersuite = ciphersuite[0];
                try {
                    OnTLSPSK(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
                // Both write-backs run unconditionally once a handler exists. A handler that sets
                // only PSK still returns the original ciphersuite value.
                PSK[0] = e._PSK;
                ciphersuite[0] = e._Ciphersuite;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTLSShutdown(long connectionID)
        {
            // Mirrors FireTLSEstablished for the closing side of a connection and returns nothing
            // to the caller.
            if (OnTLSShutdown != null) {
                TlsserverTLSShutdownEventArgs e = new TlsserverTLSShutdownEventArgs();
                e.Charset = this.obj.ar();
                e._ConnectionID = connectionID;
                try {
                    OnTLSShutdown(this, e);
                }
                catch (Exception ex) {
                    sbx200n ex_ = new sbx200n(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                    if (OnError != null) {
                        TlsserverErrorEventArgs e_ = new TlsserverErrorEventArgs();
                        e_._ErrorCode = ex_.a();
                        e_._Description = ex_.b();
                        OnError(this, e_);
                    }
                    ((sbx200t)this.obj).a(ex_);
                }
            }
        }
        
        //properties
        [System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Provides access to external signing and DC parameters."), System.ComponentModel.Category("TLSServer")]
        public ExternalCrypto ExternalCrypto
        {
            // Builds a new ExternalCrypto wrapper on every read, around whatever obj.bc() returns.
            // A null from obj is returned as null instead of being wrapped.
            get {
                try
                {
                    sbx200ab retVal = this.obj.bc();    
                    return retVal == null ? null : new ExternalCrypto(retVal);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }
            }
        }
        /// <summary>
        /// The WinForms designer calls ShouldSerializeXxx to decide whether to write a property
        /// into generated code. Returning false keeps this read-only object out of it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Populates the pinned client details."), System.ComponentModel.Category("TLSServer")]
        public TLSClientEntry PinnedClient
        {
            get {
                try
                {
                    // Returns a fresh TLSClientEntry each read. What it holds depends on which
                    // connection was last passed to PinClient.
                    sbx200bn retVal = this.obj.a9();    
                    return retVal == null ? null : new TLSClientEntry(retVal);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedClient() {
            return false;
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), System.ComponentModel.Description("Contains the certificate chain of the pinned client."), System.ComponentModel.Category("TLSServer")]
        public CertificateList PinnedClientChain
        {
            get {
                try
                {
                    sbx200u retVal = this.obj.bb();    
                    // Each read wraps obj.bb() in a new CertificateList with true and 0 as the
                    // extra arguments. ServerCertificates passes false instead.
                    return retVal == null ? null : new CertificateList(retVal, true, 0);
                }
                catch (sbx200n ex)
                {
                    // Unlike its neighbours, this getter and ServerCertificates throw the general
                    // ZalreNoException rather than the Tlsserver-specific one.
                    throw new ZalreNoException(ex);
                }
            }
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content), System.ComponentModel.Description("The server's TLS certificates."), System.ComponentModel.Category("TLSServer")]
        public CertificateList ServerCertificates
        {
            get {
                try
                {
                    // Each read creates a new CertificateList around obj.aw(). Changes made
                    // through the wrapper reach whatever object obj returned.
                    sbx200u retVal = this.obj.aw();    
                    return retVal == null ? null : new CertificateList(retVal, false, 0);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoException(ex);
                }
            }set {
                try
                {
                    // Null is passed to obj as null. Otherwise the wrapper's underlying object is
                    // cast to sbx200u, so a list whose underlying object is of another type throws
                    // InvalidCastException before obj is called.
                    this.obj.c(value == null ? null : (sbx200u) value.GetUnderlyingObject());
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoException(ex);
                }
            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Manages network connection settings."), System.ComponentModel.Category("TLSServer")]
        public SocketSettings SocketSettings
        {
            get {
                try
                {
                    // A new SocketSettings wrapper per read, around obj.a3(), hidden from designer
                    // serialization like the other nested settings objects.
                    sbx200af retVal = this.obj.a3();    
                    return retVal == null ? null : new SocketSettings(retVal);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Manages TLS layer settings."), System.ComponentModel.Category("TLSServer")]
        public TLSSettings TLSSettings
        {
            get {
                try
                {
                    // A new TLSSettings wrapper per read, around obj.a2(). Changes go through the
                    // wrapper to obj's object rather than being set on this component.
                    sbx200ag retVal = this.obj.a2();    
                    return retVal == null ? null : new TLSSettings(retVal);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }
        /// <summary>
        /// Read-only: it reports obj.am(), and the server's running state changes only through
        /// Start, Stop or their Async forms.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(false), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Indicates whether the server is active and is listening to new connections."), System.ComponentModel.Category("TLSServer")]
        public bool Active
        {
            get {
                try {
                    return this.obj.am();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue(0), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.ReadOnly(true), System.ComponentModel.Description("Indicates the bound listening port."), System.ComponentModel.Category("TLSServer")]
        public int BoundPort
        {
            get {
                try {
                    // Read-only view of obj.au(). It is separate from the Port setting, which goes
                    // through obj.e and obj.at.
                    return this.obj.au();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue((TlsserverErrorOrigins) TlsserverErrorOrigins.eoLocal), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.Description("Indicates the endpoint where the error originates from."), System.ComponentModel.Category("TLSServer")]
        public TlsserverErrorOrigins ErrorOrigin
        {
            get {
                try {
                    // C# enum casts do not validate, so an int from obj.a7 or obj.a6 with no
                    // matching enum member is returned as that raw numeric value.
                    return (TlsserverErrorOrigins) this.obj.a6();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // The enum is passed to obj as its underlying int, so any int stored in a
                    // TlsserverErrorOrigins value reaches obj unchecked here.
                    this.obj.k((int)value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(false), System.ComponentModel.DefaultValue((TlsserverErrorSeverities) TlsserverErrorSeverities.esWarning), System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), System.ComponentModel.Description("The severity of the error that happened."), System.ComponentModel.Category("TLSServer")]
        public TlsserverErrorSeverities ErrorSeverity
        {
            get {
                try {
                    return (TlsserverErrorSeverities) this.obj.a7();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // obj.l is overloaded: this int form backs ErrorSeverity, while Host's setter
                    // calls the string form.
                    this.obj.l((int)value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(20000), System.ComponentModel.Description("Specifies the handshake timeout in milliseconds."), System.ComponentModel.Category("TLSServer")]
        public int HandshakeTimeout
        {
            get {
                try {
                    return this.obj.a1();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Uses the same obj.j call the constructor makes with 20000, which matches
                    // this property's DefaultValue.
                    this.obj.j(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(""), System.ComponentModel.Description("The host to bind the listening port to."), System.ComponentModel.Category("TLSServer")]
        public string Host
        {
            get {
                try {
                    return this.obj.ao();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Uses the string overload of obj.l, the same call the constructor makes with
                    // "".
                    this.obj.l(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(80), System.ComponentModel.Description("Specifies the port number to listen for connections on."), System.ComponentModel.Category("TLSServer")]
        public int Port
        {
            get {
                try {
                    return this.obj.at();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Forwards to obj.e, the same call the constructor makes with 80. The value
                    // actually bound after Start is read through BoundPort.
                    this.obj.e(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(0), System.ComponentModel.Description("Specifies the lower limit of the listening port range for incoming connections."), System.ComponentModel.Category("TLSServer")]
        public int PortRangeFrom
        {
            get {
                try {
                    return this.obj.ay();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Uses the int overload of obj.f. No ordering between PortRangeFrom and
                    // PortRangeTo is checked in this class; both values go to obj as given.
                    this.obj.f(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(0), System.ComponentModel.Description("Specifies the upper limit of the listening port range for incoming connections."), System.ComponentModel.Category("TLSServer")]
        public int PortRangeTo
        {
            get {
                try {
                    return this.obj.az();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Forwards to obj.g, matching the constructor's g(0). Like PortRangeFrom, the
                    // value is passed on without a range check here.
                    this.obj.g(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(360000), System.ComponentModel.Description("Specifies the default session timeout value in milliseconds."), System.ComponentModel.Category("TLSServer")]
        public int SessionTimeout
        {
            get {
                try {
                    return this.obj.a0();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Forwards to obj.i, the call the constructor makes with 360000.
                    this.obj.i(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(false), System.ComponentModel.Description("Enables or disables the TLS requirement."), System.ComponentModel.Category("TLSServer")]
        public bool UseTLS
        {
            get {
                try {
                    return this.obj.ax();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    // Uses the bool overload of obj.f, the same call the constructor makes with
                    // false.
                    this.obj.f(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }
        
        [System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue("ZalreNo"), System.ComponentModel.Description("Specifies the web site name to use in the certificate."), System.ComponentModel.Category("TLSServer")]
        public string WebsiteName
        {
            get {
                try {
                    // @as is C# verbatim-identifier syntax, needed because as is a keyword. The
                    // member is called like any other.
                    return this.obj.@as();
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
            set {
                try {
                    this.obj.m(value);
                }
                catch (sbx200n ex)
                {
                    throw new ZalreNoTlsserverException(ex);
                }

            }
        }

        

        public string Config(string configurationString)
        {
            // Gate used by every public method. If rtk_pass is still false, sbx200c.a runs with
            // the stored rtk, which may be null, and the flag is then set. The call sits outside
            // the try, so its exceptions propagate unwrapped and leave rtk_pass false, making the
            // next call try again.
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            // Exact, case-sensitive match. "NodeID" is answered by sbx200d.a() without consulting
            // obj, outside the try, so its exceptions are not wrapped.
            if (configurationString == "NodeID") {
                return sbx200d.a();
            }
            try {
                // Every other configuration string goes to obj.ce, and its returned string is
                // passed straight back to the caller.
                return this.obj.ce(configurationString);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }

        /// <summary>
        /// Drops the client with the specified ID.
        /// </summary>
        /// <param name="connectionId"> </param>
        /// <param name="forced"> </param>
        public void DropClient(long connectionId, bool forced)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // The connection ID and forced flag are passed to obj unchanged. Any sbx200n from
                // obj, for example for an unknown ID, surfaces as ZalreNoTlsserverException.
                this.obj.a(connectionId, forced);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }

        /// <summary>
        /// Returns the IDs of all connected clients.
        /// </summary>
        public string ListClients()
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Calls the parameterless overload of obj.br. SendData uses br(long, byte[]), so
                // the argument list decides which runs.
                return this.obj.br();
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }

        /// <summary>
        /// Pins the client with the given ID.
        /// </summary>
        /// <param name="connectionId"> </param>
        public void PinClient(long connectionId)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Uses the long overload of obj.f. Afterwards PinnedClient and PinnedClientChain
                // read their data from obj.
                this.obj.f(connectionId);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }

        /// <summary>
        /// Sends the byte array to the specified client.
        /// </summary>
        /// <param name="connectionID"> </param>
        /// <param name="buffer"> </param>
        public void SendData(long connectionID, byte[] buffer)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Runs synchronously on the caller's thread and does not check asyncMethodName, so
                // it can run while an Async call is still pending.
                this.obj.br(connectionID, buffer);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }


        /// <summary>
        /// Sends the byte array to the specified client.
        /// The async version of SendData.
        /// </summary>
        /// <param name="connectionID"> </param>
        /// <param name="buffer"> </param>
        public System.Threading.Tasks.Task SendDataAsync(long connectionID, byte[] buffer)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            // asyncMethodName is one slot shared by all four Async methods. For example, while
            // StartAsync is pending, SendDataAsync throws InvalidOperationException naming
            // 'StartAsync'. The check and the assignment are not done under a lock.
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            // Set before the task is queued, so a second Async call made immediately afterwards
            // sees the slot taken.
            asyncMethodName = "SendDataAsync";

            // Queued on the default task scheduler. The connection ID and buffer are captured by
            // the lambda and read only when the task runs.
            var t = System.Threading.Tasks.Task.Factory.StartNew(() => {
                    sbx200n retex = null;
                    try {
                        this.obj.br(connectionID, buffer);
                    }
                    catch (sbx200n ex) {
                        // Only sbx200n is caught. Any other exception type from obj still runs the
                        // finally block and then faults the returned task.
                        retex = ex;
                    }
                    finally {
                        // Cleared before SendDataCompleted fires, so a handler may start another
                        // Async call. Clearing in finally also frees the slot when obj throws.
                        asyncMethodName = "";
                        if (this.SendDataCompleted != null)
                        {
                            TlsserverAsyncCompletedEventArgs args = new TlsserverAsyncCompletedEventArgs();
                            if (retex != null) {
                                args._ErrorCode = retex.a();
                                args._Description = retex.b();
                            }
                            // Raised on the worker thread, not the caller's. The returned task
                            // completes only after this handler returns, and an exception from the
                            // handler faults the task.
                            SendDataCompleted(this, args);
                        }
                    }
                });
            // For sbx200n failures the task completes normally, and the error is reported only
            // through SendDataCompleted's ErrorCode and Description.
            return t;
        }

        /// <summary>
        /// Sends a keep-alive request to the specified client.
        /// </summary>
        /// <param name="connectionId"> </param>
        public bool SendKeepAlive(long connectionId)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Returns obj.bs's result as is. A failure reported by obj as sbx200n is thrown
                // instead of returned as false.
                return this.obj.bs(connectionId);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }

        /// <summary>
        /// Sends the buffer string to the given ConnectionID.
        /// </summary>
        /// <param name="connectionId"> </param>
        /// <param name="text"> </param>
        public void SendText(long connectionId, string text)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // The text is passed to obj.bq as a string. Converting it to bytes is left to obj,
                // not done here.
                this.obj.bq(connectionId, text);
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }


        /// <summary>
        /// Sends the buffer string to the given ConnectionID.
        /// The async version of SendText.
        /// </summary>
        /// <param name="connectionId"> </param>
        /// <param name="text"> </param>
        public System.Threading.Tasks.Task SendTextAsync(long connectionId, string text)
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            // Shares the slot with SendDataAsync, StartAsync and StopAsync, so any pending one of
            // those blocks this call too.
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "SendTextAsync";

            var t = System.Threading.Tasks.Task.Factory.StartNew(() => {
                    sbx200n retex = null;
                    try {
                        // Same flow as SendDataAsync: an sbx200n is captured, the slot is cleared,
                        // and SendTextCompleted reports the outcome on the worker thread.
                        this.obj.bq(connectionId, text);
                    }
                    catch (sbx200n ex) {
                        retex = ex;
                    }
                    finally {
                        asyncMethodName = "";
                        if (this.SendTextCompleted != null)
                        {
                            TlsserverAsyncCompletedEventArgs args = new TlsserverAsyncCompletedEventArgs();
                            if (retex != null) {
                                args._ErrorCode = retex.a();
                                args._Description = retex.b();
                            }
                            SendTextCompleted(this, args);
                        }
                    }
                });
            return t;
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        public void Start()
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Synchronous start through obj.ap. The result can be checked afterwards with
                // Active and BoundPort.
                this.obj.ap();
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }


        /// <summary>
        /// Starts the server.
        /// The async version of Start.
        /// </summary>
        public System.Threading.Tasks.Task StartAsync()
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            // While any of the four Async methods is pending this throws at once, before any work
            // is queued. No StartCompleted event fires for the rejected call.
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "StartAsync";

            var t = System.Threading.Tasks.Task.Factory.StartNew(() => {
                    sbx200n retex = null;
                    try {
                        // Runs obj.ap on a pool thread. Events that obj raises while starting
                        // reach handlers on whatever thread obj uses.
                        this.obj.ap();
                    }
                    catch (sbx200n ex) {
                        retex = ex;
                    }
                    finally {
                        asyncMethodName = "";
                        if (this.StartCompleted != null)
                        {
                            TlsserverAsyncCompletedEventArgs args = new TlsserverAsyncCompletedEventArgs();
                            if (retex != null) {
                                args._ErrorCode = retex.a();
                                args._Description = retex.b();
                            }
                            // Fires with default args on success. On failure ErrorCode and
                            // Description come from the captured sbx200n, and the task itself does
                            // not fault.
                            StartCompleted(this, args);
                        }
                    }
                });
            return t;
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public void Stop()
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            try {
                // Synchronous stop through obj.aq. Like the other synchronous methods, it ignores
                // the Async slot.
                this.obj.aq();
            }
            catch (sbx200n ex) {
                throw new ZalreNoTlsserverException(ex);
            }
        }


        /// <summary>
        /// Stops the server.
        /// The async version of Stop.
        /// </summary>
        public System.Threading.Tasks.Task StopAsync()
        {
            if (!this.rtk_pass) {
                sbx200c.a(851, typeof(Tlsserver), this.rtk);
                this.rtk_pass = true;
            }
            // A pending StartAsync makes this throw, so stopping during an asynchronous start
            // needs the synchronous Stop.
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "StopAsync";

            var t = System.Threading.Tasks.Task.Factory.StartNew(() => {
                    sbx200n retex = null;
                    try {
                        this.obj.aq();
                    }
                    catch (sbx200n ex) {
                        retex = ex;
                    }
                    finally {
                        asyncMethodName = "";
                        if (this.StopCompleted != null)
                        {
                            TlsserverAsyncCompletedEventArgs args = new TlsserverAsyncCompletedEventArgs();
                            if (retex != null) {
                                args._ErrorCode = retex.a();
                                args._Description = retex.b();
                            }
                            // Raised from the finally block after the slot is cleared. As with the
                            // other Async methods, the returned task completes only after this
                            // handler returns.
                            StopCompleted(this, args);
                        }
                    }
                });
            return t;
        }


    }  // class Tlsserver       

}
