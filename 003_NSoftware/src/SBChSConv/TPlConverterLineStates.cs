/*
 * Declares an internal static class that holds one shared TElSet.
 */
using SBUtils;
using SBBaseClasses;

namespace SBChSConv
{
    internal static class TPlConverterLineStates
    {
        public static TElSet fLineStates;
    }
}
