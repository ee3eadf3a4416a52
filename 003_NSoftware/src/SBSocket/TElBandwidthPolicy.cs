/*
 * An internal static class holding one static int field, Reserved.
 */
namespace SBSocket
{
    internal static class TElBandwidthPolicy
    {

        public static int Reserved;
    }
}
