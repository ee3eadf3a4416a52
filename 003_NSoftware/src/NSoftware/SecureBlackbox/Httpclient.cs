/*
 * Wraps one inner HTTP client object, obj, in a component-style public class. Most properties and
 * every request method forward to obj inside a try block that rethrows sbx200n as
 * SecureBlackboxException for list-valued properties, or as SecureBlackboxHttpclientException for
 * everything else. The public Fire methods, hidden from code editors, are the entry points through
 * which events reach the application: each builds an argument object, runs the handler, routes a
 * handler exception to OnError and to obj, and copies back values passed through single-element
 * arrays. Request methods come in synchronous and Task-returning pairs, and asyncMethodName allows
 * only one pending async call per instance. Config and each request method first run sbx200c.a
 * once per instance, unless the constructor already set rtk_pass.
 */
using System;
namespace nsoftware.SecureBlackbox{
	using System.ComponentModel;
	using System.IO;

/// <summary>
///   The Httpclient class implementing basic HTTP functionality.
/// </summary>
/// <remarks>
///   The <b>Httpclient</b> class implements a subset of HTTP protocol making
///   possible transfer of web resources.
/// </remarks>
public class Httpclient : System.IDisposable, sbx200b2, sbx200b3, nsoftware.SecureBlackbox.sbx200p {
	/// <summary>
	/// The inner object that every forwarding member uses. The constructor creates it with this
	/// instance and syncObj, and it can stay null if that creation throws sbx200n.
	/// </summary>
	private sbx200b4 obj;
	/// <summary>
	/// A fresh object per instance, handed to the inner object at construction. SyncRoot reads
	/// through the inner object and does not return this field directly.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// The key passed to sbx200c.a and sbx200f.a. The string constructor or the RuntimeLicense
	/// setter sets it, and the RuntimeLicense getter fills it lazily when it is empty.
	/// </summary>
	private string rtk = null;
	/// <summary>
	/// Once true, the sbx200c.a step at the top of Config and of each request method is skipped. It
	/// is set by the constructor, or by the first such call whose sbx200c.a returns without
	/// throwing.
	/// </summary>
	private bool rtk_pass = false;
	private static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;
	private static object GetHttpContextBase() {
		return null;
	}

	/// <summary>
	/// Any exception from the lookup is swallowed and turned into null, so callers never see a
	/// failure from here.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}

	private System.ComponentModel.License lob = null;
	// events
	/// <summary>
	/// Fired when the server's TLS certificate has to be validated.
	/// </summary>
	public delegate void OnCertificateValidateHandler(object sender, HttpclientCertificateValidateEventArgs e);
	/// <summary>
	/// Each public event below has a matching public Fire method that raises it. The Description
	/// attributes only feed design-time property grids and do not change runtime behavior.
	/// </summary>
	[Description("Fires when the server's TLS certificate has to be validated.")]
	public event OnCertificateValidateHandler OnCertificateValidate;

	/// <summary>
	/// Fired to report a received cookie.
	/// </summary>
	public delegate void OnCookieHandler(object sender, HttpclientCookieEventArgs e);
	[Description("Fired to report a received cookie.")]
	public event OnCookieHandler OnCookie;

	/// <summary>
	/// Marks the start of the incoming HTML document or file.
	/// </summary>
	public delegate void OnDocumentBeginHandler(object sender, HttpclientDocumentBeginEventArgs e);
	[Description("Marks the start of the incoming HTML document or file.")]
	public event OnDocumentBeginHandler OnDocumentBegin;

	/// <summary>
	/// Marks the successful receipt of the incoming HTML document or file.
	/// </summary>
	public delegate void OnDocumentEndHandler(object sender, HttpclientDocumentEndEventArgs e);
	[Description("Marks the successful receipt of the incoming HTML document or file.")]
	public event OnDocumentEndHandler OnDocumentEnd;

	/// <summary>
	/// Requests a portion of data to be uploaded from the application.
	/// </summary>
	public delegate void OnDynamicDataNeededHandler(object sender, HttpclientDynamicDataNeededEventArgs e);
	[Description("Requests a portion of data to be uploaded from the application.")]
	public event OnDynamicDataNeededHandler OnDynamicDataNeeded;

	/// <summary>
	/// Information about errors during data delivery.
	/// </summary>
	public delegate void OnErrorHandler(object sender, HttpclientErrorEventArgs e);
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;

	/// <summary>
	/// Handles remote or external signing initiated by the SignExternal method or other source.
	/// </summary>
	/// <remarks>
	/// An application that subscribes to this event can perform remote (or any other fashion)
	/// signing of the provided data and return the resulting signature value back.
	/// </remarks>
	public delegate void OnExternalSignHandler(object sender, HttpclientExternalSignEventArgs e);
	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;

	/// <summary>
	/// Fires when the request headers have been formed and are about to be sent to the server.
	/// </summary>
	public delegate void OnHeadersPreparedHandler(object sender, HttpclientHeadersPreparedEventArgs e);
	[Description("Fires when the request headers have been formed and are about to be sent to the server.")]
	public event OnHeadersPreparedHandler OnHeadersPrepared;

	/// <summary>
	/// Fires when the HTTP response headers have just been received from the server.
	/// </summary>
	public delegate void OnHeadersReceivedHandler(object sender, HttpclientHeadersReceivedEventArgs e);
	[Description("Fires when the HTTP response headers have just been received from the server.")]
	public event OnHeadersReceivedHandler OnHeadersReceived;

