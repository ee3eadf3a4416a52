/*
 * Runs blocking HTTP/1.x requests on top of the TElCustomSimpleSSLClient base. A public verb
 * method (Get, Head, Post, Put, CustomRequest or a form/multipart helper) queues body streams in
 * FDataStreams, sets RequestParameters.ContentLength and calls PerformRequest with a numeric
 * method code. PerformRequest repeats InitiateRequest, which parses the URL, builds headers and
 * queues the serialized request head as the first stream, and PerformExchange, which writes the
 * streams out and pumps received data until FEndOfDocument is set. Received bytes go through
 * HandleIncomingData, which parses the header, decides on redirects and authentication retries
 * through FDoReconnect and FRelocationURL, and hands body blocks to ProcessDataBlock for decoding
 * before HandleReadyData delivers them. The many F* fields are per-pass state shared by these
 * methods, which is why InitBeforeSending and the ResetConnection methods clear them before each
 * pass.
 */
using System;
using System.IO;
using SBConstants;
using SBEncoding;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBRandom;
using SBSimpleSSL;
using SBSocket;
using SBSocketClient;
using SBTypes;
using SBUtils;
using SBX509;
using SBBaseClasses;
using SBStrUtils;
using SBSSLCommon;
using SBCookieMgr;
using SBWebSocketClient;
using SBCertificateValidatorForm;
using SBStringList;
using SBStreams;
using SBLists;

namespace SBHTTPSClient
{
    [PopulateAsyncMethods(true)]
    public partial class TElHTTPSClient : TElCustomSimpleSSLClient
    {
        /// <summary>
        /// Carries the client and two verdicts into the static HandleConnectionLost, which fills
        /// ReqWithBody and CloseOK from the client's fields; PerformExchange creates one per
        /// exchange and passes it by ref.
        /// </summary>
        private struct ConnectionLostState
        {
            public TElHTTPSClient Client;
            /// <summary>
            /// True unless the method code is 3 (Head), 7 (Put) or 4 (Options), i.e. when the
            /// response is expected to carry a body that a close could delimit.
            /// </summary>
            public bool ReqWithBody;
            /// <summary>
            /// True when losing the connection counts as a normal end of the response rather than
            /// an error; HandleConnectionLost derives it from keep-alive, body and redirect state.
            /// </summary>
            public bool CloseOK;
        }

        /// <summary>
        /// Bundles what the static PrepareHeaders needs from PostMultipart: the mode decides
        /// whether a form-data disposition is generated, and Client and Charset are used to encode
        /// field and file names through EncodeFieldValue.
        /// </summary>
        private struct MultipartHeaderState
        {
            public TSBHTTPMultipartMode MultipartMode;
            public TElHTTPSClient Client;
            public string Charset;
        }

        /// <summary>
        /// Verb text written on the request line when the method code is 0; each CustomRequest
        /// overload sets it before calling PerformRequest.
        /// </summary>
        protected internal string FCustomRequestMethod;
        /// <summary>
        /// Receive accumulator. HandleIncomingData appends each incoming block; until the header is
        /// parsed it holds header text, then the header part is cut off at FContentStart and
        /// ProcessDataBlock consumes body bytes from it. InitBeforeSending and
        /// ResetConnectionPartial empty it.
        /// </summary>
        protected internal byte[] FBuffer;
        protected internal TSBHTTPVersion FVersion;
        /// <summary>
        /// Caller-supplied header values (Accept, Content-Type, Authorization, cookies, custom
        /// headers and so on) read by SetUpHeaders on every request; its Username and Password are
        /// the fallback credentials when the URL carries none.
        /// </summary>
        protected internal TElHTTPRequestParams FRequestParameters;
        /// <summary>
        /// Outgoing header lines of the current request. SetUpHeaders clears and refills it,
        /// InitiateRequest adds body headers, ComposeRequest inserts the request line at index 0
        /// and the Cookie line at index 1, and InitiateRequest then serializes every line in order.
        /// </summary>
        protected internal TElStringList FRequestHeaders;
        /// <summary>
        /// Response header lines; cleared by InitBeforeSending before each pass and searched with
        /// GetHeaderByName and IsHeaderByValue for Location, Content-Type and the authentication
        /// challenges.
        /// </summary>
        protected internal TElStringList FResponseHeaders;
        protected internal TElStringList FRequestCookies;
        protected internal TElStringList FResponseCookies;
        protected internal string FHTTPProxyHost;
        protected internal int FHTTPProxyPort;
        protected internal string FHTTPProxyUsername;
        protected internal string FHTTPProxyPassword;
        /// <summary>
        /// Proxy authentication mode number. SetUpHeaders sends a Basic Proxy-Authorization header
        /// only for 1; HandleIncomingData groups 2 with the Digest challenge checks and 3 with the
        /// NTLM checks.
        /// </summary>
        protected internal int FHTTPProxyAuthentication;
        protected internal TElStringList FHTTPProxyRequestHeaders;
        /// <summary>
        /// Routes requests through FHTTPProxyHost:FHTTPProxyPort. Plain HTTP targets are sent to
        /// the proxy with the absolute URL as request target (InitiateRequest); HTTPS targets get
        /// the proxy as a web tunnel through GetWebTunnelSettings.
        /// </summary>
        protected internal bool FUseHTTPProxy;
        /// <summary>
        /// True when the parsed URL scheme is https or wss; set in InitiateRequest and used both
        /// for the base class Enabled flag and for choosing between direct proxy use and
        /// tunnelling.
        /// </summary>
        protected internal bool FUseEncryption;
        protected internal TSBHTTPVersion FServerVersion;
        /// <summary>
        /// Status code of the current response, which PerformRequest returns. HandleIncomingData
        /// branches on it for interim (1xx), redirect (301, 302, 303, 307, 308), no-body (204, 205,
        /// 304) and authentication (401, 407) handling.
        /// </summary>
        protected internal int FServerStatusCode;
        protected internal string FServerReasonPhrase;
        /// <summary>
        /// Set once a complete header block has been parsed. HandleIncomingData clears it again for
        /// 1xx responses other than 101 and 102 so the final response behind them is parsed too.
        /// </summary>
        protected internal bool FHeaderParsed;
        /// <summary>
        /// Offset in FBuffer where the body starts once the header is parsed; HandleIncomingData
        /// moves the bytes from here to index 0.
        /// </summary>
        protected internal int FContentStart;
        /// <summary>
        /// Declared body length, or -1 when none is known. HandleIncomingData ends the document
        /// once FPassedLength reaches a known length; HEAD, OPTIONS and length-less DELETE
        /// responses turn -1 into 0.
        /// </summary>
        protected internal long FContentLength;
        protected internal DateTime FDate;
        protected internal TElCustomSAMLAdapter FSAMLAdapter;
        protected internal bool FUseCompression;
        /// <summary>
        /// Decoder for a gzip or deflate content coding of the response body, applied in
        /// ProcessDataBlock after any transfer codings have been undone.
        /// </summary>
        protected internal TElHTTPCompressedProcessor FRespCompressedProcessor;
        /// <summary>
        /// Decoder used when gzip or deflate appears among the transfer codings; ProcessDataBlock
        /// throws if such a coding arrives while this processor is set up for neither.
        /// </summary>
        protected internal TElHTTPCompressedProcessor FRespTransCompressedProcessor;
        /// <summary>
        /// Encoder for request bodies; InitBeforeSending switches it to gzip or deflate when
        /// UseCompression is on and RequestCompressionLevel is above 0, and PerformExchange runs
        /// body buffers through it before chunk framing.
        /// </summary>
        protected internal TElHTTPCompressedProcessor FRequCompressedProcessor;
        /// <summary>
        /// Transfer codings of the current response in header order; DoDocumentEnd frees the list
        /// so the next response does not inherit it.
        /// </summary>
        protected internal TElStringList FTransferEncodings;
        /// <summary>
        /// Staging buffers for ProcessDataBlock: slot 0 holds raw undecoded input, slot k the
        /// output of decoding step k not yet consumed by the next step, and the last slot the fully
        /// decoded bytes. Because the steps write up to index FTransferEncodings.Count, the array
        /// needs one slot more than there are codings.
        /// </summary>
        protected internal byte[][] FTransferEncodingStates;
        /// <summary>
        /// When set, a transfer coding that neither the built-in decoders nor
        /// OnUnsupportedTransferEncoding handle is passed through undecoded instead of raising an
        /// error.
        /// </summary>
        protected internal bool FIgnoreUnknownTransferEncodings;
        /// <summary>
        /// True when the request body is pulled from OnDynamicDataNeeded instead of queued streams;
        /// Post(URL) and Put(URL, length) set it and PerformRequest clears it in its finally block.
        /// </summary>
        protected internal bool FReadUsingEvent;
        protected internal bool FChunked;
        /// <summary>
        /// True when the request body goes out chunked; InitiateRequest decides it per request and
        /// PerformExchange then frames each body buffer through FReqChunkedProcessor.
        /// </summary>
        protected internal bool FChunkedReq;
        protected internal TElHTTPChunkedProcessor FReqChunkedProcessor;
        protected internal TElHTTPChunkedProcessor FRespChunkedProcessor;
        /// <summary>
        /// Selects how SetUpHeaders chooses the Connection header and FCurrentKeepAlive.
        /// SetUpHeaders overwrites it with kapPreferKeepAlive whenever NTLM, Digest or Kerberos
        /// authentication is enabled.
        /// </summary>
        protected internal TSBHTTPKeepAlivePolicy FKeepAlivePolicy;
        /// <summary>
        /// Whether the connection should stay open after this response. PerformRequest closes it
        /// when false, PrepareAuthRetry closes before retrying, and HandleConnectionLost uses it to
        /// judge whether a peer close was a normal end.
        /// </summary>
        protected internal bool FCurrentKeepAlive;
        /// <summary>
        /// End-of-response flag. HandleIncomingData and HandleConnectionLost set it,
        /// PerformExchange loops until it is true, and InitBeforeSending and ResetConnectionPartial
        /// clear it.
        /// </summary>
        protected internal bool FEndOfDocument;
        /// <summary>
        /// Handled like FEndOfDocument at the end of HandleIncomingData: either one triggers stream
        /// disposal and the document-end callback.
        /// </summary>
        protected internal bool FFatalIOError;
        /// <summary>
        /// Host and port of the last pass; InitiateRequest closes an open connection when the next
        /// target differs.
        /// </summary>
        protected internal string FPrevHost;
        protected internal ushort FPrevPort;
        protected internal bool FNTLMAuth;
        protected internal bool FForceNTLMAuth;
        protected internal bool FDigestAuth;
        protected internal bool FKerberosAuth;
        /// <summary>
        /// Per-scheme retry counters for NTLM, Digest, Basic and Negotiate. HandleIncomingData
        /// compares them with small limits to skip challenge bodies and to stop retrying, and
        /// zeroes all four once a response has been fully handled.
        /// </summary>
        protected internal int FNTLMStep;
        protected internal int FDigestStep;
        protected internal int FBasicStep;
        protected internal int FNegotiateStep;
        /// <summary>
        /// Backing lists of AuthorizationRequest and ProxyAuthRequest; ResetAuth clears both at the
        /// start of every PerformRequest.
        /// </summary>
        protected internal TElStringList FDoAuthor;
        protected internal TElStringList FPDoAuthor;
        /// <summary>
        /// Authentication scheme preference list, filled by the constructor with NTLM, Digest and
        /// Negotiate in that order.
        /// </summary>
        protected internal TElStringList FAuthPrefs;
        protected internal bool FInAuth;
        /// <summary>
        /// True while an authentication round is in progress: InitiateRequest then announces
        /// Content-Length: 0 instead of the body, and PerformExchange sends only the request head.
        /// </summary>
        protected internal bool FMoreAuth;
        /// <summary>
        /// While set, HandleReadyData drops decoded body bytes. Set for authentication challenges
        /// that are about to be answered and for 204, 205 and 304 responses; cleared once the
        /// document ends.
        /// </summary>
        protected internal bool FSkipData;
        protected internal bool FUseOAuth2;
        /// <summary>
        /// Set when a redirect with a status other than 303 is followed for a POST, PUT or custom
        /// request. The sent streams are then kept instead of disposed, and PerformExchange calls
        /// ReturnSentStreams so the body can be replayed to the new location.
        /// </summary>
        protected internal bool FIntoDataRedirection;
        /// <summary>
        /// Phase of the current pass: csHandshake after InitBeforeSending, csRequest once
        /// connected, csResponse after all request bytes are out. PerformExchange waits up to 200
        /// ms per poll only in csResponse.
        /// </summary>
        protected internal TSBHTTPClientConnStage FConnStage;
        protected internal string FTargetHost;
        protected internal int FTargetPort;
        /// <summary>
        /// The URL requested in this pass, as handed to InitiateRequest; it is also the old URL
        /// reported to OnRedirection.
        /// </summary>
        protected internal string FURL;
        protected internal string FURLBase;
        protected internal string FURLBase2;
        /// <summary>
        /// Streams still to be sent for this request, in send order. InitiateRequest puts the
        /// serialized request head at index 0, ahead of any body streams the public methods queued.
        /// </summary>
        protected internal TSBObjectList FDataStreams;
        /// <summary>
        /// Streams already fully sent. MoveStreamsToSent fills it, and ReturnSentStreams moves body
        /// streams back so they can be resent after a redirect or an authentication challenge.
        /// </summary>
        protected internal TSBObjectList FSentStreams;
        /// <summary>
        /// Size of the buffer PerformExchange gathers outgoing bytes in; the setter ignores values
        /// of 0 or less.
        /// </summary>
        protected internal int FSendBufferSize;
        /// <summary>
        /// Target of a pending redirect or retry; while non-empty, PerformRequest requests it
        /// instead of the caller's URL.
        /// </summary>
        protected internal string FRelocationURL;
        /// <summary>
        /// Redirects followed so far in this call; compared with FMaxRedirections and reset by
        /// ResetConnectionComplete.
        /// </summary>
        protected internal int FRelocationCount;
        /// <summary>
        /// URL actually requested in the current pass; PrepareAuthRetry reuses it when
        /// AuthStickToLastURL is set.
        /// </summary>
        protected internal string FActualCurrURL;
        /// <summary>
        /// Redirect limit, where -1 means no limit; the constructor sets 10.
        /// </summary>
        protected internal int FMaxRedirections;
        protected internal bool FAuthStickToLastURL;
        /// <summary>
        /// Raw response body bytes consumed from FBuffer so far, compared with FContentLength to
        /// detect the end of a body with a declared length.
        /// </summary>
        protected internal long FPassedLength;
        /// <summary>
        /// True between DoDocumentBegin and DoDocumentEnd, so OnDocumentEnd fires only for a
        /// document whose beginning was reported.
        /// </summary>
        protected internal bool FDocumentStarted;
        protected internal TNotifyEvent FOnDocumentBegin;
        protected internal TNotifyEvent FOnDocumentEnd;
        /// <summary>
        /// Numeric method code as the public methods use it: 0 custom, 1 Get, 2 Post, 3 Head, 4
        /// Options, 5 Delete, 6 Trace, 7 Put. A 303 redirect can change it to 1 for the next pass.
        /// </summary>
        protected internal int FRequestMethod;
        protected internal int FRequestCompressionLevel;
        protected internal bool FRequestCompressionGZip;
        protected internal Stream FOutputStream;
        protected internal TSBDataEvent FOnData;
        protected internal TSBHTTPHeadersEvent FOnReceivingHeaders;
        protected internal TSBHTTPHeadersEvent FOnPreparedHeaders;
        protected internal TSBHTTPRedirectionEvent FOnRedirection;
        protected internal TSBHTTPCookieEvent FOnCookie;
        protected internal TSBProgressEvent FOnProgress;
        protected internal TSBDataEvent FOnSendData;
        protected internal TSBHTTPDynamicDataNeededEvent FOnDynamicDataNeeded;
        protected internal TSBHTTPUnsupportedTransferEncoding FOnUnsupportedTransferEncoding;
        /// <summary>
        /// Set when another pass is needed (redirect, authentication retry or the one silent
        /// reconnect); PerformRequest loops while it is true and CancelRequest clears it.
        /// </summary>
        protected internal bool FDoReconnect;
        protected internal byte[] FEndOfHeaderDelimiter;
        protected internal byte[] FHeaderElemDelimiter;
        /// <summary>
        /// Total bytes to upload, used for progress reports: request head length plus body size, or
        /// -1 when the body is chunked and its size is not known in advance.
        /// </summary>
        protected internal long FToUpload;
        protected internal long FDownloaded;
        protected internal long FUploaded;
        /// <summary>
        /// Credentials for this pass, taken URL-decoded from the URL's user-info or else from
        /// RequestParameters; SetUpHeaders builds Basic Authorization from them.
        /// </summary>
        protected internal string FCurUsername;
        protected internal string FCurPassword;
        /// <summary>
        /// Enables the Expect: 100-continue handshake for requests that send a body.
        /// </summary>
        protected internal bool FUse100Continue;
        /// <summary>
        /// True once InitiateRequest has added Expect: 100-continue; PerformExchange then waits for
        /// the interim response after each write.
        /// </summary>
        protected internal bool FUsing100Continue;
        /// <summary>
        /// Set when a 100 response arrives; it ends the wait in PerformExchange.
        /// </summary>
        protected internal bool F100ContinueReceived;
        /// <summary>
        /// When set, bodies of redirect responses are not passed to the SAML adapter, OnData or
        /// OutputStream.
        /// </summary>
        protected internal bool FSuppressRedirectionContent;
        /// <summary>
        /// When set, a URL fragment is kept on the request path and in resolved redirect locations
        /// instead of being dropped.
        /// </summary>
        protected internal bool FAllowHashSignInURL;
        /// <summary>
        /// Backs SSLEnabled: it picks the transport name handed to ParseURL and decides TLS when
        /// the URL has no known scheme.
        /// </summary>
        protected internal bool FSSLEnabled;
        /// <summary>
        /// Set once any request byte has been written; PerformRequest skips its silent reconnect
        /// after that, because part of the request may already have reached the server.
        /// </summary>
        protected internal bool FDataSentInRequest;
        protected internal TElCookieManager FCookieManager;
        protected internal TSBHTTPBeforeWebSocketClientUsedEvent FOnBeforeWebSocketClientUsed;
        protected internal TSBHTTPWebSocketConnectionEstablishedEvent FOnWebSocketConnectionEstablished;
        /// <summary>
        /// Cached parse of OutputStream as multipart; GetMultipartResponse rebuilds it when
        /// FParseResponse is set, and SetOutputStream frees it.
        /// </summary>
        protected internal TElHTTPMultipartReaderList FMultipartResponse;
        /// <summary>
        /// True when the cached multipart result is out of date; InitBeforeSending sets it and
        /// GetMultipartResponse clears it after parsing.
        /// </summary>
        protected internal bool FParseResponse;

        /// <summary>
        /// FreeAndNil takes a ref object, so a typed variable cannot be passed directly; the value
        /// goes through an object local and whatever FreeAndNil leaves there is cast back into the
        /// caller's variable.
        /// </summary>
        private static void FreeObject<T>(ref T Obj) where T : class
        {
            object Tmp = Obj;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            Obj = (T)Tmp;
        }

        /// <summary>
        /// Initiates the request and sends it.
        /// </summary>
        /// <param name="Method">The method to use.</param>
        /// <param name="URL">The URL to request.</param>
        /// <returns>The HTTP result code.</returns>
        protected internal int PerformRequest(int Method, string URL)
        {
            // Each pass builds the request (InitiateRequest), resets receive state, connects if
            // needed and runs PerformExchange; passes repeat while FDoReconnect is set, so
            // redirects and authentication retries finish inside one call. Any exception closes
            // the connection unless the connect step already did, and the queued streams are freed
            // whatever the outcome.
            var AThis = this;
            // Every Dumper block in this class writes diagnostics only when a dumper is installed
            // and its level is not dlNoDump; none of them changes request state.
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", "Method: " + SBStrUtils.__Global.IntToStr(Method));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest",
                    "URL: " + URL);
            }
            SBUtils.__Global.CheckLicenseKey();

            // The request is refused before any network work when a license key is set and
            // SwSPackageIncluded is false for both package numbers checked here.
            if (SBUtils.__Global.SwSLicenseKeySet() && 
                ((!SBUtils.__Global.SwSPackageIncluded(11)) && 
                    (!SBUtils.__Global.SwSPackageIncluded(12))))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

