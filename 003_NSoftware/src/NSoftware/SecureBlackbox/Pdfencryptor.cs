namespace nsoftware.SecureBlackbox {
using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;

using System.Diagnostics.CodeAnalysis;

    /// <summary>
    ///   The event data used by OnNotification event of PDFEncryptor class.
    /// </summary>
    public class PdfencryptorNotificationEventArgs: EventArgs
    {
        internal String Charset;

        internal string _EventID;
        /// <summary>
        ///   The event ID.
        /// </summary>
        public string EventID {
            get {
                return _EventID;
            }
        }

        internal string _EventParam;
        /// <summary>
        ///   The event param.
        /// </summary>
        public string EventParam {
            get {
                return _EventParam;
            }
        }

        /// <summary>
        ///   Creates a new PdfencryptorNotificationEventArgs object.
        /// </summary>
        public PdfencryptorNotificationEventArgs() {}
    }

    /// <summary>
    ///   The event data used by EncryptCompleted event of Pdfencryptor class.
    /// </summary>
    public class PdfencryptorAsyncCompletedEventArgs: EventArgs
    {

        internal int _ErrorCode;
        /// <summary>
        ///   The error code.
        /// </summary>
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal String _Description;
        /// <summary>
        ///   The error description.
        /// </summary>
        public String Description {
            get {
                return _Description;
            }
        }

        /// <summary>
        ///   Creates a new PdfencryptorAsyncCompletedEventArgs object.
        /// </summary>
        public PdfencryptorAsyncCompletedEventArgs() {}
    }

    ///  <summary>
    ///    The PDFEncryptor class allows to add SecureBlackbox protection to PDF documents.
    ///  </summary>
    ///  <remarks>
    ///    <para><b>Encrypting PDF files</b></para>
    ///    
    ///    <para> A typical usage scenario for PDFEncryptor is as follows:</para>
    ///    
    ///    <code>
    ///       /* The code shows how to encrypt a PDF document using PDFEncryptor. */
    ///       
    ///       /* Initialize the encryptor. */
    ///       pdfencryptor1.EncryptionAlgorithm = "AES256";
    ///       pdfencryptor1.EncryptionType = PdfencryptorEncryptionTypes.petPassword;
    ///       pdfencryptor1.EncryptMetadata = true;
    ///       
    ///       /* The folder where the samples documents are residing. */
    ///       String root = "c:\\temp\\";
    ///       
    ///       /* Open the PDF document. */
    ///       pdfencryptor1.InputFile = root + "document.pdf";
    ///       
    ///       /* Prepare encryption settings. */
    ///       pdfencryptor1.EncryptionType = PdfencryptorEncryptionTypes.petPassword;
    ///       pdfencryptor1.UserPassword = "userpwd";
    ///       pdfencryptor1.OwnerPassword = "ownerpwd";
    ///       
    ///       /* Specify the path to the output file. */
    ///       pdfencryptor1.OutputFile = root + "encrypted_document.pdf";
    ///       
    ///       /* Encrypt. */
    ///       pdfencryptor1.Encrypt();
    ///       
    ///       /* [optional] Open the resulting document and inspect it. */
    ///       pdfencryptor1.InputFile = root + "encrypted_document.pdf";
    ///       Console.WriteLine("EncryptionType = " + pdfencryptor1.EncryptionType);
    ///       Console.WriteLine("EncryptionAlgorithm = " + pdfencryptor1.EncryptionAlgorithm);
    ///       </code>
    ///  </remarks>
    ///  <example>Encrypting a file using a X.509 certificate (<il>certificate encryption scenario</il>).
    ///
    ///<code>pdfencryptor1.InputFile = @"C:\1.pdf";
    ///pdfencryptor1.EncryptionType = PdfencryptorEncryptionTypes.petCertificate;
    ///
    ///// Here we use the certificate object initialized earlier.
    ///pdfencryptor1.EncryptionCertificate = targetCert;
    ///           
    ///pdfencryptor1.OutputFile = @"C:\2.pdf";
    ///pdfencryptor1.Encrypt();</code>
    /// </example>
    public class Pdfencryptor : IDisposable, sbx200eb, sbx200p
    {
        private sbx200ec obj;

        private object syncObj;

        private string rtk;

        private bool rtk_pass = false;

        private static readonly object licenseManagerLock = new object();
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification="Reserved.")]
        static object httpCtx = null;

        private static object GetHttpContextBase()
        {
            // HttpContextBase is not present in Mono for Android, iOS
            return null;
        }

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
        /// Creates a new instance of Pdfencryptor.
        /// </summary>
        public Pdfencryptor() : this(null, null)
        {
        }

        /// <summary>
        /// Creates a new instance of Pdfencryptor.
        /// </summary>
        public Pdfencryptor(string rtk) : this(null, rtk)
        {
        }

        /// <summary>
        /// Creates a new instance of Pdfencryptor.
        /// </summary>
        public Pdfencryptor(IContainer container) : this(container, null)
        {

        }

        private string asyncMethodName = "";

        /// <summary>
        /// Creates a new instance of Pdfencryptor.
        /// </summary>
        public Pdfencryptor(IContainer container, string rtk) {
            // Adding to the container lets the designer host dispose this component together with
            // the container.
            if (container != null) {
                container.Add(this as IComponent);
            }


            sbx200f.a();
            // Errors from applying the initial defaults are swallowed so construction never fails
            // on them; the defaults match the DefaultValue attributes on the matching properties.
            try {
                syncObj = new object();

                obj = new sbx200ec(this, syncObj);
            obj.b("AES256");
            obj.a(1);
            obj.b(true);
            obj.s("");
            obj.a("");
            obj.e("");
            obj.d("");
            } catch (sbx200n) {
            }

            // When this check succeeds, the explicit key passed in is ignored and never stored in
            // rtk.
            if (sbx200r.d()) {
                rtk_pass = true;

                return;
            }

            // A null key leaves rtk_pass false, so the key check is deferred to the first call of
            // Config, Encrypt or EncryptAsync.
            if (rtk != null) {
                this.rtk = rtk;
                sbx200c.a(793, typeof(Pdfencryptor), rtk);
                rtk_pass = true;
                sbx200f.a(rtk);

                return;
            }

        }

        private System.ComponentModel.License lob = null;

        private void MyDispose() {
            // The license is nulled after disposal so a second Dispose call does not dispose it
            // twice.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) {
                obj.Dispose();
            }
        }

        /// <summary>
        ///   The runtime license key used to deploy your project.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Browsable(false)]
        [Category("PDFEncryptor")]
        [Description("Runtime license key (derived automatically from the development license).")]
 		public string RuntimeLicense {
            get {
                // An explicitly assigned key is returned as is; otherwise a key is looked up on
                // each read while rtk is still empty.
                if (rtk != null && rtk.Length > 0)
                    return rtk; // explicit assignment wins over all

                try {
                    int ver = 0;
                    rtk = sbx200c.a(793, typeof(Pdfencryptor), ref ver);
                }
                catch (Exception) {
                }
                // A looked-up key is applied before returning; if lookup throws, the error is
                // swallowed and an empty string is returned.
                if(! string.IsNullOrEmpty(rtk))
                    sbx200f.a(rtk);
                if (rtk != null)
                    return rtk;
                return "";
            }
            set {
                // The value "-" is a reset marker: it clears the stored key and applies an empty
                // key instead.
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                    return;
                }
                
                // Null or empty assignments are ignored, so they cannot clear a key; use "-" for
                // that.
                if (value != null && value.Length > 0) {
                      rtk = value;
                      sbx200f.a(rtk);
                }
            }
        }

        // Dispose(boolean disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="One off design pattern.")]
        protected virtual void Dispose(bool disposing) {
            // Only the explicit Dispose path releases anything; the finalizer path does nothing
            // here.
            if (disposing) {
                MyDispose();
            }
    }
        /// <summary>
        /// Releases all resources used by the current instance of the class.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="One off design pattern.")]
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification="One off design pattern.")]
        public void Dispose() {
            Dispose(true);

            System.GC.SuppressFinalize(this);
        }


