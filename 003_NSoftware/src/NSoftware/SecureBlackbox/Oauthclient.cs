using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;



namespace nsoftware.SecureBlackbox {
	#region Oauthclient
	/// <summary>
	/// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows.
	/// </summary>
	/// <remarks>
	/// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows. To use the component, set the AuthURL and TokenURL to URLs of the endpoints of your Authorization Server, ClientId and ClientSecret to the client credentials, and the GrantType to one of the supported flows (see below). Optionally set the CustomParameters to specify arbitrary parameters to be passed to the server. Then call the Authorize method, and if authorization is successful obtain the AccessToken. The AccessToken may subsequently be sent to the Resource Server to obtain access to the protected resources.
	///
	/// Currently the component supports the following OAuth flows:
	///
	/// AUTHORIZATION CODE
	///
	/// The [Authorization Code](https://datatracker.ietf.org/doc/html/rfc6749#section-1.3.1) grant type is normally used in server- or locally-installed applications.
	///
	/// To use this flow, pass 'code' as a ResponseType parameter to a CustomParams property of the component. Don't forget to also pass a client_id and a redirect_uri parameters. You can optionally pass these additional parameters: scope, state, code_challenge, code_challenge_method.
	///
	/// In some cases authorization will occur in a web browser external to your application. In this case implement the LaunchBrowser event in order to handle launching the browser. Note that in this case a short-living web server (also known as an "internal redirect server") must be running at the URL specified by the RedirectURL property of Oauthclient, which will listen to the service's redirect to that URL after authorization has taken place. To handle that internal redirect, you should add a ListeningSocket component to your project and specifically configure it to work at the RedirectURL endpoint.
	///
	/// IMPLICIT TOKEN
	///
	/// The [Implicit Token](https://datatracker.ietf.org/doc/html/rfc6749#section-1.3.2) grant type allows to obtain an access token in a browser without exposing the client secret (which is done, for example, in [Authorization Code](https://datatracker.ietf.org/doc/html/rfc6749#section-1.3.1) flow).
	///
	/// To use this flow, pass 'token' as a ResponseType parameter to a CustomParams property of the component. Don't forget to also pass a client_id and a redirect_uri parameters. You can optionally pass these additional parameters: scope, state.
	///
	/// As with the Authorization Code grant type, make sure a application is capable of handling internal redirects as explained above, as well as that the LaunchBrowser event is implemented appropriately.
	///
	/// CLIENT CREDENTIALS
	///
	/// [Client Credentials](https://datatracker.ietf.org/doc/html/rfc6749#section-1.3.4) flow is the simplest one, where the AccessToken is obtained directly from the POST to the TokenURL endpoint as defined by [IETF RFC-6749](https://datatracker.ietf.org/doc/html/rfc6749). It uses the `client_id` and `client_secret` provided in the custom parameters as per RFC.
	///
	/// To use the flow, pass 'client_credentials' as the GrantType parameter to the component. You can also pass additional arbitrary parameters described in the RFC.
	///
	/// DEVICE CODE
	///
	/// [Device Code](https://datatracker.ietf.org/doc/html/rfc8628) flow is aimed at constrained input/output devices like smart TVs or media consoles. Normally, in the Device Code flow, user is presented with a short code and a link, and they go to the link on another device (like a desktop computer or a mobile phone), enter the code and authorize the main application. The component repeatedly polls the authorization server waiting for one to finish.
	///
	/// To use this flow, pass 'device_code' as a ResponseType parameter to a CustomParams property of the component. Don't forget to also pass a client_id and a redirect_uri parameters. You can optionally pass these additional parameters: scope, state, code_challenge, code_challenge_method.
	///
	/// CUSTOM FLOWS
	///
	/// If one of the available protocol flows doesn't suit your needs, the component also supports custom flows. Such flows assume the behavior defined by your authorization server. To implement a custom flow, you should set the GrantType property of the component to ogtCustom. The component will then issued a POST request to the TokenURL with the parameters (which you provide in CustomParameters) encoded and saved as a request body.
	/// </remarks>
    public class Oauthclient : IDisposable, IOauthclientCallback, IComponentHost
    {
		#region Event Declarations
		/// <summary>
		/// Fires when the server's TLS certificate has to be validated.
		/// </summary>
		/// <remarks>
		/// Fires when the server's TLS certificate has to be validated.
		///
		/// Fires after the server's TLS certificate has been supplied.
		///
		/// The component checks the supplied certificate against the internal store of trusted certificates and halts if the certificate is not found there. Use this event to override that behavior in the case when the component is unable to validate the certificate, but you know that the server is legitimate (for example, if you trust the certificate, which is not found to be trusted).
		///
		/// Usage
		///
		/// The Address parameter identifies the server that uses the certificate.
		///
		/// The Accept parameter defines whether certificate validation should be considered successful.
		/// </remarks>
		[Description("Fires when the server's TLS certificate has to be validated.")]
        public event OnCertificateValidateHandler OnCertificateValidate;
		
		/// <summary>
		/// Provides information about errors during authorization operations.
		/// </summary>
		/// <remarks>
		/// Provides information about errors during authorization operations.
		///
		/// Errors do not halt authorization process, and you may recover from some of them.
		/// </remarks>
		[Description("Provides information about errors during authorization operations.")]
        public event OnErrorHandler OnError;
		
		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		/// <remarks>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </remarks>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;
		
		/// <summary>
		/// Fires to show the login page to the end-user.
		/// </summary>
		/// <remarks>
		/// Fires to show the login page to the end-user.
		///
		/// Implement this event to show the login page to the end-user (in the app itself or in a system browser), and to set the Handled parameter to True.
		///
		/// If the event isn't handled, the user will be handled by a system browser
		/// </remarks>
		[Description("Fires to show the login page to the end-user.")]
        public event OnLaunchBrowserHandler OnLaunchBrowser;
		
