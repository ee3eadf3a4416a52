/*
 * Hash output encoding enum, mirrored as constants in __Global for unqualified use, plus a Base64
 * error message.
 */
namespace SBHashFunction
{
    public enum TSBHashEncoding
    {
        heBinary = 0,
        heBase64 = 1,
    }

    public static class __Global
    {
        public const TSBHashEncoding heBinary = TSBHashEncoding.heBinary;

        public const TSBHashEncoding heBase64 = TSBHashEncoding.heBase64;

        internal const string
            SInvalidBase64Encoding = "Invalid Base64 encoding";
    }
}
