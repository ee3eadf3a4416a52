/*
 * An internal static class whose only member is the static int Reserved.
 */
namespace SBSocket
{
    internal static class TElSocksAuthentication
    {

        public static int Reserved;
    }
}
