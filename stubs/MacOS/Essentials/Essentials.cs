// Stand-in for the macOS API: Xamarin.Essentials (app information and the launcher) on the stand-in.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Foundation;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The bundle's display name (CFBundleDisplayName, else CFBundleName) from its Info.plist.</summary>
        public static string Name => NSBundle.MainBundle.InfoString("CFBundleDisplayName") ?? NSBundle.MainBundle.InfoString("CFBundleName");
    }

    public static class Launcher
    {
        /// <summary>Prints the address the system would open (in the browser, mail app...).</summary>
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            AppKit.Screen.Print($"[open] {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }
}
