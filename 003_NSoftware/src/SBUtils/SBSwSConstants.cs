/*
 * Five internal static holders, each exposing one mutable static Value field shared across the
 * process: a TElSet, an int and three TElIntegerArray references.
 */
using SBBaseClasses;
using SBUtils;
namespace SBUtils
{
    internal static class TSBLicenseTypes
    {
        public static TElSet Value;
    }
    internal static class TSBSwSVersion
    {
        public static int Value;
    }
    internal static class TSBSwSVersions
    {
        public static TElIntegerArray Value;
    }
    internal static class TSBSwSEditions
    {
        public static TElIntegerArray Value;
    }
    internal static class TSBSwSPackages
    {
        public static TElIntegerArray Value;
    }
}
