using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;

namespace /*i2N*/nsoftware/*/i2N*/.SecureBlackbox{

	#region Messagetimestampverifier class
	
	/// <summary>
	/// The Messagetimestampverifier class is used to verify a message with embedded timestamp.
	/// </summary>
	/// <remarks>Message timestamping allows to prove that a message existed at a specific point in time. It is often used to prove message validity in time and resolve disputes over the validity of the messages. Typical environment for timestamped messages is a legal system where forged documents are delegitimated by the time-stamps indicating that the documents were created after the would-be creation date. This component is used to check timestamped messages.
	/// <p>The MessageTimestampVerifier component verifies a detached CMS message with a TimeStamp signature of type signedData.</p>
	/// <p>You can load a message from Stream or file,and validate timestamp by Verify method.If your input stream contains only the timestamp,for example an instance of TimeStampResp class created using the Decode method,it may be easier to simply supply the message content through the DataFile or DataStream object</p>
	/// <p>This component can also be used to print some trace information and to extract successfully verified data.</p>
	/// </remarks>
	
	public class /*i2N*/Messagetimestampverifier/*/i2N*/ : System.IDisposable, sbx200da, sbx200p
	{
		private sbx200db obj;
		private object syncObj;

		private static readonly object licenseManagerLock = new object();
		private string rtk;
		private bool rtk_pass = false;

		System.ComponentModel.License lob = null;

		#region Backwards compatibility
		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{
			return null;
		}

		private static object GetHttpContext()
		{
			// Any failure while resolving the context is turned into null, so callers only ever
			// see an object or null.
			try
			{
				// The cached static value takes precedence. GetHttpContextBase always returns null
				// here, so the result is null unless httpCtx has been set.
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}
		#endregion

		public Messagetimestampverifier() : this((IContainer)null, (string)null) {}

		public Messagetimestampverifier(string rtk) : this((IContainer)null, rtk) {}

		public Messagetimestampverifier(IContainer container) : this(container, (string)null) {}

		private string asyncMethodName = "";

		public Messagetimestampverifier(IContainer container, string rtk)
		{
			// When a container is supplied, the component joins it before any other setup, so the
			// container tracks it even if the steps below fail.
			if (container != null)
         		container.Add(this as IComponent);

			sbx200f.a();

			// An sbx200n thrown while creating or priming the inner object is swallowed here. The
			// constructor still completes, and obj may be left null.
			try {
				syncObj = new object();
				obj = new sbx200db(this, syncObj);
				// The data file, input file and output file paths start as empty strings, the same
				// calls their property setters use, rather than unset.
				obj.d("");
				obj.c("");
				obj.e("");
			}
			catch (sbx200n e) {}

			// When this check passes, the license step is marked done and the rtk argument is
			// never stored. RuntimeLicense then has to look the key up on its own.
			if (sbx200r.d()) {
				rtk_pass = true;
				return;
			}

			// A null rtk leaves rtk_pass false. The first Config, Verify or VerifyDetached call
			// then runs the license step itself.
			if (rtk != null) {
				this.rtk = rtk;
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;

				sbx200f.a(rtk);
			}
		}

		private void MyDispose()
		{
			// lob is set to null after disposal, so a second Dispose does not dispose it again.
			// obj keeps its reference and is disposed on every call.
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
			{
				obj.Dispose();
			}
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		/// <category>License</category>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{
				// A non-empty key that is already cached is returned without another lookup. An
				// empty string counts as not cached.
				if (rtk != null && rtk.Length > 0) return rtk;

				// Any exception from the lookup is swallowed, so reading this property never
				// throws. On failure it yields "" at most.
				try {
					// This local is passed by reference and only exists to satisfy that call's
					// signature.
					int mono_workaround = 0;
					rtk = sbx200c.a(274, typeof(Messagetimestampverifier), ref mono_workaround);
				} catch (Exception e) {		
				}

				if (!String.IsNullOrEmpty(rtk)) sbx200f.a(rtk);

				// The getter never returns null, only the key or "".
				return (rtk != null) ? rtk : "";
			}
			set
			{
				// "-" is a sentinel that clears the stored key. Null or empty values are ignored
				// and leave the current key unchanged.
				if (value == "-") {
					rtk = null;
					sbx200f.a("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					sbx200f.a(rtk);
				}
			}
		}

