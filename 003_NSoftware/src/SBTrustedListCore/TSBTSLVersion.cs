/*
 * Holds one assembly-wide static short value, which starts at zero.
 */
namespace SBTrustedListCore
{
    internal static class TSBTSLVersion
    {
        public static short Value;
    }
}
