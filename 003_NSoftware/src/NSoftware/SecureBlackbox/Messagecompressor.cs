/*
 * Exposes compression as a component whose settings and methods forward to one inner object, obj,
 * created in the constructor. Each sbx200n thrown through obj by a property or by Compress or
 * Config is rethrown as SecureBlackboxMessagecompressorException. A caller sets the input, output
 * and CompressionLevel properties, which are stored in obj rather than in this class, and then
 * calls Compress or CompressAsync. Compress, CompressAsync and Config run a one-time check through
 * rtk and rtk_pass unless the constructor has already set rtk_pass. The Fire methods raise the
 * public events and route handler exceptions to OnError and then to obj.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
namespace nsoftware.SecureBlackbox {
public class Messagecompressor : IDisposable
    , sbx200cy, sbx200p
{
    public delegate void OnCompressCompletedHandler(object sender, MessagecompressorAsyncCompletedEventArgs e);
    public delegate void OnErrorHandler(object sender, MessagecompressorErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, MessagecompressorNotificationEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, MessagecompressorSupercoreInterceptEventArgs e);

    /// <summary>
    /// Inner object that holds the compression settings; the data properties, Compress,
    /// CompressAsync and Config all read it or call it.
    /// </summary>
    private sbx200cz obj;
    /// <summary>
    /// Handed to obj at construction; SyncRoot reads and writes through obj, not through this
    /// field.
    /// </summary>
    private object syncObj;

    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    private static object GetHttpContextBase()
    {
        return null;
    }

    /// <summary>
    /// Returns the cached static httpCtx when one is set, otherwise whatever GetHttpContextBase
    /// returns; any exception yields null instead of propagating.
    /// </summary>
    private static object GetHttpContext()
    {
        try
        {
            if (httpCtx != null) {
                return httpCtx;
            }
            return GetHttpContextBase();
        }
        catch {
            // ignored
            return null;
        }
    }

    /// <summary>
    /// The shorter constructors pass null for the missing container or key to the two-argument
    /// constructor.
    /// </summary>
    public Messagecompressor() : this(null, null) {}
    public Messagecompressor(string rtk) : this(null, rtk) {}
    public Messagecompressor(System.ComponentModel.IContainer container) : this(container, null) {}
    /// <summary>
    /// Name of the running async call, or empty when none is running; CompressAsync refuses to
    /// start while this is non-empty, and its worker clears it in a finally block.
    /// </summary>
    string asyncMethodName = "";
    /// <summary>
    /// If a container is given, the component is added to it first. obj then starts with level 6
    /// and empty input and output paths, matching the DefaultValue attributes, and an sbx200n
    /// during that setup is swallowed. If sbx200r.d() is true, or a key is passed and sbx200c.a
    /// returns without throwing, rtk_pass becomes true and later calls skip the check. Otherwise
    /// the check runs on the first call to Compress, CompressAsync or Config.
    /// </summary>
    public Messagecompressor(System.ComponentModel.IContainer container, string rtk)
    {
    
        if (container != null)
            container.Add(this as System.ComponentModel.IComponent);

		sbx200f.a();

		try
		{
			syncObj = new Object();
			obj = new sbx200cz(this, syncObj);
			obj.c(6);
			obj.e("");
			obj.f("");
		}
		catch (sbx200n) {
		}
		if (sbx200r.d())
		{
			rtk_pass = true;
			return;
		}
		if (rtk != null) {
			this.rtk = rtk;
			sbx200c.a(275, typeof(Messagecompressor), rtk);
			rtk_pass = true;
			sbx200f.a(rtk);
			return;
		}
    }

    /// <summary>
    /// Disposes lob and clears it, then disposes obj; called from Dispose(true).
    /// </summary>
    void MyDispose()
    {


        if (lob != null) {
            lob.Dispose();
            lob = null;
        }

		if (obj != null) {
			obj.Dispose();
		}

    }

    /// <summary>
    /// The getter returns the stored key when it is non-empty. Otherwise it asks sbx200c.a for one,
    /// ignores any exception, caches the result in rtk, passes a non-empty result to sbx200f.a, and
    /// returns "" instead of null. The setter treats "-" as a request to clear the key and passes
    /// "" to sbx200f.a; null or empty leaves the key unchanged, and any other value replaces it.
    /// Neither side touches rtk_pass.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Category("MessageCompressor")]
    public string RuntimeLicense
    {
        get {
            if (rtk != null && rtk.Length > 0)
                return rtk;

			try {
				int ld = 0;
				rtk = sbx200c.a(275, typeof(Messagecompressor), ref ld);
			} catch (Exception) {
			}
			
			if (!string.IsNullOrEmpty(rtk))
				sbx200f.a(rtk);
			if (rtk != null)
				return rtk;                        
            return "";
        }
        set {
            if (value == "-") { rtk = null; sbx200f.a(""); return; };
            if (value != null && value.Length > 0) {
                rtk = value;
                sbx200f.a(rtk);
            }
        }
    }

    private string rtk;      // Designtime/runtime license key
    /// <summary>
    /// Once true it stays true, because no member here sets it back to false.
    /// </summary>
    private bool rtk_pass;   // If set, license check is not performed
    private System.ComponentModel.License lob;

    protected virtual void Dispose(bool disposing)
    {           
        if (disposing) {
            MyDispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("Information about errors during PKCS#7 message encryption.")]
    public event OnErrorHandler OnError;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// Raised on the CompressAsync worker thread after both success and failure; read the error
    /// fields of its arguments to tell them apart.
    /// </summary>
    public event OnCompressCompletedHandler CompressCompleted;

    // Gets or sets an object used to synchronize access to this component
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
        // The getter and setter reach obj through different members, and the setter does not touch
        // syncObj, so the value given here is not kept in this class.
        get { return obj.ft(); }
        set { ((sbx200t)obj).h(value); }
    }

    // Re-raise events from SBB object
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) 
    {
        // Arguments are built only when a handler is attached. A handler exception becomes an
        // sbx200n with code -1 and a prefixed message. It is reported to OnError with the
        // wrapper's a() and b() as code and description, then passed to obj rather than rethrown
        // to the caller.
        if (OnSupercoreIntercept != null) {
            MessagecompressorSupercoreInterceptEventArgs args = new MessagecompressorSupercoreInterceptEventArgs();
            args.Charset = obj.ar();
	        args._opId = opId;
	        args._id = id;
	        args._obj = sbbObj;
            try {
                OnSupercoreIntercept(this, args);
            }
            catch (Exception e)
            {
                sbx200n ce = new sbx200n(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
                if (OnError != null) {
                    // These error arguments get no Charset, unlike the ones built in FireError.
                    MessagecompressorErrorEventArgs ea = new MessagecompressorErrorEventArgs();
                    ea._ErrorCode = ce.a();
                    ea._Description = ce.b();
                    OnError(this, ea);
                }
                ((sbx200t)obj).a((Exception)ce);
            }
        }
    }

    // Re-raise events from SBB object
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) 
    {
        // A failing OnError handler is not reported to OnError again, since that would call the
        // same handler a second time; its exception is only wrapped and passed to obj.
        if (OnError != null) {
            MessagecompressorErrorEventArgs args = new MessagecompressorErrorEventArgs();
            args.Charset = obj.ar();
	        args._ErrorCode = errorCode;
	        args._Description = description;
            try {
                OnError(this, args);
            }
            catch (Exception e)
            {
                sbx200n ce = new sbx200n(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
                ((sbx200t)obj).a((Exception)ce);
            }
        }
    }

    // Re-raise events from SBB object
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) 
    {
        // Same handling as FireSupercoreIntercept: handler exceptions go to OnError when one is
        // attached, then to obj.
        if (OnNotification != null) {
            MessagecompressorNotificationEventArgs args = new MessagecompressorNotificationEventArgs();
            args.Charset = obj.ar();
	        args._EventID = eventID;
	        args._EventParam = eventParam;
            try {
                OnNotification(this, args);
            }
            catch (Exception e)
            {
                sbx200n ce = new sbx200n(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
                if (OnError != null) {
                    MessagecompressorErrorEventArgs ea = new MessagecompressorErrorEventArgs();
                    ea._ErrorCode = ce.a();
                    ea._Description = ce.b();
                    OnError(this, ea);
                }
                ((sbx200t)obj).a((Exception)ce);
            }
        }
    }

    /// <summary>
    /// No range check happens here; the value goes straight to obj, and only an sbx200n from obj
    /// becomes the component's own exception type.
    /// </summary>
    [Category("MessageCompressor")]
    [Description("Compression level to apply (1-9).")]
    [Browsable(true)]
    [DefaultValue(6)]
    public int CompressionLevel
    {
        get {
            try { return obj.w(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            try { obj.c(value);  }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Category("MessageCompressor")]
    [Description("Use this property to pass the input to component in the byte array form.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public byte[] InputBytes
    {
        get {
            try { return obj.u(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            // The array is cloned on the way in, so later edits to the caller's array do not
            // change the input; null passes through as null. The getter returns obj's array
            // without copying it.
            try { obj.a((value != null) ? (byte[])value.Clone() : null); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Description("Path to the source (uncompressed) file.")]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("MessageCompressor")]
    public string InputFile
    {
        get {
            try { return obj.p(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            try { obj.e(value);  }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Category("MessageCompressor")]
    [Description("A stream containing the source data.")]
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream InputStream
    {
        get {
            try { return obj.s(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            try { obj.a(value);  }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Category("MessageCompressor")]
    [Description("Use this property to read the output the component object has produced.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public byte[] OutputBytes
    {
        get {
            try { return obj.v(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Description("Path to the destination (compressed) file.")]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("MessageCompressor")]
    public string OutputFile
    {
        get {
            try { return obj.r(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            try { obj.f(value);  }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    [Category("MessageCompressor")]
    [Description("A stream to save the compressed data.")]
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Stream OutputStream
    {
        get {
            try { return obj.t(); }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
        set {
            try { obj.b(value);  }
            catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
        }
    }

    public void Compress()           
    {
        // The first call without rtk_pass runs sbx200c.a with the stored key; its exceptions are
        // not wrapped, unlike those from obj.x().
        if (!rtk_pass) 
        { 
            sbx200c.a(275, typeof(Messagecompressor), rtk); 
            rtk_pass = true; 
        }
        try { obj.x();   }
        catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
    }

    /// <summary>
    /// The check and the overlap guard run on the caller's thread, so their exceptions are thrown
    /// synchronously. The worker catches an sbx200n, so in that case the task ends normally and the
    /// failure appears only in CompressCompleted; other exceptions fault the task. For example,
    /// success yields arguments with ErrorCode 0 and Description null, while an sbx200n yields its
    /// a() and b() values.
    /// </summary>
    public System.Threading.Tasks.Task CompressAsync()           
    {
        if (!rtk_pass) 
        { 
            sbx200c.a(275, typeof(Messagecompressor), rtk); 
            rtk_pass = true; 
        }

        if (!String.IsNullOrEmpty(asyncMethodName))
                throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");

        asyncMethodName = "CompressAsync";
        return System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
            sbx200n error = null;
            try {
                 obj.x();
                  
                 return;
            }
            catch(sbx200n e) { error = e; return;}
            finally
            {
                // Cleared before the event is raised, so a CompressCompleted handler can start
                // another CompressAsync.
                asyncMethodName = "";
                if (CompressCompleted != null) {
                    MessagecompressorAsyncCompletedEventArgs args = new MessagecompressorAsyncCompletedEventArgs();
                    if (error != null) {
                        args._ErrorCode = error.a();
                        args._Description = error.b();
                    }
                    CompressCompleted(this, args);
                }
            }
        });
    }

    /// <summary>
    /// After the one-time check, "NodeID" is answered by sbx200d.a() without consulting obj; any
    /// other string goes to obj.ce.
    /// </summary>
    public string Config(string configurationString)
    {
        if (!rtk_pass) { sbx200c.a(275, typeof(Messagecompressor), rtk); rtk_pass = true; }
        if (configurationString == "NodeID") return sbx200d.a();
        try { return obj.ce(configurationString); }
        catch(sbx200n e) { throw new SecureBlackboxMessagecompressorException(e); }
    }

}
}
