/*
 * Enums for MIME message handling: body position, transfer encodings for data and headers, lexer
 * tokens, priority, parser states, and the stages reported while a message is assembled or parsed.
 * The assemble and parse stage enums share the numbers 0 to 14 name for name, and the parse enum
 * adds a decode stage at 15.
 */
namespace SBMIME
{
    public enum TElBodyPos : int
    {
        bpBegin = 0,
        bpEnd = 1,
    }
    public enum TElDataEnc : int
    {
        de7Bit = 0,
        de8Bit = 1,
        deBase64 = 2,
        deQuotedPrintable = 3,
    }
    public enum TElHeaderEncoding : int
    {
        heAutoDetect = 0,
        he8bit = 1,
        heBase64 = 2,
        heQuotedPrintable = 3,
        /// <summary>
        /// heNone is an alias for value 0, so it equals heAutoDetect. The two cannot both be case
        /// labels in one switch, and ToString on 0 returns only one of the two names.
        /// </summary>
        heNone = heAutoDetect,
    }
    public enum TElLexToken : int
    {
        ltChar = 0,
        ltCRLF = 1,
        ltTabOrSpace = 2,
        ltSpecials = 3,
        ltEos = 4,
    }
    public enum TElMIMEMessagePriority : int
    {
        mpLowest = 0,
        mpLow = 1,
        mpNormal = 2,
        mpHigh = 3,
        mpHighest = 4,
    }
    public enum TElOnAssembleState : int
    {
        astBefore = 0,
        astAfter = 1,
        astHeaderBefore = 2,
        astHeaderAfter = 3,
        astAddressFieldBefore = 4,
        astAddressFieldItem = 5,
        astAddressFieldAfter = 6,
        astHeaderFieldsBefore = 7,
        astHeaderFieldItem = 8,
        astHeaderFieldsAfter = 9,
        astBodyBefore = 10,
        astBodyAfter = 11,
        astBodyAfterFirstBoundary = 12,
        astBodyPartBefore = 13,
        astBodyPartAfter = 14,
    }
    public enum TElOnParseState : int
    {
        pstBefore = 0,
        pstAfter = 1,
        pstHeaderBefore = 2,
        pstHeaderAfter = 3,
        pstAddressFieldBefore = 4,
        pstAddressFieldItem = 5,
        pstAddressFieldAfter = 6,
        pstHeaderFieldsBefore = 7,
        pstHeaderFieldItem = 8,
        pstHeaderFieldsAfter = 9,
        pstBodyBefore = 10,
        pstBodyAfter = 11,
        pstBodyAfterFirstBoundary = 12,
        pstBodyPartBefore = 13,
        pstBodyPartAfter = 14,
        pstDecode = 15,
        /// <summary>
        /// pstActivate and opsBodyData both equal pstDecode (15), and pstProcessEnd equals pstAfter
        /// (1). A handler that tests for pstAfter therefore also matches pstProcessEnd.
        /// </summary>
        pstActivate = pstDecode,
        pstProcessEnd = pstAfter,
        opsBodyData = pstDecode,
    }
    public enum TElParseState : int
    {
        psMain = 0,
        psFieldValue = 1,
        psComment = 2,
        psQuotedString = 3,
        psParamName = 4,
        psParamValue = 5,
        psGroup = 6,
        psNameAddr = 7,
        psEncodedWord = 8,
        psEnd = 9,
        psUnstructuredField = 10,
    }
}
