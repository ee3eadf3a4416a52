/*
 * Declares an internal static class containing one static int, Reserved.
 */
namespace SBSocket
{
    internal static class TElSocksVersion
    {

        public static int Reserved;
    }
}