            // A new call starts with cleared redirect, 100-continue and authentication state;
            // ResetAuth also empties both challenge lists.
            FDocumentStarted = false;
            AThis.ResetConnectionComplete();
            AThis.ResetAuth();

            var URL2 = URL;
            int ExchangeResult = 0;
            // AutoConnMade records whether the pass reused an already open connection, and
            // EffReconnect whether the one silent retry has been spent.
            bool AutoConnMade = false;
            bool EffReconnect = false;
            FRequestMethod = Method;
            bool NetworkError = false;
            string tmp1;
            SBHTTPSCommon.TElHTTPSClientParams SubscriptionAllowedParams;
            int Result = -1;
            try
            {
                try
                {
                    // Each iteration is one request/response exchange. HandleIncomingData,
                    // PrepareAuthRetry and the SAML adapter ask for another one by setting
                    // FDoReconnect, with FRelocationURL naming the new target.
                    do
                    {
                        Result = -1;
                        // A pending redirect or retry target takes precedence over the caller's
                        // URL; otherwise the trimmed caller URL is used.
                        if (!(SBStrUtils.__Global.StringIsEmpty(FRelocationURL)))
                            URL2 = FRelocationURL;
                        else
                            URL2 = SBStrUtils.__Global.StringTrim(URL);
                        FActualCurrURL = URL2;
                        // Anything already readable on a connection about to carry a new request
                        // cannot belong to that request, so the connection is dropped quietly and
                        // reopened below.
                        if ((AThis.Active) && (FSocket.CanReceive(0)))
                            AThis.CloseQuietly();
                        // The request is composed and queued before the receive state is reset;
                        // InitBeforeSending also leaves FConnStage at csHandshake until the
                        // connection is known to be up.
                        InitiateRequest(FRequestMethod, URL2);
                        AThis.InitBeforeSending();
                        AutoConnMade = AThis.Active;
                        FDoReconnect = false;
                        // Connect failures are rewrapped as EElHTTPSConnectionShutdownError
                        // carrying the underlying error code, and NetworkError tells the outer
                        // handler that Close has already been called.
                        if (!AThis.Active)
                        {
                            try
                            {
                                Open();
                            }
                            catch (EElSSLClientConnectionLostError E)
                            {
                                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", E);
                                Close(true);
                                NetworkError = true;
                                throw new EElHTTPSConnectionShutdownError(100353, "Connection failed due to error %d", E.ErrorCode);
                            }
                            catch (EElSimpleSSLClientError E)
                            {
                                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", E);
                                Close(true);
                                NetworkError = true;
                                // Certificate validation failures get a message of their own; both
                                // cases use the same outer error code.
                                if (SBSSLCommon.__Global.IsCertificateValidationError(E.ErrorCode))
                                    tmp1 = "TLS certificate validation failed: error %d; the connection will be terminated";
                                else
                                    tmp1 = "Connection failed due to error %d";
                                throw new EElHTTPSConnectionShutdownError(100353, tmp1, E.ErrorCode);
                            }
                        }
                        FConnStage = TSBHTTPClientConnStage.csRequest;
                        // Remembering the target lets the next InitiateRequest detect a host or
                        // port change and close this connection.
                        FPrevHost = FTargetHost;
                        FPrevPort = (ushort)FTargetPort;
                        // Zero means the exchange finished or stopped normally; any other value is
                        // the error code reported by the transport.
                        ExchangeResult = AThis.PerformExchange();
                        if (ExchangeResult != 0)
                        {
                            // A reused connection may have been closed by the server while idle.
                            // If nothing of this request was written yet, the pass is repeated
                            // once on a fresh connection: a dead reused connection on the first
                            // try sets EffReconnect and loops, while a second failure or any
                            // failure after bytes were sent ends the loop.
                            if (AutoConnMade && (!EffReconnect) && (!(FDataSentInRequest)))
                            {
                                EffReconnect = true;
                                AThis.ResetConnectionPartial();
                                FDoReconnect = true;
                                continue;
                            }
                            break;
                        }

                        // Without a parsed header Result stays -1, which is turned into an
                        // exception after the loop.
                        if (FHeaderParsed)
                        {
                            Result = FServerStatusCode;
                        }
                        // The connection is closed when no keep-alive was agreed; otherwise only
                        // the per-pass state is reset when another pass follows, or all of it when
                        // the call is done.
                        if ((!FCurrentKeepAlive) && (AThis.Active))
                            Close(false);
                        else if (FDoReconnect)
                            AThis.ResetConnectionPartial();
                        else
                            AThis.ResetConnectionComplete();
 
                        // The SAML adapter sees the client state after each exchange and may
                        // change FDoReconnect, FRelocationURL, the method and the content fields
                        // through ApplySAMLParams, which is why it runs before the loop condition
                        // is evaluated.
                        if (FSAMLAdapter != null)
                        {           
                            SubscriptionAllowedParams = new SBHTTPSCommon.TElHTTPSClientParams();
                            try
                            {
                                AThis.CreateSAMLParams(SubscriptionAllowedParams);
                                FSAMLAdapter.HandlePerformExchange(SubscriptionAllowedParams);
                                AThis.ApplySAMLParams(SubscriptionAllowedParams);
                            }
                            finally
                            {
                                FreeObject(ref SubscriptionAllowedParams);
                            }
                        }
                    }
                    while (FDoReconnect);
                    // No status code means either a transport error from PerformExchange or an
                    // exchange that ended without any response header; both surface as exceptions.
                    if (Result == -1)
                    {
                        if (ExchangeResult != 0)
                            throw new EElSSLClientConnectionLostError(100363, "Connection lost due to error %d", ExchangeResult);

                        throw new EElHTTPSConnectionShutdownError(100363, "Connection lost due to error %d", 100354);
                    }
                }
                finally
                {
                    // Runs on success and failure: queued stream wrappers are freed and
                    // event-driven body mode ends, so the next call starts from its own settings.
                    AThis.FreeDataStreams();
                    FReadUsingEvent = false;
                    URL2 = "";
                }
            }
            catch
            {
                // Closes the connection for any failure the connect step did not already close
                // for, then rethrows the original exception.
                if (!NetworkError)
                    Close(true);
                throw;
            }

