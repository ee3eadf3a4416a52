using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;


namespace nsoftware.SecureBlackbox {
	public class PdfdecryptorSupercoreInterceptEventArgs : EventArgs {
		internal String _charset;
		internal int _opId; public int OpId { get { return (int)_opId;} }
		internal String _id; public string Id { get { return (string)_id;} }
		internal object _obj; public object Obj { get { return (object)_obj;} }
		public string Charset { get { return _charset; } set { _charset = value; } }
		
		public PdfdecryptorSupercoreInterceptEventArgs() {}
	}

	public class PdfdecryptorDecryptionInfoNeededEventArgs : EventArgs {
		internal String Charset;
		 internal bool _CancelDecryption;  public bool CancelDecryption { get { return _CancelDecryption;} set { _CancelDecryption = (bool)value; } }
				
		
		public PdfdecryptorDecryptionInfoNeededEventArgs() {}
	}

	public class PdfdecryptorErrorEventArgs : EventArgs {
		internal String Charset;
		internal int _ErrorCode; public int ErrorCode { get { return (int)_ErrorCode;} }
		internal String _Description; public string Description { get { return (string)_Description;} }
		
		public PdfdecryptorErrorEventArgs() {}
	}

	public class PdfdecryptorExternalDecryptEventArgs : EventArgs {
		internal String Charset;
		internal String _OperationId; public string OperationId { get { return (string)_OperationId;} }
		internal String _Algorithm; public string Algorithm { get { return (string)_Algorithm;} }
		internal String _Pars; public string Pars { get { return (string)_Pars;} }
		internal String _EncryptedData; public string EncryptedData { get { return (string)_EncryptedData;} }
		internal String _Data;  public string Data { get { return _Data; } set { _Data = value; } }
		
		public PdfdecryptorExternalDecryptEventArgs() {}
	}

	public class PdfdecryptorNotificationEventArgs : EventArgs {
		internal String Charset;
		internal String _EventID; public string EventID { get { return (string)_EventID;} }
		internal String _EventParam; public string EventParam { get { return (string)_EventParam;} }
		
		public PdfdecryptorNotificationEventArgs() {}
	}

	public class PdfdecryptorRecipientFoundEventArgs : EventArgs {
		internal String Charset;
		internal String _IssuerRDN; public string IssuerRDN { get { return (string)_IssuerRDN;} }
		internal byte[] _SerialNumber; public byte[] SerialNumber { get { return (byte[])_SerialNumber;} }
		internal byte[] _SubjectKeyID; public byte[] SubjectKeyID { get { return (byte[])_SubjectKeyID;} }
		internal bool _CertFound; public bool CertFound { get { return (bool)_CertFound;} }
		
		
		public PdfdecryptorRecipientFoundEventArgs() {}
	}

	public class PdfdecryptorAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode; public int ErrorCode { get { return (int)_ErrorCode;} }
		internal String _Description; public string Description { get { return (string)_Description;} }
		
