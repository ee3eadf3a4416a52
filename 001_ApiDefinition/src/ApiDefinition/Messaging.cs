/*
 * Declares P/Invoke entry points into the Objective-C runtime for sending a message to an object
 * or to its superclass implementation. One pair returns a pointer. The other pair passes two
 * pointers and a bool and returns an int. It also records its own assembly so bindings can compare
 * types against it.
 */
using System;
using System.Runtime.InteropServices;
using ObjCRuntime;
using Foundation;

namespace ApiDefinition
{
  static class Messaging
  {
    [DllImport ("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
    public extern static IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);

    [DllImport ("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
    public extern static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);

    /// <summary>
    /// MarshalAs I1 passes the bool as a single byte rather than the default four-byte BOOL
    /// marshalling.
    /// </summary>
    [DllImport ("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSend")]
    public extern static int int_objc_msgSend_IntPtr_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, [MarshalAs (UnmanagedType.I1)] bool arg3);

    [DllImport ("/usr/lib/libobjc.dylib", EntryPoint="objc_msgSendSuper")]
    public extern static int int_objc_msgSendSuper_IntPtr_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, [MarshalAs (UnmanagedType.I1)] bool arg3);

    internal static System.Reflection.Assembly this_assembly = typeof (ApiDefinition.Messaging).Assembly;
  }
}
