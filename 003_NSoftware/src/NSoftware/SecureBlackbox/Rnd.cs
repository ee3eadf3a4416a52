using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
		#pragma warning disable 1591
		#region Enums

		#endregion

		#region Event Arg Classes

		#endregion

		#region Rnd Class
				/// <summary>
				/// Wrapper over RndCore. Each public operation first passes the runtime license
				/// check, then forwards to the core, converting CoreException into
				/// SecureBlackboxRndException.
				/// </summary>
				public class Rnd : IDisposable, IRndEventSink, IComponentCore {
		#region Constructors and Destructors
			public Rnd() : this(null, null) { }
			public Rnd(string rtk) : this(null, rtk) { }
			public Rnd(System.ComponentModel.IContainer container) : this(container, null) { }
			/// <summary>
			/// Registers with the container first, so a designer owns disposal even if core
			/// creation below fails.
			/// </summary>
			public Rnd(System.ComponentModel.IContainer container, string rtk)
			{
				
			if (container != null)
				container.Add(this as System.ComponentModel.IComponent);

			LicenseRuntime.Initialize();

				// A CoreException while creating the core is swallowed, which leaves obj null.
				// Later members that dereference obj then fail with NullReferenceException rather
				// than a library exception.
				try {
					syncObj = new Object();
					obj = new RndCore(this, syncObj);        
					// Starts with an empty alphabet. NextString needs Alphabet to be set before
					// use.
					obj.SetAlphabet("");        
				} 
				catch(CoreException) { 
					
				}  
				
				// In design mode the license check is marked passed, so no key is needed.
				// Otherwise a supplied key is validated once here, and calls made without one
				// defer validation to the first operation.
				if(LicenseEnvironment.IsDesignMode()) {
					rtk_pass = true;
				} else if(rtk != null) {
					this.rtk = rtk;
				// If validation throws, rtk_pass stays false and the key is not installed. The
				// exception propagates out of the constructor.
				LicenseValidator.Validate(407, typeof(Rnd), rtk );
						rtk_pass = true;
					LicenseRuntime.SetKey(rtk);
				}
			}

			private static readonly Object licenseManagerLock = new Object();
			private static object httpCtx = null;
			/// <summary>
			/// Always yields null, so GetHttpContext returns httpCtx or null.
			/// </summary>
			private static object GetHttpContextBase() {
				return null;
			}
			private static Object GetHttpContext() {
				try {
					return httpCtx ?? GetHttpContextBase();
				} catch {
					return null;
				}
			}

			/// <summary>
			/// Releases lob before the core. obj is disposed but not cleared, so calling Dispose
			/// twice disposes the core twice.
			/// </summary>
			private void MyDispose() {
				if (lob != null) {
					lob.Dispose();
					lob = null;
				}
								
				if (obj != null) obj.Dispose();
			}
		#endregion

		#region Runtime License (see Licensing in the Help file)
				[Description("Runtime license key (derived automatically from the development license).")]
				[Category("Rnd")]
				[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
				[Browsable(false)]
				[DefaultValue("")]
				public string RuntimeLicense
				{
						// A non-empty cached key wins. Otherwise a key is derived, and any
						// derivation failure is ignored so the getter never throws. If no key is
						// found it returns "" rather than null.
						get 
						{
								if(rtk != null && rtk.Length > 0) return rtk;
					try{
						int ret_code = 0;
						rtk = LicenseValidator.GetRuntimeKey(407, typeof(Rnd), ref ret_code );
					}catch(Exception){
					}
					if(!String.IsNullOrEmpty(rtk))
						LicenseRuntime.SetKey(rtk);
								if(rtk != null) return rtk;
								return "";
						}
						
						set 
						{
							// "-" is a sentinel that clears the key both locally and in
							// LicenseRuntime. Null or empty values are ignored, so they leave the
							// current key untouched.
							if(value == "-") {
							rtk = null;
								LicenseRuntime.SetKey("");
							return;
						}if(value != null && value.Length > 0) {
							rtk = value;
								LicenseRuntime.SetKey(rtk);
							}
				}
				}
				private string rtk;
			private bool rtk_pass;
			#endregion

			#region EventSink Properties/Methods

			#endregion
			
			#region IDisposable Implementation
			/// <summary>
			/// Only managed cleanup happens here. There is no finalizer, so disposing == false does
			/// nothing.
			/// </summary>
			protected virtual void Dispose(bool disposing) {
				if (disposing) {
					MyDispose();
				} 
			}
	
			public void Dispose() {
				Dispose(true);
				// remove us from the finalization queue 
				GC.SuppressFinalize (this);
			} 
			
			#endregion	
			#region Events
                    /// <summary>
                    ///  Allows to work with underlying SBB component.
                    /// </summary>
        		[Description("Allows to work with underlying SBB component.")]
		    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
            public delegate void OnSupercoreInterceptHandler(object sender, RndSupercoreInterceptEventArgs e);

                    /// <summary>
                    ///  Informs about errors during cryptographic operations.
                    /// </summary>
        		[Description("Informs about errors during cryptographic operations.")]
		    public event OnErrorHandler OnError;
            public delegate void OnErrorHandler(object sender, RndErrorEventArgs e);

                    /// <summary>
                    ///  This event notifies the application about an underlying control flow event.
                    /// </summary>
        		[Description("This event notifies the application about an underlying control flow event.")]
		    public event OnNotificationHandler OnNotification;
            public delegate void OnNotificationHandler(object sender, RndNotificationEventArgs e);

		#region SyncRoot Property Definition
				[DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
				[Description("Gets or sets an object that can be used to synchronize access to this component.")]
				[Browsable(false)]
				public object SyncRoot { 
					  // Delegates to the core, so the sync root belongs to RndCore and not to
					  // syncObj as kept here.
					  get { return obj.GetSyncRoot();}
					  set {obj.SetSyncRoot(value);} 
				}
		#endregion	

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
		
      // The event args are built only when a handler exists, which avoids a core charset lookup
      // otherwise.
      if (OnSupercoreIntercept != null)
      {
        RndSupercoreInterceptEventArgs e = new RndSupercoreInterceptEventArgs();
        e.Charset = obj.GetCharset();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
  			// A handler exception is not rethrown to the caller. It is wrapped with code -1,
  			// raised through OnError if subscribed, and then reported to the core.
  			try 
			{
  				OnSupercoreIntercept(this, e);
				}
  			catch(Exception te) 
			{
          CoreException se = new CoreException(te, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + te.Message);
          if (OnError != null)
          {
            RndErrorEventArgs ev = new RndErrorEventArgs();
			ev._ErrorCode = se.GetCode();
			ev._Description = se.GetDescription();
            // If the OnError handler itself throws here, that exception escapes this catch block.
            OnError(this, ev);
          }
          ((ICoreErrorSink)obj).ReportError(se);
        }
      }
		
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
		
      // Same pattern as the other Fire methods, but a failing OnError handler is only reported to
      // the core. It is not raised through OnError again, which would recurse.
      if (OnError != null)
      {
        RndErrorEventArgs e = new RndErrorEventArgs();
        e.Charset = obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
  			try 
			{
  				OnError(this, e);
				}
  			catch(Exception te) 
			{
          CoreException se = new CoreException(te, -1, "An unhandled error occurred in the Error event handler: " + te.Message);
          ((ICoreErrorSink)obj).ReportError(se);
        }
      }
		
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
		
      // A notification handler exception is surfaced through OnError, then reported to the core.
      // It is never thrown to the caller.
      if (OnNotification != null)
      {
        RndNotificationEventArgs e = new RndNotificationEventArgs();
        e.Charset = obj.GetCharset();
			e._EventID = eventID;
			e._EventParam = eventParam;
  			try 
			{
  				OnNotification(this, e);
				}
  			catch(Exception te) 
			{
          CoreException se = new CoreException(te, -1, "An unhandled error occurred in the Notification event handler: " + te.Message);
          if (OnError != null)
          {
            RndErrorEventArgs ev = new RndErrorEventArgs();
			ev._ErrorCode = se.GetCode();
			ev._Description = se.GetDescription();
            OnError(this, ev);
          }
          ((ICoreErrorSink)obj).ReportError(se);
        }
      }
		
		}

			#endregion
			
			#region Control-Specific Properties

					#region AboutBox 
					#endregion
			/// <summary>
			///  Alphabet to use for random string generation.
			/// </summary>
			[Description("Alphabet to use for random string generation.")]
			[Browsable(true)]
			[Category("Rnd")]
			[DefaultValue("")]
				public string Alphabet {
					// Getter and setter both translate core failures into
					// SecureBlackboxRndException.
					get { try { return obj.GetAlphabet(); } catch(CoreException e) { throw new SecureBlackboxRndException(e); } }
					set { try { obj.SetAlphabet(value); } catch(CoreException e) { throw new SecureBlackboxRndException(e); } }
				}
				

			#endregion

			#region Methods

			/// <summary>
			///  Modifies configuration parameters of the component.
			/// </summary>
			///<remarks>
			///  Call this method to adjust component's configuration parameters. The parameter string specifies the parameter name, value, and optionally this vs global configuration and encoding mode.
			/// <para><b>NodeID </b>This parameter specifies unique node fingerprint of the current device, based on its unique hardware parameters and architecture. This fingerprint can be used in conjunction with licensing, CAL and other server-based SecureBlackbox products and components.</para>
			/// </remarks>
			public string Config(string configurationString) {
				// The license is checked lazily on first use. Once passed, later calls skip
				// validation. A failed check throws and leaves rtk_pass false, so the next call
				// checks again.
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
				// "NodeID" is answered locally and never reaches the core, but only after the
				// license check.
				if (configurationString == "NodeID") return NodeInfo.GetNodeId();
			try { return obj.Config(configurationString); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Generates a pseudorandom byte buffer.
			/// </summary>
			///<remarks>
			///  This method returns a buffer consisting of <i>len</i> pseudorandom bytes.
			/// </remarks>
			public byte[] NextBytes(int len) {
				// len is forwarded unchecked. Range handling for zero or negative values is left
				// to the core.
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { return obj.NextBytes(len); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Generates a pseudorandom 32-bit integer.
			/// </summary>
			///<remarks>
			///  This method returns a pseudorandom integer.
			/// </remarks>
			public int NextInt() {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { return obj.NextInt(); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Generates a pseudorandom password string
			/// </summary>
			///<remarks>
			///  This method returns a pseudorandom password string of <i>len</i> characters. 
			/// </remarks>
			public string NextPass(bool lowercase, bool uppercase, bool digits, bool specials, int len) {
				// The four flags choose the character classes. Handling of all-false or of len <=
				// 0 is left to the core.
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { return obj.NextPass(lowercase, uppercase, digits, specials, len); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Generates a pseudorandom string.
			/// </summary>
			///<remarks>
			///  This method returns a pseudorandom string consisting of <i>len</i> characters.<para>Please note that the <b>Alphabet</b> property must have already been specified when this method is called.</para>
			/// </remarks>
			public string NextString(int len) {
				// With the empty default alphabet set at construction, this depends on Alphabet
				// being assigned beforehand.
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { return obj.NextString(len); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Randomizes the generator using the system time.
			/// </summary>
			///<remarks>
			///  Call this method to reseed the pseudorandom generator using the system time. 
			/// </remarks>
			public void Randomize() {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { obj.Randomize(); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Seeds the generator using a byte buffer.
			/// </summary>
			///<remarks>
			///  This method seeds the state of the generator using the <i>value</i> byte buffer.
			/// </remarks>
			public void SeedBytes(byte[] value) {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			// value is forwarded as is, including null.
			try { obj.SeedBytes(value); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Seeds the generator using an integer.
			/// </summary>
			///<remarks>
			///  This method seeds the state of the generator using a 32-bit integer.
			/// </remarks>
			public void SeedInt(int intValue) {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { obj.SeedInt(intValue); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Seeds the generator using a string.
			/// </summary>
			///<remarks>
			///  This method seeds the state of the generator using a string. The seed from a string is derived in a slower, more secure manner, so this method may require more time to complete. The string is converted to a byte buffer in the Latin1 encoding.
			/// </remarks>
			public void SeedString(string strValue) {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			// The string is turned into bytes in Latin1 by the core, so characters above U+00FF
			// cannot be represented one-to-one.
			try { obj.SeedString(strValue); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
			/// <summary>
			///  Seeds the generator based on the system time.
			/// </summary>
			///<remarks>
			///  Call this method to seed the pseudorandom generator based on the system time. 
			/// </remarks>
			public void SeedTime() {
				if(!rtk_pass) {
					LicenseValidator.Validate(407, typeof(Rnd), rtk );
					rtk_pass = true;
				}
			try { obj.SeedTime(); } catch(CoreException e) { throw new SecureBlackboxRndException(e); }
			}
			
		#endregion
				/// <summary>
				/// The core is created in the constructor and may be null if creation failed.
				/// </summary>
				private RndCore obj;
				private Object syncObj;
				/// <summary>
				/// Disposed in MyDispose. Nothing shown ever assigns it.
				/// </summary>
				System.ComponentModel.License lob;
		}
		#endregion

}
