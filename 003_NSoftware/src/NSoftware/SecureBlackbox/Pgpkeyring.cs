using System.Reflection.Emit;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.IO;
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>The Pgpkeyring class exposes the API for PGP keyring manipulation and basic management.</summary>
	public class Pgpkeyring :IDisposable, MIPGPKeyringKeyManager, MIPGPKeyring {
		
	static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;
	private sbx200en obj;
	private object syncObj;
	private string rtk;
	private bool rtk_pass;
	private System.ComponentModel.License lob;
	private static object GetHttpContextBase() {
		return null;
	}

	private static object GetHttpContext() {
		
		try {
			// httpCtx is never assigned here, so this falls back to GetHttpContextBase, which
			// returns null; any exception also yields null.
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}

	/// <summary>Creates an instance of the control.</summary>
	public Pgpkeyring() : this(null, null) {
	}

	public Pgpkeyring(string rtk) : this(null, rtk) {
	}

	public Pgpkeyring(IContainer container) : this(container, null) {
	}

	/// <summary>
	/// All public constructors funnel here, so container registration and license setup happen
	/// exactly once per instance.
	/// </summary>
	public Pgpkeyring(IContainer container, string rtk)  {
		if (container != null) {
			container.Add(this as IComponent);
		}
		sbx200f.a();		
	
		// A failure inside sbx200en is swallowed, leaving obj null; later members that use obj
		// would then throw NullReferenceException.
		try {
			syncObj = new object();
			obj = new sbx200en(this, syncObj);
		} catch (sbx200n) {
		}
		// When sbx200r.d() holds, the license is treated as passed and any rtk argument is
		// ignored.
		if (sbx200r.d()) {
			rtk_pass = true;
			return;
		}

		// An explicit key is checked now so that later method calls skip the per-call check; with
		// no key the check is deferred to the first method call.
		if (rtk != null) {

			this.rtk = rtk;
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);

		}
	}

	/// <summary>
	/// lob is nulled so a repeated Dispose does not dispose it twice; obj is disposed each time
	/// Dispose runs.
	/// </summary>
	private void MyDispose() {
		if (lob !=null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) {
			obj.Dispose();
		}
	}

	/// <summary>Runtime license key (derived automatically from the development license).</summary>
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Category("PGPKeyring")]
	[Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense {
		// A cached non-empty key wins; otherwise a key is derived once and cached in rtk.
		get {
			if (rtk != null && rtk.Length > 0) {
				return rtk;
			}
			// Derivation failures are ignored so the getter never throws; it returns "" instead.
			try {
				int ck = 0;
				rtk = sbx200c.a(514, typeof(Pgpkeyring), ref ck);
			} catch (Exception) {}
			if (!string.IsNullOrEmpty(rtk)) {
				sbx200f.a(rtk);
			}
			if (rtk != null) {
				return rtk;
			}
			return "";
		}	
		set {
			// "-" is a sentinel that clears the key; null or "" are ignored and keep the current
			// key.
			if (value == "-") {
				rtk = null;
				sbx200f.a("");
				return;
			}
			if (value != null && value.Length > 0) {
				rtk = value;
				sbx200f.a(rtk);
			}
		}
	}

	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			MyDispose();
		}
	}

	/// <summary>
	/// Standard dispose pattern; with no finalizer defined, SuppressFinalize only skips
	/// finalization of derived types.
	/// </summary>
	public void Dispose() {
      	Dispose(true);
      	GC.SuppressFinalize(this);
   	}

	/// <summary>Fires once for every supercore event received from the underlying SecureBlackbox component.</summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	public delegate void OnSupercoreInterceptHandler(object sender, PgpkeyringSupercoreInterceptEventArgs e);

	/// <summary>Fires to report errors and warnings.</summary>
	[Description("Information about errors during PGP key management.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, PgpkeyringErrorEventArgs e);

	/// <summary>Fires to notify the application about a control flow event.</summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, PgpkeyringNotificationEventArgs e);

	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get {
			// Reading or writing SyncRoot after a constructor failure left obj null throws
			// NullReferenceException.
			return obj.ft();
		}
		set {
			obj.h(value);
		}
	}

	/// <summary>Use this method to notify component about a supercore event.</summary>
	/// <remarks>This method is used internally. There is rarely a need to invoke this method from your code.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		// With no subscriber, no event args are built and the charset is not queried.
		if (OnSupercoreIntercept != null) {

			PgpkeyringSupercoreInterceptEventArgs e = new PgpkeyringSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
			// A handler exception is not propagated to the caller; it is reported through OnError,
			// then passed to obj with code -1.
			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				sbx200n ex0 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					PgpkeyringErrorEventArgs ex1 = new PgpkeyringErrorEventArgs();
					ex1._ErrorCode = ex0.a();
					ex1._Description = ex0.b();
					OnError(this, ex1);
				}
				obj.a((Exception)ex0);

			}
		}
	}

	/// <summary>Use this method to notify component about an error event.</summary>
	/// <remarks>This method is used internally. There is rarely a need to invoke this method from your code.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// Only this event lacks the OnError forwarding on failure, so a throwing Error handler
		// cannot re-enter itself.
		if (OnError != null) {

			PgpkeyringErrorEventArgs e = new PgpkeyringErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
			try {
				OnError(this, e);
			} catch (Exception ex) {
				sbx200n ex0 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.a((Exception)ex0);

			}
		}
	}

	/// <summary>Use this method to notify component about a notification event.</summary>
	/// <remarks>This method is used internally. There is rarely a need to invoke this method from your code.</remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {

			PgpkeyringNotificationEventArgs e = new PgpkeyringNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
			// Same failure path as SupercoreIntercept: report via OnError first, then hand the
			// wrapped error to obj.
			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				sbx200n ex0 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					PgpkeyringErrorEventArgs ex1 = new PgpkeyringErrorEventArgs();
					ex1._ErrorCode = ex0.a();
					ex1._Description = ex0.b();
					OnError(this, ex1);
				}
				obj.a((Exception)ex0);

			}
		}
	}

	/// <summary>A PGP key that is being manipulated on.</summary>
	[Category("PGPKeyring")]
	[Description("A PGP key that is being manipulated on.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public PGPKey PinnedKey {
		get {
			try {
				sbx200el ret1 = obj.o();
				return ret1 == null ? null : new PGPKey(ret1);
			} catch(sbx200n ex) {
				// Internal errors surface as SecureBlackboxPgpkeyringException; the key lists
				// below use the base SecureBlackboxException instead.
				throw new SecureBlackboxPgpkeyringException(ex);
			}
		}
		set {
			try {
				// Null clears the pinned key; otherwise the unwrapped internal key is passed down.
				obj.b(value == null ? null : value.Unwrap());
			} catch(sbx200n ex) {
				throw new SecureBlackboxPgpkeyringException(ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializePinnedKey() {
		 // Lets the designer skip serializing PinnedKey when none is set.
		 return this.PinnedKey != null;
	}
	/// <summary>Public keys available in the keyring.</summary>
	[Category("PGPKeyring")]
	[Description("Public keys available in the keyring.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public PGPKeyList PublicKeys {
		get {
			try {
				sbx200eo ret1 = obj.h();
				// Each read wraps the current internal list in a new PGPKeyList object, so cache
				// the result rather than re-reading in a loop.
				return ret1 == null ? null : new PGPKeyList(ret1, true, 0);
			} catch(sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// <summary>Secret keys available in the keyring.</summary>
	[Category("PGPKeyring")]
	[Description("Secret keys available in the keyring.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public PGPKeyList SecretKeys {
		get {
			try {
				sbx200eo ret1 = obj.j();
				return ret1 == null ? null : new PGPKeyList(ret1, true, 0);
			} catch(sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// <summary>The public keys matching the selection criteria.</summary>
	[Category("PGPKeyring")]
	[Description("The public keys matching the selection criteria.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public PGPKeyList SelectedPublicKeys {
		get {
			try {
				sbx200eo ret1 = obj.k();
				return ret1 == null ? null : new PGPKeyList(ret1, true, 0);
			} catch(sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// <summary>The secret keys matching the selection criteria.</summary>
	[Category("PGPKeyring")]
	[Description("The secret keys matching the selection criteria.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public PGPKeyList SelectedSecretKeys {
		get {
			try {
				sbx200eo ret1 = obj.m();
				return ret1 == null ? null : new PGPKeyList(ret1, true, 0);
			} catch(sbx200n ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// <summary>Indicates if the keyring is in an opened state.</summary>
	[Category("PGPKeyring")]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[Description("Indicates if the keyring is in an opened state.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Opened {
		get {
			try {
				// Reports the internal opened state; exceptions are wrapped like the other
				// members.
				return obj.n();
			} catch(sbx200n ex) {
				throw new SecureBlackboxPgpkeyringException(ex);
			}
		}
	}

	/// <summary>Adds keys from an OpenPGP keyring file.</summary>
	/// <param name="filename">The name of the file that contains the keys.</param>
	/// <remarks><para>This method loads a portion of an OpenPGP keyring (public and secret keys, in the form described in RFC 4880) from the specified file and adds them to the pinned key collection. New pinned key collection will <b>not</b> immediately be selected as the current key set (i.e., <b><a target="_blank" href="/ssh/pgpkeyringpublickeys">PublicKeys</a></b> and <b><a target="_blank" href="/ssh/pgpkeyringsecretkeys">SecretKeys</a></b> properties); use <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method to do that.</para></remarks>
	public void AddFromFile(string filename) {
		// Every public method runs the deferred license check once per instance before touching
		// obj; keep this guard first in any new method.
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.c(filename);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Adds keys from two OpenPGP keyring files.</summary>
	/// <param name="publicKeyringFile">The name of the file that contains the public keyring.</param>
	/// <param name="secretKeyringFile">The name of the file that contains the secret keyring.</param>
	/// <remarks><para>This method loads a portion of an OpenPGP keyring (public and secret keys, in the form described in RFC 4880) from the specified file and adds them to the pinned key collection. New pinned key collection will <b>not</b> immediately be selected as the current key set (i.e., <b><a target="_blank" href="/ssh/pgpkeyringpublickeys">PublicKeys</a></b> and <b><a target="_blank" href="/ssh/pgpkeyringsecretkeys">SecretKeys</a></b> properties); use <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method to do that.</para></remarks>
	public void AddFromFiles(string publicKeyringFile, string secretKeyringFile) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.c(publicKeyringFile, secretKeyringFile);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Adds keys from an OpenPGP keyring stream.</summary>
	/// <param name="stream">The stream that contains the keys.</param>
	/// <remarks><para>This method loads a portion of an OpenPGP keyring (public and secret keys, in the form described in RFC 4880) from the specified stream and adds them to the pinned key collection. New pinned key collection will <b>not</b> immediately be selected as the current key set (i.e., <b><a target="_blank" href="/ssh/pgpkeyringpublickeys">PublicKeys</a></b> and <b><a target="_blank" href="/ssh/pgpkeyringsecretkeys">SecretKeys</a></b> properties); use <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method to do that.</para></remarks>
	public void AddFromStream(System.IO.Stream stream) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(stream);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>
	/// Stream counterpart of AddFromFiles: separate public and secret keyring sources.
	/// </summary>
	public void AddFromStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.c(publicKeyringStream, secretKeyringStream);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Adds keys from an external PGP key manager into the pinned key collection.</summary>
	/// <remarks><para>Call this method to add the key material configured in the <a target="_blank" href="/ssh/pgpkeyring.pinnedkey">PinnedKey</a> property into the pinned key collection. New pinned key collection will <b>not</b> immediately be selected as the current key set (i.e., <b><a target="_blank" href="/ssh/pgpkeyringpublickeys">PublicKeys</a></b> and <b><a target="_blank" href="/ssh/pgpkeyringsecretkeys">SecretKeys</a></b> properties); use <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method to do that.</para></remarks>
	public void AddPinned() {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.u();
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>
	/// Delegates to obj.v(); the difference from Close and CreateNew lies in that object.
	/// </summary>
	public void Clear() {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.v();
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	public void Close() {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.t();
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Sets advanced component configuration properties.</summary>
	public string Config(string configurationString) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		// "NodeID" is answered locally by sbx200d and never reaches obj.ce, matched
		// case-sensitively.
		if (configurationString == "NodeID") {
			return sbx200d.a();
		}
		try {
			return obj.ce(configurationString);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Resets the keyring back to an empty state.</summary>
	public void CreateNew() {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.s();
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Loads contents of the keyring from the file or a set of files.</summary>
	/// <remarks>This method loads the contents of a public or secret keyring from an OpenPGP keyring file (concatenation of OpenPGP keys compliant with RFC 4880). The keyring filenames should be passed to the method with <b>publicKeyringFile</b> and <b>secretKeyringFile</b> arguments.
	/// 
	/// The component's <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to update the current collection of keys based on a specified criteria. On the first invocation after loading the keyring the corresponding set of keys is selected from the full set of keys contained in the keyring. The <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to either intersect the currently selected set of keys with the set matching the new selection criteria or add new keys to the selection.</remarks>
	public void Load(string publicKeyringFile, string secretKeyringFile) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(publicKeyringFile, secretKeyringFile);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Loads contents of the keyring from the byte arrays.</summary>
	/// <param name="publicKeyring">Public keyring as a byte array.</param>
	/// <param name="secretKeyring">Secret keyring as a byte array.</param>
	/// <remarks>This method loads the contents of a public and a secret keyring from supplied byte arrays. The method must receive valid OpenPGP keyrings (concatenations of OpenPGP keys compliant with RFC 4880), presented as byte arrays.
	/// 
	/// The component's <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to update the current collection of keys based on a specified criteria. On the first invocation after loading the keyring the corresponding set of keys is selected from the full set of keys contained in the keyring. The <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to either intersect the currently selected set of keys with the set matching the new selection criteria or add new keys to the selection.</remarks>
	public void LoadFromBytes(byte[] publicKeyring, byte[] secretKeyring) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(publicKeyring, secretKeyring);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Loads contents of the keyring from the stream or a set of streams.</summary>
	/// <param name="publicKeyringStream">A readable stream that represents the public keyring.</param>
	/// <param name="secretKeyringStream">A readable stream that represents the secret keyring.</param>
	/// <remarks>This method loads the contents of a public or secret keyring from one or two OpenPGP keyring files (concatenation of OpenPGP keys compliant with RFC 4880).
	/// 
	/// The component's <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to update the current collection of keys based on a specified criteria. On the first invocation after loading the keyring the corresponding set of keys is selected from the full set of keys contained in the keyring. The <a target="_blank" href="/ssh/pgpkeyringselect">Select</a> method can be used to either intersect the currently selected set of keys with the set matching the new selection criteria or add new keys to the selection.</remarks>
	public void LoadFromStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(publicKeyringStream, secretKeyringStream);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>
	/// Removal by key identifier; format rules are enforced by obj.d.
	/// </summary>
	public void RemoveByID(string keyID) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.d(keyID);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>
	/// Index refers to a position in the public key list; out-of-range handling is left to obj.a.
	/// </summary>
	public void RemovePublic(int index) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(index);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>
	/// Index refers to a position in the secret key list.
	/// </summary>
	public void RemoveSecret(int index) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(index);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Save the keyring in the file or a set of files.</summary>
	/// <remarks>This method saves the contents of a public or secret keyring to an OpenPGP keyring file (concatenation of OpenPGP keys compliant with RFC 4880). The keyring filenames should be passed to the method with <b>publicKeyringFile</b> and <b>secretKeyringFile</b> arguments.</remarks>
	public void Save(string publicKeyringFile, string secretKeyringFile) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(publicKeyringFile, secretKeyringFile);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Save the keyring to a byte array.</summary>
	/// <param name="secret">Set this parameter to True to save secret keyring, and to False to save public keyring.</param>
	/// <remarks><para>This method saves the contents of a public or secret keyring to a byte array. Use this method when the keyring should be saved in memory.</para></remarks>
	public byte[] SaveToBytes(bool secret) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			return obj.a(secret);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Save the keyring to streams.</summary>
	/// <remarks>This method saves the contents of a public or secret keyring to a stream or a pair of streams.</remarks>
	public void SaveToStreams(System.IO.Stream publicKeyringStream, System.IO.Stream secretKeyringStream) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.b(publicKeyringStream, secretKeyringStream);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}

	/// <summary>Selects keys from the keyring based on search criteria.</summary>
	/// <remarks>This method selects keys from the keyring based on the passed selection parameters.</remarks>
	public void Select(string filter, bool secretOnly, int maxCount) {
		if (!rtk_pass) {
			sbx200c.a(514, typeof(Pgpkeyring), rtk);
			rtk_pass = true;
		}
		try {
			obj.a(filter, secretOnly, maxCount);
		} catch(sbx200n ex) {
			throw new SecureBlackboxPgpkeyringException(ex);
		}
	}}
}
