/*
 * Event delegates and enums for the HTTPS server and its simpler variant: digest and general
 * authentication checks, request headers and body, sessions, OAuth2 grants and WebSocket data. The
 * TSBSimpleHTTPS delegates identify each connection by a long ConnectionId.
 */
using System;

using SBStringList;
using SBSSLServer;
using SBSimpleSSLServer;
using SBHTTPServer;
using SBHTTPSServer;
using SBConstants;
using SBWebSocketServer;

namespace SBHTTPSServer
{
    /// <summary>
    /// AuthInfo and Accept are ref: the handler supplies authentication data for Username and
    /// decides acceptance, while PasswordExpected is input only.
    /// </summary>
    public delegate void TSBGetUserDigestAuthInfoEvent(System.Object Sender, TElHTTPServerRequestParams ReqParams, string Username, Boolean PasswordExpected, ref string AuthInfo, ref Boolean Accept);
    public delegate void TSBHTTPAfterAuthorizationEvent(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted);
    public delegate void TSBHTTPBeforeWebSocketServerUsedEvent(System.Object Sender, TElWebSocketServer WSServer);
    public delegate void TSBHTTPRequestBodyEvent(System.Object Sender, TElHTTPServerRequestParams RequestInfo);
    public delegate void TSBHTTPRequestHeadersEvent(System.Object Sender, TElHTTPServerRequestParams RequestInfo, ref Boolean Accepted);
    public delegate void TSBHTTPSessionCreateEvent(System.Object Sender, TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session, string Cookie);
    public delegate void TSBHTTPSessionEvent(System.Object Sender, TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session);
    public delegate void TSBHTTPWebSocketConnectionEstablishedEvent(System.Object Sender, TElWebSocketServer WSServer);
    public delegate void TSBOAuth2GrantTypeRequestedEvent(System.Object Sender, string ID, string Scope, ref bool Allow);
    public delegate void TSBSimpleHTTPSServerAuthAttemptEvent(System.Object Sender, long ConnectionId, string Username, string Password, ref bool Allow);
    public delegate void TSBSimpleHTTPSServerFileErrorEvent(System.Object Sender, long ConnectionId, string FileName, int ErrorCode);
    /// <summary>
    /// Handled is ref, so the handler reports back whether it dealt with the request.
    /// </summary>
    public delegate void TSBSimpleHTTPSServerRequestEvent(System.Object Sender, long ConnectionId, TElHTTPServerRequestParams Request, TElHTTPServerResponseParams Response, ref bool Handled);
    public delegate void TSBSimpleHTTPSWSBinaryDataEvent(System.Object Sender, long ConnectionId, byte[] Buffer, bool Last);
    /// <summary>
    /// Remote and CloseDescription are inputs only; nothing is returned through this callback.
    /// </summary>
    public delegate void TSBSimpleHTTPSWSCloseConnectionEvent(System.Object Sender, long ConnectionId, bool Remote, int CloseDescription);
    public delegate void TSBSimpleHTTPSWSPongEvent(System.Object Sender, long ConnectionId);
    public delegate void TSBSimpleHTTPSWSTextDataEvent(System.Object Sender, long ConnectionId, string Text, bool Last);
    /// <summary>
    /// AuthMechanism uses the SBHTTPSCommon enum, so this one callback serves every mechanism that
    /// enum names.
    /// </summary>
    public delegate void TSBVerifyUserAuthInfoEvent(System.Object Sender, TElHTTPServerRequestParams ReqParams, SBHTTPSCommon.TSBHTTPAuthMechanism AuthMechanism, string Username, string AuthInfo, ref Boolean Accept);

    public enum TSBHTTPServerConnStage
    {
        csHeader = 0,
        csBody = 1,
        csTunnel = 2,
    };

    public enum TSBOAUTH2ErrorReportType
    {
        oerNone = 0,
        oerParam = 1,
        oerFragment = 2,
    };
}
