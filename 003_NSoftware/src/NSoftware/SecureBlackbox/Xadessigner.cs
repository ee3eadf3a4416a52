using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
    /// <summary>Provides methods that create and customize XML signatures of increasingly advanced forms: XMLDSig, XAdES-BES, XAdES-T, etc.</summary>
    public class Xadessigner : IDisposable, sbx200g7, sbx200g8, sbx200p {
    
        private sbx200g9 obj;
        private object syncObj;
        private string rtk;
        private bool rtk_pass;
        private License lob;
        private string asyncMethodName = "";

        public Xadessigner() : this(null, null) {
        }

        public Xadessigner(string rtk) : this(null, rtk) {
        }

        public Xadessigner(IContainer container) : this(container, null) {
        }

        public Xadessigner(IContainer container, string rtk) {
            if (container != null) {
                container.Add(this as IComponent);
            }
            sbx200f.a();
            try {
                syncObj = new object();
                obj = new sbx200g9(this, syncObj);
                obj.m(1);
                obj.a("");
                obj.a(true);
                obj.aw("");
                obj.ay("SHA256");
                obj.c(false);
                obj.au("");
                obj.b(false);
                obj.av("");
                obj.c("");
                obj.c(1);
                obj.l(4);
                obj.b("");
                obj.b(2);
                obj.a(3);
                obj.ax("");
            } catch (sbx200n) {
            }
            if (sbx200r.d()) {
                rtk_pass = true;
                return;
            }
            if (rtk != null) {
                this.rtk = rtk;
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);
            }
        }

        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) {
                obj.Dispose();
            }
        }

        /// <summary>Runtime license key (derived automatically from the development license).</summary>
        [Category("XAdESSigner")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        public string RuntimeLicense {
            get {
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int status = 0;
                    rtk = sbx200c.a(782, typeof(Xadessigner), ref status);
                } catch (Exception) {
                }
                if (!String.IsNullOrEmpty(rtk)) {
                    sbx200f.a(rtk);
                }
                return rtk ?? "";
            }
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



        #region Event Handlers

        #region Error Event Handler

        /// <summary>Information about errors during signing.</summary>
        [Description("Information about errors during signing.")]
         public event OnErrorHandler OnError;

        public delegate void OnErrorHandler(object sender, XadessignerErrorEventArgs e);

        
        #endregion


        #region ExternalSign Event Handler

        /// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
         public event OnExternalSignHandler OnExternalSign;

        public delegate void OnExternalSignHandler(object sender, XadessignerExternalSignEventArgs e);

        
        #endregion


        #region FormatElement Event Handler

        /// <summary>Reports the XML element that is currently being processed.</summary>
        [Description("Reports the XML element that is currently being processed.")]
         public event OnFormatElementHandler OnFormatElement;

        public delegate void OnFormatElementHandler(object sender, XadessignerFormatElementEventArgs e);

        
        #endregion


        #region FormatText Event Handler

        /// <summary>Reports XML text that is currently being processed.</summary>
        [Description("Reports XML text that is currently being processed.")]
         public event OnFormatTextHandler OnFormatText;

        public delegate void OnFormatTextHandler(object sender, XadessignerFormatTextEventArgs e);

        
        #endregion


        #region Notification Event Handler

        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        [Description("This event notifies the application about an underlying control flow event.")]
         public event OnNotificationHandler OnNotification;

        public delegate void OnNotificationHandler(object sender, XadessignerNotificationEventArgs e);

        
        #endregion


        #region ResolveReference Event Handler

        /// <summary>Asks the application to resolve a reference.</summary>
        [Description("Asks the application to resolve a reference.")]
         public event OnResolveReferenceHandler OnResolveReference;

        public delegate void OnResolveReferenceHandler(object sender, XadessignerResolveReferenceEventArgs e);

        
        #endregion


        #region StoreCertificate Event Handler

        /// <summary>This event is fired when a certificate should be stored along with a signature.</summary>
        [Description("This event is fired when a certificate should be stored along with a signature.")]
         public event OnStoreCertificateHandler OnStoreCertificate;

        public delegate void OnStoreCertificateHandler(object sender, XadessignerStoreCertificateEventArgs e);

        
        #endregion


        #region StoreCRL Event Handler

        /// <summary>This event is fired when a CRL should be stored along with a signature.</summary>
        [Description("This event is fired when a CRL should be stored along with a signature.")]
         public event OnStoreCRLHandler OnStoreCRL;

        public delegate void OnStoreCRLHandler(object sender, XadessignerStoreCRLEventArgs e);

        
        #endregion


        #region StoreOCSPResponse Event Handler

        /// <summary>This event is fired when a OCSP Response should be stored along with a signature.</summary>
        [Description("This event is fired when a OCSP Response should be stored along with a signature.")]
         public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;

        public delegate void OnStoreOCSPResponseHandler(object sender, XadessignerStoreOCSPResponseEventArgs e);

        
        #endregion


        #region SupercoreIntercept Event Handler

        /// <summary>Allows to work with underlying SBB component.</summary>
        [Description("Allows to work with underlying SBB component.")]
         public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnSupercoreInterceptHandler(object sender, XadessignerSupercoreInterceptEventArgs e);

        
        #endregion


        #region TLSCertValidate Event Handler

        /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
         public event OnTLSCertValidateHandler OnTLSCertValidate;

        public delegate void OnTLSCertValidateHandler(object sender, XadessignerTLSCertValidateEventArgs e);

        
        #endregion


        #region SignCompleted Event Handler

        public event OnSignCompletedHandler SignCompleted;
        public delegate void OnSignCompletedHandler(object sender, XadessignerAsyncCompletedEventArgs e);

        #endregion


        #region SignExternalCompleted Event Handler

        public event OnSignExternalCompletedHandler SignExternalCompleted;
        public delegate void OnSignExternalCompletedHandler(object sender, XadessignerAsyncCompletedEventArgs e);

        #endregion


        #region TimestampCompleted Event Handler

        public event OnTimestampCompletedHandler TimestampCompleted;
        public delegate void OnTimestampCompletedHandler(object sender, XadessignerAsyncCompletedEventArgs e);

        #endregion


        #region UpgradeCompleted Event Handler

        public event OnUpgradeCompletedHandler UpgradeCompleted;
        public delegate void OnUpgradeCompletedHandler(object sender, XadessignerAsyncCompletedEventArgs e);

        #endregion





        #endregion


        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                MyDispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region Synchronization

        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            get { 
                
            return obj.ft();
                    }
            set { 
                
            ((sbx200t)obj).h(value);
                    }
        }
        #endregion
        #region Event Firing
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                XadessignerSupercoreInterceptEventArgs e = new XadessignerSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;e._id = id;e._obj = sbbObj;
                try { 
                    OnSupercoreIntercept(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the SupercoreIntercept event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                XadessignerErrorEventArgs e = new XadessignerErrorEventArgs();
                e.Charset = obj.ar();
                e._ErrorCode = errorCode;e._Description = description;
                try { 
                    OnError(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the Error event handler: " + f.Message);
                    ((sbx200t)obj).a(g);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                XadessignerExternalSignEventArgs e = new XadessignerExternalSignEventArgs();
                e.Charset = obj.ar();
                e._OperationId = operationId;e._HashAlgorithm = hashAlgorithm;e._Pars = pars;e._Data = data;e._SignedData = signedData[0];
                try { 
                    OnExternalSign(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the ExternalSign event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                signedData[0] = e._SignedData;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
            if (OnFormatElement != null) {
                XadessignerFormatElementEventArgs e = new XadessignerFormatElementEventArgs();
                e.Charset = obj.ar();
                e._StartTagWhitespace = startTagWhitespace[0];e._EndTagWhitespace = endTagWhitespace[0];e._Level = level;e._Path = path;e._HasChildElements = hasChildElements;
                try { 
                    OnFormatElement(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the FormatElement event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                startTagWhitespace[0] = e._StartTagWhitespace;endTagWhitespace[0] = e._EndTagWhitespace;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFormatText(string[] text, int textType, int level, string path) {
            if (OnFormatText != null) {
                XadessignerFormatTextEventArgs e = new XadessignerFormatTextEventArgs();
                e.Charset = obj.ar();
                e._Text = text[0];e._TextType = textType;e._Level = level;e._Path = path;
                try { 
                    OnFormatText(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the FormatText event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                text[0] = e._Text;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                XadessignerNotificationEventArgs e = new XadessignerNotificationEventArgs();
                e.Charset = obj.ar();
                e._EventID = eventID;e._EventParam = eventParam;
                try { 
                    OnNotification(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the Notification event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResolveReference(string URI, int referenceIndex) {
            if (OnResolveReference != null) {
                XadessignerResolveReferenceEventArgs e = new XadessignerResolveReferenceEventArgs();
                e.Charset = obj.ar();
                e._URI = URI;e._ReferenceIndex = referenceIndex;
                try { 
                    OnResolveReference(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the ResolveReference event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreCertificate(byte[] cert, string[] URI) {
            if (OnStoreCertificate != null) {
                XadessignerStoreCertificateEventArgs e = new XadessignerStoreCertificateEventArgs();
                e.Charset = obj.ar();
                e._Cert = cert;e._URI = URI[0];
                try { 
                    OnStoreCertificate(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the StoreCertificate event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                URI[0] = e._URI;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreCRL(byte[] CRL, string[] URI) {
            if (OnStoreCRL != null) {
                XadessignerStoreCRLEventArgs e = new XadessignerStoreCRLEventArgs();
                e.Charset = obj.ar();
                e._CRL = CRL;e._URI = URI[0];
                try { 
                    OnStoreCRL(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the StoreCRL event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                URI[0] = e._URI;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI) {
            if (OnStoreOCSPResponse != null) {
                XadessignerStoreOCSPResponseEventArgs e = new XadessignerStoreOCSPResponseEventArgs();
                e.Charset = obj.ar();
                e._OCSPResponse = OCSPResponse;e._URI = URI[0];
                try { 
                    OnStoreOCSPResponse(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the StoreOCSPResponse event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                URI[0] = e._URI;
            }
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
            if (OnTLSCertValidate != null) {
                XadessignerTLSCertValidateEventArgs e = new XadessignerTLSCertValidateEventArgs();
                e.Charset = obj.ar();
                e._ServerHostname = serverHostname;e._ServerIP = serverIP;e._Accept = accept[0];
                try { 
                    OnTLSCertValidate(this, e); 
                } catch (Exception f) {
                    sbx200n g = new sbx200n(f,-1,"An unhandled error occurred in the TLSCertValidate event handler: " + f.Message);
                    if (OnError != null) {
                        XadessignerErrorEventArgs h = new XadessignerErrorEventArgs();
                        h._ErrorCode = g.a();h._Description = g.b();
                        OnError(this, h);
                    }
                    ((sbx200t)obj).a(g);
                }
                accept[0] = e._Accept;
            }
        }
        #endregion
        #region Methods

        /// <summary>Adds an external data file (such as an embedded image) reference to a non-XML document to the signature.</summary>
        public void AddDataReference(string dataURI, byte[] data) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                ((sbx200ha)obj).a(dataURI,data);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Adds an external reference to an XML node to be signed by the future signature.</summary>
        public void AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                ((sbx200ha)obj).a(targetXmlElement,customId,autoGenerateId);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Sets or retrieves configuration data specific to this SecureBlackbox component.</summary>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
                        if (configurationString == "NodeID") {
                return sbx200d.a();
            }
                try {
                return obj.ce(configurationString);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Extracts data from the reply of an asynchronous signing operation.</summary>
        public string ExtractAsyncData(string asyncReply) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                return obj.by(asyncReply);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Signs an XML document with advanced signature format, which can also include timestamp and revocation data.</summary>
        public void Sign() {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                obj.ex();
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Signs an XML document with advanced signature format, which can also include timestamp and revocation data.</summary>
        public Task SignAsync() {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SignAsync";
        
        #if CORECLR
            return Task.Factory.StartNew(() => {
        #else
            return Task.Factory.StartNew(delegate {
        #endif
                sbx200n ex = null;
                try {
                    obj.ex();
                    return;
                } catch(sbx200n e) {
                    ex = e;
                    return;
                } finally {
                    this.asyncMethodName = "";
                if (SignCompleted != null) {
                    XadessignerAsyncCompletedEventArgs e = new XadessignerAsyncCompletedEventArgs();
                    if (ex != null) {
                        e._ErrorCode = ex.a();
                        e._Description = ex.b();
                    }
                    SignCompleted(this, e);
                }
                }
            });
        }
        
        /// <summary>Starts the signing process in non-blocking mode.</summary>
        public string SignAsyncBegin() {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                return obj.ez();
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Finalizes the signing process in non-blocking mode.</summary>
        public void SignAsyncEnd(string asyncReply) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                obj.bx(asyncReply);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Sends the data to the external (online) signer.</summary>
        public void SignExternal() {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                obj.ey();
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Sends the data to the external (online) signer.</summary>
        public Task SignExternalAsync() {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "SignExternalAsync";
        
        #if CORECLR
            return Task.Factory.StartNew(() => {
        #else
            return Task.Factory.StartNew(delegate {
        #endif
                sbx200n ex = null;
                try {
                    obj.ey();
                    return;
                } catch(sbx200n e) {
                    ex = e;
                    return;
                } finally {
                    this.asyncMethodName = "";
                if (SignExternalCompleted != null) {
                    XadessignerAsyncCompletedEventArgs e = new XadessignerAsyncCompletedEventArgs();
                    if (ex != null) {
                        e._ErrorCode = ex.a();
                        e._Description = ex.b();
                    }
                    SignExternalCompleted(this, e);
                }
                }
            });
        }
        
        /// <summary>Adds a timestamp to the produced signature.</summary>
        public void Timestamp(int timestampType) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                obj.f(timestampType);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Adds a timestamp to the produced signature.</summary>
        public Task TimestampAsync(int timestampType) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "TimestampAsync";
        
        #if CORECLR
            return Task.Factory.StartNew(() => {
        #else
            return Task.Factory.StartNew(delegate {
        #endif
                sbx200n ex = null;
                try {
                    obj.f(timestampType);
                    return;
                } catch(sbx200n e) {
                    ex = e;
                    return;
                } finally {
                    this.asyncMethodName = "";
                if (TimestampCompleted != null) {
                    XadessignerAsyncCompletedEventArgs e = new XadessignerAsyncCompletedEventArgs();
                    if (ex != null) {
                        e._ErrorCode = ex.a();
                        e._Description = ex.b();
                    }
                    TimestampCompleted(this, e);
                }
                }
            });
        }
        
        /// <summary>Upgrades a signature of one XAdES form to another XAdES form.</summary>
        public void Upgrade(int toForm) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            try {
                obj.g(toForm);
            } catch(sbx200n e) {
                throw new SecureBlackboxXadessignerException(e);
            }

        }
        
        /// <summary>Upgrades a signature of one XAdES form to another XAdES form.</summary>
        public Task UpgradeAsync(int toForm) {
            if (!rtk_pass) {
                sbx200c.a(782, typeof(Xadessigner), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "UpgradeAsync";
        
        #if CORECLR
            return Task.Factory.StartNew(() => {
        #else
            return Task.Factory.StartNew(delegate {
        #endif
                sbx200n ex = null;
                try {
                    obj.g(toForm);
                    return;
                } catch(sbx200n e) {
                    ex = e;
                    return;
                } finally {
                    this.asyncMethodName = "";
                if (UpgradeCompleted != null) {
                    XadessignerAsyncCompletedEventArgs e = new XadessignerAsyncCompletedEventArgs();
                    if (ex != null) {
                        e._ErrorCode = ex.a();
                        e._Description = ex.b();
                    }
                    UpgradeCompleted(this, e);
                }
                }
            });
        }
        

        #endregion
        
        #region Properties

        #region BlockedCertificates Property

         /// <summary>The certificates that must be rejected as trust anchors.</summary>
         [Category("XAdESSigner")]
        [Description("The certificates that must be rejected as trust anchors.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList BlockedCertificates {
            get {
                try {
                    sbx200u retVal = obj.s();
                    return (retVal == null) ? null : new CertificateList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.c((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region ExternalCrypto Property

         /// <summary>Provides access to external signing and DC parameters.</summary>
        [Category("XAdESSigner")]
        [Description("Provides access to external signing and DC parameters.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public ExternalCrypto ExternalCrypto {
            get {
                try {
                    sbx200ab retVal = obj.ds();
                    return (retVal == null) ? null : new ExternalCrypto(retVal);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }
        #endregion


        #region KnownCertificates Property

         /// <summary>Additional certificates for chain validation.</summary>
         [Category("XAdESSigner")]
        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList KnownCertificates {
            get {
                try {
                    sbx200u retVal = obj.r();
                    return (retVal == null) ? null : new CertificateList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.b((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region KnownCRLs Property

         /// <summary>Additional CRLs for chain validation.</summary>
         [Category("XAdESSigner")]
        [Description("Additional CRLs for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CRLList KnownCRLs {
            get {
                try {
                    sbx200ac retVal = obj.t();
                    return (retVal == null) ? null : new CRLList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.a((value == null) ? null : (sbx200ac)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region KnownOCSPs Property

         /// <summary>Additional OCSP responses for chain validation.</summary>
         [Category("XAdESSigner")]
        [Description("Additional OCSP responses for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    sbx200ad retVal = obj.u();
                    return (retVal == null) ? null : new OCSPResponseList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.a((value == null) ? null : (sbx200ad)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region Proxy Property

        /// <summary>The proxy server settings.</summary>
         [Category("XAdESSigner")]
        [Description("The proxy server settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public ProxySettings Proxy {
            get {
                try {
                    sbx200ae retVal = obj.y();
                    return (retVal == null) ? null : new ProxySettings(retVal);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            return false;
        }
        #endregion


        #region References Property

         /// <summary>A list of references to the data to be signed.</summary>
         [Category("XAdESSigner")]
        [Description("A list of references to the data to be signed.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XMLReferenceList References {
            get {
                try {
                    sbx200gd retVal = obj.dr();
                    return (retVal == null) ? null : new XMLReferenceList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    ((sbx200ha)obj).a((value == null) ? null : (sbx200gd)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region SigningCertificate Property

         /// <summary>The certificate to be used for signing.</summary>
         [Category("XAdESSigner")]
        [Description("The certificate to be used for signing.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate SigningCertificate {
            get {
                try {
                    sbx200w retVal = obj.dm();
                    return (retVal == null) ? null : new Certificate(retVal);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    ((sbx200ha)obj).a((value == null) ? null : value.Unwrap());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
            return (SigningCertificate != null);
        }
        #endregion


        #region SigningChain Property

         /// <summary>The signing certificate chain.</summary>
         [Category("XAdESSigner")]
        [Description("The signing certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList SigningChain {
            get {
                try {
                    sbx200u retVal = obj.dn();
                    return (retVal == null) ? null : new CertificateList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.i((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region SocketSettings Property

        /// <summary>Manages network connection settings.</summary>
         [Category("XAdESSigner")]
        [Description("Manages network connection settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public SocketSettings SocketSettings {
            get {
                try {
                    sbx200af retVal = obj.z();
                    return (retVal == null) ? null : new SocketSettings(retVal);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }
        #endregion


        #region TLSClientChain Property

         /// <summary>The TLS client certificate chain.</summary>
         [Category("XAdESSigner")]
        [Description("The TLS client certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TLSClientChain {
            get {
                try {
                    sbx200u retVal = obj.ab();
                    return (retVal == null) ? null : new CertificateList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.d((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region TLSServerChain Property

        /// <summary>The TLS server's certificate chain.</summary>
         [Category("XAdESSigner")]
        [Description("The TLS server's certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList TLSServerChain {
            get {
                try {
                    sbx200u retVal = obj.ac();
                    return (retVal == null) ? null : new CertificateList(retVal, true, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region TLSSettings Property

        /// <summary>Manages TLS layer settings.</summary>
         [Category("XAdESSigner")]
        [Description("Manages TLS layer settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public TLSSettings TLSSettings {
            get {
                try {
                    sbx200ag retVal = obj.aa();
                    return (retVal == null) ? null : new TLSSettings(retVal);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }
        #endregion


        #region TrustedCertificates Property

        /// <summary>A list of trusted certificates for chain validation.</summary>
         [Category("XAdESSigner")]
        [Description("A list of trusted certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TrustedCertificates {
            get {
                try {
                    sbx200u retVal = obj.p();
                    return (retVal == null) ? null : new CertificateList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    obj.a((value == null) ? null : (sbx200u)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region XPathNamespaces Property

        /// <summary>Specifies namespaces for the XPath expression.</summary>
        [Category("XAdESSigner")]
        [Description("Specifies namespaces for the XPath expression.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public XMLNamespaceList XPathNamespaces {
            get {
                try {
                    sbx200ge retVal = obj.dk();
                    return (retVal == null) ? null : new XMLNamespaceList(retVal, false, 0);
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
            set {
                try {
                    ((sbx200ha)obj).a((value == null) ? null : (sbx200ge)value.GetUnderlyingObject());
                } catch(sbx200n e) {
                    throw new SecureBlackboxException(e);
                }
            }
        }
        #endregion


        #region CanonicalizationMethod Property

         /// <summary>Specifies XML canonicalization method to use.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies XML canonicalization method to use.")]
        [Browsable(true)]
        [DefaultValue(XadessignerCanonicalizationMethods.cxcmCanon)]
        public XadessignerCanonicalizationMethods CanonicalizationMethod {
            get {
                try {
                    return (XadessignerCanonicalizationMethods)(obj.@do());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.m((int)value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region ChainValidationDetails Property

        /// <summary>The details of a certificate chain validation outcome.</summary>
         [Category("XAdESSigner")]
        [Description("The details of a certificate chain validation outcome.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0)]
        [ReadOnly(true)]
        public int ChainValidationDetails {
            get {
                try {
                    return obj.w();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region ChainValidationResult Property

        /// <summary>The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.</summary>
         [Category("XAdESSigner")]
        [Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(XadessignerChainValidationResults.cvtValid)]
        [ReadOnly(true)]
        public XadessignerChainValidationResults ChainValidationResult {
            get {
                try {
                    return (XadessignerChainValidationResults)(obj.v());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region ClaimedSigningTime Property

        /// <summary>The signing time from the signer's computer.</summary>
         [Category("XAdESSigner")]
        [Description("The signing time from the signer's computer.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string ClaimedSigningTime {
            get {
                try {
                    return obj.j();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.a(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region EnableXAdES Property

        /// <summary>Specifies if an advanced signature (XAdES) will be produced.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies if an advanced signature (XAdES) will be produced.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnableXAdES {
            get {
                try {
                    return obj.f();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.a(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region Encoding Property

        /// <summary>Specifies XML encoding.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies XML encoding.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Encoding {
            get {
                try {
                    return obj.di();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.aw(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region HashAlgorithm Property

         /// <summary>Specifies the hash algorithm to be used.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies the hash algorithm to be used.")]
        [Browsable(true)]
        [DefaultValue("SHA256")]
        public string HashAlgorithm {
            get {
                try {
                    return obj.dp();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.ay(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region IgnoreChainValidationErrors Property

         /// <summary>Makes the component tolerant to chain validation errors.</summary>
         [Category("XAdESSigner")]
        [Description("Makes the component tolerant to chain validation errors.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IgnoreChainValidationErrors {
            get {
                try {
                    return obj.n();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.c(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region InputBytes Property

        /// <summary>Use this property to pass the input to component in the byte array form.</summary>
         [Category("XAdESSigner")]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] InputBytes {
            get {
                try {
                    return obj.dg();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.d((value == null) ? (byte[])null : (byte[])value.Clone());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region InputFile Property

         /// <summary>The XML document to sign.</summary>
         [Category("XAdESSigner")]
        [Description("The XML document to sign.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string InputFile {
            get {
                try {
                    return obj.dc();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.au(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region InputStream Property

        /// <summary>A stream containing the document to sign.</summary>
        [Category("XAdESSigner")]
        [Description("A stream containing the document to sign.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((object)null)]
        public Stream InputStream {
            get {
                try {
                    return obj.de();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    ((sbx200ha)obj).a(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region OfflineMode Property

        /// <summary>Switches the component to the offline mode.</summary>
         [Category("XAdESSigner")]
        [Description("Switches the component to the offline mode.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool OfflineMode {
            get {
                try {
                    return obj.m();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region OutputBytes Property

        /// <summary>Use this property to read the output the component object has produced.</summary>
         [Category("XAdESSigner")]
        [Description("Use this property to read the output the component object has produced.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] OutputBytes {
            get {
                try {
                    return obj.dh();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region OutputFile Property

        /// <summary>Specifies the file where the signed document will be saved.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies the file where the signed document will be saved.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string OutputFile {
            get {
                try {
                    return obj.dd();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.av(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region OutputStream Property

        /// <summary>The stream where the signed document is saved.</summary>
        [Category("XAdESSigner")]
        [Description("The stream where the signed document is saved.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((object)null)]
        public Stream OutputStream {
            get {
                try {
                    return obj.df();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    ((sbx200ha)obj).b(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region Profile Property

        /// <summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Profile {
            get {
                try {
                    return obj.ad();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.c(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region RevocationCheck Property

         /// <summary>Specifies the kind(s) of revocation check to perform.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies the kind(s) of revocation check to perform.")]
        [Browsable(true)]
        [DefaultValue(XadessignerRevocationChecks.crcAuto)]
        public XadessignerRevocationChecks RevocationCheck {
            get {
                try {
                    return (XadessignerRevocationChecks)(obj.o());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.c((int)value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region SignatureType Property

         /// <summary>The signature type to employ when signing the document.</summary>
         [Category("XAdESSigner")]
        [Description("The signature type to employ when signing the document.")]
        [Browsable(true)]
        [DefaultValue(XadessignerSignatureTypes.cxstEnveloped)]
        public XadessignerSignatureTypes SignatureType {
            get {
                try {
                    return (XadessignerSignatureTypes)(obj.dl());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.l((int)value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region TimestampServer Property

        /// <summary>The address of the timestamping server.</summary>
         [Category("XAdESSigner")]
        [Description("The address of the timestamping server.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string TimestampServer {
            get {
                try {
                    return obj.k();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region ValidationLog Property

        /// <summary>Contains the complete log of the certificate validation routine.</summary>
         [Category("XAdESSigner")]
        [Description("Contains the complete log of the certificate validation routine.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        public string ValidationLog {
            get {
                try {
                    return obj.x();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region XAdESForm Property

        /// <summary>Specifies which form of XAdES should be produced.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies which form of XAdES should be produced.")]
        [Browsable(true)]
        [DefaultValue(XadessignerXAdESForms.xafBES)]
        public XadessignerXAdESForms XAdESForm {
            get {
                try {
                    return (XadessignerXAdESForms)(obj.h());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.b((int)value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region XAdESVersion Property

         /// <summary>Specifies XAdES version.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies XAdES version.")]
        [Browsable(true)]
        [DefaultValue(XadessignerXAdESVersions.xav132)]
        public XadessignerXAdESVersions XAdESVersion {
            get {
                try {
                    return (XadessignerXAdESVersions)(obj.g());
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.a((int)value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #region XMLElement Property

        /// <summary>Specifies the XML element where to save the signature data.</summary>
         [Category("XAdESSigner")]
        [Description("Specifies the XML element where to save the signature data.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string XMLElement {
            get {
                try {
                    return obj.dj();
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
            set {
                try {
                    obj.ax(value);
                } catch(sbx200n e) {
                    throw new SecureBlackboxXadessignerException(e);
                }
            }
        }
        #endregion


        #endregion




        private static readonly object licenseManagerLock = new object();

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
    }
}
