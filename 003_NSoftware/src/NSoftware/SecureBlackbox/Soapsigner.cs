/*
 * Wraps a SOAP message signer as a designer-friendly component: the constructor creates one inner
 * sbx200gg object in obj, and most properties and methods forward to it. Property accessors wrap
 * inner values in list, certificate and settings classes, cast enums to and from int, and turn
 * sbx200n errors into SecureBlackbox exceptions. Action methods first run a one-time check tracked
 * by rtk_pass and then delegate. The public Fire* methods raise events: each copies its arguments
 * into an event-args object, calls the handler, copies writable fields back into single-element
 * arrays, and routes handler exceptions to OnError and the inner object. Four Task-returning
 * methods run Sign, SignExternal, Timestamp or Upgrade on a worker thread. asyncMethodName allows
 * only one of them to be pending per instance, and each reports its outcome through a Completed
 * event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;

#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox {
	public class Soapsigner : IDisposable, sbx200gf, sbx200gb, sbx200p {
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Inner object behind every property accessor except RuntimeLicense, behind every action
		/// method, and behind the Charset on each event-args object. It is created once in the
		/// constructor with this instance and syncObj, and MyDispose disposes it.
		/// </summary>
		private sbx200gg obj = null;
		/// <summary>
		/// A new object is made for each instance and passed to the inner object at construction.
		/// The SyncRoot setter works through the inner object and never updates this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Static, so all instances share it. GetHttpContext returns it when it is set and
		/// otherwise falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Key string for the one-time check. It is set from the constructor argument or the
		/// RuntimeLicense setter, filled on demand by the RuntimeLicense getter, and passed to
		/// sbx200c.a by each action method. Null means no key is known; the setter value "-" resets
		/// it to null.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Once true, action methods skip the sbx200c.a call. The constructor sets it when
		/// sbx200r.d() is true or a key is passed. Otherwise it is set by the first action method
		/// whose check call returns without throwing. Property accessors never read it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Disposed and cleared by MyDispose when it is not null.
		/// </summary>
		private License lob = null;
		
		/// <summary>
		/// Always returns null, so GetHttpContext yields null unless httpCtx has been assigned.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception raised while reading the context is swallowed and returned as null, so a
		/// caller only needs a null check.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Each event has its own delegate type with its own event-args class. The four completion
		/// delegates share SoapsignerAsyncCompletedEventArgs, which carries the error code and
		/// description of a failed asynchronous call.
		/// </summary>
		public delegate void OnErrorHandler(object sender, SoapsignerErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, SoapsignerExternalSignEventArgs e);
		public delegate void OnFormatElementHandler(object sender, SoapsignerFormatElementEventArgs e);
		public delegate void OnFormatTextHandler(object sender, SoapsignerFormatTextEventArgs e);
		public delegate void OnNotificationHandler(object sender, SoapsignerNotificationEventArgs e);
		public delegate void OnResolveReferenceHandler(object sender, SoapsignerResolveReferenceEventArgs e);
		public delegate void OnSignCompletedHandler(object sender, SoapsignerAsyncCompletedEventArgs e);
		public delegate void OnSignExternalCompletedHandler(object sender, SoapsignerAsyncCompletedEventArgs e);
		public delegate void OnStoreCRLHandler(object sender, SoapsignerStoreCRLEventArgs e);
		public delegate void OnStoreCertificateHandler(object sender, SoapsignerStoreCertificateEventArgs e);
		public delegate void OnStoreOCSPResponseHandler(object sender, SoapsignerStoreOCSPResponseEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, SoapsignerSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, SoapsignerTLSCertValidateEventArgs e);
		public delegate void OnTimestampCompletedHandler(object sender, SoapsignerAsyncCompletedEventArgs e);
		public delegate void OnUpgradeCompletedHandler(object sender, SoapsignerAsyncCompletedEventArgs e);

		/// <summary>
		/// The three shorter constructors all pass null for whatever argument they lack to the
		/// two-argument constructor. A null container skips registration, and a null key defers the
		/// check to the first action method.
		/// </summary>
		public Soapsigner() : this(null, null) {}

		public Soapsigner(string rtk) : this(null, rtk) {}

		public Soapsigner(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Name of the asynchronous method that is running, or empty when none is. The four *Async
		/// methods refuse to start while it is non-empty and clear it in their finally blocks.
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// Order matters here: the component is registered with the container when one is given,
		/// sbx200f.a() runs before the inner object exists, the inner object is built and given
		/// defaults, and only then is the key handled.
		/// </summary>
		public Soapsigner(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this as System.ComponentModel.IComponent);
			sbx200f.a();
			// An sbx200n thrown by any default call is swallowed. Defaults after the failing call
			// are then not applied, but construction continues. Exceptions of other types
			// propagate out of the constructor.
			try {
				// syncObj has to exist before the inner object, because it is passed to the inner
				// object's constructor.
				this.syncObj = new object();
				obj = new sbx200gg(this, this.syncObj);
				//Set default values for all properties
				this.obj.p(1);
				// The p(1) call above uses the same inner method as the CanonicalizationMethod
				// setter. From here on, each call matches one setter in this order:
				// ClaimedSigningTime, EmbedCertificateMethod, EnableXAdES, Encoding,
				// HashAlgorithm, IgnoreChainValidationErrors, InputFile, OfflineMode, OutputFile,
				// Profile, RevocationCheck, SignatureIndex, SignatureType, TimestampServer,
				// XAdESForm, XAdESVersion. The overload is picked by the literal's type: a("")
				// reaches the string overload, a(false) the bool one and a(0) the int one.
				// Changing a literal's type therefore silently retargets the call.
				this.obj.a("");
				this.obj.o(1);
				this.obj.a(false);
				this.obj.aw("");
				// Matches the "SHA256" DefaultValueAttribute on HashAlgorithm. The designer
				// compares current values against those attributes, so a default set here that
				// disagrees with the attribute makes a fresh instance look modified.
				this.obj.ax("SHA256");
				this.obj.c(false);
				this.obj.au("");
				this.obj.b(false);
				this.obj.av("");
				this.obj.c("");
				this.obj.d(1);
				this.obj.a(0);
				this.obj.n(1);
				this.obj.b("");
				this.obj.c(2);
				this.obj.b(3);
			} catch(sbx200n) {
			}

			// When sbx200r.d() returns true, the instance is marked as checked and the rtk
			// argument is ignored, not even stored. RuntimeLicense will then look up its own value
			// the first time it is read.
			if (sbx200r.d()) {
				this.rtk_pass = true;
				return;
			}

			// With a key, the check runs now against it and the key is passed on to sbx200f.a.
			// With null, rtk_pass stays false and the first action method runs the check with
			// this.rtk. That value is still null then unless RuntimeLicense was read or set first.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(923, typeof(Soapsigner), rtk);
				this.rtk_pass = true;
				sbx200f.a(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases lob before obj. lob is set to null so a repeated call skips it, but obj keeps
		/// its reference, so a repeated Dispose reaches obj.Dispose again.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Not forwarded to the inner object: the value is cached in rtk, and each new non-empty
		/// value is passed to sbx200f.a.
		/// </summary>
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[DefaultValueAttribute("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[CategoryAttribute("SOAPSigner")]
		public string RuntimeLicense {
			get {
				// A stored non-empty key returns at once, so the sbx200c.a lookup below repeats on
				// each read only until it yields a non-empty value.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				// Any exception from the lookup is swallowed. rtk then keeps its previous null or
				// empty value, and the getter falls through to return it or an empty string.
				try {
					// Receives the ref output of the lookup and is then discarded.
					int prod_id = 0;
					this.rtk = sbx200c.a(923, typeof(Soapsigner), ref prod_id);
				} catch(Exception) {
				}
				// Only a non-empty result is passed on, so an empty lookup result does not reach
				// sbx200f.a.
				if (!String.IsNullOrEmpty(this.rtk)) sbx200f.a(this.rtk);
				// Never returns null. For example, on an instance built without a key whose lookup
				// threw, rtk is null and the getter returns "".
				if (this.rtk != null) return this.rtk;
				return "";
			}
			set {
				// The one-character value "-" is a reset marker: it clears the cached key and
				// passes an empty string on. Reading the property afterwards runs a fresh lookup,
				// because rtk is then null.
				if (value == "-") {
					this.rtk = null;
					sbx200f.a("");
				} else if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx200f.a(this.rtk);
				} 
			}
		}

		/// <summary>
		/// Only the disposing path does any work; a call with false releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) MyDispose();
		}

		/// <summary>
		/// Public entry of the standard dispose pattern. SuppressFinalize tells the runtime not to
		/// run a finalizer for this instance afterwards.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		///<summary>
		/// Allows to work with underlying SBB component.
		///</summary>
		[DescriptionAttribute("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
		///<summary>
		/// Information about errors during signing.
		///</summary>
		[DescriptionAttribute("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		
		///<summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		///</summary>
		[DescriptionAttribute("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		
		///<summary>
		/// Reports the XML element that is currently being processed.
		///</summary>
		[DescriptionAttribute("Reports the XML element that is currently being processed.")]
		public event OnFormatElementHandler OnFormatElement;
		
		///<summary>
		/// Reports XML text that is currently being processed.
		///</summary>
		[DescriptionAttribute("Reports XML text that is currently being processed.")]
		public event OnFormatTextHandler OnFormatText;
		
		///<summary>
		/// This event notifies the application about an underlying control flow event.
		///</summary>
		[DescriptionAttribute("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		
		///<summary>
		/// Asks the application to resolve a reference.
		///</summary>
		[DescriptionAttribute("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;
		
		///<summary>
		/// This event is fired when a certificate should be stored along with a signature.
		///</summary>
		[DescriptionAttribute("This event is fired when a certificate should be stored along with a signature.")]
		public event OnStoreCertificateHandler OnStoreCertificate;
		
		///<summary>
		/// This event is fired when a CRL should be stored along with a signature.
		///</summary>
		[DescriptionAttribute("This event is fired when a CRL should be stored along with a signature.")]
		public event OnStoreCRLHandler OnStoreCRL;
		
		///<summary>
		/// This event is fired when a OCSP Response should be stored along with a signature.
		///</summary>
		[DescriptionAttribute("This event is fired when a OCSP Response should be stored along with a signature.")]
		public event OnStoreOCSPResponseHandler OnStoreOCSPResponse;
		
		///<summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		///</summary>
		[DescriptionAttribute("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		
		/// <summary>
		/// Each of these four is raised on the worker thread of the matching *Async task once it
		/// finishes, whether or not it failed. An sbx200n failure shows up as ErrorCode and
		/// Description on the args, not as an exception on the Task. Handlers therefore run off the
		/// caller's thread.
		/// </summary>
		public event OnSignCompletedHandler SignCompleted;
		public event OnSignExternalCompletedHandler SignExternalCompleted;
		public event OnTimestampCompletedHandler TimestampCompleted;
		public event OnUpgradeCompletedHandler UpgradeCompleted;
		///<summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		///</summary>
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both directions go to the inner object, not to the syncObj field: the getter reads
			// obj.ft(), and the setter goes through the sbx200t view of obj.
			get { return this.obj.ft(); }
			set { ((sbx200t)this.obj).h(value); } 
		}

		/// <summary>
		/// Public but hidden from editor completion, so code outside this class can raise the
		/// event. Without a subscriber it does nothing. A handler exception is wrapped in an
		/// sbx200n with code -1 and a message naming the event. That exception is reported to
		/// OnError when subscribed and then passed to the inner object through its sbx200t view.
		/// This method does not rethrow it itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				SoapsignerSupercoreInterceptEventArgs e = new SoapsignerSupercoreInterceptEventArgs();
				// The Charset is read from the inner object for every raised event, so it follows
				// the current inner setting rather than a value cached here.
				e.Charset = this.obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
			}
		}
		/// <summary>
		/// Unlike the other Fire methods, a throwing Error handler is not reported back to OnError,
		/// which would call the same failing handler again. The wrapped exception goes straight to
		/// the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SoapsignerErrorEventArgs e = new SoapsignerErrorEventArgs();
				e.Charset = this.obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					((sbx200t)obj).a(ex2);
				}
			}
		}
		/// <summary>
		/// signedData is an in/out slot: element 0 seeds e.SignedData and receives the handler's
		/// value afterwards. With a subscriber, the array must be non-null with at least one
		/// element, or the indexing throws before the handler runs. Without a subscriber, the array
		/// is not touched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SoapsignerExternalSignEventArgs e = new SoapsignerExternalSignEventArgs();
				e.Charset = this.obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				// Written back after the try/catch, so the handler's value is kept even when the
				// handler threw, as long as the call in the catch block returns.
				signedData[0] = e._SignedData;
			}
		}
		/// <summary>
		/// Both whitespace arrays are in/out slots read from and written to element 0. level, path
		/// and hasChildElements are inputs only. The arrays are touched only when a handler is
		/// attached, so without one the caller's values stay as they were.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
			if (OnFormatElement != null) {
				SoapsignerFormatElementEventArgs e = new SoapsignerFormatElementEventArgs();
				e.Charset = this.obj.ar();
				e._StartTagWhitespace = startTagWhitespace[0];
				e._EndTagWhitespace = endTagWhitespace[0];
				e._Level = level;
				e._Path = path;
				e._HasChildElements = hasChildElements;
				try {
					OnFormatElement(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				// Both slots are always written back, so the caller sees the args' final values
				// even when the handler changed neither.
				startTagWhitespace[0] = e._StartTagWhitespace;
				endTagWhitespace[0] = e._EndTagWhitespace;
			}
		}
		/// <summary>
		/// text[0] goes into e.Text and returns from it afterwards, so a handler can replace the
		/// text. textType, level and path are inputs only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatText(string[] text, int textType, int level, string path) {
			if (OnFormatText != null) {
				SoapsignerFormatTextEventArgs e = new SoapsignerFormatTextEventArgs();
				e.Charset = this.obj.ar();
				e._Text = text[0];
				e._TextType = textType;
				e._Level = level;
				e._Path = path;
				try {
					OnFormatText(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				// Runs after the catch block too, so text changed before a handler exception is
				// still returned.
				text[0] = e._Text;
			}
		}
		/// <summary>
		/// Input-only event: nothing is copied back, so the handler can only observe the two
		/// strings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SoapsignerNotificationEventArgs e = new SoapsignerNotificationEventArgs();
				e.Charset = this.obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
			}
		}
		/// <summary>
		/// Nothing is copied back after the handler returns. Any value the handler sets on the args
		/// stays on that object and is not returned through this method's parameters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(string URI, int referenceIndex) {
			if (OnResolveReference != null) {
				SoapsignerResolveReferenceEventArgs e = new SoapsignerResolveReferenceEventArgs();
				e.Charset = this.obj.ar();
				e._URI = URI;
				e._ReferenceIndex = referenceIndex;
				try {
					OnResolveReference(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
			}
		}
		/// <summary>
		/// URI[0] is an in/out slot. For example, with URI[0] empty and a handler setting e.URI to
		/// a location, URI[0] holds that location on return. With no handler, URI[0] keeps its
		/// empty value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreCertificate(byte[] cert, string[] URI) {
			if (OnStoreCertificate != null) {
				SoapsignerStoreCertificateEventArgs e = new SoapsignerStoreCertificateEventArgs();
				e.Charset = this.obj.ar();
				e._Cert = cert;
				e._URI = URI[0];
				try {
					OnStoreCertificate(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCertificate event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				URI[0] = e._URI;
			}
		}
		/// <summary>
		/// Same in/out handling of URI[0] as FireStoreCertificate, with a CRL in place of a
		/// certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreCRL(byte[] CRL, string[] URI) {
			if (OnStoreCRL != null) {
				SoapsignerStoreCRLEventArgs e = new SoapsignerStoreCRLEventArgs();
				e.Charset = this.obj.ar();
				e._CRL = CRL;
				e._URI = URI[0];
				try {
					OnStoreCRL(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the StoreCRL event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				URI[0] = e._URI;
			}
		}
		/// <summary>
		/// Same in/out handling of URI[0] as FireStoreCertificate, with an OCSP response in place
		/// of a certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI) {
			if (OnStoreOCSPResponse != null) {
				SoapsignerStoreOCSPResponseEventArgs e = new SoapsignerStoreOCSPResponseEventArgs();
				e.Charset = this.obj.ar();
				e._OCSPResponse = OCSPResponse;
				e._URI = URI[0];
				try {
					OnStoreOCSPResponse(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the StoreOCSPResponse event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				URI[0] = e._URI;
			}
		}
		/// <summary>
		/// accept[0] is both the starting decision and the result. For example, if it arrives false
		/// and the handler sets e.Accept to true, accept[0] is true on return. With no subscriber,
		/// it stays false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				SoapsignerTLSCertValidateEventArgs e = new SoapsignerTLSCertValidateEventArgs();
				e.Charset = this.obj.ar();
				e._ServerHostname = serverHostname;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex) {
					sbx200n ex2 = new sbx200n(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) {
						SoapsignerErrorEventArgs err_e = new SoapsignerErrorEventArgs();
						err_e._ErrorCode = ex2.a();
						err_e._Description = ex2.b();
						OnError(this, err_e);
					}
					((sbx200t)obj).a(ex2);
				}
				// Written back after the catch block, so a handler that sets Accept and then
				// throws still has its decision returned.
				accept[0] = e._Accept;
			}
		}


		///<summary>
		/// The certificates that must be rejected as trust anchors.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each read wraps the inner list in a new CertificateList, so two reads give two
			// distinct wrapper objects. A null inner list reads as null. sbx200n errors surface as
			// SecureBlackboxException for list properties like this one, whereas scalar properties
			// use SecureBlackboxSoapsignerException.
			get {
				try {
					sbx200u val = this.obj.r();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			// Null is passed on as null. Otherwise the list's underlying object, not the wrapper,
			// is handed to the inner object.
			set {
				try {
					this.obj.c((value != null) ? (sbx200u )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Provides access to external signing and DC parameters.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			// There is no setter, so settings are changed through the object returned here. Each
			// read builds a new ExternalCrypto around the inner value.
			get {
				try {
					sbx200ab val = this.obj.d5();
					return (val != null) ? new ExternalCrypto(val) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}
		/// <summary>
		/// The designer finds ShouldSerialize&lt;PropertyName&gt; methods by reflection. Returning
		/// false keeps this nested settings object out of generated code, even though the property
		/// is marked for Content serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		///<summary>
		/// Additional certificates for chain validation.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			// Same wrap and unwrap pattern as BlockedCertificates, backed by obj.p() and
			// obj.b(...).
			get {
				try {
					sbx200u val = this.obj.p();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.b((value != null) ? (sbx200u )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Additional CRLs for chain validation.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			// Same pattern with CRLList and sbx200ac. The setter's cast picks the sbx200ac
			// overload of obj.a at compile time.
			get {
				try {
					sbx200ac val = this.obj.s();
					return (val != null) ? new CRLList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.a((value != null) ? (sbx200ac )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Additional OCSP responses for chain validation.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			// Same pattern with OCSPResponseList and sbx200ad. The cast picks the sbx200ad
			// overload of obj.a, distinct from the ones used by KnownCRLs and TrustedCertificates.
			get {
				try {
					sbx200ad val = this.obj.t();
					return (val != null) ? new OCSPResponseList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.a((value != null) ? (sbx200ad )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// The proxy server settings.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			// Read-only: proxy settings are changed through the returned ProxySettings, which is
			// built anew on each read.
			get {
				try {
					sbx200ae val = this.obj.a0();
					return (val != null) ? new ProxySettings(val) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}
		/// <summary>
		/// Returning false keeps the proxy settings out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }

		///<summary>
		/// A list of references to the data to be signed.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("A list of references to the data to be signed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public XMLReferenceList References {
			// The setter goes through the sbx200gc view of obj. The sbx200gd argument type selects
			// the list-setting overload there.
			get {
				try {
					sbx200gd val = this.obj.dq();
					return (val != null) ? new XMLReferenceList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					((sbx200gc)this.obj).a((value != null) ? (sbx200gd )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// The certificate to be used for signing.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SigningCertificate {
			// Wraps the inner sbx200w in a new Certificate on each read. The setter passes
			// Certificate.Unwrap() rather than GetUnderlyingObject, and passes null to clear.
			get {
				try {
					sbx200w val = this.obj.dl();
					return (val != null) ? new Certificate(val) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					((sbx200gc)this.obj).a((value != null) ? value.Unwrap() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}
		/// <summary>
		/// Returns true only while a certificate is set. Evaluating it reads the property, so it
		/// builds a wrapper each time and can throw SecureBlackboxSoapsignerException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

		///<summary>
		/// The signing certificate chain.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList SigningChain {
			// Same wrap and unwrap pattern as the other certificate lists, backed by obj.dm() and
			// obj.i(...).
			get {
				try {
					sbx200u val = this.obj.dm();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.i((value != null) ? (sbx200u )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Manages network connection settings.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			// Read-only: socket options are changed through the returned SocketSettings.
			get {
				try {
					sbx200af val = this.obj.a1();
					return (val != null) ? new SocketSettings(val) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}
		/// <summary>
		/// Returning false keeps the socket settings out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		///<summary>
		/// The TLS client certificate chain.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain {
			// Same wrap and unwrap pattern, backed by obj.a3() and obj.d(...).
			get {
				try {
					sbx200u val = this.obj.a3();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.d((value != null) ? (sbx200u )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// The TLS server's certificate chain.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			// Read-only. Unlike every other list property here, it passes true as the second
			// constructor argument, and it uses Visible rather than Content for designer
			// serialization.
			get {
				try {
					sbx200u val = this.obj.a6();
					return (val != null) ? new CertificateList(val, true, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Manages TLS layer settings.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			// Read-only: TLS options are changed through the returned TLSSettings.
			get {
				try {
					sbx200ag val = this.obj.a2();
					return (val != null) ? new TLSSettings(val) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}
		/// <summary>
		/// Returning false keeps the TLS settings out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		///<summary>
		/// A list of trusted certificates for chain validation.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			// The setter's cast picks the sbx200u overload of obj.a. An underlying object of
			// another type throws InvalidCastException, which is not an sbx200n and so escapes
			// unwrapped.
			get {
				try {
					sbx200u val = this.obj.o();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					this.obj.a((value != null) ? (sbx200u )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Specifies namespaces for XPath expression.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Specifies namespaces for XPath expression.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public XMLNamespaceList XPathNamespaces {
			// The setter goes through the sbx200gc view, where the sbx200ge argument type picks
			// the overload.
			get {
				try {
					sbx200ge val = this.obj.di();
					return (val != null) ? new XMLNamespaceList(val, false, 0) : null;
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					((sbx200gc)this.obj).a((value != null) ? (sbx200ge )value.GetUnderlyingObject() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

		///<summary>
		/// Specifies XML canonicalization method to use.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies XML canonicalization method to use.")]
		[DefaultValueAttribute(SoapsignerCanonicalizationMethods.cxcmCanon)]
		[BrowsableAttribute(true)]
		public SoapsignerCanonicalizationMethods CanonicalizationMethod {
			// The int from obj.dn() is cast to the enum without a range check, so a number with no
			// named member comes back as that number. The setter likewise passes any int on, named
			// or not.
			get {
				try {
					return (SoapsignerCanonicalizationMethods)this.obj.dn();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.p((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The details of a certificate chain validation outcome.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The details of a certificate chain validation outcome.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ChainValidationDetails {
			// Raw int from the inner object with no conversion. Read-only, so it only reflects the
			// last validation the inner object ran.
			get {
				try {
					return this.obj.v();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DefaultValue(SoapsignerChainValidationResults.cvtValid)]
		[ReadOnly(true)]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("The general outcome of a certificate chain validation routine. Use ChainValidationDetails to get information about the reasons that contributed to the validation result.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SoapsignerChainValidationResults ChainValidationResult {
			// Unchecked cast of obj.u() to the enum, as with the other enum properties.
			get {
				try {
					return (SoapsignerChainValidationResults)this.obj.u();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The signing time from the signer's computer.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("The signing time from the signer's computer.")]
		[DefaultValueAttribute("")]
		public string ClaimedSigningTime {
			// Plain string pass-through. The setter reaches the string overload of obj.a, the same
			// one the constructor uses with "".
			get {
				try {
					return this.obj.h();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Controls the certificate disposition within the signature.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Controls the certificate disposition within the signature.")]
		[DefaultValueAttribute(SoapsignerEmbedCertificateMethods.cwecInBinarySecurityToken)]
		[BrowsableAttribute(true)]
		public SoapsignerEmbedCertificateMethods EmbedCertificateMethod {
			// Enum over obj.dk(). The setter uses obj.o(int), the same method the constructor
			// calls with 1.
			get {
				try {
					return (SoapsignerEmbedCertificateMethods)this.obj.dk();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.o((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies if an advanced signature (XAdES) will be produced.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies if an advanced signature (XAdES) will be produced.")]
		[DefaultValueAttribute(false)]
		[BrowsableAttribute(true)]
		public bool EnableXAdES {
			// Getter reads obj.e(). The setter reaches the bool overload of obj.a.
			get {
				try {
					return this.obj.e();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies XML encoding.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies XML encoding.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		public string Encoding {
			// String pass-through to obj.dh() and obj.aw(...). An empty string is the constructor
			// default.
			get {
				try {
					return this.obj.dh();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.aw(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies the hash algorithm to be used.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies the hash algorithm to be used.")]
		[DefaultValueAttribute("SHA256")]
		[BrowsableAttribute(true)]
		public string HashAlgorithm {
			// @do escapes the C# keyword do so that it can be used as a method name.
			get {
				try {
					return this.obj.@do();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.ax(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Makes the component tolerant to chain validation errors.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Makes the component tolerant to chain validation errors.")]
		[DefaultValueAttribute(false)]
		[BrowsableAttribute(true)]
		public bool IgnoreChainValidationErrors {
			// Bool pass-through via obj.m() and the bool overload of obj.c.
			get {
				try {
					return this.obj.m();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.c(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Use this property to pass the input to component in the byte array form.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Use this property to pass the input to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			// Returns whatever obj.df() returns, and may be null.
			get {
				try {
					return this.obj.df();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					// The setter stores a clone, so later edits to the caller's array do not
					// change the input. Null is passed on unchanged.
					this.obj.c((value != null) ? (byte[] )value.Clone() : null);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies the SOAP message to be signed.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Specifies the SOAP message to be signed.")]
		[DefaultValueAttribute("")]
		public string InputFile {
			// String pass-through via obj.db() and obj.au(...).
			get {
				try {
					return this.obj.db();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.au(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// A stream containing the SOAP message to be signed.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("A stream containing the SOAP message to be signed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValueAttribute(null)]
		public Stream InputStream {
			// The stream is handed over as given: this wrapper neither opens, positions nor
			// disposes it.
			get {
				try {
					return this.obj.dd();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					((sbx200gc)this.obj).a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Switches the component to the offline mode.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Switches the component to the offline mode.")]
		[DefaultValueAttribute(false)]
		[BrowsableAttribute(true)]
		public bool OfflineMode {
			// Bool pass-through via obj.k() and the bool overload of obj.b.
			get {
				try {
					return this.obj.k();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.b(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Use this property to read the output the component object has produced.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			// Read-only. Returns obj.dg() directly, with no clone taken here.
			get {
				try {
					return this.obj.dg();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// A file where the signed SOAP message will be saved.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("A file where the signed SOAP message will be saved.")]
		[DefaultValueAttribute("")]
		public string OutputFile {
			// String pass-through via obj.dc() and obj.av(...).
			get {
				try {
					return this.obj.dc();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.av(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// A stream to write the signed SOAP message to.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("A stream to write the signed SOAP message to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValueAttribute(null)]
		public Stream OutputStream {
			// Like InputStream, the stream is passed through the sbx200gc view, and this wrapper
			// does not manage its lifetime.
			get {
				try {
					return this.obj.de();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					((sbx200gc)this.obj).b(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies a pre-defined profile to apply when creating the signature.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		public string Profile {
			// String pass-through via obj.x() and the string overload of obj.c.
			get {
				try {
					return this.obj.x();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.c(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies the kind(s) of revocation check to perform.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies the kind(s) of revocation check to perform.")]
		[DefaultValueAttribute(SoapsignerRevocationChecks.crcAuto)]
		[BrowsableAttribute(true)]
		public SoapsignerRevocationChecks RevocationCheck {
			// Enum over obj.n(), with the same unchecked casts in both directions as the other
			// enum properties.
			get {
				try {
					return (SoapsignerRevocationChecks)this.obj.n();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.d((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The index of the signature to update.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("The index of the signature to update.")]
		[DefaultValueAttribute(0)]
		public int SignatureIndex {
			// No bounds check happens in this wrapper: any int, negative included, is passed to
			// the int overload of obj.a.
			get {
				try {
					return this.obj.c();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.a(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The SOAP signature type to use.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("The SOAP signature type to use.")]
		[DefaultValueAttribute(SoapsignerSignatureTypes.sstWSSSignature)]
		[BrowsableAttribute(true)]
		public SoapsignerSignatureTypes SignatureType {
			// Enum over obj.dj(). The setter uses obj.n(int).
			get {
				try {
					return (SoapsignerSignatureTypes)this.obj.dj();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.n((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// The address of the timestamping server.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("The address of the timestamping server.")]
		[DefaultValueAttribute("")]
		[BrowsableAttribute(true)]
		public string TimestampServer {
			// String pass-through via obj.j() and the string overload of obj.b.
			get {
				try {
					return this.obj.j();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.b(value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Contains the complete log of the certificate validation routine.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[ReadOnly(true)]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Contains the complete log of the certificate validation routine.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public string ValidationLog {
			// Read-only string from obj.w().
			get {
				try {
					return this.obj.w();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies which form of XAdES should be produced.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DescriptionAttribute("Specifies which form of XAdES should be produced.")]
		[DefaultValueAttribute(SoapsignerXAdESForms.xafBES)]
		[BrowsableAttribute(true)]
		public SoapsignerXAdESForms XAdESForm {
			// Enum over obj.g(). The setter uses the int overload of obj.c.
			get {
				try {
					return (SoapsignerXAdESForms)this.obj.g();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.c((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Specifies XAdES version.
		///</summary>
		[CategoryAttribute("SOAPSigner")]
		[DefaultValueAttribute(SoapsignerXAdESVersions.xav132)]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("Specifies XAdES version.")]
		public SoapsignerXAdESVersions XAdESVersion {
			// Enum over obj.f(). The setter uses the int overload of obj.b.
			get {
				try {
					return (SoapsignerXAdESVersions)this.obj.f();
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
			set {
				try {
					this.obj.b((int)value);
				}
				catch(sbx200n ex) {
					throw new SecureBlackboxSoapsignerException(ex);
				}
			}
		}

		///<summary>
		/// Adds a reference to a WSS message bodies.
		///</summary>
		///<remarks>
		/// This method is used to reference WS message bodies. Use customId and autoGenerateId arguments to manage ID attribute values of the target message bodies.
		///</remarks>
		public void AddBodyReference(string customId, bool autoGenerateId) {
			// Every action method opens with this check. It runs outside the try, so an exception
			// from sbx200c.a propagates unwrapped and leaves rtk_pass false, and the check repeats
			// on the next call.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			// The sbx200gc view picks the (string, bool) overload. AddReference uses (string,
			// string, bool), and AddDataReference uses (string, byte[]).
			try {
				((sbx200gc)this.obj).a(customId, autoGenerateId);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Adds a detached data reference.
		///</summary>
		///<remarks>
		/// This method is used to add external data to the list of signature references. Use this method for sign/verify operations with detached data. Specify dataURI and associated data arguments to reference the data being signed.
		///</remarks>
		public void AddDataReference(string dataURI, byte[] data) {
			// Same one-time check, followed by the (string, byte[]) overload on the sbx200gc view.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				((sbx200gc)this.obj).a(dataURI, data);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Adds a reference to a WSS message element.
		///</summary>
		///<remarks>
		/// This method is used to reference header or body elements in a WSS message. Specify XPath query to select the element using targetXmlElement argument. Use customId and autoGenerateId arguments to manage ID attribute values of the target message elements. 
		///</remarks>
		public void AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
			// Same one-time check, followed by the three-argument overload on the sbx200gc view.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				((sbx200gc)this.obj).a(targetXmlElement, customId, autoGenerateId);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Sets or retrieves a configuration setting.
		///</summary>
		///<remarks>
		/// This method is provided for fine-tuning the component's configuration and to access check-specific settings. 
		///</remarks>
		public string Config(string configurationString) {
			// The check runs before the NodeID branch, so even that query triggers it.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			// Only the exact, case-sensitive key "NodeID" is answered by sbx200d.a() without
			// reaching the inner object. Every other string, null included, goes to obj.ce. For
			// example, "nodeid" is not intercepted.
			if (configurationString == "NodeID") return sbx200d.a();
			try {
				return this.obj.ce(configurationString);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Retrieves signing results from a remote server.
		///</summary>
		///<remarks>
		/// This method is used to get signing results from the previously initated remote/external signing session.
		///</remarks>
		public string ExtractAsyncData(string asyncReply) {
			// Same check, then passes the reply string to obj.bj and returns its result unchanged.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.bj(asyncReply);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Creates a new WSS or SAML signature.
		///</summary>
		///<remarks>
		/// Sign creates a WSS or SAML signature. Both data and signature are saved to OutputFile specified.
		///</remarks>
		public void Sign() {
			// Synchronous counterpart of SignAsync. It does not read or set asyncMethodName, so it
			// runs even while an *Async call is pending.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.ek();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		/// <summary>
		/// The check, the guard and the name assignment all run on the caller's thread before the
		/// task exists. A second call made before the first finishes therefore throws
		/// InvalidOperationException at once, not through the Task.
		/// </summary>
		public Task SignAsync() {
		if (!rtk_pass) {
			sbx200c.a(923, typeof(Soapsigner), this.rtk);
			this.rtk_pass = true;
		}
		// The guard is shared by all four *Async methods. For example, TimestampAsync called while
		// SignAsync runs is refused with a message naming 'SignAsync'.
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "SignAsync";
		// Task.Factory.StartNew schedules on TaskScheduler.Current, which is the default thread
		// pool unless it is called from a task running on another scheduler.
		return Task.Factory.StartNew(() => {
			sbx200n ex_ = null;
			// An sbx200n is captured rather than thrown, so the returned Task completes normally
			// and the failure reaches callers only through SignCompleted. Other exception types
			// are not caught: the finally block still runs, and then the Task ends in the Faulted
			// state.
			try {
				this.obj.ek();
			}catch(sbx200n ex) {
				ex_ = ex;
			}finally {
				// Cleared before SignCompleted is raised, so a handler may start another
				// asynchronous call on this instance.
				asyncMethodName = "";
				// Without a subscriber, an sbx200n failure is not reported anywhere, because the
				// Task still completes successfully.
				if (SignCompleted != null) {
  					SoapsignerAsyncCompletedEventArgs e = new SoapsignerAsyncCompletedEventArgs();
					// On success, the args are created with no error code or description set.
					if (ex_ != null) {
						e._ErrorCode = ex_.a();
						e._Description = ex_.b();
					}
					SignCompleted(this, e);
				}
			}
		});
		}

		///<summary>
		/// Initiates remote signing.
		///</summary>
		///<remarks>
		/// SignAsyncBegin initiates a remote signing session. The session can be completed with the SignAsyncEnd method, using the reply provided by SignAsyncBegin..
		///</remarks>
		public string SignAsyncBegin() {
			// Runs synchronously and does not touch asyncMethodName, so a pending *Async call does
			// not block it. The inner object's string is returned unchanged.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.em();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Processes the remote signing results.
		///</summary>
		///<remarks>
		/// SignAsyncEnd completes the remote/external signing session. It should be preceded by a SignAsyncBegin call.
		///</remarks>
		public void SignAsyncEnd(string asyncReply) {
			// Synchronous. It passes the reply to obj.bi, and an sbx200n from there surfaces as
			// SecureBlackboxSoapsignerException.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.bi(asyncReply);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		///<summary>
		/// Calculates the signature remotely.
		///</summary>
		///<remarks>
		/// A variation of the Sign method, executes remote/external signing sessions. Incapsulates the calls to SignAsyncBegin and SignAsyncEnd: initiates remote signing session, gets data to sign from the signing server, signs the data, sends the results back to the server, retrieves the signing results and updates the local state accordingly. This method is usually preferable if the user machine has a proper network connection and all major remote signing parameters were configured beforehand.
		///</remarks>
		public void SignExternal() {
			// Synchronous counterpart of SignExternalAsync, calling obj.el() directly.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.el();
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		/// <summary>
		/// Same shape as SignAsync, but it calls obj.el() and raises SignExternalCompleted. It is
		/// refused while any of the four *Async methods is pending.
		/// </summary>
		public Task SignExternalAsync() {
		if (!rtk_pass) {
			sbx200c.a(923, typeof(Soapsigner), this.rtk);
			this.rtk_pass = true;
		}
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "SignExternalAsync";
		return Task.Factory.StartNew(() => {
			sbx200n ex_ = null;
			try {
				this.obj.el();
			}catch(sbx200n ex) {
				ex_ = ex;
			}finally {
				asyncMethodName = "";
				if (SignExternalCompleted != null) {
  					SoapsignerAsyncCompletedEventArgs e = new SoapsignerAsyncCompletedEventArgs();
					if (ex_ != null) {
						e._ErrorCode = ex_.a();
						e._Description = ex_.b();
					}
					SignExternalCompleted(this, e);
				}
			}
		});
		}

		///<summary>
		/// Timestamps the signature.
		///</summary>
		///<remarks>
		/// Use this method to timestamp the signature. Before calling this method make sure to set the TimestampServer property appropriately.
		///</remarks>
		public void Timestamp(int timestampType) {
			// timestampType is passed to obj.g without validation.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.g(timestampType);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		/// <summary>
		/// timestampType is captured by the lambda, so the worker uses the value given at call
		/// time. Completion is reported through TimestampCompleted, as in SignAsync.
		/// </summary>
		public Task TimestampAsync(int timestampType) {
		if (!rtk_pass) {
			sbx200c.a(923, typeof(Soapsigner), this.rtk);
			this.rtk_pass = true;
		}
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "TimestampAsync";
		return Task.Factory.StartNew(() => {
			sbx200n ex_ = null;
			try {
				this.obj.g(timestampType);
			}catch(sbx200n ex) {
				ex_ = ex;
			}finally {
				asyncMethodName = "";
				if (TimestampCompleted != null) {
  					SoapsignerAsyncCompletedEventArgs e = new SoapsignerAsyncCompletedEventArgs();
					if (ex_ != null) {
						e._ErrorCode = ex_.a();
						e._Description = ex_.b();
					}
					TimestampCompleted(this, e);
				}
			}
		});
		}

		///<summary>
		/// Upgrades the signature into a specific signature profile.
		///</summary>
		///<remarks>
		/// Use this method to change the signature's form. The input should contain a valid signature before this method is called.
		///</remarks>
		public void Upgrade(int toForm) {
			// toForm is passed to obj.i without validation. The synchronous call does not consult
			// asyncMethodName.
			if (!rtk_pass) {
				sbx200c.a(923, typeof(Soapsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.i(toForm);
			}
			catch(sbx200n ex) {
				throw new SecureBlackboxSoapsignerException(ex);
			}
		}

		/// <summary>
		/// Same shape as TimestampAsync: toForm is captured, obj.i runs on the worker, and
		/// UpgradeCompleted carries any sbx200n error code and description.
		/// </summary>
		public Task UpgradeAsync(int toForm) {
		if (!rtk_pass) {
			sbx200c.a(923, typeof(Soapsigner), this.rtk);
			this.rtk_pass = true;
		}
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "UpgradeAsync";
		return Task.Factory.StartNew(() => {
			sbx200n ex_ = null;
			try {
				this.obj.i(toForm);
			}catch(sbx200n ex) {
				ex_ = ex;
			}finally {
				asyncMethodName = "";
				if (UpgradeCompleted != null) {
  					SoapsignerAsyncCompletedEventArgs e = new SoapsignerAsyncCompletedEventArgs();
					if (ex_ != null) {
						e._ErrorCode = ex_.a();
						e._Description = ex_.b();
					}
					UpgradeCompleted(this, e);
				}
			}
		});
		}

	}
}
