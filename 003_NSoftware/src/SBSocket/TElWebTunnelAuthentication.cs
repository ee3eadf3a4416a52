/*
 * An internal static class with a lone static int field named Reserved.
 */
namespace SBSocket
{
    internal static class TElWebTunnelAuthentication
    {

        public static int Reserved;
    }
}
