// Stand-in for the macOS API: loads the stand-in's native library for the system libraries the code P/Invokes.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using CoreFoundation;
using Foundation;

namespace ObjCRuntime
{
    /// <summary>
    /// libobjc, Foundation and ServiceManagement are not on this machine: their P/Invokes resolve to
    /// libmacos_standin.so (built from native/macos_standin.c with gcc), whose exports call back here.
    /// </summary>
    internal static unsafe class NativeBridge
    {
        internal const string LibraryFile = "libmacos_standin.so";

        static readonly string[] systemLibraries =
        {
            "/usr/lib/libobjc.dylib",
            Constants.FoundationLibrary,
            "/System/Library/Frameworks/ServiceManagement.framework/ServiceManagement",
        };

        static IntPtr library;
        static bool registered;
        static readonly object sync = new object();

        [ModuleInitializer]
        internal static void Register()
        {
            lock (sync)
            {
                if (registered)
                    return;
                registered = true;
            }
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += Resolve;
            var own = AssemblyLoadContext.GetLoadContext(typeof(NativeBridge).Assembly);
            if (own != null && own != AssemblyLoadContext.Default)
                own.ResolvingUnmanagedDll += Resolve;
        }

        static IntPtr Resolve(Assembly assembly, string name)
        {
            if (Array.IndexOf(systemLibraries, name) < 0)
                return IntPtr.Zero;
            return Load();
        }

        internal static IntPtr Load()
        {
            lock (sync)
            {
                if (library != IntPtr.Zero)
                    return library;
                var dir = Path.GetDirectoryName(typeof(NativeBridge).Assembly.Location);
                var path = Path.Combine(dir, LibraryFile);
                if (!File.Exists(path))
                    path = Path.Combine(AppContext.BaseDirectory, LibraryFile);
                var lib = NativeLibrary.Load(path);
                var setCallbacks = (delegate* unmanaged<IntPtr, IntPtr, IntPtr, void>)NativeLibrary.GetExport(lib, "standin_set_callbacks");
                setCallbacks(
                    (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, byte, int, IntPtr>)&MsgSend,
                    (IntPtr)(delegate* unmanaged<IntPtr, int, int>)&LoginItemSetEnabled,
                    (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, void>)&Log);
                library = lib;
                return library;
            }
        }

        [UnmanagedCallersOnly]
        static IntPtr MsgSend(IntPtr self, IntPtr sel, IntPtr a1, IntPtr a2, byte a3, int toSuper)
        {
            try
            {
                var selector = Runtime.SelectorName(sel);
                var instance = Runtime.Get(self) as NativeInstance;
                if (instance == null || selector == null)
                {
                    Console.Error.WriteLine($"objc_msgSend: unrecognized selector {selector ?? sel.ToString()} sent to 0x{self.ToInt64():x}");
                    return IntPtr.Zero;
                }
                return instance.Class.Send(self, selector, a1, a2, a3);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("objc_msgSend: " + ex);
                return IntPtr.Zero;
            }
        }

        [UnmanagedCallersOnly]
        static int LoginItemSetEnabled(IntPtr identifier, int enabled)
        {
            try
            {
                return AppKit.LoginItems.SetEnabled(CFString.FromHandle(identifier), enabled != 0) ? 1 : 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("SMLoginItemSetEnabled: " + ex);
                return 0;
            }
        }

        [UnmanagedCallersOnly]
        static void Log(IntPtr format, IntPtr arg)
        {
            try
            {
                var fmt = CFString.FromHandle(format) ?? "";
                var s = Marshal.PtrToStringUTF8(arg) ?? "(null)";
                WriteLog(FormatPrintf(fmt, s));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("NSLog: " + ex);
            }
        }

        /// <summary>Formats a single-argument printf format (%s, %@; %% for a percent sign).</summary>
        static string FormatPrintf(string format, string arg)
        {
            var sb = new StringBuilder();
            var used = false;
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] == '%' && i + 1 < format.Length)
                {
                    var c = format[i + 1];
                    if (c == '%') { sb.Append('%'); i++; continue; }
                    if ((c == 's' || c == '@') && !used) { sb.Append(arg); used = true; i++; continue; }
                }
                sb.Append(format[i]);
            }
            return sb.ToString();
        }

        /// <summary>NSLog writes to standard error with a time stamp and the process name and id.</summary>
        internal static void WriteLog(string message)
        {
            var name = Assembly.GetEntryAssembly()?.GetName().Name ?? System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {name}[{Environment.ProcessId}:{Environment.CurrentManagedThreadId:x}] {message}");
            Console.Error.Flush();
        }
    }
}
