/*
 * Presents an inner sbx200fx object, held in obj, as a component with settings properties,
 * blocking operations, Task-returning variants of those operations, and .NET events. Property
 * accessors and blocking methods forward to obj and rethrow any sbx200n as
 * SecureBlackboxSftpclientException. Before its first operation the instance makes a one-time call
 * to sbx200c.a, and rtk_pass records that this call was made. The Async methods run the same obj
 * call on a task, allow one at a time through asyncMethodName, and report the outcome through a
 * matching Completed event. The constructor hands this instance to sbx200fx, and the public Fire
 * methods turn incoming calls into the On events.
 */
using System;
using System.IO;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Implements IDisposable plus sbx200fw and sbx200p, and passes itself to the sbx200fx it
    /// creates, so obj holds a reference back to this component for as long as both live.
    /// </summary>
    public class Sftpclient : IDisposable, sbx200fw, sbx200p {
		/// <summary>
		/// Inner object that every property accessor, blocking method and Async task calls into; it
		/// is created once in the constructor, and MyDispose releases it.
		/// </summary>
		private sbx200fx obj;
		/// <summary>
		/// Lock object created in the constructor and passed to the sbx200fx constructor; this
		/// class itself never locks on it.
		/// </summary>
		private object syncObj;
		
		/// <summary>
		/// Key string that RuntimeLicense returns and that is passed to sbx200c.a and sbx200f.a; it
		/// stays null until a constructor argument, the RuntimeLicense setter or the RuntimeLicense
		/// getter's lookup fills it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set to true once the one-time sbx200c.a call has been made, or when sbx200r.d() is true
		/// at construction; while false, the next public operation makes that call first and then
		/// sets the flag.
		/// </summary>
		private bool rtk_pass;
        
		private System.ComponentModel.License lob = null;
		    
    	#region Event Declarations
    	/// <summary>
    	/// Fire methods share one shape: when no handler is attached they return at once and leave
    	/// any array arguments untouched. Otherwise they build fresh event args and call the
    	/// handler synchronously on the calling thread. Exceptions the handler throws are caught,
    	/// wrapped and passed on instead of propagating. This one forwards the operation id, the id
    	/// string and the opaque object unchanged.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    		// Testing for a subscriber first means no args object is allocated and obj is not
    		// queried when nobody listens.
    		if (OnSupercoreIntercept != null) {
				SftpclientSupercoreInterceptEventArgs e = new SftpclientSupercoreInterceptEventArgs();
				// Charset is read from obj on every raise, not cached, so a change made inside obj
				// between two events shows up in the next one.
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
    			try {
    				OnSupercoreIntercept(this, e);
    			} catch (System.Exception ex) {
    				// Handler failures always carry error code -1 and a message naming the event.
    				// For example, an InvalidOperationException with the message "boom" becomes
    				// "An unhandled error occurred in the SupercoreIntercept event handler: boom".
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
    				// The wrapped failure is first offered to OnError, with code and text taken
    				// from the wrapper, and then handed to obj through the sbx200t cast. If
    				// nothing subscribes to OnError, obj still receives it.
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Passes the integer authType through as given; this class does not check its range or
    	/// interpret it, and the handler has no value to return.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireAuthAttempt(int authType) {
    		if (OnAuthAttempt != null) {
				SftpclientAuthAttemptEventArgs e = new SftpclientAuthAttemptEventArgs();
				e.Charset = obj.ar();
				e._AuthType = authType;
    			try {
    				OnAuthAttempt(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Same flow as FireAuthAttempt, with a separate args type so handlers can tell a failed
    	/// attempt from a started one.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireAuthFailed(int authType) {
    		if (OnAuthFailed != null) {
				SftpclientAuthFailedEventArgs e = new SftpclientAuthFailedEventArgs();
				e.Charset = obj.ar();
				e._AuthType = authType;
    			try {
    				OnAuthFailed(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Carries no payload besides Charset; the handler can only observe the event and has no
    	/// value to return.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireAuthSucceeded() {
    		if (OnAuthSucceeded != null) {
				SftpclientAuthSucceededEventArgs e = new SftpclientAuthSucceededEventArgs();
				e.Charset = obj.ar();
    			try {
    				OnAuthSucceeded(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Hands both byte arrays to the args object unchanged, with no decoding here. The text and
    	/// language arrays may be null if obj passes null, so handlers should check them before
    	/// use.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireBanner(byte[] text, byte[] language) {
    		if (OnBanner != null) {
				SftpclientBannerEventArgs e = new SftpclientBannerEventArgs();
				e.Charset = obj.ar();
				e._Text = text;
				e._Language = language;
    			try {
    				OnBanner(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Banner event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Forwards closeReason as an integer without mapping it; any handler failure goes through
    	/// the same OnError-then-obj route as in the other Fire methods.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireDisconnect(int closeReason) {
    		if (OnDisconnect != null) {
				SftpclientDisconnectEventArgs e = new SftpclientDisconnectEventArgs();
				e.Charset = obj.ar();
				e._CloseReason = closeReason;
    			try {
    				OnDisconnect(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// If the OnError handler itself throws, the failure is not raised to OnError again, which
    	/// prevents an endless loop. It is only wrapped with code -1 and handed to obj.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireError(int errorCode, string description) {
    		if (OnError != null) {
				SftpclientErrorEventArgs e = new SftpclientErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
    			try {
    				OnError(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// The one-element signedData array works as an in/out slot. Its first element seeds
    	/// e.SignedData, and whatever the handler leaves there is copied back for obj to read after
    	/// the call.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    		if (OnExternalSign != null) {
				SftpclientExternalSignEventArgs e = new SftpclientExternalSignEventArgs();
				e.Charset = obj.ar();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// Reads signedData[0] before the handler runs, so the caller must pass a non-null
				// array with at least one element; otherwise an exception is thrown outside the
				// try block.
				e._SignedData = signedData[0];
    			try {
    				OnExternalSign(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// The write-back sits after the try/catch, so it also runs when the handler threw.
				// The value stored at the moment of the throw is returned, which is the seeded
				// input if the handler set nothing.
				signedData[0] = e._SignedData;
    		}
    	}
    	
    	/// <summary>
    	/// Both skip and cancel are one-element in/out arrays whose first elements seed the args.
    	/// For example, a handler that sets e.Skip to true leaves skip[0] true for obj to read,
    	/// while cancel[0] keeps its input value.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel) {
    		if (OnFileOperation != null) {
				SftpclientFileOperationEventArgs e = new SftpclientFileOperationEventArgs();
				e.Charset = obj.ar();
				e._Operation = operation;
				e._RemotePath = remotePath;
				e._LocalPath = localPath;
				// Both arrays are indexed before the try block, so a null or empty skip or cancel
				// array throws here before the handler is called.
				e._Skip = skip[0];
				e._Cancel = cancel[0];
    			try {
    				OnFileOperation(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Both flags are copied back even after a handler exception, so a flag set before
				// the throw still takes effect.
				skip[0] = e._Skip;
				cancel[0] = e._Cancel;
    		}
    	}
    	
    	/// <summary>
    	/// Only cancel is two-way here. The operation, paths, errorCode and comment are inputs, and
    	/// changes a handler makes to them are not copied back.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel) {
    		if (OnFileOperationResult != null) {
				SftpclientFileOperationResultEventArgs e = new SftpclientFileOperationResultEventArgs();
				e.Charset = obj.ar();
				e._Operation = operation;
				e._RemotePath = remotePath;
				e._LocalPath = localPath;
				e._ErrorCode = errorCode;
				e._Comment = comment;
				e._Cancel = cancel[0];
    			try {
    				OnFileOperationResult(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Copied back after the catch block, like the other out-slots, so it also runs
				// when the handler fails.
				cancel[0] = e._Cancel;
    		}
    	}
    	
    	/// <summary>
    	/// Purely informational: algorithm, bit count and fingerprint go to the handler, and
    	/// nothing is returned to obj.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireKnownKeyReceived(string algorithm, int bits, string fingerprintSHA256) {
    		if (OnKnownKeyReceived != null) {
				SftpclientKnownKeyReceivedEventArgs e = new SftpclientKnownKeyReceivedEventArgs();
				e.Charset = obj.ar();
				e._Algorithm = algorithm;
				e._Bits = bits;
				e._FingerprintSHA256 = fingerprintSHA256;
    			try {
    				OnKnownKeyReceived(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the KnownKeyReceived event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Raised once for each call that obj makes, with only the file name as payload; no array
    	/// out-slot exists, so handlers cannot skip or stop from here.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireListEntry(string filename) {
    		if (OnListEntry != null) {
				SftpclientListEntryEventArgs e = new SftpclientListEntryEventArgs();
				e.Charset = obj.ar();
				e._Filename = filename;
    			try {
    				OnListEntry(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// Forwards eventID and eventParam as plain strings; this class does not interpret either
    	/// of them.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireNotification(string eventID, string eventParam) {
    		if (OnNotification != null) {
				SftpclientNotificationEventArgs e = new SftpclientNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
    			try {
    				OnNotification(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// newPassword and cancel are one-element in/out arrays. For example, with newPassword[0]
    	/// null and a handler that sets e.NewPassword to some text and leaves Cancel false, the
    	/// caller reads that text back from newPassword[0] and cancel[0] stays false.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel) {
    		if (OnPasswordChangeRequest != null) {
				SftpclientPasswordChangeRequestEventArgs e = new SftpclientPasswordChangeRequestEventArgs();
				e.Charset = obj.ar();
				e._Prompt = prompt;
				e._NewPassword = newPassword[0];
				e._Cancel = cancel[0];
    			try {
    				OnPasswordChangeRequest(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the PasswordChangeRequest event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Both slots are written back after the try/catch, so a password assigned before a
				// handler exception still reaches the caller.
				newPassword[0] = e._NewPassword;
				cancel[0] = e._Cancel;
    		}
    	}
    	
    	/// <summary>
    	/// The only input and output is skip[0]. With no handler attached the array is untouched,
    	/// so the caller's initial value is what it reads back.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FirePrivateKeyNeeded(bool[] skip) {
    		if (OnPrivateKeyNeeded != null) {
				SftpclientPrivateKeyNeededEventArgs e = new SftpclientPrivateKeyNeededEventArgs();
				e.Charset = obj.ar();
				e._Skip = skip[0];
    			try {
    				OnPrivateKeyNeeded(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the PrivateKeyNeeded event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Copied back after the handler, including after a failed one.
				skip[0] = e._Skip;
    		}
    	}
    	
    	/// <summary>
    	/// total and current go to the handler unchanged as 64-bit values, and this class computes
    	/// no ratio from them. The handler may set Cancel, which is returned through cancel[0].
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireProgress(long total, long current, bool[] cancel) {
    		if (OnProgress != null) {
				SftpclientProgressEventArgs e = new SftpclientProgressEventArgs();
				e.Charset = obj.ar();
				e._Total = total;
				e._Current = current;
				e._Cancel = cancel[0];
    			try {
    				OnProgress(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Written back even when the handler threw.
				cancel[0] = e._Cancel;
    		}
    	}
    	
    	/// <summary>
    	/// action is an int one-element in/out array. Its first element seeds e.Action, and the
    	/// handler's final choice is copied back unchanged, with no range check in this class.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireUnknownKeyReceived(string algorithm, int bits, string fingerprintSHA256, int[] action) {
    		if (OnUnknownKeyReceived != null) {
				SftpclientUnknownKeyReceivedEventArgs e = new SftpclientUnknownKeyReceivedEventArgs();
				e.Charset = obj.ar();
				e._Algorithm = algorithm;
				e._Bits = bits;
				e._FingerprintSHA256 = fingerprintSHA256;
				e._Action = action[0];
    			try {
    				OnUnknownKeyReceived(this, e);
    			} catch (System.Exception ex) {
    				sbx200n exc = new sbx200n(ex, -1, "An unhandled error occurred in the UnknownKeyReceived event handler: " + ex.Message);
    				if (OnError != null) {
    					SftpclientErrorEventArgs err = new SftpclientErrorEventArgs();
    					err._ErrorCode = exc.a();
						err._Description = exc.b();
    					OnError(this, err);
    				}
    				((sbx200t)obj).a(exc);
    			}
				// Copied back after the catch, so an action set before a handler exception is
				// kept.
				action[0] = e._Action;
    		}
    	}
    	#endregion


        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Hooks for the Fire methods above: each Fire method checks its event for null, so leaving
        /// an event unsubscribed silently skips that callback.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnSupercoreInterceptHandler(object sender, SftpclientSupercoreInterceptEventArgs e);

        [Description("Fires when an authentication attempt is performed.")]
        public event OnAuthAttemptHandler OnAuthAttempt;
        public delegate void OnAuthAttemptHandler(object sender, SftpclientAuthAttemptEventArgs e);

        [Description("Fires if an authentication attempt fails.")]
        public event OnAuthFailedHandler OnAuthFailed;
        public delegate void OnAuthFailedHandler(object sender, SftpclientAuthFailedEventArgs e);

        [Description("Reports a successful authentication.")]
        public event OnAuthSucceededHandler OnAuthSucceeded;
        public delegate void OnAuthSucceededHandler(object sender, SftpclientAuthSucceededEventArgs e);

        [Description("Reports the receipt of the Welcome message from the server.")]
        public event OnBannerHandler OnBanner;
        public delegate void OnBannerHandler(object sender, SftpclientBannerEventArgs e);

        [Description("Reports SFTP connection closure.")]
        public event OnDisconnectHandler OnDisconnect;
        public delegate void OnDisconnectHandler(object sender, SftpclientDisconnectEventArgs e);

        /// <summary>
        /// Besides errors forwarded through FireError, this event also receives handler failures
        /// from every Fire method other than FireError, with error code -1.
        /// </summary>
        [Description("Information about errors during SFTP connection.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, SftpclientErrorEventArgs e);

        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;
        public delegate void OnExternalSignHandler(object sender, SftpclientExternalSignEventArgs e);

        [Description("Signifies the start of a file transfer operation.")]
        public event OnFileOperationHandler OnFileOperation;
        public delegate void OnFileOperationHandler(object sender, SftpclientFileOperationEventArgs e);

        [Description("Signifies the completion of a file transfer operation.")]
        public event OnFileOperationResultHandler OnFileOperationResult;
        public delegate void OnFileOperationResultHandler(object sender, SftpclientFileOperationResultEventArgs e);

        [Description("Signals that the server has introduced itself with a known key.")]
        public event OnKnownKeyReceivedHandler OnKnownKeyReceived;
        public delegate void OnKnownKeyReceivedHandler(object sender, SftpclientKnownKeyReceivedEventArgs e);

        [Description("Reports a directory listing entry to the application.")]
        public event OnListEntryHandler OnListEntry;
        public delegate void OnListEntryHandler(object sender, SftpclientListEntryEventArgs e);

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, SftpclientNotificationEventArgs e);

        [Description("Signals that the server requests a password change.")]
        public event OnPasswordChangeRequestHandler OnPasswordChangeRequest;
        public delegate void OnPasswordChangeRequestHandler(object sender, SftpclientPasswordChangeRequestEventArgs e);

        [Description("Asks the application for the client's private key.")]
        public event OnPrivateKeyNeededHandler OnPrivateKeyNeeded;
        public delegate void OnPrivateKeyNeededHandler(object sender, SftpclientPrivateKeyNeededEventArgs e);

        [Description("Fires periodically during the data transfer.")]
        public event OnProgressHandler OnProgress;
        public delegate void OnProgressHandler(object sender, SftpclientProgressEventArgs e);

        [Description("Signals that the server has introduced itself with an unknown key.")]
        public event OnUnknownKeyReceivedHandler OnUnknownKeyReceived;
        public delegate void OnUnknownKeyReceivedHandler(object sender, SftpclientUnknownKeyReceivedEventArgs e);
    

        /// <summary>
        /// Completed events are raised from the task body inside its finally block, on whatever
        /// thread runs the task rather than the thread that started it. Their args carry an error
        /// code and description only when obj threw an sbx200n.
        /// </summary>
        public event OnAbsolutePathCompletedHandler AbsolutePathCompleted;
        public delegate void OnAbsolutePathCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnChangeDirCompletedHandler ChangeDirCompleted;
        public delegate void OnChangeDirCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnConnectCompletedHandler ConnectCompleted;
        public delegate void OnConnectCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnCreateLinkCompletedHandler CreateLinkCompleted;
        public delegate void OnCreateLinkCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDeleteDirCompletedHandler DeleteDirCompleted;
        public delegate void OnDeleteDirCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDeleteFileCompletedHandler DeleteFileCompleted;
        public delegate void OnDeleteFileCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDeleteFilesCompletedHandler DeleteFilesCompleted;
        public delegate void OnDeleteFilesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDirExistsCompletedHandler DirExistsCompleted;
        public delegate void OnDirExistsCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDisconnectCompletedHandler DisconnectCompleted;
        public delegate void OnDisconnectCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDownloadBytesCompletedHandler DownloadBytesCompleted;
        public delegate void OnDownloadBytesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDownloadFileCompletedHandler DownloadFileCompleted;
        public delegate void OnDownloadFileCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDownloadFilesCompletedHandler DownloadFilesCompleted;
        public delegate void OnDownloadFilesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnDownloadStreamCompletedHandler DownloadStreamCompleted;
        public delegate void OnDownloadStreamCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnExecuteSSHCommandCompletedHandler ExecuteSSHCommandCompleted;
        public delegate void OnExecuteSSHCommandCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnExtensionCmdCompletedHandler ExtensionCmdCompleted;
        public delegate void OnExtensionCmdCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnFileExistsCompletedHandler FileExistsCompleted;
        public delegate void OnFileExistsCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnGetCurrentDirCompletedHandler GetCurrentDirCompleted;
        public delegate void OnGetCurrentDirCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnGetFileSizeCompletedHandler GetFileSizeCompleted;
        public delegate void OnGetFileSizeCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnListDirCompletedHandler ListDirCompleted;
        public delegate void OnListDirCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnMakeDirCompletedHandler MakeDirCompleted;
        public delegate void OnMakeDirCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnRenameFileCompletedHandler RenameFileCompleted;
        public delegate void OnRenameFileCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnRequestAttributesCompletedHandler RequestAttributesCompleted;
        public delegate void OnRequestAttributesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnSetAttributesCompletedHandler SetAttributesCompleted;
        public delegate void OnSetAttributesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnUploadBytesCompletedHandler UploadBytesCompleted;
        public delegate void OnUploadBytesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnUploadFileCompletedHandler UploadFileCompleted;
        public delegate void OnUploadFileCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnUploadFilesCompletedHandler UploadFilesCompleted;
        public delegate void OnUploadFilesCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);
        
        
        public event OnUploadStreamCompletedHandler UploadStreamCompleted;
        public delegate void OnUploadStreamCompletedHandler(object sender, SftpclientAsyncCompletedEventArgs e);

        
        /// <summary>
        /// Get and set both go through obj, to ft() and to h() on the sbx200t view. This property
        /// does not read or write the private syncObj field.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                return obj.ft();
            }
            set {
                ((sbx200t)obj).h(value);
            }
        }

        private static object httpCtx = null;

        private static object GetHttpContextBase() {
            return null;
        }

        private static object GetHttpContext() {
            try {
                return (httpCtx != null ? httpCtx : GetHttpContextBase());
            } catch {
                return null;
            }
        }
    
        /// <summary>
        /// Parameterless constructor: chains to the main constructor with a null container and a
        /// null key, so rtk_pass stays false unless sbx200r.d() is true.
        /// </summary>
        public Sftpclient() : this((System.ComponentModel.IContainer)null, (string)null) {}


/// <summary>
/// Supplies only the key string; with no container, the component is not added to any IContainer.
/// </summary>
public Sftpclient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}


/// <summary>
/// Container-only form: the key is null, so the one-time sbx200c.a call is made on the first
/// operation instead of in the constructor.
/// </summary>
public Sftpclient(System.ComponentModel.IContainer container) : this(container, (string)null) {}


        /// <summary>
        /// Name of the Async method currently running, or "" when none is. Each Async method
        /// refuses to start while it is non-empty and clears it in the task's finally block.
        /// </summary>
        private string asyncMethodName = "";
/// <summary>
/// Registers with the container if one is given, calls sbx200f.a() before obj exists, then creates
/// obj and pushes default settings into it. Finally it decides whether the one-time sbx200c.a call
/// is made now or deferred to the first operation.
/// </summary>
public Sftpclient(System.ComponentModel.IContainer container, string rtk) {
            // A null container is allowed and just skips registration.
            if(container != null) {
                container.Add(this as System.ComponentModel.IComponent);
            }
            sbx200f.a();
            
            // Any sbx200n thrown while obj is created or seeded is swallowed, so construction
            // always finishes. In that case obj may be null or only partly seeded.
            try {
                // A new lock object is made for each instance and given to obj, so separate
                // Sftpclient instances never share it.
                syncObj = new object();
                // Passing this lets obj hold a reference back to this component.
                obj = new sbx200fx(this, syncObj);
                // Each of the twelve calls in this block uses the same obj member that a property
                // setter below uses, with that property's DefaultValue. For example, f(1) matches
                // AuthAttempts, e(65536) matches DownloadBlockSize, b(6) matches MaxSFTPVersion
                // and d(32256) matches UploadBlockSize.
                obj.f(1);
                obj.a(true);
                obj.e(65536);
                // b(false) and b(6) are different overloads, chosen by argument type: the bool one
                // is the member ForceCompression sets, the int one the member MaxSFTPVersion sets.
                // The same applies to a(true)/a(0) and c(32)/c(false).
                obj.b(false);
                obj.b(6);
                obj.a(0);
                obj.p("");
                obj.c(32);
                obj.q("");
                obj.d(32256);
                obj.o("");
                obj.c(false);
            }
            catch (sbx200n) {}

        		        
			// When sbx200r.d() is true, rtk_pass is set without any sbx200c.a call, and a key
			// passed in is not stored in rtk.
			if (!sbx200r.d()) {
				// With a null key the flag stays false, so the first operation makes the sbx200c.a
				// call lazily, passing the then-current rtk, which may still be null.
				if (rtk != null)
				{
					// Stored before the call so the RuntimeLicense getter returns this value and
					// skips its own lookup.
					this.rtk = rtk;
					sbx200c.a(801, typeof(Sftpclient), rtk);
					rtk_pass = true;
					// The key is also passed to sbx200f.a, just as the RuntimeLicense setter does
					// for a new non-empty value.
					sbx200f.a(rtk);
				}
			}
			else
			{
				rtk_pass = true;
			}
						        
		
		}
        
        /// <summary>
        /// Releases lob if it is set, then disposes obj. obj is not set to null afterwards, so
        /// later calls still reach the disposed inner object.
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

        /// <summary>
        /// Reads and writes rtk. The getter can fill rtk on demand, and the setter has a "-" value
        /// that clears it.
        /// </summary>
        [Category("SFTPClient")]
        [DefaultValue("")]
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            get {
                // A non-empty cached key is returned at once, without any further sbx200c.a call.
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int status = 0;
                    // Asks sbx200c.a for a key, with status passed by ref. The status value is not
                    // examined afterwards, and any exception is swallowed, so this getter never
                    // throws from here.
                    rtk = sbx200c.a(801, typeof(Sftpclient), ref status);
                } catch (System.Exception) {
                }
                // Only a non-empty result is passed on to sbx200f.a; a null or empty result skips
                // that call.
                if (!string.IsNullOrEmpty(rtk)) {
                    sbx200f.a(rtk);
                }
                // Never returns null: an unset key is reported as "" so callers can test Length
                // directly.
                return rtk != null ? rtk : "";
            }
            set {
                // The exact string "-" resets: rtk becomes null and sbx200f.a is called with an
                // empty string. Any other value goes through the check below.
                if (value == "-") {
                    rtk = null;
                    sbx200f.a("");
                    return;
                }
                // Null or empty assignments are ignored, so rtk keeps its previous value. For
                // example, setting "" after "ABC" leaves the property returning "ABC".
                if (value != null && value.Length > 0) {
                    rtk = value;
                    sbx200f.a(rtk);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: only the disposing=true path releases anything, and no
        /// finalizer is declared in this class, so Dispose(false) does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Calls Dispose(true) and then GC.SuppressFinalize. Calling it twice runs MyDispose twice,
        /// and obj.Dispose is called both times.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each read builds a new SSHInfo around the sbx200fy that obj returns, or yields null if
        /// obj returns null. Two reads therefore never return the same reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Contains the secure connection info.")]
        [Category("SFTPClient")]
        [Browsable(true)]
        [ReadOnly(true)]
        public SSHInfo ConnectionInfo {
            get {
                try {
                    sbx200fy retval = obj.p();
                    return retval == null ? null : new SSHInfo(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Designer serialization hook named after the property; returning false keeps the designer
        /// from writing ConnectionInfo into generated code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeConnectionInfo() {
            return false;
        }

        /// <summary>
        /// Read-only, and a new SFTPListEntry wrapper is built on each read. Only sbx200n failures
        /// are translated; other exceptions propagate unchanged.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Contains the current entry returned by ListDir .")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ReadOnly(true)]
        public SFTPListEntry CurrentListEntry {
            get {
                try {
                    sbx200fz retval = obj.ab();
                    return retval == null ? null : new SFTPListEntry(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Always false: the designer never persists the current list entry.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeCurrentListEntry() {
            return false;
        }

        /// <summary>
        /// Returns a new ExternalCrypto wrapper on each read. Settings changed through one wrapper
        /// are not kept by this class; they persist only as far as the wrapped sbx200ab object
        /// does.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Provides access to external signing and DC parameters.")]
        [Category("SFTPClient")]
        [Browsable(true)]
        [ReadOnly(true)]
        public ExternalCrypto ExternalCrypto {
            get {
                try {
                    sbx200ab retval = obj.bd();
                    return retval == null ? null : new ExternalCrypto(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Always false, even though the attribute marks content visibility, so the designer does
        /// not emit this property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        /// <summary>
        /// The getter wraps obj's sbx200f0 in a new SSHKey, or returns null. The setter unwraps the
        /// given key before handing it to obj.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Contains the client's SSH key.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SSHKey Key {
            get {
                try {
                    sbx200f0 retval = obj.j();
                    return retval == null ? null : new SSHKey(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    // A null key is passed to obj as null, so assigning null is allowed and
                    // reaches obj unchanged.
                    obj.a(value != null ? value.Unwrap() : null);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Serialized only when a key is present. The check reads the Key getter, so an sbx200n
        /// failure there surfaces as SecureBlackboxSftpclientException during designer
        /// serialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeKey() {
            return Key != null;
        }

        /// <summary>
        /// A new ProxySettings wrapper is created on each read. The property has no setter, so
        /// proxy values are changed through the returned wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The proxy server settings.")]
        [Category("SFTPClient")]
        [Browsable(true)]
        [ReadOnly(true)]
        public ProxySettings Proxy {
            get {
                try {
                    sbx200ae retval = obj.m();
                    return retval == null ? null : new ProxySettings(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Always false: proxy settings are not written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            return false;
        }

        /// <summary>
        /// Read-only wrapper around obj's sbx200f0, the same wrapped type as Key but read through a
        /// different obj member; null when obj has none.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Returns the server's public key.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ReadOnly(true)]
        public SSHKey ServerKey {
            get {
                try {
                    sbx200f0 retval = obj.k();
                    return retval == null ? null : new SSHKey(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeServerKey() {
            return false;
        }

        /// <summary>
        /// New SocketSettings wrapper on every read; the property has no setter.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Manages network connection settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [ReadOnly(true)]
        public SocketSettings SocketSettings {
            get {
                try {
                    sbx200af retval = obj.n();
                    return retval == null ? null : new SocketSettings(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        /// <summary>
        /// New SSHSettings wrapper on every read, or null when obj returns null.
        /// </summary>
        [ReadOnly(true)]
        [Description("The SSH connection settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("SFTPClient")]
        public SSHSettings SSHSettings {
            get {
                try {
                    sbx200f1 retval = obj.o();
                    return retval == null ? null : new SSHSettings(retval);
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Always false, so SSH settings are never written by the designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSHSettings() {
            return false;
        }

        /// <summary>
        /// No range check here: any int, including zero or a negative value, goes straight to obj.
        /// Only a rejection that obj raises as sbx200n appears, translated into
        /// SecureBlackboxSftpclientException.
        /// </summary>
        [Category("SFTPClient")]
        [DefaultValue(1)]
        [Description("Specifies the number of SSH authentication attempts.")]
        [Browsable(true)]
        public int AuthAttempts {
            get {
                try {
                    return obj.z();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.f(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// The bool setter uses the a(bool) overload, and MinSFTPVersion uses a(int); changing this
        /// property's type would silently route to the other member.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Specifies whether to adjust the send and receive buffer sizes automatically.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AutoAdjustTransferBlock {
            get {
                try {
                    return obj.t();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Read-only and not browsable; the value comes from obj at each read, with nothing cached
        /// here.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Indicates if the client is connected to the SFTP server.")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [ReadOnly(true)]
        [DefaultValue(false)]
public bool Connected {
            get {
                try {
                    return obj.ac();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// The default of 65536 matches the constructor's e(65536) call. No bounds are checked in
        /// this wrapper.
        /// </summary>
        [Category("SFTPClient")]
        [Description("The download block size in bytes.")]
        [Browsable(true)]
        [DefaultValue(65536)]
        public int DownloadBlockSize {
            get {
                try {
                    return obj.w();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.e(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Uses the b(bool) overload; MaxSFTPVersion uses b(int), so the argument type alone
        /// chooses the obj member.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Enforces compression for the SSH layer.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool ForceCompression {
            get {
                try {
                    return obj.x();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Any int is forwarded. This class does not compare it with MinSFTPVersion, so an order
        /// such as Min 6 and Max 0 is accepted here and left to obj to handle.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Higher SFTP version to support.")]
        [Browsable(true)]
        [DefaultValue(6)]
        public int MaxSFTPVersion {
            get {
                try {
                    return obj.s();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Forwards through a(int). The DefaultValue of 0 matches the constructor's a(0) call.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Lower SFTP version to support.")]
        [Browsable(true)]
        [DefaultValue(0)]
        public int MinSFTPVersion {
            get {
                try {
                    return obj.r();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.a(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// The getter returns whatever obj holds, so the password can be read back as plain text
        /// through this property.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Specifies user's authentication password.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Password {
            get {
                try {
                    return obj.h();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.p(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Default 32 matches the constructor's c(32). Uses the int overload of c, and UseUTF8 uses
        /// the bool one.
        /// </summary>
        [Category("SFTPClient")]
        [Description("The number of parallelized transfer requests.")]
        [Browsable(true)]
        [DefaultValue(32)]
        public int PipelineLength {
            get {
                try {
                    return obj.u();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.c(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// The path string goes to obj unchanged; this wrapper neither checks it nor opens the
        /// file.
        /// </summary>
        [Category("SFTPClient")]
        [Description("A file containing the keys of authorized servers.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string TrustedKeysFile {
            get {
                try {
                    return obj.ad();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.q(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Default 32256 matches the constructor's d(32256); no bounds are checked here.
        /// </summary>
        [Category("SFTPClient")]
        [Description("The upload block size in bytes.")]
        [Browsable(true)]
        [DefaultValue(32256)]
        public int UploadBlockSize {
            get {
                try {
                    return obj.v();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.d(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Forwarded as given, including null, through the same obj member the constructor seeds.
        /// </summary>
        [Category("SFTPClient")]
        [Description("The client's username to authenticate to the server.")]
        [Browsable(true)]
        [DefaultValue("")]
        public string Username {
            get {
                try {
                    return obj.g();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.o(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// The bool overload of c, distinct from the int c used by PipelineLength.
        /// </summary>
        [Category("SFTPClient")]
        [Description("Enables UTF8 for all string content.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool UseUTF8 {
            get {
                try {
                    return obj.y();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
            set {
                try {
                    obj.c(value);
                }
                catch(sbx200n __ex)
                {
                    throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }

        /// <summary>
        /// Read-only; the getter reads from obj at each access and is not serialized.
        /// </summary>
        [Category("SFTPClient")]
        [Description("The SFTP version negotiated.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)]
        [DefaultValue(0)]
        public int Version {
            get {
                try {
                    return obj.aa();
                }
                catch(sbx200n __ex)
                {
                	throw new SecureBlackboxSftpclientException(__ex);
                }
            }
        }
    
        /// <summary>
        /// Blocking form: makes the pending one-time sbx200c.a call if needed, then returns obj's
        /// string for remotePath. sbx200n failures become SecureBlackboxSftpclientException.
        /// </summary>
        public string AbsolutePath(string remotePath)  {
            // Lazy check shared by the public operations: the first call with rtk_pass false calls
            // sbx200c.a with the current rtk, then sets the flag so later calls skip it.
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			return obj.ae(remotePath);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Task form of AbsolutePath. On an sbx200n failure the task still completes normally with
        /// a null result, and the error appears only in AbsolutePathCompleted's args.
        /// </summary>
        public System.Threading.Tasks.Task<string> AbsolutePathAsync(string remotePath) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			// Guards against overlapping Async calls on one instance: any unfinished Async method,
			// not just this one, causes InvalidOperationException naming the running method.
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The marker is set on the calling thread before the task is queued, so a second Async
			// call made right after this one returns is already refused.
			asyncMethodName = "AbsolutePathAsync";

			// Task.Factory.StartNew with a lambda that returns a value produces a Task<string>
			// whose Result is the lambda's return value.
			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					string fres = null;
					try {
						// Returning from inside the try still runs the finally block first, so the
						// marker is cleared and the Completed event is raised before the task
						// finishes.
						fres = obj.ae(remotePath);

						return fres;
					}
					catch(sbx200n ex) {
    					// The sbx200n is recorded rather than rethrown, which keeps the task from
    					// faulting; other exception types are not caught and do fault it.
    					exc = ex;
					} finally {
						// Cleared before the Completed event is raised, so a handler may start
						// another Async call without being refused.
						asyncMethodName = "";
						// With no subscriber, failures in this method become visible only as the
						// null result.
						if (AbsolutePathCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							AbsolutePathCompleted(this, args);
						}
					}

					// Reached only after a caught sbx200n; fres still holds its initial null.
					return fres;
				}
			);
        }
    
        /// <summary>
        /// Passes remoteDir to obj. Nothing changes in this class; any state about the current
        /// directory lives in obj.
        /// </summary>
        public void ChangeDir(string remoteDir)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.ab(remoteDir);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Void task form: the returned Task completes normally even when obj threw sbx200n, so
        /// callers must watch ChangeDirCompleted to see the failure.
        /// </summary>
        public System.Threading.Tasks.Task ChangeDirAsync(string remoteDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ChangeDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.ab(remoteDir);
					}
					catch(sbx200n ex) {
						// Kept for the Completed args only; the task itself does not fault.
						exc = ex;
					} finally {
						// Reset in finally, so even a non-sbx200n exception leaves the instance
						// ready for the next Async call.
						asyncMethodName = "";
						if (ChangeDirCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							ChangeDirCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// The exact, case-sensitive string "NodeID" is answered by sbx200d.a() without consulting
        /// obj. Every other string goes to obj.ce, whose answer is returned.
        /// </summary>
        public string Config(string configurationString) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
            // The == comparison is ordinal, so "nodeid" or "NodeID " with a trailing space falls
            // through to obj.
            if (configurationString == "NodeID")
            {
                return sbx200d.a();
            }
			try {
				return obj.ce(configurationString);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Forwards address and port unchanged; no port range check is done in this class.
        /// </summary>
        public void Connect(string address, int port)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(address, port);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// While this task runs, the marker blocks every other Async method, including
        /// DisconnectAsync. The blocking Disconnect does not check the marker.
        /// </summary>
        public System.Threading.Tasks.Task ConnectAsync(string address, int port) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ConnectAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(address, port);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (ConnectCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							// On success the args carry no error fields, so handlers tell success
							// from failure by whether the error fields were filled.
							ConnectCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// hardLink is passed through as a flag. linkPath and targetPath go to obj in that order,
        /// so swapping them changes which path is created.
        /// </summary>
        public void CreateLink(string linkPath, string targetPath, bool hardLink)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(linkPath, targetPath, hardLink);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// All three arguments are captured by the lambda and read when the task runs, not when
        /// this method is called.
        /// </summary>
        public System.Threading.Tasks.Task CreateLinkAsync(string linkPath, string targetPath, bool hardLink) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CreateLinkAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(linkPath, targetPath, hardLink);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (CreateLinkCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							CreateLinkCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Forwards remoteDir to obj.ad; only sbx200n is translated.
        /// </summary>
        public void DeleteDir(string remoteDir)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.ad(remoteDir);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Void task; a failed delete is reported through DeleteDirCompleted's error fields, not
        /// through the task state.
        /// </summary>
        public System.Threading.Tasks.Task DeleteDirAsync(string remoteDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DeleteDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.ad(remoteDir);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DeleteDirCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DeleteDirCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Same shape as DeleteDir but through a different obj member, with remoteFile instead of a
        /// directory.
        /// </summary>
        public void DeleteFile(string remoteFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.ac(remoteFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// The task does not fault on sbx200n, so awaiting it alone does not reveal a failed
        /// delete.
        /// </summary>
        public System.Threading.Tasks.Task DeleteFileAsync(string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DeleteFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.ac(remoteFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DeleteFileCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DeleteFileCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// mask, caseSensitive and recursive go to obj as given. How matching works is decided
        /// inside obj, not here.
        /// </summary>
        public void DeleteFiles(string remotePath, string mask, bool caseSensitive, bool recursive)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(remotePath, mask, caseSensitive, recursive);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// A recursive delete can run long, and the marker blocks all other Async calls on this
        /// instance until it ends.
        /// </summary>
        public System.Threading.Tasks.Task DeleteFilesAsync(string remotePath, string mask, bool caseSensitive, bool recursive) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DeleteFilesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(remotePath, mask, caseSensitive, recursive);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DeleteFilesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DeleteFilesCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Returns obj's bool for remoteDir; a failure throws instead of returning false.
        /// </summary>
        public bool DirExists(string remoteDir) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.af(remoteDir);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Unlike DirExists, an sbx200n failure yields a completed task with Result false. That
        /// looks the same as "directory absent" unless DirExistsCompleted's error fields are
        /// checked.
        /// </summary>
        public System.Threading.Tasks.Task<bool> DirExistsAsync(string remoteDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DirExistsAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					// Seeded with false so the fallback return after a caught failure has a
					// defined value.
					bool fres = false;
					try {
						fres = obj.af(remoteDir);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (DirExistsCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DirExistsCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Calls obj.cs() for this instance.
        /// </summary>
        public void Disconnect()  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.cs();
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// The marker is cleared and DisconnectCompleted is raised inside the task's finally block,
        /// whether or not obj threw.
        /// </summary>
        public System.Threading.Tasks.Task DisconnectAsync() {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DisconnectAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.cs();
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DisconnectCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DisconnectCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Returns the byte array that obj produces for remoteFile.
        /// </summary>
        public byte[] DownloadBytes(string remoteFile) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.aa(remoteFile);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Result is null when obj threw sbx200n, so callers that dereference the result without
        /// checking DownloadBytesCompleted risk a NullReferenceException.
        /// </summary>
        public System.Threading.Tasks.Task<byte[]> DownloadBytesAsync(string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadBytesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					byte[] fres = null;
					try {
						fres = obj.aa(remoteFile);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (DownloadBytesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DownloadBytesCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// remoteFile comes first and localFile second; UploadFile takes its arguments in the
        /// reverse order.
        /// </summary>
        public void DownloadFile(string remoteFile, string localFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.c(remoteFile, localFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Both paths are captured now and passed to obj when the task runs; the task completes
        /// normally even on failure.
        /// </summary>
        public System.Threading.Tasks.Task DownloadFileAsync(string remoteFile, string localFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.c(remoteFile, localFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DownloadFileCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DownloadFileCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Passes remotePath and localDir to obj.d.
        /// </summary>
        public void DownloadFiles(string remotePath, string localDir)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.d(remotePath, localDir);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Per-file callbacks such as FileOperation may be raised during this task, on the task's
        /// thread rather than the caller's.
        /// </summary>
        public System.Threading.Tasks.Task DownloadFilesAsync(string remotePath, string localDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadFilesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.d(remotePath, localDir);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DownloadFilesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DownloadFilesCompleted(this, args);
						}
					}
				}
			);
        }

        /// <summary>
        /// localStream is passed to obj as is; this method neither positions, flushes nor disposes
        /// it.
        /// </summary>
        public void DownloadStream(string remoteFile, Stream localStream)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(remoteFile, localStream);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// The stream is captured by reference and used when the task runs, so it must stay open
        /// and writable until DownloadStreamCompleted fires or the task ends.
        /// </summary>
        public System.Threading.Tasks.Task DownloadStreamAsync(string remoteFile, Stream localStream) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "DownloadStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(remoteFile, localStream);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (DownloadStreamCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							DownloadStreamCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Returns obj's byte array for the command string.
        /// </summary>
        public byte[] ExecuteSSHCommand(string command) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.aj(command);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Result is null after an sbx200n failure, the same as for DownloadBytesAsync.
        /// </summary>
        public System.Threading.Tasks.Task<byte[]> ExecuteSSHCommandAsync(string command) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ExecuteSSHCommandAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					byte[] fres = null;
					try {
						fres = obj.aj(command);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (ExecuteSSHCommandCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							ExecuteSSHCommandCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// extn and dataBuffer go to obj unchanged, and obj's byte array is returned.
        /// </summary>
        public byte[] ExtensionCmd(string extn, byte[] dataBuffer) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.a(extn, dataBuffer);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// dataBuffer is captured by reference, so writes the caller makes to it before the task
        /// reaches obj are seen by obj.
        /// </summary>
        public System.Threading.Tasks.Task<byte[]> ExtensionCmdAsync(string extn, byte[] dataBuffer) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ExtensionCmdAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					byte[] fres = null;
					try {
						fres = obj.a(extn, dataBuffer);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (ExtensionCmdCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							ExtensionCmdCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Returns obj's answer; failures throw rather than returning false.
        /// </summary>
        public bool FileExists(string remoteFile) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.ag(remoteFile);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Result false can mean either "no such file" or a caught failure, and only
        /// FileExistsCompleted's args tell them apart.
        /// </summary>
        public System.Threading.Tasks.Task<bool> FileExistsAsync(string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "FileExistsAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					bool fres = false;
					try {
						fres = obj.ag(remoteFile);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (FileExistsCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							FileExistsCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Takes no arguments and returns obj.ct()'s string.
        /// </summary>
        public string GetCurrentDir() 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.ct();
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Yields null after a caught sbx200n.
        /// </summary>
        public System.Threading.Tasks.Task<string> GetCurrentDirAsync() {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetCurrentDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					string fres = null;
					try {
						fres = obj.ct();

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (GetCurrentDirCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							GetCurrentDirCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Returns obj's long for remoteFile.
        /// </summary>
        public long GetFileSize(string remoteFile) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.ah(remoteFile);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// On an sbx200n failure Result is 0L, the same value as an empty file, so a zero size is
        /// only trustworthy when GetFileSizeCompleted reported no error.
        /// </summary>
        public System.Threading.Tasks.Task<long> GetFileSizeAsync(string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetFileSizeAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					// 0L is the fallback value returned after a caught failure.
					long fres = 0L;
					try {
						fres = obj.ah(remoteFile);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (GetFileSizeCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							GetFileSizeCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Both flags go to obj, and obj's string is returned. CurrentListEntry and ListEntry are
        /// filled from obj, not from this method.
        /// </summary>
        public string ListDir(bool includeFiles, bool includeDirectories) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.a(includeFiles, includeDirectories);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Returns null after a failure. ListEntry events raised during the listing run on the
        /// task's thread.
        /// </summary>
        public System.Threading.Tasks.Task<string> ListDirAsync(bool includeFiles, bool includeDirectories) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "ListDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					string fres = null;
					try {
						fres = obj.a(includeFiles, includeDirectories);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (ListDirCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							ListDirCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// Forwards remoteDir to obj.ai.
        /// </summary>
        public void MakeDir(string remoteDir)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.ai(remoteDir);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Void task; check MakeDirCompleted for failures, because the task itself never faults on
        /// sbx200n.
        /// </summary>
        public System.Threading.Tasks.Task MakeDirAsync(string remoteDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "MakeDirAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.ai(remoteDir);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (MakeDirCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							MakeDirCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// sourceFile is the first argument and destFile the second, in the order obj.e receives
        /// them.
        /// </summary>
        public void RenameFile(string sourceFile, string destFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.e(sourceFile, destFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Both names are captured by the lambda and used when the task runs.
        /// </summary>
        public System.Threading.Tasks.Task RenameFileAsync(string sourceFile, string destFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RenameFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.e(sourceFile, destFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (RenameFileCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							RenameFileCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Returns obj's string for the path. followSymLinks is forwarded, and its meaning is
        /// decided by obj.
        /// </summary>
        public string RequestAttributes(string remotePath, bool followSymLinks) 
        {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
				return obj.a(remotePath, followSymLinks);
			} catch(sbx200n ex) {
				throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Result is null after a caught sbx200n.
        /// </summary>
        public System.Threading.Tasks.Task<string> RequestAttributesAsync(string remotePath, bool followSymLinks) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RequestAttributesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					string fres = null;
					try {
						fres = obj.a(remotePath, followSymLinks);

						return fres;
					}
					catch(sbx200n ex) {
    					exc = ex;
					} finally {
						asyncMethodName = "";
						if (RequestAttributesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							RequestAttributesCompleted(this, args);
						}
					}

					return fres;
				}
			);
        }
    
        /// <summary>
        /// The attributes string goes to obj unparsed; this class does not check its format.
        /// </summary>
        public void SetAttributes(string remotePath, string attributes)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.f(remotePath, attributes);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Failures surface only through SetAttributesCompleted.
        /// </summary>
        public System.Threading.Tasks.Task SetAttributesAsync(string remotePath, string attributes) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SetAttributesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.f(remotePath, attributes);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (SetAttributesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							SetAttributesCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// The byte array comes first and the remote name second; a null array is passed to obj
        /// unchanged.
        /// </summary>
        public void UploadBytes(byte[] bytes, string remoteFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(bytes, remoteFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// bytes is captured by reference, so changes the caller makes to the array before the task
        /// reaches obj are uploaded.
        /// </summary>
        public System.Threading.Tasks.Task UploadBytesAsync(byte[] bytes, string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadBytesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(bytes, remoteFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (UploadBytesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							UploadBytesCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Argument order is localFile then remoteFile, the reverse of DownloadFile. The call
        /// shares obj.a's name with other overloads and is picked by its two string parameters.
        /// </summary>
        public void UploadFile(string localFile, string remoteFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(localFile, remoteFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Both paths are fixed when this method is called; the task completes normally even if the
        /// upload fails.
        /// </summary>
        public System.Threading.Tasks.Task UploadFileAsync(string localFile, string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(localFile, remoteFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (UploadFileCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							UploadFileCompleted(this, args);
						}
					}
				}
			);
        }
    
        /// <summary>
        /// Passes localPath and remoteDir to obj.b.
        /// </summary>
        public void UploadFiles(string localPath, string remoteDir)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.b(localPath, remoteDir);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// Holds the Async marker for the whole batch, so no other Async call can start until
        /// UploadFilesCompleted has been raised.
        /// </summary>
        public System.Threading.Tasks.Task UploadFilesAsync(string localPath, string remoteDir) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadFilesAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.b(localPath, remoteDir);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						if (UploadFilesCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							UploadFilesCompleted(this, args);
						}
					}
				}
			);
        }

        /// <summary>
        /// The stream goes to obj as is; reading position and disposal stay with the caller.
        /// </summary>
        public void UploadStream(Stream localStream, string remoteFile)  {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			try {
    			obj.a(localStream, remoteFile);
			} catch(sbx200n ex) {
    			throw new SecureBlackboxSftpclientException(ex);
			}
        }

        /// <summary>
        /// localStream must stay open and readable until the task finishes, because obj reads it on
        /// the task's thread after this method has returned.
        /// </summary>
        public System.Threading.Tasks.Task UploadStreamAsync(Stream localStream, string remoteFile) {
            if (!rtk_pass) {
                sbx200c.a(801, typeof(Sftpclient), rtk);
                rtk_pass = true;
            }
			if (!string.IsNullOrEmpty(asyncMethodName))	{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UploadStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew
			(
				() =>
				{
					sbx200n exc = null;
					try {
						obj.a(localStream, remoteFile);
					}
					catch(sbx200n ex) {
						exc = ex;
					} finally {
						asyncMethodName = "";
						// Last Completed event in the class. Like the others, it runs after the
						// marker is cleared, so a handler can chain the next Async upload.
						if (UploadStreamCompleted != null) {
							SftpclientAsyncCompletedEventArgs args = new SftpclientAsyncCompletedEventArgs();
							if (exc != null) {
								args._ErrorCode = exc.a();
								args._Description = exc.b();
							}
							UploadStreamCompleted(this, args);
						}
					}
				}
			);
        }
    } // Sftpclient
} // nsoftware.SecureBlackbox
