using System;
using System.IO;
using Xamarin.Essentials;
using Environment = System.Environment;

namespace Secure.Auth.Suite.Mac.Extensions {
    public static class FileSystemExtensions {
        /// <summary>
        /// Resolves to Library/Application Support/&lt;app name&gt; under the home folder (on .NET
        /// Personal is the Documents folder, not home). The log folder and file hang off this path.
        /// </summary>
        internal static string GetAppDir() {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Application Support", AppInfo.Name);
        }

        internal static string GetLogDir() {
            return Path.Combine(GetAppDir(), "logs");
        }

        internal static string GetLogFilePath() {
            return Path.Combine(GetLogDir(), "sas.log");
        }
    }
}
