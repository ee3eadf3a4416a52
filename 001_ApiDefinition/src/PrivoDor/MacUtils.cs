/*
 * Wraps the native Objective-C class registered as "MacUtils", letting managed code import PKCS#12
 * data with a password and read DNS server strings. Every call sends straight to Handle when the
 * object's runtime type lives in the same assembly as Messaging, and otherwise goes through
 * SuperHandle with objc_msgSendSuper. The constructors only set that choice, except the
 * parameterless one, which also sends init and adopts the handle it returns.
 */
using System;
using System.ComponentModel;
using Foundation;
using Security;
using CoreFoundation;
using ObjCRuntime;

using ApiDefinition;

namespace PrivoDor
{
  [Register("MacUtils", true)]
  public class MacUtils : NSObject
  {
    static readonly IntPtr class_ptr = Class.GetHandle("MacUtils");

    public override IntPtr ClassHandle { get { return class_ptr; } }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Export("init")]
    public MacUtils()
      : base(NSObjectFlag.Empty)
    {
      // True only for a type declared in the Messaging assembly; a subclass from any other
      // assembly gets false and uses the super path.
      IsDirectBinding = GetType().Assembly == Messaging.this_assembly;

      if (IsDirectBinding)
      {
	InitializeHandle(Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
	return;
      }
      InitializeHandle(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected MacUtils(NSObjectFlag t)
      : base(t)
    {
      IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected internal MacUtils(IntPtr handle)
      : base(handle)
    {
      IsDirectBinding = GetType().Assembly == Messaging.this_assembly;
    }

    /// <summary>
    /// Selector handle looked up once per type and reused on every call.
    /// </summary>
    static readonly IntPtr selImportPKCS12_Password_IsExportable_Handle = Selector.GetHandle("ImportPKCS12:password:isExportable:");
    [Export("ImportPKCS12:password:isExportable:")]
    public virtual int ImportPKCS12(NSData data, string password, bool isExportable)
    {
      if (data == null)
	throw new ArgumentNullException("data");
      var atmp0 = data.Handle;
      if (password == null)
	throw new ArgumentNullException("password");
      // The native CFString made here is released after the send, on either branch.
      var atmp1 = CFString.CreateNative(password);
      int ret;
      if (IsDirectBinding)
      {
	ret = Messaging.int_objc_msgSend_IntPtr_IntPtr_bool(this.Handle, selImportPKCS12_Password_IsExportable_Handle, atmp0, atmp1, isExportable);
      }
      else
      {
	ret = Messaging.int_objc_msgSendSuper_IntPtr_IntPtr_bool(this.SuperHandle, selImportPKCS12_Password_IsExportable_Handle, atmp0, atmp1, isExportable);
      }
      CFString.ReleaseNative(atmp1);
      return ret;
    }

    static readonly IntPtr selGetDNSServersHandle = Selector.GetHandle("getDNSServers");
    public virtual string[] DNSServers
    {
      [Export("getDNSServers")]
      get
      {
	if (IsDirectBinding)
	{
	  // Converts the returned CFArray handle into a managed string array.
	  return CFArray.StringArrayFromHandle(Messaging.IntPtr_objc_msgSend(this.Handle, selGetDNSServersHandle));
	}
	else
	{
	  return CFArray.StringArrayFromHandle(Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selGetDNSServersHandle));
	}
      }
    }
  }
}
