using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Public wrapper over MessageencryptorImpl: every property and method forwards to obj and rethrows
/// SbbInternalException as SecureBlackboxMessageencryptorException, so callers only ever see the
/// public exception type.
/// </summary>
public class Messageencryptor : IDisposable, IMessageencryptor, ISbbComponent
{
#pragma warning disable 0612, 0809

#region Private/internal fields
private MessageencryptorImpl obj;
private object syncObj;

private static readonly object licenseManagerLock = new object();
private static object GetHttpContextBase()
{
  return null;
}

private static object GetHttpContext()
{
  try
  {
    // An explicitly assigned httpCtx takes precedence; any exception while resolving the context
    // yields null instead of failing the caller.
    return httpCtx != null ? httpCtx : GetHttpContextBase();
  }
  catch (Exception)
  {
    return null;
  }
}

private string rtk;
private bool rtk_pass;
/// <summary>
/// Stays null unless assigned elsewhere, in which case GetHttpContext falls through to
/// GetHttpContextBase, which returns null.
/// </summary>
private static object httpCtx = null;

private System.ComponentModel.License lob;
#endregion

#region Construction and destruction



public Messageencryptor() : this((System.ComponentModel.IContainer) null, (string) null) {
}

public Messageencryptor(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
}

public Messageencryptor(System.ComponentModel.IContainer container) : this(container, (string) null) {
}

/// <summary>
/// Empty string means no background encryption is running; EncryptAsync sets it and refuses to
/// start while it is non-empty.
/// </summary>
private string asyncMethodName = "";

public Messageencryptor(System.ComponentModel.IContainer container, string rtk)
{
    // Required by designers
    if (container != null)
    {
        container.Add(this as System.ComponentModel.IComponent);
    }

  // The licence store is initialised before the implementation object is built and before any key
  // is stored in it below.
  RuntimeLicenseStore.Initialize();

  try
  {
      // The same lock object is handed to the implementation so that both sides synchronise on one
      // instance.
      syncObj = new Object();

    obj = new MessageencryptorImpl(this, syncObj);
    // Defaults set here match the DefaultValue attributes on the properties (0, "AES128", ""), so
    // the designer treats untouched properties as unchanged.
    obj.SetBitsInKey(0);
    obj.SetEncryptionAlgorithm("AES128");
    obj.SetInputFile("");
    obj.SetOutputFile("");

  }
  catch (SbbInternalException)
  {}


  // A pre-licensed environment skips key validation entirely and marks the check as passed.
  if (LicenseEnvironment.IsPreLicensed())
  {
    rtk_pass = true;
    return;
  }

  // With no key given, rtk_pass stays false and validation is deferred to the first Config,
  // Encrypt or EncryptAsync call.
  if (rtk != null)
  {
    this.rtk = rtk;
    // Validation runs before rtk_pass is set, so a failing check leaves the instance unlicensed
    // and the key is not stored.
    LicenseValidator.Check(279, typeof(Messageencryptor), rtk);
    rtk_pass = true;

    RuntimeLicenseStore.SetKey(rtk);
    return;
  }
}

/// <summary>
/// Releases the licence object first, then the implementation; lob is nulled so a repeated Dispose
/// does not dispose it twice.
/// </summary>
private void MyDispose()
{
    if (lob != null)
    {
        lob.Dispose();
        lob = null;
    }

    if (obj != null)
      obj.Dispose();
}

[Browsable(false)]
[Description("Runtime license key (derived automatically from the development license).")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[DefaultValue("")]
[Category("MessageEncryptor")]
public string RuntimeLicense
{
    get
    {
      // An explicitly set key wins; otherwise a runtime key is derived from the development
      // licence, and a failure there is swallowed so the getter returns "" instead of throwing.
      if (rtk != null && rtk.Length > 0)
        return rtk;
      if (rtk == null || rtk.Length == 0)
      {
        try {
          int rx = 0;
          rtk = LicenseValidator.GetRuntimeKey(279, typeof(Messageencryptor), ref rx);
          } catch (Exception) {}
      }

      if (!string.IsNullOrEmpty(rtk))
      {
        RuntimeLicenseStore.SetKey(rtk);
      }

      if (rtk != null)
        return rtk;
      return "";
    }
    set
    {
      // "-" is a reset sentinel: it clears the key both locally and in the shared store. Null or
      // empty values are ignored, leaving the current key in place.
      if (value == "-")
      {
        rtk = null;

        RuntimeLicenseStore.SetKey("");

        return;
      }

      if (value != null && value.Length > 0)
      {
        rtk = value;
        RuntimeLicenseStore.SetKey(rtk);
      }
    }
}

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

/// <include file='DocsSbb.xml' path='docs/descriptions/FireOnSupercoreIntercept/*'/>
public delegate void OnSupercoreInterceptHandler(object sender, MessageencryptorSupercoreInterceptEventArgs e);
/// <summary>
/// Allows to work with underlying SBB component.
/// </summary>
[Description("Allows to work with underlying SBB component.")]
public event OnSupercoreInterceptHandler OnSupercoreIntercept;


/// <include file='DocsSbb.xml' path='docs/descriptions/FireOnError/*'/>
public delegate void OnErrorHandler(object sender, MessageencryptorErrorEventArgs e);
/// <summary>
/// Information about errors during PKCS#7 message encryption.
/// </summary>
[Description("Information about errors during PKCS#7 message encryption.")]
public event OnErrorHandler OnError;

/// <include file='DocsSbb.xml' path='docs/descriptions/FireOnNotification/*'/>
public delegate void OnNotificationHandler(object sender, MessageencryptorNotificationEventArgs e);
/// <summary>
/// This event notifies the application about an underlying control flow event.
/// </summary>
[Description("This event notifies the application about an underlying control flow event.")]
public event OnNotificationHandler OnNotification;
public delegate void OnEncryptCompletedHandler(object sender, MessageencryptorAsyncCompletedEventArgs e);
public event OnEncryptCompletedHandler EncryptCompleted;
  /// <summary>
  /// Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Gets or sets an object that can be used to synchronize access to this component. Setting this property
  /// to any object enables the synchronization mode. Setting it to null (Nothing in
  /// Visual Basic) disables it back.
  /// </para>
  /// <para>
  /// In the synchronization mode, all method invocations, property access requests,
  /// and event firings happen only in the thread that set this property. Enabling this
  /// mode is required in GUI applications that deliver events on threads other than
  /// the main UI thread.
  /// </para>
  /// </remarks>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot
  {
    get
    {
      return obj.GetSyncRoot();
    }
    set
    {
      ((ComponentCore) obj).SetSyncRoot(value);
    }
  }
#endregion

#region Event handlers

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj)
  {
    // Event args are built only when someone subscribes, so unsubscribed events cost nothing.
    if (OnSupercoreIntercept != null)
    {
      MessageencryptorSupercoreInterceptEventArgs interceptEventArgs = new MessageencryptorSupercoreInterceptEventArgs();
      interceptEventArgs.Charset = obj.GetCharset();
      interceptEventArgs._opId = opId;
      interceptEventArgs._id = id;
      interceptEventArgs._obj = sbbObj;
      try
      {
        OnSupercoreIntercept((object) this, interceptEventArgs);
      }
      catch (Exception ex)
      {
        SbbInternalException e = new SbbInternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null)
        {
          MessageencryptorErrorEventArgs errorEventArgs = new MessageencryptorErrorEventArgs();
          errorEventArgs._ErrorCode = e.GetCode();
          errorEventArgs._Description = e.GetDescription();
          OnError((object) this, errorEventArgs);
        }
        ((ComponentCore) obj).ReportException(e);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    if (OnError != null)
    {
      MessageencryptorErrorEventArgs e = new MessageencryptorErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try
      {
        OnError((object) this, e);
      }
      catch (Exception ex)
      {
        SbbInternalException error = new SbbInternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        ((ComponentCore) obj).ReportException(error);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam)
  {
    if (OnNotification != null)
    {
      MessageencryptorNotificationEventArgs e = new MessageencryptorNotificationEventArgs();
      e.Charset = obj.GetCharset();
      e._EventID = eventID;
      e._EventParam = eventParam;
      try
      {
        OnNotification((object) this, e);
      }
      catch (Exception ex)
      {
        SbbInternalException error = new SbbInternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null)
        {
          MessageencryptorErrorEventArgs errorEventArgs = new MessageencryptorErrorEventArgs();
          errorEventArgs._ErrorCode = error.GetCode();
          errorEventArgs._Description = error.GetDescription();
          // An exception thrown by this OnError call is not caught here and propagates out of
          // FireNotification.
          OnError((object) this, errorEventArgs);
        }
        ((ComponentCore) obj).ReportException(error);
      }
    }
  }

#endregion

#region Properties

/// <summary>
///  The certificate to use for encryption.
/// </summary>
/// <remarks>
///  Selects a certificate to use for message encryption.
/// </remarks>
[Category("MessageEncryptor")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("The certificate to use for encryption.")]
public Certificate EncryptionCertificate
{
  get
  {
    try
    {
      CertificateHandle data = obj.GetEncryptionCertificate();
      return data != null ? new Certificate(data) : null;
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      // The wrapper is unwrapped to its handle; null clears the certificate.
      obj.SetEncryptionCertificate(value != null ? value.Unwrap() : null);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeEncryptionCertificate()
{
  return EncryptionCertificate != null;
}

/// <summary>
///  The length of the encryption key.
/// </summary>
/// <remarks>
///  Allows to specify the length, in bits, of the symmetric encryption key used for message encryption.
/// </remarks>
[Category("MessageEncryptor")]
[Browsable(true)]
[DefaultValue(0)]
[Description("The length of the encryption key.")]
public int BitsInKey
{
  get
  {
    try
    {
      return obj.GetBitsInKey();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetBitsInKey(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  The symmetric key algorithm to use for encryption.
/// </summary>
/// <remarks>
///  Specifies the symmetric key algorithm to use for encryption; a value of "AES128" will be used by default. The
///  algorithm should be supported by the underlying cryptographic provider. Read the cryptographic provider's
///  capabilities first to see what algorithms are available.
/// </remarks>
[Category("MessageEncryptor")]
[Browsable(true)]
[DefaultValue("AES128")]
[Description("The symmetric key algorithm to use for encryption.")]
public string EncryptionAlgorithm
{
  get
  {
    try
    {
      return obj.GetEncryptionAlgorithm();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetEncryptionAlgorithm(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  Use this property to pass the input to component in the byte array form.
/// </summary>
/// <remarks>
///  Use this property to pass the component the data to be processed in the byte array form. The component will
///  process this data in a way defined by its settings. If you want to process a file or memory stream, use
///  the InputFile or InputStream properties. Setting both InputBytes/InputFile/InputStream properties will
///  cause the component to overwrite the data being passed to it with the last change.
///  Default:  (byte array or stream containing the data).
/// </remarks>
[Category("MessageEncryptor")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("Use this property to pass the input to component in the byte array form.")]
public byte[] InputBytes
{
  get
  {
    try
    {
      return obj.GetInputBytes();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      // The array is cloned, so later changes to the caller's array do not alter the data to be
      // encrypted.
      obj.SetInputBytes(value != null ? (byte[]) value.Clone() : (byte[]) null);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  A path to the source file.
/// </summary>
/// <remarks>
///  If the InputFile property is set, the component will load the respective file from the local system instead of using
///  the InputBytes or InputStream data. Setting both InputFile/InputBytes/InputStream properties will
///  cause the component to overwrite the data being passed to it with the last change.
///  Default:  "" (empty string).
/// </remarks>
[Category("MessageEncryptor")]
[Browsable(true)]
[DefaultValue("")]
[Description("A path to the source file.")]
public string InputFile
{
  get
  {
    try
    {
      return obj.GetInputFile();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetInputFile(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  A stream containing the data to be encrypted.
/// </summary>
/// <remarks>
///  An instance of the input stream.  The component will read the data to be processed from this stream. If you want to
///  process an array of bytes or file, you can use the InputBytes and InputFile properties respectively. Setting
///  the InputBytes/InputFile/InputStream properties will cause the component to overwrite
///  the data being passed to it with the last change.
///  Default:  null (no input stream is assigned to the component).
/// </remarks>
[Category("MessageEncryptor")]
[DefaultValue(null)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("A stream containing the data to be encrypted.")]
public Stream InputStream
{
  get
  {
    try
    {
      return obj.GetInputStream();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetInputStream(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  The symmetric key to use for encryption.
/// </summary>
/// <remarks>
///  Specifies the symmetric key used for message encryption. Leave blank to let the component generate the key
///  automatically. Length and other characteristics of the key are determined by the encryption algorithm or
///  cryptographic service provider in use.
/// </remarks>
[Category("MessageEncryptor")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("The symmetric key to use for encryption.")]
public byte[] Key
{
  get
  {
    try
    {
      return obj.GetKey();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      // The key is cloned for the same reason; null leaves key generation to the component.
      obj.SetKey(value != null ? (byte[]) value.Clone() : (byte[]) null);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  Use this property to read the output the component object has produced.
/// </summary>
/// <remarks>
///  This property returns the component's output data in the byte array.
///  Default:  (byte array or stream containing the data).
/// </remarks>
[Category("MessageEncryptor")]
[ReadOnly(true)]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Description("Use this property to read the output the component object has produced.")]
public byte[] OutputBytes
{
  get
  {
    try
    {
      return obj.GetOutputBytes();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  A path to the output file.
/// </summary>
/// <remarks>
///  If the OutputFile property is set, the component will save the output data to the named file instead of storing
///  it in the OutputBytes or OutputStream. Setting both OutputFile/OutputBytes/OutputStream properties
///  will cause the component to overwrite the last output with the new data being passed by the component.
///  Default:  "" (empty string).
/// </remarks>
[Category("MessageEncryptor")]
[DefaultValue("")]
[Browsable(true)]
[Description("A path to the output file.")]
public string OutputFile
{
  get
  {
    try
    {
      return obj.GetOutputFile();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetOutputFile(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}

/// <summary>
///  A stream where the encrypted data should be written.
/// </summary>
/// <remarks>
///  An instance of the output stream. The component will write the result of the last operation in this stream. If you want
///  to receive data in array of bytes or write it to a file, you can use the OutputBytes or OutputFile properties respectively.
///  Setting the OutputBytes/OutputFile/OutputStream properties will cause the component to overwrite
///  the last output with the new data being passed by the component.
///  Default:  null (no output stream is assigned to the component).
/// </remarks>
[Category("MessageEncryptor")]
[DefaultValue(null)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("A stream where the encrypted data should be written.")]
public Stream OutputStream
{
  get
  {
    try
    {
      return obj.GetOutputStream();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
  set
  {
    try
    {
      obj.SetOutputStream(value);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }
}
#endregion

#region Public methods


  public string Config(string configurationString)
  {
    if (!rtk_pass)
    {
      LicenseValidator.Check(279, typeof(Messageencryptor), rtk);
      rtk_pass = true;
    }

    // "NodeID" is answered locally and never reaches the implementation, but only after the
    // licence check above.
    if (configurationString == "NodeID")
      return NodeIdentity.GetNodeId();
    try
    {
      return obj.Config(configurationString);
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }





  public void Encrypt()
  {
    if (!rtk_pass)
    {
      LicenseValidator.Check(279, typeof(Messageencryptor), rtk);
      rtk_pass = true;
    }

    try
    {
      obj.Encrypt();
    }
    catch (SbbInternalException ex)
    {
      throw new SecureBlackboxMessageencryptorException(ex);
    }
  }


  /// <summary>
  /// Only one background encryption per instance: a second call before completion throws
  /// InvalidOperationException. The check and assignment are not atomic across threads.
  /// </summary>
  public System.Threading.Tasks.Task EncryptAsync()
  {
    if (!rtk_pass)
    {
      LicenseValidator.Check(279, typeof(Messageencryptor), rtk);
      rtk_pass = true;
    }
    if (!string.IsNullOrEmpty(asyncMethodName))
      throw new System.InvalidOperationException("The previous call to '" + (asyncMethodName) + "' has not yet completed.");
    asyncMethodName = "EncryptAsync";
    return System.Threading.Tasks.Task.Factory.StartNew(() =>
    {
         // Only SbbInternalException is captured; any other exception faults the returned Task
         // while EncryptCompleted still fires with ErrorCode 0.
         SbbInternalException exception = null;
      try
        {
          {
            obj.Encrypt();
            }
            return;
          }
        
        catch (SbbInternalException ex)
        {
          {
              exception = ex;
                return;
            }
          }
      finally
          {
            // The busy marker is cleared before EncryptCompleted is raised, so a handler may start
            // another EncryptAsync. The event fires on the worker thread.
            asyncMethodName = "";
                if (EncryptCompleted != null)
          {
                MessageencryptorAsyncCompletedEventArgs completedEventArgs = new MessageencryptorAsyncCompletedEventArgs();
                // On success the error fields keep their defaults: code 0 and null description.
                if (exception != null)
              {
                  completedEventArgs._ErrorCode = exception.GetCode();
                    completedEventArgs._Description = exception.GetDescription();
                }
                EncryptCompleted((object) this, completedEventArgs);
            }
        }
    });
  }



#endregion

#pragma warning restore 0612, 0809
}
}
