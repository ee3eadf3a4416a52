/*
 * Declares three internal static holder classes, each with one public static Value field that is
 * shared process-wide and starts null.
 */
namespace SBCAST128
{
    public class Unit : __Global
    {
    }

    internal static class TCAST128Key
    {
        public static byte[] Value;
    }

    internal static class TCAST128ExpandedKey
    {
        public static uint[] Value;
    }

    internal static class TCAST128Buffer
    {
        public static byte[] Value;
    }
}
