/*
 * Encrypts a PDF document with either a password or a set of recipient certificates, using
 * TElPDFDocument and its security handler classes. Public properties store the settings in fields,
 * and y() (exposed as "Encrypt") does the work. It checks the certificates, loads the document and
 * rejects files that are already encrypted or signed. It then installs a password or public-key
 * handler, applies the algorithm and key sizes through a(TElPDFSecurityHandler), encrypts, and
 * closes the document, saving only if encryption succeeded. cb and cc read and write three
 * settings by name as strings, and the nested oa singleton creates instances of the class.
 */
using System;
using System.IO;
using SBPDF;
using SBPDFAnnotations;
using SBPDFCompress;
using SBPDFConst;
using SBPDFCore;
using SBPDFForms;
using SBPDFGraphics;
using SBPDFSecurity;
using SBPDFText;
using SBStrUtils;
using SBUtils;
using SBX509;
namespace sbx200j7 {
    [sbx200jc("PDFEncryptor", 2053, "")]
    public class sbx200ec : sbx200j7.sbx200d8 {
        /// <summary>
        /// Set only when the owner passed to the constructor is an sbx200eb; otherwise it stays
        /// null and y() sends no "DocumentLoaded" notification.
        /// </summary>
        protected sbx200eb notificationTarget;
        /// <summary>
        /// A value of 1 makes y() install a password handler, and any other value installs a
        /// public-key handler. Only the value 2 triggers the check that certificates are present
        /// before loading.
        /// </summary>
        protected int encryptionType;
        /// <summary>
        /// Stored as an integer code and converted to and from a name by j() and b(string). Only
        /// code 0x7001 makes rc4KeyBits take effect, and code 0x7007 together with
        /// hardenedKeyGeneration selects handler revision 6.
        /// </summary>
        protected int encryptionAlgorithm;
        protected bool encryptMetadata;
        protected string encryptionHandlerName;
        protected int rc4KeyBits;
        protected bool hardenedKeyGeneration;
        protected sbx200ea permissions;
        protected string userPassword;
        protected string ownerPassword;
        /// <summary>
        /// Holds its own sbx200w built by the setter, not the object the caller passed in.
        /// </summary>
        protected sbx200w encryptionCertificate;
        /// <summary>
        /// Created in the constructor and owned by this instance; encryptionCertificates either
        /// points at it or is null. y() reads this field, not encryptionCertificates.
        /// </summary>
        protected sbx200u certificateStorage;
        protected sbx200u encryptionCertificates;

        /// <summary>
        /// Creates a fresh document and opens ckh into it. If opening fails, or the opened document
        /// is already encrypted or signed, it runs the same cleanup each time: ckg goes through
        /// sbx200jo.a, r(false) is called, and then the error is reported with its own code and
        /// message.
        /// </summary>
        protected void LoadDocument() {
            sbx200ec self = this;
            self.du();
            ckg = new TElPDFDocument();
            try {
                ckg.OwnActivatedSecurityHandlers = true;
                // The document and its underlying PDFFile both send temporary-stream requests to
                // the same handler a.
                ckg.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.a);
                ckg.PDFFile.OnCreateTemporaryStream += new TSBPDFCreateTemporaryStreamEvent(this.a);
                self.a(0, "PDFSigner.BeforeOpenDocument.PDFDocument", (object)ckg);
                ckg.Open(ckh);
                self.a(0, "PDFSigner.AfterOpenDocument.PDFDocument", (object)ckg);
            }
            catch (Exception ex) {
                {
                    object obj = ckg;
                    sbx200jo.a(ref obj);
                    ckg = (TElPDFDocument)obj;
                }
                self.r(false);
                sbx200ki.a(ex, "Failed to load the file");
            }
            // Checked only after a successful Open, so an encrypted input is rejected before any
            // security handler is attached.
            if (ckg.Encrypted) {
                object obj;
                obj = ckg;
                sbx200jo.a(ref obj);
                ckg = (TElPDFDocument)obj;
                self.r(false);
                sbx200jo.b(0x1900002, "Cannot encrypt already encrypted file");
            }
            if (ckg.Signed) {
                object obj;
                obj = ckg;
                sbx200jo.a(ref obj);
                ckg = (TElPDFDocument)obj;
                self.r(false);
                sbx200jo.b(0x1900007, "Cannot encrypt a signed file");
            }
        }