        #region IDisposable Members
		protected virtual void Dispose(bool disposing)
		{
			// Only the explicit Dispose path releases resources. No finalizer is declared, and
			// SuppressFinalize below only matters for a subclass that adds one.
			if (disposing)
			{
				MyDispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		
		
		#region Events

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		/// 

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Information about errors during PKCS#7 message encryption.
		/// </summary>
		/// 

		[Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		/// 

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public event OnVerifyCompletedHandler VerifyCompleted;

		public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;


		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			get {
				// SyncRoot is stored by the inner object, not by this class. The syncObj created
				// in the constructor is only what it starts from.
				return obj.ft();
			}

			set {
				obj.h(value);
			}
		}


		/// <summary>
		/// /// <exclude />
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		    if (OnSupercoreIntercept!=null) {
		        MessagetimestampverifierSupercoreInterceptEventArgs e = new MessagetimestampverifierSupercoreInterceptEventArgs();
		        // Charset is copied from the inner object so that handlers see the encoding in
		        // effect when the event fired.
		        e.Charset = obj.ar();
		        e._opId = opId;
		        e._id = id;
		        e._obj = sbbObj;
		        // An exception from the application's handler is not propagated directly. It is
		        // wrapped with code -1 and offered to OnError, then handed to the inner object.
		        try {
		            OnSupercoreIntercept(this, e);
		        }
				catch (Exception exc) {
					sbx200n exception = new sbx200n (exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
		            if (OnError != null) {
		                MessagetimestampverifierErrorEventArgs errorArgs = new MessagetimestampverifierErrorEventArgs();
		                errorArgs._ErrorCode = exception.a();
		                errorArgs._Description = exception.b();
		                OnError(this, errorArgs);
		            }
		            obj.a(exception);
		        }
			}
		}

		/// <summary>
		/// /// <exclude />
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				MessagetimestampverifierErrorEventArgs e = new MessagetimestampverifierErrorEventArgs();
				e.Charset = obj.ar();
				e._ErrorCode = errorCode;
				e._Description = description;
				// Unlike the other Fire methods, a throwing Error handler is not routed back to
				// OnError, which would re-enter this same handler. It goes only to the inner
				// object.
				try {
					OnError(this, e);
				}
				catch (Exception exc) {
					sbx200n exception = new sbx200n (exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
					obj.a(exception);
				}
			}
		}

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		/// <exclude />
		[EditorBrowsable( EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				MessagetimestampverifierNotificationEventArgs e = new MessagetimestampverifierNotificationEventArgs();
				e.Charset = obj.ar();
				e._EventID = eventID;
				e._EventParam = eventParam;
				// Handler exceptions are converted the same way as in FireSupercoreIntercept: code
				// -1, OnError if attached, then the inner object.
				try {
					OnNotification(this, e);
				}
				catch (Exception exc) {
					sbx200n exception = new sbx200n (exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
					if (OnError != null) {
						MessagetimestampverifierErrorEventArgs errorArgs = new MessagetimestampverifierErrorEventArgs();
						errorArgs._ErrorCode = exception.a();
						errorArgs._Description = exception.b();
						OnError(this, errorArgs);
					}
					obj.a(exception);
				}
			}
		}



		#endregion

		#region Properties

		/// <summary>
		/// A collection of certificates included in the electronic signature.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of certificates included in the electronic signature.")]
		public CertificateList Certificates 
		{
			get {
				try {
					sbx200u cs = this.obj.ae();
					// This returns null rather than an empty list when the inner object has no
					// certificate collection.
					return cs != null ? new CertificateList(cs, true, 0) : null;
				}
				catch (sbx200n e) {
					// This getter wraps failures in the base SecureBlackboxException, while the
					// other properties use the component-specific exception type.
					throw new SecureBlackboxException(e);
				}
			}
		}



		/// <summary>
		/// The certificate that was used to create the signature.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("The certificate that was used to create the signature.")]
		public Certificate SigningCertificate 
		{
			get {
				try {
					sbx200w rtn = this.obj.ad();
					// This is null when no signing certificate is available, for example before a
					// verification has run.
					return rtn != null ? new Certificate(rtn) : null;
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}
		[EditorBrowsable( EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			return false;
		}



		/// <summary>
		/// Use this property to pass the timestamped data to component in the byte array form.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the timestamped data to component in the byte array form.")]
		public byte[] DataBytes 
		{
			get {
				try {
					return obj.y();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					// The array is cloned, so changes the caller makes to its own array after
					// setting the property do not alter the timestamped data. Null is passed
					// through as null.
					obj.b(value != null ? (byte[])value.Clone() : null);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// The name of the file containing the originally timestamped data.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The name of the file containing the originally timestamped data.")]
		public string DataFile 
		{
			get {
				try {
					return this.obj.s();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.d(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Returns the data filename as recorded in the timestamp.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Returns the data filename as recorded in the timestamp.")]
		public string DataFileName 
		{
			get {
				try {
					return this.obj.ab();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// A stream containing the originally timestamped data.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream containing the originally timestamped data.")]
		public System.IO.Stream DataStream 
		{
			get {
				try {
					return this.obj.v();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.b(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Returns the data URI as recorded in the timestamp.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Returns the data URI as recorded in the timestamp.")]
		public string DataURI 
		{
			get {
				try {
					return this.obj.aa();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes 
		{
			get {
				try {
					return obj.x();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					// Cloned for the same reason as DataBytes, so the stored input is detached
					// from the caller's array.
					obj.a(value != null ? (byte[])value.Clone() : null);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Path to the file containing the timestamped message.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Path to the file containing the timestamped message.")]
		public string InputFile 
		{
			get {
				try {
					return this.obj.r();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.c(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// The stream containing the timestamped message.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The stream containing the timestamped message.")]
		public System.IO.Stream InputStream 
		{
			get {
				try {
					return this.obj.u();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.a(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes 
		{
			get {
				try {
					return obj.z();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Path to the file to save the extracted data to.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Path to the file to save the extracted data to.")]
		public string OutputFile 
		{
			get {
				try {
					return this.obj.t();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.e(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// The stream to save the extracted data to.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The stream to save the extracted data to.")]
		public System.IO.Stream OutputStream 
		{
			get {
				try {
					return this.obj.w();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
			set {
				try {
					this.obj.c(value);
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// The signature validation result.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DefaultValue(MessagetimestampverifierSignatureValidationResults.svtValid)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("The signature validation result.")]
		public MessagetimestampverifierSignatureValidationResults SignatureValidationResult 
		{
			get {
				try {
					// The inner integer is cast straight to the enum. A value with no matching
					// member still converts, so callers should not assume it names a defined
					// result.
					return (MessagetimestampverifierSignatureValidationResults)this.obj.ac();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}



		/// <summary>
		/// Contains the certified signing time.
		/// </summary>
		[Category("MessageTimestampVerifier")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Contains the certified signing time.")]
		public string ValidatedSigningTime 
		{
			get {
				try {
					return this.obj.af();
				}
				catch (sbx200n e) {
					throw new SecureBlackboxMessagetimestampverifierException(e);
				}
			}
		}


		#endregion

		#region Methods

	
		public string Config(string configurationString) 
		{
			// This license step runs lazily, at most once per instance, and only when the
			// constructor did not already mark it done. Every public action method repeats it.
			if (!rtk_pass) {
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;
			} 
			// "NodeID" is answered here before the inner object is consulted. It works even when
			// the other configuration keys would fail.
			if (configurationString == "NodeID") {
				return sbx200d.a();
			}
			try {
				return obj.ce(configurationString);
			}
			catch (sbx200n e) {
				throw new SecureBlackboxMessagetimestampverifierException(e);
			}
		}
		
		
		/// <summary>
		/// Verifies an attached message timestamp.
		/// </summary>
		public void Verify() 
		{
			if (!rtk_pass) {
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;
			} 
			try {
				obj.ag();
			}
			catch (sbx200n e) {
				throw new SecureBlackboxMessagetimestampverifierException(e);
			}
		}
		
		public System.Threading.Tasks.Task VerifyAsync()
		{
			if (!rtk_pass) {
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;
			} 
			// Only one async call may be in flight per instance. Both async methods share this
			// name field, so a pending VerifyAsync also blocks VerifyDetachedAsync. The check and
			// the assignment are not atomic.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); 
			asyncMethodName = "VerifyAsync";

			// An sbx200n from verification is caught inside the task, so the returned Task does
			// not fault on it. The error reaches the caller only through VerifyCompleted, and is
			// lost if no handler is attached.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n exception =  null; 
				try {
					obj.ag();
				}
				catch (sbx200n e) {
					exception = e;
				}
				finally {
					// The name is cleared before VerifyCompleted fires, so a handler may start the
					// next async call without tripping the guard above.
					asyncMethodName = "";
					if (VerifyCompleted != null) {
						// On success the args keep their defaults, ErrorCode 0 and Description
						// null. A non-zero code is how a handler detects failure.
						MessagetimestampverifierAsyncCompletedEventArgs e = new MessagetimestampverifierAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.a();
							e._Description = exception.b();
						}
						VerifyCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Verifies a detached message timestamp.
		/// </summary>
		public void VerifyDetached() 
		{
			if (!rtk_pass) {
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;
			} 
			try {
				obj.ah();
			}
			catch (sbx200n e) {
				throw new SecureBlackboxMessagetimestampverifierException(e);
			}
		}
		
		public System.Threading.Tasks.Task VerifyDetachedAsync()
		{
			if (!rtk_pass) {
				sbx200c.a(274, typeof(Messagetimestampverifier), rtk);
				rtk_pass = true;
			} 
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); 
			asyncMethodName = "VerifyDetachedAsync";

			// Mirrors VerifyAsync: failures are reported only through VerifyDetachedCompleted,
			// never through the returned Task.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				sbx200n exception =  null; 
				try {
					obj.ah();
				}
				catch (sbx200n e) {
					exception = e;
				}
				finally {
					// Cleared before the completion event for the same reason as in VerifyAsync.
					asyncMethodName = "";
					if (VerifyDetachedCompleted != null) {
						MessagetimestampverifierAsyncCompletedEventArgs e = new MessagetimestampverifierAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.a();
							e._Description = exception.b();
						}
						VerifyDetachedCompleted(this, e);
					}
				}
			});
		}


		#endregion

		#region Delegates
		
		/// <summary>
		/// The component fires the Error event to notify the hosting application about errors during PKCS#7 handling.
		/// </summary>
		public delegate void OnErrorHandler(object sender, MessagetimestampverifierErrorEventArgs e);
		/// <summary>
		/// Programs can use this event to observe control flow events at run time. Notifications contain internal debugging information.
		/// </summary>
		public delegate void OnNotificationHandler(object sender, MessagetimestampverifierNotificationEventArgs e);
		/// <summary>
		/// This event is fired when an intercepted SBB method executes.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, MessagetimestampverifierSupercoreInterceptEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, MessagetimestampverifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedCompletedHandler(object sender, MessagetimestampverifierAsyncCompletedEventArgs e);
		#endregion
	}
	#endregion

}
	
namespace /*i2N*/nsoftware/*/i2N*/.SecureBlackbox {

	[ComVisible(false)]
	public class /*i2N*/AboutMessagetimestampverifierTypeEditor/*/i2N*/ : sbx200a {} 
}
