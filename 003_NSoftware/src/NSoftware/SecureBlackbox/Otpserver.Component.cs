namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

/// <summary>
///   The Otpserver class.
/// </summary>
/// <remarks>
/// <para>
///   Otpserver is an easy-to-use, extremely flexible OTP (HOTP and/or TOTP) authenticator. The component takes care of all the manipulations required for checking one-time authentication tokens provided by end users. 
/// </para>
/// <para>
///   The following types are provided by the Otpserver class:
/// <list type="bullet">
/// <item><see cref="OtpserverErrorEventArgs" /></item>
/// <item><see cref="OtpserverNotificationEventArgs" /></item>
/// <item><see cref="OtpserverSupercoreInterceptEventArgs" /></item>
/// <item><see cref="UserAccount" /></item>
/// <item><see cref="UserAccountList" /></item>
/// </list>
/// </para>
/// </remarks>
public class Otpserver :
	IDisposable
	, sbx200d2
	, sbx200p {

	#region "Implementation"
	 /// <summary>
	 /// Every public member forwards to this object. If its construction threw, the constructor
	 /// swallowed the error and later calls will fail on a null reference.
	 /// </summary>
	 private sbx200d3 obj;
	 /// <summary>
	 /// Created per instance and passed to the inner object when it is built. SyncRoot reads and
	 /// replaces the lock object through the inner object, not through this field.
	 /// </summary>
	 private object syncObj;

	/// <summary>
	/// Holds the runtime license string. Null and empty both count as unset in the RuntimeLicense
	/// getter.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Set to true once the license call with code 202 has run, so each public method makes that
	/// call at most once per instance.
	/// </summary>
	private bool rtk_pass;
	private System.ComponentModel.License lob;
	private static object licenseManagerLock = new object();

	private static object httpCtx = null;
	private static object GetHttpContextBase() {
		//netStd
		return null;
	}
	/// <summary>
	/// Returns httpCtx when it is set, otherwise the base lookup. Any exception becomes null, so
	/// callers only ever see null or a context object.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}

	/// <summary>
	/// Reserved for future use.
	/// </summary>
	public Otpserver() : this(null, null) { }

	/// <summary>
	/// Reserved for future use.
	/// </summary>
	public Otpserver(string rtk) : this(null, rtk) { }

	/// <summary>
	/// Reserved for future use.
	/// </summary>
	public Otpserver(IContainer container) : this(container, null) { }

	/// <summary>
	/// Reserved for future use.
	/// </summary>
	public Otpserver(IContainer container, string rtk) {
		// The component registers with its container before anything else, so the container can
		// dispose it even if later steps fail.
		if (container != null)
			container.Add(this as IComponent);
		sbx200f.a();
		// Any sbx200n thrown while building the inner object is swallowed, so the constructor
		// never fails for that reason. obj may then stay null.
		try {
			this.syncObj = new object();
			this.obj = new sbx200d3(this, syncObj);
		} catch (sbx200n e2) {
			//ignore any exception
		}


		// When this check passes, the license string passed in is ignored entirely and later calls
		// skip the license step.
		if(sbx200r.d())
		{
			rtk_pass=true;
			return;
		}
				// A null license string leaves rtk_pass false, so the first public method call
				// makes the license call instead.
				if (rtk != null) {
			this.rtk = rtk;
			sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);
		}


	}

	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) 
			obj.Dispose();
	}

	/// <summary>
	/// Runtime license key (derived automatically from the development license).
	/// </summary>
	[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	[System.ComponentModel.Category("OTPServer")]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A non-empty stored value is returned as is. Otherwise a value is fetched and cached in
		// rtk, so the fetch runs again only while the result stays empty.
		get {
			if (this.rtk != null && this.rtk.Length > 0)
				return this.rtk;
						// Any exception from the fetch is swallowed. The getter then falls through
						// and returns an empty string rather than throwing.
						try {
				int status = 0;
				this.rtk = sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), ref status);
			}
			catch(System.Exception e) {
			} 
									if(!string.IsNullOrEmpty(this.rtk))
			{
				sbx200f.a(this.rtk);
			}
			if (this.rtk != null)
				return this.rtk;
			return "";
		}
		// The value "-" clears the stored license and passes an empty string on. Null or empty
		// values are ignored and leave the current license in place.
		set {
			if (value == "-") {
				this.rtk = null;
				sbx200f.a("");
			} else
			if (value != null && value.Length > 0) {
				this.rtk = value;
				sbx200f.a(this.rtk); 			}
		}
	}
	
	/// <summary>
	///   Cleans up any resources being used.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
	// MyDispose runs only for an explicit Dispose. The class declares no finalizer, so the false
	// branch does nothing here.
	if (disposing) {
		MyDispose();
	}
	}

	/// <summary>
	///   Cleans up any resources being used.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		// Suppresses finalization after an explicit dispose, in case a derived type adds a
		// finalizer.
		System.GC.SuppressFinalize(this);
	}

	#endregion

	#region "Events"
	/// <summary>
	///   Allows to work with underlying SBB component.
	/// </summary>
	/// <remarks>
	///   Reserved for future use.
	/// </remarks>
	[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	public delegate void OnSupercoreInterceptHandler(object sender, OtpserverSupercoreInterceptEventArgs e);
	
	/// <summary>
	///   Information about errors during one-time password (OTP) processing.
	/// </summary>
	[System.ComponentModel.Description("Information about errors during one-time password (OTP) processing.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, OtpserverErrorEventArgs e);
	
	/// <summary>
	///   This event notifies the application about an underlying control flow event.
	/// </summary>
	[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, OtpserverNotificationEventArgs e);
	
	#endregion

	#region "Properties"
	/// <summary>
	///   Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	/// <remarks>
	///   <para>
	///   This component employs multithreading to perform background operations internally. Applications also can access members in a multithreaded manner. To synchronize access to the component's members, this property can return a monitor, critical section, mutex, or other synchronization object used for this control's exclusive use.
	///   </para>
	///   <para>
	///   In the Microsoft .NET environment, since all objects inherit from Object, this property returns an Object for which the application can use the lock language construct (SyncLock in Visual Basic .NET).
	///   </para>
	///   <para>
	///   For more information about writing multithreaded applications, see the .NET documentation for the <i>System.Threading</i> namespace.
	///   </para>
	/// </remarks>
	[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Object SyncRoot {
		get {
			// Both the getter and the setter go through obj, so they throw if the inner object
			// failed to build.
			return obj.ft();
		}
	
		set {
			obj.h(value); 		}
	}

	#endregion
	
	#region "Events firing methods"
	/// <summary>
	///   Fires the OnSupercoreIntercept event.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// With no subscriber, no event args are built and the character set is never queried.
			if (OnSupercoreIntercept == null)
			return;
		OtpserverSupercoreInterceptEventArgs e = new OtpserverSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
		e._opId = (int) opId;
		e._id = (string) id;
		e._obj = (object) sbbObj;
		// An exception from the handler does not reach the caller. It is wrapped with code -1,
		// reported through OnError if subscribed, and then handed to the inner object.
		try {
		OnSupercoreIntercept(this, e);
		}
		catch (System.Exception ex2) {
				sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex2.Message);
		
		if (OnError != null) {
			OtpserverErrorEventArgs errorArgs = new OtpserverErrorEventArgs();
			errorArgs._ErrorCode = ex.a();
			errorArgs._Description = ex.b();
			OnError(this, errorArgs);
		}
					obj.a(ex);
				return;
		}

		}

	/// <summary>
	///   Fires the OnError event.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireError(int errorCode, string description) {
			if (OnError == null)
			return;
		OtpserverErrorEventArgs e = new OtpserverErrorEventArgs();
				e.Charset = obj.ar();
		e._ErrorCode = (int) errorCode;
		e._Description = (string) description;
		try {
		// An exception from an Error handler is not sent back to OnError, which avoids recursion.
		// It goes straight to the inner object.
		OnError(this, e);
		}
		catch (System.Exception ex2) {
				sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the Error event handler: " + ex2.Message);
		obj.a(ex);
				return;
		}

		}

	/// <summary>
	///   Fires the OnNotification event.
	/// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
  	public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null)
			return;
		OtpserverNotificationEventArgs e = new OtpserverNotificationEventArgs();
				e.Charset = obj.ar();
		e._EventID = (string) eventID;
		e._EventParam = (string) eventParam;
		try {
		OnNotification(this, e);
		}
		catch (System.Exception ex2) {
				sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the Notification event handler: " + ex2.Message);
		
		// An OnError handler that throws here is not caught, so its exception leaves
		// FireNotification.
		if (OnError != null) {
			OtpserverErrorEventArgs errorArgs = new OtpserverErrorEventArgs();
			errorArgs._ErrorCode = ex.a();
			errorArgs._Description = ex.b();
			OnError(this, errorArgs);
		}
					obj.a(ex);
				return;
		}

		}

	#endregion

	#region "Public Properties Setters/Getters"
	/// <summary>
	///   A database of users containing all the per-user password settings.
	/// </summary>
	/// <remarks>
	///   <para>
	///   This is the list of known users. OTPServer looks up a user name from this list once the new authentication request is received and takes the password checking settings from this list.
	///   </para>
	///   <para>
	///   The collection here is intended to be a proxy for your user source. Every time the component needs to check if the user credentials are legitimate, the contents of this list is used. For example, if you remove a user account from a list, all further attempts to authenticate this user name will fail, even if the component is currently running.
	///   </para>
	///   <para>
	///   By default, the list will be empty and the component will not authenticate any requests.
	///   </para>
	/// </remarks>
	[System.ComponentModel.Category("OTPServer")]
	[System.ComponentModel.Description("A database of users containing all the per-user password settings.")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public nsoftware.SecureBlackbox.UserAccountList Users
	{
		get {
			try {
				sbx200ap entity = obj.f();
				// Each read wraps the same underlying list in a new UserAccountList, so changes
				// made through it reach the live user list. A null underlying list gives null.
				return (entity != null) ? new nsoftware.SecureBlackbox.UserAccountList(entity, false, 0) : null;
			}
			catch (sbx200n e) {
				throw new SecureBlackboxException(e);
			} 
		}
		set {
			try {
				// Setting null passes null through. Otherwise only the list's underlying object is
				// stored, not the wrapper.
				obj.a((value != null) ? (sbx200ap)value.GetUnderlyingObject() : null); 			}
			catch (sbx200n e) {
				throw new SecureBlackboxException(e);
			} 
		}
	}

	#endregion

	/// <summary>
	/// &lt;title&gt;Configuration Settings (Otpserver Component)&lt;/title&gt;
	/// &lt;p&gt;&lt;link OtpserverConfigurationSettings.htm, see this section for details.&gt;Configuration Settings&lt;/link&gt;&lt;/p&gt;
	/// </summary>
	public string Config(string configurationString) {
						// Every public method begins with this guard, so the license call with
						// code 202 happens on first use when none was supplied in the constructor.
						if (!this.rtk_pass) {
				sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), rtk);
				this.rtk_pass = true;
			}
					// "NodeID" is answered locally and never reaches the inner object, but only
					// after the license guard has run.
					if (configurationString == "NodeID")
			return sbx200d.a();
		try {
			return obj.ce(configurationString);
		}
		catch(sbx200n ec) {
			throw new SecureBlackboxOtpserverException(ec);
		} 
	}

	/// <summary>
	///   Verifies a HOTP password against the given shared secret and counter value.
	/// </summary>
	/// <remarks>
	///   Use this method to verify a user-provided HOTP password given the shared secret and counter value.
	/// </remarks>
	public bool IsHOTPPasswordValid(byte[] keySecret, int passwordLength, int counter, string password) {
						if (!this.rtk_pass) {
				sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), rtk);
				this.rtk_pass = true;
			}
					try {
			// Inner errors surface as SecureBlackboxOtpserverException. The number of digits,
			// counter and code are passed through unchecked here.
			return obj.a(keySecret, passwordLength, counter, password);
		}
		catch(sbx200n ec) {
			throw new SecureBlackboxOtpserverException(ec);
		} 
	}

	/// <summary>
	///   Verifies a password against the given user name.
	/// </summary>
	/// <remarks>
	///   <para>
	///   This is the main OTP validation method. It looks up the <i>Username</i> value in the <b>Users</b> list and checks the provided one-time password against the settings of that user account.
	///   </para>
	/// </remarks>
	public bool IsPasswordValid(string username, string password) {
						if (!this.rtk_pass) {
				sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), rtk);
				this.rtk_pass = true;
			}
					try {
			// The lookup uses the Users list at call time. An empty list therefore rejects every
			// user.
			return obj.a(username, password);
		}
		catch(sbx200n ec) {
			throw new SecureBlackboxOtpserverException(ec);
		} 
	}

	/// <summary>
	///   Verifies a TOTP password against the given shared secret and time interval.
	/// </summary>
	/// <remarks>
	///   Use this method to verify a user-provided TOTP password given the shared secret and time interval.
	/// </remarks>
	public bool IsTOTPPasswordValid(byte[] keySecret, int passwordLength, int timeInterval, string hashAlgorithm, string password) {
						if (!this.rtk_pass) {
				sbx200c.a(202, typeof(nsoftware.SecureBlackbox.Otpserver), rtk);
				this.rtk_pass = true;
			}
					try {
			// Arguments are passed unchanged. The hash algorithm name is not validated in this
			// layer.
			return obj.a(keySecret, passwordLength, timeInterval, hashAlgorithm, password);
		}
		catch(sbx200n ec) {
			throw new SecureBlackboxOtpserverException(ec);
		} 
	}

	}
	// Otpserver

	[ComVisible(false)]
	public class AboutOtpserverTypeEditor: sbx200a {}


}