        /// <summary>
        /// If Close throws, save is reset to false, so the finally block passes r(false) rather
        /// than the caller's value. The cleanup of ckg runs whether or not closing succeeded.
        /// </summary>
        protected void CloseDocument(bool save) {
            try {
                try {
                    ckg.Close(save);
                }
                catch (Exception ex) {
                    save = false;
                    sbx200ki.a(ex, "Failed to save the file");
                }
            }
            finally {
                {
                    object obj = ckg;
                    sbx200jo.a(ref obj);
                    ckg = (TElPDFDocument)obj;
                }
                this.r(save);
            }
        }

        public string e() {
            string result = ckj;
            return result;
        }

        public void a(string value) {
            ckj = value;
        }

        public Stream f() {
            Stream result = ckl;
            return result;
        }

        public void a(Stream value) {
            ckl = value;
        }

        /// <summary>
        /// Returns ckn, which y() replaces with the value of sbx200jo.h() at the start of every
        /// run.
        /// </summary>
        public byte[] g() {
            byte[] result = ckn;
            return result;
        }

        public int h() {
            int result = encryptionType;
            return result;
        }

        public void a([sbx200jl("PDFEncryptionType")]int value) {
            encryptionType = value;
        }

        /// <summary>
        /// The getter turns the stored code into a name with sbx200kj.e, and the setter below turns
        /// a name back into a code with sbx200kj.g.
        /// </summary>
        public string j() {
            string result = sbx200kj.e(encryptionAlgorithm);
            return result;
        }

        public void b(string value) {
            encryptionAlgorithm = sbx200kj.g(value);
        }

        public bool k() {
            bool result = encryptMetadata;
            return result;
        }

        public void b(bool value) {
            encryptMetadata = value;
        }

        public string m() {
            string result = encryptionHandlerName;
            return result;
        }

        public void c(string value) {
            encryptionHandlerName = value;
        }

        public int n() {
            int result = rc4KeyBits;
            return result;
        }

        public void b(int value) {
            rc4KeyBits = value;
        }

        public bool o() {
            bool result = hardenedKeyGeneration;
            return result;
        }

        public void c(bool value) {
            hardenedKeyGeneration = value;
        }

        /// <summary>
        /// Has no setter, so callers change the returned object in place; y() copies it into the
        /// active handler's permissions through permissions.a.
        /// </summary>
        public sbx200ea p() {
            sbx200ea result = permissions;
            return result;
        }

        public string r() {
            string result = userPassword;
            return result;
        }

        public void d(string value) {
            userPassword = value;
        }

        public string s() {
            string result = ownerPassword;
            return result;
        }

        public void e(string value) {
            ownerPassword = value;
        }

        public sbx200w t() {
            sbx200w result = encryptionCertificate;
            return result;
        }

        /// <summary>
        /// The previous certificate always goes through sbx200jo.a first. For a non-null value, a
        /// new sbx200w is created and value.NativeCertificate.Clone is called with the new object's
        /// native certificate as the target. For null, nothing further is assigned.
        /// </summary>
        public void a(sbx200w value) {
            {
                object obj = encryptionCertificate;
                sbx200jo.a(ref obj);
                encryptionCertificate = (sbx200w)obj;
            }
            if (value != null) {
                encryptionCertificate = new sbx200w();
                value.NativeCertificate.Clone(encryptionCertificate.NativeCertificate, false);
            }
        }

