/*
 * Wraps one sbx200aa instance, held in obj, as a .NET component for creating and updating ASiC
 * signatures. Every property get and set, and every operation, is forwarded to obj, and any
 * sbx200n it throws is rethrown as SecureBlackboxAsicsignerException, or as
 * SecureBlackboxException for the list-typed properties. The constructor seeds obj through the
 * same overloads the property setters use. The public Fire methods turn calls into the events
 * declared here, using one-element arrays to carry values in and back out. Each public method
 * first runs a one-time sbx200c.a check keyed by rtk, and the Async variants run on a task, one at
 * a time, reporting through Completed events.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	///<summary>
	///The SecureBlackbox ASiCSigner implements the standard set of routines needed to sign, verify and manage data using the ASiC standard.
	///<para>The SecureBlackbox ASiCSigner is a class implementing a set of routines commonly used to sign a data item using an ASiC signature. ASiC is an open standard for signing containers. The main advantage of the standard is that if the container being signed includes multiple files, these files will be digitally signed at once, as a single cryptographic operation. The ASiCSigner also supports counter signatures, which are plain CMS signatures that are embedded into an ASiC container under signature.</para><para>The component can validate signatures that conform to the following sub-profiles:</para><list class="unordered"><item>NS1_1A</item><item>NS1_1E</item><item>NS1_2A</item><item>NS1_2E</item><item>NS1_3A</item><item>NS1_3E</item><item>NS2_1A</item><item>ETSI_1A</item><item>ETSI_1E</item><item>ETSI_2A</item><item>ETSI_2E</item><item>ETSI_3A</item><item>ETSI_3E</item><item>ETSI_4A</item><item>ETSI_4E</item><item>ETSI_5A</item><item>ETSI_5E</item><item>ETSI_6A</item><item>ETSI_6E</item><item>ETSI_7A</item><item>ETSI_7E</item><item>ETSI_8A</item><item>ETSI_8E</item><item>ETSI_9A</item></list></summary>
	public class Asicsigner : IDisposable, sbx200z, sbx200p {

		#region Event Handler Delegates

		/// <summary>
		/// There are twelve handler delegates, and each takes the sender plus its own args type.
		/// The four completion handlers (SignCompleted, SignExternalCompleted, TimestampCompleted,
		/// UpgradeCompleted) share AsicsignerAsyncCompletedEventArgs.
		/// </summary>
		public delegate void OnErrorHandler(object sender, AsicsignerErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, AsicsignerExternalSignEventArgs e);
		public delegate void OnNotificationHandler(object sender, AsicsignerNotificationEventArgs e);
		public delegate void OnSignCompletedHandler(object sender, AsicsignerAsyncCompletedEventArgs e);
		public delegate void OnSignExternalCompletedHandler(object sender, AsicsignerAsyncCompletedEventArgs e);
		public delegate void OnStoreCRLHandler(object sender, AsicsignerStoreCRLEventArgs e);
		public delegate void OnStoreCertificateHandler(object sender, AsicsignerStoreCertificateEventArgs e);
		public delegate void OnStoreOCSPResponseHandler(object sender, AsicsignerStoreOCSPResponseEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, AsicsignerSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, AsicsignerTLSCertValidateEventArgs e);
		public delegate void OnTimestampCompletedHandler(object sender, AsicsignerAsyncCompletedEventArgs e);
		public delegate void OnUpgradeCompletedHandler(object sender, AsicsignerAsyncCompletedEventArgs e);

		#endregion

		
		#region Fields
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch { return null; }
		}


		/// <summary>
		/// Created once in the constructor, which gives it this instance and syncObj. Every
		/// property and method below goes through it, and MyDispose disposes it.
		/// </summary>
		private sbx200aa obj;
		/// <summary>
		/// Used only as an argument to the sbx200aa constructor. SyncRoot reads and writes through
		/// obj, not through this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the key given to the constructor or through RuntimeLicense. The RuntimeLicense
		/// getter may fill it lazily. It stays null when the constructor returns early on
		/// sbx200r.d().
		/// </summary>
		private string rtk;
		/// <summary>
		/// Records that the one-time sbx200c.a call is done, or was skipped because sbx200r.d()
		/// returned true. Every public method tests it first. Nothing in this class sets it back to
		/// false.
		/// </summary>
		private bool rtk_pass;

		
				#endregion
		#region Constructors and Destructors
		/// <summary>
		/// Creates an instance of Asicsigner.
		/// </summary>
		public Asicsigner() : this(null, null) {}

		/// <summary>
		/// Creates an instance of Asicsigner.
		/// </summary>
		public Asicsigner(string rtk) : this(null, rtk) {}

		/// <summary>
		/// Creates an instance of Asicsigner.
		/// </summary>
		public Asicsigner(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Holds the name of the Async method whose task is still running, or "" when none is. All
		/// four Async methods share it, so they exclude each other, and each task clears it in a
		/// finally block.
		/// </summary>
		string asyncMethodName = "";
		/// <summary>
		/// This is the main constructor; the other three call it, passing null for whichever
		/// argument they lack.
		/// </summary>
		public Asicsigner(System.ComponentModel.IContainer container, string rtk) {
			// The instance is registered with the container only when one is supplied, and it is
			// passed to the container as IComponent.
			if (container != null) container.Add(this as System.ComponentModel.IComponent);
			// Called before obj exists, so it runs even when the seeding below fails.
			sbx200f.a();
		   	// If any seeding call throws sbx200n, the sequence stops there and the exception is
		   	// swallowed. The remaining values are then left unseeded, but construction continues
		   	// to the rtk handling below.
		   	try {
			  	// Must be created before sbx200aa, because the sbx200aa constructor receives it.
			  	syncObj = new object();
				obj = new sbx200aa(this, syncObj);
				// Each seeding call uses the overload one property setter uses: g for
				// ClaimedSigningTime, b(bool) for Extended, f for HashAlgorithm, d(bool) for
				// IgnoreChainValidationErrors, b(string) for InputFile, b(int) for Level, c(bool)
				// for OfflineMode, c(string) for OutputFile, k for PolicyHash, l for
				// PolicyHashAlgorithm, j(string) for PolicyID, m for PolicyURI, e(string) for
				// Profile, e(int) for RevocationCheck, d(int) for SignatureIndex, c(int) for
				// SignatureType, a(string) for SourceFiles and h for TimestampServer. Every
				// string, bool and zero passed here equals that property's DefaultValue.
				obj.g("");
				obj.b(false);
				obj.f("SHA256");
				obj.d(false);
				obj.b("");
				// The literal 1 binds to the int overload that the Level setter feeds with
				// (int)value, not to b(bool) or b(string).
				obj.b(1);
				obj.c(false);
				obj.c("");
				obj.k("");
				obj.l("SHA256");
				obj.j("");
				obj.m("");
				obj.e("");
				// Uses e(int), the overload that the RevocationCheck setter uses with the cast
				// enum; e("") on the line above is the Profile overload.
				obj.e(1);
				// The literal 0 binds to d(int), which SignatureIndex sets, and not to the d(bool)
				// overload called two lines up for IgnoreChainValidationErrors.
				obj.d(0);
				// Uses c(int), the overload that SignatureType sets. It is distinct from c(bool),
				// used by OfflineMode, and c(string), used by OutputFile.
				obj.c(1);
				// The literal "" binds to the string overload of a, the one SourceFiles sets, and
				// not to a(Stream), which InputStream uses.
				obj.a("");
				obj.h("");
			} catch (sbx200n) {
		   	}
			// When this returns true, the check counts as done and the constructor returns before
			// storing rtk. A key passed in that case is not kept in the rtk field, so the
			// RuntimeLicense getter looks it up instead.
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}
		  	// Any non-null key is stored and handed to sbx200c.a and sbx200f.a at once, even "",
		  	// so later calls skip their own check. If neither branch runs, rtk_pass stays false,
		  	// and the first public method makes the call with whatever rtk holds by then, for
		  	// example a value set through RuntimeLicense, or null.
		  	if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		#endregion

		#region Destructors and Cleanup
		/// <summary>
		/// Releases obj, the object this class creates and forwards everything to. Only
		/// Dispose(true) reaches this method.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null) obj.Dispose();

		}

		#endregion // Destructors and Cleanup


		#region RuntimeLicense
		System.ComponentModel.License lob = null;
		// Runtime license key (derived automatically from the development license).
		[Category("ASiCSigner"), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// The getter returns a cached non-empty rtk first. Otherwise it asks sbx200c.a for a
			// value, ignoring any exception and discarding ret_code, and passes a non-empty result
			// to sbx200f.a. Example: new Asicsigner("") stores "", which fails the length test, so
			// the lookup runs. A null result is reported as "" but leaves rtk null, so the lookup
			// repeats on the next read.
			get { 
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int ret_code = 0;
					rtk = sbx200c.a(911, typeof(Asicsigner), ref ret_code);
				} catch (Exception) {}
				if (!String.IsNullOrEmpty(rtk)) {
					sbx200f.a(rtk);
				}
				return rtk != null ? rtk : "";
			} 
			// "-" clears rtk and passes "" to sbx200f.a. A null or empty value is ignored and
			// keeps the previous key, and any other string replaces rtk. rtk_pass is not touched,
			// so if a method has already made its one-time sbx200c.a call, that call is not
			// repeated with the new key.
			set { 
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
				}
				else if (value != null && value.Length > 0) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Work happens only on the disposing branch, so Dispose(false) does nothing and obj is
		/// released only through an explicit Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}
		
		/// <summary>
		/// Dispose resources.
		/// </summary>
		public void Dispose() {
			// SuppressFinalize stops a subclass that declares a finalizer from running it after an
			// explicit Dispose.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Events

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Information about any errors that occur during signing or archiving.
		/// </summary>
		[Description("Information about any errors that occur during signing or archiving.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// This event is fired when a certificate should be stored along with a signature.
		/// </summary>
		[Description("This event is fired when a certificate should be stored along with a signature.")]
		public event OnStoreCertificateHandler OnStoreCertificate;

		/// <summary>
		/// This event is fired when a CRL should be stored along with a signature.
		/// </summary>
		[Description("This event is fired when a CRL should be stored along with a signature.")]
		public event OnStoreCRLHandler OnStoreCRL;

		/// <summary>
		/// This event is fired when a OCSP Response should be stored along with a signature.
		/// </summary>
		[Description("This event is fired when a OCSP Response should be stored along with a signature.")]
		public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
				
		/// <summary>
		/// These four are raised from the task started by the matching Async method, after
		/// asyncMethodName is cleared. Their handlers therefore run on that task's thread, not on
		/// the caller's thread.
		/// </summary>
		public event OnSignCompletedHandler SignCompleted;
		public event OnSignExternalCompletedHandler SignExternalCompleted;
		public event OnTimestampCompletedHandler TimestampCompleted;
		public event OnUpgradeCompletedHandler UpgradeCompleted;
		#endregion

		#region Event Trigger Methods

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {get { return obj.ft(); } set { ((sbx200t)obj).h(value); }}
		
		/// <summary>
		/// The Fire methods are public but hidden from editor completion. Each builds its args with
		/// Charset taken from obj.ar() and does nothing when its event has no subscriber. A handler
		/// exception is wrapped in sbx200n with code -1 and a message naming the event. It is
		/// reported to OnError when subscribed and then handed to ((sbx200t)obj).a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				AsicsignerSupercoreInterceptEventArgs	e = new AsicsignerSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
				OnSupercoreIntercept(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
					// OnError is told before ((sbx200t)obj).a is called, so a subscriber sees the
					// failure even if that call throws.
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// A failure in the OnError handler itself is not routed back through OnError, which
			// would call the same failing handler again. It only goes to ((sbx200t)obj).a.
			if (OnError != null) {
				AsicsignerErrorEventArgs	e = new AsicsignerErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				OnError(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
					((sbx200t)obj).a(__exc);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				AsicsignerExternalSignEventArgs	e = new AsicsignerExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
				OnExternalSign(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
				// This write-back sits after the catch block, so the handler's value is copied
				// even when the handler threw, as long as ((sbx200t)obj).a returned normally.
				signedData[0] = e._SignedData;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				AsicsignerNotificationEventArgs	e = new AsicsignerNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
				OnNotification(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreCertificate(byte[] cert, string[] URI) {
			if (OnStoreCertificate != null) {
				AsicsignerStoreCertificateEventArgs	e = new AsicsignerStoreCertificateEventArgs();
				e.Charset = obj.ar();
				e._Cert = cert;
				e._URI = URI[0];
				try {
				OnStoreCertificate(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
				// The copy also happens after a failed handler, provided the catch block finished
				// without throwing.
				URI[0] = e._URI;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreCRL(byte[] CRL, string[] URI) {
			if (OnStoreCRL != null) {
				AsicsignerStoreCRLEventArgs	e = new AsicsignerStoreCRLEventArgs();
				e.Charset = obj.ar();
				e._CRL = CRL;
				e._URI = URI[0];
				try {
				OnStoreCRL(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
				URI[0] = e._URI;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI) {
			if (OnStoreOCSPResponse != null) {
				AsicsignerStoreOCSPResponseEventArgs	e = new AsicsignerStoreOCSPResponseEventArgs();
				e.Charset = obj.ar();
				e._OCSPResponse = OCSPResponse;
				e._URI = URI[0];
				try {
				OnStoreOCSPResponse(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
				URI[0] = e._URI;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				AsicsignerTLSCertValidateEventArgs	e = new AsicsignerTLSCertValidateEventArgs();
				e.Charset = obj.ar();
				e._ServerHostname = serverHostname;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
				OnTLSCertValidate(this, e);
				}
				catch (Exception __ex) {
					sbx200n __exc = new sbx200n(__ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + __ex.Message);
					if (OnError != null) {
						AsicsignerErrorEventArgs __args = new AsicsignerErrorEventArgs();
						__args._ErrorCode = __exc.a();
						__args._Description = __exc.b();
						OnError(this, __args);
					}
					((sbx200t)obj).a(__exc);
				}
				// The copy is made even when the handler threw, as long as ((sbx200t)obj).a
				// returned.
				accept[0] = e._Accept;
			}
		}
		
		#endregion
		#region Trappable Properties

		#region BlockedCertificates
		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Category("ASiCSigner")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each read wraps obj.ai() in a new CertificateList, or returns null when obj gives
			// null. Failures surface as SecureBlackboxException, the base type used by every list
			// property, unlike the scalar properties.
			get {
				try {
					sbx200u __ret = obj.ai();
					return __ret != null ? new CertificateList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
			set {
				try {
					// obj receives the list's underlying sbx200u rather than the CertificateList
					// wrapper, and null is passed through unchanged.
					obj.d(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion


		#region ChainValidationDetails
		/// <summary>
		/// The details of a certificate chain validation outcome.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(0)]
		[Browsable(false)]
		[Description("The details of a certificate chain validation outcome.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ChainValidationDetails {
			// There is no setter; the value is whatever obj.at() returns when read.
			get {
				try {
					return obj.at();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region ChainValidationResult
		/// <summary>
		/// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(AsicsignerChainValidationResults.cvtValid)]
		[Browsable(false)]
		[Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AsicsignerChainValidationResults ChainValidationResult {
			get {
				try {
					// The int from obj.@as() is cast without a range check, so a number with no
					// named member still yields an enum value. The @ is needed because "as" is a
					// C# keyword.
					return (AsicsignerChainValidationResults) obj.@as();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region ClaimedSigningTime
		/// <summary>
		/// The signing time from the signer's computer.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The signing time from the signer's computer.")]
		public string ClaimedSigningTime {
			// Read straight from obj.ab(); the no-argument ab overload is distinct from the
			// ab(string) that SignAsyncEnd calls.
			get {
				try {
					return obj.ab();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the g overload that the constructor seeds with "".
					obj.g(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region Extended
		/// <summary>
		/// Specifies the type of ASiC signature.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Specifies the type of ASiC signature.")]
		public bool Extended {
			get {
				try {
					return obj.u();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses b(bool), which the constructor seeds with false.
					obj.b(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region HashAlgorithm
		/// <summary>
		/// The hash algorithm to be used in signature computation.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("SHA256")]
		[Browsable(true)]
		[Description("The hash algorithm to be used in signature computation.")]
		public string HashAlgorithm {
			get {
				try {
					return obj.w();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the f overload that the constructor seeds with "SHA256". A value set
					// here replaces that initial value.
					obj.f(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region IgnoreChainValidationErrors
		/// <summary>
		/// Makes the component tolerant to chain validation errors.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Makes the component tolerant to chain validation errors.")]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					return obj.ae();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses d(bool), which the constructor seeds with false.
					obj.d(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region InputBytes
		/// <summary>
		/// Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Category("ASiCSigner")]
		[Browsable(false)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				try {
					// Returns obj.k() as given, without cloning.
					return obj.k();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// The array is cloned before it is handed over, so later edits to the caller's
					// array do not reach obj; null stays null.
					obj.a(value != null ? (byte[]) value.Clone() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region InputFile
		/// <summary>
		/// A path to the ASiC container to process.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("A path to the ASiC container to process.")]
		public string InputFile {
			get {
				try {
					return obj.h();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses b(string), which the constructor seeds with "". It is distinct from
					// b(Stream), which OutputStream uses.
					obj.b(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region InputStream
		/// <summary>
		/// A stream containing ASiC data.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("A stream containing ASiC data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream InputStream {
			get {
				try {
					return obj.j();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Passes the Stream reference itself to a(Stream); nothing is copied here.
					obj.a(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region Level
		/// <summary>
		/// Specifies the level according to which the inner AdES signature is to be composed.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(AsicsignerLevels.aslBES)]
		[Browsable(true)]
		[Description("Specifies the level according to which the inner AdES signature is to be composed.")]
		public AsicsignerLevels Level {
			get {
				try {
					// The int from obj.t() is cast without a range check.
					return (AsicsignerLevels) obj.t();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Passes the enum's underlying int to b(int), the overload the constructor
					// seeds with 1.
					obj.b((int) value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region OfflineMode
		/// <summary>
		/// Switches the component to the offline mode.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Switches the component to the offline mode.")]
		public bool OfflineMode {
			get {
				try {
					return obj.ad();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses c(bool), which the constructor seeds with false.
					obj.c(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region OutputBytes
		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[Category("ASiCSigner")]
		[Browsable(false)]
		[Description("Use this property to read the output the component object has produced.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes {
			// Read-only. It returns obj.o() directly, with no clone, unlike the byte-array
			// setters.
			get {
				try {
					return obj.o();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region OutputFile
		/// <summary>
		/// The file where the signed data will be saved.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The file where the signed data will be saved.")]
		public string OutputFile {
			get {
				try {
					return obj.m();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses c(string), which the constructor seeds with "".
					obj.c(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region OutputStream
		/// <summary>
		/// The stream where the container will be saved.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("The stream where the container will be saved.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream OutputStream {
			get {
				try {
					return obj.n();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Passes the Stream reference to b(Stream), not to the b(string) that
					// InputFile uses.
					obj.b(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region PolicyHash
		/// <summary>
		/// The signature policy hash value.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The signature policy hash value.")]
		public string PolicyHash {
			get {
				try {
					return obj.ax();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the k overload that the constructor seeds with "".
					obj.k(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region PolicyHashAlgorithm
		/// <summary>
		/// The algorithm that was used to calculate the signature policy hash.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("SHA256")]
		[Browsable(true)]
		[Description("The algorithm that was used to calculate the signature policy hash.")]
		public string PolicyHashAlgorithm {
			get {
				try {
					return obj.ay();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the l overload that the constructor seeds with "SHA256".
					obj.l(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region PolicyID
		/// <summary>
		/// The policy ID to be included into the signature.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The policy ID to be included into the signature.")]
		public string PolicyID {
			get {
				try {
					return obj.aw();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses j(string), which the constructor seeds with "". It is distinct from
					// j(int), which Upgrade calls.
					obj.j(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region PolicyURI
		/// <summary>
		/// The signature policy URI to be included in the signature.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The signature policy URI to be included in the signature.")]
		public string PolicyURI {
			get {
				try {
					return obj.az();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the m overload that the constructor seeds with "".
					obj.m(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region Profile
		/// <summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile {
			get {
				try {
					return obj.s();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses e(string), which the constructor seeds with "".
					obj.e(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region RevocationCheck
		/// <summary>
		/// Specifies the kind(s) of revocation check to perform.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(AsicsignerRevocationChecks.crcAuto)]
		[Browsable(true)]
		[Description("Specifies the kind(s) of revocation check to perform.")]
		public AsicsignerRevocationChecks RevocationCheck {
			get {
				try {
					// Casts obj.af() to AsicsignerRevocationChecks without a range check.
					return (AsicsignerRevocationChecks) obj.af();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Passes the underlying int to e(int), which the constructor seeds with 1.
					obj.e((int) value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region SignatureIndex
		/// <summary>
		/// The index of the signature to update.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(0)]
		[Browsable(true)]
		[Description("The index of the signature to update.")]
		public int SignatureIndex {
			get {
				try {
					return obj.aa();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses d(int), which the constructor seeds with 0, matching DefaultValue.
					obj.d(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region SignatureType
		/// <summary>
		/// Specifies the kind of signature to be created.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue(AsicsignerSignatureTypes.castCAdES)]
		[Browsable(true)]
		[Description("Specifies the kind of signature to be created.")]
		public AsicsignerSignatureTypes SignatureType {
			get {
				try {
					// Casts obj.v() to AsicsignerSignatureTypes without a range check.
					return (AsicsignerSignatureTypes) obj.v();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Passes the underlying int to c(int), which the constructor seeds with 1.
					obj.c((int) value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region SourceBytes
		/// <summary>
		/// Use this property to pass the content to sign in the byte array form.
		/// </summary>
		[Category("ASiCSigner")]
		[Browsable(false)]
		[Description("Use this property to pass the content to sign in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] SourceBytes {
			get {
				try {
					// Returns obj.p() without a copy.
					return obj.p();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Clones the array, as InputBytes does, so the caller can reuse its buffer
					// afterwards.
					obj.b(value != null ? (byte[]) value.Clone() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region SourceFiles
		/// <summary>
		/// The files to be packed into the container.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The files to be packed into the container.")]
		public string SourceFiles {
			get {
				try {
					return obj.g();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses a(string), which the constructor seeds with "".
					obj.a(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region SourceName
		/// <summary>
		/// Use this property to specify the name of the file being signed if passing it via the SourceBytes property.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Use this property to specify the name of the file being signed if passing it via the SourceBytes property.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SourceName {
			get {
				try {
					return obj.r();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses d(string). The constructor calls d(bool) and d(int) but never this
					// overload, so no initial value is seeded for it.
					obj.d(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region TimestampServer
		/// <summary>
		/// The address of the timestamping server.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The address of the timestamping server.")]
		public string TimestampServer {
			get {
				try {
					return obj.ac();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
			set {
				try {
					// Uses the h overload that the constructor seeds with "".
					obj.h(value);
				} catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion


		#region ValidationLog
		/// <summary>
		/// Contains the complete log of the certificate validation routine.
		/// </summary>
		[Category("ASiCSigner")]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Contains the complete log of the certificate validation routine.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ValidationLog {
			get {
				try {
					// Read-only; returns obj.au().
					return obj.au();
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		#endregion

		#endregion
		#region ExternalCrypto
		// Provides access to external signing and DC parameters.
		[Category("ASiCSigner"), Description("Provides access to external signing and DC parameters."), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExternalCrypto ExternalCrypto {
			get { 
				try {
					// Each read builds a new ExternalCrypto around obj.z(). There is no setter, so
					// changes go through the returned wrapper.
					sbx200ab __ret = obj.z();
					return __ret != null ? new ExternalCrypto(__ret) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		/// <summary>
		/// By the designer's ShouldSerialize naming convention, returning false keeps this property
		/// out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {return false;}
		#endregion

		#region KnownCertificates
		// Additional certificates for chain validation.
		[Category("ASiCSigner"), Description("Additional certificates for chain validation."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get { 
				try {
					// Builds a fresh CertificateList around obj.ah() on every read.
					sbx200u __ret = obj.ah();
					return __ret != null ? new CertificateList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Uses c(sbx200u); TrustedCertificates, BlockedCertificates, SigningChain and
					// TLSClientChain each use a different single-letter overload for the same
					// type.
					obj.c(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region KnownCRLs
		// Additional CRLs for chain validation.
		[Category("ASiCSigner"), Description("Additional CRLs for chain validation."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get { 
				try {
					// Each read wraps obj.aj() in a new CRLList, or returns null.
					sbx200ac __ret = obj.aj();
					return __ret != null ? new CRLList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Hands obj the underlying sbx200ac through a(sbx200ac).
					obj.a(value != null ? (sbx200ac)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region KnownOCSPs
		// Additional OCSP responses for chain validation.
		[Category("ASiCSigner"), Description("Additional OCSP responses for chain validation."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get { 
				try {
					// Each read wraps obj.al() in a new OCSPResponseList, or returns null.
					sbx200ad __ret = obj.al();
					return __ret != null ? new OCSPResponseList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Hands obj the underlying sbx200ad through a(sbx200ad).
					obj.a(value != null ? (sbx200ad)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region Proxy
		// The proxy server settings.
		[Category("ASiCSigner"), Description("The proxy server settings."), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy {
			get { 
				try {
					// There is no setter; each read wraps obj.a9() in a new ProxySettings.
					sbx200ae __ret = obj.a9();
					return __ret != null ? new ProxySettings(__ret) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		/// <summary>
		/// Returning false keeps Proxy out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {return false;}
		#endregion

		#region SigningCertificate
		// The certificate to be used for signing.
		[Category("ASiCSigner"), Description("The certificate to be used for signing."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SigningCertificate {
			get { 
				try {
					// Every read returns a new Certificate wrapper, so two reads are never the
					// same reference even when nothing changed.
					sbx200w __ret = obj.x();
					return __ret != null ? new Certificate(__ret) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			} 
			set { 
				try {
					// Unwrap() supplies the inner object that obj.a receives, and null passes
					// through.
					obj.a(value != null ? value.Unwrap() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		/// <summary>
		/// Serialized only when a certificate is set. This test reads the property, so it calls
		/// obj.x() and builds a wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return this.SigningCertificate != null; }
		#endregion

		#region SigningChain
		// The signing certificate chain.
		[Category("ASiCSigner"), Description("The signing certificate chain."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList SigningChain {
			get { 
				try {
					// Wraps obj.y() in a new CertificateList per read.
					sbx200u __ret = obj.y();
					return __ret != null ? new CertificateList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Uses a(sbx200u), passing the list's underlying object.
					obj.a(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region SocketSettings
		// Manages network connection settings.
		[Category("ASiCSigner"), Description("Manages network connection settings."), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings {
			get { 
				try {
					// There is no setter; each read wraps obj.bb() in a new SocketSettings.
					sbx200af __ret = obj.bb();
					return __ret != null ? new SocketSettings(__ret) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		/// <summary>
		/// Returning false keeps SocketSettings out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {return false;}
		#endregion

		#region TLSClientChain
		// The TLS client certificate chain.
		[Category("ASiCSigner"), Description("The TLS client certificate chain."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain {
			get { 
				try {
					// Wraps obj.am() in a new CertificateList per read.
					sbx200u __ret = obj.am();
					return __ret != null ? new CertificateList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Uses e(sbx200u), passing the list's underlying object.
					obj.e(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region TLSServerChain
		// The TLS server's certificate chain.
		[Category("ASiCSigner"), Description("The TLS server's certificate chain."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			// Read-only. Unlike the other list properties, it passes true as the second
			// CertificateList constructor argument.
			get { 
				try {
					sbx200u __ret = obj.ao();
					return __ret != null ? new CertificateList(__ret, true, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region TLSSettings
		// Manages TLS layer settings.
		[Category("ASiCSigner"), Description("Manages TLS layer settings."), Browsable(true), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings {
			get { 
				try {
					// There is no setter; each read wraps obj.bc() in a new TLSSettings.
					sbx200ag __ret = obj.bc();
					return __ret != null ? new TLSSettings(__ret) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxAsicsignerException(__ex));
				}
			}
		}
		/// <summary>
		/// Returning false keeps TLSSettings out of generated designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {return false;}
		#endregion

		#region TrustedCertificates
		// A list of trusted certificates for chain validation.
		[Category("ASiCSigner"), Description("A list of trusted certificates for chain validation."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get { 
				try {
					// Wraps obj.ag() in a new CertificateList per read.
					sbx200u __ret = obj.ag();
					return __ret != null ? new CertificateList(__ret, false, 0) : null;
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			} 
			set { 
				try {
					// Uses b(sbx200u), passing the list's underlying object.
					obj.b(value != null ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n __ex) {
					throw(new SecureBlackboxException(__ex));
				}
			}
		}
		#endregion

		#region Config

		public string Config(string configurationString) {
			// The first call that finds rtk_pass false calls sbx200c.a with the current rtk, which
			// may be null. The flag is set only after that call returns, so if it throws, the next
			// public call tries again.
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			// The comparison uses string ==, so it is exact and case-sensitive. "NodeID" is
			// answered by sbx200d.a() without touching obj, while "nodeid" goes to obj.ce.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region ExtractAsyncData

		/// <summary>
		/// Passes the reply to ac(string), which is distinct from the no-argument ac() that the
		/// TimestampServer getter reads.
		/// </summary>
		public string ExtractAsyncData(string asyncReply) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ac(asyncReply);
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region Sign

		/// <summary>
		/// Makes the same obj.cb() call as SignAsync, but on the caller's thread, and a failure is
		/// thrown here instead of being reported through SignCompleted.
		/// </summary>
		public void Sign() {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.cb();
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region SignAsync
		public Task SignAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			// Example: calling TimestampAsync while a SignAsync task is still running throws
			// InvalidOperationException naming 'SignAsync', and no second task starts.
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			// Set before StartNew, so a second Async call made right after this returns already
			// sees the name and is refused.
			asyncMethodName = "SignAsync";
			// StartNew schedules on TaskScheduler.Current, which is the thread pool unless the
			// caller is itself running inside a task on another scheduler.
			return Task.Factory.StartNew(() => {
				sbx200n __cEx = null;
				try {
					obj.cb();
				}
				catch (sbx200n __ex) {
					// Only sbx200n is captured here. Any other exception still runs the finally
					// block and then faults the returned Task.
					__cEx = __ex;
				} finally {
					// Cleared before SignCompleted is raised, so a handler can start the next
					// Async call without hitting the guard.
					asyncMethodName = "";
					if (SignCompleted != null) {
						AsicsignerAsyncCompletedEventArgs args = new AsicsignerAsyncCompletedEventArgs();
						// On success the error fields are left at their defaults.
						if (__cEx != null) {
							args._ErrorCode = __cEx.a();
							args._Description = __cEx.b();
						}
						// The Task completes normally even when obj.cb() threw sbx200n, so failure
						// is visible only through SignCompleted's args. With no subscriber, that
						// failure goes unreported.
						SignCompleted(this, args);
					}
				}
			});
		}
		#endregion
		#region SignAsyncBegin

		public string SignAsyncBegin() {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				// Calls ce(), the no-argument overload, which is distinct from ce(string) used by
				// Config, and returns its string unchanged.
				return obj.ce();
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region SignAsyncEnd

		public void SignAsyncEnd(string asyncReply) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				// Passes asyncReply to ab(string), not to the no-argument ab() that the
				// ClaimedSigningTime getter reads.
				obj.ab(asyncReply);
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region SignExternal

		public void SignExternal() {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				// Makes the same obj.cc() call as SignExternalAsync, but synchronously, and throws
				// SecureBlackboxAsicsignerException on failure.
				obj.cc();
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region SignExternalAsync
		public Task SignExternalAsync() {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			// Because the guard is shared, this refuses to start while a SignAsync, TimestampAsync
			// or UpgradeAsync task is running.
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "SignExternalAsync";
			return Task.Factory.StartNew(() => {
				sbx200n __cEx = null;
				try {
					obj.cc();
				}
				catch (sbx200n __ex) {
					__cEx = __ex;
				} finally {
					// Cleared before SignExternalCompleted is raised, so a handler may start
					// another Async call.
					asyncMethodName = "";
					if (SignExternalCompleted != null) {
						AsicsignerAsyncCompletedEventArgs args = new AsicsignerAsyncCompletedEventArgs();
						if (__cEx != null) {
							args._ErrorCode = __cEx.a();
							args._Description = __cEx.b();
						}
						// The Task completes normally after an sbx200n failure; only the args
						// carry the error.
						SignExternalCompleted(this, args);
					}
				}
			});
		}
		#endregion
		#region Timestamp

		public void Timestamp(int timestampType) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				// timestampType is passed to obj.i unchecked and unconverted.
				obj.i(timestampType);
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region TimestampAsync
		public Task TimestampAsync(int timestampType) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			// Shares the same guard as the other three Async methods.
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "TimestampAsync";
			return Task.Factory.StartNew(() => {
				sbx200n __cEx = null;
				try {
					// The lambda captures timestampType, so the value used is the one given at
					// call time.
					obj.i(timestampType);
				}
				catch (sbx200n __ex) {
					__cEx = __ex;
				} finally {
					asyncMethodName = "";
					if (TimestampCompleted != null) {
						AsicsignerAsyncCompletedEventArgs args = new AsicsignerAsyncCompletedEventArgs();
						if (__cEx != null) {
							args._ErrorCode = __cEx.a();
							args._Description = __cEx.b();
						}
						// Raised after the guard is cleared; the Task completes normally even when
						// obj.i threw sbx200n.
						TimestampCompleted(this, args);
					}
				}
			});
		}
		#endregion
		#region Upgrade

		public void Upgrade(int toLevel) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			try {
				// Calls j(int); PolicyID's setter uses the j(string) overload.
				obj.j(toLevel);
			}
			catch (sbx200n __ex) {
				throw(new SecureBlackboxAsicsignerException(__ex));
			}
		}
		#endregion
		#region UpgradeAsync
		public Task UpgradeAsync(int toLevel) {
			if (!this.rtk_pass) {
				sbx200c.a(911, typeof(Asicsigner), rtk);
				rtk_pass = true;
			}
			// Shares the same guard, so an Upgrade cannot overlap a running Sign, SignExternal or
			// Timestamp task.
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "UpgradeAsync";
			return Task.Factory.StartNew(() => {
				sbx200n __cEx = null;
				try {
					// The lambda captures toLevel, so the value used is the one given at call
					// time.
					obj.j(toLevel);
				}
				catch (sbx200n __ex) {
					__cEx = __ex;
				} finally {
					asyncMethodName = "";
					if (UpgradeCompleted != null) {
						AsicsignerAsyncCompletedEventArgs args = new AsicsignerAsyncCompletedEventArgs();
						if (__cEx != null) {
							args._ErrorCode = __cEx.a();
							args._Description = __cEx.b();
						}
						// As with the other completions, an sbx200n failure reaches the caller
						// only through these args, not through the Task.
						UpgradeCompleted(this, args);
					}
				}
			});
		}
		#endregion
	}
}
