/*
 * Wraps an inner sbx200du object in a component-style class whose properties, methods and events
 * configure and run signing, timestamping and upgrading of Office documents. Nearly every property
 * getter and setter forwards to one call on that inner object and rethrows its sbx200n exceptions
 * as SecureBlackbox exceptions. Lists and settings read from the inner object are wrapped in new
 * CertificateList, CRLList, OCSPResponseList or settings instances. Each public method first runs
 * a one-time sbx200c.a step guarded by rtk_pass and then runs its operation. The Async variants
 * run on a task, allow one at a time through the shared asyncMethodName field, and report their
 * outcome through a completion event. The public Fire methods build event arguments, raise the
 * matching event, route handler exceptions to OnError and the inner object, and copy handler
 * results back into one-element arrays.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.Timers;
	using System.Threading.Tasks;
	using System.ComponentModel;
using System.ComponentModel.Design;
	using System.IO;

	/// <summary>
	///  The class that implements the Generic Office Signer.
	/// </summary>
	public class Officesigner : IDisposable, sbx200dr, sbx200p, sbx200dt {
		/// <summary>
		/// Inner object that every property and method delegates to. It is created once in the
		/// constructor from this instance and syncObj, and MyDispose disposes of it.
		/// </summary>
		private sbx200du obj;
		/// <summary>
		/// Created in the constructor and passed to the inner object's constructor; no other member
		/// of this class reads it.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// rtk holds the key text that RuntimeLicense returns. It stays null until it is given to
		/// the constructor, assigned through the setter, or filled in by the getter's lookup.
		/// httpCtx is static and only GetHttpContext reads it.
		/// </summary>
		private string rtk = null; static object httpCtx = null;
		/// <summary>
		/// Becomes true once the sbx200c.a(811, ...) step has run, or when the constructor finds
		/// sbx200r.d() true. Every public method tests it, so after construction that step runs at
		/// most once per instance.
		/// </summary>
		bool rtk_pass = false;

		/// <summary>
		/// Fallback used by GetHttpContext when httpCtx is null; it returns null.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the fallback's null. Any exception raised
		/// along the way is swallowed and also yields null.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		#region " Constructors "

		/// <summary>
		/// With no container and no key, rtk_pass stays false unless sbx200r.d() holds. In that
		/// case the first public method call makes the sbx200c.a step with a null rtk.
		/// </summary>
		public Officesigner() : this((IContainer) null, (string) null) {
		}


		/// <summary>
		/// A non-null key is stored during construction and applied there, so later method calls
		/// skip the deferred step.
		/// </summary>
		public Officesigner(string rtk) : this((IContainer) null, rtk) {
		}

		/// <summary>
		/// The instance is added to the container before the inner object is built.
		/// </summary>
		public Officesigner(IContainer container) : this(container, (string) null) {
		}

		/// <summary>
		/// The order of steps matters. sbx200f.a() runs first, then the inner object is built and
		/// given its starting values, then the key is handled. If any starting-value call throws
		/// sbx200n, the remaining calls are skipped and the error is swallowed, but key handling
		/// still runs.
		/// </summary>
		public Officesigner(IContainer container, string rtk) { if (container != null) container.Add(this as IComponent); 
			sbx200f.a();
    try {
  // syncObj must exist before the inner object is constructed, because it is a constructor
  // argument.
  syncObj = new object();
	obj = new sbx200du(this, syncObj);

				// Each starting-value call below matches, by name and argument type, the call that
				// some property setter makes. For example, ai("SHA256") is the call
				// HashAlgorithm's setter uses, and ay("") is InputFile's. These lines therefore
				// push values through the same paths a caller's assignment would take.
				obj.a("");
				// a(bool) is the call EnableXAdES's setter makes, while a(string) on the line
				// above is ClaimedSigningTime's. Overloads sharing one name reach different
				// properties, so the argument type decides which property a line affects.
				obj.a(false);
				obj.ai("SHA256");
				obj.c(false);
				obj.ay("");
				obj.b(false);
				obj.ah("");
				obj.p("");
				// d(int) is the RevocationCheck setter's call; that setter casts its enum to int,
				// so the 1 here is an enum value in raw form.
				obj.d(1);
				// a(int) is the call SignatureIndex's setter makes. n(0) below is SignatureType's
				// n(int), unlike the later n(false), which is the n(bool) that SignSignatureOrigin
				// uses.
				obj.a(0);
				obj.n(0);
				obj.o(false);
				((sbx200ds) obj).m(true);
				// n(bool) is the SignSignatureOrigin setter's call, and the cast line above it
				// goes through sbx200ds.m(bool) as SignDocument's setter does. That true agrees
				// with SignDocument's DefaultValue(true).
				obj.n(false);
				obj.b("");
				// c(int) and b(int) are the calls XAdESForm's and XAdESVersion's setters make
				// after casting their enums to int.
				obj.c(2);
				obj.b(3);
  } catch (sbx200n) {}
  // When sbx200r.d() is true, the key step is marked done and any rtk argument is ignored, so
  // RuntimeLicense falls back to its own lookup when read.
  if (sbx200r.d()) { rtk_pass = true; return; }
      // When a key is supplied, it is stored so RuntimeLicense returns it, the sbx200c.a step runs
      // now rather than on the first method call, and the key is also handed to sbx200f.a.
      if (rtk != null) {
        this.rtk = rtk;
        sbx200c.a(811, typeof(Officesigner), rtk);
        rtk_pass = true;
		 sbx200f.a(rtk);
        return;
			};
		}
		/// <summary>
		/// Disposes of lob, if set, and clears it, then disposes of the inner object if one exists.
		/// </summary>
		private void MyDispose() { if (lob != null) { lob.Dispose(); lob = null; }; if (obj != null)
					obj.Dispose(); }

		private static readonly object licenseManagerLock = new object();
		private System.ComponentModel.License lob = null;

		/// <summary>
		/// Reading returns the stored key when it is non-empty. Otherwise the getter asks
		/// sbx200c.a(811, ..., ref tmpInt) for a key, keeps the result in rtk, passes a non-empty
		/// result to sbx200f.a, and returns "" instead of null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
[Description("Runtime license key (derived automatically from the development license).")]
[Category("OfficeSigner")][DefaultValue("")]
		public string RuntimeLicense {
			get {
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;
				// Any exception from the lookup is ignored, so rtk keeps its earlier null or empty
				// value and the getter returns "".
				try
        {
					// tmpInt only satisfies the ref parameter; its value is never read afterwards.
					int tmpInt = 0;
					rtk = sbx200c.a(811, typeof(Officesigner), ref tmpInt);
				}
				catch (Exception) {
				}
				if (!string.IsNullOrEmpty(rtk))
					sbx200f.a(rtk);
				return rtk != null ? rtk : "";
			}
			set {
				// Assigning "-" clears rtk and passes an empty string to sbx200f.a. Assigning null
				// or "" changes nothing, so "-" is the only way to reset the key. Any other text
				// replaces rtk and is passed on.
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
				} else if ((value != null) && (value.Length > 0)) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}

		/// <summary>
		/// Releases lob and the inner object only when disposing is true; with false, nothing is
		/// released.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing)
				MyDispose();
		}

		/// <summary>
		/// Follows the usual dispose pattern: it releases everything through Dispose(true) and then
		/// tells the garbage collector not to finalize this instance.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region " Event declarations "

		/// <summary>
		/// FireError raises this event. Every other Fire method also raises it, with error code -1,
		/// when its own handler throws.
		/// </summary>
		public delegate void OnErrorHandler(object sender, OfficesignerErrorEventArgs e);
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// After the handler returns, FireExternalSign copies the arguments' signed data back into
		/// signedData[0].
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, OfficesignerExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnNotificationHandler(object sender, OfficesignerNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// In this event and the two Store events after it, the URI in the arguments is copied back
		/// to URI[0] after the handler runs.
		/// </summary>
		public delegate void OnStoreCertificateHandler(object sender, OfficesignerStoreCertificateEventArgs e);
		[Description("This event is fired when a certificate should be stored along with a signature.")]
		public event OnStoreCertificateHandler OnStoreCertificate;
		public delegate void OnStoreCRLHandler(object sender, OfficesignerStoreCRLEventArgs e);
		[Description("This event is fired when a CRL should be stored along with a signature.")]
		public event OnStoreCRLHandler OnStoreCRL;
		public delegate void OnStoreOCSPResponseHandler(object sender, OfficesignerStoreOCSPResponseEventArgs e);
		[Description("This event is fired when a OCSP Response should be stored along with a signature.")]
		public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;
		public delegate void OnSupercoreInterceptHandler(object sender, OfficesignerSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// The handler's Accept value is written back to accept[0], which carries the decision to
		/// the caller of FireTLSCertValidate.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, OfficesignerTLSCertValidateEventArgs e);
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		/// <summary>
		/// This and the three other completion events are raised from the task that the matching
		/// Async method started, on that task's thread. They fire after asyncMethodName has been
		/// cleared. _ErrorCode and _Description are filled only when the operation threw sbx200n.
		/// </summary>
		public delegate void OnSignCompletedHandler(object sender, OfficesignerAsyncCompletedEventArgs e);
		public event OnSignCompletedHandler SignCompleted;
		public delegate void OnSignExternalCompletedHandler(object sender, OfficesignerAsyncCompletedEventArgs e);
		public event OnSignExternalCompletedHandler SignExternalCompleted;
		public delegate void OnTimestampCompletedHandler(object sender, OfficesignerAsyncCompletedEventArgs e);
		public event OnTimestampCompletedHandler TimestampCompleted;
		public delegate void OnUpgradeCompletedHandler(object sender, OfficesignerAsyncCompletedEventArgs e);
		public event OnUpgradeCompletedHandler UpgradeCompleted;
		#endregion

		#region " Public properties "

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			// The getter and setter use different inner calls: ft() to read and the sbx200t view's
			// h(value) to write. The value read is whatever the inner object reports.
			get { return obj.ft();  }
			set { ((sbx200t) obj).h(value); }
		}
		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList BlockedCertificates {
			// Each read builds a new CertificateList over the sbx200u that r() returns, so two
			// reads give two distinct wrappers. A null from the inner object yields null.
			get { 
				try {
					sbx200u x = (obj.r());
					return x != null ? new CertificateList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			// The setter unwraps the list back to its sbx200u with GetUnderlyingObject. Assigning
			// null passes null through, and a failure surfaces as SecureBlackboxException.
			set {
				try {
					obj.c((value) != null ? (sbx200u) ((CertificateList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true), ReadOnly(true)]
		[Category("OfficeSigner")]
		public ExternalCrypto ExternalCrypto {
			// This property has only a getter and returns a new ExternalCrypto wrapper per read.
			// Its errors surface as SecureBlackboxOfficesignerException, whereas the list
			// properties throw SecureBlackboxException.
			get { 
				try {
					sbx200ab x = (obj.de());
					return x != null ? new ExternalCrypto(x) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// Returning false keeps the designer from writing this property into generated code, even
		/// though it is marked Content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList KnownCertificates {
			// Uses the same wrapping as BlockedCertificates, but reads through p() and writes
			// through b(sbx200u).
			get { 
				try {
					sbx200u x = (obj.p());
					return x != null ? new CertificateList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.b((value) != null ? (sbx200u) ((CertificateList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CRLList KnownCRLs {
			// The CRL form of the list wrapping. The cast to sbx200ac picks the a overload meant
			// for CRL lists, which is separate from the sbx200u and sbx200ad overloads of a.
			get { 
				try {
					sbx200ac x = (obj.s());
					return x != null ? new CRLList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a((value) != null ? (sbx200ac) ((CRLList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public OCSPResponseList KnownOCSPs {
			// The OCSP form of the list wrapping. The cast to sbx200ad picks its a overload, and
			// each read creates a new OCSPResponseList.
			get { 
				try {
					sbx200ad x = (obj.t());
					return x != null ? new OCSPResponseList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a((value) != null ? (sbx200ad) ((OCSPResponseList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true), ReadOnly(true)]
		[Category("OfficeSigner")]
		public ProxySettings Proxy {
			// Getter only; each read wraps at() in a new ProxySettings, and a null result gives
			// null.
			get { 
				try {
					sbx200ae x = (obj.at());
					return x != null ? new ProxySettings(x) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// Keeps the designer from serializing the proxy wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }

		/// <summary>
		/// The certificate to be used for signing.
		/// </summary>
		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public Certificate SigningCertificate {
			// Each read wraps c1() in a new Certificate. The setter passes the certificate's
			// Unwrap() result, or null to clear it, through the sbx200ds view of the inner object.
			get { 
				try {
					sbx200w x = (obj.c1());
					return x != null ? new Certificate(x) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					((sbx200ds) obj).a((value) != null ? ((Certificate)value).Unwrap() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// The designer writes this property only when a certificate is present. The check calls
		/// the getter, which builds a wrapper just to test for null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return (SigningCertificate != null); }

		/// <summary>
		/// The signing certificate chain.
		/// </summary>
		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList SigningChain {
			// Reads through c2() and writes through i(sbx200u), with the same null handling as the
			// other lists.
			get { 
				try {
					sbx200u x = (obj.c2());
					return x != null ? new CertificateList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.i((value) != null ? (sbx200u) ((CertificateList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true), ReadOnly(true)]
		[Category("OfficeSigner")]
		public SocketSettings SocketSettings {
			// Getter only; each read returns a new SocketSettings over au().
			get { 
				try {
					sbx200af x = (obj.au());
					return x != null ? new SocketSettings(x) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// Keeps the designer from serializing the socket settings wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList TLSClientChain {
			// Reads through aw() and writes through d(sbx200u).
			get { 
				try {
					sbx200u x = (obj.aw());
					return x != null ? new CertificateList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.d((value) != null ? (sbx200u) ((CertificateList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList TLSServerChain {
			// This list has no setter. Unlike the other list getters, it passes true as the
			// wrapper's second argument.
			get { 
				try {
					sbx200u x = (obj.ax());
					return x != null ? new CertificateList(x, true, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true), ReadOnly(true)]
		[Category("OfficeSigner")]
		public TLSSettings TLSSettings {
			// Getter only; each read returns a new TLSSettings over av().
			get { 
				try {
					sbx200ag x = (obj.av());
					return x != null ? new TLSSettings(x) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// Keeps the designer from serializing the TLS settings wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList TrustedCertificates {
			// Each certificate list is written through a differently named call: a for trusted, b
			// for known, c for blocked, d for the TLS client chain and i for the signing chain.
			// Editing one setter must keep its own call.
			get { 
				try {
					sbx200u x = (obj.o());
					return x != null ? new CertificateList(x, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.a((value) != null ? (sbx200u) ((CertificateList)value).GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The details of a certificate chain validation outcome.
		/// </summary>
		[Description("The details of a certificate chain validation outcome.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), ReadOnly(true)]
		[Category("OfficeSigner")][DefaultValue(0)]
		public int ChainValidationDetails {
			// Returns the raw int from v() unchanged.
			get { 
				try {
					return obj.v();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}
		/// <summary>
		/// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
		/// </summary>
		[Description("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), ReadOnly(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerChainValidationResults.cvtValid)]
		public OfficesignerChainValidationResults ChainValidationResult {
			// The int from u() is cast straight to the enum. A value with no matching member still
			// casts without error; it just has no enum name.
			get { 
				try {
					return (OfficesignerChainValidationResults)obj.u();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// The signing time from the signer's computer.
		/// </summary>
		[Description("The signing time from the signer's computer.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string ClaimedSigningTime {
			// The time travels as plain text, and this wrapper does not parse or check its format.
			get { 
				try {
					return obj.h();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}


		/// <summary>
		/// Defines the format of the Office document.
		/// </summary>
		[Description("Defines the format of the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), ReadOnly(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerDocumentFormats.odfUnknown)]
		public OfficesignerDocumentFormats DocumentFormat {
			// Read-only. The int from d4() is cast to the enum without validation.
			get { 
				try {
					return (OfficesignerDocumentFormats)obj.d4();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies if an advanced signature (XAdES) will be produced.
		/// </summary>
		[Description("Specifies if an advanced signature (XAdES) will be produced.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(false)]
		public bool EnableXAdES {
			// The getter reads e(), and the setter uses the a(bool) overload.
			get { 
				try {
					return obj.e();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies the hash algorithm to be used.
		/// </summary>
		[Description("Specifies the hash algorithm to be used.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("SHA256")]
		public string HashAlgorithm {
			// The algorithm name passes as text with no check here. The constructor sets "SHA256"
			// through this same ai call.
			get { 
				try {
					return obj.c4();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.ai(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Makes the component tolerant to chain validation errors.
		/// </summary>
		[Description("Makes the component tolerant to chain validation errors.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(false)]
		public bool IgnoreChainValidationErrors {
			// The getter reads m(), and the setter uses the c(bool) overload.
			get { 
				try {
					return obj.m();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.c(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Description("Use this property to pass the input to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public byte[] InputBytes {
			// The getter returns what d2() gives, with no copy made at this layer.
			get { 
				try {
					return obj.d2();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			// The setter stores a Clone of the array, so later changes to the caller's array do
			// not reach the component. A null array is passed through as null.
			set {
				try {
					obj.c((value) != null ? (byte[]) ((byte[])value).Clone() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// The file to be signed.
		/// </summary>
		[Description("The file to be signed.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string InputFile {
			// The getter reads d0(), and the setter uses ay(string), the call the constructor
			// makes with "" at start.
			get { 
				try {
					return obj.d0();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.ay(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Stream containing the Office document.
		/// </summary>
		[Description("Stream containing the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("OfficeSigner")][DefaultValue(null)]
		public System.IO.Stream InputStream {
			// The setter uses the c(Stream) overload. The stream object itself is handed over;
			// this wrapper neither copies nor closes it.
			get { 
				try {
					return obj.d1();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.c(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Switches the component to the offline mode.
		/// </summary>
		[Description("Switches the component to the offline mode.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(false)]
		public bool OfflineMode {
			// The getter reads k(), and the setter uses the b(bool) overload.
			get { 
				try {
					return obj.k();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), ReadOnly(true)]
		[Category("OfficeSigner")]
		public byte[] OutputBytes {
			// Read-only. It returns whatever c0() holds, for example after Sign has run.
			get { 
				try {
					return obj.c0();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Defines where to save the signed document.
		/// </summary>
		[Description("Defines where to save the signed document.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string OutputFile {
			// The getter reads cy(), and the setter uses ah(string).
			get { 
				try {
					return obj.cy();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.ah(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// The stream where the signed document would be saved.
		/// </summary>
		[Description("The stream where the signed document would be saved.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("OfficeSigner")][DefaultValue(null)]
		public System.IO.Stream OutputStream {
			// The setter goes through the sbx200ds view's a(Stream), and the getter reads cz().
			// The stream is passed as is.
			get { 
				try {
					return obj.cz();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					((sbx200ds) obj).a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string Profile {
			// The getter is the parameterless ay(), which is separate from the ay(string) that
			// InputFile's setter uses. The setter uses p(string).
			get { 
				try {
					return obj.ay();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.p(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies the kind(s) of revocation check to perform.
		/// </summary>
		[Description("Specifies the kind(s) of revocation check to perform.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerRevocationChecks.crcAuto)]
		public OfficesignerRevocationChecks RevocationCheck {
			// The value is held as an int: the getter casts n() to the enum, and the setter casts
			// back to int for d(int).
			get { 
				try {
					return (OfficesignerRevocationChecks)obj.n();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.d((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// The index of the signature to update.
		/// </summary>
		[Description("The index of the signature to update.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(0)]
		public int SignatureIndex {
			// The getter reads c(), and the setter uses a(int). No range check happens here, so
			// any int, including a negative one, reaches the inner object.
			get { 
				try {
					return obj.c();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies the type of the signature to be made.
		/// </summary>
		[Description("Specifies the type of the signature to be made.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerSignatureTypes.ostDefault)]
		public OfficesignerSignatureTypes SignatureType {
			// Held as an int: the getter casts c3(), and the setter passes the value to n(int).
			get { 
				try {
					return (OfficesignerSignatureTypes)obj.c3();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.n((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Whether to sign the core properties of the document.
		/// </summary>
		[Description("Whether to sign the core properties of the document.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(false)]
		public bool SignCoreProperties {
			// The getter reads c7(), and the setter uses o(bool).
			get { 
				try {
					return obj.c7();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Whether to sign the document itself.
		/// </summary>
		[Description("Whether to sign the document itself.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(true)]
		public bool SignDocument {
			// The setter goes through the sbx200ds view's m(bool), as the constructor does with
			// true.
			get { 
				try {
					return obj.c5();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					((sbx200ds) obj).m(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Whether to sign the signature origin.
		/// </summary>
		[Description("Whether to sign the signature origin.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(false)]
		public bool SignSignatureOrigin {
			// The getter reads c6(), and the setter uses n(bool), not the n(int) that
			// SignatureType uses.
			get { 
				try {
					return obj.c6();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.n(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// The address of the timestamping server.
		/// </summary>
		[Description("The address of the timestamping server.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string TimestampServer {
			// The getter reads j(), and the setter uses b(string). The address is not validated
			// here.
			get { 
				try {
					return obj.j();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.b(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Contains the complete log of the certificate validation routine.
		/// </summary>
		[Description("Contains the complete log of the certificate validation routine.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), ReadOnly(true)]
		[Category("OfficeSigner")][DefaultValue("")]
		public string ValidationLog {
			// Read-only; it returns j's neighbour w() as text.
			get { 
				try {
					return obj.w();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies which form of XAdES should be produced.
		/// </summary>
		[Description("Specifies which form of XAdES should be produced.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerXAdESForms.xafBES)]
		public OfficesignerXAdESForms XAdESForm {
			// Held as an int: the getter casts g(), and the setter passes the value to c(int).
			get { 
				try {
					return (OfficesignerXAdESForms)obj.g();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.c((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}

		/// <summary>
		/// Specifies XAdES version.
		/// </summary>
		[Description("Specifies XAdES version.")]
		[Browsable(true)]
		[Category("OfficeSigner")][DefaultValue(OfficesignerXAdESVersions.xav132)]
		public OfficesignerXAdESVersions XAdESVersion {
			// Held as an int: the getter casts f(), and the setter passes the value to b(int).
			get { 
				try {
					return (OfficesignerXAdESVersions)obj.f();
					
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
			set {
				try {
					obj.b((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxOfficesignerException(ex);
				}
			}
		}


		#endregion

		#region " Public methods "

		/// <summary>
		/// After the one-time key step, the exact, case-sensitive string "NodeID" is answered by
		/// sbx200d.a() without reaching the inner object. Any other string, including null, goes to
		/// ce.
		/// </summary>
		public string Config(string configurationString) {   
			// The first time any public method is called, sbx200c.a runs with the current rtk,
			// which may be null. Setting the flag makes later calls skip this step.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			if (configurationString == "NodeID") return sbx200d.a();
			try {
				return obj.ce(configurationString);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Extracts POST data from an async callback coming from SBDL. 
		/// </summary>
		public string ExtractAsyncData(string asyncReply) {
			// The reply text goes to au(string) unchanged, and its result is returned.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				return obj.au(asyncReply);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Performs the requested operation in the synchronous mode.
		/// </summary>
		public void Sign() {   
			// Runs synchronously on the caller's thread. Inner errors arrive as
			// SecureBlackboxOfficesignerException.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				obj.dk();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Runs Sign asynchronously. 
		/// </summary>
		public Task SignAsync() {
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			// All four Async methods share asyncMethodName. Starting any one while another runs
			// throws InvalidOperationException here, before a task is created. For example, a
			// TimestampAsync call made during SignAsync reports that 'SignAsync' has not yet
			// completed.
			if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			// The returned Task completes normally even when the operation fails with sbx200n,
			// because that exception is caught. The failure is reported only through
			// SignCompleted's _ErrorCode and _Description. An exception of another type is not
			// caught, so it faults the Task, although the finally block still clears the name and
			// raises the event.
			return Task.Factory.StartNew(
					new System.Action(() => { sbx200n ex = null;
						try {
							obj.dk();
						} catch (sbx200n e) { ex = e; return;
						} finally { asyncMethodName = ""; if (SignCompleted != null) { var nargs = new OfficesignerAsyncCompletedEventArgs(); if (ex != null) { nargs._ErrorCode = ex.a(); nargs._Description = ex.b(); }; SignCompleted(this, nargs); } }
						 }
				));
		}

		/// <summary>
		/// This method and SignAsyncEnd form a two-step pair that does not use asyncMethodName.
		/// They neither wait for nor block the Task-based Async methods.
		/// </summary>
		public string SignAsyncBegin() {   
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				return obj.dm();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// The reply string is passed unchanged to at(string).
		/// </summary>
		public void SignAsyncEnd(string asyncReply) {   
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				obj.at(asyncReply);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Finishes the signature that was partially completed previously. 
		/// </summary>
		public void SignExternal() {   
			// Runs dl() synchronously; OnExternalSign may be raised during the call.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				obj.dl();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Runs SignExternal asynchronously. 
		/// </summary>
		public Task SignExternalAsync() {
			// Uses the same guard and completion pattern as SignAsync, but runs dl() and reports
			// through SignExternalCompleted.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignExternalAsync";
			return Task.Factory.StartNew(
					new System.Action(() => { sbx200n ex = null;
						try {
							obj.dl();
						} catch (sbx200n e) { ex = e; return;
						} finally { asyncMethodName = ""; if (SignExternalCompleted != null) { var nargs = new OfficesignerAsyncCompletedEventArgs(); if (ex != null) { nargs._ErrorCode = ex.a(); nargs._Description = ex.b(); }; SignExternalCompleted(this, nargs); } }
						 }
				));
		}

		/// <summary>
		/// timestampType is a plain int passed straight to g(int), with no enum or range check
		/// here.
		/// </summary>
		public void Timestamp(int timestampType) {   
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				obj.g(timestampType);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Runs Timestamp asynchronously. 
		/// </summary>
		public Task TimestampAsync(int timestampType) {
			// The lambda captures timestampType, so the task uses the value passed at call time.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "TimestampAsync";
			return Task.Factory.StartNew(
					new System.Action(() => { sbx200n ex = null;
						try {
							obj.g(timestampType);
						} catch (sbx200n e) { ex = e; return;
						} finally { asyncMethodName = ""; if (TimestampCompleted != null) { var nargs = new OfficesignerAsyncCompletedEventArgs(); if (ex != null) { nargs._ErrorCode = ex.a(); nargs._Description = ex.b(); }; TimestampCompleted(this, nargs); } }
						 }
				));
		}

		/// <summary>
		/// Upgrades the signature to the specified XAdES form.
		/// </summary>
		public void Upgrade(int toForm) {   
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			try {
				// toForm is passed unchecked to i(int).
				obj.i(toForm);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxOfficesignerException(ex);
			}
		}

		/// <summary>
		/// Runs Upgrade asynchronously. 
		/// </summary>
		public Task UpgradeAsync(int toForm) {
			// Uses the same guard and completion pattern as SignAsync, reporting through
			// UpgradeCompleted. toForm is captured by the lambda.
			if (!rtk_pass) { sbx200c.a(811, typeof(Officesigner), rtk); rtk_pass = true; };
			if (!string.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "UpgradeAsync";
			return Task.Factory.StartNew(
					new System.Action(() => { sbx200n ex = null;
						try {
							obj.i(toForm);
						} catch (sbx200n e) { ex = e; return;
						} finally { asyncMethodName = ""; if (UpgradeCompleted != null) { var nargs = new OfficesignerAsyncCompletedEventArgs(); if (ex != null) { nargs._ErrorCode = ex.a(); nargs._Description = ex.b(); }; UpgradeCompleted(this, nargs); } }
						 }
				));
		}

		#endregion


		#region " Event firing methods "

		/// <summary>
		/// Returns at once when no handler is attached. A handler exception is wrapped in sbx200n
		/// with code -1 and a message naming the event. It is reported to OnError if a handler is
		/// attached, then passed to the sbx200t view's a(...); it is not rethrown.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept == null) return;
			OfficesignerSupercoreInterceptEventArgs e = new OfficesignerSupercoreInterceptEventArgs();
			// Every Fire method copies the inner object's ar() value into the arguments' Charset
			// before raising its event.
			e.Charset = obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try { 
				OnSupercoreIntercept(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a throwing OnError handler is not reported to OnError
		/// again, which would re-enter the same handler. The wrapped exception goes only to the
		/// inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;
			OfficesignerErrorEventArgs e = new OfficesignerErrorEventArgs();
			e.Charset = obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try { 
				OnError(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				((sbx200t) obj).a(nex);
			}
		}

		/// <summary>
		/// signedData is a one-element array used as an in/out slot: its first element seeds the
		/// arguments and receives the handler's value afterwards. With no handler, the method
		/// returns before touching it, so the caller's value stays.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign == null) return;
			OfficesignerExternalSignEventArgs e = new OfficesignerExternalSignEventArgs();
			e.Charset = obj.ar();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try { 
				OnExternalSign(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
 // This runs after the catch as well, so a value the handler set before throwing is still written
 // back.
 signedData[0] = e._SignedData; 
		}

		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) return;
			OfficesignerNotificationEventArgs e = new OfficesignerNotificationEventArgs();
			e.Charset = obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try { 
				OnNotification(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireStoreCertificate(byte[] cert, string[] URI) {
			if (OnStoreCertificate == null) return;
			OfficesignerStoreCertificateEventArgs e = new OfficesignerStoreCertificateEventArgs();
			e.Charset = obj.ar();
			e._Cert = cert;
			e._URI = URI[0];
			try { 
				OnStoreCertificate(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
 // The write-back also happens after a handler exception has been reported.
 URI[0] = e._URI; 
		}

		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireStoreCRL(byte[] CRL, string[] URI) {
			// Follows the same pattern as FireStoreCertificate, with the CRL bytes passed to the
			// handler as given.
			if (OnStoreCRL == null) return;
			OfficesignerStoreCRLEventArgs e = new OfficesignerStoreCRLEventArgs();
			e.Charset = obj.ar();
			e._CRL = CRL;
			e._URI = URI[0];
			try { 
				OnStoreCRL(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
 URI[0] = e._URI; 
		}

		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI) {
			// Follows the same pattern as FireStoreCertificate, with the OCSP response bytes
			// passed to the handler as given.
			if (OnStoreOCSPResponse == null) return;
			OfficesignerStoreOCSPResponseEventArgs e = new OfficesignerStoreOCSPResponseEventArgs();
			e.Charset = obj.ar();
			e._OCSPResponse = OCSPResponse;
			e._URI = URI[0];
			try { 
				OnStoreOCSPResponse(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
 URI[0] = e._URI; 
		}

		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
			if (OnTLSCertValidate == null) return;
			OfficesignerTLSCertValidateEventArgs e = new OfficesignerTLSCertValidateEventArgs();
			e.Charset = obj.ar();
			e._ServerHostname = serverHostname;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			try { 
				OnTLSCertValidate(this, e);
			}
			catch(Exception ex) {
				var nex = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null) { OfficesignerErrorEventArgs nex_e = new OfficesignerErrorEventArgs(); nex_e._ErrorCode = nex.a(); nex_e._Description = nex.b(); OnError(this, nex_e); }
				((sbx200t) obj).a(nex);
			}
 accept[0] = e._Accept; 
		}
		#endregion
		/// <summary>
		/// Empty when no Async operation is running. It is set to the running method's name before
		/// that method's task starts, and reset in the task's finally block before the completion
		/// event fires, so a completion handler may start another Async call.
		/// </summary>
		string asyncMethodName = "";
	}
}
