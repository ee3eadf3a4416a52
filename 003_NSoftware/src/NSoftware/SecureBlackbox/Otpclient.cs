/*
 * Exposes one-time password generation as a component. Otpclient forwards its properties and its
 * Config, HOTP and TOTP calls to an sbx200d1 instance built in the constructor around this
 * component and a shared sync object, and rethrows any sbx200n from it as
 * SecureBlackboxOtpclientException. A runtime license key comes from the constructor or
 * RuntimeLicense, and Config and the two generate methods run a one-time sbx200c.a check first if
 * none has run yet. The Fire methods build the event arguments, raise the matching event and catch
 * handler exceptions, which they wrap in sbx200n and hand to the sbx200d1 instance.
 */
using System;
using System.ComponentModel;
/*
 * nsOtpclient class
 *
 * One-time passwords client
 *
 */
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxOtpclientException : SecureBlackboxException {
		public SecureBlackboxOtpclientException() { }
		public SecureBlackboxOtpclientException(string msg) : base(msg) { }
		public SecureBlackboxOtpclientException(string msg, Exception e) : base(msg, e) { }

		/// <summary>
		/// Lets the component rethrow an internal sbx200n as this public exception type.
		/// </summary>
		internal SecureBlackboxOtpclientException(sbx200n e) : base(e) { }
	}
	public class OtpclientSupercoreInterceptEventArgs : EventArgs {

		/// <summary>
		/// The data fields are internal, so only this assembly fills them; handlers read them
		/// through get-only properties, while Charset can also be set.
		/// </summary>
		internal string _charset;
		public int OpId { get { return _opId; } }
		internal int _opId;
		public string Id { get { return _id; } }
		internal string _id;
		public object Obj { get { return _obj; } }
		internal object _obj;

		public string Charset { get { return _charset; } set { _charset = value; } }	}

	public class OtpclientErrorEventArgs : EventArgs {

		internal string Charset;
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;
		public string Description { get { return _Description; } }
		internal string _Description;
	}

	public class OtpclientNotificationEventArgs : EventArgs {

		internal string Charset;
		public string EventID { get { return _EventID; } }
		internal string _EventID;
		public string EventParam { get { return _EventParam; } }
		internal string _EventParam;
	}

	public class Otpclient : IDisposable, sbx200d0, sbx200p {
		public delegate void OnSupercoreInterceptHandler(object sender, OtpclientSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender, OtpclientErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, OtpclientNotificationEventArgs e);

		static private object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Returns the static httpCtx when it is set, otherwise the result of GetHttpContextBase,
		/// which is null; any exception during the lookup also yields null.
		/// </summary>
		static private object GetHttpContext()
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
	
		private static readonly Object licenseManagerLock = new Object();
		private static object httpCtx = null;
		private sbx200d1 obj;
		private Object syncObj;
		private string rtk;
		/// <summary>
		/// True once a license check has run or a key was accepted; while it is false, Config and
		/// the generate methods run the check before doing any work.
		/// </summary>
		private bool rtk_pass;
		private System.ComponentModel.License lob;

		public Otpclient() : this(null, null) {}
		public Otpclient(string rtk) : this(null, rtk) {}
		public Otpclient(System.ComponentModel.IContainer container) : this(container, null) {}
		/// <summary>
		/// The component first joins the container, then sbx200f.a() runs, then the sync object and
		/// sbx200d1 are created, and an sbx200n thrown in that step is swallowed. If sbx200r.d()
		/// returns true, the check is marked done and any rtk argument is ignored. Otherwise a
		/// non-null rtk is stored, checked through sbx200c.a(201, ...) and passed to sbx200f.a.
		/// </summary>
		public Otpclient(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this as IComponent);
			sbx200f.a();
			try {
				syncObj = new Object();
				obj = new sbx200d1(this, syncObj);
				obj.a(8);
			} catch(sbx200n) {}

			if(sbx200r.d()){
				rtk_pass = true;
				return;
			}
			if(rtk != null){
				this.rtk = rtk;
				SecureBlackbox.sbx200c.a(201, typeof(Otpclient), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			}
		}

		/// <summary>
		/// Releases and clears the license object first, then disposes obj.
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

		[Category("OTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A stored non-empty key is returned as is. Otherwise sbx200c.a is asked for one and
			// its exceptions are ignored. A non-empty result is passed to sbx200f.a, and a missing
			// key comes back as an empty string rather than null.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				} else {
					try {
						int pl = 0;
						rtk = SecureBlackbox.sbx200c.a(201, typeof(Otpclient), ref pl);
					} catch(Exception) {}
					if (!String.IsNullOrEmpty(rtk)) {
						sbx200f.a(rtk);
					}
					return rtk ?? "";
				}
			}
			set {
				// The value "-" clears the key and passes an empty string to sbx200f.a; null or
				// empty values are ignored, so the previous key stays in place.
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

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Reports errors during one-time password (OTP) generation.")]
		public event OnErrorHandler OnError;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Object SyncRoot {
			get { return obj.ft(); }
			set { obj.h(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if(OnSupercoreIntercept != null) {
				OtpclientSupercoreInterceptEventArgs e = new OtpclientSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex) {
					sbx200n sbbException = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " +
					ex.Message);
					if(OnError != null) {
						OtpclientErrorEventArgs ee = new OtpclientErrorEventArgs();
						ee._ErrorCode = sbbException.a();
						ee._Description = sbbException.b();
						OnError(this, ee);
					}
					((sbx200t)this.obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OtpclientErrorEventArgs e = new OtpclientErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				}
				catch (Exception ex) {
					sbx200n sbbException = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " +
					ex.Message);
					((sbx200t)this.obj).a(sbbException);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if(OnNotification != null) {
				OtpclientNotificationEventArgs e = new OtpclientNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch (Exception ex) {
					sbx200n sbbException = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " +
					ex.Message);
					if(OnError != null) {
						OtpclientErrorEventArgs ee = new OtpclientErrorEventArgs();
						ee._ErrorCode = sbbException.a();
						ee._Description = sbbException.b();
						OnError(this, ee);
					}
					((sbx200t)this.obj).a(sbbException);
				}
			}
		}

		/**
		* KeySecret: The OTP key secret.
		*
		* The OTP key secret shared with generator and verifying server.
	*/
		[Category("OTPClient")]
		[Description("The OTP key secret.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] KeySecret {
			get {
				try {
					return this.obj.f();
				} catch(sbx200n e) {
					throw new SecureBlackboxOtpclientException(e);
				}
			}
			set {
				try {
					// Stores a copy of the caller's array, so later changes to that array do not
					// reach obj; null is passed through unchanged.
					this.obj.a((value != null) ? (byte[])value.Clone() : null);
				} catch(sbx200n e) {
					throw new SecureBlackboxOtpclientException(e);
				}
			}
		}

		/**
		* PasswordLength: Specifies the length of the password to generate.
		*
		* Use this property to specify the desired length of the OTP password to generate.
	*/
		[Category("OTPClient")]
		[Description("Specifies the length of the password to generate.")]
		[Browsable(true)]
		[DefaultValue(8)]
		public int PasswordLength {
			get {
				try {
					return this.obj.g();
				} catch(sbx200n e) {
					throw new SecureBlackboxOtpclientException(e);
				}
			}
			set {
				try {
					// Forwards the value as given; any range check is left to obj, and its sbx200n
					// is rethrown as SecureBlackboxOtpclientException.
					this.obj.a(value);
				} catch(sbx200n e) {
					throw new SecureBlackboxOtpclientException(e);
				}
			}
		}

		/**
		* Config: Sets or retrieves a configuration setting.
		*
		* Config sets or retrieves component's configuration settings.
	*/
		public string Config(string configurationString) {
			// Runs the license check once, if it has not run yet, before answering.
			if(!rtk_pass) {
				SecureBlackbox.sbx200c.a(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}

			// Only the exact, case-sensitive string "NodeID" is answered by sbx200d.a() without
			// consulting obj; every other string goes to obj.
			if(configurationString == "NodeID")
				return sbx200d.a();
			
			try {
				return this.obj.ce(configurationString);
			} catch(sbx200n e) {
				throw new SecureBlackboxOtpclientException(e);
			}
		}


		/**
		* GenerateHOTPPassword: Generates an HOTP one-time password.
		*
		* This method generates an HOTP password based on the given key secret, password length, and counter value.
	*/
		public string GenerateHOTPPassword(int counter) {
			// Runs the same one-time license check as Config; the counter is passed unchanged to
			// obj, which returns the password.
			if(!rtk_pass) {
				SecureBlackbox.sbx200c.a(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}

			try {
				return this.obj.b(counter);
			} catch(sbx200n e) {
				throw new SecureBlackboxOtpclientException(e);
			}
		}

		/**
		* GenerateTOTPPassword: Generates a TOTP one-time password.
		*
		* This method generates a TOTP password based on the given key secret, password length, time interval, HMAC algorithm, and the current time.
	*/
		public string GenerateTOTPPassword(int timeInterval, string hashAlgorithm) {
			// Runs the same one-time license check; the interval and the hash algorithm name go
			// unchanged to obj, which returns the password.
			if(!rtk_pass) {
				SecureBlackbox.sbx200c.a(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}

			try {
				return this.obj.a(timeInterval, hashAlgorithm);
			} catch(sbx200n e) {
				throw new SecureBlackboxOtpclientException(e);
			}
		}

	}
}