            return Result;
        }

        protected internal void DataRequestSent()
        {
        }

        /// <summary>
        /// Prepares variables for data sending/receiving.
        /// </summary>
        protected internal void InitBeforeSending()
        {
            var AThis = this;

            // Clears everything describing the previous response: header flag, transfer counters,
            // receive buffer, response headers and cookies, and the body offset in the buffer.
            FHeaderParsed = false;
            FDownloaded = 0;
            FUploaded = 0;

            FContentStart = 0;
            // -1 marks the body length as unknown until the response header gives one.
            FContentLength = -1;
            SBUtils.__Global.SetLength(ref FBuffer, 0);

            FResponseHeaders.Clear();
            FResponseCookies.Clear();

            FPassedLength = 0;
            FFatalIOError = false;
            FChunked = false;

            // The request chunker is initialised with true and the response chunker with false,
            // the same arguments the constructor uses for the encoding and decoding side; all
            // three compression processors drop state left from an earlier body.
            FReqChunkedProcessor.Initialize(true);
            FRespChunkedProcessor.Initialize(false);
            FRespCompressedProcessor.Reset();
            FRespTransCompressedProcessor.Reset();
            FRequCompressedProcessor.Reset();

            // Request compression is set up only when UseCompression is on and the level is above
            // 0; RequestCompressionGZip picks gzip, otherwise deflate. InitiateRequest reads these
            // flags to force chunked transfer.
            if ((AThis.UseCompression) && (AThis.RequestCompressionLevel > 0))
            {
                FRequCompressedProcessor.Initialize(true);
                if (FRequestCompressionGZip)
                    FRequCompressedProcessor.Gzipped = true;
                else
                    FRequCompressedProcessor.Deflated = true;
                FRequCompressedProcessor.CompressionLevel = AThis.RequestCompressionLevel;
            }

            FEndOfDocument = false;
            FPassedLength = 0;
            // The redirect target and the 100-continue flag belong to one pass only;
            // FParseResponse marks any cached multipart result as stale.
            FRelocationURL = "";
            F100ContinueReceived = false;
            FParseResponse = true;
            FConnStage = TSBHTTPClientConnStage.csHandshake;
        }

        protected internal void FreeAfterReceiving()
        {
        }

        /// <summary>
        /// Initializes temporary storage used when calculating transfer encodings.
        /// </summary>
        /// <param name="Count">The number of states.</param>
        protected internal void InitTransferEncodingStates(int Count)
        {
            // Each slot starts as an empty array so ProcessDataBlock can append with
            // SBConcatArrays. Count has to be one more than the number of transfer codings, since
            // ProcessDataBlock writes to the slot after the last decoding step; a Count of 0
            // leaves no slots.
            SBUtils.__Global.SetLength(ref FTransferEncodingStates, Count);
            int tmp1;
            if (FTransferEncodingStates != null)
                tmp1 = FTransferEncodingStates.Length;
            else
                tmp1 = 0;
            for (var I = 0; I < tmp1; I++)
                FTransferEncodingStates[I] = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Composes the request.
        /// </summary>
        /// <param name="Method">The request method</param>
        /// <param name="Path">The URL path to use.</param>
        protected internal void ComposeRequest(int Method, string Path)
        {
            // Adds the request line and the Cookie line to the headers SetUpHeaders and
            // InitiateRequest have already prepared, so it has to run after both.
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "Method: " + SBStrUtils.__Global.IntToStr(Method));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "Path: " + Path);
            }
            string Cookies;
            int Format;
            string Request1, Request2;
            // Code 0 takes the verb from FCustomRequestMethod; any other code indexes
            // HTTPCommandStrings at Method - 1, so code 1 reads entry 0.
            if (Method != 0)
                Request2 = SBHTTPSConstants.__Global.HTTPCommandStrings[Method - 1];
            else
                Request2 = FCustomRequestMethod;
            // The request line has the form "<verb> <path> <version>"; the path passes through
            // SafePath and the version text comes from HTTPVersionStrings at the FVersion index.
            Request1 = Request2 + " " + __Global.SafePath(Path) + " " + SBHTTPSConstants.__Global.HTTPVersionStrings[(int)FVersion];
            // Index 0 puts the request line before every header when InitiateRequest writes the
            // list out in order.
            AThis.RequestHeaders.Insert(0, Request1);
            SBUtils.__Global.ReleaseString(ref Request1);
            SBUtils.__Global.ReleaseString(ref Request2);

            // The cookie line combines the cookie manager, RequestParameters and RequestCookies;
            // the Format it returns is not used here.
            Cookies = AThis.AGetRequestCookies(Path, out Format);
            int tmp1;
            if (Cookies != null)
                tmp1 = Cookies.Length;
            else
                tmp1 = 0;
            // An empty result adds no line; otherwise the complete "Cookie: ..." line goes right
            // after the request line.
            if (tmp1 > 0)
            {
                AThis.RequestHeaders.Insert(1, Cookies);
                SBUtils.__Global.ReleaseString(ref Cookies);
            }
        }

        /// <summary>
        /// Frees each TElDataStream wrapper still queued and empties the list; PerformRequest calls
        /// it in its finally block. This method does not read FreeOnSent.
        /// </summary>
        protected internal void FreeDataStreams()
        {
            if ((FDataStreams != null) && (FDataStreams.Count > 0))
            {
                for (var i = 0; i < FDataStreams.Count; i++)
                {
                    if (FDataStreams[i] is TElDataStream)
                    {
                        var T = FDataStreams[i] as TElDataStream;
                        FreeObject(ref T);
                    }
                }
                FDataStreams.Clear();
            }
        }

        /// <summary>
        /// Moves queued streams to FSentStreams and can free the sent ones. ForceToSent moves every
        /// queued stream, otherwise only those read to the end. PerformExchange calls it with
        /// (false, false) after each finished stream; end-of-response and error paths use (true,
        /// true), and a body redirect uses (true, false) to keep the streams for replay.
        /// </summary>
        protected internal void MoveStreamsToSent(Boolean ForceToSent, Boolean DisposeSent)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "ForceToSent: " + SBUtils.__Global.SBBoolToStr(ForceToSent));

                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "DisposeSent: " + SBUtils.__Global.SBBoolToStr(DisposeSent));
            }
            TElDataStream T;
            int i = 0;
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // stream into the current slot; with two finished streams both are moved while i stays
            // 0.
            while (i < FDataStreams.Count)
            {
                T = FDataStreams[i] as TElDataStream;
                if ((ForceToSent) || (T.Stream.Position == T.Stream.Length))
                {
                    FDataStreams.RemoveAt(i);
                    FSentStreams.Add(T);
                }
                else
                    i++;
            }

            if (DisposeSent)
            {
                for (i = 0; i < FSentStreams.Count; i++)
                {
                    T = FSentStreams[i] as TElDataStream;

                    // Only wrappers marked FreeOnSent close the stream they hold; the Stream
                    // reference is cleared before the wrapper is freed in every case.
                    if (T.FreeOnSent)
                        T.Stream.Close();

                    T.Stream = null;
                    FreeObject(ref T);
                    FSentStreams[i] = null;
                }
                FSentStreams.Clear();
            }
        }

        protected internal Stream CreateFieldsStream(TElStringList Fields)
        {
            Stream Result = null;

            return Result;
        }

        /// <summary>
        /// Builds one multipart/form-data part as text: the boundary line, a Content-Disposition
        /// line naming the field, an empty line, the value and a closing CRLF. For Name "a", Value
        /// "1" and boundary B the result is "B\r\nContent-Disposition: form-data;
        /// name=\"a\"\r\n\r\n1\r\n". Name and value are inserted as given, without charset
        /// encoding.
        /// </summary>
        protected internal String EncodeFormData(string Name, string Value, string Boundary)
        {
            String Result;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Name: " + Name);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Value: " + Value);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Boundary: " + Boundary);
            }
            Result = String.Format("{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", Boundary, Name,
                Value);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData",
                    "Result: " + Result);
            }
            return Result;
        }

        /// <summary>
        /// Splits a form field entry with StringSplitPV. When StringSplitPV finds no value,
        /// ValueExists is false and the whole entry becomes the name; PostWebForm then treats the
        /// value as empty.
        /// </summary>
        protected internal void SplitParam(string Param, ref string ParamName, ref string ParamValue,
            ref Boolean ValueExists)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "Param: " + Param);
            }
            ValueExists = SBStrUtils.__Global.StringSplitPV(Param, out ParamName, out ParamValue);
            if (!ValueExists)
                ParamName = Param;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ParamName: " + ParamName);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ParamValue: " + ParamValue);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ValueExists: " + SBUtils.__Global.SBBoolToStr(ValueExists));
            }
        }

        /// <summary>
        /// Puts all needed additional headers into the Request field.
        /// </summary>
        protected internal void SetUpHeaders()
        {
            // Rebuilds the request header list from RequestParameters and the client settings. It
            // runs inside InitiateRequest after the URL is parsed, because Host, the credentials
            // and the keep-alive choice depend on the parsed target; InitiateRequest adds body
            // headers afterwards and ComposeRequest the request line.
            var AThis = this;

            // Starting from an empty list keeps headers of the previous request, its request line
            // included, out of this one.
            FRequestHeaders.Clear();
            if (!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Accept)))
                AThis.SetRequestHeader("Accept", FRequestParameters.Accept);

            if (!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.AcceptCharset)))
                AThis.SetRequestHeader("Accept-Charset", FRequestParameters.AcceptCharset);

            if (!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.AcceptLanguage)))
                AThis.SetRequestHeader("Accept-Language", FRequestParameters.AcceptLanguage);

            // Content-Type is only sent with method codes 2 (Post), 7 (Put) and 0 (custom), the
            // ones that carry a body here.
            if ((!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.ContentType))) &&
                ((FRequestMethod == 2) ||
                 (FRequestMethod == 7) ||
                 (FRequestMethod == 0)))

                AThis.SetRequestHeader("Content-Type", FRequestParameters.ContentType);

            // An explicit length from RequestParameters is written here; when it is -1,
            // InitiateRequest chooses between a computed Content-Length and chunked transfer.
            if (FRequestParameters.ContentLength != -1)
                AThis.SetRequestHeader("Content-Length", SBStrUtils.__Global.IntToStr(FRequestParameters.ContentLength));

            if ((FRequestParameters.ContentRangeStart >= 0) && (FRequestParameters.ContentRangeEnd > 0))
            {
                var tmp1 = "bytes " + SBStrUtils.__Global.IntToStr(FRequestParameters.ContentRangeStart) + "-" +
                           SBStrUtils.__Global.IntToStr(FRequestParameters.ContentRangeEnd) + "/";

                if (FRequestParameters.ContentRangeFullSize == -1)
                    tmp1 = tmp1 + "*";

                else
                    tmp1 = tmp1 + SBStrUtils.__Global.IntToStr(FRequestParameters.ContentRangeFullSize);
                AThis.SetRequestHeader("Content-Range", tmp1);
                tmp1 = "";
            }

            // A Date header is only sent when RequestParameters.Date differs from new DateTime(0).
            if (!(DateTime.Equals(FRequestParameters.Date, new DateTime(0))))
                AThis.SetRequestHeader("Date",
                    SBHTTPSCommon.TElHTTPUtils.DateTimeToHTTPTime(FRequestParameters.Date));

            // An explicit Host value wins. Otherwise the port is appended only when it differs
            // from the default of the transport in use: with TLS off, port 8080 gives "host:8080"
            // and 80 gives "host"; with TLS on, 443 gives "host". Enabled has already been set by
            // InitiateRequest.
            if ((!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Host))))
                AThis.SetRequestHeader("Host", FRequestParameters.Host);

            else if (((!AThis.Enabled) && (FTargetPort != 80)) || ((AThis.Enabled) && (FTargetPort != 443)))
                AThis.SetRequestHeader("Host", FTargetHost + ":" + SBStrUtils.__Global.IntToStr(FTargetPort));

            else
                AThis.SetRequestHeader("Host", FTargetHost);

            if ((!(SBStrUtils.__Global.StringIsEmpty(FRequestParameters.From))))
                AThis.SetRequestHeader("From", FRequestParameters.From);

            // Precedence: an explicit Authorization value, then a Bearer token from
            // RequestParameters.Password when UseOAuth2 is set, then Basic from the current
            // credentials. With NTLM or Digest enabled, Basic is withheld until FBasicStep has
            // been raised, i.e. until the server has offered Basic in a challenge.
            if ((FRequestParameters.Authorization != null) && (FRequestParameters.Authorization.Length != 0))
                AThis.SetRequestHeader("Authorization", FRequestParameters.Authorization);

            else if (FUseOAuth2 && (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Password)))
                AThis.SetRequestHeader("Authorization", "Bearer " + FRequestParameters.Password);
            
            else if (((FCurUsername != null && FCurUsername.Length != 0) || (FCurPassword != null && FCurPassword.Length != 0)) &&
                         !((FNTLMAuth || FDigestAuth) && FBasicStep == 0))
                AThis.SetRequestHeader("Authorization",
                    "Basic " + AThis.EncodeUsername(FCurUsername, FCurPassword));

            // Basic Proxy-Authorization is added only in proxy authentication mode 1, with a
            // non-empty proxy username and the proxy in use.
            if ((!SBStrUtils.__Global.StringIsEmpty(FHTTPProxyUsername)) && (AThis.UseHTTPProxy) && (FHTTPProxyAuthentication == 1))
                AThis.SetRequestHeader("Proxy-Authorization", "Basic " + AThis.EncodeUsername(FHTTPProxyUsername, FHTTPProxyPassword));

            if ((!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Referer)))
                AThis.SetRequestHeader("Referer", FRequestParameters.Referer);

            // Without a caller-supplied User-Agent the value from HTTPGetUserAgent is sent.
            if ((!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.UserAgent)))
                AThis.SetRequestHeader("User-Agent", FRequestParameters.UserAgent);

            else
                AThis.SetRequestHeader("User-Agent", __Global.HTTPGetUserAgent());

            // Advertises gzip and deflate whenever UseCompression is on; responses in either
            // coding are decoded in ProcessDataBlock.
            if (AThis.UseCompression)
                AThis.SetRequestHeader("Accept-Encoding", "gzip, deflate");
            // The follow-up requests of these schemes are meant to reuse the connection
            // (PrepareAuthRetry only closes when FCurrentKeepAlive is false), so keep-alive is
            // forced; this overwrites the stored policy, which KeepAlivePolicy then reports.
            if (FNTLMAuth || FDigestAuth || FKerberosAuth)
                FKeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;

            // An explicit Connection value is sent unchanged, and on this branch FCurrentKeepAlive
            // keeps whatever value the previous request left.
            if ((!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Connection)))
                AThis.SetRequestHeader("Connection", FRequestParameters.Connection);

            else
            {
                // kapStandardDefined sends Close for HTTP/1.0 and keep-alive otherwise;
                // kapRelyOnServer sends no header and assumes keep-alive except for HTTP/1.0;
                // kapPreferKeepAlive and kapKeepAlivesDisabled send keep-alive and Close
                // regardless of version.
                switch (FKeepAlivePolicy)
                {
                    case TSBHTTPKeepAlivePolicy.kapStandardDefined:
                        {
                            if (FVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
                            {
                                AThis.SetRequestHeader("Connection", "Close");
                                FCurrentKeepAlive = false;
                            }
                            else
                            {
                                AThis.SetRequestHeader("Connection", "keep-alive");
                                FCurrentKeepAlive = true;
                            }
                            break;
                        }
                    case TSBHTTPKeepAlivePolicy.kapRelyOnServer:
                        {
                            if (FVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
                                FCurrentKeepAlive = false;
                            else
                                FCurrentKeepAlive = true;
                            break;
                        }
                    case TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
                        {
                            AThis.SetRequestHeader("Connection", "keep-alive");
                            FCurrentKeepAlive = true;
                            break;
                        }
                    case TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
                        {
                            AThis.SetRequestHeader("Connection", "Close");
                            FCurrentKeepAlive = false;
                            break;
                        }
                }
            }

            if ((!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.IfMatch)))
                AThis.SetRequestHeader("If-Match", FRequestParameters.IfMatch);

            if ((!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.IfNoneMatch)))
                AThis.SetRequestHeader("If-None-Match", FRequestParameters.IfNoneMatch);

            // Custom headers are merged last, so MergeHeaders sees every header built above.
            if (FRequestParameters.CustomHeaders.Count > 0)
                SBHTTPSCommon.TElHTTPUtils.MergeHeaders(FRequestParameters.CustomHeaders, FRequestHeaders);
        }

        /// <summary>
        /// Processes a block of received body data, decoding transfer and content encodings.
        /// </summary>
        /// <param name="Buffer">Data read.</param>
        /// <param name="NoMoreData">Set when the end of the body has been reached.</param>
        protected internal void ProcessDataBlock(ref byte[] Buffer, ref Boolean NoMoreData)
        {
            // Turns raw body bytes from FBuffer into application data: transfer codings are undone
            // in reverse order of their listing, then a gzip or deflate content coding, and the
            // result goes to HandleReadyData. Bytes a decoder cannot use yet stay in
            // FTransferEncodingStates for the next call. Bodies without a transfer coding do not
            // set NoMoreData here and end through FContentLength or a connection close instead.
            var AThis = this;
            byte[] Buffer1 = null, Buffer2 = null;

            int ActualCount, ByteCount = 0;
            int tmp2;
            Boolean MoreData;
            TElHTTPEncodingProcessor EncProc = null;

            // An empty block changes nothing, including NoMoreData.
            if (((Buffer != null) ? Buffer.Length : 0) == 0)
                return;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", "Buffer:");

                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", 
                    Buffer, 0, (Buffer!=null?Buffer.Length:0));
            }

            // transenc selects the staged multi-step path, and decomp adds the content-coding step
            // after it.
            var transenc = (FTransferEncodings != null && FTransferEncodings.Count > 0);
            var decomp = (FRespCompressedProcessor.Gzipped) || (FRespCompressedProcessor.Deflated);
            var isfinal = false;

            if (transenc)
            {
                // New raw bytes enter at slot 0, behind any bytes left over from the previous
                // call.
                FTransferEncodingStates[0] = SBUtils.__Global.SBConcatArrays(FTransferEncodingStates[0], Buffer);
                var StateIndex = 1;
                // Transfer-Encoding lists codings in the order they were applied, so decoding
                // starts with the last entry. For "gzip, chunked" the chunked decoder reads slot 0
                // into slot 1, then the gzip decoder reads slot 1 into slot 2.
                for (var i = FTransferEncodings.Count - 1; i >= 0; i--)
                {
                    Buffer2 = FTransferEncodingStates[StateIndex - 1];

                    tmp2 = ((Buffer2 != null) ? Buffer2.Length : 0);
                    
                    ActualCount = tmp2;
                    if (SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "CHUNKED"))
                    {
                        // Each decoder reports in ByteCount how much input it consumed and sets
                        // isfinal when it sees the end of the encoded data.
                        Buffer1 = FRespChunkedProcessor.DecodeData(Buffer2, 0, ActualCount, ref ByteCount, ref isfinal);
                    }
                    else if (SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "GZIP") || SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "DEFLATED"))
                    {
                        if (FRespTransCompressedProcessor.Gzipped || FRespTransCompressedProcessor.Deflated)
                            Buffer1 = FRespTransCompressedProcessor.DecodeData(Buffer2, 0, ActualCount, ref ByteCount, ref isfinal);
                        else
                            throw new EElHTTPSClientError(100362, "Error while decoding response Transfer-Encoding");
                    }
                    else
                    {
                        // Unknown codings first go to OnUnsupportedTransferEncoding, which may
                        // supply a processor; failing that, IgnoreUnknownTransferEncodings passes
                        // the bytes through unchanged and counts them all as consumed, and
                        // otherwise the response is rejected.
                        var Handled = false;
                        AThis.DoUnsupportedTransferEncoding(FTransferEncodings[i], ref EncProc, ref Handled);
                        if (Handled && (EncProc != null))
                        {
                            Buffer1 = EncProc.DecodeData(Buffer2, 0, ActualCount, ref ByteCount, ref isfinal);
                        }
                        else if (FIgnoreUnknownTransferEncodings)
                        {
                            Buffer1 = SBStrUtils.__Global.SBCopy(Buffer2);
                            var tmp3 = Buffer2;
                            ByteCount = (tmp3 != null ? tmp3.Length : 0);
                        }
                        else
                            throw new EElHTTPSClientError(100361, "Unknown encoding in Transfer-Encoding header");
                    }
                    // Unconsumed input is shifted to the front and kept; 10 input bytes of which 7
                    // were consumed leave the last 3 in the slot for the next call.
                    if (ByteCount < ActualCount)
                    {
                        SBUtils.__Global.SBMove(Buffer2, ByteCount, Buffer2, 0, ActualCount - ByteCount);
                        SBUtils.__Global.SetLength(ref Buffer2, ActualCount - ByteCount);
                    }
                    else
                        SBUtils.__Global.SetLength(ref Buffer2, 0);

                    FTransferEncodingStates[StateIndex - 1] = Buffer2;
                    // The step's output is appended to the next slot, which is the input of the
                    // next step or the final result.
                    FTransferEncodingStates[StateIndex] = SBUtils.__Global.SBConcatArrays(FTransferEncodingStates[StateIndex], Buffer1);
                    StateIndex++;

                    // Once the raw bytes sit in slot 0 the caller's buffer is emptied, so
                    // HandleIncomingData counts the whole block as consumed in FPassedLength.
                    if (i == FTransferEncodings.Count - 1)
                        SBUtils.__Global.SetLength(ref Buffer, 0);
                }
            }

            if (transenc)
            {
                // The fully decoded bytes are taken from the last slot, and that slot is emptied
                // for the next call.
                Buffer1 = FTransferEncodingStates[FTransferEncodingStates.Length - 1];
                FTransferEncodingStates[FTransferEncodingStates.Length - 1] = SBUtils.__Global.EmptyArray();
            }
            else
                Buffer1 = Buffer;

            // Nothing decoded yet: the only news is whether the transfer decoder saw the end.
            if (((Buffer1 != null) ? Buffer1.Length : 0) == 0)
            {
                NoMoreData = isfinal;
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID, 
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", 
                        "NoMoreData: " + SBUtils.__Global.SBBoolToStr(NoMoreData));
                }
                return;
            }

            // Without a content decoder MoreData stays true, so the result depends on isfinal
            // alone; with one, DecodeData reports through MoreData as well.
            MoreData = !decomp;
            if (decomp)
            {
                Buffer2 = Buffer1;
                tmp2 = ((Buffer2 != null) ? Buffer2.Length : 0);
                
                ActualCount = tmp2;
                Buffer1 = FRespCompressedProcessor.DecodeData(Buffer2, 0, ActualCount, ref ByteCount, ref MoreData);
                // Without transfer codings the content decoder reads straight from the caller's
                // buffer, which is then emptied whatever ByteCount says.
                if (!(transenc))
                {
                    SBUtils.__Global.SetLength(ref Buffer, 0);
                }
            }
            var tmp4 = Buffer1;
            if (((tmp4 != null ) ? tmp4.Length : 0) > 0)
                AThis.HandleReadyData(Buffer1);

            // Plain bodies are handed over whole, so the buffer is emptied and FPassedLength grows
            // by the full block.
            if ((!decomp) && (!(transenc)))
            {
                SBUtils.__Global.SetLength(ref Buffer, 0);
            }
            // Both must hold: the transfer decoder's final flag and the MoreData value left by the
            // content step.
            NoMoreData = (isfinal) && (MoreData);
            SBUtils.__Global.ReleaseArray(ref Buffer2);
            SBUtils.__Global.ReleaseArray(ref Buffer1);

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", 
                    "NoMoreData: " + SBUtils.__Global.SBBoolToStr(NoMoreData));
            }
        }

        /// <summary>
        /// Returns base64 of "user:password", the Basic credential form; "a" and "b" give "YTpi".
        /// Null parts become empty strings in the concatenation.
        /// </summary>
        protected internal String EncodeUsername(string AUsername, string APassword)
        {
            String Result;
            Result = SBEncoding.__Global.Base64EncodeString(AUsername + ":" + APassword, false);
            return Result;
        }

        /// <summary>
        /// Returns a header parameter value unchanged when every character lies in 32..126,
        /// otherwise as an encoded word "=?charset?b?base64?=". Charset selects the byte encoding,
        /// with null or empty meaning UTF-8, so "é" becomes "=?utf-8?b?w6k=?=". A null Value passes
        /// the check and comes back null.
        /// </summary>
        protected internal String EncodeFieldValue(string Value, string Charset)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Value: " + Value);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Charset: " + Charset);
            }
            bool nice = true;
            int tmp1;
            if (Value != null)
                tmp1 = Value.Length;
            else
                tmp1 = 0;
            for (var i = 0; i < tmp1; i++)
            {
                // A single character outside printable ASCII switches the whole value to the
                // encoded form.
                if ((Value[i] < 32) || (Value[i] > 126))
                {
                    nice = false;
                    break;
                }
            }

            if (nice)
            {
                var Result = Value;
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Result: " + Result);
                }
                return Result;
            }
            else
            {
                byte[] Bytes;
                string Set;
                Boolean tmp2;
                if (Charset != null)
                    tmp2 = Charset.Length == 0;
                 else
                    tmp2 = true;
                if (tmp2)
                {
                    Bytes = SBStrUtils.__Global.StrToUTF8(Value);
                    Set = "utf-8";
                }
                else
                {
                    Bytes = SBStrUtils.__Global.EncodeString(Value, Charset);
                    Set = Charset;
                }
                var Result = "=?" + Set + "?b?" + SBEncoding.__Global.Base64EncodeArray(Bytes, false) + "?=";
                SBUtils.__Global.ReleaseArray(ref Bytes);
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Result: " + Result);
                }
                return Result;
            }
        }

        /// <summary>
        /// Called by HandleIncomingData once a response is complete, before the authentication
        /// retry checks; it leaves FInAuth equal to FMoreAuth.
        /// </summary>
        protected internal void AuthHeaderLoaded()
        {
            var AThis = this;
            // there are leading-space-separated values, e.g. Basic or Digest, not space in the first data item
            if ((((AThis.AuthorizationRequest.Count > 0) &&
                (SBStrUtils.__Global.StringIndexOf(AThis.AuthorizationRequest[0], ' ') < 0)) ||
                ((AThis.ProxyAuthRequest.Count > 0) && (SBStrUtils.__Global.StringIndexOf(AThis.ProxyAuthRequest[0], ' ') < 0))) &&
                FInAuth)
                FInAuth = false;
            FInAuth = FMoreAuth;
        }

        /// <summary>
        /// Is called when data is received from the TCP connection.
        /// </summary>
        /// <param name="Sender">This TElHTTPSClient object.</param>
        /// <param name="Buffer">The data.</param>
        protected internal override void HandleIncomingData(Object Sender, byte[] Buffer)
        {
            // Receive handler, called by the transport and, with an empty buffer, by
            // PerformExchange. It appends bytes to FBuffer, parses the header when needed, handles
            // interim, redirect and authentication statuses, feeds body bytes to ProcessDataBlock
            // and decides when the document has ended. An empty call still runs the end checks on
            // what was already received.
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "Buffer:");

                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", 
                    Buffer, 0, (Buffer!=null?Buffer.Length:0));
            }

            // Records the time of the last receive in FLastOpTick.
            FLastOpTick = SBUtils.__Global.GetTickCount();

            int tmp1;
            if (Buffer != null)
                tmp1 = Buffer.Length;
            else
                tmp1 = 0;
            var I = tmp1;
            int tmp2;
            if (I > 0)
            {
                FBuffer = SBUtils.__Global.SBConcatArrays(FBuffer, Buffer);

                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID, 
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", 
                        "FHeaderParsed: " + SBUtils.__Global.SBBoolToStr(FHeaderParsed));

                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID, 
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", 
                        "FServerStatusCode: " + SBStrUtils.__Global.IntToStr(FServerStatusCode));
                }

                // The header is parsed again while an interim response is current, so the final
                // header behind a 1xx one is found in the same buffer.
                if ((!(FHeaderParsed)) || (FServerStatusCode < 200))
                {
                    AThis.ParseHeader(FBuffer);
                    if (FHeaderParsed)
                    {
                        string URL;
                        Boolean NewRequ;
                        Boolean NeedResponseBody;
                        // Interim responses other than 101 and 102 (a 100 Continue, for one) clear
                        // FHeaderParsed so the next header is parsed as well; the rest of this
                        // block still runs for them, which is how a 100 is recorded below and its
                        // header cut from FBuffer.
                        if ((FServerStatusCode < 200) && (FServerStatusCode != 101) && (FServerStatusCode != 102))
                        {
                            FHeaderParsed = false;
                        }
                        else if ((FServerStatusCode == 301) || (FServerStatusCode == 302) || (FServerStatusCode == 303) ||
                            (FServerStatusCode == 307) || (FServerStatusCode == 308))
                        {
                            if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                            {
                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData",
                                    "FRelocationCount: " + SBStrUtils.__Global.IntToStr(FRelocationCount));

                                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData",
                                    "FRequestMethod: " + SBStrUtils.__Global.IntToStr(FRequestMethod));
                            }

                            URL = AThis.IncludeRootLocation(AThis.GetHeaderByName(FResponseHeaders, "Location"));
                            // Within the limit (or with -1), a redirect is followed by default for
                            // 303 and for GET (1) and HEAD (3); the SAML adapter and OnRedirection
                            // can change both the URL and the decision. Past the limit it is not
                            // followed, and the redirect response itself becomes the result.
                            if ((FMaxRedirections == -1) || (FRelocationCount < FMaxRedirections))
                            {
                                NewRequ = (FServerStatusCode == 303) || (FRequestMethod == 1) || (FRequestMethod == 3);
                                AThis.DoRedirection(FURL, ref URL, ref NewRequ);
                            }
                            else
                                NewRequ = false;
                            if (NewRequ)
                            {
                                // A 303 turns any method other than GET and HEAD into GET for the
                                // next pass.
                                if ((FServerStatusCode == 303) && (!(FRequestMethod == 1)) && (!(FRequestMethod == 3)))
                                    FRequestMethod = 1;

                                Boolean tmp3;
                                // For other statuses a POST, PUT or custom request keeps its
                                // method and body. The streams are moved to the sent list without
                                // being disposed, so ReturnSentStreams can rewind and requeue them
                                // after the exchange.
                                if (FServerStatusCode != 303)
                                {
                                    switch (FRequestMethod)
                                    {
                                        case 2:
                                            tmp3 = true;
                                            break;
                                        case 7:
                                            tmp3 = true;
                                            break;
                                        case 0:
                                            tmp3 = true;
                                            break;
                                        default:
                                            tmp3 = false;
                                            break;
                                    }
                                }
                                else
                                    tmp3 = false;
                                if (tmp3)
                                {
                                    FIntoDataRedirection = true;
                                    AThis.MoveStreamsToSent(true, false);
                                }

                                // The next pass goes to the new URL; the count is checked against
                                // FMaxRedirections at the next redirect.
                                FDoReconnect = true;
                                FRelocationURL = URL;
                                FRelocationCount++;
                            }
                        }

                        // These statuses carry no body, so the document ends at once and any
                        // following bytes are not delivered.
                        if ((FServerStatusCode == 304) || (FServerStatusCode == 204) || (FServerStatusCode == 205))
                        {
                            FSkipData = true;
                            FEndOfDocument = true;
                        }

                        // Ends the wait in PerformExchange's 100-continue loop.
                        if (FServerStatusCode == 100)
                            F100ContinueReceived = true;

                        if ((FNTLMAuth || (FHTTPProxyAuthentication == 3)) &&
                            // This scenario described here: http://ntlm.squid-cache.org/Implementation.html
                            (((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: ntlm"))) || 
                            ((FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: ntlm")))) && 
                            (FNTLMStep < 2))
                            FSkipData = true;
                        // Digest, Basic and Negotiate follow the same pattern as NTLM with their
                        // own step limits: the body of a challenge that will be answered is not
                        // passed on. IsHeaderByValue matches a case-insensitive prefix, so
                        // "WWW-Authenticate: Digest realm=x" matches "www-authenticate: digest".
                        if ((FDigestAuth || (FHTTPProxyAuthentication == 2)) &&
                            (((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: digest"))) ||
                             ((FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: digest")))) &&
                            (FDigestStep < 1))
                            FSkipData = true;
                        if ((FNTLMAuth || FDigestAuth || (FHTTPProxyAuthentication == 2) || (FHTTPProxyAuthentication == 3)) &&
                            (((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: basic"))) ||
                             ((FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: basic")))) &&
                            (FBasicStep < 1))
                            FSkipData = true;
                        if (FKerberosAuth && (FServerStatusCode == 401) &&
                            (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: negotiate")) &&
                            (FNegotiateStep < 2))
                            FSkipData = true;
                        // HEAD (3), PUT (7) and OPTIONS (4) requests and 204/205 responses get no
                        // OnDocumentBegin, because no body is reported for them.
                        NeedResponseBody = !((FRequestMethod == 3) ||
                                             (FRequestMethod == 7) ||
                                             (FRequestMethod == 4) ||
                                             (FServerStatusCode == 204) || (FServerStatusCode == 205));
                        // OnDocumentBegin fires once per final response with reportable data;
                        // FDocumentStarted ensures the matching OnDocumentEnd follows.
                        if ((!FSkipData) && (FServerStatusCode >= 200) && NeedResponseBody)
                        {
                            FDocumentStarted = true;
                            AThis.DoDocumentBegin();
                        }

                        // Drops the header from FBuffer; with 500 bytes buffered and the body
                        // starting at 320, the remaining 180 bytes move to index 0 and the buffer
                        // shrinks to 180.
                        SBUtils.__Global.SBMove(FBuffer, FContentStart, FBuffer, 0, FBuffer.Length - FContentStart);
                        SBUtils.__Global.SetLength(ref FBuffer, FBuffer.Length - FContentStart);
                    }
                }
            }

            if (FHeaderParsed)
            {
                bool NoMoreData = false;
                var tmp3 = FBuffer;
                tmp2 = (tmp3 != null ? tmp3.Length : 0);
                
                var Size = tmp2;
                
                if (tmp2 > 0)
                {
                    AThis.ProcessDataBlock(ref FBuffer, ref NoMoreData);
                    // FPassedLength grows by what ProcessDataBlock removed from FBuffer; a
                    // 180-byte block fully consumed adds 180.
                    FPassedLength = FPassedLength + Size - (FBuffer != null ? FBuffer.Length : 0);
                }

                // HEAD and OPTIONS responses end as soon as the header is in, and so does a DELETE
                // response without a length; an unknown length is then recorded as 0.
                if ((FRequestMethod == 3) || (FRequestMethod == 4) ||
                    ((FRequestMethod == 5) && (FContentLength == -1)))
                {
                    if (FContentLength == -1)
                        FContentLength = 0;
                    NoMoreData = true;
                }

                // While a challenge body is skipped, the end is only taken from the data when an
                // authentication round is running or no request streams are left; otherwise
                // reading continues.
                if ((!FSkipData) || (FMoreAuth) || (FDataStreams.Count == 0))
                {
                    // The end comes from the decoders' final flag or from reaching a declared
                    // length; length 1000 with 600 bytes passed keeps the document open.
                    if ((NoMoreData) || ((FContentLength != -1) && (FPassedLength >= FContentLength)))
                        FEndOfDocument = true;
                }

            }
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", 
                    "FEndOfDocument: " + SBUtils.__Global.SBBoolToStr(FEndOfDocument));
            }

            // At the end of a response the challenge status decides whether another pass is
            // needed. Each retry returns early, which skips the cleanup below so the request
            // streams survive for ReturnSentStreams.
            if (FEndOfDocument)
            {
                FSkipData = false;
                AThis.AuthHeaderLoaded();
                
                if ((FNTLMAuth || (FHTTPProxyAuthentication == 3)) &&
                    (((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: ntlm"))) ||
                     ((FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: ntlm")))))
                {
                    AThis.PrepareAuthRetry();
                    return;
                }
                if ((FDigestAuth || (FHTTPProxyAuthentication == 2)) &&
                             ((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: digest")) ||
                              (FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: digest"))))
                {
                    // Digest gets at most three retries: a fourth Digest challenge in a row raises
                    // an error.
                    FDigestStep++;
                    if (FDigestStep > 3)
                        throw new EElHTTPSClientError(100358, "Cannot get valid Digest response from server.");

                    AThis.PrepareAuthRetry();
                    return;
                }
                if ((FNTLMAuth || FDigestAuth || (FHTTPProxyAuthentication == 2) || (FHTTPProxyAuthentication == 3)) &&
                         ((FServerStatusCode == 401) && (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: basic")) ||
                          (FServerStatusCode == 407) && (AThis.IsHeaderByValue(FResponseHeaders, "proxy-authenticate: basic"))))
                {
                    // Basic gets one retry: the first Basic challenge raises FBasicStep to 1 and
                    // retries, a second reaches 2 and falls through, so the 401 or 407 becomes the
                    // result.
                    FBasicStep++;
                    if (FBasicStep <= 1)
                    {
                        AThis.PrepareAuthRetry();
                        return;
                    }
                }
                if ((FKerberosAuth) && (FServerStatusCode == 401) &&
                    (AThis.IsHeaderByValue(FResponseHeaders, "www-authenticate: negotiate")))
                {
                    // Negotiate, like Digest, errors on the fourth challenge in a row.
                    FNegotiateStep++;
                    if (FNegotiateStep > 3)
                        throw new EElHTTPSClientError(100358, "Cannot get valid Negotiate response from server.");

                    AThis.PrepareAuthRetry();
                    return;
                }
            }

            // Final cleanup for a finished or failed response: streams are disposed unless held
            // for a body redirect, the step counters start over, OnDocumentEnd fires if the
            // document was begun, and FEndOfDocument is forced true so PerformExchange stops.
            if ((FEndOfDocument) || (FFatalIOError))
            {
                if (!FIntoDataRedirection)
                    AThis.MoveStreamsToSent(true, true);
                FNTLMStep = 0;
                FDigestStep = 0;
                FBasicStep = 0;
                FNegotiateStep = 0;
                if (FDocumentStarted)
                    AThis.DoDocumentEnd();
                FDocumentStarted = false;
                FEndOfDocument = true;
            }
        }

        /// <summary>
        /// Sends the queued request streams and pumps received data until the response ends.
        /// Outgoing bytes are gathered in one SendBufferSize buffer across stream boundaries and
        /// written when the buffer is full, when combining must stop, or at the end; body buffers
        /// are compressed and chunk-framed when required. Returns 0 on a normal end, otherwise an
        /// error code from the transport or the message loop.
        /// </summary>
        protected internal Int32 PerformExchange()
        {
            var AThis = this;
            var LostState = new ConnectionLostState();
            LostState.Client = this;

            byte[] Buffer1 = null;
            int Res;
            byte[] SendBuf;
            int ToReadLen, ToSendLen, ReadBytes, ReadCount, TimeBuf, DynRead, WaitedTime;
            TElDataStream PartStream;
            Boolean PartReached, FCancel, Error, DynDataEnded;
            MemoryStream RealStream;
            long ChunkCount;
            DateTime ST;

            Res = 0;
            DynRead = 0;
            FCancel = false;
            ChunkCount = 0;
            SendBuf = SBUtils.__Global.EmptyArray();
            Error = false;
            PartReached = false;
            DynDataEnded = false;
            WaitedTime = 0;
            // One buffer of SendBufferSize bytes (4194304 by default) serves every stream read and
            // every OnDynamicDataNeeded call of this exchange.
            SBUtils.__Global.SetLength(ref Buffer1, AThis.SendBufferSize);

            FLastOpTick = SBUtils.__Global.GetTickCount();
            try
            {
                ReadBytes = 0;
                // The first progress report has 0 bytes uploaded; a cancel here stops before
                // anything is sent, and the method returns 0.
                AThis.DoProgress(FToUpload, 0, ref FCancel);
                if (FCancel)
                {
                    AThis.CancelRequest();
                    return Res;
                }
                while (!FEndOfDocument)
                {
                    // DoMessageLoop returning false ends the exchange with error code 73729,
                    // without further sending or receiving.
                    if (AThis.DoMessageLoop(true))
                    {
                        if (FEndOfDocument)
                            break;
                        // A 101 response switches protocols, so the exchange stops and the
                        // connection is left for StartWS to hand to a web socket client.
                        if (FHeaderParsed && (FServerStatusCode == 101))
                            break;

                        // After a queued stream has been finished, each pass asks
                        // OnDynamicDataNeeded for up to a buffer of body bytes and queues them as
                        // a new stream; a read of 0 marks the end of the dynamic body, and an
                        // empty stream is still queued so the send logic runs once more.
                        if ((FReadUsingEvent) && (PartReached) && (!DynDataEnded))
                        {
                            var tmp3 = Buffer1;
                            AThis.DoDynamicDataNeeded(Buffer1, (tmp3!=null?tmp3.Length:0), ref DynRead);
                            DynDataEnded = DynRead == 0;
                            RealStream = new MemoryStream();
                            if (DynRead > 0)
                            {
                                RealStream.Write(Buffer1, 0, DynRead);
                                RealStream.Position = 0;
                            }
                            FDataStreams.Add(new TElDataStream(RealStream, true));
                        }
                        try
                        {
                            // Nothing is sent after a send error. During an authentication round
                            // only the first stream, the request head, is sent; the body waits for
                            // the retry.
                            if ((FDataStreams.Count > 0) && (!(Error)) && 
                                    ((!(FMoreAuth)) || (!(PartReached))))
                            {
                                PartStream = FDataStreams[0] as TElDataStream;
                                // Without chunking a read is capped by what the current stream
                                // still holds; 100 bytes buffered and 50 left in the stream give a
                                // read of 50. With chunking the stream is read up to the free
                                // buffer space.
                                if (FChunkedReq == false)
                                    ToReadLen = (int)SBUtils.__Global.Min((long)(AThis.SendBufferSize - ReadBytes), SBStreams.__Global.StreamSize(PartStream.Stream) - PartStream.Stream.Position);

                                else
                                    ToReadLen = AThis.SendBufferSize - ReadBytes;
                                
                                ReadCount = PartStream.Stream.Read(Buffer1, ReadBytes, ToReadLen);
                                ReadBytes = ReadBytes + ReadCount;

                                // A stream read to its end moves to the sent list; PartReached
                                // enables dynamic body reads, and ChunkCount counts finished
                                // streams, the first being the request head.
                                if (SBStreams.__Global.StreamSize(PartStream.Stream) == SBStreams.__Global.StreamPosition(PartStream.Stream))
                                {
                                    AThis.MoveStreamsToSent(false, false);
                                    PartReached = true;
                                    ChunkCount++;
                                } 

                                // Small streams are combined: while more streams are queued and
                                // the buffer has room, reading continues before anything is
                                // written, except in an authentication round, with 100-continue
                                // (so the head goes out alone and the server can answer), or once
                                // a chunked dynamic body has ended.
                                if ((FDataStreams.Count > 0) && (!(FMoreAuth)) && (ReadBytes < AThis.SendBufferSize) && (!FUsing100Continue) &&
                                    (!(FChunkedReq && DynDataEnded)))
                                    continue;

                                try
                                {
                                    SendBuf = Buffer1;
                                    ToSendLen = ReadBytes;
                                    // Compression and chunk framing apply only after the first
                                    // stream, the request head, has finished (ChunkCount above 1).
                                    // Compressed output replaces the buffer contents before
                                    // framing, so each chunk size counts compressed bytes.
                                    if (FChunkedReq && (ChunkCount > 1))
                                    {
                                        if ((AThis.UseCompression) && 
                                            (((FRequCompressedProcessor.Deflated) || (FRequCompressedProcessor.Gzipped))) &&
                                            (ToSendLen > 0))
                                        {
                                            SendBuf = FRequCompressedProcessor.EncodeData(SendBuf, 0, ToSendLen);
                                            var tmp4 = SendBuf;
                                            ToSendLen = (tmp4 != null ? tmp4.Length : 0);
                                        }

                                        // The last buffer, when no streams remain and any dynamic
                                        // source has ended, is framed with the terminating
                                        // zero-size chunk. Every other buffer gets plain chunk
                                        // framing.
                                        SendBuf = ((FDataStreams.Count == 0) && (DynDataEnded || !FReadUsingEvent)) ? FReqChunkedProcessor.EncodeLastData(SendBuf, 0, ToSendLen) : FReqChunkedProcessor.EncodeData(SendBuf, 0, ToSendLen);
                                        var tmp5 = SendBuf;
                                        ToSendLen = (tmp5 != null ? tmp5.Length : 0);
                                    }
                                    if (ToSendLen > 0)
                                    {
                                        // OnSendData sees exactly the bytes written to the
                                        // connection, after compression and chunk framing.
                                        AThis.DoSendData(SendBuf, 0, ToSendLen);
                                        AThis.SendData(SendBuf, 0, ToSendLen);

                                        // Compression and framing return new arrays; the shared
                                        // send buffer itself stays for the next read.
                                        if (SendBuf != Buffer1) 
                                            SBUtils.__Global.ReleaseArray(ref SendBuf);

                                        // Marks the request as partly sent, which stops
                                        // PerformRequest's silent reconnect.
                                        FDataSentInRequest = true;

                                        FUploaded = FUploaded + ToSendLen;
                                        // Progress uses FToUpload as the total, which is -1 for a
                                        // chunked body; a cancel closes the connection through
                                        // CancelRequest.
                                        AThis.DoProgress(FToUpload, FUploaded, ref FCancel);
                                        if (FCancel)
                                            AThis.CancelRequest();
                                    }
                                    ReadBytes = 0;
                                }
                                catch (ESecureBlackboxError E)
                                {
                                    if ((SBDumper.__Global.Dumper != null) &&
                                        (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                                        SBDumper.__Global.Dumper.WriteException(
                                            SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                                            "HTTPClient", "SBHTTPSClient",
                                            "TElHTTPSClient", "PerformExchange", E);
                                    // Send errors are recorded rather than thrown: Res keeps the
                                    // code, Error blocks further sends, and the next failed poll
                                    // raises a connection-lost error carrying it.
                                    Res = E.ErrorCode;
                                    Error = true;
                                }
                                catch (Exception E)
                                {
                                    // DefaultExceptionHandler decides whether an exception from
                                    // outside the library propagates; if not, the send counts as
                                    // failed.
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                                        throw;
                                    Error = true;
                                }

                                // With 100-continue the client waits after a write for the interim
                                // 100 response, polling 200 ms at a time until SocketTimeout
                                // milliseconds have passed, or with no limit when SocketTimeout is
                                // 0. A timeout of 1000 and a silent server give about five polls;
                                // WaitedTime is not reset, so later writes do not wait again.
                                if (FUsing100Continue)
                                {
                                    while ((!(F100ContinueReceived)) && ((WaitedTime < AThis.SocketTimeout) || (AThis.SocketTimeout == 0)))
                                    {
                                        ST = DateTime.UtcNow;
                                        
                                        if (!AThis.DoMessageLoop(true))
                                            throw new EElSSLClientConnectionLostError(73729, "");
                                        TimeBuf = 200;
                                        if (FSocket.CanReceive(TimeBuf))
                                            FClient.DataAvailable();
                                        else
                                            if (Error)
                                                throw new EElSSLClientConnectionLostError(Res, "");
                                        // Elapsed time is counted in whole milliseconds, rounding
                                        // after adding half a millisecond.
                                        WaitedTime = WaitedTime + (int)Math.Round((DateTime.UtcNow - ST).TotalMilliseconds + 0.5);
                                    }
                                }

                                // With every stream sent and no dynamic data pending, the pass
                                // moves to the response stage. If the header arrived while the
                                // body was still going out, HandleIncomingData runs once with no
                                // new bytes so the end of the response can be detected from what
                                // is already buffered.
                                if ((FDataStreams.Count == 0) && (!(FReadUsingEvent) || (DynDataEnded)))
                                {
                                    AThis.DataRequestSent();
                                    FConnStage = TSBHTTPClientConnStage.csResponse;
                                    if (FHeaderParsed)
                                        HandleIncomingData(FClient, SBUtils.__Global.EmptyArray());
                                }
                            }

                            // While sending, the poll does not wait, so uploads are not slowed; in
                            // the response stage it waits up to 200 ms for data.
                            TimeBuf = (FConnStage == TSBHTTPClientConnStage.csResponse) ? 200 : 0;
                            if (FSocket.CanReceive(TimeBuf))
                                FClient.DataAvailable();
                            else
                                if (Error)
                                    throw new EElSSLClientConnectionLostError(Res, "");
                        }
                        catch (EElSocketClientConnectionLostError E)
                        {
                            // A lost connection can be the normal end of a response;
                            // HandleConnectionLost decides and sets Res, and the loop ends either
                            // way.
                            HandleConnectionLost(ref LostState, E, E.ErrorCode, ref Res);
                            break;
                        } 
                        catch (EElSSLClientConnectionLostError E)
                        {
                            HandleConnectionLost(ref LostState, E, E.ErrorCode, ref Res);
                            break;
                        }
                        catch (Exception)
                        {
                            // Any other failure disposes every queued and sent stream and closes
                            // the connection before rethrowing, so no partial request state
                            // survives.
                            AThis.MoveStreamsToSent(true, true);
                            AThis.FreeAfterReceiving();
                            Close(true);
                            throw;
                        }
                    }
                    else
                    {
                        Res = 73729;
                        return Res;
                    }
                }
                // After a body redirect the sent streams are rewound and queued again for the next
                // pass.
                if (FIntoDataRedirection)
                    AThis.ReturnSentStreams();
                
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer1);
            }

            return Res;
        }

        /// <summary>
        /// Decides whether a dropped connection ended the response normally. The close is accepted
        /// when the connection was not kept alive and the length was unknown or no body was
        /// expected; when it was kept alive, no body was expected and the header was parsed; or
        /// when a redirect is pending. An HTTP/1.0 GET without Content-Length that the server
        /// closes thus ends normally with Res left at 0.
        /// </summary>
        private static void HandleConnectionLost(ref ConnectionLostState State, Exception E, int ErrCode, ref int Res)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, State.Client.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformExchange", E);
            State.ReqWithBody = (State.Client.FRequestMethod != 3) && (State.Client.FRequestMethod != 7) && (State.Client.FRequestMethod != 4);
            State.CloseOK = ((!State.Client.FCurrentKeepAlive) && ((State.Client.FContentLength == -1) || (!State.ReqWithBody))) ||
                (State.Client.FCurrentKeepAlive && (!State.ReqWithBody) && State.Client.FHeaderParsed) ||
                (State.Client.FDoReconnect && (State.Client.FRelocationURL != ""));
            // An accepted close completes the document as HandleIncomingData would: step counters
            // reset and OnDocumentEnd fired if it was begun.
            if (State.CloseOK)
            {
                State.Client.FEndOfDocument = true;
                State.Client.FNTLMStep = 0;
                State.Client.FDigestStep = 0;
                State.Client.FBasicStep = 0;
                State.Client.FNegotiateStep = 0;

                if (State.Client.FDocumentStarted)
                    State.Client.DoDocumentEnd();
                State.Client.FDocumentStarted = false;
            }
            // Streams are disposed unless kept for a body redirect, and the connection is closed
            // whatever the verdict.
            if (!(State.Client.FIntoDataRedirection))
                State.Client.MoveStreamsToSent(true, true);

            State.Client.FreeAfterReceiving();
            State.Client.Close(true);

            // Res gets the error code only when the document did not end.
            if (!State.Client.FEndOfDocument)
                Res = ErrCode;
        }

        /// <summary>
        /// Clears per-pass transfer state before another pass of the same call (redirect,
        /// authentication retry or reconnect). The redirect count and target and the 100-continue
        /// flags are kept; ResetConnectionComplete clears those too. FDate is set to the current
        /// UTC time.
        /// </summary>
        protected internal void ResetConnectionPartial()
        {
            FChunked = false;
            FChunkedReq = false;
            FReqChunkedProcessor.Initialize(true);
            FRespChunkedProcessor.Initialize(false);
            SBUtils.__Global.SetLength(ref FBuffer, 0);
            FRespCompressedProcessor.Reset();
            FRespTransCompressedProcessor.Reset();
            FRequCompressedProcessor.Reset();
            // Clearing FDataSentInRequest lets the next pass be retried silently again if it fails
            // before sending.
            FDataSentInRequest = false;
            FHeaderParsed = false;
            FContentStart = 0;
            FPassedLength = 0;
            FEndOfDocument = false;
            FDownloaded = 0;
            FUploaded = 0;
            FMoreAuth = false;
            FIntoDataRedirection = false;

            FDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Full reset at the start and end of a call: everything ResetConnectionPartial clears plus
        /// redirect counting and 100-continue state.
        /// </summary>
        protected internal void ResetConnectionComplete()
        {
            var AThis = this;
            AThis.ResetConnectionPartial();
            FRelocationCount = 0;
            FRelocationURL = "";
            F100ContinueReceived = false;
            FUsing100Continue = false;
        }

        /// <summary>
        /// Rewinds the body for a resend, for method codes 2, 7 and 0 only. Unsent streams are
        /// appended behind the sent ones, the first sent stream (the old request head) is dropped
        /// because InitiateRequest queues a fresh head, and each remaining stream is repositioned
        /// to its Start and requeued in original order. FSentStreams[0] is read without a check, so
        /// at least one stream must have been sent, and the streams must be seekable.
        /// </summary>
        protected internal void ReturnSentStreams()
        {
            switch (FRequestMethod)
            {
                case 2:
                case 7:
                case 0:
                {
                    for (var i = 0; i < FDataStreams.Count; i++)
                    {
                        FSentStreams.Add(FDataStreams[i]);
                    }
                    FDataStreams.Clear();
                    var T = FSentStreams[0] as TElDataStream;

                    // The old head stream is closed only when its wrapper owns it.
                    if (T.FreeOnSent)
                        T.Stream.Close();
                    FSentStreams.RemoveAt(0);
                    for (var i = 0; i < FSentStreams.Count; i++)
                    {
                        T = FSentStreams[i] as TElDataStream;
                        T.Stream.Position = T.Start;
                        FDataStreams.Add(T);
                    }
                    FSentStreams.Clear();
                    break;
                }
            }
        }

        protected internal string GetRequestHeader(string Header)
        {
            string Result = "";
            var AThis = this;
            
            Result = AThis.GetHeaderByName(FRequestHeaders, Header);
            return Result;
        }

        /// <summary>
        /// Delivers decoded body bytes unless data is being skipped: to the SAML adapter, then
        /// OnData, then OutputStream, with progress reported against FContentLength (-1 when
        /// unknown). A cancel from OnProgress closes the connection.
        /// </summary>
        protected internal void HandleReadyData(byte[] Buf)
        {
            bool Cancel = false;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleReadyData", "Buf:");

                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleReadyData", 
                    Buf, 0, (Buf!=null?Buf.Length:0));
            }

            bool pass = !(FSkipData);
            if (pass)
            {
                // Redirect bodies stop here when SuppressRedirectionContent is set, so neither the
                // download counter nor progress sees them.
                if (FSuppressRedirectionContent &&
                    ((FServerStatusCode == 301) || (FServerStatusCode == 302) || (FServerStatusCode == 303) ||
                     (FServerStatusCode == 307) || (FServerStatusCode == 308)))
                    return;
                if (FSAMLAdapter != null)
                    FSAMLAdapter.HandleReadyData(Buf);
                if (FOnData != null)
                    FOnData(this, Buf);
                if (FOutputStream != null)
                    FOutputStream.Write(Buf, 0, (Buf!=null? Buf.Length: 0));
                FDownloaded = FDownloaded + (Buf != null ? Buf.Length : 0);
                AThis.DoProgress(FContentLength, FDownloaded, ref Cancel);
                if (Cancel)
                    AThis.CancelRequest();
            }
        }

        /// <summary>
        /// Prepares one pass: parses the URL, decides TLS, port and credentials, builds the
        /// headers, decides how the body is framed, serializes the head into a stream queued in
        /// front of the body, and points Address and Port at the target or proxy. PerformRequest
        /// calls it before InitBeforeSending and before connecting, so a changed target closes the
        /// old connection here.
        /// </summary>
        protected internal virtual void InitiateRequest(int Method, string URL)
        {
            var AThis = this;
            string Protocol = null;
            string Host = null;
            string Path = null;
            string Parms = null;
            string Query = null;
            ushort APort = 0;

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest",
                    "Method: " + SBStrUtils.__Global.IntToStr(Method));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest",
                    "URL: " + URL);
            }
            // The SAML adapter starts each pass afresh.
            if (FSAMLAdapter != null)
                FSAMLAdapter.Reset();

            string Transport;
            // SSLEnabled picks the transport name handed to ParseURL with the URL.
            if (AThis.SSLEnabled)
                Transport = "https";
            else
                Transport = "http";
            SBStrUtils.__Global.ParseURL(URL, false , ref Protocol, ref FCurUsername, ref FCurPassword, ref Host, ref APort, ref Path,
                ref Parms, ref Query, Transport);

            // https and wss count as secure, http and ws as known plain schemes. Any other scheme
            // is accepted only with the HTTP proxy in use, which then receives the absolute URL.
            Boolean SecureProtocol = (SBStrUtils.__Global.StringEquals(Protocol, "https", true)) || (SBStrUtils.__Global.StringEquals(Protocol, "wss", true));
            Boolean KnownProtocol = (SBStrUtils.__Global.StringEquals(Protocol, "http", true)) || (SBStrUtils.__Global.StringEquals(Protocol, "ws", true)) || SecureProtocol;
            if ((!(KnownProtocol)) && (!AThis.UseHTTPProxy))
                throw new EElHTTPSClientError(100355, "Unsupported protocol name ({0}) specified in URL", Protocol);

            // User-info in a URL is percent-encoded, so it is decoded; empty values fall back to
            // RequestParameters.Username and Password.
            FCurUsername = SBEncoding.__Global.URLDecode(FCurUsername, false);
            FCurPassword = SBEncoding.__Global.URLDecode(FCurPassword, false);
            
            if (SBStrUtils.__Global.StringIsEmpty(FCurUsername))
                FCurUsername = FRequestParameters.Username;
            if (SBStrUtils.__Global.StringIsEmpty(FCurPassword))
                FCurPassword = FRequestParameters.Password;
            
            FUseEncryption = SecureProtocol;

            // TLS choice: a secure scheme through the proxy enables it, an unknown or empty scheme
            // follows SSLEnabled, and a known scheme follows FUseEncryption; an "http" URL
            // therefore runs without TLS even when SSLEnabled is set.
            if ((SecureProtocol) && (AThis.UseHTTPProxy))
                AThis.Enabled = FUseEncryption;
            else if (!KnownProtocol)
                AThis.Enabled = FSSLEnabled;
            else if (SBStrUtils.__Global.StringIsEmpty(Protocol))
                AThis.Enabled = FSSLEnabled;
            else
                AThis.Enabled = FUseEncryption;

            // Without an explicit port: 443 for https and wss, 80 for http, ws or an empty scheme,
            // 21 for ftp; any other scheme stays at 0.
            if (APort == 0)
            {
                if (SecureProtocol)
                    APort = 443;
                else if ((KnownProtocol) || (SBStrUtils.__Global.StringIsEmpty(Protocol)))
                    APort = 80;
                else if (SBStrUtils.__Global.StringEquals(Protocol, "ftp", true))
                    APort = 21;
            }

            if (SBStrUtils.__Global.StringIsEmpty(Path))
                Path = "/";

            FTargetHost = Host;
            FTargetPort = APort;

            FURL = URL;

            if (APort != 0)
                FURLBase = Protocol + "://" + Host + ":" + APort;
            else
                FURLBase = Protocol + "://" + Host;

            // For the root path the directory base is FURLBase plus "/"; otherwise GetBasePath
            // keeps the path up to its last "/", so "/a/b.html" gives FURLBase + "/a/".
            if (Path == "/")
                FURLBase2 = FURLBase + Path;
            else
                FURLBase2 = FURLBase + GetBasePath(Path);

            // The fragment is sent only when AllowHashSignInURL is set; the query follows in any
            // case.
            if ((FAllowHashSignInURL) && ((Parms != null ? Parms.Length : 0) > 0))
                Path = Path + "#" + Parms;

            Path = Path + Query;

            // Headers are built from the parsed target now; body headers and the request line are
            // added afterwards.
            AThis.SetUpHeaders();

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {

                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest",
                    "RequestMethod: " + SBStrUtils.__Global.IntToStr(FRequestMethod));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest",
                    "MoreAuth: " + SBUtils.__Global.SBBoolToStr(FMoreAuth));
            }

            FChunkedReq = false;
            // Body framing is decided only for POST, PUT and custom requests that have queued
            // streams or read the body from OnDynamicDataNeeded.
            if ((FRequestMethod == 2 ||
                 FRequestMethod == 7 ||
                 FRequestMethod == 0) && (FDataStreams.Count > 0 || FReadUsingEvent))
            {
                if (FMoreAuth == false)
                {
                    // Chunked when the body comes from the event without a declared length, or
                    // when any queued stream cannot seek; the head stream is not in the list yet
                    // at this point.
                    FChunkedReq = (FReadUsingEvent && (FRequestParameters.ContentLength == -1)) ? true : HasUnseekableDataStream();
                    // Compression forces chunked transfer with no total size (FToUpload -1), and
                    // the header names chunked together with the coding in use.
                    if (AThis.UseCompression
                        && ((FRequCompressedProcessor.Deflated) || (FRequCompressedProcessor.Gzipped)))
                    {
                        FChunkedReq = true;
                        FToUpload = -1;

                        if (FRequCompressedProcessor.Deflated)
                            AThis.SetRequestHeader("Transfer-Encoding", "chunked,deflate");
                        else
                            AThis.SetRequestHeader("Transfer-Encoding", "chunked,gzip");
                    } 
                    else if (FChunkedReq)
                    {
                        FToUpload = -1;
                        AThis.SetRequestHeader("Transfer-Encoding", "chunked");
                    } 
                    else if (FRequestParameters.ContentLength == -1)
                    {
                        // With no declared length the body size is the sum of each stream's size
                        // minus its Start; streams of 100 and 50 bytes starting at 0 give
                        // "Content-Length: 150".
                        FToUpload = 0;
                        long Count;
                        for (var i = 0; i < FDataStreams.Count; i++)
                        {
                            Count = SBStreams.__Global.StreamSize((FDataStreams[i] as TElDataStream).Stream) - (FDataStreams[i] as TElDataStream).Start;
                            FToUpload = FToUpload + Count;

                        }
                        AThis.SetRequestHeader("Content-Length", FToUpload.ToString());
                    } 
                    else
                    {
                        // With a declared length SetUpHeaders already wrote Content-Length;
                        // event-driven bodies set it again here with the same value, and FToUpload
                        // takes that length.
                        FToUpload = FRequestParameters.ContentLength;
                        if (FReadUsingEvent)
                            AThis.SetRequestHeader("Content-Length", FRequestParameters.ContentLength.ToString());
                    }
                    // Expect: 100-continue is only requested for a body that is actually sent in
                    // this pass.
                    if (FUse100Continue)
                    {
                        AThis.SetRequestHeader("Expect", "100-continue");
                        FUsing100Continue = true;
                    }
                }
                else
                {
                    // In an authentication round the body is withheld and Content-Length: 0 is
                    // announced; the full body follows on the retry.
                    FToUpload = 0;
                    AThis.SetRequestHeader("Content-Length", FToUpload.ToString());
                }
            }

            // A plain HTTP request through the proxy connects to the proxy and uses the full URL
            // as request target; HTTPS and web-tunnelled requests keep the real target and path.
            if ((FUseHTTPProxy) && (!FUseEncryption) && (!AThis.UseWebTunneling))
            {
                Host = FHTTPProxyHost;
                APort = (ushort)FHTTPProxyPort;
                Path = URL;
            }
            AThis.ComposeRequest(Method , Path);
            // OnPreparedHeaders may still change the list; what it leaves is what gets serialized.
            AThis.DoPreparedHeaders(FRequestHeaders);

            // compose the request here
            byte[] Request = SBUtils.__Global.EmptyArray();
            // Each header line is encoded as UTF-8 and ends in CRLF, and one more CRLF closes the
            // header block.
            for (var i = 0; i < AThis.RequestHeaders.Count; i++)
                Request = SBUtils.__Global.SBConcatArrays(Request, SBStrUtils.__Global.StrToUTF8(AThis.RequestHeaders[i]), 
                    (byte[])SBConstants.__Global.CRLFByteArray);
            Request = SBUtils.__Global.SBConcatArrays(Request, (byte[])SBConstants.__Global.CRLFByteArray);

            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest",
                    "Request: " + SBUtils.__Global.StringOfBytes(Request));
            }
            FRequestMethod = Method;

            // insert request into
            var Stream = new MemoryStream();
            Stream.Write(Request, 0, (Request!=null? Request.Length: 0));
            Stream.Position = 0;
            // The head goes in front of the body streams and is owned by its wrapper (FreeOnSent
            // true). Its length adds to FToUpload unless the body is chunked, where the total
            // stays -1.
            FDataStreams.Insert(0, new TElDataStream(Stream, true));
            if (FChunkedReq == false)
                FToUpload = FToUpload + Stream.Length;

            // A change of host (compared case-insensitively) or port closes the current connection
            // so PerformRequest opens one to the new target.
            if ((AThis.Active) && ((!FPrevHost.ToUpper().Equals(FTargetHost.ToUpper())) || (FPrevPort != FTargetPort)))
            {
                Close(false);
                FPrevHost = "";
                FPrevPort = 0;
            }
            // The base client connects to Host and APort, which name the proxy when the proxy
            // branch above replaced them.
            Address = Host;
            Port = APort;
            Protocol = "";
            Host = "";
            Path = "";
            Parms = "";
            Query = "";
            SBUtils.__Global.ReleaseArray(ref Request);
        }

        /// <summary>
        /// Returns true when some header line starts with HeaderStr, ignoring case:
        /// "www-authenticate: ntlm" matches "WWW-Authenticate: NTLM abc" but not
        /// "WWW-Authenticate:NTLM", since spacing must be identical. Lines shorter than HeaderStr
        /// are skipped.
        /// </summary>
        protected internal Boolean IsHeaderByValue(TElStringList Headers, string HeaderStr)
        {
            Boolean Result = false;
            int I;
            string Header, HeaderStr2;
            HeaderStr2 = SBStrUtils.__Global.StringToUpper(HeaderStr);
            for (I = 0; I <= Headers.Count - 1; I++)
            {
                if (((HeaderStr2 != null ? HeaderStr2.Length : 0) <= (Headers[I] != null ? Headers[I].Length : 0)))
                    Header = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringSubstring(Headers[I], 0, (HeaderStr2 != null ? HeaderStr2.Length : 0)));
                else
                    continue;
                Result = HeaderStr2 == Header;
                if (Result)
                    break;
            }
            HeaderStr2 = "";
            Header = "";
            return Result;
        }

        /// <summary>
        /// Clears the Digest, Basic and Negotiate counters, the authentication-round and skip flags
        /// and both challenge lists; FNTLMStep is left for the end-of-document reset.
        /// </summary>
        protected internal void ResetAuth()
        {
            var AThis = this;
            FDigestStep = 0;
            FBasicStep = 0;
            FNegotiateStep = 0;
            FMoreAuth = false;
            FSkipData = false;
            AThis.AuthorizationRequest.Clear();
            AThis.ProxyAuthRequest.Clear();
        }

        protected internal TElStringList AuthorizationRequest
        {
            get
            {
                return FDoAuthor;
            }
        } 

        protected internal TElStringList ProxyAuthRequest
        {
            get
            {
                return FPDoAuthor;
            }
        } 

        /// <summary>
        /// Builds the Cookie line from three sources in order: the cookie manager queried with
        /// FURLBase2 and the current SSLEnabled value, RequestParameters.Cookie when its Cookies
        /// list is non-empty, and each RequestCookies entry, joined with "; ". "a=1" from the
        /// manager and "b=2" in RequestCookies give "Cookie: a=1; b=2". Format 2 or 3 adds a
        /// $Version="1" prefix; with no source the result is empty.
        /// </summary>
        protected internal string AGetRequestCookies(string Path, out int Format)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies",
                    "Path: " + Path);
            }
            int I;
            String Result;
            String Cookie;
            Format = 0;
            int Start = 0;
            var SB = new System.Text.StringBuilder();
            if (FCookieManager != null)
            {
                Cookie = FCookieManager.GetCookiesForURL(FURLBase2, AThis.SSLEnabled, out Format);
                if (!SBStrUtils.__Global.StringIsEmpty(Cookie))
                {
                     if (Start > 0)
                        SB.Append("; ");
                     SB.Append(Cookie);
                    Start++;
                }                    
            }
            if (FRequestParameters.Cookies.Count > 0)
            {
                if (Start > 0)
                    SB.Append("; ");
                SB.Append(FRequestParameters.Cookie);
                Start++;
            }
            if (FRequestCookies.Count > 0)
            {
                for (I = 0; I < FRequestCookies.Count; I++)
                {
                    if (Start > 0)
                        SB.Append("; ");
                    SB.Append(FRequestCookies[I]);
                    Start++;
                }
            }
            string tmp1;
            if (Start > 0)
            {
                if ((Format > 1) && (Format < 4))
                    tmp1 = "Cookie: $Version=\"1\"; " + SB.ToString();
                else
                    tmp1 = "Cookie: " + SB.ToString();
            }
            else
                tmp1 = "";
            Result = tmp1;
            SB = null;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies",
                    "Format: " + SBStrUtils.__Global.IntToStr(Format));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies",
                    "Result: " + Result);
            }
            return Result;
        }

        /// <summary>
        /// Lets OnUnsupportedTransferEncoding supply a decoder for a transfer coding
        /// ProcessDataBlock does not know; Processor and Success keep their incoming values when no
        /// handler is assigned.
        /// </summary>
        protected internal void DoUnsupportedTransferEncoding(string Encoding, ref SBHTTPSCommon.TElHTTPEncodingProcessor
            Processor, ref Boolean Success)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoUnsupportedTransferEncoding",
                    "Encoding: " + Encoding);
            }
            if (FOnUnsupportedTransferEncoding != null)
                FOnUnsupportedTransferEncoding(this, Encoding, ref Processor, ref Success);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoUnsupportedTransferEncoding",
                    "Success: " + SBUtils.__Global.SBBoolToStr(Success));
            }
        }

        /// <summary>
        /// Supplies the tunnel settings the base class connects through. For an https or wss target
        /// through the HTTP proxy without explicit web tunnelling, the proxy host, port,
        /// authentication mode, credentials and request headers are returned as the tunnel;
        /// otherwise the base class's own web tunnel settings apply.
        /// </summary>
        protected internal override Boolean GetWebTunnelSettings(out string Address, out Int32 Port, out Int32 Auth,
            out string UserId, out string Password, TElStringList Headers)
        {
            Boolean Result;
            var AThis = this;
            if ((FUseHTTPProxy) && (FUseEncryption) && (!AThis.UseWebTunneling))
            {
                Result = true;
                Address = AThis.HTTPProxyHost;
                Port = AThis.HTTPProxyPort;
                Auth = AThis.HTTPProxyAuthentication;
                UserId = AThis.HTTPProxyUsername;
                Password = AThis.HTTPProxyPassword;
                if (Headers != null)
                    Headers.Assign(AThis.HTTPProxyRequestHeaders);
            }
            else
                Result = base.GetWebTunnelSettings(out Address, out Port, out Auth, out UserId, out Password,
                    Headers);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings",
                    "Address: " + Address);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings",
                    "Port: " + SBStrUtils.__Global.IntToStr(Port));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings",
                    "Auth: " + SBStrUtils.__Global.IntToStr(Auth));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings",
                    "UserId: " + UserId);
                // The password is logged as asterisks of the same length, never in clear.
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings",
                    "Password: " + new string((char)42, (Password != null?Password.Length:0)));
                if (Headers != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Headers:");
                    for (int i = 0; i < Headers.Count; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                            "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", Headers[i]);
                    }
                }
            }

            return Result;

        }

        protected internal void SetCookieManager(TElCookieManager AManager)
        {
            if (!(AManager == FCookieManager))
            {
                FCookieManager = AManager;
            }
        }

        /// <summary>
        /// A cached multipart parse belongs to the old stream, so it is freed when the output
        /// stream changes.
        /// </summary>
        protected internal virtual void SetOutputStream(Stream Stream)
        {
            FOutputStream = Stream;
            FreeObject(ref FMultipartResponse);
        }

        /// <summary>
        /// Values of 0 or less are ignored and the old size stays.
        /// </summary>
        protected internal void SetSendBufferSize(Int32 Value)
        {
            if ((FSendBufferSize != Value) && (Value > 0))
                FSendBufferSize = Value;
        }

        /// <summary>
        /// Only ports 1 to 65535 are accepted; other values are ignored.
        /// </summary>
        protected internal void SetHTTPProxyPort(Int32 Value)
        {
            if ((FHTTPProxyPort != Value) && (Value > 0) && (Value < 65536))
                FHTTPProxyPort = Value;
        }

        /// <summary>
        /// -1 (no limit) and non-negative values are accepted; anything below -1 is ignored.
        /// </summary>
        protected internal void SetMaxRedirections(Int32 Value)
        {
            if ((FMaxRedirections != Value) && (Value >= -1))
                FMaxRedirections = Value;
        }

        /// <summary>
        /// Values are copied into the existing object with Assign, so later changes to the caller's
        /// object do not reach this client.
        /// </summary>
        protected internal void SetRequestParameters(TElHTTPRequestParams Value)
        {
            FRequestParameters.Assign(Value);
        }

        /// <summary>
        /// Records a response cookie in ResponseCookies and reports it to OnCookie; exceptions from
        /// the handler propagate only when DefaultExceptionHandler says so.
        /// </summary>
        protected internal void DoCookie(string Cookie)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoCookie", "Cookie: " + Cookie);
            }
            FResponseCookies.Add(Cookie);
            if (FOnCookie != null)
            {
                try
                {
                    FOnCookie(this, Cookie);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                }
            }
        }

        protected internal void DoDocumentBegin()
        {
            var AThis = this;
            if (FOnDocumentBegin != null)
            {
                try
                {
                    FOnDocumentBegin(this);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                }
            }
        }

        /// <summary>
        /// Fires OnDocumentEnd, frees the transfer coding list so the next response does not
        /// inherit it, and lets the SAML adapter react to the finished document and update the
        /// client state.
        /// </summary>
        protected internal void DoDocumentEnd()
        {
            var AThis = this;
            SBHTTPSCommon.TElHTTPSClientParams SubscriptionAllowedParams;
            if (FOnDocumentEnd != null)
            {
                try
                {
                    FOnDocumentEnd(this);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                }
            }

            if (FTransferEncodings != null)
                FreeObject(ref FTransferEncodings);

            if (FSAMLAdapter != null)
            {
                SubscriptionAllowedParams = new SBHTTPSCommon.TElHTTPSClientParams();
                try
                {
                    AThis.CreateSAMLParams(SubscriptionAllowedParams);
                    FSAMLAdapter.HandleDocumentEnd(SubscriptionAllowedParams);
                    AThis.ApplySAMLParams(SubscriptionAllowedParams);
                }
                finally
                {
                    FreeObject(ref SubscriptionAllowedParams);
                }
            }
        }

        /// <summary>
        /// Read starts at 0, so without a handler the dynamic body ends on the first call.
        /// </summary>
        protected internal void DoDynamicDataNeeded(byte[] Buffer, int ToRead, ref int Read)
        {
            Read = 0;
            if (FOnDynamicDataNeeded != null)
                FOnDynamicDataNeeded(this, Buffer, ToRead, ref Read);
        }

        /// <summary>
        /// Cancel is reset before each call, so only a handler that sets it requests cancellation.
        /// </summary>
        protected internal void DoProgress(Int64 Total, Int64 Current, ref Boolean Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref Cancel);
        }

        /// <summary>
        /// The SAML adapter decides first; OnRedirection then sees its URL and decision and has the
        /// last word.
        /// </summary>
        protected internal void DoRedirection(string OldURL, ref string NewURL, ref Boolean AllowRedirection)
        {
            var AThis = this;
            SBHTTPSCommon.TElHTTPSClientParams SubscriptionAllowedParams;
            if (FSAMLAdapter != null)
            {
                SubscriptionAllowedParams = new SBHTTPSCommon.TElHTTPSClientParams();
                try
                {
                    AThis.CreateSAMLParams(SubscriptionAllowedParams);
                    SubscriptionAllowedParams.NewURL = NewURL;
                    SubscriptionAllowedParams.AllowRedirection = AllowRedirection;

                    FSAMLAdapter.HandleRedirection(SubscriptionAllowedParams);
                    AThis.ApplySAMLParams(SubscriptionAllowedParams);
                    NewURL = SubscriptionAllowedParams.NewURL;
                    AllowRedirection = SubscriptionAllowedParams.AllowRedirection;
                }
                finally
                {
                    FreeObject(ref SubscriptionAllowedParams);
                }
            }
            if (FOnRedirection != null)
                FOnRedirection(this, OldURL, ref NewURL, ref AllowRedirection);
        }

        /// <summary>
        /// The handler receives the Size bytes starting at StartIndex, taken out with CloneArray.
        /// </summary>
        protected internal void DoSendData(byte[] Buffer, Int32 StartIndex, Int32 Size)
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoSendData", "Buffer:");

                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoSendData", 
                    Buffer, StartIndex, Size);
            }
            if (FOnSendData != null)
                FOnSendData(this, SBUtils.__Global.CloneArray(Buffer, StartIndex, Size));
        }

        /// <summary>
        /// Hands the finished header list, request line included, to OnPreparedHeaders before
        /// serialization.
        /// </summary>
        protected internal void DoPreparedHeaders(TElStringList Headers)
        {
            var AThis = this;
            if (FOnPreparedHeaders != null)
            {
                try
                {
                    FOnPreparedHeaders(this, Headers);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                }
            }
        }

        protected internal void DoReceivingHeaders(TElStringList Headers)
        {
            var AThis = this;
            if (FOnReceivingHeaders != null)
            {
                try
                {
                    FOnReceivingHeaders(this, Headers);
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                }
            }
        }

        protected internal void DoBeforeWebSocketClientUsed(TElWebSocketClient Client, TElHTTPSClient HTTPClient)
        {
            if (FOnBeforeWebSocketClientUsed != null)
                FOnBeforeWebSocketClientUsed(this, Client, HTTPClient);
        }

        protected internal void DoWebSocketConnectionEstablished(TElWebSocketClient Client)
        {
            if (FOnWebSocketConnectionEstablished != null)
                FOnWebSocketConnectionEstablished(this, Client);
        }

        /// <summary>
        /// Exports the request state the SAML adapter may inspect; the stream lists are passed as
        /// the same objects, and ApplySAMLParams writes back only the reconnect, redirect, method
        /// and content fields.
        /// </summary>
        protected internal void CreateSAMLParams(TElHTTPSClientParams Params)
        {
            Params.DoReconnect = FDoReconnect;
            Params.IntoDataRedirection = FIntoDataRedirection;
            Params.RelocationURL = FRelocationURL;
            Params.RequestMethod = FRequestMethod;
            Params.ContentLength = FRequestParameters.ContentLength;
            Params.ContentType = FRequestParameters.ContentType;
            Params.SentStreams = FSentStreams;
            Params.DataStreams = FDataStreams;
            Params.ServerStatusCode = FServerStatusCode;
            Params.URL = FURL;
        }

        protected internal void ApplySAMLParams(TElHTTPSClientParams Params)
        {
            FDoReconnect = Params.DoReconnect;
            FIntoDataRedirection = Params.IntoDataRedirection;
            FRelocationURL = Params.RelocationURL;
            FRequestMethod = Params.RequestMethod;
            FRequestParameters.ContentLength = Params.ContentLength;
            FRequestParameters.ContentType = Params.ContentType;
        }

        /// <summary>
        /// True when the response Content-Type starts with "multipart/" in lower case; false when
        /// there is no Content-Type.
        /// </summary>
        protected internal Boolean GetIsResponseMultipart()
        {
            var AThis = this;
            string ctype;
            Boolean Result = false;
            ctype = AThis.GetHeaderByName(AThis.ResponseHeaders, "Content-Type");
            if (SBStrUtils.__Global.StringIsEmpty(ctype))
                return Result;
            ctype = SBStrUtils.__Global.StringToLower(ctype);
            Result = SBStrUtils.__Global.StringStartsWith(ctype, "multipart/");
            SBUtils.__Global.ReleaseString(ref ctype);
            return Result;
        }

        /// <summary>
        /// Parses OutputStream from its start as multipart using the response Content-Type, and
        /// caches the result until the next request sets FParseResponse. The stream position is
        /// restored afterwards, so OutputStream must be set and seekable; on a parse error the
        /// partial list is freed and the error rethrown.
        /// </summary>
        protected internal TElHTTPMultipartReaderList GetMultipartResponse()
        {
            var AThis = this;
            Int64 P;
            string ctype;
            TElHTTPMultipartReaderList Result;
            if (!FParseResponse)
            {
                Result = FMultipartResponse;
                return Result;
            }
            if (FMultipartResponse != null)
                FreeObject(ref FMultipartResponse);
            FMultipartResponse = new TElHTTPMultipartReaderList();
            try
            {
                P = FOutputStream.Position;
                FOutputStream.Position = 0;
                ctype = AThis.GetHeaderByName(AThis.ResponseHeaders, "Content-Type");
                FMultipartResponse.ParseStream(ctype, FOutputStream);
                SBUtils.__Global.ReleaseString(ref ctype);
                FParseResponse = false;
                AThis.OutputStream.Position = P;
                Result = FMultipartResponse;
            }
            catch
            {
                FreeObject(ref FMultipartResponse);
                throw;
            }

            return Result;
        }

        /// <summary>
        /// Sets defaults: proxy port 3128, kapStandardDefined, HTTP/1.1, compression on, a
        /// 4194304-byte send buffer, at most 10 redirects, redirect bodies suppressed and base port
        /// 80. The chunk and compression processors are created once here and reinitialised per
        /// request.
        /// </summary>
        public TElHTTPSClient(TSBComponentBase AOwner) : base(AOwner)
        {
            var AThis = this;
            FUseOAuth2 = false;
            FHTTPProxyHost = "";
            FHTTPProxyPort = 3128;
            FHTTPProxyUsername = "";
            FHTTPProxyPassword = "";
            FHTTPProxyAuthentication = 0;
            FUseHTTPProxy = false;
            FRequestHeaders = new TElStringList();
            FResponseHeaders = new TElStringList();
            FRequestCookies = new TElStringList();
            FResponseCookies = new TElStringList();
            FDataStreams = new TSBObjectList();
            FSentStreams = new TSBObjectList();
            Port = 80;
            FDate = DateTime.UtcNow;
            SBUtils.__Global.SetLength(ref FBuffer, 0);
            FEndOfHeaderDelimiter = (byte[])SBConstants.__Global.CRLFByteArray;
            FHeaderElemDelimiter = (byte[])SBConstants.__Global.CRLFByteArray;
            FRequestParameters = new TElHTTPRequestParams();
            FKeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapStandardDefined;
            FReqChunkedProcessor = new TElHTTPChunkedProcessor();
            FRespChunkedProcessor = new TElHTTPChunkedProcessor();
            FReadUsingEvent = false;
            FChunked = false;
            FChunkedReq = false;
            FReqChunkedProcessor.Initialize(true);
            FRespChunkedProcessor.Initialize(false);
            FUseCompression = true;
            FRespCompressedProcessor = new TElHTTPCompressedProcessor();
            FRespCompressedProcessor.Initialize(false);
            FRespTransCompressedProcessor = new TElHTTPCompressedProcessor();
            FRespTransCompressedProcessor.Initialize(false);
            FRequCompressedProcessor = new TElHTTPCompressedProcessor();
            FRequCompressedProcessor.Initialize(true);
            FSendBufferSize = 4194304;
            FMaxRedirections = 10;
            FAuthPrefs = new TElStringList();
            FDoAuthor = new TElStringList();
            FPDoAuthor = new TElStringList();
            FUse100Continue = false;
            AThis.ResetAuth();
            // Fills the preference list in the order NTLM, Digest, Negotiate.
            FAuthPrefs.Add("NTLM");
            FAuthPrefs.Add("Digest");
            FAuthPrefs.Add("Negotiate");
            FOnPreparedHeaders = null;
            FOnReceivingHeaders = null;
            FCustomRequestMethod = "";
            FHTTPProxyRequestHeaders = new TElStringList();
            FSuppressRedirectionContent = true;
            FVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
            FIgnoreUnknownTransferEncodings = false;
            FParseResponse = false;
            FMultipartResponse = null;
            FAllowHashSignInURL = false;
            FKerberosAuth = false;
            FAuthStickToLastURL = false;
        }

        public TElHTTPSClient() : this((TSBComponentBase)null)
        {
        }

        /// <summary>
        /// Releases what the constructor created. Queued and sent streams are disposed through
        /// MoveStreamsToSent before their lists are freed, so streams whose wrappers have
        /// FreeOnSent get closed.
        /// </summary>
        public override void Destroy()
        {
            var AThis = this;
            FreeObject(ref FHTTPProxyRequestHeaders);
            FreeObject(ref FRequestHeaders);
            FreeObject(ref FResponseHeaders);
            FreeObject(ref FRequestCookies);
            FreeObject(ref FResponseCookies);
            FreeObject(ref FDoAuthor);
            FreeObject(ref FPDoAuthor);
            FreeObject(ref FAuthPrefs);
            AThis.MoveStreamsToSent(true, true);
            FreeObject(ref FDataStreams);
            FreeObject(ref FSentStreams);
            FreeObject(ref FRequestParameters);
            FreeObject(ref FReqChunkedProcessor);
            FreeObject(ref FRespChunkedProcessor);
            FreeObject(ref FRespCompressedProcessor);
            FreeObject(ref FRespTransCompressedProcessor);
            FreeObject(ref FRequCompressedProcessor);
            FreeObject(ref FMultipartResponse);
            if (FTransferEncodings != null)
                FreeObject(ref FTransferEncodings);
            FCustomRequestMethod = "";
            SBUtils.__Global.ReleaseArray(ref FBuffer);
            FHTTPProxyHost = "";
            FHTTPProxyUsername = "";
            FHTTPProxyPassword = "";
            FServerReasonPhrase = "";
            FPrevHost = "";
            FTargetHost = "";
            FURL = "";
            FURLBase = "";
            FURLBase2 = "";
            FRelocationURL = "";
            FOutputStream = null;
            SBUtils.__Global.ReleaseArray(ref FEndOfHeaderDelimiter);
            SBUtils.__Global.ReleaseArray(ref FHeaderElemDelimiter);
            base.Destroy();
        }

        /// <summary>
        /// Opens a web socket over an HTTP upgrade. A temporary client copies this client's TLS,
        /// proxy, SOCKS, tunnel and timeout settings and event handlers, sends a GET with the
        /// upgrade headers and checks the 101 reply. On success the web socket client takes over
        /// the temporary connection and is returned with its socket; otherwise the result is -1 or
        /// the status received, and the connection is closed.
        /// </summary>
        public Int32 StartWS(string URL, out TElWebSocketClient WSClient, out TElSocket Socket)
        {
            TElWebSocketClient WS = default;
            var AThis = this;
            WSClient = null;
            Socket = null;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "StartWS", "URL: " + URL);
            }
            string SubProto, ExtList, PeerKey, PeerAccept;
            Int32 Result = -1;
            // A separate client keeps this client's own headers, streams and response state
            // untouched by the handshake.
            TElHTTPSClient TempClient = new TElHTTPSClient();
            try
            {
                TempClient.CertStorage = AThis.CertStorage;
                TempClient.ClientCertStorage = AThis.ClientCertStorage;

                TempClient.CookieManager = AThis.CookieManager;

                TempClient.AutoValidateCertificates = AThis.AutoValidateCertificates;
                TempClient.HTTPProxyAuthentication = AThis.HTTPProxyAuthentication;
                TempClient.HTTPProxyHost = AThis.HTTPProxyHost;
                TempClient.HTTPProxyPassword = AThis.HTTPProxyPassword;
                TempClient.HTTPProxyPort = AThis.HTTPProxyPort;
                TempClient.HTTPProxyUsername = AThis.HTTPProxyUsername;
                TempClient.HTTPProxyRequestHeaders.Assign(AThis.HTTPProxyRequestHeaders);
                TempClient.UseHTTPProxy = AThis.UseHTTPProxy;
                TempClient.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
                TempClient.LocalAddress = AThis.LocalAddress;
                TempClient.LocalPort = AThis.LocalPort;
                TempClient.MaxRedirections = AThis.MaxRedirections;
                TempClient.RenegotiationAttackPreventionMode = AThis.RenegotiationAttackPreventionMode;
                TempClient.RequestParameters.UserAgent = AThis.RequestParameters.UserAgent;
                TempClient.SocketBinding.Assign(AThis.SocketBinding);
                TempClient.SocketTimeout = AThis.SocketTimeout;
                TempClient.SocksAuthentication = AThis.SocksAuthentication;
                TempClient.SocksPassword = AThis.SocksPassword;
                TempClient.SocksPort = AThis.SocksPort;
                TempClient.SocksServer = AThis.SocksServer;
                TempClient.SocksUseIPv6 = AThis.SocksUseIPv6;
                TempClient.SocksUserCode = AThis.SocksUserCode;
                TempClient.SocksVersion = AThis.SocksVersion;
                TempClient.UseSocks = AThis.UseSocks;
                TempClient.SSLEnabled = AThis.SSLEnabled;
                TempClient.SuppressRedirectionContent = AThis.SuppressRedirectionContent;
                TempClient.UseDigestAuth = AThis.UseDigestAuth;
                TempClient.UseIPv6 = AThis.UseIPv6;
                TempClient.UseNTLMAuth = AThis.UseNTLMAuth;
                TempClient.Versions = AThis.Versions;
                TempClient.WebTunnelAddress = AThis.WebTunnelAddress;
                TempClient.WebTunnelAuthentication = AThis.WebTunnelAuthentication;
                TempClient.WebTunnelPassword = AThis.WebTunnelPassword;
                TempClient.WebTunnelPort = AThis.WebTunnelPort;
                TempClient.WebTunnelRequestHeaders.Assign(AThis.WebTunnelRequestHeaders);
                TempClient.WebTunnelUserId = AThis.WebTunnelUserId;
                TempClient.UseWebTunneling = AThis.UseWebTunneling;
                TempClient.OnCertificateChoose += FOnCertificateChoose;
                TempClient.OnCertificateNeededEx += FOnCertificateNeededEx;
                TempClient.OnCertificateStatus += FOnCertificateStatus;
                TempClient.OnCertificateValidate += FOnCertificateValidate;
                TempClient.OnBeforeWebSocketClientUsed += FOnBeforeWebSocketClientUsed;
                TempClient.OnWebSocketConnectionEstablished += FOnWebSocketConnectionEstablished;
                TempClient.OnCertValidatorPrepared += FOnCertValidatorPrepared;
                TempClient.OnCertValidatorFinished += FOnCertValidatorFinished;

                WS = new TElWebSocketClient();
                WS.ParentObject = TempClient;
                AThis.DoBeforeWebSocketClientUsed(WS, TempClient);

                // A fresh key per handshake; the server has to answer with the accept value
                // derived from it.
                PeerKey = TElWebSocketClient.MetaClass.Instance.CreateWebSocketKey();
                TempClient.RequestParameters.Connection = "Upgrade";
                TempClient.RequestParameters.CustomHeaders.Add("Upgrade: websocket");
                TempClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Version: 13");
                TempClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Key: " + PeerKey);

                SubProto = (WS).ProtocolStr;
                if (SubProto != null && SubProto.Length > 0)
                    TempClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Protocol: " + SubProto);

                ExtList = (WS).ExtensionsStr;
                if (ExtList != null && ExtList.Length > 0)
                    TempClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Extensions: " + ExtList);

                Result = TempClient.Get(URL);
                if (Result == 101)
                {
                    PeerAccept = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(TempClient.ResponseHeaders, "Upgrade");
                    string Conn = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(TempClient.ResponseHeaders, "Connection");

                    // The upgrade is accepted only when Upgrade contains "websocket" and
                    // Connection contains "upgrade" (both case-insensitive) and
                    // Sec-WebSocket-Accept equals CreateWebSocketAccept of the key sent; otherwise
                    // the result becomes -1.
                    if ((PeerAccept.ToUpper().IndexOf("WEBSOCKET") < 0) || (Conn.ToUpper().IndexOf("UPGRADE") < 0) ||
                        !SBStrUtils.__Global.StringEquals(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(TempClient.ResponseHeaders, "Sec-WebSocket-Accept"),
                                    TElWebSocketClient.MetaClass.Instance.CreateWebSocketAccept(PeerKey)))
                    {
                        Result = -1;
                    }
                    else
                    {
                        WS.PeerSubProtocolStr = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(TempClient.ResponseHeaders, "Sec-WebSocket-Protocol");
                        WS.PeerExtensionsStr = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(TempClient.ResponseHeaders, "Sec-WebSocket-Extensions");
                        
                        // The temporary client stops handling received data, so bytes after the
                        // handshake go to the web socket client that now controls the connection.
                        TempClient.RemoveInputDataHandler();
                        WS.SetControl(TempClient.Client);
                        AThis.DoWebSocketConnectionEstablished(WS);
                        
                        WSClient = WS;
                        Socket = TempClient.InternalSocket;
                    }
                }
            }
            finally
            {
                // Any result other than 101, including an exception before the handshake finished,
                // closes the temporary connection and frees the web socket client.
                if (Result != 101)
                {
                    TempClient.Close(true);
                    FreeObject(ref WS);
                }
            }

            return Result;
        }

        /// <summary>
        /// Sends a body-less request with the verb in Method through method code 0; streams queued
        /// by an earlier call are discarded first.
        /// </summary>
        public Int32 CustomRequest(string URL, string Method)
        {
            var AThis = this;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            FCustomRequestMethod = Method;
            var result = AThis.PerformRequest(0, URL);
            return result;
        }

        
        /// <summary>
        /// The stream's Length becomes Content-Length, so the stream must report one; CloseStream
        /// decides whether it is closed once sent.
        /// </summary>
        public Int32 CustomRequest(string URL, string Method, Stream Content, bool CloseStream = false)
        {
            var AThis = this;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
            FRequestParameters.ContentLength = Content.Length;
            FCustomRequestMethod = Method;

            var result = AThis.PerformRequest(0, URL);
            return result;
        }

        /// <summary>
        /// Content is sent as UTF-8, with its byte count as Content-Length.
        /// </summary>
        public Int32 CustomRequest(string URL, string Method, string Content)
        {
            var AThis = this;
            var SV = SBStrUtils.__Global.StrToUTF8(Content);
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(SV));
            FRequestParameters.ContentLength = (SV != null ? SV.Length : 0);
            FCustomRequestMethod = Method;
            var result = AThis.PerformRequest(0, URL);
            return result;
        }

       
        public Int32 CustomRequest(string URL, string Method, byte[] Content)
        {
            var AThis = this;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content));
            FRequestParameters.ContentLength = (Content != null ? Content.Length : 0);
            FCustomRequestMethod = Method;

            var result = AThis.PerformRequest(0, URL);
            return result;
        }

        /// <summary>
        /// Sends GET (code 1) with no body; streams queued by an earlier call are discarded and no
        /// length is declared.
        /// </summary>
        public Int32 Get(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Get", "URL: " + URL);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(1, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Get",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        
        /// <summary>
        /// HEAD (code 3); HandleIncomingData ends the response right after the header.
        /// </summary>
        public Int32 Head(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Head", "URL: " + URL);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(3, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Head",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

      
        /// <summary>
        /// OPTIONS (code 4); like HEAD, the response ends right after the header.
        /// </summary>
        public Int32 Options(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Options", "URL: " + URL);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(4, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Options",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        /// <summary>
        /// DELETE (code 5); without a Content-Length in the response it ends right after the
        /// header.
        /// </summary>
        public Int32 Delete(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Delete", "URL: " + URL);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(5, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Delete",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        
        public Int32 Trace(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Trace", "URL: " + URL);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(6, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Trace",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        /// <summary>
        /// POST with the body taken from OnDynamicDataNeeded; no length is declared, so the body
        /// goes out chunked and ends when the handler returns 0 bytes.
        /// </summary>
        public Int32 Post(string URL)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);

            }
            FReadUsingEvent = true;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(2, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        /// <summary>
        /// Content is copied as UTF-8 into a memory stream owned by its wrapper; Content-Length is
        /// then computed from the stream size in InitiateRequest.
        /// </summary>
        public Int32 Post(string URL, string Content)
        {
            int result = 0;
            var AThis = this;
            byte[] SV;
            var stream = new MemoryStream();
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "Content: " + Content);
            }
            SV = SBStrUtils.__Global.StrToUTF8(Content);
            stream.Write(SV, 0, (SV != null ? SV.Length : 0));
            SBUtils.__Global.ReleaseArray(ref SV);
            stream.Position = 0;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(stream, true));
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(2, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        public Int32 Post(string URL, byte[] Content)
        {
            int result = 0;
            var stream = new MemoryStream();
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", 
                    Content, 0, (Content!=null?Content.Length:0));
            }
            stream.Write(Content, 0, (Content!=null? Content.Length: 0));
            stream.Position = 0;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(stream, true));
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(2, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        /// <summary>
        /// A seekable stream gets a Content-Length of its size minus Start; a stream that cannot
        /// seek is sent chunked.
        /// </summary>
        public Int32 Post(string URL, Stream Content, Boolean CloseStream = false)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                if (Content != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", Content);
                }
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                        "Content: empty");
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
            }
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
            FRequestParameters.ContentLength = -1;
            result = AThis.PerformRequest(2, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        /// <summary>
        /// Uses an empty Charset, so EncodeFieldValue falls back to UTF-8 for non-ASCII names.
        /// </summary>
        public Int32 PostWebForm(string URL, TElStringList Fields, string FileField = "", string FileName = "",
            Stream FileStream = null, string ContentType = "", bool CloseStream = false)
        {
            var result = 0;
            var AThis = this;
            
            result = AThis.PostWebForm(URL, Fields, FileField, FileName, FileStream, ContentType, CloseStream, "");
            return result;
        }

        
        /// <summary>
        /// With a file stream the body is multipart/form-data built from four queued streams: all
        /// text fields as parts, the file part header, the file stream itself and the closing
        /// delimiter. Without one the fields are URL-encoded and joined with "&amp;", sent as
        /// application/x-www-form-urlencoded unless ContentType names another type. Charset governs
        /// URL encoding and the encoding of non-ASCII field and file names.
        /// </summary>
        public Int32 PostWebForm(string URL, TElStringList Fields, string FileField, string FileName,
            Stream FileStream, string ContentType, Boolean CloseStream, string Charset)
        {
            var AThis = this;

            int i;
            Int32 result = 0;

            string tmp = null, Bnd = null;
            string ValName = null, ValVal = null;
            byte[] LocBuf = null;
            Boolean ValFound = false;
            byte[] B1, B2;

            MemoryStream MemStr1;
            string Str1 = null;
            string Buf1;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "URL: " + URL);
                if (Fields != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Fields:");
                    for (i = 0; i <= Fields.Count - 1; i++)
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                            "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", Fields[i]);
                }
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Fields: empty");
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "FileField: " + FileField);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "FileName: " + FileName);
                if (FileStream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "FileStream:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                        FileStream);
                }
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                        "Content: empty");
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "ContentType: " + ContentType);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "Charset: " + Charset);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            if (FileStream != null)
            {
                if (SBStrUtils.__Global.StringIsEmpty(ContentType))
                    ContentType = "application/octet-stream";

                // The boundary string is used as the delimiter line itself; the Content-Type
                // parameter drops its first two dashes, because a delimiter line is "--" followed
                // by the parameter value.
                Bnd = "-----------------------------114782935826962";
                FRequestParameters.ContentType = "multipart/form-data; boundary=" +
                                                 SBStrUtils.__Global.StringSubstring(Bnd, 2, Bnd.Length - 2);
                SBUtils.__Global.SetLength(ref LocBuf, 0);
                if ((Fields != null) && (Fields.Count > 0))
                {
                    for (i = 0; i <= Fields.Count - 1; i++)
                    {
                        AThis.SplitParam(Fields[i], ref ValName, ref ValVal, ref ValFound);
                        // Entries without a value become parts with an empty value.
                        if (!(ValFound))
                            ValVal = "";
                        tmp = AThis.EncodeFormData(ValName, ValVal, Bnd);
                        B1 = LocBuf;
                        B2 = SBStrUtils.__Global.StrToUTF8(tmp);
                        LocBuf = SBUtils.__Global.SBConcatArrays(B1, B2);
                        SBUtils.__Global.ReleaseArray(ref B1);
                        SBUtils.__Global.ReleaseArray(ref B2);
                    }
                }
                MemStr1 = new MemoryStream();
                MemStr1.Write(LocBuf, 0, (LocBuf!=null? LocBuf.Length: 0));
                SBUtils.__Global.ReleaseArray(ref LocBuf);
                MemStr1.Position = 0;
                FDataStreams.Add(new TElDataStream(MemStr1, true));
                MemStr1 = new MemoryStream();
                // The file part header names the field and file through EncodeFieldValue, with
                // application/octet-stream as the default part type.
                LocBuf = SBUtils.__Global.BytesOfString(
                    Bnd + "\r\n" + "Content-Disposition: form-data; name=\"" + AThis.EncodeFieldValue(FileField, Charset)
                    + "\"; filename=\"" + AThis.EncodeFieldValue(FileName, Charset) + "\"" + "\r\n" + "Content-Type: " +
                    ContentType + "\r\n\r\n");
                MemStr1.Write(LocBuf, 0, (LocBuf!=null? LocBuf.Length: 0));
                MemStr1.Position = 0;
                FDataStreams.Add(new TElDataStream(MemStr1, true));
                FDataStreams.Add(new TElDataStream(FileStream, CloseStream));
                // The closing delimiter is the boundary plus "--", preceded by the CRLF that ends
                // the file content.
                LocBuf = SBUtils.__Global.BytesOfString("\r\n" + Bnd + "--" + "\r\n");
                MemStr1 = new MemoryStream();
                MemStr1.Write(LocBuf, 0, (LocBuf!=null?LocBuf.Length:0));
                SBUtils.__Global.ReleaseArray(ref LocBuf);
                MemStr1.Position = 0;
                FDataStreams.Add(new TElDataStream(MemStr1, true));
            }
            else
            {
                if (SBStrUtils.__Global.StringIsEmpty(ContentType))
                    FRequestParameters.ContentType = "application/x-www-form-urlencoded";
                else
                    FRequestParameters.ContentType = ContentType;
                // With Fields null no body stream is queued and the POST goes out with
                // Content-Length 0 computed from the head alone.
                if (Fields != null)
                {
                    SBUtils.__Global.SetLength(ref LocBuf, 0);
                    for (i = 0; i <= Fields.Count - 1; i++)
                    {
                        AThis.SplitParam(Fields[i], ref ValName, ref ValVal, ref ValFound);
                        // Fields "a=1" and "b" give "a=1&b"; an entry ending in "=" that
                        // StringSplitPV reports as having no value keeps its trailing "=", so "c="
                        // stays "c=".
                        if (ValFound == true)
                            Str1 = SBEncoding.__Global.URLEncode(ValName, Charset) + "=" +
                                   SBEncoding.__Global.URLEncode(ValVal, Charset);
                        else
                        {
                            if (((ValName != null ? ValName.Length : 0) > 0) &&
                                (ValName[(ValName != null ? ValName.Length : 0) - 1] == '='))
                            {
                                Buf1 = SBStrUtils.__Global.StringSubstring(ValName, 0,
                                    (ValName != null ? ValName.Length : 0) - 1);
                                Str1 = SBEncoding.__Global.URLEncode(Buf1, Charset) + "=";
                                SBUtils.__Global.ReleaseString(ref Buf1);
                            }
                            else
                                Str1 = SBEncoding.__Global.URLEncode(ValName, Charset);
                        }
                        B1 = LocBuf;
                        // Every field except the first is preceded by "&".
                        if (i == 0)
                        {
                            B2 = SBUtils.__Global.BytesOfString(Str1);
                        }
                        else
                        {
                            B2 = SBUtils.__Global.BytesOfString("&" + Str1);
                        }

                        LocBuf = SBUtils.__Global.SBConcatArrays(B1, B2);
                        SBUtils.__Global.ReleaseArray(ref B1);
                        SBUtils.__Global.ReleaseArray(ref B2);
                    }
                    MemStr1 = new MemoryStream();
                    MemStr1.Write(LocBuf, 0, (LocBuf!=null? LocBuf.Length: 0));
                    SBUtils.__Global.ReleaseArray(ref LocBuf);
                    MemStr1.Position = 0;
                    FDataStreams.Add(new TElDataStream(MemStr1, true));
                }
            }
            result = AThis.PerformRequest(2, URL);
            SBUtils.__Global.ReleaseString(ref Bnd);
            SBUtils.__Global.ReleaseString(ref ValName);
            SBUtils.__Global.ReleaseString(ref ValVal);
            SBUtils.__Global.ReleaseString(ref tmp);
            SBUtils.__Global.ReleaseString(ref Str1);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
           
        }

        
        public Int32 PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode,
            TElHTTPMultipartWriterList PartsList)
        {
            var AThis = this;
            int result = 0;
            result = AThis.PostMultipart(URL, MultipartMode, "", "", "", PartsList);
            return result;
        }

        
        public Int32 PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode, string RelatedStart,
            string RelatedStartInfo, string RelatedType, TElHTTPMultipartWriterList PartsList)
        {
            var AThis = this;
            int result = 0;
            result = AThis.PostMultipart(URL, MultipartMode, RelatedStart, RelatedStartInfo, RelatedType, PartsList,
                "");
            return result;
        }

       
        /// <summary>
        /// Each part contributes its header block and then either its stream or its FieldValue
        /// text, and a closing delimiter follows the last part. PartsList must contain at least one
        /// part. The Content-Type is multipart/related with start, optional start-info and type, or
        /// multipart/form-data; for any other mode the ContentType already in RequestParameters is
        /// kept.
        /// </summary>
        public Int32 PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode, string RelatedStart,
            string RelatedStartInfo, string RelatedType, TElHTTPMultipartWriterList PartsList, string Charset)
        {
            var AThis = this;
            var State = new MultipartHeaderState();
            State.MultipartMode = MultipartMode;
            State.Client = this;
            State.Charset = Charset;

            int i;
            Int32 result = 0;

            string tmpBuf = null;
            string Bnd;
            byte[] tmpBuf2 = null;
            TElHTTPMultipartWriterPart CurrentPart;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "MultipartMode: " + SBStrUtils.__Global.IntToStr((int)State.MultipartMode));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "RelatedStart: " + RelatedStart);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "RelatedStartInfo: " + RelatedStartInfo);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "RelatedType: " + RelatedType);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "Charset: " + State.Charset);
            }
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            if ((PartsList == null) || (PartsList.Count == 0))
                throw new SBHTTPSCommon.EElHTTPSError("Invalid PartsList parameter");
            Bnd = "-----------------------------114781935816962";
            // The related start parameter is quoted and always present, even when RelatedStart is
            // empty.
            if (State.MultipartMode == TSBHTTPMultipartMode.hmpRelated)
            {
                FRequestParameters.ContentType = "multipart/related;" + " boundary="
                                                 + SBStrUtils.__Global.StringSubstring(Bnd, 2, Bnd.Length - 2) +
                                                 "; start=\"" + RelatedStart + "\"";
                if ((RelatedStartInfo != null ? RelatedStartInfo.Length : 0) > 0)
                    FRequestParameters.ContentType = FRequestParameters.ContentType + "; start-info=\"" +
                                                     RelatedStartInfo + "\"";
                if ((RelatedType != null ? RelatedType.Length : 0) > 0)
                    FRequestParameters.ContentType = FRequestParameters.ContentType + "; type=\"" + RelatedType + "\"";
            }
            else if (State.MultipartMode == TSBHTTPMultipartMode.hmpFormData)
                FRequestParameters.ContentType = "multipart/form-data;" + " boundary="
                                                 + SBStrUtils.__Global.StringSubstring(Bnd, 2, Bnd.Length - 2);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "PartsList:");
            }
            for (i = 0; i < PartsList.Count; i++)
            {
                CurrentPart = PartsList[i];
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                        PrepareHeaders(ref State, CurrentPart));
                }
                tmpBuf = Bnd + "\r\n" + PrepareHeaders(ref State, CurrentPart) + "\r\n";
                // The CRLF in front of every later part ends the previous part's content.
                if (i > 0)
                    tmpBuf = "\r\n" + tmpBuf;
                // A part stream is queued as is behind its header text and closed after sending
                // only when the part's CloseStream asks for it.
                if (CurrentPart.Stream != null)
                {
                    tmpBuf2 = SBStrUtils.__Global.StrToUTF8(tmpBuf);
                    FDataStreams.Add(new TElDataStream(tmpBuf2));
                    FDataStreams.Add(new TElDataStream(CurrentPart.Stream, CurrentPart.CloseStream));
                }
                else
                {
                    tmpBuf2 = SBStrUtils.__Global.StrToUTF8(tmpBuf + CurrentPart.FieldValue);
                    FDataStreams.Add(new TElDataStream(tmpBuf2));
                }
            }
            // The closing delimiter ends the last part's content with CRLF, then the boundary and
            // "--".
            tmpBuf2 = SBUtils.__Global.BytesOfString("\r\n" + Bnd + "--" + "\r\n");
            FDataStreams.Add(new TElDataStream(tmpBuf2));
            SBUtils.__Global.ReleaseArray(ref tmpBuf2);
            SBUtils.__Global.ReleaseString(ref Bnd);
            SBUtils.__Global.ReleaseString(ref tmpBuf);
            result = AThis.PerformRequest(2, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        /// <summary>
        /// Builds the header block of one part, each line ending in CRLF. In form-data mode without
        /// an explicit disposition one is generated from FieldName and Filename, e.g. form-data;
        /// name="f"; filename="a.txt"; an explicit ContentDisposition is set instead. Content-Type,
        /// Content-ID, Content-Transfer-Encoding and Content-Description are added when non-empty,
        /// then the part's custom headers are merged.
        /// </summary>
        private static string PrepareHeaders(ref MultipartHeaderState State, TElHTTPMultipartWriterPart Part)
        {
            var Headers = new TElStringList();
            string Disposition;
            string Result;
            try
            {
                if (((Part.ContentDisposition != null ? Part.ContentDisposition.Length : 0) == 0) &&
                    (State.MultipartMode == TSBHTTPMultipartMode.hmpFormData))
                {
                    Disposition = "form-data; name=\"" + State.Client.EncodeFieldValue(Part.FieldName, State.Charset) + "\"";
                    if ((Part.Filename != null ? Part.Filename.Length : 0) > 0)
                        Disposition = Disposition + "; filename=\"" + State.Client.EncodeFieldValue(Part.Filename, State.Charset) + "\"";
                    State.Client.SetHeaderByName(Headers, "Content-Disposition", Disposition);
                    SBUtils.__Global.ReleaseString(ref Disposition);
                }
                if ((Part.ContentType != null ? Part.ContentType.Length : 0) > 0)
                    State.Client.SetHeaderByName(Headers, "Content-Type", Part.ContentType);
                if ((Part.ContentID != null ? Part.ContentID.Length : 0) > 0)
                    State.Client.SetHeaderByName(Headers, "Content-ID", Part.ContentID);
                if ((Part.ContentTransferEncoding != null ? Part.ContentTransferEncoding.Length : 0) > 0)
                    State.Client.SetHeaderByName(Headers, "Content-Transfer-Encoding", Part.ContentTransferEncoding);
                if ((Part.ContentDescription != null ? Part.ContentDescription.Length : 0) > 0)
                    State.Client.SetHeaderByName(Headers, "Content-Description", Part.ContentDescription);
                if ((Part.ContentDisposition != null ? Part.ContentDisposition.Length : 0) > 0)
                    State.Client.SetHeaderByName(Headers, "Content-Disposition", Part.ContentDisposition);
                if (Part.CustomHeaders.Count > 0)
                    SBHTTPSCommon.TElHTTPUtils.MergeHeaders(Part.CustomHeaders, Headers);

                Result = "";
                for (var i = 0; i < Headers.Count; i++)
                    Result = Result + Headers[i] + "\r\n";
            }
            finally
            {
                FreeObject(ref Headers);
            }
            return Result;
        }

        
        public Int32 Put(string URL)
        {
            var AThis = this;
            int result = 0;
            result = AThis.Put(URL, -1);
            return result;
        }

       
        /// <summary>
        /// PUT (code 7) with the body from OnDynamicDataNeeded. A ContentLength of -1 makes the
        /// body chunked; any other value is sent as Content-Length and the body is not chunked.
        /// </summary>
        public Int32 Put(string URL, Int64 ContentLength)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
            }
            FReadUsingEvent = true;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = ContentLength;
            result = AThis.PerformRequest(7, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        public Int32 Put(string URL, string Content)
        {
            byte[] SV;
            var stream = new MemoryStream();
            var result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Content: " + Content);
            }
            SV = SBStrUtils.__Global.StrToUTF8(Content);
            stream.Write(SV, 0, (SV != null ? SV.Length : 0));
            SBUtils.__Global.ReleaseArray(ref SV);
            stream.Position = 0;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            FDataStreams.Add(new TElDataStream(stream, true));
            result = AThis.PerformRequest(7, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        public Int32 Put(string URL, byte[] Content)
        {
            int result = 0;
            var stream = new MemoryStream();
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", 
                    Content, 0, (Content!=null?Content.Length:0));
            }
            stream.Write(Content, 0,(Content != null? Content.Length:0));
            stream.Position = 0;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            FDataStreams.Add(new TElDataStream(stream, true));
            result = AThis.PerformRequest(7, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        
        /// <summary>
        /// Only Count bytes starting at StartIndex are copied into the body stream.
        /// </summary>
        public Int32 Put(string URL, byte[] Content, Int32 StartIndex, Int32 Count)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID, 
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", 
                    Content, StartIndex, Count);
            }
            var stream = new MemoryStream();
            stream.Write(Content, StartIndex, Count);
            stream.Position = 0;
            FDataStreams.Clear();
            FRequestParameters.ContentLength = -1;
            FDataStreams.Add(new TElDataStream(stream, true));
            result = AThis.PerformRequest(7, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

       
        /// <summary>
        /// A seekable stream gets a computed Content-Length; a stream that cannot seek is sent
        /// chunked.
        /// </summary>
        public Int32 Put(string URL, Stream Content, bool CloseStream = false)
        {
            int result = 0;
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                if (Content != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", Content);
                }
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                        "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                        "Content: empty");
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
            }
            FRequestParameters.ContentLength = -1;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
            result = AThis.PerformRequest(7, URL);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put",
                    "Result: " + SBStrUtils.__Global.IntToStr(result));
            }
            return result;
        }

        /// <summary>
        /// Stops the current request: disposes queued and sent streams, closes the connection and
        /// clears FDoReconnect so PerformRequest starts no further pass. PerformExchange and
        /// HandleReadyData call it when OnProgress asks to cancel.
        /// </summary>
        public void CancelRequest()
        {
            var AThis = this;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNoDump))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, AThis.InternalObjectID,
                    "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "CancelRequest",
                    "Canceling request");
            }
            AThis.MoveStreamsToSent(true, true);
            AThis.FreeAfterReceiving();
            Close(false);
            FDoReconnect = false;
        }

        public string GetHeaderByName(TElStringList Headers, string Header)
        {
            string Result;

            Result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(Headers, Header);
            return Result;
        }

        public void GetHeadersByName(TElStringList Headers, string Header, TElStringList Res)
        {
            SBHTTPSCommon.TElHTTPUtils.GetHeadersByName(Headers, Header, Res);
        }
       
        public void SetHeaderByName(TElStringList Headers, string Header, string Value)
        {
            SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(Headers, Header, Value);
        }

        /// <summary>
        /// Sets or replaces a line in the outgoing list. Values set before a request starts are
        /// cleared by SetUpHeaders; set from OnPreparedHeaders they reach the wire.
        /// </summary>
        public void SetRequestHeader(string Header, string Value)
        {
            var AThis = this;
            AThis.SetHeaderByName(FRequestHeaders, Header, Value);
        }

      
        public void ClearRequest()
        {
            FRequestHeaders.Clear();
            FRequestCookies.Clear();
        }


        public void ClearResponse()
        {
            FResponseHeaders.Clear();
            FResponseCookies.Clear();
        }

       
        /// <summary>
        /// Copies the response body to DestStream. A plain body is copied whole from OutputStream;
        /// a multipart body is parsed and only a single non-nested part is accepted, whose content
        /// is written. Returns false without copying when either stream is null.
        /// </summary>
        public Boolean GetProcessedOutput(Stream DestStream)
        {
            bool Result = FOutputStream != null && DestStream != null;
            if (Result)
            {
                var AThis = this;
                if (!(AThis.GetIsResponseMultipart()))
                {
                    SBStreams.__Global.CopyStream(FOutputStream, DestStream, 0, FOutputStream.Length, true);
                }
                else
                {
                    var Lst = AThis.GetMultipartResponse();
                    if ((Lst.Count != 1) || (Lst.get_ValuesByIndex(0).IsMultipart))
                    {
                        throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartOutput property instead.");
                    }
                    var buf = Lst.get_ValuesByIndex(0).Content;
                    DestStream.Write(buf, 0, (buf != null ? buf.Length: 0));
                }
            }
            return Result;
        }

        /// <summary>
        /// Closes with FReportClosing turned off; it is set back to true afterwards unless
        /// DefaultExceptionHandler lets an exception from Close propagate.
        /// </summary>
        public void CloseQuietly()
        {
            var AThis = this;
            FReportClosing = false;
            try
            {
                Close(false);
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                    throw;
            }
            FReportClosing = true;
        }

        public string IncludeRootLocation(string URL)
        {
            string Protocol = null;
            string Host = null;
            string Path = null;
            string Parms = null;
            string Username = null;
            string Password = null;
            string Query = null;
            ushort APort = 0;
            string Result;
            SBStrUtils.__Global.ParseURL(URL, true, ref Protocol, ref Username, ref Password, ref Host, ref APort, ref Path,
                ref Parms, ref Query);
            if ((Host != null ? Host.Length : 0) == 0)
            {
                if ((FAllowHashSignInURL) && ((Parms != null ? Parms.Length : 0) > 0))
                {
                    if (SBStrUtils.__Global.StringIndexOf(Path, '/') < 0)
                        Result = FURLBase2 + Path + "#" + Parms + Query;
                    else
                        Result = FURLBase + Path + "#" + Parms + Query;
                }
                else if (SBStrUtils.__Global.StringIndexOf(Path, '/') < 0)
                    Result = FURLBase2 + Path + Query;
                else
                    Result = FURLBase + Path + Query;
            }
            else
                Result = URL;
            Protocol = "";
            Host = "";
            Path = "";
            Parms = "";
            Username = "";
            Password = "";
            Query = "";
            return Result;
        }

        /// <summary>
        /// Sets up the next pass after a challenge: rewinds the body streams, drops the connection
        /// when it is not kept alive, and requests another pass. With AuthStickToLastURL and no
        /// pending redirect, the retry goes to the URL of the current pass rather than the caller's
        /// URL.
        /// </summary>
        public void PrepareAuthRetry()
        {
            var AThis = this;
            AThis.ReturnSentStreams();
            if (!FCurrentKeepAlive)
                base.DoClose(false);
            FDoReconnect = true;
            if (((FRelocationURL != null ? FRelocationURL.Length : 0) == 0) && (FAuthStickToLastURL))
                FRelocationURL = FActualCurrURL;
        }

        /// <summary>
        /// Returns the path up to and including its last "/": "/a/b.html" gives "/a/" and "/x"
        /// gives "/"; a path without "/" gives "".
        /// </summary>
        public string GetBasePath(string Path)
        {
            string Result;
            int P = SBStrUtils.__Global.SBRightPos("/", Path);
            if (P >= 0)
                Result = SBStrUtils.__Global.StringSubstring(Path, 0, P + 1);
            else
                Result = "";
            return Result;
        }

        /// <summary>
        /// True when any queued stream reports CanSeek false, or throws while inspected and
        /// DefaultExceptionHandler swallows it; InitiateRequest then sends the body chunked because
        /// its size cannot be measured in advance.
        /// </summary>
        public Boolean HasUnseekableDataStream()
        {
            var AThis = this;
            long Size = 0;
            Boolean Result = false;
            for (var i = 0; i < FDataStreams.Count; i++)
            {
                try
                {
                    if (!(FDataStreams[i] as TElDataStream).Stream.CanSeek)
                    {
                        Result = true;
                        break;
                    }
                    Size = Size + (FDataStreams[i] as TElDataStream).Stream.Length;
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, AThis.InternalObjectID))
                        throw;
                    Result = true;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// The live outgoing list; it is rebuilt on every request, so lines added before a call do
        /// not survive.
        /// </summary>
        public TElStringList RequestHeaders
        {
            get
            {
                return FRequestHeaders;
            }

        } 

        public TElStringList ResponseHeaders
        {
            get
            {
                return FResponseHeaders;
            }

        }


        public TElStringList RequestCookies
        {
            get
            {
                return FRequestCookies;
            }

        } 

        public TElStringList ResponseCookies
        {
            get
            {
                return FResponseCookies;
            }
 
        }


        public Int32 ServerStatusCode
        {
            get
            {
                return FServerStatusCode;
            }
        } 

        public string ServerReasonPhrase
        {
            get
            {
                return FServerReasonPhrase;
            }

        } 

        /// <summary>
        /// -1 when the response declared no length; HEAD, OPTIONS and length-less DELETE responses
        /// report 0.
        /// </summary>
        public Int64 ContentLength
        {
            get
            {
                return FContentLength;
            }

        } 

        /// <summary>
        /// UTC time stamp refreshed by every ResetConnectionPartial, i.e. at the start of a call
        /// and between passes.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return FDate;
            }

        } 

        /// <summary>
        /// Receives decoded body bytes; assigning it discards any cached multipart parse.
        /// </summary>
        public Stream OutputStream
        {
            get
            {
                return FOutputStream;
            }
            set
            {
                SetOutputStream(value);
            }

        } 

        public Boolean IsResponseMultipart
        {
            get
            {
                var AThis = this;
                return AThis.GetIsResponseMultipart();
            }

        } 

        /// <summary>
        /// Parses OutputStream on first access after each request and returns the cached list
        /// afterwards.
        /// </summary>
        public TElHTTPMultipartReaderList MultipartResponse
        {
            get
            {
                var AThis = this;
                return AThis.GetMultipartResponse();
            }

        } 

        public Boolean AuthStickToLastURL
        {
            get
            {
                return FAuthStickToLastURL;
            }
            set
            {
                FAuthStickToLastURL = value;
            }

        } 

        public Boolean SSLEnabled
        {
            get
            {
                return FSSLEnabled;
            }
            set
            {
                FSSLEnabled = value;
            }

        } 

        public TElHTTPRequestParams RequestParameters
        {
            get
            {
                return FRequestParameters;
            }
            set
            {
                var AThis = this;
                AThis.SetRequestParameters(value);
            }

        } 

        /// <summary>
        /// A value of 0 or less leaves request compression off even when UseCompression is on.
        /// </summary>
        public Int32 RequestCompressionLevel
        {
            get
            {
                return FRequestCompressionLevel;
            }
            set
            {
                FRequestCompressionLevel = value;
            }
        } 

        public Boolean RequestCompressionGZip
        {
            get
            {
                return FRequestCompressionGZip;
            }
            set
            {
                FRequestCompressionGZip = value;
            }

        } 

        /// <summary>
        /// Reports kapPreferKeepAlive after any request made with NTLM, Digest or Kerberos enabled,
        /// since SetUpHeaders overwrites the field then.
        /// </summary>
        public TSBHTTPKeepAlivePolicy KeepAlivePolicy
        {
            get
            {
                return FKeepAlivePolicy;
            }
            set
            {
                FKeepAlivePolicy = value;
            }

        } 

        public Int32 MaxRedirections
        {
            get
            {
                return FMaxRedirections;
            }
            set
            {
                var AThis = this;
                AThis.SetMaxRedirections(value);
            }

        } 

        public Boolean SuppressRedirectionContent
        {
            get
            {
                return FSuppressRedirectionContent;
            }
            set
            {
                FSuppressRedirectionContent = value;
            }
        } 

        /// <summary>
        /// With HTTP/1.0, kapStandardDefined sends Connection: Close and kapRelyOnServer assumes no
        /// keep-alive.
        /// </summary>
        public TSBHTTPVersion HTTPVersion
        {
            get
            {
                return FVersion;
            }
            set
            {
                FVersion = value;
            }

        } 

        public Boolean UseNTLMAuth
        {
            get
            {
                return FNTLMAuth;
            }
            set
            {
                FNTLMAuth = value;
            }

        } 

        public Boolean UseDigestAuth
        {
            get
            {
                return FDigestAuth;
            }
            set
            {
                FDigestAuth = value;
            }

        } 

        public Boolean UseKerberosAuth
        {
            get
            {
                return FKerberosAuth;
            }
            set
            {
                FKerberosAuth = value;
            }

        } 

        public Boolean ForceNTLMAuth
        {
            get
            {
                return FForceNTLMAuth;
            }
            set
            {
                FForceNTLMAuth = value;
            }

        } 

        /// <summary>
        /// When set and no explicit Authorization is given, RequestParameters.Password is sent as a
        /// Bearer token.
        /// </summary>
        public Boolean UseOAuth2
        {
            get
            {
                return FUseOAuth2;
            }
            set
            {
                FUseOAuth2 = value;
            }

        } 

        public Int32 SendBufferSize
        {
            get
            {
                return FSendBufferSize;
            }
            set
            {
                var AThis = this;
                AThis.SetSendBufferSize(value);
            }

        } 

        public Boolean UseCompression
        {
            get
            {
                return FUseCompression;
            }
            set
            {
                FUseCompression = value;
            }

        } 

        public override Boolean UseIPv6
        {
            get
            {
                var AThis = this;
                return AThis.GetUseIPv6();
            }
            set
            {
                var AThis = this;
                AThis.SetUseIPv6(value);
            }

        } 

        public TElCookieManager CookieManager
        {
            get
            {
                return FCookieManager;
            }
            set
            {
                var AThis = this;
                AThis.SetCookieManager(value);
            }

        }


        public Boolean Use100Continue
        {
            get
            {
                return FUse100Continue;
            }
            set
            {
                FUse100Continue = value;
            }

        }

        public TElCustomSAMLAdapter SAMLAdapter
        {
            get
            {
                return FSAMLAdapter;
            }
            set
            {
                FSAMLAdapter = value;
            }

        } 

        public string HTTPProxyUsername
        {
            get
            {
                return FHTTPProxyUsername;
            }
            set
            {
                FHTTPProxyUsername = value;
            }

        } 

        public string HTTPProxyPassword
        {
            get
            {
                return FHTTPProxyPassword;
            }
            set
            {
                FHTTPProxyPassword = value;
            }

        } 

        public string HTTPProxyHost
        {
            get
            {
                return FHTTPProxyHost;
            }
            set
            {
                FHTTPProxyHost = value;
            }

        } 

        public Int32 HTTPProxyPort
        {
            get
            {
                return FHTTPProxyPort;
            }
            set
            {
                var AThis = this;
                AThis.SetHTTPProxyPort(value);
            }

        } 

        public TElStringList HTTPProxyRequestHeaders
        {
            get
            {
                return FHTTPProxyRequestHeaders;
            }

        } 

        /// <summary>
        /// Mode 1 sends Basic Proxy-Authorization; modes 2 and 3 join the Digest and NTLM challenge
        /// handling in HandleIncomingData.
        /// </summary>
        public Int32 HTTPProxyAuthentication
        {
            get
            {
                return FHTTPProxyAuthentication;
            }
            set
            {
                FHTTPProxyAuthentication = value;
            }

        } 

        public Boolean UseHTTPProxy
        {
            get
            {
                return FUseHTTPProxy;
            }
            set
            {
                FUseHTTPProxy = value;
            }

        } 

        public Boolean IgnoreUnknownTransferEncodings
        {
            get
            {
                return FIgnoreUnknownTransferEncodings;
            }
            set
            {
                FIgnoreUnknownTransferEncodings = value;
            }

        } 

        public Boolean AllowHashSignInURL
        {
            get
            {
                return FAllowHashSignInURL;
            }
            set
            {
                FAllowHashSignInURL = value;
            }
        }

        /// <summary>
        /// Each event accessor combines or removes handlers with Delegate; removing the last
        /// handler leaves null, which the Do* methods test before invoking.
        /// </summary>
        public event TSBHTTPBeforeWebSocketClientUsedEvent OnBeforeWebSocketClientUsed
        {
            add
            {
                FOnBeforeWebSocketClientUsed = Delegate.Combine(FOnBeforeWebSocketClientUsed, value) as TSBHTTPBeforeWebSocketClientUsedEvent;
            }
            remove
            {
                FOnBeforeWebSocketClientUsed = Delegate.Remove(FOnBeforeWebSocketClientUsed, value) as TSBHTTPBeforeWebSocketClientUsedEvent;
            }
        }

        public event TSBHTTPWebSocketConnectionEstablishedEvent OnWebSocketConnectionEstablished
        {
            add
            {
                FOnWebSocketConnectionEstablished = Delegate.Combine(FOnWebSocketConnectionEstablished, value) as TSBHTTPWebSocketConnectionEstablishedEvent;
            }
            remove
            {
                FOnWebSocketConnectionEstablished = Delegate.Remove(FOnWebSocketConnectionEstablished, value) as TSBHTTPWebSocketConnectionEstablishedEvent;
            }
        }

        public event TSBHTTPCookieEvent OnCookie
        {
            add
            {
                FOnCookie = Delegate.Combine(FOnCookie, value) as TSBHTTPCookieEvent;
            }
            remove
            {
                FOnCookie = Delegate.Remove(FOnCookie, value) as TSBHTTPCookieEvent;
            }
        }

        public event TSBDataEvent OnData
        {
            add
            {
                FOnData = Delegate.Combine(FOnData, value) as TSBDataEvent;
            }
            remove
            {
                FOnData = Delegate.Remove(FOnData, value) as TSBDataEvent;
            }
        }

        public event TNotifyEvent OnDocumentBegin
        {
            add
            {
                FOnDocumentBegin = Delegate.Combine(FOnDocumentBegin, value) as TNotifyEvent;
            }
            remove
            {
                FOnDocumentBegin = Delegate.Remove(FOnDocumentBegin, value) as TNotifyEvent;
            }
        }

        public event TNotifyEvent OnDocumentEnd
        {
            add
            {
                FOnDocumentEnd = Delegate.Combine(FOnDocumentEnd, value) as TNotifyEvent;
            }
            remove
            {
                FOnDocumentEnd = Delegate.Remove(FOnDocumentEnd, value) as TNotifyEvent;
            }
        }

        public event TSBHTTPHeadersEvent OnReceivingHeaders
        {
            add
            {
                FOnReceivingHeaders = Delegate.Combine(FOnReceivingHeaders, value) as TSBHTTPHeadersEvent;
            }
            remove
            {
                FOnReceivingHeaders = Delegate.Remove(FOnReceivingHeaders, value) as TSBHTTPHeadersEvent;
            }
        }

        public event TSBHTTPRedirectionEvent OnRedirection
        {
            add
            {
                FOnRedirection = Delegate.Combine(FOnRedirection, value) as TSBHTTPRedirectionEvent;
            }
            remove
            {
                FOnRedirection = Delegate.Remove(FOnRedirection, value) as TSBHTTPRedirectionEvent;
            }
        }

        /// <summary>
        /// Fires for every outgoing header.
        /// </summary>
        public event TSBHTTPHeadersEvent OnPreparedHeaders
        {
            // The handler runs once per request from InitiateRequest with the complete header
            // list, after ComposeRequest has added the request line and before the list is
            // serialized.
            add
            {
                FOnPreparedHeaders = Delegate.Combine(FOnPreparedHeaders, value) as TSBHTTPHeadersEvent;
            }
            remove
            {
                FOnPreparedHeaders = Delegate.Remove(FOnPreparedHeaders, value) as TSBHTTPHeadersEvent;
            }
        }

        /// <summary>
        /// Uploads report FToUpload as total (-1 for chunked bodies) and downloads report
        /// FContentLength (-1 when unknown); setting Cancel closes the connection.
        /// </summary>
        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = Delegate.Combine(FOnProgress, value) as TSBProgressEvent;
            }
            remove
            {
                FOnProgress = Delegate.Remove(FOnProgress, value) as TSBProgressEvent;
            }
        }

        public event TSBDataEvent OnSendData
        {
            add
            {
                FOnSendData = Delegate.Combine(FOnSendData, value) as TSBDataEvent;
            }
            remove
            {
                FOnSendData = Delegate.Remove(FOnSendData, value) as TSBDataEvent;
            }
        }

        /// <summary>
        /// The handler fills the buffer and returns the byte count; returning 0 ends the body, and
        /// with no handler the body is empty.
        /// </summary>
        public event TSBHTTPDynamicDataNeededEvent OnDynamicDataNeeded
        {
            add
            {
                FOnDynamicDataNeeded = Delegate.Combine(FOnDynamicDataNeeded, value) as TSBHTTPDynamicDataNeededEvent;
            }
            remove
            {
                FOnDynamicDataNeeded = Delegate.Remove(FOnDynamicDataNeeded, value) as TSBHTTPDynamicDataNeededEvent;
            }
        }

        public event TSBHTTPUnsupportedTransferEncoding OnUnsupportedTransferEncoding
        {
            add
            {
                FOnUnsupportedTransferEncoding = Delegate.Combine(FOnUnsupportedTransferEncoding, value) as TSBHTTPUnsupportedTransferEncoding;
            }
            remove
            {
                FOnUnsupportedTransferEncoding = Delegate.Remove(FOnUnsupportedTransferEncoding, value) as TSBHTTPUnsupportedTransferEncoding;
            }
        }
    }
}
