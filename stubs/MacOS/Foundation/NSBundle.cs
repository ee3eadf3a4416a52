// Stand-in for the macOS API: NSBundle, reading the app's Info.plist (in its bundle's Contents or beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Foundation
{
    public class NSBundle : NSObject
    {
        static NSBundle mainBundle;
        Dictionary<string, object> info;

        internal NSBundle(string bundlePath)
        {
            BundlePath = bundlePath;
        }

        /// <summary>
        /// The program's bundle: "X.app" when the program sits in X.app/Contents/MacOS, else the
        /// program's folder (as for a program outside a bundle on macOS).
        /// </summary>
        public static NSBundle MainBundle
        {
            get
            {
                if (mainBundle == null)
                    mainBundle = new NSBundle(FindBundlePath(ProgramDirectory));
                return mainBundle;
            }
        }

        internal static string ProgramDirectory
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                var dir = entry != null && !string.IsNullOrEmpty(entry.Location) ? Path.GetDirectoryName(entry.Location) : AppContext.BaseDirectory;
                return Path.GetFullPath(dir).TrimEnd('/');
            }
        }

        internal static string FindBundlePath(string programDir)
        {
            var macos = new DirectoryInfo(programDir);
            if (macos.Name == "MacOS" && macos.Parent?.Name == "Contents" && macos.Parent.Parent != null && macos.Parent.Parent.Name.EndsWith(".app"))
                return macos.Parent.Parent.FullName.TrimEnd('/');
            return programDir;
        }

        public string BundlePath { get; }

        internal bool IsAppBundle => BundlePath.EndsWith(".app") && Directory.Exists(Path.Combine(BundlePath, "Contents"));

        /// <summary>Contents/Resources in a bundle; the program's folder otherwise.</summary>
        internal string ResourcePath => IsAppBundle ? Path.Combine(BundlePath, "Contents", "Resources") : BundlePath;

        internal string InfoPlistPath => IsAppBundle ? Path.Combine(BundlePath, "Contents", "Info.plist") : Path.Combine(BundlePath, "Info.plist");

        internal Dictionary<string, object> Info
        {
            get
            {
                if (info == null)
                    info = File.Exists(InfoPlistPath) ? Plist.ReadDictionary(InfoPlistPath) : new Dictionary<string, object>();
                return info;
            }
        }

        internal string InfoString(string key)
        {
            object v;
            return Info.TryGetValue(key, out v) ? v as string : null;
        }

        public NSObject ObjectForInfoDictionary(string key)
        {
            object v;
            return Info.TryGetValue(key, out v) ? Plist.ToNSObject(v) : null;
        }
    }

    /// <summary>Reads XML property lists.</summary>
    internal static class Plist
    {
        internal static Dictionary<string, object> ReadDictionary(string path)
        {
            var doc = XDocument.Load(path);
            var dict = doc.Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "dict");
            return dict == null ? new Dictionary<string, object>() : (Dictionary<string, object>)Read(dict);
        }

        static object Read(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "dict":
                    var d = new Dictionary<string, object>();
                    string key = null;
                    foreach (var c in e.Elements())
                    {
                        if (c.Name.LocalName == "key")
                            key = c.Value;
                        else if (key != null)
                        {
                            d[key] = Read(c);
                            key = null;
                        }
                    }
                    return d;
                case "array":
                    return e.Elements().Select(Read).ToList();
                case "true":
                    return true;
                case "false":
                    return false;
                default:
                    return e.Value;
            }
        }

        internal static NSObject ToNSObject(object v)
        {
            if (v is Dictionary<string, object> d)
                return new NSDictionary(d.ToDictionary(kv => (object)new NSString(kv.Key), kv => (object)ToNSObject(kv.Value)));
            if (v is List<object> l)
                return new NSArray(l.Select(ToNSObject));
            if (v is bool b)
                return new NSString(b ? "1" : "0");
            return new NSString((string)v);
        }
    }
}