	/// <summary>
	/// This event notifies the application about an underlying control flow event.
	/// </summary>
	public delegate void OnNotificationHandler(object sender, HttpclientNotificationEventArgs e);
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	/// <summary>
	/// Fires periodically during the data transfer.
	/// </summary>
	public delegate void OnProgressHandler(object sender, HttpclientProgressEventArgs e);
	[Description("Fires periodically during the data transfer.")]
	public event OnProgressHandler OnProgress;

	/// <summary>
	/// Fires when the server suggests a redirect.
	/// </summary>
	public delegate void OnRedirectionHandler(object sender, HttpclientRedirectionEventArgs e);
	[Description("Fires when the server suggests a redirect.")]
	public event OnRedirectionHandler OnRedirection;

	/// <summary>Allows to work with underlying SBB component.</summary>
	public delegate void OnSupercoreInterceptHandler(object sender, HttpclientSupercoreInterceptEventArgs e);
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	/// <summary>Completion event for Delete.</summary>
	public delegate void OnDeleteCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	/// <summary>
	/// Each completion event is raised on a worker task by the matching Async method, after
	/// asyncMethodName has been cleared. ErrorCode and Description are filled only when the inner
	/// call threw sbx200n.
	/// </summary>
	public event OnDeleteCompletedHandler DeleteCompleted;

	/// <summary>Completion event for Get.</summary>
	public delegate void OnGetCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnGetCompletedHandler GetCompleted;

	/// <summary>Completion event for GetBytes.</summary>
	public delegate void OnGetBytesCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnGetBytesCompletedHandler GetBytesCompleted;

	/// <summary>Completion event for GetFile.</summary>
	public delegate void OnGetFileCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnGetFileCompletedHandler GetFileCompleted;

	/// <summary>Completion event for GetStream.</summary>
	public delegate void OnGetStreamCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnGetStreamCompletedHandler GetStreamCompleted;

	/// <summary>Completion event for Head.</summary>
	public delegate void OnHeadCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnHeadCompletedHandler HeadCompleted;

	/// <summary>Completion event for Options.</summary>
	public delegate void OnOptionsCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnOptionsCompletedHandler OptionsCompleted;

	/// <summary>Completion event for Post.</summary>
	public delegate void OnPostCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPostCompletedHandler PostCompleted;

	/// <summary>Completion event for PostBytes.</summary>
	public delegate void OnPostBytesCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPostBytesCompletedHandler PostBytesCompleted;

	/// <summary>Completion event for PostFile.</summary>
	public delegate void OnPostFileCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPostFileCompletedHandler PostFileCompleted;

	/// <summary>Completion event for PostStream.</summary>
	public delegate void OnPostStreamCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPostStreamCompletedHandler PostStreamCompleted;

	/// <summary>Completion event for PostWebForm.</summary>
	public delegate void OnPostWebFormCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPostWebFormCompletedHandler PostWebFormCompleted;

	/// <summary>Completion event for Put.</summary>
	public delegate void OnPutCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPutCompletedHandler PutCompleted;

	/// <summary>Completion event for PutBytes.</summary>
	public delegate void OnPutBytesCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPutBytesCompletedHandler PutBytesCompleted;

	/// <summary>Completion event for PutFile.</summary>
	public delegate void OnPutFileCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPutFileCompletedHandler PutFileCompleted;

	/// <summary>Completion event for PutStream.</summary>
	public delegate void OnPutStreamCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnPutStreamCompletedHandler PutStreamCompleted;

