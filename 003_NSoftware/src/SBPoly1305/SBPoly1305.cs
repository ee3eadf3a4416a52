/*
 * Declares four internal static holders, each a single Value field shared across the assembly;
 * every one starts null until assigned.
 */
namespace SBPoly1305
{
    public class Unit : __Global
    {
    }

    internal static class TSBPoly1305Key
    {
        public static byte[] Value;
    }

    internal static class TSBPoly1305Part
    {
        public static byte[] Value;
    }

    internal static class TSBPoly1305MultRes
    {
        /// <summary>
        /// Holds uint words rather than bytes, unlike the other three holders.
        /// </summary>
        public static uint[] Value;
    }

    internal static class TSBPoly1305Tag
    {
        public static byte[] Value;
    }
}
