/*
 * Declares internal static holders whose single public static Value fields are shared across the
 * assembly; each array field starts null.
 */
namespace SBChaCha20
{
    public class Unit : __Global
    {
    }

    internal static class TSBChaCha20Key
    {
        public static byte[] Value;
    }

    internal static class TSBChaCha20Nonce
    {
        public static byte[] Value;
    }

    internal static class TSBChaCha20Counter
    {
        /// <summary>
        /// Unlike the array holders, this field starts at zero rather than null until something
        /// assigns it.
        /// </summary>
        public static uint Value;
    }

    internal static class TSBChaCha20State
    {
        public static uint[] Value;
    }
}
