// Stand-in for the macOS API: the workspace (running applications, launching apps) and login items.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
    public class NSRunningApplication : NSObject
    {
        internal NSRunningApplication(int pid, string bundleIdentifier, string bundlePath, string name)
        {
            ProcessIdentifier = pid;
            BundleIdentifier = bundleIdentifier;
            BundlePath = bundlePath;
            LocalizedName = name;
        }

        public string BundleIdentifier { get; }

        internal int ProcessIdentifier { get; }

        internal string LocalizedName { get; }

        internal string BundlePath { get; }
    }

    public class NSWorkspace : NSObject
    {
        static readonly NSWorkspace shared = new NSWorkspace();

        NSWorkspace() { }

        public static NSWorkspace SharedWorkspace => shared;

        /// <summary>The applications running for this user: those started through NSApplication.Main and those launched here.</summary>
        public NSRunningApplication[] RunningApplications => RunningApps.List();

        /// <summary>
        /// Starts an application: a bundle path runs the bundle's Contents/MacOS program, another path
        /// runs that program. False when there is no such program or it cannot be started.
        /// </summary>
        public bool LaunchApplication(string appName)
        {
            if (string.IsNullOrEmpty(appName))
                return false;
            string program;
            string bundlePath;
            if (Directory.Exists(appName))
            {
                bundlePath = appName.TrimEnd('/');
                var info = new NSBundle(bundlePath);
                var exe = info.InfoString("CFBundleExecutable") ?? Path.GetFileNameWithoutExtension(bundlePath);
                program = Path.Combine(bundlePath, "Contents", "MacOS", exe);
            }
            else
            {
                program = appName;
                bundlePath = NSBundle.FindBundlePath(Path.GetDirectoryName(Path.GetFullPath(appName)));
            }
            if (!File.Exists(program))
                return false;
            Process process;
            try
            {
                process = Process.Start(new ProcessStartInfo(program) { UseShellExecute = false });
            }
            catch (Exception)
            {
                return false;
            }
            if (process == null)
                return false;
            var bundle = new NSBundle(bundlePath);
            RunningApps.Register(process.Id, bundle.InfoString("CFBundleIdentifier"), bundlePath, bundle.InfoString("CFBundleName") ?? Path.GetFileNameWithoutExtension(program));
            return true;
        }
    }

    /// <summary>
    /// The running-applications list, kept as one file per process in ~/.macos-standin/running so that
    /// every stand-in program of the user sees the others; entries of ended processes are dropped.
    /// </summary>
    internal static class RunningApps
    {
        static string Dir => Path.Combine(StandInHome.Path, "running");

        internal static void RegisterSelf()
        {
            var bundle = NSBundle.MainBundle;
            Register(Environment.ProcessId, bundle.InfoString("CFBundleIdentifier"), bundle.BundlePath,
                     bundle.InfoString("CFBundleName") ?? System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => UnregisterSelf();
        }

        internal static void UnregisterSelf()
        {
            try { File.Delete(Path.Combine(Dir, Environment.ProcessId.ToString())); }
            catch (IOException) { }
        }

        internal static void Register(int pid, string bundleId, string bundlePath, string name)
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllLines(Path.Combine(Dir, pid.ToString()), new[] { StartTime(pid) ?? "", bundleId ?? "", bundlePath ?? "", name ?? "" });
        }

        internal static NSRunningApplication[] List()
        {
            var result = new List<NSRunningApplication>();
            if (!Directory.Exists(Dir))
                return result.ToArray();
            foreach (var file in Directory.GetFiles(Dir))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(file), out pid))
                    continue;
                string[] lines;
                try { lines = File.ReadAllLines(file); }
                catch (IOException) { continue; }
                var start = StartTime(pid);
                if (lines.Length < 4 || start == null || start != lines[0])
                {
                    try { File.Delete(file); } catch (IOException) { }
                    continue;
                }
                result.Add(new NSRunningApplication(pid, lines[1].Length > 0 ? lines[1] : null, lines[2], lines[3]));
            }
            return result.ToArray();
        }

        /// <summary>The process's start time (from /proc), which tells a reused process id apart; null when it is gone.</summary>
        static string StartTime(int pid)
        {
            try
            {
                var stat = File.ReadAllText($"/proc/{pid}/stat");
                var fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                return fields[19];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>Where the stand-in keeps what macOS keeps for the user (keychain, running apps, login items).</summary>
    internal static class StandInHome
    {
        internal static string Path
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(home))
                    home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                var dir = System.IO.Path.Combine(home, ".macos-standin");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                return dir;
            }
        }
    }

    /// <summary>
    /// SMLoginItemSetEnabled: a helper app in the main bundle's Contents/Library/LoginItems with the
    /// given bundle identifier is enabled (or disabled) to start at login; false when there is none.
    /// </summary>
    internal static class LoginItems
    {
        internal static bool SetEnabled(string identifier, bool enabled)
        {
            var dir = Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Library", "LoginItems");
            if (identifier == null || !Directory.Exists(dir))
                return false;
            var helper = Directory.GetDirectories(dir, "*.app").FirstOrDefault(app => new NSBundle(app).InfoString("CFBundleIdentifier") == identifier);
            if (helper == null)
                return false;
            var file = Path.Combine(StandInHome.Path, "login-items");
            var entries = File.Exists(file) ? File.ReadAllLines(file).Where(l => !l.StartsWith(identifier + "\t")).ToList() : new List<string>();
            if (enabled)
                entries.Add(identifier + "\t" + helper);
            File.WriteAllLines(file, entries);
            return true;
        }
    }
}
