/*
 * Ocspmanager wraps an inner sbx200dh object (obj), and nearly every property and method simply
 * delegates to it. Getters wrap each returned inner object in a new public type (Certificate,
 * CertificateList and so on), and setters unwrap the value or pass null. An sbx200n from obj is
 * rethrown as a SecureBlackbox exception, and other exception types pass through unchanged. Each
 * public method first runs sbx200c.a(267, ...) once per instance, tracked by rtk_pass. The Fire*
 * methods raise the public events and route handler exceptions to OnError and then to obj.
 * RequestAsync and ValidateAsync share asyncMethodName, so only one async call can be pending at a
 * time.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Charset is the only settable member; FireSupercoreIntercept fills it from obj.ar() and sets
	/// the other fields before any handler runs.
	/// </summary>
	public class OcspmanagerSupercoreInterceptEventArgs : EventArgs {
		internal String _charset;
		internal int _opId;
		internal String _id;
		internal Object _obj;
		public int OpId {
			get {
				return _opId;
			}
		}
		public String Id {
			get {
				return _id;
			}
		}
		public Object Obj {
			get {
				return _obj;
			}
		}
		public String Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;
			}
		}
		public OcspmanagerSupercoreInterceptEventArgs() { }
	}

	/// <summary>
	/// Accept is in/out: FireCertificateValidate seeds it from the caller's accept[0] and copies
	/// the handler's final value back.
	/// </summary>
	public class OcspmanagerCertificateValidateEventArgs : EventArgs {
		/// <summary>
		/// Charset is an internal field here, not a property as in the intercept args, so handlers
		/// cannot read it.
		/// </summary>
		internal String Charset;
		internal String _Address;
		internal Boolean _Accept;
		public String Address {
			get {
				return _Address;
			}
		}
		public Boolean Accept {
			get {
				return _Accept;
			}
			set {
				_Accept = value;
			}
		}
		public OcspmanagerCertificateValidateEventArgs() { }
	}

	/// <summary>
	/// Filled either by FireError, or by the other Fire* methods when a handler throws; in that
	/// case the code and description come from the wrapping sbx200n and Charset stays null.
	/// </summary>
	public class OcspmanagerErrorEventArgs : EventArgs {
		internal String Charset;
		internal int _ErrorCode;
		internal String _Description;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public String Description {
			get {
				return _Description;
			}
		}
		public OcspmanagerErrorEventArgs() { }
	}

	public class OcspmanagerNotificationEventArgs : EventArgs {
		internal String Charset;
		internal String _EventID;
		internal String _EventParam;
		public String EventID {
			get {
				return _EventID;
			}
		}
		public String EventParam {
			get {
				return _EventParam;
			}
		}
		public OcspmanagerNotificationEventArgs() { }
	}

	/// <summary>
	/// Has no Charset; ErrorCode stays 0 and Description null unless the background call caught an
	/// sbx200n.
	/// </summary>
	public class OcspmanagerAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal String _Description;
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public String Description {
			get {
				return _Description;
			}
		}
		public OcspmanagerAsyncCompletedEventArgs() { }
	}

	
	public class Ocspmanager : IDisposable, sbx200dg, sbx200p {

		/// <summary>
		/// Created in the constructor with this instance and syncObj; if creation throws sbx200n,
		/// the constructor swallows it and obj stays null.
		/// </summary>
		private sbx200dh obj;
		/// <summary>
		/// Handed to obj at creation; SyncRoot reads its value back from obj.ft(), not from this
		/// field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key string from the constructor, the RuntimeLicense setter, or the getter's lookup; null
		/// until one of these sets it.
		/// </summary>
		private String rtk;
		/// <summary>
		/// Once true, public methods skip the sbx200c.a(267, ...) call; the constructor sets it
		/// early when sbx200r.d() is true or a key is passed, otherwise the first method call does.
		/// </summary>
		private bool rtk_pass;


		/// <summary>
		/// Always returns null, so GetHttpContext yields a non-null value only if httpCtx was
		/// assigned.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception while reading the context yields null instead of propagating.
		/// </summary>
		private static object GetHttpContext() {
			try {
				// check whether the static context has been set by the client code
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			}
			catch {
				// just in case
				return null;
			}
		}
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Disposed and cleared by MyDispose before obj.
		/// </summary>
		private License lob;


		/// <summary>
		/// All overloads funnel into the two-argument constructor, passing null for whatever they
		/// omit.
		/// </summary>
		public Ocspmanager() : this(null, null) { }
		public Ocspmanager(String rtk) : this(null, rtk) { }
		public Ocspmanager(IContainer container) : this(container, null) { }
		/// <summary>
		/// Order: register with the container, call sbx200f.a(), build syncObj and obj, then settle
		/// rtk_pass.
		/// </summary>
		public Ocspmanager(IContainer container, String rtk)
		{
			if (container != null)
			{
				container.Add((IComponent)this);
			}

			sbx200f.a();

			try {
				syncObj = new Object();
				obj = new sbx200dh(this, syncObj);
			}catch(sbx200n){}

			// When sbx200r.d() is true the method returns here, so an rtk argument is neither
			// stored nor passed on.
			if( sbx200r.d() )
			{
				this.rtk_pass = true;
				return;
			}

			// With a key, it is stored, checked right away through sbx200c.a(267, ...) and passed
			// to sbx200f.a; with no key, rtk_pass stays false and the first method call runs the
			// check with rtk null.
			if (rtk != null)
			{
				this.rtk = rtk;
				sbx200c.a(267, typeof(Ocspmanager), rtk);
				this.rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		/// <summary>
		/// obj is disposed but not set to null, unlike lob.
		/// </summary>
		void MyDispose()
		{
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// Empty while no async call is pending, otherwise the name of the running one; it is
		/// cleared in the task's finally block.
		/// </summary>
		private string asyncMethodName = "";


		/// <summary>
		/// The getter returns the cached rtk if it is non-empty, else looks it up via
		/// sbx200c.a(267, ...) and ignores any exception; a non-empty result is cached and
		/// forwarded to sbx200f.a, and "" is returned rather than null.
		/// </summary>
		[DefaultValue("")]
	[Category("OCSPManager")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	public String RuntimeLicense 
	{
		get {
			if (this.rtk != null && this.rtk.Length > 0) {
				return this.rtk;
			}
			try
			{
				// The lookup's out count is discarded.
				int found = 0;
				this.rtk = sbx200c.a(267, typeof(Ocspmanager), ref found);
			}
			catch (Exception)
			{

			}
			if (!string.IsNullOrEmpty(this.rtk))
			{
				sbx200f.a(this.rtk);
			}
			if (this.rtk != null)
			{
				return this.rtk;
			}
			return "";
		}
		set {
			// "-" clears the key and passes "" to sbx200f.a; null or "" leaves the current key
			// unchanged; any other value replaces it. rtk_pass is not touched.
			if (value == "-")
			{
				this.rtk = null;
				sbx200f.a("");
			}
			else
			{
				if (value != null && value.Length > 0)
				{
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}
	}
	
		/// <summary>
		/// Only does work when disposing is true; no finalizer is declared in this class, so the
		/// false path does nothing here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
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
		[Description("Fires when the server's TLS certificate has to be validated.")]
		public event OnCertificateValidateHandler OnCertificateValidate;
		/// <summary>
		/// Also raised by the other Fire* methods when their own handlers throw.
		/// </summary>
		[Description("Information about errors during OCSP (Online Certificate Status Protocol) response management.")]
		public event OnErrorHandler OnError;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;


		/// <summary>
		/// The getter and setter both go to obj, the setter through a cast to sbx200t, so the value
		/// lives in the inner object.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public Object SyncRoot 
	{
		get {
			return obj.ft();
		}
		set {
			((sbx200t)obj).h(value);
		}
	}
		/// <summary>
		/// Does nothing without subscribers. A handler exception is not rethrown: it is wrapped in
		/// an sbx200n with code -1, reported to OnError, then handed to obj via sbx200t.a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, Object sbbObj)
		{
			if (OnSupercoreIntercept != null) {
				OcspmanagerSupercoreInterceptEventArgs e = new OcspmanagerSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
					
				}catch(Exception iseEx){
					// Example: a handler throwing "boom" produces the description "An unhandled
					// error occurred in the SupercoreIntercept event handler: boom".
					sbx200n se = new sbx200n(iseEx, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + iseEx.Message);
					// OnError is called outside any try here, so an exception from it leaves the
					// method before se reaches obj.
					if (OnError != null) {
						OcspmanagerErrorEventArgs errEvent = new OcspmanagerErrorEventArgs();
						errEvent._ErrorCode = se.a();
						errEvent._Description = se.b();
						OnError(this, errEvent);
					}
					((sbx200t)obj).a(se);
				}
			}
		}

		/// <summary>
		/// accept must hold at least one element when a handler is attached; without handlers the
		/// array is never read or written.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateValidate(String address, Boolean[] accept)
		{
			if (OnCertificateValidate != null) {
				OcspmanagerCertificateValidateEventArgs e = new OcspmanagerCertificateValidateEventArgs();
				e.Charset = obj.ar();
				e._Address = address;
				e._Accept = accept[0];
				try {
					OnCertificateValidate(this, e);
				}catch(Exception iseEx){
					sbx200n se = new sbx200n(iseEx, -1, "An unhandled error occurred in the CertificateValidate event handler: " + iseEx.Message);
					if (OnError != null) {
						OcspmanagerErrorEventArgs errEvent = new OcspmanagerErrorEventArgs();
						errEvent._ErrorCode = se.a();
						errEvent._Description = se.b();
						OnError(this, errEvent);
					}
					((sbx200t)obj).a(se);
				}
				// Runs after the catch as well, so a value a handler set before throwing is still
				// returned to the caller.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// A failing OnError handler is not reported to OnError again, since that would rerun the
		/// same handler; its exception goes only to obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description)
		{
			if (OnError != null) {
				OcspmanagerErrorEventArgs e = new OcspmanagerErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
					
				}catch(Exception iseEx){
					sbx200n se = new sbx200n(iseEx, -1, "An unhandled error occurred in the Error event handler: " + iseEx.Message);
					((sbx200t)obj).a(se);
				}
			}
		}

		/// <summary>
		/// Same wrapping as FireSupercoreIntercept: a handler exception becomes an sbx200n with
		/// code -1, goes to OnError, then to obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam)
		{
			if (OnNotification != null) {
				OcspmanagerNotificationEventArgs e = new OcspmanagerNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
					
				}catch(Exception iseEx){
					sbx200n se = new sbx200n(iseEx, -1, "An unhandled error occurred in the Notification event handler: " + iseEx.Message);
					if (OnError != null) {
						OcspmanagerErrorEventArgs errEvent = new OcspmanagerErrorEventArgs();
						errEvent._ErrorCode = se.a();
						errEvent._Description = se.b();
						OnError(this, errEvent);
					}
					((sbx200t)obj).a(se);
				}
			}
		}

				/// <summary>
				/// Each read builds a new CertificateList over obj.dv(). Unlike the single-object
				/// properties, the list properties throw the base SecureBlackboxException, so
				/// catching that base type covers both kinds.
				/// </summary>
				[Description("The certificates that must be rejected as trust anchors.")]
	[Category("OCSPManager")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	public CertificateList BlockedCertificates 
	{
		get {
			try
			{
				sbx200u outObj = obj.dv(); 
				return (outObj != null) ? new CertificateList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				((sbx200bq)obj).c(value != null ? (sbx200u)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

			/// <summary>
			/// Each read returns a new Certificate wrapper, so two reads are not the same
			/// reference; null means obj holds none.
			/// </summary>
			[Category("OCSPManager")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("The Certificate Authority (CA) certificate of the responder.")]
	public Certificate CACertificate 
	{
		get {
			try
			{
				sbx200w outObj = obj.g(); 
				return (outObj != null) ? new Certificate(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
		set {
			try
			{
				obj.a(value != null ? value.Unwrap() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			/// <summary>
			/// The designer persists the value only when one is set; the check reads the property,
			/// so it can throw.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeCACertificate() {
				return (this.CACertificate != null);
			}
		

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The certificate a status for which needs to be checked.")]
	[Browsable(false)]
	[Category("OCSPManager")]
	public Certificate Certificate 
	{
		get {
			try
			{
				sbx200w outObj = obj.h(); 
				return (outObj != null) ? new Certificate(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
		set {
			try
			{
				obj.b(value != null ? value.Unwrap() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeCertificate() {
				return (this.Certificate != null);
			}
		

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Category("OCSPManager")]
	[Description("The TLS client certificate chain.")]
	public CertificateList ClientChain 
	{
		get {
			try
			{
				sbx200u outObj = obj.dy(); 
				return (outObj != null) ? new CertificateList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				obj.d(value != null ? (sbx200u)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		/// <summary>
		/// Read-only; its ShouldSerialize method returns false, so the designer never persists it.
		/// </summary>
		[Category("OCSPManager")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Returns the details of the underlying network connection.")]
	public ConnectionInfo ConnectionInfo 
	{
		get {
			try
			{
				sbx200br outObj = obj.d3(); 
				return (outObj != null) ? new ConnectionInfo(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeConnectionInfo() {
				return false;
			}
		

		[Category("OCSPManager")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("OCSP response entries.")]
	public CRLEntryInfoList Entries 
	{
		get {
			try
			{
				sbx200di outObj = obj.k(); 
				return (outObj != null) ? new CRLEntryInfoList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				// The static argument type picks the obj.a overload; here it is the sbx200di
				// version.
				obj.a(value != null ? (sbx200di)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		[Category("OCSPManager")]
	[Browsable(false)]
	[Description("Additional certificates for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList KnownCertificates 
	{
		get {
			try
			{
				sbx200u outObj = obj.du(); 
				return (outObj != null) ? new CertificateList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				((sbx200bq)obj).b(value != null ? (sbx200u)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		[Browsable(false)]
	[Category("OCSPManager")]
	[Description("Additional CRLs for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CRLList KnownCRLs 
	{
		get {
			try
			{
				sbx200ac outObj = obj.dw(); 
				return (outObj != null) ? new CRLList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				((sbx200bq)obj).a(value != null ? (sbx200ac)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		[Category("OCSPManager")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Description("Additional OCSP responses for chain validation.")]
	public OCSPResponseList KnownOCSPs 
	{
		get {
			try
			{
				sbx200ad outObj = obj.dx(); 
				return (outObj != null) ? new OCSPResponseList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				((sbx200bq)obj).a(value != null ? (sbx200ad)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		/// <summary>
		/// Like CACertificate, each read wraps obj.j() in a new OCSPResponse, and errors surface as
		/// SecureBlackboxOcspmanagerException.
		/// </summary>
		[Browsable(false)]
	[Description("Contains information about the OCSP response.")]
	[Category("OCSPManager")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public OCSPResponse OCSPResponse 
	{
		get {
			try
			{
				sbx200dj outObj = obj.j(); 
				return (outObj != null) ? new OCSPResponse(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
		set {
			try
			{
				obj.a(value != null ? value.Unwrap() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeOCSPResponse() {
				return (this.OCSPResponse != null);
			}
		

		/// <summary>
		/// No setter; settings are reached through the returned ProxySettings object.
		/// </summary>
		[ReadOnly(true)]
	[Browsable(true)]
	[Description("The proxy server settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("OCSPManager")]
	public ProxySettings Proxy 
	{
		get {
			try
			{
				sbx200ae outObj = obj.d0(); 
				return (outObj != null) ? new ProxySettings(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeProxy() {
				return false;
			}
		

		/// <summary>
		/// Read-only; unlike the other list properties it passes true as the second CertificateList
		/// argument and has Visible serialization.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("OCSPManager")]
	[Browsable(false)]
	[Description("The TLS server's certificate chain.")]
	public CertificateList ServerChain 
	{
		get {
			try
			{
				sbx200u outObj = obj.dz(); 
				return (outObj != null) ? new CertificateList(outObj, true, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Manages network connection settings.")]
	[Category("OCSPManager")]
	[Browsable(true)]
	[ReadOnly(true)]
	public SocketSettings SocketSettings 
	{
		get {
			try
			{
				sbx200af outObj = obj.d1(); 
				return (outObj != null) ? new SocketSettings(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeSocketSettings() {
				return false;
			}
		

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("OCSPManager")]
	[Description("Manages TLS layer settings.")]
	[ReadOnly(true)]
	[Browsable(true)]
	public TLSSettings TLSSettings 
	{
		get {
			try
			{
				sbx200ag outObj = obj.d2(); 
				return (outObj != null) ? new TLSSettings(outObj) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxOcspmanagerException(e);
			}
			
		}
	}

		
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeTLSSettings() {
				return false;
			}
		
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A list of trusted certificates for chain validation.")]
	[Category("OCSPManager")]
	[Browsable(false)]
	public CertificateList TrustedCertificates 
	{
		get {
			try
			{
				sbx200u outObj = obj.dt(); 
				return (outObj != null) ? new CertificateList(outObj, false, 0) : null; 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
		set {
			try
			{
				((sbx200bq)obj).a(value != null ? (sbx200u)value.GetUnderlyingObject() : null); 
			}
			catch(sbx200n e)
			{
				throw new SecureBlackboxException(e);
			}
			
		}
	}

		public delegate void OnSupercoreInterceptHandler (Object sender, OcspmanagerSupercoreInterceptEventArgs e);

		public delegate void OnCertificateValidateHandler (Object sender, OcspmanagerCertificateValidateEventArgs e);

		public delegate void OnErrorHandler (Object sender, OcspmanagerErrorEventArgs e);

		public delegate void OnNotificationHandler (Object sender, OcspmanagerNotificationEventArgs e);
		/// <summary>
		/// Runs the one-time sbx200c.a(267, ...) check first; if that check throws, rtk_pass stays
		/// false and the next call retries. Every method below starts the same way.
		/// </summary>
		public String Config(String configurationString)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" is answered by sbx200d.a() without
			// touching obj; any other string goes to obj.ce.
			if (configurationString == "NodeID")
			{
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		public int GetCertEntryIndex(byte[] serialNumber)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				// obj.b is overloaded; the argument's type (byte[] here, Stream in LoadFromStream,
				// String in SaveToFile) selects the call.
				return obj.b(serialNumber);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		public void LoadFromBytes(byte[] respBytes)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.c(respBytes);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		public void LoadFromStream(Stream stream)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.b(stream);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		/// <summary>
		/// Blocking form; RequestAsync runs the same obj.m() on a task.
		/// </summary>
		public bool Request()
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.m();
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		/// <summary>
		/// The check and the pending-call guard run on the caller's thread before the task starts;
		/// a pending RequestAsync or ValidateAsync makes this throw InvalidOperationException.
		/// </summary>
		public Task <bool> RequestAsync()
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RequestAsync";
			return Task.Factory.StartNew(() => {
				// An sbx200n is captured rather than thrown, so the task still completes normally
				// with false; the error is visible only through RequestCompleted's arguments.
				sbx200n asyncEx = null;
				bool returnValue = false;
				try {
					returnValue = obj.m();
				}catch (sbx200n e) {
					asyncEx = e;
				}finally{
					// Cleared before RequestCompleted fires, so a handler can start another async
					// call.
					asyncMethodName = "";
					if (RequestCompleted != null) {
						OcspmanagerAsyncCompletedEventArgs e = new OcspmanagerAsyncCompletedEventArgs();
						if (asyncEx != null) {
							e._ErrorCode = asyncEx.a();
							e._Description = asyncEx.b();

						}
						// Runs on the task's thread, not the caller's.
						RequestCompleted(this, e);
				}
				}
				return returnValue;
			});
		}

		public byte[] SaveToBytes()
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.o();
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		public void SaveToFile(String filename)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.b(filename);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		public void SaveToStream(Stream stream)
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.c(stream);
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		/// <summary>
		/// Returns obj.n() unchanged.
		/// </summary>
		public Int32 Validate()
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.n();
			}catch(sbx200n e){
				throw new SecureBlackboxOcspmanagerException(e);
			}
		}

		/// <summary>
		/// Mirrors RequestAsync: same shared guard, and it returns 0 with error details in
		/// ValidateCompleted when obj.n() throws sbx200n.
		/// </summary>
		public Task <int> ValidateAsync()
		{
			if (!this.rtk_pass)
			{
				sbx200c.a(267, typeof(Ocspmanager), this.rtk);
				this.rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ValidateAsync";
			return Task.Factory.StartNew(() => {
				sbx200n asyncEx = null;
				int returnValue = 0;
				try {
					returnValue = obj.n();
				}catch (sbx200n e) {
					asyncEx = e;
				}finally{
					asyncMethodName = "";
					if (ValidateCompleted != null) {
						OcspmanagerAsyncCompletedEventArgs e = new OcspmanagerAsyncCompletedEventArgs();
						if (asyncEx != null) {
							e._ErrorCode = asyncEx.a();
							e._Description = asyncEx.b();

						}
						ValidateCompleted(this, e);
				}
				}
				return returnValue;
			});
		}
		public delegate void OnRequestCompletedHandler (Object sender, OcspmanagerAsyncCompletedEventArgs e);

		public delegate void OnValidateCompletedHandler (Object sender, OcspmanagerAsyncCompletedEventArgs e);

		/// <summary>
		/// Raised from RequestAsync's task after each run, successful or not, once asyncMethodName
		/// has been cleared.
		/// </summary>
		public event OnRequestCompletedHandler RequestCompleted;

		public event OnValidateCompletedHandler ValidateCompleted;

	}

	
}
