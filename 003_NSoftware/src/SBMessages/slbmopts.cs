/*
 * Declares three static classes that each hold a single shared static short value for the whole
 * process.
 */
namespace SBMessages
{
    internal static class TSBEncryptionOption
    {
        public static short Value;
    }

    internal static class TSBEncryptionOptions
    {
        public static short Value;
    }

    internal static class TSBDecryptionOption
    {
        public static short Value;
    }
}