		public PdfdecryptorAsyncCompletedEventArgs() {}
	}

    /// <summary>
	/// PDF files decryption component.
    /// </summary>
	public class Pdfdecryptor : IDisposable, sbx200d6, sbx200p {
		static readonly object licenseManagerLock = new object();
		
		private sbx200d7 obj;
		private object syncObj;
		string rtk;
		bool rtk_pass;
	    System.ComponentModel.License lob;	
			
		private static object GetHttpContextBase() {
			return null;
		}

		private static object httpCtx = null;
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		
		public Pdfdecryptor() : this(null, null)  {}
		
		public Pdfdecryptor(string rtk) : this(null, rtk) {}
		
		public Pdfdecryptor(System.ComponentModel.IContainer container) : this(container, null) {}

		string asyncMethodName = "";
			
		public Pdfdecryptor(System.ComponentModel.IContainer container, string rtk) {
			
			
			if (container != null) {
				container.Add(this as System.ComponentModel.IComponent);
			}
				

			sbx200f.a();
			
			try {
			  syncObj = new object();
			  obj = new sbx200d7(this, this.syncObj);
			  
				obj.s("");
				
				obj.a("");
				
				obj.q("");
				
			} catch (sbx200n) {
				
			}
			
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}

			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(794, typeof(Pdfdecryptor), rtk);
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
				        
        /// <summary>
        /// Runtime license key (derived automatically from the development license).
	    /// </summary>
	    /// <value>The runtime license.</value>		
		[Category("PDFDecryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				if (this.rtk != null && this.rtk.Length > 0) {
					return rtk;
				}

				try {
					int rtkLen = 0;
					rtk = sbx200c.a(794, typeof(Pdfdecryptor), ref rtkLen);
				} catch (System.Exception) { }

				if (!String.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}

				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			set  {
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
					return;
				}
				if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx200f.a(rtk);
				}
			}
		}
		
		
		protected virtual void Dispose(bool disposing) { if (disposing) { MyDispose(); } }
		public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }		      
        /// <summary>
        /// Allows to work with underlying SBB component.
	    /// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        /// <summary>
        /// Requests decryption information during decryption, signing, or validation.
	    /// </summary>
	    /// <remarks>
        /// This event is fired by TElPDFDecryptor during decryption, signing, or validation
        /// operations when the app needs to provide additional information about
        /// the document or the decryption certificate.
	    /// </remarks>
		[Description("Requests decryption information during decryption, signing, or validation.")]
		public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
        /// <summary>
        /// Information about errors during signing/validation.
	    /// </summary>
	    /// <remarks>
        /// The event is fired in case of exceptional situation
        /// during PDF signing or validating.
	    /// </remarks>
		[Description("Information about errors during signing/validation.")]
		public event OnErrorHandler OnError;
        /// <summary>
        /// Handles remote or external decryption.
	    /// </summary>
	    /// <remarks>
        /// Handler of this event must decrypt Data.
	    /// </remarks>
		[Description("Handles remote or external decryption.")]
		public event OnExternalDecryptHandler OnExternalDecrypt;
        /// <summary>
        /// This event notifies the application about an underlying control flow event.
	    /// </summary>
	    /// <remarks>
        /// Event is fired when SBB component fires some kind of events when, e.g.
        /// performing long-runing operations.
	    /// </remarks>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
        /// <summary>
        /// Provides recipient certificate details to the application.
	    /// </summary>
	    /// <remarks>
        /// This event is fired during PDF validation and signing to provide the
        /// application details of all recipients of the document encryption.
	    /// </remarks>
		[Description("Provides recipient certificate details to the application.")]
		public event OnRecipientFoundHandler OnRecipientFound;
		public event OnDecryptCompletedHandler DecryptCompleted;
        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
	    /// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object  SyncRoot { get {return obj.ft();} set {obj.h((object)value);} }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				PdfdecryptorSupercoreInterceptEventArgs e = new PdfdecryptorSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex_b.Message);
					if (OnError != null) {
						PdfdecryptorErrorEventArgs errArgs = new PdfdecryptorErrorEventArgs();
						errArgs._ErrorCode = exceptionalEx.a();
						errArgs._Description = exceptionalEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)obj).a(exceptionalEx);			
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireDecryptionInfoNeeded(bool[] cancelDecryption) {
			if (OnDecryptionInfoNeeded != null) {
				PdfdecryptorDecryptionInfoNeededEventArgs e = new PdfdecryptorDecryptionInfoNeededEventArgs();
				e.Charset = obj.ar();
				e._CancelDecryption = cancelDecryption[0];
				try {
					OnDecryptionInfoNeeded(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex_b.Message);
					if (OnError != null) {
						PdfdecryptorErrorEventArgs errArgs = new PdfdecryptorErrorEventArgs();
						errArgs._ErrorCode = exceptionalEx.a();
						errArgs._Description = exceptionalEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)obj).a(exceptionalEx);			
				}
				cancelDecryption[0] = e._CancelDecryption;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireError(int errorCode, string description) {
			if (OnError != null) {
				PdfdecryptorErrorEventArgs e = new PdfdecryptorErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the Error event handler: " + ex_b.Message);

					((sbx200t)obj).a(exceptionalEx);			
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
			if (OnExternalDecrypt != null) {
				PdfdecryptorExternalDecryptEventArgs e = new PdfdecryptorExternalDecryptEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._Algorithm = algorithm;
				e._Pars = pars;
				e._EncryptedData = encryptedData;
				e._Data = data[0];
				try {
					OnExternalDecrypt(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex_b.Message);
					if (OnError != null) {
						PdfdecryptorErrorEventArgs errArgs = new PdfdecryptorErrorEventArgs();
						errArgs._ErrorCode = exceptionalEx.a();
						errArgs._Description = exceptionalEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)obj).a(exceptionalEx);			
				}
				data[0] = e._Data;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				PdfdecryptorNotificationEventArgs e = new PdfdecryptorNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the Notification event handler: " + ex_b.Message);
					if (OnError != null) {
						PdfdecryptorErrorEventArgs errArgs = new PdfdecryptorErrorEventArgs();
						errArgs._ErrorCode = exceptionalEx.a();
						errArgs._Description = exceptionalEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)obj).a(exceptionalEx);			
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void  FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
			if (OnRecipientFound != null) {
				PdfdecryptorRecipientFoundEventArgs e = new PdfdecryptorRecipientFoundEventArgs();
				e.Charset = obj.ar();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				try {
					OnRecipientFound(this, e);
				} catch (System.Exception ex_b) {
					sbx200n exceptionalEx = new sbx200n(ex_b, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex_b.Message);
					if (OnError != null) {
						PdfdecryptorErrorEventArgs errArgs = new PdfdecryptorErrorEventArgs();
						errArgs._ErrorCode = exceptionalEx.a();
						errArgs._Description = exceptionalEx.b();
						OnError(this, errArgs);
					}
					((sbx200t)obj).a(exceptionalEx);			
				}
			}
		}
		
		
		
		/// <summary>
		/// A decryption certificate.
		/// </summary>
		/// <remarks>
		/// Use this property to assign a certificate used to perform protected PDF decryption.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("PDFDecryptor")]
		[Description("A decryption certificate.")]
		public Certificate DecryptionCertificate { get {
				try {
					sbx200w __ret = obj.de();
					return (__ret != null ? new Certificate(__ret) : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.c(value != null ? value.Unwrap() : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
				
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDecryptionCertificate() {
			return DecryptionCertificate != null;
		}
		
		/// <summary>
		/// A collection of decryption certificates.
		/// </summary>
		/// <remarks>
		/// Use this property to assign certificates used to perform protected PDF decryption.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFDecryptor")]
		[Description("A collection of decryption certificates.")]
		public CertificateList DecryptionCertificates { get {
				try {
					sbx200u __ret = obj.df();
					return (__ret != null ? new CertificateList(__ret, false, 0) : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxException(ex_a);}
			}
			set {
				try {
					obj.k(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxException(ex_a);}
			}
		}
		
		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		/// <remarks>
		/// An application has to provide external signing parameters such as
		/// hashing algorithm and PKCS#1 DigestInfo parameter. This property
		/// provides access to the corresponding data. It can be also used by
		/// the application to indicate which cryptographic parameters it
		/// supports when performing external decryption.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto { get {
				try {
					sbx200ab __ret = obj.h();
					return (__ret != null ? new ExternalCrypto(__ret) : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		
		/// <summary>
		/// Contains the document permissions associated with the encryption.
		/// </summary>
		/// <remarks>
		/// Use this property to get the permissions associated with the document.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("PDFDecryptor")]
		[Description("Contains the document permissions associated with the encryption.")]
		[ReadOnly(true)]
		public PDFPermissions Permissions { get {
				try {
					sbx200ea __ret = obj.dc();
					return (__ret != null ? new PDFPermissions(__ret) : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePermissions() {
			return false;
		}
		
		/// <summary>
		/// Indicates if the PDF document is encrypted.
		/// </summary>
		/// <remarks>
		/// Use this property to check if the document is encrypted.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("PDFDecryptor")]
		[Description("Indicates if the PDF document is encrypted.")]
		[ReadOnly(true)]
		public bool Encrypted { get {
				try {
					return obj.c5();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		/// <summary>
		/// The symmetric algorithm used to encrypt the document.
		/// </summary>
		/// <remarks>
		/// Use this property to check the symmetric algorithm used to encrypt the document.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("The symmetric algorithm used to encrypt the document.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public string EncryptionAlgorithm { get {
				try {
					return obj.c7();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		/// <summary>
		/// The document encryption type.
		/// </summary>
		/// <remarks>
		/// Use this property to check the type of the document encryption.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(PdfdecryptorEncryptionTypes.petPassword)]
		[Category("PDFDecryptor")]
		[Description("The document encryption type.")]
		[ReadOnly(true)]
		public PdfdecryptorEncryptionTypes EncryptionType { get {
				try {
					return (PdfdecryptorEncryptionTypes) obj.c6();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		/// <summary>
		/// Use this property to pass the input to component in the byte array form.
		/// </summary>
		/// <remarks>
		/// Use this property to pass the input to component in the byte array form.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes { get {
				try {
					return obj.dz();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					((sbx200j7.sbx200d8)obj).b(value != null ? (byte[])value.Clone() : null);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		/// <summary>
		/// The PDF file to be decrypted.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the PDF file to be decrypted.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("The PDF file to be decrypted.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InputFile { get {
				try {
					return obj.dx();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.s(value);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		/// <summary>
		/// A stream containing the PDF document.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the input PDF document.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("A stream containing the PDF document.")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream { get {
				try {
					return obj.dy();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.c(value);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		/// <summary>
		/// Indicates if the document metadata is encrypted.
		/// </summary>
		/// <remarks>
		/// Use this property to check if the document metadata is encrypted.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFDecryptor")]
		[Description("Indicates if the document metadata is encrypted.")]
		[Browsable(false)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		public bool MetadataEncrypted { get {
				try {
					return obj.c8();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		/// <remarks>
		/// Use this property to read the output the component object has produced.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes { get {
				try {
					return obj.g();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			
		}
				
		/// <summary>
		/// The file to save the decrypted document to.
		/// </summary>
		/// <remarks>
		/// Use this property to specify where the decrypted document is to be saved.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("The file to save the decrypted document to.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OutputFile { get {
				try {
					return obj.e();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		/// <summary>
		/// The stream to write the decrypted document to.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the stream where the decrypted document is to be saved.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("The stream to write the decrypted document to.")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputStream { get {
				try {
					return obj.f();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.a(value);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		/// <summary>
		/// The decryption password.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the password used to decrypt the document.
		/// </remarks>
		[Category("PDFDecryptor")]
		[Description("The decryption password.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Password { get {
				try {
					return obj.dd();
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
			set {
				try {
					obj.q(value);
				} catch (sbx200n ex_a) { throw new SecureBlackboxPdfdecryptorException(ex_a);}
			}
		}
		
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				sbx200c.a(794, typeof(Pdfdecryptor), rtk);
				rtk_pass = true;
			}

			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			
			try {
				return obj.ce(configurationString);

			} catch (sbx200n e) {
				throw new SecureBlackboxPdfdecryptorException(e);
			}			
		}
		
		
		/// <summary>
		/// Performs PDF decryption.
		/// </summary>
		/// <remarks>
		/// Use this method to decrypt the PDF document using the provided password or certificate.
		/// </remarks>
		public void Decrypt() {
			if (!this.rtk_pass) {
				sbx200c.a(794, typeof(Pdfdecryptor), rtk);
				rtk_pass = true;
			}

			try {
				obj.k();
			} catch (sbx200n e) {
				throw new SecureBlackboxPdfdecryptorException(e);
			}
		}
		
		public delegate void OnDecryptCompletedHandler(object sender, PdfdecryptorAsyncCompletedEventArgs e);
		
		/// <summary>
		/// Performs PDF decryption.
		/// </summary>
		/// <remarks>
		/// Use this method to decrypt PDF document using the provided password or certificate.
		/// </remarks>
		public Task DecryptAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(794, typeof(Pdfdecryptor), rtk);
				rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); 
			}
			asyncMethodName = "DecryptAsync";
			return Task.Factory.StartNew(() => {
				sbx200n exceptionalEx = null;
				try { 
					obj.k();
					
					return;
					
				} catch (sbx200n ex) { exceptionalEx = ex; return; } finally {
					asyncMethodName = "";
					if (DecryptCompleted != null) { 
						PdfdecryptorAsyncCompletedEventArgs e = new PdfdecryptorAsyncCompletedEventArgs();
						if (exceptionalEx != null) { e._ErrorCode = exceptionalEx.a(); e._Description = exceptionalEx.b(); }
						DecryptCompleted(this, e); 
					}
				}
			});
		}
		
		public delegate void OnDecryptionInfoNeededHandler(object sender, PdfdecryptorDecryptionInfoNeededEventArgs e);
		public delegate void OnErrorHandler(object sender, PdfdecryptorErrorEventArgs e);
		public delegate void OnExternalDecryptHandler(object sender, PdfdecryptorExternalDecryptEventArgs e);
		public delegate void OnNotificationHandler(object sender, PdfdecryptorNotificationEventArgs e);
		public delegate void OnRecipientFoundHandler(object sender, PdfdecryptorRecipientFoundEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, PdfdecryptorSupercoreInterceptEventArgs e);
    }
}
