/*
 * Declares an internal static class that holds one shared byte array.
 */
using SBUtils;

namespace SBChSConv
{
    internal static class TDataPtr
    {
        public static byte[] fValue;
    }
}
