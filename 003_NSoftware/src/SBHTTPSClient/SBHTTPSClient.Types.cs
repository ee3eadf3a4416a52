/*
 * Callback delegates and option enums for the HTTPS client: WebSocket hand-off, cookies, streamed
 * request data, redirection and unknown transfer encodings, plus connection stage and keep-alive
 * policy.
 */
namespace SBHTTPSClient
{
    public delegate void TSBHTTPBeforeWebSocketClientUsedEvent(object Sender, SBWebSocketClient.TElWebSocketClient WSClient, TElHTTPSClient HTTPClient);

    public enum TSBHTTPClientConnStage
    {
        csHandshake = 0,
        csRequest = 1,
        csResponse = 2,
    }

    public delegate void TSBHTTPCookieEvent(object Sender, string CookieText);
    /// <summary>
    /// Buffer is an array the handler can write into; the count it supplies returns through ref
    /// Read.
    /// </summary>
    public delegate void TSBHTTPDynamicDataNeededEvent(object Sender, byte[] Buffer, int ToRead, ref int Read);

    public enum TSBHTTPKeepAlivePolicy
    {
        kapStandardDefined = 0,
        kapPreferKeepAlive = 1,
        kapRelyOnServer = 2,
        kapKeepAlivesDisabled = 3,
    }

    /// <summary>
    /// NewURL and AllowRedirection are both ref, so a handler can rewrite the target or refuse the
    /// redirect.
    /// </summary>
    public delegate void TSBHTTPRedirectionEvent(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);
    public delegate void TSBHTTPUnsupportedTransferEncoding(object Sender, string Encoding, ref SBHTTPSCommon.TElHTTPEncodingProcessor Processor, ref bool Success);
    public delegate void TSBHTTPWebSocketConnectionEstablishedEvent(object Sender, SBWebSocketClient.TElWebSocketClient WSClient);
    public delegate void TSecureClientMethod();
}
