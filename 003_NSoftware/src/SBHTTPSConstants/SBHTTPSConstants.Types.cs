/*
 * HTTP chunk-state and protocol-version enums; hvHTTP10 is 0 and so the default.
 */
namespace SBHTTPSConstants
{
    public enum TSBHTTPChunkState
    {
        chSize = 0,
        chLineFeed = 1,
        chData = 2,
        chHeader = 3,
    }

    public enum TSBHTTPVersion
    {
        hvHTTP10 = 0,
        hvHTTP11 = 1,
    }
}