#region Events
        /// <summary>
        ///   Allows to work with underlying SBB component.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        /// <summary>
        ///   Information about errors during encryption.
        /// </summary>
        [Description("Information about errors during encryption.")]
        public event OnErrorHandler OnError;
        /// <summary>
        ///   This event notifies the application about an underlying control flow event.
        /// </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public event OnEncryptCompletedHandler EncryptCompleted;
#endregion
        /// <summary>
        ///   Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot
        {
            // The getter and setter go through different members of the inner object, so the root
            // set here is the one later read back.
            get { return obj.ft(); }
            set { ((sbx200t)obj).h(value); }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                PdfencryptorSupercoreInterceptEventArgs e = new PdfencryptorSupercoreInterceptEventArgs();
                e.Charset = obj.ar();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                // Exceptions from a user handler are wrapped with code -1, reported through
                // OnError if subscribed, then passed to the inner object.
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    sbx200n ee = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        PdfencryptorErrorEventArgs ee2 = new PdfencryptorErrorEventArgs();
                        ee2._ErrorCode = ee.a();
                        ee2._Description = ee.b();
                        OnError(this, ee2);
                    }
                    obj.a(ee);
                }
            }
        }

        /// <summary>
        /// Fires an event to indicate that an error has ocurred.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <param name="description">The error description.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                PdfencryptorErrorEventArgs ea = new PdfencryptorErrorEventArgs();
                ea.Charset = obj.ar();
                ea._ErrorCode = errorCode;
                ea._Description = description;
                try {
                    OnError(this, ea);
                }
                catch (Exception e) {
                    sbx200n ee = new sbx200n(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
                    obj.a(ee);
                }
            }
        }
        /// <summary>
        /// Fires an event to ping the application with a control flow event.
        /// </summary>
        /// <param name="eventID">The event ID.</param>
        /// <param name="eventParam">The event param.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(
                string eventID,
                string eventParam) {
            if (OnNotification != null) {
                PdfencryptorNotificationEventArgs cbArgs = new PdfencryptorNotificationEventArgs();
        cbArgs.Charset = obj.ar();
                cbArgs._EventID = eventID;
                cbArgs._EventParam = eventParam;
                // Same wrapping as for SupercoreIntercept: handler failures become error code -1
                // and are also reported through OnError.
                try {
                    OnNotification(this, cbArgs);
                } catch (Exception e) {
                    sbx200n ee = new sbx200n(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
                    if (OnError != null) {
                        PdfencryptorErrorEventArgs ee2 = new PdfencryptorErrorEventArgs();
                        ee2._ErrorCode = ee.a();
                        ee2._Description = ee.b();
                        OnError(this, ee2);
                    }
                    obj.a(ee);
                }
            }
        }

        /// <summary>
        ///   The encryption certificate.
        /// </summary>
        /// <remarks> The property contains the certificate that will be used to encrypt the PDF document. If
        ///  you're using certificate-based encryption, you will have to assign this
        ///  property prior to encryption.</remarks>
        [Description("The encryption certificate.")]
        [Category("PDFEncryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate EncryptionCertificate {
            get {
                try {
                    sbx200w retVal__ = obj.t();
                  // A null inner certificate maps to a null property value rather than an empty
                  // wrapper.
                  return (retVal__ != null)?new Certificate(retVal__):null;
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.a((value != null)?value.Unwrap():null);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        /// Lets the designer serialize the certificate only when one is assigned.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeEncryptionCertificate() {
            return EncryptionCertificate != null;
        }

        /// <summary>
        ///   The encryption certificates.
        /// </summary>
        /// <remarks> This property contains a collection of recipient certificates for the 
        /// document being encrypted. One can use more than one certificate to encrypt
        /// a PDF document in the case that there're more than one recipient.</remarks>
        [Description("The encryption certificates.")]
        [Category("PDFEncryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList EncryptionCertificates {
            get {
                try {
                    sbx200u retVal__ = obj.u();
                  // This getter and setter wrap failures in the general SecureBlackboxException
                  // instead of the component-specific exception used elsewhere.
                  return (retVal__ != null)?new CertificateList(retVal__, false, 0):null;
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                  obj.a((value != null)?(sbx200u)value.GetUnderlyingObject():null);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        ///   Specifies the document permissions associated with the encryption.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Specifies the document permissions associated with the encryption.")]
        [Category("PDFEncryptor")]
        [ReadOnly(true)]
        [Browsable(true)]
        public PDFPermissions Permissions {
            get {
                try {
                    sbx200ea retVal__ = obj.p();
                  return (retVal__ != null)?new PDFPermissions(retVal__):null;
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }
        /// <summary>
        /// Permissions is never serialized by the designer; it is read-only and its contents are
        /// edited through the returned object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePermissions() {
            return false;
        }


        /// <summary>
        ///   The encryption algorithm to encrypt the document with.
        /// </summary>
        /// <remarks> This property allows one to set encryption algorithm to use when 
        /// encrypting the output PDF document.</remarks>
        [Category("PDFEncryptor")]
        [DefaultValue("AES256")]
        [Description("The encryption algorithm to encrypt the document with.")]
        [Browsable(true)]
        public string EncryptionAlgorithm {
            get {
                try {
                    return obj.j();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.b(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The encryption type.
        /// </summary>
        /// <remarks> <para> This property can used to set encryption mode to use when encrypting
        /// the output PDF document. The following modes are currently supported:</para>
        /// <list type="table"> <item><term> petPassword, </term><description> (default) the PDF document will
        /// be protected by user and owner passwords.</description></item><item><term> petCertificate,</term><description> the
        /// PDF document will be protected by the recipient's public key. A matching
        /// private key is needed to decrypt the file.</description></item></list></remarks>
        [Category("PDFEncryptor")]
        [Browsable(true)]
        [DefaultValue(PdfencryptorEncryptionTypes.petPassword)]
        [Description("The encryption type.")]
        public PdfencryptorEncryptionTypes EncryptionType {
            get {
                try {
                    return (PdfencryptorEncryptionTypes) obj.h();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.a((int) value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   Specifies whether to encrypt the document metadata.
        /// </summary>
        /// <remarks> When the EncryptMetadata property is True, the PDF document's metadata also gets encrypted. Otherwise
        /// the metadata is passed as plaintext.</remarks>
        [Category("PDFEncryptor")]
        [Browsable(true)]
        [Description("Specifies whether to encrypt the document metadata.")]
        [DefaultValue(true)]
        public bool EncryptMetadata {
            get {
                try {
                    return obj.k();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.b(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   Use this property to pass the input to component in the byte array form.
        /// </summary>
        /// <remarks> Use this property to pass the input to component in the byte array form.
        /// Using this property is not recommended when the input is large.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [Category("PDFEncryptor")]
        public byte[] InputBytes {
            get {
                try {
                    return obj.dz();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  // The array is copied on assignment, so later changes to the caller's array do
                  // not affect the input.
                  obj.b((value != null)?(byte[]) value.Clone():null);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The PDF file to be encrypted.
        /// </summary>
        /// <remarks> This property contains the name of the source PDF file.</remarks>
        [Description("The PDF file to be encrypted.")]
        [Category("PDFEncryptor")]
        [DefaultValue("")]
        [Browsable(true)]
        public string InputFile {
            get {
                try {
                    return obj.dx();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.s(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   A stream containing the PDF document.
        /// </summary>
        /// <remarks> The InputStream property needs to store the input stream containing 
        /// the source PDF document.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((object)null)]
        [Browsable(false)]
        [Description("A stream containing the PDF document.")]
        [Category("PDFEncryptor")]
        public Stream InputStream {
            get {
                try {
                    return obj.dy();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.c(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   Use this property to read the output the component object has produced.
        /// </summary>
        /// <remarks> After the component object has performed its task you can read the 
        /// output in byte form with this property.</remarks>
        [Category("PDFEncryptor")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Use this property to read the output the component object has produced.")]
        [ReadOnly(true)]
        public byte[] OutputBytes {
            get {
                try {
                    return obj.g();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The file to save the encrypted document to.
        /// </summary>
        /// <remarks> This property contains the name of the output PDF file. The PDF file 
        /// has to contain the encrypted document after successful call to Encrypt.</remarks>
        [Description("The file to save the encrypted document to.")]
        [Browsable(true)]
        [Category("PDFEncryptor")]
        [DefaultValue("")]
        public string OutputFile {
            get {
                try {
                    return obj.e();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.a(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The stream to write the encrypted document to.
        /// </summary>
        /// <remarks> The OutputStream property needs to store the output stream containing 
        /// the resulting encrypted PDF document.</remarks>
        [DefaultValue((object)null)]
        [Category("PDFEncryptor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("The stream to write the encrypted document to.")]
        public Stream OutputStream {
            get {
                try {
                    return obj.f();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.a(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The owner password.
        /// </summary>
        /// <remarks> This property allows one to set an owner password to encrypt the output 
        /// PDF file with.</remarks>
        [Description("The owner password.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("PDFEncryptor")]
        public string OwnerPassword {
            get {
                try {
                    return obj.s();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.e(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   The user password.
        /// </summary>
        /// <remarks> This property allows to set a user password to encrypt the output PDF file with.</remarks>
        [DefaultValue("")]
        [Browsable(true)]
        [Category("PDFEncryptor")]
        [Description("The user password.")]
        public string UserPassword {
            get {
                try {
                    return obj.r();
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
            set {
                try {
                  obj.d(value);
                } catch (sbx200n ex) {
                    throw new SecureBlackboxPdfencryptorException(ex);
                }
            }
        }

        /// <summary>
        ///   Sets or retrieves a configuration setting.
        /// </summary>
        public string Config(string configurationString) {
            if (!rtk_pass)
            {
                                sbx200c.a(793, typeof(Pdfencryptor), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered locally and never forwarded to the inner object's configuration
            // handling.
            if (configurationString == "NodeID") {
                return sbx200d.a();
            }
            try {
                return obj.ce(configurationString);
            } catch (sbx200n ex) {
                throw new SecureBlackboxPdfencryptorException(ex);
            }
        }

        /// <summary>
        ///   Encrypts the PDF document.
        /// </summary>
        /// <remarks> <para> This method performs protection of the PDF document according to the selected mode. It uses the input PDF file, which is taken
        /// from InputFile, or passed via InputBytes or InputStream, and prepares an encrypted version of the document that is placed to 
        /// the OutputFile, OutputBytes, or OutputStream respectively. All of the settings mentioned in the EncryptionType must be
        /// made before calling this method.</para></remarks>
        public void Encrypt() {
            // The runtime key is checked once, lazily, on first use when the constructor did not
            // already mark it as passed; later calls skip the check.
            if (!rtk_pass)
            {
                                sbx200c.a(793, typeof(Pdfencryptor), rtk);
                rtk_pass = true;
            }
            try {
              obj.y();
            } catch (sbx200n ex) {
                throw new SecureBlackboxPdfencryptorException(ex);
            }
        }

        

#region Async Methods
        /// <summary>
        ///   Encrypts the PDF document.
        /// </summary>
        /// <remarks> <para> This method performs protection of the PDF document according to the selected mode. It uses the input PDF file, which is taken
        /// from InputFile, or passed via InputBytes or InputStream, and prepares an encrypted version of the document that is placed to 
        /// the OutputFile, OutputBytes, or OutputStream respectively. All of the settings mentioned in the EncryptionType must be
        /// made before calling this method.</para></remarks>
        public Task EncryptAsync() {
            if (!rtk_pass)
            {
                                sbx200c.a(793, typeof(Pdfencryptor), rtk);
                rtk_pass = true;
            }
            // Only one asynchronous call may be outstanding per instance; the name of the pending
            // call is kept so the exception can say which one is still running.
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }

            // This check-and-set is not locked, so two threads calling at once can both pass the
            // check above.
            asyncMethodName = "EncryptAsync";

            // The work runs on a thread-pool task; failures of the inner call are never thrown
            // from the task but reported only through EncryptCompleted, so awaiting the task alone
            // does not reveal an error.
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                    obj.y();
                }
                catch (sbx200n e) {
                    ex = e;
                }
                finally {
                    // The busy marker is cleared before EncryptCompleted fires, so a handler may
                    // start another EncryptAsync call from inside the event.
                    asyncMethodName = "";
                    if (EncryptCompleted != null) {
                      PdfencryptorAsyncCompletedEventArgs args = new PdfencryptorAsyncCompletedEventArgs();
                      // With no exception, ErrorCode stays zero and Description stays null, which
                      // is how a handler tells success from failure.
                      if (ex != null) {
                          args._ErrorCode = ex.a();
                          args._Description = ex.b();
                      }
                      EncryptCompleted(this, args);
                    }
                }
            });
        }

#endregion

        /// <summary>
        /// The event handler for OnSupercoreIntercept event of Pdfencryptor.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler (object sender, PdfencryptorSupercoreInterceptEventArgs e);        /// <summary>
        /// The event handler for OnError event of Pdfencryptor.
        /// </summary>
        public delegate void OnErrorHandler (object sender, PdfencryptorErrorEventArgs e);        /// <summary>
        /// The event handler for OnNotification event of Pdfencryptor.
        /// </summary>
        public delegate void OnNotificationHandler (object sender, PdfencryptorNotificationEventArgs e);
        /// <summary>
        /// The event handler for EncryptCompleted event of Pdfencryptor.
        /// </summary>
        public delegate void OnEncryptCompletedHandler (object sender, PdfencryptorAsyncCompletedEventArgs e);
    }
}
