/*
 * Exposes key-storage operations as a .NET component by forwarding most properties and methods to
 * an internal sbx200bh object. Any sbx200n these calls throw is rethrown as a SecureBlackbox
 * exception. Each operation first runs a one-time sbx200c.a(402, ...) check with rtk, unless the
 * constructor already did it. The public Fire methods raise the events; when a handler throws, the
 * exception is wrapped, reported through OnError where possible, and handed to obj.a. OpenAsync
 * and RefreshAsync run Open and Refresh's calls on a task, allow one pending call per instance,
 * and report through OpenCompleted or RefreshCompleted.
 */
namespace nsoftware.SecureBlackbox {
	using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
	using System.Runtime.InteropServices.ComTypes;
    using System.Threading.Tasks;
    using System.IO;
    using nsoftware.SecureBlackbox;

    public class Cryptokeystorage : IDisposable, sbx200bg, sbx200p {
		static readonly Object licenseManagerLock = new Object();

		private static Object GetHttpContextBase() {
			return null;
		}

		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static Object httpCtx = null;
		/// <summary>
		/// The wrapped sbx200bh, built with this component and syncObj. All members except
		/// RuntimeLicense and Config("NodeID") go through it.
		/// </summary>
		private sbx200bh obj;
		private readonly Object syncObj;
		/// <summary>
		/// rtk holds the key from the constructor or from RuntimeLicense. rtk_pass records that the
		/// sbx200c.a(402, ...) check has run or was made unnecessary by sbx200r.d(), so each
		/// instance runs the check at most once.
		/// </summary>
		private string rtk;
		private bool rtk_pass;
		private License lob;

        public Cryptokeystorage() : this(null, null) {}

        public Cryptokeystorage(String rtk) : this(null, rtk) {}

        public Cryptokeystorage(IContainer container) : this(container, null) {}

        /// <summary>
        /// Name of the OpenAsync or RefreshAsync call still running. An empty string means none is
        /// running; any other value makes the next async call throw.
        /// </summary>
        private string asyncMethodName = "";

        public Cryptokeystorage(IContainer container, String rtk) : base() {
            if (container != null) {
                container.Add(this as IComponent);
            }

            sbx200f.a();
            
			try	{
                syncObj = new object();
				obj = new sbx200bh(this, syncObj);
			}
			catch (sbx200n) {
			}

            // When sbx200r.d() is true, the check is marked done and the rtk argument is not even
            // stored. Otherwise a non-null rtk is stored, checked immediately and passed to
            // sbx200f.a. With a null rtk, rtk_pass stays false and the check is deferred to the
            // first operation.
            if(sbx200r.d()) {
    	        rtk_pass = true;
    	    }
    	    else {
                if(rtk != null) {
             		this.rtk = rtk;
	            	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
	            	rtk_pass = true;
		            sbx200f.a(rtk);
	            }
		    }
		}

		/// <summary>
		/// Disposes lob and nulls it so a second call skips it, then disposes obj.
		/// </summary>
		private void MyDispose(){
			if(lob != null){
				lob.Dispose();
				lob = null;
			}
			if(obj != null) obj.Dispose();
		}
		
