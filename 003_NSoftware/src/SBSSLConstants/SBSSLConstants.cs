/*
 * Declares an empty Unit class over __Global and three internal static classes, each holding one
 * short TypeTag.
 */
using SecureBlackboxNetCore;
namespace SBSSLConstants
{
    public class Unit  : __Global
    {
    }
    internal static class TSBCipherSuite
    {
        /// <summary>
        /// With no initializer, each TypeTag reads zero until assigned.
        /// </summary>
        public static short TypeTag;
    }
    internal static class TSBVersion
    {
        public static short TypeTag;
    }
    internal static class TSBVersions
    {
        public static short TypeTag;
    }

}
