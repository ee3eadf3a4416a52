using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	///<summary>Used to construct and sign authentication responses for Web applications.</summary>
	///<remarks></remarks>
	public class Dcauth : IDisposable, IDcauthEventSink, IComponentHost {

        #region Private Variables
        /// <summary>
        /// All property and event access goes through this implementation object; it is disposed in
        /// MyDispose, so the wrapper must not be used afterwards.
        /// </summary>
        private DcauthImpl obj;
		/// <summary>
		/// Shared with the implementation object at construction and exposed again through
		/// SyncRoot.
		/// </summary>
		private object syncObj;
		private string rtk;
		/// <summary>
		/// Set once a license check has passed, so later calls skip repeating
		/// LicenseValidator.Check.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		private System.ComponentModel.License lob;

		/// <summary>
		/// Static, so it is shared across all instances; nothing shown here ever assigns it, so
		/// GetHttpContext falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		
		/// <summary>
		/// Always returns null in this build; GetHttpContext therefore yields null unless httpCtx
		/// is set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception while reaching a context is swallowed and reported as null, so callers
		/// must handle a null context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
        #endregion

        ///<summary>Creates a new instance of Dcauth.</summary>
        ///<remarks></remarks>
        public Dcauth() : this(null, null) {
		}

        #region Dcauth Overloads
		///<summary>Creates a new instance of Dcauth.</summary>
		public Dcauth(string rtk) : this(null, rtk) {
		}

		///<summary>Creates a new instance of Dcauth.</summary>
		public Dcauth(IContainer container): this(container, null) {
		}

		/// <summary>
		/// Empty means no asynchronous call is running; ProcessRequestAsync uses it as a
		/// single-call guard.
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// The container registration happens before the implementation object exists, so the
		/// container holds this instance even if later setup fails.
		/// </summary>
		public Dcauth(IContainer container, string rtk) {
			if (container != null)
				container.Add(this as IComponent);

			// Runtime licensing is initialized before any property default is pushed to the
			// implementation.
			LicenseRuntime.Initialize();
			// Pushes the documented default of every property so the implementation starts in the
			// same state as the DefaultValue attributes.
			try {
				syncObj = new object();
				obj = new DcauthImpl(this, syncObj);
				obj.SetCertPassword("");
				obj.SetInput("");
				obj.SetInputEncoding(0);
				obj.SetKeyId("");
				obj.SetKeySecret("");
				obj.SetOutputEncoding(0);
				obj.SetProfile("");
				obj.SetSigningCertificate("");
				obj.SetStorageId("");
			} catch(CoreException) { }
			// In an unrestricted environment no key is needed and all later checks are skipped.
			if (LicenseEnvironment.IsUnrestricted()) {
				rtk_pass = true;
				return;
			}
			// A null key defers the check to the first Config or ProcessRequest call. A non-null
			// key is checked now, so an invalid key makes the constructor throw.
			if (rtk != null) {
				this.rtk = rtk;
				LicenseValidator.Check(999, typeof(Dcauth), rtk);
				rtk_pass = true;
				LicenseRuntime.SetKey(rtk);
			}
		}
		#endregion

		#region Upcalls
		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// The args object is built even when no handler is attached, but it is filled only
			// when a handler exists.
			DcauthSupercoreInterceptEventArgs args = new DcauthSupercoreInterceptEventArgs();
			if (OnSupercoreIntercept != null) {
				args.Charset = obj.GetCharset();
				args._opId = opId;
				args._id = id;
				args._obj = sbbObj;

				// A handler exception is not rethrown: it is wrapped with code -1, raised through
				// OnError if present, and then passed to ReportError.
				try {
					OnSupercoreIntercept(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}

			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCustomParametersReceived(string value) {
			DcauthCustomParametersReceivedEventArgs args = new DcauthCustomParametersReceivedEventArgs();
			if (OnCustomParametersReceived != null) {
				args.Charset = obj.GetCharset();
				args._Value = value;

				try {
					OnCustomParametersReceived(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the CustomParametersReceived event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}

			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
			// Handler failures here are not routed back into OnError, which keeps a faulty error
			// handler from recursing.
			DcauthErrorEventArgs args = new DcauthErrorEventArgs();
			if (OnError != null) {
				args.Charset = obj.GetCharset();
				args._ErrorCode = errorCode;
				args._Description = description;

				try {
					OnError(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.ReportError(ex);
				}

			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			DcauthExternalSignEventArgs args = new DcauthExternalSignEventArgs();
			if (OnExternalSign != null) {
				args.Charset = obj.GetCharset();
				args._OperationId = operationId;
				args._HashAlgorithm = hashAlgorithm;
				args._Pars = pars;
				args._Data = data;
				// The single-element arrays act as by-reference parameters. Element 0 is read
				// before the handler runs and written back after it.
				args._SignedData = signedData[0];

				try {
					OnExternalSign(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the ExternalSign event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}
				// The value is written back even after a handler exception, so whatever the
				// handler set before it threw still reaches the caller.
				signedData[0] = args._SignedData;
			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireKeySecretNeeded(string keyId, string[] keySecret) {
			DcauthKeySecretNeededEventArgs args = new DcauthKeySecretNeededEventArgs();
			if (OnKeySecretNeeded != null) {
				args.Charset = obj.GetCharset();
				args._KeyId = keyId;
				args._KeySecret = keySecret[0];

				try {
					OnKeySecretNeeded(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the KeySecretNeeded event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}
				// With no handler attached, keySecret[0] is left unchanged.
				keySecret[0] = args._KeySecret;
			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
			DcauthNotificationEventArgs args = new DcauthNotificationEventArgs();
			if (OnNotification != null) {
				args.Charset = obj.GetCharset();
				args._EventID = eventID;
				args._EventParam = eventParam;

				try {
					OnNotification(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}

			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireParameterReceived(string name, string value) {
			DcauthParameterReceivedEventArgs args = new DcauthParameterReceivedEventArgs();
			if (OnParameterReceived != null) {
				args.Charset = obj.GetCharset();
				args._Name = name;
				args._Value = value;

				try {
					OnParameterReceived(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the ParameterReceived event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}

			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel) {
			DcauthPasswordNeededEventArgs args = new DcauthPasswordNeededEventArgs();
			if (OnPasswordNeeded != null) {
				args.Charset = obj.GetCharset();
				args._NeededFor = neededFor;
				args._Id = id;
				args._Password = password[0];
				args._Cancel = cancel[0];

				try {
					OnPasswordNeeded(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}
				// Password and cancel are both copied back; a handler that only sets Cancel leaves
				// the password as it was supplied.
				password[0] = args._Password;
				cancel[0] = args._Cancel;
			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSelectCert(string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType) {
			DcauthSelectCertEventArgs args = new DcauthSelectCertEventArgs();
			if (OnSelectCert != null) {
				args.Charset = obj.GetCharset();
				args._CommonName = commonName[0];
				args._KeyID = keyID[0];
				args._KeyUsage = keyUsage[0];
				args._Fingerprint = fingerprint[0];
				args._StoreType = storeType[0];

				try {
					OnSelectCert(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the SelectCert event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}
				// All five selection criteria are written back, including the ones the handler did
				// not change.
				commonName[0] = args._CommonName;
				keyID[0] = args._KeyID;
				keyUsage[0] = args._KeyUsage;
				fingerprint[0] = args._Fingerprint;
				storeType[0] = args._StoreType;
			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignRequest(byte[] hash, string username, bool[] allow) {
			DcauthSignRequestEventArgs args = new DcauthSignRequestEventArgs();
			if (OnSignRequest != null) {
				args.Charset = obj.GetCharset();
				args._HashB = hash;
				args._Username = username;
				args._Allow = allow[0];

				try {
					OnSignRequest(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the SignRequest event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}
				// Without a handler, allow[0] keeps the caller's initial value, so the default
				// decision belongs to the caller.
				allow[0] = args._Allow;
			}
		}



		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignRequestCompleted(byte[] hash, string username, byte[] signature) {
			DcauthSignRequestCompletedEventArgs args = new DcauthSignRequestCompletedEventArgs();
			if (OnSignRequestCompleted != null) {
				args.Charset = obj.GetCharset();
				args._HashB = hash;
				args._Username = username;
				args._SignatureB = signature;

				try {
					OnSignRequestCompleted(this, args);			

				} catch(Exception e) {
					CoreException ex = new CoreException(e, -1, "An unhandled error occurred in the SignRequestCompleted event handler: " + e.Message);
					if (OnError != null) {
						DcauthErrorEventArgs err = new DcauthErrorEventArgs();
						err._ErrorCode = ex.GetCode();
						err._Description = ex.GetDescription();
						this.OnError(this, err);
					}
					obj.ReportError(ex);
				}

			}
		}

		#endregion


        #region Events
		///<summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		///<summary>Passes custom request parameters to the application.</summary>
		[Description("Passes custom request parameters to the application.")]
		public event OnCustomParametersReceivedHandler OnCustomParametersReceived;
		///<summary>Reports information about errors during request processing or signing.</summary>
		[Description("Reports information about errors during request processing or signing.")]
		public event OnErrorHandler OnError;
		///<summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		///<summary>Requests the key secret from the application.</summary>
		[Description("Requests the key secret from the application.")]
		public event OnKeySecretNeededHandler OnKeySecretNeeded;
		///<summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		///<summary>Passes a standard request parameter to the user code.</summary>
		[Description("Passes a standard request parameter to the user code.")]
		public event OnParameterReceivedHandler OnParameterReceived;
		///<summary>Requests a password from the application.</summary>
		[Description("Requests a password from the application.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;
		///<summary>Requests certificate selection criteria from the application.</summary>
		[Description("Requests certificate selection criteria from the application.")]
		public event OnSelectCertHandler OnSelectCert;
		///<summary>This event signifies the processing of an atomic signing request.</summary>
		[Description("This event signifies the processing of an atomic signing request.")]
		public event OnSignRequestHandler OnSignRequest;
		///<summary>This event signifies completion of the processing of an atomic signing request.</summary>
		[Description("This event signifies completion of the processing of an atomic signing request.")]
		public event OnSignRequestCompletedHandler OnSignRequestCompleted;
		///<summary>Called when the asynchronous ProcessRequest operation has completed</summary>
		public event OnProcessRequestCompletedHandler ProcessRequestCompleted;
		#endregion


        #region Event Handlers
		///<summary>The delegate for the SupercoreIntercept event handler</summary>
		public delegate void OnSupercoreInterceptHandler(object sender, DcauthSupercoreInterceptEventArgs e);

		///<summary>The delegate for the CustomParametersReceived event handler</summary>
		public delegate void OnCustomParametersReceivedHandler(object sender, DcauthCustomParametersReceivedEventArgs e);

		///<summary>The delegate for the Error event handler</summary>
		public delegate void OnErrorHandler(object sender, DcauthErrorEventArgs e);

		///<summary>The delegate for the ExternalSign event handler</summary>
		public delegate void OnExternalSignHandler(object sender, DcauthExternalSignEventArgs e);

		///<summary>The delegate for the KeySecretNeeded event handler</summary>
		public delegate void OnKeySecretNeededHandler(object sender, DcauthKeySecretNeededEventArgs e);

		///<summary>The delegate for the Notification event handler</summary>
		public delegate void OnNotificationHandler(object sender, DcauthNotificationEventArgs e);

		///<summary>The delegate for the ParameterReceived event handler</summary>
		public delegate void OnParameterReceivedHandler(object sender, DcauthParameterReceivedEventArgs e);

		///<summary>The delegate for the PasswordNeeded event handler</summary>
		public delegate void OnPasswordNeededHandler(object sender, DcauthPasswordNeededEventArgs e);

		///<summary>The delegate for the OnProcessRequestCompleted event handler</summary>
		public delegate void OnProcessRequestCompletedHandler(object sender, DcauthAsyncCompletedEventArgs e);

		///<summary>The delegate for the SelectCert event handler</summary>
		public delegate void OnSelectCertHandler(object sender, DcauthSelectCertEventArgs e);

		///<summary>The delegate for the SignRequestCompleted event handler</summary>
		public delegate void OnSignRequestCompletedHandler(object sender, DcauthSignRequestCompletedEventArgs e);

		///<summary>The delegate for the SignRequest event handler</summary>
		public delegate void OnSignRequestHandler(object sender, DcauthSignRequestEventArgs e);

		#endregion

        #region Properties
		///<summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)] 
		[Description("Provides access to external signing and DC parameters.")]
		[Category("DCAuth")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					// A new wrapper is created on each read, so two reads never return the same
					// instance; a null implementation gives null.
					ExternalCryptoImpl retVal = obj.GetExternalCrypto();
					return (retVal == null) ? null : new ExternalCrypto(retVal);

				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			// Returning false keeps the designer from serializing this read-only, content-visible
			// property.
			return false;
		}



		///<summary>Specifies the signing certificate password.</summary>
		///<remarks>
		/// This property specifies the password of the signing certificate. This property is mandatory and should be non-empty, unless <see cref="P:nsoftware.SecureBlackbox.Dcauth.SigningCertificate"/> is set to a name of a certificate with no password in the system store.
		///</remarks>
		[DefaultValue("")]
		[Description("Specifies the signing certificate password.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string CertPassword {
			get {
				try {
					return obj.GetCertPassword();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetCertPassword(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Contains the signing request to process.</summary>
		///<remarks>
		/// This property is provided for convenience. It allows using this component in cases when user code can obtain the request headers and the content manually. This is not always a case (ISAPI, FastCGI, ASP.NET environments allow capturing full HTTP/HTTPS requests, while CGI binaries have no such option), therefore this property is not set by the component asutomatically.
		///</remarks>
		[DefaultValue("")]
		[Description("Contains the signing request to process.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string Input {
			get {
				try {
					return obj.GetInput();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetInput(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies request encoding.</summary>
		///<remarks>
		/// This property specifies the encoding of data submitted via <see cref="P:nsoftware.SecureBlackbox.Dcauth.Input"/>. See the links below for details of each encoding type: 
		///     (encNone)   Not Base64 or URL-encoded (0)
		///     (encBase64) Base64-encoded Data (1)
		///     (encURL)    URL-encoded Data (2)
		///
		///	Available options are listed in the <see cref="T:nsoftware.SecureBlackbox.DcauthInputEncodings"/> enum.
		///</remarks>
		[DefaultValue(DcauthInputEncodings.encNone)]
		[Description("Specifies request encoding.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public DcauthInputEncodings InputEncoding {
			get {
				try {
					// The integer is cast straight to the enum without a range check: 0 is
					// encNone, 1 encBase64, 2 encURL.
					return (DcauthInputEncodings) (obj.GetInputEncoding());
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetInputEncoding((int) value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies the KeyID of the pre-shared authentication key.</summary>
		///<remarks>
		/// If the component is configured to validate RESTful authentication requests, it will use the KeyID <see cref="T:nsoftware.SecureBlackbox.Dcauth"/>, and the secret key, specified in <see cref="P:nsoftware.SecureBlackbox.Dcauth.KeySecret"/>, to verify the signed request.
		/// 
		/// Please see the <see cref="P:nsoftware.SecureBlackbox.Dcauth.KeySecret"/> for more information.
		///</remarks>
		[DefaultValue("")]
		[Description("Specifies the KeyID of the pre-shared authentication key.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string KeyId {
			get {
				try {
					return obj.GetKeyId();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetKeyId(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>The pre-shared authentication key.</summary>
		///<remarks>
		/// The pre-shared authentication key, used to validate incoming requests.
		/// 
		/// If the <see cref="T:nsoftware.SecureBlackbox.Dcauth"/> component is configured to require signed authentication requests, the server application should specify the KeyID and secret key it intends to use when validating incoming requests. The <see cref="P:nsoftware.SecureBlackbox.Dcauth.KeyId"/> property, contains the KeyID of the pre-shared authentication key to use, <see cref="P:nsoftware.SecureBlackbox.Dcauth.KeySecret"/> - the base64-encoded secret key.
		/// 
		/// Suppose that the server application generates an authentication key for each user, and builds a database that stores the keys attached to each application user's name ("User1"). A key in such database can look as follows:
		///	<example>
		///	  &lt;%
		///	    List keys = GetUserKeys("User1"); %gt;
		///	    For Each key In keys { %&gt;
		///	    &lt;Key&gt;
		///	       &lt;KeyId&gt;&lt;%= key.KeyID; %gt;&lt;/KeyId&gt;
		///	       &lt;Secret&gt;&lt;%= key.SecretKey; %gt;&lt;/Secret&gt;
		///	    &lt;/Key&gt;
		///	    &lt;% } %&gt;  
		///	</example>
		/// 
		/// Once the server application needs to validate a request, it reads the HTTP headers, populates <see cref="T:nsoftware.SecureBlackbox.Dcauth"/> component with values from them, and passes the request to the component. When the Authorization header is found in the request, the component will parse its contents to obtain the KeyID used in the signature, matches it against the one in <see cref="P:nsoftware.SecureBlackbox.Dcauth.KeyId"/>, and accepts the request subject to other standard validations if they match (or throws an exception otherwise).
		///</remarks>
		[DefaultValue("")]
		[Description("The pre-shared authentication key.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string KeySecret {
			get {
				try {
					return obj.GetKeySecret();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetKeySecret(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Contains the output of the request processing.</summary>
		///<remarks>
		/// If the <see cref="T:nsoftware.SecureBlackbox.Dcauth"/> component is operating at the server-side role, it creates an appropriate response whenever a request arrives (<see cref="P:nsoftware.SecureBlackbox.Dcauth.Output"/> property). The <see cref="P:nsoftware.SecureBlackbox.Dcauth.Output"/> property contains the response which should be sent back to the client.
		///</remarks>
		[DefaultValue("")]
		[ReadOnly(true)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[Description("Contains the output of the request processing.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string Output {
			get {
				try {
					return obj.GetOutput();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies response encoding.</summary>
		///<remarks>
		/// This property specifies encoding to use when encoding <see cref="P:nsoftware.SecureBlackbox.Dcauth.Output"/>. See the links below for details of each encoding type: 
		///     (encNone)   Not Base64 or URL-encoded (0)
		///     (encBase64) Base64-encoded Data (1)
		///     (encURL)    URL-encoded Data (2)
		///
		///	Available options are listed in the <see cref="T:nsoftware.SecureBlackbox.DcauthOutputEncodings"/> enum.
		///</remarks>
		[DefaultValue(DcauthOutputEncodings.encNone)]
		[Description("Specifies response encoding.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public DcauthOutputEncodings OutputEncoding {
			get {
				try {
					return (DcauthOutputEncodings) (obj.GetOutputEncoding());
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetOutputEncoding((int) value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
		///<remarks>
		/// This property can be used to specify a pre-defined signing profile, which encapsulates multiple signature parameters, including signature and canonicalization algorithms, as well as the set of parameters to be included in the signature.
		///</remarks>
		[DefaultValue("")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string Profile {
			get {
				try {
					return obj.GetProfile();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetProfile(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies the signing certificate.</summary>
		///<remarks>
		/// This property specifies the signing certificate to be used when creating or validating an authentication response. This property is mandatory at the client side but should not be set at the server side (as the certificate used for signing is provided by the client in its request). It may contain either a fingerprint of a certificate residing in the system store, or a fully-featured X.509 certificate. See the <see cref="P:nsoftware.SecureBlackbox.Dcauth.SigningCertificate"/> page in the PKI component if you are using a certificate with an embedded private key.
		/// 
		/// Use <see cref="P:nsoftware.SecureBlackbox.Dcauth.CertPassword"/> to set the password of the certificate.
		/// </remarks>
		[DefaultValue("")]
		[Description("Specifies the signing certificate.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string SigningCertificate {
			get {
				try {
					return obj.GetSigningCertificate();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetSigningCertificate(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}


		///<summary>Specifies the signing certificate residing in an alternative location.</summary>
		///<remarks>
		/// This property specifies the ID of a storage containing the signing certificate. See the <see cref="P:nsoftware.SecureBlackbox.Dcauth.StorageId"/> setting in the appropriate PKI component for more information on possible storage types and options.
		/// </remarks>
		[DefaultValue("")]
		[Description("Specifies the signing certificate residing in an alternative location.")]
		[Category("DCAuth")]
		[Browsable(true)] 
		public string StorageId {
			get {
				try {
					return obj.GetStorageId();
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
			set {
				try {
					obj.SetStorageId(value);
				}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
			}
		}
        #endregion



		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				// This getter and setter have no CoreException wrapping and no license check,
				// unlike the other properties.
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		///<summary>Returns detailed information about the last error that occurred.</summary>
		///<param name="configurationString">Requested configuration data.</param>
		///<returns>Configuration data.</returns>
		///<remarks>Use this method to obtain detailed information about the last error that occurred. The <paramref name="configurationString"/> argument may contain one of the following values:
		///  <list>
		///     <item><term>&lt;LastError&gt;</term> <description>Detailed error message.</description></item>
		///  </list>
		///</remarks>
		public string Config (string configurationString) {
			// This is the deferred license check for instances built without a key; it throws if
			// validation fails.
			if (!rtk_pass) {
				LicenseValidator.Check(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the implementation.
			if (configurationString == "NodeID") {
				return NodeIdentity.Get();
			}
			try {
				return obj.Config(configurationString);
			}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
		}


		///<summary>Reads the Input property and processes it as a RESTful API request.</summary>
		///<remarks>
		/// This method handles client and server signing operations depending on the selected mode.
		///</remarks>	
		public void ProcessRequest() {
			if (!rtk_pass) {
				LicenseValidator.Check(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessRequest();
			}catch(CoreException e){ throw new SecureBlackboxDcauthException(e);}
		}

		/// <summary>
		/// Only one asynchronous call may be in flight per instance; a second call throws
		/// InvalidOperationException before it starts.
		/// </summary>
		public Task ProcessRequestAsync() {
			if (!rtk_pass) {
				LicenseValidator.Check(999, typeof(Dcauth), rtk);
				rtk_pass = true;
			}
			// The check and the assignment below are separate steps with no lock, so two threads
			// calling at once can both pass the check.
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "ProcessRequestAsync";
			return Task.Factory.StartNew(() => {
				CoreException asyncException = null;
				try {
					// Only CoreException is captured for the completion args. Any other exception
					// faults the Task, but the finally block still clears the guard and raises the
					// event.
					obj.ProcessRequest();
				} catch (CoreException e) {
					asyncException = e;
					throw new SecureBlackboxDcauthException(e);
				} finally {
					// The guard is cleared before ProcessRequestCompleted runs, so a completion
					// handler may start another asynchronous call.
					this.asyncMethodName = "";
					if (ProcessRequestCompleted != null) {
						DcauthAsyncCompletedEventArgs args = new DcauthAsyncCompletedEventArgs();
						// On success, ErrorCode and Description keep the defaults of
						// DcauthAsyncCompletedEventArgs.
						if (asyncException != null) {
							args._ErrorCode = asyncException.GetCode();
							args._Description = asyncException.GetDescription();
						}
						ProcessRequestCompleted(this, args);
					}
				}
			});
		}


		#region IDisposable
		/// <summary>
		/// Disposes the license object first, then the implementation. Calling it twice disposes
		/// obj twice, because obj is not cleared.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
				obj.Dispose();
		}

		///<summary>The standard IDisposable.Dispose method.</summary>
		///<remarks>
		/// Standard IDisposable.Dispose method to be called when the object
		/// is deterministically destroyed.
		///</remarks>
		protected virtual void Dispose(bool disposing) {
			// With disposing false, nothing is released; this class has no finalizer shown.
			if (disposing) {
				MyDispose();
			}
		}
		
		public void Dispose() {
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue 
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
		#endregion


        #region Runtime License
		///<summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")] 
		[Category("DCAuth")]
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] 		
		public string RuntimeLicense {
			// A cached non-empty key is returned without revalidation.
			get {
				if (rtk != null && rtk.Length > 0) 
					return rtk;
				
				// A failure to derive a key is ignored, and the getter then returns the previous
				// value, or "" if that is null.
				try
				{
					int st = 0;
					rtk = LicenseValidator.GetRuntimeKey(999, typeof(Dcauth), ref st);
				}
				catch (Exception)
				{
				}

				if (!String.IsNullOrEmpty(rtk))
				{
					LicenseRuntime.SetKey(rtk);
				}
				
				if (rtk != null)
					return rtk;

				
				return "";

			}
			set { 
				// "-" clears the key and resets the runtime key to empty. Null or empty is ignored
				// and keeps the current key.
				if (value == "-")
				{
					this.rtk = null;
					LicenseRuntime.SetKey("");
				}
				else if (value != null && value.Length > 0)
				{
					this.rtk = value;
					LicenseRuntime.SetKey(rtk);
				}
			}
		}
        #endregion


	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutDcauthTypeEditor : AboutTypeEditorBase {
		public AboutDcauthTypeEditor() {
		}
	}

}