        public sbx200u u() {
            sbx200u result = encryptionCertificates;
            return result;
        }

        public void a(sbx200u value) {
            // Skips the assignment when value is already the current list or the storage itself,
            // which also keeps the storage from being passed to its own c method. A non-null value
            // goes into the storage through c and the property points back at the storage; null
            // clears the storage and leaves the property null.
            if ((object)value != (object)encryptionCertificates && (object)value != (object)certificateStorage) {
                if (value != null) {
                    certificateStorage.c(value);
                    encryptionCertificates = certificateStorage;
                }
                else {
                    certificateStorage.Clear();
                    encryptionCertificates = null;
                }
            }
        }

        /// <summary>
        /// Matches the name case-insensitively against three settings and converts their values to
        /// strings through the shared oa.a helper; every other name is handled by the base class.
        /// </summary>
        protected override string cb(string name) {
            sbx200ec self = this;
            string result;
            if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true)) {
                result = ((sbx200j7.sbx200d8.nz)oa.a).a(self.HardenedKeyGeneration);
            }
            else 
            if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true)) {
                result = ((sbx200j7.sbx200d8.nz)oa.a).a((long)self.RC4KeyBits);
            }
            else 
            if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true)) {
                result = ((sbx200j7.sbx200d8.nz)oa.a).a(self.EncryptionHandlerName);
            }
            else {
                result = base.cb(name);
            }
            return result;
        }

        /// <summary>
        /// The two typed settings are parsed with the helper, which receives the current value as a
        /// second argument. EncryptionHandlerName is stored exactly as given, and unknown names go
        /// to base.cc.
        /// </summary>
        protected override void cc(string name, string value) {
            sbx200ec self = this;
            if (SBStrUtils.__Global.StringEquals(name, "HardenedKeyGeneration", true)) {
                self.HardenedKeyGeneration = ((sbx200j7.sbx200d8.nz)oa.a).a(value, self.HardenedKeyGeneration);
            }
            else 
            if (SBStrUtils.__Global.StringEquals(name, "RC4KeyBits", true)) {
                self.RC4KeyBits = ((sbx200j7.sbx200d8.nz)oa.a).a(value, self.RC4KeyBits);
            }
            else 
            if (SBStrUtils.__Global.StringEquals(name, "EncryptionHandlerName", true)) {
                self.EncryptionHandlerName = value;
            }
            else {
                base.cc(name, value);
            }
        }

        /// <summary>
        /// These protected wrappers, marked sbx200ji, are the properties that cb and cc read and
        /// write by name.
        /// </summary>
        [sbx200ji]
        protected string EncryptionHandlerName {
            get {
                sbx200ec self = this;
                return self.m();
            }

            set {
                sbx200ec self = this;
                self.c(value);
            }
        }

        [sbx200ji]
        protected bool HardenedKeyGeneration {
            get {
                sbx200ec self = this;
                return self.o();
            }

            set {
                sbx200ec self = this;
                self.c(value);
            }
        }

        [sbx200ji]
        protected int RC4KeyBits {
            get {
                sbx200ec self = this;
                return self.n();
            }

            set {
                sbx200ec self = this;
                self.b(value);
            }
        }

        /// <summary>
        /// Defaults are password encryption, algorithm code 0x7007, encrypted metadata, 128 RC4
        /// bits, hardened key generation and empty passwords, so an unchanged instance runs y()
        /// with handler revision 6.
        /// </summary>
        public sbx200ec(object owner, object context) : base(owner, context) {
            if (owner is sbx200eb) {
                notificationTarget = ((sbx200eb)owner);
            }
            sbx200me.b();
            encryptionType = 1;
            encryptionAlgorithm = 0x7007;
            encryptMetadata = true;
            rc4KeyBits = 128;
            hardenedKeyGeneration = true;
            encryptionHandlerName = "";
            userPassword = "";
            ownerPassword = "";
            encryptionCertificate = null;
            certificateStorage = new sbx200u();
            encryptionCertificates = certificateStorage;
            permissions = new sbx200ea();
            sbx200k8.a().j();
        }

        /// <summary>
        /// Each owned object goes through sbx200jo.a and the alias encryptionCertificates is
        /// dropped before base.cj runs.
        /// </summary>
        public override void cj() {
            {
                object obj = encryptionCertificate;
                sbx200jo.a(ref obj);
                encryptionCertificate = (sbx200w)obj;
            }
            {
                object obj = certificateStorage;
                sbx200jo.a(ref obj);
                certificateStorage = (sbx200u)obj;
            }
            encryptionCertificates = null;
            {
                object obj = permissions;
                sbx200jo.a(ref obj);
                permissions = (sbx200ea)obj;
            }
            base.cj();
        }

        [sbx200jg("Encrypt")]
        public void y() {
            sbx200ec self = this;
            // The check runs before anything is loaded, so a missing certificate fails without
            // opening the file. A type other than 1 or 2 goes to the public-key path with no such
            // check.
            if (encryptionType == 2) {
                if (encryptionCertificate == null && (certificateStorage == null || certificateStorage.Count == 0)) {
                    sbx200jo.b(0x100002, "No encryption certificate(s) provided");
                }
            }
            TElPDFPasswordSecurityHandler password_security_handler = null;
            TElPDFPublicKeySecurityHandler public_key_security_handler = null;
            bool flag = false;
            ckn = sbx200jo.h();
            self.LoadDocument();
            // LoadDocument runs before this try, so if loading fails, CloseDocument and the
            // handler cleanup in finally are not reached.
            try {
                if (notificationTarget != null) {
                    notificationTarget.FireNotification("DocumentLoaded", "");
                }
                if (encryptionType == 1) {
                    password_security_handler = new TElPDFPasswordSecurityHandler();
                    ckg.EncryptionHandler = password_security_handler;
                }
                else {
                    public_key_security_handler = new TElPDFPublicKeySecurityHandler();
                    ckg.EncryptionHandler = public_key_security_handler;
                }
                // Common settings are applied before the settings specific to each handler.
                self.a(ckg.EncryptionHandler);
                if (password_security_handler != null) {
                    // With the defaults (code 0x7007, hardening on) the revision becomes 6;
                    // otherwise RevisionNumber keeps whatever value the handler starts with.
                    if (encryptionAlgorithm == 0x7007 && hardenedKeyGeneration) {
                        password_security_handler.RevisionNumber = 6;
                    }
                    password_security_handler.UserPassword = userPassword;
                    password_security_handler.OwnerPassword = ownerPassword;
                    permissions.a(password_security_handler.Permissions);
                }
                else 
                if (public_key_security_handler != null) {
                    // All recipients share one group: the single certificate first, then every
                    // storage entry. A certificate present in both places is added twice.
                    int num = public_key_security_handler.AddRecipientGroup();
                    if (encryptionCertificate != null) {
                        public_key_security_handler[num].AddRecipient(encryptionCertificate.NativeCertificate);
                    }
                    if (certificateStorage != null) {
                        int count = certificateStorage.Count;
                        for (int i = 0; i < count; i++) {
                            public_key_security_handler[num].AddRecipient(certificateStorage.a(i).NativeCertificate);
                        }
                    }
                    permissions.a(public_key_security_handler[num].Permissions);
                    // The configured name is used when sbx200jo.y returns false for it; otherwise
                    // the handler's name falls back to "Adobe.PPKLite".
                    if (!sbx200jo.y(encryptionHandlerName)) {
                        public_key_security_handler.CustomName = encryptionHandlerName;
                    }
                    else {
                        public_key_security_handler.CustomName = "Adobe.PPKLite";
                    }
                }
                ckg.Encrypt();
                // Set only after Encrypt returns, so any earlier exception leads to
                // CloseDocument(false) and nothing is saved.
                flag = true;
            }
            finally {
                // The document is closed before the handlers go through sbx200jo.a; one of the two
                // handler variables is always still null at this point.
                self.CloseDocument(flag);
                {
                    object obj = password_security_handler;
                    sbx200jo.a(ref obj);
                    password_security_handler = (TElPDFPasswordSecurityHandler)obj;
                }
                {
                    object obj = public_key_security_handler;
                    sbx200jo.a(ref obj);
                    public_key_security_handler = (TElPDFPublicKeySecurityHandler)obj;
                }
            }
        }

        /// <summary>
        /// The public properties forward to the accessor methods above. EncryptionCertificates
        /// returns the internal storage rather than the list the caller assigned.
        /// </summary>
        public string OutputFile {
            get {
                sbx200ec self = this;
                return self.e();
            }

            set {
                sbx200ec self = this;
                self.a(value);
            }
        }

        public Stream OutputStream {
            get {
                sbx200ec self = this;
                return self.f();
            }

            set {
                sbx200ec self = this;
                self.a(value);
            }
        }

        public int EncryptionType {
            get {
                sbx200ec self = this;
                return self.h();
            }

            set {
                sbx200ec self = this;
                self.a(value);
            }
        }

        public string EncryptionAlgorithm {
            get {
                sbx200ec self = this;
                return self.j();
            }

            set {
                sbx200ec self = this;
                self.b(value);
            }
        }

        public bool EncryptMetadata {
            get {
                sbx200ec self = this;
                return self.k();
            }

            set {
                sbx200ec self = this;
                self.b(value);
            }
        }

        public sbx200ea Permissions {
            get {
                sbx200ec self = this;
                return self.p();
            }
        }

        public string UserPassword {
            get {
                sbx200ec self = this;
                return self.r();
            }

            set {
                sbx200ec self = this;
                self.d(value);
            }
        }

        public string OwnerPassword {
            get {
                sbx200ec self = this;
                return self.s();
            }

            set {
                sbx200ec self = this;
                self.e(value);
            }
        }

        public sbx200w EncryptionCertificate {
            get {
                sbx200ec self = this;
                return self.t();
            }

            set {
                sbx200ec self = this;
                self.a(value);
            }
        }

        public sbx200u EncryptionCertificates {
            get {
                sbx200ec self = this;
                return self.u();
            }

            set {
                sbx200ec self = this;
                self.a(value);
            }
        }

        /// <summary>
        /// A singleton created in the static constructor. ce reports the class type, cf builds a
        /// new instance from an owner and a context, and cd returns this singleton. cb and cc also
        /// cast it to nz for their conversions.
        /// </summary>
        public class oa : sbx200j7.sbx200d8.nz {
            public static readonly oa a;
            protected oa() : base() {
            }

            static oa() {
                a = new oa();
            }

            public override Type ce() {
                return typeof(sbx200ec);
            }

            public override object cf(object owner, object context) {
                return new sbx200ec(owner, context);
            }
        }
        public override sbx200t.lj cd() {
            return oa.a;
        }

        /// <summary>
        /// Streams and strings get the same algorithm and key size. For example, code 0x7001 with
        /// rc4KeyBits 40 sets both key sizes to 40, while the default code 0x7007 sets them to 0.
        /// </summary>
        public void a(TElPDFSecurityHandler handler) {
            int result;
            if (encryptionAlgorithm == 0x7001) {
                result = rc4KeyBits;
            }
            else {
                result = 0;
            }
            handler.StreamEncryptionAlgorithm = encryptionAlgorithm;
            handler.StringEncryptionAlgorithm = encryptionAlgorithm;
            handler.StreamEncryptionKeyBits = result;
            handler.StringEncryptionKeyBits = result;
            handler.EncryptMetadata = encryptMetadata;
        }
    }
}
