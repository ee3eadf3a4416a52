// Stand-in for the macOS API: CoreFoundation strings and arrays passed to native code by handle.
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace CoreFoundation
{
    public class CFString
    {
        readonly string value;

        public CFString(string str)
        {
            value = str ?? throw new ArgumentNullException(nameof(str));
            Handle = Runtime.RegisterStrong(this);
        }

        public IntPtr Handle { get; }

        /// <summary>A native string the caller owns; free it with ReleaseNative.</summary>
        public static IntPtr CreateNative(string value)
        {
            return value == null ? IntPtr.Zero : Runtime.RegisterStrong(value);
        }

        public static void ReleaseNative(IntPtr handle)
        {
            Runtime.Release(handle);
        }

        internal static string FromHandle(IntPtr handle)
        {
            var obj = Runtime.Get(handle);
            return obj is CFString cf ? cf.value : obj?.ToString();
        }

        public override string ToString()
        {
            return value;
        }
    }

    public static class CFArray
    {
        public static string[] StringArrayFromHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            var array = Runtime.Get(handle) as NSArray;
            return array?.Items.Select(i => i?.ToString()).ToArray();
        }
    }
}
