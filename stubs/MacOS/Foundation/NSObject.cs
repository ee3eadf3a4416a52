// Stand-in for the macOS API: NSObject, the root of the Objective-C classes.
using System;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace Foundation
{
    public sealed class NSObjectFlag
    {
        public static readonly NSObjectFlag Empty = null;

        NSObjectFlag() { }
    }

    public class NSObject : IDisposable
    {
        IntPtr handle;
        IntPtr superHandle;

        public NSObject()
        {
            handle = Runtime.Register(this);
        }

        /// <summary>Wraps an existing handle (the storyboard creates controllers this way).</summary>
        public NSObject(IntPtr handle)
        {
            this.handle = handle == IntPtr.Zero ? Runtime.Register(this) : handle;
            Runtime.Register(this.handle, this);
        }

        /// <summary>Allocates the native instance of ClassHandle (or a plain handle) for a binding.</summary>
        protected NSObject(NSObjectFlag x)
        {
            handle = Runtime.Alloc(ClassHandle, this);
        }

        public IntPtr Handle => handle;

        public virtual IntPtr ClassHandle => IntPtr.Zero;

        protected internal bool IsDirectBinding { get; set; } = true;

        /// <summary>Points to an objc_super structure (receiver, class) for objc_msgSendSuper.</summary>
        public IntPtr SuperHandle
        {
            get
            {
                if (superHandle == IntPtr.Zero)
                {
                    superHandle = Marshal.AllocHGlobal(2 * IntPtr.Size);
                    Marshal.WriteIntPtr(superHandle, 0, handle);
                    Marshal.WriteIntPtr(superHandle, IntPtr.Size, ClassHandle);
                }
                return superHandle;
            }
        }

        protected void InitializeHandle(IntPtr handle, string initSelector)
        {
            if (handle == IntPtr.Zero)
                throw new Exception($"Could not initialize an instance of the type '{GetType().FullName}': the native '{initSelector}' method returned nil.");
            this.handle = handle;
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            AppKit.MainLoop.BeginInvoke(action);
        }

        public void InvokeOnMainThread(Action action)
        {
            AppKit.MainLoop.Invoke(action);
        }

        public virtual void AwakeFromNib()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (superHandle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(superHandle);
                superHandle = IntPtr.Zero;
            }
        }

        public override string ToString()
        {
            return $"<{GetType().Name}: 0x{handle.ToInt64():x}>";
        }
    }
}
