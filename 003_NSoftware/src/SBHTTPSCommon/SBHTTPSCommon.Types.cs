/*
 * Shared HTTP enums and one delegate: gzip header parsing progress, auth mechanisms,
 * chunked-transfer states, methods and multipart modes.
 */
using SBUtils;

namespace SBHTTPSCommon
{
    /// <summary>
    /// Header parts are numbered in order from 0 to 9; gzData aliases gzAll, so the two compare
    /// equal.
    /// </summary>
    public enum TGZHeaderSkipped
    {
        gzNone = 0,
        gzMagic = 1,
        gzMethod = 2,
        gzFlags = 3,
        gzTimeXFlagsOSCode = 4,
        gzExtra = 5,
        gzFileName = 6,
        gzFileComment = 7,
        gzCRC = 8,
        gzAll = 9,
        gzData = gzAll,
    }

    public enum TSBHTTPAuthMechanism
    {
        hamUnknown = 0,
        hamBasic = 1,
        hamDigest = 2,
        hamOAuth2 = 3,
    }

    /// <summary>
    /// Same names and values as the chunk-state enum in SBHTTPSConstants, but the two are distinct
    /// types and need a cast to convert.
    /// </summary>
    public enum TSBHTTPChunkState
    {
        chSize = 0,
        chLineFeed = 1,
        chData = 2,
        chHeader = 3,
    }

    public delegate void TSBHTTPHeadersEvent(object Sender, SBStringList.TElStringList Headers);

    public enum TSBHTTPMethod
    {
        hmGet = 0,
        hmPost = 1,
        hmHead = 2,
        hmOptions = 3,
        hmDelete = 4,
        hmTrace = 5,
        hmPut = 6,
        hmConnect = 7,
        hmCustom = 8,
    }

    public enum TSBHTTPMultipartMode
    {
        hmpFormData = 0,
        hmpRelated = 1,
        hmpCustom = 2,
    }
}
