using System;
using System.IO;
#if !MONODROID && !XAMARINIOS
using System.ComponentModel;
#endif
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  using CoreImpl = sbx200c1;
  using CoreError = sbx200n;
  using LicenseCheck = sbx200c;
  using RuntimeSetup = sbx200f;
  using DesignTime = sbx200r;
  using NodeIdProvider = sbx200d;
  using ErrorRelay = sbx200t;
  using CoreOwner = sbx200c0;
  using CoreHost = sbx200p;
/// <summary>
///   The MessageDecompressor class decompresses Cryptographic Message Syntax (CMS) compressed data (.p7z and .p7c files).
/// </summary>
/// <remarks>
///   <para>
/// The component is capable of decompressing the Cryptographic Message Syntax (CMS) compressed data as defined in RFC 3274,
/// which includes a wide range of file formats including .p7z files. It can be
/// invoked to decompress only in memory, without accessing the file system at all.
///   </para>
///   <para>
/// The component advances <b>OnNotification</b> events as it works; applications can override the behavior or merely track
/// the decompression progress using this event. MessageDecompressor
/// supports several means of input and output: from stream and from file, and to stream and to file. <b>InputBytes</b>
/// and <b>OutputBytes</b> can be used for in-memory processing.
/// </para>
/// </remarks>
public class Messagedecompressor : IDisposable, CoreOwner, CoreHost {
  private CoreImpl obj;
  private Object syncObj;
  private string rtk;
  private bool rtk_pass;

  private static Object GetHttpContextBase(){
    return null;
  }
  private static Object GetHttpContext() {
    try {
      return httpCtx != null ? httpCtx : GetHttpContextBase();
    } catch {
      return null;
    }
  }
  private static readonly object licenseManagerLock = new object();
  private static Object httpCtx = null;

  public Messagedecompressor() : this(null, null) {
  }

  public Messagedecompressor(string rtk) : this(null, rtk) {
  }

  public Messagedecompressor(System.ComponentModel.IContainer container) : this(container, null) {
  }

  private string asyncMethodName = "";

  public Messagedecompressor(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) {
      container.Add(this as System.ComponentModel.IComponent);
    }
    RuntimeSetup.a();
    try {
      syncObj = new Object();
      obj = new CoreImpl(this, syncObj);
      obj.c("");
      obj.d("");
    } catch (CoreError) {
    }
    if (DesignTime.d()) {
      rtk_pass = true;
      return;
    }
    if (rtk != null) {
      this.rtk = rtk;
      LicenseCheck.a((int)(276), typeof(Messagedecompressor), rtk);
      rtk_pass = true;
      RuntimeSetup.a(rtk);
      return;
    }
    return;
  }

  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) {
      obj.Dispose();
    }
    return;
  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
#endif
  public string RuntimeLicense
  {
    get
    {
      if (((rtk != null) && (rtk.Length > 0))) {
        return rtk;
      }
      try {
        int flags = 0;
        rtk = LicenseCheck.a((int)(276), typeof(Messagedecompressor), ref flags);
      }
      catch (System.Exception) {
      }
      if (!string.IsNullOrEmpty(rtk)) {
        RuntimeSetup.a(rtk);
      }
      if (rtk != null) {
        return rtk;
      }
      return "";
    }

    set
    {
      if (value == "-") {
        rtk = null;
        RuntimeSetup.a("");
      } else {
         if (((value != null) && (value.Length > 0))) {
           rtk = value;
           RuntimeSetup.a(rtk);
         }
      }
    }
  }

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
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Allows to work with the underlying component.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
#endif
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  public delegate void OnSupercoreInterceptHandler(object sender, MessagedecompressorSupercoreInterceptEventArgs e);

  /// <summary>
  /// Reports errors that occur while the component works.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.Description("Information about errors during PKCS#7 message encryption.")]
#endif
  public event OnErrorHandler OnError;

  public delegate void OnErrorHandler(object sender, MessagedecompressorErrorEventArgs e);

  /// <summary>
  /// Notifies the application about an underlying control flow event.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
