namespace nsoftware.SecureBlackbox {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	/// <summary>
	///   The Passwordvault class.
	/// </summary>
	/// <remarks>
	/// <para>
	///   The Password Vault can securely store passwords and various values associated with them. The passwords and the values might be encrypted with a password.
	/// </para>
	/// <para>
	///   The following types are provided by the Passwordvault class:
	/// <list type="bullet">
	/// <item><see cref="PasswordvaultEntryKeyNeededEventArgs" /></item>
	/// <item><see cref="PasswordvaultErrorEventArgs" /></item>
	/// <item><see cref="PasswordvaultKeyNeededEventArgs" /></item>
	/// <item><see cref="PasswordvaultNotificationEventArgs" /></item>
	/// <item><see cref="PasswordvaultSupercoreInterceptEventArgs" /></item>
	/// </list>
	/// </para>
	/// </remarks>
	public class Passwordvault :
		IDisposable
		, sbx200d4
		, sbx200p {

		#region "Implementation"
		 /// <summary>
		 /// Every public member forwards to this object. If its construction threw, the swallowed
		 /// error leaves it null and later calls fail.
		 /// </summary>
		 private sbx200d5 obj;
		 private object syncObj;

		/// <summary>
		/// Holds the runtime license string. Null and empty both count as unset in the
		/// RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set to true once the license call with code 411 has run, so each public method makes
		/// that call at most once per instance.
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
		/// Returns httpCtx when it is set, otherwise the base lookup. Any exception becomes null.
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
		public Passwordvault() : this(null, null) { }

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		public Passwordvault(string rtk) : this(null, rtk) { }

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		public Passwordvault(IContainer container) : this(container, null) { }

		/// <summary>
		/// Reserved for future use.
		/// </summary>
		public Passwordvault(IContainer container, string rtk) {
			// The component registers with its container first, so the container can dispose it
			// even if later setup fails.
			if (container != null)
				container.Add(this as IComponent);
			sbx200f.a();
			// Resets description, entry password, vault password, platform protection and title to
			// their defaults, matching the DefaultValue attributes. Any sbx200n is swallowed, and
			// a failure partway leaves the later defaults unset.
			try {
				this.syncObj = new object();
				this.obj = new sbx200d5(this, syncObj);
				this.obj.d("");
				this.obj.f("");
				this.obj.e("");
				this.obj.a(false);
				this.obj.c("");
			} catch (sbx200n e2) {
				//ignore any exception
			}


			// When this check passes, the license string passed in is ignored and all public
			// methods skip the license step.
			if(sbx200r.d())
			{
				rtk_pass=true;
				return;
			}
					// A null license string leaves rtk_pass false, so the first public method call
					// makes the license call.
					if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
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
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty stored value is returned as is. Otherwise a value is fetched with code
			// 411 and cached.
			get {
				if (this.rtk != null && this.rtk.Length > 0)
					return this.rtk;
								// Any exception from the fetch is swallowed. The getter then
								// returns an empty string rather than throwing.
								try {
					int status = 0;
					this.rtk = sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), ref status);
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
			// The value "-" clears the license and passes an empty string on. Null or empty values
			// are ignored.
			set {
				if (value == "-") {
					this.rtk = null;
					sbx200f.a("");
				} else
				if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx200f.a(this.rtk); 				}
			}
		}
		
		/// <summary>
		///   Cleans up any resources being used.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		// Cleanup runs only for an explicit Dispose. The class has no finalizer, so the false
		// branch does nothing.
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
			// Suppresses finalization for derived types that may add a finalizer.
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
		public delegate void OnSupercoreInterceptHandler(object sender, PasswordvaultSupercoreInterceptEventArgs e);
		
		/// <summary>
		///   This event is fired to request an entry encryption/decryption key from the application.
		/// </summary>
		/// <remarks>
		///   <para>
		///     If a password is not specified for an entry, and an entry-level key is not set explicitly, this event fires. The event handler might then choose to provide appropriate key or cancel the operation.
		///   </para>
		/// 	<para>
		///     Please note that the vault-level password is set and used separately from the entry-level password.
		///   </para>
		/// </remarks>
		[System.ComponentModel.Description("This event is fired to request an entry encryption/decryption key from the application.")]
		public event OnEntryKeyNeededHandler OnEntryKeyNeeded;
		public delegate void OnEntryKeyNeededHandler(object sender, PasswordvaultEntryKeyNeededEventArgs e);
		
