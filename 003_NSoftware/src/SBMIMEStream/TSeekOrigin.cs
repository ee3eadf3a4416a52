/*
 * Seek origins for MIME streams: beginning is 0, current is 1, end is 2.
 */
namespace SBMIMEStream
{
    public enum TSeekOrigin : int
    {
        soBeginning = 0,
        soCurrent = 1,
        soEnd = 2,
    }
}