	/// <summary>Completion event for Trace.</summary>
	public delegate void OnTraceCompletedHandler(object sender, HttpclientAsyncCompletedEventArgs e);
	public event OnTraceCompletedHandler TraceCompleted;

	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		// Both accessors go through the inner object, and the setter views obj as sbx200t. Unlike
		// most properties here, neither accessor converts sbx200n into a SecureBlackbox exception
		// type.
		get { return this.obj.ft(); }
		set { ((sbx200t)obj).h(value); }
	}
	/// <summary>Allows to work with underlying SBB component.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		// All Fire methods share this shape. With no handler attached they return at once without
		// building arguments, so any array parameters keep exactly the values the caller put in
		// them.
		if (OnSupercoreIntercept != null) {
			HttpclientSupercoreInterceptEventArgs e = new HttpclientSupercoreInterceptEventArgs();
			// Charset is copied from the inner object's current value into every argument object
			// the Fire methods build, at the moment the event fires.
			e.Charset = this.obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			// A handler exception never escapes. It is wrapped in sbx200n with -1 and a message
			// naming the event, reported to OnError if anything is attached, and then passed to
			// the inner object.
			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				// This hand-off to the inner object happens whether or not OnError has a
				// subscriber.
				this.obj.a(se);
			}
		}
	}

	/// <summary>Fires when the server's TLS certificate has to be validated.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireCertificateValidate(string address, bool[] accept) {
		// accept is a one-element in/out array. Its first element seeds e.Accept, and it receives
		// the handler's final value when the handler returns.
		if (OnCertificateValidate != null) {
			HttpclientCertificateValidateEventArgs e = new HttpclientCertificateValidateEventArgs();
			e.Charset = this.obj.ar();
			e._Address = address;
			// accept must hold at least one element. An empty array throws
			// IndexOutOfRangeException here, before the handler runs.
			e._Accept = accept[0];
			try {
				OnCertificateValidate(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
			// Written back even when the handler threw, so a change it made before failing still
			// counts.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Fired to report a received cookie.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireCookie(string cookieText) {
		// cookieText is copied in as received, and nothing is read back from the arguments
		// afterwards.
		if (OnCookie != null) {
			HttpclientCookieEventArgs e = new HttpclientCookieEventArgs();
			e.Charset = this.obj.ar();
			e._CookieText = cookieText;
			try {
				OnCookie(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Marks the start of the incoming HTML document or file.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireDocumentBegin() {
		// The arguments carry only Charset, so handlers learn nothing but the timing of this point
		// in the transfer.
		if (OnDocumentBegin != null) {
			HttpclientDocumentBeginEventArgs e = new HttpclientDocumentBeginEventArgs();
			e.Charset = this.obj.ar();
			try {
				OnDocumentBegin(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Marks the successful receipt of the incoming HTML document or file.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireDocumentEnd() {
		// Same shape as FireDocumentBegin, with only Charset in the arguments.
		if (OnDocumentEnd != null) {
			HttpclientDocumentEndEventArgs e = new HttpclientDocumentEndEventArgs();
			e.Charset = this.obj.ar();
			try {
				OnDocumentEnd(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Requests a portion of data to be uploaded from the application.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireDynamicDataNeeded(int bytesNeeded) {
		// bytesNeeded is copied in and no value is read back from the arguments here. The
		// DynamicData property is the shown route for handing bytes to the inner object.
		if (OnDynamicDataNeeded != null) {
			HttpclientDynamicDataNeededEventArgs e = new HttpclientDynamicDataNeededEventArgs();
			e.Charset = this.obj.ar();
			e._BytesNeeded = bytesNeeded;
			try {
				OnDynamicDataNeeded(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Information about errors during data delivery.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireError(int errorCode, string description) {
		// Unlike the other Fire methods, a throwing Error handler is not reported to OnError
		// again, which would re-enter the handler that just failed. The wrapper goes straight to
		// the inner object instead.
		if (OnError != null) {
			HttpclientErrorEventArgs e = new HttpclientErrorEventArgs();
			e.Charset = this.obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				this.obj.a(se);
			}
		}
	}

	/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
	/// <remarks>An application that subscribes to this event can perform remote (or any other fashion)
	/// signing of the provided data and return the resulting signature value back.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		// signedData is a one-element in/out array: its first element seeds e.SignedData and
		// receives whatever the handler leaves there. operationId, hashAlgorithm, pars and data
		// are copied in only.
		if (OnExternalSign != null) {
			HttpclientExternalSignEventArgs e = new HttpclientExternalSignEventArgs();
			e.Charset = this.obj.ar();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try {
				OnExternalSign(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
			// Copied back after the catch too, so a handler that set SignedData and then threw
			// still returns that value to the caller.
			signedData[0] = e._SignedData;
		}
	}

	/// <summary>Fires when the request headers have been formed and are about to be sent to the server.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireHeadersPrepared() {
		// No header data goes into the arguments. The header lists are reachable through the
		// RequestHeaders and ResponseHeaders properties of this instance.
		if (OnHeadersPrepared != null) {
			HttpclientHeadersPreparedEventArgs e = new HttpclientHeadersPreparedEventArgs();
			e.Charset = this.obj.ar();
			try {
				OnHeadersPrepared(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Fires when the HTTP response headers have just been received from the server.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireHeadersReceived() {
		// Same shape as FireHeadersPrepared. Only Charset is set, and nothing is copied back.
		if (OnHeadersReceived != null) {
			HttpclientHeadersReceivedEventArgs e = new HttpclientHeadersReceivedEventArgs();
			e.Charset = this.obj.ar();
			try {
				OnHeadersReceived(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>This event notifies the application about an underlying control flow event.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireNotification(string eventID, string eventParam) {
		// eventID and eventParam are copied in unchanged, and nothing is read back after the
		// handler.
		if (OnNotification != null) {
			HttpclientNotificationEventArgs e = new HttpclientNotificationEventArgs();
			e.Charset = this.obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
		}
	}

	/// <summary>Fires periodically during the data transfer.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireProgress(long total, long current, bool[] cancel) {
		// cancel[0] seeds e.Cancel and receives the handler's choice. For example, with total 1000
		// and current 250, a handler that sets Cancel to true leaves cancel[0] true for the caller
		// to act on.
		if (OnProgress != null) {
			HttpclientProgressEventArgs e = new HttpclientProgressEventArgs();
			e.Charset = this.obj.ar();
			e._Total = total;
			e._Current = current;
			e._Cancel = cancel[0];
			try {
				OnProgress(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
			cancel[0] = e._Cancel;
		}
	}

	/// <summary>Fires when the server suggests a redirect.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	 public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection) {
		// Uses two in/out arrays: newURL[0] and allowRedirection[0] are both seeded into the
		// arguments and both copied back. This lets a handler substitute a different target or
		// clear the permission. oldURL is input only.
		if (OnRedirection != null) {
			HttpclientRedirectionEventArgs e = new HttpclientRedirectionEventArgs();
			e.Charset = this.obj.ar();
			e._OldURL = oldURL;
			e._NewURL = newURL[0];
			e._AllowRedirection = allowRedirection[0];
			try {
				OnRedirection(this, e);
			} catch (Exception ex) {
				sbx200n se = new sbx200n(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);
				if (OnError != null) {
					HttpclientErrorEventArgs ee = new HttpclientErrorEventArgs();
					ee._ErrorCode = se.a();
					ee._Description = se.b();
					OnError(this, ee);
				}
				this.obj.a(se);
			}
			// Both write-backs run even if the handler threw, and both arrays need at least one
			// element.
			newURL[0] = e._NewURL;
			allowRedirection[0] = e._AllowRedirection;
		}
	}


	/// <summary>The certificates that must be rejected as trust anchors.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The certificates that must be rejected as trust anchors.")]
	[Category("HTTPClient")]
	public CertificateList BlockedCertificates {
		// Each get builds a new CertificateList wrapper around the inner collection, or returns
		// null when the inner accessor gives null. sbx200n becomes SecureBlackboxException, the
		// general type every list-valued property here uses.
		get {
			try {
				sbx200u ret = this.obj.dv();
				return ret != null ? new CertificateList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		// A null value reaches the inner object as null. Otherwise the wrapper's underlying
		// object, cast to sbx200u, is handed to the c member of obj viewed as sbx200bq.
		set {
			try {
				((nsoftware.SecureBlackbox.sbx200bq)obj).c(value == null ? null : (sbx200u)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>The TLS client certificate chain.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The TLS client certificate chain.")]
	[Category("HTTPClient")]
	public CertificateList ClientChain {
		// Wraps the same way as BlockedCertificates, but reads through a different inner accessor
		// and stores through the d member of sbx200bq.
		get {
			try {
				sbx200u ret = this.obj.dy();
				return ret != null ? new CertificateList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		set {
			try {
				((nsoftware.SecureBlackbox.sbx200bq)obj).d(value == null ? null : (sbx200u)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Returns the details of the underlying network connection.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Returns the details of the underlying network connection.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public ConnectionInfo ConnectionInfo {
		// Settings-style properties rethrow sbx200n as SecureBlackboxHttpclientException, not the
		// general type the list properties use. A null from the inner accessor stays null.
		get {
			try {
				sbx200br ret = this.obj.d3();
				return ret != null ? new ConnectionInfo(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>
	/// Designers look for ShouldSerialize methods named after a property. Returning false keeps
	/// this read-only connection snapshot out of generated designer code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeConnectionInfo() {
		return false;
	}
	/// <summary>Provides access to external signing and DC parameters.</summary>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Provides access to external signing and DC parameters.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public ExternalCrypto ExternalCrypto {
		// Has no setter, so this property never replaces the inner object's external-crypto
		// object; each get only wraps what the inner accessor returns.
		get {
			try {
				sbx200ab ret = this.obj.d4();
				return ret != null ? new ExternalCrypto(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>
	/// Always false, so the designer emits nothing for this property even though its serialization
	/// visibility is Content.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() {
		return false;
	}
	/// <summary>Additional certificates for chain validation.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional certificates for chain validation.")]
	[Category("HTTPClient")]
	public CertificateList KnownCertificates {
		// The three sbx200bq-based certificate setters differ only in which member they call: b
		// here, c for BlockedCertificates, d for ClientChain. That call is what binds the value to
		// this list.
		get {
			try {
				sbx200u ret = this.obj.du();
				return ret != null ? new CertificateList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		set {
			try {
				((nsoftware.SecureBlackbox.sbx200bq)obj).b(value == null ? null : (sbx200u)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Additional CRLs for chain validation.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional CRLs for chain validation.")]
	[Category("HTTPClient")]
	public CRLList KnownCRLs {
		// Getter wraps the inner CRL collection in a new CRLList on every read, or returns null.
		get {
			try {
				sbx200ac ret = this.obj.dw();
				return ret != null ? new CRLList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		set {
			try {
				// The cast to sbx200ac gives the whole conditional expression that type. This
				// steers the call to the matching obj.a overload even when value is null.
				obj.a(value == null ? null : (sbx200ac)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Additional OCSP responses for chain validation.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional OCSP responses for chain validation.")]
	[Category("HTTPClient")]
	public OCSPResponseList KnownOCSPs {
		get {
			try {
				sbx200ad ret = this.obj.dx();
				return ret != null ? new OCSPResponseList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		set {
			try {
				// The sbx200ad cast selects a different obj.a overload from the one KnownCRLs and
				// TrustedCertificates use, including when null is passed.
				obj.a(value == null ? null : (sbx200ad)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>The proxy server settings.</summary>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The proxy server settings.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public ProxySettings Proxy {
		// Getter only. A new ProxySettings wrapper is built on each read, and ShouldSerializeProxy
		// keeps it out of designer output.
		get {
			try {
				sbx200ae ret = this.obj.d0();
				return ret != null ? new ProxySettings(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return false;
	}
	/// <summary>Contains HTTP request headers.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Contains HTTP request headers.")]
	[Category("HTTPClient")]
	public StringNameValuePairList RequestHeaders {
		// Getter only, wrapping the inner header list with false as the second constructor
		// argument. ResponseHeaders and ServerChain pass true there.
		get {
			try {
				sbx200b6 ret = this.obj.ci();
				return ret != null ? new StringNameValuePairList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Provides access to common HTTP request properties.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Provides access to common HTTP request properties.")]
	[Category("HTTPClient")]
	public HTTPRequestParameters RequestParameters {
		// The setter hands over value.Unwrap() instead of GetUnderlyingObject as the list
		// properties do, and passes null straight through.
		get {
			try {
				sbx200b7 ret = this.obj.cl();
				return ret != null ? new HTTPRequestParameters(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set {
			try {
				obj.a(value == null ? null : value.Unwrap());
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>
	/// The only ShouldSerialize method here that can return true. The designer writes
	/// RequestParameters whenever the getter yields a non-null object, which calls the inner
	/// accessor at design time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeRequestParameters() {
		return RequestParameters != null;
	}
	/// <summary>Contains the HTTP server's response headers.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Contains the HTTP server's response headers.")]
	[Category("HTTPClient")]
	public StringNameValuePairList ResponseHeaders {
		// Built with true as the second constructor argument, the same as ServerChain. Both expose
		// data received from the server.
		get {
			try {
				sbx200b6 ret = this.obj.ck();
				return ret != null ? new StringNameValuePairList(ret, true, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Contains the HTTP server's response parameters.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the HTTP server's response parameters.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public HTTPResponseParameters ResponseParameters {
		// Getter only. Wraps the inner response-parameter object in a new HTTPResponseParameters
		// on every read.
		get {
			try {
				sbx200b8 ret = this.obj.cm();
				return ret != null ? new HTTPResponseParameters(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeResponseParameters() {
		return false;
	}
	/// <summary>The TLS server's certificate chain.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The TLS server's certificate chain.")]
	[Category("HTTPClient")]
	public CertificateList ServerChain {
		// No setter, unlike ClientChain. The list is only read from the inner object and wrapped
		// with true as its second argument.
		get {
			try {
				sbx200u ret = this.obj.dz();
				return ret != null ? new CertificateList(ret, true, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Manages network connection settings.</summary>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Manages network connection settings.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public SocketSettings SocketSettings {
		// Getter only. Each read builds a new SocketSettings wrapper, and
		// ShouldSerializeSocketSettings keeps it out of designer output.
		get {
			try {
				sbx200af ret = this.obj.d1();
				return ret != null ? new SocketSettings(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		return false;
	}
	/// <summary>Manages TLS layer settings.</summary>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Manages TLS layer settings.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public TLSSettings TLSSettings {
		// Same pattern as SocketSettings for the TLS settings object.
		get {
			try {
				sbx200ag ret = this.obj.d2();
				return ret != null ? new TLSSettings(ret) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		return false;
	}
	/// <summary>A list of trusted certificates for chain validation.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A list of trusted certificates for chain validation.")]
	[Category("HTTPClient")]
	public CertificateList TrustedCertificates {
		// The setter calls obj.a with an sbx200u-typed argument, a third obj.a overload beside the
		// CRL and OCSP ones, and does not go through sbx200bq.
		get {
			try {
				sbx200u ret = this.obj.dt();
				return ret != null ? new CertificateList(ret, false, 0) : null;
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
		set {
			try {
				obj.a(value == null ? null : (sbx200u)value.GetUnderlyingObject());
			}
			catch (sbx200n e) { throw new SecureBlackboxException(e); }
		}
	}

	/// <summary>Specifies a custom request verb.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Specifies a custom request verb.")]
	[Category("HTTPClient")]
	[DefaultValue("")]
	public string CustomRequest {
		// Scalar properties forward directly to the inner object and convert sbx200n to
		// SecureBlackboxHttpclientException. DefaultValue of an empty string tells the designer
		// that value need not be serialized.
		get { 
			try { 
				return obj.m(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set { 
			try { 
				obj.c(value); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Takes a piece of data to be sent to the server within a dynamic POST or PUT request.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
	[Category("HTTPClient")]
	public byte[] DynamicData {
		// The getter returns whatever array the inner accessor returns.
		get { 
			try { 
				return obj.k(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set { 
			try { 
				// The setter stores a clone, so later edits to the caller's array do not alter the
				// bytes handed to the inner object. Null is passed as null.
				obj.b((value == null) ? (byte[])null : ((byte[])value.Clone())); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Defines the keep-alive handling policy.</summary>
	[Description("Defines the keep-alive handling policy.")]
	[Category("HTTPClient")]
	[DefaultValue(HttpclientKeepAlivePolicies.ckapStandardDefined)]
	[Browsable(true)]
	public HttpclientKeepAlivePolicies KeepAlivePolicy {
		// Kept in the inner object as an int. The getter casts it back to
		// HttpclientKeepAlivePolicies, so an int with no matching enum member still comes back
		// unchanged. The constructor calls this same setter with 0.
		get { 
			try { 
				return (HttpclientKeepAlivePolicies)obj.co(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set { 
			try { 
				obj.c((int)value); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Contains the response content.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the response content.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	public byte[] OutputBytes {
		// The response content as a byte array. OutputString exposes it as text through a separate
		// inner accessor.
		get { 
			try { 
				return obj.j(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Contains the response content.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the response content.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	[DefaultValue("")]
	public string OutputString {
		// Read-only text form of the response content, from its own inner accessor. Designers
		// treat the empty string as its default.
		get { 
			try { 
				return obj.h(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Contains the Reason Phrase element of the server's response.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the Reason Phrase element of the server's response.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	[DefaultValue("")]
	public string ReasonPhrase {
		// Read-only, returned exactly as the inner object holds it.
		get { 
			try { 
				return obj.cf(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Contains the Status Code element of the server's response.</summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the Status Code element of the server's response.")]
	[Category("HTTPClient")]
	[ReadOnly(true)]
	[DefaultValue(0)]
	public int StatusCode {
		// DefaultValue(0) marks 0 as the designer default. The getter returns whatever status the
		// inner object currently holds.
		get { 
			try { 
				return obj.ce(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Enables or disables the HTTP Digest authentication.</summary>
	[Description("Enables or disables the HTTP Digest authentication.")]
	[Category("HTTPClient")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool UseDigestAuth {
		// The constructor calls this same inner setter with false.
		get { 
			try { 
				return obj.ch(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set { 
			try { 
				obj.d(value); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Enables or disables NTLM authentication.</summary>
	[Description("Enables or disables NTLM authentication.")]
	[Category("HTTPClient")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool UseNTLMAuth {
		// obj.c(bool) shares its name with the CustomRequest and KeepAlivePolicy setters, and the
		// bool argument type selects this overload. The constructor also calls it with false.
		get { 
			try { 
				return obj.cg(); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
		set { 
			try { 
				obj.c(value); 
			} catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
		}
	}

	/// <summary>Sets or retrieves a configuration setting.</summary>
	public string Config(string configurationString) {
		// Runs once per instance before the first call that needs it. If sbx200c.a throws,
		// rtk_pass stays false and the next call tries again. The same guard opens every request
		// method below.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		// NodeID is matched case-sensitively and answered by sbx200d.a without consulting the
		// inner object. Any other string, including null, goes to obj.ce.
		if (configurationString == "NodeID") {
			return nsoftware.SecureBlackbox.sbx200d.a();
		}
		try {
			return obj.ce(configurationString);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Deletes a remote resource.</summary>
	public void Delete(string url) {
		// Synchronous request methods block until the inner call returns and surface sbx200n as
		// SecureBlackboxHttpclientException. They neither read nor set asyncMethodName.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.j(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>
	/// Name of the pending Async method, or empty when none is running. It is set before the worker
	/// task starts and cleared in that task's finally block before the completion event fires, so a
	/// completion handler may start the next async call.
	/// </summary>
	private string asyncMethodName = "";

	/// <summary>Deletes a remote resource.</summary>
	public System.Threading.Tasks.Task DeleteAsync(string url) {
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		// A second async call while one is pending throws InvalidOperationException naming the
		// pending method. For example, GetAsync issued during DeleteAsync reports DeleteAsync.
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "DeleteAsync";
		// The inner call runs on a task from Task.Factory.StartNew, and only sbx200n is caught.
		// Other exception types fault the returned task. An sbx200n leaves the task completed
		// normally and is reported only through DeleteCompleted.
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.j(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				// Cleared first, so the busy name is released even when DeleteCompleted has no
				// subscriber or its handler throws.
				asyncMethodName = "";
				// The completion event runs on the worker thread before the task finishes. A
				// throwing handler therefore faults the returned task.
				if (DeleteCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					// With no sbx200n caught, the error fields stay unset in the completion
					// arguments.
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					DeleteCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Retrieves remote data.</summary>
	public void Get(string url) {
		// Returns nothing itself. Response data is exposed afterwards by properties such as
		// OutputBytes, OutputString and StatusCode.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.f(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Retrieves remote data.</summary>
	public System.Threading.Tasks.Task GetAsync(string url) {
		// Same busy check and completion pattern as DeleteAsync, wrapping obj.f with the one url
		// argument.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "GetAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.f(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (GetCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					GetCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Retrieves remote data and returns it as a byte array.</summary>
	public byte[] GetBytes(string url) {
		// Unlike Get, the byte array from the inner call is returned directly to the caller.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			return obj.g(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Retrieves remote data and returns it as a byte array.</summary>
	public System.Threading.Tasks.Task<byte[]> GetBytesAsync(string url) {
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "GetBytesAsync";
		// Uses the generic StartNew so the task carries the byte array. result stays null when the
		// inner call throws sbx200n, so an awaiting caller receives null on failure and finds the
		// reason only in GetBytesCompleted.
		return System.Threading.Tasks.Task.Factory.StartNew<byte[]>(() => {
			sbx200n savedEx = null;
			byte[] result = null;
			try {
				result = obj.g(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (GetBytesCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					GetBytesCompleted(this, e);
				}
			}
			// Returned after the finally block, so GetBytesCompleted has already run by the time
			// the task's result is available.
			return result;
		});
	}

	/// <summary>Downloads remote data into a file.</summary>
	public void GetFile(string url, string filename) {
		// url and filename go to the inner object unchanged, and no path checks happen in this
		// method.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.e(url, filename);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Downloads remote data into a file.</summary>
	public System.Threading.Tasks.Task GetFileAsync(string url, string filename) {
		// filename and url are captured by the lambda and read on the worker thread when the task
		// runs.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "GetFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.e(url, filename);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (GetFileCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					GetFileCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Downloads remote data into a stream.</summary>
	public void GetStream(string url, System.IO.Stream outputStream) {
		// outputStream is handed to the inner object, and this method itself neither disposes nor
		// repositions it.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.a(url, outputStream);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Downloads remote data into a stream.</summary>
	public System.Threading.Tasks.Task GetStreamAsync(string url, System.IO.Stream outputStream) {
		// The worker uses outputStream after this method returns, so the caller must keep it open
		// until GetStreamCompleted fires or the task ends.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "GetStreamAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.a(url, outputStream);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (GetStreamCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					GetStreamCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Make a HEAD request to the server.</summary>
	public void Head(string url) {
		// Forwards to the one-argument obj.h overload. Post uses the two-argument one.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.h(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Make a HEAD request to the server.</summary>
	public System.Threading.Tasks.Task HeadAsync(string url) {
		// Async form of Head, sharing obj.h and the busy check, and reporting through
		// HeadCompleted.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "HeadAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.h(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (HeadCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					HeadCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Make an OPTIONS request to the specified resource.</summary>
	public void Options(string url) {
		// Uses obj.k with a url. The parameterless obj.k backs the DynamicData getter, so the
		// argument list tells them apart.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.k(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Make an OPTIONS request to the specified resource.</summary>
	public System.Threading.Tasks.Task OptionsAsync(string url) {
		// Async form of Options, reporting through OptionsCompleted from the worker thread.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "OptionsAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.k(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (OptionsCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					OptionsCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Post a data string to a resource on the server.</summary>
	public void Post(string url, string content) {
		// Sends content as a string via obj.h. PostBytes, PostFile and PostStream cover byte
		// arrays, files and streams.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.h(url, content);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Post a data string to a resource on the server.</summary>
	public System.Threading.Tasks.Task PostAsync(string url, string content) {
		// content is captured as a string reference, and strings are immutable, so what is posted
		// cannot change once this method has returned.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PostAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.h(url, content);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PostCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PostCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Post a byte array to a resource on the server.</summary>
	public void PostBytes(string url, byte[] contentBytes) {
		// contentBytes is passed as given, without the clone the DynamicData setter makes.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.b(url, contentBytes);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Post a byte array to a resource on the server.</summary>
	public System.Threading.Tasks.Task PostBytesAsync(string url, byte[] contentBytes) {
		// The array is not copied before the worker task starts, so edits the caller makes to
		// contentBytes before then can reach the inner call.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PostBytesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.b(url, contentBytes);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PostBytesCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PostBytesCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Post a file to a resource on the server. (raw)</summary>
	public void PostFile(string url, string filename) {
		// Forwards to obj.i with url and filename. The one-argument obj.i is what Trace uses.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.i(url, filename);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Post a file to a resource on the server. (raw)</summary>
	public System.Threading.Tasks.Task PostFileAsync(string url, string filename) {
		// Async form of PostFile. filename is read on the worker thread when the task runs.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PostFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.i(url, filename);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PostFileCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PostFileCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Post the contents of an input stream to a resource on the server.</summary>
	public void PostStream(string url, System.IO.Stream inputStream) {
		// Posts the stream through obj.c; PutStream uses obj.b with the same parameter types. The
		// stream is neither disposed nor rewound here.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.c(url, inputStream);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Post the contents of an input stream to a resource on the server.</summary>
	public System.Threading.Tasks.Task PostStreamAsync(string url, System.IO.Stream inputStream) {
		// inputStream must stay open until PostStreamCompleted fires or the task ends, since the
		// worker uses it after this method returns.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PostStreamAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.c(url, inputStream);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PostStreamCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PostStreamCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Submits a web form to the server.</summary>
	public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType) {
		// All five strings reach the inner object unchanged, and no combination of fields,
		// fileField, fileName or contentType is checked here.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.a(url, fields, fileField, fileName, contentType);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Submits a web form to the server.</summary>
	public System.Threading.Tasks.Task PostWebFormAsync(string url, string fields, string fileField, string fileName, string contentType) {
		// Async form of PostWebForm. All five arguments are captured and used on the worker
		// thread.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PostWebFormAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.a(url, fields, fileField, fileName, contentType);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PostWebFormCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PostWebFormCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Put a data string to a resource on the server.</summary>
	public void Put(string url, string content) {
		// obj.f with two strings. The one-string obj.f is Get, so the argument list picks the
		// verb.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.f(url, content);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Put a data string to a resource on the server.</summary>
	public System.Threading.Tasks.Task PutAsync(string url, string content) {
		// Async form of Put, reporting through PutCompleted.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PutAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.f(url, content);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PutCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PutCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Put a byte array to a resource on the server.</summary>
	public void PutBytes(string url, byte[] contentBytes) {
		// Calls obj.a with a string and a byte array, while PostBytes uses obj.b with the same
		// parameter types.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.a(url, contentBytes);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Put a byte array to a resource on the server.</summary>
	public System.Threading.Tasks.Task PutBytesAsync(string url, byte[] contentBytes) {
		// Async form of PutBytes. As with PostBytesAsync, contentBytes is not copied before the
		// worker starts.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PutBytesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.a(url, contentBytes);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PutBytesCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PutBytesCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Puts a file to the server. (raw)</summary>
	public void PutFile(string url, string filename) {
		// Forwards to obj.g with url and filename. The one-argument obj.g is what GetBytes uses.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.g(url, filename);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Puts a file to the server. (raw)</summary>
	public System.Threading.Tasks.Task PutFileAsync(string url, string filename) {
		// Async form of PutFile, reporting through PutFileCompleted.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PutFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.g(url, filename);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PutFileCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PutFileCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Puts the contents of a stream.</summary>
	public void PutStream(string url, System.IO.Stream inputStream) {
		// Uses obj.b with a url and a stream. PostStream uses obj.c with the same types.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.b(url, inputStream);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Puts the contents of a stream.</summary>
	public System.Threading.Tasks.Task PutStreamAsync(string url, System.IO.Stream inputStream) {
		// inputStream must stay usable until the worker finishes and PutStreamCompleted has run.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "PutStreamAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.b(url, inputStream);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (PutStreamCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					PutStreamCompleted(this, e);
				}
			}
		});
	}

	/// <summary>Make a TRACE request to the specified URL.</summary>
	public void Trace(string url) {
		// Forwards to the one-argument obj.i overload.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		try {
			obj.i(url);
		}
		catch (sbx200n e) { throw new SecureBlackboxHttpclientException(e); }
	}

	/// <summary>Make a TRACE request to the specified URL.</summary>
	public System.Threading.Tasks.Task TraceAsync(string url) {
		// Last of the async pairs. As with the others, the busy name is cleared and then
		// TraceCompleted is raised before the task finishes.
		if (!rtk_pass) { sbx200c.a(601, typeof(Httpclient), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "TraceAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() => {
			sbx200n savedEx = null;
			try {
				obj.i(url);
			}
			catch(sbx200n ex) {
				savedEx = ex;
			}
			finally {
				asyncMethodName = "";
				if (TraceCompleted != null) {
					HttpclientAsyncCompletedEventArgs e = new HttpclientAsyncCompletedEventArgs();
					if (savedEx != null) {
						e._ErrorCode = savedEx.a();
						e._Description = savedEx.b();
					}
					TraceCompleted(this, e);
				}
			}
		});
	}


	/// <summary>
	/// The parameterless, key-only and container-only constructors all chain to the two-argument
	/// one, passing null for whatever they omit.
	/// </summary>
	public Httpclient() : 
			this((System.ComponentModel.IContainer)null) {
	}

	/// <summary>
	/// Supplying a key here makes the constructor run sbx200c.a immediately instead of on the first
	/// request.
	/// </summary>
	public Httpclient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }


	public Httpclient(System.ComponentModel.IContainer container) : 
			this(container, null) {
	}

	/// <summary>
	/// The order matters: container registration, sbx200f.a, creating the inner object, then the
	/// rtk handling.
	/// </summary>
	public Httpclient(System.ComponentModel.IContainer container, string rtk) {
		// When a container is given, this instance is added to it before any inner setup happens.
		if (container != null) {
			container.Add((object)this as System.ComponentModel.IComponent);
		}

		// sbx200f.a runs with no argument before the inner object exists. The key-taking overload
		// is called later, only when rtk is supplied.
		sbx200f.a();
		// An sbx200n during this setup is swallowed, which can leave obj null. MyDispose checks
		// for null before disposing it.
		try {
			syncObj = new object();
			// The inner object receives this instance and syncObj, so syncObj has to be created
			// first.
			this.obj = new nsoftware.SecureBlackbox.sbx200b4(this, this.syncObj);
			// Initial values go through the same inner setters that KeepAlivePolicy, UseDigestAuth
			// and UseNTLMAuth use: raw policy 0 and both authentication switches false.
			this.obj.c(0);
			this.obj.d(false);
			this.obj.c(false);
		} catch (sbx200n) {
		}
	
		// When sbx200r.d() is true, the per-call guard is turned off for this instance, and any
		// rtk argument is ignored and not stored.
		if (sbx200r.d()) { rtk_pass = true; return; }
		// With a key, sbx200c.a runs now, and rtk_pass is set only after it returns, so a throw
		// here propagates out of the constructor. With null, the first request or Config call runs
		// the check with a null key.
		if (rtk != null) {
			this.rtk = rtk;
			sbx200c.a(601, typeof(Httpclient), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);
			return;
		}
	}

	/// <summary>
	/// Disposes lob and obj when present. obj is not set to null, so members called after disposal
	/// still reach the disposed inner object.
	/// </summary>
	private void MyDispose() {
		if (lob != null) { lob.Dispose(); lob = null; }
		if (obj != null) { this.obj.Dispose(); }
	}
	/// <summary>Runtime license key (derived automatically from the development license).</summary>
	[Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("HTTPClient")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A non-empty stored key is returned as is. Otherwise the key is looked up through
		// sbx200c.a, any exception from that lookup is swallowed, a non-empty result is stored and
		// passed to sbx200f.a, and null becomes an empty string.
		get {
			if ((rtk != null) && (rtk.Length > 0))
				return rtk;
			try {
				// si only satisfies the ref parameter, and its value after the call is not used.
				int si = 0; rtk = nsoftware.SecureBlackbox.sbx200c.a(601, typeof(Httpclient), ref si);
			} catch (Exception) { }
			if (!String.IsNullOrEmpty(rtk)) nsoftware.SecureBlackbox.sbx200f.a(rtk);
			return ((rtk != null) ? rtk : "");
		}
		set {
			// The value "-" clears the stored key and passes an empty string to sbx200f.a. Null
			// and empty values leave the key unchanged, and no path through this setter touches
			// rtk_pass.
			if (value == "-") { rtk = null; nsoftware.SecureBlackbox.sbx200f.a(""); return; }
			if (value != null && value.Length > 0) {
				rtk = value;
				nsoftware.SecureBlackbox.sbx200f.a(rtk);
			}
		}
	}
	
		
	/// <summary>
	/// Overridable disposal hook. Only the disposing path releases anything, through MyDispose.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			MyDispose();
		}
	}

	/// <summary>
	/// Public dispose entry point. It releases through Dispose(true), then tells the runtime not to
	/// finalize this instance.
	/// </summary>
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

}

}
