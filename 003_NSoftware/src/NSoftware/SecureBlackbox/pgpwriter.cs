/*
 * Exposes PGP encryption, signing and clear-text signing of byte arrays, strings, files, folders
 * and streams as a component. Every property and operation is forwarded to a single PgpwriterCore
 * instance. The core calls back into the component through the Fire methods, which pack arguments
 * into event-args objects, run the application's handlers and copy any changed values back into
 * one-element arrays supplied by the core. Each operation runs a license check until one has
 * passed, then calls the core and rethrows core errors as the component's own exception type.
 * Async variants run the same core call on a task, allow one pending async call at a time through
 * a shared name field, and report core errors through a matching Completed event instead of
 * throwing.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using nsoftware.SecureBlackbox;
	using System.IO;
	using System.Net.Http;
	using System.Threading.Tasks;
	using System.Net.Http.Headers;

	/// <summary>
	/// Implements the event-sink interface so the core built in the constructor can raise events
	/// through this instance, and IDisposable so that core is released with the component.
	/// </summary>
	public class Pgpwriter : IDisposable, IPgpwriterEventSink, ISecureBlackboxBase {
		/// <summary>
		/// The core that holds every setting and does the actual work; each property and operation
		/// below reads or calls it. It is created in the constructor with this instance as its
		/// event sink.
		/// </summary>
		private PgpwriterCore obj;
		/// <summary>
		/// Handed to the core at construction as its lock object. SyncRoot reads and writes the
		/// core's lock object, not this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key. It stays null until it is passed to the constructor, assigned through
		/// RuntimeLicense, or fetched by the RuntimeLicense getter. It is the key passed to each
		/// deferred LicenseChecker.Check call.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the constructor finds a valid runtime license or a
		/// LicenseChecker.Check call returns. While it is false, every operation calls Check before
		/// doing any work. Nothing in this class sets it back to false.
		/// </summary>
		private Boolean rtk_pass;

		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Disposed and cleared by MyDispose when non-null.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Static and initially null; GetHttpContext returns it when it has been set and otherwise
		/// falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx is unset.
		/// </summary>
		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception thrown while resolving the context is caught and turned into a null
		/// result, so callers get either an object or null.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Creates a component with no container and no runtime key. Licensing then depends on
		/// RuntimeLicenseInfo in the main constructor, or on the first operation's deferred check
		/// with a null key.
		/// </summary>
		public Pgpwriter() : this(null, null) { }

		/// <summary>
		/// Supplies a runtime key without a container. The key is checked and registered at once
		/// unless a runtime license is already valid.
		/// </summary>
		public Pgpwriter(string rtk) : this(null, rtk) { }

		/// <summary>
		/// For designer containers: the component is added to the container but receives no runtime
		/// key.
		/// </summary>
		public Pgpwriter(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// Construction order: join the container, initialize the runtime, build the core with its
		/// default settings, then settle licensing. The core exists before any license check, and
		/// properties never call the checker, so settings can be read and written even while the
		/// check is deferred to the first operation.
		/// </summary>
		public Pgpwriter(System.ComponentModel.IContainer container, string rtk) {
			if(container != null) {
				container.Add(this as System.ComponentModel.IComponent);
			}

			// Called before the core object is created and before any license call in this
			// constructor.
			RuntimeSetup.Initialize();
			try {
				syncObj = new object();
				// Passing this makes the component the core's event sink, which is how the Fire
				// methods get called; syncObj is handed over as the shared lock object.
				obj = new PgpwriterCore(this, syncObj);
				// These defaults match the DefaultValue attributes on the corresponding
				// properties, such as "CAST5" for EncryptionAlgorithm and "Uncompressed" for
				// CompressionAlgorithm. If any of these calls throws a core exception, the
				// remaining defaults are skipped and construction continues to the licensing step.
				obj.set_ArmorHeaders("");
				obj.set_Armor(false);
				obj.set_ArmorBoundary("");
				obj.set_CompressionAlgorithm("Uncompressed");
				obj.set_Compress(false);
				obj.set_CompressionLevel(0);
				obj.set_EncryptionAlgorithm("CAST5");
				obj.set_Filename("");
				obj.set_HashAlgorithm("");
				obj.set_InputIsText(false);
				obj.set_Passphrase("");
				obj.set_Protection(0);
				obj.set_Profile("");
				obj.set_Timestamp("");
			} catch(SecureBlackboxCoreException) {
				
			}
			// A valid runtime license ends construction with the flag set. Otherwise a supplied
			// key is checked immediately. With neither, rtk_pass stays false and the check moves
			// to the first operation.
			if(RuntimeLicenseInfo.IsRuntimeLicenseValid()) {
				rtk_pass = true; return;
			} else if(rtk != null) {
				this.rtk = rtk;
				// Check runs before the flag is set and the key is registered, so if Check throws,
				// the constructor exits with neither done.
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
				RuntimeSetup.SetLicenseKey(this.rtk);
				return;
			}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content )]
		[Category("PGPWriter")  ]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it asks LicenseChecker for a
			// key, ignoring any exception, registers a non-empty result with RuntimeSetup, and
			// returns "" rather than null. Example: with no cached key and a lookup that throws,
			// the getter returns "" and registers nothing.
			get {
				if(this.rtk != null && this.rtk.Length > 0) return this.rtk;
				// GetRuntimeKey requires the ref argument; the value it writes is discarded.
				try { int ignore = 0; rtk = LicenseChecker.GetRuntimeKey(516, typeof(Pgpwriter), ref ignore); } catch(System.Exception) {}
				if(!string.IsNullOrEmpty(rtk)) RuntimeSetup.SetLicenseKey(this.rtk);
				return this.rtk != null ? this.rtk : "";
			}
			set {
				// "-" is a reset marker: it clears the cached key and registers an empty key with
				// RuntimeSetup. Null or empty values are ignored, so assigning "" keeps the
				// previous key. Any other value is cached and registered at once.
				if(value == "-") { this.rtk = null; RuntimeSetup.SetLicenseKey(""); return; }
				if(value != null && value.Length > 0) {
					this.rtk = value;
					RuntimeSetup.SetLicenseKey(this.rtk);
				}
			}
		}

		/// <summary>
		/// Raised through FireSupercoreIntercept with an operation id, an identifier and an
		/// underlying object from the core. If the handler throws, the exception is turned into a
		/// recorded error and does not propagate.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept; public delegate void OnSupercoreInterceptHandler (object sender, PgpwriterSupercoreInterceptEventArgs e);
		/// <summary>
		/// Raised by FireError. It is also raised by the other Fire methods, with error code -1,
		/// when their own handler throws.
		/// </summary>
		[Description("Information about errors during PGP encryption.")]
		public event OnErrorHandler OnError; public delegate void OnErrorHandler (object sender, PgpwriterErrorEventArgs e);
		/// <summary>
		/// A handler returns its result by setting the event's SignedData, which FireExternalSign
		/// copies back to the core's array.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign; public delegate void OnExternalSignHandler (object sender, PgpwriterExternalSignEventArgs e);
		/// <summary>
		/// A handler either supplies a passphrase or asks to skip the key; both values are copied
		/// back to the core's arrays.
		/// </summary>
		[Description("Requests a key protection password from the application.")]
		public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded; public delegate void OnKeyPassphraseNeededHandler (object sender, PgpwriterKeyPassphraseNeededEventArgs e);
		/// <summary>
		/// Carries an event ID and a parameter string from the core unchanged; nothing flows back.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification; public delegate void OnNotificationHandler (object sender, PgpwriterNotificationEventArgs e);
		/// <summary>
		/// If a handler sets Cancel, the value is copied into the core's cancel flag; acting on it
		/// is left to the core.
		/// </summary>
		[Description("Reports the progress of the decryption operation.")]
		public event OnProgressHandler OnProgress; public delegate void OnProgressHandler (object sender, PgpwriterProgressEventArgs e);

		/// <summary>
		/// The Completed events for the async methods are raised from the worker task's finally
		/// block. They therefore run on the task's thread, after asyncMethodName is cleared,
		/// whether or not the call failed. The error fields are filled only when the core threw a
		/// SecureBlackboxCoreException.
		/// </summary>
		public event OnClearTextSignCompletedHandler ClearTextSignCompleted; public delegate void OnClearTextSignCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnClearTextSignFileCompletedHandler ClearTextSignFileCompleted; public delegate void OnClearTextSignFileCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnClearTextSignStreamCompletedHandler ClearTextSignStreamCompleted; public delegate void OnClearTextSignStreamCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnClearTextSignStringCompletedHandler ClearTextSignStringCompleted; public delegate void OnClearTextSignStringCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);

		/// <summary>
		/// One Completed event per async encrypt variant; each is raised only by its own async
		/// method.
		/// </summary>
		public event OnEncryptCompletedHandler EncryptCompleted; public delegate void OnEncryptCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptAndSignCompletedHandler EncryptAndSignCompleted; public delegate void OnEncryptAndSignCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptAndSignFileCompletedHandler EncryptAndSignFileCompleted; public delegate void OnEncryptAndSignFileCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptAndSignFolderCompletedHandler EncryptAndSignFolderCompleted; public delegate void OnEncryptAndSignFolderCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptAndSignStreamCompletedHandler EncryptAndSignStreamCompleted; public delegate void OnEncryptAndSignStreamCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptAndSignStringCompletedHandler EncryptAndSignStringCompleted; public delegate void OnEncryptAndSignStringCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptFileCompletedHandler EncryptFileCompleted; public delegate void OnEncryptFileCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptFolderCompletedHandler EncryptFolderCompleted; public delegate void OnEncryptFolderCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptStreamCompletedHandler EncryptStreamCompleted; public delegate void OnEncryptStreamCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnEncryptStringCompletedHandler EncryptStringCompleted; public delegate void OnEncryptStringCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);

		/// <summary>
		/// The sign events follow the same pattern; SignFolderCompleted belongs to the one sign
		/// variant without a detached flag.
		/// </summary>
		public event OnSignCompletedHandler SignCompleted; public delegate void OnSignCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnSignFileCompletedHandler SignFileCompleted; public delegate void OnSignFileCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnSignFolderCompletedHandler SignFolderCompleted; public delegate void OnSignFolderCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnSignStreamCompletedHandler SignStreamCompleted; public delegate void OnSignStreamCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);
		public event OnSignStringCompletedHandler SignStringCompleted; public delegate void OnSignStringCompletedHandler (object sender, PgpwriterAsyncCompletedEventArgs e);

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			// Reads the core's current lock object, not the syncObj field.
			get {
				return this.obj.getSyncRoot();
			}
			// Replaces the lock object inside the core. The explicit cast throws
			// InvalidCastException if the core is not a ComponentCore.
			set {
				((ComponentCore)this.obj).setSyncRoot(value);
			}
		}

		/// <summary>
		/// Name of the pending async method, or "" when none is running. All async methods share
		/// this field, so a pending call of any kind blocks every other async call. It is cleared
		/// in the worker's finally block before the Completed event is raised, so a Completed
		/// handler can start the next async call.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// Follows the dispose pattern: work is done only when called with true, as Dispose does.
		/// </summary>
		protected virtual void Dispose(Boolean disposing) {
			if(disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Disposes lob and sets it to null so a later call skips it, then disposes the core if one
		/// exists.
		/// </summary>
		void MyDispose() {
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if(obj != null) obj.Dispose();
		}

		/// <summary>
		/// Releases the resources, then tells the garbage collector this instance needs no
		/// finalization.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

    	/// <summary>
    	/// Called by the core; does nothing when no handler is attached. Otherwise it passes the
    	/// core's current charset along with the arguments. An exception from the handler never
    	/// reaches the core: it is wrapped with code -1, reported to any Error handler and queued
    	/// with addError.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    			if (OnSupercoreIntercept != null) {
    				PgpwriterSupercoreInterceptEventArgs e = new PgpwriterSupercoreInterceptEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._opId  = opId;
    				e._id  = id;
    				e._obj  = sbbObj;
    				try {
    					OnSupercoreIntercept(this, e);
    				} catch (Exception ex) {
    					// The wrapper keeps the original exception and prefixes its message. For
    					// example, "boom" becomes "An unhandled error occurred in the
    					// SupercoreIntercept event handler: boom".
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
    					if(OnError != null) {
    						PgpwriterErrorEventArgs er = new PgpwriterErrorEventArgs();
    						er._ErrorCode = err_fromSBB.ErrorCode;
    						er._Description = err_fromSBB.Description;
    						OnError(this, er);
    					}
    					// Recorded on the core even when no Error handler is attached.
    					obj.addError(err_fromSBB);
    				}
    			}
    		}

    		[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireError(int errorCode, string description) {
    			if (OnError != null) {
    				PgpwriterErrorEventArgs e = new PgpwriterErrorEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._ErrorCode  = errorCode;
    				e._Description  = description;
    				try {
    					OnError(this, e);
    				} catch (Exception ex) {
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
    					obj.addError(err_fromSBB);
    				}
    			}
    		}

    		/// <summary>
    		/// The core passes signedData as a one-element array that serves as an in/out value.
    		/// The handler sees signedData[0], and whatever the event's SignedData holds afterwards
    		/// is written back. Example: the core passes {""}, the handler sets SignedData to
    		/// "AB12", and signedData[0] then holds "AB12". With no handler attached, the array is
    		/// left untouched.
    		/// </summary>
    		[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    			if (OnExternalSign != null) {
    				PgpwriterExternalSignEventArgs e = new PgpwriterExternalSignEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._OperationId  = operationId;
    				e._HashAlgorithm  = hashAlgorithm;
    				e._Pars  = pars;
    				e._Data  = data;
    				// Reads index 0, so the array must have at least one element.
    				e._SignedData  = signedData[0];
    				try {
    					OnExternalSign(this, e);
    				} catch (Exception ex) {
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: "+ex.Message);
    					if(OnError != null) {
    						PgpwriterErrorEventArgs er = new PgpwriterErrorEventArgs();
    						er._ErrorCode = err_fromSBB.ErrorCode;
    						er._Description = err_fromSBB.Description;
    						OnError(this, er);
    					}
    					obj.addError(err_fromSBB);
    				}
    				// The copy-back comes after the try/catch, so it also runs when the handler
    				// threw, keeping whatever SignedData held at that moment.
    				signedData[0] = e._SignedData;
    			}
    		}

    		[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip) {
    			if (OnKeyPassphraseNeeded != null) {
    				PgpwriterKeyPassphraseNeededEventArgs e = new PgpwriterKeyPassphraseNeededEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._KeyID  = keyID;
    				e._UserID  = userID;
    				e._MainKey  = mainKey;
    				e._Passphrase  = passphrase[0];
    				e._Skip  = skip[0];
    				try {
    					OnKeyPassphraseNeeded(this, e);
    				} catch (Exception ex) {
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: "+ex.Message);
    					if(OnError != null) {
    						PgpwriterErrorEventArgs er = new PgpwriterErrorEventArgs();
    						er._ErrorCode = err_fromSBB.ErrorCode;
    						er._Description = err_fromSBB.Description;
    						OnError(this, er);
    					}
    					obj.addError(err_fromSBB);
    				}
    				// Both values are written back even when the handler threw partway through.
    				passphrase[0] = e._Passphrase;
    				skip[0] = e._Skip;
    			}
    		}

    		[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireNotification(string eventID, string eventParam) {
    			if (OnNotification != null) {
    				PgpwriterNotificationEventArgs e = new PgpwriterNotificationEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._EventID  = eventID;
    				e._EventParam  = eventParam;
    				try {
    					OnNotification(this, e);
    				} catch (Exception ex) {
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the Notification event handler: "+ex.Message);
    					if(OnError != null) {
    						PgpwriterErrorEventArgs er = new PgpwriterErrorEventArgs();
    						er._ErrorCode = err_fromSBB.ErrorCode;
    						er._Description = err_fromSBB.Description;
    						OnError(this, er);
    					}
    					obj.addError(err_fromSBB);
    				}
    			}
    		}

    		[EditorBrowsable(EditorBrowsableState.Never)]
    		public void FireProgress(long current, long total, bool[] cancel) {
    			if (OnProgress != null) {
    				PgpwriterProgressEventArgs e = new PgpwriterProgressEventArgs();
    				e.Charset  = obj.get_Charset();
    				e._Current  = current;
    				e._Total  = total;
    				e._Cancel  = cancel[0];
    				try {
    					OnProgress(this, e);
    				} catch (Exception ex) {
    					SecureBlackboxCoreException err_fromSBB = new SecureBlackboxCoreException(ex, -1, "An unhandled error occurred in the Progress event handler: "+ex.Message);
    					if(OnError != null) {
    						PgpwriterErrorEventArgs er = new PgpwriterErrorEventArgs();
    						er._ErrorCode = err_fromSBB.ErrorCode;
    						er._Description = err_fromSBB.Description;
    						OnError(this, er);
    					}
    					obj.addError(err_fromSBB);
    				}
    				// Copied back even after a handler exception, so a Cancel set before the throw
    				// still lands in cancel[0].
    				cancel[0] = e._Cancel;
    			}
    		}


		/**
		 * The keys to be used for data encryption.
		 */
		[Description("The keys to be used for data encryption.")]
		[Category("PGPWriter")  ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public PGPKeyList EncryptingKeys {
			// Each read wraps the core's key list in a new PGPKeyList, or returns null when the
			// core has none. Errors surface as SecureBlackboxException, not the
			// SecureBlackboxPgpwriterException used by most other members.
			get {
				try {
					PGPKeyListCore retVal = obj.get_EncryptingKeys();
					return retVal != null ? new PGPKeyList(retVal, false, 0) : null;
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxException(err);
				}
			}
			// Hands the core the underlying list object of the wrapper; assigning null passes null
			// to the core.
			set {
				try {
					obj.set_EncryptingKeys(value != null ? (PGPKeyListCore)value.GetUnderlyingObject() : null);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxException(err);
				}
			}
		}


		/**
		 * Provides access to external signing and DC parameters.
		 */
		[Description("Provides access to external signing and DC parameters.")]
		[Category("PGPWriter")  ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto {
			// Read-only; each read builds a new ExternalCrypto wrapper around the core's object.
			get {
				try {
					ExternalCryptoCore retVal = obj.get_ExternalCrypto();
					return retVal != null ? new ExternalCrypto(retVal) : null;
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		/// <summary>
		/// By the designer naming convention, returning false keeps ExternalCrypto out of generated
		/// designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		/**
		 * The keys to be used for signing.
		 */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The keys to be used for signing.")]
		[Category("PGPWriter")  ]
		[Browsable(false)]
		public PGPKeyList SigningKeys {
			// Uses the same wrapping and error type as EncryptingKeys, here for the signing key
			// list.
			get {
				try {
					PGPKeyListCore retVal = obj.get_SigningKeys();
					return retVal != null ? new PGPKeyList(retVal, false, 0) : null;
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxException(err);
				}
			}
			// Passes the underlying core list, or null, to the core.
			set {
				try {
					obj.set_SigningKeys(value != null ? (PGPKeyListCore)value.GetUnderlyingObject() : null);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxException(err);
				}
			}
		}


		/**
		 * Specifies whether the data should be armored.
		 */
		[Description("Specifies whether the data should be armored.")]
		[DefaultValue(false)]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public bool Armor {
			// Like the other scalar properties below, reads and writes go straight to the core,
			// and core errors are rethrown as SecureBlackboxPgpwriterException.
			get {
				try {
					return obj.get_Armor();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Armor(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		/**
		 * A boundary to put around the base64 armor.
		 */
		[Description("A boundary to put around the base64 armor.")]
		[DefaultValue("")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string ArmorBoundary {
			// The wrapper passes the boundary string through without checking it.
			get {
				try {
					return obj.get_ArmorBoundary();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_ArmorBoundary(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}


		/**
		 * Additional headers to include with the armored message.
		 */
		[DefaultValue("")]
		[Description("Additional headers to include with the armored message.")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string ArmorHeaders {
			// The wrapper stores the header text as given; any formatting of it is left to the
			// core.
			get {
				try {
					return obj.get_ArmorHeaders();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_ArmorHeaders(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue(false)]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		[Description("Whether to compress the data before encrypting it.")]
		public bool Compress {
			// Stored separately from CompressionAlgorithm, which defaults to "Uncompressed";
			// changing one does not change the other here.
			get {
				try {
					return obj.get_Compress();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Compress(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[Description("The compression algorithm to use.")]
		[DefaultValue("Uncompressed")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string CompressionAlgorithm {
			get {
				try {
					return obj.get_CompressionAlgorithm();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_CompressionAlgorithm(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue(0)]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		[Description("The compression level to use.")]
		public int CompressionLevel {
			// Any int is passed through to the core without a range check in this wrapper.
			get {
				try {
					return obj.get_CompressionLevel();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_CompressionLevel(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}


		/**
		 * A symmetric algorithm to use for data encryption.
		 */
		[Description("A symmetric algorithm to use for data encryption.")]
		[DefaultValue("CAST5")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string EncryptionAlgorithm {
			// Stored as an algorithm name string; the wrapper does not check it against a list.
			get {
				try {
					return obj.get_EncryptionAlgorithm();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_EncryptionAlgorithm(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue("")]
		[Description("Specifies the name of the file being protected.")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string Filename {
			// A plain string setting; the wrapper does not touch the file system for it.
			get {
				try {
					return obj.get_Filename();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Filename(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue("")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		[Description("The hash algorithm to use for signing.")]
		public string HashAlgorithm {
			// Defaults to an empty string, and the wrapper passes it through as is.
			get {
				try {
					return obj.get_HashAlgorithm();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_HashAlgorithm(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue(false)]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		[Description("Whether the input data is text.")]
		public bool InputIsText {
			get {
				try {
					return obj.get_InputIsText();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_InputIsText(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[Description("The encryption password.")]
		[DefaultValue("")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string Passphrase {
			// Kept in the core and returned as is by the getter.
			get {
				try {
					return obj.get_Passphrase();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Passphrase(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}


		/**
		 * Specifies a pre-defined profile to apply when creating the signature.
		 */
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[DefaultValue("")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string Profile {
			// An empty string is the default value set in the constructor.
			get {
				try {
					return obj.get_Profile();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Profile(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[DefaultValue(PgpwriterProtections.pptNone)]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		[Description("Specifies a password protection level.")]
		public PgpwriterProtections Protection {
			get {
				try {
					// The core stores the level as an int, and the cast maps it to the enum. An
					// int with no matching member still comes back as that numeric enum value.
					return (PgpwriterProtections)(int) obj.get_Protection();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					// Written back to the core as its underlying int.
					obj.set_Protection((int)value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}

		[Description("The date and time of the last modification of the protected data file (in UTC).")]
		[DefaultValue("")]
		[Category("PGPWriter")  ]
		[Browsable(true)]
		public string Timestamp {
			// Kept as a string; the wrapper neither parses nor validates it.
			get {
				try {
					return obj.get_Timestamp();
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
			set {
				try {
					obj.set_Timestamp(value);
				} catch(SecureBlackboxCoreException err) {
					throw new SecureBlackboxPgpwriterException(err);
				}
			}
		}


		/// <summary>
		/// The synchronous operations share one pattern: a deferred license check until one passes,
		/// then a direct core call, with core errors rethrown as SecureBlackboxPgpwriterException.
		/// Here the buffer slice of count bytes starting at startIndex goes to the core, and the
		/// core's signed bytes are returned.
		/// </summary>
		public byte[] ClearTextSign(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ClearTextSign(buffer, startIndex, count);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The license check and the busy check run on the caller's thread, so their exceptions are
		/// thrown directly from this call rather than stored in the task.
		/// </summary>
		public Task<byte[]> ClearTextSignAsync(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			// The busy guard is shared across all async methods. For example, calling EncryptAsync
			// while this call is still pending throws InvalidOperationException naming
			// "ClearTextSignAsync".
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			// Set before the task starts, so a call made right after this one returns already sees
			// the marker.
			asyncMethodName = "ClearTextSignAsync";
			// A core error does not fault the task: it is captured, the task returns null, and the
			// error code and description appear only in ClearTextSignCompleted. Any other
			// exception type still faults the task once the finally block has run.
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				byte[] retVal = null;
				try {
					retVal = obj.ClearTextSign(buffer, startIndex, count);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					// Cleared before the Completed event is raised, so its handler can start
					// another async call.
					asyncMethodName = "";
					if(ClearTextSignCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						ClearTextSignCompleted(this, ev);
					}
				}
				// Null when the core call failed.
				return retVal;
			});
		}
		/// <summary>
		/// Clear-text signs sourceFile into destFile; both paths go to the core unchanged.
		/// </summary>
		public void ClearTextSignFile(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.ClearTextSignFile(sourceFile, destFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Returns a plain Task that carries no result; a core failure is reported only through
		/// ClearTextSignFileCompleted.
		/// </summary>
		public Task ClearTextSignFileAsync(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ClearTextSignFileAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.ClearTextSignFile(sourceFile, destFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(ClearTextSignFileCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						ClearTextSignFileCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// The streams are passed straight to the core; this method neither opens, rewinds nor
		/// closes them.
		/// </summary>
		public void ClearTextSignStream(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.ClearTextSignStream(sourceStream, destStream);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Both streams are captured by the task and used on its thread after this method returns.
		/// </summary>
		public Task ClearTextSignStreamAsync(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ClearTextSignStreamAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.ClearTextSignStream(sourceStream, destStream);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(ClearTextSignStreamCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						ClearTextSignStreamCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Sends the string to the core and returns the core's string result.
		/// </summary>
		public string ClearTextSignString(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.ClearTextSignString(S);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The task result is null when the core call failed; check ClearTextSignStringCompleted
		/// for the error.
		/// </summary>
		public Task<string> ClearTextSignStringAsync(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ClearTextSignStringAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				string retVal = null;
				try {
					retVal = obj.ClearTextSignString(S);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(ClearTextSignStringCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						ClearTextSignStringCompleted(this, ev);
					}
				}
				return retVal;
			});
		}

		/**
		 * Sets or retrieves a configuration string defining certain aspects of the entire component's behavior or of the particular instance behavior.
		 */
		public string Config(string configurationString) {
			// The deferred license check runs even for the NodeID query.
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			// Only the exact, case-sensitive string "NodeID" is answered locally from NodeInfo and
			// never reaches the core. Every other configuration string is forwarded to the core's
			// Config.
			if (configurationString == "NodeID") return NodeInfo.GetNodeID();
			try {
				return obj.Config(configurationString);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}
		/// <summary>
		/// Encrypts the count bytes starting at startIndex and returns the core's output bytes.
		/// </summary>
		public byte[] Encrypt(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.Encrypt(buffer, startIndex, count);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Same async pattern; EncryptCompleted carries any core error, and the task then returns
		/// null.
		/// </summary>
		public Task<byte[]> EncryptAsync(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				byte[] retVal = null;
				try {
					retVal = obj.Encrypt(buffer, startIndex, count);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptCompleted(this, ev);
					}
				}
				return retVal;
			});
		}

		/// <summary>
		/// Encryption and signing happen in one core call over the same buffer slice.
		/// </summary>
		public byte[] EncryptAndSign(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.EncryptAndSign(buffer, startIndex, count);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Blocked while any other async call is pending; the result is null when the core failed.
		/// </summary>
		public Task<byte[]> EncryptAndSignAsync(byte[] buffer, int startIndex, int count) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAndSignAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				byte[] retVal = null;
				try {
					retVal = obj.EncryptAndSign(buffer, startIndex, count);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptAndSignCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptAndSignCompleted(this, ev);
					}
				}
				return retVal;
			});
		}
		/// <summary>
		/// Encrypts and signs sourceFile into destFile through one core call.
		/// </summary>
		public void EncryptAndSignFile(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptAndSignFile(sourceFile, destFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// A failure shows up in EncryptAndSignFileCompleted; the returned Task itself completes
		/// normally.
		/// </summary>
		public Task EncryptAndSignFileAsync(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAndSignFileAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptAndSignFile(sourceFile, destFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptAndSignFileCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptAndSignFileCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Takes a source folder and a single destination file, both passed to the core unchanged.
		/// </summary>
		public void EncryptAndSignFolder(string ASourceFolder, string ADestFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptAndSignFolder(ASourceFolder, ADestFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The folder path and destination path are captured by the task and used on the task's
		/// thread.
		/// </summary>
		public Task EncryptAndSignFolderAsync(string ASourceFolder, string ADestFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAndSignFolderAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptAndSignFolder(ASourceFolder, ADestFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptAndSignFolderCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptAndSignFolderCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// This method does not close or reposition the streams before or after the core call.
		/// </summary>
		public void EncryptAndSignStream(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptAndSignStream(sourceStream, destStream);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// EncryptAndSignStreamCompleted is raised on the task's thread once the core returns or
		/// fails.
		/// </summary>
		public Task EncryptAndSignStreamAsync(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAndSignStreamAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptAndSignStream(sourceStream, destStream);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptAndSignStreamCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptAndSignStreamCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Sends the string to the core for encryption and signing and returns the resulting
		/// string.
		/// </summary>
		public string EncryptAndSignString(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.EncryptAndSignString(S);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Returns null through the task when the core failed; the error is reported in
		/// EncryptAndSignStringCompleted.
		/// </summary>
		public Task<string> EncryptAndSignStringAsync(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAndSignStringAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				string retVal = null;
				try {
					retVal = obj.EncryptAndSignString(S);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptAndSignStringCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptAndSignStringCompleted(this, ev);
					}
				}
				return retVal;
			});
		}
		/// <summary>
		/// Encrypts sourceFile into destFile with the current encryption settings held by the core.
		/// </summary>
		public void EncryptFile(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptFile(sourceFile, destFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The busy marker is "EncryptFileAsync" while this call is pending.
		/// </summary>
		public Task EncryptFileAsync(string sourceFile, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptFileAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptFile(sourceFile, destFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptFileCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptFileCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Encrypts a folder into one destination file.
		/// </summary>
		public void EncryptFolder(string sourceFolder, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptFolder(sourceFolder, destFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// EncryptFolderCompleted reports any core error; nothing is rethrown to the caller.
		/// </summary>
		public Task EncryptFolderAsync(string sourceFolder, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptFolderAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptFolder(sourceFolder, destFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptFolderCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptFolderCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Passes both streams straight to the core for encryption.
		/// </summary>
		public void EncryptStream(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.EncryptStream(sourceStream, destStream);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The streams must stay usable until the task finishes, since the core call runs on the
		/// task's thread.
		/// </summary>
		public Task EncryptStreamAsync(Stream sourceStream, Stream destStream) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptStreamAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.EncryptStream(sourceStream, destStream);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptStreamCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptStreamCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Sends the string to the core for encryption and returns the core's string output.
		/// </summary>
		public string EncryptString(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.EncryptString(S);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The task result is null when the core call failed.
		/// </summary>
		public Task<string> EncryptStringAsync(string S) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptStringAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				string retVal = null;
				try {
					retVal = obj.EncryptString(S);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(EncryptStringCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						EncryptStringCompleted(this, ev);
					}
				}
				return retVal;
			});
		}

		/// <summary>
		/// The detached flag is forwarded unchanged; the wrapper does not interpret it.
		/// </summary>
		public byte[] Sign(byte[] buffer, int startIndex, int count, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.Sign(buffer, startIndex, count, detached);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// Same async pattern, with detached captured by the task along with the buffer slice.
		/// </summary>
		public Task<byte[]> SignAsync(byte[] buffer, int startIndex, int count, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				byte[] retVal = null;
				try {
					retVal = obj.Sign(buffer, startIndex, count, detached);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(SignCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						SignCompleted(this, ev);
					}
				}
				return retVal;
			});
		}
		/// <summary>
		/// Signs sourceFile into destFile, forwarding detached to the core.
		/// </summary>
		public void SignFile(string sourceFile, string destFile, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.SignFile(sourceFile, destFile, detached);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// SignFileCompleted is raised on the task's thread when the call ends, successfully or
		/// not.
		/// </summary>
		public Task SignFileAsync(string sourceFile, string destFile, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignFileAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.SignFile(sourceFile, destFile, detached);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(SignFileCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						SignFileCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// The only sign operation here without a detached parameter.
		/// </summary>
		public void SignFolder(string sourceFolder, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.SignFolder(sourceFolder, destFile);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The busy marker is "SignFolderAsync" while this call is pending.
		/// </summary>
		public Task SignFolderAsync(string sourceFolder, string destFile) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignFolderAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.SignFolder(sourceFolder, destFile);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(SignFolderCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						SignFolderCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Both streams and the detached flag go straight to the core.
		/// </summary>
		public void SignStream(Stream sourceStream, Stream destStream, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				obj.SignStream(sourceStream, destStream, detached);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// As in the other stream variants, the streams are used on the task's thread after this
		/// method returns.
		/// </summary>
		public Task SignStreamAsync(Stream sourceStream, Stream destStream, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignStreamAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				try {
					obj.SignStream(sourceStream, destStream, detached);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(SignStreamCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						SignStreamCompleted(this, ev);
					}
				}
			});
		}
		/// <summary>
		/// Signs the string, forwarding detached, and returns the core's string result.
		/// </summary>
		public string SignString(string S, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			try {
				return obj.SignString(S, detached);
			} catch(SecureBlackboxCoreException err) {
				throw new SecureBlackboxPgpwriterException(err);
			}
		}

		/// <summary>
		/// The last async variant; the task returns null on a core error, and SignStringCompleted
		/// carries the code and description.
		/// </summary>
		public Task<string> SignStringAsync(string S, bool detached) {
			if(!rtk_pass) {
				LicenseChecker.Check(516, typeof(Pgpwriter), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignStringAsync";
			return Task.Factory.StartNew(() => {
				SecureBlackboxCoreException err_fromSBB = null;
				string retVal = null;
				try {
					retVal = obj.SignString(S, detached);
				} catch(SecureBlackboxCoreException err) {
					err_fromSBB = err;
				} finally {
					asyncMethodName = "";
					if(SignStringCompleted != null)
					{
						PgpwriterAsyncCompletedEventArgs ev = new PgpwriterAsyncCompletedEventArgs();
						if(err_fromSBB != null) {
							ev._ErrorCode = err_fromSBB.ErrorCode;
							ev._Description = err_fromSBB.Description;
						}
						SignStringCompleted(this, ev);
					}
				}
				return retVal;
			});
		}
	  }
}
