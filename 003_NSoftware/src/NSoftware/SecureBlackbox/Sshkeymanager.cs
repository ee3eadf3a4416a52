using System;
using System.IO;
using System.Runtime;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace nsoftware.SecureBlackbox {
	/// <summary><para>The component implements functionality required to manage keys in SSH format.</para></summary>
	public class Sshkeymanager : System.IDisposable , sbx200go, sbx200p
	{
		#pragma warning disable 1591
		public delegate void OnSupercoreInterceptHandler(object sender,SshkeymanagerSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender,SshkeymanagerErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender,SshkeymanagerNotificationEventArgs e);
		public delegate void OnGenerateCompletedHandler(object sender,SshkeymanagerAsyncCompletedEventArgs e);
		#pragma warning restore 1591

		private static readonly object licenseManagerLock = new object ();
		private static object httpCtx = null;

		/// <summary>
		/// Always null here, so GetHttpContext yields null unless httpCtx is set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any failure while getting the context is swallowed and reported as null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// A non-empty value marks a GenerateAsync call in progress. The empty string means idle.
		/// </summary>
		private string asyncMethodName = "";

		private sbx200gp obj;
		private object syncObj;
		private string rtk = null;
		private bool rtk_pass = false;
		private System.ComponentModel.License lob = null;

		public Sshkeymanager() : this((IContainer) null, (string)null)	{ }
		public Sshkeymanager(string rtk) : this((IContainer) null, rtk) { }
		public Sshkeymanager(IContainer container) : this (container, (string) null) { }
		/// <summary>
		/// All other constructors funnel here. A null container just skips registration.
		/// </summary>
		public Sshkeymanager(IContainer container, string rtk)
		{
			// The cast yields null if this type is not an IComponent, and that null is what gets
			// passed to Add.
			if (container != null) container.Add((object)this as IComponent);

			sbx200f.a();
			// If construction of obj fails, obj stays null, so members that use obj will throw
			// NullReferenceException later.
			try
			{
				this.syncObj = new object();
				this.obj = new sbx200gp(this, this.syncObj);
			}
			catch (sbx200n)
			{
				// ignore exceptions at this point, to allow putting the control on a designer surface
			}

			// When this check passes, the rtk argument is ignored and the license call below is
			// skipped.
			if (sbx200r.d() == true)
			{
				rtk_pass = true;
				return;
			}

			// A null rtk leaves rtk_pass false, so the check is deferred to the first call of a
			// public method.
			if (rtk != null)
			{
				this.rtk = rtk;
				sbx200c.a(603, typeof(Sshkeymanager), rtk);
				rtk_pass = true;
				sbx200f.a(rtk);
			}

		}

		private void MyDispose()
		{
			// lob is released before obj. Setting it to null makes a second Dispose skip it.
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			// obj is not set to null, so a second Dispose calls obj.Dispose again.
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The runtime license key.
		/// </summary>
		[Browsable(false)][DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("SSHKeyManager")][DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// A cached non-empty key is returned without any further calls.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					int leaveAt = 0;
					// Failures are swallowed, so the getter never throws and returns "" when no
					// key is obtained.
					rtk = sbx200c.a(603, typeof(Sshkeymanager), ref leaveAt);
				}
				catch (System.Exception) { }

				if (string.IsNullOrEmpty(rtk) == false)
				{
					sbx200f.a(rtk);
				}

				return (rtk != null) ? rtk : "";
			}
			set {
				// "-" clears the stored key. Null or empty values are ignored and leave the
				// current key unchanged.
				if (value == "-")
				{
					rtk = null;
					sbx200f.a("");
				}
				else if (value != null && value.Length > 0)
				{
					this.rtk = value;
					sbx200f.a(rtk);
				}
			}
		}


		/// <summary>
		/// Only managed cleanup happens here. The disposing=false path does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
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


		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event Sshkeymanager.OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// This event is fired when information about errors during SSH key management is available.
		/// </summary>
		[Description("Information about errors during SSH key management.")]
		public event Sshkeymanager.OnErrorHandler OnError;

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event Sshkeymanager.OnNotificationHandler OnNotification;

		/// <summary>
		/// The event is fired when key generation is completed. Only relevant for the asynchronous generation methods (GenerateAsync).
		/// </summary>
		public event Sshkeymanager.OnGenerateCompletedHandler GenerateCompleted;

		/// <summary>
		/// Sets an object to be used to synchronize multi-threaded invokations of this class.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Both accessors go through obj and throw if obj failed to construct.
			get { return obj.ft(); }
			set { obj.h(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId,string id,object sbbObj)
		{
			// Without a subscriber, no args are built and nothing is raised.
			if (OnSupercoreIntercept != null)
			{
				SshkeymanagerSupercoreInterceptEventArgs args = new SshkeymanagerSupercoreInterceptEventArgs();
				args.Charset = obj.ar();
				 args._opId = opId;
				 args._id = id;
				 args._obj = sbbObj;
				// A handler exception is converted to sbx200n, reported through OnError, then
				// passed to obj.a. It does not propagate from here.
				try
				{
					OnSupercoreIntercept(this,args);
				}
				catch (Exception e)
				{
					sbx200n sbbe = new sbx200n(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
					if (OnError != null)
					{
						SshkeymanagerErrorEventArgs errorArgs = new SshkeymanagerErrorEventArgs();
						errorArgs._ErrorCode = sbbe.a();
						errorArgs._Description = sbbe.b();
						// Exceptions thrown by an OnError handler here are not caught.
						OnError(this, errorArgs);
					}
					obj.a(sbbe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode,string description)
		{
			if (OnError != null)
			{
				SshkeymanagerErrorEventArgs args = new SshkeymanagerErrorEventArgs();
				args.Charset = obj.ar();
				 args._ErrorCode = errorCode;
				 args._Description = description;
				// An OnError handler exception is passed only to obj.a, which avoids raising
				// OnError again for its own failure.
				try
				{
					OnError(this,args);
				}
				catch (Exception e)
				{
					sbx200n sbbe = new sbx200n(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.a(sbbe);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID,string eventParam)
		{
			if (OnNotification != null)
			{
				SshkeymanagerNotificationEventArgs args = new SshkeymanagerNotificationEventArgs();
				args.Charset = obj.ar();
				args._EventID = eventID;
				args._EventParam = eventParam;
				// Same handling as SupercoreIntercept: convert the exception, raise OnError, then
				// pass it to obj.a.
				try
				{
					OnNotification(this,args);
				}
				catch (Exception e)
				{
					sbx200n sbbe = new sbx200n(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
					if (OnError != null)
					{
						SshkeymanagerErrorEventArgs errorArgs = new SshkeymanagerErrorEventArgs();
						errorArgs._ErrorCode = sbbe.a();
						errorArgs._Description = sbbe.b();
						OnError(this, errorArgs);
					}
					obj.a(sbbe);
				}
			}
		}

		/// <summary>
		/// A container for the certificate object.
		/// </summary>
		[Description("A container for the certificate object.")]
		[Category("SSHKeyManager")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate Certificate
		{
			get
			{
				try
				{
					sbx200w ret = obj.h();
					// A fresh wrapper is created on every read, so two reads return different
					// Certificate instances.
					return (ret == null)? null : new nsoftware.SecureBlackbox.Certificate(ret);
				}
				catch (sbx200n e)
				{
					throw new SecureBlackboxSshkeymanagerException(e);
				}
			}
			set
			{
				try
				{
					// Null clears the value. Non-null values are passed unwrapped.
					obj.a((value != null) ? value.Unwrap() : null);
				}
				catch (sbx200n e)
				{
					throw new SecureBlackboxSshkeymanagerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate()
		{
			// The check reads through the getter, so it can throw if the underlying call fails.
			return(Certificate != null);
		}

		/// <summary>
		/// The key object that the manager is currently working with.
		/// </summary>
		[Description("The key object that the manager is currently working with.")]
		[Category("SSHKeyManager")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public nsoftware.SecureBlackbox.CryptoKey CryptoKey
		{
			get
			{
				try
				{
					sbx200bf tempValue = obj.j();
					// Wraps a new CryptoKey on every read. Null means no key is set.
					return (tempValue == null)? null : new nsoftware.SecureBlackbox.CryptoKey(tempValue);
				}
				catch (sbx200n __ex__)
				{
					throw new SecureBlackboxSshkeymanagerException(__ex__);
				}
			}
			set
			{
				try
				{
					obj.a((value != null) ? value.Unwrap() : null);
				}
				catch (sbx200n __ex__)
				{
					throw new SecureBlackboxSshkeymanagerException(__ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCryptoKey()
		{
			return(this.CryptoKey != null);
		}

		/// <summary>
		/// The key which is currently being processed.
		/// </summary>
		[Description("The key which is currently being processed.")]
		[Category("SSHKeyManager")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SSHKey Key
		{
			get
			{
				try
				{
					sbx200f0 tempValue = obj.f();
					// Wraps a new SSHKey on every read. Null means no key is set.
					return (tempValue == null)? null : new nsoftware.SecureBlackbox.SSHKey(tempValue);
				}
				catch (sbx200n __ex__)
				{
					throw new SecureBlackboxSshkeymanagerException(__ex__);
				}
			}
			set
			{
				try
				{
					obj.a((value != null) ? value.Unwrap() : null);
				}
				catch (sbx200n __ex__)
				{
					throw new SecureBlackboxSshkeymanagerException(__ex__);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey()
		{
			return(this.Key != null);
		}

		/// <summary>
		/// Configures or queries the control.
		/// </summary>
		public string Config(string configurationString)
		{
			// The licence call runs once per instance. Every public method below repeats this
			// guard before using obj.
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			// "NodeID" is answered directly and never reaches obj.
			if (configurationString == "NodeID") return sbx200d.a();
			try
			{
				// Errors surface as SecureBlackboxSshkeymanagerException.
				string retVal =  obj.ce(configurationString);
				return retVal;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}

		}


		/// <summary>
		/// Exports a key as a byte array.
		/// </summary>
		/// <param name="keyType">The key type in which to export the key.</param>
		/// <param name="password">The private key password.</param>
		/// <returns>The exported key.</returns>
		public byte[] ExportBytes(int keyType,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// keyType and password are passed through unchanged, and the result array is
				// returned as is.
				return obj.a(keyType,password);
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Exports a key as a Certificate .
		/// </summary>
		public void ExportToCert()
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.o();
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Converts a key to a CryptoKey object.
		/// </summary>
		public void ExportToCryptoKey()
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.p();
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Exports a key or a certificate to a file.
		/// </summary>
		public void ExportToFile(int keyType,string path,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.a(keyType,path,password);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Exports a key or a certificate to a stream.
		/// </summary>
		public void ExportToStream(int keyType,Stream stream,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.a(keyType,stream,password);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Generates a key from the provided parameters synchronously.
		/// </summary>
		public void Generate(string keyAlgorithm,string scheme,string schemeParams,int keyBits)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.a(keyAlgorithm,scheme,schemeParams,keyBits);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}

		/// <summary>
		/// Generates a key from the provided parameters asynchronously.
		/// </summary>
		public Task GenerateAsync(string keyAlgorithm,string scheme,string schemeParams,int keyBits)
		{
			// The licence check happens on the calling thread, before the background task starts.
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}

			// Only one GenerateAsync may be pending. The synchronous Generate does not check this
			// flag.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			// The flag is set before the task starts, so a second call fails at once rather than
			// racing.
			asyncMethodName = "GenerateAsync";
			// Exceptions other than sbx200n are not caught. They fault the returned Task, but the
			// finally block still clears the flag and raises the event.
			return System.Threading.Tasks.Task.Factory.StartNew(()=> {
				sbx200n exn = null;
				try
				{
					obj.a(keyAlgorithm,scheme,schemeParams,keyBits);
				}
				catch (sbx200n e)
				{
					exn = e;
				}
				finally
				{
					// The flag is cleared before the event is raised, so a GenerateCompleted
					// handler can start another GenerateAsync.
					asyncMethodName = "";
					if (this.GenerateCompleted != null) {
						SshkeymanagerAsyncCompletedEventArgs args = new SshkeymanagerAsyncCompletedEventArgs();
						// With no error, ErrorCode stays 0 and Description stays null.
						if (exn != null) {
							args._ErrorCode = exn.a();
							args._Description = exn.b();
						}
						// The event is raised on the worker thread. A handler exception faults the
						// Task.
						this.GenerateCompleted(this, args);
					}
				}
			});
		}



		/// <summary>
		/// Returns the value of a named key parameter.
		/// </summary>
		public byte[] GetKeyParam(string name)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// Returns the raw value bytes. GetKeyParamStr returns the same parameter as a
				// string.
				return obj.c(name);
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Returns the value of a named key parameter.
		/// </summary>
		public string GetKeyParamStr(string name)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				return obj.d(name);
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Imports a key from a byte array.
		/// </summary>
		public void ImportBytes(byte[] bytes,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// Replaces the current key with the one read from bytes, using password for
				// encrypted keys.
				obj.a(bytes,password);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Imports a key from a Certificate.
		/// </summary>
		public void ImportFromCert()
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// The source is taken from the Certificate property, so set it before calling.
				obj.r();
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Imports a key from a CryptoKey object.
		/// </summary>
		public void ImportFromCryptoKey()
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// The source is taken from the CryptoKey property, so set it before calling.
				obj.s();
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Imports a key or a certificate from a file.
		/// </summary>
		public void ImportFromFile(string path,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.a(path,password);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Imports a key or a certificate from a stream.
		/// </summary>
		public void ImportFromStream(Stream stream,string password)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.a(stream,password);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Sets the value of a named key parameter.
		/// </summary>
		public void SetKeyParam(string name,byte[] value)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				// SetKeyParamStr below sets the same parameter from a string.
				obj.a(name,value);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}



		/// <summary>
		/// Sets the value of a named key parameter.
		/// </summary>
		public void SetKeyParamStr(string name,string valueStr)
		{
			if (!rtk_pass) {sbx200c.a(603, typeof(Sshkeymanager), rtk); rtk_pass = true;}
			try
			{
				obj.b(name,valueStr);
				return;
			}
			catch (sbx200n e)
			{
				throw new SecureBlackboxSshkeymanagerException(e);
			}
		}

	}



    
    
}