		/// <summary>
		///   Informs about errors during cryptographic operations.
		/// </summary>
		/// <remarks>
		///   This event is fired to report an error condition.
		/// </remarks>
		[System.ComponentModel.Description("Informs about errors during cryptographic operations.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, PasswordvaultErrorEventArgs e);
		
		/// <summary>
		///   This event is fired to request a vault encryption/decryption key from the application.
		/// </summary>
		/// <remarks>
		///   <para>
		///     If a password is not specified for the vault, and the key is not set explicitly, this event fires. The event handler might then choose to provide appropriate key or cancel the operation.
		///   </para>
		/// </remarks>
		[System.ComponentModel.Description("This event is fired to request a vault encryption/decryption key from the application.")]
		public event OnKeyNeededHandler OnKeyNeeded;
		public delegate void OnKeyNeededHandler(object sender, PasswordvaultKeyNeededEventArgs e);
		
		/// <summary>
		///   This event notifies the application about an underlying control flow event.
		/// </summary>
		[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, PasswordvaultNotificationEventArgs e);
		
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
				// The setter casts obj to sbx200t before the call, while the getter calls ft
				// directly on obj.
				return obj.ft();
			}
		
			set {
				((sbx200t) obj).h(value); 			}
		}

		#endregion
		#region "Events firing methods"
		/// <summary>
		///   Fires the OnSupercoreIntercept event.
		/// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	  	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
				// With no subscriber, the event args are never built.
				if (OnSupercoreIntercept == null)
				return;
			PasswordvaultSupercoreInterceptEventArgs e = new PasswordvaultSupercoreInterceptEventArgs();
					e.Charset = obj.ar();
			e._opId = (int) opId;
			e._id = (string) id;
			e._obj = (object) sbbObj;
			// A handler exception is wrapped with code -1, reported through OnError if subscribed,
			// then given to the inner object. It never reaches the caller.
			try {
			OnSupercoreIntercept(this, e);
			}
			catch (System.Exception ex2) {
					sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex2.Message);
			
