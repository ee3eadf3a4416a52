// Stand-in for the macOS API: NSProcessInfo (the system version the stand-in presents).
using System;

namespace Foundation
{
    public struct NSOperatingSystemVersion
    {
        public nint Major;
        public nint Minor;
        public nint PatchVersion;

        public NSOperatingSystemVersion(nint major, nint minor, nint patchVersion)
        {
            Major = major;
            Minor = minor;
            PatchVersion = patchVersion;
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{PatchVersion}";
        }
    }

    public class NSProcessInfo : NSObject
    {
        /// <summary>The macOS release the stand-in provides the API of.</summary>
        internal static readonly NSOperatingSystemVersion StandInVersion = new NSOperatingSystemVersion(13, 0, 0);

        static readonly NSProcessInfo processInfo = new NSProcessInfo();

        NSProcessInfo() { }

        public static NSProcessInfo ProcessInfo => processInfo;

        public NSOperatingSystemVersion OperatingSystemVersion => StandInVersion;

        public bool IsOperatingSystemAtLeastVersion(NSOperatingSystemVersion version)
        {
            var v = OperatingSystemVersion;
            if (v.Major != version.Major)
                return v.Major > version.Major;
            if (v.Minor != version.Minor)
                return v.Minor > version.Minor;
            return v.PatchVersion >= version.PatchVersion;
        }
    }
}