#endif
  public event OnNotificationHandler OnNotification;

  public delegate void OnNotificationHandler(object sender, MessagedecompressorNotificationEventArgs e);

  public event OnDecompressCompletedHandler DecompressCompleted;

  public delegate void OnDecompressCompletedHandler(object sender, MessagedecompressorAsyncCompletedEventArgs e);

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
#endif
  public Object SyncRoot {
    get {
      return obj.ft();
    }
    set {
      obj.h(value);
    }
  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
  public void FireSupercoreIntercept(Int32 opId, string id, object sbbObj) {
    if ((OnSupercoreIntercept != null)) {
      MessagedecompressorSupercoreInterceptEventArgs e = new MessagedecompressorSupercoreInterceptEventArgs();
      e.Charset = obj.ar();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;

      try {
        OnSupercoreIntercept(this, e);
      } catch (System.Exception ex) {
        CoreError sbException = new CoreError(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if ((OnError != null)) {
          MessagedecompressorErrorEventArgs ev = new MessagedecompressorErrorEventArgs();
          ev._ErrorCode = sbException.a();
          ev._Description = sbException.b();
          OnError(this, ev);
        }
        ((ErrorRelay) obj).a(sbException);
      }
    }
  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
  public void FireError(Int32 errorCode, string description) {
    if ((OnError != null)) {
      MessagedecompressorErrorEventArgs e = new MessagedecompressorErrorEventArgs();
      e.Charset = obj.ar();
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        OnError(this, e);
      } catch (System.Exception ex) {
        CoreError sbException = new CoreError(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        ((ErrorRelay) obj).a(sbException);
      }
    }
  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
  public void FireNotification(string eventID, string eventParam) {
    if ((OnNotification != null)) {
      MessagedecompressorNotificationEventArgs e = new MessagedecompressorNotificationEventArgs();
      e.Charset = obj.ar();
      e._EventID = eventID;
      e._EventParam = eventParam;

      try {
        OnNotification(this, e);
      } catch (System.Exception ex) {
        CoreError sbException = new CoreError(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if ((OnError != null)) {
          MessagedecompressorErrorEventArgs ev = new MessagedecompressorErrorEventArgs();
          ev._ErrorCode = sbException.a();
          ev._Description = sbException.b();
          OnError(this, ev);
        }
        ((ErrorRelay) obj).a(sbException);
      }
    }
  }

  /// <summary>
  /// Passes the compressed input to the component as a byte array.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Use this property to pass the input to component in the byte array form.")]
  [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
#endif
  public byte[] InputBytes
  {
    get {
      try {
        return obj.p();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

    set {
      try {
        obj.a(value != null ? (byte[])value.Clone() : null);
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("Path to the file containing the compressed data.")]
#endif
  public string InputFile
  {
    get {
      try {
        return obj.k();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

    set {
      try {
        obj.c(value);
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

  /// <summary>
  /// Specifies the stream to read the compressed data from.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.DefaultValue(null)]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("A stream to read compressed data from.")]
  [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
#endif
  public Stream InputStream
  {
    get {
      try {
        return obj.n();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

    set {
      try {
        obj.a(value);
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.ReadOnly(true)]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
  [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
#endif
  public byte[] OutputBytes
  {
    get {
      try {
        return obj.r();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Description("Path to a file to write the decompressed data to.")]
#endif
  public string OutputFile
  {
    get {
      try {
        return obj.m();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

    set {
      try {
        obj.d(value);
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

  /// <summary>
  /// Specifies the stream to write the decompressed data to.
  /// </summary>
#if !MONODROID && !XAMARINIOS && !WINDOWS_UWP
  [System.ComponentModel.DefaultValue(null)]
  [System.ComponentModel.Category("MessageDecompressor")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("The stream to write the decompressed data to.")]
  [System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
#endif
  public Stream OutputStream
  {
    get {
      try {
        return obj.o();
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

    set {
      try {
        obj.b(value);
      } catch (CoreError se) {
        throw new SecureBlackboxMessagedecompressorException(se);
      }
    }

  }

  public string Config(string configurationString) {
    if ((!rtk_pass)) {
      LicenseCheck.a((int)(276), typeof(Messagedecompressor), rtk);
      rtk_pass = true;
    }
    if ((configurationString == "NodeID"))
      return NodeIdProvider.a();
    try {
      return obj.ce(configurationString);
    } catch (CoreError se) {
      throw new SecureBlackboxMessagedecompressorException(se);
    }
  }

  /// <summary>
  /// Decompresses the specified CMS compressed-data message.
  /// </summary>
  public void Decompress()
  {
    if ((!rtk_pass)) {
      LicenseCheck.a((int)(276), typeof(Messagedecompressor), rtk);
      rtk_pass = true;
    }
    try {
      obj.s();
    } catch (CoreError se) {
      throw new SecureBlackboxMessagedecompressorException(se);
    }
  }

  public Task DecompressAsync()
  {
    if ((!rtk_pass)) {
      LicenseCheck.a((int)(276), typeof(Messagedecompressor), rtk);
      rtk_pass = true;
    }
    if ((!string.IsNullOrEmpty(asyncMethodName))) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "DecompressAsync";

    return Task.Factory.StartNew(() => {
      CoreError exn = null;
      try {
        obj.s();
        return;
      } catch (CoreError ex) {
        exn = ex;
        throw new SecureBlackboxMessagedecompressorException(ex);
      } finally {
        asyncMethodName = "";
        if ((DecompressCompleted != null)) {
          MessagedecompressorAsyncCompletedEventArgs args = new MessagedecompressorAsyncCompletedEventArgs();
          if ((exn != null)) {
            args._ErrorCode = exn.a();
            args._Description = exn.b();
          }
          DecompressCompleted(this, args);
        }
      }
    });
  }

}
}
