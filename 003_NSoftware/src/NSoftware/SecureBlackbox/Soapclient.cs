using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox{
	#pragma warning disable 1591
	public class Soapclient : IDisposable, ISoapclientEventSink, IHttpTransacterEventSink, ICoreEventSink
	{
		private const int ProductId = 925;

		private static readonly object licenseManagerLock = new object();
		private SoapclientImpl obj;
		private object syncObj;
		
		private string rtk;
		private bool rtk_pass;

		private System.ComponentModel.License lob;

		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{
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

		public Soapclient() : this(null, null) { }

		public Soapclient(string rtk) : this(null, rtk) { }

		public Soapclient(IContainer container) : this(container, null) { }

		public Soapclient(IContainer container, string rtk)
		{
			if (container != null)
			{
				container.Add(this as IComponent);
			}
			
			Setup.Init();
			
			try
			{
				syncObj = new object();
				obj = new SoapclientImpl(this, syncObj);
				obj.SetAttachmentFile("");
				obj.SetEncoding("");
				obj.SetInputFile("");
				obj.SetKeepAlivePolicy(0);
				obj.SetMimeType("");
				obj.SetOperationName("");
				obj.SetOperationNamespaceURI("");
				obj.SetOutputAttachmentFile("");
				obj.SetOutputFile("");
				obj.SetSOAPAction("");
				obj.SetSOAPVersion(0);
				obj.SetUseDigestAuth(false);
				obj.SetUseNTLMAuth(false);
			}
			catch (InternalException)
			{
			}

#if !NOTRT
			// Trial / Runtime license scenario
			if (RuntimeInfo.IsTrialCodeBase())
			{
				this.rtk_pass = true;
				return;
			}
#endif
			if (rtk != null)
			{
				this.rtk = rtk;
				LicenseManager.SetLic(ProductId, typeof(Soapclient), rtk);
				this.rtk_pass = true;

				Setup.SetRuntimeLicenses(rtk);
				return;
			}
		}
		
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null)
			{
				obj.Dispose();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAPClient")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense
		{
			get 
			{
				if (this.rtk != null)
				{
					if (this.rtk.Length > 0)
					{
						return this.rtk;
					}
				}
				
				try
				{
					int rt = 0;
					this.rtk = LicenseManager.GetLic(ProductId, typeof(Soapclient), ref rt);
				}
				catch (System.Exception)
				{
				}

				if (String.IsNullOrEmpty(this.rtk) == false)
				{
					Setup.SetRuntimeLicenses(this.rtk);
				}
				
				if (this.rtk != null)
				{
					return this.rtk;
				}

				return "";
			}
			set
			{
				if (value == "-")
				{
					this.rtk = null;
					Setup.SetRuntimeLicenses("");
				}
				else if ((value != null) && (value.Length > 0))
				{
					this.rtk = value;
					Setup.SetRuntimeLicenses(this.rtk);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				MyDispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[Description("Marks the start of receiving an attachment.")]
		public event OnBeforeReceiveAttachmentHandler OnBeforeReceiveAttachment;

		[Description("Marks the start of sending an attachment.")]
		public event OnBeforeSendAttachmentHandler OnBeforeSendAttachment;

		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;

		[Description("Fired to report a received cookie.")]
		public event OnCookieHandler OnCookie;

		[Description("Marks the start of the incoming HTML document or file.")]
		public event OnDocumentBeginHandler OnDocumentBegin;

		[Description("Marks the successful receipt of the incoming HTML document or file.")]
		public event OnDocumentEndHandler OnDocumentEnd;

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

		public event OnSendMessageCompletedHandler SendMessageCompleted;

		public event OnSendMessageWithAttachmentsCompletedHandler SendMessageWithAttachmentsCompleted;

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot
		{
			get 
			{
				return obj.GetSyncRoot();
			}
			set { obj.SetSyncRoot(value); }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
		  if (OnSupercoreIntercept != null)
		  {
			SoapclientSupercoreInterceptEventArgs e = new SoapclientSupercoreInterceptEventArgs();
				e.Charset = obj.GetCharset();

			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;

			try
			{
			  OnSupercoreIntercept(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeReceiveAttachment()
		{
		  if (OnBeforeReceiveAttachment != null)
		  {
			SoapclientBeforeReceiveAttachmentEventArgs e = new SoapclientBeforeReceiveAttachmentEventArgs();
				e.Charset = obj.GetCharset();


			try
			{
			  OnBeforeReceiveAttachment(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the BeforeReceiveAttachment event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeSendAttachment(bool[] lastAttachment)
		{
		  if (OnBeforeSendAttachment != null)
		  {
			SoapclientBeforeSendAttachmentEventArgs e = new SoapclientBeforeSendAttachmentEventArgs();
				e.Charset = obj.GetCharset();

			e._LastAttachment = lastAttachment[0];

			try
			{
			  OnBeforeSendAttachment(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the BeforeSendAttachment event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}

			lastAttachment[0] = e._LastAttachment;
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(string address, bool[] accept)
		{
		  if (OnCertificateValidate != null)
		  {
			SoapclientCertificateValidateEventArgs e = new SoapclientCertificateValidateEventArgs();
				e.Charset = obj.GetCharset();

			e._Address = address;
			e._Accept = accept[0];

			try
			{
			  OnCertificateValidate(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}

			accept[0] = e._Accept;
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCookie(string cookieText)
		{
		  if (OnCookie != null)
		  {
			SoapclientCookieEventArgs e = new SoapclientCookieEventArgs();
				e.Charset = obj.GetCharset();

			e._CookieText = cookieText;

			try
			{
			  OnCookie(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentBegin()
		{
		  if (OnDocumentBegin != null)
		  {
			SoapclientDocumentBeginEventArgs e = new SoapclientDocumentBeginEventArgs();
				e.Charset = obj.GetCharset();


			try
			{
			  OnDocumentBegin(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentEnd()
		{
		  if (OnDocumentEnd != null)
		  {
			SoapclientDocumentEndEventArgs e = new SoapclientDocumentEndEventArgs();
				e.Charset = obj.GetCharset();


			try
			{
			  OnDocumentEnd(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
		  if (OnError != null)
		  {
			SoapclientErrorEventArgs e = new SoapclientErrorEventArgs();
				e.Charset = obj.GetCharset();

			e._ErrorCode = errorCode;
			e._Description = description;

			try
			{
			  OnError(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
		  if (OnExternalSign != null)
		  {
			SoapclientExternalSignEventArgs e = new SoapclientExternalSignEventArgs();
				e.Charset = obj.GetCharset();

			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];

			try
			{
			  OnExternalSign(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}

			signedData[0] = e._SignedData;
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared()
		{
		  if (OnHeadersPrepared != null)
		  {
			SoapclientHeadersPreparedEventArgs e = new SoapclientHeadersPreparedEventArgs();
				e.Charset = obj.GetCharset();


			try
			{
			  OnHeadersPrepared(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersReceived()
		{
		  if (OnHeadersReceived != null)
		  {
			SoapclientHeadersReceivedEventArgs e = new SoapclientHeadersReceivedEventArgs();
				e.Charset = obj.GetCharset();


			try
			{
			  OnHeadersReceived(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
		  if (OnNotification != null)
		  {
			SoapclientNotificationEventArgs e = new SoapclientNotificationEventArgs();
				e.Charset = obj.GetCharset();

			e._EventID = eventID;
			e._EventParam = eventParam;

			try
			{
			  OnNotification(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel)
		{
		  if (OnProgress != null)
		  {
			SoapclientProgressEventArgs e = new SoapclientProgressEventArgs();
				e.Charset = obj.GetCharset();

			e._Total = total;
			e._Current = current;
			e._Cancel = cancel[0];

			try
			{
			  OnProgress(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}

			cancel[0] = e._Cancel;
		  }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection)
		{
		  if (OnRedirection != null)
		  {
			SoapclientRedirectionEventArgs e = new SoapclientRedirectionEventArgs();
				e.Charset = obj.GetCharset();

			e._OldURL = oldURL;
			e._NewURL = newURL[0];
			e._AllowRedirection = allowRedirection[0];

			try
			{
			  OnRedirection(this, e);
			}
			catch (Exception ex)
			{
			  InternalException exc = new InternalException(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);

			  if (OnError != null)
			  {
				SoapclientErrorEventArgs ee = new SoapclientErrorEventArgs();
				ee._ErrorCode = exc.GetCode();
				ee._Description = exc.GetDescription();

				OnError(this, ee);
			  }

			  obj.ReportEventException(exc);
			}

			newURL[0] = e._NewURL;
			allowRedirection[0] = e._AllowRedirection;
		  }
		}
		
		[Browsable(false)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificates that must be rejected as trust anchors.")]
		public CertificateList BlockedCertificates
		{
			get 
			{
			  try
			  {
				CertificateListImpl val = obj.GetBlockedCertificates();

				return (val != null ? new CertificateList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetBlockedCertificates(value != null ? (CertificateListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The TLS client certificate chain.")]
		public CertificateList ClientChain
		{
			get 
			{
			  try
			  {
				CertificateListImpl val = obj.GetClientChain();

				return (val != null ? new CertificateList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetClientChain(value != null ? (CertificateListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Returns the details of the underlying network connection.")]
		public ConnectionInfo ConnectionInfo
		{
			get 
			{
			  try
			  {
				ConnectionInfoImpl val = obj.GetConnectionInfo();

				return (val != null ? new ConnectionInfo(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo()
		{
		  return false;
		}
		
		[ReadOnly(true)]
		[Category("SOAPClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto
		{
			get 
			{
			  try
			  {
				ExternalCryptoImpl val = obj.GetExternalCrypto();

				return (val != null ? new ExternalCrypto(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
		  return false;
		}
		
		[Category("SOAPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates
		{
			get 
			{
			  try
			  {
				CertificateListImpl val = obj.GetKnownCertificates();

				return (val != null ? new CertificateList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetKnownCertificates(value != null ? (CertificateListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs
		{
			get 
			{
			  try
			  {
				CRLListImpl val = obj.GetKnownCRLs();

				return (val != null ? new CRLList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetKnownCRLs(value != null ? (CRLListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs
		{
			get 
			{
			  try
			  {
				OCSPResponseListImpl val = obj.GetKnownOCSPs();

				return (val != null ? new OCSPResponseList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetKnownOCSPs(value != null ? (OCSPResponseListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The proxy server settings.")]
		[Category("SOAPClient")]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
			get 
			{
			  try
			  {
				ProxySettingsImpl val = obj.GetProxy();

				return (val != null ? new ProxySettings(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
		  return false;
		}
		
		[Description("Contains HTTP request headers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPClient")]
		public StringNameValuePairList RequestHeaders
		{
			get 
			{
			  try
			  {
				StringNameValuePairListImpl val = obj.GetRequestHeaders();

				return (val != null ? new StringNameValuePairList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		[Description("Provides access to common HTTP request properties.")]
		public HTTPRequestParameters RequestParameters
		{
			get 
			{
			  try
			  {
				HTTPRequestParametersImpl val = obj.GetRequestParameters();

				return (val != null ? new HTTPRequestParameters(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetRequestParameters(value != null ? value.Unwrap() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRequestParameters()
		{
		  return (RequestParameters != null);
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[Description("Contains the HTTP server's response headers.")]
		public StringNameValuePairList ResponseHeaders
		{
			get 
			{
			  try
			  {
				StringNameValuePairListImpl val = obj.GetResponseHeaders();

				return (val != null ? new StringNameValuePairList(val, true, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		[Description("Contains the HTTP server's response parameters.")]
		public HTTPResponseParameters ResponseParameters
		{
			get 
			{
			  try
			  {
				HTTPResponseParametersImpl val = obj.GetResponseParameters();

				return (val != null ? new HTTPResponseParameters(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponseParameters()
		{
		  return false;
		}
		
		[Browsable(false)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		public CertificateList ServerChain
		{
			get 
			{
			  try
			  {
				CertificateListImpl val = obj.GetServerChain();

				return (val != null ? new CertificateList(val, true, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings
		{
			get 
			{
			  try
			  {
				SocketSettingsImpl val = obj.GetSocketSettings();

				return (val != null ? new SocketSettings(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
		  return false;
		}
		
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SOAPClient")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings
		{
			get 
			{
			  try
			  {
				TLSSettingsImpl val = obj.GetTLSSettings();

				return (val != null ? new TLSSettings(val) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
		  return false;
		}
		
		[Category("SOAPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates
		{
			get 
			{
			  try
			  {
				CertificateListImpl val = obj.GetTrustedCertificates();

				return (val != null ? new CertificateList(val, false, 0) : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetTrustedCertificates(value != null ? (CertificateListImpl)value.GetUnderlyingObject() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Use this property to pass an attachment to component in the byte array form.")]
		public byte[] AttachmentBytes
		{
			get 
			{
			  try
			  {
				return obj.GetAttachmentBytes();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetAttachmentBytes(value != null ? (byte[])value.Clone() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[Description("Specifies the attachment file to be sent with the request.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("SOAPClient")]
		public string AttachmentFile
		{
			get 
			{
			  try
			  {
				return obj.GetAttachmentFile();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetAttachmentFile(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("A stream containing an attachment to be sent.")]
		public System.IO.Stream AttachmentStream
		{
			get 
			{
			  try
			  {
				return obj.GetAttachmentStream();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetAttachmentStream(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Specifies SOAP message encoding.")]
		public string Encoding
		{
			get 
			{
			  try
			  {
				return obj.GetEncoding();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetEncoding(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("Specifies the entity that caused the fault.")]
		[Browsable(false)]
		[Category("SOAPClient")]
		public string FaultActor
		{
			get 
			{
			  try
			  {
				return obj.GetFaultActor();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Browsable(false)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Specifies the error code.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string FaultCode
		{
			get 
			{
			  try
			  {
				return obj.GetFaultCode();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("Contains application-specific error information.")]
		[Browsable(false)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string FaultDetail
		{
			get 
			{
			  try
			  {
				return obj.GetFaultDetail();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("Specifies a human-readable description of the fault.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FaultString
		{
			get 
			{
			  try
			  {
				return obj.GetFaultString();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes
		{
			get 
			{
			  try
			  {
				return obj.GetInputBytes();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetInputBytes(value != null ? (byte[])value.Clone() : null);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[DefaultValue("")]
		[Browsable(true)]
		[Description("A path to the file containing the SOAP message to be sent.")]
		[Category("SOAPClient")]
		public string InputFile
		{
			get 
			{
			  try
			  {
				return obj.GetInputFile();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetInputFile(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("A stream containing the SOAP message to be sent.")]
		[DefaultValue(null)]
		[Category("SOAPClient")]
		public System.IO.Stream InputStream
		{
			get 
			{
			  try
			  {
				return obj.GetInputStream();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetInputStream(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[Description("Defines the keep-alive handling policy.")]
		[Browsable(true)]
		[Category("SOAPClient")]
		[DefaultValue(SoapclientKeepAlivePolicies.ckapStandardDefined)]
		public SoapclientKeepAlivePolicies KeepAlivePolicy
		{
			get 
			{
			  try
			  {
				return (SoapclientKeepAlivePolicies)obj.GetKeepAlivePolicy();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetKeepAlivePolicy((int)(value));
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Specifies the SOAP message MIME type.")]
		public string MimeType
		{
			get 
			{
			  try
			  {
				return obj.GetMimeType();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetMimeType(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("Specifies the SOAP operation name.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SOAPClient")]
		public string OperationName
		{
			get 
			{
			  try
			  {
				return obj.GetOperationName();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOperationName(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Specifies the SOAP message operation namespace URI.")]
		public string OperationNamespaceURI
		{
			get 
			{
			  try
			  {
				return obj.GetOperationNamespaceURI();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOperationNamespaceURI(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("Specifies the operation name of the response message.")]
		[DefaultValue("")]
		public string OperationResponseName
		{
			get 
			{
			  try
			  {
				return obj.GetOperationResponseName();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[ReadOnly(true)]
		[Category("SOAPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("Specifies the response SOAP message operation namespace URI.")]
		[Browsable(false)]
		public string OperationResponseNamespaceURI
		{
			get 
			{
			  try
			  {
				return obj.GetOperationResponseNamespaceURI();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Returns the text content of the response message.")]
		[Category("SOAPClient")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		public string OperationResponseTextContent
		{
			get 
			{
			  try
			  {
				return obj.GetOperationResponseTextContent();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[DefaultValue("")]
		[Category("SOAPClient")]
		[Description("Returns the XML content of the response SOAP message.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string OperationResponseXML
		{
			get 
			{
			  try
			  {
				return obj.GetOperationResponseXML();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to read the attachment received from the service.")]
		[Category("SOAPClient")]
		[ReadOnly(true)]
		public byte[] OutputAttachmentBytes
		{
			get 
			{
			  try
			  {
				return obj.GetOutputAttachmentBytes();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[DefaultValue("")]
		[Description("A path to a file where to save the attachment data.")]
		[Category("SOAPClient")]
		[Browsable(true)]
		public string OutputAttachmentFile
		{
			get 
			{
			  try
			  {
				return obj.GetOutputAttachmentFile();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOutputAttachmentFile(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("A stream to write the attachment data to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SOAPClient")]
		[DefaultValue(null)]
		public System.IO.Stream OutputAttachmentStream
		{
			get 
			{
			  try
			  {
				return obj.GetOutputAttachmentStream();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOutputAttachmentStream(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes
		{
			get 
			{
			  try
			  {
				return obj.GetOutputBytes();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Category("SOAPClient")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("A file where the response will be saved.")]
		public string OutputFile
		{
			get 
			{
			  try
			  {
				return obj.GetOutputFile();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOutputFile(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream to write the response to.")]
		[Category("SOAPClient")]
		public System.IO.Stream OutputStream
		{
			get 
			{
			  try
			  {
				return obj.GetOutputStream();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetOutputStream(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("Contains the Reason Phrase element of the server's response.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Category("SOAPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ReasonPhrase
		{
			get 
			{
			  try
			  {
				return obj.GetReasonPhrase();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[DefaultValue("")]
		[Description("Specifies the SOAP action.")]
		[Browsable(true)]
		[Category("SOAPClient")]
		public string SOAPAction
		{
			get 
			{
			  try
			  {
				return obj.GetSOAPAction();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetSOAPAction(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[ReadOnly(true)]
		[Description("The type of the response.")]
		[Category("SOAPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(SoapclientSOAPResponseTypes.srtUnknown)]
		public SoapclientSOAPResponseTypes SOAPResponseType
		{
			get 
			{
			  try
			  {
				return (SoapclientSOAPResponseTypes)obj.GetSOAPResponseType();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[DefaultValue(SoapclientSOAPVersions.spvAuto)]
		[Category("SOAPClient")]
		[Browsable(true)]
		[Description("Specifies SOAP version.")]
		public SoapclientSOAPVersions SOAPVersion
		{
			get 
			{
			  try
			  {
				return (SoapclientSOAPVersions)obj.GetSOAPVersion();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetSOAPVersion((int)(value));
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}

		[Browsable(false)]
		[Description("Contains the Status Code element of the server's response.")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SOAPClient")]
		[ReadOnly(true)]
		public int StatusCode
		{
			get 
			{
			  try
			  {
				return obj.GetStatusCode();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Description("Enables or disables the HTTP Digest authentication.")]
		[Category("SOAPClient")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool UseDigestAuth
		{
			get 
			{
			  try
			  {
				return obj.GetUseDigestAuth();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetUseDigestAuth(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		[Browsable(true)]
		[Description("Enables or disables NTLM authentication.")]
		[DefaultValue(false)]
		[Category("SOAPClient")]
		public bool UseNTLMAuth
		{
			get 
			{
			  try
			  {
				return obj.GetUseNTLMAuth();
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
			set
			{
			  try
			  {
				obj.SetUseNTLMAuth(value);
			  }
			  catch (InternalException ex)
			  {
				throw new SecureBlackboxSoapclientException(ex);
			  }
			}
		}
		
		public string Config(string configurationString)
		{
#if !NOTRT
			if (this.rtk_pass == false)
			{
				LicenseManager.SetLic(ProductId, typeof(Soapclient), this.rtk);
				this.rtk_pass = true;
			}
#endif
			if (configurationString == "NodeID")
			{
				return Core.LtkNodeId();
			}
			
			try
			{
				return obj.Config(configurationString);
			}
			catch (InternalException ex)
			{
				throw new SecureBlackboxSoapclientException(ex);
			}
		}  

		public void SendMessage(string url)
		{
#if !NOTRT
			if (this.rtk_pass == false)
			{
				LicenseManager.SetLic(ProductId, typeof(Soapclient), this.rtk);
				this.rtk_pass = true;
			}
#endif
			
			try
			{
				obj.SendMessage(url);
			}
			catch (InternalException ex)
			{
				throw new SecureBlackboxSoapclientException(ex);
			}
		}


		public System.Threading.Tasks.Task SendMessageAsync(string url)
		{
#if !NOTRT
			if (this.rtk_pass == false)
			{
				LicenseManager.SetLic(ProductId, typeof(Soapclient), this.rtk);
				this.rtk_pass = true;
			}
#endif
			String name;
			name = "SendMessageAsync";
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = name;
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				InternalException _ex = null;
				try
				{
					obj.SendMessage(url);
					return;
				}
				catch (InternalException ex)
				{
					// capture any exception and send to complete part
					_ex = ex;
					return;
				}
				finally
				{
					asyncMethodName = "";
					if (SendMessageCompleted != null)
					{
						SoapclientAsyncCompletedEventArgs e = new SoapclientAsyncCompletedEventArgs();
						if (_ex != null)
						{
							e._ErrorCode = _ex.GetCode();
							e._Description = _ex.GetDescription();
						}
						SendMessageCompleted(this, e);
					}
				}
			});
		}
		public void SendMessageWithAttachments(string url, string primaryMessageId)
		{
#if !NOTRT
			if (this.rtk_pass == false)
			{
				LicenseManager.SetLic(ProductId, typeof(Soapclient), this.rtk);
				this.rtk_pass = true;
			}
#endif
			
			try
			{
				obj.SendMessageWithAttachments(url, primaryMessageId);
			}
			catch (InternalException ex)
			{
				throw new SecureBlackboxSoapclientException(ex);
			}
		}


		public System.Threading.Tasks.Task SendMessageWithAttachmentsAsync(string url, string primaryMessageId)
		{
#if !NOTRT
			if (this.rtk_pass == false)
			{
				LicenseManager.SetLic(ProductId, typeof(Soapclient), this.rtk);
				this.rtk_pass = true;
			}
#endif
			String name;
			name = "SendMessageWithAttachmentsAsync";
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = name;
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				InternalException _ex = null;
				try
				{
					obj.SendMessageWithAttachments(url, primaryMessageId);
					return;
				}
				catch (InternalException ex)
				{
					// capture any exception and send to complete part
					_ex = ex;
					return;
				}
				finally
				{
					asyncMethodName = "";
					if (SendMessageWithAttachmentsCompleted != null)
					{
						SoapclientAsyncCompletedEventArgs e = new SoapclientAsyncCompletedEventArgs();
						if (_ex != null)
						{
							e._ErrorCode = _ex.GetCode();
							e._Description = _ex.GetDescription();
						}
						SendMessageWithAttachmentsCompleted(this, e);
					}
				}
			});
		}
		private string asyncMethodName = "";

		public delegate void OnBeforeReceiveAttachmentHandler(object sender, SoapclientBeforeReceiveAttachmentEventArgs e);

		public delegate void OnBeforeSendAttachmentHandler(object sender, SoapclientBeforeSendAttachmentEventArgs e);

		public delegate void OnCertificateValidateHandler(object sender, SoapclientCertificateValidateEventArgs e);

		public delegate void OnCookieHandler(object sender, SoapclientCookieEventArgs e);

		public delegate void OnDocumentBeginHandler(object sender, SoapclientDocumentBeginEventArgs e);

		public delegate void OnDocumentEndHandler(object sender, SoapclientDocumentEndEventArgs e);

		public delegate void OnErrorHandler(object sender, SoapclientErrorEventArgs e);

		public delegate void OnExternalSignHandler(object sender, SoapclientExternalSignEventArgs e);

		public delegate void OnHeadersPreparedHandler(object sender, SoapclientHeadersPreparedEventArgs e);

		public delegate void OnHeadersReceivedHandler(object sender, SoapclientHeadersReceivedEventArgs e);

		public delegate void OnNotificationHandler(object sender, SoapclientNotificationEventArgs e);

		public delegate void OnProgressHandler(object sender, SoapclientProgressEventArgs e);

		public delegate void OnRedirectionHandler(object sender, SoapclientRedirectionEventArgs e);

		public delegate void OnSupercoreInterceptHandler(object sender, SoapclientSupercoreInterceptEventArgs e);

		public delegate void OnSendMessageCompletedHandler(object sender, SoapclientAsyncCompletedEventArgs e);

		public delegate void OnSendMessageWithAttachmentsCompletedHandler(object sender, SoapclientAsyncCompletedEventArgs e);
	}

	#pragma warning restore 1591
}