		[Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Runtime license key (derived automatically from the development license)."),
        Category("CryptoKeyStorage"),
        DefaultValue("")]
        public String RuntimeLicense {
            // Returns a non-empty cached rtk at once. Otherwise it asks sbx200c.a(402, ...) for
            // one, ignoring any exception, passes a non-empty result to sbx200f.a, and returns
            // that result or "". It never returns null.
            get {
                if (rtk != null && rtk.Length > 0) 
                    return rtk;

                try {
                	int size = 0;
                    rtk = sbx200c.a(402, typeof(Cryptokeystorage), ref size);
                } catch (Exception){
                }

                if (! String.IsNullOrEmpty(rtk)) {
                	sbx200f.a(rtk);
                }

                if (rtk != null) 
                	return rtk;
                
                return "";
            }
            set {
            	
                // "-" resets: rtk becomes null and sbx200f.a receives an empty string.
                if(value == "-") {
			        rtk = null;
			        sbx200f.a("");
			        return;
			    }
			    
                // Null or empty values are ignored. rtk_pass is left as it is, so a key set after
                // the one-time check has run is not checked again.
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

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Fires when an errors happens during a key storage operation.")]
		public event OnErrorHandler OnError;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("This event is fired when a decryption password is needed.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRefreshCompletedHandler RefreshCompleted;
		[Browsable(false),
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			get { return obj.ft(); }
			set { obj.h(value); }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				CryptokeystorageSupercoreInterceptEventArgs e = new CryptokeystorageSupercoreInterceptEventArgs();
				e.Charset = obj.ar();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
			        // For example, a handler throwing "boom" produces "An unhandled error occurred
			        // in the SupercoreIntercept event handler: boom". OnError's args get e0.a()
			        // and e0.b(), and their Charset stays null.
			        sbx200n e0 = new sbx200n(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
			        if (OnError != null) {
			          CryptokeystorageErrorEventArgs err = new CryptokeystorageErrorEventArgs();
			          err._ErrorCode = e0.a();
			          err._Description = e0.b();
			          OnError(this, err);
			        }
			        obj.a(e0);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			if (OnError != null) {
				CryptokeystorageErrorEventArgs e = new CryptokeystorageErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception ex) {
			        sbx200n e0 = new sbx200n(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			         obj.a(e0);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam) {
			if (OnNotification != null) {
				CryptokeystorageNotificationEventArgs e = new CryptokeystorageNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
			        sbx200n e0 = new sbx200n(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
			        if (OnError != null) {
			          CryptokeystorageErrorEventArgs err = new CryptokeystorageErrorEventArgs();
			          err._ErrorCode = e0.a();
			          err._Description = e0.b();
			          OnError(this, err);
			        }
			        obj.a(e0);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(String neededFor, String[] password, bool[] cancel) {
			if (OnPasswordNeeded != null) {
				CryptokeystoragePasswordNeededEventArgs e = new CryptokeystoragePasswordNeededEventArgs();
				e.Charset = obj.ar();
				e._NeededFor = neededFor;
				e._Password = password[0];
				e._Cancel = cancel[0];
				try {
					OnPasswordNeeded(this, e);
				} catch (Exception ex) {
			        sbx200n e0 = new sbx200n(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
			        if (OnError != null) {
			          CryptokeystorageErrorEventArgs err = new CryptokeystorageErrorEventArgs();
			          err._ErrorCode = e0.a();
			          err._Description = e0.b();
			          OnError(this, err);
			        }
			        obj.a(e0);
				}
				// The copy-back follows the try/catch, so values a handler set before throwing are
				// still returned, provided obj.a returns.
				password[0] = e._Password;
				cancel[0] = e._Cancel;
			}
		}
		
		[
		Description("An accessor to the collection of keys contained in the storage."),
		Category("CryptoKeyStorage"),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public CryptoKeyList Keys {
			// Each read wraps obj.u()'s collection in a new read-only CryptoKeyList that shares
			// it, so Add, Insert, Remove and Clear on it throw NotSupportedException. A null
			// collection yields null. An sbx200n becomes the base SecureBlackboxException.
			get {
				try {
					sbx200bi coll = obj.u();
					return coll != null ? new CryptoKeyList(coll, true, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[
		Category("CryptoKeyStorage"),
		Browsable(false),
		Description("A pinned key."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CryptoKey PinnedKey {
			// A new CryptoKey wrapper is built on every read, so two reads give different objects.
			get {
				try {
					sbx200bf retVal = obj.w();
					return retVal != null ? new CryptoKey(retVal) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			set {
				try {
					obj.a(value != null ? value.Unwrap() : null);
				} catch (sbx200n e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializePinnedKey() {
			return PinnedKey != null;
		}
		
		[Category("CryptoKeyStorage"),
		Browsable(false),
		Description("A collection of selected keys."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public CryptoKeyList SelectedKeys {
			// Wraps obj.v() the same way as Keys: a new read-only list per read, null for null,
			// and SecureBlackboxException on sbx200n.
			get {
				try {
					sbx200bi coll = obj.v();
					return coll != null ? new CryptoKeyList(coll, true, 0) : null;
				} catch (sbx200n e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		[Category("CryptoKeyStorage"),
		Description("Indicates whether the storage is in the open state."),
		Browsable(false),
		DefaultValue(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)]
		public bool Opened {
			// Opened, StorageID and StorageLocation are get-only. They query obj on every read and
			// cache nothing.
			get {
				try {
					return obj.t();
				} catch (sbx200n e){
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			
		}
		
		[Description("A unique identifier of this storage."),
		Browsable(true),
		Category("CryptoKeyStorage"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(""),
		ReadOnly(true),
		]
		public String StorageID {
			get {
				try {
					return obj.r();
				} catch (sbx200n e){
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			
		}
		
		[Browsable(true),
		Category("CryptoKeyStorage"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(""),
		Description("Specifies the location of the currently opened storage."),
		ReadOnly(true),
		]
		public String StorageLocation {
			get {
				try {
					return obj.s();
				} catch (sbx200n e){
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			
		}
		
		
		/// <summary>
		/// Most operations below share this shape: run the one-time check with the current rtk if
		/// rtk_pass is false, call obj, and rethrow any sbx200n as
		/// SecureBlackboxCryptokeystorageException.
		/// </summary>
		public void AddPinned() {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a0();
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public void Clear() {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a1();
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public void Close(bool save) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.o(save);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public String Config(String configurationString) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}
			// Only the exact, case-sensitive "NodeID" is answered by sbx200d.a() without obj. Any
			// other string, null included, goes to obj.ce after the same check.
			if (configurationString == "NodeID") {
     	 		return sbx200d.a();
			}
			
			try {
				return obj.ce(configurationString);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public void CreateNew(String storageLocation, String storageID) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a(storageLocation, storageID);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		/// <summary>
		/// The three import methods take identical format, algorithm, scheme and keyType arguments.
		/// They differ only in the source: bytes, a file name or a Stream, each passed to an obj.a
		/// overload.
		/// </summary>
		public void ImportBytes(Byte[] value, int format, String keyAlgorithm, String scheme, String schemeParams, int keyType) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a(value, format, keyAlgorithm, scheme, schemeParams, keyType);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public void ImportFromFile(String filename, int format, String keyAlgorithm, String scheme, String schemeParams, int keyType) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a(filename, format, keyAlgorithm, scheme, schemeParams, keyType);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		public void ImportFromStream(Stream stream, int format, String keyAlgorithm, String scheme, String schemeParams, int keyType) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a(stream, format, keyAlgorithm, scheme, schemeParams, keyType);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		/// <summary>
		/// Open ignores asyncMethodName, so it can run while an async call is still pending.
		/// </summary>
		public void Open(String storageID) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.l(storageID);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		public Task OpenAsync(String storageID) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			// A second OpenAsync or RefreshAsync made before the first finishes throws
			// InvalidOperationException naming the pending method.
			if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException ("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "OpenAsync";
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                    obj.l(storageID);
                } catch (sbx200n e) {
                  ex = e;
                } finally {
            	  	asyncMethodName = "";
                    if(OpenCompleted != null) {
                    	CryptokeystorageAsyncCompletedEventArgs e = new CryptokeystorageAsyncCompletedEventArgs();
                        if(ex != null){
                          e._ErrorCode = ex.a();
                          e._Description = ex.b();
                        }
                        OpenCompleted(this, e);
                    }
                }
            });
		}
		
		
		public void Refresh() {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.az();
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		/// <summary>
		/// Shares asyncMethodName with OpenAsync, so a pending OpenAsync makes this throw "The
		/// previous call to 'OpenAsync' has not yet completed."
		/// </summary>
		public Task RefreshAsync() {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException ("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "RefreshAsync";
            return Task.Factory.StartNew(() => {
                sbx200n ex = null;
                try {
                    obj.az();
                } catch (sbx200n e) {
                  ex = e;
                } finally {
            	  	asyncMethodName = "";
                    if(RefreshCompleted != null) {
                    	CryptokeystorageAsyncCompletedEventArgs e = new CryptokeystorageAsyncCompletedEventArgs();
                        if(ex != null){
                          e._ErrorCode = ex.a();
                          e._Description = ex.b();
                        }
                        RefreshCompleted(this, e);
                    }
                }
            });
		}
		
		
		public void Remove(int index) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.p(index);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		/// <summary>
		/// filter, privateKeyNeeded and maxCount are forwarded unchanged. A zero or negative
		/// maxCount is not checked here.
		/// </summary>
		public void Select(String filter, bool privateKeyNeeded, int maxCount) {
			if(!rtk_pass) {
        	  	sbx200c.a(402, typeof(Cryptokeystorage), rtk);
        	  	rtk_pass = true;
        	}

			try {
				obj.a(filter, privateKeyNeeded, maxCount);
			}
			catch (sbx200n e){
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}
		
		
		/// <summary>
		/// Handler signatures for the events above. OpenCompleted and RefreshCompleted share one
		/// argument type.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, CryptokeystorageSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender, CryptokeystorageErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, CryptokeystorageNotificationEventArgs e);
		public delegate void OnPasswordNeededHandler(object sender, CryptokeystoragePasswordNeededEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, CryptokeystorageAsyncCompletedEventArgs e);
		public delegate void OnRefreshCompletedHandler(object sender, CryptokeystorageAsyncCompletedEventArgs e);
}
}
