/*
 * Wraps a sbx200gx instance, obj, in a disposable component that exposes a Users collection, a
 * Config call and Load/Save-style methods that pass file names, streams, indexes and passwords to
 * obj. The constructor creates obj around this instance and a new lock object, then settles the
 * license state. Each public method runs the license check at most once, guarded by rtk_pass, then
 * delegates to obj. Any sbx200n failure is rethrown as a SecureBlackboxUsermanagerException, or as
 * a SecureBlackboxException in the Users property. The Fire methods turn raw values into event
 * arguments and pass any exception a handler throws to OnError and obj.a. Dispose releases lob and
 * obj.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;

using sbw200;

namespace nsoftware.SecureBlackbox {
public class Usermanager : IDisposable, sbx200gw, sbx200p {

	/// <summary>
	/// The wrapped object that every property and method delegates to; it stays null if
	/// constructing it throws a sbx200n, and MyDispose allows for that.
	/// </summary>
	private sbx200gx obj;
	/// <summary>
	/// Lock object created once per instance and passed to obj together with this instance when obj
	/// is constructed.
	/// </summary>
	private object syncObj;
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Runtime license key: the constructor argument, a value given to the RuntimeLicense setter,
	/// or the value the getter fetches lazily.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Set to true once the license check has run or has been found unnecessary, so later method
	/// calls skip sbx200c.a.
	/// </summary>
	private bool rtk_pass = false;

	private static object httpCtx = null;

	private static object GetHttpContextBase() {
		return null;
	}

	/// <summary>
	/// Returns the cached httpCtx when it is set, otherwise whatever GetHttpContextBase returns;
	/// any exception on the way yields null.
	/// </summary>
	private static object GetHttpContext() {
		try {
			if (httpCtx != null) {
				return httpCtx;
			}
			return GetHttpContextBase();
		} catch {}
		return null;
	}

	/// <summary>
	/// Every overload funnels into the (container, rtk) constructor and passes null for whichever
	/// argument it lacks.
	/// </summary>
	public Usermanager() : this(null, null) {
	}

	public Usermanager(System.ComponentModel.IContainer container) : this(container, null) {
	}

	public Usermanager(string rtk) : this(null, rtk) {
	}

	/// <summary>
	/// Adds itself to the container first, when one is given, then calls sbx200f.a() and builds
	/// obj. License handling stops at the first case that applies. If sbx200r.d() is true, the
	/// check is simply marked as passed. Otherwise a non-null rtk is stored, passed to sbx200c.a
	/// with 606 and this type, and then to sbx200f.a. With neither case, rtk_pass stays false and
	/// the first public method call runs the check instead.
	/// </summary>
	public Usermanager(System.ComponentModel.IContainer container, string rtk) {
		if (container != null) {
			container.Add(this as System.ComponentModel.IComponent);
		}
		sbx200f.a();
		try {
			syncObj = new object();
			obj = new sbx200gx(this, syncObj);
		} catch (sbx200n e) {
		}
		if (sbx200r.d()) {
			rtk_pass = true;
			return;
		}
		if (rtk != null) {
			this.rtk = rtk;
			sbx200c.a(606, typeof(Usermanager), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);
			return;
		}
	}

	private System.ComponentModel.License lob;
	/// <summary>
	/// Disposes lob and clears it so that a later call skips it, then disposes obj if it was
	/// created.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) {
			obj.Dispose();
		}
	}

	/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/property[@name='RuntimeLicense']/*" />
	[Browsable(false)]
	[Category("UserManager")]
	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// Returns a stored non-empty key directly. Otherwise it asks sbx200c.a(606, ...) for one,
		// ignoring the code written to _e and swallowing any exception. A non-empty result is
		// passed to sbx200f.a and returned. A null result returns "", so callers never see null.
		get {
			if ((rtk != null) && (rtk.Length > 0)) {
				return rtk;
			}
			try {
				{ int _e = 0; rtk = sbx200c.a(606, typeof(Usermanager), ref _e); };
			} catch (Exception e) {
			}
			if (!String.IsNullOrEmpty(rtk)) {
				sbx200f.a(rtk);
			}
			if (rtk != null) {
				return rtk;
			}
			return "";
		}
		// The literal "-" clears the key and passes "" to sbx200f.a. Null or empty values are
		// ignored and leave the current key in place. Any other value replaces the key and is
		// passed to sbx200f.a.
		set {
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
	/// Only the disposing path releases anything; a call with false does nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			MyDispose();
		}
	}

	public void Dispose() {
		Dispose(true);
		// Follows the standard dispose pattern, so a derived type with a finalizer skips it after
		// an explicit Dispose.
		GC.SuppressFinalize(this);
	}


	public delegate void OnSupercoreInterceptHandler(object sender, UsermanagerSupercoreInterceptEventArgs e);
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	public delegate void OnErrorHandler(object sender, UsermanagerErrorEventArgs e);
	[Description("Reports error information during its work.")]
	public event OnErrorHandler OnError;

	public delegate void OnNotificationHandler(object sender, UsermanagerNotificationEventArgs e);
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// Both accessors forward to obj, so this class keeps no copy of the value.
		get {
			return obj.ft();
		}
		set {
			obj.h(value);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		if (OnSupercoreIntercept != null) {
			UsermanagerSupercoreInterceptEventArgs e = new UsermanagerSupercoreInterceptEventArgs();
			e.Charset = obj.ar();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				// For example, a handler that throws with message "bad" gives the description "An
				// unhandled error occurred in the SupercoreIntercept event handler: bad".
				sbx200n e_ = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					UsermanagerErrorEventArgs e1 = new UsermanagerErrorEventArgs();
					e1._ErrorCode = e_.a();
					e1._Description = e_.b();
					OnError(this, e1);
				}
				obj.a(e_);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			UsermanagerErrorEventArgs e = new UsermanagerErrorEventArgs();
			e.Charset = obj.ar();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			} catch (Exception ex) {
				sbx200n e_ = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.a(e_);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {
			UsermanagerNotificationEventArgs e = new UsermanagerNotificationEventArgs();
			e.Charset = obj.ar();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				sbx200n e_ = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					UsermanagerErrorEventArgs e1 = new UsermanagerErrorEventArgs();
					e1._ErrorCode = e_.a();
					e1._Description = e_.b();
					OnError(this, e1);
				}
				obj.a(e_);
			}
		}
	}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/property[@name='Users']/*" />
		[Browsable(false)]
		[Category("UserManager")]
		[Description("A collection of known users along with their connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public UserAccountList Users {
			// Each read wraps obj.f() in a new UserAccountList, so two reads return different
			// wrapper instances; a null from obj gives null.
			get {
				sbx200ap val;
				try {
					val = obj.f();
					if (val == null) {
						return null;
					} else {
						return new UserAccountList(val, false, 0);
					}
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
			// Null passes through as null; otherwise the list's underlying object goes to obj.
			// Failures surface as SecureBlackboxException, not the Usermanager-specific type that
			// the methods use.
			set {
				try {
					obj.a((value == null ? null : (sbx200ap) value.GetUnderlyingObject()));
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='Config']/*" />
		public string Config(string configurationString) {
			// Deferred license check for instances that were built without a key while sbx200r.d()
			// was false; rtk may still be null at this point. Every method below repeats this
			// guard.
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			// The literal "NodeID" is answered by sbx200d.a() without consulting obj or rewrapping
			// errors; every other string goes to obj.ce.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='Load']/*" />
		public void Load(string filename, string password) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				// Load, LoadFromStream, LoadUser and LoadUserFromStream reach different obj.b
				// overloads, chosen by the argument types (string, Stream, int with string, int
				// with Stream).
				obj.b(filename, password);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='LoadFromStream']/*" />
		public void LoadFromStream(System.IO.Stream inputStream, string password) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(inputStream, password);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='LoadUser']/*" />
		public void LoadUser(int index, string path) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				// No range check on index happens here; any rule on it belongs to obj, and only
				// sbx200n failures are rewrapped.
				obj.b(index, path);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='LoadUserFromStream']/*" />
		public void LoadUserFromStream(int index, System.IO.Stream inputStream) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(index, inputStream);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='Save']/*" />
		public void Save(string filename, string password) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				// Mirrors Load: Save, SaveToStream, SaveUser and SaveUserToStream select obj.a
				// overloads by argument types.
				obj.a(filename, password);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='SaveToStream']/*" />
		public void SaveToStream(System.IO.Stream outputStream, string password) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				// The stream is handed to obj as given; this method neither positions nor closes
				// it.
				obj.a(outputStream, password);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='SaveUser']/*" />
		public void SaveUser(int index, string path) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(index, path);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

		/// <include file="nsoftware.SecureBlackbox.Usermanager.xml" path="SecureBlackbox/class[@name='Usermanager']/method[@name='SaveUserToStream']/*" />
		public void SaveUserToStream(int index, System.IO.Stream outputStream) {
			if (!rtk_pass) {
				sbx200c.a(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.a(index, outputStream);
			} catch (sbx200n e) {
				throw new SecureBlackboxUsermanagerException(e);
			}
		}

}
}
