/*
 * Presents one inner sbx200e9 object, held in obj, as a SAML reader component. Message text,
 * bytes, a file path or a stream goes to obj through the Open methods. The many properties read
 * message fields, pinned-assertion details and validation outcomes back from that same object,
 * wrapping inner objects in public types and turning sbx200n into
 * SecureBlackboxSamlreaderException or SecureBlackboxException. Certificate, CRL and OCSP lists
 * and several settings are writable and go straight to obj. A key step runs in the constructor
 * when a key is given or sbx200r.d() holds, otherwise on a public method call until rtk_pass is
 * set. The Fire methods raise the five events with the argument classes at the end, catch an
 * exception from the handler being raised, report it to OnError (except in FireError) and pass it
 * to obj.a.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;

namespace nsoftware.SecureBlackbox
{
	public class Samlreader : IDisposable, sbx200e8, sbx200p
	{
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Nothing in this class assigns it after its null initializer, so GetHttpContext falls
		/// through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		private static object GetHttpContextBase()
		{
			/*Exists only in full framework*/
			return null;
		}

		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase(). Both yield null here, so the
		/// result is null, and the catch maps any exception to null as well, so callers never see
		/// one.
		/// </summary>
		private static object GetHttpContext()
		{
			// try catch its always possible that the HttpContext object is not found
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}

			// if the object is not found send null
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The three shorter constructors all delegate to the two-argument one and pass null for
		/// whatever was omitted. With rtk null, the key step waits for the first public method call
		/// unless sbx200r.d() holds.
		/// </summary>
		public Samlreader() : this(null, null) {}

		public Samlreader(string rtk) : this(null, rtk) {}

		public Samlreader(IContainer container) : this(container, null) {}

		public Samlreader(IContainer container, string rtk)
		{
			// Registers this instance with the supplied container before any inner state exists.
			// With a null container the step is skipped.
			if (container != null)
				container.Add(this as IComponent);
			// Runs before obj exists and before any key is known. The one-argument overload
			// sbx200f.a(string) is the one that later receives a key.
			sbx200f.a();
			try
			{
				// syncObj is created fresh for each instance and passed into the inner object
				// together with this. SyncRoot reads and writes through obj, not through this
				// field.
				syncObj = new Object();
				obj = new sbx200e9(this, syncObj);

				// These four calls are the same obj overloads that the
				// IgnoreChainValidationErrors, OfflineMode, Profile and ValidationMoment setters
				// use (b(bool), a(bool), ad(string), a(string)), here made with fixed values.
				obj.b(false);
				obj.a(false);
				obj.ad("");
				obj.a("");
			}
			catch (sbx200n) { }

			// An sbx200n thrown during setup is swallowed by the catch above, so construction
			// still reaches this point. When sbx200r.d() is true, rtk_pass is set and the rtk
			// argument is ignored: it is neither stored nor forwarded.
			if (sbx200r.d())
            {
				rtk_pass = true;
				return;
            }

			// With a non-null key: store it so RuntimeLicense returns it, run the same
			// sbx200c.a(787, ...) step that methods otherwise run lazily, mark it done, then
			// forward the key to sbx200f.a. With a null key, rtk_pass stays false and the step
			// waits for the first method call.
			if (rtk != null)
			{
				this.rtk = rtk;
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			
				return;
			}
        }

		/// <summary>
		/// Created in the constructor and never reassigned afterwards. Every property, public
		/// method and Fire method dereferences it.
		/// </summary>
		private sbx200e9 obj;
		private Object syncObj;
		/// <summary>
		/// Holds the key from the constructor or RuntimeLicense, or the one RuntimeLicense looked
		/// up. It stays null until one of these happens, and RuntimeLicense reports null as "".
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once the key step has run, either in the constructor or in the first public method
		/// call. Nothing here resets it, so a key assigned through RuntimeLicense after that point
		/// is not passed to sbx200c.a again.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// MyDispose disposes this when it is non-null and clears it.
		/// </summary>
		private System.ComponentModel.License lob = null;

        /// <summary>
        /// Releases lob first and sets it to null, so a repeated Dispose skips it, then disposes
        /// obj.
        /// </summary>
        private void MyDispose()
        {
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
				obj.Dispose();
        }

        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [
        Category("SAMLReader"),
        Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Runtime license key (derived automatically from the development license)."),
        DefaultValue("")
        ]
        public string RuntimeLicense {
			// Returns a non-empty cached key at once. Otherwise it asks sbx200c.a(787,
			// typeof(Samlreader), ref lve) for one, ignoring any exception. A non-empty result is
			// cached in rtk and forwarded to sbx200f.a, and null becomes "" for the caller. For
			// example, with rtk null and a lookup returning null, the result is "" and the lookup
			// is repeated on the next read.
			get {
				if (rtk != null && rtk.Length > 0)
				{
					return rtk;
				}
				try
				{
					int lve = 0;
					rtk = sbx200c.a(787, typeof(Samlreader), ref lve);
				}
				catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk))
				{
					// update the rtk in SBR
					sbx200f.a(rtk);
				}
				if (rtk != null)
					return rtk;
				return "";
			}
			// "-" clears the cached key and forwards "" to sbx200f.a. Null or empty values are
			// ignored and leave the old key in place. Any other value replaces rtk and is
			// forwarded. rtk_pass is not touched.
			set {
				if (value == "-")
				{
					rtk = null;
					sbx200f.a("");
					return;
				}
				if (value != null && value.Length > 0)
				{
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}

		/// <summary>
		/// Only the disposing path releases anything; with false nothing is done.
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                MyDispose();
        }

        /// <summary>
        /// Public entry of the dispose pattern. It releases through Dispose(true), then tells the
        /// GC not to run a finalizer for this object, which only has an effect if a derived class
        /// declares one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// Each event has its own delegate type taking the matching Samlreader*EventArgs. In this
		/// class, handlers are invoked from the Fire methods below.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler (object sender, SamlreaderSupercoreInterceptEventArgs e);

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnErrorHandler (object sender, SamlreaderErrorEventArgs e);

		/// <summary>
		/// Fires to report an error condition.
		/// </summary>
		[Description("Fires to report an error condition.")]
		public event OnErrorHandler OnError;

		public delegate void OnNotificationHandler (object sender, SamlreaderNotificationEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnSignatureFoundHandler (object sender, SamlreaderSignatureFoundEventArgs e);

		/// <summary>
		/// Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;

		public delegate void OnSignatureValidatedHandler (object sender, SamlreaderSignatureValidatedEventArgs e);

		/// <summary>
		/// Reports the signature validation result.
		/// </summary>
		[Description("Reports the signature validation result.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Both accessors go straight to obj without the sbx200n translation the other
			// properties use, so inner exceptions surface here as sbx200n.
			get
			{
				return obj.ft();
			}
			set 
			{
				obj.h(value);
			}
		}

		/// <summary>
		/// Does nothing when no handler is attached, so the args object is built only when someone
		/// listens. If the handler throws, the exception is wrapped in an sbx200n with code -1 and
		/// a message ending in the handler's own message, for example "...SupercoreIntercept event
		/// handler: boom". That sbx200n is shown to OnError, if attached, and then passed to obj.a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept (int opId, string id, Object sbbObj)
		{
			if (OnSupercoreIntercept != null)
			{
				SamlreaderSupercoreInterceptEventArgs e = new SamlreaderSupercoreInterceptEventArgs();
				// Charset is internal and has no public accessor, so handlers cannot read it.
				// Every Fire method fills it from obj.ar() when the event is raised.
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception exception)
				{
					sbx200n e_internal = new sbx200n(exception, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exception.Message);
					if (OnError != null)
					{
						SamlreaderErrorEventArgs ee_internal = new SamlreaderErrorEventArgs();
						ee_internal._ErrorCode = e_internal.a();
						ee_internal._Description = e_internal.b();
						OnError(this, ee_internal);
					}
					// Reached whether or not OnError is attached, and always after OnError has
					// returned.
					obj.a(e_internal);
				}
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a throwing Error handler is not reported back to OnError,
		/// so it cannot re-enter itself. The wrapped sbx200n goes only to obj.a.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError (int errorCode, string description)
		{
			if (OnError != null)
			{
				SamlreaderErrorEventArgs e = new SamlreaderErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception exception)
				{
					sbx200n e_internal = new sbx200n(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
					obj.a(e_internal);
				}
			}
		}

		/// <summary>
		/// Same shape as FireSupercoreIntercept. eventID and eventParam are copied unchanged into
		/// the args, and a handler failure is reported through OnError and obj.a rather than thrown
		/// to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification (string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				SamlreaderNotificationEventArgs e = new SamlreaderNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception exception)
				{
					sbx200n e_internal = new sbx200n(exception, -1, "An unhandled error occurred in the Notification event handler: " + exception.Message);
					if (OnError != null)
					{
						SamlreaderErrorEventArgs ee_internal = new SamlreaderErrorEventArgs();
						ee_internal._ErrorCode = e_internal.a();
						ee_internal._Description = e_internal.b();
						OnError(this, ee_internal);
					}
					obj.a(e_internal);
				}
			}
		}

		/// <summary>
		/// validateSignature and validateChain act as in/out parameters: element 0 is read into the
		/// args and written back after the handler. This lets a handler change both choices for the
		/// caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound (string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (OnSignatureFound != null)
			{
				SamlreaderSignatureFoundEventArgs e = new SamlreaderSignatureFoundEventArgs();
				e.Charset = obj.ar();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				// Only element 0 of each array is used. An empty array throws
				// IndexOutOfRangeException here, before the handler runs and outside the try.
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					OnSignatureFound(this, e);
				} catch (Exception exception)
				{
					sbx200n e_internal = new sbx200n(exception, -1, "An unhandled error occurred in the SignatureFound event handler: " + exception.Message);
					if (OnError != null)
					{
						SamlreaderErrorEventArgs ee_internal = new SamlreaderErrorEventArgs();
						ee_internal._ErrorCode = e_internal.a();
						ee_internal._Description = e_internal.b();
						OnError(this, ee_internal);
					}
					obj.a(e_internal);
				}
				// The copy-back sits after the try/catch, so a value the handler set before
				// throwing still reaches the caller. Example: the caller passes {true} and
				// {false}, the handler sets ValidateChain to true, and afterwards validateChain[0]
				// is true. With no handler attached the block is skipped and the arrays keep their
				// values.
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>
		/// validationResult is passed through as a plain int. The args expose it unconverted,
		/// whereas the SignatureValidationResult property casts obj.a6() to
		/// SamlreaderSignatureValidationResults.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated (string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
		{
			if (OnSignatureValidated != null)
			{
				SamlreaderSignatureValidatedEventArgs e = new SamlreaderSignatureValidatedEventArgs();
				e.Charset = obj.ar();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				try {
					OnSignatureValidated(this, e);
				} catch (Exception exception)
				{
					sbx200n e_internal = new sbx200n(exception, -1, "An unhandled error occurred in the SignatureValidated event handler: " + exception.Message);
					if (OnError != null)
					{
						SamlreaderErrorEventArgs ee_internal = new SamlreaderErrorEventArgs();
						ee_internal._ErrorCode = e_internal.a();
						ee_internal._Description = e_internal.b();
						OnError(this, ee_internal);
					}
					obj.a(e_internal);
				}
			}
		}

		/// <summary>
		/// Provides access to SAML artifact object.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Provides access to SAML artifact object.")
		]
		public SAMLArtifact Artifact {
			// This pattern is shared by the object-valued getters. Fetch the inner object from
			// obj, return null when it is null, otherwise wrap it in a new public object on every
			// read. Two reads therefore give two distinct wrapper instances, and sbx200n becomes
			// SecureBlackboxSamlreaderException.
			get {
				try {
					sbx200fb ret_val = obj.aj();
					return (ret_val == null) ? null : new SAMLArtifact(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		/// <summary>
		/// This is a designer hook found by name under the ShouldSerialize convention. Returning
		/// false keeps this read-only property out of generated designer code, and the other
		/// ShouldSerialize methods returning false act the same way.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeArtifact()
		{ return false; }


		/// <summary>
		/// Provides access to parameters of AssertionIDRequest element of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Provides access to parameters of AssertionIDRequest element of the message.")
		]
		public SAMLAssertionIDRequest AssertionIDRequest {
			get {
				try {
					sbx200fc ret_val = obj.u();
					return (ret_val == null) ? null : new SAMLAssertionIDRequest(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAssertionIDRequest()
		{ return false; }


		/// <summary>
		/// Use this property to access the attribute query element of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Use this property to access the attribute query element of the message.")
		]
		public SAMLAttributeList AttrQueryAttributes {
			// List getters over message content differ from the object getters in two ways. The
			// wrapper is built with (ret_val, true, 0), and sbx200n becomes the general
			// SecureBlackboxException. They have neither a setter nor a ShouldSerialize method.
			get {
				try {
					sbx200fd ret_val = obj.x();
					return (ret_val == null) ? null : new SAMLAttributeList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Use this property to access the AuthnQuery element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the AuthnQuery element of the SAML message.")
		]
		public SAMLAuthnQuery AuthnQuery {
			get {
				try {
					// obj.ad() with no argument is a different overload from the obj.ad(string)
					// that the constructor and the Profile setter call.
					sbx200fe ret_val = obj.ad();
					return (ret_val == null) ? null : new SAMLAuthnQuery(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthnQuery()
		{ return false; }


		/// <summary>
		/// Use this property to access the AuthnRequest element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the AuthnRequest element of the SAML message.")
		]
		public SAMLAuthnRequest AuthnRequest {
			get {
				try {
					sbx200ff ret_val = obj.am();
					return (ret_val == null) ? null : new SAMLAuthnRequest(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthnRequest()
		{ return false; }


		/// <summary>
		/// Provides access to the AuthnRequest condition collection.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Provides access to the AuthnRequest condition collection.")
		]
		public SAMLAssertionConditionList AuthnRequestConditions {
			get {
				try {
					// Same list pattern as AttrQueryAttributes. The sbx200fg element type is also
					// what PinnedAssertionConditions reads, through obj.t() instead of obj.z().
					sbx200fg ret_val = obj.z();
					return (ret_val == null) ? null : new SAMLAssertionConditionList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Provides access to the AuthnRequest scoping IDP list.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Provides access to the AuthnRequest scoping IDP list.")
		]
		public SAMLIDPEntryList AuthnRequestScopingIDPList {
			get {
				try {
					sbx200fh ret_val = obj.aw();
					return (ret_val == null) ? null : new SAMLIDPEntryList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Check this property to access the AuthzDecisionQuery element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Check this property to access the AuthzDecisionQuery element of the SAML message.")
		]
		public SAMLAuthzDecisionQuery AuthzDecisionQuery {
			get {
				try {
					sbx200fi ret_val = obj.ai();
					return (ret_val == null) ? null : new SAMLAuthzDecisionQuery(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthzDecisionQuery()
		{ return false; }


		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("The certificates that must be rejected as trust anchors.")
		]
		public CertificateList BlockedCertificates {
			// The certificate, CRL and OCSP lists pass false as the second wrapper argument, while
			// the message lists pass true. They are also the only list properties with setters and
			// with Content serialization.
			get {
				try {
					sbx200u ret_val = obj.bg();
					return (ret_val == null) ? null : new CertificateList(ret_val, false, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
			// A null value passes null to obj. Otherwise the wrapper's underlying object is cast
			// to sbx200u, and a mismatched type throws InvalidCastException unwrapped, since only
			// sbx200n is caught. BlockedCertificates, KnownCertificates and TrustedCertificates go
			// to the obj.c, obj.b and obj.a overloads taking sbx200u, so the three lists are kept
			// apart by method name, not by argument type.
			set {
				try {
					obj.c((value != null) ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Specifies a decryption certificate.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Specifies a decryption certificate.")
		]
		public Certificate DecryptionCertificate {
			get {
				try {
					sbx200w ret_val = obj.at();
					return (ret_val == null) ? null : new Certificate(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}

			// Unwrap() hands obj the certificate's inner object, and null passes null. This is
			// obj.b with a certificate argument, a different overload from the obj.b(bool) behind
			// IgnoreChainValidationErrors.
			set {
				try {
					obj.b((value != null) ? value.Unwrap() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		/// <summary>
		/// Serialized only when a certificate is set. The check goes through the getter, so it
		/// builds a throwaway Certificate wrapper and can throw SecureBlackboxSamlreaderException
		/// if obj.at() fails.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDecryptionCertificate()
		{ return DecryptionCertificate != null; }


		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Additional certificates for chain validation.")
		]
		public CertificateList KnownCertificates {
			get {
				try {
					sbx200u ret_val = obj.be();
					return (ret_val == null) ? null : new CertificateList(ret_val, false, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
			set {
				try {
					obj.b((value != null) ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Additional CRLs for chain validation.")
		]
		public CRLList KnownCRLs {
			get {
				try {
					sbx200ac ret_val = obj.bo();
					return (ret_val == null) ? null : new CRLList(ret_val, false, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
			set {
				try {
					// The overload is chosen by the sbx200ac cast. KnownOCSPs uses the sbx200ad
					// overload of the same obj.a name.
					obj.a((value != null) ? (sbx200ac)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Additional OCSP responses for chain validation.")
		]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					sbx200ad ret_val = obj.bp();
					return (ret_val == null) ? null : new OCSPResponseList(ret_val, false, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
			set {
				try {
					obj.a((value != null) ? (sbx200ad)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Use this property to access the LogoutRequest element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the LogoutRequest element of the SAML message.")
		]
		public SAMLLogoutRequest LogoutRequest {
			get {
				try {
					sbx200fj ret_val = obj.aa();
					return (ret_val == null) ? null : new SAMLLogoutRequest(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeLogoutRequest()
		{ return false; }


		/// <summary>
		/// Use this property to access the ManageNameIDRequest element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the ManageNameIDRequest element of the SAML message.")
		]
		public SAMLManageNameIDRequest ManageNameIDRequest {
			get {
				try {
					sbx200fk ret_val = obj.o();
					return (ret_val == null) ? null : new SAMLManageNameIDRequest(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeManageNameIDRequest()
		{ return false; }


		/// <summary>
		/// Use this property to access the NameIDMappingRequest element of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the NameIDMappingRequest element of the SAML message.")
		]
		public SAMLNameIDMappingRequest NameIDMappingRequest {
			get {
				try {
					sbx200fl ret_val = obj.ag();
					return (ret_val == null) ? null : new SAMLNameIDMappingRequest(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeNameIDMappingRequest()
		{ return false; }


		/// <summary>
		/// Contains a list of attributes included in the pinned assertion.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Contains a list of attributes included in the pinned assertion.")
		]
		public SAMLAttributeList PinnedAssertionAttributes {
			get {
				try {
					// Same element type, sbx200fd, as AttrQueryAttributes, read here through
					// obj.au() instead of obj.x().
					sbx200fd ret_val = obj.au();
					return (ret_val == null) ? null : new SAMLAttributeList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Contains a list of conditions included in the pinned assertion.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Contains a list of conditions included in the pinned assertion.")
		]
		public SAMLAssertionConditionList PinnedAssertionConditions {
			get {
				try {
					sbx200fg ret_val = obj.t();
					return (ret_val == null) ? null : new SAMLAssertionConditionList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Contains information about the pinned assertion.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Contains information about the pinned assertion.")
		]
		public SAMLAssertionInfo PinnedAssertionInfo {
			get {
				try {
					sbx200fm ret_val = obj.ao();
					return (ret_val == null) ? null : new SAMLAssertionInfo(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedAssertionInfo()
		{ return false; }


		/// <summary>
		/// Provides the details of statements included with the assertion.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Provides the details of statements included with the assertion.")
		]
		public SAMLAssertionStatementList PinnedAssertionStatements {
			get {
				try {
					sbx200fn ret_val = obj.y();
					return (ret_val == null) ? null : new SAMLAssertionStatementList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Contains the details of subject confirmations included with the assertion.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Contains the details of subject confirmations included with the assertion.")
		]
		public SAMLSubjectConfirmationList PinnedAssertionSubjectConfirmations {
			get {
				try {
					sbx200fo ret_val = obj.p();
					return (ret_val == null) ? null : new SAMLSubjectConfirmationList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Provides access to the details of the POST binding.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Provides access to the details of the POST binding.")
		]
		public SAMLPOSTBinding POSTBinding {
			get {
				try {
					sbx200fp ret_val = obj.a0();
					return (ret_val == null) ? null : new SAMLPOSTBinding(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePOSTBinding()
		{ return false; }


		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true),
		Description("The proxy server settings.")
		]
		public ProxySettings Proxy {
			get {
				try {
					// Proxy, SocketSettings and TLSSettings are marked ReadOnly and have no
					// setter. Callers can only use the wrapper returned on each read.
					sbx200ae ret_val = obj.a9();
					return (ret_val == null) ? null : new ProxySettings(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{ return false; }


		/// <summary>
		/// Provides the details of the Redirect binding.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Provides the details of the Redirect binding.")
		]
		public SAMLRedirectBinding RedirectBinding {
			get {
				try {
					sbx200fq ret_val = obj.az();
					return (ret_val == null) ? null : new SAMLRedirectBinding(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRedirectBinding()
		{ return false; }


		/// <summary>
		/// Sets the certificate for validating the signature over the redirect binding.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Sets the certificate for validating the signature over the redirect binding.")
		]
		public Certificate RedirectBindingCertificate {
			get {
				try {
					sbx200w ret_val = obj.ay();
					return (ret_val == null) ? null : new Certificate(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}

			set {
				try {
					obj.a((value != null) ? value.Unwrap() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		/// <summary>
		/// Same rule as ShouldSerializeDecryptionCertificate: the property is written only when the
		/// getter returns a certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRedirectBindingCertificate()
		{ return RedirectBindingCertificate != null; }


		/// <summary>
		/// Use this property to access the details of the SAML response element.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("Use this property to access the details of the SAML response element.")
		]
		public SAMLResponse Response {
			get {
				try {
					sbx200fr ret_val = obj.al();
					return (ret_val == null) ? null : new SAMLResponse(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponse()
		{ return false; }


		/// <summary>
		/// The certificate of the signature creator.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true),
		Description("The certificate of the signature creator.")
		]
		public Certificate SigningCertificate {
			get {
				try {
					sbx200w ret_val = obj.n();
					return (ret_val == null) ? null : new Certificate(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{ return false; }


		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true),
		Description("Manages network connection settings.")
		]
		public SocketSettings SocketSettings {
			get {
				try {
					sbx200af ret_val = obj.bb();
					return (ret_val == null) ? null : new SocketSettings(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{ return false; }


		/// <summary>
		/// Returns a list of subject confirmations from the SubjectQuery element.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Description("Returns a list of subject confirmations from the SubjectQuery element.")
		]
		public SAMLSubjectConfirmationList SubjectConfirmations {
			get {
				try {
					// Shares its sbx200fo element type with PinnedAssertionSubjectConfirmations
					// but reads obj.f() rather than obj.p().
					sbx200fo ret_val = obj.f();
					return (ret_val == null) ? null : new SAMLSubjectConfirmationList(ret_val, true, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true),
		Description("Manages TLS layer settings.")
		]
		public TLSSettings TLSSettings {
			get {
				try {
					sbx200ag ret_val = obj.bc();
					return (ret_val == null) ? null : new TLSSettings(ret_val);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{ return false; }


		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("A list of trusted certificates for chain validation.")
		]
		public CertificateList TrustedCertificates {
			get {
				try {
					sbx200u ret_val = obj.bd();
					return (ret_val == null) ? null : new CertificateList(ret_val, false, 0);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
			set {
				try {
					obj.a((value != null) ? (sbx200u)value.GetUnderlyingObject() : null);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the content of the ArtifactResolve query.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the content of the ArtifactResolve query.")
		]
		public string ArtifactResolveQuery {
			get {
				try {
					// Scalar getters return obj's value directly, with no null mapping. The
					// DefaultValue attribute only informs designers and does not replace a null.
					return obj.ae();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the number of assertions in the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(0),
		Description("Returns the number of assertions in the SAML message.")
		]
		public int AssertionCount {
			get {
				try {
					// @as escapes the C# keyword as to name the inner method; it does not perform
					// a cast.
					return obj.@as();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the SAML message binding type.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(SamlreaderBindings.csbtNone),
		Description("Returns the SAML message binding type.")
		]
		public SamlreaderBindings Binding {
			get {
				try {
					// The int from obj.af() is cast without a range check. A number with no named
					// SamlreaderBindings member still comes back as that numeric enum value, and
					// InputType, ChainValidationResult and SignatureValidationResult cast the same
					// way.
					return (SamlreaderBindings) obj.af();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// The details of a certificate chain validation outcome.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(0),
		Description("The details of a certificate chain validation outcome.")
		]
		public int ChainValidationDetails {
			get {
				try {
					// Kept as a raw int, unlike ChainValidationResult, which is cast to an enum.
					return obj.a3();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(SamlreaderChainValidationResults.cvtValid),
		Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")
		]
		public SamlreaderChainValidationResults ChainValidationResult {
			get {
				try {
					return (SamlreaderChainValidationResults) obj.a2();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the Consent parameter of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the Consent parameter of the SAML message.")
		]
		public string Consent {
			get {
				try {
					return obj.v();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the Destination parameter of the SAML message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the Destination parameter of the SAML message.")
		]
		public string Destination {
			get {
				try {
					return obj.j();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the ID of the processed message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the ID of the processed message.")
		]
		public string ID {
			get {
				try {
					return obj.ab();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Makes the component tolerant to chain validation errors.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DefaultValue(false),
		Description("Makes the component tolerant to chain validation errors.")
		]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					return obj.bt();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			// Uses the same obj.b(bool) overload the constructor calls.
			set {
				try {
					obj.b(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the type of the processed message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(SamlreaderInputTypes.cstyNone),
		Description("Returns the type of the processed message.")
		]
		public SamlreaderInputTypes InputType {
			get {
				try {
					return (SamlreaderInputTypes) obj.a1();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the type of the processed message, as an original string.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the type of the processed message, as an original string.")
		]
		public string InputTypeString {
			get {
				try {
					return obj.k();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the in-response-to parameter of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the in-response-to parameter of the message.")
		]
		public string InResponseTo {
			get {
				try {
					return obj.h();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the issue time of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the issue time of the message.")
		]
		public string IssueInstant {
			get {
				try {
					// Returned as obj's string. No DateTime parsing or format check happens here.
					return obj.s();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the issuer of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the issuer of the message.")
		]
		public string Issuer {
			get {
				try {
					return obj.m();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Switches the component to the offline mode.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DefaultValue(false),
		Description("Switches the component to the offline mode.")
		]
		public bool OfflineMode {
			get {
				try {
					return obj.bs();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			// Uses the same obj.a(bool) overload the constructor calls.
			set {
				try {
					obj.a(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the pinned assertion issuer.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the pinned assertion issuer.")
		]
		public string PinnedAssertionIssuer {
			get {
				try {
					return obj.av();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the pinned assertion subject.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the pinned assertion subject.")
		]
		public string PinnedAssertionSubjectID {
			get {
				try {
					return obj.r();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DefaultValue(""),
		Description("Specifies a pre-defined profile to apply when creating the signature.")
		]
		public string Profile {
			get {
				try {
					return obj.dv();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			// The value, including null, is passed through unchanged. The constructor calls the
			// same obj.ad overload.
			set {
				try {
					obj.ad(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Contains the signature validation result.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(SamlreaderSignatureValidationResults.xsvValid),
		Description("Contains the signature validation result.")
		]
		public SamlreaderSignatureValidationResults SignatureValidationResult {
			get {
				try {
					return (SamlreaderSignatureValidationResults) obj.a6();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns true it the message is signed.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(false),
		Description("Returns true it the message is signed.")
		]
		public bool Signed {
			get {
				try {
					return obj.ah();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns the subject of the message.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns the subject of the message.")
		]
		public string SubjectID {
			get {
				try {
					return obj.g();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Enables or disables automated binding processing.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false),
		Description("Enables or disables automated binding processing.")
		]
		public bool UseBinding {
			get {
				try {
					return obj.ax();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			// obj.c(bool) is one of several c overloads here, alongside obj.c(string) used by
			// OpenFile and obj.c taking sbx200u used by BlockedCertificates.
			set {
				try {
					obj.c(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Enables or disables automated signature validation.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true),
		Description("Enables or disables automated signature validation.")
		]
		public bool ValidateSignatures {
			get {
				try {
					return obj.ac();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			set {
				try {
					obj.d(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Contains the complete log of the certificate validation routine.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Contains the complete log of the certificate validation routine.")
		]
		public string ValidationLog {
			get {
				try {
					return obj.a7();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// The time point at which chain validity is to be established.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(true), DefaultValue(""),
		Description("The time point at which chain validity is to be established.")
		]
		public string ValidationMoment {
			get {
				try {
					return obj.bq();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
			
			// The time is passed as an unparsed string. The constructor calls the same
			// obj.a(string) overload.
			set {
				try {
					obj.a(value);
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Returns SAML content version string.
		/// </summary>
		[
		Category("SAMLReader"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""),
		Description("Returns SAML content version string.")
		]
		public string Version {
			get {
				try {
					return obj.w();
				}
				catch (sbx200n ex) {
					throw new SecureBlackboxSamlreaderException(ex);
				}
			}
		}


		/// <summary>
		/// Compares two ID strings.
		/// </summary>
		public bool CompareIDs(string ID1, string ID2)
		{
			// Every public method starts with this lazy key step, which properties skip. If
			// neither constructor path set rtk_pass, it runs sbx200c.a(787, typeof(Samlreader),
			// rtk) with whatever rtk holds now, possibly null, and marks it done. Because the step
			// sits outside the try, an exception from it escapes unwrapped and leaves rtk_pass
			// false, so the next call tries again. Example: new Samlreader(), then RuntimeLicense
			// set to a key, then CompareIDs runs the step once with that key.
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				return obj.b(ID1, ID2);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Assigns a configuration setting.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			// The exact, case-sensitive string "NodeID" short-circuits to sbx200d.a() after the
			// key step and never reaches obj.ce. Every other string goes to obj.ce, whose return
			// value is passed back.
			if (configurationString == "NodeID") return sbx200d.a();
			try {
				return obj.ce(configurationString);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Retrieves the value of the specified SAML ID property.
		/// </summary>
		public string GetIDProp(string ID, string propName)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				// Both strings go to the two-string obj.a overload; the other obj.a overloads are
				// chosen by their argument types.
				return obj.a(ID, propName);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Assigns the message to process.
		/// </summary>
		public void Open(string input)
		{
			// The four Open methods reach different obj overloads: b(string) for text, a(byte[])
			// for bytes, c(string) for a file name and a(Stream) for a stream. Open and OpenFile
			// both take a string but call different methods, so they are not interchangeable.
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(input);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Sets the byte array containing the message content to process.
		/// </summary>
		public void OpenBytes(byte[] inputBytes)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(inputBytes);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Opens the message from the specified file.
		/// </summary>
		public void OpenFile(string inputFile)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				obj.c(inputFile);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Sets the stream containing the message to process.
		/// </summary>
		public void OpenStream(Stream inStrm)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				// Only the stream reference is passed on. This wrapper neither reads, rewinds nor
				// disposes it.
				obj.a(inStrm);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Sets the advice assertion to focus on during the following operations (such as signature validation, condition checking, etc), plus related options.
		/// </summary>
		public void PinAdviceAssertion(int assertionIndex, int adviceAssertionIndex)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				// Neither index is range-checked here. A rejection by obj arrives as sbx200n and
				// becomes SecureBlackboxSamlreaderException.
				obj.a(assertionIndex, adviceAssertionIndex);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

		/// <summary>
		/// Sets the assertion to focus on during the following operations (such as signature validation, condition checking, etc), plus related options.
		/// </summary>
		public void PinAssertion(int assertionIndex)
		{
			if (!rtk_pass)
			{
				sbx200c.a(787, typeof(Samlreader), rtk);
				rtk_pass = true;
			}
			try {
				// obj.b(int) is a further b overload, next to the bool, string, certificate and
				// two-string ones used elsewhere.
				obj.b(assertionIndex);
			}
			catch (sbx200n ex) {
				throw new SecureBlackboxSamlreaderException(ex);
			}
		}

	}

	/// <summary>
	/// Instances are built with the internal constructor, and their fields are filled directly by
	/// FireSupercoreIntercept. Handlers see read-only values.
	/// </summary>
	public class SamlreaderSupercoreInterceptEventArgs : EventArgs
	{
		/// <summary>
		/// Ignores all five arguments and returns an empty instance, whose fields keep their
		/// defaults until set. Each args class below has the same factory shape.
		/// </summary>
		internal static SamlreaderSupercoreInterceptEventArgs CreateInstance(object obj, object owner, int localeid, int eventType, int eventID)
		{
			return new SamlreaderSupercoreInterceptEventArgs();
		}

		internal SamlreaderSupercoreInterceptEventArgs()
		{
		}

		/// <summary>
		/// Provides access to the unique operation number.
		/// </summary>
		public int opId 
		{
			get {
				return _opId;
			}
		}
		internal int _opId = 0;

		/// <summary>
		/// Provides access to the identifier of the parameter that is being modified.
		/// </summary>
		public string id 
		{
			get {
				return _id;
			}
		}
		internal string _id;

		/// <summary>
		/// Provides access to the parameter object.
		/// </summary>
		public Object obj 
		{
			get {
				return _obj;
			}
		}
		internal Object _obj;

		internal string Charset;
	}

	/// <summary>
	/// Filled by FireError, or by the other Fire methods when they report a handler exception. In
	/// that case ErrorCode and Description come from the wrapped sbx200n.
	/// </summary>
	public class SamlreaderErrorEventArgs : EventArgs
	{
		internal static SamlreaderErrorEventArgs CreateInstance(object obj, object owner, int localeid, int eventType, int eventID)
		{
			return new SamlreaderErrorEventArgs();
		}

		internal SamlreaderErrorEventArgs()
		{
		}

		/// <summary>
		/// Contains the error code.
		/// </summary>
		public int ErrorCode 
		{
			get {
				return _ErrorCode;
			}
		}
		internal int _ErrorCode = 0;

		/// <summary>
		/// Contains the full text of the error message.
		/// </summary>
		public string Description 
		{
			get {
				return _Description;
			}
		}
		internal string _Description;

		internal string Charset;
	}

	public class SamlreaderNotificationEventArgs : EventArgs
	{
		internal static SamlreaderNotificationEventArgs CreateInstance(object obj, object owner, int localeid, int eventType, int eventID)
		{
			return new SamlreaderNotificationEventArgs();
		}

		internal SamlreaderNotificationEventArgs()
		{
		}

		/// <summary>
		/// Contains the identifier of the event.
		/// </summary>
		public string EventID 
		{
			get {
				return _EventID;
			}
		}
		internal string _EventID;

		/// <summary>
		/// Transferred notification data.
		/// </summary>
		public string EventParam 
		{
			get {
				return _EventParam;
			}
		}
		internal string _EventParam;

		internal string Charset;
	}

	/// <summary>
	/// The only args class with writable properties. FireSignatureFound reads ValidateSignature and
	/// ValidateChain back after the handler returns, and that is how a handler's choice reaches the
	/// caller's arrays.
	/// </summary>
	public class SamlreaderSignatureFoundEventArgs : EventArgs
	{
		internal static SamlreaderSignatureFoundEventArgs CreateInstance(object obj, object owner, int localeid, int eventType, int eventID)
		{
			return new SamlreaderSignatureFoundEventArgs();
		}

		internal SamlreaderSignatureFoundEventArgs()
		{
		}

		/// <summary>
		/// Contains the RDN name of the message signer as a single string.
		/// </summary>
		public string IssuerRDN 
		{
			get {
				return _IssuerRDN;
			}
		}
		internal string _IssuerRDN;

		/// <summary>
		/// Contains the serial number of the signer certificate.
		/// </summary>
		public byte[] SerialNumber 
		{
			get {
				return _SerialNumber;
			}
		}
		/// <summary>
		/// Starts as an empty array, but FireSignatureFound replaces it with the caller's array,
		/// which may be null.
		/// </summary>
		internal byte[] _SerialNumber = new byte[0];

		/// <summary>
		/// Contains the subject key identifier string of signer certificate.
		/// </summary>
		public byte[] SubjectKeyID 
		{
			get {
				return _SubjectKeyID;
			}
		}
		internal byte[] _SubjectKeyID = new byte[0];

		/// <summary>
		/// The certificate finding result.
		/// </summary>
		public bool CertFound 
		{
			get {
				return _CertFound;
			}
		}
		internal bool _CertFound = false;

		/// <summary>
		/// Allows the application to control the signature validation routine.
		/// </summary>
		public bool ValidateSignature 
		{
			get {
				return _ValidateSignature;
			}
			set {
				_ValidateSignature = value;
			}
		}
		/// <summary>
		/// Defaults to false, but FireSignatureFound replaces it with validateSignature[0] before
		/// the handler sees it. _ValidateChain below is handled the same way.
		/// </summary>
		internal bool _ValidateSignature = false;

		/// <summary>
		/// Allows the application to control the chain validation routine.
		/// </summary>
		public bool ValidateChain 
		{
			get {
				return _ValidateChain;
			}
			set {
				_ValidateChain = value;
			}
		}
		internal bool _ValidateChain = false;

		internal string Charset;
	}

	/// <summary>
	/// Read-only for handlers. Nothing is copied back from this class to the caller.
	/// </summary>
	public class SamlreaderSignatureValidatedEventArgs : EventArgs
	{
		internal static SamlreaderSignatureValidatedEventArgs CreateInstance(object obj, object owner, int localeid, int eventType, int eventID)
		{
			return new SamlreaderSignatureValidatedEventArgs();
		}

		internal SamlreaderSignatureValidatedEventArgs()
		{
		}

		/// <summary>
		/// Contains the RDN name of the message signer as a single string.
		/// </summary>
		public string IssuerRDN 
		{
			get {
				return _IssuerRDN;
			}
		}
		internal string _IssuerRDN;

		/// <summary>
		/// Contains the serial number of the signer certificate.
		/// </summary>
		public byte[] SerialNumber 
		{
			get {
				return _SerialNumber;
			}
		}
		internal byte[] _SerialNumber = new byte[0];

		/// <summary>
		/// Contains the subject key identifier string of signer certificate.
		/// </summary>
		public byte[] SubjectKeyID 
		{
			get {
				return _SubjectKeyID;
			}
		}
		internal byte[] _SubjectKeyID = new byte[0];

		/// <summary>
		/// Contains the signature validation result.
		/// </summary>
		public int ValidationResult 
		{
			get {
				return _ValidationResult;
			}
		}
		internal int _ValidationResult = 0;

		internal string Charset;
	}
}