		/// <summary>
		/// Fired periodically to show how much waiting time is left.
		/// </summary>
		/// <remarks>
		/// Fired periodically to show how much waiting time is left.
		/// </remarks>
		[Description("Fired periodically to show how much waiting time is left.")]
        public event OnWaitHandler OnWait;
		
        /// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		/// <remarks>
		/// The SupercoreIntercept event is fired when the component needs to pass some data to the underlying SBB component.
		/// </remarks>
		[Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		#endregion

		#region Event Handler Delegates

        /// <summary>
        /// The delegate for the OnCertificateValidate event.
        /// </summary>
        public delegate void OnCertificateValidateHandler(object sender, OauthclientCertificateValidateEventArgs e);
        /// <summary>
        /// The delegate for the OnError event.
        /// </summary>
        public delegate void OnErrorHandler(object sender, OauthclientErrorEventArgs e);
        /// <summary>
        /// The delegate for the OnExternalSign event.
        /// </summary>
        public delegate void OnExternalSignHandler(object sender, OauthclientExternalSignEventArgs e);
        /// <summary>
        /// The delegate for the OnLaunchBrowser event.
        /// </summary>
        public delegate void OnLaunchBrowserHandler(object sender, OauthclientLaunchBrowserEventArgs e);
        /// <summary>
        /// The delegate for the OnWait event.
        /// </summary>
        public delegate void OnWaitHandler(object sender, OauthclientWaitEventArgs e);
		/// <summary>
		/// The delegate for the OnSupercoreIntercept event.
		/// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, OauthclientSupercoreInterceptEventArgs e);
		#endregion

		#region Private Variables
        
        private OauthclientCore obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;
        private License lob;
        private string asyncMethodName = "";
        #endregion
		
#pragma warning disable 1591
        /// <summary>
        /// The delegate for the AuthorizeCompleted event.
        /// </summary>
        public delegate void OnAuthorizeCompletedHandler(object sender, OauthclientAsyncCompletedEventArgs e);
        public event OnAuthorizeCompletedHandler AuthorizeCompleted;

#pragma warning restore 1591

        #region Public Methods
		#pragma warning disable 1591
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				OauthclientSupercoreInterceptEventArgs e = new OauthclientSupercoreInterceptEventArgs();
				// Charset is taken from the core on each event, so the string fields are read in
				// the core's current character set.
				e.Charset = (String)obj.GetCharset();
				// Fields are written through internal members because the public properties for
				// id, object and op code are read-only to handlers.
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try { OnSupercoreIntercept(this, e); }
				catch (Exception exception) {
					// The event handler's exception is wrapped with code -1 and never rethrown
					// into the core's call stack. It goes to OnError, if attached, and then to
					// ReportEventError, so a failing handler does not abort the operation that
					// raised the event.
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exception.Message);
					if(OnError != null){
						OauthclientErrorEventArgs errorEvent = new OauthclientErrorEventArgs();
						errorEvent._ErrorCode = exception_.GetCode();
						errorEvent._Description = exception_.GetDescription();
						OnError(this, errorEvent);
					}
					((CoreComponent)obj).ReportEventError(exception_);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(string address, bool[] accept) {
			if (OnCertificateValidate != null) {
				OauthclientCertificateValidateEventArgs e = new OauthclientCertificateValidateEventArgs();
				e.Charset = (String)obj.GetCharset();
				e._Address = address;
				e._Accept = accept[0];
				try { OnCertificateValidate(this, e); }
				catch (Exception exception) {
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the CertificateValidate event handler: " + exception.Message);
					if(OnError != null){
						OauthclientErrorEventArgs errorEvent = new OauthclientErrorEventArgs();
						errorEvent._ErrorCode = exception_.GetCode();
						errorEvent._Description = exception_.GetDescription();
						OnError(this, errorEvent);
					}
					((CoreComponent)obj).ReportEventError(exception_);
				}
			// The handler's choice is copied back into the caller's one-element array even when
			// the handler threw, because this line sits outside the try. With no handler attached,
			// the array is left as the core supplied it, so the core's own trust decision stands.
			accept[0] = e._Accept;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OauthclientErrorEventArgs e = new OauthclientErrorEventArgs();
				e.Charset = (String)obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				// This is the one Fire method that does not forward a handler exception to
				// OnError. Doing so would call the same failing handler again. The exception only
				// goes to ReportEventError.
				try { OnError(this, e); }
				catch (Exception exception) {
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
					((CoreComponent)obj).ReportEventError(exception_);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				OauthclientExternalSignEventArgs e = new OauthclientExternalSignEventArgs();
				e.Charset = (String)obj.GetCharset();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try { OnExternalSign(this, e); }
				catch (Exception exception) {
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the ExternalSign event handler: " + exception.Message);
					if(OnError != null){
						OauthclientErrorEventArgs errorEvent = new OauthclientErrorEventArgs();
						errorEvent._ErrorCode = exception_.GetCode();
						errorEvent._Description = exception_.GetDescription();
						OnError(this, errorEvent);
					}
					((CoreComponent)obj).ReportEventError(exception_);
				}
			// As with Accept, SignedData comes back through element 0 of the array. It is written
			// back even if the handler threw, so the core sees whatever value the handler set
			// before failing.
			signedData[0] = e._SignedData;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string URL, bool[] handled) {
			if (OnLaunchBrowser != null) {
				OauthclientLaunchBrowserEventArgs e = new OauthclientLaunchBrowserEventArgs();
				e.Charset = (String)obj.GetCharset();
				e._URL = URL;
				e._Handled = handled[0];
				try { OnLaunchBrowser(this, e); }
				catch (Exception exception) {
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + exception.Message);
					if(OnError != null){
						OauthclientErrorEventArgs errorEvent = new OauthclientErrorEventArgs();
						errorEvent._ErrorCode = exception_.GetCode();
						errorEvent._Description = exception_.GetDescription();
						OnError(this, errorEvent);
					}
					((CoreComponent)obj).ReportEventError(exception_);
				}
			// Handled is copied back so the core knows whether the handler already showed the
			// page. If there is no handler, the array keeps its incoming value and the core
			// decides by itself how to open the browser.
			handled[0] = e._Handled;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWait(int timeLeft, bool[] stop) {
			if (OnWait != null) {
				OauthclientWaitEventArgs e = new OauthclientWaitEventArgs();
				e.Charset = (String)obj.GetCharset();
				e._TimeLeft = timeLeft;
				e._Stop = stop[0];
				try { OnWait(this, e); }
				catch (Exception exception) {
					CoreException exception_ = new CoreException(exception, -1, "An unhandled error occurred in the Wait event handler: " + exception.Message);
					if(OnError != null){
						OauthclientErrorEventArgs errorEvent = new OauthclientErrorEventArgs();
						errorEvent._ErrorCode = exception_.GetCode();
						errorEvent._Description = exception_.GetDescription();
						OnError(this, errorEvent);
					}
					((CoreComponent)obj).ReportEventError(exception_);
				}
			// Setting Stop to true in the handler is how a caller breaks the core's waiting loop.
			// The value is copied back on every tick, including after a handler exception.
			stop[0] = e._Stop;
			}
		}

		#pragma warning restore 1591
		#endregion Events
		
		#region Public Properties
		/// <summary>
		///  The certificates that must be rejected as trust anchors.
		/// </summary>
		[Category("OAuthClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList BlockedCertificates
		{
			get { 
        try {
          var val = obj.GetBlockedCertificates();
          // Every read wraps the core's current list in a new CertificateList, so two reads return
          // distinct wrapper objects over the same underlying data. A null core list is passed
          // through as null.
          return val == null ? null : new CertificateList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set
			{
				try 
				{
					// The setter hands the wrapper's underlying core list to the core. Null clears
					// it. A list of another implementation would fail the cast to
					// CertificateListCore.
					obj.SetBlockedCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Category("OAuthClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList ClientChain
		{
			get {
        try {
          var val = obj.GetClientChain();
          return val == null ? null : new CertificateList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set {
				try {
					obj.SetClientChain(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Returns the details of the underlying network connection.
		/// </summary>
		[Description("Returns the details of the underlying network connection.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("OAuthClient")]
		public ConnectionInfo ConnectionInfo
		{
			get { 
        try {
          var val = obj.GetConnectionInfo();
          return val == null ? null : new ConnectionInfo(val);
				}
        catch (CoreException ex0) {
          // Errors from these settings getters are wrapped as SecureBlackboxOauthclientException,
          // while the list properties wrap them as the general SecureBlackboxException.
          throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex0);
        }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			return false;
		}

		/// <summary>
		///  Contains custom parameters of the authorization request.
		/// </summary>
		/// <remarks>
		/// To pass a custom parameter to the service, include it in the collection via the Add method.The component inherently supports all the parameters required to support the OAuth flows described above. Use the specified keys to pass these parameters.If you're using a grant type supported by the component natively, you don't need to pass CustomParameters.By default, the components uses client_id, client_secret, grant_type and scope parameters. You can append custom paremeter to those by using the Add method of the property. To override a default parameter, pass it using the Add method too. 
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("OAuthClient")]
		[Description("Contains custom parameters of the authorization request.")]
		[Browsable(false)]
		public StringNameValuePairList CustomParameters
		{
			get { 
        try {
          var val = obj.GetCustomParameters();
          // There is no setter. Callers change parameters through the returned list, which works
          // on the core's own collection.
          return val == null ? null : new StringNameValuePairList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OAuthClient")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			get { 
        try {
          var val = obj.GetExternalCrypto();
          return val == null ? null : new ExternalCrypto(val);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex0);
        }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList KnownCertificates
		{
			get { 
        try {
          var val = obj.GetKnownCertificates();
          return val == null ? null : new CertificateList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set
			{
				try 
				{
					((ChainValidationCore)obj).SetKnownCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CRLList KnownCRLs
		{
			get { 
        try {
          var val = obj.GetKnownCRLs();
          return val == null ? null : new CRLList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set
			{
				try 
				{
					((ChainValidationCore)obj).SetKnownCRLs(value == null ? null : (CRLListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}		

		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs
		{
			get { 
        try {
          var val = obj.GetKnownOCSPs();
          return val == null ? null : new OCSPResponseList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set
			{
				try 
				{
					((ChainValidationCore)obj).SetKnownOCSPs(value == null ? null : (OCSPResponseListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}
		
		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Category("OAuthClient")]
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public ProxySettings Proxy
		{
			get { 
        try {
          var val = obj.GetProxy();
          return val == null ? null : new ProxySettings(val);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex0);
        }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Category("OAuthClient")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public CertificateList ServerChain
		{
			get { 
        try {
          var val = obj.GetServerChain();
          // The server chain is wrapped with true as the second argument, unlike the other
          // certificate lists, which use false.
          return val == null ? null : new CertificateList(val, true, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
		}
		
		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public SocketSettings SocketSettings
		{
			get { 
        try {
          var val = obj.GetSocketSettings();
          return val == null ? null : new SocketSettings(val);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex0);
        }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Category("OAuthClient")]
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public TLSSettings TLSSettings
		{
			get { 
        try {
          var val = obj.GetTLSSettings();
          return val == null ? null : new TLSSettings(val);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex0);
        }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Category("OAuthClient")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TrustedCertificates
		{
			get { 
        try {
          var val = obj.GetTrustedCertificates();
          return val == null ? null : new CertificateList(val, false, 0);
				}
        catch (CoreException ex0) {
          throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex0);
        }
			}
			set
			{
				try 
				{
					((ChainValidationCore)obj).SetTrustedCertificates(value == null ? null : (CertificateListCore)value.GetUnderlyingObject());
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
				}
			}
		}		

		/// <summary>
		///  Contains the access token.
		/// </summary>
		/// <remarks>
		/// The property contains the obtained access token. Use the token to access protected resources at the Resource Server. 
		/// </remarks>
		[DefaultValue("")]
		[Description("Contains the access token.")]
		[Browsable(true)]
		[Category("OAuthClient")]
		public string AccessToken {
			get { 
				try {
          // Each scalar property is a direct pass-through to the core, so no value is cached here.
          // A CoreException is rewrapped so callers see only the public exception type.
          return (String) obj.GetAccessToken();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetAccessToken((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies the URL of the authorization server.
		/// </summary>
		/// <remarks>
		/// Specify the URL (a https endpoint) of the Authorization Server.
		/// </remarks>
		[Description("Specifies the URL of the authorization server.")]
		[Category("OAuthClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string AuthURL {
			get { 
				try {
          return (String) obj.GetAuthURL();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetAuthURL((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies whether access token should be automatically refreshed.
		/// </summary>
		/// <remarks>
		/// If True, Oauthclient automatically refreshes an expired access token when needed. If False, access token must be refreshed manually.
		/// </remarks>
		[Category("OAuthClient")]
		[Description("Specifies whether access token should be automatically refreshed.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool AutoRefresh {
			get { 
				try {
          return (Boolean) obj.GetAutoRefresh();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetAutoRefresh((System.Boolean) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Client ID of the application which needs access to the protected resource.
		/// </summary>
		/// <remarks>
		/// Use this property to provide a client ID of your application. The client ID is normally obtained from a cloud service you are using OAuth to authorize with.
		/// </remarks>
		[Description("Client ID of the application which needs access to the protected resource.")]
		[Category("OAuthClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ClientID {
			get { 
				try {
          return (String) obj.GetClientID();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetClientID((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Client secret of the application which needs access to the protected resource.
		/// </summary>
		/// <remarks>
		/// Use this property to provide a client secret of your application. The secret is normally obtained from a cloud service you are using OAuth to authorize with.
		/// </remarks>
		[Description("Client secret of the application which needs access to the protected resource.")]
		[Category("OAuthClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ClientSecret {
			get { 
				try {
          return (String) obj.GetClientSecret();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetClientSecret((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		///  The expiration time of access token.
		/// </summary>
		/// <remarks>
		/// Use this property to set or retrieve the expiration datetime of the access token. Specify the datetime value in JavaScript Object Notation (ISO 8601) format (for example, 2021-12-31T23:59:59.999Z).
		/// </remarks>
		[Category("OAuthClient")]
		[Description("The expiration time of access token.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ExpiresAt {
			get { 
				try {
          return (String) obj.GetExpiresAt();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          // The value is handed to the core as text. The remarks give the expected ISO 8601 form,
          // such as 2021-12-31T23:59:59.999Z.
          obj.SetExpiresAt((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		///  Returns access token lifetime in seconds.
		/// </summary>
		/// <remarks>
		/// This property specifies the remaining lifetime of the access token in seconds. Zero value means the lifetime is unknown (or non-expiring) rather than that the token is expired.
		/// </remarks>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OAuthClient")]
		[Description("Returns access token lifetime in seconds.")]
		[DefaultValue(0)]
		[Browsable(false)]
		public int ExpiresIn {
			get { 
				try {
          // 0 does not mean expired. Per the remarks, it means the lifetime is unknown or the
          // token does not expire.
          return (Int32) obj.GetExpiresIn();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}		

		/// <summary>
		///  The web page showed to the user by the component on authorization failure.
		/// </summary>
		/// <remarks>
		/// Use this property to customize the response page web page shown to the user in the browser at the final stage of authorization on failure. By default, it's an empty string, and the component composes its own simple HTML page. To specify a custom page, enter either text or HTML which you wish to be displayed. You can also specify a URL, and then the component will redirect to it after authorization is complete. 
		/// </remarks>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("The web page showed to the user by the component on authorization failure.")]
		[DefaultValue("")]
		public string FailureResponse {
			get { 
				try {
          return (String) obj.GetFailureResponse();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetFailureResponse((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies which protocol flow should be used to authorize the user.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the flow the component has to use to perform authorization. Supported flows include AuthorizationCode, ClientCredentials, DeviceCode, ImplicitToken and custom. It's recommended to read further parts of the documentation if you're not sure which grant type is the right one to choose. If you choose a custom grant type, for the component to be able to perform authorization, pass all the required parameters in the CustomParameters branch since they will be sent as they are. 		
		/// </remarks>
		[Category("OAuthClient")]
		[Description("Specifies which protocol flow should be used to authorize the user.")]
		[DefaultValue(OauthclientGrantTypes.ogtAuthorizationCode)]
		[Browsable(true)]
		public OauthclientGrantTypes GrantType {
			get { 
				try {
          return (OauthclientGrantTypes) obj.GetGrantType();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          // The enum travels to the core as its integer value, so the enum's numbering must match
          // what the core expects.
          obj.SetGrantType((System.Int32) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Defines the keep-alive handling policy.
		/// </summary>
		/// <remarks>
		/// This property defines whether the connection will be automatically kept alive while the component is doing other time-consuming task. The downside of keeping the connection alive is the possibility of a false timeout.
		/// </remarks>
		[Category("OAuthClient")]
		[Description("Defines the keep-alive handling policy.")]
		[DefaultValue(OauthclientKeepAlivePolicies.ckapStandardDefined)]
		[Browsable(true)]
		public OauthclientKeepAlivePolicies KeepAlivePolicy {
			get { 
				try {
          return (OauthclientKeepAlivePolicies) obj.GetKeepAlivePolicy();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          // The enum is likewise passed as its integer value.
          obj.SetKeepAlivePolicy((System.Int32) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		///  The connecting user's authentication password.
		/// </summary>
		/// <remarks>
		/// Specify the connecting user's password when using OAuth. _Do not_ include passwords provided in http proxy authentication. Proxies are managed using the ProxySettings type.
		/// </remarks>
		[DefaultValue("")]
		[Description("The connecting user's authentication password.")]
		[Browsable(true)]
		[Category("OAuthClient")]
		public string Password {
			get { 
				try {
          return (String) obj.GetPassword();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetPassword((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// The URL where the user is redirected after authorization.
		/// </summary>
		/// <remarks>
		/// Use this property to specify the URL to redirect the user to after authorization has completed. This URL usually points to your application's endpoint which does something with the authorization results (for example, obtain the Access Token or the Authorization Code). Note that OAuth 2.0 doesn't allow redirecting to HTTP URLs, only to Web URLs and custom URL schemes.
		/// </remarks>
		[Description("The URL where the user is redirected after authorization.")]
		[Browsable(true)]
		[Category("OAuthClient")]
		[DefaultValue("")]
		public string RedirectURL {
			get { 
				try {
          return (String) obj.GetRedirectURL();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetRedirectURL((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// The refresh token, to be used to automatically obtain new access token.
		/// </summary>
		/// <remarks>
		/// Use this property to check or initially set the refresh token. When AutoRefresh is True and access token expires, Oauthclient will use the refresh token to obtain the new access token.
		/// </remarks>
		[Description("The refresh token, to be used to automatically obtain new access token.")]
		[Category("OAuthClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RefreshToken {
			get { 
				try {
          return (String) obj.GetRefreshToken();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetRefreshToken((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// The scope of the request to be authorized.
		/// </summary>
		/// <remarks>
		/// Specifies the scope of the authorization request. The value should be a list of space-separate strings. Consult your OAuth service's documentation to get the list of valid scopes.
		///
		/// Use Scope to define the authorization request's scope. Scope may consist of multiple whitespace-separated strings. Unless you're sure all its strings are valid within your application's context, it's recommended to provide the scope parameter explicitly. 
		/// </remarks>
		[Category("OAuthClient")]
		[Description("The scope of the request to be authorized.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Scope {
			get { 
				try {
          return (String) obj.GetScope();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetScope((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies the state parameter of the authorization request or response.
		/// </summary>
		/// <remarks>
		/// Use this property to specify or obtain the authorization response's state parameter, which is returned by the service after the end user authorizes your request. The parameter is opaque to your client, but you can use it to track multiple subsequent requests.
		/// </remarks>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies the state parameter of the authorization request or response.")]
		[DefaultValue("")]
		public string State {
			get { 
				try {
          return (String) obj.GetState();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetState((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// The web page showed to the user by the component on authorization success.
		/// </summary>
		/// <remarks>
		/// Use this property to customize the response page web page shown to the user in the browser at the final stage of authorization. By default, it's an empty string, and the component composes its own simple HTML page. To specify a custom page, enter either text or HTML which you wish to be displayed. You can also specify a URL, and so the component will redirect to it after authorization is complete. 
		/// </remarks>
		[DefaultValue("")]
		[Category("OAuthClient")]
		[Description("The web page showed to the user by the component on authorization success.")]
		[Browsable(true)]
		public string SuccessResponse {
			get { 
				try {
          return (String) obj.GetSuccessResponse();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetSuccessResponse((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies waiting timeout (in milliseconds).
		/// </summary>
		/// <remarks>
		/// Use this property to specify maximum time for which the component will wait for authorization to complete.
		/// </remarks>
		[DefaultValue(120000)]
		[Description("Specifies waiting timeout (in milliseconds).")]
		[Browsable(true)]
		[Category("OAuthClient")]
		public int Timeout {
			get { 
				try {
          return (Int32) obj.GetTimeout();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          // The value is in milliseconds and bounds how long Authorize waits. OnWait reports the
          // remainder against it.
          obj.SetTimeout((System.Int32) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		///  Returns the access token type.
		/// </summary>
		/// <remarks>
		/// The property contains an obtained access token type. Use the type together with the token to access protected resources at the Resource Server. 
		/// </remarks>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("Returns the access token type.")]
		[Browsable(false)]
		[Category("OAuthClient")]
		public string TokenType {
			get { 
				try {
          return (String) obj.GetTokenType();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}		

		/// <summary>
		/// Specifies the URL of the token endpoint.
		/// </summary>
		/// <remarks>
		/// Specify the URL (a https endpoint) of the Token Endpoint of the Authorization Server. Endpoint URLs can normally be obtained from your Authorization Server documentation.
		/// </remarks>
		[Browsable(true)]
		[Category("OAuthClient")]
		[Description("Specifies the URL of the token endpoint.")]
		[DefaultValue("")]
		public string TokenURL {
			get { 
				try {
          return (String) obj.GetTokenURL();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetTokenURL((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		///  The connecting user's username (login name).
		/// </summary>
		/// <remarks>
		/// Specify the connecting user's username (login name) when authenticating via OAth. _Do not_ include usernames provided in http proxy authentication. Proxy settings are managed using the ProxySettings type.
		/// </remarks>
		[DefaultValue("")]
		[Category("OAuthClient")]
		[Description("The connecting user's username (login name).")]
		[Browsable(true)]
		public string Username {
			get { 
				try {
          return (String) obj.GetUsername();
        }
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
			set {
				try {
          obj.SetUsername((System.String) value);
				}
				catch (CoreException ex) {
				  throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
				}
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get { 
          // This returns the core's sync root. By default that is the object created in the
          // constructor, until a setter replaces it.
          return obj.GetSyncRoot();
			}
			set
			{
					((CoreComponent)obj).SetSyncRoot(value);
			}
		}

#pragma warning restore 1591
		#endregion Properties
    
        #region Constructors and Destructors
        private static object GetHttpContextBase()
        {
            return null;
        }

        private static object GetHttpContext()
        {
            try
            {
                // httpCtx is a static field shared by all instances. When it is null, the base
                // lookup is used, and any exception yields null.
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows.
        /// </summary>
        public Oauthclient()
            : this((IContainer)null)
        {
        }

        /// <summary>
        /// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows.
        /// </summary>
        public Oauthclient(string rtk)
            : this((IContainer)null, rtk)
        {
        }

        /// <summary>
        /// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows.
        /// </summary>
        public Oauthclient(IContainer container)
            : this(container, (string)null)
        {
        }

        /// <summary>
        /// The Oauthclient component works as a client to an Authorization and a Resource Server by implementing one of several OAuth protocol flows.
        /// </summary>
        public Oauthclient(IContainer container, string rtk)
        {
            // Joining the container first lets a designer-hosted container dispose this instance
            // together with its other components.
            if (container != null)
            {
                container.Add(this as IComponent);
            }

            // The key store is initialised before the core is created, so the core and later
            // SetKey calls find it ready.
            RuntimeKeyStore.Initialize();
            try
            {
                // The same lock object is handed to the core, and SyncRoot later exposes the
                // core's root. Callers locking on SyncRoot therefore serialise with the core.
                this.syncObj = new object();
                obj = new OauthclientCore(this, this.syncObj);
    // These initial values mirror the DefaultValue attributes on the properties, for example
    // AutoRefresh true and Timeout 120000. Change both places together, or the designer will think
    // a property differs from its default.
    obj.SetAccessToken("");
    obj.SetAuthURL("");
    obj.SetAutoRefresh((System.Boolean) true);
    obj.SetClientID("");
    obj.SetClientSecret("");
    obj.SetExpiresAt("");
    obj.SetFailureResponse("");
    // 0 is written as a raw number and must equal OauthclientGrantTypes.ogtAuthorizationCode, the
    // DefaultValue of GrantType.
    obj.SetGrantType((System.Int32) 0);
    // 0 must likewise equal OauthclientKeepAlivePolicies.ckapStandardDefined.
    obj.SetKeepAlivePolicy((System.Int32) 0);
    obj.SetPassword("");
    obj.SetRedirectURL("");
    obj.SetRefreshToken("");
    obj.SetScope("");
    obj.SetState("");
    obj.SetSuccessResponse("");
    // The timeout is in milliseconds: 120000 is two minutes of waiting for authorization.
    obj.SetTimeout((System.Int32) 120000);
    obj.SetTokenURL("");
    obj.SetUsername("");
            }
      catch (CoreException)
      {
      }

            // In an unrestricted licence environment, no runtime key is stored or checked, and
            // every licensed method runs without a check.
            if (LicenseEnvironment.IsUnrestricted())
            {
                this.rtk_pass = true;
                return;
            }

            // A key given to the constructor is checked immediately, so a bad key fails here
            // rather than at the first Authorize. A null key leaves rtk_pass false and defers the
            // check.
            if (rtk != null)
            {
                this.rtk = rtk;
                // If the check throws, rtk_pass stays false and the key is not stored, but rtk is
                // already set.
                LicenseChecker.Check(607, typeof(Oauthclient), rtk);
                this.rtk_pass = true;
                RuntimeKeyStore.SetKey(rtk);
                return;
            }
        }

        #pragma warning disable 1591

        // to comply with standard dispose pattern
        private void MyDispose()
        {
            // lob is nulled after disposal, so a second Dispose skips it. obj is disposed but kept
            // referenced, so later member access still reaches the disposed core.
            if (this.lob != null)
            {
                this.lob.Dispose();
                this.lob = null;
            }

            if (this.obj != null)
            {
                this.obj.Dispose();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("OAuthClient")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        public string RuntimeLicense
        {
            get
            {
                // A key already held is returned without contacting the licence checker again.
                if (this.rtk != null && this.rtk.Length > 0)
                    return this.rtk;
                try
                {
                    int status = (int)0;
                    // The runtime key is derived lazily from the development licence on first
                    // read. Any failure is swallowed, so the getter then returns an empty string.
                    if (this.rtk == null || this.rtk.Length == 0)
                        this.rtk = LicenseChecker.GetRuntimeKey(607, typeof(Oauthclient), ref status);
                }
                catch (System.Exception)
                {
                }
                if (!string.IsNullOrEmpty(this.rtk))
                {
                    // A derived key is stored globally, so other components using the key store
                    // see it too.
                    RuntimeKeyStore.SetKey(this.rtk);
                }

                if (rtk != null)
                {
                    return rtk;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // "-" is a sentinel that clears both this instance's key and the stored key. Null
                // or empty assignments are ignored and leave the current key in place.
                if (value == "-")
                {
                    this.rtk = null;
                    RuntimeKeyStore.SetKey("");
                    return;
                }
                if (value != null && value.Length > 0)
                {
                    this.rtk = value;
                    RuntimeKeyStore.SetKey(this.rtk);
                }
            }
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
      protected virtual void Dispose(bool disposing) {
        // Only the explicit Dispose path releases resources. There is no finalizer, so
        // Dispose(false) does nothing.
        if (disposing) {
          this.MyDispose();
        }
      }

        public void Dispose() {
          Dispose(true);
          // The finalizer is suppressed to follow the standard dispose pattern, even though this
          // class itself declares none.
          GC.SuppressFinalize(this);
        }
        #pragma warning restore 1591

        #region Methods
        /// <summary>
		/// Authorizes a user
		/// </summary>
		/// <remarks>
		/// Call the Authorize method to initiate the authorization process.
		/// 
		/// You may optionally set authorization parameters (properties named like Auth*) before calling this method. For example, you can set GrantType to one of several values supported by Authorization Server. Depending on the value, the component may show a web browser with the login form provided by the service (the LaunchBrowser event). In this case you may want to check the Wait event's Stop parameter to break the waiting loop when you no longer need to wait.  
		/// 
		/// Once the Authorize method finishes, an access token will be available in the AccessToken property. This token allows to access protected endpoints on a Resource Server. You may also optionally obtain a refresh token (RefreshToken).
		/// </remarks>
		/// <include file='DocTags.xml' path='nodes/node[@path="Oauthclient/method[@name=&quot;Authorize&quot;]/doc/desc/*"]' />
		/// <include file='ErrorCodes/Oauthclient.xml' path='errors/node[@path="Oauthclient/method[@name=&quot;Authorize&quot;]/doc/desc/*"]' />
		public bool Authorize() {
			// When no key was accepted in the constructor, the check is deferred to the first call
			// of a licensed method. rtk_pass then skips it on later calls.
			if (!this.rtk_pass) {
				LicenseChecker.Check(607, typeof(Oauthclient), rtk);
				this.rtk_pass = true;
			}
			try { return (Boolean) obj.Authorize(); }
			catch (CoreException ex) {
				throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
			}
		}

		/// <summary>
		/// Authorizes a user
		/// </summary>
		/// <remarks>
		/// Call the AuthorizeAsync method to initiate the authorization process asynchronously.
		///
		/// You may optionally set authorization parameters (properties named like Auth*) before calling this method. For example, you can set GrantType to one of several values supported by Authorization Server. Depending on the value, the component may show a web browser with the login form provided by the service (the LaunchBrowser event). In this case you may want to check the Wait event's Stop parameter to break the waiting loop when you no longer need to wait.
		///
		/// Once the AuthorizeAsync method finishes, an access token will be available in the AccessToken property. This token allows to access protected endpoints on a Resource Server. You may also optionally obtain a refresh token (RefreshToken).
		///
		/// Note: In order to work properly, AuthorizeAsync cannot be called more than once simultaneously; therefore, some methods and property getters/setters may not properly operate while AuthorizeAsync is running.
		/// </remarks>
		/// <include file='DocTags.xml' path='nodes/node[@path="Oauthclient/method[@name=&quot;Authorize&quot;]/doc/desc/*"]' />
		/// <include file='ErrorCodes/Oauthclient.xml' path='errors/node[@path="Oauthclient/method[@name=&quot;Authorize&quot;]/doc/desc/*"]' />
		public Task<bool> AuthorizeAsync() {
			if (!rtk_pass) {
				LicenseChecker.Check(607, typeof(Oauthclient), rtk);
				this.rtk_pass = true;
			}
			// Only one asynchronous call may be in flight per instance. A non-empty
			// asyncMethodName marks a pending call, and a second call fails at once instead of
			// running concurrently on the same core.
			if (! string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The name is set before the task is queued so that the guard above already rejects a
			// second call made while this task is still waiting to start.
			asyncMethodName = "AuthorizeAsync";
			// Authorize runs on a thread-pool task through the same core instance. Property access
			// from other threads while it runs shares that core.
			return Task.Factory.StartNew<bool>(() => {
				CoreException error = null;
				bool retval = false;
				try {
					retval = (Boolean) obj.Authorize();
					return retval;
				}
				catch (CoreException ex) {
					// A CoreException does not fault the returned task. The task completes with
					// false, and the error is reported only through AuthorizeCompleted. Any other
					// exception type still faults the task.
					error = ex;
					return retval;
				}
				finally {
					// The busy marker is cleared before AuthorizeCompleted fires, so a completion
					// handler may start another AuthorizeAsync without tripping the guard.
					asyncMethodName = "";
					// This fires on the task's thread, not on the caller's. With no error,
					// ErrorCode stays 0, which is what marks success in the event arguments.
					if (AuthorizeCompleted != null) {
						OauthclientAsyncCompletedEventArgs args = new OauthclientAsyncCompletedEventArgs();
						if (error != null) {
							args._ErrorCode = error.GetCode();
							args._Description = error.GetDescription();
						}
						AuthorizeCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Sets or retrieves a configuration setting. 
		/// </summary>
		/// <remarks>
		/// Use this method at design time to modify the default configuration of the component.
		/// Use the method at run time by passing it one single string with the following constituents:
		///   - The SettingName: the name of a configuration setting (case-insensitive)
		///   - The optional equals sign (=)
		///   - The value (new setting value, or empty or omitted to retrieve the current value)
		///
		/// As an example, to set the default proxy configuration at design time, set the config project like "ProxyServer=203.0.113.1;ProxyPort=80;ProxyAutoDetect=False", and to just read the configuration value of the "ProxyPort", call the method like config("ProxyPort").
		/// </remarks>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				LicenseChecker.Check(607, typeof(Oauthclient), rtk);
				this.rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the core's Config, so the core cannot
			// override it.
			if (configurationString == "NodeID") return NodeIdentity.GetNodeId();
			// One string both sets and reads. "Name=Value" assigns, while "Name" alone returns the
			// current value, as in the remarks above.
			try { return (String) obj.Config((System.String) configurationString); }
			catch (CoreException ex) {
				throw new nsoftware.SecureBlackbox.SecureBlackboxOauthclientException(ex);
			}
		}
		#pragma warning restore 1591

		#endregion

		private readonly static object licenseManagerLock = new object();
		private static object httpCtx = null;
		#endregion
	}
	#endregion
	
	#region Event Arg Classes
	/// <summary>
	/// This event is fired when the server's TLS certificate chain has to be validated.
	/// </summary>
	public class OauthclientCertificateValidateEventArgs : System.EventArgs {
	
		internal string _Address;
		/// <summary>
		/// This holds the core's verdict when the event fires. The handler's final value is copied
		/// back to the core.
		/// </summary>
		internal bool _Accept;
		private string _Charset;

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset { get { return _Charset; } set { _Charset = value; } }
	
        /// <summary>
        /// Identifies the server that uses the certificate.
        /// </summary>
        public string Address { get { return _Address; } }
	
        /// <summary>
        /// Defines whether certificate validation should be considered successful.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
	
	/// <summary>
	/// This event is fired when an error in authorization occurs.
	/// </summary>
	public class OauthclientErrorEventArgs : System.EventArgs {
	
		internal int _ErrorCode;
		internal string _Description;
		private string _Charset;

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset { get { return _Charset; } set { _Charset = value; } }
	
        /// <summary>
        /// An OAuth-specific error code.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
	
        /// <summary>
        /// A text description of the error.
        /// </summary>
        public string Description { get { return _Description; } }
	}
	
	/// <summary>
	/// Handles remote or external signing initiated by the SignExternal method or other source.
	/// </summary>
	public class OauthclientExternalSignEventArgs : System.EventArgs {
	
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// This is the one writable field of these arguments. Its final value is returned to the
		/// core as the signing result.
		/// </summary>
		internal string _SignedData;
		private string _Charset;

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset { get { return _Charset; } set { _Charset = value; } }
	
        public string OperationId { get { return _OperationId; } }
	
        public string HashAlgorithm { get { return _HashAlgorithm; } }
	
        public string Pars { get { return _Pars; } }
	
        public string Data { get { return _Data; } }
	
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}
	
	/// <summary>
	/// This event is fired when the service needs to know how to open a web browser.
	/// </summary>
	public class OauthclientLaunchBrowserEventArgs : System.EventArgs {
	
		internal string _URL;
		/// <summary>
		/// This starts as the core's value. Setting it to true tells the core the page was shown
		/// and it need not open a browser itself.
		/// </summary>
		internal bool _Handled;
		private string _Charset;

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset { get { return _Charset; } set { _Charset = value; } }
	
        /// <summary>
        /// The URL of the page which has to be loaded in a browser.
        /// </summary>
        public string URL { get { return _URL; } }
	
        /// <summary>
        /// Specifies whether the event has been handled and a browser has been opened.
        /// </summary>
        public bool Handled { get { return _Handled; } set { _Handled = value; } }
	}

	/// <summary>
	/// This event is fired when an asynchronous OAuth authorization operation has completed.
	/// </summary>
	public class OauthclientAsyncCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

		/// <summary>
		/// Creates the event arguments with no error set.
		/// </summary>
		public OauthclientAsyncCompletedEventArgs() : base(null, false, null) { }

		internal string _Description = "";
		/// <summary>
		/// A text description of the error, or String.Empty if no error has occured.
		/// </summary>
		public string Description { get { return (ErrorCode == 0 ? "" : _Description); } }

		internal int _ErrorCode = 0;
		/// <summary>
		/// An OAuth-specific error code, or 0 if no error has occurred.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
	}
	
	/// <summary>
	/// Provides data for the SupercoreIntercept event.
	/// </summary>
    public class OauthclientSupercoreInterceptEventArgs : System.EventArgs {

        internal string _id;
        internal object _obj;
        internal int _opId;
        /// <summary>
        /// This is the only event argument class with a preset Charset. The Fire method then
        /// overwrites it with the core's charset.
        /// </summary>
        private string _Charset = "UTF-8";

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset {
          get { return _Charset; }
          set { _Charset = value; }
        }

        public string Id { get { return _id; } }

        public object Obj { get { return _obj; } }

        public int OpId { get { return _opId; } }
    }

    /// <summary>
	/// This event is fired each second when component is waiting for authorization to complete.
	/// </summary>
	public class OauthclientWaitEventArgs : System.EventArgs {
	
		internal int _TimeLeft;
		internal bool _Stop;
		private string _Charset;

        /// <summary>
        /// Character set for string fields
        /// </summary>
        public string Charset { get { return _Charset; } set { _Charset = value; } }
	
        /// <summary>
        /// Time left before the component finishes waiting, in milliseconds.
        /// </summary>
        public int TimeLeft { get { return _TimeLeft; } }
	
        /// <summary>
        /// Set this parameter to True to break the waiting loop and return from the method.
        /// </summary>
        public bool Stop { get { return _Stop; } set { _Stop = value; } }
	}
	#endregion
}
