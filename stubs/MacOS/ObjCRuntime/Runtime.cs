// Stand-in for the macOS API: the Objective-C runtime pieces (classes, selectors, object handles).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Foundation;

namespace ObjCRuntime
{
    public static class Constants
    {
        public const string FoundationLibrary = "/System/Library/Frameworks/Foundation.framework/Foundation";
    }

    public class Selector
    {
        public Selector(string name)
        {
            Name = name;
            Handle = GetHandle(name);
        }

        internal string Name { get; }

        internal IntPtr Handle { get; }

        /// <summary>Selectors are interned: one handle per name for the life of the process.</summary>
        public static IntPtr GetHandle(string name)
        {
            return Runtime.InternSelector(name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public static class Class
    {
        /// <summary>The handle of a native class known to the runtime, or zero as on macOS.</summary>
        public static IntPtr GetHandle(string name)
        {
            return Runtime.GetNativeClass(name);
        }
    }

    /// <summary>
    /// The handle table: every NSObject and native object of the stand-in gets a process-wide handle
    /// that the native bridge and the bindings pass around instead of a pointer.
    /// </summary>
    internal static class Runtime
    {
        static long lastHandle = 0x1000;
        static readonly ConcurrentDictionary<IntPtr, object> objects = new ConcurrentDictionary<IntPtr, object>();
        static readonly ConcurrentDictionary<string, IntPtr> selectors = new ConcurrentDictionary<string, IntPtr>();
        static readonly ConcurrentDictionary<IntPtr, string> selectorNames = new ConcurrentDictionary<IntPtr, string>();
        static readonly ConcurrentDictionary<string, IntPtr> classes = new ConcurrentDictionary<string, IntPtr>();
        static readonly ConcurrentDictionary<IntPtr, NativeClass> classImpls = new ConcurrentDictionary<IntPtr, NativeClass>();

        static Runtime()
        {
            RegisterNativeClass(new NativeMacUtils());
        }

        internal static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Add(ref lastHandle, 16));
        }

        /// <summary>
        /// Managed peers (NSObjects) are held weakly, as the handle table must not keep them alive;
        /// other entries (native instances, native strings and arrays) stay until released.
        /// </summary>
        internal static IntPtr Register(object obj)
        {
            var handle = NewHandle();
            Register(handle, obj);
            return handle;
        }

        internal static void Register(IntPtr handle, object obj)
        {
            if (handle != IntPtr.Zero)
                objects[handle] = obj is NSObject ? new WeakReference(obj) : obj;
        }

        internal static IntPtr RegisterStrong(object obj)
        {
            var handle = NewHandle();
            objects[handle] = obj;
            return handle;
        }

        internal static object Get(IntPtr handle)
        {
            object obj;
            if (handle == IntPtr.Zero || !objects.TryGetValue(handle, out obj))
                return null;
            var weak = obj as WeakReference;
            return weak != null ? weak.Target : obj;
        }

        internal static void Release(IntPtr handle)
        {
            object obj;
            objects.TryRemove(handle, out obj);
        }

        internal static IntPtr InternSelector(string name)
        {
            return selectors.GetOrAdd(name, n =>
            {
                var h = NewHandle();
                selectorNames[h] = n;
                return h;
            });
        }

        internal static string SelectorName(IntPtr sel)
        {
            string name;
            return selectorNames.TryGetValue(sel, out name) ? name : null;
        }

        internal static void RegisterNativeClass(NativeClass cls)
        {
            var h = NewHandle();
            classes[cls.Name] = h;
            classImpls[h] = cls;
            cls.Handle = h;
        }

        internal static IntPtr GetNativeClass(string name)
        {
            IntPtr h;
            return classes.TryGetValue(name, out h) ? h : IntPtr.Zero;
        }

        internal static NativeClass GetClassImpl(IntPtr handle)
        {
            NativeClass cls;
            return classImpls.TryGetValue(handle, out cls) ? cls : null;
        }

        /// <summary>Allocates a native instance of the class for the managed peer that binds it.</summary>
        internal static IntPtr Alloc(IntPtr classHandle, NSObject peer)
        {
            var cls = GetClassImpl(classHandle);
            if (cls == null)
                return Register(peer);
            return Register(new NativeInstance { Class = cls, Peer = peer });
        }

        /// <summary>Finds the method of an object that is exported to Objective-C under the selector.</summary>
        internal static MethodInfo FindExport(Type type, string selector)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var export = m.GetCustomAttribute<ExportAttribute>(false);
                    if (export != null && export.Selector == selector)
                        return m;
                }
            }
            return null;
        }

        /// <summary>Sends an action message (selector with one sender argument) to a managed object.</summary>
        internal static bool SendAction(object target, string selector, NSObject sender)
        {
            if (target == null || selector == null)
                return false;
            var m = FindExport(target.GetType(), selector);
            if (m == null)
                return false;
            var ps = m.GetParameters();
            Invoke(m, target, ps.Length == 0 ? new object[0] : new object[] { sender });
            return true;
        }

        /// <summary>Sends a two-argument message, if the object implements it.</summary>
        internal static bool SendAction2(object target, string selector, object arg1, object arg2)
        {
            var m = target == null ? null : FindExport(target.GetType(), selector);
            if (m == null || m.GetParameters().Length != 2)
                return false;
            Invoke(m, target, new[] { arg1, arg2 });
            return true;
        }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    internal sealed class NativeInstance
    {
        public NativeClass Class;
        public NSObject Peer;
    }

    /// <summary>A class implemented by the stand-in's native side (reached through objc_msgSend).</summary>
    internal abstract class NativeClass
    {
        public abstract string Name { get; }
        public IntPtr Handle;
        public abstract IntPtr Send(IntPtr self, string selector, IntPtr a1, IntPtr a2, byte a3);
    }
}
