using System;
using SBUtils;

namespace SBChSConv
{
    /// <summary>
    /// Declares an internal static class that holds one shared object reference.
    /// </summary>
    internal static class TUserData
    {
        public static Object fValue;
    }
}
