/*
 * Declares an internal static class that holds one shared string.
 */
using SBUtils;

namespace SBChSConv
{
    internal static class PUnicodeString
    {
        public static string fValue;
    }
}
