/*
 * Declares an internal static class that holds one shared Int16 value.
 */
using System;
using SBUtils;

namespace SBChSConv
{
    internal static class TPlConvertOption
    {
        public static Int16 fValue;
    }
}
