using System;
using System.IO;
using System.ComponentModel;


namespace nsoftware.SecureBlackbox {
    public class Pgpreader : System.IDisposable, sbx200ep, sbx200p {
        private sbx200eq obj;
        private object syncObj;
        private string rtk = null;
        private bool rtk_pass = false;

        private System.ComponentModel.License lob;

        #region Event declarations
        public delegate void OnSupercoreInterceptHandler(object sender, PgpreaderSupercoreInterceptEventArgs e);
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnEncryptionInfoHandler(object sender, PgpreaderEncryptionInfoEventArgs e);
        [Description("Reports early information on encryption parameters.")]
        public event OnEncryptionInfoHandler OnEncryptionInfo;
        public delegate void OnErrorHandler(object sender, PgpreaderErrorEventArgs e);
        [Description("Information about errors during PGP decryption/verification.")]
        public event OnErrorHandler OnError;
        public delegate void OnExternalDecryptHandler(object sender, PgpreaderExternalDecryptEventArgs e);
        [Description("Handles remote or external decryption.")]
        public event OnExternalDecryptHandler OnExternalDecrypt;
        public delegate void OnFileExtractionStartHandler(object sender, PgpreaderFileExtractionStartEventArgs e);
        [Description("Reports the beginning of file extraction process.")]
        public event OnFileExtractionStartHandler OnFileExtractionStart;
        public delegate void OnKeyPassphraseNeededHandler(object sender, PgpreaderKeyPassphraseNeededEventArgs e);
        [Description("Requests a key protection password from the application.")]
        public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded;
        public delegate void OnMultipleFilesFoundHandler(object sender, PgpreaderMultipleFilesFoundEventArgs e);
        [Description("Fires if the PGP message is recognized to contain multiple files.")]
        public event OnMultipleFilesFoundHandler OnMultipleFilesFound;
        public delegate void OnNotificationHandler(object sender, PgpreaderNotificationEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnPassphraseNeededHandler(object sender, PgpreaderPassphraseNeededEventArgs e);
        [Description("Requests a data protection password from the application.")]
        public event OnPassphraseNeededHandler OnPassphraseNeeded;
        public delegate void OnProgressHandler(object sender, PgpreaderProgressEventArgs e);
        [Description("Reports the progress of the decryption operation.")]
        public event OnProgressHandler OnProgress;
        public delegate void OnSignedHandler(object sender, PgpreaderSignedEventArgs e);
        [Description("Notifies the application about a signed message.")]
        public event OnSignedHandler OnSigned;
        public delegate void OnDecryptAndVerifyCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnDecryptAndVerifyCompletedHandler DecryptAndVerifyCompleted;
        public delegate void OnDecryptAndVerifyFileCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnDecryptAndVerifyFileCompletedHandler DecryptAndVerifyFileCompleted;
        public delegate void OnDecryptAndVerifyStreamCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnDecryptAndVerifyStreamCompletedHandler DecryptAndVerifyStreamCompleted;
        public delegate void OnDecryptAndVerifyStringCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnDecryptAndVerifyStringCompletedHandler DecryptAndVerifyStringCompleted;
        public delegate void OnVerifyDetachedCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
        public delegate void OnVerifyDetachedFileCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnVerifyDetachedFileCompletedHandler VerifyDetachedFileCompleted;
        public delegate void OnVerifyDetachedStreamCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnVerifyDetachedStreamCompletedHandler VerifyDetachedStreamCompleted;
        public delegate void OnVerifyDetachedStringCompletedHandler(object sender, PgpreaderAsyncCompletedEventArgs e);
        public event OnVerifyDetachedStringCompletedHandler VerifyDetachedStringCompleted;
        #endregion

        #region Singleton Methods
        private static object GetHttpContextBase()
        {
          return null;
        }
        private static object httpCtx = null;

        private static object GetHttpContext()
        {
          try
          {
            return (httpCtx != null) ? httpCtx : GetHttpContextBase();
          }
          catch
          {
            return null;
          }
        }
        #endregion

        public Pgpreader() : this(null, null) { }
        public Pgpreader(string rtk) : this(null, rtk) { }
        public Pgpreader(System.ComponentModel.IContainer container) : this(container, null) { }


        private string asyncMethodName = "";
        private static readonly object licenseManagerLock = new object();

        public Pgpreader(System.ComponentModel.IContainer container, string rtk) {
            if (container != null) {
              container.Add((object)this as System.ComponentModel.IComponent);
            }

            sbx200f.a();

            try
            {
              syncObj = new object();
              obj = new sbx200eq(this, syncObj);
              obj.a(@"");
              obj.b(@"");
              obj.d(@"");
            }
            catch(sbx200n ex) {
            }

            if (sbx200r.d()) {
              rtk_pass = true;
              return;
            }
            if (rtk != null) {
              this.rtk = rtk;
              sbx200c.a(517, typeof(Pgpreader), rtk);
              rtk_pass = true;
              sbx200f.a(rtk);
              return;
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

        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [Browsable(false)]
        [Category("PGPReader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
          get {
            if (rtk != null && rtk.Length > 0) return rtk;
              try
              {
                int licenseFlag = 0;
                rtk = sbx200c.a(517, typeof(Pgpreader), ref licenseFlag);
              }
              catch(Exception ex) {
              }
              if (!string.IsNullOrEmpty(rtk))
                sbx200f.a(rtk);
              if (rtk != null) return rtk;
              return "";
          }
          set {
            if (value == "-") {
              rtk = null;
              sbx200f.a("");
            }
            else {
              if (value != null && value.Length > 0) {
                rtk = value;
                sbx200f.a(rtk);
              }
            }
        }
        }



        protected virtual void Dispose(bool disposing) {
          if (disposing) {
            MyDispose();
          }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept == null) return;
            PgpreaderSupercoreInterceptEventArgs e = new PgpreaderSupercoreInterceptEventArgs();
            e.Charset = obj.ar();
            e._opId = opId;
            e._id = id;
            e._obj = sbbObj;
            try {
              OnSupercoreIntercept(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEncryptionInfo(string keyIDs, bool integrityProtected, bool passphraseUsed) {
            if (OnEncryptionInfo == null) return;
            PgpreaderEncryptionInfoEventArgs e = new PgpreaderEncryptionInfoEventArgs();
            e.Charset = obj.ar();
            e._KeyIDs = keyIDs;
            e._IntegrityProtected = integrityProtected;
            e._PassphraseUsed = passphraseUsed;
            try {
              OnEncryptionInfo(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the EncryptionInfo event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError == null) return;
            PgpreaderErrorEventArgs e = new PgpreaderErrorEventArgs();
            e.Charset = obj.ar();
            e._ErrorCode = errorCode;
            e._Description = description;
            try {
              OnError(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
            ((sbx200t)obj).a(__ex);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
            if (OnExternalDecrypt == null) return;
            PgpreaderExternalDecryptEventArgs e = new PgpreaderExternalDecryptEventArgs();
            e.Charset = obj.ar();
            e._OperationId = operationId;
            e._Algorithm = algorithm;
            e._Pars = pars;
            e._EncryptedData = encryptedData;
            e._Data = data[0];
            try {
              OnExternalDecrypt(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
            data[0] = e._Data;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFileExtractionStart(string filename, string timestamp) {
            if (OnFileExtractionStart == null) return;
            PgpreaderFileExtractionStartEventArgs e = new PgpreaderFileExtractionStartEventArgs();
            e.Charset = obj.ar();
            e._Filename = filename;
            e._Timestamp = timestamp;
            try {
              OnFileExtractionStart(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip) {
            if (OnKeyPassphraseNeeded == null) return;
            PgpreaderKeyPassphraseNeededEventArgs e = new PgpreaderKeyPassphraseNeededEventArgs();
            e.Charset = obj.ar();
            e._KeyID = keyID;
            e._UserID = userID;
            e._MainKey = mainKey;
            e._Passphrase = passphrase[0];
            e._Skip = skip[0];
            try {
              OnKeyPassphraseNeeded(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
            passphrase[0] = e._Passphrase;
            skip[0] = e._Skip;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireMultipleFilesFound(string tarFilename, bool[] proceed) {
            if (OnMultipleFilesFound == null) return;
            PgpreaderMultipleFilesFoundEventArgs e = new PgpreaderMultipleFilesFoundEventArgs();
            e.Charset = obj.ar();
            e._TarFilename = tarFilename;
            e._Proceed = proceed[0];
            try {
              OnMultipleFilesFound(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the MultipleFilesFound event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
            proceed[0] = e._Proceed;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification == null) return;
            PgpreaderNotificationEventArgs e = new PgpreaderNotificationEventArgs();
            e.Charset = obj.ar();
            e._EventID = eventID;
            e._EventParam = eventParam;
            try {
              OnNotification(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePassphraseNeeded(string[] passphrase, bool[] skip) {
            if (OnPassphraseNeeded == null) return;
            PgpreaderPassphraseNeededEventArgs e = new PgpreaderPassphraseNeededEventArgs();
            e.Charset = obj.ar();
            e._Passphrase = passphrase[0];
            e._Skip = skip[0];
            try {
              OnPassphraseNeeded(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the PassphraseNeeded event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
            passphrase[0] = e._Passphrase;
            skip[0] = e._Skip;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProgress(long current, long total, bool[] cancel) {
            if (OnProgress == null) return;
            PgpreaderProgressEventArgs e = new PgpreaderProgressEventArgs();
            e.Charset = obj.ar();
            e._Current = current;
            e._Total = total;
            e._Cancel = cancel[0];
            try {
              OnProgress(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
            cancel[0] = e._Cancel;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSigned(string keyIDs, int signatureType) {
            if (OnSigned == null) return;
            PgpreaderSignedEventArgs e = new PgpreaderSignedEventArgs();
            e.Charset = obj.ar();
            e._KeyIDs = keyIDs;
            e._SignatureType = signatureType;
            try {
              OnSigned(this, e);
            }
            catch (Exception ex) {
              sbx200n __ex = new sbx200n(ex, -1, "An unhandled error occurred in the Signed event handler: " + ex.Message);
              if (OnError != null) {
                PgpreaderErrorEventArgs errorArgs = new PgpreaderErrorEventArgs();
                errorArgs._ErrorCode = __ex.a(); errorArgs._Description = __ex.b();
                OnError(this, errorArgs);
              }
            ((sbx200t)obj).a(__ex);
            }
        }

        // strongly-typed properties

        #region DecryptingKeys Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A collection of keys to be used for decryption.")]
        public PGPKeyList DecryptingKeys {
          get {
            try {
              sbx200eo val = ((sbx200eo)(obj.j()));
              return (val == null) ? null : new PGPKeyList(val, (false), 0);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxException((ex));
            }
          }
          set {
            try {
  obj.a((value != null) ? ((sbx200eo) value.GetUnderlyingObject()) : null);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxException((ex));
            }
          }
        }

        #endregion

        #region ExternalCrypto Property
        [Category("PGPReader")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto {
          get {
            try {
              sbx200ab val = ((sbx200ab)(obj.y()));
              return (val == null) ? null : new ExternalCrypto(val);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
          return false;
        }

        #endregion

        #region Signatures Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains signatures that were included in the protected message.")]
        public PGPSignatureList Signatures {
          get {
            try {
              sbx200er val = ((sbx200er)(obj.s()));
              return (val == null) ? null : new PGPSignatureList(val, (true), 0);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxException((ex));
            }
          }
        }

        #endregion

        #region VerifyingKeys Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("A collection of keys to be used for signature verification.")]
        public PGPKeyList VerifyingKeys {
          get {
            try {
              sbx200eo val = ((sbx200eo)(obj.k()));
              return (val == null) ? null : new PGPKeyList(val, (false), 0);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxException((ex));
            }
          }
          set {
            try {
  obj.b((value != null) ? ((sbx200eo) value.GetUnderlyingObject()) : null);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxException((ex));
            }
          }
        }

        #endregion

        #region Armored Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Description("Indicates if the processed message had been base64-armored.")]
        public bool Armored {
          get {
            try {
              return obj.p();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region Compressed Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [ReadOnly(true)]
        [Description("Indicates if the processed message had been compressed.")]
        public bool Compressed {
          get {
            try {
              return obj.r();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region KeyPassphrase Property
        [Category("PGPReader")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Specifies a passphrase for the decryption key.")]
        public string KeyPassphrase {
          get {
            try {
              return obj.m();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
          set {
            try {
  obj.a((value));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region Passphrase Property
        [Category("PGPReader")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Specifies a message decryption password.")]
        public string Passphrase {
          get {
            try {
              return obj.n();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
          set {
            try {
  obj.b((value));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region ProcessedLength Property
        [Category("PGPReader")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(0L)]
        [ReadOnly(true)]
        [Description("Reports the number of bytes processed.")]
        public long ProcessedLength {
          get {
            try {
              return obj.o();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region Profile Property
        [Category("PGPReader")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        public string Profile {
          get {
            try {
              return obj.aa();
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
          set {
            try {
  obj.d((value));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException((ex));
            }
          }
        }

        #endregion

        #region SyncRoot Property
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
          get {
            return obj.ft();
          }
          set {
            ((sbx200t)obj).h(value);
          }
        }
        #endregion

        // methods
        public string Config(string configurationString) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
          if (configurationString == "NodeID") {
            return sbx200d.a();
          }
            try {
              return obj.ce(configurationString);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public byte[] DecryptAndVerify(byte[] sourceBytes, int startIndex, int count) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
              return obj.a(sourceBytes, startIndex, count);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task<byte[]> DecryptAndVerifyAsync(byte[] sourceBytes, int startIndex, int count) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "DecryptAndVerifyAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
                return obj.a(sourceBytes, startIndex, count);
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return default(byte[]);
              }
              finally {
                asyncMethodName = "";
                if (DecryptAndVerifyCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  DecryptAndVerifyCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void DecryptAndVerifyFile(string sourceFile, string destFile) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.a((sourceFile), (destFile));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task DecryptAndVerifyFileAsync(string sourceFile, string destFile) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "DecryptAndVerifyFileAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.a((sourceFile), (destFile));
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (DecryptAndVerifyFileCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  DecryptAndVerifyFileCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void DecryptAndVerifyStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.a(sourceStream, destStream);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task DecryptAndVerifyStreamAsync(System.IO.Stream sourceStream, System.IO.Stream destStream) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "DecryptAndVerifyStreamAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.a(sourceStream, destStream);
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (DecryptAndVerifyStreamCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  DecryptAndVerifyStreamCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public string DecryptAndVerifyString(string source) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
              return obj.f((source));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task<string> DecryptAndVerifyStringAsync(string source) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "DecryptAndVerifyStringAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
                return obj.f((source));
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return default(string);
              }
              finally {
                asyncMethodName = "";
                if (DecryptAndVerifyStringCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  DecryptAndVerifyStringCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void VerifyDetached(byte[] sourceBytes, byte[] signatureBytes) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.a(sourceBytes, signatureBytes);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task VerifyDetachedAsync(byte[] sourceBytes, byte[] signatureBytes) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyDetachedAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.a(sourceBytes, signatureBytes);
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (VerifyDetachedCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  VerifyDetachedCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void VerifyDetachedFile(string sourceFile, string signatureFile) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.b((sourceFile), (signatureFile));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task VerifyDetachedFileAsync(string sourceFile, string signatureFile) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyDetachedFileAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.b((sourceFile), (signatureFile));
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (VerifyDetachedFileCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  VerifyDetachedFileCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void VerifyDetachedStream(System.IO.Stream sourceStream, System.IO.Stream signatureStream) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.b(sourceStream, signatureStream);
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task VerifyDetachedStreamAsync(System.IO.Stream sourceStream, System.IO.Stream signatureStream) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyDetachedStreamAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.b(sourceStream, signatureStream);
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (VerifyDetachedStreamCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  VerifyDetachedStreamCompleted(this, cea);
                }
              }
            });
            return task;
        }

        public void VerifyDetachedString(string source, string signature) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            try {
  obj.c((source), (signature));
            }
            catch(sbx200n ex) {
              throw new SecureBlackboxPgpreaderException(ex);
            }
        }

        public System.Threading.Tasks.Task VerifyDetachedStringAsync(string source, string signature) {
          if (!rtk_pass) {
            sbx200c.a(517, typeof(Pgpreader), rtk);
            rtk_pass = true;
          }
            if (!string.IsNullOrEmpty(asyncMethodName)) {
              throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyDetachedStringAsync";
            var task = System.Threading.Tasks.Task.Factory.StartNew(() => {
              sbx200n ex = null;
              try {
  obj.c((source), (signature));
                return;
              }
              catch(sbx200n __ex) {
                ex = __ex;
                return;
              }
              finally {
                asyncMethodName = "";
                if (VerifyDetachedStringCompleted != null) {
                  PgpreaderAsyncCompletedEventArgs cea = new PgpreaderAsyncCompletedEventArgs();
                  if (ex != null) {
                    cea._ErrorCode = ex.a();
                    cea._Description = ex.b();
                  }

                  VerifyDetachedStringCompleted(this, cea);
                }
              }
            });
            return task;
        }
    }
}
