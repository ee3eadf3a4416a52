/*
 * Encoding kinds for MIME data, with 0 meaning not encoded.
 */
namespace SBMIMEEnc
{
    public enum TElEncodingType : int
    {
        etNotEncoded = 0,
        etQuotedPrintable = 1,
        etBase64 = 2,
    }
}
