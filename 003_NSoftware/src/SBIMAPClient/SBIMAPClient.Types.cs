/*
 * Enums and delegates for the IMAP client: fetch item kinds, timing of automatic capability
 * queries, idle and logging callbacks, session states, flag-store operations and server response
 * tokens. The log delegate carries a direction plus one protocol line, whereas the text-line
 * delegate carries the line alone.
 */
namespace SBIMAPClient
{
    /// <summary>
    /// Values 1 to 8 each name one fetch data item; 0 is the catch-all.
    /// </summary>
    public enum TElIMAPFetchResponseItemType
    {
        imapFetchUunknown                           = 0,
        imapFetchUid                                = 1,
        imapFetchEnvelope                           = 2,
        imapFetchFlags                              = 3,
        imapFetchInternaldate                       = 4,
        imapFetchRfc822                             = 5,
        imapFetchRfc822Header                       = 6,
        imapFetchRfc822Size                         = 7,
        imapFetchRfc822Text                         = 8
    }

    /// <summary>
    /// capaBoth is 3, the bitwise OR of capaOnConnect and capaOnLogin, so a bit test against either
    /// single mode also matches it.
    /// </summary>
    public enum TSBIMAPAutoCAPAMode
    {
        capaNone = 0,
        capaOnConnect = 1,
        capaOnLogin = 2,
        capaBoth = 3,
    }

    public delegate void TSBIMAPIdleEvent(object Sender, TElIMAPIdleUpdate Update);

    /// <summary>
    /// Denotes which of the two data transfer directions is used to pass data.
    /// </summary>
    public enum TSBIMAPLogDirection
    {
        /// <summary>
        /// The data is being sent to the IMAP server.
        /// </summary>
        imapSent = 0,
        /// <summary>
        /// The data is received from the IMAP server.
        /// </summary>
        imapReceived = 1
    }

    /// <summary>
    /// Delegate recieving IMAP transmission details.
    /// </summary>
    /// <param name="Direction">Specifies the current direction of the data transfer.</param>
    /// <param name="Info">IMAP protocol tranmission line.</param>
    public delegate void TSBIMAPLogEvent(object Sender, TSBIMAPLogDirection Direction, string Info);

    /// <summary>
    /// Three states in increasing order; imapNotAuthenticated is 0 and therefore the default.
    /// </summary>
    public enum TSBIMAPState
    {
        imapNotAuthenticated = 0,
        imapAuthenticated = 1,
        imapSelected = 2
    }

    /// <summary>
    /// imapReplaceFlags is 0, so an uninitialized operation value defaults to replace.
    /// </summary>
    public enum TSBIMAPStoreFlagsOperation
    {
        imapReplaceFlags    = 0,
        imapAddFlags        = 1,
        imapRemoveFlags      = 2
    }

    public delegate void TSBIMAPTextLineEvent(object Sender, string Info);

    /// <summary>
    /// OK, BAD and NO each come in a plain and a Final form; from 10 onward the values name
    /// specific response items such as CAPABILITY, FETCH and PERMANENTFLAGS, ending with PARSE at
    /// 32.
    /// </summary>
    public enum TSBIMAPToken
    {
        imapUnknownToken    =    0,
        imapOkToken         =    1,
        imapOkFinalToken    =    2,
        imapBadToken        =    3,
        imapBadFinalToken   =    4,
        imapNoToken         =    5,
        imapNoFinalToken    =    6,
        imapPreAuthToken    =    7,
        imapByeToken        =    8,
        imapContinueToken   =    9,

        imapCapabilityToken =    10,
        imapListToken       =    11,
        imapLSubToken       =    12,
        imapStatusToken     =    13,
        imapSearchToken     =    14,
        imapFlagsToken      =    15,
        imapExistsToken     =    16,
        imapRecentToken     =    17,
        imapExpungeToken    =    18,
        imapFetchToken      =    19,
        imapUidNextToken    =    20,
        imapUidNotSticky    =    21,
        imapUidValidToken   =    22,
        imapUnseenToken     =    23,
        imapReadOnlyToken   =    24,
        imapReadWriteToken  =    25,

        imapPermanentFlagsToken =   26,

        imapTrycreateToken  =       27,
        imapAppendUidToken  =       28,
        imapCopyUidToken    =       29,

        imapAlertToken      =       30,
        imapBadcharsetToken =       31,
        imapParseToken      =       32
    }
}