			if (OnError != null) {
				PasswordvaultErrorEventArgs errorArgs = new PasswordvaultErrorEventArgs();
				errorArgs._ErrorCode = ex.a();
				errorArgs._Description = ex.b();
				OnError(this, errorArgs);
			}
						((sbx200t) obj).a(ex);
					return;
			}

			}

		/// <summary>
		///   Fires the OnEntryKeyNeeded event.
		/// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	  	public void FireEntryKeyNeeded(string entryName, bool[] cancel) {
				// With no subscriber, cancel[0] is left unchanged, so the caller's default decides
				// whether to go on without a key.
				if (OnEntryKeyNeeded == null)
				return;
			PasswordvaultEntryKeyNeededEventArgs e = new PasswordvaultEntryKeyNeededEventArgs();
					e.Charset = obj.ar();
			e._EntryName = (string) entryName;
			// Only the first element of cancel is read and written. The array acts as a one-slot
			// out parameter and must hold at least one element.
			e._Cancel = (bool) cancel[0];
			try {
			OnEntryKeyNeeded(this, e);
			}
			catch (System.Exception ex2) {
					sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the EntryKeyNeeded event handler: " + ex2.Message);
			
			if (OnError != null) {
				PasswordvaultErrorEventArgs errorArgs = new PasswordvaultErrorEventArgs();
				errorArgs._ErrorCode = ex.a();
				errorArgs._Description = ex.b();
				OnError(this, errorArgs);
			}
						((sbx200t) obj).a(ex);
			}
			// Runs even after a handler exception, because that catch block does not return. A
			// Cancel set before the throw is still passed back.
			cancel[0] = e._Cancel;

			}

		/// <summary>
		///   Fires the OnError event.
		/// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	  	public void FireError(int errorCode, string description) {
				if (OnError == null)
				return;
			PasswordvaultErrorEventArgs e = new PasswordvaultErrorEventArgs();
					e.Charset = obj.ar();
			e._ErrorCode = (int) errorCode;
			e._Description = (string) description;
			try {
			// An exception from an Error handler is not sent back to OnError, which avoids
			// recursion.
			OnError(this, e);
			}
			catch (System.Exception ex2) {
					sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the Error event handler: " + ex2.Message);
			((sbx200t) obj).a(ex);
					return;
			}

			}

		/// <summary>
		///   Fires the OnKeyNeeded event.
		/// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	  	public void FireKeyNeeded(bool[] cancel) {
				// With no subscriber, cancel[0] keeps the caller's value.
				if (OnKeyNeeded == null)
				return;
			PasswordvaultKeyNeededEventArgs e = new PasswordvaultKeyNeededEventArgs();
					e.Charset = obj.ar();
			// cancel must hold at least one element. Only index 0 is used, for both input and
			// output.
			e._Cancel = (bool) cancel[0];
			try {
			OnKeyNeeded(this, e);
			}
			catch (System.Exception ex2) {
					sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the KeyNeeded event handler: " + ex2.Message);
			
			if (OnError != null) {
				PasswordvaultErrorEventArgs errorArgs = new PasswordvaultErrorEventArgs();
				errorArgs._ErrorCode = ex.a();
				errorArgs._Description = ex.b();
				OnError(this, errorArgs);
			}
						((sbx200t) obj).a(ex);
			}
			// Runs even after a handler exception, because the catch block does not return, so the
			// handler's last Cancel value is always returned.
			cancel[0] = e._Cancel;

			}

		/// <summary>
		///   Fires the OnNotification event.
		/// </summary>
	    [EditorBrowsable(EditorBrowsableState.Never)]
	  	public void FireNotification(string eventID, string eventParam) {
				if (OnNotification == null)
				return;
			PasswordvaultNotificationEventArgs e = new PasswordvaultNotificationEventArgs();
					e.Charset = obj.ar();
			e._EventID = (string) eventID;
			e._EventParam = (string) eventParam;
			try {
			// A throwing Notification handler is reported through OnError. An exception raised
			// inside OnError itself propagates out.
			OnNotification(this, e);
			}
			catch (System.Exception ex2) {
					sbx200n ex = new sbx200n(ex2, -1, "An unhandled error occurred in the Notification event handler: " + ex2.Message);
			
			if (OnError != null) {
				PasswordvaultErrorEventArgs errorArgs = new PasswordvaultErrorEventArgs();
				errorArgs._ErrorCode = ex.a();
				errorArgs._Description = ex.b();
				OnError(this, errorArgs);
			}
						((sbx200t) obj).a(ex);
					return;
			}

			}
		#endregion
		#region "Public Properties Setters/Getters"
		/// <summary>
		///   The description of the vault.
		/// </summary>
		/// <remarks>
		///   <para>
		///   A free-form description of the vault.
		///   </para>
		///   </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.Description("The description of the vault.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		public string Description
		{
			get {
				try {
					return obj.n();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// The constructor sets this to an empty string, which is why the default value
					// is "".
					obj.d(value); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   Provides an encryption key for the current entry.
		/// </summary>
		/// <remarks>
		///   This property specifies an encryption key that will be used for the current entry. If an empty value is specified, the entry is saved unencrypted.
		/// </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.Description("Provides an encryption key for the current entry.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] EntryKey
		{
			get {
				try {
					return obj.s();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// The array is cloned, so later changes to the caller's array do not alter the
					// stored key. Null passes through as null.
					obj.f(((value != null) ? ((byte[])value.Clone()) : null)); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   Provides an encryption password for the current entry.
		/// </summary>
		/// <remarks>
		///   This property specifies the password which will be used to produce an encryption key for the current entry. If an empty value is specified, no password and no key will be used, and the entry will be saved unencrypted.
		/// </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.Description("Provides an encryption password for the current entry.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		public string EntryPassword
		{
			get {
				try {
					return obj.t();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// This calls the same member name as the EntryKey setter, with a string
					// instead of a byte array. Overloading picks the string version.
					obj.f(value); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   Provides an encryption key for the vault.
		/// </summary>
		/// <remarks>
		///   This property specifies the encryption key that will be used when saving or loading the vault. It might also be provided as a part of OnKeyNeeded event handler.
		/// </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.Description("Provides an encryption key for the vault.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public byte[] Key
		{
			get {
				try {
					return obj.o();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// The caller's array is cloned before it is stored. Null passes through
					// unchanged.
					obj.e(((value != null) ? ((byte[])value.Clone()) : null)); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   Provides an encryption password for the vault file.
		/// </summary>
		/// <remarks>
		///   This property specifies the password which will be used to produce an encryption key for the vault. It might also be provided as a part of OnKeyNeeded event handler. If an empty value is specified, no password and no key will be used, and the vault will be saved unencrypted.
		/// </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.Description("Provides an encryption password for the vault file.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		public string Password
		{
			get {
				try {
					return obj.p();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// A string argument selects the string overload, which is separate from the
					// byte-array Key setter.
					obj.e(value); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   Enables platform-based protection of the master key.
		/// </summary>
		/// <remarks>
		///   When enabled, the master key of the vault is additionally protected by the platform, so the vault can only be opened on the platform where it was protected. This setting has no direct effect on how encrypted entries are saved.
		/// </remarks>
		[System.ComponentModel.Category("PasswordVault")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Enables platform-based protection of the master key.")]
		[System.ComponentModel.Browsable(true)]
		public bool PlatformProtection
		{
			get {
				try {
					return obj.r();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// The constructor sets this to false, matching DefaultValue(false).
					obj.a(value); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		/// <summary>
		///   The title of the vault.
		/// </summary>
		/// <remarks>
		///   The title of the vault. This property should help to identify the vault from the user point of view.
		///   </remarks>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The title of the vault.")]
		[System.ComponentModel.Category("PasswordVault")]
		public string Title
		{
			get {
				try {
					return obj.m();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
			set {
				try {
					// The constructor sets this to an empty string.
					obj.c(value); 				}
				catch (sbx200n e) {
					throw new SecureBlackboxPasswordvaultException(e);
				} 
			}
		}

		#endregion

		/// <summary>
		///   Adds a new entry.
		/// </summary>
		/// <remarks>
		///   This method can be used to add a new entry into the password vault. 
		/// <para>
		///     Once the entry is added, you can manipulate its value, as well as encryption key and/or password by calling the methods like <b>SetEntryValueStr</b> Or <b>ChangeEntryPassword</b>.
		///   </para>
		/// </remarks>
		public void AddEntry(string entryName) {
							// Every public method begins with this guard, so the license call with
							// code 411 happens on first use when none was supplied in the
							// constructor.
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.q(entryName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Changes the encryption key for an entry.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Use this method to change an encryption key that is used to encrypt, and decrypt the entry.
		///   </para>
		/// 	<para>
		///     The method can be called both for newly created entries and for those loaded from a vault.
		///   </para>
		/// </remarks>
		public void ChangeEntryKey(string entryName, byte[] newKey) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// newKey is passed without cloning, unlike the EntryKey and Key setters.
				obj.a(entryName, newKey);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Changes the encryption password for an entry.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Use this method to change an encryption password that is used to create an encryption key to encrypt (and decrypt) the entry.
		///   </para>
		/// 	<para>
		///     The method can be called both for newly created entries and for those loaded from a vault.
		///   </para>
		/// </remarks>
		public void ChangeEntryPassword(string entryName, string newPassword) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.d(entryName, newPassword);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Closes a previously opened vault.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Use this method to close the currently opened vault.
		///   </para>
		/// </remarks>
		public void Close() {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.af();
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		/// &lt;title&gt;Configuration Settings (Passwordvault Component)&lt;/title&gt;
		/// &lt;p&gt;&lt;link PasswordvaultConfigurationSettings.htm, see this section for details.&gt;Configuration Settings&lt;/link&gt;&lt;/p&gt;
		/// </summary>
		public string Config(string configurationString) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						// "NodeID" is answered locally and never reaches the inner object, but
						// only after the license guard has run.
						if (configurationString == "NodeID")
				return sbx200d.a();
			try {
				return obj.ce(configurationString);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Get the value of a field stored in an existing entry.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Use this method to retrive value of a field in an existing entry. The method will automatically attempt to decrypt the field if it was stored encrypted.
		///   </para>
		/// </remarks>
		public byte[] GetEntryValue(string entryName, string fieldName) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// Errors from the inner call, including failed decryption, surface as
				// SecureBlackboxPasswordvaultException.
				return obj.a(entryName, fieldName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Get the string value of a field stored in an existing entry.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Use this method to retrive value of a field in an existing entry. The method will automatically attempt to decrypt the field if it was stored encrypted.
		///   </para>
		/// </remarks>
		public string GetEntryValueStr(string entryName, string fieldName) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				return obj.b(entryName, fieldName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Retrieves a list of entry in the vault.
		/// </summary>
		/// <remarks>
		///   This method returns the list of entries present in a vault as a string.
		/// </remarks>
		public string ListEntries() {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				return obj.ag();
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Retrieves a list of fields stored in a vault entry.
		/// </summary>
		/// <remarks>
		///   This method returns the list of fields present in a vault entry as a string. Encrypted fields are included if <i>includeEncrypted</i> is true.
		/// </remarks>
		public string ListFields(string entryName, bool includeEncrypted) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// includeEncrypted is passed through unchanged. Whether encrypted fields are
				// listed depends on it.
				return obj.a(entryName, includeEncrypted);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Opens a vault from a ByteArray.
		/// </summary>
		/// <remarks>
		///   Use this method to open a vault from a ByteArray.
		/// </remarks>
		public void OpenBytes(byte[] vaultBytes) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// vaultBytes is passed as given, without a null check or a copy.
				obj.g(vaultBytes);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Opens an existing vault file for reading.
		/// </summary>
		/// <remarks>
		///   This method is called to open an existing vault file for accessing or modifying its contents.
		///   </remarks>
		public void OpenFile(string fileName) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.o(fileName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Opens a vault from a Stream.
		/// </summary>
		/// <remarks>
		///   Use this method to open a vault from any .NET Stream object.
		/// </remarks>
		public void OpenStream(Stream vaultStream) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// The stream is passed through. This wrapper neither disposes nor repositions it.
				obj.c(vaultStream);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Erases all the entries stored in a vault.
		/// </summary>
		/// <remarks>
		///   This metod removes all entries in a vault, both encrypted and unencrypted. 
		/// </remarks>
		public void RemoveAllEntries() {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.ah();
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Removes an entry from a vault.
		/// </summary>
		/// <remarks>
		///   Use this method to remove the entry to make it no longer stored in a vault.
		/// </remarks>
		public void RemoveEntry(string entryName) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.r(entryName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Removes a field from an entry in a vault.
		/// </summary>
		/// <remarks>
		///   Use this method to remove a value associated with an entry to make it no longer stored in a vault.
		/// </remarks>
		public void RemoveField(string entryName, string fieldName) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.c(entryName, fieldName);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Saves a vault to a ByteArray.
		/// </summary>
		/// <remarks>
		///   Use this method to save a vault to a ByteArray.
		/// </remarks>
		public byte[] SaveBytes() {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				return obj.ae();
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Saves the vault to a file.
		/// </summary>
		/// <remarks>
		///   Applications call this method to save a vault to a specified file.
		///   </remarks>
		public void SaveFile(string filename) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				obj.p(filename);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Saves a vault to a Stream.
		/// </summary>
		/// <remarks>
		///   Use this method to save a vault to any .NET Stream object.
		/// </remarks>
		public void SaveStream(Stream vaultStream) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// The stream is written through and left open. This wrapper does not flush or
				// close it.
				obj.d(vaultStream);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Sets a value of a field stored in an entry.
		/// </summary>
		/// <remarks>
		///   Use this method to set value of a field in an existing entry. If the Encrypted parameter is set to True, the value will be encrypted with the key set on entry level with <b>ChangeEntryKey</b> or <b>ChangeEntryPassword</b>. If no key has been set at this point, <b>OnEntryKeyNeeded</b> will be fired to provide the key.
		///   </remarks>
		public void SetEntryValue(string entryName, string fieldName, byte[] fieldValue, bool encrypted) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// With encrypted set and no entry key available, OnEntryKeyNeeded may fire during
				// this call.
				obj.a(entryName, fieldName, fieldValue, encrypted);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		/// <summary>
		///   Sets a string value of a field stored in an entry.
		/// </summary>
		/// <remarks>
		///   Use this method to set string value of a field in an existing entry. If the Encrypted parameter is set to True, the value will be encrypted with the key set on entry level with <b>ChangeEntryKey</b> or <b>ChangeEntryPassword</b>. If no key has been set at this point, <b>OnEntryKeyNeeded</b> will be fired to provide the key.
		///   </remarks>
		public void SetEntryValueStr(string entryName, string fieldName, string fieldValueStr, bool encrypted) {
							if (!this.rtk_pass) {
					sbx200c.a(411, typeof(nsoftware.SecureBlackbox.Passwordvault), rtk);
					this.rtk_pass = true;
				}
						try {
				// The string overload is chosen by the argument type. It differs from
				// SetEntryValue only in the value type.
				obj.a(entryName, fieldName, fieldValueStr, encrypted);
			}
			catch(sbx200n ec) {
				throw new SecureBlackboxPasswordvaultException(ec);
			} 
		}

		}
		// Passwordvault

		[ComVisible(false)]
		public class AboutPasswordvaultTypeEditor: sbx200a {}


}
