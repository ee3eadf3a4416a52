/*
 * Writes messages to the system log by calling the native NSLog function directly. It skips all
 * output on macOS 10.12 before patch 6 and swallows any exception raised while logging.
 */
using System;
using System.Runtime.InteropServices;
using Foundation;
using CoreFoundation;
using ObjCRuntime;

namespace Secure.Auth.Suite.Mac.LoginHelper
{
    public static class Log
    {
        [DllImport(Constants.FoundationLibrary, EntryPoint="NSLog")]
        private extern static void NSLog(IntPtr format, [MarshalAs(UnmanagedType.LPStr)] string s);

        /// <summary>
        /// Computed once when the type loads; true only for 10.12.0 through 10.12.5.
        /// </summary>
        private static readonly bool ignoreLogs = NSProcessInfo.ProcessInfo.OperatingSystemVersion.Major == 10 && NSProcessInfo.ProcessInfo.OperatingSystemVersion.Minor == 12 && NSProcessInfo.ProcessInfo.OperatingSystemVersion.PatchVersion < 6;

        public static void NSLog(string format, params object[] args)
        {
            if (!ignoreLogs)
            {
                try
                {
                    // A fixed "%s" format makes NSLog print s verbatim, so percent signs in the
                    // message are never read as format specifiers.
                    var f = CFString.CreateNative("%s");
                    var s = args == null || args.Length == 0 ? format : string.Format(format, args);
                    NSLog(f, s);
                    NSString.ReleaseNative(f);
                }
                catch (Exception)
                {
                    // suppress exceptions in the log
                }
            }
        }
    }
}
